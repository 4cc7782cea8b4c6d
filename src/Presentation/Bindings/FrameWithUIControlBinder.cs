/*
 * Mirrors a frame's Selected flag and enabled state onto a UIControl. This happens once on bind
 * and again whenever the frame raises a "State" or "Selected" change.
 */
using System.ComponentModel;
using SolmeTix.Presentation;
using UIKit;


namespace SolmeTix.Presentation.Bindings
{
	class FrameWithUIControlBinder : BindingController<UIControl, IFrame>
	{
		protected override void Bind ()
		{
			UpdateEnablingState ();
			Frame.PropertyChanged += OnFramePropertyChanged;
		}

		protected override void Unbind ()
		{
			Frame.PropertyChanged -= OnFramePropertyChanged;
			base.Unbind ();
		}

		void OnFramePropertyChanged (object sender, PropertyChangedEventArgs args)
		{
			if(args.PropertyName == "State") {
				UpdateEnablingState ();
			}

			if(args.PropertyName == "Selected") {
				UpdateEnablingState ();
			}
		}

		void UpdateEnablingState ()
		{
			// Both properties are refreshed together, whichever of the two changes triggered the
			// update.
			View.Selected = Frame.Selected;
			View.Enabled = Frame.IsEnabled ();
		}
	}
}

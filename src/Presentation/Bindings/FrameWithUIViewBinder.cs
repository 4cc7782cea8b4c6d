/*
 * Drives a UIView's visibility from the frame's State, on bind and on each "State" change, and
 * lets a frame extension take over how visibility is applied.
 */
using System.ComponentModel;
using UIKit;

namespace SolmeTix.Presentation.Bindings
{
	class FrameWithUIViewBinder : BindingController<UIView, IFrame>
	{
		protected override void Bind ()
		{
			Frame.PropertyChanged += OnFramePropertyChanged;
			UpdateVisibility ();
		}

		protected override void Unbind ()
		{
			Frame.PropertyChanged -= OnFramePropertyChanged;
			base.Unbind ();
		}

		void OnFramePropertyChanged (object sender, PropertyChangedEventArgs args)
		{
			if (args.PropertyName == "State") {
				UpdateVisibility ();
			}
		}

		void UpdateVisibility ()
		{
			var view = View;
			// Returns quietly when there is no view.
			if (view == null) {
				return;
			}
			// When the frame has a manual visibility extension, the extension gets the view and
			// the visibility flag, and Hidden is left untouched.
			var extention = Frame.As<Frames.Extentions.IManualControlledVisibility> ();
			if (extention == null) {
				view.Hidden = !Frame.IsVisible ();
				return;
			}
			extention.ApplyVisualState (view, Frame.IsVisible ());
		}
	}
}

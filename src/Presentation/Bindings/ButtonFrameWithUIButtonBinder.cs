/*
 * Keeps a UIButton's normal-state title in step with a button frame's Text. The title is set once
 * on bind and again on each "Text" property change, until unbind detaches the handler.
 */
using System.ComponentModel;
using SolmeTix.Presentation;
using UIKit;


namespace SolmeTix.Presentation.Bindings
{
	class ButtonFrameWithUIButtonBinder : BindingController<UIButton, IButtonFrame>
	{
		protected override void Bind ()
		{			
			if (Frame.Text != null) {
				UpdateText ();
			}
			Frame.PropertyChanged += OnFramePropertyChanged;
		}

		protected override void Unbind ()
		{
			Frame.PropertyChanged -= OnFramePropertyChanged;
			base.Unbind ();
		}

		void OnFramePropertyChanged (object sender, PropertyChangedEventArgs args)
		{
			if (args.PropertyName == "Text") {
				UpdateText ();
			}
		}

		void UpdateText ()
		{
			// A null Text leaves the current title in place rather than clearing it.
			if (Frame.Text == null) {
				return;
			}
			View.SetTitle (Frame.Text, UIControlState.Normal);
		}
	}
}

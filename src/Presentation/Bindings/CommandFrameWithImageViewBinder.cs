using SolmeTix.Presentation;
using UIKit;

namespace SolmeTix.Presentation.Bindings
{
	public class CommandFrameWithImageViewBinder : BindingController<UIImageView, ICommandFrame>
	{
		UITapGestureRecognizer onTap;

		protected override void Bind ()
		{
			// Taps only arrive if user interaction is enabled on the view; UIImageView leaves it
			// off by default, so it is turned on here.
			View.UserInteractionEnabled = true;
			onTap = new UITapGestureRecognizer (OnTapped);
			View.AddGestureRecognizer (onTap);
		}

		void OnTapped (UITapGestureRecognizer obj)
		{
			Frame.Execute ();
		}

		protected override void Unbind ()
		{
			base.Unbind ();
			// Removes the same recognizer instance that Bind added.
			View.RemoveGestureRecognizer (onTap);
		}
	}
}

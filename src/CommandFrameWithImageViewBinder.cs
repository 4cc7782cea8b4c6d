using UIKit;

namespace SolmeTix
{
	/// <summary>
	/// Binds an image view so tapping it runs the bound command frame's Execute.
	/// </summary>
	public class CommandFrameWithImageViewBinder : BindingController<UIImageView, ICommandFrame>
	{
		UITapGestureRecognizer onTap;

		protected override void Bind()
		{
			// UIImageView leaves user interaction off by default, and without it no tap arrives.
			View.UserInteractionEnabled = true;
			onTap = new UITapGestureRecognizer(OnTapped);
			View.AddGestureRecognizer(onTap);
		}

		void OnTapped(UITapGestureRecognizer obj)
		{
			Frame.Execute();
		}

		protected override void Unbind()
		{
			base.Unbind();
			// Removes the same recognizer added in Bind, so later taps no longer execute the
			// frame.
			View.RemoveGestureRecognizer(onTap);
		}
	}
}

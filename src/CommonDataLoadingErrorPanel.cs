/*
 * Shows a wrapping error message over its superview's whole bounds, with a background copied from
 * the nearest ancestor that is not clear.
 */
using UIKit;

namespace SolmeTix
{
	public class CommonDataLoadingErrorPanel : UIView
	{
		public UILabel ErrorMessage {
			get; private set;
		}

		public CommonDataLoadingErrorPanel()
		{
			// Lines 0 lets the message wrap at PreferredMaxLayoutWidth.
			ErrorMessage = new UILabel { Lines = 0 };
			AddSubview(ErrorMessage);
		}

		public override void MovedToSuperview()
		{
			var anchestor = Superview;
			// If every ancestor is clear, the panel's background is left as it was.
			while (anchestor != null && anchestor.BackgroundColor == UIColor.Clear) {
				anchestor = anchestor.Superview;
			}

			if (anchestor != null) {
				this.BackgroundColor = anchestor.BackgroundColor;
			}

			if (Superview != null) {
				this.Frame = Superview.Bounds;
				ErrorMessage.PreferredMaxLayoutWidth = Superview.Bounds.Width - 40;
			}

			base.MovedToSuperview();
		}
	}
}

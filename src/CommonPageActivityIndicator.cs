/*
 * Covers its superview with a spinner whose animation follows Hidden, so showing the view starts
 * it and hiding stops it; the background comes from an overridable hook run on each move to a
 * superview.
 */
using UIKit;

namespace SolmeTix
{
	public class CommonPageActivityIndicator : UIView
	{
		public UIActivityIndicatorView ActivityIndicator { get; private set; }

		public CommonPageActivityIndicator()
		{
			ActivityIndicator = new UIActivityIndicatorView();
			AddSubview(ActivityIndicator);
		}

		public override void MovedToSuperview()
		{
			this.BackgroundColor = GetBackgroundColor();
			if (Superview != null) {
				this.Frame = Superview.Bounds;
			}

			base.MovedToSuperview();
		}

		/// <summary>
		/// Walks up past clear ancestors and returns white when there is no superview or every
		/// ancestor is clear.
		/// </summary>
		protected virtual UIColor GetBackgroundColor()
		{
			if (Superview == null) {
				return UIColor.White;
			}

			var anchestor = Superview;
			while (anchestor != null && anchestor.BackgroundColor == UIColor.Clear) {
				anchestor = anchestor.Superview;
			}

			if (anchestor == null) {
				return UIColor.White;
			} else {
				return anchestor.BackgroundColor;
			}
		}

		public override bool Hidden {
			get {
				return base.Hidden;
			}

			set {
				base.Hidden = value;
				if (value) {
					ActivityIndicator.StopAnimating();
				} else {
					ActivityIndicator.StartAnimating();
				}
			}
		}
	}
}

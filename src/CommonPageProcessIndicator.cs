/*
 * Dims the page with half-transparent black and shows a white spinner over it.
 */
using UIKit;

namespace SolmeTix
{
	public class CommonPageProcessIndicator : CommonPageActivityIndicator
	{
		public CommonPageProcessIndicator()
			: base()
		{
			ActivityIndicator.Color = UIColor.White;
		}

		protected override UIColor GetBackgroundColor()
		{
			return UIColor.FromRGBA(0, 0, 0, 0.5f);
		}
	}
}

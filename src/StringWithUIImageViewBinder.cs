/*
 * Shows the image file whose path is the frame string. The load is queued through a background
 * queue onto the main queue and skipped if the view is gone by then; a null path clears the image
 * at once.
 */
using CoreFoundation;
using UIKit;

namespace SolmeTix
{
	public class StringWithUIImageViewBinder : BindingController<UIImageView, string>
	{
		protected override bool NeedUnbind
		{
			get
			{
				return false;
			}
		}

		protected override void Bind()
		{
			if (Frame != null)
			{
				DispatchQueue.GetGlobalQueue(DispatchQueuePriority.Default)
							 .DispatchAsync(() =>
				{
					DispatchQueue.MainQueue.DispatchAsync(() =>
					{
						if (View == null)
						{
							return;
						}

						View.Image = UIImage.FromFile(Frame);
					});
				});
			}
			else
			{
				View.Image = null;
			}
		}
	}
}

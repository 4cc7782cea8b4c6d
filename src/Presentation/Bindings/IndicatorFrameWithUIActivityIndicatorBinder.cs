/*
 * Runs the activity indicator's animation while the indicator frame's Exists is true and stops it
 * otherwise, checking on bind and on each Exists change.
 */
using UIKit;
using SolmeTix.Presentation.Frames;


namespace SolmeTix.Presentation.Bindings
{
	public class IndicatorFrameWithUIActivityIndicatorBinder : BindingController<UIActivityIndicatorView, IndicatorFrame>
	{
		protected override void Bind ()
		{
			SubscribeOnPropertyChanged (Frame, nameof (Frame.Exists), OnExistsChanged);
			OnExistsChanged();
		}

		void OnExistsChanged ()
		{
			if (Frame.Exists) {
				View.StartAnimating ();
				return;
			}
			View.StopAnimating ();
		}
	}
}

/*
 * Keeps an MKMapView's user-location display in step with the frame's UserTrackingMode and
 * re-checks it each time that property changes. While tracking is on, every LocationChanged event
 * from the location service copies its Location into Frame.UserLocation. The _subscribed flag
 * prevents a second subscription and tells Unbind whether the handler must be removed.
 */
using MapKit;

namespace SolmeTix.Presentation.Bindings
{
    internal class MapFrameUserLocationBinder : BindingController<MKMapView, IMapFrame>
    {
		bool _subscribed;

        protected override void Bind() {
			// Applies the current mode once before listening for later changes.
			UpdateTrackingMode();
			SubscribeOnPropertyChanged(Frame, "UserTrackingMode", UpdateTrackingMode);
        }

		protected override void Unbind() {
			if (_subscribed) {
				Service<SolmeTix.Services.ILocationService>.GetInstance().LocationChanged -= OnLocationChanged;
			}
			base.Unbind();
        }

		void UpdateTrackingMode() {
			if (Frame.UserTrackingMode == UserTrackingMode.None) {
				View.UserTrackingMode = MKUserTrackingMode.None;
                View.ShowsUserLocation = false;
				if (_subscribed) {
					Service<SolmeTix.Services.ILocationService>.GetInstance().LocationChanged -= OnLocationChanged;
				}
				// Turning tracking off clears the stored location to Unknown.
				Frame.UserLocation = SolmeTix.Location.Unknown;
				_subscribed = false;
			} else {
				View.ShowsUserLocation = true;
				if (!_subscribed) {
					Service<SolmeTix.Services.ILocationService>.GetInstance().LocationChanged += OnLocationChanged;
				}
				_subscribed = true;
				if (Frame.UserTrackingMode == UserTrackingMode.Location) {
					// Location mode shows the user dot without the map following it;
					// HeadingLocation maps to Follow.
					View.UserTrackingMode = MKUserTrackingMode.None;
				}
				if (Frame.UserTrackingMode == UserTrackingMode.HeadingLocation) {
					View.UserTrackingMode = MKUserTrackingMode.Follow;
				}
			}
		}

		void OnLocationChanged() {
			Frame.UserLocation = Service<SolmeTix.Services.ILocationService>.GetInstance().Location;
		}
	}
}

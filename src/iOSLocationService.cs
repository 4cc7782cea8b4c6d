/*
 * Turns CoreLocation updates into ILocationService. Adding a handler starts the manager's updates,
 * and removing the last one stops them. Each update stores the newest fix, then raises
 * LocationChanged.
 */
using System;
using CoreLocation;

namespace SolmeTix
{
	/// <summary>
	/// The device's position from CoreLocation; updates run while someone listens.
	/// </summary>
	internal class iOSLocationService : Services.ILocationService
	{
		readonly CLLocationManager _manager = new CLLocationManager();
		Action _locationChanged;

		public iOSLocationService()
		{
			_manager.LocationsUpdated += OnLocationsUpdated;
			_manager.RequestWhenInUseAuthorization();
		}

		public event Action LocationChanged
		{
			add
			{
				_locationChanged += value;
				_manager.StartUpdatingLocation();
			}
			remove
			{
				_locationChanged -= value;
				if (_locationChanged == null)
					_manager.StopUpdatingLocation();
			}
		}

		public Location Location { get; private set; } = Location.Unknown;

		void OnLocationsUpdated(object sender, CLLocationsUpdatedEventArgs e)
		{
			// CoreLocation lists fixes oldest first, so the last entry is the newest.
			var coordinate = e.Locations[e.Locations.Length - 1].Coordinate;
			Location = new Location(coordinate.Latitude, coordinate.Longitude);
			_locationChanged?.Invoke();
		}
	}
}

// Stand-in for the iOS SDK (CoreLocation): coordinates, locations and a location manager fed by the test.
using System;
using System.Collections.Generic;
using Foundation;

namespace CoreLocation
{
	public struct CLLocationCoordinate2D
	{
		public double Latitude;
		public double Longitude;

		public CLLocationCoordinate2D(double latitude, double longitude)
		{
			Latitude = latitude;
			Longitude = longitude;
		}

		public bool IsValid() => Latitude >= -90 && Latitude <= 90 && Longitude >= -180 && Longitude <= 180;

		public override string ToString() => $"({Latitude}, {Longitude})";
	}

	public class CLLocation : NSObject
	{
		public CLLocation(double latitude, double longitude)
		{
			Coordinate = new CLLocationCoordinate2D(latitude, longitude);
		}

		public CLLocationCoordinate2D Coordinate { get; }
	}

	public class CLLocationsUpdatedEventArgs : EventArgs
	{
		public CLLocationsUpdatedEventArgs(CLLocation[] locations)
		{
			Locations = locations;
		}

		public CLLocation[] Locations { get; }
	}

	/// <summary>The device's location is whatever a test or an example last simulated.</summary>
	public class CLLocationManager : NSObject
	{
		static readonly List<CLLocationManager> Updating = new List<CLLocationManager>();
		static CLLocation _deviceLocation;

		public event EventHandler<CLLocationsUpdatedEventArgs> LocationsUpdated;

		/// <summary>The device's last known location; null until one is simulated.</summary>
		public CLLocation Location => _deviceLocation;

		public void RequestWhenInUseAuthorization()
		{
		}

		/// <summary>Like CoreLocation, a location already known is delivered soon after starting.</summary>
		public void StartUpdatingLocation()
		{
			lock (Updating)
			{
				if (Updating.Contains(this))
					return;
				Updating.Add(this);
			}
			if (_deviceLocation != null)
				MainLoop.Post(() =>
				{
					lock (Updating)
						if (!Updating.Contains(this))
							return;
					LocationsUpdated?.Invoke(this, new CLLocationsUpdatedEventArgs(new[] { _deviceLocation }));
				});
		}

		public void StopUpdatingLocation()
		{
			lock (Updating)
				Updating.Remove(this);
		}

		/// <summary>
		/// Stand-in only: the device moves to the given position. Stores it, then raises LocationsUpdated on
		/// the main thread on every manager currently updating.
		/// </summary>
		public static void SimulateLocation(double latitude, double longitude)
		{
			var location = new CLLocation(latitude, longitude);
			MainLoop.Invoke(() =>
			{
				_deviceLocation = location;
				CLLocationManager[] managers;
				lock (Updating)
					managers = Updating.ToArray();
				foreach (var manager in managers)
					manager.LocationsUpdated?.Invoke(manager, new CLLocationsUpdatedEventArgs(new[] { location }));
			});
		}
	}
}

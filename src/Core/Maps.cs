/*
 * Defines the map model. Location and LocationRect are immutable coordinate values, and
 * ILocationService reports the device position. MapFrame<T> holds a map's items, its visible
 * region and its user-tracking state, and sends change notifications through Set.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace SolmeTix
{
	/// <summary>
	/// A geographic position; Unknown is undefined.
	/// </summary>
	public struct Location
	{
		/// <summary>
		/// NaN marks an unknown position. default(Location) is (0, 0), which is a defined point, so
		/// any field meant to start unknown has to be set to Unknown explicitly.
		/// </summary>
		public static readonly Location Unknown = new Location(double.NaN, double.NaN);

		public Location(double latitude, double longitude)
		{
			Latitude = latitude;
			Longitude = longitude;
		}

		public double Latitude { get; }

		public double Longitude { get; }

		/// <summary>
		/// One NaN coordinate is enough: (NaN, 10) is undefined. Any comparison with NaN is false,
		/// so use this property instead of comparing coordinates with Unknown's.
		/// </summary>
		public bool Undefined => double.IsNaN(Latitude) || double.IsNaN(Longitude);
	}

	public struct LocationRect
	{
		/// <summary>
		/// The corners are stored as given. Nothing checks that TopLeft lies north-west of
		/// BottomRight or that either corner is defined.
		/// </summary>
		public LocationRect(Location topLeft, Location bottomRight)
		{
			TopLeft = topLeft;
			BottomRight = bottomRight;
		}

		public Location TopLeft { get; }

		public Location BottomRight { get; }
	}
}

namespace SolmeTix.Services
{
	/// <summary>
	/// The device's position; LocationChanged is raised for each new one.
	/// </summary>
	public interface ILocationService
	{
		event Action LocationChanged;

		Location Location { get; }
	}
}

namespace SolmeTix.Presentation
{
	public enum UserTrackingMode
	{
		None,
		Location,
		HeadingLocation,
	}

	public interface IPushPinFrame
	{
		string Title { get; }

		string Text { get; }

		Location Location { get; }
	}

	/// <summary>
	/// A map: its items, the shown region (Center and ZoomLevel, or ViewPort) and the user's
	/// position while UserTrackingMode is not None.
	/// </summary>
	public interface IMapFrame : IFrame
	{
		IEnumerable Items { get; }

		Location Center { get; set; }

		double ZoomLevel { get; set; }

		LocationRect ViewPort { get; set; }

		double HeightToWidthAspect { get; set; }

		UserTrackingMode UserTrackingMode { get; }

		Location UserLocation { get; set; }
	}

	public class PushPinFrame : BaseFrame, IPushPinFrame
	{
		/// <summary>
		/// All values are fixed at construction, so the pin raises no change notifications.
		/// </summary>
		public PushPinFrame(string title, string text, Location location)
		{
			Title = title;
			Text = text;
			Location = location;
		}

		public string Title { get; }

		public string Text { get; }

		public Location Location { get; }
	}
}

namespace SolmeTix.Presentation.Frames
{
	/// <summary>
	/// The explicit IMapFrame.Items gives out the same typed sequence as a non-generic IEnumerable.
	/// </summary>
	public class MapFrame<T> : BaseFrame, IMapFrame where T : IPushPinFrame
	{
		IEnumerable<T> _items;
		/// <summary>
		/// Starts as Unknown until a center is set. ViewPort, by contrast, starts as default, with
		/// both corners at (0, 0).
		/// </summary>
		Location _center = Location.Unknown;
		double _zoomLevel;
		LocationRect _viewPort;
		double _heightToWidthAspect;
		UserTrackingMode _userTrackingMode;
		Location _userLocation = Location.Unknown;

		public IEnumerable<T> Items
		{
			get => _items;
			set => Set(ref _items, value);
		}

		IEnumerable IMapFrame.Items => Items;

		public Location Center
		{
			get => _center;
			set => Set(ref _center, value);
		}

		public double ZoomLevel
		{
			get => _zoomLevel;
			set => Set(ref _zoomLevel, value);
		}

		public LocationRect ViewPort
		{
			get => _viewPort;
			set => Set(ref _viewPort, value);
		}

		public double HeightToWidthAspect
		{
			get => _heightToWidthAspect;
			set => Set(ref _heightToWidthAspect, value);
		}

		public UserTrackingMode UserTrackingMode
		{
			get => _userTrackingMode;
			set => Set(ref _userTrackingMode, value);
		}

		public Location UserLocation
		{
			get => _userLocation;
			set => Set(ref _userLocation, value);
		}
	}
}

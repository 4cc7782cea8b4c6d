// Stand-in for the iOS SDK (MapKit): annotations, annotation views, regions and spans.
using CoreGraphics;
using CoreLocation;
using Foundation;
using UIKit;

namespace MapKit
{
	public interface IMKAnnotation
	{
		CLLocationCoordinate2D Coordinate { get; }
	}

	public abstract class MKAnnotation : NSObject, IMKAnnotation
	{
		public abstract CLLocationCoordinate2D Coordinate { get; }

		public virtual string Title => null;

		public virtual string Subtitle => null;

		/// <summary>MapKit's default does nothing; subclasses store the coordinate.</summary>
		public virtual void SetCoordinate(CLLocationCoordinate2D value)
		{
		}
	}

	public class MKUserLocation : NSObject, IMKAnnotation
	{
		public CLLocationCoordinate2D Coordinate { get; set; }
	}

	public class MKAnnotationView : UIView
	{
		/// <summary>
		/// The reuse identifier is dropped in this stub, while MapKit's view keeps it as
		/// ReuseIdentifier.
		/// </summary>
		public MKAnnotationView(IMKAnnotation annotation, string reuseIdentifier)
		{
			Annotation = annotation;
		}

		public IMKAnnotation Annotation { get; set; }
	}

	public class MKPinAnnotationView : MKAnnotationView
	{
		public MKPinAnnotationView(IMKAnnotation annotation, string reuseIdentifier) : base(annotation, reuseIdentifier)
		{
		}
	}

	public struct MKCoordinateSpan
	{
		public double LatitudeDelta;
		public double LongitudeDelta;

		public MKCoordinateSpan(double latitudeDelta, double longitudeDelta)
		{
			LatitudeDelta = latitudeDelta;
			LongitudeDelta = longitudeDelta;
		}
	}

	public struct MKCoordinateRegion
	{
		public CLLocationCoordinate2D Center;
		public MKCoordinateSpan Span;

		public MKCoordinateRegion(CLLocationCoordinate2D center, MKCoordinateSpan span)
		{
			Center = center;
			Span = span;
		}
	}

	public enum MKUserTrackingMode : long
	{
		None,
		Follow,
		FollowWithHeading,
	}
}

// Stand-in for the iOS SDK (MapKit): the map view, its region, its annotations and their events.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using CoreLocation;
using UIKit;

namespace MapKit
{
	public class MKMapViewChangeEventArgs : EventArgs
	{
		public MKMapViewChangeEventArgs(bool animated)
		{
			Animated = animated;
		}

		public bool Animated { get; }
	}

	public class MKMapViewAnnotationEventArgs : EventArgs
	{
		public MKMapViewAnnotationEventArgs(MKAnnotationView[] views)
		{
			Views = views;
		}

		public MKAnnotationView[] Views { get; }
	}

	/// <summary>
	/// Animations are applied at once, so RegionChanged is raised right after each change of the region
	/// (SetRegion, SetCenterCoordinate or a simulated pan/zoom), and DidAddAnnotationViews right after
	/// annotations are added.
	/// </summary>
	public class MKMapView : UIView
	{
		static readonly nfloat AnnotationViewSize = 30;
		readonly List<IMKAnnotation> _annotations = new List<IMKAnnotation>();

		/// <summary>A phone-sized view, since the binders divide by its width and height.</summary>
		public MKMapView() : base(new CGRect(0, 0, 320, 480))
		{
		}

		public MKMapView(CGRect frame) : base(frame)
		{
		}

		public event EventHandler<MKMapViewChangeEventArgs> RegionChanged;

		public event EventHandler<MKMapViewAnnotationEventArgs> DidAddAnnotationViews;

		public MKCoordinateRegion Region { get; private set; } =
			new MKCoordinateRegion(new CLLocationCoordinate2D(0, 0), new MKCoordinateSpan(180, 360));

		public CLLocationCoordinate2D CenterCoordinate => Region.Center;

		public CGRect AnnotationVisibleRect => Bounds;

		public MKUserTrackingMode UserTrackingMode { get; set; }

		public bool ShowsUserLocation { get; set; }

		public IMKAnnotation[] Annotations => _annotations.ToArray();

		public void SetRegion(MKCoordinateRegion region, bool animated)
		{
			if (region.Equals(Region))
				return;
			Region = region;
			RegionChanged?.Invoke(this, new MKMapViewChangeEventArgs(animated));
		}

		public void SetCenterCoordinate(CLLocationCoordinate2D coordinate, bool animated) =>
			SetRegion(new MKCoordinateRegion(coordinate, Region.Span), animated);

		/// <summary>Stand-in only: the user pans or zooms the map to the given region.</summary>
		public void SimulateRegionChange(MKCoordinateRegion region) => SetRegion(region, false);

		public void AddAnnotation(IMKAnnotation annotation) => AddAnnotations(annotation);

		public void AddAnnotations(params IMKAnnotation[] annotations)
		{
			var added = annotations.Distinct().Where(a => !_annotations.Contains(a)).ToArray();
			if (added.Length == 0)
				return;
			_annotations.AddRange(added);
			DidAddAnnotationViews?.Invoke(this, new MKMapViewAnnotationEventArgs(added.Select(CreateView).ToArray()));
		}

		public void RemoveAnnotation(IMKAnnotation annotation) => RemoveAnnotations(annotation);

		public void RemoveAnnotations(params IMKAnnotation[] annotations)
		{
			foreach (var annotation in annotations)
				_annotations.Remove(annotation);
		}

		/// <summary>A view centred on the annotation's point, projected linearly within the region.</summary>
		MKAnnotationView CreateView(IMKAnnotation annotation)
		{
			var region = Region;
			var x = (nfloat)((annotation.Coordinate.Longitude - region.Center.Longitude) / region.Span.LongitudeDelta + 0.5);
			var y = (nfloat)((region.Center.Latitude - annotation.Coordinate.Latitude) / region.Span.LatitudeDelta + 0.5);
			return new MKAnnotationView(annotation, null)
			{
				Frame = new CGRect(
					x * Bounds.Width - AnnotationViewSize / 2,
					y * Bounds.Height - AnnotationViewSize / 2,
					AnnotationViewSize,
					AnnotationViewSize),
			};
		}
	}
}

/*
 * Checks that a map frame bound to an MKMapView keeps both sides in step. Center, zoom level and
 * view port set the map region, and a region change made on the map flows back into the frame
 * without being pushed out again. Push pins become annotations through an adapter, and tracking
 * modes control the user location. Each test binds a fresh map with BindFrame, then changes the
 * frame or simulates map and location events, and reads the map or the frame back. App.WaitUntil
 * and App.Flush let queued main-thread work finish before the asserts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using CoreGraphics;
using CoreLocation;
using Foundation;
using MapKit;
using SolmeTix.Presentation;
using SolmeTix.Presentation.Bindings;
using SolmeTix.Presentation.Frames;

namespace SolmeTix.iOS.Tests
{
	public class MapTests
	{
		/// <summary>
		/// xUnit builds a new instance for every test, so App.Start runs before each one.
		/// </summary>
		public MapTests() => App.Start();

		/// <summary>
		/// Annotation that records its disposal, so a test can see that the map released an
		/// annotation it removed; the override only sets the flag and does not call the base
		/// Dispose.
		/// </summary>
		class CountedAnnotation : SolmeTixMKAnnotation
		{
			public bool Disposed;

			public CountedAnnotation(IPushPinFrame pin) : base(pin)
			{
			}

			protected override void Dispose(bool disposing) => Disposed = true;
		}

		/// <summary>
		/// Adapter that ignores the item and always yields one annotation titled "fixed", so a test
		/// can tell that this adapter made the annotation and no default one did.
		/// </summary>
		class FixedAdapter : IMapFrameToMKMapViewAdapter
		{
			public MKAnnotation CreateAnnotation(object item) => new SolmeTixMKAnnotation(new PushPinFrame("fixed", null, new Location(0, 0)));
		}

		/// <summary>
		/// Pin at latitude 10 with the given longitude and no subtitle; giving each pin its own
		/// longitude keeps the pins distinct.
		/// </summary>
		static PushPinFrame Pin(string title, double longitude) => new PushPinFrame(title, null, new Location(10, longitude));

		/// <summary>A longitude span in Mercator pixel units: at zoom 20 one unit is one point.</summary>
		static double Units(double longitudeDelta) => longitudeDelta * 85445659.44705395 * Math.PI / 180;

		/// <summary>
		/// Annotation titles in the order the map reports them, for comparing against expected
		/// lists.
		/// </summary>
		static string[] Titles(MKMapView map) => map.Annotations.Cast<MKAnnotation>().Select(a => a.Title).ToArray();

		[Fact]
		public void Center_and_zoom_level_set_the_map_region()
		{
			var map = new MKMapView();
			var frame = new MapFrame<PushPinFrame> { Center = new Location(10, 20), ZoomLevel = 20 };

			map.BindFrame(frame);
			Assert.Equal(new CLLocationCoordinate2D(10, 20), map.Region.Center);
			// At zoom 20 the span is 320 units, which is 320 points because one unit is one point
			// at that level.
			Assert.Equal(320, Units(map.Region.Span.LongitudeDelta), 4);
			// The frame never set an aspect, so the 1.5 read here was written into it by binding.
			Assert.Equal(1.5, frame.HeightToWidthAspect);

			// Each setter pushes straight to the map; one zoom level lower doubles the span, from
			// 320 to 640.
			frame.ZoomLevel = 19;
			frame.Center = new Location(30, 40);
			Assert.Equal(new CLLocationCoordinate2D(30, 40), map.Region.Center);
			Assert.Equal(640, Units(map.Region.Span.LongitudeDelta), 4);

			// Levels above 28 are capped; an undefined center leaves the map as it is.
			frame.ZoomLevel = 28;
			// Zoom 30 is capped to 28, so the region stays at this snapshot; once the center is
			// Location.Unknown, even zoom 10 is not pushed, which the equality below shows.
			var region = map.Region;
			frame.ZoomLevel = 30;
			frame.Center = Location.Unknown;
			frame.ZoomLevel = 10;
			Assert.Equal(region, map.Region);

			// A frame with a zoom level but no center leaves a freshly bound map's region
			// unchanged.
			var untouched = new MKMapView();
			var before = untouched.Region;
			untouched.BindFrame(new MapFrame<PushPinFrame> { ZoomLevel = 12 });
			Assert.Equal(before, untouched.Region);
		}

		[Fact]
		public void A_view_port_sets_the_region_from_its_corners()
		{
			var map = new MKMapView();
			var frame = new MapFrame<PushPinFrame>();
			map.BindFrame(frame);

			// Corners (12,18) and (8,22) give the center ((12+8)/2, (18+22)/2) = (10,20) and a
			// span of 4 by 4, and the center is written back to the frame.
			frame.ViewPort = new LocationRect(new Location(12, 18), new Location(8, 22));

			Assert.Equal(new MKCoordinateRegion(new CLLocationCoordinate2D(10, 20), new MKCoordinateSpan(4, 4)), map.Region);
			Assert.Equal(new Location(10, 20), frame.Center);
		}

		[Fact]
		public void The_users_moves_of_the_map_come_back_without_being_pushed_again()
		{
			var map = new MKMapView();
			var frame = new MapFrame<PushPinFrame> { Center = new Location(0, 0), ZoomLevel = 15 };
			map.BindFrame(frame);
			// A 320 by 640 frame gives the height-to-width aspect of 2 asserted below.
			map.Frame = new CGRect(0, 0, 320, 640);
			var region = new MKCoordinateRegion(new CLLocationCoordinate2D(50, 10), new MKCoordinateSpan(2, 1));

			// A region change made as if by the user: center (50,10), span 2 in latitude by 1 in
			// longitude.
			map.SimulateRegionChange(region);

			Assert.Equal(new Location(50, 10), frame.Center);
			Assert.Equal(8, frame.ZoomLevel);
			Assert.Equal(2, frame.HeightToWidthAspect);
			// The view port corners are the center plus and minus half the span: (50+1, 10-0.5)
			// top-left and (50-1, 10+0.5) bottom-right.
			Assert.Equal(new Location(51, 9.5), frame.ViewPort.TopLeft);
			Assert.Equal(new Location(49, 10.5), frame.ViewPort.BottomRight);
			// The map keeps exactly the user's region, so the frame updates caused by the change
			// were not pushed back to the map.
			Assert.Equal(region, map.Region);
		}

		[Fact]
		public void Push_pins_become_annotations_until_the_map_is_unbound()
		{
			var map = new MKMapView();
			map.BindFrame(new MapFrame<PushPinFrame> { Items = new[] { new PushPinFrame("Home", "here", new Location(1, 2)) } });

			var annotation = Assert.IsType<SolmeTixMKAnnotation>(Assert.Single(map.Annotations));
			Assert.Equal("Home", annotation.Title);
			Assert.Equal("here", annotation.Subtitle);
			Assert.Equal(new CLLocationCoordinate2D(1, 2), annotation.Coordinate);

			// Unbinding removes the annotations the binding added.
			FrameBinder.Unbind(map);
			Assert.Empty(map.Annotations);
		}

		[Fact]
		public void A_burst_of_item_changes_reaches_the_map_once_on_the_main_thread()
		{
			var pins = new ObservableCollection<PushPinFrame> { Pin("a", 20) };
			// The adapter returns null for a pin titled "skip", so that pin gets no annotation.
			var frame = new MapFrame<PushPinFrame> { Items = pins }
				.WithAdapter(pin => pin.Title == "skip" ? null : new CountedAnnotation(pin));
			var map = new MKMapView();
			map.BindFrame(frame);
			var first = Assert.IsType<CountedAnnotation>(Assert.Single(map.Annotations));
			var batches = new List<bool>();
			// Each batch of added views records whether it arrived on the main thread.
			map.DidAddAnnotationViews += (sender, e) => batches.Add(NSThread.IsMain);
			var shownDuringBurst = -1;

			// All four changes run in one main-thread block; one annotation is still shown when
			// the block ends, so the changes are applied later as a single batch.
			NSRunLoop.Main.InvokeOnMainThread(() =>
			{
				pins.Add(Pin("b", 21));
				pins.Add(Pin("skip", 22));
				pins.Add(Pin("c", 23));
				pins.RemoveAt(0);
				shownDuringBurst = map.Annotations.Length;
			});
			App.WaitUntil(() => batches.Count > 0);
			// A short pause so that any second batch would have arrived before the batch count is
			// checked.
			Thread.Sleep(50);
			App.Flush();

			Assert.Equal(1, shownDuringBurst);
			Assert.True(Assert.Single(batches));
			Assert.Equal(new[] { "b", "c" }, Titles(map));
			// Removing "a" disposed its annotation.
			Assert.True(first.Disposed);

			// A collection that replaces the items drives the map from then on.
			var replaced = new ObservableCollection<PushPinFrame> { Pin("Lisbon", 24) };
			// Assigning a new collection rebuilds the annotations at once, while later changes to
			// it arrive asynchronously, hence the wait.
			frame.Items = replaced;
			Assert.Equal(new[] { "Lisbon" }, Titles(map));
			replaced.Add(Pin("Oslo", 25));
			App.WaitUntil(() => map.Annotations.Length == 2);
			Assert.Equal(new[] { "Lisbon", "Oslo" }, Titles(map));

			// Null items clear every annotation from the map.
			frame.Items = null;
			Assert.Empty(map.Annotations);
		}

		[Fact]
		public void New_annotation_views_drop_to_their_place()
		{
			var map = new MKMapView();
			var frame = new MapFrame<PushPinFrame> { Center = new Location(10, 20), ZoomLevel = 10 };
			map.BindFrame(frame);
			MKAnnotationView[] views = null;
			map.DidAddAnnotationViews += (sender, e) => views = e.Views;

			// DidAddAnnotationViews fires for the new pin, and its single view is checked at its
			// resting frame.
			frame.Items = new[] { Pin("here", 20) };

			Assert.Equal(new CGRect(145, 225, 30, 30), Assert.Single(views).Frame);
		}

		[Fact]
		public void Tracking_modes_show_follow_or_hide_the_user()
		{
			var map = new MKMapView();
			var frame = new MapFrame<PushPinFrame> { UserTrackingMode = UserTrackingMode.HeadingLocation };
			map.BindFrame(frame);
			// HeadingLocation shows the user and maps to MKUserTrackingMode.Follow, and the
			// simulated fix reaches frame.UserLocation.
			CLLocationManager.SimulateLocation(1, 2);
			Assert.True(map.ShowsUserLocation);
			Assert.Equal(MKUserTrackingMode.Follow, map.UserTrackingMode);
			Assert.Equal(new Location(1, 2), frame.UserLocation);

			// Location alone keeps the user shown but stops following.
			frame.UserTrackingMode = UserTrackingMode.Location;
			Assert.True(map.ShowsUserLocation);
			Assert.Equal(MKUserTrackingMode.None, map.UserTrackingMode);

			// None hides the user and clears UserLocation, and fixes arriving afterwards are
			// ignored.
			frame.UserTrackingMode = UserTrackingMode.None;
			CLLocationManager.SimulateLocation(3, 4);
			Assert.False(map.ShowsUserLocation);
			Assert.True(frame.UserLocation.Undefined);
		}

		[Fact]
		public void Each_device_location_reaches_the_frame_while_tracking()
		{
			var map = new MKMapView();
			var frame = new MapFrame<PushPinFrame> { UserTrackingMode = UserTrackingMode.Location };
			map.BindFrame(frame);

			CLLocationManager.SimulateLocation(1, 2);
			Assert.Equal(new Location(1, 2), frame.UserLocation);
			CLLocationManager.SimulateLocation(3, 4);
			Assert.Equal(new Location(3, 4), frame.UserLocation);

			// After unbinding, device locations no longer reach the frame, which keeps its last
			// value.
			FrameBinder.Unbind(map);
			CLLocationManager.SimulateLocation(5, 6);
			Assert.Equal(new Location(3, 4), frame.UserLocation);
		}

		[Fact]
		public void Adapters_given_with_WithAdapter_make_the_annotations()
		{
			// Sets one pin, binds a new map to the frame and returns the single annotation made.
			static MKAnnotation Shown(MapFrame<PushPinFrame> frame)
			{
				var map = new MKMapView();
				frame.Items = new[] { Pin("pin", 20) };
				map.BindFrame(frame);
				return (MKAnnotation)Assert.Single(map.Annotations);
			}

			// A setup callback stores the function on the frame's MKMapView adapter, and that
			// function then makes the annotations.
			var bySetup = new MapFrame<PushPinFrame>().WithAdapter(adapter => adapter.CreateAnnotationFunc = pin => new CountedAnnotation(pin));
			Assert.NotNull(bySetup.AsMKMapViewAdapter().CreateAnnotationFunc);
			Assert.IsType<CountedAnnotation>(Shown(bySetup));

			// A null function still creates an adapter, which falls back to SolmeTixMKAnnotation.
			var byNullFunction = new MapFrame<PushPinFrame>().WithAdapter((Func<PushPinFrame, MKAnnotation>)null);
			Assert.NotNull(byNullFunction.AsMKMapViewAdapter());
			Assert.IsType<SolmeTixMKAnnotation>(Shown(byNullFunction));

			// A custom adapter takes the place of the MKMapView adapter, so AsMKMapViewAdapter
			// returns null and FixedAdapter makes the annotation.
			var byAdapter = new MapFrame<PushPinFrame>().WithAdapter(new FixedAdapter());
			Assert.Null(byAdapter.AsMKMapViewAdapter());
			Assert.Equal("fixed", Shown(byAdapter).Title);
		}
	}
}

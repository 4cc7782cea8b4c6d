/*
 * Sets and reads an MKMapView's region either from a pair of corners or from a center and an
 * integer zoom level. Zoom levels are converted through a Mercator pixel space: at level 20 one
 * view point spans one pixel, and each level below that doubles the scale. GetZoomLevel reverses
 * this, working from the current longitude span and the view width.
 */
namespace System
{
	static class MKMapViewExtentionMethods
	{
		/// <summary>
		/// Longitude 0 and the equator map to this pixel value; with the radius below, longitudes
		/// ±180° land at 0 and at twice this value.
		/// </summary>
		const double MERCATOR_OFFSET = 268435456;
		const double MERCATOR_RADIUS = 85445659.44705395;
		static double LongitudeToPixelSpaceX (double longitude)
		{
			// For example, longitude 90 gives offset + radius·π/2, three quarters of the way
			// across the pixel space.
			return Math.Round (MERCATOR_OFFSET + MERCATOR_RADIUS * longitude * Math.PI / 180.0);
		}

		static double LatitudeToPixelSpaceY (double latitude)
		{
			// Pixel y grows southward, so positive latitudes give values below the offset.
			return Math.Round (MERCATOR_OFFSET - MERCATOR_RADIUS * Math.Log ((1 + Math.Sin (latitude * Math.PI / 180.0)) / (1 - Math.Sin (latitude * Math.PI / 180.0))) / 2.0);
		}

		static double PixelSpaceXToLongitude (double pixelX)
		{
			return ((Math.Round (pixelX) - MERCATOR_OFFSET) / MERCATOR_RADIUS) * 180.0 / Math.PI;
		}

		static double PixelSpaceYToLatitude (double pixelY)
		{
			// Inverse of the latitude mapping; like the forward mappings, the pixel value is
			// rounded first.
			return (Math.PI / 2.0 - 2.0 * Math.Atan (Math.Exp ((Math.Round (pixelY) - MERCATOR_OFFSET) / MERCATOR_RADIUS))) * 180.0 / Math.PI;
		}

		static private MapKit.MKCoordinateSpan CoordinateSpanWithMapView (CoreGraphics.CGSize mapSizeInPixels, CoreLocation.CLLocationCoordinate2D centerCoordinate, int zoomLevel)
		{
			var centerPixelX = LongitudeToPixelSpaceX (centerCoordinate.Longitude);
			var centerPixelY = LatitudeToPixelSpaceY (centerCoordinate.Latitude);
			// Zoom 20 gives scale 1, so the view's size maps one-to-one into pixel space; zoom 18
			// gives scale 4.
			var zoomExponent = 20 - zoomLevel;
			var zoomScale = Math.Pow (2, zoomExponent);
			var mapSizeInPixelsWidth = mapSizeInPixels.Width * zoomScale;
			var mapSizeInPixelsHeight = mapSizeInPixels.Height * zoomScale;
			var topLeftPixelX = centerPixelX - mapSizeInPixelsWidth / 2;
			var topLeftPixelY = centerPixelY - mapSizeInPixelsHeight / 2;
			var minLng = PixelSpaceXToLongitude (topLeftPixelX);
			var maxLng = PixelSpaceXToLongitude (topLeftPixelX + mapSizeInPixelsWidth);
			var longitudeDelta = maxLng - minLng;
			var minLat = PixelSpaceYToLatitude (topLeftPixelY);
			var maxLat = PixelSpaceYToLatitude (topLeftPixelY + mapSizeInPixelsHeight);
			// Negated because pixel y grows southward, so the bottom edge's latitude (maxLat) is
			// lower than the top's.
			var latitudeDelta = -1 * (maxLat - minLat);
			var span = new MapKit.MKCoordinateSpan (latitudeDelta, longitudeDelta);
			return span;
		}	

		public static void SetRegion (this MapKit.MKMapView self, SolmeTix.Location topLeftLocation, SolmeTix.Location bottomRightLocation, bool animated = true)
		{
			// If either corner is undefined, the map is left as it is.
			if (topLeftLocation.Undefined || bottomRightLocation.Undefined) {
				return;
			}
			// With the top-left corner north and west of the bottom-right, both deltas are
			// positive; for example, latitudes 10 and 4 give a span of 6 and a center latitude of
			// 7.
			var latitudeDelta = topLeftLocation.Latitude - bottomRightLocation.Latitude;
			var longitudeDelta = bottomRightLocation.Longitude - topLeftLocation.Longitude;
			var span = new MapKit.MKCoordinateSpan (latitudeDelta, longitudeDelta);
			var center = new CoreLocation.CLLocationCoordinate2D (bottomRightLocation.Latitude + latitudeDelta / 2, topLeftLocation.Longitude + longitudeDelta / 2);
			var region = new MapKit.MKCoordinateRegion (center, span);
			self.SetRegion (region, animated);
		}

		/// <summary>
		/// If the center is Undefined, the map is left unchanged.
		/// </summary>
		public static void SetRegion (this MapKit.MKMapView self, SolmeTix.Location center, int zoomLevel, bool animated = true)
		{
			if (center.Undefined) {
				return;
			}
			const int MAX_GOOGLE_LEVELS = 28;
			// Levels above 28 are clamped to 28; lower values, including negative ones, pass
			// through unchanged.
			zoomLevel = Math.Min (zoomLevel, MAX_GOOGLE_LEVELS);
			var centerC = new CoreLocation.CLLocationCoordinate2D (center.Latitude, center.Longitude);
			var span = CoordinateSpanWithMapView (self.Bounds.Size, centerC, zoomLevel);
			var region = new MapKit.MKCoordinateRegion (centerC, span);
			self.SetRegion (region, animated);
		}

		public static int GetZoomLevel (this MapKit.MKMapView self)
		{
			// Inverts the span formula: the longitude span converted to pixel-space width, divided
			// by the view width, gives the scale. For example, a span 4 × the view width in pixels
			// gives exponent 2.
			var zoomScale = self.Region.Span.LongitudeDelta * MERCATOR_RADIUS * Math.PI 
            / (180.0 * self.Bounds.Size.Width) ;
			var zoomExponent = Math.Log (zoomScale, 2);
			// The exponent is rounded to the nearest whole number, so the example above yields
			// zoom 18, and fractional zooms come back as the closest integer.
			var zoomLevel = 20 - (int)Math.Round (zoomExponent);
			return zoomLevel;
		}
	}
}

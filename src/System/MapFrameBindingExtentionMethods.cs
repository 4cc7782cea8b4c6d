/*
 * Fluent helpers that attach an MKMapView annotation adapter to a map frame as a frame extension
 * and read it back. The delegate and setup-action overloads build a MapFrameToMKMapViewAdapter<T>
 * and pass it to the adapter overload. That overload calls ExtendBy and returns the same frame for
 * chaining.
 */
namespace System
{
	/// <summary>
	/// Hidden from editor completion lists; the methods can still be called.
	/// </summary>
	[ComponentModel.EditorBrowsable(ComponentModel.EditorBrowsableState.Never)]
	public static class MapFrameBindingExtentionMethods
	{
		public static SolmeTix.Presentation.Frames.MapFrame<T> WithAdapter<T> (this SolmeTix.Presentation.Frames.MapFrame<T> self, Func<T, MapKit.MKAnnotation> createAnnotation) where T : SolmeTix.Presentation.IPushPinFrame
		{
			return self.WithAdapter (new SolmeTix.Presentation.Bindings.MapFrameToMKMapViewAdapter<T> {CreateAnnotationFunc = createAnnotation});
		}

		public static SolmeTix.Presentation.Frames.MapFrame<T> WithAdapter<T> (this SolmeTix.Presentation.Frames.MapFrame<T> self, SolmeTix.Presentation.Bindings.IMapFrameToMKMapViewAdapter adapter) where T : SolmeTix.Presentation.IPushPinFrame
		{
			self.ExtendBy (adapter);
			return self;
		}

		public static SolmeTix.Presentation.Frames.MapFrame<T> WithAdapter<T> (this SolmeTix.Presentation.Frames.MapFrame<T> self, Action<SolmeTix.Presentation.Bindings.MapFrameToMKMapViewAdapter<T>> setupAdapter) where T : SolmeTix.Presentation.IPushPinFrame
		{
			var adapter = new SolmeTix.Presentation.Bindings.MapFrameToMKMapViewAdapter<T> ();
			// The setup action runs before the adapter is attached to the frame.
			setupAdapter.Invoke (adapter);
			return self.WithAdapter (adapter);
		}

		public static SolmeTix.Presentation.Bindings.MapFrameToMKMapViewAdapter<T> AsMKMapViewAdapter<T> (
			this SolmeTix.Presentation.Frames.MapFrame<T> self) where T : SolmeTix.Presentation.IPushPinFrame
		{
			// Returns null when the attached adapter is not a MapFrameToMKMapViewAdapter<T>, for
			// example a custom IMapFrameToMKMapViewAdapter.
			return self.As<SolmeTix.Presentation.Bindings.IMapFrameToMKMapViewAdapter> () as SolmeTix.Presentation.Bindings.MapFrameToMKMapViewAdapter<T>;
		}
	}
}

/*
 * Turns map items into MapKit annotations. The default adapter wraps a push-pin frame in an
 * annotation and returns null for any other item. The base class routes the untyped interface call
 * through a typed virtual method that falls back to the default adapter. The sealed subclass lets
 * a settable delegate replace that fallback.
 */
using System;
using MapKit;
using SolmeTix.Presentation.Frames;
using SolmeTix.Presentation;

namespace SolmeTix.Presentation.Bindings
{	
	sealed class DefaulMapFrameToMKMapViewAdapter : IMapFrameToMKMapViewAdapter
	{
		public MKAnnotation CreateAnnotation (object item)
		{
			var pushPinFrame = item as IPushPinFrame;
			if (pushPinFrame == null) {
				return null;
			}
			return new SolmeTixMKAnnotation (pushPinFrame);
		}
	}
	
	public abstract class MapFrameToMKMapViewAdapterBase<T>
		: IMapFrameToMKMapViewAdapter
	{
		readonly IMapFrameToMKMapViewAdapter _defaultAdapter;

		public MapFrameToMKMapViewAdapterBase ()
		{
			_defaultAdapter = new DefaulMapFrameToMKMapViewAdapter ();
		}

		public virtual MKAnnotation CreateAnnotation (T item)
		{
			return _defaultAdapter.CreateAnnotation (item);
		}

		MKAnnotation IMapFrameToMKMapViewAdapter.CreateAnnotation (object item)
		{
			// An item that cannot be cast to T throws InvalidCastException here.
			return CreateAnnotation ((T)item);
		}
	}
	
	public sealed class MapFrameToMKMapViewAdapter<T>
		: MapFrameToMKMapViewAdapterBase<T>
	{
		public Func<T, MKAnnotation> CreateAnnotationFunc { get; set; }

		public override MKAnnotation CreateAnnotation (T item)
		{
			if (CreateAnnotationFunc == null) {
				return base.CreateAnnotation (item);
			}
			return CreateAnnotationFunc (item);
		}
	}
}

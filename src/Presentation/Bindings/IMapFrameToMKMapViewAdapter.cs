/*
 * Contract for turning an arbitrary item into a map annotation.
 */
using MapKit;

namespace SolmeTix.Presentation.Bindings
{
    public interface IMapFrameToMKMapViewAdapter
    {
        MKAnnotation CreateAnnotation(object item);
    }
}

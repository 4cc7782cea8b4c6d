/*
 * Contract for a section header or footer view. It is bound to a container, a source, a model, an
 * index and a kind, and it can measure its height for a given width.
 */
using System;

namespace SolmeTix
{
    public interface IBindableSupplementaryView<CONTAINER, SOURCE> where CONTAINER : UIKit.UIView where SOURCE : class
    {
        CONTAINER ContainerView { get; }
        SOURCE Source { get; }
        object ViewModel {get;}
        UIKit.UICollectionElementKindSection Kind { get; }
        Int32 Index { get; }
        void BindSection(CONTAINER containerView, SOURCE source, object model, int index, UIKit.UICollectionElementKindSection kind);
        nfloat CalculateHeight(CONTAINER containerView, object model, UIKit.UICollectionElementKindSection kind, nfloat width);
        void OnWillDisplay();
    }
}

/*
 * Contract for building a collection view source from a list frame.
 */
using UIKit;

namespace SolmeTix.Presentation.Bindings
{
    public interface ICollectionViewSourceProvider
    {
        UICollectionViewSource CreateSource(IListFrame frame, UICollectionView view);
    }
}

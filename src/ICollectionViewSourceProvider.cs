/*
 * Contract for building a collection view source for a list frame.
 */
using UIKit;

namespace SolmeTix
{
    public interface ICollectionViewSourceProvider
    {
        UICollectionViewSource CreateSource(IListFrame frame, UICollectionView view);
    }
}

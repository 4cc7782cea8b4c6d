/*
 * Bundles the data used to bind one collection view cell: item, cell, cell type, section position
 * and category.
 */
using SolmeTix;
using UIKit;

namespace SolmeTix
{
    public struct CollectionViewCellBindingArgs
    {
        public object Item;
        public string CellType;
        public UICollectionViewCell Cell;
        public ItemPositionEnum PositionInSection;
        public string Category;
    }
}

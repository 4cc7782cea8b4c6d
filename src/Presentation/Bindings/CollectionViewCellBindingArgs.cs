/*
 * An untyped bundle of a cell, its item, cell type, category and position in its section.
 */
using Foundation;
using UIKit;

namespace SolmeTix.Presentation.Bindings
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

/*
 * A typed copy of the untyped binding args. Only Item is converted, by a cast to T; the other four
 * fields are copied unchanged.
 */
using System;
using System.Runtime.CompilerServices;
using UIKit;

namespace SolmeTix.Presentation.Bindings
{
    public struct CollectionViewCellBindingArgs<T>
    {
        internal CollectionViewCellBindingArgs (CollectionViewCellBindingArgs source)
        {
            // Throws when Item is not a T, and also when Item is null and T is a non-nullable
            // value type.
            Item = (T) source.Item;
            CellType = source.CellType;
            Cell = source.Cell;
            PositionInSection = source.PositionInSection;
            Category = source.Category;
        }

        public T Item;
        public String CellType;
        public UICollectionViewCell Cell;
        public ItemPositionEnum PositionInSection;
        public string Category;
    }
}

/*
 * Binds a frame object to a collection view cell by passing it to the cell's BindItem; NeedUnbind
 * returns false.
 */
using UIKit;

namespace SolmeTix.Presentation.Bindings
{
    internal class ItemWithUICollectionViewCellBinder : BindingController<UICollectionViewCell, object>
    {
        protected override bool NeedUnbind => false;

        protected override bool CanBind => View is IBindableCell;

        protected override void Bind ()
        {
            if (View is IBindableCell)
                (View as IBindableCell).BindItem (Frame);
        }
    }
}

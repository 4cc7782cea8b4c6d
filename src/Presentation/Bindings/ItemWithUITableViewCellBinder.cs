/*
 * Hands any item to a table cell that implements IBindableCell. CanBind rejects other cells, and
 * NeedUnbind is false because nothing is subscribed.
 */
using SolmeTix.Presentation;
using UIKit;

namespace SolmeTix.Presentation.Bindings
{
    internal class ItemWithUITableViewCellBinder : BindingController<UITableViewCell, object>
    {
        protected override bool NeedUnbind { get { return false; } }

        protected override bool CanBind { get { return View is IBindableCell; } }

        protected override void Bind()
        {
            if (View is IBindableCell)
            {
                (View as IBindableCell).BindItem(Frame);
            }
        }
    }
}

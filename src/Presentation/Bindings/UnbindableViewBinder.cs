/*
 * Binding that needs no setup; unbinding calls the view's own Unbind before the base cleanup.
 */
using UIKit;

namespace SolmeTix.Presentation.Bindings
{
    internal class UnbindableViewBinder :
    BindingController<IUnbindable, object>
    {
        protected override void Bind()
        {

        }

        protected override void Unbind()
        {
            View.Unbind();
            base.Unbind();
        }
    }
}

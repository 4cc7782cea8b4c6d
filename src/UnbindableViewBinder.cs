/*
 * Binds nothing; on unbind it calls the view's own Unbind before the base cleanup.
 */
namespace SolmeTix
{
    public class UnbindableViewBinder : BindingController<IUnbindable, object>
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

/*
 * Shows the image file named by the bound string, or clears the image for null. No handlers are
 * attached, so NeedUnbind is false.
 */
using SolmeTix.Presentation.Bindings;
using UIKit;

namespace SolmeTix.Presentation.Bindings
{
    internal class StringWithUIImageViewBinder : BindingController<UIImageView, string>
    {
        protected override bool NeedUnbind
        {
            get { return false; }
        }

        protected override void Bind()
        {
            if (Frame != null)
                View.Image = UIImage.FromFile(Frame);
            else
                View.Image = null;
        }
    }
}

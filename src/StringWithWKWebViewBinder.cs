/*
 * Loads the frame string into the WKWebView as an HTML document, with no base URL for resolving
 * relative links.
 */
using WebKit;

namespace SolmeTix
{
    public class StringWithWKWebViewBinder : BindingController<WKWebView, string>
    {
        protected override bool NeedUnbind
        {
            get
            {
                return false;
            }
        }

        protected override void Bind()
        {
            View.LoadHtmlString(Frame, null);
        }
    }
}

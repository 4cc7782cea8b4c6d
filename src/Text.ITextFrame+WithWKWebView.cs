/*
 * Renders an ITextFrame's Text, not its DisplayText, as HTML in a WKWebView with no base URL,
 * reloading on each Text change until unbind.
 */
using System.ComponentModel;
using UIKit;
using WebKit;

namespace SolmeTix
{
    public class TextFrameWithWKWebViewBinder : BindingController<WKWebView, ITextFrame>
    {
        protected override void Bind()
        {
            UpdateContent();

            Frame.PropertyChanged += OnFramePropertyChanged;
        }

        protected override void Unbind()
        {
            Frame.PropertyChanged -= OnFramePropertyChanged;
            base.Unbind();
        }

        void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Changes to DisplayText or any other property do not reload the page.
            if (args.PropertyName == nameof(ITextFrame.Text))
                UpdateContent();
        }

        void UpdateContent()
        {
            View.LoadHtmlString(Frame.Text, null);
        }
    }
}

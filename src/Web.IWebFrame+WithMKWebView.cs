/*
 * Binds an IWebFrame to a WKWebView in both directions and serves as the frame's IWebManager. At
 * bind it wipes the web view's website data, copies the shared cookies in, and only then loads
 * Content or Url. A nested navigation delegate turns commit, finish and failure callbacks into
 * frame updates, and a flag keeps those write-backs from reaching the reload logic.
 */
using System;
using System.ComponentModel;
using UIKit;
using Foundation;
using WebKit;
using System.Threading.Tasks;

namespace SolmeTix
{
    public class WebFrameWithMKWebViewBinder : BindingController<WKWebView, IWebFrame>, IWebManager
    {
        /// <summary>
        /// Set only around the binder's own writes to Frame.Url and Frame.Content; while it is
        /// true, OnPropertyChanged ignores every change, so a write-back does not reload the page
        /// it came from.
        /// </summary>
        private volatile bool _propertyChangedBlocked = false;

        protected override void Bind()
        {
            // Hands this binder to the frame as its IWebManager, so calls made through the frame
            // act on View.
            Frame.ExtendBy<IWebManager>(this);

            Frame.PropertyChanged += OnPropertyChanged;
            // The delegate holds a reference to this binder; Unbind clears it first so callbacks
            // stop reaching a detached binder.
            View.NavigationDelegate = new NavigationDelegate(this);

            // Loading waits for the cookie sync so that the first request runs with the copied
            // cookies; a fault is logged by its message only.
            UpdateCookies()
                .OnFaultOnUI(ex => Log.Error(ex.Message))
                .OnContinueOnUI(UpdateView);
        }

        protected override void Unbind()
        {
            View.NavigationDelegate = null;
            Frame.PropertyChanged -= OnPropertyChanged;
            base.Unbind();
        }

        private async Task UpdateCookies()
        {
            // Removing every data type since the distant past clears what earlier sessions stored,
            // so old cookies do not mix with the ones copied in below, one awaited at a time.
            await View.Configuration.WebsiteDataStore.RemoveDataOfTypesAsync(WKWebsiteDataStore.AllWebsiteDataTypes, NSDate.DistantPast);

            foreach (var cookie in NSHttpCookieStorage.SharedStorage.Cookies)
            {
                await View.Configuration.WebsiteDataStore.HttpCookieStore.SetCookieAsync(cookie);
            }
        }

        private void UpdateView()
        {
            // Content takes precedence and is loaded with Url as its base; with neither set,
            // nothing loads.
            if (Frame.Content != null)
            {
                View.LoadHtmlString(Frame.Content, Frame.Url);
            }
            else if (Frame.Url != null)
            {
                View.LoadRequest(new NSUrlRequest(Frame.Url));
            }
        }

        void OnLoadStarted(object sender, EventArgs e)
        {
            _propertyChangedBlocked = true;
            // The frame's Url is set to the page that actually committed; the flag stops that
            // write from starting a new load.
            var url = new Uri(View.Url.AbsoluteString);
            Frame.Url = url;
            _propertyChangedBlocked = false;

            Frame.PageLoadingStarted(url);
        }

        void OnLoadFinished(object sender, EventArgs e)
        {
            // After each finished navigation, the page's body HTML is read back into Content, or
            // null when the script returns nothing, again with changes blocked.
            View.EvaluateJavaScript("document.body.innerHTML", (result, error) => {
                            _propertyChangedBlocked = true;
                            Frame.Content = result != null ? result.ToString() : null;
                            _propertyChangedBlocked = false;

                Frame.PageLoadingFinished(View.Url.AbsoluteString == null
                                          ? null
                                          : new Uri(View.Url.AbsoluteString));
            });
        }

        void OnLoadError(object sender, UIWebErrorArgs e)
        {
            // The failing URL is read from the error's user info; an error without it reports no URL.
            var failingUrl = e.Error.UserInfo["NSErrorFailingURLStringKey"]?.ToString();
            Frame.PageLoadingFailed(failingUrl == null ? null : new Uri(failingUrl),
                                               new Exception(e.Error.LocalizedFailureReason + ". " +
                                                             e.Error.LocalizedDescription));
        }

        void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_propertyChangedBlocked)
                return;

            // A cleared Content or Url loads an empty HTML string instead of leaving the old page
            // shown; other property names are ignored.
            switch (e.PropertyName)
            {
                case nameof(IWebFrame.Content):
                {
                    if (Frame.Content == null)
                        View.LoadHtmlString(string.Empty, null);
                    else
                        View.LoadHtmlString(Frame.Content, null);
                    break;
                }
                case nameof(IWebFrame.Url):
                {
                    if (Frame.Url == null)
                        View.LoadHtmlString(string.Empty, null);
                    else
                        View.LoadRequest(new NSUrlRequest(Frame.Url));
                    break;
                }
            }
        }

        bool IWebManager.CanGoBack() => View.CanGoBack;

        bool IWebManager.CanGoForward() => View.CanGoForward;

        Task<string> IWebManager.EvaluateJavascript(string javascript)
            => View.EvaluateJavaScriptAsync(javascript).ContinueWith(task => task.Result?.ToString());
        

        string IWebManager.GetPageTitle() => View.Title;

        void IWebManager.GoBack() => View.GoBack();

        void IWebManager.GoForward() => View.GoForward();

        bool IWebManager.IsLoading() => View.IsLoading;

        void IWebManager.Reload() => View.Reload();

        void IWebManager.StopLoading() => View.StopLoading();

        sealed class NavigationDelegate : WKNavigationDelegate
        {
            readonly WebFrameWithMKWebViewBinder _binder;

            public NavigationDelegate(WebFrameWithMKWebViewBinder binder)
            {
                _binder = binder;
            }

            public override void DecidePolicy(WKWebView webView, WKNavigationResponse navigationResponse, Action<WKNavigationResponsePolicy> decisionHandler)
            {
                // Responses that are not HTTP (HTML strings, local files) carry no cookies to copy
                // and are allowed at once.
                if (!(navigationResponse.Response is NSHttpUrlResponse))
                {
                    decisionHandler?.Invoke(WKNavigationResponsePolicy.Allow);
                    return;
                }

                // Copies the web view's cookies back into shared storage so native requests see
                // cookies set by pages; the copy completes asynchronously, and the response is
                // allowed without waiting for it.
                webView.Configuration.WebsiteDataStore.HttpCookieStore.GetAllCookies(cookies =>
                {
                    cookies.Foreach(cookie => NSHttpCookieStorage.SharedStorage.SetCookie(cookie));
                });

                decisionHandler?.Invoke(WKNavigationResponsePolicy.Allow);
            }

            public override void DidFinishNavigation(WKWebView webView, WKNavigation navigation)
            {
                _binder.OnLoadFinished(this, EventArgs.Empty);
            }

            public override void DidFailNavigation(WKWebView webView, WKNavigation navigation, NSError error)
            {
                _binder.OnLoadError(this, new UIWebErrorArgs(error));
            }

            /// <summary>
            /// A load that fails before commit, such as an unreachable host, is reported the same way.
            /// </summary>
            public override void DidFailProvisionalNavigation(WKWebView webView, WKNavigation navigation, NSError error)
            {
                _binder.OnLoadError(this, new UIWebErrorArgs(error));
            }

            public override void DidCommitNavigation(WKWebView webView, WKNavigation navigation)
            {
                _binder.OnLoadStarted(this, EventArgs.Empty);
            }

            public override void DidReceiveAuthenticationChallenge(WKWebView webView, NSUrlAuthenticationChallenge challenge, Action<NSUrlSessionAuthChallengeDisposition, NSUrlCredential> completionHandler)
            {
                // Authentication challenges get the system's default handling, with no credential
                // supplied.
                completionHandler?.Invoke(NSUrlSessionAuthChallengeDisposition.PerformDefaultHandling, null);
            }
        }
    }
}

/*
 * Keeps a WKWebView and an IWebFrame model in step in both directions. Bind registers the binder
 * as the frame's IWebManager, listens for frame property changes and installs a navigation
 * delegate. It then copies the shared cookie store into the web view before loading the frame's
 * content or address. Navigation callbacks come back through the delegate into private handlers,
 * which write Url and Content into the frame and report load start, finish and failure. Cookies
 * also flow back into shared storage on every HTTP response.
 */
using System;
using System.ComponentModel;
using Foundation;
using WebKit;
using System.Threading.Tasks;
using UIKit;

namespace SolmeTix
{
    public class WebFrameWithWKWebViewBinder : BindingController<WKWebView, IWebFrame>, IWebManager
    {
        /// <summary>
        /// While true, OnPropertyChanged ignores frame changes, so the binder's own writes of the
        /// view's state into the frame do not start another load.
        /// </summary>
        volatile bool _propertyChangedBlocked;

        /// <summary>
        /// Forwards WebKit navigation callbacks to the binder it was created with.
        /// </summary>
        private class NavigationDelegate : WKNavigationDelegate
        {
            private readonly WebFrameWithWKWebViewBinder _binder;

            public NavigationDelegate(WebFrameWithWKWebViewBinder binder)
            {
                _binder = binder;
            }

            public override void DecidePolicy(WKWebView webView, WKNavigationResponse navigationResponse, Action<WKNavigationResponsePolicy> decisionHandler)
            {
                // For HTTP responses the web view's cookies are copied into the shared store so later
                // native requests see them; other responses (HTML strings, local files) carry none.
                // Every response is allowed.
                if (navigationResponse.Response is NSHttpUrlResponse)
                {
                    webView.Configuration.WebsiteDataStore.HttpCookieStore.GetAllCookies((cookies) =>
                    {
                        cookies.Foreach((cookie) =>
                        {
                            NSHttpCookieStorage.SharedStorage.SetCookie(cookie);
                        });
                    });
                }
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

            // A load that fails before commit, such as an unreachable host, is reported the same way.
            public override void DidFailProvisionalNavigation(WKWebView webView, WKNavigation navigation, NSError error)
            {
                _binder.OnLoadError(this, new UIWebErrorArgs(error));
            }

            /// <summary>
            /// Commit, not the start of the request, counts as the page load starting, so the
            /// frame's Url changes only once the new page begins to arrive.
            /// </summary>
            public override void DidCommitNavigation(WKWebView webView, WKNavigation navigation)
            {
                _binder.OnLoadStarted(this, EventArgs.Empty);
            }

            /// <summary>
            /// Every challenge gets default handling with no credential supplied.
            /// </summary>
            public override void DidReceiveAuthenticationChallenge(WKWebView webView, NSUrlAuthenticationChallenge challenge, Action<NSUrlSessionAuthChallengeDisposition, NSUrlCredential> completionHandler)
            {
                completionHandler?.Invoke(NSUrlSessionAuthChallengeDisposition.PerformDefaultHandling, null);
            }
        }

        /// <summary>
        /// The delegate is installed before the first load so that load's events reach the frame;
        /// loading waits for the cookie copy, so the first request can carry the shared cookies.
        /// </summary>
        protected override void Bind()
        {
            Frame.ExtendBy<IWebManager>(this);
            Frame.PropertyChanged += OnPropertyChanged;
            View.NavigationDelegate = new NavigationDelegate(this);
            Frame.ClearCookiesMethod = ClearCookies;

            UpdateCookies().OnFaultOnUI(ex =>
            {
                Log.Error(ex.Message);
            })
            .OnContinueOnUI(() =>
            {
                UpdateView();
            });
        }

        /// <summary>
        /// The delegate and handler are detached before the base unbinds, so no later callback
        /// writes into the frame.
        /// </summary>
        protected override void Unbind()
        {
            View.NavigationDelegate = null;
            Frame.PropertyChanged -= OnPropertyChanged;
            base.Unbind();
        }

        /// <summary>
        /// Makes the web view's store mirror shared storage: every existing cookie is deleted, then
        /// each shared cookie is added, one awaited call at a time. With empty shared storage the
        /// web view ends with no cookies.
        /// </summary>
        async private Task UpdateCookies()
        {
            foreach (NSHttpCookie cookie in await View.Configuration.WebsiteDataStore.HttpCookieStore.GetAllCookiesAsync())
            {
                await View.Configuration.WebsiteDataStore.HttpCookieStore.DeleteCookieAsync(cookie);
            }
            foreach (NSHttpCookie cookie in NSHttpCookieStorage.SharedStorage.Cookies)
            {
                await View.Configuration.WebsiteDataStore.HttpCookieStore.SetCookieAsync(cookie);
            }
        }

        /// <summary>
        /// Used as the frame's ClearCookiesMethod; it empties only the web view's store and leaves
        /// shared storage as it is.
        /// </summary>
        async private Task ClearCookies()
        {
            foreach (NSHttpCookie cookie in await View.Configuration.WebsiteDataStore.HttpCookieStore.GetAllCookiesAsync())
            {
                await View.Configuration.WebsiteDataStore.HttpCookieStore.DeleteCookieAsync(cookie);
            }
        }

        /// <summary>
        /// Content wins over Url. If both are set, the HTML is loaded with Url as its base address.
        /// If neither is set, nothing is loaded.
        /// </summary>
        private void UpdateView()
        {
            if (Frame.Content != null)
            {
                View.LoadHtmlString(Frame.Content, Frame.Url);
            }
            else if (Frame.Url != null)
            {
                View.LoadRequest(new NSUrlRequest(Frame.Url));
            }
        }

        /// <summary>
        /// The flag is raised only around the Url write, so the frame records the committed address
        /// without OnPropertyChanged issuing a second request for it.
        /// </summary>
        private void OnLoadStarted(object sender, EventArgs e)
        {
            _propertyChangedBlocked = true;
            var uri = new Uri(View.Url.AbsoluteString);
            Frame.Url = uri;
            _propertyChangedBlocked = false;
            Frame.PageLoadingStarted(uri);
        }

        private void OnLoadFinished(object sender, EventArgs e)
        {
            // After each load the body's HTML is read back into Content, guarded by the flag so it
            // is not reloaded as an HTML string; a failed script leaves Content null.
            View.EvaluateJavaScript("document.body.innerHTML", (result, error) =>
              {
                  _propertyChangedBlocked = true;
                  Frame.Content = result?.ToString();
                  _propertyChangedBlocked = false;
                  Frame.PageLoadingFinished(View.Url.AbsoluteString == null ? null : new Uri(View.Url.AbsoluteString));
              });
        }

        private void OnLoadError(object sender, UIWebErrorArgs e)
        {
            // The failing address is read from the error's user info under the
            // NSErrorFailingURLStringKey key (an error without it reports no address); reason and
            // description are joined with ". ".
            var failingUrl = e.Error.UserInfo["NSErrorFailingURLStringKey"]?.ToString();
            Frame.PageLoadingFailed(failingUrl == null ? null : new Uri(failingUrl),
                new Exception(e.Error.LocalizedFailureReason+". "+e.Error.LocalizedDescription));
        }

        /// <summary>
        /// Only changes made outside the binder get here. Content is loaded with no base address.
        /// Setting either property to null shows an empty page. Other property names are ignored.
        /// </summary>
        void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_propertyChangedBlocked)
            {
                return;
            }

            switch (e.PropertyName)
            {
                case "Content":
                    if (Frame.Content == null)
                    {
                        View.LoadHtmlString("", null);
                    }
                    else
                    {
                        View.LoadHtmlString(Frame.Content, null);
                    }
                    break;
                case "Url":
                    if (Frame.Url == null)
                    {
                        View.LoadHtmlString("", null);
                    }
                    else
                    {
                        View.LoadRequest(new NSUrlRequest(Frame.Url));
                    }
                    break;
            }
        }

        /// <summary>
        /// The IWebManager members below are explicit implementations that pass straight to the web
        /// view; callers reach them through the frame extension registered in Bind.
        /// </summary>
        bool IWebManager.CanGoBack()
        {
            return View.CanGoBack;
        }

        bool IWebManager.CanGoForward()
        {
            return View.CanGoForward;
        }

        Task<string> IWebManager.EvaluateJavascript(string javascript)
        {
            // The script result is converted with ToString (a script with no value gives null); a
            // faulted script rethrows when Result is read.
            return View.EvaluateJavaScriptAsync(javascript).ContinueWith((task) =>
           {
               return task.Result?.ToString();
           });
        }

        string IWebManager.GetPageTitle()
        {
            return View.Title;
        }

        void IWebManager.GoBack()
        {
            View.GoBack();
        }

        void IWebManager.GoForward()
        {
            View.GoForward();
        }

        bool IWebManager.IsLoading()
        {
            return View.IsLoading;
        }

        void IWebManager.Reload()
        {
            View.Reload();
        }

        void IWebManager.StopLoading()
        {
            View.StopLoading();
        }
    }
}

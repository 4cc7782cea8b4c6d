// Stand-in for the iOS SDK (WebKit): the web view, its simulated navigations, history and scripts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using AngleSharp.Dom;
using AngleSharp.Html.Parser;
using CoreGraphics;
using Foundation;
using Jint;
using Jint.Runtime.Interop;
using UIKit;

namespace WebKit
{
	public delegate void WKJavascriptEvaluationResult(NSObject result, NSError error);

	public enum WKNavigationResponsePolicy : long
	{
		Cancel,
		Allow,
	}

	public class WKNavigation : NSObject
	{
	}

	public class WKNavigationResponse : NSObject
	{
		public WKNavigationResponse(NSUrlResponse response)
		{
			Response = response;
		}

		public NSUrlResponse Response { get; }
	}

	/// <summary>Without overrides a navigation is allowed and challenges get the default handling.</summary>
	public class WKNavigationDelegate : NSObject
	{
		public virtual void DecidePolicy(WKWebView webView, WKNavigationResponse navigationResponse, Action<WKNavigationResponsePolicy> decisionHandler) =>
			decisionHandler(WKNavigationResponsePolicy.Allow);

		public virtual void DidCommitNavigation(WKWebView webView, WKNavigation navigation)
		{
		}

		public virtual void DidFinishNavigation(WKWebView webView, WKNavigation navigation)
		{
		}

		public virtual void DidFailNavigation(WKWebView webView, WKNavigation navigation, NSError error)
		{
		}

		public virtual void DidFailProvisionalNavigation(WKWebView webView, WKNavigation navigation, NSError error)
		{
		}

		public virtual void DidReceiveAuthenticationChallenge(WKWebView webView, NSUrlAuthenticationChallenge challenge, Action<NSUrlSessionAuthChallengeDisposition, NSUrlCredential> completionHandler) =>
			completionHandler(NSUrlSessionAuthChallengeDisposition.PerformDefaultHandling, null);
	}

	/// <summary>
	/// Each load runs later on the main thread, in UIKit's order: the page is fetched, the delegate decides
	/// on the response, then the page is committed (Url, history, document) and finished, or the load fails before commit.
	/// Scripts run with Jint against the page's AngleSharp document.
	/// </summary>
	public class WKWebView : UIView
	{
		/// <summary>An entry of the history: its HTML when it came from LoadHtmlString, else fetched again.</summary>
		class Page
		{
			public NSUrl Url;
			public string Html;
		}

		readonly List<Page> _history = new List<Page>();
		int _current = -1;
		volatile WKNavigation _loading;
		IDocument _document;
		Engine _engine;

		public WKWebView() : this(CGRect.Empty, new WKWebViewConfiguration())
		{
		}

		public WKWebView(CGRect frame, WKWebViewConfiguration configuration) : base(frame)
		{
			Configuration = configuration;
		}

		public WKWebViewConfiguration Configuration { get; }

		public WKNavigationDelegate NavigationDelegate { get; set; }

		public NSUrl Url { get; private set; }

		public string Title => _document?.Title;

		public bool IsLoading => _loading != null;

		public bool CanGoBack => _current > 0;

		public bool CanGoForward => _current < _history.Count - 1;

		/// <summary>Stand-in only: the HTML of the last LoadHtmlString call.</summary>
		public string LoadedHtml { get; private set; }

		/// <summary>Stand-in only: the base URL of the last LoadHtmlString call.</summary>
		public NSUrl LoadedBaseUrl { get; private set; }

		/// <summary>
		/// The HTML is answered with a plain (not HTTP) response for its base URL, about:blank without one.
		/// </summary>
		public WKNavigation LoadHtmlString(string htmlString, NSUrl baseUrl)
		{
			LoadedHtml = htmlString;
			LoadedBaseUrl = baseUrl;
			return Navigate(new Page { Url = baseUrl ?? new NSUrl("about:blank"), Html = htmlString ?? "" }, -1);
		}

		/// <summary>
		/// Only the request's URL is used, so its method, headers and body are ignored, unlike
		/// WebKit, which sends them.
		/// </summary>
		public WKNavigation LoadRequest(NSUrlRequest request) => Navigate(new Page { Url = request.Url }, -1);

		public WKNavigation GoBack() => CanGoBack ? Navigate(_history[_current - 1], _current - 1) : null;

		public WKNavigation GoForward() => CanGoForward ? Navigate(_history[_current + 1], _current + 1) : null;

		public WKNavigation Reload() => _current >= 0 ? Navigate(_history[_current], _current) : null;

		public void StopLoading() => _loading = null;

		public void EvaluateJavaScript(string javascript, WKJavascriptEvaluationResult completionHandler)
		{
			MainLoop.Invoke(() =>
			{
				NSObject result = null;
				NSError error = null;
				try
				{
					if (_engine == null)
					{
						_engine = new Engine(options => options.SetTypeResolver(new TypeResolver { MemberNameComparer = StringComparer.OrdinalIgnoreCase }));
						_engine.SetValue("document", _document ??= new HtmlParser().ParseDocument(""));
					}
					var value = _engine.Evaluate(javascript);
					// Every result becomes an NSString of Jint's text form, unlike WebKit, which
					// returns numbers as NSNumber and arrays as NSArray.
					if (!value.IsNull() && !value.IsUndefined())
						result = new NSString(value.ToString());
				}
				catch (Exception e)
				{
					error = new NSError("A JavaScript exception occurred", e.Message);
				}
				completionHandler?.Invoke(result, error);
			});
		}

		public Task<NSObject> EvaluateJavaScriptAsync(string javascript)
		{
			var completion = new TaskCompletionSource<NSObject>();
			EvaluateJavaScript(javascript, (result, error) =>
			{
				if (error != null)
					completion.SetException(new InvalidOperationException(error.LocalizedDescription + ": " + error.LocalizedFailureReason));
				else
					completion.SetResult(result);
			});
			return completion.Task;
		}

		/// <summary>Starts a navigation to the page; a new page (index -1) is pushed on the history when committed.</summary>
		WKNavigation Navigate(Page page, int index)
		{
			var navigation = new WKNavigation();
			_loading = navigation;
			MainLoop.Post(() => Run(navigation, page, index));
			return navigation;
		}

		void Run(WKNavigation navigation, Page page, int index)
		{
			if (_loading != navigation)
				return;
			// The delegate is never asked about the navigation action and never told that a
			// provisional navigation started, unlike WebKit, which calls both before the response.
			var navigationDelegate = NavigationDelegate;
			var html = page.Html;
			var response = new NSUrlResponse(page.Url);
			NSError error = null;
			if (html == null)
				(response, html, error) = Fetch(page.Url, navigationDelegate);
			if (error != null)
			{
				_loading = null;
				navigationDelegate?.DidFailProvisionalNavigation(this, navigation, error);
				return;
			}
			void Decide(WKNavigationResponsePolicy policy)
			{
				if (_loading != navigation)
					return;
				// A Cancel answer ends the load here with no delegate call, unlike WebKit, which
				// reports it through DidFailProvisionalNavigation with a frame-load-interrupted
				// error.
				if (policy == WKNavigationResponsePolicy.Cancel)
				{
					_loading = null;
					return;
				}
				page.Url = response.Url;
				if (index < 0)
				{
					_history.RemoveRange(_current + 1, _history.Count - _current - 1);
					_history.Add(page);
					index = _history.Count - 1;
				}
				_current = index;
				Url = page.Url;
				_document = new HtmlParser().ParseDocument(html);
				_engine = null;
				navigationDelegate?.DidCommitNavigation(this, navigation);
				if (_loading == navigation)
					_loading = null;
				navigationDelegate?.DidFinishNavigation(this, navigation);
			}
			if (navigationDelegate == null)
				Decide(WKNavigationResponsePolicy.Allow);
			else
				navigationDelegate.DecidePolicy(this, new WKNavigationResponse(response), policy => MainLoop.Invoke(() => Decide(policy)));
		}

		/// <summary>Fetches http(s) with HttpClient; file:, data: and about: give a plain NSUrlResponse.</summary>
		(NSUrlResponse, string, NSError) Fetch(NSUrl url, WKNavigationDelegate navigationDelegate)
		{
			var address = url.AbsoluteString;
			try
			{
				var uri = new Uri(address);
				switch (uri.Scheme)
				{
					case "http":
					case "https":
						return FetchHttp(uri, navigationDelegate);
					case "file":
						return (new NSUrlResponse(url), File.ReadAllText(uri.LocalPath), null);
					case "about":
						return (new NSUrlResponse(url), "", null);
					case "data":
						var comma = address.IndexOf(',');
						var payload = address.Substring(comma + 1);
						var html = address.Substring(0, comma).EndsWith(";base64")
							? Encoding.UTF8.GetString(Convert.FromBase64String(payload))
							: Uri.UnescapeDataString(payload);
						return (new NSUrlResponse(url), html, null);
					default:
						return (null, null, Failure(address, "unsupported URL", $"The scheme '{uri.Scheme}' is not supported."));
				}
			}
			catch (Exception e)
			{
				return (null, null, Failure(address, e.Message, e.GetBaseException().Message));
			}
		}

		/// <summary>Sends the cookie store's cookies for the host and stores the Set-Cookie answers back.</summary>
		(NSUrlResponse, string, NSError) FetchHttp(Uri uri, WKNavigationDelegate navigationDelegate)
		{
			var store = Configuration.WebsiteDataStore.HttpCookieStore;
			var sent = store.Cookies;
			var jar = new CookieContainer();
			foreach (var cookie in sent)
			{
				try
				{
					jar.Add(new Cookie(cookie.Name, cookie.Value, cookie.Path, cookie.Domain));
				}
				catch (Exception)
				{
					// A cookie .NET cannot send (no domain, a reserved character) is left out.
				}
			}
			using var client = new HttpClient(new HttpClientHandler { CookieContainer = jar });
			using var answer = client.GetAsync(uri).GetAwaiter().GetResult();
			var html = answer.Content.ReadAsStringAsync().GetAwaiter().GetResult();
			var received = jar.GetAllCookies().Select(cookie => new NSHttpCookie(cookie)).ToArray();
			foreach (var cookie in sent.Where(cookie => !received.Any(cookie.SameAs)))
				store.DeleteCookie(cookie);
			foreach (var cookie in received.Where(cookie => !sent.Any(old => old.SameAs(cookie) && old.Value == cookie.Value)))
				store.SetCookie(cookie);

			var address = answer.RequestMessage.RequestUri.AbsoluteUri;
			var status = (int)answer.StatusCode;
			if (status == 401 && navigationDelegate != null)
			{
				var disposition = NSUrlSessionAuthChallengeDisposition.PerformDefaultHandling;
				// Only the disposition is kept, so a credential passed back is ignored and the
				// request is never sent again with it, unlike WebKit.
				navigationDelegate.DidReceiveAuthenticationChallenge(this, new NSUrlAuthenticationChallenge(), (answered, credential) => disposition = answered);
				if (disposition == NSUrlSessionAuthChallengeDisposition.CancelAuthenticationChallenge)
					return (null, null, Failure(address, "cancelled", "The authentication challenge was cancelled."));
			}
			// Any status of 400 or more fails the navigation in this stub, unlike WebKit, which
			// commits and finishes the page of a 404 or 500 response as usual.
			if (status >= 400)
				return (null, null, Failure(address, $"The server answered HTTP {status}.", answer.ReasonPhrase ?? "HTTP error"));
			return (new NSHttpUrlResponse(new NSUrl(address), status), html, null);
		}

		static NSError Failure(string url, string description, string reason) =>
			new NSError(description, reason, new NSDictionary(new Dictionary<string, NSObject> { ["NSErrorFailingURLStringKey"] = new NSString(url) }));
	}
}

/*
 * Exercises binding a WebFrame to a WKWebView against a local HttpListener server started once per
 * run. Each frame reports its loading events into _events, and Until blocks through App.WaitUntil
 * until an event has appeared the expected number of times. Hits counts requests per path across
 * all tests, so each test requests its own paths. Together the tests cover cookie sharing, content
 * versus URL loading, redirects, failures, a failed cookie copy, clearing cookies and IWebManager
 * navigation.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using CoreFoundation;
using Foundation;
using WebKit;

namespace SolmeTix.iOS.Tests
{
	public class WebTests : IDisposable
	{
		static readonly string Site;
		/// <summary>
		/// Tests assert exact counts here, so two tests must never request the same path.
		/// </summary>
		static readonly ConcurrentDictionary<string, int> Hits = new ConcurrentDictionary<string, int>();
		/// <summary>
		/// Holds entries shaped "started url", "finished url" or "failed url message", in arrival
		/// order.
		/// </summary>
		readonly List<string> _events = new List<string>();

		/// <summary>Serves every path as a page titled with it that echoes the request's cookies and
		/// sets web=a; /go redirects to /login, /missing is 404 and /secret 401.</summary>
		static WebTests()
		{
			// Port 0 lets the system pick a free loopback port. The probe stops at once so
			// HttpListener can take that port.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Site = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
			probe.Stop();
			var server = new HttpListener();
			server.Prefixes.Add(Site);
			server.Start();
			Task.Run(() =>
			{
				// Serves one request at a time on a background task for as long as the process
				// runs.
				while (true)
				{
					var context = server.GetContext();
					var path = context.Request.Url.AbsolutePath;
					Hits.AddOrUpdate(path, 1, (_, n) => n + 1);
					var answer = context.Response;
					// For example, /missing gets 404, /secret gets 401, and /echo gets 200.
					answer.StatusCode = path == "/missing" ? 404 : path == "/secret" ? 401 : 200;
					// Every response sets web=a, which later tests expect in shared storage or in
					// the echoed Cookie header.
					answer.Headers.Add("Set-Cookie", "web=a; Path=/");
					if (path == "/go")
						answer.Redirect(Site + "login");
					answer.OutputStream.Write(Encoding.UTF8.GetBytes(
						$"<html><head><title>{path}</title></head><body><p>{path} {context.Request.Headers["Cookie"]}</p></body></html>"));
					answer.Close();
				}
			});
		}

		public WebTests() => App.Start();

		/// <summary>
		/// Removes the loopback cookies from shared storage so one test's cookies are not echoed
		/// into another test's pages.
		/// </summary>
		public void Dispose()
		{
			foreach (var cookie in NSHttpCookieStorage.SharedStorage.Cookies.Where(cookie => cookie.Domain == "127.0.0.1"))
				NSHttpCookieStorage.SharedStorage.DeleteCookie(cookie);
		}

		WebFrame Frame(string page, string content = null)
		{
			var frame = new WebFrame { Url = page == null ? null : new Uri(Site + page), Content = content };
			frame.LoadingStarted += url => _events.Add("started " + url);
			frame.LoadingFinished += url => _events.Add("finished " + url);
			frame.LoadingFailed += (url, error) => _events.Add($"failed {url} {error.Message}");
			return frame;
		}

		/// <summary>
		/// Until("finished about:blank", 2) returns only once that exact entry has appeared twice.
		/// </summary>
		void Until(string evt, int times = 1) => App.WaitUntil(() => _events.Count(e => e == evt) == times);

		static NSHttpCookie[] Cookies(WKWebView view) => view.Configuration.WebsiteDataStore.HttpCookieStore.GetAllCookiesAsync().Result;

		[Fact]
		public void Binding_loads_the_url_with_the_shared_cookies_only()
		{
			var view = new WKWebView();
			// The old cookie exists only in this view's store, so the echoed header must show
			// shared=1 and not old=1.
			view.Configuration.WebsiteDataStore.HttpCookieStore.SetCookieAsync(new NSHttpCookie("old", "1", "/", "127.0.0.1"));
			NSHttpCookieStorage.SharedStorage.SetCookie(new NSHttpCookie("shared", "1", "/", "127.0.0.1"));

			var frame = Frame("echo");

			view.BindFrame(frame);
			Until("finished " + Site + "echo");

			Assert.Equal("<p>/echo shared=1</p>", frame.Content);
		}

		[Fact]
		public void Content_wins_over_url_and_later_changes_load_again()
		{
			var view = new WKWebView();
			var frame = Frame("base/", "<p>own</p>");

			view.BindFrame(frame);
			Until("finished " + Site + "base/");
			Assert.Equal("<p>own</p>", view.LoadedHtml);
			Assert.Equal(Site + "base/", view.LoadedBaseUrl.AbsoluteString);
			// No request reached /base/: the content was loaded with that URL only as its base.
			Assert.False(Hits.ContainsKey("/base/"));

			frame.Url = new Uri(Site + "next");
			Until("finished " + Site + "next");
			// The Cookie header is empty because no earlier response had set a cookie for this
			// view.
			Assert.Equal("<p>/next </p>", frame.Content);

			frame.Content = "<p>new</p>";
			// Loading new content reports about:blank as the finished URL.
			Until("finished about:blank");
			Assert.Equal("<p>new</p>", view.LoadedHtml);

			frame.Url = null;
			// Clearing Url triggers a second about:blank load and empties both the view and the
			// frame.
			Until("finished about:blank", 2);
			Assert.Equal("", view.LoadedHtml);
			Assert.Equal("", frame.Content);
		}

		[Fact]
		public void Navigation_writes_the_page_into_the_frame_and_shares_its_cookies()
		{
			var view = new WKWebView();
			var frame = Frame("go");

			view.BindFrame(frame);
			Until("finished " + Site + "login");
			// Flush lets pending events arrive, so the exact list also proves /go itself raised no
			// event.
			App.Flush();

			Assert.Equal(new[] { "started " + Site + "login", "finished " + Site + "login" }, _events);
			Assert.Equal(Site + "login", frame.Url.AbsoluteUri);
			Assert.Equal("<p>/login web=a</p>", frame.Content);
			Assert.Equal(1, Hits["/login"]);
			// A null LoadedHtml shows the page came from navigation, not from content.
			Assert.Null(view.LoadedHtml);
			Assert.Contains(NSHttpCookieStorage.SharedStorage.Cookies, cookie => cookie.Name == "web" && cookie.Value == "a");
		}

		[Fact]
		public void Failures_report_the_url_and_reason_and_pages_not_served_over_http_load()
		{
			var view = new WKWebView();
			var frame = Frame("missing");

			view.BindFrame(frame);
			Until($"failed {Site}missing Not Found. The server answered HTTP 404.");

			// The challenge gets the default handling, so the server's 401 is what fails.
			frame.Url = new Uri(Site + "secret");
			Until($"failed {Site}secret Unauthorized. The server answered HTTP 401.");

			// WebKit may report an error without the failing URL.
			view.NavigationDelegate.DidFailNavigation(view, null, new NSError("cancelled"));
			// A null URL leaves the url part of the entry empty.
			Assert.Equal("failed  . cancelled", _events.Last());

			frame.Url = new Uri("about:blank");
			Until("finished about:blank");
			// about:blank is not served over HTTP yet still loads and sets the view's Url.
			Assert.Equal("about:blank", view.Url.AbsoluteString);
		}

		[Fact]
		public void A_failed_cookie_copy_is_logged_and_the_page_still_loads()
		{
			var view = new WKWebView();
			var store = view.Configuration.WebsiteDataStore;
			// Searching only entries logged after this count limits the check to this test.
			var logged = OSLog.Default.Entries.Count;

			// All three steps run in one main-thread turn, so the store is null only while
			// BindFrame starts the cookie copy.
			NSRunLoop.Main.InvokeOnMainThread(() =>
			{
				// The copy finds no data store; the store is back before the page loads.
				view.Configuration.WebsiteDataStore = null;
				view.BindFrame(Frame("logged"));
				view.Configuration.WebsiteDataStore = store;
			});
			Until("finished " + Site + "logged");

			Assert.Contains((OSLogLevel.Error, new NullReferenceException().Message), OSLog.Default.Entries.Skip(logged));
		}

		[Fact]
		public void Clear_cookies_deletes_the_web_view_cookies()
		{
			var view = new WKWebView();
			var frame = Frame("clear");
			view.BindFrame(frame);
			Until("finished " + Site + "clear");
			Assert.NotEmpty(Cookies(view));

			// Wait blocks until the deletion completes, before the store is checked.
			frame.ClearCookiesMethod().Wait();

			Assert.Empty(Cookies(view));
		}

		[Fact]
		public void The_web_manager_navigates_the_bound_view()
		{
			var view = new WKWebView();
			var frame = Frame("a");
			view.BindFrame(frame);
			Until("finished " + Site + "a");
			frame.Url = new Uri(Site + "b");
			Until("finished " + Site + "b");
			var web = frame.As<IWebManager>();

			Assert.True(web.CanGoBack());
			Assert.False(web.CanGoForward());
			Assert.Equal("/b", web.GetPageTitle());
			// The text includes web=a because the second request sent the cookie set by the first.
			Assert.Equal("/b web=a", web.EvaluateJavascript("document.querySelector('p').textContent").Result);

			web.GoBack();
			Until("finished " + Site + "a", 2);
			Assert.Equal("/a", web.GetPageTitle());
			Assert.True(web.CanGoForward());

			web.GoForward();
			Until("finished " + Site + "b", 2);
			web.Reload();
			Until("finished " + Site + "b", 3);
			// Three hits: the first load of /b, the forward navigation and the reload.
			Assert.Equal(3, Hits["/b"]);

			var loading = false;
			// Reload, query and stop run in one main-thread turn. IsLoading reads true, and the
			// stop lands before a request is sent, so the count stays 3.
			NSRunLoop.Main.InvokeOnMainThread(() =>
			{
				web.Reload();
				loading = web.IsLoading();
				web.StopLoading();
			});
			App.Flush();
			Assert.True(loading);
			Assert.False(web.IsLoading());
			Assert.Equal(3, Hits["/b"]);
		}
	}
}

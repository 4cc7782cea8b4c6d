// Stand-in for the iOS SDK (WebKit): the web view's configuration, website data store and cookie store.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Foundation;

namespace WebKit
{
	public class WKWebViewConfiguration : NSObject
	{
		/// <summary>Each configuration gets its own store, so web views do not share cookies unless told to.</summary>
		public WKWebsiteDataStore WebsiteDataStore { get; set; } = WKWebsiteDataStore.NonPersistentDataStore;
	}

	public class WKWebsiteDataStore : NSObject
	{
		const string CookiesType = "WKWebsiteDataTypeCookies";

		WKWebsiteDataStore()
		{
		}

		public static WKWebsiteDataStore NonPersistentDataStore => new WKWebsiteDataStore();

		public static NSSet<NSString> AllWebsiteDataTypes { get; } = new NSSet<NSString>(
			new[] { CookiesType, "WKWebsiteDataTypeDiskCache", "WKWebsiteDataTypeMemoryCache", "WKWebsiteDataTypeLocalStorage", "WKWebsiteDataTypeSessionStorage" }
				.Select(type => new NSString(type)).ToArray());

		public WKHttpCookieStore HttpCookieStore { get; } = new WKHttpCookieStore();

		/// <summary>Cookies are the only website data kept: removes those stored since the date.</summary>
		public Task RemoveDataOfTypesAsync(NSSet<NSString> websiteDataTypes, NSDate date)
		{
			if (websiteDataTypes.Contains(new NSString(CookiesType)))
				HttpCookieStore.RemoveSince(date.SecondsSinceReferenceDate);
			return Task.CompletedTask;
		}
	}

	/// <summary>Completes every call at once; callbacks run on the caller's thread.</summary>
	public class WKHttpCookieStore : NSObject
	{
		static readonly DateTime ReferenceDate = new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		readonly List<(NSHttpCookie Cookie, double Stored)> _cookies = new List<(NSHttpCookie, double)>();

		internal WKHttpCookieStore()
		{
		}

		internal NSHttpCookie[] Cookies
		{
			get
			{
				lock (_cookies)
					return _cookies.Select(entry => entry.Cookie).ToArray();
			}
		}

		public void GetAllCookies(Action<NSHttpCookie[]> completionHandler) => completionHandler(Cookies);

		public Task<NSHttpCookie[]> GetAllCookiesAsync() => Task.FromResult(Cookies);

		public Task SetCookieAsync(NSHttpCookie cookie)
		{
			SetCookie(cookie);
			return Task.CompletedTask;
		}

		public Task DeleteCookieAsync(NSHttpCookie cookie)
		{
			DeleteCookie(cookie);
			return Task.CompletedTask;
		}

		internal void SetCookie(NSHttpCookie cookie)
		{
			lock (_cookies)
			{
				_cookies.RemoveAll(entry => entry.Cookie.SameAs(cookie));
				_cookies.Add((cookie, (DateTime.UtcNow - ReferenceDate).TotalSeconds));
			}
		}

		internal void DeleteCookie(NSHttpCookie cookie)
		{
			lock (_cookies)
				_cookies.RemoveAll(entry => entry.Cookie.SameAs(cookie));
		}

		internal void RemoveSince(double secondsSinceReferenceDate)
		{
			lock (_cookies)
				_cookies.RemoveAll(entry => entry.Stored >= secondsSinceReferenceDate);
		}
	}
}

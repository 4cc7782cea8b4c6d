// Stand-in for the iOS SDK (Foundation): HTTP cookies and the shared cookie storage.
using System;
using System.Collections.Generic;
using System.Net;

namespace Foundation
{
	public class NSHttpCookie : NSObject
	{
		public NSHttpCookie(string name, string value, string path, string domain)
		{
			Name = name;
			Value = value;
			Path = string.IsNullOrEmpty(path) ? "/" : path;
			Domain = domain;
		}

		public NSHttpCookie(Cookie cookie) : this(cookie.Name, cookie.Value, cookie.Path, cookie.Domain)
		{
		}

		public string Name { get; }

		public string Value { get; }

		public string Path { get; }

		public string Domain { get; }

		public override string ToString() => $"{Name}={Value}; Domain={Domain}; Path={Path}";

		/// <summary>Same name, domain and path: the cookie a store replaces or deletes.</summary>
		internal bool SameAs(NSHttpCookie other) =>
			other.Name == Name && other.Path == Path && string.Equals(other.Domain, Domain, StringComparison.OrdinalIgnoreCase);
	}

	public class NSHttpCookieStorage : NSObject
	{
		readonly List<NSHttpCookie> _cookies = new List<NSHttpCookie>();

		/// <summary>
		/// This stub keeps cookies in memory only and gives them no expiry, while the real shared
		/// storage persists them.
		/// </summary>
		public static NSHttpCookieStorage SharedStorage { get; } = new NSHttpCookieStorage();

		public NSHttpCookie[] Cookies
		{
			get
			{
				lock (_cookies)
					return _cookies.ToArray();
			}
		}

		public void SetCookie(NSHttpCookie cookie)
		{
			lock (_cookies)
			{
				_cookies.RemoveAll(cookie.SameAs);
				_cookies.Add(cookie);
			}
		}

		public void DeleteCookie(NSHttpCookie cookie)
		{
			lock (_cookies)
				_cookies.RemoveAll(cookie.SameAs);
		}
	}
}

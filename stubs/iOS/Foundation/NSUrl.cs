// Stand-in for the iOS SDK (Foundation): URLs, requests, responses and authentication challenges.
using System;

namespace Foundation
{
	public class NSUrl : NSObject
	{
		public NSUrl(string urlString)
		{
			AbsoluteString = urlString;
		}

		public string AbsoluteString { get; }

		public override string ToString() => AbsoluteString;

		public static implicit operator NSUrl(Uri uri) =>
			uri == null ? null : new NSUrl(uri.IsAbsoluteUri ? uri.AbsoluteUri : uri.OriginalString);
	}

	public class NSUrlRequest : NSObject
	{
		public NSUrlRequest(NSUrl url)
		{
			Url = url;
		}

		public NSUrl Url { get; }
	}

	public class NSUrlResponse : NSObject
	{
		public NSUrlResponse(NSUrl url)
		{
			Url = url;
		}

		public NSUrl Url { get; }
	}

	public class NSHttpUrlResponse : NSUrlResponse
	{
		public NSHttpUrlResponse(NSUrl url, nint statusCode) : base(url)
		{
			StatusCode = statusCode;
		}

		public nint StatusCode { get; }
	}

	/// <summary>
	/// Empty in this stub. The real challenge carries the protection space, the proposed credential
	/// and the failure count.
	/// </summary>
	public class NSUrlAuthenticationChallenge : NSObject
	{
	}

	public class NSUrlCredential : NSObject
	{
	}

	public enum NSUrlSessionAuthChallengeDisposition : long
	{
		UseCredential,
		PerformDefaultHandling,
		CancelAuthenticationChallenge,
		RejectProtectionSpace,
	}
}

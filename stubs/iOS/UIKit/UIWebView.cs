// Stand-in for the iOS SDK (UIKit): the old UIWebView and its error event arguments.
using System;
using Foundation;

namespace UIKit
{
	public class UIWebErrorArgs : EventArgs
	{
		public UIWebErrorArgs(NSError error)
		{
			Error = error;
		}

		public NSError Error { get; }
	}

	public class UIWebView : UIView
	{
		/// <summary>Stand-in only: the HTML of the last LoadHtmlString call.</summary>
		public string LoadedHtml { get; private set; }

		/// <summary>Stand-in only: the base URL of the last LoadHtmlString call.</summary>
		public NSUrl LoadedBaseUrl { get; private set; }

		public void LoadHtmlString(string htmlString, NSUrl baseUrl)
		{
			LoadedHtml = htmlString;
			LoadedBaseUrl = baseUrl;
		}
	}
}

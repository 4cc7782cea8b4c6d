// Stand-in for the iOS SDK (UIKit): keyboard notifications over NSNotificationCenter.
using System;
using Foundation;

namespace UIKit
{
	/// <summary>A test shows or hides the keyboard by posting the notification:
	/// <c>NSNotificationCenter.DefaultCenter.PostNotificationName(UIKeyboard.WillShowNotification, null)</c>.</summary>
	public static class UIKeyboard
	{
		public static NSString WillShowNotification { get; } = new NSString("UIKeyboardWillShowNotification");

		public static NSString WillHideNotification { get; } = new NSString("UIKeyboardWillHideNotification");

		public static class Notifications
		{
			public static NSObject ObserveWillShow(EventHandler<UIKeyboardEventArgs> handler) => Observe(WillShowNotification, handler);

			public static NSObject ObserveWillHide(EventHandler<UIKeyboardEventArgs> handler) => Observe(WillHideNotification, handler);

			static NSObject Observe(NSString name, EventHandler<UIKeyboardEventArgs> handler)
				=> NSNotificationCenter.DefaultCenter.AddObserver(name, n => handler(null, new UIKeyboardEventArgs(n)));
		}
	}

	public class UIKeyboardEventArgs : NSNotificationEventArgs
	{
		public UIKeyboardEventArgs(NSNotification notification) : base(notification)
		{
		}
	}
}

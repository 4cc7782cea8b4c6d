// Stand-in for the iOS SDK (UserNotifications): delivered notifications and the user's responses.
using Foundation;

namespace UserNotifications
{
	public class UNNotificationRequest : NSObject
	{
		/// <summary>Stand-in only: the real type is made by UNNotificationRequest.FromIdentifier.</summary>
		public UNNotificationRequest(string identifier)
		{
			Identifier = identifier;
		}

		public string Identifier { get; }
	}

	public class UNNotification : NSObject
	{
		/// <summary>Stand-in only: the real type is made by the system on delivery.</summary>
		public UNNotification(UNNotificationRequest request, NSDate date)
		{
			Request = request;
			Date = date;
		}

		public UNNotificationRequest Request { get; }

		public NSDate Date { get; }
	}

	public class UNNotificationResponse : NSObject
	{
		/// <summary>Stand-in only: the real type is made by the system when the user acts.</summary>
		public UNNotificationResponse(UNNotification notification, string actionIdentifier)
		{
			Notification = notification;
			ActionIdentifier = new NSString(actionIdentifier);
		}

		public static NSString DefaultActionIdentifier { get; } = new NSString("com.apple.UNNotificationDefaultActionIdentifier");

		public static NSString DismissActionIdentifier { get; } = new NSString("com.apple.UNNotificationDismissActionIdentifier");

		public UNNotification Notification { get; }

		public NSString ActionIdentifier { get; }
	}
}

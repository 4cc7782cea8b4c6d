// Stand-in for the iOS SDK (Foundation): notifications, the notification center and user activities.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Foundation
{
	public class NSNotification : NSObject
	{
		NSNotification(string name, NSObject obj)
		{
			Name = name;
			Object = obj;
		}

		public string Name { get; }

		public NSObject Object { get; }

		public static NSNotification FromName(string name, NSObject obj = null) => new NSNotification(name, obj);
	}

	public class NSNotificationEventArgs : EventArgs
	{
		public NSNotificationEventArgs(NSNotification notification)
		{
			Notification = notification;
		}

		public NSNotification Notification { get; }
	}

	/// <summary>Delivers a posted notification synchronously, on the posting thread, to the observers
	/// of its name (or of every name) and its object (or of any object).</summary>
	public class NSNotificationCenter : NSObject
	{
		readonly List<Observer> _observers = new List<Observer>();

		public static NSNotificationCenter DefaultCenter { get; } = new NSNotificationCenter();

		/// <summary>Returns the observer token to give to RemoveObserver.</summary>
		public NSObject AddObserver(NSString aName, Action<NSNotification> notify, NSObject fromObject = null)
		{
			var observer = new Observer(aName, fromObject, notify);
			lock (_observers)
				_observers.Add(observer);
			return observer;
		}

		public void RemoveObserver(NSObject observer)
		{
			lock (_observers)
				_observers.Remove(observer as Observer);
		}

		public void PostNotificationName(string aName, NSObject anObject)
		{
			var notification = NSNotification.FromName(aName, anObject);
			Observer[] observers;
			lock (_observers)
				observers = _observers.Where(o => (o.Name == null || o.Name == aName) && (o.Object == null || o.Object == anObject)).ToArray();
			foreach (var observer in observers)
				observer.Notify(notification);
		}

		sealed class Observer : NSObject
		{
			public Observer(string name, NSObject obj, Action<NSNotification> notify)
			{
				Name = name;
				Object = obj;
				Notify = notify;
			}

			public string Name { get; }
			public NSObject Object { get; }
			public Action<NSNotification> Notify { get; }
		}
	}

	public class NSUserActivity : NSObject
	{
		public NSUserActivity(string activityType)
		{
			ActivityType = activityType;
		}

		public string ActivityType { get; }
	}
}

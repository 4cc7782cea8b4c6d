using System;
using System.Collections.Generic;
using Foundation;
using UIKit;
using UserNotifications;

namespace SolmeTix
{
	/// <summary>Process-wide seam for external UIKit events (open URL, user activity continuation
	/// and notification responses). Backed by static events plus a pending-action queue so UIKit code
	/// can publish events before a UI dispatcher exists; once one is set, the queued actions are
	/// drained through it on the main thread.</summary>
	public static class IOSIncomingEvents
	{
		/// <summary>
		/// Null until SetUiDispatcher runs; while null, Deliver queues actions instead of running
		/// them.
		/// </summary>
		static System.Action<System.Action>?      _dispatch;
		static readonly NotificationResponseDeduplicator Responses = new();
		static readonly Queue<System.Action>      Pending   = new();

		/// <summary>
		/// Runs inline on the main thread, otherwise posts; Pending and _dispatch are only touched
		/// here, so they need no lock.
		/// </summary>
		static void OnMain(System.Action action)
		{
			if (NSThread.IsMain)
				action();
			else
				UIApplication.SharedApplication.BeginInvokeOnMainThread(action);
		}

		static void Deliver(System.Action action)
			=> OnMain(() =>
			{
				if (_dispatch is null)
					Pending.Enqueue(action);
				else
					_dispatch(action);
			});

		public static void SetUiDispatcher(System.Action<System.Action> dispatchWhenReady)
			=> OnMain(() =>
			{
				// Draining happens in the same main-thread block as the assignment, so queued
				// actions run in arrival order before any later delivery.
				_dispatch = dispatchWhenReady ?? throw new ArgumentNullException(nameof(dispatchWhenReady));
				while (Pending.Count > 0)
					_dispatch(Pending.Dequeue());
			});

		public static void ClearUiDispatcher()
			=> OnMain(() =>
			{
				// Queued actions are discarded, not kept for a later dispatcher.
				_dispatch = null;
				Pending.Clear();
			});

		public static event Action<UIOpenUrlContext>? OpenUrlReceived;

		public static void ReceiveOpenUrl(UIOpenUrlContext context)
			=> Deliver(() => OpenUrlReceived?.Invoke(context));

		public static event Action<NSUserActivity>? UserActivityReceived;

		public static void ReceiveUserActivity(NSUserActivity activity)
			=> Deliver(() => UserActivityReceived?.Invoke(activity));

		/// <summary>Raised once per distinct notification response (same request, action and
		/// delivery date are reported only once).</summary>
		public static event Action<UNNotificationResponse, bool>? NotificationResponseReceived;

		public static void ReceiveNotificationResponse(UNNotificationResponse response, bool fromBackground)
		{
			if (response is null) return;

			UNNotification notification = response.Notification;
			// The key is request id, action id and delivery date in seconds, so the same action on
			// the same delivery is raised once while a redelivery with a new date passes.
			if (!Responses.TryAccept(notification.Request.Identifier, (string) response.ActionIdentifier, notification.Date.SecondsSinceReferenceDate))
				return;

			Deliver(() => NotificationResponseReceived?.Invoke(response, fromBackground));
		}
	}

	/// <summary>
	/// Remembers the last 256 distinct response keys; older ones are forgotten and would be
	/// accepted again.
	/// </summary>
	internal sealed class NotificationResponseDeduplicator
	{
		const int Capacity = 256;
		readonly HashSet<(string Request, string Action, double Timestamp)> _seen = new();
		readonly Queue<(string Request, string Action, double Timestamp)> _order = new();
		readonly object _gate = new();

		internal bool TryAccept(string requestId, string actionId, double deliveryTimestamp)
		{
			lock (_gate)
			{
				var key = (requestId, actionId, deliveryTimestamp);
				// A duplicate is rejected without refreshing its place, so eviction follows
				// first-seen order.
				if (!_seen.Add(key)) return false;

				_order.Enqueue(key);
				// At most one key is evicted per call, keeping both collections at 256 entries.
				if (_order.Count > Capacity)
					_seen.Remove(_order.Dequeue());
				return true;
			}
		}
	}
}

/*
 * Exercises the iOS platform services: network status derived from reachability flags, logging to
 * the system log or the console, device info, main-thread dispatch, keyboard notifications, window
 * lookup, queued incoming app events and a key-value store. Tests change process-wide state: the
 * device's version, name, model and idiom, the screen scale, the connected scenes, the simulated
 * reachability flags and the incoming-events dispatcher. The constructor and field initializers
 * capture the original values, and Dispose puts them back so each test starts from the same
 * device. Dispose also clears the UI dispatcher and flushes pending work, so queued events do not
 * reach the next test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CoreFoundation;
using Foundation;
using SolmeTix.Helpers;
using SystemConfiguration;
using UIKit;
using UserNotifications;
using static SystemConfiguration.NetworkReachabilityFlags;

namespace SolmeTix.iOS.Tests
{
	public class ServiceTests : IDisposable
	{
		static readonly IPAddress DefaultRoute = new IPAddress(0), LinkLocal = new IPAddress(new byte[] { 169, 254, 0, 0 });

		readonly UIDevice _device = UIDevice.CurrentDevice;
		readonly string _version, _name, _model;
		readonly UIUserInterfaceIdiom _idiom;
		readonly nfloat _scale = UIScreen.MainScreen.Scale;
		readonly NSSet<UIScene> _scenes = UIApplication.SharedApplication.ConnectedScenes;
		/// <summary>
		/// Flags captured before any test simulates new ones; null where none could be read.
		/// </summary>
		readonly NetworkReachabilityFlags? _routeFlags = Flags(DefaultRoute), _linkLocalFlags = Flags(LinkLocal);

		public ServiceTests()
		{
			App.Start();
			(_version, _name, _model, _idiom) = (_device.SystemVersion, _device.SystemName, _device.Model, _device.UserInterfaceIdiom);
		}

		/// <summary>
		/// Restores every captured value, then clears the dispatcher and flushes so nothing queued
		/// carries over.
		/// </summary>
		public void Dispose()
		{
			(_device.SystemVersion, _device.SystemName, _device.Model, _device.UserInterfaceIdiom) = (_version, _name, _model, _idiom);
			UIScreen.MainScreen.Scale = _scale;
			UIApplication.SharedApplication.ConnectedScenes = _scenes;
			NetworkReachability.SimulateFlags(DefaultRoute, _routeFlags);
			NetworkReachability.SimulateFlags(LinkLocal, _linkLocalFlags);
			IOSIncomingEvents.ClearUiDispatcher();
			App.Flush();
		}

		static NetworkReachabilityFlags? Flags(IPAddress address)
		{
			using var reachability = new NetworkReachability(address);
			// Returns null when no flags can be read, so Dispose can restore that state as well.
			return reachability.TryGetFlags(out var flags) ? flags : null;
		}

		/// <summary>
		/// Entries after the first count, that is, those written since a snapshot taken with
		/// Entries.Count.
		/// </summary>
		static IEnumerable<(OSLogLevel, string)> LoggedSince(int count) => OSLog.Default.Entries.Skip(count);

		/// <summary>
		/// Builds a response for the given request identifier, with a delivery date in seconds
		/// since the reference date; the date tells deliveries of one request apart.
		/// </summary>
		static UNNotificationResponse Response(string request, double date)
			=> new UNNotificationResponse(new UNNotification(new UNNotificationRequest(request), NSDate.FromTimeIntervalSinceReferenceDate(date)), "open");

		[Fact]
		public void The_network_service_reports_a_cellular_connection()
		{
			var network = Service<INetworkService>.GetInstance();
			// Reachable with IsWWAN on the default route means cellular, and the result is also
			// kept as LastKnownNetworkStatus.
			NetworkReachability.SimulateFlags(DefaultRoute, Reachable | IsWWAN);

			Assert.Equal(NetworkStatus.Cellular, network.GetNetworkStatus().Result);
			Assert.Equal(NetworkStatus.Cellular, network.LastKnownNetworkStatus);
		}

		[Fact]
		public void The_network_status_follows_the_reachability_flags()
		{
			var network = new NetworkService();
			// Sets the flags of both addresses, reads the status and checks that it was recorded
			// as the last known one.
			NetworkStatus StatusFor(NetworkReachabilityFlags? route, NetworkReachabilityFlags? linkLocal)
			{
				NetworkReachability.SimulateFlags(DefaultRoute, route);
				NetworkReachability.SimulateFlags(LinkLocal, linkLocal);
				var status = network.GetNetworkStatus().Result;
				Assert.Equal(status, network.LastKnownNetworkStatus);
				return status;
			}

			// A route needing a connection is disconnected; on a reachable route, a link-local
			// Reachable|IsDirect gives WiFiDirectConnection and Reachable alone gives WiFi, while
			// missing flags on either address give Unknown.
			Assert.Equal(NetworkStatus.Disconnected, StatusFor(ConnectionRequired, IsDirect));
			Assert.Equal(NetworkStatus.WiFiDirectConnection, StatusFor(Reachable, Reachable | IsDirect));
			Assert.Equal(NetworkStatus.WiFi, StatusFor(Reachable, Reachable));
			Assert.Equal(NetworkStatus.Unknown, StatusFor(Reachable, null));
			Assert.Equal(NetworkStatus.Unknown, StatusFor(null, IsDirect));
		}

		[Fact]
		public void The_first_listener_while_the_status_is_unknown_starts_monitoring_and_hears_each_change_of_status()
		{
			// Flags of 0 make the first status Disconnected once monitoring starts.
			NetworkReachability.SimulateFlags(DefaultRoute, 0);
			var watched = new NetworkService();
			var unwatched = new NetworkService();

			var changes = 0;
			// Subscribing while the status is Unknown starts monitoring, and the first read counts
			// as the first change.
			watched.NetworkStatusChanged += () => Interlocked.Increment(ref changes);
			App.WaitUntil(() => changes == 1);
			Assert.Equal(NetworkStatus.Disconnected, watched.LastKnownNetworkStatus);
			NetworkReachability.SimulateFlags(DefaultRoute, Reachable | IsWWAN);

			Assert.Equal(NetworkStatus.Cellular, watched.LastKnownNetworkStatus);
			// A service with no listener never monitors, so it stays Unknown.
			Assert.Equal(NetworkStatus.Unknown, unwatched.LastKnownNetworkStatus);
			// Only a change of status is heard, not every change of flags.
			NetworkReachability.SimulateFlags(DefaultRoute, Reachable | IsWWAN | ConnectionRequired);
			// Reachable|IsWWAN|ConnectionRequired still maps to Cellular, so no third event is
			// raised.
			Assert.Equal(2, changes);
		}

		[Fact]
		public void Log_error_writes_an_error_to_the_system_log()
		{
			var before = OSLog.Default.Entries.Count;

			Log.Error("disk full");

			// Log.Error writes one entry at Error level with the text unchanged.
			Assert.Equal(new[] { (OSLogLevel.Error, "disk full") }, LoggedSince(before));
		}

		[Fact]
		public void Each_log_call_writes_at_the_level_its_code_gives_or_to_the_console_before_ios_8()
		{
			var log = Service<ILogService>.GetInstance();
			var before = OSLog.Default.Entries.Count;

			log.Message("m");
			// (LogMessageType)99 lies outside the enum and is logged as a fault with a fixed text
			// instead of the message.
			foreach (var type in new[] { LogMessageType.Debug, LogMessageType.Info, LogMessageType.Warning, LogMessageType.Failure, LogMessageType.Error, LogMessageType.Assert, (LogMessageType)99 })
				log.Message(type.ToString(), type);
			log.Debug("d");
			log.Info("i");
			log.Warn("w");
			log.Assert("a");

			// A message with no type goes to Default; Warning and Failure go to Info, with Failure
			// gaining the "WARNING: " prefix as Warn does; Assert goes to Fault.
			Assert.Equal(new[]
			{
				(OSLogLevel.Default, "m"), (OSLogLevel.Debug, "Debug"), (OSLogLevel.Info, "Info"), (OSLogLevel.Info, "Warning"),
				(OSLogLevel.Info, "WARNING: Failure"), (OSLogLevel.Error, "Error"), (OSLogLevel.Fault, "Assert"),
				(OSLogLevel.Fault, "Unexpected message type"), (OSLogLevel.Debug, "d"), (OSLogLevel.Info, "i"),
				(OSLogLevel.Info, "WARNING: w"), (OSLogLevel.Fault, "a"),
			}, LoggedSince(before));

			before = OSLog.Default.Entries.Count;
			// A system version below 8 sends messages to the console, one line each, with no
			// prefix and nothing in the system log.
			_device.SystemVersion = "7.1";
			var console = new StringWriter();
			var output = Console.Out;
			// Console output is restored in finally, so a failing call cannot leave it redirected.
			Console.SetOut(console);
			try
			{
				log.Message("old", LogMessageType.Failure);
				log.Warn("older");
			}
			finally
			{
				Console.SetOut(output);
			}

			Assert.Equal("old" + Environment.NewLine + "older" + Environment.NewLine, console.ToString());
			Assert.Empty(LoggedSince(before));
		}

		[Fact]
		public void Device_info_describes_the_device()
		{
			var device = Service<IDeviceInfo>.GetInstance();

			// The device's starting state: iOS 17.0, an iPhone made by Apple, with the phone
			// idiom.
			Assert.Equal(("iOS", new Version(17, 0), "iPhone", "Apple", UserInterfaceIdiom.Phone),
				(device.OSName, device.OSVersion, device.Model, device.Manufacturer, device.UserInterfaceIdiom));
			Assert.True(new DeviceInfo().RetinaDisplay());
		}

		[Fact]
		public void Device_info_parses_the_version_and_maps_the_idiom_and_only_scale_2_is_retina()
		{
			var device = Service<IDeviceInfo>.GetInstance();

			_device.SystemVersion = "16.4.1";
			// A three-part version string parses into a three-part Version.
			Assert.Equal(new Version(16, 4, 1), new CommonDeviceInfoIOS().OSVersion);
			_device.UserInterfaceIdiom = UIUserInterfaceIdiom.Pad;
			// Pad maps to Tablet, and an idiom with no mapping, such as TV, gives Unknown.
			Assert.Equal(UserInterfaceIdiom.Tablet, device.UserInterfaceIdiom);
			_device.UserInterfaceIdiom = UIUserInterfaceIdiom.TV;
			Assert.Equal(UserInterfaceIdiom.Unknown, device.UserInterfaceIdiom);
			UIScreen.MainScreen.Scale = 3;
			// Scale 3 is not counted as retina; only scale 2 is.
			Assert.False(new DeviceInfo().RetinaDisplay());
		}

		[Fact]
		public void The_dispatcher_and_the_timer_run_actions_on_the_main_thread()
		{
			var dispatcher = Service<IMainThreadDispatcher>.GetInstance();
			var ranBeforeReturn = false;
			var onMain = new List<bool>();

			NSRunLoop.Main.InvokeOnMainThread(() =>
			{
				var ran = false;
				// BeginInvoke called on the main thread runs the action before it returns.
				dispatcher.BeginInvoke(() => ran = true);
				ranBeforeReturn = ran;
			});
			// Called from a background thread, the action is queued and later runs on the main
			// thread.
			Task.Run(() => dispatcher.BeginInvoke(() => onMain.Add(NSThread.IsMain))).Wait();
			App.WaitUntil(() => onMain.Count == 1);
			// The timer runs its action after a delay, so just after scheduling only the first
			// entry is present.
			Timer.Main.SheduleAction(() => onMain.Add(NSThread.IsMain), 300);
			Assert.Single(onMain);
			App.WaitUntil(() => onMain.Count == 2);

			Assert.True(ranBeforeReturn);
			Assert.Equal(new[] { true, true }, onMain);
		}

		[Fact]
		public void Keyboard_listeners_share_one_pair_of_observers()
		{
			var first = new List<bool>();
			var second = new List<bool>();
			KeyboardHelper.KeyboardChanged firstListener = (args, willShow) => first.Add(willShow);
			KeyboardHelper.KeyboardChanged secondListener = (args, willShow) => second.Add(willShow);
			void Post(NSString name) => NSNotificationCenter.DefaultCenter.PostNotificationName(name, null);

			// Both listeners share one observer pair, and KeyboardShown follows the last show or
			// hide notification.
			KeyboardHelper.KeyboardNotificationReceived += firstListener;
			KeyboardHelper.KeyboardNotificationReceived += secondListener;
			Post(UIKeyboard.WillShowNotification);
			Assert.True(KeyboardHelper.KeyboardShown);
			// After the first listener is removed, only the second hears the hide.
			KeyboardHelper.KeyboardNotificationReceived -= firstListener;
			Post(UIKeyboard.WillHideNotification);
			Assert.False(KeyboardHelper.KeyboardShown);
			// With no listener left the observers are gone, so a later show no longer sets
			// KeyboardShown.
			KeyboardHelper.KeyboardNotificationReceived -= secondListener;
			Post(UIKeyboard.WillShowNotification);

			Assert.False(KeyboardHelper.KeyboardShown);
			Assert.Equal(new[] { true }, first);
			Assert.Equal(new[] { true, false }, second);
		}

		[Fact]
		public void The_window_resolver_finds_the_window_of_a_view_a_controller_a_scene_and_the_app()
		{
			var window = new UIWindow { RootViewController = new UIViewController() };
			var view = new UIView();
			window.AddSubview(view);
			var presenter = new UIViewController();
			window.AddSubview(presenter.View);
			// The child's view is in no window, so the resolver walks through its parent to the
			// presenting controller, whose view is in the window.
			var child = new UIViewController { ParentViewController = new UIViewController { PresentingViewController = presenter } };
			Assert.Same(window, IOSWindowResolver.GetWindow(view));
			Assert.Same(window, IOSWindowResolver.GetWindow(child));

			var other = new UIWindow { RootViewController = new UIViewController() };
			var helper = new UIWindow { IsKeyWindow = true };
			var scene = new UIWindowScene { Windows = new[] { helper, window } };
			// The key helper window has no root view controller, so the scene's only window with
			// one is chosen; a second such window with no key window throws, and making one of
			// them key picks it.
			Assert.Same(window, IOSWindowResolver.GetWindow(scene));
			scene.Windows = new[] { helper, window, other };
			Assert.Throws<InvalidOperationException>(() => IOSWindowResolver.GetWindow(scene));
			other.IsKeyWindow = true;
			Assert.Same(other, IOSWindowResolver.GetWindow(scene));

			var application = UIApplication.SharedApplication;
			// A plain UIScene is skipped, and the single window scene decides.
			application.ConnectedScenes = new NSSet<UIScene>(new UIScene(), scene);
			Assert.Same(other, IOSWindowResolver.GetWindow(application));
			// Two window scenes make the app's window ambiguous, so the lookup throws.
			application.ConnectedScenes = new NSSet<UIScene>(scene, new UIWindowScene());
			Assert.Throws<InvalidOperationException>(() => IOSWindowResolver.GetWindow(application));
		}

		[Fact]
		public void Incoming_events_wait_for_the_ui_dispatcher_and_arrive_in_order()
		{
			var seen = new List<object>();
			Action<UIOpenUrlContext> onUrl = seen.Add;
			Action<NSUserActivity> onActivity = seen.Add;
			Action<UNNotificationResponse, bool> onResponse = (response, _) => seen.Add(response);
			IOSIncomingEvents.OpenUrlReceived += onUrl;
			IOSIncomingEvents.UserActivityReceived += onActivity;
			IOSIncomingEvents.NotificationResponseReceived += onResponse;
			var activity = new NSUserActivity("browse");
			var context = new UIOpenUrlContext();
			var tapped = Response(Guid.NewGuid().ToString(), 1);
			var dispatched = 0;

			// Events received before a UI dispatcher is set are held, even across a flush.
			IOSIncomingEvents.ReceiveUserActivity(activity);
			IOSIncomingEvents.ReceiveOpenUrl(context);
			IOSIncomingEvents.ReceiveNotificationResponse(tapped, true);
			App.Flush();
			Assert.Empty(seen);
			// Setting the dispatcher delivers the held events in arrival order, one dispatcher
			// call each.
			IOSIncomingEvents.SetUiDispatcher(action => { dispatched++; action(); });
			App.Flush();

			Assert.Equal(new object[] { activity, context, tapped }, seen);
			Assert.Equal(3, dispatched);
			// The handlers are static events, so each test removes its own.
			IOSIncomingEvents.OpenUrlReceived -= onUrl;
			IOSIncomingEvents.UserActivityReceived -= onActivity;
			IOSIncomingEvents.NotificationResponseReceived -= onResponse;
		}

		[Fact]
		public void Clearing_the_dispatcher_drops_the_queue_and_a_delivery_is_raised_once()
		{
			var seen = new List<UNNotificationResponse>();
			Action<UNNotificationResponse, bool> onResponse = (response, _) => seen.Add(response);
			IOSIncomingEvents.NotificationResponseReceived += onResponse;
			var request = Guid.NewGuid().ToString();
			var first = Response(request, 2);
			var redelivered = Response(request, 3);

			// Queued while no dispatcher is set, then dropped by ClearUiDispatcher, so it is never
			// raised.
			IOSIncomingEvents.ReceiveNotificationResponse(Response(request, 1), false);
			IOSIncomingEvents.ClearUiDispatcher();
			IOSIncomingEvents.SetUiDispatcher(action => action());
			// A second response for the same request with the same date counts as the same
			// delivery and is raised once; the later date counts as a new delivery.
			IOSIncomingEvents.ReceiveNotificationResponse(first, false);
			IOSIncomingEvents.ReceiveNotificationResponse(Response(request, 2), false);
			IOSIncomingEvents.ReceiveNotificationResponse(redelivered, false);
			App.Flush();

			Assert.Equal(new[] { first, redelivered }, seen);
			IOSIncomingEvents.NotificationResponseReceived -= onResponse;
		}

		[Fact]
		public void The_key_value_store_keeps_a_value_until_it_is_set_to_null()
		{
			var store = Service<IAppKeyValueStore>.GetInstance();

			// Keys carry the test class name as a prefix, keeping them apart from other stored
			// values.
			store.SetValue("ServiceTests.token", "abc");
			Assert.Equal("abc", store.GetValue("ServiceTests.token"));
			// Setting null removes the value, so the next read returns null.
			store.SetValue("ServiceTests.token", null);

			Assert.Null(store.GetValue("ServiceTests.token"));
		}
	}
}

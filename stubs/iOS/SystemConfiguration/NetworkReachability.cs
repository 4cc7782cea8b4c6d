// Stand-in for the iOS SDK (SystemConfiguration): reachability of an address, from flags a test sets.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using CoreFoundation;

namespace SystemConfiguration
{
	[Flags]
	public enum NetworkReachabilityFlags
	{
		TransientConnection = 1 << 0,
		Reachable = 1 << 1,
		ConnectionRequired = 1 << 2,
		ConnectionOnTraffic = 1 << 3,
		InterventionRequired = 1 << 4,
		ConnectionOnDemand = 1 << 5,
		IsLocalAddress = 1 << 16,
		IsDirect = 1 << 17,
		IsWWAN = 1 << 18,
	}

	public class NetworkReachability : IDisposable
	{
		public delegate void Notification(NetworkReachabilityFlags flags);

		// The device's flags per address; an address missing here has unreadable flags.
		static readonly Dictionary<IPAddress, NetworkReachabilityFlags> DeviceFlags = new Dictionary<IPAddress, NetworkReachabilityFlags>();
		static readonly List<NetworkReachability> Live = new List<NetworkReachability>();

		readonly IPAddress _address;
		Notification _callback;
		bool _scheduled;

		public NetworkReachability(IPAddress ip)
		{
			_address = ip;
			lock (Live)
				Live.Add(this);
		}

		public bool TryGetFlags(out NetworkReachabilityFlags flags)
		{
			lock (Live)
				return DeviceFlags.TryGetValue(_address, out flags);
		}

		public int SetNotification(Notification callback)
		{
			_callback = callback;
			return 0;
		}

		/// <summary>Callbacks are delivered only once scheduled.</summary>
		public bool Schedule(CFRunLoop runLoop, string mode)
		{
			_scheduled = true;
			return true;
		}

		public void Dispose()
		{
			lock (Live)
				Live.Remove(this);
		}

		/// <summary>Stand-in only: sets the device's flags for the address (null = unreadable) and, when
		/// they change, calls the notification callbacks of the scheduled reachabilities for that
		/// address, on the calling thread (with 0 for unreadable).</summary>
		public static void SimulateFlags(IPAddress address, NetworkReachabilityFlags? flags)
		{
			NetworkReachability[] notified;
			lock (Live)
			{
				var had = DeviceFlags.TryGetValue(address, out var old);
				if (had == flags.HasValue && (!had || old == flags.Value))
					return;
				if (flags.HasValue)
					DeviceFlags[address] = flags.Value;
				else
					DeviceFlags.Remove(address);
				notified = Live.Where(r => r._scheduled && r._callback != null && r._address.Equals(address)).ToArray();
			}
			foreach (var reachability in notified)
				reachability._callback(flags ?? 0);
		}
	}
}

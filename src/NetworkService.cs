/*
 * Tracks network reachability and classifies it as cellular, WiFi, direct WiFi, disconnected or
 * unknown. The first GetNetworkStatus call, also made when a handler subscribes while the status
 * is Unknown, creates two reachability monitors scheduled on the calling thread's run loop; their
 * callbacks and each later call recompute the status, and the LastKnownNetworkStatus setter raises
 * NetworkStatusChanged only when the value differs.
 */
using SolmeTix.Services;
using CoreFoundation;
using SystemConfiguration;
using System;
using System.Net;
using System.Threading.Tasks;

namespace SolmeTix
{
    internal class NetworkService : INetworkService
    {
        private NetworkStatus _networkStatus;

        public NetworkService()
            : base()
        {
            _networkStatus = NetworkStatus.Unknown;
        }

        private NetworkReachability _defaultRouteReachability;
        private NetworkReachability _adHocWiFiRouteReachability;

        private Action _networkStatusChanged;
        public event Action NetworkStatusChanged
        {
            add
            {
                _networkStatusChanged += value;
                // Only subscribing while Unknown triggers a check; the null checks in
                // GetNetworkStatus keep repeat calls from creating more monitors.
                if (_networkStatus == NetworkStatus.Unknown) {
                    GetNetworkStatus();
                }
            }

            remove {
                _networkStatusChanged -= value;
            }
		}

		public Task<NetworkStatus> GetNetworkStatus()
        {
            if (_defaultRouteReachability == null)
            {
                _defaultRouteReachability = new NetworkReachability(new IPAddress(0));
                _defaultRouteReachability.SetNotification(OnReachabilityChanged);
                // Callbacks arrive on the run loop of whichever thread made the first call, so
                // that thread's loop must keep running for changes to be seen.
                _defaultRouteReachability.Schedule(CFRunLoop.Current, CFRunLoop.ModeDefault);
            }

            if (_adHocWiFiRouteReachability == null)
            {
                _adHocWiFiRouteReachability = new NetworkReachability(new IPAddress(new byte[] { 169, 254, 0, 0 }));
                _adHocWiFiRouteReachability.SetNotification(OnReachabilityChanged);
                _adHocWiFiRouteReachability.Schedule(CFRunLoop.Current, CFRunLoop.ModeDefault);
            }

			// The status is computed in a task started here, so NetworkStatusChanged may be raised
			// on a different thread from the caller's.
			return Task<NetworkStatus>.Factory.StartNew(() => {
                LastKnownNetworkStatus = CalculateStatus();
                return LastKnownNetworkStatus;
            });
        }

        public NetworkStatus LastKnownNetworkStatus
        {
            get
            {
                return _networkStatus;
            }
            set
            {
                // Subscribers to NetworkStatusChanged hear of each change of status.
                if (_networkStatus == value) {
                    return;
                }

                _networkStatus = value;
                _networkStatusChanged?.Invoke();
            }
        }

        void OnReachabilityChanged(NetworkReachabilityFlags flags)
        {
            LastKnownNetworkStatus = CalculateStatus();
        }

        private NetworkStatus CalculateStatus()
        {
            NetworkReachabilityFlags flags;

            // Flags that cannot be read give Unknown; readable flags that are zero or lack
            // Reachable give Disconnected, and IsWWAN gives Cellular before the link-local route
            // is checked.
            if (!_defaultRouteReachability.TryGetFlags(out flags)) {
                return NetworkStatus.Unknown;
            }

            var isReachable = flags != 0 && ((flags & NetworkReachabilityFlags.Reachable) != 0);
            if (!isReachable) {
                return NetworkStatus.Disconnected;
			}

            if ((flags & NetworkReachabilityFlags.IsWWAN) != 0) {
                return NetworkStatus.Cellular;
            }

            if (!_adHocWiFiRouteReachability.TryGetFlags(out flags)) {
                return NetworkStatus.Unknown;
            }

            if ((flags & NetworkReachabilityFlags.IsDirect) != 0) {
                return NetworkStatus.WiFiDirectConnection;
            }

            // Reachable but neither cellular nor direct on the link local route is ordinary WiFi.
            return NetworkStatus.WiFi;
        }
    }
}

namespace SolmeTix
{
	/// <summary>
	/// Registers the iOS implementations of the platform services; Bootstrapper runs it before the
	/// app's modules.
	/// </summary>
	public class PlatformModule : Module
	{
		public override void Register()
		{
			Service<IMainThreadDispatcher>.Register(new MainThreadDispatcher());
			Service<ILogService>.Register(new iOSLogService());
			Service<INetworkService>.Register(new NetworkService());
			Service<IDeviceInfo>.Register(new CommonDeviceInfoIOS());
			Service<IAppKeyValueStore>.Register(new NSUserDefaultsAppKeyValueStore());
			Service<Services.ILocationService>.Register(new iOSLocationService());
		}
	}
}

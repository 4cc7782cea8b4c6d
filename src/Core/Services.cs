using System;
using System.Threading.Tasks;

namespace SolmeTix
{
	/// <summary>
	/// The one registered instance of a service.
	/// </summary>
	public static class Service<T> where T : class
	{
		static volatile T _instance;

		public static void Register(T instance)
		{
			_instance = instance;
		}

		public static T GetInstance() => _instance;
	}

	/// <summary>
	/// A unit of an app's start: it registers its services.
	/// </summary>
	public abstract class Module
	{
		public abstract void Register();
	}

	public class BootstrapperRunner
	{
		/// <summary>
		/// Registers the modules in order, so each one finds what the earlier ones registered.
		/// </summary>
		public void Run(Module[] modules)
		{
			foreach (var module in modules)
				module.Register();
		}
	}

	public interface IMainThreadDispatcher
	{
		bool IsMainThread { get; }

		void BeginInvoke(Action action);
	}

	/// <summary>
	/// Runs actions later on the main thread.
	/// </summary>
	public class Timer
	{
		public static Timer Main { get; } = new Timer();

		/// <summary>
		/// Runs the action once, after the delay in milliseconds.
		/// </summary>
		public void SheduleAction(Action action, int delay)
		{
			Task.Delay(delay).ContinueWith(_ => Service<IMainThreadDispatcher>.GetInstance().BeginInvoke(action));
		}
	}

	public static class TaskExtentionMethods
	{
		/// <summary>
		/// Passes the task's exception to the handler on the main thread. The returned task
		/// completes normally either way.
		/// </summary>
		public static Task OnFaultOnUI(this Task task, Action<Exception> handler)
		{
			return task.ContinueWith(antecedent =>
			{
				if (antecedent.IsFaulted)
					Service<IMainThreadDispatcher>.GetInstance().BeginInvoke(() => handler(antecedent.Exception.InnerException));
			});
		}

		/// <summary>
		/// Runs the action on the main thread once the task has ended, whatever its outcome.
		/// </summary>
		public static Task OnContinueOnUI(this Task task, Action action)
		{
			return task.ContinueWith(_ => Service<IMainThreadDispatcher>.GetInstance().BeginInvoke(action));
		}
	}

	public enum LogMessageType
	{
		Debug,
		Info,
		Warning,
		Failure,
		Error,
		Assert,
	}

	public interface ILogService
	{
		void Message(string message);

		void Message(string message, LogMessageType messageType);

		void Debug(string message);

		void Info(string message);

		void Warn(string message);

		void Error(string message);

		void Assert(string message);
	}

	/// <summary>
	/// Writes to the registered ILogService.
	/// </summary>
	public static class Log
	{
		public static void Error(string message)
		{
			Service<ILogService>.GetInstance().Error(message);
		}
	}

	public enum NetworkStatus
	{
		Unknown,
		Disconnected,
		Cellular,
		WiFiDirectConnection,
		WiFi,
	}

	public interface INetworkService
	{
		event Action NetworkStatusChanged;

		Task<NetworkStatus> GetNetworkStatus();

		NetworkStatus LastKnownNetworkStatus { get; }
	}

	public enum UserInterfaceIdiom
	{
		Unknown,
		Phone,
		Tablet,
	}

	public interface IDeviceInfo
	{
		string OSName { get; }

		Version OSVersion { get; }

		string Model { get; }

		string Manufacturer { get; }

		UserInterfaceIdiom UserInterfaceIdiom { get; }
	}

	/// <summary>
	/// The device as a whole; its screen facts come as extension methods.
	/// </summary>
	public class DeviceInfo
	{
	}

	/// <summary>
	/// Values an app keeps between runs; a null value removes the key.
	/// </summary>
	public interface IAppKeyValueStore
	{
		string GetValue(string key);

		void SetValue(string key, string value);
	}
}

namespace SolmeTix.Presentation.Providers
{
	/// <summary>
	/// An app's cache of decoded images, handed in as a frame extension.
	/// </summary>
	public interface IImageCacheProvider
	{
		bool TryRestoreImage<T>(byte[] key, int width, int height, out T image) where T : class;

		void SaveImage(byte[] key, int width, int height, object image);
	}
}

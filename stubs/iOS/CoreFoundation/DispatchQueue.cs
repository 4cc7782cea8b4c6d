// Stand-in for the iOS SDK (CoreFoundation): run loops and dispatch queues.
using System;
using System.Threading;
using Foundation;

namespace CoreFoundation
{
	public class CFRunLoop
	{
		[ThreadStatic]
		static CFRunLoop _current;

		/// <summary>The calling thread's run loop.</summary>
		public static CFRunLoop Current => _current ??= new CFRunLoop();

		public static NSString ModeDefault { get; } = new NSString("kCFRunLoopDefaultMode");
	}

	public enum DispatchQueuePriority
	{
		High = 2,
		Default = 0,
		Low = -1,
		Background = short.MinValue,
	}

	/// <summary>The main queue runs blocks in order on Foundation.MainLoop; global queues run them on
	/// the thread pool.</summary>
	public class DispatchQueue
	{
		static readonly object Idle = new object();
		static int _pendingGlobal;

		readonly bool _main;

		DispatchQueue(bool main)
		{
			_main = main;
		}

		public static DispatchQueue MainQueue { get; } = new DispatchQueue(true);

		static readonly DispatchQueue Global = new DispatchQueue(false);

		public static DispatchQueue GetGlobalQueue(DispatchQueuePriority priority) => Global;

		public void DispatchAsync(Action action)
		{
			if (_main)
			{
				MainLoop.Post(action);
				return;
			}
			lock (Idle)
				_pendingGlobal++;
			ThreadPool.QueueUserWorkItem(_ =>
			{
				try
				{
					action();
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("Unhandled exception on a global queue: " + e);
				}
				finally
				{
					lock (Idle)
					{
						if (--_pendingGlobal == 0)
							Monitor.PulseAll(Idle);
					}
				}
			});
		}

		/// <summary>Stand-in only: waits until every block given to the global queues has run (blocks
		/// they dispatch to the main queue are then queued there). False on timeout.</summary>
		public static bool WaitForGlobalQueues(TimeSpan timeout)
		{
			var deadline = DateTime.UtcNow + timeout;
			lock (Idle)
			{
				while (_pendingGlobal > 0)
				{
					var left = deadline - DateTime.UtcNow;
					if (left <= TimeSpan.Zero || !Monitor.Wait(Idle, left))
						return false;
				}
				return true;
			}
		}
	}
}

// Stand-in for the iOS SDK (Foundation): NSObject and the main thread it marshals to.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Foundation
{
	/// <summary>
	/// The stand-in's main thread: one dedicated thread that runs posted actions in order.
	/// </summary>
	public static class MainLoop
	{
		static readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
		static readonly Thread Thread;

		static MainLoop()
		{
			Thread = new Thread(Run) { IsBackground = true, Name = "Main (stand-in)" };
			Thread.Start();
		}

		public static bool IsMainThread => Thread.CurrentThread == Thread;

		static void Run()
		{
			foreach (var action in Queue.GetConsumingEnumerable())
			{
				try
				{
					action();
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("Unhandled exception on the main thread: " + e);
				}
			}
		}

		/// <summary>Queues the action to run later on the main thread.</summary>
		public static void Post(Action action) => Queue.Add(action);

		/// <summary>Runs the action on the main thread and waits for it; inline when already there.</summary>
		public static void Invoke(Action action)
		{
			if (IsMainThread)
			{
				action();
				return;
			}
			Exception error = null;
			using var done = new ManualResetEventSlim();
			Queue.Add(() =>
			{
				try { action(); }
				catch (Exception e) { error = e; }
				finally { done.Set(); }
			});
			done.Wait();
			if (error != null)
				throw new AggregateException(error);
		}
	}

	public class NSObject : IDisposable
	{
		public NSObject()
		{
		}

		public void InvokeOnMainThread(Action action) => MainLoop.Invoke(action);

		public void BeginInvokeOnMainThread(Action action) => MainLoop.Post(action);

		public virtual NSObject MutableCopy() => (NSObject)MemberwiseClone();

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
		}
	}

	public class NSObjectFlag
	{
		public static readonly NSObjectFlag Empty = new NSObjectFlag();

		NSObjectFlag()
		{
		}
	}

	public class NSCoder : NSObject
	{
	}

	public class NSThread : NSObject
	{
		public static bool IsMain => MainLoop.IsMainThread;
	}

	public class NSRunLoop : NSObject
	{
		public static NSRunLoop Main { get; } = new NSRunLoop();
	}
}

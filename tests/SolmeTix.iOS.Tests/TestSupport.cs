using System;
using System.Diagnostics;
using System.Threading;
using Foundation;
using SolmeTix;

// The stand-in keeps one first responder, one main thread and one device, as iOS does.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolmeTix.iOS.Tests
{
	/// <summary>
	/// Starts the library as an app does, once, and waits for work posted to the main thread.
	/// </summary>
	static class App
	{
		static App()
		{
			Bootstrapper.Run();
		}

		public static void Start()
		{
		}

		/// <summary>Waits until the work already queued on the main thread has run.</summary>
		public static void Flush()
		{
			NSRunLoop.Main.InvokeOnMainThread(() => { });
		}

		/// <summary>Waits for a condition that work on other threads makes true.</summary>
		public static void WaitUntil(Func<bool> condition, int timeoutMilliseconds = 5000)
		{
			var clock = Stopwatch.StartNew();
			while (!condition())
			{
				if (clock.ElapsedMilliseconds > timeoutMilliseconds)
					throw new TimeoutException("The condition did not become true.");
				Thread.Sleep(5);
				Flush();
			}
		}
	}
}

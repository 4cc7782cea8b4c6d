/*
 * Runs an action on the UI thread: it runs at once and synchronously when already on the main
 * thread, and is otherwise queued on the main run loop.
 */
using System;

using SolmeTix.Presentation;
using Foundation;

namespace SolmeTix.Platform.Presentation
{
	internal class MainThreadDispatcher : IMainThreadDispatcher
	{
		public bool IsMainThread {
			get {
				return NSThread.IsMain;
			}
		}

		public virtual void BeginInvoke (Action action)
		{
			if (IsMainThread) {
				action.Invoke ();
				return;
			}
			NSRunLoop.Main.InvokeOnMainThread (action);
		}
	}
}

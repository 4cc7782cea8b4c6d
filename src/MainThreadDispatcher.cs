/*
 * Runs an action on the main thread: inline, before BeginInvoke returns, when already there;
 * otherwise queued onto the main run loop.
 */
using System;
using Foundation;

namespace SolmeTix
{
    internal class MainThreadDispatcher : IMainThreadDispatcher
    {
        public bool IsMainThread => NSThread.IsMain;

        public virtual void BeginInvoke(Action action)
        {
            if (IsMainThread)
            {
                action();
            }
            else
            {
                NSRunLoop.Main.InvokeOnMainThread(delegate()
                {
                    action();
                });
            }
        }
    }
}

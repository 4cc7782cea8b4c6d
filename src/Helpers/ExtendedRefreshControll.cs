/*
 * Extends the UIKit pull-to-refresh control with one event that callers raise explicitly through
 * CallRefreshEnding; the constructors only forward to the base class.
 */
using System;
using System.ComponentModel;
using Foundation;
using UIKit;

namespace SolmeTix.Helpers
{
    [Register("ExtendedRefreshControll"), DesignTimeVisible(true)]
    public class ExtendedRefreshControll : UIRefreshControl
    {
        public event Action OnCallRefreshEnding;

        public ExtendedRefreshControll() : base()
        {
        }
        public ExtendedRefreshControll(NSCoder coder) : base(coder)
        {
        }
        protected ExtendedRefreshControll(NSObjectFlag t) : base(t)
        {
        }
        /// <summary>
        /// Lets the runtime wrap an existing native instance.
        /// </summary>
        protected internal ExtendedRefreshControll(IntPtr handle) : base(handle)
        {
        }

        public void CallRefreshEnding()
        {
            // Does nothing when no handler is subscribed.
            OnCallRefreshEnding?.Invoke();
        }
    }
}

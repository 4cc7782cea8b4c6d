/*
 * Turns the system keyboard will-show and will-hide notifications into one static event, and
 * records whether the keyboard is shown. Adding the first handler registers both notification
 * observers. Removing the last one unregisters them and drops the tokens. The add and remove
 * accessors update the handler list and the subscription flag together under one lock, so these
 * two never disagree. Notifications are raised outside that lock.
 */
using Foundation;
using UIKit;

namespace SolmeTix.Helpers
{
    public static class KeyboardHelper
    {
        /// <summary>
        /// Guards _keyboardNotificationReceived and _subscribed inside the event accessors.
        /// </summary>
        static readonly object LOCK = new object();
        private static NSObject _keyboardShownObserver;
        private static NSObject _keyboardHiddenObserver;
        private static bool _subscribed = false;

        public delegate void KeyboardChanged(UIKeyboardEventArgs args, bool willShow);

        private static event KeyboardChanged _keyboardNotificationReceived;

        public static bool KeyboardShown { get; private set; }

        public static event KeyboardChanged KeyboardNotificationReceived
        {
            add
            {
                lock (LOCK)
                {
                    _keyboardNotificationReceived += value;
                    // Only the first handler subscribes. Later handlers join the list that is
                    // already observed.
                    if (!_subscribed) Subscribe();
                }
            }
            remove
            {
                lock (LOCK)
                {
                    _keyboardNotificationReceived -= value;
                    // When the handler list becomes null there are no listeners left, so the
                    // observers are released.
                    if (_keyboardNotificationReceived == null && _subscribed) UnSubscribe();
                }
            }
        }

        static void Subscribe()
        {
            _subscribed = true;
            _keyboardShownObserver = UIKeyboard.Notifications.ObserveWillShow((sender, args) => OnKeyboardNotification(sender, args));
            _keyboardHiddenObserver = UIKeyboard.Notifications.ObserveWillHide((sender, args) => OnKeyboardNotification(sender, args));
        }

        static void UnSubscribe()
        {
            _subscribed = false;
            // The tokens returned by the Observe calls are the ones the notification center needs
            // to remove.
            NSNotificationCenter.DefaultCenter.RemoveObserver(_keyboardShownObserver);
            NSNotificationCenter.DefaultCenter.RemoveObserver(_keyboardHiddenObserver);
            _keyboardShownObserver = null;
            _keyboardHiddenObserver = null;
        }

        static void OnKeyboardNotification(object sender, UIKeyboardEventArgs args)
        {
            // Any notification that is not will-show, which here means will-hide, sets this to
            // false.
            KeyboardShown = args.Notification.Name == UIKeyboard.WillShowNotification;
            _keyboardNotificationReceived?.Invoke(args, args.Notification.Name == UIKeyboard.WillShowNotification);
        }
    }
}

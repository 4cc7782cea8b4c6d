/*
 * Attaches a toolbar with a single right-aligned done button above the keyboard of a text field or
 * text view, and removes it again. When no callback is given, the button dismisses the keyboard.
 * The button label is the given text if there is one, otherwise it comes from the view's return
 * key type. The remove methods undo only the accessory view, whichever helper set it.
 */
using UIKit;

namespace SolmeTix.Helpers
{
    internal static class DoneToolbarHelper
    {
        public static void AddDoneToolbar(this UITextField textField, System.Action onDone = null, string doneButtonText = null)
        {
            if (onDone == null) {
                // The default action resigns first responder on the same field, which hides its
                // keyboard.
                onDone = new System.Action(() => textField.ResignFirstResponder());
            }

            var toolbar = new UIToolbar();
            toolbar.BarStyle = UIBarStyle.Default;
            // The flexible space in front pushes the button to the right edge. The label is chosen
            // in order: doneButtonText; otherwise "Готово" when the return key is Default;
            // otherwise the enum name, so Next gives "Next".
            toolbar.Items = new[] {
                new UIBarButtonItem(UIBarButtonSystemItem.FlexibleSpace),
                new UIBarButtonItem(
                    doneButtonText ?? (textField.ReturnKeyType == UIReturnKeyType.Default ? "Готово" : textField.ReturnKeyType.ToString("G")),
                    UIBarButtonItemStyle.Done, 
                    (sender, e) => onDone?.Invoke()
                )
            };

            // The toolbar needs a height before it is used as the accessory view, and SizeToFit
            // gives it one.
            toolbar.SizeToFit();
            textField.InputAccessoryView = toolbar;
            // Reloading input views applies the new accessory while the field is already editing.
            textField.ReloadInputViews();
        }

        public static void AddDoneToolbar(this UITextView textView, System.Action onDone = null, string doneButtonText = null)
        {
            if (onDone == null)
            {
                // With no callback, the button resigns first responder on this text view.
                onDone = new System.Action(() => textView.ResignFirstResponder());
            }

            var toolbar = new UIToolbar();
            toolbar.BarStyle = UIBarStyle.Default;
            // The label follows the same rule as for text fields: given text, then "Готово" for
            // Default, then the enum name.
            toolbar.Items = new[] {
                new UIBarButtonItem(UIBarButtonSystemItem.FlexibleSpace),
                new UIBarButtonItem(
                    doneButtonText ?? (textView.ReturnKeyType == UIReturnKeyType.Default ? "Готово" : textView.ReturnKeyType.ToString("G")),
                    UIBarButtonItemStyle.Done,
                    (sender, e) => onDone?.Invoke()
                )
            };

            toolbar.SizeToFit();
            textView.InputAccessoryView = toolbar;
            textView.ReloadInputViews();
        }

        public static void RemoveDoneToolbar(this UITextField textField)
        {
            // Does nothing when no accessory view is set, so calling it twice is harmless.
            if (textField.InputAccessoryView == null) return;
            textField.InputAccessoryView = null;
            textField.ReloadInputViews();
        }

        public static void RemoveDoneToolbar(this UITextView textView)
        {
            if (textView.InputAccessoryView == null) return;
            textView.InputAccessoryView = null;
            textView.ReloadInputViews();
        }
    }
}

/*
 * Keeps a UITextView's Text equal to the frame's DisplayText, subscribing through the base helper
 * and then syncing once at bind.
 */
using UIKit;

namespace SolmeTix
{
    public class TextFrameWithUITextViewBinder : BindingController<UITextView, ITextFrame>
    {
        protected override void Bind()
        {
            SubscribeOnPropertyChanged(Frame,
                                       nameof(ITextFrame.DisplayText),
                                       UpdateText);

            UpdateText();
        }

        private void UpdateText()
        {
            View.Text = Frame.DisplayText;
        }
    }
}

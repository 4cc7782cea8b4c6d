/*
 * Shows an ITextFrame's DisplayText as a UIButton's normal-state title, syncing once at bind and
 * again on each DisplayText change.
 */
using System.ComponentModel;
using UIKit;

namespace SolmeTix
{
    public class TextFrameWithUIButtonBinder : BindingController<UIButton, ITextFrame>
    {
        protected override void Bind()
        {
            UpdateText();

            Frame.PropertyChanged += OnFramePropertyChanged;
        }

        protected override void Unbind()
        {
            // Unsubscribing stops a frame that outlives the binding from updating this button.
            Frame.PropertyChanged -= OnFramePropertyChanged;

            base.Unbind();
        }

        void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(ITextFrame.DisplayText))
                UpdateText();
        }

        private void UpdateText()
        {
            // A null DisplayText leaves the current title in place rather than clearing it.
            if (Frame.DisplayText == null)
                return;

            View.SetTitle(Frame.DisplayText, UIControlState.Normal);
        }
    }
}

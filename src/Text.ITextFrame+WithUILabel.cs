/*
 * Mirrors an ITextFrame's DisplayText into a UILabel's Text at bind and whenever DisplayText
 * changes, unsubscribing on unbind.
 */
using System.ComponentModel;
using UIKit;

namespace SolmeTix
{
    public class TextFrameWithUILabelBinder : BindingController<UILabel, ITextFrame>
    {
        protected override void Bind()
        {
            UpdateText();

            Frame.PropertyChanged += OnFramePropertyChanged;
        }

        protected override void Unbind()
        {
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
            // A null DisplayText is assigned as is and clears the label, unlike the button binder,
            // which keeps its old title.
            View.Text = Frame.DisplayText;
        }
    }
}

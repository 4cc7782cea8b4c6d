/*
 * Connects a checkbox frame with a UIButton. Bind applies Checked only when it has a value, then
 * listens to the frame's Checked and the button's TouchDown; Unbind removes both handlers before
 * the base teardown.
 */
using SolmeTix.Presentation;
using System;
using System.ComponentModel;
using UIKit;

namespace SolmeTix.Presentation.Bindings
{
    internal class CheckBoxFrameWithUIButtonBinder : BindingController<UIButton, ICheckBoxFrame>
    {
        protected override void Bind()
        {
            if (Frame.Checked.HasValue)
                UpdateViewSelectedState(Frame.Checked.Value);

            Frame.PropertyChanged += OnFramePropertyChanged;
            View.TouchDown += OnViewClick;
        }

        protected override void Unbind()
        {
            Frame.PropertyChanged -= OnFramePropertyChanged;
            View.TouchDown -= OnViewClick;

            base.Unbind();
        }

        void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(ICheckBoxFrame.Checked))
                UpdateViewSelectedState(Frame.Checked ?? false);
        }

        private void UpdateViewSelectedState(bool selected)
        {
            Frame.Selected = selected;
        }

        /// <summary>
        /// On touch down the frame's Selected flag is flipped, then the button's Selected state is
        /// copied into Checked.
        /// </summary>
        private void OnViewClick(object sender, EventArgs args)
        {
            UpdateViewSelectedState(!Frame.Selected);
            Frame.Checked = View.Selected;
        }
    }
}

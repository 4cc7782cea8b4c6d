/*
 * Two-way link between a checkbox frame's Checked and a UISwitch: frame changes move the switch,
 * and the switch's ValueChanged writes back to the frame.
 */
using SolmeTix.Presentation;
using System;
using System.ComponentModel;
using UIKit;

namespace SolmeTix.Presentation.Bindings
{
    internal class CheckBoxFrameWithUISwitchBinder : BindingController<UISwitch, ICheckBoxFrame>
    {
        protected override void Bind()
        {
            // Bind passes Checked through unchanged, so a null value reaches UpdateViewValue and
            // turns the switch off.
            UpdateViewValue(Frame.Checked);

            Frame.PropertyChanged += OnFramePropertyChanged;
            View.ValueChanged += OnValueChanged;
        }

        protected override void Unbind()
        {
            Frame.PropertyChanged -= OnFramePropertyChanged;
            View.ValueChanged -= OnValueChanged;

            base.Unbind();
        }

        void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(ICheckBoxFrame.Checked))
                UpdateViewValue(Frame.Checked ?? false);
        }

        private void UpdateViewValue(bool? on)
        {
            // On is compared with a nullable, so null never matches and always falls through to
            // setting the switch off; an equal value skips the write.
            if (View.On == on)
                return;

            View.On = on == true;
        }

        private void OnValueChanged(object sender, EventArgs e)
        {
            // The user's toggle is stored in Checked, which raises the frame's notification back
            // into UpdateViewValue, where the equality check stops it.
            Frame.Checked = View.On;
        }
    }
}   

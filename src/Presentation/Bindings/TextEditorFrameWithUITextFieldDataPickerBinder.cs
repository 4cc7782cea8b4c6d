/*
 * Syncs a text editor frame with a UIDatePicker used as a text field's input view. A date-typed
 * ValueEditorFrame exchanges DateTime values directly, while other frames go through Text, parsed
 * on the way in and written as a short date on the way out. Bind reads the frame into the picker,
 * then follows Text changes, picker changes and taps on the picker. Unbind removes the picker's
 * handler and tap recognizer.
 */
using SolmeTix.Presentation.Frames;
using System;
using Foundation;
using UIKit;

namespace SolmeTix.Presentation.Bindings
{
    internal class TextEditorFrameWithUITextFieldDataPickerBinder : BindingController<UITextField, ITextEditorFrame>
    {
        UIDatePicker _picker;
        UIGestureRecognizer _tap;

        /// <summary>
        /// Bind casts InputView with as and uses the result without a null check, so it depends on
        /// this test.
        /// </summary>
        protected override bool CanBind { get { return View.InputView is UIDatePicker; } }

        protected override void Bind()
        {
            _picker = View.InputView as UIDatePicker;

            SubscribeOnPropertyChanged(Frame, nameof(ITextEditorFrame.Text), UpdatePickerValue);
            UpdatePickerValue();
            _picker.ValueChanged += UpdateFrameValue;
            _tap = new UITapGestureRecognizer(OnTapPicker);
            _picker.AddGestureRecognizer(_tap);
        }

        protected override void Unbind()
        {
            _picker.ValueChanged -= UpdateFrameValue;
            if (_tap != null)
                _picker.RemoveGestureRecognizer(_tap);
            _tap = null;
            _picker = null;
            base.Unbind();
        }

        void UpdatePickerValue()
        {
            DateTime date;
            if (Frame is ValueEditorFrame<DateTime>)
            {
                date = (Frame as ValueEditorFrame<DateTime>).Value;
            }
            else
            {
                // A failed parse leaves date at default(DateTime), which is then treated as empty.
                DateTime.TryParse(Frame.Text, out date);
            }

            // The equality test runs before an empty date is replaced by the current time, so an
            // empty value moves the picker to now whenever the picker shows another date.
            if ((DateTime)_picker.Date == date)
                return;
            if (date == default(DateTime))
                date = DateTime.Now;
            // A parsed text or an app's date may carry no kind, which NSDate refuses: it is local.
            if (date.Kind == DateTimeKind.Unspecified)
                date = DateTime.SpecifyKind(date, DateTimeKind.Local);
            _picker.Date = (NSDate)date;
        }

        void UpdateFrameValue(object sender, EventArgs e)
        {
            // The picker's date is turned into local time before being stored, matching the local
            // kind given on the way in.
            DateTime date = ((DateTime)_picker.Date).ToLocalTime();
            if (Frame is ValueEditorFrame<DateTime>)
            {
                (Frame as ValueEditorFrame<DateTime>).Value = date;
            }
            else
            {
                Frame.Text = date.ToShortDateString();
            }
        }

        void OnTapPicker(UITapGestureRecognizer recogniser)
        {
            var pt = recogniser.LocationInView(_picker);
            nfloat center_y = _picker.Frame.Size.Height / 2;
            // Only a tap within 22 points of the picker's vertical middle commits. For a picker
            // 160 high the middle is 80, so y from 58 to 102, both ends excluded, commits the date
            // and closes editing; other taps are ignored.
            if (pt.Y < center_y + 22 && pt.Y > center_y - 22)
            {
                UpdateFrameValue(_picker, EventArgs.Empty);
                View.EndEditing(true);
            }
        }
    }
}

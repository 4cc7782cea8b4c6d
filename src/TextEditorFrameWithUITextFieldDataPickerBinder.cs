using System;
using CoreGraphics;
using Foundation;
using UIKit;

namespace SolmeTix
{
	/// <summary>
	/// Binds a text field whose input view is a date picker; the frame holds a DateTime value or
	/// short date text.
	/// </summary>
	class TextEditorFrameWithUITextFieldDataPickerBinder : BindingController<UITextField, ITextEditorFrame>
	{
		UIDatePicker _picker;

		UIGestureRecognizer _tap;

		protected override bool CanBind
		{
			get
			{
				return View.InputView is UIDatePicker;
			}
		}

		protected override void Bind()
		{
			_picker = View.InputView as UIDatePicker;
			SubscribeOnPropertyChanged(Frame, nameof(TextEditorFrame.DisplayText), UpdatePickerValue);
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
			DateTime value;
			if (Frame is ValueEditorFrame<DateTime>)
				value = (Frame as ValueEditorFrame<DateTime>).Value;
			else
				DateTime.TryParse(Frame.Text, out value);
			// An unparsable or empty text gives the default date, which is then shown as the
			// current time.
			if ((DateTime)_picker.Date == value)
				return;
			if (value == default(DateTime))
				value = DateTime.Now;
			// A parsed text or an app's date may carry no kind, which NSDate refuses: it is local.
			if (value.Kind == DateTimeKind.Unspecified)
				value = DateTime.SpecifyKind(value, DateTimeKind.Local);
			_picker.Date = (NSDate)value;
		}

		void UpdateFrameValue(object sender, EventArgs e)
		{
			// The picker's date is converted to local time before being stored.
			var value = ((DateTime)_picker.Date).ToLocalTime();
			if (Frame is ValueEditorFrame<DateTime>)
				(Frame as ValueEditorFrame<DateTime>).Value = value;
			else
				Frame.Text = value.ToShortDateString();
		}

		void OnTapPicker(UITapGestureRecognizer recogniser)
		{
			//This constant is used to tell that the actual user action is touching the item in the middle of the datepicker selector and not scrolling it.
			const int SelectorHalfTolerance = 22;

			var loc = recogniser.LocationInView(_picker);
			var middle = _picker.Frame.Size.Height / 2;
			// Only a tap within 22 points of the picker's vertical middle counts as choosing the
			// selected row; taps elsewhere are taken as scrolling.
			if (loc.Y < middle + SelectorHalfTolerance && loc.Y > middle - SelectorHalfTolerance)
			{
				UpdateFrameValue(_picker, EventArgs.Empty);
				View.EndEditing(true);
			}
		}
	}
}

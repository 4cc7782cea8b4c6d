using UIKit;
using SolmeTix.Presentation;

namespace SolmeTix
{
	/// <summary>
	/// Gives the field a date picker as its input view, bound to the same frame, and shows the
	/// selected date as a short date.
	/// </summary>
	class DateTimeFrameWithUITextFieldBinder : BindingController<UITextField, IDateTimeFrame>
	{
		UIDatePicker _picker;

		protected override void Bind()
		{
			_picker = new UIDatePicker();
			View.InputView = _picker;
			FrameBinder.Bind(_picker, Frame);
			SubscribeOnPropertyChanged(Frame, nameof(IDateTimeFrame.SelectedDate), UpdateText);
			UpdateText();
		}

		protected override void Unbind()
		{
			FrameBinder.Unbind(_picker);
			View.InputView = null;
			_picker = null;
			base.Unbind();
		}

		void UpdateText()
		{
			View.Text = Frame.SelectedDate?.ToShortDateString() ?? string.Empty;
		}
	}
}

/*
 * Drives UIKit text fields, text views, search bars, pickers and date pickers through Simulate
 * helpers. Each test checks that a binding writes user input into its editor frame and that frame
 * changes show back on the view. ShoutingFrame and PromptingSelector override display text through
 * explicit interface members, which shows when a field uses DisplayText and when it uses the raw
 * Text. Requests collects the actions a frame raises so their order can be compared. DateField
 * builds a text field whose input view is a date picker, used to test how value and text frames
 * drive that picker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;
using SolmeTix.Presentation;
using UIKit;

namespace SolmeTix.iOS.Tests
{
	public class EditorTests
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so the app is started before every one.
		/// </summary>
		public EditorTests() => App.Start();

		/// <summary>
		/// A UTC instant, so converting it to NSDate is exact. Written-back values depend on the
		/// machine zone, which is why the assertions compare with ToLocalTime.
		/// </summary>
		static readonly DateTime May6 = new DateTime(2024, 5, 6, 7, 30, 0, DateTimeKind.Utc);

		/// <summary>An app's frame that shows its text in capitals while it is not edited.</summary>
		class ShoutingFrame : TextEditorFrame, ITextEditorFrame
		{
			/// <summary>
			/// A null Text stays null; only a non-null Text is upper-cased.
			/// </summary>
			string ITextEditorFrame.DisplayText => Text?.ToUpperInvariant();
		}

		/// <summary>An app's selector that prompts while nothing is chosen.</summary>
		class PromptingSelector : SelectorFrame, ISelectorFrame
		{
			/// <summary>
			/// While SelectedItemIndex is below 0 this returns the prompt; otherwise it returns the
			/// base DisplayText.
			/// </summary>
			string ISelectorFrame.DisplayText => SelectedItemIndex < 0 ? "Choose" : DisplayText;
		}

		/// <summary>
		/// The handler is never removed, so the list keeps collecting requests for as long as the
		/// frame lives.
		/// </summary>
		static List<EditorRequestType> Requests(EditorFrame frame)
		{
			var requests = new List<EditorRequestType>();
			frame.EditorActionRequested += requests.Add;
			return requests;
		}

		/// <summary>
		/// Treats the accessory as a toolbar whose last item is the done button. A null accessory
		/// throws.
		/// </summary>
		static UIBarButtonItem DoneButton(UIView accessory) => ((UIToolbar)accessory).Items.Last();

		static TextFrame[] Colours() =>
			new[] { new TextFrame { Text = "Red" }, new TextFrame { Text = "Green" }, new TextFrame { Text = "Blue" } };

		/// <summary>A field whose input view is a 216-point date picker showing a date of the past.</summary>
		static UITextField DateField(out UIDatePicker picker)
		{
			// Five years before May6, so a picker still showing this date means the binding did
			// not set it.
			picker = new UIDatePicker(new CGRect(0, 0, 320, 216)) { Date = (NSDate)May6.AddYears(-5) };
			return new UITextField { InputView = picker };
		}

		[Fact]
		public void Typing_into_a_field_sets_the_frame_text_and_the_frame_drives_the_field()
		{
			var frame = new ShoutingFrame { Text = "anna", Hint = "Name" };
			var field = new UITextField();
			field.BindFrame(frame);
			// While the field is not being edited it shows DisplayText, here the upper-cased text.
			Assert.Equal("ANNA", field.Text);
			Assert.Equal("Name", field.Placeholder);

			field.BecomeFirstResponder();
			Assert.True(frame.Active);
			// Taking the focus switches the field to the raw Text.
			Assert.Equal("anna", field.Text);
			// Inserting " k" at offset 4, the end of "anna", gives "anna k".
			field.SimulateTyping(new NSRange(4, 0), " k");
			Assert.Equal("anna k", frame.Text);
			frame.Text = "bob";
			Assert.Equal("bob", field.Text);

			field.ResignFirstResponder();
			Assert.False(frame.Active);
			Assert.Equal("BOB", field.Text);

			// A composition reaches the frame once it ends, here when another view takes the focus.
			field.BecomeFirstResponder();
			// With marked set, replacing all three characters is a composition, so frame.Text
			// stays "bob" until the composition ends.
			field.SimulateTyping(new NSRange(0, 3), "ka", marked: true);
			Assert.Equal("bob", frame.Text);
			new UITextField().BecomeFirstResponder();
			Assert.Equal("ka", frame.Text);
		}

		[Fact]
		public void Max_length_cuts_the_edit_without_splitting_a_surrogate_pair_and_keeps_the_caret()
		{
			var frame = new TextEditorFrame { Text = "ab", MaxLength = 3 };
			var field = new UITextField();
			field.BindFrame(frame);

			// The emoji takes two UTF-16 units. "ab" plus two is 4, over the limit of 3, and the
			// one unit that would fit is half a surrogate pair, so nothing is inserted.
			field.SimulateTyping(new NSRange(2, 0), "😀");
			Assert.Equal("ab", field.Text);
			Assert.Equal("ab", frame.Text);

			frame.Text = "abc";
			// Inserting "X" into "abc" makes four units, and the result is cut to three. The cut
			// drops the end rather than the insert, giving "Xab", and the caret stays after the X
			// at offset 1.
			field.SimulateTyping(new NSRange(0, 0), "X");
			Assert.Equal("Xab", field.Text);
			Assert.Equal("Xab", frame.Text);
			Assert.Equal(1, (int)field.GetOffsetFromPosition(field.BeginningOfDocument, field.SelectedTextRange.Start));
		}

		[Fact]
		public void Input_and_return_key_types_set_the_keyboard_and_return_requests_the_action()
		{
			var frame = new TextEditorFrame { InputType = InputType.Password, ReturnKeyType = EditorRequestType.Next };
			var requests = Requests(frame);
			var field = new UITextField();
			field.BindFrame(frame);
			Assert.True(field.SecureTextEntry);
			Assert.Equal(UIKeyboardType.Default, field.KeyboardType);
			Assert.Equal(UIReturnKeyType.Next, field.ReturnKeyType);
			// For Next the return key reports true. With ClearText the key type becomes Default
			// and the call returns false, yet both returns still raise the request.
			Assert.True(field.SimulateReturn());

			frame.InputType = InputType.Email;
			frame.ReturnKeyType = EditorRequestType.ClearText;
			Assert.False(field.SecureTextEntry);
			Assert.Equal(UIKeyboardType.EmailAddress, field.KeyboardType);
			Assert.Equal(UIReturnKeyType.Default, field.ReturnKeyType);
			Assert.False(field.SimulateReturn());
			Assert.Equal(new[] { EditorRequestType.Next, EditorRequestType.ClearText }, requests);
		}

		[Fact]
		public void The_done_toolbar_follows_the_frame_and_its_button_requests_the_action()
		{
			var frame = new TextEditorFrame { DoneToolbarRequired = true };
			var requests = Requests(frame);
			var field = new UITextField();
			field.BindFrame(frame);
			// With no return key type and no button name, the done button shows its default title.
			Assert.Equal("Готово", DoneButton(field.InputAccessoryView).Title);

			frame.ReturnKeyType = EditorRequestType.SignIn;
			// SignIn gives the title "Continue"; setting DoneToolbarButtonName afterwards replaces
			// it.
			Assert.Equal("Continue", DoneButton(field.InputAccessoryView).Title);
			frame.DoneToolbarButtonName = "OK";
			var button = DoneButton(field.InputAccessoryView);
			Assert.Equal("OK", button.Title);
			button.SimulateTap();
			Assert.Equal(new[] { EditorRequestType.SignIn }, requests);

			frame.DoneToolbarRequired = false;
			// Turning the flag off removes the accessory view altogether.
			Assert.Null(field.InputAccessoryView);
		}

		[Fact]
		public void Typing_into_a_search_bar_sets_the_text_cancel_clears_it_and_search_is_requested()
		{
			var frame = new TextEditorFrame();
			var requests = Requests(frame);
			var bar = new UISearchBar();
			bar.BindFrame(frame);
			// The binding also reaches the bar's inner text field, which reports the same frame.
			Assert.Same(frame, bar.Subviews.OfType<UITextField>().Single().GetBindedFrame());

			bar.SimulateTyping(new NSRange(0, 0), "tea");
			Assert.Equal("tea", frame.Text);
			bar.SimulateSearchButtonClick();
			Assert.Equal(new[] { EditorRequestType.Search }, requests);
			// Cancel empties both the frame text and the bar text.
			bar.SimulateCancelButtonClick();
			Assert.Equal("", frame.Text);
			Assert.Equal("", bar.Text);
		}

		[Fact]
		public void A_tap_in_the_root_view_ends_search_bar_editing_until_the_bar_is_unbound()
		{
			var root = new UIView(new CGRect(0, 0, 320, 480));
			var panel = new UIView(new CGRect(0, 100, 320, 200));
			var bar = new UISearchBar { Frame = new CGRect(0, 10, 320, 44) };
			root.AddSubview(panel);
			panel.AddSubview(bar);
			var frame = new TextEditorFrame();
			bar.BindFrame(frame);

			bar.BecomeFirstResponder();
			Assert.True(frame.Active);
			// A tap on the bar itself (window y 110 to 154) keeps editing.
			root.GestureRecognizers.Single().SimulateRecognition(new CGPoint(160, 130));
			Assert.True(bar.IsFirstResponder);
			// y 300 is below the bar's window span of 110 to 154, so this tap ends editing and the
			// frame becomes inactive.
			root.GestureRecognizers.Single().SimulateRecognition(new CGPoint(160, 300));
			Assert.False(bar.IsFirstResponder);
			Assert.False(frame.Active);

			FrameBinder.Unbind(bar);
			// Unbind removes the recognizer it added. With none left, UIKit reports null rather
			// than an empty array.
			Assert.Null(root.GestureRecognizers);
		}

		[Fact]
		public void Typing_into_a_text_view_sets_the_frame_text_and_editing_sets_active()
		{
			var frame = new TextEditorFrame { Text = "a" };
			var view = new UITextView();
			view.BindFrame(frame);
			Assert.Equal("a", view.Text);

			view.BecomeFirstResponder();
			Assert.True(frame.Active);
			view.SimulateTyping(new NSRange(1, 0), "b");
			Assert.Equal("ab", frame.Text);
			frame.Text = "xyz";
			Assert.Equal("xyz", view.Text);

			view.ResignFirstResponder();
			Assert.False(frame.Active);
		}

		[Fact]
		public void A_text_view_turns_a_lone_newline_into_the_return_action_and_keeps_to_max_length_and_state()
		{
			var frame = new TextEditorFrame { Text = "ab", ReturnKeyType = EditorRequestType.Done };
			var requests = Requests(frame);
			var view = new UITextView();
			view.BindFrame(frame);

			// A lone "\n" raises the ReturnKeyType request. For Done the edit is refused with
			// false, while ClearText lets the newline through, giving "ab\n".
			Assert.False(view.SimulateTyping(new NSRange(2, 0), "\n"));
			frame.ReturnKeyType = EditorRequestType.ClearText;
			Assert.True(view.SimulateTyping(new NSRange(2, 0), "\n"));
			Assert.Equal("ab\n", frame.Text);
			Assert.Equal(new[] { EditorRequestType.Done, EditorRequestType.ClearText }, requests);

			// "ab\n" is 3 units. Adding "cd" would make 5, over MaxLength 4, so the whole edit is
			// refused rather than cut. Replacing the one unit at 0 with "xy" makes exactly 4 and
			// is allowed.
			frame.MaxLength = 4;
			Assert.False(view.SimulateTyping(new NSRange(3, 0), "cd"));
			Assert.True(view.SimulateTyping(new NSRange(0, 1), "xy"));
			Assert.Equal("xyb\n", frame.Text);

			// Disabled turns off Editable, and Normal turns it back on.
			frame.State = FrameState.Disabled;
			Assert.False(view.Editable);
			frame.State = FrameState.Normal;
			Assert.True(view.Editable);
		}

		[Fact]
		public void A_selector_field_lists_the_items_and_done_selects_the_picked_row()
		{
			var frame = new SelectorFrame { Items = Colours(), DoneToolbarRequired = true };
			var field = new UITextField();
			field.BindFrame(frame);
			var picker = Assert.IsType<UIPickerView>(field.InputView);
			Assert.Equal(3, (int)picker.RowsInComponent(0));
			Assert.Equal(new[] { "Red", "Green", "Blue" }, Enumerable.Range(0, 3).Select(row => picker.Model.GetTitle(picker, row, 0)));

			// Selecting a row does not change SelectedItemIndex; only the done button commits the
			// picked row.
			picker.SimulateSelect(2);
			Assert.Equal(-1, frame.SelectedItemIndex);
			DoneButton(field.InputAccessoryView).SimulateTap();
			Assert.Equal(2, frame.SelectedItemIndex);
			Assert.Equal("Blue", field.Text);

			// A selector field refuses typed text, so the shown item name stays.
			Assert.False(field.SimulateTyping(new NSRange(0, 4), "x"));
			Assert.Equal("Blue", field.Text);
		}

		[Fact]
		public void A_selector_without_a_selection_shows_nothing_and_current_value_is_selected_keeps_each_row_read()
		{
			var frame = new PromptingSelector { Items = Colours(), CurrentValueIsSelected = true };
			var field = new UITextField();
			field.BindFrame(frame);
			// Although this frame's DisplayText gives a prompt while SelectedItemIndex is -1, the
			// field shows nothing.
			Assert.Equal("", field.Text);

			var picker = (UIPickerView)field.InputView;
			picker.SimulateSelect(1);
			// Right after the pick the index is still -1. It reads 1 only once the picker's
			// selected row has been read, so the order of these assertions matters.
			Assert.Equal(-1, frame.SelectedItemIndex);
			Assert.Equal(1, (int)picker.SelectedRowInComponent(0));
			Assert.Equal(1, frame.SelectedItemIndex);
			Assert.Equal("Green", field.Text);
		}

		[Fact]
		public void A_date_picker_shows_the_frame_date_limits_and_settings()
		{
			var frame = new DateTimeFrame { SelectedDate = May6, MinDate = May6.AddDays(-7), MinuteInterval = 15, Mode = DateInputMode.Time, Style = DateInputStyle.Inline };
			var picker = new UIDatePicker();
			picker.BindFrame(frame);
			Assert.Equal((NSDate)May6, picker.Date);
			Assert.Equal((NSDate)May6.AddDays(-7), picker.MinimumDate);
			// A frame with no MaxDate gives DistantFuture, and a null MinDate later gives
			// DistantPast. A frame without a zone leaves the default time zone.
			Assert.Same(NSDate.DistantFuture, picker.MaximumDate);
			Assert.Equal(15, (int)picker.MinuteInterval);
			Assert.Same(NSTimeZone.DefaultTimeZone, picker.TimeZone);
			Assert.Equal(UIDatePickerMode.Time, picker.Mode);
			Assert.Equal(UIDatePickerStyle.Inline, picker.PreferredDatePickerStyle);

			frame.SelectedDate = May6.AddDays(1);
			frame.MinDate = null;
			frame.MaxDate = May6.AddDays(7);
			frame.TimeZone = TimeZoneInfo.FindSystemTimeZoneById("Europe/Berlin");
			frame.Mode = DateInputMode.DateAndTime;
			frame.Style = DateInputStyle.Spinner;
			Assert.Equal((NSDate)May6.AddDays(1), picker.Date);
			Assert.Same(NSDate.DistantPast, picker.MinimumDate);
			Assert.Equal((NSDate)May6.AddDays(7), picker.MaximumDate);
			Assert.Equal("Europe/Berlin", picker.TimeZone.Name);
			Assert.Equal(UIDatePickerMode.DateAndTime, picker.Mode);
			// The Spinner style maps to UIKit's Wheels style.
			Assert.Equal(UIDatePickerStyle.Wheels, picker.PreferredDatePickerStyle);
		}

		[Fact]
		public void A_picked_date_is_written_back_in_local_time_only_for_a_local_or_unset_zone_frame_and_the_picker_stays()
		{
			var frame = new DateTimeFrame { SelectedDate = May6, TimeZone = TimeZoneInfo.Local };
			var picker = new UIDatePicker();
			picker.BindFrame(frame);

			var picked = (NSDate)May6.AddHours(5);
			picker.SimulatePick(picked);
			// For a local zone the picked instant is stored converted to local time with Kind
			// Local. The picker keeps the very NSDate it was given.
			Assert.Equal(May6.AddHours(5).ToLocalTime(), frame.SelectedDate);
			Assert.Equal(DateTimeKind.Local, frame.SelectedDate.Value.Kind);
			Assert.Same(picked, picker.Date);

			frame.TimeZone = TimeZoneInfo.FindSystemTimeZoneById("Europe/Berlin");
			picker.SimulatePick(picked = (NSDate)May6.AddHours(9));
			// For any other zone the UTC value is stored unchanged.
			Assert.Equal(May6.AddHours(9), frame.SelectedDate);
			Assert.Equal(DateTimeKind.Utc, frame.SelectedDate.Value.Kind);
			Assert.Same(picked, picker.Date);

			// A frame with no zone is local too: east of UTC, a date field keeps the picked day.
			var zone = Environment.GetEnvironmentVariable("TZ");
			// The runtime reads TZ for the local zone, and clearing TimeZoneInfo's cache makes the
			// change take effect. The finally block restores both for other tests.
			Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
			TimeZoneInfo.ClearCachedData();
			try
			{
				var unset = new DateTimeFrame();
				var field = new UITextField();
				field.BindFrame(unset);
				// 03:00 local in a zone east of UTC falls on the previous day in UTC. Keeping
				// local time makes the short date show the picked day.
				var local = new DateTime(2024, 12, 1, 3, 0, 0, DateTimeKind.Local);
				((UIDatePicker)field.InputView).SimulatePick((NSDate)local);
				Assert.Equal(local, unset.SelectedDate);
				Assert.Equal(local.ToShortDateString(), field.Text);
			}
			finally
			{
				Environment.SetEnvironmentVariable("TZ", zone);
				TimeZoneInfo.ClearCachedData();
			}
		}

		[Fact]
		public void A_field_with_a_date_picker_input_sets_the_picker_from_the_frame_and_writes_picks_back()
		{
			var value = new ValueEditorFrame<DateTime> { Value = May6 };
			var field = DateField(out var picker);
			field.BindFrame(value);
			Assert.Equal((NSDate)May6, picker.Date);
			picker.SimulatePick((NSDate)May6.AddDays(1));
			// A picked date is written back in local time.
			Assert.Equal(May6.AddDays(1).ToLocalTime(), value.Value);

			var text = new TextEditorFrame { Text = May6.ToShortDateString() };
			DateField(out picker).BindFrame(text);
			// The text frame's short date is parsed as local midnight of that day for the picker.
			Assert.Equal((NSDate)new DateTime(2024, 5, 6, 0, 0, 0, DateTimeKind.Local), picker.Date);
			picker.SimulatePick((NSDate)May6.AddDays(30));
			Assert.Equal(May6.AddDays(30).ToLocalTime().ToShortDateString(), text.Text);

			// A DateTime of Unspecified kind is taken as local time.
			DateField(out picker).BindFrame(new ValueEditorFrame<DateTime> { Value = new DateTime(2024, 5, 7) });
			Assert.Equal((NSDate)new DateTime(2024, 5, 7, 0, 0, 0, DateTimeKind.Local), picker.Date);

			// A frame with no value leaves the picker at the current time, checked within a
			// minute.
			DateField(out picker).BindFrame(new ValueEditorFrame<DateTime>());
			Assert.InRange(((DateTime)picker.Date - DateTime.UtcNow).Duration(), TimeSpan.Zero, TimeSpan.FromMinutes(1));
		}

		[Fact]
		public void A_tap_near_the_date_picker_middle_commits_and_ends_editing_and_other_input_views_are_left_alone()
		{
			// A non-date input view gets no tap recognizer.
			var other = new UIPickerView();
			new UITextField { InputView = other }.BindFrame(new ValueEditorFrame<DateTime>());
			Assert.Null(other.GestureRecognizers);

			var frame = new ValueEditorFrame<DateTime>();
			var field = DateField(out var picker);
			field.BindFrame(frame);
			field.BecomeFirstResponder();
			var tap = picker.GestureRecognizers.Single();

			// The picker is 216 high, so its middle is at y 108. A tap 30 above it changes
			// nothing, while a tap 20 below commits the picker date in local time and ends
			// editing.
			tap.SimulateRecognition(new CGPoint(160, 108 - 30));
			Assert.Equal(default, frame.Value);
			Assert.True(field.IsFirstResponder);

			tap.SimulateRecognition(new CGPoint(160, 108 + 20));
			Assert.Equal(((DateTime)picker.Date).ToLocalTime(), frame.Value);
			Assert.False(field.IsFirstResponder);
			Assert.False(frame.Active);
			Assert.Equal(frame.Value.ToString(), field.Text);
		}

		[Fact]
		public void A_date_field_gets_a_picker_bound_to_its_frame_and_shows_the_short_date()
		{
			var frame = new DateTimeFrame { SelectedDate = May6 };
			var field = new UITextField();
			field.BindFrame(frame);
			// Binding creates a date picker as the field's input view and binds it to the same
			// frame.
			var picker = Assert.IsType<UIDatePicker>(field.InputView);
			Assert.Same(frame, picker.GetBindedFrame());
			Assert.Equal((NSDate)May6, picker.Date);
			Assert.Equal(May6.ToShortDateString(), field.Text);

			picker.SimulatePick((NSDate)May6.AddDays(40));
			Assert.Equal(May6.AddDays(40).ToShortDateString(), field.Text);
			// A null date shows an empty field.
			frame.SelectedDate = null;
			Assert.Equal("", field.Text);

			// Unbinding the field removes the created picker and unbinds it as well.
			FrameBinder.Unbind(field);
			Assert.Null(field.InputView);
			Assert.Null(picker.GetBindedFrame());
		}
	}
}

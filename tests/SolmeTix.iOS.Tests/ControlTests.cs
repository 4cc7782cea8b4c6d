/*
 * Tests that bind UIKit controls to SolmeTix frames through BindFrame and check that state flows
 * both ways: frame changes show on the control, and simulated user input (toggles, taps, pulls,
 * segment picks) is written back to the frame or executes its command. Each test builds a control
 * and a frame, binds them, then changes one side and asserts on the other. The simulation helpers
 * come from the UIKit and WebKit stubs, so no device is needed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CoreGraphics;
using SolmeTix.Helpers;
using SolmeTix.Presentation;
using SolmeTix.Presentation.Frames;
using SolmeTix.Presentation.Frames.Extentions;
using UIKit;

namespace SolmeTix.iOS.Tests
{
	public class ControlTests
	{
		/// <summary>
		/// xUnit makes a new instance for every test, so App.Start runs before each one.
		/// </summary>
		public ControlTests() => App.Start();

		[Fact]
		public void A_view_is_hidden_by_its_frame_state_unless_the_frame_controls_visibility_itself()
		{
			var label = new UILabel();
			// A frame that is Hidden hides the label, while Disabled is expected to leave it
			// visible.
			var frame = new TextFrame { State = FrameState.Hidden };
			label.BindFrame(frame);
			Assert.True(label.Hidden);
			frame.State = FrameState.Disabled;
			Assert.False(label.Hidden);

			var faded = new UILabel();
			var manual = new TextFrame();
			// With this extension the frame no longer sets Hidden; the callback fades the view
			// instead, so Hidden gives Alpha 0 with Hidden still false.
			manual.ExtendBy(new ManualControlledVisibilityExtention { ApplyVisualState = (view, visible) => view.Alpha = visible ? 1 : 0 });
			faded.BindFrame(manual);
			manual.State = FrameState.Hidden;
			Assert.Equal(0, faded.Alpha);
			Assert.False(faded.Hidden);
			manual.State = FrameState.Enabled;
			Assert.Equal(1, faded.Alpha);
		}

		[Fact]
		public void A_control_is_enabled_by_its_frame_state_and_selected_by_its_frame()
		{
			var button = new UIButton();
			var frame = new CommandFrame { State = FrameState.Disabled };
			button.BindFrame(frame);
			Assert.False(button.Enabled);

			frame.State = FrameState.Enabled;
			frame.Selected = true;
			Assert.True(button.Enabled);
			Assert.True(button.Selected);
		}

		[Fact]
		public void A_switch_and_its_check_box_frame_follow_each_other()
		{
			var toggle = new UISwitch { On = true };
			var frame = new CheckBoxFrame();
			toggle.BindFrame(frame);
			// The switch starts on, yet after binding it is off, so the frame's unset Checked is
			// expected to override the control's own value.
			Assert.False(toggle.On);

			toggle.SimulateToggle();
			Assert.True(frame.Checked);
			frame.Checked = false;
			Assert.False(toggle.On);
			frame.Checked = true;
			Assert.True(toggle.On);
			// A null Checked is expected to show as off.
			frame.Checked = null;
			Assert.False(toggle.On);
		}

		[Fact]
		public void A_touch_down_on_a_check_box_button_flips_it_and_writes_checked()
		{
			var button = new UIButton();
			var frame = new CheckBoxFrame();
			button.BindFrame(frame);

			// Each TouchDown flips Selected and writes it to Checked; setting Checked afterwards
			// flows back to Selected.
			button.SendActionForControlEvents(UIControlEvent.TouchDown);
			Assert.True(button.Selected);
			Assert.True(frame.Checked);
			button.SendActionForControlEvents(UIControlEvent.TouchDown);
			Assert.False(button.Selected);
			Assert.False(frame.Checked);

			frame.Checked = true;
			Assert.True(button.Selected);
		}

		[Fact]
		public void Only_a_touch_up_inside_executes_a_control_command()
		{
			var control = new UIControl();
			var frame = new CommandFrame();
			var executed = 0;
			frame.Executed += () => executed++;
			control.BindFrame(frame);

			// Combined TouchDown and ValueChanged flags must not run the command; only
			// TouchUpInside does.
			control.SendActionForControlEvents(UIControlEvent.TouchDown | UIControlEvent.ValueChanged);
			Assert.Equal(0, executed);
			control.SendActionForControlEvents(UIControlEvent.TouchUpInside);
			Assert.Equal(1, executed);
		}

		[Fact]
		public void A_bar_button_executes_its_command_and_shows_its_state()
		{
			var item = new UIBarButtonItem();
			var frame = new CommandFrame { State = FrameState.Hidden };
			var executed = 0;
			frame.Executed += () => executed++;
			item.BindFrame(frame);
			// A hidden bar button is expected to get the Clear tint and be disabled; at Disabled
			// the tint goes back to null but the button stays disabled.
			Assert.Same(UIColor.Clear, item.TintColor);
			Assert.False(item.Enabled);

			frame.State = FrameState.Disabled;
			Assert.Null(item.TintColor);
			Assert.False(item.Enabled);

			frame.State = FrameState.Enabled;
			item.SimulateTap();
			Assert.Equal(1, executed);
		}

		[Fact]
		public void A_tap_on_an_image_executes_its_command_until_unbound()
		{
			var image = new UIImageView();
			var frame = new CommandFrame();
			var executed = 0;
			frame.Executed += () => executed++;
			image.BindFrame(frame);

			// Binding is expected to add exactly one recognizer, and Unbind to remove it, which
			// the stub reports as null rather than an empty array.
			Assert.Single(image.GestureRecognizers).SimulateRecognition();
			Assert.Equal(1, executed);

			FrameBinder.Unbind(image);
			Assert.Null(image.GestureRecognizers);
		}

		[Fact]
		public void A_segmented_control_and_its_radio_group_follow_each_other()
		{
			var segments = new UISegmentedControl();
			var frame = new RadioGroupFrame("Day", "Week", "Month") { SelectedItemIndex = 1 };
			segments.BindFrame(frame);
			Assert.Equal(new[] { "Day", "Week", "Month" }, new[] { segments.TitleAt(0), segments.TitleAt(1), segments.TitleAt(2) });
			Assert.Equal(1, segments.SelectedSegment);

			segments.SimulateSelect(2);
			Assert.Equal(2, frame.SelectedItemIndex);
			frame.SelectedItemIndex = 0;
			Assert.Equal(0, segments.SelectedSegment);

			// An index out of range such as -5 is expected to become -1 on the frame and to clear
			// the segment selection.
			frame.SelectedItemIndex = -5;
			Assert.Equal(-1, frame.SelectedItemIndex);
			Assert.Equal(-1, segments.SelectedSegment);
		}

		[Fact]
		public void A_progress_view_shows_the_value_as_a_fraction_of_its_range()
		{
			var progress = new UIProgressView();
			var frame = new ProgressBarFrame { MinValue = 20, MaxValue = 70, Value = 30 };
			progress.BindFrame(frame);
			// Progress is (Value - MinValue) / (MaxValue - MinValue): (30-20)/(70-20) = 0.2, then
			// (45-20)/50 = 0.5, then (45-20)/(120-20) = 0.25, then (45-40)/(120-40) = 0.0625.
			Assert.Equal(0.2f, progress.Progress);

			frame.Value = 45;
			Assert.Equal(0.5f, progress.Progress);
			frame.MaxValue = 120;
			Assert.Equal(0.25f, progress.Progress);
			frame.MinValue = 40;
			Assert.Equal(0.0625f, progress.Progress);
		}

		[Fact]
		public void A_progress_spinner_animates_only_while_its_frame_is_visible_at_normal_state()
		{
			var spinner = new UIActivityIndicatorView();
			var frame = new ProgressBarFrame();
			spinner.BindFrame(frame);
			// A fresh frame already animates the spinner; Enabled stops it and Normal starts it
			// again.
			Assert.True(spinner.IsAnimating);

			frame.State = FrameState.Enabled;
			Assert.False(spinner.IsAnimating);
			frame.State = FrameState.Normal;
			Assert.True(spinner.IsAnimating);
		}

		[Fact]
		public void An_indicator_spinner_animates_while_its_frame_exists()
		{
			var spinner = new UIActivityIndicatorView();
			var frame = new IndicatorFrame { Exists = true };
			spinner.BindFrame(frame);
			Assert.True(spinner.IsAnimating);

			frame.Exists = false;
			Assert.False(spinner.IsAnimating);
		}

		[Fact]
		public void A_pull_refreshes_the_frame_and_refreshing_ends_on_success_and_on_failure()
		{
			var gate = new TaskCompletionSource();
			var refreshes = 0;
			var frame = new RefreshableFrame(() => { refreshes++; return gate.Task; });
			var results = new List<RefreshResultEnum>();
			frame.OnRefreshed += results.Add;
			var control = new ExtendedRefreshControll();
			control.BindFrame(frame);

			control.SimulatePull();
			// The refresh task waits on the gate, so after the callback has run and the main loop
			// is flushed the control must still be refreshing; completing the gate then ends it.
			App.WaitUntil(() => refreshes == 1);
			App.Flush();
			Assert.True(control.Refreshing);
			gate.SetResult();
			App.WaitUntil(() => !control.Refreshing);

			gate = new TaskCompletionSource();
			control.SimulatePull();
			// A refresh that fails also ends refreshing, and the frame reports Success then
			// Failure in that order.
			gate.SetException(new InvalidOperationException("offline"));
			App.WaitUntil(() => !control.Refreshing);
			Assert.Equal(new[] { RefreshResultEnum.Success, RefreshResultEnum.Failure }, results);

			var endings = 0;
			control.OnCallRefreshEnding += () => endings++;
			// CallRefreshEnding is expected to raise OnCallRefreshEnding exactly once.
			control.CallRefreshEnding();
			Assert.Equal(1, endings);
		}

		[Fact]
		public void Page_indicators_fill_their_superview_in_its_colour_and_spin_while_shown()
		{
			var root = new UIView { BackgroundColor = UIColor.Black };
			var page = new UIView(new CGRect(0, 0, 320, 480)) { BackgroundColor = UIColor.Clear };
			root.AddSubview(page);

			var activity = new CommonPageActivityIndicator();
			page.AddSubview(activity);
			// The page's own background is Clear, so the indicator is expected to take Black from
			// the next ancestor up and to fill the page's bounds.
			Assert.Equal(page.Bounds, activity.Frame);
			Assert.Same(UIColor.Black, activity.BackgroundColor);

			var loading = new CommonDataLoadingIndicator();
			new UIView { BackgroundColor = UIColor.Clear }.AddSubview(loading);
			// With no non-clear ancestor the loading indicator is expected to fall back to White.
			Assert.Same(UIColor.White, loading.BackgroundColor);

			var process = new CommonPageProcessIndicator();
			page.AddSubview(process);
			Assert.Equal(page.Bounds, process.Frame);
			// The process indicator is expected to cover the page with black at half alpha and to
			// show a white spinner.
			Assert.Equal((0f, 0.5f), ((float)process.BackgroundColor.Red, (float)process.BackgroundColor.Alpha));
			Assert.Same(UIColor.White, process.ActivityIndicator.Color);

			// Showing and hiding the indicator is expected to start and stop its spinner.
			activity.Hidden = false;
			Assert.True(activity.ActivityIndicator.IsAnimating);
			activity.Hidden = true;
			Assert.False(activity.ActivityIndicator.IsAnimating);
		}

		[Fact]
		public void The_error_panel_shows_the_frame_message_wrapped_inside_its_superview()
		{
			var page = new UIView(new CGRect(0, 0, 320, 480)) { BackgroundColor = UIColor.White };
			var panel = new CommonDataLoadingErrorPanel();
			page.AddSubview(panel);
			var frame = new ErrorPanelFrame();
			frame.ErrorMessage.Text = "No connection";
			panel.BindFrame(frame);
			Assert.Equal("No connection", panel.ErrorMessage.Text);
			// 280 is 40 less than the page's 320 width, the wrap width the message label is
			// expected to get.
			Assert.Equal(280, panel.ErrorMessage.PreferredMaxLayoutWidth);

			frame.ErrorMessage.Text = "Try again later";
			Assert.Equal("Try again later", panel.ErrorMessage.Text);
		}
	}
}

// Stand-in for the iOS SDK (UIKit): controls (button, switch, segmented control, refresh control, date picker).
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace UIKit
{
	[Flags]
	public enum UIControlEvent : ulong
	{
		TouchDown = 1 << 0,
		TouchUpInside = 1 << 6,
		TouchUpOutside = 1 << 7,
		TouchCancel = 1 << 8,
		ValueChanged = 1 << 12,
		PrimaryActionTriggered = 1 << 13,
		EditingDidBegin = 1 << 16,
		EditingChanged = 1 << 17,
		EditingDidEnd = 1 << 18,
		EditingDidEndOnExit = 1 << 19,
		AllTouchEvents = 0xFFF,
		AllEditingEvents = 0xF0000,
		AllEvents = 0xFFFFFFFF,
	}

	[Flags]
	public enum UIControlState : ulong
	{
		Normal = 0,
		Highlighted = 1 << 0,
		Disabled = 1 << 1,
		Selected = 1 << 2,
		Focused = 1 << 3,
	}

	public class UIControl : UIView
	{
		public UIControl()
		{
		}

		public UIControl(CGRect frame) : base(frame)
		{
		}

		public UIControl(NativeHandle handle) : base(handle)
		{
		}

		public virtual bool Enabled { get; set; } = true;

		public virtual bool Selected { get; set; }

		public UIControlState State =>
			(Enabled ? UIControlState.Normal : UIControlState.Disabled) | (Selected ? UIControlState.Selected : UIControlState.Normal);

		public event EventHandler TouchDown;
		public event EventHandler TouchUpInside;
		public event EventHandler ValueChanged;
		public event EventHandler EditingDidBegin;
		public event EventHandler EditingChanged;
		public event EventHandler EditingDidEnd;

		/// <summary>Raises the events of the given kinds, in UIKit's bit order; state is not changed.</summary>
		public void SendActionForControlEvents(UIControlEvent events)
		{
			if (events.HasFlag(UIControlEvent.TouchDown))
				TouchDown?.Invoke(this, EventArgs.Empty);
			if (events.HasFlag(UIControlEvent.TouchUpInside))
				TouchUpInside?.Invoke(this, EventArgs.Empty);
			if (events.HasFlag(UIControlEvent.ValueChanged))
				ValueChanged?.Invoke(this, EventArgs.Empty);
			if (events.HasFlag(UIControlEvent.EditingDidBegin))
				EditingDidBegin?.Invoke(this, EventArgs.Empty);
			if (events.HasFlag(UIControlEvent.EditingChanged))
				EditingChanged?.Invoke(this, EventArgs.Empty);
			if (events.HasFlag(UIControlEvent.EditingDidEnd))
				EditingDidEnd?.Invoke(this, EventArgs.Empty);
		}
	}

	public class UIButton : UIControl
	{
		readonly Dictionary<UIControlState, string> _titles = new Dictionary<UIControlState, string>();

		public UIButton()
		{
		}

		public UIButton(CGRect frame) : base(frame)
		{
		}

		public void SetTitle(string title, UIControlState forState) => _titles[forState] = title;

		/// <summary>The title for the state, falling back to the Normal title as UIKit does.</summary>
		public string Title(UIControlState state) =>
			_titles.TryGetValue(state, out var title) ? title : _titles.GetValueOrDefault(UIControlState.Normal);

		public string CurrentTitle => Title(State);
	}

	public class UISwitch : UIControl
	{
		public UISwitch()
		{
		}

		public UISwitch(CGRect frame) : base(frame)
		{
		}

		public bool On { get; set; }

		public void SetState(bool newState, bool animated) => On = newState;

		/// <summary>Stand-in only: the user flips the switch; On changes, then ValueChanged is raised.</summary>
		public void SimulateToggle()
		{
			if (!Enabled)
				return;
			On = !On;
			SendActionForControlEvents(UIControlEvent.ValueChanged);
		}
	}

	public class UISegmentedControl : UIControl
	{
		readonly List<string> _titles = new List<string>();

		public UISegmentedControl()
		{
		}

		public UISegmentedControl(CGRect frame) : base(frame)
		{
		}

		/// <summary>-1 when no segment is selected.</summary>
		public nint SelectedSegment { get; set; } = -1;

		public nint NumberOfSegments => _titles.Count;

		public void InsertSegment(string title, nint pos, bool animated) =>
			_titles.Insert((int)Math.Clamp(pos, 0, _titles.Count), title);

		public void RemoveAllSegments()
		{
			_titles.Clear();
			SelectedSegment = -1;
		}

		public string TitleAt(nint segment) => _titles[(int)segment];

		/// <summary>Stand-in only: the user taps a segment; ValueChanged is raised only if the selection changes.</summary>
		public void SimulateSelect(nint segment)
		{
			if (!Enabled || segment == SelectedSegment)
				return;
			SelectedSegment = segment;
			SendActionForControlEvents(UIControlEvent.ValueChanged);
		}
	}

	public class UIRefreshControl : UIControl
	{
		public UIRefreshControl()
		{
		}

		public UIRefreshControl(NSCoder coder)
		{
		}

		protected UIRefreshControl(NSObjectFlag t)
		{
		}

		protected internal UIRefreshControl(NativeHandle handle) : base(handle)
		{
		}

		public bool Refreshing { get; private set; }

		public void BeginRefreshing() => Refreshing = true;

		public void EndRefreshing() => Refreshing = false;

		/// <summary>
		/// Stand-in only: the user pulls the list down. Unless disabled or already refreshing, the
		/// control starts refreshing and raises ValueChanged.
		/// </summary>
		public void SimulatePull()
		{
			if (!Enabled || Refreshing)
				return;
			Refreshing = true;
			SendActionForControlEvents(UIControlEvent.ValueChanged);
		}
	}

	public enum UIDatePickerMode : long
	{
		Time,
		Date,
		DateAndTime,
		CountDownTimer,
	}

	public enum UIDatePickerStyle : long
	{
		Automatic,
		Wheels,
		Compact,
		Inline,
	}

	public class UIDatePicker : UIControl
	{
		public UIDatePicker()
		{
		}

		public UIDatePicker(CGRect frame) : base(frame)
		{
		}

		public NSDate Date { get; set; } = NSDate.Now;

		public NSDate MinimumDate { get; set; }

		public NSDate MaximumDate { get; set; }

		public nint MinuteInterval { get; set; } = 1;

		public NSTimeZone TimeZone { get; set; }

		public UIDatePickerMode Mode { get; set; } = UIDatePickerMode.DateAndTime;

		public UIDatePickerStyle PreferredDatePickerStyle { get; set; }

		public void SetDate(NSDate date, bool animated) => Date = date;

		/// <summary>
		/// Stand-in only: the user picks a date. It is kept within MinimumDate..MaximumDate as the
		/// wheels allow, stored in Date, then ValueChanged is raised.
		/// </summary>
		public void SimulatePick(NSDate date)
		{
			if (!Enabled)
				return;
			if (MinimumDate != null && date.SecondsSinceReferenceDate < MinimumDate.SecondsSinceReferenceDate)
				date = MinimumDate;
			if (MaximumDate != null && date.SecondsSinceReferenceDate > MaximumDate.SecondsSinceReferenceDate)
				date = MaximumDate;
			Date = date;
			SendActionForControlEvents(UIControlEvent.ValueChanged);
		}
	}
}

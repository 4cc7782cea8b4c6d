// Stand-in for the iOS SDK (UIKit): the toolbar and its bar button items.
using System;
using CoreGraphics;
using Foundation;

namespace UIKit
{
	public enum UIBarStyle : long
	{
		Default,
		Black,
	}

	public enum UIBarButtonItemStyle : long
	{
		Plain = 0,
		Done = 2,
	}

	public enum UIBarButtonSystemItem : long
	{
		Done = 0,
		Cancel = 1,
		FlexibleSpace = 5,
		FixedSpace = 6,
	}

	public class UIBarItem : NSObject
	{
		public bool Enabled { get; set; } = true;

		public string Title { get; set; }
	}

	public class UIBarButtonItem : UIBarItem
	{
		public UIBarButtonItem()
		{
		}

		public UIBarButtonItem(UIBarButtonSystemItem systemItem)
		{
			SystemItem = systemItem;
		}

		/// <summary>The handler is subscribed to Clicked, as in .NET for iOS.</summary>
		public UIBarButtonItem(string title, UIBarButtonItemStyle style, EventHandler handler)
		{
			Title = title;
			Style = style;
			Clicked += handler;
		}

		/// <summary>Stand-in only: the system item it was made with (UIKit keeps it private).</summary>
		public UIBarButtonSystemItem? SystemItem { get; }

		public UIBarButtonItemStyle Style { get; set; }

		public UIColor TintColor { get; set; }

		public event EventHandler Clicked;

		/// <summary>Stand-in only: the user taps the item; unless it is disabled, Clicked is raised (the ctor's handler first).</summary>
		public void SimulateTap()
		{
			if (Enabled)
				Clicked?.Invoke(this, EventArgs.Empty);
		}
	}

	public class UIToolbar : UIView
	{
		public UIToolbar()
		{
		}

		public UIToolbar(CGRect frame) : base(frame)
		{
		}

		public UIBarButtonItem[] Items { get; set; }

		public void SetItems(UIBarButtonItem[] items, bool animated) => Items = items;

		public UIBarStyle BarStyle { get; set; }

		public bool Translucent { get; set; } = true;

		/// <summary>Gives the bar UIKit's standard height of 44 points.</summary>
		public override void SizeToFit() => Frame = new CGRect(Frame.X, Frame.Y, Frame.Width, 44);
	}
}

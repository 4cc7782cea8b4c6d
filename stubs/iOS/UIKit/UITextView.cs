// Stand-in for the iOS SDK (UIKit): the multi-line text view and the search bar.
using System;
using CoreGraphics;
using Foundation;

namespace UIKit
{
	public delegate bool UITextViewChange(UITextView textView, NSRange range, string text);

	public delegate bool UITextViewCondition(UITextView textView);

	/// <summary>A UIView here (UIScrollView in UIKit): the code uses no scrolling member of it.</summary>
	public class UITextView : UIView
	{
		string _text = string.Empty;
		NSAttributedString _attributedText;
		UIFont _font = UIFont.SystemFontOfSize(12);

		public UITextView()
		{
		}

		public UITextView(CGRect frame) : base(frame)
		{
		}

		/// <summary>Never null; after AttributedText is set, that string's characters. Setting it raises no event.</summary>
		public string Text
		{
			get => _attributedText != null ? _attributedText.Value : _text;
			set
			{
				_text = value ?? string.Empty;
				_attributedText = null;
			}
		}

		public NSAttributedString AttributedText
		{
			get => _attributedText;
			set => _attributedText = value;
		}

		/// <summary>The system font of 12 points unless set; null restores it.</summary>
		public UIFont Font
		{
			get => _font;
			set => _font = value ?? UIFont.SystemFontOfSize(12);
		}

		public bool Editable { get; set; } = true;

		public bool SecureTextEntry { get; set; }

		public UIKeyboardType KeyboardType { get; set; }

		public UIReturnKeyType ReturnKeyType { get; set; }

		public UIView InputView { get; set; }

		public UIView InputAccessoryView { get; set; }

		public UITextViewChange ShouldChangeText { get; set; }

		/// <summary>Asked by BecomeFirstResponder; false keeps the view from editing.</summary>
		public UITextViewCondition ShouldBeginEditing { get; set; }

		/// <summary>Asked by ResignFirstResponder/EndEditing; false keeps the view editing.</summary>
		public UITextViewCondition ShouldEndEditing { get; set; }

		public event EventHandler Started;
		public event EventHandler Ended;
		public event EventHandler Changed;

		public override bool CanBecomeFirstResponder => Editable;

		internal override bool ShouldBeginFirstResponder() => ShouldBeginEditing?.Invoke(this) ?? true;

		internal override bool ShouldEndFirstResponder() => ShouldEndEditing?.Invoke(this) ?? true;

		internal override void DidBecomeFirstResponder() => Started?.Invoke(this, EventArgs.Empty);

		internal override void DidResignFirstResponder() => Ended?.Invoke(this, EventArgs.Empty);

		/// <summary>
		/// Stand-in only: the user types, pastes or deletes ("\n" is the return key). If the view is
		/// editable and ShouldChangeText allows it, replacement replaces range (UTF-16 offsets) and
		/// Changed is raised. Returns whether the change was made.
		/// </summary>
		public bool SimulateTyping(NSRange range, string replacement)
		{
			if (!Editable)
				return false;
			if (ShouldChangeText != null && !ShouldChangeText(this, range, replacement))
				return false;
			Text = Text.Remove((int)range.Location, (int)range.Length).Insert((int)range.Location, replacement);
			Changed?.Invoke(this, EventArgs.Empty);
			return true;
		}
	}

	public class UISearchBarTextChangedEventArgs : EventArgs
	{
		public UISearchBarTextChangedEventArgs(string searchText)
		{
			SearchText = searchText;
		}

		public string SearchText { get; }
	}

	/// <summary>
	/// Holds its text in an inner UITextField subview, as UIKit does: focus, typing and the text
	/// properties go to that field, and the bar reports them through its own events.
	/// </summary>
	public class UISearchBar : UIView
	{
		readonly UITextField _field = new UITextField();

		public UISearchBar() : this(CGRect.Empty)
		{
		}

		public UISearchBar(CGRect frame) : base(frame)
		{
			AddSubview(_field);
			_field.EditingDidBegin += (sender, e) => OnEditingStarted?.Invoke(this, EventArgs.Empty);
			_field.EditingDidEnd += (sender, e) => OnEditingStopped?.Invoke(this, EventArgs.Empty);
			_field.EditingChanged += (sender, e) => TextChanged?.Invoke(this, new UISearchBarTextChangedEventArgs(Text));
		}

		public string Text
		{
			get => _field.Text;
			set => _field.Text = value;
		}

		public string Placeholder
		{
			get => _field.Placeholder;
			set => _field.Placeholder = value;
		}

		public UIKeyboardType KeyboardType
		{
			get => _field.KeyboardType;
			set => _field.KeyboardType = value;
		}

		public UIReturnKeyType ReturnKeyType
		{
			get => _field.ReturnKeyType;
			set => _field.ReturnKeyType = value;
		}

		public bool SecureTextEntry
		{
			get => _field.SecureTextEntry;
			set => _field.SecureTextEntry = value;
		}

		public event EventHandler<UISearchBarTextChangedEventArgs> TextChanged;
		public event EventHandler SearchButtonClicked;
		public event EventHandler CancelButtonClicked;
		public event EventHandler OnEditingStarted;
		public event EventHandler OnEditingStopped;

		public override bool CanBecomeFirstResponder => true;

		public override bool IsFirstResponder => _field.IsFirstResponder;

		public override bool BecomeFirstResponder() => _field.BecomeFirstResponder();

		public override bool ResignFirstResponder() => _field.ResignFirstResponder();

		/// <summary>Stand-in only: the user types into the bar (see UITextField.SimulateTyping); TextChanged follows.</summary>
		public bool SimulateTyping(NSRange range, string replacement) => _field.SimulateTyping(range, replacement);

		/// <summary>Stand-in only: the user taps the keyboard's search button.</summary>
		public void SimulateSearchButtonClick() => SearchButtonClicked?.Invoke(this, EventArgs.Empty);

		/// <summary>Stand-in only: the user taps the cancel button.</summary>
		public void SimulateCancelButtonClick() => CancelButtonClicked?.Invoke(this, EventArgs.Empty);
	}
}

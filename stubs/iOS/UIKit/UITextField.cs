// Stand-in for the iOS SDK (UIKit): the text field, its delegates, caret positions and keyboard enums.
using System;
using System.Linq;
using System.Reflection;
using CoreGraphics;
using Foundation;

namespace UIKit
{
	public delegate bool UITextFieldChange(UITextField textField, NSRange range, string replacementString);

	public delegate bool UITextFieldCondition(UITextField textField);

	/// <summary>Declares no members, as in UIKit; methods are found by their [Export] selector.</summary>
	public interface IUITextFieldDelegate
	{
	}

	public enum UIKeyboardType : long
	{
		Default = 0,
		NumberPad = 4,
		PhonePad = 5,
		EmailAddress = 7,
		DecimalPad = 8,
	}

	/// <summary>Member names show in the Done button caption, so they are UIKit's.</summary>
	public enum UIReturnKeyType : long
	{
		Default = 0,
		Go = 1,
		Next = 4,
		Search = 6,
		Send = 7,
		Done = 9,
		Continue = 11,
	}

	/// <summary>A caret position: a UTF-16 offset into the text.</summary>
	public class UITextPosition : NSObject
	{
		internal UITextPosition(int offset)
		{
			Offset = offset;
		}

		internal int Offset { get; }
	}

	public class UITextRange : NSObject
	{
		internal UITextRange(int start, int end)
		{
			Start = new UITextPosition(start);
			End = new UITextPosition(end);
		}

		public UITextPosition Start { get; }

		public UITextPosition End { get; }

		public bool IsEmpty => Start.Offset == End.Offset;
	}

	public class UITextField : UIControl
	{
		const string ShouldChangeSelector = "textField:shouldChangeCharactersInRange:replacementString:";

		string _text = string.Empty;
		UITextRange _selection = new UITextRange(0, 0);

		public UITextField()
		{
		}

		public UITextField(CGRect frame) : base(frame)
		{
		}

		/// <summary>Never null (null is stored as ""). Setting it moves the caret to the end and ends any composition; no event is raised.</summary>
		public string Text
		{
			get => _text;
			set
			{
				_text = value ?? string.Empty;
				_selection = new UITextRange(_text.Length, _text.Length);
				MarkedTextRange = null;
			}
		}

		public string Placeholder { get; set; }

		public bool SecureTextEntry { get; set; }

		public UIKeyboardType KeyboardType { get; set; }

		public UIReturnKeyType ReturnKeyType { get; set; }

		public UIView InputView { get; set; }

		public UIView InputAccessoryView { get; set; }

		/// <summary>
		/// An [Export]ed textField:shouldChangeCharactersInRange:replacementString: method on it is
		/// asked during typing, after ShouldChangeCharacters. In UIKit assigning a Delegate replaces
		/// the delegate behind ShouldChangeCharacters/ShouldReturn; the stand-in keeps both, and a
		/// change goes through only if both allow it.
		/// </summary>
		public IUITextFieldDelegate Delegate { get; set; }

		public UITextFieldChange ShouldChangeCharacters { get; set; }

		public UITextFieldCondition ShouldReturn { get; set; }

		public override bool CanBecomeFirstResponder => Enabled;

		internal override void DidBecomeFirstResponder() => SendActionForControlEvents(UIControlEvent.EditingDidBegin);

		/// <summary>Resigning ends any composition, keeping its text, before EditingDidEnd is sent.</summary>
		internal override void DidResignFirstResponder()
		{
			MarkedTextRange = null;
			SendActionForControlEvents(UIControlEvent.EditingDidEnd);
		}

		public UITextPosition BeginningOfDocument => new UITextPosition(0);

		public UITextPosition EndOfDocument => new UITextPosition(_text.Length);

		public UITextRange SelectedTextRange
		{
			get => _selection;
			set => _selection = value == null ? null : new UITextRange(Clamp(value.Start.Offset), Clamp(value.End.Offset));
		}

		/// <summary>The text still being composed by an input method, or null.</summary>
		public UITextRange MarkedTextRange { get; private set; }

		/// <summary>Null when the result falls outside the text.</summary>
		public UITextPosition GetPosition(UITextPosition fromPosition, nint offset)
		{
			var result = fromPosition.Offset + offset;
			return result < 0 || result > _text.Length ? null : new UITextPosition((int)result);
		}

		public nint GetOffsetFromPosition(UITextPosition fromPosition, UITextPosition toPosition) =>
			toPosition.Offset - fromPosition.Offset;

		public UITextRange GetTextRange(UITextPosition fromPosition, UITextPosition toPosition) =>
			new UITextRange(Math.Min(fromPosition.Offset, toPosition.Offset), Math.Max(fromPosition.Offset, toPosition.Offset));

		int Clamp(int offset) => Math.Clamp(offset, 0, _text.Length);

		/// <summary>
		/// Stand-in only: the user types, pastes or deletes. replacement replaces range (UTF-16
		/// offsets) if ShouldChangeCharacters and the Delegate allow it; the caret then follows the
		/// insertion and EditingChanged is raised. With marked, the inserted text stays an input-method
		/// composition (MarkedTextRange) until the next typing or until the field resigns. Returns
		/// whether the change was made.
		/// </summary>
		public bool SimulateTyping(NSRange range, string replacement, bool marked = false)
		{
			if (!Enabled)
				return false;
			if (ShouldChangeCharacters != null && !ShouldChangeCharacters(this, range, replacement))
				return false;
			if (!DelegateAllows(range, replacement))
				return false;
			var start = (int)range.Location;
			_text = _text.Remove(start, (int)range.Length).Insert(start, replacement);
			var end = start + replacement.Length;
			_selection = new UITextRange(end, end);
			MarkedTextRange = marked ? new UITextRange(start, end) : null;
			SendActionForControlEvents(UIControlEvent.EditingChanged);
			return true;
		}

		/// <summary>Stand-in only: the user presses the return key; returns ShouldReturn's answer (true when unset).</summary>
		public bool SimulateReturn() => ShouldReturn?.Invoke(this) ?? true;

		bool DelegateAllows(NSRange range, string replacement)
		{
			var method = Delegate?.GetType()
				.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.FirstOrDefault(m => m.GetCustomAttribute<ExportAttribute>()?.Selector == ShouldChangeSelector);
			return method == null || (bool)method.Invoke(Delegate, new object[] { this, range, replacement });
		}
	}
}

/*
 * Two-way binds a text editor frame to a UITextField. Frame changes reach the field through
 * UpdateText and the keyboard, hint and Done-toolbar updates. Typing reaches Frame.Text through
 * OnViewTextChanged, which trims to MaxLength without splitting surrogate pairs and keeps the
 * selection where it was. The _updatingFrameText flag stops the two directions from feeding each
 * other during a write. Bind keeps the field's existing ShouldChangeCharacters delegate and chains
 * to it, and Unbind puts it back.
 */
using System;
using System.ComponentModel;
using SolmeTix.Helpers;
using Foundation;
using UIKit;

namespace SolmeTix
{
	class TextEditorFrameWithUITextFieldBinder : BindingController<UITextField, ITextEditorFrame>
	{
		UITextFieldChange _changeHandler;
		/// <summary>
		/// Set while OnViewTextChanged writes to the view and frame; OnViewTextChanged and
		/// UpdateText both return early while it is set.
		/// </summary>
		private bool _updatingFrameText;

		protected override void Bind()
		{
			Frame.PropertyChanged += OnFramePropertyChanged;
			UpdateText();
			if (Frame.DisplayHint != null)
				UpdateHint();
			_changeHandler = View.ShouldChangeCharacters;
			View.ShouldChangeCharacters = OnChangeCharacter;
			View.EditingChanged += OnViewTextChanged;
			View.EditingDidBegin += OnEditingDidBegin;
			View.EditingDidEnd += OnEditingDidEnd;
			View.ShouldReturn = OnViewShouldReturn;
			UpdateKeyboardType();
			UpdateKeyboardReturnKey();

			// Added here only when required; later property changes go through UpdateDoneToolbar,
			// which also removes it.
			if (Frame.DoneToolbarRequired)
			UpdateDoneToolbar();
		}

		bool OnViewShouldReturn(UITextField textField)
		{
			Frame.RequestEditorAction(Frame.ReturnKeyType);
			// After the action is requested, ClearText returns false and every other type returns
			// true.
			if (Frame.ReturnKeyType == EditorRequestType.ClearText)
				return false;
			return true;
		}

		void UpdateKeyboardReturnKey()
		{
			switch (Frame.ReturnKeyType)
			{
				case EditorRequestType.ClearText:
					View.ReturnKeyType = UIReturnKeyType.Default;
					break;
				case EditorRequestType.Done:
					View.ReturnKeyType = UIReturnKeyType.Done;
					break;
				case EditorRequestType.Search:
					View.ReturnKeyType = UIReturnKeyType.Search;
					break;
				case EditorRequestType.SignIn:
					View.ReturnKeyType = UIReturnKeyType.Continue;
					break;
				case EditorRequestType.Skip:
					View.ReturnKeyType = UIReturnKeyType.Send;
					break;
				case EditorRequestType.Next:
					View.ReturnKeyType = UIReturnKeyType.Next;
					break;
			}
		}

		private void UpdateKeyboardType()
		{
			View.SecureTextEntry = false;
			switch (Frame.InputType)
			{
				case InputType.Text:
					View.KeyboardType = UIKeyboardType.Default;
					break;
				case InputType.Email:
					View.KeyboardType = UIKeyboardType.EmailAddress;
					break;
				case InputType.Number:
					View.KeyboardType = UIKeyboardType.DecimalPad;
					break;
				case InputType.Phone:
					View.KeyboardType = UIKeyboardType.PhonePad;
					break;
				case InputType.Password:
					View.KeyboardType = UIKeyboardType.Default;
					View.SecureTextEntry = true;
					break;
			}
		}

		private void UpdateDoneToolbar()
		{
			// The Done button requests the frame's return-key action, reading ReturnKeyType when
			// tapped rather than when added.
			if (Frame.DoneToolbarRequired)
				DoneToolbarHelper.AddDoneToolbar(View, () => Frame.RequestEditorAction(Frame.ReturnKeyType), Frame.DoneToolbarButtonName);
			else
				DoneToolbarHelper.RemoveDoneToolbar(View);
		}

		protected override void Unbind()
		{
			Frame.PropertyChanged -= OnFramePropertyChanged;
			View.EditingDidBegin -= OnEditingDidBegin;
			View.EditingDidEnd -= OnEditingDidEnd;
			View.EditingChanged -= OnViewTextChanged;
			View.ShouldChangeCharacters = _changeHandler;
			_changeHandler = null;

			// Cleared only if the handler is still this binder's, so a handler installed later by
			// other code stays.
			if (View.ShouldReturn == OnViewShouldReturn)
				View.ShouldReturn = null;
			// The Done bar calls into the frame, so it goes with the binding.
			if (Frame.DoneToolbarRequired)
				DoneToolbarHelper.RemoveDoneToolbar(View);

			base.Unbind();
		}

		void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			if (args.PropertyName == nameof(TextEditorFrame.DisplayText))
				UpdateText();
			else if (args.PropertyName == nameof(TextEditorFrame.DisplayHint))
				UpdateHint();
			else if (args.PropertyName == nameof(TextEditorFrame.Active))
				UpdateText();
			else if (args.PropertyName == nameof(TextEditorFrame.InputType))
				UpdateKeyboardType();
			else if (args.PropertyName == nameof(TextEditorFrame.ReturnKeyType))
			{
				UpdateKeyboardReturnKey();
				UpdateDoneToolbar();
			}
			else if (args.PropertyName == nameof(TextEditorFrame.DoneToolbarRequired))
				UpdateDoneToolbar();
			else if (args.PropertyName == nameof(TextEditorFrame.DoneToolbarButtonName))
				UpdateDoneToolbar();
		}

		void OnViewTextChanged(object sender, EventArgs e)
		{
			// Skipped during this binder's own writes and while the field holds marked text, which
			// is input-method composition still in progress.
			if (_updatingFrameText || View.MarkedTextRange != null)
				return;

			var newText = View.Text ?? string.Empty;
			var count = newText.Length;
			// With MaxLength 5 and text "abcd" plus a two-char surrogate pair at 4 and 5, cutting
			// at 5 would split the pair, so count drops to 4 and "abcd" is kept.
			if (Frame.MaxLength > 0 && count > Frame.MaxLength)
			{
				count = Frame.MaxLength;
				if (char.IsHighSurrogate(newText[count - 1]) && char.IsLowSurrogate(newText[count]))
					count--;
				newText = newText.Substring(0, count);
			}

			// Selection is read as offsets before any write, so it can be restored afterwards;
			// with no selection both ends go to the end of the kept text.
			var selectedRange = View.SelectedTextRange;
			var selectionStart = selectedRange == null ? count : (int)View.GetOffsetFromPosition(View.BeginningOfDocument, selectedRange.Start);
			var selectionEnd = selectedRange == null ? count : (int)View.GetOffsetFromPosition(View.BeginningOfDocument, selectedRange.End);

			_updatingFrameText = true;
			try
			{
				if (View.Text != newText)
					View.Text = newText;
				Frame.Text = newText;

				// Read back after the write, so whatever the frame actually stored is what the
				// field shows.
				newText = Frame.Text ?? string.Empty;
				if (View.Text != newText)
					View.Text = newText;

				// Offsets are clamped to the final text, which can be shorter than the text they
				// were read from.
				var start = View.GetPosition(View.BeginningOfDocument, ClampSelectionOffset(newText, selectionStart));
				var end = View.GetPosition(View.BeginningOfDocument, ClampSelectionOffset(newText, selectionEnd));
				if (start != null && end != null)
					View.SelectedTextRange = View.GetTextRange(start, end);
			}
			finally
			{
				_updatingFrameText = false;
			}
		}

		/// <summary>
		/// Keeps an offset within 0..text.Length and off the middle of a surrogate pair: for a
		/// letter followed by a two-char emoji, offset 2 falls between the halves and becomes 1.
		/// </summary>
		private static int ClampSelectionOffset(string text, int offset)
		{
			offset = Math.Max(0, Math.Min(offset, text.Length));
			if (offset > 0 && offset < text.Length && char.IsHighSurrogate(text[offset - 1]) && char.IsLowSurrogate(text[offset]))
				offset--;
			return offset;
		}

		void UpdateText()
		{
			if (_updatingFrameText || View.MarkedTextRange != null)
				return;

			// Same rule as typing: active shows raw Text, inactive shows DisplayText, and Text is
			// only written when it differs.
			if (Frame.Active)
			{
				var editableContent = Frame.Text ?? string.Empty;
				if (View.Text != editableContent)
					View.Text = editableContent;
			}
			else
			{
				var displayContent = Frame.DisplayText ?? string.Empty;
				if (View.Text != displayContent)
					View.Text = displayContent;
			}
		}

		void UpdateHint()
		{
			View.Placeholder = Frame.DisplayHint;
		}

		private void OnEditingDidBegin(object sender, EventArgs e)
		{
			Frame.Active = true;
		}

		private void OnEditingDidEnd(object sender, EventArgs e)
		{
			// Pending text is flushed before Active goes false, so Frame.Text is final before the
			// field switches to DisplayText.
			OnViewTextChanged(sender, e);
			Frame.Active = false;
		}

		/// <summary>
		/// Only defers to the saved handler; the length limit is applied after the edit, in
		/// OnViewTextChanged.
		/// </summary>
		private bool OnChangeCharacter(UITextField textField, NSRange range, string replacementString)
		{
			if (_changeHandler != null && !_changeHandler(textField, range, replacementString))
				return false;

			return true;
		}
	}
}

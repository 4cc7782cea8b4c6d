/*
 * Two-way binds a text editor frame to a multi-line UITextView. The view shows DisplayText, every
 * edit is copied into Frame.Text, and editing start and end set Frame.Active. The frame's State
 * decides whether the view is editable. OnChangeText turns a typed newline into the frame's
 * return-key action and enforces MaxLength before the edit lands. Begin and end-editing delegates
 * are installed only when the view has none, and Unbind removes them only if they are still this
 * binder's.
 */
using System;
using System.ComponentModel;
using SolmeTix.Helpers;
using Foundation;
using UIKit;

namespace SolmeTix
{
	public class TextEditorFrameWithUITextViewBinder : BindingController<UITextView, ITextEditorFrame>
	{
		protected override void Bind()
		{
			Frame.PropertyChanged += OnFramePropertyChanged;
			UpdateText();
			UpdateHint();
			UpdateState();
			View.ShouldChangeText = OnChangeText;
			View.Changed += OnViewTextChanged;
			if (View.ShouldBeginEditing == null)
			{
				View.ShouldBeginEditing = ShouldBeginEditing;
			}
			if (View.ShouldEndEditing == null)
			{
				View.ShouldEndEditing = ShouldEndEditing;
			}
			// Active is also set from the Started and Ended events, so it stays in step even when
			// another Should delegate was already installed.
			View.Started += OnEditingStarted;
			View.Ended += OnEditingEnded;
			UpdateKeyboardType();
			UpdateKeyboardReturnKey();

			if (Frame.DoneToolbarRequired)
				UpdateDoneToolbar();
		}

		bool ShouldBeginEditing(UITextView textView)
		{
			Frame.Active = true;
			return true;
		}

		bool ShouldEndEditing(UITextView textView)
		{
			Frame.Active = false;
			return true;
		}

		protected override void Unbind()
		{

			// Delegate equality holds only for this binder's own handler, so delegates installed
			// by other code are left alone.
			if (View.ShouldBeginEditing == ShouldBeginEditing)
			{
				View.ShouldBeginEditing = null;
			}
			if (View.ShouldEndEditing == ShouldEndEditing)
			{
				View.ShouldEndEditing = null;
			}
			Frame.PropertyChanged -= OnFramePropertyChanged;
			View.Changed -= OnViewTextChanged;
			View.ShouldChangeText = null;
			View.Started -= OnEditingStarted;
			View.Ended -= OnEditingEnded;
			// Removed only when the frame still requires it at unbind time, as in Bind.
			if (Frame.DoneToolbarRequired)
				DoneToolbarHelper.RemoveDoneToolbar(View);
			base.Unbind();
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

		void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			switch (args.PropertyName)
			{
				case nameof(TextEditorFrame.DisplayText):
					UpdateText();
					break;
				case nameof(TextEditorFrame.Hint):
					UpdateHint();
					break;
				case nameof(TextEditorFrame.State):
					UpdateState();
					break;
				case nameof(TextEditorFrame.InputType):
					UpdateKeyboardType();
					break;
				case nameof(TextEditorFrame.ReturnKeyType):
					UpdateKeyboardReturnKey();
					// The toolbar is refreshed too, since its button requests the current
					// return-key action.
					UpdateDoneToolbar();
					break;
				case nameof(TextEditorFrame.DoneToolbarRequired):
					UpdateDoneToolbar();
					break;
				case nameof(TextEditorFrame.DoneToolbarButtonName):
					UpdateDoneToolbar();
					break;
			}
		}

		void OnViewTextChanged(object sender, EventArgs e)
		{
			Frame.Text = View.Text;
		}

		void UpdateText()
		{
			// Unlike the text-field binder there is no active/inactive switch: DisplayText is
			// shown even while editing.
			View.Text = Frame.DisplayText ?? string.Empty;
		}

		void UpdateHint()
		{
		}

		void UpdateState()
		{
			View.Editable = Frame.IsEnabled(FrameState.Enabled);
		}

		private void UpdateDoneToolbar()
		{
			if (Frame.DoneToolbarRequired)
				DoneToolbarHelper.AddDoneToolbar(View, () => Frame.RequestEditorAction(Frame.ReturnKeyType), Frame.DoneToolbarButtonName);
			else
				DoneToolbarHelper.RemoveDoneToolbar(View);
		}

		private bool OnChangeText(UITextView textView, NSRange range, string text)
		{
			// A newline is the return key: the frame's action is requested, and the newline itself
			// is kept only for ClearText.
			if (text == "\n")
			{
				Frame.RequestEditorAction(Frame.ReturnKeyType);
				if (Frame.ReturnKeyType != EditorRequestType.ClearText) 
					return false;
			}
			// Worked count: 20 chars with a 5-char range replaced by 1 char gives 16, allowed only
			// if MaxLength is at least 16; a MaxLength of 0 or less means no limit.
			if (Frame.MaxLength > 0)
			{
				var oldCount = textView.Text.Length;
				var addCount = text.Length;
				var removeCount = range.Length;
				var newCount = oldCount - removeCount + addCount;

				return newCount <= Frame.MaxLength;
			}
			return true;
		}

		void OnEditingStarted(object sender, EventArgs e)
		{
			Frame.Active = true;
		}

		void OnEditingEnded(object sender, EventArgs e)
		{
			Frame.Active = false;
		}
	}
}

/*
 * Two-way binds a text editor frame to a UISearchBar. Bind pushes the frame's text, hint and
 * keyboard settings to the bar and hands the frame on to the bar's inner UITextField. It also
 * subscribes to both sides and puts a tap recognizer on the topmost ancestor, so a tap elsewhere
 * ends editing. Typing copies the bar text into Frame.Text, editing start and end flip
 * Frame.Active, and frame property changes refresh the matching part of the bar. Unbind detaches
 * those handlers and the recognizer.
 */
using Foundation;
using System;
using System.ComponentModel;
using UIKit;

namespace SolmeTix
{
	class TextEditorFrameWithUISearchBarBinder : BindingController<UISearchBar, ITextEditorFrame>
	{
		UITapGestureRecognizer _tap;
		UIView _parent;
		UITextFieldChange _changeHandler;

		protected override void Bind()
		{
			Frame.PropertyChanged += OnFramePropertyChanged;
			UpdateText();
			// The hint is pushed at bind time only when the frame has one, so a placeholder
			// already set on the view stays otherwise.
			if (Frame.DisplayHint != null)
				UpdateHint();
			View.TextChanged += OnViewTextChanged;
			View.OnEditingStarted += OnEditingDidBegin;
			View.OnEditingStopped += OnEditingDidEnd;
			View.SearchButtonClicked += OnSearchButtonClicked;
			View.CancelButtonClicked += OnViewCancelButtonClicked;
			UpdateKeyboardType();
			UpdateKeyboardReturnKey();

			// Only the first UITextField subview gets the frame.
			foreach(var x in View.Subviews)
                if(x is UITextField)
                {
					x.BindFrame(Frame);
					break;
				}

			_parent = View.Superview;
			// Climbs to the root of the view tree so the recognizer sees taps anywhere on screen.
			while (_parent != null && _parent.Superview != null)
				_parent = _parent.Superview;
			
			if (_parent != null)
			{
				_tap = new UITapGestureRecognizer();
				_tap.AddTarget(OnOutsideSearchBarTapped);
				// With CancelsTouchesInView off, the tap still reaches the control under it, so
				// other buttons keep working while editing is ended.
				_tap.CancelsTouchesInView = false;
				_parent.AddGestureRecognizer(_tap);
			}
		}

		void OnOutsideSearchBarTapped()
		{
			// A tap inside the search bar itself keeps editing going.
			if (View.Bounds.Contains(_tap.LocationInView(View)))
				return;
			_parent.EndEditing(true);
		}

		void OnViewTextChanged(object sender, UISearchBarTextChangedEventArgs e)
		{
			if (View == null)
				return;
			// Only a real difference is written to the frame.
			if (Frame.Text == View.Text)
				return;
			Frame.Text = View.Text;
		}


		void OnViewCancelButtonClicked(object sender, EventArgs e)
		{
			// Cancel clears the frame's text, not the bar's.
			Frame.Text = string.Empty;
		}

		/// <summary>
		/// SignIn shows Continue, Skip shows Send and ClearText the default key; an unlisted value
		/// leaves the current key.
		/// </summary>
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
			// Reset first, so switching away from Password turns secure entry off again; only
			// Password turns it on.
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

		protected override void Unbind()
		{
			Frame.PropertyChanged -= OnFramePropertyChanged;
			View.TextChanged -= OnViewTextChanged;
			View.OnEditingStarted -= OnEditingDidBegin;
			View.OnEditingStopped -= OnEditingDidEnd;
			View.SearchButtonClicked -= OnSearchButtonClicked;
			_changeHandler = null;
			View.CancelButtonClicked -= OnViewCancelButtonClicked;
			// Guarded because Bind adds the recognizer only when a root view was found.
			if (_parent != null)
				_parent.RemoveGestureRecognizer(_tap);
			_tap = null;
			_parent = null;
			base.Unbind();
		}

		void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			// Active also refreshes the text, because it decides which of the frame's texts
			// UpdateText shows.
			if (args.PropertyName == nameof(TextEditorFrame.DisplayText))
				UpdateText();
			else if (args.PropertyName == nameof(TextEditorFrame.DisplayHint))
				UpdateHint();
			else if (args.PropertyName == nameof(TextEditorFrame.Active))
				UpdateText();
			else if (args.PropertyName == nameof(TextEditorFrame.InputType))
				UpdateKeyboardType();
			else if (args.PropertyName == nameof(TextEditorFrame.ReturnKeyType))
				UpdateKeyboardReturnKey();
		}

		void OnViewTextChanged(object sender, EventArgs e)
		{
			Frame.Text = View.Text;
		}

		void UpdateText()
		{
			// An active editor shows the raw Text, an inactive one the formatted DisplayText; null
			// shows as empty.
			if (Frame.Active)
			{
				View.Text = Frame.Text ?? string.Empty;
			}
			else
			{
				View.Text = Frame.DisplayText ?? string.Empty;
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
			Frame.Active = false;
		}

		private void OnSearchButtonClicked(object sender, EventArgs e)
		{
			// The search key always sends a Search request, whatever the frame's own return key
			// type is.
			Frame.RequestEditorAction(EditorRequestType.Search);
		}

		private bool OnChangeCharacter(UITextField textField, NSRange range, string replacementString)
		{
			if (_changeHandler != null && !_changeHandler(textField, range, replacementString))
				return false;

			// Worked count: 10 chars, replacing a 2-char range with 3 chars gives 11, allowed only
			// if MaxLength is at least 11; a MaxLength of 0 or less means no limit.
			if (Frame.MaxLength > 0)
			{
				var oldCount = textField.Text.Length;
				var addCount = replacementString.Length;
				var removeCount = range.Length;
				var newCount = oldCount - removeCount + addCount;

				return newCount <= Frame.MaxLength;
			}
			return true;
		}
	}
}

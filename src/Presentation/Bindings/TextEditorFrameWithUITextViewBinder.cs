/*
 * Two-way binding between a text editor frame and a UITextView: text, editable state and focus
 * flow both ways, and MaxLength is checked before an edit is accepted. Bind first reconciles
 * focus, then subscribes to the frame, pushes current Text, Hint and State into the view, and
 * installs the view's delegates and events. Frame.Active is set from ShouldBeginEditing and
 * ShouldEndEditing as well as from Started and Ended, and a change of Active on the frame moves
 * first responder the other way. Unbind detaches all of this, clearing ShouldChangeText outright.
 */
using System;
using System.ComponentModel;
using UIKit;
using Foundation;
using SolmeTix.Presentation.Frames;

namespace SolmeTix.Presentation.Bindings
{
    internal class TextEditorFrameWithUITextViewBinder : BindingController<UITextView, ITextEditorFrame>
    {
        /// <summary>
        /// References to the delegates this binder assigned; Unbind compares the view's delegates
        /// against them by reference.
        /// </summary>
        UITextViewCondition _shouldBeginEditing, _shouldEndEditing;

        protected override void Bind()
        {
            // Runs before the PropertyChanged subscription, so an Active change it makes here is
            // not handled by UpdateViewFirstResponder.
            InitialUpdateActiveState();

            Frame.PropertyChanged += OnFramePropertyChanged;

            UpdateText();
            UpdateHint();
            UpdateState();

            View.ShouldChangeText = OnChangeText;
            View.Changed += OnViewTextChanged;

            // Focus handlers are only installed when none is assigned, so a handler set elsewhere
            // is kept; Unbind removes only its own.
            if (View.ShouldBeginEditing == null)
                View.ShouldBeginEditing = _shouldBeginEditing = x =>
                {
                    Frame.Active = true;
                    return true;
                };

            if (View.ShouldEndEditing == null)
                View.ShouldEndEditing = _shouldEndEditing = x =>
                {
                    Frame.Active = false;
                    return true;
                };

            View.Started += OnEditingStarted;
            View.Ended += OnEditingEnded;
        }

        protected override void Unbind()
        {
            Frame.PropertyChanged -= OnFramePropertyChanged;
            View.Changed -= OnViewTextChanged;
            View.ShouldChangeText = null;
            if (View.ShouldBeginEditing == _shouldBeginEditing)
                View.ShouldBeginEditing = null;
            if (View.ShouldEndEditing == _shouldEndEditing)
                View.ShouldEndEditing = null;

            View.Started -= OnEditingStarted;
            View.Ended -= OnEditingEnded;

            base.Unbind();
        }

        private void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Any other property name is ignored.
            if (args.PropertyName == nameof(ITextEditorFrame.Text))
                UpdateText();
            else if (args.PropertyName == nameof(ITextEditorFrame.Hint))
                UpdateHint();
            else if (args.PropertyName == nameof(ITextEditorFrame.State))
                UpdateState();
            else if (args.PropertyName == nameof(ITextEditorFrame.Active))
                UpdateViewFirstResponder();
        }

        private void OnViewTextChanged(object sender, EventArgs e)
        {
            // Every edit copies the view's text into Frame.Text; the resulting Text notification
            // reaches UpdateText, which skips the write because the texts already match.
            Frame.Text = View.Text;
        }

        private void UpdateText()
        {
            var newValue = Frame.Text ?? string.Empty;
            // Null becomes an empty string, and the equality test stops the write-back loop from
            // the view's own edits.
            if (View.Text != newValue)
                View.Text = newValue;
        }

        private void UpdateHint()
        {
        }

        private void UpdateState()
        {
            View.Editable = Frame.IsEnabled(FrameState.Editable);
        }

        private void InitialUpdateActiveState()
        {
            // A focused view with an inactive frame marks the frame active instead of dropping
            // focus; an active frame with an unfocused view gives the view focus.
            if (Frame.Active == View.IsFirstResponder)
                return;

            if (Frame.Active)
                View.BecomeFirstResponder();
            else
                Frame.Active = true;
        }

        private void UpdateViewFirstResponder()
        {
            if (Frame.Active == View.IsFirstResponder)
                return;

            // Unlike the initial pass, a later change to inactive ends editing on the view.
            if (Frame.Active)
                View.BecomeFirstResponder();
            else
                View.EndEditing(true);
        }

        private bool OnChangeText(UITextView textView, NSRange range, string text)
        {
            // A MaxLength of zero or less means no limit.
            if (Frame.MaxLength <= 0)
                return true;

            int oldTextLength = textView.Text.Length;
            int inputTextLength = text.Length;
            nint replaceTextLength = range.Length;
            // The length after the edit is old length minus the replaced range plus the inserted
            // text. With 10 characters and MaxLength 12, replacing 2 with 3 gives 11 and is
            // accepted; inserting 5 with no selection gives 15 and is refused. Lengths count
            // UTF-16 units.
            return (oldTextLength - replaceTextLength + inputTextLength) <= Frame.MaxLength;
        }

        private void OnEditingStarted(object sender, EventArgs e)
        {
            // The Started and Ended events also set Active, so focus still reaches the frame when
            // the Should delegates belong to other code.
            Frame.Active = true;
        }

        private void OnEditingEnded(object sender, EventArgs e)
        {
            Frame.Active = false;
        }
    }
}

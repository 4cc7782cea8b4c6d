/*
 * Makes a UITextField act as a selector. A picker listing the frame's item texts replaces the
 * keyboard, typing is refused, and the field shows the frame's DisplayText only while an item
 * index is selected. Bind builds the picker, attaches the frame and field handlers and the
 * delegate, and then fills the hint, text, picker rows and optional done toolbar. Frame property
 * changes go to the matching update method. The done button copies the picker's current row into
 * SelectedItemIndex and then requests the frame's editor action. Unbind detaches the handlers,
 * clears the delegate and removes the toolbar.
 */
using CoreGraphics;
using SolmeTix.Helpers;
using Foundation;
using System;
using System.Collections.Generic;
using System.Linq;
using UIKit;
using SolmeTix;


namespace SolmeTix.Presentation.Bindings
{
    public class UITextFieldWithSelectorFrameBinder                                           
        : BindingController<UITextField, ISelectorFrame>                                           
    {
        /// <summary>
        /// Created on each Bind and used as both the field's input view and the target of picker
        /// updates.
        /// </summary>
        UIPickerView _pickerView;
        protected override void Bind()
        {
            // When CurrentValueIsSelected is set, a CustomPickerView is used. Every query of its
            // selected row also writes that row into the frame.
            _pickerView = Frame.CurrentValueIsSelected ? new CustomPickerView(Frame) : new UIPickerView();
            Frame.PropertyChanged += OnFramePropertyChanged;
            View.EditingDidBegin += OnEditingDidBegin;
            View.EditingDidEnd += OnEditingDidEnd;
            View.ShouldReturn = OnViewShouldReturn;
            View.InputView = _pickerView;
            // This delegate refuses every typed change, so text only comes from the frame. It
            // replaces the delegate behind ShouldReturn, so it passes the return key on itself.
            View.Delegate = new SelectorTextFieldDelegate { ShouldReturnHandler = OnViewShouldReturn };
            // The placeholder is set only when a hint exists, so a placeholder already on the
            // field is not cleared to null.
            if (Frame.DisplayHint != null)
                UpdateHint();
            UpdateViewText();
            UpdatePickerContent();
            
            // The toolbar is added at bind time only when required. Later changes go through
            // UpdateDoneToolbar.
            if (Frame.DoneToolbarRequired)
                UpdateDoneToolbar();
        }

        protected override void Unbind()
        {
            Frame.PropertyChanged           -= OnFramePropertyChanged;
            View.EditingDidBegin            -= OnEditingDidBegin;
            View.EditingDidEnd              -= OnEditingDidEnd;
            View.Delegate = null;
            // If the frame still asks for a toolbar, it is removed here. RemoveDoneToolbar does
            // nothing when none is attached.
            if (Frame.DoneToolbarRequired)
                View.RemoveDoneToolbar();
            base.Unbind();
        }

        private bool OnViewShouldReturn(UITextField textField)
        {
            // The action is requested on every return press. Returning false for Normal tells
            // UIKit to skip its default return behaviour, and every other type returns true.
            Frame.RequestEditorAction(Frame.ReturnKeyType);
            if (Frame.ReturnKeyType == EditorRequestType.Normal)
            {
                return false;
            }
            return true;
        }

        private void OnFramePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            // The first four branches return early. The last three are checked in turn, and only
            // one of them can match a given name.
            if (args.PropertyName == nameof(ISelectorFrame.Items))
            {
                UpdatePickerContent();
                return;
            }

            if (args.PropertyName == nameof(ISelectorFrame.SelectedItemIndex)) 
            {
                UpdateSelectedItemIndex();
                return;
            }

            if (args.PropertyName == nameof(ISelectorFrame.DisplayHint)) 
            {
                UpdateHint();
                return;
            }

            if (args.PropertyName == nameof(ISelectorFrame.Active))
            { 
                UpdateViewText();
                return;
            }

            if (args.PropertyName == nameof(IEditorFrame.ReturnKeyType))
            {
                // The toolbar is rebuilt too, because with no button name its label comes from the
                // return key type.
                UpdateKeyboardReturnKey();
                UpdateDoneToolbar();
                return;
            }

            if (args.PropertyName == nameof(ISelectorFrame.DoneToolbarRequired))
            {
                UpdateDoneToolbar();
            }

            if (args.PropertyName == nameof(ISelectorFrame.DoneToolbarButtonName))
            {
                UpdateDoneToolbar();
            }

            if (args.PropertyName == nameof(ISelectorFrame.DisplayText))
            {
                UpdateViewText();
            }
        }
        
        private void OnEditingDidBegin(object sender, EventArgs e)
        {
            Frame.Active = true;
        }

        private void OnEditingDidEnd(object sender, EventArgs e)
        {
            Frame.Active = false;
        }

        private void UpdateHint()
        {
            View.Placeholder = Frame.DisplayHint;
        }

        private void UpdatePickerContent()
        {
            // Null Items leaves the previous picker model in place.
            if (Frame.Items == null) return;

            // Row n stands for item n, because OnDone and Select both use the row as the item
            // index, so this list must keep the order of Items.
            _pickerView.Model = new DefaultPickerModel(
                new List<string>[]{
                Frame.Items.Select(x => x.DisplayText).ToList()
            });
            // A negative index means nothing is selected, and the picker stays on whatever row it
            // shows.
            if (Frame.SelectedItemIndex >= 0)
            {
                _pickerView.Select(Frame.SelectedItemIndex, 0, true);
            }
        }

        private void UpdateSelectedItemIndex()
        {
            if (Frame.SelectedItemIndex >= 0)
                _pickerView.Select(Frame.SelectedItemIndex, 0, true);
        }

        private void UpdateViewText()
        {
            // The text depends on the index, not on DisplayText. An index of -1 blanks the field
            // even when DisplayText has a value.
            if (Frame.SelectedItemIndex >= 0)
            {
                View.Text = Frame.DisplayText;
            }
            else
            {
                View.Text = String.Empty;
            }
        }
        
        private void UpdateKeyboardReturnKey()
        {
            switch (Frame.ReturnKeyType)
            {
                case EditorRequestType.Normal:
                    View.ReturnKeyType = UIReturnKeyType.Default;
                    break;
                case EditorRequestType.Next:
                    View.ReturnKeyType = UIReturnKeyType.Next;
                    break;
                case EditorRequestType.Search:
                    View.ReturnKeyType = UIReturnKeyType.Search;
                    break;
                case EditorRequestType.Done:
                    View.ReturnKeyType = UIReturnKeyType.Done;
                    break;
                case EditorRequestType.Continue:
                    View.ReturnKeyType = UIReturnKeyType.Continue;
                    break;
                case EditorRequestType.Send:
                    View.ReturnKeyType = UIReturnKeyType.Send;
                    break;
                // Any other request type leaves the current return key unchanged.
                default:
                    break;
            }
        }

        private void UpdateDoneToolbar()
        {
            if (Frame.DoneToolbarRequired)
            {
                // On Done, the picker row is committed first and the editor action is requested
                // afterwards with the frame's current return key type.
                View.AddDoneToolbar(() =>
                {
                    OnDone();
                    Frame.RequestEditorAction(Frame.ReturnKeyType);
                }, Frame.DoneToolbarButtonName);
                }
            else
            {
                View.RemoveDoneToolbar();
            }
        }

        private void OnDone()
        {
            // With a CustomPickerView, reading the row already sets SelectedItemIndex inside that
            // call, and the same value is then assigned again here.
            Frame.SelectedItemIndex = (int)_pickerView.SelectedRowInComponent(0);
            UpdateViewText();
        }

       
        class CustomGestureRecognizerDelegate : UIGestureRecognizerDelegate
        {
            /// <summary>
            /// Returns true for every pair, so this recognizer never blocks another one.
            /// </summary>
            public override bool ShouldRecognizeSimultaneously(UIGestureRecognizer gestureRecognizer, UIGestureRecognizer otherGestureRecognizer)
            {
                return true;
            }
        }
    }

    /// <summary>
    /// Rejects every typed, pasted or deleted character in the field, and hands the return key to
    /// the binder.
    /// </summary>
    class SelectorTextFieldDelegate : NSObject, IUITextFieldDelegate
    {
        /// <summary>
        /// When no handler is set, ShouldReturn returns true.
        /// </summary>
        public UITextFieldCondition ShouldReturnHandler;

        [Export("textFieldShouldReturn:")]
        public bool ShouldReturn(UITextField textField) => ShouldReturnHandler?.Invoke(textField) ?? true;

        [Export("textField:shouldChangeCharactersInRange:replacementString:")]
        public bool ShouldChangeCharacters(UITextField textField, NSRange range, string replacementString)
        {
            // Returning false rejects every insertion, deletion and paste, so the field text
            // changes only through View.Text.
            return false;
        }
    }

    class CustomPickerView : UIPickerView
    {
        private ISelectorFrame _frame;

        public CustomPickerView(ISelectorFrame frame)
        {
            _frame = frame;
        }

        public override nint SelectedRowInComponent(nint component)
        {
            var selectedRow = base.SelectedRowInComponent(component);
            // Every read of the selected row, whoever makes it, writes that row into the frame's
            // SelectedItemIndex before returning it.
            _frame.SelectedItemIndex = (int) selectedRow;
            return selectedRow;
        }
    }
}

/*
 * Keeps a search bar's text and a frame's Text property in step in both directions, clears the
 * frame's text when Cancel is pressed, and ends editing when the user taps outside the bar. Bind
 * wires both directions, binds the bar's inner text field to the frame, and puts a tap recognizer
 * on the outermost ancestor view; Unbind removes all of these.
 */
using CoreGraphics;
using SolmeTix.Presentation.Frames.Extentions;
using Foundation;
using System;
using UIKit;

namespace SolmeTix.Presentation.Bindings
{
	internal class TextEditorFrameWithUISearchBarBinder : BindingController<UISearchBar, ITextEditorFrame>
    {
		UITapGestureRecognizer _tap;
		UIView _parent;
		protected override void Bind()
		{
			SubscribeOnPropertyChanged(Frame, "Text", () => { OnFrameTextChanged(); });

			View.TextChanged += OnViewTextChanged;
			View.CancelButtonClicked += OnViewCancelButtonClicked;

			foreach (var subview in View.Subviews)
			{
				if (subview is UITextField)
				{
					subview.BindFrame(Frame);
					break;
				}
			}

			_parent = View.Superview;
			// Climbs to the topmost ancestor so that taps anywhere in that hierarchy are seen; if
			// the bar has no superview when Bind runs, no tap recognizer is installed.
			while (_parent != null && _parent.Superview != null)
			{
				_parent = _parent.Superview;
			}
			if (_parent != null)
			{
				_tap = new UITapGestureRecognizer();
				_tap.AddTarget(OnOutsideSearchBarTapped);
				// Lets each tap still reach the control it landed on, so other buttons and rows
				// keep working while the keyboard is dismissed.
				_tap.CancelsTouchesInView = false;
				_parent.AddGestureRecognizer(_tap);
			}
		}

		private void OnOutsideSearchBarTapped()
		{
			// A tap inside the search bar itself keeps editing going.
			if (View.Bounds.Contains(_tap.LocationInView(View)))
				return;
			_parent.EndEditing(true);
		}

		private void OnViewTextChanged(object sender, UISearchBarTextChangedEventArgs e)
		{
			if (View == null)
			{
				return;
			}
			// The equality checks here and in OnFrameTextChanged stop each side's update from
			// being echoed back to the other.
			if (Frame.Text == View.Text)
			{
				return;
			}

			Frame.Text = View.Text;
		}

		private void OnFrameTextChanged()
		{
			if (View == null)
			{
				return;
			}
			if (View.Text == Frame.Text)
			{
				return;
			}
			View.Text = Frame.Text;
		}

		private void OnViewCancelButtonClicked(object sender, EventArgs e)
		{
			Frame.Text = string.Empty;
		}

		protected override void Unbind()
		{
			View.TextChanged -= OnViewTextChanged;
			View.CancelButtonClicked -= OnViewCancelButtonClicked;
			if (_parent != null)
			{
				_parent.RemoveGestureRecognizer(_tap);
			}
			_tap = null;
			_parent = null;
			base.Unbind();
		}
	}
}

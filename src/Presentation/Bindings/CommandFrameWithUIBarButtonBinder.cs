/*
 * Connects a bar button item to a command frame: each click executes the command, and the frame's
 * State sets the item's look and whether it is enabled.
 */
using System;
using SolmeTix.Presentation;
using UIKit;

namespace SolmeTix.Presentation.Bindings
{
	public class CommandFrameWithUIBarButtonBinder : BindingController<UIBarButtonItem, ICommandFrame>
	{
		protected override void Bind ()
		{
			View.Clicked += OnBarButtonClicked;
			SubscribeOnPropertyChanged (Frame, nameof (Frame.State), OnStateChanged);
			OnStateChanged ();
		}

		void OnStateChanged ()
		{
			if (Frame.IsVisible ()) {
				// A null tint falls back to the inherited tint color.
				View.TintColor = null;
				View.Enabled = Frame.IsEnabled ();
				return;
			}
			// An invisible frame is shown as a clear-tinted, disabled item, so it stays in the bar
			// but cannot be seen or tapped.
			View.TintColor = UIColor.Clear;
			View.Enabled = false;
		}

		void OnBarButtonClicked (object sender, EventArgs e)
		{
			Frame.Execute ();
		}

		protected override void Unbind ()
		{
			View.Clicked -= OnBarButtonClicked;
			base.Unbind ();
		}
	}
}

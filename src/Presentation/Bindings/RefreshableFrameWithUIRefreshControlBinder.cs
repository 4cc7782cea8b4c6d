/*
 * Links pull-to-refresh to a refreshable frame. The control's ValueChanged starts the frame's
 * refresh, and the frame's OnRefreshed event ends the spinner whatever the result. The control is
 * enabled on bind.
 */
using System;
using SolmeTix.Presentation.Frames.Extentions;

using UIKit;

namespace SolmeTix.Presentation.Bindings
{
	public class RefreshableFrameWithUIRefreshControlBinder : BindingController<UIRefreshControl, RefreshableFrame>
	{
		protected override void Bind ()
		{
			View.ValueChanged += ViewRefresh;
			Frame.OnRefreshed += FrameOnRefreshed;
			View.Enabled = true;
		}

		void FrameOnRefreshed (RefreshResultEnum result)
		{
			View.EndRefreshing ();
		}

		void ViewRefresh (object sender, EventArgs e)
		{
			Frame.StartRefresh ();
		}

		protected override void Unbind ()
		{
			View.ValueChanged -= ViewRefresh;
			Frame.OnRefreshed -= FrameOnRefreshed;
			base.Unbind ();
		}
	}
}

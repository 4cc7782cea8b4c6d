/*
 * Executes a command frame each time the bound UIControl raises TouchUpInside; the handler is
 * attached on bind and removed on unbind.
 */
using System;
using SolmeTix.Presentation;
using UIKit;

namespace SolmeTix.Presentation.Bindings
{
	class CommandFrameWithUIControlBinder : BindingController<UIControl, ICommandFrame>
	{
		protected override void Bind ()
		{
			View.TouchUpInside += OnViewClick;
		}

		protected override void Unbind ()
		{
			View.TouchUpInside -= OnViewClick;
			base.Unbind ();
		}

		void OnViewClick (object sender, System.EventArgs args)
		{
			Frame.Execute ();
		}
	}
}

/*
 * Binds the error panel's message label to the frame's error message.
 */
using UIKit;

namespace SolmeTix.Presentation.Bindings
{
	class CommonDataLoadingErrorPanelBinder : BindingController<CommonDataLoadingErrorPanel, IErrorPanelFrame>
	{
		protected override void Bind()
		{
			View.ErrorMessage.BindFrame(Frame.ErrorMessage);
		}
	}
}

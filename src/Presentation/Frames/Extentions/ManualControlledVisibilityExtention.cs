/*
 * Frame extension whose settable delegate applies visibility to a UIView. The interface method
 * calls the delegate only when the given object is a UIView and does nothing otherwise.
 */
using System;
using UIKit;

namespace SolmeTix.Presentation.Frames.Extentions
{
	public class ManualControlledVisibilityExtention : FrameExtention<IManualControlledVisibility>, IManualControlledVisibility
	{
		public Action<UIView, bool> ApplyVisualState { get; set; }

		public override IManualControlledVisibility Instance
		{
			get { return this; }
		}

		void IManualControlledVisibility.ApplyVisualState(object view, bool visible)
		{
			var typedView = view as UIView;
			if (typedView == null)
			{
				return;
			}
			ApplyVisualState(typedView, visible);
		}
	}
}

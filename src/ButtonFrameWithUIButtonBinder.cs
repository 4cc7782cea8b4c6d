/*
 * Keeps the UIButton's normal-state title in step with the frame's Text, setting it on bind and
 * again on each Text change until unbind detaches the handler.
 */
using UIKit;
using System.ComponentModel;

namespace SolmeTix
{
	public class ButtonFrameWithUIButtonBinder : BindingController<UIButton,IButtonFrame>
	{
		protected override void Bind()
		{
			if(this.Frame.Text!=null){
				this.UpdateText();
			}
			this.Frame.PropertyChanged += OnFramePropertyChanged;
		}

		protected override void Unbind()
		{
			this.Frame.PropertyChanged -= OnFramePropertyChanged;
			base.Unbind ();
		}

		void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			if(args.PropertyName=="Text")
				this.UpdateText();
		}

		void UpdateText()
		{
			// A null Text leaves the current title unchanged rather than clearing it.
			if(this.Frame.Text==null)
				return;
			this.View.SetTitle(this.Frame.Text,UIControlState.Normal);
		}
	}
}

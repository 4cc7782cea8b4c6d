/*
 * Puts the frame string into a label. Mutable attributed text is copied and only its characters
 * are swapped, so existing styling stays, and null becomes empty; otherwise plain Text is set.
 */
using CoreFoundation;
using UIKit;

namespace SolmeTix
{
	public class StringWithUILabelBinder : BindingController<UILabel, string>
	{
		protected override bool NeedUnbind
		{
			get
			{
				return false;
			}
		}

		protected override void Bind()
		{
			if (View.AttributedText != null && View.AttributedText is Foundation.NSMutableAttributedString)
			{
				var attributedString = (Foundation.NSMutableAttributedString)View.AttributedText.MutableCopy();
				attributedString.MutableString.SetString(new Foundation.NSString(Frame ?? string.Empty));
				View.AttributedText = attributedString;
			}
			else
			{
				View.Text = Frame;
			}
		}
	}
}

/*
 * Shows a frame's DisplayText, parsed as HTML, in a UILabel and renders it again whenever
 * DisplayText changes. The HTML is imported into an attributed string. Each font run is then moved
 * to the label's font family and point size, keeping only the bold and italic traits. Any failure
 * while parsing or restyling is written to the console, and the label keeps its previous text.
 */
using Foundation;
using System;
using UIKit;
using SolmeTix;

namespace SolmeTix.Presentation.Bindings
{
    public class HtmlFormatedTextFrameWithUILabelBinder                                    
        : BindingController<UILabel, HtmlFormatedTextFrame>                                
    {
        protected override void Bind()
        {
            // Start from empty text, so the label shows nothing if the first parse fails.
            View.AttributedText = new NSAttributedString();
			RecreateToken();
			UpdateText();
            // Subscribing after the first render means a change raised during Bind does not render
            // twice.
            Frame.PropertyChanged += OnFramePropertyChanged;
        }

        protected override void Unbind()
        {
            Frame.PropertyChanged -= OnFramePropertyChanged;
            base.Unbind();
        }

        private void OnFramePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(HtmlFormatedTextFrame.DisplayText))
            {
                RecreateToken();
				UpdateText();
            }
        }

        private void UpdateText()
        {
            try
            {
                View.AttributedText = GetAttributedString();
            }
            catch (Exception e)
            {
                // A failed render is only logged. The label keeps whatever attributed text it had,
                // which is empty on the first bind.
                Console.WriteLine(e.Message+"\n"+e.StackTrace);
            }

        }

        private NSMutableAttributedString GetAttributedString()
        {
            var documentAttributes = new NSAttributedStringDocumentAttributes();
            NSError error = null;
            documentAttributes.DocumentType = NSDocumentType.HTML;
            // The text is encoded as UTF-16 and handed to the system HTML importer.
            NSAttributedString attributeString = new NSAttributedString(NSData.FromString(Frame.DisplayText, NSStringEncoding.Unicode), documentAttributes, ref error);
            if (error != null)
            {
                // An import error becomes an exception, and UpdateText catches it.
                throw new Exception(error.LocalizedFailureReason);
            }

            var mutableString = new NSMutableAttributedString(attributeString);
            var fullRange = new NSRange(0, mutableString.Length);
            // Visits every run of the whole string that has a font. Text with no font attribute,
            // or with a non-UIFont value, is left as it is.
            mutableString.EnumerateAttribute(
                UIStringAttributeKey.Font,
                fullRange,
                NSAttributedStringEnumeration.LongestEffectiveRangeNotRequired,
                (value, r, ref stop) => {
                    if (value is UIFont oldFont)
                    {
                        var traits = oldFont.FontDescriptor.SymbolicTraits;
                        // Keeps the imported descriptor but swaps its family for the label's
                        // family.
                        var newFontDescriptor = oldFont.FontDescriptor.CreateWithFamily(View.Font.FamilyName);

                        if (traits.HasFlag(UIFontDescriptorSymbolicTraits.Bold))
                            newFontDescriptor = newFontDescriptor.CreateWithTraits(UIFontDescriptorSymbolicTraits.Bold);
                        if (traits.HasFlag(UIFontDescriptorSymbolicTraits.Italic))
                            newFontDescriptor = newFontDescriptor.CreateWithTraits(newFontDescriptor.SymbolicTraits | UIFontDescriptorSymbolicTraits.Italic);

                        // If no descriptor was produced, the run keeps the font it was imported
                        // with.
                        if (newFontDescriptor != null)
                            mutableString.AddAttribute(UIStringAttributeKey.Font,
                                UIFont.FromDescriptor(newFontDescriptor, View.Font.PointSize), r);
                    }
                    });
            
            return mutableString;

        }

    }
}

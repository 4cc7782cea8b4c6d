/*
 * Keeps a UIImageView's image in step with a frame's base64 Source. Bind draws once and then
 * listens for Source changes, and Unbind detaches before the base teardown.
 */
using SolmeTix.Presentation;
using UIKit;
using System;
using Foundation;
using System.ComponentModel;

namespace SolmeTix.Presentation.Bindings
{
    internal class Base64ImageFrameWithUIImageViewBinder : BindingController<UIImageView, IBase64ImageFrame>
    {
        protected override void Bind()
        {
            UpdateImage();

            Frame.PropertyChanged += OnPropertyChanged;
        }

        protected override void Unbind()
        {
            Frame.PropertyChanged -= OnPropertyChanged;

            base.Unbind();
        }

        void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IBase64ImageFrame.Source))
                UpdateImage();
        }

        private void UpdateImage()
        {
            var imageBase64 = Frame.Source;
            // A null source shows an empty UIImage instead of leaving the previous picture.
            if (imageBase64 == null)
            {
                View.Image = new UIImage();
                return;
            }

            // Base64 text becomes bytes, then NSData, and UIKit decodes the image;
            // Convert.FromBase64String throws FormatException on malformed text.
            View.Image = UIImage.LoadFromData(NSData.FromArray(Convert.FromBase64String(imageBase64)));
        }
    }
}

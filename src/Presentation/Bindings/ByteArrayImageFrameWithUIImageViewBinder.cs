/*
 * Shows a frame's byte-array Data as a UIImage, decoding it on bind and on each Data change. If
 * the frame has an image cache extension, the cache is checked first and each freshly decoded
 * image is saved to it; unbind clears the image.
 */
using SolmeTix.Presentation.Frames;
using SolmeTix.Presentation.Providers;
using Foundation;
using UIKit;


namespace SolmeTix.Presentation.Bindings
{
	class ByteArrayImageFrameWithUIImageViewBinder : BindingController<UIImageView, ByteArrayImageFrame>
	{
		IImageCacheProvider _cacheProvider;

		protected override void Bind ()
		{
			_cacheProvider = Frame.As<IImageCacheProvider> ();
			SubscribeOnPropertyChanged (Frame, nameof (Frame.Data), OnDataChanged);
			OnDataChanged ();
		}

		protected override void Unbind ()
		{
			if (View != null) {
				View.Image = null;
			}
			base.Unbind ();
		}

		void OnDataChanged ()
		{
			var data = Frame.Data;
			if (data == null) {
				View.Image = null;
				return;
			}

			UIImage image;
			// The cache lookup uses the raw bytes with zero width and height, the same key used
			// when saving below.
			if (_cacheProvider != null && _cacheProvider.TryRestoreImage<UIImage> (data, 0, 0, out image)) {
				View.Image = image;
				return;
			}

			var nsData = NSData.FromArray (data);
			var uiImage = UIImage.LoadFromData (nsData);
			_cacheProvider?.SaveImage (data, 0, 0, uiImage);
			View.Image = uiImage;
		}
	}
}

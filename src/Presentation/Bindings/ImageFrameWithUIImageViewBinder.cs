/*
 * Keeps a UIImageView's image in step with an image frame: binding loads the image at once and
 * listens for changes, and unbinding detaches that listener before the base cleanup.
 */
using System;
using UIKit;
using System.ComponentModel;

namespace SolmeTix.Presentation.Bindings
{
	internal class ImageFrameWithUIImageViewBinder : BindingController<UIImageView, IImageFrame>
	{
		protected override void Bind()
		{
			Frame.PropertyChanged += OnFramePropertyChanged;
			UpdateSource();
		}

		protected override void Unbind()
		{
			Frame.PropertyChanged -= OnFramePropertyChanged;
			base.Unbind();
		}


		void OnFramePropertyChanged (object sender, PropertyChangedEventArgs args)
		{
			// Only a change reported as "Url" triggers a reload.
			if (args.PropertyName == "Url")
				UpdateSource();
		}

		void UpdateSource()
		{
			// A null Uri clears the view's image.
			if (Frame.Uri != null)
				View.Image = UIImage.FromFile(Frame.Uri);
			else
				View.Image = null;
		}
	}
}

/*
 * Sets a UIImageView's image from the file path held in the frame's Uri and refreshes it on Uri
 * changes. A null Uri clears the image at once, while a non-null one loads later.
 */
using System;
using System.ComponentModel;
using CoreFoundation;
using UIKit;

namespace SolmeTix
{
    public class UriImageFrameWithUIImageViewBinder : BindingController<UIImageView, IUriImageFrame>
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

        void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(IUriImageFrame.Uri))
                UpdateSource();
        }

        private void UpdateSource()
        {
            if (Frame.Uri != null)
            {
                // The block hops to a global queue and straight back to the main queue, so
                // UIImage.FromFile still runs on the main thread, only deferred. If Uri changes
                // twice quickly, both blocks read Uri when they run, so both load the latest path.
                DispatchQueue.GetGlobalQueue(DispatchQueuePriority.Default).DispatchAsync(delegate() {
                    DispatchQueue.MainQueue.DispatchAsync(delegate() {
                        // By the time the deferred block runs the binder may have been unbound, or
                        // the Uri cleared (which already cleared the image), so both are skipped.
                        if (View == null || Frame.Uri == null)
                            return;

                        View.Image = UIImage.FromFile(Frame.Uri);
                    });
                });
            }
            else
                View.Image = null;
        }
    }
}

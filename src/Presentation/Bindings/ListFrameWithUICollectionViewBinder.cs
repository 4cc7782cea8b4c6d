/*
 * Drives a UICollectionView from a list frame. Bind installs a source, follows the current data
 * source's collection changes and watches for DataSource being replaced. Collection changes are
 * merged into one delayed refresh, while a new data source resubscribes and reloads at once.
 * Unbind disposes the source and drops every subscription.
 */
using UIKit;
using Foundation;
using System.ComponentModel;
using System.Collections.Specialized;
using SolmeTix;

namespace SolmeTix.Presentation.Bindings
{
    public class ListFrameWithUICollectionViewBinder : BindingController<UICollectionView, IListFrame>
    {
        INotifyCollectionChanged _lastDataSource;

        protected override void Bind()
        {
            // A frame that yields an ICollectionViewSourceProvider builds its own source;
            // otherwise the default adapter is used.
            var provider = Frame.As<ICollectionViewSourceProvider>();
            if (provider == null)
                View.Source = new UICollectionViewSourceAdapter(Frame, View);
            else
                View.Source = provider.CreateSource(Frame, View);
            SubscribeOnDataSourceCollectionChanged();
            Frame.PropertyChanged += OnFramePropertyChanged;
        }

        protected override void Unbind()
        {
            // The source is disposed and cleared before the handlers go, so the view holds no
            // adapter over this frame afterwards.
            View.Source?.Dispose();
            View.Source = null;

            if (_lastDataSource != null)
            {
                _lastDataSource.CollectionChanged -= OnDataSourceCollectionChanged;
                _lastDataSource = null;
            }
            Frame.PropertyChanged -= OnFramePropertyChanged;

            base.Unbind();
        }

        void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(IListFrame.DataSource))
                OnDataSourceChanged();
        }

        private void SubscribeOnDataSourceCollectionChanged()
        {
            // Only one collection is followed at a time: the old one is unhooked first, and a data
            // source that does not raise CollectionChanged leaves _lastDataSource null.
            if (_lastDataSource != null)
            {
                _lastDataSource.CollectionChanged -= OnDataSourceCollectionChanged;
            }
            _lastDataSource = Frame.DataSource as INotifyCollectionChanged;
            if (_lastDataSource == null)
                return;
            _lastDataSource.CollectionChanged += OnDataSourceCollectionChanged;
        }

        private void OnDataSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            SheduleRefresh();
        }

        /// <summary>
        /// True while a refresh is queued, so a burst of changes queues one action. ReloadViewData
        /// clears it, so a direct reload before the timer fires turns the queued action into a
        /// no-op.
        /// </summary>
        volatile bool _refreshSheduled;
        void SheduleRefresh()
        {
            if (_refreshSheduled)
                return;
            _refreshSheduled = true;
            Timer.Main.SheduleAction(() =>
            {
                if (_refreshSheduled)
                    ReloadViewData();
                return;
            }, 10);
        }

        private void OnDataSourceChanged()
        {
            SubscribeOnDataSourceCollectionChanged();
            ReloadViewData();
        }

        private void ReloadViewData()
        {
            _refreshSheduled = false;
            if (View == null)
                return;
            // Only the default adapter is refreshed; a provider's source of another type is left
            // unchanged.
            UICollectionViewSourceAdapter source = View.Source as UICollectionViewSourceAdapter;
            if (source == null)
                return;
            source.Refresh();
        }
    }
}

/*
 * Binds a list frame to a UITableView. It installs a table source adapter, keeps the table's row
 * selection in step with the frame's selected item indexes, and reloads the table when the data
 * source is replaced or reports a collection change. Bind sets up the adapter, subscribes to the
 * collection and to the frame's property changes, applies the current selection, and registers
 * this binder as the frame's scroll manager. Unbind removes these hooks again. Item indexes become
 * table index paths only through the adapter.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using UIKit;
using Foundation;
using SolmeTix.Presentation.Bindings.List;

namespace SolmeTix.Presentation.Bindings
{
    using SolmeTix.Presentation.Managers;

    class ListFrameWithUITableViewBinder : BindingController<UITableView, IListFrame>, IScrollManager
    {
        /// <summary>
        /// The collection that currently has this binder's handler attached. It is kept so the
        /// handler can be detached when the data source is replaced or on unbind.
        /// </summary>
        INotifyCollectionChanged _lastDataSource;

        /// <summary>
        /// While true, UpdateSelectedItemsIndexes does nothing. ReloadViewData clears it before
        /// refreshing.
        /// </summary>
        volatile bool _refreshSheduled;
        /// <summary>
        /// Adapter cached by Bind for the scroll-manager members. It is null when a frame-supplied
        /// source is not a UITableViewSourceAdapter; the item-based scroll members then return
        /// early, false or an empty array.
        /// </summary>
        UITableViewSourceAdapter _adapter;

        protected override void Bind()
        {
            var bindsProvider = this.Frame.As<ITableViewSourceProvider>();
            if (bindsProvider == null)
                this.View.Source = _adapter = new UITableViewSourceAdapter(this.Frame, this.View);
            else
                _adapter = (this.View.Source = bindsProvider.CreateSource(this.Frame, this.View)) as UITableViewSourceAdapter;
            
            SubscribeOnDataSourceCollectionChanged();

            this.Frame.PropertyChanged += this.OnFramePropertyChanged;

            // Applies the frame's existing selection once, because the property handler only
            // reacts to later changes.
            UpdateSelectedItemsIndexes();

            // Lets code holding the frame scroll and query the table through the IScrollManager
            // members below.
            this.Frame.ExtendBy((IScrollManager)this);
        }
		
        protected override void Unbind()
        {
            // Disposes whatever adapter the table holds, including one created by a provider.
            var adapter = this.View.Source as UITableViewSourceAdapter;
            if (adapter != null)
                adapter.Dispose();
            this.View.Source = null;

            if (_lastDataSource != null)
            {
                _lastDataSource.CollectionChanged -= this.OnDataSourceCollectionChanged;
                _lastDataSource = null;
            }

            this.Frame.PropertyChanged -= this.OnFramePropertyChanged;

            base.Unbind();
        }

		void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			// Both names are matched as literal strings, so a renamed frame property would stop
			// triggering these updates.
			if (args.PropertyName == "DataSource")
			    this.OnDataSourceChanged();

		    if (args.PropertyName == "SelectedItemsIndexes")
		        this.UpdateSelectedItemsIndexes();
		}

        void UpdateSelectedItemsIndexes()
        {
            if (_refreshSheduled) return;
			
			if (!this.View.AllowsSelection) return;
			
            UpdateSingleRowSelection();
            UpdateMultipleRowsSelection();
        }

        void UpdateSingleRowSelection()
        {
            // Single-selection mode uses only the first selected index; any further indexes are
            // ignored.
            if (this.View.AllowsMultipleSelection) return;
			
            if (this.Frame.SelectedItemsIndexes == null || this.Frame.SelectedItemsIndexes.Length == 0)
            {
                if (this.View.IndexPathForSelectedRow != null)
                    this.View.DeselectRow(this.View.IndexPathForSelectedRow, false);
                return;
            }
			
			var adapter = this.View.Source as UITableViewSourceAdapter;
			if (adapter == null)
				return;
				
            // An out-of-range first index resets the frame's selection to empty. With 3 items, an
            // index of 3 or -1 clears it.
            if (this.Frame.SelectedItemsIndexes[0] < 0 || this.Frame.SelectedItemsIndexes[0] >= this.Frame.DataSource.Cast<object>().Count())
            {
                this.Frame.SelectedItemsIndexes = new int[0];
                return;
            }

            var path = adapter.GetIndexPathForItemIndex(this.Frame.SelectedItemsIndexes[0]);

            // A null path means the item has no row, so any table selection is cleared instead.
            if (path == null)
            {
                if (this.View.IndexPathForSelectedRow != null)
                    this.View.DeselectRow(this.View.IndexPathForSelectedRow, false);
                return;
            }

            // The old row is deselected first so that selecting the new path leaves only one row
            // selected.
            if (this.View.IndexPathForSelectedRow != null && !path.Equals(this.View.IndexPathForSelectedRow))
                this.View.DeselectRow(this.View.IndexPathForSelectedRow, false);

            this.View.SelectRow(path, false, UITableViewScrollPosition.None);
        }

        void UpdateMultipleRowsSelection()
        {
			if (!this.View.AllowsMultipleSelection) return;
            
            // UIKit gives null rather than an empty array when no row is selected.
            var selectedPaths = this.View.IndexPathsForSelectedRows ?? new NSIndexPath[0];
            if (this.Frame.SelectedItemsIndexes == null || this.Frame.SelectedItemsIndexes.Length == 0)
            {
                foreach (var path in selectedPaths)
                    this.View.DeselectRow(path, false);
                return;
            }
			
			var adapter = this.View.Source as UITableViewSourceAdapter;
			if (adapter == null)
				return;

            // One path is built per selected item index, in order. For example, indexes [2, 5]
            // give the paths of items 2 and 5; an index the adapter has no row for is left out.
            var paths = new List<NSIndexPath>();
            for (var i = 0; i < this.Frame.SelectedItemsIndexes.Length; i++)
            {
                var path = adapter.GetIndexPathForItemIndex(this.Frame.SelectedItemsIndexes[i]);
                if (path != null)
                    paths.Add(path);
            }

            // Compares the table's selection with the wanted paths. Rows that are not wanted are
            // deselected, rows already selected are dropped from the list, and the rest are
            // selected below. For example, selected rows for items [1, 2] and wanted [2, 5]
            // deselect 1, keep 2 and select 5.
            for (var i = 0; i < selectedPaths.Length; i++)
            {
                var path = selectedPaths[i];
                
                var existing = paths.FirstOrDefault(x => x.Equals(path));
                if (existing == null)
                    this.View.DeselectRow(path, false);
                else
                    paths.Remove(existing);
            }

            foreach (var path in paths)
                this.View.SelectRow(path, false, UITableViewScrollPosition.None);
        }

        void SubscribeOnDataSourceCollectionChanged()
        {
            if (_lastDataSource != null)
            {
                _lastDataSource.CollectionChanged -= OnDataSourceCollectionChanged;
            }
            
            _lastDataSource = this.Frame.DataSource as INotifyCollectionChanged;
            
            if (_lastDataSource == null) return;

            _lastDataSource.CollectionChanged += OnDataSourceCollectionChanged;
        }

        void OnDataSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            this.SheduleRefresh();
        }

        void SheduleRefresh()
        {
            // Reloads right away on the calling thread rather than deferring the reload.
            ReloadViewData();
        }

        void OnDataSourceChanged()
        {
            SubscribeOnDataSourceCollectionChanged();
            ReloadViewData();
        }

        void ReloadViewData()
        {
            // Clears the flag before the early returns, so later selection updates are not blocked
            // even when no reload happens.
            _refreshSheduled = false;
            if (this.View == null)
                return;
			var adapter = this.View.Source as UITableViewSourceAdapter;
			if (adapter == null)
				return;

            adapter.Refresh();
            // Selection is reapplied after the refresh because item-to-path mapping may change
            // with the data.
            UpdateSelectedItemsIndexes();
        }

        void IScrollManager.ScrollToItem(object item, bool animated)
        {
			if (_adapter == null)
				return;
				
            var index = this.Frame.IndexOf(item);
            if (index == -1)
                return;
            // The index path comes straight from the adapter and is passed without a null check.
            this.View.ScrollToRow(_adapter.GetIndexPathForItemIndex(index), UITableViewScrollPosition.None, animated);
        }

        void IScrollManager.ScrollToItem(int index, bool animated)
        {
            if (_adapter == null)
                return;

            this.View.ScrollToRow(_adapter.GetIndexPathForItemIndex(index), UITableViewScrollPosition.None, animated);
        }

        bool IScrollManager.IsItemVisible(object item)
        {
			var adapter = _adapter;
			if (adapter == null)
				return false;

            var index = this.Frame.IndexOf(item);
            if (index == -1)
                return false;

            var path = adapter.GetIndexPathForItemIndex(index);
    
            // Scans the visible rows linearly; Compare returning 0 means the same section and row.
            foreach (var currentPath in this.View.IndexPathsForVisibleRows)
            {
                if (currentPath.Compare(path) == 0)
                    return true;
            }

            return false;
        }

        bool IScrollManager.IsScrolledToEnd()
        {
            // The end is reached when the visible bottom, less the bottom inset, meets the content
            // height. For example, offset 900 plus height 600 minus inset 100 gives 1400, which is
            // at or past a content height of 1400, so the result is true.
            return this.View.ContentOffset.Y + this.View.Bounds.Height - this.View.ContentInset.Bottom >= this.View.ContentSize.Height;
        }

        bool IScrollManager.IsScrolledToStart()
        {
            // Only an exact zero offset counts, so an offset made negative by a top inset reports
            // false.
            return this.View.ContentOffset == new CoreGraphics.CGPoint(0, 0);
        }

        object[] IScrollManager.GetVisibleItems()
        {
            var adapter = _adapter;
            if (adapter == null)
                return new object[0];
            // Returns one item per visible row, in the order the table reports the rows.
            return this.View.IndexPathsForVisibleRows.Select(x => adapter.GetItemAtIndex(x)).ToArray();
        }
    }
}

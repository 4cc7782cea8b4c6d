/*
 * Connects an IListFrame to a UICollectionView. Bind installs a source, either a default
 * UICollectionViewSourceAdapter or one from the frame's ICollectionViewSourceProvider, and
 * registers this binder as the frame's IScrollManager. Changes inside the collection go to the
 * adapter as incremental updates, while a replaced DataSource resubscribes and refreshes the whole
 * view. Scroll calls turn item indices into index paths through the adapter.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using SolmeTix;
using SolmeTix.Presentation.Bindings;
using Foundation;
using UIKit;
using CoreGraphics;

namespace SolmeTix
{
	public class ListFrameWithUICollectionViewBinder : BindingController<UICollectionView, IListFrame>, IScrollManager
	{
		private INotifyCollectionChanged? _lastDataSource;
		private UICollectionViewSourceAdapter? _adapter;
		
		protected override void Bind()
		{
			// Check if frame provides a custom source
			var provider = Frame.As<ICollectionViewSourceProvider>();
			if (provider == null)
				View.Source = _adapter = new UICollectionViewSourceAdapter(Frame, View);
			else
				_adapter = (View.Source = provider.CreateSource(Frame, View)) as UICollectionViewSourceAdapter;
			
			// OnDataSourceChanged below subscribes again, which is harmless because the subscribe
			// step first unhooks the previous collection.
			SubscribeOnDataSourceCollectionChanged();
			Frame.PropertyChanged += OnFramePropertyChanged;
			
			Frame.ExtendBy<IScrollManager>(this);
			
			OnDataSourceChanged();
		}
		
		protected override void Unbind()
		{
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
		
		private void OnFramePropertyChanged(object? sender, PropertyChangedEventArgs args)
		{
			if (args.PropertyName == nameof(IDataSourceProvider.DataSource))
				OnDataSourceChanged();
		}
		
		private void SubscribeOnDataSourceCollectionChanged()
		{
			// Unhooking first means a repeated or replaced DataSource never leaves a stale or
			// doubled handler.
			if (_lastDataSource != null)
				_lastDataSource.CollectionChanged -= OnDataSourceCollectionChanged;
			
			// A DataSource without change notifications leaves _lastDataSource null, so the view
			// then updates only when DataSource itself is replaced.
			_lastDataSource = Frame.DataSource as INotifyCollectionChanged;
			
			if (_lastDataSource == null)
				return;
			
			_lastDataSource.CollectionChanged += OnDataSourceCollectionChanged;
		}
		
		private void OnDataSourceCollectionChanged(object? sender, NotifyCollectionChangedEventArgs args)
		{
			_adapter?.HandleCollectionChanged(args);
		}
		
		private void OnDataSourceChanged()
		{
			SubscribeOnDataSourceCollectionChanged();
			ReloadViewData();
		}
		
		private void ReloadViewData()
		{
			if (View == null)
				return;
			
			var adapter = View.Source as UICollectionViewSourceAdapter;
			if (adapter == null)
				return;
			
			adapter.Refresh();
		}
		
		private UICollectionViewScrollPosition Convert(ScrollPosition position)
		{
			return position switch {
				ScrollPosition.None => UICollectionViewScrollPosition.None,
				ScrollPosition.Start => UICollectionViewScrollPosition.Top | UICollectionViewScrollPosition.Left,
				ScrollPosition.Center => UICollectionViewScrollPosition.CenteredVertically | UICollectionViewScrollPosition.CenteredHorizontally,
				ScrollPosition.End => UICollectionViewScrollPosition.Bottom | UICollectionViewScrollPosition.Right,
				_ => UICollectionViewScrollPosition.None
			};
		}
		
		void IScrollManager.ScrollToItem(object item, ScrollPosition position, bool animated)
		{
			if (_adapter == null)
				return;
			
			// IndexOf returns -1 for an item that is not in the frame, so such an item is ignored.
			var index = Frame.IndexOf(item);
			if (index == -1)
				return;
			
			View.ScrollToItem(
				_adapter.GetIndexPathForItemIndex(index),
				Convert(position),
				animated
			);
		}
		
		/// <summary>
		/// Like the item overload, this does nothing without an adapter; the index is passed unchecked.
		/// </summary>
		void IScrollManager.ScrollToItem(int index, ScrollPosition position, bool animated)
		{
			if (_adapter == null)
				return;

			View.ScrollToItem(
				_adapter!.GetIndexPathForItemIndex(index),
				Convert(position),
				animated
			);
		}
		
		bool IScrollManager.IsItemVisible(object item)
		{
			var adapter = _adapter;
			if (adapter == null)
				return false;
			
			var index = Frame.IndexOf(item);
			if (index == -1)
				return false;
			
			var indexPath = adapter.GetIndexPathForItemIndex(index);
			
			foreach (var visibleIndex in View.IndexPathsForVisibleItems)
			{
				// Compare returns 0 when both paths have the same section and item.
				if (visibleIndex.Compare(indexPath) == 0)
					return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// With content height 1000, bounds height 400 and bottom inset 20, this first holds at
		/// offset 620, the same value that MaxScrollOffset returns.
		/// </summary>
		bool IScrollManager.IsScrolledToEnd()
		{
			// True once the visible bottom edge, less the bottom inset, reaches the content's end.
			return View.ContentOffset.Y + View.Bounds.Height - View.ContentInset.Bottom >= View.ContentSize.Height;
		}
		
		bool IScrollManager.IsScrolledToStart()
		{
			// Only an exact (0,0) offset counts, so a view resting at a negative offset because of
			// a top inset reads as not at the start.
			return View.ContentOffset == new CGPoint(0, 0);
		}
		
		object[] IScrollManager.GetVisibleItems()
		{
			var adapter = _adapter;
			if (adapter == null)
				return new object[0];
			
			return View.IndexPathsForVisibleItems
				.Select(x => adapter.GetItemAtIndex(x))
				.ToArray();
		}
		
		void IScrollManager.ScrollToOffsetAnimated(int offset, float duration)
		{
			// Only the vertical offset is set, and x is reset to 0; the animation is UIKit's
			// standard one.
			View.SetContentOffset(new CGPoint(0.0f, offset), true);
		}

		float IScrollManager.ScrollOffset
		{
			get => (float)View.ContentOffset.Y;
			set => View.ContentOffset = new CGPoint(0.0f, value);
		}

		/// <summary>
		/// Content shorter than the bounds gives a negative value here, for example 300 + 20 - 400
		/// = -80.
		/// </summary>
		float IScrollManager.MaxScrollOffset
		{
			// The offset at which the visible bottom, less the bottom inset, meets the content's end.
			get => (float)(View.ContentSize.Height + View.ContentInset.Bottom - View.Bounds.Height);
		}
	}
}

// Stand-in for the iOS SDK (UIKit): the collection view, its cells and source.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace UIKit
{
	public enum UICollectionElementKindSection
	{
		Header,
		Footer,
	}

	[Flags]
	public enum UICollectionViewScrollPosition : ulong
	{
		None = 0,
		Top = 1 << 0,
		CenteredVertically = 1 << 1,
		Bottom = 1 << 2,
		Left = 1 << 3,
		CenteredHorizontally = 1 << 4,
		Right = 1 << 5,
	}

	/// <summary>
	/// The stand-in lays items out in one column, each as wide as the view and 50 points high (the
	/// flow layout's default item height). ReloadData recycles the displayed cells and clears the
	/// selection, as UIKit does.
	/// </summary>
	public class UICollectionView : UIScrollView
	{
		const int ItemHeight = 50;
		readonly ReuseQueue<UICollectionReusableView> _queue = new ReuseQueue<UICollectionReusableView>();
		readonly List<NSIndexPath> _items = new List<NSIndexPath>();
		readonly Dictionary<NSIndexPath, UICollectionViewCell> _cells = new Dictionary<NSIndexPath, UICollectionViewCell>();
		readonly List<NSIndexPath> _selected = new List<NSIndexPath>();
		UICollectionViewSource _source;

		public UICollectionView()
		{
		}

		public UICollectionView(CGRect frame) : base(frame)
		{
		}

		/// <summary>Setting it reloads the items (UIKit does so on the next layout pass).</summary>
		public UICollectionViewSource Source
		{
			get => _source;
			set
			{
				_source = value;
				ReloadData();
			}
		}

		public bool AllowsSelection { get; set; } = true;

		public bool AllowsMultipleSelection { get; set; }

		public UICollectionViewCell[] VisibleCells => IndexPathsForVisibleItems.Select(p => _cells[p]).ToArray();

		public NSIndexPath[] IndexPathsForVisibleItems => Sorted(_cells.Keys);

		public NSIndexPath[] GetIndexPathsForSelectedItems() => Sorted(_selected);

		public void RegisterClassForCell(Type cellType, string reuseIdentifier) => _queue.Register(cellType, reuseIdentifier);

		/// <summary>A recycled cell (after PrepareForReuse), else a new one of the registered class.</summary>
		public UICollectionReusableView DequeueReusableCell(string reuseIdentifier, NSIndexPath indexPath) =>
			_queue.Dequeue(reuseIdentifier)
			?? throw new InvalidOperationException($"could not dequeue a view with identifier {reuseIdentifier} - must register a class for the identifier");

		/// <summary>The displayed cell, or null when the item is not visible.</summary>
		public UICollectionViewCell CellForItem(NSIndexPath indexPath) =>
			indexPath != null && _cells.TryGetValue(indexPath, out var cell) ? cell : null;

		public void ReloadData()
		{
			foreach (var path in _cells.Keys.ToList())
				Recycle(path);
			_selected.Clear();
			_items.Clear();
			var source = _source;
			var sections = source == null ? 0 : (int)source.NumberOfSections(this);
			for (var s = 0; s < sections; s++)
			{
				var count = (int)source.GetItemsCount(this, s);
				for (var i = 0; i < count; i++)
					_items.Add(NSIndexPath.FromItemSection(i, s));
			}
			ContentSize = new CGSize(Bounds.Width, _items.Count * ItemHeight);
			LayoutContent();
		}

		public void SelectItem(NSIndexPath path, bool animated, UICollectionViewScrollPosition scrollPosition)
		{
			if (path == null)
			{
				_selected.Clear();
				return;
			}
			if (!_items.Contains(path))
				return;
			if (!AllowsMultipleSelection)
				_selected.Clear();
			if (!_selected.Contains(path))
				_selected.Add(path);
			if (scrollPosition != UICollectionViewScrollPosition.None)
				ScrollToItem(path, scrollPosition, animated);
		}

		public void DeselectItem(NSIndexPath path, bool animated) => _selected.Remove(path);

		public void ScrollToItem(NSIndexPath indexPath, UICollectionViewScrollPosition scrollPosition, bool animated)
		{
			var index = _items.IndexOf(indexPath);
			if (index < 0)
				return;
			var position = scrollPosition.HasFlag(UICollectionViewScrollPosition.Top) ? UITableViewScrollPosition.Top
				: scrollPosition.HasFlag(UICollectionViewScrollPosition.CenteredVertically) ? UITableViewScrollPosition.Middle
				: scrollPosition.HasFlag(UICollectionViewScrollPosition.Bottom) ? UITableViewScrollPosition.Bottom : UITableViewScrollPosition.None;
			ScrollRectTo(ItemRect(index), position, animated);
		}

		/// <summary>
		/// Stand-in only: the user taps the item. ShouldHighlightItem is asked first (no means
		/// nothing happens). A selected item in multiple selection goes through ShouldDeselectItem
		/// then ItemDeselected; otherwise ShouldSelectItem, then (single selection) the other
		/// selected item is deselected with ItemDeselected, then the item is selected and
		/// ItemSelected is called. Nothing happens while AllowsSelection is false.
		/// </summary>
		public void SimulateItemTap(NSIndexPath indexPath)
		{
			var source = _source;
			if (!AllowsSelection || !_items.Contains(indexPath) || !source.ShouldHighlightItem(this, indexPath))
				return;
			var cell = CellForItem(indexPath);
			if (cell != null)
				cell.Highlighted = true;
			if (AllowsMultipleSelection && _selected.Contains(indexPath))
			{
				if (source.ShouldDeselectItem(this, indexPath))
				{
					DeselectItem(indexPath, true);
					source.ItemDeselected(this, indexPath);
				}
			}
			else if (source.ShouldSelectItem(this, indexPath))
			{
				if (!AllowsMultipleSelection)
				{
					foreach (var old in _selected.Where(p => !p.Equals(indexPath)).ToList())
					{
						DeselectItem(old, true);
						source.ItemDeselected(this, old);
					}
				}
				SelectItem(indexPath, true, UICollectionViewScrollPosition.None);
				source.ItemSelected(this, indexPath);
			}
			if (cell != null)
				cell.Highlighted = false;
		}

		CGRect ItemRect(int index) => new CGRect(0, index * ItemHeight, Bounds.Width, ItemHeight);

		internal override void LayoutContent()
		{
			for (var i = 0; i < _items.Count; i++)
			{
				var path = _items[i];
				var rect = ItemRect(i);
				var shown = _cells.ContainsKey(path);
				if (IsVisible(rect) && !shown)
				{
					var cell = _source.GetCell(this, path);
					if (cell == null)
						continue;
					_cells[path] = cell;
					cell.Frame = rect;
					if (cell.Superview != this)
						AddSubview(cell);
				}
				else if (!IsVisible(rect) && shown)
				{
					Recycle(path);
				}
			}
		}

		void Recycle(NSIndexPath path)
		{
			var cell = _cells[path];
			_cells.Remove(path);
			cell.RemoveFromSuperview();
			_queue.Add(cell);
		}
	}

	public class UICollectionReusableView : UIView, IReusableView
	{
		public UICollectionReusableView()
		{
		}

		public UICollectionReusableView(CGRect frame) : base(frame)
		{
		}

		protected internal UICollectionReusableView(NativeHandle handle) : base(handle)
		{
		}

		public NSString ReuseIdentifier { get; private set; }

		NSString IReusableView.ReuseId { get => ReuseIdentifier; set => ReuseIdentifier = value; }

		/// <summary>Called by the collection view before it hands the view out again.</summary>
		public virtual void PrepareForReuse()
		{
		}
	}

	public class UICollectionViewCell : UICollectionReusableView
	{
		UIView _contentView;

		public UICollectionViewCell()
		{
		}

		public UICollectionViewCell(CGRect frame) : base(frame)
		{
		}

		public UICollectionViewCell(NativeHandle handle) : base(handle)
		{
		}

		public UIView ContentView => _contentView ??= UITableViewCell.AddContentView(this);

		/// <summary>True while the user's finger is on the cell.</summary>
		public bool Highlighted { get; set; }
	}

	/// <summary>Data source and delegate; the defaults are UIKit's for a method not implemented.</summary>
	public class UICollectionViewSource : NSObject
	{
		public virtual nint NumberOfSections(UICollectionView collectionView) => 1;

		public virtual nint GetItemsCount(UICollectionView collectionView, nint section) => 0;

		public virtual UICollectionViewCell GetCell(UICollectionView collectionView, NSIndexPath indexPath) => null;

		public virtual bool ShouldHighlightItem(UICollectionView collectionView, NSIndexPath indexPath) => true;

		public virtual bool ShouldSelectItem(UICollectionView collectionView, NSIndexPath indexPath) => true;

		public virtual bool ShouldDeselectItem(UICollectionView collectionView, NSIndexPath indexPath) => true;

		public virtual void ItemSelected(UICollectionView collectionView, NSIndexPath indexPath)
		{
		}

		public virtual void ItemDeselected(UICollectionView collectionView, NSIndexPath indexPath)
		{
		}
	}
}

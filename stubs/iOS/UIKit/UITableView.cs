// Stand-in for the iOS SDK (UIKit): the table view, its cells, header/footer views and source.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace UIKit
{
	public enum UITableViewCellAccessory : long
	{
		None,
		DisclosureIndicator,
		Checkmark,
		DetailDisclosureButton,
		DetailButton,
	}

	public enum UITableViewCellSeparatorStyle : long
	{
		None,
		SingleLine,
		SingleLineEtched,
	}

	public enum UITableViewCellStyle : long
	{
		Default,
		Value1,
		Value2,
		Subtitle,
	}

	public enum UITableViewScrollPosition : long
	{
		None,
		Top,
		Middle,
		Bottom,
	}

	/// <summary>
	/// Rows lie one under another with the source's heights, each section between its header and
	/// footer. ReloadData recycles the displayed cells and clears the selection, as UIKit does.
	/// </summary>
	public class UITableView : UIScrollView
	{
		readonly ReuseQueue<UITableViewCell> _cellQueue = new ReuseQueue<UITableViewCell>();
		readonly ReuseQueue<UITableViewHeaderFooterView> _headerFooterQueue = new ReuseQueue<UITableViewHeaderFooterView>();
		readonly List<NSIndexPath> _rows = new List<NSIndexPath>();
		readonly Dictionary<NSIndexPath, CGRect> _rowRects = new Dictionary<NSIndexPath, CGRect>();
		readonly List<CGRect> _headerRects = new List<CGRect>();
		readonly List<CGRect> _footerRects = new List<CGRect>();
		readonly Dictionary<NSIndexPath, UITableViewCell> _cells = new Dictionary<NSIndexPath, UITableViewCell>();
		readonly Dictionary<int, UIView> _headers = new Dictionary<int, UIView>();
		readonly Dictionary<int, UIView> _footers = new Dictionary<int, UIView>();
		readonly List<NSIndexPath> _selected = new List<NSIndexPath>();
		UITableViewSource _source;
		UIView _tableFooterView;
		nfloat _sectionsHeight;

		public UITableView()
		{
		}

		public UITableView(CGRect frame) : base(frame)
		{
		}

		/// <summary>Setting it reloads the table (UIKit does so on the next layout pass).</summary>
		public UITableViewSource Source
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

		public nfloat RowHeight { get; set; } = 44;

		/// <summary>
		/// EstimatedRowHeight is stored but never read in this stub. ReloadData asks the source for
		/// every row's height at once, whereas UIKit can use the estimate for rows not yet shown.
		/// </summary>
		public nfloat EstimatedRowHeight { get; set; }

		public nfloat SectionHeaderHeight { get; set; } = 28;

		public nfloat SectionFooterHeight { get; set; } = 28;

		public UIColor SeparatorColor { get; set; } = new UIColor(0.78f, 0.78f, 0.8f, 1);

		public UITableViewCellSeparatorStyle SeparatorStyle { get; set; } = UITableViewCellSeparatorStyle.SingleLine;

		/// <summary>Placed under the last section; its frame height adds to the content size.</summary>
		public UIView TableFooterView
		{
			get => _tableFooterView;
			set
			{
				_tableFooterView?.RemoveFromSuperview();
				_tableFooterView = value;
				if (value != null)
					AddSubview(value);
				UpdateContentSize();
			}
		}

		public UITableViewCell[] VisibleCells => IndexPathsForVisibleRows.Select(p => _cells[p]).ToArray();

		public NSIndexPath[] IndexPathsForVisibleRows => Sorted(_cells.Keys);

		public NSIndexPath IndexPathForSelectedRow => IndexPathsForSelectedRows?.FirstOrDefault();

		/// <summary>Null when nothing is selected, as UIKit returns nil.</summary>
		public NSIndexPath[] IndexPathsForSelectedRows => _selected.Count == 0 ? null : Sorted(_selected);

		public void RegisterClassForCellReuse(Type cellType, string reuseIdentifier) =>
			_cellQueue.Register(cellType, reuseIdentifier);

		public void RegisterClassForHeaderFooterViewReuse(Type cellType, string reuseIdentifier) =>
			_headerFooterQueue.Register(cellType, reuseIdentifier);

		/// <summary>A recycled cell (after PrepareForReuse), else a new one of the registered class, else null.</summary>
		public UITableViewCell DequeueReusableCell(string identifier) => _cellQueue.Dequeue(identifier);

		public UITableViewCell DequeueReusableCell(string reuseIdentifier, NSIndexPath indexPath) =>
			_cellQueue.Dequeue(reuseIdentifier)
			?? throw new InvalidOperationException($"unable to dequeue a cell with identifier {reuseIdentifier} - must register a class for the identifier");

		public UITableViewHeaderFooterView DequeueReusableHeaderFooterView(string reuseIdentifier) =>
			_headerFooterQueue.Dequeue(reuseIdentifier);

		/// <summary>The displayed cell, or null when the row is not visible.</summary>
		public UITableViewCell CellAt(NSIndexPath ns) => ns != null && _cells.TryGetValue(ns, out var cell) ? cell : null;

		public UITableViewHeaderFooterView GetHeaderView(nint section) => _headers.GetValueOrDefault((int)section) as UITableViewHeaderFooterView;

		public UITableViewHeaderFooterView GetFooterView(nint section) => _footers.GetValueOrDefault((int)section) as UITableViewHeaderFooterView;

		public void ReloadData()
		{
			foreach (var path in _cells.Keys.ToList())
				Recycle(_cells, path);
			foreach (var section in _headers.Keys.ToList())
				Recycle(_headers, section);
			foreach (var section in _footers.Keys.ToList())
				Recycle(_footers, section);
			_selected.Clear();
			_rows.Clear();
			_rowRects.Clear();
			_headerRects.Clear();
			_footerRects.Clear();

			var source = _source;
			var sections = source == null ? 0 : (int)source.NumberOfSections(this);
			var rowCounts = Enumerable.Range(0, sections).Select(s => (int)source.RowsInSection(this, s)).ToList();
			nfloat y = 0;
			for (var s = 0; s < sections; s++)
			{
				_headerRects.Add(NextRect(ref y, source.GetHeightForHeader(this, s)));
				for (var r = 0; r < rowCounts[s]; r++)
				{
					var path = NSIndexPath.FromRowSection(r, s);
					_rows.Add(path);
					_rowRects[path] = NextRect(ref y, source.GetHeightForRow(this, path));
				}
				_footerRects.Add(NextRect(ref y, source.GetHeightForFooter(this, s)));
			}
			_sectionsHeight = y;
			UpdateContentSize();
			LayoutContent();
		}

		public void SelectRow(NSIndexPath indexPath, bool animated, UITableViewScrollPosition scrollPosition)
		{
			if (indexPath == null)
			{
				_selected.Clear();
				return;
			}
			if (!_rowRects.ContainsKey(indexPath))
				return;
			if (!AllowsMultipleSelection)
				_selected.Clear();
			if (!_selected.Contains(indexPath))
				_selected.Add(indexPath);
			if (scrollPosition != UITableViewScrollPosition.None)
				ScrollToRow(indexPath, scrollPosition, animated);
		}

		public void DeselectRow(NSIndexPath indexPath, bool animated) => _selected.Remove(indexPath);

		/// <summary>
		/// An index path that the table does not hold is ignored in this stub, while UIKit raises
		/// an exception for an invalid one.
		/// </summary>
		public void ScrollToRow(NSIndexPath indexPath, UITableViewScrollPosition atScrollPosition, bool animated)
		{
			if (indexPath != null && _rowRects.TryGetValue(indexPath, out var rect))
				ScrollRectTo(rect, atScrollPosition, animated);
		}

		/// <summary>
		/// Stand-in only: the user taps the row. Single selection: the other selected row goes
		/// through WillDeselectRow and is deselected, then the row is selected and RowSelected is
		/// called. Multiple selection: a tap on a selected row goes through WillDeselectRow and
		/// deselects it. Nothing happens while AllowsSelection is false.
		/// </summary>
		public void SimulateRowTap(NSIndexPath indexPath)
		{
			var source = _source;
			if (!AllowsSelection || source == null || !_rowRects.ContainsKey(indexPath))
				return;
			if (AllowsMultipleSelection && _selected.Contains(indexPath))
			{
				Deselect(source, indexPath);
				return;
			}
			if (!AllowsMultipleSelection)
				foreach (var old in _selected.Where(p => !p.Equals(indexPath)).ToList())
					Deselect(source, old);
			// Unlike a tap in UIKit, this makes no WillSelectRow call, and no RowDeselected call
			// for the rows it deselects. This stub's source has neither method.
			SelectRow(indexPath, true, UITableViewScrollPosition.None);
			source.RowSelected(this, indexPath);
		}

		/// <summary>Stand-in only: the user taps the accessory button of a displayed row.</summary>
		public void SimulateAccessoryTap(NSIndexPath indexPath)
		{
			if (CellAt(indexPath) != null)
				_source?.AccessoryButtonTapped(this, indexPath);
		}

		void Deselect(UITableViewSource source, NSIndexPath indexPath)
		{
			var path = source.WillDeselectRow(this, indexPath);
			if (path != null)
				DeselectRow(path, true);
		}

		CGRect NextRect(ref nfloat y, nfloat height)
		{
			var rect = new CGRect(0, y, Bounds.Width, height);
			y += height;
			return rect;
		}

		void UpdateContentSize()
		{
			var footer = _tableFooterView?.Frame.Height ?? 0;
			if (_tableFooterView != null)
				_tableFooterView.Frame = new CGRect(0, _sectionsHeight, Bounds.Width, footer);
			ContentSize = new CGSize(Bounds.Width, _sectionsHeight + footer);
		}

		internal override void LayoutContent()
		{
			var source = _source;
			if (source == null)
				return;
			for (var s = 0; s < _headerRects.Count; s++)
			{
				ShowSectionView(_headers, s, _headerRects[s], true);
				ShowSectionView(_footers, s, _footerRects[s], false);
			}
			foreach (var path in _rows)
			{
				var rect = _rowRects[path];
				var shown = _cells.ContainsKey(path);
				if (IsVisible(rect) && !shown)
				{
					// A null cell leaves the row empty in this stub, whereas UIKit throws when the
					// data source returns no cell. UIKit also calls WillDisplay for each cell,
					// which is not done here.
					var cell = source.GetCell(this, path);
					if (cell != null)
						Place(_cells[path] = cell, rect);
				}
				else if (!IsVisible(rect) && shown)
				{
					Recycle(_cells, path);
				}
			}
		}

		void ShowSectionView(Dictionary<int, UIView> shown, int section, CGRect rect, bool header)
		{
			var visible = rect.Height > 0 && IsVisible(rect);
			if (visible && !shown.ContainsKey(section))
			{
				var view = header ? _source.GetViewForHeader(this, section) : _source.GetViewForFooter(this, section);
				if (view == null)
					return;
				Place(shown[section] = view, rect);
				if (header)
					_source.WillDisplayHeaderView(this, view, section);
				else
					_source.WillDisplayFooterView(this, view, section);
			}
			else if (!visible && shown.ContainsKey(section))
			{
				Recycle(shown, section);
			}
		}

		void Place(UIView view, CGRect rect)
		{
			view.Frame = new CGRect(0, rect.Y, Bounds.Width, rect.Height);
			if (view.Superview != this)
				AddSubview(view);
		}

		void Recycle<TKey, TView>(Dictionary<TKey, TView> shown, TKey key) where TView : UIView
		{
			var view = shown[key];
			shown.Remove(key);
			view.RemoveFromSuperview();
			if (view is UITableViewCell cell)
				_cellQueue.Add(cell);
			else if (view is UITableViewHeaderFooterView headerFooter)
				_headerFooterQueue.Add(headerFooter);
		}

		internal override void OnScrolled() => _source?.Scrolled(this);

		internal override void OnDraggingEnded(bool willDecelerate) => _source?.DraggingEnded(this, willDecelerate);

		internal override void OnDecelerationStarted() => _source?.DecelerationStarted(this);

		internal override void OnDecelerationEnded() => _source?.DecelerationEnded(this);
	}

	public class UITableViewCell : UIView, IReusableView
	{
		UIView _contentView;

		public UITableViewCell()
		{
		}

		public UITableViewCell(CGRect frame) : base(frame)
		{
		}

		public UITableViewCell(NativeHandle handle) : base(handle)
		{
		}

		/// <summary>
		/// The style is ignored in this stub. UIKit uses it to lay out the cell's built-in labels,
		/// which this stub lacks.
		/// </summary>
		public UITableViewCell(UITableViewCellStyle style, NSString reuseIdentifier)
		{
			ReuseIdentifier = reuseIdentifier;
		}

		public UITableViewCell(UITableViewCellStyle style, string reuseIdentifier) : this(style, (NSString)reuseIdentifier)
		{
		}

		public UITableViewCell(NSCoder coder)
		{
		}

		protected UITableViewCell(NSObjectFlag t)
		{
		}

		public NSString ReuseIdentifier { get; private set; }

		NSString IReusableView.ReuseId { get => ReuseIdentifier; set => ReuseIdentifier = value; }

		public UITableViewCellAccessory Accessory { get; set; }

		public UIView ContentView => _contentView ??= AddContentView(this);

		/// <summary>Called by the table before it hands the cell out again.</summary>
		public virtual void PrepareForReuse()
		{
		}

		internal static UIView AddContentView(UIView parent)
		{
			var view = new UIView(parent.Bounds);
			parent.AddSubview(view);
			return view;
		}
	}

	public class UITableViewHeaderFooterView : UIView, IReusableView
	{
		UIView _contentView;

		public UITableViewHeaderFooterView()
		{
		}

		protected internal UITableViewHeaderFooterView(NativeHandle handle) : base(handle)
		{
		}

		public NSString ReuseIdentifier { get; private set; }

		NSString IReusableView.ReuseId { get => ReuseIdentifier; set => ReuseIdentifier = value; }

		public UIView ContentView => _contentView ??= UITableViewCell.AddContentView(this);

		public virtual void PrepareForReuse()
		{
		}
	}

	/// <summary>Data source and delegate; the defaults are UIKit's for a method not implemented.</summary>
	public class UITableViewSource : NSObject
	{
		public virtual nint NumberOfSections(UITableView tableView) => 1;

		public virtual nint RowsInSection(UITableView tableview, nint section) => 0;

		public virtual UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath) => null;

		public virtual nfloat GetHeightForRow(UITableView tableView, NSIndexPath indexPath) => tableView.RowHeight;

		public virtual nfloat GetHeightForHeader(UITableView tableView, nint section) => 0;

		public virtual nfloat GetHeightForFooter(UITableView tableView, nint section) => 0;

		public virtual UIView GetViewForHeader(UITableView tableView, nint section) => null;

		public virtual UIView GetViewForFooter(UITableView tableView, nint section) => null;

		public virtual void WillDisplayHeaderView(UITableView tableView, UIView headerView, nint section)
		{
		}

		public virtual void WillDisplayFooterView(UITableView tableView, UIView footerView, nint section)
		{
		}

		public virtual void RowSelected(UITableView tableView, NSIndexPath indexPath)
		{
		}

		public virtual NSIndexPath WillDeselectRow(UITableView tableView, NSIndexPath indexPath) => indexPath;

		public virtual void AccessoryButtonTapped(UITableView tableView, NSIndexPath indexPath)
		{
		}

		public virtual void Scrolled(UIScrollView scrollView)
		{
		}

		public virtual void DraggingEnded(UIScrollView scrollView, bool willDecelerate)
		{
		}

		public virtual void DecelerationStarted(UIScrollView scrollView)
		{
		}

		public virtual void DecelerationEnded(UIScrollView scrollView)
		{
		}
	}
}

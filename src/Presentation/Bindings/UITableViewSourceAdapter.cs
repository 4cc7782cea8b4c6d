/*
 * Presents an IListFrame's items in a UITableView. Items are grouped into sections by category,
 * and each row maps back to a flat item index. Cells and header or footer views are dequeued by
 * style strings that the frame supplies, and are then bound to their items. Taps, accessory taps,
 * long presses and selection changes are passed on to the frame and reflected in its
 * SelectedItemsIndexes. Row and header heights are measured with one cached prototype view per
 * style. Scrolling to the end asks a virtually scrollable frame for the next page. The adapter
 * works on its own copy of the data source, so Refresh must be called after that source changes.
 */
using CoreGraphics;
using SolmeTix.Presentation.Frames.Extentions;
using Foundation;
using UIKit;
using System.Collections.Generic;
using System;
using System.Linq;

namespace SolmeTix.Presentation.Bindings
{
    public class UITableViewSourceAdapter : UITableViewSource
	{
		/// <summary>
		/// One table section: the flat data-source indexes of its items in row order, its category
		/// (which may be null), and its position in _sections.
		/// </summary>
		protected class Section
		{
            public readonly List<int> ItemIndexes = new List<int>();
			public string Category;
			public int Index;
		}

		private class CellInfo
		{
			public IBindableCell BindableCell;
		}

		private class HeaderFooterInfo
		{
			public UIView View;
		}

		public const string DEFAULT_IDENTIFIER = "default";
		private IListFrame _frame;
		private List<Section> _sections;
		private readonly HashSet<int> _indexes = new HashSet<int>();
		private List<object> _dataSource;
		/// <summary>
		/// For each flat item index, the index path CollectSections placed it at; this is the
		/// inverse of GetItemIndex.
		/// </summary>
		private List<NSIndexPath> _paths = new List<NSIndexPath>();
		private UITableView _tableView;
		private UIColor _separatorColor;
		private Dictionary<string, HeaderFooterInfo> _cachedHeaderFooterViewsForCalculation = new Dictionary<string, HeaderFooterInfo>();
		private Dictionary<string, CellInfo> _cachedCellsForCalculations = new Dictionary<string, CellInfo>();
		/// <summary>
		/// Set while a prototype view is being dequeued for measuring, so that any height callback
		/// running during that dequeue returns the table's default height instead of measuring
		/// again.
		/// </summary>
		private volatile bool _skipHeightCalculation;

		public virtual bool SelectionEnabled { get; set; }

		public UITableView TableView => _tableView;

		public UITableViewSourceAdapter(IListFrame frame, UITableView tableView)
		{
			_frame = frame;
			_tableView = tableView;
			// The data source is copied so that row mappings stay valid until Refresh runs; a null
			// data source gives an empty table.
			_dataSource = new List<object>(_frame.DataSource == null ? Enumerable.Empty<object>() : _frame.DataSource.Cast<object>());
			_sections = new List<Section>();
			_paths = new List<NSIndexPath>();
			_separatorColor = tableView.SeparatorColor;

			CollectSections();
		}

		private void OnCellClicked(UITapGestureRecognizer recognizer)
		{
			_frame.ItemClick(recognizer.View.GetBindedFrame());
		}

		private void OnCellLongClicked(UILongPressGestureRecognizer recognizer)
		{
			_frame.ItemLongClick(recognizer.View.GetBindedFrame());
		}

		/// <summary>
		/// Rebuilds the copy, the sections and the paths, then reloads the table; the cached
		/// measuring prototypes are kept.
		/// </summary>
		public void Refresh()
		{
			_dataSource = new List<object>(_frame.DataSource == null ? Enumerable.Empty<object>() : _frame.DataSource.Cast<object>());
			_sections.Clear();
			CollectSections();
			_tableView.ReloadData();
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
			{
				_sections.Clear();
				_paths.Clear();
				_tableView.Source = null;
				_frame = null;
				_tableView = null;
			}
		}

		/// <summary>
		/// Measures each row with a prototype cell of the item's type. The prototype is dequeued
		/// once per type, without an index path, and reused after that. A type whose cell is not an
		/// IBindableCell is cached as null, so it keeps falling back to RowHeight without being
		/// dequeued again.
		/// </summary>
		public override nfloat GetHeightForRow(UITableView tableView, NSIndexPath indexPath)
		{
			if (_skipHeightCalculation)
			{
				return tableView.RowHeight;
			}
			var itemIndex = GetItemIndex(indexPath);
			var item = _dataSource[itemIndex];
			var cellType = GetItemType(item);

			IBindableCell bindableCell;

			CellInfo info;
			if (!_cachedCellsForCalculations.TryGetValue(cellType, out info) )
			{
				_skipHeightCalculation = true;
				var cell = tableView.DequeueReusableCell(cellType);
				_skipHeightCalculation = false;
				bindableCell = cell as IBindableCell;
				_cachedCellsForCalculations[cellType] = new CellInfo() { BindableCell = bindableCell};
			}
			else
			{
				bindableCell = info.BindableCell;
			}

			if (bindableCell != null)
			{
				return bindableCell.CalculateHeight(item, tableView.Frame.Width);
			}

			return tableView.RowHeight;
		}

		public override UITableViewCell GetCell(UITableView tableView, NSIndexPath indexPath)
		{
			var itemIndex = GetItemIndex(indexPath);
			var item = _dataSource[itemIndex];
			var cellType = GetItemType(item);

			var cell = _tableView.DequeueReusableCell(cellType, indexPath);

			// Recognizers are added only when the table does not handle selection itself, and only
			// once per cell, because a reused cell keeps the ones it already has.
			if (!tableView.AllowsSelection && cell.GestureRecognizers == null)
			{
				cell.GestureRecognizers = new UIGestureRecognizer[] { new UITapGestureRecognizer(OnCellClicked), new UILongPressGestureRecognizer(OnCellLongClicked) };
			}
			// The cell gets its position both within its section and within the whole table.
			cell.BindFrame(item);

			(cell as IBindableCell)?.Update(GetItemPosition(indexPath), GetTablePosition(indexPath));
			return cell;
		}

		public override UIView GetViewForHeader(UITableView tableView, nint section)
		{
			return GetHeaderFooterView(tableView, section, UICollectionElementKindSection.Header);
		}

		public override UIView GetViewForFooter(UITableView tableView, nint section)
		{
			return GetHeaderFooterView(tableView, section, UICollectionElementKindSection.Footer);
		}

		public override void WillDisplayHeaderView(UITableView tableView, UIView headerView, nint section)
		{
			(headerView as IBindableHeaderFooterView)?.OnWillDisplay();
		}

		public override void WillDisplayFooterView(UITableView tableView, UIView footerView, nint section)
		{
			(footerView as IBindableHeaderFooterView)?.OnWillDisplay();
		}

		public override nfloat GetHeightForHeader(UITableView tableView, nint section)
		{
			return GetHeightForHeaderFooterView(tableView, section, UICollectionElementKindSection.Header);
		}

		public override nfloat GetHeightForFooter(UITableView tableView, nint section)
		{
			return GetHeightForHeaderFooterView(tableView, section, UICollectionElementKindSection.Footer);
		}

		/// <summary>
		/// Returns 0 when the table has no real sections or the section has no category, so a plain
		/// list shows no headers or footers.
		/// </summary>
		private nfloat GetHeightForHeaderFooterView(UITableView tableView, nint section, UICollectionElementKindSection kind)
		{
			if (!HaveSections)
			{
				return 0;
			}

			if (_skipHeightCalculation)
			{
				return kind == UICollectionElementKindSection.Header ? tableView.SectionHeaderHeight : tableView.SectionFooterHeight;
			}

			var category = GetSectionCategory((int)section);
			if (category.IsNullOrEmpty())
			{
				return 0;
			}

			var key = ConvertCategoryToHeaderFooterReusableIdentifier(category, kind);
			IBindableHeaderFooterView bindable;
			HeaderFooterInfo info;
			if (!_cachedHeaderFooterViewsForCalculation.TryGetValue(key, out info))
			{
				_skipHeightCalculation = true;
				var headerView = GetOrCreateHeaderFooterView(tableView, category, kind);
				_skipHeightCalculation = false;
				bindable = headerView as IBindableHeaderFooterView;
				_cachedHeaderFooterViewsForCalculation[key] = new HeaderFooterInfo() { View = headerView };
			}
			else
			{
				bindable = info.View as IBindableHeaderFooterView;
			}

			if (bindable != null)
			{
				return bindable.CalculateHeight(tableView, category, kind, tableView.Frame.Width);
			}

			if (kind == UICollectionElementKindSection.Header)
			{
				return tableView.SectionHeaderHeight;
			}

			return tableView.SectionFooterHeight;
		}

		private UIView GetHeaderFooterView(UITableView tableView, nint section, UICollectionElementKindSection kind)
		{
			if (!HaveSections)
			{
				return null;
			}

			var sections = _sections;
			if (sections.IsNullOrEmpty())
			{
				return null;
			}

			// ElementAtOrDefault returns null for an out-of-range section instead of throwing.
			var s = sections.ElementAtOrDefault((int)section);
			if (s == null)
			{
				return null;
			}

			var view = GetOrCreateHeaderFooterView(tableView, s.Category, kind);

			var bindable = view as IBindableHeaderFooterView;
			if (bindable == null)
			{
				return view;
			}

			bindable.BindSection(tableView, this, s.Category, s.Index, kind);
			return view;
		}

		protected virtual UIView GetOrCreateHeaderFooterView(UITableView tableView, string cat , UICollectionElementKindSection kind)
		{
			return tableView.DequeueReusableHeaderFooterView(ConvertCategoryToHeaderFooterReusableIdentifier(cat, kind));
		}

		/// <summary>
		/// The base version ignores kind, so a header and a footer of the same category share one
		/// reuse identifier and one cached measuring view.
		/// </summary>
		protected virtual string ConvertCategoryToHeaderFooterReusableIdentifier(string category, UICollectionElementKindSection kind)
		{
			return _frame.GetCategoryStyle(category);
		}

		public override nint NumberOfSections(UITableView tableView)
		{
			return _sections.Count;
		}

		public override nint RowsInSection(UITableView tableview, nint section)
		{
			return _sections[(int)section].ItemIndexes.Count;
		}

		/// <summary>
		/// Groups items by category in first-seen order, not in contiguous runs. For example,
		/// categories A, B, A give section 0 = items [0, 2] and section 1 = [1], and their paths
		/// are (row 0, section 0), (row 0, section 1) and (row 1, section 0). _sections must be
		/// empty on entry, because new section indexes come from its count.
		/// </summary>
		private void CollectSections()
		{
			Dictionary<string, Section> indices = new Dictionary<string, Section>();
			_paths = new List<NSIndexPath>();
			for (var itemIndex = 0; itemIndex < _dataSource.Count; itemIndex++)
			{
				var item = _dataSource[itemIndex];
				var cat = _frame.GetItemCategory(item);
				// A null category is looked up under the key "NULL", but the section itself keeps
				// the null category.
				var section = indices.GetOrDefault((cat ?? "NULL"));
				if (section == null)
				{
					section = new Section() { Index = _sections.Count, Category = cat };
					_sections.Add(section);
					indices[(cat ?? "NULL")] = section;
				}

				section.ItemIndexes.Add(itemIndex);
				_paths.Add(NSIndexPath.FromItemSection(section.ItemIndexes.Count - 1, section.Index));
			}

			// When separators are enabled, an empty table hides them by making their color clear,
			// and the color captured at construction is restored once items exist.
			if (_tableView.SeparatorStyle != UITableViewCellSeparatorStyle.None)
			{
				if (_sections.Count == 0)
				{
					_tableView.SeparatorColor = UIColor.Clear;
				}
				else
				{
					_tableView.SeparatorColor = _separatorColor;
				}
			}
		}

		/// <summary>
		/// Converts a row back to its flat data-source index; it throws for a path outside the
		/// current sections.
		/// </summary>
		public int GetItemIndex(NSIndexPath indexPath)
		{
			return _sections[indexPath.Section].ItemIndexes[indexPath.Row];
		}

        public NSIndexPath GetIndexPathForItemIndex(int index)
        {
            // Returns null for an index past the end; a negative index throws.
            if (index >= _paths.Count)
            {
                return null;
            }
            return _paths[index];
        }

        public object GetItemAtIndex(NSIndexPath indexPath)
        {
            return _dataSource[GetItemIndex(indexPath)];
        }

        public object GetItemAtIndex(int index)
        {
            return _dataSource[index];
        }

        public string GetSectionCategory(int section)
        {
            // Only an empty table is guarded against; a section number out of range throws.
            if (_sections.Count == 0)
            {
                return null;
            }
            return _sections[section].Category;
        }

		public bool HaveSections
		{
			get
			{
				if (_sections == null)
				{
					return false;
				}
				if (_sections.Count == 0)
				{
					return false;
				}
				// A single section with a null category counts as a plain list, so no header or
				// footer space is reserved.
				return _sections.Count > 1 || (_sections.Count == 1 && _sections[0].Category != null);
			}
		}

		/// <summary>
		/// For example, a three-row section gives First, Middle and Last, and a one-row section
		/// gives Unique.
		/// </summary>
		public ItemPositionEnum GetItemPosition(NSIndexPath indexPath)
		{
			var s = _sections[indexPath.Section];
			if (s.ItemIndexes.Count == 1)
			{
				return ItemPositionEnum.Unique;
			}

			if (indexPath.Row == 0)
			{
				return ItemPositionEnum.First;
			}

			if (indexPath.Row == s.ItemIndexes.Count - 1)
			{
				return ItemPositionEnum.Last;
			}

			return ItemPositionEnum.Middle;
		}

		/// <summary>
		/// This is the same idea across the whole table. First applies only to row 0 of section 0,
		/// and Last only to the final row of the last section. Unique needs a single row in a
		/// single section.
		/// </summary>
		public ItemPositionEnum GetTablePosition(NSIndexPath indexPath)
		{
			var s = _sections[indexPath.Section];
			if (s.ItemIndexes.Count == 1 && _sections.Count == 1)
			{
				return ItemPositionEnum.Unique;
			}

			if  (indexPath.Row == 0 && indexPath.Section == 0)
			{
				return ItemPositionEnum.First;
			}

			if (indexPath.Row == s.ItemIndexes.Count - 1 && indexPath.Section == _sections.Count - 1)
			{
				return ItemPositionEnum.Last;
			}

			return ItemPositionEnum.Middle;
		}


		public string GetItemType(object item)
		{
			return _frame.GetItemType(item);
		}

		public bool IsAnimating { get; private set; }
		public bool LoadingNextPage { get; private set; }
		public bool ForceScrollDown { get; private set; }

		public override void AccessoryButtonTapped(UITableView tableView, NSIndexPath indexPath)
		{
			// Only detail-disclosure accessories count. The item is reported as clicked, then its
			// row is deselected and its index is dropped from the frame's selection.
			if (tableView.CellAt(indexPath).Accessory == UITableViewCellAccessory.DetailDisclosureButton)
			{
				_frame.ItemClick(GetItemAtIndex(indexPath));

				var itemIndex = GetItemIndex(indexPath);
				if (_frame != null)
				{
					tableView.DeselectRow(indexPath, false);
					_frame.SelectedItemsIndexes = _frame.SelectedItemsIndexes.Where(x => (x != itemIndex)).ToArray();
				}
			}
		}

		public override void RowSelected(UITableView tableView, NSIndexPath indexPath)
		{
			if (_sections.Count == 0)
			{
				return;
			}
			// Outside selection mode, a tap reports a click while the item is briefly the only
			// selected index, then deselects the row and sets the selection to null.
			if (!SelectionEnabled && _frame != null)
            {
                var itemIndex = GetItemIndex(indexPath);
                _frame.SelectedItemsIndexes = new int[] { itemIndex };
				_frame.ItemClick(_frame.GetItemAtIndex(itemIndex));
                tableView.DeselectRow(indexPath, false);
                _frame.SelectedItemsIndexes = null;
            }
			else
            {
				var itemIndex = GetItemIndex(indexPath);

                if (tableView.AllowsMultipleSelection)
                {
                    // In multiple selection the index is added to the existing selection;
                    // otherwise it replaces the selection.
                    _frame.SelectedItemsIndexes = _frame.SelectedItemsIndexes.AppendItem(itemIndex).ToArray();
                }
				else
				{
					_frame.SelectedItemsIndexes = new int[] { itemIndex };
				}
				_frame.ItemClick(_frame.GetItemAtIndex(itemIndex));
            }
		}

		public override NSIndexPath WillDeselectRow(UITableView tableView, NSIndexPath indexPath)
		{
			tableView.DeselectRow(indexPath, false);

			var itemIndex = GetItemIndex(indexPath);
			// Where removes every occurrence of the index, so a duplicated index is cleared in one
			// step.
			_frame.SelectedItemsIndexes = _frame.SelectedItemsIndexes.Where(x => (x != itemIndex)).ToArray();
			return indexPath;
		}

		public override void DecelerationEnded(UIScrollView scrollView)
		{
			IsAnimating = false;
		}

		public override void DecelerationStarted(UIScrollView scrollView)
		{
			IsAnimating = true;
		}

		/// <summary>
		/// After a drag that started a page load, if the content stops short of its end by less
		/// than the footer's height, the view scrolls so the content's bottom meets the view's
		/// bottom. Example: content height 1000, bounds height 600, offset 370 and bottom inset 0
		/// give currentOffset 970 and delta 30; with a footer 44 high, the offset becomes 400.
		/// </summary>
		public override void DraggingEnded(UIScrollView scrollView, bool willDecelerate)
		{
			if (ForceScrollDown)
			{
				ForceScrollDown = false;
				var tbl = scrollView as UITableView;
				if (tbl.TableFooterView == null)
				{
					return;
				}

				if (IsAnimating || willDecelerate)
				{
					return;
				}

				// currentOffset is the content y at the visible bottom edge, less the bottom
				// inset.
				var currentOffset = scrollView.ContentOffset.Y + scrollView.Bounds.Height - scrollView.ContentInset.Bottom;
				var maximumOffset = scrollView.ContentSize.Height;

				if (currentOffset <= maximumOffset)
				{
					var delta = maximumOffset - currentOffset;
					if (delta < tbl.TableFooterView.Bounds.Height)
					{
						scrollView.SetContentOffset(new CGPoint(scrollView.ContentOffset.X, scrollView.ContentSize.Height - scrollView.Bounds.Height), true);
					}
				}
			}

		}

		/// <summary>
		/// Asks for the next page once the visible bottom reaches the end of the content.
		/// LoadingNextPage blocks further requests until NextPageLoaded fires.
		/// </summary>
		public override void Scrolled(UIScrollView scrollView)
		{
			if (LoadingNextPage)
			{
				return;
			}
			var virtualScrollable = _frame.AsVirtuallyScrollable();
			if (virtualScrollable == null || !virtualScrollable.Enabled)
			{
				return;
			}
			var currentOffset = scrollView.ContentOffset.Y + scrollView.Bounds.Height - scrollView.ContentInset.Bottom;
			var maximumOffset = scrollView.ContentSize.Height;

			if (currentOffset < maximumOffset)
			{
				return;
			}
			// complete is declared before it is assigned so the lambda can unsubscribe itself,
			// which means each request handles exactly one completion.
			Action<bool> complete = null;
			LoadingNextPage = true;
			ForceScrollDown = true;
			complete = hasNewRows =>
			{
				virtualScrollable.NextPageLoaded -= complete;
				ForceScrollDown = false;
				LoadingNextPage = false;
			};
			virtualScrollable.NextPageLoaded += complete;
			virtualScrollable.RequestNextPage();
		}
	}
}

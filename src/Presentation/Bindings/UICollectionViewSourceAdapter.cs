/*
 * Collection view source for a list frame. It copies the frame's items into a private list and
 * groups them into sections by the frame's item category, in order of first appearance. Each
 * section keeps data-source indexes, and a parallel list maps each data-source index to its index
 * path, so lookups work both ways. Cells are dequeued by the frame's item type, bound through
 * FrameBinder and, when bindable, told their place in section and table. Selection edits the
 * frame's SelectedItemsIndexes, and ManagedCollectionViewCell hooks may veto selection and
 * highlighting.
 */
using SolmeTix.Presentation.Bindings;
using System;
using System.Collections.Generic;
using System.Linq;
using UIKit;
using Foundation;
using System.ComponentModel;
using System.Collections.Specialized;

namespace SolmeTix.Presentation.Bindings
{
    public class UICollectionViewSourceAdapter : UICollectionViewSource
    {
        IListFrame _frame;
        List<Section> _sections;
        /// <summary>
        /// A snapshot of the frame's items; later changes to the frame's data source show only
        /// after Refresh.
        /// </summary>
        List<object> _dataSource;
        UIView _emptyTableContentView;

        public UICollectionView CollectionView { get; }

        public UICollectionViewSourceAdapter(IListFrame frame, UICollectionView collectionView)
        {
            this._frame = frame;
            this.CollectionView = collectionView;

            _dataSource = new List<object>(frame.DataSource == null ? Enumerable.Empty<object>() : frame.DataSource.Cast<object>());
            _sections = new List<Section>();

            _paths = new List<NSIndexPath>();

            // The placeholder must exist before CollectSections, which sets its Hidden state;
            // subclasses can supply their own through the virtual factory.
            _emptyTableContentView = CreateEmptyContentView();
            _emptyTableContentView.Hidden = true;

            CollectSections();

            collectionView.AddSubview(_emptyTableContentView);
        }

        public void Refresh()
        {
            // Takes a fresh copy of the frame's items (none for a null data source, as in the
            // constructor), then rebuilds the sections and paths before reloading the view.
            _dataSource = new List<object>(_frame.DataSource == null ? Enumerable.Empty<object>() : _frame.DataSource.Cast<object>());
            // CollectSections appends and numbers new sections from _sections.Count, so the old
            // sections must be cleared first or the indexes would continue from the old count.
            _sections.Clear();
            CollectSections();
            CollectionView.ReloadData();
        }

        /// <summary>
        /// Any change of the collection rebuilds the sections and reloads the view.
        /// </summary>
        public void HandleCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            Refresh();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                _sections.Clear();
                _paths.Clear();

                _frame = null;
            }
        }

        public override nint NumberOfSections(UICollectionView collectionView)
        {
            return _sections.Count;
        }

        public override nint GetItemsCount(UICollectionView collectionView, nint section)
        {
            return _sections[(int)section].ItemIndexes.Count;
        }

        public override UICollectionViewCell GetCell(UICollectionView collectionView, NSIndexPath indexPath)
        {
            // The path leads to a data-source index, and that item's type is the reuse identifier,
            // so UIKit needs a cell registered for every type the frame returns.
            var itemIndex = GetItemIndex(indexPath);
            var item = _dataSource[itemIndex];
            var itemType = GetItemType(item);

            UICollectionViewCell cell = (UICollectionViewCell)CollectionView.DequeueReusableCell(itemType, indexPath);
            FrameBinder.Bind(cell, item);

            (cell as IBindableCell)?.Update(GetItemPosition(indexPath), GetTablePosition(indexPath));
            return cell;
        }

        void CollectSections()
        {
            // Example: categories A, B, A give section A (index 0, items 0 and 2) and section B
            // (index 1, item 1), with paths item 0 section 0, item 0 section 1 and item 1 section
            // 0. A null category is keyed as "NULL", while its section keeps null as Category.
            var keyValue = new Dictionary<string, Section>();
            _paths = new List<NSIndexPath>();

            for (int index = 0; index < _dataSource.Count; index++)
            {
                string category = _frame.GetItemCategory(_dataSource[index]);
                var section = keyValue.GetOrDefault(category ?? "NULL");
                if (section == null)
                {
                    section = new Section()
                    {
                        Index = _sections.Count,
                        Category = category
                    };
                    _sections.Add(section);
                    keyValue[category ?? "NULL"] = section;
                }
                section.ItemIndexes.Add(index);
                // The item number is the position inside the section, read after the add, hence
                // Count - 1; _paths stays in data-source order.
                _paths.Add(NSIndexPath.FromItemSection(section.ItemIndexes.Count - 1, section.Index));
            }

            // With no items there are no sections, so the placeholder is shown and raised above
            // the cells.
            if (_sections.Count == 0)
            {
                _emptyTableContentView.Hidden = false;
                CollectionView.BringSubviewToFront(_emptyTableContentView);
            }
            else
                _emptyTableContentView.Hidden = true;
        }

        protected int GetItemIndex(NSIndexPath indexPath)
        {
            return _sections[indexPath.Section].ItemIndexes[indexPath.Row];
        }

        readonly HashSet<int> _indexes = new HashSet<int>();
        List<NSIndexPath> _paths = new List<NSIndexPath>();
        public NSIndexPath GetIndexPathForItemIndex(int index)
        {
            // The argument is a data-source index, not a section row; an index outside the
            // snapshot throws.
            return _paths[index];
        }

        public object GetItemAtIndex(NSIndexPath indexPath)
        {
            return _dataSource[_sections[indexPath.Section].ItemIndexes[indexPath.Row]];
        }

        protected string GetSectionCategory(int section)
        {
            return _sections[section].Category;
        }

        protected ItemPositionEnum GetItemPosition(NSIndexPath indexPath)
        {
            var section = _sections[indexPath.Section];

            // In a section of three, row 0 is First, row 1 None and row 2 Last; a section of one
            // is FirstAndLast.
            if (section.ItemIndexes.Count == 1)
                return ItemPositionEnum.FirstAndLast;

            if (indexPath.Row == 0)
                return ItemPositionEnum.First;

            if (indexPath.Row == section.ItemIndexes.Count - 1)
                return ItemPositionEnum.Last;

            return ItemPositionEnum.None;
        }

        protected ItemPositionEnum GetTablePosition(NSIndexPath indexPath)
        {
            var section = _sections[indexPath.Section];

            // Counts across the whole table: with two sections of two items each, section 0 row 0
            // is First, section 1 row 1 is Last and the rest are None.
            if (section.ItemIndexes.Count == 1 && _sections.Count == 1)
                return ItemPositionEnum.FirstAndLast;

            if (indexPath.Row == 0 && indexPath.Section == 0)
                return ItemPositionEnum.First;

            if (indexPath.Row == section.ItemIndexes.Count - 1 && indexPath.Section == _sections.Count - 1)
                return ItemPositionEnum.Last;

            return ItemPositionEnum.None;
        }

        protected string GetItemType(object item)
        {
            return _frame.GetItemType(item);
        }

        protected virtual UIView CreateEmptyContentView()
        {
            return new UIView();
        }

        public override void ItemDeselected(UICollectionView collectionView, NSIndexPath indexPath)
        {
            var itemIndex = GetItemIndex(indexPath);
            // Every occurrence of the index is removed from the selection.
            _frame.SelectedItemsIndexes = _frame.SelectedItemsIndexes.Where(x => x != itemIndex).ToArray();
        }

        public override void ItemSelected(UICollectionView collectionView, NSIndexPath indexPath)
        {
            // The selection is stored before ItemClick runs, so the click handler sees the new
            // index in SelectedItemsIndexes.
            var itemIndex = GetItemIndex(indexPath);
            // The click reports the item the frame gives for that data-source index.
            _frame.SelectedItemsIndexes = _frame.SelectedItemsIndexes.AppendItem(itemIndex).ToArray();
            _frame.ItemClick(_frame.GetItemAtIndex(itemIndex));
        }

        public override bool ShouldDeselectItem(UICollectionView collectionView, NSIndexPath indexPath)
        {
            ManagedCollectionViewCell cell = collectionView.CellForItem(indexPath) as ManagedCollectionViewCell;
            // A cell that is not a ManagedCollectionViewCell, or is not on screen so CellForItem
            // returns null, is allowed to deselect and highlight.
            if (cell == null)
                return true;
            return cell.ShouldDeselect();
        }

        public override bool ShouldHighlightItem(UICollectionView collectionView, NSIndexPath indexPath)
        {
            ManagedCollectionViewCell cell = collectionView.CellForItem(indexPath) as ManagedCollectionViewCell;
            if (cell == null)
                return true;
            return cell.ShouldHighlight();
        }

        public override bool ShouldSelectItem(UICollectionView collectionView, NSIndexPath indexPath)
        {
            ManagedCollectionViewCell cell = collectionView.CellForItem(indexPath) as ManagedCollectionViewCell;
            // Selection is refused in that case, so only ManagedCollectionViewCell cells can be
            // selected.
            if (cell == null)
                return false;
            return cell.ShouldSelect();
        }

        /// <summary>
        /// Index is the section's position in _sections, and ItemIndexes holds data-source indexes
        /// in ascending order.
        /// </summary>
        private class Section
        {
            public string Category;
            public int Index;
            public readonly List<int> ItemIndexes = new List<int>();
        }
    }
}

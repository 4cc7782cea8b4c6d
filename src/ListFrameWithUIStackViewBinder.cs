/*
 * Fills a UIStackView with one bound cell per item of a list frame's data source. Bind picks a
 * cell adapter, subscribes to data-source replacement and does the first fill. ReInflateStack
 * rebuilds every cell, both when the source is replaced and when an observable source raises
 * CollectionChanged. Each cell is tagged with its position in the list. Unbind drops the
 * collection subscription and the cells.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using UIKit;

namespace SolmeTix
{
	/// <summary>
	/// Used when the frame supplies no adapter: cells come from the registered IViewFactory, keyed
	/// by item type.
	/// </summary>
	class DefaultListFrameToStackViewAdapter : IListFrameToStackViewAdapter
	{
		public UIView CreateCellForType(string type)
		{
			return (UIView)Service<IViewFactory>.GetInstance().CreateView(type, "cell");
		}
	}

	public class ListFrameWithUIStackViewBinder : BindingController<UIStackView, IListFrame>
	{
		/// <summary>
		/// Cells now in the stack, in item order; only ClearCells removes them.
		/// </summary>
		readonly List<CellInfo> _bindedViews = new List<CellInfo>();
		private IListFrameToStackViewAdapter _adapter;
		private INotifyCollectionChanged _observableCollection;

		class CellInfo
		{
			public UIView Cell;
			public string CellType;
		}

		protected override void Bind()
		{
			_adapter = Frame.As<IListFrameToStackViewAdapter>() ?? new DefaultListFrameToStackViewAdapter();
			SubscribeOnDataSourceChanged(Frame, OnDataSourceChanged);
			OnDataSourceChanged();
		}

		void OnDataSourceChanged()
		{
			// One collection is observed at a time. The old source loses the handler before the
			// new one gets it, so a replaced source no longer triggers rebuilds.
			if (_observableCollection != null)
				_observableCollection.CollectionChanged -= OnCollectionChanged;

			var dataSource = Frame.DataSource;
			_observableCollection = dataSource as INotifyCollectionChanged;
			if (_observableCollection != null)
				_observableCollection.CollectionChanged += OnCollectionChanged;

			ReInflateStack(dataSource);
		}

		void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			ReInflateStack(Frame.DataSource);
		}

		void ReInflateStack(IEnumerable source)
		{
			ClearCells();

			// The source is enumerated once to count and again to build, because each cell's
			// position needs the total.
			var count = source.Cast<object>().Count();
			var i = 0;
			foreach (var item in source)
			{
				BindAndAddCell(item, Frame.GetItemType(item), i, count);
				i++;
			}
			View.UpdateConstraints();
			View.LayoutIfNeeded();
		}

		private void ClearCells()
		{
			if (_bindedViews.IsNullOrEmpty())
				return;

			// Cells are unbound and removed from last to first before the list is emptied.
			for (int i = _bindedViews.Count - 1; i >= 0; i--)
				CleanCell(_bindedViews[i]);
			_bindedViews.Clear();
		}

		private void BindAndAddCell(object item, string type, int position, int count)
		{
			var cell = _adapter.CreateCellForType(type);
			var cellInfo = new CellInfo { Cell = cell, CellType = type };

			// An item still bound to an older view is unbound first, so it ends up bound to the
			// new cell only.
			if (FrameBinder.IsViewBinded(item))
				FrameBinder.Unbind(item);
			FrameBinder.Bind(cell, item);
			(cell as IBindableCell)?.Update(GetItemPosition(position, count), GetItemPosition(position, count));

			View.AddArrangedSubview(cellInfo.Cell);
			_bindedViews.Add(cellInfo);
		}

		public ItemPositionEnum GetItemPosition(int index, int count)
		{
			// A count of 1 is checked before index 0, so a lone item is SingleItem, not FirstItem;
			// with 3 items the indexes 0, 1 and 2 give First, Middle and Last.
			if (count == 1)
				return ItemPositionEnum.SingleItem;
			if (index == 0)
				return ItemPositionEnum.FirstItem;
			if (index == count - 1)
				return ItemPositionEnum.LastItem;
			return ItemPositionEnum.MiddleItem;
		}

		void CleanCell(CellInfo info)
		{
			FrameBinder.Unbind(info.Cell);
			info.Cell.RemoveFromSuperview();
		}

		protected override void Unbind()
		{
			if (_observableCollection != null)
				_observableCollection.CollectionChanged -= OnCollectionChanged;

			ClearCells();
			base.Unbind();
		}
	}
}

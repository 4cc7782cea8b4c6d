/*
 * Fills a UIStackView with one cell view per item of a list frame's data source. The adapter
 * extension on the frame creates each cell by item type, and FrameBinder binds the cell to its
 * item. A replaced data source, or any change on an observable source, triggers a full rebuild:
 * every cell is unbound and removed, then all are recreated in source order. Unbind detaches the
 * collection handler and clears the cells.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using UIKit;
using SolmeTix.Presentation.Frames;


namespace SolmeTix.Presentation.Bindings
{
	public class ListFrameWithUIStackViewBinder : BindingController<UIStackView, IListFrame>
	{
		readonly List<CellInfo> _bindedViews = new List<CellInfo>();
		IListFrameToStackViewAdapter _adapter;
		INotifyCollectionChanged _observableCollection;

		protected override void Bind ()
		{
			// Binding fails at once with an exception if no stack-view adapter extension was added
			// to the frame.
			_adapter = Frame.As<IListFrameToStackViewAdapter> ()
			           ?? throw new Exception ("There is no IListFrameToStackViewAdapter extended in ListFrame for binding to UIStackView. You should use WithAdapter extension method to extendBy ListFrame.");
			SubscribeOnDataSourceChanged (Frame, OnDataSourceChanged);
			OnDataSourceChanged ();
		}

		void OnDataSourceChanged ()
		{
			// The handler moves from the old source to the new one, so a replaced collection no
			// longer triggers rebuilds.
			if (_observableCollection != null) {
				_observableCollection.CollectionChanged -= OnCollectionChanged;
			}
			var source = Frame.DataSource;
			_observableCollection = source as INotifyCollectionChanged;
			if (_observableCollection != null) {
				_observableCollection.CollectionChanged += OnCollectionChanged;
			}
			ReInflateStack (source);
		}

		void OnCollectionChanged (object sender, NotifyCollectionChangedEventArgs e)
		{
			// Every kind of change, whether add, remove, move or reset, rebuilds the whole stack
			// rather than patching it.
			ReInflateStack (Frame.DataSource);
		}

		void ReInflateStack (IEnumerable source)
		{
			ClearCells ();
			var itemsCount = source.Cast<object> ().Count ();
			foreach (var item in source) {
				BindAndAddCell (item, Frame.GetItemType (item), itemsCount);
			}
			// Layout is forced right away so the stack's size reflects the new set of cells.
			View.UpdateConstraints ();
			View.LayoutIfNeeded ();
		}

		void ClearCells ()
		{
			if (!_bindedViews.IsNullOrEmpty ()) {
				// Cells are unbound and removed in reverse order of creation before the list is
				// emptied.
				for (var i = _bindedViews.Count - 1; i >= 0; i--) {
					CleanCell (_bindedViews [i]);
				}
				_bindedViews.Clear ();
			}
		}

		void BindAndAddCell (object item, string type, int count)
		{
			var cell = _adapter.CreateCellForType (type);
			var info = new CellInfo{ Cell = cell, CellType = type };
			FrameBinder.Bind (cell, item);
			View.AddArrangedSubview (info.Cell);
			_bindedViews.Add (info);
		}

		void CleanCell (CellInfo info)
		{
			FrameBinder.Unbind (info.Cell);
			info.Cell.RemoveFromSuperview ();
		}

		protected override void Unbind ()
		{
			if (_observableCollection != null) {
				_observableCollection.CollectionChanged -= OnCollectionChanged;
			}
			ClearCells ();
			base.Unbind ();
		}

		class CellInfo
		{
			public UIView Cell;
			public string CellType;
		}
	}
}

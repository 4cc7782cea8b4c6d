/*
 * Wraps a factory delegate as a collection-view source provider, and CreateSource passes the frame
 * and view straight to it. The generic form narrows the delegate to ListFrame<T> and casts the
 * incoming frame, so a frame of another type throws InvalidCastException.
 */
using System;

using SolmeTix.Presentation.Frames;

using UIKit;

namespace SolmeTix.Presentation.Bindings
{
	class CollectionViewAdapterProvider : ICollectionViewSourceProvider
	{
		readonly Func<IListFrame, UICollectionView, UICollectionViewSource> _createAdapter;

		public CollectionViewAdapterProvider (
			Func<IListFrame, UICollectionView, UICollectionViewSource> createAdapter)
		{
			_createAdapter = createAdapter;
		}
		
		public UICollectionViewSource CreateSource (IListFrame frame, UICollectionView view)
		{
			return _createAdapter (frame, view); 
		}
	}

	class CollectionViewAdapterProvider<T> : ICollectionViewSourceProvider where T : class
	{
		readonly Func<ListFrame<T>, UICollectionView, UICollectionViewSource> _createAdapter;

		public CollectionViewAdapterProvider (
			Func<IListFrame, UICollectionView, UICollectionViewSource> createAdapter)
		{
			// This assignment compiles because Func's parameters are contravariant: a delegate
			// that accepts any IListFrame also accepts a ListFrame<T>.
			_createAdapter = createAdapter;
		}

		public CollectionViewAdapterProvider (
			Func<ListFrame<T>, UICollectionView, UICollectionViewSource> createAdapter)
		{
			_createAdapter = createAdapter;
		}

		public UICollectionViewSource CreateSource (IListFrame frame, UICollectionView view)
		{
			return _createAdapter ((ListFrame<T>)frame, view);
		}
	}
}

/*
 * Wraps a factory delegate as an ITableViewSourceProvider, and CreateSource forwards the frame and
 * table to that delegate. The generic form first casts the frame to Frames.ListFrame<T>, so its
 * factory receives the typed frame.
 */
using System;
using UIKit;

namespace SolmeTix.Presentation.Bindings.List
{
    class TableViewAdapterProvider : ITableViewSourceProvider
    {
        private readonly Func<IListFrame, UITableView, UITableViewSource> _createAdapter;

        public TableViewAdapterProvider(Func<IListFrame, UITableView, UITableViewSource> createAdapter)
        {
            _createAdapter = createAdapter;
        }

        public UITableViewSource CreateSource(IListFrame frame, UITableView view)
            => _createAdapter(frame, view);
    }

    class TableViewAdapterProvider<T>: ITableViewSourceProvider
        where T: class
    {
        private readonly Func<Frames.ListFrame<T>, UITableView, UITableViewSource> _createAdapter;

        /// <summary>
        /// Delegate contravariance lets this assignment compile: a function that takes any
        /// IListFrame can also take a Frames.ListFrame&lt;T&gt;.
        /// </summary>
        public TableViewAdapterProvider(Func<IListFrame, UITableView, UITableViewSource> createAdapter)
        {
            _createAdapter = createAdapter;
        }

        public TableViewAdapterProvider(Func<Frames.ListFrame<T>, UITableView, UITableViewSource> createAdapter)
        {
            _createAdapter = createAdapter;
        }

        /// <summary>
        /// The cast throws InvalidCastException for a frame of another type, even when the stored
        /// delegate came from the IListFrame constructor. A null frame passes through as null.
        /// </summary>
        public UITableViewSource CreateSource(IListFrame frame, UITableView view)
            => _createAdapter((Frames.ListFrame<T>)frame, view);
    }
}

/*
 * Wraps a factory delegate as an ITableViewSourceProvider, so CreateSource only forwards the frame
 * and table view to it. The generic form casts the frame to ListFrame<T> first.
 */
using System;
using CoreGraphics;
using Foundation;
using UIKit;
using SolmeTix.Presentation.Frames;

namespace SolmeTix.List
{
   class TableViewAdapterProvider : ITableViewSourceProvider
   {
      readonly Func<IListFrame, UITableView, UITableViewSource> _createAdapter;

      public TableViewAdapterProvider(Func<IListFrame, UITableView, UITableViewSource> createAdapter)
      {
         _createAdapter = createAdapter;
      }
      
      public UITableViewSource CreateSource(IListFrame frame, UITableView view)
      {
         return _createAdapter(frame, view);
      }
   }

   class TableViewAdapterProvider<T> : ITableViewSourceProvider
      where T : class
   {
      readonly Func<ListFrame<T>, UITableView, UITableViewSource> _createAdapter;

      /// <summary>
      /// An untyped factory fits the typed field because Func is contravariant in its parameters;
      /// it still receives the cast ListFrame&lt;T&gt;.
      /// </summary>
      public TableViewAdapterProvider(Func<IListFrame, UITableView, UITableViewSource> createAdapter)
      {
         _createAdapter = createAdapter;
      }   
      
      public TableViewAdapterProvider(Func<ListFrame<T>, UITableView, UITableViewSource> createAdapter)
      {
         _createAdapter = createAdapter;
      }
      
      public UITableViewSource CreateSource(IListFrame frame, UITableView view)
      {
         // A frame that is not a ListFrame<T> throws InvalidCastException here.
         return _createAdapter((ListFrame<T>) frame, view);
      }
   }
}

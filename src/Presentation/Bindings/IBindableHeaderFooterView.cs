/*
 * Contract met by both header/footer bases: binding records the table, source, category, index and
 * kind, and the height is computed per kind for a given width.
 */
using System;
using UIKit;

namespace SolmeTix.Presentation.Bindings
{
    public interface IBindableHeaderFooterView
    {
        UITableView TableView { get; }
        UITableViewSource Source { get; }

        string Category { get; }
        UICollectionElementKindSection Kind { get; }
        int Index { get; }

        void BindSection(UITableView tableView, UITableViewSource source, string category, int index, UICollectionElementKindSection kind);
        nfloat CalculateHeight(UITableView tableView, string category, UICollectionElementKindSection kind, nfloat width);
        void OnWillDisplay();
    }
}

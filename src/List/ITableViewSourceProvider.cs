/*
 * Contract for building a table view source for a list frame.
 */
using System.Collections.Generic;
using SolmeTix;
using UIKit;

namespace SolmeTix.List
{
    public interface ITableViewSourceProvider
    {
        UITableViewSource CreateSource(IListFrame frame, UITableView view);
    }
}

/*
 * Contract for building a table view source from a list frame and table.
 */
using UIKit;

namespace SolmeTix.Presentation.Bindings.List
{
    public interface ITableViewSourceProvider
    {
        UITableViewSource CreateSource(IListFrame frame, UITableView view);
    }
}

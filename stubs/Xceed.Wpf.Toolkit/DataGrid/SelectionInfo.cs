// Stand-in for the Xceed data grid's SelectionInfo: the items added to and removed from a context's selection.
using System.Collections.Generic;

namespace Xceed.Wpf.DataGrid
{
    public class SelectionInfo
    {
        internal SelectionInfo(DataGridContext dataGridContext, IList<object> removedItems, IList<object> addedItems)
        {
            DataGridContext = dataGridContext;
            RemovedItems = removedItems;
            AddedItems = addedItems;
        }

        public DataGridContext DataGridContext { get; }

        public IList<object> AddedItems { get; }

        public IList<object> RemovedItems { get; }
    }
}

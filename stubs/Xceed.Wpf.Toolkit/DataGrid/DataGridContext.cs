// Stand-in for the Xceed data grid's DataGridContext: holds the selected items of a grid and reports each change to it.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Xceed.Wpf.DataGrid
{
    public class DataGridContext
    {
        private readonly ObservableCollection<object> selectedItems = new ObservableCollection<object>();

        internal DataGridContext(DataGridControl dataGridControl)
        {
            DataGridControl = dataGridControl;
            selectedItems.CollectionChanged += SelectedItems_CollectionChanged;
        }

        public DataGridControl DataGridControl { get; }

        public ObservableCollection<object> SelectedItems => selectedItems;

        private void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var added = e.NewItems?.Cast<object>().ToList() ?? new System.Collections.Generic.List<object>();
            var removed = e.OldItems?.Cast<object>().ToList() ?? new System.Collections.Generic.List<object>();
            if (added.Count == 0 && removed.Count == 0) return;
            DataGridControl.OnSelectionChanged(new SelectionInfo(this, removed, added));
        }
    }
}

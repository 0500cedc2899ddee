// Stand-in for the Xceed data grid's DataGridControl: an items control whose rows are DataRows and whose
// selection lives in its DataGridContext; a change to that selection raises SelectionChanged.
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.DataGrid
{
    public class DataGridControl : ItemsControl
    {
        /// <summary>The context of the grid's rows, inherited by each row it prepares.</summary>
        public static readonly DependencyProperty DataGridContextProperty = DependencyProperty.RegisterAttached(
            "DataGridContext", typeof(DataGridContext), typeof(DataGridControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public DataGridControl()
        {
            var context = new DataGridContext(this);
            SetValue(DataGridContextProperty, context);
        }

        public event DataGridSelectionChangedEventHandler SelectionChanged;

        public static DataGridContext GetDataGridContext(DependencyObject obj)
        {
            return (DataGridContext)obj.GetValue(DataGridContextProperty);
        }

        /// <summary>The items selected in the grid's own context.</summary>
        public System.Collections.IList SelectedItems => GetDataGridContext(this).SelectedItems;

        /// <summary>The first selected item; setting it makes it the only one selected.</summary>
        public object SelectedItem
        {
            get => SelectedItems.Count > 0 ? SelectedItems[0] : null;
            set
            {
                SelectedItems.Clear();
                if (value != null) SelectedItems.Add(value);
            }
        }

        internal void OnSelectionChanged(SelectionInfo info)
        {
            SelectionChanged?.Invoke(this, new DataGridSelectionChangedEventArgs(new[] { info }));
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new DataRow();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is Row;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            (element as Row)?.PrepareContainer(GetDataGridContext(this), item);
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            (element as Row)?.ClearContainer();
            base.ClearContainerForItemOverride(element, item);
        }
    }
}

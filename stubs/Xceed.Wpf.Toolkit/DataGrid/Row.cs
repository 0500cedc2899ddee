// Stand-in for the Xceed data grid's Row: a container bound to one item of its grid's context.
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.DataGrid
{
    public class Row : Control
    {
        protected internal virtual void PrepareContainer(DataGridContext dataGridContext, object item)
        {
            SetValue(DataGridControl.DataGridContextProperty, dataGridContext);
            DataContext = item;
        }

        protected internal virtual void ClearContainer()
        {
            ClearValue(FrameworkElement.DataContextProperty);
        }
    }
}

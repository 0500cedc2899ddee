// Stand-in for the Xceed data grid's DataGridSelectionChangedEventHandler.
namespace Xceed.Wpf.DataGrid
{
    public delegate void DataGridSelectionChangedEventHandler(object sender, DataGridSelectionChangedEventArgs e);
}

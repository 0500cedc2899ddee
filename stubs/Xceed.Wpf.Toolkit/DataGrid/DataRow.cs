// Stand-in for the Xceed data grid's DataRow: the row container of a data item.
namespace Xceed.Wpf.DataGrid
{
    public class DataRow : Row
    {
    }
}

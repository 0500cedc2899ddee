// Stand-in for the Xceed data grid's Cell: the content control of one column of a row.
using System.Windows.Controls;

namespace Xceed.Wpf.DataGrid
{
    public class Cell : ContentControl
    {
    }
}

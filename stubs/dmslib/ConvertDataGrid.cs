// Stand-in for dmslib (outside DMS code, not in the repo): keeps the layout of a data grid (column order and
// widths) in the view settings.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace dmslib
{
  public static class ConvertDataGrid
  {
    public class DataGridProperties
    {
      public List<int> displayIndexes = new List<int>();
      public List<double> widths = new List<double>();
      public int sortColumn = -1;
    }

    /// <summary>
    /// The layout of the grid's columns from firstColumn on; sortColumn is the first of them that
    /// is sorted. False when the grid has no such columns.
    /// </summary>
    public static bool GetProperties(DataGrid dataGrid, int firstColumn, int minColumns, out DataGridProperties properties)
    {
      properties = new DataGridProperties();
      if (dataGrid == null || dataGrid.Columns.Count - firstColumn < minColumns) return false;
      List<DataGridColumn> columns = dataGrid.Columns.Skip(firstColumn).ToList();
      properties.displayIndexes = columns.Select(c => c.DisplayIndex).ToList();
      properties.widths = columns.Select(c => c.ActualWidth).ToList();
      properties.sortColumn = columns.FindIndex(c => c.SortDirection.HasValue);
      return true;
    }
  }
}

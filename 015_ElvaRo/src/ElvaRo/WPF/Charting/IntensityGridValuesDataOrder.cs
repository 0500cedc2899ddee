// IntensityGridValuesDataOrder: joined from 018_ElvaRoWPFChartingMVVM/src/IntensityGridValuesDataOrder.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 015 and 023 hold none.
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// IntensityGridSeries values data order in jagged array.
    /// </summary>
    [Description("IntensityGridSeries values data order in jagged array.")]
    public enum IntensityGridValuesDataOrder
    {
        /// <summary>
        /// First dimension is columns, second rows.
        /// </summary>
        [Description("First dimension is columns, second rows.")]
        ColumnsRows,

        /// <summary>
        /// First dimension is rows, second columns.
        /// </summary>
        [Description("First dimension is rows, second columns.")]
        RowsColumns
    }
}

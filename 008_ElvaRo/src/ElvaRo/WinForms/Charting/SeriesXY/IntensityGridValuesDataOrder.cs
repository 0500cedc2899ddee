// IntensityGridValuesDataOrder: the data order of IntensityGridSeries' fast value arrays (IntensitySeriesBase.m_fastDataOrder).
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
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

using System.ComponentModel;

namespace ElvaRo.WPF.BindableCharting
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
        RowsColumns,
        /// <summary> Another name the chart code uses for ColumnsRows (same value: ViewXY indexes the colours [col][row] for it). </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        rowColumn = ColumnsRows,
    }
}

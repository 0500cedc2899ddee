// DataCursorItemsPolar / DataCursorItemsSmith: joined from 016_ElvaRo/src/WPF/BindableCharting/DataCursorItemsPolar.cs.
// 016 derives them from DataCursorItems2D, which is this flavour's DataCursorXYImplementation (the same label
// state: attached series, label texts, rectangles, 12-point borders and 9-point fills, their draw data);
// 016's ClosestItem is its m_refAttachedSeries.
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM.DataCursor
{
    /// <summary>
    /// Cursor state for polar views; disposal is left entirely to the shared two-dimensional cursor
    /// state, so this class holds no resources of its own.
    /// </summary>
    internal class DataCursorItemsPolar : DataCursorXYImplementation
    {
        internal PointDouble3D ClosestDataPoint;
    }

    internal class DataCursorItemsSmith : DataCursorXYImplementation
    {
        /// <summary>
        /// Smith-chart counterpart of the polar class, keeping its own nearest data point under the
        /// cursor.
        /// </summary>
        internal PointDouble3D ClosestDataPoint;
    }
}

// DataCursorItemsPolar / DataCursorItemsSmith. They derive from DataCursorXYImplementation (the label state: attached
// series, label texts, rectangles, 12-point borders and 9-point fills, their draw data); m_refAttachedSeries is the
// closest item.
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

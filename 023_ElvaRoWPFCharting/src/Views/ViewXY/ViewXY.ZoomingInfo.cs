// ViewXY: the rectangle-zoom gesture state (ZoomState, ZoomingInfo) and draw-item lists.
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Maps;
using ElvaRo.WPF.Charting.SeriesXY;

namespace ElvaRo.WPF.Charting.Views.ViewXY
{
    public partial class ViewXY
    {
        /// <summary>Frees the data cursor's item draw data (ViewSmith holds the same helper).</summary>
        private void DisposeDataCursorItemsDD(bool disposing)
        {
            if (m_dataCursor != null)
            {
                m_dataCursor.UpdateVisibility(disposing);
            }
        }

        internal ViewXY.ZoomingInfo m_zoomingInfo;

        // Interaction and drawing state.
        SeriesBaseXY m_seriesDragged;
        internal AxisY m_zoomedYAxis;
        internal AxisX m_zoomedXAxis;
        // Axis label extents of the data cursor pass (the chart's UpdateDataCursor raises the maxima).
        [NonSerialized] internal int m_iLastXAxisLabelHeight;
        [NonSerialized] internal int m_iLastYAxisLabelWidth;
        [NonSerialized] internal int m_iLastXAxisLabelHeightMax = int.MinValue;
        [NonSerialized] internal int m_iLastYAxisLabelWidthMax = int.MinValue;
        // The previous frame's copies of the two maxima (the chart compares them for a re-layout).
        [NonSerialized] internal int rblvj;
        [NonSerialized] internal int rblvk;
        // View size at the last SetViewSize; a width change resets the lite/sample-block series bitmaps.
        internal ElvaRo.RenderingDefinitions.RectangleRD m_rectSize = new ElvaRo.RenderingDefinitions.RectangleRD(0, 0, float.MinValue, float.MinValue);
        internal MapItem[][] m_aaDrawMapAreas;
        [NonSerialized] internal ElvaRo.RenderingEngine.DrawData m_ddMultiSeriesSampleDataBlockSeries;
        [NonSerialized] internal ElvaRo.RenderingEngine.DrawData m_ddMultiSeriesLiteLineSeries;
        [NonSerialized] internal ElvaRo.RenderingEngine.DrawData m_ddMultiSeriesFreeformLiteLineSeries;
        [NonSerialized] internal ElvaRo.RenderingEngine.DrawData m_ddLiteDigitalLineSeries;
        internal Line[][] m_aaLines;

        /// <summary>
        /// 50 is an initial capacity only; these lists grow past it.
        /// </summary>
        [NonSerialized] internal List<BatchTextDrawItem> m_listPolygonSeriesTitles = new List<BatchTextDrawItem>(50);
        [NonSerialized] internal List<BatchTextDrawItem> m_listMousedYAxisTitles = new List<BatchTextDrawItem>(50);
        [NonSerialized] internal List<BatchTextDrawItem> m_listMousedXAxisTitles = new List<BatchTextDrawItem>(50);
        [NonSerialized] internal List<BatchTextDrawItem> m_listBandTitles = new List<BatchTextDrawItem>(50);

        /// <summary>
        /// Rebinds every series and annotation to the axes of the current lists, after XAxes or
        /// YAxes has been given a new list.
        /// </summary>
        internal void UpdateAxes()
        {
            AssignSeriesAxes();
            AssignAnnotationYAxes();
        }

        /// <summary>
        /// Phase of an interactive zoom. Idle is the first member, so it is also the default value
        /// of a ZoomState field.
        /// </summary>
        internal enum ZoomState
        {
            Idle,
            ZoomingIn,
            ZoomingOut
        }

        /// <summary>
        /// Mutable state for one zoom gesture. Its fields start as 0, null, Idle and false, which
        /// is the same state that Reset restores.
        /// </summary>
        internal class ZoomingInfo
        {
            /// <summary>
            /// MinX, MinY, MaxX and MaxY are integer bounds. ClearMinMaxValues and Reset give them
            /// different starting values, so pick the one that suits how they will be filled.
            /// </summary>
            public int MinX;
            public int MinY;
            public int MaxX;
            public int MaxY;
            /// <summary>
            /// ZoomStart only holds a meaningful point while StartPositionSet is true. After Reset
            /// it is (0,0) with the flag false.
            /// </summary>
            public PointFloat ZoomStart;
            public PointFloat ZoomCurrent;
            /// <summary>
            /// StartingYAxis and XAxis are references to axes owned by the view. Reset drops them
            /// so a finished gesture does not keep stale axes.
            /// </summary>
            public AxisY StartingYAxis;
            public AxisX XAxis;
            public ZoomState ZoomState;
            public bool StartPositionSet;

            /// <summary>
            /// The empty constructor leaves every field at its language default, which matches the
            /// Reset state.
            /// </summary>
            public ZoomingInfo()
            {
            }

            /// <summary>
            /// Sets inverted sentinels so the first value folded in with min/max replaces both
            /// ends. For example, after clearing, taking the min and max with the X values 10 and
            /// then 4 gives MinX = 4 and MaxX = 10. While Max &lt; Min, no value has been folded in
            /// yet.
            /// </summary>
            internal void ClearMinMaxValues()
            {
                MinX = MinY = int.MaxValue;
                MaxX = MaxY = int.MinValue;
            }

            /// <summary>
            /// Unlike ClearMinMaxValues, this zeroes the bounds. If values are folded in with
            /// min/max after Reset alone, 0 stays inside the range. For example, X values 10 and 4
            /// would give MinX = 0, not 4. Call ClearMinMaxValues first before accumulating bounds.
            /// </summary>
            internal void Reset()
            {
                MinX = 0;
                MinY = 0;
                MaxX = 0;
                MaxY = 0;
                // The coordinates are written field by field rather than by assigning a new point,
                // so ZoomStart and ZoomCurrent are changed in place.
                ZoomStart.X = 0;
                ZoomStart.Y = 0;
                ZoomCurrent.X = 0;
                ZoomCurrent.Y = 0;
                StartingYAxis = null;
                XAxis = null;
                // The type is qualified with ViewXY because the field named ZoomState hides the
                // enum type inside this class.
                ZoomState = ViewXY.ZoomState.Idle;
                // Clearing this flag marks ZoomStart as not yet captured for the next gesture.
                StartPositionSet = false;
            }
        }
    }
}

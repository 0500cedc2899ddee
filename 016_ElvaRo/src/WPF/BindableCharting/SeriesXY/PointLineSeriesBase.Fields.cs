using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using System;
using System.Collections.Generic;

namespace ElvaRo.WPF.BindableCharting.SeriesXY
{
    /// <summary>
    /// The point line series' rendering and update state that the series classes
    /// (PointLineSeries, FreeformPointLineSeries, HighLowSeriesBase, ProgressiveSingleLineSeriesBase)
    /// share.
    /// </summary>
    public partial class PointLineSeriesBase
    {
        [NonSerialized]
        internal int m_iActualPointCount;

        [NonSerialized]
        internal List<PagedDrawData> m_ddLineList0 = new List<PagedDrawData>();

        [NonSerialized]
        internal List<PagedDrawData> m_ddPointsList0 = new List<PagedDrawData>();

        [NonSerialized]
        internal List<DrawData> m_ddLineList1 = new List<DrawData>();

        [NonSerialized]
        internal int m_iLinePreviousUpdateLastSampleIndex = -1;

        [NonSerialized]
        internal int m_iPointsPreviousUpdateLastSampleIndex = -1;

        [NonSerialized]
        internal List<DrawData> m_ddPointsList1 = new List<DrawData>();

        [NonSerialized]
        internal double m_dPointsPreviousUpdateLastPointX = double.MinValue;

        [NonSerialized]
        internal double m_dLinePreviousUpdateLastPointX = double.MinValue;

        [NonSerialized]
        internal float m_fLinePreviousUpdateCoordX;

        [NonSerialized]
        internal DrawData m_ddLineNewData;

        [NonSerialized]
        internal int m_iLineLastRangeSeekStartPointIndex0;

        [NonSerialized]
        internal int m_iLineLastRangeSeekStartPointIndex1;

        [NonSerialized]
        internal bool m_bCancelRendering;

        [NonSerialized]
        internal DrawData m_ddLegendIconLine;

        [NonSerialized]
        internal float m_fPointsPreviousUpdateCoordX;

        [NonSerialized]
        internal int m_iPointsLastRangeSeekStartPointIndex0;

        [NonSerialized]
        internal int m_iPointsLastRangeSeekStartPointIndex1;

        [NonSerialized]
        internal float m_fScrollModeShiftError;

        [NonSerialized]
        internal DrawData m_ddLegendIconPoint;

        [NonSerialized]
        internal DrawData m_ddPoints;

        [NonSerialized]
        internal bool m_bAddedNaNPoints;

        [NonSerialized]
        internal double m_dLineXAxisMaxPreviousRound;

        [NonSerialized]
        internal int m_iVertexStrideSize;

        [NonSerialized]
        internal int m_iNextContinuousPointIndex;

        [NonSerialized]
        internal List<DrawColumnsOnAxisRange<DrawColumn>> m_aCursorResolverDataPage0 = new List<DrawColumnsOnAxisRange<DrawColumn>>();

        [NonSerialized]
        internal int m_iPointCountHolder;

        [NonSerialized]
        internal float m_fPrintYMin;

        [NonSerialized]
        internal float m_fPrintYMax;

        [NonSerialized]
        internal double m_dPointsXAxisMaxPreviousRound;

        [NonSerialized]
        internal List<DrawColumnsOnAxisRange<DrawColumn>> m_aCursorResolverDataPage1 = new List<DrawColumnsOnAxisRange<DrawColumn>>();

        [NonSerialized]
        internal int m_iErrorPointCountHolder;

        [NonSerialized]
        internal float m_fPrintXMin;

        [NonSerialized]
        internal float m_fPrintXMax;

        [NonSerialized]
        internal float m_fPreviousLastPointCoordX;

        [NonSerialized]
        internal double m_dValueForDataCursor;

        [NonSerialized]
        internal long m_lSolvedPointIndex;

        [NonSerialized]
        internal bool m_bPointsAddedSinceCursorResolverFullUpdate;

        [NonSerialized]
        internal int m_iLastPointColor;

        /// <summary> Last drawn point, the first point of the next continuous block (PointLineSeries). </summary>
        [NonSerialized]
        internal PointFloat m_lastPointForContinous;

        [NonSerialized]
        internal int m_iNextContinuousLinePointIndex;

        [NonSerialized]
        internal bool m_bAddedPointsWithoutInvalidatingChart;

        [NonSerialized]
        internal float m_fHighlightedPointFraction;

        [NonSerialized]
        internal int m_iSeriesEventMarkersCountPrevious;

        [NonSerialized]
        internal int m_iPitchInTexturePointPixelSurface;

        [NonSerialized]
        internal PointFloat m_pointTextureTopLeft;

        [NonSerialized]
        internal int[] m_aCustomColorsFromUser;

        /// <summary> Data point indexes handed back with m_aCustomColorsFromUser (LightningChart.LineSeriesDrawData). </summary>
        [NonSerialized]
        internal int[] m_aDataIndexesForColorsFromUser;

        /// <summary> On/off pixels of the point texture, row pitch m_iPitchInTexturePointPixelSurface (LightningChart.LineSeriesDrawData). </summary>
        [NonSerialized]
        internal bool[] m_aTexturePointPixels;

        [NonSerialized]
        internal int m_texturePointsPixels;

        /// <summary>
        /// Vertex buffer of the first line page; the chart stores and disposes it (LightningChart.LineSeriesDrawData).
        /// </summary>
        [NonSerialized]
        internal object m_vbPage0;

        /// <summary>
        /// Index of the line and point draw data page for the X axis' active range, in the form of
        /// HighLowSeriesBase.GetActivePageIndex: while the
        /// axis scrolls there is one page, index 0; otherwise a page is added when none holds the range.
        /// </summary>
        internal virtual int GetActivePageIndex()
        {
            if (m_axisX == null)
            {
                return -1;
            }
            if (m_ddLineList0 == null)
            {
                m_ddLineList0 = new List<PagedDrawData>();
            }
            if (m_ddPointsList0 == null)
            {
                m_ddPointsList0 = new List<PagedDrawData>();
            }
            if (m_axisX.m_enumScrollMode != XAxisScrollMode.None)
            {
                if (m_ddLineList0.Count < 1)
                {
                    m_ddLineList0.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
                }
                if (m_ddPointsList0.Count < 1)
                {
                    m_ddPointsList0.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
                }
                return 0;
            }
            for (int i = 0; i < m_ddLineList0.Count; i++)
            {
                if (m_ddLineList0[i].Contains(m_axisX.m_activeAxisRange))
                {
                    return i;
                }
            }
            m_ddLineList0.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
            m_ddPointsList0.Add(new PagedDrawData(m_axisX.m_activeAxisRange));
            return m_ddLineList0.Count - 1;
        }
    }
}

// BlockSeriesBase: the non-generic base of BlockSeriesBase<BLOCKDATATYPE>.
using System;
using System.Runtime.CompilerServices;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;

namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
    /// <summary>
    /// Base class for block series.
    /// </summary>
    [Serializable]
    [System.ComponentModel.Description("Base class for block series.")]
    public abstract class BlockSeriesBase : SeriesBaseXY, ElvaRo.WPF.ChartingMVVM.DataCursor.IDataCursor<PointDouble2D>
    {
        internal bool m_bAddedPointsWithoutInvalidatingChart = false;
        internal bool m_bModifyingDataPoints;
        internal bool m_bPointsAddedSinceCursorResolverFullUpdate = true;
        internal bool m_bRenderingDataPacked;
        internal global::ElvaRo.RenderingEngine.DrawData m_ddLegendIconLine;
        internal int m_iLastXIndexOfHigh;
        internal int m_iLastXIndexOfLow;
        internal int m_iLinePreviousUpdateLastSampleIndex = -1;
        internal string m_strUsingDataPointLastUpdate;
        internal double m_dXFactor;
        /// <summary>
        /// Owned title, legend and drawing resources are released only when disposing, but the
        /// references are cleared either way.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                m_title?.Dispose();
                naucm?.Dispose();
                m_ddLegendIconLine?.Dispose();
                if (m_listSeriesEventMarkers != null)
                {
                    global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear(m_listSeriesEventMarkers);
                }
            }
            m_title = null;
            naucm = null;
            m_ddLegendIconLine = null;
            m_listSeriesEventMarkers = null;
        }
        #region --- Construct ---
        public BlockSeriesBase()
            : base()
        {
            Construct();
        }
        public BlockSeriesBase(ViewXY owner, AxisX axisX, AxisY axisY)
            : base(owner)
        {
            m_axisY = axisY;
            m_axisX = axisX;
            muans(owner);
            Construct();
        }
        protected override void Construct()
        {
            base.Construct();
            CreateTitle();
            m_iBlocksInUseCount = 0;
            m_iActualPointCount = 0;
            m_color = ColorRD.Yellow;
            m_colorRef = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_color);
        }
        protected override void CreateTitle()
        {
            base.CreateTitle();
            m_title?.Dispose();
            m_title = new SeriesTitle(this);
        }
        /// <summary>
        /// Takes ownership of the given title and disposes a different previous one. A null title
        /// is replaced by a fresh one when that flag allows it.
        /// </summary>
        internal void inhvy(SeriesTitle title)
        {
            if (m_title != null && m_title != title)
            {
                m_title.Dispose();
            }
            m_title = title;
            if (m_title != null)
            {
                m_title.SetSubNodeOwners(this);
            }
            else
            {
                if (!IsDisposed && (m_chart == null || !m_chart.m_bDisposing))
                {
                    CreateTitle();
                }
            }
        }
        #endregion
        /// <summary>
        /// Offset y value. This is added to each data value when rendering.
        /// </summary>
        [System.ComponentModel.Description("Offset y value. This is added to each data value when rendering.")]
        public double OffsetY
        {
            get
            {
                if (IsDisposed)
                {
                    throw new ObjectDisposedException(StringTable.Get(12447), StringTable.Get(12516));
                }
                return m_dOffset;
            }
            set
            {
                if (IsDisposed)
                {
                    throw new ObjectDisposedException(StringTable.Get(12490), (StringTable.Get(12346)));
                }
                m_dOffset = value;
                ChildPropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Series event markers.
        /// </summary>
        [System.ComponentModel.Description("Series event markers.")]
        public SeriesEventMarkerList SeriesEventMarkers
        {
            get
            {
                if (IsDisposed)
                {
                    throw new ObjectDisposedException(StringTable.Get(12312), StringTable.Get(12402));
                }
                return m_listSeriesEventMarkers;
            }
            set
            {
                if (IsDisposed)
                {
                    throw new ObjectDisposedException(StringTable.Get(12383), StringTable.Get(13216));
                }
                // The outgoing markers are disposed before replacing the list. A null assignment
                // is stored as an empty list, so the field is never left null.
                foreach (SeriesEventMarker oldMarker in m_listSeriesEventMarkers)
                {
                    oldMarker.Dispose();
                }
                m_listSeriesEventMarkers = value;
                if (m_listSeriesEventMarkers != null)
                {
                    foreach (SeriesEventMarker eventMarker in m_listSeriesEventMarkers)
                    {
                        if (eventMarker != null)
                        {
                            eventMarker.SetSubNodeOwners(this);
                        }
                    }
                }
                else
                {
                    m_listSeriesEventMarkers = new SeriesEventMarkerList();
                }
                ChildPropertyChanged(this, this, 0u, "");
            }
        }
        // SeriesEventMarkersProperty and its callback (the WPF form of this property; SampleDataBlockSeries sets it with SetCurrentValue).
        public static readonly System.Windows.DependencyProperty SeriesEventMarkersProperty =
            System.Windows.DependencyProperty.Register("SeriesEventMarkers", typeof(SeriesEventMarkerList), typeof(BlockSeriesBase), new System.Windows.PropertyMetadata((SeriesEventMarkerList)null, SeriesEventMarkersChanged));
        internal static void SeriesEventMarkersChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var impl = (BlockSeriesBase)d;
            // The outgoing markers are disposed before replacing the list. A null assignment
            // is stored as an empty list, so the field is never left null.
            var value = (SeriesEventMarkerList)e.NewValue;
            if (impl.m_listSeriesEventMarkers == value)
                return;
            if (impl.m_listSeriesEventMarkers != null)
            {
                foreach (SeriesEventMarker oldMarker in impl.m_listSeriesEventMarkers)
                {
                    oldMarker.Dispose();
                }
            }
            impl.m_listSeriesEventMarkers = value;
            if (impl.m_listSeriesEventMarkers != null)
            {
                foreach (SeriesEventMarker eventMarker in impl.m_listSeriesEventMarkers)
                {
                    if (eventMarker != null)
                    {
                        eventMarker.SetSubNodeOwners(impl);
                    }
                }
            }
            else
            {
                impl.m_listSeriesEventMarkers = new SeriesEventMarkerList();
            }
            impl.InvalidateChart(0u, "");
        }
        /// <summary>
        /// Tells how often the source data is cleared when using X axis scroll mode.
        /// </summary>
        [System.ComponentModel.Description("Tells how often the source data is cleared when using X axis scroll mode.")]
        public int ScrollModePointsKeepLevel
        {
            get
            {
                if (IsDisposed)
                {
                    throw new ObjectDisposedException(StringTable.Get(13303), StringTable.Get(13248));
                }
                return m_iScrollModePointsKeepLevel;
            }
            set
            {
                if (IsDisposed)
                {
                    throw new ObjectDisposedException(StringTable.Get(13076), StringTable.Get(13060));
                }
                // Clamps the keep level to 1..100.
                ChartTools.NarrowRange<int>(1, 100, ref value, ref value);
                m_iScrollModePointsKeepLevel = value;
            }
        }
        /// <summary>
        /// DataCursor tracking enabled.
        /// </summary>
        [System.ComponentModel.Description("DataCursor tracking enabled.")]
        public bool CursorTrackEnabled
        {
            get
            {
                return m_bEnableCursorTracking;
            }
            set
            {
                m_bEnableCursorTracking = value;
                ChildPropertyChanged(this, this, 0u, "");
            }
        }
        public override void InvalidateData()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(StringTable.Get(10736), StringTable.Get(10718));
            }
            m_bRefreshAllDDFromBlocks = true;
            base.InvalidateData();
        }
        /// <summary>
        /// Finds the two samples around screen X and returns the pixel coordinates of the nearer
        /// one. NoPointsFound is returned when there are no axes or samples, when x is outside
        /// every segment, or when x is before the first sample or at the last one.
        /// </summary>
        internal virtual LineSeriesCoordinateSolveResult muahw(float x,
            int segmentIndex = -1, bool useDIP = false)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(StringTable.Get(10539), StringTable.Get(10502));
            }
            if (m_axisX == null || m_axisY == null || m_iActualPointCount < 1)
            {
                return new LineSeriesCoordinateSolveResult { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
            }
            if (useDIP)
            {
                x = global::ElvaRo.WPF.BindableCharting.DpiHelper.DipToPx(x, true);
            }
            bool bReversedX = m_axisX.m_bReversed;
            lock (m_lockPointsChanged)
            {
                if (segmentIndex < 0)
                {
                    segmentIndex = m_axisX.muddq(x);
                }
                List<tasqq> listSegmentsX = (segmentIndex == 0) ? m_axisX.m_drawingSettings.ListVisibleRangePage0 : m_axisX.m_drawingSettings.ListVisibleRangePage1;
                tasqq axisSegmentX = null;
                for (int nn = 0; nn < listSegmentsX.Count; nn++)
                {
                    if (listSegmentsX[nn].DrawRectangle.Left <= x && x <= listSegmentsX[nn].DrawRectangle.Right)
                    {
                        axisSegmentX = listSegmentsX[nn];
                        break;
                    }
                }
                if (axisSegmentX == null)
                {
                    return new LineSeriesCoordinateSolveResult { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
                }
                double dVal, dMinVal, dMaxVal;
                m_axisX.muddw(MathRoutines.RoundToInt(x), out dVal, false);
                int min = m_iStartBlockIndexForAllData;
                int nMin = 0, max;
                int nResult = FindBlockForX(dVal, out min, out nMin);
                max = m_aSampleIndex[min];
                PointDouble2D ptMin, ptMax;
                if (!TryGetPoint(nResult, ref min, ref max, out ptMin))
                {
                    return new LineSeriesCoordinateSolveResult { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
                }
                float testX = m_axisX.mtyav(ptMin.X, false, axisSegmentX);
                // A position left of the first sample (right of it on a reversed axis) has no
                // sample before it.
                if ((bReversedX && testX < x) || (!bReversedX && x < testX))
                {
                    return new LineSeriesCoordinateSolveResult { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
                }
                else
                {
                    dMinVal = dMaxVal = ptMin.Y;
                }
                if (TryGetPoint(nResult + 1, ref min, ref max, out ptMax))
                {
                    if (ptMax.Y < dMinVal)
                    {
                        dMinVal = ptMax.Y;
                    }
                    if (dMaxVal < ptMax.Y)
                    {
                        dMaxVal = ptMax.Y;
                    }
                }
                else
                {
                    return new LineSeriesCoordinateSolveResult { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
                }
                dVal = ptMin.X;
                double dVal2 = ptMax.X;
                float dX = m_axisX.mtyav(dVal, false, axisSegmentX);
                float dX2 = m_axisX.mtyav(dVal2, false, axisSegmentX);
                float dBottom = m_axisY.ValueToCoordNonDPI(ptMin.Y + m_dOffset);
                float dBottom2 = m_axisY.ValueToCoordNonDPI(ptMax.Y + m_dOffset);
                LineSeriesCoordinateSolveResult result = new LineSeriesCoordinateSolveResult();
                result.SolveStatus = LineSeriesSolveStatus.OK;
                result.PointCount = 1;
                // Only horizontal distance picks the nearer sample; both results share the same
                // top and bottom because a single sample is reported.
                float d1 = (float)Math.Abs(dX - x);
                float d2 = (float)Math.Abs(dX2 - x);
                if (d1 < d2)
                {
                    result.NearestX = useDIP ? global::ElvaRo.WPF.BindableCharting.DpiHelper.PxToDip(dX, true) : dX;
                    result.MinIndex = nResult;
                    result.CoordBottom = result.CoordTop = useDIP ? global::ElvaRo.WPF.BindableCharting.DpiHelper.PxToDip(dBottom, false) : dBottom;
                }
                else
                {
                    result.NearestX = useDIP ? global::ElvaRo.WPF.BindableCharting.DpiHelper.PxToDip(dX2, true) : dX2;
                    result.MinIndex = nResult + 1;
                    result.CoordBottom = result.CoordTop = useDIP ? global::ElvaRo.WPF.BindableCharting.DpiHelper.PxToDip(dBottom2, false) : dBottom2;
                }
                return result;
            }
        }
        /// <summary>
        /// Hit test against the drawn line with a tolerance of half the line width plus two pixels.
        /// The X range is first widened by that many pixels converted to axis units, so points just
        /// past the ends still hit.
        /// </summary>
        public override bool IsPositionOver(int x, int y, bool useDIP = true)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(StringTable.Get(10294), StringTable.Get(10278));
            }
            if (useDIP)
            {
                y = (int)global::ElvaRo.WPF.BindableCharting.DpiHelper.DipToPx((float)y, false);
            }
            double dVal;
            if (m_chart != null && m_axisX != null && m_axisY != null && 0 < m_iActualPointCount)
            {
                if (m_axisX.CoordToValue(x, out dVal, false, useDIP))
                {
                    m_axisX.CoordsToValues(new int[]{ (int)m_axisX.m_activeAxisRange.DrawRectangle.Left,
                        (int)m_axisX.m_activeAxisRange.DrawRectangle.Right }, out double[] hitVals, false);
                    // Converts the pixel tolerance to axis units: units per pixel of the axis
                    // times half of (width + 2).
                    double dCompensate = (hitVals[1] - hitVals[0]) /
                        m_axisX.m_activeAxisRange.DrawRectangle.Width * (m_dLineWidth + 2) / 2;
                    if (dVal < mueio() - dCompensate)
                    {
                        return false;
                    }
                    if (GetSeriesXFromIndex(m_iActualPointCount - 1) + dCompensate < dVal)
                    {
                        return false;
                    }
                    int min;
                    int nextmin;
                    int result = FindBlockForX(dVal, out min, out nextmin);
                    if (result < 0 || m_iActualPointCount <= result)
                    {
                        return false;
                    }
                    nextmin = m_aSampleIndex[min];
                    float dWidth = (float)m_chart.GetChartAreaHeight;
                    ComputeRenderStartX(m_axisX.m_dMinimum, m_axisX.m_dMaximum, dWidth);
                    float dDistance = (float)(m_dLineWidth / 2 + 2);
                    if (useDIP)
                    {
                        x = (int)global::ElvaRo.WPF.BindableCharting.DpiHelper.DipToPx((float)x, true);
                    }
                    PointFloat ptTarget = new PointFloat(x, y);
                    // Raw mode walks from the found sample outward in both directions while
                    // segment distances keep shrinking. Once distance starts growing, farther
                    // segments cannot be closer and the walk stops.
                    if (!m_bRenderingDataPacked)
                    {
                        TryGetPoint(result, ref min, ref nextmin, out var pt);
                        float dPointDistance = float.MaxValue;
                        float dPrevDistance = float.MaxValue;
                        PointFloat ptCoord = new PointFloat(m_axisX.ValueToCoord(pt.X, useDIP), m_axisY.ValueToCoord(pt.Y + m_dOffset, useDIP));
                        int nResult = result;
                        while (0 < result && dPointDistance <= dPrevDistance)
                        {
                            min = m_iStartBlockIndexForAllData;
                            nextmin = m_aSampleIndex[min];
                            TryGetPoint(result, ref min, ref nextmin, out var pt2);
                            PointFloat ptCoord2 = new PointFloat(m_axisX.ValueToCoord(pt2.X, useDIP), m_axisY.ValueToCoord(pt2.Y + m_dOffset, useDIP));
                            dPointDistance = MathRoutines.PointDistanceFromLineSegment(ptCoord, ptCoord2, ptTarget);
                            if (dPointDistance <= dDistance)
                            {
                                return true;
                            }
                            if (dPrevDistance < dPointDistance)
                            {
                                break;
                            }
                            dPrevDistance = dPointDistance;
                            result--;
                            ptCoord = ptCoord2;
                        }
                        result = nResult;
                        ptCoord = new PointFloat(m_axisX.ValueToCoord(pt.X, useDIP), m_axisY.ValueToCoord(pt.Y + m_dOffset, useDIP));
                        dPrevDistance = float.MaxValue;
                        min = m_iStartBlockIndexForAllData;
                        nextmin = m_aSampleIndex[min];
                        while (result + 1 < m_iActualPointCount)
                        {
                            TryGetPoint(result, ref min, ref nextmin, out var pt2);
                            PointFloat ptCoord2 = new PointFloat(m_axisX.ValueToCoord(pt2.X, useDIP), 
                                m_axisY.ValueToCoord(pt2.Y + m_dOffset, useDIP));
                            dPointDistance = MathRoutines.PointDistanceFromLineSegment(ptCoord, ptCoord2, ptTarget);
                            if (dPointDistance <= dDistance)
                            {
                                return true;
                            }
                            if (dPrevDistance < dPointDistance)
                            {
                                break;
                            }
                            dPrevDistance = dPointDistance;
                            result++;
                            ptCoord = ptCoord2;
                        }
                    }
                    else
                    {
                        // Binned mode tests the min/max segments of the bins instead of the
                        // samples.
                        if (m_aBinPoints != null)
                        {
                            if (IsPositionOverBins(mjlpw(dVal), ptTarget, useDIP))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// True when the slot holds a live bin: any slot once the ring is full, otherwise slots
        /// from the oldest up to the newest.
        /// </summary>
        internal bool inhvz(int binIndex)
        {
            if (binIndex < 0 || m_aBinPoints == null || m_aBinPoints.GetLength(0) <= binIndex)
            {
                return false;
            }
            return m_bBinDataWrapped || (m_iBinStartIndexForAllData <= binIndex && !(binIndex > m_iBinIndexActive));
        }
        /// <summary>
        /// Colors are stored only as a System.Drawing.Color, so the render color is rebuilt from it
        /// after deserialization.
        /// </summary>
        [OnDeserialized]
        void RestoreAfterDeserialization(StreamingContext context)
        {
            m_color = ElvaRo.RenderingDefinitions.MediaColorExtensions.ToColorRD(m_colorRef);
            naucr = -1;
        }
        /// <summary>
        /// Tests the bin under the cursor, then neighbouring bins backward and forward. It checks
        /// both each bin's own min-to-max segment and the connector to the adjacent bin, and stops
        /// a direction once distance grows. Hit tolerance is half the line width plus one pixel.
        /// </summary>
        bool IsPositionOverBins(int binIndex, PointFloat target, bool useDIP)
        {
            if (binIndex < 0)
            {
                return false;
            }
            PointFloat ptC0 = default(PointFloat), ptC1 = default(PointFloat);
            bool bHasC0 = false;
            double dPointDistance = double.MaxValue;
            if (inhvz(binIndex))
            {
                bHasC0 = true;
                ptC0 = new PointFloat(m_axisX.ValueToCoord(m_aBinPoints[binIndex, BIN_X0], useDIP), m_axisY.ValueToCoord(m_aBinPoints[binIndex, BIN_Y0] + m_dOffset, useDIP));
                ptC1 = new PointFloat(m_axisX.ValueToCoord(m_aBinPoints[binIndex, BIN_X1], useDIP), m_axisY.ValueToCoord(m_aBinPoints[binIndex, BIN_Y1] + m_dOffset, useDIP));
                dPointDistance = MathRoutines.PointDistanceFromLineSegment(ptC0, ptC1, target);
                if (dPointDistance <= m_dLineWidth / 2 + 1)
                {
                    return true;
                }
            }
            int nResult = binIndex;
            binIndex--;
            double dPrevDistance = dPointDistance;
            double dMinDistance = dPrevDistance;
            bool bHadC0 = bHasC0;
            while (inhvz(binIndex) && dPointDistance <= dPrevDistance)
            {
                PointFloat ptC3 = new PointFloat(m_axisX.ValueToCoord(m_aBinPoints[binIndex, BIN_X1], useDIP), m_axisY.ValueToCoord(m_aBinPoints[binIndex, BIN_Y1] + m_dOffset, useDIP));
                if (bHasC0)
                {
                    dPointDistance = MathRoutines.PointDistanceFromLineSegment(ptC0, ptC3, target);
                    if (dPointDistance <= m_dLineWidth / 2 + 1)
                    {
                        return true;
                    }
                    if (dMinDistance < dPointDistance)
                    {
                        break;
                    }
                    dMinDistance = dPointDistance;
                }
                PointFloat ptC1_ = new PointFloat(m_axisX.ValueToCoord(m_aBinPoints[binIndex, BIN_X0], useDIP), m_axisY.ValueToCoord(m_aBinPoints[binIndex, BIN_Y0] + m_dOffset, useDIP));
                dPointDistance = MathRoutines.PointDistanceFromLineSegment(ptC3, ptC1_, target);
                if (dPointDistance <= m_dLineWidth / 2 + 1)
                {
                    return true;
                }
                if (dMinDistance < dPointDistance)
                {
                    break;
                }
                dMinDistance = dPointDistance;
                if (!inhvz(--binIndex)) break;
                bHasC0 = true;
                ptC0 = ptC1_;
            }
            bHasC0 = bHadC0;
            binIndex = nResult + 1;
            dPointDistance = dPrevDistance = dMinDistance;
            while (inhvz(binIndex) && dPointDistance <= dPrevDistance)
            {
                PointFloat ptC2_ = new PointFloat(m_axisX.ValueToCoord(m_aBinPoints[binIndex, BIN_X0], useDIP), m_axisY.ValueToCoord(m_aBinPoints[binIndex, BIN_Y0] + m_dOffset, useDIP));
                if (bHasC0)
                {
                    dPointDistance = MathRoutines.PointDistanceFromLineSegment(ptC1, ptC2_, target);
                    if (dPointDistance <= m_dLineWidth / 2 + 1)
                    {
                        return true;
                    }
                    if (dMinDistance < dPointDistance)
                    {
                        break;
                    }
                    dMinDistance = dPointDistance;
                }
                PointFloat ptC3_ = new PointFloat(m_axisX.ValueToCoord(m_aBinPoints[binIndex, BIN_X1], useDIP), m_axisY.ValueToCoord(m_aBinPoints[binIndex, BIN_Y1] + m_dOffset, useDIP));
                dPointDistance = MathRoutines.PointDistanceFromLineSegment(ptC2_, ptC3_, target);
                if (dPointDistance <= m_dLineWidth / 2 + 1)
                {
                    return true;
                }
                if (dMinDistance < dPointDistance)
                {
                    break;
                }
                dMinDistance = dPointDistance;
                if (!inhvz(++binIndex)) break;
                bHasC0 = true;
                ptC1 = ptC3_;
            }
            return false;
        }
        internal LineSeriesCoordinateSolveResult inhwc(float x, int segmentIndex,
            int reserved = -1)
        {
            return muahw(x, segmentIndex, false);
        }
        /// <summary>
        /// Walks forward from a cached block and its start index to the block holding index,
        /// wrapping at capacity, and updates the cache so sequential reads stay cheap. Stops at the
        /// first empty block. The cached start must match the cached block.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal virtual bool FindPointBlock(int index, ref int blockIndex, ref int blockStart, out double value)
        {
            value = 0;
            if (m_iActualPointCount <= index)
            {
                return false;
            }
            int block = blockIndex;
            int count = GetBlockLength(block);
            while (0 < count)
            {
                if (index < blockStart + count)
                {
                    blockIndex = block;
                    value = GetBlockY(block, index - blockStart);
                    return true;
                }
                blockStart += count;
                block++;
                if (m_iBlockCapacity <= block)
                {
                    block = 0;
                }
                count = GetBlockLength(block);
            }
            return false;
        }
        /// <summary>
        /// The width of line.
        /// </summary>
        [System.ComponentModel.Description("Width of line.")]
        public double Width
        {
            get
            {
                if (IsDisposed)
                {
                    throw new ObjectDisposedException(StringTable.Get(11479), StringTable.Get(11467));
                }
                return m_dLineWidth;
            }
            set
            {
                if (IsDisposed)
                {
                    throw new ObjectDisposedException(StringTable.Get(11307), (StringTable.Get(11291)));
                }
                // Widths below one pixel are raised to one.
                if (value < 1)
                {
                    m_dLineWidth = 1;
                }
                else
                {
                    m_dLineWidth = value;
                }
                ChildPropertyChanged(this, this, 96u, "");
            }
        }
        /// <summary>
        /// The line color.
        /// </summary>
        [System.ComponentModel.Description("Line color.")]
        public System.Windows.Media.Color Color
        {
            get { return (System.Windows.Media.Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
        // ColorProperty and its callback (the WPF form of this property; the chart's theme and SampleDataBlockSeries set it).
        public static readonly System.Windows.DependencyProperty ColorProperty =
            System.Windows.DependencyProperty.Register("Color", typeof(System.Windows.Media.Color), typeof(BlockSeriesBase), new System.Windows.PropertyMetadata(System.Windows.Media.Colors.Yellow, ColorChanged));
        internal static void ColorChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var impl = (BlockSeriesBase)d;
            impl.m_colorRef = (System.Windows.Media.Color)e.NewValue;
            impl.m_color = ElvaRo.RenderingDefinitions.MediaColorExtensions.ToColorRD(impl.m_colorRef);
            impl.InvalidateChart(96u, "");
        }
        /// <summary>
        /// Series title.
        /// </summary>
        [System.ComponentModel.Description("Series title.")]
        public SeriesTitle Title
        {
            get
            {
                if (IsDisposed)
                {
                    throw new ObjectDisposedException(StringTable.Get(12070), StringTable.Get(12041));
                }
                return m_title;
            }
            set
            {
                if (IsDisposed)
                {
                    throw new ObjectDisposedException(StringTable.Get(12137), StringTable.Get(12479));
                }
                inhvy(value);
                ChildPropertyChanged(this, this, 0u, "");
            }
        }
        internal double m_dOffset;

        internal override bool IsTitleShownInLegendBox(out string titleText)
        {
            if (m_title == null)
            {
                titleText = "";
                return false;
            }
            else
            {
                titleText = m_title.m_strTitleText;
            }
            return m_bShowInLegendBox;
        }
        internal override SeriesTitle GetTitle()
        {
            return m_title;
        }
        internal override int GetPointCount()
        {
            return m_iActualPointCount;
        }
        /// <summary>
        /// Index of the last filled block in the circular block list, wrapping past the capacity;
        /// the first filled block plus the filled count minus one.
        /// </summary>
        internal int GetLastAddedBlockIndex()
        {
            int n = m_iStartBlockIndexForAllData + m_iBlocksInUseCount - 1;
            if (m_iBlockCapacity <= n)
            {
                n -= m_iBlockCapacity;
            }
            return n;
        }
        internal override PointDouble2D GetDataPoint(int index)
        {
            PointDouble2D pt;
            if (0 <= index && index < GetPointCount() && TryGetPoint(index, out pt))
            {
                return pt;
            }
            return base.GetDataPoint(index);
        }

        internal bool mtzsd(int index, out double yValue)
        {
            yValue = double.NaN;
            if (index < m_iActualPointCount)
            {
                PointDouble2D pt = GetSeriesDataPointFromIndex(index);
                yValue = pt.Y;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Maps a global sample index to a block and an offset within it using the start-index
        /// table. Returns false when the index lies outside the stored blocks.
        /// </summary>
        internal bool FindBlockIndexes(int index, out int blockIndex, out int indexInBlock)
        {
            blockIndex = -1;
            indexInBlock = -1;
            int min = m_iStartBlockIndexForAllData;
            int max = (min + m_iBlocksInUseCount - 1) % m_iBlockCapacity;
            if (max < 0) return false;
            // When the filled blocks wrap around the end of the table, the start indices are no
            // longer sorted as a whole, so the search is limited to the sorted run that can hold
            // the index.
            if (max < min)
            {
                // Circular buffer
                if (m_aSampleIndex[0] <= index && index < m_aSampleIndex[max] + GetBlockLength(max))
                {
                    min = 0;
                }
                else if (m_aSampleIndex[min] <= index && index < m_aSampleIndex[m_iBlockCapacity - 1] + GetBlockLength(m_iBlockCapacity - 1))
                {
                    max = m_iBlockCapacity - 1;
                }
                else if (max < min)
                {
                    // Critical area
                    if (m_aSampleIndex[0] <= index && index < m_aSampleIndex[max] + GetBlockLength(max))
                    {
                        min = 0;
                    }
                    else if (m_aSampleIndex[min] <= index && index < m_aSampleIndex[m_iBlockCapacity - 1] + GetBlockLength(m_iBlockCapacity - 1))
                    {
                        max = m_iBlockCapacity - 1;
                    }
                }
            }
            // BinarySearch returns the bitwise complement of the insertion point on a miss; one
            // less than that is the block whose start precedes the index.
            int n = System.Array.BinarySearch(m_aSampleIndex, min, max - min + 1, index);
            if (n < 0)
            {
                n = ~n;
                n--;
                if (n < 0)
                {
                    // First is larger
                    min = 0;
                }
                else
                {
                    // Past the last searched block the index is valid only if it falls within that
                    // block's sample count.
                    if (max + 1 == n)
                    {
                        // Last is smaller
                        if (index < m_aSampleIndex[max] + GetBlockLength(max))
                        {
                            // Is in range
                            blockIndex = max;
                            indexInBlock = index - m_aSampleIndex[blockIndex];
                            return true;
                        }
                        else
                        {
                            // Not in range
                            return false;
                        }
                    }
                    blockIndex = n;
                    indexInBlock = index - m_aSampleIndex[blockIndex];
                    return true;
                }
            }
            else
            {
                blockIndex = n;
                indexInBlock = index - m_aSampleIndex[blockIndex];
                return true;
            }
            // Reached only when the index is below the first start in range; the linear scan
            // checks each block's end.
            for (n = min; n <= max; n++)
            {
                if (0 <= index && index < m_aSampleIndex[n] + GetBlockLength(n))
                {
                    blockIndex = n;
                    indexInBlock = index - m_aSampleIndex[blockIndex];
                    return true;
                }
            }
            return false;
        }
        internal virtual double mueio()
        {
            return GetSeriesXFromIndex(0);
        }
        internal virtual double mueip()
        {
            return GetSeriesXFromIndex(m_iActualPointCount - 1);
        }
        internal virtual bool TryGetPoint(int index, out PointDouble2D point)
        {
            point = new PointDouble2D();
            lock (m_lockPointsChanged)
            {
                if (m_bModifyingDataPoints)
                {
                    throw new Exception(StringTable.Get(11172) + m_strUsingDataPointLastUpdate);
                }
                if (m_iActualPointCount <= index)
                {
                    return false;
                }
                if (FindBlockIndexes(index, out var block, out var indexInBlock))
                {
                    point = GetBlockPoint(block, indexInBlock);
                    return true;
                }
            }
            return false;
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal virtual int GetBlockLength(int blockIndex)
        {
            throw new NotSupportedException(StringTable.Get(11058));
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal virtual double GetBlockY(int blockIndex, int indexInBlock)
        {
            throw new NotSupportedException(StringTable.Get(11010));
        }
        /// <summary>
        /// Clip-space scale per X unit: the plot-to-view width ratio over the X range, doubled
        /// because clip space spans two units.
        /// </summary>
        internal virtual float uwnvn(float widthRatio, double xRange, float chartWidth)
        {
            return 2 * (float)(widthRatio / xRange);
        }
        internal virtual float CalculateDeviceX(float chartWidth, float widthRatio,
            float yReference, double firstX, double minX, double xRange, float scaleX)
        {
            throw new NotSupportedException();
        }
        internal virtual float inhxh(float chartWidth)
        {
            return 2F / chartWidth;
        }
        internal virtual float inhxi(float chartWidth, float widthRatio,
            float yReference, double firstX, double minX, double xRange)
        {
            // Clip-space X of the first element: -1 shifted by the left reference and by the first
            // X's distance from minX as a fraction of the range.
            return (float)(-1F + 2 * (yReference / chartWidth + widthRatio * (firstX - minX) / xRange));
        }
        internal virtual PointDouble2D GetBlockPoint(int blockIndex, int indexInBlock)
        {
            throw new NotSupportedException(StringTable.Get(11114));
        }
        public virtual bool GetXMinMax(out double xMin, out double xMax)
        {
            xMin = 0;
            xMax = 0;
            return false;
        }

        public virtual LineSeriesValueSolveResult SolveYValueAtXValue(double x)
        {
            return new LineSeriesValueSolveResult { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
        }

        /// <summary>
        /// Stores one bin at the current slot and advances the write position around the ring. The
        /// stored segment ends are ordered by ascending X unless keepOrder asks to keep the given
        /// order.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal void UpdateBinPointsAndIncreaseIndex(ref int binIndex, double x, double y, int lastBinIndex, double x0,
            double y0, double x1, double y1, bool keepOrder = false)
        {
            m_iBinIndexActive = binIndex;
            naubl[binIndex, BIN_X0] = x;
            naubl[binIndex, BIN_Y0] = y;
            if (x0 < x1 || keepOrder)
            {
                m_aBinPoints[binIndex, BIN_X0] = x0;
                m_aBinPoints[binIndex, BIN_Y0] = y0;
                m_aBinPoints[binIndex, BIN_X1] = x1;
                m_aBinPoints[binIndex, BIN_Y1] = y1;
            }
            else
            {
                m_aBinPoints[binIndex, BIN_X0] = x1;
                m_aBinPoints[binIndex, BIN_Y0] = y1;
                m_aBinPoints[binIndex, BIN_X1] = x0;
                m_aBinPoints[binIndex, BIN_Y1] = y0;
            }
            // Past the last slot the write wraps to zero and the ring counts as full from then on.
            if (lastBinIndex < ++binIndex)
            {
               binIndex = 0;
                m_bBinDataWrapped = true;
            }
            // Once the ring is full and the write reaches the oldest bin, the oldest bin moves
            // forward one slot (wrapping), so the newest bin always overwrites the oldest one.
            if (m_bBinDataWrapped && m_iBinStartIndexForAllData == binIndex)
            {
                m_iBinStartIndexForAllData = binIndex + 1;
                if (lastBinIndex < m_iBinStartIndexForAllData)
                {
                    m_iBinStartIndexForAllData = 0;
                }
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal virtual void PrepareForRendering(double minX, double maxX, int lastIndex)
        {
            nauav = lastIndex;
        }

        /// <summary>
        /// Prepares raw-mode draw bookkeeping. When the upload position reaches the block capacity
        /// it wraps, and a full resend is requested.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal virtual void inhxl(double minX, double maxX, float graphWidth, bool grabVisible)
        {
            if (m_iFirstNewBlockIndex == m_iBlockCapacity)
            {
                m_iFirstNewBlockIndex = 0;
                m_bRefreshAllDDFromBlocks = true;
            }
            if (grabVisible)
            {
                double w = (maxX - minX) * 1.2;
                double min = minX - w / 10;
                int first = FindBlockForX(min, out var nn, out var numn);
                nauaw = nn;
                nauax = numn;
                double max = min + w;
                int hit = FindBlockForX(max, out nn, out numn);
                m_iPointCountToRender = hit - first + 1;
                nauav = nn;
            }
            else
            {
                // Without grabbing, the last block to draw is the one before the write position,
                // wrapping to the final block when that is zero.
                nauav = m_iNextBlockAddIndex - 1;
                if (nauav < 0) nauav = m_iBlockCapacity - 1;
                // No new blocks since the last upload and no pending full resend: the limits stay
                // as they are.
                if (m_iFirstNewBlockIndex == m_iNextBlockAddIndex && !m_bRefreshAllDDFromBlocks) return;
            }
            if (m_bRefreshAllDDFromBlocks)
            {
                m_iFirstNewBlockIndex = m_iStartBlockIndexForAllData;
            }
            m_dPrevUpdateXMin = minX;
            m_dPrevUpdateXMax = maxX;
        }
        /// <summary>
        /// Rebuilds or extends the min/max bins for the visible X range. It reuses earlier work
        /// when only new samples were appended and starts over when the range, width, scroll mode
        /// or axis direction changed.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal void inhwh(bool forceUpdate, double minX, double maxX,
            float graphWidth, int refreshLevel, int renderPass, int seriesIndex)
        {
            if (m_aBinPoints == null)
            {
                naubp = 0;
                m_iLinePreviousUpdateLastSampleIndex = -1;
            }
            // Same width and range as last time with a valid resume index: only the live-bin count
            // needs refreshing.
            if (!m_bPointsAddedSinceCursorResolverFullUpdate && graphWidth == m_fLastAvailableWidth && m_aBinPoints != null && m_dColumnPackingXMin == minX &&
                m_dColumnPackingXMax == maxX && 0 <= m_iLinePreviousUpdateLastSampleIndex)
            {
                UpdateStartIndexAndColumnCount(minX);
                return;
            }
            else
            {
                // In the second render pass, when the view lies before the scroll position, the
                // existing bins are kept.
                if (renderPass == 2 && refreshLevel == 0 && maxX < m_axisX.m_dScrollPos && graphWidth == m_fLastAvailableWidth &&
                    m_aBinPoints != null && 0 <= m_iLinePreviousUpdateLastSampleIndex)
                {
                    UpdateStartIndexAndColumnCount(minX);
                    return;
                }
                else
                {
                    UpdateBinSize(graphWidth);
                    int n = m_iLinePreviousUpdateLastSampleIndex;
                    double dPrevVal = float.MaxValue, dPrevVal2 = float.MinValue;
                    bool bForceRefresh = false;
                    if (0 < m_iLinePreviousUpdateLastSampleIndex)
                    {
                        int firstIndex = FindBlockForX(minX, out var blockIndex, out var indexInBlock);
                        // If the first visible sample is older than the oldest bin, the bins no
                        // longer cover the view and must be rebuilt.
                        if (GetSeriesXFromIndex(firstIndex) < naubl[m_iBinStartIndexForAllData, BIN_X0])
                        {
                            bForceRefresh = (refreshLevel == 0);
                        }
                        else
                        {
                            // Outside sweeping mode, a newest bin that ends before the last
                            // visible sample also forces a rebuild.
                            if (!m_axisX.mudct && !m_bPointsAddedSinceCursorResolverFullUpdate && m_axisX.m_enumScrollMode != XAxisScrollMode.Sweeping)
                            {
                                int lastIndex = FindBlockForX(maxX, out blockIndex, out indexInBlock);
                                double dLastX = GetSeriesXFromIndex(lastIndex);
                                if (naubl[m_iBinIndexActive, BIN_Y0] < dLastX)
                                {
                                    bForceRefresh = (refreshLevel == 0);
                                }
                            }
                        }
                    }
                    bool bCheckScrollPos = true;
                    if (refreshLevel == 0)
                    {
                        // Range-width change is compared against a tolerance: the larger of 1e-8
                        // of the range and 64 machine epsilons of the largest bound. Smaller
                        // changes count as pure scrolling so rounding noise does not trigger a
                        // rebuild.
                        double dRangePrev = m_dColumnPackingXMax - m_dColumnPackingXMin;
                        double dRange = maxX - minX;
                        double dMovementAbs = Math.Abs(dRangePrev - dRange);
                        double d1error = Math.Max(Math.Abs(dRangePrev), Math.Abs(dRange)) / 100000000;
                        double d2error = Math.Max(Math.Max(Math.Abs(m_dColumnPackingXMin), Math.Abs(m_dColumnPackingXMax)), Math.Max(Math.Abs(minX), Math.Abs(maxX))) * 32 * 2.220446049250313E-16;
                        double deltaerror = Math.Max(d1error, d2error);
                        bCheckScrollPos = dMovementAbs <= deltaerror;
                    }
                    if (bForceRefresh || !bCheckScrollPos || m_bLastXAxisReverseStatus != m_axisX.m_bReversed ||
                        (minX < m_dPrevUpdateXMin && refreshLevel == 0))
                    {
                        m_iLinePreviousUpdateLastSampleIndex = -1;
                    }
                    bool bBegin = false;
                    // Full restart: remembers the width, scroll mode and axis direction used,
                    // empties the ring and seeds the running min and max from the first visible
                    // sample.
                    if (bForceRefresh || (refreshLevel == 0 && (0 > m_iLinePreviousUpdateLastSampleIndex || graphWidth != m_fLastAvailableWidth || m_axisX.m_enumScrollMode != m_lastXAxisScrollMode)))
                    {
                        bBegin = true;
                        m_fLastAvailableWidth = graphWidth;
                        m_lastXAxisScrollMode = m_axisX.m_enumScrollMode;
                        m_bLastXAxisReverseStatus = m_axisX.m_bReversed;
                        naubp = 0;
                        m_iBinStartIndexForAllData = 0;
                        m_iBinIndexActive = m_iBinStartIndexForAllData;
                        m_bBinDataWrapped = false;
                        m_iBinCountToRender = 0;
                        m_bRefreshAllDDFromBlocks = true;
                        n = FindBlockForX(minX, out m_iStartBlockIndexForReader, out _);
                        m_iLinePreviousUpdateLastSampleIndex = -1;
                        m_iLastXIndexOfLow = m_iLastXIndexOfHigh = n;
                        naubg = naubh = minX;
                        m_iIndexToBlockStartForReader = m_aSampleIndex[m_iStartBlockIndexForReader];
                        FindPointBlock(n, ref m_iStartBlockIndexForReader, ref m_iIndexToBlockStartForReader, out dPrevVal); dPrevVal2 = dPrevVal;
                        m_iRemainingPointCountInBin = m_iPointsPerPixel;
                        m_dNextXMaxOnResample = Double.NaN;
                    }
                    if (refreshLevel == 0)
                    {
                        m_dColumnPackingXMin = minX;
                        m_dColumnPackingXMax = maxX;
                    }
                    bool bReversedX = m_axisX.m_bReversed;
                    if (refreshLevel == 0)
                    {
                        m_fEdgeHorizontal = m_chart.m_viewXY.m_iMarginLeft;
                        if (bReversedX)
                        {
                            m_fEdgeHorizontal = m_chart.m_iClientSizeW - m_chart.m_viewXY.m_iMarginRight;
                        }
                    }
                    GetSeriesXFromIndex(n);
                    int begin = n, end = n, length = m_aBinPoints.GetLength(0) - 1, nComputed = m_iBinIndexActive;
                    // Resuming: if every sample is already binned, nothing is added. If the last
                    // bin was complete, a new bin is opened at the next slot, wrapping to zero and
                    // marking the ring full. Otherwise the partial bin's min, max and bounds are
                    // restored.
                    if (1 <= m_iLinePreviousUpdateLastSampleIndex)
                    {
                        if (m_iLinePreviousUpdateLastSampleIndex == m_iActualPointCount)
                        {
                            UpdateStartIndexAndColumnCount(minX);
                            return;
                        }
                        else
                        {
                            if (m_iRemainingPointCountInBin == 0)
                            {
                                nComputed++;
                                if (nComputed == length + 1)
                                {
                                    nComputed = 0;
                                    m_bBinDataWrapped = true;
                                }
                                m_iBinIndexActive = nComputed;
                                m_iRemainingPointCountInBin = m_iPointsPerPixel;
                                m_iLastXIndexOfLow = m_iLastXIndexOfHigh = end = begin = m_iLinePreviousUpdateLastSampleIndex;
                                if (FindPointBlock(m_iLinePreviousUpdateLastSampleIndex, ref m_iStartBlockIndexForReader, ref m_iIndexToBlockStartForReader, out dPrevVal))
                                {
                                    dPrevVal2 = naubh = naubg = dPrevVal;
                                }
                                else
                                {
                                    // The resume sample cannot be read, so the running extremes
                                    // are set to sentinels and the pass stops.
                                    naubg = Double.MaxValue;
                                    naubh = Double.MinValue;
                                    return;
                                }
                            }
                            else
                            {
                                dPrevVal = naubg;
                                dPrevVal2 = naubh;
                                end = m_iLastXIndexOfHigh;
                                begin = m_iLastXIndexOfLow;
                            }
                        }
                    }
                    double dMin = dPrevVal, dMax = dPrevVal2;
                    if (bBegin)
                    {
                        m_iLastXIndexOfLow = m_iLastXIndexOfHigh = n;
                        naubg = dMin;
                        naubh = dMax;
                    }
                    int nComputed2 = nComputed;
                    int n2 = n;
                    bool bKeepIndex = false;
                    // The per-type worker fills bins up to maxX and returns false to abandon the
                    // pass without saving state.
                    if (!uwnvr(maxX, ref n, ref nComputed, ref bKeepIndex, n2, length, ref dMax, ref dMin, ref begin, ref end)) return;
                    m_iLastXIndexOfLow = begin;
                    m_iLastXIndexOfHigh = end;
                    naubg = dMin;
                    naubh = dMax;
                    m_dPrevUpdateXMin = minX;
                    m_dPrevUpdateXMax = maxX;
                    if (bKeepIndex)
                    {
                        m_iLinePreviousUpdateLastSampleIndex = n;
                    }
                    else
                    {
                        // The resume index steps back one sample so the last sample is binned
                        // again next time. If that moves before the cached block start, the cached
                        // block steps back too (never past the first block).
                        m_iLinePreviousUpdateLastSampleIndex = n - 1;
                        if (m_iLinePreviousUpdateLastSampleIndex < m_iIndexToBlockStartForReader)
                        {
                            if (m_iStartBlockIndexForReader != m_iStartBlockIndexForAllData)
                            {
                                m_iStartBlockIndexForReader--;
                            }
                            m_iIndexToBlockStartForReader = m_aSampleIndex[m_iStartBlockIndexForReader];
                        }
                    }
                    // The live-bin count is refreshed only when a new bin was written.
                    if (nComputed != nComputed2)
                    {
                        UpdateStartIndexAndColumnCount(minX);
                    }
                    m_bPointsAddedSinceCursorResolverFullUpdate = false;
                }
            }
        }
        internal void UpdateBinSize(float graphWidth)
        {
            // Capacity is three bins per pixel, rounded down to an even number; 801 pixels give
            // 2402 bins.
            int length = (int)(graphWidth * 3) & ~1;
            if (m_aBinPoints == null)
            {
                m_aBinPoints = new double[length, 4];
                naubl = new double[length, 2];
                m_iLinePreviousUpdateLastSampleIndex = -1;
            }
            else if (m_aBinPoints.GetLength(0) < length)
            {
                double[,] array = new double[length, 4], array2 = new double[length, 2];
                for (int i = 0; i < m_aBinPoints.GetLength(0); i++)
                {
                    array[i, 0] = m_aBinPoints[i, 0];
                    array[i, 1] = m_aBinPoints[i, 1];
                    array[i, 2] = m_aBinPoints[i, 2];
                    array[i, 3] = m_aBinPoints[i, 3];
                    array2[i, 0] = naubl[i, 0];
                    array2[i, 1] = naubl[i, 1];
                }
                m_aBinPoints = array;
                naubl = array2;
                m_bBinDataWrapped = false;
                m_iLinePreviousUpdateLastSampleIndex = -1;
            }
            // Index of the last usable bin slot, used as the wrap target.
            m_iBinMaxIndex = m_aBinPoints.GetLength(0) - 1;
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal virtual bool uwnvr(double maxX, ref int index, ref int binIndex,
            ref bool keepIndex, int startIndex, int lastBinIndex, ref double maxY, ref double minY,
            ref int beginIndex, ref int endIndex)
        {
            throw new NotSupportedException();
        }
        internal virtual void ywedz(int seriesIndex, bool forceUpdate, float graphWidth,
            double minX, double maxX, int refreshLevel, int renderPass, bool grabVisible)
        {
            // Skips the rebuild only when nothing changed since the last pass (same visible range,
            // width, no pending invalidation); an empty series (no filled blocks) also returns at
            // once.
            if (!m_bPointsAddedSinceCursorResolverFullUpdate &&
                minX == m_dPrevUpdateXMin && maxX == m_dPrevUpdateXMax && !m_bRefreshAllDDFromBlocks &&
                graphWidth == m_fLastAvailableWidth || m_iBlocksInUseCount < 1) return;
            lock (m_lockPointsChanged)
            {
                if (m_bModifyingDataPoints)
                {
                    throw new Exception(StringTable.Get(10893) + m_strUsingDataPointLastUpdate);
                }
                if (refreshLevel == 0)
                {
                    ComputeRenderStartX(minX, maxX, graphWidth);
                    m_dXFactor = m_axisX.m_activePageSettings.XFactor;
                }
                m_axisY.GetGraphSegmentTopAndHeight(out var yTop, out var yHeight);
                m_dYFactor = yHeight / (m_axisY.m_dMaximum - m_axisY.m_dMinimum);
                // Bin width is the integer number of X units per pixel. While it is at most the
                // threshold the raw samples are drawn directly; above it the data is reduced into
                // bins of min/max pairs.
                if (0 < m_iPointsPerPixel && m_iPointsPerPixel <= m_iMinPointPerPixelCountForColumnPacking)
                {
                    // Switching between raw and binned mode invalidates the resume index so the
                    // next pass starts over.
                    if (m_bRenderingDataPacked)
                    {
                        m_bRenderingDataPacked = false;
                        m_iLinePreviousUpdateLastSampleIndex = -1;
                    }
                    inhxl(minX, maxX, graphWidth, grabVisible);
                }
                else
                {
                    // A non-positive bin width is forced to one so the binning loop always
                    // advances.
                    if (m_iPointsPerPixel < 0) m_iPointsPerPixel = 1;
                    if (!m_bRenderingDataPacked)
                    {
                        m_bRenderingDataPacked = true;
                        m_iLinePreviousUpdateLastSampleIndex = -1;
                    }
                    inhwh(forceUpdate, minX, maxX, graphWidth, refreshLevel, renderPass, seriesIndex);
                }
                m_fLastAvailableWidth = graphWidth;
            }
        }
        // RefreshRenderingData (SampleDataBlockSeries overrides it and calls it as base).
        internal virtual void RefreshRenderingData(double minX, double maxX, int refreshLevel,
            int renderPass, ref ColorRD[] colors, ref float[][] transforms, ref double[][,] bins,
            ref float[][][] data, ref float[][][,] data2, ref double[][][,] data3,
            int graphWidth, bool reversedY, MultiSeriesCommonProperties renderData, bool forceUpdate, int seriesIndex)
        {
            // Only the GDI pass (forceUpdate true) grabs the visible range alone.
            bool grabVisible = forceUpdate;
            naubc = false;
            if (m_chart == null || m_chart.m_viewXY == null || m_axisX == null || m_axisY == null)
            {
                transforms[seriesIndex] = new float[4];
                return;
            }
            if (this is LiteFreeformLineSeries)
            {
                grabVisible = false;
            }
            else if (m_bGrabVisible != grabVisible)
            {
                m_bGrabVisible = grabVisible;
                m_bRefreshAllDDFromBlocks = true;
            }
            if (m_bVisible && 0 < m_iActualPointCount)
            {
                // If the requested maximum X lies at or before the oldest kept bin, the stored
                // bins cannot cover the view and a rebuild is forced.
                bool bForceRefresh = (m_aBinPoints != null && maxX <= m_aBinPoints[m_iBinStartIndexForAllData, BIN_X0]);
                if (m_bPointsAddedSinceCursorResolverFullUpdate || m_bRefreshAllDDFromBlocks || refreshLevel == 1 || graphWidth != m_fLastAvailableWidth || !(m_axisX.m_enumScrollMode == m_lastXAxisScrollMode) || bForceRefresh || m_axisX.m_bReversed != m_bLastXAxisReverseStatus)
                {
                    ywedz(seriesIndex, forceUpdate, graphWidth, minX, maxX, refreshLevel, renderPass, grabVisible);
                }
                if (IsHighlighted())
                {
                    if (m_mouseHighlight == Highlight.Blink)
                    {
                        m_chart.m_iActiveEffectCount++;
                        colors[seriesIndex] = m_chart.m_colorBlinkGradient;
                    }
                    else
                    {
                        colors[seriesIndex] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient);
                    }
                }
                else
                {
                    colors[seriesIndex] = m_color;
                }
                inhxw(minX, maxX, reversedY, grabVisible, out var offsetX, out var scaleX);
                mjlqa(out var offsetY, out var scaleY);
                transforms[seriesIndex] = new float[]
                {
                    offsetX,
                    scaleX,
                    offsetY,
                    scaleY
                };
            }
            else
            {
                transforms[seriesIndex] = new float[4];
                m_iPointCountToRender = 0;
                m_iBinCountToRender = 0;
            }
            // Binned mode hands the bin ring to the renderer: vertex count is two per bin, and the
            // oldest and newest bin slots tell it where the ring starts and wraps.
            if (m_bRenderingDataPacked)
            {
                bins[seriesIndex] = m_aBinPoints;
                renderData.IsSingleFloat[seriesIndex] = false;
                renderData.PointCount[seriesIndex] = m_iBinCountToRender * 2;
                renderData.IsSingleFloat[seriesIndex] = false;
                renderData.AllStartIndex[seriesIndex] = m_iBinStartIndexForAllData;
                renderData.NewStartIndex[seriesIndex] = m_iBinStartIndexForAllData;
                renderData.NewEndIndex[seriesIndex] = m_iBinIndexActive;
                renderData.AxisMin[seriesIndex, 0] = ((m_aBinPoints != null) ? m_aBinPoints[m_iBinStartIndexForAllData, 0] : minX);
                renderData.RenderIndex[seriesIndex] = 0;
                renderData.RenderCount[seriesIndex] = renderData.PointCount[seriesIndex];
                renderData.RequireRefresh = true;
            }
            else
            {
                bins[seriesIndex] = null;
                renderData.IsSingleFloat[seriesIndex] = (this is SampleDataBlockSeries);
                renderData.PointCount[seriesIndex] = m_iActualPointCount;
                renderData.IsSingleFloat[seriesIndex] = grabVisible;
                renderData.AllStartIndex[seriesIndex] = nauaw;
                renderData.NewStartIndex[seriesIndex] = m_iFirstNewBlockIndex;
                renderData.NewEndIndex[seriesIndex] = nauav;
                renderData.AxisMin[seriesIndex, 0] = minX;
                renderData.RenderIndex[seriesIndex] = nauax;
                renderData.RenderCount[seriesIndex] = m_iPointCountToRender;
                renderData.RequireRefresh = m_bRefreshAllDDFromBlocks;
                // In raw mode the render state is consumed here: the upload position catches up to
                // the write position and the pending-change flags clear, so the next frame only
                // sends new samples.
                m_iFirstNewBlockIndex = m_iNextBlockAddIndex;
                m_bRefreshAllDDFromBlocks = false;
                m_bPointsAddedSinceCursorResolverFullUpdate = false;
                naubc = true;
            }
            renderData.AxisMin[seriesIndex, 1] = m_axisY.m_dMinimum;
            renderData.AxisFactor[seriesIndex, 0] = m_dXFactor;
            renderData.AxisFactor[seriesIndex, 1] = m_dYFactor;
            // With clamping, the limits are the Y axis range; in raw sample mode they stay in axis
            // units, otherwise they are scaled to pixels relative to the offset.
            if (m_eLimitYToSegment == LimitYToSegment.ClampToSegment)
            {
                if (renderData.IsSingleFloat[seriesIndex])
                {
                    renderData.YAxisMinMax[seriesIndex, 0] = m_axisY.m_dMinimum;
                    renderData.YAxisMinMax[seriesIndex, 1] = m_axisY.m_dMaximum;
                    return;
                }
                renderData.YAxisMinMax[seriesIndex, 0] = -m_dOffset * m_dYFactor;
                renderData.YAxisMinMax[seriesIndex, 1] = (m_axisY.m_dMaximum - m_axisY.m_dMinimum) * m_dYFactor;
                return;
            }
            else
            {
                // Without clamping the limits are the full double range so nothing is cut.
                renderData.YAxisMinMax[seriesIndex, 0] = Double.MinValue;
                renderData.YAxisMinMax[seriesIndex, 1] = Double.MaxValue;
            }
        }
        /// <summary>
        /// Finds the bin whose start X is the greatest not above x, searching only the live part of
        /// the bin ring between the oldest and newest bin. Returns -1 before any bins exist; values
        /// outside the live range snap to the first or last bin.
        /// </summary>
        internal virtual int mjlpw(double x)
        {
            if (m_aBinPoints == null)
            {
                return -1;
            }
            // Binary search between naubj and naubn
            int min = m_iBinStartIndexForAllData, max = m_iBinIndexActive;
            if (x <= m_aBinPoints[min, BIN_X0])
            {
                return min;
            }
            if (m_aBinPoints[max, BIN_X1] <= x)
            {
                return max;
            }
            // When the ring has wrapped, the newest slot is below the oldest, so the search is
            // narrowed to whichever half of the array holds x.
            if (max < min)
            {
                // Critical area
                if (m_aBinPoints[0, BIN_X0] <= x && x < m_aBinPoints[max, BIN_X0])
                {
                    min = 0;
                }
                else
                {
                    max = m_aBinPoints.GetLength(0) - 1;
                }
            }
            while (min < max)
            {
                // Rounds the midpoint up so that setting min to n always makes progress and the
                // loop ends.
                int n = (min + max + 1) / 2;
                if (x < m_aBinPoints[n, BIN_X0])
                {
                    max = n - 1;
                }
                else
                {
                    min = n;
                }
            }
            return min;
        }
        /// <summary>
        /// Allocates the start-index table at the initial block capacity.
        /// </summary>
        /// <summary>
        /// Pushes the point count into the subclass's bindable PointCount property (the generic half
        /// calls it, DigitalLineSeries, LiteLineSeries, LiteFreeformLineSeries and SampleDataBlockSeries override it).
        /// </summary>
        internal virtual void UpdatePointCountBindableProperty()
        {
        }
        internal virtual void CreateBlockStorage()
        {
            m_iBlockCapacity = ciSampleBlocksInitCount;
            m_aSampleIndex = new int[m_iBlockCapacity];
        }

        internal virtual int FindBlockForX(double x, out int blockIndex, out int indexInBlock)
        {
            throw new NotSupportedException();
        }
        internal virtual bool TryGetPoint(int index, ref int blockIndex,
            ref int blockStart, out PointDouble2D point)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Sets the bin width from the view span per pixel, truncated and never below one. For
        /// example a span of 5000 over 800 pixels gives 6.25 and a bin width of 6. The unrounded
        /// ratio is returned.
        /// </summary>
        internal virtual double ComputeRenderStartX(double minX, double maxX, float graphWidth)
        {
            double pointsPerPixel = (maxX - minX) / graphWidth;
            int pointsPerPixelInt = (int)pointsPerPixel;
            if (pointsPerPixelInt < 1) pointsPerPixelInt = 1;
            if (pointsPerPixelInt != m_iPointsPerPixel) m_iPointsPerPixel = pointsPerPixelInt;
            return pointsPerPixel;
        }
        internal bool inhwj(double minX, double maxX)
        {
            if (m_listSeriesEventMarkers != null && 0 < m_listSeriesEventMarkers.Count)
            {
                foreach (var eventMarker in m_listSeriesEventMarkers)
                {
                    if (eventMarker.m_bVisible)
                    {
                        if ((eventMarker.m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue) &&
                            ((eventMarker.m_dXValue < minX) || (maxX < eventMarker.m_dXValue)))
                        {
                            continue;
                        }
                        if ((eventMarker.m_enumVertPosition == SeriesEventMarkerVerticalPosition.AtYValue) &&
                            ((eventMarker.m_dYValue < m_axisY.m_dMinimum) || (m_axisY.m_dMaximum < eventMarker.m_dYValue)))
                        {
                            continue;
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        internal int m_iScrollModePointsKeepLevel = 5;
        /// <summary>
        /// Recomputes how many bins are live and the first visible bin. While the current bin is
        /// still filling with a full bin width of samples left, that bin is excluded from the
        /// count.
        /// </summary>
        internal void UpdateStartIndexAndColumnCount(double minX)
        {
            if (m_aBinPoints == null) return;
            naubc = true;
            int lastBin = m_iBinIndexActive;
            if (m_iRemainingPointCountInBin == m_iPointsPerPixel)
            {
                lastBin--;
                if (lastBin < 0)
                {
                    if (m_bBinDataWrapped)
                    {
                        lastBin = m_iBinMaxIndex;
                    }
                    else
                    {
                        lastBin = 0;
                    }
                }
            }
            // Counts bins from oldest to newest, adding the array length when the ring has
            // wrapped. For example with 1200 slots, oldest at 1000 and newest at 99, the count is
            // 1200 - 1000 + 99 + 1 = 300.
            if (m_iBinStartIndexForAllData <= lastBin)
            {
                m_iBinCountToRender = lastBin - m_iBinStartIndexForAllData + 1;
            }
            else
            {
                m_iBinCountToRender = m_aBinPoints.GetLength(0) - m_iBinStartIndexForAllData + lastBin + 1;
            }
            m_iDrawStartIndex = mjlpw(minX);
        }
        internal override void FreeDrawData(bool freeAll = false)
        {
            base.FreeDrawData(freeAll);
            if (freeAll)
            {
                m_aBinPoints = null;
                naubl = null;
                if (m_listSeriesEventMarkers != null && 0 < m_listSeriesEventMarkers.Count)
                {
                    foreach (SeriesEventMarker eventMarker in m_listSeriesEventMarkers)
                    {
                        eventMarker.FreeDrawData(freeAll);
                    }
                }
            }
            if (naucm != null)
            {
                naucm.Dispose();
                naucm = null;
            }
            m_bRefreshAllDDFromBlocks = true;
            m_iFirstNewBlockIndex = m_iStartBlockIndexForAllData;
        }
        internal void TraceSection(string operation, bool busy)
        {
            m_bModifyingDataPoints = busy;
            m_strUsingDataPointLastUpdate = operation;
        }
        public virtual bool SolveNearestSampleByValue(double xValue, double yValue, out double nearestSampleXValue, out double nearestSampleYValue, out int nearestIndex)
        {
            throw new NotSupportedException();
        }

        public virtual bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
        {
            throw new NotSupportedException();
        }

        public bool SolveNearestSampleByCoord(int xCoordinate, int yCoordinate, out double nearestSampleXValue, out double nearestSampleYValue, out int nearestIndex)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(StringTable.Get(11732), StringTable.Get(11536));
            }
            nearestIndex = -1;
            nearestSampleXValue = 0;
            nearestSampleYValue = 0;
            if (m_axisX == null || m_axisY == null)
            {
                return false;
            }

            double xValue;
            double yValue;
            bool tr1 = m_axisX.CoordToValue(xCoordinate, out xValue, false, true);
            bool tr2 = m_axisY.CoordToValue(yCoordinate, out yValue, true);
            if (!tr1 || !tr2)
            {
                return false;
            }
            return SolveNearestSampleByValue(xValue, yValue, out nearestSampleXValue, out nearestSampleYValue, out nearestIndex);
        }

        public override void Clear()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(StringTable.Get(11626), StringTable.Get(11612));
            }
            ReleaseBlockData();
            ChildPropertyChanged(this, this, 0u, "");
        }
        /// <summary>
        /// Resets all sample, block and bin bookkeeping under the data lock while flagged busy, so
        /// concurrent readers see the busy flag and throw. With reset the block table is
        /// reallocated and draw buffers are fully freed.
        /// </summary>
        internal virtual void ReleaseBlockData(bool reset = true)
        {
            lock (m_lockPointsChanged)
            {
                if (m_bModifyingDataPoints)
                {
                    throw new Exception(StringTable.Get(11426));
                }
                TraceSection(StringTable.Get(11495), true);
                m_iActualPointCount = 0;
                m_iBinIndexActive = -1;
                m_iBinStartIndexForAllData = 0;
                m_iBinCountToRender = 0;
                naubp = 0;
                m_bBinDataWrapped = false;
                m_iFirstNewBlockIndex = 0;
                m_iLinePreviousUpdateLastSampleIndex = -1;
                m_iStartBlockIndexForAllData = 0;
                m_iStartBlockIndexForReader = 0;
                m_iIndexToBlockStartForReader = 0;
                m_iBlocksInUseCount = 0;
                m_iNextBlockAddIndex = 0;
                m_stat.Reset();
                m_stat.PointCount = m_iActualPointCount;
                m_stat.StatDataValid = false;
                if (reset)
                {
                    CreateBlockStorage();
                }
                TraceSection(StringTable.Get(11495), false);
            }
            m_aHasPointsChangedSinceLastDrawdataUpdate[0] = true;
            m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;
            FreeDrawData(reset);
        }
        internal override long GetPointCountLong()
        {
            return m_iActualPointCount;
        }
        /// <summary>
        /// Maps the Y axis segment to clip space, where the viewport height spans 2 units. The
        /// bottom of the segment is the reference, or the top when the axis is reversed and the
        /// scale is negated. The offset value is added in pixels.
        /// </summary>
        internal virtual void mjlqa(out float offsetY, out float scaleY)
        {
            m_axisY.GetGraphSegmentTopAndHeight(out var coordinateMin, out var heightCoord);
            _ = m_axisY.Minimum;
            _ = m_axisY.Maximum;
            // A height below one pixel is treated as one.
            if (heightCoord < 1)
            {
                heightCoord = 1;
            }
            scaleY = 2 / m_chart.m_iClientSizeH;
            float dBottomStay = coordinateMin;
            if (m_axisY.m_bReversed)
            {
                scaleY = -scaleY;
            }
            else
            {
                dBottomStay += heightCoord;
            }
            offsetY = 1 - (dBottomStay) / m_chart.m_iClientSizeH * 2 + (float)(m_dOffset * m_dYFactor * scaleY);
        }

        /// <summary>
        /// Computes the X part of the GPU transform. Raw mode also fixes the visible sample window;
        /// binned mode maps bins across the whole plot width.
        /// </summary>
        internal virtual void inhxw(double minX, double maxX, bool reversedY,
            bool grabVisible, out float offsetX, out float scaleX)
        {
            offsetX = 0;
            float widthRatio = (float)m_chart.GetChartAreaHeight / m_chart.m_iClientSizeW;
            if (!m_bRenderingDataPacked)
            {
                scaleX = uwnvn(widthRatio, maxX - minX, m_chart.m_iClientSizeW);
                double val = minX, val2 = maxX;
                if (grabVisible)
                {
                    // Grabbing visible data widens the window to 1.2 times the range, starting one
                    // tenth of that widened width before minX. For a range of 100 the window runs
                    // from minX - 12 to minX + 108.
                    var w = (maxX - minX) * 1.2;
                    val = minX - w / 10;
                    val2 = val + w;
                }
                var min = FindBlockForX(val, out nauaw, out nauax);
                var max = FindBlockForX(val2, out _, out _);
                // One extra sample on each side keeps the lines to off-screen neighbours drawn;
                // the count is capped at the samples that remain.
                m_iPointCountToRender = max - min + 2;
                if (m_iActualPointCount <= min + m_iPointCountToRender - 1)
                {
                    m_iPointCountToRender = m_iActualPointCount - min;
                }
                if (0 < m_iPointCountToRender)
                {
                    double firstX = GetSeriesXFromIndex(min);
                    float yReference = m_chart.m_iMarginLeft;
                    if (reversedY)
                    {
                        yReference = m_chart.m_iClientSizeW - m_chart.m_iMarginRight;
                        scaleX = -scaleX;
                        widthRatio = -widthRatio;
                    }
                    offsetX = CalculateDeviceX(m_chart.m_iClientSizeW, widthRatio, yReference, firstX, minX, maxX - minX, scaleX);
                    return;
                }
            }
            else
            {
                scaleX = inhxh(m_chart.m_iClientSizeW);
                if (!naubc) UpdateStartIndexAndColumnCount(minX);
                if (m_iBinCountToRender <= 0) return;
                double firstBinX = m_aBinPoints[m_iBinStartIndexForAllData, 0];
                m_iDrawStartIndex = 0;
                m_iPointCountToRender = m_iBinCountToRender;
                if (grabVisible)
                {
                    // With visible grabbing two vertices are counted per bin.
                    m_iPointCountToRender *= 2;
                }
                double xRange = maxX - minX;
                float yReference2 = m_chart.m_iMarginLeft;
                if (reversedY)
                {
                    yReference2 = m_chart.m_iClientSizeW - m_chart.m_iMarginRight;
                    scaleX = -scaleX;
                    widthRatio = -widthRatio;
                }
                offsetX = inhxi(m_chart.m_iClientSizeW, widthRatio, yReference2, firstBinX, minX, xRange);
            }
        }
        #region --- Internal ---
        internal override ColorRD GetTitleTextColor()
        {
            if (m_title == null)
            {
                return base.GetTitleTextColor();
            }
            else
            {
                return m_title.m_color;
            }
        }

        internal override String GetTitleText()
        {
            if (m_title == null)
            {
                return string.Empty;
            }
            else
            {
                return m_title.m_strTitleText;
            }
        }

        internal override ColorRD GetDataCursorLabelColor()
        {
            return m_color;
        }
        #endregion

        #region --- Public ---

        /// <summary>
        /// Scans samples after startIndex within [minX, maxX] for a level crossing. A positive edge
        /// is the first pair with prev &lt; level &lt;= current; a negative edge is prev &gt; level
        /// &gt;= current. Returns the X of the crossing sample.
        /// </summary>
        internal bool mtzsj(out double triggerX, int startIndex, int blockIndex,
            double level, double minX, double maxX, TriggeringEdge edge)
        {
            int nLastCA = m_aSampleIndex[blockIndex];
            for (int i = startIndex + 1; i < m_iActualPointCount; i++)
            {
                double dX = GetSeriesXFromIndex(i);
                if (dX < minX)
                {
                    continue;
                }
                if (maxX < dX)
                {
                    break;
                }
                double val1;
                bool b = FindPointBlock(i - 1, ref blockIndex, ref nLastCA, out val1);
                double val2;
                bool b2 = FindPointBlock(i, ref blockIndex, ref nLastCA, out val2);
                if (b & b2)
                {
                    if (edge == TriggeringEdge.Raising)
                    {
                        if (val1 < level && level <= val2)
                        {
                            triggerX = dX;
                            return true;
                        }
                    }
                    else
                    {
                        if (val2 <= level && level < val1)
                        {
                            triggerX = dX;
                            return true;
                        }
                    }
                }
            }
            triggerX = 0;
            return false;
        }

        /// <summary>
        /// Intersects the segment between two screen points with the cursor area and keeps the
        /// candidate nearest the cursor; its values come from converting the pixel position back
        /// through the axes. NaN is returned when there is no candidate.
        /// </summary>
        internal PointFloat inhwn(PointFloat point1, PointFloat point2, tasqq segment,
            RectangleRD area, int segmentIndex, long index1, long index2, PointFloat cursorPoint, ref float distance, out PointDouble2D value)
        {
            List<PointFloat> list0 = new List<PointFloat>(2);
            var list = muaoh(point1, point2, area, segment, segmentIndex);
            if (list != null && 0 < list.Count)
            {
                list0.AddRange(list);
            }
            PointFloat[] array = new PointFloat[] { point1, point2 };
            List<bool> list2 = muaoi(list0, array);
            PointFloat pointFloat = new PointFloat();
            int bestIntersectionIndex = 0;
            long bestCA = -1;
            this.muaog(list0, list2, point1.X, index1, 1,
                point2.X, index2, 1, cursorPoint, ref pointFloat, ref bestCA, ref bestIntersectionIndex, ref distance);
            if (0 <= bestCA)
            {
                m_axisX.muddw((int)pointFloat.X, out double nn, false);
                m_axisY.CoordToValueInternal(pointFloat.Y, out double nn2);
                value = new PointDouble2D(nn, nn2);
                return pointFloat;
            }
            value = new PointDouble2D(double.NaN, double.NaN);
            return new PointFloat(float.NaN, float.NaN);
        }
        #endregion

        internal const int BIN_X0 = 0, BIN_Y0 = 1, BIN_X1 = 2, BIN_Y1 = 3;
        [System.NonSerialized]
        internal XAxisScrollMode m_lastXAxisScrollMode;
        [System.NonSerialized]
        internal bool m_bLastXAxisReverseStatus;
        [System.NonSerialized]
        internal float m_fEdgeHorizontal;
        [System.NonSerialized]
        internal float m_fEdgeVertical;
        [System.NonSerialized]
        internal int m_iPointsPerPixel;
        [System.NonSerialized]
        internal int m_iMinPointPerPixelCountForColumnPacking = 3;
        [System.NonSerialized]
        internal double m_dColumnPackingXMin;
        [System.NonSerialized]
        internal double m_dColumnPackingXMax;
        [System.NonSerialized]
        internal int m_iActualPointCount;
        [System.NonSerialized]
        internal double naucb = double.MinValue;
        [System.NonSerialized]
        internal double m_dYFactor;
        [System.NonSerialized]
        internal double m_dPrevUpdateXMin = double.MaxValue;
        [System.NonSerialized]
        internal double m_dPrevUpdateXMax = double.MaxValue;
        [System.NonSerialized]
        internal int[] m_aSampleIndex;
        [System.NonSerialized]
        internal double[,] m_aBinPoints;
        [System.NonSerialized]
        internal double[,] naubl;
        [System.NonSerialized]
        internal bool m_bBinDataWrapped;
        [System.NonSerialized]
        internal int m_iBinIndexActive;
        [System.NonSerialized]
        internal int m_iBinCountToRender;
        [System.NonSerialized]
        internal int naubp;
        [System.NonSerialized]
        internal int m_iBinMaxIndex;
        [System.NonSerialized]
        internal int naucr = -1;
        [System.NonSerialized]
        internal LineSeriesStat m_stat;
        [System.NonSerialized]
        internal float m_fLastAvailableWidth = float.MinValue;
        [System.NonSerialized]
        internal bool m_bRefreshAllDDFromBlocks = true;
        [System.NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData naucm;
        [System.NonSerialized]
        internal bool[] m_aHasPointsChangedSinceLastDrawdataUpdate = new bool[2] { true, true };
        [System.NonSerialized]
        internal float naucq = float.MinValue;
        [System.NonSerialized]
        private bool m_bGrabVisible;
        internal double m_dLineWidth = 1;
        [NonSerialized]
        internal ColorRD m_color;
        [NonSerialized]
        internal int m_iBlockCapacity;
        [NonSerialized]
        internal int m_iStartBlockIndexForAllData;
        [NonSerialized]
        internal int m_iNextBlockAddIndex;
        [NonSerialized]
        internal int m_iBlocksInUseCount;
        [NonSerialized]
        internal int m_iFirstNewBlockIndex;
        [NonSerialized]
        internal int nauav;
        [NonSerialized]
        internal int nauaw;
        [NonSerialized]
        internal int nauax;
        [NonSerialized]
        internal int m_iDrawStartIndex;
        [NonSerialized]
        internal int m_iPointCountToRender;
        [NonSerialized]
        internal int m_iStartBlockIndexForReader;
        [NonSerialized]
        internal int m_iIndexToBlockStartForReader;
        [NonSerialized]
        internal bool naubc;
        [NonSerialized]
        internal int m_iRemainingPointCountInBin;
        [NonSerialized]
        internal double naubg;
        [NonSerialized]
        internal double naubh;
        [NonSerialized]
        internal double m_dNextXMaxOnResample = double.NaN;
        [NonSerialized]
        internal int m_iBinStartIndexForAllData;
        internal const int ciSampleBlocksInitCount = 1000;
        internal SeriesEventMarkerList m_listSeriesEventMarkers = new SeriesEventMarkerList();
        internal LimitYToSegment m_eLimitYToSegment;

        #region --- Title, ITitled ---
        internal SeriesTitle m_title;
        internal System.Windows.Media.Color m_colorRef;

        #endregion

        #region --- IDataCursor ---
        /// <summary>
        /// Data cursor lookup. In snap mode it searches the nearest drawn sample outward from the
        /// cursor X in both directions, skipping samples outside the area. It stops when a sample's
        /// horizontal gap squared exceeds the best squared distance. Otherwise it walks the line
        /// segments spanning the cursor X and intersects the one under it.
        /// </summary>
        PointDouble2D ElvaRo.WPF.ChartingMVVM.DataCursor.IDataCursor<PointDouble2D>.findNearestSourcePoint(PointFloat cursorPoint, ElvaRo.WPF.ChartingMVVM.DataCursor.DataCursor cursor, out PointFloat snappedPoint, out float distance)
        {
            distance = float.MaxValue;
            if (!m_bEnableCursorTracking || !m_bVisible || m_iActualPointCount < 1)
            {
                snappedPoint = new PointFloat(float.NaN, float.NaN);
                return new PointDouble2D(double.NaN, double.NaN);
            }
            float x = cursorPoint.X;
            bool bReversed = m_axisX.m_bReversed;
            double xValue;
            // Rounding up on a reversed axis makes truncation pick the pixel on the same side as
            // on a normal axis.
            m_axisX.muddw(bReversed ? ((int)(x + 1.0)) : ((int)x), out xValue, false);
            ViewXY viewXY = this.m_owner as ViewXY;
            int segmentIndex = this.m_axisX.muddq(x);
            if (segmentIndex < 0)
            {
                snappedPoint = new PointFloat(float.NaN, float.NaN);
                return new PointDouble2D(double.NaN, double.NaN);
            }
            float segmentTop;
            float segmentHeight;
            this.m_axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
            RectangleRD area = this.m_axisX.mudej((int)x, (int)cursorPoint.Y, segmentIndex, true).DrawRectangle;
            bool bClampY = this.m_eLimitYToSegment != LimitYToSegment.None;
            if (bClampY)
            {
                area.Y = segmentTop;
                area.Height = segmentHeight;
            }
            float minDistance = float.MaxValue;
            PointDouble2D result = new PointDouble2D(double.NaN, double.NaN);
            PointFloat ptClosestSnappedDataPoint = new PointFloat(float.NaN, float.NaN);
            if (cursor.m_bSnapToNearestDataPoint)
            {
                int i = this.FindBlockForX(xValue, out int minIndex, out int minNextIndex);
                int nextminnext = this.m_aSampleIndex[minIndex];
                int iBack = i - 1;
                while (this.TryGetPoint(i, ref minIndex, ref nextminnext, out var pt))
                {
                    pt.Y += m_dOffset;
                    var ptCoordDataPoint = viewXY.ValueToCoordNonDPI(pt.X, pt.Y, segmentTop, segmentHeight, this.m_axisX, this.m_axisY);
                    if (!area.Contains(ElvaRo.Common.InternalExtensions.InternalExtensions.ToRD(ptCoordDataPoint)))
                    {
                        i += 1;
                        continue;
                    }
                    float dist = MathRoutines.RelativeDistanceOfPoints(ptCoordDataPoint, cursorPoint);
                    if (dist < minDistance)
                    {
                        minDistance = dist;
                        result = pt;
                        ptClosestSnappedDataPoint = ptCoordDataPoint;
                        continue;
                    }
                    else
                    {
                        float deltaX = ptCoordDataPoint.X - x;
                        if (deltaX * deltaX < minDistance)
                        {
                            i += 1;
                            continue;
                        }

                    }
                    break;
                }
                while (0 <= iBack)
                {
                    var pt = this.GetSeriesDataPointFromIndex(iBack);
                    pt.m_Y += m_dOffset;
                    var ptCoordDataPoint = viewXY.ValueToCoordNonDPI(pt.m_X, pt.m_Y, segmentTop, segmentHeight, this.m_axisX, this.m_axisY);
                    if (!area.Contains(ElvaRo.Common.InternalExtensions.InternalExtensions.ToRD(ptCoordDataPoint)))
                    {
                        iBack -= 1;
                        continue;
                    }
                    float dist = MathRoutines.RelativeDistanceOfPoints(ptCoordDataPoint, cursorPoint);
                    if (dist < minDistance)
                    {
                        minDistance = dist;
                        result = pt;
                        ptClosestSnappedDataPoint = ptCoordDataPoint;
                        iBack -= 1;
                    }
                    else
                    {
                        float deltaX = ptCoordDataPoint.X - x;
                        if (!(deltaX * deltaX < minDistance))
                        {
                            break;
                        }
                        iBack -= 1;
                    }
                }
            }
            else
            {
                tasqq valueRange = this.m_axisX.mudej((int)x, (int)cursorPoint.Y, segmentIndex, true);
                if (valueRange == null)
                {
                    snappedPoint = new PointFloat(float.NaN, float.NaN);
                    return new PointDouble2D(double.NaN, double.NaN);
                }
                int blockIndex = m_iStartBlockIndexForAllData;
                int lastBin = (this.m_aBinPoints != null) ? this.m_aBinPoints.GetLength(0) - 1 : -1;
                int index;
                int lastIndex;
                double x1Value, y1Value;
                if (this.m_bRenderingDataPacked)
                {
                    // Starts one bin before the bin under the cursor so the segment entering it is
                    // considered, wrapping to the last slot when the ring is full.
                    index = this.mjlpw(xValue) - 1;
                    if (index < 0)
                    {
                        if (this.m_bBinDataWrapped) index = lastBin;
                        else index = 0;
                    }
                    lastIndex = m_iBinIndexActive;
                    if (index == lastIndex || lastBin == lastIndex)
                    {
                        x1Value = this.m_aBinPoints[index, BIN_X0];
                        y1Value = this.m_aBinPoints[index, BIN_Y0] + m_dOffset;
                        muaoj(cursorPoint, ref minDistance, ref ptClosestSnappedDataPoint, ref result, x1Value, y1Value, x1Value, y1Value, valueRange, bClampY, out _, true);
                        snappedPoint = ptClosestSnappedDataPoint;
                        return new PointDouble2D(x1Value, y1Value);
                    }
                }
                else
                {
                    index = this.FindBlockForX(xValue, out blockIndex, out _);
                    if (index < 0) index = 0;
                    lastIndex = this.m_iActualPointCount - 1;
                }
                int blockStart = this.m_aSampleIndex[blockIndex];
                PointDouble2D pair;
                if (this.m_bRenderingDataPacked)
                {
                    x1Value = this.m_aBinPoints[index, BIN_X0];
                    y1Value = this.m_aBinPoints[index, BIN_Y0] + m_dOffset;
                }
                else
                {
                    if (!this.TryGetPoint(index, ref blockIndex, ref blockStart, out pair))
                    {
                        snappedPoint = new PointFloat(float.NaN, float.NaN);
                        return new PointDouble2D(double.NaN, double.NaN);
                    }
                    x1Value = pair.X;
                    y1Value = pair.Y + m_dOffset;
                }
                float x1 = this.m_axisX.mtyav(x1Value, false, valueRange);
                float y1 = m_axisY.ValueToCoordNonDPI(y1Value);
                if (index == lastIndex)
                {
                    result.X = x1Value;
                    result.Y = y1Value;
                    ptClosestSnappedDataPoint = new PointFloat(x1, y1);
                    minDistance = (y1 - cursorPoint.Y) * (y1 - cursorPoint.Y);
                }
                else
                {
                    while (index++ != lastIndex)
                    {
                        double x2Value, y2Value;
                        if (this.m_bRenderingDataPacked)
                        {
                            // On reaching the end of a full ring the walk wraps to slot zero.
                            if (lastBin <= index && this.m_bBinDataWrapped)
                            {
                                index = 0;
                            }
                            x2Value = this.m_aBinPoints[index, BIN_X1];
                            y2Value = this.m_aBinPoints[index, BIN_Y1] + m_dOffset;
                        }
                        else
                        {
                            if (!this.TryGetPoint(index, ref blockIndex, ref blockStart, out pair))
                            {
                                break;
                            }
                            x2Value = pair.X;
                            y2Value = pair.Y + m_dOffset;
                        }
                        if (valueRange.Maximum < x1Value)
                        {
                            break;
                        }
                        float x2 = this.m_axisX.mtyav(x2Value, false, valueRange);
                        float y2 = this.m_axisY.ValueToCoordNonDPI(y2Value);
                        if (bReversed ? (x2 <= x && x <= x1) : (x1 <= x && x <= x2))
                        {
                            if (x1Value == xValue) // on data point
                            {
                                snappedPoint = new PointFloat(x1, y1);
                                result = new PointDouble2D(x1Value, y1Value);
                            }
                            else if (x2Value == xValue) // on data point
                            {
                                snappedPoint = new PointFloat(x2, y2);
                                result = new PointDouble2D(x2Value, y2Value);
                            }
                            else
                            {
                                var P = new PointFloat(x1, y1);
                                var Q = new PointFloat(x2, y2);
                                snappedPoint = this.inhwn(P, Q, valueRange, area, segmentIndex, index - 1, index,
                                    cursorPoint, ref minDistance, out result);
                                // A flat segment snaps at the segment's Y so rounding in the
                                // back-conversion does not drift the value.
                                if (y1Value == y2Value)
                                {
                                    minDistance = (y1 - cursorPoint.Y) * (y1 - cursorPoint.Y);
                                    result.Y = y1Value;
                                }
                            }
                            if (!ElvaRo.Common.InternalExtensions.InternalExtensions.RDConv(snappedPoint).IsNaN)
                            {
                                return result;
                            }
                        }
                        if (bReversed ? (x2 < x) : (x < x1))
                        {
                            break;
                        }
                        x1Value = x2Value;
                        y1Value = y2Value;
                        x1 = x2;
                        y1 = y2;
                    }
                }
            }
            snappedPoint = ptClosestSnappedDataPoint;
            return result;
        }
        #endregion
    }
}

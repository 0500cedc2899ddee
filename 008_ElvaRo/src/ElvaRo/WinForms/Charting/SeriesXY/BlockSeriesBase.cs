/*
 * Keeps an XY series whose points live in a ring of blocks, and turns them into render data, hit
 * tests and cursor snaps. naucj holds the first global point index of each block, nauar is the
 * first used block, nauat the number of used blocks and nauaq the ring capacity; overridable hooks
 * such as uwnvl, uwnvm, uwnvp, uwnvu and uwnvr supply block contents, and their base versions
 * throw NotSupportedException. On each frame uwnvs calls ywedz when something changed, and ywedz
 * compares naubw, the X range per pixel from uwnvv, with naubx to either prepare raw block ranges
 * through inhxl or build per-pixel line bins in naubk and naubl through inhwh. uwnvs then exports
 * one of the two, plus an X/Y transform from inhxw and mjlqa. IsPositionOver, IsPositionOverBins,
 * inhwv and the data cursor read the same blocks and bins. Point reads and resets hold
 * m_lockPointsChanged, and while inhwl has set the nauby busy flag, point reads and rebuilds
 * throw.
 */
using System;
using System.Runtime.CompilerServices;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.EventMarkers;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
using ElvaRo.RenderingEngines.Gdi;

namespace ElvaRo.WinForms.Charting.SeriesXY
{
    /// <summary>
    /// Base class for block series.
    /// </summary>
    [Serializable]
    [System.ComponentModel.Description("Base class for block series.")]
    public abstract class BlockSeriesBase : SeriesBaseXY, ElvaRo.WinForms.Charting.DataCursor.IDataCursor<PointDouble2D>, ILegendBoxItem
    {
        /// <summary>
        /// Calls the base first, then disposes the owned title, both DrawData objects and the event
        /// markers, but only when disposing is true. The four references are cleared in both cases,
        /// so a finalizer pass drops them without touching other managed objects.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                m_title?.Dispose();
                naucm?.Dispose();
                naucl?.Dispose();
                if (m_listSeriesEventMarkers != null)
                {
                    // DisposeAllAndClear both disposes every marker and empties the list, so the
                    // list object itself is not reused with stale entries.
                    ExtensionsClass.DisposeAllAndClear(m_listSeriesEventMarkers);
                }
            }
            m_title = null;
            naucm = null;
            naucl = null;
            m_listSeriesEventMarkers = null;
        }
        #region --- Construct ---
        /// <summary>
        /// Leaves natkp and natkq unassigned. Code below that needs them checks for null: inhwv and
        /// SolveNearestSampleByCoord report no result, and uwnvs writes an all-zero transform.
        /// </summary>
        public BlockSeriesBase()
            : base()
        {
            Construct();
        }
        public BlockSeriesBase(ViewXY owner, AxisX axisX, AxisY axisY)
            : base(owner)
        {
            // natkq is the Y axis and natkp the X axis for every value-to-pixel conversion in this
            // class.
            natkq = axisY;
            natkp = axisX;
            // The axes are stored before this call and before Construct, so both run with the axes
            // already set.
            AssignHighlightingToProperAxis(owner);
            Construct();
        }
        /// <summary>
        /// Resets the block count nauat and the point count natwq to zero and sets yellow as the
        /// default color. natja (the render color) and m_colorRef (the System.Drawing color) are
        /// kept in step here, in the Color setter and after deserialization.
        /// </summary>
        protected override void Construct()
        {
            base.Construct();
            CreateTitle();
            nauat = 0;
            natwq = 0;
            natja = ColorRD.Yellow;
            m_colorRef = ChartExtensions.ToColor(natja);
        }
        /// <summary>
        /// The existing title is disposed before it is replaced, so calling CreateTitle again does
        /// not leave the previous SeriesTitle alive.
        /// </summary>
        protected override void CreateTitle()
        {
            base.CreateTitle();
            m_title?.Dispose();
            m_title = new SeriesTitle(this);
        }
        /// <summary>
        /// Replaces the title. The previous one is disposed only when it is a different object, so
        /// assigning the same instance again keeps it usable. A null title is replaced by a fresh
        /// default through CreateTitle only while m_bReferenceValidOpenForUse is set; otherwise
        /// m_title stays null, and GetSeriesName and GetTitleText then yield empty text.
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
                // The new title is re-parented so that it reports to this series rather than to
                // its previous owner.
                m_title.ChangeParentChartNode(this);
            }
            else
            {
                if (m_bReferenceValidOpenForUse)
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
                // Each public property in this class checks m_bDisposeCompleted and throws
                // ObjectDisposedException, except CursorTrackEnabled, which reads and writes its
                // flag without that check.
                if (m_bDisposeCompleted)
                {
                    throw new ObjectDisposedException(gtbbp.ljpln(12447), gtbbp.ljpln(12516));
                }
                return m_dOffset;
            }
            set
            {
                if (m_bDisposeCompleted)
                {
                    throw new ObjectDisposedException(gtbbp.ljpln(12490), (gtbbp.ljpln(12346)));
                }
                // m_dOffset is added to every Y before it is converted to pixels: in inhwv, hit
                // testing, cursor tracking and mjlqa's offsetY. For example, an offset of 5 draws
                // a Y value of 10 at the position of 15.
                m_dOffset = value;
                ExecPropertyChanged(this, this, 0u, "");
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
                if (m_bDisposeCompleted)
                {
                    throw new ObjectDisposedException(gtbbp.ljpln(12312), gtbbp.ljpln(12402));
                }
                return m_listSeriesEventMarkers;
            }
            set
            {
                if (m_bDisposeCompleted)
                {
                    throw new ObjectDisposedException(gtbbp.ljpln(12383), gtbbp.ljpln(13216));
                }
                // The markers of the current list are disposed before the list is replaced. The
                // new list's markers are then re-parented to this series.
                foreach (SeriesEventMarker oldMarker in m_listSeriesEventMarkers)
                {
                    oldMarker.Dispose();
                }
                m_listSeriesEventMarkers = value;
                if (m_listSeriesEventMarkers != null)
                {
                    foreach (SeriesEventMarker eventMarker in m_listSeriesEventMarkers)
                    {
                        // Null entries in the assigned list are kept but skipped when
                        // re-parenting.
                        if (eventMarker != null)
                        {
                            eventMarker.ChangeParentChartNode(this);
                        }
                    }
                }
                else
                {
                    // A null assignment becomes a new empty list, so this setter never leaves
                    // m_listSeriesEventMarkers null for the code that enumerates it.
                    m_listSeriesEventMarkers = new SeriesEventMarkerList();
                }
                ExecPropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Tells how often the source data is cleared when using X axis scroll mode.
        /// </summary>
        [System.ComponentModel.Description("Tells how often the source data is cleared when using X axis scroll mode.")]
        public int ScrollModePointsKeepLevel
        {
            get
            {
                if (m_bDisposeCompleted)
                {
                    throw new ObjectDisposedException(gtbbp.ljpln(13303), gtbbp.ljpln(13248));
                }
                return m_iScrollModePointsKeepLevel;
            }
            set
            {
                if (m_bDisposeCompleted)
                {
                    throw new ObjectDisposedException(gtbbp.ljpln(13076), gtbbp.ljpln(13060));
                }
                // value is passed by reference for both bounds so that it can be limited to the
                // range 1 to 100 before it is stored.
                ChartTools.LimitMinAndMaxToValues(1, 100, ref value, ref value);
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
                ExecPropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Sets naucg before calling the base. uwnvs then sees a pending refresh and runs ywedz on
        /// the next pass, and in raw mode inhxl restarts the upload from the first used block.
        /// </summary>
        public override void InvalidateData()
        {
            if (m_bDisposeCompleted)
            {
                throw new ObjectDisposedException(gtbbp.ljpln(10736), gtbbp.ljpln(10718));
            }
            naucg = true;
            base.InvalidateData();
        }
        /// <summary>
        /// Finds the data point nearest in pixels to the horizontal pixel x. It locates the X axis
        /// segment whose rectangle spans x and converts x to a value. uwnvu then finds the index at
        /// or before that value, and the method reads that point and the next one and returns
        /// whichever lies closer to x, with CoordBottom and CoordTop both set to that point's Y
        /// pixel.
        /// </summary>
        internal virtual LineSeriesCoordinateSolveResult inhwv(float x,
            int segmentIndex = -1, bool useDIP = false)
        {
            if (m_bDisposeCompleted)
            {
                throw new ObjectDisposedException(gtbbp.ljpln(10539), gtbbp.ljpln(10502));
            }
            // Without both axes, or with no points (natwq is the point count), there is nothing to
            // solve.
            if (natkp == null || natkq == null || natwq < 1)
            {
                return new LineSeriesCoordinateSolveResult { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
            }
            if (useDIP)
            {
                // Input in DIPs is converted to device pixels first, because every comparison
                // below works in pixels.
                x = DpiHelper.DipToPx(x, true);
            }
            bool bReversedX = natkp.m_bReversed;
            lock (m_lockPointsChanged)
            {
                // A negative segmentIndex means the caller does not know the segment, so the X
                // axis resolves it from the pixel through xqrmz.
                if (segmentIndex < 0)
                {
                    segmentIndex = natkp.xqrmz(x);
                }
                // Segment 0 searches the axis' yxkhn list and every other index searches yxkho.
                List<Lcal> listSegmentsX = (segmentIndex == 0) ? natkp.navbq.yxkhn : natkp.navbq.yxkho;
                Lcal axisSegmentX = null;
                for (int nn = 0; nn < listSegmentsX.Count; nn++)
                {
                    // Both rectangle edges count as inside, so a pixel exactly on a shared border
                    // goes to the first segment listed.
                    if (listSegmentsX[nn].oqoit.Left <= x && x <= listSegmentsX[nn].oqoit.Right)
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
                // x is rounded to a whole pixel before it is converted back to an axis value.
                natkp.xqrnh(MathRoutines.RoundToInt(x), out dVal, false);
                int min = nauar;
                int nMin = 0, max;
                // uwnvu returns the global index of the point at or before dVal, and its block in
                // min. max is then set to that block's first global index, so that uwnvk can use
                // min and max as a block cursor instead of searching again.
                int nResult = uwnvu(dVal, out min, out nMin);
                max = naucj[min];
                PointDouble2D ptMin, ptMax;
                if (!uwnvk(nResult, ref min, ref max, out ptMin))
                {
                    return new LineSeriesCoordinateSolveResult { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
                }
                float testX = natkp.xqrne(ptMin.m_X, false, axisSegmentX);
                // The found point must not lie right of x, or left of it on a reversed axis.
                // Otherwise x falls before the first point and nothing is returned. For example,
                // on a normal axis with x=100 and testX=120, the result is NoPointsFound.
                if ((bReversedX && testX < x) || (!bReversedX && x < testX))
                {
                    return new LineSeriesCoordinateSolveResult { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
                }
                else
                {
                    dMinVal = dMaxVal = ptMin.m_Y;
                }
                // The following point is read through the same cursor. If it cannot be read (x
                // beyond the last point), there is no pair to choose from and the result is
                // NoPointsFound, so this solver needs at least two points.
                if (uwnvk(nResult + 1, ref min, ref max, out ptMax))
                {
                    if (ptMax.m_Y < dMinVal)
                    {
                        dMinVal = ptMax.m_Y;
                    }
                    if (dMaxVal < ptMax.m_Y)
                    {
                        dMaxVal = ptMax.m_Y;
                    }
                }
                else
                {
                    return new LineSeriesCoordinateSolveResult { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
                }
                dVal = ptMin.m_X;
                double dVal2 = ptMax.m_X;
                float dX = natkp.xqrne(dVal, false, axisSegmentX);
                float dX2 = natkp.xqrne(dVal2, false, axisSegmentX);
                // Both Y pixels include m_dOffset, matching what is drawn on screen.
                float dBottom = natkq.faozf(ptMin.m_Y + m_dOffset);
                float dBottom2 = natkq.faozf(ptMax.m_Y + m_dOffset);
                LineSeriesCoordinateSolveResult result = new LineSeriesCoordinateSolveResult();
                result.SolveStatus = LineSeriesSolveStatus.OK;
                result.PointCount = 1;
                float d1 = (float)Math.Abs(dX - x);
                float d2 = (float)Math.Abs(dX2 - x);
                // The strict comparison gives ties to the later point. For example, with dX=100,
                // dX2=110 and x=105, both distances are 5 and index nResult+1 is returned.
                if (d1 < d2)
                {
                    // Only the output coordinates are converted back to DIPs; the comparison above
                    // stays in pixels.
                    result.NearestX = useDIP ? DpiHelper.PxToDip(dX, true) : dX;
                    result.MinIndex = nResult;
                    result.CoordBottom = result.CoordTop = useDIP ? DpiHelper.PxToDip(dBottom, false) : dBottom;
                }
                else
                {
                    result.NearestX = useDIP ? DpiHelper.PxToDip(dX2, true) : dX2;
                    result.MinIndex = nResult + 1;
                    result.CoordBottom = result.CoordTop = useDIP ? DpiHelper.PxToDip(dBottom2, false) : dBottom2;
                }
                return result;
            }
        }
        /// <summary>
        /// Tests whether a point lies on the drawn series. Y is converted to pixels at once. X
        /// stays as given until CoordToValue has read it with the useDIP flag, and is converted
        /// afterwards. Raw mode walks neighbouring data segments and bin mode tests the bins; in
        /// both, the tolerance is half the line width plus a couple of pixels.
        /// </summary>
        public override bool IsPositionOver(int x, int y, bool useDIP = true)
        {
            if (m_bDisposeCompleted)
            {
                throw new ObjectDisposedException(gtbbp.ljpln(10294), gtbbp.ljpln(10278));
            }
            if (useDIP)
            {
                y = (int)DpiHelper.DipToPx((float)y, false);
            }
            double dVal;
            // The X axis' active range (navbu) is set by the first drawn frame; before it the series is drawn nowhere.
            if (m_Chart != null && natkp != null && natkq != null && 0 < natwq && natkp.navbu != null)
            {
                if (natkp.CoordToValue(x, out dVal, false, useDIP))
                {
                    // The pixel edges of the active range are converted to values to get value
                    // units per pixel. dCompensate is that times half of (line width + 2). For
                    // example, a 0..1000 range over 500 px with width 2 gives 2 * 4 / 2 = 4 value
                    // units of slack at each end.
                    natkp.CoordsToValues(new int[]{ (int)natkp.navbu.oqoit.Left,
                        (int)natkp.navbu.oqoit.Right }, out double[] hitVals, false);
                    double dCompensate = (hitVals[1] - hitVals[0]) /
                        natkp.navbu.oqoit.Width * (m_dLineWidth + 2) / 2;
                    // Cursor values beyond the first or last data X, plus the slack, are rejected
                    // before any per-point work.
                    if (dVal < mjlpm() - dCompensate)
                    {
                        return false;
                    }
                    if (GetPointY(natwq - 1) + dCompensate < dVal)
                    {
                        return false;
                    }
                    int min;
                    int nextmin;
                    // uwnvu gives the index of the point at or before dVal. Results outside
                    // 0..natwq-1 mean that no point can anchor the search.
                    int result = uwnvu(dVal, out min, out nextmin);
                    if (result < 0 || natwq <= result)
                    {
                        return false;
                    }
                    nextmin = naucj[min];
                    float dWidth = (float)m_Chart.ibitf();
                    // naubw is refreshed from the whole axis range and the graph width before the
                    // mode flag nauch is read below.
                    uwnvv(natkp.m_dMinimum, natkp.m_dMaximum, dWidth);
                    // The hit tolerance is in pixels: half the line width plus 2, so 3 px for a
                    // 2-px line.
                    float dDistance = (float)(m_dLineWidth / 2 + 2);
                    if (useDIP)
                    {
                        x = (int)DpiHelper.DipToPx((float)x, true);
                    }
                    PointFloat ptTarget = new PointFloat(x, y);
                    // In raw mode the code walks from the found point first backwards, then
                    // forwards. It measures the pixel distance from the target to each segment
                    // between consecutive points and stops a direction once distances start
                    // growing, because the nearest part of the line has then been passed.
                    if (!nauch)
                    {
                        uwnvk(result, ref min, ref nextmin, out var pt);
                        float dPointDistance = float.MaxValue;
                        float dPrevDistance = float.MaxValue;
                        PointFloat ptCoord = new PointFloat(natkp.ValueToCoord(pt.m_X, useDIP), natkq.ValueToCoord(pt.m_Y + m_dOffset, useDIP));
                        int nResult = result;
                        // dPrevDistance starts at MaxValue, so the first step always runs. That
                        // step measures to the degenerate segment from the point to itself, which
                        // is the plain distance to the point.
                        while (0 < result && dPointDistance <= dPrevDistance)
                        {
                            // The cursor is reset to the first used block before each read, so
                            // uwnvk scans from the start of the ring instead of relying on a
                            // cursor left by an earlier index.
                            min = nauar;
                            nextmin = naucj[min];
                            uwnvk(result, ref min, ref nextmin, out var pt2);
                            PointFloat ptCoord2 = new PointFloat(natkp.ValueToCoord(pt2.m_X, useDIP), natkq.ValueToCoord(pt2.m_Y + m_dOffset, useDIP));
                            dPointDistance = MathRoutines.PointDistanceFromLineSegment(ptCoord, ptCoord2, ptTarget);
                            if (dPointDistance <= dDistance)
                            {
                                return true;
                            }
                            // A distance larger than the one before means the walk is moving away
                            // from the target, so the rest of this direction is skipped.
                            if (dPrevDistance < dPointDistance)
                            {
                                break;
                            }
                            dPrevDistance = dPointDistance;
                            result--;
                            ptCoord = ptCoord2;
                        }
                        // The forward walk restarts from the found point and its pixel position,
                        // with its own distance history.
                        result = nResult;
                        ptCoord = new PointFloat(natkp.ValueToCoord(pt.m_X, useDIP), natkq.ValueToCoord(pt.m_Y + m_dOffset, useDIP));
                        dPrevDistance = float.MaxValue;
                        min = nauar;
                        nextmin = naucj[min];
                        // The walk stops before the last index, so result+1 never goes past
                        // natwq-1.
                        while (result + 1 < natwq)
                        {
                            uwnvk(result, ref min, ref nextmin, out var pt2);
                            PointFloat ptCoord2 = new PointFloat(natkp.ValueToCoord(pt2.m_X, useDIP), 
                                natkq.ValueToCoord(pt2.m_Y + m_dOffset, useDIP));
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
                        // In bin mode mjlpw finds the bin whose X range covers the cursor value.
                        // The bin arrays exist only after inhwh has run, hence the null check.
                        if (naubk != null)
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
        /// Tells whether a bin index currently holds data. Once the ring has wrapped (naubm), every
        /// row is valid; before that, only naubj through naubn are. For example, with naubj=0,
        /// naubn=7 and no wrap, bin 3 is valid and bin 8 is not.
        /// </summary>
        internal bool inhvz(int binIndex)
        {
            if (binIndex < 0 || naubk == null || naubk.GetLength(0) <= binIndex)
            {
                return false;
            }
            return naubm || (naubj <= binIndex && !(binIndex > naubn));
        }
        /// <summary>
        /// natja is not serialized, so it is rebuilt from the serialized m_colorRef, and naucr
        /// returns to its field default of -1.
        /// </summary>
        [OnDeserialized]
        void RestoreAfterDeserialization(StreamingContext context)
        {
            natja = ChartExtensions.ColorToRD(m_colorRef);
            naucr = -1;
        }
        /// <summary>
        /// Each bin row holds one line piece from (X0,Y0) to (X1,Y1). The method tests the starting
        /// bin, then walks left and right. In each direction it tests the connector between
        /// adjacent bins and each bin's own piece, keeping the smallest distance seen, and stops
        /// when a distance exceeds it. The tolerance is half the line width plus 1 pixel.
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
            // An invalid starting bin leaves bHasC0 false, so the first step of each walk skips
            // the connector that would have started at it.
            if (inhvz(binIndex))
            {
                bHasC0 = true;
                ptC0 = new PointFloat(natkp.ValueToCoord(naubk[binIndex, BIN_X0], useDIP), natkq.ValueToCoord(naubk[binIndex, BIN_Y0] + m_dOffset, useDIP));
                ptC1 = new PointFloat(natkp.ValueToCoord(naubk[binIndex, BIN_X1], useDIP), natkq.ValueToCoord(naubk[binIndex, BIN_Y1] + m_dOffset, useDIP));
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
            // The walks do not wrap around the ring ends. inhvz returns false at -1 and at the
            // array length, which ends the loop.
            while (inhvz(binIndex) && dPointDistance <= dPrevDistance)
            {
                // ptC3 is the end of the bin to the left; the segment from ptC0 to ptC3 is the
                // connector joining the two bins.
                PointFloat ptC3 = new PointFloat(natkp.ValueToCoord(naubk[binIndex, BIN_X1], useDIP), natkq.ValueToCoord(naubk[binIndex, BIN_Y1] + m_dOffset, useDIP));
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
                PointFloat ptC1_ = new PointFloat(natkp.ValueToCoord(naubk[binIndex, BIN_X0], useDIP), natkq.ValueToCoord(naubk[binIndex, BIN_Y0] + m_dOffset, useDIP));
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
                // Moves one bin further left; this bin's start (ptC1_) becomes the connector start
                // for the next pair.
                if (!inhvz(--binIndex)) break;
                bHasC0 = true;
                ptC0 = ptC1_;
            }
            // The right walk starts at the bin after the original one, with the original bin's
            // validity, and with ptC1 (its end) as the first connector start. dMinDistance carries
            // over from the left walk, so the right walk must beat the best distance found so far.
            bHasC0 = bHadC0;
            binIndex = nResult + 1;
            dPointDistance = dPrevDistance = dMinDistance;
            while (inhvz(binIndex) && dPointDistance <= dPrevDistance)
            {
                PointFloat ptC2_ = new PointFloat(natkp.ValueToCoord(naubk[binIndex, BIN_X0], useDIP), natkq.ValueToCoord(naubk[binIndex, BIN_Y0] + m_dOffset, useDIP));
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
                PointFloat ptC3_ = new PointFloat(natkp.ValueToCoord(naubk[binIndex, BIN_X1], useDIP), natkq.ValueToCoord(naubk[binIndex, BIN_Y1] + m_dOffset, useDIP));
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
                // Moves one bin further right; this bin's end becomes the connector start for the
                // next pair.
                if (!inhvz(++binIndex)) break;
                bHasC0 = true;
                ptC1 = ptC3_;
            }
            return false;
        }
        /// <summary>
        /// Forwards to inhwv with segmentIndex as given and pixel input.
        /// </summary>
        internal LineSeriesCoordinateSolveResult inhwc(float x, int segmentIndex,
            int reserved = -1)
        {
            return inhwv(x, segmentIndex, false);
        }
        /// <summary>
        /// Reads the value at a global index by walking blocks forward from the cursor
        /// blockIndex/blockStart, wrapping to block 0 at nauaq. On success blockIndex is the hit
        /// block and blockStart its first global index, so callers reading rising indices reuse the
        /// cursor without rescanning. For example, with block sizes 100 and 100, cursor (0,0) and
        /// index 150, the walk moves to (1,100) and returns uwnvm(1, 50).
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal virtual bool mjlpl(int index, ref int blockIndex, ref int blockStart, out double value)
        {
            value = 0;
            if (natwq <= index)
            {
                return false;
            }
            int block = blockIndex;
            int count = uwnvl(block);
            // A block reporting zero points ends the walk with false. blockStart may already have
            // advanced by then, while blockIndex is left as it was.
            while (0 < count)
            {
                if (index < blockStart + count)
                {
                    blockIndex = block;
                    value = uwnvm(block, index - blockStart);
                    return true;
                }
                blockStart += count;
                block++;
                if (nauaq <= block)
                {
                    block = 0;
                }
                count = uwnvl(block);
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
                if (m_bDisposeCompleted)
                {
                    throw new ObjectDisposedException(gtbbp.ljpln(11479), gtbbp.ljpln(11467));
                }
                return m_dLineWidth;
            }
            set
            {
                if (m_bDisposeCompleted)
                {
                    throw new ObjectDisposedException(gtbbp.ljpln(11307), (gtbbp.ljpln(11291)));
                }
                // Widths below 1 are stored as 1; for example, 0.5 becomes 1.
                if (value < 1)
                {
                    m_dLineWidth = 1;
                }
                else
                {
                    m_dLineWidth = value;
                }
                ExecPropertyChanged(this, this, 96u, "");
            }
        }
        /// <summary>
        /// The line color.
        /// </summary>
        [System.ComponentModel.Description("Line color.")]
        public System.Drawing.Color Color
        {
            get
            {
                if (m_bDisposeCompleted)
                {
                    throw new ObjectDisposedException(gtbbp.ljpln(11387), gtbbp.ljpln(12278));
                }
                return m_colorRef;
            }
            set
            {
                if (m_bDisposeCompleted)
                {
                    throw new ObjectDisposedException(gtbbp.ljpln(12246), gtbbp.ljpln(12230));
                }
                m_colorRef = value;
                // natja is updated together with m_colorRef because rendering and legend drawing
                // read natja.
                natja = ChartExtensions.ColorToRD(m_colorRef);
                ExecPropertyChanged(this, this, 96u, "");
            }
        }
        /// <summary>
        /// Series title.
        /// </summary>
        [System.ComponentModel.Description("Series title.")]
        public SeriesTitle Title
        {
            get
            {
                if (m_bDisposeCompleted)
                {
                    throw new ObjectDisposedException(gtbbp.ljpln(12070), gtbbp.ljpln(12041));
                }
                return m_title;
            }
            set
            {
                if (m_bDisposeCompleted)
                {
                    throw new ObjectDisposedException(gtbbp.ljpln(12137), gtbbp.ljpln(12479));
                }
                inhvy(value);
                ExecPropertyChanged(this, this, 0u, "");
            }
        }
        internal double m_dOffset;

        /// <summary>
        /// The name comes from the title, but the return value is m_bShowInLegendBox. Without a
        /// title the text is empty and the result is false whatever the legend flag says.
        /// </summary>
        internal override bool GetSeriesName(out string titleText)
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
        internal override SeriesTitle GetSeriesTitle()
        {
            return m_title;
        }
        internal override int GetPointCount()
        {
            return natwq;
        }
        /// <summary>
        /// Returns the ring index of the last used block: nauar + nauat - 1, wrapped once by the
        /// capacity. For example, capacity 1000, nauar 998 and nauat 5 give 1002, which becomes 2.
        /// With no blocks and nauar 0 the result is -1.
        /// </summary>
        internal int inhwd()
        {
            int n = nauar + nauat - 1;
            if (nauaq <= n)
            {
                n -= nauaq;
            }
            return n;
        }
        internal override PointDouble2D GetPoint(int index)
        {
            PointDouble2D pt;
            // Indexes out of range, or points the block lookup cannot find, fall back to the base
            // GetPoint.
            if (0 <= index && index < GetPointCount() && uwnvk(index, out pt))
            {
                return pt;
            }
            return base.GetPoint(index);
        }

        /// <summary>
        /// yValue stays NaN when index is not below natwq. Otherwise it takes whatever GetPoint
        /// returns, including the base fallback.
        /// </summary>
        internal bool inhwe(int index, out double yValue)
        {
            yValue = double.NaN;
            if (index < natwq)
            {
                PointDouble2D pt = GetPoint(index);
                yValue = pt.m_Y;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Maps a global point index to a block and an offset inside it. naucj holds each block's
        /// first global index. When the ring has wrapped, the search is narrowed to the half,
        /// [0..max] or [min..nauaq-1], whose index range contains the index, and then
        /// Array.BinarySearch finds the block whose start is the largest one not above the index.
        /// </summary>
        internal bool inhwf(int index, out int blockIndex, out int indexInBlock)
        {
            blockIndex = -1;
            indexInBlock = -1;
            int min = nauar;
            // With no used blocks and nauar 0 this is -1 % nauaq = -1, which the next line
            // rejects.
            int max = (min + nauat - 1) % nauaq;
            if (max < 0) return false;
            if (max < min)
            {
                // Circular buffer
                if (naucj[0] <= index && index < naucj[max] + uwnvl(max))
                {
                    min = 0;
                }
                else if (naucj[min] <= index && index < naucj[nauaq - 1] + uwnvl(nauaq - 1))
                {
                    max = nauaq - 1;
                }
                else if (max < min)
                {
                    // Critical area
                    if (naucj[0] <= index && index < naucj[max] + uwnvl(max))
                    {
                        min = 0;
                    }
                    else if (naucj[min] <= index && index < naucj[nauaq - 1] + uwnvl(nauaq - 1))
                    {
                        max = nauaq - 1;
                    }
                }
            }
            // On a miss, BinarySearch returns the complement of the first larger entry, so ~n - 1
            // is the block just before it. For example, starts 0, 100, 200 and index 150 give ~2,
            // so n = 1 and indexInBlock = 50.
            int n = System.Array.BinarySearch(naucj, min, max - min + 1, index);
            if (n < 0)
            {
                n = ~n;
                n--;
                // The index lies before every start in the searched range, so the linear scan
                // below checks blocks from 0 upward instead.
                if (n < 0)
                {
                    // First is larger
                    min = 0;
                }
                else
                {
                    // n past the searched range means the index is beyond the last block's start,
                    // so it is accepted only if it falls within that block's point count.
                    if (max + 1 == n)
                    {
                        // Last is smaller
                        if (index < naucj[max] + uwnvl(max))
                        {
                            // Is in range
                            blockIndex = max;
                            indexInBlock = index - naucj[blockIndex];
                            return true;
                        }
                        else
                        {
                            // Not in range
                            return false;
                        }
                    }
                    blockIndex = n;
                    indexInBlock = index - naucj[blockIndex];
                    return true;
                }
            }
            else
            {
                blockIndex = n;
                indexInBlock = index - naucj[blockIndex];
                return true;
            }
            // Fallback scan: the first block whose end (start + count) lies beyond the index wins.
            for (n = min; n <= max; n++)
            {
                if (0 <= index && index < naucj[n] + uwnvl(n))
                {
                    blockIndex = n;
                    indexInBlock = index - naucj[blockIndex];
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// mjlpm and inhxa give the ends of the data via GetPointY for the first and last index.
        /// IsPositionOver uses mjlpm as the lower bound of its range test.
        /// </summary>
        internal virtual double mjlpm()
        {
            return GetPointY(0);
        }
        internal virtual double inhxa()
        {
            return GetPointY(natwq - 1);
        }
        /// <summary>
        /// Takes the points lock, so reads cannot interleave with a reset in inhxt. While nauby is
        /// set, the read throws with the running operation's name (nauct) appended, rather than
        /// reading half-reset blocks.
        /// </summary>
        internal virtual bool uwnvk(int index, out PointDouble2D point)
        {
            point = new PointDouble2D();
            lock (m_lockPointsChanged)
            {
                if (nauby)
                {
                    throw new Exception(gtbbp.ljpln(11172) + nauct);
                }
                if (natwq <= index)
                {
                    return false;
                }
                if (inhwf(index, out var block, out var indexInBlock))
                {
                    point = uwnvp(block, indexInBlock);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// The X of the last point of a block; each block series overrides it.
        /// </summary>
        internal virtual double uwnvw(int blockIndex)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Point count of one block. mjlpl, inhwf and the range checks in inhwf all depend on it,
        /// so a series type that reaches those paths has to override it.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal virtual int uwnvl(int blockIndex)
        {
            throw new NotSupportedException(gtbbp.ljpln(11058));
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal virtual double uwnvm(int blockIndex, int indexInBlock)
        {
            throw new NotSupportedException(gtbbp.ljpln(11010));
        }
        /// <summary>
        /// X scale for raw mode, in clip units per X value: clip space is 2 wide and the graph
        /// covers widthRatio of the chart. For example, widthRatio 0.8 and xRange 100 give 0.016.
        /// </summary>
        internal virtual float uwnvn(float widthRatio, double xRange, float chartWidth)
        {
            return 2 * (float)(widthRatio / xRange);
        }
        internal virtual float uwnvo(float chartWidth, float widthRatio,
            float yReference, double firstX, double minX, double xRange, float scaleX)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// X scale for bin mode: 2 clip units across chartWidth, for example 0.0025 for 800.
        /// </summary>
        internal virtual float inhxh(float chartWidth)
        {
            return 2F / chartWidth;
        }
        /// <summary>
        /// X offset in clip space for bin mode: the left edge (-1), plus the yReference pixel share
        /// of the width, plus how far firstX lies into the visible range. For example, chartWidth
        /// 800, yReference 40 and firstX equal to minX give -1 + 2 * 0.05 = -0.9.
        /// </summary>
        internal virtual float inhxi(float chartWidth, float widthRatio,
            float yReference, double firstX, double minX, double xRange)
        {
            return (float)(-1F + 2 * (yReference / chartWidth + widthRatio * (firstX - minX) / xRange));
        }
        internal virtual PointDouble2D uwnvp(int blockIndex, int indexInBlock)
        {
            throw new NotSupportedException(gtbbp.ljpln(11114));
        }
        /// <summary>
        /// The base implementations report no range and no solved value; they never throw.
        /// </summary>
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
        /// Writes one bin at binIndex. naubl keeps (x,y), and naubk keeps the line piece with X0
        /// &lt;= X1 unless keepOrder is set; when x0 equals x1 the endpoints, and so the Y values,
        /// are swapped. binIndex then advances and wraps to 0 past lastBinIndex, which marks the
        /// ring as wrapped.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal void inhwg(ref int binIndex, double x, double y, int lastBinIndex, double x0,
            double y0, double x1, double y1, bool keepOrder = false)
        {
            naubn = binIndex;
            naubl[binIndex, BIN_X0] = x;
            naubl[binIndex, BIN_Y0] = y;
            if (x0 < x1 || keepOrder)
            {
                naubk[binIndex, BIN_X0] = x0;
                naubk[binIndex, BIN_Y0] = y0;
                naubk[binIndex, BIN_X1] = x1;
                naubk[binIndex, BIN_Y1] = y1;
            }
            else
            {
                naubk[binIndex, BIN_X0] = x1;
                naubk[binIndex, BIN_Y0] = y1;
                naubk[binIndex, BIN_X1] = x0;
                naubk[binIndex, BIN_Y1] = y0;
            }
            if (lastBinIndex < ++binIndex)
            {
               binIndex = 0;
                naubm = true;
            }
            // After a wrap, when the write position reaches the oldest bin naubj, naubj moves one
            // ahead so that the oldest bin is dropped. For example, with lastBinIndex 3, after
            // writing bin 3 binIndex is 0, naubm is true, and naubj goes from 0 to 1.
            if (naubm && naubj == binIndex)
            {
                naubj = binIndex + 1;
                if (lastBinIndex < naubj)
                {
                    naubj = 0;
                }
            }
        }

        /// <summary>
        /// The base only records lastIndex as the last block to upload.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal virtual void uwnvq(double minX, double maxX, int lastIndex)
        {
            nauav = lastIndex;
        }

        /// <summary>
        /// Prepares the raw-mode upload range. nauau is the first block to send, nauav the last,
        /// and nauaw/nauax/nauaz the first block, the in-block offset and the point count of the
        /// visible window. With naucg set, the upload restarts at the first used block nauar.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal virtual void inhxl(double minX, double maxX, float graphWidth, bool grabVisible)
        {
            // A start at the capacity has run off the ring, so it restarts at block 0 and forces a
            // full refresh.
            if (nauau == nauaq)
            {
                nauau = 0;
                naucg = true;
            }
            if (grabVisible)
            {
                // The window is widened to 1.2 times the range, beginning 12% of the range before
                // minX. For example, 0..100 becomes -12..108.
                double w = (maxX - minX) * 1.2;
                double min = minX - w / 10;
                int first = uwnvu(min, out var nn, out var numn);
                nauaw = nn;
                nauax = numn;
                double max = min + w;
                int hit = uwnvu(max, out nn, out numn);
                // Inclusive count: uwnvu returns indices at or before each bound, so both ends
                // belong to the window.
                nauaz = hit - first + 1;
                nauav = nn;
            }
            else
            {
                // Without a visible window, the upload ends at the block before nauas, wrapping to
                // the last ring slot. When nothing new was added and no refresh is pending, the
                // stored range is left as it was.
                nauav = nauas - 1;
                if (nauav < 0) nauav = nauaq - 1;
                if (nauau == nauas && !naucg) return;
            }
            if (naucg)
            {
                nauau = nauar;
            }
            // The range is stored so that ywedz can tell next time whether anything moved.
            naucc = minX;
            naucd = maxX;
        }
        /// <summary>
        /// Builds or extends the per-pixel line bins. When width, range and progress are unchanged,
        /// or on a second render pass whose range lies before the scroll position, it only recounts
        /// bins through inhwk. Otherwise it ensures the bin arrays, decides whether to rebuild from
        /// scratch, and lets uwnvr continue from the stored resume index nauci.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal void inhwh(bool forceUpdate, double minX, double maxX,
            float graphWidth, int refreshLevel, int renderPass, int seriesIndex)
        {
            if (naubk == null)
            {
                naubp = 0;
                nauci = -1;
            }
            if (!nauco && graphWidth == naubr && naubk != null && naubz == minX &&
                nauca == maxX && 0 <= nauci)
            {
                inhwk(minX);
                return;
            }
            else
            {
                if (renderPass == 2 && refreshLevel == 0 && maxX < natkp.m_dScrollPos && graphWidth == naubr &&
                    naubk != null && 0 <= nauci)
                {
                    inhwk(minX);
                    return;
                }
                else
                {
                    inhwi(graphWidth);
                    int n = nauci;
                    // Sentinel extremes, overwritten by the first value read.
                    double dPrevVal = float.MaxValue, dPrevVal2 = float.MinValue;
                    bool bForceRefresh = false;
                    // With progress stored, the method checks whether the data at minX lies before
                    // the oldest bin's X, or the data at maxX lies after the newest bin's X.
                    // Either one forces a rebuild, but only on refresh level 0.
                    if (0 < nauci)
                    {
                        int firstIndex = uwnvu(minX, out var blockIndex, out var indexInBlock);
                        if (GetPointY(firstIndex) < naubl[naubj, BIN_X0])
                        {
                            bForceRefresh = (refreshLevel == 0);
                        }
                        else
                        {
                            // The newest-bin check is skipped while navbp is set, while nauco is
                            // pending, and in sweeping scroll mode.
                            if (!natkp.navbp && !nauco && natkp.m_enumScrollMode != XAxisScrollMode.Sweeping)
                            {
                                int lastIndex = uwnvu(maxX, out blockIndex, out indexInBlock);
                                double dLastX = GetPointY(lastIndex);
                                if (naubl[naubn, BIN_Y0] < dLastX)
                                {
                                    bForceRefresh = (refreshLevel == 0);
                                }
                            }
                        }
                    }
                    bool bCheckScrollPos = true;
                    // Compares the old range width (nauca - naubz) with the new one. A change
                    // beyond the tolerance means a zoom rather than a scroll and discards
                    // progress. The tolerance is the larger of 1e-8 of the range and 64 double
                    // epsilons times the largest endpoint magnitude. For example, 0..100 moved to
                    // 10..110 keeps progress, while 0..100 zoomed to 0..50 does not.
                    if (refreshLevel == 0)
                    {
                        double dRangePrev = nauca - naubz;
                        double dRange = maxX - minX;
                        double dMovementAbs = Math.Abs(dRangePrev - dRange);
                        double d1error = Math.Max(Math.Abs(dRangePrev), Math.Abs(dRange)) / 100000000;
                        double d2error = Math.Max(Math.Max(Math.Abs(naubz), Math.Abs(nauca)), Math.Max(Math.Abs(minX), Math.Abs(maxX))) * 32 * 2.220446049250313E-16;
                        double deltaerror = Math.Max(d1error, d2error);
                        bCheckScrollPos = dMovementAbs <= deltaerror;
                    }
                    // Progress is also discarded when the axis reversal changed, or when a level-0
                    // pass moves minX left of the last stored start naucc.
                    if (bForceRefresh || !bCheckScrollPos || naubt != natkp.m_bReversed ||
                        (minX < naucc && refreshLevel == 0))
                    {
                        nauci = -1;
                    }
                    bool bBegin = false;
                    // Full restart: remembers width, scroll mode and reversal, empties the bin
                    // ring, positions the block cursor nauba/naubb at the first point at minX, and
                    // seeds the running min/max with that point's value. naubf is reset to naubw,
                    // and inhwk compares the two to tell whether the newest bin is still
                    // untouched.
                    if (bForceRefresh || (refreshLevel == 0 && (0 > nauci || graphWidth != naubr || natkp.m_enumScrollMode != naubs)))
                    {
                        bBegin = true;
                        naubr = graphWidth;
                        naubs = natkp.m_enumScrollMode;
                        naubt = natkp.m_bReversed;
                        naubp = 0;
                        naubj = 0;
                        naubn = naubj;
                        naubm = false;
                        naubo = 0;
                        naucg = true;
                        n = uwnvu(minX, out nauba, out _);
                        nauci = -1;
                        naubd = naube = n;
                        naubg = naubh = minX;
                        naubb = naucj[nauba];
                        mjlpl(n, ref nauba, ref naubb, out dPrevVal); dPrevVal2 = dPrevVal;
                        naubf = naubw;
                        naubi = Double.NaN;
                    }
                    // Only level-0 passes store the range, so higher refresh levels cannot move
                    // the reference that the zoom check uses.
                    if (refreshLevel == 0)
                    {
                        naubz = minX;
                        nauca = maxX;
                    }
                    bool bReversedX = natkp.m_bReversed;
                    if (refreshLevel == 0)
                    {
                        // naubu is the pixel origin of the graph: the left margin, or, for a
                        // reversed X axis, lmtct minus the right margin.
                        naubu = m_Chart.m_viewXY.m_iMarginLeft;
                        if (bReversedX)
                        {
                            naubu = m_Chart.lmtct - m_Chart.m_viewXY.m_iMarginRight;
                        }
                    }
                    GetPointY(n);
                    // length is the last bin index, and nComputed starts at the newest bin.
                    int begin = n, end = n, length = naubk.GetLength(0) - 1, nComputed = naubn;
                    if (1 <= nauci)
                    {
                        // The resume index equals the point count, so no new points arrived and
                        // only the visible-bin count is refreshed.
                        if (nauci == natwq)
                        {
                            inhwk(minX);
                            return;
                        }
                        else
                        {
                            // naubf of zero means the previous pass closed its bin. A new bin is
                            // opened (wrapping marks the ring full), and accumulation restarts at
                            // the resume point. If that point cannot be read, the running min/max
                            // are set to opposite extremes and the pass stops.
                            if (naubf == 0)
                            {
                                nComputed++;
                                if (nComputed == length + 1)
                                {
                                    nComputed = 0;
                                    naubm = true;
                                }
                                naubn = nComputed;
                                naubf = naubw;
                                naubd = naube = end = begin = nauci;
                                if (mjlpl(nauci, ref nauba, ref naubb, out dPrevVal))
                                {
                                    dPrevVal2 = naubh = naubg = dPrevVal;
                                }
                                else
                                {
                                    naubg = Double.MaxValue;
                                    naubh = Double.MinValue;
                                    return;
                                }
                            }
                            else
                            {
                                // Otherwise the still-open bin continues from its stored min/max
                                // and index range.
                                dPrevVal = naubg;
                                dPrevVal2 = naubh;
                                end = naube;
                                begin = naubd;
                            }
                        }
                    }
                    double dMin = dPrevVal, dMax = dPrevVal2;
                    if (bBegin)
                    {
                        naubd = naube = n;
                        naubg = dMin;
                        naubh = dMax;
                    }
                    int nComputed2 = nComputed;
                    int n2 = n;
                    bool bKeepIndex = false;
                    // uwnvr, which derived types provide, fills bins from n up to maxX and updates
                    // the index, bin position, min/max and index range by reference. A false
                    // return ends the pass without storing any of them.
                    if (!uwnvr(maxX, ref n, ref nComputed, ref bKeepIndex, n2, length, ref dMax, ref dMin, ref begin, ref end)) return;
                    naubd = begin;
                    naube = end;
                    naubg = dMin;
                    naubh = dMax;
                    naucc = minX;
                    naucd = maxX;
                    // When bKeepIndex is not set, the next pass resumes one point back, so that
                    // the point at the open bin's edge is read again. If that index falls before
                    // the cached block start, the cursor steps back one block, never before nauar,
                    // and reloads naubb.
                    if (bKeepIndex)
                    {
                        nauci = n;
                    }
                    else
                    {
                        nauci = n - 1;
                        if (nauci < naubb)
                        {
                            if (nauba != nauar)
                            {
                                nauba--;
                            }
                            naubb = naucj[nauba];
                        }
                    }
                    // The visible-bin count is recomputed only when this pass started a new bin.
                    if (nComputed != nComputed2)
                    {
                        inhwk(minX);
                    }
                    // nauco starts true, so the first call always takes this slow path; after a
                    // completed build it is cleared.
                    nauco = false;
                }
            }
        }
        /// <summary>
        /// Allocates three bins per pixel, rounded down to an even count. For example, a width of
        /// 401 gives 1203, which becomes 1202. The arrays only grow: old rows are copied, but the
        /// wrap flag and the resume index are reset so that the next pass rebuilds. naubq is set to
        /// the last row index.
        /// </summary>
        internal void inhwi(float graphWidth)
        {
            int length = (int)(graphWidth * 3) & ~1;
            if (naubk == null)
            {
                naubk = new double[length, 4];
                naubl = new double[length, 2];
                nauci = -1;
            }
            else if (naubk.GetLength(0) < length)
            {
                double[,] array = new double[length, 4], array2 = new double[length, 2];
                for (int i = 0; i < naubk.GetLength(0); i++)
                {
                    array[i, 0] = naubk[i, 0];
                    array[i, 1] = naubk[i, 1];
                    array[i, 2] = naubk[i, 2];
                    array[i, 3] = naubk[i, 3];
                    array2[i, 0] = naubl[i, 0];
                    array2[i, 1] = naubl[i, 1];
                }
                naubk = array;
                naubl = array2;
                naubm = false;
                nauci = -1;
            }
            naubq = naubk.GetLength(0) - 1;
        }
        /// <summary>
        /// Bin filler used by inhwh; the base throws, so bin mode needs a type that overrides it.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal virtual bool uwnvr(double maxX, ref int index, ref int binIndex,
            ref bool keepIndex, int startIndex, int lastBinIndex, ref double maxY, ref double minY,
            ref int beginIndex, ref int endIndex)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// The &amp;&amp; terms bind before ||, so the method returns early either when nothing
        /// changed (no pending nauco, same range, no naucg, same width) or when no blocks are used.
        /// </summary>
        internal virtual void ywedz(int seriesIndex, bool forceUpdate, float graphWidth,
            double minX, double maxX, int refreshLevel, int renderPass, bool grabVisible)
        {
            if (!nauco &&
                minX == naucc && maxX == naucd && !naucg &&
                graphWidth == naubr || nauat < 1) return;
            lock (m_lockPointsChanged)
            {
                if (nauby)
                {
                    throw new Exception(gtbbp.ljpln(10893) + nauct);
                }
                if (refreshLevel == 0)
                {
                    // Level 0 recomputes naubw from the range per pixel and takes nauce from the X
                    // axis format info.
                    uwnvv(minX, maxX, graphWidth);
                    nauce = natkp.m_activeFormatInfo.wpasf;
                }
                natkq.GetGraphSegmentTopAndHeight(out var yTop, out var yHeight);
                // naucf is Y pixels per Y unit. For example, a 400-px segment for 0..100 gives 4.
                naucf = yHeight / (natkq.m_dMaximum - natkq.m_dMinimum);
                // Mode choice: while 0 < naubw <= naubx (default 3), raw points are drawn;
                // otherwise bins are. For example, 5000 units over 1000 px gives naubw 5, so bins.
                // Switching mode discards the resume index.
                if (0 < naubw && naubw <= naubx)
                {
                    if (nauch)
                    {
                        nauch = false;
                        nauci = -1;
                    }
                    inhxl(minX, maxX, graphWidth, grabVisible);
                }
                else
                {
                    if (naubw < 0) naubw = 1;
                    if (!nauch)
                    {
                        nauch = true;
                        nauci = -1;
                    }
                    inhwh(forceUpdate, minX, maxX, graphWidth, refreshLevel, renderPass, seriesIndex);
                }
                // The width is stored so that the next call's unchanged test and inhwh's fast
                // paths can compare against it.
                naubr = graphWidth;
            }
        }
        /// <summary>
        /// Fills this series' slot, seriesIndex, in arrays shared by all series. It rebuilds when
        /// anything changed, picks the draw color, writes a transform of offsetX, scaleX, offsetY
        /// and scaleY, then exports either the bin ring or the raw block window, plus the Y clamp
        /// bounds. Without a chart, view or axes, the slot gets an all-zero transform.
        /// </summary>
        internal virtual void uwnvs(double minX, double maxX, int refreshLevel,
            int renderPass, ref ColorRD[] colors, ref float[][] transforms, ref double[][,] bins,
            ref float[][][] data, ref float[][][,] data2, ref double[][][,] data3,
            int graphWidth, bool reversedY, MultiSeriesCommonProperties renderData, bool forceUpdate, int seriesIndex, bool grabVisible)
        {
            naubc = false;
            if (m_Chart == null || m_Chart.m_viewXY == null || natkp == null || natkq == null)
            {
                transforms[seriesIndex] = new float[4];
                return;
            }
            // This series type never widens the visible window. For others, a change of
            // grabVisible forces a full refresh.
            if (this is LiteFreeformLineSeries)
            {
                grabVisible = false;
            }
            else if (m_bGrabVisible != grabVisible)
            {
                m_bGrabVisible = grabVisible;
                naucg = true;
            }
            if (m_bVisible && 0 < natwq)
            {
                // A visible range ending at or before the oldest bin's X means the view scrolled
                // back beyond the stored bins.
                bool bForceRefresh = (naubk != null && maxX <= naubk[naubj, BIN_X0]);
                if (nauco || naucg || refreshLevel == 1 || graphWidth != naubr || !(natkp.m_enumScrollMode == naubs) || bForceRefresh || natkp.m_bReversed != naubt)
                {
                    ywedz(seriesIndex, forceUpdate, graphWidth, minX, maxX, refreshLevel, renderPass, grabVisible);
                }
                // Highlighted series use the chart's blink color, or the default highlight
                // gradient color; otherwise natja is used.
                if (IsHighlighted())
                {
                    if (m_mouseHighlight == Highlight.Blink)
                    {
                        m_Chart.lmtcq++;
                        colors[seriesIndex] = m_Chart.lmtby;
                    }
                    else
                    {
                        colors[seriesIndex] = ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient);
                    }
                }
                else
                {
                    colors[seriesIndex] = natja;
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
                // Invisible or empty series get an all-zero transform, and their raw and bin
                // counts are cleared.
                transforms[seriesIndex] = new float[4];
                nauaz = 0;
                naubo = 0;
            }
            if (nauch)
            {
                bins[seriesIndex] = naubk;
                renderData.IsSingleFloat[seriesIndex] = false;
                // Each bin is drawn as two endpoints, so 300 visible bins give 600 points. In bin
                // mode the oldest and newest bins bound the range, and a refresh is always
                // requested.
                renderData.PointCount[seriesIndex] = naubo * 2;
                renderData.AllStartIndex[seriesIndex] = naubj;
                renderData.NewStartIndex[seriesIndex] = naubj;
                renderData.NewEndIndex[seriesIndex] = naubn;
                renderData.AxisMin[seriesIndex, 0] = ((naubk != null) ? naubk[naubj, 0] : minX);
                renderData.RenderIndex[seriesIndex] = 0;
                renderData.RenderCount[seriesIndex] = renderData.PointCount[seriesIndex];
                renderData.RequireRefresh = true;
            }
            else
            {
                // In raw mode the upload window from inhxl and inhxw is exported. The start then
                // advances to nauas and the refresh flags are cleared, so the next pass sends only
                // blocks added since.
                bins[seriesIndex] = null;
                renderData.IsSingleFloat[seriesIndex] = (this is SampleDataBlockSeries);
                renderData.PointCount[seriesIndex] = natwq;
                renderData.AllStartIndex[seriesIndex] = nauaw;
                renderData.NewStartIndex[seriesIndex] = nauau;
                renderData.NewEndIndex[seriesIndex] = nauav;
                renderData.AxisMin[seriesIndex, 0] = minX;
                renderData.RenderIndex[seriesIndex] = nauax;
                renderData.RenderCount[seriesIndex] = nauaz;
                renderData.RequireRefresh = naucg;
                nauau = nauas;
                naucg = false;
                nauco = false;
                naubc = true;
            }
            renderData.AxisMin[seriesIndex, 1] = natkq.m_dMinimum;
            renderData.AxisFactor[seriesIndex, 0] = nauce;
            renderData.AxisFactor[seriesIndex, 1] = naucf;
            // ClampToSegment: single-float data gets the Y axis range in values. Other data gets
            // pixel bounds relative to the offset baseline. For example, axis 0..100, naucf 4 and
            // offset 5 give -20 and 400. Without clamping, the bounds are the full double range.
            if (m_eLimitYToSegment == LimitYToSegment.ClampToSegment)
            {
                if (renderData.IsSingleFloat[seriesIndex])
                {
                    renderData.YAxisMinMax[seriesIndex, 0] = natkq.m_dMinimum;
                    renderData.YAxisMinMax[seriesIndex, 1] = natkq.m_dMaximum;
                    return;
                }
                renderData.YAxisMinMax[seriesIndex, 0] = -m_dOffset * naucf;
                renderData.YAxisMinMax[seriesIndex, 1] = (natkq.m_dMaximum - natkq.m_dMinimum) * naucf;
                return;
            }
            else
            {
                renderData.YAxisMinMax[seriesIndex, 0] = Double.MinValue;
                renderData.YAxisMinMax[seriesIndex, 1] = Double.MaxValue;
            }
        }
        /// <summary>
        /// Returns the last valid bin whose X0 does not exceed x, and clamps to the oldest or
        /// newest bin outside their span. For example, X0 values 0, 10, 20, 30 with x=25: mid 2
        /// keeps min at 2, mid 3 lowers max to 2, so the result is 2.
        /// </summary>
        internal virtual int mjlpw(double x)
        {
            if (naubk == null)
            {
                return -1;
            }
            // Binary search between naubj and naubn
            int min = naubj, max = naubn;
            if (x <= naubk[min, BIN_X0])
            {
                return min;
            }
            if (naubk[max, BIN_X1] <= x)
            {
                return max;
            }
            // A wrapped ring has max below min, so the search is limited to whichever half,
            // [0..max] or [min..end], holds x.
            if (max < min)
            {
                // Critical area
                if (naubk[0, BIN_X0] <= x && x < naubk[max, BIN_X0])
                {
                    min = 0;
                }
                else
                {
                    max = naubk.GetLength(0) - 1;
                }
            }
            while (min < max)
            {
                // Rounding the midpoint up keeps min = n from looping forever when max is min+1.
                int n = (min + max + 1) / 2;
                if (x < naubk[n, BIN_X0])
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
        /// Restarts the block table at its initial capacity of 1000, with every block start zero.
        /// </summary>
        internal virtual void uwnvt()
        {
            nauaq = ciSampleBlocksInitCount;
            naucj = new int[nauaq];
        }

        internal virtual int uwnvu(double x, out int blockIndex, out int indexInBlock)
        {
            throw new NotSupportedException();
        }
        internal virtual bool uwnvk(int index, ref int blockIndex,
            ref int blockStart, out PointDouble2D point)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns the X range per pixel and stores its truncation, at least 1, in naubw. For
        /// example, 0..5000 over 1000 px gives 5.0 and naubw 5, while 0..500 gives 0.5 and naubw 1.
        /// </summary>
        internal virtual double uwnvv(double minX, double maxX, float graphWidth)
        {
            double pointsPerPixel = (maxX - minX) / graphWidth;
            int pointsPerPixelInt = (int)pointsPerPixel;
            if (pointsPerPixelInt < 1) pointsPerPixelInt = 1;
            if (pointsPerPixelInt != naubw) naubw = pointsPerPixelInt;
            return pointsPerPixel;
        }
        /// <summary>
        /// True if any visible marker lies within the view. Only markers placed at an X value or a
        /// Y value are range-checked; markers placed any other way count as visible.
        /// </summary>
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
                            ((eventMarker.m_dYValue < natkq.m_dMinimum) || (natkq.m_dMaximum < eventMarker.m_dYValue)))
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
        /// Counts the valid bins into naubo and sets nauay to the bin at minX. When naubf still
        /// equals naubw, the newest bin has not been filled yet and is left out of the count,
        /// wrapping back to the last row once the ring is full.
        /// </summary>
        internal void inhwk(double minX)
        {
            if (naubk == null) return;
            naubc = true;
            int lastBin = naubn;
            if (naubf == naubw)
            {
                lastBin--;
                if (lastBin < 0)
                {
                    if (naubm)
                    {
                        lastBin = naubq;
                    }
                    else
                    {
                        lastBin = 0;
                    }
                }
            }
            // Contiguous or wrapped count. For example, 1000 rows, naubj 990 and lastBin 9 give
            // 1000 - 990 + 9 + 1 = 20.
            if (naubj <= lastBin)
            {
                naubo = lastBin - naubj + 1;
            }
            else
            {
                naubo = naubk.GetLength(0) - naubj + lastBin + 1;
            }
            nauay = mjlpw(minX);
        }
        /// <summary>
        /// With freeAll, the bin arrays and marker draw data are dropped and inhwh reallocates them
        /// later. In every case naucm is disposed and the raw upload restarts from the first used
        /// block.
        /// </summary>
        internal override void FreeDrawData(bool freeAll = false)
        {
            base.FreeDrawData(freeAll);
            if (freeAll)
            {
                naubk = null;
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
            naucg = true;
            nauau = nauar;
        }
        /// <summary>
        /// While busy is set, uwnvk and ywedz throw with this operation name appended.
        /// </summary>
        internal void inhwl(string operation, bool busy)
        {
            nauby = busy;
            nauct = operation;
        }
        public virtual bool SolveNearestSampleByValue(double xValue, double yValue, out double nearestSampleXValue, out double nearestSampleYValue, out int nearestIndex)
        {
            throw new NotSupportedException();
        }

        public virtual bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Converts both pixel coordinates to axis values and delegates to the overridable
        /// SolveNearestSampleByValue. If an axis is missing or a conversion fails, it returns false
        /// with the outputs left at -1, 0 and 0.
        /// </summary>
        public bool SolveNearestSampleByCoord(int xCoordinate, int yCoordinate, out double nearestSampleXValue, out double nearestSampleYValue, out int nearestIndex)
        {
            if (m_bDisposeCompleted)
            {
                throw new ObjectDisposedException(gtbbp.ljpln(11732), gtbbp.ljpln(11536));
            }
            nearestIndex = -1;
            nearestSampleXValue = 0;
            nearestSampleYValue = 0;
            if (natkp == null || natkq == null)
            {
                return false;
            }

            double xValue;
            double yValue;
            bool tr1 = natkp.CoordToValue(xCoordinate, out xValue, false, true);
            bool tr2 = natkq.CoordToValue(yCoordinate, out yValue, true);
            if (!tr1 || !tr2)
            {
                return false;
            }
            return SolveNearestSampleByValue(xValue, yValue, out nearestSampleXValue, out nearestSampleYValue, out nearestIndex);
        }

        public override void Clear()
        {
            if (m_bDisposeCompleted)
            {
                throw new ObjectDisposedException(gtbbp.ljpln(11626), gtbbp.ljpln(11612));
            }
            inhxt();
            ExecPropertyChanged(this, this, 0u, "");
        }
        /// <summary>
        /// Empties the series under the points lock and marks it busy while resetting. It zeroes
        /// the counts and ring positions and resets the statistics. With reset, it also reallocates
        /// the block table and frees the bin arrays through FreeDrawData(true).
        /// </summary>
        internal virtual void inhxt(bool reset = true)
        {
            lock (m_lockPointsChanged)
            {
                // A second clear while one is running is refused rather than nested.
                if (nauby)
                {
                    throw new Exception(gtbbp.ljpln(11426));
                }
                inhwl(gtbbp.ljpln(11495), true);
                natwq = 0;
                naubn = -1;
                naubj = 0;
                naubo = 0;
                naubp = 0;
                naubm = false;
                nauau = 0;
                nauci = -1;
                nauar = 0;
                nauba = 0;
                naubb = 0;
                nauat = 0;
                nauas = 0;
                nauck.Reset();
                nauck.PointCount = natwq;
                nauck.StatDataValid = false;
                if (reset)
                {
                    uwnvt();
                }
                inhwl(gtbbp.ljpln(11495), false);
            }
            // Both naucn flags are raised after the lock is released.
            naucn[0] = true;
            naucn[1] = true;
            FreeDrawData(reset);
        }
        internal override long GetPointCountLongComplementary()
        {
            return natwq;
        }
        /// <summary>
        /// Y transform into clip space, where 2 units span lmtcs pixels. The baseline is the
        /// segment bottom, or the top when the axis is reversed, in which case the scale is
        /// negated; m_dOffset shifts it by offset times naucf pixels. For example, lmtcs 600, top
        /// 50 and height 400 give -0.5, and an offset of 5 at naucf 4 adds about 0.067.
        /// </summary>
        internal virtual void mjlqa(out float offsetY, out float scaleY)
        {
            natkq.GetGraphSegmentTopAndHeight(out var coordinateMin, out var heightCoord);
            _ = natkq.Minimum;
            _ = natkq.Maximum;
            if (heightCoord < 1)
            {
                heightCoord = 1;
            }
            scaleY = 2 / m_Chart.lmtcs;
            float dBottomStay = coordinateMin;
            if (natkq.m_bReversed)
            {
                scaleY = -scaleY;
            }
            else
            {
                dBottomStay += heightCoord;
            }
            offsetY = 1 - (dBottomStay) / m_Chart.lmtcs * 2 + (float)(m_dOffset * naucf * scaleY);
        }

        /// <summary>
        /// X transform. Raw mode scales by uwnvn, finds the visible index window, and places the
        /// first point with uwnvo. Bin mode scales by inhxh, recounts bins unless inhwk already ran
        /// this pass, and places the oldest bin with inhxi. When reversedY is set, the reference
        /// becomes lmtct minus lmtkr, and scale and ratio are negated.
        /// </summary>
        internal virtual void inhxw(double minX, double maxX, bool reversedY,
            bool grabVisible, out float offsetX, out float scaleX)
        {
            offsetX = 0;
            float widthRatio = m_Chart.ibitf() / (float)m_Chart.lmtct;
            if (!nauch)
            {
                scaleX = uwnvn(widthRatio, maxX - minX, m_Chart.lmtct);
                double val = minX, val2 = maxX;
                if (grabVisible)
                {
                    var w = (maxX - minX) * 1.2;
                    val = minX - w / 10;
                    val2 = val + w;
                }
                var min = uwnvu(val, out nauaw, out nauax);
                var max = uwnvu(val2, out _, out _);
                // The window takes one extra point past the last found index, capped at the end of
                // the data. For example, indices 10 and 50 give 42, cut to 35 when natwq is 45.
                nauaz = max - min + 2;
                if (natwq <= min + nauaz - 1)
                {
                    nauaz = natwq - min;
                }
                if (0 < nauaz)
                {
                    double firstX = GetPointY(min);
                    float yReference = m_Chart.lmtkp;
                    if (reversedY)
                    {
                        yReference = m_Chart.lmtct - m_Chart.lmtkr;
                        scaleX = -scaleX;
                        widthRatio = -widthRatio;
                    }
                    offsetX = uwnvo(m_Chart.lmtct, widthRatio, yReference, firstX, minX, maxX - minX, scaleX);
                    return;
                }
            }
            else
            {
                scaleX = inhxh(m_Chart.lmtct);
                if (!naubc) inhwk(minX);
                if (naubo <= 0) return;
                double firstBinX = naubk[naubj, 0];
                nauay = 0;
                nauaz = naubo;
                if (grabVisible)
                {
                    // A widened window doubles the number of bins drawn.
                    nauaz *= 2;
                }
                double xRange = maxX - minX;
                float yReference2 = m_Chart.lmtkp;
                if (reversedY)
                {
                    yReference2 = m_Chart.lmtct - m_Chart.lmtkr;
                    scaleX = -scaleX;
                    widthRatio = -widthRatio;
                }
                offsetX = inhxi(m_Chart.lmtct, widthRatio, yReference2, firstBinX, minX, xRange);
            }
        }
        #region --- Internal ---
        /// <summary>
        /// With a title present, the title's color is used as the tone color.
        /// </summary>
        internal override ColorRD GetToneColor()
        {
            if (m_title == null)
            {
                return base.GetToneColor();
            }
            else
            {
                return m_title.m_color;
            }
        }

        public override String GetTitleText()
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

        internal override ColorRD GetSeriesColor()
        {
            return natja;
        }
        #endregion

        #region --- Public ---

        /// <summary>
        /// Scans points after startIndex whose value from GetPointY lies within [minX, maxX] for a
        /// level crossing between consecutive values read through mjlpl. Rising means prev &lt;
        /// level &lt;= curr; falling means curr &lt;= level &lt; prev. It returns the later point's
        /// X. For example, level 0 with values -1 then 2 triggers on a rising edge.
        /// </summary>
        internal bool inhwm(out double triggerX, int startIndex, int blockIndex,
            double level, double minX, double maxX, TriggeringEdge edge)
        {
            int nLastCA = naucj[blockIndex];
            for (int i = startIndex + 1; i < natwq; i++)
            {
                double dX = GetPointY(i);
                if (dX < minX)
                {
                    continue;
                }
                if (maxX < dX)
                {
                    break;
                }
                double val1;
                // Both reads share the block cursor; mjlpl only walks forward, so reading i-1
                // before i keeps it valid.
                bool b = mjlpl(i - 1, ref blockIndex, ref nLastCA, out val1);
                double val2;
                bool b2 = mjlpl(i, ref blockIndex, ref nLastCA, out val2);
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
        /// Finds where the cursor meets the pixel segment P–Q, after clipping it to the usable
        /// parts inside area. It lets NearestObject pick the best candidate and update distance,
        /// then converts the pixel back to axis values. With no candidate, both the point and the
        /// value are NaN.
        /// </summary>
        internal RenderingDefinitions.PointFloat inhwn(RenderingDefinitions.PointFloat point1, RenderingDefinitions.PointFloat point2, Lcal segment,
            RectangleRD area, int segmentIndex, long index1, long index2, RenderingDefinitions.PointFloat cursorPoint, ref float distance, out PointDouble2D value)
        {
            List<RenderingDefinitions.PointFloat> list0 = new List<RenderingDefinitions.PointFloat>(2);
            var list = DetermineUsableLineSegments(point1, point2, area, segment, segmentIndex);
            if (list != null && 0 < list.Count)
            {
                list0.AddRange(list);
            }
            RenderingDefinitions.PointFloat[] array = new RenderingDefinitions.PointFloat[] { point1, point2 };
            List<bool> list2 = MatchPointsToSegments(list0, array);
            RenderingDefinitions.PointFloat pointFloat = new RenderingDefinitions.PointFloat();
            int bestIntersectionIndex = 0;
            long bestCA = -1;
            this.NearestObject(list0, list2, point1.X, index1, 1,
                point2.X, index2, 1, cursorPoint, ref pointFloat, ref bestCA, ref bestIntersectionIndex, ref distance);
            if (0 <= bestCA)
            {
                natkp.xqrnh((int)pointFloat.X, out double nn, false);
                natkq.faoyy(pointFloat.Y, out double nn2);
                value = new PointDouble2D(nn, nn2);
                return pointFloat;
            }
            value = new PointDouble2D(double.NaN, double.NaN);
            return new ElvaRo.RenderingDefinitions.PointFloat(float.NaN, float.NaN);
        }
        #endregion

        /// <summary>
        /// Column order of each naubk row; naubl rows use only the first two columns.
        /// </summary>
        internal const int BIN_X0 = 0, BIN_Y0 = 1, BIN_X1 = 2, BIN_Y1 = 3;
        [System.NonSerialized]
        internal XAxisScrollMode naubs;
        [System.NonSerialized]
        internal bool naubt;
        [System.NonSerialized]
        internal float naubu;
        [System.NonSerialized]
        internal float naubv;
        [System.NonSerialized]
        internal int naubw;
        /// <summary>
        /// naubw threshold: up to this many X units per pixel are drawn as raw points, and above it
        /// as bins.
        /// </summary>
        [System.NonSerialized]
        internal int naubx = 3;
        /// <summary>
        /// Busy flag, with the operation name in nauct; set and cleared by inhwl.
        /// </summary>
        [System.NonSerialized]
        internal bool nauby;
        [System.NonSerialized]
        internal string nauct;
        [System.NonSerialized]
        internal double naubz;
        [System.NonSerialized]
        internal double nauca;
        /// <summary>
        /// Number of points in the series; GetPointCount returns it.
        /// </summary>
        [System.NonSerialized]
        internal int natwq;
        [System.NonSerialized]
        internal double naucb = double.MinValue;
        [System.NonSerialized]
        internal double nauce;
        [System.NonSerialized]
        internal double naucf;
        [System.NonSerialized]
        internal double naucc = double.MaxValue;
        [System.NonSerialized]
        internal double naucd = double.MaxValue;
        /// <summary>
        /// true while the series renders bins instead of raw points.
        /// </summary>
        [System.NonSerialized]
        internal bool nauch;
        /// <summary>
        /// First global point index of each ring block, indexed by block.
        /// </summary>
        [System.NonSerialized]
        internal int[] naucj;
        /// <summary>
        /// Bin ring: naubq+1 rows of X0, Y0, X1, Y1. naubj is the oldest row, naubn the newest, and
        /// naubm is set once it has wrapped.
        /// </summary>
        [System.NonSerialized]
        internal double[,] naubk;
        [System.NonSerialized]
        internal double[,] naubl;
        [System.NonSerialized]
        internal bool naubm;
        [System.NonSerialized]
        internal int naubn;
        [System.NonSerialized]
        internal int naubo;
        [System.NonSerialized]
        internal int naubp;
        [System.NonSerialized]
        internal int naubq;
        /// <summary>
        /// Point index where the next bin pass resumes; -1 forces a rebuild.
        /// </summary>
        [System.NonSerialized]
        internal int nauci = -1;
        [System.NonSerialized]
        internal LineSeriesStat nauck;
        /// <summary>
        /// Graph width of the last build; MinValue makes the first comparison differ.
        /// </summary>
        [System.NonSerialized]
        internal float naubr = float.MinValue;
        /// <summary>
        /// Pending full refresh; starts true so that the first pass builds everything.
        /// </summary>
        [System.NonSerialized]
        internal bool naucg = true;
        [System.NonSerialized]
        internal DrawData naucl;
        [System.NonSerialized]
        internal DrawData naucm;
        [System.NonSerialized]
        internal bool[] naucn = new bool[2] { true, true };
        [System.NonSerialized]
        internal bool nauco = true;
        [System.NonSerialized]
        internal bool naucp = false;
        [System.NonSerialized]
        internal float naucq = float.MinValue;
        [System.NonSerialized]
        internal int naucr = -1;
        [System.NonSerialized]
        private bool m_bGrabVisible;
        internal double m_dLineWidth = 1;
        [NonSerialized]
        internal ColorRD natja;
        /// <summary>
        /// nauaq is the ring capacity, nauar the first used block, and nauat the number of used
        /// blocks, as combined in inhwd.
        /// </summary>
        [NonSerialized]
        internal int nauaq;
        [NonSerialized]
        internal int nauar;
        [NonSerialized]
        internal int nauas;
        [NonSerialized]
        internal int nauat;
        [NonSerialized]
        internal int nauau;
        [NonSerialized]
        internal int nauav;
        [NonSerialized]
        internal int nauaw;
        [NonSerialized]
        internal int nauax;
        [NonSerialized]
        internal int nauay;
        [NonSerialized]
        internal int nauaz;
        [NonSerialized]
        internal int nauba;
        [NonSerialized]
        internal int naubb;
        [NonSerialized]
        internal bool naubc;
        [NonSerialized]
        internal int naubd;
        [NonSerialized]
        internal int naube;
        [NonSerialized]
        internal int naubf;
        [NonSerialized]
        internal double naubg;
        [NonSerialized]
        internal double naubh;
        [NonSerialized]
        internal double naubi = double.NaN;
        [NonSerialized]
        internal int naubj;
        internal const int ciSampleBlocksInitCount = 1000;
        internal SeriesEventMarkerList m_listSeriesEventMarkers = new SeriesEventMarkerList();
        internal LimitYToSegment m_eLimitYToSegment;

        #region --- Title, ITitled ---
        internal SeriesTitle m_title;
        internal System.Drawing.Color m_colorRef;

        #region --- ILegendBoxItem ---

        /// <summary>
        /// The legend shows the series title.
        /// </summary>
        BorderedFilledTitle ILegendBoxItem.Title
        {
            get
            {
                return m_title;
            }
        }

        /// <summary>
        /// Draws the legend icon, a horizontal line from (x, y) to (x + width, y) in the series
        /// width and color, only for visible series in an XY view. The draw data is cached in naucl
        /// and rebuilt when missing or when rebuild is set. The drawing is clipped to the legend's
        /// client rectangle, and the previous clip is restored.
        /// </summary>
        void ILegendBoxItem.whdex(int x, int y, int width, int height,
            bool rebuild, IRenderingEngine engine, Views.LegendBoxBase legendBox)
        {
            if (!(m_Parent is ViewXY)) return;
            if (m_bVisible)
            {
                if (naucl == null || rebuild)
                {
                    DrawData.DisposeAndNull(ref naucl);
                    naucl = engine.MakeLegendIconLineDrawData(width, new ElvaRo.RenderingDefinitions.PointFloat[2]
                    {
                        new ElvaRo.RenderingDefinitions.PointFloat(x, y),
                        new ElvaRo.RenderingDefinitions.PointFloat(x + width, y)
                    }, false, (float)m_dLineWidth, ElvaRo.RenderingDefinitions.LinePattern.Solid, ElvaRo.RenderingDefinitions.LineAntialias.Normal, natja.ToArgb(), ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, true, false);
                }
                RectangleRD clientRD = LightningChart.ibiqr(legendBox, false);
                if (0 < clientRD.Width && 0 < clientRD.Height)
                {
                    RectangleRD previousClip = engine.GetClipRect();
                    engine.SetClipRect(clientRD);
                    engine.DrawWithDrawData(naucl);
                    engine.SetClipRect(previousClip);
                }
            }
        }
        /// <summary>
        /// GDI variant of the legend icon. It draws the same line, but creates the style and the
        /// line on every call and disposes both afterwards instead of caching them.
        /// </summary>
        void ILegendBoxItem.whdey(int x, int y, int width, int height,
            gtawf graphics, Views.LegendBoxBase legendBox)
        {
            if (!(m_Parent is ViewXY)) return;
            if (m_bVisible)
            {
                LineStyle lineStyle = new LineStyle(null);
                lineStyle.Width = m_dLineWidth;
                lineStyle.Pattern = LinePattern.Solid;
                lineStyle.Color = natja.ToColor();
                lineStyle.AntiAliasing = LineAntialias.Normal;
                lineStyle.natjn = ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;
                DrawDataGdi line = graphics.dyclx(width, new ElvaRo.RenderingDefinitions.PointFloat[2]
                {
                    new ElvaRo.RenderingDefinitions.PointFloat(x, y),
                    new ElvaRo.RenderingDefinitions.PointFloat(x + width, y)
                }, lineStyle);
                RectangleRD clientRD = LightningChart.ibiqr(legendBox, true);
                if (0 < clientRD.Width && 0 < clientRD.Height)
                {
                    RectangleRD previousClip = graphics.dyckz();
                    graphics.dycla(clientRD);
                    graphics.dyckj(line, true);
                    graphics.dycla(previousClip);
                }
                lineStyle.Dispose();
                line.Dispose();
            }
        }
        #endregion
        #endregion

        #region --- IDataCursor ---
        /// <summary>
        /// Data-cursor tracking. It returns NaN when tracking is off, the series is hidden or
        /// empty, or the pixel lies outside every X segment. The search area is the cursor's X
        /// segment, limited to the Y segment when Y clamping is on. The snap mode scans real points
        /// for the nearest one; otherwise the cursor X is followed along the line between
        /// neighbouring points or bins.
        /// </summary>
        PointDouble2D ElvaRo.WinForms.Charting.DataCursor.IDataCursor<PointDouble2D>.ycqvk(PointFloat cursorPoint, ElvaRo.WinForms.Charting.DataCursor.DataCursor cursor, out PointFloat snappedPoint, out float distance)
        {
            distance = float.MaxValue;
            if (!m_bEnableCursorTracking || !m_bVisible || natwq < 1)
            {
                snappedPoint = new PointFloat(float.NaN, float.NaN);
                return new PointDouble2D(double.NaN, double.NaN);
            }
            float x = cursorPoint.X;
            bool bReversed = natkp.m_bReversed;
            double xValue;
            // On a reversed axis the pixel is moved one step before truncation, so the value comes
            // from the pixel on the other side.
            natkp.xqrnh(bReversed ? ((int)(x + 1.0)) : ((int)x), out xValue, false);
            ViewXY viewXY = this.m_Parent as ViewXY;
            int segmentIndex = this.natkp.xqrmz(x);
            if (segmentIndex < 0)
            {
                snappedPoint = new PointFloat(float.NaN, float.NaN);
                return new PointDouble2D(double.NaN, double.NaN);
            }
            float segmentTop;
            float segmentHeight;
            this.natkq.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
            RectangleRD area = this.natkp.xqrnz((int)x, (int)cursorPoint.Y, segmentIndex, true).oqoit;
            bool bClampY = this.m_eLimitYToSegment != LimitYToSegment.None;
            if (bClampY)
            {
                area.Y = segmentTop;
                area.Height = segmentHeight;
            }
            float minDistance = float.MaxValue;
            PointDouble2D result = new PointDouble2D(double.NaN, double.NaN);
            RenderingDefinitions.PointFloat ptClosestSnappedDataPoint = new RenderingDefinitions.PointFloat(float.NaN, float.NaN);
            // Snap mode scans forward from the point at or before the cursor value, keeping the
            // nearest point inside the area. It keeps going while deltaX squared is still below
            // minDistance, then scans backwards from the previous index in the same way. Points
            // outside the area are skipped without ending a scan.
            if (cursor.m_bSnapToNearestDataPoint)
            {
                int i = this.uwnvu(xValue, out int minIndex, out int minNextIndex);
                int nextminnext = this.naucj[minIndex];
                int iBack = i - 1;
                while (this.uwnvk(i, ref minIndex, ref nextminnext, out var pt))
                {
                    pt.m_Y += m_dOffset;
                    var ptCoordDataPoint = viewXY.LocationToValueCoord(pt.m_X, pt.m_Y, segmentTop, segmentHeight, this.natkp, this.natkq);
                    if (!area.Contains(ptCoordDataPoint))
                    {
                        i += 1;
                        continue;
                    }
                    float dist = MathRoutines.RelativeDistanceOfPoints(ptCoordDataPoint, cursorPoint.PointToPointRD());
                    if (dist < minDistance)
                    {
                        minDistance = dist;
                        result = pt;
                        ptClosestSnappedDataPoint = ptCoordDataPoint;
                        // After a new best the same index is read again. It now ties, so the else
                        // branch decides whether to move on or stop.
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
                    var pt = this.GetPoint(iBack);
                    pt.m_Y += m_dOffset;
                    var ptCoordDataPoint = viewXY.LocationToValueCoord(pt.m_X, pt.m_Y, segmentTop, segmentHeight, this.natkp, this.natkq);
                    if (!area.Contains(ptCoordDataPoint))
                    {
                        iBack -= 1;
                        continue;
                    }
                    float dist = MathRoutines.RelativeDistanceOfPoints(ptCoordDataPoint, cursorPoint.PointToPointRD());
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
                Lcal valueRange = this.natkp.xqrnz((int)x, (int)cursorPoint.Y, segmentIndex, true);
                if (valueRange == null)
                {
                    snappedPoint = new PointFloat(float.NaN, float.NaN);
                    return new PointDouble2D(double.NaN, double.NaN);
                }
                int blockIndex = nauar;
                int lastBin = (this.naubk != null) ? this.naubk.GetLength(0) - 1 : -1;
                int index;
                int lastIndex;
                double x1Value, y1Value;
                if (this.nauch)
                {
                    // In bin mode the walk starts one bin before the bin at the cursor value;
                    // before the first row it goes to the last row if the ring has wrapped, and to
                    // 0 otherwise.
                    index = this.mjlpw(xValue) - 1;
                    if (index < 0)
                    {
                        if (this.naubm) index = lastBin;
                        else index = 0;
                    }
                    lastIndex = naubn;
                    // When the start is already the newest bin, or the newest bin is the last row,
                    // the cursor snaps to that bin's start and returns.
                    if (index == lastIndex || lastBin == lastIndex)
                    {
                        x1Value = this.naubk[index, BIN_X0];
                        y1Value = this.naubk[index, BIN_Y0] + m_dOffset;
                        var resultRD = result.ToRenderPointDouble(); GetPointDistSq(cursorPoint.PointToPointRD(), ref minDistance, ref ptClosestSnappedDataPoint, ref resultRD, x1Value, y1Value, x1Value, y1Value, valueRange, bClampY, out _, true); result = resultRD.ToChartPointDouble();
                        snappedPoint = ptClosestSnappedDataPoint.PointRDToPoint();
                        return new PointDouble2D(x1Value, y1Value);
                    }
                }
                else
                {
                    index = this.uwnvu(xValue, out blockIndex, out _);
                    if (index < 0) index = 0;
                    lastIndex = this.natwq - 1;
                }
                int blockStart = this.naucj[blockIndex];
                PointDouble2D pair;
                if (this.nauch)
                {
                    x1Value = this.naubk[index, BIN_X0];
                    y1Value = this.naubk[index, BIN_Y0] + m_dOffset;
                }
                else
                {
                    if (!this.uwnvk(index, ref blockIndex, ref blockStart, out pair))
                    {
                        snappedPoint = new PointFloat(float.NaN, float.NaN);
                        return new PointDouble2D(double.NaN, double.NaN);
                    }
                    x1Value = pair.m_X;
                    y1Value = pair.m_Y + m_dOffset;
                }
                float x1 = this.natkp.xqrne(x1Value, false, valueRange);
                float y1 = natkq.faozf(y1Value);
                // Only one point is left, so it becomes the result and the distance is the squared
                // vertical pixel gap.
                if (index == lastIndex)
                {
                    result.m_X = x1Value;
                    result.m_Y = y1Value;
                    ptClosestSnappedDataPoint = new ElvaRo.RenderingDefinitions.PointFloat(x1, y1);
                    minDistance = (y1 - cursorPoint.Y) * (y1 - cursorPoint.Y);
                }
                else
                {
                    // Walks pairs of neighbouring points (or, in bin mode, the start of one bin to
                    // the end of the next, wrapping at the last row) until the cursor X falls
                    // between them. An exact X match returns that data point; otherwise inhwn
                    // intersects the segment, and a flat segment keeps its Y exactly.
                    while (index++ != lastIndex)
                    {
                        double x2Value, y2Value;
                        if (this.nauch)
                        {
                            if (lastBin <= index && this.naubm)
                            {
                                index = 0;
                            }
                            x2Value = this.naubk[index, BIN_X1];
                            y2Value = this.naubk[index, BIN_Y1] + m_dOffset;
                        }
                        else
                        {
                            if (!this.uwnvk(index, ref blockIndex, ref blockStart, out pair))
                            {
                                break;
                            }
                            x2Value = pair.m_X;
                            y2Value = pair.m_Y + m_dOffset;
                        }
                        // The walk stops once the segment start is past the value range's oqoip
                        // bound.
                        if (valueRange.oqoip < x1Value)
                        {
                            break;
                        }
                        float x2 = this.natkp.xqrne(x2Value, false, valueRange);
                        float y2 = this.natkq.faozf(y2Value);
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
                                var P = new RenderingDefinitions.PointFloat(x1, y1);
                                var Q = new RenderingDefinitions.PointFloat(x2, y2);
                                snappedPoint = this.inhwn(P, Q, valueRange, area, segmentIndex, index - 1, index,
                                    cursorPoint.PointToPointRD(), ref minDistance, out result).PointRDToPoint();
                                if (y1Value == y2Value)
                                {
                                    minDistance = (y1 - cursorPoint.Y) * (y1 - cursorPoint.Y);
                                    result.m_Y = y1Value;
                                }
                            }
                            if (!snappedPoint.PointToPointRD().IsNaN)
                            {
                                return result;
                            }
                        }
                        // The cursor lies before this segment and the walk only moves forward, so
                        // no later segment can contain it.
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
            // Falls back to the best point found by the snap scan, or to NaN when none was found.
            snappedPoint = ptClosestSnappedDataPoint.PointRDToPoint();
            return result;
        }
        #endregion
    }
}

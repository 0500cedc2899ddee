/*
 * Decides which XY series are hit-tested and in what order, keeps each series tied to a valid X
 * and Y axis, and passes ownership down to the view's child objects. GetHitTestSeries builds a
 * front-to-back series list. PrepareSeriesForRendering, SetSubNodeOwners and the CheckAndUpdate
 * methods all resolve axes through AxisCheckAndUpdateHelper, which keeps an axis reference and its
 * index in agreement. SetSubNodeOwners compares the current counts of axes, series, annotations,
 * cursors and event markers with counts stored on the previous call, and frees cached draw data
 * when they differ. Resize and ZoomOutPopFromStack also reset cached drawing state, and the zoom
 * undo reads the m_bCancelZooming flag that CancelRectangleZooming sets.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using ElvaRo.Common;
using ElvaRo.Common.InternalEnums;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Maps;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.EventMarkers;
using ElvaRo.WPF.BindableCharting.TypeConverters;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    public partial class ViewXY : View2D
    {
        /// <summary>
        /// Returns a new list in which series in front come first: non-behind polygons, bands,
        /// constant lines, line collections and stock sticks, then the always-included types, then
        /// behind-flagged items in reverse category order. For example, bands [A front, B behind]
        /// put A near the start and B near the end. Null lists add nothing, but the constant line,
        /// stock, point line, area, high-low and intensity mesh lists are read without a null
        /// check.
        /// </summary>
        private List<SeriesBaseXY> GetHitTestSeries()
        {
            List<SeriesBaseXY> series = new List<SeriesBaseXY>();

            var pgc = m_listPolygonSeries != null ? m_listPolygonSeries.Count : 0;
            // Each list is walked from last to first, so within a category the last-added item
            // comes first in the result.
            for (int i = pgc - 1; 0 <= i; --i)
            {// polygon series
                if (!m_listPolygonSeries[i].m_bBehind)
                {
                    series.Add(m_listPolygonSeries[i]);
                }
            }
            //bnd
            var bnc = m_listBands != null ? m_listBands.Count : 0;
            for (int i = bnc - 1; 0 <= i; --i)
            {// band series
                if (!m_listBands[i].m_bIsBehind)
                {
                    series.Add(m_listBands[i]);
                }
            }
            //csls
            var cncslc = m_listConstantLineSeries.Count;
            for (int i = cncslc - 1; 0 <= i; --i)
            {// constant line series
                if (!m_listConstantLineSeries[i].m_bIsBehind)
                {
                    series.Add(m_listConstantLineSeries[i]);
                }
            }
            //lc
            var lcc = m_listLineCollections != null ? m_listLineCollections.Count : 0;
            for (int i = lcc - 1; 0 <= i; --i)
            {// line colleciton series
                if (!m_listLineCollections[i].m_bBehind)
                {
                    series.Add(m_listLineCollections[i]);
                }
            }
            //ohlc
            var osc = m_listStockStickSeries.Count;
            for (int i = osc - 1; 0 <= i; --i)
            {// OHLC stock series
                if (!m_listStockStickSeries[i].m_bBehindLineSeries)
                {
                    series.Add(m_listStockStickSeries[i]);
                }
            }

            //dl
            var dlc = m_listDigitalLineSeries != null ? m_listDigitalLineSeries.Count : 0;
            for (int i = dlc - 1; 0 <= i; --i)
            {// digital line series
                series.Add(m_listDigitalLineSeries[i]);
            }
            //lfn
            var lfc = m_listLiteFreeformLineSeries != null ? m_listLiteFreeformLineSeries.Count : 0;
            for (int i = lfc - 1; 0 <= i; --i)
            {// lite freeform line series (freelance points)
                series.Add(m_listLiteFreeformLineSeries[i]);
            }
            var lin = m_listLiteLineSeries != null ? m_listLiteLineSeries.Count : 0;
            for (int i = lin - 1; 0 <= i; --i)
            {// lite line series
                series.Add(m_listLiteLineSeries[i]);
            }

            var sdbsc = m_listSampleDataBlockSeries != null ? m_listSampleDataBlockSeries.Count : 0;
            for (int i = sdbsc - 1; 0 <= i; --i)
            {// sample data block series
                series.Add(m_listSampleDataBlockSeries[i]);
            }

            var fplsc = m_listFreeformPointLineSeries != null ? m_listFreeformPointLineSeries.Count : 0;
            for (int i = fplsc - 1; 0 <= i; --i)
            {// freeform point line series
                series.Add(m_listFreeformPointLineSeries[i]);
            }
            //ls
            var lsc = m_listPointLineSeries.Count;
            for (int i = lsc - 1; 0 <= i; --i)
            {// line series
                series.Add(m_listPointLineSeries[i]);
            }
            // sampleData
            var sc = m_listSampleDataSeries != null ? m_listSampleDataSeries.Count : 0;
            for (int i = sc - 1; 0 <= i; --i)
            {// sampleData series
                series.Add(m_listSampleDataSeries[i]);
            }
            //as
            var asc = m_listAreaSeries.Count;
            for (int i = asc - 1; 0 <= i; --i)
            {// area series
                series.Add(m_listAreaSeries[i]);
            }
            //hls
            var hlsc = m_listHighLowSeries.Count;
            for (int i = hlsc - 1; 0 <= i; --i)
            {// high low series
                series.Add(m_listHighLowSeries[i]);
            }
            //ohlc
            for (int i = osc - 1; 0 <= i; --i)
            {// OHLC stock series
                if (m_listStockStickSeries[i].m_bBehindLineSeries)
                {
                    series.Add(m_listStockStickSeries[i]);
                }
            }
            //wc
            var wcc = m_listIntensityMeshSeries.Count;
            for (int i = wcc - 1; 0 <= i; --i)
            {// intensity mesh series
                series.Add(m_listIntensityMeshSeries[i]);
            }
            //wcg
            var wcgc = m_listIntensityGridSeries != null ? m_listIntensityGridSeries.Count : 0;
            for (int i = wcgc - 1; 0 <= i; --i)
            {// intensity grid series
                series.Add(m_listIntensityGridSeries[i]);
            }
            //bc
            var bcc = m_listBarSeries != null ? m_listBarSeries.Count : 0;
            for (int i = bcc - 1; 0 <= i; --i)
            {// bar series
                series.Add(m_listBarSeries[i]);
            }
            //lcb
            for (int i = lcc - 1; 0 <= i; --i)
            {// line collectino series behind series
                if (m_listLineCollections[i].m_bBehind)
                {
                    series.Add(m_listLineCollections[i]);
                }
            }
            //cslsb
            for (int i = cncslc - 1; 0 <= i; --i)
            {// constant line series
                if (m_listConstantLineSeries[i].m_bIsBehind)
                {
                    series.Add(m_listConstantLineSeries[i]);
                }
            }
            //bhere
            for (int i = bnc - 1; 0 <= i; --i)
            {// band series
                if (m_listBands[i].m_bIsBehind)
                {
                    series.Add(m_listBands[i]);
                }
            }

            //pgb
            for (int i = pgc - 1; 0 <= i; --i)
            {// polygon series
                if (m_listPolygonSeries[i].m_bBehind)
                {
                    series.Add(m_listPolygonSeries[i]);
                }
            }
            return series;
        }
        /// <summary>
        /// Returns true when at least one series has something to render: it is visible with a
        /// positive point count, or it is a block series with a visible marker between xMinimum and
        /// xMaximum. It returns false without touching the series when requiredObject is null,
        /// sweepPageIndex is outside 0..1, or the list is empty.
        /// </summary>
        internal bool PrepareSeriesForRendering<SERIESTYPE>(
            double xMinimum, double xMaximum, IDisposable requiredObject, int sweepPageIndex, int sweepPageCount, List<SERIESTYPE> listSeries, out bool thereAreEventMarkers)
            where SERIESTYPE : SeriesBaseXY
        {
            thereAreEventMarkers = false;
            if (requiredObject == null)
            {
                return false;
            }
            if (sweepPageIndex < 0 || sweepPageIndex > 1)
            {
                return false;
            }
            if (listSeries.Count < 1)
            {
                return false;
            }
            bool bp = false;
            foreach (var ls in listSeries)
            {
                // A series with a negative X or Y assign index is skipped and contributes nothing
                // to the result.
                if (ls.m_iAssignXAxisIndex >= 0 && ls.m_iAssignYAxisIndex >= 0)
                {
                    //ensure owners even if processed twice
                    if (!ls.OwnerAndChartValidAndAxesNotNull(this))
                    {
                        ls.SetSubNodeOwners(this);
                    }
                    // An index that cannot be resolved against the X-axis list throws a
                    // ChartException instead of skipping the series, so one bad series stops
                    // draw-data preparation for the whole list.
                    if (!CheckAndUpdateSeriesXAxis(ls))
                    {
                        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid x-axis or index for line series when making draw data", false);
                    }
                    // The Y axis is checked only after the X axis reference and index are both in
                    // place.
                    if (ls.m_axisX != null && ls.m_iAssignXAxisIndex >= 0)
                    {
                        if (!CheckAndUpdateSeriesYAxis(ls))
                        {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid y-axis or index for line series when making draw data.", false);
                        }
                        if (ls.m_axisY != null && ls.m_iAssignYAxisIndex >= 0)
                        {
                            if (ls is BlockSeriesBase)
                            {
                                if ((ls as BlockSeriesBase).IsAtLeastOneSeriesMarkerVisible(xMinimum, xMaximum))
                                {
                                    // The out flag lets callers know markers need drawing even
                                    // when no series has visible points.
                                    thereAreEventMarkers = true;
                                    bp |= true;
                                }
                            }
                            else
                            {
                                Debugger.Break();
                            }
                            // For example, a visible series with zero points adds false here, so
                            // the result depends on the other series and on any markers.
                            bp |= ls.m_bVisible && 0 < ls.GetPointCount();
                            if (ls != null)
                            {
                                ls.SetSubNodeOwners(this);
                            }
                        }
                    }
                }
            }
            bp |= thereAreEventMarkers;
            return bp;
        }

        /// <summary>
        /// Returns true when anything under the view reports a change, or when a tracked count
        /// differs from the previous call. The result ORs the base call with every child's own
        /// SetSubNodeOwners result. A missing auto label locator is created here and counts as a
        /// change.
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
        {
            bool ret = base.SetSubNodeOwners(ownerNode);

            if (m_autoLabelLocator == null)
            {
                CreateAutoLabelLocator(); //not deserialized
                ret = true;
            }
            if (m_barViewOptions != null)
            {
                ret |= m_barViewOptions.SetSubNodeOwners(this);
            }
            if (m_zoomPanOptions != null)
            {
                ret |= m_zoomPanOptions.SetSubNodeOwners(this);
            }
            var legendBoxArray = m_listLegendBoxes ?? EmptyList<LegendBoxXY>.Value;
            foreach (var legendBox in legendBoxArray)
            {
                if (legendBox != null)
                {
                    ret |= legendBox.SetSubNodeOwners(this);
                }
            }
            var axyarray = m_listYAxes ?? EmptyList<AxisY>.Value;
            foreach (var axisY in axyarray)
            {
                if (axisY != null)
                {
                    ret |= axisY.SetSubNodeOwners(this);
                }
            }
            var axxarray = m_listXAxes ?? EmptyList<AxisX>.Value;
            foreach (var axisX in axxarray)
            {
                if (axisX != null)
                {
                    ret |= axisX.SetSubNodeOwners(this);
                }
            }

            //axis reference objects
            int annCount = m_listAnnotations != null ? m_listAnnotations.Count : 0;
            // Adding or removing an annotation forces a true result even when every remaining
            // annotation reports no change of its own.
            if (m_iPreviousAnnotationCount != annCount)
            {
                ret = true;
                m_iPreviousAnnotationCount = annCount;
            }
            var annotationsArray = m_listAnnotations ?? EmptyList<AnnotationXY>.Value;
            foreach (var annotation in annotationsArray)
            {
                if (annotation != null)
                {
                    ret |= annotation.SetSubNodeOwners(this);
                }
            }
            if (m_autoLabelLocator != null)
            {
                ret |= m_autoLabelLocator.SetSubNodeOwners(this);
            }
            //check changes in axis count
            int yac = m_listYAxes != null ? m_listYAxes.Count : 0;
            int xac = m_listXAxes != null ? m_listXAxes.Count : 0;

            // When the number of X or Y axes changes, the axis, legend icon and series draw data
            // are freed and the new counts are stored. The next call with the same counts
            // therefore skips this reset.
            if (yac != m_iPreviousTimerRoundYAxisCount || xac != m_iPreviousTimerRoundXAxisCount)
            {
                FreeAxesDrawData();
                FreeAllLegendBoxIconData();
                FreeAllSeriesDrawData(false);
                m_iPreviousTimerRoundYAxisCount = yac;
                m_iPreviousTimerRoundXAxisCount = xac;
                ret = true;
                if (m_chart != null)
                {
                    m_chart.UpdateHintText();
                }
            }

            // Each series is rebound after its owner is set. A series whose stored axis reference
            // is null gets its current index written back through the AssignYAxisIndex or
            // AssignXAxisIndex property. A series whose axis is no longer in the view's list gets
            // index -1, and PrepareSeriesForRendering then skips it.
            var allSeries = GetAll2DSeries();
            int sc = allSeries.Count;
            foreach (var ls in allSeries)
            {
                if (ls != null)
                {
                    ret |= ls.SetSubNodeOwners(this);
                    if (ls.m_axisY == null)
                    {
                        ls.AssignYAxisIndex = ls.AssignYAxisIndex;
                    }
                    else if (ls.m_axisY != null)
                    {
                        if (m_listYAxes.IndexOf(ls.m_axisY) < 0)
                        {
                            ls.AssignYAxisIndex = -1;
                        }
                    }

                    if (ls.m_axisX == null)
                    {
                        ls.AssignXAxisIndex = ls.AssignXAxisIndex;
                    }
                    else if (ls.m_axisX != null)
                    {
                        if ((m_listXAxes != null ? m_listXAxes.IndexOf(ls.m_axisX) : -1) < 0)
                        {
                            ls.AssignXAxisIndex = -1;
                        }
                    }
                }
            }
            // When the series count changes, legend icons are freed only if some legend box is
            // visible, while series draw data is always freed.
            if (sc != m_iPreviousSeriesCount)
            {
                bool showLegendFlag = false;
                legendBoxArray = m_listLegendBoxes ?? EmptyList<LegendBoxXY>.Value;
                foreach (var legendBox in legendBoxArray)
                {
                    if (legendBox.m_bVisible)
                    {
                        showLegendFlag = true;
                        break;
                    }
                }
                if (showLegendFlag)
                {
                    FreeAllLegendBoxIconData();
                }
                FreeAllSeriesDrawData(false);
                m_iPreviousSeriesCount = sc;
                ret = true;
            }

            // Cursor and event-marker counts follow the same pattern as annotations: a changed
            // count alone makes the result true.
            int cc = m_listCursors != null ? m_listCursors.Count : 0;
            if (m_iCursorCount != cc)
            {
                ret = true;
                m_iCursorCount = cc;
            }
            var cursorArray = m_listCursors ?? EmptyList<LineSeriesCursor>.Value;
            foreach (var cursor in cursorArray)
            {
                if (cursor != null)
                {
                    ret |= cursor.SetSubNodeOwners(this);
                }
            }

            int eventMarkerCount = m_listChartEventMarkers != null ? m_listChartEventMarkers.Count : 0;
            if (m_iChartEventMarkerCount != eventMarkerCount)
            {
                ret = true;
                m_iChartEventMarkerCount = eventMarkerCount;
            }
            var eventMarkerArray = m_listChartEventMarkers ?? EmptyList<ChartEventMarker>.Value;
            foreach (var eventMarker in eventMarkerArray)
            {
                if (eventMarker != null)
                {
                    ret |= eventMarker.SetSubNodeOwners(this);
                }
            }

            if (m_map != null)
            {
                ret |= m_map.SetSubNodeOwners(this);
            }

            if (m_axisLayout != null)
            {
                ret |= m_axisLayout.SetSubNodeOwners(this);
            }
            return ret;
        }
        /// <summary>
        /// After the base resize, auto label positions and the zoom aspect ratio are refreshed
        /// before the graph segment info and margins rectangle are captured. Every size-dependent
        /// draw cache, including bar, legend icon, annotation and static X-grid data, is then
        /// freed.
        /// </summary>
        internal override void Resize()
        {
            base.Resize();
            if (m_autoLabelLocator != null)
            {
                m_autoLabelLocator.FullRecalculatePositions();
            }
            if (m_zoomPanOptions != null)
            {
                if (m_zoomPanOptions.m_aspectRatio != null)
                {
                    m_zoomPanOptions.m_aspectRatio.UpdateAspectRatio();
                }
            }
            m_drawRoundGsdi = GetGraphSegmentInfo();
            m_drawRoundGraphRect = GetMarginsRectNonDPI();
            FreeAxesDrawData();
            ClearAxisAutoFormatLabels();
            FreeAllBarSeriesDrawData();
            FreeAllLegendBoxIconData();
            FreeAllSeriesDrawData(false);
            FreeAnnotationsDrawData(FreeDrawDataReason.Resize);
            FreeStaticXGridDrawData();
        }
        /// <summary>
        /// Called from Resize next to FreeAxesDrawData, so the stored value-label sizes of every
        /// axis restart from zero after a size change.
        /// </summary>
        private void ClearAxisAutoFormatLabels()
        {
            if (m_listYAxes != null)
            {
                int c = m_listYAxes.Count;
                for (int i = 0; i < c; i++)
                {
                    m_listYAxes[i].m_fValueLabelMaxSize = 0;
                }
            }
            if (m_listXAxes != null)
            {
                int c = m_listXAxes.Count;
                for (int i = 0; i < c; i++)
                {
                    m_listXAxes[i].m_fValueLabelMaxSize = 0;
                }
            }
        }
        /// <summary>
        /// Each title list that already exists has its items disposed and cleared, then a new empty
        /// list replaces it. The method also works when the lists are still null, as on first use.
        /// </summary>
        internal void CreateDrawItemLists()
        {
            if (m_listBandTitles != null)
            {
                m_listBandTitles.DisposeAllAndClear();
            }
            m_listBandTitles = new List<BatchTextDrawItem>();
            if (m_listMousedXAxisTitles != null)
            {
                ExtensionsClass.DisposeAllAndClear<BatchTextDrawItem>(m_listMousedXAxisTitles);
            }
            m_listMousedXAxisTitles = new List<BatchTextDrawItem>();
            if (m_listMousedYAxisTitles != null)
            {
                ExtensionsClass.DisposeAllAndClear<BatchTextDrawItem>(m_listMousedYAxisTitles);
            }
            m_listMousedYAxisTitles = new List<BatchTextDrawItem>();
            if (m_listPolygonSeriesTitles != null)
            {
                ExtensionsClass.DisposeAllAndClear<BatchTextDrawItem>(m_listPolygonSeriesTitles);
            }
            m_listPolygonSeriesTitles = new List<BatchTextDrawItem>();
            if (m_listSeriesTitles != null)
            {
                ExtensionsClass.DisposeAllAndClear<BatchTextDrawItem>(m_listSeriesTitles);
            }
            m_listSeriesTitles = new List<BatchTextDrawItem>();
        }
        /// <summary>
        /// Does nothing unless a rectangle zoom is in progress. The m_bCancelZooming flag it sets
        /// is not cleared here, and ZoomOutPopFromStack checks it later.
        /// </summary>
        public void CancelRectangleZooming()
        {
            if (ZoomPanState == ZoomPanState2D.Zooming)
            {
                m_bCancelZooming = true;
                FreeZoomDrawData();
                ZoomPanState = ZoomPanState2D.Idle;
                ChildPropertyChanged(this, this, 0, "");
            }
        }
        /// <summary>
        /// Undoes the latest zoom step. An empty record is popped and discarded with no other
        /// effect. For a non-empty record, each axis gets back its saved old min and max as its
        /// before-zoom range, and the ranges are applied only if m_bCancelZooming is still clear
        /// after the before-zoom event.
        /// </summary>
        public void ZoomOutPopFromStack()
        {
            if (m_stackOfZoomAxisRanges.Count > 0)
            {
                var recordToUndo = m_stackOfZoomAxisRanges.Pop();
                if (0 < recordToUndo.Count)
                {
                    // The chart's begin/end update counter is raised under the rendering lock for
                    // the whole restore and lowered before the final change notification, so that
                    // notification runs outside the update bracket.
                    lock (m_chart.m_renderingStateLock)
                    {
                        ++m_chart.m_iBeginEndUpdateCount;
                    }

                    foreach (var axisInfoToReturn in recordToUndo)
                    {
                        axisInfoToReturn.Axis.m_dBeforeZoomMin = axisInfoToReturn.OldMin;
                        axisInfoToReturn.Axis.m_dBeforeZoomMax = axisInfoToReturn.OldMax;
                    }
                    FireBeforeZoomingEvent(m_listXAxes, m_listYAxes, false, false);
                    if (!m_bCancelZooming)
                    {
                        // Copies of the axis lists are passed, so the method works on snapshots
                        // rather than the view's own lists.
                        SetAxisMinMaxAfterSuccessfullZoom(m_listXAxes != null ? new List<AxisX>(m_listXAxes) : null, m_listYAxes != null ? new List<AxisY>(m_listYAxes) : null);
                        FireAfterZoomingEvent();
                    }

                    lock (m_chart.m_renderingStateLock)
                    {
                        --m_chart.m_iBeginEndUpdateCount;
                    }
                    if (!m_bCancelZooming && m_bAllowRenderingAfterZoomEvent)
                    {
                        ChildPropertyChanged(this, this, 0, "");
                    }
                }
            }
        }
        public override string ToString()
        {
            return "XY chart view";
        }
        /// <summary>
        /// Keeps an axis reference and its index in agreement for one series and returns whether
        /// the series ends up with an axis. It returns false for a null series or an empty or null
        /// axis list. With a null reference and an in-range index, the reference is taken from the
        /// list: for example, 3 axes and index 1 give listAxis[1].
        /// </summary>
        private bool AxisCheckAndUpdateHelper<T>(IList<T> listAxis, SeriesBaseXY ls, ref T axis, ref int assignIndex) where T : AxisXYBase
        {
            if (listAxis == null || listAxis.Count == 0 || ls == null)
            {
                return false;
            }
            var axisCount = listAxis.Count;
            //assign case
            if (axis == null && 0 <= assignIndex && assignIndex < axisCount)
            {
                axis = listAxis[assignIndex];
                return true;
            }
            // With a reference set and a negative index, the series counts as assigned and nothing
            // is changed.
            if (axis != null)
            {
                if (0 <= assignIndex)
                {
                    // The index is recomputed from the reference's position and pushed to the
                    // dependency property. For example, an axis moved from slot 2 to slot 0 gives
                    // index 0. An axis removed from the list gives -1, which is written back, and
                    // the method then returns false.
                    assignIndex = listAxis.IndexOf(axis);
                    if (axis is AxisX)
                    {
                        ls.SetCurrentValue(SeriesBaseXY.AssignXAxisIndexProperty, assignIndex);
                    }
                    else if (axis is AxisY)
                    {
                        ls.SetCurrentValue(SeriesBaseXY.AssignYAxisIndexProperty, assignIndex);
                    }
                    if (0 <= assignIndex)
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
            else if (0 <= assignIndex && assignIndex < axisCount)
            {
                axis = listAxis[ls.m_iAssignYAxisIndex];
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns true if any series resolved an axis. Using |= instead of || means both X and Y
        /// checks run for every series, even after ret is already true.
        /// </summary>
        internal bool CheckAndUpdateSeriesAxes()
        {
            bool ret = false;
            foreach (var ls in GetAll2DSeries())
            {
                ret |= CheckAndUpdateSeriesXAxis(ls);
                ret |= CheckAndUpdateSeriesYAxis(ls);
            }
            return ret;
        }
        internal bool CheckAndUpdateSeriesXAxis()
        {
            bool ret = false;
            foreach (var ls in GetAll2DSeries())
            {
                ret |= CheckAndUpdateSeriesXAxis(ls);
            }
            return ret;
        }
        internal bool CheckAndUpdateSeriesYAxis()
        {
            bool ret = false;
            foreach (var ls in GetAll2DSeries())
            {
                ret |= CheckAndUpdateSeriesYAxis(ls);
            }
            return ret;
        }
        /// <summary>
        /// The series fields are passed by ref, so the helper writes the resolved axis and index
        /// straight into the series.
        /// </summary>
        internal bool CheckAndUpdateSeriesXAxis(SeriesBaseXY ls)
        {
            return this.AxisCheckAndUpdateHelper<AxisX>(m_listXAxes, ls, ref ls.m_axisX, ref ls.m_iAssignXAxisIndex);
        }
        internal bool CheckAndUpdateSeriesYAxis(SeriesBaseXY ls)
        {
            return this.AxisCheckAndUpdateHelper<AxisY>(m_listYAxes, ls, ref ls.m_axisY, ref ls.m_iAssignYAxisIndex);
        }
        /// <summary>
        /// Returns -1 when there are no Y axes, the layout is not Segmented, or there are no
        /// segments. Otherwise it syncs each axis's segment reference and index, and returns the
        /// list position of the last axis left without a segment, or -1 when every axis has one.
        /// </summary>
        internal int YAxisSegmentCheckAndUpdate()
        {
            int yAxisCount = m_listYAxes != null ? m_listYAxes.Count : 0;
            if (yAxisCount <= 0)
            {
                return -1;
            }
            if (m_axisLayout.m_YAxesLayout != YAxesLayout.Segmented)
            {
                return -1;
            }
            var listGraphSegments = m_axisLayout.m_listYAxisSegments;
            int gsCount = listGraphSegments.Count;
            if (gsCount <= 0)
            {
                return -1;
            }
            int noSegIndex = -1;
            for (int i = 0; i < yAxisCount; ++i)
            {
                AxisY ay = m_listYAxes[i];
                if (ay != null)
                {
                    int index = -1;
                    if (ay.m_segment != null)
                    {
                        // A segment reference wins over the stored index. For example, with 2
                        // segments and an axis whose segment sits at position 1 but whose index is
                        // 0, the index becomes 1 and is pushed to SegmentIndexProperty.
                        index = listGraphSegments.IndexOf(ay.m_segment);
                        if (0 <= index)
                        {
                            if (ay.m_iSegmentIndex != index)
                            {
                                ay.m_iSegmentIndex = index;
                                ay.SetCurrentValue(AxisY.SegmentIndexProperty, ay.m_iSegmentIndex);
                            }
                            continue;
                        }
                        else    //orphanized seg
                        {
                            // A segment no longer in the layout list is dropped, and the axis
                            // falls back to its stored index below.
                            ay.m_segment = null;
                        }
                    }
                    // For example, with 2 segments, index 1 picks the second segment, while index
                    // 5 leaves the axis without a segment, so its position becomes the returned
                    // value.
                    if (0 <= ay.m_iSegmentIndex && ay.m_iSegmentIndex < gsCount)
                    {
                        ay.m_segment = listGraphSegments[ay.m_iSegmentIndex];
                        // Setting index here keeps an axis that found its segment by index from
                        // being reported as segment-less.
                        index = ay.m_iSegmentIndex; //prevents nonsegment indexing if the segment exists
                    }

                    if (index < 0)
                    {
                        noSegIndex = i;
                    }
                }
            }
            return noSegIndex;
        }
        /// <summary>
        /// Rebinds every annotation's Y axis from its assign index. Any index outside the list, or
        /// no Y axes at all, leaves the reference null. For example, with 2 axes an index of 2
        /// gives null.
        /// </summary>
        internal void CheckAnnotationsYAxes()
        {
            var axisYLocal = m_listYAxes;
            if (axisYLocal != null)
            {
                if (0 < axisYLocal.Count)
                {
                    var annotationsArray = m_listAnnotations ?? EmptyList<AnnotationXY>.Value;
                    foreach (var annotation in annotationsArray)
                    {
                        int temp = annotation.m_iAssignYAxisIndex;
                        if (0 <= temp && temp < axisYLocal.Count)
                        {
                            annotation.m_axisY = axisYLocal[temp];
                        }
                        else
                        {
                            annotation.m_axisY = null;
                        }
                    }
                }
                else
                {
                    var annotationsArray = m_listAnnotations ?? EmptyList<AnnotationXY>.Value;
                    foreach (var annotation in annotationsArray)
                    {
                        annotation.m_axisY = null;
                    }
                }
            }
            else
            {
                var annotationsArray = m_listAnnotations ?? EmptyList<AnnotationXY>.Value;
                foreach (var annotation in annotationsArray)
                {
                    annotation.m_axisY = null;
                }
            }
        }
        /// <summary>
        /// Measures the input string with the input WPFFont. Because WPF requires initialized components to measure text, this method will return approximative width estimate if the UI element is not fully instantiated. Use this method with caution.
        /// </summary>
        /// <param name="text">Input text to measure</param>
        /// <param name="font">WPF font to use when rendering the input text</param>
        /// <returns>Size of the text. Returns zero size if the view is not attached to a chart.</returns>
        public PointInt MeasureText(string text, WpfFont font)
        {
            if (m_chart == null)
            {
                return new PointInt(0, 0);
            }
            // Measurement is handed to the owning chart, and the null check above covers a view
            // that has no chart yet.
            return m_chart.MeasureText(text, font);
        }
    }
}

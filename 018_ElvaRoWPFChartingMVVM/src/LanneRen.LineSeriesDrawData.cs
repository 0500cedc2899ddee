/*
 * Builds renderer draw data for an XY view's point-line series and stock series, reusing what the
 * previous round left and rebuilding only what changed. BuildLineSeriesDrawData works on one data
 * page per call (dataIndex 0 or 1). It checks the renderer and axes, then uses change flags and
 * the state of the cached lists to decide whether the page must be regenerated. It then handles
 * error bars, the line and the points in that order. In scrolling mode, cached draw data is
 * shifted sideways by an amount taken from this round's xMax or xMin against values the series
 * stored last round, and those values are written back for the next call. BuildStockSeriesDrawData
 * makes the same owner and axis checks for a stock series and hands the geometry work to
 * UpdateStockGeometry.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.TextFormatting;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using System.Drawing;



using System.Windows.Shell;

using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;

using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;

using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt
	{
		///////////////////////////////////////////////////////////////////
		#region Private fields, methods, properties

        private void BuildLineSeriesDrawData( PointLineSeriesBase series, int dataIndex, double xMin, double xMax, double position, int sweepPageCount, bool forceRefresh )
		{
                        // The cancel flag is reset each round and passed by reference to
                        // series.muaob, which may set it. If it comes back set, the method returns
                        // before any draw data is touched, so the cached lists and per-round
                        // markers stay as the last round left them.
                        series.m_bCancelRendering = false;
                        series.muaob(ref series.m_bCancelRendering);
                        if (series.m_bCancelRendering) {
                                return;
                        }

                        // Every draw data step below goes through m_rd, so without it nothing can
                        // be built and the series state is left as it is.
                        if (null == m_rd) 
                        {
                                return;
                        }

                        // A negative assigned axis index means the series has no axis to map
                        // through, so it is skipped before the axis checks that can throw.
                        if (series.m_iAssignXAxisIndex < 0 || series.m_iAssignYAxisIndex < 0) 
                        {
                                return;
                        }
                        // When series.muant reports that the sub nodes are not yet owned by this
                        // view, SetSubNodeOwners assigns them before the axis checks below read
                        // the view's axis lists.
                        if (!series.muant(m_viewXY)) {
                                series.SetSubNodeOwners(m_viewXY);
                        }

                        // A failing axis check is treated as a configuration error and raises a
                        // ChartException. A null axis or negative index after a passing check only
                        // ends the round quietly.
                        if (false == m_viewXY.CheckAndUpdateSeriesXAxis(series))
                        {
                                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid x-axis or index for line series when making draw data", false);
                        }
                        AxisX xAxis = series.m_axisX;
                        if (null == xAxis || series.m_iAssignXAxisIndex < 0) {
                                return;
                        }

                        if (false == m_viewXY.CheckAndUpdateSeriesYAxis(series))
                        {
                                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid y-axis or index for line series when making draw data.", false);
                        }

                        if (null == series.m_axisY || series.m_iAssignYAxisIndex < 0) {
                                return;
                        }
						
                        // The flag is cleared before FreeDrawData so the release happens once per
                        // request. The line step sets it again when a page's draw data type no
                        // longer matches what MakeLineDrawData returns.
                        if (series.m_bForceDDCreationForAllData)
                        {
                                series.m_bForceDDCreationForAllData = false;
                                series.FreeDrawData(false);
                        }

                        // bRedrawPrevData requests regeneration of page 0 and modifiedPage1 of
                        // page 1. createdErrBarDD is read later by the line and points steps as
                        // the signal that cached data must be shifted or combined, not only as an
                        // error bar flag.
                        bool bRedrawPrevData = false;
                        bool modifiedPage1 = false;
                        bool createdErrBarDD = false;
                        PointLineSeries lineseries = null;
                        FreeformPointLineSeries freeformline = null;
                        bool isSeriesErrorBarable = false;

                        // Error bars count only when X or Y errors are shown on a PointLineSeries
                        // or a FreeformPointLineSeries. Every other series skips the error bar
                        // step entirely.
                        if (series is PointLineSeries) {
                                lineseries = series as PointLineSeries;
                                isSeriesErrorBarable = lineseries.m_errorBarSettings.m_bShowXError
                                        || lineseries.m_errorBarSettings.m_bShowYError;
                        }
                        else if (series is FreeformPointLineSeries) {
                                freeformline = series as FreeformPointLineSeries;
                                isSeriesErrorBarable = freeformline.m_errorBarSettings.m_bShowXError
                                        || freeformline.m_errorBarSettings.m_bShowYError;
                        }

                        // A forced refresh on page 0 marks the points as changed when xAxis.mudcr
                        // is zero or more, which sends the page down the regeneration path just
                        // below.
                        if (forceRefresh &&
                            0 == dataIndex &&
                            0 <= xAxis.mudcr) {

                                series.m_aHasPointsChangedSinceLastDrawdataUpdate[dataIndex] = true;
                        }

                        // The per-page change flag is consumed here. Page 0 turns it into
                        // bRedrawPrevData and any other page into modifiedPage1, and it is reset
                        // so the same change is not rebuilt twice.
                        if (series.m_aHasPointsChangedSinceLastDrawdataUpdate[dataIndex]) {
                                if (0 == dataIndex) {
                                        bRedrawPrevData = true;
                                }
                                else {
                                        modifiedPage1 = true;
                                }

                                series.m_aHasPointsChangedSinceLastDrawdataUpdate[dataIndex] = false;
                        }
                        // This copy records only whether changed points asked for page 0. It is
                        // taken before the empty-cache and scrolling checks below can also set
                        // bRedrawPrevData, and the scrolling branch uses it to tell those cases
                        // apart.
                        bool isScrollingWithNewPointsInView = bRedrawPrevData;
                        // When the axis scrolls and ScrollPosition is non-zero,
                        // m_rd.ChangeGeometryShader runs on every call, before any draw data is
                        // made.
                        if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling && 0 != xAxis.ScrollPosition)
                        {
                                m_rd.ChangeGeometryShader();
                        }
                        int iActivePageIndex = series.GetActivePageIndex();
                        // && binds tighter than ||, so this reads as "line visible with an empty
                        // active-page line cache" or "points visible with an empty active-page
                        // points cache". Either case forces page 0 to be rebuilt, including the
                        // first round after the draw data was freed.
                        if (series.m_bLineVisible &&
                                null != series.m_ddLineList0 &&
                                0 == series.m_ddLineList0[iActivePageIndex].ListDrawData.Count
                                || series.m_bPointsVisible &&
                                null != series.m_ddPointsList0 &&
                                0 == series.m_ddPointsList0[iActivePageIndex].ListDrawData.Count) {
                                bRedrawPrevData = true;
                        }
						
                       // By precedence the test passes in three cases: the visible line's stored
                       // xMax differs from this one, the visible points' stored xMax differs, or a
                       // PointLineSeries with error bars has a moved error bar xMax, still has
                       // samples past its last line update, and xAxis.mudct holds. Only scrolling
                       // mode acts on it.
                       if (series.m_bLineVisible && xMax != series.m_dLineXAxisMaxPreviousRound ||
                                series.m_bPointsVisible &&
                                xMax != series.m_dPointsXAxisMaxPreviousRound ||
                                (true == isSeriesErrorBarable && null != lineseries && xMax != lineseries.m_dEBXAxisMaxPreviousRound &&
                                series.m_iLinePreviousUpdateLastSampleIndex < series.m_iPointCount - 1 &&
                                xAxis.mudct))
                       {
                                if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                                {
                                        // Points added without invalidating the chart always
                                        // request a rebuild plus a later shift or combine. The
                                        // flag is consumed so the next round does not repeat this.
                                        if (series.m_bAddedPointsWithoutInvalidatingChart) 
                                        {
                                                createdErrBarDD = true;
                                                bRedrawPrevData = true;
                                                series.m_bAddedPointsWithoutInvalidatingChart = false;
                                        }
                                        else if (series.m_iLinePreviousUpdateLastSampleIndex < series.m_iPointCount - 1 &&
                                                 series.m_bLineVisible ||
                                                 series.m_iPointsPreviousUpdateLastSampleIndex < series.m_iPointCount - 1 &&
                                                 series.m_bPointsVisible) 
                                        {
                                                // New samples past the last updated index of the
                                                // visible line or points request the rebuild and the
                                                // later combine only if the change flag had not
                                                // already asked for page 0. Otherwise
                                                // createdErrBarDD stays as it was.
                                                if (false == isScrollingWithNewPointsInView) 
                                                {
                                                        createdErrBarDD = true;
                                                        bRedrawPrevData = true;
                                                }
                                        }
                                }
                       }
					
                        // This is the position of the series' y-axis in the view's list. A series
                        // whose axis is missing, or a view without a list, builds nothing. The
                        // check runs before the Layered override, so in Layered layout every axis
                        // that is found maps to slot 0.
                        int seriesYAxisIndex = null == m_viewXY.m_listYAxes ? -1 : m_viewXY.m_listYAxes.IndexOf(series.m_axisY);
                        if (seriesYAxisIndex < 0) {
                                return;
                        }
                        // Layered is the default when the view has no axis layout object.
                        YAxesLayout yAxesLayout = YAxesLayout.Layered;
                        if (null != m_viewXY.m_axisLayout)
                                yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
                        if (yAxesLayout == YAxesLayout.Layered)
                                seriesYAxisIndex = 0;

                        // Handle the shifting for series
                        float shiftSeries = 0;
                        // Holds the X value of the last sample drawn in the previous round. Every
                        // shift below is computed only when this differs from Double.MinValue.
                        double iPrevUpdateLastSampleValueX = 0;
                        // Read before the end of the method overwrites VisibleXMin with xMin.
                        // It is used to work out how far the view scrolled since the last round.
                        double previousVisibleXMin = series.m_stat.VisibleXMin;
                        // Filled from series.m_fScrollModeShiftError before the line step and
                        // passed into the coordinate builders. The line and points steps may write
                        // it back after computing their shift.
                        float scrollModeShiftErrorPixles;
                        if (true == isSeriesErrorBarable)
                        {
                                // A value of 0 means the cache for this page has content. 1 flags
                                // an empty page 0 error bar cache and 2 an empty page 1 cache.
                                // BuildErrorBars receives the value.
                                int badErrorbarPageIndex = 0;

                                lineseries = series as PointLineSeries;
                                freeformline = series as FreeformPointLineSeries;

                                // Error bars are rebuilt only for a page that is being
                                // regenerated. The else branch only moves the error bar data
                                // already cached.
                                if (((0 == dataIndex) && (bRedrawPrevData)) || ((1 == dataIndex) && (modifiedPage1)))
                                {
                                        if (null != lineseries) {
                                                // A PointLineSeries keeps its own last error bar
                                                // point X. The freeform series uses 0, so its
                                                // Double.MinValue test below always passes.
                                                iPrevUpdateLastSampleValueX = lineseries.m_dEBPreviousUpdateLastPointX;

                                                if ((0 == dataIndex) &&
                                                    (0 == lineseries.m_ddErrorBarsX0.Count)) {
                                                        badErrorbarPageIndex = 1;
                                                }
                                                else if ((1 == dataIndex) &&
                                                         (0 == lineseries.m_ddErrorBarsX1.Count)) {
                                                        badErrorbarPageIndex = 2;
                                                }
                                        }
                                        else if (null != freeformline) {
                                                iPrevUpdateLastSampleValueX = 0;

                                                if ((0 == dataIndex) &&
                                                    (0 == freeformline.m_errorDrawDataMain.Count)) {
                                                        badErrorbarPageIndex = 1;
                                                }
                                                else if ((1 == dataIndex) &&
                                                         (0 == freeformline.m_errorDrawDataOther.Count)) {
                                                        badErrorbarPageIndex = 2;
                                                }
                                        }

                                        // Before the rebuild, the cached X and Y error bar data
                                        // move by mtyav at the previous error bar xMax minus mtyav
                                        // at this xMax, and each list is replaced by the single
                                        // shifted result. A copy of the list is passed, so
                                        // clearing the original does not empty the input. Example:
                                        // 620 for the old max and 632 for the new one give a shift
                                        // of -12.
                                        if (xAxis.mudct && iPrevUpdateLastSampleValueX != Double.MinValue)
                                        {
                                                if (null != lineseries) {
                                                        float fErrorBarShiftX = xAxis.mtyav(lineseries.m_dEBXAxisMaxPreviousRound) -
                                                                                xAxis.mtyav(xMax);
                                                        DrawData ddResult = m_rd.ShiftDataX(new List<DrawData>(lineseries.m_ddErrorBarsX0), fErrorBarShiftX);
                                                        lineseries.m_ddErrorBarsX0.Clear();
                                                        lineseries.m_ddErrorBarsX0.Add(ddResult);
                                                        ddResult = m_rd.ShiftDataX(new List<DrawData>(lineseries.m_ddErrorBarsY0), fErrorBarShiftX);
                                                        lineseries.m_ddErrorBarsY0.Clear();
                                                        lineseries.m_ddErrorBarsY0.Add(ddResult);
                                                }
                                                else if (null != freeformline) {
                                                        // The freeform series applies a zero shift, so its
                                                        // error data only ends up as one entry per list.
                                                        float fErrorBarShiftX = 0;
                                                        DrawData ddResult = m_rd.ShiftDataX(new List<DrawData>(freeformline.m_errorDrawDataMain), fErrorBarShiftX);
                                                        freeformline.m_errorDrawDataMain.Clear();
                                                        freeformline.m_errorDrawDataMain.Add(ddResult);
                                                        ddResult = m_rd.ShiftDataX(new List<DrawData>(freeformline.m_errorLineDataMain), fErrorBarShiftX);
                                                        freeformline.m_errorLineDataMain.Clear();
                                                        freeformline.m_errorLineDataMain.Add(ddResult);
                                                }
                                        }
                                        // BuildErrorBars adds the error bar geometry for this
                                        // page, using the y-axis slot and the empty-cache marker
                                        // worked out above.
                                        BuildErrorBars(series, xMin, xMax, dataIndex, position, seriesYAxisIndex,
                                                             badErrorbarPageIndex);
                                }
                                else
                                {
                                        // A page that is not regenerated keeps its error bars and
                                        // only moves them. The shift is the line's when the line
                                        // is visible, otherwise the points'. Both take mtyav at
                                        // the stored xMax minus mtyav at this xMax.
                                        float fErrorBarShiftX;

                                        if (series.m_bLineVisible) {
                                                iPrevUpdateLastSampleValueX = series.m_dLinePreviousUpdateLastPointX;
                                                fErrorBarShiftX = xAxis.mtyav(series.m_dLineXAxisMaxPreviousRound) -
                                                                  xAxis.mtyav(xMax);
                                        }
                                        else {
                                                iPrevUpdateLastSampleValueX = series.m_dPointsPreviousUpdateLastPointX;
                                                fErrorBarShiftX = xAxis.mtyav(
                                                        series.m_dPointsXAxisMaxPreviousRound) -
                                                                  xAxis.mtyav(xMax);
                                        }
                                        // As in the rebuild branch, no shift is applied unless
                                        // xAxis.mudct holds and a previous last point X is known.
                                        if (xAxis.mudct &&
                                            iPrevUpdateLastSampleValueX != Double.MinValue) {

                                                if (null != lineseries)
                                                {
                                                        DrawData ddResult = m_rd.ShiftDataX(new List<DrawData>(lineseries.m_ddErrorBarsX0), fErrorBarShiftX);
                                                        lineseries.m_ddErrorBarsX0.Clear();
                                                        lineseries.m_ddErrorBarsX0.Add(ddResult);
                                                        ddResult = m_rd.ShiftDataX(new List<DrawData>(lineseries.m_ddErrorBarsY0), fErrorBarShiftX);
                                                        lineseries.m_ddErrorBarsY0.Clear();
                                                        lineseries.m_ddErrorBarsY0.Add(ddResult);
                                                }
                                                else if (null != freeformline)
                                                {
                                                        DrawData ddResult = m_rd.ShiftDataX(new List<DrawData>(freeformline.m_errorDrawDataMain), fErrorBarShiftX);
                                                        freeformline.m_errorDrawDataMain.Clear();
                                                        freeformline.m_errorDrawDataMain.Add(ddResult);
                                                        ddResult = m_rd.ShiftDataX(new List<DrawData>(freeformline.m_errorLineDataMain), fErrorBarShiftX);
                                                        freeformline.m_errorLineDataMain.Clear();
                                                        freeformline.m_errorLineDataMain.Add(ddResult);
                                                }
                                        }
                                }

                                // The error bar xMax is recorded only for PointLineSeries. The
                                // next round's change test and error bar shift compare against it.
                                if (null != lineseries) {
                                        lineseries.m_dEBXAxisMaxPreviousRound = xMax;
                                }
                        }

                        // Read from the series each round and passed to GetLineCoordinates and
                        // GetPointCoordinates. The value read here is what gets written back after
                        // the line shift.
                        scrollModeShiftErrorPixles = series.m_fScrollModeShiftError;
                        if (series.m_bLineVisible)
                        {
                                // Any leftover new line data is released before this round can
                                // create another.
                                DrawData.DisposeAndNull(ref series.m_ddLineNewData);

                                bool modified3 = false;
                                // These are snapshots of the line's previous-update markers.
                                // GetLineCoordinates can move them, which the comparison after the
                                // call detects. The code restores them from these copies when a
                                // page ends up with no usable new segment.
                                iPrevUpdateLastSampleValueX = series.m_dLinePreviousUpdateLastPointX;
                                float prevUpdateLastSampleX = series.m_fLinePreviousUpdateCoordX;
                                int prevUpdateLastSampleIndex = series.m_iLinePreviousUpdateLastSampleIndex;
                                bool modified2 = false;
                                // The new-data option passed to MakeLineDrawData is true when the
                                // previous update index is above zero or equals -2. For 0 or -1 it
                                // is false.
                                bool provideLineDataNewDataOption =
                                        prevUpdateLastSampleIndex > 0 ||
                                        series.m_iLinePreviousUpdateLastSampleIndex == -2;
                                bool isDataDetectionEnabled = series.IsDataBreakingEnabled();
                                // User color and shape handling applies only to a
                                // FreeformPointLineSeries with a user handler. In that case
                                // GetLineCoordinates returns per-list index arrays through
                                // customDataIndexesFromUser.
                                bool useCustomColorsAndShaping =
                                        series.HasUserDefinedColorShapingHandler() && series is FreeformPointLineSeries;
                                List<Int32[]> customDataIndexesFromUser = null;
                                if (0 == dataIndex && bRedrawPrevData ||
                                    1 == dataIndex && modifiedPage1)
                                {
                                        // badLinepageIndex tells GetLineCoordinates which page
                                        // cache is empty: 1 for an empty active page 0 list, 2 for
                                        // an empty page 1 list, and 0 otherwise.
                                        int badLinepageIndex = 0;
                                        if (0 == dataIndex)
                                        {
                                                if (series.m_ddLineList0[iActivePageIndex].ListDrawData.Count == 0) {
                                                        badLinepageIndex = 1;
                                                }
                                        }
                                        else if (series.m_ddLineList1.Count == 0) {
                                                badLinepageIndex = 2;
                                        }
                                        // The coordinates come back as several point lists, one
                                        // per drawn run. The client width and view margins are
                                        // passed with the range so the builder can place samples
                                        // in pixels.
                                        List<PointFloat[]> pointLists = series.GetLineCoordinates(
                                                xMin,
                                                xMax,
                                                m_iClientSizeW,
                                                m_viewXY.m_iMarginLeft,
                                                m_viewXY.m_iMarginRight,
                                                dataIndex,
                                                position,
                                                badLinepageIndex,
                                                scrollModeShiftErrorPixles,
                                                useCustomColorsAndShaping,
                                                out customDataIndexesFromUser, true);

                                        // modified2 means new samples were taken in. A
                                        // FreeformPointLineSeries always counts as modified, so it
                                        // never takes the keep-previous path.
                                        modified2 = prevUpdateLastSampleIndex != series.m_iLinePreviousUpdateLastSampleIndex || series is FreeformPointLineSeries;

                                        if (modified2 || isDataDetectionEnabled && series.m_bAddedNaNPoints)
                                        {
                                                // In scrolling mode this shift realigns the stored
                                                // previous coordinate with where xAxis.mtyav now
                                                // places the previous last sample X. Example: a
                                                // stored 790 and an mtyav result of 778 give -12.
                                                // ShiftInWholePixels may then round it when pixel
                                                // rounding is on.
                                                if (xAxis.mudct && iPrevUpdateLastSampleValueX != Double.MinValue
                                                    && xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling) {
                                                        shiftSeries = xAxis.mtyav(iPrevUpdateLastSampleValueX) - prevUpdateLastSampleX;

                                                        if (series.m_bScrollModeShiftPixelRounding)
                                                        {
                                                                shiftSeries = ShiftInWholePixels(series, shiftSeries);
                                                        }
                                                }
                                        }

                                        // Read before the loop, because the last list overwrites
                                        // m_fPreviousLastPointCoordX. The first point of the first
                                        // list is compared against this older value.
                                        float fprevPtCoordsX = series.m_fPreviousLastPointCoordX;
                                        if (null != pointLists && 0 < pointLists.Count)
                                        {
                                                // With overlapping breaks on this page, two-point
                                                // lists are still drawn even when modified2 is
                                                // false.
                                                bool hasOverlappingBreaksOnPage = xAxis.mudds(dataIndex);
                                                bool usedSomelinePointList = false;
                                                for (int i = 0; i < pointLists.Count; ++i) 
                                                {
                                                        PointFloat[] lp = pointLists[i];
                                                        // A list is skipped when nothing new was taken in,
                                                        // except for two-point lists on a page with
                                                        // overlapping breaks. When xAxis.mudct holds, the
                                                        // previous-update markers are restored so the next
                                                        // round starts from the same sample.
                                                        if (!modified2 && (!hasOverlappingBreaksOnPage || 2 != lp.Length)) {

                                                                if (xAxis.mudct) {
                                                                        series.m_fLinePreviousUpdateCoordX = prevUpdateLastSampleX;
                                                                        series.m_iLinePreviousUpdateLastSampleIndex = prevUpdateLastSampleIndex;
                                                                        series.m_dLinePreviousUpdateLastPointX = iPrevUpdateLastSampleValueX;
                                                                }
                                                                continue;
                                                        }
                                                        // The new-data field is released before it is
                                                        // refilled whenever the page already holds cached
                                                        // line data.
                                                        if (0 == dataIndex) {
                                                                if (null != series.m_ddLineList0 && 0 < series.m_ddLineList0.Count && 0 < series.m_ddLineList0[iActivePageIndex].ListDrawData.Count) {
                                                                        DrawData.DisposeAndNull(ref series.m_ddLineNewData);
                                                                }
                                                        }
                                                        else {
                                                                if (null != series.m_ddLineList1 && 0 < series.m_ddLineList1.Count) {
                                                                        DrawData.DisposeAndNull(ref series.m_ddLineNewData);
                                                                }
                                                        }

                                                        // Lists with fewer than two points produce no line.
                                                        // usedSomelinePointList records that at least one
                                                        // list was drawn.
                                                        if (null != lp && 1 < lp.Length) {
                                                                usedSomelinePointList = true;
                                                                if (0 == i) {
                                                                        // Only the first list of a page that already has
                                                                        // cached data can join the cached line, so only it
                                                                        // gets the alignment below.
                                                                        bool isScrollingDataShifted = (0 == dataIndex &&
                                                                                                       null != series.m_ddLineList0 &&
                                                                                                       0 < series.m_ddLineList0.Count &&
                                                                                                       0 < series.m_ddLineList0[iActivePageIndex].ListDrawData.Count) ||
                                                                                                      (1 == dataIndex &&
                                                                                                       null != series.m_ddLineList1 &&
                                                                                                       0 < series.m_ddLineList1.Count);

                                                                        if (isScrollingDataShifted) {
                                                                                float fDrawOpShift = 0;

                                                                                // This is the same shift later applied to the cached
                                                                                // line: mtyav at the previous line xMax minus mtyav
                                                                                // at xMax. With pixel rounding, the carried error is
                                                                                // added and the sum rounded half away from zero.
                                                                                // Example: 2.3 plus 0.4 gives 2.7, and the cast of
                                                                                // 3.2 gives 3. Example: -11.8 plus 0.4 gives -11.4,
                                                                                // and the cast of -11.9 gives -11.
                                                                                if (xAxis.mudct &&
                                                                                    xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling &&
                                                                                    iPrevUpdateLastSampleValueX != Double.MinValue) {

                                                                                        fDrawOpShift = xAxis.mtyav(series.m_dLineXAxisMaxPreviousRound) -
                                                                                                       xAxis.mtyav(xMax);
                                                                                        if (series.m_bScrollModeShiftPixelRounding) {
                                                                                                float fShiftWithError = fDrawOpShift + scrollModeShiftErrorPixles;
                                                                                                if (0 <= fShiftWithError) {
                                                                                                        fDrawOpShift = (int)(fShiftWithError + 0.5f);
                                                                                                }
                                                                                                else {
                                                                                                        fDrawOpShift = (int)(fShiftWithError - 0.5f);
                                                                                                }
                                                                                        }
                                                                                }

                                                                                // A new first point lying within one unit of the
                                                                                // shifted cached end is snapped onto that end. NaN
                                                                                // additions and forced refreshes skip the snap.
                                                                                // Example: previous end 500 and shift -12 move a
                                                                                // first X of 488.4 to 488.
                                                                                if (false == series.m_bAddedNaNPoints && !forceRefresh && Math.Abs(lp[0].X - (fprevPtCoordsX + fDrawOpShift)) < 1) {
                                                                                        lp[0].X = fprevPtCoordsX + fDrawOpShift;
                                                                                }
                                                                        }
                                                                }
                                                                if (i == pointLists.Count - 1) {
                                                                        // The last point of the last list is stored, so the
                                                                        // next round can align its first point against it.
                                                                        series.m_fPreviousLastPointCoordX = lp[lp.Length - 1].X;
                                                                }

                                                                bool gradientColoringEnabled = true;
                                                                bool miteringEnabled = true;
                                                                Int32[] customDataIndexArray = null;
                                                                // The user's index array for list i is used only
                                                                // when the returned list has that many entries.
                                                                // Otherwise null goes to the handler.
                                                                if (customDataIndexesFromUser != null &&
                                                                    customDataIndexesFromUser.Count >= i + 1) {
                                                                        customDataIndexArray = customDataIndexesFromUser[i];
                                                                }
                                                                // The handler can rewrite lp and the index array
                                                                // through ref. A non-null color array means
                                                                // per-point colors for this list, and it is also
                                                                // kept on the series.
                                                                Int32[] customColorsArray = series.NotifyCustomColoringAndShaping(ref lp,
                                                                        dataIndex,
                                                                        gradientColoringEnabled,
                                                                        miteringEnabled, ref customDataIndexArray);

                                                                // Per-point colors on a line wider than 1 switch to
                                                                // separated segments. Both coordinates and colors go
                                                                // through the Tools2D separation helpers, and
                                                                // MakeLineDrawData receives the inverted flag.
                                                                bool canSegmentate = true;
                                                                if (null != customColorsArray)
                                                                {
                                                                        if (series.m_lineStyle.m_dWidth > 1) {
                                                                                canSegmentate = false;
                                                                        }
                                                                        series.m_aCustomColorsFromUser = customColorsArray;
                                                                        series.m_aDataIndexesForColorsFromUser = customDataIndexArray;
                                                                }

                                                                float lwidth = (float)series.m_lineStyle.m_dWidth;
                                                                Int32 lcol = series.m_lineStyle.m_color.ToArgb();
                                                                // A highlighted line blends its color 50 toward a
                                                                // gradient color and grows by 2, so width 1 draws as
                                                                // 3. Blink also counts an active effect.
                                                                // m_bLastTranslation records whether a highlight was
                                                                // applied.
                                                                if (series.IsHighlighted()) {
                                                                        if (Highlight.Blink == series.m_mouseHighlight) {
                                                                                m_iActiveEffectCount++;
                                                                                lcol = series.m_lineStyle.m_color.CalculateGradient(m_colorBlinkGradient, 50).ToArgb();
                                                                                lwidth = (float)(series.m_lineStyle.m_dWidth + 2);
                                                                                series.m_bLastTranslation = true;
                                                                        }
                                                                        else if (Highlight.Simple == series.m_mouseHighlight) {
                                                                                lcol = series.m_lineStyle.m_color.CalculateGradient(ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), 50).ToArgb();
                                                                                lwidth = (float)(series.m_lineStyle.m_dWidth + 2);
                                                                                series.m_bLastTranslation = true;
                                                                        }
                                                                        else {
                                                                                series.m_bLastTranslation = false;
                                                                        }
                                                                }
                                                                else {
                                                                        series.m_bLastTranslation = false;
                                                                }

                                                                // The type of the first cached draw data on the page
                                                                // is passed to MakeLineDrawData. It is Undefined
                                                                // when the page holds none.
                                                                LineDrawDataType ddType = LineDrawDataType.Undefined;

                                                                if (0 == dataIndex) {
                                                                        ddType = 0 < series.m_ddLineList0[iActivePageIndex].ListDrawData.Count ?
                                                                                 m_rd.GetDDType(series.m_ddLineList0[iActivePageIndex].ListDrawData[0]) : LineDrawDataType.Undefined;
                                                                }
                                                                else if (null != series.m_ddLineList1 && 0 < series.m_ddLineList1.Count) {
                                                                        ddType = m_rd.GetDDType(series.m_ddLineList1[0]);
                                                                }

                                                                // When the returned type differs from a defined
                                                                // cached type, m_bForceDDCreationForAllData is set.
                                                                // The next call then frees all draw data before
                                                                // building.
                                                                if (ddType != m_rd.MakeLineDrawData(ddType,
                                                                                                    ref series.m_ddLineNewData,
                                                                                                    canSegmentate ? lp.ToRenderingType() : Tools2D.SeparatePolylineSegmentCoordinates(lp.ToRenderingType()),
                                                                                                    isDataDetectionEnabled,
                                                                                                    lwidth,
                                                                                                    (ElvaRo.RenderingDefinitions.LinePattern)series.m_lineStyle.m_enumPattern,
                                                                                                    series.m_lineStyle.m_iPatternScale,
                                                                                                    (ElvaRo.RenderingDefinitions.LineAntialias)series.m_lineStyle.m_enumAntiAliasing,
                                                                                                    lcol,
                                                                                                    series.m_lineStyle.m_enumJointMitering,
                                                                                                    !canSegmentate,
                                                                                                    provideLineDataNewDataOption,
                                                                                                    canSegmentate ? customColorsArray : Tools2D.SeparatePolylineSegmentColors(customColorsArray))) {
                                                                        if (ddType != LineDrawDataType.Undefined) {
                                                                                series.m_bForceDDCreationForAllData = true;
                                                                        }
                                                                }
                                                                 
                                                                // The new data goes into the page's list and the
                                                                // field is then nulled. After that it is held only
                                                                // by the list, and the release at the start of the
                                                                // line step does not reach it.
                                                                if (0 == dataIndex) {
                                                                        series.m_ddLineList0[iActivePageIndex].AddDrawData(series.m_ddLineNewData);
                                                                }
                                                                else {
                                                                        series.m_ddLineList1.Add(series.m_ddLineNewData);
                                                                }
                                                                series.m_ddLineNewData = null;
                                                        }
                                                }
                                                // If no list had two or more points and no NaN
                                                // points were added, the markers are put back and
                                                // modified2 is cleared. No combine runs, and the
                                                // next round works from the same sample.
                                                if (!usedSomelinePointList && !series.m_bAddedNaNPoints) {
                                                        //store coords for previous data point
                                                        series.m_iLinePreviousUpdateLastSampleIndex = prevUpdateLastSampleIndex;
                                                        series.m_dLinePreviousUpdateLastPointX = iPrevUpdateLastSampleValueX;
                                                        series.m_fLinePreviousUpdateCoordX = prevUpdateLastSampleX;
                                                        modified2 = false;
                                                }
                                        }
                                        else if (!series.m_bAddedNaNPoints) {
                                                //store coords for previous data point
                                                series.m_iLinePreviousUpdateLastSampleIndex = prevUpdateLastSampleIndex;
                                                // With no coordinate lists at all, the same restore
                                                // applies unless NaN points were added.
                                                series.m_dLinePreviousUpdateLastPointX = iPrevUpdateLastSampleValueX;
                                                series.m_fLinePreviousUpdateCoordX = prevUpdateLastSampleX;
                                                modified2 = false;
                                        }
                                }
                                else {
                                        // The page is not regenerated here, but when xAxis.mudct
                                        // holds the cached line still has to move. In scrolling
                                        // mode the shift runs from the previous round's
                                        // VisibleXMin to this xMin. modified3 then selects a plain
                                        // shift of the cached data instead of a combine.
                                        if (xAxis.mudct) {
                                                if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling) {
                                                        shiftSeries = xAxis.mtyav(previousVisibleXMin) -
                                                                      xAxis.mtyav(xMin);
                                                        if (series.m_bScrollModeShiftPixelRounding) {
                                                                shiftSeries = ShiftInWholePixels(series, shiftSeries);
                                                        }
                                                }

                                                createdErrBarDD = true;
                                                modified3 = true;
                                        }
                                }

                                // This shift replaces any computed above: the line's previous xMax
                                // against this xMax. It writes back the error value read at the
                                // start of the line step and moves the stored previous coordinate.
                                // Example: 800 for the old max and 812 for xMax give -12, so a
                                // stored 795 becomes 783. The last point X follows only when the
                                // page holds a single draw data.
                                if (createdErrBarDD && xAxis.mudct &&
                                    xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling &&
                                    iPrevUpdateLastSampleValueX != Double.MinValue) {
                                        shiftSeries = xAxis.mtyav(series.m_dLineXAxisMaxPreviousRound) -
                                                      xAxis.mtyav(xMax);
                                        series.m_fScrollModeShiftError = scrollModeShiftErrorPixles;
                                        if (series.m_bScrollModeShiftPixelRounding) {
                                                shiftSeries = ShiftInWholePixels(series, shiftSeries);
                                        }
                                        series.m_fLinePreviousUpdateCoordX += shiftSeries;
                                        if (series.m_ddLineList0[iActivePageIndex].ListDrawData.Count == 1) {
                                                series.m_fPreviousLastPointCoordX += shiftSeries;
                                        }
                                }
                                // Cached page data is reworked when new samples were drawn, a
                                // shift was requested, or NaN points were added with data breaking
                                // enabled.
                                if ((modified2 || createdErrBarDD) || isDataDetectionEnabled && series.m_bAddedNaNPoints)
                                {
                                        if (0 == dataIndex) {
                                                DrawData ddTemp = null;
                                                // On scrolling page 0, a page without new samples
                                                // (modified3) only has its cached data moved.
                                                // Otherwise the cached pieces are combined with the
                                                // shift. Mitered lines wider than 1 pass the inverse
                                                // of data breaking as the third argument, and all
                                                // other lines pass true. Cursor data moves by the
                                                // same amount either way.
                                                if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling) {
                                                        if (modified3) {
                                                                ddTemp = m_rd.ShiftDataX(
                                                                        series.m_ddLineList0[iActivePageIndex].ListDrawData,
                                                                        shiftSeries);
                                                                series.ShiftCursorData(iActivePageIndex, shiftSeries);
                                                        }
                                                        else {
                                                                if (series.m_lineStyle.m_enumJointMitering ==
                                                                    LineJointMitering.Mitered &&
                                                                    series.m_lineStyle.m_dWidth > 1) {

                                                                        ddTemp = m_rd.CombineDrawData(
                                                                                series.m_ddLineList0[iActivePageIndex].ListDrawData,
                                                                                shiftSeries,
                                                                                !series.m_dataBreaking.m_bEnabled);
                                                                }
                                                                else {
                                                                        ddTemp = m_rd.CombineDrawData(
                                                                                series.m_ddLineList0[iActivePageIndex].ListDrawData,
                                                                                shiftSeries,
                                                                                true);
                                                                }
                                                                series.ShiftCursorData(iActivePageIndex, shiftSeries);
                                                        }

                                                        // The shifted or combined result is added to the
                                                        // active page list.
                                                        if (null != ddTemp) {
                                                                series.m_ddLineList0[iActivePageIndex].AddDrawData(ddTemp);
                                                                ddTemp = null;
                                                        }
                                                }

                                                else {
                                                        // Outside scrolling mode, the vertex buffer is used
                                                        // only for a solid pattern in sweeping mode with
                                                        // more than one sweep page.
                                                        bool usevbfoverdrawdata =
                                                                (series.m_lineStyle.m_enumPattern == LinePattern.Solid &&
                                                                 (xAxis.m_enumScrollMode == XAxisScrollMode.Sweeping &&
                                                                  sweepPageCount > 1));

                                                        DrawData ddV = null;
                                                        // Several cached pieces are combined into one
                                                        // without a shift. The list is cleared and refilled
                                                        // with that single piece, which is the one the
                                                        // vertex buffer receives.
                                                        if (series.m_ddLineList0[iActivePageIndex].ListDrawData.Count > 1) {
                                                                ddTemp = m_rd.CombineDrawData(
                                                                        series.m_ddLineList0[iActivePageIndex].ListDrawData,
                                                                        false,
                                                                        true);

                                                                series.m_ddLineList0[iActivePageIndex].ListDrawData.Clear();
                                                                if (null != ddTemp) {
                                                                        series.m_ddLineList0[iActivePageIndex].AddDrawData(
                                                                                ddTemp);
                                                                }
                                                        }
                                                        if (series.m_ddLineList0[iActivePageIndex].ListDrawData.Count > 0) {
                                                                ddV = series.m_ddLineList0[iActivePageIndex].ListDrawData[0];
                                                        }

                                                        // A piece too big for a vertex buffer drops the
                                                        // buffer path, and any existing m_vbPage0 is
                                                        // released and nulled.
                                                        if (usevbfoverdrawdata &&
                                                            m_rd.IsDrawDataTooBigForVertexBuffer(ddV)) {
                                                                usevbfoverdrawdata = false;
                                                                if (series.m_vbPage0 != null) {
                                                                        m_rd.DisposeVertexBuffer(ref series.m_vbPage0);
                                                                        series.m_vbPage0 = null;
                                                                }
                                                        }

                                                        // The vertex buffer is refilled from the single page
                                                        // piece, and the stride size is written back to the
                                                        // series.
                                                        if (usevbfoverdrawdata &&
                                                            series.m_ddLineList0[iActivePageIndex].ListDrawData.Count > 0) {
                                                                series.m_vbPage0 = m_rd.StoreVertexBufferDataFromVertices(
                                                                        series.m_vbPage0,
                                                                        ddV, true, out series.m_iVertexStrideSize);
                                                        }
                                                }
                                        }
                                        else {
                                                // Page 1 is combined with the shift in scrolling
                                                // mode and without it otherwise. The result is
                                                // appended to m_ddLineList1.
                                                DrawData ddTemp = null;
                                                if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling) {
                                                        ddTemp = m_rd.CombineDrawData(series.m_ddLineList1, shiftSeries, true);
                                                }
                                                else {
                                                        ddTemp = m_rd.CombineDrawData(series.m_ddLineList1, false, true);
                                                }

                                                if (null != ddTemp) {
                                                        series.m_ddLineList1.Add(ddTemp);
                                                }
                                        }
                                }
                                // The new-data field is cleared in every case. The recorded xMax
                                // feeds the next round's change test and every line shift computed
                                // from the previous maximum.
                                series.m_ddLineNewData = null;
                                series.m_dLineXAxisMaxPreviousRound = xMax;
                        }

                        // Points follow the same pattern as the line, with their own
                        // previous-update markers and xMax. They compute their own shift only when
                        // the line is hidden; otherwise the shiftSeries left by the line step is
                        // used for combining.
                        if (series.m_bPointsVisible) {
                                bool shiftData = false;
                                bool optimize = false;
                                int prevUpdateLastSampleIndex = series.m_iPointsPreviousUpdateLastSampleIndex;
                                iPrevUpdateLastSampleValueX = series.m_dPointsPreviousUpdateLastPointX;
                                float prevUpdateLastSampleX = series.m_fPointsPreviousUpdateCoordX;
                                bool modified2 = false;
                                bool useShift = false;
                                if (0 == dataIndex && bRedrawPrevData || 1 == dataIndex && modifiedPage1) {
                                        // test marks an empty cache: 1 for page 0, 3 for page 1,
                                        // and 0 otherwise. GetPointCoordinates receives it
                                        // together with the carried shift error and returns
                                        // per-point colors through colors.
                                        int test = 0;
                                        if (0 == dataIndex) {
                                                if (0 == series.m_ddPointsList0[iActivePageIndex].ListDrawData.Count)
                                                        test = 1;
                                        }
                                        else {
                                                if (0 == series.m_ddPointsList1.Count)
                                                        test = 3;
                                        }
                                        Int32[] colors;
                                        PointFloat[] points = series.GetPointCoordinates(
                                                xMin,
                                                xMax,
                                                m_iClientSizeW,
                                                m_viewXY.m_iMarginLeft,
                                                m_viewXY.m_iMarginRight,
                                                dataIndex,
                                                position,
                                                test,
                                                scrollModeShiftErrorPixles, out colors);
                                        // The active page index is read again after
                                        // GetPointCoordinates, and the page 0 writes below use
                                        // this value.
                                        iActivePageIndex = series.GetActivePageIndex();
                                        // Same rule as for the line: a moved last-sample index or
                                        // a freeform series means the points are new.
                                        modified2 = !(series.m_iPointsPreviousUpdateLastSampleIndex == prevUpdateLastSampleIndex);
                                        if (series is FreeformPointLineSeries)
                                                modified2 = true;

                                        // The pixel-texture path is taken only without scrolling
                                        // and with LotsOfPixels optimization.
                                        if (XAxisScrollMode.None == xAxis.m_enumScrollMode) {
                                                optimize = (series.m_pointsOptimization == PointsRenderOptimization.LotsOfPixels);
                                        }
                                        if (modified2) {
                                                // The realigning shift is computed here only when
                                                // the line is hidden, so a visible line's shift is
                                                // not overwritten.
                                                if (xAxis.mudct && iPrevUpdateLastSampleValueX != Double.MinValue &&
                                                    !series.m_bLineVisible &&
                                                    xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling) {

                                                        shiftSeries = xAxis.mtyav(iPrevUpdateLastSampleValueX) -
                                                                      prevUpdateLastSampleX;
                                                        if (series.m_bScrollModeShiftPixelRounding) {
                                                                shiftSeries = ShiftInWholePixels(series, shiftSeries);
                                                        }
                                                }
                                                ElvaRo.WPF.BindableCharting.PointColoringTarget p = ElvaRo.WPF.BindableCharting.PointColoringTarget.Off;
                                                if (series is IPerPointColoredSeries) {
                                                        p = (ElvaRo.WPF.BindableCharting.PointColoringTarget)(series as IPerPointColoredSeries).PointColoringTaget;
                                                }

                                                if (null != points) {
                                                        // A bitmap point shape needs a texture. It is
                                                        // created from the style's bitmap and alpha level
                                                        // when no index is stored yet or the stored one was
                                                        // disposed.
                                                        if (Shape.Bitmap == series.m_pointStyle.m_enumShape) {
                                                                if (series.m_pointStyle.m_iBitmapResourceIndex < 0 ||
                                                                    m_rd.IsTextureDisposed(series.m_pointStyle.m_iBitmapResourceIndex)) {
                                                                        series.m_pointStyle.m_iBitmapResourceIndex = m_rd.CreateTexture
                                                                                (series.m_pointStyle.m_renderingBitmap,
                                                                                series.m_pointStyle.m_iBitmapAlphaLevel);

                                                                }
                                                        }
                                                        DrawData.DisposeAndNull(ref series.m_ddPoints);
                                                        // omitInvisible is true for Pixels optimization, and
                                                        // for LotsOfPixels when the scroll mode is not None,
                                                        // which is the case where the texture path is not
                                                        // taken.
                                                        bool omitInvisible = (series.m_pointsOptimization == PointsRenderOptimization.Pixels) ||
                                                                             ((series.m_pointsOptimization == PointsRenderOptimization.LotsOfPixels) &&
                                                                              (xAxis.m_enumScrollMode != XAxisScrollMode.None));

                                                        // Highlighted points blend all three style colors 50
                                                        // toward the blink gradient or the simple highlight
                                                        // color. Blink also counts an active effect.
                                                        if (series.IsHighlighted()) {
                                                                //apply gardient
                                                                ColorRD point1Color = series.m_pointStyle.m_color1RD;
                                                                ColorRD point2Color = series.m_pointStyle.m_color2RD;
                                                                ColorRD point3Color = series.m_pointStyle.m_color3RD;
                                                                series.m_bLastTranslation = true;
                                                                ColorRD gradColor;
                                                                if (series.m_mouseHighlight == Highlight.Blink) {
                                                                        m_iActiveEffectCount++;
                                                                        gradColor = m_colorBlinkGradient;
                                                                }
                                                                else {
                                                                        gradColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient);
                                                                }
                                                                point1Color = series.m_pointStyle.m_color1RD.CalculateGradient(gradColor, 50);
                                                                point2Color = series.m_pointStyle.m_color2RD.CalculateGradient(gradColor, 50);
                                                                point3Color = series.m_pointStyle.m_color3RD.CalculateGradient(gradColor, 50);

                                                                // With per-point coloring on, each point color is
                                                                // blended toward the same gradient color. Above
                                                                // 100000 colors the loop runs in parallel, and each
                                                                // index is written by exactly one iteration.
                                                                if (p != ElvaRo.WPF.BindableCharting.PointColoringTarget.Off) {
                                                                        Int32 c1 = gradColor.ToArgb();
                                                                        if (colors.Length > 100000)
                                                                        {
                                                                            System.Threading.Tasks.Parallel.For(0, colors.Length, SM.DefaultParallelOptions, i => {
                                                                                colors[i] = InternalExtensions.CalculateGradientColor(colors[i], c1, 50);
                                                                            });
                                                                        }
                                                                        else
                                                                        {
                                                                            for (int i = 0; i < colors.Length; ++i)
                                                                            {
                                                                                colors[i] = InternalExtensions.CalculateGradientColor(colors[i], c1, 50);
                                                                            }
                                                                        }
                                                                }

                                                                // The shape data comes from the point style, with
                                                                // its three colors replaced by the blended ones.
                                                                PointShapeData ps = series.m_pointStyle.ToPointShapeData();
                                                                ps.color1 = point1Color.ToArgb();
                                                                ps.color2 = point2Color.ToArgb();
                                                                ps.color3 = point3Color.ToArgb();
                                                                m_rd.MakeShapeListDrawData(
                                                                        ref series.m_ddPoints,
                                                                        points.ToRenderingType(),
                                                                        ps,
                                                                        !series.m_bUserInteraction,
                                                                        omitInvisible,
                                                                        colors, p);
                                                        }
                                                        else {
                                                                series.m_bLastTranslation = false;
                                                                // On the texture path, points become an on/off pixel
                                                                // array clipped to xAxis.mudcp for page 0 or
                                                                // xAxis.mudcq for page 1, intersected with the graph
                                                                // area and widened by 1 each way. The texture is
                                                                // rebuilt in the first point color. Example: a 300
                                                                // by 200 intersection gives a pitch of 301.
                                                                if (optimize) {
                                                                        RectangleRD rcClip;
                                                                        if (0 == dataIndex) {
                                                                                rcClip = RectangleRD.Intersect(
                                                                                        xAxis.mudcp,
                                                                                        m_viewXY.m_drawRoundGraphRectInside);
                                                                        }
                                                                        else {
                                                                                rcClip = RectangleRD.Intersect(
                                                                                        xAxis.mudcq,
                                                                                        m_viewXY.m_drawRoundGraphRectInside);
                                                                        }
                                                                        rcClip.Width += 1;
                                                                        rcClip.Height += 1;
                                                                        series.m_aTexturePointPixels = m_rd.CoordsToOnOffPixels(
                                                                                points.ToRenderingType(), dataIndex, rcClip);
                                                                        InternalExtensions.DisposeTexture(this, ref series.m_texturePointsPixels);
                                                                        series.m_texturePointsPixels = m_rd.CreateTexture(
                                                                                series.m_aTexturePointPixels,
                                                                                series.m_pointStyle.m_color1RD,
                                                                                rcClip);
                                                                        series.m_iPitchInTexturePointPixelSurface = (int)rcClip.Width;
                                                                }
                                                                else {
                                                                        m_rd.MakeShapeListDrawData(
                                                                                ref series.m_ddPoints,
                                                                                points.ToRenderingType(),
                                                                                series.m_pointStyle.ToPointShapeData(),
                                                                                !series.m_bUserInteraction,
                                                                                omitInvisible,
                                                                                colors, p);
                                                                }
                                                        }
                                                }
                                        }
                                        else if (xAxis.mudct) {
                                                // When nothing new was taken in, only the stored
                                                // coordinate is put back.
                                                series.m_fPointsPreviousUpdateCoordX = prevUpdateLastSampleX;
                                        }
                                }
                                else if (xAxis.mudct) {
                                        // The page is not regenerated. With a hidden line in
                                        // scrolling mode, the points move from the previous
                                        // VisibleXMin, which is still on the series until the end
                                        // of the method, to this xMin. The stored coordinate takes
                                        // the shift before pixel rounding.
                                        if (!series.m_bLineVisible && xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling) {
                                                shiftSeries = xAxis.mtyav(series.m_stat.VisibleXMin) -
                                                              xAxis.mtyav(xMin);
                                                series.m_fPointsPreviousUpdateCoordX += shiftSeries;
                                                if (series.m_bScrollModeShiftPixelRounding) {
                                                        shiftSeries = ShiftInWholePixels(series, shiftSeries);
                                                }
                                                useShift = true;
                                        }
                                        // shiftData selects a plain shift of the cached points
                                        // instead of a combine, and createdErrBarDD lets the
                                        // rework step run.
                                        shiftData = true;
                                        createdErrBarDD = true;
                                }

                                // As for the line, the shift is then taken from the previous
                                // points xMax against this xMax. The carried error is written back
                                // only when the shift above was applied, and this value goes
                                // through ShiftInWholePixels regardless of the rounding flag.
                                if (createdErrBarDD && xAxis.mudct &&
                                    !series.m_bLineVisible &&
                                    xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling) {
                                        shiftSeries = xAxis.mtyav(series.m_dPointsXAxisMaxPreviousRound) -
                                                      xAxis.mtyav(xMax);
                                        if (useShift) {
                                                series.m_fScrollModeShiftError = scrollModeShiftErrorPixles;
                                        }
                                        shiftSeries = ShiftInWholePixels(series, shiftSeries);
                                }
                                // Cached point data is reworked only while m_texturePointsPixels
                                // is negative. Any new m_ddPoints is appended to the page list
                                // first.
                                if ((modified2 || createdErrBarDD) && 0 > series.m_texturePointsPixels) {
                                        if (0 == dataIndex) {
                                                DrawData ddTemp = null;
                                                if (null != series.m_ddPoints) {
                                                        series.m_ddPointsList0[iActivePageIndex].AddDrawData(series.m_ddPoints);
                                                }
                                                // On scrolling page 0, a page with no new samples
                                                // only moves its cached points. Otherwise the points
                                                // are combined with shiftSeries.
                                                if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling) {
                                                        if (shiftData) {
                                                                ddTemp = m_rd.ShiftDataX(
                                                                        series.m_ddPointsList0[iActivePageIndex].ListDrawData,
                                                                        shiftSeries);
                                                        }
                                                        else {
                                                                ddTemp = m_rd.CombineDrawData(
                                                                        series.m_ddPointsList0[iActivePageIndex].ListDrawData,
                                                                        shiftSeries, true);
                                                        }
                                                }
                                                else {
                                                        // Outside scrolling mode, page 0 pieces are combined
                                                        // without any shift.
                                                        ddTemp = m_rd.CombineDrawData(
                                                                series.m_ddPointsList0[iActivePageIndex].ListDrawData,
                                                                false, true);
                                                }
                                                if (null != ddTemp) {
                                                        series.m_ddPointsList0[iActivePageIndex].AddDrawData(ddTemp);
                                                }
                                        }
                                        else { //Page 1
                                                // Page 1 appends the new points and combines with
                                                // the shift only in scrolling mode, as the line
                                                // does.
                                                if (null != series.m_ddPoints) {
                                                        series.m_ddPointsList1.Add(series.m_ddPoints);
                                                }
                                                DrawData ddTemp;
                                                if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling) {
                                                               ddTemp = m_rd.CombineDrawData(series.m_ddPointsList1, shiftSeries, true);
                                                        }
                                                else {
                                                        ddTemp = m_rd.CombineDrawData(series.m_ddPointsList1, false, true);
                                                }

                                                if (null != ddTemp) {
                                                        series.m_ddPointsList1.Add(ddTemp);
                                                }
                                        }
                                        // The field is nulled because its content now sits in a
                                        // page list.
                                        series.m_ddPoints = null;
                                }
                                // Recorded for the next round's change test and for the points
                                // shift computed from the previous maximum.
                                series.m_dPointsXAxisMaxPreviousRound = xMax;
                        }

                        // Written last, so every step above could still read the previous round's
                        // value.
                        series.m_stat.VisibleXMin = xMin;
                }

		/// <summary>
		/// Builds stock series draw data for one page and one x-axis. The caller passes the axis,
		/// and a series assigned to a different axis is skipped.
		/// </summary>
		private void BuildStockSeriesDrawData( StockSeries series, int dataIndex, AxisX axisX, double xMin, double xMax, double position, int pageCount )
		{
			// As for line series, sub nodes get this view as owner when series.muant says they are
			// not yet owned by it.
			if ( !series.muant( m_viewXY ) )
			{
				series.SetSubNodeOwners( m_viewXY );
			}

			// An unresolved x-axis is looked up by its assigned index when that index lies within
			// the view's axis list. Otherwise it stays null. Example: index 2 with three axes
			// picks the third, and index 3 leaves it null.
			if ( series.m_axisX == null && series.m_iAssignXAxisIndex >= 0 )
			{
				if ( series.m_iAssignXAxisIndex < (( m_viewXY.m_listXAxes != null ) ? ( m_viewXY.m_listXAxes.Count ) : ( 0 )) )
				{
					series.m_axisX = m_viewXY.m_listXAxes[ series.m_iAssignXAxisIndex ];
				}
			}

			// Invisible series, series on another axis, and series with zero actual data count
			// produce nothing.
			if ( !series.m_bVisible || series.m_axisX != axisX )
			{
				return;
			}
			if ( series.m_iActualDataCount == 0 )
			{
				return;
			}

			// Failing axis checks raise a ChartException, as for line series, with message text
			// taken from tastd.anfys.
			if ( !m_viewXY.CheckAndUpdateSeriesXAxis( series ) )
			{
				throw new ChartException( this, MessageType.InvalidAxisIndexForSeries, tastd.anfys(76963), false );
			}
			if ( !m_viewXY.CheckAndUpdateSeriesYAxis( series ) )
			{
				throw new ChartException( this, MessageType.InvalidAxisIndexForSeries, tastd.anfys(77037), false );
			}

			// The Layered override runs before the negative check. In Layered layout the series
			// therefore continues even when its y-axis is not in the list.
			int axisYIndex = -1;
			if ( m_viewXY.m_listYAxes != null )
			{
				axisYIndex = m_viewXY.m_listYAxes.IndexOf( series.m_axisY );
			}
			YAxesLayout yAxesLayout = YAxesLayout.Layered;
			if ( m_viewXY.m_axisLayout != null )
			{
				yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
			}
			if ( yAxesLayout == YAxesLayout.Layered )
			{
				axisYIndex = 0;
			}

			if ( axisYIndex < 0 )
			{
				return;
			}

			// The cancel hook works as for line series but runs only after the axis checks.
			// Visibility and the y-axis are checked again after it.
			series.m_bCancelRendering = false;
			series.muaob(ref series.m_bCancelRendering);
			if ( !series.m_bVisible || series.m_axisY == null || series.m_bCancelRendering )
			{
				return;
			}

			// UpdateStockGeometry receives the same range, page and position and builds the stock
			// geometry.
			UpdateStockGeometry( series, xMin, xMax, dataIndex, position );
		}
		#endregion
	}
}

/*
 * Builds the renderer draw data for one point-line series on one sweep page, inside the chart
 * control's partial class. The method first runs guards: a cancellable before-render event, a
 * renderer, assigned axis indexes and resolved axes. It then turns the series' per-page "points
 * changed" flags and the axis-max comparison into rebuild flags. Three sections follow in a fixed
 * order: error bars, then the line, then the points. The later sections reuse shiftSeries,
 * createdErrBarDD and iPrevUpdateLastSampleValueX as the earlier ones left them. Series fields
 * named "PreviousRound" or "PreviousUpdate", plus m_stat.VisibleXMin, carry state from one call to
 * the next and drive every scroll shift.
 */
using System;
using System.Collections.Generic;
using Microsoft.CSharp;
using System.CodeDom.Compiler;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Threading.Tasks;
using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.Common;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting.Views;

namespace ElvaRo.WPF.BindableCharting
{
        #region LightningChart
	public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
                /// <summary>
                /// Fills or shifts the series' draw-data lists for the given page. A sweepPageIndex
                /// of 0 targets the entry of m_ddLineList0/m_ddPointsList0 chosen by the series'
                /// active page index; any other value targets m_ddLineList1/m_ddPointsList1. The
                /// x-axis range and firstValueToDraw are handed on to the coordinate-conversion and
                /// error-bar helpers. pageCount only decides whether a vertex buffer is used in
                /// sweeping mode. hasOverlappingScaleBreak forces a rebuild of page 0 and turns off
                /// snapping of line starts.
                /// </summary>
                private void DoComposeLineSeriesDD(PointLineSeriesBase ls, Int32 sweepPageIndex, Double xAxisMin, 
                                                   Double xAxisMax, Double firstValueToDraw, int pageCount, 
                                                   bool hasOverlappingScaleBreak) {
                        // The flag is reset before the event is raised, so a cancellation from an
                        // earlier round doesn't carry over. Handlers set it through the ref
                        // argument, and a true value skips all draw-data work for this series in
                        // this round.
                        ls.m_bCancelRendering = false;
                        ls.RaiseBeforeSeriesRenderingEvent(ref ls.m_bCancelRendering);
                        if (ls.m_bCancelRendering) {
                                return;
                        }

                        // Without a renderer no draw data can be made or shifted, so the series is
                        // skipped quietly instead of failing.
                        if (null == m_rd) 
                        {
                                return;
                        }

                        // A negative index means the series has no axis assigned yet. Nothing can
                        // be converted to pixels, so the series is skipped.
                        if (ls.m_iAssignXAxisIndex < 0 || ls.m_iAssignYAxisIndex < 0) 
                        {
                                return;
                        }
                        // Owners are re-established before the axis checks below. Those checks and
                        // the m_axisX/m_axisY fields they fill depend on the series being linked
                        // to this view.
                        if (!ls.OwnerAndChartValidAndAxesNotNull(m_viewXY)) {
                                ls.SetSubNodeOwners(m_viewXY);
                        }

                        // A failed x-axis check is an error and throws. A successful check can
                        // still leave m_axisX null or the index negative, and that case returns
                        // quietly on the next lines.
                        if (false == m_viewXY.CheckAndUpdateSeriesXAxis(ls))
                        {
                                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid x-axis or index for line series when making draw data", false);
                        }
                        AxisX xAxis = ls.m_axisX;
                        if (null == xAxis || ls.m_iAssignXAxisIndex < 0) {
                                return;
                        }

                        // The y-axis gets the same treatment: a failed check throws, and a null
                        // axis or negative index after it returns without drawing.
                        if (false == m_viewXY.CheckAndUpdateSeriesYAxis(ls))
                        {
                                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid y-axis or index for line series when making draw data.", false);
                        }

                        if (null == ls.m_axisY || ls.m_iAssignYAxisIndex < 0) {
                                return;
                        }
						
                        // A full rebuild is requested when MakeLineDrawData returns a draw-data
                        // type that differs from the one already stored (see the line section).
                        // The flag is cleared first, so the draw data is freed only once and then
                        // rebuilt from scratch in this same call.
                        if (ls.m_bForceDDCreationForAllData)
                        {
                                ls.m_bForceDDCreationForAllData = false;
                                ls.FreeDrawData(false);
                        }

                        // bRedrawPrevData requests a rebuild of page 0 and modifiedPage1 one of
                        // page 1. createdErrBarDD, once set, makes the line and points sections
                        // shift and merge their existing draw data while scrolling, not only the
                        // error bars.
                        bool bRedrawPrevData = false;
                        bool modifiedPage1 = false;
                        bool createdErrBarDD = false;
                        PointLineSeries lineseries = null;
                        FreeformPointLineSeries freeformline = null;
                        bool isSeriesErrorBarable = false;

                        // Only these two series types carry error-bar settings. The concrete
                        // reference is kept so the error-bar code below can reach the
                        // type-specific X/Y error-bar lists. Error bars are handled when either X
                        // or Y error display is on.
                        if (ls is PointLineSeries) {
                                lineseries = ls as PointLineSeries;
                                isSeriesErrorBarable = lineseries.m_errorBarSettings.m_bShowXError
                                        || lineseries.m_errorBarSettings.m_bShowYError;
                        }
                        else if (ls is FreeformPointLineSeries) {
                                freeformline = ls as FreeformPointLineSeries;
                                isSeriesErrorBarable = freeformline.m_errorBarSettings.m_bShowXError
                                        || freeformline.m_errorBarSettings.m_bShowYError;
                        }

                        // With overlapping scale breaks, page 0 is always marked changed whenever
                        // the x-axis has a valid visible range index. The page is then rebuilt
                        // every round rather than shifted, since shifted pixels would not match
                        // the break layout.
                        if (hasOverlappingScaleBreak &&
                            0 == sweepPageIndex &&
                            0 <= xAxis.m_iVisibleRangeIndex0) {

                                ls.m_aHasPointsChangedSinceLastDrawdataUpdate[sweepPageIndex] = true;
                        }

                        // The per-page dirty flag is turned into the page-specific rebuild flag
                        // and then cleared. The next round rebuilds only if new points mark the
                        // page dirty again.
                        if (ls.m_aHasPointsChangedSinceLastDrawdataUpdate[sweepPageIndex]) {
                                if (0 == sweepPageIndex) {
                                        bRedrawPrevData = true;
                                }
                                else {
                                        modifiedPage1 = true;
                                }

                                ls.m_aHasPointsChangedSinceLastDrawdataUpdate[sweepPageIndex] = false;
                        }
                        // This snapshot records whether the rebuild came from the dirty flag. The
                        // new-samples test further down uses it to set createdErrBarDD only when
                        // the dirty flag had not already asked for a rebuild.
                        bool isScrollingWithNewPointsInView = bRedrawPrevData;
                        // ChangeGeometryShader is called on the renderer whenever the axis is in
                        // Scrolling mode with a nonzero scroll position, before any draw data is
                        // built.
                        if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling && 0 != xAxis.ScrollPosition)
                        {
                                m_rd.ChangeGeometryShader();
                        }
                        // The active page index picks which entry of the page-0 lists
                        // (m_ddLineList0, m_ddPointsList0) is read and appended to throughout the
                        // method.
                        int iActivePageIndex = ls.GetActivePageIndex();
                        // Because && binds tighter than ||, this reads as (visible line with an
                        // empty active page 0 list) or (visible points with an empty active page 0
                        // list). Empty draw data can't be shifted, so it forces a rebuild. A null
                        // list doesn't trigger this.
                        if (ls.m_bLineVisible &&
                                null != ls.m_ddLineList0 &&
                                0 == ls.m_ddLineList0[iActivePageIndex].ListDrawData.Count
                                || ls.m_bPointsVisible &&
                                null != ls.m_ddPointsList0 &&
                                0 == ls.m_ddPointsList0[iActivePageIndex].ListDrawData.Count) {
                                bRedrawPrevData = true;
                        }
						
                       // The outer test is true when the x-axis max moved since the last round for
                       // a visible line or visible points. For a PointLineSeries with error bars,
                       // it is also true when the error-bar max moved while samples are still
                       // unprocessed during scrolling. Example: a previous max of 10 and a current
                       // max of 12 make the first part true when the line is visible.
                       if (ls.m_bLineVisible && xAxisMax != ls.m_dLineXAxisMaxPreviousRound ||
                                ls.m_bPointsVisible &&
                                xAxisMax != ls.m_dPointsXAxisMaxPreviousRound ||
                                (true == isSeriesErrorBarable && null != lineseries && xAxisMax != lineseries.m_dEBXAxisMaxPreviousRound &&
                                ls.m_iLinePreviousUpdateLastSampleIndex < ls.m_iActualPointCount - 1 &&
                                xAxis.m_bScrollingNow))
                       {
                                // Only Scrolling mode acts on a moved axis max. Points added
                                // without invalidating the chart always force a rebuild, and that
                                // flag is consumed here. Otherwise a rebuild is requested when
                                // samples lie beyond the last processed index. Example: 100 points
                                // with a previous last index of 97 gives 97 < 99, so new samples
                                // exist.
                                if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                                {
                                        if (ls.m_bAddedPointsWithoutInvalidatingChart) 
                                        {
                                                createdErrBarDD = true;
                                                bRedrawPrevData = true;
                                                ls.m_bAddedPointsWithoutInvalidatingChart = false;
                                        }
                                        else if (ls.m_iLinePreviousUpdateLastSampleIndex < ls.m_iActualPointCount - 1 &&
                                                 ls.m_bLineVisible ||
                                                 ls.m_iPointsPreviousUpdateLastSampleIndex < ls.m_iActualPointCount - 1 &&
                                                 ls.m_bPointsVisible) 
                                        {
                                                if (false == isScrollingWithNewPointsInView) 
                                                {
                                                        createdErrBarDD = true;
                                                        bRedrawPrevData = true;
                                                }
                                        }
                                }
                       }
					
                        // The series' y-axis must be in the view's y-axis list; if it isn't,
                        // nothing is drawn. In Layered layout, which is the default when there is
                        // no layout object, the index handed to AddErrorBarsDrawData is forced to
                        // 0.
                        int seriesYAxisIndex = null == m_viewXY.m_listYAxes ? -1 : m_viewXY.m_listYAxes.IndexOf(ls.m_axisY);
                        if (seriesYAxisIndex < 0) {
                                return;
                        }
                        YAxesLayout yAxesLayout = YAxesLayout.Layered;
                        if (null != m_viewXY.m_axisLayout)
                                yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
                        if (yAxesLayout == YAxesLayout.Layered)
                                seriesYAxisIndex = 0;

                        // Handle the shifting for series
                        float shiftSeries = 0;
                        // shiftSeries is the horizontal pixel offset applied to existing draw data
                        // during scrolling. iPrevUpdateLastSampleValueX is reloaded in each
                        // section from that section's stored value. previousVisibleXMin is read
                        // here because the last statement of the method overwrites VisibleXMin.
                        double iPrevUpdateLastSampleValueX = 0;
                        double previousVisibleXMin = ls.m_stat.VisibleXMin;
                        float scrollModeShiftErrorPixles;
                        // Error-bar section. It either rebuilds the page's error bars, first
                        // shifting the existing ones while scrolling, or only shifts them. A
                        // PointLineSeries then records the axis max for the next comparison.
                        if (true == isSeriesErrorBarable)
                        {
                                // 0 means the page already has error-bar draw data. 1 marks an
                                // empty page 0 X error-bar list and 2 an empty page 1 list. The
                                // value is passed to AddErrorBarsDrawData.
                                int badErrorbarPageIndex = 0;

                                lineseries = ls as PointLineSeries;
                                freeformline = ls as FreeformPointLineSeries;

                                // The rebuild branch runs only for the page being drawn: page 0
                                // with bRedrawPrevData, or page 1 with modifiedPage1.
                                if (((0 == sweepPageIndex) && (bRedrawPrevData)) || ((1 == sweepPageIndex) && (modifiedPage1)))
                                {
                                        if (null != lineseries) {
                                                // A PointLineSeries supplies its stored last
                                                // error-bar point X. The freeform case below uses 0.
                                                // That value is not Double.MinValue, so its shift
                                                // block also runs while scrolling.
                                                iPrevUpdateLastSampleValueX = lineseries.m_dEBPreviousUpdateLastPointX;

                                                if ((0 == sweepPageIndex) &&
                                                    (0 == lineseries.m_ddErrorBarsX0.Count)) {
                                                        badErrorbarPageIndex = 1;
                                                }
                                                else if ((1 == sweepPageIndex) &&
                                                         (0 == lineseries.m_ddErrorBarsX1.Count)) {
                                                        badErrorbarPageIndex = 2;
                                                }
                                        }
                                        else if (null != freeformline) {
                                                iPrevUpdateLastSampleValueX = 0;

                                                if ((0 == sweepPageIndex) &&
                                                    (0 == freeformline.m_ddErrorBarsX0.Count)) {
                                                        badErrorbarPageIndex = 1;
                                                }
                                                else if ((1 == sweepPageIndex) &&
                                                         (0 == freeformline.m_ddErrorBarsX1.Count)) {
                                                        badErrorbarPageIndex = 2;
                                                }
                                        }

                                        // Double.MinValue serves as "no previous sample", and no
                                        // shift is done then. Otherwise the old axis max is
                                        // converted to pixels at the new range and the new max is
                                        // subtracted. For example, 480 − 500 gives −20, which
                                        // moves existing error bars 20 pixels left.
                                        if (xAxis.m_bScrollingNow && iPrevUpdateLastSampleValueX != Double.MinValue)
                                        {
                                                if (null != lineseries) {
                                                        float fErrorBarShiftX = xAxis.ValueToCoordNonDPI(lineseries.m_dEBXAxisMaxPreviousRound) -
                                                                                xAxis.ValueToCoordNonDPI(xAxisMax);
                                                        // ShiftDataX receives a copy of the list because the
                                                        // series list is cleared on the next line. The list
                                                        // then holds only the single shifted DrawData that
                                                        // was returned. The Y error bars are treated the
                                                        // same way.
                                                        DrawData ddResult = m_rd.ShiftDataX(new List<DrawData>(lineseries.m_ddErrorBarsX0), fErrorBarShiftX);
                                                        lineseries.m_ddErrorBarsX0.Clear();
                                                        lineseries.m_ddErrorBarsX0.Add(ddResult);
                                                        ddResult = m_rd.ShiftDataX(new List<DrawData>(lineseries.m_ddErrorBarsY0), fErrorBarShiftX);
                                                        lineseries.m_ddErrorBarsY0.Clear();
                                                        lineseries.m_ddErrorBarsY0.Add(ddResult);
                                                }
                                                else if (null != freeformline) {
                                                        // For freeform series the existing X and Y error-bar
                                                        // draw data is merged into one item with a zero
                                                        // shift before new error bars are appended.
                                                        float fErrorBarShiftX = 0;
                                                        DrawData ddResult = m_rd.ShiftDataX(new List<DrawData>(freeformline.m_ddErrorBarsX0), fErrorBarShiftX);
                                                        freeformline.m_ddErrorBarsX0.Clear();
                                                        freeformline.m_ddErrorBarsX0.Add(ddResult);
                                                        ddResult = m_rd.ShiftDataX(new List<DrawData>(freeformline.m_ddErrorBarsY0), fErrorBarShiftX);
                                                        freeformline.m_ddErrorBarsY0.Clear();
                                                        freeformline.m_ddErrorBarsY0.Add(ddResult);
                                                }
                                        }
                                        // New error-bar draw data for this page is appended after
                                        // the shift, so old and new bars share the same pixel
                                        // reference.
                                        AddErrorBarsDrawData(ls, xAxisMin, xAxisMax, sweepPageIndex, firstValueToDraw, seriesYAxisIndex,
                                                             badErrorbarPageIndex);
                                }
                                else
                                {
                                        // No rebuild was requested, so existing error bars are
                                        // only shifted. The pixel offset comes from the previous
                                        // axis max stored by the line section if the line is
                                        // visible, and from the points section otherwise.
                                        float fErrorBarShiftX;

                                        if (ls.m_bLineVisible) {
                                                iPrevUpdateLastSampleValueX = ls.m_dLinePreviousUpdateLastPointX;
                                                fErrorBarShiftX = xAxis.ValueToCoordNonDPI(ls.m_dLineXAxisMaxPreviousRound) -
                                                                  xAxis.ValueToCoordNonDPI(xAxisMax);
                                        }
                                        else {
                                                iPrevUpdateLastSampleValueX = ls.m_dPointsPreviousUpdateLastPointX;
                                                fErrorBarShiftX = xAxis.ValueToCoordNonDPI(
                                                        ls.m_dPointsXAxisMaxPreviousRound) -
                                                                  xAxis.ValueToCoordNonDPI(xAxisMax);
                                        }
                                        // As in the rebuild branch, the shift happens only while
                                        // scrolling and only once a previous sample exists. Each
                                        // list is merged through ShiftDataX into a single item.
                                        if (xAxis.m_bScrollingNow &&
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
                                                        DrawData ddResult = m_rd.ShiftDataX(new List<DrawData>(freeformline.m_ddErrorBarsX0), fErrorBarShiftX);
                                                        freeformline.m_ddErrorBarsX0.Clear();
                                                        freeformline.m_ddErrorBarsX0.Add(ddResult);
                                                        ddResult = m_rd.ShiftDataX(new List<DrawData>(freeformline.m_ddErrorBarsY0), fErrorBarShiftX);
                                                        freeformline.m_ddErrorBarsY0.Clear();
                                                        freeformline.m_ddErrorBarsY0.Add(ddResult);
                                                }
                                        }
                                }

                                // The axis max is stored for the PointLineSeries error-bar test at
                                // the top of the method and for the shift computed from it in the
                                // next round.
                                if (null != lineseries) {
                                        lineseries.m_dEBXAxisMaxPreviousRound = xAxisMax;
                                }
                        }

                        // The rounding error left over from earlier pixel-rounded shifts is passed
                        // to the coordinate conversions. It is also restored before the final
                        // rounding in the line section.
                        scrollModeShiftErrorPixles = ls.m_fScrollModeShiftError;
                        // Line section. The previous last-sample markers are read first, because
                        // LinePointsToCoords can advance them. The saved copies are used to detect
                        // new samples, to compute shifts and to roll back when nothing was drawn.
                        if (ls.m_bLineVisible)
                        {
                                // Any new-data object left from an earlier round is disposed
                                // before new draw data is made into it.
                                DrawData.DisposeAndNull(ref ls.m_ddLineNewData);

                                bool modified3 = false;
                                iPrevUpdateLastSampleValueX = ls.m_dLinePreviousUpdateLastPointX;
                                float prevUpdateLastSampleX = ls.m_fLinePreviousUpdateCoordX;
                                int prevUpdateLastSampleIndex = ls.m_iLinePreviousUpdateLastSampleIndex;
                                bool modified2 = false;
                                // This option is true when a previous last sample index above 0
                                // exists or when the index holds −2. It is passed to
                                // MakeLineDrawData.
                                bool provideLineDataNewDataOption =
                                        prevUpdateLastSampleIndex > 0 ||
                                        ls.m_iLinePreviousUpdateLastSampleIndex == -2;
                                bool isDataDetectionEnabled = ls.IsDataBreakingEnabled();
                                // Per-point custom line colors are used only for freeform series
                                // with a subscribed handler. The handler's index arrays come back
                                // through the out parameter of LinePointsToCoords.
                                bool useCustomColorsAndShaping =
                                        ls.IsCustomLinePointColorsAndShapingSubscribedTo() && ls is FreeformPointLineSeries;
                                List<Int32[]> customDataIndexesFromUser = null;
                                // The rebuild branch converts samples to pixel polylines and
                                // appends draw data for them. The else branch only prepares a
                                // scroll shift of the existing draw data.
                                if (0 == sweepPageIndex && bRedrawPrevData ||
                                    1 == sweepPageIndex && modifiedPage1)
                                {
                                        // 1 marks an empty active page 0 line list and 2 an empty
                                        // page 1 list. LinePointsToCoords receives the value along
                                        // with the range and margins.
                                        int badLinepageIndex = 0;
                                        if (0 == sweepPageIndex)
                                        {
                                                if (ls.m_ddLineList0[iActivePageIndex].ListDrawData.Count == 0) {
                                                        badLinepageIndex = 1;
                                                }
                                        }
                                        else if (ls.m_ddLineList1.Count == 0) {
                                                badLinepageIndex = 2;
                                        }
                                        // Returns the page's samples as a list of pixel polylines.
                                        // The last parameter is always true here. The call can
                                        // update the series' last-sample markers, which the next
                                        // statement compares with the saved copies.
                                        List<PointFloat[]> pointLists = ls.LinePointsToCoords(
                                                xAxisMin,
                                                xAxisMax,
                                                m_iClientSizeW,
                                                m_viewXY.m_iMarginLeft,
                                                m_viewXY.m_iMarginRight,
                                                sweepPageIndex,
                                                firstValueToDraw,
                                                badLinepageIndex,
                                                scrollModeShiftErrorPixles,
                                                useCustomColorsAndShaping,
                                                out customDataIndexesFromUser, true);

                                        // modified2 means that new samples were converted (the
                                        // last index moved) or that the series is freeform, which
                                        // is always redrawn. It decides whether polylines are
                                        // turned into draw data and whether the page is merged.
                                        modified2 = prevUpdateLastSampleIndex != ls.m_iLinePreviousUpdateLastSampleIndex || ls is FreeformPointLineSeries;

                                        // When new samples exist while scrolling, the shift is the
                                        // current pixel of the previous last sample minus its
                                        // stored pixel. For example, a stored 300 that now maps to
                                        // 290 gives −10. Added NaN points with data breaking
                                        // enabled also enter this block.
                                        if (modified2 || isDataDetectionEnabled && ls.m_bAddedNaNPoints)
                                        {
                                                if (xAxis.m_bScrollingNow && iPrevUpdateLastSampleValueX != Double.MinValue
                                                    && xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling) {
                                                        shiftSeries = xAxis.ValueToCoordNonDPI(iPrevUpdateLastSampleValueX) - prevUpdateLastSampleX;

                                                        // With pixel rounding on, the shift becomes a whole
                                                        // pixel, and AdjustShiftToIntegerAndStoreShiftError
                                                        // keeps the fractional remainder on the series for
                                                        // later rounds.
                                                        if (ls.m_bScrollModeShiftPixelRounding)
                                                        {
                                                                shiftSeries = AdjustShiftToIntegerAndStoreShiftError(ls, shiftSeries);
                                                        }
                                                }
                                        }

                                        // This is the X of the last drawn point from the previous
                                        // round. A new first polyline is snapped to it below so
                                        // the line joins without a gap.
                                        float fprevPtCoordsX = ls.m_fPreviousLastPointCoordX;
                                        if (null != pointLists && 0 < pointLists.Count)
                                        {
                                                // Overlapping enabled scale breaks on this page
                                                // change the skip rule below: two-point polylines
                                                // are still drawn even when no new samples exist.
                                                bool hasOverlappingBreaksOnPage = xAxis.HasOverlappingEnabledScaleBreaks(sweepPageIndex);
                                                bool usedSomelinePointList = false;
                                                for (int i = 0; i < pointLists.Count; ++i) 
                                                {
                                                        PointFloat[] lp = pointLists[i];
                                                        // With no new samples, polylines are skipped. While
                                                        // scrolling, the saved markers are written back,
                                                        // since LinePointsToCoords may have moved them. The
                                                        // next round then measures its shift from the same
                                                        // reference.
                                                        if (!modified2 && (!hasOverlappingBreaksOnPage || 2 != lp.Length)) {

                                                                if (xAxis.m_bScrollingNow) {
                                                                        ls.m_fLinePreviousUpdateCoordX = prevUpdateLastSampleX;
                                                                        ls.m_iLinePreviousUpdateLastSampleIndex = prevUpdateLastSampleIndex;
                                                                        ls.m_dLinePreviousUpdateLastPointX = iPrevUpdateLastSampleValueX;
                                                                }
                                                                continue;
                                                        }
                                                        // When the target list already holds draw data, any
                                                        // leftover new-data object is disposed so
                                                        // MakeLineDrawData starts fresh.
                                                        if (0 == sweepPageIndex) {
                                                                if (null != ls.m_ddLineList0 && 0 < ls.m_ddLineList0.Count && 0 < ls.m_ddLineList0[iActivePageIndex].ListDrawData.Count) {
                                                                        DrawData.DisposeAndNull(ref ls.m_ddLineNewData);
                                                                }
                                                        }
                                                        else {
                                                                if (null != ls.m_ddLineList1 && 0 < ls.m_ddLineList1.Count) {
                                                                        DrawData.DisposeAndNull(ref ls.m_ddLineNewData);
                                                                }
                                                        }

                                                        // A polyline needs at least two points to produce a
                                                        // line. Single points and null entries are skipped.
                                                        if (null != lp && 1 < lp.Length) {
                                                                usedSomelinePointList = true;
                                                                // Only the first polyline can continue the previous
                                                                // round's line, and only when the target page
                                                                // already has draw data. When that data was shifted
                                                                // by scrolling, the expected joint moves by the same
                                                                // shift.
                                                                if (0 == i) {
                                                                        bool isScrollingDataShifted = (0 == sweepPageIndex &&
                                                                                                       null != ls.m_ddLineList0 &&
                                                                                                       0 < ls.m_ddLineList0.Count &&
                                                                                                       0 < ls.m_ddLineList0[iActivePageIndex].ListDrawData.Count) ||
                                                                                                      (1 == sweepPageIndex &&
                                                                                                       null != ls.m_ddLineList1 &&
                                                                                                       0 < ls.m_ddLineList1.Count);

                                                                        if (isScrollingDataShifted) {
                                                                                float fDrawOpShift = 0;

                                                                                if (xAxis.m_bScrollingNow &&
                                                                                    xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling &&
                                                                                    iPrevUpdateLastSampleValueX != Double.MinValue) {

                                                                                        fDrawOpShift = xAxis.ValueToCoordNonDPI(ls.m_dLineXAxisMaxPreviousRound) -
                                                                                                       xAxis.ValueToCoordNonDPI(xAxisMax);
                                                                                        // The shift is rounded half away from zero after
                                                                                        // adding the stored error. For example, −2.4 + 0.3 =
                                                                                        // −2.1, and (int)(−2.6) = −2. Likewise 3.6 + 0 gives
                                                                                        // (int)4.1 = 4. This matches the whole-pixel shift
                                                                                        // applied to existing data.
                                                                                        if (ls.m_bScrollModeShiftPixelRounding) {
                                                                                                float fShiftWithError = fDrawOpShift + scrollModeShiftErrorPixles;
                                                                                                if (0 <= fShiftWithError) {
                                                                                                        fDrawOpShift = (int)(fShiftWithError + 0.5f);
                                                                                                }
                                                                                                else {
                                                                                                        fDrawOpShift = (int)(fShiftWithError - 0.5f);
                                                                                                }
                                                                                        }
                                                                                }

                                                                                // The first point is snapped to the previous last
                                                                                // point only when it is within 1 pixel. With NaN
                                                                                // points added or an overlapping scale break, the
                                                                                // start is left as computed.
                                                                                if (false == ls.m_bAddedNaNPoints && !hasOverlappingScaleBreak && Math.Abs(lp[0].X - (fprevPtCoordsX + fDrawOpShift)) < 1) {
                                                                                        lp[0].X = fprevPtCoordsX + fDrawOpShift;
                                                                                }
                                                                        }
                                                                }
                                                                // The last point of the last polyline becomes the
                                                                // joint reference for the next round's snapping.
                                                                if (i == pointLists.Count - 1) {
                                                                        ls.m_fPreviousLastPointCoordX = lp[lp.Length - 1].X;
                                                                }

                                                                // Both flags are always true here.
                                                                // GetCustomLinePointColorsAndShaping may replace lp
                                                                // and the index array through its ref arguments.
                                                                bool gradientColoringEnabled = true;
                                                                bool miteringEnabled = true;
                                                                Int32[] customDataIndexArray = null;
                                                                // The user's index array for polyline i is used only
                                                                // if the list has an entry at that position.
                                                                // Otherwise null is passed.
                                                                if (customDataIndexesFromUser != null &&
                                                                    customDataIndexesFromUser.Count >= i + 1) {
                                                                        customDataIndexArray = customDataIndexesFromUser[i];
                                                                }
                                                                Int32[] customColorsArray = ls.GetCustomLinePointColorsAndShaping(ref lp,
                                                                        sweepPageIndex,
                                                                        gradientColoringEnabled,
                                                                        miteringEnabled, ref customDataIndexArray);

                                                                bool canSegmentate = true;
                                                                // When custom colors are present and the line is
                                                                // wider than 1, the polyline is split into separate
                                                                // segments through
                                                                // SeparatePolylineSegmentCoordinates/Colors, and the
                                                                // flag passed to MakeLineDrawData says so. The
                                                                // arrays are stored on the series.
                                                                if (null != customColorsArray)
                                                                {
                                                                        if (ls.m_lineStyle.m_dWidth > 1) {
                                                                                canSegmentate = false;
                                                                        }
                                                                        ls.m_aCustomColorsFromUser = customColorsArray;
                                                                        ls.m_aDataIndexesForColorsFromUser = customDataIndexArray;
                                                                }

                                                                // A highlighted line is drawn 2 units wider in a 50%
                                                                // gradient mix of its color. Blink mixes with the
                                                                // chart's blink color and counts one more active
                                                                // effect. Simple mixes with the default highlight
                                                                // gradient. Other modes draw normally and clear
                                                                // m_bIsDrawnHighlighted.
                                                                float lwidth = (float)ls.m_lineStyle.m_dWidth;
                                                                Int32 lcol = ls.m_lineStyle.m_colorInt;
                                                                if (ls.IsHighlighted()) {
                                                                        if (Highlight.Blink == ls.m_mouseHighlight) {
                                                                                m_iActiveEffectCount++;
                                                                                lcol = ls.m_lineStyle.m_color.CalculateGradient(m_colorBlinkGradient, 50).ToArgb();
                                                                                lwidth = (float)(ls.m_lineStyle.m_dWidth + 2);
                                                                                ls.m_bIsDrawnHighlighted = true;
                                                                        }
                                                                        else if (Highlight.Simple == ls.m_mouseHighlight) {
                                                                                lcol = ls.m_lineStyle.m_color.CalculateGradient(DefaultColors.SimpleHighlightGradient.ToColorRD(), 50).ToArgb();
                                                                                lwidth = (float)(ls.m_lineStyle.m_dWidth + 2);
                                                                                ls.m_bIsDrawnHighlighted = true;
                                                                        }
                                                                        else {
                                                                                ls.m_bIsDrawnHighlighted = false;
                                                                        }
                                                                }
                                                                else {
                                                                        ls.m_bIsDrawnHighlighted = false;
                                                                }

                                                                // The type of the first existing draw data on the
                                                                // target page is passed in, so new data matches it.
                                                                // With no existing data the type is Undefined.
                                                                LineDrawDataType ddType = LineDrawDataType.Undefined;

                                                                if (0 == sweepPageIndex) {
                                                                        ddType = 0 < ls.m_ddLineList0[iActivePageIndex].ListDrawData.Count ?
                                                                                 m_rd.GetDDType(ls.m_ddLineList0[iActivePageIndex].ListDrawData[0]) : LineDrawDataType.Undefined;
                                                                }
                                                                else if (null != ls.m_ddLineList1 && 0 < ls.m_ddLineList1.Count) {
                                                                        ddType = m_rd.GetDDType(ls.m_ddLineList1[0]);
                                                                }

                                                                // If MakeLineDrawData returns a different type than
                                                                // the existing, defined one,
                                                                // m_bForceDDCreationForAllData is set. The next call
                                                                // then frees everything at the top and rebuilds all
                                                                // data in one type.
                                                                if (ddType != m_rd.MakeLineDrawData(ddType,
                                                                                                    ref ls.m_ddLineNewData,
                                                                                                    canSegmentate ? lp.ToRenderingType() : Tools2D.SeparatePolylineSegmentCoordinates(lp.ToRenderingType()),
                                                                                                    isDataDetectionEnabled,
                                                                                                    lwidth,
                                                                                                    (ElvaRo.RenderingDefinitions.LinePattern)ls.m_lineStyle.m_enumPattern,
                                                                                                    ls.m_lineStyle.m_iPatternScale,
                                                                                                    (ElvaRo.RenderingDefinitions.LineAntialias)ls.m_lineStyle.m_enumAntiAliasing,
                                                                                                    lcol,
                                                                                                    ls.m_lineStyle.m_enumJointMitering,
                                                                                                    !canSegmentate,
                                                                                                    provideLineDataNewDataOption,
                                                                                                    canSegmentate ? customColorsArray : Tools2D.SeparatePolylineSegmentColors(customColorsArray))) {
                                                                        if (ddType != LineDrawDataType.Undefined) {
                                                                                ls.m_bForceDDCreationForAllData = true;
                                                                        }
                                                                }
                                                                 
                                                                // Ownership moves to the page list. Clearing
                                                                // m_ddLineNewData afterwards keeps the next round's
                                                                // DisposeAndNull from disposing an object the list
                                                                // still holds.
                                                                if (0 == sweepPageIndex) {
                                                                        ls.m_ddLineList0[iActivePageIndex].AddDrawData(ls.m_ddLineNewData);
                                                                }
                                                                else {
                                                                        ls.m_ddLineList1.Add(ls.m_ddLineNewData);
                                                                }
                                                                ls.m_ddLineNewData = null;
                                                        }
                                                }
                                                // If no polyline produced draw data and no NaN
                                                // points were added, the saved markers are restored
                                                // so the same samples are considered again next
                                                // round. modified2 is cleared so the merge step is
                                                // skipped.
                                                if (!usedSomelinePointList && !ls.m_bAddedNaNPoints) {
                                                        //store coords for previous data point
                                                        ls.m_iLinePreviousUpdateLastSampleIndex = prevUpdateLastSampleIndex;
                                                        ls.m_dLinePreviousUpdateLastPointX = iPrevUpdateLastSampleValueX;
                                                        ls.m_fLinePreviousUpdateCoordX = prevUpdateLastSampleX;
                                                        modified2 = false;
                                                }
                                        }
                                        else if (!ls.m_bAddedNaNPoints) {
                                                //store coords for previous data point
                                                ls.m_iLinePreviousUpdateLastSampleIndex = prevUpdateLastSampleIndex;
                                                ls.m_dLinePreviousUpdateLastPointX = iPrevUpdateLastSampleValueX;
                                                ls.m_fLinePreviousUpdateCoordX = prevUpdateLastSampleX;
                                                modified2 = false;
                                        }
                                }
                                else {
                                        // No rebuild is needed, but while scrolling the existing
                                        // line moves by the change in visible minimum, with
                                        // optional rounding. modified3 marks this shift-only path
                                        // for the merge step.
                                        if (xAxis.m_bScrollingNow) {
                                                if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling) {
                                                        shiftSeries = xAxis.ValueToCoordNonDPI(previousVisibleXMin) -
                                                                      xAxis.ValueToCoordNonDPI(xAxisMin);
                                                        if (ls.m_bScrollModeShiftPixelRounding) {
                                                                shiftSeries = AdjustShiftToIntegerAndStoreShiftError(ls, shiftSeries);
                                                        }
                                                }

                                                createdErrBarDD = true;
                                                modified3 = true;
                                        }
                                }

                                // While scrolling with createdErrBarDD set, the shift is
                                // recomputed from the axis-max change, replacing earlier values.
                                // The shift error is reset to this round's starting value, so the
                                // remainder from earlier rounding in this round isn't counted
                                // twice.
                                if (createdErrBarDD && xAxis.m_bScrollingNow &&
                                    xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling &&
                                    iPrevUpdateLastSampleValueX != Double.MinValue) {
                                        shiftSeries = xAxis.ValueToCoordNonDPI(ls.m_dLineXAxisMaxPreviousRound) -
                                                      xAxis.ValueToCoordNonDPI(xAxisMax);
                                        ls.m_fScrollModeShiftError = scrollModeShiftErrorPixles;
                                        if (ls.m_bScrollModeShiftPixelRounding) {
                                                shiftSeries = AdjustShiftToIntegerAndStoreShiftError(ls, shiftSeries);
                                        }
                                        // The stored pixel of the last processed sample moves with
                                        // the data. With exactly one draw-data item on page 0, the
                                        // snap reference point moves too.
                                        ls.m_fLinePreviousUpdateCoordX += shiftSeries;
                                        if (ls.m_ddLineList0[iActivePageIndex].ListDrawData.Count == 1) {
                                                ls.m_fPreviousLastPointCoordX += shiftSeries;
                                        }
                                }
                                // Merge step. It runs after new data was appended, when a scroll
                                // shift is pending, or after NaN points were added with data
                                // breaking enabled.
                                if ((modified2 || createdErrBarDD) || isDataDetectionEnabled && ls.m_bAddedNaNPoints)
                                {
                                        if (0 == sweepPageIndex) {
                                                DrawData ddTemp = null;
                                                // In Scrolling mode, the shift-only path moves the
                                                // existing data, and otherwise the page's list is
                                                // combined with the shift. Cursor data moves by the
                                                // same amount in both cases so it stays aligned with
                                                // the line. A non-null result is appended to the
                                                // page list.
                                                if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling) {
                                                        if (modified3) {
                                                                ddTemp = m_rd.ShiftDataX(
                                                                        ls.m_ddLineList0[iActivePageIndex].ListDrawData,
                                                                        shiftSeries);
                                                                ls.ShiftCursorData(iActivePageIndex, shiftSeries);
                                                        }
                                                        else {
                                                                // For mitered lines wider than 1, the third
                                                                // CombineDrawData argument follows the data-breaking
                                                                // setting: false when breaking is on. Every other
                                                                // line passes true.
                                                                if (ls.m_lineStyle.m_enumJointMitering ==
                                                                    LineJointMitering.Mitered &&
                                                                    ls.m_lineStyle.m_dWidth > 1) {

                                                                        ddTemp = m_rd.CombineDrawData(
                                                                                ls.m_ddLineList0[iActivePageIndex].ListDrawData,
                                                                                shiftSeries,
                                                                                !ls.m_dataBreaking.m_bEnabled);
                                                                }
                                                                else {
                                                                        ddTemp = m_rd.CombineDrawData(
                                                                                ls.m_ddLineList0[iActivePageIndex].ListDrawData,
                                                                                shiftSeries,
                                                                                true);
                                                                }
                                                                ls.ShiftCursorData(iActivePageIndex, shiftSeries);
                                                        }

                                                        if (null != ddTemp) {
                                                                ls.m_ddLineList0[iActivePageIndex].AddDrawData(ddTemp);
                                                                ddTemp = null;
                                                        }
                                                }

                                                else {
                                                        // Without scrolling, page 0 keeps a vertex buffer
                                                        // only for solid lines in Sweeping mode with more
                                                        // than one page.
                                                        bool usevbfoverdrawdata =
                                                                (ls.m_lineStyle.m_enumPattern == LinePattern.Solid &&
                                                                 (xAxis.m_enumScrollMode == XAxisScrollMode.Sweeping &&
                                                                  pageCount > 1));

                                                        DrawData ddV = null;
                                                        // Several items are combined into one, the list is
                                                        // cleared, and the combined item is added back. The
                                                        // first item is then the single buffer source.
                                                        if (ls.m_ddLineList0[iActivePageIndex].ListDrawData.Count > 1) {
                                                                ddTemp = m_rd.CombineDrawData(
                                                                        ls.m_ddLineList0[iActivePageIndex].ListDrawData,
                                                                        false,
                                                                        true);

                                                                ls.m_ddLineList0[iActivePageIndex].ListDrawData.Clear();
                                                                if (null != ddTemp) {
                                                                        ls.m_ddLineList0[iActivePageIndex].AddDrawData(
                                                                                ddTemp);
                                                                }
                                                        }
                                                        if (ls.m_ddLineList0[iActivePageIndex].ListDrawData.Count > 0) {
                                                                ddV = ls.m_ddLineList0[iActivePageIndex].ListDrawData[0];
                                                        }

                                                        // Draw data too big for a vertex buffer turns the
                                                        // buffer off, and any existing page 0 buffer is
                                                        // disposed and nulled.
                                                        if (usevbfoverdrawdata &&
                                                            m_rd.IsDrawDataTooBigForVertexBuffer(ddV)) {
                                                                usevbfoverdrawdata = false;
                                                                if (ls.m_vbPage0 != null) {
                                                                        m_rd.DisposeVertexBuffer(ref ls.m_vbPage0);
                                                                        ls.m_vbPage0 = null;
                                                                }
                                                        }

                                                        // The vertex data is copied into the page 0 buffer,
                                                        // reusing the existing buffer object, and the vertex
                                                        // stride is written back to the series.
                                                        if (usevbfoverdrawdata &&
                                                            ls.m_ddLineList0[iActivePageIndex].ListDrawData.Count > 0) {
                                                                ls.m_vbPage0 = m_rd.StoreVertexBufferDataFromVertices(
                                                                        ls.m_vbPage0,
                                                                        ddV, true, out ls.m_iVertexStrideSize);
                                                        }
                                                }
                                        }
                                        else {
                                                // Page 1 combines its whole list, with the shift in
                                                // Scrolling mode and without one otherwise. A
                                                // non-null result is added to the list.
                                                DrawData ddTemp = null;
                                                if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling) {
                                                        ddTemp = m_rd.CombineDrawData(ls.m_ddLineList1, shiftSeries, true);
                                                }
                                                else {
                                                        ddTemp = m_rd.CombineDrawData(ls.m_ddLineList1, false, true);
                                                }

                                                if (null != ddTemp) {
                                                        ls.m_ddLineList1.Add(ddTemp);
                                                }
                                        }
                                }
                                // The axis max of this round is stored for the comparisons at the
                                // top of the method and for the next round's shift.
                                ls.m_ddLineNewData = null;
                                ls.m_dLineXAxisMaxPreviousRound = xAxisMax;
                        }

                        // Points section. It follows the line section's pattern. Point shifts are
                        // computed only when the line is hidden; otherwise shiftSeries stays at
                        // the line section's value.
                        if (ls.m_bPointsVisible) {
                                bool shiftData = false;
                                bool optimize = false;
                                int prevUpdateLastSampleIndex = ls.m_iPointsPreviousUpdateLastSampleIndex;
                                iPrevUpdateLastSampleValueX = ls.m_dPointsPreviousUpdateLastPointX;
                                float prevUpdateLastSampleX = ls.m_fPointsPreviousUpdateCoordX;
                                bool modified2 = false;
                                bool useShift = false;
                                // test is 1 for an empty active page 0 point list and 3 for an
                                // empty page 1 list. It is passed to PointsToCoords.
                                if (0 == sweepPageIndex && bRedrawPrevData || 1 == sweepPageIndex && modifiedPage1) {
                                        int test = 0;
                                        if (0 == sweepPageIndex) {
                                                if (0 == ls.m_ddPointsList0[iActivePageIndex].ListDrawData.Count)
                                                        test = 1;
                                        }
                                        else {
                                                if (0 == ls.m_ddPointsList1.Count)
                                                        test = 3;
                                        }
                                        Int32[] colors;
                                        // Converts the page's samples to pixel points and returns
                                        // per-point colors through colors. The call can advance
                                        // m_iPointsPreviousUpdateLastSampleIndex.
                                        PointFloat[] points = ls.PointsToCoords(
                                                xAxisMin,
                                                xAxisMax,
                                                m_iClientSizeW,
                                                m_viewXY.m_iMarginLeft,
                                                m_viewXY.m_iMarginRight,
                                                sweepPageIndex,
                                                firstValueToDraw,
                                                test,
                                                scrollModeShiftErrorPixles, out colors);
                                        // The active page index is read again after the conversion
                                        // and used for the page 0 point list below.
                                        iActivePageIndex = ls.GetActivePageIndex();
                                        // As in the line section, a changed last index means new
                                        // samples, and freeform series are always redrawn.
                                        modified2 = !(ls.m_iPointsPreviousUpdateLastSampleIndex == prevUpdateLastSampleIndex);
                                        if (ls is FreeformPointLineSeries)
                                                modified2 = true;

                                        // The pixel-texture optimisation is used only when the
                                        // axis doesn't scroll and the series asks for
                                        // LotsOfPixels.
                                        if (XAxisScrollMode.None == xAxis.m_enumScrollMode) {
                                                optimize = (ls.m_pointsOptimization == PointsRenderOptimization.LotsOfPixels);
                                        }
                                        if (modified2) {
                                                // The shift is set here only for a hidden line. A
                                                // visible line already set shiftSeries for this
                                                // round in the line section.
                                                if (xAxis.m_bScrollingNow && iPrevUpdateLastSampleValueX != Double.MinValue &&
                                                    !ls.m_bLineVisible &&
                                                    xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling) {

                                                        shiftSeries = xAxis.ValueToCoordNonDPI(iPrevUpdateLastSampleValueX) -
                                                                      prevUpdateLastSampleX;
                                                        if (ls.m_bScrollModeShiftPixelRounding) {
                                                                shiftSeries = AdjustShiftToIntegerAndStoreShiftError(ls, shiftSeries);
                                                        }
                                                }
                                                // Per-point coloring is off unless the series
                                                // implements IPerPointColoredSeries. Otherwise its
                                                // target is passed to the shape draw-data call.
                                                PointColoringTarget p = PointColoringTarget.Off;
                                                if (ls is IPerPointColoredSeries) {
                                                        p = (ls as IPerPointColoredSeries).PointColoringTaget;
                                                }

                                                if (null != points) {
                                                        // Bitmap points need a texture. One is created from
                                                        // the bitmap data when the handle is negative or the
                                                        // renderer reports it disposed.
                                                        if (Shape.Bitmap == ls.m_pointStyle.m_enumShape) {
                                                                if (ls.m_pointStyle.m_texture < 0 ||
                                                                    m_rd.IsTextureDisposed(ls.m_pointStyle.m_texture)) {
                                                                        ls.m_pointStyle.m_texture = m_rd.CreateTexture
                                                                                (ls.m_pointStyle.m_bitmapData,
                                                                                ls.m_pointStyle.m_iBitmapAlphaLevel);

                                                                }
                                                        }
                                                        DrawData.DisposeAndNull(ref ls.m_ddPoints);
                                                        // Invisible points are omitted for Pixels
                                                        // optimisation, and for LotsOfPixels whenever the
                                                        // axis scrolls, because the pixel-texture path is
                                                        // then not used.
                                                        bool omitInvisible = (ls.m_pointsOptimization == PointsRenderOptimization.Pixels) ||
                                                                             ((ls.m_pointsOptimization == PointsRenderOptimization.LotsOfPixels) &&
                                                                              (xAxis.m_enumScrollMode != XAxisScrollMode.None));

                                                        // Highlighted points mix each of the three style
                                                        // colors 50% with the blink or simple highlight
                                                        // color. Blink also counts an active effect.
                                                        if (ls.IsHighlighted()) {
                                                                //apply gardient
                                                                ColorRD point1Color = ls.m_pointStyle.m_color1;
                                                                ColorRD point2Color = ls.m_pointStyle.m_color2;
                                                                ColorRD point3Color = ls.m_pointStyle.m_color3;
                                                                ls.m_bIsDrawnHighlighted = true;
                                                                ColorRD gradColor;
                                                                if (ls.m_mouseHighlight == Highlight.Blink) {
                                                                        m_iActiveEffectCount++;
                                                                        gradColor = m_colorBlinkGradient;
                                                                }
                                                                else {
                                                                        gradColor = DefaultColors.SimpleHighlightGradient.ToColorRD();
                                                                }
                                                                point1Color = ls.m_pointStyle.m_color1.CalculateGradient(gradColor, 50);
                                                                point2Color = ls.m_pointStyle.m_color2.CalculateGradient(gradColor, 50);
                                                                point3Color = ls.m_pointStyle.m_color3.CalculateGradient(gradColor, 50);

                                                                // Per-point colors get the same 50% mix. More than
                                                                // 100000 colors are processed with Parallel.For;
                                                                // each index writes only its own element.
                                                                if (p != PointColoringTarget.Off) {
                                                                        Int32 c1 = gradColor.ToArgb();
                                                                        if (colors.Length > 100000)
                                                                        {
                                                                            Parallel.For(0, colors.Length, SM.DefaultParallelOptions, i => {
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

                                                                PointShapeData ps = ls.m_pointStyle.ToPointShapeData();
                                                                ps.color1 = point1Color.ToArgb();
                                                                ps.color2 = point2Color.ToArgb();
                                                                ps.color3 = point3Color.ToArgb();
                                                                m_rd.MakeShapeListDrawData(
                                                                        ref ls.m_ddPoints,
                                                                        points.ToRenderingType(),
                                                                        ps,
                                                                        !ls.m_bUserInteraction,
                                                                        omitInvisible,
                                                                        colors, p);
                                                        }
                                                        else {
                                                                ls.m_bIsDrawnHighlighted = false;
                                                                // The optimised path draws points as on/off pixels
                                                                // into a texture clipped to this page's sweep clip
                                                                // intersected with the inner graph rectangle. The
                                                                // clip grows by 1 in width and height, and the pitch
                                                                // equals that width.
                                                                if (optimize) {
                                                                        RectangleRD rcClip;
                                                                        if (0 == sweepPageIndex) {
                                                                                rcClip = RectangleRD.Intersect(
                                                                                        xAxis.m_rectClipSweepPage0,
                                                                                        m_viewXY.m_drawRoundGraphRectInside);
                                                                        }
                                                                        else {
                                                                                rcClip = RectangleRD.Intersect(
                                                                                        xAxis.m_rectClipSweepPage1,
                                                                                        m_viewXY.m_drawRoundGraphRectInside);
                                                                        }
                                                                        rcClip.Width += 1;
                                                                        rcClip.Height += 1;
                                                                        ls.m_aTexturePointPixels = m_rd.CoordsToOnOffPixels(
                                                                                points.ToRenderingType(), sweepPageIndex, rcClip);
                                                                        // The old point texture is disposed before the new
                                                                        // one is created. m_ddPoints stays null on this
                                                                        // path, and the handle is no longer negative.
                                                                        InternalExtensions.DisposeTexture(this, ref ls.m_texturePointsPixels);
                                                                        ls.m_texturePointsPixels = m_rd.CreateTexture(
                                                                                ls.m_aTexturePointPixels,
                                                                                ls.m_pointStyle.m_color1,
                                                                                rcClip);
                                                                        ls.m_iPitchInTexturePointPixelSurface = (int)rcClip.Width;
                                                                }
                                                                else {
                                                                        // The normal path makes shape draw data from the
                                                                        // points and per-point colors. Invisible points are
                                                                        // dropped when omitInvisible is set.
                                                                        m_rd.MakeShapeListDrawData(
                                                                                ref ls.m_ddPoints,
                                                                                points.ToRenderingType(),
                                                                                ls.m_pointStyle.ToPointShapeData(),
                                                                                !ls.m_bUserInteraction,
                                                                                omitInvisible,
                                                                                colors, p);
                                                                }
                                                        }
                                                }
                                        }
                                        else if (xAxis.m_bScrollingNow) {
                                                ls.m_fPointsPreviousUpdateCoordX = prevUpdateLastSampleX;
                                        }
                                }
                                else if (xAxis.m_bScrollingNow) {
                                        if (!ls.m_bLineVisible && xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling) {
                                                shiftSeries = xAxis.ValueToCoordNonDPI(ls.m_stat.VisibleXMin) -
                                                              xAxis.ValueToCoordNonDPI(xAxisMin);
                                                ls.m_fPointsPreviousUpdateCoordX += shiftSeries;
                                                if (ls.m_bScrollModeShiftPixelRounding) {
                                                        shiftSeries = AdjustShiftToIntegerAndStoreShiftError(ls, shiftSeries);
                                                }
                                                useShift = true;
                                        }
                                        shiftData = true;
                                        createdErrBarDD = true;
                                }

                                // For a hidden line, the final shift comes from the points'
                                // axis-max change and is always rounded. The stored shift error is
                                // reset first only when the visible-minimum shift above already
                                // rounded in this round.
                                if (createdErrBarDD && xAxis.m_bScrollingNow &&
                                    !ls.m_bLineVisible &&
                                    xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling) {
                                        shiftSeries = xAxis.ValueToCoordNonDPI(ls.m_dPointsXAxisMaxPreviousRound) -
                                                      xAxis.ValueToCoordNonDPI(xAxisMax);
                                        if (useShift) {
                                                ls.m_fScrollModeShiftError = scrollModeShiftErrorPixles;
                                        }
                                        shiftSeries = AdjustShiftToIntegerAndStoreShiftError(ls, shiftSeries);
                                }
                                // A negative texture handle means the pixel-texture path is not
                                // active. Only then are point draw-data lists appended and merged.
                                if ((modified2 || createdErrBarDD) && 0 > ls.m_texturePointsPixels) {
                                        if (0 == sweepPageIndex) {
                                                // Page 0 appends the new point data, then shifts it
                                                // (shift-only path), combines it with the shift
                                                // (Scrolling) or combines without a shift. A
                                                // non-null result is appended.
                                                DrawData ddTemp = null;
                                                if (null != ls.m_ddPoints) {
                                                        ls.m_ddPointsList0[iActivePageIndex].AddDrawData(ls.m_ddPoints);
                                                }
                                                if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling) {
                                                        if (shiftData) {
                                                                ddTemp = m_rd.ShiftDataX(
                                                                        ls.m_ddPointsList0[iActivePageIndex].ListDrawData,
                                                                        shiftSeries);
                                                        }
                                                        else {
                                                                ddTemp = m_rd.CombineDrawData(
                                                                        ls.m_ddPointsList0[iActivePageIndex].ListDrawData,
                                                                        shiftSeries, true);
                                                        }
                                                }
                                                else {
                                                        ddTemp = m_rd.CombineDrawData(
                                                                ls.m_ddPointsList0[iActivePageIndex].ListDrawData,
                                                                false, true);
                                                }
                                                if (null != ddTemp) {
                                                        ls.m_ddPointsList0[iActivePageIndex].AddDrawData(ddTemp);
                                                }
                                        }
                                        else { //Page 1
                                                // Page 1 appends new point data and combines the
                                                // list, with the shift only in Scrolling mode.
                                                if (null != ls.m_ddPoints) {
                                                        ls.m_ddPointsList1.Add(ls.m_ddPoints);
                                                }
                                                DrawData ddTemp;
                                                if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling) {
                                                               ddTemp = m_rd.CombineDrawData(ls.m_ddPointsList1, shiftSeries, true);
                                                        }
                                                else {
                                                        ddTemp = m_rd.CombineDrawData(ls.m_ddPointsList1, false, true);
                                                }

                                                if (null != ddTemp) {
                                                        ls.m_ddPointsList1.Add(ddTemp);
                                                }
                                        }
                                        // Ownership of the point data now lies with the page list,
                                        // so the series field is cleared.
                                        ls.m_ddPoints = null;
                                }
                                // The axis max of this round is the reference for the next round's
                                // change test and points shift.
                                ls.m_dPointsXAxisMaxPreviousRound = xAxisMax;
                        }

                        // The current minimum becomes the previous visible minimum that the next
                        // round's scroll shifts are measured from.
                        ls.m_stat.VisibleXMin = xAxisMin;
                }
        }
        #endregion
}

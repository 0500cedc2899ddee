/*
 * Draws the X axes of an XY chart view and the vertical line-series cursors on top of it, using
 * the shared renderer m_rdGDI and the view state in m_viewXY. DrawGraphics walks the visible X
 * axes in order, saves and restores the renderer clip rectangle around each step, and draws axis
 * items either over the whole range, once per visible scale-break range, or as two sweeping parts
 * split at a gap. Items gathered across all axes go into one list that is drawn last. DrawCursors
 * draws cursors bound to one X axis over a given value range, tracks their data points, and stores
 * the point outline rectangles on each cursor.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Drawing methods.
        /// </summary>
        private void DrawGraphics()
        {
            // DrawGraphics: these three flags are fixed locals passed straight into every
            // DrawAxisX call. They do not change anywhere in this method, so each axis is drawn
            // with the same options.
            bool bCalcEvenPointDistances = true;
            bool bPreserveUpperGraphics = false;
            bool _bBackgroundLineSeriesAdded = true;

            // The moused title list is rebuilt on each pass. It is emptied first and then filled
            // only from the background lists after each axis is drawn, so nothing from an earlier
            // frame stays in it.
            m_viewXY.m_listMousedXAxisTitles.Clear();

            // Shared across every axis and drawn once after the loop. Each DrawAxisX call adds to
            // it by ref, so items from all axes end up drawn together at the end.
            List<BatchTextDrawItem> graphics3DEntityList = new List<BatchTextDrawItem>();
            // Each axis appends its collected items from these two lists to
            // m_listMousedXAxisTitles after drawing. The one-part sweeping branch reads
            // backgroundLineSeries, while the other branches read backgroundFreehandImageSeries.
            List<BatchTextDrawItem> backgroundLineSeries = new List<BatchTextDrawItem>();
            List<BatchTextDrawItem> backgroundFreehandImageSeries = new List<BatchTextDrawItem>();

            // Saves the caller's clip rectangle. Every branch below changes the clip, and the last
            // line of the method puts this saved rectangle back.
            RectangleRD rectPrevious = m_rdGDI.GetClipRect();

            // Axis drawing
            for (int iAxisIndex = 0; iAxisIndex < m_iVisibleXAxisCount; iAxisIndex++)
            {
                // m_listVisibleXAxes and m_aXAxisPosition are read at the same index. They must
                // hold at least m_iVisibleXAxisCount entries each, and entry i of the array is the
                // coordinate where axis i is drawn.
                AxisX axisX = m_listVisibleXAxes[iAxisIndex];
                float fAxisCoordinate = m_aXAxisPosition[iAxisIndex];

                if (axisX != null)
                {
                    // Validate scaling rules
                    axisX.SetSubNodeOwners(m_viewXY);
                }

                // Validate ticks
                bool bUseSlidingLabels = axisX.AllowMouseScaling(m_viewXY);

                // Sweeping mode splits the view when the scroll position comes within one gap
                // length of the maximum. Example: with minimum 0, maximum 10 and a 10 % gap, the
                // interval is 10 and the gap is 1, so any scroll position above 9 gives two view
                // parts.
                if (axisX.m_enumScrollMode == XAxisScrollMode.Sweeping)
                {
                    // 2 parts view:
                    int iTotalViewPartCount = 1;
                    {
                        // Interval length
                        double dSweepingInterval = axisX.m_dMaximum - axisX.m_dMinimum;
                        // Sweeping gap length
                        double dSweepingGap = axisX.m_dSweepingGapPercents * dSweepingInterval / 100.0;
                        // If sweeping gap would be visible or not
                        if (axisX.m_dScrollPos > axisX.m_dMaximum - dSweepingGap)
                            iTotalViewPartCount = 2;
                    }

                    // One part: the axis is drawn once over its own minimum to maximum with the
                    // clip cleared. The view-part index is 0 of 1.
                    if (iTotalViewPartCount == 1)
                    {
                        // Only one view part
                        // Update scissors' rectangle
                        m_rdGDI.SetClipRect(GDIRectFEmpty);
                        // Each view part gets its own temporary list. It is drawn straight away
                        // and cleared before the next step, so it never mixes with the shared
                        // lists.
                        List<BatchTextDrawItem> firstGraphics = new List<BatchTextDrawItem>();
                        // Draw one view part
                        DrawAxisX(axisX, 0, 1, fAxisCoordinate, m_viewXY.m_drawRoundGraphRect.Height, 0,
                            axisX.m_dMinimum, axisX.m_dMaximum,
                            bCalcEvenPointDistances, bUseSlidingLabels, true, bPreserveUpperGraphics, true, ref firstGraphics, ref graphics3DEntityList, ref backgroundFreehandImageSeries, null);
                        // Add points to image
                        if (firstGraphics.Count > 0)
                        {
                            m_rdGDI.DrawTexts(firstGraphics);
                        }
                        // Add background shapes
                        if (0 < backgroundLineSeries.Count)
                        {
                            // Adds to the moused title list whatever backgroundLineSeries holds at
                            // this point. No DrawAxisX call in this branch passes that list, so it
                            // is either empty here or still holds items added earlier in the loop.
                            m_viewXY.m_listMousedXAxisTitles.AddRange(backgroundLineSeries);
                        }
                        firstGraphics.DisposeAllAndClear();
                    }
                    else // Sweeping part
                    {
                        // Calculate sweeping gap position
                        // Interval length
                        double dInterval = axisX.m_dMaximum - axisX.m_dMinimum;
                        // Sweeping gap length
                        double dSweepingGap = axisX.m_dSweepingGapPercents * dInterval / 100.0;
                        // Current sweeping gap position
                        double dGapPos = axisX.m_dScrollPos - dInterval + dSweepingGap;
                        // view allignment
                        int iAlign = MathRoutines.RoundToInt((m_iClientSizeW - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight) * axisX.m_dSweepingGapPercents / 100.0);
                        // Two parts: dGapPos is where the gap sits in value space, and iAlign is
                        // the gap width in pixels, taken as the same percentage of the width
                        // between the margins. Example: scroll 12, interval 10 and gap 1 give
                        // dGapPos 3. A client width of 1000 with margins of 50 and a 10 % gap
                        // gives iAlign round(900 × 10 / 100) = 90.
                        RectangleRD rdViewRectangle = m_viewXY.m_drawRoundGraphRect;
                        // Update rectangle (left part)
                        if (axisX.m_bReversed)
                        {
                            // For a reversed axis, the mudcp rectangle starts one pixel left of
                            // the graph rectangle and reaches to the gap position, less the left
                            // margin. For a normal axis, it starts at the gap position and runs to
                            // the right margin plus one pixel.
                            axisX.mudcp.X = rdViewRectangle.X - 1;
                            axisX.mudcp.Width = MathRoutines.RoundToInt(axisX.mtyav(dGapPos, false, null) - m_viewXY.m_iMarginLeft);
                        }
                        else
                        {
                            axisX.mudcp.X = MathRoutines.RoundToInt(axisX.mtyav(dGapPos, false, null));
                            axisX.mudcp.Width = m_iClientSizeW - m_viewXY.m_iMarginRight - axisX.mudcp.X + 1;
                        }
                        // A zero or negative width means the gap position leaves no room for this
                        // part, so nothing is drawn into mudcp.
                        if (axisX.mudcp.Width > 0.0)
                        {
                            // Update rectangle (height + y)
                            axisX.mudcp.Y = 0;
                            // The clip spans the full client height, so only the horizontal extent
                            // limits this part.
                            axisX.mudcp.Height = m_iClientSizeH;
                            // Lower area background image
                            List<BatchTextDrawItem> secondGraphics = new List<BatchTextDrawItem>();

                            // The first DrawAxisX call of the two-part case uses index 0 of 2 and
                            // the unshifted range. Its background items go into
                            // backgroundLineSeries, not the freehand list.
                            m_rdGDI.SetClipRect(axisX.mudcp);
                            // Draw lower area background
                            DrawAxisX(axisX, 0, iTotalViewPartCount, fAxisCoordinate, m_viewXY.m_drawRoundGraphRect.Height, 0,
                                axisX.m_dMinimum, axisX.m_dMaximum,
                                bCalcEvenPointDistances, bUseSlidingLabels, true,
                                bPreserveUpperGraphics, true, ref secondGraphics, ref graphics3DEntityList, ref backgroundLineSeries, null);
                            // Add points to image
                            if (secondGraphics.Count > 0)
                            {
                                // The rectangle is widened only while its items are drawn: for a
                                // reversed axis it runs from 0 to the old right edge, otherwise to
                                // the client's right edge. Afterwards the saved integer X and
                                // width are written back, so mudcp keeps the narrower rectangle
                                // computed above.
                                int iOriginalWidth = (int)axisX.mudcp.Width;
                                int iOriginalX = (int)axisX.mudcp.X;
                                if (axisX.m_bReversed)
                                {
                                    axisX.mudcp.Width = m_viewXY.m_iMarginLeft + iOriginalWidth;
                                    axisX.mudcp.X = 0;
                                }
                                else
                                {
                                    axisX.mudcp.Width = m_iClientSizeW - iOriginalX;
                                }
                                // Make sure that Direct2D->Direct3D stretching will not cut-off lines
                                m_rdGDI.SetClipRect(axisX.mudcp);
                                m_rdGDI.DrawTexts(secondGraphics);
                                axisX.mudcp.X = iOriginalX;
                                axisX.mudcp.Width = iOriginalWidth;
                            }
                            // Reveret scissors rectangle to default
                            m_rdGDI.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
                            secondGraphics.DisposeAllAndClear();
                        }
                        // Second Area
                        // Update rectangle (left part)
                        Boolean bSecondGraphicsLeftIsValid = false;
                        // The second area is bounded by the pixel position of the scroll position
                        // minus one interval. bSecondGraphicsLeftIsValid records whether the
                        // iAlign-based width was used. That flag later decides whether the
                        // rectangle may be widened for drawing.
                        if (axisX.m_bReversed)
                        {
                            int iLocation = MathRoutines.RoundToInt((float)axisX.mtyav(axisX.m_dScrollPos - dInterval, false, null));
                            axisX.mudcq.X = iLocation;
                            // Reversed: if the boundary, less the gap width, falls left of the
                            // view, the width is the view width minus iAlign. Otherwise the
                            // rectangle runs from the boundary to the view's right edge.
                            if (iLocation - iAlign < rdViewRectangle.Left)
                            {
                                axisX.mudcq.Width = rdViewRectangle.Right - rdViewRectangle.Left - iAlign;
                                bSecondGraphicsLeftIsValid = true;
                            }
                            else
                            {
                                axisX.mudcq.Width = rdViewRectangle.Right - iLocation;
                            }
                        }
                        else
                        {
                            int iLocation = MathRoutines.RoundToInt((float)axisX.mtyav(axisX.m_dScrollPos - dInterval, false, null));
                            // Normal: if the boundary plus the gap width passes the right margin,
                            // the width is the space between the margins minus iAlign, and X is
                            // left as it was. Otherwise the rectangle runs from one pixel left of
                            // the view to the boundary. Example: boundary 500 with iAlign 90 and a
                            // right limit of 950 stays in the else case, so the width is 500 − X.
                            if (iLocation + iAlign > m_iClientSizeW - m_viewXY.m_iMarginRight)
                            {
                                axisX.mudcq.Width = m_iClientSizeW - iAlign - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight;
                                bSecondGraphicsLeftIsValid = true;
                            }
                            else
                            {
                                axisX.mudcq.X = rdViewRectangle.X - 1;
                                axisX.mudcq.Width = iLocation - axisX.mudcq.X;
                            }
                        }
                        // The second part is drawn as view part 1 of 2, with the value range
                        // shifted up by one interval. Example: 0..10 becomes 10..20, so values
                        // past the maximum land in this part.
                        if (axisX.mudcq.Width > 0.0)
                        {
                            // Lower area background image
                            List<BatchTextDrawItem> graphics3DEntitySecond = new List<BatchTextDrawItem>();
                            // Update rectangle (height + y)
                            axisX.mudcq.Y = 0;
                            axisX.mudcq.Height = m_iClientSizeH;
                            m_rdGDI.SetClipRect(axisX.mudcq);
                            // Draw upper area background
                            DrawAxisX(axisX, 1, iTotalViewPartCount, fAxisCoordinate, m_viewXY.m_drawRoundGraphRect.Height, 0,
                                axisX.m_dMinimum + dInterval, axisX.m_dMaximum + dInterval,
                                bCalcEvenPointDistances, bUseSlidingLabels, true,
                                bPreserveUpperGraphics, true,
                                ref graphics3DEntitySecond, ref graphics3DEntityList, ref backgroundFreehandImageSeries, null);
                            // Add points to image
                            if (graphics3DEntitySecond.Count > 0)
                            {
                                // The same temporary widening as for the first part, but only when
                                // the iAlign width was not used. The saved X and width are written
                                // back after drawing.
                                int iOriginalWidth = (int)axisX.mudcq.Width;
                                int iOriginalX = (int)axisX.mudcq.X;
                                if (axisX.m_bReversed)
                                {
                                    if (!bSecondGraphicsLeftIsValid) axisX.mudcq.Width = m_iClientSizeW - iOriginalX;
                                }
                                else
                                {
                                    if (!bSecondGraphicsLeftIsValid)
                                    {
                                        axisX.mudcq.X = 0;
                                        axisX.mudcq.Width = m_viewXY.m_iMarginLeft + iOriginalWidth;
                                    }
                                }
                                m_rdGDI.SetClipRect(axisX.mudcq);
                                // Make sure that Direct2D->Direct3D stretching will not cut-off lines
                                m_rdGDI.DrawTexts(graphics3DEntitySecond);
                                axisX.mudcq.X = iOriginalX;
                                axisX.mudcq.Width = iOriginalWidth;
                            }
                            // Reveret scissors rectangle to default
                            m_rdGDI.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
                            // This temporary list belongs to the second part only and is cleared
                            // before the next axis.
                            graphics3DEntitySecond.DisposeAllAndClear();
                        }
                    }
                }
                else // Standard
                {
                    // Standard mode: mudcp is set to the inside graph rectangle and the clip is
                    // cleared. Either one DrawAxisX call covers the whole range, or one call is
                    // made for each visible scale-break range.
                    axisX.mudcp = m_viewXY.m_drawRoundGraphRectInside;

                    List<BatchTextDrawItem> graphics = new List<BatchTextDrawItem>();
                    m_rdGDI.SetClipRect(RectangleRD.Empty);
                    // Scale-break path: there must be at least one range in ListVisibleRangePage0.
                    // Each range is drawn separately with its own minimum, maximum and break
                    // object, and all of them go into the same graphics list.
                    if (axisX.m_drawingSettings?.ListVisibleRangePage0 != null && 0 < axisX.m_drawingSettings?.ListVisibleRangePage0.Count)
                    {
                        for (int iBreakIndex = 0; iBreakIndex < axisX.m_drawingSettings.ListVisibleRangePage0.Count; iBreakIndex++)
                        {
                            var scaleBreakConstant = axisX.m_drawingSettings.ListVisibleRangePage0[iBreakIndex];
                            // mudcr is set to the current range index before each DrawAxisX call,
                            // so the axis holds the index of the range being drawn during that
                            // call.
                            axisX.mudcr = iBreakIndex;
                            DrawAxisX(axisX, 0, 1, fAxisCoordinate, m_viewXY.m_drawRoundGraphRect.Height, 0,
                            scaleBreakConstant.Minimum,
                            scaleBreakConstant.Maximum,
                            bCalcEvenPointDistances,
                            bUseSlidingLabels,
                            _bBackgroundLineSeriesAdded, bPreserveUpperGraphics,
                            true, ref graphics, ref graphics3DEntityList, ref backgroundFreehandImageSeries, scaleBreakConstant);
                        }

                        float shiftAmount = 0f, dummy = 0;
                        ScaleBreak selectedbreak = null;
                        ScaleBreak secondBreak = null;
                        // mudei fills the two break references and the two floats by ref. Only
                        // selectedbreak is used here, and break marks are drawn for it unless it
                        // is null or its style is None.
                        axisX.mudei(ref selectedbreak, ref secondBreak, ref shiftAmount, ref dummy);

                        if (selectedbreak != null && selectedbreak.m_style != AxisRangeGapStyle.None)
                        {
                            Draw2DBreaks(axisX, null, selectedbreak);
                        }
                    }
                    else
                    {
                        // Without visible ranges, the axis is drawn once from m_dMinimum to
                        // m_dMaximum with no break object.
                        DrawAxisX(axisX, 0, 1, fAxisCoordinate, m_viewXY.m_drawRoundGraphRect.Height, 0, axisX.m_dMinimum, axisX.m_dMaximum, bCalcEvenPointDistances, bUseSlidingLabels,
                            _bBackgroundLineSeriesAdded, bPreserveUpperGraphics, true, ref graphics, ref graphics3DEntityList, ref backgroundFreehandImageSeries, null);
                    }
                    // The clip is cleared again before drawing, so the collected items are drawn
                    // without a clip.
                    m_rdGDI.SetClipRect(RectangleRD.Empty);
                    if (graphics.Count > 0)
                        m_rdGDI.DrawTexts(graphics);
                    if (0 < backgroundFreehandImageSeries.Count)
                    {
                        m_viewXY.m_listMousedXAxisTitles.AddRange(backgroundFreehandImageSeries);
                    }
                    graphics.DisposeAllAndClear();
                }
                // When restore is requested, alignments and label positions are copied back from
                // the saved lists at this axis index. The title, units and tick-style lists are
                // used only when they are non-empty and the target object exists. The label
                // position and alignment lists are indexed without a count check, so they must
                // hold an entry for every visible axis.
                if (m_bRestoreXAxisProperties)
                {
                    if (m_listXAxisOriginalTitleVerticalAligns.Count != 0 && axisX.m_title != null)
                    {
                        // Set back after Synchronized view step
                        axisX.m_title.m_enumVertAlign = m_listXAxisOriginalTitleVerticalAligns[iAxisIndex];
                    }
                    if (m_listXAxisOriginalUnitsVerticalAligns.Count != 0 && axisX.m_units != null)
                    {
                        // Set back after Synchronized view step
                        axisX.m_units.m_enumVertAlign = m_listXAxisOriginalUnitsVerticalAligns[iAxisIndex];
                    }
                    axisX.m_enumLabelsPos = m_listXAxisOriginalLabelPos[iAxisIndex];
                    axisX.m_enumAlignment = m_listXAxisOriginalVerticalAligns[iAxisIndex];
                    if (m_listXAxisOriginalMajorTickStyleAlingments.Count != 0 && axisX.m_majorTickStyle != null)
                    {
                        axisX.m_majorTickStyle.m_enumAlignment = m_listXAxisOriginalMajorTickStyleAlingments[iAxisIndex];
                    }
                    if (m_listXAxisOriginalMinorTickStyleAlingments.Count != 0 && axisX.m_minorTickStyle != null)
                    {
                        axisX.m_minorTickStyle.m_enumAlignment = m_listXAxisOriginalMinorTickStyleAlingments[iAxisIndex];
                    }
                }
                // Release draw list of current axis
                axisX.FreeDrawData();
            }
            // Revert scissors rectangle to default
            m_rdGDI.SetClipRect(GDIRectFEmpty);
            if (graphics3DEntityList.Count > 0)
            {
                m_rdGDI.DrawTexts(graphics3DEntityList);
            }
            graphics3DEntityList.DisposeAllAndClear();
            m_rdGDI.SetClipRect(rectPrevious);
        }
        /// <summary>
        /// Private method for drawing cursor lines.
        /// </summary>
        private void DrawCursors(AxisX xAxis,
            double dMin, double dMax, bool behind, int nViewPartIndex
            )
        {
            // DrawCursors: a null or empty cursor list returns at once. Cursors are visited from
            // the last to the first, and only those whose m_bBehind matches the behind argument
            // are handled in this call.
            int cursorCnt = m_viewXY.m_listCursors?.Count ?? 0;
            if (cursorCnt < 1) return;
            for (int cursorPosInList = cursorCnt - 1; 0 <= cursorPosInList; cursorPosInList--)
            {
                LineSeriesCursor cursor = m_viewXY.m_listCursors[cursorPosInList];
                if (cursor.m_bBehind == behind)
                {
                    // Validate
                    cursor.SetSubNodeOwners(m_viewXY);
                    // A cursor with no axis but with a non-negative assignment index is bound to
                    // the X axis at that index. An index beyond the list leaves the axis null, and
                    // a cursor with a null axis then never matches xAxis below.
                    if (cursor != null && cursor.m_iAssignXAxisIndex >= 0 && cursor.m_axisX == null)
                    {
                        if (cursor.m_iAssignXAxisIndex < (m_viewXY.m_listXAxes?.Count ?? 0))
                        {
                            cursor.m_axisX = m_viewXY.m_listXAxes[cursor.m_iAssignXAxisIndex];
                        }
                    }
                    // Is Visible / axis OK
                    List<PointInt> scatterPointPositions = new List<PointInt>();
                    if (cursor.Visible && cursor.m_axisX == xAxis)
                    {
                        // Main drawing
                        float fCoordForDataAnalysis = 0f;
                        float fCoord = 0F;
                        // Both branches map the cursor's X value to a pixel over the dMin..dMax
                        // range passed in. The dragged case reads the mapping from the cursor's
                        // own axis, which at this point is the same object as xAxis.
                        if (cursor.m_bDraggedByUser)
                        {
                            fCoord = cursor.m_axisX.mtyav(cursor.m_dXValue, dMin, dMax);
                        }
                        else
                        {
                            fCoord = xAxis.mtyav(cursor.m_dXValue, dMin, dMax);
                        }
                        // The first pixel is kept for the series solvers. fCoord itself may still
                        // be moved to a scale-break edge below.
                        fCoordForDataAnalysis = fCoord;
                        // A NaN pixel on an axis where mudds reports true for this view part is
                        // moved to the nearer edge of the break that mudek returns. Example: begin
                        // 5, end 8 and value 6 give distances 1 and 2, so the begin edge is used.
                        // A tie goes to the end edge.
                        if (ChartTools.IsNaN(fCoord) && (cursor.m_axisX.mudds(nViewPartIndex)))
                        {
                            // X2CPointX is in scalebreak
                            ScaleBreak breakCoords = cursor.m_axisX.mudek(cursor.m_dXValue);
                            if (breakCoords != null)
                            {
                                if (Math.Abs(breakCoords.m_dBegin - cursor.m_dXValue) < Math.Abs(breakCoords.m_dEnd - cursor.m_dXValue))
                                {
                                    fCoord = cursor.m_axisX.mtyav(breakCoords.m_dBegin, false, null);
                                }
                                else
                                {
                                    fCoord = cursor.m_axisX.mtyav(breakCoords.m_dEnd, false, null);
                                }
                            }
                        }
                        // A value that still has no pixel skips the rest of this cursor, including
                        // the rebuild of its outline rectangles. Rectangles from an earlier draw
                        // stay in the list.
                        if (ChartTools.IsNaN(fCoord))
                            continue;
                        // Tracking runs for hair-cross and point-tracking styles, or whenever
                        // snapping is on. The clip is limited to the graph rectangle while
                        // tracking and is put back at the end of this block.
                        if (cursor.m_enumStyle == CursorStyle.HairCrossTracking || cursor.m_enumStyle == CursorStyle.PointTracking || cursor.m_bSnapToPoints)
                        {
                            // Find yValue for result box
                            System.Collections.Generic.IList<PointLineSeriesBase> allDataSeries = m_viewXY.GetAllLineSeries();
                            RectangleRD prevRectangle = m_rdGDI.GetClipRect();
                            m_rdGDI.SetClipRect(m_viewXY.m_drawRoundGraphRect);
                            bool bHasOverlappingPoint = false;
                            // These values are shared by ref across every TrackCursorOnSeries and
                            // block-series call for this cursor. Each series is therefore compared
                            // against the best match found so far, not judged on its own.
                            double dBestMatchSqureDistance = 0;
                            double dCursorXValue = cursor.m_dXValue;
                            double dBestMatchValue = 0;
                            bool bValidPoints = false;
                            foreach (PointLineSeriesBase currentSeries in allDataSeries)
                            {
                                // A line series is tracked only if it is visible, has cursor
                                // tracking enabled and belongs to xAxis. When TrackLineSeries is
                                // null, every such series passes.
                                if (currentSeries.m_bVisible && currentSeries.m_bEnableCursorTracking && currentSeries.m_axisX == xAxis)
                                {
                                    if (cursor.TrackLineSeries?.Invoke(currentSeries as ITrackable) ?? true)
                                    {
                                        var currSeriesTargetVaLueCoord = fCoord;
                                        LineSeriesCoordinateSolveResult lineSeriesSolveResult = new LineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
                                        {
                                            // When SolveYValue is set and returns a value, that
                                            // result is used, and an OK status replaces the target
                                            // pixel with its NearestX. When it is null or returns
                                            // nothing, high-low and progressive series solve at
                                            // the unshifted pixel. Freeform series keep the
                                            // NoPointsFound result.
                                            var res = cursor.SolveYValue?.Invoke(currentSeries as ITrackable);
                                            if (res.HasValue)
                                            {
                                                lineSeriesSolveResult = res.Value;
                                                if (lineSeriesSolveResult.SolveStatus == LineSeriesSolveStatus.OK)
                                                {
                                                    currSeriesTargetVaLueCoord = lineSeriesSolveResult.NearestX;
                                                }
                                            }
                                            else
                                            {
                                                if (currentSeries is FreeformPointLineSeries)
                                                {
                                                    // No additional actions from solveStatus (yet).
                                                }
                                                else if (currentSeries is HighLowSeriesBase)
                                                {
                                                    lineSeriesSolveResult = ((ISingleLineSeriesSolveResultReturningSeries)(currentSeries as HighLowSeriesBase)).SolveYCoordAtXCoord(fCoordForDataAnalysis, false);
                                                }
                                                else if (currentSeries is ProgressiveSingleLineSeriesBase)
                                                {
                                                    lineSeriesSolveResult = ((ISingleLineSeriesSolveResultReturningSeries)(currentSeries as ProgressiveSingleLineSeriesBase)).SolveYCoordAtXCoord(fCoordForDataAnalysis, false);
                                                }
                                            }
                                        }
                                        // Only targets inside the X margins count. One such series
                                        // sets bValidPoints, and that flag keeps the cursor from
                                        // being skipped below even if its own pixel lies outside
                                        // the margins.
                                        if (!IsOutSideXMargins(currSeriesTargetVaLueCoord))
                                        {
                                            bValidPoints = true;
                                            DigitalLineSeriesCoordinateSolveResult digitalSolveResult = new DigitalLineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
                                            TrackCursorOnSeries(xAxis, dMin, dMax, cursor, scatterPointPositions,
                                                ref bHasOverlappingPoint, ref dBestMatchSqureDistance, dCursorXValue, ref dBestMatchValue, currentSeries, currentSeries.m_lineStyle.m_color,
                                                ref currSeriesTargetVaLueCoord, ref lineSeriesSolveResult, ref digitalSolveResult, true);
                                        }
                                    }
                                }
                            }
                            // Sample-data block, lite line and digital line series are gathered
                            // into one MultiList and handed to the block-series highlighter with
                            // the same shared best-match state.
                            MultiList<BlockSeriesBase> blockSeriesList = new MultiList<BlockSeriesBase>(m_viewXY.m_listSampleDataBlockSeries);
                            blockSeriesList.Add(m_viewXY.m_listLiteLineSeries);
                            blockSeriesList.Add(m_viewXY.m_listDigitalLineSeries);
                            foreach (BlockSeriesBase currentSeries in blockSeriesList)
                            {
                                DrawCursorHighlightPointFromBlockSeries(xAxis, dMin, dMax, cursor, scatterPointPositions, fCoord, ref bHasOverlappingPoint, ref dBestMatchSqureDistance, dCursorXValue, ref dBestMatchValue,
                                    currentSeries, false);
                            }
                            IList<HighLowSeriesBase> allHighLowSeries = m_viewXY.GetAllHighLowSeries();
                            foreach (HighLowSeriesBase currentSeries in allHighLowSeries)
                            {
                                if (currentSeries.m_bVisible && currentSeries.m_bEnableCursorTracking && currentSeries.m_axisX == xAxis)
                                {
                                    // High-low series: the same SolveYValue rule applies. The
                                    // fallback casts the series to the solver interface, and only
                                    // an OK result is drawn.
                                    var currSeriesTargetVaLueCoord = fCoord;
                                    var currProgressiveSeriesSolver = currentSeries as ISingleLineSeriesSolveResultReturningSeries;
                                    LineSeriesCoordinateSolveResult solveRes = new LineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
                                    {
                                        var res = cursor.SolveYValue?.Invoke(currentSeries);
                                        if (res.HasValue)
                                        {
                                            solveRes = res.Value;
                                            if (solveRes.SolveStatus == LineSeriesSolveStatus.OK)
                                            {
                                                currSeriesTargetVaLueCoord = solveRes.NearestX;
                                            }
                                        }
                                        else
                                        {
                                            solveRes = currProgressiveSeriesSolver.SolveYCoordAtXCoord(fCoordForDataAnalysis, false);
                                        }
                                    }
                                    if (solveRes.SolveStatus == LineSeriesSolveStatus.OK)
                                    {
                                        bool bEnableCrosshairCentering = false;
                                        // Snapping moves the target to the nearest data X. Without
                                        // snapping, a result with exactly one point sets
                                        // centering, which makes CalculateYCoordinate give yHigh
                                        // and yLow for the crosshair and point positions.
                                        if (cursor.m_bSnapToPoints)
                                        {
                                            currSeriesTargetVaLueCoord = solveRes.NearestX;
                                        }
                                        else if (solveRes.PointCount == 1)
                                        {
                                            // We have to center crosshair if only one point is in the range
                                            bEnableCrosshairCentering = true;
                                        }
                                        if (!IsOutSideXMargins(currSeriesTargetVaLueCoord))
                                        {
                                            bValidPoints = true;
                                            LineSeriesCoordinateSolveResult lineSeriesSolveResult = solveRes;
                                            float yHigh = 0f, yLow = 0f;
                                            currentSeries.CalculateYCoordinate(ref currSeriesTargetVaLueCoord, lineSeriesSolveResult, bEnableCrosshairCentering,
                                                ref yHigh, ref yLow, dMin, dMax);
                                            // Hair cross: the height is 1 pixel when thin, or the
                                            // cursor line width otherwise. With colour mixing, the
                                            // colour is a 40 gradient step from the cursor colour
                                            // toward the series colour. Each horizontal line spans
                                            // the client width between the left and right margins.
                                            if (cursor.m_enumStyle == CursorStyle.HairCrossTracking)
                                            {
                                                {
                                                    float currSeriesHaircrossCoord = 0;
                                                    // New Haircross colouring
                                                    float hairCrossWidthCurr = 1f;
                                                    if (cursor.m_bThinHairCross) hairCrossWidthCurr = 1f;
                                                    else hairCrossWidthCurr = (float)cursor.m_lineStyle.m_dWidth;
                                                    ColorRD hairCrossColorCurr;
                                                    if (cursor.m_bHairCrossColorMixing)
                                                        hairCrossColorCurr = cursor.m_lineStyle.m_color.CalculateGradient(currentSeries.m_lineStyle.m_color, 40);
                                                    else hairCrossColorCurr = cursor.m_lineStyle.m_color;
                                                    // Area series get one line at CoordTop less half a
                                                    // pixel, also less half the width when thick.
                                                    // Example: width 3 and CoordTop 100 give Y 98.5, so
                                                    // the 3-pixel band covers 98.5 to 101.5. With
                                                    // centering, yHigh less half a pixel is used
                                                    // instead.
                                                    if (currentSeries is AreaSeries)
                                                    {
                                                        if (cursor.m_bThinHairCross)
                                                            currSeriesHaircrossCoord = lineSeriesSolveResult.CoordTop - 0.5f;
                                                        else
                                                            currSeriesHaircrossCoord = lineSeriesSolveResult.CoordTop - 0.5f - hairCrossWidthCurr / 2; // Point positioned at pixel center
                                                        if (bEnableCrosshairCentering)
                                                            currSeriesHaircrossCoord = yHigh - 0.5f;

                                                        RectangleRD hairRect = new RectangleRD(m_viewXY.m_iMarginLeft, currSeriesHaircrossCoord, m_iClientSizeW - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight, hairCrossWidthCurr);
                                                        m_rdGDI.FillRectangle(hairRect, hairCrossColorCurr);
                                                    }
                                                    else
                                                    {
                                                        // Other high-low series get two lines: CoordTop then
                                                        // CoordBottom, or yLow then yHigh when centering.
                                                        // The thick variants are moved up by half the width
                                                        // so the band is centred on the value.
                                                        if (bEnableCrosshairCentering)
                                                        {
                                                            if (cursor.m_bThinHairCross)
                                                                currSeriesHaircrossCoord = yLow;
                                                            else
                                                                currSeriesHaircrossCoord = yLow - hairCrossWidthCurr / 2;
                                                        }
                                                        else
                                                        {
                                                            if (cursor.m_bThinHairCross)
                                                                currSeriesHaircrossCoord = lineSeriesSolveResult.CoordTop;
                                                            else
                                                                currSeriesHaircrossCoord = lineSeriesSolveResult.CoordTop - hairCrossWidthCurr / 2; // Point positioned at pixel center
                                                        }
                                                        RectangleRD hairRect = new RectangleRD(m_viewXY.m_iMarginLeft, currSeriesHaircrossCoord, m_iClientSizeW - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight, hairCrossWidthCurr);
                                                        m_rdGDI.FillRectangle(hairRect, hairCrossColorCurr);
                                                        if (bEnableCrosshairCentering)
                                                        {
                                                            if (cursor.m_bThinHairCross)
                                                                currSeriesHaircrossCoord = yHigh;
                                                            else
                                                                currSeriesHaircrossCoord = yHigh - hairCrossWidthCurr / 2;
                                                        }
                                                        else
                                                        {
                                                            if (cursor.m_bThinHairCross)
                                                                currSeriesHaircrossCoord = lineSeriesSolveResult.CoordBottom;
                                                            else
                                                                currSeriesHaircrossCoord = lineSeriesSolveResult.CoordBottom - hairCrossWidthCurr / 2; // Point positioned at pixel center
                                                        }
                                                        hairRect.Y = currSeriesHaircrossCoord;
                                                        m_rdGDI.FillRectangle(hairRect, hairCrossColorCurr);
                                                    }
                                                }
                                            }
                                            else if (cursor.m_enumStyle == CursorStyle.PointTracking)
                                            {
                                                // Point tracking: a HighLowSeries adds a point at
                                                // CoordBottom, or yHigh when centering. Every
                                                // high-low series then adds a point at CoordTop, or
                                                // yLow when centering. Both points use the target
                                                // pixel truncated to int.
                                                float fLeftY = lineSeriesSolveResult.CoordBottom;

                                                // HighLow's upper dot
                                                if (currentSeries is HighLowSeries)
                                                {
                                                    if (bEnableCrosshairCentering) fLeftY = yHigh;
                                                    scatterPointPositions.Add(new PointInt((int)currSeriesTargetVaLueCoord, (int)fLeftY));
                                                }

                                                if (bEnableCrosshairCentering) fLeftY = yLow;
                                                else fLeftY = lineSeriesSolveResult.CoordTop;

                                                scatterPointPositions.Add(new PointInt((int)currSeriesTargetVaLueCoord, (int)fLeftY));
                                            }
                                        }
                                    }
                                }
                            }
                            // If no series gave a point inside the margins and the cursor pixel is
                            // also outside them, the clip is put back and the cursor is skipped
                            // without drawing its line.
                            if (!bValidPoints && IsOutSideXMargins(fCoord))
                            {
                                m_rdGDI.SetClipRect(prevRectangle);
                                continue;
                            }
                            m_rdGDI.SetClipRect(prevRectangle);
                        }
                        // Cursors

                        // Draw line
                        int cursorTop = 0, cursorHeight = m_iClientSizeH;
                        // A full-height cursor spans the whole client height from 0. Otherwise it
                        // spans the graph rectangle height, starting at the top margin.
                        if (!cursor.m_bFullHeight)
                        {
                            cursorTop = m_viewXY.m_iMarginTop;
                            cursorHeight = (int)m_viewXY.m_drawRoundGraphRect.Height;
                        }
                        // The line's area is centred on the pixel. Example: fCoord 200.3 with
                        // width 3 gives round(200.3 − 1.5 + 0.5) = 199, and the line is drawn at X
                        // 199 + 1.5 = 200.5.
                        int iLeft = MathRoutines.RoundToInt(fCoord - cursor.m_lineStyle.m_dWidth / 2.0 + 0.5);
                        cursor.m_rectArea = new RectangleRD(iLeft, cursorTop, (float)(cursor.m_lineStyle.m_dWidth), cursorHeight);
                        // Simple highlight mixes the line colour 50 % with white at the same
                        // alpha. Blink mixes it with m_colorBlinkGradient and increments m_iActiveEffectCount on every draw of a
                        // highlighted cursor.
                        if (cursor.IsHighlighted())
                        {
                            ColorRD highLightColor = cursor.m_lineStyle.m_color;
                            // Highlight colour: Simple mixes the line colour 50 % with white at
                            // the same alpha. Blink mixes it 50 % with m_colorBlinkGradient and
                            // counts one active effect each time a highlighted cursor is drawn.
                            // Any other highlight value keeps the plain line colour.
                            if (cursor.m_mouseHighlight == Highlight.Simple)
                            {
                                highLightColor = cursor.m_lineStyle.m_color.CalculateGradient(
                                    ColorRD.FromArgb(cursor.m_lineStyle.m_color.A, ColorRD.White), 50);
                            }
                            else if (cursor.m_mouseHighlight == Highlight.Blink)
                            {
                                m_iActiveEffectCount++;
                                highLightColor = cursor.m_lineStyle.m_color.CalculateGradient(m_colorBlinkGradient, 50);
                            }
                            // The highlighted line uses a new style that copies the cursor's
                            // pattern, width and anti-aliasing with only the colour changed. That
                            // style is disposed right after drawing, and the cursor's own style is
                            // left untouched.
                            LineStyle highlightCursorLineStyle = new LineStyle(null) { m_color = highLightColor, m_enumAntiAliasing = cursor.m_lineStyle.m_enumAntiAliasing, m_enumJointMitering = cursor.m_lineStyle.m_enumJointMitering, m_enumPattern = cursor.m_lineStyle.m_enumPattern, m_dWidth = cursor.m_lineStyle.m_dWidth, m_iPatternScale = cursor.m_lineStyle.m_iPatternScale };
                            float fLineXCoord = (float)(cursor.m_rectArea.Left + cursor.m_lineStyle.m_dWidth / 2);
                            RenderPrimitive drawLine = m_rdGDI.CreateLine(
                                new PointFloat[] {
                                new PointFloat(fLineXCoord, cursor.m_rectArea.Top),
                                new PointFloat(fLineXCoord, cursor.m_rectArea.Bottom)
                                }.ToRenderingType()
                                , true, highlightCursorLineStyle, false);
                            m_rdGDI.DrawPrimitive(drawLine, true);
                            highlightCursorLineStyle.Dispose();
                            if (cursor.m_enumStyle == CursorStyle.PointTracking)
                            {
                                // Point markers are clipped to the graph rectangle, and the clip
                                // saved just before is put back after them.
                                RectangleRD _scissorsRectOld = m_rdGDI.GetClipRect();
                                m_rdGDI.SetClipRect(m_viewXY.m_drawRoundGraphRect);
                                {
                                    // The cursor's marker colours are lightened 50 % toward white
                                    // and its tint is set to gray only while the markers are
                                    // drawn. All five values are then restored, because
                                    // m_pointStyle belongs to the cursor and is reused on later
                                    // draws.
                                    ColorRD oldPrimary = cursor.m_pointStyle.m_color1RD,
                                    oldPrimaryOutline = cursor.m_pointStyle.m_color2RD,
                                    oldSecondary = cursor.m_pointStyle.m_color3RD,
                                    oldSecondaryOutline = cursor.m_pointStyle.m_colorBorderRD,
                                    oldBackground = cursor.m_pointStyle.m_colorBitmapImageTintRD;
                                    cursor.m_pointStyle.m_color1RD = cursor.m_pointStyle.m_color1RD.CalculateGradient(
                                        ColorRD.FromArgb(cursor.m_pointStyle.m_color1RD.A, ColorRD.White), 50);
                                    cursor.m_pointStyle.m_color2RD = cursor.m_pointStyle.m_color2RD.CalculateGradient(
                                        ColorRD.FromArgb(cursor.m_pointStyle.m_color2RD.A, ColorRD.White), 50);
                                    cursor.m_pointStyle.m_color3RD = cursor.m_pointStyle.m_color3RD.CalculateGradient(
                                        ColorRD.FromArgb(cursor.m_pointStyle.m_color3RD.A, ColorRD.White), 50);
                                    cursor.m_pointStyle.m_colorBorderRD = cursor.m_pointStyle.m_colorBorderRD.CalculateGradient(
                                        ColorRD.FromArgb(cursor.m_pointStyle.m_colorBorderRD.A, ColorRD.White), 50);
                                    cursor.m_pointStyle.m_colorBitmapImageTintRD = ColorRD.Gray;
                                    foreach (PointInt eachPointCoord in scatterPointPositions)
                                    {
                                        m_rdGDI.DrawPointShape(ElvaRo.Common.InternalExtensions.InternalExtensions.ToMarkerSymbolData(cursor.m_pointStyle), eachPointCoord.X, eachPointCoord.Y);
                                    }
                                    cursor.m_pointStyle.m_color1RD = oldPrimary;
                                    cursor.m_pointStyle.m_color2RD = oldPrimaryOutline;
                                    cursor.m_pointStyle.m_color3RD = oldSecondary;
                                    cursor.m_pointStyle.m_colorBorderRD = oldSecondaryOutline;
                                    cursor.m_pointStyle.m_colorBitmapImageTintRD = oldBackground;
                                }
                                m_rdGDI.SetClipRect(_scissorsRectOld);
                            }
                        }
                        else
                        {
                            // Without highlight, the line is drawn with the cursor's own line
                            // style. Markers use the unchanged point style under the same
                            // graph-rectangle clip.
                            float fLineXCoord = (float)(cursor.m_rectArea.Left + cursor.m_lineStyle.m_dWidth / 2);
                            RenderPrimitive drawLine = m_rdGDI.CreateLine(
                                new PointFloat[] {
                                new PointFloat(fLineXCoord, cursor.m_rectArea.Top),
                                new PointFloat(fLineXCoord, cursor.m_rectArea.Bottom)
                                }.ToRenderingType()
                                , true, cursor.m_lineStyle, false);
                            m_rdGDI.DrawPrimitive(drawLine, true);
                            if (cursor.m_enumStyle == CursorStyle.PointTracking)
                            {
                                RectangleRD _scissorsRectOld = m_rdGDI.GetClipRect();
                                m_rdGDI.SetClipRect(m_viewXY.m_drawRoundGraphRect);
                                {
                                    foreach (PointInt eachPointCoord in scatterPointPositions)
                                    {
                                        m_rdGDI.DrawPointShape(ElvaRo.Common.InternalExtensions.InternalExtensions.ToMarkerSymbolData(cursor.m_pointStyle), eachPointCoord.X, eachPointCoord.Y);
                                    }
                                }
                                m_rdGDI.SetClipRect(_scissorsRectOld);
                            }
                        }
                    }
                    // Cursor's scatter point outlines
                    cursor.m_listTrackPointRectangles.Clear();
                    // The outline rectangles are rebuilt from this draw's points: each is the
                    // marker size centred on the point and grown by the border width on every
                    // side. Example: a 10 × 10 marker with border 1 at (50, 80) gives X 44, Y 74,
                    // width 12 and height 12.
                    float fBorderWidth = (float)cursor.m_pointStyle.m_dBorderWidth;
                    foreach (PointInt pointPosition in scatterPointPositions)
                    {
                        RectangleRD rectPointOutline;
                        // Flag shapes move the outline right by half the width plus half the body
                        // thickness and up by half the height. With a body thickness of 2, the
                        // example above becomes X 50 and Y 69.
                        if (cursor.m_pointStyle.m_enumShape == Shape.Flag || cursor.m_pointStyle.m_enumShape == Shape.FlagLightning)
                        {
                            float fFlagOffsetY = (float)(-(cursor.m_pointStyle.m_dHeight / 2));
                            float fFlagOffsetX = (float)((cursor.m_pointStyle.m_dWidth / 2) + (cursor.m_pointStyle.m_dBodyThickness / 2));
                            rectPointOutline = new RectangleRD((float)(pointPosition.X - cursor.m_pointStyle.m_dWidth / 2 - fBorderWidth + fFlagOffsetX),
                                (float)(pointPosition.Y - cursor.m_pointStyle.m_dHeight / 2 - fBorderWidth + fFlagOffsetY),
                                (float)((cursor.m_pointStyle.m_dWidth + 2 * fBorderWidth)),
                                (float)((cursor.m_pointStyle.m_dHeight + 2 * fBorderWidth)));
                        }
                        else
                        {
                            rectPointOutline = new RectangleRD((float)(pointPosition.X - cursor.m_pointStyle.m_dWidth / 2 - fBorderWidth),
                                (float)(pointPosition.Y - cursor.m_pointStyle.m_dHeight / 2 - fBorderWidth),
                                (float)((cursor.m_pointStyle.m_dWidth + 2 * fBorderWidth)),
                                (float)((cursor.m_pointStyle.m_dHeight + 2 * fBorderWidth)));
                        }
                        cursor.m_listTrackPointRectangles.Add(rectPointOutline);
                    }
                }
            }
        }
    }
}

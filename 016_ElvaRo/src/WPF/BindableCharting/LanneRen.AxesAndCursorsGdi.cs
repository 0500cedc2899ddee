/*
 * Draws the X axes and the line-series cursors of the XY view with the GDI renderer. DrawXAxesGDI
 * walks the visible X axes in order and, for each, calls DrawXAxisGDI once per page or visible
 * range. Tick labels, titles and units titles come back in batch lists that are drawn later under
 * a different clip. Sweeping axes are split into an old page and a new page, each drawn under its
 * own clip rectangle stored on the axis. DrawCursorsGDI is called per axis with that axis's value
 * range and page. It places each matching cursor, solves tracked series for hair-cross bars or
 * track points, draws the vertical line, and rebuilds the cursor's track-point hit rectangles.
 * Both methods change the renderer's shared clip rectangle and put back the one they found before
 * returning.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.Views;

namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Draws every visible X axis and then puts back the clip rectangle that was active on
        /// entry. Per axis it picks one of three paths: a sweeping axis drawn as one or two pages,
        /// a non-sweeping axis drawn once per entry of its visible range list, or one draw over the
        /// whole Minimum..Maximum range. Title batches are drawn right after each axis. Vertical
        /// labels are gathered across all axes and drawn once at the end.
        /// </summary>
        private void DrawXAxesGDI()
        {
            // These three flags are fixed here and passed unchanged to every DrawXAxisGDI call
            // below.
            bool barMode = true;
            bool tickLabelsInbetween = false;
            bool limitLabelSpacingToBarSpacing = true;

            // Emptied on each pass so the moused-title list holds only the titles added during
            // this draw.
            m_viewXY.m_listMousedXAxisTitles.Clear();
            // Shared by all axes. Entries are drawn together after the loop, with no clip, and
            // then disposed.
            List<BatchTextDrawItem> createdVertLabels = new List<BatchTextDrawItem>();
            List<BatchTextDrawItem> createdAxisTitles = new List<BatchTextDrawItem>();
            List<BatchTextDrawItem> createdUnitsTitles = new List<BatchTextDrawItem>();
            // Kept so the clip active before the axes were drawn can be restored on the last line
            // of the method.
            RectangleRD origClipRect = m_rdGDI.GetClipRect();
            // Index i addresses m_listVisibleXAxes, m_aXAxisPosition and the m_listXAxisOriginal*
            // lists in parallel, so those must line up per visible axis.
            for (int i = 0; i < m_iVisibleXAxisCount; i++)
            {
                AxisX axisX = m_listVisibleXAxes[i];
                float firstAxisPos = m_aXAxisPosition[i];
                if (axisX != null)
                {
                    axisX.SetSubNodeOwners(m_viewXY);
                }

                // Computed once per axis and passed to every DrawXAxisGDI call for that axis.
                bool transformEnabled = axisX.AllowMouseScaling(m_viewXY);

                if (axisX.m_enumScrollMode == XAxisScrollMode.Sweeping)
                {
                    // Chooses between one page and two. For example, with Minimum 0, Maximum 100
                    // and a 10 % gap, gapWidth is 10. A scroll position of 50 stays on page 1,
                    // while 130 exceeds 90 and selects page 2.
                    int sweepPage = 1;
                    double scaleWidth = axisX.m_dMaximum - axisX.m_dMinimum;
                    double gapWidth = axisX.m_dSweepingGapPercents * scaleWidth / 100.0;
                    if (axisX.m_dScrollPos > axisX.m_dMaximum - gapWidth)
                    {
                        sweepPage = 2;
                    }

                    if (sweepPage == 1)
                    {
                        // Page 1 is a single unclipped draw of the full Minimum..Maximum range.
                        m_rdGDI.SetClipRect(GDIRectFEmpty);

                        List<BatchTextDrawItem> createdAxisTitlesPage1 = new List<BatchTextDrawItem>();
                        DrawXAxisGDI(axisX, 0, sweepPage, firstAxisPos,
                          m_viewXY.m_drawRoundGraphRect.Height, 0, axisX.m_dMinimum, axisX.m_dMaximum,
                          limitLabelSpacingToBarSpacing, transformEnabled, barMode, tickLabelsInbetween, true,
                          ref createdAxisTitlesPage1, ref createdVertLabels, ref createdUnitsTitles, null);
                        if (createdAxisTitlesPage1.Count > 0)
                        {
                            m_rdGDI.DrawRotatedStringBatch(createdAxisTitlesPage1);
                        }
                        if (createdAxisTitles.Count > 0)
                        {
                            m_viewXY.m_listMousedXAxisTitles.AddRange(createdAxisTitles);
                        }

                        // The title items are disposed once drawn, so they are not reused on the
                        // next pass.
                        createdAxisTitlesPage1.DisposeAllAndClear();
                    }
                    else
                    {
                        // Start of the still-visible part of the old page. In the example, scroll
                        // position 130 gives 130 - 100 + 10 = 40, so old-page values 40..100 stay
                        // visible.
                        double sweepPos0 = axisX.m_dScrollPos - scaleWidth + gapWidth;
                        // Gap width in pixels across the plot area between the margins. For
                        // example, an 800-pixel-wide plot area with a 10 % gap gives 80.
                        int clippingWidth = MathRoutines.RoundToInt((m_iClientSizeW - m_viewXY.m_iMarginLeft
                          - m_viewXY.m_iMarginRight) * axisX.m_dSweepingGapPercents / 100.0);

                        RectangleRD roundViewRect = m_viewXY.m_drawRoundGraphRect;

                        // The old page keeps the side of the graph beyond sweepPos0. When
                        // reversed, that is from the graph's left edge up to sweepPos0's
                        // coordinate. Otherwise it runs from that coordinate to the right margin.
                        if (axisX.m_bReversed)
                        {
                            axisX.m_rectClipSweepPage0.X = roundViewRect.X - 1;
                            axisX.m_rectClipSweepPage0.Width = MathRoutines.RoundToInt(axisX.ValueToCoordNonDPI(sweepPos0, false, null) - m_viewXY.m_iMarginLeft);
                        }
                        else
                        {
                            axisX.m_rectClipSweepPage0.X = MathRoutines.RoundToInt(axisX.ValueToCoordNonDPI(sweepPos0, false, null));
                            axisX.m_rectClipSweepPage0.Width = m_iClientSizeW - m_viewXY.m_iMarginRight - axisX.m_rectClipSweepPage0.X + 1;
                        }

                        // When the old page has no visible width, it is not drawn at all.
                        if (axisX.m_rectClipSweepPage0.Width > 0)
                        {
                            // The clip spans the full client height, so labels above and below the
                            // graph area are kept and only the horizontal extent is cut.
                            axisX.m_rectClipSweepPage0.Y = 0;
                            axisX.m_rectClipSweepPage0.Height = m_iClientSizeH;

                            List<BatchTextDrawItem> createdAxisTitlesPage0 = new List<BatchTextDrawItem>();
                            m_rdGDI.SetClipRect(axisX.m_rectClipSweepPage0);
                            DrawXAxisGDI(axisX, 0, sweepPage, firstAxisPos,
                              m_viewXY.m_drawRoundGraphRect.Height, 0, axisX.m_dMinimum, axisX.m_dMaximum,
                              limitLabelSpacingToBarSpacing, transformEnabled, barMode, tickLabelsInbetween, true,
                              ref createdAxisTitlesPage0, ref createdVertLabels, ref createdAxisTitles, null);
                            // Titles can sit outside the data area, so the clip is widened into
                            // the margin on the page's side before drawing them. X and Width are
                            // then set back so the axis field keeps the page's own clip.
                            if (createdAxisTitlesPage0.Count > 0)
                            {
                                int w = (int)axisX.m_rectClipSweepPage0.Width;
                                int x = (int)axisX.m_rectClipSweepPage0.X;

                                if (axisX.m_bReversed)
                                {
                                    axisX.m_rectClipSweepPage0.Width = m_viewXY.m_iMarginLeft + w;
                                    axisX.m_rectClipSweepPage0.X = 0;
                                }
                                else
                                {
                                    axisX.m_rectClipSweepPage0.Width = m_iClientSizeW - x;
                                }
                                m_rdGDI.SetClipRect(axisX.m_rectClipSweepPage0);
                                m_rdGDI.DrawRotatedStringBatch(createdAxisTitlesPage0);
                                axisX.m_rectClipSweepPage0.X = x;
                                axisX.m_rectClipSweepPage0.Width = w;
                            }
                            // Clip cleared before moving on to the new page.
                            m_rdGDI.SetClipRect(RectangleRD.Empty);

                            createdAxisTitlesPage0.DisposeAllAndClear();
                        }

                        // Set when the gap would run past the view edge and the new page's clip
                        // was shrunk. The title widening further down is then skipped, so titles
                        // stay inside the shrunk clip.
                        bool widthReduced = false;
                        if (axisX.m_bReversed)
                        {
                            // The new page's value v sits where v - scaleWidth falls on the
                            // current scale. In the example, new-page value 130 lands at the
                            // coordinate of 30, so the gap spans the coordinates of 30..40.
                            int realCoordX = MathRoutines.RoundToInt(axisX.ValueToCoordNonDPI(axisX.m_dScrollPos - scaleWidth, false, null));
                            axisX.m_rectClipSweepPage1.X = realCoordX;
                            // Reversed case: the new page extends right from realCoordX. If the
                            // gap to its left would cross the graph's left edge, the width becomes
                            // the graph width less the gap.
                            if (realCoordX - clippingWidth < roundViewRect.Left)
                            {
                                axisX.m_rectClipSweepPage1.Width = roundViewRect.Right - roundViewRect.Left - clippingWidth;
                                widthReduced = true;
                            }
                            else
                            {
                                axisX.m_rectClipSweepPage1.Width = roundViewRect.Right - realCoordX;
                            }
                        }
                        else
                        {
                            int realCoordX = MathRoutines.RoundToInt(axisX.ValueToCoordNonDPI(axisX.m_dScrollPos - scaleWidth, false, null));
                            // Non-reversed case: if the gap to the right of realCoordX would pass
                            // the right margin, the width becomes the plot width less the gap.
                            // Otherwise the page runs from the graph's left edge up to realCoordX.
                            if (realCoordX + clippingWidth > m_iClientSizeW - m_viewXY.m_iMarginRight)
                            {
                                axisX.m_rectClipSweepPage1.Width = m_iClientSizeW - clippingWidth
                                  - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight;
                                widthReduced = true;
                            }
                            else
                            {
                                axisX.m_rectClipSweepPage1.X = roundViewRect.X - 1;
                                axisX.m_rectClipSweepPage1.Width = realCoordX - axisX.m_rectClipSweepPage1.X;
                            }
                        }

                        if (axisX.m_rectClipSweepPage1.Width > 0)
                        {
                            List<BatchTextDrawItem> createdAxisTitlesPage1 = new List<BatchTextDrawItem>();
                            axisX.m_rectClipSweepPage1.Y = 0;
                            axisX.m_rectClipSweepPage1.Height = m_iClientSizeH;
                            m_rdGDI.SetClipRect(axisX.m_rectClipSweepPage1);
                            // Drawn with the range shifted by one scale width, so in the example
                            // its labels read 100..200 instead of 0..100.
                            DrawXAxisGDI(axisX, 1, sweepPage, firstAxisPos,
                              m_viewXY.m_drawRoundGraphRect.Height, 0, axisX.m_dMinimum + scaleWidth, axisX.m_dMaximum + scaleWidth,
                              limitLabelSpacingToBarSpacing, transformEnabled, barMode, tickLabelsInbetween, true,
                              ref createdAxisTitlesPage1, ref createdVertLabels, ref createdUnitsTitles, null);
                            // Same title widening as for the old page, toward the opposite margin,
                            // and only when the width was not reduced. X and Width are restored
                            // after drawing.
                            if (createdAxisTitlesPage1.Count > 0)
                            {
                                int w = (int)axisX.m_rectClipSweepPage1.Width;
                                int x = (int)axisX.m_rectClipSweepPage1.X;
                                if (axisX.m_bReversed)
                                {
                                    if (!widthReduced)
                                    {
                                        axisX.m_rectClipSweepPage1.Width = m_iClientSizeW - x;
                                    }
                                }
                                else
                                {
                                    if (!widthReduced)
                                    {
                                        axisX.m_rectClipSweepPage1.X = 0;
                                        axisX.m_rectClipSweepPage1.Width = m_viewXY.m_iMarginLeft + w;
                                    }
                                }
                                m_rdGDI.SetClipRect(axisX.m_rectClipSweepPage1);
                                m_rdGDI.DrawRotatedStringBatch(createdAxisTitlesPage1);
                                axisX.m_rectClipSweepPage1.X = x;
                                axisX.m_rectClipSweepPage1.Width = w;
                            }
                            m_rdGDI.SetClipRect(RectangleRD.Empty);

                            createdAxisTitlesPage1.DisposeAllAndClear();
                        }
                    }
                }
                else
                {
                    // Without sweeping, page 0's clip on the axis is just the inside of the graph
                    // rectangle.
                    axisX.m_rectClipSweepPage0 = m_viewXY.m_drawRoundGraphRectInside;
                    List<BatchTextDrawItem> createdAxisTitlesPage0 = new List<BatchTextDrawItem>();
                    m_rdGDI.SetClipRect(RectangleRD.Empty);

                    // Each entry of the visible range list is drawn as its own segment with its
                    // own Minimum and Maximum. The entry's index is stored on the axis before each
                    // call.
                    if (axisX.m_drawingSettings.ListVisibleRangePage0 != null && axisX.m_drawingSettings.ListVisibleRangePage0.Count > 0)
                    {
                        for (int k = 0; k < axisX.m_drawingSettings.ListVisibleRangePage0.Count; k++)
                        {
                            AxisRange item = axisX.m_drawingSettings.ListVisibleRangePage0[k];
                            axisX.m_iVisibleRangeIndex0 = k;
                            DrawXAxisGDI(axisX, 0, 1, firstAxisPos,
                              m_viewXY.m_drawRoundGraphRect.Height, 0, item.Minimum, item.Maximum,
                              limitLabelSpacingToBarSpacing, transformEnabled, barMode, tickLabelsInbetween, true,
                              ref createdAxisTitlesPage0, ref createdVertLabels, ref createdUnitsTitles, item);
                        }
                        float overlapMin = 0f;
                        float overlapMax = 0f;
                        ScaleBreak scaleBreakStart = null;
                        ScaleBreak scaleBreakEnd = null;
                        // Finds the scale breaks overlapping the axis ends. A gap marker is drawn
                        // for the start break only when its style is not 0.
                        axisX.GetOverlapOnAxisMinMax(ref scaleBreakStart, ref scaleBreakEnd, ref overlapMin, ref overlapMax);
                        if (scaleBreakStart != null && scaleBreakStart.m_style != 0)
                        {
                            DrawXAxisGapGDI(axisX, null, scaleBreakStart);
                        }
                    }
                    else
                    {
                        // With no visible range list, the axis is drawn once over its whole
                        // Minimum..Maximum range.
                        DrawXAxisGDI(axisX, 0, 1, firstAxisPos,
                          m_viewXY.m_drawRoundGraphRect.Height, 0, axisX.m_dMinimum, axisX.m_dMaximum,
                          limitLabelSpacingToBarSpacing, transformEnabled, barMode, tickLabelsInbetween, true,
                          ref createdAxisTitlesPage0, ref createdVertLabels, ref createdUnitsTitles, null);
                    }

                    // Clip removed so titles lying outside the graph rectangle are drawn in full.
                    m_rdGDI.SetClipRect(RectangleRD.Empty);
                    if (createdAxisTitlesPage0.Count > 0)
                    {
                        m_rdGDI.DrawRotatedStringBatch(createdAxisTitlesPage0);
                    }
                    if (createdUnitsTitles.Count > 0)
                    {
                        m_viewXY.m_listMousedXAxisTitles.AddRange(createdUnitsTitles);
                    }
                    createdAxisTitlesPage0.DisposeAllAndClear();
                }

                // Puts back the alignments and label position saved per axis index. The
                // label-position and vertical-align lists are read at index i without a count
                // check, so they must hold an entry for every visible axis whenever this flag is
                // set.
                if (m_bRestoreXAxisProperties)
                {
                    if (m_listXAxisOriginalTitleVerticalAligns.Count != 0 && axisX.m_title != null)
                    {
                        axisX.m_title.m_enumVertAlign = m_listXAxisOriginalTitleVerticalAligns[i];
                    }
                    if (m_listXAxisOriginalUnitsVerticalAligns.Count != 0 && axisX.m_units != null)
                    {
                        axisX.m_units.m_enumVertAlign = m_listXAxisOriginalUnitsVerticalAligns[i];
                    }
                    axisX.m_enumLabelsPos = m_listXAxisOriginalLabelPos[i];
                    axisX.m_enumAlignment = m_listXAxisOriginalVerticalAligns[i];
                    if (m_listXAxisOriginalMajorTickStyleAlingments.Count != 0 && axisX.m_majorTickStyle != null)
                    {
                        axisX.m_majorTickStyle.m_enumAlignment = m_listXAxisOriginalMajorTickStyleAlingments[i];
                    }
                    if (m_listXAxisOriginalMinorTickStyleAlingments.Count != 0 && axisX.m_minorTickStyle != null)
                    {
                        axisX.m_minorTickStyle.m_enumAlignment = m_listXAxisOriginalMinorTickStyleAlingments[i];
                    }
                }

                // Per-axis draw data is released once the axis and its titles are done.
                axisX.FreeDrawData();
            }

            // Vertical labels from every axis are drawn in one batch with no clip, after all axes,
            // and then the saved clip is restored.
            m_rdGDI.SetClipRect(GDIRectFEmpty);
            if (createdVertLabels.Count > 0)
            {
                m_rdGDI.DrawRotatedStringBatch(createdVertLabels);
            }

            createdVertLabels.DisposeAllAndClear();
            m_rdGDI.SetClipRect(origClipRect);
        }

        /// <summary>
        /// Draws only the cursors whose m_bBehind equals behind and whose axis is axisX, mapping
        /// values through xAxisMin..xAxisMax. Tracking styles solve Y positions on the series tied
        /// to this axis, and cursor lines and track points are drawn with the GDI renderer. Each
        /// cursor's m_rectVerticalLine and m_listTrackPointRectangles are refreshed as it is
        /// processed.
        /// </summary>
        private void DrawCursorsGDI(AxisX axisX, double xAxisMin, double xAxisMax, bool behind, int sweepPage)
        {
            // A null or empty cursor list gives 0 and the method returns without drawing.
            int cursorCount = m_viewXY.m_listCursors?.Count ?? 0;
            if (cursorCount < 1)
            {
                return;
            }

            // Walks the list from last to first. Earlier cursors are therefore painted later and
            // end up on top where they overlap.
            for (int i = cursorCount - 1; i >= 0; i--)
            {
                Views.ViewXY.LineSeriesCursor lineSeriesCursor = m_viewXY.m_listCursors[i];
                if (lineSeriesCursor.m_bBehind != behind)
                {
                    continue;
                }

                if (lineSeriesCursor != null)
                {
                    lineSeriesCursor.SetSubNodeOwners(m_viewXY);
                }

                // A cursor with no axis object but an in-range axis index is bound to that axis
                // here. The binding is stored on the cursor, so later calls use it directly.
                if (lineSeriesCursor.m_axisX == null && lineSeriesCursor.m_iAssignXAxisIndex >= 0
                    && lineSeriesCursor.m_iAssignXAxisIndex < (m_viewXY.m_listXAxes?.Count ?? 0))
                {
                    lineSeriesCursor.m_axisX = m_viewXY.m_listXAxes[lineSeriesCursor.m_iAssignXAxisIndex];
                }

                // Collects the track-point positions for this cursor. They are used both for
                // drawing markers and for the hit rectangles built at the end of the loop.
                List<ElvaRo.RenderingDefinitions.PointInt> pointsInt = new List<ElvaRo.RenderingDefinitions.PointInt>();

                // Cursors tied to another axis skip drawing but still reach the rectangle rebuild
                // at the end. With no points collected, their rectangle list is left empty.
                if (lineSeriesCursor.Visible && lineSeriesCursor.m_axisX == axisX)
                {
                    float solveCoordX = 0f;
                    float cursorX = 0f;
                    if (lineSeriesCursor.m_bDraggedByUser)
                    {
                        cursorX = lineSeriesCursor.m_axisX.ValueToCoordNonDPI(lineSeriesCursor.m_dXValue, xAxisMin, xAxisMax);
                    }
                    else
                    {
                        cursorX = axisX.ValueToCoordNonDPI(lineSeriesCursor.m_dXValue, xAxisMin, xAxisMax);
                    }

                    // solveCoordX keeps the unadjusted coordinate for solving series, while
                    // cursorX may still be moved to a scale-break edge below.
                    solveCoordX = cursorX;
                    // A NaN coordinate means the value falls inside a collapsed scale break, so
                    // the cursor is moved to the nearer edge. For a break 10..20, value 13 gives
                    // distances 3 and 7 and uses the begin edge. Value 15 ties at 5 and 5, and the
                    // strict comparison picks the end edge.
                    if (ChartTools.IsNaN(cursorX) && lineSeriesCursor.m_axisX.HasOverlappingEnabledScaleBreaks(sweepPage))
                    {
                        ScaleBreak scaleBreakAtValue = lineSeriesCursor.m_axisX.GetScaleBreakAtValue(lineSeriesCursor.m_dXValue);
                        if (scaleBreakAtValue != null)
                        {
                            if (Math.Abs(scaleBreakAtValue.m_dBegin - lineSeriesCursor.m_dXValue) < Math.Abs(scaleBreakAtValue.m_dEnd - lineSeriesCursor.m_dXValue))
                            {
                                cursorX = lineSeriesCursor.m_axisX.ValueToCoordNonDPI(scaleBreakAtValue.m_dBegin, false, null);
                            }
                            else
                            {
                                cursorX = lineSeriesCursor.m_axisX.ValueToCoordNonDPI(scaleBreakAtValue.m_dEnd, false, null);
                            }
                        }
                    }

                    // If no position was found, the cursor is skipped entirely. This also skips
                    // the rectangle rebuild, so its previous track-point rectangles stay in place.
                    if (ChartTools.IsNaN(cursorX))
                    {
                        continue;
                    }

                    // Series solving is needed only for the two tracking styles or when snapping
                    // to points. A plain cursor goes straight to line drawing.
                    if (lineSeriesCursor.m_enumStyle == CursorStyle.HairCrossTracking || lineSeriesCursor.m_enumStyle == CursorStyle.PointTracking || lineSeriesCursor.m_bSnapToPoints)
                    {
                        IList<PointLineSeriesBase> allLineSeries = m_viewXY.GetAllLineSeries();
                        // Clip narrowed to the graph rectangle for hair crosses and points. It is
                        // restored on both exits of this block.
                        RectangleRD clipRect = m_rdGDI.GetClipRect();
                        m_rdGDI.SetClipRect(m_viewXY.m_drawRoundGraphRect);
                        bool nearestFound = false;
                        double nearestDistance = 0.0;
                        double xValue = lineSeriesCursor.m_dXValue;
                        double nearestXValue = 0.0;
                        bool seriesInView = false;

                        // Each series must be visible, have tracking enabled, use this axis and,
                        // when a TrackLineSeries callback is set, be accepted by it. A null
                        // callback counts as accepted.
                        foreach (PointLineSeriesBase series in allLineSeries)
                        {
                            if (!series.m_bVisible || !series.m_bEnableCursorTracking || series.m_axisX != axisX)
                            {
                                continue;
                            }

                            if (!(lineSeriesCursor.TrackLineSeries?.Invoke(series as ITrackable) ?? true))
                            {
                                continue;
                            }

                            float trackX = cursorX;
                            LineSeriesCoordinateSolveResult solveResult = new LineSeriesCoordinateSolveResult
                            {
                                SolveStatus = LineSeriesSolveStatus.NoPointsFound
                            };
                            // A SolveYValue callback result replaces the built-in solve, and a
                            // Found result moves the track X to its NearestX. Without a callback,
                            // high-low and progressive single-line series are solved at
                            // solveCoordX. Freeform series, and any other kind, keep the
                            // NoPointsFound default.
                            LineSeriesCoordinateSolveResult? customResult = lineSeriesCursor.SolveYValue?.Invoke(series as ITrackable);
                            if (customResult.HasValue)
                            {
                                solveResult = customResult.Value;
                                if (solveResult.SolveStatus == LineSeriesSolveStatus.Found)
                                {
                                    trackX = solveResult.NearestX;
                                }
                            }
                            else if (!(series is FreeformPointLineSeries))
                            {
                                if (series is HighLowSeriesBase)
                                {
                                    solveResult = ((ISingleLineSeriesSolveResultReturningSeries)(series as HighLowSeriesBase)).SolveYCoordAtXCoord(solveCoordX, false);
                                }
                                else if (series is ProgressiveSingleLineSeriesBase)
                                {
                                    solveResult = ((ISingleLineSeriesSolveResultReturningSeries)(series as ProgressiveSingleLineSeriesBase)).SolveYCoordAtXCoord(solveCoordX, false);
                                }
                            }

                            // Series whose track X falls outside the view are left out. Any kept
                            // series marks the cursor as having a series in view.
                            if (IsXOutsideViewBounds(trackX))
                            {
                                continue;
                            }

                            seriesInView = true;
                            DigitalLineSeriesCoordinateSolveResult digitalSolveResult = new DigitalLineSeriesCoordinateSolveResult
                            {
                                SolveStatus = LineSeriesSolveStatus.NoPointsFound
                            };
                            // nearestFound, nearestDistance and nearestXValue are passed by
                            // reference through every series call here and every block-series call
                            // below. That state carries over from one series to the next.
                            UpdateAndRenderCursorSeriesShape(axisX, xAxisMin, xAxisMax, lineSeriesCursor, pointsInt, ref nearestFound, ref nearestDistance, xValue, ref nearestXValue,
                                series, series.m_lineStyle.m_color, ref trackX, ref solveResult, ref digitalSolveResult, true);
                        }

                        // Chains the sample-data, lite-line and digital-line series lists so they
                        // can be walked in one loop as block series.
                        MultiList multiList = new MultiList(m_viewXY.m_listSampleDataBlockSeries);
                        multiList.Add(m_viewXY.m_listLiteLineSeries);
                        multiList.Add(m_viewXY.m_listDigitalLineSeries);
                        foreach (BlockSeriesBase blockSeries in multiList)
                        {
                            UpdateAndRenderBlockSeriesShapeAtCursor(axisX, xAxisMin, xAxisMax, lineSeriesCursor, pointsInt, cursorX, ref nearestFound, ref nearestDistance, xValue, ref nearestXValue, blockSeries, false);
                        }

                        // High-low series are solved here for the hair-cross bars and the
                        // point-tracking points.
                        foreach (HighLowSeriesBase highLowSeries in m_viewXY.GetAllHighLowSeries())
                        {
                            if (!highLowSeries.m_bVisible || !highLowSeries.m_bEnableCursorTracking || highLowSeries.m_axisX != axisX)
                            {
                                continue;
                            }

                            float trackX = cursorX;
                            ISingleLineSeriesSolveResultReturningSeries solvingSeries = highLowSeries;
                            LineSeriesCoordinateSolveResult solveResult = new LineSeriesCoordinateSolveResult
                            {
                                SolveStatus = LineSeriesSolveStatus.NoPointsFound
                            };
                            // Same precedence as above: a callback result is used when present,
                            // and the series' own solve is used otherwise.
                            LineSeriesCoordinateSolveResult? customResult = lineSeriesCursor.SolveYValue?.Invoke(highLowSeries);
                            if (customResult.HasValue)
                            {
                                solveResult = customResult.Value;
                                if (solveResult.SolveStatus == LineSeriesSolveStatus.Found)
                                {
                                    trackX = solveResult.NearestX;
                                }
                            }
                            else
                            {
                                solveResult = solvingSeries.SolveYCoordAtXCoord(solveCoordX, false);
                            }

                            // Series with no solved points at this X draw nothing for this cursor.
                            if (solveResult.SolveStatus != LineSeriesSolveStatus.Found)
                            {
                                continue;
                            }

                            // Snapping moves the track X to the nearest data point. Without
                            // snapping, a solve that matched exactly one point switches to the
                            // single-point Y values filled in by CalculateYCoordinate.
                            bool singlePoint = false;
                            if (lineSeriesCursor.m_bSnapToPoints)
                            {
                                trackX = solveResult.NearestX;
                            }
                            else if (solveResult.PointCount == 1)
                            {
                                singlePoint = true;
                            }

                            if (IsXOutsideViewBounds(trackX))
                            {
                                continue;
                            }

                            seriesInView = true;
                            float pointYBottom = 0f;
                            float pointYTop = 0f;
                            // Fills pointYBottom and pointYTop and may adjust trackX, from the
                            // solve result and this axis range.
                            highLowSeries.CalculateYCoordinate(ref trackX, solveResult, singlePoint, ref pointYBottom, ref pointYTop, xAxisMin, xAxisMax);
                            if (lineSeriesCursor.m_enumStyle == CursorStyle.HairCrossTracking)
                            {
                                // A thin hair cross is 1 pixel thick, otherwise it takes the
                                // cursor's line width.
                                float crossWidth = 1f;
                                float crossY = 0f;
                                if (lineSeriesCursor.m_bThinHairCross)
                                {
                                    crossWidth = 1f;
                                }
                                else
                                {
                                    crossWidth = (float)lineSeriesCursor.m_lineStyle.m_dWidth;
                                }

                                ColorRD crossColor;
                                // With colour mixing on, the bar colour is a gradient between the
                                // cursor's colour and the series' line colour.
                                if (lineSeriesCursor.m_bHairCrossColorMixing)
                                {
                                    crossColor = lineSeriesCursor.m_lineStyle.m_color.CalculateGradient(highLowSeries.m_lineStyle.m_color, 40.0);
                                }
                                else
                                {
                                    crossColor = lineSeriesCursor.m_lineStyle.m_color;
                                }

                                // Area series get a single bar at the top edge. The half-pixel
                                // shift, and for thick bars half the width, centre the bar on the
                                // edge. For example, CoordTop 100 with width 3 gives 100 - 0.5 -
                                // 1.5 = 98, so the bar spans 98..101.
                                if (highLowSeries is AreaSeries)
                                {
                                    if (lineSeriesCursor.m_bThinHairCross)
                                    {
                                        crossY = solveResult.CoordTop - 0.5f;
                                    }
                                    else
                                    {
                                        crossY = solveResult.CoordTop - 0.5f - crossWidth / 2f;
                                    }

                                    if (singlePoint)
                                    {
                                        crossY = pointYBottom - 0.5f;
                                    }

                                    // Bars span the plot width between the left and right margins.
                                    RectangleRD areaRect = new RectangleRD(m_viewXY.m_iMarginLeft, crossY, m_iClientSizeW - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight, crossWidth);
                                    m_rdGDI.DrawRect(areaRect, crossColor);
                                }
                                else
                                {
                                    // Other high-low series get two bars, one at the top edge and
                                    // one at the bottom edge, placed the same way.
                                    if (singlePoint)
                                    {
                                        crossY = lineSeriesCursor.m_bThinHairCross ? pointYTop : pointYTop - crossWidth / 2f;
                                    }
                                    else if (lineSeriesCursor.m_bThinHairCross)
                                    {
                                        crossY = solveResult.CoordTop;
                                    }
                                    else
                                    {
                                        crossY = solveResult.CoordTop - crossWidth / 2f;
                                    }

                                    RectangleRD crossRect = new RectangleRD(m_viewXY.m_iMarginLeft, crossY, m_iClientSizeW - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight, crossWidth);
                                    m_rdGDI.DrawRect(crossRect, crossColor);
                                    if (singlePoint)
                                    {
                                        crossY = lineSeriesCursor.m_bThinHairCross ? pointYBottom : pointYBottom - crossWidth / 2f;
                                    }
                                    else if (lineSeriesCursor.m_bThinHairCross)
                                    {
                                        crossY = solveResult.CoordBottom;
                                    }
                                    else
                                    {
                                        crossY = solveResult.CoordBottom - crossWidth / 2f;
                                    }

                                    crossRect.Y = crossY;
                                    m_rdGDI.DrawRect(crossRect, crossColor);
                                }
                            }
                            else if (lineSeriesCursor.m_enumStyle == CursorStyle.PointTracking)
                            {
                                // HighLowSeries adds a bottom point and then a top point. Other
                                // high-low kinds add only the top point.
                                float pointY = solveResult.CoordBottom;
                                if (highLowSeries is HighLowSeries)
                                {
                                    if (singlePoint)
                                    {
                                        pointY = pointYBottom;
                                    }

                                    pointsInt.Add(new ElvaRo.RenderingDefinitions.PointInt((int)trackX, (int)pointY));
                                }

                                pointY = singlePoint ? pointYTop : solveResult.CoordTop;
                                pointsInt.Add(new ElvaRo.RenderingDefinitions.PointInt((int)trackX, (int)pointY));
                            }
                        }

                        // If no tracked series was in view and the cursor is outside the view, the
                        // cursor is skipped after the clip is put back.
                        if (!seriesInView && IsXOutsideViewBounds(cursorX))
                        {
                            m_rdGDI.SetClipRect(clipRect);
                            continue;
                        }

                        m_rdGDI.SetClipRect(clipRect);
                    }

                    // Full-height cursors span the whole client height. Otherwise the line covers
                    // only the graph rectangle, starting at the top margin.
                    int lineTop = 0;
                    int lineHeight = m_iClientSizeH;
                    if (!lineSeriesCursor.m_bFullHeight)
                    {
                        lineTop = m_viewXY.m_iMarginTop;
                        lineHeight = (int)m_viewXY.m_drawRoundGraphRect.Height;
                    }

                    // Centres the line on the cursor. For example, cursorX 100.2 and width 3 give
                    // 100.2 - 1.5 + 0.5 = 99.2, which rounds to 99. The rectangle then spans
                    // 99..102, and the stroke is drawn at its centre, 100.5.
                    float lineLeft = MathRoutines.RoundToInt(cursorX - lineSeriesCursor.m_lineStyle.m_dWidth / 2.0 + 0.5);
                    lineSeriesCursor.m_rectVerticalLine = new RectangleRD(lineLeft, lineTop, (float)lineSeriesCursor.m_lineStyle.m_dWidth, lineHeight);
                    // Simple highlight lightens the colour toward white with the same alpha. Blink
                    // highlight uses the blink gradient colour and counts one more active effect.
                    if (lineSeriesCursor.IsHighlighted())
                    {
                        ColorRD highlightColor = lineSeriesCursor.m_lineStyle.m_color;
                        if (lineSeriesCursor.m_mouseHighlight == Highlight.Simple)
                        {
                            highlightColor = lineSeriesCursor.m_lineStyle.m_color.CalculateGradient(ColorRD.FromArgb(lineSeriesCursor.m_lineStyle.m_color.A, ColorRD.White), 50.0);
                        }
                        else if (lineSeriesCursor.m_mouseHighlight == Highlight.Blink)
                        {
                            m_iActiveEffectCount++;
                            highlightColor = lineSeriesCursor.m_lineStyle.m_color.CalculateGradient(m_colorBlinkGradient, 50.0);
                        }

                        // A separate style copies every stroke setting but the colour, so the
                        // cursor's own line style is not changed. It is disposed right after
                        // drawing.
                        LineStyle highlightLineStyle = new LineStyle(null);
                        highlightLineStyle.m_color = highlightColor;
                        highlightLineStyle.m_enumAntiAliasing = lineSeriesCursor.m_lineStyle.m_enumAntiAliasing;
                        highlightLineStyle.m_enumJointMitering = lineSeriesCursor.m_lineStyle.m_enumJointMitering;
                        highlightLineStyle.m_enumPattern = lineSeriesCursor.m_lineStyle.m_enumPattern;
                        highlightLineStyle.m_dWidth = lineSeriesCursor.m_lineStyle.m_dWidth;
                        highlightLineStyle.m_iPatternScale = lineSeriesCursor.m_lineStyle.m_iPatternScale;
                        float highlightLineX = (float)(lineSeriesCursor.m_rectVerticalLine.Left + lineSeriesCursor.m_lineStyle.m_dWidth / 2.0);
                        ElvaRo.RenderingEngines.Gdi.DrawDataGdi highlightDrawData = m_rdGDI.MakeLineDrawData(new PointFloat[2]
                        {
                            new PointFloat(highlightLineX, lineSeriesCursor.m_rectVerticalLine.Top),
                            new PointFloat(highlightLineX, lineSeriesCursor.m_rectVerticalLine.Bottom)
                        }.ToRenderingType(), true, highlightLineStyle, false);
                        m_rdGDI.DrawWithDrawData(highlightDrawData, true);
                        highlightLineStyle.Dispose();
                        // Highlighted track points are drawn with lightened colours and a gray
                        // tint written into the cursor's own point style. Every value is saved
                        // first and written back afterwards, so the change lasts only for this
                        // draw.
                        if (lineSeriesCursor.m_enumStyle == CursorStyle.PointTracking)
                        {
                            RectangleRD origClipRect = m_rdGDI.GetClipRect();
                            m_rdGDI.SetClipRect(m_viewXY.m_drawRoundGraphRect);
                            ColorRD color1 = lineSeriesCursor.m_pointStyle.m_color1;
                            ColorRD color2 = lineSeriesCursor.m_pointStyle.m_color2;
                            ColorRD color3 = lineSeriesCursor.m_pointStyle.m_color3;
                            ColorRD colorBorder = lineSeriesCursor.m_pointStyle.m_colorBorder;
                            ColorRD colorBitmapImageTint = lineSeriesCursor.m_pointStyle.m_colorBitmapImageTint;
                            lineSeriesCursor.m_pointStyle.m_color1 = lineSeriesCursor.m_pointStyle.m_color1.CalculateGradient(ColorRD.FromArgb(lineSeriesCursor.m_pointStyle.m_color1.A, ColorRD.White), 50.0);
                            lineSeriesCursor.m_pointStyle.m_color2 = lineSeriesCursor.m_pointStyle.m_color2.CalculateGradient(ColorRD.FromArgb(lineSeriesCursor.m_pointStyle.m_color2.A, ColorRD.White), 50.0);
                            lineSeriesCursor.m_pointStyle.m_color3 = lineSeriesCursor.m_pointStyle.m_color3.CalculateGradient(ColorRD.FromArgb(lineSeriesCursor.m_pointStyle.m_color3.A, ColorRD.White), 50.0);
                            lineSeriesCursor.m_pointStyle.m_colorBorder = lineSeriesCursor.m_pointStyle.m_colorBorder.CalculateGradient(ColorRD.FromArgb(lineSeriesCursor.m_pointStyle.m_colorBorder.A, ColorRD.White), 50.0);
                            lineSeriesCursor.m_pointStyle.m_colorBitmapImageTint = ColorRD.Gray;
                            foreach (var trackPoint in pointsInt)
                            {
                                m_rdGDI.DrawPointShape(ElvaRo.Common.InternalExtensions.InternalExtensions.ToMarkerSymbolData(lineSeriesCursor.m_pointStyle), trackPoint.X, trackPoint.Y);
                            }

                            lineSeriesCursor.m_pointStyle.m_color1 = color1;
                            lineSeriesCursor.m_pointStyle.m_color2 = color2;
                            lineSeriesCursor.m_pointStyle.m_color3 = color3;
                            lineSeriesCursor.m_pointStyle.m_colorBorder = colorBorder;
                            lineSeriesCursor.m_pointStyle.m_colorBitmapImageTint = colorBitmapImageTint;
                            m_rdGDI.SetClipRect(origClipRect);
                        }
                    }
                    else
                    {
                        // Unhighlighted line drawn with the cursor's own style at the centre of
                        // m_rectVerticalLine.
                        float lineX = (float)(lineSeriesCursor.m_rectVerticalLine.Left + lineSeriesCursor.m_lineStyle.m_dWidth / 2.0);
                        ElvaRo.RenderingEngines.Gdi.DrawDataGdi lineDrawData = m_rdGDI.MakeLineDrawData(new PointFloat[2]
                        {
                            new PointFloat(lineX, lineSeriesCursor.m_rectVerticalLine.Top),
                            new PointFloat(lineX, lineSeriesCursor.m_rectVerticalLine.Bottom)
                        }.ToRenderingType(), true, lineSeriesCursor.m_lineStyle, false);
                        m_rdGDI.DrawWithDrawData(lineDrawData, true);
                        if (lineSeriesCursor.m_enumStyle == CursorStyle.PointTracking)
                        {
                            RectangleRD origClipRect = m_rdGDI.GetClipRect();
                            m_rdGDI.SetClipRect(m_viewXY.m_drawRoundGraphRect);
                            foreach (var trackPoint in pointsInt)
                            {
                                m_rdGDI.DrawPointShape(ElvaRo.Common.InternalExtensions.InternalExtensions.ToMarkerSymbolData(lineSeriesCursor.m_pointStyle), trackPoint.X, trackPoint.Y);
                            }

                            m_rdGDI.SetClipRect(origClipRect);
                        }
                    }
                }

                // Rebuilt on every call that reaches this point. Each rectangle is the marker size
                // grown by the border width on every side, centred on the point. For example, a 10
                // by 10 marker with border 1 at (50,50) gives (44,44,12,12).
                lineSeriesCursor.m_listTrackPointRectangles.Clear();
                float borderWidth = (float)lineSeriesCursor.m_pointStyle.m_dBorderWidth;
                foreach (var trackPoint in pointsInt)
                {
                    RectangleRD trackRect;
                    // Flag shapes are moved right by half the width plus half the body thickness,
                    // and up by half the height. With body thickness 2 in the example above, the
                    // rectangle becomes (50,39,12,12).
                    if (lineSeriesCursor.m_pointStyle.m_enumShape == Shape.Flag || lineSeriesCursor.m_pointStyle.m_enumShape == Shape.FlagLightning)
                    {
                        float offsetY = (float)(-(lineSeriesCursor.m_pointStyle.m_dHeight / 2.0));
                        float offsetX = (float)(lineSeriesCursor.m_pointStyle.m_dWidth / 2.0 + lineSeriesCursor.m_pointStyle.m_dBodyThickness / 2.0);
                        trackRect = new RectangleRD(
                            (float)(trackPoint.X - lineSeriesCursor.m_pointStyle.m_dWidth / 2.0 - borderWidth + offsetX),
                            (float)(trackPoint.Y - lineSeriesCursor.m_pointStyle.m_dHeight / 2.0 - borderWidth + offsetY),
                            (float)(lineSeriesCursor.m_pointStyle.m_dWidth + 2.0 * borderWidth),
                            (float)(lineSeriesCursor.m_pointStyle.m_dHeight + 2.0 * borderWidth));
                    }
                    else
                    {
                        trackRect = new RectangleRD(
                            (float)(trackPoint.X - lineSeriesCursor.m_pointStyle.m_dWidth / 2.0 - borderWidth),
                            (float)(trackPoint.Y - lineSeriesCursor.m_pointStyle.m_dHeight / 2.0 - borderWidth),
                            (float)(lineSeriesCursor.m_pointStyle.m_dWidth + 2.0 * borderWidth),
                            (float)(lineSeriesCursor.m_pointStyle.m_dHeight + 2.0 * borderWidth));
                    }

                    lineSeriesCursor.m_listTrackPointRectangles.Add(trackRect);
                }
            }
        }
    }
}

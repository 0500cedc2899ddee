/*
 * Builds vertex data for the XY view's grid lines and draws the line series cursors, as part of
 * the chart control class. The two grid generators read pairs of points. They return a line list
 * that spans the plot between the margins of m_viewXY, bounded by lmtcs on the vertical axis and
 * lmtct on the horizontal one. They return null when those bounds are not positive. The cursor
 * pass runs once per X axis and behind flag, draws through the shared renderer m_rd, and saves and
 * restores its clip rectangle around tracking work. It also writes results back onto each cursor:
 * its snapped location, its line rectangle and draw data, and its hit rectangles. Position changes
 * are queued on m_qDelegateEventsAfterDraw rather than raised during drawing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewXY;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode
    {

        #region Grid/Axis routines


        /// <summary>
        /// Turns each pair in lineCoordPair into a patterned line across the plot and returns
        /// consecutive start/end points, two per drawn piece. Only the first point of each pair is
        /// read. It supplies X for vertical lines when xAxisLines is set, otherwise Y for
        /// horizontal ones. The other coordinate runs from the near margin to the far bound.
        /// </summary>
        private RenderingDefinitions.PointFloat[] GenerateDashedGridLinesData(RenderingDefinitions.PointFloat[] lineCoordPair, bool xAxisLines, GridOptions gridOptions)
        {
            // Returns null when there is no input or when either of lmtct and lmtcs is zero or
            // negative.
            if (lineCoordPair == null || m_iCtrlHeightTmpIsInvalid())
            {
                return null;
            }

            int len = lineCoordPair.Length;
            float fStart = 0;
            float fEnd = 0;
            // Vertical lines span from the top margin to lmtcs minus the bottom margin. Horizontal
            // lines span from the left margin to lmtct minus the right margin.
            if (xAxisLines)
            {
                fStart = m_viewXY.m_iMarginTop;
                fEnd = lmtcs - m_viewXY.m_iMarginBottom;
            }
            else
            {
                fStart = m_viewXY.m_iMarginLeft;
                fEnd = lmtct - m_viewXY.m_iMarginRight;
            }

            // tmBaseFillLength is one pattern period in pixels, and tmTotalSegments is how many
            // periods cover the span. tmOut holds tmPattern start/end offset pairs within one
            // period.
            int tmPattern = 1;
            int tmBaseFillLength = 5;
            int tmTotalSegments = 1;
            float[] tmOut;

            // Get pattern properties
            if (gridOptions.m_enumPattern == LinePattern.Dash)
            {
                // 1 x Dash
                tmPattern = 1;
                tmBaseFillLength *= gridOptions.m_iPatternScale;
                // The period count is rounded up, so the last period may reach past fEnd; nothing
                // here trims it. Example: span 100 and scale 6 give a period of 30, so ceil(3.33)
                // = 4 periods, and the last dash runs from offset 90 to 105.
                tmTotalSegments = (int)Math.Ceiling((double)((fEnd - fStart) / tmBaseFillLength));

                tmOut = new float[tmPattern * 2];
                tmOut[0] = 0;
                // One dash covering the first half of each period, for example 0 to 5 of a
                // 10-pixel period at scale 2.
                tmOut[1] = 0.5f * tmBaseFillLength;

            }
            else if (gridOptions.m_enumPattern == LinePattern.Dot)
            {
                // 1 dot
                tmPattern = 1;
                tmBaseFillLength = 4;
                tmBaseFillLength *= gridOptions.m_iPatternScale;
                tmTotalSegments = (int)Math.Ceiling((double)((fEnd - fStart) / tmBaseFillLength));

                tmOut = new float[tmPattern * 2];
                tmOut[0] = 0;
                // A dot is 0.2 of a 4 × scale period, so 0.8 pixels at scale 1 before the offset
                // rounding below.
                tmOut[1] = 0.2f * tmBaseFillLength;

            }
            else if (gridOptions.m_enumPattern == LinePattern.DashDot)
            {
                // 1 x dash and 1 x dot
                tmPattern = 2;
                tmBaseFillLength *= gridOptions.m_iPatternScale;
                tmTotalSegments = (int)Math.Ceiling((double)((fEnd - fStart) / tmBaseFillLength));

                tmOut = new float[tmPattern * 2];
                tmOut[0] = 0;
                tmOut[1] = 0.4f * tmBaseFillLength;
                // Two pieces per period: a dash over 0–0.4 and a dot over 0.65–0.75 of the period.
                // At scale 1 (period 5) the offsets are 0–2 and 3.25–3.75 before rounding.
                tmOut[2] = 0.65f * tmBaseFillLength;
                tmOut[3] = 0.75f * tmBaseFillLength;
            }
            else if (gridOptions.m_enumPattern == LinePattern.SmallDot)
            {
                // 1 dot
                tmPattern = 1;
                tmBaseFillLength = 2;
                tmBaseFillLength *= gridOptions.m_iPatternScale;
                tmTotalSegments = (int)Math.Ceiling((double)((fEnd - fStart) / tmBaseFillLength));

                tmOut = new float[tmPattern * 2];
                tmOut[0] = 0;
                tmOut[1] = 0.5f * tmBaseFillLength;
            }
            else
            {
                // None
                tmPattern = 1;
                // Any other pattern gives one unbroken piece over the whole span. tmBaseFillLength
                // is unused here because only fill 0 is produced.
                tmTotalSegments = 1;

                tmOut = new float[tmPattern * 2];
                tmOut[0] = 0;
                tmOut[1] = fEnd - fStart;
            }

            // Points per line are tmTotalSegments × tmPattern × 2. For example, DashDot over 10
            // periods gives 40 points, so 20 pieces.
            int tmPatternInner = tmTotalSegments * tmPattern;

            int tmLinesToGenerate = len / 2;
            RenderingDefinitions.PointFloat[] tmVertData = null;
            // A span of zero or less makes the period count zero or negative, so the size test
            // fails and null is returned instead of an empty array.
            if (tmLinesToGenerate > 0 && (tmLinesToGenerate * tmPatternInner * 2) > 0)
            {
                tmVertData = new RenderingDefinitions.PointFloat[tmLinesToGenerate * tmPatternInner * 2];

                int index = 0;
                // Lines are written in input order, each as all its periods in order, each period
                // as its tmOut offsets in order.
                for (int main = 0; main < len; main = main + 2)
                {
                    for (int fill = 0; fill < tmTotalSegments; fill++)
                    {
                        for (int pat = 0; pat < (tmPattern * 2); pat++)
                        {
                            if (xAxisLines)
                            {
                                tmVertData[index].X = lineCoordPair[main].X;
                                // Each offset is passed through RoundToNearestInterval with
                                // interval 1.0 before being added to the period start fStart +
                                // fill × period.
                                tmVertData[index++].Y = fStart + (fill * tmBaseFillLength) + (float)ChartTools.RoundToNearestInterval(tmOut[pat], 1.0);

                            }
                            else
                            {
                                tmVertData[index].X = fStart + (fill * tmBaseFillLength) + (float)ChartTools.RoundToNearestInterval(tmOut[pat], 1.0);
                                tmVertData[index++].Y = lineCoordPair[main].Y;
                            }


                        }

                    }
                }
            }

            return tmVertData;

        }


        /// <summary>
        /// Replaces each pair in lineCoordPair with one unbroken line at the first point's X
        /// (vertical lines) or Y (horizontal lines), spanning the same margin-bounded range as the
        /// dashed version. The result has the same length as the input.
        /// </summary>
        private RenderingDefinitions.PointFloat[] GenerateSolidGridLinesData(RenderingDefinitions.PointFloat[] lineCoordPair, bool xAxisLines, GridOptions gridOptions)
        {
            // Null on null or empty input, or when lmtcs or lmtct is zero or negative.
            if (lineCoordPair == null || lmtcs <= 0 || lmtct <= 0 || lineCoordPair.Length < 1)
            {
                return null;
            }

            float fStart = 0;
            float fEnd = 0;
            if (xAxisLines)
            {
                fStart = m_viewXY.m_iMarginTop;
                fEnd = lmtcs - m_viewXY.m_iMarginBottom;
            }
            else
            {
                fStart = m_viewXY.m_iMarginLeft;
                fEnd = lmtct - m_viewXY.m_iMarginRight;
            }

            // Output index matches input index: slot main gets the span start and main + 1 gets
            // the span end.
            RenderingDefinitions.PointFloat[] tmVertData = new RenderingDefinitions.PointFloat[lineCoordPair.Length];

            for (int main = 0; main < lineCoordPair.Length; main = main + 2)
            {
                if (xAxisLines)
                {
                    tmVertData[main].X = lineCoordPair[main].X;
                    tmVertData[main].Y = fStart;

                    tmVertData[main + 1].X = lineCoordPair[main].X;
                    tmVertData[main + 1].Y = fEnd;

                }
                else
                {
                    tmVertData[main].X = fStart;
                    tmVertData[main].Y = lineCoordPair[main].Y;

                    tmVertData[main + 1].X = fEnd;
                    tmVertData[main + 1].Y = lineCoordPair[main].Y;
                }

            }

            return tmVertData;
        }


        /// <summary>
        /// True when a horizontal coordinate lies left of the left margin or right of lmtct minus
        /// the right margin. Points exactly on either bound count as inside.
        /// </summary>
        private bool CursorOutsideDrawingArea(float coord)
        {
            return coord < m_viewXY.m_iMarginLeft || coord > (lmtct - m_viewXY.m_iMarginRight);
        }


        /// <summary>
        /// The Direct3D cursor pass: draws each cursor on this X axis within [axisMinimum, axisMaximum] whose
        /// behind flag equals assignedCursorsAreRendered, with its series tracking, and stores its hit rectangles.
        /// </summary>
        private void RenderCursors(AxisX axis, double axisMinimum, double axisMaximum, bool assignedCursorsAreRendered, int cursorInsetPixels)
        {
            // A null cursor list is treated as empty.
            int cCount = (m_viewXY.m_listCursors != null ? m_viewXY.m_listCursors.Count : 0);
            if (cCount < 1)
            {
                return;
            }

            // Antialiasing is switched off for the whole pass. The point-shape drawing below turns
            // it on only for its own duration and puts it back.
            m_rd.EnableAntiAlias(false);

            // Shared default result for series that have no custom solver and are not of a
            // solvable type. Their result stays NoPointsFound until DrawSeriesCursorTrack receives
            // it.
            LineSeriesCoordinateSolveResult noResults = new LineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };

            // Cursors are walked from last to first, so the cursor at index 0 is drawn last, on top.
            for (int cs = cCount - 1; cs >= 0; cs--)
            {
                LineSeriesCursor cursor = m_viewXY.m_listCursors[cs];
                // Cursors whose value falls outside [axisMinimum, axisMaximum] are skipped here,
                // ahead of the hit-rectangle reset at the end, so they keep their earlier
                // rectangles. Calling with assignedCursorsAreRendered true and then false draws
                // the behind and front groups separately.
                if (cursor.m_dXValue < axisMinimum || axisMaximum < cursor.m_dXValue || cursor.m_bBehind != assignedCursorsAreRendered)
                {
                    continue;
                }

                // The parent is set again on every pass, and an unset axis is resolved from the
                // assigned index only when that index is within m_listXAxes.
                cursor.ChangeParentChartNode(m_viewXY);
                if (cursor.m_axisX == null && cursor.m_iAssignXAxisIndex >= 0 && cursor.m_iAssignXAxisIndex < (m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0))
                {
                    cursor.m_axisX = m_viewXY.m_listXAxes[cursor.m_iAssignXAxisIndex];
                }

                // Stays empty for hidden cursors, which clears their rectangles below.
                List<RenderingDefinitions.PointInt> tmTrackingPoints = new List<RenderingDefinitions.PointInt>();

                if (cursor.Visible && cursor.m_axisX == axis)
                {
                    // tmPosx keeps the unadjusted coordinate for the series solvers; tmLinePosx may move to a scale break edge.
                    float tmLinePosx = cursor.m_bDraggedByUser ? cursor.m_axisX.xqrng(cursor.m_dXValue, axisMinimum, axisMaximum) : axis.xqrng(cursor.m_dXValue, axisMinimum, axisMaximum);
                    float tmPosx = tmLinePosx;
                    // A NaN coordinate is retried only for a broken scale. The cursor is placed on
                    // the nearer edge of the break that holds its value. Example: a break 10–20
                    // with value 13 gives distances 3 and 7, so the line goes to 10.
                    if (ChartTools.IsNaN(tmLinePosx) && cursor.m_axisX.IsBrokenScale(cursorInsetPixels))
                    {
                        ScaleBreak scaleBreak = cursor.m_axisX.GetScaleBreakByAxisValue(cursor.m_dXValue);
                        if (scaleBreak != null)
                        {
                            // The break edge is converted with xqrne rather than xqrng, because
                            // the value itself has no position inside the break.
                            tmLinePosx = cursor.m_axisX.xqrne(Math.Abs(scaleBreak.m_dBegin - cursor.m_dXValue) < Math.Abs(scaleBreak.m_dEnd - cursor.m_dXValue) ? scaleBreak.m_dBegin : scaleBreak.m_dEnd, false, null);
                        }
                    }
                    // Still no position: the cursor is not drawn, and this continue also skips the
                    // hit-rectangle reset, so the old rectangles stay.
                    if (ChartTools.IsNaN(tmLinePosx))
                    {
                        continue;
                    }

                    if (cursor.m_enumStyle == CursorStyle.HairCrossTracking || cursor.m_enumStyle == CursorStyle.PointTracking || cursor.m_bSnapToPoints)
                    {
                        // Tracking work is clipped to m_viewXY.natrb. The previous clip is kept in
                        // recArea and restored on both ways out of this block.
                        RectangleRD recArea = m_rd.GetClipRect();
                        m_rd.SetClipRect(m_viewXY.natrb);

                        bool nearestFound = false;
                        double nearestX = 0;
                        double cursorX = cursor.m_dXValue;
                        double nearestDistance = 0;
                        bool trackingPointsFound = false;

                        foreach (PointLineSeriesBase series in m_viewXY.GetAllLineSeries())
                        {
                            // A series is tracked only if visible, tracking-enabled, on this axis,
                            // and accepted by TrackLineSeries; a null delegate accepts every
                            // series.
                            if (!series.m_bVisible || !series.m_bEnableCursorTracking || series.natkp != axis || !(cursor.TrackLineSeries?.Invoke(series as ITrackable) ?? true))
                            {
                                continue;
                            }
                            float tmSeriesPosx = tmLinePosx;
                            LineSeriesCoordinateSolveResult solveResult = noResults;
                            // A custom SolveYValue result wins over the built-in solver. When it
                            // is OK, its NearestX replaces the line position for this series.
                            if ((cursor.SolveYValue?.Invoke(series as ITrackable)) is LineSeriesCoordinateSolveResult custom)
                            {
                                solveResult = custom;
                                if (solveResult.SolveStatus == LineSeriesSolveStatus.OK)
                                    tmSeriesPosx = solveResult.NearestX;
                            }
                            else if (series is HighLowSeriesBase || series is ProgressiveSingleLineSeriesBase)
                            {
                                // The built-in solver is given tmPosx, the unadjusted coordinate,
                                // not the break-edge value.
                                solveResult = ((ISingleLineSeriesSolveResultReturningSeries)series).SolveYCoordAtXCoord(tmPosx, false);
                            }

                            // Series whose position falls outside the plot width are neither drawn
                            // nor counted as found.
                            if (!CursorOutsideDrawingArea(tmSeriesPosx))
                            {
                                trackingPointsFound = true;
                                DigitalLineSeriesCoordinateSolveResult digitalSolveResult = new DigitalLineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
                                DrawSeriesCursorTrack(axis, axisMinimum, axisMaximum, cursor, tmTrackingPoints, ref nearestFound, ref nearestX, cursorX, ref nearestDistance, series, series.m_lineStyle.natja, ref tmSeriesPosx, ref solveResult, ref digitalSolveResult, true);
                            }
                        }

                        // Sample data block, lite line and digital line series are walked as one list of block series.
                        gtaxu blockSeries = new gtaxu(m_viewXY.m_listSampleDataBlockSeries);
                        blockSeries.bwlsj(m_viewXY.m_listLiteLineSeries);
                        blockSeries.bwlsj(m_viewXY.m_listDigitalLineSeries);
                        foreach (BlockSeriesBase series in blockSeries)
                        {
                            TrackSeriesCursor(axis, axisMinimum, axisMaximum, cursor, tmTrackingPoints, tmLinePosx, ref nearestFound, ref nearestX, cursorX, ref nearestDistance, series, true);
                        }

                        // A snap that moved the cursor updates its value and queues one PositionChanged for after the frame.
                        if (nearestFound && nearestX != cursorX)
                        {
                            cursor._UI_SetCursorLocation(nearestX);
                            // The lock is taken on the queue object itself, so any other code that
                            // uses this queue has to lock the same object.
                            if (m_qDelegateEventsAfterDraw != null)
                            {
                                lock (m_qDelegateEventsAfterDraw)
                                {
                                    cursor._Events_Cursor_AddPositionChanged(m_qDelegateEventsAfterDraw, nearestX);
                                }
                            }
                        }

                        // High-low series are solved again here to get their top and bottom
                        // coordinates for the hair cross bars or tracking points.
                        foreach (HighLowSeriesBase series in m_viewXY.GetAllHighLowSeries())
                        {
                            if (!series.m_bVisible || !series.m_bEnableCursorTracking || series.natkp != axis)
                            {
                                continue;
                            }
                            float vc = tmLinePosx;
                            LineSeriesCoordinateSolveResult solveResult;
                            if ((cursor.SolveYValue?.Invoke(series as ITrackable)) is LineSeriesCoordinateSolveResult custom)
                            {
                                solveResult = custom;
                                if (solveResult.SolveStatus == LineSeriesSolveStatus.OK)
                                    vc = solveResult.NearestX;
                            }
                            else
                            {
                                solveResult = ((ISingleLineSeriesSolveResultReturningSeries)series).SolveYCoordAtXCoord(tmPosx, false);
                            }
                            // Series without an OK result draw nothing and do not count toward
                            // trackingPointsFound.
                            if (solveResult.SolveStatus != LineSeriesSolveStatus.OK)
                            {
                                continue;
                            }

                            // With snapping off and a single point found, the top and centre coordinates replace CoordTop/CoordBottom.
                            bool reduced = false;
                            // Snapping moves this series' marker to the solved NearestX; otherwise
                            // the cursor's own coordinate is kept.
                            if (cursor.m_bSnapToPoints)
                                vc = solveResult.NearestX;
                            else if (solveResult.PointCount == 1)
                                reduced = true;
                            if (CursorOutsideDrawingArea(vc))
                            {
                                continue;
                            }
                            trackingPointsFound = true;
                            float yCenter = 0;
                            float yTop = 0;
                            // vc, yCenter and yTop are filled or adjusted by the series for the
                            // chosen case before drawing.
                            series.SetUpSensibleCoordsForTransition(ref vc, solveResult, reduced, ref yCenter, ref yTop, axisMinimum, axisMaximum);

                            if (cursor.m_enumStyle == CursorStyle.HairCrossTracking)
                            {
                                // A thin hair cross is exactly 1 pixel centred on the coordinate;
                                // otherwise the bar is the cursor line width, shifted up by half
                                // so that it centres on Y.
                                float lineWidth = cursor.m_bThinHairCross ? 1f : (float)cursor.m_lineStyle.m_dWidth;
                                float halfWidth = cursor.m_bThinHairCross ? 0f : lineWidth / 2f;
                                // With colour mixing, the bar colour is a 40 blend between the
                                // cursor and series colours.
                                ColorRD crossColor = cursor.m_bHairCrossColorMixing ? cursor.m_lineStyle.natja.CalculateGradient(series.m_lineStyle.natja, 40.0) : cursor.m_lineStyle.natja;
                                // The bar spans the plot width between the margins; area series get only the top bar.
                                RectangleRD bar = new RectangleRD(m_viewXY.m_iMarginLeft, (reduced ? yTop : solveResult.CoordTop) - halfWidth, lmtct - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight, lineWidth);
                                m_rd.DrawRect(bar, crossColor);
                                if (!(series is AreaSeries))
                                {
                                    // The same rectangle is reused for the lower bar, with only
                                    // its Y changed.
                                    bar.Y = (reduced ? yCenter : solveResult.CoordBottom) - halfWidth;
                                    m_rd.DrawRect(bar, crossColor);
                                }
                            }
                            else if (cursor.m_enumStyle == CursorStyle.PointTracking)
                            {
                                // High-low series add a bottom point too, so that both ends are visible.
                                if (series is HighLowSeries)
                                    tmTrackingPoints.Add(new RenderingDefinitions.PointInt((int)vc, (int)(reduced ? yCenter : solveResult.CoordBottom)));
                                // For a HighLowSeries two points are added, bottom first then top.
                                // Other high-low types add only the top.
                                tmTrackingPoints.Add(new RenderingDefinitions.PointInt((int)vc, (int)(reduced ? yTop : solveResult.CoordTop)));
                            }
                        }

                        // When nothing was tracked and the line is outside the view, the cursor is skipped.
                        if (!trackingPointsFound && CursorOutsideDrawingArea(tmLinePosx))
                        {
                            // The clip is restored before continue, so a skipped cursor leaves the
                            // renderer's clip as it found it.
                            m_rd.SetClipRect(recArea);
                            continue;
                        }
                        m_rd.SetClipRect(recArea);
                    }

                    // A full-height cursor spans the whole control height; otherwise the graph area below the top margin.
                    int top = 0;
                    // Example: top margin 40 and a plot height of 300 give a line from y = 40 to
                    // 340; a full-height cursor uses 0 to lmtcs.
                    int height = lmtcs;
                    if (!cursor.m_bFullHeight)
                    {
                        top = m_viewXY.m_iMarginTop;
                        height = (int)m_viewXY.natrb.Height;
                    }
                    // The left edge is rounded to whole pixels so the line sits on the pixel grid.
                    // Example: position 100.3 and width 3 give 100.3 − 1.5 + 0.5 = 99.3, which
                    // rounds to 99, so the centre drawn below is 100.5.
                    float x0 = MathRoutines.RoundToInt(tmLinePosx - cursor.m_lineStyle.m_dWidth / 2.0 + 0.5);
                    cursor.m_recLinePath = new RectangleRD(x0, top, (float)cursor.m_lineStyle.m_dWidth, height);

                    // A bitmap point shape gets its texture created on first use, or again after
                    // the renderer has disposed it.
                    if (cursor.m_pointStyle.m_enumShape == Shape.Bitmap && (cursor.m_pointStyle.m_iTextureResourceImage < 0 || m_rd.IsTextureDisposed(cursor.m_pointStyle.m_iTextureResourceImage)))
                    {
                        cursor.m_pointStyle.m_iTextureResourceImage = m_rd.CreateTexture(cursor.m_pointStyle.m_bitmapImageRd, cursor.m_pointStyle.m_iBitmapAlphaLevel);
                    }

                    // A highlighted cursor draws its line and points lightened (Simple) or blinking.
                    bool highlighted = cursor.IsHighlighted();
                    ColorRD lineColor = cursor.m_lineStyle.natja;
                    // Simple highlight blends the line colour 50 toward white while keeping its
                    // alpha.
                    if (highlighted && cursor.m_mouseHighlight == Highlight.Simple)
                    {
                        lineColor = cursor.m_lineStyle.natja.CalculateGradient(ColorRD.FromArgb(cursor.m_lineStyle.natja.A, ColorRD.White), 50);
                    }
                    else if (highlighted && cursor.m_mouseHighlight == Highlight.Blink)
                    {
                        // Blink increments lmtcq on each highlighted draw and blends the colour 50
                        // toward lmtby.
                        lmtcq++;
                        lineColor = cursor.m_lineStyle.natja.CalculateGradient(lmtby, 50);
                    }
                    float xCenter = (float)(cursor.m_recLinePath.Left + cursor.m_lineStyle.m_dWidth / 2.0);
                    // The vertical line is rebuilt into the cursor's own m_persistentGraphics,
                    // passed by ref, so that data stays with the cursor between frames and is
                    // drawn right after.
                    m_rd.MakeLineDrawData(LineDrawDataType.Undefined, ref cursor.m_persistentGraphics, new RenderingDefinitions.PointFloat[] { new RenderingDefinitions.PointFloat(xCenter, cursor.m_recLinePath.Top), new RenderingDefinitions.PointFloat(xCenter, cursor.m_recLinePath.Bottom) },
                        true, (float)cursor.m_lineStyle.m_dWidth, ChartExtensions.ToLineDash(cursor.m_lineStyle.m_enumPattern), cursor.m_lineStyle.m_iPatternScale, (RenderingDefinitions.LineAntialias)cursor.m_lineStyle.m_enumAntiAliasing, lineColor.ToArgb(), cursor.m_lineStyle.natjn);
                    m_rd.DrawWithDrawData(cursor.m_persistentGraphics);

                    if (cursor.m_enumStyle == CursorStyle.PointTracking)
                    {
                        // Tracking points are drawn inside the graph area clip, like the tracking
                        // above.
                        RectangleRD recArea = m_rd.GetClipRect();
                        m_rd.SetClipRect(m_viewXY.natrb);
                        // The point colours are saved so that the highlight lightening applies
                        // only to this draw; they are written back after the points are drawn.
                        ColorRD org1 = cursor.m_pointStyle.m_color1, org2 = cursor.m_pointStyle.m_color2, org3 = cursor.m_pointStyle.m_color3, orgBorder = cursor.m_pointStyle.m_colorBorder, orgTint = cursor.m_pointStyle.m_colorBitmapImageTint;
                        if (highlighted)
                        {
                            cursor.m_pointStyle.m_color1 = org1.CalculateGradient(ColorRD.FromArgb(org1.A, ColorRD.White), 50);
                            cursor.m_pointStyle.m_color2 = org2.CalculateGradient(ColorRD.FromArgb(org2.A, ColorRD.White), 50);
                            cursor.m_pointStyle.m_color3 = org3.CalculateGradient(ColorRD.FromArgb(org3.A, ColorRD.White), 50);
                            cursor.m_pointStyle.m_colorBorder = orgBorder.CalculateGradient(ColorRD.FromArgb(orgBorder.A, ColorRD.White), 50);
                            cursor.m_pointStyle.m_colorBitmapImageTint = ColorRD.Gray;
                        }
                        // Antialiasing is changed only when the point style differs from the
                        // current renderer state, and it is restored under the same condition.
                        bool wasAntialiased = m_rd.AntiAliasActive();
                        if (wasAntialiased != cursor.m_pointStyle.m_bAntialiasing)
                            m_rd.EnableAntiAlias(cursor.m_pointStyle.m_bAntialiasing);

                        // One draw data serves all points; after the first only its position changes.
                        DrawData dd = null;
                        PointShapeData pointShapeData = cursor.m_pointStyle.ToShapeSettings();
                        foreach (RenderingDefinitions.PointInt p in tmTrackingPoints)
                        {
                            m_rd.UpdatePointShapeDrawData(ref dd, p.X, p.Y, pointShapeData);
                            m_rd.DrawWithDrawData(dd);
                            pointShapeData.OnlyPositionChanged = true;
                            pointShapeData.position2D.X = p.X;
                            pointShapeData.position2D.Y = p.Y;
                        }
                        // The shared point draw data lives only for this loop and is released once
                        // all points are drawn.
                        DrawData.Dispose(dd);

                        if (wasAntialiased != cursor.m_pointStyle.m_bAntialiasing)
                            m_rd.EnableAntiAlias(wasAntialiased);
                        cursor.m_pointStyle.m_color1 = org1;
                        cursor.m_pointStyle.m_color2 = org2;
                        cursor.m_pointStyle.m_color3 = org3;
                        cursor.m_pointStyle.m_colorBorder = orgBorder;
                        cursor.m_pointStyle.m_colorBitmapImageTint = orgTint;
                        m_rd.SetClipRect(recArea);
                    }
                }

                // Hit rectangles of the tracking points: the shape grown by its border on every side; flags sit up and right of their anchor.
                cursor.m_recMouseGrabAreas.Clear();
                // Example: a 10×8 shape with border 1 at (100, 50) gives the rectangle (94, 45,
                // 12, 10). As a flag with body thickness 2, it moves right by 6 and up by 4,
                // giving (100, 41).
                float tmBorder = (float)cursor.m_pointStyle.m_dBorderWidth;
                foreach (RenderingDefinitions.PointInt p in tmTrackingPoints)
                {
                    // Flag shapes move their rectangle right by half the width plus half the body
                    // thickness, and up by half the height.
                    bool flag = cursor.m_pointStyle.m_enumShape == Shape.Flag || cursor.m_pointStyle.m_enumShape == Shape.FlagLightning;
                    float flagX = flag ? (float)(cursor.m_pointStyle.m_dWidth / 2 + cursor.m_pointStyle.m_dBodyThickness / 2) : 0f;
                    float flagY = flag ? (float)(-(cursor.m_pointStyle.m_dHeight / 2)) : 0f;
                    cursor.m_recMouseGrabAreas.Add(new RectangleRD((float)(p.X - cursor.m_pointStyle.m_dWidth / 2 - tmBorder + flagX), (float)(p.Y - cursor.m_pointStyle.m_dHeight / 2 - tmBorder + flagY), (float)(cursor.m_pointStyle.m_dWidth + 2 * tmBorder), (float)(cursor.m_pointStyle.m_dHeight + 2 * tmBorder)));
                }
            }
        }


        /// <summary>
        /// True when either of lmtct and lmtcs is zero or negative; the dashed grid generator
        /// returns null in that case.
        /// </summary>
        private bool m_iCtrlHeightTmpIsInvalid()
        {
            return lmtct <= 0 || lmtcs <= 0;
        }

        #endregion


    }
}

/*
 * Draws the chart's vertical line-series cursors for one X axis and one scale range, then rebuilds
 * the clickable track-point rectangles of each cursor. DrawCursors walks the view's cursor list
 * and converts each cursor's X value to a pixel column. For tracking or snapping cursors it
 * collects marker points from line series, from block series through TrackSeriesCursor, and from
 * high-low series, all into one per-cursor trackPoints list. The snap state is passed by reference
 * through every DrawCursorTrackingForSeries call and builds up across series; the cursor value is
 * then updated at most once. The vertical line and any point markers are drawn last.
 */
#pragma warning disable CS1591
using System;
using System.Collections.Generic;

namespace ElvaRo.WPF.Charting
{
    
    
    public sealed partial class LightningChart
    {
        
        /// <summary>
        /// Handles only cursors whose m_dXValue lies inside [minimum, maximum], bounds included,
        /// and whose m_bBehind equals behind, so a caller can draw behind-series and in-front
        /// cursors in separate calls. The pass value is used for nothing but asking the cursor's
        /// axis whether scale breaks are in range.
        /// </summary>
        private void DrawCursors(ElvaRo.WPF.Charting.Axes.AxisX axisX, double minimum, double maximum, bool behind, int pass)
        {
            // A null cursor list counts as zero cursors, so the early return below covers both
            // null and empty lists.
            int cursorCount = (this.m_viewXY.m_listCursors != null) ? this.m_viewXY.m_listCursors.Count : 0;
            if (cursorCount < 1)
            {
                // Returning here leaves the renderer's antialiasing state untouched; the switch
                // below happens only when at least one cursor exists.
                return;
            }
            // Cursor lines are drawn without antialiasing. The point-marker blocks further down
            // change it only for a moment and then restore the value they read.
            this.m_rd.EnableAntiAlias(false);
            // Cursors are processed from the last list entry back to the first.
            for (int cursorIndex = cursorCount - 1; cursorIndex >= 0; cursorIndex--)
            {
                ElvaRo.WPF.Charting.Views.ViewXY.LineSeriesCursor lineSeriesCursor = this.m_viewXY.m_listCursors[cursorIndex];
                // The range test uses negated comparisons, so a NaN X value passes both of them.
                // Such a cursor is caught later only if its pixel coordinate comes out NaN.
                if (!(lineSeriesCursor.m_dXValue < minimum) && !(maximum < lineSeriesCursor.m_dXValue) && lineSeriesCursor.m_bBehind == behind)
                {
                    if (lineSeriesCursor != null)
                    {
                        // Every in-range cursor is re-parented to this view on each draw, whatever
                        // its visibility.
                        lineSeriesCursor.SetNewParent(this.m_viewXY);
                    }
                    // Binds the X axis lazily from m_iAssignXAxisIndex. A negative index, or one
                    // at or past the axis count, leaves m_axisX null. The cursor then fails the
                    // axis test below unless axisX is null too.
                    if (lineSeriesCursor.m_axisX == null && lineSeriesCursor.m_iAssignXAxisIndex >= 0)
                    {
                        int axisCount = (this.m_viewXY.m_listXAxes != null) ? this.m_viewXY.m_listXAxes.Count : 0;
                        if (lineSeriesCursor.m_iAssignXAxisIndex < axisCount)
                        {
                            lineSeriesCursor.m_axisX = this.m_viewXY.m_listXAxes[lineSeriesCursor.m_iAssignXAxisIndex];
                        }
                    }
                    // The list is created for each cursor. A hidden cursor, or one bound to
                    // another axis, skips the drawing block but still reaches the hit-rectangle
                    // rebuild at the end, so its rectangle list ends up cleared and empty.
                    List<ElvaRo.RenderingDefinitions.PointInt> trackPoints = new List<ElvaRo.RenderingDefinitions.PointInt>();
                    if (lineSeriesCursor.Visible && lineSeriesCursor.m_axisX == axisX)
                    {
                        float cursorCoord = 0f;
                        float lineCoord = 0f;
                        // Inside this block m_axisX is the same object as axisX, so both branches
                        // make the same ValueToCoordPx call on the same axis and range.
                        if (lineSeriesCursor.m_bDraggedByUser)
                        {
                            lineCoord = lineSeriesCursor.m_axisX.ValueToCoordPx(lineSeriesCursor.m_dXValue, minimum, maximum);
                        }
                        else
                        {
                            lineCoord = axisX.ValueToCoordPx(lineSeriesCursor.m_dXValue, minimum, maximum);
                        }
                        // cursorCoord keeps the raw pixel position, possibly NaN, and the built-in
                        // series solvers below use it. lineCoord may instead be moved to a
                        // scale-break edge.
                        cursorCoord = lineCoord;
                        // A NaN coordinate with scale breaks in range means the value falls inside
                        // a break. The line is then placed at the nearer break edge. Example:
                        // break [10, 20] and value 13 give distances 3 and 7, so the begin edge is
                        // used. Value 15 gives a tie, which goes to the end edge.
                        if (ChartTools.IsNaN(lineCoord) && lineSeriesCursor.m_axisX.HasScaleBreaksInRange(pass))
                        {
                            ElvaRo.WPF.Charting.Axes.ScaleBreak scaleBreak = lineSeriesCursor.m_axisX.FindScaleBreakAt(lineSeriesCursor.m_dXValue);
                            if (scaleBreak != null)
                            {
                                if (Math.Abs(scaleBreak.m_dBegin - lineSeriesCursor.m_dXValue) < Math.Abs(scaleBreak.m_dEnd - lineSeriesCursor.m_dXValue))
                                {
                                    lineCoord = lineSeriesCursor.m_axisX.ValueToCoordPx(scaleBreak.m_dBegin, false, null);
                                }
                                else
                                {
                                    lineCoord = lineSeriesCursor.m_axisX.ValueToCoordPx(scaleBreak.m_dEnd, false, null);
                                }
                            }
                        }
                        // If the coordinate is still NaN, the cursor is skipped completely. The
                        // continue also bypasses the hit-rectangle rebuild, so the rectangles from
                        // the last successful draw remain.
                        if (ChartTools.IsNaN(lineCoord))
                        {
                            continue;
                        }
                        // Tracking work runs for the two tracking styles, and also for any other
                        // style when m_bSnapToPoints is set. A plain snapping cursor therefore
                        // still walks all series to find a snap target.
                        if (lineSeriesCursor.m_enumStyle == CursorStyle.HairCrossTracking || lineSeriesCursor.m_enumStyle == CursorStyle.PointTracking || lineSeriesCursor.m_bSnapToPoints)
                        {
                            global::System.Collections.Generic.IList<ElvaRo.WPF.Charting.SeriesXY.PointLineSeriesBase> allLineSeries = this.m_viewXY.GetAllLineSeries();
                            ElvaRo.RenderingDefinitions.RectangleRD oldClip = this.m_rd.GetClipRect();
                            // The clip is narrowed to the plot area while markers are collected,
                            // and restored below, also before the `continue` that skips a cursor.
                            this.m_rd.SetClipRect(this.m_viewXY.rbluo);
                            // The values from here through anyTracked belong to this cursor. They
                            // are shared by the line-series, block-series and high-low loops.
                            // originalX is taken before any snapping, so it stays the reference
                            // for deltas and for deciding whether the value moved.
                            bool snapped = false;
                            double snappedX = 0.0;
                            double originalX = lineSeriesCursor.m_dXValue;
                            double nearestDelta = 0.0;
                            bool anyTracked = false;
                            foreach (ElvaRo.WPF.Charting.SeriesXY.PointLineSeriesBase pointLineSeriesBase in allLineSeries)
                            {
                                // A series takes part only if it is visible, has cursor tracking
                                // enabled and uses the same X axis this call is drawing.
                                if (pointLineSeriesBase.m_bVisible && pointLineSeriesBase.m_bEnableCursorTracking && pointLineSeriesBase.m_axisX == axisX)
                                {
                                    ElvaRo.WPF.Charting.SeriesXY.ITrackable trackable = pointLineSeriesBase as ElvaRo.WPF.Charting.SeriesXY.ITrackable;
                                    // With no TrackLineSeries delegate every qualifying series is
                                    // tracked. A delegate that returns false excludes that series
                                    // for this cursor.
                                    if (lineSeriesCursor.TrackLineSeries?.Invoke(trackable) ?? true)
                                    {
                                        float trackCoord = lineCoord;
                                        LineSeriesCoordinateSolveResult solveResult = new LineSeriesCoordinateSolveResult
                                        {
                                            SolveStatus = LineSeriesSolveStatus.NoPointsFound
                                        };
                                        // A SolveYValue delegate that returns a value replaces the
                                        // built-in solving. trackCoord moves to its NearestX only
                                        // when its status is OK. A null delegate or a null return
                                        // falls through to the built-in solvers.
                                        LineSeriesCoordinateSolveResult? solved = lineSeriesCursor.SolveYValue?.Invoke(trackable);
                                        if (solved.HasValue)
                                        {
                                            solveResult = solved.Value;
                                            if (solveResult.SolveStatus == LineSeriesSolveStatus.OK)
                                            {
                                                trackCoord = solveResult.NearestX;
                                            }
                                        }
                                        else if (!(pointLineSeriesBase is ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries))
                                        {
                                            // Built-in solving covers high-low and progressive
                                            // single-line series at the raw cursorCoord. Freeform
                                            // series and any other type keep the NoPointsFound
                                            // result set above.
                                            ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesBase highLowSeriesBase = pointLineSeriesBase as ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesBase;
                                            if (highLowSeriesBase != null)
                                            {
                                                solveResult = ((ElvaRo.WPF.Charting.SeriesXY.ISingleLineSeriesSolveResultReturningSeries)highLowSeriesBase).SolveYCoordAtXCoord(cursorCoord, false);
                                            }
                                            else
                                            {
                                                ElvaRo.WPF.Charting.SeriesXY.ProgressiveSingleLineSeriesBase progressiveSingleLineSeriesBase = pointLineSeriesBase as ElvaRo.WPF.Charting.SeriesXY.ProgressiveSingleLineSeriesBase;
                                                if (progressiveSingleLineSeriesBase != null)
                                                {
                                                    solveResult = ((ElvaRo.WPF.Charting.SeriesXY.ISingleLineSeriesSolveResultReturningSeries)progressiveSingleLineSeriesBase).SolveYCoordAtXCoord(cursorCoord, false);
                                                }
                                            }
                                        }
                                        // rbjzn is called only when IsOutsideGraphX rejects nothing about
                                        // trackCoord. It receives the cursor's original X so it
                                        // can compare deltas and decide whether to snap.
                                        if (!this.IsOutsideGraphX(trackCoord))
                                        {
                                            anyTracked = true;
                                            // These series are not digital, so a NoPointsFound
                                            // digital result is passed only to fill the shared
                                            // DrawCursorTrackingForSeries signature.
                                            DigitalLineSeriesCoordinateSolveResult digitalLineSeriesCoordinateSolveResult = new DigitalLineSeriesCoordinateSolveResult
                                            {
                                                SolveStatus = LineSeriesSolveStatus.NoPointsFound
                                            };
                                            // The snap state and trackPoints are passed by
                                            // reference, so each tracked series can add marker
                                            // points and update the running snap candidate. The
                                            // series' own line color is passed as the marker
                                            // color.
                                            this.DrawCursorTrackingForSeries(axisX, minimum, maximum, lineSeriesCursor, trackPoints, ref snapped, ref snappedX, originalX, ref nearestDelta, pointLineSeriesBase, pointLineSeriesBase.m_lineStyle.m_color, ref trackCoord, ref solveResult, ref digitalLineSeriesCoordinateSolveResult, true);
                                        }
                                    }
                                }
                            }
                            // Sample-data block series, lite line series and digital line series
                            // are combined into one enumerable so that one loop handles them all
                            // as BlockSeriesBase.
                            MultiList blockSeries = new MultiList(this.m_viewXY.m_listSampleDataBlockSeries);
                            blockSeries.Add(this.m_viewXY.m_listLiteLineSeries);
                            blockSeries.Add(this.m_viewXY.m_listDigitalLineSeries);
                            foreach (ElvaRo.WPF.Charting.SeriesXY.BlockSeriesBase blockSeriesItem in blockSeries)
                            {
                                // Unlike the other two loops, this one neither checks
                                // IsOutsideGraphX nor sets anyTracked. A cursor that tracks only
                                // block series can therefore still be skipped by the outside-graph
                                // test further down.
                                this.TrackSeriesCursor(axisX, minimum, maximum, lineSeriesCursor, trackPoints, lineCoord, ref snapped, ref snappedX, originalX, ref nearestDelta, blockSeriesItem, true);
                            }
                            // The snap is applied only when some series reported one and the value
                            // actually changed, so an unchanged value raises no event. lineCoord
                            // is not recomputed here, so the line below is placed from the
                            // coordinate computed before the update.
                            if (snapped && snappedX != originalX)
                            {
                                lineSeriesCursor.UpdateValue(snappedX);
                                // The event is queued under a lock on rbixr itself. When rbixr is
                                // null the value still changes but no event entry is added.
                                if (this.rbixr != null)
                                {
                                    lock (this.rbixr)
                                    {
                                        lineSeriesCursor.AddToEventList(this.rbixr, snappedX);
                                    }
                                }
                            }
                            // High-low series are processed after the snap decision. They add
                            // hair-cross lines and marker points but never take part in snapping.
                            IList<ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesBase> allHighLowSeries = this.m_viewXY.GetAllHighLowSeries();
                            foreach (ElvaRo.WPF.Charting.SeriesXY.HighLowSeriesBase highLowSeries in allHighLowSeries)
                            {
                                if (highLowSeries.m_bVisible && highLowSeries.m_bEnableCursorTracking && highLowSeries.m_axisX == axisX)
                                {
                                    float highLowCoord = lineCoord;
                                    ElvaRo.WPF.Charting.SeriesXY.ISingleLineSeriesSolveResultReturningSeries solver = highLowSeries;
                                    ElvaRo.WPF.Charting.SeriesXY.ITrackable trackable = highLowSeries as ElvaRo.WPF.Charting.SeriesXY.ITrackable;
                                    LineSeriesCoordinateSolveResult solveResult = new LineSeriesCoordinateSolveResult
                                    {
                                        SolveStatus = LineSeriesSolveStatus.NoPointsFound
                                    };
                                    // The same rule applies as for line series: a value from the
                                    // cursor's SolveYValue delegate wins over the series' own
                                    // solver.
                                    LineSeriesCoordinateSolveResult? solved = lineSeriesCursor.SolveYValue?.Invoke(trackable);
                                    if (solved.HasValue)
                                    {
                                        solveResult = solved.Value;
                                        if (solveResult.SolveStatus == LineSeriesSolveStatus.OK)
                                        {
                                            highLowCoord = solveResult.NearestX;
                                        }
                                    }
                                    else
                                    {
                                        // The built-in solver uses the raw cursorCoord, not
                                        // lineCoord, which may have been moved to a scale-break
                                        // edge.
                                        solveResult = solver.SolveYCoordAtXCoord(cursorCoord, false);
                                    }
                                    // Only an OK result draws or records anything for this series.
                                    if (solveResult.SolveStatus == LineSeriesSolveStatus.OK)
                                    {
                                        bool singlePoint = false;
                                        // Snapping moves the tracking column to the solved
                                        // NearestX. Without snapping, a result made from exactly
                                        // one point sets singlePoint, and the top and bottom
                                        // coordinates then come from rbnle instead of the solve
                                        // result. When snapping is on, singlePoint stays false
                                        // even for a one-point result.
                                        if (lineSeriesCursor.m_bSnapToPoints)
                                        {
                                            highLowCoord = solveResult.NearestX;
                                        }
                                        else if (solveResult.PointCount == 1L)
                                        {
                                            singlePoint = true;
                                        }
                                        if (!this.IsOutsideGraphX(highLowCoord))
                                        {
                                            anyTracked = true;
                                            float bottomCoord = 0f;
                                            float topCoord = 0f;
                                            // rbnle receives highLowCoord by reference and fills
                                            // bottomCoord and topCoord. Those two values are used
                                            // only in the singlePoint branches below.
                                            highLowSeries.rbnle(ref highLowCoord, solveResult, singlePoint, ref bottomCoord, ref topCoord, minimum, maximum);
                                            if (lineSeriesCursor.m_enumStyle == CursorStyle.HairCrossTracking)
                                            {
                                                // A thin hair cross is always 1 pixel high.
                                                // Otherwise it takes the cursor's line width.
                                                float lineWidth = 1f;
                                                float lineY = 0f;
                                                if (lineSeriesCursor.m_bThinHairCross)
                                                {
                                                    lineWidth = 1f;
                                                }
                                                else
                                                {
                                                    lineWidth = (float)lineSeriesCursor.m_lineStyle.m_dWidth;
                                                }
                                                ElvaRo.RenderingDefinitions.ColorRD crossColor;
                                                if (lineSeriesCursor.m_bHairCrossColorMixing)
                                                {
                                                    // Color mixing blends the cursor color toward the
                                                    // series line color with a factor of 40. Otherwise
                                                    // the cursor color is used unchanged.
                                                    crossColor = lineSeriesCursor.m_lineStyle.m_color.CalculateGradient(highLowSeries.m_lineStyle.m_color, 40.0);
                                                }
                                                else
                                                {
                                                    crossColor = lineSeriesCursor.m_lineStyle.m_color;
                                                }
                                                // Area series get a single horizontal line at the
                                                // top edge. All other high-low series get two lines,
                                                // top and bottom, drawn from one reused rectangle.
                                                if (highLowSeries is ElvaRo.WPF.Charting.SeriesXY.AreaSeries)
                                                {
                                                    if (singlePoint)
                                                    {
                                                        if (lineSeriesCursor.m_bThinHairCross)
                                                        {
                                                            lineY = topCoord;
                                                        }
                                                        else
                                                        {
                                                            // A thick line is centred on the value. For example,
                                                            // width 3 at topCoord 100 gives a rectangle from
                                                            // 98.5 to 101.5. A thin line starts at the
                                                            // coordinate itself and covers 100 to 101.
                                                            lineY = topCoord - lineWidth / 2f;
                                                        }
                                                    }
                                                    else if (lineSeriesCursor.m_bThinHairCross)
                                                    {
                                                        lineY = solveResult.CoordTop;
                                                    }
                                                    else
                                                    {
                                                        lineY = solveResult.CoordTop - lineWidth / 2f;
                                                    }
                                                    // The line spans the plot width from the left
                                                    // margin. For example, rbixd 800 with margins 50 and
                                                    // 20 gives x 50 and width 730.
                                                    ElvaRo.RenderingDefinitions.RectangleRD areaCrossRect = new ElvaRo.RenderingDefinitions.RectangleRD((float)this.m_viewXY.m_iMarginLeft, lineY, (float)(this.rbixd - this.m_viewXY.m_iMarginLeft - this.m_viewXY.m_iMarginRight), lineWidth);
                                                    this.m_rd.DrawRect(areaCrossRect, crossColor);
                                                }
                                                else
                                                {
                                                    if (singlePoint)
                                                    {
                                                        if (lineSeriesCursor.m_bThinHairCross)
                                                        {
                                                            lineY = topCoord;
                                                        }
                                                        else
                                                        {
                                                            lineY = topCoord - lineWidth / 2f;
                                                        }
                                                    }
                                                    else if (lineSeriesCursor.m_bThinHairCross)
                                                    {
                                                        lineY = solveResult.CoordTop;
                                                    }
                                                    else
                                                    {
                                                        lineY = solveResult.CoordTop - lineWidth / 2f;
                                                    }
                                                    // The rectangle is built from the top coordinate and
                                                    // then reused for the bottom line, with only Y
                                                    // changed.
                                                    ElvaRo.RenderingDefinitions.RectangleRD crossRect = new ElvaRo.RenderingDefinitions.RectangleRD((float)this.m_viewXY.m_iMarginLeft, lineY, (float)(this.rbixd - this.m_viewXY.m_iMarginLeft - this.m_viewXY.m_iMarginRight), lineWidth);
                                                    this.m_rd.DrawRect(crossRect, crossColor);
                                                    if (singlePoint)
                                                    {
                                                        if (lineSeriesCursor.m_bThinHairCross)
                                                        {
                                                            lineY = bottomCoord;
                                                        }
                                                        else
                                                        {
                                                            lineY = bottomCoord - lineWidth / 2f;
                                                        }
                                                    }
                                                    else if (lineSeriesCursor.m_bThinHairCross)
                                                    {
                                                        lineY = solveResult.CoordBottom;
                                                    }
                                                    else
                                                    {
                                                        lineY = solveResult.CoordBottom - lineWidth / 2f;
                                                    }
                                                    // Only Y changes, so the bottom line has the same x
                                                    // extent, width and color as the top line.
                                                    crossRect.Y = lineY;
                                                    this.m_rd.DrawRect(crossRect, crossColor);
                                                }
                                            }
                                            else if (lineSeriesCursor.m_enumStyle == CursorStyle.PointTracking)
                                            {
                                                // Point tracking adds a bottom marker only for
                                                // HighLowSeries. Every high-low type gets a top
                                                // marker. Coordinates are cast to int, which
                                                // truncates the fractional part.
                                                float pointY = solveResult.CoordBottom;
                                                if (highLowSeries is ElvaRo.WPF.Charting.SeriesXY.HighLowSeries)
                                                {
                                                    if (singlePoint)
                                                    {
                                                        pointY = bottomCoord;
                                                    }
                                                    trackPoints.Add(new ElvaRo.RenderingDefinitions.PointInt((int)highLowCoord, (int)pointY));
                                                }
                                                if (singlePoint)
                                                {
                                                    pointY = topCoord;
                                                }
                                                else
                                                {
                                                    pointY = solveResult.CoordTop;
                                                }
                                                trackPoints.Add(new ElvaRo.RenderingDefinitions.PointInt((int)highLowCoord, (int)pointY));
                                            }
                                        }
                                    }
                                }
                            }
                            // If no series was tracked and lineCoord fails IsOutsideGraphX, the cursor is
                            // skipped without clearing its hit areas; the clip is restored first.
                            if (!anyTracked)
                            {
                                // A cursor with no tracked series is dropped when its own column
                                // is outside the graph, and the clip must be restored before the
                                // continue. If a series was tracked, the line is drawn even when
                                // lineCoord is outside.
                                if (this.IsOutsideGraphX(lineCoord))
                                {
                                    this.m_rd.SetClipRect(oldClip);
                                    continue;
                                }
                            }
                            // The clip saved before marker collection is restored, so the line
                            // drawing below runs under the caller's clip.
                            this.m_rd.SetClipRect(oldClip);
                        }
                        // A full-height cursor runs from y 0 over rbixc pixels. Otherwise it
                        // starts at the top margin and is as tall as the plot rectangle rbluo.
                        int top = 0;
                        int height = this.rbixc;
                        if (!lineSeriesCursor.m_bFullHeight)
                        {
                            top = this.m_viewXY.m_iMarginTop;
                            height = (int)this.m_viewXY.rbluo.Height;
                        }
                        // The left edge is lineCoord minus half the line width plus 0.5, rounded
                        // to an integer. Example: lineCoord 100 with width 3 gives 99, so the
                        // rectangle covers 99 to 102 and its centre, used for drawing, is 100.5.
                        float left = MathRoutines.RoundToInt((double)lineCoord - lineSeriesCursor.m_lineStyle.m_dWidth / 2.0 + 0.5);
                        // This rectangle is stored on the cursor, and the line endpoints below are
                        // read back from it.
                        lineSeriesCursor.m_rectVerticalLine = new ElvaRo.RenderingDefinitions.RectangleRD(left, top, (float)lineSeriesCursor.m_lineStyle.m_dWidth, height);
                        // A bitmap marker shape needs a live texture. One is created when the
                        // index is unset (negative) or the renderer reports it disposed, and the
                        // new index is saved back on the point style for later draws.
                        if (lineSeriesCursor.m_pointStyle.m_enumShape == Shape.Bitmap && (lineSeriesCursor.m_pointStyle.m_iBitmapResourceIndex < 0 || this.m_rd.IsTextureDisposed(lineSeriesCursor.m_pointStyle.m_iBitmapResourceIndex)))
                        {
                            lineSeriesCursor.m_pointStyle.m_iBitmapResourceIndex = this.m_rd.CreateTexture(lineSeriesCursor.m_pointStyle.m_renderingBitmap, lineSeriesCursor.m_pointStyle.m_iBitmapAlphaLevel);
                        }
                        // Highlight mode Simple blends the line color 50 toward white while
                        // keeping its alpha. Blink increments rbixa and blends toward rbiwi. Any
                        // other highlight value keeps the base color.
                        if (lineSeriesCursor.IsHighlighted())
                        {
                            ElvaRo.RenderingDefinitions.ColorRD lineColor = lineSeriesCursor.m_lineStyle.m_color;
                            if (lineSeriesCursor.m_mouseHighlight == Highlight.Simple)
                            {
                                lineColor = lineSeriesCursor.m_lineStyle.m_color.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.FromArgb(lineSeriesCursor.m_lineStyle.m_color.A, ElvaRo.RenderingDefinitions.ColorRD.White), 50.0);
                            }
                            else if (lineSeriesCursor.m_mouseHighlight == Highlight.Blink)
                            {
                                this.rbixa++;
                                lineColor = lineSeriesCursor.m_lineStyle.m_color.CalculateGradient(this.rbiwi, 50.0);
                            }
                            float lineX = (float)(lineSeriesCursor.m_rectVerticalLine.Left + lineSeriesCursor.m_lineStyle.m_dWidth / 2.0);
                            // The draw data in m_dd is passed by reference, so the cursor's draw
                            // data is rebuilt in place each frame instead of being kept
                            // separately.
                            this.m_rd.MakeLineDrawData(global::ElvaRo.RenderingDefinitions.LineDrawDataType.Undefined, ref lineSeriesCursor.m_dd, new ElvaRo.RenderingDefinitions.PointFloat[]
                            {
                                new ElvaRo.RenderingDefinitions.PointFloat(lineX, lineSeriesCursor.m_rectVerticalLine.Top), 
                                new ElvaRo.RenderingDefinitions.PointFloat(lineX, lineSeriesCursor.m_rectVerticalLine.Bottom)
                            }, true, (float)lineSeriesCursor.m_lineStyle.m_dWidth, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(lineSeriesCursor.m_lineStyle.m_enumPattern), lineSeriesCursor.m_lineStyle.m_iPatternScale, (global::ElvaRo.RenderingDefinitions.LineAntialias)lineSeriesCursor.m_lineStyle.m_enumAntiAliasing, lineColor.ToArgb(), lineSeriesCursor.m_lineStyle.m_dashStyle, false, false, true);
                            this.m_rd.DrawWithDrawData(lineSeriesCursor.m_dd);
                            // Markers are drawn only for PointTracking. They are clipped to the
                            // plot rectangle, and the previous clip is restored afterwards.
                            if (lineSeriesCursor.m_enumStyle == CursorStyle.PointTracking)
                            {
                                ElvaRo.RenderingDefinitions.RectangleRD previousClip = this.m_rd.GetClipRect();
                                this.m_rd.SetClipRect(this.m_viewXY.rbluo);
                                // The point-style colors are saved, lightened 50 toward white
                                // (rbkqz is set to gray) for the highlighted look, and written
                                // back after drawing, so the highlight never lasts on the style.
                                ElvaRo.RenderingDefinitions.ColorRD savedColor1 = lineSeriesCursor.m_pointStyle.m_color1RD;
                                ElvaRo.RenderingDefinitions.ColorRD savedColor2 = lineSeriesCursor.m_pointStyle.m_color2RD;
                                ElvaRo.RenderingDefinitions.ColorRD savedColor3 = lineSeriesCursor.m_pointStyle.m_color3RD;
                                ElvaRo.RenderingDefinitions.ColorRD savedColorA = lineSeriesCursor.m_pointStyle.m_colorBorderRD;
                                ElvaRo.RenderingDefinitions.ColorRD savedColorB = lineSeriesCursor.m_pointStyle.rbkqz;
                                lineSeriesCursor.m_pointStyle.m_color1RD = lineSeriesCursor.m_pointStyle.m_color1RD.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.FromArgb(lineSeriesCursor.m_pointStyle.m_color1RD.A, ElvaRo.RenderingDefinitions.ColorRD.White), 50.0);
                                lineSeriesCursor.m_pointStyle.m_color2RD = lineSeriesCursor.m_pointStyle.m_color2RD.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.FromArgb(lineSeriesCursor.m_pointStyle.m_color2RD.A, ElvaRo.RenderingDefinitions.ColorRD.White), 50.0);
                                lineSeriesCursor.m_pointStyle.m_color3RD = lineSeriesCursor.m_pointStyle.m_color3RD.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.FromArgb(lineSeriesCursor.m_pointStyle.m_color3RD.A, ElvaRo.RenderingDefinitions.ColorRD.White), 50.0);
                                lineSeriesCursor.m_pointStyle.m_colorBorderRD = lineSeriesCursor.m_pointStyle.m_colorBorderRD.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.FromArgb(lineSeriesCursor.m_pointStyle.m_colorBorderRD.A, ElvaRo.RenderingDefinitions.ColorRD.White), 50.0);
                                lineSeriesCursor.m_pointStyle.rbkqz = ElvaRo.RenderingDefinitions.ColorRD.Gray;
                                // Antialiasing is switched only when the point style needs a
                                // different state, and the same condition restores the saved state
                                // after the loop.
                                bool antialiasing = this.m_rd.AntiAliasActive();
                                if (antialiasing != lineSeriesCursor.m_pointStyle.m_bAntialiasing)
                                {
                                    this.m_rd.EnableAntiAlias(lineSeriesCursor.m_pointStyle.m_bAntialiasing);
                                }
                                global::ElvaRo.RenderingEngine.DrawData pointMesh = null;
                                global::ElvaRo.RenderingDefinitions.PointShapeData pointSettings = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(lineSeriesCursor.m_pointStyle);
                                // One mesh serves all markers. After each draw OnlyPositionChanged
                                // is set and position2D is set to the point just drawn, so every
                                // later update starts from settings that hold the previous
                                // marker's position.
                                foreach (ElvaRo.RenderingDefinitions.PointInt trackPoint in trackPoints)
                                {
                                    this.m_rd.UpdatePointShapeDrawData(ref pointMesh, trackPoint.X, trackPoint.Y, pointSettings);
                                    this.m_rd.DrawWithDrawData(pointMesh);
                                    pointSettings.OnlyPositionChanged = true;
                                    pointSettings.position2D.X = trackPoint.X;
                                    pointSettings.position2D.Y = trackPoint.Y;
                                }
                                // The shared mesh is released once, after all markers have been
                                // drawn.
                                global::ElvaRo.RenderingEngine.DrawData.Dispose(pointMesh);
                                if (antialiasing != lineSeriesCursor.m_pointStyle.m_bAntialiasing)
                                {
                                    this.m_rd.EnableAntiAlias(antialiasing);
                                }
                                lineSeriesCursor.m_pointStyle.m_color1RD = savedColor1;
                                lineSeriesCursor.m_pointStyle.m_color2RD = savedColor2;
                                lineSeriesCursor.m_pointStyle.m_color3RD = savedColor3;
                                lineSeriesCursor.m_pointStyle.m_colorBorderRD = savedColorA;
                                lineSeriesCursor.m_pointStyle.rbkqz = savedColorB;
                                this.m_rd.SetClipRect(previousClip);
                            }
                        }
                        else
                        {
                            // The non-highlighted path matches the highlighted one, except that it
                            // uses the base line color and leaves the point-style colors alone.
                            float lineX = (float)(lineSeriesCursor.m_rectVerticalLine.Left + lineSeriesCursor.m_lineStyle.m_dWidth / 2.0);
                            this.m_rd.MakeLineDrawData(global::ElvaRo.RenderingDefinitions.LineDrawDataType.Undefined, ref lineSeriesCursor.m_dd, new ElvaRo.RenderingDefinitions.PointFloat[]
                            {
                                new ElvaRo.RenderingDefinitions.PointFloat(lineX, lineSeriesCursor.m_rectVerticalLine.Top), 
                                new ElvaRo.RenderingDefinitions.PointFloat(lineX, lineSeriesCursor.m_rectVerticalLine.Bottom)
                            }, true, (float)lineSeriesCursor.m_lineStyle.m_dWidth, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(lineSeriesCursor.m_lineStyle.m_enumPattern), lineSeriesCursor.m_lineStyle.m_iPatternScale, (global::ElvaRo.RenderingDefinitions.LineAntialias)lineSeriesCursor.m_lineStyle.m_enumAntiAliasing, lineSeriesCursor.m_lineStyle.m_color.ToArgb(), lineSeriesCursor.m_lineStyle.m_dashStyle, false, false, true);
                            this.m_rd.DrawWithDrawData(lineSeriesCursor.m_dd);
                            if (lineSeriesCursor.m_enumStyle == CursorStyle.PointTracking)
                            {
                                ElvaRo.RenderingDefinitions.RectangleRD previousClip = this.m_rd.GetClipRect();
                                this.m_rd.SetClipRect(this.m_viewXY.rbluo);
                                bool antialiasing = this.m_rd.AntiAliasActive();
                                if (antialiasing != lineSeriesCursor.m_pointStyle.m_bAntialiasing)
                                {
                                    this.m_rd.EnableAntiAlias(lineSeriesCursor.m_pointStyle.m_bAntialiasing);
                                }
                                global::ElvaRo.RenderingEngine.DrawData pointMesh = null;
                                global::ElvaRo.RenderingDefinitions.PointShapeData pointSettings = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(lineSeriesCursor.m_pointStyle);
                                foreach (ElvaRo.RenderingDefinitions.PointInt trackPoint in trackPoints)
                                {
                                    this.m_rd.UpdatePointShapeDrawData(ref pointMesh, trackPoint.X, trackPoint.Y, pointSettings);
                                    this.m_rd.DrawWithDrawData(pointMesh);
                                    pointSettings.OnlyPositionChanged = true;
                                    pointSettings.position2D.X = trackPoint.X;
                                    pointSettings.position2D.Y = trackPoint.Y;
                                }
                                global::ElvaRo.RenderingEngine.DrawData.Dispose(pointMesh);
                                if (antialiasing != lineSeriesCursor.m_pointStyle.m_bAntialiasing)
                                {
                                    this.m_rd.EnableAntiAlias(antialiasing);
                                }
                                this.m_rd.SetClipRect(previousClip);
                            }
                        }
                    }
                    // Hit rectangles are rebuilt from this frame's trackPoints. A cursor that was
                    // not drawn, or that produced no markers, is left with an empty list.
                    lineSeriesCursor.m_listTrackPointRectangles.Clear();
                    // The border width widens each rectangle by that amount on every side.
                    float borderWidth = (float)lineSeriesCursor.m_pointStyle.m_dBorderWidth;
                    foreach (ElvaRo.RenderingDefinitions.PointInt trackPoint in trackPoints)
                    {
                        ElvaRo.RenderingDefinitions.RectangleRD hitRect;
                        // Flag shapes sit above and to the right of their anchor, so the rectangle
                        // moves right by half the width plus half the body thickness and up by
                        // half the height. Example: point (50, 40), size 10×8, border 1 and body 2
                        // give (44, 35, 12, 10) for plain shapes and (50, 31, 12, 10) for flags.
                        if (lineSeriesCursor.m_pointStyle.m_enumShape == Shape.Flag || lineSeriesCursor.m_pointStyle.m_enumShape == Shape.FlagLightning)
                        {
                            float offsetY = (float)(-(lineSeriesCursor.m_pointStyle.m_dHeight / 2.0));
                            float offsetX = (float)(lineSeriesCursor.m_pointStyle.m_dWidth / 2.0 + lineSeriesCursor.m_pointStyle.m_dBodyThickness / 2.0);
                            hitRect = new ElvaRo.RenderingDefinitions.RectangleRD((float)(trackPoint.X - lineSeriesCursor.m_pointStyle.m_dWidth / 2.0 - (double)borderWidth + (double)offsetX), (float)(trackPoint.Y - lineSeriesCursor.m_pointStyle.m_dHeight / 2.0 - (double)borderWidth + (double)offsetY), (float)(lineSeriesCursor.m_pointStyle.m_dWidth + 2.0 * (double)borderWidth), (float)(lineSeriesCursor.m_pointStyle.m_dHeight + 2.0 * (double)borderWidth));
                        }
                        else
                        {
                            hitRect = new ElvaRo.RenderingDefinitions.RectangleRD((float)(trackPoint.X - lineSeriesCursor.m_pointStyle.m_dWidth / 2.0 - (double)borderWidth), (float)(trackPoint.Y - lineSeriesCursor.m_pointStyle.m_dHeight / 2.0 - (double)borderWidth), (float)(lineSeriesCursor.m_pointStyle.m_dWidth + 2.0 * (double)borderWidth), (float)(lineSeriesCursor.m_pointStyle.m_dHeight + 2.0 * (double)borderWidth));
                        }
                        lineSeriesCursor.m_listTrackPointRectangles.Add(hitRect);
                    }
                }
            }
        }
        
        /// <summary>
        /// Builds a coordinate solve result for one block series at the cursor position and passes
        /// it, with the shared snap state and trackPoints, to DrawCursorTrackingForSeries. coord is
        /// the cursor pixel column used by the fallback coordinate solve, and track is passed
        /// through unchanged.
        /// </summary>
        private void TrackSeriesCursor(ElvaRo.WPF.Charting.Axes.AxisX axisX, double minimum, double maximum, ElvaRo.WPF.Charting.Views.ViewXY.LineSeriesCursor cursor, List<ElvaRo.RenderingDefinitions.PointInt> trackPoints, float coord, ref bool snapped, ref double snappedX, double originalX, ref double nearestDelta, ElvaRo.WPF.Charting.SeriesXY.BlockSeriesBase series, bool track = true)
        {
            // Series that are hidden, have tracking disabled or are bound to another X axis are
            // ignored, and nothing is drawn or recorded for them.
            if (series.m_bVisible && series.m_bEnableCursorTracking && series.m_axisX == axisX)
            {
                float trackCoord = coord;
                LineSeriesCoordinateSolveResult lineSeriesCoordinateSolveResult = new LineSeriesCoordinateSolveResult
                {
                    SolveStatus = LineSeriesSolveStatus.NoPointsFound
                };
                DigitalLineSeriesCoordinateSolveResult digitalLineSeriesCoordinateSolveResult = new DigitalLineSeriesCoordinateSolveResult
                {
                    SolveStatus = LineSeriesSolveStatus.NoPointsFound
                };
                // Value-based solving runs when rbneq is negative or the cursor does not snap. A
                // snapping cursor whose series already holds a non-negative rbneq skips straight
                // to the coordinate-based fallback below.
                if (series.rbneq < 0L || !cursor.m_bSnapToPoints)
                {
                    ElvaRo.WPF.Charting.SeriesXY.DigitalLineSeries digitalLineSeries = series as ElvaRo.WPF.Charting.SeriesXY.DigitalLineSeries;
                    if (digitalLineSeries != null)
                    {
                        // Digital series are solved at the cursor's data X value, not at its pixel
                        // column. The nearest index is saved in rbnsd.
                        DigitalLineSeriesValueSolveResult digitalValueResult = digitalLineSeries.SolveYValueAtXValue(cursor.m_dXValue);
                        if (digitalValueResult.SolveStatus == LineSeriesSolveStatus.OK)
                        {
                            digitalLineSeries.rbnsd = digitalValueResult.NearestDataPointIndex;
                            // MinIndex picks the sample used for the Y level. Snapping uses the
                            // nearest sample. Otherwise, a cursor left of the nearest sample uses
                            // the one before it, never below 0. Example: nearest index 5 at X 10.0
                            // with the cursor at 9.7 gives 4, and the cursor at 10.2 gives 5.
                            if (cursor.m_bSnapToPoints)
                            {
                                digitalLineSeriesCoordinateSolveResult.MinIndex = digitalValueResult.NearestDataPointIndex;
                            }
                            else if (cursor.m_dXValue < digitalValueResult.NearestX)
                            {
                                digitalLineSeriesCoordinateSolveResult.MinIndex = ((0L < digitalValueResult.NearestDataPointIndex) ? (digitalValueResult.NearestDataPointIndex - 1L) : 0L);
                            }
                            else
                            {
                                digitalLineSeriesCoordinateSolveResult.MinIndex = digitalValueResult.NearestDataPointIndex;
                            }
                            digitalLineSeriesCoordinateSolveResult.PointCount = 1L;
                            // rbnsm gets the starting block index and that block's sample index by
                            // reference.
                            int iLowProgressiveSide = digitalLineSeries.m_iStartBlockIndexForAllData;
                            int progressiveIndex = digitalLineSeries.m_aSampleIndex[iLowProgressiveSide];
                            // limitY is true when either kind of Y limit is active on the series,
                            // and is passed through to rbnsm.
                            bool limitY = digitalLineSeries.m_eLimitYToSegment != LimitYToSegment.None || digitalLineSeries.m_bLimitYToStackSegment;
                            // When the nearest sample is used, Y comes from the solver's YMin plus
                            // the series offset. Otherwise Y comes from the earlier point. Top and
                            // bottom are set to the same coordinate, which gives one marker level.
                            if (digitalLineSeriesCoordinateSolveResult.MinIndex == digitalValueResult.NearestDataPointIndex)
                            {
                                PointDouble2D point;
                                if (digitalLineSeries.rbnsm(digitalLineSeriesCoordinateSolveResult.MinIndex, ref iLowProgressiveSide, ref progressiveIndex, out point, limitY, false))
                                {
                                    digitalLineSeriesCoordinateSolveResult.CoordTop = (digitalLineSeriesCoordinateSolveResult.CoordBottom = digitalLineSeries.m_axisY.ValueToCoordNonDPI(digitalValueResult.YMin + digitalLineSeries.m_dOffset));
                                    digitalLineSeriesCoordinateSolveResult.NearestX = axisX.ValueToCoordPx(point.X, minimum, maximum);
                                }
                            }
                            else
                            {
                                PointDouble2D previousPoint;
                                if (digitalLineSeries.rbnsm(digitalLineSeriesCoordinateSolveResult.MinIndex, ref iLowProgressiveSide, ref progressiveIndex, out previousPoint, limitY, false))
                                {
                                    digitalLineSeriesCoordinateSolveResult.CoordTop = (digitalLineSeriesCoordinateSolveResult.CoordBottom = digitalLineSeries.m_axisY.ValueToCoordNonDPI(previousPoint.Y + digitalLineSeries.m_dOffset));
                                    digitalLineSeriesCoordinateSolveResult.NearestX = axisX.ValueToCoordPx(previousPoint.X, minimum, maximum);
                                }
                            }
                            digitalLineSeriesCoordinateSolveResult.SolveStatus = LineSeriesSolveStatus.OK;
                        }
                    }
                    else
                    {
                        // Other block series use the same rule for picking the sample. The nearest
                        // index is stored in rbneq, which makes the next snapping pass skip this
                        // value solve.
                        LineSeriesValueSolveResult valueResult = series.SolveYValueAtXValue(cursor.m_dXValue);
                        if (valueResult.SolveStatus == LineSeriesSolveStatus.OK)
                        {
                            series.rbneq = valueResult.NearestDataPointIndex;
                            if (cursor.m_dXValue < valueResult.NearestX)
                            {
                                lineSeriesCoordinateSolveResult.MinIndex = ((0 < valueResult.NearestDataPointIndex) ? (valueResult.NearestDataPointIndex - 1) : 0);
                            }
                            else
                            {
                                lineSeriesCoordinateSolveResult.MinIndex = valueResult.NearestDataPointIndex;
                            }
                            lineSeriesCoordinateSolveResult.PointCount = 1;
                            // When the nearest sample is used, Y comes from YMin plus the series
                            // offset and X from that sample. Otherwise both come from the
                            // preceding point.
                            if (lineSeriesCoordinateSolveResult.MinIndex == valueResult.NearestDataPointIndex)
                            {
                                PointDouble2D point;
                                series.GetPointAtIndex(lineSeriesCoordinateSolveResult.MinIndex, out point);
                                lineSeriesCoordinateSolveResult.CoordTop = (lineSeriesCoordinateSolveResult.CoordBottom = series.m_axisY.ValueToCoordNonDPI(valueResult.YMin + series.m_dOffset));
                                lineSeriesCoordinateSolveResult.NearestX = axisX.ValueToCoordPx(point.X, minimum, maximum);
                            }
                            else
                            {
                                PointDouble2D previousPoint;
                                series.GetPointAtIndex(lineSeriesCoordinateSolveResult.MinIndex, out previousPoint);
                                lineSeriesCoordinateSolveResult.CoordTop = (lineSeriesCoordinateSolveResult.CoordBottom = series.m_axisY.ValueToCoordNonDPI(previousPoint.Y + series.m_dOffset));
                                lineSeriesCoordinateSolveResult.NearestX = axisX.ValueToCoordPx(previousPoint.X, minimum, maximum);
                            }
                            lineSeriesCoordinateSolveResult.SolveStatus = LineSeriesSolveStatus.OK;
                        }
                    }
                }
                // When the value solve was skipped or failed, the series is solved at the pixel
                // column coord instead. Digital series use rbnss and the others use
                // SolveYCoordAtXCoordInt.
                if (!((series is ElvaRo.WPF.Charting.SeriesXY.DigitalLineSeries) ? (digitalLineSeriesCoordinateSolveResult.SolveStatus == LineSeriesSolveStatus.OK) : (lineSeriesCoordinateSolveResult.SolveStatus == LineSeriesSolveStatus.OK)))
                {
                    if (series is ElvaRo.WPF.Charting.SeriesXY.DigitalLineSeries)
                    {
                        digitalLineSeriesCoordinateSolveResult = (series as ElvaRo.WPF.Charting.SeriesXY.DigitalLineSeries).rbnss(coord, false);
                    }
                    else
                    {
                        lineSeriesCoordinateSolveResult = series.SolveYCoordAtXCoordInt(coord, -1, false);
                    }
                }
                // Both result structs are always passed. The one that does not match the series
                // type keeps its NoPointsFound status. The series' base color is used as the
                // marker color.
                this.DrawCursorTrackingForSeries(axisX, minimum, maximum, cursor, trackPoints, ref snapped, ref snappedX, originalX, ref nearestDelta, series, series.m_color, ref trackCoord, ref lineSeriesCoordinateSolveResult, ref digitalLineSeriesCoordinateSolveResult, track);
            }
        }
    }
}
#pragma warning restore CS1591

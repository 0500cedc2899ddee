/*
 * Draws the line-series cursors that belong to one X axis and collects the points where they meet
 * tracked series. DrawCursorsAtAxisX goes through the view's cursor list and skips cursors outside
 * the visible X range or on the wrong layer. For each remaining cursor it turns the X value into a
 * screen coordinate. For tracking or snapping cursors it solves each matching series at that
 * coordinate, gathering marker points in listCoordEx. It then draws the vertical line, normal or
 * highlighted, and for PointTracking the point markers. Finally it stores one hit rectangle per
 * marker. TrackBlockSeriesWithCursor does the solving for block-based series and, like the
 * line-series loop, hands results to mtvtl through shared by-ref accumulators.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LanneRen : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region Helper methods for DrawCursors method

        /// <summary>
        /// Draws every cursor whose axis is axisX and whose X value lies in [xMin, xMax], on the
        /// layer chosen by behind. drawPass is passed to the axis's mudds check, which decides
        /// whether a cursor inside a scale break is moved to the break edge.
        /// </summary>
        private void DrawCursorsAtAxisX(Axes.AxisX axisX, double xMin, double xMax, Boolean behind, int drawPass)
        {
            // A null cursor list counts as empty, so the method returns before touching any render
            // state.
            int iCount = (m_viewXY.m_listCursors != null ? m_viewXY.m_listCursors.Count : 0);
            if (iCount < 1)
                return;

            // Runs once for the whole call, before any cursor is drawn; the point-marker blocks
            // below compare against and restore this state around their own drawing.
            m_rd.mtten(false);

            // Walks the list from last to first, so cursors near the end are drawn before those
            // near the start.
            for (int i = iCount - 1; 0 <= i; i--)
            {
                ElvaRo.WPF.ChartingMVVM.Views.ViewXY.LineSeriesCursor cursor = m_viewXY.m_listCursors[i];

                // Both bounds are inclusive: a cursor exactly at xMin or xMax is still processed.
                if (cursor.m_dXValue < xMin || xMax < cursor.m_dXValue)
                    continue;

                // Each cursor is drawn only in the pass whose behind flag matches its own
                // m_bBehind, so one call draws only one layer.
                if (cursor.m_bBehind != behind)
                    continue;

                if (cursor != null)
                    cursor.muegn(m_viewXY);

                // Binds the cursor to an axis from its index only when no axis is set yet. A
                // negative or out-of-range index leaves mtwmv null, and the cursor then fails the
                // axisX comparison below.
                if (cursor.mtwmv == null)
                {
                    if (0 <= cursor.m_iAssignXAxisIndex)
                    {
                        // With a null axis list the upper bound is 0, so no index can pass.
                        if (cursor.m_iAssignXAxisIndex < (m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0))
                            cursor.mtwmv = m_viewXY.m_listXAxes[cursor.m_iAssignXAxisIndex];
                    }
                }

                // A new list per cursor. It stays empty unless a PointTracking cursor finds series
                // points, and it is read both by the marker drawing and by the hit-rectangle
                // rebuild at the end of the loop.
                List<ElvaRo.RenderingDefinitions.PointInt> listCoordEx = new List<ElvaRo.RenderingDefinitions.PointInt>();

                // Invisible cursors and cursors on another axis skip all drawing but still reach
                // the hit-rectangle rebuild, which then clears their rectangles.
                if (cursor.Visible)
                {
                    if (cursor.mtwmv == axisX)
                    {
                        // xCoordAbsolute keeps the coordinate from before any scale-break
                        // adjustment; the built-in series solvers use it, while drawing uses
                        // coordX.
                        float xCoordAbsolute = 0;
                        float coordX = 0;
                        // The mtwmu flag decides whether the cursor's own axis or axisX converts
                        // the value; both receive the same value and range.
                        if(cursor.mtwmu)
                        {
                            coordX = cursor.mtwmv.mtyav(cursor.m_dXValue, xMin, xMax);
                        }
                        else
                        {
                            coordX = axisX.mtyav(cursor.m_dXValue, xMin, xMax);
                        }
                        xCoordAbsolute = coordX;

                        // Applies only when the converted coordinate fails the same mtuev test
                        // used below to skip the cursor, and the axis accepts this drawPass. The
                        // cursor is then moved to the nearer edge of the scale break that contains
                        // its value, so it can still be drawn.
                        if (ChartTools.mtuev(coordX) && cursor.mtwmv.mudds(drawPass))
                        {
                            Axes.ScaleBreak scb = cursor.mtwmv.mudek(cursor.m_dXValue);
                            if (scb != null)
                            {
                                // Example: a break from 50 to 60 with the cursor at 52 gives
                                // distances 2 and 8, so the coordinate of 50 is used; at 57 the
                                // distances are 7 and 3, so 60 is used.
                                if (Math.Abs(scb.m_dBegin - cursor.m_dXValue) < Math.Abs(scb.m_dEnd - cursor.m_dXValue))
                                    coordX = cursor.mtwmv.mtyav(scb.m_dBegin);
                                else
                                    coordX = cursor.mtwmv.mtyav(scb.m_dEnd);
                            }
                        }

                        // Checked again after the scale-break step: a coordinate still rejected
                        // here skips the whole cursor, including its hit-rectangle rebuild, so
                        // mtxtv keeps its previous contents.
                        if (ChartTools.mtuev(coordX))
                        {
                            // Fully hidden: do not draw cursor.
                            continue;
                        }


                        // Vertical line(s) is/are partly hidden or visible: 
                        // paint cursor and calculate points if tracking enabled
                        if (cursor.m_enumStyle == CursorStyle.HairCrossTracking ||
                            cursor.m_enumStyle == CursorStyle.PointTracking ||
                            cursor.m_bSnapToPoints)
                        {
                            // Series tracking and snapping happen inside the clip set below; the
                            // saved region is put back after both tracking loops.
                            IList<SeriesXY.PointLineSeriesBase> listAllLineSeries = m_viewXY.GetAllLineSeries();

                            // Saves the current clipping region.
                            ElvaRo.RenderingDefinitions.RectangleRD clipRegion = m_rd.mttdu();

                            // Sets the new clipping region.
                            m_rd.mttdv(m_viewXY.mtxxm);

                            // Set once any series produces a trackable coordinate; together with
                            // mtvti(coordX) it decides after the loops whether the cursor is
                            // dropped.
                            bool track = false;
                            
                            // nearestXAvg, swingCoefNearest and digitalPointFound are shared by
                            // reference across every mtvtl and TrackBlockSeriesWithCursor call for
                            // this cursor, so results build up over all series.
                            double nearestXAvg = 0;
                            double xValue = cursor.m_dXValue;
                            double swingCoefNearest = 0;
                            
                            // Becomes true only inside mtvtl. When true, swingCoefNearest is
                            // compared with the cursor's original X value after all series are
                            // processed.
                            bool digitalPointFound = false;

                            foreach (SeriesXY.PointLineSeriesBase series in listAllLineSeries)
                            {
                                // Hidden series and series with cursor tracking turned off are
                                // never solved or marked.
                                if (!series.m_bVisible || !series.m_bEnableCursorTracking)
                                    continue;
                                // Only series bound to the axis being drawn are tracked, matching
                                // the cursor filter above.
                                if (series.mtwmv != axisX)
                                    continue;
                                
                                // The delegate acts as a filter. When TrackLineSeries is null the
                                // conditional call yields null, which is not false, so the series
                                // is tracked. Only an explicit false result excludes it.
                                if(cursor.TrackLineSeries?.Invoke(series as SeriesXY.ITrackable) != false)
                                {
                                    // Starts as NoPointsFound so that series with no solver, such
                                    // as freeform series when no SolveYValue result is given,
                                    // reach mtvtl without a solved point.
                                    LineSeriesCoordinateSolveResult ls = new LineSeriesCoordinateSolveResult()
                                    {
                                        SolveStatus = LineSeriesSolveStatus.NoPointsFound,
                                    };
                                    // Each series works on its own copy of the coordinate, so a
                                    // solver moving it to a nearest point does not affect the
                                    // other series.
                                    float tempCoordX = coordX;

                                    //new API handling
                                    var solvedValue = cursor.SolveYValue?.Invoke(series as SeriesXY.ITrackable);
                                    // A non-null result from the SolveYValue delegate replaces the
                                    // built-in solvers entirely. Its NearestX is used as the
                                    // coordinate only when the status is OK.
                                    if(solvedValue != null)
                                    {
                                        ls = solvedValue.Value;
                                        if(ls.SolveStatus == LineSeriesSolveStatus.OK)
                                        {
                                            tempCoordX = ls.NearestX;
                                        }
                                    }
                                    else if (!(series is SeriesXY.FreeformPointLineSeries))
                                    {
                                        // Without a callback result, only high-low and progressive
                                        // single-line series are solved here. Freeform series and
                                        // any other type keep the NoPointsFound result.
                                        if (series is SeriesXY.HighLowSeriesBase)
                                        {
                                            SeriesXY.ISingleLineSeriesSolveResultReturningSeries lsrs = series as SeriesXY.HighLowSeriesBase;
                                            // Both built-in solvers are given xCoordAbsolute, the
                                            // coordinate from before the scale-break edge
                                            // adjustment.
                                            ls = lsrs.SolveYCoordAtXCoord(xCoordAbsolute, false);
                                        }
                                        else if (series is SeriesXY.ProgressiveSingleLineSeriesBase)
                                        {
                                            SeriesXY.ISingleLineSeriesSolveResultReturningSeries lsrs = series as SeriesXY.ProgressiveSingleLineSeriesBase;
                                            ls = lsrs.SolveYCoordAtXCoord(xCoordAbsolute, false);
                                        }
                                    }
                                    
                                    // mtvtl is reached only when mtvti rejects this series'
                                    // coordinate, and only then is track set; the last argument
                                    // enables the tolerance check.
                                    if (!mtvti(tempCoordX))
                                    {
                                        track = true;
                                        DigitalLineSeriesCoordinateSolveResult dls = new DigitalLineSeriesCoordinateSolveResult()
                                        {
                                            SolveStatus = LineSeriesSolveStatus.NoPointsFound
                                        };
                                        // Passes the series line color and every shared
                                        // accumulator by reference. tempCoordX, ls and dls may be
                                        // changed by mtvtl, but they are per-series copies.
                                        mtvtl(axisX, xMin, xMax, cursor, listCoordEx,
                                            ref digitalPointFound, ref swingCoefNearest, xValue, ref nearestXAvg, series,
                                            series.m_lineStyle.mtsnw, ref tempCoordX, ref ls, ref dls, true);
                                    }
                                }
                            }
                            
                            // The collection starts with the sample data block series, and the
                            // lite and digital line series are given to it through mtsgx. It is
                            // then enumerated as BlockSeriesBase, so each element goes through
                            // TrackBlockSeriesWithCursor.
                            jjkto additionalSeriesToCheck = new jjkto(m_viewXY.m_listSampleDataBlockSeries);
                            additionalSeriesToCheck.mtsgx(m_viewXY.m_listLiteLineSeries);
                            additionalSeriesToCheck.mtsgx(m_viewXY.m_listDigitalLineSeries);
                            foreach (SeriesXY.BlockSeriesBase blockSeries in additionalSeriesToCheck)
                            {
                                // Receives coordX, which may already be adjusted to a scale-break
                                // edge. checkTolerance keeps its default of true.
                                TrackBlockSeriesWithCursor(axisX, xMin, xMax, cursor, listCoordEx, coordX, ref digitalPointFound, ref swingCoefNearest, xValue, ref nearestXAvg,
                                    blockSeries);
                            }
                            // Compared against the cursor's original X value. Example: a cursor at
                            // 10.3 whose nearest digital point lies at 10.0 calls mtudc and mtxub
                            // with 10.0; if the value is already 10.0, nothing is called.
                            if (digitalPointFound)
                            {
                                if (swingCoefNearest != xValue)
                                {
                                    cursor.mtudc(swingCoefNearest);
                                    // mtxub runs only when mturq exists, and it is held under a
                                    // lock on mturq for the duration of that call.
                                    if (mturq != null)
                                    {
                                        lock (mturq)
                                        {
                                            cursor.mtxub(mturq, swingCoefNearest);
                                        }
                                    }
                                }
                            }

                            // High-low series get a second, separate pass. Here the cursor draws
                            // its own horizontal hair-cross lines or collects marker points
                            // directly, instead of going through mtvtl.
                            foreach (SeriesXY.HighLowSeriesBase series in m_viewXY.GetAllHighLowSeries())
                            {
                                if (!series.m_bVisible || !series.m_bEnableCursorTracking)
                                    continue;
                                if (series.mtwmv != axisX)
                                    continue;
                                // The same per-series coordinate copy as in the first loop;
                                // snapping and mtzzm may change it without touching coordX.
                                float tempCoordX = coordX;

                                SeriesXY.ISingleLineSeriesSolveResultReturningSeries lsrs = series;

                                LineSeriesCoordinateSolveResult ls = new LineSeriesCoordinateSolveResult()
                                {
                                    SolveStatus = LineSeriesSolveStatus.NoPointsFound,
                                };
                                // As in the first loop, a non-null SolveYValue result takes
                                // priority. Otherwise the series' own single-argument solver is
                                // used, again with the coordinate from before the scale-break
                                // adjustment.
                                var solvedValue = cursor.SolveYValue?.Invoke(series as SeriesXY.ITrackable);
                                if(solvedValue != null)
                                {
                                    ls = solvedValue.Value;
                                    if(ls.SolveStatus == LineSeriesSolveStatus.OK)
                                    {
                                        tempCoordX = ls.NearestX;
                                    }
                                }
                                else
                                {
                                    ls = lsrs.SolveYCoordAtXCoord(xCoordAbsolute);
                                }
                                


                                // Series whose solve did not return OK produce no line and no
                                // marker for this cursor.
                                if (ls.SolveStatus == LineSeriesSolveStatus.OK)
                                {
                                    Boolean seriesIsDigital = false;

                                    // With snapping, the coordinate jumps to the nearest data
                                    // point. Without snapping, a result covering exactly one point
                                    // marks the series as digital, and the Y values then come from
                                    // mtzzm instead of ls.
                                    if (cursor.m_bSnapToPoints)
                                        tempCoordX = (float)ls.NearestX;
                                    else
                                    {
                                        
                                        if(ls.PointCount == 1)
                                        {
                                            seriesIsDigital = true;
                                        }
                                    }

                                    // The same mtvti gate as in the line-series loop; only
                                    // accepted coordinates set track and draw.
                                    if (!mtvti(tempCoordX))
                                    {
                                        track = true;

                                        // Filled by mtzzm through ref together with tempCoordX;
                                        // only used when seriesIsDigital is true.
                                        float seriesBottomValue = 0;
                                        float seriesTopValue = 0;

                                        series.mtzzm(ref tempCoordX, ls, seriesIsDigital, ref seriesBottomValue, ref seriesTopValue, xMin, xMax);

                                        if (cursor.m_enumStyle == CursorStyle.HairCrossTracking)
                                        {
                                            // The hair-cross line thickness is 1 for thin
                                            // hair-cross cursors, otherwise the cursor line width.
                                            float thickness = 1;
                                            float currSeriesCoordY = 0; // The y value

                                            if (cursor.m_bThinHairCross == true)
                                            {
                                                thickness = 1;
                                            }
                                            else
                                            {
                                                thickness = (float)cursor.m_lineStyle.m_dWidth;
                                            }

                                            ElvaRo.RenderingDefinitions.ColorRD colorEx;
                                            // With colour mixing on, the cursor color is combined
                                            // with the series line color through mtssg at 40;
                                            // otherwise the cursor color is used unchanged.
                                            if (cursor.m_bHairCrossColorMixing == true)
                                            {
                                                colorEx = cursor.m_lineStyle.mtsnw.mtssg(
                                                    series.m_lineStyle.mtsnw,
                                                    40);
                                            }
                                            else
                                            {
                                                colorEx = cursor.m_lineStyle.mtsnw;
                                            }

                                            // Area series get one horizontal line at the top
                                            // value. Other high-low series get two lines, top and
                                            // bottom.
                                            if (series is SeriesXY.AreaSeries)
                                            {
                                                // Draw area cursor:

                                                if (seriesIsDigital == true)
                                                {
                                                    if (cursor.m_bThinHairCross == true)
                                                    {
                                                        currSeriesCoordY = seriesTopValue;
                                                    }
                                                    else
                                                    {
                                                        // Offsets by half the thickness so the rectangle is
                                                        // centered on the value. Example: thickness 3 and
                                                        // top value 100 give Y 98.5, so the band covers 98.5
                                                        // to 101.5.
                                                        currSeriesCoordY = seriesTopValue - thickness / 2;
                                                    }
                                                }
                                                else
                                                {
                                                    if (cursor.m_bThinHairCross == true)
                                                    {
                                                        currSeriesCoordY = ls.CoordTop;
                                                    }
                                                    else
                                                    {
                                                        currSeriesCoordY = ls.CoordTop - thickness / 2;
                                                    }
                                                }

                                                // The band starts at the left margin and is as wide
                                                // as mturc minus both margins, so it spans the plot
                                                // area horizontally.
                                                ElvaRo.RenderingDefinitions.RectangleRD rc = new ElvaRo.RenderingDefinitions.RectangleRD(
                                                    m_viewXY.m_iMarginLeft,
                                                    currSeriesCoordY,
                                                    mturc - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight,
                                                    thickness);
                                                m_rd.mttdw(rc, colorEx);
                                            }
                                            else
                                            {
                                                // Draw line cursor:

                                                if (seriesIsDigital == true)
                                                {
                                                    // Same choice as the area branch: the digital value
                                                    // from mtzzm or the solver's CoordTop, moved up by
                                                    // half the thickness unless the hair cross is thin.
                                                    if (cursor.m_bThinHairCross == true)
                                                    {
                                                        currSeriesCoordY = seriesTopValue;
                                                    }
                                                    else
                                                    {
                                                        currSeriesCoordY = seriesTopValue - thickness / 2;
                                                    }
                                                }
                                                else
                                                {
                                                    if (cursor.m_bThinHairCross == true)
                                                    {
                                                        currSeriesCoordY = ls.CoordTop;
                                                    }
                                                    else
                                                    {
                                                        currSeriesCoordY = ls.CoordTop - thickness / 2;
                                                    }
                                                }

                                                // The rectangle is reused for the bottom line below;
                                                // only its Y changes.
                                                ElvaRo.RenderingDefinitions.RectangleRD rc = new ElvaRo.RenderingDefinitions.RectangleRD(
                                                    m_viewXY.m_iMarginLeft,
                                                    currSeriesCoordY,
                                                    mturc - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight,
                                                    thickness);
                                                m_rd.mttdw(rc, colorEx);

                                                // Coordinate Bottom
                                                if (seriesIsDigital == true)
                                                {
                                                    // The bottom line follows the same rule with
                                                    // seriesBottomValue or ls.CoordBottom.
                                                    if (cursor.m_bThinHairCross == true)
                                                    {
                                                        currSeriesCoordY = seriesBottomValue;
                                                    }
                                                    else
                                                    {
                                                        currSeriesCoordY = seriesBottomValue - thickness / 2;
                                                    }
                                                }
                                                else
                                                {
                                                    if (cursor.m_bThinHairCross == true)
                                                    {
                                                        currSeriesCoordY = ls.CoordBottom;
                                                    }
                                                    else
                                                    {
                                                        currSeriesCoordY = ls.CoordBottom - thickness / 2;
                                                    }
                                                }

                                                rc.Y = currSeriesCoordY;

                                                m_rd.mttdw(rc, colorEx);
                                            }
                                        }
                                        else if (cursor.m_enumStyle == CursorStyle.PointTracking)
                                        {
                                            // Plain HighLowSeries get a bottom marker added before
                                            // the top marker; other high-low series get only the
                                            // top marker.
                                            float yValue = ls.CoordBottom;
                                            if (series is SeriesXY.HighLowSeries)
                                            {
                                                if (seriesIsDigital)
                                                    yValue = seriesBottomValue;
                                                // The casts to Int32 drop the fraction toward zero,
                                                // so 120.8 becomes 120.
                                                listCoordEx.Add(new ElvaRo.RenderingDefinitions.PointInt(((Int32)tempCoordX), ((Int32)yValue)));
                                            }

                                            // The top marker uses the mtzzm value for digital
                                            // results and the solver's CoordTop otherwise.
                                            if (seriesIsDigital)
                                                yValue = seriesTopValue;
                                            else
                                                yValue = ls.CoordTop;
                                            listCoordEx.Add(new ElvaRo.RenderingDefinitions.PointInt(((Int32)tempCoordX), ((Int32)yValue)));
                                        }
                                    }
                                }
                            } // End of foreach (SeriesXY.HighLowSeriesBase series in m_viewXY.GetAllHighLowSeries())

                            // When no series was tracked and the cursor's own coordinate is
                            // rejected by mtvti, the cursor is skipped: no vertical line is drawn
                            // and its hit rectangles are not rebuilt.
                            if (!track && mtvti(coordX))
                            {
                                continue;
                            }

                            // Restores the previous clipping region.
                            m_rd.mttdv(clipRegion);
                        }  // End of if (cursor.m_enumStyle == CursorStyle.HairCrossTracking || cursor.m_enumStyle == CursorStyle.PointTracking || cursor.m_bSnapToPoints)

                        // Full-height cursors span from 0 over mturb. Otherwise they span the area
                        // of mtxxm, starting at the top margin.
                        Int32 y = 0;
                        Int32 dy = mturb;
                        if (!cursor.m_bFullHeight)
                        {
                            y = m_viewXY.m_iMarginTop;
                            dy = (Int32)m_viewXY.mtxxm.Height;
                        }

                        // Centers the line on coordX. Example: coordX 100.3 and width 3 give 100.3
                        // - 1.5 + 0.5 = 99.3, which rounds to 99, so the rectangle covers 99 to
                        // 102.
                        float x = MathRoutines.RoundToInt((double)coordX - cursor.m_lineStyle.m_dWidth / 2 + 0.5);
                        // mtxtu is stored on the cursor so the drawing below, and any code reading
                        // the cursor later, use the same rectangle.
                        cursor.mtxtu = new ElvaRo.RenderingDefinitions.RectangleRD(x, y, (float)cursor.m_lineStyle.m_dWidth, dy);

                        // For bitmap markers, the handle in mtqro is recreated from mtubm and the
                        // alpha level when it is negative or when mtrqc reports it, and the new
                        // handle is stored back on the style.
                        if (cursor.m_pointStyle.m_enumShape == Shape.Bitmap)
                        {
                            if (0 > cursor.m_pointStyle.mtqro || m_rd.mtrqc(cursor.m_pointStyle.mtqro))
                            {
                                cursor.m_pointStyle.mtqro = m_rd.mtqig(cursor.m_pointStyle.mtubm, cursor.m_pointStyle.m_iBitmapAlphaLevel);
                            }
                        }

                        // A highlighted cursor draws its line in a changed color and, for
                        // PointTracking, brighter markers. The non-highlighted branch below draws
                        // the same shapes in the configured colors.
                        if (cursor.IsHighlighted())
                        {
                            ElvaRo.RenderingDefinitions.ColorRD highlightColor = cursor.m_lineStyle.mtsnw;
                            if (cursor.m_mouseHighlight == Highlight.Simple)
                            {
                                // Builds white with the line color's own alpha, so mixing at 50
                                // changes the hue without changing transparency.
                                ElvaRo.RenderingDefinitions.ColorRD tmp = ElvaRo.RenderingDefinitions.ColorRD.FromArgb((Int32)cursor.m_lineStyle.mtsnw.A, ElvaRo.RenderingDefinitions.ColorRD.White);
                                highlightColor = cursor.m_lineStyle.mtsnw.mtssg(tmp, 50);
                            }
                            else if(cursor.m_mouseHighlight == Highlight.Blink)
                            {
                                // Blink increments mtuqz on every highlighted draw and mixes with
                                // mtuqh.
                                mtuqz++;
                                highlightColor = cursor.m_lineStyle.mtsnw.mtssg(mtuqh, 50);
                            }

                            // The line's X is the middle of mtxtu. Example: Left 99 and width 3
                            // give 100.5.
                            float xCoord = (float)(cursor.mtxtu.Left + cursor.m_lineStyle.m_dWidth / 2);
                            // Draws a two-point vertical line from the top to the bottom of mtxtu.
                            // cursor.mtqyh is passed by reference so the cursor keeps the object,
                            // which mttde then receives.
                            m_rd.mudwd(
                                jjknk.mtsld,
                                ref cursor.mtqyh,
                                new ElvaRo.RenderingDefinitions.PointFloat[] {
                                            new ElvaRo.RenderingDefinitions.PointFloat(xCoord, cursor.mtxtu.Top),
                                            new ElvaRo.RenderingDefinitions.PointFloat(xCoord, cursor.mtxtu.Bottom) },
                                true,
                                (float)cursor.m_lineStyle.m_dWidth,
                                jjkrh.mttmf(cursor.m_lineStyle.m_enumPattern),
                                (float)cursor.m_lineStyle.m_iPatternScale,
                                (jjkmx)cursor.m_lineStyle.m_enumAntiAliasing,
                                highlightColor.mtssf(),
                                cursor.m_lineStyle.mtwja,
                                false,
                                false,
                                true);
                            m_rd.mttde(cursor.mtqyh);

                            // Markers are drawn only for PointTracking cursors and are clipped to
                            // the same area as the tracking.
                            if (cursor.m_enumStyle == CursorStyle.PointTracking)
                            {
                                // Saves the current clipping region.
                                ElvaRo.RenderingDefinitions.RectangleRD clipRegion = m_rd.mttdu();

                                // Sets the new clipping region.
                                m_rd.mttdv(m_viewXY.mtxxm);

                                // Saves point colors
                                ElvaRo.RenderingDefinitions.ColorRD savedColor1 = cursor.m_pointStyle.mtubx;
                                // All five point colors are saved before being overwritten and
                                // restored after drawing, so the highlight never changes the
                                // cursor's configured style.
                                ElvaRo.RenderingDefinitions.ColorRD savedColor2 = cursor.m_pointStyle.mtuby;
                                ElvaRo.RenderingDefinitions.ColorRD savedColor3 = cursor.m_pointStyle.mtwnz;
                                ElvaRo.RenderingDefinitions.ColorRD savedColor4 = cursor.m_pointStyle.mtwny;
                                ElvaRo.RenderingDefinitions.ColorRD savedColor5 = cursor.m_pointStyle.mtwoa;

                                // Change colors to highlighted
                                cursor.m_pointStyle.mtubx = cursor.m_pointStyle.mtubx.mtssg(ElvaRo.RenderingDefinitions.ColorRD.FromArgb((Int32)cursor.m_pointStyle.mtubx.A, ElvaRo.RenderingDefinitions.ColorRD.White), 50);
                                cursor.m_pointStyle.mtuby = cursor.m_pointStyle.mtuby.mtssg(ElvaRo.RenderingDefinitions.ColorRD.FromArgb((Int32)cursor.m_pointStyle.mtuby.A, ElvaRo.RenderingDefinitions.ColorRD.White), 50);
                                cursor.m_pointStyle.mtwnz = cursor.m_pointStyle.mtuby.mtssg(ElvaRo.RenderingDefinitions.ColorRD.FromArgb((Int32)cursor.m_pointStyle.mtwnz.A, ElvaRo.RenderingDefinitions.ColorRD.White), 50);
                                cursor.m_pointStyle.mtwny = cursor.m_pointStyle.mtwny.mtssg(ElvaRo.RenderingDefinitions.ColorRD.FromArgb((Int32)cursor.m_pointStyle.mtwny.A, ElvaRo.RenderingDefinitions.ColorRD.White), 50);
                                cursor.m_pointStyle.mtwoa = ElvaRo.RenderingDefinitions.ColorRD.Gray;

                                // The current mttem value is compared with the marker style's
                                // antialiasing flag. mtten is called only when they differ, and
                                // the saved value is put back after the markers.
                                Boolean useAnitialis = m_rd.mttem();
                                if (useAnitialis != cursor.m_pointStyle.m_bAntialiasing)
                                    m_rd.mtten(cursor.m_pointStyle.m_bAntialiasing);

                                // ctx starts null and is passed by reference to every mudxa call,
                                // so all markers share one context. mtsbk receives it once after
                                // the loop, even when no marker was drawn.
                                jjksk ctx = null;
                                jjkok point = jjkrh.mttlf(cursor.m_pointStyle);
                                foreach (ElvaRo.RenderingDefinitions.PointInt coord in listCoordEx)
                                {
                                    m_rd.mudxa(ref ctx, coord.X, coord.Y, point);
                                    m_rd.mttde(ctx);
                                    // After each marker, point is updated with mtssc set and the
                                    // coordinate just drawn stored in mtsrv, so the next mudxa
                                    // call sees the previous marker's position.
                                    point.mtssc = true;
                                    point.mtsrv.X = coord.X;
                                    point.mtsrv.Y = coord.Y;
                                }

                                jjksk.mtsbk(ctx);

                                if (useAnitialis != cursor.m_pointStyle.m_bAntialiasing)
                                    m_rd.mtten(useAnitialis);

                                // Restores point colors
                                cursor.m_pointStyle.mtubx = savedColor1;
                                // Restores the colors saved before the highlight, in the same
                                // order they were taken.
                                cursor.m_pointStyle.mtuby = savedColor2;
                                cursor.m_pointStyle.mtwnz = savedColor3;
                                cursor.m_pointStyle.mtwny = savedColor4;
                                cursor.m_pointStyle.mtwoa = savedColor5;

                                // Restores the previous clipping region.
                                m_rd.mttdv(clipRegion);
                            }
                        }
                        else
                        {
                            // Same centered X and line draw as the highlighted branch, but with
                            // the cursor line color unchanged.
                            float xCoord = (float)(cursor.mtxtu.Left + cursor.m_lineStyle.m_dWidth / 2);
                            m_rd.mudwd(
                                jjknk.mtsld,
                                ref cursor.mtqyh,
                                new ElvaRo.RenderingDefinitions.PointFloat[] {
                                            new ElvaRo.RenderingDefinitions.PointFloat(xCoord, cursor.mtxtu.Top),
                                            new ElvaRo.RenderingDefinitions.PointFloat(xCoord, cursor.mtxtu.Bottom) },
                                true,
                                (float)cursor.m_lineStyle.m_dWidth,
                                jjkrh.mttmf(cursor.m_lineStyle.m_enumPattern),
                                (float)cursor.m_lineStyle.m_iPatternScale,
                                (jjkmx)cursor.m_lineStyle.m_enumAntiAliasing,
                                cursor.m_lineStyle.mtsnw.mtssf(),
                                cursor.m_lineStyle.mtwja,
                                false,
                                false,
                                true);
                            m_rd.mttde(cursor.mtqyh);

                            // Same marker drawing as in the highlighted branch, with the point
                            // colors left as configured.
                            if (cursor.m_enumStyle == CursorStyle.PointTracking)
                            {
                                // Saves the current clipping region.
                                ElvaRo.RenderingDefinitions.RectangleRD clipRegion = m_rd.mttdu();

                                // Sets the new clipping region.
                                m_rd.mttdv(m_viewXY.mtxxm);

                                // The same compare, set and restore of the mttem value as in the
                                // highlighted branch.
                                Boolean useAnitialis = m_rd.mttem();
                                if (useAnitialis != cursor.m_pointStyle.m_bAntialiasing)
                                    m_rd.mtten(cursor.m_pointStyle.m_bAntialiasing);

                                // The same shared-context marker loop as above: one context across
                                // all points, with mtssc and mtsrv updated after each.
                                jjksk ctx = null;
                                jjkok point = jjkrh.mttlf(cursor.m_pointStyle);
                                foreach (ElvaRo.RenderingDefinitions.PointInt coord in listCoordEx)
                                {
                                    m_rd.mudxa(ref ctx, coord.X, coord.Y, point);
                                    m_rd.mttde(ctx);
                                    point.mtssc = true;
                                    point.mtsrv.X = coord.X;
                                    point.mtsrv.Y = coord.Y;
                                }

                                jjksk.mtsbk(ctx);

                                if (useAnitialis != cursor.m_pointStyle.m_bAntialiasing)
                                    m_rd.mtten(useAnitialis);

                                // Restores the previous clipping region.
                                m_rd.mttdv(clipRegion);
                            }
                        }
                    } // End of if (cursor.mtwmv == axisX)
                } // End of if (cursor.Visible == true)

                // Hit rectangles are rebuilt from scratch on each call, one per collected marker.
                // A cursor with no markers, including one that is invisible or on another axis,
                // ends up with an empty mtxtv.
                cursor.mtxtv.Clear();
                // The border width widens each rectangle by its value on every side.
                float borderWidth = (float)cursor.m_pointStyle.m_dBorderWidth;
                foreach (var point in listCoordEx)
                {
                    ElvaRo.RenderingDefinitions.RectangleRD rc;
                    // Flag shapes are shifted right by half the width plus half the body thickness
                    // and up by half the height. This covers the flag body, which sits beside the
                    // point rather than centered on it.
                    if (cursor.m_pointStyle.m_enumShape == Shape.Flag || cursor.m_pointStyle.m_enumShape == Shape.FlagLightning)
                    {
                        float moveByY = (float)(-(cursor.m_pointStyle.m_dHeight / 2.0));
                        // Example: width 10, height 8, body thickness 2 and border 1 give moveByX
                        // 6 and moveByY -4, so the rectangle starts at (X, Y - 9) and measures 12
                        // by 10.
                        float moveByX = (float)(cursor.m_pointStyle.m_dWidth / 2.0 + (cursor.m_pointStyle.m_dBodyThickness) / 2.0);
                        rc = new ElvaRo.RenderingDefinitions.RectangleRD(
                            (float)(point.X - cursor.m_pointStyle.m_dWidth / 2.0 - borderWidth + moveByX),
                            (float)(point.Y - cursor.m_pointStyle.m_dHeight / 2.0 - borderWidth + moveByY),
                            (float)(cursor.m_pointStyle.m_dWidth + 2 * borderWidth),
                            (float)(cursor.m_pointStyle.m_dHeight + 2 * borderWidth));
                    }
                    else
                    {
                        // Other shapes are centered on the point. With width 10, height 8 and
                        // border 1, the rectangle starts at (X - 6, Y - 5) and measures 12 by 10.
                        rc = new ElvaRo.RenderingDefinitions.RectangleRD(
                            (float)(point.X - cursor.m_pointStyle.m_dWidth / 2.0 - borderWidth),
                            (float)(point.Y - cursor.m_pointStyle.m_dHeight / 2.0 - borderWidth),
                            (float)(cursor.m_pointStyle.m_dWidth + 2 * borderWidth),
                            (float)(cursor.m_pointStyle.m_dHeight + 2 * borderWidth));
                    }
                    cursor.mtxtv.Add(rc);
                }  
            }  // End of foreach (LineSeriesCursor ...
        }

        /// <summary>
        /// Solves one block-based series at the cursor and passes the result to mtvtl. It first
        /// tries a value-based solve at the cursor's X value, then falls back to a coordinate-based
        /// solve at tempCoordX. digitalPointFound, swingCoefNearest and nearestXAvg are the
        /// caller's shared accumulators.
        /// </summary>
        private void TrackBlockSeriesWithCursor(ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX, Double xMin, Double xMax, ElvaRo.WPF.ChartingMVVM.Views.ViewXY.LineSeriesCursor cursor, List<ElvaRo.RenderingDefinitions.PointInt> listCoordEx, float tempCoordX, ref bool digitalPointFound, ref double swingCoefNearest, double xValue, ref double nearestXAvg, SeriesXY.BlockSeriesBase series, Boolean checkTolerance=true)
        {
            // Series that are hidden, have cursor tracking off or belong to another axis return
            // without changes to any by-ref value.
            if (series.m_bVisible && series.m_bEnableCursorTracking && series.mtwmv == axisX)
            {
                // mtvtl receives this copy, so any change it makes to the coordinate stays local
                // and the caller's coordX is untouched.
                float tempCoordXInner = tempCoordX;

                // Both results start as NoPointsFound. Only the one matching the series type is
                // checked later, and both are passed to mtvtl.
                LineSeriesCoordinateSolveResult ls = new LineSeriesCoordinateSolveResult()
                {
                    SolveStatus = LineSeriesSolveStatus.NoPointsFound,
                };
                DigitalLineSeriesCoordinateSolveResult dls = new DigitalLineSeriesCoordinateSolveResult()
                {
                    SolveStatus = LineSeriesSolveStatus.NoPointsFound
                };

                PointDouble2D point2D;
                // The value-based solve runs when the series has no stored index (mtzrw negative)
                // or the cursor does not snap. For non-digital series it stores a non-negative
                // index in mtzrw, so later snapping calls skip straight to the coordinate
                // fallback.
                if (series.mtzrw < 0 || !cursor.m_bSnapToPoints)
                {
                    if (series is SeriesXY.DigitalLineSeries)
                    {
                        SeriesXY.DigitalLineSeries ds = series as SeriesXY.DigitalLineSeries;
                        // Solved at the cursor's data value, not at a screen coordinate, so the
                        // result does not depend on scale-break adjustment.
                        DigitalLineSeriesValueSolveResult vres = ds.SolveYValueAtXValue(cursor.m_dXValue);
                        if (vres.SolveStatus == LineSeriesSolveStatus.OK)
                        {
                            // The nearest index is kept on the series in muahh.
                            ds.muahh = vres.NearestDataPointIndex;
                            // Snapping uses the nearest point. Otherwise a cursor left of the
                            // nearest point uses the previous point, clamped at 0. Example:
                            // nearest index 5 with the cursor before it gives 4; nearest index 0
                            // gives 0.
                            if (cursor.m_bSnapToPoints)
                                dls.MinIndex = vres.NearestDataPointIndex;
                            else if (cursor.m_dXValue < vres.NearestX)
                                dls.MinIndex = (0 < vres.NearestDataPointIndex) ? (vres.NearestDataPointIndex - 1) : 0;
                            else
                                dls.MinIndex = vres.NearestDataPointIndex;
                            // The result always covers a single point, so CoordTop and CoordBottom
                            // are set equal below.
                            dls.PointCount = 1;

                            // seg and ssc are starting values for TryGetPoint, which may change
                            // them through ref; they come from mtzpw and from mtzro at that index.
                            Int32 seg = ds.mtzpw;
                            Int32 ssc = ds.mtzro[seg];
                            // Point lookup includes stacking when the series limits Y to a segment
                            // in any way or limits Y to a stack segment.
                            Boolean useStack = (ds.m_eLimitYToSegment != LineSeriesTrimByYSegment.None || ds.m_bLimitYToStackSegment);

                            // When the chosen index is the nearest point, Y comes from the solve's
                            // YMin. Otherwise Y comes from the previous point itself. Both add
                            // m_dOffset before mtyav on the series' Y axis.
                            if (dls.MinIndex == vres.NearestDataPointIndex)
                            {
                                if (ds.TryGetPoint(dls.MinIndex, ref seg, ref ssc, out point2D, useStack))
                                {
                                    dls.CoordTop = dls.CoordBottom = (Single)ds.mtwmw.mtyav(vres.YMin + ds.m_dOffset);
                                    // X is converted on axisX with the visible range passed in,
                                    // matching the cursor's own conversion.
                                    dls.NearestX = axisX.mtyav(point2D.m_X, xMin, xMax);
                                }
                            }
                            else
                            {
                                if (ds.TryGetPoint(dls.MinIndex, ref seg, ref ssc, out PointDouble2D p2D, useStack))
                                {
                                    dls.CoordTop = dls.CoordBottom = (Single)ds.mtwmw.mtyav(p2D.m_Y + ds.m_dOffset);
                                    dls.NearestX = axisX.mtyav(p2D.m_X, xMin, xMax);
                                }
                            }

                            // The status becomes OK once the value solve succeeded, whichever
                            // branch set the coordinates.
                            dls.SolveStatus = LineSeriesSolveStatus.OK;
                        }
                    }
                    else
                    {
                        // Non-digital block series use the same value solve, but always take the
                        // previous-point rule regardless of snapping.
                        LineSeriesValueSolveResult vres = series.SolveYValueAtXValue(cursor.m_dXValue);
                        if (vres.SolveStatus == LineSeriesSolveStatus.OK)
                        {
                            // Stores the nearest index in mtzrw, which is the field the snapping
                            // check above reads.
                            series.mtzrw = vres.NearestDataPointIndex;
                            // Example: nearest index 3 with the cursor X below that point's X
                            // gives MinIndex 2; at or past it, MinIndex stays 3.
                            if (cursor.m_dXValue < vres.NearestX)
                                ls.MinIndex = (0 < vres.NearestDataPointIndex) ? (vres.NearestDataPointIndex - 1) : 0;
                            else
                                ls.MinIndex = vres.NearestDataPointIndex;
                            ls.PointCount = 1;

                            // Same choice as for digital series: the YMin of the solve for the
                            // nearest point, or the Y of the previous point, each plus m_dOffset.
                            if (ls.MinIndex == vres.NearestDataPointIndex)
                            {
                                series.TryGetPoint(ls.MinIndex, out point2D);
                                ls.CoordTop = ls.CoordBottom = (Single)series.mtwmw.mtyav(vres.YMin + series.m_dOffset);
                                ls.NearestX = axisX.mtyav(point2D.m_X, xMin, xMax);
                            }
                            else
                            {
                                series.TryGetPoint(ls.MinIndex, out PointDouble2D p2D);
                                ls.CoordTop = ls.CoordBottom = (Single)series.mtwmw.mtyav(p2D.m_Y + series.m_dOffset);
                                ls.NearestX = axisX.mtyav(p2D.m_X, xMin, xMax);
                            }

                            ls.SolveStatus = LineSeriesSolveStatus.OK;
                        }
                    }
                }

                // Chooses the result that matches the series type. If that result is not OK,
                // because the value solve failed or was skipped, the series is solved by screen
                // coordinate instead.
                if (series is SeriesXY.DigitalLineSeries ? dls.SolveStatus != LineSeriesSolveStatus.OK : ls.SolveStatus != LineSeriesSolveStatus.OK)
                {
                    // Digital series use muahw with the coordinate and false. Other block series
                    // use muahw with the coordinate, -1 and false.
                    if (series is SeriesXY.DigitalLineSeries)
                        dls = (series as SeriesXY.DigitalLineSeries).muahw(tempCoordX, false);
                    else
                        ls = series.muahw(tempCoordX, -1, false);
                }

                // Hands both results to mtvtl with the series color. The shared accumulators are
                // updated by reference, and checkTolerance is passed through unchanged.
                mtvtl(axisX, xMin, xMax, cursor, listCoordEx, ref digitalPointFound, ref swingCoefNearest, xValue, ref nearestXAvg, series,
                    series.mtsnw, ref tempCoordXInner, ref ls, ref dls, checkTolerance);
            }
        }

        #endregion
    }
}

/*
 * Builds and submits chart graphics through the renderer `mtuzw` for several XY series kinds:
 * error-bar line items for point-line series, series event markers, high-low series fills, lines
 * and points for one X axis, and a dispatch of bar series by orientation. `mtvur` walks the
 * high-low series of an axis. For each one it collects item lists across data segments, narrows
 * the renderer's clip rectangle, optionally runs fills through a `mttdh`/`mttdi`/`mttdk` sequence
 * in which `mtvus` paints limit bands, then draws lines and points and finishes with `mtvuq` for
 * that series' event markers. Shared state includes the renderer's current clip rectangle, which
 * each step sets before drawing, and the counter `mtuqz`, which grows whenever a blinking
 * highlight colour is applied.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LanneRen : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region Painting

        /// <summary>
        /// Returns error-bar line items for a series. The list is empty unless the series is a
        /// PointLineSeries or FreeformPointLineSeries whose points type is ErrorPoints, which has
        /// error bar settings, and which shows X or Y errors. All X-error items come before all
        /// Y-error items in the result.
        /// </summary>
        private List<jjkqy> mtvup(PointLineSeriesBase series, double minimum, double maximum, int areaIndex, double offset, int step)
        {
            List<jjkqy> result = new List<jjkqy>();

            if (series is PointLineSeries || series is FreeformPointLineSeries) {
                PointLineSeries pointLineSeries = series as PointLineSeries;
                FreeformPointLineSeries freeformSeries = series as FreeformPointLineSeries;

                ErrorBarSettings errorBars = null;
                List<jjkqy> xErrorItems = new List<jjkqy>();
                List<jjkqy> yErrorItems = new List<jjkqy>();
                bool isErrorPoints = false;

                // Only one of the two casts can succeed, so the settings and points type come from
                // whichever series kind this is.
                if (pointLineSeries != null) {
                    errorBars = pointLineSeries.m_errorBarSettings;
                    isErrorPoints = pointLineSeries.m_pointsType == PointsType.ErrorPoints;
                } else if (freeformSeries != null) {
                    errorBars = freeformSeries.m_errorBarSettings;
                    isErrorPoints = freeformSeries.m_pointsType == PointsType.ErrorPoints;
                }

                if (errorBars != null && isErrorPoints) {
                    if (errorBars.m_bShowXError || errorBars.m_bShowYError) {
                        // endLength is an int, so the later endLength / 2 uses integer division.
                        // With 7, the cap starts 3 px before the centre and ends 4 px after it.
                        int endLength = errorBars.m_iEndLength;

                        SeriesErrorPoint[] errorPoints = null;
                        if (pointLineSeries != null) {
                            int savedFirstIndex;
                            // muaih, muaij and muaii are set to 0, -1 and the visible minimum only
                            // for the muejp call and are restored right after it, so the series
                            // keeps its own values once the points are fetched.
                            savedFirstIndex = pointLineSeries.muaih;
                            pointLineSeries.muaih = 0;
                            int savedLastIndex;
                            savedLastIndex = pointLineSeries.muaij;
                            pointLineSeries.muaij = -1;
                            double savedStart;
                            savedStart = pointLineSeries.muaii;
                            pointLineSeries.muaii = minimum;
                            // muejp receives the visible range, the width mturc, the view margins,
                            // area index, offset and step, and returns the error points to draw;
                            // it may return null.
                            errorPoints = pointLineSeries.muejp(minimum, maximum, mturc, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, areaIndex, offset, step);
                            pointLineSeries.muaih = savedFirstIndex;
                            pointLineSeries.muaij = savedLastIndex;
                            pointLineSeries.muaii = savedStart;
                        } else {
                            int savedIndex;
                            // The freeform series has a single field, mtzvt, that is zeroed for
                            // the fetch and then restored.
                            savedIndex = freeformSeries.mtzvt;
                            freeformSeries.mtzvt = 0;
                            errorPoints = freeformSeries.muejp(minimum, maximum, mturc, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, areaIndex, offset, step);
                            freeformSeries.mtzvt = savedIndex;
                        }

                        // A null result is treated as zero points, which skips both the X and the
                        // Y drawing blocks.
                        int pointCount = 0;
                        if (errorPoints != null) {
                            pointCount = errorPoints.Length;
                        }

                        //Painting.
                        if (errorBars.m_bShowXError && pointCount > 0) {
                            //Calculate row point array
                            PointFloat[] xLines = new PointFloat[pointCount * 6];

                            // The horizontal bar is inset by half the line thickness at each end.
                            // Example: x=100, y=50, ErrorXMinus=10, ErrorXPlus=20, thickness 4,
                            // endLength 6 gives the bar (92,50)-(118,50), the left cap
                            // (90,47)-(90,53) and the right cap (120,47)-(120,53).
                            float halfThickness = errorBars.m_iXThickness / 2f;
                            // Each error point takes six consecutive entries: 0-1 is the
                            // horizontal bar, 2-3 is the vertical cap at the minus end and 4-5 is
                            // the cap at the plus end, which reuses the Y values of the first cap.
                            for (int index = 0; index < pointCount; index++) {
                                float x = (float)errorPoints[index].X;
                                float y = (float)errorPoints[index].Y;

                                xLines[index * 6].X = (float)(x - errorPoints[index].ErrorXMinus + halfThickness);
                                xLines[index * 6].Y = y;

                                xLines[index * 6 + 1].X = (float)(x + errorPoints[index].ErrorXPlus - halfThickness);
                                xLines[index * 6 + 1].Y = y;

                                xLines[index * 6 + 2].X = (float)(x - errorPoints[index].ErrorXMinus);
                                xLines[index * 6 + 2].Y = y - endLength / 2;
                                xLines[index * 6 + 3].X = (float)(x - errorPoints[index].ErrorXMinus);
                                xLines[index * 6 + 3].Y = xLines[index * 6 + 2].Y + endLength;

                                xLines[index * 6 + 4].X = (float)(x + errorPoints[index].ErrorXPlus);
                                xLines[index * 6 + 4].Y = xLines[index * 6 + 2].Y;
                                xLines[index * 6 + 5].X = (float)(x + errorPoints[index].ErrorXPlus);
                                xLines[index * 6 + 5].Y = xLines[index * 6 + 3].Y;
                            }

                            // The line style takes its width from the X thickness and its colour
                            // from mtxss. It is disposed once mttdo has built the item from it.
                            LineStyle xLineStyle = new LineStyle(null);
                            xLineStyle.m_dWidth = errorBars.m_iXThickness;
                            xLineStyle.mtsnw = errorBars.mtxss;
                            // For a highlighted series the colour goes through mtssg with weight
                            // 50. It is paired with mtuqh when the highlight blinks, otherwise
                            // with the colour jjkrh.mttis gives for DefaultColors.mtujj.
                            if(series.IsHighlighted())
                            {
                                if(series.m_mouseHighlight == Highlight.Blink)
                                {
                                    // mtuqz grows by one for each blinking style built, so a
                                    // series showing both X and Y bars adds two.
                                    mtuqz++;
                                    xLineStyle.mtsnw = xLineStyle.mtsnw.mtssg(this.mtuqh, 50d);
                                }
                                else
                                {
                                    xLineStyle.mtsnw = xLineStyle.mtsnw.mtssg(jjkrh.mttis(DefaultColors.mtujj), 50d);
                                }
                            }

                            xErrorItems.Add(mtuzw.mttdo(xLines, true, xLineStyle, true));

                            xLineStyle.Dispose();
                        }

                        // The Y bars use the same six-entry layout turned vertical. Entries 0-1
                        // form the vertical bar, 2-3 the cap at y+ErrorYPlus and 4-5 the cap at
                        // y-ErrorYMinus.
                        if (errorBars.m_bShowYError && errorPoints != null && 0 < pointCount) {
                            PointFloat[] yLines = new PointFloat[pointCount * 6];
                            float halfThickness = errorBars.m_iXThickness / 2f;
                            // On a reversed Y axis the inset sign flips. With y=50, ErrorYPlus=10
                            // and an inset of 2, the bar end is at 58 normally and at 62 when
                            // reversed.
                            if (series.mtwmw.m_bReversed) {
                                halfThickness = -halfThickness;
                            }
                            for (int index = 0; index < pointCount; index++) {
                                float x = (float)errorPoints[index].X;
                                float y = (float)errorPoints[index].Y;

                                yLines[index * 6].X = x;
                                yLines[index * 6].Y = (float)(y + errorPoints[index].ErrorYPlus - halfThickness);

                                yLines[index * 6 + 1].X = x;
                                yLines[index * 6 + 1].Y = (float)(y - errorPoints[index].ErrorYMinus + halfThickness);

                                // The caps span endLength pixels horizontally, starting endLength
                                // / 2 (integer division) left of the point's x.
                                yLines[index * 6 + 2].X = x - endLength / 2;
                                yLines[index * 6 + 2].Y = (float)(y + errorPoints[index].ErrorYPlus);
                                yLines[index * 6 + 3].X = yLines[index * 6 + 2].X + endLength;
                                yLines[index * 6 + 3].Y = (float)(y + errorPoints[index].ErrorYPlus);

                                yLines[index * 6 + 4].X = yLines[index * 6 + 2].X;
                                yLines[index * 6 + 4].Y = (float)(y - errorPoints[index].ErrorYMinus);
                                yLines[index * 6 + 5].X = yLines[index * 6 + 3].X;
                                yLines[index * 6 + 5].Y = (float)(y - errorPoints[index].ErrorYMinus);
                            }

                            // The Y-bar style takes its width from the Y thickness and its colour
                            // from mtxst. It is highlighted in the same way as the X bars.
                            LineStyle yLineStyle = new LineStyle(null);
                            yLineStyle.m_dWidth = errorBars.m_iYThickness;
                            yLineStyle.mtsnw = errorBars.mtxst;
                            if(series.IsHighlighted())
                            {
                                if(series.m_mouseHighlight == Highlight.Blink)
                                {
                                    mtuqz++;
                                    yLineStyle.mtsnw = yLineStyle.mtsnw.mtssg(this.mtuqh, 50d);
                                }
                                else
                                {
                                    yLineStyle.mtsnw = yLineStyle.mtsnw.mtssg(jjkrh.mttis(DefaultColors.mtujj), 50d);
                                }
                            }

                            yErrorItems.Add(mtuzw.mttdo(yLines, true, yLineStyle, true));

                            yLineStyle.Dispose();
                        }
                    }
                }

                // X-error items are added to the result ahead of Y-error items, so they come first
                // in the returned order.
                result.AddRange(xErrorItems);
                result.AddRange(yErrorItems);
            }

            return result;
        }

        /// <summary>
        /// Draws the event markers attached to one series. The series' two axis assignments are
        /// validated first, and a failed check throws a ChartException. If either axis reference is
        /// null, the method returns without drawing. Markers that clip to the graph and markers
        /// that do not are collected separately and drawn in two batches, and problems found while
        /// placing markers are reported as information messages.
        /// </summary>
        private void mtvuq(double minimum, double maximum, SeriesBaseXY series, int areaIndex)
        {
            if (!series.muant(m_viewXY)) {
                series.muegn(m_viewXY);
            }

            // Both axis checks run before the null check on the axes below. Each check uses its
            // own message key, so the exception tells which assignment failed.
            if (!m_viewXY.mtybr(series)) {
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, jjkxj.mudtt(95285), false);
            }

            if (!m_viewXY.mtybs(series)) {
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, jjkxj.mudtt(95297), false);
            }

            if (series.mtwmw == null || series.mtwmv == null) {
                return;
            }

            #region Prepare
            float segmentTop, segmentHeight;
            // The Y axis segment's top and height are read once and handed to every marker's
            // position calculation.
            series.mtwmw.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
            // These flags accumulate across all markers and cause at most one message each at the
            // end, however many markers set them.
            bool invalidResolverData = false;
            bool notTrackable = false;
            List<jjkoa> unclippedMarkers = new List<jjkoa>();
            List<jjkoa> clippedMarkers = new List<jjkoa>();

            // The list defaults to empty, so a series type with no marker list, or a null list,
            // skips all marker work.
            IList<SeriesEventMarker> markers = new List<SeriesEventMarker>();
            wjugs resolver = null;
            bool seriesFlag = false;

            // A PointLineSeriesBase gets a resolver only when it is a HighLowSeriesBase or a
            // ProgressiveSingleLineSeriesBase, and otherwise passes null. A BlockSeriesBase always
            // gets a resolver. A StockSeries gets a resolver but leaves seriesFlag false.
            if (series is PointLineSeriesBase) {
                PointLineSeriesBase pointLineSeries = series as PointLineSeriesBase;
                if (pointLineSeries.m_listSeriesEventMarkers != null) {
                    markers = pointLineSeries.m_listSeriesEventMarkers;
                }
                if (series is HighLowSeriesBase) {
                    resolver = new wjugs((series as HighLowSeriesBase).mtzsb);
                } else if (series is ProgressiveSingleLineSeriesBase) {
                    resolver = new wjugs((series as ProgressiveSingleLineSeriesBase).mtzsb);
                }
                seriesFlag = pointLineSeries.mtzrt;
            } else if (series is BlockSeriesBase) {
                BlockSeriesBase blockSeries = series as BlockSeriesBase;
                if (blockSeries.m_listSeriesEventMarkers != null) {
                    markers = blockSeries.m_listSeriesEventMarkers;
                }
                resolver = new wjugs(blockSeries.mtzsb);
                seriesFlag = blockSeries.mtzrt;
            } else if (series is StockSeries) {
                StockSeries stockSeries = series as StockSeries;
                if (stockSeries.m_listSeriesEventMarkers != null) {
                    markers = stockSeries.m_listSeriesEventMarkers;
                }
                resolver = new wjugs(stockSeries.mtzsb);
            }
            #endregion

            if(0 < markers.Count)
            {
                // graphArea becomes the clip rectangle for markers that clip inside the graph.
                RectangleRD graphArea = m_viewXY.mtxxn;
                int areaValue = mtvnn();
                // These edges and the area value are starting values; mtvjn can update them
                // through its ref parameters.
                float leftEdge = mtuyw; 
                float rightEdge = mturc - mtuyy; 
                AxisX axisX = null;
                double rangeStart = 0; 
                double rangeEnd = 0;
                double scale = 0;
                // mtwmv was confirmed non-null above and axisX is still null here, so this
                // condition holds. mtvjn then supplies the X axis, the range start and end, and
                // the scale used for marker placement.
                if (series.mtwmv != axisX)
                {
                    this.mtvjn(series, minimum,
                              maximum, areaIndex,
                              ref areaValue,
                              ref leftEdge,
                              ref rightEdge,
                              out axisX,
                              ref rangeStart, ref rangeEnd, out scale);
                }

                foreach(SeriesEventMarker marker in markers)
                {
                    bool hasSecondPosition = false;
                    if(marker != null) {marker.muegn(series);}
                    // mucdw returns true when the marker resolves to a position. It outputs the X
                    // and Y coordinates, and a second Y when hasSecondPosition is set, and it can
                    // raise the two shared problem flags.
                    if(marker.mucdw(resolver, m_viewXY, series, axisX,
                        minimum, maximum, areaIndex, 1,
                        areaValue, leftEdge, rightEdge,
                        segmentTop, segmentHeight,
                        scale,
                        rangeStart, rangeEnd,
                        seriesFlag,
                        ref invalidResolverData, ref notTrackable,
                        out hasSecondPosition,
                        out float markerX, out float markerY, out float secondMarkerY))
                    {
                        // The renderer's clip is set to match the list the shape item goes into:
                        // an empty rectangle for unclipped markers and the graph area for clipped
                        // ones.
                        if(!marker.m_bClipInsideGraph)
                        {
                            mtuzw.mttdv(RectangleRD.Empty);
                            this.mtvuk<SeriesMarkerPointShapeStyle>(markerX, markerY, marker, areaIndex, ref unclippedMarkers, false);
                            if(hasSecondPosition)
                            {
                                // A second position draws another shape at the same X but at
                                // secondMarkerY, into the same list as the first.
                                this.mtvuk<SeriesMarkerPointShapeStyle>(markerX, secondMarkerY, marker, areaIndex, ref unclippedMarkers, false);
                            }
                        }
                        else
                        {
                            mtuzw.mttdv(graphArea);
                            this.mtvuk<SeriesMarkerPointShapeStyle>(markerX, markerY, marker, areaIndex, ref clippedMarkers, false);
                            if(hasSecondPosition)
                            {
                                this.mtvuk<SeriesMarkerPointShapeStyle>(markerX, secondMarkerY, marker, areaIndex, ref clippedMarkers, false);
                            }
                        }
                    }
                }

                // The loop leaves the clip at whatever the last marker needed, so each batch sets
                // its own clip again before it is drawn. Unclipped markers are drawn before
                // clipped ones.
                if(0 < unclippedMarkers.Count)
                {
                    mtuzw.mttdv(RectangleRD.Empty);
                    mtuzw.mttdr(unclippedMarkers);
                }
                if(0 < clippedMarkers.Count)
                {
                    mtuzw.mttdv(graphArea);
                    mtuzw.mttdr(clippedMarkers);
                }
                // Each problem is reported once per call, after all markers have been drawn.
                if(invalidResolverData) {mtucv(MessageSeverity.Information, MessageType.InvalidSeriesResolverDataWithSeriesEventMarker, this, jjkxj.mudtt(95389), "", false, null);}
                if(notTrackable) {mtucv(MessageSeverity.Information, MessageType.SeriesIsNotTrackable, this, jjkxj.mudtt(96138), "", false, null);}
            }
        }

        /// <summary>
        /// Draws every high-low series bound to axisX for the given area. It returns early when
        /// there is no renderer or no such series. forceHidden also draws series whose visible flag
        /// is off. At the end it calls mttdk and resets the clip to the full mturc by mturb
        /// surface, so later painting is not restricted by the last series' clip.
        /// </summary>
        private void mtvur(AxisX axisX, double minimum, double maximum, int areaIndex, double offset, int step, bool forceHidden)
        {
            if (mtuzw == null) {
                return;
            }

            //Only series belonging into this X axis.
            IList<HighLowSeriesBase> seriesList = m_viewXY.GetHighLowSeriesOfAxisX(axisX);
            if (seriesList.Count <= 0) {
                return;
            }

            //Draw area can be also restricted on axis.
            RectangleRD drawArea;
            // Area index 0 uses the axis rectangle mudcp, and any other index uses mudcq.
            if (areaIndex == 0) {
                drawArea = axisX.mudcp;
            } else {
                drawArea = axisX.mudcq;
            }

            //It is possible to stack multiple Y axes.
            YAxesLayout layout = YAxesLayout.Layered;
            // Without an axis layout object the layout stays Layered.
            if (m_viewXY.m_axisLayout != null) {
                layout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            foreach (HighLowSeriesBase highLowSeries in seriesList) {
                if(highLowSeries != null) {highLowSeries.muegn(m_viewXY);}

                //Must be visible, or there is option for force painting hidden.
                if (highLowSeries.m_bVisible || forceHidden) {
                    // Series with no Y axis, or with muajw set, are skipped.
                    if (highLowSeries.mtwmw != null && !highLowSeries.muajw) {
                        if (!highLowSeries.muant(m_viewXY)) {
                            highLowSeries.muegn(m_viewXY);
                        }

                        if (!m_viewXY.mtybr(highLowSeries)) {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, jjkxj.mudtt(96248), false);
                        }

                        if (!m_viewXY.mtybs(highLowSeries)) {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, jjkxj.mudtt(95800), false);
                        }

                        //Get axis Y index by view method (if axis is visible it is always there).
                        int axisYIndex = 0;
                        // The index is -1 when the view has no Y axis list or the axis is not in
                        // it, which skips painting. The Layered layout then forces it to 0, so
                        // layered series are painted even in those cases.
                        if (m_viewXY.m_listYAxes != null) {
                            axisYIndex = m_viewXY.m_listYAxes.IndexOf(highLowSeries.mtwmw);
                        } else {
                            axisYIndex = -1;
                        }

                        if (layout == YAxesLayout.Layered) {
                            axisYIndex = 0;
                        }

                        //Painting.
                        if (0 <= axisYIndex) {
                            //Reversed drawing.
                            bool reversed = highLowSeries.mtwmv.m_bReversed;

                            // These six lists gather items across all data segments, so each
                            // category is drawn as one batch in a fixed order: fills, reverse
                            // fills, low lines, high lines, low points, high points.
                            List<jjkqy> fillItems = new List<jjkqy>();
                            List<jjkqy> reverseFillItems = new List<jjkqy>();

                            List<jjkqy> lowLineItems = new List<jjkqy>();
                            List<jjkqy> highLineItems = new List<jjkqy>();

                            List<jjkqy> lowPointItems = new List<jjkqy>();
                            List<jjkqy> highPointItems = new List<jjkqy>();
                            //Creates needed objects for graph painting
                            List<HighLowSeriesBase.jmokf> segments = highLowSeries.mtzzp(minimum, maximum, mturc, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, 0, offset, 1, 0);
                            // Each segment from mtzzp carries its own point array in muaag, and
                            // segments with a null array add no fills or lines.
                            if (segments != null) {
                                for (int segmentIndex = 0; segmentIndex < segments.Count; segmentIndex++) {
                                    jjkob[] segmentPoints = segments[segmentIndex].muaag;
                                    if (segmentPoints != null) {
                                        List<jjkqy> reverseFills = null;
                                        // mttea gets the two limit values mtzyz and mtzyy, the X
                                        // reversal and whether clipping is used. It returns the
                                        // fill items in the fill colour and, through its out
                                        // parameter, reverse-fill items in the reverse colour.
                                        List<jjkqy> fills = mtuzw.mttea(segmentPoints, highLowSeries.mtzyz, highLowSeries.mtzyy, reversed, highLowSeries.mtzze || highLowSeries.mtzzf, highLowSeries.m_fill.mtsnw, highLowSeries.m_fillReverse.mtsnw, out reverseFills);
                                        fillItems.AddRange(fills); reverseFillItems.AddRange(reverseFills);

                                        //Line
                                        if (highLowSeries.m_bLineVisible || highLowSeries.m_bLineVisibleLow) {
                                            bool highLineVisible = highLowSeries.m_bLineVisible; bool lowLineVisible = highLowSeries.m_bLineVisibleLow;
                                            List<jjkqy> lines = mtuzw.mttdo(segmentPoints, lowLineVisible, highLineVisible, highLowSeries.m_lineStyleLow, highLowSeries.m_lineStyle);
                                            // mttdo returns a pair with the low line at index 0
                                            // and the high line at index 1; an entry is null when
                                            // it is not built.
                                            if (lines[0] != null) {
                                                lowLineItems.Add(lines[0]);
                                            }

                                            if (lines[1] != null) {
                                                highLineItems.Add(lines[1]);
                                            }
                                        }
                                    }

                                    //Points
                                    if (highLowSeries.m_bPointsVisibleHigh || highLowSeries.m_bPointsVisibleLow) {
                                        if (highLowSeries.m_pointStyleHigh != null || highLowSeries.m_pointStyleLow != null) {
                                            PointFloat[] lowPoints = null;
                                            int[] colorIndices = null;
                                            // mtzzr returns the high points and also outputs the
                                            // low points and per-point colour indices, which both
                                            // point items share.
                                            PointFloat[] highPoints = highLowSeries.mtzzr(minimum, maximum, mturc, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, 0, offset, 1, out lowPoints, 0, out colorIndices);

                                            if (highPoints != null) {
                                                //Points styles to draw
                                                PointShapeStyle lowStyle = highLowSeries.m_bPointsVisibleLow ? (highLowSeries is AreaSeries ? null : highLowSeries.m_pointStyleLow) : null;
                                                PointShapeStyle highStyle = highLowSeries.m_bPointsVisibleHigh ? highLowSeries.m_pointStyleHigh : null;

                                                //Manner to color
                                                PointColoringTarget coloringTarget = (PointColoringTarget)(highLowSeries != null ? (int)((IPerPointColoredSeries)highLowSeries).PointColoringTaget : 0);

                                                if (lowStyle != null) {
                                                    lowPointItems.Add(mtuzw.mttdy(lowPoints, jjkrh.mttlk(lowStyle), coloringTarget, colorIndices));
                                                }

                                                if (highStyle != null) {
                                                    highPointItems.Add(mtuzw.mttdy(highPoints, jjkrh.mttlk(highStyle), coloringTarget, colorIndices));
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            #region Drawing
                            float segmentTop;
                            float segmentHeight;
                            highLowSeries.mtwmw.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);

                            //Draw area drawing limitations
                            RectangleRD clipArea = drawArea;
                            // Stack-segment limiting applies only in the Stacked and Segmented
                            // layouts. It builds a rectangle spanning the draw area's width and
                            // the segment's height, then runs mtsnm on it with the draw area.
                            if (highLowSeries.m_bLimitYToStackSegment) {
                                if (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented) {
                                    RectangleRD segmentArea = new RectangleRD(drawArea.Left, segmentTop, drawArea.Width, segmentHeight);
                                    segmentArea.mtsnm(drawArea);
                                    clipArea = segmentArea;
                                }
                            }

                            //Is over scales option on
                            if (areaIndex == 0 && axisX.mudds(areaIndex) && 0 <= axisX.mudcr && axisX.mudcr < axisX.mudcu.mtwxz.Count) {
                                jjkut scaleSegment = axisX.mudcu.mtwxz[axisX.mudcr];
                                RectangleRD scaleArea = scaleSegment.mtwyo;

                                //fix to maintain series connection continuous in series overlapping over scales
                                if (highLowSeries.m_bContinuousOverScaleBreak && 0 <= scaleSegment.mtwyn) {
                                    float gap;
                                    gap = (float)axisX.muddg[scaleSegment.mtwyn].m_dGap;

                                    scaleArea.Width += gap;
                                    if (axisX.m_bReversed) {
                                        scaleArea.X -= gap;
                                    }
                                }

                                scaleArea.mtsnm(drawArea);
                                clipArea = scaleArea;
                            }

                            //Clip area
                            jjkqy clipItem = null;
                            // A clip item is built only when the series defines clip areas.
                            if (highLowSeries.m_aClipAreas != null) {
                                clipItem = mtvvh(highLowSeries, minimum, maximum, segmentTop, segmentHeight);
                            }

                            // useClipping depends on the series flags mtzzf and mtzze. clipByMask
                            // depends on whether mtuzv.mttbd differs from jjkrr.mttnl, and it
                            // decides whether mtvus paints the fill or the items are redrawn with
                            // a solid brush.
                            bool useClipping = highLowSeries.mtzzf || highLowSeries.mtzze;
                            bool clipByMask = mtuzv.mttbd != jjkrr.mttnl;
                            //Draw area drawing
                            if (0 < fillItems.Count) {
                                // Without clipping the fills are simply drawn inside the clip
                                // area.
                                if (!useClipping) {
                                    mtuzw.mttdv(clipArea);
                                    mtuzw.mttde(fillItems);
                                } else {
                                    // With clipping, the fill shapes and any clip item are
                                    // submitted with mttdf between mttdh and mttdi. The fill is
                                    // then painted by mtvus when clipping by mask, or by redrawing
                                    // the items.
                                    if (clipByMask) {
                                        mtuzw.mttdv(clipArea);
                                    }
                                    mtuzw.mttdh();

                                    mtvut(fillItems);
                                    if (clipItem != null) {
                                        mtuzw.mttdj(clipItem);
                                    }

                                    mtuzw.mttdi();

                                    if (clipByMask) {
                                        mtvus(highLowSeries, false);
                                    } else {
                                        mtuzw.mttdv(clipArea);

                                        foreach (jjkqy item in fillItems) {
                                            // Each item's brush is replaced by a new solid
                                            // System.Drawing brush in the series fill colour,
                                            // converted by jjkrh.mttmb.
                                            item.mttbl = new SolidBrush(jjkrh.mttmb(highLowSeries.m_fill.mtsnw));
                                        }
                                        
                                        mtuzw.mttde(fillItems);
                                    }
                                }
                            }

                            // mttdk ends the clipped fill pass before the reverse fills run
                            // through the same sequence.
                            if (useClipping) {
                                mtuzw.mttdk();
                            }

                            // Reverse fills follow the same path, using the reverse fill colour
                            // and passing true to mtvus.
                            if (0 < reverseFillItems.Count) {
                                if (!useClipping) {
                                    mtuzw.mttdv(clipArea);
                                    mtuzw.mttde(reverseFillItems);
                                } else {
                                    if (clipByMask) {
                                        mtuzw.mttdv(clipArea);
                                    }
                                    mtuzw.mttdh();

                                    mtvut(reverseFillItems);
                                    if (clipItem != null) {
                                        mtuzw.mttdj(clipItem);
                                    }

                                    mtuzw.mttdi();
                                    

                                    if (clipByMask) {
                                        mtvus(highLowSeries, true);
                                    } else {
                                        mtuzw.mttdv(clipArea);

                                        foreach (jjkqy item in reverseFillItems) {
                                            item.mttbl = new SolidBrush(jjkrh.mttmb(highLowSeries.m_fillReverse.mtsnw));
                                        }

                                        mtuzw.mttde(reverseFillItems);
                                    }
                                }
                            }

                            if (useClipping) {
                                mtuzw.mttdk();
                            }

                            // The clip area is set again before the clip-item step and the line
                            // drawing that follow.
                            if (clipByMask) {
                                mtuzw.mttdv(clipArea);
                            }

                            if (clipItem != null) {
                                // A white rectangle covering the whole mturc by mturb surface is
                                // submitted together with the clip item between mttdh and mttdi.
                                jjkqy maskItem = mtuzw.mttdq(new RectangleRD(0f, 0f, mturc, mturb), 0, ColorRD.White, ColorRD.White, 0f);

                                mtuzw.mttdh();

                                mtuzw.mttdf(maskItem);

                                mtuzw.mttdj(clipItem);

                                mtuzw.mttdi();
                            }

                            //Not needed in clipping.
                            if (!clipByMask) {
                                mtuzw.mttdv(clipArea);
                            }

                            // Lines and points are drawn after all fills, so they appear on top of
                            // them.
                            if (0 < lowLineItems.Count) {
                                mtuzw.mttde(lowLineItems);
                            }

                            if (0 < highLineItems.Count) {
                                mtuzw.mttde(highLineItems);
                            }

                            if (highLowSeries.m_bPointsVisibleLow || highLowSeries.m_bPointsVisibleHigh) {
                                if (0 < lowPointItems.Count) {
                                    mtuzw.mttde(lowPointItems);
                                }

                                if (0 < highPointItems.Count) {
                                    mtuzw.mttde(highPointItems);
                                }
                            }
                            #endregion

                            // Event markers for this series are drawn right after its graphics,
                            // always with area index 0 whatever areaIndex this method received.
                            mtvuq(minimum, maximum, highLowSeries, 0);
                        }
                    }
                }
            }

            mtuzw.mttdk();
            mtuzw.mttdv(new RectangleRD(0, 0, mturc, mturb));
        }


        /// <summary>
        /// Paints a series fill across the graph rectangle mtxxm during clipped drawing. With
        /// limits on, the band between the two limits gets the fill or reverse fill, an optional
        /// highlight covers the whole rectangle, and two rectangles in the mtzyc and mtzyd styles
        /// cover the areas beyond the limits. With limits off, the whole rectangle gets the fill.
        /// </summary>
        private void mtvus(HighLowSeriesBase series, bool reverseFill)
        {
            float firstLimit = series.mtzyz; 
            float secondLimit = series.mtzyy;

            int left = (int)m_viewXY.mtxxm.Left;
            int top = (int)m_viewXY.mtxxm.Top;
            int right = (int)m_viewXY.mtxxm.Right;
            int bottom = (int)m_viewXY.mtxxm.Bottom;

            // The highlight colour starts as mtzyb, and only a blinking highlight changes it, to
            // mtuqi, while also incrementing mtuqz.
            ColorRD highlightColor = series.mtzyb;
            bool highlighted = series.IsHighlighted();
            if(highlighted)
            {
                if(series.m_mouseHighlight == Highlight.Blink)
                {
                    mtuqz++;
                    highlightColor = mtuqi;
                }
                else
                {
                    highlightColor = series.mtzyb;
                }
            }

            // The band starts at the smaller limit and spans their difference. Limits 120 and 80
            // give top 80 and height 40, and both are truncated to int for the rectangle.
            float limitsTop = (firstLimit < secondLimit ? firstLimit : secondLimit); 
            float limitsHeight = Math.Abs(firstLimit - secondLimit);

            if (series.m_bUseLimits) {
                RectangleRD limitsRect = new RectangleRD(left, (int)limitsTop, right - left, (int)limitsHeight);
                // Reversal and reverseFill combine by XOR. A normal axis on the normal pass uses
                // m_fill, a reversed axis on the normal pass uses m_fillReverse, and the reverse
                // pass swaps both choices.
                if (series.mtwmw.m_bReversed ^ reverseFill) {
                    mtvvw(limitsRect, series.m_fillReverse, false);
                } else {
                    mtvvw(limitsRect, series.m_fill, false);
                }
                if(highlighted)
                {
                    // The temporary highlight Fill is a solid colour-only fill and is disposed
                    // right after use.
                    Fill highlightFill = new Fill(null);
                    highlightFill.mtsnw = highlightColor;
                    highlightFill.m_enumStyle = RectFillStyle.ColorOnly;
                    highlightFill.m_enumGradientFillType = GradientFill.Solid;
                    mtvvw(m_viewXY.mtxxm, highlightFill, false);
                    highlightFill.Dispose();
                }

                if (series.mtwmw.m_bReversed) {
                    // Each outer rectangle overlaps its limit by half a pixel. Example on a normal
                    // axis with top 0, bottom 200, firstLimit 150 and secondLimit 50: mtzyc covers
                    // y 0 with height 50.5, and mtzyd covers y 149.5 with height 51.
                    mtuzw.mttdw(new RectangleRD(left, secondLimit - 0.5f, right - left, bottom - secondLimit + 1), series.mtzyc);
                    mtuzw.mttdw(new RectangleRD(left, top, right - left, firstLimit - top + 0.5f), series.mtzyd);
                } else {
                    mtuzw.mttdw(new RectangleRD(left, top, right - left, secondLimit - top + 0.5f), series.mtzyc);
                    mtuzw.mttdw(new RectangleRD(left, firstLimit - 0.5f, right - left, bottom - firstLimit + 1), series.mtzyd);
                }
            } else {
                // Without limits the chosen fill covers the whole graph rectangle.
                RectangleRD graphRect = new RectangleRD((float)left, top, right - left, bottom - top);
                if (series.mtwmw.m_bReversed ^ reverseFill) {
                    mtvvw(graphRect, series.m_fillReverse, false);
                } else {
                    mtvvw(graphRect, series.m_fill, false);
                }
            }
        }

        /// <summary>
        /// These three overloads forward a rectangle, a list of items or one item to the renderer's
        /// mttdf.
        /// </summary>
        private void mtvut(RectangleRD rectangle)
        {
            mtuzw.mttdf(rectangle);
        }

        private void mtvut(List<jjkqy> items)
        {
            mtuzw.mttdf(items);
        }

        private void mtvut(jjkqy item)
        {
            mtuzw.mttdf(item);
        }

        /// <summary>
        /// Draws bar series for an axis. It returns when the view has no bar series, uses mtvuv for
        /// horizontal bars and mtvuw for vertical ones, and draws nothing for any other orientation
        /// value.
        /// </summary>
        private void mtvuu(AxisX axisX, RectangleRD area, jjkut scaleSegment = null)
        {
            if (m_viewXY.m_listBarSeries == null || m_viewXY.m_listBarSeries.Count < 1) {
                return;
            }

            if (m_viewXY.BarViewOptions.m_orientation == BarsOrientation.Horizontal) {
                mtvuv(axisX, area, scaleSegment);
                return;
            }

            if (m_viewXY.BarViewOptions.m_orientation == BarsOrientation.Vertical) {
                mtvuw(axisX, area, scaleSegment);
            }
        }
        #endregion
    }
}

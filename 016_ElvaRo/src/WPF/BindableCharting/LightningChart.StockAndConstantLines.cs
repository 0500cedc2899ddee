/*
 * Builds and draws the geometry of stock (candlestick and stick) series and horizontal constant
 * lines for one x-axis and one sweep page of the XY view. For stock series, the flow is:
 * DrawStockSeries picks the series for the requested layer and has ComposeStockSeriesDrawData
 * prepare them. It then sets the clip rectangle and optional stencil per series and calls
 * DrawStockSeriesDrawData to render the cached draw data or per-item rectangles.
 * MakeStockSeriesDrawData rebuilds, combines or only shifts those caches, so that scrolling reuses
 * geometry between frames. DrawConstantLines caches one line draw data per constant line and
 * rebuilds it when highlight or interaction state changes, or when overlapping scale breaks split
 * the line across break pages.
 */
using ElvaRo.Common.InternalEnums;
using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.Common.InternalExtensions;
using rd = ElvaRo.RenderingEngine;
using rdDef = ElvaRo.RenderingDefinitions;
using ColorRD = ElvaRo.RenderingDefinitions.ColorRD;
using RectangleRD = ElvaRo.RenderingDefinitions.RectangleRD;
using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
using StockSeriesPointCoordinates = ElvaRo.RenderingDefinitions.StockSeriesPointCoordinates;
using static ElvaRo.WPF.BindableCharting.UserInteractiveObject; // nested InteractionState
using static ElvaRo.RenderingDefinitions.MediaColorExtensions;

namespace ElvaRo.WPF.BindableCharting {
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable {

        /// <summary>
        /// Incremented once for each blink-highlighted stock item or constant line drawn in a pass.
        /// </summary>
        [NonSerialized]
        internal int m_iActiveEffectCount = 0; // How many effects are currently active (Blink)?
        /// <summary>
        /// Left margin used as the x origin of each constant line's m_rectDraw, as opposed to the
        /// current m_iMarginLeft used for the line's endpoints.
        /// </summary>
        [NonSerialized]
        internal int m_iOrigMarginLeft;
        [NonSerialized]
        internal int m_iOrigMarginRight;
        internal Views.ViewXY.ViewXY m_viewXY = null;
        /// <summary>
        /// Drawn into the stencil before a series' clip areas are cleared from it, so that only the
        /// chart fill area minus the clip areas stays drawable.
        /// </summary>
        [NonSerialized]
        internal rd.DrawData m_ddFillChartStencil = null;
        /// <summary>
        /// Blended at 50 with the normal colors of blink-highlighted stock items and constant
        /// lines.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorBlinkGradient;

        /// <summary>
        /// Passed with 0 to ClearStencil before each series that has clip areas builds its stencil.
        /// </summary>
        [NonSerialized]
        private ColorRD m_colorStencilClear = new ColorRD(0, 0, 0, 0);

        #region DrawData
        /// <summary>
        /// Draws every stock series whose m_bBehindLineSeries equals behind and whose x-axis is
        /// axisX, on the given sweep page. Each series gets its own clip rectangle: the page clip,
        /// optionally narrowed to the visible scale-break range and to the y-axis graph segment.
        /// The stencil is used only when the series has clip areas. The page clip rectangle is
        /// restored at the end so later drawing is not limited to the last series' segment.
        /// </summary>
        private void DrawStockSeries(AxisX axisX, double xAxisMin, double xAxisMax, int sweepPageIndex, double firstValueToDraw, int pageCount, bool behind) {

            // Without a renderer there is nothing to draw into, so no draw data is composed
            // either.
            if (this.m_rd == null) {
                return;
            }
            int listCount = m_viewXY.m_listStockStickSeries.Count;
            if (listCount < 1) {
                return;
            }

            //Draw stock & stick series
            //Pick only the series whose BehindLineSeries matches the requested layer
            IList<WPF.BindableCharting.SeriesXY.StockSeries> list = new List<WPF.BindableCharting.SeriesXY.StockSeries>(listCount);
            // Draw data is composed only for the filtered list, so series of the other layer keep
            // their caches untouched in this pass.
            foreach (WPF.BindableCharting.SeriesXY.StockSeries ssc in this.m_viewXY.m_listStockStickSeries) {
                if (behind != ssc.m_bBehindLineSeries) {
                    continue;
                }
                list.Add(ssc);
            }
            // The list may still contain series of other x-axes. Those are skipped below but are
            // composed here too.
            ComposeStockSeriesDrawData(list, pageCount, firstValueToDraw, sweepPageIndex, axisX, xAxisMin, xAxisMax);

            RectangleRD rectClip;
            // Page 0 and page 1 each keep their own clip rectangle on the x-axis, and the sweep
            // page index selects which one is used.
            if (sweepPageIndex == 0) {
                rectClip = axisX.m_rectClipSweepPage0;
            } else {
                rectClip = axisX.m_rectClipSweepPage1;
            }

            // Computed once for the page, because it only depends on the x-axis, not on the
            // series.
            bool bPageOverlapping = axisX.HasOverlappingEnabledScaleBreaks(sweepPageIndex);
            // Layered is the fallback when the view has no axis layout, which disables
            // stack-segment clipping below.
            YAxesLayout yAxesLayoutType = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null) {
                yAxesLayoutType = m_viewXY.m_axisLayout.m_YAxesLayout;
            }
            foreach (WPF.BindableCharting.SeriesXY.StockSeries ssc in list) {
                // A series without a y-axis cannot be mapped to coordinates, so it is skipped
                // instead of raising an error.
                if (ssc.m_axisX != axisX || ssc.m_axisY == null) {
                    continue;
                }
        
                float graphSegBottom, graphSegHeight;
                // The bottom and height of the y-axis graph segment are used both for segment
                // clipping and for building the clip-area draw data.
                ssc.m_axisY.GetGraphSegmentTopAndHeight(out graphSegBottom, out graphSegHeight);

                // Working copy that can be narrowed to one scale-break range without changing
                // rectClip, which is restored after the loop.
                RectangleRD rectClipCopy = rectClip;

                // This is the clip rectangle actually used when drawing this series.
                RectangleRD rectClipSeriesResult = rectClip;

                // Set the special rectClip for page 0 if there exist overlapping scale breaks
                if (sweepPageIndex == 0 && bPageOverlapping) {
                    // The index is range-checked, so an unset index of -1 or a stale index keeps
                    // the full page clip.
                    if (axisX.m_iVisibleRangeIndex0 >= 0 && axisX.m_iVisibleRangeIndex0 < axisX.m_drawingSettings.ListVisibleRangePage0.Count) {
                        RectangleRD rectPage = axisX.m_drawingSettings.ListVisibleRangePage0[axisX.m_iVisibleRangeIndex0].DrawRectangle;
                        // Create the intersection of the drawrectangle for the range and rectClip
                        rectPage.Intersect(rectClipCopy);
                        rectClipCopy = rectPage;
                    }
                }

                // iYAxisIndex is computed here but not read later in this method.
                int iYAxisIndex = -1;
                if (m_viewXY.m_listYAxes != null) {
                    iYAxisIndex = m_viewXY.m_listYAxes.IndexOf(ssc.m_axisY);
                }
                RectangleRD rectGraphSegment = default(RectangleRD);
                // Segment limiting only applies when y-axes are stacked or segmented. In the
                // layered layout every y-axis spans the whole graph, so the page clip is used.
                if (ssc.m_bLimitYToStackSegment &&
                        (yAxesLayoutType == YAxesLayout.Stacked || yAxesLayoutType == YAxesLayout.Segmented)) {
                    rectGraphSegment = new RectangleRD(rectClipCopy.Left, graphSegBottom, rectClipCopy.Width, graphSegHeight);
                    rectGraphSegment.Intersect(rectClipCopy);
                    this.m_rd.SetClipRect(rectGraphSegment);
                    rectClipSeriesResult = rectGraphSegment;
                } else {
                    this.m_rd.SetClipRect(rectClipCopy);
                }

                // Stencil sequence: clear it, mark the chart fill area, then remove the clip
                // areas. The series is then drawn only where the stencil is still set. The
                // temporary clip draw data is disposed immediately because it is rebuilt per
                // series and per frame.
                if (ssc.m_aClipAreas != null) {
                    this.m_rd.ClearStencil(m_colorStencilClear, 0);
                    this.m_rd.DrawDataAsStencil(m_ddFillChartStencil);

                    rd.DrawData ddClipOperation = MakeClipAreasDrawData(ssc, xAxisMin, xAxisMax, graphSegBottom, graphSegHeight);
                    this.m_rd.ClearDataFromStencil(ddClipOperation);
                    rd.DrawData.Dispose(ddClipOperation);
                } else {
                    // Resets the combined clip areas when the series has none, so clip areas from
                    // an earlier frame are not reused.
                    ssc.m_aCombinedClipAreas = null;
                }
        
                // Receives the clip without segment narrowing, because DrawStockSeriesDrawData
                // applies the segment limit itself.
                DrawStockSeriesDrawData(sweepPageIndex, ssc, rectClipCopy);

                if (ssc.m_aClipAreas != null) {
                    this.m_rd.DisableStencil();
                }

                // Event markers use the segment-limited clip when it applies, otherwise the
                // unmodified page clip.
                this.m_rd.SetClipRect(rectClipSeriesResult);
                DrawSeriesEventMarkers(xAxisMin, xAxisMax, ssc, sweepPageIndex, pageCount);
            }

            // Restores the page clip so the next drawing step starts from the full page rectangle.
            this.m_rd.SetClipRect(rectClip);
        }

        /// <summary>
        /// Brings the cached stock draw data of one series up to date for one sweep page. Depending
        /// on the state, it does a full rebuild from PointsToCoords, a partial rebuild from the
        /// last drawn x when scrolling has added new points, or only a pixel shift of the existing
        /// geometry. In every path it then merges the cached pieces into single draw data objects
        /// per list. Finally it stores xAxisMax, so the next call can compute how far the axis
        /// moved.
        /// </summary>
        private void MakeStockSeriesDrawData(WPF.BindableCharting.SeriesXY.StockSeries stockSeries, double xAxisMin, double xAxisMax, int sweepPageIndex, double firstValueToDraw) {

            // Axes are resolved lazily from the view. If they are still null after that, the
            // series cannot be placed and the caches are left as they are.
            if (stockSeries.m_axisX == null || stockSeries.m_axisY == null) {
                stockSeries.SetSubNodeOwners(this.m_viewXY);
            }
            if (stockSeries.m_axisX == null || stockSeries.m_axisY == null) {
                return;
            }

            bool bShiftOnly = false;
            float fShiftX = 0;
            AxisX axisX = stockSeries.m_axisX;
            // With overlapping scale breaks on page 0, the same series is drawn once per visible
            // break range. A valid range index forces a rebuild, because the cached geometry
            // belongs to another range.
            if (axisX.HasOverlappingEnabledScaleBreaks(sweepPageIndex) && sweepPageIndex == 0) {
                if (!(axisX.m_iVisibleRangeIndex0 < 0) ) {
                    stockSeries.m_aHasPointsChangedSinceLastDrawdataUpdate[sweepPageIndex] = true;
                }
            }
            // Starts from the per-page change flag. The checks below force a rebuild also when the
            // caches are empty or hold null entries.
            bool redraw = stockSeries.m_aHasPointsChangedSinceLastDrawdataUpdate[sweepPageIndex];
            // GetAndAddActivePageIndex selects which page-0 cache slot is used.
            // DrawStockSeriesDrawData calls it again to read the same slot.
            int iDrawDataIndex = stockSeries.GetAndAddActivePageIndex();
            if (sweepPageIndex == 0) {
                // Rebuild when both line lists are empty or either first entry is null. The two
                // fixed-draw-data checks differ only in style, so together they also force a
                // rebuild whenever fixed draw data is on and the optimized fill slot is empty or
                // its first entry is null.
                if (stockSeries.m_ddLineDown0[iDrawDataIndex].ListDrawData.Count +
                    stockSeries.m_ddLineUp0[iDrawDataIndex].ListDrawData.Count < 1 ||
                    (0 < stockSeries.m_ddLineDown0[iDrawDataIndex].ListDrawData.Count && stockSeries.m_ddLineDown0[iDrawDataIndex].ListDrawData[0] == null) ||
                    (0 < stockSeries.m_ddLineUp0[iDrawDataIndex].ListDrawData.Count && stockSeries.m_ddLineUp0[iDrawDataIndex].ListDrawData[0] == null) ||
                    (stockSeries.m_bFixedDrawData &&
                    stockSeries.m_style == StockStyle.OptimizedCandleStick &&
                    (stockSeries.m_ddOptimizedFill0[iDrawDataIndex].ListDrawData.Count < 1 ||
                    stockSeries.m_ddOptimizedFill0[iDrawDataIndex].ListDrawData[0] == null))
                    ||
                    (stockSeries.m_bFixedDrawData &&
                    stockSeries.m_style != StockStyle.OptimizedCandleStick &&
                    (stockSeries.m_ddOptimizedFill0[iDrawDataIndex].ListDrawData.Count < 1 ||
                    stockSeries.m_ddOptimizedFill0[iDrawDataIndex].ListDrawData[0] == null))) {
                    redraw = true;
                }
            } else {
                // Page 1 keeps plain lists without slots. Only an empty optimized fill list in
                // fixed OptimizedCandleStick mode forces a rebuild here.
                if (stockSeries.m_ddLineDown1.Count + stockSeries.m_ddLineUp1.Count < 1 ||
                    (stockSeries.m_bFixedDrawData &&
                    stockSeries.m_style == StockStyle.OptimizedCandleStick &&
                    stockSeries.m_ddOptimizedFill1.Count < 1)) {
                    redraw = true;
                }
            }

            double xMax = -1;
            bool bUsedForRedraw = false;
            // While scrolling, the newest point's date is converted to an axis value. If it lies
            // beyond the last x drawn previously, only the part starting at that previous x is
            // regenerated.
            if (axisX.m_bScrollingNow && 0 < stockSeries.m_iActualDataCount) {
                xMax = axisX.DateTimeToAxisValue(stockSeries.m_aDataPoints[stockSeries.m_iActualDataCount - 1].Date);
                if (stockSeries.m_dLinePreviousUpdateLastPointX0 < xMax) {
                    bUsedForRedraw = true;
                    firstValueToDraw = stockSeries.m_dLinePreviousUpdateLastPointX0;
                }
            }
            // Stored before building, so the highlight state used for this draw data is known
            // afterwards.
            stockSeries.m_bIsDrawnHighlighted = stockSeries.IsHighlighted();
            if (redraw || bUsedForRedraw) {
                stockSeries.m_dFirstValueToDraw = firstValueToDraw;
                // The change flag is cleared before building, so points added during the build
                // will mark the page dirty again.
                stockSeries.m_aHasPointsChangedSinceLastDrawdataUpdate[sweepPageIndex] = false;
                int iIndex = 0;
                double prevAxisValue = 0;
                if (sweepPageIndex == 0) {
                    iIndex = 0;
                    prevAxisValue = stockSeries.m_dLinePreviousUpdateLastPointX0;
                } else if (sweepPageIndex == 1) {
                    iIndex = 0;
                    prevAxisValue = stockSeries.m_dLinePreviousUpdateLastPointX1;
                }
                double viewLength = 0;
                // Coordinates are produced from firstValueToDraw onward, with the current client
                // width and view margins. The start index and view length are passed as 0.
                StockSeriesPointCoordinates[] aCoords = stockSeries.PointsToCoords(xAxisMin, xAxisMax, m_iClientSizeW, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, sweepPageIndex, firstValueToDraw, iIndex, viewLength);
                double dPreviousValueX = 0;
                if (sweepPageIndex == 0) {
                    dPreviousValueX = stockSeries.m_dLinePreviousUpdateLastPointX0;
                } else {
                    dPreviousValueX = stockSeries.m_dLinePreviousUpdateLastPointX1;
                }

                // double.MinValue marks that no previous last point exists, so nothing is shifted.
                if (axisX.m_bScrollingNow && prevAxisValue != double.MinValue) {
                    if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling) {
                        if (bUsedForRedraw) {
                            // Shift in pixels between where the previous round's x maximum now
                            // lies and the current maximum. Example: previous max maps to 480 and
                            // the current max to 500, so fShiftX = -20 and older geometry moves 20
                            // pixels left.
                            fShiftX = axisX.ValueToCoordNonDPI(stockSeries.m_dLineXAxisMaxPreviousRound) - axisX.ValueToCoordNonDPI(xAxisMax);
                        } else {
                            // Both operands are read from the same per-page field for pages 0 and
                            // 1, so this yields a shift of 0 there.
                            fShiftX = axisX.ValueToCoordNonDPI(prevAxisValue) - axisX.ValueToCoordNonDPI(dPreviousValueX);
                        }
                    }
                }
                if (aCoords != null) {
                    // Appends the new coordinates as fresh draw data for the page. The combine
                    // step below merges them with the existing pieces.
                    stockSeries.AddDrawData(sweepPageIndex, ref aCoords);
                }
            } else {
                // No new points: while scrolling, the cached geometry is only moved, and the
                // fractional part of the shift is carried to the next update.
                if (axisX.m_bScrollingNow) {
                    if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling) {
                        fShiftX = axisX.ValueToCoordNonDPI(stockSeries.m_dLineXAxisMaxPreviousRound) - axisX.ValueToCoordNonDPI(xAxisMax);
                        // // Adjust fShiftX to a whole number, compensate for rounding in m_ddPrevious0.ToArray() and store the substracted part for the next update.
                        fShiftX = this.AdjustShiftToIntegerAndStoreShiftError(stockSeries, fShiftX);
                    }
                    // Set for any scroll mode while scrolling, but fShiftX is non-zero only in
                    // Scrolling mode.
                    bShiftOnly = true;
                }
            }

            rd.DrawData ddPrev0Up = null;
            rd.DrawData ddPrev0Down = null;
            rd.DrawData ddOptFill0 = null;
            rdDef.StockSeriesPointCoordinates[] aCandleStickCoords0 = null;
            if (sweepPageIndex == 0) {
                // Only Scrolling mode moves geometry sideways. Other modes merge the pieces
                // without a shift.
                if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling) {
                    if (bShiftOnly) {
                        // Shift-only path: the existing draw data is moved by fShiftX without
                        // rebuilding vertices. Only the first candle coordinate array is taken and
                        // shifted, and the list is cleared first so the shifted array is added
                        // back once.
                        ddPrev0Up = this.m_rd.ShiftDataX(stockSeries.m_ddLineUp0[iDrawDataIndex].ListDrawData, fShiftX);
                        ddPrev0Down = this.m_rd.ShiftDataX(stockSeries.m_ddLineDown0[iDrawDataIndex].ListDrawData, fShiftX);
                        ddOptFill0 = this.m_rd.ShiftDataX(stockSeries.m_ddOptimizedFill0[iDrawDataIndex].ListDrawData, fShiftX);
                        aCandleStickCoords0 = stockSeries.m_aCandleStickCoords0[iDrawDataIndex][0];
                        // Only shift the last added coordinates, since previously added were shifted when they were added 
                        stockSeries.m_aCandleStickCoords0[iDrawDataIndex].Clear();
                        stockSeries.ShiftXData(ref aCandleStickCoords0, fShiftX);
                    } else {
                        // If the axis moved backwards since the last round (the previous max is
                        // greater than the current one), the combine is done without a shift.
                        if (stockSeries.m_dLineXAxisMaxPreviousRound > xAxisMax) {
                            fShiftX = 0;
                        }
                        // Merges all cached pieces of each list into one draw data, applying
                        // fShiftX. The result is re-added below so the list ends up holding the
                        // merged object.
                        ddPrev0Up = this.m_rd.CombineDrawData(stockSeries.m_ddLineUp0[iDrawDataIndex].ListDrawData, fShiftX, true);
                        ddPrev0Down = this.m_rd.CombineDrawData(stockSeries.m_ddLineDown0[iDrawDataIndex].ListDrawData, fShiftX, true);
                        ddOptFill0 = this.m_rd.CombineDrawData(stockSeries.m_ddOptimizedFill0[iDrawDataIndex].ListDrawData, fShiftX, true);
                        aCandleStickCoords0 = stockSeries.CombineCoordinates(stockSeries.m_aCandleStickCoords0[iDrawDataIndex], fShiftX);
                    }
                    // Shift the mouse positions since the shifter combines/shifts the uv map.
                    stockSeries.ShiftMouseData(fShiftX);
                } else {
                    // Without scrolling fShiftX is still 0, so the candle coordinates are combined
                    // unshifted as well.
                    ddPrev0Up = this.m_rd.CombineDrawData(stockSeries.m_ddLineUp0[iDrawDataIndex].ListDrawData, false, true);
                    ddPrev0Down = this.m_rd.CombineDrawData(stockSeries.m_ddLineDown0[iDrawDataIndex].ListDrawData, false, true);
                    ddOptFill0 = this.m_rd.CombineDrawData(stockSeries.m_ddOptimizedFill0[iDrawDataIndex].ListDrawData, false, true);
                    aCandleStickCoords0 = stockSeries.CombineCoordinates(stockSeries.m_aCandleStickCoords0[iDrawDataIndex], fShiftX);
                }
                // A null result means there was nothing to combine, and the list is left without a
                // new entry.
                if (ddPrev0Up != null) {
                    stockSeries.m_ddLineUp0[iDrawDataIndex].AddDrawData(ddPrev0Up);
                }
                if (ddPrev0Down != null) {
                    stockSeries.m_ddLineDown0[iDrawDataIndex].AddDrawData(ddPrev0Down);
                }
                if (ddOptFill0 != null) {
                    stockSeries.m_ddOptimizedFill0[iDrawDataIndex].AddDrawData(ddOptFill0);
                }
                if (aCandleStickCoords0 != null) {
                    stockSeries.m_aCandleStickCoords0[iDrawDataIndex].Add(aCandleStickCoords0);
                }
            } else {
                rd.DrawData ddPrev1Up = null;
                rd.DrawData ddPrev1Down = null;
                rd.DrawData ddOptFill1 = null;
                rdDef.StockSeriesPointCoordinates[] aCandleStickCoords1 = null;
                // Page 1 has no shift-only path: its pieces are always combined, shifted by
                // fShiftX in Scrolling mode.
                if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling) {
                    ddPrev1Up = this.m_rd.CombineDrawData(stockSeries.m_ddLineUp1, fShiftX, true);
                    ddPrev1Down = this.m_rd.CombineDrawData(stockSeries.m_ddLineDown1, fShiftX, true);
                    ddOptFill1 = this.m_rd.CombineDrawData(stockSeries.m_ddOptimizedFill1, fShiftX, true);
                    // Shift the mouse positions since the shifter combines/shifts the uv map.
                    stockSeries.ShiftMouseData(fShiftX);
                    aCandleStickCoords1 = stockSeries.CombineCoordinates(stockSeries.m_aCandleStickCoords1, fShiftX);
                } else {
                    // Unshifted combine for page 1 in the non-scrolling modes.
                    ddPrev1Up = this.m_rd.CombineDrawData(stockSeries.m_ddLineUp1, false, true);
                    ddPrev1Down = this.m_rd.CombineDrawData(stockSeries.m_ddLineDown1, false, true);
                    ddOptFill1 = this.m_rd.CombineDrawData(stockSeries.m_ddOptimizedFill1, false, true);
                    aCandleStickCoords1 = stockSeries.CombineCoordinates(stockSeries.m_aCandleStickCoords1, fShiftX);
                }
                if (ddPrev1Up != null) {
                    stockSeries.m_ddLineUp1.Add(ddPrev1Up);
                }
                if (ddPrev1Down != null) {
                    stockSeries.m_ddLineDown1.Add(ddPrev1Down);
                }
                if (ddOptFill1 != null) {
                    stockSeries.m_ddOptimizedFill1.Add(ddOptFill1);
                }
                if (aCandleStickCoords1 != null) {
                    stockSeries.m_aCandleStickCoords1.Add(aCandleStickCoords1);
                }
            }
            // Saved for the next call, where it is the reference point for the scroll shift.
            stockSeries.m_dLineXAxisMaxPreviousRound = xAxisMax;
        }

        /// <summary>
        /// Renders the cached data of one stock series for a sweep page. The up and down line draw
        /// data come first. Then, with fixed draw data, either per-item candlestick rectangles in
        /// the style colors or the optimized fill draw data is drawn. Without fixed draw data,
        /// rectangles are drawn with per-item custom widths and colors and with highlight blending.
        /// The slot index comes from GetAndAddActivePageIndex, as in MakeStockSeriesDrawData.
        /// </summary>
        private void DrawStockSeriesDrawData(int sweepPageIndex, WPF.BindableCharting.SeriesXY.StockSeries ssc, RectangleRD rectClip) {
            // The y-range of the clip is limited to the axis graph segment only in stacked or
            // segmented layouts. Otherwise the given clip is used as it is.
            if (ssc.m_bLimitYToStackSegment) {
                float fGraphSegBottom = 0;
                float fGraphSegHeight = 0;
                ssc.m_axisY.GetGraphSegmentTopAndHeight(out fGraphSegBottom, out fGraphSegHeight);
                YAxesLayout yAxesLayoutType = YAxesLayout.Layered;
                if (m_viewXY.m_axisLayout != null) {
                    yAxesLayoutType = m_viewXY.m_axisLayout.m_YAxesLayout;
                }
                if (yAxesLayoutType == YAxesLayout.Stacked || yAxesLayoutType == YAxesLayout.Segmented) {
                    var rectInside = new RectangleRD(rectClip.Left, fGraphSegBottom, rectClip.Width, fGraphSegHeight);
                    // rectClip (a local copy) is narrowed here and later passed as the clip for
                    // the candle bodies. The renderer clip is set to the segment rectangle.
                    rectClip.Intersect(rectInside);
                    this.m_rd.SetClipRect(rectInside);
                } else {
                    this.m_rd.SetClipRect(rectClip);
                }
            } else {
                this.m_rd.SetClipRect(rectClip);
            }
            // Count checks guard each access, so a series whose caches have not been built draws
            // nothing instead of throwing.
            int index = ssc.GetAndAddActivePageIndex();
            if (sweepPageIndex == 0) {
                if (0 < ssc.m_ddLineUp0.Count && 0 < ssc.m_ddLineUp0[index].ListDrawData.Count) {
                    this.m_rd.DrawWithDrawData(ssc.m_ddLineUp0[index].ListDrawData[0]);
                }
                if (0 < ssc.m_ddLineDown0.Count && 0 < ssc.m_ddLineDown0[index].ListDrawData.Count) {
                    this.m_rd.DrawWithDrawData(ssc.m_ddLineDown0[index].ListDrawData[0]);
                }
            } else {
                if (0 < ssc.m_ddLineUp1.Count) {
                    this.m_rd.DrawWithDrawData(ssc.m_ddLineUp1[0]);
                }
                if (0 < ssc.m_ddLineDown1.Count) {
                    this.m_rd.DrawWithDrawData(ssc.m_ddLineDown1[0]);
                }
            }
            // With fixed draw data, CandleStick draws one rectangle per coordinate and returns.
            // OptimizedCandleStick draws the prebuilt fill. Other styles draw only the lines
            // above.
            if (ssc.m_bFixedDrawData) {
                if (ssc.m_style == StockStyle.CandleStick) {
                    StockSeriesPointCoordinates[] coords = null;
                    if (sweepPageIndex == 0) {
                        if (0 < ssc.m_aCandleStickCoords0.Count && 0 < ssc.m_aCandleStickCoords0[index].Count) {
                            coords = ssc.m_aCandleStickCoords0[index][0];
                        }
                    } else if (sweepPageIndex == 1) {
                        if (0 < ssc.m_aCandleStickCoords1.Count) {
                            coords = ssc.m_aCandleStickCoords1[0];
                        }
                    }

                    if (coords == null) {
                        return;
                    }

                    int iCount = coords.Length;
                    // The up or down fill object is shared by the series. Its colors are swapped
                    // to the candlestick colors for one rectangle and restored right after, so the
                    // series' own fill settings keep their values.
                    for (int i = 0; i < iCount; i++) {
                        rdDef.StockSeriesPointCoordinates coord = coords[i];
                        var rotationPoint = new rdDef.PointFloat(0.5f, 0.5f);
                        var fill = coord.CloseAboveOpen ? ssc.m_fillUp : ssc.m_fillDown;
                        var fillColorA = fill.m_color;
                        var fillColorB = fill.m_colorGradient;
                        fill.m_color = coord.CloseAboveOpen ? ssc.m_colorFillUpCS : ssc.m_colorFillDownCS;
                        fill.m_colorGradient = coord.CloseAboveOpen ? ssc.m_colorFillUpCSG : ssc.m_colorFillDownCSG;
                        this.DrawRectFillRotatedBordered(coord.Range, rotationPoint, fill, true, rectClip, 0,
                            ssc.m_border.Style, (float)ssc.m_border.m_dWidth, ssc.m_border.m_color1, ssc.m_border.m_color2, ssc.m_aClipAreas != null);
                        // Restoring the fill after each item keeps the next item's choice between
                        // up and down from seeing overwritten colors.
                        fill.m_color = fillColorA;
                        fill.m_colorGradient = fillColorB;
                    }
                    return;
                }
                // Draws the whole optimized fill with one draw call instead of one rectangle per
                // item.
                if (ssc.m_style == StockStyle.OptimizedCandleStick) {
                    if (sweepPageIndex == 0) {
                        if (0 < ssc.m_ddOptimizedFill0.Count && 0 < ssc.m_ddOptimizedFill0[index].ListDrawData.Count) {
                            this.m_rd.DrawWithDrawData(ssc.m_ddOptimizedFill0[index].ListDrawData[0]);
                        }
                    } else {
                        if (0 < ssc.m_ddOptimizedFill1.Count) {
                            this.m_rd.DrawWithDrawData(ssc.m_ddOptimizedFill1[0]);
                        }
                    }
                }
            } else {
                // Per-item mode: m_aCustomItemWidths and the four custom color arrays are indexed
                // by coordinate position, so each must hold at least coords.Length entries.
                StockSeriesPointCoordinates[] coords = null;
                if (sweepPageIndex == 0) {
                    if (0 < ssc.m_aCandleStickCoords0.Count && 0 < ssc.m_aCandleStickCoords0[index].Count) {
                        coords = ssc.m_aCandleStickCoords0[index][0];
                    }
                } else if (sweepPageIndex == 1) {
                    if (0 < ssc.m_aCandleStickCoords1.Count) {
                        coords = ssc.m_aCandleStickCoords1[0];
                    }
                }

                if (coords == null) {
                    return;
                }

                int iCount = coords.Length;
                for (int i = 0; i < iCount; i++) {
                    rdDef.StockSeriesPointCoordinates coord = coords[i];
                    var rotationPoint = new rdDef.PointFloat(0.5f, 0.5f);
                    var fill = coord.CloseAboveOpen ? ssc.m_fillUp : ssc.m_fillDown;
                    var fillColorA = fill.m_color;
                    var fillColorB = fill.m_colorGradient;

                    var itemRect = coords[i].Range;
                    // Re-centers the rectangle on its original center with the custom width.
                    // Example: X = 100, Width = 10 gives a center of 105, and a custom width of 6
                    // gives X = 102.
                    itemRect.X = (itemRect.X + (itemRect.Width / 2f)) - (ssc.m_aCustomItemWidths[i] / 2f);
                    itemRect.Width = ssc.m_aCustomItemWidths[i];

                    if (coord.CloseAboveOpen) {
                        // Custom colors are stored as ARGB integers and converted to the renderer
                        // color per item.
                        fill.m_color = ColorRD.FromArgb(ssc.m_aCustomColorFillUp[i]);
                        fill.m_colorGradient = ColorRD.FromArgb(ssc.m_aCustomColorFillUpGradient[i]);
                    } else {
                        fill.m_color = ColorRD.FromArgb(ssc.m_aCustomColorFillDown[i]);
                        fill.m_colorGradient = ColorRD.FromArgb(ssc.m_aCustomColorFillDownGradient[i]);
                    }


                    // Blink blends with the blink gradient and counts an active effect for each
                    // item drawn. Other highlight modes blend with the default simple highlight
                    // color. Both use a 50 blend.
                    if (ssc.IsHighlighted()) {
                        if (ssc.m_mouseHighlight == Highlight.Blink) {
                            ssc.m_bIsDrawnHighlighted = true;
                            // Incremented inside the item loop, so a blinking series adds one per
                            // drawn item.
                            this.m_iActiveEffectCount++;
                            fill.m_color = fill.m_color.CalculateGradient(this.m_colorBlinkGradient, 50);
                            fill.m_colorGradient = fill.m_colorGradient.CalculateGradient(this.m_colorBlinkGradient, 50);
                        } else {
                            ssc.m_bIsDrawnHighlighted = true;
                            fill.m_colorGradient = fill.m_colorGradient.CalculateGradient(DefaultColors.SimpleHighlightGradient.ToColorRD(), 50);
                            fill.m_color = fill.m_color.CalculateGradient(DefaultColors.SimpleHighlightGradient.ToColorRD(), 50);
                        }
                    } else {
                        ssc.m_bIsDrawnHighlighted = false;
                    }

                    this.DrawRectFillRotatedBordered(itemRect, rotationPoint, fill, true, rectClip, 0,
                        ssc.m_border.Style, (float)ssc.m_border.m_dWidth, ssc.m_border.m_color1, ssc.m_border.m_color2, ssc.m_aClipAreas != null);

                    // Restores the shared fill so the custom and highlight colors do not remain on
                    // the series' fill objects.
                    fill.m_color = fillColorA;
                    fill.m_colorGradient = fillColorB;
                }
            }
        }
        #endregion

        #region Constant lines
        /// <summary>
        /// Draws the visible constant lines of axisX that belong to the requested drawing-order
        /// pass. Each line is a horizontal line at its value on its y-axis, kept in cached draw
        /// data that is rebuilt only when needed. With overlapping scale breaks, the x-range of the
        /// line is chained across break pages through m_fLastRenderRectEndX and m_bFirstRender. The
        /// renderer's anti-alias state is changed per line and restored at the end.
        /// </summary>
        private void DrawConstantLines(AxisX axisX, SeriesDrawingOrderFilter seriesDrawingOrderFilter, int sweepPageIndex, RectangleRD clipRect) {
            if (m_viewXY.m_listConstantLineSeries == null || m_viewXY.m_listConstantLineSeries.Count < 1) {
                return;
            }

            // Saved so that the per-line anti-alias setting does not leak into later drawing.
            bool bAA = this.m_rd.AntiAliasActive();
            float fGraphSegBottom = 0;
            float fGraphSegHeight = 0;
            float fY;
            bool bSkipRendering = false;

            YAxesLayout yAxesLayoutType = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null) {
                yAxesLayoutType = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            foreach (WPF.BindableCharting.SeriesXY.ConstantLine cn in m_viewXY.m_listConstantLineSeries) {
                // A negative axis index means the line is not assigned to an axis. Such lines and
                // hidden lines are skipped silently.
                if (cn.m_iAssignXAxisIndex < 0 || cn.m_iAssignYAxisIndex < 0 || !cn.m_bVisible) {
                    continue;
                }
                // Re-links the line to this view if its owner or axes are not valid. The axis
                // checks that follow then either succeed or throw.
                if (!cn.OwnerAndChartValidAndAxesNotNull(this.m_viewXY)) {
                    cn.SetSubNodeOwners(this.m_viewXY);
                }

                // An axis that cannot be resolved throws ChartException instead of skipping the
                // line. The x-axis is checked before the axisX filter, so invalid lines fail on
                // any pass.
                if (!m_viewXY.CheckAndUpdateSeriesXAxis(cn)) {
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid x-axis or index for ConstantLine when trying to draw.");
                }
                if (cn.m_axisX != axisX) {
                    continue;
                }
                
                if (!m_viewXY.CheckAndUpdateSeriesYAxis(cn)) {
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid y-axis or index for ConstantLine when trying to draw.");
                }

                // Behind lines are drawn in the DrawFirst pass and front lines in the OnFront
                // pass. Lines in any other combination are not drawn in this call.
                if (cn.m_bIsBehind && seriesDrawingOrderFilter == SeriesDrawingOrderFilter.DrawFirst || !cn.m_bIsBehind && seriesDrawingOrderFilter == SeriesDrawingOrderFilter.OnFront) {
                    //Draw only if series behind AND OnBack
                    AxisY axisY = cn.m_axisY;
                    axisY.GetGraphSegmentTopAndHeight(out fGraphSegBottom, out fGraphSegHeight);

                    // A handler of the before-rendering event can set bSkipRendering to suppress
                    // drawing.
                    cn.RaiseBeforeSeriesRenderingEvent(ref bSkipRendering);
                    if (!bSkipRendering) {

                        // Drops the cached draw data when the line is highlighted, or when its
                        // interaction state changed or is non-default with a highlight mode. This
                        // makes the block below rebuild it with the current colors and width.
                        if ((cn.m_interactionState != InteractionState.Default && cn.m_mouseHighlight != Highlight.Default) || (cn.m_interactionState != cn.m_enumPrevState || cn.IsHighlighted())) {
                            // Optimization, create new draw data only when needed
                            rd.DrawData.DisposeAndNull(ref cn.m_ddLine);
                        }
                        // Anti-aliasing follows the line's own style. Only LineAntialias.Normal
                        // enables it.
                        this.m_rd.EnableAntiAlias(cn.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);

                        float fScaleBreakGap = -1.0f;
                        bool bReversed = axisX.m_bReversed;
                        // The gap of the active scale break widens the x-range on break pages. It
                        // stays -1 when there is no active break.
                        if (0 <= axisX.m_activeAxisRange.ScaleBreakIndex) {
                            fScaleBreakGap = (float)axisX.m_listScaleBreaks[axisX.m_activeAxisRange.ScaleBreakIndex].m_dGap;
                        }
                        // Initialize the x-range clip if needed.
                        float fClipX = sweepPageIndex == 0 ? cn.m_axisX.m_rectClipSweepPage0.Left : cn.m_axisX.m_rectClipSweepPage1.Left;
                        // fClipW holds the right edge at this point, not a width. The width is
                        // computed later as fClipW - fClipX.
                        float fClipW = sweepPageIndex == 0 ? cn.m_axisX.m_rectClipSweepPage0.Right : cn.m_axisX.m_rectClipSweepPage1.Right;
                        bool bOverlappingEnabledScaleBreak = axisX.HasOverlappingEnabledScaleBreaks(sweepPageIndex);
                        // Overlapping scale breaks force a rebuild on every call, because the
                        // x-range differs per break page.
                        if (cn.m_ddLine == null || bOverlappingEnabledScaleBreak) {
                            if (cn.m_ddLine != null) {
                                rd.DrawData.DisposeAndNull(ref cn.m_ddLine);
                            }

                            // The y coordinate is rounded to a whole pixel so the horizontal line
                            // stays aligned to the pixel grid.
                            fY = MathRoutines.RoundToInt(axisY.ValueToCoord(cn.m_dValue, fGraphSegBottom, fGraphSegHeight));
                            // Determine how far the line is drawn on the current break page.
                            if (axisX.m_activeAxisRange != null) {
                                if (bOverlappingEnabledScaleBreak) {
                                    // On a reversed axis, break pages advance leftwards. The right
                                    // edge comes from the previous page and the left edge from the
                                    // active range minus the gap, which is stored for the next
                                    // page.
                                    if (bReversed) {
                                        if (!cn.m_bFirstRender) {
                                            // The right side of line segment is already determined
                                            fClipW = cn.m_fLastRenderRectEndX;
                                        }
                                        // Draw to the right extremity of the rectangle
                                        fClipX = (int)(axisX.m_activeAxisRange.DrawRectangle.Left - fScaleBreakGap);
                                        // Store the end x coordinate
                                        cn.m_fLastRenderRectEndX = fClipX;
                                    } else {
                                        // Non-reversed chaining: after the first render, each
                                        // break page starts where the previous one ended.
                                        if (!cn.m_bFirstRender) {
                                            // Start the line after the x of the previous page (the coordinates of the last line drawn on previous break-page)
                                            fClipX = cn.m_fLastRenderRectEndX;
                                        }

                                        // Example: range Right = 300 and gap = 10 give fClipW =
                                        // 310, which is stored, so the next break page starts at x
                                        // = 310.
                                        fClipW = axisX.m_activeAxisRange.DrawRectangle.Right + fScaleBreakGap;
                                        // Store the end x coordinate
                                        cn.m_fLastRenderRectEndX = (int)fClipW;
                                    }
                                }
                            }
                            // Both branches build the same rectangle: the full width between the
                            // original margins, centered on fY with the line width as height.
                            // Example: fY = 200 and width 3 give top (int)198.5 = 198 and height
                            // 3.
                            if (sweepPageIndex == 0) {
                                cn.m_rectDraw = new RectangleRD(m_iOrigMarginLeft, (int)(fY - cn.m_lineStyle.m_dWidth / 2), m_iClientSizeW - m_iOrigMarginLeft - m_iOrigMarginRight, (int)cn.m_lineStyle.m_dWidth);
                            } else {
                                cn.m_rectDraw = new RectangleRD(m_iOrigMarginLeft, (int)(fY - cn.m_lineStyle.m_dWidth / 2), m_iClientSizeW - m_iOrigMarginLeft - m_iOrigMarginRight, (int)cn.m_lineStyle.m_dWidth);
                            }

                            // Highlighted lines are drawn 2 pixels wider, with their color blended
                            // at 50 towards the blink or simple highlight color.
                            if (cn.IsHighlighted()) {
                                ColorRD colorGradientHighlight = (DefaultColors.SimpleHighlightGradient.ToColorRD());
                                float fHighlightWidth = 0.0f;
                                if (cn.m_mouseHighlight == Highlight.Blink) {
                                    cn.m_bIsDrawnHighlighted = true;
                                    colorGradientHighlight = this.m_colorBlinkGradient;
                                    this.m_iActiveEffectCount++;
                                    fHighlightWidth = 2.0f;
                                } else {
                                    cn.m_bIsDrawnHighlighted = true;
                                    colorGradientHighlight = (DefaultColors.SimpleHighlightGradient.ToColorRD());
                                    fHighlightWidth = 2.0f;
                                }
                                // The line runs between the current margins, and the x-range
                                // actually shown is limited by the clip rectangle below.
                                cn.m_ddLine = this.m_rd.MakeLineDrawData((new PointFloat[] { new PointFloat(m_iMarginLeft, fY), new PointFloat(m_iClientSizeW - m_iMarginRight, fY) }).ToRenderingType(),
                                    false, (float)(cn.m_lineStyle.m_dWidth + fHighlightWidth), (RenderingDefinitions.LinePattern)cn.m_lineStyle.m_enumPattern, cn.m_lineStyle.m_iPatternScale, (RenderingDefinitions.LineAntialias)cn.m_lineStyle.m_enumAntiAliasing, cn.m_lineStyle.m_color.CalculateGradient(colorGradientHighlight, 50).ToArgb(), cn.m_lineStyle.m_enumJointMitering);
                            } else {
                                cn.m_bIsDrawnHighlighted = false;
                                cn.m_ddLine = this.m_rd.MakeLineDrawData((new PointFloat[] { new PointFloat(m_iMarginLeft, fY), new PointFloat(m_iClientSizeW - m_iMarginRight, fY) }).ToRenderingType(),
                                    false, (float)cn.m_lineStyle.m_dWidth, (RenderingDefinitions.LinePattern)cn.m_lineStyle.m_enumPattern, cn.m_lineStyle.m_iPatternScale, (RenderingDefinitions.LineAntialias)cn.m_lineStyle.m_enumAntiAliasing, cn.m_lineStyle.m_color.ToArgb(), cn.m_lineStyle.m_enumJointMitering);
                            }
                        }
                        // Clip for this page or break page: clipRect with the x-range computed
                        // above, so tempRect.Width is right edge minus left edge.
                        RectangleRD tempRect = clipRect;
                        tempRect.X = fClipX;
                        tempRect.Width = fClipW - fClipX;
                        // Cleared after the first draw, so later break pages continue from the
                        // stored end x.
                        cn.m_bFirstRender = false;
                        // In stacked or segmented layouts the clip is limited to the y-axis graph
                        // segment, which hides the line when its value lies outside that segment.
                        if (cn.m_bLimitYToStackSegment &&
                                (yAxesLayoutType == YAxesLayout.Stacked || yAxesLayoutType == YAxesLayout.Segmented)) {
                            var rectInside = new RectangleRD(tempRect.Left, fGraphSegBottom, tempRect.Width, fGraphSegHeight);
                            rectInside.Intersect(clipRect);
                            this.m_rd.SetClipRect(rectInside);
                        } else {
                            this.m_rd.SetClipRect(tempRect);
                        }

                        // Same stencil sequence as for stock series. Clip areas are built over the
                        // x-axis' full minimum to maximum, not a per-page range.
                        if (cn.m_aClipAreas != null) {
                            this.m_rd.ClearStencil(m_colorStencilClear, 0);
                            this.m_rd.DrawDataAsStencil(m_ddFillChartStencil);

                            // The temporary clip draw data is disposed right after being applied,
                            // so it is rebuilt on each draw.
                            rd.DrawData ddClipOperation = MakeClipAreasDrawData(cn, axisX.m_dMinimum, axisX.m_dMaximum, fGraphSegBottom, fGraphSegHeight);
                            this.m_rd.ClearDataFromStencil(ddClipOperation);
                            rd.DrawData.Dispose(ddClipOperation);
                        } else {
                            cn.m_aCombinedClipAreas = null;
                        }

                        this.m_rd.DrawWithDrawData(cn.m_ddLine);

                        if (cn.m_aClipAreas != null) {
                            this.m_rd.DisableStencil();
                        }

                        // Optimization: Dispose only when data might have changed
                        if (bOverlappingEnabledScaleBreak) {
                            // With overlapping breaks, each break page needs different geometry,
                            // so the cache is not kept between pages.
                            rd.DrawData.DisposeAndNull(ref cn.m_ddLine);
                        }
                    }
                }
            }
            // Restores the anti-alias state that was active before the loop.
            this.m_rd.EnableAntiAlias(bAA);
        }
        #endregion
    }
}

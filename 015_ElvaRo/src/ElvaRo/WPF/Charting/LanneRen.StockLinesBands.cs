/*
 * Builds, shifts and draws cached stock-series geometry, and draws constant lines and bands, for
 * the chart's XY view. UpdateStockSeriesGeometry rebuilds, merges or offsets the stick, body and
 * coordinate caches that a series keeps per viewport. Viewport 0 uses the page chosen by
 * GetGeometryPageIndex, and viewport 1 uses the unpaged SecondIndex lists. DrawStockSeries reads
 * entry 0 of those same caches, so it shows whatever the last update stored. DrawConstantLines and
 * DrawBands handle one X axis and one layer per call, and throw ChartException when axis
 * assignment fails. All of them share the renderer m_rd, its clip state and the counter rbixa.
 */
using System;
using System.Linq;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Xml.Serialization;
using System.Xml.Schema;
using ElvaRo;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.Common;
namespace ElvaRo.WPF.Charting {
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable {
        /**
         * 	<summary>
         * 		Updates the cached stock series geometry for a viewport.
         * 	</summary>
         * 	<param name="series">
         * 		Stock series to be updated.
         * 	</param>
         * 	<param name="minimum">
         * 		Minimum apparent X value.
         * 	</param>
         * 	<param name="maximum">
         * 		Maximum apparent X value.
         * 	</param>
         * 	<param name="viewportIndex">
         * 		Viewport index.
         * 	</param>
         * 	<param name="endValue">
         * 	</param>
        */
        private void UpdateStockSeriesGeometry(ElvaRo.WPF.Charting.SeriesXY.StockSeries series, double minimum, double maximum, int viewportIndex, double endValue) {
            // A series that lacks either axis is first re-parented to the view. If an axis is
            // still missing after that, the method returns without building anything.
            if (series.m_axisX == null || series.m_axisY == null) series.SetNewParent(m_viewXY);
            if (series.m_axisX == null || series.m_axisY == null) return;
            bool shiftOnly = false;
            float shift = 0;
            ElvaRo.WPF.Charting.Axes.AxisX xAxis = series.m_axisX;
            // Scale breaks inside the primary viewport's range force a rebuild, but only when
            // m_iVisibleRangeIndex0 is not negative. The flag is stored on the series, so only a
            // later rebuild clears it.
            if (xAxis.HasScaleBreaksInRange(viewportIndex) && viewportIndex == 0 && !(xAxis.m_iVisibleRangeIndex0 < 0)) series.m_aRebuildDrawData[viewportIndex] = true;
            bool rebuild = series.m_aRebuildDrawData[viewportIndex];
            // The page index selects which entry of the paged viewport-0 caches is read and
            // written below.
            int setIndex = series.GetGeometryPageIndex();
            if (viewportIndex == 0) {
                // Viewport 0 also rebuilds in three cases: no stick geometry exists at all, either
                // stick list starts with a null entry, or bodies are drawn and the body list is
                // empty or starts with null. Viewport 1 checks only for empty lists.
                if (series.m_aStickDownGeometries[setIndex].ListDrawData.Count + series.m_aStickUpGeometries[setIndex].ListDrawData.Count < 1 || (0 < series.m_aStickDownGeometries[setIndex].ListDrawData.Count && series.m_aStickDownGeometries[setIndex].ListDrawData[0] == null) || (0 < series.m_aStickUpGeometries[setIndex].ListDrawData.Count && series.m_aStickUpGeometries[setIndex].ListDrawData[0] == null) || 
                    (series.DrawsBodies && series.m_style == StockStyle.OptimizedCandleStick && (series.m_aBodyGeometries[setIndex].ListDrawData.Count < 1 || series.m_aBodyGeometries[setIndex].ListDrawData[0] == null)) || (series.DrawsBodies && series.m_style != StockStyle.OptimizedCandleStick && (series.m_aBodyGeometries[setIndex].ListDrawData.Count < 1 || series.m_aBodyGeometries[setIndex].ListDrawData[0] == null))) {
                    rebuild = true;
                }
            } else if (series.m_aStickDownGeometriesSecondIndex.Count + series.m_aStickUpGeometriesSecondIndex.Count < 1 || series.DrawsBodies && series.m_style == StockStyle.OptimizedCandleStick && series.m_aBodyGeometriesSecondIndex.Count < 1) rebuild = true;
            double lastPointValue = -1;
            bool dataBehind = false;
            // When the axis is scrolled, the newest data point's axis value is compared with
            // m_dBuiltToX. If the build lags, for example built to 100 while the last point sits
            // at 103, then dataBehind is set and endValue becomes 100. GetPointCoordinates and
            // m_dRebuildFromX then receive 100.
            if (xAxis.m_bScrolled && 0 < series.m_iDataCount) {
                lastPointValue = xAxis.DateTimeToAxisValue(series.m_aDataPoints[series.m_iDataCount - 1].Date);
                if (series.m_dBuiltToX < lastPointValue) {
                    dataBehind = true;
                    endValue = series.m_dBuiltToX;
                }
            }
            // The highlight state is sampled once here, before any geometry is merged.
            series.m_bIsDrawnHighlighted = series.IsHighlighted();
            global::ElvaRo.RenderingEngine.DrawData upGeometry, downGeometry, bodyGeometry;
            ElvaRo.RenderingDefinitions.StockSeriesPointCoordinates[] coordinates;
            if (rebuild || dataBehind) {
                // Clearing the per-viewport flag sends the next call down the shift or combine
                // path, unless something sets the flag again.
                series.m_dRebuildFromX = endValue;
                series.m_aRebuildDrawData[viewportIndex] = false;
                int startIndex = 0;
                double previousValue = 0;
                // The built-to value is captured before GetPointCoordinates and read again right
                // after it. The two readings feed the scroll shift.
                if (viewportIndex == 0) {
                    startIndex = 0;
                    previousValue = series.m_dBuiltToX;
                } else if (viewportIndex == 1) {
                    startIndex = 0;
                    previousValue = series.m_dBuiltToXSecondIndex;
                }
                double offset = 0;
                ElvaRo.RenderingDefinitions.StockSeriesPointCoordinates[] newCoordinates = series.GetPointCoordinates(minimum, maximum, rbixd, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, viewportIndex, endValue, startIndex, offset);
                double currentValue = 0;
                if (viewportIndex == 0) currentValue = series.m_dBuiltToX;
                else currentValue = series.m_dBuiltToXSecondIndex;
                // A shift is computed only in Scrolling mode, and only when previousValue is not
                // double.MinValue. It is a pixel difference: if the old end maps to 450 px and the
                // new end to 500 px, shift is 450 - 500 = -50. When data lagged, the previous and
                // current visible maxima are used instead.
                if (xAxis.m_bScrolled && previousValue != double.MinValue && xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling) {
                    if (dataBehind) shift = xAxis.ValueToCoordPx(series.m_dPreviousMaxX, false, null) - xAxis.ValueToCoordPx(maximum, false, null);
                    else shift = xAxis.ValueToCoordPx(previousValue, false, null) - xAxis.ValueToCoordPx(currentValue, false, null);
                }
                // AddDrawData is called only when GetPointCoordinates returned an array.
                if (newCoordinates != null) series.AddDrawData(viewportIndex, ref newCoordinates);
            } else if (xAxis.m_bScrolled) {
                if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling) {
                    shift = xAxis.ValueToCoordPx(series.m_dPreviousMaxX, false, null) - xAxis.ValueToCoordPx(maximum, false, null);
                    shift = CorrectMarkerSizeNoVsync(series, shift);
                }
                shiftOnly = true;
            }
            upGeometry = null;
            downGeometry = null;
            bodyGeometry = null;
            coordinates = null;
            // In both viewports, each resulting geometry or coordinate array is appended to its
            // cache only when it is non-null.
            if (viewportIndex == 0) {
                if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling) {
                    if (shiftOnly) {
                        // The shift-only path offsets the existing draw data by shift pixels with
                        // ShiftDataX. It moves the first coordinate array by the same amount
                        // instead of merging pieces.
                        upGeometry = m_rd.ShiftDataX(series.m_aStickUpGeometries[setIndex].ListDrawData, shift);
                        downGeometry = m_rd.ShiftDataX(series.m_aStickDownGeometries[setIndex].ListDrawData, shift);
                        bodyGeometry = m_rd.ShiftDataX(series.m_aBodyGeometries[setIndex].ListDrawData, shift);
                        coordinates = series.m_aCoordinates[setIndex][0];
                        series.m_aCoordinates.Clear();
                        series.ShiftCoordinates(ref coordinates, shift);
                    } else {
                        // When the previous maximum lies above the new one, the range has moved
                        // back and the merged data is not offset. For example, previous 120 and
                        // new 110 give shift 0.
                        if (series.m_dPreviousMaxX > maximum) shift = 0;
                        // CombineDrawData merges each list into one draw data object with the
                        // given shift. JoinCoordinates does the same for the coordinate arrays.
                        upGeometry = m_rd.CombineDrawData(series.m_aStickUpGeometries[setIndex].ListDrawData, shift, true);
                        downGeometry = m_rd.CombineDrawData(series.m_aStickDownGeometries[setIndex].ListDrawData, shift, true);
                        bodyGeometry = m_rd.CombineDrawData(series.m_aBodyGeometries[setIndex].ListDrawData, shift, true);
                        coordinates = series.JoinCoordinates(series.m_aCoordinates[setIndex], shift);
                    }
                    // The built range moves by the same pixel shift, so the next call measures
                    // from the moved position.
                    series.ShiftBuiltRange(shift);
                } else {
                    // Non-scrolling modes merge without an offset, because false is passed in
                    // place of shift. JoinCoordinates still receives shift, which is always 0
                    // outside Scrolling mode.
                    upGeometry = m_rd.CombineDrawData(series.m_aStickUpGeometries[setIndex].ListDrawData, false, true);
                    downGeometry = m_rd.CombineDrawData(series.m_aStickDownGeometries[setIndex].ListDrawData, false, true);
                    bodyGeometry = m_rd.CombineDrawData(series.m_aBodyGeometries[setIndex].ListDrawData, false, true);
                    coordinates = series.JoinCoordinates(series.m_aCoordinates[setIndex], shift);
                }
                // DrawStockSeries draws only entry 0 of each of these lists.
                if (upGeometry != null) series.m_aStickUpGeometries[setIndex].AddDrawData(upGeometry);
                if (downGeometry != null) series.m_aStickDownGeometries[setIndex].AddDrawData(downGeometry);
                if (bodyGeometry != null) series.m_aBodyGeometries[setIndex].AddDrawData(bodyGeometry);
                if (coordinates != null) series.m_aCoordinates[setIndex].Add(coordinates);
            } else {
                if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling) {
                    // Viewport 1 follows the viewport-0 combine path on the SecondIndex lists. It
                    // has no shift-only case, so the shift is applied through CombineDrawData and
                    // ShiftBuiltRange.
                    upGeometry = m_rd.CombineDrawData(series.m_aStickUpGeometriesSecondIndex, shift, true);
                    downGeometry = m_rd.CombineDrawData(series.m_aStickDownGeometriesSecondIndex, shift, true);
                    bodyGeometry = m_rd.CombineDrawData(series.m_aBodyGeometriesSecondIndex, shift, true);
                    series.ShiftBuiltRange(shift);
                    coordinates = series.JoinCoordinates(series.m_aCoordinatesSecondIndex, shift);
                } else {
                    upGeometry = m_rd.CombineDrawData(series.m_aStickUpGeometriesSecondIndex, false, true);
                    downGeometry = m_rd.CombineDrawData(series.m_aStickDownGeometriesSecondIndex, false, true);
                    bodyGeometry = m_rd.CombineDrawData(series.m_aBodyGeometriesSecondIndex, false, true);
                    coordinates = series.JoinCoordinates(series.m_aCoordinatesSecondIndex, shift);
                }
                if (upGeometry != null) series.m_aStickUpGeometriesSecondIndex.Add(upGeometry);
                if (downGeometry != null) series.m_aStickDownGeometriesSecondIndex.Add(downGeometry);
                if (bodyGeometry != null) series.m_aBodyGeometriesSecondIndex.Add(bodyGeometry);
                if (coordinates != null) series.m_aCoordinatesSecondIndex.Add(coordinates);
            }
            // The current maximum becomes the reference point for the next call's shift.
            series.m_dPreviousMaxX = maximum;
        }
        /**
         * 	<summary>
         * 		Draws stock series candlesticks.
         * 	</summary>
         * 	<param name="viewportIndex">
         * 		Viewport index.
         * 	</param>
         * 	<param name="series">
         * 		Stock series to be drawn.
         * 	</param>
         * 	<param name="graphArea">
         * 		Graph area rectangle.
         * 	</param>
        */
        private void DrawStockSeries(int viewportIndex, ElvaRo.WPF.Charting.SeriesXY.StockSeries series, global::ElvaRo.RenderingDefinitions.RectangleRD graphArea) {
            int setIndex;
            // With m_bLimitYToStackSegment set in a Stacked or Segmented layout, clipping is
            // restricted to the Y axis segment. graphArea is also narrowed to its overlap with
            // that segment, and this narrowed area later bounds each body fill. Every other case
            // clips to the whole graph area.
            if (series.m_bLimitYToStackSegment) {
                float segmentTop = 0;
                float segmentHeight = 0;
                series.m_axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                YAxesLayout layout = YAxesLayout.Layered;
                if (m_viewXY.m_axisLayout != null) layout = m_viewXY.m_axisLayout.m_YAxesLayout;
                if (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented) {
                    ElvaRo.RenderingDefinitions.RectangleRD segmentArea = new ElvaRo.RenderingDefinitions.RectangleRD(graphArea.Left, segmentTop, graphArea.Width, segmentHeight);
                    graphArea.Intersect(segmentArea);
                    m_rd.SetClipRect(segmentArea);
                } else m_rd.SetClipRect(graphArea);
            } else m_rd.SetClipRect(graphArea);
            // Sticks are drawn before bodies, so bodies paint over them. Each draw is guarded, so
            // an empty cache draws nothing.
            setIndex = series.GetGeometryPageIndex();
            if (viewportIndex == 0) {
                if (0 < series.m_aStickUpGeometries.Count && 0 < series.m_aStickUpGeometries[setIndex].ListDrawData.Count) m_rd.DrawWithDrawData(series.m_aStickUpGeometries[setIndex].ListDrawData[0]);
                if (0 < series.m_aStickDownGeometries.Count && 0 < series.m_aStickDownGeometries[setIndex].ListDrawData.Count) m_rd.DrawWithDrawData(series.m_aStickDownGeometries[setIndex].ListDrawData[0]);
            } else {
                if (0 < series.m_aStickUpGeometriesSecondIndex.Count) m_rd.DrawWithDrawData(series.m_aStickUpGeometriesSecondIndex[0]);
                if (0 < series.m_aStickDownGeometriesSecondIndex.Count) m_rd.DrawWithDrawData(series.m_aStickDownGeometriesSecondIndex[0]);
            }
            if (series.DrawsBodies) {
                // CandleStick fills each point's Range with the up or down Fill, chosen by
                // CloseAboveOpen. The Fill's colors are swapped for the series body colors during
                // the fill and restored afterwards, so the shared Fill keeps its own settings.
                if (series.m_style == StockStyle.CandleStick) {
                    global::ElvaRo.RenderingDefinitions.StockSeriesPointCoordinates[] coordinates = null;
                    if (viewportIndex == 0 && 0 < series.m_aCoordinates.Count && 0 < series.m_aCoordinates[setIndex].Count) coordinates = series.m_aCoordinates[setIndex][0];
                    else if (viewportIndex == 1 && 0 < series.m_aCoordinatesSecondIndex.Count) coordinates = series.m_aCoordinatesSecondIndex[0];
                    // If this viewport has no coordinates, no bodies are drawn and the method
                    // returns.
                    if (coordinates == null) return;
                    for (int count = coordinates.Length, index = 0; index < count; index++) {
                        ElvaRo.RenderingDefinitions.StockSeriesPointCoordinates point = coordinates[index];
                        ElvaRo.RenderingDefinitions.PointFloat origin = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
                        Fill fill = point.CloseAboveOpen ? series.m_fillUp : series.m_fillDown;
                        ElvaRo.RenderingDefinitions.ColorRD oldColor = fill.m_color;
                        ElvaRo.RenderingDefinitions.ColorRD oldGradientColor = fill.m_colorGradient;
                        fill.m_color = point.CloseAboveOpen ? series.m_colorBodyUp : series.m_colorBodyDown;
                        fill.m_colorGradient = point.CloseAboveOpen ? series.m_colorBodyUpGradient : series.m_colorBodyDownGradient;
                        FillShape(point.Range, origin.ToChartType(), fill, true, graphArea, 0, series.m_border.Style, (float)series.m_border.m_dWidth, series.m_border.m_color1, series.m_border.m_color2, series.m_aClipAreas != null);
                        fill.m_color = oldColor;
                        fill.m_colorGradient = oldGradientColor;
                    }
                    return;
                } else if (series.m_style == StockStyle.OptimizedCandleStick) {
                    if (viewportIndex == 0) {
                        if (0 < series.m_aBodyGeometries.Count && 0 < series.m_aBodyGeometries[setIndex].ListDrawData.Count) m_rd.DrawWithDrawData(series.m_aBodyGeometries[setIndex].ListDrawData[0]);
                    } else if (0 < series.m_aBodyGeometriesSecondIndex.Count) m_rd.DrawWithDrawData(series.m_aBodyGeometriesSecondIndex[0]);
                    return;
                }
            } else {
                // When DrawsBodies is false, each point is still filled, but with a per-point
                // width from m_afItemWidths and per-point colors from the m_aiColorBody arrays.
                // These arrays are indexed by point position, so each needs at least as many
                // entries as there are coordinates.
                ElvaRo.RenderingDefinitions.StockSeriesPointCoordinates[] coordinates = null;
                if (viewportIndex == 0 && 0 < series.m_aCoordinates.Count && 0 < series.m_aCoordinates[setIndex].Count) coordinates = series.m_aCoordinates[setIndex][0];
                else if (viewportIndex == 1 && 0 < series.m_aCoordinatesSecondIndex.Count) coordinates = series.m_aCoordinatesSecondIndex[0];
                if (coordinates == null) return;
                for (int count = coordinates.Length, index = 0; index < count; index++) {
                    ElvaRo.RenderingDefinitions.StockSeriesPointCoordinates point = coordinates[index];
                    ElvaRo.RenderingDefinitions.PointFloat origin = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
                    Fill fill = point.CloseAboveOpen ? series.m_fillUp : series.m_fillDown;
                    ElvaRo.RenderingDefinitions.ColorRD oldColor = fill.m_color;
                    ElvaRo.RenderingDefinitions.ColorRD oldGradientColor = fill.m_colorGradient;
                    ElvaRo.RenderingDefinitions.RectangleRD bodyRect = coordinates[index].Range;
                    // The body keeps the center of Range but takes the item width. For example, X
                    // 100, width 10 and item width 4 give X = 100 + 5 - 2 = 103 and width 4, still
                    // centered on 105.
                    bodyRect.X += bodyRect.Width / 2.0f - series.m_afItemWidths[index] / 2.0f;
                    bodyRect.Width = series.m_afItemWidths[index];
                    if (point.CloseAboveOpen) {
                        fill.m_color = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(series.m_aiColorBodyUp[index]);
                        fill.m_colorGradient = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(series.m_aiColorBodyUpGradient[index]);
                    } else {
                        fill.m_color = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(series.m_aiColorBodyDown[index]);
                        fill.m_colorGradient = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(series.m_aiColorBodyDownGradient[index]);
                    }
                    // A highlighted series blends both colors 50 toward one of two colors. Blink
                    // uses rbiwi and increments rbixa; other modes use the default highlight
                    // color. m_bIsDrawnHighlighted is written on every point.
                    if (series.IsHighlighted()) {
                        if (series.m_mouseHighlight == Highlight.Blink) {
                            series.m_bIsDrawnHighlighted = true;
                            rbixa++;
                            fill.m_color = fill.m_color.CalculateGradient(rbiwi, 50);
                            fill.m_colorGradient = fill.m_colorGradient.CalculateGradient(rbiwi, 50);
                        } else {
                            series.m_bIsDrawnHighlighted = true;
                            fill.m_color = fill.m_color.CalculateGradient(DefaultColors.SimpleHighlightGradient.ToColorRD(), 50);
                            fill.m_colorGradient = fill.m_colorGradient.CalculateGradient(DefaultColors.SimpleHighlightGradient.ToColorRD(), 50);
                        }
                    } else series.m_bIsDrawnHighlighted = false;
                    FillShape(bodyRect, origin.ToChartType(), fill, true, graphArea, 0, series.m_border.Style, (float)series.m_border.m_dWidth, series.m_border.m_color1, series.m_border.m_color2, series.m_aClipAreas != null);
                    // Restoring after each fill keeps per-point and highlight colors from leaking
                    // into the shared up or down Fill.
                    fill.m_color = oldColor;
                    fill.m_colorGradient = oldGradientColor;
                }
            }
        }
        /**
         * 	<summary>
         * 		Draws constant lines assigned to the specified X axis.
         * 	</summary>
         * 	<param name="xAxis">
         * 		X axis to be used for drawing.
         * 	</param>
         * 	<param name="layer">
         * 		Behind or in front of series.
         * 	</param>
         * 	<param name="viewportIndex">
         * 		Viewport index.
         * 	</param>
         * 	<param name="graphArea">
         * 		Graph area rectangle.
         * 	</param>
        */
        private void DrawConstantLines(ElvaRo.WPF.Charting.Axes.AxisX xAxis, global::ElvaRo.Common.InternalEnums.SeriesDrawingOrderFilter layer, int viewportIndex, ElvaRo.RenderingDefinitions.RectangleRD graphArea) {
            // With no constant lines, the method returns before touching the antialiasing state.
            if (m_viewXY.m_listConstantLineSeries == null || m_viewXY.m_listConstantLineSeries.Count < 1) return;
            // Each line switches antialiasing to its own style, so the state on entry is saved
            // here and put back after the loop.
            bool previousAntialiasing = m_rd.AntiAliasActive();
            float segmentTop = 0;
            float segmentHeight = 0;
            float y;
            bool skip = false;
            YAxesLayout layout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null) layout = m_viewXY.m_axisLayout.m_YAxesLayout;
            // With m_bApplyZIndex set, lines are drawn from a copy sorted by ascending Z-index.
            // OrderBy keeps list order among equal Z-indexes.
            foreach (ElvaRo.WPF.Charting.SeriesXY.ConstantLine line in (m_viewXY.m_bApplyZIndex ? m_viewXY.m_listConstantLineSeries.OrderBy(item => item.m_iZIndex).ToList() : m_viewXY.m_listConstantLineSeries)) {
                // Hidden lines and lines with a negative axis index are skipped silently. An index
                // that cannot be assigned throws instead.
                if (line.m_iAssignXAxisIndex >= 0 && line.m_iAssignYAxisIndex >= 0 && line.m_bVisible) {
                    if (!line.CanHighlight(m_viewXY)) line.SetNewParent(m_viewXY);
                    if (!m_viewXY.AssignSeriesXAxis(line)) throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, ElvaRo.Res.AtLeastOneAssignedAxisIndexOfConstantLineIsInvalid, false);
                    // Only lines on the given X axis and the requested layer are drawn, so drawing
                    // every line takes one call per X axis and layer.
                    if (object.ReferenceEquals(line.m_axisX, xAxis)) {
                        if (!m_viewXY.AssignSeriesYAxis(line)) throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, ElvaRo.Res.ConstantLineIndicesAreInvalid, false);
                        if ((line.m_bIsBehind && layer == global::ElvaRo.Common.InternalEnums.SeriesDrawingOrderFilter.Behind) || (!line.m_bIsBehind && layer == global::ElvaRo.Common.InternalEnums.SeriesDrawingOrderFilter.OnFront)) {
                            ElvaRo.WPF.Charting.Axes.AxisY yAxis = line.m_axisY;
                            yAxis.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                            // Handlers of the before-rendering event can set skip to leave this
                            // line undrawn.
                            line.RaiseBeforeSeriesRenderingEvent(ref skip);
                            if (!skip) {
                                // The cached geometry rbnfn is discarded, and so rebuilt below, in
                                // three cases: the line is mid-interaction with highlighting
                                // enabled, its interaction state differs from m_enumPrevState, or
                                // it is highlighted.
                                if (line.m_interactionState != UserInteractiveObject.InteractionState.Idle && line.m_mouseHighlight != Highlight.None || line.m_interactionState != line.m_enumPrevState || line.IsHighlighted()) global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref line.rbnfn);
                                m_rd.EnableAntiAlias(line.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);
                                float gap = -1;
                                bool reversed = xAxis.m_bReversed;
                                // A negative ScaleBreakIndex means there is no active scale break,
                                // and the gap stays -1.
                                if (0 <= xAxis.m_activeAxisRange.ScaleBreakIndex) gap = (float)xAxis.m_listScaleBreaks[xAxis.m_activeAxisRange.ScaleBreakIndex].m_dGap;
                                // The horizontal clip bounds start from the primary or the
                                // secondary range rectangle of the line's X axis, depending on the
                                // viewport.
                                float left = viewportIndex == 0 ? line.m_axisX.m_rectPrimaryRange.Left : line.m_axisX.m_rectSecondaryRange.Left;
                                float right = viewportIndex == 0 ? line.m_axisX.m_rectPrimaryRange.Right : line.m_axisX.m_rectSecondaryRange.Right;
                                bool scrolling = xAxis.HasScaleBreaksInRange(viewportIndex);
                                ElvaRo.RenderingDefinitions.RectangleRD clipRect;
                                // The geometry is rebuilt when none is cached or when scale breaks
                                // lie in range. The non-short-circuit | evaluates both operands,
                                // which has no side effect here.
                                if (line.rbnfn == null | scrolling) {
                                    if (line.rbnfn != null) global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref line.rbnfn);
                                    y = (float)MathRoutines.rblfn(yAxis.ValueToCoord(line.m_dValue, segmentTop, segmentHeight));
                                    if (xAxis.m_activeAxisRange != null) {
                                        // With scale breaks, the clip edge extends past the active
                                        // range's draw rectangle by the gap, and that edge is
                                        // stored in rbnbt. Unless rbnbs is set, the opposite edge
                                        // comes from the stored rbnbt. A reversed axis mirrors
                                        // left and right.
                                        if (scrolling) {
                                            if (reversed) {
                                                if (!line.rbnbs) right = line.rbnbt;
                                                left = (int)(xAxis.m_activeAxisRange.DrawRectangle.Left - gap);
                                                line.rbnbt = left;
                                            } else {
                                                if (!line.rbnbs) left = line.rbnbt;
                                                right = xAxis.m_activeAxisRange.DrawRectangle.Right + gap;
                                                line.rbnbt = (int)right;
                                            }
                                        }
                                    }
                                    // m_rect is a strip as tall as the line width, centered on y.
                                    // For example, y 200 and width 3 give top (int)(200 - 1.5) =
                                    // 198 and height 3.
                                    if (viewportIndex == 0) line.m_rect = new RectangleRD(rbixo, (int)(y - line.m_lineStyle.m_dWidth / 2), rbixd - rbixo - rbixp, (int)line.m_lineStyle.m_dWidth);
                                    else line.m_rect = new RectangleRD(rbixo, (int)(y - line.m_lineStyle.m_dWidth / 2), rbixd - rbixo - rbixp, (int)line.m_lineStyle.m_dWidth);
                                    // A highlighted line is drawn 2 pixels wider, with its color
                                    // blended 50 toward a highlight color. Blink uses rbiwi and
                                    // increments rbixa; other modes use the default highlight
                                    // color.
                                    if (line.IsHighlighted()) {
                                        ElvaRo.RenderingDefinitions.ColorRD highlightColor = DefaultColors.SimpleHighlightGradient.ToColorRD();
                                        float extraWidth = 0;
                                        if (line.m_mouseHighlight == Highlight.Blink) {
                                            line.m_bIsDrawnHighlighted = true;
                                            highlightColor = rbiwi;
                                            rbixa++;
                                            extraWidth = 2;
                                        } else {
                                            line.m_bIsDrawnHighlighted = true;
                                            highlightColor = DefaultColors.SimpleHighlightGradient.ToColorRD();
                                            extraWidth = 2;
                                        }
                                        // The line runs horizontally at y from rbjex to rbixd -
                                        // rbjez, and the clip rectangle set below trims it to the
                                        // axis range.
                                        line.rbnfn = m_rd.MakeLineDrawData((new PointFloat[] {
                                            new PointFloat(rbjex, y),
                                            new PointFloat(rbixd - rbjez, y)
                                        }).ToRenderingType(), false, (float)(line.m_lineStyle.m_dWidth + extraWidth), global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(line.m_lineStyle.m_enumPattern), line.m_lineStyle.m_iPatternScale, (global::ElvaRo.RenderingDefinitions.LineAntialias)line.m_lineStyle.m_enumAntiAliasing, line.m_lineStyle.m_color.CalculateGradient(highlightColor, 50).ToArgb(), line.m_lineStyle.m_dashStyle, true, false);
                                    } else {
                                        line.m_bIsDrawnHighlighted = false;
                                        line.rbnfn = m_rd.MakeLineDrawData((new PointFloat[] {
                                            new PointFloat(rbjex, y),
                                            new PointFloat(rbixd - rbjez, y)
                                        }).ToRenderingType(), false, (float)line.m_lineStyle.m_dWidth, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(line.m_lineStyle.m_enumPattern), line.m_lineStyle.m_iPatternScale, (global::ElvaRo.RenderingDefinitions.LineAntialias)line.m_lineStyle.m_enumAntiAliasing, line.m_lineStyle.m_color.ToArgb(), line.m_lineStyle.m_dashStyle, true, false);
                                    }
                                }
                                // The clip rectangle keeps graphArea's vertical extent but takes
                                // the left and right bounds computed above.
                                clipRect = graphArea;
                                clipRect.X = left;
                                clipRect.Width = right - left;
                                // rbnbs is cleared after each drawn line, so later scale-break
                                // passes take their opposite edge from rbnbt.
                                line.rbnbs = false;
                                // A segment-limited line in a Stacked or Segmented layout clips to
                                // its Y segment, using the computed horizontal bounds intersected
                                // with the graph area.
                                if (line.m_bLimitYToStackSegment) {
                                    if (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented) {
                                        ElvaRo.RenderingDefinitions.RectangleRD segmentRect = new ElvaRo.RenderingDefinitions.RectangleRD(clipRect.Left, segmentTop, clipRect.Width, segmentHeight);
                                        segmentRect.Intersect(graphArea);
                                        m_rd.SetClipRect(segmentRect);
                                    } else m_rd.SetClipRect(clipRect);
                                } else m_rd.SetClipRect(clipRect);
                                // With clip areas, the stencil is cleared and filled from rbjem,
                                // and then the clip-area geometry is removed from it before
                                // drawing. The temporary geometry is disposed, and the stencil is
                                // disabled again after drawing.
                                if (line.m_aClipAreas != null) {
                                    m_rd.ClearStencil(rbjad, 0);
                                    m_rd.DrawDataAsStencil(rbjem);
                                    global::ElvaRo.RenderingEngine.DrawData clipGeometry = CreateClipAreaData(line, xAxis.m_dMinimum, xAxis.m_dMaximum, segmentTop, segmentHeight);
                                    m_rd.ClearDataFromStencil(clipGeometry);
                                    global::ElvaRo.RenderingEngine.DrawData.Dispose(clipGeometry);
                                } else line.m_aClipAreasInternal = null;
                                m_rd.DrawWithDrawData(line.rbnfn);
                                if (line.m_aClipAreas != null) m_rd.DisableStencil();
                                // Scale-break geometry depends on the edges of the current pass,
                                // so it is disposed after drawing and rebuilt on the next call.
                                if (scrolling) global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref line.rbnfn);
                            }
                        }
                    }
                }
            }
            m_rd.EnableAntiAlias(previousAntialiasing);
        }
        /**
         * 	<summary>
         * 		Draw X axis Bands for specified Axis.
         * 	</summary>
         * 	<param name="clipBands">
         * 		ClipBands or not.
         * 	</param>
         * 	<param name="xAxis">
         * 		X Axis referenced to draw.
         * 	</param>
         * 	<param name="layer">
         * 		Behind or infront of series.
         * 	</param>
         * 	<param name="minimum">
         * 		Minimum of the visible X range.
         * 	</param>
         * 	<param name="maximum">
         * 		Maximum of the visible X range.
         * 	</param>
         * 	<param name="viewportIndex">
         * 		Index of Viewport.
         * 	</param>
         * 	<param name="clipArea">
         * 		Rectangle for ClipArea drawing.
         * 	</param>
         * 	<param name="scaleIndex">
         * 		Index of X axis scale where axis is drawn
         * 	</param>
        */
        private void DrawBands(bool clipBands, ElvaRo.WPF.Charting.Axes.AxisX xAxis, global::ElvaRo.Common.InternalEnums.SeriesDrawingOrderFilter layer, double minimum, double maximum, int viewportIndex, ElvaRo.RenderingDefinitions.RectangleRD clipArea, int scaleIndex = -1) {
            // rbixd, rbjex and rbjez are saved on entry. They are written back, along with the
            // view margins, at the end and before each axis-index exception, whatever the band
            // drawers did to them.
            bool skip = false;
            int savedWidth = rbixd;
            int savedMarginLeft = rbjex;
            int savedMarginRight = rbjez;
            AxisRange scale = null;
            // A non-negative scaleIndex picks the visible range segment from this viewport's page.
            // The default -1 leaves scale null for the band drawers.
            if (0 <= scaleIndex) {
                if (viewportIndex == 0) scale = xAxis.m_segments.ListVisibleRangePage0[scaleIndex];
                else scale = xAxis.m_segments.ListVisibleRangePage1[scaleIndex];
            }
            YAxesLayout layout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null) layout = m_viewXY.m_axisLayout.m_YAxesLayout;
            // The clip target is used only when bands are not clipped, rbjfw exists, and its
            // destination is not an SVG file.
            bool useClipTarget = !clipBands && null != rbjfw && !(rbjfw.m_destination == global::ElvaRo.Common.InternalEnums.Destination.FileSVG);
            if (m_viewXY.m_listBands != null) {
                foreach (ElvaRo.WPF.Charting.SeriesXY.Band band in (m_viewXY.m_bApplyZIndex ? m_viewXY.m_listBands.OrderBy(item => item.m_iZIndex).ToList() : m_viewXY.m_listBands)) {
                    if (band.m_bVisible) {
                        // Behind bands are drawn only on the Behind pass, and the other bands only
                        // on the OnFront pass.
                        if (band.m_bIsBehind && layer == global::ElvaRo.Common.InternalEnums.SeriesDrawingOrderFilter.OnFront) continue;
                        else if (!band.m_bIsBehind && layer == global::ElvaRo.Common.InternalEnums.SeriesDrawingOrderFilter.Behind) continue;
                        // A band that lacks the axis its binding needs is re-parented to the view
                        // first.
                        if ((band.m_axisX == null && band.m_enumBinding == AxisBinding.XAxis) || (band.m_axisY == null && band.m_enumBinding == AxisBinding.YAxis)) band.SetNewParent(m_viewXY);
                        if (object.ReferenceEquals(band.m_axisX, xAxis)) {
                            if (band.m_enumBinding == AxisBinding.XAxis && !m_viewXY.AssignSeriesXAxis(band)) {
                                rbixd = savedWidth;
                                rbjex = savedMarginLeft;
                                rbjez = savedMarginRight;
                                m_viewXY.m_iMarginLeft = rbjex;
                                m_viewXY.m_iMarginRight = rbjez;
                                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, ElvaRo.Res.AtLeastOneAxisIndexOfXAxisBandIsInvalid, false);
                            }
                            // Reversed bounds are swapped, so begin 10 and end 4 become begin 4
                            // and end 10.
                            double begin = band.m_dValueBegin;
                            double end = band.m_dValueEnd;
                            if (band.m_dValueEnd < band.m_dValueBegin) {
                                begin = band.m_dValueEnd;
                                end = band.m_dValueBegin;
                            }
                            // X-bound bands pass only when they overlap the visible range. With
                            // range 0..5, band 4..10 passes, while band 6..10 fails because 5 < 6.
                            // Y-bound bands always pass this test.
                            if (band.m_enumBinding != AxisBinding.XAxis || (object.ReferenceEquals(band.m_axisX, xAxis) && !(maximum < begin) && !(end < minimum))) {
                                if (!m_viewXY.AssignSeriesXAxis(band)) throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, ElvaRo.Res.AtLeastOneAxisIndexOfXAxisBandIsInvalid, false);
                                if (!m_viewXY.AssignSeriesYAxis(band)) throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, ElvaRo.Res.BandIndicesAreInvalid, false);
                                if (band.m_enumBinding == AxisBinding.YAxis) {
                                    if (!m_viewXY.AssignSeriesYAxis(band)) {
                                        rbixd = savedWidth;
                                        rbjex = savedMarginLeft;
                                        rbjez = savedMarginRight;
                                        m_viewXY.m_iMarginLeft = rbjex;
                                        m_viewXY.m_iMarginRight = rbjez;
                                        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, ElvaRo.Res.AtLeastOneAxisIndexOfYAxisBandIsInvalid, false);
                                    }
                                }
                                ElvaRo.WPF.Charting.Axes.AxisY yAxis = band.m_axisY;
                                band.RaiseBeforeSeriesRenderingEvent(ref skip);
                                if (!skip) {
                                    ElvaRo.RenderingDefinitions.RectangleRD area;
                                    // X-bound bands use the passed clip area, and Y-bound bands
                                    // use the view's rblup rectangle.
                                    if (band.m_enumBinding == AxisBinding.XAxis) area = clipArea;
                                    else area = m_viewXY.rblup;
                                    ElvaRo.RenderingDefinitions.RectangleRD clipRect;
                                    // A segment-limited band in a Stacked or Segmented layout
                                    // clips to its Y segment intersected with that area.
                                    if (yAxis != null && band.m_bLimitYToStackSegment) {
                                        float segmentTop = 0;
                                        float segmentHeight = 0;
                                        yAxis.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                                        if (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented) {
                                            ElvaRo.RenderingDefinitions.RectangleRD segmentRect = new ElvaRo.RenderingDefinitions.RectangleRD(m_viewXY.rblup.Left, segmentTop, m_viewXY.rblup.Width, segmentHeight);
                                            segmentRect.Intersect(area);
                                            clipRect = segmentRect;
                                        } else clipRect = area;
                                    } else clipRect = area;
                                    // Fill color, gradient and bitmap tint are saved before
                                    // highlighting blends them 40 toward a highlight color. Blink
                                    // uses rbiwi and increments rbixa; other modes use the default
                                    // highlight color.
                                    ElvaRo.RenderingDefinitions.ColorRD oldColor = band.m_fill.m_color;
                                    ElvaRo.RenderingDefinitions.ColorRD oldGradientColor = band.m_fill.m_colorGradient;
                                    ElvaRo.RenderingDefinitions.ColorRD oldBitmapTint = band.m_fill.m_bitmapFill.m_imageTintColor;
                                    if (band.IsHighlighted()) {
                                        band.m_bIsDrawnHighlighted = true;
                                        if (band.m_mouseHighlight == Highlight.Blink) {
                                            band.m_fill.m_color = band.m_fill.m_color.CalculateGradient(rbiwi, 40);
                                            band.m_fill.m_colorGradient = band.m_fill.m_colorGradient.CalculateGradient(rbiwi, 40);
                                            band.m_fill.m_bitmapFill.m_imageTintColor = band.m_fill.m_bitmapFill.m_imageTintColor.CalculateGradient(rbiwi, 40);
                                            rbixa++;
                                        } else {
                                            band.m_fill.m_color = band.m_fill.m_color.CalculateGradient(DefaultColors.SimpleHighlightGradient.ToColorRD(), 40);
                                            band.m_fill.m_colorGradient = band.m_fill.m_colorGradient.CalculateGradient(DefaultColors.SimpleHighlightGradient.ToColorRD(), 40);
                                            band.m_fill.m_bitmapFill.m_imageTintColor = band.m_fill.m_bitmapFill.m_imageTintColor.CalculateGradient(DefaultColors.SimpleHighlightGradient.ToColorRD(), 40);
                                        }
                                    } else band.m_bIsDrawnHighlighted = false;
                                    // When bands are not clipped, the GDI renderer's clip
                                    // rectangle is set to an empty rectangle before the band is
                                    // drawn.
                                    if (!clipBands) m_rdGDI.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
                                    if (band.m_enumBinding == AxisBinding.YAxis) DrawYAxisBand(band, clipBands, xAxis, layer, minimum, maximum, viewportIndex, clipArea, scale, useClipTarget, yAxis, clipRect);
                                    else DrawXAxisBand(band, clipBands, xAxis, layer, minimum, maximum, viewportIndex, clipArea, scale, useClipTarget, clipRect);
                                    // Colors are restored only when m_bIsDrawnHighlighted is set,
                                    // which matches the branch that changed them above.
                                    if (band.m_bIsDrawnHighlighted) {
                                        band.m_fill.m_color = oldColor;
                                        band.m_fill.m_colorGradient = oldGradientColor;
                                        band.m_fill.m_bitmapFill.m_imageTintColor = oldBitmapTint;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Writing the saved values back leaves the widths and view margins as they were on
            // entry once all bands are drawn.
            rbixd = savedWidth;
            rbjex = savedMarginLeft;
            rbjez = savedMarginRight;
            m_viewXY.m_iMarginLeft = rbjex;
            m_viewXY.m_iMarginRight = rbjez;
        }
    }
}

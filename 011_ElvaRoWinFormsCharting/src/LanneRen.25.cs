/*
 * Builds the cached graphics for one data set of a high-low series, and prepares the render-target
 * texture of persistent series layers before anything is drawn into them. Update_DrawData first
 * checks the series axes. It then sets flags from point changes and scroll movement and fetches
 * point runs from the series. Through m_rd it turns those runs into fill, line and point-marker
 * graphics. For data set 0 it replaces the graphics in caches indexed by the series rendering
 * index; for any other data set it appends to the DataSet2 lists. It finally stores the visible X
 * minimum and the horizontal pixel shift on the series, and the next call measures its offset from
 * them. m_renderingLayer_PrepareRenderingTarget saves and empties the target rect, then dispatches
 * by layer type. Pending-work flags on each layer are reset once handled, so each pending step
 * runs a single time.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

// Use standard naming convention
#pragma warning disable IDE1006

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LanneRen
    {
        /// <summary>
        /// Data set 0 replaces graphics in the per-rendering-index caches; every other data set is
        /// only ever appended to the DataSet2 lists here and never cleared by this method. The
        /// method returns without touching m_stat or the scroll fields when the Y axis is missing
        /// from the list outside layered layout, when either actual axis cannot be resolved, or
        /// when the series is hidden. An axis index that fails validation throws instead.
        /// </summary>
        private void Update_DrawData(ElvaRo.WinForms.Charting.SeriesXY.HighLowSeriesBase i_series, int i_iDataSet, double i_dVisibleXMin, double i_dVisibleYMin, double i_dVisibleYMax, int i_iXShiftPixels)
        {
            // Rendering parameters are filled in lazily, once per view, before the axis checks
            // below read actualXAxis and actualYAxis.
            if (!i_series.AreActualRenderingParametersInitialized(m_viewXY))
            {
                i_series.UpdateActualRenderingParameters(m_viewXY);
            }
            // An invalid axis index is a hard ChartException, while a null axis object further
            // down only makes the method return quietly.
            if (!m_viewXY.IsSeriesXAxisIndexValid(i_series))
            {
                throw (new ChartException(this, MessageType.InvalidAxisIndexForSeries, "X Axis", false));
            }
            if (!m_viewXY.IsSeriesYAxisIndexValid(i_series))
            {
                throw (new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Y Axis", false));
            }

            // Gives -1 both when the view has no Y axis list and when the series' Y axis is not in
            // it.
            int yAxisIndex = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.IndexOf(i_series.actualYAxis) : -1;
            YAxesLayout layout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
                layout = m_viewXY.m_axisLayout.m_YAxesLayout;

            // In layered layout the lookup result is discarded and forced to 0, so only the other
            // layouts can leave early on -1 below.
            if (layout == YAxesLayout.Layered)
                yAxisIndex = 0;

            if (yAxisIndex < 0)
                return;

            // When actualXAxis is unset, the axis at m_iAssignXAxisIndex is cached on the series.
            // This happens only if that index is below the list count, which counts as 0 when the
            // list is null.
            ElvaRo.WinForms.Charting.Axes.AxisX xAxis = i_series.actualXAxis;
            if (xAxis == null)
            {
                if (i_series.m_iAssignXAxisIndex < (m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0))
                {
                    xAxis = i_series.actualXAxis = m_viewXY.m_listXAxes[i_series.m_iAssignXAxisIndex];
                }
            }
            if (xAxis == null || i_series.actualYAxis == null)
                return;
            // The flag is reset first because it is passed by ref, so a true left from the
            // previous pass cannot survive if IsActuallyHidden leaves it unchanged.
            i_series.m_bActuallyHidden = false;
            i_series.IsActuallyHidden(ref i_series.m_bActuallyHidden);
            if (i_series.m_bActuallyHidden)
                return;

            // merged means rebuild everything, highDetail means append for a non-zero data set,
            // and scrolling marks a rebuild caused by scroll movement. bScreenSound carries the
            // axis reversed flag into the fill conversion.
            bool dataXYMerged = false;
            bool dataXYAddedWithHighDetail = false;
            bool dataXYAddedWithScrolling = false;
            bool bScreenSound = xAxis.m_bReversed;

            // When data collection is prevented for data set 0 while temp data sets exist and a
            // valid temp index is set, the change flag is forced. Data set 0 is then rebuilt even
            // if no points changed.
            if (xAxis.IsDataCollectingPreventedForThisDataSet(i_iDataSet)
                && xAxis.m_UnitTempDataSets != null
                && (0 < xAxis.m_UnitTempDataSets.Count)
                && (i_iDataSet == 0)
                && (0 <= xAxis.m_UnitTempDataSetIndex))
            {
                i_series.m_aHasPointsChangedSinceLastDrawdataUpdate[i_iDataSet] = true;
            }

            // Changed points trigger a full redraw for data set 0, but only an append for any
            // other data set.
            if (i_series.m_aHasPointsChangedSinceLastDrawdataUpdate[i_iDataSet])
            {
                if (i_iDataSet == 0)
                {
                    dataXYMerged = true; //redraw all
                }
                else
                {
                    dataXYAddedWithHighDetail = true; //append only
                }
            }

            // In scroll mode, a last shown index below the final point index forces a full
            // scrolling redraw. For example, with m_iDataCount 500 and lastShownVisibleXMinIndex
            // 480, 480 < 499 holds, so everything is rebuilt.
            if ((i_series.lastShownVisibleXMinIndex < i_series.m_iDataCount - 1)
                && xAxis.m_bScrollModeActive)
            {
                dataXYMerged = true; //if previous last point was not visible redraw all
                dataXYAddedWithScrolling = true;
            }

            // In scroll mode, a visible minimum that differs from m_dXMinBeforeScale also forces a
            // full scrolling redraw.
            if ((i_series.m_dXMinBeforeScale != i_dVisibleXMin) &&
                xAxis.m_bScrollModeActive)
            {
                dataXYMerged = true; //full redraw		
                dataXYAddedWithScrolling = true;
            }

            // lOffestX is the horizontal pixel shift that ends up in m_dRecoverX and m_dRecoverY;
            // it stays 0 when no scroll branch computes it.
            float lOffestX = 0.0f;
            bool wasNoScrolled = false;
            float yRenderOffset = i_series.yRenderOffset;
            bool offsetCalculated = false;

            // Graphics are built only when a redraw or append flag is set. Otherwise control goes
            // to the scroll-only branch near the end, which merely shifts the stored position.
            if (true == dataXYMerged || true == dataXYAddedWithHighDetail)
            {
                int seriesRenderingIndex = i_series.GetSeriesRenderingIndex();

                // The mode passed to GetPointList becomes 2 only for data set 1 whose DataSet2
                // fill list is still empty; every other case passes 1.
                int actualCalculations = 1;

                if (i_iDataSet == 0 && i_series.m_HLC_end[seriesRenderingIndex].GraphicList.Count == 0 && !i_series.m_bContinuousOverScaleBreak)
                    actualCalculations = 1;
                else if (i_iDataSet == 1 && i_series.m_HLC_end_DataSet2.Count == 0)
                    actualCalculations = 2;

                // These last-shown values are snapshotted before GetPointList, which updates them
                // on the series. The snapshot serves both the change test after the call and the
                // restores further down.
                double lastShownXValue = i_series.lastShownXValue;
                float lastShownVisibleXMinX = i_series.lastShownVisibleXMinX;
                int lastShownVisibleXMinIndex = i_series.lastShownVisibleXMinIndex;

                bool isAddingData = false;

                var list = i_series.GetPointList(i_dVisibleXMin, i_dVisibleYMin, oapci, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, i_iDataSet, i_dVisibleYMax, actualCalculations, yRenderOffset);

                // A moved last-shown index means GetPointList produced points past those drawn
                // last time, so new data is being added.
                isAddingData = lastShownVisibleXMinIndex != i_series.lastShownVisibleXMinIndex;

                //Auto-update drawdata
                bool autoQualityUpdate = i_series.ShouldAutoUpdateDrawData();

                // The scroll shift is the current pixel position of the previously last X value
                // minus the pixel stored when it was drawn. For example, drawn at 400 and now
                // mapped to 380 gives -20. double.MinValue marks that nothing was shown before.
                // offsetCalculated stops the marker block from computing the shift a second time.
                if (xAxis.m_bScrollModeActive && lastShownXValue != double.MinValue)
                {
                    lOffestX = xAxis.MapXAxisFromBaseClass(lastShownXValue, false, null) - lastShownVisibleXMinX;

                    if (i_series.m_bScrollModeShiftPixelRounding)
                        lOffestX = RoundScrollModePixelShift(i_series, lOffestX);

                    offsetCalculated = true;
                }

                if (list != null && list.Count > 0)
                {
                    // Each list entry is a separate run of points. amode is 0 for a run that
                    // starts from the beginning, and 1 for a continuation when something was
                    // already shown and collection is not prevented. It is passed to
                    // PointListToGraphic2.
                    for (int k = 0; k < list.Count; k++)
                    {
                        var ptList = list[k].points;
                        int amode = 0;

                        if (list[k].fromStart)
                            amode = 0;
                        else if (i_series.lastShownVisibleXMinIndex > 0 && !xAxis.IsDataCollectingPreventedForThisDataSet(i_iDataSet))
                            amode = 1;

                        // Graphics are built only when data was added, when scrolling forced a
                        // redraw, or when an auto-quality update is forced. Otherwise, in scroll
                        // mode, the stored X is put back (see the else branch).
                        if (isAddingData || dataXYAddedWithScrolling || (autoQualityUpdate && i_series.m_bForceDrawDataUpdate))
                        {
                            if (ptList != null)
                            {
                                // Produces the fill graphic and its reverse counterpart into the
                                // two series buffers by ref.
                                m_rd.HighLowSeries_PointListToGraphic(ref i_series.m_bufferForHLCData, ptList, i_series.m_hstep, i_series.m_lstep, bScreenSound, i_series.m_bAutoShift || i_series.m_bInteractionActive, i_series.m_fill.m_gradientFill, i_series.m_fillReverse.m_gradientFill, ref i_series.m_bufferForHLCDataReverse);

                                // Data set 0 overwrites the cached slot for this rendering index;
                                // other data sets append only non-null graphics.
                                if (i_iDataSet == 0)
                                {
                                    i_series.m_HLC_end[seriesRenderingIndex].SetGraphic(i_series.m_bufferForHLCData);
                                    i_series.m_HLC_end_Reverse[seriesRenderingIndex].SetGraphic(i_series.m_bufferForHLCDataReverse);
                                }
                                else
                                {
                                    if (i_series.m_bufferForHLCData != null) i_series.m_HLC_end_DataSet2.Add(i_series.m_bufferForHLCData);
                                    if (i_series.m_bufferForHLCDataReverse != null) i_series.m_HLC_end_Reverse_DataSet2.Add(i_series.m_bufferForHLCDataReverse);
                                }
                                // The buffers are nulled once handed to the caches, so the next
                                // conversion starts from null and does not write into a graphic
                                // now held by a cache.
                                i_series.m_bufferForHLCData = null;
                                i_series.m_bufferForHLCDataReverse = null;

                                // Line graphics are built only if the high line or the low line is
                                // visible; otherwise only fill and markers are kept.
                                if ((i_series.m_bLineVisible) || (i_series.m_bLineVisibleLow))
                                {
                                    bool lineVisible = i_series.m_bLineVisible;
                                    bool lineVisibleLow = i_series.m_bLineVisibleLow;
                                    // Highlight uses temporary copies of the series line styles
                                    // with the width raised by 2 and the fill blended 50 percent
                                    // toward a highlight colour. A low copy exists only when the
                                    // series has a low style. Both copies are disposed once
                                    // converted.
                                    if (i_series.IsHighlighted())
                                    {
                                        i_series.m_bActuallyHighlighted = true;

                                        LineStyle lineStyle_highlight = new LineStyle(null);
                                        lineStyle_highlight.m_dWidth = i_series.m_lineStyle.m_dWidth + 2;
                                        lineStyle_highlight.m_enumPattern = i_series.m_lineStyle.m_enumPattern;
                                        lineStyle_highlight.m_iPatternScale = i_series.m_lineStyle.m_iPatternScale;
                                        lineStyle_highlight.m_trailingLines = i_series.m_lineStyle.m_trailingLines;
                                        lineStyle_highlight.m_enumAntiAliasing = i_series.m_lineStyle.m_enumAntiAliasing;

                                        LineStyle lineStyleLow_highlight = null;
                                        if (i_series.m_lineStyleLow != null)
                                        {
                                            lineStyleLow_highlight = new LineStyle(null);
                                            lineStyleLow_highlight.m_dWidth = i_series.m_lineStyleLow.m_dWidth + 2;
                                            lineStyleLow_highlight.m_enumPattern = i_series.m_lineStyleLow.m_enumPattern;
                                            lineStyleLow_highlight.m_iPatternScale = i_series.m_lineStyleLow.m_iPatternScale;
                                            lineStyleLow_highlight.m_trailingLines = i_series.m_lineStyleLow.m_trailingLines;
                                            lineStyleLow_highlight.m_enumAntiAliasing = i_series.m_lineStyleLow.m_enumAntiAliasing;
                                        }
                                        // In Blink mode oapcf is incremented and the fill is
                                        // blended with oapbn; otherwise it is blended with
                                        // DefaultColors.SimpleHighlightGradient.
                                        if (i_series.m_mouseHighlight == Highlight.Blink)
                                        {
                                            oapcf++;
                                            lineStyle_highlight.m_fillStyle = i_series.m_lineStyle.m_fillStyle.BlendWithColor(oapbn, 50);
                                            if (lineStyleLow_highlight != null)
                                                lineStyleLow_highlight.m_fillStyle = i_series.m_lineStyleLow.m_fillStyle.BlendWithColor(oapbn, 50);
                                        }
                                        else
                                        {
                                            lineStyle_highlight.m_fillStyle = i_series.m_lineStyle.m_fillStyle.BlendWithColor(ChartUtils.ToColorRD(DefaultColors.SimpleHighlightGradient), 50);
                                            if (lineStyleLow_highlight != null)
                                                lineStyleLow_highlight.m_fillStyle = i_series.m_lineStyleLow.m_fillStyle.BlendWithColor(ChartUtils.ToColorRD(DefaultColors.SimpleHighlightGradient), 50);
                                        }

                                        // With no low style, the low line is switched off and
                                        // fixed values (width 1, solid, colour 0) fill the low
                                        // parameters. Entry 0 of the returned list goes to the
                                        // glow cache, and entry 1 to the glow reverse cache.
                                        List<IRenderingCompatible> hl_bampRendGrafx = null;
                                        if (lineStyleLow_highlight != null)
                                            hl_bampRendGrafx = m_rd.HighLowSeries_PointListToGraphic2(ptList, lineVisibleLow, lineVisible, autoQualityUpdate, (float)lineStyleLow_highlight.m_dWidth, (PatternStyle)lineStyleLow_highlight.m_enumPattern, lineStyleLow_highlight.m_iPatternScale, (AntiAliasing)lineStyleLow_highlight.m_enumAntiAliasing, lineStyleLow_highlight.m_trailingLines, lineStyleLow_highlight.m_fillStyle.ToArgb(), (float)lineStyle_highlight.m_dWidth, (PatternStyle)lineStyle_highlight.m_enumPattern, lineStyle_highlight.m_iPatternScale, (AntiAliasing)lineStyle_highlight.m_enumAntiAliasing, lineStyle_highlight.m_trailingLines, lineStyle_highlight.m_fillStyle.ToArgb(), amode);
                                        else
                                            hl_bampRendGrafx = m_rd.HighLowSeries_PointListToGraphic2(ptList, false, lineVisible, autoQualityUpdate, 1f, PatternStyle.Solid, 1, AntiAliasing.Enabled, TrailingLines.Enabled, 0, (float)lineStyle_highlight.m_dWidth, (PatternStyle)lineStyle_highlight.m_enumPattern, lineStyle_highlight.m_iPatternScale, (AntiAliasing)lineStyle_highlight.m_enumAntiAliasing, lineStyle_highlight.m_trailingLines, lineStyle_highlight.m_fillStyle.ToArgb(), amode);

                                        // Conversion received only widths, patterns and ARGB
                                        // values, so the temporary styles can be disposed straight
                                        // away.
                                        if (lineStyle_highlight != null)
                                            lineStyle_highlight.Dispose();
                                        if (lineStyleLow_highlight != null)
                                            lineStyleLow_highlight.Dispose();

                                        // Same slot rule as the fill: replace for data set 0,
                                        // append otherwise, skipping null entries.
                                        if (i_iDataSet == 0)
                                        {
                                            //Highlight
                                            if (hl_bampRendGrafx[0] != null)
                                                i_series.m_HLC_end_Glow[seriesRenderingIndex].SetGraphic(hl_bampRendGrafx[0]);
                                            if (hl_bampRendGrafx[1] != null)
                                                i_series.m_HLC_end_Glow_Reverse[seriesRenderingIndex].SetGraphic(hl_bampRendGrafx[1]);
                                        }
                                        else
                                        {
                                            //Highlight
                                            if (hl_bampRendGrafx[0] != null)
                                                i_series.m_HLC_end_Glow_DataSet2.Add(hl_bampRendGrafx[0]);
                                            if (hl_bampRendGrafx[1] != null)
                                                i_series.m_HLC_end_Glow_Reverse_DataSet2.Add(hl_bampRendGrafx[1]);
                                        }
                                    }
                                    else
                                    {
                                        // The non-highlighted path passes the series styles
                                        // directly and fills the same glow slots as the
                                        // highlighted one.
                                        i_series.m_bActuallyHighlighted = false;

                                        List<IRenderingCompatible> rendGrafx = null;
                                        if (i_series.m_lineStyleLow != null)
                                            rendGrafx = m_rd.HighLowSeries_PointListToGraphic2(ptList, lineVisibleLow, lineVisible, autoQualityUpdate, (float)i_series.m_lineStyleLow.m_dWidth, (PatternStyle)i_series.m_lineStyleLow.m_enumPattern, i_series.m_lineStyleLow.m_iPatternScale, (AntiAliasing)i_series.m_lineStyleLow.m_enumAntiAliasing, i_series.m_lineStyleLow.m_trailingLines, i_series.m_lineStyleLow.m_fillStyle.ToArgb(), (float)i_series.m_lineStyle.m_dWidth, (PatternStyle)i_series.m_lineStyle.m_enumPattern, i_series.m_lineStyle.m_iPatternScale, (AntiAliasing)i_series.m_lineStyle.m_enumAntiAliasing, i_series.m_lineStyle.m_trailingLines, i_series.m_lineStyle.m_fillStyle.ToArgb(), amode);
                                        else
                                            rendGrafx = m_rd.HighLowSeries_PointListToGraphic2(ptList, false, lineVisible, autoQualityUpdate, 1f, PatternStyle.Solid, 1, AntiAliasing.Enabled, TrailingLines.Enabled, 0, (float)i_series.m_lineStyle.m_dWidth, (PatternStyle)i_series.m_lineStyle.m_enumPattern, i_series.m_lineStyle.m_iPatternScale, (AntiAliasing)i_series.m_lineStyle.m_enumAntiAliasing, i_series.m_lineStyle.m_trailingLines, i_series.m_lineStyle.m_fillStyle.ToArgb(), amode);

                                        if (i_iDataSet == 0)
                                        {
                                            //Normal
                                            if (rendGrafx[0] != null)
                                                i_series.m_HLC_end_Glow[seriesRenderingIndex].SetGraphic(rendGrafx[0]);
                                            if (rendGrafx[1] != null)
                                                i_series.m_HLC_end_Glow_Reverse[seriesRenderingIndex].SetGraphic(rendGrafx[1]);
                                        }
                                        else
                                        {
                                            //Normal
                                            if (rendGrafx[0] != null)
                                                i_series.m_HLC_end_Glow_DataSet2.Add(rendGrafx[0]);
                                            if (rendGrafx[1] != null)
                                                i_series.m_HLC_end_Glow_Reverse_DataSet2.Add(rendGrafx[1]);
                                        }
                                    }
                                }
                            }

                        }
                        else if (xAxis.m_bScrollModeActive)
                        {
                            // Nothing was rebuilt for this run, so lastShownVisibleXMinX is put
                            // back to the snapshot taken before GetPointList changed it.
                            i_series.lastShownVisibleXMinX = lastShownVisibleXMinX;
                        }
                    }

                    // Point markers are handled once, after all line runs, and only when one side
                    // is visible and at least one marker style exists.
                    if ((i_series.m_bPointsVisibleHigh || i_series.m_bPointsVisibleLow)
                        && (i_series.m_pointStyleHigh != null || i_series.m_pointStyleLow != null))
                    {
                        double lastShownPointsXValue = i_series.lastShownPointsXValue;
                        float lastShownPointsVisibleXMinX = i_series.lastShownPointsVisibleXMinX;
                        int lastShownPointsVisibleXMinIndex = i_series.lastShownPointsVisibleXMinIndex;

                        // pointsCalculationMode becomes 1 only for a non-zero data set whose
                        // marker cache is still empty; every other case keeps 0.
                        int pointsCalculationMode = 0;
                        if (i_iDataSet == 0)
                        {
                            if (0 < i_series.m_pointsCache.Count && i_series.m_pointsCache[seriesRenderingIndex].GraphicList.Count == 0)
                                pointsCalculationMode = 0;
                        }
                        else if (i_series.m_pointsCache_DataSet2.Count == 0)
                        {
                            pointsCalculationMode = 1;
                        }

                        PointFloat[] lowPoints = null;
                        int[] pointColors;
                        // Returns the high marker positions; the low positions and per-point
                        // colours come back through the out parameters.
                        PointFloat[] highPoints = i_series.GetPointsPointList(i_dVisibleXMin, i_dVisibleYMin, oapci, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, i_iDataSet, i_dVisibleYMax, pointsCalculationMode, out lowPoints, yRenderOffset, out pointColors);

                        // As with the lines, a moved last-shown marker index means new markers
                        // exist since the previous draw.
                        bool isAddingPoints = lastShownPointsVisibleXMinIndex != i_series.lastShownPointsVisibleXMinIndex;

                        if (isAddingPoints || i_series.m_bForceDrawDataUpdate)
                        {
                            // The marker snapshot gives the shift only when the line block did not
                            // compute one and the scroll mode is Scrolling. The previous-value
                            // check reuses lastShownXValue from the line snapshot.
                            if (xAxis.m_bScrollModeActive && lastShownXValue != double.MinValue && !offsetCalculated && xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                            {
                                lOffestX = xAxis.MapXAxisFromBaseClass(lastShownPointsXValue, false, null) - lastShownPointsVisibleXMinX;

                                if (i_series.m_bScrollModeShiftPixelRounding)
                                    lOffestX = RoundScrollModePixelShift(i_series, lOffestX);
                            }

                            if (highPoints != null)
                            {
                                // Bitmap markers need an uploaded graphic. The image is uploaded,
                                // and its new id stored on the style, when the id is negative or
                                // IsRenderingCompatible reports true for it.
                                if (i_series.m_bPointsVisibleHigh && i_series.m_pointStyleHigh != null && i_series.m_pointStyleHigh.m_enumShape == Shape.Bitmap)
                                {
                                    if (i_series.m_pointStyleHigh.m_iBitmapGraphicID < 0 || m_rd.IsRenderingCompatible(i_series.m_pointStyleHigh.m_iBitmapGraphicID))
                                    {
                                        i_series.m_pointStyleHigh.m_iBitmapGraphicID = m_rd.UploadGraphicFromImage(i_series.m_pointStyleHigh.m_uploadBitmap, i_series.m_pointStyleHigh.m_iBitmapAlphaLevel);
                                    }
                                }
                                if (i_series.m_bPointsVisibleLow && i_series.m_pointStyleLow != null && i_series.m_pointStyleLow.m_enumShape == Shape.Bitmap)
                                {
                                    if (i_series.m_pointStyleLow.m_iBitmapGraphicID < 0 || m_rd.IsRenderingCompatible(i_series.m_pointStyleLow.m_iBitmapGraphicID))
                                    {
                                        i_series.m_pointStyleLow.m_iBitmapGraphicID = m_rd.UploadGraphicFromImage(i_series.m_pointStyleLow.m_uploadBitmap, i_series.m_pointStyleLow.m_iBitmapAlphaLevel);
                                    }
                                }

                                // The series must implement IPerPointColoredSeries, since the
                                // direct cast throws InvalidCastException otherwise.
                                PointColoringTarget pointColoring = PointColoringTarget.Off;
                                if (i_series != null)
                                {
                                    pointColoring = ((ElvaRo.WinForms.Charting.SeriesXY.IPerPointColoredSeries)i_series).PointColoringTaget;
                                }

                                // Low markers are dropped for AreaSeries even when low points are
                                // marked visible.
                                PointShapeStyle pointStyleLow = i_series.m_bPointsVisibleLow ? (i_series is ElvaRo.WinForms.Charting.SeriesXY.AreaSeries ? null : i_series.m_pointStyleLow) : null;
                                PointShapeStyle pointStyleHigh = i_series.m_bPointsVisibleHigh ? i_series.m_pointStyleHigh : null;

                                if (i_series.IsHighlighted())
                                {
                                    i_series.m_bActuallyHighlighted = true;
                                    // The highlight blend colour defaults to
                                    // SimpleHighlightGradient; Blink mode switches to oapbn and
                                    // increments oapcf.
                                    int highlightColor = DefaultColors.SimpleHighlightGradient.ToArgb();

                                    if (i_series.m_mouseHighlight == Highlight.Blink)
                                    {
                                        oapcf++;
                                        highlightColor = oapbn.ToArgb();
                                    }

                                    PointShapeStyle pointStyleHigh_highlight = null;
                                    int[] highColors = null;
                                    if (pointStyleHigh != null)
                                    {
                                        // The highlight style copies the marker style with its
                                        // three colours blended 50 percent toward the highlight
                                        // colour and its width and height each raised by 2.
                                        pointStyleHigh_highlight = new PointShapeStyle(null, pointStyleHigh.m_enumShape,
                                            ChartUtils.ToColor(pointStyleHigh.m_color1RD.BlendWithColor((ColorRD)highlightColor, 50)),
                                            ChartUtils.ToColor(pointStyleHigh.m_color2RD.BlendWithColor((ColorRD)highlightColor, 50)),
                                            ChartUtils.ToColor(pointStyleHigh.m_color3RD.BlendWithColor((ColorRD)highlightColor, 50)),
                                            pointStyleHigh.BorderColor, pointStyleHigh.m_dWidth + 2, pointStyleHigh.m_dHeight + 2, pointStyleHigh.m_dBorderWidth, pointStyleHigh.m_dAngle, pointStyleHigh.m_dBodyThickness, pointStyleHigh.m_enumGradientFill, pointStyleHigh.m_enumLinearGradientDirection, null);
                                        // highColors is the same array as pointColors, not a copy,
                                        // so the blend below changes the colours returned by
                                        // GetPointsPointList in place.
                                        highColors = pointColors;
                                        if (pointColoring != PointColoringTarget.Off)
                                        {
                                            // Above 100000 colours the blend runs through
                                            // Parallel.For; each index is read and written only by
                                            // its own iteration.
                                            if (100000 < pointColors.Length)
                                            {
                                                Parallel.For(0, pointColors.Length, ParallelSettings.Options, p => highColors[p] = ChartUtils.BlendArgb(highColors[p], highlightColor, 50));
                                            }
                                            else
                                            {
                                                for (int p = 0; p < pointColors.Length; p++)
                                                    highColors[p] = ChartUtils.BlendArgb(highColors[p], highlightColor, 50);
                                            }
                                        }
                                        // Bitmap fields are shared with the original style, and
                                        // m_bDisposeBitmap false keeps the Dispose call below from
                                        // releasing that shared bitmap.
                                        pointStyleHigh_highlight.m_bDisposeBitmap = false;
                                        pointStyleHigh_highlight.m_bitmapImage = pointStyleHigh.m_bitmapImage;
                                        pointStyleHigh_highlight.m_fBitmapScale_x = pointStyleHigh.m_fBitmapScale_x;
                                        pointStyleHigh_highlight.m_fBitmapScale_y = pointStyleHigh.m_fBitmapScale_y;
                                        pointStyleHigh_highlight.m_iBitmapGraphicID = pointStyleHigh.m_iBitmapGraphicID;
                                        pointStyleHigh_highlight.m_borderColorRD = pointStyleHigh.m_borderColorRD.BlendWithColor((ColorRD)highlightColor, 50);
                                    }

                                    // lowColors also refers to the same array, so with per-point
                                    // colouring on, its blend acts on colours already blended for
                                    // the high markers when both styles exist.
                                    int[] lowColors = pointColors;
                                    PointShapeStyle pointStyleLow_highlight = null;
                                    if (pointStyleLow != null)
                                    {
                                        pointStyleLow_highlight = new PointShapeStyle(null, pointStyleLow.m_enumShape,
                                            ChartUtils.ToColor(pointStyleLow.m_color1RD.BlendWithColor((ColorRD)highlightColor, 50)),
                                            ChartUtils.ToColor(pointStyleLow.m_color2RD.BlendWithColor((ColorRD)highlightColor, 50)),
                                            ChartUtils.ToColor(pointStyleLow.m_color3RD.BlendWithColor((ColorRD)highlightColor, 50)),
                                            pointStyleLow.BorderColor, (float)(pointStyleLow.m_dWidth + 2), (float)(pointStyleLow.m_dHeight + 2), (float)pointStyleLow.m_dBorderWidth, (float)pointStyleLow.m_dAngle, (float)pointStyleLow.m_dBodyThickness, pointStyleLow.m_enumGradientFill, pointStyleLow.m_enumLinearGradientDirection, null);
                                        if (pointColoring != PointColoringTarget.Off)
                                        {
                                            if (100000 < pointColors.Length)
                                            {
                                                Parallel.For(0, pointColors.Length, ParallelSettings.Options, p => lowColors[p] = ChartUtils.BlendArgb(lowColors[p], highlightColor, 50));
                                            }
                                            else
                                            {
                                                for (int p = 0; p < pointColors.Length; p++)
                                                    lowColors[p] = ChartUtils.BlendArgb(lowColors[p], highlightColor, 50);
                                            }
                                        }
                                        // The bitmap is shared without ownership for the same
                                        // reason as for the high style.
                                        pointStyleLow_highlight.m_bDisposeBitmap = false;
                                        pointStyleLow_highlight.m_bitmapImage = pointStyleLow.m_bitmapImage;
                                        pointStyleLow_highlight.m_fBitmapScale_x = pointStyleLow.m_fBitmapScale_x;
                                        pointStyleLow_highlight.m_fBitmapScale_y = pointStyleLow.m_fBitmapScale_y;
                                        pointStyleLow_highlight.m_iBitmapGraphicID = pointStyleLow.m_iBitmapGraphicID;
                                        pointStyleLow_highlight.m_borderColorRD = pointStyleLow.m_borderColorRD.BlendWithColor((ColorRD)highlightColor, 50);
                                    }

                                    //Highlight
                                    if (i_iDataSet == 0)
                                    {
                                        // Data set 0 sets the cached low and high marker graphics
                                        // for this rendering index; other data sets append to the
                                        // DataSet2 marker lists.
                                        if (pointStyleLow_highlight != null)
                                        {
                                            IRenderingCompatible rendGrafxLow = null;
                                            // The rendering flag is the inverse of
                                            // m_bUserInteraction, and the highlighted colour array
                                            // is passed along with the colouring target.
                                            m_rd.PointF2RendGrafDynamic(ref rendGrafxLow, lowPoints, ChartUtils.ToPointStyleData(pointStyleLow_highlight), !i_series.m_bUserInteraction, false, lowColors, pointColoring);
                                            i_series.m_pointsLow[seriesRenderingIndex].SetGraphic(rendGrafxLow);
                                        }
                                        if (pointStyleHigh_highlight != null)
                                        {
                                            IRenderingCompatible rendGrafxHigh = null;
                                            m_rd.PointF2RendGrafDynamic(ref rendGrafxHigh, highPoints, ChartUtils.ToPointStyleData(pointStyleHigh_highlight), !i_series.m_bUserInteraction, false, highColors, pointColoring);
                                            i_series.m_pointsHigh[seriesRenderingIndex].SetGraphic(rendGrafxHigh);
                                        }
                                    }
                                    else
                                    {
                                        if (pointStyleLow_highlight != null)
                                        {
                                            IRenderingCompatible rendGrafxLow = null;
                                            m_rd.PointF2RendGrafDynamic(ref rendGrafxLow, lowPoints, ChartUtils.ToPointStyleData(pointStyleLow_highlight), !i_series.m_bUserInteraction, false, lowColors, pointColoring);
                                            i_series.m_pointsLow_DataSet2.Add(rendGrafxLow);
                                        }
                                        if (pointStyleHigh_highlight != null)
                                        {
                                            IRenderingCompatible rendGrafxHigh = null;
                                            m_rd.PointF2RendGrafDynamic(ref rendGrafxHigh, highPoints, ChartUtils.ToPointStyleData(pointStyleHigh_highlight), !i_series.m_bUserInteraction, false, highColors, pointColoring);
                                            i_series.m_pointsHigh_DataSet2.Add(rendGrafxHigh);
                                        }
                                    }

                                    // The temporary highlight styles are disposed only after both
                                    // conversions have read them.
                                    if (pointStyleLow_highlight != null)
                                        pointStyleLow_highlight.Dispose();
                                    if (pointStyleHigh_highlight != null)
                                        pointStyleHigh_highlight.Dispose();
                                }
                                else
                                {
                                    // The normal path passes the series styles and the unblended
                                    // colour array, filling the same slots as the highlighted
                                    // path.
                                    i_series.m_bActuallyHighlighted = false;

                                    //Normal
                                    if (i_iDataSet == 0)
                                    {
                                        if (pointStyleLow != null)
                                        {
                                            IRenderingCompatible rendGrafxLow = null;
                                            m_rd.PointF2RendGrafDynamic(ref rendGrafxLow, lowPoints, ChartUtils.ToPointStyleData(pointStyleLow), !i_series.m_bUserInteraction, false, pointColors, pointColoring);
                                            i_series.m_pointsLow[seriesRenderingIndex].SetGraphic(rendGrafxLow);
                                        }
                                        if (pointStyleHigh != null)
                                        {
                                            IRenderingCompatible rendGrafxHigh = null;
                                            m_rd.PointF2RendGrafDynamic(ref rendGrafxHigh, highPoints, ChartUtils.ToPointStyleData(pointStyleHigh), !i_series.m_bUserInteraction, false, pointColors, pointColoring);
                                            i_series.m_pointsHigh[seriesRenderingIndex].SetGraphic(rendGrafxHigh);
                                        }
                                    }
                                    else
                                    {
                                        if (pointStyleLow != null)
                                        {
                                            IRenderingCompatible rendGrafxLow = null;
                                            m_rd.PointF2RendGrafDynamic(ref rendGrafxLow, lowPoints, ChartUtils.ToPointStyleData(pointStyleLow), !i_series.m_bUserInteraction, false, pointColors, pointColoring);
                                            i_series.m_pointsLow_DataSet2.Add(rendGrafxLow);
                                        }
                                        if (pointStyleHigh != null)
                                        {
                                            IRenderingCompatible rendGrafxHigh = null;
                                            m_rd.PointF2RendGrafDynamic(ref rendGrafxHigh, highPoints, ChartUtils.ToPointStyleData(pointStyleHigh), !i_series.m_bUserInteraction, false, pointColors, pointColoring);
                                            i_series.m_pointsHigh_DataSet2.Add(rendGrafxHigh);
                                        }
                                    }
                                }
                            }
                        }
                        else if (xAxis.m_bScrollModeActive)
                        {
                            // Markers were not rebuilt, so the stored marker X is put back to its
                            // snapshot.
                            i_series.lastShownPointsVisibleXMinX = lastShownPointsVisibleXMinX;
                        }
                    }
                }
            }
            else if (xAxis.m_bScrollModeActive)
            {
                // Without a rebuild, Scrolling mode shifts by the pixel distance between the
                // previous and the new visible minimum. For example, an old minimum mapping to 100
                // and a new one mapping to 90 gives 10. That value is added to
                // lastShownVisibleXMinX before rounding, so the stored X keeps the unrounded
                // shift.
                if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                {
                    lOffestX = xAxis.MapXAxisFromBaseClass(i_series.m_stat.VisibleXMin, false, null)
                            - xAxis.MapXAxisFromBaseClass(i_dVisibleXMin, false, null);
                    i_series.lastShownVisibleXMinX += lOffestX;

                    if (i_series.m_bScrollModeShiftPixelRounding)
                        lOffestX = RoundScrollModePixelShift(i_series, lOffestX);
                }
                // Any scroll mode that skipped the rebuild is recorded as not scrolled, even when
                // no offset was computed.
                wasNoScrolled = true;
            }

            // The new minimum is stored last so the next call measures its scroll offset from this
            // one; early returns leave it unchanged.
            i_series.m_stat.VisibleXMin = i_dVisibleXMin;
            i_series.m_bWasNoScrolled = wasNoScrolled;
            // Both recover fields receive the same horizontal shift.
            i_series.m_dRecoverX = lOffestX;
            i_series.m_dRecoverY = lOffestX;

        }

        
        /// <summary>
        /// Acts only when m_rd exists and oapet is ChartRenderingEngine.New. It saves the current
        /// target rect into oapkl and sets an empty rect. It then dispatches by layer type; any
        /// other layer type gets only the rect handling. A target type of 11 is first set
        /// always-on-top.
        /// </summary>
        internal void m_renderingLayer_PrepareRenderingTarget(ElvaRo.WinForms.Charting.Views.ViewXY.PersistentSeriesRenderingLayerBase i_layer)
        {
            if ((m_rd != null) && (oapet == ChartRenderingEngine.New))
            {
                if (m_rd.GetRenderingTargetType() == 11)
                {
                    m_rd.SetRenderingTargetAlwaysOnTop(true);
                }

                oapkl = m_rd.GetRenderingTargetRect();
                m_rd.SetRenderingTargetRect(RectangleRD.Empty);

                if (i_layer is ElvaRo.WinForms.Charting.Views.ViewXY.PersistentSeriesRenderingLayer)
                {
                    m_renderingLayer_PrepareRenderingTarget_PersistentSeriesRenderingLayer((ElvaRo.WinForms.Charting.Views.ViewXY.PersistentSeriesRenderingLayer)i_layer);
                }
                else if (i_layer is ElvaRo.WinForms.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer)
                {
                    m_renderingLayer_PrepareRenderingTarget_PersistentSeriesRenderingIntensityLayer((ElvaRo.WinForms.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer)i_layer);
                }
            }
        }
        /// <summary>
        /// Recreates the layer texture when its id is negative or IsRenderingCompatible reports
        /// true. The texture is bound as target only if CanRenderingTargetTexture allows it. Then
        /// one path runs: a pending clear, the blurred copy of the old texture, the plain copy, or
        /// a transparent clear. Both copy paths return at once and skip the final clear.
        /// </summary>
        internal void m_renderingLayer_PrepareRenderingTarget_PersistentSeriesRenderingLayer(ElvaRo.WinForms.Charting.Views.ViewXY.PersistentSeriesRenderingLayer i_layer)
        {
            if (i_layer.m_iTexture < 0 || m_rd.IsRenderingCompatible(i_layer.m_iTexture))
            {
                i_layer.CreateNewTexture();
            }
            if (m_rd.CanRenderingTargetTexture())
            {
                // The buffer target id is renewed under the same condition as the texture.
                if (i_layer.m_bufferTextureRenderingTarget < 0 || m_rd.IsRenderingCompatible(i_layer.m_bufferTextureRenderingTarget))
                {
                    i_layer.m_bufferTextureRenderingTarget = m_rd.GetNewRenderingTargetId();
                }

                // Slot 0 is bound to the layer texture, so every clear and blit below writes into
                // it.
                m_rd.SetRenderingTarget(0, ref i_layer.m_iTexture, false);

                // The oapfq value 9 turns always-on-top off here and also shrinks both blits below
                // by one pixel. For example, an 800 by 600 layer blits to 799 by 599.
                if (oapfq == 9)
                {
                    m_rd.SetRenderingTargetAlwaysOnTop(false);
                }

                // Tracks whether the pending clear already ran, so the later branches do not clear
                // the texture a second time.
                bool layerWasCleared = false;
                if (i_layer.m_bClearPending)
                {
                    m_rd.Clear(i_layer.m_clearColor, 0f, 0);

                    i_layer.m_bClearPending = false;
                    layerWasCleared = true;
                }
                if (i_layer.m_bAlphaMultiplyPending)
                {
                    if (!layerWasCleared) m_rd.Clear(i_layer.m_clearColor, 0f, 0);

                    int WIDTH = i_layer.m_iWidth;
                    int HEIGHT = i_layer.m_iHeight;

                    // useBlur always equals the pending flag, which is true inside this branch, so
                    // the copy always runs through the blur effect.
                    bool useBlur = i_layer.m_bAlphaMultiplyPending;
                    if (useBlur)
                    {
                        // The effect calls run in a set order: set effect, begin, texture
                        // parameter, prepare, the amountOfBlur value from m_fAlphaFactor, update,
                        // then pass 0. Apply_End and Apply_Reset close it after the blit.
                        m_rd.Apply_SetEffect(m_rd.GetRasterEffectOrNull(EffectFlags.BlurEffect, null));
                        if (!m_rd.Apply_Begin())
                        {
                            // If the effect cannot begin, the method returns with
                            // m_bAlphaMultiplyPending still set, so the next call tries again.
                            return;
                        }

                        m_rd.Apply_SetTextureParam("inputImage");

                        m_rd.Apply_PrepareParams();

                        m_rd.Apply_SetParam("amountOfBlur", i_layer.m_fAlphaFactor);

                        m_rd.Apply_UpdateParams();

                        m_rd.Apply(0);
                    }

                    // Blending is off during the copy so the old texture's pixels replace the
                    // cleared ones instead of mixing with them; it is turned back on right after.
                    m_rd.Enable(EnableMode.Blending, false);

                    if (oapfq == 9)
                    {
                        m_rd.BlitToCurrentRenderTarget(i_layer.m_oldTexture, 0, 0, WIDTH - 1, HEIGHT - 1);
                    }
                    else
                    {
                        m_rd.BlitToCurrentRenderTarget(i_layer.m_oldTexture, 0, 0, WIDTH, HEIGHT);
                    }

                    m_rd.Enable(EnableMode.Blending, true);

                    if (useBlur)
                    {
                        m_rd.Apply_End();
                        m_rd.Apply_Reset();
                    }

                    // The flag is cleared only after a completed copy; the return skips the
                    // transparent clear at the end.
                    i_layer.m_bAlphaMultiplyPending = false;
                    return;
                }
                else if (i_layer.m_bTextureRecreatingCloneFromOldTexture)
                {
                    // Recreating the texture copies the old content back in unchanged, with no
                    // effect, then drops the flag so the copy happens once.
                    if (!layerWasCleared) m_rd.Clear(i_layer.m_clearColor, 0f, 0);

                    m_rd.Enable(EnableMode.Blending, false);

                    int WIDTH = i_layer.m_iWidth;
                    int HEIGHT = i_layer.m_iHeight;

                    if (oapfq == 9)
                    {
                        m_rd.BlitToCurrentRenderTarget(i_layer.m_oldTexture, 0, 0, WIDTH - 1, HEIGHT - 1);
                    }
                    else
                    {
                        m_rd.BlitToCurrentRenderTarget(i_layer.m_oldTexture, 0, 0, WIDTH, HEIGHT);
                    }

                    m_rd.Enable(EnableMode.Blending, true);

                    i_layer.m_bTextureRecreatingCloneFromOldTexture = false;

                    return;
                }

                // With no pending work, the texture is cleared to transparent, but only if the
                // pending clear did not already run.
                if (!layerWasCleared) m_rd.ClearColor(ColorRD.Transparent, 0);
            }
        }

        /// <summary>
        /// The intensity layer draws into its temp texture rather than its main one. The temp
        /// texture is resized or recreated as needed, bound to slot 0 and always cleared with
        /// m_clearColor.
        /// </summary>
        internal void m_renderingLayer_PrepareRenderingTarget_PersistentSeriesRenderingIntensityLayer(ElvaRo.WinForms.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer i_layer)
        {
            if (i_layer.m_iTexture < 0 || m_rd.IsRenderingCompatible(i_layer.m_iTexture))
            {
                // Rendering is switched off only around Clear and then set to true, whatever its
                // previous value.
                i_layer.m_bRenderingEnabled = false;
                i_layer.Clear();
                i_layer.m_bRenderingEnabled = true;
            }


            // An existing temp texture that IsRenderingCompatible rejects is resized to oapci and
            // oapch. If the resize fails, it is removed through RemoveTextureIfNotTraced.
            if ((0 <= i_layer.m_iTextureTemp)
                && (!m_rd.IsRenderingCompatible(i_layer.m_iTextureTemp)))
            {
                if (!m_rd.UpdateRenderingTargetSize(i_layer.m_iTextureTemp, oapci, oapch))
                {
                    ChartUtils.RemoveTextureIfNotTraced(this, ref i_layer.m_iTextureTemp);
                }
            }
            // A temp id of -1 or one reported by IsRenderingCompatible gets a new texture of size
            // oapci by oapch.
            if (i_layer.m_iTextureTemp == -1 || m_rd.IsRenderingCompatible(i_layer.m_iTextureTemp))
            {
                i_layer.m_iTextureTemp = m_rd.CreateTexture(oapci, oapch);
            }

            if (i_layer.m_bufferTextureRenderingTarget == -1 || m_rd.IsRenderingCompatible(i_layer.m_bufferTextureRenderingTarget))
            {
                i_layer.m_bufferTextureRenderingTarget = m_rd.GetNewRenderingTargetId();
            }

            m_rd.SetRenderingTarget(0, ref i_layer.m_iTextureTemp, false);

            // The oapfq value 9 is stored as the BeginScene/EndScene flag and also turns
            // always-on-top off.
            i_layer.m_bUseBeginSceneEndScene = (oapfq == 9);
            if (i_layer.m_bUseBeginSceneEndScene)
            {
                m_rd.SetRenderingTargetAlwaysOnTop(false);
            }

            // Unlike the plain layer, this texture is cleared unconditionally on every
            // preparation.
            m_rd.Clear(i_layer.m_clearColor, 0f, 0);
        }
    }
}

/*
 * Computes the vertical layout of the plot area's Y-axis segments, fits axis ranges to the data
 * (with branches for maps and fixed aspect ratios), looks up axes per segment and series per axis,
 * and releases cached drawing resources so they are rebuilt on the next render. The free-data
 * methods share two flags: m_chart.OUR_BoundsLayout, which requests a new bounds layout, and
 * m_autoLabelLocator.m_bRecalculate, which requests new label positions. FreeDrawData reads
 * m_latestRendererId, so AfterRendererChange stores the new renderer before calling it. ZoomToFit
 * wraps all its axis changes in BeginUpdate/EndUpdate on the chart. Dispose tears down owned
 * objects, and the OnDeserialized handler rebuilds transient collections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.Maps;
using ElvaRo.WinForms.Charting.SeriesXY;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    public partial class ViewXY : View2D
    {
        /// <summary>
        /// Returns one top/bottom pair per segment plus the usable graph height. If m_axisLayout is
        /// null, the defaults are a 20-pixel gap, Layered layout and gap auto-shrink enabled.
        /// </summary>
        [Description("Gets graph segment info.")]
        public GraphSegmentInfo GetGraphSegmentInfo()
        {
            GraphSegmentInfo segmentInfo = new GraphSegmentInfo();

            // With no chart or no Y axes, a newly constructed info is returned and no geometry is
            // computed.
            if (m_chart == null || m_listYAxes == null || m_listYAxes.Count < 1) return segmentInfo;

            int segmentsGap = 20;
            YAxesLayout axisLayout = YAxesLayout.Layered;
            bool autoShrinkSegmentsGap = true;
            int yAxisSegmentCount = 0;
            if (m_axisLayout != null)
            {
                segmentsGap = m_axisLayout.m_iSegmentsGap;
                axisLayout = m_axisLayout.m_YAxesLayout;
                autoShrinkSegmentsGap = m_axisLayout.m_bAutoShrinkSegmentsGap;
                if (m_axisLayout.m_listYAxisSegments != null) yAxisSegmentCount = m_axisLayout.m_listYAxisSegments.Count;
            }

            // Stacked gives one segment per Y axis and Layered is forced to one. Segmented keeps
            // the count of the layout's segment list read above.
            if (axisLayout == YAxesLayout.Stacked) yAxisSegmentCount = m_listYAxes.Count;
            else if (axisLayout == YAxesLayout.Layered) yAxisSegmentCount = 1;

            // Insets the plot by one pixel at top and bottom inside the margins. Example:
            // ViewYHeight 400, top margin 30, bottom margin 50 gives GraphHeight 318 and
            // FirstSegmentTop 31.
            segmentInfo.GraphHeight = (int)m_chart.ViewYHeight - m_iMarginBottom - m_iMarginTop - 2;
            segmentInfo.FirstSegmentTop = m_iMarginTop + 1;

            //Calculate segment layout
            float segmentCount = 0;
            // Counts the Y axes by enumeration; the result equals m_listYAxes.Count, which is at
            // least 1 after the guard above.
            foreach (var axis in m_listYAxes) segmentCount++;
            segmentInfo.SegmentCount = 1;
            // In Layered layout each axis still contributes its own span, taken from its m_iYBegin
            // and m_iDrawHeight. The axes' vertical placement must therefore already be computed
            // before this is called.
            if (axisLayout == YAxesLayout.Layered)
            {
                segmentInfo.SegmentCount = (int)segmentCount;
                segmentInfo.SegmentTops = new float[segmentInfo.SegmentCount];
                segmentInfo.SegmentBottoms = new float[segmentInfo.SegmentCount];
                for (int i = 0; i < segmentInfo.SegmentCount; i++)
                {
                    segmentInfo.SegmentTops[i] = m_listYAxes[i].m_iYBegin;
                    segmentInfo.SegmentBottoms[i] = segmentInfo.SegmentTops[i] + m_listYAxes[i].m_iDrawHeight;
                }
            }
            else if ((axisLayout == YAxesLayout.Segmented && yAxisSegmentCount <= 1) || (axisLayout == YAxesLayout.Stacked && segmentCount <= 1))
            {
                // Covers Segmented with at most one segment and Stacked with a single axis;
                // SegmentCount stays at the 1 set above. The bottom is FirstSegmentTop plus the
                // first axis's draw height, not the top chosen on this line plus that height.
                if (yAxisSegmentCount == 0) segmentInfo.SegmentTops = new float[] { m_iMarginTop + 1 };
                else segmentInfo.SegmentTops = new float[] { m_listYAxes[0].m_iYBegin };
                segmentInfo.SegmentBottoms = new float[] { segmentInfo.FirstSegmentTop + m_listYAxes[0].m_iDrawHeight };
            }
            else if (axisLayout == YAxesLayout.Stacked)
            {
                if (segmentCount > 1)
                {
                    // Estimates the height per axis after subtracting the gaps between segments.
                    // Example: GraphHeight 318, 3 axes, gap 20 gives gaps of 40 and (318-40)/3 ≈
                    // 92.7, which rounds to 93, so the shrink search is skipped.
                    float unscaledGaps = (segmentCount - 1) * segmentsGap;
                    if (MathRoutines.RoundToInt((segmentInfo.GraphHeight - unscaledGaps) / segmentCount) <= 1 && autoShrinkSegmentsGap)
                    {
                        // Steps the gap down one pixel at a time, from one below the configured
                        // gap to zero, stopping at the first gap that leaves each axis more than
                        // one pixel tall.
                        int currentGap = segmentsGap - 1;
                        for (; currentGap >= 0; currentGap--)
                        {
                            float gaps = (segmentCount - 1) * currentGap;
                            float axisHeight = (segmentInfo.GraphHeight - gaps) / segmentCount;
                            if (axisHeight > 1) break;
                        }
                    }
                }

                // Stacked segment bounds are read from each axis's already laid-out position
                // rather than derived from the gap arithmetic above.
                segmentInfo.SegmentCount = (int)segmentCount;
                segmentInfo.SegmentTops = new float[segmentInfo.SegmentCount];
                segmentInfo.SegmentBottoms = new float[segmentInfo.SegmentCount];
                int maxIndex = segmentInfo.SegmentCount - 1;
                for (int i = 0; i <= maxIndex; i++)
                {
                    segmentInfo.SegmentTops[i] = m_listYAxes[i].m_iYBegin;
                    segmentInfo.SegmentBottoms[i] = segmentInfo.SegmentTops[i] + m_listYAxes[i].m_iDrawHeight;
                }
            }
            else if (axisLayout == YAxesLayout.Segmented)
            {
                // Segmented is only reachable when m_axisLayout was non-null, since the default
                // layout is Layered. This branch also runs only for more than one segment, so
                // index 0 below exists.
                segmentInfo.SegmentCount = yAxisSegmentCount;
                segmentInfo.SegmentTops = new float[yAxisSegmentCount];
                segmentInfo.SegmentBottoms = new float[yAxisSegmentCount];
                for (int i = 0; i < yAxisSegmentCount; i++)
                {
                    segmentInfo.SegmentTops[i] = m_axisLayout.m_listYAxisSegments[i].m_iRectYTop;
                    segmentInfo.SegmentBottoms[i] = segmentInfo.SegmentTops[i] + m_axisLayout.m_listYAxisSegments[i].m_iRectHeight;
                }
                segmentInfo.FirstSegmentTop = m_axisLayout.m_listYAxisSegments[0].m_iRectYTop;
            }
            // The first segment's top replaces any FirstSegmentTop set earlier, so the earlier
            // values survive only when no segment arrays were filled.
            if (segmentInfo.SegmentTops.Length > 0) segmentInfo.FirstSegmentTop = segmentInfo.SegmentTops[0];

            return segmentInfo;
        }

        /// <summary>
        /// Fits the axis ranges so that all series data is visible. Every path after BeginUpdate
        /// ends with EndUpdate(true), including the early return for invalid aspect-ratio axis
        /// indices.
        /// </summary>
        [Description("View autoscale. Fits all axes so that all series data is shown.")]
        public void ZoomToFit()
        {
            if (m_chart == null) return;
            m_chart.BeginUpdate();
            // Frees series draw data without disposing graphics objects, so the series are
            // prepared again against the new ranges.
            SeriesFreeDrawData(false);
            // An active map takes precedence: the view fits to the map's stored geographic bounds,
            // and the axis fitting in the other branches is skipped.
            if (m_map != null && m_map.m_mapType != MapType.None)
            {
                double westLon, northLat, eastLon, southLat;
                southLat = m_map.m_dSouthLat;
                westLon = m_map.m_dWestLon;
                northLat = m_map.m_dNorthLat;
                eastLon = m_map.m_dEastLon;
                // Asks the map to perform the fit again on the next refresh, as well as fitting
                // immediately.
                m_map.m_bDoFitOnNextRefresh = true;
                m_map.Fit(westLon, southLat, eastLon, northLat);
            }
            else if (m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Automatic)
            {
                // Automatic aspect ratio: each X and Y axis is fitted on its own. Axes without a
                // calculation object are given this view as parent first.
                if (m_listXAxes != null)
                {
                    foreach (AxisX axisX in m_listXAxes)
                    {
                        if (axisX.m_calc == null) axisX.CalcSetParent(this);
                        bool setInternalFit;
                        axisX.Fit(out setInternalFit, false);
                    }
                }
                if (m_listYAxes != null)
                {
                    foreach (AxisY axisY in m_listYAxes)
                    {
                        bool setInternalFit;
                        bool ignoreZeros = m_zoomPanOptions.m_bIgnoreZerosInLogFit;
                        if (axisY.m_calc == null) axisY.CalcSetParent(this);
                        // The Y fit adds m_iViewFitYMarginPixels of margin and can skip zero
                        // values when fitting logarithmic axes, depending on
                        // m_bIgnoreZerosInLogFit.
                        axisY.Fit(true, 0, m_zoomPanOptions.m_iViewFitYMarginPixels, out setInternalFit, false, ignoreZeros, false, 0, 0);
                    }
                }
            }
            else
            {
                //Aspect ratio specific fit
                AspectRatioOptions aspectRatioOptions = m_zoomPanOptions.m_aspectRatio;
                // A missing list counts as zero axes, so a null list or an out-of-range index on
                // either side ends the update and leaves the axes unchanged.
                if (aspectRatioOptions.m_iXAxisIndex < 0 || (m_listXAxes != null ? m_listXAxes.Count : 0) <= aspectRatioOptions.m_iXAxisIndex || aspectRatioOptions.m_iYAxisIndex < 0 || (m_listYAxes != null ? m_listYAxes.Count : 0) <= aspectRatioOptions.m_iYAxisIndex)
                {
                    m_chart.EndUpdate(true);
                    return;
                }
                // After the index check both lists are non-null, so both lookups return the axes
                // named by the aspect-ratio options.
                AxisX axisX = m_listXAxes != null ? m_listXAxes[aspectRatioOptions.m_iXAxisIndex] : null;
                AxisY axisY = m_listYAxes != null ? m_listYAxes[aspectRatioOptions.m_iYAxisIndex] : null;
                bool setInternalFit;
                bool ignoreZeros = m_zoomPanOptions.m_bIgnoreZerosInLogFit;
                axisX.Fit(out setInternalFit, true);
                axisY.Fit(true, 0, m_zoomPanOptions.m_iViewFitYMarginPixels, out setInternalFit, true, ignoreZeros, false, 0, 0);
                double axisYCenter = (axisY.m_dMaximum + axisY.m_dMinimum) / 2;
                // Pixel width-to-height ratio of the plot area. Example: ViewXWidth 800 with
                // left/right margins 60/20 gives 720; ViewYHeight 400 with top/bottom margins
                // 30/50 gives 320; ratio 2.25. Manual multiplies this by the user ratio, and
                // AutoLatitude adjusts it with Map.LatScale at the Y center.
                double ratio = (double)(m_chart.ViewXWidth - m_iMarginLeft - m_iMarginRight) / (m_chart.ViewYHeight - m_iMarginTop - m_iMarginBottom);
                ViewAspectRatio viewRatio = aspectRatioOptions.m_aspectRatio;
                if (viewRatio == ViewAspectRatio.Manual) ratio = aspectRatioOptions.m_dManualAspectRatioWH * ratio;
                else if (viewRatio == ViewAspectRatio.AutoLatitude) ratio = Map.LatScale(ratio, axisYCenter);
                double xRange = axisX.m_dMaximum - axisX.m_dMinimum;
                double yRange = axisY.m_dMaximum - axisY.m_dMinimum;
                double newCenter = (axisX.m_dMaximum + axisX.m_dMinimum) / 2;
                double xRangeNew = xRange;
                double yRangeNew = yRange;
                // Makes xRange/yRange equal the ratio, so that with the pixel ratio one data unit
                // spans the same number of pixels on both axes. Example: both ranges 10 and ratio
                // 2.25 give an X range of 22.5 with Y left at 10.
                if (ratio < 1) yRangeNew = xRange / ratio; else xRangeNew = yRange * ratio;
                // Neither range may shrink below its fitted size, so no data is cut off. Example:
                // xRange 10, yRange 50, ratio 0.5 first give a Y range of 20. That is less than
                // 50, so Y stays 50 and X becomes 25.
                if (yRangeNew < yRange)
                {
                    yRangeNew = yRange;
                    xRangeNew = yRangeNew * ratio;
                }
                if (xRangeNew < xRange)
                {
                    xRangeNew = xRange;
                    yRangeNew = xRangeNew / ratio;
                }
                // Both axes are re-centred on the centres of their fitted ranges, using the
                // widened spans.
                axisX.m_dMinimum = newCenter - xRangeNew / 2;
                axisX.Maximum = newCenter + xRangeNew / 2;
                axisY.m_dMinimum = axisYCenter - yRangeNew / 2;
                axisY.Maximum = axisYCenter + yRangeNew / 2;
            }
            // Labels are repositioned after the ranges change and before the update ends.
            if (m_autoLabelLocator != null) m_autoLabelLocator.RefreshLabels();
            m_chart.EndUpdate(true);
        }

        /// <summary>
        /// Layered layout, or no layout object, returns the view's own Y-axis list rather than a
        /// new list. Stacked treats the segment index as an axis index, and Segmented filters by
        /// each axis's m_iSegmentIndex. Invalid indices give an empty list; any other layout value
        /// gives null.
        /// </summary>
        public IList<AxisY> GetYAxesInSegment(int segmentIndex)
        {
            if (m_axisLayout == null) return m_listYAxes;
            if (m_axisLayout.m_YAxesLayout == YAxesLayout.Layered) return m_listYAxes;
            if (m_axisLayout.m_YAxesLayout == YAxesLayout.Stacked)
            {
                List<AxisY> listAxesY = new List<AxisY>();
                if (segmentIndex >= 0)
                {
                    if (segmentIndex < (m_listYAxes != null ? m_listYAxes.Count : 0)) listAxesY.Add(m_listYAxes[segmentIndex]);
                }
                return listAxesY;
            }
            if (m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented)
            {
                List<AxisY> listAxesY = new List<AxisY>();
                if (m_listYAxes != null)
                    foreach (var yAxisInSegment in m_listYAxes) if (segmentIndex >= 0 && yAxisInSegment.m_iSegmentIndex == segmentIndex) listAxesY.Add(yAxisInSegment);
                return listAxesY;
            }
            return null;
        }

        /// <summary>
        /// Disposes the cached trigger bitmaps of every X axis and sets the references to null, so
        /// later drawing sees them as absent.
        /// </summary>
        internal void AxisX_CleanTriggering()
        {
            if (m_listXAxes == null) return;
            foreach (AxisX ax in m_listXAxes)
            {
                if (ax.m_triggering != null)
                {
                    DisposeHelper.DisposeSilent(ax.m_triggering.m_bitmap);
                    DisposeHelper.DisposeSilent(ax.m_triggering.m_bitmapAlwaysVisible);
                    ax.m_triggering.m_bitmap = null;
                    ax.m_triggering.m_bitmapAlwaysVisible = null;
                }
            }
        }

        /// <summary>
        /// Returns the view's internal list itself, so changes a caller makes to it affect the view
        /// directly.
        /// </summary>
        public List<PersistentSeriesRenderingLayerBase> GetPersistentSeriesRenderingLayers()
        {
            return m_listPersistentRenderingLayers;
        }

        /// <summary>
        /// Resets the view's drawing origin first, then each 2D series' origin.
        /// </summary>
        internal override void FreeDrawOrigin()
        {
            base.FreeDrawOrigin();
            foreach (SeriesBaseXY series in GetAll2DSeries()) series.FreeDrawOrigin();
        }

        internal void AxisFreeData(AxisBase axis)
        {
            // Both axis kinds take the same call; an axis that is neither AxisX nor AxisY is left
            // untouched.
            if (axis is AxisY) axis.FreeDrawData();
            else if (axis is AxisX) axis.FreeDrawData();
        }

        /// <summary>
        /// Frees the draw data of every axis and requests a new bounds layout only when the chart
        /// reports itself ready.
        /// </summary>
        internal override void AllFreeData()
        {
            if (m_listYAxes != null) foreach (AxisY axisY in m_listYAxes) axisY.FreeDrawData();
            if (m_listXAxes != null) foreach (AxisX axisX in m_listXAxes) axisX.FreeDrawData();
            if (Misc.IsChartReady(m_chart, false)) m_chart.OUR_BoundsLayout = true;
        }

        /// <summary>
        /// m_latestRendererId is stored first because FreeDrawData uses it to decide how much to
        /// release.
        /// </summary>
        internal void AfterRendererChange(RenderingEngineType newRenderer)
        {
            m_latestRendererId = newRenderer;
            FreeDrawData();
            if (m_chart != null && m_chart.m_rd is RenderingEngineBase && m_listPersistentRenderingLayers != null)
            {
                RenderingEngineBase r = m_chart.m_rd as RenderingEngineBase;
                foreach (PersistentSeriesRenderingLayerBase layer in m_listPersistentRenderingLayers)
                {
                    // Text history layers are always released on a renderer change, and -1 marks a
                    // layer as not allocated.
                    if (layer.m_textHistoryLayer >= 0)
                    {
                        r.DisposeGraphics(layer.m_textHistoryLayer);
                        layer.m_textHistoryLayer = -1;
                    }
                    // Series point layers are released only when switching to GDI; for other
                    // renderers they are kept.
                    if (newRenderer == RenderingEngineType.GDI && layer.m_seriesPointsLayer >= 0)
                    {
                        r.DisposeGraphics(layer.m_seriesPointsLayer);
                        layer.m_seriesPointsLayer = -1;
                    }
                }
            }
        }

        /// <summary>
        /// Releases cached draw data in a fixed order, ending with the base view. Graphics objects
        /// of series and auto cursors are disposed only when the current renderer is GDI.
        /// </summary>
        internal override void FreeDrawData()
        {
            BarSeriesFreeDrawData();
            SeriesFreeDrawData(m_latestRendererId == RenderingEngineType.GDI);
            AnnotationsFreeDrawData(m_latestRendererId);
            if (m_listLegendBoxes != null) foreach (LegendBoxXY legend in m_listLegendBoxes) if (legend != null) legend.FreeDrawData();
            if (m_zoomPanOptions != null) m_zoomPanOptions.FreeDrawData();
            if (m_listCursors != null)
            {
                foreach (LineSeriesCursor cursor in m_listCursors)
                {
                    // The cursor index objects are disposed and cleared, so they are rebuilt on
                    // demand.
                    if (cursor.m_cursorIndeces != null)
                    {
                        cursor.m_cursorIndeces.Dispose();
                        cursor.m_cursorIndeces = null;
                    }
                }
            }
            if (m_dataCursor != null) m_dataCursor.FreeDrawData(m_latestRendererId);
            AutoCursorFreeDrawData(m_latestRendererId == RenderingEngineType.GDI);
            base.FreeDrawData();
        }

        /// <summary>
        /// Releases the DirectX resources of the zoom and zoom-out rectangle fills before the base
        /// class frees its own zoom data.
        /// </summary>
        protected override void FreeZoomDrawData()
        {
            if (m_zoomPanOptions != null)
            {
                if (m_zoomPanOptions.ZoomOutRectFill != null) m_zoomPanOptions.ZoomOutRectFill.DisposeDirectX();
                if (m_zoomPanOptions.ZoomRectFill != null) m_zoomPanOptions.ZoomRectFill.DisposeDirectX();
            }
            base.FreeZoomDrawData();
        }

        internal void BarSeriesFreeDrawData()
        {
            // Bar series keep their graphics objects, and labels are marked for recalculation
            // because bar geometry affects label placement.
            if (m_listBarSeries != null) foreach (BarSeries barSeries in m_listBarSeries) barSeries.FreeDrawData(false);
            if (m_autoLabelLocator != null) m_autoLabelLocator.m_bRecalculate = true;
        }

        /// <summary>
        /// Frees draw data of every 2D series, clears auto labels, and disposes the hit-test
        /// bitmaps. Graphics objects of the series and the view's geo-hit and scale objects are
        /// disposed only when freeGraphicsObjects is true.
        /// </summary>
        internal override void SeriesFreeDrawData(bool freeGraphicsObjects = false)
        {
            foreach (SeriesBaseXY series in GetAll2DSeries())
            {
                if (series != null) series.FreeDrawData(freeGraphicsObjects);
            }
            if (m_autoLabelLocator != null && m_autoLabelLocator.m_udStringList != null) m_autoLabelLocator.ClearLabels();
            if (m_listMouseHitTestBitmapsDX != null)
            {
                // Each hit-test bitmap is disposed before its list is cleared below, so no bitmap
                // is dropped from a list without being disposed.
                foreach (TemporaryGraphics bitmap in m_listMouseHitTestBitmapsDX) bitmap.Dispose();
            }
            if (m_listMouseHitTestBitmaps != null)
            {
                foreach (TemporaryGraphics bitmap in m_listMouseHitTestBitmaps) bitmap.Dispose();
            }
            if (m_listMouseHitTestBitmapsDX != null) m_listMouseHitTestBitmapsDX.Clear();
            if (m_listMouseHitTestBitmaps != null) m_listMouseHitTestBitmaps.Clear();
            // A new bounds layout and new label positions are requested here, because series data
            // changes can change both.
            if (m_chart != null) m_chart.OUR_BoundsLayout = true;
            if (m_autoLabelLocator != null) m_autoLabelLocator.m_bRecalculate = true;

            if (m_listChartEventMarkers != null)
                foreach (ChartEventMarker chartEventMarker in m_listChartEventMarkers) chartEventMarker.FreeDrawData(false);
            if (freeGraphicsObjects)
            {
                DisposeHelper.DisposeAndNull(ref m_geoLatHitBMP);
                DisposeHelper.DisposeAndNull(ref m_geoLongHitBMP);
                DisposeHelper.DisposeAndNull(ref m_viewScaleDimensions);
                DisposeHelper.DisposeAndNull(ref m_viewScaleLayout);
            }
        }

        internal void AnnotationsFreeDrawData(RenderingEngineType renderer)
        {
            if (m_listAnnotations != null) foreach (AnnotationXY an in m_listAnnotations) an.FreeDrawData(renderer);
        }

        /// <summary>
        /// Invalidates only the series bound to the given Y axis, then requests a new bounds layout
        /// and new label positions.
        /// </summary>
        private void FreeDrawDataAxisY(AxisY axisY)
        {
            foreach (SeriesBaseXY series in GetSeriesOfAxisY(axisY)) series.FreeDrawData(false);
            if (Misc.IsChartReady(m_chart, false)) m_chart.OUR_BoundsLayout = true;
            if (m_autoLabelLocator != null) m_autoLabelLocator.m_bRecalculate = true;
        }

        /// <summary>
        /// Like the Y version, except that in 3D use it keeps the draw data of series that can
        /// shift in real time.
        /// </summary>
        private void FreeDrawDataAxisX(AxisX axisX, bool uses3DView)
        {
            foreach (SeriesBaseXY series in GetSeriesOfAxisX(axisX))
                if (!(series is IRealtimeShiftable && uses3DView)) series.FreeDrawData(false);
            if (Misc.IsChartReady(m_chart, false)) m_chart.OUR_BoundsLayout = true;
            if (m_autoLabelLocator != null) m_autoLabelLocator.m_bRecalculate = true;
        }

        /// <summary>
        /// A fixed aspect ratio forces zooming in both directions, because a one-direction zoom
        /// would change the ratio between the X and Y ranges.
        /// </summary>
        protected RectangleZoomMode GetValidZoomDirection()
        {
            RectangleZoomMode direction = m_zoomPanOptions.m_rectangleZoomMode;
            if (m_zoomPanOptions.m_aspectRatio.m_aspectRatio != ViewAspectRatio.Automatic && direction != RectangleZoomMode.HorizontalAndVertical)
                direction = RectangleZoomMode.HorizontalAndVertical;
            return direction;
        }

        [Description("Get list of series having the given Y-axis assigned.")]
        public IList<SeriesBaseXY> GetSeriesOfAxisY(AxisY axisY)
        {
            // The list is pre-sized to m_iValuesSeriesCount plus a small margin. A series without
            // an assigned axis gets its parent set first, so its axis can be compared.
            List<SeriesBaseXY> enumAxesIterator = new List<SeriesBaseXY>(m_iValuesSeriesCount + 4);
            foreach (SeriesBaseXY series in GetAll2DSeries())
            {
                if (series != null)
                {
                    if (series.m_axisY == null) series.CalcSetParent(this);
                    if (series.m_axisY == axisY) enumAxesIterator.Add(series);
                }
            }
            return enumAxesIterator;
        }

        [Description("Get list of series having the given X-axis assigned.")]
        public IList<SeriesBaseXY> GetSeriesOfAxisX(AxisX axisX)
        {
            // Same lookup as GetSeriesOfAxisY but for X; a series whose axis stays null after
            // CalcSetParent matches no non-null axis.
            List<SeriesBaseXY> list = new List<SeriesBaseXY>();
            foreach (SeriesBaseXY series in GetAll2DSeries())
            {
                if (series != null)
                {
                    if (series.m_axisX == null) series.CalcSetParent(this);
                    if (series.m_axisX == axisX) list.Add(series);
                }
            }
            return list;
        }

        protected override void Dispose(bool disposing)
        {
            // The active-series list is cleared even when disposing is false.
            if (m_listActiveSeries != null) m_listActiveSeries.Clear();
            if (disposing)
            {
                m_evVertexBuffer = null;
                if (m_listBands != null) m_listBands.DisposeAllAndClear();
                if (m_listAreaSeries != null) m_listAreaSeries.DisposeAllAndClear();
                if (m_listBarSeries != null) m_listBarSeries.DisposeAllAndClear();
                if (m_listConstantLineSeries != null) m_listConstantLineSeries.DisposeAllAndClear();
                if (m_listFreeformPointLineSeries != null) m_listFreeformPointLineSeries.DisposeAllAndClear();
                if (m_listHighLowSeries != null) m_listHighLowSeries.DisposeAllAndClear();
                if (m_listIntensityGridSeries != null) m_listIntensityGridSeries.DisposeAllAndClear();
                if (m_listIntensityMeshSeries != null) m_listIntensityMeshSeries.DisposeAllAndClear();
                if (m_listLineCollections != null) m_listLineCollections.DisposeAllAndClear();
                if (m_listPointLineSeries != null) m_listPointLineSeries.DisposeAllAndClear();
                if (m_listPolygonSeries != null) m_listPolygonSeries.DisposeAllAndClear();
                if (m_listSampleDataBlockSeries != null) m_listSampleDataBlockSeries.DisposeAllAndClear();
                if (m_listLiteLineSeries != null) m_listLiteLineSeries.DisposeAllAndClear();
                if (m_listLiteFreeformLineSeries != null) m_listLiteFreeformLineSeries.DisposeAllAndClear();
                if (m_listDigitalLineSeries != null) m_listDigitalLineSeries.DisposeAllAndClear();
                if (m_listSampleDataSeries != null) m_listSampleDataSeries.DisposeAllAndClear();
                if (m_listStockStickSeries != null) m_listStockStickSeries.DisposeAllAndClear();
                if (m_listXAxes != null) m_listXAxes.DisposeAllAndClear();
                if (m_listYAxes != null) m_listYAxes.DisposeAllAndClear();
                if (m_listAnnotations != null) m_listAnnotations.DisposeAllAndClear();
                if (m_zoomPanOptions != null) m_zoomPanOptions.Dispose();
                // Map items held in m_dummyPointDataArray are returned to the map before the map
                // itself is disposed below.
                if (m_map != null && m_dummyPointDataArray != null)
                {
                    foreach (MapItem[] mapItems in m_dummyPointDataArray)
                    {
                        if (mapItems != null)
                        {
                            foreach (MapItem mapItem in mapItems)
                            {
                                m_map.FreeMapItem(mapItem);
                            }
                        }
                    }
                    m_dummyPointDataArray = null;
                }
                if (m_map != null) m_map.Dispose();
                if (m_listPersistentRenderingLayers != null) Misc.DisposeAll(m_listPersistentRenderingLayers);
                m_listLegendBoxes.DisposeAllAndClear();
                if (m_autoLabelLocator != null) m_autoLabelLocator.Dispose();
                if (m_axisLayout != null) m_axisLayout.Dispose();
                if (m_barViewOptions != null) m_barViewOptions.Dispose();
                if (m_gui3DSurface != null) m_gui3DSurface.DisposeAllAndClear();
                if (m_listChartEventMarkers != null) m_listChartEventMarkers.DisposeAllAndClear();
                if (m_listCursors != null) m_listCursors.DisposeAllAndClear();
                if (m_listMouseHitTestBitmapsDX != null) m_listMouseHitTestBitmapsDX.DisposeAllAndClear();
                if (m_listMouseHitTestBitmaps != null) m_listMouseHitTestBitmaps.DisposeAllAndClear();
                if (m_alwaysVisibleSeriesHTBitmaps != null) m_alwaysVisibleSeriesHTBitmaps.DisposeAllAndClear();
                if (m_alwaysVisibleAnnoHTBitmaps != null) m_alwaysVisibleAnnoHTBitmaps.DisposeAllAndClear();
                if (m_geoLatHitBMP != null) m_geoLatHitBMP.Dispose();
                if (m_geoLongHitBMP != null) m_geoLongHitBMP.Dispose();
                if (m_viewScaleDimensions != null) m_viewScaleDimensions.Dispose();
                if (m_viewScaleLayout != null) m_viewScaleLayout.Dispose();
                if (m_dataCursor != null) m_dataCursor.Dispose();
            }
            // The auto-cursor draw data is freed in both paths, with graphics disposal only when
            // disposing. The field references below are then set to null in both paths before the
            // base class disposes.
            AutoCursorFreeDrawData(disposing);
            m_gui3DSurface = null;
            m_listMouseHitTestBitmapsDX = null;
            m_listMouseHitTestBitmaps = null;
            m_alwaysVisibleSeriesHTBitmaps = null;
            m_autoLabelLocator = null;
            m_axisLayout = null;
            m_barViewOptions = null;
            m_drawOrderSeries = null;
            m_layoutCacheX = null;
            m_layoutCacheY = null;
            m_listLegendBoxes = null;
            m_map = null;
            m_zoomPanOptions = null;
            m_listGC = null;
            m_alwaysVisibleAnnoHTBitmaps = null;
            m_geoLatHitBMP = null;
            m_geoLongHitBMP = null;
            m_viewScaleDimensions = null;
            m_viewScaleLayout = null;
            m_dataCursor = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Clears a list if one is given; a null list is ignored.
        /// </summary>
        private static void FinalizeList(IList list)
        {
            if (list != null) list.Clear();
        }

        /// <summary>
        /// Runs after deserialization and gives the transient hit-test and surface lists, the
        /// graphics-context helper and the zoom history stack new empty instances. The capacities
        /// of 50 and 10 are only initial sizes.
        /// </summary>
        [OnDeserialized]
        private void OnDeSerialize(StreamingContext context)
        {
            m_alwaysVisibleSeriesHTBitmaps = new List<TemporaryGraphics>(50);
            m_listMouseHitTestBitmaps = new List<TemporaryGraphics>(50);
            m_listMouseHitTestBitmapsDX = new List<TemporaryGraphics>(50);
            m_gui3DSurface = new List<TemporaryGraphics>(50);
            m_createObjectsNodeJoinWait = true;
            m_listGC = new ViewXY.ViewXYGC();
            m_zoomStack = new Stack<List<RangeChangeInfo>>(10);
        }
    }
}

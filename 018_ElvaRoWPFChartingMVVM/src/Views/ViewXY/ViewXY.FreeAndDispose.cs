/*
 * Releases and rebuilds the rendering resources of an XY view, and works out its plot geometry.
 * The FreeDrawData methods cascade: the overload that takes a reason stores it, and the
 * parameterless one frees bars, series, annotations, legends, zoom visuals, cursors and layers,
 * then calls the base view. The per-axis helpers free only the series tied to one axis, and they
 * set m_chart.m_bMapDataDirty and the label locator's recalculation flag so the next render
 * rebuilds that data. ZoomToFit does its axis fitting between BeginUpdateChange and
 * EndUpdateChange. GetGraphSegmentInfo reads cached axis positions to report the vertical bands.
 * Dispose tears down the owned lists and objects, nulls the fields and then calls the base.
 */
using System;
using ElvaRo.Common.InternalExtensions;
using System.Collections;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Threading;
using System.ComponentModel;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
using ElvaRo.WPF.ChartingMVVM.Maps;

 
using System.Windows;
using System.Windows.Markup;

 

using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using System.ComponentModel;
using System.Windows;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    public partial class ViewXY : View2D
    {


        /// <summary>
        /// Reports the vertical pixel bands that the Y axes occupy. It reads each axis's
        /// m_fCachedTop and m_fCachedHeight and the axis layout's segment pixels, so it reflects
        /// the last layout pass and does not compute positions itself.
        /// </summary>
        [Description("Gets graph segment info.")]
        public GraphSegmentInfo GetGraphSegmentInfo()
        {
            GraphSegmentInfo info = new ();
            // With no chart, no Y-axis list or an empty one, the info is returned just as it was
            // constructed, before any segment arrays are assigned.
            if (m_chart == null)
            {
              return info;
            }

            if (m_listYAxes == null)
            {
                return info;
            }

            if (m_listYAxes.Count < 1)
            {
                return info;
            }

            // Get segment count.

            int gap = 20;
            // These defaults apply when no axis layout exists: Layered, a 20-pixel gap and
            // auto-shrink on.
            YAxesLayout layout = YAxesLayout.Layered;
            bool autoShrink = true;
            Int32 iYASegInAxisLayout = 0;
            if (m_axisLayout != null)
            {
                gap = m_axisLayout.m_iSegmentsGap;
                layout = m_axisLayout.m_YAxesLayout;
                autoShrink = m_axisLayout.m_bAutoShrinkSegmentsGap;
                if (m_axisLayout.m_listYAxisSegments != null)
                {
                    iYASegInAxisLayout = m_axisLayout.m_listYAxisSegments.Count;
                }
            }

            // For Stacked and Layered, the segment count comes from the axes and not from the
            // layout's segment list: one per axis when stacked, one shared band when layered. Only
            // Segmented keeps the count of m_listYAxisSegments.
            if (layout == YAxesLayout.Stacked)
            {
                iYASegInAxisLayout = m_listYAxes.Count;
            }
            else if (layout == YAxesLayout.Layered)
            {
                iYASegInAxisLayout = 1;
            }

            int yaCount = 0;
            // The graph spans the client height inside both margins, less one pixel at each edge.
            // Example: client height 600, top margin 30 and bottom margin 40 give GraphHeight 528
            // and FirstSegmentTop 31.
            info.GraphHeight = m_chart.m_iClientSizeH - m_iMarginBottom - m_iMarginTop - 2;
            info.FirstSegmentTop = m_iMarginTop + 1;

            // yaCount ends equal to the number of Y axes, which is at least 1 after the guards
            // above.
            foreach (var ya in m_listYAxes)
            {
                yaCount++;
            }

            info.SegmentCount = 1;
            // Layered reports one entry per axis even though the axes share the plot. Each band is
            // taken from that axis's cached top and height.
            if (layout == YAxesLayout.Layered)
            {
                info.SegmentCount = yaCount;
                info.SegmentTops = new float[info.SegmentCount];
                info.SegmentBottoms = new float[info.SegmentCount];
                for (int i = 0; i < info.SegmentCount; i++)
                {
                    info.SegmentTops[i] = m_listYAxes[i].m_fCachedTop;
                    info.SegmentBottoms[i] = info.SegmentTops[i] + m_listYAxes[i].m_fCachedHeight;
                }
            }
            else if( ( (layout == YAxesLayout.Segmented) && (iYASegInAxisLayout <= 1) ) || 
                       ( (layout == YAxesLayout.Stacked) && (yaCount <= 1) ) )
            {
                // This is the single-band case: Segmented with at most one layout segment, or
                // Stacked with one axis, and SegmentCount stays 1. Zero layout segments puts the
                // top just under the top margin; otherwise the first axis's cached top is used.
                // Stacked with one axis always has a count of 1 here.
                if (iYASegInAxisLayout == 0)
                {
                    info.SegmentTops = new float[] { m_iMarginTop + 1 };
                }
                else
                {
                    info.SegmentTops = new float[] { m_listYAxes[0].m_fCachedTop };
                }
                // The bottom adds the first axis's cached height to FirstSegmentTop, which at this
                // point still holds the top margin plus one.
                info.SegmentBottoms = new float[] { info.FirstSegmentTop + m_listYAxes[0].m_fCachedHeight };
            }
            else if (layout == YAxesLayout.Stacked)
            {
                // Stacked with two or more axes has yaCount - 1 gaps. Example: 3 axes, a 20-pixel
                // gap and GraphHeight 528 give 40 pixels of gaps and about 163 pixels per axis.
                int gapsCount = yaCount - 1;
                float totalMarginDistance = gap * gapsCount;

                if ((MathRoutines.RoundToInt((info.GraphHeight - totalMarginDistance) / yaCount) <= 1) && autoShrink)
                {
                    for (int i = gap - 1; i >= 0; i--)
                    {
                        float currentMargin = gapsCount * i;
                        if ((info.GraphHeight - currentMargin) / yaCount > 1)
                        {
                            break;
                        }
                    }
                }

                // The band positions come from each axis's cached values, so they match wherever
                // the layout pass placed the axes.
                info.SegmentCount = yaCount;
                info.SegmentTops = new float[info.SegmentCount];
                info.SegmentBottoms = new float[info.SegmentCount];
                for (int i = 0; i <= info.SegmentCount - 1; i++)
                {
                    info.SegmentTops[i] = m_listYAxes[i].m_fCachedTop;
                    info.SegmentBottoms[i] = info.SegmentTops[i] + m_listYAxes[i].m_fCachedHeight;
                }
            }
            else if (layout == YAxesLayout.Segmented)
            {
                // Segmented with two or more layout segments takes its bands from the layout's
                // segment list, using each segment's pixel top and height, whatever the number of
                // Y axes.
                info.SegmentCount = iYASegInAxisLayout;
                info.SegmentTops = new float[iYASegInAxisLayout];
                info.SegmentBottoms = new float[iYASegInAxisLayout];
                for (int i = 0; i < iYASegInAxisLayout; i++)
                {
                    info.SegmentTops[i] = m_axisLayout.m_listYAxisSegments[i].m_iTop;
                      info.SegmentBottoms[i] = 
                        info.SegmentTops[i] + m_axisLayout.m_listYAxisSegments[i].m_iPixelHeight;
                }
                info.FirstSegmentTop = m_axisLayout.m_listYAxisSegments[0].m_iTop;
            }

            // FirstSegmentTop ends up equal to the first reported band in each branch, which
            // overrides the margin-based value set earlier.
            if (info.SegmentTops.Length != 0)
            {
                info.FirstSegmentTop = info.SegmentTops[0];
            }

            return info;
        }


        /// <summary>
        /// Fits the axes to the data in one of three ways. A map that is switched on refits its own
        /// longitude and latitude bounds. With no aspect ratio, every X and Y axis is fitted on its
        /// own. Otherwise only the axis pair chosen in the aspect ratio options is fitted, then
        /// widened to keep the ratio. Every exit after BeginUpdateChange must call
        /// EndUpdateChange(true).
        /// </summary>
        [Description("View autoscale. Fits all axes so that all series data is shown.")]
        public void ZoomToFit()
        {
            // This null check comes before BeginUpdateChange, so this return needs no matching end
            // call.
            if (m_chart == null)
            {
                return;
            }

            // Reset the data fit status.
            m_chart.BeginUpdateChange();

            // Series drawing data built for the previous ranges is released first. The false flag
            // keeps the shared multi-series drawing data.
            FreeAllSeriesDrawData(false);

            if( m_map != null && m_map.m_mapType != Map.MapType.Off )
            {
                double xMin = m_map.m_dMinLongitude;
                double xMax = m_map.m_dMaxLongitude;
                double yMin = m_map.m_dMinLatitude;
                double yMax = m_map.m_dMaxLatitude;
                // The map's current bounds are passed back into Fit, with the zoom-out flag set
                // beforehand.
                m_map.m_bZoomOut = true;
                m_map.Fit(xMin, yMin, xMax, yMax);
            }
            else if (m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Off)
            {
                // X-axes.

                if (m_listXAxes != null)
                {
                    foreach (AxisX axisX in m_listXAxes)
                    {
                        // An axis with no owner gets this view as its owner before it is fitted.
                        if (axisX.m_owner == null)
                        {
                            axisX.SetSubNodeOwners(this);
                        }
                        bool dm;
                        axisX.Fit(out dm, false);
                    }
                }
                // Y-axes.

                if (m_listYAxes != null)
                {
                    foreach (AxisY axisY in m_listYAxes)
                    {
                        bool dm;
                        // Each Y fit takes the view-level margin in pixels and the zero-ignoring
                        // log option from m_zoomPanOptions, so changing those options changes
                        // every fit made here.
                        bool IgnoreZerosInLogFit = m_zoomPanOptions.m_bIgnoreZerosInLogFit;
                        if (axisY.m_owner == null)
                        {
                            axisY.SetSubNodeOwners(this);
                        }
                        axisY.FitInternal(true, 0, m_zoomPanOptions.m_iViewFitYMarginPixels, out dm,false, IgnoreZerosInLogFit,false,0,0);

                    }
                }
            }
            else if (m_zoomPanOptions.m_aspectRatio.m_aspectRatio != ViewAspectRatio.Off)
            {
                AspectRatioOptions aro = m_zoomPanOptions.m_aspectRatio;
                // Both chosen indices must be valid for their lists, and a null list counts as
                // empty. Otherwise the update is closed and nothing is fitted.
                if (aro.m_iXAxisIndex < 0 || ((m_listXAxes != null ? m_listXAxes.Count : 0) <= aro.m_iXAxisIndex) || aro.m_iYAxisIndex < 0 || ((m_listYAxes != null ? m_listYAxes.Count : 0) <= aro.m_iYAxisIndex))
                {
                    this.m_chart.EndUpdateChange(true);
                    return;
                }
                AxisX axisX = m_listXAxes != null ? m_listXAxes[aro.m_iXAxisIndex] : null;
                AxisY axisY = m_listYAxes != null ? m_listYAxes[aro.m_iYAxisIndex] : null;
                bool dm;
                bool IgnoreZerosInLogFit = m_zoomPanOptions.m_bIgnoreZerosInLogFit;
                axisX.Fit(out dm, true);
                axisY.FitInternal(true, 0, m_zoomPanOptions.m_iViewFitYMarginPixels, out dm, true, IgnoreZerosInLogFit,false,0,0);
                // The Y midpoint is taken after fitting and before widening. Both axes are later
                // re-centred on their fitted midpoints, so widening never shifts the view.
                double axisYmid = (axisY.m_dMaximum + axisY.m_dMinimum) / 2;
                
                // aPhysical is the plot area's width over its height in pixels; for example, 800
                // by 400 pixels gives 2. Manual multiplies it by the configured width/height
                // ratio, and AutoLatitude passes it to Map.NormalizeByLatitude together with the Y
                // midpoint.
                double aPhysical = (double)(m_chart.m_iClientSizeW - m_iMarginLeft - m_iMarginRight) / (double)(m_chart.m_iClientSizeH - m_iMarginTop - m_iMarginBottom);
                ViewAspectRatio viewAspectRatio = aro.m_aspectRatio;
                if (viewAspectRatio == ViewAspectRatio.Manual)
                {
                    aPhysical = aro.m_dManualAspectRatioWH * aPhysical;
                }
                else if (viewAspectRatio == ViewAspectRatio.AutoLatitude)
                {
                    aPhysical = Map.NormalizeByLatitude(aPhysical, axisYmid);
                }
                double aRange = axisX.m_dMaximum - axisX.m_dMinimum;
                double bRange = axisY.m_dMaximum - axisY.m_dMinimum;
                double midPoint = (axisX.m_dMaximum + axisX.m_dMinimum) / 2;
                double newRangeX = aRange;
                double newRangeY = bRange;
                // The ranges are chosen so that newRangeX / newRangeY equals aPhysical. With
                // aPhysical 2 and fitted ranges of 10 on both axes, X becomes 20 and Y stays 10,
                // which gives 0.025 units per pixel on both axes of an 800 by 400 plot.
                if (aPhysical < 1)
                {
                    newRangeY = aRange / aPhysical;
                }
                else
                {
                    newRangeX = bRange * aPhysical;
                }
                // These two checks keep each range at least as large as its fitted size, so no
                // data falls outside. With aPhysical 2, X range 30 and Y range 10, the first guess
                // of X 20 is too small, so X stays 30 and Y grows to 15.
                if (newRangeY < bRange)
                {
                    newRangeY = bRange;
                    newRangeX = newRangeY *  aPhysical;
                }
                if (newRangeX < aRange)
                {
                    newRangeX = aRange;
                    newRangeY = newRangeX /  aPhysical;
                }
                // Both axes stay centred on their fitted midpoints.
                axisX.m_dMinimum = midPoint - newRangeX / 2;
                axisX.m_dMaximum = midPoint + newRangeX / 2;
                // The backing fields are written first. SetCurrentValue then pushes the new limits
                // into the dependency properties without replacing any binding on them.
                axisX.SetCurrentValue(AxisX.MinimumProperty, axisX.m_dMinimum);
                axisX.SetCurrentValue(AxisX.MaximumProperty, axisX.m_dMaximum);
                axisY.m_dMinimum = axisYmid - newRangeY / 2;
                axisY.m_dMaximum = axisYmid + newRangeY / 2;
                axisY.SetCurrentValue(AxisY.MinimumProperty, axisY.m_dMinimum);
                axisY.SetCurrentValue(AxisY.MaximumProperty, axisY.m_dMaximum);
            }
            // Label positions depend on the new ranges, so they are recomputed before
            // EndUpdateChange runs.
            if (m_autoLabelLocator != null)
            {
                m_autoLabelLocator.FullRecalculatePositions();
            }
            this.m_chart.EndUpdateChange(true);
        }

        /// <summary>
        /// Returns the Y axes that share one vertical segment. With no layout, or when Layered, it
        /// returns the view's own list and not a copy, so a caller that changes it changes the
        /// view. Stacked maps index i to the i-th axis and gives an empty list when i is out of
        /// range. Segmented collects the axes whose m_iSegmentIndex matches, and gives an empty
        /// list for a negative index. Any other layout returns null.
        /// </summary>
        public IList<AxisY> GetYAxesInSegment(int segmentIndex)
        {
            if (m_axisLayout == null)
            {
                return m_listYAxes;
            }
            if (m_axisLayout.m_YAxesLayout == YAxesLayout.Layered)
            {
                return m_listYAxes;
            }
            if (m_axisLayout.m_YAxesLayout == YAxesLayout.Stacked)
            {
                List<AxisY> list = new List<AxisY>();
                if (segmentIndex >= 0)
                {
                    if (segmentIndex < (m_listYAxes != null ? m_listYAxes.Count : 0))
                    {
                        list.Add(m_listYAxes[segmentIndex]);
                    }
                }
                return list;
            }
            if (m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented)
            {
                List<AxisY> list = new List<AxisY>();
                if (m_listYAxes != null)
                {
                    foreach (AxisY yaxis in m_listYAxes)
                    {
                        if (segmentIndex >= 0 && yaxis.m_iSegmentIndex == segmentIndex)
                        {
                            list.Add(yaxis);
                        }
                    }
                }
                return list;
            }
            return null;
        }


        /// <summary>
        /// Returns the internal list itself, so callers share it with the view.
        /// </summary>
        public List<PersistentSeriesRenderingLayerBase> GetPersistentSeriesRenderingLayers()
        {
            return m_listPersistentSeriesRenderingLayers;
        }


        /// <summary>
        /// Frees the axis's own drawing data, dispatching on its runtime type; an axis that is
        /// neither AxisX nor AxisY is left alone. The private overloads below free the series bound
        /// to an axis instead. Inside this class, a call with an argument typed AxisY, or with
        /// (AxisX, bool), binds to those overloads.
        /// </summary>
        internal void FreeAxisDrawData(AxisBase axis)
        {
            if (axis is AxisY yAxis)
            {
                yAxis.FreeDrawData();
            }
            else if (axis is AxisX xAxis)
            {
                xAxis.FreeDrawData();
            }
        }

        /// <summary>
        /// Frees the drawing data of all X and Y axes and marks the chart's map data dirty so it is
        /// rebuilt.
        /// </summary>
        internal override void FreeAxesDrawData()
        {
            if (m_listYAxes != null)
            {
                foreach (var yAxis in m_listYAxes)
                {
                    yAxis.FreeDrawData();
                }
            }
            if (m_listXAxes != null)
            {
                foreach (var xAxis in m_listXAxes)
                {
                    xAxis.FreeDrawData();
                }
            }
            if (m_chart != null)
            {
                m_chart.m_bMapDataDirty = true;
            }
        }
        // The chart's device-free pass (LightningChart.OverlaysAndHighlights :41) calls this. The layer's offscreen texture fields are
        // m_iOffscreenTextureRow / m_iOffscreenTexture (LanneRen.HighLowAndLayers :862 and
        // PersistentSeriesRenderingLayerBase.RenderSeries_Internal hold them).
        internal void FreeDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason reason)
        {
            // The reason must be stored before the parameterless FreeDrawData runs, because that
            // method reads m_freeDrawDataReason. The value also stays stored for any later
            // parameterless call.
            m_freeDrawDataReason = reason;
            FreeDrawData();
            // Offscreen textures are released only when the chart's m_rd is a RenderingEngineBase.
            if (m_chart != null && m_chart.m_rd is RenderingEngineBase && m_listPersistentRenderingLayers != null)
            {
                RenderingEngineBase rendEngineBase = m_chart.m_rd as RenderingEngineBase;
                foreach (PersistentSeriesRenderingLayerBase persLayer in m_listPersistentRenderingLayers)
                {
                    // The row texture is always released, and the full offscreen texture only when
                    // the engine changed. Each index is reset to -1 after disposal, and the >= 0
                    // checks stop a second call from disposing the same texture again.
                    if (persLayer.m_iOffscreenTextureRow >= 0)
                    {
                        rendEngineBase.DisposeTexture(persLayer.m_iOffscreenTextureRow);
                        persLayer.m_iOffscreenTextureRow = -1;
                    }
                    if (reason == ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged && persLayer.m_iOffscreenTexture >= 0)
                    {
                        rendEngineBase.DisposeTexture(persLayer.m_iOffscreenTexture);
                        persLayer.m_iOffscreenTexture = -1;
                    }
                }
            }
        }

        /// <summary>
        /// Frees all this view's drawing resources in a fixed order: bar series, all series,
        /// annotations, legend boxes, zoom options, line series cursors, the data cursor and
        /// persistent modification layers. The base view's data comes last.
        /// </summary>
        internal override void FreeDrawData()
        {
            FreeBarSeriesDrawData();
            // Chart event marker resources, and the data cursor items, are freed only when the
            // engine changed.
            FreeAllSeriesDrawData(m_freeDrawDataReason == ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged);
            // Annotations and the data cursor receive the stored reason itself. The series and the
            // modification layers get only a bool derived from it.
            FreeAnnotationDrawData(m_freeDrawDataReason);
            if (m_listLegendBoxes != null)
            {
                foreach (LegendBoxXY box in m_listLegendBoxes)
                {
                    if (box != null)
                    {
                        box.FreeDrawData();
                    }
                }
            }
            if (m_zoomPanOptions != null)
            {
                m_zoomPanOptions.FreeDrawData();
            }
            if (m_listCursors != null)
            {
                foreach (LineSeriesCursor cursor in m_listCursors)
                {
                    // Disposed and then nulled, so a repeated free finds null and skips it.
                    if (cursor.m_dd != null)
                    {
                        cursor.m_dd.Dispose();
                        cursor.m_dd = null;
                    }
                }
            }
            if (this.m_dataCursor != null)
            {
                this.m_dataCursor.FreeDrawData(m_freeDrawDataReason);
            }
            // Passes true only for an engine change, matching the flag given to
            // FreeAllSeriesDrawData above.
            this.FreeAndClearPersistentSeriesRenderingModificationLayers(m_freeDrawDataReason == ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged);
            base.FreeDrawData();
        }

        /// <summary>
        /// Frees the fill resources of the zoom and zoom-out rectangles before
        /// base.FreeZoomDrawData runs; each fill is skipped when null.
        /// </summary>
        protected override void FreeZoomDrawData()
        {
            if (this.m_zoomPanOptions != null)
            {
                if (this.m_zoomPanOptions.ZoomOutRectFill != null)
                {
                    this.m_zoomPanOptions.ZoomOutRectFill.FreeDrawData();
                }
                if (this.m_zoomPanOptions.ZoomRectFill != null)
                {
                    this.m_zoomPanOptions.ZoomRectFill.FreeDrawData();
                }
            }
            base.FreeZoomDrawData();
        }
        /// <summary>
        /// Frees the drawing data of each bar series, passing false, and flags the label locator to
        /// recalculate positions.
        /// </summary>
        internal void FreeBarSeriesDrawData()
        {
            // Free bar series data.
            if (m_listBarSeries != null)
            {
                foreach (BarSeries barSeries in m_listBarSeries)
                {
                    barSeries.FreeDrawData(false);
                }
            }
            if (m_autoLabelLocator != null)
            {
                m_autoLabelLocator.m_bRecalculate = true;
            }
        }
        /// <summary>
        /// Frees the drawing data of each non-null series from GetAll2DSeries, clears the label
        /// locator's items and the moused axis titles, marks map data dirty and flags labels to
        /// recalculate. includeChartEventMarkers goes to each series. The event markers themselves
        /// always get false here. When the flag is true, the four shared multi-series drawing data
        /// objects are also disposed and their fields nulled.
        /// </summary>
        internal override void FreeAllSeriesDrawData(bool includeChartEventMarkers = false)
        {
            // Free series data.
            foreach (SeriesBaseXY series in this.GetAll2DSeries())
            {
                if (series != null)
                {
                    series.FreeDrawData(includeChartEventMarkers);
                }
            }
            if (m_autoLabelLocator != null)
            {
                if (m_autoLabelLocator.m_listItems != null)
                {
                    m_autoLabelLocator.ClearItems();
                }
            }
            // Free mark tick drawing data.
            if (m_listMousedXAxisTitles != null)
            {
                // Titles are disposed before their lists are cleared, so no item is dropped
                // without being disposed.
                foreach (var ilinedraw in this.m_listMousedXAxisTitles)
                {
                    ilinedraw.Dispose();
                }
            }
            if (m_listMousedYAxisTitles != null)
            {
                foreach (var ilinedraw in this.m_listMousedYAxisTitles)
                {
                    ilinedraw.Dispose();
                }
            }
            if (m_listMousedXAxisTitles != null)
            {
                m_listMousedXAxisTitles.Clear();
            }
            if (m_listMousedYAxisTitles != null)
            {
                m_listMousedYAxisTitles.Clear();
            }

            if (this.m_chart != null)
            {
                this.m_chart.m_bMapDataDirty = true;
            }

            if (m_autoLabelLocator != null)
            {
                m_autoLabelLocator.m_bRecalculate = true;
            }

            // Free ChartEventMarkers.
            if (m_listChartEventMarkers != null)
            {
                foreach (ChartEventMarker cem in m_listChartEventMarkers)
                {
                    cem.FreeDrawData(false);
                }
            }
            if (includeChartEventMarkers)
            {
                DrawData.DisposeAndNull(ref m_ddMultiSeriesSampleDataBlockSeries);
                DrawData.DisposeAndNull(ref m_ddMultiSeriesLiteLineSeries);
                DrawData.DisposeAndNull(ref m_ddMultiSeriesFreeformLiteLineSeries);
                DrawData.DisposeAndNull(ref m_ddLiteDigitalLineSeries);
            }
        }
        /// <summary>
        /// Passes the reason unchanged to each annotation in the list.
        /// </summary>
        internal void FreeAnnotationDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason status)
        {
            if (m_listAnnotations != null)
            {
                foreach (AnnotationXY annotationXY in m_listAnnotations)
                {
                    annotationXY.FreeDrawData(status);
                }
            }
        }

        /// <summary>
        /// Frees the drawing data of the series bound to this Y axis, not of the axis itself, then
        /// marks map data dirty and flags labels to recalculate.
        /// </summary>
        private void FreeAxisDrawData(AxisY yAxis)
        {
            foreach (SeriesBaseXY series in this.GetSeriesOfAxisY(yAxis))
            {
                series.FreeDrawData(false);
            }
            if (m_chart != null)
            {
                m_chart.m_bMapDataDirty = true;
            }
            if (m_autoLabelLocator != null)
            {
                m_autoLabelLocator.m_bRecalculate = true;
            }
        }
        /// <summary>
        /// Works like the Y version, but for an X axis. When mayContainShiftable is true, series
        /// that implement IRealtimeShiftable are skipped and keep their drawing data.
        /// </summary>
        private void FreeAxisDrawData(AxisX xAxis, bool mayContainShiftable)
        {
            foreach (SeriesBaseXY series in this.GetSeriesOfAxisX(xAxis))
            {
                if (series is IRealtimeShiftable && mayContainShiftable)
                {
                    continue;
                }
                else
                {
                    series.FreeDrawData(false);
                }
            }

            if (m_chart != null)
            {
                m_chart.m_bMapDataDirty = true;
            }
            if (m_autoLabelLocator != null)
            {
                m_autoLabelLocator.m_bRecalculate = true;
            }
        }


        /// <summary>
        /// Returns the rectangle zoom mode to use. While any view aspect ratio is active the mode
        /// is forced to HorizontalAndVertical, so a rectangle zoom acts on both axes together.
        /// Otherwise the configured mode is returned.
        /// </summary>
        protected RectangleZoomMode GetValidZoomDirection()
        {
            RectangleZoomMode rectangleZoomMode = m_zoomPanOptions.m_rectangleZoomMode;
            if (m_zoomPanOptions.m_aspectRatio.m_aspectRatio != ViewAspectRatio.Off && rectangleZoomMode
            != RectangleZoomMode.HorizontalAndVertical)
            {
                rectangleZoomMode = RectangleZoomMode.HorizontalAndVertical;
            }
            return rectangleZoomMode;
        }

        /// <summary>
        /// Collects the series whose m_axisY is this exact axis instance. A series with no Y axis
        /// yet gets SetSubNodeOwners(this) first, so this query can change series state. The list
        /// is presized to m_iPreviousSeriesCount + 4.
        /// </summary>
        [Description("Get list of series having the given Y-axis assigned.")]
        public IList<SeriesBaseXY> GetSeriesOfAxisY(AxisY axisY)
        {
            List<SeriesBaseXY> seriesGot = new ( m_iPreviousSeriesCount + 4 );
            IList<SeriesBaseXY> seriesList = this.GetAll2DSeries();
            foreach (SeriesBaseXY series in seriesList)
            {
                if (series != null)
                {
                    if (series.m_axisY == null)
                    {
                        series.SetSubNodeOwners(this);
                    }
                    if (series.m_axisY == axisY)
                    {
                        seriesGot.Add(series);
                    }
                }
            }
            return seriesGot;
        }

        /// <summary>
        /// Matches on m_axisX the same way GetSeriesOfAxisY matches on m_axisY, but starts from a
        /// list of default capacity.
        /// </summary>
        [Description("Get list of series having the given X-axis assigned.")]
        public IList<SeriesBaseXY> GetSeriesOfAxisX(AxisX axisX)
        {
            List<SeriesBaseXY> seriesGot = new ();
            IList<SeriesBaseXY> seriesList = this.GetAll2DSeries();
            foreach (SeriesBaseXY series in seriesList)
            {
                if (series != null)
                {
                    if (series.m_axisX == null)
                    {
                        series.SetSubNodeOwners(this);
                    }
                    if (series.m_axisX == axisX)
                    {
                        seriesGot.Add(series);
                    }
                }
            }
            return seriesGot;
        }

        /// <summary>
        /// m_renderDataCache is cleared whether or not disposing is true. Owned objects are
        /// disposed only when disposing is true. The modification layers, the field nulling and
        /// base.Dispose run in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (m_renderDataCache != null)
            {
                m_renderDataCache.Clear();
            }
            if (disposing)
            {
                m_drawRoundGsdi = null;
                if (this.m_listBands != null)
                {
                    m_listBands.DisposeAllAndClear();
                }
                if (this.m_listAreaSeries != null)
                {
                    m_listAreaSeries.DisposeAllAndClear();
                }
                if (this.m_listBarSeries != null)
                {
                    m_listBarSeries.DisposeAllAndClear();
                }
                if (this.m_listConstantLineSeries != null)
                {
                    m_listConstantLineSeries.DisposeAllAndClear();
                }
                if (this.m_listFreeformPointLineSeries != null)
                {
                    m_listFreeformPointLineSeries.DisposeAllAndClear();
                }
                if (this.m_listHighLowSeries != null)
                {
                    m_listHighLowSeries.DisposeAllAndClear();
                }
                if (this.m_listIntensityGridSeries != null)
                {
                    m_listIntensityGridSeries.DisposeAllAndClear();
                }
                if (this.m_listIntensityMeshSeries != null)
                {
                    m_listIntensityMeshSeries.DisposeAllAndClear();
                }
                if (this.m_listLineCollections != null)
                {
                    m_listLineCollections.DisposeAllAndClear();
                }
                if (this.m_listPointLineSeries != null)
                {
                    m_listPointLineSeries.DisposeAllAndClear();
                }
                if (this.m_listPolygonSeries != null)
                {
                    m_listPolygonSeries.DisposeAllAndClear();
                }
                if (this.m_listSampleDataBlockSeries != null)
                {
                    m_listSampleDataBlockSeries.DisposeAllAndClear();
                }
                if (this.m_listLiteLineSeries != null)
                {
                    m_listLiteLineSeries.DisposeAllAndClear();
                }
                if (this.m_listLiteFreeformLineSeries != null)
                {
                    m_listLiteFreeformLineSeries.DisposeAllAndClear();
                }
                if (this.m_listDigitalLineSeries != null)
                {
                    m_listDigitalLineSeries.DisposeAllAndClear();
                }
                if (this.m_listSampleDataSeries != null)
                {
                    m_listSampleDataSeries.DisposeAllAndClear();
                }
                if (this.m_listStockStickSeries != null)
                {
                    m_listStockStickSeries.DisposeAllAndClear();
                }
                // The lists' DisposeAllAndClear, as the lines above.
                if (this.m_listImageLayers != null)
                {
                    m_listImageLayers.DisposeAllAndClear();
                }
                if (this.m_listXAxes != null)
                {
                    m_listXAxes.DisposeAllAndClear();
                }
                if (this.m_listYAxes != null)
                {
                    m_listYAxes.DisposeAllAndClear();
                }
                if (this.m_listAnnotations != null)
                {
                    m_listAnnotations.DisposeAllAndClear();
                }
                if (this.m_zoomPanOptions != null)
                {
                    m_zoomPanOptions.Dispose();
                }
                // Map item resources are freed through m_map before the map itself is disposed, so
                // this block must stay ahead of m_map.Dispose.
                if (this.m_map != null && m_aaDrawMapAreas != null)
                {
                    foreach (MapItem[] maction in m_aaDrawMapAreas)
                    {
                        if (maction != null)
                        {
                            foreach (MapItem mapItem in maction)
                            {
                                m_map.FreeMapItemResources(mapItem);
                            }
                        }
                    }
                    m_aaDrawMapAreas = null;
                }
                if (this.m_map != null)
                {
                    m_map.Dispose();
                }
                if (this.m_listPersistentSeriesRenderingLayers != null)
                {
                    m_listPersistentSeriesRenderingLayers.DisposeAllAndClear<PersistentSeriesRenderingLayerBase>();
                }
                if (m_listLegendBoxes != null)
                {
                    m_listLegendBoxes.DisposeAllAndClear();
                }
                if (m_autoLabelLocator != null)
                {
                    m_autoLabelLocator.Dispose();
                }
                if (m_axisLayout != null)
                {
                    m_axisLayout.Dispose();
                }
                if (m_barViewOptions != null)
                {
                    m_barViewOptions.Dispose();
                }
                if (m_listBandTitles != null)
                {
                    m_listBandTitles.DisposeAllAndClear<BatchTextDrawItem>();
                }
                if (m_listChartEventMarkers != null)
                {
                    m_listChartEventMarkers.DisposeAllAndClear();
                }
                if (m_listCursors != null)
                {
                    m_listCursors.DisposeAllAndClear();
                }
                if (m_listMousedXAxisTitles != null)
                {
                    m_listMousedXAxisTitles.DisposeAllAndClear<BatchTextDrawItem>();
                }
                if (m_listMousedYAxisTitles != null)
                {
                    m_listMousedYAxisTitles.DisposeAllAndClear<BatchTextDrawItem>();
                }
                if (m_listPolygonSeriesTitles != null)
                {
                    m_listPolygonSeriesTitles.DisposeAllAndClear<BatchTextDrawItem>();
                }
                if (m_listSeriesTitles != null)
                {
                    m_listSeriesTitles.DisposeAllAndClear<BatchTextDrawItem>();
                }
                if (m_ddMultiSeriesSampleDataBlockSeries != null)
                {
                    m_ddMultiSeriesSampleDataBlockSeries.Dispose();
                }
                if (m_ddMultiSeriesLiteLineSeries != null)
                {
                    m_ddMultiSeriesLiteLineSeries.Dispose();
                }
                if (m_ddMultiSeriesFreeformLiteLineSeries != null)
                {
                    m_ddMultiSeriesFreeformLiteLineSeries.Dispose();
                }
                if (m_ddLiteDigitalLineSeries != null)
                {
                    m_ddLiteDigitalLineSeries.Dispose();
                }
                if (m_dataCursor != null)
                {
                    m_dataCursor.Dispose();
                }
            }
            // Receives disposing as its flag, the same flag FreeDrawData sets to true only for an
            // engine change.
            FreeAndClearPersistentSeriesRenderingModificationLayers(disposing);
            // Fields are nulled after disposal, so later access finds null instead of a disposed
            // object.
            this.m_listBandTitles = null;
            this.m_listMousedXAxisTitles = null;
            this.m_listMousedYAxisTitles = null;
            this.m_listPolygonSeriesTitles = null;
            this.m_autoLabelLocator = null;
            this.m_axisLayout = null;
            this.m_barViewOptions = null;
            this.m_seriesDragged = null;
            this.m_zoomedXAxis = null;
            this.m_zoomedYAxis = null;
            this.m_listLegendBoxes = null;
            this.m_map = null;
            this.m_zoomPanOptions = null;
            this.analn = null;
            this.m_listSeriesTitles = null;
            this.m_ddMultiSeriesSampleDataBlockSeries = null;
            this.m_ddMultiSeriesLiteLineSeries = null;
            this.m_ddMultiSeriesFreeformLiteLineSeries = null;
            this.m_ddLiteDigitalLineSeries = null;
            this.m_dataCursor = null;
            base.Dispose(disposing);
        }
        private static void SafelyDisposeAllItemsInIList(IList list)
        {
            if (list != null)
            {
                list.Clear();
            }
        }
        #region Deserialization.
        /// <summary>
        /// Recreates state after deserialization: empty title lists with capacity 50, a zoom range
        /// stack with capacity 10, analn set to a new luxvr, and rendering after zoom events
        /// allowed again.
        /// </summary>
        [OnDeserialized]
        private void OnDeserializedMethod(StreamingContext context)
        {
            this.m_listMousedYAxisTitles = new List<BatchTextDrawItem>(50);
            this.m_listMousedXAxisTitles = new List<BatchTextDrawItem>(50);
            this.m_listPolygonSeriesTitles = new List<BatchTextDrawItem>(50);
            this.m_listBandTitles = new List<BatchTextDrawItem>(50);
            this.m_bAllowRenderingAfterZoomEvent = true;
            this.analn = new luxvr();
            this.m_stackOfZoomAxisRanges = new Stack<List<RangeChangeInfo>>(10);
        }
        #endregion
    }
}

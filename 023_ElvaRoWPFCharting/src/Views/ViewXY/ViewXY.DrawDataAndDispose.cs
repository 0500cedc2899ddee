/*
 * Reports the vertical layout of the graph's segments, autoscales the axes, finds the series and Y
 * axes tied to a segment or axis, and releases rendering resources. The free methods cascade:
 * FreeDrawData(mode) stores its reason in m_freeDrawDataReason, and the parameterless FreeDrawData
 * reads that field to decide whether native buffers go too. Freeing series or axes sets
 * m_Chart.rjpiq and marks the auto label locator for recalculation. ZoomToFit wraps its work
 * between BeginUpdate and EndUpdateInternal. Dispose tears down every owned collection before
 * nulling the fields and calling the base.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Input;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Charting.Maps;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.TypeConverters;

namespace ElvaRo.WPF.Charting.Views.ViewXY
{
    /// <summary>
    /// Represents XY graph view.
    /// </summary>
    public partial class ViewXY : View2D
    {
        #region Public Members

        /// <summary>
        /// Builds a GraphSegmentInfo with the graph height and a top and bottom pixel for each
        /// segment, choosing the source by layout. Layered and Stacked layouts read each Y axis's
        /// cached top and height. Segmented reads the axis layout's segment list. A single segment
        /// falls back to the margin or to the first axis.
        /// </summary>
        [Description("Gets graph segment info.")]
        public GraphSegmentInfo GetGraphSegmentInfo()
        {
            GraphSegmentInfo gsi = new GraphSegmentInfo();
            // With no chart or no Y axes, the info is returned as freshly constructed. Past this
            // point m_listYAxes holds at least one axis, so indexing element 0 below is in range.
            if (m_Chart == null || m_listYAxes == null || m_listYAxes.Count < 1)
            {
                return gsi;
            }
            // These defaults apply when no axis layout object exists: a gap of 20 pixels, Layered
            // layout and gap auto-shrink on.
            int axisSegmentGap = 20;
            YAxesLayout layout = YAxesLayout.Layered;
            bool axisAutoshrinkSegmentGaps = true;
            int axisCount = 0;
            if (m_axisLayout != null)
            {
                axisSegmentGap = m_axisLayout.m_iSegmentsGap;
                layout = m_axisLayout.m_YAxesLayout;
                axisAutoshrinkSegmentGaps = m_axisLayout.m_bAutoShrinkSegmentsGap;
                if (m_axisLayout.m_listYAxisSegments != null)
                {
                    axisCount = m_axisLayout.m_listYAxisSegments.Count;
                }

            }
            // axisCount is replaced for Stacked (one per Y axis) and Layered (always 1). For
            // Segmented it keeps the layout's segment count, or 0 when there is no layout or
            // segment list.
            if (layout == YAxesLayout.Stacked)
            {
                axisCount = m_listYAxes.Count;
            }
            else if (layout == YAxesLayout.Layered)
            {
                axisCount = 1;
            }
            // A zero height in rblup means no measured area yet, so the height is derived from the
            // chart. For example, rbixc 400 with a top margin of 30 and a bottom margin of 20
            // gives 400 - 20 - 30 - 2 = 348.
            if (rblup.Height == 0.0f)
            {
                gsi.GraphHeight = m_Chart.rbixc - m_iMarginBottom - m_iMarginTop - 2;
            }
            else
            {
                gsi.GraphHeight = rblup.Height;
            }
            // The visible title border adds one pixel above the first segment.
            float view2D_TitleBorderHeight = (float)(m_tbMarginBorder.m_Visible ? 1 : 0);
            gsi.FirstSegmentTop = m_iMarginTop + view2D_TitleBorderHeight;
            //
            // Set SegmentTops and -Bottoms.
            int numOfYAxes = 0;
            // Counts the Y axes by enumerating the list; the result equals m_listYAxes.Count.
            foreach (AxisY myy in m_listYAxes)
            {
                numOfYAxes ++;
            }
            gsi.SegmentCount = 1;

            // Layered is tested first, so it produces one entry per Y axis from each axis's cached
            // top and height even though axisCount was set to 1.
            if (layout == YAxesLayout.Layered)
            {
                gsi.SegmentCount = numOfYAxes;
                gsi.SegmentTops = new float[gsi.SegmentCount];
                gsi.SegmentBottoms = new float[gsi.SegmentCount];
                for (int ax = 0; ax < gsi.SegmentCount; ax++)
                {
                    gsi.SegmentTops[ax] = m_listYAxes[ax].m_fCachedTop;
                    gsi.SegmentBottoms[ax] = gsi.SegmentTops[ax] + m_listYAxes[ax].m_fCachedHeight;
                }
            }
            else if ((layout == YAxesLayout.Segmented && axisCount <= 1) || (layout == YAxesLayout.Stacked && numOfYAxes <= 1d))
            {
                // axisCount is 0 only for Segmented without segments, and then the top comes from
                // the margins. Otherwise the first axis's cached top is used. The bottom is
                // FirstSegmentTop plus the first axis height in both cases.
                if (axisCount == 0)
                {
                    gsi.SegmentTops = new float[] { m_iMarginTop + view2D_TitleBorderHeight };
                }
                else
                {
                    gsi.SegmentTops = new float[] { m_listYAxes[0].m_fCachedTop };
                }
                gsi.SegmentBottoms = new float[] { gsi.FirstSegmentTop + m_listYAxes[0].m_fCachedHeight };
            }
            else if (layout == YAxesLayout.Stacked)
            {
                // Reached only for Stacked with two or more Y axes, because the branch above
                // handles one or none.
                float graphHeight = (float)(gsi.GraphHeight);
                if (numOfYAxes > 1)
                {
                    // spaceRest is the total gap pixels between axes: 3 axes with a gap of 20 give
                    // 2 * 20 = 40.
                    float spaceRest = (numOfYAxes - 1) * axisSegmentGap;
                    // When segments would round to 1 pixel or less, smaller gaps are tried. For
                    // example, a height of 50 with 30 axes and a gap of 20 gives (50 - 580) / 30,
                    // which is negative, so the gap is lowered step by step.
                    if (MathRoutines.RoundToInt((graphHeight - spaceRest) / numOfYAxes) <= 1 && axisAutoshrinkSegmentGaps == true)
                    {
                        // Stops at the first gap, counting down from one below the configured gap
                        // to zero, that leaves each segment more than one pixel tall.
                        for (int newGap = axisSegmentGap - 1; newGap >= 0; newGap--)
                        {
                            spaceRest = (numOfYAxes - 1) * newGap;
                            float tempSegTmp = (graphHeight - spaceRest) / numOfYAxes;
                            if (tempSegTmp > 1)
                            {
                                break;
                            }
                        }
                    }
                }

                gsi.SegmentCount = numOfYAxes;
                gsi.SegmentTops = new float[gsi.SegmentCount];
                gsi.SegmentBottoms = new float[gsi.SegmentCount];
                int lastAx = gsi.SegmentCount - 1;
                for (int ax = 0; ax <= lastAx; ax++)
                {
                    gsi.SegmentTops[ax] = m_listYAxes[ax].m_fCachedTop;
                    gsi.SegmentBottoms[ax] = gsi.SegmentTops[ax] + m_listYAxes[ax].m_fCachedHeight;
                }
            }
            else if (layout == YAxesLayout.Segmented)
            {
                // Reached only with two or more layout segments, because Segmented with one or
                // fewer is handled above. Each bottom is its segment's top plus its pixel height.
                gsi.SegmentCount = axisCount;
                gsi.SegmentTops = new float[axisCount];
                gsi.SegmentBottoms = new float[axisCount];
                for (int i = 0; i < axisCount; i++)
                {
                    gsi.SegmentTops[i] = m_axisLayout.m_listYAxisSegments[i].m_iYTop;
                    gsi.SegmentBottoms[i] = gsi.SegmentTops[i] + m_axisLayout.m_listYAxisSegments[i].m_iPixelHeight;
                }
                gsi.FirstSegmentTop = m_axisLayout.m_listYAxisSegments[0].m_iYTop;
            }
            // Whatever branch ran, the first segment top is resynced to the first array entry so
            // the two values agree.
            if (gsi.SegmentTops.Length > 0)
            {
                gsi.FirstSegmentTop = gsi.SegmentTops[0];
            }
            return gsi;
        }

        /// <summary>
        /// Autoscales by one of three paths. With a map shown, it fits the map to the map's stored
        /// bounds. With the aspect ratio off, it fits every X and Y axis independently. Otherwise
        /// it fits the chosen X and Y pair and then widens one range so the data-per-pixel ratio
        /// matches the plot area.
        /// </summary>
        [Description("View autoscale. Fits all axes so that all series data is shown.")]
        public void ZoomToFit()
        {
            if (m_Chart == null)
            {
                return;
            }

            // Opens an update batch. Every exit below, the early return included, ends it with
            // EndUpdateInternal.
            m_Chart.BeginUpdate();

            // Series draw data is dropped before fitting, with native buffers kept (false), so
            // series rebuild against the new ranges.
            FreeAllSeriesDrawData(false);
            if (m_map != null && m_map.m_mapType != global::ElvaRo.WPF.Charting.Maps.Map.MapType.Off)
            {
                double minx = m_map.m_dMinLongitude;
                double miny = m_map.m_dMinLatitude;
                double maxx = m_map.m_dMaxLongitude;
                double maxy = m_map.m_dMaxLatitude;
                m_map.rjuyl = true;
                m_map.Fit(minx, maxx, miny, maxy);
            }
            else if (m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewAspectRatio.Off)
            {
                //
                // X-axis
                //
                foreach (AxisX ax in m_listXAxes ?? Enumerable.Empty<AxisX>())
                {
                    // Axes without a parent are attached to this view before fitting.
                    if (ax.m_Parent == null)
                    {
                        ax.SetNewParent(this);
                    }
                    bool bUpdated;
                    ax.Fit(out bUpdated, false);
                }
                //
                // Y-axes
                //
                foreach (AxisY ay in m_listYAxes ?? Enumerable.Empty<AxisY>())
                {
                    bool bUpdated;
                    bool igzl = m_zoomPanOptions.m_bIgnoreZerosInLogFit;

                    if (ay.m_Parent == null)
                    {
                        ay.SetNewParent(this);
                    }
                    // The margin in pixels from the zoom options and the ignore-zeros-in-log-fit
                    // flag control the Y fit.
                    ay.DoFit(true, 0, m_zoomPanOptions.m_iViewFitYMarginPixels, out bUpdated, false, igzl, false, 0, 0);
                }
            }
            else
            {
                //
                // Zoom with aspect ratio.
                //
                AspectRatioOptions ratioOpt = m_zoomPanOptions.m_aspectRatio;
                // An out-of-range or negative axis index in the aspect ratio options cancels the
                // zoom. Closing the update here keeps the BeginUpdate above from being left open.
                if (ratioOpt.m_iXAxisIndex < 0 || m_listXAxes == null || m_listXAxes.Count <= ratioOpt.m_iXAxisIndex || ratioOpt.m_iYAxisIndex < 0 || m_listYAxes == null || m_listYAxes.Count <= ratioOpt.m_iYAxisIndex)
                {
                    global::ElvaRo.Common.InternalExtensions.InternalExtensions.EndUpdateInternal(m_Chart, true);
                    return;
                }
                AxisX ax = m_listXAxes != null ? m_listXAxes[ratioOpt.m_iXAxisIndex] : null;
                AxisY ay = m_listYAxes != null ? m_listYAxes[ratioOpt.m_iYAxisIndex] : null;
                bool bUpdated;
                bool igzl = m_zoomPanOptions.m_bIgnoreZerosInLogFit;
                // Both axes are first fitted to their data; the ranges found are then expanded
                // below.
                ax.Fit(out bUpdated, true);
                ay.DoFit(true, 0, m_zoomPanOptions.m_iViewFitYMarginPixels, out bUpdated, true, igzl, false, 0, 0);

                //
                // Calculate values.
                //

                double latForRatio = (ay.m_dMaximum + ay.m_dMinimum) / 2.0;  // Latitude for reciprocal stretch.
                // Plot width over height in pixels after margins. For example, an 800 by 400 area
                // gives 2.0.
                double aspectRatio = (double)(m_Chart.rbixd - m_iMarginLeft - m_iMarginRight) / (double)(m_Chart.rbixc - m_iMarginTop - m_iMarginBottom);
                ViewAspectRatio mar = ratioOpt.m_aspectRatio;

                // Manual multiplies the pixel ratio by the user's width-to-height factor.
                // AutoLatitude passes it through Map.NormalizeByLatitude using the Y midpoint as
                // the latitude.
                if (mar == ViewAspectRatio.Manual)
                {
                    aspectRatio = ratioOpt.m_dManualAspectRatioWH * aspectRatio;
                }
                else if (mar == ViewAspectRatio.AutoLatitude)
                {
                    aspectRatio = Map.NormalizeByLatitude(aspectRatio, latForRatio);
                }

                // Get original and destination field dimensions.
                double curRangeX = ax.m_dMaximum - ax.m_dMinimum;
                // The X midpoint, and latForRatio for Y, stay fixed while the ranges grow around
                // them.
                double curRangeY = ay.m_dMaximum - ay.m_dMinimum;
                double midX = (ax.m_dMaximum + ax.m_dMinimum) / 2.0;
                double dstRangeX = curRangeX;
                double dstRangeY = curRangeY;
                // Below 1 the field is taller than wide, so Y is stretched; otherwise X is
                // stretched. With ratio 2, X range 10 and Y range 10, X becomes 10 * 2 = 20.
                if (aspectRatio < 1d)
                {
                    // Vertical field, stretch Y axis.
                    dstRangeY = curRangeX / aspectRatio;
                }
                else
                {
                    // Horizontal field or square field, stretch X axis.
                    dstRangeX = curRangeY * aspectRatio;
                }
                // These two checks keep either range from shrinking below its fitted span, so no
                // data is cut off. With ratio 2, X range 30 and Y range 10, X would be 20. That is
                // less than 30, so X stays 30 and Y becomes 30 / 2 = 15.
                if (dstRangeY < curRangeY)
                {
                    dstRangeY = curRangeY;
                    dstRangeX = dstRangeY * aspectRatio;
                }
                if (dstRangeX < curRangeX)
                {
                    dstRangeX = curRangeX;
                    dstRangeY = dstRangeX / aspectRatio;
                }
                // Update axis.
                ax.m_dMinimum = midX - dstRangeX / 2.0;
                ax.Maximum = midX + dstRangeX / 2.0;
                ay.m_dMinimum = latForRatio - dstRangeY / 2.0;
                ay.Maximum = latForRatio + dstRangeY / 2.0;
            }
            // Label positions depend on the axis ranges just changed, so they are fully
            // recalculated before the update ends.
            if (m_autoLabelLocator != null)
            {
                m_autoLabelLocator.FullRecalculatePositions();
            }
            global::ElvaRo.Common.InternalExtensions.InternalExtensions.EndUpdateInternal(m_Chart, true);
        }
        #endregion Public Members

        #region Public (internal) methods

        /// <summary>
        /// Returns the Y axes drawn in a segment. With no layout or a Layered layout, the view's
        /// own list is returned, not a copy. Stacked maps the segment index straight to the axis
        /// index, giving at most one axis. Segmented filters by each axis's m_iSegmentIndex. A
        /// negative or out-of-range index gives an empty list, and any other layout value gives
        /// null.
        /// </summary>
        public IList<AxisY> GetYAxesInSegment(int segmentIndex)
        {
            if (m_axisLayout == null)
            {
                return m_listYAxes;
            }
            else
            {
                if (m_axisLayout.m_YAxesLayout == YAxesLayout.Layered)
                {
                    return m_listYAxes;
                }
                else if (m_axisLayout.m_YAxesLayout == YAxesLayout.Stacked)
                {
                    List<AxisY> rtAxes = new List<AxisY>();
                    if (segmentIndex >= 0)
                    {
                        if (segmentIndex < (m_listYAxes != null ? m_listYAxes.Count : 0)) rtAxes.Add(m_listYAxes[segmentIndex]);
                    }
                    return rtAxes;
                }
                else if (m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented)
                {
                    List<AxisY> YAxesInSegment = new List<AxisY>();
                    foreach (AxisY ay in m_listYAxes ?? Enumerable.Empty<AxisY>())
                    {
                        if (segmentIndex >= 0)
                        {
                            if (ay.m_iSegmentIndex == segmentIndex)
                            {
                                YAxesInSegment.Add(ay);
                            }
                        }
                    }
                    return YAxesInSegment;
                }
            }
            return null;
        }

        /// <summary>
        /// Disposes both of the triggering draw objects rblgw and rblgv on each X axis and nulls
        /// them so they are rebuilt. Axes without triggering are skipped.
        /// </summary>
        internal void FreeStaticXGridDrawData()
        {
            foreach (AxisX ax in m_listXAxes ?? Enumerable.Empty<AxisX>())
            {
                if (ax.m_triggering != null)
                {
                    ax.m_triggering.rblgw.Dispose();
                    ax.m_triggering.rblgv.Dispose();
                    ax.m_triggering.rblgw = null;
                    ax.m_triggering.rblgv = null;
                }
            }
        }

        /// <summary>
        /// Returns the view's own list, not a copy.
        /// </summary>
        public List<PersistentSeriesRenderingLayerBase> GetPersistentSeriesRenderingLayers()
        {
            return m_listPersistentRenderingLayers;
        }
        #endregion Public (internal) methods

        #region Internal or Protected Members

        /// <summary>
        /// After the base frees legend icon data, every series drops its draw data, since series
        /// are drawn alongside their legend icons.
        /// </summary>
        internal override void PendingFreeLegendBoxIconData()
        {
            base.PendingFreeLegendBoxIconData();
            foreach (SeriesBaseXY s in GetAll2DSeries())
            {
                s.FreeDrawData();
            }
        }

        /// <summary>
        /// Frees draw data only for Y and X axes; any other axis type is left alone.
        /// </summary>
        internal void rjsim(AxisBase axis)
        {
            if (axis is AxisY)
            {
                axis.FreeDrawData();
                return;
            }
            if (axis is AxisX)
            {
                axis.FreeDrawData();
                return;
            }
        }

        /// <summary>
        /// After every axis drops its draw data, m_Chart.rjpiq is set when the chart reference is
        /// valid, as the series free paths also do.
        /// </summary>
        internal override void FreeAxesDrawData()
        {
            if (m_listYAxes != null)
            {
                foreach (AxisY ay in m_listYAxes)
                {
                    ay.FreeDrawData();
                }
            }
            if (m_listXAxes != null)
            {
                foreach (AxisX ax in m_listXAxes)
                {
                    ax.FreeDrawData();
                }
            }
            if (global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
            {
                m_Chart.rjpiq = true;
            }
        }

        /// <summary>
        /// The reason must be stored before calling FreeDrawData(), which reads
        /// m_freeDrawDataReason rather than taking a parameter. Texture ids of -1 mean none held.
        /// rbeqa textures are always released, while rbfbk textures are released only when the
        /// rendering engine changed.
        /// </summary>
        internal void FreeDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason mode)
        {
            m_freeDrawDataReason = mode;
            FreeDrawData();
            if (m_Chart != null && m_Chart.m_rd is RenderingEngineBase && m_listPersistentRenderingLayers != null)
            {
                RenderingEngineBase r = m_Chart.m_rd as RenderingEngineBase;
                foreach (PersistentSeriesRenderingLayerBase ly in m_listPersistentRenderingLayers)
                {
                    if (ly.rbeqa >= 0)
                    {
                        r.DisposeTexture(ly.rbeqa);
                        ly.rbeqa = -1;
                    }
                    if (mode == ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged)
                    {
                        if (ly.rbfbk >= 0)
                        {
                            r.DisposeTexture(ly.rbfbk);
                            ly.rbfbk = -1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Frees in a fixed order: bars, all series, annotations, legend boxes, zoom options, line
        /// series cursors, data cursor, data cursor items, and the base last. Native buffers are
        /// disposed only when the stored reason is EngineChanged.
        /// </summary>
        internal override void FreeDrawData()
        {
            FreeAllBarSeriesDrawData();
            FreeAllSeriesDrawData(m_freeDrawDataReason == ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged);
            this.FreeAnnotationsDrawData(m_freeDrawDataReason);
            foreach (LegendBoxXY box in m_listLegendBoxes ?? Enumerable.Empty<LegendBoxXY>())
            {
                if (box != null)
                {
                    box.FreeDrawData();
                }
            }
            if (m_zoomPanOptions != null)
            {
                m_zoomPanOptions.FreeDrawData();
            }
            foreach (LineSeriesCursor lsc in m_listCursors ?? Enumerable.Empty<LineSeriesCursor>())
            {
                // Each cursor's m_dd is disposed and nulled so the next draw creates a new one.
                if (lsc.m_dd != null)
                {
                    lsc.m_dd.Dispose();
                    lsc.m_dd = null;
                }
            }
            if (m_dataCursor != null)
            {
                m_dataCursor.FreeDrawData(m_freeDrawDataReason);
            }
            this.DisposeDataCursorItemsDD(m_freeDrawDataReason == ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged);
            base.FreeDrawData();
        }



        /// <summary>
        /// Frees the fill draw data of both the zoom and zoom-out rectangles before the base zoom
        /// free. Each fill is null-checked on its own.
        /// </summary>
        protected override void FreeZoomDrawData()
        {
            if (m_zoomPanOptions != null)
            {
                if (m_zoomPanOptions.ZoomOutRectFill != null)
                {
                    m_zoomPanOptions.ZoomOutRectFill.FreeDrawData();
                }
                if (m_zoomPanOptions.ZoomRectFill != null)
                {
                    m_zoomPanOptions.ZoomRectFill.FreeDrawData();
                }
            }
            base.FreeZoomDrawData();
        }

        /// <summary>
        /// Bars free their draw data without native disposal. The label locator is flagged because
        /// label placement depends on bar geometry.
        /// </summary>
        internal void FreeAllBarSeriesDrawData()
        {
            foreach (BarSeries s in m_listBarSeries ?? Enumerable.Empty<BarSeries>())
            {
                s.FreeDrawData(false);
            }
            if (m_autoLabelLocator != null)
            {
                m_autoLabelLocator.m_bRecalculate = true;
            }
        }
        /// <summary>
        /// Frees draw data of every 2D series and clears the auto label items. When disposeNative
        /// is true, the four shared multi-series draw objects are also disposed and nulled;
        /// otherwise they survive for reuse.
        /// </summary>
        internal override void FreeAllSeriesDrawData(bool disposeNative = false)
        {
            //
            // Series.
            //
            foreach (SeriesBaseXY s in GetAll2DSeries())
            {
                if (s != null)
                {
                    s.FreeDrawData(disposeNative);
                }
            }
            //
            // Auto label locator.
            //
            if (m_autoLabelLocator != null && m_autoLabelLocator.m_listItems != null)
            {
                m_autoLabelLocator.ClearItems();
            }
            // Each moused title item is disposed before its list is cleared; clearing first would
            // drop the references without disposing them.
            if (m_listMousedXAxisTitles != null) foreach (global::ElvaRo.RenderingDefinitions.BatchTextDrawItem s in m_listMousedXAxisTitles) s.Dispose();
            if (m_listMousedYAxisTitles != null) foreach (global::ElvaRo.RenderingDefinitions.BatchTextDrawItem s in m_listMousedYAxisTitles) s.Dispose();
            if (m_listMousedXAxisTitles != null) m_listMousedXAxisTitles.Clear();
            if (m_listMousedYAxisTitles != null) m_listMousedYAxisTitles.Clear();
            if (m_Chart != null)
            {
                m_Chart.rjpiq = true;
            }
            if (m_autoLabelLocator != null)
            {
                m_autoLabelLocator.m_bRecalculate = true;
            }
            //
            // Free chart event markers.
            //
            foreach (ChartEventMarker cem in m_listChartEventMarkers ?? Enumerable.Empty<ChartEventMarker>())
            {
                // Event markers are freed with false, matching the non-native frees used for bars
                // and per-axis series.
                cem.FreeDrawData(false);
            }
            if (disposeNative)
            {
                global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddMultiSeriesSampleDataBlockSeries);
                global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddMultiSeriesLiteLineSeries);
                global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddMultiSeriesFreeformLiteLineSeries);
                global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddLiteDigitalLineSeries);
            }
        }

        /// <summary>
        /// Passes the free reason on to each annotation so they can decide what to release.
        /// </summary>
        internal void FreeAnnotationsDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason mode)
        {
            // Annotations.
            foreach (AnnotationXY ann in m_listAnnotations ?? Enumerable.Empty<AnnotationXY>())
            {
                ann.FreeDrawData(mode);
            }
        }

        /// <summary>
        /// Frees draw data only for series bound to the given Y axis, then sets the same chart flag
        /// and label recalculation as a full series free.
        /// </summary>
        void FreeAxisYSeriesDrawData(AxisY axisY)
        {
            foreach (SeriesBaseXY se in GetSeriesOfAxisY(axisY))
            {
                se.FreeDrawData(false);
            }
            if (global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
            {
                m_Chart.rjpiq = true;
            }
            if (m_autoLabelLocator != null)
            {
                m_autoLabelLocator.m_bRecalculate = true;
            }
        }

        /// <summary>
        /// When noCadenceShifts is true, series implementing IRealtimeShiftable keep their draw
        /// data and all other series on the axis are freed. When it is false, every series on the
        /// axis is freed.
        /// </summary>
        void FreeAxisXSeriesDrawData(AxisX axisX, bool noCadenceShifts)
        {
            foreach (SeriesBaseXY se in GetSeriesOfAxisX(axisX))
            {
                if (!(se is IRealtimeShiftable && noCadenceShifts))
                {
                    se.FreeDrawData(false);
                }
            }
            if (global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
            {
                m_Chart.rjpiq = true;
            }
            if (m_autoLabelLocator != null)
            {
                m_autoLabelLocator.m_bRecalculate = true;
            }
        }

        /// <summary>
        /// With an aspect ratio active, any single-direction rectangle zoom mode is promoted to
        /// HorizontalAndVertical, because the ratio ties the two axes together.
        /// </summary>
        protected RectangleZoomMode GetValidZoomDirection()
        {
            //
            //Check whether current zooming mode is valid (because one zoom direction has been changed), and  modify it if necessary.
            //
            RectangleZoomMode validMode = m_zoomPanOptions.m_rectangleZoomMode;
            if (m_zoomPanOptions.m_aspectRatio.m_aspectRatio != ViewAspectRatio.Off && validMode != RectangleZoomMode.HorizontalAndVertical)
            {
                validMode = RectangleZoomMode.HorizontalAndVertical;
            }

            return validMode;
        }

        /// <summary>
        /// Gets list of series that are using in the given axis.
        /// </summary> 
        [Description("Get list of series having the given Y-axis assigned.")]
        public IList<SeriesBaseXY> GetSeriesOfAxisY(AxisY axisY)
        {
            // Capacity is sized from the last series count plus 4 so the list rarely grows.
            List<SeriesBaseXY> listSeries = new List<SeriesBaseXY>(m_iPreviousSeriesCountForLegendBoxes + 4);
            foreach (SeriesBaseXY s in GetAll2DSeries())
            {
                if (s != null)
                {
                    // A series with no Y axis is attached to this view first. Calling this lookup
                    // can therefore change series state.
                    if (s.m_axisY == null)
                    {
                        s.SetNewParent(this);
                    }
                    if (s.m_axisY == axisY)
                    {
                        listSeries.Add(s);
                    }
                }
            }
            return listSeries;
        }

        /// <summary>
        /// Gets list of series that are using in the given axis.
        /// </summary> 
        [Description("Get list of series having the given X-axis assigned.")]
        public IList<SeriesBaseXY> GetSeriesOfAxisX(AxisX axisX)
        {
            // Same lookup as for Y axes but matched on m_axisX. A series missing its X axis is
            // attached to this view before the comparison.
            List<SeriesBaseXY> listSeries = new List<SeriesBaseXY>();
            foreach (SeriesBaseXY s in GetAll2DSeries())
            {
                if (s != null)
                {
                    if (s.m_axisX == null)
                    {
                        s.SetNewParent(this);
                    }
                    if (s.m_axisX == axisX)
                    {
                        listSeries.Add(s);
                    }
                }
            }
            return listSeries;
        }

        /// <summary>
        /// rblus is cleared whether or not disposing. Owned lists, axes, map items and shared draw
        /// data are disposed only when disposing is true. The fields are nulled and data cursor
        /// items released in both cases, and the base runs last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (rblus != null)
            {
                rblus.Clear();
            }
            if (disposing)
            {
                rblum = null;
                if (m_listBands != null)
                {
                    m_listBands.DisposeAllAndClear();
                }
                if (m_listAreaSeries != null)
                {
                    m_listAreaSeries.DisposeAllAndClear();
                }
                if (m_listBarSeries != null)
                {
                    m_listBarSeries.DisposeAllAndClear();
                }
                if (m_listConstantLineSeries != null)
                {
                    m_listConstantLineSeries.DisposeAllAndClear();
                }
                if (m_listFreeformPointLineSeries != null)
                {
                    m_listFreeformPointLineSeries.DisposeAllAndClear();
                }
                if (m_listHighLowSeries != null)
                {
                    m_listHighLowSeries.DisposeAllAndClear();
                }
                if (m_listIntensityGridSeries != null)
                {
                    m_listIntensityGridSeries.DisposeAllAndClear();
                }
                if (m_listIntensityMeshSeries != null)
                {
                    m_listIntensityMeshSeries.DisposeAllAndClear();
                }
                if (m_listLineCollections != null)
                {
                    m_listLineCollections.DisposeAllAndClear();
                }
                if (m_listPointLineSeries != null)
                {
                    m_listPointLineSeries.DisposeAllAndClear();
                }
                if (m_listPolygonSeries != null)
                {
                    m_listPolygonSeries.DisposeAllAndClear();
                }
                if (m_listSampleDataBlockSeries != null)
                {
                    m_listSampleDataBlockSeries.DisposeAllAndClear();
                }
                if (m_listLiteLineSeries != null)
                {
                    m_listLiteLineSeries.DisposeAllAndClear();
                }
                if (m_listLiteFreeformLineSeries != null)
                {
                    m_listLiteFreeformLineSeries.DisposeAllAndClear();
                }
                if (m_listDigitalLineSeries != null)
                {
                    m_listDigitalLineSeries.DisposeAllAndClear();
                }
                if (m_listSampleDataSeries != null)
                {
                    m_listSampleDataSeries.DisposeAllAndClear();
                }
                if (m_listStockStickSeries != null)
                {
                    m_listStockStickSeries.DisposeAllAndClear();
                }
                if (m_listImageLayers != null)
                {
                    m_listImageLayers.DisposeAllAndClear();
                }
                if (m_listXAxes != null)
                {
                    m_listXAxes.DisposeAllAndClear();
                }
                if (m_listYAxes != null)
                {
                    m_listYAxes.DisposeAllAndClear();
                }
                if (m_listAnnotations != null)
                {
                    m_listAnnotations.DisposeAllAndClear();
                }
                if (m_zoomPanOptions != null)
                {
                    m_zoomPanOptions.Dispose();
                }
                // Map item resources are freed through m_map, so this must run before m_map is
                // disposed just below.
                if (m_map != null && m_aaDrawMapAreas != null)
                {
                    foreach (MapItem[] lcolor in m_aaDrawMapAreas)
                    {
                        if (lcolor != null)
                        {
                            foreach (MapItem item in lcolor)
                            {
                                m_map.FreeMapItemResources(item);
                            }
                        }
                    }
                    m_aaDrawMapAreas = null;
                }
                if (m_map != null)
                {
                    m_map.Dispose();
                }
                if (m_listPersistentRenderingLayers != null)
                {
                    // Persistent rendering layers are disposed through a helper that, by its name,
                    // walks a copy of the list before clearing it.
                    global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllThroughCopyAndClearInt(m_listPersistentRenderingLayers);
                }
                m_listLegendBoxes.DisposeAllAndClear();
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
                    m_listBandTitles.DisposeAllAndClear();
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
                    m_listMousedXAxisTitles.DisposeAllAndClear();
                }
                if (m_listMousedYAxisTitles != null)
                {
                    m_listMousedYAxisTitles.DisposeAllAndClear();
                }
                if (m_listPolygonSeriesTitles != null)
                {
                    m_listPolygonSeriesTitles.DisposeAllAndClear();
                }
                if (m_listGraphSurfaces != null)
                {
                    m_listGraphSurfaces.DisposeAllAndClear();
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
                if (m_listImageLayers != null)
                {
                    m_listImageLayers.DisposeAllAndClear();
                }
            }
            // Passing disposing lets the data cursor items decide whether native parts are
            // disposed as well.
            this.DisposeDataCursorItemsDD(disposing);
            m_listBandTitles = null;
            m_listMousedXAxisTitles = null;
            m_listMousedYAxisTitles = null;
            m_listPolygonSeriesTitles = null;
            m_autoLabelLocator = null;
            m_axisLayout = null;
            m_barViewOptions = null;
            m_seriesDragged = null;
            m_zoomedXAxis = null;
            m_zoomedYAxis = null;
            m_listLegendBoxes = null;
            m_map = null;
            m_zoomPanOptions = null;
            m_zoomingInfo = null;
            m_listGraphSurfaces = null;
            m_ddMultiSeriesSampleDataBlockSeries = null;
            m_ddMultiSeriesLiteLineSeries = null;
            m_ddMultiSeriesFreeformLiteLineSeries = null;
            m_ddLiteDigitalLineSeries = null;
            m_dataCursor = null;
            m_listImageLayers = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Clears a list, tolerating null.
        /// </summary>
        private static void ClearList(IList list)
        {
            if (list != null)
            {
                list.Clear();
            }
        }

        /// <summary>
        /// Runs after deserialization and gives the title lists, zoom info and the rjsey stack
        /// fresh instances. Title lists start at capacity 50 and the stack at 10, so later draw and
        /// free code finds non-null collections. rjsev is set to true.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            m_listPolygonSeriesTitles = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>(50);
            m_listMousedYAxisTitles = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>(50);
            m_listMousedXAxisTitles = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>(50);
            m_listBandTitles = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>(50);
            rjsev = true;
            m_zoomingInfo = new ZoomingInfo();
            rjsey = new Stack<List<RangeChangeInfo>>(10);
        }
        #endregion Internal or Protected Members
    }
}

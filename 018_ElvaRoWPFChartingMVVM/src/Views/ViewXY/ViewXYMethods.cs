using System;
using ElvaRo.Common.InternalExtensions;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    public partial class ViewXY : View2D
    {

        /// <summary>
        /// Zooms out the view, restoring range change from 
        /// the history stack
        /// </summary>
        public void ZoomOutPopFromStack()
        {
            if (m_stackOfZoomAxisRanges.Count > 0)
            {
                List<RangeChangeInfo> info = m_stackOfZoomAxisRanges.Pop();
                // An empty history entry is still popped, but it causes no update and no
                // zoom-ended event.
                if (info.Count > 0)
                {
                    lock (m_chart.m_renderingStateLock)
                    {
                        // The UI update lock counter is raised under the render context lock so
                        // that restoring several axes shows up as one change. It must be lowered
                        // again on every path, which is why the decrement below mirrors this
                        // block.
                        ++m_chart.m_iBeginEndUpdateCount;
                    }
                    foreach (RangeChangeInfo i in info)
                    {
                        // Only the assigned limits are restored here. The following updates turn
                        // them into effective ranges and may correct them.
                        i.Axis.m_dBeforeZoomMin = i.OldMin;
                        i.Axis.m_dBeforeZoomMax = i.OldMax;
                    }
                    RaiseBeforeZoomingEvents(m_listXAxes, m_listYAxes, false, false);
                    if (!m_bCancelZooming)
                    {
                        // Copies of the axis lists are passed, so the range correction works on a
                        // snapshot rather than the live collections.
                        ApplyZoomedRanges(
                            (m_listXAxes != null) ? new List<AxisX>(m_listXAxes) : null,
                            (m_listYAxes != null) ? new List<AxisY>(m_listYAxes) : null);
                        RaiseAfterZoomingEvents();
                    }
                    lock (m_chart.m_renderingStateLock)
                    {
                        --m_chart.m_iBeginEndUpdateCount;
                    }
                    if (!m_bCancelZooming && m_bAllowRenderingAfterZoomEvent)
                    {
                        ChildPropertyChanged(this, this, InvalidateFlags.None, "");
                    }
                }
            }
        }



        /// <summary>
        /// Returns the text representation of the view.
        /// </summary>
        /// <returns>Text representation of the view.</returns>
        public override string ToString()
        {
            return "Editing exception usage";
        }





        #region Utilities for assure the axes for 2D series
        /// <summary>
        /// Helps to locate and assign valid axis reference to 
        /// <see cref="SeriesBaseXY.XAxis"/> and <see cref="SeriesBaseXY.YAxis"/>
        /// </summary>
        /// <typeparam name="TAxis">The generic type is applied to <see cref="AxisX"/> or <see cref="AxisY"/></typeparam>
        /// <param name="ilist">The list of collection of either <see cref="AxisX"/> or <see cref="AxisY"/></param>
        /// <param name="series">The series which axis property is would like to set</param>
        /// <param name="axis">In/out reference to either <see cref="AxisX"/> or <see cref="AxisY"/> 
        /// axis reference type is resolved by generic type <typeparamref name="TAxis"/>. 
        /// The reference should be used as only in/out meaning that caller should use its 
        /// own member field of the series instance and not assign the value directly from a property.</param>
        /// <param name="iIndex">In/out reference to the index of the axis. This should be a reference
        /// to either <see cref="SeriesBaseXY.AssignXAxisIndex"/> or <see cref="SeriesBaseXY.AssignYAxisIndex"/> 
        /// as the functionality is depending on the target axis. The value is used to find an axis
        /// for <paramref name="series"/> and cast at the same.This reference should be used as only in/out 
        /// meaning that caller should use its own member field of the series instance and not assign the 
        /// value directly from a property.</param>
        /// <returns>True, if <paramref name="series"/> is assigned with axis reference.</returns>
        private bool GetAxisLocation<TAxis>(IList<TAxis> ilist, SeriesBaseXY series, 
            ref TAxis axis, ref int iIndex) where TAxis : AxisXYBase
        {
            if (ilist == null || ilist.Count == 0 || series == null)
                return false;
            int iCount = ilist.Count;
            // check null and if index is valid, then assign to axis
            if (axis == null && 0 <= iIndex && iIndex < iCount)
            {
                axis = ilist[iIndex];
                return true;
            }
            // look either the axis index or axis by index
            if (axis != null)
            {
                // both not null, then correct index value or invoke property
                if (0 <= iIndex)
                {
                    iIndex = ilist.IndexOf(axis);
                    // force index value to axis relation
                    if (axis is AxisX)
                    {
                        series.SetCurrentValue(
                            SeriesBaseXY.AssignXAxisIndexProperty, iIndex);
                    }
                    else if (axis is AxisY)
                    {
                        series.SetCurrentValue(
                            SeriesBaseXY.AssignYAxisIndexProperty, iIndex);
                    }
                    if (0 <= iIndex)
                        return true;
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Update both axis references (both <see cref="SeriesBaseXY.XAxis"/> 
        /// and <see cref="SeriesBaseXY.YAxis"/>) and True, if either axis is updated.
        /// Update follows the same principle as stated in
        /// <see cref="GetAxisLocation{TAxis}(IList{TAxis}, SeriesBaseXY, ref TAxis, ref int)"/>.
        /// </summary>
        /// <returns>True, if either axis was assigned.</returns>
        internal bool GetAllAxesLocation()
        {
            // The result is OR-ed and not short-circuited, so every series is visited even after
            // one reports an assignment.
            bool bFoundAxis = false;
            foreach (SeriesBaseXY series in this.GetAll2DSeries())
            {
                bFoundAxis |= GetXAxisLocation(series);
                bFoundAxis |= GetYAxisLocation(series);
            }
            return bFoundAxis;
        }
        /// <summary>
        /// Update all X axes references and return true if any of them was updated.
        /// Update follows the same principle as stated in
        /// <see cref="GetAxisLocation{TAxis}(IList{TAxis}, SeriesBaseXY, ref TAxis, ref int)"/>.
        /// </summary>
        /// <returns>True, if any X axis reference was assigned.</returns>
        internal bool GetAllXAxesLocation()
        {
            bool bFoundAxis = false;
            foreach (SeriesBaseXY series in this.GetAll2DSeries())
            {
                bFoundAxis |= GetXAxisLocation(series);
            }
            return bFoundAxis;
        }

        /// <summary>
        /// Update all Y axes references and return true if any of them was updated.
        /// Update follows the same principle as stated in
        /// <see cref="GetAxisLocation{TAxis}(IList{TAxis}, SeriesBaseXY, ref TAxis, ref int)"/>.
        /// </summary>
        /// <returns>True, if any Y axis reference was assigned.</returns>
        internal bool GetAllYAxesLocation()
        {
            bool bFoundAxis = false;
            foreach (SeriesBaseXY series in this.GetAll2DSeries())
            {
                bFoundAxis |= GetYAxisLocation(series);
            }
            return bFoundAxis;
        }

        /// <summary>
        /// Helps to locate and assign valid axis reference to 
        /// <see cref="SeriesBaseXY.XAxis"/>
        /// </summary>
        /// <param name="series">The series which axis property is would like to set</param>
        /// <returns>True, if <paramref name="series"/> is assigned with axis reference.</returns>
        internal bool GetXAxisLocation(SeriesBaseXY series)
        {
            return GetAxisLocation<AxisX>(m_listXAxes, series,
                ref series.m_axisX, ref series.m_iAssignXAxisIndex);
        }
        /// <summary>
        /// Helps to locate and assign valid axis reference to 
        /// <see cref="SeriesBaseXY.YAxis"/>
        /// </summary>
        /// <param name="series">The series which axis property is would like to set</param>
        /// <returns>True, if <paramref name="series"/> is assigned with axis reference.</returns>
        internal bool GetYAxisLocation(SeriesBaseXY series)
        {
            return GetAxisLocation<AxisY>(m_listYAxes, series,
                ref series.m_axisY, ref series.m_iAssignYAxisIndex);
        }
        #endregion

        #region Updating of axes layout internal functionality



        /// <summary>
        /// Updates the segment of all <see cref="AxisY"/> items when
        /// <see cref="XYViewAxisLayout.m_YAxesLayout"/> == <see cref="YAxesLayout.Segmented"/>
        /// </summary>
        /// <returns>-1, nothing was updated.
        /// 0..n where 0 is the first unmatched axis <see cref="AxisY.SegmentIndex"/> with 
        /// a segment that has to be updated. n is the axis index of 
        /// <see cref="ViewXY.m_listYAxes"/>.
        /// </returns>
        internal int UpdateYAxesSegments()
        {
            int iYAxesCount = (m_listYAxes != null) ? m_listYAxes.Count : 0;
            if (iYAxesCount <= 0)
                return -1;
            if (this.m_axisLayout.m_YAxesLayout != YAxesLayout.Segmented)
                return -1;

            IList<YAxisSegment> segments = this.m_axisLayout.m_listYAxisSegments;
            int ySegments = segments.Count;
            if (ySegments <= 0)
                return -1;
            
            // we have at least one segment
            int iFirstUnmatched = -1;
            for (int i = 0; i < iYAxesCount; i++)
            {
                AxisY yAxis = m_listYAxes[i];
                if (yAxis != null)
                {
                    int iIndex = -1;
                    if (yAxis.m_segment != null)
                    {
                        // A segment reference that is still in the list wins over the stored
                        // index, and the index and its property are synced to it. A reference that
                        // is no longer present is dropped, and the stored index is tried instead.
                        iIndex = segments.IndexOf(yAxis.m_segment);
                        if (0 <= iIndex)
                        {
                            if (yAxis.m_iSegmentIndex == iIndex)
                                continue;
                            yAxis.m_iSegmentIndex = iIndex;
                            yAxis.SetCurrentValue(AxisY.SegmentIndexProperty, yAxis.m_iSegmentIndex);
                            continue;
                        }
                        else
                            yAxis.m_segment = null;
                    }
                    // If the stored index is out of range and there is no valid reference, the
                    // axis keeps no segment. The returned value is then the last such axis index,
                    // not the first.
                    if (0 <= yAxis.m_iSegmentIndex && yAxis.m_iSegmentIndex < ySegments)
                    {
                        yAxis.m_segment = segments[yAxis.m_iSegmentIndex];
                        iIndex = yAxis.m_iSegmentIndex;
                    }
                    if (iIndex < 0)
                        iFirstUnmatched = i;
                }
            }
            return iFirstUnmatched;
        }

        /// <summary>
        /// Update the current <see cref="ViewXY.m_listAnnotations"/>'s <see cref="AxisY"/> instances based on 
        /// current <see cref="ViewXY.m_listYAxes"/>.
        /// This ensures that annotation instance's assigned Y axis index in
        /// <see cref="AnnotationXY"/> instances corresponds the same marked axis within 
        /// <see cref="ViewXY.m_listYAxes"/>. This functionality comes in handy when some Axis 
        /// instances are added or removed from <see cref="ViewXY.m_listYAxes"/>. 
        /// </summary>
        internal void UpdateAnnotationsAxisYValues()
        {
            IList<AxisY> listY = this.m_listYAxes;
            if (listY != null)
            {
                if (listY.Count > 0)
                {
                    // An annotation axis is resolved purely by its stored index, so adding or
                    // removing Y axes moves the annotation onto whichever axis now holds that
                    // position.
                    foreach (AnnotationXY annotation in ((System.Collections.Generic.IList<AnnotationXY>)m_listAnnotations) ?? Array.Empty<AnnotationXY>())
                    {
                        int iIndex = annotation.m_iAssignYAxisIndex;
                        if (0 <= iIndex && iIndex < listY.Count)
                            annotation.m_axisY = listY[iIndex];
                        else
                            annotation.m_axisY = null; // force require re-acquire
                    }
                }
                // otherwise: view has been modified 
                // to not to have _any_ axes
                else

                    foreach (AnnotationXY annotation in ((System.Collections.Generic.IList<AnnotationXY>)m_listAnnotations) ?? Array.Empty<AnnotationXY>())
                        annotation.m_axisY = null; // force require re-acquire
            }
            else
                foreach (AnnotationXY annotation in ((System.Collections.Generic.IList<AnnotationXY>)m_listAnnotations) ?? Array.Empty<AnnotationXY>())
                    annotation.m_axisY = null; // force require re-acquire
        }



        /// <summary>
        /// Calculates text bounds for specific font using graphics' MeasureText function.
        /// Measurements are precise (and expensive) because of differences in font pixel offsets;
        /// the truncated height of the text might visually differ in rendering. 
        /// You should cache the instance of the result if there's no increased need to re-measure 
        /// text all the time.
        /// </summary>
        /// <param name="text">Text to measure</param>
        /// <param name="font">Font for the measurement</param>
        /// <returns>Measured text dimensions</returns>
        public PointInt MeasureText(string text, WpfFont font)
        {
            if (m_chart == null)
                return new PointInt(0, 0);
            return m_chart.MeasureText(text, font);
        }
        #endregion

        #region Internal helper methods
        internal override void anbcg()
        {
            base.anbcg();
            // A non-negative value means a logo texture is held. The texture is reset after each
            // render so that it is recreated later.
            if (m_chart != null && m_map != null && m_map.m_surfaceGeometry >= 0)
            {
                m_chart.DisposeTexture(ref m_map.m_surfaceGeometry);
            }
            // force the intensity grid series dirty
            if (m_listIntensityGridSeries != null &&
                m_listIntensityGridSeries.Count > 0)
            {
                foreach(IntensityGridSeries ig in m_listIntensityGridSeries)
                {
                    if (ig != null)
                    {
                        // The native point buffers are freed and the point count is set to -1, so
                        // the intensity grid data is rebuilt on the next use.
                        global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref ig.m_ddPixelMap0);
                        global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref ig.m_ddPixelMap1);
                        ig.m_iLastTexture = -1;
                    }
                }
            }
            // notify annotations to re-acquire texture control id if necessary
            foreach (AnnotationXY annotation in ((System.Collections.Generic.IList<AnnotationXY>)m_listAnnotations) ?? Array.Empty<AnnotationXY>())
            {
                if (annotation.m_fill != null && annotation.m_fill.m_bitmapFill != null)
                {
                    annotation.m_fill.m_bitmapFill.FreeResources();
                }
            }
            // notify axis titles to re-acquire texture control id if necessary
            foreach (AxisX axis in ((System.Collections.Generic.IList<AxisX>)m_listXAxes) ?? Array.Empty<AxisX>())
            {
                if (axis.m_title != null && axis.m_title.m_fill != null 
                    && axis.m_title.m_fill.m_bitmapFill != null)
                {
                    axis.m_title.m_fill.m_bitmapFill.FreeResources();
                }
            }
            foreach (AxisY axis in ((System.Collections.Generic.IList<AxisY>)m_listYAxes) ?? Array.Empty<AxisY>())
            {
                if (axis.m_title != null && axis.m_title.m_fill != null 
                    && axis.m_title.m_fill.m_bitmapFill != null)
                {
                    axis.m_title.m_fill.m_bitmapFill.FreeResources();
                }
            }
            // notify bands background to re-acquire texture control id if necessary
            foreach (Band band in ((System.Collections.Generic.IList<Band>)m_listBands) ?? Array.Empty<Band>())
            {
                if (band.m_fill != null && band.m_fill.m_bitmapFill != null)
                {
                    band.m_fill.m_bitmapFill.FreeResources();
                }
                if (band.m_title != null && band.m_title.m_fill != null 
                    && band.m_title.m_fill.m_bitmapFill != null)
                {
                    band.m_title.m_fill.m_bitmapFill.FreeResources();
                }
            }
            foreach (ChartEventMarker marker in ((System.Collections.Generic.IList<ChartEventMarker>)m_listChartEventMarkers) ?? Array.Empty<ChartEventMarker>())
            {
                if (marker.m_symbol != null)
                {
                    // notify event marker symbols to re-acquire texture control id if necessary
                    marker.m_symbol.DeleteBitmaps();
                }
            }
            foreach (AreaSeries area in ((System.Collections.Generic.IList<AreaSeries>)m_listAreaSeries) ?? Array.Empty<AreaSeries>())
            {
                if (area.m_title != null && area.m_title.m_fill != null 
                    && area.m_title.m_fill.m_bitmapFill != null)
                {
                    area.m_title.m_fill.m_bitmapFill.FreeResources();
                }
            }
            foreach (BarSeries bar in ((System.Collections.Generic.IList<BarSeries>)m_listBarSeries) ?? Array.Empty<BarSeries>())
            {
                // notify bar background to re-acquire texture control id if necessary
                if (bar.m_fill != null && bar.m_fill.m_bitmapFill != null)
                {
                    bar.m_fill.m_bitmapFill.FreeResources();
                }
                if (bar.m_title != null && bar.m_title.m_fill != null 
                    && bar.m_title.m_fill.m_bitmapFill != null)
                {
                    bar.m_title.m_fill.m_bitmapFill.FreeResources();
                }
            }
            foreach (ConstantLine data in ((System.Collections.Generic.IList<ConstantLine>)m_listConstantLineSeries) ?? Array.Empty<ConstantLine>())
            {
                if (data.m_title != null && data.m_title.m_fill != null 
                    && data.m_title.m_fill.m_bitmapFill != null)
                {
                    data.m_title.m_fill.m_bitmapFill.FreeResources();
                }
            }
            foreach (FreeformPointLineSeries data in ((System.Collections.Generic.IList<FreeformPointLineSeries>)m_listFreeformPointLineSeries) ?? Array.Empty<FreeformPointLineSeries>())
            {
                if (data.m_title != null && data.m_title.m_fill != null 
                    && data.m_title.m_fill.m_bitmapFill != null)
                {
                    data.m_title.m_fill.m_bitmapFill.FreeResources();
                }
            }
            foreach (HighLowSeries data in ((System.Collections.Generic.IList<HighLowSeries>)m_listHighLowSeries) ?? Array.Empty<HighLowSeries>())
            {
                if (data.m_title != null && data.m_title.m_fill != null 
                    && data.m_title.m_fill.m_bitmapFill != null)
                {
                    data.m_title.m_fill.m_bitmapFill.FreeResources();
                }
            }
            foreach (IntensityGridSeries data in ((System.Collections.Generic.IList<IntensityGridSeries>)m_listIntensityGridSeries) ?? Array.Empty<IntensityGridSeries>())
            {
                if (data.m_title != null && data.m_title.m_fill != null 
                    && data.m_title.m_fill.m_bitmapFill != null)
                {
                    data.m_title.m_fill.m_bitmapFill.FreeResources();
                }
            }
            foreach (IntensityMeshSeries data in ((System.Collections.Generic.IList<IntensityMeshSeries>)m_listIntensityMeshSeries) ?? Array.Empty<IntensityMeshSeries>())
            {
                if (data.m_title != null && data.m_title.m_fill != null 
                    && data.m_title.m_fill.m_bitmapFill != null)
                {
                    data.m_title.m_fill.m_bitmapFill.FreeResources();
                }
            }
            foreach (LineCollection data in ((System.Collections.Generic.IList<LineCollection>)m_listLineCollections) ?? Array.Empty<LineCollection>())
            {
                if (data.m_title != null && data.m_title.m_fill != null 
                    && data.m_title.m_fill.m_bitmapFill != null)
                {
                    data.m_title.m_fill.m_bitmapFill.FreeResources();
                }
            }
            foreach (PointLineSeries data in ((System.Collections.Generic.IList<PointLineSeries>)m_listPointLineSeries) ?? Array.Empty<PointLineSeries>())
            {
                if (data.m_title != null && data.m_title.m_fill != null 
                    && data.m_title.m_fill.m_bitmapFill != null)
                {
                    data.m_title.m_fill.m_bitmapFill.FreeResources();
                }
            }
            foreach (PolygonSeries data in ((System.Collections.Generic.IList<PolygonSeries>)m_listPolygonSeries) ?? Array.Empty<PolygonSeries>())
            {
                if (data.m_fill != null && data.m_fill.m_bitmapFill != null)
                {
                    // notify polygon background to re-acquire texture control id if necessary
                    data.m_fill.m_bitmapFill.FreeResources();
                }
                if (data.m_title != null && data.m_title.m_fill != null 
                    && data.m_title.m_fill.m_bitmapFill != null)
                {
                    data.m_title.m_fill.m_bitmapFill.FreeResources();
                }
            }
            foreach (SampleDataSeries data in ((System.Collections.Generic.IList<SampleDataSeries>)m_listSampleDataSeries) ?? Array.Empty<SampleDataSeries>())
            {
                if (data.m_title != null && data.m_title.m_fill != null 
                    && data.m_title.m_fill.m_bitmapFill != null)
                {
                    data.m_title.m_fill.m_bitmapFill.FreeResources();
                }
            }
            foreach (StockSeries data in ((System.Collections.Generic.IList<StockSeries>)m_listStockStickSeries) ?? Array.Empty<StockSeries>())
            {
                if (data.m_title != null && data.m_title.m_fill != null 
                    && data.m_title.m_fill.m_bitmapFill != null)
                {
                    data.m_title.m_fill.m_bitmapFill.FreeResources();
                }
            }
        }
        internal override void SizeChanged(int _iWidth, int _iHeight)
        {
            base.SizeChanged(_iWidth, _iHeight);
            // Only a width change marks these series dirty. A height-only change just updates the
            // stored size.
            if (m_rectAllSeriesRangePixelsForVerticalTitles.Width != _iWidth)
            {
                if (m_listLiteFreeformLineSeries != null)
                {
                    foreach (LiteFreeformLineSeries lite in m_listLiteFreeformLineSeries)
                    {
                        // A point count of -1 marks the series as needing its points rebuilt.
                        lite.m_iLinePreviousUpdateLastSampleIndex = -1; // force dirty
                    }
                }
                if (m_listLiteLineSeries != null)
                {
                    foreach (LiteLineSeries lite in m_listLiteLineSeries)
                    {
                        lite.m_iLinePreviousUpdateLastSampleIndex = -1; // force dirty
                    }
                }
                if (m_listSampleDataBlockSeries != null)
                {
                    foreach (SampleDataBlockSeries lite in m_listSampleDataBlockSeries)
                    {
                        lite.m_iLinePreviousUpdateLastSampleIndex = -1; // force dirty
                    }
                }
            }
            m_rectAllSeriesRangePixelsForVerticalTitles.Width = _iWidth;
            m_rectAllSeriesRangePixelsForVerticalTitles.Height = _iHeight;
        }
        internal bool CalculateAxesXYBounds()
        {
            // The render context may be created lazily by the template hook. At design time it can
            // still be missing after that call, so both checks are needed.
            if (m_chart == null)
            {
                SetSubNodeOwners(this);
            }
            // It may not exist at design-time
            if (m_chart == null)
            {
                return false;
            }
            YAxesLayout oYAxesLayout = YAxesLayout.Layered;
            int iGap = 0;
            if (m_axisLayout != null)
            {
                oYAxesLayout = m_axisLayout.m_YAxesLayout;
                iGap = m_axisLayout.m_iSegmentsGap;
                // Segmented layout delegates entirely to the axis layout object, so the Layered
                // and Stacked code below never sees that mode.
                if (oYAxesLayout == YAxesLayout.Segmented)
                {
                    return m_axisLayout.AutoSetGaps(this);
                }
            }
            // i is the index of the last Y axis, which gets special handling in the stacked
            // layout. A negative value means there are no Y axes and there is nothing to lay out.
            int i = this.m_listYAxes.Count - 1;
            // With automatic legend spacing, the per-axis spacing arrays must already exist,
            // because they are indexed below. Until they do, the layout is skipped and no change
            // is reported.
            if (i < 0 || (m_bAutoSpaceLegendBoxes &&
                m_chart.m_legendBoxLayoutCalculator.m_afMaxGraphTopLegendBoxHeights == null))
            {
                return false;
            }
            // Two pixels are reserved, matching the one-pixel offset from the top margin added to
            // iPos and the one pixel kept above the bottom margin in the last-chunk calculation.
            // The height is kept at least 1 so the layout never works with zero or negative space.
            float fAvailableHeight = m_chart.m_iClientSizeH -
                m_iMarginTop - m_iMarginBottom - 2;
            if (fAvailableHeight < 1.0)
            {
                fAvailableHeight = 1;
            }
            float fHeightTotal = fAvailableHeight;
            int iPos = m_iMarginTop + 1;
            bool bChanges = false;
            switch (oYAxesLayout)
            {
                case YAxesLayout.Layered:
                    {
                        // space around note
                        if (m_bAutoSpaceLegendBoxes)
                        {
                            // In the layered layout every axis shares the same area, so only the
                            // first entry of the spacing arrays applies.
                            fAvailableHeight -= m_chart.m_legendBoxLayoutCalculator.m_afMaxGraphTopLegendBoxHeights[0];
                            fAvailableHeight -= m_chart.m_legendBoxLayoutCalculator.m_afMaxGraphBottomLegendBoxHeights[0];
                            iPos += (int)m_chart.m_legendBoxLayoutCalculator.m_afMaxGraphTopLegendBoxHeights[0];
                        }
                        for (int index = 0; index < m_listYAxes.Count; index++)
                        {
                            if (m_listYAxes[index] != null)
                            {
                                bChanges |= m_listYAxes[index].m_fCachedTop != iPos;
                                bChanges |= m_listYAxes[index].m_fCachedHeight != fAvailableHeight;
                                m_listYAxes[index].m_fCachedTop = iPos;
                                m_listYAxes[index].m_fCachedHeight = fAvailableHeight;
                                m_listYAxes[index].m_bCachedTopAndHeight = true;
                            }
                        }
                    }
                    break;

                case YAxesLayout.Stacked:
                    {
                        // A stacked layout of i+1 axes has i gaps between them. For example, 4
                        // axes with a gap of 10 remove 30 pixels before the rest is divided.
                        fAvailableHeight -= i * iGap;
                        if (m_bAutoSpaceLegendBoxes)
                        {
                            for (int ut = 0; ut <= i; ut++)
                            {
                                fAvailableHeight -= m_chart.m_legendBoxLayoutCalculator.m_afMaxGraphTopLegendBoxHeights[ut];
                                fAvailableHeight -= m_chart.m_legendBoxLayoutCalculator.m_afMaxGraphBottomLegendBoxHeights[ut];
                            }
                        }
                        fAvailableHeight = fAvailableHeight / m_listYAxes.Count;
                        // correction: whole logic halts if the available height is in the negative; 
                        // thus, the height could remain at the last value and no updates are made - 
                        // likely causing a crash, if too many axes fill the view. Here,we force the 
                        // layout down to remain all axes visible and eliminate all in-between gaps
                        // (stacked axes are otherwise not possible). Moreover, we emit an event so 
                        // that the user may edit axis title font (or specifically any setting that 
                        // could make each axis rect smaller).
                        if (fAvailableHeight < 1.0)
                        {
                            // fHeightTotal was captured before any gap or spacing deductions, so
                            // this division ignores both of them.
                            fAvailableHeight = fHeightTotal / m_listYAxes.Count;
                            iGap = 0;
                            // emit an event that one should use to correct the font of the view...
                            if (YAxisGapChanged != null)
                            {
                                YAxisGapChangedEventArgs reduced_args = new YAxisGapChangedEventArgs();
                                reduced_args.AveragedHeight = fAvailableHeight;
                                YAxisGapChanged(this, reduced_args);
                            }
                        }
                        // Each non-last axis gets its height truncated to whole pixels;
                        // fChunkExactly keeps the unrounded step (height plus gap) so the drift
                        // between the exact and the truncated running total can be measured on
                        // each pass.
                        float fChunkExactly = (float)(fAvailableHeight + iGap);
                        fAvailableHeight = (int)(fAvailableHeight);
                        float fUnchangedChunk = fAvailableHeight;
                        float fTotal = 0.0f;
                        for (int index = 0; index < i; index++)
                        {
                            if (m_bAutoSpaceLegendBoxes)
                            {
                                iPos += (int)m_chart.m_legendBoxLayoutCalculator.m_afMaxGraphTopLegendBoxHeights[index];
                            }
                            // When the exact position has run more than one pixel ahead of the
                            // truncated running total, this axis gets one extra pixel. For
                            // example, with an exact chunk of 100.6 and truncated height 100,
                            // index 2 has an exact position of 201.2 against a total of 200, so it
                            // gets 101.
                            if (1.0 < (fChunkExactly * index - fTotal))
                            {
                                fAvailableHeight = fUnchangedChunk + 1;
                            }
                            else
                            {
                                fAvailableHeight = fUnchangedChunk;
                            }
                            bChanges |= m_listYAxes[index].m_fCachedTop != iPos;
                            bChanges |= m_listYAxes[index].m_fCachedHeight != fAvailableHeight;
                            // bChanges accumulates across the loop, so once any earlier axis has
                            // changed, every later axis is rewritten as well, even if its own
                            // values are unchanged.
                            if (bChanges)
                            {
                                m_listYAxes[index].m_fCachedTop = iPos;
                                m_listYAxes[index].m_fCachedHeight = fAvailableHeight;
                            }
                            iPos += (int)fAvailableHeight + iGap;
                            fTotal += (fAvailableHeight + iGap);
                            if (m_bAutoSpaceLegendBoxes)
                            {
                                iPos += (int)m_chart.m_legendBoxLayoutCalculator.m_afMaxGraphBottomLegendBoxHeights[index];
                            }
                        }
                        // last
                        if (m_bAutoSpaceLegendBoxes)
                        {
                            iPos += (int)m_chart.m_legendBoxLayoutCalculator.m_afMaxGraphTopLegendBoxHeights[i];
                        }
                        // The last axis takes whatever remains down to the bottom margin rather
                        // than a computed chunk, which absorbs any rounding remainder from the
                        // truncated heights above. It is clamped to zero if the earlier axes have
                        // already overrun the view.
                        float fLastChunk = m_chart.m_iClientSizeH - m_iMarginBottom - iPos - 1;
                        if (fLastChunk < 0.0)
                        {
                            fLastChunk = 0;
                        }

                        bChanges |= m_listYAxes[i].m_fCachedTop != iPos;
                        bChanges |= m_listYAxes[i].m_fCachedHeight != fLastChunk;

                        if (bChanges)
                        {
                            m_listYAxes[i].m_fCachedTop = iPos;
                            m_listYAxes[i].m_fCachedHeight = fLastChunk;
                            m_listYAxes[i].m_bCachedTopAndHeight = true;
                        }
                        if (m_bAutoSpaceLegendBoxes)
                        {
                            // Space after the last axis is subtracted only after its height has
                            // been set. The result can go negative, and the clamp after the switch
                            // catches that.
                            m_listYAxes[i].m_fCachedHeight -= (int)m_chart.m_legendBoxLayoutCalculator.m_afMaxGraphBottomLegendBoxHeights[i];
                        }
                    }
                    break;
            }
            // This applies to both layouts. The last axis never keeps a negative height and is
            // always marked as updated, even when bChanges is false.
            if (m_listYAxes[i].m_fCachedHeight < 0.0)
            {
                m_listYAxes[i].m_fCachedHeight = 0;
            }
            m_listYAxes[i].m_bCachedTopAndHeight = true;
            return bChanges;
        }
	
        internal void CalculateXAxesWidths(int iWidth, LightningChart.TextMeasureHandler comp)
        {
            m_fTotalXAxisHeight = 0;
            if (m_listXAxes != null && 0 < m_listXAxes.Count)
            {
                for (int index = 0; index < m_listXAxes.Count; index++)
                {
                    AxisX axis = m_listXAxes[index];
                    if (axis.m_bVisible)
                    {
                        // Both values are reset before the computation. Hidden axes add nothing to
                        // m_fAllXAxesHeight, and their previous values are left unchanged.
                        axis.muddf = -1;
                        axis.m_fValueLabelMaxSize = -1;
                        axis.muddf = axis.muddz(
                            m_axisLayout, index, axis.m_dMinimum, axis.m_dMaximum,
                            comp, iWidth);
                        m_fTotalXAxisHeight += axis.muddf;
                    }
                }
            }
        }
        internal void CalculateYAxesWidths(int iWidth, LightningChart.TextMeasureHandler comp)
        {
            if (m_listYAxes != null && 0 < m_listYAxes.Count)
            {
                for (int index = 0; index < m_listYAxes.Count; index++)
                {
                    AxisY axis = m_listYAxes[index];
                    if (axis.m_bVisible)
                    {
                        double dMaxPixelWidth = 0;
                        axis.m_fAxisWidth = axis.CalculateRequiredWidth(
                            m_axisLayout, comp, out dMaxPixelWidth);
                    }
                }
            }
        }
        protected override Thickness GetZoomPadding()
        {
            return new Thickness(0);
        }
        internal bool internal_CalculateXAxesWidths()
        {
            // detect changes in the count of user scale breaks
            if (m_listXAxes != null)
            {
                for (int i = 0; i < m_listXAxes.Count; i++)
                {
                    // This returns on the first axis whose user break count changed and updates
                    // only that axis's stored count. Other changed axes are detected on later
                    // calls.
                    if (m_listXAxes[i].m_listScaleBreaksFromUser != null &&
                        m_listXAxes[i].muddh != m_listXAxes[i].m_listScaleBreaksFromUser.Count)
                    {
                        m_listXAxes[i].muddh = m_listXAxes[i].m_listScaleBreaksFromUser.Count;
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion

        #region Events
        /// <summary>
        /// Notification that zooming operation is  about to start. 
        /// This event can be used to control chart behavior during 
        /// zooming operations (when ZoomPanOptions.MouseButtonZoom is being used). The zooming operation 
        /// is started when trigger key and mouse button is pressed down and 
        /// keeping keys down moving mouse will start zooming operation.
        /// <see cref="ZoomedEventHandler"/>
        /// </summary>
        [Category("Chart")]
        [Description("Zooming is about to start.")]
        public event BeforeZoomingEventHandler BeforeZooming;

        /// <summary>
        /// Notification that panning operation is about to start. 
        /// This event can be used to control chart behavior during 
        /// panning operations (when ZoomPanOptions.MouseButtonPan is being used). The Panning operation 
        /// is started when trigger key and mouse button is pressed down and keeping keys 
        /// down moving mouse will start panning (moving) operation.
        /// <see cref="ZoomedEventHandler"/>
        /// </summary>
        [Category("Chart")]
        [Description("Panning is about to start.")]
        public event BeforePanningEventHandler BeforePanning;

        /// <summary>
        /// Notification that zooming operation has ended. 
        /// This event can be used to control chart behavior during 
        /// zooming operations (when ZoomPanOptions.MouseButtonZoom is being used). The zooming operation 
        /// is started when trigger key and mouse button is pressed down and this event is 
        /// emitted when zooming operation has ended successfully.
        /// <see cref="ZoomedEventHandler"/>
        /// </summary>
        [Category("Chart")]
        [Description("Zooming has ended.")]
        public event ZoomedEventHandler Zoomed;
        #endregion
    }
}

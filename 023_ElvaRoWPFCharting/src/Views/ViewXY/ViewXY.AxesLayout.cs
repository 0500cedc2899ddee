/*
 * Binds chart items to axes, lays the Y axes out vertically, measures axes, frees cached textures
 * and manages the data cursor for the XY view. Series hold an axis reference and an index:
 * TryAssignAxis resolves one from the other against m_listXAxes or m_listYAxes. Annotations are
 * bound by index only. Y axes are matched to entries of m_axisLayout.m_listYAxisSegments.
 * UpdateYAxesPositions writes each Y axis's cached top and height from the chart height, margins,
 * layout mode, segment gap and optional per-axis legend box spacing, and raises YAxisGapChanged
 * when the gap has to be dropped. Measurement and texture cleanup walk the same axis and series
 * lists, treating a null list as empty.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.DataCursor;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.TypeConverters;

#endregion

namespace ElvaRo.WPF.Charting.Views.ViewXY
{
    /// <summary>
    /// XY graph view. Allows super-fast data visualization in XY graph.
    /// </summary>
    public partial class ViewXY : View2D
    {
        // Fields that this class reads and writes and that none of its files declared.
        internal bool m_bApplyZIndex;
        internal bool m_bDataCursorChanged;
        internal bool m_bGDIFrameReady;
        internal global::ElvaRo.WPF.Charting.Views.View2D.ZoomPanState m_eZoomPanState;
        internal int m_xLabelMaximumHeight;
        internal int m_yLabelMaximumWidth;
        internal int rbltm;
        internal int rbltn;
        internal bool rbluc;
        internal bool rblud;
        internal global::ElvaRo.WPF.Charting.GraphSegmentInfo rblum;
        // rblum is the round graph segment info; FullRepaint calls it.
        internal void UpdateDrawRoundGraphSegmentInfo()
        {
            // Stores the result of GetGraphSegmentInfo so later drawing reads the cached value
            // instead of querying again.
            rblum = GetGraphSegmentInfo();
        }
        // Called in a pair around the GDI frame's static X-grid pass (LanneRenNET:839 true / :922 false): nothing to do.
        internal void rblot(object owner, bool begin)
        {
        }
        internal global::ElvaRo.RenderingDefinitions.RectangleRD rbluo;
        internal global::ElvaRo.RenderingDefinitions.RectangleRD rblup;
        internal global::System.Collections.Generic.IList<global::ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY> rblus;
        internal int rblut;
        internal int rbluu;
        internal bool rbluv;
        internal int rblux;
        internal int rbluy;
        internal bool rblvl;
        /// <summary>
        /// Running total of m_fCachedAxisSize over the visible X axes; MeasureXAxes resets it to
        /// zero and rebuilds it on each call.
        /// </summary>
        internal float rjrwl;

        // Fields that this class reads and writes and that none of its files declared.
        internal int m_iPreviousAnnotationCount;
        internal int m_iPreviousCursorCount;
        internal int m_iPreviousEventMarkerCount;
        internal int m_iPreviousSeriesCountForLegendBoxes;
        /// <summary>
        /// Backing delegate for the public Zoomed event; the add and remove accessors below combine
        /// handlers into it.
        /// </summary>
        internal global::ElvaRo.WPF.Charting.Views.ViewXY.ViewXY.ZoomedEventHandler rjryo;
        /// <summary>
        /// Backing delegate for the public Panned event.
        /// </summary>
        internal global::ElvaRo.WPF.Charting.Views.ViewXY.ViewXY.PannedEventHandler rjryr;
        internal global::ElvaRo.WPF.Charting.PointFloat rjsec;
        internal global::ElvaRo.WPF.Charting.PointFloat rjsed;
        internal global::ElvaRo.WPF.Charting.PointFloat rjsee;
        internal global::ElvaRo.WPF.Charting.PointFloat rjsef;
        internal bool rjsei;
        internal bool rjsej;
        internal int rjsek;
        internal bool rjseu;
        internal bool rjsev;
        internal bool rjsew;
        internal global::System.Collections.Generic.Stack<global::System.Collections.Generic.List<global::ElvaRo.WPF.Charting.RangeChangeInfo>> rjsey;
        internal bool rjsfg;
        /// <summary>
        /// Backing delegates for BeforeZooming and BeforePanning.
        /// </summary>
        internal global::ElvaRo.WPF.Charting.Views.ViewXY.ViewXY.BeforeZoomingEventHandler rjsfm;
        internal global::ElvaRo.WPF.Charting.Views.ViewXY.ViewXY.BeforePanningEventHandler rjsfn;
        /// <summary>
        /// Backing delegate for YAxisGapChanged; UpdateYAxesPositions invokes it when stacked axes
        /// cannot fit with the configured gap.
        /// </summary>
        internal global::ElvaRo.WPF.Charting.Views.ViewXY.ViewXY.YAxisGapChangedEventHandler rjsfo;

        #region Methods

        /// <summary>
        /// Resolves a series' axis reference and axis index against one axis list and reports
        /// whether the series ends up with a usable axis. With no reference, a valid index picks
        /// the axis. With a reference and a non-negative index, the index is rewritten to the
        /// reference's position; it becomes -1 when the axis is not in the list. With a reference
        /// and a negative index, the reference is accepted as is. Example: axis null, index 1,
        /// three axes: axis becomes axes[1] and the result is true.
        /// </summary>
        private bool TryAssignAxis<TAxis>(
            IList<TAxis> axes, SeriesBaseXY series, ref TAxis axis, 
            ref int axisIndex)
            where TAxis : AxisXYBase
        {
            // A null or empty list, or a null series, leaves the ref arguments untouched and
            // reports failure.
            if (axes == null || axes.Count == 0 || null == series)
            {
                return false;
            }

            var count = axes.Count;
            if (null == axis && 0 <= axisIndex && axisIndex < count)
            {
                axis = axes[axisIndex];
                return true;
            }
            else if (null != axis)
            {
                // A negative index together with a reference skips the list lookup, so that
                // reference is kept without checking membership.
                if (0 <= axisIndex)
                {
                    axisIndex = axes.IndexOf(axis);
                    if (0 <= axisIndex)
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }

            // Also reached when both the reference is null and the index is out of range, e.g.
            // index 5 with three axes.
            return false;
        }

        /// <summary>
        /// Runs the X and Y binding for every 2D series; the result is true when at least one of
        /// those calls returned true, not only when something was rebound.
        /// </summary>
        internal bool AssignSeriesAxes()
        {
            var changed = false;

            var seriesList = GetAll2DSeries();
            foreach (var series in seriesList)
            {
                // The compound OR keeps evaluating both calls for every series, so no series is
                // skipped once an earlier one returned true.
                changed |= this.AssignSeriesXAxis(series);
                changed |= this.AssignSeriesYAxis(series);
            }

            return changed;
        }

        /// <summary>
        /// Same pass as AssignSeriesAxes restricted to X axes, for callers where only the X axis
        /// list matters.
        /// </summary>
        internal bool AssignSeriesXAxes()
        {
            var changed = false;

            var seriesList = GetAll2DSeries();
            foreach (var series in seriesList)
            {
                changed |= this.AssignSeriesXAxis(series);
            }

            return changed;
        }

        /// <summary>
        /// Same pass restricted to Y axes.
        /// </summary>
        internal bool AssignSeriesYAxes()
        {
            var changed = false;

            var seriesList = GetAll2DSeries();
            foreach (var series in seriesList)
            {
                changed |= this.AssignSeriesYAxis(series);
            }

            return changed;
        }

        internal bool AssignSeriesXAxis(SeriesBaseXY series)
        {
            // Passes the series' own fields by ref, so TryAssignAxis writes the resolved axis and
            // index straight into the series.
            return this.TryAssignAxis(m_listXAxes, series, ref series.m_axisX, ref series.m_iAssignXAxisIndex);
        }

        internal bool AssignSeriesYAxis(SeriesBaseXY series)
        {
            return this.TryAssignAxis(m_listYAxes, series, ref series.m_axisY, ref series.m_iAssignYAxisIndex);
        }

        /// <summary>
        /// Matches each Y axis to a segment of the segmented layout and returns the index of the
        /// last Y axis left without one, or -1 when all resolve or when the view has no Y axes, no
        /// segments or a non-segmented layout. An axis whose segment object is still in the list
        /// only has its index synchronised. Otherwise the stored index picks the segment. Example:
        /// three segments, an axis with no segment and m_iSegmentIndex 4 stays unresolved and its
        /// position becomes the result.
        /// </summary>
        internal int AssignYAxisSegments()
        {
            var listYAxes = this.m_listYAxes;
            var iCountYs = null != listYAxes ? listYAxes.Count : 0;
            if (iCountYs <= 0)
            {
                return -1;
            }

            if (this.m_axisLayout.m_YAxesLayout != YAxesLayout.Segmented)
            {
                return -1;
            }

            var listSegments = this.m_axisLayout.m_listYAxisSegments;
            var iCountSegments = listSegments.Count;
            if (iCountSegments <= 0)
            {
                return -1;
            }

            int iResult = -1;

            for (int i = 0; i < iCountYs; i++)
            {
                var axisY = listYAxes[i];
                if (null != axisY)
                {
                    int indexSegment = -1;
                    if (null != axisY.m_segment)
                    {
                        // The segment object takes precedence over the stored index: if the object
                        // is found, the index is corrected to its position.
                        indexSegment = listSegments.IndexOf(axisY.m_segment);
                        if (0 <= indexSegment)
                        {
                            if (axisY.m_iSegmentIndex == indexSegment)
                            {
                                continue;
                            }
                            else
                            {
                                axisY.m_iSegmentIndex = indexSegment;
                                continue;
                            }
                        }
                        else
                        {
                            // The segment is no longer in the layout, so the reference is dropped
                            // and the stored index is tried instead below.
                            axisY.m_segment = null;
                        }
                    }

                    if (0 <= axisY.m_iSegmentIndex && axisY.m_iSegmentIndex < iCountSegments)
                    {
                        axisY.m_segment = listSegments[axisY.m_iSegmentIndex];
                        indexSegment = axisY.m_iSegmentIndex;
                    }

                    // Because later unresolved axes overwrite iResult, only the highest such
                    // position is reported.
                    if (indexSegment < 0)
                    {
                        iResult = i;
                    }
                }
            }

            return iResult;
        }

        /// <summary>
        /// Rebinds every annotation's Y axis from its stored index. Indices out of range, an empty
        /// axis list or a missing list all leave the annotation with no Y axis. The stored index
        /// itself is not changed, so a later call can restore the binding once the axis exists
        /// again.
        /// </summary>
        internal void AssignAnnotationYAxes()
        {
            var listYAxes = this.m_listYAxes;
            if (null != listYAxes)
            {
                int iCountAxesY = listYAxes.Count;
                if (iCountAxesY > 0)
                {
                    foreach (var annotation in (IList<AnnotationXY>)this.m_listAnnotations ?? new AnnotationXY[0])
                    {
                        var indexY = annotation.m_iAssignYAxisIndex;
                        if (indexY >= 0 && indexY < iCountAxesY)
                        {
                            annotation.m_axisY = listYAxes[indexY];
                        }
                        else
                        {
                            annotation.m_axisY = null;
                        }
                    }
                }
                else
                {
                    foreach (var annotation in (IList<AnnotationXY>)this.m_listAnnotations ?? new AnnotationXY[0])
                    {
                        annotation.m_axisY = null;
                    }
                }
            }
            else
            {
                foreach (var annotation in (IList<AnnotationXY>)this.m_listAnnotations ?? new AnnotationXY[0])
                {
                    annotation.m_axisY = null;
                }
            }
        }

        /// <summary>
        /// Used for measuring WPF strings
        /// </summary>
        public PointInt MeasureText(string text, WpfFont font)
        {
            // Without a parent chart there is nothing to measure with, so every string reports a
            // zero size.
            if (null == this.m_Chart)
            {
                return new PointInt(0, 0);
            }

            return this.m_Chart.MeasureText(text, font);
        }

        /// <summary>
        /// Releases GPU textures and cached bitmaps held by this view's items after the base class
        /// releases its own. Covers the legend box texture, interleaved intensity grid data, and
        /// the bitmap fills of annotations, axis titles, bands, event marker symbols and series
        /// fills and titles. Each step checks the fill chain for null, so items without a bitmap
        /// fill are skipped.
        /// </summary>
        internal override void FreeAllBitmapFillTextures()
        {
            base.FreeAllBitmapFillTextures();

            //Legend box
            if (this.m_Chart != null)
            {
                // A negative m_iWindowProcIndex means no texture is held; the ref call disposes
                // the existing texture through the chart.
                if (this.m_map != null && 0 <= this.m_map.m_iWindowProcIndex)
                {
                    global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref m_map.m_iWindowProcIndex);
                }
            }

            //Acquired data for interleaved acquisitions (Intensity grid series)
            if (m_listIntensityGridSeries != null && m_listIntensityGridSeries.Count > 0)
            {
                foreach (var series in m_listIntensityGridSeries)
                {
                    if (null != series)
                    {
                        // Both buffers are disposed and nulled through ref, and m_iLastTexture is
                        // set to -1 so the series no longer refers to a freed texture.
                        global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref series.rbnlu);
                        global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref series.rbnlv);
                        series.m_iLastTexture = -1;
                    }
                }
            }

            //Annotation BitmapFill bitmaps
            foreach (var annotation in (IList<AnnotationXY>)this.m_listAnnotations ?? new AnnotationXY[0])
            {
                // From here on each null list is replaced by an empty array, so the loop just runs
                // zero times.
                if (null != annotation.m_fill && null != annotation.m_fill.m_bitmapFill)
                {
                    annotation.m_fill.m_bitmapFill.DisposeTexture();
                }
            }

            //AxisX, AxisY title bitmaps....
            foreach (var axisX in (IList<AxisX>)m_listXAxes ?? new AxisX[0])
            {
                if (null != axisX.m_title && null != axisX.m_title.m_fill && null != axisX.m_title.m_fill.m_bitmapFill)
                {
                    axisX.m_title.m_fill.m_bitmapFill.DisposeTexture();
                }
            }

            foreach (var axisY in (IList<AxisY>)m_listYAxes ?? new AxisY[0])
            {
                if (null != axisY.m_title && null != axisY.m_title.m_fill && null != axisY.m_title.m_fill.m_bitmapFill)
                {
                    axisY.m_title.m_fill.m_bitmapFill.DisposeTexture();
                }
            }

            //Bands
            foreach (var band in (IList<Band>)m_listBands ?? new Band[0])
            {
                if (null != band.m_fill && null != band.m_fill.m_bitmapFill)
                {
                    band.m_fill.m_bitmapFill.DisposeTexture();
                }

                if (null != band.m_title && null != band.m_title.m_fill && null != band.m_title.m_fill.m_bitmapFill)
                {
                    band.m_title.m_fill.m_bitmapFill.DisposeTexture();
                }
            }

            //EventMarkers
            foreach (var marker in (IList<ChartEventMarker>)m_listChartEventMarkers ?? new ChartEventMarker[0])
            {
                if (null != marker.m_symbol)
                {
                    marker.m_symbol.DeleteBitmaps();
                }
            }

            //Series
            foreach (var areaSeries in (IList<AreaSeries>)m_listAreaSeries ?? new AreaSeries[0])
            {
                if (null != areaSeries.m_title && null != areaSeries.m_title.m_fill &&
                    null != areaSeries.m_title.m_fill.m_bitmapFill)
                {
                    areaSeries.m_title.m_fill.m_bitmapFill.DisposeTexture();
                }
            }

            foreach (var barSeries in (IList<BarSeries>)m_listBarSeries ?? new BarSeries[0])
            {
                if (null != barSeries.m_fill && null != barSeries.m_fill.m_bitmapFill)
                {
                    barSeries.m_fill.m_bitmapFill.DisposeTexture();
                }

                if (null != barSeries.m_title && null != barSeries.m_title.m_fill &&
                    null != barSeries.m_title.m_fill.m_bitmapFill)
                {
                    barSeries.m_title.m_fill.m_bitmapFill.DisposeTexture();
                }
            }

            foreach (var constantLineSeries in (IList<ConstantLine>)m_listConstantLineSeries ?? new ConstantLine[0])
            {
                if (null != constantLineSeries.m_title && null != constantLineSeries.m_title.m_fill &&
                    null != constantLineSeries.m_title.m_fill.m_bitmapFill)
                {
                    constantLineSeries.m_title.m_fill.m_bitmapFill.DisposeTexture();
                }
            }

            foreach (var freeformLineSeries in (IList<FreeformPointLineSeries>)m_listFreeformPointLineSeries ?? new FreeformPointLineSeries[0])
            {
                if (null != freeformLineSeries.m_title && null != freeformLineSeries.m_title.m_fill &&
                    null != freeformLineSeries.m_title.m_fill.m_bitmapFill)
                {
                    freeformLineSeries.m_title.m_fill.m_bitmapFill.DisposeTexture();
                }
            }

            foreach (var hiLoSeries in (IList<HighLowSeries>)m_listHighLowSeries ?? new HighLowSeries[0])
            {
                if (null != hiLoSeries.m_title && null != hiLoSeries.m_title.m_fill &&
                    null != hiLoSeries.m_title.m_fill.m_bitmapFill)
                {
                    hiLoSeries.m_title.m_fill.m_bitmapFill.DisposeTexture();
                }
            }

            foreach (var intensityGridSeries in (IList<IntensityGridSeries>)m_listIntensityGridSeries ?? new IntensityGridSeries[0])
            {
                if (null != intensityGridSeries.m_title && null != intensityGridSeries.m_title.m_fill
                    && null != intensityGridSeries.m_title.m_fill.m_bitmapFill)
                {
                    intensityGridSeries.m_title.m_fill.m_bitmapFill.DisposeTexture();
                }
            }

            foreach (var intensitySeries in (IList<IntensityMeshSeries>)m_listIntensityMeshSeries ?? new IntensityMeshSeries[0])
            {
                if (null != intensitySeries.m_title && null != intensitySeries.m_title.m_fill &&
                    null != intensitySeries.m_title.m_fill.m_bitmapFill)
                {
                    intensitySeries.m_title.m_fill.m_bitmapFill.DisposeTexture();
                }
            }

            foreach (var lineCollection in (IList<LineCollection>)m_listLineCollections ?? new LineCollection[0])
            {
                if (null != lineCollection.m_title && null != lineCollection.m_title.m_fill &&
                    null != lineCollection.m_title.m_fill.m_bitmapFill)
                {
                    lineCollection.m_title.m_fill.m_bitmapFill.DisposeTexture();
                }
            }

            foreach (var lineSeries in (IList<PointLineSeries>)m_listPointLineSeries ?? new PointLineSeries[0])
            {
                if (null != lineSeries.m_title && null != lineSeries.m_title.m_fill &&
                    null != lineSeries.m_title.m_fill.m_bitmapFill)
                {
                    lineSeries.m_title.m_fill.m_bitmapFill.DisposeTexture();
                }
            }

            foreach (var polygonSeries in (IList<PolygonSeries>)m_listPolygonSeries ?? new PolygonSeries[0])
            {
                if (null != polygonSeries.m_fill && null != polygonSeries.m_fill.m_bitmapFill)
                {
                    polygonSeries.m_fill.m_bitmapFill.DisposeTexture();
                }

                if (null != polygonSeries.m_title && null != polygonSeries.m_title.m_fill &&
                    null != polygonSeries.m_title.m_fill.m_bitmapFill)
                {
                    polygonSeries.m_title.m_fill.m_bitmapFill.DisposeTexture();
                }
            }

            foreach (var fastLineSeries in (IList<SampleDataSeries>)m_listSampleDataSeries ?? new SampleDataSeries[0])
            {
                if (null != fastLineSeries.m_title && null != fastLineSeries.m_title.m_fill &&
                    null != fastLineSeries.m_title.m_fill.m_bitmapFill)
                {
                    fastLineSeries.m_title.m_fill.m_bitmapFill.DisposeTexture();
                }
            }

            foreach (var sampleDataStockStickSeries in (IList<StockSeries>)m_listStockStickSeries ?? new StockSeries[0])
            {
                if (null != sampleDataStockStickSeries.m_title && null != sampleDataStockStickSeries.m_title.m_fill &&
                    null != sampleDataStockStickSeries.m_title.m_fill.m_bitmapFill)
                {
                    sampleDataStockStickSeries.m_title.m_fill.m_bitmapFill.DisposeTexture();
                }
            }
        }

        /// <summary>
        /// Records the new view size after the base class handles it. The old width in m_rectSize
        /// is compared before it is overwritten, so this order must be kept. A width change sets
        /// rbneh to -1 on lite freeform, lite line and sample data block series so their bitmaps
        /// get recreated. A height-only change leaves them alone.
        /// </summary>
        internal override void SetViewSize(int width, int height)
        {
            base.SetViewSize(width, height);

            if (this.m_rectSize.Width != width)
            {
                // Set sizes of bitmaps to recreate them ...
                if (this.m_listLiteFreeformLineSeries != null)
                {
                    foreach (var series in this.m_listLiteFreeformLineSeries)
                    {
                        series.rbneh = -1;
                    }
                }

                if (this.m_listLiteLineSeries != null)
                {
                    foreach (var series in this.m_listLiteLineSeries)
                    {
                        series.rbneh = -1;
                    }
                }

                if (this.m_listSampleDataBlockSeries != null)
                {
                    foreach (var series in this.m_listSampleDataBlockSeries)
                    {
                        series.rbneh = -1;
                    }
                }
            }

            this.m_rectSize.Width = width;
            this.m_rectSize.Height = height;
        }

        /// <summary>
        /// Computes cached top and height for every Y axis and returns true when any stored value
        /// changed. Segmented layout is delegated entirely to the axis layout. Layered gives every
        /// axis the full plot height. Stacked splits the height evenly after gaps and legend
        /// spacing, with the last axis taking whatever pixels remain. Returns false with nothing
        /// written when there is no chart, no Y axis, or legend spacing is requested before its
        /// per-axis values exist.
        /// </summary>
        internal bool UpdateYAxesPositions()
        {
            if (null == this.m_Chart)
            {
                // Tries to obtain the owning chart before giving up; the second check returns
                // false if the view is still detached.
                this.SetNewParent(this);
            }

            if (null == this.m_Chart)
            {
                return false;
            }

            // Without an axis layout, defaults apply: layered axes and no gap.
            var yAxesLayout = YAxesLayout.Layered;
            int gap = 0;
            if (null != this.m_axisLayout)
            {
                yAxesLayout = this.m_axisLayout.m_YAxesLayout;
                gap = this.m_axisLayout.m_iSegmentsGap;
                if (yAxesLayout == YAxesLayout.Segmented)
                {
                    return this.m_axisLayout.CalculateSegmentHeights(this);
                }
            }

            // Holds the index of the last Y axis, not the count; -1 means the list is empty.
            int iCountAxesY = this.m_listYAxes.Count - 1;
            if (iCountAxesY < 0 || this.m_bAutoSpaceLegendBoxes && null == this.m_Chart.rbjct.rblll)
            {
                return false;
            }

            // Plot height between the margins, clamped to at least one pixel so the stacked
            // division never yields zero or negative heights.
            float fMaxHeight = this.m_Chart.rbixc - this.m_iMarginTop - m_iMarginBottom;
            if (fMaxHeight < 1f)
            {
                fMaxHeight = 1f;
            }

            float hRemaining = fMaxHeight;
            int curY = this.m_iMarginTop;
            bool bDoUpdate = false;

            if (yAxesLayout == YAxesLayout.Layered)
            {
                // rblll[0] is added above the axes and both rblll[0] and rbllm[0] are taken off
                // the shared height, so every layered axis gets the same space.
                if (this.m_bAutoSpaceLegendBoxes)
                {
                    hRemaining -= this.m_Chart.rbjct.rblll[0];
                    hRemaining -= this.m_Chart.rbjct.rbllm[0];
                    curY += (int)this.m_Chart.rbjct.rblll[0];
                }

                for (int i = 0; i < this.m_listYAxes.Count; i++)
                {
                    if (null != this.m_listYAxes[i])
                    {
                        // Flags are ORed, so a single changed axis makes the method report an
                        // update.
                        bDoUpdate |= this.m_listYAxes[i].m_fCachedTop != curY;
                        bDoUpdate |= this.m_listYAxes[i].m_fCachedHeight != hRemaining;
                        this.m_listYAxes[i].m_fCachedTop = curY;
                        this.m_listYAxes[i].m_fCachedHeight = hRemaining;
                        this.m_listYAxes[i].m_bCachedTopAndHeight = true;
                    }
                }
            }
            else if (yAxesLayout == YAxesLayout.Stacked)
            {
                // With n axes there are n-1 gaps between them.
                hRemaining -= iCountAxesY * gap;
                if (this.m_bAutoSpaceLegendBoxes)
                {
                    for (int i = 0; i <= iCountAxesY; i++)
                    {
                        {
                            hRemaining -= this.m_Chart.rbjct.rblll[i];
                            hRemaining -= this.m_Chart.rbjct.rbllm[i];
                        }
                    }
                }

                // Average height per axis. Example: 300 px, three axes, gap 10, no legend spacing:
                // (300 - 20) / 3 = 93.33.
                hRemaining /= this.m_listYAxes.Count;
                // If gaps and legend spacing leave less than one pixel per axis, the gap is
                // dropped, the full height is shared evenly and YAxisGapChanged reports the
                // averaged height.
                if (hRemaining < 1)
                {
                    hRemaining = fMaxHeight / this.m_listYAxes.Count;
                    gap = 0;
                    if (this.rjsfo != null)
                    {
                        rjsfo(this, new YAxisGapChangedEventArgs { AveragedHeight = hRemaining });
                    }
                }

                // ha is the exact pitch per axis. Each axis gets the floored height, or one extra
                // pixel when the accumulated exact position is more than a pixel ahead of the
                // pixels already given. Example: pitch 103.33: axis 0 at offset 0 gets 93, axis 1
                // at offset 103 gets 93 since 103.33 - 103 is under one.
                var ha = hRemaining + gap; var heightFloor = (float)((int)hRemaining);
                float gap_removed = 0;
                for (int i = 0; i < iCountAxesY; i++)
                {
                    if (this.m_bAutoSpaceLegendBoxes)
                    {
                        curY += (int)this.m_Chart.rbjct.rblll[i];
                    }

                    if (1f < ha * i - gap_removed)
                    {
                        hRemaining = heightFloor + 1;
                    }
                    else
                    {
                        hRemaining = heightFloor;
                    }

                    bDoUpdate |= this.m_listYAxes[i].m_fCachedTop != curY;
                    bDoUpdate |= this.m_listYAxes[i].m_fCachedHeight != hRemaining;
                    // Once bDoUpdate becomes true it stays true, so this axis and every later one
                    // are rewritten, while earlier unchanged axes keep their values.
                    if (bDoUpdate)
                    {
                        this.m_listYAxes[i].m_fCachedTop = curY;
                        this.m_listYAxes[i].m_fCachedHeight = hRemaining;
                    }

                    curY += (int)hRemaining + gap;
                    gap_removed += hRemaining + gap;
                    if (this.m_bAutoSpaceLegendBoxes)
                    {
                        curY += (int)this.m_Chart.rbjct.rbllm[i];
                    }
                }

                if (this.m_bAutoSpaceLegendBoxes)
                {
                    curY += (int)this.m_Chart.rbjct.rblll[iCountAxesY];
                }

                // The last axis takes all remaining height down to the bottom margin, which
                // absorbs rounding. Continuing the example, curY is top + 206, so the last axis
                // gets 300 - 206 = 94 px.
                var hCurrent = this.m_Chart.rbixc - this.m_iMarginBottom - curY;
                if (hCurrent < 0)
                {
                    hCurrent = 0;
                }

                bDoUpdate |= this.m_listYAxes[iCountAxesY].m_fCachedTop != curY;
                bDoUpdate |= this.m_listYAxes[iCountAxesY].m_fCachedHeight != hCurrent;
                if (bDoUpdate)
                {
                    this.m_listYAxes[iCountAxesY].m_fCachedTop = curY;
                    this.m_listYAxes[iCountAxesY].m_fCachedHeight = hCurrent;
                    this.m_listYAxes[iCountAxesY].m_bCachedTopAndHeight = true;
                }

                if (this.m_bAutoSpaceLegendBoxes)
                {
                    // The last axis's legend box space below it is cut from its height instead of
                    // being added to curY.
                    this.m_listYAxes[iCountAxesY].m_fCachedHeight -= (int)this.m_Chart.rbjct.rbllm[iCountAxesY];
                }
            }

            // Applies to every layout mode, so a last axis squeezed by legend spacing never keeps
            // a negative height.
            if (this.m_listYAxes[iCountAxesY].m_fCachedHeight < 0)
            {
                this.m_listYAxes[iCountAxesY].m_fCachedHeight = 0;
            }

            this.m_listYAxes[iCountAxesY].m_bCachedTopAndHeight = true;
            return bDoUpdate;
        }

        /// <summary>
        /// Measures the size of each visible X axis through MeasureAxisSize, using the full value
        /// range and the given text measuring handler, and stores the result on the axis. The sum
        /// goes into rjrwl. Hidden axes are skipped and keep their previous cached size, and they
        /// add nothing to the total.
        /// </summary>
        internal void MeasureXAxes(int length, global::ElvaRo.WPF.Charting.LightningChart.MeasureTextHandler device)
        {
            //AxesX
            this.rjrwl = 0f;
            if (this.m_listXAxes != null && 0 < this.m_listXAxes.Count)
            {
                AxisX axisX;
                for (int i1 = 0; i1 < this.m_listXAxes.Count; i1++)
                {
                    axisX = this.m_listXAxes[i1]; if (axisX.m_bVisible == false) { continue; }
                    // Both cached sizes are set to -1 before measuring, so a hidden axis never
                    // reaches this point and keeps its old values.
                    axisX.m_fCachedAxisSize = -1f; axisX.m_fValueLabelMaxSize = -1f;
                    axisX.m_fCachedAxisSize = axisX.MeasureAxisSize(this.m_axisLayout, i1, axisX.m_dMinimum, axisX.m_dMaximum, device, length);
                    this.rjrwl += axisX.m_fCachedAxisSize;
                }
            }
        }

        /// <summary>
        /// Stores the width of each visible Y axis from CalculateAxisWidth; the log-scale maximum
        /// it returns through out is not used here.
        /// </summary>
        internal void MeasureYAxes(int length, global::ElvaRo.WPF.Charting.LightningChart.MeasureTextHandler device)
        {
            //AxesY
            if (this.m_listYAxes != null && 0 < this.m_listYAxes.Count)
            {
                AxisY axisY;
                for (int i1 = 0; i1 < this.m_listYAxes.Count; i1++)
                {
                    axisY = this.m_listYAxes[i1]; if (axisY.m_bVisible == false) { continue; }
                    double logUseMax;
                    axisY.m_fAxisWidth = axisY.CalculateAxisWidth(this.m_axisLayout, device, out logUseMax);
                }
            }
        }

        protected override Thickness GetZoomPadding()
        {
            // The XY view adds no extra padding around the zoom area.
            return new Thickness();
        }

        /// <summary>
        /// Compares each X axis's user scale break count with the count recorded in rjwdr. The
        /// first mismatch updates rjwdr and returns true right away, so later axes are only
        /// compared on the next call. Returns false when every count matches, or when an axis has
        /// no user list.
        /// </summary>
        internal bool UpdateScaleBreakCounts()
        {
            //AxesX
            if (this.m_listXAxes != null)
            {
                for (int iray = 0; iray < this.m_listXAxes.Count; iray++)
                {
                    if (this.m_listXAxes[iray].m_listScaleBreaksFromUser != null && this.m_listXAxes[iray].m_listScaleBreaksFromUser.Count != this.m_listXAxes[iray].rjwdr)
                    {
                        this.m_listXAxes[iray].rjwdr = this.m_listXAxes[iray].m_listScaleBreaksFromUser.Count;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Occurs when zooming is about to start.
        /// </summary>
        [Category("Chart"), Description("Zooming is about to start.")]
        public event BeforeZoomingEventHandler BeforeZooming
        {
            add { rjsfm += value; }
            remove { rjsfm -= value; }
        }

        /// <summary>
        /// Occurs when panning is about to start.
        /// </summary>
        [Category("Chart"), Description("Panning is about to start.")]
        public event BeforePanningEventHandler BeforePanning
        {
            add { rjsfn += value; }
            remove { rjsfn -= value; }
        }

        /// <summary>
        /// Occurs when zooming has ended.
        /// </summary>
        [Category("Chart"), Description("Zooming has ended.")]
        public event ZoomedEventHandler Zoomed
        {
            add { rjryo += value; }
            remove { rjryo -= value; }
        }

        /// <summary>
        /// Occurs when panning has ended.
        /// </summary>
        [Category("Chart"), Description("Panning has ended.")]
        public event PannedEventHandler Panned
        {
            add { rjryr += value; }
            remove { rjryr -= value; }
        }

        /// <summary>
        /// Occurs when the y-axis gap is reduced to zero, if y-axes do not fit with applied gap to graph area.
        /// </summary>
        [Category("Chart"), Description("Occurs when the y-axis gap is reduced to zero, if y-axes do not fit with applied gap to graph area.")]
        public event YAxisGapChangedEventHandler YAxisGapChanged
        {
            add { rjsfo += value; }
            remove { rjsfo -= value; }
        }

        #endregion

        #region Public Static Methods

        /// <summary>
        /// Each call builds a new list holding one default item, so callers never share an
        /// instance; the two methods below work the same way.
        /// </summary>
        public static AxisXList CreateDefaultXAxes()
        {
            return new AxisXList { new AxisX() };
        }

        public static AxisYList CreateDefaultYAxes()
        {
            return new AxisYList { new AxisY() };
        }

        public static LegendBoxXYList CreateDefaultLegendBoxes()
        {
            return new LegendBoxXYList { new LegendBoxXY() };
        }

        #endregion

        #region Datacursor

        /// <summary>
        /// Disposes any existing cursor and replaces it with a new XY data cursor bound to this
        /// view.
        /// </summary>
        internal override void CreateDataCursor()
        {
            if (null != this.m_dataCursor)
            {
                this.m_dataCursor.Dispose();
            }

            this.m_dataCursor = new DataCursorXY(this);
        }

        /// <summary>
        /// The old cursor is disposed only when a different object is assigned, so assigning the
        /// same cursor again keeps it alive. A non-null cursor is then attached to this view
        /// through SetNewParent. Null clears the cursor.
        /// </summary>
        internal void SetDataCursor(DataCursorXY value)
        {
            if (null != this.m_dataCursor && this.m_dataCursor != value)
            {
                this.m_dataCursor.Dispose();
            }

            this.m_dataCursor = value;
            if (null != this.m_dataCursor)
            {
                this.m_dataCursor.SetNewParent(this);
            }
        }

        /// <summary>
        /// Returns the view's current cursor, which is null after SetDataCursor(null).
        /// </summary>
        internal override DataCursor.DataCursor GetActiveDataCursor()
        {
            return this.m_dataCursor;
        }

        #endregion
    }
}

/*
 * Keeps a second, small LightningChart in step with a master chart so it works as an overview
 * strip for choosing the master's visible X range. The strip copies the master's series, Y axes
 * and segments. It shades the parts outside the chosen window with two bands and marks the window
 * edges with two draggable event markers. One rectangle annotation per master Y axis outlines the
 * visible X and Y range. Handle drags, annotation drags and mouse wheel turns write back to the
 * master's axes, and handlers on the master's axis RangeChanged events move the bands, markers and
 * annotations the other way; each side's handler is detached while the other side writes. Options
 * events choose which series types are copied and how they are drawn, the AddDataTo methods push
 * new data into the copies, and Dispose or UpdateReference tear everything down before the fields
 * are reused.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Drawing;
using ElvaRo;
using System.Reflection;
using System.Drawing.Imaging;
using System.IO;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.WPF.ChartingMVVM;
#pragma warning disable 472


namespace ElvaRo.WPF.ChartingMVVM.CustomControls
{
    /// <summary>
    /// Interaction logic for ZoomBar.xaml
    /// </summary>
    public partial class ZoomBar : UserControl, IDisposable
    {

        /// <summary>
        /// The overview chart built by create_zoombar and added to chartGrid. It is null after
        /// Dispose until UpdateReference builds a new one. Bands[0] and Bands[1] are the shading on
        /// either side of the window, and ChartEventMarkers[0] and [1] are the two window handles.
        /// Most handlers index these four items directly, so their order must not change.
        /// </summary>
        private LightningChart zoombar;
        /// <summary>
        /// The chart being navigated. Its XAxes[0] range is the window that the zoom bar edits. Its
        /// YAxes are matched by index with the zoombar's Y axes and annotations: annotation i
        /// outlines master Y axis i.
        /// </summary>
        private LightningChart masterchart;

        /// <summary>
        /// Settings that pick which series types are copied and how they are drawn, whether Y
        /// ranges are shown, the wheel step, and the two autoscale modes. Add_eventhandlers
        /// subscribes to its events and remove_optionhandlers unsubscribes; Dispose sets it to
        /// null.
        /// </summary>
        internal ZoomBarOptions ZoomChartOptions;

        /// <summary>
        /// Extra Y range added above the maximum and taken off the minimum of every zoombar Y axis
        /// after a ZoomToFit. It is used only in the AutoFitForAllData mode of AutoScaleZoombar;
        /// the copy-the-master mode ignores it.
        /// </summary>
        private double _MarginToAdd = 0;

        /// <summary>
        /// One-shot flag for the copy-the-master mode of AutoScaleZoombar. It starts true and is
        /// set again by DoAutoScale. It is cleared after the master's ranges have been copied once,
        /// so later calls leave the zoombar axes alone unless AutoFitForAllData is on.
        /// </summary>
        private bool autoscaleforzoombar = true;

        /// <summary>
        /// Creates a ZoomBar for the given chart with default ZoomBarOptions.
        /// </summary>
        /// <param name="chart">The masterchart the ZoomBar controls.</param>
        public ZoomBar(ref LightningChart chart)
        {
            // The master and options must be set before create_zoombar runs, because that method
            // reads the master's axes and series and the options' flags. The options handlers are
            // attached before the XAML content is loaded; they only touch the zoombar when an
            // options event fires.
            masterchart = chart;
            ZoomChartOptions = new ZoomBarOptions();
            Add_eventhandlers();
            InitializeComponent();
            create_zoombar();
            chartGrid.Children.Add(zoombar);
            // The window can only be placed from the master's X range once the master has
            // rendered. MasterChart_AfterRendering does this on the first render and then detaches
            // itself.
            masterchart.AfterRendering += new LightningChart.AfterRenderingEventHandler(MasterChart_AfterRendering);
        }

        /// <summary>
        /// Creates a ZoomBar for the given chart with the given ZoomBarOptions.
        /// </summary>
        /// <param name="chart">The masterchart the ZoomBar controls.</param>
        /// <param name="zoom">The ZoomBarOptions to use.</param>
        public ZoomBar(ref LightningChart chart, ZoomBarOptions zoom)
        {
            // Same sequence as the default constructor, but the caller's options object itself is
            // stored and its events are subscribed by Add_eventhandlers.
            ZoomChartOptions = zoom;
            masterchart = chart;
            Add_eventhandlers();
            InitializeComponent();
            create_zoombar();
            chartGrid.Children.Add(zoombar);
            masterchart.AfterRendering += new LightningChart.AfterRenderingEventHandler(MasterChart_AfterRendering);
        }

        /// <summary>
        /// One-time setup after the master's first render. It places the bands, handles and
        /// annotations at the master's current X range. For example, a master showing 20 to 80 on
        /// its X axis gets its window marked from 20 to 80 on the strip.
        /// </summary>
        private void MasterChart_AfterRendering(object sender, AfterRenderingEventArgs e)
        {
            InvalidateRanges(masterchart.ViewXY.XAxes[0].Minimum, masterchart.ViewXY.XAxes[0].Maximum);
            // Unsubscribing inside the handler makes this run only once. Later master changes
            // arrive through MasterChartXAxis_RangeChanged instead.
            masterchart.AfterRendering -= new LightningChart.AfterRenderingEventHandler(MasterChart_AfterRendering);
        }

        /// <summary>
        /// Options are null after Dispose; then nothing was attached and nothing needs removing.
        /// The five handlers removed here mirror the five added in Add_eventhandlers, so the two
        /// lists must change together.
        /// </summary>
        private void remove_optionhandlers()
        {
            if (ZoomChartOptions != null)
            {
                ZoomChartOptions.SeriesToUse.PointlineSeries.OptionsPropertyChanged -= new EventHandler<ZoomBarOptions.PointsAndLines.PropertyChangedInOptions>(s_ZoomSeriesPropertyChanged);
                ZoomChartOptions.SeriesToUse.FreeformPointlineSeries.OptionsPropertyChanged -= new EventHandler<ZoomBarOptions.PointsAndLines.PropertyChangedInOptions>(s_FreeformZoomSeriesPropertyChanged);
                ZoomChartOptions.SeriesToUse.AreaSeries.OptionsPropertyChanged -= new EventHandler<ZoomBarOptions.AreaSeriesBased.PropertyChangedInOptions>(AreaSeries_ZoomSeriesPropertyChanged);
                ZoomChartOptions.SeriesToUse.HighlowSeries.OptionsPropertyChanged -= new EventHandler<ZoomBarOptions.AreaSeriesBased.PropertyChangedInOptions>(HighlowSeries_ZoomSeriesPropertyChanged);
                ZoomChartOptions.ZoombarProperyChanged -= new EventHandler<ZoomBarOptions.PropertyChangedInOptions>(ZoomChartOptions_ZoombarProperyChanged);
            }
        }
        /// <summary>
        /// Detaches every handler this control attached to the options, the zoombar and the master.
        /// It indexes Bands[0], Bands[1], ChartEventMarkers[0] and [1] and Annotations[0] directly,
        /// so it expects the items built by create_zoombar to still be present.
        /// </summary>
        private void remove_eventhandlers()
        {
            remove_optionhandlers();
            if (zoombar != null)
            {
                zoombar.ViewXY.Bands[0].ValuesChanged -= Band_ValuesChanged;
                zoombar.ViewXY.Bands[1].ValuesChanged -= Band_ValuesChanged;
                zoombar.PreviewMouseWheel -= new MouseWheelEventHandler(Zoombar_PreviewMouseWheel);
                zoombar.AfterRendering -= new LightningChart.AfterRenderingEventHandler(Zoombar_AfterRendering);
                zoombar.ViewXY.ChartEventMarkers[0].DraggedByUser -= new MouseEventHandler(EventMarkers_DraggedByUser);
                zoombar.ViewXY.ChartEventMarkers[1].DraggedByUser -= new MouseEventHandler(EventMarkers_DraggedByUser);
                if (zoombar.ViewXY.Annotations[0] != null)
                {
                    // The annotation drag handler is removed from every annotation; there is one
                    // annotation per master Y axis.
                    for (int i = 0; i < zoombar.ViewXY.Annotations.Count; i++)
                    {
                        zoombar.ViewXY.Annotations[i].DraggedByUser -= new MouseEventHandler(Annotation_DraggedByUser);
                    }
                }
            }
            if (masterchart != null)
            {
                // The Y range handler is removed from every master Y axis, and the X range handler
                // from XAxes[0]. The same set is attached by create_zoombar or InvalidateYAxis.
                if (masterchart.ViewXY != null)
                    for (int i = 0; i < masterchart.ViewXY.YAxes.Count; i++)
                        masterchart.ViewXY.YAxes[i].RangeChanged -= new ElvaRo.WPF.ChartingMVVM.Axes.AxisBase.RangeChangedEventHandler(MasterChartYAxis_RangeChanged);

                if (masterchart.ViewXY != null)
                    masterchart.ViewXY.XAxes[0].RangeChanged -= new ElvaRo.WPF.ChartingMVVM.Axes.AxisBase.RangeChangedEventHandler(MasterChartXAxis_RangeChanged);
            }
        }

        /// <summary>
        /// Handles a drag of one of the Y range rectangles. It finds which annotation was dragged
        /// by comparing the sender with each annotation; if none matches, index 0 is used.
        /// </summary>
        private void Annotation_DraggedByUser(object sender, MouseEventArgs e)
        {
            int annIndex = 0;
            for (int i = 0; i < zoombar.ViewXY.Annotations.Count; i++)
            {
                if (sender as AnnotationXY == zoombar.ViewXY.Annotations[i])
                    annIndex = i;
            }
            // The dragged rectangle's X bounds become the new window: Bands[0] ends at its left
            // edge and Bands[1] starts at its right edge. For example, a rectangle dragged to
            // cover 40 to 60 on a 0 to 100 axis leaves the inner band edges at 40 and 60.
            zoombar.BeginUpdate();
            zoombar.ViewXY.Bands[0].m_dValueEnd = zoombar.ViewXY.Annotations[annIndex].m_boundsAxisValues.XMin;
            zoombar.ViewXY.Bands[1].m_dValueBegin = zoombar.ViewXY.Annotations[annIndex].m_boundsAxisValues.XMax;
            zoombar.EndUpdate();
            masterchart.BeginUpdate();
            // The master X handler is removed while the master range is set, so
            // MasterChartXAxis_RangeChanged does not run InvalidateRanges in the middle of this
            // write. It is added back right after.
            masterchart.ViewXY.XAxes[0].RangeChanged -= MasterChartXAxis_RangeChanged;
            masterchart.ViewXY.XAxes[0].SetRange(zoombar.ViewXY.Bands[0].ValueEnd, zoombar.ViewXY.Bands[1].ValueBegin);
            masterchart.ViewXY.XAxes[0].RangeChanged += MasterChartXAxis_RangeChanged;
            // The master Y axis with the same index as the annotation takes the rectangle's Y
            // bounds. Its handler is detached so MasterChartYAxis_RangeChanged does not write the
            // same values back into the annotation.
            masterchart.ViewXY.YAxes[annIndex].RangeChanged -= MasterChartYAxis_RangeChanged;
            masterchart.ViewXY.YAxes[annIndex].SetRange(zoombar.ViewXY.Annotations[annIndex].m_boundsAxisValues.m_dYMin, zoombar.ViewXY.Annotations[annIndex].m_boundsAxisValues.m_dYMax);
            masterchart.ViewXY.YAxes[annIndex].RangeChanged += MasterChartYAxis_RangeChanged;
            masterchart.EndUpdate();
        }
        /// <summary>
        /// Runs after each zoombar render and pulls the handles and annotations back onto the band
        /// edges if they differ. Handles and annotations can fall out of step because other code
        /// writes band fields directly. The flag records whether anything had to be corrected.
        /// </summary>
        private void Zoombar_AfterRendering(object sender, AfterRenderingEventArgs e)
        {
            bool updateRequired = false;
            // Marker 0 belongs at the end of Bands[0] and marker 1 at the start of Bands[1]; each
            // is moved only if its stored X value differs.
            if (zoombar.ViewXY.Bands[0].m_dValueEnd != zoombar.ViewXY.ChartEventMarkers[0].m_dXValue)
            {
                zoombar.ViewXY.ChartEventMarkers[0].m_dXValue = zoombar.ViewXY.Bands[0].m_dValueEnd;
                updateRequired = true;
            }
            if (zoombar.ViewXY.Bands[1].m_dValueBegin != zoombar.ViewXY.ChartEventMarkers[1].m_dXValue)
            {
                zoombar.ViewXY.ChartEventMarkers[1].m_dXValue = zoombar.ViewXY.Bands[1].m_dValueBegin;
                updateRequired = true;
            }
            // Annotations are realigned only when there is more than one; with a single Y axis
            // this step is skipped.
            if (zoombar.ViewXY.Annotations.Count > 1)
            {
                for (int i = 0; i < zoombar.ViewXY.Annotations.Count; i++)
                {
                    if (zoombar.ViewXY.Annotations[i].AxisValuesBoundaries.m_dXMin != zoombar.ViewXY.Bands[0].m_dValueEnd || zoombar.ViewXY.Annotations[i].AxisValuesBoundaries.m_dXMax != zoombar.ViewXY.Bands[1].m_dValueBegin)
                    {
                        // The drag handler is taken off while the bounds are written and put back
                        // afterwards, so each annotation keeps exactly one subscription.
                        zoombar.ViewXY.Annotations[i].DraggedByUser -= Annotation_DraggedByUser;
                        zoombar.ViewXY.Annotations[i].AxisValuesBoundaries.m_dXMin = zoombar.ViewXY.Bands[0].m_dValueEnd;
                        zoombar.ViewXY.Annotations[i].AxisValuesBoundaries.m_dXMax = zoombar.ViewXY.Bands[1].m_dValueBegin;
                        zoombar.ViewXY.Annotations[i].DraggedByUser += Annotation_DraggedByUser;
                        updateRequired = true;
                    }
                }
            }
            // An empty BeginUpdate and EndUpdate pair makes the chart update with the corrected
            // values. On the next render everything already matches, the flag stays false and the
            // loop stops.
            if (updateRequired)
            {
                zoombar.BeginUpdate();
                zoombar.EndUpdate();
            }
        }
        /// <summary>
        /// Gets and sets the current ZoomBarOption.
        /// </summary>
        public ZoomBarOptions ZoomBarOptions
        {
            get
            {
                return ZoomChartOptions;
            }
            set
            {
                // Handlers move from the old options object to the new one. The zoombar is not
                // rebuilt here, so the new settings apply only through the handlers and methods
                // that read ZoomChartOptions later.
                remove_optionhandlers();
                ZoomChartOptions = value;
                Add_eventhandlers();
            }

        }

        /// <summary>
        /// Add's a margin to the Y axis when autofitting data.
        /// </summary>
        /// <remarks>
        ///The same value is substracted from the minimum.
        /// </remarks>
        public double MarginToAdd
        {
            get { return _MarginToAdd; }
            set
            {
                // Setting the margin reapplies autoscaling at once. For example, if ZoomToFit
                // leaves a Y axis at 0 to 50, a margin of 5 gives -5 to 55. When AutoFitForAllData
                // is off, the value is stored but not used.
                _MarginToAdd = value;
                AutoScaleZoombar();
            }
        }

        /// <summary>
        /// Reacts to option changes that are not tied to one series type. ShowYAxisRange shows or
        /// hides every annotation at once. AutoFit reruns AutoScaleZoombar, which picks its mode
        /// from AutoFitForAllData.
        /// </summary>
        private void ZoomChartOptions_ZoombarProperyChanged(object sender, ZoomBarOptions.PropertyChangedInOptions e)
        {
            zoombar.BeginUpdate();
            if (e.PropertyToChange == PropertyToChange.ShowYAxisRange)
            {
                for (int i = 0; i < zoombar.ViewXY.Annotations.Count; i++)
                {
                    zoombar.ViewXY.Annotations[i].Visible = ZoomChartOptions.ShowYaxis;
                }
            }
            if (e.PropertyToChange == PropertyToChange.AutoFit)
            {
                AutoScaleZoombar();
            }
            zoombar.EndUpdate();
        }

        private void Add_eventhandlers()
        {
            // Null options, as after Dispose, attach nothing. Four handlers follow the series
            // groups and one follows general zoom bar properties; each is added once per call, so
            // calling this twice without remove_optionhandlers would double them.
            if (ZoomChartOptions != null)
            {
                ZoomChartOptions.SeriesToUse.PointlineSeries.OptionsPropertyChanged += new EventHandler<ZoomBarOptions.PointsAndLines.PropertyChangedInOptions>(s_ZoomSeriesPropertyChanged);
                ZoomChartOptions.SeriesToUse.FreeformPointlineSeries.OptionsPropertyChanged += new EventHandler<ZoomBarOptions.PointsAndLines.PropertyChangedInOptions>(s_FreeformZoomSeriesPropertyChanged);
                ZoomChartOptions.SeriesToUse.AreaSeries.OptionsPropertyChanged += new EventHandler<ZoomBarOptions.AreaSeriesBased.PropertyChangedInOptions>(AreaSeries_ZoomSeriesPropertyChanged);
                ZoomChartOptions.SeriesToUse.HighlowSeries.OptionsPropertyChanged += new EventHandler<ZoomBarOptions.AreaSeriesBased.PropertyChangedInOptions>(HighlowSeries_ZoomSeriesPropertyChanged);
                ZoomChartOptions.ZoombarProperyChanged += new EventHandler<ZoomBarOptions.PropertyChangedInOptions>(ZoomChartOptions_ZoombarProperyChanged);
            }
        }
        private void HighlowSeries_ZoomSeriesPropertyChanged(object sender, ZoomBarOptions.AreaSeriesBased.PropertyChangedInOptions e)
        {
            zoombar.BeginUpdate();
            // The loop runs over the master's series count but indexes the zoombar's collection.
            // The series are copied first when the two counts differ, so the counts match.
            if (masterchart.ViewXY.HighLowSeries.Count != zoombar.ViewXY.HighLowSeries.Count)
                CopyHighLowSeries();
            for (int i = 0; i < masterchart.ViewXY.HighLowSeries.Count; i++)
            {
                // Only the part named by PropertyToChange is updated. The high and low sides share
                // one option flag for lines and one for points.
                if (e.PropertyToChange == PropertyToChange.Lines)
                {
                    zoombar.ViewXY.HighLowSeries[i].LineVisibleHigh = ZoomBarOptions.SeriesToUse.HighlowSeries.LineVisible;
                    zoombar.ViewXY.HighLowSeries[i].LineVisibleLow = ZoomBarOptions.SeriesToUse.HighlowSeries.LineVisible;
                }
                else if (e.PropertyToChange == PropertyToChange.Points)
                {
                    zoombar.ViewXY.HighLowSeries[i].PointsVisibleHigh = ZoomBarOptions.SeriesToUse.HighlowSeries.PointsVisible;
                    zoombar.ViewXY.HighLowSeries[i].PointsVisibleLow = ZoomBarOptions.SeriesToUse.HighlowSeries.PointsVisible;
                }
                else if (e.PropertyToChange == PropertyToChange.Fill)
                {
                    // When fill is on, the colors are taken again from the master series at the
                    // same index. When fill is off, all four colors become transparent, which
                    // hides both the normal and the reverse fill without removing the series.
                    zoombar.ViewXY.HighLowSeries[i].Fill.GradientColor = ZoomChartOptions.SeriesToUse.HighlowSeries.FillVisible ? masterchart.ViewXY.HighLowSeries[i].Fill.GradientColor : Colors.Transparent;
                    zoombar.ViewXY.HighLowSeries[i].Fill.Color = ZoomChartOptions.SeriesToUse.HighlowSeries.FillVisible ? masterchart.ViewXY.HighLowSeries[i].Fill.Color : Colors.Transparent;
                    zoombar.ViewXY.HighLowSeries[i].ReverseFill.GradientColor = ZoomChartOptions.SeriesToUse.HighlowSeries.FillVisible ? masterchart.ViewXY.HighLowSeries[i].ReverseFill.GradientColor : Colors.Transparent;
                    zoombar.ViewXY.HighLowSeries[i].ReverseFill.Color = ZoomChartOptions.SeriesToUse.HighlowSeries.FillVisible ? masterchart.ViewXY.HighLowSeries[i].ReverseFill.Color : Colors.Transparent;
                }
            }
            zoombar.EndUpdate();
        }
        /// <summary>
        /// Same pattern as the high-low handler. It recopies the area series when the counts
        /// differ, so each index names the same series on both charts. It then applies only the
        /// changed part (lines, points or fill) to every copy.
        /// </summary>
        private void AreaSeries_ZoomSeriesPropertyChanged(object sender, ZoomBarOptions.AreaSeriesBased.PropertyChangedInOptions e)
        {
            zoombar.BeginUpdate();
            if (masterchart.ViewXY.AreaSeries.Count != zoombar.ViewXY.AreaSeries.Count)
                CopyAreaSeries();
            for (int i = 0; i < masterchart.ViewXY.AreaSeries.Count; i++)
            {
                if (e.PropertyToChange == PropertyToChange.Lines)
                {
                    zoombar.ViewXY.AreaSeries[i].LineVisible = ZoomBarOptions.SeriesToUse.AreaSeries.LineVisible;
                }
                else if (e.PropertyToChange == PropertyToChange.Points)
                {
                    zoombar.ViewXY.AreaSeries[i].PointsVisible = ZoomBarOptions.SeriesToUse.AreaSeries.PointsVisible;
                }
                else if (e.PropertyToChange == PropertyToChange.Fill)
                {
                    // Fill on restores the master's colors for that index; fill off makes both
                    // colors transparent.
                    zoombar.ViewXY.AreaSeries[i].Fill.GradientColor = ZoomChartOptions.SeriesToUse.AreaSeries.FillVisible ? masterchart.ViewXY.AreaSeries[i].Fill.GradientColor : Colors.Transparent;
                    zoombar.ViewXY.AreaSeries[i].Fill.Color = ZoomChartOptions.SeriesToUse.AreaSeries.FillVisible ? masterchart.ViewXY.AreaSeries[i].Fill.Color : Colors.Transparent;
                }
            }
            zoombar.EndUpdate();
        }
        /// <summary>
        /// Freeform series have only line and point switches. A Fill change arrives here but
        /// matches neither branch, so it changes nothing apart from the possible recopy.
        /// </summary>
        private void s_FreeformZoomSeriesPropertyChanged(object sender, ZoomBarOptions.PointsAndLines.PropertyChangedInOptions e)
        {
            zoombar.BeginUpdate();
            if (masterchart.ViewXY.FreeformPointLineSeries.Count != zoombar.ViewXY.FreeformPointLineSeries.Count)
                CopyFreeformPointLineSeries();
            for (int i = 0; i < masterchart.ViewXY.FreeformPointLineSeries.Count; i++)
            {
                if (e.PropertyToChange == PropertyToChange.Lines)
                {
                    zoombar.ViewXY.FreeformPointLineSeries[i].LineVisible = ZoomBarOptions.SeriesToUse.FreeformPointlineSeries.LineVisible;
                }
                else if (e.PropertyToChange == PropertyToChange.Points)
                {
                    zoombar.ViewXY.FreeformPointLineSeries[i].PointsVisible = ZoomBarOptions.SeriesToUse.FreeformPointlineSeries.PointsVisible;
                }
            }
            zoombar.EndUpdate();
        }
        private void s_ZoomSeriesPropertyChanged(object sender, ZoomBarOptions.PointsAndLines.PropertyChangedInOptions e)
        {
            // Same pattern for PointLineSeries. The copies are resynced by count, then each copy's
            // line or point visibility is set from the options.
            zoombar.BeginUpdate();
            if (masterchart.ViewXY.PointLineSeries.Count != zoombar.ViewXY.PointLineSeries.Count)
                CopyPointLineSeries();
            for (int i = 0; i < masterchart.ViewXY.PointLineSeries.Count; i++)
            {
                if (e.PropertyToChange == PropertyToChange.Lines)
                {
                    zoombar.ViewXY.PointLineSeries[i].LineVisible = ZoomBarOptions.SeriesToUse.PointlineSeries.LineVisible;
                }
                else if (e.PropertyToChange == PropertyToChange.Points)
                {
                    zoombar.ViewXY.PointLineSeries[i].PointsVisible = ZoomBarOptions.SeriesToUse.PointlineSeries.PointsVisible;
                }
            }
            zoombar.EndUpdate();
        }
        /// <summary>
        /// Updates the ZoomBar so that it handles the new masterChart reference
        /// </summary>
        /// <param name="chart"> Changes the masterChart to this chart.</param>
        public void UpdateReference(ref LightningChart chart)
        {
            // This overload replaces the options with defaults. The old zoombar is taken out of
            // chartGrid and disposed with its handlers first.
            if (zoombar != null)
                chartGrid.Children.Remove(zoombar);
            // Dispose clears the options, the zoombar and the master and removes their handlers.
            // The new master and options must therefore be assigned after it, not before.
            this.Dispose();
            masterchart = chart;
            ZoomChartOptions = new ZoomBarOptions();
            Add_eventhandlers();
            create_zoombar();
            chartGrid.Children.Add(zoombar);
            // Unlike the constructors, this places the window straight from the new master's
            // current X range; no AfterRendering handler is attached here.
            InvalidateRanges(masterchart.ViewXY.XAxes[0].Minimum, masterchart.ViewXY.XAxes[0].Maximum);
        }
        /// <summary>
        /// Updates the ZoomBar so that it handles the new masterChart reference and updates the new ZoomBarOptions.
        /// </summary>
        /// <param name="chart">Changes the masterChart to this chart.</param>
        /// <param name="options">Changes the ZoomBarOptions to these options.</param>
        public void UpdateReference(ref LightningChart chart, ZoomBarOptions options)
        {
            // Same rebuild as the other overload, but it keeps the given options. Passing the same
            // object as before works: Dispose removed its handlers and Add_eventhandlers attaches
            // them once again.
            if (zoombar != null)
                chartGrid.Children.Remove(zoombar);
            this.Dispose();
            masterchart = chart;
            ZoomChartOptions = options;
            Add_eventhandlers();
            create_zoombar();
            chartGrid.Children.Add(zoombar);
            InvalidateRanges(masterchart.ViewXY.XAxes[0].Minimum, masterchart.ViewXY.XAxes[0].Maximum);
        }

        /// <summary>
        /// Disposes the ZoomBar chart and releases the masterchart reference.
        /// </summary>
        public void Dispose()
        {
            // Handlers are removed first, while the options, zoombar and master are still set,
            // because remove_eventhandlers reads all three. The whole block is skipped when the
            // options are already null, so a second Dispose does nothing beyond the null checks.
            if (ZoomChartOptions != null)
            {
                remove_eventhandlers();
                ZoomChartOptions = null;
            }
            if (zoombar != null)
            {
                // The zoombar chart is disposed and dropped. The master chart is only dereferenced
                // here, never disposed.
                zoombar.Dispose();
                zoombar = null;
            }

            if (masterchart != null)
                masterchart = null;
        }

        private void create_zoombar()
        {
            // Building order matters. The X value type is taken from the master so DateTime labels
            // match. InvalidateYAxis adds the extra Y axes that annotations and series later
            // index. The bands are added before CreateHandleEventMarkers, which reads Bands[0] and
            // Bands[1].
            zoombar = new LightningChart() { ChartName = nameof(zoombar) };
            zoombar.BeginUpdate();

            // Black chart and graph backgrounds, with every grid turned off, keep the strip plain
            // behind the copied series.
            zoombar.ChartBackground.GradientFill = GradientFill.Solid;
            zoombar.ChartBackground.Color = System.Windows.Media.Colors.Black;
            zoombar.ViewXY.XAxes.Add(new ElvaRo.WPF.ChartingMVVM.Axes.AxisX());
            zoombar.ViewXY.YAxes.Add(new ElvaRo.WPF.ChartingMVVM.Axes.AxisY());
            zoombar.ViewXY.LegendBoxes.Add(new Views.ViewXY.LegendBoxXY());
            zoombar.ViewXY.GraphBackground.GradientFill = GradientFill.Solid;
            zoombar.ViewXY.GraphBackground.Color = System.Windows.Media.Colors.Black;
            zoombar.ViewXY.XAxes[0].MajorGrid.Visible = false;
            zoombar.ViewXY.XAxes[0].MinorGrid.Visible = false;
            zoombar.ViewXY.YAxes[0].MajorGrid.Visible = false;
            zoombar.ViewXY.YAxes[0].MinorGrid.Visible = false;
            // Segments are separated by a fixed gap of 1 that is not shrunk automatically, for the
            // segments that InvalidateYAxis mirrors from the master.
            zoombar.ViewXY.AxisLayout.SegmentsGap = 1;
            zoombar.ViewXY.AxisLayout.AutoShrinkSegmentsGap = false;
            // Thickness order is left, top, right, bottom: 80, 10, 30 and 26.
            zoombar.ViewXY.Margins = new System.Windows.Thickness(80, 10, 30, 26);
            // Built-in zoom and pan are turned off for the mouse buttons and on each axis. The
            // window can then change only through the handles, the annotations and the mouse
            // wheel, all handled by this class.
            zoombar.ViewXY.ZoomPanOptions.AltEnabled = false;
            zoombar.ViewXY.ZoomPanOptions.DevicePrimaryButtonAction = UserInteractiveDeviceButtonAction.None;
            zoombar.ViewXY.ZoomPanOptions.DeviceSecondaryButtonAction = UserInteractiveDeviceButtonAction.None;
            zoombar.ViewXY.YAxes[0].m_bZoomingEnabled = false;
            zoombar.ViewXY.XAxes[0].m_bZoomingEnabled = false;
            zoombar.ViewXY.XAxes[0].ValueType = masterchart.ViewXY.XAxes[0].ValueType;
            zoombar.ViewXY.YAxes[0].m_bPanningEnabled = false;
            zoombar.ViewXY.XAxes[0].m_bPanningEnabled = false;
            zoombar.Title.Align = ChartTitleAlignment.TopLeftMargin;
            zoombar.Title.Text = "ZoomBar";
            InvalidateYAxis();
            // Bands[0] will run from the X axis minimum to the window's left edge. Both bands use
            // the same semi-transparent fill and are not user-interactive, so they move only when
            // code sets their values.
            ElvaRo.WPF.ChartingMVVM.SeriesXY.Band band = new ElvaRo.WPF.ChartingMVVM.SeriesXY.Band();
            band.Fill.Color = System.Windows.Media.Color.FromArgb(100, 199, 121, 8);
            band.Fill.GradientColor = System.Windows.Media.Color.FromArgb(100, 199, 121, 8);
            // The wheel handler is attached to the tunnelling preview event, so a wheel turn
            // reaches Zoombar_PreviewMouseWheel before the chart's own handling.
            zoombar.PreviewMouseWheel += new MouseWheelEventHandler(Zoombar_PreviewMouseWheel);
            band.ValuesChanged += Band_ValuesChanged;
            band.AllowUserInteraction = false;
            zoombar.ViewXY.Bands.Add(band);
            // Bands[1] will run from the window's right edge to the X axis maximum. It is always
            // addressed by index 1, so the add order must stay.
            ElvaRo.WPF.ChartingMVVM.SeriesXY.Band secondband = new ElvaRo.WPF.ChartingMVVM.SeriesXY.Band();
            secondband.Fill.Color = System.Windows.Media.Color.FromArgb(100, 199, 121, 8);
            secondband.Fill.GradientColor = System.Windows.Media.Color.FromArgb(100, 199, 121, 8);
            secondband.ValuesChanged += Band_ValuesChanged;
            secondband.AllowUserInteraction = false;
            zoombar.ViewXY.Bands.Add(secondband);
            // Attached once per build; it keeps the handles and annotations on the band edges
            // after each render.
            zoombar.AfterRendering += new LightningChart.AfterRenderingEventHandler(Zoombar_AfterRendering);

            // Add Annotations.
            for (int i = 0; i < masterchart.ViewXY.YAxes.Count; i++)
            {
                // One rectangle per master Y axis, bound to the zoombar Y axis with the same
                // index; InvalidateYAxis has already added these axes. Sizing by axis-value
                // boundaries lets its bounds be read and written directly as the X window and the
                // Y range.
                ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationXY annotation = new ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationXY(zoombar.ViewXY, zoombar.ViewXY.XAxes[0], zoombar.ViewXY.YAxes[i]);
                // Only dragging is allowed; resize, rotate, anchor and target moves are off. A
                // user can shift the rectangle but cannot change its size, so an annotation drag
                // moves the window without changing its width.
                annotation.AllowUserInteraction = true;
                annotation.AllowResize = false;
                annotation.AllowRotate = false;
                annotation.AllowDragging = true;
                annotation.AllowAnchorAdjust = false;
                annotation.AllowTargetMove = false;
                annotation.TargetCoordinateSystem = AnnotationTargetCoordinates.AxisValues;
                annotation.Fill.Color = System.Windows.Media.Color.FromArgb(50, 199, 121, 8);
                annotation.BorderLineStyle.Color = System.Windows.Media.Colors.Red;
                annotation.BorderLineStyle.Width = 1;
                annotation.BorderLineStyle.AntiAliasing = LineAntialias.None;
                annotation.BorderVisible = true;
                annotation.Style = AnnotationStyle.Rectangle;
                annotation.Sizing = AnnotationXYSizing.AxisValuesBoundaries;
                annotation.Shadow.Visible = false;
                annotation.Fill.Style = RectFillStyle.ColorOnly;
                annotation.Fill.GradientFill = GradientFill.Solid;
                annotation.TextStyle.Visible = false;
                // Drawn behind the series, with no text and no highlight, so the copied data stays
                // visible through the light fill.
                annotation.Behind = true;
                annotation.Highlight = Highlight.None;
                // Each annotation's drag goes to Annotation_DraggedByUser, which finds the
                // annotation's index from the sender.
                annotation.DraggedByUser += new MouseEventHandler(Annotation_DraggedByUser);
                zoombar.ViewXY.Annotations.Add(annotation);
            }

            //Subscribe events on Y-Axes
            if (masterchart.ViewXY.YAxes.Count == 1 && ZoomChartOptions.ShowYaxis)
            {
                // Single Y axis with ShowYaxis on: annotation 0 is shown, and the master's Y and X
                // range events are followed.
                zoombar.ViewXY.Annotations[0].Visible = true;
                masterchart.ViewXY.YAxes[0].RangeChanged += new ElvaRo.WPF.ChartingMVVM.Axes.AxisBase.RangeChangedEventHandler(MasterChartYAxis_RangeChanged);
                masterchart.ViewXY.XAxes[0].RangeChanged += new ElvaRo.WPF.ChartingMVVM.Axes.AxisBase.RangeChangedEventHandler(MasterChartXAxis_RangeChanged);
            }
            else if (masterchart.ViewXY.YAxes.Count > 1 && ZoomChartOptions.ShowYaxis)
            {
                // Several Y axes with ShowYaxis on: every annotation is shown and every master Y
                // axis is followed, and the X axis is followed once.
                for (int i = 0; i < masterchart.ViewXY.YAxes.Count; i++)
                {
                    zoombar.ViewXY.Annotations[i].Visible = true;
                    masterchart.ViewXY.YAxes[i].RangeChanged += new ElvaRo.WPF.ChartingMVVM.Axes.AxisBase.RangeChangedEventHandler(MasterChartYAxis_RangeChanged);
                }
                masterchart.ViewXY.XAxes[0].RangeChanged += new ElvaRo.WPF.ChartingMVVM.Axes.AxisBase.RangeChangedEventHandler(MasterChartXAxis_RangeChanged);
            }
            else
            {
                // ShowYaxis off: annotation 0 is hidden and no master axis handler is attached in
                // this method.
                zoombar.ViewXY.Annotations[0].Visible = false;
            }
            // Each series type is copied only when the options ask for some part of it to be
            // drawn. Types skipped here can be copied later through Invalidate, which the
            // AddDataTo methods call when counts differ.
            if (ZoomChartOptions.SeriesToUse.PointlineSeries.PointsVisible || ZoomChartOptions.SeriesToUse.PointlineSeries.LineVisible)
                CopyPointLineSeries();
            if (ZoomChartOptions.SeriesToUse.FreeformPointlineSeries.PointsVisible || ZoomChartOptions.SeriesToUse.FreeformPointlineSeries.LineVisible)
                CopyFreeformPointLineSeries();
            if (ZoomChartOptions.SeriesToUse.AreaSeries.LineVisible || ZoomChartOptions.SeriesToUse.AreaSeries.PointsVisible || ZoomChartOptions.SeriesToUse.AreaSeries.FillVisible)
                CopyAreaSeries();
            if (ZoomChartOptions.SeriesToUse.HighlowSeries.LineVisible || ZoomChartOptions.SeriesToUse.HighlowSeries.PointsVisible || ZoomChartOptions.SeriesToUse.HighlowSeries.FillVisible)
                CopyHighLowSeries();
            if (ZoomChartOptions.SeriesToUse.ChartEventMarkers)
                CopyChartEventMarkers();
            if (ZoomChartOptions.SeriesToUse.LineCollections)
                CopyLineCollections();
            if (ZoomChartOptions.SeriesToUse.SampleDataBlockSeries)
                CopySampleDataBlockSeries();
            if (ZoomChartOptions.SeriesToUse.DigitalLineSeries)
                CopyDigitalLineSeries();
            if (ZoomChartOptions.SeriesToUse.SampleDataSeries)
                CopySampleDataSeries();
            if (ZoomChartOptions.SeriesToUse.StockSeries)
                CopyStockSeries();
            if (ZoomChartOptions.SeriesToUse.BarSeries)
                CopyBarSeries();
            if (ZoomChartOptions.SeriesToUse.IntensityGridSeries)
                CopyIntensityGridSeries();
            if (ZoomChartOptions.SeriesToUse.IntensityMeshSeries)
                CopyIntensityMeshSeries();
            if (ZoomChartOptions.SeriesToUse.PolygonSeries)
                CopyPolygonSeries();
            if (ZoomChartOptions.SeriesToUse.LiteFreeFormLineSeries)
                CopyliteFreeformLineSeries();
            if (ZoomChartOptions.SeriesToUse.LiteLineSeries)
                CopyLiteLineSeries();

            // The markers are created after the series copy, unless CopyChartEventMarkers has
            // already cleared them and rebuilt them itself.
            if (zoombar.ViewXY.ChartEventMarkers.Count == 0)
                CreateHandleEventMarkers();
            // Autoscaling runs after the series copies, so ZoomToFit (when enabled) sees the
            // copied data. It also runs after the handles exist. In either mode it places the
            // outer band edges at the zoombar's X limits.
            AutoScaleZoombar();

            // The legend box added at the start of the build is hidden once everything else is in
            // place.
            zoombar.ViewXY.LegendBoxes[0].Visible = false;

            zoombar.EndUpdate();

        }

        /// <summary>
        /// Creates predefined eventmarkers
        /// </summary>
        private void CreateHandleEventMarkers()
        {
            // Builds the two window handles as markers 0 and 1. Marker 0 marks the end of Bands[0]
            // and marker 1 the start of Bands[1]. Every other method indexes them in this order,
            // so they must be added first and in this order.
            zoombar.BeginUpdate();
            // The offsets below use integer division, so 11 / 2 is 5. Marker 0 is shifted by -5
            // and marker 1 by +5 from their X values, which puts the two symbols on either side of
            // the window.
            int EventMarkerWitdh = 11;
            int EventMarkerheight = 40;
            ChartEventMarker EventMarker1 = new ChartEventMarker() { VerticalPosition = ChartEventMarkerVerticalPosition.GraphCenter };
            // The bitmap is loaded from an embedded resource, saved as PNG into memory, and
            // rewound to position 0 so BitmapFrame.Create reads it from the start.
            using (MemoryStream memory = new MemoryStream())
            {
                using (System.Drawing.Image image = GetResourceImage("ZoombarRectangle.png"))
                    image.Save(memory, ImageFormat.Png);
                memory.Position = 0;
                EventMarker1.Symbol.BitmapImage = System.Windows.Media.Imaging.BitmapFrame.Create(memory);
            }
            // Alpha 200 and an orange tint color the handle, and the Bitmap shape makes the marker
            // draw the loaded image instead of a built-in symbol.
            EventMarker1.Symbol.BitmapAlphaLevel = 200;
            EventMarker1.Symbol.BitmapImageTintColor = System.Windows.Media.Color.FromArgb(255, 199, 121, 8);
            EventMarker1.Highlight = Highlight.Simple;
            EventMarker1.Symbol.Shape = Shape.Bitmap;
            EventMarker1.Symbol.Width = EventMarkerWitdh;
            EventMarker1.Symbol.Height = EventMarkerheight;
            EventMarker1.Offset.X = -EventMarkerWitdh / 2;
            EventMarker1.Label.Shadow.Style = TextShadowStyle.DropShadow;
            EventMarker1.Label.HorizontalAlign = AlignmentHorizontal.Center;
            // A drag of either handle goes to EventMarkers_DraggedByUser, which tells the two
            // apart by comparing the sender with markers 0 and 1.
            EventMarker1.DraggedByUser += new MouseEventHandler(EventMarkers_DraggedByUser);
            EventMarker1.XValue = zoombar.ViewXY.Bands[0].ValueEnd;
            zoombar.ViewXY.ChartEventMarkers.Add(EventMarker1);
            ElvaRo.WPF.ChartingMVVM.EventMarkers.ChartEventMarker EventMarker2 = new ElvaRo.WPF.ChartingMVVM.EventMarkers.ChartEventMarker() { VerticalPosition = ChartEventMarkerVerticalPosition.GraphCenter };
            using (MemoryStream memory = new MemoryStream())
            {
                using (System.Drawing.Image image = GetResourceImage("ZoombarRectangle.png"))
                    image.Save(memory, ImageFormat.Png);
                memory.Position = 0;
                EventMarker2.Symbol.BitmapImage = System.Windows.Media.Imaging.BitmapFrame.Create(memory);
            }
            EventMarker2.Symbol.BitmapAlphaLevel = 200;
            EventMarker2.Symbol.BitmapImageTintColor = System.Windows.Media.Color.FromArgb(255, 199, 121, 8);
            EventMarker2.Highlight = Highlight.Simple;
            EventMarker2.Symbol.Shape = Shape.Bitmap;
            // Rotated 180 degrees, so the second handle mirrors the first across the window.
            EventMarker2.Symbol.Angle = 180;
            EventMarker2.Symbol.Width = EventMarkerWitdh;
            EventMarker2.Symbol.Height = EventMarkerheight;
            EventMarker2.Offset.X = EventMarkerWitdh / 2;
            EventMarker2.Label.Shadow.Style = TextShadowStyle.DropShadow;
            EventMarker2.DraggedByUser += new MouseEventHandler(EventMarkers_DraggedByUser);
            EventMarker2.Label.HorizontalAlign = AlignmentHorizontal.Center;
            EventMarker2.XValue = zoombar.ViewXY.Bands[1].ValueBegin;
            zoombar.ViewXY.ChartEventMarkers.Add(EventMarker2);
            //Set event marker locations to desired values
            if (zoombar.ViewXY.ChartEventMarkers.Count > 0)
            {
                // Positions are set again from the bands, and the labels show the window edges.
                // Numbers use the master X axis's label format; DateTime and Time axes convert the
                // value to a DateTime and use its default string.
                zoombar.ViewXY.ChartEventMarkers[0].XValue = zoombar.ViewXY.Bands[0].ValueEnd;
                zoombar.ViewXY.ChartEventMarkers[1].XValue = zoombar.ViewXY.Bands[1].ValueBegin;

                if (zoombar.ViewXY.XAxes[0].ValueType != AxisValueType.DateTime && zoombar.ViewXY.XAxes[0].ValueType != AxisValueType.Time)
                {
                    zoombar.ViewXY.ChartEventMarkers[0].Label.Text = zoombar.ViewXY.Bands[0].ValueEnd.ToString(this.masterchart.ViewXY.XAxes[0].GetLabelsFormat());
                    zoombar.ViewXY.ChartEventMarkers[1].Label.Text = zoombar.ViewXY.Bands[1].ValueBegin.ToString(this.masterchart.ViewXY.XAxes[0].GetLabelsFormat());
                }
                else
                {
                    zoombar.ViewXY.ChartEventMarkers[0].Label.Text = zoombar.ViewXY.XAxes[0].AxisValueToDateTime(zoombar.ViewXY.Bands[0].ValueEnd).ToString();
                    zoombar.ViewXY.ChartEventMarkers[1].Label.Text = zoombar.ViewXY.XAxes[0].AxisValueToDateTime(zoombar.ViewXY.Bands[1].ValueBegin).ToString();
                }
            }
            zoombar.EndUpdate();
        }

        /// <summary>
        /// Invalidates the data length with the correct length from the masterchart.
        /// </summary>
        public void InvalidateYAxis()
        {
            // Mirrors the master's segment and Y axis layout, so index i on the zoombar matches
            // index i on the master. The zoombar's axes get no titles and no user interaction.
            zoombar.ViewXY.XAxes[0].Title.Visible = false;
            zoombar.ViewXY.XAxes[0].AllowUserInteraction = false;

            zoombar.ViewXY.YAxes[0].Title.Visible = false;
            zoombar.ViewXY.YAxes[0].AllowUserInteraction = false;
            zoombar.ViewXY.YAxes[0].AutoDivSeparationPercent = 5;

            // With one master segment nothing is added. For example, a master with 3 segments
            // gives the zoombar new segments 1 and 2 with the same heights, and segment 0's height
            // is copied last onto the zoombar's existing first segment.
            if (masterchart.ViewXY.AxisLayout.Segments.Count > 1)
            {
                for (int i = 1; i < masterchart.ViewXY.AxisLayout.Segments.Count; i++)
                {
                    zoombar.ViewXY.AxisLayout.Segments.Add(new Views.ViewXY.YAxisSegment { Height = masterchart.ViewXY.AxisLayout.Segments[i].Height });
                }
                zoombar.ViewXY.AxisLayout.Segments[0].Height = masterchart.ViewXY.AxisLayout.Segments[0].Height;
            }
            // For a master with 3 Y axes, axes 1 and 2 are added hidden and without labels, each
            // in the master axis's segment. Annotations and series later use these indexes. Axis 0
            // also loses its labels, and the master's Y axes layout and auto placement are copied.
            if (masterchart.ViewXY.YAxes.Count > 1)
            {
                for (int i = 1; i < masterchart.ViewXY.YAxes.Count; i++)
                {
                    zoombar.ViewXY.YAxes.Add(new AxisY
                    {
                        Title = new Titles.AxisYTitle { Visible = false },
                        AllowUserInteraction = false,
                        SegmentIndex = masterchart.ViewXY.YAxes[i].SegmentIndex,
                        m_bPanningEnabled = false,
                        m_bZoomingEnabled = false,
                        LabelsVisible = false,
                        MajorGrid = new GridOptions()
                        {
                            Visible = false,
                        },
                        MinorGrid = new GridOptions()
                        {
                            Visible = false,
                        }
                    });
                    zoombar.ViewXY.YAxes[i].SegmentIndex = masterchart.ViewXY.YAxes[i].SegmentIndex;

                }
                zoombar.ViewXY.YAxes[0].LabelsVisible = false;
                zoombar.ViewXY.AxisLayout.YAxesLayout = masterchart.ViewXY.AxisLayout.YAxesLayout;
                zoombar.ViewXY.AxisLayout.YAxisAutoPlacement = masterchart.ViewXY.AxisLayout.YAxisAutoPlacement;
            }

            // The handler branches depend on how many annotations exist. When called from
            // create_zoombar there are none yet, so the final branch runs and only removes the
            // master X handler; create_zoombar attaches the handlers itself afterwards.
            if (zoombar.ViewXY.Annotations.Count == 1 && masterchart.ViewXY.YAxes.Count == 1 && ZoomChartOptions.ShowYaxis)
            {
                zoombar.ViewXY.Annotations[0].Visible = true;
                masterchart.ViewXY.YAxes[0].RangeChanged += new ElvaRo.WPF.ChartingMVVM.Axes.AxisBase.RangeChangedEventHandler(MasterChartYAxis_RangeChanged);
                masterchart.ViewXY.XAxes[0].RangeChanged += new ElvaRo.WPF.ChartingMVVM.Axes.AxisBase.RangeChangedEventHandler(MasterChartXAxis_RangeChanged);
            }
            else if (zoombar.ViewXY.Annotations.Count == 1)
            {
                zoombar.ViewXY.Annotations[0].Visible = false;
                masterchart.ViewXY.YAxes[0].RangeChanged -= new ElvaRo.WPF.ChartingMVVM.Axes.AxisBase.RangeChangedEventHandler(MasterChartYAxis_RangeChanged);
                masterchart.ViewXY.XAxes[0].RangeChanged -= new ElvaRo.WPF.ChartingMVVM.Axes.AxisBase.RangeChangedEventHandler(MasterChartXAxis_RangeChanged);
            }
            else if (zoombar.ViewXY.Annotations.Count > 0 && ZoomChartOptions.ShowYaxis)
            {
                for (int i = 0; i < zoombar.ViewXY.Annotations.Count; i++)
                {
                    zoombar.ViewXY.Annotations[i].Visible = true;
                    masterchart.ViewXY.YAxes[i].RangeChanged += new ElvaRo.WPF.ChartingMVVM.Axes.AxisBase.RangeChangedEventHandler(MasterChartYAxis_RangeChanged);
                }
                masterchart.ViewXY.XAxes[0].RangeChanged += new ElvaRo.WPF.ChartingMVVM.Axes.AxisBase.RangeChangedEventHandler(MasterChartXAxis_RangeChanged);
            }
            else
            {
                for (int i = 0; i < zoombar.ViewXY.Annotations.Count; i++)
                {
                    zoombar.ViewXY.Annotations[i].Visible = false;
                    masterchart.ViewXY.YAxes[i].RangeChanged -= new ElvaRo.WPF.ChartingMVVM.Axes.AxisBase.RangeChangedEventHandler(MasterChartYAxis_RangeChanged);
                }
                masterchart.ViewXY.XAxes[0].RangeChanged -= new ElvaRo.WPF.ChartingMVVM.Axes.AxisBase.RangeChangedEventHandler(MasterChartXAxis_RangeChanged);
            }
        }

        private void MasterChartYAxis_RangeChanged(object sender, ElvaRo.WPF.ChartingMVVM.Axes.RangeChangedEventArgs e)
        {
            // Finds the master Y axis that raised the event and copies its new range into the
            // annotation with the same index. For example, axis 1 changing to -10 to 10 sets
            // annotation 1's Y bounds to -10 and 10. A sender that matches no axis falls back to
            // index 0.
            int index = 0;
            for (int i = 0; i < masterchart.ViewXY.YAxes.Count; i++)
            {
                if (sender as AxisY == masterchart.ViewXY.YAxes[i])
                    index = i;
            }
            zoombar.BeginUpdate();
            zoombar.ViewXY.Annotations[index].AxisValuesBoundaries.YMin = e.NewMin;
            zoombar.ViewXY.Annotations[index].AxisValuesBoundaries.YMax = e.NewMax;
            zoombar.EndUpdate();
        }

        private void AutoScaleZoombar()
        {
            // Has two modes. With AutoFitForAllData on, the zoombar fits all of its own data and
            // then widens every Y axis by the margin. Otherwise it copies the master's current X
            // and Y ranges once per DoAutoScale.
            if (ZoomChartOptions.AutoFitForAllData)
            {
                zoombar.ViewXY.ZoomToFit(); // Zoom to Fit does architecturally only take in consideration exact axis limits
                // so add a margin manually to each axis
                for (int i = 0; i < zoombar.ViewXY.YAxes.Count; i++)
                {
                    zoombar.ViewXY.YAxes[i].Maximum += this._MarginToAdd;
                    zoombar.ViewXY.YAxes[i].Minimum -= this._MarginToAdd;
                }
                // Bands[0] starts and Bands[1] ends at the zoombar's new axis limits, so the
                // shading reaches both plot edges. The inner edges, which form the window, are
                // left unchanged.
                if (zoombar.ViewXY.Bands.Count > 0)
                {
                    zoombar.ViewXY.Bands[0].m_dValueBegin = zoombar.ViewXY.XAxes[0].m_dMinimum;
                    zoombar.ViewXY.Bands[1].m_dValueEnd = zoombar.ViewXY.XAxes[0].m_dMaximum;
                }

            }
            else if(this.autoscaleforzoombar)
            {
                // The zoombar and the master have the same Y axis count after InvalidateYAxis, so
                // each index exists on both charts.
                zoombar.ViewXY.XAxes[0].Minimum = masterchart.ViewXY.XAxes[0].Minimum;
                zoombar.ViewXY.XAxes[0].Maximum = masterchart.ViewXY.XAxes[0].Maximum;
                for (int i = 0; i < zoombar.ViewXY.YAxes.Count; i++)
                {
                    zoombar.ViewXY.YAxes[i].Maximum = masterchart.ViewXY.YAxes[i].Maximum;
                    zoombar.ViewXY.YAxes[i].Minimum = masterchart.ViewXY.YAxes[i].Minimum;
                }
                // The flag is cleared after one copy. If the copy ran on every call, the overview
                // axes would follow the master's zoomed window instead of staying wide.
                autoscaleforzoombar = false;
                if (zoombar.ViewXY.Bands.Count > 0)
                {
                    zoombar.ViewXY.Bands[0].m_dValueBegin = zoombar.ViewXY.XAxes[0].m_dMinimum;
                    zoombar.ViewXY.Bands[1].m_dValueEnd = zoombar.ViewXY.XAxes[0].m_dMaximum;
                }
            }
        }

        /// <summary>
        /// Autoscales the zombar to fit all data.
        /// </summary>
        public void DoAutoScale()
        {
            // Re-arms the one-shot copy and runs it at once. With AutoFitForAllData on, the fit
            // branch runs instead and the flag stays set for later.
            autoscaleforzoombar = true;
            AutoScaleZoombar();
        }
        private void CopyLineCollections()
        {
            // The old copies are cleared first, so re-copying replaces them instead of appending.
            // The other point, area, sample block and digital Copy methods work the same way.
            if (zoombar.ViewXY.LineCollections.Count > 0)
                zoombar.ViewXY.LineCollections.DisposeAllAndClear();
            for (int i = 0; i < masterchart.ViewXY.LineCollections.Count; i++)
            {
                // Each copy is built on the zoombar X axis and Y axis 0 and then takes the
                // master's AssignYAxisIndex. User interaction is off, so the copies cannot be
                // picked or dragged.
                ElvaRo.WPF.ChartingMVVM.SeriesXY.LineCollection functions = new ElvaRo.WPF.ChartingMVVM.SeriesXY.LineCollection(zoombar.ViewXY, zoombar.ViewXY.XAxes[0], zoombar.ViewXY.YAxes[0]);
                functions.AllowUserInteraction = false;
                functions.AssignYAxisIndex = masterchart.ViewXY.LineCollections[i].AssignYAxisIndex;
                functions.LineStyle = CopyLineStyle(masterchart.ViewXY.LineCollections[i].LineStyle);
                // Segment endpoints are copied field by field into a new array, so the copy does
                // not hold the master's array; clip areas are copied too.
                SegmentLine[] lines = new SegmentLine[masterchart.ViewXY.LineCollections[i].Lines.Length];
                for (int k = 0; k < masterchart.ViewXY.LineCollections[i].Lines.Length; k++)
                {
                    lines[k].AX = masterchart.ViewXY.LineCollections[i].Lines[k].AX;
                    lines[k].AY = masterchart.ViewXY.LineCollections[i].Lines[k].AY;
                    lines[k].BX = masterchart.ViewXY.LineCollections[i].Lines[k].BX;
                    lines[k].BY = masterchart.ViewXY.LineCollections[i].Lines[k].BY;
                }
                functions.Lines = lines;
                functions.SetClipAreas(masterchart.ViewXY.LineCollections[i].GetClipAreas());
                zoombar.ViewXY.LineCollections.Add(functions);
            }
        }

        private void CopyChartEventMarkers()
        {
            // The zoombar holds the two handles plus the copies, so its marker count usually
            // differs from the master's. For example, a master with 3 markers and a zoombar with 5
            // leads to a full rebuild of the handles followed by 3 new copies.
            if (masterchart.ViewXY.ChartEventMarkers.Count != zoombar.ViewXY.ChartEventMarkers.Count)
            {
                // The handles are unsubscribed before being disposed, and CreateHandleEventMarkers
                // recreates them with fresh handlers.
                if (zoombar.ViewXY.ChartEventMarkers.Count > 1)
                {
                    zoombar.ViewXY.ChartEventMarkers[0].DraggedByUser -= new MouseEventHandler(EventMarkers_DraggedByUser);
                    zoombar.ViewXY.ChartEventMarkers[1].DraggedByUser -= new MouseEventHandler(EventMarkers_DraggedByUser);
                }
                zoombar.ViewXY.ChartEventMarkers.DisposeAllAndClear();
                CreateHandleEventMarkers();
            }
            // Markers 0 and 1 of the zoombar are the range handles; every master marker is copied
            // after them.
            for (int i = 0; i < masterchart.ViewXY.ChartEventMarkers.Count; i++)
            {
                // Each copy takes the master's symbol (through ConvertPointShape), vertical
                // position, X-axis binding, X value and offset, and uses the zoombar's X axis and
                // a hidden title.
                ElvaRo.WPF.ChartingMVVM.EventMarkers.ChartEventMarker Marker = new ElvaRo.WPF.ChartingMVVM.EventMarkers.ChartEventMarker(masterchart.ViewXY,
                    ConvertPointShape(masterchart.ViewXY.ChartEventMarkers[i].m_symbol),
                    masterchart.ViewXY.ChartEventMarkers[i].m_enumVertPosition,
                    masterchart.ViewXY.ChartEventMarkers[i].m_bBindToXAxis,
                    zoombar.ViewXY.XAxes[0],
                    masterchart.ViewXY.ChartEventMarkers[i].m_dXValue,
                    new Titles.EventMarkerTitle { Visible = false },
                    new ElvaRo.WPF.ChartingMVVM.PointInt { X = masterchart.ViewXY.ChartEventMarkers[i].m_offset.X, Y = masterchart.ViewXY.ChartEventMarkers[i].m_offset.Y });
                // Copied markers cannot be dragged, so only markers 0 and 1 drive the window.
                Marker.AllowUserInteraction = false;
                zoombar.ViewXY.ChartEventMarkers.Add(Marker);
            }
        }

        /// <summary>
        /// Clears earlier high-low copies, then rebuilds one copy per master high-low series.
        /// </summary>
        private void CopyHighLowSeries()
        {
            if (zoombar.ViewXY.HighLowSeries.Count > 0)
                zoombar.ViewXY.HighLowSeries.DisposeAllAndClear();
            for (int i = 0; i < masterchart.ViewXY.HighLowSeries.Count; i++)
            {
                ElvaRo.WPF.ChartingMVVM.SeriesXY.HighLowSeries hl = new ElvaRo.WPF.ChartingMVVM.SeriesXY.HighLowSeries(zoombar.ViewXY, zoombar.ViewXY.XAxes[0], zoombar.ViewXY.YAxes[0]);
                hl.AllowUserInteraction = false;
                // Limit colors and limit values are taken from the master. Line and point
                // visibility come from the options instead, so the strip can draw the data
                // differently from the master.
                hl.ExceedColor = masterchart.ViewXY.HighLowSeries[i].ExceedColor;
                hl.DeceedColor = masterchart.ViewXY.HighLowSeries[i].DeceedColor;
                hl.ExceedLimit = masterchart.ViewXY.HighLowSeries[i].ExceedLimit;
                hl.DeceedLimit = masterchart.ViewXY.HighLowSeries[i].DeceedLimit;
                hl.LineVisible = ZoomChartOptions.SeriesToUse.HighlowSeries.LineVisible;
                hl.LineVisibleHigh = ZoomChartOptions.SeriesToUse.HighlowSeries.LineVisible;
                hl.LineVisibleLow = ZoomChartOptions.SeriesToUse.HighlowSeries.LineVisible;
                hl.AssignYAxisIndex = masterchart.ViewXY.HighLowSeries[i].AssignYAxisIndex;
                hl.PointsVisibleHigh = ZoomChartOptions.SeriesToUse.HighlowSeries.PointsVisible;
                hl.PointsVisibleLow = ZoomChartOptions.SeriesToUse.HighlowSeries.PointsVisible;
                hl.PointStyleHigh = ConvertPointShape(masterchart.ViewXY.HighLowSeries[i].PointStyleHigh);
                hl.PointStyleLow = ConvertPointShape(masterchart.ViewXY.HighLowSeries[i].PointStyleLow);
                // Fill and reverse fill are new objects. Their colors are the master's when
                // FillVisible is on and transparent otherwise, while the gradient kind is always
                // the master's.
                hl.Fill = new Fill()
                {
                    GradientColor = ZoomChartOptions.SeriesToUse.HighlowSeries.FillVisible ? masterchart.ViewXY.HighLowSeries[i].Fill.GradientColor : Colors.Transparent,
                    GradientFill = masterchart.ViewXY.HighLowSeries[i].Fill.GradientFill,
                    Color = ZoomChartOptions.SeriesToUse.HighlowSeries.FillVisible ? masterchart.ViewXY.HighLowSeries[i].Fill.Color : Colors.Transparent,
                };
                hl.ReverseFill = new Fill()
                {
                    GradientColor = ZoomChartOptions.SeriesToUse.HighlowSeries.FillVisible ? masterchart.ViewXY.HighLowSeries[i].ReverseFill.GradientColor : Colors.Transparent,
                    GradientFill = masterchart.ViewXY.HighLowSeries[i].ReverseFill.GradientFill,
                    Color = ZoomChartOptions.SeriesToUse.HighlowSeries.FillVisible ? masterchart.ViewXY.HighLowSeries[i].ReverseFill.Color : Colors.Transparent,
                };
                hl.LineStyleHigh = CopyLineStyle(masterchart.ViewXY.HighLowSeries[i].LineStyleHigh);
                hl.LineStyleLow = CopyLineStyle(masterchart.ViewXY.HighLowSeries[i].LineStyleLow);
                // Each point's X, high and low values are copied into a new array, which is added
                // in one call.
                HighLowSeriesPoint[] points = new HighLowSeriesPoint[masterchart.ViewXY.HighLowSeries[i].PointCount];
                for (int k = 0; k < masterchart.ViewXY.HighLowSeries[i].PointCount; k++)
                {
                    points[k].X = masterchart.ViewXY.HighLowSeries[i].Points[k].X;
                    points[k].YHigh = masterchart.ViewXY.HighLowSeries[i].Points[k].YHigh;
                    points[k].YLow = masterchart.ViewXY.HighLowSeries[i].Points[k].YLow;
                }
                hl.AddValues(points);
                hl.SetClipAreas(masterchart.ViewXY.HighLowSeries[i].GetClipAreas());
                zoombar.ViewXY.HighLowSeries.Add(hl);
            }
        }

        /// <summary>
        /// Rebuilds area copies with the options' line and point flags, the master's Y axis index
        /// and styles, and a fill that is transparent when FillVisible is off.
        /// </summary>
        private void CopyAreaSeries()
        {
            if (zoombar.ViewXY.AreaSeries.Count > 0)
                zoombar.ViewXY.AreaSeries.DisposeAllAndClear();
            for (int i = 0; i < masterchart.ViewXY.AreaSeries.Count; i++)
            {
                ElvaRo.WPF.ChartingMVVM.SeriesXY.AreaSeries area = new ElvaRo.WPF.ChartingMVVM.SeriesXY.AreaSeries(zoombar.ViewXY, zoombar.ViewXY.XAxes[0], zoombar.ViewXY.YAxes[0]);
                area.AllowUserInteraction = false;
                area.LineVisible = ZoomChartOptions.SeriesToUse.AreaSeries.LineVisible;
                area.PointsVisible = ZoomChartOptions.SeriesToUse.AreaSeries.PointsVisible;
                area.AssignYAxisIndex = masterchart.ViewXY.AreaSeries[i].AssignYAxisIndex;
                area.Fill = new Fill()
                {
                    GradientColor = ZoomChartOptions.SeriesToUse.AreaSeries.FillVisible ? masterchart.ViewXY.AreaSeries[i].Fill.GradientColor : Colors.Transparent,
                    Color = ZoomChartOptions.SeriesToUse.AreaSeries.FillVisible ? masterchart.ViewXY.AreaSeries[i].Fill.Color : Colors.Transparent,
                    GradientFill = masterchart.ViewXY.AreaSeries[i].Fill.GradientFill,
                };
                area.LineStyle = CopyLineStyle(masterchart.ViewXY.AreaSeries[i].LineStyle);
                area.PointStyle = ConvertPointShape(masterchart.ViewXY.AreaSeries[i].PointStyle);
                // Each point's X and Y are copied into a new array, which is added in one call.
                AreaSeriesPoint[] points = new AreaSeriesPoint[masterchart.ViewXY.AreaSeries[i].PointCount];
                for (int k = 0; k < masterchart.ViewXY.AreaSeries[i].PointCount; k++)
                {
                    points[k].X = masterchart.ViewXY.AreaSeries[i].Points[k].X;
                    points[k].Y = masterchart.ViewXY.AreaSeries[i].Points[k].Y;
                }
                area.AddValues(points);
                area.SetClipAreas(masterchart.ViewXY.AreaSeries[i].GetClipAreas());
                zoombar.ViewXY.AreaSeries.Add(area);

            }
        }

        /// <summary>
        /// Rebuilds one copy per master freeform series. Visibility comes from the options, and the
        /// styles are separate objects made by CopyLineStyle and ConvertPointShape.
        /// </summary>
        private void CopyFreeformPointLineSeries()
        {
            if (zoombar.ViewXY.FreeformPointLineSeries.Count > 0)
                zoombar.ViewXY.FreeformPointLineSeries.DisposeAllAndClear();
            for (int i = 0; i < masterchart.ViewXY.FreeformPointLineSeries.Count; i++)
            {
                ElvaRo.WPF.ChartingMVVM.SeriesXY.FreeformPointLineSeries areap = new ElvaRo.WPF.ChartingMVVM.SeriesXY.FreeformPointLineSeries(zoombar.ViewXY, zoombar.ViewXY.XAxes[0], zoombar.ViewXY.YAxes[0]);
                areap.AllowUserInteraction = false;
                areap.LineVisible = ZoomChartOptions.SeriesToUse.FreeformPointlineSeries.LineVisible;
                areap.PointsVisible = ZoomChartOptions.SeriesToUse.FreeformPointlineSeries.PointsVisible;
                areap.AssignYAxisIndex = masterchart.ViewXY.FreeformPointLineSeries[i].AssignYAxisIndex;
                areap.LineStyle = CopyLineStyle(masterchart.ViewXY.FreeformPointLineSeries[i].LineStyle);
                areap.PointStyle = ConvertPointShape(masterchart.ViewXY.FreeformPointLineSeries[i].PointStyle);
                SeriesPoint[] points = new SeriesPoint[masterchart.ViewXY.FreeformPointLineSeries[i].PointCount];
                for (int k = 0; k < masterchart.ViewXY.FreeformPointLineSeries[i].PointCount; k++)
                {
                    points[k].X = masterchart.ViewXY.FreeformPointLineSeries[i].Points[k].X;
                    points[k].Y = masterchart.ViewXY.FreeformPointLineSeries[i].Points[k].Y;
                }
                // The new array replaces the copy's points in one assignment rather than being
                // appended.
                areap.Points = points;
                areap.SetClipAreas(masterchart.ViewXY.FreeformPointLineSeries[i].GetClipAreas());
                zoombar.ViewXY.FreeformPointLineSeries.Add(areap);
            }
        }
        /// <summary>
        /// Builds a new PointShapeStyle from the source's stored fields: shape, size, the three
        /// colors, gradient and its direction, angle, antialiasing, body thickness and border. The
        /// copy is a separate object from the master's style, so changing one does not change the
        /// other.
        /// </summary>
        private PointShapeStyle ConvertPointShape(PointShapeStyle point)
        {
            PointShapeStyle newShape = new PointShapeStyle()
                {
                    Shape = point.m_enumShape,
                    Width = point.m_dWidth,
                    Height = point.m_dHeight,
                    Color1 = point.m_color1UI,
                    Color2 = point.m_color2UI,
                    Color3 = point.m_color3UI,
                    GradientFill = point.m_enumGradientFill,
                    LinearGradientDirection = point.m_enumLinearGradientDirection,
                    Angle = point.m_dAngle,
                    Antialiasing = point.m_bAntialiasing,
                    BodyThickness = point.m_dBodyThickness,
                    BorderColor = point.m_colorBorderUI,
                    BorderWidth = point.m_dBorderWidth
                };
            return newShape;
        }
        /// <summary>
        /// Builds a separate LineStyle from the source's color, antialiasing, pattern, pattern
        /// scale and width, for the same reason as ConvertPointShape.
        /// </summary>
        private LineStyle CopyLineStyle(LineStyle LS)
        {
            LineStyle CopyLS = new LineStyle()
            {
                Color = LS.m_colorUI,
                AntiAliasing = LS.m_enumAntiAliasing,
                Pattern = LS.m_enumPattern,
                PatternScale = LS.m_iPatternScale,
                Width = LS.m_dWidth
            };
            return CopyLS;
        }
        /// <summary>
        /// Same as the freeform copy but for PointLineSeries: the options decide visibility, the
        /// styles are copied, and the points are replaced in one assignment.
        /// </summary>
        private void CopyPointLineSeries()
        {
            if (zoombar.ViewXY.PointLineSeries.Count > 0)
                zoombar.ViewXY.PointLineSeries.DisposeAllAndClear();
            for (int i = 0; i < masterchart.ViewXY.PointLineSeries.Count; i++)
            {
                ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeries areap = new ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeries(zoombar.ViewXY, zoombar.ViewXY.XAxes[0], zoombar.ViewXY.YAxes[0]);
                areap.AllowUserInteraction = false;
                areap.LineVisible = ZoomChartOptions.SeriesToUse.PointlineSeries.LineVisible;
                areap.PointsVisible = ZoomChartOptions.SeriesToUse.PointlineSeries.PointsVisible;
                areap.AssignYAxisIndex = masterchart.ViewXY.PointLineSeries[i].AssignYAxisIndex;
                areap.PointStyle = ConvertPointShape(masterchart.ViewXY.PointLineSeries[i].PointStyle);
                areap.LineStyle = CopyLineStyle(masterchart.ViewXY.PointLineSeries[i].LineStyle);
                SeriesPoint[] points = new SeriesPoint[masterchart.ViewXY.PointLineSeries[i].PointCount];
                for (int k = 0; k < masterchart.ViewXY.PointLineSeries[i].PointCount; k++)
                {
                    points[k].X = masterchart.ViewXY.PointLineSeries[i].Points[k].X;
                    points[k].Y = masterchart.ViewXY.PointLineSeries[i].Points[k].Y;
                }
                areap.Points = points;
                areap.SetClipAreas(masterchart.ViewXY.PointLineSeries[i].GetClipAreas());
                zoombar.ViewXY.PointLineSeries.Add(areap);
            }
        }
        /// <summary>
        /// Each copy is created on the zoombar Y axis given by the master's assigned index. It
        /// takes the master's sampling frequency, color and width and receives all samples read one
        /// by one.
        /// </summary>
        private void CopySampleDataBlockSeries()
        {
            if (zoombar.ViewXY.SampleDataBlockSeries.Count > 0)
                zoombar.ViewXY.SampleDataBlockSeries.DisposeAllAndClear();
            for (int i = 0; i < masterchart.ViewXY.SampleDataBlockSeries.Count; i++)
            {
                ElvaRo.WPF.ChartingMVVM.SeriesXY.SampleDataBlockSeries sampleBlock = new ElvaRo.WPF.ChartingMVVM.SeriesXY.SampleDataBlockSeries(zoombar.ViewXY, zoombar.ViewXY.XAxes[0], zoombar.ViewXY.YAxes[masterchart.ViewXY.SampleDataBlockSeries[i].m_iAssignYAxisIndex]);
                sampleBlock.AllowUserInteraction = false;
                sampleBlock.AssignYAxisIndex = masterchart.ViewXY.SampleDataBlockSeries[i].AssignYAxisIndex;
                sampleBlock.SamplingFrequency = masterchart.ViewXY.SampleDataBlockSeries[i].SamplingFrequency;
                sampleBlock.Color = masterchart.ViewXY.SampleDataBlockSeries[i].Color;
                sampleBlock.Width = masterchart.ViewXY.SampleDataBlockSeries[i].Width;
                // ActualPointCount sets how many samples are read with GetSampleAtIndex; a series
                // with no samples yields an empty array.
                int numberOfsamples = masterchart.ViewXY.SampleDataBlockSeries[i].ActualPointCount();
                float[] point = new float[numberOfsamples];
                for (int k = 0; k < numberOfsamples; k++)
                {
                    point[k] = masterchart.ViewXY.SampleDataBlockSeries[i].GetSampleAtIndex(k);
                }
                sampleBlock.AddSamples(point, false);
                sampleBlock.SetClipAreas(masterchart.ViewXY.SampleDataBlockSeries[i].GetClipAreas());
                zoombar.ViewXY.SampleDataBlockSeries.Add(sampleBlock);
            }
        }

        /// <summary>
        /// Rebuilds digital copies on the matching zoombar Y axis, with the master's sampling
        /// frequency, color and width, and repacks the master's bits into words for AddBits.
        /// </summary>
        private void CopyDigitalLineSeries()
        {
            if (zoombar.ViewXY.DigitalLineSeries.Count > 0)
                zoombar.ViewXY.DigitalLineSeries.DisposeAllAndClear();
            for (int i = 0; i < masterchart.ViewXY.DigitalLineSeries.Count; i++)
            {
                ElvaRo.WPF.ChartingMVVM.SeriesXY.DigitalLineSeries dLS = new
                ElvaRo.WPF.ChartingMVVM.SeriesXY.DigitalLineSeries(zoombar.ViewXY, zoombar.ViewXY.XAxes[0], zoombar.ViewXY.YAxes[masterchart.ViewXY.DigitalLineSeries[i].m_iAssignYAxisIndex]);
                dLS.AllowUserInteraction = false;
                dLS.AssignYAxisIndex = masterchart.ViewXY.DigitalLineSeries[i].AssignYAxisIndex;
                dLS.SamplingFrequency = masterchart.ViewXY.DigitalLineSeries[i].SamplingFrequency;
                dLS.Color = masterchart.ViewXY.DigitalLineSeries[i].Color;
                dLS.Width = masterchart.ViewXY.DigitalLineSeries[i].Width;
                // Bits are packed 32 per uint, lowest bit first: sample s goes to bit s % 32 of
                // word s / 32. For example, samples 1, 0, 1 at the start set Data to binary 101,
                // which is 5, before the word is stored.
                long sampleCount = masterchart.ViewXY.DigitalLineSeries[i].BitCount;
                uint[] dataArray = new uint[sampleCount / 32];
                int bitIndex = 0;
                uint Data = 0;
                int index = 0;
                for (long s = 0; s < sampleCount; s++)
                {
                    if (masterchart.ViewXY.DigitalLineSeries[i].GetSampleAtIndex(s))
                    {
                        Data |= (1U << bitIndex);
                    }
                    // Once 32 bits have been collected, the word is stored and Data and bitIndex
                    // start again from 0.
                    if (++bitIndex == 32)
                    {
                        bitIndex = 0;
                        dataArray[index++] = Data;
                        Data = 0;
                    }
                }
                dLS.AddBits(dataArray, false);
                dLS.SetClipAreas(masterchart.ViewXY.DigitalLineSeries[i].GetClipAreas());
                zoombar.ViewXY.DigitalLineSeries.Add(dLS);
            }
        }

        /// <summary>
        /// Add data to a SampleDataBlockSeries, and then add that series to the ZoomBar
        /// </summary>
        /// <param name="index"> The index of the series in the chart to which we want to add data</param>
        /// <param name="data"> The data being added to the zommbar</param>
        public void AddDataToSampleDataBlockSeries(int index, float[] data)
        {
            // If the zoombar's copy count differs from the master's, the copies are first rebuilt
            // from the master, so that index names the same series on both charts.
            if (masterchart.ViewXY.SampleDataBlockSeries.Count != zoombar.ViewXY.SampleDataBlockSeries.Count)
                Invalidate(InvalidateSeries.SampleDataBlockSeries);
            // An index beyond the zoombar's copies is ignored. The samples are appended to the
            // copy only; this method does not write to the master.
            if (zoombar.ViewXY.SampleDataBlockSeries.Count > index)
            {
                zoombar.ViewXY.SampleDataBlockSeries[index].AddSamples(data, false);
                // Autoscaling after each add is optional. In the copy-the-master mode it does
                // nothing after the first run until DoAutoScale re-arms it.
                if (ZoomChartOptions.AutoScaleForDataAdding)
                    AutoScaleZoombar();
            }
        }
        /// <summary>
        /// Add data to a PointLineSeries, and then add that series to the ZoomBar.
        /// </summary>
        /// <param name="index">The index of the series in the chart to which we want to add data.</param>
        /// <param name="data"> The data being added to the zommbar.</param>
        public void AddDataToPointLineSeries(int index, SeriesPoint[] data)
        {
            // Same sequence as the other AddDataTo methods: resync the copies by count, check the
            // index, append to the copy, then optionally autoscale.
            if (masterchart.ViewXY.PointLineSeries.Count != zoombar.ViewXY.PointLineSeries.Count)
                Invalidate(InvalidateSeries.PointlineSeries);
            if (zoombar.ViewXY.PointLineSeries.Count > index)
            {
                // The points are appended to the zoombar copy at that index.
                zoombar.ViewXY.PointLineSeries[index].AddPoints(data, false);
                if (ZoomChartOptions.AutoScaleForDataAdding)
                    AutoScaleZoombar();
            }
        }

        /// <summary>
        /// Add data to a FreeformPointLineSeries, and then add that series to the ZoomBar.
        /// </summary>
        /// <param name="index"> The index of the series in the chart to which we want to add data</param>
        /// <param name="dataX"> The X data being added to the zommbar.</param>
        /// <param name="dataY">The Y data being added to the zommbar.</param>
        public void AddDataToFreeformPointLineSeries(int index, double[] dataX, double[] dataY)
        {
            // dataX and dataY are passed to the copy's AddPoints as two parallel arrays.
            if (masterchart.ViewXY.FreeformPointLineSeries.Count != zoombar.ViewXY.FreeformPointLineSeries.Count)
                Invalidate(InvalidateSeries.FreeformPointlineSeries);
            if (zoombar.ViewXY.FreeformPointLineSeries.Count > index)
            {
                zoombar.ViewXY.FreeformPointLineSeries[index].AddPoints(dataX, dataY, false);
                if (ZoomChartOptions.AutoScaleForDataAdding)
                    AutoScaleZoombar();
            }
        }
        /// <summary>
        /// Add data to a AreaSeries, and then add that series to the ZoomBar.
        /// </summary>
        /// <param name="index"> The index of the series in the chart to which we want to add data</param>
        /// <param name="data">The data being added to the zommbar.</param>
        public void AddDataToAreaSeries(int index, AreaSeriesPoint[] data)
        {
            // Area points are appended through the copy's m_ioAddPointsToArray.
            if (masterchart.ViewXY.AreaSeries.Count != zoombar.ViewXY.AreaSeries.Count)
                Invalidate(InvalidateSeries.AreaSeries);
            if (zoombar.ViewXY.AreaSeries.Count > index)
            {
                zoombar.ViewXY.AreaSeries[index].m_ioAddPointsToArray(data, false);
                if (ZoomChartOptions.AutoScaleForDataAdding)
                    AutoScaleZoombar();
            }
        }
        /// <summary>
        /// Add data to a HighLowSeries, and then add that series to the ZoomBar.
        /// </summary>
        /// <param name="index">The index of the series in the chart to which we want to add data.</param>
        /// <param name="data">The data being added to the zommbar.</param>
        public void AddDataToHighLowSeries(int index, HighLowSeriesPoint[] data)
        {
            if (masterchart.ViewXY.HighLowSeries.Count != zoombar.ViewXY.HighLowSeries.Count)
                Invalidate(InvalidateSeries.HighlowSeries);
            if (zoombar.ViewXY.HighLowSeries.Count > index)
            {
                // High-low data goes to the copy through HandlePointsChanged.
                zoombar.ViewXY.HighLowSeries[index].HandlePointsChanged(data, false);
                if (ZoomChartOptions.AutoScaleForDataAdding)
                    AutoScaleZoombar();
            }
        }
        /// <summary>
        /// Add data to a ChartEventMarkers, and then add that eventmarker to the ZoomBar.
        /// </summary>
        /// <param name="data">The eventmarker being added to the zommbar.</param>
        public void AddDataToChartEventMarkers(ElvaRo.WPF.ChartingMVVM.EventMarkers.ChartEventMarker data)
        {
            // The zoombar's count includes the two handles, so it usually differs from the
            // master's count, and the markers are then rebuilt before the add.
            if (masterchart.ViewXY.ChartEventMarkers.Count != zoombar.ViewXY.ChartEventMarkers.Count)
                Invalidate(InvalidateSeries.ChartEventMarker);
            // The caller's marker object itself is added to the zoombar, after any rebuild.
            zoombar.ViewXY.ChartEventMarkers.Add(data);
            if (ZoomChartOptions.AutoScaleForDataAdding)
                AutoScaleZoombar();
        }
        /// <summary>
        /// Add data to a LineCollections, and then add that series to the ZoomBar.
        /// </summary>
        /// <param name="index">The index of the series in the chart to which we want to add data.</param>
        /// <param name="data"> The data being added to the zommbar.</param>
        public void AddDataToLineCollections(int index, SegmentLine[] data)
        {
            if (masterchart.ViewXY.LineCollections.Count != zoombar.ViewXY.LineCollections.Count)
                Invalidate(InvalidateSeries.LineCollections);

            // Line collections are extended by building a longer array. With 3 existing lines and
            // 2 new ones, SL has length 5 and holds the new lines at indexes 3 and 4; it then
            // replaces the copy's Lines in one assignment.
            int GivenLength = zoombar.ViewXY.LineCollections[index].Lines.Length;
            SegmentLine[] SL = new SegmentLine[GivenLength + data.Length];
            for (int i = 0; i < GivenLength; i++)
                SL[i] = zoombar.ViewXY.LineCollections[index].Lines[i];
            for (int i = 0; i < data.Length; i++)
            {
                SL[GivenLength + i] = data[i];
            }
            if (zoombar.ViewXY.LineCollections.Count > index)
            {
                zoombar.ViewXY.LineCollections[index].Lines = SL;
                if (ZoomChartOptions.AutoScaleForDataAdding)
                    AutoScaleZoombar();
            }
        }
        /// <summary>
        /// Add data to a SampleDataSeries from Single-format data, and then add that series to the ZoomBar.
        /// </summary>
        /// <param name="index">The index of the series in the chart to which we want to add data.</param>
        /// <param name="data"> The data being added to the zommbar.</param>
        public void AddDataToSampleDataSeries(int index, float[] data)
        {
            if (masterchart.ViewXY.SampleDataSeries.Count != zoombar.ViewXY.SampleDataSeries.Count)
                Invalidate(InvalidateSeries.SampleDataSeries);
            // Single-precision samples are appended to the copy at that index.
            if (zoombar.ViewXY.SampleDataSeries.Count > index)
            {
                zoombar.ViewXY.SampleDataSeries[index].AddSamples(data, false);
                if (ZoomChartOptions.AutoScaleForDataAdding)
                    AutoScaleZoombar();
            }
        }

        /// <summary>
        /// Overwrites samples of a copy in place instead of appending: data[i] goes to position
        /// FirstIndex + i. For example, FirstIndex 10 with 3 values rewrites samples 10, 11 and 12.
        /// This overload writes the single-precision sample array.
        /// </summary>
        public void UpdateDataToSampleDataSeries(int index, float[] data, int FirstIndex)
        {
            if (masterchart.ViewXY.SampleDataSeries.Count != zoombar.ViewXY.SampleDataSeries.Count)
                Invalidate(InvalidateSeries.SampleDataSeries);
            if (zoombar.ViewXY.SampleDataSeries.Count > index)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    zoombar.ViewXY.SampleDataSeries[index].SamplesSingle[FirstIndex + i] = data[i];
                }
                if (ZoomChartOptions.AutoScaleForDataAdding)
                    AutoScaleZoombar();
            }
        }

        /// <summary>
        /// Double-precision form of the in-place overwrite. It writes SamplesDouble using the same
        /// FirstIndex + i mapping.
        /// </summary>
        public void UpdateDataToSampleDataSeries(int index, double[] data, int FirstIndex)
        {
            if (masterchart.ViewXY.SampleDataSeries.Count != zoombar.ViewXY.SampleDataSeries.Count)
                Invalidate(InvalidateSeries.SampleDataSeries);
            if (zoombar.ViewXY.SampleDataSeries.Count > index)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    zoombar.ViewXY.SampleDataSeries[index].SamplesDouble[FirstIndex + i] = data[i];
                }
                if (ZoomChartOptions.AutoScaleForDataAdding)
                    AutoScaleZoombar();
            }
        }

        /// <summary>
        /// Add data to a SampleDataSeries from Double-format data, and then add that series to the ZoomBar.
        /// </summary>
        /// <param name="index">The index of the series in the chart to which we want to add data.</param>
        /// <param name="data"> The data being added to the zommbar.</param>
        public void AddDataToSampleDataSeries(int index, double[] data)
        {
            if (masterchart.ViewXY.SampleDataSeries.Count != zoombar.ViewXY.SampleDataSeries.Count)
                Invalidate(InvalidateSeries.SampleDataSeries);
            if (zoombar.ViewXY.SampleDataSeries.Count > index)
            {
                // Double-precision samples are appended to the copy at that index.
                zoombar.ViewXY.SampleDataSeries[index].AddSamples(data, false);
                if (ZoomChartOptions.AutoScaleForDataAdding)
                    AutoScaleZoombar();
            }
        }

        /// <summary>
        /// Add data to a LiteLineSeries, and then add that series to the ZoomBar.
        /// </summary>
        /// <param name="index">The index of the series in the chart to which we want to add data.</param>
        /// <param name="data"> The data being added to the zommbar.</param>
        public void AddDataToLiteLineSeries(int index, double[,] data)
        {
            if (masterchart.ViewXY.LiteLineSeries.Count != zoombar.ViewXY.LiteLineSeries.Count)
                Invalidate(InvalidateSeries.LiteLineSeries);
            if (zoombar.ViewXY.LiteLineSeries.Count > index)
            {
                // Lite line data is a two-column array with X in column 0 and Y in column 1, the
                // same layout CopyLiteLineSeries builds.
                zoombar.ViewXY.LiteLineSeries[index].AddPoints(data, false);
                if (ZoomChartOptions.AutoScaleForDataAdding)
                    AutoScaleZoombar();
            }
        }

        /// <summary>
        /// Add data to a LiteFreeFormLineSeries, and then add that series to the ZoomBar.
        /// </summary>
        /// <param name="index">The index of the series in the chart to which we want to add data.</param>
        /// <param name="data"> The data being added to the zommbar.</param>
        public void AddDataToLiteFreeFormLineSeries(int index, double[,] data)
        {
            if (masterchart.ViewXY.LiteFreeformLineSeries.Count != zoombar.ViewXY.LiteFreeformLineSeries.Count)
                Invalidate(InvalidateSeries.LiteFreeFormLineSeries);
            if (zoombar.ViewXY.LiteFreeformLineSeries.Count > index)
            {
                // The lite freeform copy takes the same two-column layout.
                zoombar.ViewXY.LiteFreeformLineSeries[index].AddPoints(data, false);
                if (ZoomChartOptions.AutoScaleForDataAdding)
                    AutoScaleZoombar();
            }
        }
        /// <summary>
        /// Add data to a StockSeries, and then add that series to the ZoomBar.
        /// </summary>
        /// <param name="index">The index of the series in the chart to which we want to add data.</param>
        /// <param name="data"> The data being added to the zommbar.</param>
        public void AddDataToStockSeries(int index, StockSeriesData[] data)
        {
            if (masterchart.ViewXY.StockSeries.Count != zoombar.ViewXY.StockSeries.Count)
                Invalidate(InvalidateSeries.StockSeries);
            if (zoombar.ViewXY.StockSeries.Count > index)
            {
                // Stock data items are appended to the copy at that index.
                zoombar.ViewXY.StockSeries[index].AddPoints(data, false);
                if (ZoomChartOptions.AutoScaleForDataAdding)
                    AutoScaleZoombar();
            }
        }
        /// <summary>
        /// Add data to a BarSeries, and then add that series to the ZoomBar.
        /// </summary>
        /// <param name="index">The index of the series in the chart to which we want to add data.</param>
        /// <param name="xval"> The X data being added to the zommbar.</param>
        /// <param name="yval">The Y data being added to the zommbar.</param>
        /// <param name="text">The text being added to the zommbar.</param>
        public void AddDataToBarSeries(int index, double xval, double yval, String text)
        {
            if (masterchart.ViewXY.BarSeries.Count != zoombar.ViewXY.BarSeries.Count)
                Invalidate(InvalidateSeries.BarSeries);
            if (zoombar.ViewXY.BarSeries.Count > index)
            {
                // Each call adds one bar value with its label text.
                zoombar.ViewXY.BarSeries[index].AddValue(xval, yval, text, false);
                if (ZoomChartOptions.AutoScaleForDataAdding)
                    AutoScaleZoombar();
            }
        }
        /// <summary>
        /// Add data to a DigitalLineSeries, and then add that series to the ZoomBar.
        /// </summary>
        /// <param name="index">The index of the series in the chart to which we want to add data.</param>
        /// <param name="data"> The data being added to the zommbar.</param>
        public void AddDataToDigitalLineSeries(int index, uint[] data)
        {
            if (masterchart.ViewXY.DigitalLineSeries.Count != zoombar.ViewXY.DigitalLineSeries.Count)
                Invalidate(InvalidateSeries.DigitallineSeries);
            if (zoombar.ViewXY.DigitalLineSeries.Count > index)
            {
                // Packed bit words are appended to the digital copy; CopyDigitalLineSeries uses
                // the same layout of 32 bits per word, lowest bit first.
                zoombar.ViewXY.DigitalLineSeries[index].AddBits(data, false);
            }
            // Here autoscaling runs whether or not the index matched a copy.
            if (ZoomChartOptions.AutoScaleForDataAdding)
                AutoScaleZoombar();
        }

        /// <summary>
        /// Each wheel notch moves both window edges by one step, inward for wheel-up and outward
        /// for wheel-down, then updates the annotations, the master X axis and the handles.
        /// </summary>
        private void Zoombar_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            masterchart.BeginUpdate();
            zoombar.BeginUpdate();
            // The step is the zoombar's X span divided by Zoomlevel. On a 0 to 100 axis with
            // Zoomlevel 10 the step is 10, and a window of 20 to 80 narrows to 30 to 70 because 20
            // + 10 < 80 - 10. A window of 40 to 60 stays as it is, because 50 is not below 50.
            if (e.Delta > 0 && zoombar.ViewXY.Bands[0].m_dValueEnd + (zoombar.ViewXY.XAxes[0].m_dMaximum - zoombar.ViewXY.XAxes[0].m_dMinimum) / ZoomChartOptions.Zoomlevel < zoombar.ViewXY.Bands[1].m_dValueBegin - (zoombar.ViewXY.XAxes[0].m_dMaximum - zoombar.ViewXY.XAxes[0].m_dMinimum) / ZoomChartOptions.Zoomlevel)
            {
                zoombar.ViewXY.Bands[0].ValueEnd += (zoombar.ViewXY.XAxes[0].m_dMaximum - zoombar.ViewXY.XAxes[0].m_dMinimum) / ZoomChartOptions.Zoomlevel;
                // The outer band edges are pinned to the axis limits again, so the shading still
                // reaches the plot edges.
                zoombar.ViewXY.Bands[0].ValueBegin = zoombar.ViewXY.XAxes[0].m_dMinimum;
                zoombar.ViewXY.Bands[1].ValueBegin -= (zoombar.ViewXY.XAxes[0].m_dMaximum - zoombar.ViewXY.XAxes[0].m_dMinimum) / ZoomChartOptions.Zoomlevel;
                zoombar.ViewXY.Bands[1].ValueEnd = zoombar.ViewXY.XAxes[0].m_dMaximum;
                // The annotations, the master X axis (with its handler detached) and the handle
                // positions and labels all take the new window.
                for (int i = 0; i < zoombar.ViewXY.Annotations.Count; i++)
                {
                    zoombar.ViewXY.Annotations[i].AxisValuesBoundaries.XMin = zoombar.ViewXY.Bands[0].m_dValueEnd;
                    zoombar.ViewXY.Annotations[i].AxisValuesBoundaries.XMax = zoombar.ViewXY.Bands[1].m_dValueBegin;
                }
                masterchart.ViewXY.XAxes[0].RangeChanged -= MasterChartXAxis_RangeChanged;
                masterchart.ViewXY.XAxes[0].SetRange(zoombar.ViewXY.Bands[0].ValueEnd, zoombar.ViewXY.Bands[1].ValueBegin);
                masterchart.ViewXY.XAxes[0].RangeChanged += MasterChartXAxis_RangeChanged;
                if (zoombar.ViewXY.ChartEventMarkers.Count > 0)
                {
                    zoombar.ViewXY.ChartEventMarkers[0].m_dXValue = zoombar.ViewXY.Bands[0].m_dValueEnd;
                    zoombar.ViewXY.ChartEventMarkers[1].m_dXValue = zoombar.ViewXY.Bands[1].m_dValueBegin;

                    if (zoombar.ViewXY.XAxes[0].m_valueType != AxisValueType.DateTime && zoombar.ViewXY.XAxes[0].m_valueType != AxisValueType.Time)
                    {
                        zoombar.ViewXY.ChartEventMarkers[0].m_label.m_strTitleText = zoombar.ViewXY.Bands[0].m_dValueEnd.ToString(this.masterchart.ViewXY.XAxes[0].GetLabelsFormat());
                        zoombar.ViewXY.ChartEventMarkers[1].m_label.m_strTitleText = zoombar.ViewXY.Bands[1].m_dValueBegin.ToString(this.masterchart.ViewXY.XAxes[0].GetLabelsFormat());
                    }
                    else
                    {
                        zoombar.ViewXY.ChartEventMarkers[0].m_label.m_strTitleText = zoombar.ViewXY.XAxes[0].AxisValueToDateTime(zoombar.ViewXY.Bands[0].ValueEnd).ToString();
                        zoombar.ViewXY.ChartEventMarkers[1].m_label.m_strTitleText = zoombar.ViewXY.XAxes[0].AxisValueToDateTime(zoombar.ViewXY.Bands[1].ValueBegin).ToString();
                    }
                }
            }
            else if (e.Delta < 0)
            {
                // Wheel-down widens the window by the same step on each side. On a 0 to 100 axis
                // with step 10, a window of 20 to 80 becomes 10 to 90.
                zoombar.ViewXY.Bands[0].ValueEnd -= (zoombar.ViewXY.XAxes[0].m_dMaximum - zoombar.ViewXY.XAxes[0].m_dMinimum) / ZoomChartOptions.Zoomlevel;
                zoombar.ViewXY.Bands[1].ValueBegin += (zoombar.ViewXY.XAxes[0].m_dMaximum - zoombar.ViewXY.XAxes[0].m_dMinimum) / ZoomChartOptions.Zoomlevel;
                zoombar.ViewXY.Bands[1].ValueEnd = zoombar.ViewXY.XAxes[0].m_dMaximum;
                zoombar.ViewXY.Bands[0].ValueBegin = zoombar.ViewXY.XAxes[0].m_dMinimum;
                for (int i = 0; i < zoombar.ViewXY.Annotations.Count; i++)
                {
                    zoombar.ViewXY.Annotations[i].AxisValuesBoundaries.XMin = zoombar.ViewXY.Bands[0].m_dValueEnd;
                    zoombar.ViewXY.Annotations[i].AxisValuesBoundaries.XMax = zoombar.ViewXY.Bands[1].m_dValueBegin;
                }
                masterchart.ViewXY.XAxes[0].RangeChanged -= MasterChartXAxis_RangeChanged;
                masterchart.ViewXY.XAxes[0].SetRange(zoombar.ViewXY.Bands[0].ValueEnd, zoombar.ViewXY.Bands[1].ValueBegin);
                masterchart.ViewXY.XAxes[0].RangeChanged += MasterChartXAxis_RangeChanged;
                if (zoombar.ViewXY.ChartEventMarkers.Count > 0)
                {
                    zoombar.ViewXY.ChartEventMarkers[0].m_dXValue = zoombar.ViewXY.Bands[0].m_dValueEnd;
                    zoombar.ViewXY.ChartEventMarkers[1].m_dXValue = zoombar.ViewXY.Bands[1].m_dValueBegin;

                    if (zoombar.ViewXY.XAxes[0].m_valueType != AxisValueType.DateTime && zoombar.ViewXY.XAxes[0].m_valueType != AxisValueType.Time)
                    {
                        zoombar.ViewXY.ChartEventMarkers[0].m_label.m_strTitleText = zoombar.ViewXY.Bands[0].m_dValueEnd.ToString(this.masterchart.ViewXY.XAxes[0].GetLabelsFormat());
                        zoombar.ViewXY.ChartEventMarkers[1].m_label.m_strTitleText = zoombar.ViewXY.Bands[1].m_dValueBegin.ToString(this.masterchart.ViewXY.XAxes[0].GetLabelsFormat());
                    }
                    else
                    {
                        zoombar.ViewXY.ChartEventMarkers[0].m_label.m_strTitleText = zoombar.ViewXY.XAxes[0].AxisValueToDateTime(zoombar.ViewXY.Bands[0].ValueEnd).ToString();
                        zoombar.ViewXY.ChartEventMarkers[1].m_label.m_strTitleText = zoombar.ViewXY.XAxes[0].AxisValueToDateTime(zoombar.ViewXY.Bands[1].ValueBegin).ToString();
                    }
                }
            }
            // The zoombar update ends before the master's, the reverse of the order in which they
            // began.
            zoombar.EndUpdate();
            masterchart.EndUpdate();
        }
        /// <summary>
        /// Returns a copy of the first embedded resource whose name contains the given text, so a
        /// short file name matches the resource's full, namespaced name.
        /// </summary>
        internal System.Drawing.Image GetResourceImage(string name)
        {
            Assembly ass = Assembly.GetExecutingAssembly();

            string ResourceName = "";

            foreach (string s in ass.GetManifestResourceNames())
            {
                if (s.Contains(name))
                {
                    ResourceName = s;
                    break;
                }
            }
            // The bitmap read from the stream is copied into a new Bitmap before the stream and
            // the source are disposed. A GDI+ Bitmap created from a stream needs that stream to
            // stay open, so returning the copy lets both be closed here.
            using (Stream imageStream = ass.GetManifestResourceStream(ResourceName))
            using (Bitmap source = new Bitmap(imageStream))
            {
                return new Bitmap(source);
            }
        }

        /// <summary>
        /// Temporarily stops the ZoomBar from being rendered.
        /// </summary>
        public void BeginUpdate()
        {
            // Forwards to the inner chart, so outside code can group several AddDataTo calls into
            // one update; it must be paired with EndUpdate.
            zoombar.BeginUpdate();
        }

        /// <summary>
        /// Restarts the ZoomBar, and renders any changes that has been made.
        /// </summary>
        public void EndUpdate()
        {
            zoombar.EndUpdate();
        }

        /// <summary>
        /// Sets the window to minVal..maxVal on the zoombar. Bands[0] runs from the axis minimum to
        /// minVal and Bands[1] from maxVal to the axis maximum. The handles and their labels sit at
        /// both edges, and each annotation spans the window in X and its master Y axis's range in
        /// Y. Nothing happens if the zoombar is gone or has no bands yet.
        /// </summary>
        void InvalidateRanges(double minVal, double maxVal, bool fireEvents = false)
        {
            LightningChart chart = zoombar;

            if (chart != null && chart.ViewXY.Bands.Count > 0)
            {

                chart.BeginUpdate();
                // For example, a window of 30 to 70 on a 0 to 100 zoombar axis gives Bands[0] the
                // span 0 to 30 and Bands[1] the span 70 to 100.
                chart.ViewXY.Bands[0].m_dValueEnd = minVal;
                chart.ViewXY.Bands[0].m_dValueBegin = chart.ViewXY.XAxes[0].m_dMinimum;
                chart.ViewXY.Bands[1].m_dValueBegin = maxVal;
                chart.ViewXY.Bands[1].m_dValueEnd = chart.ViewXY.XAxes[0].m_dMaximum;

                //Update event marker values based on selection
                chart.ViewXY.ChartEventMarkers[0].m_dXValue = minVal;
                chart.ViewXY.ChartEventMarkers[1].m_dXValue = maxVal;
                // Labels follow the same rule as in CreateHandleEventMarkers: the master's label
                // format for numbers, and DateTime text for DateTime and Time axes.
                if (chart.ViewXY.XAxes[0].ValueType != AxisValueType.DateTime && chart.ViewXY.XAxes[0].ValueType != AxisValueType.Time)
                {
                    chart.ViewXY.ChartEventMarkers[0].m_label.m_strTitleText = minVal.ToString(this.masterchart.ViewXY.XAxes[0].GetLabelsFormat());
                    chart.ViewXY.ChartEventMarkers[1].m_label.m_strTitleText = maxVal.ToString(this.masterchart.ViewXY.XAxes[0].GetLabelsFormat());
                }
                else
                {
                    chart.ViewXY.ChartEventMarkers[0].m_label.m_strTitleText = chart.ViewXY.XAxes[0].AxisValueToDateTime(minVal).ToString();
                    chart.ViewXY.ChartEventMarkers[1].m_label.m_strTitleText = chart.ViewXY.XAxes[0].AxisValueToDateTime(maxVal).ToString();
                }
                // Annotation i takes master Y axis i's range, which relies on the
                // one-annotation-per-master-axis match built in create_zoombar.
                for (int i = 0; i < zoombar.ViewXY.Annotations.Count; i++)
                {
                    chart.ViewXY.Annotations[i].AxisValuesBoundaries.m_dXMin = minVal;
                    chart.ViewXY.Annotations[i].AxisValuesBoundaries.m_dXMax = maxVal;
                    chart.ViewXY.Annotations[i].AxisValuesBoundaries.m_dYMin = masterchart.ViewXY.YAxes[i].m_dMinimum;
                    chart.ViewXY.Annotations[i].AxisValuesBoundaries.m_dYMax = masterchart.ViewXY.YAxes[i].m_dMaximum;
                }
                chart.EndUpdate();
            }
        }

        /// <summary>
        /// Handles a drag of either window handle and applies it to the bands, the annotations and
        /// the master X axis.
        /// </summary>
        private void EventMarkers_DraggedByUser(object sender, MouseEventArgs e)
        {
            LightningChart chart = zoombar;
            ElvaRo.WPF.ChartingMVVM.EventMarkers.ChartEventMarker Marker1 = zoombar.ViewXY.ChartEventMarkers[0];
            ElvaRo.WPF.ChartingMVVM.EventMarkers.ChartEventMarker Marker2 = zoombar.ViewXY.ChartEventMarkers[1];
            // A handle may not pass the other. If marker 0 is dragged past marker 1, it is set
            // back to marker 1's value (and the reverse for marker 1), and the method returns
            // before the master is changed. For example, with markers at 30 and 70, marker 0
            // dragged to 75 is put back at 70.
            if (sender as ChartEventMarker == Marker1)
            {
                if (Marker1.m_dXValue > Marker2.m_dXValue)
                {
                    Marker1.m_dXValue = Marker2.m_dXValue;
                    return;
                }
            }
            else
            {
                if (Marker2.m_dXValue < Marker1.m_dXValue)
                {
                    Marker2.m_dXValue = Marker1.m_dXValue;
                    return;
                }
            }
            if (chart != null && chart.ViewXY.Bands.Count > 0)
            {
                chart.BeginUpdate();
                this.masterchart.BeginUpdate();
                // The dragged handle's X becomes the inner edge of its band and the master's X
                // minimum or maximum, while the outer band edge is pinned to the zoombar axis
                // limit. Dragging marker 0 to 25 with marker 1 at 70 ends Bands[0] at 25 and sets
                // the master minimum to 25.
                if (sender == chart.ViewXY.ChartEventMarkers[0] && ((ChartEventMarker)sender).m_dXValue < chart.ViewXY.Bands[1].m_dValueBegin)
                {
                    chart.ViewXY.Bands[0].m_dValueBegin = zoombar.ViewXY.XAxes[0].m_dMinimum;
                    chart.ViewXY.Bands[0].m_dValueEnd = ((ChartEventMarker)sender).XValue;
                    masterchart.ViewXY.XAxes[0].Minimum = ((ChartEventMarker)sender).XValue;
                }
                else if (sender == chart.ViewXY.ChartEventMarkers[1] && ((ChartEventMarker)sender).m_dXValue > chart.ViewXY.Bands[0].m_dValueEnd)
                {
                    chart.ViewXY.Bands[1].m_dValueEnd = zoombar.ViewXY.XAxes[0].m_dMaximum;
                    chart.ViewXY.Bands[1].m_dValueBegin = ((ChartEventMarker)sender).XValue;
                    masterchart.ViewXY.XAxes[0].Maximum = ((ChartEventMarker)sender).XValue;
                }
                // The annotations and both inner band edges are then set from both markers, so
                // they agree even when only one handle moved.
                for (int i = 0; i < zoombar.ViewXY.Annotations.Count; i++)
                {
                    chart.ViewXY.Annotations[i].AxisValuesBoundaries.m_dXMin = Marker1.XValue;
                    chart.ViewXY.Annotations[i].AxisValuesBoundaries.m_dXMax = Marker2.XValue;
                }

                chart.ViewXY.Bands[0].m_dValueEnd = Marker1.XValue;
                chart.ViewXY.Bands[1].m_dValueBegin = Marker2.XValue;

                ((ChartEventMarker)sender).ResetLocation();

                chart.EndUpdate();
                masterchart.EndUpdate();
            }
        }

        private void Band_ValuesChanged(object sender, ElvaRo.WPF.ChartingMVVM.SeriesXY.ValuesChangedEventArgs args)
        {
            double minVal = args.NewBeginValue;
            double maxVal = args.NewEndValue;

            if (minVal < maxVal)
                return;
            // The master X range is written as the smaller and the larger of the two values, so
            // the order of begin and end in the event does not matter.
            if (this.masterchart != null)
            {
                this.masterchart.BeginUpdate();
                zoombar.BeginUpdate();
                // The master X RangeChanged handler is detached while its axis is written.
                // Otherwise MasterChartXAxis_RangeChanged would push the range back into the
                // bands and fire this handler again in a loop. It is re-attached only after both
                // EndUpdate calls.
                this.masterchart.ViewXY.XAxes[0].RangeChanged -= MasterChartXAxis_RangeChanged;
                this.masterchart.ViewXY.XAxes[0].m_dMinimum = Math.Min(minVal, maxVal);
                this.masterchart.ViewXY.XAxes[0].m_dMaximum = Math.Max(minVal, maxVal);
                // Every annotation gets the same X span and its own master Y axis range, as in
                // InvalidateRanges.
                for (int i = 0; i < zoombar.ViewXY.Annotations.Count; i++)
                {
                    zoombar.ViewXY.Annotations[i].AxisValuesBoundaries.m_dXMin = Math.Min(minVal, maxVal);
                    zoombar.ViewXY.Annotations[i].AxisValuesBoundaries.m_dXMax = Math.Max(minVal, maxVal);
                    zoombar.ViewXY.Annotations[i].AxisValuesBoundaries.m_dYMin = this.masterchart.ViewXY.YAxes[i].m_dMinimum;
                    zoombar.ViewXY.Annotations[i].AxisValuesBoundaries.m_dYMax = this.masterchart.ViewXY.YAxes[i].m_dMaximum;

                }
                // The handle positions and labels follow the new values whenever the handles
                // exist, using the same number or DateTime label rule as elsewhere.
                if (this.zoombar.ViewXY.ChartEventMarkers.Count > 0)
                {
                    this.zoombar.ViewXY.ChartEventMarkers[0].m_dXValue = minVal;
                    this.zoombar.ViewXY.ChartEventMarkers[1].m_dXValue = maxVal;
                    if (this.zoombar.ViewXY.XAxes[0].ValueType != AxisValueType.DateTime && this.zoombar.ViewXY.XAxes[0].ValueType != AxisValueType.Time)
                    {
                        zoombar.ViewXY.ChartEventMarkers[0].m_label.m_strTitleText = minVal.ToString(this.masterchart.ViewXY.XAxes[0].GetLabelsFormat());
                        zoombar.ViewXY.ChartEventMarkers[1].m_label.m_strTitleText = maxVal.ToString(this.masterchart.ViewXY.XAxes[0].GetLabelsFormat());
                    }
                    else
                    {
                        zoombar.ViewXY.ChartEventMarkers[0].m_label.m_strTitleText = this.zoombar.ViewXY.XAxes[0].AxisValueToDateTime(minVal).ToString();
                        zoombar.ViewXY.ChartEventMarkers[1].m_label.m_strTitleText = this.zoombar.ViewXY.XAxes[0].AxisValueToDateTime(maxVal).ToString();
                    }
                }
                this.zoombar.EndUpdate();
                this.masterchart.EndUpdate();
                this.masterchart.ViewXY.XAxes[0].RangeChanged += MasterChartXAxis_RangeChanged;
            }
        }
        /// <summary>
        /// Gets the inner chart of the ZoomBar.
        /// </summary>
        /// <returns>The chart used as the Zoombar.</returns>
        public LightningChart GetInnerChart()
        {
            // Returns the chart object itself, not a copy; after Dispose it is null.
            return zoombar;
        }
        /// <summary>
        /// Handles all X-axis range changes on the masterchart, and renders them in the ZoomBar.
        /// </summary>
        /// <param name="sender">The chart sending the event.</param>
        /// <param name="e"> Event arguments containing the new min and max values.</param>
        private void MasterChartXAxis_RangeChanged(object sender, ElvaRo.WPF.ChartingMVVM.Axes.RangeChangedEventArgs e)
        {
            // Nothing is done after Dispose, when zoombar is null, or before the bands exist.
            if (this.zoombar != null)
            {
                if (zoombar.ViewXY.Bands.Count > 0)
                {
                    // Band ValuesChanged is muted while InvalidateRanges moves the bands.
                    // Otherwise Band_ValuesChanged would write the master axis again
                    // during the master's own range change.
                    zoombar.ViewXY.Bands[0].ValuesChanged -= Band_ValuesChanged;
                    zoombar.ViewXY.Bands[1].ValuesChanged -= Band_ValuesChanged;
                    InvalidateRanges(e.NewMin, e.NewMax);
                    zoombar.ViewXY.Bands[0].ValuesChanged += Band_ValuesChanged;
                    zoombar.ViewXY.Bands[1].ValuesChanged += Band_ValuesChanged;
                }
            }
        }

        /// <summary>
        /// Invalidates a certain type of series, and copies the series from the masterchart to the ZoomBar.
        /// </summary>
        /// <param name="IS">The series being invalidated.</param>
        public void Invalidate(InvalidateSeries IS)
        {
            // Rebuilds the copies of one series type from the master, or of every type for
            // AllSeries; a value that matches no case copies nothing. Autoscaling always follows,
            // inside the same update.
            zoombar.BeginUpdate();
            switch (IS)
            {
                case InvalidateSeries.PointlineSeries:
                    CopyPointLineSeries();
                    break;
                case InvalidateSeries.AreaSeries:
                    CopyAreaSeries();
                    break;
                case InvalidateSeries.HighlowSeries:
                    CopyHighLowSeries();
                    break;
                case InvalidateSeries.FreeformPointlineSeries:
                    CopyFreeformPointLineSeries();
                    break;
                case InvalidateSeries.ChartEventMarker:
                    CopyChartEventMarkers();
                    break;
                case InvalidateSeries.LineCollections:
                    CopyLineCollections();
                    break;
                case InvalidateSeries.SampleDataBlockSeries:
                    CopySampleDataBlockSeries();
                    break;
                case InvalidateSeries.SampleDataSeries:
                    CopySampleDataSeries();
                    break;
                case InvalidateSeries.StockSeries:
                    CopyStockSeries();
                    break;
                case InvalidateSeries.DigitallineSeries:
                    CopyDigitalLineSeries();
                    break;
                case InvalidateSeries.BarSeries:
                    CopyBarSeries();
                    break;
                case InvalidateSeries.IntensityGridSeries:
                    CopyIntensityGridSeries();
                    break;
                case InvalidateSeries.IntensityMeshSeries:
                    CopyIntensityMeshSeries();
                    break;
                case InvalidateSeries.PolygonSeries:
                    CopyPolygonSeries();
                    break;
                case InvalidateSeries.LiteFreeFormLineSeries:
                    CopyliteFreeformLineSeries();
                    break;
                case InvalidateSeries.LiteLineSeries:
                    CopyLiteLineSeries();
                    break;
                // AllSeries runs every copy method in the same order as the single cases and
                // ignores the per-type option flags that create_zoombar checks.
                case InvalidateSeries.AllSeries:
                    CopyPointLineSeries();
                    CopyAreaSeries();
                    CopyHighLowSeries();
                    CopyFreeformPointLineSeries();
                    CopyChartEventMarkers();
                    CopyLineCollections();
                    CopySampleDataBlockSeries();
                    CopySampleDataSeries();
                    CopyStockSeries();
                    CopyDigitalLineSeries();
                    CopyBarSeries();
                    CopyIntensityGridSeries();
                    CopyIntensityMeshSeries();
                    CopyPolygonSeries();
                    CopyliteFreeformLineSeries();
                    CopyLiteLineSeries();
                    break;
            }
            AutoScaleZoombar();
            zoombar.EndUpdate();
        }

        /// <summary>
        /// Rebuilds the lite line copies on the zoombar Y axis with the master's AssignYAxisIndex,
        /// copying color, width, visibility and Y offset from the master.
        /// </summary>
        private void CopyLiteLineSeries()
        {
            if (masterchart.ViewXY.LiteLineSeries.Count > 0)
                zoombar.ViewXY.LiteLineSeries.DisposeAllAndClear();
            for (int i = 0; i < masterchart.ViewXY.LiteLineSeries.Count; i++)
            {
                ElvaRo.WPF.ChartingMVVM.SeriesXY.LiteLineSeries lite = new ElvaRo.WPF.ChartingMVVM.SeriesXY.LiteLineSeries(zoombar.ViewXY, zoombar.ViewXY.XAxes[0], zoombar.ViewXY.YAxes[masterchart.ViewXY.LiteLineSeries[i].AssignYAxisIndex]);
                lite.Color = masterchart.ViewXY.LiteLineSeries[i].Color;
                lite.Width = masterchart.ViewXY.LiteLineSeries[i].Width;
                lite.Visible = masterchart.ViewXY.LiteLineSeries[i].Visible;
                lite.OffsetY = masterchart.ViewXY.LiteLineSeries[i].OffsetY;
                lite.AllowUserInteraction = false;
                // Points are read with GetPointAtIndex into a [PointCount, 2] array, with X in
                // column 0 and Y in column 1, and added in one call.
                double[,] dataPoints = new double[masterchart.ViewXY.LiteLineSeries[i].PointCount, 2];
                for (int k = 0; k < masterchart.ViewXY.LiteLineSeries[i].PointCount; k++)
                {
                    PointDouble2D point = masterchart.ViewXY.LiteLineSeries[i].GetPointAtIndex(k);
                    dataPoints[k, 1] = point.Y;
                    dataPoints[k, 0] = point.X;
                }
                lite.AddPoints(dataPoints, false);
                zoombar.ViewXY.LiteLineSeries.Add(lite);
            }
        }

        /// <summary>
        /// Same as the lite line copy, and also takes the master's point count limit and whether
        /// that limit is enabled.
        /// </summary>
        private void CopyliteFreeformLineSeries()
        {
            if (masterchart.ViewXY.LiteFreeformLineSeries.Count > 0)
                zoombar.ViewXY.LiteFreeformLineSeries.DisposeAllAndClear();
            for (int i = 0; i < masterchart.ViewXY.LiteFreeformLineSeries.Count; i++)
            {
                ElvaRo.WPF.ChartingMVVM.SeriesXY.LiteFreeformLineSeries LiteFms = new ElvaRo.WPF.ChartingMVVM.SeriesXY.LiteFreeformLineSeries(zoombar.ViewXY, zoombar.ViewXY.XAxes[0], zoombar.ViewXY.YAxes[masterchart.ViewXY.LiteFreeformLineSeries[i].AssignYAxisIndex]);
                LiteFms.Color = masterchart.ViewXY.LiteFreeformLineSeries[i].Color;
                LiteFms.Width = masterchart.ViewXY.LiteFreeformLineSeries[i].Width;
                LiteFms.Visible = masterchart.ViewXY.LiteFreeformLineSeries[i].Visible;
                LiteFms.OffsetY = masterchart.ViewXY.LiteFreeformLineSeries[i].OffsetY;
                LiteFms.PointCountLimit = masterchart.ViewXY.LiteFreeformLineSeries[i].PointCountLimit;
                LiteFms.PointCountLimitEnabled = masterchart.ViewXY.LiteFreeformLineSeries[i].PointCountLimitEnabled;
                LiteFms.AllowUserInteraction = false;
                double[,] dataPoints = new double[masterchart.ViewXY.LiteFreeformLineSeries[i].PointCount, 2];
                for (int k = 0; k < masterchart.ViewXY.LiteFreeformLineSeries[i].PointCount; k++)
                {
                    PointDouble2D point = masterchart.ViewXY.LiteFreeformLineSeries[i].GetPointAtIndex(k);
                    dataPoints[k, 1] = point.Y;
                    dataPoints[k, 0] = point.X;
                }
                LiteFms.AddPoints(dataPoints, false);
                zoombar.ViewXY.LiteFreeformLineSeries.Add(LiteFms);
            }
        }
        /// <summary>
        /// Polygons are created without a view or axes, then assigned X axis 0 and the master's Y
        /// axis index before being added to the zoombar.
        /// </summary>
        private void CopyPolygonSeries()
        {
            if (masterchart.ViewXY.PolygonSeries.Count > 0)
                zoombar.ViewXY.PolygonSeries.DisposeAllAndClear();
            for (int i = 0; i < masterchart.ViewXY.PolygonSeries.Count; i++)
            {
                ElvaRo.WPF.ChartingMVVM.SeriesXY.PolygonSeries Polygon = new ElvaRo.WPF.ChartingMVVM.SeriesXY.PolygonSeries();
                Polygon.AllowUserInteraction = false;
                // The master's Points array is assigned directly, while the border and the fill
                // are rebuilt as new objects from the master's values.
                Polygon.Points = masterchart.ViewXY.PolygonSeries[i].Points;
                Polygon.Visible = masterchart.ViewXY.PolygonSeries[i].Visible;
                Polygon.Antialias = masterchart.ViewXY.PolygonSeries[i].Antialias;
                Polygon.AssignXAxisIndex = 0;
                Polygon.AssignYAxisIndex = masterchart.ViewXY.PolygonSeries[i].m_iAssignYAxisIndex;
                Polygon.Behind = masterchart.ViewXY.PolygonSeries[i].Behind;
                Polygon.Border = new LineStyle { AntiAliasing = masterchart.ViewXY.PolygonSeries[i].Border.AntiAliasing, Color = masterchart.ViewXY.PolygonSeries[i].Border.Color, Pattern = masterchart.ViewXY.PolygonSeries[i].Border.m_enumPattern, PatternScale = masterchart.ViewXY.PolygonSeries[i].Border.m_iPatternScale, Width = masterchart.ViewXY.PolygonSeries[i].Border.Width };
                Polygon.Fill = new Fill { Color = masterchart.ViewXY.PolygonSeries[i].Fill.m_colorUI, GradientColor = masterchart.ViewXY.PolygonSeries[i].Fill.m_colorGradientUI, GradientDirection = masterchart.ViewXY.PolygonSeries[i].Fill.m_dGradientDirection, Style = masterchart.ViewXY.PolygonSeries[i].Fill.m_enumStyle, GradientFill = masterchart.ViewXY.PolygonSeries[i].Fill.m_enumGradientFillType };
                Polygon.IntersectionsAllowed = masterchart.ViewXY.PolygonSeries[i].IntersectionsAllowed;
                zoombar.ViewXY.PolygonSeries.Add(Polygon);
            }
        }
        /// <summary>
        /// Mesh copies keep the master's fill, interpolation, size and optimization, but wireframe,
        /// contour lines and nodes are turned off.
        /// </summary>
        private void CopyIntensityMeshSeries()
        {
            if (masterchart.ViewXY.IntensityMeshSeries.Count > 0)
                zoombar.ViewXY.IntensityMeshSeries.DisposeAllAndClear();
            for (int i = 0; i < masterchart.ViewXY.IntensityMeshSeries.Count; i++)
            {
                ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensityMeshSeries ims = new ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensityMeshSeries(zoombar.ViewXY, zoombar.ViewXY.XAxes[0], zoombar.ViewXY.YAxes[masterchart.ViewXY.IntensityMeshSeries[i].m_iAssignYAxisIndex]);
                ims.AllowUserInteraction = false;
                ims.WireframeType = SurfaceWireframeType.None;
                ims.ContourLineType = ContourLineTypeXY.None;
                ims.Fill = masterchart.ViewXY.IntensityMeshSeries[i].Fill;
                ims.FullInterpolation = masterchart.ViewXY.IntensityMeshSeries[i].FullInterpolation;
                ims.ShowNodes = false;
                ims.AssignYAxisIndex = masterchart.ViewXY.IntensityMeshSeries[i].AssignYAxisIndex;
                ims.SizeX = masterchart.ViewXY.IntensityMeshSeries[i].SizeX;
                ims.SizeY = masterchart.ViewXY.IntensityMeshSeries[i].SizeY;
                ims.Optimization = masterchart.ViewXY.IntensityMeshSeries[i].Optimization;
                // A fresh palette gets the master's minimum value and steps. Its default steps are
                // cleared first, so only the master's steps remain, in the same order.
                ValueRangePalette VRP = new ValueRangePalette();
                VRP.Steps.DisposeAllAndClear();
                VRP.MinValue = masterchart.ViewXY.IntensityMeshSeries[i].ValueRangePalette.MinValue;
                for (int k = 0; k < masterchart.ViewXY.IntensityMeshSeries[i].ValueRangePalette.Steps.Count; k++)
                {
                    VRP.Steps.Add(new PaletteStep { Color = masterchart.ViewXY.IntensityMeshSeries[i].ValueRangePalette.Steps[k].Color, MaxValue = masterchart.ViewXY.IntensityMeshSeries[i].ValueRangePalette.Steps[k].MaxValue });
                }
                ims.ValueRangePalette = VRP;
                // The master's Data array is assigned to the copy, and InvalidateData is called so
                // the copy uses it.
                IntensityPoint[,] IP = masterchart.ViewXY.IntensityMeshSeries[i].Data;
                ims.Data = IP;
                ims.InvalidateData();
                ims.SetClipAreas(masterchart.ViewXY.IntensityMeshSeries[i].GetClipAreas());
                zoombar.ViewXY.IntensityMeshSeries.Add(ims);
            }
        }

        /// <summary>
        /// Grid copies keep the master's wireframe, nodes, X and Y ranges, size and pixel
        /// rendering; only contour lines are turned off.
        /// </summary>
        private void CopyIntensityGridSeries()
        {
            if (masterchart.ViewXY.IntensityGridSeries.Count > 0)
                zoombar.ViewXY.IntensityGridSeries.DisposeAllAndClear();
            for (int i = 0; i < masterchart.ViewXY.IntensityGridSeries.Count; i++)
            {
                ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensityGridSeries igs = new ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensityGridSeries(zoombar.ViewXY, zoombar.ViewXY.XAxes[0], zoombar.ViewXY.YAxes[masterchart.ViewXY.IntensityGridSeries[i].m_iAssignYAxisIndex]);
                igs.AllowUserInteraction = false;
                igs.WireframeType = masterchart.ViewXY.IntensityGridSeries[i].WireframeType;
                igs.ContourLineType = ContourLineTypeXY.None;
                igs.Fill = masterchart.ViewXY.IntensityGridSeries[i].Fill;
                igs.FullInterpolation = masterchart.ViewXY.IntensityGridSeries[i].FullInterpolation;
                igs.ShowNodes = masterchart.ViewXY.IntensityGridSeries[i].ShowNodes;
                igs.AssignYAxisIndex = masterchart.ViewXY.IntensityGridSeries[i].AssignYAxisIndex;
                igs.RangeMaxX = masterchart.ViewXY.IntensityGridSeries[i].RangeMaxX;
                igs.RangeMaxY = masterchart.ViewXY.IntensityGridSeries[i].RangeMaxY;
                igs.RangeMinX = masterchart.ViewXY.IntensityGridSeries[i].RangeMinX;
                igs.RangeMinY = masterchart.ViewXY.IntensityGridSeries[i].RangeMinY;
                igs.SizeX = masterchart.ViewXY.IntensityGridSeries[i].SizeX;
                igs.SizeY = masterchart.ViewXY.IntensityGridSeries[i].SizeY;
                igs.PixelRendering = masterchart.ViewXY.IntensityGridSeries[i].m_bPixelRendering;
                ValueRangePalette VRP = new ValueRangePalette();
                VRP.Steps.DisposeAllAndClear();
                VRP.MinValue = masterchart.ViewXY.IntensityGridSeries[i].ValueRangePalette.MinValue;
                for (int k = 0; k < masterchart.ViewXY.IntensityGridSeries[i].ValueRangePalette.Steps.Count; k++)
                {
                    VRP.Steps.Add(new PaletteStep { Color = masterchart.ViewXY.IntensityGridSeries[i].ValueRangePalette.Steps[k].Color, MaxValue = masterchart.ViewXY.IntensityGridSeries[i].ValueRangePalette.Steps[k].MaxValue });
                }
                igs.ValueRangePalette = VRP;
                // Grid data is read from the master's m_data field and passed to the copy the same
                // way as for the mesh copy.
                IntensityPoint[,] IP = masterchart.ViewXY.IntensityGridSeries[i].m_data;
                igs.Data = IP;
                igs.InvalidateData();
                igs.SetClipAreas(masterchart.ViewXY.IntensityGridSeries[i].GetClipAreas());
                zoombar.ViewXY.IntensityGridSeries.Add(igs);
            }
        }

        /// <summary>
        /// Rebuilds bar copies on the matching zoombar Y axis with the master's base level and bar
        /// thickness.
        /// </summary>
        private void CopyBarSeries()
        {
            if (masterchart.ViewXY.BarSeries.Count > 0)
                zoombar.ViewXY.BarSeries.DisposeAllAndClear();
            for (int i = 0; i < masterchart.ViewXY.BarSeries.Count; i++)
            {
                ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries barseries = new ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries(zoombar.ViewXY, zoombar.ViewXY.XAxes[0], zoombar.ViewXY.YAxes[masterchart.ViewXY.BarSeries[i].m_iAssignYAxisIndex]);
                barseries.AllowUserInteraction = false;
                barseries.BaseLevel = masterchart.ViewXY.BarSeries[i].BaseLevel;
                barseries.BarThickness = masterchart.ViewXY.BarSeries[i].BarThickness;
                // Bar view options belong to the whole view, so they are copied to the zoombar's
                // view on every pass, with the same values each time. This keeps grouping,
                // stacking and orientation the same as the master's.
                this.zoombar.ViewXY.BarViewOptions.BarSpacing = this.masterchart.ViewXY.BarViewOptions.BarSpacing;
                this.zoombar.ViewXY.BarViewOptions.Grouping = this.masterchart.ViewXY.BarViewOptions.Grouping;
                this.zoombar.ViewXY.BarViewOptions.IndexGroupingFitGroupDistance = this.masterchart.ViewXY.BarViewOptions.IndexGroupingFitGroupDistance;
                this.zoombar.ViewXY.BarViewOptions.IndexGroupingFitSideMargins = this.masterchart.ViewXY.BarViewOptions.IndexGroupingFitSideMargins;
                this.zoombar.ViewXY.BarViewOptions.Orientation = this.masterchart.ViewXY.BarViewOptions.Orientation;
                this.zoombar.ViewXY.BarViewOptions.Stacking = this.masterchart.ViewXY.BarViewOptions.Stacking;
                this.zoombar.ViewXY.BarViewOptions.StackSum = this.masterchart.ViewXY.BarViewOptions.StackSum;
                // The master's Values array is assigned to the copy, and InvalidateData is called
                // on the copy.
                BarSeriesValue[] bsv = masterchart.ViewXY.BarSeries[i].Values;
                barseries.Values = bsv;
                barseries.InvalidateData();
                barseries.SetClipAreas(masterchart.ViewXY.BarSeries[i].GetClipAreas());
                zoombar.ViewXY.BarSeries.Add(barseries);
            }
        }

        /// <summary>
        /// Stock copies take the master's Y axis index and all of its DataPoints in one AddPoints
        /// call.
        /// </summary>
        private void CopyStockSeries()
        {
            if (masterchart.ViewXY.StockSeries.Count > 0)
                zoombar.ViewXY.StockSeries.DisposeAllAndClear();
            for (int i = 0; i < masterchart.ViewXY.StockSeries.Count; i++)
            {
                ElvaRo.WPF.ChartingMVVM.SeriesXY.StockSeries ss = new ElvaRo.WPF.ChartingMVVM.SeriesXY.StockSeries(zoombar.ViewXY, zoombar.ViewXY.XAxes[0], zoombar.ViewXY.YAxes[masterchart.ViewXY.StockSeries[i].m_iAssignYAxisIndex]);
                ss.AllowUserInteraction = false;
                ss.AssignYAxisIndex = masterchart.ViewXY.StockSeries[i].AssignYAxisIndex;
                ss.AddPoints(masterchart.ViewXY.StockSeries[i].DataPoints, false);
                ss.SetClipAreas(masterchart.ViewXY.StockSeries[i].GetClipAreas());
                zoombar.ViewXY.StockSeries.Add(ss);
            }
        }

        /// <summary>
        /// Sample copies keep the master's sampling frequency, line style, sample format and first
        /// time stamp, so each sample sits at the same X value as on the master.
        /// </summary>
        private void CopySampleDataSeries()
        {
            if (masterchart.ViewXY.SampleDataSeries.Count > 0)
                zoombar.ViewXY.SampleDataSeries.DisposeAllAndClear();
            for (int i = 0; i < masterchart.ViewXY.SampleDataSeries.Count; i++)
            {
                ElvaRo.WPF.ChartingMVVM.SeriesXY.SampleDataSeries sds = new ElvaRo.WPF.ChartingMVVM.SeriesXY.SampleDataSeries(zoombar.ViewXY, zoombar.ViewXY.XAxes[0], zoombar.ViewXY.YAxes[masterchart.ViewXY.SampleDataSeries[i].m_iAssignYAxisIndex]);
                sds.AllowUserInteraction = false;
                sds.AssignYAxisIndex = masterchart.ViewXY.SampleDataSeries[i].AssignYAxisIndex;
                sds.SamplingFrequency = masterchart.ViewXY.SampleDataSeries[i].SamplingFrequency;
                sds.LineStyle = CopyLineStyle(masterchart.ViewXY.SampleDataSeries[i].LineStyle);
                sds.SampleFormat = masterchart.ViewXY.SampleDataSeries[i].SampleFormat;
                sds.FirstSampleTimeStamp = masterchart.ViewXY.SampleDataSeries[i].FirstSampleTimeStamp;

                // PointCount samples are copied from the master's single or double array according
                // to SampleFormat; any format other than SingleFloat reads the double array.
                int numberOfsamples = masterchart.ViewXY.SampleDataSeries[i].PointCount;

                if (masterchart.ViewXY.SampleDataSeries[i].SampleFormat == SampleFormat.SingleFloat)
                {
                    float[] point = new float[numberOfsamples];
                    for (int k = 0; k < numberOfsamples; k++)
                    {
                        point[k] = masterchart.ViewXY.SampleDataSeries[i].m_aSamplesSingle[k];
                    }
                    sds.AddSamples(point, false);
                }
                else
                {
                    double[] point = new double[numberOfsamples];
                    for (int k = 0; k < numberOfsamples; k++)
                    {
                        point[k] = masterchart.ViewXY.SampleDataSeries[i].m_aSamplesDouble[k];
                    }
                    sds.AddSamples(point, false);
                }
                sds.SetClipAreas(masterchart.ViewXY.SampleDataSeries[i].GetClipAreas());
                zoombar.ViewXY.SampleDataSeries.Add(sds);
            }
        }
    }
}

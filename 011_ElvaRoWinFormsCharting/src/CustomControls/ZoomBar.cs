/*
 * Mirrors a main chart in an inner chart and shows the main chart's visible X range as a window
 * between two shaded bands, with two draggable edge markers and a draggable rectangle per Y axis.
 * The constructors and UpdateReference build the inner chart, subscribe to option events and place
 * the window; DeInit removes subscriptions before options or charts are swapped. Wheel, marker,
 * rectangle and band input writes the window into the main chart's axes, whose RangeChanged events
 * flow back to the bar. Many methods rely on bands 0 and 1, markers 0 and 1, and rectangle i
 * matching Y axis i.
 */
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.SeriesXY;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using static ElvaRo.WinForms.Charting.Axes.AxisBase;
using static ElvaRo.WinForms.Charting.CustomControls.ZoomBarOptions.AreaSeriesBased;
using static ElvaRo.WinForms.Charting.CustomControls.ZoomBarOptions.PointsAndLines;

namespace ElvaRo.WinForms.Charting.CustomControls
{
    /// <summary>
    /// Zoombar-control purepose is to function as a zoom bar (a.k.a appearance/visible chart area selection control) in LightningChart .NET.<para />
    /// ZoomBar contains its own small LC control of same type with bands on beginning and ending part.<para />
    /// If enough data for LC is provided before ZoomBar is initlazation, there will be cloned all series contents and appearance into ZoomBar.<para />
    /// Use ZoomBarOptions to customize zoom bar-mode and appearance.
    /// </summary>
    public class ZoomBar : UserControl, IDisposable
    {
        #region Fields

        /// <summary>
        /// The main chart being mirrored. Its X axis 0 receives the window set on the bar, and its
        /// Y axes feed the rectangles. Dispose only clears this reference and does not dispose the
        /// chart.
        /// </summary>
        LightningChart m_chartLC;
        /// <summary>
        /// Inner chart, created by ZoomBar_LCInit and parented to this control. Bands[0] shades
        /// from the axis minimum to the window start and Bands[1] from the window end to the axis
        /// maximum. ChartEventMarkers[0] and [1] sit on the window edges, and Annotations[i] is the
        /// rectangle for main Y axis i. UpdateReference disposes it and creates a new one.
        /// </summary>
        internal LightningChart m_chartZC;
        /// <summary>
        /// Current options. ZoomBar_Init attaches handlers to its events and DeInit removes them,
        /// so any replacement has to go through DeInit first or the old object keeps calling into
        /// this control.
        /// </summary>
        internal ZoomBarOptions m_zoombarOptions;

        /// <summary>
        /// Amount added to each inner Y axis maximum and subtracted from its minimum after
        /// ZoomToFit in SetChartAppearance. For example, a fitted range of 0..10 with a margin of 2
        /// becomes -2..12. ZoomToFit runs first on every auto-fit pass, so the margin does not pile
        /// up over repeated calls.
        /// </summary>
        double m_marginToAdd = 0;

        /// <summary>
        /// Designer container; Dispose(bool) disposes it when it is set.
        /// </summary>
        private IContainer components;

        #endregion

        #region Properties

        /// <summary>
        /// Removes the event handlers this control attaches. These are on the option objects; on
        /// the inner chart's bands, wheel, render event, window markers and rectangles; and on the
        /// main chart's Y axes and X axis 0. Removing a delegate that is not subscribed does
        /// nothing, so the method can run more than once. It runs before options are replaced,
        /// before the inner chart is disposed in UpdateReference, and from Dispose.
        /// </summary>
        private void DeInit()
        {
            // Options may be null after Dispose, or when the property setter was given null.
            if (m_zoombarOptions != null)
            {
                // Four per-series-kind option events plus the general one, matching what
                // ZoomBar_Init adds.
                m_zoombarOptions.SeriesToUse.PointlineSeries.m_onPropertyChanged -= ZoomBar_PopertyChangedPointline;
                m_zoombarOptions.SeriesToUse.FreeformPointlineSeries.m_onPropertyChanged -= (ZoomBar_PopertyChangedFreeformPointline);
                m_zoombarOptions.SeriesToUse.AreaSeries.m_onPropertyChanged -= ZoomBar_PropertyChangedAreaSeries;
                m_zoombarOptions.SeriesToUse.HighlowSeries.m_onPropertyChanged -= ZoomBar_PropertyChangedHighLow;
                m_zoombarOptions.OnPropertyChanged -= ZoomBar_PropertyChanged;
            }
            if (m_chartZC != null)
            {
                // A fresh delegate for the same instance method compares equal to the one that was
                // added, so this new handler object removes the existing subscription.
                m_chartZC.ViewXY.Bands[0].ValuesChanged -= new Band.ValuesChangedEventHandler(ZoombarMarginBand_ValuesChanged);
                m_chartZC.ViewXY.Bands[1].ValuesChanged -= new Band.ValuesChangedEventHandler(ZoombarMarginBand_ValuesChanged);
                ((Control)m_chartZC).MouseWheel -= new MouseEventHandler(ZoomBar_MouseWheel);
                m_chartZC.AfterRendering -= new LightningChart.AfterRenderingEventHandler(ZoomBar_AfterRendering);
                m_chartZC.ViewXY.ChartEventMarkers[0].DraggedByUser -= ZoomBar_ChartEventMarkerDragged;
                m_chartZC.ViewXY.ChartEventMarkers[1].DraggedByUser -= ZoomBar_ChartEventMarkerDragged;
                if(m_chartZC.ViewXY.Annotations[0] != null)
                {
                    for(int i = 0; i<m_chartZC.ViewXY.Annotations.Count; i++)
                    {
                        m_chartZC.ViewXY.Annotations[i].DraggedByUser -= ZoomBar_AnnotationDragged;
                    }
                }
            }
            // Main chart handlers go next: the range handler on every Y axis and on X axis 0.
            // After this, the main chart no longer drives the bar.
            if (m_chartLC != null)
            {
                if(m_chartLC.ViewXY != null)
                    for (int i = 0; i < m_chartLC.ViewXY.YAxes.Count; i++)
                        m_chartLC.ViewXY.YAxes[i].RangeChanged -= (new RangeChangedEventHandler(MainChart_YRangeChanged));
                if(m_chartLC.ViewXY != null)
                    m_chartLC.ViewXY.XAxes[0].RangeChanged -= (new RangeChangedEventHandler(MainChart_XRangeChanged));
            }
        }

        /// <summary>
        /// Runs while the user drags one of the per-Y-axis rectangles. The rectangle's X bounds
        /// become the new window, written into both inner bands and into main X axis 0. Its Y
        /// bounds become the range of the main Y axis with the same index. For example, a rectangle
        /// at X 20..60, Y 0..5 for axis 1 makes band 0 end at 20 and band 1 begin at 60. The main X
        /// axis becomes 20..60 and main Y axis 1 becomes 0..5.
        /// </summary>
        private void ZoomBar_AnnotationDragged(object sender, MouseEventArgs e)
        {
            // The sender is found by reference among the annotations. Annotation i was created for
            // Y axis i, so the match is also the Y axis index. If nothing matches, index 0 is
            // used.
            int axisIndex = 0;
            for (int i = 0; i < m_chartZC.ViewXY.Annotations.Count; i++)
            {
                if (sender is AnnotationXY)
                        if ((AnnotationXY)sender == m_chartZC.ViewXY.Annotations[i])
                            axisIndex = i;
            }

            // The band edges are written through their fields inside an update pair.
            // ZoomBar_AfterRendering later moves the window markers onto these edges.
            m_chartZC.BeginUpdate();
            m_chartZC.ViewXY.Bands[0].m_dValueEnd = m_chartZC.ViewXY.Annotations[axisIndex].m_boundsAxisValues.XMin;
            m_chartZC.ViewXY.Bands[1].m_dValueBegin = m_chartZC.ViewXY.Annotations[axisIndex].m_boundsAxisValues.XMax;
            m_chartZC.EndUpdate();
            m_chartLC.BeginUpdate();
            // MainChart_XRangeChanged is detached around SetRange so the range change made here is
            // not fed back into SetXRange on the bar, then attached again.
            m_chartLC.ViewXY.XAxes[0].RangeChanged -= (new RangeChangedEventHandler(MainChart_XRangeChanged));
            m_chartLC.ViewXY.XAxes[0].SetRange(m_chartZC.ViewXY.Bands[0].ValueEnd, m_chartZC.ViewXY.Bands[1].ValueBegin);
            m_chartLC.ViewXY.XAxes[0].RangeChanged += (new RangeChangedEventHandler(MainChart_XRangeChanged));

            // The Y axis handler is detached and reattached in the same way, so it does not copy
            // the new range back into this rectangle while the handler is running.
            m_chartLC.ViewXY.YAxes[axisIndex].RangeChanged -= (new RangeChangedEventHandler(MainChart_YRangeChanged));
            m_chartLC.ViewXY.YAxes[axisIndex].SetRange(m_chartZC.ViewXY.Annotations[axisIndex].m_boundsAxisValues.m_dYMin, m_chartZC.ViewXY.Annotations[axisIndex].m_boundsAxisValues.m_dYMax);
            m_chartLC.ViewXY.YAxes[axisIndex].RangeChanged += (new RangeChangedEventHandler(MainChart_YRangeChanged));
            m_chartLC.EndUpdate();
        }

        /// <summary>
        /// Runs after each render of the inner chart and treats the band edges as the reference.
        /// The window markers are pulled onto band 0's end and band 1's begin. With more than one
        /// rectangle, the rectangles' X bounds are pulled onto those edges too. A further render is
        /// requested only when something moved.
        /// </summary>
        private void ZoomBar_AfterRendering(object sender, AfterRenderingEventArgs e)
        {
            bool update = false;
            // two lines are to make singe final update if it is needed; to remove flickering
            if (m_chartZC.ViewXY.Bands[0].m_dValueEnd != m_chartZC.ViewXY.ChartEventMarkers[0].m_dXValue)
            {
                m_chartZC.ViewXY.ChartEventMarkers[0].m_dXValue = m_chartZC.ViewXY.Bands[0].m_dValueEnd;
                update = true;
            }
            if (m_chartZC.ViewXY.Bands[1].m_dValueBegin != m_chartZC.ViewXY.ChartEventMarkers[1].m_dXValue)
            {
                m_chartZC.ViewXY.ChartEventMarkers[1].m_dXValue = m_chartZC.ViewXY.Bands[1].m_dValueBegin;
                update = true;
            }

            // With a single rectangle this step is skipped; its X bounds are kept in step by the
            // wheel, drag, band and SetXRange paths instead.
            if (m_chartZC.ViewXY.Annotations.Count > 1)
            {
                for (int i = 0; i < m_chartZC.ViewXY.Annotations.Count; i++)
                {
                    if(m_chartZC.ViewXY.Annotations[i].AxisValuesBoundaries.m_dXMin != m_chartZC.ViewXY.Bands[0].m_dValueEnd || m_chartZC.ViewXY.Annotations[i].AxisValuesBoundaries.m_dXMax != m_chartZC.ViewXY.Bands[1].m_dValueBegin)
                    {
                        m_chartZC.ViewXY.Annotations[i].DraggedByUser -= ZoomBar_AnnotationDragged;
                        m_chartZC.ViewXY.Annotations[i].AxisValuesBoundaries.m_dXMin = m_chartZC.ViewXY.Bands[0].m_dValueEnd;
                        m_chartZC.ViewXY.Annotations[i].AxisValuesBoundaries.m_dXMax = m_chartZC.ViewXY.Bands[1].m_dValueBegin;
                        m_chartZC.ViewXY.Annotations[i].DraggedByUser += ZoomBar_AnnotationDragged;
                        update = true;
                    }
                }
            }
            
            // The empty update pair causes a redraw, which raises this event again. On that pass
            // the markers and rectangles already equal the band edges, so update stays false and
            // the cycle stops.
            if(update)
            {
                m_chartZC.BeginUpdate();
                m_chartZC.EndUpdate();
            }
        }

        /// <summary>
        /// ZoomBar's configurable options.
        /// </summary>
        public ZoomBarOptions ZoomBarOptions
        {
            get
            {
                return m_zoombarOptions;
            }
            // Replacing the options only rewires events; the inner chart is not rebuilt. Copied
            // series, axes and rectangle visibility stay as built from the earlier options until
            // Invalidate, UpdateReference or an option event changes them. The order is: detach
            // everything from the old options and both charts, store the new value, subscribe to
            // it, then reattach the inner chart handlers.
            set
            {
                DeInit();
                this.m_zoombarOptions = value;
                // ZoomBar_Init does nothing when the new value is null.
                ZoomBar_Init();
                if (m_chartZC != null)
                {
                    // These are the inner chart subscriptions DeInit removed: both bands, the
                    // wheel, the render event, the two window markers and each rectangle.
                    m_chartZC.ViewXY.Bands[0].ValuesChanged += new Band.ValuesChangedEventHandler(ZoombarMarginBand_ValuesChanged);
                    m_chartZC.ViewXY.Bands[1].ValuesChanged += new Band.ValuesChangedEventHandler(ZoombarMarginBand_ValuesChanged);
                    ((Control)m_chartZC).MouseWheel += new MouseEventHandler(ZoomBar_MouseWheel);
                    m_chartZC.AfterRendering += new LightningChart.AfterRenderingEventHandler(ZoomBar_AfterRendering);
                    m_chartZC.ViewXY.ChartEventMarkers[0].DraggedByUser += ZoomBar_ChartEventMarkerDragged;
                    m_chartZC.ViewXY.ChartEventMarkers[1].DraggedByUser += ZoomBar_ChartEventMarkerDragged;
                    for (int i = 0; i < m_chartZC.ViewXY.Annotations.Count; i++)
                        m_chartZC.ViewXY.Annotations[i].DraggedByUser += ZoomBar_AnnotationDragged;
                }
                // Main chart range handlers are put back only when the new options show the Y axis
                // rectangles. When they do not, this setter leaves main-chart X and Y range
                // changes unconnected to the bar.
                if (m_chartLC != null && m_chartLC.ViewXY != null && m_zoombarOptions != null && m_zoombarOptions.m_ShowYAxisMargin)
                {
                    for (int i = 0; i < m_chartLC.ViewXY.YAxes.Count; i++)
                        m_chartLC.ViewXY.YAxes[i].RangeChanged += (new RangeChangedEventHandler(MainChart_YRangeChanged));
                    m_chartLC.ViewXY.XAxes[0].RangeChanged += (new RangeChangedEventHandler(MainChart_XRangeChanged));
                }
            }
        }


        /// <summary>
        /// Widening amount for AxisY minimum value and maximum value. (Parameter does not work with MaxMin bars.)
        /// </summary>
        public double MarginToAdd
        {
            get
            {
                return (m_marginToAdd);
            }
            // Applies the margin at once through SetChartAppearance, which needs options to be
            // set. The margin is used only on the AutoFitForAllData path, so with auto fit off the
            // value is stored and waits for a later auto-fit pass.
            set
            {
                m_marginToAdd = value;
                SetChartAppearance();
            }
        }

        // Occurs when ZoomBar's properties are changed.
        private void ZoomBar_PropertyChanged(object sender, ZoomBarOptions.PropertyChangedInOptions e)
        {
            // Reacts to the general option event. ShowYAxisRange sets every rectangle's visibility
            // from m_ShowYAxisMargin, and AutoFit reruns SetChartAppearance. Other values of
            // e.property cause only the empty update pair. Visibility changes here do not attach
            // or detach the main chart range handlers.
            m_chartZC.BeginUpdate();
            if (e.property == PropertyToChange.ShowYAxisRange)
                for (int i = 0; i < m_chartZC.ViewXY.Annotations.Count; i++)
                    m_chartZC.ViewXY.Annotations[i].Visible = m_zoombarOptions.m_ShowYAxisMargin;
            if (e.property == PropertyToChange.AutoFit)
                SetChartAppearance();
            m_chartZC.EndUpdate();
        }

        #endregion

        #region Main methods

        /// <summary>
        /// Subscribes to the option objects' change events. Subscribing twice would make each
        /// handler run twice per change. For that reason, every call here is either preceded by
        /// DeInit (setter, UpdateReference) or made on a freshly constructed control. Null options
        /// are skipped.
        /// </summary>
        private void ZoomBar_Init()
        {
            if(m_zoombarOptions != null)
            {
                m_zoombarOptions.SeriesToUse.PointlineSeries.m_onPropertyChanged += new EventHandler<ZoomBarOptions.PointsAndLines.PropertyChangedInOptions>(ZoomBar_PopertyChangedPointline);
                m_zoombarOptions.SeriesToUse.FreeformPointlineSeries.m_onPropertyChanged += (ZoomBar_PopertyChangedFreeformPointline);
                m_zoombarOptions.SeriesToUse.AreaSeries.m_onPropertyChanged += ZoomBar_PropertyChangedAreaSeries;
                m_zoombarOptions.SeriesToUse.HighlowSeries.m_onPropertyChanged += ZoomBar_PropertyChangedHighLow;
                m_zoombarOptions.OnPropertyChanged += new EventHandler<ZoomBarOptions.PropertyChangedInOptions>(ZoomBar_PropertyChanged);
            }
        }

        // Occurs when high-low series options are changed.
        private void ZoomBar_PropertyChangedHighLow(object sender, ZoomBarOptions.AreaSeriesBased.PropertyChangedInOptions e)
        {
            // Handles a change to the high-low options. If the copy count no longer matches the
            // main chart, the copies are rebuilt first, so the loop below can index both charts
            // with the same i. Only the changed aspect is applied: line visibility, point
            // visibility (both on the high and the low side), or the fill colours.
            m_chartZC.BeginUpdate();
            if (m_chartLC.ViewXY.HighLowSeries.Count != m_chartZC.ViewXY.HighLowSeries.Count)
                HighLowSeriesCopyFromMain();
            for (int i = 0; i < m_chartLC.ViewXY.HighLowSeries.Count; i++)
            {
                if (e.property == PropertyToChange.Line)
                {
                    m_chartZC.ViewXY.HighLowSeries[i].LineVisibleHigh = this.ZoomBarOptions.SeriesToUse.HighlowSeries.LineVisible;
                    m_chartZC.ViewXY.HighLowSeries[i].LineVisibleLow = this.ZoomBarOptions.SeriesToUse.HighlowSeries.LineVisible;
                }
                else if (e.property == PropertyToChange.Points)
                {
                    m_chartZC.ViewXY.HighLowSeries[i].PointsVisibleHigh = this.ZoomBarOptions.SeriesToUse.HighlowSeries.PointsVisible;
                    m_chartZC.ViewXY.HighLowSeries[i].PointsVisibleLow = this.ZoomBarOptions.SeriesToUse.HighlowSeries.PointsVisible;
                }
                else if (e.property == PropertyToChange.Fill)
                {
                    // With FillVisible true, the colours come back from main series i. With it
                    // false, they become Transparent, which hides the fill while keeping the
                    // series. For example, a red main fill gives a transparent copy while fill is
                    // hidden, and showing it again restores red. The reverse fill follows the same
                    // rule.
                    m_chartZC.ViewXY.HighLowSeries[i].Fill.GradientColor = m_zoombarOptions.SeriesToUse.HighlowSeries.FillVisible ? m_chartLC.ViewXY.HighLowSeries[i].Fill.GradientColor : Color.Transparent;
                    m_chartZC.ViewXY.HighLowSeries[i].Fill.Color = m_zoombarOptions.SeriesToUse.HighlowSeries.FillVisible ? m_chartLC.ViewXY.HighLowSeries[i].Fill.Color : Color.Transparent;
                    m_chartZC.ViewXY.HighLowSeries[i].ReverseFill.GradientColor = m_zoombarOptions.SeriesToUse.HighlowSeries.FillVisible ? m_chartLC.ViewXY.HighLowSeries[i].ReverseFill.GradientColor : Color.Transparent;
                    m_chartZC.ViewXY.HighLowSeries[i].ReverseFill.Color = m_zoombarOptions.SeriesToUse.HighlowSeries.FillVisible ? m_chartLC.ViewXY.HighLowSeries[i].ReverseFill.Color : Color.Transparent;
                }
            }
            m_chartZC.EndUpdate();
        }

        // same but for areasbased series
        private void ZoomBar_PropertyChangedAreaSeries(object sender, ZoomBarOptions.AreaSeriesBased.PropertyChangedInOptions e)
        {
            // Area-series counterpart of the high-low handler: a rebuild on count mismatch, then
            // line, point or fill visibility applied to each copy. A hidden fill means transparent
            // fill colours.
            m_chartZC.BeginUpdate();
            if (m_chartLC.ViewXY.AreaSeries.Count != m_chartZC.ViewXY.AreaSeries.Count)
                AreaSeriesCopyFromMain();
            for (int i = 0; i < m_chartLC.ViewXY.AreaSeries.Count; i++)
            {
                if (e.property == PropertyToChange.Line)
                {
                    m_chartZC.ViewXY.AreaSeries[i].LineVisible = this.ZoomBarOptions.SeriesToUse.AreaSeries.LineVisible;
                }
                else if (e.property == PropertyToChange.Points)
                {
                    m_chartZC.ViewXY.AreaSeries[i].PointsVisible = this.ZoomBarOptions.SeriesToUse.AreaSeries.PointsVisible;
                }
                else if (e.property == PropertyToChange.Fill)
                {
                    m_chartZC.ViewXY.AreaSeries[i].Fill.GradientColor = m_zoombarOptions.SeriesToUse.AreaSeries.FillVisible ? m_chartLC.ViewXY.AreaSeries[i].Fill.GradientColor : Color.Transparent;
                    m_chartZC.ViewXY.AreaSeries[i].Fill.Color = m_zoombarOptions.SeriesToUse.AreaSeries.FillVisible ? m_chartLC.ViewXY.AreaSeries[i].Fill.Color : Color.Transparent;
                }
            }
            m_chartZC.EndUpdate();
        }

        // same but for point and line series
        private void ZoomBar_PopertyChangedFreeformPointline(object sender, ZoomBarOptions.PointsAndLines.PropertyChangedInOptions e)
        {
            // Freeform point-line counterpart. Only line and point visibility are applied; any
            // other property value changes nothing beyond the update pair.
            m_chartZC.BeginUpdate();
            if (m_chartLC.ViewXY.FreeformPointLineSeries.Count != m_chartZC.ViewXY.FreeformPointLineSeries.Count)
                FreeFormPointLineSeriesCopyFromMain();
            for (int i = 0; i < m_chartLC.ViewXY.FreeformPointLineSeries.Count; i++)
            {
                if (e.property == PropertyToChange.Line)
                {
                    m_chartZC.ViewXY.FreeformPointLineSeries[i].LineVisible = this.ZoomBarOptions.SeriesToUse.FreeformPointlineSeries.LineVisible;
                }
                else if (e.property == PropertyToChange.Points)
                {
                    m_chartZC.ViewXY.FreeformPointLineSeries[i].PointsVisible = this.ZoomBarOptions.SeriesToUse.FreeformPointlineSeries.PointsVisible;
                }
            }
            m_chartZC.EndUpdate();
        }

        private void ZoomBar_PopertyChangedPointline(object sender, ZoomBarOptions.PointsAndLines.PropertyChangedInOptions e)
        {
            // Point-line counterpart of the freeform handler, working on PointLineSeries.
            m_chartZC.BeginUpdate();
            if (m_chartLC.ViewXY.PointLineSeries.Count != m_chartZC.ViewXY.PointLineSeries.Count)
                PointLineSeriesCopyFromMain();
            for (int i = 0; i < m_chartLC.ViewXY.PointLineSeries.Count; i++)
            {
                if (e.property == PropertyToChange.Line)
                {
                    m_chartZC.ViewXY.PointLineSeries[i].LineVisible = this.ZoomBarOptions.SeriesToUse.PointlineSeries.LineVisible;
                }
                else if (e.property == PropertyToChange.Points)
                {
                    m_chartZC.ViewXY.PointLineSeries[i].PointsVisible = this.ZoomBarOptions.SeriesToUse.PointlineSeries.PointsVisible;
                }
            }
            m_chartZC.EndUpdate();
        }

        /// <summary>
        /// Updates to new reference of LightningChart. For example LightningChart object is not yet initialized when LightningChart-object is created. <para />Usage: [LCZoombar-object].UpdateReference(ref [LCChart]) <para />
        /// </summary>
        /// <param name="chart">
        /// Parameter takes a LightningChart object which is being cloned to zoombar.
        /// </param>
        public void UpdateReference(ref LightningChart chart)
        {
            // Points the bar at another main chart and rebuilds it with default options. Order
            // matters. DeInit runs while the old options and charts are still referenced, then the
            // old inner chart is disposed. Next the new chart and fresh options are stored and
            // option events are subscribed. Finally, the inner chart is built against the new main
            // chart and the window is set. The ref parameter is only read.
            DeInit();
            if (m_chartZC != null)
            {
                m_chartZC.Dispose();
                m_chartZC = null;
            }
            m_chartLC = chart;
            // Options are replaced with defaults after the handlers on the earlier options object
            // and charts were removed above.
            m_zoombarOptions = new ZoomBarOptions();
            ZoomBar_Init();
            ZoomBar_LCInit();
            // The window is placed on the main chart's full current X range, so after this call
            // the main view and the window match; the constructors start on the middle third
            // instead.
            this.SetXRange(m_chartLC.ViewXY.XAxes[0].Minimum, m_chartLC.ViewXY.XAxes[0].Maximum, false);
        }

        /// <summary>
        /// Updates to new reference of LightningChart and gets options from zoombar options-object.
        /// </summary>
        /// <param name="chart">
        /// Parameter takes a LightningChart object which is being cloned to zoombar.
        /// </param>
        /// <param name="options">
        /// Parameter that is to be used on ZoomBar (about visible objects etc.), refer to ZoomBarOptions class
        /// </param>
        public void UpdateReference(ref LightningChart chart, ZoomBarOptions options)
        {
            // Same sequence as the other overload, but it keeps the caller's options object. The
            // options must not be null, because ZoomBar_LCInit reads them without a check.
            DeInit();
            if (m_chartZC != null)
            {
                m_chartZC.Dispose();
                m_chartZC = null;
            }
            m_chartLC = chart;
            m_zoombarOptions = options;
            ZoomBar_Init();
            ZoomBar_LCInit();
            this.SetXRange(m_chartLC.ViewXY.XAxes[0].Minimum, m_chartLC.ViewXY.XAxes[0].Maximum, false);
        }

        #endregion

        #region Destructor

        /// <summary>
        /// Destructor for zoombar, chart and whole zoomcontrol.
        /// </summary>
        public new void Dispose()
        {
            // Clears this bar's subscriptions and references after the base control is disposed.
            // It hides the inherited Dispose rather than overriding it. Because the class lists
            // IDisposable again, a call through IDisposable or a using statement maps here, while
            // a call through a Control or Component reference runs only the base disposal.
            base.Dispose();
            // DeInit runs only while options exist and before they are dropped, so the option
            // objects and charts stop calling into this control.
            if (m_zoombarOptions != null)
            {
                DeInit();
                m_zoombarOptions = null;
            }
            if (m_chartZC != null)
            {
                m_chartZC.Dispose();
                m_chartZC = null;
            }
            // Only the reference to the main chart is cleared; that chart is not disposed here.
            if (m_chartLC != null)
            {
                m_chartLC = null;
            }
        }

        #endregion

        #region Set Appearance and Behaviour

        /// <summary>
        /// Builds the inner chart from m_chartLC and m_zoombarOptions, both of which must be set.
        /// Order: base styling with mouse zoom and pan off; Y axes and segments through
        /// InvalidateYAxis; bands 0 and 1; one rectangle per main Y axis; the option-selected
        /// copies of the visibility-based series; the two window markers; the flag-selected series
        /// copies; axis ranges through SetChartAppearance; and finally docking into this control.
        /// </summary>
        void ZoomBar_LCInit()
        {
            // A new chart is created on every call; UpdateReference disposes the previous one
            // first, and the constructors run on a fresh control.
            m_chartZC = new LightningChart(); 
            m_chartZC.Name = "Zoom Bar chart";
            m_chartZC.BeginUpdate();
            m_chartZC.Background.GradientFill = GradientFill.Solid;
            m_chartZC.Background.Color = Color.Black;
            m_chartZC.ViewXY.GraphBackground.GradientFill = GradientFill.Solid;
            m_chartZC.ViewXY.GraphBackground.Color = Color.Black;
            m_chartZC.ViewXY.XAxes[0].MajorGrid.Visible = false;
            m_chartZC.ViewXY.XAxes[0].MinorGrid.Visible = false;
            m_chartZC.ViewXY.YAxes[0].MajorGrid.Visible = false;
            m_chartZC.ViewXY.YAxes[0].MinorGrid.Visible = false;
            m_chartZC.ViewXY.AxisLayout.SegmentsGap = 1;
            m_chartZC.ViewXY.AxisLayout.AutoShrinkSegmentsGap = false;
            // Padding order is left, top, right, bottom.
            m_chartZC.ViewXY.Margins = new System.Windows.Forms.Padding(80, 10, 30, 26);
            // Mouse zoom and pan on the inner chart are turned off, so its axes do not move under
            // the user's mouse; the window is moved through the markers, rectangles and wheel
            // handler instead.
            m_chartZC.ViewXY.ZoomPanOptions.AltEnabled = false;
            m_chartZC.ViewXY.ZoomPanOptions.DevicePrimaryButtonAction = UserInteractiveDeviceButtonAction.None;
            m_chartZC.ViewXY.ZoomPanOptions.DeviceSecondaryButtonAction = UserInteractiveDeviceButtonAction.None;
            m_chartZC.ViewXY.YAxes[0].ZoomingEnabled = false;
            m_chartZC.ViewXY.XAxes[0].ZoomingEnabled = false;
            // The X value type is copied so that the marker labels choose the same number or
            // date-time formatting branch as the main chart.
            m_chartZC.ViewXY.XAxes[0].ValueType = m_chartLC.ViewXY.XAxes[0].ValueType;
            m_chartZC.ViewXY.YAxes[0].PanningEnabled = false;
            m_chartZC.ViewXY.XAxes[0].PanningEnabled = false;
            m_chartZC.Title.Align = ChartTitleAlignment.TopLeftMargin;
            m_chartZC.Title.Text = "Zoombar chart";
            // Called before any rectangles exist. Here it adds the extra Y axes and segments,
            // finds zero annotations, takes its last branch and only detaches the main X range
            // handler. The branch further down attaches that handler again when the rectangles are
            // shown.
            InvalidateYAxis();

            // Band 0 is the left shading, from the inner X axis minimum to the window start. Alpha
            // 100 of 255 keeps the data visible under it.
            Band YBandB = new Band();
            YBandB.Fill.Color = (Color.FromArgb(100, 199, 121, 8));
            YBandB.Fill.GradientColor = (Color.FromArgb(100, 199, 121, 8));
            ((Control)m_chartZC).MouseWheel += new MouseEventHandler(this.ZoomBar_MouseWheel);
            YBandB.ValuesChanged += new Band.ValuesChangedEventHandler(this.ZoombarMarginBand_ValuesChanged);
            // Bands are not dragged directly. Their edges are moved by code from the markers,
            // rectangles, wheel and main chart range changes.
            YBandB.AllowUserInteraction = false;
            m_chartZC.ViewXY.Bands.Add(YBandB);

            // Band 1 is the right shading, from the window end to the inner X axis maximum; it is
            // added second so that it takes index 1.
            Band YBandE = new Band();
            YBandE.Fill.Color = (Color.FromArgb(100, 199, 121, 8));
            YBandE.Fill.GradientColor = (Color.FromArgb(100, 199, 121, 8));
            YBandE.ValuesChanged += new Band.ValuesChangedEventHandler(this.ZoombarMarginBand_ValuesChanged);
            YBandE.AllowUserInteraction = false;
            m_chartZC.ViewXY.Bands.Add(YBandE);

            // Keeps the markers and rectangles on the band edges after each render.
            m_chartZC.AfterRendering += new LightningChart.AfterRenderingEventHandler(ZoomBar_AfterRendering);
            for (int i = 0; i < m_chartLC.ViewXY.YAxes.Count; i++)
            {
                // One rectangle per main Y axis, on inner X axis 0 and inner Y axis i, which
                // InvalidateYAxis has already added. It may be dragged but not resized, rotated or
                // retargeted. AxisValuesBoundaries sizing means its place comes from the
                // axis-value bounds that the handlers write.
                AnnotationXY annot = new AnnotationXY(m_chartZC.ViewXY, m_chartZC.ViewXY.XAxes[0], m_chartZC.ViewXY.YAxes[i]);
                annot.AllowUserInteraction = true;
                annot.AllowResize = false;
                annot.AllowRotate = false;
                annot.AllowDragging = true;
                annot.AllowAnchorAdjust = false;
                annot.AllowTargetMove = false;
                annot.TargetCoordinateSystem = AnnotationTargetCoordinates.AxisValues;
                annot.Fill.Color = Color.FromArgb(50, 199, 121, 8);
                annot.BorderLineStyle.Color = Color.Red;
                annot.BorderLineStyle.Width = 1;
                annot.BorderLineStyle.AntiAliasing = LineAntialias.None;
                annot.BorderVisible = true;
                annot.Style = AnnotationStyle.Rectangle;
                annot.Sizing = AnnotationXYSizing.AxisValuesBoundaries;
                annot.Shadow.Visible = false;
                annot.Fill.Style = RectFillStyle.ColorOnly;
                annot.Fill.GradientFill = GradientFill.Solid;
                annot.TextStyle.Visible = false;
                annot.Behind = true;
                annot.Highlight = Highlight.None;
                annot.DraggedByUser += ZoomBar_AnnotationDragged;
                m_chartZC.ViewXY.Annotations.Add(annot);
            }
            
            // Three cases. With one Y axis and rectangles on, rectangle 0 is shown and Y axis 0
            // and X axis 0 are subscribed. With several Y axes and rectangles on, each rectangle
            // is shown and each Y axis plus X axis 0 is subscribed. With rectangles off, rectangle
            // 0 is hidden and no main chart handler is attached here.
            if(m_chartLC.ViewXY.YAxes.Count == 1 && m_zoombarOptions.m_ShowYAxisMargin)
            {
                m_chartZC.ViewXY.Annotations[0].Visible = true;
                m_chartLC.ViewXY.YAxes[0].RangeChanged += (new RangeChangedEventHandler(MainChart_YRangeChanged));
                m_chartLC.ViewXY.XAxes[0].RangeChanged += (new RangeChangedEventHandler(MainChart_XRangeChanged));
            }
            else if(m_chartLC.ViewXY.YAxes.Count > 1 && m_zoombarOptions.m_ShowYAxisMargin)
            {
                for (int i = 0; i < m_chartLC.ViewXY.YAxes.Count; i++)
                {
                    m_chartZC.ViewXY.Annotations[i].Visible = true;
                    m_chartLC.ViewXY.YAxes[i].RangeChanged += (new RangeChangedEventHandler(MainChart_YRangeChanged));
                }
                m_chartLC.ViewXY.XAxes[0].RangeChanged += (new RangeChangedEventHandler(MainChart_XRangeChanged));
            }
            else
            {
                m_chartZC.ViewXY.Annotations[0].Visible = false;
            }

            // Visibility-based series kinds are copied only when at least one of their parts would
            // show. Otherwise no copies are made now, and the option handlers build them later
            // when they find a count mismatch.
            if (m_zoombarOptions.SeriesToUse.PointlineSeries.PointsVisible || m_zoombarOptions.SeriesToUse.PointlineSeries.LineVisible)
            {
                PointLineSeriesCopyFromMain();
            }
            if (m_zoombarOptions.SeriesToUse.FreeformPointlineSeries.PointsVisible || m_zoombarOptions.SeriesToUse.FreeformPointlineSeries.LineVisible)
            {
                FreeFormPointLineSeriesCopyFromMain();
            }
            if (m_zoombarOptions.SeriesToUse.AreaSeries.LineVisible || m_zoombarOptions.SeriesToUse.AreaSeries.PointsVisible || m_zoombarOptions.SeriesToUse.AreaSeries.FillVisible)
            {
                AreaSeriesCopyFromMain();
            }
            if (m_zoombarOptions.SeriesToUse.HighlowSeries.LineVisible || m_zoombarOptions.SeriesToUse.HighlowSeries.PointsVisible || m_zoombarOptions.SeriesToUse.HighlowSeries.FillVisible)
            {
                HighLowSeriesCopyFromMain();
            }
            // The window markers are added before the marker copies. ChartEventMarkerCopyFromMain
            // starts copying at index 2 and relies on the two window markers holding indexes 0 and 1.
            SetChartEvents();
            // The remaining kinds are copied according to plain on/off flags in SeriesToUse.
            if (m_zoombarOptions.SeriesToUse.ChartEventMarkers)
            {
                ChartEventMarkerCopyFromMain();
            }
            if (m_zoombarOptions.SeriesToUse.LineCollections)
            {
                LineCollectionsCopyFromMain();
            }
            if (m_zoombarOptions.SeriesToUse.SampleDataBlockSeries)
            {
                SampleDataBlockSeriesCopyFromMain();
            }
            if (m_zoombarOptions.SeriesToUse.DigitalLineSeries)
            {
                DigitalLineSeriesCopyFromMain();
            }
            if (m_zoombarOptions.SeriesToUse.SampleDataSeries)
            {
                SampleDataSeriesCopyFromMain();
            }
            if (m_zoombarOptions.SeriesToUse.StockSeries)
            {
                StockSeriesCopyFromMain();
            }
            if (m_zoombarOptions.SeriesToUse.BarSeries)
            {
                BarSereiesCopyFromMain();
            }
            if (m_zoombarOptions.SeriesToUse.IntensityGridSeries)
            {
                IntensityGridSeriesCopyFromMain();
            }
            if (m_zoombarOptions.SeriesToUse.IntensityMeshSeries)
            {
                IntensityMeshSeriesCopyFromMain();
            }
            if (m_zoombarOptions.SeriesToUse.PolygonSeries)
            {
                PolygonSeriesCopyFromMain();
            }
            if (m_zoombarOptions.SeriesToUse.LiteFreeFormLineSeries)
            {
                LiteFreeformLineSeriesCopyFromMain();
            }
            if (m_zoombarOptions.SeriesToUse.LiteLineSeries)
            {
                LiteLineSeriesCopyFromMain();
            }

            // Runs after the copies exist, so an auto fit measures all copied data. It also sets
            // the outer edges of both bands to the resulting X axis limits.
            SetChartAppearance();

            m_chartZC.ViewXY.LegendBoxes[0].Visible = false;

            // Parenting the inner chart to this control and filling it makes the chart take the
            // bar's full size.
            m_chartZC.Parent = this;
            m_chartZC.Dock = DockStyle.Fill;
            m_chartZC.EndUpdate();
        }

        /// <summary>
        /// Creates the two window-edge markers with a tinted bitmap symbol, the end one turned by
        /// 180 degrees, and appends them. It must run while the inner marker list is empty so that
        /// they take indexes 0 and 1. Each starts on its band edge with a label showing the value.
        /// </summary>
        void SetChartEvents()
        {
            m_chartZC.BeginUpdate();
            // The symbol is 11 wide and 40 tall. Offset.X is -11 / 2 = -5 for the begin marker and
            // 11 / 2 = 5 for the end marker, because integer division truncates toward zero. The
            // two symbols are therefore shifted 5 units in opposite directions.
            int markerSizeY = 11;
            int markerSizeX = 40;
            // for begining band
            var beginMarker = new ElvaRo.WinForms.Charting.EventMarkers.ChartEventMarker() 
            { 
                VerticalPosition = ChartEventMarkerVerticalPosition.GraphCenter
            };
             
            using (var imageStream = new MemoryStream())
            {
                beginMarker.Symbol.BitmapImage = GetBitmapFromResource();
            }
            
            beginMarker.Symbol.BitmapAlphaLevel = 200;
            beginMarker.Symbol.BitmapImageTintColor = Color.FromArgb(255, 199, 121, 8);
            beginMarker.Highlight = Highlight.Simple;
            beginMarker.Symbol.Shape = ElvaRo.WinForms.Charting.EventMarkers.Shape.Bitmap;
            beginMarker.Symbol.Width = markerSizeY;
            beginMarker.Symbol.Height = markerSizeX;
            beginMarker.Offset.X = -markerSizeY / 2;
            beginMarker.Label.Shadow.Style = TextShadowStyle.DropShadow;
            beginMarker.Label.HorizontalAlign = AlignmentHorizontal.Center;
            // Both markers share one drag handler, which tells them apart by comparing the sender
            // with indexes 0 and 1.
            beginMarker.DraggedByUser += ZoomBar_ChartEventMarkerDragged;
            beginMarker.XValue = m_chartZC.ViewXY.Bands[0].ValueEnd;
            m_chartZC.ViewXY.ChartEventMarkers.Add(beginMarker);

            // for ending band
            var endMarker = new ElvaRo.WinForms.Charting.EventMarkers.ChartEventMarker() 
            { 
                VerticalPosition = ChartEventMarkerVerticalPosition.GraphCenter
            };

            using (var imageStream = new MemoryStream())
            {
                endMarker.Symbol.BitmapImage = GetBitmapFromResource();
            }

            endMarker.Symbol.BitmapAlphaLevel = 200;
            endMarker.Symbol.BitmapImageTintColor = Color.FromArgb(255, 199, 121, 8);
            endMarker.Highlight = Highlight.Simple;
            endMarker.Symbol.Shape = ElvaRo.WinForms.Charting.EventMarkers.Shape.Bitmap;
            endMarker.Symbol.Angle = 180;
            endMarker.Symbol.Width = markerSizeY;
            endMarker.Symbol.Height = markerSizeX;
            endMarker.Offset.X = markerSizeY / 2;
            endMarker.Label.Shadow.Style = TextShadowStyle.DropShadow;
            endMarker.DraggedByUser += ZoomBar_ChartEventMarkerDragged;
            endMarker.Label.HorizontalAlign = AlignmentHorizontal.Center;
            endMarker.XValue = m_chartZC.ViewXY.Bands[1].ValueBegin;
            m_chartZC.ViewXY.ChartEventMarkers.Add(endMarker);

            if (m_chartZC.ViewXY.ChartEventMarkers.Count > 0)
            {
                // Numeric axes format the labels with the main chart's X label format. DateTime
                // and Time axes convert the value with AxisValueToDateTime and print it with the
                // default DateTime text. The same rule is repeated wherever the markers move.
                m_chartZC.ViewXY.ChartEventMarkers[0].XValue = m_chartZC.ViewXY.Bands[0].ValueEnd;
                m_chartZC.ViewXY.ChartEventMarkers[1].XValue = m_chartZC.ViewXY.Bands[1].ValueBegin;

                if (m_chartZC.ViewXY.XAxes[0].ValueType != AxisValueType.DateTime && m_chartZC.ViewXY.XAxes[0].ValueType != AxisValueType.Time)
                {
                    m_chartZC.ViewXY.ChartEventMarkers[0].Label.Text = m_chartZC.ViewXY.Bands[0].ValueEnd.ToString(m_chartLC.ViewXY.XAxes[0].GetLabelsFormat());
                    m_chartZC.ViewXY.ChartEventMarkers[1].Label.Text = m_chartZC.ViewXY.Bands[1].ValueBegin.ToString(m_chartLC.ViewXY.XAxes[0].GetLabelsFormat());
                }
                else
                {
                    m_chartZC.ViewXY.ChartEventMarkers[0].Label.Text = m_chartZC.ViewXY.XAxes[0].AxisValueToDateTime(m_chartZC.ViewXY.Bands[0].ValueEnd).ToString();
                    m_chartZC.ViewXY.ChartEventMarkers[1].Label.Text = m_chartZC.ViewXY.XAxes[0].AxisValueToDateTime(m_chartZC.ViewXY.Bands[1].ValueBegin).ToString();
                }
            }
            m_chartZC.EndUpdate();
        }

        /// <summary>
        /// Not Intended For User 
        /// </summary>
        public void InvalidateYAxis()
        {
            // Copies the main chart's Y layout into the inner chart, then sets rectangle
            // visibility and main chart range subscriptions from m_ShowYAxisMargin. Segments and Y
            // axes are appended rather than replaced. The inner chart therefore matches the main
            // chart when this runs once on a freshly built inner chart, as in ZoomBar_LCInit.
            m_chartZC.ViewXY.XAxes[0].Title.Visible = false;
            m_chartZC.ViewXY.XAxes[0].AllowUserInteraction = false;
            m_chartZC.ViewXY.YAxes[0].Title.Visible = false;
            m_chartZC.ViewXY.YAxes[0].AllowUserInteraction = false;

            // you may need to adjust the following values so to get AutoDivCount tick mark positions to match with main LC YAxis ticks
            m_chartZC.ViewXY.YAxes[0].AutoDivSeparationPercent = 5;

            // Starting at 1 keeps the inner chart's existing first segment and appends the rest.
            // For example, a main chart with three segments gives the inner chart two new segments
            // with the heights of main segments 1 and 2. Segment 0 then takes main segment 0's
            // height.
            if (m_chartLC.ViewXY.AxisLayout.Segments.Count > 1)
            {
                // add more segments if required
                for (int i = 1; i < m_chartLC.ViewXY.AxisLayout.Segments.Count; i++)
                {
                    // copy the relative draw unit ratio from m_chartLC
                    m_chartZC.ViewXY.AxisLayout.Segments.Add(new ElvaRo.WinForms.Charting.Views.ViewXY.YAxisSegment() { Height = m_chartLC.ViewXY.AxisLayout.Segments[i].Height });
                }

                m_chartZC.ViewXY.AxisLayout.Segments[0].Height = m_chartLC.ViewXY.AxisLayout.Segments[0].Height;
            }
            if (m_chartLC.ViewXY.YAxes.Count > 1)
            {
                // add more yaxes
                for (int i = 1; i < m_chartLC.ViewXY.YAxes.Count; i++)
                {
                    // Each extra inner Y axis is hidden and fixed, and sits in the same segment as
                    // main Y axis i. Series copies assigned to axis i are then drawn in the same
                    // segment as in the main chart.
                    m_chartZC.ViewXY.YAxes.Add(
                        new AxisY()
                        {
                            Title = new ElvaRo.WinForms.Charting.Titles.AxisYTitle() {Visible = false},
                            AllowUserInteraction = false,
                            SegmentIndex = m_chartLC.ViewXY.YAxes[i].SegmentIndex,
                            PanningEnabled = false,
                            ZoomingEnabled = false,
                            LabelsVisible = false,
                            MajorGrid = new GridOptions() {Visible = false},
                            MinorGrid = new GridOptions() {Visible = false}
                        }
                    );
                    m_chartZC.ViewXY.YAxes[i].SegmentIndex = m_chartLC.ViewXY.YAxes[i].SegmentIndex;
                }

                // With several axes, axis 0 also hides its labels, so the inner chart shows no Y
                // labels; with one axis its labels stay.
                m_chartZC.ViewXY.YAxes[0].LabelsVisible = false;
                m_chartZC.ViewXY.AxisLayout.YAxesLayout = m_chartLC.ViewXY.AxisLayout.YAxesLayout;
                m_chartZC.ViewXY.AxisLayout.YAxisAutoPlacement = m_chartLC.ViewXY.AxisLayout.YAxisAutoPlacement;
            }

            // Four cases, by annotation count and m_ShowYAxisMargin. One rectangle, one main Y
            // axis and rectangles on: shown and subscribed. One rectangle otherwise: hidden and
            // unsubscribed. Several rectangles and on: each shown, with each main Y axis plus X
            // axis 0 subscribed. Otherwise each is hidden and unsubscribed; with zero rectangles,
            // only the X axis detach remains.
            if (m_chartZC.ViewXY.Annotations.Count == 1 && m_chartLC.ViewXY.YAxes.Count == 1 && m_zoombarOptions.m_ShowYAxisMargin)
            {
                m_chartZC.ViewXY.Annotations[0].Visible = true;
                m_chartLC.ViewXY.YAxes[0].RangeChanged += (new RangeChangedEventHandler(MainChart_YRangeChanged));
                m_chartLC.ViewXY.XAxes[0].RangeChanged += (new RangeChangedEventHandler(MainChart_XRangeChanged));
            }
            else if (m_chartZC.ViewXY.Annotations.Count == 1)
            {
                m_chartZC.ViewXY.Annotations[0].Visible = false;
                m_chartLC.ViewXY.YAxes[0].RangeChanged -= (new RangeChangedEventHandler(MainChart_YRangeChanged));
                m_chartLC.ViewXY.XAxes[0].RangeChanged -= (new RangeChangedEventHandler(MainChart_XRangeChanged));
            }
            else if (m_chartZC.ViewXY.Annotations.Count > 0 && m_zoombarOptions.m_ShowYAxisMargin)
            {
                for (int i = 0; i < m_chartZC.ViewXY.Annotations.Count; i++)
                {
                    m_chartZC.ViewXY.Annotations[i].Visible = true;
                    m_chartLC.ViewXY.YAxes[i].RangeChanged += (new RangeChangedEventHandler(MainChart_YRangeChanged));
                }
                m_chartLC.ViewXY.XAxes[0].RangeChanged += (new RangeChangedEventHandler(MainChart_XRangeChanged));
            }
            else
            {
                for (int i = 0; i < m_chartZC.ViewXY.Annotations.Count; i++)
                {
                    m_chartZC.ViewXY.Annotations[i].Visible = false;
                    m_chartLC.ViewXY.YAxes[i].RangeChanged -= (new RangeChangedEventHandler(MainChart_YRangeChanged));
                }
                m_chartLC.ViewXY.XAxes[0].RangeChanged -= (new RangeChangedEventHandler(MainChart_XRangeChanged));
            }
        }

        void MainChart_YRangeChanged(object sender, ElvaRo.WinForms.Charting.Axes.RangeChangedEventArgs e)
        {
            // Handles the main-chart-to-bar direction for Y. The sending main Y axis is located by
            // reference, defaulting to index 0. Its new minimum and maximum become the Y bounds of
            // the rectangle with that index. For example, main Y axis 1 changing to -5..5 moves
            // rectangle 1 to Y -5..5, leaving its X bounds untouched.
            int axisIndex = 0;
            for (int i = 0; i < m_chartLC.ViewXY.YAxes.Count; i++)
            {
                if (sender is ElvaRo.WinForms.Charting.Axes.AxisY)
                    if ((ElvaRo.WinForms.Charting.Axes.AxisY)sender == m_chartLC.ViewXY.YAxes[i])
                        axisIndex = i;
            }
            
            this.m_chartZC.BeginUpdate();
            m_chartZC.ViewXY.Annotations[axisIndex].AxisValuesBoundaries.YMin = e.NewMin;
            m_chartZC.ViewXY.Annotations[axisIndex].AxisValuesBoundaries.YMax = e.NewMax;
            m_chartZC.EndUpdate();
        }

        void SetChartAppearance()
        {
            // Sets the inner chart's axis ranges and the outer edges of both bands. With
            // AutoFitForAllData it fits the inner chart to all copied data and widens each Y axis
            // by MarginToAdd. Without it, the main chart's X and Y ranges are copied on the first
            // pass only, and later passes do nothing until DoAutoScale sets firstRun again. The
            // window edges (band 0's end and band 1's begin) are left as they are.
            if (m_zoombarOptions.AutoFitForAllData)
            {
                this.m_chartZC.ViewXY.ZoomToFit();
                for (int i = 0; i < m_chartZC.ViewXY.YAxes.Count; i++) 
                {
                    m_chartZC.ViewXY.YAxes[i].Maximum += m_marginToAdd;
                    m_chartZC.ViewXY.YAxes[i].Minimum -= m_marginToAdd;
                }
                if (m_chartZC.ViewXY.Bands.Count > 0)
                {
                    // Band 0 begins and band 1 ends at the new X limits, so the shading reaches
                    // the axis ends. For example, a fit to X 0..100 with the window at 30..60
                    // leaves bands at 0..30 and 60..100. ZoomBar_LCInit adds the two bands
                    // together, so a positive count means both exist.
                    m_chartZC.ViewXY.Bands[0].m_dValueBegin = m_chartZC.ViewXY.XAxes[0].m_dMinimum;
                    m_chartZC.ViewXY.Bands[1].m_dValueEnd = m_chartZC.ViewXY.XAxes[0].m_dMaximum;
                }
            }
            else if (firstRun)
            {
                m_chartZC.ViewXY.XAxes[0].Minimum = m_chartLC.ViewXY.XAxes[0].Minimum;
                m_chartZC.ViewXY.XAxes[0].Maximum = m_chartLC.ViewXY.XAxes[0].Maximum;
                // Inner Y axis i takes the range of main Y axis i; InvalidateYAxis gave the inner
                // chart one Y axis per main Y axis.
                for (int i = 0; i < m_chartZC.ViewXY.YAxes.Count; i++)
                {
                    m_chartZC.ViewXY.YAxes[i].Maximum = m_chartLC.ViewXY.YAxes[i].Maximum;
                    m_chartZC.ViewXY.YAxes[i].Minimum = m_chartLC.ViewXY.YAxes[i].Minimum;
                }
                firstRun = false;
                if (m_chartZC.ViewXY.Bands.Count > 0)
                {
                    m_chartZC.ViewXY.Bands[0].m_dValueBegin = m_chartZC.ViewXY.XAxes[0].m_dMinimum;
                    m_chartZC.ViewXY.Bands[1].m_dValueEnd = m_chartZC.ViewXY.XAxes[0].m_dMaximum;
                }
            }
        }

        /// <summary>
        /// Starts true and is cleared by the first pass that copies the main chart's ranges. The
        /// auto-fit branch leaves it alone, so turning AutoFitForAllData off later still gives one
        /// copy pass. DoAutoScale sets it again.
        /// </summary>
        private bool firstRun = true;

        /// <summary>
        /// Function user is able to call, for example after dataadding functions, to fit down all of the new data to zoom bar. If AutoFitForAllData-setting is True, this is done always after dataadding. Interval formed by the bands (visible zoom area-band) will not be changed.
        /// </summary>
        public void DoAutoScale()
        {
            // Setting firstRun before SetChartAppearance makes the next pass act even when auto
            // fit is off, copying the main chart's current X and Y ranges again. With auto fit on,
            // it refits to all copied data.
            firstRun = true;
            SetChartAppearance();
        }

        void LineCollectionsCopyFromMain()
        {
            // Rebuilds the line collection copies. The inner ones are cleared, then each main
            // collection gets a non-interactive copy with its Y axis index and a cloned line
            // style. Every segment's endpoints go into a new array, and the clip areas are taken
            // over.
            if (m_chartZC.ViewXY.LineCollections.Count > 0)
            {
                // Existing copies are cleared before the new ones are appended.
                ExtensionsClass.DisposeAllAndClear<ElvaRo.WinForms.Charting.SeriesXY.LineCollection>(m_chartZC.ViewXY.LineCollections);
            }
            for (int i = 0; i < m_chartLC.ViewXY.LineCollections.Count; i++)
            {
                // The copy is created on inner Y axis 0. AssignYAxisIndex then carries the main
                // collection's axis index, which exists in the inner chart because InvalidateYAxis
                // matched the axis count.
                ElvaRo.WinForms.Charting.SeriesXY.LineCollection tempSeries = new ElvaRo.WinForms.Charting.SeriesXY.LineCollection(m_chartZC.ViewXY, m_chartZC.ViewXY.XAxes[0], m_chartZC.ViewXY.YAxes[0])
                {
                    AllowUserInteraction = false,
                    AssignYAxisIndex = m_chartLC.ViewXY.LineCollections[i].AssignYAxisIndex,
                    LineStyle = GetLinestyleForSeriesCopy(m_chartLC.ViewXY.LineCollections[i].LineStyle)
                };
                // A new SegmentLine array of the same length is filled endpoint by endpoint, so
                // the copy holds its own array; AddDataToLineCollections later replaces it with a
                // longer one.
                SegmentLine[] temp = new SegmentLine[m_chartLC.ViewXY.LineCollections[i].Lines.Length];
                for (int j = 0; j < m_chartLC.ViewXY.LineCollections[i].Lines.Length; j++)
                {
                    temp[j].AX = m_chartLC.ViewXY.LineCollections[i].Lines[j].AX;
                    temp[j].AY = m_chartLC.ViewXY.LineCollections[i].Lines[j].AY;
                    temp[j].BX = m_chartLC.ViewXY.LineCollections[i].Lines[j].BX;
                    temp[j].BY = m_chartLC.ViewXY.LineCollections[i].Lines[j].BY;
                }
                tempSeries.Lines = temp;
                tempSeries.SetClipAreas(m_chartLC.ViewXY.LineCollections[i].GetClipAreas());
                m_chartZC.ViewXY.LineCollections.Add(tempSeries);
            }
        }

        void ChartEventMarkerCopyFromMain()
        {
            // Rebuilds the marker copies behind the two window markers. When the marker counts of
            // the two charts differ, both window markers lose their drag handler and every inner
            // marker is disposed and cleared. SetChartEvents then recreates the window markers at
            // indexes 0 and 1 on the current band edges, so the window survives. The loop reads
            // main chart markers from index 2 upward and appends a non-interactive copy of each.
            if (m_chartLC.ViewXY.ChartEventMarkers.Count != m_chartZC.ViewXY.ChartEventMarkers.Count)
            {
                m_chartZC.ViewXY.ChartEventMarkers[0].DraggedByUser -= ZoomBar_ChartEventMarkerDragged;
                m_chartZC.ViewXY.ChartEventMarkers[1].DraggedByUser -= ZoomBar_ChartEventMarkerDragged;
                ExtensionsClass.DisposeAllAndClear<ElvaRo.WinForms.Charting.EventMarkers.ChartEventMarker>(m_chartZC.ViewXY.ChartEventMarkers);
                SetChartEvents();
            }
            for (int i = 2; i < m_chartLC.ViewXY.ChartEventMarkers.Count; i++)
            {
                // Each copy takes a cloned symbol plus the main marker's vertical position, X-axis
                // binding, X value and offset. It is placed on inner X axis 0 and gets a hidden
                // title.
                ElvaRo.WinForms.Charting.EventMarkers.ChartEventMarker tempSeries = new ElvaRo.WinForms.Charting.EventMarkers.ChartEventMarker(m_chartLC.ViewXY,
                 GetPointLineSeriesPointsStyleForSeriesCopy(m_chartLC.ViewXY.ChartEventMarkers[i].m_symbol),
                 m_chartLC.ViewXY.ChartEventMarkers[i].m_enumVertPosition,
                 m_chartLC.ViewXY.ChartEventMarkers[i].m_bBindToXAxis,
                 m_chartZC.ViewXY.XAxes[0],
                 m_chartLC.ViewXY.ChartEventMarkers[i].m_dXValue,
                 new ElvaRo.WinForms.Charting.Titles.EventMarkerTitle { Visible = false },
                 new PointInt() { X = m_chartLC.ViewXY.ChartEventMarkers[i].m_offset.X, Y = m_chartLC.ViewXY.ChartEventMarkers[i].m_offset.Y });
                tempSeries.AllowUserInteraction = false;
                m_chartZC.ViewXY.ChartEventMarkers.Add(tempSeries);
            }
        }

        void HighLowSeriesCopyFromMain()
        {
            // Rebuilds the high-low copies. The inner ones are cleared, then each main series gets
            // a non-interactive copy with the same limits, exceed and deceed colours, Y axis index
            // and cloned point and line styles. Line and point visibility come from the options
            // rather than the main series, and fill colours become Transparent when FillVisible is
            // off.
            if (m_chartZC.ViewXY.HighLowSeries.Count > 0)
            {
                ExtensionsClass.DisposeAllAndClear<ElvaRo.WinForms.Charting.SeriesXY.HighLowSeries>(m_chartZC.ViewXY.HighLowSeries);
            }
            for (int i = 0; i < m_chartLC.ViewXY.HighLowSeries.Count; i++)
            {
                ElvaRo.WinForms.Charting.SeriesXY.HighLowSeries tempSeries = new ElvaRo.WinForms.Charting.SeriesXY.HighLowSeries(m_chartZC.ViewXY, m_chartZC.ViewXY.XAxes[0], m_chartZC.ViewXY.YAxes[0])
                {
                    AllowUserInteraction = false,
                    ExceedColor = m_chartLC.ViewXY.HighLowSeries[i].ExceedColor,
                    DeceedColor = m_chartLC.ViewXY.HighLowSeries[i].DeceedColor,
                    ExceedLimit = m_chartLC.ViewXY.HighLowSeries[i].ExceedLimit,
                    DeceedLimit = m_chartLC.ViewXY.HighLowSeries[i].DeceedLimit,
                    LineVisible = m_zoombarOptions.SeriesToUse.HighlowSeries.LineVisible,
                    LineVisibleHigh = m_zoombarOptions.SeriesToUse.HighlowSeries.LineVisible,
                    LineVisibleLow = m_zoombarOptions.SeriesToUse.HighlowSeries.LineVisible,
                    AssignYAxisIndex = m_chartLC.ViewXY.HighLowSeries[i].AssignYAxisIndex,
                    PointsVisibleHigh = m_zoombarOptions.SeriesToUse.HighlowSeries.PointsVisible,
                    PointsVisibleLow = m_zoombarOptions.SeriesToUse.HighlowSeries.PointsVisible,
                    PointStyleHigh = GetPointLineSeriesPointsStyleForSeriesCopy(m_chartLC.ViewXY.HighLowSeries[i].PointStyleHigh),
                    PointStyleLow = GetPointLineSeriesPointsStyleForSeriesCopy(m_chartLC.ViewXY.HighLowSeries[i].PointStyleLow),
                    Fill = new Fill()
                    {
                        GradientColor = m_zoombarOptions.SeriesToUse.HighlowSeries.FillVisible ? m_chartLC.ViewXY.HighLowSeries[i].Fill.GradientColor : Color.Transparent,
                        GradientFill = m_chartLC.ViewXY.HighLowSeries[i].Fill.GradientFill,
                        Color = m_zoombarOptions.SeriesToUse.HighlowSeries.FillVisible ? m_chartLC.ViewXY.HighLowSeries[i].Fill.Color : Color.Transparent
                    },
                    ReverseFill = new Fill()
                    {
                        GradientColor = m_zoombarOptions.SeriesToUse.HighlowSeries.FillVisible ? m_chartLC.ViewXY.HighLowSeries[i].ReverseFill.GradientColor : Color.Transparent,
                        GradientFill = m_chartLC.ViewXY.HighLowSeries[i].ReverseFill.GradientFill,
                        Color = m_zoombarOptions.SeriesToUse.HighlowSeries.FillVisible ? m_chartLC.ViewXY.HighLowSeries[i].ReverseFill.Color : Color.Transparent
                    },
                    LineStyleHigh = GetLinestyleForSeriesCopy(m_chartLC.ViewXY.HighLowSeries[i].LineStyleHigh),
                    LineStyleLow = GetLinestyleForSeriesCopy(m_chartLC.ViewXY.HighLowSeries[i].LineStyleLow)
                };
                // The points are copied into a new array of PointCount entries, one X, high and
                // low value each, and added with AddValues. For example, a main series with 3
                // points fills temp[0..2] with the same three triples.
                HighLowSeriesPoint[] temp = new HighLowSeriesPoint[m_chartLC.ViewXY.HighLowSeries[i].PointCount];
                for (int j = 0; j < m_chartLC.ViewXY.HighLowSeries[i].PointCount; j++)
                {
                    temp[j].X = m_chartLC.ViewXY.HighLowSeries[i].Points[j].X;
                    temp[j].YHigh = m_chartLC.ViewXY.HighLowSeries[i].Points[j].YHigh;
                    temp[j].YLow = m_chartLC.ViewXY.HighLowSeries[i].Points[j].YLow;
                }
                tempSeries.AddValues(temp);
                tempSeries.SetClipAreas(m_chartLC.ViewXY.HighLowSeries[i].GetClipAreas());
                m_chartZC.ViewXY.HighLowSeries.Add(tempSeries);
            }
        }

        void AreaSeriesCopyFromMain()
        {
            // Rebuilds area copies in the same pattern as the high-low ones: cleared copies,
            // options-driven line and point visibility, Transparent fill colours when fill is
            // hidden, and cloned styles. The X and Y of every point are copied into a new
            // AreaSeriesPoint array.
            if (m_chartZC.ViewXY.AreaSeries.Count > 0)
            {
                ExtensionsClass.DisposeAllAndClear<ElvaRo.WinForms.Charting.SeriesXY.AreaSeries>(m_chartZC.ViewXY.AreaSeries);
            }
            for (int i = 0; i < m_chartLC.ViewXY.AreaSeries.Count; i++)
            {
                ElvaRo.WinForms.Charting.SeriesXY.AreaSeries tempSeries = new ElvaRo.WinForms.Charting.SeriesXY.AreaSeries(m_chartZC.ViewXY, m_chartZC.ViewXY.XAxes[0], m_chartZC.ViewXY.YAxes[0])
                {
                    AllowUserInteraction = false,
                    LineVisible = m_zoombarOptions.SeriesToUse.AreaSeries.LineVisible,
                    PointsVisible = m_zoombarOptions.SeriesToUse.AreaSeries.PointsVisible,
                    AssignYAxisIndex = m_chartLC.ViewXY.AreaSeries[i].AssignYAxisIndex,
                    Fill = new Fill()
                    {
                        GradientColor = m_zoombarOptions.SeriesToUse.AreaSeries.FillVisible ? m_chartLC.ViewXY.AreaSeries[i].Fill.GradientColor : Color.Transparent,
                        Color = m_zoombarOptions.SeriesToUse.AreaSeries.FillVisible ? m_chartLC.ViewXY.AreaSeries[i].Fill.Color : Color.Transparent,
                        GradientFill = m_chartLC.ViewXY.AreaSeries[i].Fill.GradientFill
                    },
                    LineStyle = GetLinestyleForSeriesCopy(m_chartLC.ViewXY.AreaSeries[i].LineStyle),
                    PointStyle = GetPointLineSeriesPointsStyleForSeriesCopy(m_chartLC.ViewXY.AreaSeries[i].PointStyle)
                };
                AreaSeriesPoint[] temp = new AreaSeriesPoint[m_chartLC.ViewXY.AreaSeries[i].PointCount];
                for (int j = 0; j < m_chartLC.ViewXY.AreaSeries[i].PointCount; j++)
                {
                    temp[j].X = m_chartLC.ViewXY.AreaSeries[i].Points[j].X;
                    temp[j].Y = m_chartLC.ViewXY.AreaSeries[i].Points[j].Y;
                }
                tempSeries.AddValues(temp);
                tempSeries.SetClipAreas(m_chartLC.ViewXY.AreaSeries[i].GetClipAreas());
                m_chartZC.ViewXY.AreaSeries.Add(tempSeries);
            }
        }

        void FreeFormPointLineSeriesCopyFromMain()
        {
            // Rebuilds freeform point-line copies: cleared copies, options-driven visibility and
            // cloned styles. Points are copied into a new SeriesPoint array that is assigned to
            // Points rather than appended.
            if (m_chartZC.ViewXY.FreeformPointLineSeries.Count > 0)
            {
                ExtensionsClass.DisposeAllAndClear<ElvaRo.WinForms.Charting.SeriesXY.FreeformPointLineSeries>(m_chartZC.ViewXY.FreeformPointLineSeries);
            }
            for (int i = 0; i < m_chartLC.ViewXY.FreeformPointLineSeries.Count; i++)
            {
                ElvaRo.WinForms.Charting.SeriesXY.FreeformPointLineSeries tempSeries = new ElvaRo.WinForms.Charting.SeriesXY.FreeformPointLineSeries(m_chartZC.ViewXY, m_chartZC.ViewXY.XAxes[0], m_chartZC.ViewXY.YAxes[0])
                {
                    AllowUserInteraction = false,
                    LineVisible = m_zoombarOptions.SeriesToUse.FreeformPointlineSeries.LineVisible,
                    PointsVisible = m_zoombarOptions.SeriesToUse.FreeformPointlineSeries.PointsVisible,
                    AssignYAxisIndex = m_chartLC.ViewXY.FreeformPointLineSeries[i].AssignYAxisIndex,
                    LineStyle = GetLinestyleForSeriesCopy(m_chartLC.ViewXY.FreeformPointLineSeries[i].LineStyle),
                    PointStyle = GetPointLineSeriesPointsStyleForSeriesCopy(m_chartLC.ViewXY.FreeformPointLineSeries[i].PointStyle)
                };
                SeriesPoint[] temp = new SeriesPoint[m_chartLC.ViewXY.FreeformPointLineSeries[i].PointCount];
                for (int j = 0; j < m_chartLC.ViewXY.FreeformPointLineSeries[i].PointCount; j++)
                {
                    temp[j].X = m_chartLC.ViewXY.FreeformPointLineSeries[i].Points[j].X;
                    temp[j].Y = m_chartLC.ViewXY.FreeformPointLineSeries[i].Points[j].Y;
                }
                tempSeries.Points = temp;
                tempSeries.SetClipAreas(m_chartLC.ViewXY.FreeformPointLineSeries[i].GetClipAreas());
                m_chartZC.ViewXY.FreeformPointLineSeries.Add(tempSeries);
            }
        }

        PointShapeStyle GetPointLineSeriesPointsStyleForSeriesCopy(PointShapeStyle pSS)
        {
            // Builds a new PointShapeStyle from the source's fields, so the copy does not refer to
            // the main series' style object. A later change to one leaves the other as it was.
            // Thirteen settings are carried over: shape, width, height, three colours, gradient
            // kind and direction, angle, antialiasing, body thickness, and border colour and
            // width.
            return new PointShapeStyle()
            {
                Shape = pSS.m_enumShape,
                Width = pSS.m_dWidth,
                Height = pSS.m_dHeight,
                Color1 = pSS.m_color1UI,
                Color2 = pSS.m_color2UI,
                Color3 = pSS.m_color3UI,
                GradientFill = pSS.m_enumGradientFill,
                LinearGradientDirection = pSS.m_enumLinearGradientDirection,
                Angle = pSS.m_dAngle,
                Antialiasing = pSS.m_bAntialiasing,
                BodyThickness = pSS.m_dBodyThickness,
                BorderColor = pSS.m_colorBorderUI,
                BorderWidth = pSS.m_dBorderWidth
            };
        }

        LineStyle GetLinestyleForSeriesCopy(LineStyle lS)
        {
            // Builds a new LineStyle from the source's colour, antialiasing, pattern, pattern
            // scale and width, so the copy has its own style object.
            return new LineStyle()
            {
                Color = lS.m_colorUI,
                AntiAliasing = lS.m_enumAntiAliasing,
                Pattern = lS.m_enumPattern,
                PatternScale = lS.m_iPatternScale,
                Width = lS.m_dWidth
            };
        }

        void PointLineSeriesCopyFromMain()
        {
            // Rebuilds point-line copies in the same pattern as the freeform ones: options-driven
            // visibility, cloned styles and Y axis index. The X and Y of each point are copied
            // into a new array assigned to Points.
            if (m_chartZC.ViewXY.PointLineSeries.Count > 0)
            {
                ExtensionsClass.DisposeAllAndClear<ElvaRo.WinForms.Charting.SeriesXY.PointLineSeries>(m_chartZC.ViewXY.PointLineSeries);
            }
            for (int i = 0; i < m_chartLC.ViewXY.PointLineSeries.Count; i++)
            {
                ElvaRo.WinForms.Charting.SeriesXY.PointLineSeries tempSeries = new ElvaRo.WinForms.Charting.SeriesXY.PointLineSeries(m_chartZC.ViewXY, m_chartZC.ViewXY.XAxes[0], m_chartZC.ViewXY.YAxes[0])
                {
                    AllowUserInteraction = false,
                    LineVisible = m_zoombarOptions.SeriesToUse.PointlineSeries.LineVisible,
                    PointsVisible = m_zoombarOptions.SeriesToUse.PointlineSeries.PointsVisible,
                    AssignYAxisIndex = m_chartLC.ViewXY.PointLineSeries[i].AssignYAxisIndex,
                    PointStyle = GetPointLineSeriesPointsStyleForSeriesCopy(m_chartLC.ViewXY.PointLineSeries[i].PointStyle),
                    LineStyle = GetLinestyleForSeriesCopy(m_chartLC.ViewXY.PointLineSeries[i].LineStyle)
                };
                SeriesPoint[] temp = new SeriesPoint[m_chartLC.ViewXY.PointLineSeries[i].PointCount];
                for(int j = 0; j < m_chartLC.ViewXY.PointLineSeries[i].PointCount; j++)
                {
                    temp[j].X = m_chartLC.ViewXY.PointLineSeries[i].Points[j].X;
                    temp[j].Y = m_chartLC.ViewXY.PointLineSeries[i].Points[j].Y;
                }
                tempSeries.Points = temp;
                tempSeries.SetClipAreas(m_chartLC.ViewXY.PointLineSeries[i].GetClipAreas());
                m_chartZC.ViewXY.PointLineSeries.Add(tempSeries);
            }
        }

        void SampleDataBlockSeriesCopyFromMain()
        {
            // Rebuilds the sample-data-block copies. Each copy is created on the inner Y axis with
            // the main series' index and takes its sampling frequency, colour and width. Its
            // samples are read one at a time up to ActualPointCount and appended as one float
            // array.
            if (m_chartZC.ViewXY.SampleDataBlockSeries.Count > 0)
            {
                ExtensionsClass.DisposeAllAndClear<ElvaRo.WinForms.Charting.SeriesXY.SampleDataBlockSeries>(m_chartZC.ViewXY.SampleDataBlockSeries);
            }
            for (int i = 0; i < m_chartLC.ViewXY.SampleDataBlockSeries.Count; i++)
            {
                ElvaRo.WinForms.Charting.SeriesXY.SampleDataBlockSeries tempSeries = new ElvaRo.WinForms.Charting.SeriesXY.SampleDataBlockSeries(m_chartZC.ViewXY, m_chartZC.ViewXY.XAxes[0], m_chartZC.ViewXY.YAxes[m_chartLC.ViewXY.SampleDataBlockSeries[i].m_iAssignYAxisIndex])
                {
                    AllowUserInteraction = false,
                    AssignYAxisIndex = m_chartLC.ViewXY.SampleDataBlockSeries[i].AssignYAxisIndex,
                    SamplingFrequency = m_chartLC.ViewXY.SampleDataBlockSeries[i].SamplingFrequency,
                    Color = m_chartLC.ViewXY.SampleDataBlockSeries[i].Color,
                    Width = m_chartLC.ViewXY.SampleDataBlockSeries[i].Width
                };

                int tempCount = m_chartLC.ViewXY.SampleDataBlockSeries[i].ActualPointCount();
                float[] temp = new float[tempCount];
                for (int j = 0; j < tempCount; j++)
                {
                    temp[j] = m_chartLC.ViewXY.SampleDataBlockSeries[i].GetSampleAtIndex(j);
                }
                tempSeries.AddSamples(temp, false);

                tempSeries.SetClipAreas(m_chartLC.ViewXY.SampleDataBlockSeries[i].GetClipAreas());
                m_chartZC.ViewXY.SampleDataBlockSeries.Add(tempSeries);
            }
        }

        void DigitalLineSeriesCopyFromMain()
        {
            // Rebuilds the digital line copies, keeping sampling frequency, colour, width and Y
            // axis. The main series' boolean samples are packed into 32-bit words for AddBits,
            // lowest bit first, so sample k of a group goes into bit k.
            if (m_chartZC.ViewXY.DigitalLineSeries.Count > 0)
            {
                ExtensionsClass.DisposeAllAndClear<ElvaRo.WinForms.Charting.SeriesXY.DigitalLineSeries>(m_chartZC.ViewXY.DigitalLineSeries);
            }
            for (int i = 0; i < m_chartLC.ViewXY.DigitalLineSeries.Count; i++)
            {
                ElvaRo.WinForms.Charting.SeriesXY.DigitalLineSeries tempSeries = new ElvaRo.WinForms.Charting.SeriesXY.DigitalLineSeries(m_chartZC.ViewXY, m_chartZC.ViewXY.XAxes[0], m_chartZC.ViewXY.YAxes[m_chartLC.ViewXY.DigitalLineSeries[i].m_iAssignYAxisIndex])
                {
                    AllowUserInteraction = false,
                    AssignYAxisIndex = m_chartLC.ViewXY.DigitalLineSeries[i].AssignYAxisIndex,
                    SamplingFrequency = m_chartLC.ViewXY.DigitalLineSeries[i].SamplingFrequency,
                    Color = m_chartLC.ViewXY.DigitalLineSeries[i].Color,
                    Width = m_chartLC.ViewXY.DigitalLineSeries[i].Width
                };

                long tempCount = m_chartLC.ViewXY.DigitalLineSeries[i].m_lSampleCount;
                // One word per complete group of 32 samples, by integer division; for example, 64
                // samples give two words.
                uint[] temp = new uint[tempCount / 32];
                int dword = 0;
                uint sample = 0;
                int idx = 0;

                for (long j = 0; j < tempCount; j++)
                {
                    // Bit 31 is 1 << 31, which is negative as an int; the cast to uint makes it
                    // 2147483648, the top bit. For example, samples true, false, true followed by
                    // 29 false give the word 5.
                    if (m_chartLC.ViewXY.DigitalLineSeries[i].GetSampleAtIndex(j))
                        sample |= (uint)(1 << dword);
                    // After 32 samples the finished word is stored and the next one starts from
                    // zero.
                    if (++dword == 32)
                    {
                        dword = 0;
                        temp[idx++] = sample;
                        sample = 0;
                    }
                }

                tempSeries.AddBits(temp, false);
                tempSeries.SetClipAreas(m_chartLC.ViewXY.DigitalLineSeries[i].GetClipAreas());
                m_chartZC.ViewXY.DigitalLineSeries.Add(tempSeries);
            }
        }

        /// <summary>
        /// Adding more data to sampledatablock. Automatically fit to all data option updates data after everything has been added.
        /// </summary>
        /// <param name="index">
        /// SampleDataBlockSeries index to which data has to be added
        /// </param>
        /// <param name="data">
        /// Parameter takes float-array
        /// </param>
        public void AddDataToSampleDataBlockSeries(int index, float[] data)
        {
            // Appends samples to the sample-data-block copy at index; the main chart gets nothing
            // from this call. A count mismatch first rebuilds this kind from the main chart
            // through Invalidate. An index at or past the copy count changes nothing. With
            // AutoScaleForDataAdding set, SetChartAppearance runs afterwards.
            if (m_chartLC.ViewXY.SampleDataBlockSeries.Count != m_chartZC.ViewXY.SampleDataBlockSeries.Count)
            {
                Invalidate(InvalidateSeries.SampleDataBlockSeries);
            }
            if (m_chartZC.ViewXY.SampleDataBlockSeries.Count > index)
            {
                m_chartZC.ViewXY.SampleDataBlockSeries[index].AddSamples(data, false);
                if(m_zoombarOptions.AutoScaleForDataAdding)
                    SetChartAppearance();
            }
        }

        /// <summary>
        /// Adding more data to pointlineseries. Automatically fit to all data option updates data after everything has been added.Use this only if all the points have changed index and value.
        /// </summary>
        /// <param name="index">
        /// PointLineSeries index to which data has to be added
        /// </param>
        /// <param name="data">
        /// Parameter takes SeriesPoint-array
        /// </param>
        public void AddDataToPointLineSeries(int index, SeriesPoint[] data)
        {
            // Same pattern for point-line copies: rebuild on count mismatch, append to the copy at
            // index when it exists, then an optional rescale.
            if (m_chartLC.ViewXY.PointLineSeries.Count != m_chartZC.ViewXY.PointLineSeries.Count)
            {
                Invalidate(InvalidateSeries.PointlineSeries);
            }
            if (m_chartZC.ViewXY.PointLineSeries.Count > index)
            {
                m_chartZC.ViewXY.PointLineSeries[index].AddPoints(data, false);
                if (m_zoombarOptions.AutoScaleForDataAdding)
                    SetChartAppearance();
            }
        }

        /// <summary>
        /// Adding more data to freeformpointlineseries. Automatically fit to all data option updates data after everything has been added. Use this only if all the points have changed index and value.
        /// </summary>
        /// <param name="index">
        /// FreeformPointlineseries index to which data has to be added
        /// </param>
        /// <param name="dataX">
        /// Parameter takes double-array (format ,/[x], x, x .../)
        /// </param>
        /// <param name="dataY">
        /// Parameter takes double-array (format ,/[y], y, y .../)
        /// </param>
        public void AddDataToFreeformPointLineSeries(int index, double[] dataX, double[] dataY)
        {
            // Freeform point-line version; the X values and the Y values come as two separate
            // arrays passed to AddPoints.
            if (m_chartLC.ViewXY.FreeformPointLineSeries.Count != m_chartZC.ViewXY.FreeformPointLineSeries.Count)
            {
                Invalidate(InvalidateSeries.FreeformPointlineSeries);
            }
            if (m_chartZC.ViewXY.FreeformPointLineSeries.Count > index)
            {
                m_chartZC.ViewXY.FreeformPointLineSeries[index].AddPoints(dataX, dataY, false);
                if (m_zoombarOptions.AutoScaleForDataAdding)
                    SetChartAppearance();
            }
        }

        /// <summary>
        /// Adding more data to areaseries. Automatically fit to all data option updates data after everything has been added. Use this only if all the points have changed index and value.
        /// </summary>
        /// <param name="index">
        /// AreaSeries index to which data has to be added
        /// </param>
        /// <param name="data">
        /// Parameter takes areaseriespoint-array
        /// </param>
        public void AddDataToAreaSeries(int index, AreaSeriesPoint[] data)
        {
            // Area-series version, appending AreaSeriesPoint values to the copy at index.
            if (m_chartLC.ViewXY.AreaSeries.Count != m_chartZC.ViewXY.AreaSeries.Count)
            {
                Invalidate(InvalidateSeries.AreaSeries);
            }
            if (m_chartZC.ViewXY.AreaSeries.Count > index)
            {
                m_chartZC.ViewXY.AreaSeries[index].AddValues(data, false);
                if (m_zoombarOptions.AutoScaleForDataAdding)
                    SetChartAppearance();
            }
        }

        /// <summary>
        /// Adding more data to highlowseries. Automatically fit to all data option updates data after everything has been added. Use this only if all the points have changed index and value.
        /// </summary>
        /// <param name="index">
        /// HighLowSeries index to which data has to be added
        /// </param>
        /// <param name="data">
        /// Parameter takes highlowseriespoint-array
        /// </param>
        public void AddDataToHighLowSeries(int index, HighLowSeriesPoint[] data)
        {
            // High-low version, appending HighLowSeriesPoint values to the copy at index.
            if (m_chartLC.ViewXY.HighLowSeries.Count != m_chartZC.ViewXY.HighLowSeries.Count)
            {
                Invalidate(InvalidateSeries.HighlowSeries);
            }
            if (m_chartZC.ViewXY.HighLowSeries.Count > index)
            {
                m_chartZC.ViewXY.HighLowSeries[index].AddValues(data, false);
                if (m_zoombarOptions.AutoScaleForDataAdding)
                    SetChartAppearance();
            }
        }

        /// <summary>
        /// Adding more data to chart event markers. Automatically fit to all data option updates data after everything has been added.
        /// </summary>
        /// <param name="data">
        /// ChartEventMarker to be added
        /// </param>
        public void AddDataToChartEventMarkers(ChartEventMarker data)
        {
            // Unlike the indexed methods, this adds the given marker object itself to the inner
            // chart, with no index check. The rescale step runs whenever AutoScaleForDataAdding is
            // set. Any rebuild caused by a count mismatch runs first, so the marker lands after
            // the rebuilt ones.
            if (m_chartLC.ViewXY.ChartEventMarkers.Count != m_chartZC.ViewXY.ChartEventMarkers.Count)
            {
                Invalidate(InvalidateSeries.ChartEventMarker);
            }
            m_chartZC.ViewXY.ChartEventMarkers.Add(data);
            if (m_zoombarOptions.AutoScaleForDataAdding)
                SetChartAppearance();
        }

        /// <summary>
        /// Adding more data to linecollection. Automatically fit to all data option updates data after everything has been added.
        /// </summary>
        /// <param name="index">
        /// LineCollection index to which data has to be added
        /// </param>
        /// <param name="data">
        /// SegmentLine-array
        /// </param>
        public void AddDataToLineCollections(int index, SegmentLine[] data)
        {
            // Appends segment lines to the line collection copy at index, with the same rebuild,
            // index check and optional rescale as the other add methods.
            if (m_chartLC.ViewXY.LineCollections.Count != m_chartZC.ViewXY.LineCollections.Count)
            {
                Invalidate(InvalidateSeries.LineCollections);
            }
            if (m_chartZC.ViewXY.LineCollections.Count > index)
            {
                // The Lines array is replaced by a larger one holding the old segments followed by
                // the new ones. For example, 3 existing lines and 2 new ones give a 5-element
                // array with the new lines at indexes 3 and 4.
                int originalCount = m_chartZC.ViewXY.LineCollections[index].Lines.Length;
                SegmentLine[] temp = new SegmentLine[originalCount + data.Length];
                for (int i = 0; i < originalCount; i++)
                {
                    temp[i] = m_chartZC.ViewXY.LineCollections[index].Lines[i];
                }
                for (int i = 0; i < data.Length; i++)
                {
                    temp[originalCount + i] = data[i];
                }
                m_chartZC.ViewXY.LineCollections[index].Lines = temp;
                if (m_zoombarOptions.AutoScaleForDataAdding)
                    SetChartAppearance();
            }
        }

        /// <summary>
        /// Adding more data to sampledataseries. Automatically fit to all data option updates data after everything has been added.
        /// </summary>
        /// <param name="index">
        /// SampleDataSeries index to which data has to be added
        /// </param>
        /// <param name="data">
        /// Parameter takes float-array
        /// </param>
        public void AddDataToSampleDataSeries(int index, float[] data)
        {
            // Appends float samples to the sample-data copy at index, with the same rebuild, index
            // check and optional rescale as the other add methods.
            if (m_chartLC.ViewXY.SampleDataSeries.Count != m_chartZC.ViewXY.SampleDataSeries.Count)
            {
                Invalidate(InvalidateSeries.SampleDataSeries);
            }
            if (m_chartZC.ViewXY.SampleDataSeries.Count > index)
            {
                m_chartZC.ViewXY.SampleDataSeries[index].AddSamples(data, false);
                if (m_zoombarOptions.AutoScaleForDataAdding)
                    SetChartAppearance();
            }
        }

        /// <summary>
        /// Updating samples of the given series. New floats given are being replaced inside the earlier ones. Automatically fit to all data option updates data after everything has been updated. This function is not to be used in real-time.
        /// </summary>
        /// <param name="index">
        /// SampleDataSeries index which has to be changed
        /// </param>
        /// <param name="data">
        /// Parameter takes float-array
        /// </param>
        public void UpdateDataToSampleDataSeries(int index, float[] data, int FirstIndex)
        {
            // Overwrites samples of the copy at index in place, starting at FirstIndex: data[i]
            // goes to SamplesSingle[FirstIndex + i]. For example, FirstIndex 10 with three values
            // replaces samples 10, 11 and 12. FirstIndex plus data.Length must fit inside the
            // existing array, and the sample count does not change.
            if (m_chartLC.ViewXY.SampleDataSeries.Count != m_chartZC.ViewXY.SampleDataSeries.Count)
            {
                Invalidate(InvalidateSeries.SampleDataSeries);
            }
            if (m_chartZC.ViewXY.SampleDataSeries.Count > index)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    m_chartZC.ViewXY.SampleDataSeries[index].SamplesSingle[FirstIndex + i] = data[i];
                }
                if (m_zoombarOptions.AutoScaleForDataAdding)
                    SetChartAppearance();
            }
        }

        /// <summary>
        /// Updating samples of the given series. New doubles given are being replaced inside the earlier ones. Automatically fit to all data option updates data after everything has been updated. This function is not to be used in real-time.
        /// </summary>
        /// <param name="index">
        /// SampleDataSeries index which has to be changed
        /// </param>
        /// <param name="data">
        /// Parameter takes double-array
        /// </param>
        public void UpdateDataToSampleDataSeries(int index, double[] data, int FirstIndex)
        {
            // Double version of the overwrite, writing into SamplesDouble from FirstIndex onward
            // under the same bounds rule.
            if (m_chartLC.ViewXY.SampleDataSeries.Count != m_chartZC.ViewXY.SampleDataSeries.Count)
            {
                Invalidate(InvalidateSeries.SampleDataSeries);
            }
            if (m_chartZC.ViewXY.SampleDataSeries.Count > index)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    m_chartZC.ViewXY.SampleDataSeries[index].SamplesDouble[FirstIndex + i] = data[i];
                }
                if (m_zoombarOptions.AutoScaleForDataAdding)
                    SetChartAppearance();
            }
        }

        /// <summary>
        /// Adding more data to sampledataseies. Automatically fit to all data option updates data after everything has been added.
        /// </summary>
        /// <param name="index">
        /// SampleDataSeries index to which data has to be added
        /// </param>
        /// <param name="data">
        /// Parameter takes double-array
        /// </param>
        public void AddDataToSampleDataSeries(int index, double[] data)
        {
            // Double-sample append to the sample-data copy at index.
            if (m_chartLC.ViewXY.SampleDataSeries.Count != m_chartZC.ViewXY.SampleDataSeries.Count)
            {
                Invalidate(InvalidateSeries.SampleDataSeries);
            }
            if (m_chartZC.ViewXY.SampleDataSeries.Count > index)
            {
                m_chartZC.ViewXY.SampleDataSeries[index].AddSamples(data, false);
                if (m_zoombarOptions.AutoScaleForDataAdding)
                    SetChartAppearance();
            }
        }

        /// <summary>
        /// Adding more data to liteline series. Automatically fit to all data option updates data after everything has been added.
        /// </summary>
        /// <param name="index">
        /// LiteLineSeries index to which data has to be added
        /// </param>
        /// <param name="data">
        /// Parameter takes double 2d-array
        /// </param>
        public void AddDataToLiteLineSeries(int index, double[,] data)
        {
            // Appends points to the lite line copy at index. Each row of the 2D array is one
            // point, in the layout the copy methods build: column 0 is X and column 1 is Y.
            if (m_chartLC.ViewXY.LiteLineSeries.Count != m_chartZC.ViewXY.LiteLineSeries.Count)
            {
                Invalidate(InvalidateSeries.LiteLineSeries);
            }
            if (m_chartZC.ViewXY.LiteLineSeries.Count > index)
            {
                m_chartZC.ViewXY.LiteLineSeries[index].AddPoints(data, false);
                if (m_zoombarOptions.AutoScaleForDataAdding)
                    SetChartAppearance();
            }
        }
        
        /// <summary>
        /// Adding more data to litefreeformline series. Automatically fit to all data option updates data after everything has been added.
        /// </summary>
        /// <param name="index">
        /// LiteFreeFormLineSeries index to which data has to be added
        /// </param>
        /// <param name="data">
        /// Parameter takes double 2d-array
        /// </param>
        public void AddDataToLiteFreeFormLineSeries(int index, double[,] data)
        {
            // Lite freeform line version with the same two-column point layout.
            if (m_chartLC.ViewXY.LiteFreeformLineSeries.Count != m_chartZC.ViewXY.LiteFreeformLineSeries.Count)
            {
                Invalidate(InvalidateSeries.LiteFreeFormLineSeries);
            }
            if (m_chartZC.ViewXY.LiteFreeformLineSeries.Count > index)
            {
                m_chartZC.ViewXY.LiteFreeformLineSeries[index].AddPoints(data, false);
                if (m_zoombarOptions.AutoScaleForDataAdding)
                    SetChartAppearance();
            }
        }

        /// <summary>
        /// Adding more data to stockseries. Automatically fit to all data option updates data after everything has been added.
        /// </summary>
        /// <param name="index">
        /// StockSeries index to which data has to be added
        /// </param>
        /// <param name="data">
        /// Parameter takes stockseriesdata-array
        /// </param>
        public void AddDataToStockSeries(int index, StockSeriesData[] data)
        {
            // Appends StockSeriesData points to the stock copy at index.
            if (m_chartLC.ViewXY.StockSeries.Count != m_chartZC.ViewXY.StockSeries.Count)
            {
                Invalidate(InvalidateSeries.StockSeries);
            }
            if (m_chartZC.ViewXY.StockSeries.Count > index)
            {
                m_chartZC.ViewXY.StockSeries[index].AddPoints(data, false);
                if (m_zoombarOptions.AutoScaleForDataAdding)
                    SetChartAppearance();
            }
        }

        /// <summary>
        /// Adding more data to barseries. Automatically fit to all data option updates data after everything has been added.
        /// </summary>
        /// <param name="index">
        /// BarSeries index to which data has to be added
        /// </param>
        /// <param name="xval">
        /// Parameter takes Double-value for new value
        /// </param>
        /// <param name="yval">
        /// Parameter takes Double-value for new value
        /// </param>
        /// <param name="text">
        /// Parameter takes string-value for new value
        /// </param>
        public void AddDataToBarSeries(int index, double xval, double yval, string text)
        {
            // Adds one bar with an X value, a Y value and a text to the bar copy at index.
            if (m_chartLC.ViewXY.BarSeries.Count != m_chartZC.ViewXY.BarSeries.Count)
            {
                Invalidate(InvalidateSeries.BarSeries);
            }
            if (m_chartZC.ViewXY.BarSeries.Count > index)
            {
                m_chartZC.ViewXY.BarSeries[index].AddValue(xval, yval, text, false);
                if (m_zoombarOptions.AutoScaleForDataAdding)
                    SetChartAppearance();
            }
        }

        /// <summary>
        /// Adding more data to digitalline series. Automatically fit to all data option updates data after everything has been added.
        /// </summary>
        /// <param name="index">
        /// DigitalLineSeries index to which data has to be added
        /// </param>
        /// <param name="data">
        /// Parameter takes uint-array
        /// </param>
        public void AddDataToDigitalLineSeries(int index, uint[] data)
        {
            // Appends packed 32-bit words to the digital line copy at index. Here the rescale step
            // sits outside the index check, so it runs whenever AutoScaleForDataAdding is set.
            if (m_chartLC.ViewXY.DigitalLineSeries.Count != m_chartZC.ViewXY.DigitalLineSeries.Count)
            {
                Invalidate(InvalidateSeries.DigitallineSeries);
            }
            if (m_chartZC.ViewXY.DigitalLineSeries.Count > index)
            {
                m_chartZC.ViewXY.DigitalLineSeries[index].AddBits(data, false);
            }
            if (m_zoombarOptions.AutoScaleForDataAdding)
                SetChartAppearance();
        }

        #endregion

        #region Zoombar Functions and its events

        /// <summary>
        /// Moves both window edges by one step, where step is the inner X axis span divided by
        /// Zoomlevel. Wheel up narrows the window from both sides, but only if its start would
        /// still come before its end. Wheel down widens it by the same step on each side. After
        /// either change, the outer band edges are pinned to the axis limits, the rectangles take
        /// the new X bounds, and main X axis 0 gets the window. The markers and labels then follow.
        /// </summary>
        void ZoomBar_MouseWheel(object sender, MouseEventArgs e)
        {
            // Both charts stay in update mode while bands, rectangles, markers and the main axis
            // change; the inner chart's update ends first.
            m_chartLC.BeginUpdate();
            m_chartZC.BeginUpdate();

            // For example, axis 0..100 with Zoomlevel 20 gives a step of 5. Wheel up turns window
            // 30..60 into 35..55, but leaves 45..55 unchanged because 50 is not less than 50.
            // Wheel down turns 30..60 into 25..65.
            if (e.Delta > 0 && m_chartZC.ViewXY.Bands[0].m_dValueEnd + (m_chartZC.ViewXY.XAxes[0].m_dMaximum - m_chartZC.ViewXY.XAxes[0].m_dMinimum) / m_zoombarOptions.Zoomlevel < m_chartZC.ViewXY.Bands[1].m_dValueBegin - (m_chartZC.ViewXY.XAxes[0].m_dMaximum - m_chartZC.ViewXY.XAxes[0].m_dMinimum) / m_zoombarOptions.Zoomlevel)
            {
                m_chartZC.ViewXY.Bands[0].ValueEnd += (m_chartZC.ViewXY.XAxes[0].m_dMaximum - m_chartZC.ViewXY.XAxes[0].m_dMinimum) / m_zoombarOptions.Zoomlevel;
                m_chartZC.ViewXY.Bands[0].ValueBegin = m_chartZC.ViewXY.XAxes[0].m_dMinimum;
                m_chartZC.ViewXY.Bands[1].ValueBegin -= (m_chartZC.ViewXY.XAxes[0].m_dMaximum - m_chartZC.ViewXY.XAxes[0].m_dMinimum) / m_zoombarOptions.Zoomlevel;
                m_chartZC.ViewXY.Bands[1].ValueEnd = m_chartZC.ViewXY.XAxes[0].m_dMaximum;

                for (int i = 0; i < m_chartZC.ViewXY.Annotations.Count; i++)
                {
                    m_chartZC.ViewXY.Annotations[i].AxisValuesBoundaries.XMin = m_chartZC.ViewXY.Bands[0].m_dValueEnd;
                    m_chartZC.ViewXY.Annotations[i].AxisValuesBoundaries.XMax = m_chartZC.ViewXY.Bands[1].m_dValueBegin;
                }

                // The main X handler is detached around SetRange so that the main chart's
                // RangeChanged does not call back into SetXRange while this handler runs.
                m_chartLC.ViewXY.XAxes[0].RangeChanged -= (new RangeChangedEventHandler(MainChart_XRangeChanged));
                m_chartLC.ViewXY.XAxes[0].SetRange(m_chartZC.ViewXY.Bands[0].ValueEnd, m_chartZC.ViewXY.Bands[1].ValueBegin);
                m_chartLC.ViewXY.XAxes[0].RangeChanged += (new RangeChangedEventHandler(MainChart_XRangeChanged));

                if (m_chartZC.ViewXY.ChartEventMarkers.Count > 0)
                {
                    m_chartZC.ViewXY.ChartEventMarkers[0].m_dXValue = m_chartZC.ViewXY.Bands[0].m_dValueEnd;
                    m_chartZC.ViewXY.ChartEventMarkers[1].m_dXValue = m_chartZC.ViewXY.Bands[1].m_dValueBegin;

                    // Numeric axes use the main chart's X label format for the labels; DateTime
                    // and Time axes use the default DateTime text.
                    if (m_chartZC.ViewXY.XAxes[0].m_valueType != AxisValueType.DateTime && m_chartZC.ViewXY.XAxes[0].m_valueType != AxisValueType.Time)
                    {
                        m_chartZC.ViewXY.ChartEventMarkers[0].m_label.m_strTitleText = m_chartZC.ViewXY.Bands[0].m_dValueEnd.ToString(m_chartLC.ViewXY.XAxes[0].GetLabelsFormat());
                        m_chartZC.ViewXY.ChartEventMarkers[1].m_label.m_strTitleText = m_chartZC.ViewXY.Bands[1].m_dValueBegin.ToString(m_chartLC.ViewXY.XAxes[0].GetLabelsFormat());
                    }
                    else
                    {
                        m_chartZC.ViewXY.ChartEventMarkers[0].m_label.m_strTitleText = m_chartZC.ViewXY.XAxes[0].AxisValueToDateTime(m_chartZC.ViewXY.Bands[0].ValueEnd).ToString();
                        m_chartZC.ViewXY.ChartEventMarkers[1].m_label.m_strTitleText = m_chartZC.ViewXY.XAxes[0].AxisValueToDateTime(m_chartZC.ViewXY.Bands[1].ValueBegin).ToString();
                    }
                }
            }
            else if (e.Delta < 0)
            {
                m_chartZC.ViewXY.Bands[0].ValueEnd -= (m_chartZC.ViewXY.XAxes[0].m_dMaximum - m_chartZC.ViewXY.XAxes[0].m_dMinimum) / m_zoombarOptions.Zoomlevel;
                m_chartZC.ViewXY.Bands[1].ValueBegin += (m_chartZC.ViewXY.XAxes[0].m_dMaximum - m_chartZC.ViewXY.XAxes[0].m_dMinimum) / m_zoombarOptions.Zoomlevel;
                m_chartZC.ViewXY.Bands[1].ValueEnd = m_chartZC.ViewXY.XAxes[0].m_dMaximum;
                m_chartZC.ViewXY.Bands[0].ValueBegin = m_chartZC.ViewXY.XAxes[0].m_dMinimum;

                for (int i = 0; i < m_chartZC.ViewXY.Annotations.Count; i++)
                {
                    m_chartZC.ViewXY.Annotations[i].AxisValuesBoundaries.XMin = m_chartZC.ViewXY.Bands[0].m_dValueEnd;
                    m_chartZC.ViewXY.Annotations[i].AxisValuesBoundaries.XMax = m_chartZC.ViewXY.Bands[1].m_dValueBegin;
                }

                m_chartLC.ViewXY.XAxes[0].RangeChanged -= (new RangeChangedEventHandler(MainChart_XRangeChanged));
                m_chartLC.ViewXY.XAxes[0].SetRange(m_chartZC.ViewXY.Bands[0].ValueEnd, m_chartZC.ViewXY.Bands[1].ValueBegin);
                m_chartLC.ViewXY.XAxes[0].RangeChanged += (new RangeChangedEventHandler(MainChart_XRangeChanged));

                if (m_chartZC.ViewXY.ChartEventMarkers.Count > 0)
                {
                    m_chartZC.ViewXY.ChartEventMarkers[0].m_dXValue = m_chartZC.ViewXY.Bands[0].m_dValueEnd;
                    m_chartZC.ViewXY.ChartEventMarkers[1].m_dXValue = m_chartZC.ViewXY.Bands[1].m_dValueBegin;

                    if (m_chartZC.ViewXY.XAxes[0].m_valueType != AxisValueType.DateTime && m_chartZC.ViewXY.XAxes[0].m_valueType != AxisValueType.Time)
                    {
                        m_chartZC.ViewXY.ChartEventMarkers[0].m_label.m_strTitleText = m_chartZC.ViewXY.Bands[0].m_dValueEnd.ToString(m_chartLC.ViewXY.XAxes[0].GetLabelsFormat());
                        m_chartZC.ViewXY.ChartEventMarkers[1].m_label.m_strTitleText = m_chartZC.ViewXY.Bands[1].m_dValueBegin.ToString(m_chartLC.ViewXY.XAxes[0].GetLabelsFormat());
                    }
                    else
                    {
                        m_chartZC.ViewXY.ChartEventMarkers[0].m_label.m_strTitleText = m_chartZC.ViewXY.XAxes[0].AxisValueToDateTime(m_chartZC.ViewXY.Bands[0].ValueEnd).ToString();
                        m_chartZC.ViewXY.ChartEventMarkers[1].m_label.m_strTitleText = m_chartZC.ViewXY.XAxes[0].AxisValueToDateTime(m_chartZC.ViewXY.Bands[1].ValueBegin).ToString();
                    }
                }
            }

            m_chartZC.EndUpdate();
            m_chartLC.EndUpdate();
        }

        /// <summary>
        /// Loads the marker bitmap from this assembly's embedded resources, taking the first
        /// resource whose name contains the file name. Manifest resource names carry a namespace
        /// and folder prefix, so a substring match finds the name whatever that prefix is.
        /// </summary>
        System.Drawing.Image GetBitmapFromResource()
        {
            // Get a list of resource names from the manifest
            System.Reflection.Assembly my_assem = System.Reflection.Assembly.GetExecutingAssembly();
            string my_resource = "";
            string[] names = my_assem.GetManifestResourceNames();
            foreach (string name in names)
            {
                if (name.Contains("Bands2.png"))
                {
                    my_resource = name;
                    break;
                }
            }

            // Read the contents of the resource
            using (System.IO.Stream stream = my_assem.GetManifestResourceStream(my_resource))
            {
                // Create the bitmap from the resource stream
                return new System.Drawing.Bitmap(stream);
            }
        }

        /// <summary>
        /// Begins an update for the ZoomBar, MUST be followed by the EndUpdate method.
        /// </summary>
        public void BeginUpdate()
        {
            // Starts update mode on the inner chart only; the main chart is not affected.
            this.m_chartZC.BeginUpdate();
        }

        /// <summary>
        /// Ends an update for the ZoomBar, MUST be preceded by the BeginUpdate method.
        /// </summary>
        public void EndUpdate()
        {
            this.m_chartZC.EndUpdate();
        }

        /// <summary>
        /// Function to adjust visible range for ZoomBar. Arrange as x:n - x:n+i / A -> B.
        /// </summary>
        /// <param name="from">
        /// First parameter sets the visible zoom area (ZC bands) start position (from-end) to user's liking
        /// </param>
        /// <param name="to">
        /// Second parameter sets the visible zoom area (ZC bands) end position (begin-to) to user's liking
        /// </param>
        /// <param name="doUpdate">
        /// Not used; the change is always wrapped in begin and end update
        /// </param>
        void SetXRange(double from, double to, bool doUpdate = false)
        {
            // set band x range
            LightningChart chart = m_chartZC;
            // Places the window at from..to on the inner chart and writes nothing to the main
            // chart. Band 0 runs from the inner X axis minimum to from, and band 1 from to up to
            // the maximum. The markers sit on from and to with matching labels. Each rectangle
            // takes X from..to and Y from the current range of the main Y axis with its index. For
            // example, inner axis 0..90 with from 30 and to 60 gives bands 0..30 and 60..90.
            if (chart != null)
            {
                // Guards against a chart without bands. When bands exist, indexes 0 and 1 and both
                // window markers are expected, as ZoomBar_LCInit creates them.
                if (chart.ViewXY.Bands.Count > 0)
                {
                    chart.BeginUpdate();

                    chart.ViewXY.Bands[0].m_dValueEnd = from;
                    chart.ViewXY.Bands[0].m_dValueBegin = chart.ViewXY.XAxes[0].m_dMinimum;
                    chart.ViewXY.Bands[1].m_dValueBegin = to;
                    chart.ViewXY.Bands[1].m_dValueEnd = chart.ViewXY.XAxes[0].m_dMaximum;
                    chart.ViewXY.ChartEventMarkers[0].m_dXValue = from;
                    chart.ViewXY.ChartEventMarkers[1].m_dXValue = to;

                    if (chart.ViewXY.XAxes[0].ValueType != AxisValueType.DateTime && chart.ViewXY.XAxes[0].ValueType != AxisValueType.Time)
                    {
                        chart.ViewXY.ChartEventMarkers[0].m_label.m_strTitleText = from.ToString(m_chartLC.ViewXY.XAxes[0].GetLabelsFormat());
                        chart.ViewXY.ChartEventMarkers[1].m_label.m_strTitleText = to.ToString(m_chartLC.ViewXY.XAxes[0].GetLabelsFormat());
                    }
                    else
                    {
                        chart.ViewXY.ChartEventMarkers[0].m_label.m_strTitleText = chart.ViewXY.XAxes[0].AxisValueToDateTime(from).ToString();
                        chart.ViewXY.ChartEventMarkers[1].m_label.m_strTitleText = chart.ViewXY.XAxes[0].AxisValueToDateTime(to).ToString();
                    }

                    for (int i = 0; i < m_chartZC.ViewXY.Annotations.Count; i++)
                    {
                        chart.ViewXY.Annotations[i].AxisValuesBoundaries.m_dXMin = from;
                        chart.ViewXY.Annotations[i].AxisValuesBoundaries.m_dXMax = to;
                        // Rectangle i takes its Y bounds from main Y axis i, matching how the
                        // rectangles were created.
                        chart.ViewXY.Annotations[i].AxisValuesBoundaries.m_dYMin = m_chartLC.ViewXY.YAxes[i].m_dMinimum;
                        chart.ViewXY.Annotations[i].AxisValuesBoundaries.m_dYMax = m_chartLC.ViewXY.YAxes[i].m_dMaximum;
                    }

                    chart.EndUpdate();
                }
            }
        }

        void ZoomBar_ChartEventMarkerDragged(object sender, MouseEventArgs e)
        {
            // Runs while a window marker is dragged. It first keeps the markers from crossing: a
            // marker dragged past the other is put back on the other's value, and the handler
            // returns without touching bands or the main chart. Otherwise, when the marker stays
            // strictly inside the other edge, its band edge follows it and the matching end of
            // main X axis 0 is set. The rectangles and the inner band edges are then set from both
            // markers.
            LightningChart chart = m_chartZC;
            ChartEventMarker marker1 = m_chartZC.ViewXY.ChartEventMarkers[0];
            ChartEventMarker marker2 = m_chartZC.ViewXY.ChartEventMarkers[1];
            if(sender as ChartEventMarker == marker1)
            {
                // For example, with markers at 30 and 60, dragging the begin marker to 70 puts it
                // back at 60 and returns.
                if (marker1.m_dXValue > marker2.m_dXValue)
                {
                    marker1.m_dXValue = marker2.m_dXValue;
                    return;
                }
            }
            else
            {
                if (marker2.m_dXValue < marker1.m_dXValue)
                {
                    marker2.m_dXValue = marker1.m_dXValue;
                    return;
                }
            }
            
            if (chart != null)
            {
                if (chart.ViewXY.Bands.Count > 0)
                {
                    chart.BeginUpdate();
                    this.m_chartLC.BeginUpdate();

                    // Strict comparison: a begin marker sitting exactly on band 1's begin leaves
                    // the main axis as it was, though the rectangles and band edges below are
                    // still updated.
                    if (sender == chart.ViewXY.ChartEventMarkers[0] && ((ChartEventMarker)sender).m_dXValue < chart.ViewXY.Bands[1].m_dValueBegin)
                    {
                        chart.ViewXY.Bands[0].m_dValueBegin = m_chartZC.ViewXY.XAxes[0].m_dMinimum;
                        chart.ViewXY.Bands[0].m_dValueEnd = ((ChartEventMarker)sender).XValue;
                        // Only the dragged edge is written to the main chart; the other end of its
                        // X range keeps its value.
                        m_chartLC.ViewXY.XAxes[0].Minimum = ((ChartEventMarker)sender).XValue;
                    }
                    else if (sender == chart.ViewXY.ChartEventMarkers[1] && ((ChartEventMarker)sender).m_dXValue > chart.ViewXY.Bands[0].m_dValueEnd)
                    {
                        chart.ViewXY.Bands[1].m_dValueEnd = m_chartZC.ViewXY.XAxes[0].m_dMaximum;
                        chart.ViewXY.Bands[1].m_dValueBegin = ((ChartEventMarker)sender).XValue;
                        m_chartLC.ViewXY.XAxes[0].Maximum = ((ChartEventMarker)sender).XValue;
                    }
                    for (int i = 0; i < m_chartZC.ViewXY.Annotations.Count; i++)
                    {
                        chart.ViewXY.Annotations[i].AxisValuesBoundaries.m_dXMin = marker1.XValue;
                        chart.ViewXY.Annotations[i].AxisValuesBoundaries.m_dXMax = marker2.XValue;
                    }
                    chart.ViewXY.Bands[0].m_dValueEnd = marker1.XValue;
                    chart.ViewXY.Bands[1].m_dValueBegin = marker2.XValue;
                    ((ChartEventMarker)sender).ResetLocation();
                    chart.EndUpdate();
                    m_chartLC.EndUpdate();
                }
            }
        }

        void ZoombarMarginBand_ValuesChanged(object sender, ElvaRo.WinForms.Charting.SeriesXY.ValuesChangedEventArgs e)
        {
            // Handles ValuesChanged from either band and continues only when the new begin value
            // is not below the new end value. It then sets the main X axis range fields to the
            // smaller and the larger of the two. Each rectangle moves to that X span and to the
            // main Y ranges, and marker 0 goes to the begin value and marker 1 to the end value,
            // with labels. For example, begin 60 and end 40 give main X 40..60.
            double temp1 = e.NewBeginValue;
            double temp2 = e.NewEndValue;
            if (temp1 < temp2)
            {
                return;
            }
            if (m_chartLC != null)
            {
                m_chartLC.BeginUpdate();
                m_chartZC.BeginUpdate();
                // The main X handler is detached while the main range fields are written and
                // reattached only after both update pairs have ended.
                m_chartLC.ViewXY.XAxes[0].RangeChanged -= (new RangeChangedEventHandler(MainChart_XRangeChanged));
                m_chartLC.ViewXY.XAxes[0].m_dMinimum = Math.Min(temp1, temp2);
                m_chartLC.ViewXY.XAxes[0].m_dMaximum = Math.Max(temp1, temp2);

                for (int i = 0; i < m_chartZC.ViewXY.Annotations.Count; i++)
                {
                    m_chartZC.ViewXY.Annotations[i].AxisValuesBoundaries.m_dXMin = Math.Min(temp1, temp2);
                    m_chartZC.ViewXY.Annotations[i].AxisValuesBoundaries.m_dXMax = Math.Max(temp1, temp2);
                    m_chartZC.ViewXY.Annotations[i].AxisValuesBoundaries.m_dYMin = m_chartLC.ViewXY.YAxes[i].m_dMinimum;
                    m_chartZC.ViewXY.Annotations[i].AxisValuesBoundaries.m_dYMax = m_chartLC.ViewXY.YAxes[i].m_dMaximum;
                }

                if (m_chartZC.ViewXY.ChartEventMarkers.Count > 0)
                {
                    m_chartZC.ViewXY.ChartEventMarkers[0].m_dXValue = temp1;
                    m_chartZC.ViewXY.ChartEventMarkers[1].m_dXValue =temp2;

                    if (m_chartZC.ViewXY.XAxes[0].ValueType != AxisValueType.DateTime && m_chartZC.ViewXY.XAxes[0].ValueType != AxisValueType.Time)
                    {
                        m_chartZC.ViewXY.ChartEventMarkers[0].m_label.m_strTitleText = temp1.ToString(m_chartLC.ViewXY.XAxes[0].GetLabelsFormat());
                        m_chartZC.ViewXY.ChartEventMarkers[1].m_label.m_strTitleText = temp2.ToString(m_chartLC.ViewXY.XAxes[0].GetLabelsFormat());
                    }
                    else
                    {
                        m_chartZC.ViewXY.ChartEventMarkers[0].m_label.m_strTitleText = m_chartZC.ViewXY.XAxes[0].AxisValueToDateTime(temp1).ToString();
                        m_chartZC.ViewXY.ChartEventMarkers[1].m_label.m_strTitleText = m_chartZC.ViewXY.XAxes[0].AxisValueToDateTime(temp2).ToString();
                    }    
                }
                m_chartZC.EndUpdate();
                m_chartLC.EndUpdate();
                m_chartLC.ViewXY.XAxes[0].RangeChanged += (new RangeChangedEventHandler(MainChart_XRangeChanged));
            }
        }

        #endregion

        #region Other functions

        /// <summary>
        /// Retrieves the ZoomBar LightningChart.
        /// </summary>
        /// <returns>
        /// LightningChart object
        /// </returns>
        public LightningChart GetInnerChart()
        {
            // Returns the inner chart itself, so changes made through it act on the bar directly.
            // It is null after Dispose, and UpdateReference replaces it with a new chart.
            return (m_chartZC);
        }

        void MainChart_XRangeChanged(object sender, ElvaRo.WinForms.Charting.Axes.RangeChangedEventArgs e)
        {
            // Handles the main-chart-to-bar direction for X: the new main range becomes the
            // window. The band ValuesChanged handlers are detached around SetXRange, so band
            // changes it causes are not passed to ZoombarMarginBand_ValuesChanged and written back
            // into the main axis.
            if (m_chartZC != null)
            {
                if (m_chartZC.ViewXY.Bands.Count > 0)
                {
                    m_chartZC.ViewXY.Bands[0].ValuesChanged -= (new Band.ValuesChangedEventHandler(ZoombarMarginBand_ValuesChanged));
                    m_chartZC.ViewXY.Bands[1].ValuesChanged -= (new Band.ValuesChangedEventHandler(ZoombarMarginBand_ValuesChanged));
                    SetXRange(e.NewMin, e.NewMax, false);
                    m_chartZC.ViewXY.Bands[0].ValuesChanged += (new Band.ValuesChangedEventHandler(ZoombarMarginBand_ValuesChanged));
                    m_chartZC.ViewXY.Bands[1].ValuesChanged += (new Band.ValuesChangedEventHandler(ZoombarMarginBand_ValuesChanged));
                }
            }
        }

        /// <summary>
        /// Invalidates chosen data series
        /// </summary>
        /// <param name="IS">
        /// Parameter takes enum invalidateseries
        /// </param>
        public void Invalidate(InvalidateSeries IS)
        {
            // Rebuilds the chosen series kind from the main chart inside one inner update pair,
            // then reapplies SetChartAppearance. AllSeries rebuilds all sixteen kinds in a fixed
            // order, with the marker rebuild in the middle. The AddDataTo and UpdateDataTo methods
            // call this when the copy count differs from the main chart's.
            m_chartZC.BeginUpdate();
            switch (IS)
            {
                case InvalidateSeries.PointlineSeries: 
                    PointLineSeriesCopyFromMain();
                    break;
                case InvalidateSeries.AreaSeries:
                    AreaSeriesCopyFromMain();
                    break;
                case InvalidateSeries.HighlowSeries:
                    HighLowSeriesCopyFromMain();
                    break;
                case InvalidateSeries.FreeformPointlineSeries:
                    FreeFormPointLineSeriesCopyFromMain();
                    break;
                case InvalidateSeries.ChartEventMarker:
                    ChartEventMarkerCopyFromMain(); 
                    break;
                case InvalidateSeries.LineCollections:
                    LineCollectionsCopyFromMain();
                    break;
                case InvalidateSeries.SampleDataBlockSeries:
                    SampleDataBlockSeriesCopyFromMain();
                    break;
                case InvalidateSeries.SampleDataSeries:
                    SampleDataSeriesCopyFromMain();
                    break;
                case InvalidateSeries.StockSeries:
                    StockSeriesCopyFromMain();
                    break;
                case InvalidateSeries.DigitallineSeries:
                    DigitalLineSeriesCopyFromMain();
                    break;
                case InvalidateSeries.BarSeries:
                    BarSereiesCopyFromMain();
                    break;
                case InvalidateSeries.IntensityGridSeries:
                    IntensityGridSeriesCopyFromMain();
                    break;
                case InvalidateSeries.IntensityMeshSeries:
                    IntensityMeshSeriesCopyFromMain();
                    break;
                case InvalidateSeries.PolygonSeries:
                    PolygonSeriesCopyFromMain();
                    break;
                case InvalidateSeries.LiteFreeFormLineSeries:
                    LiteFreeformLineSeriesCopyFromMain();
                    break;
                case InvalidateSeries.LiteLineSeries:
                    LiteLineSeriesCopyFromMain();
                    break;
                case InvalidateSeries.AllSeries:
                    PointLineSeriesCopyFromMain();
                    AreaSeriesCopyFromMain();
                    HighLowSeriesCopyFromMain();
                    FreeFormPointLineSeriesCopyFromMain();
                    ChartEventMarkerCopyFromMain();
                    LineCollectionsCopyFromMain();
                    SampleDataBlockSeriesCopyFromMain();
                    SampleDataSeriesCopyFromMain();
                    StockSeriesCopyFromMain();
                    DigitalLineSeriesCopyFromMain();
                    BarSereiesCopyFromMain();
                    IntensityGridSeriesCopyFromMain();
                    IntensityMeshSeriesCopyFromMain();
                    PolygonSeriesCopyFromMain();
                    LiteFreeformLineSeriesCopyFromMain();
                    LiteLineSeriesCopyFromMain();
                    break;
            }
            SetChartAppearance();
            m_chartZC.EndUpdate();
        }

        void LiteLineSeriesCopyFromMain()
        {
            // Rebuilds the lite line copies. Each copy sits on the inner Y axis given by the main
            // series' AssignYAxisIndex and takes its colour, width, visibility and Y offset.
            // Points are read with GetPointAtIndex into an n by 2 array, with X in column 0 and Y
            // in column 1, then appended. For example, points (1, 4) and (2, 5) become {{1, 4},
            // {2, 5}}.
            if (m_chartLC.ViewXY.LiteLineSeries.Count > 0)
            {
                ExtensionsClass.DisposeAllAndClear<ElvaRo.WinForms.Charting.SeriesXY.LiteLineSeries>(m_chartZC.ViewXY.LiteLineSeries);
            }
            for (int i = 0; i < m_chartLC.ViewXY.LiteLineSeries.Count; i++)
            {
                ElvaRo.WinForms.Charting.SeriesXY.LiteLineSeries tempLine = new ElvaRo.WinForms.Charting.SeriesXY.LiteLineSeries(m_chartZC.ViewXY, m_chartZC.ViewXY.XAxes[0], m_chartZC.ViewXY.YAxes[m_chartLC.ViewXY.LiteLineSeries[i].AssignYAxisIndex])
                {
                    Color = m_chartLC.ViewXY.LiteLineSeries[i].Color,
                    Width = m_chartLC.ViewXY.LiteLineSeries[i].Width,
                    Visible = m_chartLC.ViewXY.LiteLineSeries[i].Visible,
                    OffsetY = m_chartLC.ViewXY.LiteLineSeries[i].OffsetY,
                    AllowUserInteraction = false
                };
                double[,] tempPoints = new double[m_chartLC.ViewXY.LiteLineSeries[i].PointCount, 2];
                for (int j = 0; j < m_chartLC.ViewXY.LiteLineSeries[i].PointCount; j++)
                {
                    PointDouble2D tempPoint = m_chartLC.ViewXY.LiteLineSeries[i].GetPointAtIndex(j);
                    tempPoints[j, 1] = tempPoint.Y;
                    tempPoints[j, 0] = tempPoint.X;
                }
                tempLine.AddPoints(tempPoints, false);
                m_chartZC.ViewXY.LiteLineSeries.Add(tempLine);
            }
        }

        void LiteFreeformLineSeriesCopyFromMain()
        {
            // Rebuilds the lite freeform line copies as for lite lines, also carrying the point
            // count limit and whether it is enabled.
            if (m_chartLC.ViewXY.LiteFreeformLineSeries.Count > 0)
            {
                ExtensionsClass.DisposeAllAndClear<ElvaRo.WinForms.Charting.SeriesXY.LiteFreeformLineSeries>(m_chartZC.ViewXY.LiteFreeformLineSeries);
            }
            for (int i = 0; i < m_chartLC.ViewXY.LiteFreeformLineSeries.Count; i++)
            {
                ElvaRo.WinForms.Charting.SeriesXY.LiteFreeformLineSeries tempLine = new ElvaRo.WinForms.Charting.SeriesXY.LiteFreeformLineSeries(m_chartZC.ViewXY, m_chartZC.ViewXY.XAxes[0], m_chartZC.ViewXY.YAxes[m_chartLC.ViewXY.LiteFreeformLineSeries[i].AssignYAxisIndex])
                {
                    Color = m_chartLC.ViewXY.LiteFreeformLineSeries[i].Color,
                    Width = m_chartLC.ViewXY.LiteFreeformLineSeries[i].Width,
                    Visible = m_chartLC.ViewXY.LiteFreeformLineSeries[i].Visible,
                    OffsetY = m_chartLC.ViewXY.LiteFreeformLineSeries[i].OffsetY,
                    PointCountLimit = m_chartLC.ViewXY.LiteFreeformLineSeries[i].PointCountLimit,
                    PointCountLimitEnabled = m_chartLC.ViewXY.LiteFreeformLineSeries[i].PointCountLimitEnabled,
                    AllowUserInteraction = false
                };
                double[,] tempPoints = new double[m_chartLC.ViewXY.LiteFreeformLineSeries[i].PointCount, 2];
                for (int j = 0; j < m_chartLC.ViewXY.LiteFreeformLineSeries[i].PointCount; j++)
                {
                    PointDouble2D tempPoint = m_chartLC.ViewXY.LiteFreeformLineSeries[i].GetPointAtIndex(j);
                    tempPoints[j, 1] = tempPoint.Y;
                    tempPoints[j, 0] = tempPoint.X;
                }
                tempLine.AddPoints(tempPoints, false);
                m_chartZC.ViewXY.LiteFreeformLineSeries.Add(tempLine);
            }
        }

        void PolygonSeriesCopyFromMain()
        {
            // Rebuilds polygon copies using the parameterless constructor and property
            // assignments. The X axis index is fixed at 0 and the Y axis index comes from the main
            // series. Border and fill are rebuilt as new objects from the main series' values.
            // Points, visibility, antialiasing, draw order and the intersections flag are assigned
            // as they are.
            if (m_chartLC.ViewXY.PolygonSeries.Count > 0)
            {
                ExtensionsClass.DisposeAllAndClear<ElvaRo.WinForms.Charting.SeriesXY.PolygonSeries>(m_chartZC.ViewXY.PolygonSeries);
            }
            for (int i = 0; i < m_chartLC.ViewXY.PolygonSeries.Count; i++)
            {
                ElvaRo.WinForms.Charting.SeriesXY.PolygonSeries tempPolygon = new ElvaRo.WinForms.Charting.SeriesXY.PolygonSeries();

                tempPolygon.AllowUserInteraction = false;
                tempPolygon.Points = m_chartLC.ViewXY.PolygonSeries[i].Points;
                tempPolygon.Visible = m_chartLC.ViewXY.PolygonSeries[i].Visible;
                tempPolygon.Antialias = m_chartLC.ViewXY.PolygonSeries[i].Antialias;
                tempPolygon.AssignXAxisIndex = 0;
                tempPolygon.AssignYAxisIndex = m_chartLC.ViewXY.PolygonSeries[i].m_iAssignYAxisIndex;
                tempPolygon.Behind = m_chartLC.ViewXY.PolygonSeries[i].Behind;
                tempPolygon.Border = new LineStyle() { AntiAliasing = m_chartLC.ViewXY.PolygonSeries[i].Border.AntiAliasing, Color = m_chartLC.ViewXY.PolygonSeries[i].Border.Color, Pattern = m_chartLC.ViewXY.PolygonSeries[i].Border.m_enumPattern, PatternScale = m_chartLC.ViewXY.PolygonSeries[i].Border.m_iPatternScale, Width = m_chartLC.ViewXY.PolygonSeries[i].Border.Width };
                tempPolygon.Fill = new Fill() { Color = m_chartLC.ViewXY.PolygonSeries[i].Fill.m_colorUI, GradientColor = m_chartLC.ViewXY.PolygonSeries[i].Fill.m_colorGradientUI, GradientDirection = m_chartLC.ViewXY.PolygonSeries[i].Fill.m_dGradientDirection, Style = m_chartLC.ViewXY.PolygonSeries[i].Fill.m_enumStyle, GradientFill = m_chartLC.ViewXY.PolygonSeries[i].Fill.m_enumGradientFillType };
                tempPolygon.IntersectionsAllowed = m_chartLC.ViewXY.PolygonSeries[i].IntersectionsAllowed;

                m_chartZC.ViewXY.PolygonSeries.Add(tempPolygon);
            }
        }

        void IntensityMeshSeriesCopyFromMain()
        {
            // Rebuilds intensity mesh copies with wireframe, contour lines and nodes turned off;
            // fill, interpolation, size and optimization come from the main series. The data grid
            // is assigned and InvalidateData is called on the copy.
            if (m_chartLC.ViewXY.IntensityMeshSeries.Count > 0)
            {
                ExtensionsClass.DisposeAllAndClear<ElvaRo.WinForms.Charting.SeriesXY.IntensityMeshSeries>(m_chartZC.ViewXY.IntensityMeshSeries);
            }
            for (int i = 0; i < m_chartLC.ViewXY.IntensityMeshSeries.Count; i++)
            {
                ElvaRo.WinForms.Charting.SeriesXY.IntensityMeshSeries tempIntensityMesh = new ElvaRo.WinForms.Charting.SeriesXY.IntensityMeshSeries(m_chartZC.ViewXY, m_chartZC.ViewXY.XAxes[0], m_chartZC.ViewXY.YAxes[m_chartLC.ViewXY.IntensityMeshSeries[i].m_iAssignYAxisIndex])
                {
                    AllowUserInteraction = false,
                    WireframeType = SurfaceWireframeType.None,
                    ContourLineType = ContourLineTypeXY.None,
                    Fill = m_chartLC.ViewXY.IntensityMeshSeries[i].Fill,
                    FullInterpolation = m_chartLC.ViewXY.IntensityMeshSeries[i].FullInterpolation,
                    ShowNodes = false,
                    AssignYAxisIndex = m_chartLC.ViewXY.IntensityMeshSeries[i].AssignYAxisIndex,
                    SizeX = m_chartLC.ViewXY.IntensityMeshSeries[i].SizeX,
                    SizeY = m_chartLC.ViewXY.IntensityMeshSeries[i].SizeY,
                    Optimization = m_chartLC.ViewXY.IntensityMeshSeries[i].Optimization
                };
                // The palette is rebuilt. The new palette's default steps are disposed and
                // cleared, then MinValue and each main step's colour and maximum value are added
                // in the same order.
                ValueRangePalette tempPallete = new ValueRangePalette();
                ExtensionsClass.DisposeAllAndClear<ElvaRo.WinForms.Charting.PaletteStep>(tempPallete.Steps);
                tempPallete.MinValue = m_chartLC.ViewXY.IntensityMeshSeries[i].ValueRangePalette.MinValue;
                for (int j = 0; j < m_chartLC.ViewXY.IntensityMeshSeries[i].ValueRangePalette.Steps.Count; j++)
                {
                    tempPallete.Steps.Add(new PaletteStep() { Color = m_chartLC.ViewXY.IntensityMeshSeries[i].ValueRangePalette.Steps[j].Color, MaxValue = m_chartLC.ViewXY.IntensityMeshSeries[i].ValueRangePalette.Steps[j].MaxValue });
                }
                tempIntensityMesh.ValueRangePalette = tempPallete;
                IntensityPoint[,] data = m_chartLC.ViewXY.IntensityMeshSeries[i].Data;
                tempIntensityMesh.Data = data;
                tempIntensityMesh.InvalidateData();
                tempIntensityMesh.SetClipAreas(m_chartLC.ViewXY.IntensityMeshSeries[i].GetClipAreas());
                m_chartZC.ViewXY.IntensityMeshSeries.Add(tempIntensityMesh);
            }
        }

        void IntensityGridSeriesCopyFromMain()
        {
            // Rebuilds intensity grid copies. Unlike the mesh copies, wireframe and node display
            // follow the main series, while contour lines are off. The X and Y ranges, grid size
            // and pixel rendering flag are copied, the palette is rebuilt the same way, and the
            // data grid is assigned before InvalidateData.
            if (m_chartLC.ViewXY.IntensityGridSeries.Count > 0)
            {
                ExtensionsClass.DisposeAllAndClear<ElvaRo.WinForms.Charting.SeriesXY.IntensityGridSeries>(m_chartZC.ViewXY.IntensityGridSeries);
            }
            for (int i = 0; i < m_chartLC.ViewXY.IntensityGridSeries.Count; i++)
            {
                ElvaRo.WinForms.Charting.SeriesXY.IntensityGridSeries tempIntensityGrid = new ElvaRo.WinForms.Charting.SeriesXY.IntensityGridSeries(m_chartZC.ViewXY, m_chartZC.ViewXY.XAxes[0], m_chartZC.ViewXY.YAxes[m_chartLC.ViewXY.IntensityGridSeries[i].m_iAssignYAxisIndex])
                {
                    AllowUserInteraction = false,
                    WireframeType = m_chartLC.ViewXY.IntensityGridSeries[i].WireframeType,
                    ContourLineType = ContourLineTypeXY.None,
                    Fill = m_chartLC.ViewXY.IntensityGridSeries[i].Fill,
                    FullInterpolation = m_chartLC.ViewXY.IntensityGridSeries[i].FullInterpolation,
                    ShowNodes = m_chartLC.ViewXY.IntensityGridSeries[i].ShowNodes,
                    AssignYAxisIndex = m_chartLC.ViewXY.IntensityGridSeries[i].AssignYAxisIndex,
                    RangeMaxX = m_chartLC.ViewXY.IntensityGridSeries[i].RangeMaxX,
                    RangeMaxY = m_chartLC.ViewXY.IntensityGridSeries[i].RangeMaxY,
                    RangeMinX = m_chartLC.ViewXY.IntensityGridSeries[i].RangeMinX,
                    RangeMinY = m_chartLC.ViewXY.IntensityGridSeries[i].RangeMinY,
                    SizeX = m_chartLC.ViewXY.IntensityGridSeries[i].SizeX,
                    SizeY = m_chartLC.ViewXY.IntensityGridSeries[i].SizeY,
                    PixelRendering = m_chartLC.ViewXY.IntensityGridSeries[i].m_bPixelRendering
                };
                ValueRangePalette tempPallete = new ValueRangePalette();
                ExtensionsClass.DisposeAllAndClear<ElvaRo.WinForms.Charting.PaletteStep>(tempPallete.Steps);
                tempPallete.MinValue = m_chartLC.ViewXY.IntensityGridSeries[i].ValueRangePalette.MinValue;
                for (int j = 0; j < m_chartLC.ViewXY.IntensityGridSeries[i].ValueRangePalette.Steps.Count; j++)
                {
                    tempPallete.Steps.Add(new PaletteStep() { Color = m_chartLC.ViewXY.IntensityGridSeries[i].ValueRangePalette.Steps[j].Color, MaxValue = m_chartLC.ViewXY.IntensityGridSeries[i].ValueRangePalette.Steps[j].MaxValue });
                }
                tempIntensityGrid.ValueRangePalette = tempPallete;
                IntensityPoint[,] data = m_chartLC.ViewXY.IntensityGridSeries[i].m_data;
                tempIntensityGrid.Data = data;
                tempIntensityGrid.InvalidateData();
                tempIntensityGrid.SetClipAreas(m_chartLC.ViewXY.IntensityGridSeries[i].GetClipAreas());
                m_chartZC.ViewXY.IntensityGridSeries.Add(tempIntensityGrid);
            }
        }

        void BarSereiesCopyFromMain()
        {
            // Rebuilds bar copies, each with the main series' base level and thickness. The
            // view-wide bar options are copied from the main chart inside the loop, so they are
            // rewritten once per series with the same values. With no bar series they keep their
            // earlier values. The Values array is assigned and InvalidateData is called.
            if (m_chartLC.ViewXY.BarSeries.Count > 0)
            {
                ExtensionsClass.DisposeAllAndClear<ElvaRo.WinForms.Charting.SeriesXY.BarSeries>(m_chartZC.ViewXY.BarSeries);
            }
            for (int i = 0; i < m_chartLC.ViewXY.BarSeries.Count; i++)
            {
                ElvaRo.WinForms.Charting.SeriesXY.BarSeries tempSeries = new ElvaRo.WinForms.Charting.SeriesXY.BarSeries(m_chartZC.ViewXY, m_chartZC.ViewXY.XAxes[0], m_chartZC.ViewXY.YAxes[m_chartLC.ViewXY.BarSeries[i].m_iAssignYAxisIndex])
                {
                    AllowUserInteraction = false,
                    BaseLevel = m_chartLC.ViewXY.BarSeries[i].BaseLevel,
                    BarThickness = m_chartLC.ViewXY.BarSeries[i].BarThickness
                };

                m_chartZC.ViewXY.BarViewOptions.BarSpacing = m_chartLC.ViewXY.BarViewOptions.BarSpacing;
                m_chartZC.ViewXY.BarViewOptions.Grouping = m_chartLC.ViewXY.BarViewOptions.Grouping;
                m_chartZC.ViewXY.BarViewOptions.IndexGroupingFitGroupDistance = m_chartLC.ViewXY.BarViewOptions.IndexGroupingFitGroupDistance;
                m_chartZC.ViewXY.BarViewOptions.IndexGroupingFitSideMargins = m_chartLC.ViewXY.BarViewOptions.IndexGroupingFitSideMargins;
                m_chartZC.ViewXY.BarViewOptions.Orientation = m_chartLC.ViewXY.BarViewOptions.Orientation;
                m_chartZC.ViewXY.BarViewOptions.Stacking = m_chartLC.ViewXY.BarViewOptions.Stacking;
                m_chartZC.ViewXY.BarViewOptions.StackSum = m_chartLC.ViewXY.BarViewOptions.StackSum;

                ElvaRo.WinForms.Charting.SeriesXY.BarSeriesValue[] temp = m_chartLC.ViewXY.BarSeries[i].Values;
                tempSeries.Values = temp;
                tempSeries.InvalidateData();
                tempSeries.SetClipAreas(m_chartLC.ViewXY.BarSeries[i].GetClipAreas());
                m_chartZC.ViewXY.BarSeries.Add(tempSeries);
            }
        }

        void StockSeriesCopyFromMain()
        {
            // Rebuilds stock copies, keeping the Y axis index and adding the main series' data
            // points through AddPoints.
            if (m_chartLC.ViewXY.StockSeries.Count > 0)
            {
                ExtensionsClass.DisposeAllAndClear<ElvaRo.WinForms.Charting.SeriesXY.StockSeries>(m_chartZC.ViewXY.StockSeries);
            }
            for (int i = 0; i < m_chartLC.ViewXY.StockSeries.Count; i++)
            {
                ElvaRo.WinForms.Charting.SeriesXY.StockSeries tempSeries = new ElvaRo.WinForms.Charting.SeriesXY.StockSeries(m_chartZC.ViewXY, m_chartZC.ViewXY.XAxes[0], m_chartZC.ViewXY.YAxes[m_chartLC.ViewXY.StockSeries[i].m_iAssignYAxisIndex])
                {
                    AllowUserInteraction = false,
                    AssignYAxisIndex = m_chartLC.ViewXY.StockSeries[i].AssignYAxisIndex,
                };
                tempSeries.AddPoints(m_chartLC.ViewXY.StockSeries[i].DataPoints, false);
                tempSeries.SetClipAreas(m_chartLC.ViewXY.StockSeries[i].GetClipAreas());
                m_chartZC.ViewXY.StockSeries.Add(tempSeries);
            }
        }

        void SampleDataSeriesCopyFromMain()
        {
            // Rebuilds sample-data copies with the same Y axis, sampling frequency, cloned line
            // style, sample format and first timestamp. Samples are copied from the single or the
            // double backing array according to SampleFormat; any format other than Single reads
            // the double array.
            if (m_chartLC.ViewXY.SampleDataSeries.Count > 0)
            {
                ExtensionsClass.DisposeAllAndClear<ElvaRo.WinForms.Charting.SeriesXY.SampleDataSeries>(m_chartZC.ViewXY.SampleDataSeries);
            }
            for (int i = 0; i < m_chartLC.ViewXY.SampleDataSeries.Count; i++)
            {
                ElvaRo.WinForms.Charting.SeriesXY.SampleDataSeries tempSeries = new ElvaRo.WinForms.Charting.SeriesXY.SampleDataSeries(m_chartZC.ViewXY, m_chartZC.ViewXY.XAxes[0], m_chartZC.ViewXY.YAxes[m_chartLC.ViewXY.SampleDataSeries[i].m_iAssignYAxisIndex])
                {
                    AllowUserInteraction = false,
                    AssignYAxisIndex = m_chartLC.ViewXY.SampleDataSeries[i].AssignYAxisIndex,
                    SamplingFrequency = m_chartLC.ViewXY.SampleDataSeries[i].SamplingFrequency,
                    LineStyle = GetLinestyleForSeriesCopy(m_chartLC.ViewXY.SampleDataSeries[i].LineStyle),
                    SampleFormat = m_chartLC.ViewXY.SampleDataSeries[i].SampleFormat,
                    FirstSampleTimeStamp = m_chartLC.ViewXY.SampleDataSeries[i].FirstSampleTimeStamp
                };
                int tempCount = m_chartLC.ViewXY.SampleDataSeries[i].PointCount;
                if (m_chartLC.ViewXY.SampleDataSeries[i].SampleFormat == SampleFormat.Single)
                {
                    float[] temp = new float[tempCount];
                    for (int j = 0; j < tempCount; j++)
                    {
                        temp[j] = m_chartLC.ViewXY.SampleDataSeries[i].m_aSamplesSingle[j];
                    }
                    tempSeries.AddSamples(temp, false);
                }
                else
                {
                    double[] temp = new double[tempCount];
                    for (int j = 0; j < tempCount; j++)
                    {
                        temp[j] = m_chartLC.ViewXY.SampleDataSeries[i].m_aSamplesDouble[j];
                    }
                    tempSeries.AddSamples(temp, false);
                }

                tempSeries.SetClipAreas(m_chartLC.ViewXY.SampleDataSeries[i].GetClipAreas());
                m_chartZC.ViewXY.SampleDataSeries.Add(tempSeries);
            }
        }

        #endregion

        public ZoomBar(ref LightningChart chart)
        {
            // Builds the bar for a main chart with default options. Options are set before
            // ZoomBar_LCInit because it reads them. Option events are then subscribed and the
            // designer settings applied, and CreateControl creates the window handle. The window
            // starts on the middle third of the main X range: for 0..90, from 0 + 90 / 3 = 30 to
            // 90 - 30 = 60.
            m_chartLC = chart;
            m_zoombarOptions = new ZoomBarOptions();
            ZoomBar_LCInit();
            ZoomBar_Init();
            InitializeComponent();
            base.CreateControl();
            SetXRange(m_chartLC.ViewXY.XAxes[0].Minimum + (m_chartLC.ViewXY.XAxes[0].Maximum - m_chartLC.ViewXY.XAxes[0].Minimum) / 3, m_chartLC.ViewXY.XAxes[0].Maximum - (m_chartLC.ViewXY.XAxes[0].Maximum - m_chartLC.ViewXY.XAxes[0].Minimum) / 3);
        }

        public ZoomBar(ref LightningChart chart, ZoomBarOptions zoom)
        {
            // Same as the other constructor but uses the caller's options, which must not be null
            // because ZoomBar_LCInit reads them.
            m_zoombarOptions = zoom;
            m_chartLC = chart;
            ZoomBar_LCInit();
            ZoomBar_Init();
            InitializeComponent();
            base.CreateControl();
            SetXRange(m_chartLC.ViewXY.XAxes[0].Minimum + (m_chartLC.ViewXY.XAxes[0].Maximum - m_chartLC.ViewXY.XAxes[0].Minimum) / 3, m_chartLC.ViewXY.XAxes[0].Maximum - (m_chartLC.ViewXY.XAxes[0].Maximum - m_chartLC.ViewXY.XAxes[0].Minimum) / 3);
        }

        protected override void Dispose(bool disposing)
        {
            // Designer disposal: disposes the components container when there is one, then the
            // base control. This path does not call DeInit.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer setup: font-based autoscaling and AutoSize, applied between a layout suspend
        /// and resume.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ZoomBar_NX
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Name = "ZoomBar_NX";
            this.ResumeLayout(false);
        }
    }
}

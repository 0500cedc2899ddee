/*
 * Handles how ViewXY takes on its sub-objects. Static factories build one-item default collections
 * for X axes, Y axes and legend boxes. Internal methods create, adopt, return or update the single
 * data cursor held in m_dataCursor. Static dependency-property changed callbacks copy each new
 * value into a matching m_ field. Most collection callbacks follow one order: store the new
 * collection, detach the old one and unhook its change handler, hook the new one and give each
 * item the view as owner, then call InvalidateChart. Several scalar callbacks return early when
 * the field already holds the new value, so an equal assignment causes no redraw.
 */
using System;
using System.Windows;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    partial class ViewXY
    {
        #region #region Functions

        /// <summary>
        /// Creates AxisXCollection with default axis.
        /// </summary>
        /// <returns>AxisXCollection with default axis.</returns>
        public static Axes.AxisXCollection CreateDefaultXAxes()
        {
            // Every call builds a fresh collection with a fresh AxisX, so two callers never
            // receive the same instance.
            return new Axes.AxisXCollection() { new Axes.AxisX() };
        }

        /// <summary>
        /// Creates AxisYCollection with default axis.
        /// </summary>
        /// <returns>AxisYCollection with default axis.</returns>
        public static Axes.AxisYCollection CreateDefaultYAxes()
        {
            // Same pattern as the X factory: each call creates one new AxisY inside a new
            // collection.
            return new Axes.AxisYCollection() { new Axes.AxisY() };
        }

        /// <summary>
        /// Creates LegendBoxXYCollection with default legend box.
        /// </summary>
        /// <returns>LegendBoxXYCollection with default legend box.</returns>
        public static LegendBoxXYCollection CreateDefaultLegendBoxes()
        {
            // A new LegendBoxXY in a new collection per call, so the collection starts with
            // exactly one box.
            return new LegendBoxXYCollection() { new LegendBoxXY() };
        }
        #endregion

        #region Internal Functions
        /// <summary>
        /// Replaces the current cursor with a newly built DataCursorXY bound to this view,
        /// disposing any previous one first.
        /// </summary>
        internal override void CreateDataCursor()
        {
            if (m_dataCursor != null)
            {
                // Disposal happens even if the old cursor is still published through the
                // DataCursor property; the SetCurrentValue below replaces that value.
                m_dataCursor.Dispose();
            }
            // The field is assigned before SetCurrentValue, so a changed callback that compares
            // the incoming value with m_dataCursor, as anaro does, finds them equal and skips a
            // second SetSubNodeOwners and redraw.
            m_dataCursor = new DataCursor.DataCursorXY(this);
            // SetCurrentValue changes the effective value without removing a local value or
            // binding set on the property.
            SetCurrentValue(DataCursorProperty, m_dataCursor);
        }

        /// <summary>
        /// Adopts a cursor supplied by the caller. Unlike CreateDataCursor, it neither sets the
        /// DataCursor property nor invalidates the chart.
        /// </summary>
        internal void anaqg(DataCursor.DataCursorXY dataCursor)
        {
            // The old cursor is disposed only when it is a different object, so handing in the
            // cursor already held keeps it usable. Passing null disposes the current cursor and
            // leaves the view without one.
            if (m_dataCursor != null && m_dataCursor != dataCursor)
            {
                m_dataCursor.Dispose();
            }
            m_dataCursor = dataCursor;
            if (m_dataCursor != null)
            {
                // Only a non-null cursor is given the view as owner; with null there is nothing to
                // attach.
                m_dataCursor.SetSubNodeOwners(this);
            }
        }

        internal override DataCursor.DataCursor GetDataCursor()
        {
            // Returns the field as is, which is null after anaqg or anaro received null.
            return m_dataCursor;
        }

        private void UpdateDataCursorTracking(bool value)
        {
            // Forwards the tracking flag to the cursor; with no cursor the call does nothing, so
            // callers need not check for null first.
            if (m_dataCursor != null)
            {
                m_dataCursor.UpdateTrackingState(value);
            }
        }

        #endregion ------------------

        #region Dependency Property Callback Functions

        internal static void anaqp(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewXY view = (ViewXY)d;
            AxisLayout newLayout = (AxisLayout)e.NewValue;

            // The new layout is compared with the stored field rather than with e.OldValue, so a
            // layout already attached is neither attached a second time nor redrawn.
            if (view.m_axisLayout == newLayout) return;
            view.AttachAxisLayoutObject(newLayout);
            view.InvalidateChart(0, null);
        }
        /// <summary>
        /// Stores the flag with no equality check and no InvalidateChart, so changing it does not
        /// by itself redraw the chart.
        /// </summary>
        internal static void anaqq(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewXY view = (ViewXY)d;
            view.m_bDropOldSeriesData = (bool)e.NewValue;
        }

        /// <summary>
        /// Same as the series flag above, for m_bDropOldEventMarkers: the value is stored and
        /// nothing is redrawn.
        /// </summary>
        internal static void anaqr(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewXY view = (ViewXY)d;
            view.m_bDropOldEventMarkers = (bool)e.NewValue;
        }

        internal static void amzhn(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewXY view = (ViewXY)d;

            // The border is compared with == against the field, so assigning the same ThinBorderXY
            // again is a no-op. A different one replaces the field and requests a redraw.
            if (view.m_tbMarginBorder == (ThinBorderXY)e.NewValue) return;
            view.m_tbMarginBorder = (ThinBorderXY)e.NewValue;
            view.InvalidateChart(0, null);
        }

        /// <summary>
        /// Hands the new options, possibly null, straight to AttachBarViewOptionsObject; this
        /// callback itself does no equality check and requests no redraw.
        /// </summary>
        internal static void anaqi(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewXY view = (ViewXY)d;
            view.AttachBarViewOptionsObject((BarViewOptions)e.NewValue);
        }

        /// <summary>
        /// Like the bar options callback: the zoom and pan options go to AttachZoomPanOptionsObject
        /// with no check or invalidation here.
        /// </summary>
        internal static void anaqj(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewXY view = (ViewXY)d;
            view.AttachZoomPanOptionsObject((ZoomPanOptions)e.NewValue);
        }

        /// <summary>
        /// Y axis collection callback and the fullest form of the collection swap used below.
        /// Nothing happens when old and new are the same object.
        /// </summary>
        internal static void anaqk(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewXY view = d as ViewXY;
            Axes.AxisYCollection newCollection = e.NewValue as Axes.AxisYCollection;
            Axes.AxisYCollection oldCollection = e.OldValue as Axes.AxisYCollection;
            if (oldCollection != newCollection)
            {
                // The field is switched before any detaching, so the later steps and any code they
                // call already see the new collection.
                view.m_listYAxes = newCollection;
                if (oldCollection != null)
                {
                    // Clearing the owner and removing the handler means edits to the replaced
                    // collection no longer reach this view.
                    oldCollection.Owner.Target = null;
                    oldCollection.UnHookCollectionChangedHandler();
                }
                if (newCollection != null)
                {
                    // The new collection gets the view as owner and its change handler is hooked
                    // before its items are processed.
                    newCollection.Owner.Target = view;
                    newCollection.HookCollectionChangedHandler();

                    // Items present at assignment time are given the view as owner one by one
                    // here.
                    foreach (Axes.AxisY item in newCollection)
                    {
                        item.SetSubNodeOwners(view);
                    }

                    // Cached axis drawing data is freed only when a non-null collection arrives.
                    // The chart's hint text is refreshed only if m_chart is set.
                    view.FreeAxesDrawData();
                    if (view.m_chart != null)
                        view.m_chart.UpdateHintText();
                }
                // These calls run even when the new collection is null, and they see m_listYAxes
                // as it now is.
                view.CheckAndUpdateSeriesYAxis();
                view.UpdateAnnotationsAxisYValues();
                view.InvalidateChart(0, null);
            }
        }

        /// <summary>
        /// X axis counterpart of the Y axis callback. It re-checks the series X axes but does not
        /// update annotation axis values.
        /// </summary>
        internal static void anaql(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewXY view = d as ViewXY;
            Axes.AxisXCollection newCollection = e.NewValue as Axes.AxisXCollection;
            Axes.AxisXCollection oldCollection = e.OldValue as Axes.AxisXCollection;
            if (oldCollection != newCollection)
            {
                view.m_listXAxes = newCollection;
                if (oldCollection != null)
                {
                    oldCollection.Owner.Target = null;
                    oldCollection.UnHookCollectionChangedHandler();
                }
                if (newCollection != null)
                {
                    newCollection.Owner.Target = view;
                    newCollection.HookCollectionChangedHandler();

                    foreach (Axes.AxisX item in newCollection)
                    {
                        item.SetSubNodeOwners(view);
                    }

                    view.FreeAxesDrawData();
                    if (view.m_chart != null)
                        view.m_chart.UpdateHintText();
                }
                // Runs for a null collection too, after m_listXAxes already holds the new
                // reference.
                view.CheckAndUpdateSeriesXAxis();

                view.InvalidateChart(0, null);
            }
        }

        /// <summary>
        /// Annotations callback with the same swap order. A non-null new collection also frees
        /// cached axis drawing data; no series axis checks run here.
        /// </summary>
        internal static void anaqm(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewXY view = d as ViewXY;
            AnnotationXYCollection newCollection = e.NewValue as AnnotationXYCollection;
            AnnotationXYCollection oldCollection = e.OldValue as AnnotationXYCollection;
            if (oldCollection != newCollection)
            {
                view.m_listAnnotations = newCollection;
                if (oldCollection != null)
                {
                    oldCollection.Owner.Target = null;
                    oldCollection.UnHookCollectionChangedHandler();
                }
                if (newCollection != null)
                {
                    newCollection.Owner.Target = view;
                    newCollection.HookCollectionChangedHandler();

                    foreach (Annotations.AnnotationXY item in newCollection)
                    {
                        item.SetSubNodeOwners(view);
                    }

                    view.FreeAxesDrawData();
                }
                view.InvalidateChart(0, null);
            }
        }

        /// <summary>
        /// Point line series callback: the swap with owner assignment and a redraw, but no
        /// FreeAxesDrawData call, unlike the axis and annotation callbacks.
        /// </summary>
        internal static void anaqn(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewXY view = d as ViewXY;
            PointLineSeriesCollection newCollection = e.NewValue as PointLineSeriesCollection;
            PointLineSeriesCollection oldCollection = e.OldValue as PointLineSeriesCollection;
            if (oldCollection != newCollection)
            {
                view.m_listPointLineSeries = newCollection;
                if (oldCollection != null)
                {
                    oldCollection.Owner.Target = null;
                    oldCollection.UnHookCollectionChangedHandler();
                }
                if (newCollection != null)
                {
                    newCollection.Owner.Target = view;
                    newCollection.HookCollectionChangedHandler();

                    foreach (SeriesXY.PointLineSeries item in newCollection)
                    {
                        item.SetSubNodeOwners(view);
                    }
                }
                // Invalidation happens whenever the reference changed, including a change to null,
                // where only the old collection is detached.
                view.InvalidateChart(0, null);
            }
        }

        /// <summary>
        /// Freeform point line series callback. Unlike the plain point line callback, it frees
        /// cached axis drawing data when a non-null collection arrives.
        /// </summary>
        internal static void anaqo(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewXY view = d as ViewXY;
            FreeformPointLineSeriesCollection newCollection = e.NewValue as FreeformPointLineSeriesCollection;
            FreeformPointLineSeriesCollection oldCollection = e.OldValue as FreeformPointLineSeriesCollection;
            if (oldCollection != newCollection)
            {
                view.m_listFreeformPointLineSeries = newCollection;
                if (oldCollection != null)
                {
                    oldCollection.Owner.Target = null;
                    oldCollection.UnHookCollectionChangedHandler();
                }
                if (newCollection != null)
                {
                    newCollection.Owner.Target = view;
                    newCollection.HookCollectionChangedHandler();

                    foreach (SeriesXY.FreeformPointLineSeries item in newCollection)
                    {
                        item.SetSubNodeOwners(view);
                    }

                    view.FreeAxesDrawData();
                }
                view.InvalidateChart(0, null);
            }
        }

        /// <summary>
        /// Sample data series callback: store the field, detach the old collection, attach and own
        /// the new one, redraw. No axis cache is freed.
        /// </summary>
        internal static void anaqs(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewXY view = d as ViewXY;
            SampleDataSeriesCollection newCollection = e.NewValue as SampleDataSeriesCollection;
            SampleDataSeriesCollection oldCollection = e.OldValue as SampleDataSeriesCollection;
            if (oldCollection != newCollection)
            {
                view.m_listSampleDataSeries = newCollection;
                if (oldCollection != null)
                {
                    oldCollection.Owner.Target = null;
                    oldCollection.UnHookCollectionChangedHandler();
                }
                if (newCollection != null)
                {
                    newCollection.Owner.Target = view;
                    newCollection.HookCollectionChangedHandler();

                    foreach (SeriesXY.SampleDataSeries item in newCollection)
                    {
                        item.SetSubNodeOwners(view);
                    }
                }
                view.InvalidateChart(0, null);
            }
        }

        /// <summary>
        /// Block series follow the same steps as sample data series, writing
        /// m_listSampleDataBlockSeries.
        /// </summary>
        internal static void anaqt(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewXY view = d as ViewXY;
            SampleDataBlockSeriesCollection newCollection = e.NewValue as SampleDataBlockSeriesCollection;
            SampleDataBlockSeriesCollection oldCollection = e.OldValue as SampleDataBlockSeriesCollection;
            if (oldCollection != newCollection)
            {
                view.m_listSampleDataBlockSeries = newCollection;
                if (oldCollection != null)
                {
                    oldCollection.Owner.Target = null;
                    oldCollection.UnHookCollectionChangedHandler();
                }
                if (newCollection != null)
                {
                    newCollection.Owner.Target = view;
                    newCollection.HookCollectionChangedHandler();

                    foreach (SeriesXY.SampleDataBlockSeries item in newCollection)
                    {
                        item.SetSubNodeOwners(view);
                    }
                }
                view.InvalidateChart(0, null);
            }
        }

        /// <summary>
        /// Lite line series callback with the common swap steps and no FreeAxesDrawData.
        /// </summary>
        internal static void anaqu(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewXY view = d as ViewXY;
            LiteLineSeriesCollection newCollection = e.NewValue as LiteLineSeriesCollection;
            LiteLineSeriesCollection oldCollection = e.OldValue as LiteLineSeriesCollection;
            if (oldCollection != newCollection)
            {
                view.m_listLiteLineSeries = newCollection;
                if (oldCollection != null)
                {
                    oldCollection.Owner.Target = null;
                    oldCollection.UnHookCollectionChangedHandler();
                }
                if (newCollection != null)
                {
                    newCollection.Owner.Target = view;
                    newCollection.HookCollectionChangedHandler();

                    foreach (SeriesXY.LiteLineSeries item in newCollection)
                    {
                        item.SetSubNodeOwners(view);
                    }
                }
                view.InvalidateChart(0, null);
            }
        }

        /// <summary>
        /// Lite freeform line series use the same steps as the lite line callback. Unlike the full
        /// freeform series callback, this one does not free axis drawing data.
        /// </summary>
        internal static void anaqv(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewXY view = d as ViewXY;
            LiteFreeformLineSeriesCollection newCollection = e.NewValue as LiteFreeformLineSeriesCollection;
            LiteFreeformLineSeriesCollection oldCollection = e.OldValue as LiteFreeformLineSeriesCollection;
            if (oldCollection != newCollection)
            {
                view.m_listLiteFreeformLineSeries = newCollection;
                if (oldCollection != null)
                {
                    oldCollection.Owner.Target = null;
                    oldCollection.UnHookCollectionChangedHandler();
                }
                if (newCollection != null)
                {
                    newCollection.Owner.Target = view;
                    newCollection.HookCollectionChangedHandler();

                    foreach (SeriesXY.LiteFreeformLineSeries item in newCollection)
                    {
                        item.SetSubNodeOwners(view);
                    }
                }
                view.InvalidateChart(0, null);
            }
        }

        /// <summary>
        /// Digital line series callback; identical in shape to the lite series callbacks.
        /// </summary>
        internal static void anaqw(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewXY view = d as ViewXY;
            DigitalLineSeriesCollection newCollection = e.NewValue as DigitalLineSeriesCollection;
            DigitalLineSeriesCollection oldCollection = e.OldValue as DigitalLineSeriesCollection;
            if (oldCollection != newCollection)
            {
                view.m_listDigitalLineSeries = newCollection;
                if (oldCollection != null)
                {
                    oldCollection.Owner.Target = null;
                    oldCollection.UnHookCollectionChangedHandler();
                }
                if (newCollection != null)
                {
                    newCollection.Owner.Target = view;
                    newCollection.HookCollectionChangedHandler();

                    foreach (SeriesXY.DigitalLineSeries item in newCollection)
                    {
                        item.SetSubNodeOwners(view);
                    }
                }
                view.InvalidateChart(0, null);
            }
        }

        /// <summary>
        /// Stock series are stored in m_listStockStickSeries; the swap steps are the common ones.
        /// </summary>
        internal static void anaqx(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewXY view = d as ViewXY;
            StockSeriesCollection newCollection = e.NewValue as StockSeriesCollection;
            StockSeriesCollection oldCollection = e.OldValue as StockSeriesCollection;
            if (oldCollection != newCollection)
            {
                view.m_listStockStickSeries = newCollection;
                if (oldCollection != null)
                {
                    oldCollection.Owner.Target = null;
                    oldCollection.UnHookCollectionChangedHandler();
                }
                if (newCollection != null)
                {
                    newCollection.Owner.Target = view;
                    newCollection.HookCollectionChangedHandler();

                    foreach (SeriesXY.StockSeries item in newCollection)
                    {
                        item.SetSubNodeOwners(view);
                    }
                }
                view.InvalidateChart(0, null);
            }
        }

        /// <summary>
        /// Line collections callback. A non-null new collection also frees cached axis drawing data
        /// before the redraw.
        /// </summary>
        internal static void anaqy(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewXY view = d as ViewXY;
            LineCollectionCollection newCollection = e.NewValue as LineCollectionCollection;
            LineCollectionCollection oldCollection = e.OldValue as LineCollectionCollection;
            if (oldCollection != newCollection)
            {
                view.m_listLineCollections = newCollection;
                if (oldCollection != null)
                {
                    oldCollection.Owner.Target = null;
                    oldCollection.UnHookCollectionChangedHandler();
                }
                if (newCollection != null)
                {
                    newCollection.Owner.Target = view;
                    newCollection.HookCollectionChangedHandler();

                    foreach (SeriesXY.LineCollection item in newCollection)
                    {
                        item.SetSubNodeOwners(view);
                    }
                    view.FreeAxesDrawData();
                }
                view.InvalidateChart(0, null);
            }
        }

        /// <summary>
        /// Private callback for intensity grid series, with the same steps as the line collection
        /// callback, including FreeAxesDrawData on a non-null new value.
        /// </summary>
        private static void OnIntensityGridSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewXY view = d as ViewXY;
            IntensityGridSeriesCollection newCollection = e.NewValue as IntensityGridSeriesCollection;
            IntensityGridSeriesCollection oldCollection = e.OldValue as IntensityGridSeriesCollection;
            if (oldCollection != newCollection)
            {
                view.m_listIntensityGridSeries = newCollection;
                if (oldCollection != null)
                {
                    oldCollection.Owner.Target = null;
                    oldCollection.UnHookCollectionChangedHandler();
                }
                if (newCollection != null)
                {
                    newCollection.Owner.Target = view;
                    newCollection.HookCollectionChangedHandler();

                    foreach (SeriesXY.IntensityGridSeries item in newCollection)
                    {
                        item.SetSubNodeOwners(view);
                    }
                    view.FreeAxesDrawData();
                }
                view.InvalidateChart(0, null);
            }
        }

        /// <summary>
        /// Intensity mesh counterpart of the grid callback, writing m_listIntensityMeshSeries and
        /// also freeing axis drawing data.
        /// </summary>
        private static void OnIntensityMeshSeriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewXY view = d as ViewXY;
            IntensityMeshSeriesCollection newCollection = e.NewValue as IntensityMeshSeriesCollection;
            IntensityMeshSeriesCollection oldCollection = e.OldValue as IntensityMeshSeriesCollection;
            if (oldCollection != newCollection)
            {
                view.m_listIntensityMeshSeries = newCollection;
                if (oldCollection != null)
                {
                    oldCollection.Owner.Target = null;
                    oldCollection.UnHookCollectionChangedHandler();
                }
                if (newCollection != null)
                {
                    newCollection.Owner.Target = view;
                    newCollection.HookCollectionChangedHandler();

                    foreach (SeriesXY.IntensityMeshSeries item in newCollection)
                    {
                        item.SetSubNodeOwners(view);
                    }
                    view.FreeAxesDrawData();
                }
                view.InvalidateChart(0, null);
            }
        }

        /// <summary>
        /// High-low series callback; it frees axis drawing data when the new collection is
        /// non-null.
        /// </summary>
        internal static void anarb(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewXY view = d as ViewXY;
            HighLowSeriesCollection newCollection = e.NewValue as HighLowSeriesCollection;
            HighLowSeriesCollection oldCollection = e.OldValue as HighLowSeriesCollection;
            if (oldCollection != newCollection)
            {
                view.m_listHighLowSeries = newCollection;

                if (oldCollection != null)
                {
                    oldCollection.Owner.Target = null;
                    oldCollection.UnHookCollectionChangedHandler();
                }
                if (newCollection != null)
                {
                    newCollection.Owner.Target = view;
                    newCollection.HookCollectionChangedHandler();

                    foreach (SeriesXY.HighLowSeries item in newCollection)
                    {
                        item.SetSubNodeOwners(view);
                    }
                    view.FreeAxesDrawData();
                }
                view.InvalidateChart(0, null);
            }
        }

        /// <summary>
        /// Area series callback, same shape as the high-low one, including the axis cache release.
        /// </summary>
        internal static void anarc(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewXY view = d as ViewXY;
            AreaSeriesCollection newCollection = e.NewValue as AreaSeriesCollection;
            AreaSeriesCollection oldCollection = e.OldValue as AreaSeriesCollection;
            if (oldCollection != newCollection)
            {
                view.m_listAreaSeries = newCollection;
                if (oldCollection != null)
                {
                    oldCollection.Owner.Target = null;
                    oldCollection.UnHookCollectionChangedHandler();
                }
                if (newCollection != null)
                {
                    newCollection.Owner.Target = view;
                    newCollection.HookCollectionChangedHandler();

                    foreach (SeriesXY.AreaSeries item in newCollection)
                    {
                        item.SetSubNodeOwners(view);
                    }
                    view.FreeAxesDrawData();
                }
                view.InvalidateChart(0, null);
            }
        }

        /// <summary>
        /// Constant lines callback: the common swap steps without FreeAxesDrawData.
        /// </summary>
        internal static void anard(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewXY view = d as ViewXY;
            ConstantLineCollection newCollection = e.NewValue as ConstantLineCollection;
            ConstantLineCollection oldCollection = e.OldValue as ConstantLineCollection;
            if (oldCollection != newCollection)
            {
                view.m_listConstantLineSeries = newCollection;
                if (oldCollection != null)
                {
                    oldCollection.Owner.Target = null;
                    oldCollection.UnHookCollectionChangedHandler();
                }
                if (newCollection != null)
                {
                    newCollection.Owner.Target = view;
                    newCollection.HookCollectionChangedHandler();

                    foreach (SeriesXY.ConstantLine item in newCollection)
                    {
                        item.SetSubNodeOwners(view);
                    }
                }
                view.InvalidateChart(0, null);
            }
        }

        /// <summary>
        /// Bands callback: the common swap steps without FreeAxesDrawData.
        /// </summary>
        internal static void anare(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewXY view = d as ViewXY;
            BandCollection newCollection = e.NewValue as BandCollection;
            BandCollection oldCollection = e.OldValue as BandCollection;
            if (oldCollection != newCollection)
            {
                view.m_listBands = newCollection;
                if (oldCollection != null)
                {
                    oldCollection.Owner.Target = null;
                    oldCollection.UnHookCollectionChangedHandler();
                }
                if (newCollection != null)
                {
                    newCollection.Owner.Target = view;
                    newCollection.HookCollectionChangedHandler();

                    foreach (SeriesXY.Band item in newCollection)
                    {
                        item.SetSubNodeOwners(view);
                    }
                }
                view.InvalidateChart(0, null);
            }
        }

        /// <summary>
        /// Bar series callback. It only stores and owns the series; BarViewOptions are attached
        /// separately by their own callback.
        /// </summary>
        internal static void anarf(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewXY view = d as ViewXY;
            BarSeriesCollection newCollection = e.NewValue as BarSeriesCollection;
            BarSeriesCollection oldCollection = e.OldValue as BarSeriesCollection;
            if (oldCollection != newCollection)
            {
                view.m_listBarSeries = newCollection;
                if (oldCollection != null)
                {
                    oldCollection.Owner.Target = null;
                    oldCollection.UnHookCollectionChangedHandler();
                }
                if (newCollection != null)
                {
                    newCollection.Owner.Target = view;
                    newCollection.HookCollectionChangedHandler();

                    foreach (SeriesXY.BarSeries item in newCollection)
                    {
                        item.SetSubNodeOwners(view);
                    }
                }
                view.InvalidateChart(0, null);
            }
        }

        // The ImageLayers and ApplyZIndex callbacks, written as this view's other collection callbacks (anarg below: set the
        // list, unhook the old, hook the new and own its items, invalidate).
        internal static void mtydj(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewXY ch = (ViewXY)d;

            ImageLayerCollection newCollection = e.NewValue as ImageLayerCollection;
            
            ImageLayerCollection oldCollection = e.OldValue as ImageLayerCollection;
            
            if (oldCollection != newCollection)
            {
                ch.m_listImageLayers = newCollection;
                if (oldCollection != null)
                {
                    oldCollection.Owner.Target = null;
                    oldCollection.UnHookCollectionChangedHandler();
                }
                if (newCollection != null)
                {
                    newCollection.Owner.Target = ch;
                    newCollection.HookCollectionChangedHandler();
                    foreach (SeriesXY.ImageLayer item in newCollection)
                    {
                        item.SetSubNodeOwners(ch);
                    }
                }
                ch.InvalidateChart(0, null);
            }
        }

        internal static void mtydk(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewXY ch = (ViewXY)d;

            bool newValue = (bool)e.NewValue;

            // An unchanged flag returns early, so only a real change reaches InvalidateChart.
            if (ch.m_bApplyZIndex == newValue)
            {
                return;
            }

            ch.m_bApplyZIndex = newValue;
            
            ch.InvalidateChart(0x0, null);
        }

        /// <summary>
        /// Polygon series callback: the common swap steps; no axis drawing data is freed.
        /// </summary>
        internal static void anarg(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewXY view = d as ViewXY;
            PolygonSeriesCollection newCollection = e.NewValue as PolygonSeriesCollection;
            PolygonSeriesCollection oldCollection = e.OldValue as PolygonSeriesCollection;
            if (oldCollection != newCollection)
            {
                view.m_listPolygonSeries = newCollection;
                if (oldCollection != null)
                {
                    oldCollection.Owner.Target = null;
                    oldCollection.UnHookCollectionChangedHandler();
                }
                if (newCollection != null)
                {
                    newCollection.Owner.Target = view;
                    newCollection.HookCollectionChangedHandler();

                    foreach (SeriesXY.PolygonSeries item in newCollection)
                    {
                        item.SetSubNodeOwners(view);
                    }
                }
                view.InvalidateChart(0, null);
            }
        }

        /// <summary>
        /// Line series cursors, held in m_listCursors, are swapped with the common steps. They are
        /// separate from the single data cursor in m_dataCursor.
        /// </summary>
        internal static void anarh(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewXY view = d as ViewXY;
            LineSeriesCursorCollection newCollection = e.NewValue as LineSeriesCursorCollection;
            LineSeriesCursorCollection oldCollection = e.OldValue as LineSeriesCursorCollection;
            if (oldCollection != newCollection)
            {
                view.m_listCursors = newCollection;
                if (oldCollection != null)
                {
                    oldCollection.Owner.Target = null;
                    oldCollection.UnHookCollectionChangedHandler();
                }
                if (newCollection != null)
                {
                    newCollection.Owner.Target = view;
                    newCollection.HookCollectionChangedHandler();

                    foreach (LineSeriesCursor item in newCollection)
                    {
                        item.SetSubNodeOwners(view);
                    }
                }
                view.InvalidateChart(0, null);
            }
        }

        /// <summary>
        /// Event markers callback. Whether old markers are dropped is a separate flag stored by
        /// anaqr and not read here.
        /// </summary>
        internal static void anari(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewXY view = d as ViewXY;
            ChartEventMarkerCollection newCollection = e.NewValue as ChartEventMarkerCollection;
            ChartEventMarkerCollection oldCollection = e.OldValue as ChartEventMarkerCollection;
            if (oldCollection != newCollection)
            {
                view.m_listChartEventMarkers = newCollection;
                if (oldCollection != null)
                {
                    oldCollection.Owner.Target = null;
                    oldCollection.UnHookCollectionChangedHandler();
                }
                if (newCollection != null)
                {
                    newCollection.Owner.Target = view;
                    newCollection.HookCollectionChangedHandler();

                    foreach (EventMarkers.ChartEventMarker item in newCollection)
                    {
                        item.SetSubNodeOwners(view);
                    }
                }
                view.InvalidateChart(0, null);
            }
        }

        /// <summary>
        /// Map callback. A supplied map is owned by the view. A null map is replaced by one built
        /// here, so after this callback gets past its early return, m_map is never null.
        /// </summary>
        private static void OnMapsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewXY view = (ViewXY)d;
            Maps.Map newMap = (Maps.Map)e.NewValue;

            // An assignment equal to the current map does nothing, which also covers null arriving
            // while the field is already null.
            if (view.m_map == newMap) return;
            view.m_map = newMap;
            if (view.m_map != null)
            {
                // Only a map that was passed in has its sub-nodes given the view as owner; the
                // maps built below go through their own constructors.
                view.m_map.SetSubNodeOwners(view);
            }
            else
            {
                // Axis indexes default to 0 and are taken from the zoom-pan aspect ratio settings
                // only when both of those objects exist. The dependency property still holds null;
                // only the field gets the built map.
                int xAxisIndex = 0;
                int yAxisIndex = 0;
                if (view.m_zoomPanOptions != null && view.m_zoomPanOptions.m_aspectRatio != null)
                {
                    xAxisIndex = view.m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex;
                    yAxisIndex = view.m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex;
                }

                // Example: indexes 1 and 0 with two X axes and one Y axis give a map on XAxes[1]
                // and YAxes[0]. With a single X axis, 1 < 1 fails and the parameterless Map is
                // created instead. A missing axis list also falls back to it.
                if (view.m_listXAxes != null && view.m_listYAxes != null && xAxisIndex < view.m_listXAxes.Count && yAxisIndex < view.m_listYAxes.Count)
                {
                    view.m_map = new Maps.Map(view, view.m_listXAxes[xAxisIndex], view.m_listYAxes[yAxisIndex]);
                }
                else
                {
                    view.m_map = new Maps.Map();
                }

            }
            view.InvalidateChart(0, null);
        }

        internal static void anark(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewXY view = (ViewXY)d;
            AutoLabelLocator newLocator = (AutoLabelLocator)e.NewValue;

            if (view.m_autoLabelLocator == newLocator) return;
            // Same shape as the axis layout callback: skip when the field already holds this
            // locator, otherwise attach it through AttachAutoLabelLocatorObject and redraw.
            view.AttachAutoLabelLocatorObject(newLocator);
            view.InvalidateChart(0, null);
        }

        /// <summary>
        /// Legend boxes callback with the common swap steps; the one-box default comes from
        /// CreateDefaultLegendBoxes.
        /// </summary>
        internal static void anarl(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewXY view = d as ViewXY;
            LegendBoxXYCollection newCollection = e.NewValue as LegendBoxXYCollection;
            LegendBoxXYCollection oldCollection = e.OldValue as LegendBoxXYCollection;
            if (oldCollection != newCollection)
            {
                view.m_listLegendBoxes = newCollection;
                if (oldCollection != null)
                {
                    oldCollection.Owner.Target = null;
                    oldCollection.UnHookCollectionChangedHandler();
                }
                if (newCollection != null)
                {
                    newCollection.Owner.Target = view;
                    newCollection.HookCollectionChangedHandler();

                    foreach (LegendBoxXY item in newCollection)
                    {
                        item.SetSubNodeOwners(view);
                    }
                }
                view.InvalidateChart(0, null);
            }
        }

        internal static void anarm(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewXY view = (ViewXY)d;
            Boolean newValue = (Boolean)e.NewValue;

            // An unchanged value returns early. This is the only callback here that passes 1
            // rather than 0 to InvalidateChart.
            if (view.m_bAutoSpaceLegendBoxes == newValue) return;
            view.m_bAutoSpaceLegendBoxes = newValue;
            view.InvalidateChart(1, null);
        }

        internal static void anarn(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewXY view = (ViewXY)d;
            Boolean newValue = (Boolean)e.NewValue;

            // The block series multithreading flag is stored only when it differs, and then the
            // chart is redrawn.
            if (view.m_bUseMultithreadingForBlockSeries == newValue) return;
            view.m_bUseMultithreadingForBlockSeries = newValue;
            view.InvalidateChart(0, null);
        }

        /// <summary>
        /// Takes the cursor as it is assigned and hooks it to this view. Unlike the adoption
        /// method above, it does not dispose the previous cursor, which the caller may set again.
        /// </summary>
        internal static void anaro(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ViewXY view = (ViewXY)d;
            DataCursor.DataCursorXY newCursor = (DataCursor.DataCursorXY)e.NewValue;

            // A cursor already held in the field, for example one just assigned by
            // CreateDataCursor or anaqg, is neither re-owned nor redrawn.
            if (view.m_dataCursor == newCursor) return;

            view.m_dataCursor = newCursor;
            // A null cursor simply clears the field; the chart is still invalidated.
            if (newCursor != null) newCursor.SetSubNodeOwners(view);

            view.InvalidateChart(0, null);
        }
        #endregion
    }
}

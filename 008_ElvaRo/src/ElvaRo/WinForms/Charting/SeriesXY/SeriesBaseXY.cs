/*
 * Abstract base for chart series that draw against one X axis and one Y axis. It keeps the two
 * axis references together with their indexes in the owning XY view. The indexes are resolved into
 * axes when the index setters run or the series is reparented, and recomputed from the references
 * by UpdateAxisIndexes. For clipping, SetClipAreas stores the user list, DetermineClipAreas sorts
 * and merges it into tempClipAreas, and DetermineUsableLineSegments then cuts a pixel segment
 * against the data area, the scale-break part and the gaps between clip areas. GetPointDistSq,
 * NearestObject and SolveNearestPointYValueY use those pieces and the data points for hit testing
 * and cursor tracking. Setters report through ExecPropertyChanged, which adds invalidation flags
 * according to the change's origin; pointer events drive the interaction state, and
 * BeforeSeriesRendering lets handlers cancel drawing.
 */
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;
namespace ElvaRo.WinForms.Charting.SeriesXY
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization;

    using ElvaRo.RenderingDefinitions;
    using ElvaRo.RenderingEngine;
    using ElvaRo.WinForms.Charting.Axes;
    using ElvaRo.WinForms.Charting.Titles;
    using ElvaRo.WinForms.Charting.Views;
    using ElvaRo.WinForms.Charting.Views.ViewXY;

    /// <summary>
    /// Base class of all series having assigned x- and y-axes.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("Event marker X or Y value has been changed.")]

    abstract public partial class SeriesBaseXY : HighlightingItemBase, ILegendBoxObjectContainer, IVisible, ILegendBoxItem
    {
        // Hooks that the subclasses override; the base does nothing.
        internal virtual bool IsShownInLegendBox(out string title) { title = null; return false; }
        /// <summary>
        /// The base returns the type's default value here and in GetLegendBoxColor and mueig, and
        /// false from IsShownInLegendBox and InvokeInteractionEvents, so any series that does not
        /// override them reports no colour, no title and no legend entry.
        /// </summary>
        internal virtual ColorRD GetMainColor() { return default; }
        internal virtual SeriesTitle GetTitle() { return GetSeriesTitle(); } // one method under two names: ConstantLine overrides and AutoLabelLocator calls GetTitle, PointLineSeriesBase overrides it where the base declares GetSeriesTitle
        internal virtual void FreeLegendDrawData() { }
        internal virtual void FreeRenderResources() { }
        internal virtual void DisposeDataStatistics() { }
        internal virtual void muatd() { }
        internal virtual void FreeLegendSamples() { }
        internal virtual ElvaRo.RenderingDefinitions.ColorRD GetLegendBoxColor() { return default; }
        internal virtual string mueig() { return default; }
        internal virtual bool InvokeInteractionEvents() { return false; }

        #region Fields

        /// <summary>
        /// Assigned Y-axis.
        /// </summary>
        [NonSerialized]
        internal AxisY yAxis;

        /// <summary>
        /// Assigned X-axis.
        /// </summary>
        [NonSerialized]
        internal AxisX xAxis;

        // The series, the chart and the cursors read the assigned axes under other names too
        // (natkp/m_axisX/axisXRef/m_xAxis and natkq/m_axisY/axisYRef/m_yAxis): they are these two.
        internal AxisX natkp { get { return xAxis; } set { xAxis = value; } }
        internal AxisX m_axisX { get { return xAxis; } set { xAxis = value; } }
        internal AxisX axisXRef { get { return xAxis; } set { xAxis = value; } }
        internal AxisX m_xAxis { get { return xAxis; } set { xAxis = value; } }
        internal AxisY natkq { get { return yAxis; } set { yAxis = value; } }
        internal AxisY m_axisY { get { return yAxis; } set { yAxis = value; } }
        internal AxisY axisYRef { get { return yAxis; } set { yAxis = value; } }
        internal AxisY m_yAxis { get { return yAxis; } set { yAxis = value; } }
        /// <summary>
        /// amzcq and nvjga are two more names that read and write the same yAxis field.
        /// </summary>
        internal AxisY amzcq { get { return yAxis; } set { yAxis = value; } }
        internal AxisY nvjga { get { return yAxis; } set { yAxis = value; } }

        // This class reads members of its bases under other names: the chart (m_Chart), the owning
        // view (the parent), the pointer and press positions, the state at the last exit, and
        // whether interaction events are fired.
        internal LightningChart chart { get { return m_Chart; } }
        /// <summary>
        /// Null whenever the parent node is not a ViewBase, including before the series is
        /// attached; OwnerView, AssignableXAxes, ChartOwnerAndValidXAndYAxes and the flag handling
        /// in ExecPropertyChanged all treat null as having no owner view.
        /// </summary>
        internal ViewBase ownerViewBase { get { return m_Parent as ViewBase; } }
        internal int mouseX { get { return m_iMouseX; } }
        internal int mouseY { get { return m_iMouseY; } }
        internal int mouseStartX { get { return m_iMouseXClick; } }
        internal int mouseStartY { get { return m_iMouseYClick; } }
        /// <summary>
        /// ProcessUserInteraction compares the current m_eInteraction with this previous state to
        /// decide whether a click or release counts and whether an interaction event must be
        /// raised.
        /// </summary>
        internal InteractionState interactStateExit { get { return m_eInteractionPrev; } set { m_eInteractionPrev = value; } }
        // Set by IVisible.SetVisible on a hidden-to-visible change (read by nothing).
        [NonSerialized] internal bool becameVisible;
        /// <summary>
        /// Read-only view of m_bFireUserInteractiveEvent; ProcessUserInteraction reads it under
        /// this name and sets the underlying field directly when the state changes.
        /// </summary>
        internal bool m_bSendInteractionEvents { get { return m_bFireUserInteractiveEvent; } }

        /// <summary>Another name for ExecPropertyChanged(this, this, flags, info), used by some of the series.</summary>
        internal void amxoy(uint flags, string info) { ExecPropertyChanged(this, this, flags, info); }

        /// <summary>
        /// AxisY Index to assign view's y-axes to series.
        /// </summary>
        internal int m_iAssignYAxisIndex;

        /// <summary>
        /// AxisX Index to assign view's x-axes to series.
        /// </summary>
        internal int m_iAssignXAxisIndex;

        /// <summary>
        /// True enables series Y axis maximum and minimum to be within view's stack area.
        /// </summary>
        internal bool m_bLimitYToStackSegment = false;

        /// <summary>
        /// User assignable index for legend box. Series rendering order in LegendBox object of the view.
        /// </summary>
        internal int m_iLegendBoxIndex;

        /// <summary>
        /// If series have to calculate piecewise functions continuously over scale breaks, value must be true.
        /// </summary>
        internal bool m_bContinuousOverScaleBreak = false;

        /// <summary>
        /// Comparer object for sorting ClipAreas.
        /// </summary>
        [NonSerialized]
        private Comparison<ClipArea> comparison;

        /// <summary>
        /// Clip areas. Can be used to clip rendering on series data on axis x or y range.
        /// </summary>
        internal ClipAreaList m_aClipAreas = new ClipAreaList();

        /// <summary>
        /// Disable drag from one y-axis to another or from chart to another chart.
        /// </summary>
        internal bool m_bDisableDragging = true;

        /// <summary>
        /// Show series in the legend box.
        /// </summary>
        internal bool m_bShowInLegendBox = true;

        /// <summary>
        /// Include series values in automatic fit.
        /// </summary>
        internal bool m_bIncludeInAutoFit = true;

        /// <summary>
        /// Index of the series in legend box.
        /// </summary>
        internal int m_iLegendBoxOrderIndex = -1;

        /// <summary>
        /// Index of series in ZOrder. Larger the value, the higher the z-order. -1 = automatic.
        /// </summary>
        internal int m_iZIndex = -1;

        // The views and the chart read the z-index as m_zIndex and m_iZOrder, and the legend box
        // order as m_nZValueLegendBoxOrder.
        internal int m_zIndex { get { return m_iZIndex; } set { m_iZIndex = value; } }
        internal int m_iZOrder { get { return m_iZIndex; } set { m_iZIndex = value; } }
        /// <summary>
        /// Unlike the two names above it, m_nZValueLegendBoxOrder maps to the legend box order
        /// index, not to the z-index.
        /// </summary>
        internal int m_nZValueLegendBoxOrder { get { return m_iLegendBoxOrderIndex; } set { m_iLegendBoxOrderIndex = value; } }

        /// <summary>
        /// Set when a BeforeRendering handler cancelled the series' drawing in this frame
        /// (the chart resets it and passes it to opjyy).
        /// </summary>
        [NonSerialized]
        internal bool nauip;

        /// <summary>
        /// True when the series' draw data was last built in its highlighted look.
        /// </summary>
        [NonSerialized]
        internal bool natjj;

        /// <summary>
        /// Clip areas that the chart applies while drawing the series; null when none: the merged list that DetermineClipAreas
        /// builds (tempClipAreas, m_aCombinedClipAreas); the chart's clip-area pass (LanneRen.XGridsAndMargins) and its resets read it as naukf.
        /// </summary>
        internal ClipAreaList naukf { get { return tempClipAreas; } set { tempClipAreas = value; } }

        /// <summary>
        /// Being NonSerialized, the count is not restored on deserialization and starts again at 0,
        /// and OnDeserialized does not set it.
        /// </summary>
        [NonSerialized]
        private int m_iDataCount;

        /// <summary>
        /// Number of data points, as the chart and the block, polygon and line series read it;
        /// series that keep their own count return that.
        /// </summary>
        internal virtual int natwq { get { return m_iDataCount; } set { m_iDataCount = value; } }

        /// <summary>
        /// Index used if no pairings between mouse event coordinates and point coordinates are found.
        /// </summary>
        [NonSerialized]
        internal int tempIndex;

        /// <summary>
        /// LegendBox object for this series.
        /// </summary>
        [NonSerialized]
        internal LegendBoxObject m_legendObject;

        /// <summary>
        /// Relative position of the nearest point between the ends of the nearest line segment.
        /// </summary>
        [NonSerialized]
        internal float tempLegendSq;

        /// <summary>
        /// List of group of ClipAreas with rendering limits clipping.
        /// </summary>
        [NonSerialized]
        internal ClipAreaList tempClipAreas = new ClipAreaList();

        /// <summary>
        /// Synchronizes the data point updating.
        /// </summary>
        [NonSerialized]
        internal object syncRoot = new object();

        /// <summary>
        /// Transient field of pixel coordinates highlighted by the mouse cursor.
        /// </summary>
        [NonSerialized]
        internal PointFloat tempMousePos = PointFloat.NaN;

        /// <summary>
        /// Delegate that is called before series rendering. Delegate can cancel rendering of series.
        /// </summary>
        [NonSerialized]
        private BeforeSeriesRenderingEventHandler delegateSeriesRendering;

        /// <summary>
        /// True enables series to react to x and y value addition to filled list.
        /// </summary>
        internal bool m_bAddingPoints = false;

        #endregion

        #region Events

        /// <summary>
        /// The delegate to use for handlers that receive the BeforeSeriesRendering event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the BeforeSeriesRendering event.")]
        public delegate void BeforeSeriesRenderingEventHandler(object sender, BeforeSeriesRenderingEventArgs e);

        /// <summary>
        /// Occurs just before the rendering of the series takes place.
        /// </summary>
        [Description("Occurs just before the rendering of the series takes place.")]
        public event BeforeSeriesRenderingEventHandler BeforeSeriesRendering
        {
            // Lock-free add: read the current delegate, combine the new handler into a fresh
            // delegate, and install it only if the field still holds the value that was read.
            add
            {
                BeforeSeriesRenderingEventHandler temp;
                BeforeSeriesRenderingEventHandler comparand;

                do
                {
                    temp = this.delegateSeriesRendering;
                    comparand = temp;
                    temp = (BeforeSeriesRenderingEventHandler)Delegate.Combine(temp, value);
                    // CompareExchange returns the value it found in the field; when that equals
                    // comparand the swap took place and the loop ends, otherwise another thread
                    // changed the list in between and the combine is retried from the newer value.
                    temp = System.Threading.Interlocked.CompareExchange<BeforeSeriesRenderingEventHandler>(ref this.delegateSeriesRendering, temp, comparand);
                }
                while (temp != comparand);
            }
            // Same compare-and-swap loop as add, using Delegate.Remove; removing a handler that is
            // not in the list returns the list unchanged, so the swap succeeds at once and nothing
            // changes.
            remove
            {
                BeforeSeriesRenderingEventHandler temp;
                BeforeSeriesRenderingEventHandler comparand;

                do
                {
                    temp = this.delegateSeriesRendering;
                    comparand = temp;
                    temp = (BeforeSeriesRenderingEventHandler)Delegate.Remove(temp, value);
                    temp = System.Threading.Interlocked.CompareExchange<BeforeSeriesRenderingEventHandler>(ref this.delegateSeriesRendering, temp, comparand);
                }
                while (temp != comparand);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Series index in LegendBox
        /// </summary>
        [Description("Series index in LegendBox")]
        [DefaultValue(-1)]
        public int LegendBoxOrderIndex
        {
            get { return this.m_iLegendBoxOrderIndex; }
            set
            {
                this.m_iLegendBoxOrderIndex = value;
                // No range check is made; -1 is the default order. The LegendBox flag asks the
                // containers to lay out the legend again.
                ExecPropertyChanged(this, this, (uint)NotifyPropertyFlags.LegendBox, "");
            }
        }

        /// <summary>
        /// Series Z-Index
        /// </summary>
        [Description("Series Z-Index")]
        [DefaultValue(-1)]
        public int ZIndex
        {
            get { return m_iZIndex; }
            set
            {
                m_iZIndex = value;
                // Although the flag is None, ExecPropertyChanged adds InvalidateData for changes
                // whose origin is the series itself while it has an owner view, so the same holds
                // for every setter here that passes this as origin.
                ExecPropertyChanged(this, this, (uint)NotifyPropertyFlags.None, "");
            }
        }

        /// <summary>
        /// Owner view.
        /// </summary>
        [Browsable(false)]
        [Description("Owner view.")]
        public ViewXY OwnerView
        {
            // Null when the owner is not an XY view or the series is unattached.
            get { return this.ownerViewBase as ViewXY; }
        }

        /// <summary>
        /// Index of Y axis assigned to this series.
        /// </summary>
        [Description("Index of Y axis assigned to this series.")]
        public int AssignYAxisIndex
        {
            get
            {
                // With a valid chart and an assigned axis the result is the axis' current position
                // in the view list, which is -1 if the axis was removed from that list. Otherwise
                // the stored index is returned, which may still be a value set before the series
                // had a chart.
                if (ChartExtensions.IsValid(this.chart, false) && this.yAxis != null)
                {
                    return this.chart.m_viewXY.m_listYAxes.IndexOf(this.yAxis);
                }
                else
                {
                    return this.m_iAssignYAxisIndex;
                }
            }
            set
            {
                // AssignYAxisIndexTo stores the index in every case but reports true only when the
                // axis reference changed. For example, with axes [A, B] and A assigned, setting 1
                // switches to B and notifies. Setting 5 keeps A and stores 5, yet the getter still
                // answers 0 while the chart is valid.
                if (AssignYAxisIndexTo(value))
                {
                    // Moving to another axis changes the value-to-pixel mapping, so the data is
                    // flagged as changed and invalid, and the legend is refreshed.
                    ExecPropertyChanged(this, this, (uint)(NotifyPropertyFlags.DataChanged | NotifyPropertyFlags.InvalidateData | NotifyPropertyFlags.LegendBox), "");
                }
                this.m_iAssignYAxisIndex = value;
            }
        }

        /// <summary>
        /// Index of X axis assigned to this series.
        /// </summary>
        [Description("Index of X axis assigned to this series.")]
        public int AssignXAxisIndex
        {
            get
            {
                if (ChartExtensions.IsValid(this.chart, false) && this.xAxis != null)
                {
                    return this.chart.m_viewXY.m_listXAxes.IndexOf(this.xAxis);
                }
                else
                {
                    return this.m_iAssignXAxisIndex;
                }
            }
            set
            {
                // Mirrors AssignYAxisIndex for the X axis: the stored index is always kept, and a
                // notification is sent only when the axis reference changed.
                if (AssignXAxisIndexTo(value))
                {
                    ExecPropertyChanged(this, this, (uint)(NotifyPropertyFlags.DataChanged | NotifyPropertyFlags.InvalidateData | NotifyPropertyFlags.LegendBox), "");
                }
                this.m_iAssignXAxisIndex = value;
            }
        }

        /// <summary>
        /// Disable dragging from Y axis to another Y axis or from chart to another chart.
        /// </summary>
        [Description("Disable dragging from Y axis to another Y axis or from chart to another chart.")]
        public bool DisableDragToAnotherAxis
        {
            get
            {
                return this.m_bDisableDragging;
            }
            set
            {
                this.m_bDisableDragging = value;
                ExecPropertyChanged(this, this, (uint)NotifyPropertyFlags.None, "");
            }
        }

        /// <summary>
        /// List of assignable Y axes.
        /// </summary>
        [Description("List of assignable Y axes.")]
        public string[] AssignableYAxes
        {
            get
            {
                // The names are read from chart.m_viewXY, not from the owner view, and the array
                // holds one entry per Y axis in list order: the title text, a space and the units
                // text, e.g. "Voltage V".
                if (ownerViewBase == null)
                {
                    return null;
                }

                int count = chart.m_viewXY.YAxes.Count;
                string[] list = new string[count];

                for (int i = 0; i < count; ++i)
                {
                    list[i] = chart.m_viewXY.YAxes[i].m_title.m_strTitleText + " " + chart.m_viewXY.YAxes[i].m_units.m_strTitleText;
                }

                return list;
            }
        }

        /// <summary>
        /// List of assignable X axes.
        /// </summary>
        [Description("List of assignable X axes.")]
        public string[] AssignableXAxes
        {
            get
            {
                if (ownerViewBase == null)
                {
                    return null;
                }

                // Same as AssignableYAxes, but title and units are joined with " in ", e.g. "Time
                // in s"; the result is null without an owner view.
                int count = chart.m_viewXY.XAxes.Count;
                string[] list = new string[count];

                for (int i = 0; i < count; ++i)
                {
                    list[i] = chart.m_viewXY.XAxes[i].m_title.m_strTitleText + " in " + chart.m_viewXY.XAxes[i].m_units.m_strTitleText;
                }

                return list;
            }
        }

        /// <summary>
        /// Allow series reacting to user device movement.
        /// </summary>
        [Description("Allow series reacting to user device movement.")]
        public bool AllowUserInteraction
        {
            get
            {
                return this.m_bUserInteraction;
            }
            set
            {
                // The old value is kept so that InvalidateData is requested only when interaction
                // is actually switched on or off; re-setting the same value passes None, to which
                // ExecPropertyChanged still adds InvalidateData while the series has an owner
                // view.
                bool sendBreakRequest = this.m_bUserInteraction;
                this.m_bUserInteraction = value;
                if (this.m_bUserInteraction != sendBreakRequest)
                {
                    this.ExecPropertyChanged(this, this, (uint)NotifyPropertyFlags.InvalidateData, "");
                }
                else
                {
                    this.ExecPropertyChanged(this, this, (uint)NotifyPropertyFlags.None, "");
                }
            }
        }

        /// <summary>
        /// Is the series visible.
        /// </summary>
        [Description("Is the series visible.")]
        public bool Visible
        {
            get
            {
                return this.m_bVisible;
            }

            set
            {
                ((IVisible)this).SetVisible(value);

                // SetVisible changes m_bVisible and becameVisible only when the value differs, but
                // the InvalidateData notification is sent even when the value is unchanged.
                ExecPropertyChanged(this, this, (uint)NotifyPropertyFlags.InvalidateData, "");
            }
        }

        /// <summary>
        /// Enlists the series title text in Legend box of the chart.
        /// </summary>
        [Description("Enlists the series title text in Legend box of the chart.")]
        public bool ShowInLegendBox
        {
            get { return m_bShowInLegendBox; }
            set
            {
                m_bShowInLegendBox = value;
                ExecPropertyChanged(this, this, (uint)NotifyPropertyFlags.LegendBox, "");
            }
        }

        /// <summary>
        /// Include series values in automatic fit.
        /// </summary>
        [Description("Include series values in automatic fit.")]
        public bool IncludeInAutoFit
        {
            get { return m_bIncludeInAutoFit; }
            set
            {
                m_bIncludeInAutoFit = value;
                ExecPropertyChanged(this, this, (uint)NotifyPropertyFlags.None, "");
            }
        }

        /// <summary>
        /// Limit Y draw range to segment area when y-axes are stacked.
        /// </summary>
        [Description("Limit Y draw range to segment area when y-axes are stacked.")]
        public bool LimitYToStackSegment
        {
            get { return this.m_bLimitYToStackSegment; }
            set
            {
                this.m_bLimitYToStackSegment = value;
                this.ExecPropertyChanged(this, this, (uint)NotifyPropertyFlags.InvalidateData, "");
            }
        }

        /// <summary>
        /// Legendbox index.
        /// </summary>
        [Description("Legendbox index.")]
        public int LegendBoxIndex
        {
            get { return this.m_iLegendBoxIndex; }
            set
            {
                // Unlike most setters here, this one notifies only on a real change and uses the
                // ExclusiveForCaller flag.
                if (this.m_iLegendBoxIndex != value)
                {
                    this.m_iLegendBoxIndex = value;
                    this.ExecPropertyChanged(this, this, (uint)NotifyPropertyFlags.ExclusiveForCaller, "");
                }
            }
        }

        /// <summary>
        /// Clip areas. Can be used to clip rendering of series data on axis x or y range.
        /// </summary>
        [Description("Clip areas. Can be used to clip rendering of series data on axis x or y range.")]
        public ClipAreaList ClipAreas
        {
            // The getter returns and the setter replaces the stored list reference, with no copy;
            // the merged list used for drawing (tempClipAreas) is refreshed only when
            // DetermineClipAreas runs again.
            get { return GetClipAreas(); }
            set { SetClipAreas(value); }
        }

        #endregion

        #region Constructors

        // used for internal creation
        protected SeriesBaseXY()
        {
        }

        // used for internal creation
        protected SeriesBaseXY(IChartNode owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Creates the three NonSerialized helpers: the legend object, the lock object and the
        /// clip-area comparison. The shown constructors do not call it, so a derived class must do
        /// so before DetermineClipAreas sorts, because List.Sort throws ArgumentNullException for a
        /// null Comparison.
        /// </summary>
        protected virtual void Construct()
        {
            m_legendObject = new LegendBoxObject(this);
            syncRoot = new object();
            this.comparison = this.Compare;
        }

        #endregion

        #region Interface implementations

        /// <summary>
        /// Lets a series be used where a LegendBoxObject is expected; the result is null after
        /// Dispose, and converting a null series throws NullReferenceException.
        /// </summary>
        public static implicit operator LegendBoxObject(SeriesBaseXY s)
        {
            return s.m_legendObject;
        }

        /// <summary>
        /// Returns the same legend object as the implicit conversion.
        /// </summary>
        LegendBoxObject ILegendBoxObjectContainer.whdez()
        {
            return m_legendObject;
        }

        void IVisible.SetVisible(bool visible)
        {
            if (visible != m_bVisible)
            {
                // Runs only on a real change, so becameVisible ends up true on a hidden-to-visible
                // switch and false on a visible-to-hidden one.
                becameVisible = !m_bVisible & visible;
                m_bVisible = visible;
            }
        }

        bool IVisible.IsVisible
        {
            get { return m_bVisible; }
        }

        bool ILegendBoxItem.IsValid
        {
            // A legend entry is valid only while both axes are assigned; Dispose clears them, so a
            // disposed series is never valid here.
            get { return xAxis != null && yAxis != null; }
        }

        bool ILegendBoxItem.IsShownInLegendBox
        {
            get { return m_bShowInLegendBox; }
        }

        bool ILegendBoxItem.IsVisible
        {
            get { return m_bVisible; }
        }

        /// <summary>
        /// The base answers several legend queries with fixed values: no scale rendering, no
        /// palette, not paletted and no wireframe; the remaining members read the series' own flags
        /// and indexes.
        /// </summary>
        bool ILegendBoxItem.RenderWithScale
        {
            get { return false; }
        }

        bool ILegendBoxItem.IsHighlighted
        {
            get { return IsHighlighted(); }
        }

        int ILegendBoxItem.LegendBoxIndex
        {
            get { return m_iLegendBoxIndex; }
        }

        int ILegendBoxItem.LegendBoxOrderIndex
        {
            get { return m_iLegendBoxOrderIndex; }
        }

        ValueRangePalette ILegendBoxItem.Palette
        {
            get { return null; }
        }

        bool ILegendBoxItem.IsPaletted
        {
            get { return false; }
        }

        UserInteractiveObject.InteractionState ILegendBoxItem.InteractionState
        {
            get { return m_eInteraction; }
        }

        bool ILegendBoxItem.HasWireframeEnabled
        {
            get { return false; }
        }

        /// <summary>
        /// whdew, whdeu and whdev store a laid-out rectangle in the legend object's colour box,
        /// title and check box slots; after Dispose the object is null and the rectangle is
        /// dropped.
        /// </summary>
        void ILegendBoxItem.whdew(RectangleRD rect)
        {
            if (m_legendObject != null)
            {
                m_legendObject.m_rectColorBox = rect;
            }
        }

        void ILegendBoxItem.whdeu(RectangleRD rect)
        {
            if (m_legendObject != null)
            {
                m_legendObject.m_rectTitle = rect;
            }
        }

        void ILegendBoxItem.whdev(RectangleRD rect)
        {
            if (m_legendObject != null)
            {
                m_legendObject.m_rectCheckBox = rect;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Clears the series data.
        /// </summary>
        public abstract void Clear();

        // Release resources.
        protected override void Dispose(bool disposing)
        {
            // Free only the resources that we know.
            if (disposing && this.m_legendObject != null)
            {
                // The legend object is disposed only on the explicit disposing path, but the
                // references are cleared on both paths.
                this.m_legendObject.Dispose();
            }

            m_legendObject = null;
            this.xAxis = null;
            this.yAxis = null;

            // -100 is neither -1, which means no axis, nor a valid list index. After disposal the
            // index getters return -100, because the axis references are null, and passing -100 to
            // the assign helpers selects nothing.
            this.m_iAssignYAxisIndex = -100;
            this.m_iAssignXAxisIndex = -100;

            // free derived ones also
            base.Dispose(disposing);
        }

        /// <summary>
        /// Virtual method for title creating.
        /// </summary>
        protected virtual void CreateTitle()
        {
        }

        /// <summary>
        /// SetTitle which handles disposing old title.
        /// </summary>
        /// <param name="series_title"></param>
        internal void SetTitle (ref SeriesTitle series_title, SeriesTitle title)
        {
            // The old title is disposed only when it is a different object, so passing the current
            // title again keeps it alive. Taking the field by ref lets each subclass pass its own
            // title field.
            if (series_title != null && series_title != title)
            {
                series_title.Dispose();
            }

            series_title = title;

            // A non-null title is reparented to this series. A null title makes CreateTitle build
            // a default once the reference is open for use; the base CreateTitle does nothing.
            if (series_title != null)
            {
                series_title.ChangeParentChartNode(this);
            }
            else if (m_bReferenceValidOpenForUse)
            {
                CreateTitle();
            }
        }

        /// <summary>
        /// Changes y axis and x axis indexes after deserialization method.
        /// </summary>
        /// <param name="view"></param>
        internal void UpdateAxisIndexes(ViewXY view)
        {
            // Replaces the stored indexes with the current positions of the assigned axes. An axis
            // missing from the list (IndexOf -1) leaves its index unchanged, and view must not be
            // null because its lists are read.
            if (this.yAxis != null && view.m_listYAxes != null)
            {
                int temp = view.m_listYAxes.IndexOf(this.yAxis);

                if (0 <= temp)
                {
                    this.m_iAssignYAxisIndex = temp;
                }
            }

            if (this.xAxis != null && view.m_listXAxes != null)
            {
                int temp = view.m_listXAxes.IndexOf(this.xAxis);

                if (0 <= temp)
                {
                    this.m_iAssignXAxisIndex = temp;
                }
            }
        }

        /// <summary>
        /// Check is the series able to draw, not disposed and assigned view is same as owned
        /// </summary>
        internal bool ChartOwnerAndValidXAndYAxes(ViewBase ownerViewBaseTarget)
        {
            // Being owned by a view other than the target is an error and throws. A null owner or
            // a null target only makes the method return false.
            if (this.ownerViewBase != null && ownerViewBaseTarget != null && this.ownerViewBase != ownerViewBaseTarget)
            {
                throw new ChartException(this, MessageType.InvalidOwnerViewForItem, "Bad series \"ChartOwnerAndValidXAndYAxes\"", true);
            }

            // True only when the series belongs to exactly the target view, the chart is valid and
            // both axes are set; the chart uses this result to decide whether the series can be
            // drawn.
            return this.ownerViewBase != null && this.ownerViewBase == ownerViewBaseTarget && ChartExtensions.IsValid(this.chart, false) && this.xAxis != null && this.yAxis != null;
        }

        #region Serialization

        /// <summary>
        /// Derived class constructors should not allocate non-serialized members, so
        /// allocation is placed here.
        /// </summary>
        /// <param name="context"></param>
        [OnDeserialized()]
        void OnDeserialized(StreamingContext context)
        {
            // Deserialization skips the NonSerialized fields, so the same helpers as in Construct
            // are rebuilt here. The axis references stay null until the stored indexes are
            // resolved, for example by ChangeParentChartNode.
            m_legendObject = new LegendBoxObject(this);
            syncRoot = new object();
            this.comparison = this.Compare;
        }

        #endregion

        virtual internal bool GetSeriesName(out string seriesName)
        {
            // Default: no name, reported with false and an empty string; series with a name
            // override this.
            seriesName = "";
            return false;
        }

        virtual internal ColorRD GetToneColor()
        {
            return ColorRD.Gray;
        }

        virtual internal SeriesTitle GetSeriesTitle()
        {
            return null;
        }

        /// <summary>
        /// Returns series color.
        /// </summary>
        virtual internal ColorRD GetSeriesColor()
        {
            // Falls back to the tone colour, which is gray unless a subclass overrides
            // GetToneColor.
            return GetToneColor();
        }

        public virtual String GetTitleText()
        {
            return String.Empty;
        }

        /// <summary>
        /// Helper methods.
        /// </summary>
        private bool AssignYAxisIndexTo(int index)
        {
            // The axis reference changes only while the chart is valid: -1 clears it, an index
            // inside the view's Y-axis list selects that axis, and any other value keeps the
            // current axis.
            bool internalReferenceChange = false;

            if (ChartExtensions.IsValid(this.chart, false))
            {
                AxisY previousAxis = this.yAxis;

                if (index == -1)
                {
                    this.yAxis = null;
                }
                else if (chart.m_viewXY != null && chart.m_viewXY.m_listYAxes != null && index >= 0 && index < chart.m_viewXY.m_listYAxes.Count)
                {
                    this.yAxis = chart.m_viewXY.m_listYAxes[index];
                }

                this.m_iAssignYAxisIndex = index;
                // Reference comparison: choosing the index of the axis already assigned yields
                // false, so the property setter sends no notification.
                if (this.yAxis != previousAxis)
                {
                    internalReferenceChange = true;
                }
            }

            // Stored on every path, so an index given while there is no valid chart is kept and
            // resolved later by ChangeParentChartNode.
            this.m_iAssignYAxisIndex = index;
            return internalReferenceChange;
        }

        private bool AssignXAxisIndexTo(int index)
        {
            bool internalReferenceChange = false;

            if (ChartExtensions.IsValid(this.chart, false))
            {
                AxisX previousAxis = this.xAxis;

                if (index == -1)
                {
                    this.xAxis = null;
                }
                else if (index >= 0 && index < (chart.m_viewXY != null && chart.m_viewXY.m_listXAxes != null ? chart.m_viewXY.m_listXAxes.Count : 0))
                {
                    this.xAxis = chart.m_viewXY.m_listXAxes[index];
                }

                this.m_iAssignXAxisIndex = index;
                if (this.xAxis != previousAxis)
                {
                    internalReferenceChange = true;
                }
            }

            this.m_iAssignXAxisIndex = index;
            return internalReferenceChange;
        }

        /// <summary>
        /// Invalidates the series data.
        /// </summary>
        public virtual void InvalidateData()
        {
            // Flags the data as both changed and invalid, so the containers rebuild it on the next
            // frame.
            ExecPropertyChanged(this, this, (uint)(NotifyPropertyFlags.DataChanged | NotifyPropertyFlags.InvalidateData), "");
        }

        /// <summary>
        /// Frees the draw data.
        /// </summary>
        /// <param name="full">If true cache data is free'd.</param>
        internal virtual void FreeDrawData(bool full = false)
        {
            // The base ignores full and only resets the legend rectangles; subclasses free their
            // own draw buffers and caches.
            FreeLegendBoxDrawData();
        }

        /// <summary>
        /// Free LegendBoxObject data.
        /// </summary>
        internal virtual void FreeLegendBoxDrawData()
        {
            if (m_legendObject != null)
            {
                // Only the colour box and title rectangles are reset; the check box rectangle set
                // through whdev is left as it is.
                m_legendObject.m_rectColorBox = RectangleRD.Empty;
                m_legendObject.m_rectTitle = RectangleRD.Empty;
            }
        }

        // Returns amount of points if appliable.
        virtual internal int GetPointCount()
        {
            // Zero in the base; SolveNearestPointYValueY uses these counts as the upper bound for
            // segment indexes.
            return 0;
        }

        // Returns long amount of points.
        virtual internal long GetPointCountLongComplementary()
        {
            return 0;
        }

        /// <summary>
        /// Disposed safe way to get X and Y coordinates of point i.
        /// </summary>
        virtual internal Charting.PointDouble2D GetPoint(int i)
        {
            // Both coordinates NaN mark a missing point; series that hold data override this.
            return new Charting.PointDouble2D(double.NaN, double.NaN);
        }

        /// <summary>
        /// Disposed safe way to get X and Y coordinates of point i.
        /// </summary>
        virtual internal Charting.PointDouble2D GetPoint(long i)
        {
            // DigitalLineSeries gets NaN here unless it overrides this overload; every other
            // series narrows the index with an int cast and uses the int overload.
            if (this is DigitalLineSeries)
            {
                return new Charting.PointDouble2D(double.NaN, double.NaN);
            }
            else
            {
                return GetPoint((int)i);
            }
        }

        /// <summary>
        /// Gets the data point coordinate in screen coordinate scale. (PointLineSeriesBase calls it
        /// and the sample series override it.)
        /// </summary>
        /// <summary>Lock around changes of the points (the sample series take it).</summary>
        [NonSerialized]
        internal object m_lockPointsChanged = new object();

        internal virtual ElvaRo.WinForms.Charting.PointDouble2D GetDataPoint(int index)
        {
            return new ElvaRo.WinForms.Charting.PointDouble2D(double.NaN, double.NaN);
        }

        /// <summary>Y value of point index; NaN in the base.</summary>
        internal virtual double GetYValue(int index)
        {
            return double.NaN;
        }

        /// <summary>
        /// Disposed safe way to get Y coordinate of point i.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        virtual internal double GetPointY(int i)
        {
            return double.NaN;
        }

        /// <summary>
        /// Calculates the y pixel coordinate of the series at the x pixel coordinate, using the nearest data points
        /// or the line between them. The x coordinate may be moved onto the nearest data point.
        /// </summary>
        virtual internal int SolveNearestPointYValueY(ref float x, bool opposite, LineSeriesCoordinateSolveResult lineSeriesSolve, DigitalLineSeriesCoordinateSolveResult digitalSolve, bool polyLineSeries, double currentOffsetX, double currentOffsetY, Lcal scaleBreakInfo = null)
        {
            int value;

            // With no scale-break part given, the part containing the pixel x is looked up. When
            // one is found, its oqoio and oqoip replace the two offset arguments.
            if (scaleBreakInfo == null)
            {
                int i = xAxis.GetAreaIndexOfCoordF(x);
                scaleBreakInfo = xAxis.GetWhichAxisAreaContainThisPoint((int)x, 0, i, true);
            }

            if (scaleBreakInfo != null)
            {
                currentOffsetX = scaleBreakInfo.oqoio;
                currentOffsetY = scaleBreakInfo.oqoip;
            }

            // The opposite (digital) mode counts points as long and the line mode as int; the
            // result bounds the segment indexes used below.
            long xAxisDataPointAmount = opposite ? GetPointCountLongComplementary() : GetPointCount();
            // Non-null only for block series, whose m_dOffset is added to every Y value before it
            // is converted to pixels.
            BlockSeriesBase blockSeries = this as BlockSeriesBase;

            // The cursor's axis value is used only by the opposite mode, to choose the nearer of
            // two step points.
            xAxis.CoordToValuePx((int)x, out double xAxisDataPointXValue, false);

            value = 0;
            float lineSeriesNearestX;
            float lineSeriesTop;
            float lineSeriesBottom;

            // The two solve results give the same three inputs: the pixel X of the nearest point
            // and the top and bottom pixel Y of the nearest span.
            if (opposite)
            {
                lineSeriesNearestX = digitalSolve.NearestX;
                lineSeriesTop = digitalSolve.CoordTop;
                lineSeriesBottom = digitalSolve.CoordBottom;
            }
            else
            {
                lineSeriesNearestX = lineSeriesSolve.NearestX;
                lineSeriesTop = lineSeriesSolve.CoordTop;
                lineSeriesBottom = lineSeriesSolve.CoordBottom;
            }

            if (polyLineSeries)
            {
                int MAXIMUM_POINT_COMPARISION_DISTANCE = 1;

                // Within 1 px of the nearest point, x snaps onto it. For example, x = 50.4 rounds
                // to 50, and a nearest X of 51 lies inside 49..51, so x becomes 51.
                if (MathRoutines.RoundToInt(x) - MAXIMUM_POINT_COMPARISION_DISTANCE <= lineSeriesNearestX && MathRoutines.RoundToInt(x) + MAXIMUM_POINT_COMPARISION_DISTANCE >= lineSeriesNearestX)
                {
                    x = lineSeriesNearestX;

                    if (opposite)
                    {
                        Charting.PointDouble2D geta = GetPoint(digitalSolve.MinIndex);
                        value = (int)yAxis.ValueToCoordPx(geta.Y + blockSeries.m_dOffset);
                    }
                    else
                    {
                        // In line mode the snapped y is the rounded middle of the span: top 100
                        // and bottom 110 give 105.
                        value = MathRoutines.RoundToInt(((lineSeriesTop + lineSeriesBottom) / 2f));
                    }
                }
                else if (lineSeriesNearestX < x && xAxis.m_bReversed || x < lineSeriesNearestX && !xAxis.m_bReversed)
                {
                    long leftSegmentIndex = opposite ? digitalSolve.MinIndex - 1 : lineSeriesSolve.MinIndex - 1;
                    // There is no point before MinIndex, so x snaps to the first point and y is
                    // that point's pixel Y.
                    if (leftSegmentIndex < 0)
                    {
                        x = lineSeriesNearestX;
                        var temp5 = opposite ? GetPoint(digitalSolve.MinIndex) : GetPoint(lineSeriesSolve.MinIndex);
                        if (blockSeries != null)
                        {
                            temp5.m_Y += blockSeries.m_dOffset;
                        }
                        value = (int)yAxis.ValueToCoordPx(temp5.m_Y);
                    }
                    else if (leftSegmentIndex < xAxisDataPointAmount - 1)
                    {
                        var p1 = GetPoint(leftSegmentIndex);
                        var p2 = GetPoint(leftSegmentIndex + 1);
                        if (opposite)
                        {
                            // Digital values hold between samples, so the point whose X value is
                            // nearer to the cursor value is taken, with ties going to the first
                            // point.
                            if (Math.Abs(p1.m_X - xAxisDataPointXValue) <= Math.Abs(p2.m_X - xAxisDataPointXValue))
                            {
                                value = (int)yAxis.ValueToCoordPx(p1.m_Y + blockSeries.m_dOffset);
                            }
                            else
                            {
                                value = (int)yAxis.ValueToCoordPx(p2.m_Y + blockSeries.m_dOffset);
                            }
                        }
                        else
                        {
                            if (blockSeries != null)
                            {
                                p1.m_Y += blockSeries.m_dOffset;
                                p2.m_Y += blockSeries.m_dOffset;
                            }

                            // Line mode interpolates in pixels; CalculateStepLine orders the two
                            // ends left to right, so width is non-negative and height carries the
                            // sign of the Y change.
                            CalculateStepLine(p1.ToRenderPointDouble(), p2.ToRenderPointDouble(), m_bContinuousOverScaleBreak, out float width, out float height, out float rectLeft, out float rectRight, out float rectTop, out float rectBottom, scaleBreakInfo);

                            // A segment narrower than 1 px would give a near-zero divisor, so the
                            // middle of its two ends is used.
                            if (-1 < width && width < 1)
                            {
                                value = (int)(((rectTop + rectBottom) / 2));
                            }
                            else
                            {
                                // Linear interpolation from the left end. Example: left 10, top
                                // 200, right 20, bottom 100 gives width 10 and height -100; x = 14
                                // yields 200 + 0.4 × -100 = 160.
                                value = (int)(rectTop + (x - rectLeft) / width * height);

                                // If the left end's pixel Y lies beyond about ±2.147e9, near the
                                // limits of int, the value is interpolated from the right end
                                // instead.
                                if (rectTop < -2.14748365e9f || 2.14748365e9f < rectTop)
                                {
                                    value = (int)(rectBottom - (rectRight - x) / width * height);
                                }
                            }
                        }
                    }
                    else
                    {
                        // The cursor is past the last segment, so x snaps to the nearest X and y
                        // comes from the final point; opposite mode reads it through the long
                        // overload, line mode through the int overload.
                        x = lineSeriesNearestX;
                        var temp5 = opposite ? GetPoint(xAxisDataPointAmount - 1) : GetPoint((int)xAxisDataPointAmount - 1);
                        if (blockSeries != null)
                        {
                            temp5.m_Y += blockSeries.m_dOffset;
                        }
                        value = (int)yAxis.ValueToCoordPx(temp5.m_Y);
                    }
                }
                else
                {
                    // The cursor lies after the nearest point, so the segment that begins at the
                    // last point of the solved range is used. MinIndex 10 with PointCount 3 gives
                    // index 12 and the segment 12→13.
                    long pointIndex = opposite ? digitalSolve.MinIndex + digitalSolve.PointCount - 1 : lineSeriesSolve.MinIndex + lineSeriesSolve.PointCount - 1;
                    if (pointIndex < xAxisDataPointAmount - 1)
                    {
                        var p1 = GetPoint(pointIndex);
                        var p2 = GetPoint(pointIndex + 1);
                        if (opposite)
                        {
                            // A step holds the first point's value until the cursor value reaches
                            // the next sample; p1 is used while its X value is not greater than
                            // the cursor value.
                            if (p1.m_X <= xAxisDataPointXValue)
                            {
                                value = (int)yAxis.ValueToCoordPx(p1.m_Y + blockSeries.m_dOffset);
                            }
                            else
                            {
                                value = (int)yAxis.ValueToCoordPx(p2.m_Y + blockSeries.m_dOffset);
                            }
                        }
                        else
                        {
                            if (blockSeries != null)
                            {
                                p1.m_Y += blockSeries.m_dOffset;
                                p2.m_Y += blockSeries.m_dOffset;
                            }

                            CalculateStepLine(p1.ToRenderPointDouble(), p2.ToRenderPointDouble(), m_bContinuousOverScaleBreak, out float width, out float height, out float rectLeft, out float rectRight, out float rectTop, out float rectBottom, scaleBreakInfo);

                            if (-1 < width && width < 1)
                            {
                                value = (int)(rectBottom + (rectRight - x) / width * height);
                            }
                            else
                            {
                                // Same interpolation from the left end as in the branch before the
                                // nearest point.
                                value = (int)(rectTop + (x - rectLeft) / width * height);
                            }
                        }
                    }
                    else
                    {
                        // No point follows the solved range, so x snaps to the nearest X and y is
                        // taken from the last data point.
                        x = lineSeriesNearestX;
                        var temp5 = opposite ? GetPoint(xAxisDataPointAmount - 1) : GetPoint((int)xAxisDataPointAmount - 1);
                        if (blockSeries != null)
                        {
                            temp5.m_Y += blockSeries.m_dOffset;
                        }
                        value = (int)yAxis.ValueToCoordPx(temp5.m_Y);
                    }
                }
            }
            else
            {
                // Without polyline handling, the result is the rounded middle of the nearest
                // span's top and bottom, and x is not moved.
                value = MathRoutines.RoundToInt(((lineSeriesTop + lineSeriesBottom) / 2f));
            }

            // Returns the pixel Y; the ref x argument may have been moved onto a data point's
            // pixel X above.
            return value;
        }

        /// <summary>
        /// Checks is the x mouse pixel inside scale breaks.
        /// </summary>
        /// <param name="x">Mouse x-pixel coordinates.</param>
        /// <param name="y">Mouse y-pixel coordinates.</param>
        /// <param name="xAxis">X axis.</param>
        /// <returns></returns>
        static internal bool IsXCoordinateInScreenForScaleBreaks(int x, int y, AxisX xAxis)
        {
            // An axis without area rectangles, or no axis at all, counts as no scale breaks, so
            // every point is accepted. Otherwise the point must lie inside at least one of the
            // axis' area rectangles.
            if (xAxis != null && 0 < xAxis.m_listAreaRects.Count)
            {
                foreach (var r in xAxis.m_listAreaRects)
                {
                    if (r.Contains(x, y))
                    {
                        return true;
                    }
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks whether the pixel point falls inside any of the clip areas.
        /// </summary>
        internal virtual bool IsPointInClipArea(PointFloat point, out ClipArea clipArea)
        {
            // The pixel point is converted to axis values so it can be compared with clip ranges,
            // which are stored in axis units.
            xAxis.CoordToValuePx((int)point.X, out double valueX, false);
            yAxis.CoordToValue(point.Y, out double valueY);

            if (m_aClipAreas != null)
            {
                for (int i = 0; i < m_aClipAreas.Count; i++)
                {
                    ClipArea ca = m_aClipAreas[i];

                    // The first area of the user list m_aClipAreas that contains the value in its
                    // own direction wins, with inclusive bounds; a reversed area (End < Begin) is
                    // not normalised here, so its test cannot succeed.
                    if (ca.m_ClipDirection == ClipDirection.X && ca.m_Begin <= valueX && valueX <= ca.m_End ||
                        ca.m_ClipDirection == ClipDirection.Y && ca.m_Begin <= valueY && valueY <= ca.m_End)
                    {
                        clipArea = ca;
                        return true;
                    }
                }
            }

            // When nothing matches, a placeholder area with NaN bounds and direction None is
            // returned together with false.
            clipArea = new ClipArea(double.NaN, double.NaN, ClipDirection.None, null);
            return false;
        }

        /// <summary>
        /// Gets the scale break part info of the x pixel coordinate.
        /// </summary>
        internal bool TryGetScaleBreakPartInfo(float x, int scaleBreakIndex, out Lcal scaleBreakInfo)
        {
            // True when the pixel x falls inside the given scale-break area index; the part found
            // carries the value range and the rectangle used by the clipping code.
            scaleBreakInfo = xAxis.GetWhichAxisAreaContainThisPoint((int)x, 0, scaleBreakIndex, true);
            return scaleBreakInfo != null;
        }

        internal void CalculateStepLine(PointDouble2D p1, PointDouble2D p2, bool ContinuousOverScaleBreak, out float width, out float height, out float rectLeft, out float rectRight, out float rectTop, out float rectBottom, Lcal scaleBreakInfo = null)
        {
            // Converts both data points to pixels and orders them by pixel X. Example: (30,50) and
            // (10,80) swap to left 10, top 80, right 30, bottom 50, giving width 20 and height
            // -30; a reversed X axis is handled the same way.
            rectLeft = xAxis.ValueToCoordF(p1.X, ContinuousOverScaleBreak, scaleBreakInfo);
            rectRight = xAxis.ValueToCoordF(p2.X, ContinuousOverScaleBreak, scaleBreakInfo);
            rectTop = yAxis.ValueToCoordPx(p1.Y);
            rectBottom = yAxis.ValueToCoordPx(p2.Y);

            if (rectRight < rectLeft)
            {
                global::ElvaRo.RenderingEngine.Tools.Swap(ref rectLeft, ref rectRight);
                global::ElvaRo.RenderingEngine.Tools.Swap(ref rectTop, ref rectBottom);
            }

            width = rectRight - rectLeft;
            height = rectBottom - rectTop;
        }

        // Step line
        internal void CalculateStepLine(PointFloat p1, PointFloat p2, out float width, out float height, out float rectLeft, out float rectRight, out float rectTop, out float rectBottom)
        {
            // Same ordering as the overload above, for points already in pixels: width is never
            // negative and height keeps its sign.
            rectLeft = p1.X;
            rectRight = p2.X;
            rectTop = p1.Y;
            rectBottom = p2.Y;

            if (rectRight < rectLeft)
            {
                global::ElvaRo.RenderingEngine.Tools.Swap(ref rectLeft, ref rectRight);
                global::ElvaRo.RenderingEngine.Tools.Swap(ref rectTop, ref rectBottom);
            }

            width = rectRight - rectLeft;
            height = rectBottom - rectTop;
        }


        /// <summary>
        /// Sets clipareas.
        /// </summary>
        /// <param name="clipAreas"></param>
        public void SetClipAreas(ClipAreaList clipAreas)
        {
            // Stores the reference itself, and null is accepted; DetermineClipAreas treats null
            // and empty alike, leaving no clip areas.
            this.m_aClipAreas = clipAreas;
            ExecPropertyChanged(this, this, (uint)NotifyPropertyFlags.None, "");
        }

        /// <summary>
        /// Gets clipareas.
        /// </summary>
        /// <returns></returns>
        public ClipAreaList GetClipAreas()
        {
            return this.m_aClipAreas;
        }

        /// <summary>
        /// Handle overlapping clip areas to one singly area if they overlap toward direction of data.
        /// All continuous overlapping areas are handled at one step.
        /// </summary>
        internal void DetermineClipAreas()
        {
            // Works on a sorted copy of the list and merges overlapping areas of the same
            // direction. Example: X[0,5], Y[2,4], X[3,8] sort to that order; X[0,5] takes in
            // X[3,8] and becomes X[0,8], while Y[2,4] stays separate.
            if (m_aClipAreas != null && 0 < m_aClipAreas.Count)
            {
                List<ClipArea> clones = new List<ClipArea>(m_aClipAreas);
                clones.Sort(this.comparison);
                ClipAreaList list = new ClipAreaList();
                HashSet<int> removed = new HashSet<int>(clones.Count);

                for (int i = 0; i < clones.Count; i++)
                {
                    // Areas already merged into an earlier one are skipped, so each area appears
                    // in the result at most once.
                    if (!removed.Contains(i))
                    {
                        ClipArea ca = clones[i];
                        var begin = ca.m_Begin;
                        var end = ca.m_End;

                        // Reversed bounds are swapped, so begin ≤ end from here on.
                        if (end < begin)
                        {
                            global::ElvaRo.RenderingEngine.Tools.Swap(ref begin, ref end);
                        }

                        for (int j = i + 1; j < clones.Count; j++)
                        {
                            if (!removed.Contains(j))
                            {
                                // Later areas are tested against the current area's stored bounds,
                                // which are written back only after the inner loop.
                                if (PerpendicularMatch(ca, clones[j]))
                                {
                                    removed.Add(j);

                                    // Each merged area contributes both of its ends to the minimum
                                    // and the maximum, so a reversed area still widens the range
                                    // correctly.
                                    begin = Math.Min(begin, clones[j].m_Begin);
                                    begin = Math.Min(begin, clones[j].m_End);

                                    end = Math.Max(end, clones[j].m_End);
                                    end = Math.Max(end, clones[j].m_Begin);
                                }
                            }
                        }

                        ca.m_Begin = begin;
                        ca.m_End = end;
                        list.Add(ca);
                    }
                }

                // DetermineUsableLineSegments reads this merged, begin-ordered list; its X and Y
                // passes expect the areas in ascending begin order.
                this.tempClipAreas = list;
            }
            else
            {
                // A null merged list means no clipping, and the chart passes and the segment code
                // check for null before use.
                this.tempClipAreas = null;
            }
        }

        /// <summary>
        /// Check if two clip areas have either a or b belongs to condition a <= x <= b.
        /// </summary>
        private bool PerpendicularMatch(ClipArea ca1, ClipArea ca2)
        {
            // Both areas are normalised first. Areas of different directions never match; in the
            // same direction, a match means either area has an end inside the other, bounds
            // included.
            if (ca1.m_End < ca1.m_Begin)
            {
                global::ElvaRo.RenderingEngine.Tools.Swap(ref ca1.m_End, ref ca1.m_Begin);
            }
            if (ca2.m_End < ca2.m_Begin)
            {
                global::ElvaRo.RenderingEngine.Tools.Swap(ref ca2.m_End, ref ca2.m_Begin);
            }

            if (ca1.m_ClipDirection == ca2.m_ClipDirection)
            {
                // Because bounds are inclusive, ranges that only touch, such as [0,5] and [5,9],
                // count as overlapping and are merged.
                if (ca2.m_Begin <= ca1.m_Begin && ca1.m_Begin <= ca2.m_End)
                {
                    return true;
                }
                if (ca2.m_Begin <= ca1.m_End && ca1.m_End <= ca2.m_End)
                {
                    return true;
                }
                if (ca1.m_Begin <= ca2.m_Begin && ca2.m_Begin <= ca1.m_End)
                {
                    return true;
                }
                if (ca1.m_Begin <= ca2.m_End && ca2.m_End <= ca1.m_End)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Comparison method.
        /// </summary>
        private int Compare(ClipArea ca1, ClipArea ca2)
        {
            // Orders areas by their normalised begin only; equal begins compare as 0, so their
            // order after the sort is unspecified.
            if (ca1.m_End < ca1.m_Begin)
            {
                global::ElvaRo.RenderingEngine.Tools.Swap(ref ca1.m_End, ref ca1.m_Begin);
            }
            if (ca2.m_End < ca2.m_Begin)
            {
                global::ElvaRo.RenderingEngine.Tools.Swap(ref ca2.m_End, ref ca2.m_Begin);
            }

            if (ca1.m_Begin < ca2.m_Begin)
            {
                return -1;
            }

            if (ca2.m_Begin < ca1.m_Begin)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Processes user device events.
        /// </summary>
        /// <param name="evt">User device event args.</param>
        /// <param name="type">User device event type.</param>
        /// <param name="base_proto">GChart core.</param>
        /// <param name="SuppressVisualCursorHandling"></param>
        /// <param name="SuppressCursorReset"></param>
        internal override bool ProcessUserInteraction(UserInteractiveDeviceEventArgs evt, UserInteractiveDeviceEventType type, ElvaRo.Common.InternalEnums.PositionOverStatus base_proto, bool SuppressVisualCursorHandling, bool SuppressCursorReset, bool SuppressSelecting)
        {
            // A hidden series ignores input and keeps its state, while a series with interaction
            // switched off is also reset to Idle; both return false.
            if (!m_bVisible || !m_bUserInteraction)
            {
                if (!m_bUserInteraction)
                {
                    m_eInteraction = InteractionState.Idle;
                }
                return false;
            }

            bool triggered = base.ProcessUserInteraction(evt, type, base_proto, SuppressVisualCursorHandling, SuppressCursorReset, SuppressSelecting);

            // A press that moves more than 5 px (Manhattan distance) while selecting becomes a
            // drag, if dragging is allowed. Press (100,100) and move to (104,103) give 4 + 3 = 7 >
            // 5.
            if (!this.m_bDisableDragging && this.m_eInteraction == InteractionState.Selecting && type == UserInteractiveDeviceEventType.Moved)
            {
                if (5 < Math.Abs(mouseX - mouseStartX) + Math.Abs(mouseY - mouseStartY))
                {
                    this.m_eInteraction = InteractionState.Drag;
                    SetItemDragStartPosition();
                    triggered = true;
                }
            }

            if (!SuppressVisualCursorHandling)
            {
                SetProperCursor();
            }

            switch (type)
            {
                case UserInteractiveDeviceEventType.ButtonClicked:
                case UserInteractiveDeviceEventType.ButtonDoubleClicked:
                    // A click counts only if the previous state was not Idle. Within 5 px of the
                    // press and with events enabled it becomes a click or double-click selection;
                    // with events disabled the state returns to Idle; a larger movement leaves the
                    // state as it is.
                    if (this.interactStateExit != InteractionState.Idle)
                    {
                        if (m_bSendInteractionEvents && Math.Abs(mouseX - mouseStartX) + Math.Abs(mouseY - mouseStartY) <= 5)
                        {
                            this.m_eInteraction = type == UserInteractiveDeviceEventType.ButtonClicked ? InteractionState.ClickSelect : InteractionState.DoubleClickSelect;
                        }
                        else if (!m_bSendInteractionEvents)
                        {
                            this.m_eInteraction = InteractionState.Idle;
                        }
                        triggered = true;
                    }
                    break;

                case UserInteractiveDeviceEventType.ButtonUp:
                    // Releasing the button ends a drag with Release, and then the same 5 px rule
                    // as for clicks applies to the press.
                    if (this.m_eInteraction == InteractionState.Drag)
                    {
                        this.m_eInteraction = InteractionState.Release;
                        triggered = true;
                    }

                    if (this.interactStateExit != InteractionState.Idle)
                    {
                        if (m_bSendInteractionEvents && Math.Abs(mouseX - mouseStartX) + Math.Abs(mouseY - mouseStartY) <= 5)
                        {
                            this.m_eInteraction = InteractionState.Release;
                        }
                        else if (!m_bSendInteractionEvents)
                        {
                            this.m_eInteraction = InteractionState.Idle;
                        }
                        triggered = true;
                    }
                    break;
            }

            // Any change from the previous state raises the fire flag; the flag is not cleared
            // here.
            if (this.m_eInteraction != this.interactStateExit)
            {
                this.m_bFireUserInteractiveEvent = true;
            }

            return triggered;
        }

        /// <summary>
        /// Check if mouse coordinates are over series render areas.
        /// </summary>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // Without both axes, a chart and chart.m_rd, nothing can be hit.
            if (this.xAxis == null || this.yAxis == null || this.chart == null || chart.m_rd == null)
            {
                return false;
            }

            if (useDIP)
            {
                // Device-independent coordinates are converted to pixels first, so every test
                // below works in pixels.
                UserInteractiveObject.DipToPixels(ref x, ref y);
            }

            // With the stack-segment limit, only the Y axis' own segment counts; its top and
            // bottom edges are included.
            if (this.m_bLimitYToStackSegment && yAxis != null)
            {
                this.yAxis.GetGraphSegmentTopAndHeight(out var top, out var height);
                if (y < top || top + height < y)
                {
                    return false;
                }
            }

            var xy = ownerViewBase as ViewXY;

            if (xy != null)
            {
                if (ChartExtensions.IsValid(this.chart, false))
                {
                    // The point must lie within the view margins, measured from the top-left and
                    // from chart.lmtcs and chart.lmtct at the bottom and right.
                    if (y < xy.m_iMarginTop || chart.lmtcs - xy.m_iMarginBottom < y)
                    {
                        return false;
                    }
                    if (x < xy.m_iMarginLeft || chart.lmtct - xy.m_iMarginRight < x)
                    {
                        return false;
                    }
                }
            }

            // An owner that is not an XY view skips the margin tests, so any point that passed the
            // checks above counts as over the series.
            return true;
        }

        /// <summary>
        /// Can be used to abort rendering of series.
        /// </summary>
        /// <param name="cancel">Values returns after communication.</param>
        /// <summary>The chart's name for SignalSeriesRendering.</summary>
        internal void opjyy(ref bool cancel)
        {
            // The incoming value of cancel is ignored and replaced by the handlers' answer.
            SignalSeriesRendering(ref cancel);
        }

        /// <summary>
        /// Stores the indices of the series' axes in the view's axis lists.
        /// </summary>
        internal void AssignHighlightingToProperAxis(Views.ViewXY.ViewXY v)
        {
            // Same index refresh as UpdateAxisIndexes, through the axis aliases: each assigned
            // axis found in the view's lists has its position stored, and v must not be null.
            if (m_axisY != null && v.m_listYAxes != null)
            {
                int index = v.m_listYAxes.IndexOf(m_axisY);

                if (0 <= index)
                {
                    this.m_iAssignYAxisIndex = index;
                }
            }

            if (m_axisX != null && v.m_listXAxes != null)
            {
                int index = v.m_listXAxes.IndexOf(m_axisX);

                if (0 <= index)
                {
                    this.m_iAssignXAxisIndex = index;
                }
            }
        }

        /// <summary>The chart's name for ChartOwnerAndValidXAndYAxes.</summary>
        internal bool opjyo(ViewBase ownerViewBaseTarget)
        {
            return ChartOwnerAndValidXAndYAxes(ownerViewBaseTarget);
        }

        internal void SignalSeriesRendering(ref bool cancel)
        {
            // Without handlers the answer is "do not cancel". With several handlers they all share
            // one args object, so a later handler sees and can override the flag set by an earlier
            // one.
            bool cancelSeriesRendering = false;

            if (delegateSeriesRendering != null)
            {
                BeforeSeriesRenderingEventArgs t = new BeforeSeriesRenderingEventArgs();
                t.CancelSeriesRendering = cancelSeriesRendering;
                t.Series = this;

                delegateSeriesRendering(this, t);

                cancelSeriesRendering = t.CancelSeriesRendering;
            }

            // Overwrites whatever the caller passed in.
            cancel = cancelSeriesRendering;
        }

        /// <summary>
        /// The base cannot export and returns false; data series override this.
        /// </summary>
        public virtual bool SaveToCSV(string file, SeparatorCSV separator)
        {
            return false;
        }

        /// <summary>
        /// Converts comma to dot and does string double parsing.
        /// </summary>
        internal double SafeParse(string value)
        {
            double hit = double.NaN;

            try
            {
                // Commas become dots before invariant parsing, so "3,14" gives 3.14. "1,234.5"
                // becomes "1.234.5" and fails; any failure, including a null string, returns NaN.
                value = value.Replace(',', '.');
                hit = double.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {

            }
            return hit;
        }

        /// <summary>
        /// The base cannot import and returns false.
        /// </summary>
        public virtual bool LoadFromCSV(string fileName, SeparatorCSV separator)
        {
            return false;
        }

        public override String ToString()
        {
            return string.Empty;
        }

        internal override bool ChangeParentChartNode(IChartNodeInt notingOwner)
        {
            // After the base reparents the node, each axis is fixed up: without a reference the
            // stored index is resolved against the new chart, and with one the index is recomputed
            // from the new view's list.
            bool b = base.ChangeParentChartNode(notingOwner);

            if (this.xAxis == null)
            {
                // For example, a series built with AssignXAxisIndex = 1 before it had a chart
                // receives axis 1 here, once the chart is valid.
                b |= this.AssignXAxisIndexTo(this.m_iAssignXAxisIndex);
            }
            else
            {
                b |= UpdateXAxisIndex(xAxis, ref m_iAssignXAxisIndex);
            }

            if (this.yAxis == null)
            {
                b |= this.AssignYAxisIndexTo(this.m_iAssignYAxisIndex);
            }
            else
            {
                b |= UpdateYAxisIndex(yAxis, ref m_iAssignYAxisIndex);
            }

            // True when the base reported a change or any axis reference or index changed.
            return b;
        }
        // UpdateXAxisIndex/UpdateYAxisIndex: the index is the axis' position in the view's axis list, -1 once it was removed.
        private bool UpdateXAxisIndex(AxisX axisX, ref int index)
        {
            // Without an XY owner view the index is left unchanged and the method reports no
            // change.
            int temp = index;
            var view = this.ownerViewBase as ViewXY;

            if (view != null)
            {
                index = view.m_listXAxes.IndexOf(axisX);
            }

            return temp != index;
        }
        private bool UpdateYAxisIndex(AxisY axisY, ref int index)
        {
            int temp = index;
            var view = this.ownerViewBase as ViewXY;

            if (view != null)
            {
                index = view.m_listYAxes.IndexOf(axisY);
            }

            return temp != index;
        }

        /// <summary>
        /// Notifies data changes to the containers.
        /// </summary>
        /// <param name="sender">The first element in the call sequence.</param>
        /// <param name="origin">Notifier</param>
        /// <param name="changes">Property enumeration flags.</param>
        /// <param name="membername">Member that is changed.</param>
        internal override void ExecPropertyChanged(object sender, object origin, uint changes, String membername)
        {
            // Propagate the title's event transition to the primary containers.
            if (this.ownerViewBase != null)
            {
                // Flags are added only while the series has an owner view; the first matching
                // origin in this chain wins, so each change gets one set of added flags.
                if (origin is PointShapeStyle && sender is PointShapeStyle)
                {
                    changes |= (uint)NotifyPropertyFlags.InvalidateData;
                    changes |= (uint)NotifyPropertyFlags.InteractionBreak;
                }
                else if (origin is LineStyle)
                {
                    changes |= (uint)NotifyPropertyFlags.InvalidateData;
                    changes |= (uint)NotifyPropertyFlags.InteractionBreak;

                    // A line style change also makes a freeform point-line series refresh its
                    // customisation state before the notification goes on.
                    if (this is FreeformPointLineSeries)
                    {
                        ((FreeformPointLineSeries)this).p_updateLineStyleCustomizationStatus();
                    }
                }
                else if (origin is Fill)
                {
                    changes |= (uint)NotifyPropertyFlags.InteractionBreak;
                }
                else if (origin is ErrorBarSettings)
                {
                    changes |= (uint)NotifyPropertyFlags.InvalidateData;
                }
                else if (origin is TitleBase)
                {
                    changes |= (uint)NotifyPropertyFlags.InteractionBreak;
                }
                else if (origin == this)
                {
                    // A change of the series itself always invalidates its data.
                    changes |= (uint)NotifyPropertyFlags.InvalidateData;
                }

                var barSeries = this as BarSeries;

                if (barSeries != null)
                {
                    // When the bar series' main fill changes, each per-bar fill is disposed and
                    // replaced in place by a copy of the main fill, so the list keeps its length
                    // and order.
                    if (sender == barSeries.m_fill)
                    {
                        foreach (var itm in barSeries.m_drawHelper.m_listBarFills)
                        {
                            itm.Dispose();
                        }
                        for (int i = 0; i < barSeries.m_drawHelper.m_listBarFills.Count; ++i)
                        {
                            barSeries.m_drawHelper.m_listBarFills[i] = new Fill(barSeries.m_fill);
                        }
                        changes |= (uint)NotifyPropertyFlags.InvalidateData;
                        changes |= (uint)NotifyPropertyFlags.InteractionBreak;
                    }
                }
                else
                {
                    // A band's fill change needs both a data rebuild and an interaction break.
                    var band = this as Band;
                    if (band != null)
                    {
                        if (sender == band.m_fill)
                        {
                            changes |= (uint)NotifyPropertyFlags.InvalidateData;
                            changes |= (uint)NotifyPropertyFlags.InteractionBreak;
                        }
                    }
                }
            }

            // Forwarded with this series as sender, even when no owner view exists, in which case
            // the flags are unchanged.
            base.ExecPropertyChanged(this, origin, changes, membername);
        }

        #endregion

        /// <summary>
        /// Returns the array index of the data point whose X value is nearest to x.
        /// </summary>
        internal static int GetMinimumIndexFast(IDataReader listProxy, double x, int n)
        {
            // Binary search over X values read through listProxy.ycjiy, which must ascend; it
            // returns the index whose value is nearest to x, or -1 when n < 1.
            if (n < 1)
            {
                return -1;
            }

            int i = 0;
            int j = n - 1;
            int orig_i = i;
            int orig_j = j;

            for (;;)
            {
                // Example with values [0,10,20,30,40] and x = 27: ind 2 (20 < 27) sets i = 2; ind
                // 3 (30 > 27) sets j = 3; ind 2 now equals i, so the neighbour comparison below
                // picks index 3.
                int ind = (i + j) / 2;
                double val = listProxy.ycjiy(ind);

                // A NaN middle sample cannot be compared, so the search scans for numbers: first i
                // steps up toward ind, then j steps down, and each number found decides on which
                // side of it x lies.
                if (ChartTools.IsNaN(val) && i != j)
                {
                    bool looksAtNaN = true;
                    int saveIndi = i;
                    int saveIndj = j;

                    while (looksAtNaN && i < ind)
                    {
                        val = listProxy.ycjiy(++i);
                        looksAtNaN = ChartTools.IsNaN(val);
                        if (looksAtNaN == false)
                        {
                            if (x < val)
                            {
                                i = orig_i;
                            }
                            else
                            {
                                orig_i = i;
                            }
                        }
                    }

                    if (looksAtNaN == true)
                    {
                        if (i == ind)
                        {
                            i = orig_i;
                        }
                    }
                    else if (i == saveIndi)
                    {
                        looksAtNaN = true;
                    }

                    while (looksAtNaN && i < j)
                    {
                        val = listProxy.ycjiy(--j);
                        looksAtNaN = ChartTools.IsNaN(val);
                        if (looksAtNaN == false)
                        {
                            if (x <= val)
                            {
                                orig_j = j;
                            }
                            else
                            {
                                j = orig_j;
                                break;
                            }
                        }
                    }

                    // No usable number was found in the scan. The method returns orig_j if i never
                    // moved and that sample is a number, otherwise -1.
                    if (looksAtNaN == true)
                    {
                        if (i == saveIndi && ChartTools.IsNaN(listProxy.ycjiy(orig_j)) == false)
                        {
                            return orig_j;
                        }

                        return -1;
                    }

                    // If the scan moved a bound, the search continues with the narrower range; if
                    // both bounds are back where they were, the remaining range is examined from
                    // its lower end.
                    if (i != j)
                    {
                        if (i != saveIndi || j != saveIndj)
                        {
                            continue;
                        }

                        i = orig_i;
                        j = orig_j;
                        ind = i;
                        val = listProxy.ycjiy(ind);
                    }
                    else
                    {
                        ind = i;
                    }
                }

                // The range is down to two samples, so ind is compared with its neighbours ind - 1
                // and orig_j to find the nearest value.
                if (ind == i)
                {
                    double comparisionDelta = Math.Abs(val - x);

                    // A difference of at most Double.Epsilon counts as an exact hit.
                    if (comparisionDelta <= Double.Epsilon)
                    {
                        return ind;
                    }

                    i = ind - 1;
                    if (i < 0)
                    {
                        i = 0;
                    }

                    j = orig_j;
                    double before;
                    double after;

                    bool isNaN = ChartTools.IsNaN(comparisionDelta);
                    // When the sample at ind is NaN, i and j are moved outward past NaN samples,
                    // to find numbers to compare with.
                    if (isNaN)
                    {
                        while (ChartTools.IsNaN(listProxy.ycjiy(i)) && 0 <= i)
                        {
                            i--;
                        }

                        while (ChartTools.IsNaN(listProxy.ycjiy(j)) && j < n)
                        {
                            ++j;
                        }
                    }

                    before = listProxy.ycjiy(i);
                    after = listProxy.ycjiy(j);

                    if (isNaN)
                    {
                        if (ChartTools.IsNaN(before) && ChartTools.IsNaN(after))
                        {
                            // Both neighbours are NaN, so there is nothing to compare and the
                            // middle index n / 2 is returned.
                            return n / 2;
                        }
                        else if (ChartTools.IsNaN(before) == false && ChartTools.IsNaN(after))
                        {
                            return i;
                        }
                        else if (ChartTools.IsNaN(before) && ChartTools.IsNaN(after) == false)
                        {
                            return j;
                        }
                        else if (Math.Abs(before - x) < Math.Abs(after - x))
                        {
                            return i;
                        }

                        return j;
                    }
                    else
                    {
                        bool bnan = ChartTools.IsNaN(before);
                        bool ann = ChartTools.IsNaN(after);

                        if (bnan && ann)
                        {
                            return ind;
                        }
                        else if ((bnan == false) && (ann == true))
                        {
                            if (comparisionDelta < Math.Abs(before - x))
                            {
                                return ind;
                            }
                            return i;
                        }
                        else if (bnan && (ann == false))
                        {
                            if (comparisionDelta < Math.Abs(after - x))
                            {
                                return ind;
                            }
                            return j;
                        }
                        else
                        {
                            double deltaBefore = Math.Abs(before - x);
                            double deltaAfter = Math.Abs(after - x);

                            // Ties: the right neighbour wins only if it is at least as close as
                            // ind and strictly closer than the left one; the left one wins only if
                            // strictly closer than ind; otherwise ind. With 10, 20, 30 around x =
                            // 25, both neighbours are 5 away from x, so j (30) wins.
                            if (deltaAfter <= comparisionDelta && deltaAfter < deltaBefore)
                            {
                                return j;
                            }
                            else if (deltaBefore < comparisionDelta)
                            {
                                return i;
                            }
                            return ind;
                        }
                    }
                }
                else if (val < x)
                {
                    // x lies above the middle value, so the lower bound moves up to ind; it moves
                    // to ind rather than ind + 1, so the loop ends through the ind == i branch.
                    i = ind;
                }
                else if (x < val)
                {
                    j = ind;
                }
                else
                {
                    return ind;
                }

                // The new bounds are saved so the NaN scan and the final comparison can go back to
                // them.
                orig_i = i;
                orig_j = j;
            }
        }

        /// <summary>
        /// Checks the nearest point of clip areas and series data lines.
        /// </summary>
        internal void NearestObject(List<PointFloat> linell, List<bool> thin, float clipPosition, long clipIndex, int clipDir, float basePosition, long baseScaleIndex, int baseScaleDir, PointFloat mp, ref PointFloat point, ref long scaleIndex, ref int retDir, ref float dist)
        {
            // These four series types are tracked by vertical distance at the cursor's X; all
            // other series use the true distance from the cursor to each segment.
            bool hasContinuaOverScaleBreaks =
                this is ProgressiveSingleLineSeriesBase ||
                this is LiteLineSeries ||
                this is SampleDataBlockSeries ||
                this is DigitalLineSeries;

            int scaleBreak = this.xAxis.GetAreaIndexOfCoordF(mp.X);
            this.xAxis.GetWhichAxisAreaContainThisPoint((int)mp.X, 0, scaleBreak, true);

            var len = linell.Count;
            // linell holds segments as consecutive point pairs, so its count must be even; thin is
            // indexed by each pair's first point.
            for (var i = 0; i < len; i += 2)
            {
                var pp1 = linell[i];
                var pp2 = linell[i + 1];

                // If do not point the same point.
                if (pp1 != pp2)
                {
                    if (hasContinuaOverScaleBreaks)
                    {
                        float left = pp1.X;
                        float top = pp1.Y;
                        float right = pp2.X;
                        float bottom = pp2.Y;

                        if (right < left)
                        {
                            global::ElvaRo.RenderingEngine.Tools.Swap(ref left, ref right);
                            global::ElvaRo.RenderingEngine.Tools.Swap(ref top, ref bottom);
                        }

                        float x = mp.X;

                        // Only segments that span the cursor's X count; y is interpolated from the
                        // left end as in SolveNearestPointYValueY, with the same narrow-segment
                        // and large-value cases.
                        if (left <= x && x <= right)
                        {
                            float width = right - left; // not same as pp1.X - pp2.X if width is reversed!!
                            float height = bottom - top;
                            int ypixel;

                            if (-1 < width && width < 1)
                            {
                                ypixel = (int)(((top + bottom) / 2));
                            }
                            else
                            {
                                ypixel = (int)(top + (x - left) / width * height);

                                if (top < -2.14748365e9f || 2.14748365e9f < top)
                                {
                                    ypixel = (int)(bottom - (right - x) / width * height);
                                }
                            }

                            point.X = mp.X;
                            point.Y = ypixel;

                            // Squared vertical distance: cursor y 120 and line y 110 give 100.
                            // Each spanning segment replaces point and dist without comparing them
                            // with the incoming dist.
                            dist = mp.Y - ypixel;
                            dist = dist * dist;
                            retDir = 1;

                            // The index comes from whichever candidate position, clip or base,
                            // lies horizontally nearer to the segment's second end.
                            if (Math.Abs(clipPosition - pp2.X) < Math.Abs(basePosition - pp2.X))
                            {
                                scaleIndex = clipIndex;
                            }
                            else
                            {
                                scaleIndex = baseScaleIndex;
                            }
                        }
                    }
                    else
                    {
                        // Squared distance from the cursor to the segment; p receives the nearest
                        // point on the segment.
                        float tempdiff = MathRoutines.RDPointDistanceFromLineSquared(pp1, pp2, mp, out PointFloat p, out float segmentPosition);

                        // A NaN distance falls back to the squared distances to the two end
                        // points; a point replaces the best so far on a tie (<=), so the second
                        // end wins ties.
                        if (float.IsNaN(tempdiff))
                        {
                            tempdiff = MathRoutines.RelativeDistanceOfPoints(pp1, mp);
                            if (tempdiff <= dist)
                            {
                                dist = tempdiff;
                                point = pp1;
                                if (Math.Abs(clipPosition - pp1.X) < Math.Abs(basePosition - pp1.X))
                                {
                                    // When thin is null the index is always negated. For example,
                                    // clipIndex 7 with thin[i] false is stored as -7.
                                    scaleIndex = thin != null && thin[i] && clipDir == 1 ? clipIndex : -clipIndex; // Swap sign so negative value means index can't be taken user interaction identification.
                                    retDir = clipDir;
                                }
                                else
                                {
                                    scaleIndex = thin != null && thin[i] && baseScaleDir == 1 ? baseScaleIndex : -baseScaleIndex; // Swap sign so negative value means index can't be taken user interaction identification.
                                    retDir = baseScaleDir;
                                }
                            }

                            tempdiff = MathRoutines.RelativeDistanceOfPoints(pp2, mp);
                            if (tempdiff <= dist)
                            {
                                dist = tempdiff;
                                point = pp2;
                                if (Math.Abs(clipPosition - pp2.X) < Math.Abs(basePosition - pp2.X))
                                {
                                    scaleIndex = thin != null && thin[i] && clipDir == 1 ? clipIndex : -clipIndex;
                                    retDir = clipDir;
                                }
                                else
                                {
                                    scaleIndex = thin != null && thin[i] && baseScaleDir == 1 ? baseScaleIndex : -baseScaleIndex;
                                    retDir = baseScaleDir;
                                }
                            }
                        }
                        else if (tempdiff <= dist)
                        {
                            dist = tempdiff;
                            point = p;

                            if (Math.Abs(clipPosition - pp2.X) < Math.Abs(basePosition - pp2.X))
                            {
                                scaleIndex = clipIndex;
                            }
                            else
                            {
                                scaleIndex = baseScaleIndex;
                            }

                            float abs1 = MathRoutines.DistanceOfPoints(pp1, p);
                            float abs2 = MathRoutines.DistanceOfPoints(pp2, p);

                            float sum = abs1 + abs2;

                            // Fraction of the way from pp1: distances 3 and 9 give 3 / 12 = 0.25,
                            // and a zero-length sum gives 0.
                            this.tempLegendSq = sum == 0 ? 0f : abs1 / sum;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the visible pieces of the pixel segment p1–p2 as consecutive point pairs, after
        /// trimming it to the data area and cutting out the clip areas; the result is null when the
        /// segment misses the data area, and may be empty when clipping removes everything.
        /// </summary>
        internal List<PointFloat> DetermineUsableLineSegments(
            PointFloat p1,
            PointFloat p2,
            RectangleRD dataArea,
            Lcal scaleBreakInfo,
            int retHelper)
        {
            AvoidanceResults results;
            List<PointFloat> result = new List<PointFloat>();

            // Points are equal.
            if (p1 == p2)
            {
                // Equal points return as a single zero-length pair without any clipping.
                result.Add(p1);
                result.Add(p2);
                return result;
            }

            results.p1 = p1;
            results.p2 = p2;
            bool internalChange = false;

            float top, height;
            yAxis.GetGraphSegmentTopAndHeight(out top, out height);

            // With the stack-segment limit, only the Y axis' own vertical band counts as the data
            // area.
            if (this.m_bLimitYToStackSegment)
            {
                dataArea.Y = top;
                dataArea.Height = height;
            }

            // Check whether both ends of line are in series rect area.
            results.p1Inside = dataArea.Contains(p1);
            results.p2Inside = dataArea.Contains(p2);

            // If either end of the line is outside the series rect area.
            if (!(results.p1Inside && results.p2Inside))
            {
                // A segment partly or wholly outside is trimmed to the rectangle's edges: with one
                // crossing the outside end moves onto the edge, with two both ends are replaced,
                // and with none the segment is invisible.
                var relevancies = MathRoutines.AlignedRectLineIntersections(dataArea, results.p1, results.p2);

                switch (relevancies.Count)
                {
                    case 0:
                    {
                        return null;
                    }

                    case 1:
                    {
                        if (results.p1Inside)
                        {
                            results.p2 = relevancies[0];
                            results.p2Inside = true;
                            internalChange = true;
                        }
                        else
                        {
                            results.p1 = relevancies[0];
                            results.p1Inside = true;
                            internalChange = true;
                        }

                        break;
                    }

                    case 2:
                    {
                        results.p1Inside = true;
                        results.p2Inside = true;
                        results.p1 = relevancies[0];
                        results.p2 = relevancies[1];
                        break;
                    }
                }

            }

            bool xaxis_rev = xAxis.m_bReversed;
            bool yaxis_rev = yAxis.m_bReversed;

            // X pass. newRight tracks the pixel end of the last clip area handled, starting at the
            // data area's left edge, or its right edge on a reversed axis. The gap between it and
            // the next clip area's begin is a visible window.
            if (tempClipAreas != null && 0 < tempClipAreas.Count)
            {
                // X axis.
                float newRight = dataArea.X;

                if (xaxis_rev)
                {
                    newRight = dataArea.Right;
                }

                double minimum = xAxis.m_dMinimum;

                for (int i = 0; i < tempClipAreas.Count; i++)
                {
                    var clipArea = tempClipAreas[i];

                    // Only X areas that overlap this scale-break part's value range (oqoio to
                    // oqoip) and end past the last handled end are used; that last end starts at
                    // the axis minimum.
                    if (clipArea.m_ClipDirection == ClipDirection.X && !(clipArea.m_End <= scaleBreakInfo.oqoio || scaleBreakInfo.oqoip <= clipArea.m_Begin || clipArea.m_End <= minimum))
                    {
                        minimum = clipArea.m_End;

                        // X-axis pixel coordinate of the end of the clip.
                        float xf = xAxis.ValueToCoordF(minimum, false, scaleBreakInfo);

                        RectangleRD clipRect = new RectangleRD();
                        clipRect.Y = dataArea.Y;
                        clipRect.Height = dataArea.Height;

                        float begin = xAxis.ValueToCoordF(clipArea.m_Begin, false, scaleBreakInfo);

                        // Example: 5 px per unit from pixel 0 and a clip X[20,40]: the window is x
                        // 0 with width 100 (the begin at pixel 100), and newRight becomes 200, the
                        // end of the clip.
                        if (xaxis_rev)
                        {
                            clipRect.X = begin;
                            clipRect.Width = newRight - begin;
                            newRight = xf;
                        }
                        else
                        {
                            clipRect.X = newRight;
                            clipRect.Width = begin - newRight;
                            newRight = xf;
                        }

                        // Windows narrower than 1 px are dropped.
                        if (clipRect.Width < 1)
                        {
                            continue;
                        }

                        // Each window is cut from the segment as trimmed to the data area
                        // (results), not from the previous window's output, so one segment can
                        // yield several pieces.
                        if (PrepareLineChangesByClipRect(clipRect, ref p1, ref p2, ref internalChange, ref results))
                        {
                            result.Add(p1);
                            result.Add(p2);
                        }
                    }
                }

                // When a clip area was passed, the part after the last clip end is also visible.
                // Continuing the example, the trailing window runs from 200 to the right edge at
                // 500, giving visible pieces 0–100 and 200–500.
                if (xaxis_rev ? newRight != dataArea.Left : newRight != dataArea.X)
                {
                    float left = dataArea.Left;
                    float right = dataArea.Right;

                    if (xaxis_rev)
                    {
                        left = dataArea.Right;
                        right = dataArea.Left;
                    }

                    float tmpPixelX = float.NaN;
                    bool found = false;

                    for (int i = 0; i < tempClipAreas.Count; i++)
                    {
                        var clipArea = tempClipAreas[i];

                        if (clipArea.m_ClipDirection == ClipDirection.X)
                        {
                            left = xAxis.ValueToCoordF(clipArea.m_Begin, false, scaleBreakInfo);
                            tmpPixelX = xAxis.ValueToCoordF(clipArea.m_End, false, scaleBreakInfo);

                            if (xaxis_rev)
                            {
                                if (tmpPixelX <= right && right <= left)
                                {
                                    found = true;
                                    break;
                                }
                                else if (left < right)
                                {
                                    tmpPixelX = newRight;
                                    break;
                                }
                            }
                            else
                            {
                                if (left <= right && right <= tmpPixelX)
                                {
                                    found = true;
                                    break;
                                }
                                else if (right < left)
                                {
                                    tmpPixelX = newRight;
                                    break;
                                }
                            }
                        }
                    }

                    if (found || !float.IsNaN(tmpPixelX))
                    {
                        RectangleRD clipRect = new RectangleRD();

                        if (xaxis_rev)
                        {
                            clipRect.X = dataArea.Left;
                            clipRect.Width = tmpPixelX - dataArea.Left;
                        }
                        else
                        {
                            clipRect.X = tmpPixelX;
                            clipRect.Width = dataArea.Right - tmpPixelX;
                        }

                        clipRect.Y = dataArea.Y;
                        clipRect.Height = dataArea.Height;

                        if (!(clipRect.Width < 1) && PrepareLineChangesByClipRect(clipRect, ref p1, ref p2, ref internalChange, ref results))
                        {
                            result.Add(p1);
                            result.Add(p2);
                        }
                    }
                }

                // result2 holds the X-pass pieces, or the trimmed segment when the X pass yielded
                // none and both inside flags last written to results are set.
                List<PointFloat> result2 = new List<PointFloat>();

                // Add valid'd point to result.
                if (0 < result.Count)
                {
                    result2.AddRange(result);
                }
                // If there is no clipping then use first segment if it exists.
                else if (result.Count < 1 && results.p1Inside && results.p2Inside)
                {
                    result2.Add(results.p1);
                    result2.Add(results.p2);
                }

                List<PointFloat> result3 = new List<PointFloat>();

                // Y axis.
                float bottom = dataArea.Bottom;
                // Y pass: the same window logic along Y, starting from the bottom edge, or the top
                // on a reversed axis, with window width taken from the scale-break part's
                // rectangle oqoit.
                float newBottom = yaxis_rev ? dataArea.Top : dataArea.Bottom;
                bool found2 = false;

                // Test each segment, notice that it is also possible to clip many times.
                for (int j = 0; j < result2.Count; j += 2)
                {
                    p1 = result2[j];
                    p2 = result2[j + 1];
                    results.p1 = p1;
                    results.p2 = p2;
                    double yMinimum = yAxis.m_dMinimum;

                    // Goes trough all the existing areas.
                    for (int i = 0; i < tempClipAreas.Count; i++)
                    {
                        var clipArea = tempClipAreas[i];

                        if (clipArea.m_ClipDirection == ClipDirection.Y)
                        {
                            found2 = true;

                            // With the stack limit, Y areas outside the axis range, or ending
                            // before the last handled end, are skipped.
                            if (m_bLimitYToStackSegment && (clipArea.m_End <= yAxis.m_dMinimum || yAxis.m_dMaximum <= clipArea.m_Begin || clipArea.m_End <= yMinimum))
                            {
                                continue;
                            }

                            yMinimum = clipArea.m_End;

                            float yf = yAxis.ValueToCoordPx(yMinimum);

                            var clipRect = new RectangleRD();

                            clipRect.X = scaleBreakInfo.oqoit.Left;
                            clipRect.Width = scaleBreakInfo.oqoit.Width;
                            float yp = yAxis.ValueToCoordPx(clipArea.m_Begin);

                            if (yaxis_rev)
                            {
                                clipRect.Height = yp - newBottom;
                                clipRect.Y = newBottom;
                            }
                            else
                            {
                                clipRect.Height = newBottom - yp;
                                clipRect.Y = yp;
                            }

                            newBottom = yf;

                            if (clipRect.Height < 1)
                            {
                                continue;
                            }

                            if (PrepareLineChangesByClipRect(clipRect, ref p1, ref p2, ref internalChange, ref results))
                            {
                                result3.Add(p1);
                                result3.Add(p2);
                            }
                        }
                    }

                    // As on X, the part beyond the last Y clip area is added as a final window
                    // when any Y area was seen.
                    if (found2)
                    {
                        if (yaxis_rev ? newBottom != dataArea.Y : newBottom != bottom)
                        {
                            float clipTop = dataArea.Y;
                            float tmpPixelY = float.NaN;
                            float limit = clipTop;

                            if (yaxis_rev)
                            {
                                clipTop = dataArea.Bottom;
                                limit = clipTop;
                            }

                            bool found4 = false;

                            for (int i = 0; i < tempClipAreas.Count; i++)
                            {
                                var clipArea = tempClipAreas[i];

                                if (clipArea.m_ClipDirection == ClipDirection.Y)
                                {
                                    clipTop = yAxis.ValueToCoordPx(clipArea.m_Begin);
                                    tmpPixelY = yAxis.ValueToCoordPx(clipArea.m_End);

                                    if (tmpPixelY <= limit && limit <= clipTop)
                                    {
                                        found4 = true;
                                        break;
                                    }
                                    else if (yaxis_rev ? bottom <= tmpPixelY : clipTop <= dataArea.Y)
                                    {
                                        tmpPixelY = newBottom;
                                        break;
                                    }
                                }
                            }

                            if (found4)
                            {
                                var clipRect = new RectangleRD();

                                clipRect.X = scaleBreakInfo.oqoit.Left;
                                clipRect.Width = scaleBreakInfo.oqoit.Width;

                                if (yaxis_rev)
                                {
                                    clipRect.Y = newBottom;
                                    clipRect.Height = clipTop - newBottom;
                                }
                                else
                                {
                                    clipRect.Y = clipTop;
                                    clipRect.Height = newBottom - clipTop;
                                }

                                if (clipRect.Height < 1 || !PrepareLineChangesByClipRect(clipRect, ref p1, ref p2, ref internalChange, ref results))
                                {
                                    break;
                                }

                                result3.Add(p1);
                                result3.Add(p2);
                            }
                            else if (!float.IsNaN(tmpPixelY))
                            {
                                var clipRect = new RectangleRD();

                                clipRect.X = scaleBreakInfo.oqoit.Left;
                                clipRect.Width = scaleBreakInfo.oqoit.Width;

                                if (yaxis_rev)
                                {
                                    clipRect.Y = tmpPixelY;
                                    clipRect.Height = bottom - tmpPixelY;
                                }
                                else
                                {
                                    clipRect.Y = dataArea.Y;
                                    clipRect.Height = tmpPixelY - dataArea.Y;
                                }

                                if (clipRect.Height < 1 || !PrepareLineChangesByClipRect(clipRect, ref p1, ref p2, ref internalChange, ref results))
                                {
                                    break;
                                }

                                result3.Add(p1);
                                result3.Add(p2);
                            }
                        }
                    }
                }

                // When any Y area exists, the Y-pass pieces replace the X-pass result, which may
                // leave it empty.
                if (found2)
                {
                    result.Clear();

                    if (0 < result3.Count)
                    {
                        result.AddRange(result3);
                    }
                }
            }

            // With no pieces collected but both ends flagged inside, the trimmed segment itself is
            // returned.
            if (results.p1Inside && results.p2Inside && result.Count < 1)
            {
                result.Add(results.p1);
                result.Add(results.p2);
            }

            return result;
        }

        /// <summary>
        /// Returns for each point whether it is an end point of any of the given segments.
        /// </summary>
        internal List<bool> MatchPointsToSegments(List<PointFloat> points, PointFloat[] segments)
        {
            // For each point, reports whether it equals either end of any segment pair; equality
            // is exact, so a point off by any fraction does not match, and null or empty input
            // gives null.
            if (points == null || points.Count < 1)
            {
                return null;
            }

            List<bool> result = new List<bool>(points.Count);

            for (int i = 0; i < points.Count; i++)
            {
                bool match = false;

                for (int j = 0; j < segments.Length; j += 2)
                {
                    PointFloat start = segments[j];
                    PointFloat end = segments[j + 1];

                    if (points[i] == start || points[i] == end)
                    {
                        match = true;
                        break;
                    }
                }

                result.Add(match);
            }

            return result;
        }

        // With clip areas
        private static bool PrepareLineChangesByClipRect(RectangleRD rect, ref PointFloat p1, ref PointFloat p2, ref bool changed, ref AvoidanceResults results)
        {
            // The ref points are first reset to the segment stored in results, so earlier clipping
            // of p1 and p2 does not carry over; the inside flags are written back into results.
            p1 = results.p1;
            p2 = results.p2;

            results.p1Inside = rect.Contains(p1);
            results.p2Inside = rect.Contains(p2);

            if (!(results.p1Inside && results.p2Inside))
            {
                List<PointFloat> l = MathRoutines.AlignedRectLineIntersections(rect, p1, p2);

                switch (l.Count)
                {
                    case 0:
                    {
                        // The segment never enters the rectangle.
                        return false;
                    }

                    case 1:
                    {
                        if (results.p1Inside)
                        {
                            p2 = l[0];
                        }
                        else
                        {
                            p1 = l[0];
                        }

                        // Clipping collapsed the segment to one point, so it is reported as not
                        // drawable although changed is set.
                        if (p1 == p2)
                        {
                            changed = true;
                            return false;
                        }

                        break;
                    }

                    case 2:
                    {
                        p1 = l[0];
                        p2 = l[1];
                        break;
                    }
                }

                changed = true;
                return true;
            }
            else
            {
                // Both ends are already inside; the segment is used unchanged and changed is left
                // as it was.
                return true;
            }
        }

        /// <summary>
        /// dp1 carries the best squared distance so far and is lowered on a better hit; returnPoint
        /// and xy receive the hit in pixels and in axis values. The return value is the pixel X of
        /// the hit, or NaN.
        /// </summary>
        internal float GetPointDistSq(PointFloat ip1, ref float dp1, ref PointFloat returnPoint, ref PointDouble2D xy, double point1X, double point1Y, double point2X, double point2Y, Lcal scaleBreakInfo, bool limitToStackSegment, out bool firstp1, bool usePointArray = true)
        {
            firstp1 = true;

            // Both ends over scales.
            if (point1X < scaleBreakInfo.oqoio && point2X < scaleBreakInfo.oqoio ||
                scaleBreakInfo.oqoip < point1X && scaleBreakInfo.oqoip < point2X)
            {
                return float.NaN;
            }

            float left = xAxis.ValueToCoordF(point1X, false, scaleBreakInfo);

            if (float.IsNaN(left))
            {
                return float.NaN;
            }

            PointFloat temp1;
            // X is truncated to whole pixels, while Y is rounded half up with Floor(v + 0.5): 12.5
            // becomes 13.
            temp1.X = (int)left;

            left = xAxis.ValueToCoordF(point2X, false, scaleBreakInfo);

            if (float.IsNaN(left))
            {
                return float.NaN;
            }

            temp1.Y = (float)System.Math.Floor(yAxis.ValueToCoordPx(point1Y) + 0.5);

            PointFloat temp2;
            temp2.X = (int)left;
            temp2.Y = (float)System.Math.Floor(yAxis.ValueToCoordPx(point2Y) + 0.5);

            RectangleRD area = scaleBreakInfo.oqoit;

            if (limitToStackSegment)
            {
                yAxis.GetGraphSegmentTopAndHeight(out float top2, out float height);
                area.Y = top2;
                area.Height = height;
            }

            int index = xAxis.GetAreaIndexOfCoordF(ip1.X);
            // The segment is cut into its visible pieces first, so hits on hidden or clipped parts
            // are ignored.
            List<PointFloat> plst = DetermineUsableLineSegments(temp1, temp2, area, scaleBreakInfo, index);

            if (plst == null || plst.Count < 1)
            {
                return float.NaN;
            }

            float x1 = float.NaN;
            float _p1x = ip1.X;
            float orig_p1 = dp1;

            for (int i = 0; i < plst.Count; i += 2)
            {
                temp1 = plst[i];
                temp2 = plst[i + 1];

                // We need to test point segment.
                if (!usePointArray)
                {
                    float newp1 = dp1;
                    var ret = MathRoutines.RDPointDistanceFromLineSquared(temp1, temp2, ip1, out PointFloat ret1_, out float segmentPosition);

                    if (float.IsNaN(ret))
                    {
                        ret = MathRoutines.RelativeDistanceOfPoints(ip1, temp1);
                        if (ret < dp1)
                        {
                            returnPoint = temp1;
                            x1 = temp1.X;
                            dp1 = ret;
                        }

                        ret = MathRoutines.RelativeDistanceOfPoints(ip1, temp2);
                        if (ret < dp1)
                        {
                            returnPoint = temp2;
                            x1 = temp2.X;
                            dp1 = ret;
                        }
                    }
                    else if (ret <= dp1)
                    {
                        dp1 = ret;
                        returnPoint = ret1_;
                        x1 = ret1_.X;
                    }

                    if (dp1 <= newp1)
                    {
                        xAxis.CoordToValuePx((int)returnPoint.X, out double tempX, false);
                        yAxis.CoordToValue(returnPoint.Y, out double tempY);
                        xy.X = tempX;
                        xy.Y = tempY;
                    }
                }
                else
                {
                    PointFloat p1 = temp1;
                    PointFloat p2 = temp2;

                    if (temp2.X < temp1.X)
                    {
                        p1 = temp2;
                        p2 = temp1;
                    }

                    // A piece narrower than 1 px that holds the cursor's X within half a pixel is
                    // treated as vertical: the nearer end by vertical distance is taken if it
                    // beats dp1, and the remaining pieces are not examined.
                    if (p2.X - p1.X < 1 && p1.X - 0.5f <= _p1x && _p1x <= p2.X + 0.5f)
                    {
                        // We need to handle the line quicker because point shape can be off over real series data
                        // but under it's rendering we see that has hit it.
                        float tempo1 = Math.Abs(p1.Y - ip1.Y);
                        tempo1 = tempo1 * tempo1;

                        float tempo2 = Math.Abs(p2.Y - ip1.Y);
                        tempo2 = tempo2 * tempo2;

                        if (tempo2 < tempo1)
                        {
                            if (tempo2 < dp1)
                            {
                                dp1 = tempo2;
                                returnPoint = p2;
                                x1 = p2.X;
                            }
                        }
                        else
                        {
                            if (tempo1 < dp1)
                            {
                                dp1 = tempo1;
                                returnPoint = p1;
                                x1 = p1.X;
                            }
                        }

                        break;
                    }
                    else if (p1.X <= _p1x && _p1x <= p2.X)
                    {
                        float x1diff, y1diff, left1diff, top1diff, right1diff, bottom1diff;
                        CalculateStepLine(p1, p2, out x1diff, out y1diff, out left1diff, out right1diff, out top1diff, out bottom1diff);

                        int y1diffTemp;
                        if (-1 < x1diff && x1diff < 1)
                        {
                            y1diffTemp = (int)(bottom1diff + (right1diff - _p1x) / x1diff * y1diff);
                        }
                        else
                        {
                            y1diffTemp = (int)(top1diff + (_p1x - left1diff) / x1diff * y1diff);
                        }

                        float ndp1 = ip1.Y - y1diffTemp;
                        ndp1 = ndp1 * ndp1;

                        if (ndp1 <= dp1)
                        {
                            dp1 = ndp1;

                            if (point1X == point2X)
                            {
                                xy.X = point1X;
                                returnPoint.X = _p1x;
                            }
                            else
                            {
                                returnPoint.X = _p1x;
                            }

                            if (point1Y == point2Y)
                            {
                                xy.Y = point1Y;
                                returnPoint.Y = temp1.Y;
                            }
                            else
                            {
                                returnPoint.Y = y1diffTemp;
                            }

                            float length1 = MathRoutines.DistanceOfPoints(temp1, returnPoint);
                            float length2 = MathRoutines.DistanceOfPoints(temp2, returnPoint);

                            float sum = length1 + length2;
                            // Relative position along the piece, e.g. lengths 2 and 6 give 0.25;
                            // firstp1 tells whether the hit lies nearer the first end.
                            tempLegendSq = length1 / sum;

                            firstp1 = length1 < length2;
                        }

                        x1 = _p1x;
                    }
                }
            }

            // A hit better than the incoming dp1 is converted back from pixels to axis values.
            if (dp1 < orig_p1)
            {
                xAxis.CoordToValuePx((int)returnPoint.X, out double tempX, false);
                xy.X = tempX;
                yAxis.CoordToValue(returnPoint.Y, out double tempY);
                xy.Y = tempY;
            }

            return x1;
        }

        #region CHECK METHODS

        #endregion

        // CheckXAxisRenderingRequirements (CoordOfPointIsInRange; FreeformPointLineSeries calls it).
        /// <summary>
        /// Checks is the render call ok to be started.
        /// </summary>
        /// <param name="x">X pixel coordinate.</param>
        /// <param name="dataCount">Amount of data points.</param>
        /// <param name="advise">Warnings to the user about bad values.</param>
        /// <returns>False if rendering has not met the correct conditions.</returns>
        internal bool CheckXAxisRenderingRequirements(float x, int dataCount, DataBreakingOptions advise, bool Disregarding_requirements = false)
        {
            // Checks run in a fixed order and stop at the first failure: chart, NaN x, axes, data
            // count, then scale breaks. Each failure except the first and the last reports a chart
            // message.
            if (chart == null)
            {
                return false;
            }

            if (Disregarding_requirements == false && ChartTools.IsNaN(x))
            {
                chart.ReportChartMessage(MessageSeverity.Warning, MessageType.RequirementsNotMet, this, "", "", false, null);
                return false;
            }

            if (xAxis == null || yAxis == null)
            {
                chart.ReportChartMessage(MessageSeverity.Warning, MessageType.NullReference, this, "Not assigned axis x or y or both.", "", false, null);
                return false;
            }

            if (dataCount < 1)
            {
                // An empty series reports only Information, not a warning.
                chart.ReportChartMessage(MessageSeverity.Information, MessageType.RequirementsNotMet, this, "", "", false, null);
                return false;
            }

            // The scale-break test and the NaN test are skipped when Disregarding_requirements is
            // true.
            if (Disregarding_requirements == false && xAxis.HasScales())
            {
                xAxis.CoordToValuePx(MathRoutines.RoundToInt(x), out double memory1, false); // CoordToValueWithBreaks' body (AxisX has no 1-arg form)

                // Checks results.
                if (xAxis.GetScaleBreakByAxisValue(memory1) != null && m_bContinuousOverScaleBreak == false)
                {
                    // An x that falls inside a scale break is rejected, without a message, unless
                    // the series draws continuously over breaks.
                    return false;
                }
            }

            return true;
        }

        #region Structures

        /// <summary>
        /// Anchors of collision line segments uses.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct AvoidanceResults
        {
            /// <summary>
            /// The segment ends and whether each lies inside the rectangle last tested; passed by
            /// ref, so PrepareLineChangesByClipRect updates the flags for the callers.
            /// </summary>
            public PointFloat p1;
            public PointFloat p2;
            public bool p1Inside;
            public bool p2Inside;
        }

        #endregion
    }
}

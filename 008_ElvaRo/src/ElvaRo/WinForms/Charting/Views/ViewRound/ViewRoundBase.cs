using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.SeriesPolar;
using ElvaRo.WinForms.Charting.SeriesRound;
using ElvaRo.WinForms.Charting.SeriesSmith;
using ElvaRo.WinForms.Charting.Titles;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Forms;
using RDPointFloat = ElvaRo.RenderingDefinitions.PointFloat;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;
using FreeDrawDataReason = ElvaRo.Common.InternalEnums.FreeDrawDataReason;

namespace ElvaRo.WinForms.Charting.Views.ViewRound
{
    /// <summary>
    /// Abstract base: a subclass must supply the legend box, data bounds, nearest-marker searches,
    /// the series, annotation and marker enumerations, the radius calculation and the zoom and pan
    /// options. The class is serializable. Render-time fields are marked NonSerialized and are
    /// rebuilt in OnDeserialized.
    /// </summary>
    [Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[Description("Base class for Smith -and Polar views.")]
	public abstract class ViewRoundBase : View2D
	{
		// Hooks that the subclasses override; the base does nothing.
		internal virtual void SetViewAxisInitialized() { }
		/// <summary>
		/// The base reports no size change. Whether one happened is left to an override.
		/// </summary>
		internal virtual bool CheckSizeChange() { return false; }
		// The marker update (ViewSmithBase's override recalculates the positions, then calls this) ends by clearing the flag that
		// AxisLayoutDirty reports (= ClearAxisLayoutDirty).
		internal virtual void UpdateEventMarkers() { ClearAxisLayoutDirty(); }

		/// <summary>
		/// The unit-circle point shown at the middle of the margin area (see UCToScreenInternal).
		/// It is (0,0) after InitializeZoom, it is owned and disposed by this view, and a property
		/// change whose member is this object is handled as a view change in ExecPropertyChanged.
		/// </summary>
		internal PointUnitCircle m_pucZoomCenter;
		internal bool m_bLoading = false; // a loading flag that SettbMarginBorder never tests

		/// <summary>
		/// Magnification, starting at 1.0. SetZoom stores the absolute value of what it accepts, so
		/// a requested -2 is kept as 2.
		/// </summary>
		internal double m_dZoomScale = 1.0;

		/// <summary>
		/// Smaller side of the margins rectangle. It is NaN until GetMarginMinimum runs in
		/// Construct, CalcMarginEffects or OnDeserialized. ZoomToLabelsArea divides by it and
		/// CalcRadius multiplies by it.
		/// </summary>
		[NonSerialized]
		internal float m_fMinDrawDimension = float.NaN;

		/// <summary>
		/// Read by Diameter and GetChartDiameterAndCenter. Nothing in this class writes it, and it
		/// is reset to 0 after deserialization.
		/// </summary>
		[NonSerialized]
		internal double m_dDiameter;

		/// <summary>
		/// PositionOverGraph compares squared pixel distances against this value. While it is 0, as
		/// right after deserialization, no point counts as over the graph, because a squared
		/// distance is never below 0.
		/// </summary>
		[NonSerialized]
		internal double m_dMarkerZoneRadius;

		/// <summary>
		/// GetGraphCircle halves this value to get the outer circle radius in pixels.
		/// </summary>
		[NonSerialized]
		internal double m_dCircleDiameter;

		/// <summary>
		/// Pixels per unit-circle unit. Example: with center point (200,150) and a factor of 100,
		/// the screen point (300,150) maps to unit-circle (1,0), and (200,50) maps to (0,1),
		/// because screen Y is divided by the negated factor.
		/// </summary>
		[NonSerialized]
		internal float m_fScreenToUnitCircle;

		/// <summary>
		/// Screen position of the unit-circle origin. It starts as (NaN,NaN) and is derived from
		/// m_pucZoomCenter in HandleViewChanged, CalcMarginEffects and ZoomCenterChanged. Changes
		/// go through SetCenterPoint so that the circle cache is invalidated.
		/// </summary>
		[NonSerialized]
		private RDPointFloat m_pfCenter = new RDPointFloat(float.NaN, float.NaN);

		/// <summary>
		/// Mouse position when a pan button went down. The move handler subtracts it from the
		/// current position to get the drag offset.
		/// </summary>
		[NonSerialized]
		internal RDPointFloat m_pfPanMouseDown;

		/// <summary>
		/// Center point captured when a pan starts. The new origin position is this value plus the
		/// drag offset, which ScreenToUCInternal turns back into a zoom center.
		/// </summary>
		[NonSerialized]
		internal RDPointFloat m_pfPanMCenterDown;

		/// <summary>
		/// Set once a drag passes m_iMousePanThreshold on either axis. From then on every move
		/// pans, even below the threshold, until StartPan or a button up in the amwmd state clears
		/// it.
		/// </summary>
		[NonSerialized]
		private bool m_bPanStarted;

		/// <summary>
		/// Pixel corner where a rectangle zoom drag began, taken from m_Chart.lmtfd on button down.
		/// </summary>
		[NonSerialized]
		private PointInt m_piStart;

		/// <summary>
		/// Latest pixel corner of a rectangle zoom drag. It is updated on each move while anabi is
		/// trkou.anabk.
		/// </summary>
		[NonSerialized]
		private PointInt m_piStop;

		/// <summary>
		/// Zoom back history. Each rectangle zoom that is not a pop pushes the center and scale
		/// reached afterwards. The capacity of 10 is only the initial size, because Stack grows as
		/// needed.
		/// </summary>
		[NonSerialized]
		private Stack<BackHistoryItem> m_stackBackHistory = new Stack<BackHistoryItem>(10);

		/// <summary>
		/// Disposed and emptied in FreeDrawData, and set to null in Dispose.
		/// </summary>
		[NonSerialized]
		internal List<RenderPrimitive> m_vecPlotAreaPrimitives = new List<RenderPrimitive>();

		/// <summary>
		/// Guards Construct against a second run. It is serialized, so a deserialized instance
		/// still reads true.
		/// </summary>
		private bool m_bConstructed;

		/// <summary>
		/// Item count last seen by ChangeParentChartNode. When the count changes there, axis
		/// records and legend icons are freed.
		/// </summary>
		[NonSerialized]
		private int m_iItemCount;

		/// <summary>
		/// Raised when any AxisRoundBase reports a change through ExecPropertyChanged, and cleared
		/// through ClearAxisLayoutDirty.
		/// </summary>
		[NonSerialized]
		private bool m_bAxisLayoutDirty = true;

		/// <summary>
		/// Raised by HandleViewChanged and cleared by ClearZoomScaleDirty. The ZoomScale setter,
		/// the Apply methods and ZoomTo test it to decide whether to notify the chart.
		/// </summary>
		[NonSerialized]
		internal bool m_bViewDirty = true;

		/// <summary>
		/// Raised by every accepted SetZoom and cleared by ClearZoomScaleDirty. Unlike the other
		/// dirty flags, it is serialized.
		/// </summary>
		internal bool m_bZoomScaleDirty = true;

		/// <summary>
		/// Set by SetSizingDirty and consumed once by ProcessSizingDirty. HandleViewChanged also
		/// clears it, so a view change that is already handled does not run again for a pending
		/// resize.
		/// </summary>
		private bool m_bSizingDirty;

		/// <summary>
		/// Replaced through SetLegendBox, which disposes the previous box. The box is disposed in
		/// Dispose.
		/// </summary>
		internal LegendBoxRound m_legendBox;

		/// <summary>
		/// When true, GetGraphCircle rebuilds m_circlePrimitive. SetCenterPoint, HandleViewChanged,
		/// SetCircleDirty and deserialization raise it.
		/// </summary>
		[NonSerialized]
		internal bool m_bCircleDirty = true;

		/// <summary>
		/// The device handlers walk these items from the last one to the first, so the most
		/// recently added title gets the first chance at an event.
		/// </summary>
		[NonSerialized]
		internal List<TitleRenderItem> m_vecTitleItems;

		/// <summary>
		/// Walked in reverse like m_vecTitleItems. Only entries whose m_titleRelated is set take
		/// part in device handling.
		/// </summary>
		[NonSerialized]
		internal List<TitleRenderItem> m_vecElementItems;

		/// <summary>
		/// Circle cached by GetGraphCircle. It is passed back by ref to MakeCircleSectorDrawData
		/// and freed in FreeDrawData.
		/// </summary>
		[NonSerialized]
		private ElvaRo.RenderingEngine.DrawData m_circlePrimitive;

		/// <summary>
		/// The series that owned the winning marker in the last FindNearestMarker call that found
		/// one. A search that finds nothing leaves it unchanged.
		/// </summary>
		internal SeriesBaseRound seriesFound;

		[Category("Chart")]
		[Description("Current zooming level.")]
		public double ZoomScale
		{
			get
			{
				return m_dZoomScale;
			}
			// Equal values are ignored. Otherwise SetZoom fires the zoom events and may be vetoed.
			// Example: setting -2 while the scale is 2 passes the first test, SetZoom stores 2
			// again and still returns true, so HandleViewChanged runs. The notification is sent
			// whenever the view is dirty, including from an earlier change.
			set
			{
                if (m_dZoomScale != value)
                {
					if (SetZoom(value))
					{
						HandleViewChanged();
					}
					if (m_bViewDirty)
					{
						ExecPropertyChanged(this, this, 0u, null);
					}
				}
			}
		}

		[Description("Automatically size margins based on LegendBox position and size.")]
		public bool AutoSizeMargins
		{
			get { return m_bAutoSizeMargins; }
			// The chart is notified on every set. The 1024 flag, which in ExecPropertyChanged
			// frees legend icons, axis records and annotations and unscreens the axes, is sent
			// only when the value actually changes.
			set
			{
				uint changedProperties = 0u;
                if (value != m_bAutoSizeMargins)
                {
					m_bAutoSizeMargins = value;
					HandleMarginsChanged();
					changedProperties = 1024u;
				}
				ExecPropertyChanged(this, this, changedProperties, "");
			}
		}

		[Category("Chart")]
		[Description("Border.")]
		public ThinBorder Border
		{
			get
			{
				return m_tbMarginBorder;
			}
			// ConnectBorder disposes the previous border unless it is the same instance, and
			// reparents the new one.
			set
			{
                ConnectBorder(value);
				ExecPropertyChanged(this, this, 0u, "");
			}
		}

		/// <summary>
		/// The backing delegate fields are NonSerialized, so handlers are not written out with the
		/// view. Setting Cancel in the event arguments vetoes the zoom in SetZoom.
		/// </summary>
		[field: NonSerialized]
		[Category("Chart")]
		[Description("Zooming is about to start.")]
		public event BeforeZoomingEventHandler BeforeZooming;

		/// <summary>
		/// Raised after SetZoom stores an accepted scale. It carries the old scale and the new one.
		/// </summary>
		[field: NonSerialized]
		[Category("Chart")]
		[Description("Zooming has ended.")]
		public event ZoomedEventHandler Zoomed;

		/// <summary>
		/// Setting Cancel vetoes the center change in SetZoomCenter. Both points passed are copies,
		/// not the view's own center object.
		/// </summary>
		[field: NonSerialized]
		[Category("Chart")]
		[Description("Panning is about to start.")]
		public event BeforePanningEventHandler BeforePanning;

		/// <summary>
		/// Raised after SetZoomCenter stores a new center, unless the call was made with emitEvents
		/// false, as in a pop from the zoom history.
		/// </summary>
		[field: NonSerialized]
		[Category("Chart")]
		[Description("Panning has ended.")]
		public event PannedEventHandler Panned;

		/// <summary>
		/// Called from Construct, which runs inside the base constructors, so an override executes
		/// before the subclass constructor body does.
		/// </summary>
		protected abstract void CreateLegendBox();

		/// <summary>
		/// ZoomToData widens these bounds to the control aspect ratio around their center and zooms
		/// to them.
		/// </summary>
		protected abstract RectangleXYF GetDataBounds();

		/// <summary>
		/// FindNearestMarker calls this for each snapping series and keeps the result whose
		/// minLength is smallest.
		/// </summary>
		internal abstract RDPointFloat GetNearestMarker(RDPointFloat p, SeriesBaseRound fs, out double minLength);

		internal abstract int GetNearestUCPointInScreenCoords(RDPointFloat location, SeriesBaseRound fs, out double minLength, out double minLengthMP, out double minLengthCP);

		internal abstract IEnumerator enumSeries();

		/// <summary>
		/// Device handlers ask with excludeTitleAndAxes true. Freeing, reparenting and disposing
		/// ask with false.
		/// </summary>
		internal abstract GridList<AnnotationRound> GetAnnotations(bool excludeTitleAndAxes = false);

		internal abstract List<RoundItemBase> GetSeriesPalAndTitle();

		/// <summary>
		/// Device handlers ask with includeTitleAndAxes true, while freeing and reparenting use
		/// false. FreeMarkersDrawData and ChangeParentChartNode accept a null enumerator.
		/// </summary>
		internal abstract IEnumerator<RoundEventMarkerBase> GetEventMarkers(bool includeTitleAndAxes = false);

		/// <summary>
		/// ZoomToLabelsArea uses the returned pixel radius to turn a pixel offset into unit-circle
		/// units.
		/// </summary>
		protected abstract double CalcRadius(double zoomFactor);

		/// <summary>
		/// Zoom, WheelScrolled and FreeZoomDrawData check the result for null, while the button and
		/// move handlers use it directly.
		/// </summary>
		internal abstract ZoomPanOptionsRound GetZoomPanOptionsView();

        static ViewRoundBase()
        {
        }

        /// <summary>
        /// Both constructors end in Construct. This overload has no parent chart, so Construct
        /// neither subscribes to engine changes nor takes the chart's size.
        /// </summary>
        internal ViewRoundBase()
        {
            Construct();
        }

        internal ViewRoundBase(LightningChart parent) : base(parent)
        {
            Construct();
        }

        /// <summary>
        /// The order matters. The zoom center must exist before InitializeZoom, and the control
        /// size must be set before GetMarginMinimum reads the margins rectangle.
        /// </summary>
        protected virtual void Construct()
        {
            // A second run would subscribe to RenderingEngineChanged twice and replace owned
            // objects without disposing them, so it throws instead.
            if (m_bConstructed)
            {
                throw new Exception(StringTable.GetString(5038));
            }
            if (m_Chart != null)
            {
                // A rendering engine change calls HandleViewChanged. Dispose removes this
                // subscription, and ChangeParentChartNode moves it to a new chart.
                m_Chart.RenderingEngineChanged += OnRenderingEngineChanged;
            }
            m_pucZoomCenter = new PointUnitCircle(0.0, 0.0, this);
            // WinForms Padding takes left, top, right, bottom, so the top margin is 30 pixels and
            // the other sides are 10.
            Margins = new Padding(10, 30, 10, 10);
            CreateGraphFill();
            CreateLegendBox();
            CreateZoomPanOptions();
            if (m_Chart != null)
            {
                // Uses the chart's lmtct and lmtcs as width and height. ChangeParentChartNode does
                // the same when a parentless view receives its first chart.
                SetControlSize(m_Chart.lmtct, m_Chart.lmtcs);
            }
            else
            {
                // Without a chart, a 100 by 100 size lets the margin rectangle and the minimum
                // dimension be computed.
                SetControlSize(100, 100);
            }
            m_fMinDrawDimension = GetMarginMinimum();
            // Events are suppressed during construction. With no chart, InitializeZoom returns
            // false and leaves the center and scale as they are.
            InitializeZoom(true);
            m_vecTitleItems = new List<TitleRenderItem>(10);
            m_vecElementItems = new List<TitleRenderItem>(10);
            m_bConstructed = true;
            CreatetbMarginBorder();
        }

        /// <summary>
        /// The border is disposed only when it is replaced by a different instance. A null border
        /// is recreated only while m_bLoading is set.
        /// </summary>
        private void ConnectBorder(ThinBorder src)
        {
            if (m_tbMarginBorder != null && m_tbMarginBorder != src)
            {
                m_tbMarginBorder.Dispose();
            }
            m_tbMarginBorder = src;
            if (m_tbMarginBorder != null)
            {
                m_tbMarginBorder.ChangeParentChartNode(this);
            }
            else if (m_bLoading)
            {
                CreatetbMarginBorder();
            }
        }

        protected virtual void CreatetbMarginBorder()
        {
            m_tbMarginBorder = new ThinBorder(this, false);
        }

        /// <summary>
        /// Disposes any earlier fill, then builds one with the default graph background colors and
        /// a radial gradient.
        /// </summary>
        private void CreateGraphFill()
        {
            if (m_fillGraph != null)
            {
                m_fillGraph.Dispose();
            }
            m_fillGraph = new Fill(this);
            ChartTools.AssignColorUI(ref m_fillGraph.m_colorUI, DefaultColors.GraphBackground, ref m_fillGraph.m_color);
            ChartTools.AssignColorUI(ref m_fillGraph.m_colorGradientUI, DefaultColors.GraphBackgroundGradient, ref m_fillGraph.m_colorGradient);
            m_fillGraph.m_enumGradientFillType = GradientFill.Radial;
        }

        /// <summary>
        /// When disposing, draw data is freed before the owned children are disposed. The
        /// references are set to null on both paths before the base runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                FreeDrawData();
                // Unsubscribes only from a chart that ChartExtensions.IsValid accepts, mirroring
                // the check used when subscribing in ChangeParentChartNode.
                if (ChartExtensions.IsValid(m_Chart, false))
                {
                    m_Chart.RenderingEngineChanged -= OnRenderingEngineChanged;
                }
                foreach (AnnotationRound annotation in GetAnnotations(false))
                {
                    annotation.Dispose();
                }
                if (m_vecTitleItems != null)
                {
                    ExtensionsClass.DisposeAllAndClear(m_vecTitleItems);
                }
                if (m_vecElementItems != null)
                {
                    ExtensionsClass.DisposeAllAndClear(m_vecElementItems);
                }
                if (m_legendBox != null)
                {
                    m_legendBox.Dispose();
                }
                if (m_tbMarginBorder != null)
                {
                    m_tbMarginBorder.Dispose();
                }
                if (m_pucZoomCenter != null)
                {
                    m_pucZoomCenter.Dispose();
                }
                ExtensionsClass.DisposeAllAndClear(m_vecPlotAreaPrimitives);
            }
            m_tbMarginBorder = null;
            m_vecElementItems = null;
            m_vecTitleItems = null;
            m_legendBox = null;
            m_vecPlotAreaPrimitives = null;
            m_circlePrimitive = null;
            m_pucZoomCenter = null;
            base.Dispose(disposing);
        }

        // The reason the next FreeDrawData passes to the annotations (m_freeDrawDataReason).
        [NonSerialized] internal FreeDrawDataReason m_layersToClear;

        /// <summary>
        /// The reason stays in m_layersToClear, so later FreeDrawData calls pass it to the
        /// annotations as well, not just this one.
        /// </summary>
        internal void SetLayersToClear(FreeDrawDataReason value)
        {
            m_layersToClear = value;
            FreeDrawData();
        }

        /// <summary>
        /// Drops every cached render object: markers, zoom fills, annotations, legend box, graph
        /// fill brushes, the circle and the plot-area primitives. Setting m_circlePrimitive to null
        /// makes GetGraphCircle rebuild even when m_bCircleDirty is false.
        /// </summary>
        internal override void FreeDrawData()
        {
            FreeMarkersDrawData(false);
            FreeZoomDrawData();
            FreeAnnotationsDrawData(m_layersToClear);
            if (m_legendBox != null)
            {
                m_legendBox.FreeDrawData();
            }
            if (m_fillGraph != null)
            {
                m_fillGraph.DisposeBrushes();
            }
            ChartExtensions.SafeDispose(m_circlePrimitive);
            m_circlePrimitive = null;
            ExtensionsClass.DisposeAllAndClear(m_vecPlotAreaPrimitives);
            base.FreeDrawData();
        }

        /// <summary>
        /// Each marker frees its own data. creatingDeviceOrDisposing is passed through unchanged.
        /// </summary>
        public virtual void FreeMarkersDrawData(bool creatingDeviceOrDisposing = false)
        {
            IEnumerator<RoundEventMarkerBase> enumMarkers = GetEventMarkers(false);
            while (enumMarkers != null && enumMarkers.MoveNext())
            {
                enumMarkers.Current.FreeDrawData(creatingDeviceOrDisposing);
            }
        }

        internal void FreeAnnotationsDrawData(FreeDrawDataReason layersToClear = FreeDrawDataReason.PropertyChanged)
        {
            GridList<AnnotationRound> annlist = GetAnnotations(false);
            if (annlist != null)
            {
                foreach (AnnotationRound annotation in annlist)
                {
                    annotation.FreeDrawData(layersToClear);
                }
            }
        }

        /// <summary>
        /// Frees the draw data of every series, palette and title item that GetSeriesPalAndTitle
        /// returns.
        /// </summary>
        internal override void FreeAxisRecs(bool creatingDeviceOrDisposing = false)
        {
            foreach (RoundItemBase item in GetSeriesPalAndTitle())
            {
                item.FreeDrawData(creatingDeviceOrDisposing);
            }
        }

        /// <summary>
        /// After the base handling, each item also drops its legend box data, because the layout of
        /// the legend entries changed.
        /// </summary>
        internal override void HandleItemsLayoutChanged()
        {
            base.HandleItemsLayoutChanged();
            foreach (RoundItemBase item in GetSeriesPalAndTitle())
            {
                item.FreeDrawLegendBoxData();
            }
        }

        /// <summary>
        /// Disposes the brushes of both zoom rectangle fills before the base frees the rest of the
        /// zoom draw data.
        /// </summary>
        protected override void FreeZoomDrawData()
        {
            ZoomPanOptionsRound zpo = GetZoomPanOptionsView();
            if (zpo != null)
            {
                if (zpo.ZoomOutRectFill != null)
                {
                    zpo.ZoomOutRectFill.DisposeBrushes();
                }
                if (zpo.ZoomRectFill != null)
                {
                    zpo.ZoomRectFill.DisposeBrushes();
                }
            }
            base.FreeZoomDrawData();
        }

        /// <summary>
        /// Reparents this view and then every child (markers, annotations, legend box, series
        /// items) to this view, returning true when any step reports a change.
        /// </summary>
        internal override bool ChangeParentChartNode(IChartNodeInt newParent)
        {
            // Computed before the base call changes m_Chart. After that call, a null old chart can
            // no longer be told apart from a new one.
            bool bFirstParent = newParent != null && m_Chart == null;
            if (ChartExtensions.IsValid(m_Chart, false))
            {
                // Unsubscribing from the old chart before the base call and subscribing to the new
                // one afterwards leaves one subscription after a chart switch.
                m_Chart.RenderingEngineChanged -= OnRenderingEngineChanged;
            }
            bool bReturn = base.ChangeParentChartNode(newParent);
            if (ChartExtensions.IsValid(m_Chart, false))
            {
                m_Chart.RenderingEngineChanged += OnRenderingEngineChanged;
                if (bFirstParent)
                {
                    SetControlSize(m_Chart.lmtct, m_Chart.lmtcs);
                }
            }
            IEnumerator<RoundEventMarkerBase> enumMarkers = GetEventMarkers(false);
            if (enumMarkers != null)
            {
                while (enumMarkers.MoveNext())
                {
                    if (enumMarkers.Current != null)
                    {
                        bReturn |= enumMarkers.Current.ChangeParentChartNode(this);
                    }
                }
            }
            GridList<AnnotationRound> annlist = GetAnnotations(false);
            if (annlist != null)
            {
                foreach (AnnotationRound annotation in annlist)
                {
                    if (annotation != null)
                    {
                        bReturn |= annotation.ChangeParentChartNode(this);
                    }
                }
            }
            if (m_legendBox != null)
            {
                bReturn |= m_legendBox.ChangeParentChartNode(this);
            }
            List<RoundItemBase> seriesPAT = GetSeriesPalAndTitle();
            int count = seriesPAT.Count;
            // Example: two series become three, so the count differs, axis records are freed,
            // legend icons are freed when the box is visible, and 3 is stored for the next
            // comparison.
            if (count != m_iItemCount)
            {
                FreeAxisRecs(false);
                if (m_legendBox != null && m_legendBox.m_bVisible)
                {
                    FreeAllLegendBoxIconData();
                }
                m_iItemCount = count;
            }
            foreach (RoundItemBase seriesorPal in seriesPAT)
            {
                bReturn |= seriesorPal.ChangeParentChartNode(this);
            }
            return bReturn;
        }

        /// <summary>
        /// Binary deserialization runs neither constructors nor field initializers, so each
        /// NonSerialized field comes back as its default value. This method restores the starting
        /// values: NaN center, new lists and stack, all dirty flags raised.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            m_fMinDrawDimension = float.NaN;
            m_dDiameter = 0.0;
            m_dMarkerZoneRadius = 0.0;
            m_dCircleDiameter = 0.0;
            m_fScreenToUnitCircle = 0f;
            m_pfCenter = new RDPointFloat(float.NaN, float.NaN);
            m_pfPanMouseDown = default(RDPointFloat);
            m_pfPanMCenterDown = default(RDPointFloat);
            m_bPanStarted = false;
            m_piStart = default(PointInt);
            m_piStop = default(PointInt);
            m_stackBackHistory = new Stack<BackHistoryItem>(10);
            m_vecPlotAreaPrimitives = new List<RenderPrimitive>();
            m_iItemCount = 0;
            m_bAxisLayoutDirty = true;
            m_bViewDirty = true;
            m_bCircleDirty = true;
            m_vecTitleItems = new List<TitleRenderItem>(10);
            m_vecElementItems = new List<TitleRenderItem>(10);
            m_circlePrimitive = null;
            // Recomputed from the deserialized margins, replacing the NaN set at the top of this
            // method.
            m_fMinDrawDimension = GetMarginMinimum();
        }

        internal RDPointFloat CenterPoint
        {
            get { return m_pfCenter; }
            private set { SetCenterPoint(value); }
        }

        /// <summary>
        /// Only a real change raises m_bCircleDirty, so repeated calls with the same point keep the
        /// cached circle.
        /// </summary>
        internal void SetCenterPoint(RDPointFloat value)
        {
            if (m_pfCenter != value)
            {
                m_bCircleDirty = true;
                m_pfCenter = value;
            }
        }

        /// <summary>
        /// Returns true when the center was stored. With emitEvents false, any different center is
        /// stored without BeforePanning or Panned. A veto returns false and Panned is not raised.
        /// </summary>
        protected virtual bool SetZoomCenter(PointUnitCircle newCenter, bool emitEvents = true)
        {
            // A copy of the center, so Panned can report the old value after SetValues updates
            // m_pucZoomCenter.
            PointUnitCircle oldCenter = new PointUnitCircle(m_pucZoomCenter.X, m_pucZoomCenter.Y);
            if (oldCenter == newCenter)
            {
                return false;
            }
            bool bSucceedToSet = true;
            if (emitEvents)
            {
                bSucceedToSet = !FireBeforePanningEvent(newCenter);
            }
            if (bSucceedToSet)
            {
                m_pucZoomCenter.SetValues(newCenter);
            }
            if (emitEvents && bSucceedToSet)
            {
                FirePannedEvent(oldCenter);
            }
            return bSucceedToSet;
        }

        /// <summary>
        /// Returns false without events when the scale is unchanged. BeforeZooming sees the
        /// requested value, sign included, as a float, while the stored scale is its absolute
        /// value. Zoomed then reports the previous scale.
        /// </summary>
        internal bool SetZoom(double newScale, bool emitEvents = true)
        {
            if (newScale == m_dZoomScale)
            {
                return false;
            }
            double oldScale = m_dZoomScale;
            bool bSucceedToSet = true;
            if (emitEvents)
            {
                bSucceedToSet = !FireBeforeZoomingEvent((float)newScale);
            }
            if (bSucceedToSet)
            {
                if (newScale < 0.0)
                {
                    newScale = 0.0 - newScale;
                }
                m_dZoomScale = newScale;
                m_bZoomScaleDirty = true;
            }
            if (emitEvents && bSucceedToSet)
            {
                FireAfterZoomingEvent((float)oldScale);
            }
            return bSucceedToSet;
        }

        /// <summary>
        /// Inverse of UCToScreenInternal. Given a screen position for the unit-circle origin, it
        /// returns the zoom center that places the origin there. Example: with the margins center
        /// at (200,150) and 100 pixels per unit, an origin at (150,200) gives (200-150,
        /// 150-200)/100 = (0.5,-0.5), and Y is negated to (0.5,0.5).
        /// </summary>
        private PointUnitCircle ScreenToUCInternal(RDPointFloat pf)
        {
            RDPointFloat ret = (ptMarginsRectCenter - pf) / m_fScreenToUnitCircle;
            return new PointUnitCircle(ret.X, 0.0 - ret.Y);
        }

        /// <summary>
        /// Gives the screen position of the unit-circle origin when the point pucvalue sits at the
        /// margins center. Example: with the margins center at (200,150), a factor of 100 and a
        /// zoom center of (0.5,0.5), the origin lands at (200-50, 150+50) = (150,200).
        /// </summary>
        private RDPointFloat UCToScreenInternal(PointUnitCircle pucvalue)
        {
            RDPointFloat t1 = ptMarginsRectCenter;
            RDPointFloat t2 = new RDPointFloat((float)pucvalue.X, (float)(0.0 - pucvalue.Y));
            return t1 - t2 * m_fScreenToUnitCircle;
        }

        private void OnRenderingEngineChanged(RendererDeviceType deviceType, RenderDeviceInfo deviceInfo, LightningChart chart, DateTime time)
        {
            HandleViewChanged();
        }

        internal float Diameter
        {
            get { return (float)m_dDiameter; }
        }

        /// <summary>
        /// m_Chart.lmtgx is raised under m_renderingStateLock for the length of the zoom.
        /// ApplyZoomFactor, ApplyZoomScale and ZoomTo call CheckNonActivatedHandling only when it
        /// is 0, so nested calls made from here skip that call.
        /// </summary>
        internal void ZoomSuspended(int startX, int startY, int stopX, int stopY)
        {
            lock (m_Chart.m_renderingStateLock)
            {
                m_Chart.lmtgx++;
            }
            Zoom(startX, startY, stopX, stopY);
            lock (m_Chart.m_renderingStateLock)
            {
                m_Chart.lmtgx--;
            }
        }

        /// <summary>
        /// Picks a new zoom center so that the cursor point keeps its relative place in the
        /// shrunken area. Example: control 800x600, margins rectangle at (0,0) of the same size,
        /// cursor at (600,300), factor 2. Relative (0.75,0.5), zoomed size (400,300), offset
        /// (300,150), center (300,150)+(200,150) = (500,300).
        /// </summary>
        internal void HandleWheelZoom(PointInt zoomCenterCoord, double zoomFactor)
        {
            if (m_Chart == null)
            {
                return;
            }
            // Factors with a magnitude below 0.001 become 0.001, which also turns small negative
            // factors positive. This keeps the division that follows finite.
            if (Math.Abs(zoomFactor) < 0.001)
            {
                zoomFactor = 0.001;
            }
            RDPointFloat graphSize = ControlSize;
            RDPointFloat point = new RDPointFloat(zoomCenterCoord.X, zoomCenterCoord.Y);
            RDPointFloat relative = point / graphSize;
            RDPointFloat zoomedSize = graphSize / (float)zoomFactor;
            RDPointFloat offset = relative * zoomedSize;
            RDPointFloat centerCoord = point - offset + ChartExtensions.TopLeft(MarginsRect) / graphSize * zoomedSize + ChartExtensions.SizeAsPoint(MarginsRect) / graphSize * zoomedSize / 2f;
            // Converted without DIP scaling, because the geometry above is already in device
            // pixels.
            PointUnitCircle zoomCenter = CoordsToUCValueInternal(centerCoord, false);
            ApplyZoomFactor(zoomCenter, zoomFactor);
        }

        /// <summary>
        /// Runs both setters inside the lmtgx bracket and applies the view change once. The result
        /// of the zoom is the current scale multiplied by zoomFactor.
        /// </summary>
        private void ApplyZoomFactor(PointUnitCircle zoomCenter, double zoomFactor)
        {
            if (m_pucZoomCenter != zoomCenter || zoomFactor != m_dZoomScale)
            {
                lock (m_Chart.m_renderingStateLock)
                {
                    m_Chart.lmtgx++;
                }
                // The single | makes both setters run even when the first one returns true, so a
                // center change never hides a scale change.
                if (SetZoomCenter(zoomCenter) | SetZoom(m_dZoomScale * zoomFactor))
                {
                    HandleViewChanged();
                }
                lock (m_Chart.m_renderingStateLock)
                {
                    m_Chart.lmtgx--;
                }
            }
            // Runs even when nothing changed, so a view that was already dirty still reaches
            // CheckNonActivatedHandling once the outer bracket is closed.
            if (m_Chart.lmtgx == 0 && m_bViewDirty)
            {
                m_Chart.CheckNonActivatedHandling();
            }
        }

        /// <summary>
        /// Same cursor-anchored geometry as HandleWheelZoom, but zoomScale is then applied as the
        /// absolute scale rather than multiplied with the current one.
        /// </summary>
        internal void HandleZoomToScale(PointInt zoomCenterCoord, double zoomScale)
        {
            if (m_Chart == null)
            {
                return;
            }
            if (Math.Abs(zoomScale) < 0.001)
            {
                zoomScale = 0.001;
            }
            RDPointFloat graphSize = ControlSize;
            RDPointFloat point = new RDPointFloat(zoomCenterCoord.X, zoomCenterCoord.Y);
            RDPointFloat relative = point / graphSize;
            RDPointFloat zoomedSize = graphSize / (float)zoomScale;
            RDPointFloat offset = relative * zoomedSize;
            RDPointFloat centerCoord = point - offset + ChartExtensions.TopLeft(MarginsRect) / graphSize * zoomedSize + ChartExtensions.SizeAsPoint(MarginsRect) / graphSize * zoomedSize / 2f;
            PointUnitCircle zoomCenter = CoordsToUCValueInternal(centerCoord, false);
            ApplyZoomScale(zoomCenter, zoomScale);
        }

        private void ApplyZoomScale(PointUnitCircle zoomCenter, double zoomScale)
        {
            if (m_pucZoomCenter != zoomCenter || zoomScale != m_dZoomScale)
            {
                lock (m_Chart.m_renderingStateLock)
                {
                    m_Chart.lmtgx++;
                }
                if (SetZoomCenter(zoomCenter) | SetZoom(zoomScale))
                {
                    HandleViewChanged();
                }
                lock (m_Chart.m_renderingStateLock)
                {
                    m_Chart.lmtgx--;
                }
            }
            if (m_Chart.lmtgx == 0 && m_bViewDirty)
            {
                m_Chart.CheckNonActivatedHandling();
            }
        }

        /// <summary>
        /// Maps a pixel rectangle to a zoom center and scale. Example: control 800x600, margins
        /// rectangle at (0,0) of the same size, rectangle (100,100,200,150), current scale 1.
        /// Center (100,100)+(100,75) = (200,175), the rectangle center. Scale |800*1/200| = 4.
        /// </summary>
        internal void ZoomTo(RectangleXYF zoomRectangle)
        {
            MathRoutines.MakeRectPositive(ref zoomRectangle);
            RDPointFloat graphSize = ControlSize;
            RDPointFloat rectSize = ChartExtensions.SizeXYFAsPoint(zoomRectangle);
            RDPointFloat centerCoord = ChartExtensions.MinCorner(zoomRectangle) + ChartExtensions.TopLeft(MarginsRect) / graphSize * rectSize + ChartExtensions.SizeAsPoint(MarginsRect) / graphSize * rectSize / 2f;
            PointUnitCircle zoomCenter = CoordsToUCValueInternal(centerCoord, false);
            // m_Chart.ibigs() and ibigt(true) bracket the two setters. The view change is applied
            // after this bracket.
            m_Chart.ibigs();
            bool bChanged = SetZoomCenter(zoomCenter) | SetZoom((float)Math.Abs(graphSize.X * m_dZoomScale / zoomRectangle.Width));
            m_Chart.ibigt(true);
            if (bChanged)
            {
                HandleViewChanged();
            }
            if (m_Chart.lmtgx == 0 && m_bViewDirty)
            {
                m_Chart.CheckNonActivatedHandling();
            }
        }

		/// <summary>
		/// Gets the diameter and center coordinates of the chart.
		/// </summary>
		/// <param name="diameter">Out parameter: the diameter of the chart.</param>
		/// <param name="centerX">Out parameter: the center X-coordinate of the chart.</param>
		/// <param name="centerY">Out parameter: the center Y-coordinate of the chart.</param>
		/// <returns>Returns true upon succesful command, false if the command execution failed.</returns>
        public bool GetChartDiameterAndCenter(out int diameter, out int centerX, out int centerY)
        {
            // The outputs are zeroed first, so callers get zeros along with false when no chart is
            // attached. Otherwise the values are truncated toward zero by the int casts.
            diameter = 0;
            centerX = 0;
            centerY = 0;
            if (m_Chart == null)
            {
                return false;
            }
            diameter = (int)m_dDiameter;
            centerX = (int)m_pfCenter.X;
            centerY = (int)m_pfCenter.Y;
            return true;
        }

		/// <summary>
		/// Zoom the chart in or out.
		/// </summary>
		/// <param name="startX">Absolute pixels in relation to the LightningChart component.</param>
		/// <param name="startY">Absolute pixels in relation to the LightningChart component.</param>
		/// <param name="stopX">Absolute pixels in relation to the LightningChart component.</param>
		/// <param name="stopY">Absolute pixels in relation to the LightningChart component.</param>
		[Description("Zoom the chart in or out.")]
        public void Zoom(int startX, int startY, int stopX, int stopY)
        {
            // Both preview draw data objects from the drag are dropped first, so the preview
            // disappears even when the zoom below is abandoned.
            if (anabd != null)
            {
                anabd.Dispose();
                anabd = null;
            }
            if (anabe != null)
            {
                anabe.Dispose();
                anabe = null;
            }
            // Holding Escape when the drag ends abandons the zoom, and nothing is pushed to the
            // history.
            if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.Escape))
            {
                return;
            }
            ZoomPanOptionsRound tmpZPO = GetZoomPanOptionsView();
            if (m_Chart == null || tmpZPO == null || tmpZPO.m_rectangleZoomingThreshold == null)
            {
                return;
            }
            bool bZoomToOrigin = false;
            bool bPushToStack = true;
            // A drag counts only when both spans exceed the threshold. Example: with threshold
            // (4,4), a drag 100 pixels wide and 3 tall is ignored.
            if (Math.Abs(startX - stopX) <= tmpZPO.m_rectangleZoomingThreshold.m_iX || Math.Abs(startY - stopY) <= tmpZPO.m_rectangleZoomingThreshold.m_iY)
            {
                return;
            }
            RectangleXYF zoomRectangle = new RectangleXYF(startX, startY, stopX - startX, stopY - startY);
            FixZoomRectangle(ref zoomRectangle);
            RightToLeftZoomActionRound rightToLeftAction = tmpZPO.m_rightToLeftZoomAction;
            // Dragging right to left selects the configured action. A left-to-right drag zooms
            // into the rectangle. A right-to-left drag with action None matches neither branch, so
            // no zoom happens, but the current state is still pushed.
            if (stopX < startX && rightToLeftAction != RightToLeftZoomActionRound.None)
            {
                if (rightToLeftAction == RightToLeftZoomActionRound.PopFromZoomStack)
                {
                    if (m_stackBackHistory.Count > 0)
                    {
                        bool popNext = true;
                        BackHistoryItem item = m_stackBackHistory.Pop();
                        // The top entry is usually the state pushed by the last zoom, which equals
                        // the current view, so one more entry is popped to go back a step. When no
                        // older entry exists, the code falls back to the labels area.
                        if (item.zoomCenter.X == m_pucZoomCenter.X && item.zoomCenter.Y == m_pucZoomCenter.Y && item.zoomLevel == (float)m_dZoomScale)
                        {
                            if (m_stackBackHistory.Count > 0)
                            {
                                item = m_stackBackHistory.Pop();
                            }
                            else
                            {
                                rightToLeftAction = RightToLeftZoomActionRound.ZoomToLabelsArea;
                                popNext = false;
                            }
                        }
                        if (popNext)
                        {
                            lock (m_Chart.m_renderingStateLock)
                            {
                                m_Chart.lmtgx++;
                            }
                            // The pop restores the center silently, while SetZoom still raises the
                            // zoom events.
                            if (SetZoomCenter(item.zoomCenter, emitEvents: false) | SetZoom(item.zoomLevel))
                            {
                                HandleViewChanged();
                            }
                            lock (m_Chart.m_renderingStateLock)
                            {
                                m_Chart.lmtgx--;
                            }
                        }
                    }
                    else
                    {
                        rightToLeftAction = RightToLeftZoomActionRound.ZoomToLabelsArea;
                    }
                    // Pops and their fallbacks never push, so going back does not refill the
                    // history.
                    bPushToStack = false;
                }
                if (rightToLeftAction == RightToLeftZoomActionRound.DefaultSettings)
                {
                    ZoomToFit(ZoomAreaRound.DefaultSettings);
                }
                if (rightToLeftAction == RightToLeftZoomActionRound.ZoomToLabelsArea)
                {
                    ZoomToLabelsArea();
                }
                else if (rightToLeftAction == RightToLeftZoomActionRound.ZoomToData)
                {
                    ZoomToData();
                }
                else if (rightToLeftAction == RightToLeftZoomActionRound.RectangleZoomIn)
                {
                    bZoomToOrigin = true;
                }
                else if (rightToLeftAction == RightToLeftZoomActionRound.ZoomOut && SetZoom((float)(m_dZoomScale * (1.0 / tmpZPO.ZoomFactor))))
                {
                    HandleViewChanged();
                }
            }
            else if (stopX > startX)
            {
                bZoomToOrigin = true;
            }
            if (bZoomToOrigin)
            {
                ZoomTo(zoomRectangle);
            }
            if (bPushToStack)
            {
                // Records the state after the zoom. The pop branch depends on this when it
                // compares the top entry with the current view.
                m_stackBackHistory.Push(new BackHistoryItem
                {
                    zoomCenter = new PointUnitCircle(m_pucZoomCenter.X, m_pucZoomCenter.Y),
                    zoomLevel = (float)m_dZoomScale
                });
            }
        }

        /// <summary>
        /// Unlike the wheel path, the point under the cursor itself becomes the new zoom center,
        /// converted through CenterPoint and optionally DIP-scaled. The scale is then multiplied by
        /// zoomFactor.
        /// </summary>
        public void ZoomByFactor(PointInt zoomCenterCoord, float zoomFactor, bool UseDIP = true)
        {
            PointUnitCircle zoomCenterUC = CoordsToUCValue(new PointFloat(zoomCenterCoord.X, zoomCenterCoord.Y), UseDIP);
            ApplyZoomFactor(zoomCenterUC, zoomFactor);
        }

		/// <summary>
		/// Zooms the chart to show all data, default settings AxisLabels area, or back to default zoom center and magnification.
		/// </summary>
		/// <param name="zoomArea">Specifies the area which this method is zooming to.</param>
        public void ZoomToFit(ZoomAreaRound zoomArea = ZoomAreaRound.Data)
        {
            switch (zoomArea)
            {
                case ZoomAreaRound.Data:
                    ZoomToData();
                    break;
                case ZoomAreaRound.LabelsArea:
                    ZoomToLabelsArea();
                    break;
                case ZoomAreaRound.DefaultSettings:
                    // Resets to center (0,0) and scale 1 with events raised, and applies the view
                    // change only when something changed.
                    if (InitializeZoom(false))
                    {
                        HandleViewChanged();
                    }
                    break;
                default:
                    // An unknown ZoomAreaRound value is reported as a warning chart message
                    // instead of throwing.
                    SendChartMessageConditional(MessageSeverity.Warning, MessageType.MissingImplementation, StringTable.GetString(5505), null, false, null, null);
                    break;
            }
        }

        private void ZoomToData()
        {
            RectangleXYF bounds = GetDataBounds();
            FixAspectRatio(ref bounds, true);
            ZoomTo(bounds);
        }

		/// <summary>
		/// Zoom to the view of default settings (With axis labels area).
		/// </summary>
        public void ZoomToLabelsArea()
        {
            // Scale = smaller free side after the zoom padding, divided by m_fMinDrawDimension.
            // Example: margins 800x600, padding total (40,40), minimum dimension 600, so
            // min(760,560)/600 ≈ 0.933. The offset between the margins center and the view area
            // center, Y flipped, divided by the radius, becomes the center.
            RDPointFloat pfMarginMax = ChartExtensions.TotalSize(GetZoomPadding());
            double zoom2 = (double)Math.Min(MarginsRect.Size.Width - pfMarginMax.X, MarginsRect.Size.Height - pfMarginMax.Y) / (double)m_fMinDrawDimension;
            double radius = CalcRadius(zoom2);
            RDPointFloat pointF = ChartExtensions.Center(MarginsRect) - ChartExtensions.Center(m_rectViewArea);
            pointF.Y *= -1f;
            RDPointFloat delta = pointF / (float)radius;
            SetZoom((float)zoom2);
            SetZoomCenter(new PointUnitCircle(ChartExtensions.ToChartPoint(delta)));
        }

        /// <summary>
        /// The axis turns the drawing diameter into its own diameter, which is then halved.
        /// Example: minimum dimension 600 and zoom 0.5 pass 300 to CalcAxisDiameter.
        /// </summary>
        protected double CalcRadius(double zoomFactor, AxisRoundBase axis)
        {
            double diameter = m_fMinDrawDimension * zoomFactor;
            return axis.CalcAxisDiameter(diameter) / 2.0;
        }

        /// <summary>
        /// Returns the handler's Cancel value, so true means the pan is vetoed. Without subscribers
        /// it returns false.
        /// </summary>
        protected virtual bool FireBeforePanningEvent(PointUnitCircle newCenter)
        {
            if (this.BeforePanning != null)
            {
                BeforePanningRoundEventArgs args = new BeforePanningRoundEventArgs
                {
                    Cancel = false,
                    NewValue = new PointUnitCircle(newCenter.X, newCenter.Y),
                    OldValue = new PointUnitCircle(m_pucZoomCenter.X, m_pucZoomCenter.Y)
                };
                this.BeforePanning(this, args);
                return args.Cancel;
            }
            return false;
        }

        /// <summary>
        /// NewValue is read after the center has already been stored. The CancelRendering value is
        /// returned to the caller.
        /// </summary>
        protected virtual bool FirePannedEvent(PointUnitCircle oldCenter)
        {
            if (this.Panned != null)
            {
                PannedRoundEventArgs args = new PannedRoundEventArgs
                {
                    CancelRendering = false,
                    NewValue = new PointUnitCircle(m_pucZoomCenter.X, m_pucZoomCenter.Y),
                    OldValue = new PointUnitCircle(oldCenter.X, oldCenter.Y)
                };
                this.Panned(this, args);
                return args.CancelRendering;
            }
            return false;
        }

        /// <summary>
        /// OldValue is read through ZoomScale before SetZoom stores the new scale, so it is still
        /// the previous value.
        /// </summary>
        protected virtual bool FireBeforeZoomingEvent(float NewScale)
        {
            if (this.BeforeZooming != null)
            {
                BeforeZoomingRoundEventArgs args = new BeforeZoomingRoundEventArgs
                {
                    Cancel = false,
                    NewValue = NewScale,
                    OldValue = (float)ZoomScale
                };
                this.BeforeZooming(this, args);
                return args.Cancel;
            }
            return false;
        }

        /// <summary>
        /// Called after the store, so ZoomScale already returns the new value.
        /// </summary>
        protected virtual bool FireAfterZoomingEvent(float OldScale)
        {
            if (this.Zoomed != null)
            {
                ZoomedRoundEventArgs args = new ZoomedRoundEventArgs
                {
                    CancelRendering = false,
                    NewValue = (float)ZoomScale,
                    OldValue = OldScale
                };
                this.Zoomed(this, args);
                return args.CancelRendering;
            }
            return false;
        }

        /// <summary>
        /// Starts a pan in the anabo state from the current center. UpdatePan then takes its x and
        /// y as offsets from the press point.
        /// </summary>
        internal void StartPan(float x, float y)
        {
            m_pfPanMCenterDown = m_pfCenter;
            m_bPanStarted = false;
            anabi = trkou.anabo;
        }

        /// <summary>
        /// Example with threshold 5: offset (3,2) is ignored, (6,0) starts the pan, and afterwards
        /// (1,0) still moves the center because m_bPanStarted is set.
        /// </summary>
        internal void UpdatePan(float x, float y)
        {
            if (m_bPanStarted || Math.Abs(x) >= GetZoomPanOptionsView().m_iMousePanThreshold || Math.Abs(y) >= GetZoomPanOptionsView().m_iMousePanThreshold)
            {
                m_bPanStarted = true;
                RDPointFloat t1 = new RDPointFloat(x, y);
                SetZoomCenter(ScreenToUCInternal(m_pfPanMCenterDown + t1));
                HandleViewChanged();
            }
        }

        protected virtual void ZoomCenterChanged()
        {
            if (m_pucZoomCenter != null)
            {
                SetCenterPoint(UCToScreenInternal(m_pucZoomCenter));
            }
        }

        /// <summary>
        /// Resets the center to (0,0) and the scale to 1. The result is true when either of them
        /// changed. With no chart nothing is touched and the result is false.
        /// </summary>
        private bool InitializeZoom(bool suppressEvents = false)
        {
            if (m_Chart == null)
            {
                return false;
            }
            bool result = false;
            using (PointUnitCircle pucOrigin = new PointUnitCircle(0.0, 0.0))
            {
                result |= SetZoomCenter(pucOrigin, !suppressEvents);
            }
            result |= SetZoom(1.0, !suppressEvents);
            return result;
        }

        /// <summary>
        /// The margins changed, so the minimum dimension and the center point are recomputed from
        /// the new margins rectangle before the view change is applied.
        /// </summary>
        protected override void CalcMarginEffects()
        {
            base.CalcMarginEffects();
            m_fMinDrawDimension = GetMarginMinimum();
            if (m_pucZoomCenter != null)
            {
                SetCenterPoint(UCToScreenInternal(m_pucZoomCenter));
            }
            HandleViewChanged();
        }

		/// <summary>
		/// Gets the minimum dimension.
		/// </summary>
		/// <returns>A float containing the minimum dimension.</returns>
		private float GetMarginMinimum()
        {
            // Example: a 760x540 margins rectangle gives 540.
            RectangleRD area = MarginsRect;
            return Math.Min(area.Width, area.Height);
        }

		/// <summary>
		/// Converts the point of the screen to the unit circle (zoom and center position can affect this)
		/// </summary>
		/// <param name="screenCoords">The coordinates to convert</param>
		/// <param name="useDip">Whether device pixels are converted to device independent pixels.</param>
		public void CoordsToUCValue(ref PointFloat screenCoords, bool useDip = true)
        {
            // Example: DPI coefficient 1.25, center point (100,150), 50 pixels per unit. Screen
            // (160,80) scales to (200,100), giving X = (200-100)/50 = 2 and Y = (100-150)/-50 = 1,
            // so screen up is positive Y.
            if (m_Chart == null)
            {
                throw new ArgumentException(StringTable.GetString(5079));
            }
            RDPointFloat t1 = CenterPoint;
            double t2 = m_fScreenToUnitCircle;
            screenCoords.X = (float)((screenCoords.X * (useDip ? m_Chart.m_fDPIXCoeff : 1.0) - t1.X) / t2);
            screenCoords.Y = (float)((screenCoords.Y * (useDip ? m_Chart.m_fDPIYCoeff : 1.0) - t1.Y) / (0.0 - t2));
        }

        /// <summary>
        /// Same arithmetic as the public overload, but for the rendering-definitions point type and
        /// with a different error message.
        /// </summary>
        internal void CoordsToUCValueInternal(ref RDPointFloat screenCoords, bool useDip = true)
        {
            if (m_Chart == null)
            {
                throw new ArgumentException(StringTable.GetString(4882));
            }
            RDPointFloat t1 = CenterPoint;
            double t2 = m_fScreenToUnitCircle;
            screenCoords.X = (float)((screenCoords.X * (useDip ? m_Chart.m_fDPIXCoeff : 1.0) - t1.X) / t2);
            screenCoords.Y = (float)((screenCoords.Y * (useDip ? m_Chart.m_fDPIYCoeff : 1.0) - t1.Y) / (0.0 - t2));
        }

		/// <summary>
		/// Converts the point of the screen to the unit circle (zoom and center position can affect this)
		/// </summary>
		/// <param name="screenCoords">The coordinates to convert</param>
		/// <param name="useDip">Whether device pixels are converted to device independent pixels.</param>
		public PointUnitCircle CoordsToUCValue(PointFloat screenCoords, bool useDip = true)
        {
            CoordsToUCValue(ref screenCoords, useDip);
            return new PointUnitCircle(screenCoords.X, screenCoords.Y);
        }

        internal PointUnitCircle CoordsToUCValueInternal(RDPointFloat screenCoords, bool useDip = true)
        {
            CoordsToUCValueInternal(ref screenCoords, useDip);
            return new PointUnitCircle(screenCoords.X, screenCoords.Y);
        }

		/// <summary>
		/// Convert between unit circle coordinates and screen coordinates
		/// </summary>
		/// <param name="coords">Coordinate value in (0 1.0) region</param>
		/// <param name="useDip">Whether device independent pixels are converted to device pixels.</param>
		public void UCValueToCoord(ref PointFloat coords, bool useDip = true)
        {
            // Round trip of the example in CoordsToUCValue: (2,1) gives X = (2*50+100)/1.25 = 160
            // and Y = (-50+150)/1.25 = 80.
            RDPointFloat t1 = CenterPoint;
            double t2 = m_fScreenToUnitCircle;
            // Inverse of CoordsToUCValue: the device-pixel position is divided by the DIP factor
            // when the result should be in DIPs.
            coords.X = (float)((coords.X * t2 + t1.X) / (useDip ? m_Chart.m_fDPIXCoeff : 1.0));
            coords.Y = (float)((-coords.Y * t2 + t1.Y) / (useDip ? m_Chart.m_fDPIYCoeff : 1.0));
        }

        /// <summary>
        /// Same arithmetic as UCValueToCoord, for the rendering-definitions point type.
        /// </summary>
        internal void UCValueToCoordInternal(ref RDPointFloat coords, bool useDip = true)
        {
            RDPointFloat t1 = CenterPoint;
            double t2 = m_fScreenToUnitCircle;
            coords.X = (float)((coords.X * t2 + t1.X) / (useDip ? m_Chart.m_fDPIXCoeff : 1.0));
            coords.Y = (float)((-coords.Y * t2 + t1.Y) / (useDip ? m_Chart.m_fDPIYCoeff : 1.0));
        }

		/// <summary>
		/// Converts the position of the unit cirlce to screen coordinates (zoom and center position can affect this)
		/// </summary>
		/// <param name="ucValue">Unit circle position to convert</param>
		/// <param name="useDip">Whether device independent pixels are converted to device pixels.</param>
		public PointFloat UCValueToCoord(PointFloat ucValue, bool useDip = true)
        {
            UCValueToCoord(ref ucValue, useDip);
            return ucValue;
        }

        internal RDPointFloat UCValueToCoordInternal(RDPointFloat ucValue, bool useDip = true)
        {
            UCValueToCoordInternal(ref ucValue, useDip);
            return ucValue;
        }

        /// <summary>
        /// Converts the position of the unit cirlce to screen coordinates (zoom and center position can affect this)
        /// </summary>
        /// <param name="ucValue">Unit circle position to convert</param>
        /// <param name="useDip">Whether device independent pixels are converted to device pixels.</param>
        public PointFloat UCValueToCoord(PointUnitCircle ucValue, bool useDip = true)
        {
            // The unit-circle coordinates are doubles and are narrowed to float before the
            // conversion.
            PointFloat converted = new PointFloat((float)ucValue.X, (float)ucValue.Y);
            UCValueToCoord(ref converted, useDip);
            return converted;
        }

        /// <summary>
        /// Maps the change flags of a child to the cached data that must go, then forwards to the
        /// base with this view as the changed object. The first three branches exclude each other.
        /// The annotation, broad-flag and legend branches are tested on their own.
        /// </summary>
        internal override void ExecPropertyChanged(object objectChanged, object memberChanged, uint flaggedChanges, string affectedProperty)
        {
            // A change of the zoom center itself both rebuilds the view state and recomputes the
            // center point.
            if (memberChanged == m_pucZoomCenter)
            {
                HandleViewChanged();
                ZoomCenterChanged();
            }
            else if (objectChanged is RoundItemBase)
            {
                // For a series, palette or title item, a RoundSeriesTitle member or the 0x20 or 2
                // flag frees only that item's draw data.
                if (memberChanged is RoundSeriesTitle || (flaggedChanges & 0x20u) == 32)
                {
                    ((RoundItemBase)objectChanged).FreeDrawData(false);
                }
                else if ((flaggedChanges & 2u) == 2)
                {
                    ((RoundItemBase)objectChanged).FreeDrawData(false);
                }
            }
            else if (objectChanged is AxisRoundBase)
            {
                // Any axis change raises the layout flag. With 0x80, the axis and every annotation
                // and series tied to it through m_axisPolar or m_axisSmith also drop their draw
                // data.
                m_bAxisLayoutDirty = true;
                if ((flaggedChanges & 0x80u) == 128)
                {
                    ((AxisRoundBase)objectChanged).FreeDrawData();
                    foreach (AnnotationRound annt in GetAnnotations(false))
                    {
                        if (annt.m_axisPolar == objectChanged || annt.m_axisSmith == objectChanged)
                        {
                            annt.FreeDrawData(FreeDrawDataReason.None);
                        }
                    }
                    foreach (SeriesBaseRound rib in GetSeriesPalAndTitle())
                    {
                        if (rib.m_axisPolar == objectChanged || (rib is SeriesBaseSmith && (rib as SeriesBaseSmith).m_axisSmith == objectChanged))
                        {
                            rib.FreeDrawData(false);
                        }
                    }
                }
            }
            if (objectChanged is AnnotationRound)
            {
                AnnotationRound annot = (AnnotationRound)objectChanged;
                // The 0x2000 flag recomputes the annotation order and keeps the draw data. Any
                // other annotation change frees that annotation's data.
                if ((flaggedChanges & 0x2000u) == 8192)
                {
                    RecalculateAnnotationsOrder(annot, affectedProperty, this);
                }
                else
                {
                    annot.FreeDrawData(FreeDrawDataReason.None);
                }
            }
            // 0x400 is the broadest case: it also frees annotations and unscreens the axes.
            // Without it, flag 1 frees only legend icons and axis records.
            if ((flaggedChanges & 0x400u) == 1024)
            {
                FreeAllLegendBoxIconData();
                FreeAxisRecs(false);
                FreeAnnotationsDrawData(FreeDrawDataReason.PropertyChanged);
                UnscreenAxes();
            }
            else if ((flaggedChanges & 1u) == 1u)
            {
                FreeAllLegendBoxIconData();
                FreeAxisRecs(false);
            }
            if (memberChanged is RoundAxisTitle)
            {
                // An axis title change is treated as if 0x10 had been sent, so the legend data of
                // the items is rebuilt below.
                flaggedChanges |= 16u;
            }
            if ((flaggedChanges & 0x10u) == 16 || (flaggedChanges & 0x40u) == 64)
            {
                foreach (RoundItemBase item in GetSeriesPalAndTitle())
                {
                    item.FreeDrawLegendBoxData();
                }
            }
            if (NeedsMarginUpdate())
            {
                FreeAllLegendBoxIconData();
            }
            base.ExecPropertyChanged(this, memberChanged, flaggedChanges, affectedProperty);
        }

        /// <summary>
        /// Marker and annotation positions depend on the zoom, so their draw data is dropped before
        /// the center point is recomputed and the flags are raised.
        /// </summary>
        protected virtual void HandleViewChanged()
        {
            FreeAnnotationsDrawData(FreeDrawDataReason.PropertyChanged);
            FreeMarkersDrawData(false);
            if (m_pucZoomCenter != null)
            {
                SetCenterPoint(UCToScreenInternal(m_pucZoomCenter));
            }
            m_bViewDirty = true;
            m_bSizingDirty = false;
            m_bCircleDirty = true;
        }

        /// <summary>
        /// The axes are unscreened and the axis records freed before the base stores the new size.
        /// </summary>
        internal override void SetControlSize(int width, int height)
        {
            UnscreenAxes();
            FreeAxisRecs(false);
            base.SetControlSize(width, height);
        }

        /// <summary>
        /// Without a render target the whole area counts as over the graph. Otherwise only points
        /// whose squared distance from the current center is below m_dMarkerZoneRadius (the squared
        /// radius) do.
        /// </summary>
        protected override bool PositionOverGraph(CoordXY coord)
        {
            // Example: center (200,150), zone value 10000. The point (260,230) has a squared
            // distance of 3600+6400 = 10000, which is not below the zone value, so it is outside.
            if (m_Parent == null)
            {
                return true;
            }
            RDPointFloat screenPoint = new RDPointFloat((float)coord.X, (float)coord.Y);
            double distCenterToRadiusPercentage = m_dMarkerZoneRadius;
            return screenPoint.SquaredDistance(CenterPoint) < distCenterToRadiusPercentage;
        }

        /// <summary>
        /// Offers the press to each candidate in priority order and returns true at the first one
        /// that takes it. Only when none does, it starts a rectangle zoom or a pan, depending on
        /// which button is mapped to which action.
        /// </summary>
        protected override bool DeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            if (m_Chart == null)
            {
                return false;
            }
            base.DeviceButtonDown(eventArguments, eventType, chart);
            bool bIsOutsideGraphArea = !m_bUserInteractiveDeviceIsOverGraph;
            if (m_Chart.m_title != null && m_Chart.m_title.m_bVisible && m_Chart.m_title.m_bUserInteraction && HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, m_Chart.m_title))
            {
                return true;
            }
            if (HandleHorizontalScrollBarsDeviceButtonDown(eventArguments, eventType, bIsOutsideGraphArea))
            {
                return true;
            }
            if (HandleVerticalScrollBarsDeviceButtonDown(eventArguments, eventType, bIsOutsideGraphArea))
            {
                return true;
            }
            // The pointer position comes from m_Chart.lmtfd rather than from the event arguments,
            // and is truncated to whole pixels.
            Double2 mouseCoord = m_Chart.lmtfd;
            int coordX = (int)mouseCoord.X;
            int coordY = (int)mouseCoord.Y;
            if (m_legendBox != null)
            {
                ChartExtensions.ToLegendBoxObjects<RoundItemBase>(GetSeriesPalAndTitle()); // the legend-list builder the next line uses
                if (HandleMouseButtonDownOnLegend(coordX, coordY, m_legendBox, ChartExtensions.ToLegendBoxObjects(GetSeriesPalAndTitle()).GetEnumerator(), eventArguments, eventType, bIsOutsideGraphArea))
                {
                    return true;
                }
            }
            foreach (AnnotationRound ann in GetAnnotations(excludeTitleAndAxes: true))
            {
                if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, ann))
                {
                    return true;
                }
            }
            if (0 < m_vecTitleItems.Count)
            {
                // Walked from the end, so the item added last wins where items overlap.
                for (int i = m_vecTitleItems.Count - 1; 0 <= i; i--)
                {
                    if (m_vecTitleItems[i].m_objectRelated is TitleBase)
                    {
                        TitleBase tb = m_vecTitleItems[i].m_objectRelated as TitleBase;
                        if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, tb))
                        {
                            return true;
                        }
                    }
                }
            }
            if (0 < m_vecElementItems.Count)
            {
                for (int i = m_vecElementItems.Count - 1; 0 <= i; i--)
                {
                    if (m_vecElementItems[i].m_titleRelated != null && HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, m_vecElementItems[i].m_titleRelated as TitleBase))
                    {
                        return true;
                    }
                }
            }
            IEnumerator<RoundEventMarkerBase> enumMarkers = GetEventMarkers(true);
            while (enumMarkers.MoveNext())
            {
                if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, enumMarkers.Current))
                {
                    return true;
                }
            }
            if (DeviceButtonDownCheck(View2D.ObjectType.Axis, eventArguments, bIsOutsideGraphArea))
            {
                return true;
            }
            // Sectors are checked twice: front ones before series and back ones after, as in the
            // up, click and move passes. The down check takes the flag inverted
            // (ViewPolarBase: m_bIsBehind != !front), so front = false comes first here.
            if (DeviceButtonDownCheck(View2D.ObjectType.Sectors, eventArguments, bIsOutsideGraphArea, false))
            {
                return true;
            }
            if (DeviceButtonDownCheck(View2D.ObjectType.Series, eventArguments, bIsOutsideGraphArea))
            {
                return true;
            }
            if (DeviceButtonDownCheck(View2D.ObjectType.Sectors, eventArguments, bIsOutsideGraphArea))
            {
                return true;
            }
            bool primaryDown = false;
            bool tertiaryDown = false;
            bool secondaryDown = false;
            primaryDown = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Primary);
            tertiaryDown = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Tertiary);
            secondaryDown = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Secondary);
            ZoomPanOptionsRound tmpZPO = GetZoomPanOptionsView();
            // The & on booleans evaluates both sides. When zoom and pan are mapped to buttons that
            // are both pressed, zoom wins because it is tested first.
            if (((tmpZPO.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom) & primaryDown) || ((tmpZPO.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom) & tertiaryDown) || ((tmpZPO.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom) & secondaryDown))
            {
                m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = null;
                bool bStartZoom = true;
                // The map-powered annotation is made interactive only for this hit test. Its
                // interaction flag, selection and navfj state are reset right after, whether or
                // not it took the press.
                if (m_Chart.m_annotationMapPowered != null)
                {
                    AnnotationXY ann2 = m_Chart.m_annotationMapPowered;
                    ann2.m_bUserInteraction = true;
                    if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, m_Chart.m_annotationMapPowered))
                    {
                        bStartZoom = false;
                    }
                    ann2.m_bUserInteraction = false;
                    ann2.m_bSelected = false;
                    ann2.navfj = AnnotationBase.shtrq.hkqpp;
                }
                if (bStartZoom)
                {
                    // Records the drag start and enters the anabk state that the move and up
                    // handlers act on.
                    m_piStart = new PointInt(coordX, coordY);
                    SetChartCursor(MouseCursors.Cross);
                    anabi = trkou.anabk;
                }
                // The previews are cleared and true is returned even when the annotation took the
                // press and no zoom started.
                m_rctZoomRectangle = RectangleRD.Empty;
                m_rctCanvasSelectRect = RectangleRD.Empty;
                return true;
            }
            if (((tmpZPO.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Pan) & primaryDown) || ((tmpZPO.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Pan) & tertiaryDown) || ((tmpZPO.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Pan) & secondaryDown))
            {
                m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = null;
                m_pfPanMouseDown = new RDPointFloat(coordX, coordY);
                // While the m_KeyDebugZoom modifiers are held, the pan keeps the center captured
                // by an earlier press instead of taking the current one.
                if (m_Chart.GetModifierKeys() != LightningChart.m_KeyDebugZoom)
                {
                    m_pfPanMCenterDown = m_pfCenter;
                }
                anabi = trkou.anabo;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Hook for subclasses. The base claims nothing.
        /// </summary>
        protected virtual bool DeviceButtonDownCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, bool front = true)
        {
            return false;
        }

        /// <summary>
        /// Unlike the press, the release is offered to every candidate. The shared
        /// bMousedObjectFirst and bExit let the first claimant win while the others are still
        /// released. Only the legend box can end the pass early.
        /// </summary>
        protected override bool DeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            if (m_Parent == null)
            {
                return false;
            }
            base.DeviceButtonUp(eventArguments, eventType, chart);
            bool bIsOutsideGraphArea = !m_bUserInteractiveDeviceIsOverGraph;
            bool bMousedObjectFirst = true;
            bool bExit = false;
            if (m_Chart.m_title.m_bVisible && m_Chart.m_title.m_bUserInteraction)
            {
                HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, m_Chart.m_title);
            }
            HandleHorizontalScrollBarsDeviceButtonUp(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit);
            HandleVerticalScrollBarsDeviceButtonUp(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit);
            Double2 mouseCoord = m_Chart.lmtfd;
            int coordX = (int)mouseCoord.X;
            int coordY = (int)mouseCoord.Y;
            if (m_legendBox != null && HandleLegendMouseButtonUp(coordX, coordY, m_legendBox, ChartExtensions.ToLegendBoxObjects(GetSeriesPalAndTitle()).GetEnumerator(), eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit))
            {
                return true;
            }
            foreach (AnnotationRound ann in GetAnnotations(excludeTitleAndAxes: true))
            {
                HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, ann);
            }
            for (int i = m_vecTitleItems.Count - 1; 0 <= i; i--)
            {
                if (m_vecTitleItems[i].m_objectRelated is TitleBase)
                {
                    TitleBase tb = m_vecTitleItems[i].m_objectRelated as TitleBase;
                    HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, tb);
                }
            }
            if (0 < m_vecElementItems.Count)
            {
                for (int i = m_vecElementItems.Count - 1; 0 <= i; i--)
                {
                    if (m_vecElementItems[i].m_titleRelated != null)
                    {
                        UserInteractiveObject tb2 = m_vecElementItems[i].m_titleRelated as TitleBase;
                        HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, tb2);
                    }
                }
            }
            IEnumerator<RoundEventMarkerBase> enumMarkers = GetEventMarkers(true);
            while (enumMarkers.MoveNext())
            {
                HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, enumMarkers.Current);
            }
            DeviceButtonUpCheck(View2D.ObjectType.Axis, eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit);
            DeviceButtonUpCheck(View2D.ObjectType.Sectors, eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit);
            DeviceButtonUpCheck(View2D.ObjectType.Series, eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit);
            // The order here is front sectors (front true), series, then back sectors (front
            // false), the opposite flag order to the press pass.
            DeviceButtonUpCheck(View2D.ObjectType.Sectors, eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, false);
            // Settles the drag state: a plain release ends a pan, a zoom drag is applied through
            // ZoomSuspended between the press corner and the current pointer, and a pan press that
            // never moved returns to amwmd.
            if (anabi == trkou.amwmd)
            {
                m_bPanStarted = false;
            }
            else if (anabi == trkou.anabk)
            {
                ZoomPanOptionsRound tmpZPO = GetZoomPanOptionsView();
                // The rectangle is applied only while some button is still mapped to zoom.
                if (tmpZPO.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom || tmpZPO.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom || tmpZPO.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom)
                {
                    ZoomSuspended(m_piStart.X, m_piStart.Y, coordX, coordY);
                    ViewBase.SetInteractiveObjectToIdle(m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem as UserInteractiveObject);
                    bExit = true;
                }
                m_rctZoomRectangle = RectangleRD.Empty;
                m_rctCanvasSelectRect = RectangleRD.Empty;
                anabi = trkou.amwmd;
            }
            else if (anabi == trkou.anabo)
            {
                anabi = trkou.amwmd;
            }
            return bExit;
        }

        /// <summary>
        /// Each wheel step zooms around the pointer. Example: ZoomFactor 2 and Delta 120 give
        /// 1+2*120/1000 = 1.24, capped at 8. Delta -120 gives 0.76. With ZoomFactor 10, Delta -120
        /// gives -0.2, which the 0.2 floor lifts to 0.2.
        /// </summary>
        public override bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart)
        {
            ZoomPanOptionsRound tmpZPO = GetZoomPanOptionsView();
            if (m_Chart == null || tmpZPO == null)
            {
                return false;
            }
            base.WheelScrolled(eventArguments, chart);
            // Wheel zoom is skipped while a scroll bar is being used and for a zero delta.
            if (tmpZPO.m_mouseWheelZooming && m_Chart.m_currentlyInteractingScrollBar == null && eventArguments.Delta != 0.0)
            {
                PointInt p = ChartExtensions.ToPointInt(new Double2(eventArguments.Position.X, eventArguments.Position.Y), gtaww.rcjfj);
                if (eventArguments.Delta > 0.0)
                {
                    double ff3 = 1.0 + tmpZPO.m_dZoomFactor * eventArguments.Delta / 1000.0;
                    if (ff3 > 8.0)
                    {
                        ff3 = 8.0;
                    }
                    HandleWheelZoom(p, ff3);
                    anabi = trkou.amwmd;
                    // After the zoom, PreCalculate runs for each SeriesBasePolar item of the
                    // chart's m_viewPolar.
                    foreach (RoundItemBase item in m_Chart.m_viewPolar.GetSeriesPalAndTitle())
                    {
                        SeriesBasePolar polarSeries = item as SeriesBasePolar;
                        if (polarSeries != null)
                        {
                            polarSeries.PreCalculate();
                        }
                    }
                    return true;
                }
                if (eventArguments.Delta < 0.0)
                {
                    double ff4 = 1.0 - tmpZPO.m_dZoomFactor * (double)(-eventArguments.Delta) / 1000.0;
                    if (ff4 < 0.2)
                    {
                        ff4 = 0.2;
                    }
                    HandleWheelZoom(p, ff4);
                    anabi = trkou.amwmd;
                    foreach (RoundItemBase item in m_Chart.m_viewPolar.GetSeriesPalAndTitle())
                    {
                        SeriesBasePolar polarSeries = item as SeriesBasePolar;
                        if (polarSeries != null)
                        {
                            polarSeries.PreCalculate();
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Hook for subclasses. The base releases nothing.
        /// </summary>
        protected virtual void DeviceButtonUpCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool interactedObjectFirst, ref bool bExit, bool front = true)
        {
        }

        /// <summary>
        /// Polar axes are handled here, everything else by the base.
        /// </summary>
        protected override void HandleDeviceButtonUpAction(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool bMousedObjectFirst, ref bool bExit, UserInteractiveObject item)
        {
            if (item is AxisPolarBase)
            {
                // The axis ends the pass if it was the highlighted item.
                bExit |= m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem == item;
                AxisPolarBase axisPolarBase = item as AxisPolarBase;
                if (axisPolarBase.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bIsOutsideGraphArea, false) && axisPolarBase.m_mouseOverState != AxisRoundBase.MouseOverState.None)
                {
                    // If an earlier object already claimed the release, this axis is set back to
                    // idle so that only one object stays active.
                    if (!bMousedObjectFirst)
                    {
                        ViewBase.SetInteractiveObjectToIdle(axisPolarBase);
                    }
                    bMousedObjectFirst = false;
                    bExit = true;
                    if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem == null)
                    {
                        m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = item;
                    }
                }
            }
            else
            {
                base.HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, item);
            }
        }

		/// <summary>
		/// Checks if the mouse button is under a interactive UserInteractiveObject
		/// </summary>
		/// <param name="eventArguments"></param>
		/// <param name="eventType"></param>
		/// <param name="chart"></param>
		/// <returns></returns>
        protected override bool DeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // The hook runs before the chart check, so subclasses can reset their per-check state
            // even when nothing is handled.
            UserDeviceCheckStarting();
            if (m_Chart == null)
            {
                return false;
            }
            base.DeviceButtonClicked(eventArguments, eventType, chart);
            bool bIsOutsideGraphArea = !m_bUserInteractiveDeviceIsOverGraph;
            Double2 mouseCoord = m_Chart.lmtfd;
            int coordX = (int)mouseCoord.X;
            int coordY = (int)mouseCoord.Y;
            if (m_Chart.m_title != null && m_Chart.m_title.m_bVisible && m_Chart.m_title.m_bUserInteraction)
            {
                m_Chart.m_title.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, bIsOutsideGraphArea, false);
                if (m_Chart.m_title.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                {
                    m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = m_Chart.m_title;
                    return true;
                }
            }
            if (HandleHorizontalScrollBarsDeviceButtonClicked(eventArguments, eventType, bIsOutsideGraphArea))
            {
                return true;
            }
            if (HandleVerticalScrollBarsDeviceButtonClicked(eventArguments, eventType, bIsOutsideGraphArea))
            {
                return true;
            }
            if (m_legendBox != null && HandleMouseButtonClickedOnLegend(coordX, coordY, m_legendBox, ChartExtensions.ToLegendBoxObjects(GetSeriesPalAndTitle()).GetEnumerator(), eventArguments, eventType, bIsOutsideGraphArea))
            {
                return true;
            }
            foreach (AnnotationRound ann in GetAnnotations(excludeTitleAndAxes: true))
            {
                ann.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bIsOutsideGraphArea, false);
                if (ann.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                {
                    m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = ann;
                    // Selecting an annotation clears the selection of all the others. The chart is
                    // notified once, and only when some other annotation was deselected.
                    if (ann.m_bSelected)
                    {
                        bool fireAllAnnVisiblePropChanged = false;
                        foreach (AnnotationRound annotation in GetAnnotations(false))
                        {
                            if (annotation != ann && annotation.m_bSelected)
                            {
                                annotation.m_bSelected = false;
                                annotation.FreeDrawData(FreeDrawDataReason.None);
                                fireAllAnnVisiblePropChanged = true;
                            }
                        }
                        if (fireAllAnnVisiblePropChanged)
                        {
                            ExecPropertyChanged(this, this, 0u, "");
                        }
                    }
                    return true;
                }
            }
            int tmpcntones = m_vecTitleItems.Count;
            if (0 < tmpcntones)
            {
                for (int i = tmpcntones - 1; 0 <= i; i--)
                {
                    if (m_vecTitleItems[i].m_objectRelated is TitleBase)
                    {
                        TitleBase tb = m_vecTitleItems[i].m_objectRelated as TitleBase;
                        tb.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bIsOutsideGraphArea, false);
                        if (tb.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                        {
                            m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = tb;
                            return true;
                        }
                    }
                }
            }
            tmpcntones = m_vecElementItems.Count;
            if (0 < tmpcntones)
            {
                for (int i = tmpcntones - 1; 0 <= i; i--)
                {
                    if (m_vecElementItems[i].m_titleRelated != null)
                    {
                        TitleBase tb2 = m_vecElementItems[i].m_titleRelated as TitleBase;
                        tb2.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bIsOutsideGraphArea, false);
                        if (tb2.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                        {
                            m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = tb2;
                            return true;
                        }
                    }
                }
            }
            IEnumerator<RoundEventMarkerBase> enumMarkers = GetEventMarkers(true);
            while (enumMarkers.MoveNext())
            {
                enumMarkers.Current.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bIsOutsideGraphArea, false);
                if (enumMarkers.Current.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                {
                    m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = enumMarkers.Current;
                    return true;
                }
            }
            if (DeviceButtonClickCheck(View2D.ObjectType.Axis, eventArguments, eventType, bIsOutsideGraphArea))
            {
                return true;
            }
            if (DeviceButtonClickCheck(View2D.ObjectType.Sectors, eventArguments, eventType, bIsOutsideGraphArea))
            {
                return true;
            }
            if (DeviceButtonClickCheck(View2D.ObjectType.Series, eventArguments, eventType, bIsOutsideGraphArea))
            {
                return true;
            }
            if (DeviceButtonClickCheck(View2D.ObjectType.Sectors, eventArguments, eventType, bIsOutsideGraphArea, false))
            {
                return true;
            }
            return false;
        }

        protected virtual bool DeviceButtonClickCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, bool front = true)
        {
            return false;
        }

        protected virtual void UserDeviceCheckStarting()
        {
        }

        /// <summary>
        /// Returns early when the pointer has not moved. In the amwmd state the move is offered to
        /// the objects in the same priority order as a press. In the anabk state it redraws the
        /// zoom preview, and in the anabo state it pans.
        /// </summary>
        protected override bool UserInteractiveDeviceMoved(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            UserDeviceCheckStarting();
            if (m_Parent == null)
            {
                return false;
            }
            base.UserInteractiveDeviceMoved(eventArguments, eventType, chart);
            bool bIsOutsideGraphArea = !m_bUserInteractiveDeviceIsOverGraph;
            Double2 mouseCoord = m_Chart.lmtfd;
            int coordX = (int)mouseCoord.X;
            int coordY = (int)mouseCoord.Y;
            if (MoveOnSameCoordinate(coordX, coordY))
            {
                return false;
            }
            UserInteractiveObject mibMouse = null;
            if (anabi == trkou.amwmd)
            {
                if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem is UserInteractiveObject)
                {
                    UserInteractiveObject item = m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem as UserInteractiveObject;
                    // An item still in an active interaction keeps the moves. If it stops taking
                    // them, the highlight is cleared. An idle item loses the highlight as well.
                    if (item.m_eInteraction != UserInteractiveObject.InteractionState.IdleOver && item.m_eInteraction != UserInteractiveObject.InteractionState.Idle && item.m_eInteraction != UserInteractiveObject.InteractionState.Release)
                    {
                        mibMouse = item;
                        if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, item))
                        {
                            return true;
                        }
                        m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = null;
                    }
                    else if (item.m_eInteraction == UserInteractiveObject.InteractionState.Idle)
                    {
                        m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = null;
                    }
                }
                // mibMouse is skipped in the later checks, so the item that already had its chance
                // is not handled twice.
                if (m_Chart.m_title.m_bVisible && m_Chart.m_title.m_bUserInteraction && !ReferenceEquals(m_Chart.m_title, mibMouse) && HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, m_Chart.m_title))
                {
                    return true;
                }
                if (HandleHorizontalScrollBarsDeviceMove(eventArguments, bIsOutsideGraphArea, mibMouse))
                {
                    return true;
                }
                if (HandleMouseMovedOnLegendBox(coordX, coordY, m_legendBox, mibMouse, ChartExtensions.ToLegendBoxObjects(GetSeriesPalAndTitle()).GetEnumerator(), eventArguments, eventType, bIsOutsideGraphArea))
                {
                    return true;
                }
                foreach (AnnotationRound ann in GetAnnotations(excludeTitleAndAxes: true))
                {
                    if (ann.m_bVisible && !ReferenceEquals(ann, mibMouse) && HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, ann))
                    {
                        return true;
                    }
                }
                for (int i = m_vecTitleItems.Count - 1; 0 <= i; i--)
                {
                    if (m_vecTitleItems[i].m_objectRelated is TitleBase)
                    {
                        TitleBase tb = m_vecTitleItems[i].m_objectRelated as TitleBase;
                        if (tb.m_bVisible && !ReferenceEquals(tb, mibMouse) && HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, tb))
                        {
                            return true;
                        }
                    }
                }
                for (int i = m_vecElementItems.Count - 1; 0 <= i; i--)
                {
                    if (m_vecElementItems[i].m_titleRelated != null)
                    {
                        TitleBase tb2 = m_vecElementItems[i].m_titleRelated as TitleBase;
                        if (tb2.m_bVisible && !ReferenceEquals(tb2, mibMouse) && HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, tb2))
                        {
                            return true;
                        }
                    }
                }
                IEnumerator<RoundEventMarkerBase> enumMarkers = GetEventMarkers(true);
                while (enumMarkers.MoveNext())
                {
                    if (!ReferenceEquals(enumMarkers.Current, mibMouse) && HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, enumMarkers.Current))
                    {
                        return true;
                    }
                }
                if (HandleDeviceMoved(View2D.ObjectType.Axis, eventArguments, bIsOutsideGraphArea, mibMouse))
                {
                    return true;
                }
                if (HandleDeviceMoved(View2D.ObjectType.Sectors, eventArguments, bIsOutsideGraphArea, mibMouse))
                {
                    return true;
                }
                if (HandleDeviceMoved(View2D.ObjectType.Series, eventArguments, bIsOutsideGraphArea, mibMouse))
                {
                    return true;
                }
                if (HandleDeviceMoved(View2D.ObjectType.Sectors, eventArguments, bIsOutsideGraphArea, mibMouse, false))
                {
                    return true;
                }
            }
            if (anabi == trkou.anabk)
            {
                m_piStop = new PointInt(coordX, coordY);
                FreeZoomDrawData();
                RectangleXYF tmpZitoomRect = new RectangleXYF(m_piStart.X, m_piStart.Y, m_piStop.X - m_piStart.X, m_piStop.Y - m_piStart.Y);
                FixZoomRectangle(ref tmpZitoomRect);
                RDPointFloat tmpRectTopLeftCorner = ChartExtensions.MinCorner(tmpZitoomRect);
                RDPointFloat tmpRecBottomRightCorner = ChartExtensions.MaxCorner(tmpZitoomRect);
                float tmpLeft = tmpRectTopLeftCorner.X;
                float tmpRight = tmpRecBottomRightCorner.X;
                float tmpTop = tmpRectTopLeftCorner.Y;
                float tmpBottom = tmpRecBottomRightCorner.Y;
                // A flat rectangle clears both previews and consumes the move.
                if (tmpTop == tmpBottom)
                {
                    m_rctZoomRectangle = RectangleRD.Empty;
                    m_rctCanvasSelectRect = RectangleRD.Empty;
                    return true;
                }
                bool bRightToLeft = m_piStart.X > m_piStop.X;
                ZoomPanOptionsRound zpo = GetZoomPanOptionsView();
                // A right-to-left drag, unless right-to-left zooms in, is previewed with the
                // zoom-out line style: gr1 holds the two diagonals as endpoint pairs and gr2 the
                // closed outline. Any other drag gets a plain border in the zoom line style.
                if (!(zpo.m_rightToLeftZoomAction == RightToLeftZoomActionRound.RectangleZoomIn) & bRightToLeft)
                {
                    RDPointFloat[] gr1 = new RDPointFloat[4]
                    {
                        new RDPointFloat(tmpLeft, tmpTop),
                        new RDPointFloat(tmpRight, tmpBottom),
                        new RDPointFloat(tmpRight, tmpTop),
                        new RDPointFloat(tmpLeft, tmpBottom)
                    };
                    RDPointFloat[] gr2 = new RDPointFloat[5]
                    {
                        new RDPointFloat(tmpLeft, tmpTop),
                        new RDPointFloat(tmpRight, tmpTop),
                        new RDPointFloat(tmpRight, tmpBottom),
                        new RDPointFloat(tmpLeft, tmpBottom),
                        new RDPointFloat(tmpLeft, tmpTop)
                    };
                    FreeZoomDrawData();
                    anabe = m_Chart.m_rd.MakeLineDrawData(gr1, true, (float)zpo.m_zoomOutRectLine.m_dWidth, ChartExtensions.ToLineDash(zpo.m_zoomOutRectLine.m_enumPattern), zpo.m_zoomOutRectLine.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)zpo.m_zoomOutRectLine.m_enumAntiAliasing, zpo.m_zoomOutRectLine.natja.ToArgb(), zpo.m_zoomOutRectLine.natjn, true, false, true);
                    anabd = m_Chart.m_rd.MakeLineDrawData(gr2, false, (float)zpo.m_zoomOutRectLine.m_dWidth, ChartExtensions.ToLineDash(zpo.m_zoomOutRectLine.m_enumPattern), zpo.m_zoomOutRectLine.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)zpo.m_zoomOutRectLine.m_enumAntiAliasing, zpo.m_zoomOutRectLine.natja.ToArgb(), zpo.m_zoomOutRectLine.natjn, true, false, true);
                    m_rctZoomRectangle = RectangleRD.Empty;
                    // The canvas select rectangle spans from the left edge and the smaller Y of
                    // the first diagonal, with the diagonal's width and absolute height.
                    m_rctCanvasSelectRect = new RectangleRD(gr2[0].X, Math.Min(gr1[0].Y, gr1[1].Y), gr1[1].X - gr1[0].X, Math.Abs(gr1[1].Y - gr1[0].Y));
                }
                else
                {
                    ElvaRo.RenderingEngine.DrawData.Dispose(anabd);
                    m_rctZoomRectangle = new RectangleRD(tmpLeft, tmpTop, tmpRight - tmpLeft, tmpBottom - tmpTop);
                    m_rctCanvasSelectRect = RectangleRD.Empty;
                    anabd = m_Chart.m_rd.MakeBorderRectDrawData(m_rctZoomRectangle, false, (float)zpo.m_zoomRectLine.m_dWidth, ChartExtensions.ToLineDash(zpo.m_zoomRectLine.m_enumPattern), zpo.m_zoomRectLine.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)zpo.m_zoomRectLine.m_enumAntiAliasing, zpo.m_zoomRectLine.natja.ToArgb(), zpo.m_zoomRectLine.natjn);
                }
                ((IChartNodeInt)m_Chart).ExecPropertyChanged(this, this, 0u, "");
                return true;
            }
            if (anabi == trkou.anabo)
            {
                // The drag offset is measured from the press point. Once the pan has started, it
                // is applied on every move, as in UpdatePan.
                RDPointFloat t1 = new RDPointFloat(coordX, coordY) - m_pfPanMouseDown;
                if (m_bPanStarted || Math.Abs(t1.X) >= GetZoomPanOptionsView().m_iMousePanThreshold || Math.Abs(t1.Y) >= GetZoomPanOptionsView().m_iMousePanThreshold)
                {
                    m_bPanStarted = true;
                    SetZoomCenter(ScreenToUCInternal(m_pfPanMCenterDown + t1));
                    HandleViewChanged();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Hook for subclasses. The base claims no move.
        /// </summary>
        protected virtual bool HandleDeviceMoved(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject mibHandled, bool front = true)
        {
            return false;
        }

        /// <summary>
        /// The previous box is disposed only when a different one replaces it. The new box is
        /// reparented to this view, and all legend icons are freed because the entries must be laid
        /// out again.
        /// </summary>
        protected void SetLegendBox(LegendBoxRound value)
        {
            if (m_legendBox != value && m_legendBox != null)
            {
                m_legendBox.Dispose();
            }
            m_legendBox = value;
            if (m_legendBox != null)
            {
                m_legendBox.ChangeParentChartNode(this);
            }
            FreeAllLegendBoxIconData();
        }

        /// <summary>
        /// Returns true once per SetSizingDirty. HandleViewChanged already clears the flag, so the
        /// clear that follows only confirms it.
        /// </summary>
        internal bool ProcessSizingDirty()
        {
            if (m_bSizingDirty)
            {
                HandleViewChanged();
                m_bSizingDirty = false;
                return true;
            }
            return false;
        }

        internal void SetSizingDirty()
        {
            m_bSizingDirty = true;
        }

        internal void SetCircleDirty()
        {
            m_bCircleDirty = true;
        }

        internal bool AxisLayoutDirty
        {
            get
            { return m_bAxisLayoutDirty; }
        }

        internal virtual void ClearAxisLayoutDirty()
        {
            m_bAxisLayoutDirty = false;
        }

        /// <summary>
        /// Clears both the zoom scale flag and the view flag together.
        /// </summary>
        internal virtual void ClearZoomScaleDirty()
        {
            m_bZoomScaleDirty = false;
            m_bViewDirty = false;
        }

        /// <summary>
        /// The aspect ratio is matched first. Then negative sizes are flipped: (300,100,-100,50)
        /// becomes (200,100,100,50). When zooming about the origin, the start corner becomes the
        /// center and the drag span becomes the half size: (100,100,-30,20) becomes (70,80,60,40).
        /// </summary>
        private void FixZoomRectangle(ref RectangleXYF rect)
        {
            FixAspectRatio(ref rect, false);
            if (!GetZoomPanOptionsView().m_bRectangleZoomAboutOrigin)
            {
                if (rect.Width < 0f)
                {
                    rect.X += rect.Width;
                    rect.Width *= -1f;
                }
                if (rect.Height < 0f)
                {
                    rect.Y += rect.Height;
                    rect.Height *= -1f;
                }
            }
            else
            {
                float halfWidth = Math.Abs(rect.Width);
                float halfHeight = Math.Abs(rect.Height);
                rect.X -= halfWidth;
                rect.Y -= halfHeight;
                rect.Width = 2f * halfWidth;
                rect.Height = 2f * halfHeight;
            }
        }

        /// <summary>
        /// Grows one side so that the rectangle matches the control's width-to-height ratio,
        /// keeping each side's sign. Example with control 800x600: a 100x100 rectangle becomes
        /// about 133x100, and with center set X moves back about 16.7. A 200x100 rectangle becomes
        /// 200x150, and Y moves back 25.
        /// </summary>
        protected void FixAspectRatio(ref RectangleXYF rect, bool center = false)
        {
            float aspect = ControlSize.X / ControlSize.Y;
            float newRatio = rect.Width / rect.Height;
            // A zero height with a non-zero width makes newRatio infinite, so the else branch
            // derives the height from the width.
            if (aspect > Math.Abs(newRatio))
            {
                float newWidth = aspect * Math.Abs(rect.Height) * ((rect.Width > 0f) ? 1f : (-1f));
                float deltaWidth = newWidth - rect.Width;
                rect.Width = newWidth;
                if (center)
                {
                    rect.X -= deltaWidth / 2f;
                }
            }
            else
            {
                float newHeight = Math.Abs(rect.Width) / aspect * ((rect.Height > 0f) ? 1f : (-1f));
                float deltaHeight = newHeight - rect.Height;
                rect.Height = newHeight;
                if (center)
                {
                    rect.Y -= deltaHeight / 2f;
                }
            }
        }

        internal virtual bool NeedsMarginUpdate()
        {
            return false;
        }

        /// <summary>
        /// A zoom drag shows the cross cursor. A pan shows its cursor only after the threshold is
        /// passed. The default cursor is set only when nothing is hit. Otherwise the cursor is left
        /// as it is.
        /// </summary>
        internal void UpdateCursor(UserInteractiveObject ht)
        {
            bool flg = false;
            if (anabi == trkou.anabk)
            {
                SetChartCursor(MouseCursors.Cross);
                flg = true;
            }
            if (!flg && anabi == trkou.anabo && m_bPanStarted)
            {
                SetChartCursor(MouseCursors.Pan);
                flg = true;
            }
            if (!flg && ht == null)
            {
                SetChartCursor(MouseCursors.Default);
            }
        }

        /// <summary>
        /// The first snapping series sets the best distance. A later one replaces it only when
        /// strictly closer, so ties keep the earlier series. When no series allows snapping,
        /// nearestMarker is left untouched and the result is false.
        /// </summary>
        internal virtual bool FindNearestMarker(RDPointFloat location, ref RDPointFloat nearestMarker)
        {
            List<RoundItemBase> items = GetSeriesPalAndTitle();
            RDPointFloat marker;
            RDPointFloat bestMarker = new RDPointFloat(float.NaN, float.NaN);
            double newminLength2 = double.NaN;
            double oldminLength2 = double.NaN;
            bool foundsome = false;
            foreach (SeriesBaseRound item in items)
            {
                if (item.AllowMarkerSnapping)
                {
                    marker = GetNearestMarker(location, item, out newminLength2);
                    if (double.IsNaN(oldminLength2) || newminLength2 < oldminLength2)
                    {
                        oldminLength2 = newminLength2;
                        bestMarker = marker;
                        foundsome = true;
                        seriesFound = item;
                    }
                }
            }
            if (foundsome)
            {
                nearestMarker = bestMarker;
            }
            return foundsome;
        }

        /// <summary>
        /// While the cache is clean, it is returned whatever axis or flags are passed. Example with
        /// a polar axis whose m_dGridDiameterMax is 400 at 25 percent: the inner radius is
        /// 400*25/200 = 50. With a circle diameter of 500, the far or non-inner case passes 250 and
        /// 250-50 = 200.
        /// </summary>
        internal ElvaRo.RenderingEngine.DrawData GetGraphCircle(AxisRoundBase axis, bool far, bool useInnerCircle)
        {
            if (!m_bCircleDirty && m_circlePrimitive != null)
            {
                return m_circlePrimitive;
            }
            RDPointFloat[] gr = null;
            RectangleRD nr = default(RectangleRD);
            ElvaRo.RenderingEngine.DrawData ss = m_circlePrimitive;
            double mg;
            double ng2;
            if (axis is AxisPolar)
            {
                AxisPolar axisPolar = axis as AxisPolar;
                if (!far & useInnerCircle)
                {
                    mg = axisPolar.m_dGridDiameterMax * axisPolar.InnerCircleRadiusPercentage / 200.0;
                    ng2 = mg;
                }
                else
                {
                    mg = m_dCircleDiameter / 2.0;
                    ng2 = (useInnerCircle ? (m_dCircleDiameter / 2.0 - axisPolar.m_dGridDiameterMax * axisPolar.InnerCircleRadiusPercentage / 200.0) : mg);
                }
            }
            else
            {
                mg = m_dCircleDiameter / 2.0;
                ng2 = mg;
            }
            // The angles 0 to 2π make a full circle. The cached object is passed by ref and
            // replaced by what the engine returns.
            m_Chart.m_rd.MakeCircleSectorDrawData(m_pfCenter, 0.0, Math.PI * 2.0, 0.0, 0.0, mg, ColorRD.White, ColorRD.White, ng2, ref gr, ref nr, ref ss);
            m_circlePrimitive = ss;
            m_bCircleDirty = false;
            return m_circlePrimitive;
        }

        /// <summary>
        /// Clips to the margins rectangle and returns the previous clip, for RestoreClip. Without a
        /// rendering engine it returns an empty rectangle and changes nothing.
        /// </summary>
        internal RectangleRD SetClipToGraph()
        {
            if (m_Chart == null || m_Chart.m_rd == null)
            {
                return RectangleRD.Empty;
            }
            IRenderingEngine rd = m_Chart.m_rd;
            RectangleRD tmp = rd.GetClipRect();
            RectangleRD va = MarginsRect;
            rd.SetClipRect(va);
            return tmp;
        }

        internal void RestoreClip(RectangleRD value)
        {
            if (m_Chart == null || m_Chart.m_rd == null)
            {
                return;
            }
            m_Chart.m_rd.SetClipRect(value);
        }

        public override string ToString()
        {
            return StringTable.GetString(5552);
        }

        [Description("The delegate to use for handlers that receive the BeforePanning event.")]
        public delegate void BeforePanningEventHandler(object sender, BeforePanningRoundEventArgs e);

        [Description("The delegate to use for handlers that receive the BeforeZooming event.")]
        public delegate void BeforeZoomingEventHandler(object sender, BeforeZoomingRoundEventArgs e);

        [Description("The delegate to use for handlers that receive the Panned event.")]
        public delegate void PannedEventHandler(object sender, PannedRoundEventArgs e);

        [Description("The delegate to use for handlers that receive the Zoomed event.")]
        public delegate void ZoomedEventHandler(object sender, ZoomedRoundEventArgs e);

        // Pre-render steps of the polar and Smith passes (LanneRen.LegendPieAndPolar/SmithView, ixkxl/ykdpm/...): UpdateViewItemCount and
        // SetMarginClipping, which DrawPolarChart/DrawSmithChart call at these steps (MakePreRenderChecks/MarkDrawn are
        // ProcessSizingDirty/ClearZoomScaleDirty above).
        internal virtual bool UpdateViewItemCount()
        {
            return false;
        }

        /// <summary>
        /// Same as SetClipToGraph. The overload below puts back the clip that this returns.
        /// </summary>
        internal RectangleRD SetMarginClipping()
        {
            if (m_Chart == null || m_Chart.m_rd == null) { return RectangleRD.Empty; }
            RectangleRD previous = m_Chart.m_rd.GetClipRect();
            m_Chart.m_rd.SetClipRect(MarginsRect); // m_rectfMarginArea = MarginsRect (CalcMarginEffects)
            return previous;
        }

        internal void SetMarginClipping(RectangleRD rect)
        {
            if (m_Chart == null || m_Chart.m_rd == null) { return; }
            m_Chart.m_rd.SetClipRect(rect);
        }

        /// <summary>
        /// The level is kept as a float, so the pop check in Zoom casts the current scale to float
        /// before comparing it.
        /// </summary>
        private struct BackHistoryItem
        {
            public PointUnitCircle zoomCenter;

            public float zoomLevel;
        }
    }
}

using ElvaRo.RenderingDefinitions;
using InternalEnums = ElvaRo.Common.InternalEnums;
namespace ElvaRo.WPF.BindableCharting.Views.ViewRound {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Runtime.Serialization;
	using System.Windows;
	using ElvaRo.Common.InternalExtensions;
	using ElvaRo.WPF.BindableCharting;
	using ElvaRo.WPF.BindableCharting.Annotations;
	using ElvaRo.WPF.BindableCharting.Axes;
	using ElvaRo.WPF.BindableCharting.EventMarkers;
	using ElvaRo.WPF.BindableCharting.SeriesRound;
	using ElvaRo.WPF.BindableCharting.SeriesSmith;
	using ElvaRo.WPF.BindableCharting.Titles;
	using ElvaRo.WPF.BindableCharting.TypeConverters;

	/// <summary>
	/// Base for the polar and Smith views. It owns the zoom state: a zoom center in unit-circle
	/// coordinates plus a scale factor. It turns that state into a pixel drawing center and radius,
	/// and routes pointer input to legend, titles, annotations, markers, axes and series before it
	/// falls back to zooming or panning.
	/// </summary>
	[Description("Base class for Smith -and Polar views."), Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	public abstract class ViewRoundBase : View2D {
		#region --- ZoomHandler and PanningHandler Delegates ---
		/// <summary>
		/// The delegate to use for handlers that receive the BeforePanning event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the BeforePanning event.")]
		public delegate void BeforePanningEventHandler(Object sender, BeforePanningRoundEventArgs e);
		/// <summary>
		/// The delegate to use for handlers that receive the Panned event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the Panned event.")]
		public delegate void PannedEventHandler(Object sender, PannedRoundEventArgs e);
		/// <summary>
		/// The delegate to use for handlers that receive the BeforeZooming event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the BeforeZooming event.")]
		public delegate void BeforeZoomingEventHandler(Object sender, BeforeZoomingRoundEventArgs e);
		/// <summary>
		/// The delegate to use for handlers that receive the Zoomed event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the Zoomed event.")]
		public delegate void ZoomedEventHandler(Object sender, ZoomedRoundEventArgs e);
		#endregion
		#region --- Private type defintions ---
		/// <summary>
		/// A saved zoom state for the rectangle-zoom history stack. The factor is kept as a float.
		/// </summary>
		struct ZoomDefinition {
			public PointUnitCircle ZoomCenter;
			public float ZoomFactor;
		}
		#endregion
		#region --- Construction and Destruction ---
		static ViewRoundBase() {
			ViewBase.MarginsProperty.OverrideMetadata(typeof(ViewRoundBase), new PropertyMetadata(new Thickness(10, 30, 10, 10), ViewBase.ChangeMargins, new ChartNode.CoerceValueDelegate(ViewBase.CoerceMargins).Invoke));
		}
		internal double m_dZoomScale = 1.0;
		/// <summary>
		/// Calculated view circle diameter in device independent pixels when zoom factor is 1.0.
		/// </summary>
		[NonSerialized]
		protected float m_fDiameterNaturalPx = Single.NaN;
		/// <summary>
		/// Calculated view circle diameter in chart coordinates.
		/// </summary>
		[NonSerialized]
		internal double m_dOuterDiameter;
		/// <summary>
		/// m_dOuterRad * m_dOuterRad
		/// </summary>
		[NonSerialized]
		protected double m_dOuterRadSq;
		/// <summary>
		/// Calculated view circle diameter in chart coordinates.
		/// </summary>
		[NonSerialized]
		internal double m_dContentDiameter;
		/// <summary>
		/// Calculated view circle radius in drawing surface coordinates.
		/// </summary>
		[NonSerialized]
		internal float m_fRadius;
		/// <summary>
		/// Visible zooming level outpoint point in ucircle-coordinates.
		/// </summary>
		/// <remarks>
		/// 0|0 mean that we are zoomed to 1|1 coordinate on chart.
		/// +1|0 mean that we are zoomed to 2|1 coordinate on chart
		/// </remarks>
		protected PointUnitCircle m_pucZoomCenter;
		/// <summary>
		/// Visible zooming level center coordinates in pixels.
		/// </summary>
		/// <remarks>
		/// In most cases the center of the view circle in drawing surface coordinates.
		/// X right and Y up from lower left corner of the graphics media.
		/// If either coordinate is Nan then value is invalid and must be recalculated.
		/// </remarks>
		[NonSerialized]
		private ElvaRo.RenderingDefinitions.PointFloat m_pfDrawCenter = new ElvaRo.RenderingDefinitions.PointFloat(Single.NaN, Single.NaN);
		/// <summary>
		/// During panning in drawing surface coords.
		/// </summary>
		[NonSerialized]
		internal ElvaRo.RenderingDefinitions.PointFloat m_pointPanStart;
		/// <summary>
		/// During panning in UC coords.
		/// </summary>
		[NonSerialized]
		internal ElvaRo.RenderingDefinitions.PointFloat m_PanStartZP;
		[NonSerialized]
		private bool m_bPanThresholdExceeded = false;
		[NonSerialized]
		private PointInt m_pointMouseZoomStart;
		[NonSerialized]
		private PointInt m_pointMouseZoomCurrent;
		[NonSerialized]
		private Stack<ZoomDefinition> m_stackZoomLevels = new Stack<ZoomDefinition>(10);
		private bool m_bConstructed = false;
		/// <summary>
		/// Must be of debugging use only!!!
		/// </summary>
		[NonSerialized]
		internal List<ElvaRo.RenderingEngine.DrawData> m_DebugDD = new List<ElvaRo.RenderingEngine.DrawData>();
		[NonSerialized]
		private int m_iPreviousTimerSeriesCount = 0;
		[NonSerialized]
		private bool m_bEventMarkerPositionsDirty = true;
		[NonSerialized]
		protected bool m_bViewDirty = true;
		private bool m_bSizingDirty = false;
		internal bool m_bZoomScaleDirty = true;
		[NonSerialized]
		protected bool m_bContentMaskDirty = true;
		internal LegendBoxRound m_legendBox;
		[NonSerialized]
		internal List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> m_listRoundAxisTitles;
		[NonSerialized]
		internal List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> m_listRoundSeriesTitles;
		[NonSerialized]
		private ElvaRo.RenderingEngine.DrawData m_ddContentMask = null;
		internal ElvaRo.WPF.BindableCharting.SeriesRound.SeriesBaseRound seriesFound;

		/// <summary>
		/// Initializes a new instance of the ViewRoundBase class with default initialization.
		/// </summary>
		internal ViewRoundBase() {
			Construct();
		}
		/// <summary>
		/// Initializes a new instance of the ViewRoundBase class to belong to the specified owner.
		/// </summary>
		/// <param name="owner">The XChart object that this view belongs to</param>
		internal ViewRoundBase(LightningChart owner) : base(owner) {
			Construct();
		}
		/// <summary>
		/// Common construction procedures for all constructors.
		/// </summary>
		protected virtual void Construct() {
			// Construction subscribes to chart events and creates child nodes, so a second run
			// would duplicate them. It throws instead.
			if(m_bConstructed) {
				throw new Exception("Constructing item second time!");
			}

			if(m_chart != null) {
				m_chart.RenderingEngineChanged += new LightningChart.RenderingEngineChangedHandler(HandleRenderDeviceChange);
			}
			m_pucZoomCenter = new PointUnitCircle(0, 0, this);
			Margins = new Thickness(10, 30, 10, 10);

			CreateFillGraph();

			CreateLegendBox();
			CreateZoomPanOptions();

			// Without a chart, a 100×100 placeholder size gives the margin area finite dimensions,
			// so CalcNaturalDiameter below does not produce NaN from empty geometry.
			if(m_chart != null) {
				SizeChanged(m_chart.m_iClientSizeW, m_chart.m_iClientSizeH);
			} else {
				SizeChanged(100, 100);
			}

			// Must follow SizeChanged, because the natural diameter is taken from the margin area
			// that sizing computes.
			m_fDiameterNaturalPx = CalcNaturalDiameter();
			// With force set, no zoom or pan events fire during construction.
			// SetInitialZoomFactors also does nothing when there is no chart yet.
			SetInitialZoomFactors(true);

			m_listRoundAxisTitles = new List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>(10);
			m_listRoundSeriesTitles = new List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>(10);

			// Set before creating the border so a repeat call of Construct is detected.
			m_bConstructed = true;
			CreatetbMarginBorder();
		}
		private void SettbMarginBorder(ThinBorder value){
			if(m_tbMarginBorder != null && m_tbMarginBorder != value) {
				m_tbMarginBorder.Dispose();
			}

			m_tbMarginBorder = value;

			if(m_tbMarginBorder != null){
				m_tbMarginBorder.SetSubNodeOwners(this);
			}
			else{
				// Assigning null does not leave the view without a border; a new hidden default
				// border is created.
				CreatetbMarginBorder();
			}
		}

		protected virtual void CreatetbMarginBorder() {
			m_tbMarginBorder = new ThinBorder(this, false);
			// SetCurrentValue keeps any local value or binding that the user applies later.
			SetCurrentValue(BorderProperty, m_tbMarginBorder);
			m_tbMarginBorder.SetCurrentValue(ThinBorder.VisibleProperty, false);
		}

		private void CreateFillGraph() {
			if(m_fillGraph != null) {
				m_fillGraph.Dispose();
			}

			m_fillGraph = new Fill(this);
			ChartTools.SetColor(ref m_fillGraph.m_colorUI,DefaultColors.GraphBackground,ref m_fillGraph.m_color);
			ChartTools.SetColor(ref m_fillGraph.m_colorGradientUI,DefaultColors.GraphBackgroundGradient,ref m_fillGraph.m_colorGradient);
			m_fillGraph.m_enumGradientFillType = GradientFill.Radial;

			m_fillGraph.SetCurrentValue(Fill.ColorProperty, m_fillGraph.m_colorUI);
			m_fillGraph.SetCurrentValue(Fill.GradientColorProperty, m_fillGraph.m_colorGradientUI);
			m_fillGraph.SetCurrentValue(Fill.GradientFillProperty, m_fillGraph.m_enumGradientFillType);

			SetCurrentValue(View2D.GraphBackgroundProperty, m_fillGraph);
		}

		/// <summary>
		/// Releases the unmanaged resources allocated by the object and optionally also the managed resources.
		/// </summary>
		/// <param name="disposing">true to dispose both managed and unmanaged resources; false to dispose only unmanaged resources.</param>
		protected override void Dispose(bool disposing) {
			// Child objects are disposed only on an explicit dispose. The references are cleared
			// below in both cases.
			if(disposing) {
				FreeDrawData();
				// Unsubscribes from the rendering-engine event so the chart no longer holds this
				// view alive.
				if(m_chart.IsValidRef(false)) {
					m_chart.RenderingEngineChanged -= new LightningChart.RenderingEngineChangedHandler(HandleRenderDeviceChange);
				}

				foreach(AnnotationRound item in GetAnnotations(false)) {
					item.Dispose();
				}

				// Free up legend box and series titles
				if(m_listRoundAxisTitles != null) { m_listRoundAxisTitles.DisposeAllAndClear(); }
				if(m_listRoundSeriesTitles != null) { m_listRoundSeriesTitles.DisposeAllAndClear(); }

				if(m_legendBox != null) {
					m_legendBox.Dispose();
				}

				if(m_tbMarginBorder != null) {
					m_tbMarginBorder.Dispose();
				}
				if(m_pucZoomCenter != null) {
					m_pucZoomCenter.Dispose();
				}

				m_DebugDD.DisposeAllAndClear();
			}

			m_tbMarginBorder = null;
			m_listRoundSeriesTitles = null;
			m_listRoundAxisTitles = null;
			m_legendBox = null;
			m_DebugDD = null;
			m_ddContentMask = null;
			m_pucZoomCenter = null;

			base.Dispose(disposing);
		}

		internal void FreeDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason reason) {
			m_freeDrawDataReason = reason;
			FreeDrawData();
		}

		/// <summary>
		/// Free up all the device -and machine specific cached resources.
		/// </summary>
		internal override void FreeDrawData() {
			FreeMarkersDrawData();
			FreeZoomDrawData();
			FreeAnnotationsDrawData(m_freeDrawDataReason);

			if(m_legendBox != null) {
				m_legendBox.FreeDrawData();
			}
			if(m_fillGraph != null) {
				m_fillGraph.FreeDrawData();
			}

			m_ddContentMask.NullSafeDispose();
			m_ddContentMask = null;
			m_DebugDD.DisposeAllAndClear();

			base.FreeDrawData();
		}
		public virtual void FreeMarkersDrawData( bool creatingDeviceOrDisposing = false ) {
			IEnumerator<RoundEventMarkerBase> iter = GetEventMarkerEnumerator(false);
			if(iter == null) {
				return;
			}
			while(iter.MoveNext()) {
				iter.Current.FreeDrawData(creatingDeviceOrDisposing);
			}
		}
		internal void FreeAnnotationsDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason reason = ElvaRo.Common.InternalEnums.FreeDrawDataReason.PropertyChanged) {
			MultiList<AnnotationRound> annotItems = GetAnnotations(false);
			if(annotItems != null) {
				foreach(AnnotationRound item in annotItems) {
					item.FreeDrawData(reason);
				}
			}
		}
		/// <summary>
		/// Free all series drawdata.
		/// </summary>
		/// <param name="engineChanged">If true rendering engine has been changed</param>
		internal override void FreeAllSeriesDrawData(bool engineChanged = false) {
			foreach(RoundItemBase series in GetAllSeries()) {
				series.FreeDrawData(engineChanged);
			}
		}
		/// <summary>
		/// Method for freeing legend box series icons
		/// </summary>
		internal override void PendingFreeLegendBoxIconData() {
			base.PendingFreeLegendBoxIconData();

			foreach(RoundItemBase series in GetAllSeries()) {
				series.FreeLegendBoxIconData();
			}
		}
		/// <summary>
		/// Free up any draw data related to the zooming state.
		/// </summary>
		protected override void FreeZoomDrawData() {
			ZoomPanOptionsRound zpo = GetZoomPanOptions();
			if(zpo != null) {
				if(zpo.ZoomOutRectFill != null) { zpo.ZoomOutRectFill.FreeDrawData(); }
				if(zpo.ZoomRectFill != null) { zpo.ZoomRectFill.FreeDrawData(); }
			}

			base.FreeZoomDrawData();
		}
		/// <summary>
		/// Sets the node that has been given this ChartNode. Derived classes that have
		/// References to another ChartNode should call this function with 'this' as their
		/// owner when derived version has been called.
		/// </summary>
		/// <param name="ownerNode">The new ownerNode</param>
		/// <returns>True if owner has changed</returns>
		/// <remarks>This is usually the function most derived class overrides for their
		/// subnodes. Function may be larger however if there are several subnodes.</remarks>
		internal override bool SetSubNodeOwners(IChartNodeInt ownerNode) {
			// True only when the view gets its first owner, which is when real client sizes become
			// available.
			bool bTemp = ownerNode != null && m_chart == null;

			// Unsubscribe from the current chart before the owner may change, so a chart swap does
			// not leave a handler on the old chart or subscribe twice.
			if(m_chart.IsValidRef(false)) {
				m_chart.RenderingEngineChanged -= new LightningChart.RenderingEngineChangedHandler(HandleRenderDeviceChange);
			}

			bool ret = base.SetSubNodeOwners(ownerNode);

			if(m_chart.IsValidRef(false)) {
				m_chart.RenderingEngineChanged += new LightningChart.RenderingEngineChangedHandler(HandleRenderDeviceChange);
				if(bTemp) {
					// First attachment: recompute the layout from the chart's client size and
					// reset zoom without firing events.
					SizeChanged(m_chart.m_iClientSizeW, m_chart.m_iClientSizeH);
					SetInitialZoomFactors(true);
				}
			}

			IEnumerator<RoundEventMarkerBase> iterMarkers = GetEventMarkerEnumerator(false);
			if(iterMarkers != null) {
				while(iterMarkers.MoveNext()) {
					if(iterMarkers.Current != null) {
						ret |= iterMarkers.Current.SetSubNodeOwners(this);
					}
				}
			}

			MultiList<AnnotationRound> annotItems = GetAnnotations(false);
			if(annotItems != null) {
				foreach(AnnotationRound item in annotItems) {
					if(item != null) {
						ret |= item.SetSubNodeOwners(this);
					}
				}
			}

			if(m_legendBox != null) { ret |= m_legendBox.SetSubNodeOwners(this); }

			List<RoundItemBase> seriesItems = GetAllSeries();
			int iTemp = seriesItems.Count;
			// A changed series count invalidates all cached series drawings and, if the legend is
			// visible, its icons.
			if(iTemp != m_iPreviousTimerSeriesCount) {
				FreeAllSeriesDrawData();
				if(m_legendBox != null && m_legendBox.m_bVisible) {
					FreeAllLegendBoxIconData();
				}
				m_iPreviousTimerSeriesCount = iTemp;
			}
			foreach(RoundItemBase seriesItem in seriesItems) {
				ret |= seriesItem.SetSubNodeOwners(this);
			}

			return ret;
		}
		/// <summary>
		/// Must ensure that disposed resources are recreated after deserialization.
		/// </summary>
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context) {
			// Re-initialize private variables
			m_fDiameterNaturalPx = Single.NaN;
			m_dOuterDiameter = 0.0;
			m_dOuterRadSq = 0.0;
			m_dContentDiameter = 0.0;
			m_fRadius = 0;
			m_pfDrawCenter = new ElvaRo.RenderingDefinitions.PointFloat(Single.NaN, Single.NaN);
			m_pointPanStart = new ElvaRo.RenderingDefinitions.PointFloat();
			m_PanStartZP = new ElvaRo.RenderingDefinitions.PointFloat();
			m_bPanThresholdExceeded = false;
			m_pointMouseZoomStart = new PointInt();
			m_pointMouseZoomCurrent = new PointInt();
			m_stackZoomLevels = new Stack<ZoomDefinition>(10);
			m_DebugDD = new List<ElvaRo.RenderingEngine.DrawData>();
			m_iPreviousTimerSeriesCount = 0;
			m_bEventMarkerPositionsDirty = true;
			m_bViewDirty = true;
			m_bContentMaskDirty = true;

			// Others
			m_listRoundAxisTitles = new List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>(10);
			m_listRoundSeriesTitles = new List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>(10);

			// Container DrawDatas should be re-created by container deserializer
			m_ddContentMask = null;
			// Recomputed last, after the geometry fields above have been reset.
			m_fDiameterNaturalPx = CalcNaturalDiameter();
		}

		/// <summary>
		/// Copies the private state of the source object.
		/// </summary>
		protected override void ClonePrivates(Freezable sourceFreezable) {
			base.ClonePrivates(sourceFreezable);
			ViewRoundBase source = sourceFreezable as ViewRoundBase;
			// Only the series count is copied. The remaining private state is left to be rebuilt
			// by the normal dirty flags.
			m_iPreviousTimerSeriesCount = source.m_iPreviousTimerSeriesCount;
		}
		#endregion

		// --------------------------------------------------------------------

		#region --- Abstract members ---
		protected abstract RectangleXYF GetDataBounds();
		internal abstract IEnumerator GetLegedBoxObjectContainersIterator();
		internal abstract MultiList<AnnotationRound> GetAnnotations(bool reverse = false);
		internal abstract List<RoundItemBase> GetAllSeries();
		internal abstract IEnumerator<RoundEventMarkerBase> GetEventMarkerEnumerator(bool Reversed = false);
		internal abstract ZoomPanOptionsRound GetZoomPanOptions();
		#endregion

		#region --- Properties ---
		internal ElvaRo.RenderingDefinitions.PointFloat DrawingCenter {
			get {
				return m_pfDrawCenter;
			}
			private set {
				QuietSetDrawingCenter(value);
			}
		}
		internal void QuietSetDrawingCenter(ElvaRo.RenderingDefinitions.PointFloat center) {
			// The mask depends on the drawing center, so only a real change marks it dirty. The
			// Quiet form fires no events.
			if(m_pfDrawCenter != center) {
				m_bContentMaskDirty = true;
				m_pfDrawCenter = center;
			}
		}

		#endregion

		#region --- User specified settings ---

		/// <summary>
		/// Changes center of zooming level.
		/// </summary>
		protected virtual bool SetZoomCenter(PointUnitCircle newCenter, bool emitEvents = true) {
			PointUnitCircle oldCenter = m_pucZoomCenter;
			// Setting the same center is a no-op and fires no events.
			if(oldCenter == newCenter) {
				return false;
			}

			bool panCommit = true;
			if(emitEvents) {
				// A handler that sets Cancel stops the change. Panned then does not fire and false
				// is returned.
				panCommit = !FireBeforePanningEvent(newCenter);
			}

			if(panCommit) {
				// The existing center object is updated in place rather than replaced, so its
				// change notification reaches ChildPropertyChanged.
				m_pucZoomCenter.SetValues(newCenter);
			}

			if(emitEvents & panCommit) {
				FirePannedEvent(oldCenter);
			}

			return panCommit;
		}

		/// <summary>
		/// Changes level of zoom.
		/// 1.0 is default value. 2.0 shows 2x more information in both dimensions.
		/// 1.0 always shows something. Values below 1.0 are not supported.
		/// </summary>
		protected bool SetZoomScale(double newZoomScale, bool emitEvents = true) {
			if(newZoomScale == m_dZoomScale) {
				return false;
			}

			double oldZoomScale = m_dZoomScale;

			bool zoomCommit = true;
			if(emitEvents) {
				zoomCommit = !FireBeforeZoomingEvent((float)newZoomScale);
			}

			if(zoomCommit) {
				// Negative scales are stored as their absolute value. The BeforeZooming event
				// still reports the value as passed.
				if(newZoomScale < 0) { newZoomScale = -newZoomScale; }
				m_dZoomScale = newZoomScale;
				// SetValue re-enters ZoomScaleChanged. That handler sees the already-equal field
				// and returns, so events are not fired twice.
				SetValue(ViewRoundBase.ZoomScaleProperty, newZoomScale);
				m_bZoomScaleDirty = true;
			}

			if(emitEvents & zoomCommit) {
				FireAfterZoomingEvent((float)oldZoomScale);
			}

			return zoomCommit;
		}

		private PointUnitCircle DrawCenterToZoomCenter(ElvaRo.RenderingDefinitions.PointFloat Dc) {
			// The drawing center's offset from the margin-area center, measured in radii, with Y
			// flipped because screen Y grows downward. Example: margin center (200,150), drawing
			// center (150,150), radius 100 gives a zoom center of (0.5, 0).
			ElvaRo.RenderingDefinitions.PointFloat temp = (m_pfMarginCenter - Dc) / m_fRadius;
			return new PointUnitCircle(temp.X, -temp.Y);
		}
		private ElvaRo.RenderingDefinitions.PointFloat ZoomCenterToDrawCenter(PointUnitCircle Zc) {
			ElvaRo.RenderingDefinitions.PointFloat pfMarginCenter = m_pfMarginCenter;
			ElvaRo.RenderingDefinitions.PointFloat tempZc = new ElvaRo.RenderingDefinitions.PointFloat((float)Zc.X,(float)( -Zc.Y));
			// Inverse of DrawCenterToZoomCenter. Example: zoom center (0.5, 0), margin center
			// (200,150), radius 100 gives a drawing center of (150,150). A positive X zoom center
			// moves the drawn circle left.
			return pfMarginCenter - tempZc * m_fRadius;
		}
		#endregion

		#region --- Notifications ---

		private void HandleRenderDeviceChange(RendererDeviceType rendererDevice, RenderDeviceInfo info, LightningChart chart, DateTime timeStamp) {
			HandleViewChanged();
		}
		#endregion

		#region --- Calculations ---
		internal float Diameter {
			get {
				return (float)m_dOuterDiameter;
			}
		}
		internal void ZoomNoRefresh(int startX, int startY, int stopX, int stopY) {
			lock(m_chart.m_renderingStateLock) {
				m_chart.m_iBeginEndUpdateCount++;
			}
			Zoom(startX, startY, stopX, stopY);

			lock(m_chart.m_renderingStateLock) {
				m_chart.m_iBeginEndUpdateCount--;
			}
		}

		internal void DoZoomByFactor(PointInt zoomAnchorPoint, double zoomFactor) {
			if(m_chart == null) {
				return;
			}

			// Factors near zero are forced to 0.001 so the division that follows cannot divide by
			// zero. A tiny negative value therefore also becomes positive. Larger negative values
			// pass through, and SetZoomScale later stores their absolute value.
			if(Math.Abs(zoomFactor) < 0.001) {
				zoomFactor = 0.001;
			}
			ElvaRo.RenderingDefinitions.PointFloat sizePF = ViewSize;

			ElvaRo.RenderingDefinitions.PointFloat zoomPointPF = new ElvaRo.RenderingDefinitions.PointFloat(zoomAnchorPoint.X, zoomAnchorPoint.Y);
			ElvaRo.RenderingDefinitions.PointFloat zoomPointFract = zoomPointPF / sizePF;

			ElvaRo.RenderingDefinitions.PointFloat zoomSizePF = sizePF / (float)zoomFactor;

			ElvaRo.RenderingDefinitions.PointFloat ltc2 = zoomPointFract * zoomSizePF;
			// The new center keeps the content under the anchor pixel in place while the view
			// shrinks by zoomFactor. Example: view width 400, margin area starting at 0 and 400
			// wide, anchor x 100, factor 2: the fraction is 0.25, the zoomed size 200 and ltc2 50,
			// so the center is 100 - 50 + 0 + 100 = 150.
			ElvaRo.RenderingDefinitions.PointFloat newCenterPF = zoomPointPF - ltc2 + m_rectfMarginArea.LTC() / sizePF * zoomSizePF + m_rectfMarginArea.SizeToPF() / sizePF * zoomSizePF / 2;
			PointUnitCircle newCenter = CoordsToUCValue(newCenterPF, false);

			DoZoomByFactor(newCenter, zoomFactor);
		}
		private void DoZoomByFactor(PointUnitCircle NewZoomCenter, double ZoomFactor) {
			bool bZoomChange = false;
			if(m_pucZoomCenter != NewZoomCenter || ZoomFactor != m_dZoomScale) {
				// The update counter is raised around the two setters so that nested change
				// handling does not redraw half-applied zoom state.
				lock(m_chart.m_renderingStateLock) {
					m_chart.m_iBeginEndUpdateCount++;
				}
				// The non-short-circuit | makes both SetZoomCenter and SetZoomScale run, so each
				// fires its own events even when the other reports no change.
				if(bZoomChange |
					SetZoomCenter(NewZoomCenter) |
					SetZoomScale(m_dZoomScale * ZoomFactor)) {
					HandleViewChanged();
				}
				lock(m_chart.m_renderingStateLock) {
					m_chart.m_iBeginEndUpdateCount--;
				}
			}

			// A redraw happens only when no outer BeginUpdate is active and the view was actually
			// marked dirty.
			if(m_chart.m_iBeginEndUpdateCount == 0 && m_bViewDirty) {
				m_chart.DoDrawChart();
			}
		}
		internal void UpdateZoomFactor(PointInt zoomAnchorPoint, double zoomFactor) {
			if(m_chart == null) {
				return;
			}

			if(Math.Abs(zoomFactor) < 0.001) {
				zoomFactor = 0.001;
			}
			ElvaRo.RenderingDefinitions.PointFloat sizePF = ViewSize;

			ElvaRo.RenderingDefinitions.PointFloat zoomPointPF = new ElvaRo.RenderingDefinitions.PointFloat(zoomAnchorPoint.X, zoomAnchorPoint.Y);
			ElvaRo.RenderingDefinitions.PointFloat zoomPointFract = zoomPointPF / sizePF;

			ElvaRo.RenderingDefinitions.PointFloat zoomSizePF = sizePF / (float)zoomFactor;

			ElvaRo.RenderingDefinitions.PointFloat ltc2 = zoomPointFract * zoomSizePF;
			ElvaRo.RenderingDefinitions.PointFloat newCenterPF = zoomPointPF - ltc2 + m_rectfMarginArea.LTC() / sizePF * zoomSizePF + m_rectfMarginArea.SizeToPF() / sizePF * zoomSizePF / 2;
			PointUnitCircle newCenter = CoordsToUCValue(newCenterPF, false);

			UpdateZoomFactor(newCenter, zoomFactor);

		}
		private void UpdateZoomFactor(PointUnitCircle newZoomCenter, double zoomFactor) {
			bool bZoomChange = false;
			if(m_pucZoomCenter != newZoomCenter || zoomFactor != m_dZoomScale) {
				lock(m_chart.m_renderingStateLock) {
					m_chart.m_iBeginEndUpdateCount++;
				}
				if(bZoomChange |
					SetZoomCenter(newZoomCenter) |
					SetZoomScale(zoomFactor)) {
					HandleViewChanged();
				}
				lock(m_chart.m_renderingStateLock) {
					m_chart.m_iBeginEndUpdateCount--;
				}
			}

			if(m_chart.m_iBeginEndUpdateCount == 0 && m_bViewDirty) {
				m_chart.DoDrawChart();
			}
		}

		internal void ZoomToCoordRect(RectangleXYF zoomRect) {
			bool bZoomChange = false;
			MathRoutines.MakeRectPositive(ref zoomRect);

			ElvaRo.RenderingDefinitions.PointFloat sizePF = ViewSize;
			ElvaRo.RenderingDefinitions.PointFloat zoomSizePF = zoomRect.SizeToPF();
			ElvaRo.RenderingDefinitions.PointFloat zoomCenterPF = zoomRect.LTC() + m_rectfMarginArea.LTC() / sizePF * zoomSizePF + m_rectfMarginArea.SizeToPF() / sizePF * zoomSizePF / 2;
			PointUnitCircle zoomCenter = CoordsToUCValue(zoomCenterPF, false);

			// BeginUpdateInternal/EndUpdateInternal bracket the center and scale change so that
			// both are applied before any redraw.
			m_chart.BeginUpdateInternal();
			bool bChanged = bZoomChange |
				SetZoomCenter(zoomCenter) |
				SetZoomScale((float)Math.Abs(sizePF.X * m_dZoomScale / zoomRect.Width));
			m_chart.EndUpdateInternal(true);
			if(bChanged) {
				HandleViewChanged();
			}

			if(m_chart.m_iBeginEndUpdateCount == 0 && m_bViewDirty) {
				m_chart.DoDrawChart();
			}
		}
		protected virtual void ZoomCenterChanged() {
			if(m_pucZoomCenter != null) {
				QuietSetDrawingCenter(ZoomCenterToDrawCenter(m_pucZoomCenter));
			}
		}

		/// <summary>
		/// Resets to center (0,0) and scale 1. With force set, no events fire and nothing can be
		/// cancelled.
		/// </summary>
		private bool SetInitialZoomFactors(bool force = false) {
			if(m_chart == null) {
				return false;
			}

			bool bZoomChange = false;
			// The temporary point is disposed after its values have been copied into the stored
			// center.
			using(PointUnitCircle temp = new PointUnitCircle(0, 0)){
				bZoomChange |= SetZoomCenter(temp, !force);
			}
			bZoomChange |= SetZoomScale(1.0, !force);

			return bZoomChange;
		}

		protected override void CalcMarginEffects() {
			base.CalcMarginEffects();

			// Margin changes alter the natural diameter and the drawing center, so both are
			// recomputed before the view is marked dirty.
			m_fDiameterNaturalPx = CalcNaturalDiameter();
			if(m_pucZoomCenter != null) {
				QuietSetDrawingCenter(ZoomCenterToDrawCenter(m_pucZoomCenter));
			}
			HandleViewChanged();
		}

		private float CalcNaturalDiameter() {
			// The natural diameter is the shorter side of the margin area, so the circle fits at
			// scale 1.
			ElvaRo.RenderingDefinitions.RectangleRD rectMargin = m_rectfMarginArea;
			return Math.Min(rectMargin.Width, rectMargin.Height);
		}
		#endregion

		#region --- Conversion methods ---
		/// <summary>
		/// Chart coordinates to view unit circle coords.
		/// </summary>
		/// <param name="screenCoords">coordinates to be converted. Result stored to same variable</param>
		/// <param name="useDip">Do we use Device independent pixels. True by default.</param>
		public void CoordsToUCValue(ref PointFloat screenCoords, bool useDip = true) {
			if(m_chart == null) {
				throw new ArgumentException("View does not have reference to chart.");
			}

			ElvaRo.RenderingDefinitions.PointFloat centerPF = DrawingCenter;
			double radius = m_fRadius;

			// tässä oletetaan että x suuntaisten arvojen jakamisessa voidaan käyttää vain x skaalakerrointa
			// ja y suuntaisten vain y skaalakerrointa
			screenCoords.X = (float)((screenCoords.X * (useDip ? m_chart.m_fDPIXCoeff : 1.0) - centerPF.X) / radius);
			screenCoords.Y = (float)((screenCoords.Y * (useDip ? m_chart.m_fDPIYCoeff : 1.0) - centerPF.Y) / -radius);
		}
		internal void CoordsToUCValue(ref ElvaRo.RenderingDefinitions.PointFloat screenCoords, bool useDip = true) {
			if(m_chart == null) {
				throw new ArgumentException("View does not have reference to chart.");
			}

			ElvaRo.RenderingDefinitions.PointFloat centerPF = DrawingCenter;
			double radius = m_fRadius;

			// tässä oletetaan että x suuntaisten arvojen jakamisessa voidaan käyttää vain x skaalakerrointa
			// ja y suuntaisten vain y skaalakerrointa
			screenCoords.X = (float)((screenCoords.X * (useDip ? m_chart.m_fDPIXCoeff : 1.0) - centerPF.X) / radius);
			screenCoords.Y = (float)((screenCoords.Y * (useDip ? m_chart.m_fDPIYCoeff : 1.0) - centerPF.Y) / -radius);
		}
		/// <summary>
		/// Chart coordinates to view unit circle coords.
		/// </summary>
		/// <param name="screenCoords">coordinates to be converted</param>
		/// <param name="useDip">Do we use Device independent pixels. True by default.</param>
		public PointUnitCircle CoordsToUCValue(PointFloat screenCoords, bool useDip = true) {
			CoordsToUCValue(ref screenCoords,useDip);
			return new PointUnitCircle(screenCoords.X,screenCoords.Y);
		}
		internal PointUnitCircle CoordsToUCValue(ElvaRo.RenderingDefinitions.PointFloat screenCoords, bool useDip = true) {
			CoordsToUCValue(ref screenCoords, useDip);
			return new PointUnitCircle(screenCoords.X, screenCoords.Y);
		}
		/// <summary>
		/// Converts unit circle coorinates to screen coordinates
		/// </summary>
		/// <param name="coords">Unit circle coords to be converted into drawing surface coords. Result stored into coords</param>
		/// <param name="useDip">Do we use Device independent pixels. True by default.</param>
		public void UCValueToCoord(ref PointFloat coords, bool useDip = true) {
			ElvaRo.RenderingDefinitions.PointFloat centerPF = DrawingCenter;
			double radius = m_fRadius;

			// tässä oletetaan että x suuntaisten arvojen jakamisessa voidaan käyttää vain x skaalakerrointa
			// ja y suuntaisten vain y skaalakerrointa
			coords.X = (float)((coords.X * radius + centerPF.X) / (useDip ? m_chart.m_fDPIXCoeff : 1.0));
			coords.Y = (float)((-coords.Y * radius + centerPF.Y) / (useDip ? m_chart.m_fDPIYCoeff : 1.0));
		}
		internal void UCValueToCoord(ref ElvaRo.RenderingDefinitions.PointFloat coords, bool useDip = true) {
			ElvaRo.RenderingDefinitions.PointFloat centerPF = DrawingCenter;
			double radius = m_fRadius;

			// tässä oletetaan että x suuntaisten arvojen jakamisessa voidaan käyttää vain x skaalakerrointa
			// ja y suuntaisten vain y skaalakerrointa
			coords.X = (float)((coords.X * radius + centerPF.X) / (useDip ? m_chart.m_fDPIXCoeff : 1.0));
			coords.Y = (float)((-coords.Y * radius + centerPF.Y) / (useDip ? m_chart.m_fDPIYCoeff : 1.0));
		}

		/// <summary>
		/// Converts unit circle coorinates to screen coordinates
		/// </summary>
		/// <param name="ucValue">Unit circle coords to convert into drawing surface coords</param>
		/// <param name="useDip">Do we use Device independent pixels. True by default.</param>
		public PointFloat UCValueToCoord(PointFloat ucValue, bool useDip = true) {
			UCValueToCoord(ref ucValue,useDip);
			return ucValue;
		}
		internal ElvaRo.RenderingDefinitions.PointFloat UCValueToCoord(ElvaRo.RenderingDefinitions.PointFloat ucValue, bool useDip = true) {
			UCValueToCoord(ref ucValue, useDip);
			return ucValue;
		}

		/// <summary>
		/// Converts unit circle coorinates to screen coordinates
		/// </summary>
		/// <param name="ucValue">Unit circle coords to convert into drawing surface coords</param>
		/// <param name="useDip">Do we use Device independent pixels. True by default.</param>
		public PointFloat UCValueToCoord(PointUnitCircle ucValue, bool useDip = true) {
			PointFloat temp = new PointFloat((Single)ucValue.X,(Single)ucValue.Y);
			UCValueToCoord(ref temp, useDip);
			return temp;
		}
		#endregion

		#region --- Event handling primitives ---
		internal override void ChildPropertyChanged(Object relayer, Object source, uint flags, String param) {

			// A zoom center change moves the drawing center, so view-dependent data is freed first
			// and the center is then recomputed.
			if(source == m_pucZoomCenter) {
				HandleViewChanged();
				ZoomCenterChanged();
			} else if(relayer is RoundItemBase) {
				if((source is RoundSeriesTitle) || ((flags & (uint)ElvaRo.Common.InternalEnums.PropertyApplyFlags.MARGINS_CHANGED) == (uint)ElvaRo.Common.InternalEnums.PropertyApplyFlags.MARGINS_CHANGED)) {
					((RoundItemBase)relayer).FreeDrawData();
				} else if((flags & (uint)ElvaRo.Common.InternalEnums.PropertyApplyFlags.DRAWPROPS_CHANGED) == (uint)ElvaRo.Common.InternalEnums.PropertyApplyFlags.DRAWPROPS_CHANGED) {
					((RoundItemBase)relayer).FreeDrawData();
				}
			} else if (relayer is AxisRoundBase) {
				// Any axis change can move event markers, so their positions are marked for
				// recalculation.
				m_bEventMarkerPositionsDirty = true;
				if((flags & (uint)ElvaRo.Common.InternalEnums.PropertyApplyFlags.DRAWDATA_CHANGED) == (uint)ElvaRo.Common.InternalEnums.PropertyApplyFlags.DRAWDATA_CHANGED) {
					(relayer as AxisRoundBase).FreeDrawData();
					// Only annotations and series bound to the changed axis lose their draw data.
					foreach(AnnotationRound item in GetAnnotations(false)) {
						if(item.m_axisPolar == relayer || item.m_axisSmith == relayer) {
							item.FreeDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason.None);
						}
					}
					foreach(SeriesBaseRound item in GetAllSeries()) {
						if(item.m_axisPolar == relayer || (item is SeriesBaseSmith && (item as SeriesBaseSmith).m_axisSmith == relayer)) {
							item.FreeDrawData(); // drawdata (not datacontainers), so no extra freeing
						}
					}
				}
			}
			if(relayer is AnnotationRound) {
				AnnotationRound anno = (AnnotationRound)relayer;
				if((flags & (uint)ElvaRo.Common.InternalEnums.PropertyApplyFlags.CHILD_ORDER_CHANGED) == (uint)ElvaRo.Common.InternalEnums.PropertyApplyFlags.CHILD_ORDER_CHANGED) {
					ChangeAnnotationOrder(anno, param, this);
				} else {
					anno.FreeDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason.None);
				}
			}

			// An axis-level state change frees legend icons, series, annotations and axes. A
			// normal state change frees only legend icons and series.
			if((flags & (uint)ElvaRo.Common.InternalEnums.PropertyApplyFlags.CHART_STATE_AXIS) == (uint)ElvaRo.Common.InternalEnums.PropertyApplyFlags.CHART_STATE_AXIS) {
				FreeAllLegendBoxIconData();
				FreeAllSeriesDrawData();
				FreeAnnotationsDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason.PropertyChanged);
				FreeAxesDrawData();
			} else if((flags & (uint)ElvaRo.Common.InternalEnums.PropertyApplyFlags.CHART_STATE_NORMAL) == (uint)ElvaRo.Common.InternalEnums.PropertyApplyFlags.CHART_STATE_NORMAL) {
				FreeAllLegendBoxIconData();
				FreeAllSeriesDrawData();
			}

			if(source is RoundAxisTitle) {
				// Axis titles appear in the legend, so a title change is treated as a legend
				// change.
				flags |= (uint)ElvaRo.Common.InternalEnums.PropertyApplyFlags.LEGENDBOX_CHANGED;
			}
			if(((flags & (uint)ElvaRo.Common.InternalEnums.PropertyApplyFlags.LEGENDBOX_CHANGED) == (uint)ElvaRo.Common.InternalEnums.PropertyApplyFlags.LEGENDBOX_CHANGED) ||
				((flags & (uint)ElvaRo.Common.InternalEnums.PropertyApplyFlags.SERIES_CHANGED) == (uint)ElvaRo.Common.InternalEnums.PropertyApplyFlags.SERIES_CHANGED)) {
				// Free series legend box icons if legendbox or series properties changed
				foreach(RoundItemBase series in GetAllSeries()) {
					series.FreeLegendBoxIconData();
				}
			}

			if(UpdateViewItemCount()) {
				FreeAllLegendBoxIconData();
			}

			// Passed upward with this view as the relayer, so the parent sees the change coming
			// from the view.
			base.ChildPropertyChanged(this, source, flags, param);
		}
		/// <summary>
		/// Handle a case where the view has changed. Use this to recalculate things that depend on the dimensions of the view.
		/// </summary>
		protected virtual void HandleViewChanged() {
			// Annotations and markers are positioned in pixels, so any change in center or size
			// makes their draw data stale.
			FreeAnnotationsDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason.PropertyChanged);
			FreeMarkersDrawData();
			if(m_pucZoomCenter != null) {
				QuietSetDrawingCenter(ZoomCenterToDrawCenter(m_pucZoomCenter));
			}

			m_bViewDirty = true;
			// This call does the pending sizing work, so the sizing flag is cleared.
			m_bSizingDirty = false;
			m_bContentMaskDirty = true;
		}
		internal override void SizeChanged(int width, int height) {
			// Axes and series are freed before base sizing, because their pixel geometry depends
			// on the new size.
			FreeAxesDrawData();
			FreeAllSeriesDrawData();

			base.SizeChanged(width, height);
		}

		/// <summary>
		/// Check if position in the chart is over graph or not.
		/// </summary>
		/// <param name="coord">Chart coordinate to check</param>
		/// <returns>True if coord is inside graph area</returns>
		protected override bool PositionOverGraph(CoordXY coord) {
			if(m_owner == null) { return true; }
			ElvaRo.RenderingDefinitions.PointFloat Pixel = new ElvaRo.RenderingDefinitions.PointFloat((float)coord.X, (float)coord.Y);
			double radius = m_dOuterRadSq;

			// Compares squared distance with the squared outer radius, which avoids a square root.
			// Without an owner, every position counts as over the graph.
			return Pixel.DistanceCbSquareTo(DrawingCenter) < radius;
		}

		/// <summary>
		/// Handle an event when a user interactive device is pressed.
		/// </summary>
		/// <param name="eventArguments">The user interactive device event arguments</param>
		/// <param name="eventType">The type of mouse event. Possible values are MouseDown, MouseMove, and MouseUp</param>
		/// <returns>True if event should not be processed futher by other event handlers.</returns>
		/// <remarks>The chart does not call this directly from the input device. Derived charts must implement this to call methods that need input event.</remarks>
		protected override bool DeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart) {
			if(m_chart == null) {
				return false;
			}

			base.DeviceButtonDown(eventArguments, eventType, chart);

			// Computed once, after base handling updates the over-graph flag.
			bool bIsOutsideGraphArea = !m_bUserInteractiveDeviceIsOverGraph;
			// Check first if title is selected
			if(m_chart.m_title != null && m_chart.m_title.m_bVisible && m_chart.m_title.m_bUserInteraction) {
				if(HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, m_chart.m_title)) {
					return true;
				}
			}

			// Scroll bars
			if(HandleHorizontalScrollBarsDeviceButtonDown(eventArguments, eventType, bIsOutsideGraphArea))
				return true;

			if(HandleVerticalScrollBarsDeviceButtonDown(eventArguments, eventType, bIsOutsideGraphArea))
				return true;

			ElvaRo.RenderingDefinitions.Double2 point = m_chart.m_d2UserInteractiveDeviceEventCoord;
			int intX = (int)point.X;
			int intY = (int)point.Y;

			// Check legend box
			if(m_legendBox != null && m_legendBox.m_bVisible && m_legendBox.m_bUserInteraction) {
				if(intX >= m_legendBox.m_borderRect.X && intX <= m_legendBox.m_borderRect.Right && intY >= m_legendBox.m_borderRect.Y && intY <= m_legendBox.m_borderRect.Bottom) {
					List<RoundItemBase> seriesItems = GetAllSeries();
					m_legendBox.m_seriesVisibleStateChanged = null;
					m_legendBox.m_seriesTitleMouseStateChanged = null;
					if(m_legendBox.m_bShowCheckboxes) {
						foreach(RoundItemBase series in seriesItems) {
							if(((LegendBoxObject)series).HandleButtonDownOrClickCheckBoxAndTitle(intX, intY, m_legendBox, this)) {
								return true;
							}
						}
					}else if(!m_legendBox.m_bMoveFromSeriesTitle) {
						foreach(RoundItemBase series in seriesItems) {
							if(((LegendBoxObject)series).HandleButtonDownOrClickTitleText(intX, intY, m_legendBox, this)) {
								return true;
							}
						}
					}
				}

				if(HandleDeviceButtonDownOnLegendBoxScrollBars(m_legendBox, eventArguments, eventType, bIsOutsideGraphArea)) return true;

				if(HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, m_legendBox)) {
					return true;
				}
			}

			// Check annoations
			foreach(AnnotationRound annotation in GetAnnotations(true)) {
				if(HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, annotation)) {
					return true;
				}
			}

			// Check axis titles
			if(0 < m_listRoundAxisTitles.Count) {
				// Titles are checked from last to first, so that the front-most title gets the
				// press.
				for(int i = m_listRoundAxisTitles.Count - 1; 0 <= i; i--) {
					if(m_listRoundAxisTitles[i].m_objectRelated is TitleBase) {
						TitleBase title = m_listRoundAxisTitles[i].m_objectRelated as TitleBase;
						if(HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, title)) {
							return true;
						}
					}
				}
			}

			// Check series titles
			if(0 < m_listRoundSeriesTitles.Count) {
				for(int i = m_listRoundSeriesTitles.Count - 1; 0 <= i; i--) {
					if(m_listRoundSeriesTitles[i].m_titleRelated != null) {
						if(HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, m_listRoundSeriesTitles[i].m_titleRelated as TitleBase)) {
							return true;
						}
					}
				}
			}

			// Check event markers. Currently never interactive. Here for future support and compatibility.
			IEnumerator<RoundEventMarkerBase> iterMarkers = GetEventMarkerEnumerator(true);
			while(iterMarkers.MoveNext()) {
				if(HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, iterMarkers.Current)) {
					return true;
				}
			}

			// Check axes etc
			if(DeviceButtonDownCheck(View2D.ObjectType.Axis, eventArguments, bIsOutsideGraphArea))
				return true;

			// Sectors get a back-layer pass (front false) before series and a front pass after.
			// Draggable sectors can then sit either behind or in front of series.
			if(DeviceButtonDownCheck(View2D.ObjectType.Sectors, eventArguments, bIsOutsideGraphArea, false))
				return true;

			if(DeviceButtonDownCheck(View2D.ObjectType.Series, eventArguments, bIsOutsideGraphArea))
				return true;

			// Do check sectors with buttondown so that sectors can be managed in draggable objects
			if(DeviceButtonDownCheck(View2D.ObjectType.Sectors, eventArguments, bIsOutsideGraphArea))
				return true;

			// Zoom and pan
			// Read mouse buttons
			bool bLeft = false, bMiddle = false, bRight = false;
			{
				bLeft=eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Primary);
				bMiddle=eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Tertiary);
				bRight=eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Secondary);

			}

			ZoomPanOptionsRound zpo = GetZoomPanOptions();

			// Check if any button is assigned to action 'zooming'
			if((zpo.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom && bLeft) ||
				(zpo.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom && bMiddle) ||
				(zpo.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom && bRight)){

				// eventArguments, pressed button was assigned to zoom action. Start zoom procedure
				m_mousedObject.Item = null;
				bool processEvents = true;
				// Check powered annotation first.
				if(m_chart.m_annotationMapPowered != null) {
					AnnotationXY anno = m_chart.m_annotationMapPowered;
					anno.m_bUserInteraction = true;
					if(HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, m_chart.m_annotationMapPowered)) {
						processEvents = false; // Powered annotation is active, so don't start zooming
					}
					anno.m_bUserInteraction = false;
					anno.m_bSelected = false;
					anno.m_eSelectedState = AnnotationBase.SelectedState.Idle;
				}

				if(processEvents) {
					m_pointMouseZoomStart = new PointInt(intX, intY);
					SetChartCursor(MouseCursors.Cross);
					ZoomPanState = ZoomPanState2D.Zooming;
				}

				// Clearing the rectangles stops an earlier preview from showing at the start of a
				// new drag.
				m_rectZoom = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
				m_rectZoomOut = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
				return true;
			}

			// Check if any button is assigned to action 'panning'
			if((zpo.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Pan && bLeft) ||
				(zpo.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Pan && bMiddle) ||
				(zpo.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Pan && bRight)) {

					// eventArguments, pressed button was assigned to pan action. Start pan procedure
					m_mousedObject.Item = null;
					m_pointPanStart = new ElvaRo.RenderingDefinitions.PointFloat(intX, intY);

					// The modifier key held back here keeps the previous pan start center instead
					// of capturing the current one.
					if(m_chart.GetModifierKeys() != LightningChart.m_KeyDebugZoom) {
						m_PanStartZP = m_pfDrawCenter;
					}

					ZoomPanState = ZoomPanState2D.Panning;

					return true;
			}
			return false;
		}
		/// <summary>
		/// Additional device button down checking. This is usually something that has similar functionality as series and axes.
		/// </summary>
		/// <param name="type">Type of the check</param>
		/// <param name="eventArguments">Event args recieved by the chart</param>
		/// <param name="bIsOutsideGraphArea">Is the mouse outside the graaph area</param>
		/// <param name="front">Check done to items in front or back normally. This is mostly important with draggable objects</param>
		/// <returns></returns>
		protected virtual bool DeviceButtonDownCheck(ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, bool front = true){ return false; }

		/// <summary>
		/// Handle an event when a user interactive device is released.
		/// </summary>
		/// <param name="eventArguments">The user interactive device event arguments</param>
		/// <param name="eventType">The type of mouse event. Possible values are wheel up, wheel down and click</param>
		/// <returns>True if event should not be processed futher by other event handlers.</returns>
		/// <remarks>The chart does not call this directly from the input device. Derived charts must implement this to call methods that need input event.</remarks>
		protected override bool DeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart) {
			if(m_owner == null) {
				return false;
			}

			base.DeviceButtonUp(eventArguments, eventType, chart);

			bool bIsOutsideGraphArea = !m_bUserInteractiveDeviceIsOverGraph;
			bool firstInteractedObject = true;
			bool bExit = false;

			// Check if title
			if(m_chart.m_title.m_bVisible && m_chart.m_title.m_bUserInteraction) {
				HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref firstInteractedObject, ref bExit, m_chart.m_title);
			}

			// Scroll bars
			HandleHorizontalScrollBarsDeviceButtonUp(eventArguments, eventType, bIsOutsideGraphArea, ref firstInteractedObject, ref bExit);
			HandleVerticalScrollBarsDeviceButtonUp(eventArguments, eventType, bIsOutsideGraphArea, ref firstInteractedObject, ref bExit);

			ElvaRo.RenderingDefinitions.Double2 point = m_chart.m_d2UserInteractiveDeviceEventCoord;
			int intX = (int)point.X;
			int intY = (int)point.Y;

			// Check legendbox actions
			if(m_legendBox != null && m_legendBox.m_bVisible) {
				m_legendBox.m_seriesVisibleStateChanged = null;
				m_legendBox.m_seriesTitleMouseStateChanged = null;
				if(m_legendBox.m_bShowCheckboxes) {
					foreach(RoundItemBase series in GetAllSeries()) {
						if(((LegendBoxObject)series).HandleButtonUpCheckBoxAndTitle(intX, intY, m_legendBox, this)) {
							if(m_legendBox.m_seriesVisibleStateChanged != null) {
								// The visibility toggle happens on release, and only when the
								// check-box handler reported a visible-state change.
								series.m_bVisible = !series.m_bVisible;
								series.SetCurrentValue(RoundItemBase.VisibleProperty,series.m_bVisible);
							}
							series.FreeDrawData();
							return true;
						}
					}
				}else if(!m_legendBox.m_bMoveFromSeriesTitle){
					foreach(RoundItemBase series in GetAllSeries()) {
						if(((LegendBoxObject)series).HandleButtonUpTitle(intX, intY, m_legendBox, this)) {
							return true;
						}
					}
				}

				HandleDeviceButtonUpOnLegendBoxScrollBars(m_legendBox, eventArguments, eventType, bIsOutsideGraphArea, ref firstInteractedObject, ref bExit);
				HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref firstInteractedObject, ref bExit, m_legendBox);
			}

			// Check all kinds of stuff
			// Annoations
			foreach(AnnotationRound annotation in GetAnnotations(true)) {
				HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref firstInteractedObject, ref bExit, annotation);
			}

			// Check axis titles
			for(int i = m_listRoundAxisTitles.Count - 1; 0 <= i; i--) {
				if(m_listRoundAxisTitles[i].m_objectRelated is TitleBase) {
					TitleBase title = m_listRoundAxisTitles[i].m_objectRelated as TitleBase;
					HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref firstInteractedObject, ref bExit, title);
				}
			}

			// Check series titles
			if(0 < m_listRoundSeriesTitles.Count) {
				for(int i = m_listRoundSeriesTitles.Count - 1; 0 <= i; i--) {
					if(m_listRoundSeriesTitles[i].m_titleRelated != null) {
						UserInteractiveObject uio = m_listRoundSeriesTitles[i].m_titleRelated as TitleBase;
						HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref firstInteractedObject, ref bExit, uio);
					}
				}
			}

			// Check event markers. Currently never interactive. Here for future support and compatibility.
			IEnumerator<RoundEventMarkerBase> iterMarkers = GetEventMarkerEnumerator(true);
			while(iterMarkers.MoveNext()) {
				HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref firstInteractedObject, ref bExit, iterMarkers.Current);
			}

			// Check axis
			DeviceButtonUpCheck(View2D.ObjectType.Axis, eventArguments, eventType, bIsOutsideGraphArea, ref firstInteractedObject, ref bExit);

			// Check sectors
			DeviceButtonUpCheck(View2D.ObjectType.Sectors, eventArguments, eventType, bIsOutsideGraphArea, ref firstInteractedObject, ref bExit);

			// Check series
			DeviceButtonUpCheck(View2D.ObjectType.Series, eventArguments, eventType, bIsOutsideGraphArea, ref firstInteractedObject, ref bExit);

			// Check sectors dragginf and dragswithdata
			DeviceButtonUpCheck(View2D.ObjectType.Sectors, eventArguments, eventType, bIsOutsideGraphArea, ref firstInteractedObject, ref bExit, false);

			// Zooming and panning
			if(ZoomPanState == ZoomPanState2D.Idle) {
				// The threshold latch is cleared only once the interaction has returned to idle.
				m_bPanThresholdExceeded = false;
			} else if(ZoomPanState == ZoomPanState2D.Zooming) {
				ZoomPanOptionsRound zpo = GetZoomPanOptions();
				if(zpo.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom ||
					zpo.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom ||
					zpo.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom) {
					// Zoom runs with the update counter raised, so the rectangle zoom does not
					// redraw in the middle of its steps.
					ZoomNoRefresh(m_pointMouseZoomStart.X, m_pointMouseZoomStart.Y, intX, intY);
					SetInteractiveObjectToIdle(m_mousedObject.Item as UserInteractiveObject);
					bExit = true;
				}

				m_rectZoom = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
				m_rectZoomOut = ElvaRo.RenderingDefinitions.RectangleRD.Empty;

				ZoomPanState = ZoomPanState2D.Idle;
			} else if(ZoomPanState == ZoomPanState2D.Panning) {
				ZoomPanState = ZoomPanState2D.Idle;
			}
			return bExit;
		}
		/// <summary>
		/// The mouse scroll wheel was moved.
		/// </summary>
		/// <param name="eventArguments">The user interactive device event arguments</param>
		/// <param name="chart">Reference to the chart that raised the event</param>.
		public override bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart) {
			ZoomPanOptionsRound zpo = GetZoomPanOptions();
			if(m_chart == null || zpo == null) {
				return false;
			}
			base.WheelScrolled(eventArguments, chart);

			// Wheel zooming is skipped while a scroll bar is being dragged and when the delta is
			// zero.
			if(zpo.m_mouseWheelZooming && m_chart.m_scrollBarUnderDragging == null && eventArguments.Delta != 0.0) {
				PointInt pixel = new ElvaRo.RenderingDefinitions.Double2(eventArguments.Position.X, eventArguments.Position.Y).ToPointInt(ElvaRo.Common.InternalEnums.RoundingType.Direct);
				if(eventArguments.Delta > 0.0) {
					// Wheel zoom-in factor is 1 + ZoomFactor × delta / 1000, capped at 8. Example:
					// delta 120 with ZoomFactor 1 gives 1.12.
					double ZoomFactor = 1.0 + (zpo.m_dZoomFactor) * eventArguments.Delta / 1000.0;

					if(ZoomFactor > 8.0) { ZoomFactor = 8.0; }

					DoZoomByFactor(pixel, ZoomFactor);
					ZoomPanState = ZoomPanState2D.Idle;

					return true;

				} else if(eventArguments.Delta < 0.0) {
					// Wheel zoom-out factor is 1 − ZoomFactor × |delta| / 1000, floored at 0.2.
					// Example: delta −120 gives 0.88. The floor keeps one wheel step from
					// shrinking the view more than fivefold.
					double ZoomFactor = 1.0 - (zpo.m_dZoomFactor) * (double)-eventArguments.Delta / 1000.0;
					if(ZoomFactor < 0.2) { ZoomFactor = 0.2; }

					DoZoomByFactor(pixel, ZoomFactor);
					ZoomPanState = ZoomPanState2D.Idle;

					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Handle an event when a user interactive device is released.
		/// </summary>
		/// <param name="interactingObjectFirst">Is this the first interacting object in the recursion. Function is recursive!!!</param>
		/// <param name="bIsOutsideGraphArea">True if mouse is outside graph area</param>
		/// <param name="bExit">Should recursion be stopped</param>
		protected virtual void DeviceButtonUpCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool interactedObjectFirst, ref bool bExit, bool front = true) {
			return;
		}
		protected override void HandleDeviceButtonUpAction(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool bMousedObjectFirst, ref bool bExit, UserInteractiveObject item) {
			if(item is AxisPolarBase) {
				// The axis under the pointer ends the release processing. When several objects
				// react, only the first stays active and later ones are set back to idle.
				bExit |= ((UserInteractiveObject)m_mousedObject.Item == item);
				AxisPolarBase axisRound = item as AxisPolarBase;
				if(axisRound.InteractiveDeviceStateChanged(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bIsOutsideGraphArea, false)) {
					if(axisRound.m_mouseOverState != AxisRoundBase.MouseOverState.Free) {
						if(!bMousedObjectFirst) { ViewBase.SetInteractiveObjectToIdle(axisRound); }
						bMousedObjectFirst = false;
						bExit = true;
						if(this.m_mousedObject.Item == null) {
							this.m_mousedObject.Item = item;
						}
					}
				}
			} else {
				base.HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, item);
			}
		}
		/// <summary>
		/// Overrides the DeviceButtonClick so that when mouse button is clicked, the object that
		/// should receive the HandleButtonClick event will have its readytohandle-flag on. If there are
		/// several objects overlapping in the same position, the one that is front-most gets the attention.
		/// </summary>
		/// <param name="eventArguments">The user interactive device event arguments</param>
		/// <param name="eventType">The type of the event that occured</param>
		/// <param name="chart">Reference to the chart that raised the event</param>
		/// <returns></returns>
		protected override bool DeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart) {
			UserDeviceCheckStarting();
			if(m_chart == null) {
				return false;
			}

			base.DeviceButtonClicked(eventArguments, eventType, chart);

			bool bIsOutsideGraphArea = !m_bUserInteractiveDeviceIsOverGraph;

			ElvaRo.RenderingDefinitions.Double2 point = m_chart.m_d2UserInteractiveDeviceEventCoord;
			int intX = (int)point.X;
			int intY = (int)point.Y;

			// Check title
			if(m_chart.m_title != null && m_chart.m_title.m_bVisible && m_chart.m_title.m_bUserInteraction) {
				m_chart.m_title.InteractiveDeviceStateChanged(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, bIsOutsideGraphArea);
				if(m_chart.m_title.m_interactionState != UserInteractiveObject.InteractionState.Idle) {
					m_mousedObject.Item = m_chart.m_title;
					return true;
				}
			}

			// Check chart scrollbars
			if(HandleHorizontalScrollBarsDeviceButtonClicked(eventArguments, eventType, bIsOutsideGraphArea))
				return true;

			if(HandleVerticalScrollBarsDeviceButtonClicked(eventArguments, eventType, bIsOutsideGraphArea))
				return true;

			// Check legend box
			if(m_legendBox != null && m_legendBox.m_bVisible && m_legendBox.m_bUserInteraction) {
				if(intX >= m_legendBox.m_borderRect.X && intX <= m_legendBox.m_borderRect.Right && intY >= m_legendBox.m_borderRect.Y && intY <=  m_legendBox.m_borderRect.Bottom) {
					m_legendBox.m_seriesVisibleStateChanged = null;
					m_legendBox.m_seriesTitleMouseStateChanged = null;

					IEnumerator iter = GetLegedBoxObjectContainersIterator();
					if(m_legendBox.m_bShowCheckboxes) {
						while(iter.MoveNext()) {
							if(((ILegendBoxObjectContainer)iter.Current).GetLegendBoxObject().HandleButtonDownOrClickCheckBoxAndTitle(intX, intY, m_legendBox, this)) {
								return true;
							}
						}
					}else if(!m_legendBox.m_bMoveFromSeriesTitle){
						while(iter.MoveNext()) {
							if(((ILegendBoxObjectContainer)iter.Current).GetLegendBoxObject().HandleButtonDownOrClickTitleText(intX, intY, m_legendBox, this)) {
								return true;
							}
						}
					}
				}

				if(HandleDeviceButtonClickedOnLegendBoxScrollBars(m_legendBox, eventArguments, eventType, bIsOutsideGraphArea))
					return true;

				m_legendBox.InteractiveDeviceStateChanged(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, !m_bUserInteractiveDeviceIsOverGraph);
				if(m_legendBox.m_interactionState != UserInteractiveObject.InteractionState.Idle) {
					m_mousedObject.Item = m_legendBox;
					return true;
				}
			}

			// Check annotations
			foreach(AnnotationRound annotation in GetAnnotations(true)) {
				annotation.InteractiveDeviceStateChanged(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bIsOutsideGraphArea);
				if(annotation.m_interactionState != UserInteractiveObject.InteractionState.Idle) {
					m_mousedObject.Item = annotation;
					if(annotation.m_bSelected) {
						bool bChangeMade = false;
						// Selecting one annotation deselects all others, so only one annotation is
						// selected at a time.
						foreach(AnnotationRound other in GetAnnotations()) {
							if(other != annotation && other.m_bSelected) {
								other.m_bSelected = false;
								other.FreeDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason.None);
								bChangeMade = true;
							}
						}

						if(bChangeMade) {
							// A change notification is sent only if something was actually
							// deselected, which avoids an empty redraw.
							ChildPropertyChanged(this, this, (uint)ElvaRo.Common.InternalEnums.PropertyApplyFlags.NONE, "");
						}
					}
					return true;
				}
			}

			// Check axis titles
			int numOfTitles = m_listRoundAxisTitles.Count;
			if(0 < numOfTitles) {
				for(int i = numOfTitles - 1; 0 <= i; i--) {
					if(m_listRoundAxisTitles[i].m_objectRelated is TitleBase) {
						TitleBase title = m_listRoundAxisTitles[i].m_objectRelated as TitleBase;
						title.InteractiveDeviceStateChanged(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bIsOutsideGraphArea);
						if(title.m_interactionState != UserInteractiveObject.InteractionState.Idle) {
							m_mousedObject.Item = title;
							return true;
						}
					}
				}
			}

			// Check series titles
			numOfTitles = m_listRoundSeriesTitles.Count;
			if(0 < numOfTitles) {
				for(int i = numOfTitles - 1; 0 <= i; i--) {
					if(m_listRoundSeriesTitles[i].m_titleRelated != null) {
						TitleBase title = m_listRoundSeriesTitles[i].m_titleRelated as TitleBase;
						title.InteractiveDeviceStateChanged(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bIsOutsideGraphArea);
						if(title.m_interactionState != UserInteractiveObject.InteractionState.Idle) {
							m_mousedObject.Item = title;
							return true;
						}
					}
				}
			}

			// Check event markers
			IEnumerator<RoundEventMarkerBase> iterMarkers = GetEventMarkerEnumerator(true);
			while(iterMarkers.MoveNext()) {
				iterMarkers.Current.InteractiveDeviceStateChanged(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bIsOutsideGraphArea);
				if(iterMarkers.Current.m_interactionState != UserInteractiveObject.InteractionState.Idle) {
					m_mousedObject.Item = iterMarkers.Current;
					return true;
				}
			}

			// Check other click or whatever
			if(DeviceButtonClickCheck(View2D.ObjectType.Axis, eventArguments, eventType, bIsOutsideGraphArea))
				return true;

			if(DeviceButtonClickCheck(View2D.ObjectType.Sectors, eventArguments, eventType, bIsOutsideGraphArea))
				return true;

			if(DeviceButtonClickCheck(View2D.ObjectType.Series, eventArguments, eventType, bIsOutsideGraphArea))
				return true;

			if(DeviceButtonClickCheck(View2D.ObjectType.Sectors, eventArguments, eventType, bIsOutsideGraphArea, false))
				return true;

			return false;
		}
		/// <summary>
		/// Additional device button down checking. This is usually something that has similar functionality as series and axes.
		/// </summary>
		/// <param name="type">Type of the check</param>
		/// <param name="eventArguments">Event args recieved by the chart</param>
		/// <param name="bIsOutsideGraphArea">Is the mouse outside the graaph area</param>
		/// <param name="front">Check done to items in front or back normally. This is mostly important with draggable objects</param>
		protected virtual bool DeviceButtonClickCheck(ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType,  bool bIsOutsideGraphArea, bool front = true) {
			return false;
		}

		/// <summary>
		/// Necessary method where things can be put to be performed before the check starts.
		/// </summary>
		protected virtual void UserDeviceCheckStarting() { }
		/// <summary>
		/// Handle an event when a user interactive device is moved.
		/// </summary>
		/// <param name="eventArguments">The user interactive device event arguments</param>
		/// <param name="eventType">Type of the user interactive device event</param>
		/// <returns>True if event should not be processed futher by other event handlers.</returns>
		/// <remarks>
		/// The chart does not call this directly from the input device. Derived charts must implement this to call methods that need input event.
		/// </remarks>
		protected override bool UserInteractiveDeviceMoved(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart) {
			UserDeviceCheckStarting();
			if(m_owner == null) {
				return false;
			}

			base.UserInteractiveDeviceMoved(eventArguments, eventType, chart);
			bool bIsOutsideGraphArea = !m_bUserInteractiveDeviceIsOverGraph;

			ElvaRo.RenderingDefinitions.Double2 point = m_chart.m_d2UserInteractiveDeviceEventCoord;
			int intX = (int)point.X;
			int intY = (int)point.Y;

			// Act only if mouse really moves
			if(MoveOnSameCoordinate(intX, intY)) {
				return false;
			}

			UserInteractiveObject mousedItem = null;

			// Handle moving in case we are not zooming or panning
			if(ZoomPanState == ZoomPanState2D.Idle) {

				// Check for mislabeled mouse item. This should not happen unless exiting chart without moving the mouse i.e. to change view.
				if(m_mousedObject.Item is UserInteractiveObject) {
					UserInteractiveObject ub = m_mousedObject.Item as UserInteractiveObject;
					// An object still in an active state, such as being dragged, gets the move
					// first. An object that has gone idle is dropped from tracking.
					if(ub.m_interactionState != UserInteractiveObject.InteractionState.IdleOver && ub.m_interactionState != UserInteractiveObject.InteractionState.Idle && ub.m_interactionState != UserInteractiveObject.InteractionState.Release) {
						mousedItem = ub;
						if(HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, ub)) {
							return true;
						}

						m_mousedObject.Item = null;
					} else {
						if(ub.m_interactionState == UserInteractiveObject.InteractionState.Idle) {
							m_mousedObject.Item = null;
						}
					}
				}

				// Check chart title
				if(m_chart.m_title.m_bVisible && m_chart.m_title.m_bUserInteraction && m_chart.m_title != mousedItem) {
					if(HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, m_chart.m_title)) {
						return true;
					}
				}

				// Scroll bars
				if(HandleHorizontalScrollBarsDeviceMove(eventArguments, bIsOutsideGraphArea, mousedItem))
					return true;

				if(HandleVerticalScrollBarsDeviceMove(eventArguments, bIsOutsideGraphArea, mousedItem))
					return true;

				// Check legend
				if(m_legendBox != null) {
					m_legendBox.m_seriesVisibleStateChanged = null;
					m_legendBox.m_seriesTitleMouseStateChanged = null;
					if(m_legendBox.m_bVisible && m_legendBox.m_bUserInteraction && m_legendBox != mousedItem) {
						bool bSeriesHLChanged = false;
						// First check legendboxtitles for highlight
						if(m_legendBox.LegendBoxTitleStateUpdateEnabled()) {
							bool bInternalHighlight = false;

							IEnumerator iter = GetLegedBoxObjectContainersIterator();
							m_legendBox.m_bHasInternallyHighlightedTitle = false;
							while(iter.MoveNext()) {
								ChartNode itemField = (ChartNode)iter.Current;
								UserInteractiveObject uioField = iter.Current as UserInteractiveObject;
								IHighlightingItemInt hiItem = iter.Current as HighlightingItemBase;
								LegendBoxObject lboType = itemField is ILegendBoxObjectContainer ? (itemField as ILegendBoxObjectContainer).GetLegendBoxObject() : null;
								bool currentMoveOverTitle;
								if(uioField != null && lboType != null) {
									bool previousMoveOverTitle = uioField.m_bMoveOverTitle;
									// Only the first title under the pointer is highlighted. The
									// rest are explicitly cleared, so one highlight is shown at a
									// time.
									if(!bInternalHighlight && lboType.HandlePositionMoveTitle(intX, intY, m_legendBox, this)) {
										if(hiItem != null) {
											hiItem.SetInternalHL(true);
										}
										bSeriesHLChanged = true;
										bInternalHighlight = true;
									} else {
										if(hiItem != null) {
											hiItem.SetInternalHL(false);
										}
									}

									currentMoveOverTitle = uioField.m_bMoveOverTitle;
									if(previousMoveOverTitle != currentMoveOverTitle) {
										RaiseSeriesTitleMouseOverOnOffEvent(currentMoveOverTitle, itemField as HighlightingItemBase);
										bSeriesHLChanged = true;
									}
								}
							}

							if(bInternalHighlight) {
								m_legendBox.m_enumPrevState = m_legendBox.m_interactionState;
								m_legendBox.m_bHasInternallyHighlightedTitle = true;

								// The legend becomes the tracked object only if nothing else is
								// tracked already.
								if(((UserInteractiveObject)m_mousedObject.Item) == null) {
									m_mousedObject.Item = m_legendBox;
								}
								m_legendBox.m_bRefreshDraw = true;
								return true;
							}
						}

						// Highlights are cleared once, when the pointer has left the titles and
						// the legend has gone idle.
						if(m_legendBox.m_bHasInternallyHighlightedTitle && m_legendBox.m_interactionState == UserInteractiveObject.InteractionState.Idle) {
							IEnumerator iter = GetLegedBoxObjectContainersIterator();
							while(iter.MoveNext()) {
								IHighlightingItemInt hiItem = iter.Current as HighlightingItemBase;
								if(hiItem != null) {
									hiItem.SetInternalHL(false);
								}
							}
							m_legendBox.m_bHasInternallyHighlightedTitle = false;
						}

						if(HandleDeviceMoveOnLegendBoxScrollBars(m_legendBox, eventArguments, bIsOutsideGraphArea)) {
							if(bSeriesHLChanged) {
								m_legendBox.m_bRefreshDraw = true;
							}
							return true;
						}

						if(HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, m_legendBox)) {
							if(bSeriesHLChanged) {
								m_legendBox.m_bRefreshDraw = true;
							}
							return true;
						}
						if(bSeriesHLChanged) {
							return true;
						}
					}
				}

				// Check annoations
				foreach(AnnotationRound annotation in GetAnnotations(true)) {
					if(annotation.m_bVisible && annotation != mousedItem) {
						if(HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, annotation)) {
							return true;
						}
					}
				}

				// Check axis titles
				// Check for selected title first
				for(int i = m_listRoundAxisTitles.Count - 1; 0 <= i; i--) {
					if(m_listRoundAxisTitles[i].m_objectRelated is TitleBase) {
						TitleBase title = m_listRoundAxisTitles[i].m_objectRelated as TitleBase;
						if(title.m_bVisible && title != mousedItem) {
							if(HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, title)) {
								return true;
							}
						}
					}
				}

				// Check series titles
				for(int i = m_listRoundSeriesTitles.Count - 1; 0 <= i; i--) {
					if(m_listRoundSeriesTitles[i].m_titleRelated != null) {
						TitleBase title = m_listRoundSeriesTitles[i].m_titleRelated as TitleBase;
						if(title.m_bVisible && title != mousedItem) {
							if(HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, title)) {
								return true;
							}
						}
					}
				}

				// Check event markers
				IEnumerator<RoundEventMarkerBase> iterMarkers = GetEventMarkerEnumerator(true);
				while(iterMarkers.MoveNext()) {
					if(iterMarkers.Current != mousedItem) {
						if(HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, iterMarkers.Current)) {
							return true;
						}
					}
				}

				// Check series, axes and sectors
				if(HandleDeviceMoved(View2D.ObjectType.Axis, eventArguments, bIsOutsideGraphArea, mousedItem))
					return true;

				if(HandleDeviceMoved(View2D.ObjectType.Sectors, eventArguments, bIsOutsideGraphArea, mousedItem))
					return true;

				if(HandleDeviceMoved(View2D.ObjectType.Series, eventArguments, bIsOutsideGraphArea, mousedItem))
					return true;

				if(HandleDeviceMoved(View2D.ObjectType.Sectors, eventArguments, bIsOutsideGraphArea, mousedItem, false))
					return true;
			}

			// we can perform zooming or panning here, but only if we're outside movable objects
			if(ZoomPanState == ZoomPanState2D.Zooming) {
				m_pointMouseZoomCurrent = new PointInt(intX, intY);

				FreeZoomDrawData();

				RectangleXYF rect = new RectangleXYF(m_pointMouseZoomStart.X, m_pointMouseZoomStart.Y, m_pointMouseZoomCurrent.X - m_pointMouseZoomStart.X, m_pointMouseZoomCurrent.Y - m_pointMouseZoomStart.Y);


				FixZoomRectFromMouseLocations(ref rect);

				ElvaRo.RenderingDefinitions.PointFloat LTC = rect.LTC();
				ElvaRo.RenderingDefinitions.PointFloat RBC = rect.RBC();

				float startOfRectangleAreaX = LTC.X;
				float endOfRectangleAreaFinal = RBC.X;

				float startOfRectangleAreaY = LTC.Y;
				float endOfRectangleAreaY = RBC.Y;

				#region --- Draw zoom in/out rectangles ---
				// Catch rectangle 0 size rectangle
				if(startOfRectangleAreaY == endOfRectangleAreaY) {
					m_rectZoom = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
					m_rectZoomOut = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
					return true;
				}

				// A right-to-left drag shows the zoom-out preview unless right-to-left drags are
				// configured to zoom in.
				bool bUseZoomOutRect = m_pointMouseZoomStart.X > m_pointMouseZoomCurrent.X;
				ZoomPanOptionsRound zpo = GetZoomPanOptions();
				// If right to left zoom action is zooming out, form special rectangle
				if(!(zpo.m_rightToLeftZoomAction == RightToLeftZoomActionRound.RectangleZoomIn) && bUseZoomOutRect) {
					#region --- Is zoom out ---
					// Create regular rectangle as outer bounds
					ElvaRo.RenderingDefinitions.PointFloat[] points = {
																					 new ElvaRo.RenderingDefinitions.PointFloat(startOfRectangleAreaX, startOfRectangleAreaY),
																					 new ElvaRo.RenderingDefinitions.PointFloat(endOfRectangleAreaFinal, endOfRectangleAreaY),
																					 new ElvaRo.RenderingDefinitions.PointFloat(endOfRectangleAreaFinal, startOfRectangleAreaY),
																					 new ElvaRo.RenderingDefinitions.PointFloat(startOfRectangleAreaX, endOfRectangleAreaY)};

					ElvaRo.RenderingDefinitions.PointFloat[] pointsProcessed = {new ElvaRo.RenderingDefinitions.PointFloat(startOfRectangleAreaX, startOfRectangleAreaY),
																							  new ElvaRo.RenderingDefinitions.PointFloat(endOfRectangleAreaFinal, startOfRectangleAreaY),
																							  new ElvaRo.RenderingDefinitions.PointFloat(endOfRectangleAreaFinal, endOfRectangleAreaY),
																							  new ElvaRo.RenderingDefinitions.PointFloat(startOfRectangleAreaX, endOfRectangleAreaY),
																							  new ElvaRo.RenderingDefinitions.PointFloat(startOfRectangleAreaX, startOfRectangleAreaY)};

					FreeZoomDrawData();
					m_ddZoomRectCross = m_chart.m_rd.MakeLineDrawData(points, true, (float)zpo.m_zoomOutRectLine.m_dWidth, (ElvaRo.RenderingDefinitions.LinePattern)zpo.m_zoomOutRectLine.m_enumPattern, zpo.m_zoomOutRectLine.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)zpo.m_zoomOutRectLine.m_enumAntiAliasing, zpo.m_zoomOutRectLine.m_color.ToArgb(), zpo.m_zoomOutRectLine.m_enumJointMitering, true);
					m_ddZoomRect = m_chart.m_rd.MakeLineDrawData(pointsProcessed, false, (float)zpo.m_zoomOutRectLine.m_dWidth, (ElvaRo.RenderingDefinitions.LinePattern)zpo.m_zoomOutRectLine.m_enumPattern, zpo.m_zoomOutRectLine.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)zpo.m_zoomOutRectLine.m_enumAntiAliasing, zpo.m_zoomOutRectLine.m_color.ToArgb(), zpo.m_zoomOutRectLine.m_enumJointMitering, true);
					m_rectZoom = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
					// The stored zoom-out rectangle uses the smaller Y and the absolute height, so
					// it has a positive size whichever way the drag went vertically.
					m_rectZoomOut = new ElvaRo.RenderingDefinitions.RectangleRD(pointsProcessed[0].X, Math.Min(points[0].Y, points[1].Y), (points[1].X - points[0].X), Math.Abs(points[1].Y - points[0].Y));
					#endregion
				} else {
					#region --- Is zoom in ----
					ElvaRo.RenderingEngine.DrawData.Dispose(m_ddZoomRect);
					m_rectZoom = new ElvaRo.RenderingDefinitions.RectangleRD(startOfRectangleAreaX, startOfRectangleAreaY, endOfRectangleAreaFinal - startOfRectangleAreaX, endOfRectangleAreaY - startOfRectangleAreaY);
					m_rectZoomOut = ElvaRo.RenderingDefinitions.RectangleRD.Empty;

					m_ddZoomRect = m_chart.m_rd.MakeBorderRectDrawData(m_rectZoom, false, (float)zpo.m_zoomRectLine.m_dWidth, (ElvaRo.RenderingDefinitions.LinePattern)zpo.m_zoomRectLine.m_enumPattern, zpo.m_zoomRectLine.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)zpo.m_zoomRectLine.m_enumAntiAliasing, zpo.m_zoomRectLine.m_color.ToArgb(), zpo.m_zoomRectLine.m_enumJointMitering);
					#endregion
				}
				#endregion

				((IChartNodeInt)m_chart).ChildPropertyChanged(this, this, (uint)ElvaRo.Common.InternalEnums.PropertyApplyFlags.NONE, "");

				return true;
			} else if(ZoomPanState == ZoomPanState2D.Panning) {
				ElvaRo.RenderingDefinitions.PointFloat diff =  new ElvaRo.RenderingDefinitions.PointFloat(intX, intY) - m_pointPanStart;
				// Panning starts only after the pointer has moved at least the pan threshold on
				// either axis. Once exceeded, the flag stays set, so small movements keep panning
				// until the button is released.
				if(m_bPanThresholdExceeded || Math.Abs(diff.X) >= GetZoomPanOptions().m_iMousePanThreshold || Math.Abs(diff.Y) >= GetZoomPanOptions().m_iMousePanThreshold) {
					m_bPanThresholdExceeded = true;

					// The new drawing center is the center captured at button-down plus the total
					// pointer offset, not an incremental step. Repeated move events therefore do
					// not accumulate rounding error.
					SetZoomCenter(DrawCenterToZoomCenter(m_PanStartZP + diff));
					HandleViewChanged();
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Additional device move operations. This is usually something that has similar functionality as series and axes.
		/// </summary>
		/// <param name="type">Type of the check</param>
		/// <param name="eventArguments">Event args recieved by the chart</param>
		/// <param name="bIsOutsideGraphArea">Is the mouse outside the graaph area</param>
		/// <param name="front">Check done to items in front or back normally. This is mostly important with draggable objects</param>
		protected virtual bool HandleDeviceMoved(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments,  bool bIsOutsideGraphArea, UserInteractiveObject mibHandled, bool front = true) {
			return false;
		}
		internal void RaiseSeriesTitleMouseMoveOverOnOff(bool currentMoveOverTitle, HighlightingItemBase series) {
			if(series != null) {
				m_legendBox.RaiseSeriesTitleDeviceMoveOverOnOff(currentMoveOverTitle, series);
			}
		}
		private void RaiseSeriesTitleMouseOverOnOffEvent(bool bCurrentMoveOverTitle, HighlightingItemBase series) {
			if(series != null) {
				m_legendBox.RaiseSeriesTitleDeviceMoveOverOnOff(bCurrentMoveOverTitle, series);
			}
		}
		#endregion

		#region --- Child objects ---
		/// <summary>
		/// Creates the legend box of the view. Use SetLegendBox to set it, do not create it yourself elsewhere.
		/// </summary>
		protected abstract void CreateLegendBox();

		protected void SetLegendBox(LegendBoxRound value) {
			// The previous legend box is disposed only when a different one replaces it.
			if(m_legendBox != value && m_legendBox != null) {
				m_legendBox.Dispose();
			}
			m_legendBox = value;
			if(m_legendBox != null) {
				m_legendBox.SetSubNodeOwners(this);
			}

			// Legend box is always moved even though other things also have some icons that could be managed by freeing them separately which would result into more performance
			FreeAllLegendBoxIconData();
		}
		#endregion
		#region --- New methods ---
		internal bool MakePreRenderChecks() {
			// Sizing work that was deferred is applied once before rendering. True tells the
			// caller that layout changed.
			if(m_bSizingDirty) {
				HandleViewChanged();
				m_bSizingDirty = false;
				return true;
			}

			return false;
		}
		internal void MarkSizingDirty() {
			m_bSizingDirty = true;
		}
		internal void MarkContentMaskDirty() {
			m_bContentMaskDirty = true;
		}
		internal bool EventMarkerPositionsDirty{
			get{
				return m_bEventMarkerPositionsDirty;
			}
		}
		internal virtual void UpdateEventMarkerPositions() {
			m_bEventMarkerPositionsDirty = false;
		}
		internal virtual void MarkDrawn() {
			// Clears the dirty flags that a redraw consumes, so DoZoomByFactor does not redraw
			// again without a new change.
			m_bZoomScaleDirty = false;
			m_bViewDirty = false;
		}

		/// <summary>
		/// The zoom rectangle is first widened or heightened to the view aspect ratio, then
		/// normalised to positive size. With RectangleZoomAboutOrigin the start point becomes the
		/// center instead. Example: a start at (100,100) dragged 30 px right and 20 px down gives X
		/// 70, Y 80, width 60, height 40.
		/// </summary>
		private void FixZoomRectFromMouseLocations(ref RectangleXYF rect) {
			// take initial values
			FixAspectRatio(ref rect);

			// Fix negative rectangles
			if(!GetZoomPanOptions().m_bRectangleZoomAboutOrigin) {
				if(rect.Width < 0) {
					rect.X += rect.Width;
					rect.Width *= -1;
				}
				if(rect.Height < 0) {
					rect.Y += rect.Height;
					rect.Height *= -1;
				}
			} else {
				Single width = Math.Abs(rect.Width);
				Single height = Math.Abs(rect.Height);

				rect.X -= width;
				rect.Y -= height;
				rect.Width = 2 * width;
				rect.Height = 2 * height;
			}
		}
		protected void FixAspectRatio(ref RectangleXYF rect, bool center = false) {

			ElvaRo.RenderingDefinitions.PointFloat sizePF = ViewSize;

			// The rectangle is grown along one axis to match the view aspect, never shrunk, and
			// the drag direction sign is kept. Example: view 400×200 (aspect 2), rectangle 50×50:
			// the width becomes 100, and with center set X moves left by 25.
			float viewAspect = sizePF.X / sizePF.Y;
			float zworRatio = rect.Width / rect.Height;

			// A zero rectangle height makes zworRatio infinite or NaN, which sends execution to
			// the height branch.
			if( viewAspect > Math.Abs(zworRatio)) {
				float newWidth = viewAspect * Math.Abs(rect.Height) * (rect.Width > 0 ? 1 : -1);
				float dx = newWidth - rect.Width;
				rect.Width = newWidth;
				if(center) {
					rect.X -= dx / 2;
				}
			} else {
				float newHeight = Math.Abs(rect.Width) / viewAspect * (rect.Height > 0 ? 1 : -1);
				float dy = newHeight - rect.Height;
				rect.Height = newHeight;
				if(center) {
					rect.Y -= dy / 2;
				}
			}
		}
		internal virtual bool UpdateViewItemCount() {
			return false;
		}
		internal void UpdateCursor(UserInteractiveObject mousedObjectItem) {
			bool bPerformed = false;

			if(ZoomPanState == ZoomPanState2D.Zooming) {
				SetChartCursor(MouseCursors.Cross);
				bPerformed = true;
			}
			if(!bPerformed && ZoomPanState == ZoomPanState2D.Panning) {
				// The pan cursor appears only after the threshold has been exceeded, so a plain
				// click keeps the default cursor.
				if(m_bPanThresholdExceeded) {
					SetChartCursor(MouseCursors.Pan);
					bPerformed = true;
				}
			}
			if(!bPerformed && mousedObjectItem == null) {
				SetChartCursor(MouseCursors.Default);
			}
		}
		internal virtual bool FindClosestPoint(ElvaRo.RenderingDefinitions.PointFloat point, ref ElvaRo.RenderingDefinitions.PointFloat NewPoint) {
			List<RoundItemBase> items = GetAllSeries();

			ElvaRo.RenderingDefinitions.PointFloat tempPoint;
			ElvaRo.RenderingDefinitions.PointFloat closestPoint = new ElvaRo.RenderingDefinitions.PointFloat(Single.NaN, Single.NaN);
			double newDistance = Double.NaN;
			double closestDistance = Double.NaN;
			bool anyDataFound = false;

			foreach(SeriesBaseRound series in items) {
				if(series.AllowMarkerSnapping) {
					tempPoint = FindClosestPoint(point, series, out newDistance);
					// Keeps the nearest point over all series that allow snapping. NaN marks that
					// nothing has been found yet. seriesFound records the series that owns the
					// point.
					if(Double.IsNaN(closestDistance) || newDistance < closestDistance) {
						closestDistance = newDistance;
						closestPoint = tempPoint;
						anyDataFound = true;
						seriesFound = series;
					}
				}
			}

			if(anyDataFound) {
				// NewPoint is left untouched when no series allows snapping.
				NewPoint = closestPoint;
			}
			return anyDataFound;
		}

		internal abstract ElvaRo.RenderingDefinitions.PointFloat FindClosestPoint(ElvaRo.RenderingDefinitions.PointFloat point, SeriesBaseRound series, out double distSq);
		internal abstract void FindClosestDataPoint(ElvaRo.RenderingDefinitions.PointFloat point, SeriesBaseRound series, out double distSq, out double d1, out double d2);
		internal ElvaRo.RenderingEngine.DrawData GetContentAreaMask(AxisRoundBase roundAxis, bool clipInsideGraphEnabled, bool clipInnerCircleEnabled) {
			// The mask is cached until the drawing center or size marks it dirty. The cached mask
			// ignores the axis and clip flags of later calls.
			if(!m_bContentMaskDirty && m_ddContentMask != null) {
				return m_ddContentMask;
			}

			ElvaRo.RenderingDefinitions.PointFloat[] circlePoints = null;
			ElvaRo.RenderingDefinitions.RectangleRD rect;
			rect = new ElvaRo.RenderingDefinitions.RectangleRD();

			ElvaRo.RenderingEngine.DrawData sectorDrawData = m_ddContentMask;

			double outerR, innerR;

			if(roundAxis is AxisPolar) {
				if(!clipInsideGraphEnabled && clipInnerCircleEnabled) {
					// Percentage over 200 turns a diameter percentage into a radius. Example: grid
					// diameter 400 at 25 % gives an inner radius of 50. Here the mask is only the
					// inner circle, because inner and outer radius are equal.
					innerR = (roundAxis as AxisPolar).m_dGridDiameterMax * (roundAxis as AxisPolar).InnerCircleRadiusPercentage / 200.0;
					outerR = innerR;
				}else{
					outerR = m_dContentDiameter / 2.0;
					// With inner clipping, the inner radius is the content radius minus the
					// inner-circle radius, so the mask leaves out the hole in the middle.
					innerR = clipInnerCircleEnabled ? m_dContentDiameter / 2.0 - (roundAxis as AxisPolar).m_dGridDiameterMax * (roundAxis as AxisPolar).InnerCircleRadiusPercentage / 200.0 : outerR;
				}
			}else{
				outerR = m_dContentDiameter / 2.0;
				innerR = outerR;
			}
			// The existing draw data is passed by reference so the rendering engine can reuse it
			// instead of allocating a new mask.
			m_chart.m_rd.MakeCircleSectorDrawData(m_pfDrawCenter, 0, 2.0 * Math.PI, 0, 0, outerR, ElvaRo.RenderingDefinitions.ColorRD.White, ElvaRo.RenderingDefinitions.ColorRD.White, innerR, ref circlePoints, ref rect, ref sectorDrawData);

			m_ddContentMask = sectorDrawData;

			m_bContentMaskDirty = false;
			return m_ddContentMask;
		}

		internal ElvaRo.RenderingDefinitions.RectangleRD SetMarginClipping() {
			if(m_chart == null || m_chart.m_rd == null) { return ElvaRo.RenderingDefinitions.RectangleRD.Empty; }
			ElvaRo.RenderingEngine.IRenderingEngine rd = m_chart.m_rd;
			// Returns the previous clip rectangle so the caller can restore it with the overload
			// below.
			ElvaRo.RenderingDefinitions.RectangleRD previous = rd.GetClipRect();
			ElvaRo.RenderingDefinitions.RectangleRD current = m_rectfMarginArea;
			rd.SetClipRect(current);
			return previous;
		}
		internal void SetMarginClipping(ElvaRo.RenderingDefinitions.RectangleRD rect) {
			if(m_chart == null || m_chart.m_rd == null) { return; }
			m_chart.m_rd.SetClipRect(rect);
		}
		#endregion

		// --------------------------------------------------------------------

		#region --- ToString Methods ---
		public override String ToString() {
			return "Round chart view";
		}
		#endregion

		// --------------------------------------------------------------------

		#region --- Public methods ---
		#region --- General Miscellaneous ---
		/// <summary>
		/// Returns the size and center of the drawing area in pixels, i.e. the visible chart area
		/// </summary>
		/// <param name="diameter">Diameter of the chart area.</param>
		/// <param name="centerX">X position of the center of the chart area</param>
		/// <param name="centerY">Y position of the center of the chart area</param>
		/// <returns>If not initialized then returns false</returns>
		public bool GetChartDiameterAndCenter(out Int32 diameter, out Int32 centerX, out Int32 centerY) {
			diameter = 0;
			centerX = 0;
			centerY = 0;

			if(m_chart == null) {
				return false;
			} else {
				diameter = (Int32)m_dOuterDiameter;
				centerX = (Int32)m_pfDrawCenter.X;
				centerY = (Int32)m_pfDrawCenter.Y;
				return true;
			}
		}
		#endregion

		#region --- Zooming and Panning ---
		/// <summary>
		/// Perform a zoom
		/// </summary>
		/// <param name="startX">Screen X coordinate of the start point</param>
		/// <param name="startY">Screen Y coordinate of the start point</param>
		/// <param name="stopX">Screen X coordinate of the end point</param>
		/// <param name="stopY">Screen Y coordinate of the end point</param>
		[Description("Zoom the chart in or out.")]
		public void Zoom(Int32 startX, Int32 startY, Int32 stopX, Int32 stopY) {
			bool bZoomChange = false;

			// Preview rectangles are released before any early return, so a cancelled zoom leaves
			// no outline on screen.
			if(null != m_ddZoomRect) {
				m_ddZoomRect.Dispose();
				m_ddZoomRect = null;
			}
			if(null != m_ddZoomRectCross) {
				m_ddZoomRectCross.Dispose();
				m_ddZoomRectCross = null;
			}

			// Holding Escape at button-up cancels the rectangle zoom after its preview draw data
			// has been released.
			if(System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.Escape)) { return; }

			// Read general zoom/pan options
			ZoomPanOptionsRound zpo = GetZoomPanOptions();

			if(m_chart == null || zpo == null || zpo.m_rectangleZoomingThreshold == null) { return; }

			bool bFinalRectangleZoomInMode = false;

			bool bChangeScaleAndCenter = true; // Scale and center variables not touched in certain circumstances

			// Check for rectangle zoom threshold success
			if(Math.Abs(startX - stopX) <= zpo.m_rectangleZoomingThreshold.m_iX || Math.Abs(startY - stopY) <= zpo.m_rectangleZoomingThreshold.m_iY) { return; }

			// Process rectangle area zoom
			RectangleXYF zoomRect = new RectangleXYF(startX, startY, stopX - startX, stopY - startY);

			FixZoomRectFromMouseLocations(ref zoomRect);

			RightToLeftZoomActionRound r2lza = zpo.m_rightToLeftZoomAction;
			// A right-to-left drag runs the configured action. Left-to-right always performs a
			// rectangle zoom-in, and a purely vertical drag does neither.
			if(stopX < startX) {
				#region --- Check zoom stack ---
				if(r2lza == RightToLeftZoomActionRound.PopFromZoomStack) {
					if(m_stackZoomLevels.Count > 0) {
						bool bMakeChanges = true;
						ZoomDefinition tempZoomDef = m_stackZoomLevels.Pop();
						// If the top of the stack equals the current state, it is discarded and
						// the entry below it is used, so that one right-to-left drag actually
						// changes the view. An empty stack falls back to zooming to the labels
						// area.
						if(tempZoomDef.ZoomCenter.X == m_pucZoomCenter.X && tempZoomDef.ZoomCenter.Y == m_pucZoomCenter.Y && tempZoomDef.ZoomFactor == m_dZoomScale) {
							if(m_stackZoomLevels.Count > 0) {
								tempZoomDef = m_stackZoomLevels.Pop();
							} else {
								r2lza = RightToLeftZoomActionRound.ZoomToLabelsArea;
								bMakeChanges = false;
							}
						}

						if(bMakeChanges) {
							lock(m_chart.m_renderingStateLock) {
								m_chart.m_iBeginEndUpdateCount++;
							}
							if(bZoomChange |
								SetZoomCenter(tempZoomDef.ZoomCenter, false) |
								SetZoomScale(tempZoomDef.ZoomFactor)) {
								HandleViewChanged();
							}
							lock(m_chart.m_renderingStateLock) {
								m_chart.m_iBeginEndUpdateCount--;
							}
						}
					} else {
						r2lza = RightToLeftZoomActionRound.ZoomToLabelsArea;
					}
					// Stack popping restores a stored state, so that state is not pushed back onto
					// the stack at the end.
					bChangeScaleAndCenter = false;
				}
				#endregion
				#region --- Zooming level based on default settings ---
				if(r2lza == RightToLeftZoomActionRound.DefaultSettings) {
					ZoomToFit(ZoomAreaRound.DefaultSettings);
				}
				#endregion
				#region -- Zooming level based on labels area ---
				if(r2lza == RightToLeftZoomActionRound.ZoomToLabelsArea) {
					ZoomToLabelsArea();
				}
				#endregion
				#region --- Zooming level based on data extremes ---
				if(r2lza == RightToLeftZoomActionRound.ZoomToData) {
					ZoomToData();
				}
				#endregion
				#region --- Activate rectangle zoom mode ---
				if(r2lza == RightToLeftZoomActionRound.RectangleZoomIn) {
					bFinalRectangleZoomInMode = true;
				}
				#endregion
				#region --- Zoom out ---
				if(r2lza == RightToLeftZoomActionRound.ZoomOut) {
					// Zoom out divides the current scale by the configured ZoomFactor. Example:
					// scale 4 and factor 2 gives 2.
					if(SetZoomScale((float)(m_dZoomScale * (1.0 / zpo.ZoomFactor))))
						HandleViewChanged();
				}
				#endregion
			} else if(stopX > startX) {
				bFinalRectangleZoomInMode = true;
			}



			if(bFinalRectangleZoomInMode) {
				ZoomToCoordRect(zoomRect);
			}

			// Push current state to stack if final action was either the regular zoom or pre-defined 'rectangle zoom in'
			if(bChangeScaleAndCenter) {
				// Every other completed zoom pushes the resulting center and scale, which a later
				// PopFromZoomStack drag can return to. The scale is stored as a float.
				m_stackZoomLevels.Push(new ZoomDefinition { ZoomCenter = new PointUnitCircle(m_pucZoomCenter.X, m_pucZoomCenter.Y), ZoomFactor = (float)m_dZoomScale });
			}
		}
		public void ZoomByFactor(PointInt zoomCenterCoord, float zoomFactor, bool UseDIP = true) {
			PointUnitCircle pixelUC = CoordsToUCValue(new PointFloat(zoomCenterCoord.X, zoomCenterCoord.Y), UseDIP);
			DoZoomByFactor(pixelUC, zoomFactor);
		}
		/// <summary>
		/// Fit the view to one of the zoom areas.
		/// </summary>
		/// <param name="zoomArea">The area where the view should be fitted</param>
		public void ZoomToFit(ZoomAreaRound zoomArea = ZoomAreaRound.Data) {
			switch(zoomArea) {
				case ZoomAreaRound.Data:
					ZoomToData();
					break;
				case ZoomAreaRound.LabelsArea:
					ZoomToLabelsArea();
					break;
				case ZoomAreaRound.DefaultSettings:
					if(SetInitialZoomFactors()) {
						HandleViewChanged();
					}
					break;
				default:
					HandleChartMessage(MessageSeverity.Warning, MessageType.MissingImplementation, "ZoomArea selection is without implementation in the ZoomToFit method. Zoom operation cancelled");
					break;
			}
		}

		private void ZoomToData() {
			RectangleXYF zoomRect = GetDataBounds();
			FixAspectRatio(ref zoomRect, true);

			ZoomToCoordRect(zoomRect);
		}

		/// <summary>
		/// Zoom to the defined labels area.
		/// </summary>
		public void ZoomToLabelsArea() {
			bool bZoomChange = false;
			ElvaRo.RenderingDefinitions.PointFloat zoomPadding = GetZoomPadding().SizeAsRDPF();

			// The scale that makes the natural diameter fill the margin area minus the zoom
			// padding on its tighter axis. Example: margin 400×300, padding 40×40, natural
			// diameter 300 gives 260 / 300 ≈ 0.867.
			double zoomFactor = Math.Min(m_rectfMarginArea.Size.Width - zoomPadding.X, m_rectfMarginArea.Size.Height - zoomPadding.Y) / (double)m_fDiameterNaturalPx;
			double radius = CalcRadius(zoomFactor);

			// The offset between margin and padded-area centers, with Y flipped, is divided by the
			// radius at the new scale to give a unit-circle zoom center.
			ElvaRo.RenderingDefinitions.PointFloat centerOffset = m_rectfMarginArea.CenterWithOffset() - m_rectZoomPadArea.CenterWithOffset();
			centerOffset.Y *= -1;
			ElvaRo.RenderingDefinitions.PointFloat zoomCenter = centerOffset / (float)radius;

			// The scale is set before the center, so BeforePanning and Panned handlers already see
			// the new scale.
			bZoomChange |= SetZoomScale((float)zoomFactor);
			SetZoomCenter(new PointUnitCircle(zoomCenter.ToChart()));
		}

		protected double CalcRadius(double zoomFactor, AxisRoundBase axis) {
			double diameter = m_fDiameterNaturalPx * zoomFactor;

			return axis.GetDiameterInsideOutmostGridLine(diameter) / 2.0;
		}

		protected abstract double CalcRadius(double zoomFactor);
		#endregion

		#region --- Events ---
		/// <summary>
		/// The method that will handle the BeforeZooming event fired by this view
		/// </summary>
		[Category("Chart"), Description("Zooming is about to start.")]
		[field: NonSerialized]
		public event BeforeZoomingEventHandler BeforeZooming;
		/// <summary>
		/// The method that will handle the Zoomed event fired by this view
		/// </summary>
		[Category("Chart"), Description("Zooming has ended.")]
		[field: NonSerialized]
		public event ZoomedEventHandler Zoomed;
		/// <summary>
		/// The method that will handle the BeforePanning event fired by this view
		/// </summary>
		[Category("Chart"), Description("Panning is about to start.")]
		[field: NonSerialized]
		public event BeforePanningEventHandler BeforePanning;
		/// <summary>
		/// The method that will handle the Panned event fired by this view
		/// </summary>
		[Category("Chart"), Description("Panning has ended.")]
		[field: NonSerialized]
		public event PannedEventHandler Panned;

		protected virtual bool FireBeforePanningEvent(PointUnitCircle NewCenter) {
			if(BeforePanning != null) {
				BeforePanningRoundEventArgs args = new BeforePanningRoundEventArgs();
				args.Cancel = false;
				args.NewValue = NewCenter;
				// The old value is computed from the current drawing center, not read from the
				// stored zoom center.
				args.OldValue = CoordsToUCValue(DrawingCenter.RDConv(),false);
				BeforePanning(this, args);
				return args.Cancel;
			}
			return false;
		}
		protected virtual bool FirePannedEvent(PointUnitCircle OldCenter) {
			if(Panned != null) {
				PannedRoundEventArgs args = new PannedRoundEventArgs();
				args.CancelRendering = false;
				args.NewValue = CoordsToUCValue(DrawingCenter.RDConv(),false);
				args.OldValue = OldCenter;
				Panned(this, args);
				return args.CancelRendering;
			}
			return false;
		}
		protected virtual bool FireBeforeZoomingEvent(float NewScale) {
			if(BeforeZooming != null) {
				BeforeZoomingRoundEventArgs args = new BeforeZoomingRoundEventArgs();
				args.Cancel = false;
				args.NewValue = NewScale;
				args.OldValue = (float)ZoomScale;
				BeforeZooming(this, args);
				return args.Cancel;
			}
			return false;
		}
		protected virtual bool FireAfterZoomingEvent(float OldScale) {
			if(Zoomed != null) {
				ZoomedRoundEventArgs args = new ZoomedRoundEventArgs();
				args.CancelRendering = false;
				args.NewValue = (float)ZoomScale;
				args.OldValue = OldScale;
				Zoomed(this, args);
				return args.CancelRendering;
			}
			return false;
		}

		internal void StartPan(float x, float y) {
			// Captures the current drawing center and resets the latch, so Pan offsets are
			// relative to this call.
			m_PanStartZP = m_pfDrawCenter;
			m_bPanThresholdExceeded = false;

			ZoomPanState = ZoomPanState2D.Panning;
		}

		internal void Pan(float xDiff, float yDiff) {
			if(m_bPanThresholdExceeded || Math.Abs(xDiff) >= GetZoomPanOptions().m_iMousePanThreshold || Math.Abs(yDiff) >= GetZoomPanOptions().m_iMousePanThreshold) {
				m_bPanThresholdExceeded = true;
				ElvaRo.RenderingDefinitions.PointFloat diff = new ElvaRo.RenderingDefinitions.PointFloat(xDiff, yDiff);

				// Same rule as pointer panning: the offset is relative to the center captured by
				// StartPan, and the threshold applies until it has been exceeded once.
				SetZoomCenter(DrawCenterToZoomCenter(m_PanStartZP + diff));
				HandleViewChanged();
			}
		}
		#endregion

		#region --- General Dependency Properties ---
		/// <summary>Defines the ZoomScaleProperty dependency property.</summary>
		public static readonly DependencyProperty ZoomScaleProperty = DependencyProperty.Register("ZoomScale", typeof(Double), typeof(ViewRoundBase), new PropertyMetadata(1.0, ZoomScaleChanged));
		/// <summary>
		/// Zooming level.
		/// </summary>
		[Category("Chart"), Description("Current zooming level.")]
		public Double ZoomScale {
			get {
				return m_dZoomScale;
			}
			set {
				SetValue(ViewRoundBase.ZoomScaleProperty, value);
			}
		}
		private static void ZoomScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			ViewRoundBase view = d as ViewRoundBase;
			// The field comparison breaks the loop with SetZoomScale, which calls SetValue again.
			// The chart is invalidated only when the view became dirty.
			Double value = (Double)e.NewValue;

			if(view.m_dZoomScale != value) {
				if(view.SetZoomScale(value)) {
					view.HandleViewChanged();
				}
				if(view.m_bViewDirty){
					view.InvalidateChart((uint)Common.InternalEnums.PropertyApplyFlags.NONE);
				}
			}
		}
		
		/// <summary>
		/// Legendbox for the view. Do not create it yourself.
		/// </summary>
		internal static void LegendBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			ViewRoundBase viewXY = (ViewRoundBase)d;
			LegendBoxRound newValue = (LegendBoxRound)e.NewValue;

			// If simply setting to same value, ignore
			if(viewXY.m_legendBox == newValue && newValue != null) {
				return;
			}

			viewXY.SetLegendBox(newValue);

			viewXY.InvalidateChart((uint)Common.InternalEnums.PropertyApplyFlags.NONE);
		}
		#endregion
		#region --- AutoSizeMargins ---
		/// <summary>
		/// Automatically size margins based on legend box position and size.
		/// </summary>
		[Description("Automatically size margins based on LegendBox position and size. This is a dependency property.")]
		public Boolean AutoSizeMargins {
			get {
				return (Boolean)GetValue(ViewRoundBase.AutoSizeMarginsProperty);
			}
			set {
				SetValue(ViewRoundBase.AutoSizeMarginsProperty, value);
			}
		}
		/// <summary>Identifies the AutoSizeMargins dependency property.</summary>
		public static readonly DependencyProperty AutoSizeMarginsProperty = DependencyProperty.Register("AutoSizeMargins", typeof(Boolean), typeof(ViewRoundBase), new PropertyMetadata(false, AutoSizeMarginsChanged));
		private static void AutoSizeMarginsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			ViewRoundBase view = (ViewRoundBase)d;
			Boolean value = (Boolean)e.NewValue;

			uint flags = (uint)ElvaRo.Common.InternalEnums.PropertyApplyFlags.NONE;
			// Margins are recomputed only on a real change. Invalidation happens either way, with
			// a stronger flag after a change.
			if(value != view.m_bAutoSizeMargins) {
				view.m_bAutoSizeMargins = value;
				view.HandleMarginsChanged();
				flags = (uint)ElvaRo.Common.InternalEnums.PropertyApplyFlags.CHART_STATE_AXIS;
			}
			view.InvalidateChart(flags);
		}
		/// <summary>Defines the BorderProperty dependency property.</summary>
		public static readonly DependencyProperty BorderProperty = DependencyProperty.Register("Border", typeof(ThinBorder), typeof(ViewRoundBase), new PropertyMetadata(null, BorderChanged));
		/// <summary>
		/// Margin border options.
		/// </summary>
		[Category("Chart"), Description("Border Options")]
		public ThinBorder Border {
			get {
				return (ThinBorder)GetValue(BorderProperty);
			}
			set {
				SetValue(BorderProperty, value);
			}
		}

		private static void BorderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			ViewRoundBase thisObj = (ViewRoundBase)d;
			ThinBorder tbNew = (ThinBorder)e.NewValue;

			// Only the field is synced. The previous border is not disposed here.
			if(tbNew != thisObj.m_tbMarginBorder) {
				thisObj.m_tbMarginBorder = tbNew;
			}
			if(thisObj.m_bViewDirty){
				thisObj.InvalidateChart((uint)Common.InternalEnums.PropertyApplyFlags.NONE);
			}
		}
		#endregion
		#endregion
	}
}

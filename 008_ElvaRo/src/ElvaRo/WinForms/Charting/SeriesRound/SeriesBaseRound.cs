using System;
using System.Drawing;
using System.Resources;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Globalization;

using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.SeriesPolar;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Views.ViewRound;

using LightningChart = ElvaRo.WinForms.Charting.LightningChart;
using RenderData = ElvaRo.RenderingEngine.DrawData;
using PointColoringTarget = ElvaRo.WPF.BindableCharting.PointColoringTarget;

namespace ElvaRo.WinForms.Charting.SeriesRound
{
	#region SeriesBaseRound

	/// <summary> 
	/// Base class for all polar series.
	/// </summary>
	[Serializable, Description("PolarSeries base class.")]
	public abstract class SeriesBaseRound : RoundItemBase, IDisposable, IDDContainer, ILegendBoxObjectContainer, ILegendBoxItem
	{
		// Hooks that the subclasses override; the base does nothing.
		internal virtual bool GetNearestLeftDataPointIndex(out string titleText) { titleText = default; return false; }

		#region Resources

		/// <summary>
		/// Render buffers are rebuilt on demand and are not serialized; FreeDrawData and
		/// FreeDrawLegendBoxData release them and set them back to null.
		/// </summary>
		[NonSerialized]
		internal RenderData m_areaData;
		[NonSerialized]
		internal RenderData m_lineData;
		[NonSerialized]
		internal RenderData m_pointsData;
		[NonSerialized]
		internal RenderData m_legendLineData;
		[NonSerialized]
		internal RenderData m_legendPointsData;
		[NonSerialized]
		internal RenderData m_legendAreaData;
		/// <summary>
		/// Not serialized, so it reads false again after deserialization.
		/// </summary>
		[NonSerialized]
		internal bool m_bStateFlag = false;
		/// <summary>
		/// A redraw of the series' data is due.
		/// </summary>
		[NonSerialized]
		internal bool m_fRedrawRequested = true;

		/// <summary>
		/// Owner view.
		/// </summary>
		[NonSerialized]
		internal ViewRoundBase m_ownerView;

		#endregion

		#region Fields

		/// <summary>
		/// Initial capacity for point storage.
		/// </summary>
		internal const int ciPointInitialSize = 0;

		/// <summary>
		/// How to draw the connection between points.
		/// </summary>
		internal LineStyle m_lineStyle;
		internal bool m_bRecreateDefaults = true; // a null style/point/title is replaced by a new default

		/// <summary>
		/// Turn on/off lines connecting the points.
		/// </summary>
		internal bool m_bLineVisible = true;
		/// <summary>The series title anchor, the average of the point values (m_titleLocation).</summary>
		[NonSerialized]
		internal PointFloat m_pointValueAverage;

		/// <summary>
		/// Visibility state of points.
		/// </summary>
		internal bool m_bPointsVisible;

		/// <summary>
		/// Point rendering style.
		/// </summary>
		internal PointShapeStyle m_pointStyle;

		/// <returns>Point count internally.</returns>
		[NonSerialized]
		internal int m_iPointCount;

		/// <summary>
		/// Color style.
		/// </summary>
		internal PolarColorStyle m_ColorStyle;

		/// <summary>
		/// Gets the value range of the series within the given X range.
		/// </summary>
		public abstract bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax);

		/// <summary>
		/// If the series can be snapped to by markers (true) or is ignored (false).
		/// </summary>
		bool m_bAllowMarkerSnapping = true;

		/// <summary>
		/// Not serialized, so a deserialized series starts with the default of -1.
		/// </summary>
		[NonSerialized]
		internal int m_iAxisBinding = -1;

		/// <summary>
		/// Not serialized; OnDeserialized creates a new lock object, since the field initializer
		/// does not run during deserialization.
		/// </summary>
		[NonSerialized]
		internal object sync = new object();

		#endregion

		#region Constructors

		/// <summary>
		/// Default constructor for SeriesBaseRound.
		/// </summary>
		protected SeriesBaseRound()
		{
		}

		/// <summary>
		/// Constructs a new instance of the SeriesBaseRound class.
		/// </summary>
		/// <param name="owner">ViewRound that owns this object.</param>
		protected SeriesBaseRound(ViewRoundBase owner) : base(owner)
		{
			this.m_ownerView = owner;
		}

		#endregion

		/// <summary>
		/// Releases all resources used by this SeriesBaseRound instance.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Child styles are disposed only on an explicit Dispose, but the references are
			// cleared in both cases so the series never keeps pointing at disposed objects.
			if (disposing)
			{
				if (m_pointStyle != null)
					m_pointStyle.Dispose();
				if (m_lineStyle != null)
					m_lineStyle.Dispose();
				if (m_title != null)
					m_title.Dispose();
				if (m_palette != null)
					m_palette.Dispose();
			}
			m_lineStyle = null;
			m_title = null;
			m_pointStyle = null;
			m_palette = null;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Restores non-serialized state after deserialization.
		/// </summary>
		/// <param name="context">Streaming context.</param>
		[OnDeserialized()]
		void OnDeserialized(StreamingContext context)
		{
			// Field initializers and constructors do not run on deserialization, so the lock and
			// the legend box object are rebuilt here, and the legend bounds are flagged for
			// recalculation.
			sync = new object();
			m_iAxisBinding = -1;
			this.m_legendBoxObject = new LegendBoxObject(this);
			m_bRenderDataDirty = true;
		}

		/// <summary>
		/// Order matters: the styles, palette and title must exist before the LegendBoxObject is
		/// built around this series. Derived classes call this from their own constructors and
		/// extend it through base.Construct().
		/// </summary>
		protected virtual void Construct()
		{
			ConstructLineStyle();
			ConstructPoint();
			ConstructColors();
			ConstructTitle();
			this.m_legendBoxObject = new LegendBoxObject(this);
		}

		/// <summary>
		/// Initializes LineStyle.
		/// </summary>
		void ConstructLineStyle()
		{
			m_lineStyle = new LineStyle(this);
			m_lineStyle.m_dWidth = 2;
			m_lineStyle.m_enumAntiAliasing = LineAntialias.Normal;
		}

		/// <summary>
		/// Initializes PointStyle.
		/// </summary>
		void ConstructPoint()
		{
			m_pointStyle = new PointShapeStyle(this);
			// Sets the rendering colour and the UI colour together so the two stay in step.
			ChartTools.AssignColor(ref m_pointStyle.m_color1, ColorRD.Red, ref m_pointStyle.m_color1UI);
			ChartTools.AssignColor(ref m_pointStyle.m_color2, ColorRD.Black, ref m_pointStyle.m_color2UI);
			m_pointStyle.m_enumLinearGradientDirection = Direction.None;
			m_pointStyle.m_enumShape = Shape.Circle;
			m_pointStyle.m_dHeight = 10;
			m_pointStyle.m_dWidth = 10;
		}

		void ConstructColors()
		{
			m_palette = new ValueRangePalette();
		}

		/// <summary>
		/// Initializes SeriesTitle.
		/// </summary>
		void ConstructTitle()
		{
			m_title = new RoundSeriesTitle(this);
			m_title.m_bVisible = false;								//title
			m_title.m_strTitleText = "Series Title";
			m_title.m_dAngle = 0;
			ChartTools.AssignColorUI(ref m_title.m_colorUI, System.Drawing.Color.Red, ref m_title.m_color);
			// Shadow colour is black at alpha 200 of 255, which is partly transparent, offset 1
			// pixel right and 1 pixel down.
			ChartTools.AssignColor(ref m_title.m_shadow.m_color, ColorRD.FromArgb(200, ColorRD.Black), ref m_title.m_shadow.m_colorUI);
			m_title.m_shadow.m_style = TextShadowStyle.DropShadow;
			m_title.m_shadow.m_offset.m_iX = 1;
			m_title.m_shadow.m_offset.m_iY = 1;
		}

		/// <summary>
		/// Sets the line style and attaches it to this series.
		/// </summary>
		void ProcessLineStyle(LineStyle value)
		{
			// A non-null style is adopted and re-themed to match this series. A null is kept as
			// null unless m_bRecreateDefaults is set, in which case fresh defaults replace it.
			m_lineStyle = value;
			if (m_lineStyle != null)
			{
				m_lineStyle.ChangeParentChartNode(this);
				return;
			}
			if (m_bRecreateDefaults)
				ConstructLineStyle();
		}

		/// <summary>
		/// Sets the point style and attaches it to this series.
		/// </summary>
		void ProcessPointStyle(PointShapeStyle value)
		{
			m_pointStyle = value;
			if (m_pointStyle != null)
			{
				m_pointStyle.ChangeParentChartNode(this);
				return;
			}
			if (m_bRecreateDefaults)
				ConstructPoint();
		}

		/// <summary>
		/// Sets the title and attaches it to this series.
		/// </summary>
		void ProcessTitle(RoundSeriesTitle value)
		{
			m_title = value;
			if (m_title != null)
			{
				m_title.ChangeParentChartNode(this);
				return;
			}
			if (m_bRecreateDefaults)
				ConstructTitle();
		}

		/// <summary>
		/// Sets marker snapping. Returns true if the value changed.
		/// </summary>
		bool SetAllowMarkerSnapping(bool value)
		{
			// Returns false when nothing changed, so the caller can skip a repaint.
			if (m_bAllowMarkerSnapping == value)
				return false;
			m_bAllowMarkerSnapping = value;
			return true;
		}

		#region Properties

		/// <summary>
		/// Is line visible or not.
		/// </summary>
		[Description("Is line visible or not.")]
		public bool LineVisible
		{
			get
			{
				return m_bLineVisible;
			}
			set
			{
				m_bLineVisible = value;
				ExecPropertyChanged(this, this, Repaint.Series | Repaint.Data, "");
			}
		}

		/// <summary>
		/// Line style.
		/// </summary>
		[Description("Line style.")]
		public LineStyle LineStyle
		{
			get
			{
				return m_lineStyle;
			}
			set
			{
				ProcessLineStyle(value);
				ExecPropertyChanged(this, this, Repaint.Series | Repaint.Data, "");
			}
		}

		/// <summary>
		/// Are points visible or not.
		/// </summary>
		[Description("Are points visible or not.")]
		public bool PointsVisible
		{
			get
			{
				return m_bPointsVisible;
			}
			set
			{
				m_bPointsVisible = value;
				ExecPropertyChanged(this, this, Repaint.Series | Repaint.Data, "");
			}
		}

		/// <summary>
		/// Point style.
		/// </summary>
		[Description("Point style.")]
		public PointShapeStyle PointStyle
		{
			get
			{
				return m_pointStyle;
			}
			set
			{
				ProcessPointStyle(value);
				ExecPropertyChanged(this, this, Repaint.Series | Repaint.Data, "");
			}
		}

		/// <summary>
		/// Palette for color by Value.
		/// </summary>
		[Description("Palette for color by Value.")]
		public ValueRangePalette ValueRangePalette
		{
			get
			{
				return m_palette;
			}
			set
			{
				m_palette = value;
				ExecPropertyChanged(this, this, Repaint.Series | Repaint.Data, "");
			}
		}

		/// <summary>
		/// Turn on coloring by Value.
		/// </summary>
		[Description("Turn on coloring by Value.")]
		public PolarColorStyle ColorStyle
		{
			get
			{
				return m_ColorStyle;
			}
			set
			{
				m_ColorStyle = value;
				ExecPropertyChanged(this, this, Repaint.Series | Repaint.Data, "");
			}
		}

		/// <summary>
		/// Point count stored in the Points array.
		/// </summary>
		[Description("Point count stored in the Points array.")]
		public int PointCount
		{
			get
			{
				return m_iPointCount;
			}
		}

		/// <summary>
		/// Series title.
		/// </summary>
		[Description("Series title.")]
		public RoundSeriesTitle Title
		{
			get
			{
				return m_title;
			}
			set
			{
				ProcessTitle(value);
				ExecPropertyChanged(this, this, Repaint.All, "");
			}
		}

		/// <summary>
		/// Owner view.
		/// </summary>
		[Browsable(false), Description("Owner view.")]
		public ViewRoundBase OwnerView
		{
			get
			{
				return this.m_Parent as ViewRoundBase;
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
				return m_bVisible;
			}
			set
			{
				m_bVisible = value;
				ExecPropertyChanged(this, this, Repaint.All, "");
			}
		}

		/// <summary>
		/// Defines if the series is drawn outside the main chart circle.
		/// </summary>
		[Description("Defines if the series is drawn outside the main chart circle.")]
		public bool ClipInsideGraph
		{
			get
			{
				return !m_bDrawOutside;
			}
			set
			{
				// The stored flag is the inverse, m_bDrawOutside, so the negated value is passed.
				// A repaint is raised only when the value actually changes.
				if (this.SetDrawOutside(!value))
					ExecPropertyChanged(this, this, Repaint.Data, "");
			}
		}

		/// <summary>
		/// Defines if the series affects ZoomToFit operations.
		/// </summary>
		[Description("Defines if the series affects ZoomToFit operations.")]
		public bool IncludeInAutoFit
		{
			get
			{
				return m_bIncludeInAutoFit;
			}
			set
			{
				SetIncludeInAutoFit(value);
			}
		}

		/// <summary>
		/// Enlists the series title text in Legend box of the chart.
		/// </summary>
		[Description("Enlists the series title text in Legend box of the chart.")]
		public bool ShowInLegendBox
		{
			get
			{
				return m_bShowInLegendBox;
			}
			set
			{
				m_bShowInLegendBox = value;
				ExecPropertyChanged(this, this, Repaint.Series, "");
			}
		}

		/// <summary>
		/// Defines if the series can be snapped to by markers.
		/// </summary>
		[Description("Defines if the series can be snapped to by markers. ")]
		public bool AllowMarkerSnapping
		{
			get
			{
				return m_bAllowMarkerSnapping;
			}
			set
			{
				if (SetAllowMarkerSnapping(value))
					ExecPropertyChanged(this, this, Repaint.Series, "");
			}
		}

		/// <summary>
		/// Cursor tracking enabled.
		/// </summary>
		[Description("Cursor tracking enabled.")]
		public bool CursorTrackEnabled
		{
			get
			{
				return m_bEnableCursorTracking;
			}
			set
			{
				m_bEnableCursorTracking = value;
				ExecPropertyChanged(this, this, Repaint.All, "");
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Invalidates the series data. Call this method whenever underlying data changes.
		/// </summary>
		public virtual void InvalidateData()
		{
			PreCalculate();
			ExecPropertyChanged(this, this, Repaint.Data, "");
		}

		/// <summary>
		/// Returns series title text.
		/// </summary>
		public virtual string GetTitleText()
		{
			if (m_title == null)
				return string.Empty;
			else
				return m_title.m_strTitleText;
		}

		/// <summary>
		/// Pre-calculates screen coordinates of the points.
		/// </summary>
		internal void PreCalculate()
		{
			// Only polar series keep precalculated coordinates; for any other subclass this method
			// does nothing, including no invalidation.
			if (this is SeriesBasePolar)
			{
				SeriesBasePolar sbp = this as SeriesBasePolar;

				//pointfloats
				if (sbp.m_PreCalculatedPF.Length < sbp.m_aPoints.Length)
					sbp.m_PreCalculatedPF = new RenderingDefinitions.PointFloat[sbp.m_aPoints.Length];
				// The buffer is grown to the capacity of m_aPoints, but only the first
				// m_iPointCount entries are converted. With no polar axis, the old coordinates are
				// left in place.
				for (int i = 0; i < m_iPointCount; i++)
				{
					if (m_axisPolar != null)
						sbp.m_PreCalculatedPF[i] = ChartExtensions.PointToPointRD(m_axisPolar.ValueToCoord(sbp.m_aPoints[i], true));
				}

				//mark to force new bounding rectangle calculation
				m_bRenderDataDirty = true;
				//clear draw data structures, so visuals are recalculated on next draw.
				FreeDrawData();
				//invalidate by repaint type
				ExecPropertyChanged(this, this, Repaint.All, "");
			}
		}

		/// <summary>
		/// Interaction is turned off when user interaction is disabled, when there is no chart or
		/// renderer, or in the designer while clipping is on. Note that &amp; binds before ||.
		/// </summary>
		internal override bool ProcessUserInteraction(UserInteractiveDeviceEventArgs mea, UserInteractiveDeviceEventType eventType, ElvaRo.Common.InternalEnums.PositionOverStatus context, bool test, bool isDesigner, bool isEditing)
		{
			if (!m_bUserInteraction || this.m_Chart == null || this.m_Chart.m_rd == null || ClipInsideGraph & isDesigner)
			{
				m_eInteraction = InteractionState.Idle;
				return false;
			}

			base.ProcessUserInteraction(mea, eventType, context, test, isDesigner, isEditing);

			// A click, double click or button-up ends a drag. Tooltips and crosshair stay paused
			// for that event, and true is returned so the caller redraws.
			if (m_eInteraction == InteractionState.Drag && !m_bMouseOverItem)
			{
				if (eventType == UserInteractiveDeviceEventType.ButtonClicked || eventType == UserInteractiveDeviceEventType.ButtonDoubleClicked || eventType == UserInteractiveDeviceEventType.ButtonUp)
				{
					m_eInteraction = InteractionState.Idle;
					m_bFireUserInteractiveEvent = true;
					return true;
				}
			}

			if (m_eInteraction == InteractionState.Drag)
				m_bFireUserInteractiveEvent = true;

			// Returns true when the interaction state changed, or on every event while dragging,
			// so the dragged position keeps refreshing.
			return ((m_eInteraction != m_eInteractionPrev) || (m_eInteraction == InteractionState.Drag));
		}

		/// <summary>
		/// IDDContainer implementation.
		/// </summary>
		void IDDContainer.FreeDrawData()
		{
			FreeDrawData();
		}

		/// <summary>
		/// Sets draw data references to null.
		/// </summary>
		internal override void FreeDrawData(bool unused = false)
		{
			//mark to force new bounding rectangle calculation
			m_bRenderDataDirty = true;
			// Releasing the series buffers also drops the legend buffers and bounds, so everything
			// is rebuilt on the next draw.
			RenderData.DisposeAndNull(ref m_areaData);
			RenderData.DisposeAndNull(ref m_lineData);
			RenderData.DisposeAndNull(ref m_pointsData);
			FreeDrawLegendBoxData();
		}

		/// <summary>
		/// Sets draw data references to null.
		/// </summary>
		internal override void FreeDrawLegendBoxData()
		{
			RenderData.Dispose(m_legendLineData);
			RenderData.Dispose(m_legendPointsData);
			RenderData.Dispose(m_legendAreaData);
			m_legendLineData = null;
			m_legendPointsData = null;
			m_legendAreaData = null;

			if (this.m_legendBoxObject != null)
			{
				// Empty rectangles force the legend box to measure this item again.
				this.m_legendBoxObject.m_rectTitle = RectangleRD.Empty;
				this.m_legendBoxObject.m_rectCheckBox = RectangleRD.Empty;
			}
		}

		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			if (this.m_Chart == null || this.m_Chart.m_rd == null)
				return false;

			if (useDIP)
				UserInteractiveObject.DipToPixels(ref x, ref y);

			if (this is SeriesBasePolar)
			{
				var seriesBasePolar = this as SeriesBasePolar;
				// With InnerCircle clipping, a point inside the centre hole never hits the series.
				// On a reversed axis the hole corresponds to amplitudes above the maximum rather
				// than below the minimum.
				if (seriesBasePolar.CenterClipping == CenterClipping.InnerCircle)
				{
					//We are using InnerCircle, so we should not call IsPositionOver during the inner hole.
					if ((!m_axisPolar.m_bAmplitudeReversed) && m_axisPolar.CoordToValue(new PointFloat(x, y), true).Amplitude < m_axisPolar.m_dMinAmplitude)
						return false;

					if ((m_axisPolar.m_bAmplitudeReversed) && m_axisPolar.CoordToValue(new PointFloat(x, y), true).Amplitude > m_axisPolar.m_dMaxAmplitude)
						return false;
				}
			}

			// Hit-testing goes in the order points, then line, then area, and each is checked only
			// if that layer is drawn.
			if (m_bPointsVisible && this.m_Chart.m_rd.IsMouseOverDrawData(m_pointsData, x, y))
				return true;

			if (m_bLineVisible && this.m_Chart.m_rd.IsMouseOverDrawData(m_lineData, x, y))
				return true;
			if (this is AreaSeriesPolar && this.m_Chart.m_rd.IsMouseOverDrawData(m_areaData, x, y))
				return true;

			return false;
		}

		/// <summary>
		/// Changes coming from style, colour or palette children also need a data and view rebuild.
		/// A title change repaints the whole chart.
		/// </summary>
		internal override void ExecPropertyChanged(object sender, object obj, uint value, string name)
		{
			if (m_Parent != null)
			{
				if ((obj is PointShapeStyle))
				{
					value |= (uint) (Repaint.Data | Repaint.View);
				}
				else if ((obj is LineStyle))
				{
					value |= (uint) (Repaint.Data | Repaint.View);
				}
				else if ((obj is PolarColorStyle))
				{
					value |= (uint) (Repaint.Data | Repaint.View);
				}
				else if ((obj is ValueRangePalette))
				{
					value |= (uint)(Repaint.Data | Repaint.View);
				}
				else if ((obj is RoundAxisTitle))
				{
					value |= Repaint.Chart;
				}
			}

			base.ExecPropertyChanged(this, obj, value, name);
		}

		internal override bool ChangeParentChartNode(IChartNodeInt refNode)
		{
			bool bFlag = base.ChangeParentChartNode(refNode);

			if (m_lineStyle != null)
				bFlag |= m_lineStyle.ChangeParentChartNode(this);
			if (m_pointStyle != null)
				bFlag |= m_pointStyle.ChangeParentChartNode(this);
			if (m_title != null)
				bFlag |= m_title.ChangeParentChartNode(this);

			// Any theme change also makes the legend bounds stale.
			m_bRenderDataDirty |= bFlag;
			return bFlag;
		}

		#region 2015

		#region Methods

		/// <summary>
		/// Commas are treated as decimal points, so "1,5" parses as 1.5. Input with a thousands
		/// separator such as "1,000.5" does not parse. Any parse failure, including null, gives NaN
		/// and no exception.
		/// </summary>
		protected double ParseDouble(string value)
		{
			double result = Double.NaN;
			try
			{
				value = value.Replace(',', '.'); // replace decimal points with dots.
				result = Double.Parse(value, CultureInfo.InvariantCulture);
			}
			catch
			{ }
			return result;
		}

		#endregion

		#endregion

		#region 21.6

		bool SetIncludeInAutoFit(bool value)
		{
			if (this.m_bIncludeInAutoFit == value) return false;
			this.m_bIncludeInAutoFit = value;
			ExecPropertyChanged(this, this, Repaint.Data, "");
			return true;
		}

		#endregion

		#region ILegendBoxItem Members

		internal virtual void OnRenderLegendBox(int x, int y, int width, int height, bool seriesTypeChanged, IRenderingEngine renderingEngine, LegendBoxBase lightningGauge)
		{
			if (m_bLineVisible)
			{
				if (m_legendLineData == null || seriesTypeChanged)
				{
					RenderData.DisposeAndNull(ref m_legendLineData);
					m_legendLineData = renderingEngine.MakeLegendIconLineDrawData(
						width,
						new RenderingDefinitions.PointFloat[] { new RenderingDefinitions.PointFloat(x, y), new RenderingDefinitions.PointFloat(x + width, y) },
						false,
						(float)m_lineStyle.m_dWidth,
						ChartExtensions.ToLineDash(m_lineStyle.m_enumPattern),
						(ElvaRo.RenderingDefinitions.LineAntialias)m_lineStyle.m_enumAntiAliasing,
						m_lineStyle.natja.ToArgb(),
						ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, true, false
					);
				}
				// The clip rectangle is centred vertically on y: x, y−height/2, width, height.
				var rect = new RectangleRD(x, y - height / 2, width, height);
				if (LightningChart.ibiqq(lightningGauge, ref rect, false))
				{
					var prev = renderingEngine.GetClipRect();
					// render
					renderingEngine.SetClipRect(rect);
					// The previous clip is restored afterwards so later legend items are not
					// clipped to this entry.
					renderingEngine.DrawWithDrawData(m_legendLineData);

					renderingEngine.SetClipRect(prev);
				}
			}

			if (m_bPointsVisible)
			{
				// The bitmap is created again whenever its index is unset or the engine reports
				// that it is no longer valid.
				if (m_pointStyle.m_enumShape == Shape.Bitmap)
				{
					//create bitmap resource
					if (m_pointStyle.m_iTextureResourceImage < 0 || renderingEngine.IsTextureDisposed(m_pointStyle.m_iTextureResourceImage))
						m_pointStyle.m_iTextureResourceImage = renderingEngine.CreateTexture(m_pointStyle.m_bitmapImageRd, m_pointStyle.m_iBitmapAlphaLevel);
				}

				//create point batch resource
				if (m_legendPointsData == null || seriesTypeChanged)
				{
					float w = (float)m_pointStyle.m_dWidth;
					float h = (float)m_pointStyle.m_dHeight;

					// Marker size is changed to 2/3 of the legend cell only while the legend batch
					// is built, then restored. For example, a 30×15 cell gives a 20×10 marker,
					// while the series keeps its own marker size.
					m_pointStyle.m_dWidth = 2.0 * width / 3.0;
					m_pointStyle.m_dHeight = 2.0 * height / 3.0;

					renderingEngine.MakeShapeListDrawData(
						ref m_legendPointsData,
						new RenderingDefinitions.PointFloat[] { new RenderingDefinitions.PointFloat(x + width / 2, y) },
						ChartExtensions.ToShapeSettings(m_pointStyle),
						!m_bUserInteraction,
						false,
						null,
						PointColoringTarget.Off
					);

					m_pointStyle.m_dWidth = w;
					m_pointStyle.m_dHeight = h;
				}
				var rect = new RectangleRD(x, y - height / 2, width, height);
				if (LightningChart.ibiqq(lightningGauge, ref rect, false))
				{
					var prev = renderingEngine.GetClipRect();
					renderingEngine.SetClipRect(rect);
					//render
					renderingEngine.EnableAntiAlias(true);
					renderingEngine.DrawWithDrawData(m_legendPointsData);
					renderingEngine.EnableAntiAlias(false);

					renderingEngine.SetClipRect(prev);
				}
			}
		}

		void ILegendBoxItem.whdex(int x, int y, int width, int height, bool seriesTypeChanged, IRenderingEngine renderingEngine, LegendBoxBase lightningGauge)
		{
			OnRenderLegendBox(x, y, width, height, seriesTypeChanged, renderingEngine, lightningGauge);
		}

		#endregion

		#endregion
	}
	#endregion
}

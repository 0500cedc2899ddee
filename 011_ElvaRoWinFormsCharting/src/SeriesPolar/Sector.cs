/*
 * Draws and edits a sector on a polar view: a span between two angles and between two amplitudes,
 * bound to one polar axis. The axis is chosen by index into the owner's axis list. Property
 * setters store the values, keeping angles in both degrees and radians, and raise
 * NotifyPropertyChanged with dirty flags. InvokeRenderingData turns the angle and amplitude range
 * into pixel radii around the axis center, adjusts them for border and clipping, builds fill and
 * border draw data and places the title point. m_bForceReloadDD marks when that work must run
 * again. OnMouse drags the sector around the center, and IsPositionOver tests a point against the
 * same range in axis coordinates.
 */
namespace ElvaRo.WinForms.Charting.SeriesPolar
{
	using System;
	using System.ComponentModel;
	using System.Runtime.Serialization;

	using ElvaRo.RenderingDefinitions;
	using ElvaRo.WinForms.Charting.Views;
	using ElvaRo.WinForms.Charting.Views.ViewPolar;
	using ElvaRo.WinForms.Charting.Axes;
	using ElvaRo.WinForms.Charting.Titles;
	using ElvaRo.WinForms.Charting.TypeConverters;

	using ILegendBoxObjectContainer = ElvaRo.WinForms.Charting.Views.ILegendBoxObjectContainer;

	/// <summary>
	/// Sector class.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Sector class.")]
	public class Sector : DraggableObject, IDDContainer, ILegendBoxObjectContainer
	{
		#region Enums

		/// <summary>
		/// Edge style.
		/// </summary>
		[Description("Edge style.")]
		public enum BorderStyle
		{
			/// <summary>
			/// Border is not drawn.
			/// </summary>
			[Description("Border is not drawn.")]
			None,

			/// <summary>
			/// Border is drawn out of area.
			/// </summary>
			[Description("Border is drawn out of area.")]
			Outer,

			/// <summary>
			/// Border is drawn in center of edge.
			/// </summary>
			[Description("Border is drawn in center of edge.")]
			Center,

			/// <summary>
			/// Border is container in the sector draw area.
			/// </summary>
			[Description("Border is container in the sector draw area.")]
			Inner,
		}

		#endregion

		#region Fields

		#region Property Storages
		/// <summary>
		/// Where the border sits relative to the sector edge. With the default None,
		/// InvokeRenderingData builds no border draw data, whatever the line width.
		/// </summary>
		internal BorderStyle m_edgeStyle = BorderStyle.None;
		/// <summary>
		/// Index into the owner view's m_listAxesPolar, kept so the axis reference can be resolved
		/// again in Initialize; -1 means no axis.
		/// </summary>
		internal int m_iAssignPolarAxisIndex = 0;
		/// <summary>
		/// Each angle is stored twice: the UI field in degrees, as BeginAngle/EndAngle expose it,
		/// and a radian field used by rendering and hit testing. The setters and dragging always
		/// update both fields of a pair together.
		/// </summary>
		internal double m_dBeginAngleUI;
		internal double m_dEndAngleUI = 10;
		internal double m_dBeginAngle;

		/// <summary>
		/// Default end angle is 10 degrees converted to radians, so it matches m_dEndAngleUI.
		/// </summary>
		internal double m_dEndAngle = MathRoutines.DegreesAsRadians(10);
		/// <summary>
		/// Tolerance used twice: IsPositionOver treats a span within it of a full turn as a whole
		/// circle, and InvokeRenderingData still fills a sector whose radial length is slightly
		/// negative.
		/// </summary>
		internal double m_dRoundingAccuracy = 0.0001;
		/// <summary>
		/// Amplitude range in axis units; IsPositionOver requires m_dMinAmplitude &lt;= amplitude
		/// &lt;= m_dMaxAmplitude.
		/// </summary>
		internal double m_dMinAmplitude;
		internal double m_dMaxAmplitude = 10;
		internal bool m_bIsBehind = true;

		/// <summary>
		/// Bounds written by the renderer during InvokeRenderingData; not serialized and reset on
		/// deserialization.
		/// </summary>
		[NonSerialized] internal RectangleRD m_outerRect;
		/// <summary>
		/// Title anchor computed at the end of InvokeRenderingData.
		/// </summary>
		[NonSerialized] internal PointFloat m_textPoint;
		[NonSerialized] internal bool m_bDirty;
		/// <summary>
		/// Set whenever geometry or styling invalidates the draw data, and cleared only when
		/// InvokeRenderingData completes.
		/// </summary>
		[NonSerialized] internal bool m_bForceReloadDD = true;

		/// <summary>
		/// Angles at the moment the press was recognised, plus the angle under the cursor then; a
		/// drag adds the angular movement to these snapshots.
		/// </summary>
		[NonSerialized] private double m_dTempBeginAngle;
		[NonSerialized] private double m_dTempEndAngle;
		[NonSerialized] private double m_dMouseDownAngle;
		/// <summary>
		/// The (-1, -1) center and the -1 radii below are placeholders until InvokeRenderingData
		/// fills them from the axis.
		/// </summary>
		[NonSerialized] private PointFloat m_centerPoint = new PointFloat(-1, -1);
		[NonSerialized] private double m_dBeginangleCoord = -1;
		[NonSerialized] private double m_dEndangleCoord = -1;
		[NonSerialized] private double m_dTargetAmplitudeCenter = -1;
		internal bool m_bShowInLegendBox = true;
		private const bool m_bClipInsideGraphDefault = true;
		/// <summary>
		/// When true, InvokeRenderingData caps both radii at the view radius, and OnMouse ignores
		/// the pointer outside the graph.
		/// </summary>
		private bool m_bClipInsideGraph = true;
		/// <summary>
		/// Chooses how the amplitude bounds are limited near the center, both when rendering and in
		/// the InnerCircle test of IsPositionOver.
		/// </summary>
		private CenterClipping m_CenterClipping = CenterClipping.Center;
		#region Data Containers
		internal PolarSectorTitle m_title;	// Title
		internal Fill m_fill;	// Fill
		internal LineStyle m_lineStyleBorder;	// Borderline
		/// <summary>
		/// Fill draw data is rebuilt by InvokeRenderingData and released by FreeDDs; border draw
		/// data is released and rebuilt on every render.
		/// </summary>
		[NonSerialized] internal global::tcwpc m_drawData;	// Draw data.
		[NonSerialized] internal global::tcwpc m_drawDataBorder;	// Draw data.
		internal Fill m_fillLegendIcon;	// Fill
		[NonSerialized] internal global::tcwpc m_drawDataLegendIcon;	// Draw data.
		[NonSerialized] internal global::tcwpc m_drawDataBorderLegendIcon;	// Draw data.
		[NonSerialized] internal LegendBoxObject m_legendBoxObject;
		#endregion

		#endregion

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		public Sector()
		{
			// Without an owner no axis is bound here; Initialize later resolves it from
			// m_iAssignPolarAxisIndex, which defaults to 0.
			StartConstructor();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner"></param>
		/// <param name="axisPolar"></param>
		public Sector(ElvaRo.WinForms.Charting.Views.ViewPolar.ViewPolar owner, AxisPolar axisPolar)
			: base(owner)
		{
			// Both the reference and its index are kept; only the index is used to find the axis
			// again in Initialize.
			m_axisPolar = axisPolar;

			if ((axisPolar != null) && (owner != null))
			{
				m_iAssignPolarAxisIndex = owner.m_listAxesPolar.IndexOf(axisPolar);
			}
			else
			{
				m_iAssignPolarAxisIndex = 0;
			}

			StartConstructor();
		}

		/// <summary>
		/// Creates the default fill, title and border, then the legend box object that wraps this
		/// sector; ILegendBoxObjectContainer and the implicit operator hand that object out.
		/// </summary>
		private void StartConstructor()
		{
			InitializeFill();
			InitializeTitle();
			InitializeBorderline();
			
			m_legendBoxObject = new LegendBoxObject(this);
		}

		#endregion

		#region Initialize

		/// <summary>
		/// Binds the axis from the stored index when no reference is held, then initializes or
		/// recreates the title, fill and border. Returns true if anything changed or a default
		/// object had to be created.
		/// </summary>
		internal override bool Initialize(IChartNodeInt parent)
		{
			bool fChanged = base.Initialize(parent);
			if (m_iAssignPolarAxisIndex >= 0 && m_axisPolar == null)
			{
				// The axis list is reached through the view, so with no view this returns false
				// before the child objects are initialized.
				if(m_view == null) return false;
				// A newly bound axis changes all geometry, so draw data must be rebuilt.
				m_bForceReloadDD = true;
				// The stored index must lie within the owner's axis list here; it is not
				// range-checked before the indexer is used.
				m_axisPolar = m_view.m_viewPolar.m_listAxesPolar[m_iAssignPolarAxisIndex];
				fChanged = true;
			}

			// A null child object is replaced by its default, which counts as a change even if the
			// defaults look identical.
			if (m_title != null)
			{
				fChanged |= m_title.Initialize(this);
			}
			else
			{
				InitializeTitle();
				fChanged = true;
			}

			if (m_fill != null)
			{
				fChanged |= m_fill.Initialize(this);
			}
			else
			{
				InitializeFill();
				fChanged = true;
			}

			if (m_lineStyleBorder != null)
			{
				fChanged |= m_lineStyleBorder.Initialize(this);
			}
			else
			{
				InitializeBorderline();
				fChanged = true;
			}

			return fChanged;
		}

		#endregion

		#region Serialization

		#region OnDeserialized
		/// <summary>
		/// Stream deserialization callback.
		/// </summary>
		/// <param name="context">Streaming context.</param>
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			// Non-serialized fields go back to the same placeholders as their declarations, and
			// the legend box object is rebuilt. The render colours are recomputed from the UI
			// colours, so m_title, its shadow and m_fill must be present at this point.
			m_bForceReloadDD = true;
			m_centerPoint = new PointFloat(-1, -1);
			m_outerRect = new RectangleRD();
			m_dBeginangleCoord = -1;
			m_dEndangleCoord = -1;
			m_dTargetAmplitudeCenter = -1;
			m_textPoint = new PointFloat();
			m_legendBoxObject = new LegendBoxObject(this);
			m_title.m_colorRender = global::tcwxo.hqdsx(m_title.m_colorUI);
			m_title.m_shadow.m_colorRender = global::tcwxo.hqdsx(m_title.m_shadow.m_colorUI);
			m_fill.m_colorRender = global::tcwxo.hqdsx(m_fill.m_colorUI);
			m_fill.m_colorGradientRender = global::tcwxo.hqdsx(m_fill.m_colorGradientUI);
		}
		#endregion

		#endregion

		#region Dispose

		/// <summary>
		/// Child objects are disposed only on the disposing path, but the references are cleared on
		/// both paths before the base runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_fill != null)
				{
					m_fill.Dispose();
				}

				if (m_fillLegendIcon != null)
				{
					m_fillLegendIcon.Dispose();
				}

				if (m_title != null)
				{
					m_title.Dispose();
				}

				if (m_lineStyleBorder != null)
				{
					m_lineStyleBorder.Dispose();
				}

				if (m_legendBoxObject != null)
				{
					m_legendBoxObject.Dispose();
				}

				FreeDDLegendIcons();
			}

			m_fill = null;
			m_fillLegendIcon = null;
			m_title = null;
			m_lineStyleBorder = null;
			m_drawDataLegendIcon = null;

			base.Dispose(disposing);
		}
		#endregion

		#region IDiposableDrawData

		void IDDContainer.FreeDrawData()
		{
			FreeDDs();
		}

		/// <summary>
		/// Releases fill and border draw data and raises the reload flag, so the next render
		/// rebuilds everything.
		/// </summary>
		internal void FreeDDs()
		{
			global::tcwpc.fdmrr(ref m_drawData);
			global::tcwpc.fdmrr(ref m_drawDataBorder);
			if (m_fill != null)
				m_fill.twymq();
			m_bForceReloadDD = true;
		}

		/// <summary>
		/// Releases the legend icon draw data and icon fill, nulls them, and empties the legend box
		/// text and icon rectangles.
		/// </summary>
		internal void FreeDDLegendIcons()
		{
			global::tcwpc.fdmrp(m_drawDataLegendIcon);
			global::tcwpc.fdmrp(m_drawDataBorderLegendIcon);
			if (m_fillLegendIcon != null)
				m_fillLegendIcon.Dispose();

			m_drawDataLegendIcon = null;
			m_fillLegendIcon = null;
			m_drawDataBorderLegendIcon = null;

			if (m_legendBoxObject != null)
			{
				m_legendBoxObject.m_rectTextUI = RectangleRD.Empty;
				m_legendBoxObject.m_rectIconUI = RectangleRD.Empty;
			}
		}

		#endregion

		#region Title
		/// <summary>
		/// The old title is disposed only when a different instance is assigned; assigning the same
		/// instance just initializes it again. Null is accepted here, and Initialize later replaces
		/// it with a default.
		/// </summary>
		private void SetTitle(PolarSectorTitle title)
		{
			if (m_title != null && m_title != title)
			{
				m_title.Dispose();
			}

			m_title = title;

			if (m_title != null)
			{
				m_title.Initialize(this);
			}
		}

		/// <summary>
		/// Unlike SetTitle and SetBorderline, assigning the current fill returns at once without
		/// initializing it again.
		/// </summary>
		private void SetFill(Fill fill)
		{
			if (m_fill == fill)
			{
				return;
			}

			if (m_fill != null)
			{
				m_fill.Dispose();
			}

			m_fill = fill;

			if (m_fill != null)
			{
				m_fill.Initialize(this);
			}
		}

		private void SetBorderline(LineStyle lineStyle)
		{
			if (m_lineStyleBorder != null && m_lineStyleBorder != lineStyle)
			{
				m_lineStyleBorder.Dispose();
			}

			m_lineStyleBorder = lineStyle;

			if (m_lineStyleBorder != null)
			{
				m_lineStyleBorder.Initialize(this);
			}
		}

		/// <summary>
		/// Returns true only on an actual change, so ClipInsideGraph notifies only then; the reload
		/// flag is raised here because clipping alters the radii.
		/// </summary>
		private bool SetClipInsideGraph(bool value)
		{
			if (value == m_bClipInsideGraph)
			{
				return false;
			}

			m_bClipInsideGraph = value;
			m_bForceReloadDD = true;
			return true;
		}

		private bool SetCenterClipping(CenterClipping value)
		{
			if (value == m_CenterClipping)
			{
				return false;
			}

			m_CenterClipping = value;
			m_bForceReloadDD = true;
			return true;
		}

		#endregion

		#region Initialize
		/// <summary>
		/// Default border width is 1, but no border is drawn until BorderLocation is set away from
		/// None.
		/// </summary>
		private void InitializeBorderline()
		{
			if (m_lineStyleBorder != null)
			{
				m_lineStyleBorder.Dispose();
			}
			m_lineStyleBorder = new LineStyle(this);
			m_lineStyleBorder.m_dWidth = 1;
		}
		/// <summary>
		/// Default title: hidden, black text at angle 0, shadow off but preset to black with alpha
		/// 200 and a 1,1 offset. Its text comes from the tcxcn.pwimw lookup.
		/// </summary>
		private void InitializeTitle()
		{
			if (m_title != null)
			{
				m_title.Dispose();
			}

			m_title = new PolarSectorTitle(this, global::tcwyr.hjswq);
			m_title.m_shadow.Initialize(m_title);
			m_title.m_bVisible = false;
			m_title.m_strTitleText = global::tcxcn.pwimw(65051);
			m_title.m_dAngle = 0.0f;
			ChartTools.CalcColor(ref m_title.m_colorRender, ColorRD.Black, ref m_title.m_colorUI);
			ChartTools.CalcColor(ref m_title.m_shadow.m_colorRender, ColorRD.FromArgb(200, ColorRD.Black),
				ref m_title.m_shadow.m_colorUI);
			m_title.m_shadow.m_style = TextShadowStyle.Off;
			m_title.m_shadow.m_offset.m_iX = 1;
			m_title.m_shadow.m_offset.m_iY = 1;
		}

		/// <summary>
		/// Initialize sector with default Fill.
		/// </summary>
		private void InitializeFill()
		{
			if (m_fill != null)
			{
				m_fill.Dispose();
			}

			// Default fill is a solid colour with alpha 200 and RGB FD,B2,4C; the gradient colour
			// is gray with alpha 150.
			m_fill = new Fill(this);
			ChartTools.CalcColor(ref m_fill.m_colorUI, global::tcwxo.hqdsy(ColorRD.FromArgb(200, 0xFD, 0xB2, 0x4C)), ref m_fill.m_colorRender);
			ChartTools.CalcColor(ref m_fill.m_colorGradientUI, global::tcwxo.hqdsy(ColorRD.FromArgb(150, ColorRD.Gray)), ref m_fill.m_colorGradientRender);
			m_fill.m_enumGradientFillType = GradientFill.Solid;
		}
		#endregion

		#region InheritedMembers

		/// <summary>
		/// While the sector is attached to a view, a change reported by a child style object (point
		/// shape, line style, fill or round axis title) also adds painting and layout flags. The
		/// sender is always forwarded as this sector.
		/// </summary>
		internal override void NotifyPropertyChanged(object sender, object property, uint dirtyFlags, string pName)
		{
			if (m_ownerView != null)
			{
				if (property is PointShapeStyle || property is LineStyle || property is Fill || 
					property is RoundAxisTitle)
				{
					dirtyFlags |= DF_Painting;
					dirtyFlags |= DF_Layout;
				}
			}

			base.NotifyPropertyChanged(this, property, dirtyFlags, pName);
		}
		#endregion

		#region Public Properties

		/// <summary>
		/// Owner view.
		/// </summary>
		[Browsable(false)]
		[Description("Owner view.")]
		public ViewPolarBase OwnerView
		{
			// Null when the owner is not a ViewPolarBase.
			get { return this.m_ownerView as ViewPolarBase; }
		}


		/// <summary>
		/// Implicit conversion to Legend Box Object.
		/// </summary>
		/// <param name="s"></param>
		public static implicit operator LegendBoxObject(Sector s)
		{
			// A null sector throws NullReferenceException here instead of converting to null.
			return s.m_legendBoxObject;
		}
		LegendBoxObject ILegendBoxObjectContainer.GetLegendBoxObject()
		{
			return this.m_legendBoxObject;
		}
		#endregion

		#region Public Methods

		public void Clear()
		{
		}

		#region Mouse Interaction

		/// <summary>
		/// Set proper cursor.
		/// <remarks>Derived classes that support consistent mouse interaction, usually override this method to define the proper mouse cursor.</remarks>
		/// </summary>
		public override void SetProperCursor()
		{
			// Hand while dragging, horizontal split while resizing, default cursor otherwise.
			if (m_state == InteractionState.Drag)
			{
				SetChartCursor(MouseCursors.Hand);
				return;
			}

			if (m_state == InteractionState.Resize)
			{
				SetChartCursor(MouseCursors.HSplit);
				return;
			}

			SetChartCursor(MouseCursors.Default);
		}

		/// <summary>
		/// Called on mouse down/up/move events, indicating that mouse position has changed.
		/// </summary>
		/// <param name="e">Event data.</param>
		/// <param name="eventType">Event type.</param>
		/// <param name="mouseStatusBeforePress">Mouse status before the event.</param>
		/// <param name="bIsMoveEvent">Indicates whether is move event or not.</param>
		/// <param name="bIsOutsideGraph">Indicates whether the object is outside the graph or not.</param>
		/// <param name="bChangePressed">Indicates whether to change the pressed state or not.</param>
		/// <returns>Is redraw required.</returns>
		internal override bool OnMouse(UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType eventType, MouseStatusBeforePress mouseStatusBeforePress,
			bool bIsMoveEvent, bool bIsOutsideGraph, bool bChangePressed)
		{
			// With no view or renderer, or when clipping is on and the pointer is outside the
			// graph, the state is forced to Idle and no redraw is requested.
			if (this.m_view == null ||
				this.m_view.m_rd == null ||
				this.ClipInsideGraph && bIsOutsideGraph)
			{
				m_state = InteractionState.Idle;
				return false;
			}

			// The base call updates m_state and the mouse position used by the branches below.
			base.OnMouse(e, eventType, mouseStatusBeforePress, bIsMoveEvent, bIsOutsideGraph, bChangePressed);

            // On press, record the angle under the cursor, projected at half the axis inner width,
            // and snapshot the current angles as the drag origin.
            if (m_state == InteractionState.Selecting)
            {
                double mouseDownAmplitude;
                m_axisPolar.ReverseCoordFromPixels(m_iMouseX, m_iMouseY, m_axisPolar.m_dInnerRectWidth / 2.0, out m_dMouseDownAngle, out mouseDownAmplitude, false);

                m_dTempBeginAngle = m_dBeginAngle;
                m_dTempEndAngle = m_dEndAngle;
            }
            else if (m_state == InteractionState.Drag)
			{
				// Dragging shifts both angles by the same angular movement, so the span is kept.
				// Example: snapshot 0.2 and 0.5 rad, press at 1.0, cursor now at 1.3: diff 0.3
				// gives 0.5 and 0.8. The angles are not wrapped, so they can leave the 0 to 2π
				// range.
				double temp1 = 0;
				double temp2;
				m_axisPolar.ReverseCoordFromPixels(m_iMouseX, m_iMouseY, m_axisPolar.m_dInnerRectWidth / 2.0, out temp1, out temp2, false);
				double diff = temp1 - m_dMouseDownAngle;

				m_dBeginAngle = m_dTempBeginAngle + diff;
				m_dEndAngle = m_dTempEndAngle + diff;
				m_dBeginAngleUI = MathRoutines.RadiansAsDegrees(m_dBeginAngle);
				m_dEndAngleUI = MathRoutines.RadiansAsDegrees(m_dEndAngle);
				m_bMouseChanged = true;
			}
			else if (m_state == InteractionState.Release)
			{
				// A release that did not start with a press inside the sector returns to Idle.
				if (m_bMouseDownInside == false)
				{
					m_state = InteractionState.Idle;
				}
			}

			if (!bChangePressed) SetProperCursor();

			if (m_mouseStatePrev != m_state)
			{
				m_bMouseChanged = true;
			}

			// A redraw is requested only when the interaction state differs from the previous one.
			return m_mouseStatePrev != m_state;
		}

		internal void ResetMouseState()
		{
			m_state = InteractionState.Idle;
		}

		#endregion

		#region Hit Testing
		/// <summary>
		/// Mouse hit test.
		/// </summary>
		/// <param name="x">Position X.</param>
		/// <param name="y">Position Y.</param>
		/// <param name="useDIP"> if true, use deviece independed pixel coordinates</param>
		/// <returns>Value telling whether is over object or not.</returns>
		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			// Hidden sectors and sectors without an axis are never hit.
			if (m_axisPolar == null || !m_bVisible)
			{
				return false;
			}

			if (useDIP) UserInteractiveObject.TransformMouseDIP(ref x, ref y);

			double amplitude = 0;
			double angle = 0;
			// The pixel position is converted to an angle and amplitude, using half the axis inner
			// width as radius, so the tests below compare axis values, not pixels.
			m_axisPolar.ReverseCoordFromPixels(x, y, m_axisPolar.m_dInnerRectWidth / 2.0, out angle, out amplitude, false);

			// With InnerCircle clipping the region inside the axis range is excluded: below the
			// axis minimum normally, above the axis maximum when amplitudes are reversed.
			if (((m_CenterClipping == CenterClipping.InnerCircle) && !m_axisPolar.m_bAmplitudeReversed && amplitude < m_axisPolar.m_dMinAmplitude) ||
				((m_CenterClipping == CenterClipping.InnerCircle) && m_axisPolar.m_bAmplitudeReversed && amplitude > m_axisPolar.m_dMaxAmplitude))
			{
				return false;
			}
			
			bool isWithinAmplitudeLimits = m_dMinAmplitude <= amplitude && amplitude <= m_dMaxAmplitude;

			// A span within m_dRoundingAccuracy of a full turn, in either direction, covers every
			// angle, so only the amplitude matters. Example: 0 to 360 degrees gives 2π.
			if (m_dEndAngle - m_dBeginAngle >= MathRoutines.TWO_PI - m_dRoundingAccuracy ||
				m_dEndAngle - m_dBeginAngle <= -MathRoutines.TWO_PI + m_dRoundingAccuracy)
			{
				return isWithinAmplitudeLimits;
			}

			// C# % keeps the sign of the dividend, so negative remainders are shifted into 0 to
			// 2π. Example: -0.5 becomes -0.5 + 2π, about 5.783.
			double beginAngle1 = this.m_dBeginAngle % MathRoutines.TWO_PI;
			double endAngle1 = this.m_dEndAngle % MathRoutines.TWO_PI;
			beginAngle1 = beginAngle1 < 0 ? beginAngle1 + MathRoutines.TWO_PI : beginAngle1;
			endAngle1 = endAngle1 < 0 ? endAngle1 + MathRoutines.TWO_PI : endAngle1;
			// The UI angles keep the order in which begin and end were set, before normalization;
			// that order picks which comparison applies below.
			double beginAngle2 = this.m_dBeginAngleUI;
			double endAngle2 = this.m_dEndAngleUI;

			// Normalization put end before begin, for example 350 to 370 degrees, which becomes
			// about 6.109 and 0.175 rad. The raw degree order then picks the test.
			if (endAngle1 < beginAngle1)
			{
				if (beginAngle2 < endAngle2)
				{
					if (isWithinAmplitudeLimits)
					{
						return (((beginAngle1 <= angle && angle <= endAngle1)
							|| (beginAngle1 <= angle && angle >= endAngle1))
							|| (beginAngle1 >= angle && angle <= endAngle1));
					}
					else
					{
						return false;
					}
				}
				else
				{
					return isWithinAmplitudeLimits && (beginAngle1 >= angle && angle >= endAngle1);
				}
			}

			// Begin was set greater than end without wrapping on normalization; the three
			// alternatives are OR-ed.
			if (beginAngle2 > endAngle2)
			{
				if (isWithinAmplitudeLimits)
				{
					return (((beginAngle1 >= angle && angle >= endAngle1)
						|| (beginAngle1 >= angle && angle <= endAngle1))
						|| (beginAngle1 <= angle && angle >= endAngle1));
				}
				else
				{
					return false;
				}
			}

			// Plain case: begin <= end both before and after normalization.
			return isWithinAmplitudeLimits && (beginAngle1 <= angle && angle <= endAngle1);
		}
		#endregion

		#region Data Processing Methods

		/// <summary>
		/// Builds the fill and border draw data and the title point from the current axis geometry.
		/// It returns early, leaving the reload flag set, when there is no axis or view or the
		/// inner width is under 1 pixel.
		/// </summary>
		internal void InvokeRenderingData()
		{
			if (m_axisPolar == null)
			{
				return;
			}

			if (m_view == null)
			{
				return;
			}

			if (this.m_axisPolar.m_dInnerRectWidth < 1) return;

			this.m_centerPoint = this.m_axisPolar.m_ptCenter; 
			// Target radius in pixels is half the axis inner width; the Center clipping formulas
			// below divide it by the axis extreme.
			m_dTargetAmplitudeCenter = this.m_axisPolar.m_dInnerRectWidth / 2.0;

			double minAmplitude = 0;
			double maxAmplitude = 0;

			if (m_axisPolar != null)
			{
				double min;
				double max;
				m_axisPolar.CalculateExtremeAmplitudeValues(out min, out max);

				// Picks the amplitudes projected to the two radii: maxAmplitude feeds
				// m_dBeginangleCoord and minAmplitude feeds m_dEndangleCoord. Reversed axes cap
				// both values; non-reversed axes raise them to a floor, with the sector's min
				// going into maxAmplitude and its max into minAmplitude. Example: non-reversed,
				// InnerCircle, sector 0..10, axis min 2 gives maxAmplitude 2 and minAmplitude 10.
				if (this.m_axisPolar.m_bAmplitudeReversed)
				{
					if (this.m_CenterClipping == CenterClipping.InnerCircle)
					{
						maxAmplitude = Math.Min(m_dMaxAmplitude, m_axisPolar.m_dMaxAmplitude);
						minAmplitude = Math.Min(m_dMinAmplitude, m_axisPolar.m_dMaxAmplitude);
					}
					else if (this.m_CenterClipping == CenterClipping.Center)
					{
						maxAmplitude = Math.Min(m_dMaxAmplitude, m_dTargetAmplitudeCenter / max + m_axisPolar.m_dMinAmplitude);
						minAmplitude = Math.Min(m_dMinAmplitude, m_dTargetAmplitudeCenter / max + m_axisPolar.m_dMinAmplitude);
					}
					else
					{
						maxAmplitude = m_dMaxAmplitude;
						minAmplitude = m_dMinAmplitude;
					}
				}
				else
				{
					if (this.m_CenterClipping == CenterClipping.InnerCircle)
					{
						maxAmplitude = Math.Max(m_dMinAmplitude, m_axisPolar.m_dMinAmplitude);
						minAmplitude = Math.Max(m_dMaxAmplitude, m_axisPolar.m_dMinAmplitude);
					}
					else if (this.m_CenterClipping == CenterClipping.Center)
					{
						maxAmplitude = Math.Max(m_dMinAmplitude, m_dTargetAmplitudeCenter / -max + m_axisPolar.m_dMaxAmplitude);
						minAmplitude = Math.Max(m_dMaxAmplitude, m_dTargetAmplitudeCenter / -max + m_axisPolar.m_dMaxAmplitude);
					}
					else
					{
						maxAmplitude = m_dMinAmplitude;
						minAmplitude = m_dMaxAmplitude;
					}
				}

				// Each amplitude is transformed at its angle and passed through
				// m_centerPoint.dwlmr; the rest of the method uses the results as pixel radii, for
				// example comparing them with the view radius.
				this.m_dBeginangleCoord = this.m_centerPoint.dwlmr(m_axisPolar.TransformAmplitude(m_dBeginAngle, maxAmplitude, false));
				this.m_dEndangleCoord = this.m_centerPoint.dwlmr(m_axisPolar.TransformAmplitude(m_dEndAngle, minAmplitude, false));
			}

			double startAngleAdjust = 0;
			double endAngleAdjust = 0;
			double outerBeginAngle = m_dBeginAngle;
			double outerEndAngle = m_dEndAngle;

			// Border adjustment applies only to a positive width under the same amplitude guard
			// used later for the border. Inner moves the radii inward by half the width and
			// narrows the angles by atan(half width / radius); Outer does the reverse, and Center
			// changes nothing. Example: width 2, begin radius 50, Inner: radius 51, adjust
			// atan(1/51), about 0.0196 rad.
			double borderWidth = this.m_lineStyleBorder.m_dWidth;
			if (0 < this.m_lineStyleBorder.m_dWidth)
			{
				if (this.m_axisPolar.m_bAmplitudeReversed || m_dMaxAmplitude >= maxAmplitude)
				{
					if (!this.m_axisPolar.m_bAmplitudeReversed || m_dMinAmplitude <= maxAmplitude)
					{
						switch (this.m_edgeStyle)
						{
							case BorderStyle.Inner:
							{
								this.m_dBeginangleCoord += borderWidth / 2;
								this.m_dEndangleCoord -= borderWidth / 2;
								startAngleAdjust = Math.Atan(borderWidth / 2 / this.m_dBeginangleCoord);
								endAngleAdjust = Math.Atan(borderWidth / 2 / this.m_dEndangleCoord);
								break;
							}
							case BorderStyle.Outer:
							{
								this.m_dBeginangleCoord -= borderWidth / 2;
								this.m_dEndangleCoord += borderWidth / 2;
								startAngleAdjust = -Math.Atan(borderWidth / 2 / this.m_dBeginangleCoord);
								endAngleAdjust = -Math.Atan(borderWidth / 2 / this.m_dEndangleCoord);
								break;
							}
						}
					}
				}
			}

			// Rotates the angles by the axis rendered angle, mirroring them first on a reversed
			// axis, then swaps them so begin <= end for drawing. Example: reversed, 0.2 and 0.5,
			// offset 0: -0.2 and -0.5 become -0.5 and -0.2.
			if (this.m_axisPolar.m_bReversed)
			{
				outerBeginAngle = -m_dBeginAngle + m_axisPolar.m_dAngularAxisRenderedAngleRad;
				outerEndAngle = -m_dEndAngle + m_axisPolar.m_dAngularAxisRenderedAngleRad;
			}
			else
			{
				outerBeginAngle = m_dBeginAngle + m_axisPolar.m_dAngularAxisRenderedAngleRad;
				outerEndAngle = m_dEndAngle + m_axisPolar.m_dAngularAxisRenderedAngleRad;
			}

			if (outerEndAngle < outerBeginAngle)
			{
				double temp = outerBeginAngle;
				outerBeginAngle = outerEndAngle;
				outerEndAngle = temp;
			}

			PointFloat[] renderBorderPoints = null;

			// While interacting, Blink uses the view's blink colour and counts a blink; Simple
			// uses the default highlight colour.
			ColorRD renderFillColor = this.m_fill.m_colorRender;
			if (this.m_state != InteractionState.Idle)
			{
				if (this.m_mouseHighlight == Highlight.Blink)
				{
					m_view.m_iBlinkingCounter++;
					renderFillColor = m_view.m_blinkColorRender;
				}
				else if (this.m_mouseHighlight == Highlight.Simple)
				{
					renderFillColor = global::tcwxo.hqdsx(DefaultColors.SimpleHighlightGradient);
				}
			}
			// The previous border draw data is released before any new border is built.
			global::tcwpc.fdmrr(ref m_drawDataBorder);

			double renderEndAngle;
			double renderBeginAngle;
			// Clipping caps both radii at the view radius; despite the names, renderBeginAngle and
			// renderEndAngle hold radii.
			if (m_bClipInsideGraph)
			{
				double clippingRadius = this.m_axisPolar.m_ViewBase.m_dRadius;
				renderEndAngle = Math.Min(this.m_dEndangleCoord, clippingRadius);
				renderBeginAngle = Math.Min(this.m_dBeginangleCoord, clippingRadius);
			}
			else
			{
				renderEndAngle = this.m_dEndangleCoord;
				renderBeginAngle = this.m_dBeginangleCoord;
			}

			// Radial thickness in pixels; a fill is built only if it is not below the negated
			// tolerance.
			double dEdgeLength = (renderEndAngle - renderBeginAngle);

			//Fill sector only if it meets rounding accuracy
			if (dEdgeLength >= -this.m_dRoundingAccuracy)
			{
				// use another layer of clipping
				// clip render data to max radius
				// as a result if needed we getting only borderline around chart
				if (m_bClipInsideGraph && renderEndAngle != m_dEndangleCoord)
				{
					// When the outer radius was clipped, the first call uses the unclipped radius
					// to get border points around the full shape. The second call, made last, uses
					// the clipped radius with m_drawData and m_outerRect; its border points are
					// not used.
					RectangleRD unclippedRect = new RectangleRD();
					m_view.m_rd.mcrln(m_centerPoint,
						outerBeginAngle, outerEndAngle,
						startAngleAdjust, endAngleAdjust,
						m_dEndangleCoord, renderFillColor, renderFillColor,
						m_dEndangleCoord - m_dBeginangleCoord, 
						ref renderBorderPoints, ref unclippedRect, ref m_drawData);

					PointFloat[] clippedBorderPoints = null;
					m_view.m_rd.mcrln(m_centerPoint,
						outerBeginAngle, outerEndAngle, startAngleAdjust, endAngleAdjust,
						renderEndAngle, renderFillColor, renderFillColor, dEdgeLength, ref clippedBorderPoints, ref m_outerRect, ref m_drawData);

				}
				else
				{
					m_view.m_rd.mcrln(m_centerPoint,
						outerBeginAngle, outerEndAngle, startAngleAdjust, endAngleAdjust,
						renderEndAngle, renderFillColor, renderFillColor, dEdgeLength, ref renderBorderPoints, ref m_outerRect, ref m_drawData);
				}
			}

            // A border needs points from the fill call, a positive width, a style other than None
            // and the same amplitude guard as the adjustment step; otherwise it is set to null.
            if (renderBorderPoints != null && 0 < borderWidth && m_edgeStyle != BorderStyle.None)
			{
				if (this.m_axisPolar.m_bAmplitudeReversed || m_dMaxAmplitude >=  maxAmplitude)
				{
					if (!this.m_axisPolar.m_bAmplitudeReversed || m_dMinAmplitude <= maxAmplitude)
					{
						m_drawDataBorder = m_view.m_rd.mcrmc(renderBorderPoints, false, (float)borderWidth,
							(global::tcwte)m_lineStyleBorder.m_enumPattern, m_lineStyleBorder.m_iPatternScale,
							(global::tcwtf)m_lineStyleBorder.m_enumAntiAliasing, m_lineStyleBorder.m_colorRender.vhurj(), m_lineStyleBorder.m_colorRenderSolid32, true, false);
					}
					else
					{
						m_drawDataBorder = null;
					}
				}
				else
				{
					m_drawDataBorder = null;
				}
			}
			else
			{
				m_drawDataBorder = null;
			}

			// The title sits on the mid angle at m_iRadialOffsetPercentage of the end radius,
			// minus sin because screen Y grows downward. It is then pushed outward by half the
			// text size, and the user offset is added. Example: mid angle 0, radius 100, 50
			// percent, width 40: x = center + 50 + 20. The int casts truncate each term.
			double angle = (outerBeginAngle + (outerEndAngle - outerBeginAngle) / 2) % MathRoutines.TWO_PI;
			RectangleRD sizeUI = m_view.m_gMeasureSite_MeasureString.Invoke(m_title.m_strTitleText, m_title.m_renderFont);

			float iTextPositionX = this.m_centerPoint.X + (int)(m_dEndangleCoord * m_title.m_iRadialOffsetPercentage / 100.0 * Math.Cos(angle));
			float iTextPositionY = this.m_centerPoint.Y - (int)(m_dEndangleCoord * m_title.m_iRadialOffsetPercentage / 100.0 * Math.Sin(angle));

			if (angle < 0)
			{
				angle += MathRoutines.TWO_PI;
			}

			iTextPositionX += (int)(Math.Cos(angle) * sizeUI.Width / 2.0);
			iTextPositionY -= (int)(Math.Sin(angle) * sizeUI.Height / 2.0);

			this.m_textPoint = new PointFloat((float)iTextPositionX, (float)iTextPositionY);

			this.m_textPoint.X += m_title.m_pointOffset.X;
			this.m_textPoint.Y += m_title.m_pointOffset.Y;

			// Draw data now matches the current geometry.
			m_bForceReloadDD = false;
		}
		#endregion

		#region Misc
		/// <summary>
		/// Get string with class name.
		/// </summary>
		/// <returns>String with class name.</returns>
		public override string ToString()
		{
			return "";
		}
		#endregion
		#endregion

		#region Public Properties

		#region Behaviour
		/// <summary>
		/// Edge style.
		/// </summary>
		[DefaultValue(BorderStyle.None)]
		[Description("Border location relative to sector edge.")]
		public BorderStyle BorderLocation
		{
			get { return this.m_edgeStyle; }
			set
			{
				// Notifies on every set, even when the value is unchanged.
				this.m_edgeStyle = value;
				NotifyPropertyChanged(this, this, 32u, "");
			}
		}

		/// <summary>
		/// Index of PolarAxis.
		/// </summary>
		[DefaultValue(0)]
		[Description("Index of polar axis assigned to this series.")]
		public int AssignPolarAxisIndex
		{
			get { return m_iAssignPolarAxisIndex; }
			set
			{
				// With no owner view the value is dropped, not stored. -1 detaches the axis, and
				// an index outside the list throws. A notification is raised only if the axis
				// reference actually changed, and -1 is stored whenever the result is null.
				if (m_ownerView != null)
				{
					AxisPolar axisPolarCurrent = this.m_axisPolar;
					if (value == -1)
					{
						this.m_axisPolar = null;
					}
					else if (value >= 0 && value < m_view.m_viewPolar.m_listAxesPolar.Count)
					{
						this.m_axisPolar = m_view.m_viewPolar.m_listAxesPolar[value];
					}
					else
					{
						throw new Exception(global::tcxcn.pwimw(65042));
					}

					if (this.m_axisPolar != axisPolarCurrent)
					{
						NotifyPropertyChanged(this, this, DF_Layout | DF_Painting, "");
					}

					m_iAssignPolarAxisIndex = this.m_axisPolar != null ? value : -1;
				}
			}
		}
		#endregion

		#region Appearance

		/// <summary>
		/// Sector title.
		/// </summary>
		[Description("Sector title.")]
		public PolarSectorTitle Title
		{
			get { return this.m_title; }
			set
			{
				// Notifies with no dirty flags.
				SetTitle(value);
				NotifyPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Fill.
		/// </summary>
		[Description("Fill.")]
		public Fill Fill
		{
			get { return this.m_fill; }
			set
			{
				SetFill(value);
				NotifyPropertyChanged(this, this, DF_Layout | DF_Painting, "");
			}
		}

		/// <summary>
		/// Defines the linestyle of the sector.
		/// </summary>
		[Description("Borderline style.")]
		public LineStyle BorderlineStyle
		{
			get { return this.m_lineStyleBorder; }
			set
			{
				SetBorderline(value);
				NotifyPropertyChanged(this, this, 32u, "");
			}
		}
		#endregion

		#region Data

		/// <summary>
		/// Sector begin angle.
		/// </summary>
		[DefaultValue(typeof(double), "0")]
		[Description("Sector begin angle.")]
		public double BeginAngle
		{
			get { return m_dBeginAngleUI; }
			// Stores degrees and the radian copy together. Example: 90 gives π/2, about 1.5708.
			set { m_dBeginAngleUI = value; m_dBeginAngle = MathRoutines.DegreesAsRadians(value); NotifyPropertyChanged(this, this, 32u, ""); }
		}

		/// <summary>
		/// Sector end angle.
		/// </summary>
		[DefaultValue(typeof(double), "10")]
		[Description("Sector end angle.")]
		public double EndAngle
		{
			get { return m_dEndAngleUI; }
			set { m_dEndAngleUI = value; m_dEndAngle = MathRoutines.DegreesAsRadians(value); NotifyPropertyChanged(this, this, 32u, ""); }
		}

		/// <summary>
		/// Sector min amplitude.
		/// </summary>
		[DefaultValue(typeof(double), "0")]
		[Description("Sector min amplitude.")]
		public double MinAmplitude
		{
			get { return m_dMinAmplitude; }
			// No check keeps MinAmplitude below MaxAmplitude; the hit test just finds no amplitude
			// inside an inverted range.
			set { m_dMinAmplitude = value; NotifyPropertyChanged(this, this, 32u, ""); }
		}

		/// <summary>
		/// Sector max amplitude.
		/// </summary>
		[DefaultValue(typeof(double), "10")]
		[Description("Sector max amplitude.")]
		public double MaxAmplitude
		{
			get { return m_dMaxAmplitude; }
			set { m_dMaxAmplitude = value; NotifyPropertyChanged(this, this, 32u, ""); }
		}

		/// <summary>
		/// Determines whether series is drawn behind chart or in front of cahrt
		/// </summary>
		[DefaultValue(true)]
		[Description("Is the sector behind series or on front of it.")]
		public bool Behind
		{
			get { return m_bIsBehind; }
			set { m_bIsBehind = value; NotifyPropertyChanged(this, this, 0, ""); }
		}

		/// <summary>
		/// Series visibility.
		/// </summary>
		[DefaultValue(true)]
		[Description("Is the series visible.")]
		public bool Visible
		{
			get { return m_bVisible; }
			set { m_bVisible = value; NotifyPropertyChanged(this, this, 0, ""); }
		}
		#endregion

 		#region Misc
 		/// <summary>
 		/// Enlists the series in the Legend Box.
 		/// </summary>
 		[DefaultValue(true)]
 		[Description("Enlists the series title text in Legend box of the chart.")]
 		public bool ShowInLegendBox
 		{
 			get { return this.m_bShowInLegendBox; }
 			set { this.m_bShowInLegendBox = value; NotifyPropertyChanged(this, this, 16u, ""); }
 		}
		#endregion
		#region GraphInsideControl

		/// <summary>
		/// Defines if series can be drawn outside the main chart circle.
		/// </summary>
		[DefaultValue(true)]
		[Description("Defines if the sector is drawn outside the main chart circle.")]
		public bool ClipInsideGraph
		{
			get { return m_bClipInsideGraph; }
			// SetClipInsideGraph has already flagged the draw data for reload; a notification
			// follows only on a real change.
			set { if (this.SetClipInsideGraph(value)) NotifyPropertyChanged(this, this, 0, ""); }
		}

		/// <summary>
		/// Defines how sector area should be clipped at the center of graph.
		/// </summary>
		[DefaultValue(CenterClipping.Center)]
		[Description("Defines how the sector should be clipped at the center of the graph.")]
		public CenterClipping CenterClipping
		{
			get { return m_CenterClipping; }
			// Same pattern as ClipInsideGraph: reload is flagged and a notification is raised only
			// when the mode changes.
			set { if (this.SetCenterClipping(value)) NotifyPropertyChanged(this, this, 0, ""); }
		}

		#endregion
		#endregion
	}
}

/*
 * Models a draggable ring segment on a polar chart, bounded by a begin and end angle and by a min
 * and max amplitude on one polar axis, with its own fill, border line, title and legend-box entry.
 * Each public dependency property has a change callback that copies the value into an internal
 * field, keeps angles both in degrees and in radians, and then invalidates the chart.
 * RebuildDrawData reads only those fields to produce pixel radii, a filled shape, an optional
 * border and a title position, and it clears the dirty flag that the setters, FreeDrawData and
 * deserialization raise. Pointer handling in InteractiveDeviceStateChanged and IsPositionOver maps
 * pixels back to angle and amplitude through the assigned axis. The axis must therefore be
 * resolved first, by the constructor, by SetSubNodeOwners or by the index callback.
 */
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using ElvaRo.WPF.BindableCharting.Views.ViewPolar;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Views;

namespace ElvaRo.WPF.BindableCharting.SeriesPolar
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    using LinePattern = ElvaRo.RenderingDefinitions.LinePattern;
    using LineAntialias = ElvaRo.RenderingDefinitions.LineAntialias;
	/// <summary>
	/// Binary-serializable. The fields marked NonSerialized below are render caches and pointer
	/// state, and OnDeserialized rebuilds or resets them.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Sector class.")]
	public class Sector : DraggableObject, IDDContainer, ILegendBoxObjectContainer
	{
		#region STATIC FIELDS

		/// <summary>
		/// The default None means no border line is built, even when the border line width is
		/// positive.
		/// </summary>
		public static readonly DependencyProperty BorderLocationProperty =
			DependencyProperty.Register("BorderLocation", typeof(BorderStyle), typeof(Sector),
			new PropertyMetadata(BorderStyle.None, new PropertyChangedCallback(BorderLocationChanged)));

		/// <summary>
		/// The default 0 selects the first polar axis of the owning view once the index is
		/// resolved. -1 leaves the sector without an axis, so it neither renders nor hit-tests.
		/// </summary>
		public static readonly DependencyProperty AssignPolarAxisIndexProperty =
			DependencyProperty.Register("AssignPolarAxisIndex", typeof(int), typeof(Sector),
			new PropertyMetadata(0, new PropertyChangedCallback(AssignPolarAxisIndexChanged)));

		public static readonly DependencyProperty TitleProperty =
			DependencyProperty.Register("Title", typeof(PolarSectorTitle), typeof(Sector),
			new PropertyMetadata(null, new PropertyChangedCallback(TitleChanged)));

		public static readonly DependencyProperty FillProperty =
			DependencyProperty.Register("Fill", typeof(Fill), typeof(Sector),
			new PropertyMetadata(null, new PropertyChangedCallback(FillChanged)));

		public static readonly DependencyProperty BorderlineStyleProperty =
			DependencyProperty.Register("BorderlineStyle", typeof(LineStyle), typeof(Sector),
			new PropertyMetadata(null, new PropertyChangedCallback(BorderlineStyleChanged)));

		/// <summary>
		/// Both angle properties are in degrees. Their defaults of 0 and 10 match the radian fields
		/// m_dBeginAngle and m_dEndAngle.
		/// </summary>
		public static readonly DependencyProperty BeginAngleProperty =
			DependencyProperty.Register("BeginAngle", typeof(double), typeof(Sector),
			new PropertyMetadata(0.0, new PropertyChangedCallback(BeginAngleChanged)));

		public static readonly DependencyProperty EndAngleProperty =
			DependencyProperty.Register("EndAngle", typeof(double), typeof(Sector),
			new PropertyMetadata(10.0, new PropertyChangedCallback(EndAngleChanged)));

		/// <summary>
		/// Both amplitude properties are in axis value units. They give a default range of 0 to 10.
		/// </summary>
		public static readonly DependencyProperty MinAmplitudeProperty =
			DependencyProperty.Register("MinAmplitude", typeof(double), typeof(Sector),
			new PropertyMetadata(0.0, new PropertyChangedCallback(MinAmplitudeChanged)));

		public static readonly DependencyProperty MaxAmplitudeProperty =
			DependencyProperty.Register("MaxAmplitude", typeof(double), typeof(Sector),
			new PropertyMetadata(10.0, new PropertyChangedCallback(MaxAmplitudeChanged)));

		public static readonly DependencyProperty BehindProperty =
			DependencyProperty.Register("Behind", typeof(bool), typeof(Sector),
			new PropertyMetadata(true, new PropertyChangedCallback(BehindChanged)));

		public static readonly DependencyProperty VisibleProperty =
			DependencyProperty.Register("Visible", typeof(bool), typeof(Sector),
			new PropertyMetadata(true, new PropertyChangedCallback(VisibleChanged)));

		public static readonly DependencyProperty ShowInLegendBoxProperty =
			DependencyProperty.Register("ShowInLegendBox", typeof(bool), typeof(Sector),
			new PropertyMetadata(true, new PropertyChangedCallback(ShowInLegendBoxChanged)));

		/// <summary>
		/// This callback and the CenterClipping callback write private fields that the matching CLR
		/// getters read directly.
		/// </summary>
		public static readonly DependencyProperty ClipInsideGraphProperty =
			DependencyProperty.Register("ClipInsideGraph", typeof(bool), typeof(Sector),
			new PropertyMetadata(true, new PropertyChangedCallback(ClipInsideGraphChanged)));

		public static readonly DependencyProperty CenterClippingProperty =
			DependencyProperty.Register("CenterClipping", typeof(CenterClipping), typeof(Sector),
			new PropertyMetadata(CenterClipping.Center, new PropertyChangedCallback(CenterClippingChanged)));

		#endregion

		#region ENUMS
		[Description("Edge style.")]
		public enum BorderStyle
		{
			[Description("Border is not drawn.")]
			None,
			[Description("Border is drawn out of area.")]
			Outer,
			[Description("Border is drawn in center of edge.")]
			Center,
			[Description("Border is container in the sector draw area.")]
			Inner
		}
		#endregion

		#region FIELDS

		/// <summary>
		/// Field copy of BorderLocation. Only BorderLocationChanged writes it, and RebuildDrawData
		/// reads it.
		/// </summary>
		internal BorderStyle m_edgeStyle;
		/// <summary>
		/// Index into the owner view's polar axis list, with -1 meaning unassigned.
		/// SetSubNodeOwners only looks up an axis when this is 0 or more.
		/// </summary>
		internal int m_iAssignPolarAxisIndex;
		/// <summary>
		/// Each angle is held twice: the UI value in degrees, as the property exposes it, and the
		/// radian value used for geometry and hit testing. The callbacks and dragging update both
		/// together; for example, 10 degrees is about 0.1745 radians.
		/// </summary>
		internal double m_dBeginAngleUI;
		internal double m_dBeginAngle;
		internal double m_dEndAngleUI = 10;
		internal double m_dEndAngle = MathRoutines.DegreesAsRadians(10.0);
		/// <summary>
		/// A tolerance used in two units. It is in radians for the full-circle span test in
		/// IsPositionOver and in pixels for the smallest accepted radius difference in
		/// RebuildDrawData.
		/// </summary>
		internal double m_dRoundingAccuracy = 0.0001;
		internal double m_dMinAmplitude;
		internal double m_dMaxAmplitude = 10;
		/// <summary>
		/// Field copy of Behind, written by BehindChanged.
		/// </summary>
		internal bool m_bIsBehind = true;

		#region NONSERIALIZED
		[NonSerialized]
		internal RectangleRD m_drawArea;
		[NonSerialized]
		internal PointFloat m_titleStartLocation;
		[NonSerialized]
		internal bool m_bMouseOverResizeEdge;
		[NonSerialized]
		internal bool m_bIsDrawDataDirty = true;
		[NonSerialized]
		internal DrawData m_ddLegendIcon;
		[NonSerialized]
		internal DrawData m_ddLegendIconArea;
		internal Fill m_fillLegendIcon;
		[NonSerialized]
		internal DrawData m_ddSector;
		[NonSerialized]
		internal DrawData m_ddSectorBorderLine;
		[NonSerialized]
		internal LegendBoxObject m_lbMouseObject;
		#endregion

		#region NONSERIALIZED_INTERNALLOGIC
		[NonSerialized]
		private PointFloat m_center = new PointFloat(-1f, -1f);
		[NonSerialized]
		private double m_dRadiusInnerPX = -1.0;
		[NonSerialized]
		private double m_dRadiusOuterPX = -1.0;
		[NonSerialized]
		private double m_dRadiusAvailable = -1.0;
		/// <summary>
		/// The three press-time values below are taken in the Selecting state. Dragging adds its
		/// offset to these snapshots rather than to the live angles, so the offset does not build
		/// up from one move to the next.
		/// </summary>
		[NonSerialized]
		private double m_dValueBeginMousePressDown; // begin angle when mouse pressed down
		[NonSerialized]
		private double m_dValueEndMousePressDown; // end angle when mouse pressed down
		[NonSerialized]
		private double m_dOrigMouseAngle; // mouse angle when mouse pressed down
		#endregion

		#region DEPENDENCYPROPERTIES
		/// <summary>
		/// Field copies of the dependency properties. Rendering, child ownership and disposal read
		/// these fields rather than calling GetValue.
		/// </summary>
		internal PolarSectorTitle m_title;
		internal bool m_bShowInLegendBox = true;
		internal Fill m_fill;
		internal LineStyle m_lineStyleBorder;
		#endregion

		#endregion

		#region PROPERTIES

		[Description("Border location relative to sector edge.")]
		public BorderStyle BorderLocation
		{
			get { return (BorderStyle)this.GetValue(BorderLocationProperty); }
			set { this.SetValue(BorderLocationProperty, value); }
		}

		[Description("Gets or sets index of polar axis assigned to this series. Give -1 when you don't want to assign it yet to any axis. This is a dependency property.")]
		public int AssignPolarAxisIndex
		{
			get { return (int)this.GetValue(AssignPolarAxisIndexProperty); }
			set { this.SetValue(AssignPolarAxisIndexProperty, value); }
		}

		[Description("Gets or sets sector title. This is a dependency property.")]
		public PolarSectorTitle Title
		{
			get { return (PolarSectorTitle)this.GetValue(TitleProperty); }
			set { this.SetValue(TitleProperty, value); }
		}

		[Description("Gets or sets fill. This is a dependency property.")]
		public Fill Fill
		{
			get { return (Fill)this.GetValue(FillProperty); }
			set { this.SetValue(FillProperty, value); }
		}

		[Description("Gets or sets borderline style. This is a dependency property.")]
		public LineStyle BorderlineStyle
		{
			get { return (LineStyle)this.GetValue(BorderlineStyleProperty); }
			set { this.SetValue(BorderlineStyleProperty, value); }
		}

		[Description("Gets or sets sector begin angle. This is a dependency property.")]
		public double BeginAngle
		{
			get { return (double)this.GetValue(BeginAngleProperty); }
			set { this.SetValue(BeginAngleProperty, value); }
		}

		[Description("Gets or sets sector end angle. This is a dependency property.")]
		public double EndAngle
		{
			get { return (double)this.GetValue(EndAngleProperty); }
			set { this.SetValue(EndAngleProperty, value); }
		}

		[Description("Gets or sets sector min amplitude. This is a dependency property.")]
		public double MinAmplitude
		{
			get { return (double)this.GetValue(MinAmplitudeProperty); }
			set { this.SetValue(MinAmplitudeProperty, value); }
		}

		[Description("Gets or sets sector max amplitude. This is a dependency property.")]
		public double MaxAmplitude
		{
			get { return (double)this.GetValue(MaxAmplitudeProperty); }
			set { this.SetValue(MaxAmplitudeProperty, value); }
		}

		[Description("Gets or sets is the sector behind series or on front of it. This is a dependency property.")]
		public bool Behind
		{
			get { return (bool)this.GetValue(BehindProperty); }
			set { this.SetValue(BehindProperty, value); }
		}

		[Description("Gets or sets is the series visible. This is a dependency property.")]
		public bool Visible
		{
			get { return (bool)this.GetValue(VisibleProperty); }
			set { this.SetValue(VisibleProperty, value); }
		}

		[Description("Gets or sets if enlists the series title text in Legend box of the chart. This is a dependency property.")]
		public bool ShowInLegendBox
		{
			get { return (bool)this.GetValue(ShowInLegendBoxProperty); }
			set { this.SetValue(ShowInLegendBoxProperty, value); }
		}

		#region INTERNALLOGIC
		[Browsable(false)]
		[Description("Owner view.")]
		public ViewPolarBase OwnerView
		{
			// Null when the owner is not a ViewPolarBase.
			get { return this.m_owner as ViewPolarBase; }
		}
		#endregion

		#region PROPERTIES_CLIPPING

		/// <summary>
		/// Backing field for ClipInsideGraph. The setter goes through the dependency property,
		/// whose callback writes this field through SetClipInsideGraph.
		/// </summary>
		private bool m_bClipInsideGraph = true;

		private const bool m_bClipInsideGraphDefault = true;

		[Description("Defines if the sector should be drawn outside the main chart circle.")]
		[System.ComponentModel.DefaultValue(true)]
		public bool ClipInsideGraph
		{
			// Reads the field, so a new value only shows here after the property callback has run.
			get { return this.m_bClipInsideGraph; }
			set { this.SetValue(ClipInsideGraphProperty, value); }
		}

		private CenterClipping m_CenterClipping = CenterClipping.Center;

		[Description("Defines how the sector should be clipped at the center of the graph.")]
		[DefaultValueAttribute(CenterClipping.Center)]
		public CenterClipping CenterClipping
		{
			// Reads the field, which CenterClippingChanged updates through SetCenterClipping.
			get { return this.m_CenterClipping; }
			set { this.SetValue(CenterClippingProperty, value); }
		}

		#endregion

		#endregion

		#region CONSTRUCTORS
		public Sector()
		{
			// Used by WPF and by CreateInstanceCore. No axis is stored, so SetSubNodeOwners later
			// resolves it from the index once the chart is known.
			this.Construct();
		}

		public Sector(ViewPolar owner, AxisPolar axisPolar) : base(owner)
		{
			m_axisPolar = axisPolar;
			if (axisPolar != null && owner != null)
			{
				// IndexOf returns -1 when the axis is not in the owner's list, which marks the
				// sector as unassigned.
				m_iAssignPolarAxisIndex = owner.m_listAxesPolar.IndexOf(axisPolar);
			}
			else
			{
				m_iAssignPolarAxisIndex = 0;
			}

			// Pushes the computed index into the property. WPF raises no change callback when the
			// value equals the current one, so the field assignment above is what takes effect in
			// that case.
			this.SetCurrentValue(AssignPolarAxisIndexProperty, m_iAssignPolarAxisIndex);
			this.Construct();
		}
		#endregion

		#region CONSTRUCT
		private void Construct()
		{
			// Each creator assigns its field before calling SetCurrentValue. The change callback
			// then finds the field already equal and returns early, so the new child is neither
			// disposed nor re-owned.
			this.CreateFill();
			this.CreateTitle();
			this.CreateLineStyleBorder();
			m_lbMouseObject = new LegendBoxObject(this);
		}
		#endregion

		#region INTERNALLOGIC
		/// <summary>
		/// Attaches this sector and its children to the chart tree and resolves the axis from the
		/// stored index. It returns true when anything changed. It returns false without touching
		/// the children when the axis is still unresolved and the chart is not yet known, so the
		/// caller can try again later.
		/// </summary>
		internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
		{
			bool ret = base.SetSubNodeOwners(ownerNode);
			if (m_iAssignPolarAxisIndex >= 0 && m_axisPolar == null)
			{
				if (m_chart == null) // Is it too early to set owner for this object?
				{
					return false; // Yes. Just return.
				}
				else
				{
					m_bIsDrawDataDirty = true;
					// A newly resolved axis changes all pixel geometry, so the draw data is marked
					// dirty.
					m_axisPolar = m_chart.m_viewPolar.m_listAxesPolar[m_iAssignPolarAxisIndex];
					ret = true;
				}
			}

			if (this.m_title != null)
			{
				// The OR keeps ret true if the base call or any child reported a change.
				ret |= this.m_title.SetSubNodeOwners(this);
			}
			else
			{
				// A missing child is replaced with a default one, and that counts as a change.
				this.CreateTitle();
				ret = true;
			}

			if (this.m_fill != null)
			{
				ret |= this.m_fill.SetSubNodeOwners(this);
			}
			else
			{
				this.CreateFill();
				ret = true;
			}

			if (this.m_lineStyleBorder != null)
			{
				ret |= this.m_lineStyleBorder.SetSubNodeOwners(this);
			}
			else
			{
				this.CreateLineStyleBorder();
				ret = true;
			}

			return ret;
		}
		#endregion

		#region INTERNALLOGIC_DESERIALIZED

		/// <summary>
		/// Runs after binary deserialization. The non-serialized caches do not survive, so they are
		/// reset to the same values the field initializers give, ClipInsideGraph is set to its
		/// default, and a new legend-box proxy is made.
		/// </summary>
		[OnDeserialized()]
		protected void OnDeserialized(StreamingContext context)
		{
			m_bClipInsideGraph = m_bClipInsideGraphDefault;

			m_bIsDrawDataDirty = true;

			m_center = new PointFloat(-1f, -1f);

			m_drawArea = default(RectangleRD);

			m_dRadiusInnerPX = -1.0;
			m_dRadiusOuterPX = -1.0;
			m_dRadiusAvailable = -1.0;

			m_titleStartLocation = default(PointFloat);


			// Legend box
			m_lbMouseObject = new LegendBoxObject(this);

			// The title and fill keep their serialized UI colors, and the render-side ColorRD
			// values are rebuilt from them. Both m_title and m_fill must be non-null at this
			// point.
			m_title.m_color = m_title.m_colorUI.ToColorRD();
			m_title.m_shadow.m_color = m_title.m_shadow.m_colorUI.ToColorRD();
			m_fill.m_color = m_fill.m_colorUI.ToColorRD();
			m_fill.m_colorGradient = m_fill.m_colorGradientUI.ToColorRD();
		}
		#endregion

		#region INTERNALLOGIC_EVENTS
		/// <summary>
		/// Children are disposed only when disposing is true, but the references are cleared in
		/// both cases, so later calls see null.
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

				if (m_lbMouseObject != null)
				{
					m_lbMouseObject.Dispose();
				}

				// Also releases the legend icon draw data and empties the legend hit rectangles.
				FreeLegendBoxIconData();
			}

			m_fill = null;
			m_fillLegendIcon = null;
			m_title = null;
			m_lineStyleBorder = null;
			m_ddLegendIcon = null;

			base.Dispose(disposing);
		}
		#endregion

		#region INTERFACE_IDDCONTAINER
		/// <summary>
		/// The explicit interface member forwards to the internal FreeDrawData below.
		/// </summary>
		void IDDContainer.FreeDrawData()
		{
			this.FreeDrawData();
		}
		#endregion

		/// <summary>
		/// Releases the sector and border geometry and the fill's cached draw data, then marks the
		/// sector dirty so the next render runs RebuildDrawData.
		/// </summary>
		internal void FreeDrawData()
		{
			DrawData.DisposeAndNull(ref m_ddSector);
			DrawData.DisposeAndNull(ref m_ddSectorBorderLine);
			if (m_fill != null)
			{
				m_fill.FreeDrawData();
			}

			m_bIsDrawDataDirty = true;
		}

		/// <summary>
		/// Releases the legend icon resources. The legend text and checkbox rectangles are emptied
		/// so legend hit tests miss until the legend is drawn again.
		/// </summary>
		internal void FreeLegendBoxIconData()
		{
			DrawData.Dispose(m_ddLegendIcon);
			DrawData.Dispose(m_ddLegendIconArea);
			if (m_fillLegendIcon != null)
			{
				m_fillLegendIcon.Dispose();
			}

			m_ddLegendIcon = null;
			m_fillLegendIcon = null;
			m_ddLegendIconArea = null;

			if (m_lbMouseObject != null)
			{
				m_lbMouseObject.m_rectLegendBoxTitleText = RectangleRD.Empty;
				m_lbMouseObject.m_rectLegendCheckBox = RectangleRD.Empty;
			}
		}

		#region INTERNAL LOGIC
		#region SETTERS
		/// <summary>
		/// Disposes the previous title only when a different object replaces it, then adopts the
		/// new one as a child. A null value just detaches the title.
		/// </summary>
		private void SetTitle(PolarSectorTitle value)
		{
			if (m_title != null && m_title != value)
			{
				m_title.Dispose();
			}

			m_title = value;
			if (m_title != null)
			{
				m_title.SetSubNodeOwners(this);
			}
		}

		/// <summary>
		/// Same pattern as SetTitle, except that the same instance returns at once, before any
		/// owner assignment.
		/// </summary>
		private void SetFill(Fill value)
		{
			if (m_fill == value)
			{
				return;
			}

			if (m_fill != null)
			{
				m_fill.Dispose();
			}

			m_fill = value;
			if (m_fill != null)
			{
				m_fill.SetSubNodeOwners(this);
			}
		}

		private void SetBorderlineStyle(LineStyle value)
		{
			if (m_lineStyleBorder != null && m_lineStyleBorder != value)
			{
				m_lineStyleBorder.Dispose();
			}

			m_lineStyleBorder = value;
			if (m_lineStyleBorder != null)
			{
				m_lineStyleBorder.SetSubNodeOwners(this);
			}
		}

		/// <summary>
		/// Returns true only on a real change. The callback uses this result to decide whether to
		/// invalidate.
		/// </summary>
		private bool SetClipInsideGraph(bool value)
		{
			if (value == this.m_bClipInsideGraph)
				return false;

			this.m_bClipInsideGraph = value;
			this.m_bIsDrawDataDirty = true;
			return true;
		}

		private bool SetCenterClipping(CenterClipping value)
		{
			if (value == this.m_CenterClipping)
				return false;

			this.m_CenterClipping = value;
			this.m_bIsDrawDataDirty = true;
			return true;
		}

		#endregion
		#region CREATORS
		/// <summary>
		/// Replaces any existing border style with a new one whose width is 1.
		/// </summary>
		private void CreateLineStyleBorder()
		{
			if (m_lineStyleBorder != null)
			{
				m_lineStyleBorder.Dispose();
			}

			m_lineStyleBorder = new LineStyle(this);
			m_lineStyleBorder.m_dWidth = 1.00;

			// The internal width field and the Width dependency property are set together so they
			// do not disagree.
			m_lineStyleBorder.SetCurrentValue(LineStyle.WidthProperty, m_lineStyleBorder.m_dWidth);

			this.SetCurrentValue(BorderlineStyleProperty, m_lineStyleBorder);
		}

		private void CreateTitle()
		{
			if (m_title != null)
			{
				m_title.Dispose();
			}

            // The default title is hidden, has no angle and uses black text. Its shadow is
            // semi-transparent black, switched off, with a one-pixel offset. Each field is then
            // mirrored into its dependency property below.
            m_title = new PolarSectorTitle(this, FontUsage.PolarSectorTitle);
			m_title.m_shadow.SetSubNodeOwners(m_title);
			m_title.m_bVisible = false;
			m_title.m_strTitleText = "Sector";
			m_title.m_dAngle = 0.0;
			ChartTools.SetColorRD(ref m_title.m_color, ColorRD.Black, ref m_title.m_colorUI);
			ChartTools.SetColorRD(ref m_title.m_shadow.m_color, ColorRD.FromArgb(200, ColorRD.Black), ref m_title.m_shadow.m_colorUI);
			m_title.m_shadow.m_style = TextShadowStyle.Off;
			m_title.m_shadow.m_offset.m_iX = 1;
			m_title.m_shadow.m_offset.m_iY = 1;

			m_title.SetCurrentValue(TitleBase.VisibleProperty, m_title.m_bVisible);
			m_title.SetCurrentValue(TitleBase.TextProperty, m_title.m_strTitleText);
			m_title.SetCurrentValue(TitleBase.AngleProperty, m_title.m_dAngle);
			m_title.SetCurrentValue(TitleBase.ColorProperty, m_title.m_color.ToPlatColor());
			m_title.m_shadow.SetCurrentValue(TextShadow.ContrastColorProperty, m_title.m_shadow.m_color.ToPlatColor());
			m_title.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_title.m_shadow.m_style);
			m_title.m_shadow.m_offset.SetCurrentValue(PointIntXY.XProperty, m_title.m_shadow.m_offset.m_iX);
			m_title.m_shadow.m_offset.SetCurrentValue(PointIntXY.YProperty, m_title.m_shadow.m_offset.m_iY);

			this.SetCurrentValue(TitleProperty, m_title);
		}

		private void CreateFill()
		{
			if (m_fill != null)
			{
				m_fill.Dispose();
			}

			m_fill = new Fill(this);
			// The default fill sets a partly transparent main color and a partly transparent gray
			// gradient color in Solid mode. Each value is written both to the UI color and to its
			// render-side copy.
			ChartTools.SetColor(ref m_fill.m_colorUI, ColorRD.FromArgb(200, 253, 178, 76).ToPlatColor(), ref m_fill.m_color);
			ChartTools.SetColor(ref m_fill.m_colorGradientUI, ColorRD.FromArgb(150, ColorRD.Gray).ToPlatColor(), ref m_fill.m_colorGradient);
			m_fill.m_enumGradientFillType = GradientFill.Solid;

			m_fill.SetCurrentValue(Fill.ColorProperty, m_fill.m_color.ToPlatColor());
			m_fill.SetCurrentValue(Fill.GradientColorProperty, m_fill.m_colorGradientUI);
			m_fill.SetCurrentValue(Fill.GradientFillProperty, m_fill.m_enumGradientFillType);

			this.SetCurrentValue(FillProperty, m_fill);
		}
		#endregion
		#region INTERNALLOGIC

		/// <summary>
		/// Changes in a point shape style, line style, fill or axis title add flag bits 32 and 64
		/// before being relayed upward. These are the same bits that FillChanged passes to
		/// InvalidateChart. With no owner, the flags pass through unchanged. The sector is passed
		/// on as the relayer.
		/// </summary>
		internal override void ChildPropertyChanged(
			object relayer, object source, uint flags, string param)
		{
			if (m_owner != null)
			{
				if (source is PointShapeStyle || source is LineStyle || source is Fill)
				{
					flags |= 32;
					flags |= 64;
				}

				if (source is RoundAxisTitle)
				{
					flags |= 32;
					flags |= 64;
				}
			}
			base.ChildPropertyChanged(this, source, flags, param);
		}
		#endregion

		#region INTERNALLOGIC_LEGENDBOXOBJECT
		/// <summary>
		/// Method to convert Sector instance to LegendBoxObject
		/// </summary>
		/// <param name="s">Sector instance</param>
		/// <returns>LegendBoxObject</returns>
		public static implicit operator LegendBoxObject(Sector s)
		{
			// Returns the proxy created in Construct or OnDeserialized. A null sector throws
			// NullReferenceException here.
			return s.m_lbMouseObject;
		}

		LegendBoxObject ILegendBoxObjectContainer.GetLegendBoxObject()
		{
			return this.m_lbMouseObject;
		}
		#endregion
		#endregion

		#region METHODS
		public void Clear()
		{
		}

		//---------------------------------------------------
		// Method:
		//	SetProperCursor 
		// Description:
		//	The method sets correct cursor image according to current UserInteractiveObject.InteractionState.
		//---------------------------------------------------
		public override void SetProperCursor()
		{
			if (this.m_interactionState == InteractionState.Drag)
			{
				SetChartCursor(MouseCursors.Hand);
			}
			else if (this.m_interactionState == InteractionState.Resize)
			{
				SetChartCursor(MouseCursors.HSplit);
			}
			else
			{
				SetChartCursor(MouseCursors.Default);
			}
		}

		/// <summary>
		/// Handles a pointer event and returns true when the interaction state changed, so the
		/// caller knows to redraw. With no chart or renderer, or with clipping on and the pointer
		/// outside the graph area, the state drops to Idle and false is returned.
		/// </summary>
		internal override bool InteractiveDeviceStateChanged(UserInteractiveDeviceEventArgs eventArgs,
			UserInteractiveDeviceEventType eventType, PositionOverStatus positionOverStatus, bool dontAllowCursorChange,
			bool bIsOutsideGraphArea, bool isInsideResizingMargin)
		{
			if (m_chart == null || m_chart.m_rd == null || this.ClipInsideGraph & bIsOutsideGraphArea)
			{
				m_interactionState = InteractionState.Idle;
				return false;
			}

			base.InteractiveDeviceStateChanged(eventArgs, eventType, positionOverStatus, dontAllowCursorChange,
				bIsOutsideGraphArea, isInsideResizingMargin);

			// The branches below act on the interaction state as it stands after the base
			// handling.
			if (this.m_interactionState == InteractionState.Selecting)
			{
				double dAmplitude;
				// On press, the mouse angle is read at half the grid diameter, and the current
				// radian angles are saved for the drag.
				this.m_axisPolar.CoordToValue(this.m_iMouseX, this.m_iMouseY, this.m_axisPolar.m_dGridDiameterMax / 2, out this.m_dOrigMouseAngle, out dAmplitude, false);
				this.m_dValueBeginMousePressDown = this.m_dBeginAngle;
				this.m_dValueEndMousePressDown = this.m_dEndAngle;
			}
			else if (this.m_interactionState == InteractionState.Drag)
			{
				double dAngle = 0;
				double dAmplitude;
				// Drag keeps the angular span fixed. For example, a press at 30 degrees on a 10 to
				// 40 degree sector, followed by a move to 50 degrees, gives a difference of 20
				// degrees and a new sector of 30 to 60 degrees, all computed in radians.
				this.m_axisPolar.CoordToValue((int)this.m_iMouseX, (int)this.m_iMouseY, this.m_axisPolar.m_dGridDiameterMax / 2, out dAngle, out dAmplitude, false);
				double diff = dAngle - this.m_dOrigMouseAngle;
				this.m_dBeginAngle = this.m_dValueBeginMousePressDown + diff;
				this.m_dEndAngle = this.m_dValueEndMousePressDown + diff;
				m_dBeginAngleUI = MathRoutines.RadiansAsDegrees(this.m_dBeginAngle);
				m_dEndAngleUI = MathRoutines.RadiansAsDegrees(this.m_dEndAngle);
				// The angle callbacks return early because the UI fields already hold these
				// values, so no InvalidateChart runs and the redraw is requested through
				// m_bRefreshDraw instead.
				this.SetCurrentValue(BeginAngleProperty, m_dBeginAngleUI);
				this.SetCurrentValue(EndAngleProperty, m_dEndAngleUI);

				m_bRefreshDraw = true;
			}
			else if (this.m_interactionState == InteractionState.Release && !this.m_bMouseOver)
			{
				this.m_interactionState = InteractionState.Idle;
			}

			if (!dontAllowCursorChange)
			{
				this.SetProperCursor();
			}

			// Any change of state, including the early Idle above, needs a redraw so the highlight
			// color is updated.
			if (m_enumPrevState != m_interactionState)
			{
				m_bRefreshDraw = true;
			}

			return (m_enumPrevState != m_interactionState);
		}

		internal void ResetMouseState()
		{
			this.m_interactionState = InteractionState.Idle;
		}

		/// <summary>
		/// Tests whether a pixel lies inside the sector by converting it to angle and amplitude
		/// with the assigned axis. A hidden sector, or one without an axis, never reports a hit.
		/// </summary>
		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			if (m_axisPolar == null || !m_bVisible)
			{
				return false;
			}

			if (useDIP)
			{
				// The coordinates arrive in device-independent units and are converted to pixels
				// before the axis conversion.
				ConvertDIPsToPixels(ref x, ref y);
			}

			double dAngle, dAmplitude;
			this.m_axisPolar.CoordToValue(x, y, this.m_axisPolar.m_dGridDiameterMax / 2, out dAngle, out dAmplitude, false);
			// With InnerCircle clipping, points inside the axis's inner circle are rejected. That
			// means below the axis minimum, or above the axis maximum when amplitude is reversed.
			if (m_CenterClipping == CenterClipping.InnerCircle)
			{
				if ((!m_axisPolar.m_bAmplitudeReversed && dAmplitude < m_axisPolar.m_dMinAmplitude) ||
					(m_axisPolar.m_bAmplitudeReversed && dAmplitude > m_axisPolar.m_dMaxAmplitude))
				{
					return false;
				}
			}

			// Both amplitude bounds are inclusive.
			bool bIsAmplitudeOver = (this.m_dMinAmplitude <= dAmplitude) && (dAmplitude <= this.m_dMaxAmplitude);
			// A span of a full turn or more, in either direction and within the tolerance, covers
			// every angle, so only the amplitude decides.
			if ((this.m_dEndAngle - this.m_dBeginAngle) >= (Math.PI * 2 - this.m_dRoundingAccuracy) ||
				(this.m_dEndAngle - this.m_dBeginAngle) <= (-Math.PI * 2 + this.m_dRoundingAccuracy))
			{
				return bIsAmplitudeOver;
			}

			// The C# remainder keeps the sign of the dividend, so negative angles are shifted up
			// into the range 0 to 2π. For example, -30 degrees becomes 330 degrees.
			double beginAngle = (this.m_dBeginAngle) % (Math.PI * 2);
			double endAngle = (this.m_dEndAngle) % (Math.PI * 2);
			beginAngle = (beginAngle < 0) ? beginAngle + Math.PI * 2 : beginAngle;
			endAngle = (endAngle < 0) ? endAngle + Math.PI * 2 : endAngle;

			// The degree values keep the direction the user gave, which the normalized angles lose
			// once they wrap past a full turn.
			double dBeginAngleUI = m_dBeginAngleUI;
			double dEndAngleUI = m_dEndAngleUI;

			// The range wraps through zero. For a UI range of 350 to 370 degrees, the normalized
			// begin is 350 and the end is 10. A pointer at 5 or 355 degrees is a hit through the
			// first clause set, and one at 180 degrees is a miss.
			if (endAngle < beginAngle)
			{
				if (dBeginAngleUI < dEndAngleUI)
				{
					return bIsAmplitudeOver && ((beginAngle <= dAngle && dAngle <= endAngle) ||
						(beginAngle <= dAngle && dAngle >= endAngle) ||
						(beginAngle >= dAngle && dAngle <= endAngle));
				}
				else
				{
					return bIsAmplitudeOver && (beginAngle >= dAngle && dAngle >= endAngle);
				}
			}
			else
			{
				// Here begin is greater than end in UI terms. For example, UI 10 to -20 gives
				// normalized 10 and 340, so the clauses accept angles from 0 to 10 and from 340
				// upward.
				if (dBeginAngleUI > dEndAngleUI)
				{
					return bIsAmplitudeOver && ((beginAngle >= dAngle && dAngle >= endAngle) ||
						(beginAngle >= dAngle && dAngle <= endAngle) ||
						(beginAngle <= dAngle && dAngle >= endAngle));
				}
				else
				{
					return bIsAmplitudeOver && (beginAngle <= dAngle && dAngle <= endAngle);
				}
			}
		}

		/// <summary>
		/// Builds the sector's pixel geometry, border line and title position from the field copies
		/// and the assigned axis. It returns without clearing the dirty flag when there is no axis
		/// or chart, or when the grid is smaller than a pixel.
		/// </summary>
		internal void RebuildDrawData()
		{
			if (m_axisPolar == null || m_chart == null)
			{
				return;
			}

			if (m_axisPolar.m_dGridDiameterMax < 1)
			{
				return;
			}

			m_center = m_axisPolar.DrawCenter;
			m_dRadiusAvailable = m_axisPolar.m_dGridDiameterMax / 2;
			double dRadiusInnerValue = 0.0;
			double dRadiusOuterValue = 0.0;

			if (m_axisPolar != null)
			{
				double d, dRadiusAvailableToValue;
				// The second value converts pixels to amplitude units. Dividing the available
				// radius by it gives the amplitude span that fits inside the grid, which is then
				// offset by the axis limit.
				m_axisPolar.GetValueToCoordConversionValues(out d, out dRadiusAvailableToValue);
				// With reversed amplitude, the inner edge comes from the max amplitude and the
				// outer edge from the min amplitude. InnerCircle clamps both to the axis maximum,
				// Center clamps both to the value at the available radius, and any other mode
				// leaves them unchanged.
				if (m_axisPolar.m_bAmplitudeReversed)
				{
					if (m_CenterClipping == CenterClipping.InnerCircle)
					{
						dRadiusInnerValue = Math.Min(m_dMaxAmplitude, m_axisPolar.m_dMaxAmplitude);
						dRadiusOuterValue = Math.Min(m_dMinAmplitude, m_axisPolar.m_dMaxAmplitude);
					}
					else if (m_CenterClipping == CenterClipping.Center)
					{
						dRadiusInnerValue = Math.Min(m_dMaxAmplitude, m_dRadiusAvailable / dRadiusAvailableToValue + m_axisPolar.m_dMinAmplitude);
						dRadiusOuterValue = Math.Min(m_dMinAmplitude, m_dRadiusAvailable / dRadiusAvailableToValue + m_axisPolar.m_dMinAmplitude);
					}
					else
					{
						dRadiusInnerValue = m_dMaxAmplitude;
						dRadiusOuterValue = m_dMinAmplitude;
					}
				}
				else
				{
					// Normal amplitude direction. InnerCircle raises both edges to at least the
					// axis minimum, Center raises both to at least the value found from the
					// available radius and the axis maximum, and any other mode uses the sector's
					// own range.
					if (m_CenterClipping == CenterClipping.InnerCircle)
					{
						dRadiusInnerValue = Math.Max(m_dMinAmplitude, m_axisPolar.m_dMinAmplitude);
						dRadiusOuterValue = Math.Max(m_dMaxAmplitude, m_axisPolar.m_dMinAmplitude);
					}
					else if (m_CenterClipping == CenterClipping.Center)
					{
						dRadiusInnerValue = Math.Max(m_dMinAmplitude, m_dRadiusAvailable / (-dRadiusAvailableToValue) + m_axisPolar.m_dMaxAmplitude);
						dRadiusOuterValue = Math.Max(m_dMaxAmplitude, m_dRadiusAvailable / (-dRadiusAvailableToValue) + m_axisPolar.m_dMaxAmplitude);
					}
					else
					{
						dRadiusInnerValue = m_dMinAmplitude;
						dRadiusOuterValue = m_dMaxAmplitude;
					}
				}
				// Pixel radii are the distance from the center to the axis point at each edge
				// value. The angle passed in does not change a circular radius.
				this.m_dRadiusInnerPX = m_center.DistanceTo(m_axisPolar.ValueToCoord(this.m_dBeginAngle, dRadiusInnerValue, false));
				this.m_dRadiusOuterPX = m_center.DistanceTo(m_axisPolar.ValueToCoord(this.m_dEndAngle, dRadiusOuterValue, false));
			}
			double dAngleDistanceAdjustForBeginAngle = 0.0;
			double dAngleDistanceAdjustForEndAngle = 0.0;

			double dBeginAngle = this.m_dBeginAngle;
			double dEndAngle = this.m_dEndAngle;
			double dBorderThickness = m_lineStyleBorder.m_dWidth;

			// Border adjustment happens only for a positive border width when the inner edge value
			// lies within the sector's own amplitude range.
			if (0 < m_lineStyleBorder.m_dWidth && !(this.m_dMinAmplitude > dRadiusInnerValue || dRadiusInnerValue > this.m_dMaxAmplitude))
			{
				switch (this.m_edgeStyle) //border
				{
					case BorderStyle.Inner:
						this.m_dRadiusInnerPX += dBorderThickness / 2;
						this.m_dRadiusOuterPX -= dBorderThickness / 2;
						// Inner moves both edges inward by half the border width and narrows the
						// angles to match. For example, a width of 2 turns an inner radius of 50
						// into 51 and gives an angle adjustment of atan(1/51), about 0.0196
						// radians. Outer does the opposite with negative adjustments, and Center
						// changes nothing.
						dAngleDistanceAdjustForBeginAngle = Math.Atan((dBorderThickness / 2) / this.m_dRadiusInnerPX);
						dAngleDistanceAdjustForEndAngle = Math.Atan((dBorderThickness / 2) / this.m_dRadiusOuterPX);
						break;
					case BorderStyle.Outer:
						this.m_dRadiusInnerPX -= dBorderThickness / 2;
						this.m_dRadiusOuterPX += dBorderThickness / 2;
						dAngleDistanceAdjustForBeginAngle = -Math.Atan((dBorderThickness / 2) / this.m_dRadiusInnerPX);
						dAngleDistanceAdjustForEndAngle = -Math.Atan((dBorderThickness / 2) / this.m_dRadiusOuterPX);
						break;
					default:
						break;
				}
			}

			// A reversed axis mirrors the angles before the rendered axis rotation is added. For
			// example, 10 and 40 degrees with no rotation become -10 and -40, which the swap below
			// reorders.
			if (m_axisPolar.m_bReversed)
			{
				dBeginAngle = -this.m_dBeginAngle + m_axisPolar.m_dAngularAxisRenderedAngleRad;
				dEndAngle = -this.m_dEndAngle + m_axisPolar.m_dAngularAxisRenderedAngleRad;

			}
			else
			{
				dBeginAngle = this.m_dBeginAngle + m_axisPolar.m_dAngularAxisRenderedAngleRad;
				dEndAngle = this.m_dEndAngle + m_axisPolar.m_dAngularAxisRenderedAngleRad;
			}

			// The draw call expects begin to be no greater than end.
			if (dEndAngle < dBeginAngle)
			{
				double swap = dBeginAngle;
				dBeginAngle = dEndAngle;
				dEndAngle = swap;
			}

			PointFloat[] sectorBorderLocation = null;

			ColorRD fillColor = m_fill.m_color;

			// While the sector is being hovered or dragged, the fill changes to the chart's blink
			// color, which also increments the active effect count, or to the simple highlight
			// color.
			if (this.m_interactionState != InteractionState.Idle)
			{
				if (this.m_mouseHighlight == Highlight.Blink)
				{
					this.m_chart.m_iActiveEffectCount++;
					fillColor = m_chart.m_colorBlinkGradient;
				}
				else if (this.m_mouseHighlight == Highlight.Simple)
				{
					fillColor = DefaultColors.SimpleHighlightGradient.ToColorRD();
				}
			}

			// The old border line is freed before a new one is built. Whether a new one is built
			// depends on the checks below.
			DrawData.DisposeAndNull(ref m_ddSectorBorderLine);

			double dRadiusInnerPXAdjusted = this.m_dRadiusInnerPX;
			double dRadiusOuterPXAdjusted = this.m_dRadiusOuterPX;

			// The axis turns the raw radii into drawn radii, taking ClipInsideGraph into account.
			m_axisPolar.UpdateRadius(out dRadiusInnerPXAdjusted, out dRadiusOuterPXAdjusted, m_dRadiusInnerPX, m_dRadiusOuterPX, m_bClipInsideGraph);

			double dRadiusDifference = dRadiusOuterPXAdjusted - dRadiusInnerPXAdjusted;
			// A slightly negative difference, within the tolerance, still draws a sector. Anything
			// smaller leaves sectorBorderLocation null, so no border line is built either.
			if (dRadiusDifference >= -m_dRoundingAccuracy)
			{
				// When clipping shortened the outer radius, the shape is built twice. The first,
				// unclipped pass only supplies the border outline and a throwaway rectangle, and
				// the second, clipped pass supplies the fill and m_drawArea.
				if (m_bClipInsideGraph && dRadiusOuterPXAdjusted != m_dRadiusOuterPX)
				{
					RectangleRD tempRd = new RectangleRD();
					this.m_chart.m_rd.MakeCircleSectorDrawData(this.m_center, dBeginAngle, dEndAngle, dAngleDistanceAdjustForBeginAngle, dAngleDistanceAdjustForEndAngle,
						this.m_dRadiusOuterPX, fillColor, fillColor, this.m_dRadiusOuterPX - this.m_dRadiusInnerPX,
						ref sectorBorderLocation, ref tempRd, ref m_ddSector);
					PointFloat[] sectorBorderLocationClip = null;
					this.m_chart.m_rd.MakeCircleSectorDrawData(this.m_center, dBeginAngle, dEndAngle, dAngleDistanceAdjustForBeginAngle, dAngleDistanceAdjustForEndAngle,
						dRadiusOuterPXAdjusted, fillColor, fillColor, dRadiusDifference,
						ref sectorBorderLocationClip, ref m_drawArea, ref m_ddSector);
				}
				else
				{
					this.m_chart.m_rd.MakeCircleSectorDrawData(this.m_center, dBeginAngle, dEndAngle, dAngleDistanceAdjustForBeginAngle, dAngleDistanceAdjustForEndAngle,
						dRadiusOuterPXAdjusted, fillColor, fillColor, dRadiusDifference,
						ref sectorBorderLocation, ref m_drawArea, ref m_ddSector);
				}
			}

			// The border needs an outline from the draw call above, a positive width, a style
			// other than None and the same amplitude condition used for the radius adjustment.
			if (sectorBorderLocation != null && 0 < dBorderThickness &&
				this.m_edgeStyle != BorderStyle.None &&
				!(this.m_dMinAmplitude > dRadiusInnerValue || dRadiusInnerValue > this.m_dMaxAmplitude))
			{
				{
					m_ddSectorBorderLine = m_chart.m_rd.MakeLineDrawData(sectorBorderLocation, false, (float)dBorderThickness,
						(LinePattern)m_lineStyleBorder.m_enumPattern, m_lineStyleBorder.m_iPatternScale, (LineAntialias)m_lineStyleBorder.m_enumAntiAliasing,
						m_lineStyleBorder.m_color.ToArgb(), m_lineStyleBorder.m_enumJointMitering, true, false);
				}
			}
			else
			{
				m_ddSectorBorderLine = null;
			}

			// The title sits on the bisector of the drawn angles, reduced to within one turn.
			double dTitleAngle = (dBeginAngle + (dEndAngle - dBeginAngle) / 2) % (Math.PI * 2);
			RectangleRD rectTitle;
			rectTitle = this.m_chart.m_measureString(m_title.m_strTitleText, m_title.m_font);
			// Screen y grows downward, so the sine term is subtracted. The radial offset is a
			// percentage of the outer radius; for example, 120 percent of a 100-pixel radius at
			// angle 0 places the title 120 pixels right of the center.
			float x = m_center.X + (int)(m_dRadiusOuterPX * m_title.m_iRadialOffsetPercentage / 100 * Math.Cos(dTitleAngle));
			float y = m_center.Y - (int)(m_dRadiusOuterPX * m_title.m_iRadialOffsetPercentage / 100 * Math.Sin(dTitleAngle));

			if (dTitleAngle < 0)
			{
				dTitleAngle += Math.PI * 2;
			}

			// Moving by half the text size along the same direction keeps the text box off the
			// sector edge on every side.
			x += (int)(Math.Cos(dTitleAngle) * rectTitle.Width / 2);
			y -= (int)(Math.Sin(dTitleAngle) * rectTitle.Height / 2);

			m_titleStartLocation = new PointFloat(x, y);
			m_titleStartLocation.X += m_title.m_pointOffset.X;
			m_titleStartLocation.Y += m_title.m_pointOffset.Y;

			// Reached only after every part has been rebuilt.
			m_bIsDrawDataDirty = false;
		}

		public override string ToString()
		{
			return "";
		}

		#endregion

		#region CALLBACKS
		/// <summary>
		/// Every callback below follows the same steps: compare the new value with the field copy,
		/// return if they are equal, update the field, then invalidate with the bits that change
		/// needs.
		/// </summary>
		internal static void BorderLocationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Sector s = (Sector)d;
			BorderStyle style = (BorderStyle)e.NewValue;
			if (s.m_edgeStyle == style)
			{
				return;
			}

			s.m_edgeStyle = style;
			s.InvalidateChart(32);
		}

		/// <summary>
		/// The index is applied only when the sector has an owner. Without one, the stored field
		/// index is left as it is for SetSubNodeOwners.
		/// </summary>
		internal static void AssignPolarAxisIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Sector s = (Sector)d;
			int idx = (int)e.NewValue;
			if (s.m_owner != null)
			{
				AxisPolar old = s.m_axisPolar;
				if (idx == -1)
				{
					s.m_axisPolar = null;
				}
				else if (idx >= 0 && idx < s.m_chart.m_viewPolar.m_listAxesPolar.Count)
				{
					s.m_axisPolar = s.m_chart.m_viewPolar.m_listAxesPolar[idx];
				}
				else
				{
					// Any index other than -1 that is outside the list throws, and the field keeps
					// its earlier value.
					throw new Exception("Invalid polar axis index");
				}

				if (s.m_axisPolar != old)
				{
					// The chart is invalidated only when a different axis object results, not
					// merely because the index number changed.
					s.InvalidateChart(32 | 64);
				}

				// The field holds -1 whenever no axis is assigned, so SetSubNodeOwners will not
				// try to look one up.
				s.m_iAssignPolarAxisIndex = (s.m_axisPolar != null) ? idx : -1;
			}
		}

		internal static void TitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Sector s = (Sector)d;
			PolarSectorTitle title = (PolarSectorTitle)e.NewValue;
			if (s.m_title == title)
			{
				return;
			}

			s.SetTitle(title);
			s.InvalidateChart(0);
		}

		internal static void ShowInLegendBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Sector s = (Sector)d;
			bool show = (bool)e.NewValue;
			if (s.m_bShowInLegendBox == show)
			{
				return;
			}

			s.m_bShowInLegendBox = show;
			s.InvalidateChart(16);
		}

		internal static void FillChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Sector s = (Sector)d;
			Fill fill = (Fill)e.NewValue;
			if (s.m_fill == fill)
			{
				return;
			}

			s.SetFill(fill);
			s.InvalidateChart(32 | 64);
		}

		internal static void BorderlineStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Sector s = (Sector)d;
			LineStyle lst = (LineStyle)e.NewValue;
			if (s.m_lineStyleBorder == lst)
			{
				return;
			}

			s.SetBorderlineStyle(lst);
			s.InvalidateChart(32);
		}

		internal static void BeginAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Sector s = (Sector)d;
			double angle = (double)e.NewValue;
			if (s.m_dBeginAngleUI == angle)
			{
				return;
			}

			s.m_dBeginAngleUI = angle;
			// The property is in degrees, and geometry uses radians. For example, 90 becomes π/2.
			s.m_dBeginAngle = MathRoutines.DegreesAsRadians(s.m_dBeginAngleUI);
			s.InvalidateChart(32);
		}

		internal static void EndAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Sector s = (Sector)d;
			double angle = (double)e.NewValue;
			if (s.m_dEndAngleUI == angle)
			{
				return;
			}

			s.m_dEndAngleUI = angle;
			s.m_dEndAngle = MathRoutines.DegreesAsRadians(s.m_dEndAngleUI);
			s.InvalidateChart(32);
		}

		internal static void MinAmplitudeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Sector s = (Sector)d;
			double amp = (double)e.NewValue;
			if (s.m_dMinAmplitude == amp)
			{
				return;
			}

			s.m_dMinAmplitude = amp;
			s.InvalidateChart(32);
		}

		internal static void MaxAmplitudeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Sector s = (Sector)d;
			double amp = (double)e.NewValue;
			if (s.m_dMaxAmplitude == amp)
			{
				return;
			}

			s.m_dMaxAmplitude = amp;
			s.InvalidateChart(32);
		}

		internal static void BehindChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Sector s = (Sector)d;
			bool b = (bool)e.NewValue;
			if (s.m_bIsBehind == b)
			{
				return;
			}

			s.m_bIsBehind = b;
			// Flag 0 is passed because the sector's geometry does not change, only its draw order
			// relative to the series.
			s.InvalidateChart(0);
		}

		internal static void VisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Sector s = (Sector)d;
			bool b = (bool)e.NewValue;
			if (s.m_bVisible == b)
			{
				return;
			}

			s.m_bVisible = b;
			s.InvalidateChart(0);
		}

		private static void ClipInsideGraphChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Sector s = d as Sector;
			// The invalidate is skipped when the value is unchanged. The setter also marks the
			// draw data dirty.
			if (s.SetClipInsideGraph((bool)e.NewValue))
				s.InvalidateChart(0);
		}

		private static void CenterClippingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Sector s = d as Sector;
			if (s.SetCenterClipping((CenterClipping)e.NewValue))
				s.InvalidateChart(0);
		}
		#endregion

		#region INTERNAL LOGIC

		/// <summary>
		/// Freezable needs this to create instances when cloning. The new Sector runs Construct, so
		/// it starts with default fill, title and border children.
		/// </summary>
		protected override System.Windows.Freezable CreateInstanceCore()
		{
			return new Sector();
		}
		#endregion
	}
}

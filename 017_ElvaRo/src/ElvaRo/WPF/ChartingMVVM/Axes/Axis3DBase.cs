/*
 * Holds what the 3D chart axes share: a numeric range mapped onto a world-space span centred on
 * zero, with conversions between values and world coordinates for linear and logarithmic scales,
 * and tick spacing chosen from the projected size of a label. Most public dependency properties
 * have a changed callback that copies the new value into a mirror field, and the conversion,
 * drawing and interaction code reads those fields rather than calling GetValue. Mouse input
 * arrives through HandleUserInteraction, which reads m_hitPart as set through IsPositionOver and
 * HitTest to start a scroll or nib-scaling drag. It then turns pick-ray hits on m_dragPlane into
 * new minimum and maximum values. Cached draw data is released when a child property or the corner
 * alignment changes, and m_bNeedsRedraw is raised so the next render rebuilds it.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using SharpDX;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Windows;
using Rectangle = ElvaRo.RenderingDefinitions.RectangleRD;
using ElvaRo.WPF.ChartingMVVM.Axes;

namespace ElvaRo.WPF.ChartingMVVM.Axes
{
	/// <summary>
	/// 3D axis base class.
	/// </summary>
	[Serializable]
	[Description("3D axis base class.")]
	public class Axis3DBase : AxisBase
    {
        #region Fields
		/// <summary>
		/// Rendering-engine draw data owned by the axis, one of five slots; Dispose and
		/// FreeDrawData release it and set it to null, so code that reads it must allow for null.
		/// </summary>
		[NonSerialized]
		internal global::ElvaRo.RenderingEngine.DrawData m_drawObject1;

		[NonSerialized]
		internal global::ElvaRo.RenderingEngine.DrawData m_drawObject2;

		[NonSerialized]
		internal global::ElvaRo.RenderingEngine.DrawData m_drawObject3;

		[NonSerialized]
		internal global::ElvaRo.RenderingEngine.DrawData m_drawObject4;

		[NonSerialized]
		internal global::ElvaRo.RenderingEngine.DrawData m_drawObject5;

		/// <summary>
		/// Batch text items for the axis labels; unlike the other item lists, FreeDrawData keeps
		/// this list, and OnDeserialized, SetSubNodeOwners and Construct make sure it exists.
		/// </summary>
		[NonSerialized]
		internal List<BatchTextDrawItem> m_drawItems;

		/// <summary>
		/// Set whenever hit state, drag state or the draw data changes, so a later render knows the
		/// axis must be rebuilt; starts true so the first frame draws.
		/// </summary>
		[NonSerialized]
		internal bool m_bNeedsRedraw = true;

		/// <summary>
		/// Passed in through the internal constructor and forced back to true after
		/// deserialization.
		/// </summary>
		[NonSerialized]
		internal bool m_bCreateAtStart = true;

		/// <summary>
		/// Selects which view dimension (width, height or depth) and which world coordinate
		/// component this axis maps; unlike its neighbours it is serialized.
		/// </summary>
		internal AxisDimension3D m_dimension;

		[NonSerialized]
		internal double[] m_cachedValues;

		[NonSerialized]
		internal BatchTextDrawItem m_drawItem1;

		[NonSerialized]
		internal BatchTextDrawItem m_drawItem2;

		[NonSerialized]
		internal List<BatchTextDrawItem> m_drawItemsA;

		[NonSerialized]
		internal List<BatchTextDrawItem> m_drawItemsB;

		[NonSerialized]
		internal bool m_bStateFlag;

		[NonSerialized]
		internal double m_dStateValue;

		/// <summary>
		/// Ray from the most recent HandleUserInteraction, HitTest or HitTestAxisLine call;
		/// IsPositionOver tests against this ray rather than building one from its x and y.
		/// </summary>
		[NonSerialized]
		private SharpDX.Ray m_lastRay;

		/// <summary>
		/// World-space box around the axis line; a box with zero extent makes HitTest report no
		/// hit.
		/// </summary>
		[NonSerialized]
		internal SharpDX.BoundingBox m_axisBounds;

		/// <summary>
		/// Boxes around the two scale nibs; HitTest checks these before the line, so a nib wins
		/// where it overlaps the line.
		/// </summary>
		[NonSerialized]
		internal SharpDX.BoundingBox m_minimumNibBounds;

		[NonSerialized]
		internal SharpDX.BoundingBox m_maximumNibBounds;

		/// <summary>
		/// Pick box for the axis line, tried after m_axisBounds in HitTest and used alone by
		/// HitTestAxisLine, RayToAxisValue and RayToCoord.
		/// </summary>
		[NonSerialized]
		internal SharpDX.BoundingBox m_axisPickBounds;

		/// <summary>
		/// Mouse position recorded when a scale or scroll drag starts; the logarithmic paths build
		/// their start ray from it.
		/// </summary>
		[NonSerialized]
		private int m_iDragStartX;

		[NonSerialized]
		private int m_iDragStartY;

		/// <summary>
		/// Axis range recorded when a drag starts; the drag code converts coordinates against this
		/// range so that updates from earlier move events do not feed back into later ones.
		/// </summary>
		[NonSerialized]
		private double m_dDragStartMinimum;

		[NonSerialized]
		private double m_dDragStartMaximum;

		[NonSerialized]
		private double m_dDragStartLogMinimum;

		[NonSerialized]
		private double m_dDragStartLogMaximum;

		/// <summary>
		/// Plane that pick rays are intersected with during a drag; the difference between the
		/// start and current hit points gives the drag distance. A zero normal makes GetDragValues
		/// skip the intersection.
		/// </summary>
		[NonSerialized]
		internal SharpDX.Plane m_dragPlane;

		/// <summary>
		/// Distance from the ray origin to the last hit point, stored by HitTest on each hit.
		/// </summary>
		[NonSerialized]
		internal float m_fHitDistance;

		[NonSerialized]
		internal HitPart m_hitPart;

		[NonSerialized]
		internal DragMode m_dragMode;

		/// <summary>
		/// Registered in the static constructor; most of them have a callback further down that
		/// copies the value into the matching m_ field.
		/// </summary>
		public static readonly DependencyProperty CornerAlignmentProperty;

		public static readonly DependencyProperty TitleProperty;

		public static readonly DependencyProperty UnitsProperty;

		public static readonly DependencyProperty ReversedProperty;

		public static readonly DependencyProperty MaterialProperty;

		public static readonly DependencyProperty ScaleNibsProperty;

		public static readonly DependencyProperty AllowScalingProperty;

		public static readonly DependencyProperty AllowScrollingProperty;

		public static readonly DependencyProperty DragSnapToDivProperty;

		public static readonly DependencyProperty LabelTicksGapProperty;

        /// <summary>
        /// Mirrors AllowScaling; tested in HandleUserInteraction and SetProperCursor to decide
        /// whether nib drags and their cursor are allowed.
        /// </summary>
        internal bool m_bAllowMouseScaling = true;

		/// <summary>
		/// Mirrors AllowScrolling; a primary press on the axis line starts a scroll drag only while
		/// this is true.
		/// </summary>
		internal bool m_bAllowMouseScrolling = true;
		#endregion

        /// <summary>
        /// Same value as the default registered for LabelTicksGapProperty and the one Construct
        /// writes into m_dLabelTickGap.
        /// </summary>
        internal const float d_fLabelTicksGapDefault3D = 0.5f;

		/// <summary>
		/// Mirror fields filled by the dependency property callbacks and by the Create methods; the
		/// rest of the class reads these.
		/// </summary>
		internal ElvaRo.WPF.ChartingMVVM.AxisAlignment3D m_alignment;

		internal AxisTitle3D m_title;

		internal AxisTitle3D m_units;

		internal bool m_bReversed;

		internal Material3D m_material;

		/// <summary>
		/// Mirrors ScaleNibs; its m_bReversed flag flips the sign of the drag delta when a nib is
		/// dragged.
		/// </summary>
		internal AxisDragNib3D m_axisDragNib;

		/// <summary>
		/// Mirrors DragSnapToDiv; when true, dragged range ends are rounded to the major division
		/// step or to a power of the log base.
		/// </summary>
		internal bool m_bMouseDragSnapToDiv;

		/// <summary>
		/// Gets owner view.
		/// </summary>
		[Browsable(false)]
		[Description("Gets owner view.")]
		public View3DBase OwnerView
		{
			// Yields null when the owner is not a View3DBase, because of the as cast.
			get
			{
				return m_owner as View3DBase;
			}
		}

		/// <summary>
		/// Gets or sets alignment in the corner of 3D chart space. This is a dependency property.
		/// </summary>
        [Description("Gets or sets alignment in the corner of 3D chart space. This is a dependency property.")]
		public AxisAlignment3D CornerAlignment
		{
			// The value lands in m_alignment through OnCornerAlignmentChanged, which also drops
			// the cached draw data.
			get
			{
                return (AxisAlignment3D)GetValue(CornerAlignmentProperty);
			}
            set
			{
                SetValue(CornerAlignmentProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets axis title. This is a dependency property.
		/// </summary>
        [Description("Gets or sets axis title. This is a dependency property.")]
        public AxisTitle3D Title
		{
			// Setting this to a new title, or to null, makes OnTitleChanged call SetTitle and
			// invalidate the chart.
			get
			{
                return (AxisTitle3D)GetValue(TitleProperty);
			}
			set
			{
                SetValue(TitleProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets axis units. This is a dependency property.
		/// </summary>
        [Description("Gets or sets axis units. This is a dependency property.")]
		public AxisTitle3D Units
		{
			// Handled like Title, but through OnUnitsChanged and SetUnits.
			get
			{
                return (AxisTitle3D)GetValue(UnitsProperty);
			}
			set
			{
                SetValue(UnitsProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets axis reversed. Set true if you want to have low values higher and the high values lower on the graph. This is a dependency property.
		/// </summary>
        [Description("Gets or sets axis reversed. Set true if you want to have low values higher and the high values lower on the graph. This is a dependency property.")]
		public bool Reversed
		{
			// OnReversedChanged copies the value into m_bReversed, which flips the direction of
			// every value to coordinate conversion in this class.
			get
			{
                return (bool)GetValue(ReversedProperty);
			}
			set
			{
                SetValue(ReversedProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets axis material. This is a dependency property.
		/// </summary>
        [Description("Gets or sets axis material. This is a dependency property.")]
		public Material3D Material
		{
			// Assigning null does not leave the axis without a material: SetMaterial builds a new
			// default one in its place.
			get
			{
                return (Material3D)GetValue(MaterialProperty);
			}
			set
			{
                SetValue(MaterialProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets scale nib appearance. This is a dependency property.
		/// </summary>
        [Description("Gets or sets scale nib appearance. This is a dependency property.")]
		public AxisDragNib3D ScaleNibs
		{
			// As with Material, assigning null makes SetDragNib build a new default nib object.
			get
			{
                return (AxisDragNib3D)GetValue(ScaleNibsProperty);
			}
			set
			{
                SetValue(ScaleNibsProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets if axis min and max values can be adjusted by user. Draws scale nibs in the ends of the axis. This is a dependency property.
		/// </summary>
        [Description("Gets or sets if axis min and max values can be adjusted by user. Draws scale nibs in the ends of the axis. This is a dependency property.")]
		public bool AllowScaling
		{
			// Copied into m_bAllowMouseScaling, which HandleUserInteraction reads.
			get
			{
                return (bool)GetValue(AllowScalingProperty);
			}
			set
			{
                SetValue(AllowScalingProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets if axis scrolling is allowed by user. Drag from axis line. This is a dependency property.
		/// </summary>
        [Description("Gets or sets if axis scrolling is allowed by user. Drag from axis line. This is a dependency property.")]
		public bool AllowScrolling
		{
			// Copied into m_bAllowMouseScrolling, which HandleUserInteraction reads.
			get
			{
                return (bool)GetValue(AllowScrollingProperty);
			}
			set
			{
                SetValue(AllowScrollingProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets if axis scrolling or scaling snaps to divisions. This is a dependency property.
		/// </summary>
        [Description("Gets or sets if axis scrolling or scaling snaps to divisions. This is a dependency property.")]
		public bool DragSnapToDiv
		{
			// Copied into m_bMouseDragSnapToDiv; turning it on also turns off
			// KeepDivCountOnRangeChange.
			get
			{
                return (bool)GetValue(DragSnapToDivProperty);
			}

			set
			{
                SetValue(DragSnapToDivProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets gap between labels and ticks. Value is in world coordinate values. This is a dependency property.
		/// </summary>
        [Description("Gets or sets gap between labels and ticks. Value is in world coordinate values. This is a dependency property.")]
		public double LabelTicksGap
		{
			// Validation, coercion and the change callback come from AxisBase, as registered in
			// the static constructor.
			get
			{
                return (double)GetValue(LabelTicksGapProperty);
			}
			set
			{
                SetValue(LabelTicksGapProperty, value);
			}
		}

        /// <summary>
        /// Public parameterless constructor; it runs only the base constructor and sets no
        /// dimension.
        /// </summary>
        public Axis3DBase()
            : base()
        { }

        /// <summary>
        /// Sets the dimension and a Number value type before Construct, so the defaults Construct
        /// creates are built with both already known.
        /// </summary>
        internal Axis3DBase(View3DBase owner, bool createAtStart, AxisDimension3D dimension)
            : base(owner)
        {
            m_bCreateAtStart = createAtStart;
            m_dimension = dimension;
            m_valueType = AxisValueType.Number;
            // Writes the value type to the dependency property as well, keeping the property and
            // m_valueType in agreement.
            SetCurrentValue(AxisBase.ValueTypeProperty, m_valueType);
            Construct();
        }

		/// <summary>
		/// Disposes the owned child objects only when disposing is true, but clears every reference
		/// in either case before the base class runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_title != null)
				{
					m_title.Dispose();
				}
				if (m_units != null)
				{
					m_units.Dispose();
				}
				if (m_axisDragNib != null)
				{
					m_axisDragNib.Dispose();
				}
				if (m_drawItem1 != null)
				{
					m_drawItem1.Dispose();
				}
				if (m_drawItem2 != null)
				{
					m_drawItem2.Dispose();
				}
				if (m_drawItems != null)
				{
					// DisposeAllAndClear disposes each item in the list and empties it.
					m_drawItems.DisposeAllAndClear();
				}
				if (m_drawItemsA != null)
				{
					m_drawItemsA.DisposeAllAndClear();
				}
				if (m_drawItemsB != null)
				{
					m_drawItemsB.DisposeAllAndClear();
				}
				if (m_material != null)
				{
					m_material.Dispose();
				}
				ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_drawObject3);
				ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_drawObject1);
				ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_drawObject2);
				ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_drawObject4);
				ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_drawObject5);
			}
			// References are cleared outside the disposing branch, so even a finalizer pass leaves
			// no pointers to child objects.
			m_drawObject3 = null;
			m_drawObject1 = null;
			m_drawObject2 = null;
			m_drawObject4 = null;
			m_drawObject5 = null;
			m_cachedValues = null;
			m_axisDragNib = null;
			m_drawItem1 = null;
			m_drawItem2 = null;
			m_drawItems = null;
			m_drawItemsA = null;
			m_drawItemsB = null;
			m_material = null;
			m_title = null;
			m_units = null;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Assigns m_material before SetCurrentValue, so OnMaterialChanged finds the same object
		/// already stored and does not call SetMaterial again.
		/// </summary>
		private void CreateMaterial()
		{
			m_material = new Material3D(this);
            SetCurrentValue(MaterialProperty, m_material);
		}

		/// <summary>
		/// Builds the default title: empty text, no rotation, visible, centred outside the axis,
		/// with the shadow switched off. Each field is pushed into its dependency property so the
		/// property values match the fields.
		/// </summary>
		private void CreateTitle()
		{
			m_title = new AxisTitle3D(this, FontUsage.Axis3DTitle);
			m_title.m_strTitleText = "";
			m_title.m_dAngle = 0.0;
			ChartTools.SetColorAndUpdateColorRD(ref m_title.m_colorUI, DefaultColors.AxisTitle, ref m_title.m_color);
			// The shadow colour is derived from the title colour through CalculateGradient, so it
			// follows the title colour while the shadow stays off.
			ColorRD colorRD = m_title.m_color.CalculateGradient(new ColorRD(200, 0, 0, 0), 50.0);
            ChartTools.SetColorAndUpdateColorRD(ref m_title.m_shadow.m_colorUI, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(colorRD), ref m_title.m_shadow.m_color);
			m_title.m_shadow.m_style = TextShadowStyle.Off;
			m_title.m_shadow.m_offset.m_iX = 1;
			m_title.m_shadow.m_offset.m_iY = 1;
			m_title.m_bVisible = true;
			m_title.m_alignment = AxisTitleAlignment3D.OutsideCenter;
            m_title.SetCurrentValue(TitleBase.TextProperty, m_title.m_strTitleText);
            m_title.SetCurrentValue(TitleBase.AngleProperty, m_title.m_dAngle);
            m_title.SetCurrentValue(TitleBase.ColorProperty, m_title.m_colorUI);

            m_title.m_shadow.SetCurrentValue(TextShadow.DropColorProperty, m_title.m_shadow.m_colorUI);
            m_title.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_title.m_shadow.m_style);
            m_title.m_shadow.m_offset.SetCurrentValue(PointIntXY.XProperty, m_title.m_shadow.m_offset.m_iX);
            m_title.m_shadow.m_offset.SetCurrentValue(PointIntXY.YProperty, m_title.m_shadow.m_offset.m_iY);

            m_title.SetCurrentValue(TitleBase.VisibleProperty, m_title.m_bVisible);
            m_title.SetCurrentValue(AxisTitle3D.AlignmentProperty, m_title.m_alignment);
            // m_title already holds this object, so OnTitleChanged sees no change and skips
            // SetTitle.
            SetCurrentValue(TitleProperty, m_title);
		}

		/// <summary>
		/// Builds the default units label: hidden, empty, placed at the outside end of the axis at
		/// distance 8, with no shadow. It mirrors the fields into dependency properties as
		/// CreateTitle does.
		/// </summary>
		private void CreateUnits()
		{
			m_units = new AxisTitle3D(this, FontUsage.Axis3DUnits);
			m_units.m_bVisible = false;
			m_units.m_dAngle = 0.0;
			m_units.m_dDistanceToAxis = 8.0;
			m_units.m_strTitleText = "";
			m_units.m_alignment = AxisTitleAlignment3D.OutsideEnd;
			ChartTools.SetColorAndUpdateColorRD(ref m_units.m_colorUI, DefaultColors.AxisUnits, ref m_units.m_color);
			m_units.m_shadow.m_style = TextShadowStyle.Off;
            m_units.SetCurrentValue(TitleBase.VisibleProperty, m_units.m_bVisible);
            m_units.SetCurrentValue(TitleBase.AngleProperty, m_units.m_dAngle);
            m_units.SetCurrentValue(AxisTitle3D.DistanceToAxisProperty, m_units.m_dDistanceToAxis);
            m_units.SetCurrentValue(TitleBase.TextProperty, m_units.m_strTitleText);
            m_units.SetCurrentValue(AxisTitle3D.AlignmentProperty, m_units.m_alignment);
            m_units.SetCurrentValue(TitleBase.ColorProperty, m_units.m_colorUI);
            m_units.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_units.m_shadow.m_style);
            SetCurrentValue(UnitsProperty, m_units);
		}

		/// <summary>
		/// Major ticks default to black, length 2 and far alignment; the fields are written first
		/// and then pushed into the matching dependency properties.
		/// </summary>
		protected override void CreateMajorTickStyle()
		{
			base.CreateMajorTickStyle();
            ChartTools.SetColorAndUpdateColorRD(ref m_majorTickStyle.m_colorUI, System.Windows.Media.Colors.Black, ref m_majorTickStyle.m_colorRD);
			m_majorTickStyle.m_iLineLength = 2;
			m_majorTickStyle.m_enumAlignment = Alignment.Far;
            m_majorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, m_majorTickStyle.m_colorUI);
            m_majorTickStyle.SetCurrentValue(AxisTickStyle.LineLengthProperty, m_majorTickStyle.m_iLineLength);
            m_majorTickStyle.SetCurrentValue(AxisTickStyle.AlignmentProperty, m_majorTickStyle.m_enumAlignment);
		}

		/// <summary>
		/// Minor ticks default to dark grey and half the major tick length.
		/// </summary>
		protected override void CreateMinorTickStyle()
		{
			base.CreateMinorTickStyle();
            ChartTools.SetColorAndUpdateColorRD(ref m_minorTickStyle.m_colorUI, System.Windows.Media.Colors.DarkGray, ref m_minorTickStyle.m_colorRD);
			m_minorTickStyle.m_iLineLength = 1;
			m_minorTickStyle.m_enumAlignment = Alignment.Far;
            m_minorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, m_minorTickStyle.m_colorUI);
            m_minorTickStyle.SetCurrentValue(AxisTickStyle.LineLengthProperty, m_minorTickStyle.m_iLineLength);
            m_minorTickStyle.SetCurrentValue(AxisTickStyle.AlignmentProperty, m_minorTickStyle.m_enumAlignment);
		}

		/// <summary>
		/// The major grid reuses the major-division tick colour with a quarter of its alpha; with
		/// integer division an alpha of 255 becomes 63.
		/// </summary>
		protected override void CreateMajorGrid()
		{
			base.CreateMajorGrid();
			m_majorGrid.m_bVisible = true;
			m_majorGrid.m_enumPattern = LinePattern.Solid;
			System.Windows.Media.Color color = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(ColorRD.FromArgb(DefaultColors.AxisMajorDivTick3D.A / 4, DefaultColors.AxisMajorDivTick3D.R, DefaultColors.AxisMajorDivTick3D.G, DefaultColors.AxisMajorDivTick3D.B));
            ChartTools.SetColorAndUpdateColorRD(ref m_majorGrid.m_colorUI, color, ref m_majorGrid.m_color);
            m_majorGrid.SetCurrentValue(GridOptions.VisibleProperty, m_majorGrid.m_bVisible);
            m_majorGrid.SetCurrentValue(GridOptions.PatternProperty, m_majorGrid.m_enumPattern);
            m_majorGrid.SetCurrentValue(GridOptions.ColorProperty, m_majorGrid.m_colorUI);
		}

		/// <summary>
		/// The minor grid takes an eighth of that alpha, 255 becoming 31, so it draws fainter than
		/// the major grid.
		/// </summary>
		protected override void CreateMinorGrid()
		{
			base.CreateMinorGrid();
			m_minorGrid.m_bVisible = true;
			m_minorGrid.m_enumPattern = LinePattern.Solid;
			System.Windows.Media.Color color = (System.Windows.Media.Color)ColorRD.FromArgb(DefaultColors.AxisMajorDivTick3D.A / 8, DefaultColors.AxisMajorDivTick3D.R, DefaultColors.AxisMajorDivTick3D.G, DefaultColors.AxisMajorDivTick3D.B);
            ChartTools.SetColorAndUpdateColorRD(ref m_minorGrid.m_colorUI, color, ref m_minorGrid.m_color);
            m_minorGrid.SetCurrentValue(GridOptions.VisibleProperty, m_minorGrid.m_bVisible);
            m_minorGrid.SetCurrentValue(GridOptions.ColorProperty, m_minorGrid.m_colorUI);
            m_minorGrid.SetCurrentValue(GridOptions.PatternProperty, m_minorGrid.m_enumPattern);
		}

		/// <summary>
		/// Stores the nib before setting the property, so OnScaleNibsChanged sees no change and
		/// does not call SetDragNib.
		/// </summary>
		protected void CreateDragNib()
		{
			m_axisDragNib = new AxisDragNib3D(this);
            SetCurrentValue(ScaleNibsProperty, m_axisDragNib);
		}

		/// <summary>
		/// Releases the draw data and drops the cached text items, then raises m_bNeedsRedraw so
		/// the next render rebuilds them; m_drawItems itself is kept.
		/// </summary>
		internal override void FreeDrawData()
		{
			base.FreeDrawData();
			ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_drawObject3);
			ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_drawObject1);
			ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_drawObject2);
			// DisposeAndNull disposes and clears through the reference; the other three slots are
			// cleared just below.
			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_drawObject5);
			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_drawObject4);
			m_drawObject3 = null;
			m_drawObject1 = null;
			m_drawObject2 = null;
			m_drawItem1 = null;
			m_drawItemsA = null;
			m_drawItem2 = null;
			m_drawItemsB = null;
			m_bNeedsRedraw = true;
		}

		/// <summary>
		/// Non-serialized fields come back at their type defaults because field initializers do not
		/// run on deserialization, so the interaction state is reset and the redraw flags and item
		/// list are set again by hand.
		/// </summary>
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			m_dragPlane = default(SharpDX.Plane);
			m_hitPart = HitPart.None;
			m_dragMode = DragMode.None;
			m_bNeedsRedraw = true;
			m_bCreateAtStart = true;
			m_drawItems = new List<BatchTextDrawItem>();
		}

		/// <summary>
		/// Attaches the new title to this axis as owner; null is stored as it is, with no default
		/// put in its place.
		/// </summary>
		private void SetTitle(AxisTitle3D title)
		{
			m_title = title;
			if (m_title != null)
			{
				m_title.SetSubNodeOwners(this);
			}
		}

		private void SetUnits(AxisTitle3D units)
		{
			m_units = units;
			if (m_units != null)
			{
				m_units.SetSubNodeOwners(this);
			}
		}

		/// <summary>
		/// A null material is replaced with a fresh default through CreateMaterial instead of being
		/// stored.
		/// </summary>
		private void SetMaterial(Material3D material)
		{
			m_material = material;
			if (m_material != null)
			{
				m_material.SetSubNodeOwners(this);
				return;
			}
			CreateMaterial();
		}

		/// <summary>
		/// A null nib is replaced with a fresh default through CreateDragNib instead of being
		/// stored.
		/// </summary>
		private void SetDragNib(AxisDragNib3D dragNib)
		{
			m_axisDragNib = dragNib;
			if (m_axisDragNib != null)
			{
				m_axisDragNib.SetSubNodeOwners(this);
				return;
			}
			CreateDragNib();
		}

		/// <summary>
		/// Maps a world coordinate on a span of the given size, centred on zero, back to an axis
		/// value. Linear example: minimum 0, maximum 100, size 10 gives 10 per unit, so coord 0
		/// maps to 0 + (5 + 0) * 10 = 50 and coord -5 maps to 0. Reversed, coord -5 maps to (5 + 5)
		/// * 10 = 100.
		/// </summary>
		internal double CoordToAxisValue(double coord, double size)
		{
			double valuePerUnit = 0.0;
			if (m_scaleType == ScaleType.Linear)
			{
				double range = m_dMaximum - m_dMinimum;
				// A zero size leaves valuePerUnit at zero, so every coordinate maps to the minimum
				// instead of dividing by zero.
				if (size != 0.0)
				{
					valuePerUnit = range / size;
				}
				if (m_bReversed)
				{
					return m_dMinimum + (size / 2.0 - coord) * valuePerUnit;
				}
				return m_dMinimum + (size / 2.0 + coord) * valuePerUnit;
			}
			// Any scale type other than Linear goes through the logarithmic mapping.
			return CoordToLogAxisValue(coord, size);
		}

		/// <summary>
		/// Returns NaN unless the owner is a View3D that has dimensions and the dimension matches
		/// X, Y or Z; otherwise it uses the view width, height or depth as the span.
		/// </summary>
		public double World3DCoordToValue(float coord)
		{
			if (m_owner == null || !(m_owner is View3D))
			{
				return double.NaN;
			}
			View3D view3D = m_owner as View3D;
			if (view3D.m_dimensions == null)
			{
				return double.NaN;
			}
			if (m_dimension == AxisDimension3D.X)
			{
				return CoordToAxisValue(coord, view3D.m_dimensions.m_dWidth);
			}
			if (m_dimension == AxisDimension3D.Y)
			{
				return CoordToAxisValue(coord, view3D.m_dimensions.m_dHeight);
			}
			if (m_dimension == AxisDimension3D.Z)
			{
				return CoordToAxisValue(coord, view3D.m_dimensions.m_dDepth);
			}
			return double.NaN;
		}

		/// <summary>
		/// Inverse of World3DCoordToValue, with the same NaN results for a missing View3D, missing
		/// dimensions or an unmatched dimension.
		/// </summary>
		public float ValueTo3DWorldCoord(double value)
		{
			if (m_owner == null || !(m_owner is View3D))
			{
				return float.NaN;
			}
			View3D view3D = m_owner as View3D;
			if (view3D.m_dimensions == null)
			{
				return float.NaN;
			}
			if (m_dimension == AxisDimension3D.X)
			{
				return AxisValueToCoord(value, view3D.m_dimensions.m_dWidth);
			}
			if (m_dimension == AxisDimension3D.Y)
			{
				return AxisValueToCoord(value, view3D.m_dimensions.m_dHeight);
			}
			if (m_dimension == AxisDimension3D.Z)
			{
				return AxisValueToCoord(value, view3D.m_dimensions.m_dDepth);
			}
			return float.NaN;
		}

		/// <summary>
		/// Interpolates an exponent between LogClamp(m_dMinimum) and that start plus the log range,
		/// by the coordinate's fraction of the span, then raises m_dLogBase to it. At coord -size/2
		/// the fraction is 0, at +size/2 it is 1, and reversed runs the other way.
		/// </summary>
		private double CoordToLogAxisValue(double coord, double size)
		{
			double logMinimum = LogClamp(m_dMinimum);
			double logRange = m_dLogMaximum - m_dLogMinimum;
			if (m_bReversed)
			{
				double reversedExponent = logMinimum + logRange * (size / 2.0 - coord) / size;
				return Math.Pow(m_dLogBase, reversedExponent);
			}
			double exponent = logMinimum + logRange * (size / 2.0 + coord) / size;
			return Math.Pow(m_dLogBase, exponent);
		}

		/// <summary>
		/// Linear example: minimum 0, maximum 100, size 10, value 25 gives 0.1 units per value and
		/// -5 + 2.5 = -2.5; reversed gives 5 - 2.5 = 2.5. An empty range leaves the scale at zero,
		/// so every value maps to one end of the span.
		/// </summary>
		internal float AxisValueToCoord(double value, double size)
		{
			double unitsPerValue = 0.0;
			if (m_scaleType == ScaleType.Linear)
			{
				if (m_dMaximum - m_dMinimum != 0.0)
				{
					unitsPerValue = size / (m_dMaximum - m_dMinimum);
				}
				if (m_bReversed)
				{
					return (float)(size / 2.0 - (value - m_dMinimum) * unitsPerValue);
				}
				return (float)(-size / 2.0 + (value - m_dMinimum) * unitsPerValue);
			}
			return LogAxisValueToCoord(value, (float)size);
		}

		/// <summary>
		/// Array version of AxisValueToCoord; it reuses the caller's coords array when the length
		/// matches, and sets it to null for null or empty input.
		/// </summary>
		internal void AxisValuesToCoords(double[] values, double size, ref float[] coords)
		{
			if (values == null || values.Length < 1)
			{
				coords = null;
				return;
			}
			if (coords == null || coords.Length != values.Length)
			{
				coords = new float[values.Length];
			}
			if (m_scaleType == ScaleType.Linear)
			{
				double unitsPerValue = 0.0;
				if (m_dMaximum - m_dMinimum != 0.0)
				{
					unitsPerValue = size / (m_dMaximum - m_dMinimum);
				}
				// Reversal is handled by negating both the span and the scale once, so the loop
				// needs no branch; size / -2 then gives -5 for a span of 10 and +5 when reversed.
				if (m_bReversed)
				{
					size = 0.0 - size;
					unitsPerValue = 0.0 - unitsPerValue;
				}
				size /= -2.0;
				double minimum = m_dMinimum;
				for (int i = 0; i < values.Length; i++)
				{
					coords[i] = (float)(size + (values[i] - minimum) * unitsPerValue);
				}
				return;
			}
			for (int j = 0; j < values.Length; j++)
			{
				coords[j] = LogAxisValueToCoord(values[j], (float)size);
			}
		}

		/// <summary>
		/// Converts a grid of surface point values into coordinates, reusing coords when its shape
		/// matches and setting it to null when there are no points.
		/// </summary>
		internal void AxisValuesToCoords(SurfacePoint[,] points, double size, ref float[,] coords)
		{
			SurfaceConversion conversion = new SurfaceConversion();
			conversion.Points = points;
			if (conversion.Points == null || conversion.Points.Length < 1)
			{
				coords = null;
				return;
			}
			conversion.RowCount = conversion.Points.GetLength(0);
			conversion.ColumnCount = conversion.Points.GetLength(1);
			if (coords == null || coords.GetLength(0) != conversion.RowCount || coords.GetLength(1) != conversion.ColumnCount)
			{
				coords = new float[conversion.RowCount, conversion.ColumnCount];
			}
			// Result points to the same array as coords, so the parallel workers fill the caller's
			// array directly.
			conversion.Result = coords;
			if (m_scaleType == ScaleType.Linear)
			{
				conversion.Scale = 0.0;
				if (m_dMaximum - m_dMinimum != 0.0)
				{
					conversion.Scale = size / (m_dMaximum - m_dMinimum);
				}
				// As in the array version, negating size and scale turns the formula (value -
				// minimum) * scale - offset into the reversed mapping: span 10 gives offset -5 and
				// scale -0.1.
				if (m_bReversed)
				{
					size = 0.0 - size;
					conversion.Scale = 0.0 - conversion.Scale;
				}
				conversion.Offset = (float)(size / 2.0);
				conversion.Minimum = m_dMinimum;
				// The parallel loop runs over the shorter dimension and each task walks a whole
				// row or column; the tasks write to separate cells, so they never overlap.
				if (conversion.RowCount <= conversion.ColumnCount)
				{
					Parallel.For(0, conversion.RowCount, conversion.ConvertRow);
				}
				else
				{
					Parallel.For(0, conversion.ColumnCount, conversion.ConvertColumn);
				}
				return;
			}
			// The logarithmic branch runs serially.
			for (int i = 0; i < conversion.RowCount; i++)
			{
				for (int j = 0; j < conversion.ColumnCount; j++)
				{
					conversion.Result[i, j] = LogAxisValueToCoord(conversion.Points[i, j].Value, (float)size);
				}
			}
		}

        /// <summary>
        /// Negative values are raised to zero before LogClamp. Example: if LogClamp returns 1, with
        /// m_dLogMinimum 0, m_dLogMaximum 2 and size 10, the result is -5 + 1 * 10 / 2 = 0.
        /// </summary>
        internal float LogAxisValueToCoord(double value, double size)
        {
            float result = 0f;
            if (value < 0.0)
            {
                value = 0.0;
            }
            if (m_bReversed)
            {
                result = (float)(size / 2.0 - (LogClamp(value) - m_dLogMinimum) * size / (m_dLogMaximum - m_dLogMinimum));
            }
            else
            {
                result = (float)(-size / 2.0 + (LogClamp(value) - m_dLogMinimum) * size / (m_dLogMaximum - m_dLogMinimum));
            }
            return result;
        }

        /// <summary>
        /// Formats the axis maximum as text so CalculateDivisions can measure a typical label; the
        /// branch depends on the value type, then on the dimension.
        /// </summary>
        internal string FormatMaximumValue()
        {
            string text = m_dMaximum.ToString("0.000");
            if (m_valueType == AxisValueType.Number)
            {
                text = m_dMaximum.ToString("0.000");
            }
            else if (m_valueType == AxisValueType.Time)
            {
                string timeFormat = AxisBase.GetTimeFormatByVisibleRange(m_dMaximum - m_dMinimum);
                if (m_dMaximum >= 0.0)
                {
                    DateTime time = DateTime.MaxValue;
                    try
                    {
                        // Time values are seconds turned into DateTime ticks; if the conversion
                        // throws, DateTime.MaxValue is kept and formatted instead.
                        TimeSpan timeSpan = TimeSpan.FromSeconds(m_dMaximum);
                        time = new DateTime(timeSpan.Ticks);
                    }
                    catch
                    {
                    }
                    text = time.ToString(timeFormat);
                }
                else
                {
                    // A negative maximum is formatted from its absolute value with a leading
                    // minus, because a DateTime cannot be negative.
                    DateTime negativeTime = DateTime.MaxValue;
                    try
                    {
                        TimeSpan negativeSpan = TimeSpan.FromSeconds(0.0 - m_dMaximum);
                        negativeTime = new DateTime(negativeSpan.Ticks);
                    }
                    catch
                    {
                    }
                    text = "-" + negativeTime.ToString(timeFormat);
                }
            }
            else if (m_valueType == AxisValueType.DateTime)
            {
                string dateFormat = AxisBase.GetTimeFormatByVisibleRange(m_dMaximum - m_dMinimum);
                if (m_dMaximum >= 0.0)
                {
                    DateTime date = DateTime.MaxValue;
                    try
                    {
                        TimeSpan dateSpan = TimeSpan.FromSeconds(m_dMaximum);
                        date = new DateTime(dateSpan.Ticks);
                        // The date origin fields count from 1, so an origin of 1 adds nothing, and
                        // 3 adds two years, months or days.
                        if (m_iDateOriginYears - 1 != 0)
                        {
                            date = date.AddYears(m_iDateOriginYears - 1);
                        }
                        if (m_iDateOriginMonths - 1 != 0)
                        {
                            date = date.AddMonths(m_iDateOriginMonths - 1);
                        }
                        if (m_iDateOriginDay - 1 != 0)
                        {
                            date = date.AddDays(m_iDateOriginDay - 1);
                        }
                    }
                    catch
                    {
                    }
                    text = date.ToString(dateFormat);
                }
                else
                {
                    DateTime negativeDate = DateTime.MaxValue;
                    try
                    {
                        TimeSpan negativeDateSpan = TimeSpan.FromSeconds(0.0 - m_dMaximum);
                        negativeDate = new DateTime(negativeDateSpan.Ticks);
                        if (m_iDateOriginYears - 1 != 0)
                        {
                            negativeDate = negativeDate.AddYears(m_iDateOriginYears - 1);
                        }
                        if (m_iDateOriginMonths - 1 != 0)
                        {
                            negativeDate = negativeDate.AddMonths(m_iDateOriginMonths - 1);
                        }
                        if (m_iDateOriginDay - 1 != 0)
                        {
                            negativeDate = negativeDate.AddDays(m_iDateOriginDay - 1);
                        }
                    }
                    catch
                    {
                    }
                    text = "-" + negativeDate.ToString(dateFormat);
                }
            }
            else if (m_dimension == AxisDimension3D.X)
            {
                text = FormatAxisValue(m_dMaximum, "", "0.000", true);
            }
            else if (m_dimension == AxisDimension3D.Y)
            {
                text = m_dMaximum.ToString("0.000");
            }
            else if (m_dimension == AxisDimension3D.Z)
            {
                text = FormatAxisValue(m_dMaximum, "", "0.000", true);
            }
            return text;
        }

        /// <summary>
        /// Measures the formatted maximum label, derives a spacing from how many such labels fit
        /// along the projected axis, and expands it into tick values. A NaN spacing returns null
        /// with an error message.
        /// </summary>
        internal double[] CalculateDivisions(Vector2 start, Vector2 end, out string error)
        {
            int divCount = 1;
            string value = FormatMaximumValue();
            Rectangle labelRect = m_chart.amxcp(value, m_labelsFont);
            double divSpacing = CalculateDivSpacing(start, end, out divCount, labelRect);
            if (double.IsNaN(divSpacing))
            {
                error = "Division spacing not calculable";
                return null;
            }
            return CalculateTicksFromMinStep(divSpacing, m_dMinimum, m_dMaximum, out error);
        }

        /// <summary>
        /// Example: a projected axis of 500 pixels, a 40-pixel label and 25 percent extra space
        /// give 500 / (40 * 1.25) = 10 divisions, so a range of 0 to 100 gets a spacing of 10.
        /// </summary>
        internal double CalculateDivSpacing(Vector2 start, Vector2 end, out int divCount, Rectangle labelRect)
        {
            int count;
            double spacing;
            float axisLength = (start - end).Length();
            // The projected length is capped by the client height and width, so a steep view
            // cannot ask for more labels than the window can show.
            if (m_chart.m_iClientSizeH < axisLength)
            {
                axisLength = m_chart.m_iClientSizeH;
            }
            if (m_chart.m_iClientSizeW < axisLength)
            {
                axisLength = m_chart.m_iClientSizeW;
            }
            float labelLength = Tools3D.CalculateRectProjectionOnVector(labelRect, m_dLabelsAngle, start - end);
            // The label length used is the largest of its projection, its width and its height,
            // which keeps the spacing on the wide side.
            if (labelLength < labelRect.Width)
            {
                labelLength = labelRect.Width;
            }
            if (labelLength < labelRect.Height)
            {
                labelLength = labelRect.Height;
            }
            count = (int)(axisLength / (labelLength * (100.0 + m_dAutoDivSpacePercent) / 100.0));
            // With one fit or fewer, the whole range is one division.
            if (count <= 1)
            {
                spacing = m_dMaximum - m_dMinimum;
            }
            else
            {
                spacing = (m_dMaximum - m_dMinimum) / count;
            }
            // The spacing is made positive and held at least at cdMinRange, so a reversed or empty
            // range still gives a usable step.
            spacing = Math.Max(Math.Abs(spacing), cdMinRange);
            divCount = count;
            // When the maximum lies on a division, within m_cdDIT, one more division is counted;
            // in the example above 100 % 10 = 0, so divCount becomes 11.
            if (m_dMaximum % spacing < m_cdDIT)
            {
                divCount++;
            }
            return spacing;
        }

        /// <summary>
        /// Collects the walls of the owning view whose X or Y axis is this axis; returns null when
        /// the axis has no owner.
        /// </summary>
        public List<WallBase> GetGridWalls()
        {
            if (m_owner == null)
            {
                return null;
            }
            List<WallBase> list = new List<WallBase>();
            View3D view3D = m_owner as View3D;
            foreach (WallBase wall in view3D.GetWalls())
            {
                if (wall.GetAxisX() == this)
                {
                    list.Add(wall);
                }
                else if (wall.GetAxisY() == this)
                {
                    list.Add(wall);
                }
            }
            return list;
        }

        /// <summary>
        /// Runs one mouse event through the drag state machine and returns whether the axis needs
        /// redrawing. A nib press or a line press starts a drag and returns true at once; later
        /// events move the range, and a release or click sets the final interaction state.
        /// </summary>
        internal bool HandleUserInteraction(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType eventType, SharpDX.Ray ray, global::ElvaRo.Common.InternalEnums.PositionOverStatus hitType)
        {
            // The previous hit part, drag mode and state are saved here so that the end of the
            // method can tell whether anything visible changed.
            m_lastRay = ray;
            HitPart previousHitPart = m_hitPart;
            DragMode previousDragMode = m_dragMode;
            UserInteractiveObject.InteractionState previousState = m_interactionState;
            base.InteractiveDeviceStateChanged(args, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, false, false);
            if (m_chart.m_activeView3D == null)
            {
                return false;
            }
            View3DBase view = m_chart.m_activeView3D;
            bool primaryPressed = args.IsButtonPressed(UserInteractiveDeviceButton.Primary);
            bool secondaryPressed = args.IsButtonPressed(UserInteractiveDeviceButton.Secondary);
            bool buttonDownPrimary = eventType == UserInteractiveDeviceEventType.ButtonDown && primaryPressed;

            // A primary press on a nib starts scaling, recording the mouse position and both the
            // linear and logarithmic ranges for later moves to work from.
            if (m_bAllowMouseScaling && buttonDownPrimary && (m_hitPart == HitPart.MinimumNib || m_hitPart == HitPart.MaximumNib))
            {
                m_dragMode = (m_hitPart == HitPart.MinimumNib) ? DragMode.ScaleMinimum : DragMode.ScaleMaximum;
                m_iDragStartX = m_iMouseX;
                m_iDragStartY = m_iMouseY;
                m_dDragStartMinimum = m_dMinimum;
                m_dDragStartMaximum = m_dMaximum;
                m_dDragStartLogMinimum = m_dLogMinimum;
                m_dDragStartLogMaximum = m_dLogMaximum;
                return true;
            }

            double startValue;
            double currentValue;
            if (m_dragMode == DragMode.ScaleMinimum)
            {
                m_interactionState = UserInteractiveObject.InteractionState.Drag;
                if (m_scaleType == ScaleType.Linear)
                {
                    if (GetDragValues(ref ray, view, out startValue, out currentValue))
                    {
                        // The sign of the delta follows the nib's reversed flag. A change is
                        // applied only if it keeps the minimum below the maximum, so the range can
                        // never collapse or invert.
                        double delta = m_axisDragNib.m_bReversed ? (startValue - currentValue) : (currentValue - startValue);
                        double newMinimum = m_dDragStartMinimum + delta;
                        if (m_bMouseDragSnapToDiv)
                        {
                            newMinimum = ChartTools.RoundToNearestInterval(newMinimum, m_dMajorDivMagnitude);
                        }
                        if (newMinimum != m_dMinimum && newMinimum < m_dMaximum)
                        {
                            SetMinimum(newMinimum);
                        }
                    }
                }
                else
                {
                    double newLogMinimum = GetDraggedLogValue(view, ray, m_dDragStartMinimum);
                    if (m_bMouseDragSnapToDiv)
                    {
                        newLogMinimum = ChartTools.RoundToNearestLog(newLogMinimum, m_dLogBase);
                    }
                    bool clamped = false;
                    // Values below m_dZeroLogClamp are clamped. If the minimum already sits at the
                    // clamp, the update is skipped, so repeated drags past zero do not keep
                    // resetting it.
                    if (newLogMinimum < m_dZeroLogClamp)
                    {
                        newLogMinimum = m_dZeroLogClamp;
                        if (m_dMinimum <= m_dZeroLogClamp)
                        {
                            clamped = true;
                        }
                    }
                    if (!clamped && newLogMinimum != m_dMinimum && newLogMinimum < m_dMaximum)
                    {
                        SetMinimum(newLogMinimum);
                    }
                }
            }
            else if (m_dragMode == DragMode.ScaleMaximum)
            {
                m_interactionState = UserInteractiveObject.InteractionState.Drag;
                if (m_scaleType == ScaleType.Linear)
                {
                    if (GetDragValues(ref ray, view, out startValue, out currentValue))
                    {
                        double delta = m_axisDragNib.m_bReversed ? (startValue - currentValue) : (currentValue - startValue);
                        double newMaximum = m_dDragStartMaximum + delta;
                        if (m_bMouseDragSnapToDiv)
                        {
                            newMaximum = ChartTools.RoundToNearestInterval(newMaximum, m_dMajorDivMagnitude);
                        }
                        if (newMaximum != m_dMaximum && m_dMinimum < newMaximum)
                        {
                            SetMaximum(newMaximum);
                        }
                    }
                }
                else
                {
                    double newLogMaximum = GetDraggedLogValue(view, ray, m_dDragStartMaximum);
                    if (m_bMouseDragSnapToDiv)
                    {
                        newLogMaximum = ChartTools.RoundToNearestLog(newLogMaximum, m_dLogBase);
                    }
                    if (newLogMaximum != m_dMaximum && m_dMinimum < newLogMaximum)
                    {
                        SetMaximum(newLogMaximum);
                    }
                }
            }

            // Scaling counts as active while a nib drag runs or the pointer is over a nib;
            // hovering a nib without dragging shows IdleOver.
            bool scaling = m_dragMode == DragMode.ScaleMinimum || m_dragMode == DragMode.ScaleMaximum
                || m_hitPart == HitPart.MinimumNib || m_hitPart == HitPart.MaximumNib;
            if (scaling && m_interactionState != UserInteractiveObject.InteractionState.Drag)
            {
                m_interactionState = UserInteractiveObject.InteractionState.IdleOver;
            }

            // A press on the line starts scrolling only when no scaling is in progress, so a nib
            // press wins over the line.
            if (m_hitPart == HitPart.Line && !scaling && m_bAllowMouseScrolling && buttonDownPrimary)
            {
                m_dragMode = DragMode.Scroll;
                m_iDragStartX = m_iMouseX;
                m_iDragStartY = m_iMouseY;
                m_dDragStartMinimum = m_dMinimum;
                m_dDragStartMaximum = m_dMaximum;
                m_dDragStartLogMinimum = m_dLogMinimum;
                m_dDragStartLogMaximum = m_dLogMaximum;
                return true;
            }

            if (m_dragMode == DragMode.Scroll && eventType == UserInteractiveDeviceEventType.Moved)
            {
                m_interactionState = UserInteractiveObject.InteractionState.Drag;
                double oldMinimum = m_dMinimum;
                double oldMaximum = m_dMaximum;
                double newMinimum = oldMinimum;
                double newMaximum = oldMaximum;
                bool clamped = false;
                if (m_scaleType == ScaleType.Linear)
                {
                    if (GetDragValues(ref ray, view, out startValue, out currentValue))
                    {
                        // Scrolling moves the whole window: the delta is added to the start
                        // minimum and the current width is kept, so a range of 0 to 100 dragged by
                        // 10 becomes 10 to 110.
                        double delta = startValue - currentValue;
                        if (delta != 1.0)
                        {
                            double range = m_dMaximum - m_dMinimum;
                            newMinimum = m_dDragStartMinimum + delta;
                            newMaximum = newMinimum + range;
                        }
                    }
                }
                else
                {
                    // For logarithmic scales the start ray is rebuilt from the recorded drag-start
                    // mouse position, and both range ends are shifted in world coordinates and
                    // converted back.
                    SharpDX.Ray startRay = view.CreatePickRay(new SharpDX.Vector2(m_iDragStartX, m_iDragStartY));
                    SharpDX.Vector3 startPoint;
                    m_dragPlane.Intersects(ref startRay, out startPoint);
                    SharpDX.Vector3 currentPoint;
                    m_dragPlane.Intersects(ref ray, out currentPoint);
                    double size = 0.0;
                    float shift = 0f;
                    if (this is AxisX3D)
                    {
                        size = view.m_dimensions.m_dWidth;
                        shift = startPoint.X - currentPoint.X;
                    }
                    else if (this is AxisY3D)
                    {
                        size = view.m_dimensions.m_dHeight;
                        shift = startPoint.Y - currentPoint.Y;
                    }
                    else if (this is AxisZ3D)
                    {
                        size = view.m_dimensions.m_dDepth;
                        shift = startPoint.Z - currentPoint.Z;
                    }
                    newMinimum = CoordToAxisValue(AxisValueToCoord(m_dDragStartMinimum, size) + shift, size);
                    newMaximum = CoordToAxisValue(AxisValueToCoord(m_dDragStartMaximum, size) + shift, size);
                    if (newMinimum < m_dZeroLogClamp)
                    {
                        newMinimum = m_dZeroLogClamp;
                        if (m_dMinimum <= m_dZeroLogClamp)
                        {
                            clamped = true;
                        }
                    }
                }
                if (!clamped && (newMinimum != m_dMinimum || newMaximum != m_dMaximum))
                {
                    SetRange(newMinimum, newMaximum);
                }
                // After any change, CheckAndRestoreAxisRangeOnPan is handed the range from before
                // this event.
                CheckAndRestoreAxisRangeOnPan(oldMinimum, oldMaximum);
            }

            // With no button held, any drag ends, and the state falls back to IdleOver or Idle
            // depending on whether something is still hit.
            if (!primaryPressed && !secondaryPressed)
            {
                if (m_dragMode != DragMode.None)
                {
                    SetChartCursor(MouseCursors.Default);
                }
                m_dragMode = DragMode.None;
                if (m_hitPart != HitPart.None)
                {
                    m_interactionState = UserInteractiveObject.InteractionState.IdleOver;
                }
                else
                {
                    m_interactionState = UserInteractiveObject.InteractionState.Idle;
                }
            }

            // On ButtonUp a non-idle axis enters Release and is marked for redraw; clicks and
            // double clicks on a hit part mark it Selected or Open.
            if (eventType == UserInteractiveDeviceEventType.ButtonUp)
            {
                m_dragMode = DragMode.None;
                if (m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    m_interactionState = UserInteractiveObject.InteractionState.Release;
                    m_bNeedsRedraw = true;
                }
            }
            else if (eventType == UserInteractiveDeviceEventType.ButtonClicked)
            {
                if (m_hitPart != HitPart.None)
                {
                    m_interactionState = UserInteractiveObject.InteractionState.Selected;
                }
            }
            else if (eventType == UserInteractiveDeviceEventType.ButtonDoubleClicked && m_hitPart != HitPart.None)
            {
                m_interactionState = UserInteractiveObject.InteractionState.Open;
            }

            // Redraw is requested only when the hit part, drag mode or state differs from the
            // values saved at entry; the return value also covers a change against
            // m_enumPrevState.
            m_bRefreshDraw = previousHitPart != m_hitPart || previousDragMode != m_dragMode || previousState != m_interactionState;
            m_bNeedsRedraw = m_bRefreshDraw;
            return m_bRefreshDraw || m_interactionState != m_enumPrevState;
        }

        /// <summary>
        /// Returns the axis value that startValue moves to after the drag. The range is set back to
        /// its drag-start values while converting, so the mapping does not shift as earlier move
        /// events change the range. The live range is put back before returning.
        /// </summary>
        private double GetDraggedLogValue(View3DBase view, SharpDX.Ray ray, double startValue)
        {
            SharpDX.Ray startRay = view.CreatePickRay(new SharpDX.Vector2(m_iDragStartX, m_iDragStartY));
            m_dragPlane.Intersects(ref startRay, out SharpDX.Vector3 startPoint);
            m_dragPlane.Intersects(ref ray, out SharpDX.Vector3 currentPoint);
            double coord = 0.0;
            double size = 0.0;
            double savedMinimum = m_dMinimum;
            double savedMaximum = m_dMaximum;
            double savedLogMaximum = m_dLogMaximum;
            double savedLogMinimum = m_dLogMinimum;
            m_dMinimum = m_dDragStartMinimum;
            m_dMaximum = m_dDragStartMaximum;
            m_dLogMinimum = m_dDragStartLogMinimum;
            m_dLogMaximum = m_dDragStartLogMaximum;
            if (this is AxisX3D)
            {
                float startCoordX = AxisValueToCoord(startValue, view.m_dimensions.m_dWidth);
                // The nib's reversed flag flips the sign of the world shift, matching the sign
                // rule used for the linear delta in HandleUserInteraction.
                float shiftX = (!m_axisDragNib.m_bReversed) ? (currentPoint.X - startPoint.X) : (startPoint.X - currentPoint.X);
                coord = startCoordX + shiftX;
                size = view.m_dimensions.m_dWidth;
            }
            else if (this is AxisY3D)
            {
                float startCoordY = AxisValueToCoord(startValue, view.m_dimensions.m_dHeight);
                float shiftY = (!m_axisDragNib.m_bReversed) ? (currentPoint.Y - startPoint.Y) : (startPoint.Y - currentPoint.Y);
                coord = startCoordY + shiftY;
                size = view.m_dimensions.m_dHeight;
            }
            else if (this is AxisZ3D)
            {
                float startCoordZ = AxisValueToCoord(startValue, view.m_dimensions.m_dDepth);
                float shiftZ = (!m_axisDragNib.m_bReversed) ? (currentPoint.Z - startPoint.Z) : (startPoint.Z - currentPoint.Z);
                coord = startCoordZ + shiftZ;
                size = view.m_dimensions.m_dDepth;
            }
            double result = CoordToAxisValue(coord, size);
            m_dMinimum = savedMinimum;
            m_dMaximum = savedMaximum;
            m_dLogMinimum = savedLogMinimum;
            m_dLogMaximum = savedLogMaximum;
            return result;
        }

        /// <summary>
        /// Converts the mouse-down ray and the current ray into axis values measured against the
        /// drag-start range. It returns false only for an axis that is not an X, Y or Z 3D axis.
        /// </summary>
        private bool GetDragValues(ref SharpDX.Ray ray, View3DBase view, out double startValue, out double currentValue)
        {
            startValue = 0.0;
            currentValue = 0.0;
            SharpDX.Ray startRay = view.CreatePickRay(new SharpDX.Vector2(m_iMouseDownX, m_iMouseDownY));
            SharpDX.Vector3 startPoint;
            startPoint = default(SharpDX.Vector3);
            SharpDX.Vector3 currentPoint;
            currentPoint = default(SharpDX.Vector3);
            // With a zero plane normal both points stay at the origin, so start and current values
            // come out equal and the drag has no effect.
            if (m_dragPlane.Normal != SharpDX.Vector3.Zero)
            {
                m_dragPlane.Intersects(ref startRay, out startPoint);
                m_dragPlane.Intersects(ref ray, out currentPoint);
            }
            double startCoord = 0.0;
            double currentCoord = 0.0;
            double size;
            if (this is AxisX3D)
            {
                startCoord = startPoint.X;
                currentCoord = currentPoint.X;
                // Sizes come from m_chart.m_view3D, not from the view passed in.
                size = m_chart.m_view3D.m_dimensions.m_dWidth;
            }
            else if (this is AxisY3D)
            {
                startCoord = startPoint.Y;
                currentCoord = currentPoint.Y;
                size = m_chart.m_view3D.m_dimensions.m_dHeight;
            }
            else
            {
                if (!(this is AxisZ3D))
                {
                    return false;
                }
                startCoord = startPoint.Z;
                currentCoord = currentPoint.Z;
                size = m_chart.m_view3D.m_dimensions.m_dDepth;
            }
            double savedMinimum = m_dMinimum;
            double savedMaximum = m_dMaximum;
            // Only the linear range is swapped here; the live values are put back after both
            // conversions.
            m_dMinimum = m_dDragStartMinimum;
            m_dMaximum = m_dDragStartMaximum;
            startValue = CoordToAxisValue(startCoord, size);
            currentValue = CoordToAxisValue(currentCoord, size);
            m_dMinimum = savedMinimum;
            m_dMaximum = savedMaximum;
            return true;
        }

        /// <summary>
        /// Lets outside code compute drag values for a given mouse position. The mouse-down point
        /// is taken from the active view and put back afterwards, but the mouse position and
        /// drag-start range written here stay in place.
        /// </summary>
        internal void CalculateDragValues(int mouseX, int mouseY, double startMinimum, double startMaximum, out double startValue, out double currentValue)
        {
            int savedDownX = m_iMouseDownX;
            int savedDownY = m_iMouseDownY;
            m_iMouseDownX = m_chart.m_activeView3D.m_pnMouseDownCoord.X;
            m_iMouseDownY = m_chart.m_activeView3D.m_pnMouseDownCoord.Y;
            m_iMouseX = mouseX;
            m_iMouseY = mouseY;
            m_dDragStartMinimum = startMinimum;
            m_dDragStartMaximum = startMaximum;
            SharpDX.Ray ray = m_chart.m_activeView3D.CreatePickRay(new SharpDX.Vector2(mouseX, mouseY));
            GetDragValues(ref ray, m_chart.m_activeView3D, out startValue, out currentValue);
            m_iMouseDownX = savedDownX;
            m_iMouseDownY = savedDownY;
        }

        /// <summary>
        /// Shows the Scroll3D cursor while selecting or hovering when scaling or scrolling is
        /// allowed, and while dragging, released or selected; every other state gets the default
        /// cursor.
        /// </summary>
        public override void SetProperCursor()
        {
            if (m_interactionState == UserInteractiveObject.InteractionState.Selecting)
            {
                if (m_bAllowMouseScaling && (m_dragMode == DragMode.ScaleMinimum || m_dragMode == DragMode.ScaleMaximum))
                {
                    SetChartCursor(MouseCursors.Scroll3D);
                }
                else if (m_bAllowMouseScrolling)
                {
                    SetChartCursor(MouseCursors.Scroll3D);
                }
                else
                {
                    SetChartCursor(MouseCursors.Default);
                }
            }
            else if (m_interactionState == UserInteractiveObject.InteractionState.IdleOver)
            {
                if (m_bAllowMouseScaling && (m_hitPart == HitPart.MinimumNib || m_hitPart == HitPart.MaximumNib))
                {
                    SetChartCursor(MouseCursors.Scroll3D);
                }
                else if (m_bAllowMouseScrolling)
                {
                    SetChartCursor(MouseCursors.Scroll3D);
                }
                else
                {
                    SetChartCursor(MouseCursors.Default);
                }
            }
            else if (m_interactionState == UserInteractiveObject.InteractionState.Release || m_interactionState == UserInteractiveObject.InteractionState.Drag || m_interactionState == UserInteractiveObject.InteractionState.Selected)
            {
                SetChartCursor(MouseCursors.Scroll3D);
            }
            else
            {
                SetChartCursor(MouseCursors.Default);
            }
        }

        /// <summary>
        /// Returns false when no chart or render device is attached. The hit test uses m_lastRay,
        /// and its result is written straight into m_hitPart.
        /// </summary>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            if (m_chart == null || m_chart.m_rd == null)
            {
                return false;
            }
            float distance = 0f;
            if (useDIP)
            {
                UserInteractiveObject.ConvertDIPsToPixels(ref x, ref y);
            }
            return HitTest(x, y, m_lastRay, out distance, out m_hitPart);
        }

        /// <summary>
        /// Tests in a fixed order: minimum nib, maximum nib, axis bounds, then the wider pick
        /// bounds. The first hit returns its distance from the ray origin. Interaction must be
        /// enabled and the axis bounds must have some extent.
        /// </summary>
        internal bool HitTest(int x, int y, SharpDX.Ray ray, out float distance, out HitPart part)
        {
            distance = float.MaxValue;
            part = HitPart.None;
            m_lastRay = ray;
            if (!m_bUserInteraction)
            {
                return false;
            }
            if ((m_axisBounds.Maximum - m_axisBounds.Minimum).LengthSquared() == 0f)
            {
                return false;
            }
            SharpDX.Vector3 hitPoint;
            hitPoint = default(SharpDX.Vector3);
            if (ray.Intersects(ref m_minimumNibBounds, out hitPoint))
            {
                distance = SharpDX.Vector3.Distance(ray.Position, hitPoint);
                part = HitPart.MinimumNib;
                m_bNeedsRedraw = true;
                m_fHitDistance = distance;
                return true;
            }
            if (ray.Intersects(ref m_maximumNibBounds, out hitPoint))
            {
                distance = SharpDX.Vector3.Distance(ray.Position, hitPoint);
                part = HitPart.MaximumNib;
                m_bNeedsRedraw = true;
                m_fHitDistance = distance;
                return true;
            }
            bool hit = ray.Intersects(ref m_axisBounds, out hitPoint);
            if (!hit)
            {
                hit = ray.Intersects(ref m_axisPickBounds, out hitPoint);
            }
            if (hit)
            {
                distance = SharpDX.Vector3.Distance(ray.Position, hitPoint);
                part = HitPart.Line;
                m_bNeedsRedraw = true;
                m_fHitDistance = distance;
                return hit;
            }
            return false;
        }

        /// <summary>
        /// Tests only the line pick box, with no nib checks and no change to the hit state.
        /// </summary>
        internal bool HitTestAxisLine(SharpDX.Ray ray, out float distance)
        {
            distance = float.MaxValue;
            m_lastRay = ray;
            SharpDX.Vector3 hitPoint;
            if (ray.Intersects(ref m_axisPickBounds, out hitPoint))
            {
                distance = SharpDX.Vector3.Distance(ray.Position, hitPoint);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the cached major tick values when there are any. Otherwise a linear axis is
        /// split evenly: four divisions of 0 to 100 give 0, 25, 50, 75, 100.
        /// </summary>
        public double[] GetMajorTicks()
        {
            if (m_aTickValuesMajor0 != null)
            {
                return m_aTickValuesMajor0;
            }
            if (m_scaleType == ScaleType.Linear)
            {
                double[] array = new double[m_iGridDivCount + 1];
                double step = (m_dMaximum - m_dMinimum) / m_iGridDivCount;
                array[0] = m_dMinimum;
                for (int i = 1; i < m_iGridDivCount; i++)
                {
                    array[i] = m_dMinimum + i * step;
                }
                // The last entry is set to the maximum itself rather than computed, so rounding in
                // the step cannot leave it short.
                array[m_iGridDivCount] = m_dMaximum;
                return array;
            }
            return CalculateMajorTicksLog();
        }

        /// <summary>
        /// Intersects the ray with the line pick box and converts the hit component along this axis
        /// into a value with the active view's dimensions; NaN when there is no hit.
        /// </summary>
        internal double RayToAxisValue(SharpDX.Ray ray)
        {
            SharpDX.Vector3 hitPoint;
            if (ray.Intersects(ref m_axisPickBounds, out hitPoint))
            {
                if (m_dimension == AxisDimension3D.X)
                {
                    return CoordToAxisValue(hitPoint.X, m_chart.m_activeView3D.m_dimensions.m_dWidth);
                }
                if (m_dimension == AxisDimension3D.Y)
                {
                    return CoordToAxisValue(hitPoint.Y, m_chart.m_activeView3D.m_dimensions.m_dHeight);
                }
                if (m_dimension == AxisDimension3D.Z)
                {
                    return CoordToAxisValue(hitPoint.Z, m_chart.m_activeView3D.m_dimensions.m_dDepth);
                }
            }
            return double.NaN;
        }

        /// <summary>
        /// Like RayToAxisValue, but returns the raw world component without converting it.
        /// </summary>
        internal float RayToCoord(SharpDX.Ray ray)
        {
            SharpDX.Vector3 hitPoint;
            if (ray.Intersects(ref m_axisPickBounds, out hitPoint))
            {
                if (m_dimension == AxisDimension3D.X)
                {
                    return hitPoint.X;
                }
                if (m_dimension == AxisDimension3D.Y)
                {
                    return hitPoint.Y;
                }
                if (m_dimension == AxisDimension3D.Z)
                {
                    return hitPoint.Z;
                }
            }
            return float.NaN;
        }

        /// <summary>
        /// Returns the index of the first custom tick whose value equals the argument exactly, or
        /// -1; no tolerance is applied, so values that differ only by rounding are not found.
        /// </summary>
        internal int FindCustomTickIndex(double value)
        {
            if (m_listCustomAxisTicks != null && 0 < m_listCustomAxisTicks.Count)
            {
                for (int i = 0; i < m_listCustomAxisTicks.Count; i++)
                {
                    if (m_listCustomAxisTicks[i].m_dValue == value)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Also creates m_drawItems when it is missing, then re-parents each non-null child to this
        /// axis; the result is true when any of them reports true.
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt owner)
        {
            bool flag = base.SetSubNodeOwners(owner);
            if (m_drawItems == null)
            {
                m_drawItems = new List<BatchTextDrawItem>();
            }
            if (m_material != null)
            {
                flag |= m_material.SetSubNodeOwners(this);
            }

            if (m_title != null)
            {
                flag |= m_title.SetSubNodeOwners(this);
            }
            if (m_units != null)
            {
                flag |= m_units.SetSubNodeOwners(this);
            }
            if (m_axisDragNib != null)
            {
                flag |= m_axisDragNib.SetSubNodeOwners(this);
            }
            return flag;
        }

		/// <summary>
		/// Drops the draw data first so the change is visible on the next render, then forwards the
		/// notification with this axis as sender.
		/// </summary>
		internal override void ChildPropertyChanged(object sender, object item, uint reason, string propertyName)
		{
			FreeDrawData();
			base.ChildPropertyChanged(this, item, reason, propertyName);
		}

        /// <summary>
        /// Registers the dependency properties with their defaults and callbacks, and overrides
        /// Maximum to default to 100 and AxisThickness to default to 0.5 for 3D axes.
        /// </summary>
        static Axis3DBase()
        {
            CornerAlignmentProperty = DependencyProperty.Register("CornerAlignment", typeof(AxisAlignment3D), typeof(Axis3DBase), new PropertyMetadata(AxisAlignment3D.Outside, OnCornerAlignmentChanged));
            TitleProperty = DependencyProperty.Register("Title", typeof(AxisTitle3D), typeof(Axis3DBase), new PropertyMetadata(null, OnTitleChanged));
            UnitsProperty = DependencyProperty.Register("Units", typeof(AxisTitle3D), typeof(Axis3DBase), new PropertyMetadata(null, OnUnitsChanged));
            ReversedProperty = DependencyProperty.Register("Reversed", typeof(bool), typeof(Axis3DBase), new PropertyMetadata(false, OnReversedChanged));
            MaterialProperty = DependencyProperty.Register("Material", typeof(Material3D), typeof(Axis3DBase), new PropertyMetadata(null, OnMaterialChanged));
            ScaleNibsProperty = DependencyProperty.Register("ScaleNibs", typeof(AxisDragNib3D), typeof(Axis3DBase), new PropertyMetadata(null, OnScaleNibsChanged));
            AllowScalingProperty = DependencyProperty.Register("AllowScaling", typeof(bool), typeof(Axis3DBase), new PropertyMetadata(true, OnAllowScalingChanged));
            AllowScrollingProperty = DependencyProperty.Register("AllowScrolling", typeof(bool), typeof(Axis3DBase), new PropertyMetadata(true, OnAllowScrollingChanged));
            DragSnapToDivProperty = DependencyProperty.Register("DragSnapToDiv", typeof(bool), typeof(Axis3DBase), new PropertyMetadata(false, OnDragSnapToDivChanged));
            LabelTicksGapProperty = ChartNode.RegisterDependencyProperty<double, Axis3DBase>("LabelTicksGap", 0.5, AxisBase.LabelTicksGapChanged, AxisBase.CoerceLabelTicksGap, AxisBase.ValidateLabelTicksGap);
            MaximumProperty.OverrideMetadata(typeof(Axis3DBase), new FrameworkPropertyMetadata(100.0, FrameworkPropertyMetadataOptions.AffectsRender, AxisBase.MaximumChanged, new ChartNode.CoerceValueDelegate(AxisBase.CoerceMaximum).Invoke));
            AxisThicknessProperty.OverrideMetadata(typeof(Axis3DBase), new PropertyMetadata(0.5, AxisBase.AxisThicknessChanged, new ChartNode.CoerceValueDelegate(AxisBase.CoerceAxisThickness).Invoke));
        }

		/// <summary>
		/// Only a real change updates the mirror field, releases the draw data and invalidates the
		/// chart.
		/// </summary>
		internal static void OnCornerAlignmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Axis3DBase axis3DBase = (Axis3DBase)d;
			AxisAlignment3D axisAlignment = (AxisAlignment3D)e.NewValue;
			if (axis3DBase.m_alignment != axisAlignment)
			{
				axis3DBase.m_alignment = axisAlignment;
				axis3DBase.FreeDrawData();
				axis3DBase.InvalidateChart(0u, null);
			}
		}

		/// <summary>
		/// A null value always passes the check, so assigning null again still runs SetTitle and
		/// invalidates the chart.
		/// </summary>
		internal static void OnTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Axis3DBase axis3DBase = (Axis3DBase)d;
			AxisTitle3D title = (AxisTitle3D)e.NewValue;
			if (axis3DBase.m_title != title || title == null)
			{
				axis3DBase.SetTitle(title);
				axis3DBase.InvalidateChart(0u, null);
			}
		}

		internal static void OnUnitsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Axis3DBase axis3DBase = (Axis3DBase)d;
			AxisTitle3D units = (AxisTitle3D)e.NewValue;
			if (axis3DBase.m_units != units || units == null)
			{
				axis3DBase.SetUnits(units);
				axis3DBase.InvalidateChart(0u, null);
			}
		}

		/// <summary>
		/// Changing the direction only invalidates the chart with its own flag value; the draw data
		/// is not released here.
		/// </summary>
		internal static void OnReversedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Axis3DBase axis3DBase = (Axis3DBase)d;
			bool value = (bool)e.NewValue;
			if (axis3DBase.m_bReversed != value)
			{
				axis3DBase.m_bReversed = value;
				axis3DBase.InvalidateChart(2048u, null);
			}
		}

		/// <summary>
		/// Compares against the mirror field, so setting the same material again does nothing.
		/// </summary>
		internal static void OnMaterialChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Axis3DBase axis3DBase = (Axis3DBase)d;
			Material3D material = (Material3D)e.NewValue;
			if (axis3DBase.m_material != material)
			{
				axis3DBase.SetMaterial(material);
				axis3DBase.InvalidateChart(0u, null);
			}
		}

        internal static void OnScaleNibsChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            Axis3DBase axis3DBase = (Axis3DBase)d;
            AxisDragNib3D dragNib = (AxisDragNib3D)e.NewValue;
            if (axis3DBase.m_axisDragNib != dragNib)
            {
                axis3DBase.SetDragNib(dragNib);
                axis3DBase.InvalidateChart(0u, null);
            }
        }

        internal static void OnAllowScalingChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            Axis3DBase axis3DBase = (Axis3DBase)d;
            bool flag = (bool)e.NewValue;
            if (axis3DBase.m_bAllowMouseScaling != flag)
            {
                axis3DBase.m_bAllowMouseScaling = flag;
                axis3DBase.InvalidateChart(0u, null);
            }
        }

        internal static void OnAllowScrollingChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            Axis3DBase axis3DBase = (Axis3DBase)d;
            bool flag = (bool)e.NewValue;
            if (axis3DBase.m_bAllowMouseScrolling != flag)
            {
                axis3DBase.m_bAllowMouseScrolling = flag;
                axis3DBase.InvalidateChart(0u, null);
            }
        }

        /// <summary>
        /// Enabling snapping also turns off keeping the division count, in both the field and the
        /// property.
        /// </summary>
        internal static void OnDragSnapToDivChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            Axis3DBase axis3DBase = (Axis3DBase)d;
            bool flag = (bool)e.NewValue;
            if (axis3DBase.m_bMouseDragSnapToDiv != flag)
            {
                axis3DBase.m_bMouseDragSnapToDiv = flag;
                if (axis3DBase.m_bMouseDragSnapToDiv)
                {
                    axis3DBase.m_bKeepDivCount = false;
                    axis3DBase.SetCurrentValue(AxisBase.KeepDivCountOnRangeChangeProperty, false);
                }
                axis3DBase.InvalidateChart(0u, null);
            }

        }

		/// <summary>
		/// Sets the 3D defaults: range 0 to 100, thickness 0.5, outside alignment. It creates the
		/// material, title, units and nibs, and then pushes the field values into their dependency
		/// properties.
		/// </summary>
		protected override void Construct()
		{
			base.Construct();
            m_axisColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.YAxis);
			m_dAxisThickness = 0.5;
			m_alignment = AxisAlignment3D.Outside;
			m_dMinimum = 0.0;
			m_dMaximum = 100.0;
			m_dLabelTickGap = 0.5;
			CreateMaterial();
			CreateTitle();
			CreateUnits();
			CreateDragNib();
            SetCurrentValue(AxisBase.AxisColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_axisColor));
            SetCurrentValue(AxisBase.AxisThicknessProperty, m_dAxisThickness);
            SetCurrentValue(AxisBase.MinimumProperty, m_dMinimum);
            SetCurrentValue(AxisBase.MaximumProperty, m_dMaximum);
            SetCurrentValue(LabelTicksGapProperty, m_dLabelTickGap);
			m_drawItems = new List<BatchTextDrawItem>();
		}

        /// <summary>
        /// Part of the axis hit by the last test: nothing, the line, or one of the two scale nibs.
        /// </summary>
        internal enum HitPart
        {
            None,
            Line,
            MinimumNib,
            MaximumNib
        }

        /// <summary>
        /// Current drag: none, scrolling the whole range, or moving one end of it.
        /// </summary>
        internal enum DragMode
        {
            None,
            Scroll,
            ScaleMinimum,
            ScaleMaximum
        }

        /// <summary>
        /// Holds the inputs for the parallel surface conversion, so each worker reads the same
        /// scale, offset and minimum and writes into the shared Result array.
        /// </summary>
        private sealed class SurfaceConversion
        {
            public float[,] Result;

            public SurfacePoint[,] Points;

            public int ColumnCount;

            public int RowCount;

            public double Minimum;

            public double Scale;

            /// <summary>
            /// Half the span, already negated for a reversed axis; it is subtracted from each
            /// scaled value.
            /// </summary>
            public float Offset;

            /// <summary>
            /// Converts one row; each call writes only that row's cells.
            /// </summary>
            internal void ConvertRow(int row)
            {
                for (int i = 0; i < ColumnCount; i++)
                {
                    Result[row, i] = (float)((Points[row, i].Value - Minimum) * Scale) - Offset;
                }
            }

            /// <summary>
            /// Converts one column; each call writes only that column's cells.
            /// </summary>
            internal void ConvertColumn(int column)
            {
                for (int i = 0; i < RowCount; i++)
                {
                    Result[i, column] = (float)((Points[i, column].Value - Minimum) * Scale) - Offset;
                }
            }
        }
    }
}

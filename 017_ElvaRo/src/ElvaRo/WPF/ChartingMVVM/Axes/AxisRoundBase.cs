/*
 * Builds and maintains a round chart axis: it owns the axis title, the units title, the scale nib,
 * the angular grid options and the labels font, and it builds renderer objects for the outer
 * circle, the angular grid spokes, the tick marks and the angle labels. Each dependency property
 * change callback compares the new value with a backing field, stores it, sets the dirty flags
 * mucya, mucyb and mucyc as needed, and calls mtvhe. mucyx clears mucyc after it redraws the
 * circle, and RebuildAngularGrid clears mucyb after it rebuilds the grid, ticks and labels. Both
 * drawing paths read the shared center mucym and diameter mucyh. Hit testing uses the drag ring
 * radii that RebuildAngularGrid writes and the rectangle mucyj. Derived classes supply the labels
 * font, the grid settings (muelc), division count handling and the value-to-coordinate mapping.
 */
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Extensions;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPolar;
using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Runtime.Serialization;

namespace ElvaRo.WPF.ChartingMVVM.Axes
{
	/// <summary>
	/// Base class for round axes.
	/// </summary>
	[Serializable()]
	[Description("Base class for round axes.")]
	public abstract class AxisRoundBase : HighlightingItemBase
	{

		#region Dependency Properties
		/// <summary>
		/// Gets or sets outer margin. This is a dependency property.
		/// </summary>
		[Description("Gets or sets outer margin. This is a dependency property.")]
		public int MarginOuter
		{
			// OnMarginOuterChanged copies every change into m_iMarginOuter. mucyy subtracts that
			// margin from both sides of the diameter.
			get
			{
				return (int)GetValue(MarginOuterProperty);
			}
			set
			{
				SetValue(MarginOuterProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets tick mark location. This is a dependency property.
		/// </summary>
		[Description("Gets or sets tick mark location. This is a dependency property.")]
		public RoundGridTickmarkLocation TickMarkLocation
		{
			get
			{
				// Inside or Outside decides which side of the circle RebuildAngularGrid places
				// ticks and labels on. With Outside, mucyy also reserves room for the label
				// height.
				return (RoundGridTickmarkLocation)GetValue(TickMarkLocationProperty);
			}
			set
			{
				SetValue(TickMarkLocationProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets displayed angular unit. Default is degrees. This is a dependency property.
		/// </summary>
		[Description("Gets or sets displayed angular unit. Default is degrees. This is a dependency property.")]
		public AngularUnits AngularUnitDisplay
		{
			get
			{
				// Changing the unit also rewrites the units title text in
				// OnAngularUnitDisplayChanged.
				return (AngularUnits)GetValue(AngularUnitDisplayProperty);
			}
			set
			{
				SetValue(AngularUnitDisplayProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets angular grid options. This is a dependency property.
		/// </summary>
		[Description("Gets or sets angular grid options. This is a dependency property.")]
		public GridOptionsAngular GridAngular
		{
			get
			{
				// Assigning null makes SetGridAngular build a fresh default GridOptionsAngular, so
				// the axis keeps grid options after a null assignment.
				return (GridOptionsAngular)GetValue(GridAngularProperty);
			}
			set
			{
				SetValue(GridAngularProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets anti-aliased draw. This is a dependency property.
		/// </summary>
		[Description("Gets or sets anti-aliased draw. This is a dependency property.")]
		public bool AntiAliasing
		{
			get
			{
				return (bool)GetValue(AntiAliasingProperty);
			}
			set
			{
				SetValue(AntiAliasingProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets axis visibility. This is a dependency property.
		/// </summary>
		[Description("Gets or sets axis visibility. This is a dependency property.")]
		public bool Visible
		{
			get
			{
				// Stored in the inherited m_bVisible field by OnVisibleChanged.
				return (bool)GetValue(VisibleProperty);
			}
			set
			{
				SetValue(VisibleProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets if labels are automatically formatted. This is a dependency property.
		/// </summary>
		[Description("Gets or sets if labels are automatically formatted. This is a dependency property.")]
		public bool AutoFormatLabels
		{
			get
			{
				// When false, RebuildAngularGrid raises SupplyCustomAngleString for each label so
				// handlers can replace its text and rotation.
				return (bool)GetValue(AutoFormatLabelsProperty);
			}
			set
			{
				SetValue(AutoFormatLabelsProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets axis title. This is a dependency property.
		/// </summary>
		[Description("Gets or sets axis title. This is a dependency property.")]
		public RoundAxisTitle Title
		{
			get
			{
				// When a different RoundAxisTitle is assigned, SetTitle disposes the previous one
				// and attaches the new one to this axis.
				return (RoundAxisTitle)GetValue(TitleProperty);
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
		public RoundAxisTitle Units
		{
			get
			{
				return (RoundAxisTitle)GetValue(UnitsProperty);
			}
			set
			{
				SetValue(UnitsProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets axis line color. This is a dependency property.
		/// </summary>
		[Description("Gets or sets axis line color. This is a dependency property.")]
		public Color AxisColor
		{
			get
			{
				// SetAxisColor keeps this UI color and the render color mucsd in step, and mucyx
				// draws the circle with mucsd.
				return (Color)GetValue(AxisColorProperty);
			}
			set
			{
				SetValue(AxisColorProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets thickness of the axis line. This is a dependency property.
		/// </summary>
		[Description("Gets or sets thickness of the axis line. This is a dependency property.")]
		public int AxisThickness
		{
			get
			{
				// CoerceAxisThickness turns values below 1 into 1. The thickness is subtracted
				// from the diameter in mucyy and widens the drag ring in RebuildAngularGrid.
				return (int)GetValue(AxisThicknessProperty);
			}
			set
			{
				SetValue(AxisThicknessProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets gap between labels and ticks in pixels. This is a dependency property.
		/// </summary>
		[Description("Gets or sets gap between labels and ticks in pixels. This is a dependency property.")]
		public double LabelTicksGap
		{
			get
			{
				// CoerceLabelTicksGap turns negative gaps into 0. The gap is added between the
				// tick ends and the label centers in RebuildAngularGrid.
				return (double)GetValue(LabelTicksGapProperty);
			}
			set
			{
				SetValue(LabelTicksGapProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets if angular label are visible. This is a dependency property.
		/// </summary>
		[Description("Gets or sets if angular label are visible. This is a dependency property.")]
		public bool AngularLabelsVisible
		{
			get
			{
				return (bool)GetValue(AngularLabelsVisibleProperty);
			}
			set
			{
				SetValue(AngularLabelsVisibleProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets if axis min and max values can be adjusted by user. Draws scale nibs in the ends of the axis. This is a dependency property.
		/// </summary>
		[Description("Gets or sets if axis min and max values can be adjusted by user. Draws scale nibs in the ends of the axis. This is a dependency property.")]
		public bool AllowScaling
		{
			get
			{
				// When false, SetProperCursor does not switch to the nib drag cursor for the two
				// nib states.
				return (bool)GetValue(AllowScalingProperty);
			}
			set
			{
				SetValue(AllowScalingProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets scale nib appearance. This is a dependency property.
		/// </summary>
		[Description("Gets or sets scale nib appearance. This is a dependency property.")]
		public AxisDragNib ScaleNibs
		{
			get
			{
				// Assigning null makes SetScaleNib create a new default nib instead of storing
				// null.
				return (AxisDragNib)GetValue(ScaleNibsProperty);
			}
			set
			{
				SetValue(ScaleNibsProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets major division count. This is a dependency property.
		/// </summary>
		[Description("Gets or sets major division count. This is a dependency property.")]
		public int MajorDivCount
		{
			get
			{
				// CoerceMajorDivCount raises values below 1 to 1. The change is handed to the
				// derived SetGridDivCount.
				return (int)GetValue(MajorDivCountProperty);
			}
			set
			{
				SetValue(MajorDivCountProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets angular axis major division count. This is a dependency property.
		/// </summary>
		[Description("Gets or sets angular axis major division count. This is a dependency property.")]
		public int AngularAxisMajorDivCount
		{
			get
			{
				// Used only when AngularAxisAutoDivSpacing is false, and only if 360 divided by
				// this count is wider than the minimum division that label width allows.
				return (int)GetValue(AngularAxisMajorDivCountProperty);
			}
			set
			{
				SetValue(AngularAxisMajorDivCountProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets angular axis circle visibility. This is a dependency property.
		/// </summary>
		[Description("Gets or sets angular axis circle visibility. This is a dependency property.")]
		public bool AngularAxisCircleVisible
		{
			get
			{
				return (bool)GetValue(AngularAxisCircleVisibleProperty);
			}
			set
			{
				SetValue(AngularAxisCircleVisibleProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets angular axis auto div spacing. This is a dependency property.
		/// </summary>
		[Description("Gets or sets angular axis auto div spacing. This is a dependency property.")]
		public bool AngularAxisAutoDivSpacing
		{
			get
			{
				// When true, RebuildAngularGrid picks the division angle from 2, 5, 10, 30, 60,
				// 90, 120 or 180 degrees, based on how many labels fit around the circle.
				return (bool)GetValue(AngularAxisAutoDivSpacingProperty);
			}
			set
			{
				SetValue(AngularAxisAutoDivSpacingProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets labels font. This is a dependency property.
		/// </summary>
		[Description("Gets or sets labels font. This is a dependency property.")]
		public WpfFont LabelsFont
		{
			get
			{
				// Assigning a new font disposes the previously held WpfFont and derives the render
				// font from the new one.
				return (WpfFont)GetValue(LabelsFontProperty);
			}
			set
			{
				SetValue(LabelsFontProperty, value);
			}
		}

		/// <summary>
		/// Defines if the grid should be drawn behind or top of series information and axes.
		/// </summary>
		[Description("Defines if the grid should be drawn behind or top of series information and axes.")]
		public GridVisibilityOrder GridVisibilityOrder
		{
			// The backing field is NonSerialized, so OnDeserialized resets it to BehindSeries.
			get { return (GridVisibilityOrder)GetValue(GridVisibilityOrderProperty); }
			set { SetValue(GridVisibilityOrderProperty, value); }
		}
		#endregion

		#region Properties

		/// <summary>
		/// Event to format angle as a custom string.
		/// </summary>
		[Description("Event to format angle as a custom string.")]
		public event SupplyCustomAngleStringEventHandler SupplyCustomAngleString;

		/// <summary>
		/// Raised by mucza whenever muczr receives a new angle. The Angle argument carries degrees
		/// read from AmplitudeAxisRenderedAngle.
		/// </summary>
		public event AngleChangedEventHandler AmplitudeAxisAngleChanged;

		/// <summary>
		/// Raised by muczb whenever muczs receives a new angle. The Angle argument is in degrees.
		/// </summary>
		public event AngleChangedEventHandler AngularAxisAngleChanged;

		public delegate void AngleChangedEventHandler(object sender, AngleChangedEventArgs e);

		/// <summary>
		/// The delegate to use for handlers that receive the SupplyCustomAngleString event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the SupplyCustomAngleString event.")]
		public delegate void SupplyCustomAngleStringEventHandler(object sender, SupplyCustomAngleStringEventArgs e);

		/// <summary>
		/// Values of mtxcg. SetProperCursor maps each value to a mouse cursor, with mttov giving
		/// the default cursor.
		/// </summary>
		internal enum conas
		{
			mttov,
			muczt,
			muczu,
			muczv,
			muczw,
		}

		/// <summary>
		/// Type of m_mouseOverState and mucxy. OnDeserialized resets mucxy to mtqyt.
		/// </summary>
		internal enum conat
		{
			mtqyt,
			mucqy,
			muczx,
			muczy,
			muczz,
		}

		/// <summary>
		/// Grid settings returned by the derived muelc. RebuildAngularGrid reads them once at its
		/// start.
		/// </summary>
		internal struct conau
		{
			/// <summary>
			/// When true, RebuildAngularGrid builds tick segment points and creates a tick line
			/// into mucye.
			/// </summary>
			public bool mudaa;
			/// <summary>
			/// Passed to the tick line in the argument slot where the grid line receives
			/// m_dLineWidth.
			/// </summary>
			public float mudab;
			/// <summary>
			/// Passed to the tick line in the argument slot where the grid line receives its color.
			/// </summary>
			public int mudac;
			/// <summary>
			/// Tick length in pixels. It also widens the drag ring and sets the alignment offset in
			/// RebuildAngularGrid.
			/// </summary>
			public int mudad;
			/// <summary>
			/// Multiplied by the diameter to give the radius where grid spokes start. For example,
			/// 0.1 with a diameter of 400 gives 40.
			/// </summary>
			public float mudae;
			/// <summary>
			/// When true, labels that would leave the view rectangle are pulled back inside it, or
			/// hidden if that puts them inside the grid's inner radius.
			/// </summary>
			public bool mudaf;
			/// <summary>
			/// Near, Far or Center shifts ticks by minus half, plus half or zero of the tick
			/// length.
			/// </summary>
			public Alignment mudag;
		}
		
		/// <summary>
		/// Single default shared by the property metadata, the field initializer and
		/// OnDeserialized.
		/// </summary>
		[NonSerialized]
		static readonly GridVisibilityOrder DefaultGridVisibilityOrder = GridVisibilityOrder.BehindSeries;
		#endregion

		#region Fields

		private const string csLabelsTestString = "paTu";

		protected const double cdMinRange = 1e-300;

		/// <summary>
		/// Label text height in pixels. OnLabelsFontChanged and mucyz refresh it from a measured
		/// sample string; it stays 10 until the first measurement.
		/// </summary>
		[NonSerialized]
		internal int mucxz = 10;

		/// <summary>
		/// Interaction state read by SetProperCursor. OnDeserialized resets it to mttov.
		/// </summary>
		[NonSerialized]
		internal conas mtxcg = conas.mttov;

		internal conat m_mouseOverState;

		[NonSerialized]
		internal conat mucxy = conat.mtqyt;

		[NonSerialized]
		internal RectangleRD mucrj = new RectangleRD();

		[NonSerialized]
		internal RectangleRD mucrk = new RectangleRD();

		/// <summary>
		/// Measured label sample box. mucyy measures it lazily while its Height is 0, and
		/// RebuildAngularGrid overwrites it with a new measurement on every rebuild.
		/// </summary>
		[NonSerialized]
		internal RectangleRD mtsnr = new RectangleRD();

		/// <summary>
		/// Render-side copy of the axis color, derived from m_axisColorUI by SetAxisColor.
		/// </summary>
		[NonSerialized]
		internal ColorRD mucsd = (ColorRD)DefaultColors.mtujs;

		/// <summary>
		/// Owning view, set by the constructor or by muegn and cleared on Dispose. Several methods
		/// call into it without a null check.
		/// </summary>
		internal ViewRoundBase m_ViewBase;
		
		/// <summary>
		/// When true, RebuildAngularGrid negates the angle step, so divisions are laid out with
		/// decreasing angles.
		/// </summary>
		internal bool m_bReversed = false;

		internal Color m_axisColorUI;
		
		internal RoundAxisTitle m_title;

		internal RoundAxisTitle m_units;

		internal bool m_bAutoFormatLabels = true;

		internal int m_iAxisThickness = 4;

		/// <summary>
		/// Mirrors LabelTicksGap and uses the same 5.0 default as its property metadata.
		/// </summary>
		internal double m_dLabelTickGap = 5.0;

		internal bool m_bAngularLabelsVisible = true;
		
		internal bool m_bAllowMouseScaling = true;
		
		internal double m_dMajorDivMagnitude = 1.0;

		internal const double d_dLabelTicksGapDefault2D = 5.0;

		internal bool m_bAngularAxisCircleVisible = true;

		internal bool m_bAngularAxisAutoDivSpacing = true;

		/// <summary>
		/// Mirrors AngularAxisMajorDivCount; its default of 8 matches the registered default.
		/// </summary>
		internal int m_iAngularAxisMajorDivCount = 8;

		internal bool m_bDiamAxisLineVisible = true;

		internal AxisDragNib m_scaleNib;

		/// <summary>
		/// Angular grid line built by RebuildAngularGrid. muegl disposes it when the grid options
		/// raise a change.
		/// </summary>
		[NonSerialized]
		internal global::jjksk mucyd;

		/// <summary>
		/// Tick line built by RebuildAngularGrid when the settings ask for ticks. FreeDrawData and
		/// RebuildAngularGrid release it.
		/// </summary>
		[NonSerialized]
		internal global::jjksk mucye;

		/// <summary>
		/// Outer circle built by mucyx. A null value here forces mucyx to rebuild the circle.
		/// </summary>
		[NonSerialized]
		internal global::jjksk mucyf;

		/// <summary>
		/// Released in FreeDrawData together with the other renderer objects.
		/// </summary>
		[NonSerialized]
		internal global::jjksk mucyg;

		/// <summary>
		/// Circle diameter in pixels shared by mucyx and RebuildAngularGrid. Half of it is the base
		/// radius for the circle, ticks and grid.
		/// </summary>
		[NonSerialized]
		internal double mucyh;

		/// <summary>
		/// Angle labels built by RebuildAngularGrid. The whole list is disposed and replaced on
		/// each rebuild.
		/// </summary>
		[NonSerialized]
		internal List<global::jjkoa> mucyi;

		/// <summary>
		/// Rotation in radians that muczc undoes before it hit-tests a nib rectangle.
		/// </summary>
		internal double m_dAngleScaleNib;
		
		internal RoundGridTickmarkLocation m_tickMarkLocation = RoundGridTickmarkLocation.Outside;
		
		/// <summary>
		/// Dirty flags start true so the first draw builds everything. mucyx clears mucyc after
		/// drawing the circle, and RebuildAngularGrid clears mucyb after rebuilding the grid.
		/// </summary>
		[NonSerialized]
		internal bool mucsl = true;

		[NonSerialized]
		internal bool mucya = true;

		[NonSerialized]
		internal bool mucyb = true;

		[NonSerialized]
		internal bool mucyc = true;

		internal AngularUnits m_angularUnitDisplay;
		
		internal GridOptionsAngular m_gridOptionsAngular;

		/// <summary>
		/// Mirrors MajorDivCount. OnMajorDivCountChanged compares against it before calling
		/// SetGridDivCount.
		/// </summary>
		internal int m_iGridDivCount = 5;

		internal int m_iMarginOuter = 5;

		internal bool m_bAntialiasing = true;

		/// <summary>
		/// Rectangle whose X,Y is treated as a center by muczd. It is hit-tested after undoing the
		/// amplitude axis angle.
		/// </summary>
		[NonSerialized]
		internal RectangleRD mucyj = new RectangleRD();

		[NonSerialized]
		internal RectangleRD mucyk = new RectangleRD();

		[NonSerialized]
		internal RectangleRD mucyl = new RectangleRD();

		/// <summary>
		/// Circle center in pixels. It is changed through muczq so the dirty flags follow the
		/// change.
		/// </summary>
		[NonSerialized]
		internal PointFloat mucym = new PointFloat();

		[NonSerialized]
		protected Cursor m_cursorNibScaleDrag = MouseCursors.SizeWE;

		[NonSerialized]
		protected Cursor m_cursorAxisDrag = MouseCursors.NoMoveHoriz;

		[NonSerialized]
		protected Cursor m_cursorCircDrag = MouseCursors.SizeAll;
		
		protected double m_dOrigVectorLen = 0.0;

		/// <summary>
		/// Inner and outer radii of the ring that mucze treats as a hit. Both are written by
		/// RebuildAngularGrid.
		/// </summary>
		internal int m_iDrawRadiusInnerDragArea = 0;

		internal int m_iDrawRadiusOuterDragArea = 0;

		/// <summary>
		/// Rendered angles in radians. The muczr and muczs setters also publish them in degrees
		/// through read-only dependency properties.
		/// </summary>
		internal double m_dAmplitudeAxisRenderedAngleRad = 0.0;

		[NonSerialized]
		internal bool mucyp;

		internal double m_dAngularAxisRenderedAngleRad = 0.0;
		
		internal WpfFont m_labelsFontRef;
		
		/// <summary>
		/// Render font derived from m_labelsFontRef by mttmd. It is derived again after
		/// deserialization and whenever LabelsFont changes.
		/// </summary>
		internal global::jjkol m_labelsFont;

		[NonSerialized]
		private GridVisibilityOrder m_gridVisibilityOrder = DefaultGridVisibilityOrder;

		#endregion

		#region Constructors

		/// <summary>
		/// Records the owning view, then builds the default children and property values.
		/// </summary>
		protected AxisRoundBase(ViewRoundBase owner) : base(owner)
		{
			this.m_ViewBase = owner;
			Construct();
		}

		/// <summary>
		/// Builds the defaults without an owner; muegn attaches a view later.
		/// </summary>
		protected AxisRoundBase()
		{
			Construct();
		}

		/// <summary>
		/// This constructor does not call Construct. Only mucyp is set, so the title, units, nib,
		/// grid options and font are not created here.
		/// </summary>
		internal AxisRoundBase(ViewPolarBase owner, bool isPolar) : base(owner)
		{
			mucyp = true;
		}

		#endregion

		#region Construction, serialization, destroy

		/// <summary>
		/// Order matters here. Each child is created and stored in its backing field before
		/// SetCurrentValue pushes it into the dependency property. The change callbacks then see an
		/// equal reference and return early instead of disposing the child. LabelsFont is the
		/// exception: its callback returns early only for the same non-null instance.
		/// </summary>
		protected virtual void Construct()
		{
			this.CreateLabelsFont();
			CreateTitle();
			CreateUnits();
			CreateScaleNib();
			this.CreateGridOptionsAngular();
			SetAxisColor(mucsd.mttmc());
			
			this.SetCurrentValue(LabelsFontProperty, m_labelsFontRef);
			this.SetCurrentValue(TitleProperty, m_title);
			this.SetCurrentValue(UnitsProperty, m_units);
			this.SetCurrentValue(ScaleNibsProperty, m_scaleNib);
			this.SetCurrentValue(GridAngularProperty, m_gridOptionsAngular);
			this.SetCurrentValue(AxisColorProperty, m_axisColorUI);
		}

		/// <summary>
		/// Implementations must set m_labelsFontRef, because Construct pushes that field into
		/// LabelsFontProperty right afterwards.
		/// </summary>
		protected abstract void CreateLabelsFont();

		/// <summary>
		/// Keeps the UI color and the render color mucsd in step. OnAxisColorChanged, Construct and
		/// OnDeserialized all rely on this.
		/// </summary>
		private void SetAxisColor(Color color)
		{
			m_axisColorUI = color;
			mucsd = m_axisColorUI.mttis();
		}

		/// <summary>
		/// Serialization with the Serializable attribute does not run constructors or field
		/// initializers. Each NonSerialized field is therefore reset by hand: dirty flags true to
		/// force a full rebuild, state enums back to their first values, cached rectangles and the
		/// label list cleared. Render colors and the render font are then derived again from the
		/// serialized UI values.
		/// </summary>
		[OnDeserialized()]
		private void OnDeserialized(StreamingContext context)
		{
			mucsl = true;
			mucya = true;
			mucyb = true;
			mucyc = true;

			mucxz = 10;

			mtxcg = conas.mttov;
			mucxy = conat.mtqyt;
			mucrj = default(RectangleRD);
			mucrk = default(RectangleRD);
			mtsnr = default(RectangleRD);
			mucym = default(PointFloat);
			m_gridVisibilityOrder = DefaultGridVisibilityOrder;
			mucyh = 0.0;
			mucyi = null;
			mucyj = default(RectangleRD);
			mucyk = default(RectangleRD);
			mucyl = default(RectangleRD);
			mucym = default(PointFloat);
			
			SetAxisColor(m_axisColorUI);
			m_units.mtsnw = m_units.m_colorUI.mttis();
			m_title.mtsnw = m_title.m_colorUI.mttis();
			m_gridVisibilityOrder = DefaultGridVisibilityOrder;
			m_labelsFont =  m_labelsFontRef.mttmd();
		}


		/// <summary>
		/// Owned children (font, titles, grid options, labels, nib) are disposed only when
		/// disposing is true. References are dropped in both cases before base.Dispose runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				FreeDrawData();
				if (m_labelsFontRef != null)
				{
					m_labelsFontRef.Dispose();
				}
				if (m_title != null)
				{
					m_title.Dispose();
				}
				if (m_units != null)
				{
					m_units.Dispose();
				}
				if (m_gridOptionsAngular != null)
				{
					m_gridOptionsAngular.Dispose();
				}
				if (mucyi != null)
				{
					mucyi.DisposeAllAndClear();
				}
				if (m_scaleNib != null)
				{
					m_scaleNib.Dispose();
				}
			}
			m_cursorAxisDrag = null;
			m_cursorCircDrag = null;
			m_cursorNibScaleDrag = null;
			m_scaleNib = null;
			mucyi = null;
			m_gridOptionsAngular = null;
			m_units = null;
			m_title = null;
			m_labelsFontRef = null;
			m_labelsFont = null;
			mucye = null;
			m_ViewBase = null;

			base.Dispose(disposing);
		}

		/// <summary>
		/// Releases the renderer objects for the grid, ticks, circle and mucyg. It then sets the
		/// dirty flags so the next draw rebuilds them.
		/// </summary>
		internal virtual void FreeDrawData()
		{
			global::jjksk.mttrk(ref mucyg);
			global::jjksk.mttrk(ref mucyd);
			global::jjkrh.mttkg(mucye);
			global::jjksk.mttrk(ref mucyf);

			mucyb = true;
			mucyc = true;
			mucya = true;
			mucye = null;
		}

		/// <summary>
		/// Attaches the axis to a parent, which must be a ViewRoundBase or null; any other type
		/// throws ArgumentException. The renderer mtqcj is compared before and after base.muegn. If
		/// it changed, all dirty flags are set so the drawing objects are rebuilt for the new
		/// renderer.
		/// </summary>
		internal override bool muegn(IChartNodeInt parent)
		{
			LanneRen lanneRen = base.mtqcj;
			bool result = base.muegn(parent);
			bool travel = (lanneRen != base.mtqcj);
			if (parent != null)
			{
				var view = parent as ViewRoundBase;

				if (view == null)
				{
					throw new ArgumentException("View must be derived from ViewRoundBase");
				}
				m_ViewBase = view;
			}
			// For a non-null parent, m_ViewBase already equals it here. This branch therefore runs
			// when parent is null and a view was attached: it drops the view and reports a change.
			if (m_ViewBase != parent)
			{
				result = true;
				this.m_ViewBase = parent as ViewRoundBase;
				if (m_ViewBase != null)
				{
					this.muczq = m_ViewBase.mtykg;
				}
			}
			if (travel)
			{
				mucyb = true;
				mucya = true;
				mucyc = true;
			}

			return result;
		}

		/// <summary>
		/// Builds the main title with the text Amplitude, angle 0, shadow off with a 1,1 offset, a
		/// 50 percent radial offset and bottom alignment. The same values are written into the
		/// title's dependency properties, and the title is published through TitleProperty. The
		/// color is first taken from the default, then replaced by mtssg applied to it with black
		/// at alpha 200 and 50.
		/// </summary>
		private void CreateTitle()
		{
			if (m_title != null)
			{
				m_title.Dispose();
			}

			m_title = new RoundAxisTitle(this, AxisRoundTitleType.Main);
			m_title.m_strTitleText = "Amplitude";
			m_title.m_dAngle = 0.0;

			ChartTools.mtufp(ref m_title.m_colorUI, DefaultColors.mtujr, ref m_title.mtsnw);

			var titleColor = m_title.mtsnw.mtssg(ColorRD.FromArgb(200, 0, 0, 0), 50).mttmc();
			ChartTools.mtufp(ref m_title.m_colorUI, titleColor, ref m_title.mtsnw);

			m_title.m_shadow.m_style = TextShadowStyle.Off;
			m_title.m_shadow.m_offset.m_iX = 1;
			m_title.m_shadow.m_offset.m_iY = 1;
			m_title.m_iRadialOffsetPercentage = 50;
			m_title.m_enumVertAlign = AlignmentVertical.Bottom;

			m_title.SetCurrentValue(TitleBase.TextProperty, m_title.m_strTitleText);
			m_title.SetCurrentValue(TitleBase.AngleProperty, m_title.m_dAngle);
			m_title.SetCurrentValue(TitleBase.ColorProperty, m_title.m_colorUI);
			m_title.m_shadow.SetCurrentValue(TextShadow.DropColorProperty, m_title.m_shadow.m_colorUI);
			m_title.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_title.m_shadow.m_style);
			m_title.m_shadow.m_offset.mtucq();
			m_title.SetCurrentValue(RoundAxisTitle.RadialOffsetPercentageProperty, m_title.m_iRadialOffsetPercentage);
			m_title.SetCurrentValue(RoundAxisTitle.VerticalAlignProperty, m_title.m_enumVertAlign);

			this.SetCurrentValue(TitleProperty, m_title);
		}

		/// <summary>
		/// Builds the units title with the text Degrees, angle 90, shadow off, a 100 percent radial
		/// offset plus 25 pixels and center alignment. OnAngularUnitDisplayChanged later swaps the
		/// text to match the unit.
		/// </summary>
		private void CreateUnits()
		{
			if (m_units != null)
			{
				m_units.Dispose();
			}

			m_units = new RoundAxisTitle(this, AxisRoundTitleType.Units);
			m_units.m_strTitleText = "Degrees";
			m_units.m_dAngle = 90.0;

			ChartTools.mtufq(ref m_units.mtsnw, DefaultColors.mtujt.mttis(), ref m_units.m_colorUI);

			m_units.m_shadow.m_style = TextShadowStyle.Off;
			m_units.m_iRadialOffsetPercentage = 100;
			m_units.m_iRadialOffsetPixels = 25;
			m_units.m_enumVertAlign = AlignmentVertical.Center;

			m_units.SetCurrentValue(TitleBase.TextProperty, m_units.m_strTitleText);
			m_units.SetCurrentValue(TitleBase.AngleProperty, m_units.m_dAngle);
			m_units.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_units.m_shadow.m_style);
			m_units.SetCurrentValue(RoundAxisTitle.RadialOffsetPercentageProperty, m_units.m_iRadialOffsetPercentage);
			m_units.SetCurrentValue(RoundAxisTitle.RadialOffsetPixelsProperty, m_units.m_iRadialOffsetPixels);
			m_units.SetCurrentValue(RoundAxisTitle.VerticalAlignProperty, m_units.m_enumVertAlign);

			this.SetCurrentValue(UnitsProperty, m_units);
		}

		/// <summary>
		/// Replaces any existing nib. The new nib's size object is disposed and replaced with an 8
		/// by 4 size before the nib is published.
		/// </summary>
		private void CreateScaleNib()
		{
			if (m_scaleNib != null)
			{
				m_scaleNib.Dispose();
			}
			m_scaleNib = new AxisDragNib(this);
			if (m_scaleNib.m_size != null)
			{
				m_scaleNib.m_size.Dispose();
			}
			m_scaleNib.m_size = new SizeDoubleXY(m_scaleNib, 8.0, 4.0);
			m_scaleNib.SetCurrentValue(AxisDragNib.SizeProperty, m_scaleNib.m_size);
			this.SetCurrentValue(ScaleNibsProperty, m_scaleNib);
		}

		/// <summary>
		/// The default grid color keeps the default color's RGB and divides its alpha by three with
		/// integer division, so 255 becomes 85. The line pattern is solid.
		/// </summary>
		protected virtual void CreateGridOptionsAngular()
		{
			if (m_gridOptionsAngular != null)
			{
				m_gridOptionsAngular.Dispose();
			}

			m_gridOptionsAngular = new GridOptionsAngular(this);
			var gridColor = ColorRD.FromArgb(DefaultColors.mtukm.A / 3, DefaultColors.mtukm.R, DefaultColors.mtukm.G, DefaultColors.mtukm.B).mttmc();
			ChartTools.mtufp(ref m_gridOptionsAngular.m_colorUI, gridColor, ref m_gridOptionsAngular.mtsnw);
			m_gridOptionsAngular.m_enumPattern = LinePattern.Solid;
			m_gridOptionsAngular.SetCurrentValue(GridOptionsAngular.ColorProperty, m_gridOptionsAngular.m_colorUI);
			m_gridOptionsAngular.SetCurrentValue(GridOptionsAngular.PatternProperty, m_gridOptionsAngular.m_enumPattern);
			this.SetCurrentValue(GridAngularProperty, m_gridOptionsAngular);
		}
		#endregion

		#region Dependency Properties

		/// <summary>
		/// The MarginOuter property. This field is read-only.
		/// </summary>
		public static readonly DependencyProperty MarginOuterProperty = DependencyProperty.Register("MarginOuter", typeof(int), typeof(AxisRoundBase), new PropertyMetadata(5, OnMarginOuterChanged));

		/// <summary>
		/// The tick location property. This field is read-only.
		/// </summary>
		public static readonly DependencyProperty TickMarkLocationProperty = DependencyProperty.Register("TickMarkLocation", typeof(RoundGridTickmarkLocation), typeof(AxisRoundBase), new PropertyMetadata(RoundGridTickmarkLocation.Outside, OnTickMarkLocationChanged));

		/// <summary>
		/// The AngularUnitDisplay property. This field is read-only.
		/// </summary>
		public static readonly DependencyProperty AngularUnitDisplayProperty = DependencyProperty.Register("AngularUnitDisplay", typeof(AngularUnits), typeof(AxisRoundBase), new PropertyMetadata(AngularUnits.Degrees, OnAngularUnitDisplayChanged));

		/// <summary>
		/// The angular axis grid options property. This field is read-only.
		/// </summary>
		public static readonly DependencyProperty GridAngularProperty = DependencyProperty.Register("GridAngular", typeof(GridOptionsAngular), typeof(AxisRoundBase), new PropertyMetadata(null,OnGridAngularChanged));

		/// <summary>
		/// The AntiAliasing property. This field is read-only.
		/// </summary>
		public static readonly DependencyProperty AntiAliasingProperty = DependencyProperty.Register("AntiAliasing", typeof(bool), typeof(AxisRoundBase), new PropertyMetadata(true, OnAntiAliasingChanged));

		/// <summary>
		/// The Visible property. This field is read-only.
		/// </summary>
		public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register("Visible", typeof(bool), typeof(AxisRoundBase), new PropertyMetadata(true, OnVisibleChanged));

		/// <summary>
		/// The AutoFormatLabels property. This field is read-only.
		/// </summary>
		public static readonly DependencyProperty AutoFormatLabelsProperty = DependencyProperty.Register("AutoFormatLabels", typeof(bool), typeof(AxisRoundBase), new PropertyMetadata(true, OnAutoFormatLabelsChanged));

		/// <summary>
		/// The Title property. This field is read-only.
		/// </summary>
		public static readonly DependencyProperty  TitleProperty = DependencyProperty.Register("Title", typeof(RoundAxisTitle), typeof(AxisRoundBase), new PropertyMetadata(null, OnTitleChanged));

		/// <summary>
		/// The Units property. This field is read-only.
		/// </summary>
		public static readonly DependencyProperty  UnitsProperty = DependencyProperty.Register("Units", typeof(RoundAxisTitle), typeof(AxisRoundBase), new PropertyMetadata(null, OnUnitsChanged));

		/// <summary>
		/// The AxisColor property. This field is read-only.
		/// </summary>
		public static readonly DependencyProperty  AxisColorProperty = DependencyProperty.Register("AxisColor", typeof(Color), typeof(AxisRoundBase), new PropertyMetadata(DefaultColors.mtujs, OnAxisColorChanged));

		/// <summary>
		/// The AxisThickness property. This field is read-only.
		/// </summary>
		public static readonly DependencyProperty AxisThicknessProperty = ChartNode.mtucz<int, AxisRoundBase>("AxisThickness", 4, OnAxisThicknessChanged, CoerceAxisThickness, null);

		/// <summary>
		/// Registered through the same ChartNode helper as AxisThicknessProperty, with
		/// CoerceLabelTicksGap clamping negative values to 0.
		/// </summary>
		public static readonly DependencyProperty LabelTicksGapProperty = ChartNode.mtucz<double, AxisRoundBase>("LabelTicksGap", 5.0, OnLabelTicksGapChanged, CoerceLabelTicksGap, null);

		/// <summary>
		/// The LabelsVisible property. This field is read-only.
		/// </summary>
		public static readonly DependencyProperty AngularLabelsVisibleProperty = DependencyProperty.Register("AngularLabelsVisible", typeof(bool), typeof(AxisRoundBase), new PropertyMetadata(true, OnAngularLabelsVisibleChanged));

		/// <summary>
		/// The AllowScaling property. This field is read-only.
		/// </summary>
		static readonly DependencyProperty AllowScalingProperty = DependencyProperty.Register("AllowScaling", typeof(bool), typeof(AxisRoundBase), new PropertyMetadata(true, OnAllowScalingChanged));

		/// <summary>
		/// The ScaleNibs property. This field is read-only.
		/// </summary>
		public static readonly DependencyProperty ScaleNibsProperty = DependencyProperty.Register("ScaleNibs", typeof(AxisDragNib), typeof(AxisRoundBase), new PropertyMetadata(null, OnScaleNibsChanged));

		/// <summary>
		/// The MajorDivCount property. This field is read-only.
		/// </summary>
		public static readonly DependencyProperty MajorDivCountProperty = ChartNode.mtucz<int, AxisRoundBase>("MajorDivCount", 5, OnMajorDivCountChanged, CoerceMajorDivCount, ValidateDivCount);

		/// <summary>
		/// The AngularAxisCircleVisible property. This field is read-only.
		/// </summary>
		public static readonly DependencyProperty AngularAxisCircleVisibleProperty = DependencyProperty.Register("AngularAxisCircleVisible", typeof(bool), typeof(AxisRoundBase), new PropertyMetadata(true, OnAngularAxisCircleVisibleChanged));

		/// <summary>
		/// The AngularAxisMajorDivCount property. This field is read-only.
		/// </summary>
		public static readonly DependencyProperty AngularAxisMajorDivCountProperty = ChartNode.mtucz<int, AxisRoundBase>("AngularAxisMajorDivCount", 8, OnAngularAxisMajorDivCountChanged, CoerceAngularAxisMajorDivCount, ValidateAngularDivCount);

		/// <summary>
		/// The AngularAxisAutoDivSpacing property. This field is read-only.
		/// </summary>
		public static readonly DependencyProperty AngularAxisAutoDivSpacingProperty = DependencyProperty.Register("AngularAxisAutoDivSpacing", typeof(bool), typeof(AxisRoundBase), new PropertyMetadata(true, OnAngularAxisAutoDivSpacingChanged));

		/// <summary>
		/// The LabelsFont property. This field is read-only.
		/// </summary>
		public static readonly DependencyProperty LabelsFontProperty = DependencyProperty.Register("LabelsFont", typeof(WpfFont), typeof(AxisRoundBase), new PropertyMetadata(null, OnLabelsFontChanged));

		/// <summary>
		/// Grid visibillity order property
		/// </summary>
		public static readonly DependencyProperty GridVisibilityOrderProperty = DependencyProperty.Register("GridVisibilityOrder", typeof(GridVisibilityOrder), typeof(AxisRoundBase), new PropertyMetadata(DefaultGridVisibilityOrder, OnGridVisibilityOrderChanged));

		/// <summary>
		/// SetMarginOuter returns false for an unchanged margin, so mtvhe runs only on a real
		/// change.
		/// </summary>
		static void OnMarginOuterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axis = (AxisRoundBase)d;
			int newValue = (int)e.NewValue;
			if (axis.SetMarginOuter(newValue))
			{
				axis.mtvhe(0x400, null);
			}
		}

		/// <summary>
		/// SetTickMarkLocation returns false when the location is unchanged, so no notification
		/// follows.
		/// </summary>
		static void OnTickMarkLocationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axis = (AxisRoundBase)d;
			RoundGridTickmarkLocation newValue = (RoundGridTickmarkLocation)e.NewValue;
			if (axis.SetTickMarkLocation(newValue))
			{
				axis.mtvhe(0u, null);
			}
		}

		/// <summary>
		/// Returns early for an unchanged unit. Degrees, Gradians and Radians set the units title
		/// to their own names; any other unit leaves the text as it was. Labels pick up the unit on
		/// the next RebuildAngularGrid.
		/// </summary>
		static void OnAngularUnitDisplayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axisRoundBase = (AxisRoundBase)d;
			AngularUnits angularUnits = (AngularUnits)e.NewValue;
			if (axisRoundBase.m_angularUnitDisplay == angularUnits)
			{
				return;
			}
			axisRoundBase.m_angularUnitDisplay = angularUnits;
			if (axisRoundBase.m_angularUnitDisplay == AngularUnits.Degrees)
			{
				axisRoundBase.m_units.SetValue(TitleBase.TextProperty, "Degrees");
			}
			else if (axisRoundBase.m_angularUnitDisplay == AngularUnits.Gradians)
			{
				axisRoundBase.m_units.SetValue(TitleBase.TextProperty, "Gradians");
			}
			else if (axisRoundBase.m_angularUnitDisplay == AngularUnits.Radians)
			{
				axisRoundBase.m_units.SetValue(TitleBase.TextProperty, "Radians");
			}
			axisRoundBase.mtvhe(0x400u, null);
		}

		/// <summary>
		/// Uses reference comparison. For null, SetGridAngular creates a default, and the nested
		/// callback from its SetCurrentValue stops at this check because the field already holds
		/// the new object. mucyb then forces a grid rebuild.
		/// </summary>
		static void OnGridAngularChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axis = (AxisRoundBase)d;
			GridOptionsAngular gridOptionsAngular = (GridOptionsAngular)e.NewValue;
			if (axis.m_gridOptionsAngular == gridOptionsAngular)
			{
				return;
			}
			axis.SetGridAngular(gridOptionsAngular);
			axis.mucyb = true;
			axis.mtvhe(0x400u, null);
		}

		static void OnAntiAliasingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axisRoundBase = (AxisRoundBase)d;
			bool newValue = (bool)e.NewValue;
			if (axisRoundBase.m_bAntialiasing == newValue)
			{
				return;
			}
			axisRoundBase.m_bAntialiasing = newValue;
			axisRoundBase.mtvhe(0u, null);
		}

		/// <summary>
		/// m_bVisible is the inherited visibility field.
		/// </summary>
		static void OnVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axisRoundBase = (AxisRoundBase)d;
			bool newValue = (bool)e.NewValue;
			if (axisRoundBase.m_bVisible == newValue)
			{
				return;
			}
			axisRoundBase.m_bVisible = newValue;
			axisRoundBase.mtvhe(0x400u, null);
		}

		static void OnAutoFormatLabelsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axisRoundBase = (AxisRoundBase)d;
			bool newValue = (bool)e.NewValue;
			if (axisRoundBase.m_bAutoFormatLabels == newValue)
			{
				return;
			}
			axisRoundBase.m_bAutoFormatLabels = newValue;
			axisRoundBase.mtvhe(0x400u, null);
		}

		/// <summary>
		/// Reference comparison; SetTitle disposes the old title and attaches the new one.
		/// </summary>
		static void OnTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axisRoundBase = (AxisRoundBase)d;
			RoundAxisTitle newTitle = (RoundAxisTitle)e.NewValue;
			if (axisRoundBase.m_title == newTitle)
			{
				return;
			}
			axisRoundBase.SetTitle(newTitle);
			axisRoundBase.mtvhe(0x400u, null);
		}

		static void OnUnitsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axisRoundBase = (AxisRoundBase)d;
			RoundAxisTitle newUnits = (RoundAxisTitle)e.NewValue;
			if (axisRoundBase.m_units == newUnits)
			{
				return;
			}
			axisRoundBase.SetUnits(newUnits);
			axisRoundBase.mtvhe(0x400u, null);
		}

		/// <summary>
		/// Color comparison on value; SetAxisColor updates both the UI and render colors.
		/// </summary>
		static void OnAxisColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axis = (AxisRoundBase)d;
			Color newColor = (Color)e.NewValue;
			if (axis.m_axisColorUI == newColor)
			{
				return;
			}
			axis.SetAxisColor(newColor);
			axis.mtvhe(0x400, null);
		}

		/// <summary>
		/// Thickness changes reach m_ViewBase.mtyjv through SetAxisThickness, because mucyy
		/// subtracts the thickness from the usable diameter.
		/// </summary>
		static void OnAxisThicknessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axis = (AxisRoundBase)d;
			int lineWidth = (int)e.NewValue;

			if (axis.m_iAxisThickness == lineWidth)
			{
				return;
			}
			if (axis.SetAxisThickness(lineWidth))
			{
				axis.mtvhe(0, null);
			}
		}

		static void OnLabelTicksGapChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axisRoundBase = (AxisRoundBase)d;
			double newValue = (double)e.NewValue;
			if (axisRoundBase.m_dLabelTickGap == newValue)
			{
				return;
			}
			axisRoundBase.m_dLabelTickGap = newValue;
			axisRoundBase.mtvhe(0x400u, null);
		}

		static void OnAngularLabelsVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axisRoundBase = (AxisRoundBase)d;
			bool newValue = (bool)e.NewValue;
			if (axisRoundBase.m_bAngularLabelsVisible == newValue)
			{
				return;
			}
			axisRoundBase.m_bAngularLabelsVisible = newValue;
			axisRoundBase.mtvhe(0x400u, null);
		}

		static void OnAllowScalingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axisRoundBase = (AxisRoundBase)d;
			bool newValue = (bool)e.NewValue;
			if (axisRoundBase.m_bAllowMouseScaling == newValue)
			{
				return;
			}
			axisRoundBase.m_bAllowMouseScaling = newValue;
			axisRoundBase.mtvhe(0u, null);
		}

		/// <summary>
		/// Reference comparison; SetScaleNib disposes the old nib and substitutes a default for
		/// null.
		/// </summary>
		static void OnScaleNibsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axisRoundBase = (AxisRoundBase)d;
			AxisDragNib newNib = (AxisDragNib)e.NewValue;
			if (axisRoundBase.m_scaleNib == newNib)
			{
				return;
			}
			axisRoundBase.SetScaleNib(newNib);
			axisRoundBase.mtvhe(0u, null);
		}

		/// <summary>
		/// No mtvhe call is made here; the new count goes to the derived SetGridDivCount.
		/// </summary>
		static void OnMajorDivCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axisRoundBase = (AxisRoundBase)d;
			int newCount = (int)e.NewValue;
			if (axisRoundBase.m_iGridDivCount == newCount)
			{
				return;
			}
			axisRoundBase.SetGridDivCount(newCount);
		}

		/// <summary>
		/// Only stores and notifies; the count is used on the next RebuildAngularGrid when
		/// automatic spacing is off.
		/// </summary>
		static void OnAngularAxisMajorDivCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axisRoundBase = (AxisRoundBase)d;
			int newCount = (int)e.NewValue;
			if (axisRoundBase.m_iAngularAxisMajorDivCount == newCount)
			{
				return;
			}
			axisRoundBase.m_iAngularAxisMajorDivCount = newCount;
			axisRoundBase.mtvhe(0x400u, null);
		}

		static void OnAngularAxisCircleVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axisRoundBase = (AxisRoundBase)d;
			bool newValue = (bool)e.NewValue;
			if (axisRoundBase.m_bAngularAxisCircleVisible == newValue)
			{
				return;
			}
			axisRoundBase.m_bAngularAxisCircleVisible = newValue;
			axisRoundBase.mtvhe(0x400u, null);
		}

		static void OnAngularAxisAutoDivSpacingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axisRoundBase = (AxisRoundBase)d;
			bool newValue = (bool)e.NewValue;
			if (axisRoundBase.m_bAngularAxisAutoDivSpacing == newValue)
			{
				return;
			}
			axisRoundBase.m_bAngularAxisAutoDivSpacing = newValue;
			axisRoundBase.mtvhe(0x400u, null);
		}

		/// <summary>
		/// The old font is disposed before the new one is stored, so a font passed here is disposed
		/// by the axis when later replaced or on Dispose. When the renderer reports ready and can
		/// measure, mucxz is measured from a sample string; otherwise it keeps its earlier value.
		/// </summary>
		static void OnLabelsFontChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axis = (AxisRoundBase)d;
			WpfFont newFont = (WpfFont)e.NewValue;
			if (axis.m_labelsFontRef == newFont && newFont != null)
			{
				return;
			}
			if (axis.m_labelsFontRef != null)
			{
				axis.m_labelsFontRef.Dispose();
				axis.m_labelsFontRef = null;
			}
			axis.m_labelsFontRef = newFont;
			axis.m_labelsFont = axis.m_labelsFontRef.mttmd();
			if (axis.mtqcj.mttkf(false) && axis.mtqcj.mtuvd != null && axis.m_labelsFont != default(global::jjkol))
			{
				axis.mucxz = (int)axis.mtqcj.mtuvd("Gg", axis.m_labelsFont).Height;
			}
			axis.mtvhe(2u, null);
		}
		
		/// <summary>
		/// This callback has no equality check, so every change stores the new order and notifies.
		/// </summary>
		private static void OnGridVisibilityOrderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{

			var axis = (AxisRoundBase)d;
			GridVisibilityOrder newOrder = (GridVisibilityOrder)e.NewValue;
			axis.m_gridVisibilityOrder = newOrder;
			axis.mtvhe(0u, null);
		}

		/// <summary>
		/// Change callback for m_bDiamAxisLineVisible, following the same compare, store and notify
		/// pattern as the others.
		/// </summary>
		internal static void muczn(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisRoundBase axisRoundBase = (AxisRoundBase)d;
			bool newValue = (bool)e.NewValue;
			if (axisRoundBase.m_bDiamAxisLineVisible == newValue)
			{
				return;
			}
			axisRoundBase.m_bDiamAxisLineVisible = newValue;
			axisRoundBase.mtvhe(0x400u, null);
		}

		/// <summary>
		/// Accepts only ints greater than zero; any non-int value fails.
		/// </summary>
		protected static bool ValidateDivCount(object count)
		{
			if (count is int)
			{
				int divCount = (int)count; 
				return 0 < divCount;
			}
			return false;
		}

		/// <summary>
		/// Requires at least two angular divisions; any non-int value fails.
		/// </summary>
		static bool ValidateAngularDivCount(object count)
		{
			if (count is int)
			{
				int divCount = (int)count; 
				return 1 < divCount;
			}
			return false;
		}

		/// <summary>
		/// Clamps values below 1 to 1, so 0 or -3 become 1.
		/// </summary>
		static object CoerceAxisThickness(DependencyObject d, object value)
		{
			_ = (AxisRoundBase)d;
			int thickness = (int)value;
			if (thickness < 1)
			{
			    thickness = 1;
			}
			return thickness;
		}

		/// <summary>
		/// Clamps negative gaps to 0.0; for example, -2.5 becomes 0.
		/// </summary>
		static object CoerceLabelTicksGap(DependencyObject d, object value)
		{
			_ = (AxisRoundBase)d;
			double gap = (double)value;
			if (gap < 0.0)
			{
				gap = 0.0;
			}
			return gap;
		}
		
		/// <summary>
		/// Raises counts below 1 to 1.
		/// </summary>
		static object CoerceMajorDivCount(DependencyObject d, object value)
		{
			int divCount = (int)value;
			if (divCount < 1)
			{
				return 1;
			}
			return divCount;
		}

		/// <summary>
		/// Raises counts below 2 to 2, matching ValidateAngularDivCount.
		/// </summary>
		static object CoerceAngularAxisMajorDivCount(DependencyObject d, object value)
		{
			int divCount = (int)value;
			if (divCount < 2)
			{
				return 2;
			}
			return divCount;
		}
		#endregion

		#region SetDependencyPropertyMethods

		/// <summary>
		/// The margin shrinks the usable diameter in mucyy. A change therefore marks mucya and the
		/// circle dirty and asks the view to refresh through mtyjv.
		/// </summary>
		private bool SetMarginOuter(int margin)
		{
			if (m_iMarginOuter == margin)
			{
				return false;
			}
			m_iMarginOuter = margin;
			mucya = true;
			mucyc = true;
			if (m_ViewBase != null)
			{
				m_ViewBase.mtyjv();
			}
			return true;
		}

		/// <summary>
		/// Disposes the old title only when a different one arrives, then attaches the new one
		/// through muegn. Null leaves the axis without a title.
		/// </summary>
		private void SetTitle(RoundAxisTitle title)
		{
			if (m_title != null && m_title != title)
			{
				m_title.Dispose();
			}
			m_title = title;
			if (m_title != null)
			{
				m_title.muegn(this);
			}
		}

		/// <summary>
		/// Same replace, dispose and attach sequence as SetTitle, applied to the units title.
		/// </summary>
		private void SetUnits(RoundAxisTitle units)
		{
			if (m_units != null && m_units != units)
			{
				m_units.Dispose();
			}
			m_units = units;
			if (m_units != null)
			{
				m_units.muegn(this);
			}
		}

		/// <summary>
		/// Null is not kept here. CreateScaleNib makes a default nib, and its SetCurrentValue
		/// re-enters OnScaleNibsChanged, which stops at the equality check.
		/// </summary>
		private void SetScaleNib(AxisDragNib scaleNib)
		{
			if (m_scaleNib != null && m_scaleNib != scaleNib)
			{
				m_scaleNib.Dispose();
			}
			m_scaleNib = scaleNib;
			if (m_scaleNib != null)
			{
				m_scaleNib.muegn(this);
				return;
			}
			CreateScaleNib();
		}

		/// <summary>
		/// For null, a default is created by CreateGridOptionsAngular, which publishes it itself.
		/// Otherwise the given options are stored and attached to this axis.
		/// </summary>
		private void SetGridAngular(GridOptionsAngular gridOptions)
		{
			if (m_gridOptionsAngular != null && m_gridOptionsAngular != gridOptions)
			{
				m_gridOptionsAngular.Dispose();
			}
			if (gridOptions == null)
			{
				CreateGridOptionsAngular();
				return;
			}
			m_gridOptionsAngular = gridOptions;
			if (m_gridOptionsAngular != null)
			{
				m_gridOptionsAngular.muegn(this);
			}
		}

		/// <summary>
		/// Tick placement changes the space reserved in mucyy, so the view is refreshed and the
		/// circle marked dirty.
		/// </summary>
		private bool SetTickMarkLocation(RoundGridTickmarkLocation location)
		{
			if (m_tickMarkLocation != location)
			{
				m_tickMarkLocation = location;
				if (m_ViewBase != null)
				{
					m_ViewBase.mtyjv();
				}
				mucyc = true;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Stores the thickness, refreshes the view and marks the circle dirty. Returns false when
		/// nothing changed.
		/// </summary>
		private bool SetAxisThickness(int thickness)
		{
			if (m_iAxisThickness == thickness)
			{
				return false;
			}
			m_iAxisThickness = thickness;
			if (m_ViewBase != null)
			{
				m_ViewBase.mtyjv();
			}
			mucyc = true;

			return true;
		}
		#endregion

		#region Cursor handling
		
		/// <summary>
		/// Maps the interaction state to a cursor. muczt leaves the current cursor untouched. muczu
		/// shows the circular drag cursor. muczv and muczw show the nib drag cursor only when mouse
		/// scaling is allowed.
		/// </summary>
		public override void SetProperCursor()
		{
			switch (mtxcg)
			{
				case conas.mttov:
					SetChartCursor(MouseCursors.Default);
					break;
				case conas.muczt:
					break;
				case conas.muczw:
					if (m_bAllowMouseScaling)
					{
						SetChartCursor(m_cursorNibScaleDrag);
					}
					break;
				case conas.muczu:
					SetChartCursor(m_cursorCircDrag);
					break;
				case conas.muczv:
					if (m_bAllowMouseScaling)
					{
						SetChartCursor(m_cursorNibScaleDrag);
					}
					break;
				default: 
					break;
			}
		}
		#endregion Cursor handling

		#region Properties

		/// <summary>
		/// Gets angular axis rendered angle. This is a dependency property.
		/// </summary>
		[Description("Angular axis rendered angle.")]
		[Browsable(false)]
		public double AngularAxisRenderedAngle
		{
			// Value in degrees, set through AngularAxisRenderedAngleKey by muczs.
			get
			{
				return (double)GetValue(AngularAxisRenderedAngleProperty);
			}
		}
		/// <summary>
		/// Gets amplitude axis rendered angle. This is a dependency property.
		/// </summary>
		[Description("Amplitude axis rendered angle.")]
		[Browsable(false)]
		public double AmplitudeAxisRenderedAngle
		{
			get
			{
				return (double)GetValue(AmplitudeAxisRenderedAngleProperty);
			}
		}
		/// <summary>
		/// Read-only properties can be set only by code holding the key, so the keys stay internal
		/// and the public properties have getters only.
		/// </summary>
		internal static readonly DependencyPropertyKey AngularAxisRenderedAngleKey =
		DependencyProperty.RegisterReadOnly("AngularAxisRenderedAngle", typeof(double), typeof(AxisRoundBase), new PropertyMetadata( 0.0));
		public static readonly DependencyProperty AngularAxisRenderedAngleProperty = AngularAxisRenderedAngleKey.DependencyProperty;

		internal static readonly DependencyPropertyKey AmplitudeAxisRenderedAngleKey =
		DependencyProperty.RegisterReadOnly("AmplitudeAxisRenderedAngle", typeof(double), typeof(AxisRoundBase), new PropertyMetadata( 0.0));
		public static readonly DependencyProperty AmplitudeAxisRenderedAngleProperty = AmplitudeAxisRenderedAngleKey.DependencyProperty;
		
		/// <summary>
		/// Setting a different center marks mucya and mucyc so the circle is rebuilt at the new
		/// place. Setting an equal point does nothing.
		/// </summary>
		internal PointFloat muczq
		{
			get
			{
				return mucym;
			}
			set
			{
				if (value != mucym)
				{
					mucym = value;
					mucya = true;
					mucyc = true;
				}
			}
		}
		#endregion

		#region Other methods

		/// <summary>
		/// When limitToView is set, both bounds are capped by the view's mtyiw. For example, min
		/// 10, max 200 and a limit of 150 give 10 and 150. Without the flag the inputs pass through
		/// unchanged.
		/// </summary>
		internal void mucyw(out double minResult, out double maxResult, double minValue, double maxValue, bool limitToView)
		{
			if (limitToView)
			{
				var maxPerpendicularAngleDistance = m_ViewBase.mtyiw;
				maxResult = Math.Min(maxValue, maxPerpendicularAngleDistance);
				minResult = Math.Min(minValue, maxPerpendicularAngleDistance);
			}
			else
			{
				maxResult = maxValue;
				minResult = minValue;
			}
		}

		/// <summary>
		/// Because | binds tighter than &amp;&amp;, the rebuild runs when the circle is visible and
		/// either mucyc is set, no circle exists, or the view's zoom scale is dirty; force skips
		/// all of these checks. With no view, zoom is treated as dirty.
		/// </summary>
		internal void mucyx(bool force = false)
		{
			bool zoomScaleDirty = true;
			if (m_ViewBase != null)
			{
				zoomScaleDirty = m_ViewBase.m_bZoomScaleDirty;
			}
			if ((m_bAngularAxisCircleVisible && (mucyc || mucyf == null) | zoomScaleDirty) || force)
			{
				double radius = mucyh / 2.0;
				PointFloat[] pointFloatArr = null;
				RectangleRD bounds;
				bounds = default(RectangleRD);
				double miAxislineWidth = m_iAxisThickness;
				// Draws a full turn from 0 to 2π radians at radius mucyh/2 plus the axis
				// thickness, so diameter 400 and thickness 4 give 204. The result is stored in
				// mucyf.
				mtqcj.m_rd.mudxx(mucym, 0.0, 6.2831853071795862, 0.0, 0.0, radius + miAxislineWidth, mucsd, mucsd, m_iAxisThickness, ref pointFloatArr, ref bounds, ref mucyf);
				mucyc = false;
			}
		}

		/// <summary>
		/// The setter ignores equal values. Otherwise it stores radians, publishes degrees (π/2
		/// gives 90), marks the layout and grid dirty, and raises AmplitudeAxisAngleChanged through
		/// mucza.
		/// </summary>
		internal double muczr
		{
			get
			{
				return m_dAmplitudeAxisRenderedAngleRad;
			}
			set
			{
				if (value == m_dAmplitudeAxisRenderedAngleRad)
				{
					return;
				}

				m_dAmplitudeAxisRenderedAngleRad = value;
				this.SetValue(AmplitudeAxisRenderedAngleKey, m_dAmplitudeAxisRenderedAngleRad.RadToDeg());
				mucya = true;
				mucyb = true;
				mucza();
			}
		}

		/// <summary>
		/// The setter ignores equal values. Otherwise it stores radians, publishes degrees, marks
		/// the circle and grid dirty, and raises AngularAxisAngleChanged through muczb.
		/// </summary>
		internal double muczs
		{
			get
			{
				return m_dAngularAxisRenderedAngleRad;
			}
			set
			{
				if (value == m_dAngularAxisRenderedAngleRad)
				{
					return;
				}
				m_dAngularAxisRenderedAngleRad = value;
				this.SetValue(AngularAxisRenderedAngleKey, m_dAngularAxisRenderedAngleRad.RadToDeg());
				this.mucyc = true;
				this.mucyb = true;
				muczb();
			}
		}

		/// <summary>
		/// With useDIP, x and y are first adjusted through mtwmo. A hit is either inside the drag
		/// ring (mucze) or inside the rotated rectangle mucyj (muczd).
		/// </summary>
		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			if (useDIP)
			{
				mtwmo(ref x, ref y);
			}

			return mucze(x, y) || muczd(x, y);
		}

		/// <summary>
		/// Returns the diameter left for plotting. For example, 400 minus 2×(5+4) gives 382. With
		/// Outside ticks, a label height of 14 and mueld of 0, that becomes 354. If the circle is
		/// hidden, 4 is added back, giving 358. Without a renderer, only the margin and thickness
		/// are removed.
		/// </summary>
		internal double mucyy(double diameter)
		{
			diameter -= ((m_iMarginOuter + m_iAxisThickness) * 2.0);
			if (mtqcj == default(LanneRen))
			{
				return diameter;
			}
			// The label box is measured once and reused while its Height stays nonzero. With no
			// font or measuring function it stays empty, so it is measured again on the next call.
			if (mtsnr.Height == 0f)
			{
				if (m_labelsFont != default(global::jjkol) && mtqcj.m_rd != null && mtqcj.mtuvd != null)
				{
					mtsnr = mtqcj.mtuvd("paTu", m_labelsFont);
				}
				else
				{
					mtsnr = default(RectangleRD);
				}
			}
			if (m_tickMarkLocation == RoundGridTickmarkLocation.Outside)
			{
				diameter -= ((mtsnr.Height + mueld()) * 2.0);
			}
			if (!m_bAngularAxisCircleVisible)
			{
				diameter += m_iAxisThickness;
			}
			return diameter;
		}

		internal abstract PointFloat muelb(BorderedFilledTitle title);

		/// <summary>
		/// Extra per-side space for outside labels, added to the label height in mucyy. It is zero
		/// unless a derived class overrides it.
		/// </summary>
		internal virtual int mueld()
		{
			return 0;
		}

		/// <summary>
		/// Changes from AxisTickStyle sources gain flag bit 0x2 before forwarding. A change from
		/// the grid options disposes the grid line and marks the grid for rebuild.
		/// </summary>
		internal override void muegl(object sender, object source, uint flags, string propertyName)
		{
			if (source is AxisTickStyle)
			{
				flags |= 0x2u;
			}
			if (source == m_gridOptionsAngular)
			{
				mucyb = true;
				if (mucyd != null)
				{
					mucyd.Dispose();
				}
				mucyd = null;
			}
			base.muegl(this, source, flags, propertyName);
		}

		#region Transformation

		public abstract PointFloat ValueToCoord(IPointRound value, bool useDIP = true);

		/// <summary>
		/// Rotates point about center by angle radians counterclockwise on screen. Y is flipped to
		/// a y-up frame and back, because screen Y grows downward. For example, center (0,0), point
		/// (10,0) and angle π/2 give (0,-10), directly above the center.
		/// </summary>
		internal static void mucyq(PointFloat center, ref PointFloat point, double angle)
		{
			var dx = (float) (point.X - center.X);
			var dy = (float) (center.Y - point.Y);
			var rotatedX = (float) (dx * Math.Cos(angle) - dy * Math.Sin(angle));
			var rotatedY = (float) (dx * Math.Sin(angle) + dy * Math.Cos(angle));
			point.X = center.X + rotatedX;
			point.Y = center.Y - rotatedY;
		}

		/// <summary>
		/// Same rotation as the ref overload, applied to a copy that is returned.
		/// </summary>
		internal static PointFloat mucyq(PointFloat center, PointFloat point, double angle)
		{
			float X = (float)(point.X - center.X);
			var dy = (float) (center.Y - point.Y);
			var rotatedX = (float) (X * Math.Cos(angle) - dy * Math.Sin(angle));
			var rotatedY = (float)(X * Math.Sin(angle) + dy * Math.Cos(angle));
			point.X = center.X + rotatedX;
			point.Y = center.Y - rotatedY;
			return point;
		}
		#endregion Transformation		

		/// <summary>
		/// Supplies the tick and label settings that RebuildAngularGrid reads once at its start.
		/// </summary>
		internal abstract conau muelc();

		protected abstract void SetGridDivCount(int NewCount);

		/// <summary>
		/// Requires mtqcj and m_labelsFont to be set; stores the measured height of a sample string
		/// in mucxz.
		/// </summary>
		internal void mucyz()
		{
			mucxz = (int)mtqcj.mtuvd("py", m_labelsFont).Height;
		}

		/// <summary>
		/// The angle comes from the dependency property, so handlers receive degrees, not the
		/// radians held in the field.
		/// </summary>
		internal void mucza()
		{
			if (this.AmplitudeAxisAngleChanged != null)
			{
				this.AmplitudeAxisAngleChanged(this, new AngleChangedEventArgs { Angle = AmplitudeAxisRenderedAngle, Axis = this });
			}
		}

		internal void muczb()
		{
			if (this.AngularAxisAngleChanged != null)
			{
				this.AngularAxisAngleChanged(this, new AngleChangedEventArgs { Angle = AngularAxisRenderedAngle, Axis = this });
			}
		}

		/// <summary>
		/// Rotates both the nib center and the mouse position by the negative nib angle around
		/// mucym. This turns the test into an axis-aligned box check against nibRect's width and
		/// height, centered at nibRect.X,Y.
		/// </summary>
		internal bool muczc(RectangleRD nibRect, UserInteractiveDeviceEventArgs args)
		{
			var dAngleScaleNib = m_dAngleScaleNib;
			PointFloat pointFloat = new PointFloat(nibRect.X, nibRect.Y);
			mucyq(mucym, ref pointFloat, -dAngleScaleNib);
			float mouseX = m_iMouseX;
			float mouseY = m_iMouseY;
			PointFloat pointFloat2 = new PointFloat(mouseX, mouseY);
			mucyq(mucym, ref pointFloat2, -dAngleScaleNib);
			mouseX = pointFloat2.X;
			mouseY = pointFloat2.Y;
			float halfWidth = nibRect.Width / 2f;
			float halfHeight = nibRect.Height / 2f;
			return pointFloat.X - halfWidth <= mouseX && mouseX <= pointFloat.X + halfWidth && (pointFloat.Y - halfHeight <= mouseY && mouseY <= pointFloat.Y + halfHeight);
		}

		/// <summary>
		/// Same unrotate-then-box test as muczc, using the amplitude axis angle and mucyj. It
		/// allows 2 extra pixels above and below.
		/// </summary>
		internal bool muczd(int x, int y)
		{
			var pointFloat = new PointFloat(mucyj.X, mucyj.Y);
			mucyq(mucym, ref pointFloat, -m_dAmplitudeAxisRenderedAngleRad);

			float pointX = x;
			float pointY = y;
			var pointFloat2 = new PointFloat(pointX, pointY);
			mucyq(mucym, ref pointFloat2, -m_dAmplitudeAxisRenderedAngleRad);
			pointX = pointFloat2.X;
			pointY = pointFloat2.Y;
			float halfWidth = mucyj.Width / 2f;
			float halfHeight = mucyj.Height / 2f;
			return pointFloat.X - halfWidth <= pointX && pointX <= pointFloat.X + halfWidth && (pointFloat.Y - halfHeight - 2f <= pointY && pointY <= pointFloat.Y + halfHeight + 2f);
		}

		/// <summary>
		/// Ring test by distance from the center. For example, center (100,100), radii 104 to 126
		/// and point (210,100) give distance 110, which is a hit.
		/// </summary>
		internal bool mucze(int x, int y)
		{
			double dx = x - mucym.X;
			double dy = mucym.Y - y;
			var distance = Math.Sqrt(dx * dx + dy * dy);
			return m_iDrawRadiusInnerDragArea <= distance && distance <= m_iDrawRadiusOuterDragArea;
		}
		#endregion

		/// <summary>
		/// Without subscribers the args are left as they came, so the caller keeps its default text
		/// and rotation.
		/// </summary>
		protected void AngleToString(SupplyCustomAngleStringEventArgs args)
		{
			if (this.SupplyCustomAngleString != null)
			{
				this.SupplyCustomAngleString(this, args);
			}
		}

		#region Angular grid
		/// <summary>
		/// Rebuilds the angular divisions. It picks a division angle from the label width and
		/// settings, then builds grid spoke points, tick points and one label per division. It
		/// creates the tick and grid lines and sets the drag ring radii used for hit testing. The
		/// method needs a valid view, a labels font and a measurable renderer.
		/// </summary>
		protected void RebuildAngularGrid()
		{
			if (CheckIfInvalidRefAndComplain(this.m_ViewBase))
			{ return; }

			// Settings are read once; all later steps use this copy.
			conau gridSettings = muelc();
			// The previous grid and tick lines are released before new ones replace them.
			global::jjkrh.mttkg(mucyd);
			mucyd = null;
			global::jjkrh.mttkg(mucye);
			mucye = null;
			double diameter = mucyh;
			double radius = diameter / 2.0;
			int tickLength = gridSettings.mudad;

			// Margin between the circle and the view's extent on each side. For example, mtyiv 500
			// and diameter 400 give 50. It is used to shrink the view rectangle when labels are
			// kept inside.
			var dDimensionPerView = ((double) ((m_ViewBase != null) ? m_ViewBase.mtyiv: 0) - this.mucyh) / 2.0;
			float viewMargin = (float)dDimensionPerView;
			var mutFinalCos = 1.0;
			var font = m_labelsFont;
			// mtsnr is measured again with the labels font. Its width sets how many labels fit
			// around the circle.
			this.mtsnr = this.mtqcj.mtuvd("Gg", font);
			// With inside ticks, the drag ring runs from the radius inward by the thickness, the
			// tick length and the font's mtrvv, and the label count is based on that inner
			// circumference.
			if (m_tickMarkLocation == RoundGridTickmarkLocation.Inside)
			{
				this.m_iDrawRadiusOuterDragArea = (int)radius;
				this.m_iDrawRadiusInnerDragArea = (int)(radius - this.m_iAxisThickness - tickLength - m_labelsFont.mtrvv);
				
				mutFinalCos = this.m_iDrawRadiusInnerDragArea * 2 * Math.PI/ mtsnr.Width;
			}
			else if (m_tickMarkLocation == RoundGridTickmarkLocation.Outside)
			{
				// With outside ticks and radius 100, thickness 4, a tick of 6 and mtrvv 12: radius
				// becomes 104 when the circle is visible, and the drag ring spans 104 to 126.
				if (m_bAngularAxisCircleVisible)
				{
					radius += m_iAxisThickness;
				}
				this.m_iDrawRadiusInnerDragArea = (int)radius;
				this.m_iDrawRadiusOuterDragArea = (int)(radius + m_iAxisThickness + tickLength + m_labelsFont.mtrvv);

				mutFinalCos = m_iDrawRadiusOuterDragArea * 2 * Math.PI / mtsnr.Width;
			}
			// Continuing that example with a sample width of 20: 126×2π/20 ≈ 39.6 labels fit, so
			// the raw step is 2π/39.6 ≈ 0.159 radians.
			var angleStep = 2*Math.PI / mutFinalCos;
			var spacingFactor = 4;
			double divisionDegrees;

			// Automatic spacing: the raw step times 4 is 0.635 rad, about 36 degrees after
			// truncation and modulo 360. That falls in the 60 bucket, so divisions are 60 degrees.
			if (m_bAngularAxisAutoDivSpacing)
			{
				divisionDegrees = (int)MathRoutines.RadiansAsDegrees(angleStep * spacingFactor) % 360;
				if (divisionDegrees <= 2.0)
				{
					divisionDegrees = 2.0;
				}
				else if (divisionDegrees <= 5.0)
				{
					divisionDegrees = 5.0;
				}
				else if (divisionDegrees <= 10.0)
				{
					divisionDegrees = 10.0;
				}
				else if (divisionDegrees <= 30.0)
				{
					divisionDegrees = 30.0;
				}
				else if (divisionDegrees <= 60.0)
				{
					divisionDegrees = 60.0;
				}
				else if (divisionDegrees <= 90.0)
				{
					divisionDegrees = 90.0;
				}
				else if (divisionDegrees <= 120.0)
				{
					divisionDegrees = 120.0;
				}
				else
				{
					divisionDegrees = 180.0;
				}
			}
			else
			{
				// Manual spacing: the raw step times 2 gives 18 degrees minimum. 360/8 = 45 is
				// larger, so 45 is used; a count whose division is narrower than the minimum falls
				// back to the minimum.
				spacingFactor = 2;
				var minDivisionDegrees = (int)MathRoutines.RadiansAsDegrees(angleStep * spacingFactor) % 360;
				var countDivisionDegrees = 360.0/m_iAngularAxisMajorDivCount;
				if (countDivisionDegrees > minDivisionDegrees)
				{
					divisionDegrees = countDivisionDegrees;
				}
				else
				{
					divisionDegrees = minDivisionDegrees;
				}
			}
			angleStep = MathRoutines.DegreesAsRadians(divisionDegrees);
			// The division count is 360 divided by the chosen step, rounded. For example, 60 gives
			// 6, 45 gives 8, and 360/7 ≈ 51.4 degrees gives 7.
			mutFinalCos = (int)Math.Round(2*Math.PI/ angleStep);
			var finalCos = (int) mutFinalCos;

			// At least one division is kept.
			if (finalCos < 1)
			{
				finalCos = 1;
			}
			PointFloat[] tickPoints = null;
			if (gridSettings.mudaa)
			{
				// Two points per division. Tick points hold [circle point, tick end] pairs, and
				// grid points hold [inner point, circle point] pairs.
				tickPoints = new PointFloat[finalCos * 2];
			}
			PointFloat[] gridPoints = new PointFloat[finalCos * 2];
			// Labels measure angles from startAngle, so the first division is labelled 0.
			double startAngle = m_dAngularAxisRenderedAngleRad;
			var angle =  startAngle;

			if (m_bReversed)
			{
				angleStep = -angleStep;
			}
			var tickOuterRadius = radius;
			double labelRadius = radius;
			// The old labels are disposed before a new list is filled.
			if (mucyi != null)
			{
				mucyi.DisposeAllAndClear();
			}
			mucyi = new List<global::jjkoa>();
			var alignOffset = 0.0;
			Alignment enumLabelAlign = gridSettings.mudag;
			// Near gives -tickLength/2, Far gives tickLength/2, and Center or any other value
			// gives 0. With integer division a tick of 5 gives -2 or 2.
			if (enumLabelAlign != Alignment.Near)
			{
				if (enumLabelAlign != Alignment.Far)
				{
					if (enumLabelAlign == Alignment.Center)
					{
						alignOffset = 0.0;
					}
				}
				else
				{
					alignOffset = tickLength / 2;
				}
			}
			else
			{
				alignOffset = -tickLength / 2;
			}
			var direction = 0.0;

			// Outside shifts outward and Inside inward. For example, radius 104, tick 6 and Near
			// (-3) give ticks from 101 to 107.
			if (m_tickMarkLocation == RoundGridTickmarkLocation.Outside)
			{
				radius += alignOffset;
				tickOuterRadius += (tickLength + alignOffset);
				direction = 1.0;
			}
			else if (m_tickMarkLocation == RoundGridTickmarkLocation.Inside)
			{
				radius -= alignOffset;
				tickOuterRadius -= (tickLength + alignOffset);
				direction = -1.0;
			}
			// Label centers sit beyond the tick end by half the font's mtrvv plus the gap. For
			// example, 107 + (6 + 5) = 118 outward.
			labelRadius = tickOuterRadius + (m_labelsFont.mtrvv / 2f + m_dLabelTickGap) * direction;
			// Grid spokes start at the diameter times the settings fraction and end at the circle
			// radius.
			var gridInnerRadius = diameter * gridSettings.mudae;
			// The loop runs when ticks are requested or the grid is visible. Labels are produced
			// only inside it.
			if (gridSettings.mudaa || (m_gridOptionsAngular != null && m_gridOptionsAngular.m_bVisible))
			{
				var viewRect = m_ViewBase.mtxnc;
				bool labelVisible = true;
				for (int index = 0; index < finalCos; index++)
				{
					PointFloat pointFloat;
					pointFloat = new PointFloat();
					PointFloat pointFloat2;
					pointFloat2 = new PointFloat();
					var cos = (float)Math.Cos(angle);
					var sin = (float)Math.Sin(angle);
					pointFloat2.X = (float) (mucym.X + radius * cos);
					pointFloat2.Y = (float) (mucym.Y - radius * sin);
					if (gridSettings.mudaa)
					{
						tickPoints[index * 2] = pointFloat2;
					}
					gridPoints[index * 2 + 1] = pointFloat2;

					pointFloat2 = new PointFloat();

					pointFloat2.X = (float)(mucym.X + gridInnerRadius * cos);
					pointFloat2.Y = (float)(mucym.Y - gridInnerRadius * sin);
					gridPoints[index * 2] = pointFloat2;
					if (gridSettings.mudaa)
					{
						pointFloat2 = new PointFloat();
						pointFloat2.X = (float) (mucym.X + tickOuterRadius * cos);
						pointFloat2.Y = (float) (mucym.Y - tickOuterRadius * sin);
						tickPoints[index * 2 + 1] = pointFloat2;
					}
					if (m_bAngularLabelsVisible)
					{
						// The absolute difference keeps labels positive when the step is negated
						// for reversed axes. For example, the third division with 60 degree steps
						// is labelled 120.
						var labelValue = Math.Abs(startAngle - angle);
						var text = "";
						if (m_angularUnitDisplay == AngularUnits.Degrees)
						{
							text = MathRoutines.RadiansAsDegreesString(labelValue);
						}
						else if (m_angularUnitDisplay == AngularUnits.Gradians)
						{
							text = MathRoutines.RadiansAsGradsString(labelValue);
						}
						else if (m_angularUnitDisplay == AngularUnits.Radians)
						{
							text = MathRoutines.RadiansAsString(labelValue);
						}
						// Rotation is 270 plus the angle in degrees, modulo 360. Values strictly
						// between 90 and 270 are turned by 180. Angle 0 gives 270, π/2 gives 0,
						// and 3π/2 gives 180, which turns to 0.
						var labelRotation = (270.0 + angle.RadToDeg())%360.0;

						if (labelRotation > 90.0 && labelRotation < 270.0)
						{
							labelRotation += 180.0;
							labelRotation %= 360.0;
						}
						var useCustomLabelAngle = false;
						// With automatic formatting off, handlers receive the raw angle, the
						// default text and the rotation. They may replace the text and the label
						// angle.
						if (!m_bAutoFormatLabels)
						{
							var supplyCustomAngleStringEventArgs = new SupplyCustomAngleStringEventArgs();
							supplyCustomAngleStringEventArgs.Angle = labelValue;
							supplyCustomAngleStringEventArgs.AngleAsString = text;
							supplyCustomAngleStringEventArgs.LabelAngle = labelRotation;
							AngleToString(supplyCustomAngleStringEventArgs);
							text = supplyCustomAngleStringEventArgs.AngleAsString;
							// A handler's angle is taken only when it is not NaN and differs from
							// the computed rotation. Only then is the label radius computed again
							// below.
							useCustomLabelAngle = (!double.IsNaN(supplyCustomAngleStringEventArgs.LabelAngle) && labelRotation != supplyCustomAngleStringEventArgs.LabelAngle);
							if (useCustomLabelAngle)
							{
								labelRotation = supplyCustomAngleStringEventArgs.LabelAngle;
							}
						}
						var aMeasurementBox = mtqcj.mtuvd(text, font);
						var size = aMeasurementBox.Size;
						var rotatedBounds = mtqcj.m_rd.muefg(size, labelRotation, new PointFloat(0.5f, 0.5f), pointFloat);
						labelVisible = true;
						var labelInfo = labelRadius;
						// For a custom rotation, the label distance is computed from half the
						// measured box's vector length projected by the cosine of the angle
						// difference, plus the gap.
						if (useCustomLabelAngle)
						{
							var vectorOffsetAngleOrigin = aMeasurementBox.mttjm();

							var halfLength = vectorOffsetAngleOrigin.mtsbd() / 2.0;
							var angleRecSlopeRoundedSmulSpacerRad = (angle % Math.PI - Math.Abs(labelRotation.DegToRad()) - vectorOffsetAngleOrigin.Angle);
							var opposite = halfLength*Math.Abs(Math.Cos(angleRecSlopeRoundedSmulSpacerRad));
							labelInfo = tickOuterRadius + (opposite + m_dLabelTickGap) * direction;
						}
						// Label positions are truncated to whole pixels.
						pointFloat.X = (int) (mucym.X + labelInfo * cos);
						pointFloat.Y = (int) (mucym.Y - labelInfo * sin);
						// When the settings ask for it and a label's bounds do not fit the view
						// shrunk by viewMargin, the box is shrunk by the label size. A position
						// outside it is moved onto it, and the label is hidden if it then lies
						// within gridInnerRadius (squared distance against the squared radius).
						if (gridSettings.mudaf)
						{
							RectangleRD recCenterBox = viewRect.mttjd(viewMargin);
							if (!recCenterBox.mtsnh(rotatedBounds))
							{
								recCenterBox = new RectangleRD(recCenterBox.X + rotatedBounds.Width / 2f, recCenterBox.Y + rotatedBounds.Height / 2f, recCenterBox.Width - rotatedBounds.Width, recCenterBox.Height - rotatedBounds.Height);
								if (!recCenterBox.mtsnh(pointFloat))
								{
									pointFloat = recCenterBox.mttjx(mucym, pointFloat).mttjy(pointFloat);
									labelVisible = (pointFloat.mtsmx(mucym) > Math.Pow(gridInnerRadius, 2));
								}
							}
						}
						var textColor = m_gridOptionsAngular.mtupg;
						if (labelVisible)
						{
							var tic = new global::jjkoa(this, null, text, pointFloat, global::jjkrh.mttlb(font), textColor, global::jjkmq.mtsix, global::jjkmq.mtsix, labelRotation, ref aMeasurementBox);
							mucyi.Add(tic);
						}
					}
					angle += angleStep;
				} 
			}
			// The tick line is built from the paired tick points, with width and color from the
			// settings, and stored in mucye.
			if (gridSettings.mudaa)
			{
				var tickLineId = mtqcj.m_rd.mudwd(tickPoints, true, gridSettings.mudab, global::jjkmw.mtsiy, 1, global::jjkmx.mtrbe, gridSettings.mudac, global::jjkna.mtskj, true, false, true);
				var createdLineId = tickLineId;
				if (createdLineId == default(global::jjksk) && tickLineId != default(global::jjksk))
				{
					throw new ArgumentException("Unable to create LineId");
				}
				mucye = createdLineId;
			}
			// The grid line is built only for visible grid options, using their width, pattern,
			// pattern scale and render color.
			if (m_gridOptionsAngular != null && m_gridOptionsAngular.m_bVisible)
			{
				mucyd = mtqcj.m_rd.mudwd(gridPoints, true, (float) m_gridOptionsAngular.m_dLineWidth, m_gridOptionsAngular.m_enumPattern.mttmf(), m_gridOptionsAngular.m_iPatternScale, global::jjkmx.mtrbe, m_gridOptionsAngular.mtsnw.mtssf(), global::jjkna.mtskj, true, false, true);
			}
			// Clearing mucyb marks the grid as current until a setting or angle change sets it
			// again.
			mucyb = false;
		}
		#endregion
	}
}

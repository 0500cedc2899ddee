/*
 * Holds the state and behaviour shared by round chart axes: layout sizes, colours, titles, the
 * scale nib, and the angular grid, ticks and labels. Property setters store a value, set one or
 * more dirty flags and report the change through ExecPropertyChanged. Later passes then rebuild
 * only the stale render buffers: PosAngularTicks builds the axis circle and RebuildAngularGrid
 * builds grid spokes, tick lines and label items, each clearing its flag. Views set
 * m_dAxisDiameter, which CalcAxisDiameter helps size. Hit tests rotate the mouse point and target
 * back by the axis angle so a plain box test works.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting.Views.ViewRound;
using PointFloatRD = ElvaRo.RenderingDefinitions.PointFloat;

namespace ElvaRo.WinForms.Charting.Axes
{
	#region AxisRoundBase

	/// <summary>
	/// Base class for round axes.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Base class for round axes.")]
	public abstract class AxisRoundBase : HighlightingItemBase
	{
	    // Hooks that the subclasses override; the base does nothing.
	    protected virtual void SetGridDivCount(int iNew) { }
	    internal virtual int GetTickLineLengthPx() { return default; }
	    internal virtual int angpo() { return default; }
	    internal virtual bool InteractiveDeviceStateChanged(UserInteractiveDeviceEventArgs eventArgs, UserInteractiveDeviceEventType eventType, ElvaRo.Common.InternalEnums.PositionOverStatus overStatus, bool dontAllowCursorChange, bool bIsOutsideGraphArea, bool isCursorInsideResizingMargin) { return false; }

	    /// <summary>
	    /// When set, RebuildAngularGrid negates the angular step, so ticks and labels are laid out
	    /// in the opposite direction around the circle.
	    /// </summary>
	    internal bool m_bReversed;
	    #region CursorState

	    /// <summary>
	    /// Drives SetProperCursor; OverAxis leaves the current cursor unchanged.
	    /// </summary>
	    internal enum CursorState
	    {
	        None,
	        OverAxis,
	        OverCircle,
	        OverScaleNib,
	        DraggingScaleNib
	    }

	    #endregion

	    /// <summary>
	    /// Not serialized; OnDeserialized resets it to None.
	    /// </summary>
	    [NonSerialized] internal CursorState m_cursorState;

        #region MouseOverState

        internal enum MouseOverState
	    {
	        None,
	        Axis,
	        Circle,
	        ScaleNib,
	        Title,
	        ScaleNibMax
	    }

	    #endregion

	    /// <summary>
	    /// Serialized, unlike m_mouseOverStateCurrent below, which OnDeserialized resets to None.
	    /// </summary>
	    internal MouseOverState m_mouseOverState;
		[NonSerialized] internal MouseOverState m_mouseOverStateCurrent;
		/// <summary>
		/// Cached label text measurement. CalcAxisDiameter measures it only while its Height is
		/// zero, and RebuildAngularGrid overwrites it on every rebuild.
		/// </summary>
		[NonSerialized] internal RectangleRD m_rectLabelMeasure;
        internal ViewRoundBase m_ViewBase;

        #region labeltesting strings
        /// <summary>
        /// Sample text measured by the LabelsFont setter to obtain m_iLabelHeight.
        /// </summary>
        private const string csLabelsTestString="paTu";
        #endregion
        #region Structures
        /// <summary>
        /// Min range for axis
        /// </summary>
        protected const double cdMinRange = 1e-300;
        #endregion
        #region Members
        [NonSerialized]
		internal RectangleRD m_rectAxisBounds;
        /// <summary>
        /// Label height in pixels, set by UpdateLabelHeight and the LabelsFont setter. It stays 10
        /// until measured and returns to 10 after deserialization.
        /// </summary>
        [NonSerialized]
        internal int m_iLabelHeight = 10;
		[NonSerialized]
		internal RectangleRD m_rectLabelBounds;
		/// <summary>
		/// Render-side copy of m_axisColorUI, kept in step by DoSetAxisColor. It is not serialized
		/// and is rebuilt from the UI colour in OnDeserialized.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_axisColor = DefaultColors.PolarAxis.ColorToRD();
		internal Color m_axisColorUI;
		/// <summary>
		/// When false, RebuildAngularGrid raises SupplyCustomAngleString for each label so a
		/// handler can replace its text and rotation.
		/// </summary>
		internal bool m_bAutoFormatLabels = true;
		/// <summary>
		/// Subtracted twice (once per side) from the available size in CalcAxisDiameter; the
		/// AxisThickness setter keeps it at least 1.
		/// </summary>
		internal int m_iAxisThickness = 4;		
		internal ElvaRo.WinForms.Charting.Titles.RoundAxisTitle m_title;		
		internal ElvaRo.WinForms.Charting.Titles.RoundAxisTitle m_units;		
		/// <summary>
		/// Extra radial gap between the tick ends and the labels; the LabelTicksGap setter turns
		/// negative values into 0.
		/// </summary>
		internal double m_dLabelTickGap = 5;		
		internal bool m_bAngularLabelsVisible = true;
		internal bool m_bAllowMouseScaling = true;		
		/// <summary>
		/// 2D chart axis tick gap in 2D mode.
		/// </summary>
		internal const double d_dLabelTicksGapDefault2D = 5;
		internal double m_dMajorDivMagnitude = 1;		
		internal bool m_bAngularAxisCircleVisible = true;
		internal bool m_bAngularAxisAutoDivSpacing = true;
		/// <summary>
		/// Used only when auto div spacing is off: RebuildAngularGrid wants 360 / count degrees per
		/// major step. The setter keeps it at least 2.
		/// </summary>
		internal int m_iAngularAxisMajorDivCount = 8;
		internal bool m_bDiamAxisLineVisible = true;
		/// <summary>
		/// Mouse cursor for scale nib drag
		/// </summary>
		protected Cursor m_cursorNibScaleDrag = MouseCursors.SizeWE;
		/// <summary>
		/// Mouse cursor for axis drag
		/// </summary>
		protected Cursor m_cursorAxisDrag = MouseCursors.NoMoveHoriz;
        /// <summary>
        /// Mouse cursor for circle drag
        /// </summary>
        protected Cursor m_cursorCircDrag = MouseCursors.SizeAll;
		internal AxisDragNib m_scaleNib;
		/// <summary>
		/// Dirty flags: each is set when an input of its render buffer changes, and cleared by the
		/// pass that rebuilds that buffer. None of them is serialized, so OnDeserialized sets all
		/// of them again.
		/// </summary>
		[NonSerialized]
		internal bool m_bLayoutDirty = true;
		[NonSerialized]
		internal bool m_bIsAxisDrawDataDirty = true;
		[NonSerialized]
		internal bool m_bIsGridDrawDataDirty = true;
		[NonSerialized]
		internal bool m_bIsAngularAxisDrawDataDirty = true;

		/// <summary>
		/// Render buffers for the angular grid spokes, tick lines, axis circle and axis line;
		/// FreeDrawData releases them.
		/// </summary>
		[NonSerialized]
		internal ElvaRo.RenderingEngine.DrawData m_ddGridAngular;
		[NonSerialized]
		internal ElvaRo.RenderingEngine.DrawData m_ddAngularTicks;
		[NonSerialized]
		internal ElvaRo.RenderingEngine.DrawData m_circleBuffer;
		[NonSerialized]
		internal ElvaRo.RenderingEngine.DrawData m_ddAxis;
		internal int m_iGridDivCount = 5;
		/// <summary>
		/// Outside reserves label space in CalcAxisDiameter and draws ticks and labels beyond the
		/// circle; Inside draws them towards the centre.
		/// </summary>
		internal RoundGridTickmarkLocation m_tickMarkLocation;
		/// <summary>
		/// Axis diameter in pixels; PosAngularTicks and RebuildAngularGrid use half of it as the
		/// base radius.
		/// </summary>
		[NonSerialized]
		internal double m_dAxisDiameter;
		/// <summary>
		/// Grid diameter in pixels (where the views set it; the axis circle, grid and ticks read it as
		/// m_dAxisDiameter, one state).
		/// </summary>
		internal double m_dGridDiameterMax { get { return m_dAxisDiameter; } set { m_dAxisDiameter = value; } }
		internal int m_iMarginOuter = 5;		
		/// <summary>
		/// Selects the label number format in RebuildAngularGrid and the Units title text in the
		/// AngularUnitDisplay setter.
		/// </summary>
		internal AngularUnits m_angularUnitDisplay;
		/// <summary>
		/// Label items rebuilt on each RebuildAngularGrid call; the previous items are disposed
		/// first.
		/// </summary>
		[NonSerialized]
		internal List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> m_angularLabels;
		internal GridOptionsAngular m_gridOptionsAngular;
		internal bool m_bAntialiasing = true;

		/// <summary>
		/// Hit box for the amplitude axis line. IsPositionOverAxis treats its X,Y as the box
		/// centre, with half the width and height on each side.
		/// </summary>
		[NonSerialized] internal RectangleRD m_rectAxisLine;
		[NonSerialized]
		internal RectangleRD m_rectAmplitudeLabels;
		[NonSerialized]
		internal RectangleRD m_rectAmplitudeTitle;

		/// <summary>
		/// Rotation in radians that IsPositionOverScaleNib undoes before its box test.
		/// </summary>
		internal double m_dAngleScaleNib;
		// m_rectScaleNibMin/m_rectScaleNibMax under the names AxisPolar.CreateAngularAxis sets: the two scale-nib rectangles.
		[NonSerialized] internal RectangleRD m_scaleNibMinRect;
		[NonSerialized] internal RectangleRD m_scaleNibMaxRect;
		// The range-event gate, which the AxisPolarBase/AxisSmithBase range code tests and sets.
		internal bool m_bAllowRangeChangedEvent = true;
		/// <remarks>Internal.</remarks>
		internal PointFloatRD Center
		{
			get => m_drawCenter;
			set
			{
				// Assigning an equal point returns early, so no rebuild is triggered. A new centre
				// marks the axis and angular buffers dirty but leaves the grid flag as it is.
				if (value == m_drawCenter) return;	
				m_drawCenter=value;
				
				m_bIsAxisDrawDataDirty=true;
				m_bIsAngularAxisDrawDataDirty=true;
			}
		}
		/// <summary>
		/// Original vector length.
		/// </summary>
		protected double m_dOrigVectorLen;
		/// <summary>
		/// Inner and outer radii of the ring in which a press counts as a circle drag.
		/// RebuildAngularGrid sets them; IsPositionOverCircDrag tests them inclusively.
		/// </summary>
		internal int m_iDrawRadiusInnerDragArea;
		internal int m_iDrawRadiusOuterDragArea;
		[NonSerialized]
		internal PointFloatRD m_drawCenter;
		/// <summary>
		/// Rendered angles in radians; the public AmplitudeAxisRenderedAngle and
		/// AngularAxisRenderedAngle report them in degrees.
		/// </summary>
		internal double m_dAmplitudeAxisRenderedAngleRad;
		internal double m_dAngularAxisRenderedAngleRad;
		[NonSerialized]
		private static readonly GridVisibilityOrder s_gridVisibilityOrderDefault;
		[NonSerialized]
		private GridVisibilityOrder m_gridVisibilityOrder = s_gridVisibilityOrderDefault;
		/// <summary>
		/// Renderer-side font derived from m_labelsFontRef. It is not serialized and is rebuilt
		/// from m_labelsFontRef in OnDeserialized.
		/// </summary>
		[NonSerialized]
		internal SharedFont m_labelsFont;
	    internal Font m_labelsFontRef;

        #endregion

        #region Public Events

        /// <summary>
        /// The delegate to use for handlers that receive the SupplyCustomAngleString event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the SupplyCustomAngleString event.")]
        public delegate void SupplyCustomAngleStringEventHandler(object sender, SupplyCustomAngleStringEventArgs e);

        #region structure AngularRenderSettings
        /// <summary>
        /// Per-subclass drawing settings returned by GetAngularRenderingSettings and read once per
        /// RebuildAngularGrid call. GridLengthFactor times the axis diameter is the radius where
        /// grid spokes start. TickAlignment shifts ticks by half their length.
        /// </summary>
        internal struct AngularRenderSettings
        {
            public bool TicksVisible;
            public float TickLineWidth;
            public int TickColor;
            public int TickLength;
            public float GridLengthFactor;
            public bool ClampLabelsToView;
            public Alignment TickAlignment;
        }
        #endregion
        
        /// <summary>
        /// Event to format angle as a custom string.
        /// </summary>
        [Description("Event to format angle as a custom string.")]
        public event SupplyCustomAngleStringEventHandler SupplyCustomAngleString;

        /// <summary>
        /// This delegate is called whenever the amplitude axis is rotated.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Axis angle.</param>
        public delegate void AngleChangedEventHandler(object sender, AngleChangedEventArgs e);
        /// <summary>
        /// Called whenever the amplitude axis is rotated.
        /// </summary>
        public event AngleChangedEventHandler AmplitudeAxisAngleChanged;
        /// <summary>
        /// Called whenever the angular axis is rotated.
        /// </summary>
        public event AngleChangedEventHandler AngularAxisAngleChanged;
        
	    #endregion

        #region Construction and Destruction

        /// <summary>
        /// Construction
        /// </summary>
        /// <param name="owner"></param>
        protected AxisRoundBase(ViewRoundBase owner) : base(owner)
		{
		    // The view is stored before Construct runs, so overrides called from Construct can
		    // already see it.
		    m_ViewBase = owner;
			Construct();
		}
		/// <summary>
		/// Default construction
		/// </summary>
		protected AxisRoundBase()
		{
			// Without an owner, m_ViewBase stays null until ChangeParentChartNode attaches a view.
			Construct();
		}
		/// <summary>
		/// Construct during construction of this object.
		/// </summary>
		protected virtual void Construct()
		{
			// Field initializers have already run, so m_axisColor holds its default. The final
			// call converts it back, so m_axisColorUI carries the same colour.
			CreateLabelsFont();
			CreateTitle();
			CreateUnitsTitle();
			CreateScaleNib();
			CreateGridOptionsAngular();
			DoSetAxisColor(ChartExtensions.ToColor(m_axisColor));
		}
		/// <summary>
		/// Construct after deserialization of this object.
		/// </summary>
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			// Field initializers are not run for deserialized objects, so every non-serialized
			// cache is restored here by hand. All draw buffers are marked dirty so the first
			// render rebuilds them.
			m_bLayoutDirty = true;
			m_bIsAxisDrawDataDirty = true;
			m_bIsGridDrawDataDirty = true;
			m_bIsAngularAxisDrawDataDirty = true;
			m_iLabelHeight = 10;
			m_cursorState = CursorState.None;
			m_mouseOverStateCurrent = MouseOverState.None;
			m_rectAxisBounds = new RectangleRD();
			m_rectLabelBounds = new RectangleRD();
			m_rectLabelMeasure = new RectangleRD();
			m_drawCenter = new PointFloatRD();
			m_gridVisibilityOrder = s_gridVisibilityOrderDefault;
			m_dAxisDiameter = 0;
			m_angularLabels = null;
			m_rectAxisLine = new RectangleRD();
			m_rectAmplitudeLabels = new RectangleRD();
			m_rectAmplitudeTitle = new RectangleRD();
			m_drawCenter=new PointFloatRD();
			
			// Render colours are rebuilt from the serialized UI colours of the axis, units and
			// title, and the renderer font is rebuilt from the serialized Font.
			DoSetAxisColor(m_axisColorUI);
			m_units.m_color = ChartExtensions.ColorToRD(m_units.m_colorUI);
			m_title.m_color = ChartExtensions.ColorToRD(m_title.m_colorUI);
			m_gridVisibilityOrder = s_gridVisibilityOrderDefault;
			m_labelsFont=ChartExtensions.ToFontInfo(m_labelsFontRef);
		}
		/// <summary>
		/// Disposes this axis.
		/// </summary>
		protected override void Dispose(bool disposing)
		{			
			// Child objects and the font are disposed only on the disposing path. Their references
			// are cleared either way so nothing is reused after disposal.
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
				if (m_angularLabels != null)
				{
					ExtensionsClass.DisposeAllAndClear(m_angularLabels);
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
			m_angularLabels = null;
			m_gridOptionsAngular = null;
			m_units = null;
			m_title = null;
			m_labelsFontRef = null;
            m_labelsFont = null;
			
			m_ddAngularTicks = null;
		    m_ViewBase = null;

			base.Dispose(disposing);
		}
		// RadiusAsRelAmplitudeRange (UpdateRadius; Sector.cs:780 calls it with five arguments). The view's radius is ViewRoundBase.m_fScreenToUnitCircle
		// (m_fRadius).
		internal void RadiusAsRelAmplitudeRange(out double first, out double second, double firstValue, double secondValue, bool limitToView)
		{
			// Clamps both values to the view's m_fScreenToUnitCircle when limitToView is set. For
			// example, 0.5 and 1.3 with a limit of 1 give first 0.5 and second 1; otherwise both
			// pass through unchanged.
			if (limitToView)
			{
				var limit = m_ViewBase.m_fScreenToUnitCircle;
				second = Math.Min(secondValue, limit);
				first = Math.Min(firstValue, limit);
			}
			else
			{
				second = secondValue;
				first = firstValue;
			}
		}

		/// <summary>
		/// Frees the rendering buffers of this axis.
		/// </summary>
		internal virtual void FreeDrawData()
		{
			// Releases every render buffer and sets all three draw flags, so the next render pass
			// rebuilds them from scratch.
			ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddAxis);
			ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddGridAngular);
			ChartExtensions.SafeDispose(m_ddAngularTicks);
			ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_circleBuffer);
			m_bIsGridDrawDataDirty = true;
			m_bIsAngularAxisDrawDataDirty = true;
			m_bIsAxisDrawDataDirty = true;
			m_ddAngularTicks = null;
		}
		internal override bool ChangeParentChartNode(IChartNodeInt owner)
		{
			// The chart is captured before the base call so that a switch to a different chart can
			// be detected afterwards.
			LightningChart chartBefore = m_Chart;
			bool bChanged = base.ChangeParentChartNode(owner);
			bool bChartChanged = chartBefore != m_Chart;
			// Any non-null owner must be a ViewRoundBase; otherwise an ArgumentException is thrown
			// before any state changes here.
			if (owner != null)
			{
				ViewRoundBase view = owner as ViewRoundBase;
				if (view == null)
				{
					throw new ArgumentException(tcxcn.pwimw(49995));
				}
				m_ViewBase = view;
			}
			// Runs when the axis is detached (owner null) while still holding a view: the change
			// is reported and the view reference is dropped.
			if (m_ViewBase != owner)
			{
				bChanged = true;
				m_ViewBase = owner as ViewRoundBase;
				if (m_ViewBase != null)
				{
					Center = m_ViewBase.CenterPoint;
				}
			}
			// Buffers built for the previous chart are marked for rebuild.
			if (bChartChanged)
			{
				m_bIsGridDrawDataDirty = true;
				m_bIsAxisDrawDataDirty = true;
				m_bIsAngularAxisDrawDataDirty = true;
			}
			return bChanged;
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Create labels font during construction.
		/// </summary>
		protected abstract void CreateLabelsFont();

		internal abstract PointFloatRD GetTitlePosition(BorderedFilledTitle title);

		/// <summary>
		/// Converts a round value to coordinates.
		/// </summary>
		public abstract PointFloat ValueToCoord(IPointRound value, bool useDIP = true);

		internal abstract AngularRenderSettings GetAngularRenderingSettings();

		#endregion

		#region Rotation helpers
		/// <summary>
		/// Rotates point about center by angle radians, counterclockwise on screen; Y is flipped
		/// because screen Y grows downward. With center (0,0), point (10,0) and angle π/2: dx=10,
		/// dy=0, rotX=0, rotY=10, so the point becomes (0,-10), straight above the centre.
		/// </summary>
		internal static void RotatePoint(PointFloat center, ref PointFloat point, double angle)
		{
			float dx = point.X - center.X;
			float dy = center.Y - point.Y;
			float rotX = (float)(dx * Math.Cos(angle) - dy * Math.Sin(angle));
			float rotY = (float)(dx * Math.Sin(angle) + dy * Math.Cos(angle));
			point.X = center.X + rotX;
			point.Y = center.Y - rotY;
		}
		internal static void RotatePoint(PointFloatRD center, ref PointFloatRD point, double angle)
		{
			float dx = point.X - center.X;
			float dy = center.Y - point.Y;
			float rotX = (float)(dx * Math.Cos(angle) - dy * Math.Sin(angle));
			float rotY = (float)(dx * Math.Sin(angle) + dy * Math.Cos(angle));
			point.X = center.X + rotX;
			point.Y = center.Y - rotY;
		}
		/// <summary>
		/// Same math as RotatePoint, but returns the rotated point instead of updating a ref
		/// argument.
		/// </summary>
		internal static PointFloatRD GetRotatedPoint(PointFloatRD center, PointFloatRD point, double angle)
		{
			float dx = point.X - center.X;
			float dy = center.Y - point.Y;
			float rotX = (float)(dx * Math.Cos(angle) - dy * Math.Sin(angle));
			float rotY = (float)(dx * Math.Sin(angle) + dy * Math.Cos(angle));
			point.X = center.X + rotX;
			point.Y = center.Y - rotY;
			return point;
		}
		#endregion

		#region Methods for creating member objects.
		/// <summary>
		/// Replaces any existing title with the default "Axis" title placed at angle 0, halfway out
		/// radially and bottom-aligned.
		/// </summary>
		private void CreateTitle()
		{
			if (m_title != null)
			{
				m_title.Dispose();
			}
			m_title = new ElvaRo.WinForms.Charting.Titles.RoundAxisTitle(this);
			m_title.m_strTitleText = "Axis";
			m_title.m_dAngle = 0;
			ChartTools.AssignColorUI(ref m_title.m_colorUI, DefaultColors.AxisTitle, ref m_title.m_color);
			// The default title colour is combined with a translucent black through
			// CalculateGradient, and the result is stored as both the UI and the render colour.
			Color cl=ChartExtensions.ToColor(m_title.m_color.CalculateGradient(ColorRD.FromArgb(200, 0, 0, 0), 50));
			ChartTools.AssignColorUI(ref m_title.m_colorUI,cl, ref m_title.m_color);
			m_title.m_shadow.m_style = TextShadowStyle.Off;
			m_title.m_shadow.m_offset.m_iX = 1;
			m_title.m_shadow.m_offset.m_iY = 1;
			m_title.m_iRadialOffsetPercentage = 50;
			m_title.m_enumVertAlign = AlignmentVertical.Bottom;
		}
		private void CreateUnitsTitle()
		{
			if (m_units != null)
			{
				m_units.Dispose();
			}
			// The default units title sits at angle 90, at the full radius plus 25 pixels,
			// vertically centred.
			m_units = new ElvaRo.WinForms.Charting.Titles.RoundAxisTitle(this);
			m_units.m_strTitleText = "Units";
			m_units.m_dAngle = 90;
			ChartTools.AssignColor(ref m_units.m_color, ChartExtensions.ColorToRD(DefaultColors.PolarAxisUnits), ref m_units.m_colorUI);
			m_units.m_shadow.m_style = TextShadowStyle.Off;
			m_units.m_iRadialOffsetPercentage = 100;
			m_units.m_iRadialOffsetPixels = 25;
			m_units.m_enumVertAlign = AlignmentVertical.Center;
		}
		private void CreateScaleNib()
		{
			if (m_scaleNib != null)
			{
				m_scaleNib.Dispose();
			}
			m_scaleNib = new AxisDragNib(this);
			// The size the new nib created for itself is disposed and replaced with an 8 by 4 size
			// owned by the nib.
			if (m_scaleNib.m_size != null)
			{
                m_scaleNib.m_size.Dispose();
			}
			m_scaleNib.m_size = new SizeDoubleXY(this.m_scaleNib, 8, 4);
		}
		/// <summary>
		/// Create angular grid options.
		/// </summary>
		protected virtual void CreateGridOptionsAngular()
		{
			if (m_gridOptionsAngular != null)
			{
				m_gridOptionsAngular.Dispose();
			}
			m_gridOptionsAngular = new GridOptionsAngular(this);
			// Grid colour is the major tick colour with its alpha divided by 3, for example alpha
			// 255 becomes 85, so the grid is fainter than the ticks.
			Color cl = ChartExtensions.ToColor(ColorRD.FromArgb(DefaultColors.AxisMajorDivTick.A/3, DefaultColors.AxisMajorDivTick.R, DefaultColors.AxisMajorDivTick.G, DefaultColors.AxisMajorDivTick.B));
			ChartTools.AssignColorUI(ref m_gridOptionsAngular.m_colorUI, cl, ref m_gridOptionsAngular.m_color);
			m_gridOptionsAngular.m_enumPattern = LinePattern.Solid;
		}
		#endregion

		#region Methods for setting member values

		private void DoSetAxisColor(Color newVal)
		{
			m_axisColorUI = newVal;
			m_axisColor = ChartExtensions.ColorToRD(m_axisColorUI);
		}
		/// <summary>
		/// The old options are disposed only when a different object is assigned. A null value
		/// installs fresh default options instead of leaving the grid unset.
		/// </summary>
		private void DoSetGridAngular(GridOptionsAngular newVal)
		{
			if (m_gridOptionsAngular != null && m_gridOptionsAngular != newVal)
			{
				m_gridOptionsAngular.Dispose();
			}
			if (newVal == null)
			{
				CreateGridOptionsAngular();
				return;
			}			
			m_gridOptionsAngular = newVal;
			if (m_gridOptionsAngular != null)
			{
				m_gridOptionsAngular.ChangeParentChartNode(this);
			}
		}
		/// <summary>
		/// Unlike the grid options and scale nib setters, a null title is stored as null and no
		/// default is recreated.
		/// </summary>
		private void DoSetTitle(RoundAxisTitle newVal)
		{
			if (m_title != null && m_title != newVal)
			{
				m_title.Dispose();
			}			
			m_title = newVal;
			if (m_title != null)
			{
				m_title.ChangeParentChartNode(this);
			}
		}
		private void DoSetUnits(RoundAxisTitle newVal)
		{
			if (m_units != null && m_units != newVal)
			{
				m_units.Dispose();
			}
			m_units = newVal;
			if (m_units != null)
			{
				m_units.ChangeParentChartNode(this);
			}
		}
		/// <summary>
		/// Returns false for an unchanged value so MarginOuter skips the change notification. A new
		/// margin changes the available size, so the view's sizing is marked dirty.
		/// </summary>
		private bool DoMarginOuter(int val)
		{
			if (m_iMarginOuter == val)
			{
				return false;
			}
			m_iMarginOuter = val;
			m_bIsAxisDrawDataDirty = true;
			m_bIsAngularAxisDrawDataDirty = true;		
			if(m_ViewBase!=null)
                m_ViewBase.SetSizingDirty();
			return true;
		}
		/// <summary>
		/// A null value creates a default nib, so m_scaleNib is non-null afterwards.
		/// </summary>
		private void DoSetScaleNib(AxisDragNib newVal)
		{
			if (m_scaleNib != null && m_scaleNib != newVal)
			{
				m_scaleNib.Dispose();
			}
			m_scaleNib = newVal;
			if (m_scaleNib != null)
			{
				m_scaleNib.ChangeParentChartNode(this);
			}
			else
			{
				CreateScaleNib();
			}
		}
		// DiamAxisLineVisibleChanged (AxisSmithBase's RealAxisLineVisible registers it); InvalidateChart(1024u, null) is
		// ExecPropertyChanged(this, this, 0x400, null) here.
		internal static void DiamAxisLineVisibleChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			// Dependency-property callback; it does nothing when the value is unchanged, otherwise
			// it stores the value and reports it with flag 0x400.
			AxisRoundBase axisObj = (AxisRoundBase)dependencyObject;
			bool diamAxisLineVisible = (bool)e.NewValue;
			if (axisObj.m_bDiamAxisLineVisible == diamAxisLineVisible)
			{
				return;
			}
			axisObj.m_bDiamAxisLineVisible = diamAxisLineVisible;
			axisObj.ExecPropertyChanged(axisObj, axisObj, 0x00000400, null);
		}
		/// <summary>
		/// The view's sizing is marked dirty because Outside reserves label space in
		/// CalcAxisDiameter while Inside does not.
		/// </summary>
		private bool DoTickMarkLocation(RoundGridTickmarkLocation val)
		{
			if (m_tickMarkLocation != val)
			{
				m_tickMarkLocation = val;
			    if (m_ViewBase != null)
			    {
			        m_ViewBase.SetSizingDirty();
			    }
			    m_bIsAngularAxisDrawDataDirty = true;
				return true;
			}
			return false;
		}
		internal double AmplitudeAxisAngleRad
		{
			get => m_dAmplitudeAxisRenderedAngleRad;

		    set
			{
				// An equal value returns without raising the event. Otherwise the axis and grid
				// buffers are marked dirty and AmplitudeAxisAngleChanged is raised with the new
				// angle in degrees.
				if (value == m_dAmplitudeAxisRenderedAngleRad)
				{
					return;
				}				
				m_dAmplitudeAxisRenderedAngleRad = value;				
				m_bIsAxisDrawDataDirty = true;
				m_bIsGridDrawDataDirty = true;
				UpdateAmplitudeAxisAngle();
			}
		}
		internal double AngularAxisAngleRad
		{
			get => m_dAngularAxisRenderedAngleRad;

		    set
			{
				// Same pattern as AmplitudeAxisAngleRad; RebuildAngularGrid starts its ticks and
				// labels at this angle.
				if (value == m_dAngularAxisRenderedAngleRad)
				{
					return;
				}				
				m_dAngularAxisRenderedAngleRad = value;				
				m_bIsAngularAxisDrawDataDirty = true;
				m_bIsGridDrawDataDirty = true;
				UpdateAngularAxisAngle();
			}
		}
		private bool DoAxisThickness(int val)
		{
			if (m_iAxisThickness == val)
			{
				return false;
			}
			m_iAxisThickness = val;			
			if(m_ViewBase!=null)
                m_ViewBase.SetSizingDirty();
			m_bIsAngularAxisDrawDataDirty = true;
			return true;
		}
		#endregion

		#region Mouse Hit Test And Events
		/// <summary>
		/// Set the cursor
		/// </summary>
		public override void SetProperCursor()
		{
			// OverScaleNib and DraggingScaleNib change the cursor only while mouse scaling is
			// allowed; in every other state except None the cursor is left as it is.
			switch (m_cursorState)
			{
				case CursorState.None:
					SetChartCursor(MouseCursors.Default);
					break;
				case CursorState.OverCircle:
				    SetChartCursor(m_cursorCircDrag);
					break;
				case CursorState.OverScaleNib:
					if (m_bAllowMouseScaling)
					{
						SetChartCursor(m_cursorNibScaleDrag);
					}
					break;
				case CursorState.DraggingScaleNib:
					if (m_bAllowMouseScaling)
					{
						SetChartCursor(m_cursorNibScaleDrag);
					}
					break;

                case CursorState.OverAxis:
                    break;
            }
		}

		/// <summary>
		/// Tests if the pixel at position x,y is over this object in the chart.
		/// </summary>		
		/// <param name="x">the x position to test</param>
		/// <param name="y">the y position to test</param>
		/// <param name="useDIP">The x and y positions are in device independent form.</param>
		/// <returns>True if position is over this object, false if not.</returns>
		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			// DIP coordinates are converted to pixels first because all hit geometry is in pixels.
			// The circle drag ring is tested before the axis line.
			if (useDIP)
	        {
	            UserInteractiveObject.DipToPixels(ref x, ref y);
	        }

	        return IsPositionOverCircDrag(x, y) || IsPositionOverAxis(x, y);
		}

		#endregion

		#region Support Methods

		internal double CalcAxisDiameter(double dSize)
		{
			// Margin and thickness are removed from both sides. Example: 400 - (5 + 4) * 2 = 382.
			// With Outside ticks, a label height of 12 and no extra space, 382 - 24 = 358. With
			// the circle hidden, 4 is added back, giving 362. Without a chart, only the first step
			// applies.
			dSize -= (m_iMarginOuter + m_iAxisThickness) * 2f;
			if (m_Chart == null)
			{
				return dSize;
			}
			// The label is measured once while the cached height is zero. If the font, renderer or
			// measuring delegate is absent, an empty rectangle is stored, so Outside subtracts
			// nothing and measuring is retried on the next call.
			if (m_rectLabelMeasure.Height == 0f)
			{
				if (m_labelsFont != null && m_Chart.m_rd != null && m_Chart.lmtgt != null)
				{
					m_rectLabelMeasure = m_Chart.lmtgt(tcxcn.pwimw(50070), m_labelsFont);
				}
				else
				{
					m_rectLabelMeasure = new RectangleRD();
				}
			}
			if (m_tickMarkLocation == RoundGridTickmarkLocation.Outside)
			{
				dSize -= (m_rectLabelMeasure.Height + GetLabelsExtraSpace()) * 2f;
			}
			if (!m_bAngularAxisCircleVisible)
			{
				dSize += m_iAxisThickness;
			}
			return dSize;
		}

		/// <summary>
		/// Base adds no space; subclasses can reserve more room around the labels.
		/// </summary>
		internal virtual int GetLabelsExtraSpace()
		{
			return 0;
		}

		internal override void ExecPropertyChanged(object sender, object changedObject, uint flags, string info)
		{
			// Tick style changes add flag bit 2. A change to the angular grid options drops its
			// buffer so it is rebuilt. The notification is forwarded with this as sender.
			if (changedObject is AxisTickStyle)
			{
				flags |= 2u;
			}
			if (changedObject == m_gridOptionsAngular)
			{
				m_bIsGridDrawDataDirty = true;
				if (m_ddGridAngular != null)
				{
					m_ddGridAngular.Dispose();
				}
				m_ddGridAngular = null;
			}
			base.ExecPropertyChanged(this, changedObject, flags, info);
		}

		internal void UpdateLabelHeight()
		{
			// Assumes m_Chart and its measuring delegate are present.
			m_iLabelHeight = (int)m_Chart.lmtgt(tcxcn.pwimw(50068), m_labelsFont).Height;
		}

        internal void PosAngularTicks(bool forceAngle = false)
        {
            var bTmpDirty = true;
            // Without a view, the zoom scale is treated as dirty, so a visible circle is rebuilt.
            if (m_ViewBase != null)
                bTmpDirty = m_ViewBase.m_bZoomScaleDirty;
            // The circle is rebuilt when it is visible and its flag is set, its buffer is missing
            // or the view's zoom scale changed. forceAngle rebuilds it even when the circle is
            // hidden.
            if ((m_bAngularAxisCircleVisible && ((m_bIsAngularAxisDrawDataDirty || m_circleBuffer == null) || bTmpDirty)) || forceAngle)
            {
                // The circle's radius is half the diameter plus the thickness; for a 358 diameter
                // and thickness 4 that is 183 pixels.
                double sizeX = m_dAxisDiameter / 2.0;
                PointFloatRD[] points = null;
                RectangleRD boundingBox = new RectangleRD();
                double r = m_iAxisThickness;
                m_Chart.m_rd.MakeCircleSectorDrawData(m_drawCenter, 0, Math.PI * 2, 0, 0, sizeX + r, m_axisColor, m_axisColor, m_iAxisThickness, ref points, ref boundingBox, ref m_circleBuffer);
                m_bIsAngularAxisDrawDataDirty = false;
            }
        }

        /// <summary>
        /// Raises the AmplitudeAxisAngleChanged event.
        /// </summary>
        /// <remarks>The angle value is a value of the Amplitude Axis rendered angle property that often differs from the axis AmplitudeAxisAngle property.</remarks>
        internal void UpdateAmplitudeAxisAngle()
		{
			// The event carries the rendered angle in degrees, not the radian field.
			if (this.AmplitudeAxisAngleChanged != null)
			{
				this.AmplitudeAxisAngleChanged(this, new AngleChangedEventArgs { Angle = this.AmplitudeAxisRenderedAngle, Axis = this });
			}
		}

        /// <summary>
        /// Raises the AngularAxisAngleChanged event.
        /// </summary>
        /// <remarks>The angle value is a value of the Angular Axis rendered angle property that often differs from the axis AngularAxisAngle property.</remarks>
        internal void UpdateAngularAxisAngle()
		{
			if (this.AngularAxisAngleChanged != null)
			{
				this.AngularAxisAngleChanged(this, new AngleChangedEventArgs { Angle = this.AngularAxisRenderedAngle, Axis = this });
			}
		}
		internal bool IsPositionOverScaleNib(RectangleRD rectOverObject, UserInteractiveDeviceEventArgs _)
        {
            // The nib rectangle's X,Y is its centre. The centre and the stored mouse position
            // (m_iMouseX, m_iMouseY) are both rotated by the negative nib angle, so the rotated
            // nib becomes an axis-aligned box.
            PointFloatRD overPointInRotationMatrix = new PointFloatRD(rectOverObject.X, rectOverObject.Y);
            RotatePoint(m_drawCenter, ref overPointInRotationMatrix, -m_dAngleScaleNib);
          
            float realMouseX = m_iMouseX;
            float realMouseY = m_iMouseY;
            PointFloatRD mousePt = new PointFloatRD(realMouseX, realMouseY);
            RotatePoint(m_drawCenter, ref mousePt, -m_dAngleScaleNib);	

            realMouseX = mousePt.X;
			realMouseY = mousePt.Y;

			float halfWidth = rectOverObject.Width / 2.0f;
			float halfHeight = rectOverObject.Height / 2.0f;

			if (overPointInRotationMatrix.X - halfWidth <= realMouseX && realMouseX <= overPointInRotationMatrix.X + halfWidth
				&& overPointInRotationMatrix.Y - halfHeight <= realMouseY && realMouseY <= overPointInRotationMatrix.Y + halfHeight)
			{
				return true;
			}

			return false;

		}
		internal bool IsPositionOverAxis(int x, int y)
		{
            // Same rotation trick as IsPositionOverScaleNib, but using the amplitude axis angle
            // and the axis line rectangle.
            PointFloatRD overPointInRotationMatrix = new PointFloatRD(m_rectAxisLine.X, m_rectAxisLine.Y);
            RotatePoint(m_drawCenter, ref overPointInRotationMatrix, -m_dAmplitudeAxisRenderedAngleRad);
          
            float realMouseX = x;
            float realMouseY = y;
            PointFloatRD mousePt = new PointFloatRD(realMouseX, realMouseY);
            RotatePoint(m_drawCenter, ref mousePt, -m_dAmplitudeAxisRenderedAngleRad);
            realMouseX = mousePt.X;
            realMouseY = mousePt.Y;

			float halfWidth = m_rectAxisLine.Width / 2.0f;
			float halfHeight = m_rectAxisLine.Height / 2.0f;

			// The vertical bounds are widened by 2 pixels each side, so a 4-pixel-high line
			// accepts points up to 4 pixels from its centre.
			if (overPointInRotationMatrix.X - halfWidth <= realMouseX 
				&& realMouseX <= overPointInRotationMatrix.X + halfWidth
				&& overPointInRotationMatrix.Y - halfHeight - 2 <= realMouseY 
				&& realMouseY <= overPointInRotationMatrix.Y + halfHeight + 2)
			{
				return true;
			}

			return false;
		}
		internal bool IsPositionOverCircDrag(int x, int y)
	    {
	        // Plain distance from the draw centre. Centre (100,100) and mouse (130,140) give 50,
	        // which is a hit when the inner radius ≤ 50 ≤ the outer radius.
	        double dDiffX = x - m_drawCenter.X;
	        double dDiffY = m_drawCenter.Y - y;
	        double dDiffVectLen = Math.Sqrt(dDiffX * dDiffX + dDiffY * dDiffY);
	        if (this.m_iDrawRadiusInnerDragArea <= dDiffVectLen &&
	            dDiffVectLen <= this.m_iDrawRadiusOuterDragArea)
	        {
	            return true;
	        }
	        return false;
	    }
        #endregion
        #region OnXXX
        /// <summary>
        /// Raise the SupplyCustomAngleString event.
        /// </summary>
        protected void AngleToString(SupplyCustomAngleStringEventArgs args)
        {
            // The handler can change AngleAsString and LabelAngle in args; RebuildAngularGrid
            // reads both back afterwards.
            if (SupplyCustomAngleString != null)
            {
                SupplyCustomAngleString(this, args);
            }
        }
        #endregion

        #region Properties
        /// <summary>
		/// Axis line color.
		/// </summary>
		[Description("Axis line color.")]
		[DefaultValue(typeof(Color), "Black")]
		public Color AxisColor
		{
			get =>  m_axisColorUI;
		    set
			{
				// The UI and render colours are updated together before the change is reported.
				DoSetAxisColor(value);
				ExecPropertyChanged(this,this,0x00000400,"");
			}
		}
		/// <summary>
		/// Outer margin around this axis.
		/// </summary>
		[Description("Outer margin around this axis.")]
        [DefaultValue(5)]
		public int MarginOuter
		{
			get =>  m_iMarginOuter;
		    set
			{
				// The notification is sent only when DoMarginOuter saw a new value.
				if (DoMarginOuter(value))
				{
					ExecPropertyChanged(this,this,0x00000400,null);				
				}
			}
		}
		/// <summary>
		/// Tick mark location.
		/// </summary>
		[Description("Tick mark location.")]
		[DefaultValue(RoundGridTickmarkLocation.Outside)]
		public RoundGridTickmarkLocation TickMarkLocation
		{
			set
			{
				if (DoTickMarkLocation(value))
				{
					ExecPropertyChanged(this,this,0, null);
				}
			}
			get => m_tickMarkLocation;
		}
		/// <summary>
		/// Displayed angular unit. Default is degrees.
		/// </summary>
		[Description("Displayed angular unit. Default is degrees.")]
		[DefaultValue(AngularUnits.Degrees)]
		public AngularUnits AngularUnitDisplay
		{
			get => m_angularUnitDisplay;
		    set
			{
				// Overwrites the Units title text with the unit symbol for the three listed units,
				// so any custom units text is replaced.
				m_angularUnitDisplay = value;
				if (m_angularUnitDisplay == AngularUnits.Degrees)
				{				
					m_units.m_strTitleText = "°";
				}
				else if (m_angularUnitDisplay == AngularUnits.Gradians)
				{
					m_units.m_strTitleText = "gon";
				}
				else if (m_angularUnitDisplay == AngularUnits.Radians)
				{
					m_units.m_strTitleText = "rad";
				}
				ExecPropertyChanged(this, this, 0x00000400, "");
			}
		}
		/// <summary>
		/// Angular grid options.
		/// </summary>
		[Description("Angular grid options.")]
		public GridOptionsAngular GridAngular
		{
			get => m_gridOptionsAngular;
		    set
			{
				// The grid buffer is marked dirty after replacement so the next rebuild uses the
				// new options.
				DoSetGridAngular(value);
				m_bIsGridDrawDataDirty = true;
				ExecPropertyChanged(this,this,0, "");
			}
		}
		
		/// <summary>
		/// Anti-aliased axis.
		/// </summary>
		[Description("Anti-aliased axis.")]
        [DefaultValue(true)]
		public bool AntiAliasing
		{
			get =>  m_bAntialiasing;
		    set
			{
				m_bAntialiasing=value;
				ExecPropertyChanged(this,this,0, "");
			}
		}
		
		/// <summary>
		/// Defines if axis is visible or not.
		/// </summary>
		[Description("Defines if axis is visible or not.")]
        [DefaultValue(true)]
		public bool Visible
		{
		    get => m_bVisible;
		    set
		    {
		        m_bVisible = value;
		        ExecPropertyChanged(this, this, 0x00000400, "");
		    }
        }
		/// <summary>
		/// Automatically format labels.
		/// </summary>
		[Description("Automatically format labels.")]
		[DefaultValue(true)]
		public bool AutoFormatLabels
		{
			get =>  m_bAutoFormatLabels;
		    set
			{
				m_bAutoFormatLabels = value;				
				ExecPropertyChanged(this,this,0x00000400, "");
			}
		}
		/// <summary>
		/// Axis title.
		/// </summary>
		[Description("Axis title.")]		
		public ElvaRo.WinForms.Charting.Titles.RoundAxisTitle Title
		{
			get => m_title;
		    set
			{
				DoSetTitle(value);
				ExecPropertyChanged(this,this,0x00000400, "");
			}
		}
		/// <summary>
		/// Axis units.
		/// </summary>
		[Description("Axis units.")]		
		public ElvaRo.WinForms.Charting.Titles.RoundAxisTitle Units
		{
			get => m_units;
		    set
			{
				DoSetUnits(value);
				ExecPropertyChanged(this,this,0x00000400, "");
			}
		}
		/// <summary>
		/// Thickness of the axis line.
		/// </summary>
		[Description("Thickness of the axis line.")]
		[DefaultValue(4)]
		public int AxisThickness
		{
			get => m_iAxisThickness;
		    set
			{
				// Values below 1 become 1, so 0 yields a 1-pixel axis.
				if (value < 1)
				{
					value = 1;
				}
				if (DoAxisThickness(value))
				{
					ExecPropertyChanged(this, this, 0, "");
				}
			}
		}
		/// <summary>
		/// Gap between labels and ticks in pixels.
		/// </summary>
		[Description("Gap between labels and ticks in pixels.")]
		[DefaultValue(5d)]
		public double LabelTicksGap
		{
			get =>  m_dLabelTickGap;
		    set
			{
				// Negative gaps are clamped to 0.
				if (value >= 0)
				{
					m_dLabelTickGap = value;					
				}
				else
				{
					m_dLabelTickGap = 0;					
				}
				ExecPropertyChanged(this, this, 0x00000400, "");
			}
		}
				
		/// <summary>
		/// Angular label visible.
		/// </summary>
		[Description("Angular label visible.")]
		[DefaultValue(true)]
		public bool AngularLabelsVisible
		{
			get =>  m_bAngularLabelsVisible;
		    set
			{
				m_bAngularLabelsVisible = value;				
				ExecPropertyChanged(this, this, 0x00000400, "");
			}
		}
		/// <summary>
		/// Enable axis min and max values adjustment by user.
		/// </summary>
		[Description("Enable axis min and max values adjustment by user.")]
		[DefaultValue(true)]
		public bool AllowScaling
		{
			get =>  m_bAllowMouseScaling;
		    set
			{
				m_bAllowMouseScaling = value;				
				ExecPropertyChanged(this, this, 0, "");
			}
		}
		/// <summary>
		/// Scale nib appearance.
		/// </summary>
		[Description("Scale nib appearance.")]
		public AxisDragNib ScaleNibs
		{
			get => m_scaleNib;
		    set
			{
				DoSetScaleNib(value);
				ExecPropertyChanged(this,this,0, "");
			}
		}
		/// <summary>
		/// Angular axis circle visible.
		/// </summary>
		[Description("Angular axis circle visible.")]
        [DefaultValue(true)]
		public bool AngularAxisCircleVisible
		{
			get =>  m_bAngularAxisCircleVisible;
		    set
			{
				m_bAngularAxisCircleVisible = value;				
				ExecPropertyChanged(this, this, 0x00000400, "");
			}
		}
		/// <summary>
		/// Angular axis major grid auto div spacing.
		/// </summary>
		[Description("Angular axis major grid auto div spacing.")]
        [DefaultValue(true)]
		public bool AngularAxisAutoDivSpacing
		{
			get =>  m_bAngularAxisAutoDivSpacing;
		    set
			{
				m_bAngularAxisAutoDivSpacing = value;				
				ExecPropertyChanged(this, this, 0x00000400, null);
			}
		}
		/// <summary>
		/// Angular axis major grid division count.
		/// </summary>
		[Description("Angular axis major grid division count.")]
		[DefaultValue(8)]
		public int AngularAxisMajorDivCount
		{
			get =>  m_iAngularAxisMajorDivCount;
		    set
			{
				// Values below 2 become 2; for example 1 gives 2 divisions, a desired step of 180
				// degrees.
				if (value < 2)
				{
					m_iAngularAxisMajorDivCount = 2;
				}
				else
				{
					m_iAngularAxisMajorDivCount = value;
				}
				ExecPropertyChanged(this, this, 0x00000400, null);
			}
		}
		/// <summary>
		/// Amplitude axis rendered angle.
		/// </summary>
		[Browsable(false),
		Description("Amplitude axis rendered angle.")]
		public double AmplitudeAxisRenderedAngle => ElvaRo.WinForms.Charting.Extensions.Extensions.RadToDeg(m_dAmplitudeAxisRenderedAngleRad);
        /// <summary>
        /// Angular axis rendered angle.
        /// </summary>
		[Browsable(false),
		Description("Angular axis rendered angle.")]
		public double AngularAxisRenderedAngle => ElvaRo.WinForms.Charting.Extensions.Extensions.RadToDeg(m_dAngularAxisRenderedAngleRad);

	    /// <summary>
		/// Labels font
		/// </summary>
		[Description("Labels font.")]
		public Font LabelsFont
		{
			get => m_labelsFontRef;
		    set
			{
				// The axis disposes the font it previously held when a different one is assigned,
				// so callers must not keep using the old font.
				if (m_labelsFontRef != null && m_labelsFontRef != value)
				{
					m_labelsFontRef.Dispose();
				}
				m_labelsFontRef = value;
                m_labelsFont = ChartExtensions.ToFontInfo(m_labelsFontRef);
				// If conversion yields no renderer font, for example for a null value,
				// CreateLabelsFont supplies a default.
				if (m_labelsFont == null)
				{
					CreateLabelsFont();
				}
				// The label height is remeasured only while attached to a parent with a measuring
				// delegate.
				if (m_Parent != null && m_Chart.lmtgt != null)
				{
					m_iLabelHeight = (int) m_Chart.lmtgt(ElvaRo.WinForms.Charting.Axes.AxisRoundBase.csLabelsTestString, m_labelsFont).Height;
				}
				ExecPropertyChanged(this, this, 0x00000400, "");
			}
		}
		/// <summary>
		/// Defines if the grid should be drawn behind or top of series information and axes.
		/// </summary>
		[Description("Defines if the grid should be drawn behind or top of series information and axes.")]
		public GridVisibilityOrder GridVisibilityOrder
		{
			get => m_gridVisibilityOrder;
		    set
			{
				m_gridVisibilityOrder = value;
				ExecPropertyChanged(this, this, 0, null);
			}
		}
		#endregion

		/// <summary>
		/// Rebuilds the angular grid, ticks and labels.
		/// </summary>
		protected void RebuildAngularGrid()
		{
            // Without a view, nothing is rebuilt and the old buffers are kept.
            if (CheckIfInvalidRefAndComplain(m_ViewBase)) return;
            AngularRenderSettings render = GetAngularRenderingSettings();

			// Existing grid and tick buffers are discarded; they are recreated below only for the
			// parts that are visible.
			ChartExtensions.SafeDispose(m_ddGridAngular);
			m_ddGridAngular = null;
			ChartExtensions.SafeDispose(m_ddAngularTicks);
			m_ddAngularTicks = null;
			double sizeX = m_dAxisDiameter;
			double sizeR = sizeX / 2.0;
			int thicknessInt = render.TickLength;

			// Half the difference between the view's circle diameter and the axis diameter; used
			// below to shrink the clamp rectangle for labels.
			float centerX = (float)(((m_ViewBase != null ? m_ViewBase.m_dCircleDiameter : 0) - m_dAxisDiameter) / 2);
			double circumference = 1;

			SharedFont labelsFont = m_labelsFont;
			// Sample label width used to decide how many labels fit around the ring.
			RectangleRD textRect = m_Chart.lmtgt(tcxcn.pwimw(50063), labelsFont);
			m_rectLabelMeasure = textRect;

			// Inside: the drag ring runs inward from the axis radius by the thickness, tick length
			// and font height. circumference counts sample-label widths around the inner ring.
			// Example: radius 179, thickness 4, tick 6, font 12 give inner radius 157; a 30-pixel
			// width gives 157·2π/30 ≈ 32.9.
			if (m_tickMarkLocation == RoundGridTickmarkLocation.Inside)
			{
				m_iDrawRadiusOuterDragArea = (int)sizeR;
				m_iDrawRadiusInnerDragArea = (int)(sizeR - m_iAxisThickness - thicknessInt - m_labelsFont.Height);
				circumference = m_iDrawRadiusInnerDragArea * 2f * Math.PI / textRect.Width;
			}
			else if (m_tickMarkLocation == RoundGridTickmarkLocation.Outside)
			{
				// Outside: a visible circle pushes the ring out by its thickness, and the label
				// count is taken on the outer ring.
				if (m_bAngularAxisCircleVisible)
				{
					sizeR += m_iAxisThickness;
				}
				m_iDrawRadiusInnerDragArea = (int)sizeR;
				m_iDrawRadiusOuterDragArea = (int)(sizeR + m_iAxisThickness + thicknessInt + m_labelsFont.Height);
				circumference = m_iDrawRadiusOuterDragArea * 2f * Math.PI / textRect.Width;
			}

			// Angle occupied by one sample label; 32.9 labels give about 0.191 rad (10.9°).
			double dStep0 = 2 * Math.PI / circumference;
			int iMinorTickDiv = 4;
			double dMajorSteps;
			if (m_bAngularAxisAutoDivSpacing)
			{
				// Four label widths in whole degrees, rounded up to the next step in the ladder 2,
				// 5, 10, 30, 60, 90, 120, 180. For example, 10.9° × 4 = 43 becomes 60.
				dMajorSteps = ((int)MathRoutines.RadiansAsDegrees(dStep0 * iMinorTickDiv) % 360);
				if (dMajorSteps <= 2)
				{
					dMajorSteps = 2;
				}
				else if (dMajorSteps <= 5)
				{
					dMajorSteps = 5;
				}
				else if (dMajorSteps <= 10)
				{
					dMajorSteps = 10;
				}
				else if (dMajorSteps <= 30)
				{
					dMajorSteps = 30;
				}
				else if (dMajorSteps <= 60)
				{
					dMajorSteps = 60;
				}
				else if (dMajorSteps <= 90)
				{
					dMajorSteps = 90;
				}
				else if (dMajorSteps <= 120)
				{
					dMajorSteps = 120;
				}
				else
				{
					dMajorSteps = 180;
				}
			}
			else
			{				
				// Manual spacing: the larger of 360 / count and two label widths. Count 8 wants
				// 45°, which beats 21° and is used.
				iMinorTickDiv = 2;
				int iMajorSep = (int)MathRoutines.RadiansAsDegrees(dStep0 * iMinorTickDiv) % 360;
				double dMajorDivDesired = 360.0 / m_iAngularAxisMajorDivCount;
				if (dMajorDivDesired > iMajorSep)
				{
					dMajorSteps = dMajorDivDesired;
				}
				else
				{
					dMajorSteps = iMajorSep;
				}
			}


			dStep0 = MathRoutines.DegreesAsRadians(dMajorSteps);
			// Number of major divisions, round(360 / step): a 60° step gives 6 and a 45° step
			// gives 8. It is kept at least 1.
			circumference = (int)Math.Round(2 * Math.PI / dStep0);
			if (circumference < 1)
			{
				circumference = 1;
			}
			PointFloatRD[] ptfBuffForCircle = null;
			// Two points per division, one segment each: ptfBuffForCircle takes tick segments and
			// ptfBuffForTicks takes grid spokes.
			if (render.TicksVisible)
			{
				ptfBuffForCircle = new PointFloatRD[(int)circumference * 2];
			}
			PointFloatRD[] ptfBuffForTicks = new PointFloatRD[(int)circumference * 2];
			// Ticks start at the angular axis angle. Labels show each division's distance from
			// this start, so the first label is always zero.
			double dAngularAxisAngle0 = AngularAxisAngleRad;
			double dAngularAxisAngle1 = dAngularAxisAngle0;
			if (m_bReversed)
			{
				dStep0 = -dStep0;
			}
			double dDiam1X = sizeR;
			double dDiam2X = sizeR;

			if (m_angularLabels != null)
			{
				ExtensionsClass.DisposeAllAndClear(m_angularLabels);
			}
			m_angularLabels = new List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
			double dGapOffset = 0;
			// Near shifts ticks inward by half their length and Far outward; integer division
			// turns a 7-pixel tick into a shift of 3.
			switch (render.TickAlignment)
			{
				case Alignment.Near:
					dGapOffset = -(thicknessInt) / 2;
					break;
				case Alignment.Far:
					dGapOffset = (thicknessInt) / 2;
					break;
				case Alignment.Center:
					dGapOffset = 0;
					break;
			}
			double dInOutOffset = 0;
			// Outside ticks run from the radius plus the shift to the radius plus the tick length
			// plus the shift. Inside mirrors this toward the centre. dInOutOffset gives the
			// direction for placing labels.
			if (m_tickMarkLocation == RoundGridTickmarkLocation.Outside)
			{
				dDiam1X += dGapOffset;
				dDiam2X = dDiam2X + thicknessInt + dGapOffset;
				dInOutOffset = 1;
			}
			else if (m_tickMarkLocation == RoundGridTickmarkLocation.Inside)
			{
				dDiam1X -= dGapOffset;
				dDiam2X = dDiam2X - thicknessInt - dGapOffset;
				dInOutOffset = -1;
			}

			// Labels sit beyond the tick end by half the font height plus the gap. For example, a
			// tick end at 189 with font 12 and gap 5 puts labels at 200, or at 178 for Inside.
			double dDiam3X = dDiam2X + (m_labelsFont.Height / 2f + m_dLabelTickGap) * dInOutOffset;

			// Spokes start this far from the centre, a fraction of the full diameter, and end at
			// the tick start radius.
			double dDotlen = (sizeX * render.GridLengthFactor);

			// Labels are produced inside this loop, so when both the ticks and the grid are hidden
			// no labels are built either.
			if (render.TicksVisible || (m_gridOptionsAngular != null && m_gridOptionsAngular.m_bVisible))
			{
				RectangleRD viewRect = m_ViewBase.MarginsRect;

			    bool bTmp = true;
				for (int i = 0; i < circumference; i++)
				{
					PointFloatRD pt;
					pt = new PointFloatRD();
					PointFloatRD pt1;
					pt1 = new PointFloatRD();
					// Screen Y is subtracted because it grows downward, so angles increase
					// counterclockwise.
					float fCos = (float)Math.Cos(dAngularAxisAngle1);
					float fSin = (float)Math.Sin(dAngularAxisAngle1);
					pt1.X = (float)(m_drawCenter.X + dDiam1X * fCos);
					pt1.Y = (float)(m_drawCenter.Y - dDiam1X * fSin);
					if (render.TicksVisible)
					{
						ptfBuffForCircle[i * 2] = pt1;
					}
					ptfBuffForTicks[i * 2 + 1] = pt1;
					pt1 = new PointFloatRD();
					pt1.X = (float)(m_drawCenter.X + dDotlen * fCos);
					pt1.Y = (float)(m_drawCenter.Y - dDotlen * fSin);
					ptfBuffForTicks[i * 2] = pt1;
					if (render.TicksVisible)
					{
						pt1 = new PointFloatRD();
						pt1.X = (float)(m_drawCenter.X + dDiam2X * fCos);
						pt1.Y = (float)(m_drawCenter.Y - dDiam2X * fSin);
						ptfBuffForCircle[i * 2 + 1] = pt1;
					}
					if (m_bAngularLabelsVisible)
					{
						// Absolute offset from the start angle, so labels stay non-negative when
						// the step is reversed.
						double dAngle = Math.Abs(dAngularAxisAngle0 - dAngularAxisAngle1);
						string strLabel = "";
						if (m_angularUnitDisplay == AngularUnits.Degrees)
						{
							strLabel = MathRoutines.RadiansAsDegreesString(dAngle);
						}
						else if (m_angularUnitDisplay == AngularUnits.Gradians)
						{
							strLabel = MathRoutines.RadiansAsGradsString(dAngle);
						}
						else if (m_angularUnitDisplay == AngularUnits.Radians)
						{
							strLabel = MathRoutines.RadiansAsString(dAngle);
						}

                        // Text rotation is the division angle plus 270, modulo 360. Angles
                        // strictly between 90 and 270 are turned by 180, keeping the result in
                        // 0–90 or 270–360. For example, a division at 200° gives 110, which
                        // becomes 290.
                        double dAngleTextDegrees =
                            (270 + ElvaRo.WinForms.Charting.Extensions.Extensions.RadToDeg(dAngularAxisAngle1))%360;
                        if (dAngleTextDegrees > 90 && dAngleTextDegrees < 270)
						{
							dAngleTextDegrees += 180;
							dAngleTextDegrees = dAngleTextDegrees % 360;
						}
						
						bool bCustomAngle = false;
						
					    // With auto formatting off, the handler may replace the text. A rotation
					    // that is NaN or unchanged keeps the computed placement; any other value
					    // switches to the custom-angle placement below.
					    if (!m_bAutoFormatLabels)
						{
							SupplyCustomAngleStringEventArgs e = new SupplyCustomAngleStringEventArgs();
							e.Angle = dAngle;
							e.AngleAsString = strLabel;
							e.LabelAngle = dAngleTextDegrees;
							this.AngleToString(e);
							strLabel = e.AngleAsString;
							bCustomAngle = !double.IsNaN(e.LabelAngle) && e.LabelAngle != dAngleTextDegrees;
							
							if (bCustomAngle)
							{
							    dAngleTextDegrees = e.LabelAngle;
							}
							
						}

						RectangleRD textRectSingle = m_Chart.lmtgt(strLabel, labelsFont);
						ElvaRo.RenderingDefinitions.SizeFloat textSize = textRectSingle.Size;
						RectangleRD textBounds = m_Chart.m_rd.CalcRotatedRectBoundsRect(textSize, dAngleTextDegrees, new PointFloatRD(0.5f, 0.5f), pt);
						bTmp = true;

						double	dDistanceFromAxisCenter = dDiam3X;
						
						// For custom rotations, the label distance is measured from the tick end.
						// Half the text diagonal is scaled by |cos| of the angle between the text
						// and the radius, plus the gap, so the rotated text clears the ticks.
						if (bCustomAngle)
						{
							PointFloatRD pointHalfSize = ChartExtensions.SizeAsPoint(textRectSingle);
							double dTextHeightHalf = pointHalfSize.Length() / 2.0;
							
							double dAngleRelative = dAngularAxisAngle1%Math.PI - Math.Abs(ElvaRo.WinForms.Charting.Extensions.Extensions.DegToRad(dAngleTextDegrees)) - pointHalfSize.Angle;
							
							double dAdditionalDistance = dTextHeightHalf* Math.Abs(Math.Cos(dAngleRelative));
							
							dDistanceFromAxisCenter = dDiam2X + (dAdditionalDistance+ m_dLabelTickGap)*dInOutOffset;
						}
						
						// Label anchors are truncated to whole pixels.
						pt.X = (int)(m_drawCenter.X + dDistanceFromAxisCenter*fCos);
						pt.Y = (int)(m_drawCenter.Y - dDistanceFromAxisCenter*fSin);

						// When the label bounds leave the view's margins rectangle, shrunk by
						// centerX, the rectangle is shrunk again by the text size. An anchor
						// outside it is moved to the nearest point where the centre-to-anchor line
						// crosses it. The label is dropped if that point lies within the spoke
						// start radius.
						if (render.ClampLabelsToView)
						{
							RectangleRD clampRect = ChartExtensions.Deflate(viewRect, centerX);
								
							if (!clampRect.Contains(textBounds))
							{
								clampRect=new RectangleRD(clampRect.X+textBounds.Width/2.0f,clampRect.Y+textBounds.Height/2.0f,
									clampRect.Width-textBounds.Width, clampRect.Height-textBounds.Height);
								
								if (!clampRect.Contains(pt))
								{
									pt = ChartExtensions.Nearest(ChartExtensions.GetIntersections(clampRect, m_drawCenter, pt), pt);
									bTmp = pt.SquaredDistance(m_drawCenter) > Math.Pow(dDotlen, 2);
								}
							}

						}
						
			 			ColorRD col = m_gridOptionsAngular.m_colLabelColor;
						if (bTmp)
						{
							// Each label gets its own cloned font, so disposing the label items
							// leaves m_labelsFont intact.
							ElvaRo.RenderingDefinitions.BatchTextDrawItem surfText = new ElvaRo.RenderingDefinitions.BatchTextDrawItem(this, null, strLabel, pt, ChartExtensions.CloneFont(labelsFont), col, ElvaRo.RenderingDefinitions.Alignment.Center, ElvaRo.RenderingDefinitions.Alignment.Center, dAngleTextDegrees, ref textRectSingle);
							m_angularLabels.Add(surfText);
						}
					}
					dAngularAxisAngle1 += dStep0;
				}
			}
			// Tick segments become one line buffer in the subclass's tick width and colour.
			if (render.TicksVisible)
			{
				ElvaRo.RenderingEngine.DrawData _1 = m_Chart.m_rd.MakeLineDrawData(ptfBuffForCircle, true, render.TickLineWidth, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None, render.TickColor, ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, true, false);
				ElvaRo.RenderingEngine.DrawData pHandleBackup = _1;
				if (pHandleBackup == null && _1 != null)
				{
					throw new ArgumentException("setTempHandleTo temporaty handle");
				}
				m_ddAngularTicks = pHandleBackup;
			}
			// Grid spokes are drawn with the grid options' width, pattern, pattern scale and
			// colour.
			if (m_gridOptionsAngular != null && m_gridOptionsAngular.m_bVisible)
			{
				m_ddGridAngular = m_Chart.m_rd.MakeLineDrawData(ptfBuffForTicks, true,
					(float)m_gridOptionsAngular.m_dLineWidth,
					(ElvaRo.RenderingDefinitions.LinePattern)m_gridOptionsAngular.m_enumPattern,
					m_gridOptionsAngular.m_iPatternScale,
					ElvaRo.RenderingDefinitions.LineAntialias.None,
					m_gridOptionsAngular.m_color.ToArgb(),
					ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, true, false);
			}
			// Only the grid flag is cleared here; the angular axis flag is cleared by
			// PosAngularTicks.
			m_bIsGridDrawDataDirty = false;
		}
	}
	#endregion
}

/*
 * Implements a chart scroll bar whose double Value is clamped to the range from Minimum to Maximum
 * and is driven by pointer clicks, dragging, the wheel, a repeat timer and arrow or page keys.
 * Initialize builds the default sub-objects, and each setter disposes the object it replaces and
 * re-parents the new one to this node. IsPositionOver records which part the pointer is over.
 * ProcessUserInteraction then acts as a state machine on that hover part and the current scroll
 * action. Each action computes a target, raises Scroll through RaiseScroll, keeps any value the
 * handler set, and applies it with SetValue, which raises ValueChanged. A WinForms timer replays a
 * primary-button press at the stored point to give auto-repeat, and KeyStateChanged handles keys
 * only after a click has set the focus flag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting;
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Vertical/Horizontal scroll bar base. Users inherit from this class to create scroll bar objects.
	/// <br/>Scroll bar interacts with the parent chart. Mouse scroll wheel can be used to adjust the value at runtime.
	/// <br/>Scroll bar can also automatically handle cursor key presses.
	/// <br/>Values use unsigned 64-bit integer value range.
	/// </summary>
	[Description("Vertical/Horizontal scroll bar. Values use unsigned 64-bit integer value range.")]
	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class ScrollBarBase : DraggableObject
	{
		/// <summary>
		/// Smallest thumb length in pixels used when locating the thumb for a background click, so
		/// a tiny thumb still has a clickable middle; dragging and the drawn thumb length use the
		/// unclamped proportional length instead.
		/// </summary>
		internal const int ScrollThumbMinLength = 10;

		#region constructor, destructor

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner.</param>
		public ScrollBarBase(LightningChart owner) :
			base(owner)
		{
			// Every constructor runs the same Initialize, so each instance starts with its own
			// fresh set of default sub-objects.
			Initialize();
		}
		/// <summary>
		/// Variant for an owner that is any chart node, not only the chart itself.
		/// </summary>
		internal ScrollBarBase(IChartNode owner)
			: base(owner)
		{
			Initialize();
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		public ScrollBarBase()
			: base()
		{
			// Note! This constructor is required for cloning
			Initialize();
		}

		/// <summary>
		/// Creates the repeat timer and every default sub-object in turn; each Initialize helper
		/// first disposes any object already in its field, so calling this again replaces the
		/// objects rather than leaking them.
		/// </summary>
		void Initialize()
		{
			InitializeTimer();
			InitializeBackgroundFill();
			InitializeButtonOptions();
			InitializeScrollThumbOptions();
			InitializeBorder();
			InitializeLineStyle();
			InitializeOffset();
			InitializeSize();
		}
		/// <summary>
		/// Default size of 4 by 4, owned by this node; any existing size object is disposed first.
		/// </summary>
		void InitializeSize()
		{
			if (m_size != null)
				m_size.Dispose();

			m_size = new SizeDoubleXY(this, 4, 4);
		}

		/// <summary>
		/// The equality check keeps the old object alive when the same instance is assigned again,
		/// so reassigning a property to itself never disposes the object that is being kept.
		/// </summary>
		void SetSize(SizeDoubleXY value)
		{
			if (m_size != null && m_size != value)
				m_size.Dispose();

			m_size = value;

			if (m_size != null)
				m_size.ChangeParentChartNode(this);
			else
			{
				// A null size is only replaced with defaults in design-time mode; otherwise the
				// field stays null.
				if (m_designTimeMode) InitializeSize();
			}
		}

		/// <summary>
		/// Default background is a plain color fill; the gradient color and the 90-degree direction
		/// are stored only for when the style is switched to a gradient.
		/// </summary>
		void InitializeBackgroundFill()
		{
			if (m_backgroundFill != null)
				m_backgroundFill.Dispose();
			m_backgroundFill = new Fill(this);
			m_backgroundFill.m_enumStyle = RectFillStyle.ColorOnly;
			
			// AssignColor receives both the rendering color field and its UI counterpart;
			// InitializeAfterDeserialization later rebuilds the rendering colors from those UI
			// fields, so the two must stay paired.
			ChartTools.AssignColor(ref m_backgroundFill.m_color, ChartExtensions.ColorToRD(DefaultColors.ScrollBar_BackgroundFill_Color), ref m_backgroundFill.m_colorUI);
			ChartTools.AssignColor(ref m_backgroundFill.m_colorGradient, ChartExtensions.ColorToRD(DefaultColors.ScrollBar_BackgroundFill_GradientColor), ref m_backgroundFill.m_colorGradientUI);
			m_backgroundFill.m_dGradientDirection = 90;
		}
		/// <summary>
		/// Default border is an outer two-pixel frame using the two default border colors.
		/// </summary>
		void InitializeBorder()
		{
			if (m_border != null)
				m_border.Dispose();
			m_border = new Border(this);
			ChartTools.AssignColor(ref m_border.m_color1, ChartExtensions.ColorToRD(DefaultColors.ScrollBar_Border_Color1), ref m_border.m_color1UI);
			ChartTools.AssignColor(ref m_border.m_color2, ChartExtensions.ColorToRD(DefaultColors.ScrollBar_Border_Color2), ref m_border.m_color2UI);
			m_border.m_dWidth = 2;
			m_border.m_style = BorderType.Outer;
		}
		/// <summary>
		/// This line style draws the keyboard-focus rectangle exposed as KeyControlFocus: a
		/// one-pixel black dotted line without antialiasing and with mitered joints.
		/// </summary>
		void InitializeLineStyle()
		{
			if (m_lineStyle != null)
				m_lineStyle.Dispose();
			m_lineStyle = new LineStyle(this);
			m_lineStyle.m_dWidth = 1;
			m_lineStyle.m_iPatternScale = 1;
			ChartTools.AssignColor(ref m_lineStyle.natja, ColorRD.Black, ref m_lineStyle.m_colorUI);
			m_lineStyle.m_enumAntiAliasing = LineAntialias.None;
			m_lineStyle.natjn = ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;
			m_lineStyle.m_enumPattern = LinePattern.Dot;
		}
		/// <summary>
		/// Offset defaults to zero in both directions and is owned by this node.
		/// </summary>
		void InitializeOffset()
		{
			if (m_offset != null)
				m_offset.Dispose();
			m_offset = new PointIntXY(this, 0, 0);
		}

		/// <summary>
		/// Unhooks the handler from any previous timer before replacing it, so an old timer can no
		/// longer call m_timer_Tick. The 300 ms interval is the first-repeat delay; each tick
		/// switches it to RepeatIntervalMs.
		/// </summary>
		void InitializeTimer()
		{
			if (m_timer != null) m_timer.Tick -= new EventHandler(m_timer_Tick);
            m_timer = new Timer();
            m_timer.Interval = 300;
            m_timer.Tick += new EventHandler(m_timer_Tick);
		}

		/// <summary>
		/// Same replace rule as SetSize: dispose the old object only when it differs from the new
		/// one, re-parent the new one, and rebuild defaults for null only in design-time mode.
		/// </summary>
		void SetButtonOptions(ScrollButtonOptions value)
		{
			if (m_buttonOptions != null && m_buttonOptions != value) m_buttonOptions.Dispose();
			m_buttonOptions = value;
			if (m_buttonOptions != null) m_buttonOptions.ChangeParentChartNode(this);
			else
			{
				if (m_designTimeMode) InitializeButtonOptions();
			}
		}
		/// <summary>
		/// Same replace rule for the thumb options.
		/// </summary>
		void SetScrollThumbOptions(ScrollThumbOptions value)
		{
            if (m_scrollThumbOptions != null && m_scrollThumbOptions != value) m_scrollThumbOptions.Dispose();
			m_scrollThumbOptions = value;
			if (m_scrollThumbOptions != null) m_scrollThumbOptions.ChangeParentChartNode(this);
			else
			{ 
				if (m_designTimeMode) InitializeScrollThumbOptions();
			}
		}
		/// <summary>
		/// Default button look: shape border and both fill colors, icon colors, and an icon border
		/// width of zero so no icon outline is drawn.
		/// </summary>
		void InitializeButtonOptions()
		{
			if (m_buttonOptions != null) m_buttonOptions.Dispose();
			m_buttonOptions = new ScrollButtonOptions(this);
			ChartTools.AssignColor(ref m_buttonOptions.m_buttonShape.m_colorBorder, ChartExtensions.ColorToRD(DefaultColors.ScrollBar_ButtonOptions_BorderColor), ref m_buttonOptions.m_buttonShape.m_colorBorderUI);
			ChartTools.AssignColor(ref m_buttonOptions.m_buttonShape.m_color1, ChartExtensions.ColorToRD(DefaultColors.ScrollBar_ButtonOptions_Color1), ref m_buttonOptions.m_buttonShape.m_color1UI);
			ChartTools.AssignColor(ref m_buttonOptions.m_buttonShape.m_color2, ChartExtensions.ColorToRD(DefaultColors.ScrollBar_ButtonOptions_Color2), ref m_buttonOptions.m_buttonShape.m_color2UI);
			ChartTools.AssignColor(ref m_buttonOptions.m_symbol.m_color1, ChartExtensions.ColorToRD(DefaultColors.ScrollBar_ButtonOptions_Icon_Color1), ref m_buttonOptions.m_symbol.m_color1UI);
			ChartTools.AssignColor(ref m_buttonOptions.m_symbol.m_color2, ChartExtensions.ColorToRD(DefaultColors.ScrollBar_ButtonOptions_Icon_Color2), ref m_buttonOptions.m_symbol.m_color2UI);
            ChartTools.AssignColor(ref m_buttonOptions.m_symbol.m_colorBorder, ChartExtensions.ColorToRD(DefaultColors.ScrollBar_ButtonOptions_Icon_BorderColor), ref m_buttonOptions.m_symbol.m_colorBorderUI);
            m_buttonOptions.m_symbol.m_dBorderWidth = 0;
		}

		/// <summary>
		/// The thumb defaults to a rectangular button style with its own border and two fill
		/// colors.
		/// </summary>
		void InitializeScrollThumbOptions()
		{
			if (m_scrollThumbOptions != null) m_scrollThumbOptions.Dispose();
			m_scrollThumbOptions = new ScrollThumbOptions(this);
			m_scrollThumbOptions.m_style = ScrollButtonStyle.Rectangle;
			ChartTools.AssignColor(ref m_scrollThumbOptions.m_buttonShape.m_colorBorder, ChartExtensions.ColorToRD(DefaultColors.ScrollBar_ScrollThumbOptions_BorderColor), ref m_scrollThumbOptions.m_buttonShape.m_colorBorderUI);
			ChartTools.AssignColor(ref m_scrollThumbOptions.m_buttonShape.m_color1, ChartExtensions.ColorToRD(DefaultColors.ScrollBar_ScrollThumbOptions_Color1), ref m_scrollThumbOptions.m_buttonShape.m_color1UI);
			ChartTools.AssignColor(ref m_scrollThumbOptions.m_buttonShape.m_color2, ChartExtensions.ColorToRD(DefaultColors.ScrollBar_ScrollThumbOptions_Color2), ref m_scrollThumbOptions.m_buttonShape.m_color2UI);
		}

		/// <summary>
		/// Unlike the other setters, this one returns at once when the same instance is assigned,
		/// so neither dispose nor re-parenting happens in that case.
		/// </summary>
		void SetBackgroundFill(Fill value)
		{
			if (m_backgroundFill == value) return;
			if (m_backgroundFill != null) m_backgroundFill.Dispose();
			m_backgroundFill = value;
			if (m_backgroundFill != null) m_backgroundFill.ChangeParentChartNode(this);
			else
			{
				if (m_designTimeMode) InitializeBackgroundFill();
			}
		}
		/// <summary>
		/// Replaces the focus-rectangle line style using the same dispose and re-parent rule.
		/// </summary>
		void SetLineStyle(LineStyle value)
		{
			if (m_lineStyle != null && m_lineStyle != value) m_lineStyle.Dispose();
			m_lineStyle = value;
			if (m_lineStyle != null) m_lineStyle.ChangeParentChartNode(this);
			else
			{
				if (m_designTimeMode) InitializeLineStyle();
			}
		}
		/// <summary>
		/// Replaces the offset using the same dispose and re-parent rule.
		/// </summary>
		void SetOffset(PointIntXY value)
		{
			if (m_offset != null && m_offset != value) m_offset.Dispose();
			m_offset = value;
			if (m_offset != null) m_offset.ChangeParentChartNode(this);
			else
			{
				if (m_designTimeMode) InitializeOffset();
			}
		}
		/// <summary>
		/// Replaces the border using the same dispose and re-parent rule.
		/// </summary>
		void SetBorder(Border value)
		{
			if (m_border != null && m_border != value) m_border.Dispose();
			m_border = value;
			if (m_border != null) m_border.ChangeParentChartNode(this);
			else
			{ 
				if (m_designTimeMode) InitializeBorder();
			}
		}
		

		#endregion


		#region Dispose, Reset, Busy

		/// <summary>
		/// Disposes all resources allocated by this object. Object becomes invalid.
		/// </summary>
		/// <param name="disposing">Has Dispose() been called.</param>
		protected override void Dispose(bool disposing)
		{
			// Owned sub-objects, the tracking points and the timer are released only on an
			// explicit Dispose; the timer is stopped and unhooked first so no tick can arrive
			// while the object is being torn down.
			if (disposing)
			{
				if (m_backgroundFill != null)
					m_backgroundFill.Dispose();
                if (m_scrollThumbOptions != null)
                    m_scrollThumbOptions.Dispose();
                if (m_buttonOptions != null)
                    m_buttonOptions.Dispose();
                if (m_timer != null)
                {
                    m_timer.Stop();
                    m_timer.Tick -= new EventHandler(m_timer_Tick);
                    m_timer.Dispose();
                }
				if (m_border != null)
					m_border.Dispose();
				if (m_lineStyle != null)
					m_lineStyle.Dispose();
				if (m_offset != null)
					m_offset.Dispose();
				if (m_pointFXYMouseDown != null)
					m_pointFXYMouseDown.Dispose();
				if (m_pointFXYScrollBoxMouseOffset != null)
					m_pointFXYScrollBoxMouseOffset.Dispose();
				if (m_size != null)
					m_size.Dispose();
				// Reset also drops the cached draw data and the fill brushes.
				Reset();
			}
			// References are cleared on both the disposing and the finalizer path, so any later
			// access through them fails as null rather than reaching a disposed object.
			rdoLabel_Up = null; rdoLabel_Down = null; rdoModel = null;
			rdoModelQuality = null; rdoImage_BackgroundFill = null; rdoMesh = null;
			m_border = null;
            m_scrollThumbOptions = null;
            m_buttonOptions = null;
			m_lineStyle = null;
			m_offset = null;
			m_backgroundFill = null;
            m_timer = null;
			m_pointFXYMouseDown = null;
			m_pointFXYScrollBoxMouseOffset = null;
			m_size = null;
			base.Dispose(disposing);
		}
		/// <summary>
		/// Drops every cached draw object so the renderer builds them again on the next draw.
		/// IsPositionOver hit-tests against these same objects, so they also define the clickable
		/// areas. ProcessUserInteraction calls this whenever the look must change.
		/// </summary>
		internal void Reset()
		{
			DrawData.DisposeAndNull(ref rdoLabel_Up);
			DrawData.DisposeAndNull(ref rdoLabel_Down);
			DrawData.DisposeAndNull(ref rdoModel);
			DrawData.DisposeAndNull(ref rdoModelQuality);
			DrawData.DisposeAndNull(ref rdoImage_BackgroundFill);
			DrawData.DisposeAndNull(ref rdoMesh);
			if (m_backgroundFill != null) m_backgroundFill.DisposeBrushes();
		}
		#endregion

		#region Definitions
		/// <summary>
		/// Which part of the bar the pointer was last found over; IsPositionOver writes it and
		/// resets it to none at the start of every test.
		/// </summary>
		internal enum MouseOverItem
		{ 
			eMouseOverNone,
			eMouseOverButtonUp,
			eMouseOverButtonDown,
			eMouseOverScrollBox,
			eMouseOverBackground,
		}
		/// <summary>
		/// The scroll action in progress. Any value other than eNone makes ProcessUserInteraction
		/// return true, and it blocks the other parts from starting their own action.
		/// </summary>
		internal enum ScrollAction
		{
			eNone,
			eButtonUpScroll,
			eButtonDownScroll,
			eScrollBoxScroll,
			eBackgroundScroll,
			eMouseWheelScroll,
		}
        #endregion

		#region Fields

		internal ScrollButtonOptions m_buttonOptions = null;
		internal ScrollThumbOptions m_scrollThumbOptions = null;
		internal bool m_bEnabled = true;
		/// <summary>
		/// Delay between repeats after the first 300 ms one; the RepeatIntervalMs setter keeps it
		/// at one or more.
		/// </summary>
		internal int m_iRepeatIntervalMs = 20;		
		internal double m_dMinimum = 0;
		internal double m_dMaximum = 100;
		internal double m_dValue = 0;
		/// <summary>
		/// SmallChange is used by the arrow buttons and arrow keys, LargeChange by page clicks,
		/// page keys and thumb sizing, and the wheel step by HandleWheel.
		/// </summary>
		internal double m_dSmallChange = 1;
		internal double m_dLargeChange = 10;
		internal double m_dMouseWheelChange = 1;
		internal Fill m_backgroundFill = null;
		internal LineStyle m_lineStyle = null;
		internal bool m_bKeyControlEnabled = true;
		internal SizeDoubleXY m_size = null;
		// Design-time mode: the setters above fill a nulled sub-object with defaults only then (nothing in the library sets it, so at run
		// time a nulled sub-object stays null, as those setters' comments say).
		internal bool m_designTimeMode;
		internal PointIntXY m_offset = null;
		internal Border m_border = null;

		/// <summary>
		/// Acts as keyboard focus: a click on an active part sets it when key control is on and the
		/// parent is not a legend box, and KeyStateChanged ignores all keys while it is false.
		/// </summary>
		[NonSerialized]
		internal bool m_bDrawKeyControlBorder = false;

		[NonSerialized]
		internal MouseOverItem m_eMouseOverItem = MouseOverItem.eMouseOverNone;
		[NonSerialized]
		internal ScrollAction m_eScrollType = ScrollAction.eNone;
		[NonSerialized]
        internal RectangleRD m_rdtPlotAreaRect = RectangleRD.Empty;
		[NonSerialized]
		PointFloatXY m_pointFXYMouseDown = new PointFloatXY();
		[NonSerialized]
		PointFloatXY m_pointFXYScrollBoxMouseOffset = new PointFloatXY();
		[NonSerialized]
        private Timer m_timer;
		[NonSerialized]
		double m_dLastScrollBarValueOnDrag;
		[NonSerialized]
		ScrollEventArgs m_eventArgs;
		[NonSerialized]
		int m_iCursorDeltaOnDrag;

		#region Rendering
		[NonSerialized]
        internal DrawData rdoLabel_Up;
		[NonSerialized]
        internal DrawData rdoLabel_Down;
		[NonSerialized]
        internal DrawData rdoModel;
		[NonSerialized]
        internal DrawData rdoModelQuality;
        [NonSerialized]
		internal DrawData rdoImage_BackgroundFill;
        [NonSerialized]
        internal DrawData rdoMesh;
		#endregion

		#endregion

		#region Properties

		/// <summary>
		/// Buttons.
		/// </summary>
		[Description("Button options.")]
		public ScrollButtonOptions ButtonOptions
		{
			get
			{
				return m_buttonOptions;
			}
			set
			{
				SetButtonOptions(value);
				// Every property change notifies through ExecPropertyChanged with this object as
				// both senders.
				ExecPropertyChanged(this, this, 512u, "");
			}
		}

        /// <summary>
        /// Scroll box.
        /// </summary>
        [Description("Scroll box options.")]
        public ScrollThumbOptions ScrollBoxOptions
        {
            get
            {
                return m_scrollThumbOptions;
            }
            set
            {
                SetScrollThumbOptions(value);
				ExecPropertyChanged(this, this, 512u, "");
            }
        }

        /// <summary>
        /// is scrollbar visible or not.
        /// </summary>
        [Description("Is scrollbar visible or not.")]
		public bool Visible
		{
			get
			{
                return m_bVisible;
			}
			set
			{
                m_bVisible = value;
				ExecPropertyChanged(this, this, 512u, "");
			}
		}
		/// <summary>
		/// is scrollbar enabled or not.
		/// </summary>
		[Description("Is scrollbar enabled or not.")]
		public bool Enabled
		{
			get
			{
				return m_bEnabled;
			}
			set
			{
				m_bEnabled = value;
				ExecPropertyChanged(this, this, 512u, "");
			}
		}
		/// <summary>
		/// Repeat interval when user interactive device primary button is kept down, in milliseconds.
		/// </summary>
		[Description("Repeat interval when user interactive device primary button is kept down, in milliseconds.")]
		public int RepeatIntervalMs
		{
			get
			{
				return m_iRepeatIntervalMs;
			}
			set
			{
				// Kept at one or more because WinForms Timer rejects an interval below 1 ms.
				if (value < 1) value = 1;
				m_iRepeatIntervalMs = value;
			}
		}
		/// <summary>
		/// Minimum value.
		/// </summary>
		[Description("Minimum value.")]
		public double Minimum
		{
			get
			{
				return m_dMinimum;
			}
			set
			{
				// Keeps Minimum at least 1 below Maximum and raises Value to it if needed. For
				// example, with Maximum 100, setting 150 stores 99, and a Value of 20 becomes 99.
				// The Value change here raises no ValueChanged event.
				double dOld = m_dMinimum;
				// Check that range is ok
				if (value >= m_dMaximum) value = m_dMaximum - 1;
				// Set new value
				m_dMinimum = value;
				// Control value
				if (m_dMinimum > m_dValue) m_dValue = m_dMinimum;
				// Update
				if (dOld != m_dMinimum) ExecPropertyChanged(this, this, 512u, "");
			}
		}

		/// <summary>
		/// Maximum value.
		/// </summary>
		[Description("Maximum value.")]
		public double Maximum
		{
			get
			{
				return m_dMaximum;
			}
			set
			{
				// Keeps Maximum at least 1 above Minimum; with Minimum 0, setting 0 stores 1.
				// Notification happens only when the stored maximum actually changed.
				double dOld = m_dMaximum;
				// Check that range is ok
				if (value <= m_dMinimum) value = m_dMinimum + 1;
				// Set new value
				m_dMaximum = value;
				// Update
				if (dOld != m_dMaximum) ExecPropertyChanged(this, this, 512u, "");
			}
		}
		/// <summary>
		/// Value.
		/// </summary>
		[Description("Value.")]
		public double Value
		{
			get
			{
				return m_dValue;
			}
			set
			{
				// Clamps into the range from Minimum to Maximum. ValueChanged and the property
				// notification fire only for a real change and only while the chart is valid.
				double dOld = m_dValue;
				// Check that range is ok
				if (value < m_dMinimum) value = m_dMinimum;
				if (value > m_dMaximum) value = m_dMaximum;
				// Set new value
				m_dValue = value;
				// Update
				if (m_dValue != dOld && ChartExtensions.IsValid(m_Chart, false))
				{
					m_Chart.RaiseChartEvent(ValueChanged, new Object[] { this, null });
                    ExecPropertyChanged(this, this, 512u, "");
				}
			}
		}
		/// <summary>
		/// Small change.
		/// </summary>
		[Description("Small change.")]
		public double SmallChange
		{
			get
			{
				return m_dSmallChange;
			}
			// Capped at LargeChange with no lower bound; with LargeChange 10, setting 25 stores
			// 10.
			set
			{
				// Check that range is ok
				if (value > m_dLargeChange) value = m_dLargeChange;
				// Set new value
				m_dSmallChange = value;
				// Update
				ExecPropertyChanged(this, this, 512u, "");
			}
		}
		/// <summary>
		/// Large change.
		/// </summary>
		[Description("Large change.")]
		public double LargeChange
		{
			get
			{
				return m_dLargeChange;
			}
			// The order of the checks matters: first the cap at Maximum+1, then a floor of 1, then
			// a floor of SmallChange, so SmallChange wins over the cap. For example, with Maximum
			// 100 and SmallChange 5, setting 200 gives 101, and setting 0 gives 1 and then 5.
			set
			{
				// Check that range is ok
				if (value > m_dMaximum + 1) value = m_dMaximum + 1;
				if (value < 1) value = 1;
				if (value < m_dSmallChange) value = m_dSmallChange;
				// Set new value
				m_dLargeChange = value;
				// Update
				ExecPropertyChanged(this, this, 512u, "");
			}
		}
		/// <summary>
		/// User interactive device wheel change.
		/// </summary>
		[Description("User interactive device wheel change.")]
		public double WheelChange
		{
			get
			{
				return m_dMouseWheelChange;
			}
			set
			{
				// Stored without checks; HandleWheel clamps the resulting value instead.
				m_dMouseWheelChange = value;
			}
		}
		/// <summary>
		/// Background fill.
		/// </summary>
		[Description("Background fill.")]
		public Fill BackgroundFill
		{
			get
			{
				return m_backgroundFill;
			}
			set
			{
                SetBackgroundFill(value);
				ExecPropertyChanged(this, this, 512u, "");
			}
		}

		#region Keys
		/// <summary>
		/// Is scrollbar listening to key presses or not.
		/// </summary>
		[Description("Is scrollbar listening to key presses or not.")]
		public bool KeyControlEnabled
		{
			get
			{
				return m_bKeyControlEnabled;
			}
			// Only turning key control off notifies, because it also clears the focus flag and the
			// focus rectangle must disappear.
			set
			{
				m_bKeyControlEnabled = value;
				if (!m_bKeyControlEnabled)
				{
					m_bDrawKeyControlBorder = false;
					ExecPropertyChanged(this, this, 512u, "");
				}
			}
		}

		/// <summary>
		/// Key control focus rectangle line style.
		/// </summary>
		[Description("Key control focus rectangle line style.")]
		public LineStyle KeyControlFocus
		{
			get
			{
                return m_lineStyle;
			}
			set
			{
                SetLineStyle(value);
				ExecPropertyChanged(this, this, 512u, "");
			}
		}
		#endregion

		#region Size & position
		/// <summary>
		/// Size.
		/// </summary>
		[Description("Size.")]
		public SizeDoubleXY Size
		{
			get
			{
				return m_size;
			}
			set
			{
                SetSize(value);
                ExecPropertyChanged(this, this, 512u, "");
			}
		}
		/// <summary>
		/// Offset.
		/// </summary>
		[Description("Offset from position set by Alignment property.")]
		public PointIntXY Offset
		{
			get
			{
				return m_offset;
			}
			set
			{
				SetOffset(value);
				ExecPropertyChanged(this, this, 512u, "");
			}
		}
		#endregion

		#region Border
		/// <summary>
		/// Border.
		/// </summary>
		[Description("Border around the bar.")]
		public Border Border
		{
			get
			{
				return m_border;
			}
			set
			{
				SetBorder(value);
                ExecPropertyChanged(this, this, 512u, "");
			}
		}
		#endregion

		#endregion

		#region Events
		/// <summary>
		/// Occurs when the scroll bar thumb has been moved.
		/// </summary>
		[Description("Occurs when the scroll bar thumb has been moved.")]
		[field: NonSerialized]
		public event ScrollEventHandler Scroll;

		/// <summary>
		/// Occurs when the Value property has been changed.
		/// </summary>
		[Description("Occurs when the Value property has been changed.")]
		[field: NonSerialized]
		public event EventHandler ValueChanged;

		/// <summary>
		/// The delegate to use for handlers that receive the Scroll event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the Scroll event.")]
		public delegate void ScrollEventHandler(object sender, ScrollEventArgs e);

		#endregion

		#region Methods
		/// <summary>
		/// Tracks this object and its sub-objects to the owner.
		/// </summary>
		/// <param name="owner">Owner node.</param>
	    internal override bool ChangeParentChartNode(IChartNodeInt owner)
		{
			// Re-parents the base first and then each non-null sub-object to this node; returns
			// true if any of those calls returned true.
			bool bRetVal = base.ChangeParentChartNode(owner);
			if (m_backgroundFill != null) bRetVal |= m_backgroundFill.ChangeParentChartNode(this);
            if (m_border != null) bRetVal |= m_border.ChangeParentChartNode(this);
			if (m_lineStyle != null) bRetVal |= m_lineStyle.ChangeParentChartNode(this);
            if (m_offset != null) bRetVal |= m_offset.ChangeParentChartNode(this);
            if (m_scrollThumbOptions != null) bRetVal |= m_scrollThumbOptions.ChangeParentChartNode(this);
            if (m_buttonOptions != null) bRetVal |= m_buttonOptions.ChangeParentChartNode(this);
			return bRetVal;
		}
		internal override void ExecPropertyChanged(object saSender, object saTrackableSender, uint dwTrackingFlags, string szVariableName)
		{ 
   		    // When the sender is the border, button options, thumb options, focus line style or
   		    // offset, the 512u flag is added and the change is reported with this scroll bar as
   		    // sender. Changes from the background fill or the size keep their flags.
   		    if (saSender == m_border || saSender == m_buttonOptions || saSender == m_scrollThumbOptions || saSender == m_lineStyle || m_offset == saSender)
		    {
				dwTrackingFlags |= 512u;
		    }
		    base.ExecPropertyChanged(this, saTrackableSender, dwTrackingFlags, szVariableName);
		}
		#endregion

        /// <summary>
        /// Defines UI Interaction functionality for the scrollbar.
        /// </summary>
        internal override bool ProcessUserInteraction(UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType eventType, ElvaRo.Common.InternalEnums.PositionOverStatus modifiedBy, bool useClipping, bool deviceAbsolute, bool isDifferent)
        {
            // A hidden, disabled or non-interactive bar consumes no events.
            if (!m_bUserInteraction || !m_bVisible || !m_bEnabled) return false;

            bool bIsHorizontal;
            // bIsHorizontal is true for VerticalScrollBar, and that selects the Y coordinate and
            // height below; HorizontalScrollBar uses X and width. Any other subclass throws.
            if (this is VerticalScrollBar) bIsHorizontal = true;
            else if (this is HorizontalScrollBar) bIsHorizontal = false;
            else throw new Exception("Invalid scroll bar object (not inherited from HorizontalScrollBar or VerticalScrollBar class).");

            // The base call updates the interaction state fields (m_eInteraction, pointer
            // coordinates) that every branch below reads, so it must come first.
            bool bUpdateWholeScreen = base.ProcessUserInteraction(e, eventType, default(ElvaRo.Common.InternalEnums.PositionOverStatus), true, false, isDifferent);

            bool leftDown = e.IsButtonPressed(UserInteractiveDeviceButton.Primary);
            bool rightDown = e.IsButtonPressed(UserInteractiveDeviceButton.Secondary);
            // midDown counts the middle or extra buttons only when neither the primary nor the
            // secondary button is pressed.
            bool midDown = (!leftDown && !rightDown && (e.IsButtonPressed(UserInteractiveDeviceButton.Tertiary) || e.IsButtonPressed(UserInteractiveDeviceButton.Other1) || e.IsButtonPressed(UserInteractiveDeviceButton.Other2)));

            MouseOverItem eMouseOverItemPrev = m_eMouseOverItem;
            // A wheel scroll ends on the first event that is not a wheel event, which frees the
            // other parts to start their own actions.
            if (m_eScrollType == ScrollAction.eMouseWheelScroll && eventType != UserInteractiveDeviceEventType.WheelScrolled)
            {
                m_eScrollType = ScrollAction.eNone;
            }
            bool bCapture = false;
            // The up button acts only when idle or already repeating itself, so it cannot
            // interrupt a drag or a page scroll.
            if (m_eMouseOverItem == MouseOverItem.eMouseOverButtonUp)
            {
                if (m_eScrollType == ScrollAction.eNone || m_eScrollType == ScrollAction.eButtonUpScroll)
                {
                    if (m_eInteraction == InteractionState.Selecting)
                    {
                        m_eScrollType = ScrollAction.eButtonUpScroll;
                        m_bDrawKeyControlBorder = (!(m_Parent is LegendBoxBase) && m_bKeyControlEnabled);
                        // Check if event is cancelled
                        double dValueToScrollTo = m_dValue - m_dSmallChange; if (dValueToScrollTo < m_dMinimum) dValueToScrollTo = m_dMinimum; if (dValueToScrollTo > m_dMaximum) dValueToScrollTo = m_dMaximum;
                        // If a negative SmallChange made the target larger than Value, the target
                        // snaps to Minimum instead.
                        if (dValueToScrollTo > m_dValue) dValueToScrollTo = m_dMinimum;
                        if (ChartExtensions.IsValid(m_Chart, false) == true)
                        {
                            ScrollEventArgs e2 = new ScrollEventArgs();
                            e2.NewValue = dValueToScrollTo;
                            e2.OldValue = m_dValue;
                            e2.Type = ScrollBarScrollType.SmallDecrement;
                            RaiseScroll(e2);
                            // The handler can take over the scroll: if Value changed during the
                            // Scroll event, that value wins over the computed target. This does
                            // not apply to legend box parents.
                            if (m_Parent is LegendBoxBase == false)
                            {
                                if (m_dValue != e2.OldValue) dValueToScrollTo = m_dValue;
                            }
                        }
                        SetValue(dValueToScrollTo);

                        // Mouse event
                        m_pointFXYMouseDown.X = m_iMouseX;
                        m_pointFXYMouseDown.Y = m_iMouseY;
                        // Repeats begin after 300 ms while the button is held; Release stops them.
                        StartRepeatTimer();
                    }
                    else if (m_eInteraction == InteractionState.Release)
                    {
                        StopRepeatTimer();
                    }
                }
            }
            else if (m_eMouseOverItem == MouseOverItem.eMouseOverButtonDown)
            {
                if (m_eScrollType == ScrollAction.eNone || m_eScrollType == ScrollAction.eButtonDownScroll)
                {
                    if (m_eInteraction == InteractionState.Selecting)
                    {
                        m_eScrollType = ScrollAction.eButtonDownScroll;
                        m_bDrawKeyControlBorder = (!(m_Parent is LegendBoxBase) && m_bKeyControlEnabled);
                        // Check if event is cancelled
                        double dValueToScrollTo = m_dValue + m_dSmallChange; if (dValueToScrollTo < m_dMinimum) dValueToScrollTo = m_dMinimum; if (dValueToScrollTo > m_dMaximum - m_dLargeChange + 1) dValueToScrollTo = m_dMaximum - m_dLargeChange + 1;
                        // If the target fell below Value, for example because of a negative step,
                        // it jumps to the last page.
                        if (dValueToScrollTo < m_dValue) dValueToScrollTo = m_dMaximum - m_dLargeChange + 1;
                        if (ChartExtensions.IsValid(m_Chart, false) == true)
                        {
                            ScrollEventArgs e2 = new ScrollEventArgs();
                            e2.NewValue = dValueToScrollTo;
                            e2.OldValue = m_dValue;
                            e2.Type = ScrollBarScrollType.SmallIncrement;
                            RaiseScroll(e2);
                            if (m_Parent is LegendBoxBase == false)
                            {
                                if (m_dValue != e2.OldValue) dValueToScrollTo = m_dValue;
                            }
                        }
                        SetValue(dValueToScrollTo);

                        // Mouse event
                        m_pointFXYMouseDown.X = m_iMouseX;
                        m_pointFXYMouseDown.Y = m_iMouseY;
                        StartRepeatTimer();
                    }
                    else if (m_eInteraction == InteractionState.Release)
                    {
                        StopRepeatTimer();
                    }
                }
            }
            else if (m_eMouseOverItem == MouseOverItem.eMouseOverScrollBox)
            {
                // A thumb press moves interaction to Drag and records the start point and value.
                // The eScrollBoxScroll action itself is set further down while the primary button
                // is still held.
                if (m_eScrollType == ScrollAction.eNone)
                {
                    if (m_eInteraction == InteractionState.Selecting)
                    {
                        m_bDrawKeyControlBorder = (!(m_Parent is LegendBoxBase) && m_bKeyControlEnabled);
                        m_eInteraction = InteractionState.Drag;
                        m_pointFXYScrollBoxMouseOffset.X = m_iMouseX;
                        m_pointFXYScrollBoxMouseOffset.Y = m_iMouseY;
                        m_dLastScrollBarValueOnDrag = m_dValue;
                        bUpdateWholeScreen = true;
                    }
                    else if (m_eInteraction == InteractionState.Release)
                    {
                        StopRepeatTimer();
                    }
                }
            }
            else if (m_eMouseOverItem == MouseOverItem.eMouseOverNone && eventType != UserInteractiveDeviceEventType.Moved && eventType != UserInteractiveDeviceEventType.WheelScrolled && eventType != UserInteractiveDeviceEventType.ButtonDown && m_eInteraction == InteractionState.Drag)
            {
                m_eInteractionPrev = m_eInteraction;
                m_eInteraction = InteractionState.Idle;
                m_eScrollType = ScrollAction.eNone;

                StopRepeatTimer();
            }

            // Stuff that's always done.
            if (m_eScrollType == ScrollAction.eScrollBoxScroll)
            {
                if (eventType == UserInteractiveDeviceEventType.Moved)
                {
                    // Slide offset.
                    int iSlideOffset;
                    // Scroll bar length.
                    int iScrollBarLength;

                    if (bIsHorizontal)
                    {
                        // Distance along the scroll axis from where the thumb was grabbed.
                        iSlideOffset = m_iMouseY - (int)m_pointFXYScrollBoxMouseOffset.Y;
                        // Track length is the bar length minus the two end buttons.
                        iScrollBarLength = (int)(m_rdtPlotAreaRect.Height - m_buttonOptions.m_buttonShape.m_dHeight * 2);
                    }
                    else
                    {
                        iSlideOffset = m_iMouseX - (int)m_pointFXYScrollBoxMouseOffset.X;
                        iScrollBarLength = (int)(m_rdtPlotAreaRect.Width - m_buttonOptions.m_buttonShape.m_dWidth * 2);
                    }
                    // Thumb length is the track length times LargeChange divided by the range; for
                    // example, 200 px, 10 and 100 give 20 px, with a floor of 1.
                    int iScrollBoxLength = (int)((ulong)iScrollBarLength * m_dLargeChange / (m_dMaximum - m_dMinimum));
                    if (iScrollBoxLength < 1) iScrollBoxLength = 1;

                    // Calculate new value
                    double dNewValue;
                    if (iSlideOffset < 0)
                    {
                        // When the thumb fills the whole track there is nothing to scroll, so the
                        // value stays at Minimum.
                        if (iScrollBarLength - iScrollBoxLength == 0) dNewValue = m_dMinimum;
                        else dNewValue = m_dLastScrollBarValueOnDrag - (-iSlideOffset * (m_dMaximum - m_dMinimum) / iScrollBarLength) - (-m_iCursorDeltaOnDrag);
                        // A result above Maximum on a backward slide snaps to Minimum.
                        if (dNewValue > m_dMaximum) dNewValue = m_dMinimum;
                    }
                    else
                    {
                        if (iScrollBarLength - iScrollBoxLength == 0) dNewValue = m_dMinimum;
                        else dNewValue = m_dLastScrollBarValueOnDrag + iSlideOffset * (m_dMaximum - m_dMinimum) / iScrollBarLength + m_iCursorDeltaOnDrag;
                        // A forward slide must never produce a value below the drag start value
                        // plus the handler's offset. If it does, the value is pinned to Maximum,
                        // and the clamp below then limits it to the last full page.
                        if (dNewValue < m_dLastScrollBarValueOnDrag + m_iCursorDeltaOnDrag) dNewValue = m_dMaximum;
                    }
                    // Final clamp to the range from Minimum to the last full page; with Maximum
                    // 100 and LargeChange 10, 95 becomes 91.
                    if (dNewValue < m_dMinimum) dNewValue = m_dMinimum;
                    if (dNewValue > m_dMaximum - m_dLargeChange + 1) dNewValue = m_dMaximum - m_dLargeChange + 1;

                    // Check if event is cancelled
                    if (ChartExtensions.IsValid(m_Chart, false) == true)
                    {
                        ScrollEventArgs e2 = new ScrollEventArgs();
                        e2.NewValue = dNewValue;
                        e2.OldValue = m_dValue;
                        e2.Type = ScrollBarScrollType.ScrollDrag;
                        RaiseScroll(e2);
                        if (m_Parent is LegendBoxBase == false)
                        {
                            // When a handler changes Value during a drag, the difference is added
                            // to the correction so later moves in the same drag continue from the
                            // handler's value; for example, 70 proposed and 60 set adds -10.
                            if (m_dValue != e2.OldValue)
                            {
                                m_iCursorDeltaOnDrag += (int)(m_dValue - dNewValue);
                                dNewValue = m_dValue;
                            }
                        }
                    }

                    // Modify value
                    SetValue(dNewValue);
                    // Dragging always redraws the whole bar.
                    bUpdateWholeScreen = true;
                }
                else if (eventType == UserInteractiveDeviceEventType.ButtonUp)
                {
                    // Button up ends the thumb drag and marks the interaction as released.
                    m_eScrollType = ScrollAction.eNone;
                    m_eInteraction = InteractionState.Release;
                }
            }
            else
            {
                // Handler corrections only apply within one thumb drag.
                m_iCursorDeltaOnDrag = 0;
                // A background press pages toward the pointer, but not while an arrow button is
                // repeating.
                if (m_eMouseOverItem == MouseOverItem.eMouseOverBackground && m_eScrollType != ScrollAction.eButtonUpScroll && m_eScrollType != ScrollAction.eButtonDownScroll)
                {
                    if (m_eInteraction == InteractionState.Selecting)
                    {
                        m_bDrawKeyControlBorder = (!(m_Parent is LegendBoxBase) && m_bKeyControlEnabled);
                        m_eScrollType = ScrollAction.eBackgroundScroll;
                        int iScrollBarLength;
                        if (bIsHorizontal)
                        {
                            iScrollBarLength = (int)(m_rdtPlotAreaRect.Height - m_buttonOptions.m_buttonShape.m_dHeight * 2);
                        }
                        else
                        {
                            iScrollBarLength = (int)(m_rdtPlotAreaRect.Width - m_buttonOptions.m_buttonShape.m_dWidth * 2);
                        }
                        // Thumb position in the track is (Value-Minimum)×track÷range, limited so a
                        // thumb of at least ScrollThumbMinLength fits. For example, Value 50,
                        // track 200 and range 100 give 100 px.
                        int iScrollBoxLength = (int)((ulong)iScrollBarLength * m_dLargeChange / (m_dMaximum - m_dMinimum));
                        if (iScrollBoxLength < 1) iScrollBoxLength = 1;
                        int iMinScrollBoxLength = iScrollBoxLength;
                        if (iMinScrollBoxLength < ScrollThumbMinLength) iMinScrollBoxLength = ScrollThumbMinLength;
                        int iScrollBoxOffset = (int)((m_dValue - m_dMinimum) * (ulong)iScrollBarLength / (m_dMaximum - m_dMinimum));
                        if (iScrollBoxOffset > iScrollBarLength - iMinScrollBoxLength) iScrollBoxOffset = iScrollBarLength - iMinScrollBoxLength;
                        int iUpOrDown;
                        int iRef;
                        // iUpOrDown is the pixel where the thumb starts: the bar origin plus one
                        // button plus the thumb offset.
                        if (bIsHorizontal)
                        {
                            iUpOrDown = (int)(m_rdtPlotAreaRect.Y + m_buttonOptions.m_buttonShape.m_dHeight + iScrollBoxOffset);
                            iRef = m_iMouseY;
                        }
                        else
                        {
                            iUpOrDown = (int)(m_rdtPlotAreaRect.X + m_buttonOptions.m_buttonShape.m_dWidth + iScrollBoxOffset);
                            iRef = m_iMouseX;
                        }
                        double dValueToScrollTo;
                        // A click before the thumb's middle pages up, any other click pages down;
                        // for example, a thumb starting at 130 px with length 20 has its middle at
                        // 140, so a click at 135 pages up.
                        if (iRef < iUpOrDown + iMinScrollBoxLength / 2) // Up
                        {
                            // Page up subtracts LargeChange and clamps, snapping to Minimum if the
                            // step was negative.
                            dValueToScrollTo = m_dValue - m_dLargeChange; if (dValueToScrollTo < m_dMinimum) dValueToScrollTo = m_dMinimum; if (dValueToScrollTo > m_dMaximum) dValueToScrollTo = m_dMaximum;
                            if (dValueToScrollTo > m_dValue) dValueToScrollTo = m_dMinimum;
                            // Check if event is cancelled
                            if (ChartExtensions.IsValid(m_Chart, false) == true)
                            {
                                ScrollEventArgs e2 = new ScrollEventArgs();
                                e2.NewValue = dValueToScrollTo;
                                e2.OldValue = m_dValue;
                                e2.Type = ScrollBarScrollType.LargeDecrement;
                                RaiseScroll(e2);
                                if (m_Parent is LegendBoxBase == false)
                                {
                                    if (m_dValue != e2.OldValue) dValueToScrollTo = m_dValue;
                                }
                            }
                        }
                        else // Down
                        {
                            // Page down adds LargeChange, snaps to Maximum if the step was
                            // negative, and is then limited to the last full page.
                            dValueToScrollTo = m_dValue + m_dLargeChange; if (dValueToScrollTo < m_dMinimum) dValueToScrollTo = m_dMinimum; if (dValueToScrollTo > m_dMaximum) dValueToScrollTo = m_dMaximum;
                            if (dValueToScrollTo < m_dValue) dValueToScrollTo = m_dMaximum;
                            if (dValueToScrollTo > m_dMaximum - m_dLargeChange + 1) dValueToScrollTo = m_dMaximum - m_dLargeChange + 1;
                            // Check if event is cancelled
                            if (ChartExtensions.IsValid(m_Chart, false) == true)
                            {
                                ScrollEventArgs e2 = new ScrollEventArgs();
                                e2.NewValue = dValueToScrollTo;
                                e2.OldValue = m_dValue;
                                e2.Type = ScrollBarScrollType.LargeIncrement;
                                RaiseScroll(e2);
                                if (m_Parent is LegendBoxBase == false)
                                {
                                    if (m_dValue != e2.OldValue) dValueToScrollTo = m_dValue;
                                }
                            }
                        }
                        // Modify value
                        SetValue(dValueToScrollTo);
                        bUpdateWholeScreen = true;

                        // Mouse event
                        m_pointFXYMouseDown.X = m_iMouseX;
                        m_pointFXYMouseDown.Y = m_iMouseY;
                        // Holding the button over the background repeats the page step through the
                        // timer.
                        StartRepeatTimer();
                    }
                    else if (eventType == UserInteractiveDeviceEventType.WheelScrolled)
                    {
                        HandleWheel(e);
                        bUpdateWholeScreen = true;
                    }
                    else if (m_eInteraction == InteractionState.Release)
                    {
                        StopRepeatTimer();
                    }
                }
                else if (eventType == UserInteractiveDeviceEventType.WheelScrolled)
                {
                    HandleWheel(e);
                    bUpdateWholeScreen = true;
                }
                // User tries to click, but not over active item
                else if (eventType == UserInteractiveDeviceEventType.ButtonDown && leftDown
                    && m_eMouseOverItem != MouseOverItem.eMouseOverButtonUp && m_eMouseOverItem != MouseOverItem.eMouseOverButtonDown && m_eMouseOverItem != MouseOverItem.eMouseOverScrollBox)
                {
                    m_bDrawKeyControlBorder = false;
                    bUpdateWholeScreen = true;
                }
            }

            // While the primary button is held over a part, Release resets the action and reports
            // capture, and a Drag with no action yet becomes a thumb scroll.
            if (m_eMouseOverItem != MouseOverItem.eMouseOverNone && leftDown)
            {
                if (m_eInteraction == InteractionState.Release)
                {
                    m_eScrollType = ScrollAction.eNone;
                    bCapture = true;
                    StopRepeatTimer();
                }
                else if (m_eInteraction == InteractionState.Drag && m_eScrollType == ScrollAction.eNone)
                {
                    m_eScrollType = ScrollAction.eScrollBoxScroll;
                }
            }
            else if (m_eMouseOverItem != MouseOverItem.eMouseOverNone && (midDown || rightDown))
            {
                if (eventType == UserInteractiveDeviceEventType.ButtonDown)
                {
                    m_eInteraction = (midDown ? InteractionState.OtherUserInteractiveDeviceButtonSelecting : InteractionState.ContextMenuSelecting);
                    bUpdateWholeScreen = true;
                }
                else if (eventType == UserInteractiveDeviceEventType.ButtonClicked)
                {
                    m_eInteraction = (midDown ? InteractionState.OtherUserInteractiveDeviceButtonSelected : InteractionState.ContextMenuSelected);
                    bUpdateWholeScreen = true;
                }
                else if (eventType == UserInteractiveDeviceEventType.ButtonDoubleClicked)
                {
                    m_eInteraction = (midDown ? InteractionState.OtherUserInteractiveDeviceButtonOpen : InteractionState.ContextMenuOpen);
                    bUpdateWholeScreen = true;
                }
                else if (eventType == UserInteractiveDeviceEventType.ButtonUp)
                {
                    m_eInteraction = (midDown ? InteractionState.OtherUserInteractiveDeviceButtonRelease : InteractionState.ContextMenuRelease);
                    bUpdateWholeScreen = true;
                }
            }
            else
            {
                // In all other cases, a change of interaction state redraws, and a release stops
                // any repeat.
                if (m_eInteraction != m_eInteractionPrev)
                {
                    bUpdateWholeScreen = true;
                }
                if (m_eInteraction == InteractionState.Release)
                {
                    StopRepeatTimer();
                    m_eScrollType = ScrollAction.eNone;
                }
            }

            // Moving onto a different part also redraws, so hover styling follows the pointer.
            bUpdateWholeScreen |= !(eMouseOverItemPrev == m_eMouseOverItem);
            if (bUpdateWholeScreen)
            {
                // Redrawing means discarding the cached draw objects; the renderer rebuilds them.
                Reset();
            }
            // True while an action runs or a release was captured, telling the caller the event
            // was consumed.
            return (m_eScrollType != ScrollAction.eNone || bCapture);
        }



        /// <summary>
        /// Raises Scroll only when the new, old and type values differ from the last raised ones,
        /// and stores a copy. For example, an up button held at Minimum produces identical 0→0
        /// decrements on every repeat, and only the first is raised. The handler receives the
        /// caller's object, not the stored copy.
        /// </summary>
        void RaiseScroll(ScrollEventArgs e)
        {
            if (m_eventArgs == null
                || m_eventArgs.NewValue != e.NewValue
                || m_eventArgs.OldValue != e.OldValue
                || m_eventArgs.Type != e.Type
                )
            {
                if (m_eventArgs == null) m_eventArgs = new ScrollEventArgs();
                m_eventArgs.NewValue = e.NewValue;
                m_eventArgs.OldValue = e.OldValue;
                m_eventArgs.Type = e.Type;
                m_Chart.RaiseChartEvent(Scroll, new Object[] { this, e });
            }
        }

        /// <summary>
        /// Needs a chart, the pointer over the bar and an interaction that is not Idle. The
        /// position test also rewrites the hover part for the next event.
        /// </summary>
        void HandleWheel(UserInteractiveDeviceEventArgs e)
        {
            if (m_Chart == null) return;
            PointInt myP = new PointInt((int)e.Position.X, (int)e.Position.Y);
            // Find if this mouse event is over the scroll bar
            if (IsPositionOver(myP.X, myP.Y, false) && m_eInteraction != InteractionState.Idle)
            {
                // Marks a wheel scroll, which ProcessUserInteraction clears on the next non-wheel
                // event.
                m_eInteraction = InteractionState.Drag;
                m_eScrollType = ScrollAction.eMouseWheelScroll;
                // Calculate mouse wheel change
                double dNewValue;
                // A negative delta steps down by WheelChange, any other delta steps up; the result
                // is clamped, and a downward result above Maximum snaps to Minimum.
                if (e.Delta < 0)
                {
                    dNewValue = m_dValue - m_dMouseWheelChange;
                    if (dNewValue > m_dMaximum) dNewValue = m_dMinimum;
                }
                else dNewValue = m_dValue + m_dMouseWheelChange;
                if (dNewValue < m_dMinimum) dNewValue = m_dMinimum;
                if (dNewValue > m_dMaximum) dNewValue = m_dMaximum;
                // Control event
                ScrollEventArgs e2 = new ScrollEventArgs();
                e2.NewValue = dNewValue;
                e2.OldValue = m_dValue;
                if (e.Delta < 0)
                {
                    e2.Type = ScrollBarScrollType.WheelDecrement;
                    RaiseScroll(e2);
                }
                else
                {
                    e2.Type = ScrollBarScrollType.WheelIncrement;
                    RaiseScroll(e2);
                }
                // A handler's change to Value wins here whatever the parent type, unlike the
                // pointer paths, which skip this for legend box parents.
                if (m_dValue != e2.OldValue) dNewValue = m_dValue;
                // Modify value
                SetValue(dNewValue);
            }
        }
        /// <summary>
        /// Returns true if point is over scroll bar object.
        /// </summary>
        /// <param name="x">x.</param>
        /// <param name="y">y.</param>
        /// <param name="useDIP">if true, x and y values should be in local DIP coordinates instead of absolute pixels.</param>
        /// <returns>True if point is over the scroll bar object.</returns>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // Hover is reset first, so a failed test always leaves the hover part at none.
            m_eMouseOverItem = MouseOverItem.eMouseOverNone;
            if (m_Chart == null || m_Chart.m_rd == null) return false;

            if (useDIP)
            {
                // DIP input is converted to pixels, because the draw objects and the bar rectangle
                // are in pixels.
                UserInteractiveObject.DipToPixels(ref x, ref y);
            }

            // Check if mouse is over up button
            if (m_Chart.m_rd.IsMouseOverDrawData(this.rdoLabel_Up, x, y))
            {
                m_eMouseOverItem = MouseOverItem.eMouseOverButtonUp;
                return true;
            }
            // Check if mouse is over down button
            if (m_Chart.m_rd.IsMouseOverDrawData(this.rdoLabel_Down, x, y))
            {
                m_eMouseOverItem = MouseOverItem.eMouseOverButtonDown;
                return true;
            }
            // Check if mouse is over scroll box
            if (m_Chart.m_rd.IsMouseOverDrawData(this.rdoImage_BackgroundFill, x, y))
            {
                m_eMouseOverItem = MouseOverItem.eMouseOverScrollBox;
                return true;
            }
            if (m_rdtPlotAreaRect.X <= x && x <= m_rdtPlotAreaRect.Right && m_rdtPlotAreaRect.Y <= y && y <= m_rdtPlotAreaRect.Bottom)
            {
                m_eMouseOverItem = MouseOverItem.eMouseOverBackground;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Each start restores the 300 ms first delay; the tick then shortens it, giving 300 ms,
        /// then repeats every RepeatIntervalMs (20 ms by default).
        /// </summary>
        void StartRepeatTimer()
        {
            m_timer.Interval = 300;
            m_timer.Start();
        }
        void StopRepeatTimer()
        {
            m_timer.Stop();
        }
        /// <summary>
        /// Replays a primary press at the stored point. The hover part still holds the last tested
        /// part, so the same button or page action repeats.
        /// </summary>
        void m_timer_Tick(Object sender, EventArgs e)
        {
            UserInteractiveDeviceEventArgs e2 = new UserInteractiveDeviceEventArgs(UserInteractiveDeviceButton.Primary, UserInteractiveDeviceButtonState.Pressed,
                new CoordXY((double)m_pointFXYMouseDown.X, (double)m_pointFXYMouseDown.Y), 0, UserInteractiveDeviceEventType.ButtonDown);
            ProcessUserInteraction(e2, UserInteractiveDeviceEventType.ButtonDown, default(ElvaRo.Common.InternalEnums.PositionOverStatus), true, false, false);
            if (m_eScrollType != ScrollAction.eNone)
            {
                // Notifies a change only while an action is still running.
                ExecPropertyChanged(this, this, 512u, "");
            }
            m_timer.Interval = m_iRepeatIntervalMs;
        }

        // KeyStateChanged: the key handler the chart's OnKeyDown/OnKeyUp call (bwkkc), with the core's CommonKey/ModKeys/KeyEventType. Names: m_bFocused ->
        // m_bDrawKeyControlBorder (set by the same click statements), IsValidRef -> ChartExtensions.IsValid, SetValueInternal -> SetValue, ChildPropertyChanged
        // -> ExecPropertyChanged. The key state (down/up) is not tested.
        internal void KeyStateChanged(ElvaRo.Common.InternalEnums.CommonKey key, ElvaRo.Common.InternalEnums.ModKeys modifiers, ElvaRo.Common.InternalEnums.KeyEventType keyState)
        {
            // Keys are ignored unless key control is on, the bar is visible and enabled, and a
            // click has set the focus flag.
            if (!m_bKeyControlEnabled || !m_bVisible || !m_bEnabled || !m_bDrawKeyControlBorder) return;

            bool handled = false;
            // Only unmodified keys scroll; with Shift, Ctrl or similar nothing is handled and
            // nothing is notified.
            if (modifiers == ElvaRo.Common.InternalEnums.ModKeys.None)
            {
                double newValue = m_dValue;
                ScrollBarScrollType type = ScrollBarScrollType.SmallIncrement;
                if (key == ElvaRo.Common.InternalEnums.CommonKey.PageUp)
                {
                    // PageUp steps back by LargeChange, clamps, and snaps to Minimum if the step
                    // was negative.
                    newValue = m_dValue - m_dLargeChange;
                    if (newValue < m_dMinimum) newValue = m_dMinimum;
                    if (newValue > m_dMaximum) newValue = m_dMaximum;
                    if (newValue > m_dValue) newValue = m_dMinimum;
                    type = ScrollBarScrollType.LargeDecrement;
                    handled = true;
                }
                else if (key == ElvaRo.Common.InternalEnums.CommonKey.PageDown)
                {
                    // PageDown steps forward by LargeChange and is limited to the last full page;
                    // with Maximum 100 and LargeChange 10, Value 85 gives 91.
                    newValue = m_dValue + m_dLargeChange;
                    if (newValue < m_dMinimum) newValue = m_dMinimum;
                    if (newValue > m_dMaximum) newValue = m_dMaximum;
                    if (newValue < m_dValue) newValue = m_dMaximum;
                    if (newValue > m_dMaximum - m_dLargeChange + 1) newValue = m_dMaximum - m_dLargeChange + 1;
                    type = ScrollBarScrollType.LargeIncrement;
                    handled = true;
                }
                else if (key == ElvaRo.Common.InternalEnums.CommonKey.Left || key == ElvaRo.Common.InternalEnums.CommonKey.Up)
                {
                    // Left and Up step back by SmallChange; the result is also capped at the last
                    // full page.
                    newValue = m_dValue - m_dSmallChange;
                    if (newValue < m_dMinimum) newValue = m_dMinimum;
                    if (newValue > m_dMaximum) newValue = m_dMaximum;
                    if (newValue > m_dValue) newValue = m_dMinimum;
                    if (newValue > m_dMaximum - m_dLargeChange + 1) newValue = m_dMaximum - m_dLargeChange + 1;
                    type = ScrollBarScrollType.SmallDecrement;
                    handled = true;
                }
                else if (key == ElvaRo.Common.InternalEnums.CommonKey.Right || key == ElvaRo.Common.InternalEnums.CommonKey.Down)
                {
                    // Right and Down step forward by SmallChange, up to the last full page.
                    newValue = m_dValue + m_dSmallChange;
                    if (newValue < m_dMinimum) newValue = m_dMinimum;
                    if (newValue > m_dMaximum) newValue = m_dMaximum;
                    if (newValue < m_dValue) newValue = m_dMaximum;
                    if (newValue > m_dMaximum - m_dLargeChange + 1) newValue = m_dMaximum - m_dLargeChange + 1;
                    type = ScrollBarScrollType.SmallIncrement;
                    handled = true;
                }
                if (handled)
                {
                    // A Scroll handler may change the value; its value is then kept.
                    if (ChartExtensions.IsValid(m_Chart, false) == true)
                    {
                        ScrollEventArgs e = new ScrollEventArgs();
                        e.NewValue = newValue;
                        e.OldValue = m_dValue;
                        e.Type = type;
                        RaiseScroll(e);
                        if (m_dValue != e.OldValue) newValue = m_dValue;
                    }
                    SetValue(newValue);
                }
            }
            // Handled keys always notify, even when the value did not move.
            if (handled) ExecPropertyChanged(this, this, 512u, "");
        }
				
		#region Value
		/// <summary>
		/// Clamps into the range and stores the value. Only a real change with a valid chart raises
		/// ValueChanged, and legend box parents never get it. No property notification happens
		/// here; callers notify or call Reset themselves.
		/// </summary>
		void SetValue(double newValue)
		{
			double dOld = m_dValue;
			// Check that range is ok
			if (newValue < m_dMinimum) newValue = m_dMinimum;
			if (newValue > m_dMaximum) newValue = m_dMaximum;
			// Set new value
			m_dValue = newValue;
			// Update
			if (m_Parent is LegendBoxBase)
			{
				if (m_dValue != dOld)
				{
					ChartExtensions.IsValid(m_Chart, false);
				}
			}
			else
			{
				if (m_dValue != dOld && ChartExtensions.IsValid(m_Chart, false))
				{
					m_Chart.RaiseChartEvent(ValueChanged, new Object[] { this, null });
				}
			}
		}
		#endregion

		#region Serialization
		/// <summary>
		/// Runs after deserialization to recreate the non-serialized timer and tracking points. It
		/// also rebuilds the rendering colors from the serialized UI colors, so the fill, border
		/// and focus line style must be present in the stream.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		void InitializeAfterDeserialization(System.Runtime.Serialization.StreamingContext context)
		{
			m_timer = new Timer();
			m_timer.Interval = 300;
			m_timer.Tick += new EventHandler(m_timer_Tick);
			m_pointFXYScrollBoxMouseOffset = new PointFloatXY();
			m_pointFXYMouseDown = new PointFloatXY();
			m_backgroundFill.m_color = ChartExtensions.ColorToRD(m_backgroundFill.m_colorUI);
			m_backgroundFill.m_colorGradient = ChartExtensions.ColorToRD(m_backgroundFill.m_colorGradientUI);
			m_border.m_color1 = ChartExtensions.ColorToRD(m_border.m_color1UI);
			m_border.m_color2 = ChartExtensions.ColorToRD(m_border.m_color2UI);
			m_lineStyle.natja = ChartExtensions.ColorToRD(m_lineStyle.m_colorUI);
		}
		#endregion
	}
}

/*
 * Provides the shared logic of a Smith chart axis. A reference value turns data values into
 * normalized ones, which are mapped to a point on the unit circle and then by the owning view to
 * pixels or DIPs; CoordToValue runs the same path backwards. The axis owns real and imaginary grid
 * options and an angular tick style, and exposes them as dependency properties. Their change
 * callbacks go through private setters that set mucyb, which IsGridDirty reports, and then
 * invalidate the view. Construct must build the real grid options before the imaginary ones,
 * because the imaginary ones copy the real color. Mouse drags rescale the reference value starting
 * from the value it had on mouse down.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.ViewSmith;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;

namespace ElvaRo.WPF.ChartingMVVM.Axes
{
    /// <summary>
    /// Base class for smith axes.
    /// </summary>
    [Serializable]
    [Description("Base class for smith axes.")]
    public abstract class AxisSmithBase : AxisRoundBase
    {
        #region Attributes

        /// <summary>
        /// Owning Smith view, set by the owner constructor or by muegn. ValueToCoord and
        /// CoordToValue throw while it is null, and drag scaling divides by its mtyiv.
        /// </summary>
        internal ViewSmithBase m_View;
        /// <summary>
        /// Angular tick style built by CreateAngularTickStyle, replaced through SetAngularTickStyle
        /// and disposed by Dispose.
        /// </summary>
        internal AxisTickStyleRound m_AngularTickStyle;
        /// <summary>
        /// Default reference value of 50. It also seeds m_dRefValue and the drag snapshot, and
        /// matches the default of ReferenceValueProperty.
        /// </summary>
        internal const double m_dRefValueDefault = 50.0;
        /// <summary>
        /// Inverse of ClipGridInsideGraph, kept by SetDrawGridOutside. A change sets mucyb.
        /// </summary>
        protected bool m_bDrawGridOutside;
        /// <summary>
        /// Real-part grid options owned by this axis. The setters and the Create methods dispose
        /// the instance they replace.
        /// </summary>
        internal GridOptionsSmith m_GridOptionsReal;
        /// <summary>
        /// Imaginary-part grid options. Their color is copied from the real grid options when the
        /// defaults are built.
        /// </summary>
        internal GridOptionsSmith m_GridOptionsImg;
        /// <summary>
        /// Cached draw data, which is not serialized. FreeDrawData releases these and sets them to
        /// null so that the next draw rebuilds them.
        /// </summary>
        [NonSerialized]
        internal Execution m_executionReal;
        [NonSerialized]
        internal Execution m_executionImg;
        [NonSerialized]
        internal List<Execution> m_executionsReal;
        [NonSerialized]
        internal List<Execution> m_executionsImg;
        /// <summary>
        /// Label drawers. Dispose disposes and clears these lists only on the disposing path.
        /// </summary>
        [NonSerialized]
        internal List<TextDrawerScalable2D> m_labelDrawersReal;
        [NonSerialized]
        internal List<TextDrawerScalable2D> m_labelDrawersImg;
        [NonSerialized]
        private const GridTypeSmith m_GridTypeDefault = GridTypeSmith.Distance;
        /// <summary>
        /// Grid type, Distance by default. SetGridSpacing sets mucyb only while this is Distance.
        /// </summary>
        private GridTypeSmith m_GridType = m_GridTypeDefault;
        /// <summary>
        /// Default spacing of 80, which matches the default of GridDivSpacingProperty.
        /// </summary>
        private const double m_dDefaultGridSpacing = 80.0;
        private const bool m_bDefaultShowAbsoluteValues = true;
        [NonSerialized]
        private RangeChangedEventHandler m_rangeChangedHandler;
        internal static readonly double m_dMinRealVal = 0.0;
        internal static readonly double m_dMaxRealVal = Double.MaxValue;

        #endregion

        #region Constructors

        /// <summary>
        /// Stores the owner both in the base and as the typed m_View used by the coordinate
        /// conversions.
        /// </summary>
        protected AxisSmithBase(ViewSmithBase owner)
            : base(owner)
        {
            m_View = owner;
        }

        /// <summary>
        /// Leaves m_View null until muegn attaches the axis to a ViewSmithBase.
        /// </summary>
        protected AxisSmithBase()
            : base()
        {
        }

        /// <summary>
        /// Divisor for normalizing and factor for denormalizing. When set through
        /// ReferenceValueProperty it is raised to at least 1e-8.
        /// </summary>
        protected internal double m_dRefValue = m_dRefValueDefault;

        /// <summary>
        /// Reference value saved on mouse down. Each drag step scales from it rather than from the
        /// current value, so Moved events do not compound: with 50 saved, ratios of 0.1 and then
        /// 0.2 give 55 and then 60, not 60.5.
        /// </summary>
        [NonSerialized]
        private double m_dRefValueAtDragStart = m_dRefValueDefault;

        #endregion

        #region Public Interface

        #region Properties

        /// <summary>
        /// Gridline options for the real-part grid.
        /// </summary>
        [Description("Gridline options for the real-part grid.")]
        public GridOptionsSmith GridReal
        {
            get { return (GridOptionsSmith)GetValue(GridRealProperty); }
            set { SetValue(GridRealProperty, value); }
        }


        /// <summary>
        /// Gridline options for the imaginary-part grid.
        /// </summary>
        [Description("Gridline options for the imaginary-part grid.")]
        public GridOptionsSmith GridImg
        {
            get { return (GridOptionsSmith)GetValue(GridImgProperty); }
            set { SetValue(GridImgProperty, value); }
        }


        /// <summary>
        /// Angular ticks style.
        /// </summary>
        [Description("Angular ticks style.")]
        public AxisTickStyleRound AngularTickStyle
        {
            get { return (AxisTickStyleRound)GetValue(AngularTickStyleProperty); }
            set { SetValue(AngularTickStyleProperty, value); }
        }


        /// <summary>
        /// Axis reference value.
        /// </summary>
        [Description("Axis reference value.")]
        public double ReferenceValue
        {
            // Assigning this goes through OnReferenceValueChanged. That callback raises values
            // below 1e-8 to 1e-8 before they reach m_dRefValue and the conversions.
            get { return (double)GetValue(ReferenceValueProperty); }
            set { SetValue(ReferenceValueProperty, value); }
        }

        /// <summary>
        /// Defines if the gridline is visible outside the chart circle.
        /// </summary>
        [Description("Defines if the gridline is visible outside the chart circle.")]
        public bool ClipGridInsideGraph
        {
            // True means the grid is clipped. The callback stores the negation in
            // m_bDrawGridOutside.
            get { return (bool)GetValue(ClipGridInsideGraphProperty); }
            set { SetValue(ClipGridInsideGraphProperty, value); }
        }


        /// <summary>
        /// Gets or sets if Real axis is visible. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if Real axis is visible. This is a dependency property.")]
        public bool RealAxisLineVisible
        {
            get { return (bool)GetValue(RealAxisLineVisibleProperty); }
            set { SetValue(RealAxisLineVisibleProperty, value); }
        }


        /// <summary>
        /// Defines how the grid is defined. .
        /// </summary>
        [Description(" Defines how the grid is defined. .")]
        public GridTypeSmith GridType
        {
            // A change sets mucyb, which makes IsGridDirty report true.
            get { return (GridTypeSmith)GetValue(GridTypeProperty); }
            set { SetValue(GridTypeProperty, value); }
        }


        /// <summary>
        /// Approximate distance between gridlines.
        /// </summary>
        [Description("Approximate distance between gridlines.")]
        public double GridDivSpacing
        {
            // Spacing only sets mucyb while GridType is Distance, but it is stored for every grid
            // type.
            get { return (double)GetValue(GridDivSpacingProperty); }
            set { SetValue(GridDivSpacingProperty, value); }
        }

        /// <summary>
        /// Backing value for GridDivSpacing, compared in SetGridSpacing so that an unchanged value
        /// does nothing.
        /// </summary>
        private double m_dGridSpacing = m_dDefaultGridSpacing;
        /// <summary>
        /// Backing value for ShowAbsoluteValues, written with no equality check by
        /// SetShowAbsoluteValues.
        /// </summary>
        protected bool m_bShowAbsValues = true;


        /// <summary>
        /// Determines if the axis shows absolute or normalized values.
        /// </summary>
        [Description("Determines if the axis shows absolute or normalized values.")]
        public bool ShowAbsoluteValues
        {
            // Every change sets mucyb and invalidates the view.
            get { return (bool)GetValue(ShowAbsoluteValuesProperty); }
            set { SetValue(ShowAbsoluteValuesProperty, value); }
        }

        #endregion Properties

        #region Events

        /// <summary>
        /// Range has changed.
        /// </summary>
        [Description("The delegate to use for handlers that receive the RangeChanged event.")]
        public delegate void RangeChangedEventHandler(object sender, RangeChangedSmithEventArgs e);


        /// <summary>
        /// Range has changed.
        /// </summary>
        [Description("Range has changed.")]
        public event RangeChangedEventHandler RangeChanged
        {
            // Subscribes without a lock. It reads the current delegate, builds the combined one
            // and swaps it in with CompareExchange, and retries if another thread replaced the
            // field in the meantime, so no subscription is lost.
            add
            {
                RangeChangedEventHandler rangeChangedEventHandler = m_rangeChangedHandler;
                RangeChangedEventHandler rangeChangedEventHandler2;
                do
                {
                    rangeChangedEventHandler2 = rangeChangedEventHandler;
                    RangeChangedEventHandler value2 = (RangeChangedEventHandler)Delegate.Combine(rangeChangedEventHandler2, value);
                    rangeChangedEventHandler = System.Threading.Interlocked.CompareExchange(ref m_rangeChangedHandler, value2, rangeChangedEventHandler2);
                }
                while (rangeChangedEventHandler != rangeChangedEventHandler2);
            }

            // Unsubscribes with the same compare-and-swap retry loop as add, using Delegate.Remove
            // on the snapshot it read.
            remove
            {
                RangeChangedEventHandler rangeChangedEventHandler = m_rangeChangedHandler;
                RangeChangedEventHandler rangeChangedEventHandler2;
                do
                {
                    rangeChangedEventHandler2 = rangeChangedEventHandler;
                    RangeChangedEventHandler value2 = (RangeChangedEventHandler)Delegate.Remove(rangeChangedEventHandler2, value);
                    rangeChangedEventHandler = System.Threading.Interlocked.CompareExchange(ref m_rangeChangedHandler, value2, rangeChangedEventHandler2);
                }
                while (rangeChangedEventHandler != rangeChangedEventHandler2);
            }
        }


        [Description("The delegate to use for handlers that receive the SupplyCustomRealString event.")]
        public delegate void SupplyCustomRealStringEventHandler(object sender, SupplyCustomRealStringEventArgs e);

        /// <summary>
        /// Event to format Real as a custom string.
        /// </summary>
        [Description("Event to format Real as a custom string.")]
        public event SupplyCustomRealStringEventHandler SupplyCustomRealString;

        [Description("The delegate to use for handlers that receive the SupplyCustomImgString event.")]
        public delegate void SupplyCustomImgStringEventHandler(object sender, SupplyCustomImgStringEventArgs e);

        /// <summary>
        /// Event to format imaginary value as a custom string.
        /// </summary>
        [Description("Event to format imaginary value as a custom string.")]
        public event SupplyCustomImgStringEventHandler SupplyCustomImgString;

        #region Dispatch Methods

        /// <summary>
        /// Raises RangeChanged only while mucsl is true and a handler exists, passing this axis and
        /// the current m_dRefValue. It leaves cancelRendering as the caller set it.
        /// </summary>
        internal void OnRangeChanged(ref bool cancelRendering)
        {
            if (mucsl && m_rangeChangedHandler != null)
            {
                m_rangeChangedHandler(this, new RangeChangedSmithEventArgs(this, m_dRefValue));
            }
        }
        #endregion Dispatch Methods

        #endregion Events

        #region Override 

        #region Construction and Destruction
        /// <summary>
        /// Builds the tick style and both grid options and pushes them into their dependency
        /// properties before base.Construct. The real options must come first, because
        /// CreateGridOptionsImg reads m_GridOptionsReal.
        /// </summary>
        protected override void Construct()
        {
            CreateAngularTickStyle();
            CreateGridOptionsReal();
            CreateGridOptionsImg();
            // Each SetCurrentValue passes the instance already held in the field. The change
            // callbacks see the same reference and neither replace nor dispose it.
            SetCurrentValue(AngularTickStyleProperty, m_AngularTickStyle);
            SetCurrentValue(GridRealProperty, m_GridOptionsReal);
            SetCurrentValue(GridImgProperty, m_GridOptionsImg);
            base.Construct();
        }
        /// <summary>
        /// Non-serialized fields are not re-initialized on deserialization, so the drag snapshot is
        /// reset to the default of 50 here.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            m_dRefValueAtDragStart = m_dRefValueDefault;
        }

        /// <summary>
        /// Child objects are disposed only when disposing is true, but the references are cleared
        /// on both paths. The base class is disposed last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_labelDrawersReal != null)
                {
                    m_labelDrawersReal.DisposeAllAndClear();
                }

                if (m_labelDrawersImg != null)
                {
                    m_labelDrawersImg.DisposeAllAndClear();
                }

                if (m_AngularTickStyle != null)
                {
                    m_AngularTickStyle.Dispose();
                }

                if (m_GridOptionsReal != null)
                {
                    m_GridOptionsReal.Dispose();
                }

                if (m_GridOptionsImg != null)
                {
                    m_GridOptionsImg.Dispose();
                }
            }

            m_labelDrawersReal = null;
            m_labelDrawersImg = null;
            m_GridOptionsReal = null;
            m_GridOptionsImg = null;
            m_cursorAxisDrag = null;
            m_AngularTickStyle = null;
            base.Dispose(disposing);
        }

        #endregion

        #region Data Load

        /// <summary>
        /// Builds the labels font and disposes any previous font reference before wrapping the new
        /// one. It then publishes the new one through LabelsFontProperty.
        /// </summary>
        protected override void CreateLabelsFont()
        {
            m_labelsFont = LCFontDef.mttta(FontFamilyHandler.mtumg);
            if (m_labelsFontRef != null)
            {
                m_labelsFontRef.Dispose();
            }

            m_labelsFontRef = Funct.mtqrg(m_labelsFont, this);
            SetCurrentValue(LabelsFontProperty, m_labelsFontRef);
        }

        /// <summary>
        /// Replaces any existing tick style with one of line length 8, Near alignment and a color
        /// from DefaultColors.mtukm. The fields are set first and then mirrored into the style's
        /// dependency properties, so the fields and the property reads agree.
        /// </summary>
        private void CreateAngularTickStyle()
        {
            if (m_AngularTickStyle != null)
            {
                m_AngularTickStyle.Dispose();
            }
            m_AngularTickStyle = new AxisTickStyleRound(this);
            m_AngularTickStyle.m_iLineLength = 8;
            ChartTools.mtufp(ref m_AngularTickStyle.m_colorUI, DefaultColors.mtukm, ref m_AngularTickStyle.mtsnw);
            m_AngularTickStyle.m_enumAlignment = Alignment.Near;
            m_AngularTickStyle.SetCurrentValue(AxisTickStyle.LineLengthProperty, m_AngularTickStyle.m_iLineLength);
            m_AngularTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, m_AngularTickStyle.m_colorUI);
            m_AngularTickStyle.SetCurrentValue(AxisTickStyle.AlignmentProperty, m_AngularTickStyle.m_enumAlignment);
            SetCurrentValue(AngularTickStyleProperty, m_AngularTickStyle);
        }

        protected virtual void CreateGridOptionsReal()
        {
            if (m_GridOptionsReal != null)
            {
                m_GridOptionsReal.Dispose();
            }

            m_GridOptionsReal = new GridOptionsSmith(this);
            // Same color as the default with a third of its alpha, using integer division: an
            // alpha of 255 becomes 85.
            ColorRD colorR = ColorRD.FromArgb(DefaultColors.mtukm.A / 3, (int)DefaultColors.mtukm.R, (int)DefaultColors.mtukm.G, (int)DefaultColors.mtukm.B);

            ChartTools.mtufq(ref m_GridOptionsReal.mtsnw, colorR, ref m_GridOptionsReal.m_colorUI);
        }

        /// <summary>
        /// Disposes any previous instance and copies the color of the real grid options, so
        /// m_GridOptionsReal must already exist when this runs.
        /// </summary>
        protected virtual void CreateGridOptionsImg()
        {
            if (m_GridOptionsImg != null)
            {
                m_GridOptionsImg.Dispose();
            }

            m_GridOptionsImg = new GridOptionsSmith(this);
            ChartTools.mtufq(ref m_GridOptionsImg.mtsnw, m_GridOptionsReal.mtsnw, ref m_GridOptionsImg.m_colorUI);
        }

        /// <summary>
        /// Keeps the base angular grid but quarters its alpha, for example 200 to 50, and hides it
        /// by default.
        /// </summary>
        protected override void CreateGridOptionsAngular()
        {
            base.CreateGridOptionsAngular();
            ChartTools.mtufq(ref m_gridOptionsAngular.mtsnw, ColorRD.FromArgb(m_gridOptionsAngular.mtsnw.A / 4, m_gridOptionsAngular.mtsnw), ref m_gridOptionsAngular.m_colorUI);
            m_gridOptionsAngular.Visible = false;
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Sets mucya and mucyb and releases every cached execution, including mucyd and mucyg, so
        /// the next draw starts from nothing. The base class then frees its own data.
        /// </summary>
        internal override void FreeDrawData()
        {
            mucya = true;
            mucyb = true;
            Funct.mttkg(m_executionReal);
            m_executionReal = null;
            Funct.mttkg(m_executionImg);
            m_executionImg = null;
            Execution.mtsbk(m_executionsReal);
            Execution.mtsbk(m_executionsImg);
            m_executionsReal = null;
            m_executionsImg = null;
            Execution.mttrk(ref mucyd);
            Execution.mttrk(ref mucyg);
            base.FreeDrawData();
        }

        /// <summary>
        /// A change from the angular tick style sets mucya and drops the cached mucye. A change
        /// whose sender is the scale nib sets mucya. The notification then goes to the base with
        /// this axis as sender.
        /// </summary>
        internal override void muegl(object sender, object source, uint changeFlags, string propertyName)
        {
            if (source == m_AngularTickStyle)
            {
                mucya = true;
                Funct.mttkg(mucye);
                mucye = null;
            }

            if (sender == m_scaleNib)
            {
                mucya = true;
            }

            base.muegl(this, source, changeFlags, propertyName);
        }

        internal bool IsGridDirty
        {
            get
            {
                // True when mucyb is set, when either grid options has dirty gridline settings, or
                // when the tick style is visible and mucye is null. Otherwise it is true only if
                // the angular labels are visible and mucyd is null.
                if (!mucyb && (m_GridOptionsReal == null || !m_GridOptionsReal.m_bIsGridlineSettingsDirty) && (m_GridOptionsImg == null || !m_GridOptionsImg.m_bIsGridlineSettingsDirty) && (m_AngularTickStyle == null || !m_AngularTickStyle.Visible || mucye != null))
                {
                    return m_bAngularLabelsVisible && mucyd == null;
                }

                return true;
            }
        }

        #endregion

        #region Link Methods

        /// <summary>
        /// Does nothing when the value is unchanged. Otherwise it stores the value, raises
        /// RangeChanged and then notifies through muegl with flag 128.
        /// </summary>
        private void SetReferenceValue(double value)
        {
            if (m_dRefValue != value)
            {
                m_dRefValue = value;
                bool cancelRendering = false;
                OnRangeChanged(ref cancelRendering);
                if (!cancelRendering)
                {
                    muegl(this, this, 128u, "");
                }
            }
        }

        /// <summary>
        /// Always sets mucyb, even when the value is the same.
        /// </summary>
        private void SetShowAbsoluteValues(bool value)
        {
            m_bShowAbsValues = value;
            mucyb = true;
        }

        /// <summary>
        /// Returns true only when the instance changes. A null value rebuilds the default options,
        /// and another instance replaces the old one, which is disposed, and is attached to this
        /// axis with muegn.
        /// </summary>
        private bool SetGridReal(GridOptionsSmith value)
        {
            if (m_GridOptionsReal != value)
            {
                if (value == null)
                {
                    CreateGridOptionsReal();
                }
                else
                {
                    if (m_GridOptionsReal != null)
                    {
                        m_GridOptionsReal.Dispose();
                    }

                    m_GridOptionsReal = value;
                    if (m_GridOptionsReal != null)
                    {
                        m_GridOptionsReal.muegn(this);
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Follows the same rules as SetGridReal for the imaginary grid. A null value rebuilds the
        /// defaults from the real grid's color.
        /// </summary>
        private bool SetGridImg(GridOptionsSmith value)
        {
            if (m_GridOptionsImg != value)
            {
                if (value == null)
                {
                    CreateGridOptionsImg();
                }
                else
                {
                    if (m_GridOptionsImg != null)
                    {
                        m_GridOptionsImg.Dispose();
                    }

                    m_GridOptionsImg = value;
                    if (m_GridOptionsImg != null)
                    {
                        m_GridOptionsImg.muegn(this);
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true only for a different, non-null style, which is then attached with muegn. A
        /// null value clears the field and returns false.
        /// </summary>
        private bool SetAngularTickStyle(AxisTickStyleRound value)
        {
            if (m_AngularTickStyle == value)
            {
                return false;
            }

            m_AngularTickStyle = value;
            if (m_AngularTickStyle != null)
            {
                m_AngularTickStyle.muegn(this);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets mucyb only on a real change and reports whether one happened.
        /// </summary>
        private bool SetGridType(GridTypeSmith value)
        {
            if (m_GridType != value)
            {
                m_GridType = value;
                mucyb = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true on any change, but only the Distance grid type sets mucyb, since the
        /// spacing applies to that type.
        /// </summary>
        private bool SetGridSpacing(double value)
        {
            if (m_dGridSpacing != value)
            {
                m_dGridSpacing = value;
                if (m_GridType == GridTypeSmith.Distance)
                {
                    mucyb = true;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true and sets mucyb only when the value differs.
        /// </summary>
        private bool SetDrawGridOutside(bool value)
        {
            if (value != m_bDrawGridOutside)
            {
                m_bDrawGridOutside = value;
                mucyb = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Forwards the request to the SupplyCustomImgString subscribers with this axis as sender
        /// and ignores o. Without subscribers the args stay as the caller built them.
        /// </summary>
        protected void AxisEventToString(object o, SupplyCustomImgStringEventArgs args)
        {
            if (SupplyCustomImgString != null)
            {
                SupplyCustomImgString(this, args);
            }
        }

        /// <summary>
        /// Forwards the request to the SupplyCustomRealString subscribers in the same way.
        /// </summary>
        protected void AxisEventToString(object o, SupplyCustomRealStringEventArgs args)
        {
            if (SupplyCustomRealString != null)
            {
                SupplyCustomRealString(this, args);
            }
        }

        /// <summary>
        /// Attaches this axis to its owner, which must be a ViewSmithBase or null; any other type
        /// throws ArgumentException. It then attaches each child it holds and returns true if any
        /// attach reported a change. A change from either grid options also sets mucyb.
        /// </summary>
        internal override bool muegn(IChartNodeInt owner)
        {
            bool result = base.muegn(owner);
            ViewSmithBase viewSmithBase = owner as ViewSmithBase;
            if (viewSmithBase == null && owner != null)
            {
                throw new ArgumentException(StringTable.mudtt(77599));
            }

            m_View = viewSmithBase;
            bool flag = false;
            if (m_AngularTickStyle != null)
            {
                result |= m_AngularTickStyle.muegn(this);
            }

            if (m_title != null)
            {
                result |= m_title.muegn(this);
            }

            if (m_units != null)
            {
                result |= m_units.muegn(this);
            }

            if (m_GridOptionsReal != null)
            {
                flag |= m_GridOptionsReal.muegn(this);
            }

            if (m_GridOptionsImg != null)
            {
                flag |= m_GridOptionsImg.muegn(this);
            }

            result |= flag;
            if (flag)
            {
                mucyb = true;
            }

            if (m_scaleNib != null)
            {
                result |= m_scaleNib.muegn(this);
            }

            return result;
        }

        #endregion

        #region User Interaction

        /// <summary>
        /// Handles one pointer event. It returns false at once while the axis is hidden. The base
        /// always gets handled set to true. The previous hover state is saved in mucxy before hit
        /// testing.
        /// </summary>
        internal override bool muegv(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType eventType, UserInteractionContext context, bool handled, bool blocked, bool isTopMost)
        {
            if (!m_bVisible)
            {
                return false;
            }

            base.muegv(args, eventType, context, true, blocked, isTopMost);
            mucxy = m_mouseOverState;
            m_mouseOverState = conat.mtqyt;
            if (!blocked)
            {
                // Hit tests in a fixed order: the scaling area, then the diameter axis line, then
                // the angular circle. The first match wins.
                if (m_bAllowMouseScaling && muczc(mucyl, args))
                {
                    m_mouseOverState = conat.muczz;
                }
                else if (m_bDiamAxisLineVisible && muczd(m_iMouseX, m_iMouseY))
                {
                    m_mouseOverState = conat.mucqy;
                }
                else if (m_bAngularAxisCircleVisible && mucze(m_iMouseX, m_iMouseY))
                {
                    m_mouseOverState = conat.muczx;
                }
            }

            if (m_mouseOverState != conat.mtqyt)
            {
                HandleOver();
            }
            else
            {
                HandleNotOver();
            }

            // Hovering while Idle moves the state to IdleOver.
            if (m_mouseOverState != conat.mtqyt && mtwlw == UserInteractiveObject.InteractionState.Idle)
            {
                mtwlw = UserInteractiveObject.InteractionState.IdleOver;
            }

            // A change in hover state sets mtwly.
            if (mucxy != m_mouseOverState)
            {
                mtwly = true;
            }

            if (mtwlw == UserInteractiveObject.InteractionState.Selecting)
            {
                // On mouse down the reference value is saved for the drag. The diameter line and
                // the scaling area choose a drag mode only when mouse scaling is allowed. Any
                // other hover state clears the mode and returns to IdleOver.
                if (eventType == UserInteractiveDeviceEventType.Down)
                {
                    m_dRefValueAtDragStart = m_dRefValue;
                    switch (m_mouseOverState)
                    {
                        case conat.mucqy:
                            if (m_bAllowMouseScaling)
                            {
                                mtxcg = conas.muczt;
                            }
                            break;
                        case conat.muczz:
                            if (m_bAllowMouseScaling)
                            {
                                mtxcg = conas.muczw;
                            }
                            break;
                        default:
                            mtxcg = conas.mttov;
                            mtwlw = UserInteractiveObject.InteractionState.IdleOver;
                            break;
                    }

                    mtwly = true;
                    return true;
                }

                // A move while Selecting starts the drag.
                if (eventType == UserInteractiveDeviceEventType.Moved)
                {
                    mtwlw = UserInteractiveObject.InteractionState.Drag;
                }
            }

            if (mtwlw == UserInteractiveObject.InteractionState.Drag)
            {
                // Delta is the horizontal offset from mtwmb to the current mouse X. For example,
                // mtwmb 100 and a mouse at 120 give -20.
                double delta = mtwmb - m_iMouseX;
                switch (mtxcg)
                {
                    case conas.muczt:
                    case conas.muczw:
                        // In the muczw mode with the scale nib not reversed, the sign is flipped,
                        // so the -20 above becomes 20 and the value grows.
                        if (mtxcg != conas.muczt && !m_scaleNib.Reversed)
                        {
                            delta *= -1.0;
                        }

                        if (m_bAllowMouseScaling)
                        {
                            // The ratio is the drag distance relative to the view's mtyiv extent.
                            // Dragging one way shrinks the reference value linearly, and dragging
                            // the other way grows it linearly. Example: a start value of 50 and a
                            // ratio of 0.1 give 50*0.9 = 45 or 50*1.1 = 55.
                            double ratio = Math.Abs(delta / m_View.mtyiv);
                            if (delta < 0.0)
                            {
                                // A ratio of 1 or more makes the result zero or negative, for
                                // example 50*(1-1.2) = -10. OnReferenceValueChanged then raises it
                                // to 1e-8.
                                ReferenceValue = m_dRefValueAtDragStart * (1.0 - ratio);
                            }
                            else
                            {
                                ReferenceValue = m_dRefValueAtDragStart * (1.0 + ratio);
                            }
                        }
                        break;
                    case conas.mttov:
                        break;
                }

                mtwly = true;
                return true;
            }

            // After Release the drag mode is kept, and the state returns to Idle only once the
            // pointer has left the axis. In the other states the mode is cleared.
            if (mtwlw == UserInteractiveObject.InteractionState.Release)
            {
                if (m_mouseOverState == conat.mtqyt)
                {
                    mtwlw = UserInteractiveObject.InteractionState.Idle;
                }
            }
            else
            {
                mtxcg = conas.mttov;
                if (m_mouseOverState == conat.mtqyt)
                {
                    mtwlw = UserInteractiveObject.InteractionState.Idle;
                }
            }

            // Reports whether the interaction state now differs from mtwlx.
            return mtwlw != mtwlx;
        }

        #endregion

        #endregion Override

        #endregion Public Interface

        #region Coordinate Transformation

        /// <summary>
        /// Converts data coordinates to pixel coordinates.
        /// </summary>
        /// <param name="value">Data Coordinates</param>
        /// <param name="useDIP">Use DIP instead of pixels</param>
        /// <returns>Pixel Coordinates</returns>
        public override PointFloat ValueToCoord(IPointRound value, bool useDIP = true)
        {
            // A PointSmith is converted as is, and any other IPointSmith is copied into a new
            // PointSmith. Every other value gives NaNPoint.
            if (value is PointSmith)
            {
                PointSmith point = (PointSmith)value;
                return ValueToCoord(point, useDIP);
            }
            if (value is IPointSmith)
            {
                IPointSmith point = (IPointSmith)value;
                return ValueToCoord(new PointSmith(point.RealValue, point.ImgValue, null), useDIP);
            }

            return PointFloat.NaNPoint;
        }

        /// <summary>
        /// Converts data coordinates to pixel coordinates
        /// </summary>
        /// <param name="value">Data Coordinates</param>
        /// <param name="useDIP">Use DIP instead of pixels</param>
        /// <returns>Pixels</returns>
        public PointFloat ValueToCoord(PointSmith value, bool useDIP = true)
        {
            // Requires an attached view. The value is normalized by the reference value with
            // mttjz, placed on the unit circle and then converted by the view to DIPs or pixels.
            // The temporary normalized point is disposed afterwards.
            if (m_View == null)
            {
                throw new ArgumentException(StringTable.mudtt(77747));
            }

            PointFloat result;
            using (PointSmith normVal = value.mttjz(m_dRefValue))
            {
                result = NormalizedToUCValue(normVal);
                m_View.UCValueToCoord(ref result, useDIP);
            }

            return result;
        }

        /// <summary>
        /// Converts data coordinates to pixel coordinates
        /// </summary>
        /// <param name="real">Real-part in data coordinates</param>
        /// <param name="imaginary">Imaginary-part in data coordinates</param>
        /// <param name="x">Pixel X</param>
        /// <param name="y">Pixel Y</param>
        /// <param name="useDIP">Use DIP instead of pixels</param>
        public void ValueToCoord(double real, double imaginary, out float x, out float y, bool useDIP = true)
        {
            // Wraps the two parts in a temporary PointSmith, which is disposed once the
            // coordinates are copied out.
            using (PointSmith point = new PointSmith(real, imaginary, null))
            {
                PointFloat resultCoord = ValueToCoord(point, useDIP);

                x = resultCoord.X;
                y = resultCoord.Y;
            }
        }

        /// <summary>
        /// Converts pixel coordinates to data coodrinates
        /// </summary>
        /// <param name="coord">Pixel Coordinates</param>
        /// <param name="useDIP">Use DIP instead of pixels</param>
        /// <returns>Data Coordinates</returns>
        public PointSmith CoordToValue(PointFloat coord, bool useDIP = true)
        {
            // The inverse of ValueToCoord. The view turns the coordinate into a unit-circle point
            // in place, the point is turned into normalized values, and mtwpc applies the
            // reference value.
            if (m_View == null)
            {
                throw new ArgumentException(StringTable.mudtt(77793));
            }

            m_View.CoordsToUCValue(ref coord, useDIP);
            var normVal = UCValueToNormalized(coord);
            normVal.mtwpc(m_dRefValue);

            return normVal;
        }

        /// <summary>
        /// Converts pixel coordinates to data coodrinates
        /// </summary>
        /// <param name="x">Pixel X</param>
        /// <param name="y">Pixel Y</param>
        /// <param name="real">Real-part in data coordinates</param>
        /// <param name="imaginary">Imaginary-part in data coordinates</param>
        /// <param name="useDIP">Use DIP instead of pixels</param>
        public void CoordToValue(float x, float y, out double real, out double imaginary, bool useDIP = true)
        {
            var point = CoordToValue(new PointFloat(x, y), useDIP);
            // mtwpg carries the real part and mtwpf the imaginary part.
            real = point.mtwpg;
            imaginary = point.mtwpf;
        }

        protected internal double NormImg(double Img)
        {
            // Divides by the reference value: with 50, an imaginary part of 100 becomes 2.
            return Img / m_dRefValue;
        }

        protected internal double NormReal(double Real)
        {
            // Divides by the reference value: with 50, 25 becomes 0.5.
            return Real / m_dRefValue;
        }

        protected double AbsImg(double Img)
        {
            // Multiplies by the reference value, so it undoes NormImg.
            return Img * m_dRefValue;
        }

        protected internal double AbsReal(double Real)
        {
            // Multiplies by the reference value: with 50, 2 becomes 100.
            return Real * m_dRefValue;
        }

        public double NormToAbs(double value)
        {
            // Uses the real-part helper. Both parts scale by the same m_dRefValue, so this holds
            // for imaginary values as well.
            return AbsReal(value);
        }

        public double AbsToNorm(double value)
        {
            return NormReal(value);
        }

        /// <summary>
        /// Radius of the constant-reactance circle, 1/x: x = 2 gives 0.5. Zero gives infinity under
        /// double division.
        /// </summary>
        internal static double ReactanceCircleRadius(double reactance, double scale = 1.0)
        {
            return 1.0 / reactance * scale;
        }

        internal static double ResistanceCircleRadius(double resistance, double scale = 1.0)
        {
            // Radius of the constant-resistance circle, 1/(1+r): r = 0 gives the unit circle and r
            // = 1 gives 0.5.
            return 1.0 / (1.0 + resistance) * scale;
        }

        internal static double ReactanceFromRadius(double radius, double scale = 1.0)
        {
            // Inverse of ReactanceCircleRadius: a radius of 0.5 gives 2.
            return scale / radius;
        }

        internal static double ResistanceFromRadius(double radius, double scale = 1.0)
        {
            // Inverse of ResistanceCircleRadius: a radius of 0.5 gives 1.
            return scale / radius - 1.0;
        }

        /// <summary>
        /// Normalizes with mttjz a PointSmith not yet marked normalized, and copies any other
        /// IPointSmith before normalizing it with mtwpb. It then places the result on the unit
        /// circle.
        /// </summary>
        public PointFloat ValueToUCValue(IPointSmith point)
        {
            PointSmith p;
            if (point is PointSmith)
            {
                p = point as PointSmith;
                // A PointSmith not yet normalized goes through mttjz, and other values through
                // mtwpb. Both take the reference value.
                if (!p.m_bNormalized)
                {
                    p = p.mttjz(m_dRefValue);
                }
            }
            else
            {
                p = new PointSmith(point);
                p.mtwpb(m_dRefValue);
            }

            return NormalizedToUCValue(p);
        }

        internal PointFloat NormalizedToUCValue(PointSmith point)
        {
            return NormalizedToUCValue(new PointDouble(point.mtwpg, point.mtwpf));
        }

        internal PointFloat NormalizedToUCValue(PointDouble point)
        {
            // The resistance circle of radius a is centred at (1-a, 0) and the reactance circle of
            // radius b at (1, b). The result is their crossing other than (1, 0), reached by the
            // angle 2*atan2(b, a) around the resistance centre. For r=0, x=1 this gives (0, 1),
            // and for r=1, x=0 it gives (0, 0), matching (z-1)/(z+1).
            double num = ResistanceCircleRadius(point.X);
            double num2 = ReactanceCircleRadius(point.Y);
            double num3 = 2.0 * Math.Atan2(num2, num);
            double num4 = Math.Cos(num3) * num;
            double num5 = Math.Sin(num3) * num;
            return new PointFloat((float)(1.0 - num + num4), (float)num5);
        }

        internal PointSmith UCValueToNormalized(PointFloat point)
        {
            // Measures the distance d and the angle from (1, 0), through which both circles pass.
            // Each radius is d/2 over the cosine of the chord angle. For (0, 1): d = √2 and angle
            // π/4 give radii of 1 and 1, so r = 0 and x = 1. The result is marked as normalized.
            double num = (double)point.X - 1.0;
            double num2 = point.Y;
            double num3 = Math.Sqrt(Math.Pow(num, 2.0) + Math.Pow(num2, 2.0));
            double num4 = Math.Atan2(num2, 0.0 - num);
            double num5 = num3 / 2.0 / Math.Cos(num4);
            double num6 = Math.PI / 2.0 - num4;
            double num7 = num3 / 2.0 / Math.Cos(num6);
            return new PointSmith(ResistanceFromRadius(num5, 1.0), ReactanceFromRadius(num7), null)
            {
                m_bNormalized = true
            };
        }

        /// <summary>
        /// Converts the object to its corresponding string representation.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        #endregion

        #region Coordinate system conversion things

        internal override PointFloat muelb(BorderedFilledTitle title)
        {
            // The title's mtwmt position is read as real and imaginary data values and converted
            // to pixels, not DIPs, before Funct.mttjf.
            return Funct.mttjf(ValueToCoord(new PointSmith(title.mtwmt.m_X, title.mtwmt.m_Y, null), useDIP: false));
        }

        internal override conau muelc()
        {
            // Describes the angular ticks. With no tick style it gives hidden, width 1, color 0,
            // length 5 and Centre alignment. mudae and mudaf are always 0 and false.
            return new conau
            {
                mudaa = m_AngularTickStyle != null && m_AngularTickStyle.m_bVisible,
                mudab = (m_AngularTickStyle != null) ? m_AngularTickStyle.TickMarkWidth : 1,
                mudac = ((m_AngularTickStyle != null) ? m_AngularTickStyle.mtsnw.mtssf() : 0),
                mudad = ((m_AngularTickStyle != null) ? m_AngularTickStyle.m_iLineLength : 5),
                mudae = 0f,
                mudaf = false,
                mudag = (m_AngularTickStyle != null) ? m_AngularTickStyle.m_enumAlignment : Alignment.Centre
            };
        }

        #endregion

        #region IChartNode

        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return null;
        }

        #endregion IChartNode

        #region Properties

        /// <summary>
        /// Stores any count, but invalidates the view with flag 1024 only when it is positive.
        /// </summary>
        protected override void SetGridDivCount(int iNew)
        {
            m_iGridDivCount = iNew;
            if (m_iGridDivCount > 0)
            {
                InvalidateView(1024u);
            }
        }

        /// <summary>
        /// Returns the tick line length, or 0 when there is no tick style.
        /// </summary>
        internal override int mueld()
        {
            if (m_AngularTickStyle == null)
            {
                return 0;
            }

            return m_AngularTickStyle.m_iLineLength;
        }
        #endregion

        #region Helper Func

        /// <summary>
        /// Passes the flags to the view's mtvhe. Without an attached view it does nothing.
        /// </summary>
        private void InvalidateView(uint changeFlags)
        {
            if (m_ViewBase != null)
            {
                m_ViewBase.mtvhe(changeFlags, null);
            }
        }


        #endregion

        #region DependencyProperties
        /// <summary>
        /// Returns early when the new value is already held, as after CreateAngularTickStyle.
        /// Otherwise it invalidates with flag 1024 whatever the setter returns.
        /// </summary>
        internal static void OnAngularTickStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisSmithBase axisSmithBase = (AxisSmithBase)d;
            AxisTickStyleRound axisTickStyleRound = (AxisTickStyleRound)e.NewValue;
            if (axisSmithBase.m_AngularTickStyle == axisTickStyleRound)
            {
                return;
            }

            axisSmithBase.SetAngularTickStyle(axisTickStyleRound);
            axisSmithBase.InvalidateView(1024u);
        }

        /// <summary>
        /// A null new value rebuilds the default options. The view is invalidated only when the
        /// instance changed and m_View is attached.
        /// </summary>
        private static void OnGridRealChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisSmithBase axisSmithBase = d as AxisSmithBase;
            if (axisSmithBase.SetGridReal(e.NewValue as GridOptionsSmith) && axisSmithBase.m_View != null)
            {
                axisSmithBase.InvalidateView(0u);
            }
        }

        /// <summary>
        /// Uses the same rules as OnGridRealChanged for the imaginary grid.
        /// </summary>
        private static void OnGridImgChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisSmithBase axisSmithBase = d as AxisSmithBase;
            if (axisSmithBase.SetGridImg(e.NewValue as GridOptionsSmith) && axisSmithBase.m_View != null)
            {
                axisSmithBase.InvalidateView(0u);
            }
        }

        /// <summary>
        /// The default is null, and Construct fills the value in.
        /// </summary>
        public static readonly DependencyProperty GridRealProperty = DependencyProperty.Register(StringTable.mudtt(77783), typeof(GridOptionsSmith), typeof(AxisSmithBase), new PropertyMetadata(null, OnGridRealChanged));

        public static readonly DependencyProperty GridImgProperty = DependencyProperty.Register(StringTable.mudtt(77366), typeof(GridOptionsSmith), typeof(AxisSmithBase), new PropertyMetadata(null, OnGridImgChanged));

        public static readonly DependencyProperty AngularTickStyleProperty = DependencyProperty.Register(StringTable.mudtt(77326), typeof(AxisTickStyle), typeof(AxisSmithBase), new PropertyMetadata(null, OnAngularTickStyleChanged));
        /// <summary>
        /// Clamps to 1e-8 before storing, so a 0 assigned to ReferenceValue still reads back as 0
        /// while the conversions use 1e-8.
        /// </summary>
        private static void OnReferenceValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisSmithBase axisSmithBase = d as AxisSmithBase;
            if (e.NewValue != e.OldValue)
            {
                axisSmithBase.SetReferenceValue(Math.Max((double)e.NewValue, 1E-08));
                axisSmithBase.InvalidateView(0u);
            }
        }

        /// <summary>
        /// The default of 50.0 matches m_dRefValueDefault.
        /// </summary>
        public static readonly DependencyProperty ReferenceValueProperty = DependencyProperty.Register(StringTable.mudtt(77343), typeof(double), typeof(AxisSmithBase), new PropertyMetadata(50.0, OnReferenceValueChanged));

        /// <summary>
        /// Passes the negation to SetDrawGridOutside and invalidates only when that reports a
        /// change.
        /// </summary>
        private static void OnClipGridInsideGraphChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisSmithBase axisSmithBase = d as AxisSmithBase;
            if (e.NewValue != e.OldValue && axisSmithBase.SetDrawGridOutside(!(bool)e.NewValue))
            {
                axisSmithBase.InvalidateView(0u);
            }
        }

        /// <summary>
        /// The default of true corresponds to the default false of m_bDrawGridOutside.
        /// </summary>
        public static readonly DependencyProperty ClipGridInsideGraphProperty = DependencyProperty.Register(StringTable.mudtt(77422), typeof(bool), typeof(AxisSmithBase), new PropertyMetadata(true, OnClipGridInsideGraphChanged));

        /// <summary>
        /// Changes are handled by muczn.
        /// </summary>
        public static readonly DependencyProperty RealAxisLineVisibleProperty = DependencyProperty.Register(StringTable.mudtt(77426), typeof(bool), typeof(AxisRoundBase), new PropertyMetadata(true, muczn));
        /// <summary>
        /// Invalidates only when SetGridType reports a change.
        /// </summary>
        private static void OnGridTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisSmithBase axisSmithBase = d as AxisSmithBase;
            if (e.NewValue != e.OldValue && axisSmithBase.SetGridType((GridTypeSmith)e.NewValue))
            {
                axisSmithBase.InvalidateView(0u);
            }
        }

        public static readonly DependencyProperty GridTypeProperty = DependencyProperty.Register(StringTable.mudtt(77382), typeof(GridTypeSmith), typeof(AxisSmithBase), new PropertyMetadata(GridTypeSmith.Distance, OnGridTypeChanged));
        /// <summary>
        /// Invalidates whenever the spacing changes, even though only the Distance grid type sets
        /// mucyb.
        /// </summary>
        private static void OnGridDivSpacingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisSmithBase axisSmithBase = d as AxisSmithBase;
            if (e.NewValue != e.OldValue && axisSmithBase.SetGridSpacing((double)e.NewValue))
            {
                axisSmithBase.InvalidateView(0u);
            }
        }

        /// <summary>
        /// The default of 80.0 matches m_dDefaultGridSpacing.
        /// </summary>
        public static readonly DependencyProperty GridDivSpacingProperty = DependencyProperty.Register(StringTable.mudtt(77407), typeof(double), typeof(AxisSmithBase), new PropertyMetadata(80.0, OnGridDivSpacingChanged));

        /// <summary>
        /// Stores the flag, which always sets mucyb, and invalidates the view.
        /// </summary>
        private static void OnShowAbsoluteValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisSmithBase axisSmithBase = d as AxisSmithBase;
            if (e.NewValue != e.OldValue)
            {
                axisSmithBase.SetShowAbsoluteValues((bool)e.NewValue);
                axisSmithBase.InvalidateView(0u);
            }
        }

        public static readonly DependencyProperty ShowAbsoluteValuesProperty = DependencyProperty.Register(StringTable.mudtt(77486), typeof(bool), typeof(AxisSmithBase), new PropertyMetadata(true, OnShowAbsoluteValuesChanged));

        #endregion
    }
}

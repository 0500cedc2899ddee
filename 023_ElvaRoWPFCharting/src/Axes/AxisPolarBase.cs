/*
 * Defines a polar chart axis. It maps angle-and-amplitude values to screen points around a centre
 * and maps screen points back to values. It also keeps the amplitude range, the division settings
 * and the tick and grid styles. Range setters clamp the range, keep either the division count or
 * the division size, raise RangeChanged, invalidate the cached ranges of attached series and
 * report the change through SetChanged. Geometry built during rendering is held in NonSerialized
 * fields, which FreeDrawData releases. RegisterUiSignal turns mouse presses and drags into
 * scrolling, scaling or rotating by calling the same public setters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Extensions;
using ElvaRo.WPF.Charting.SeriesPolar;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.TypeConverters;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.ViewPolar;
using ElvaRo.WPF.Charting.Views.ViewRound;
using ElvaRo.WPF.GDI2DNS;
using Color = System.Windows.Media.Color;

namespace ElvaRo.WPF.Charting.Axes
{
    /// <summary>
    /// Base class for polar axes.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Base class for polar axes.")]
    public class AxisPolarBase : AxisRoundBase
    {
        /// <summary>
        /// View the axis is located at.
        /// </summary>
        protected ViewPolarBase m_View;

        /// <summary>
        /// Style of the major division ticks. Its colour is also the source of the default colours
        /// of the minor ticks and the major grid, so it must exist before those are created.
        /// </summary>
        internal AxisTickStyleRound m_majorTickStyle;

        /// <summary>
        /// The delegate to use for handlers that receive the RangeChanged event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the RangeChanged event.")]
        public delegate void RangeChangedEventHandler(object sender, RangeChangedPolarEventArgs e);

        /// <summary>
        /// The delegate to use for handlers that receive the SupplyCustomAmplitudeString event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the SupplyCustomAmplitudeString event.")]
        public delegate void SupplyCustomAmplitudeStringEventHandler(object sender, SupplyCustomAmplitudeStringEventArgs e);

        /// <summary>
        /// Style of the minor division ticks; its colour is the source of the minor grid's default
        /// colour.
        /// </summary>
        internal AxisTickStyleRound m_minorTickStyle;
        /// <summary>
        /// Number of minor divisions per major division; the MinorDivCount setter keeps it above
        /// zero.
        /// </summary>
        internal int m_iMinorDivCount = 5;

        /// <summary>
        /// Grid styles drawn at major and minor divisions; each has this axis set as its parent.
        /// </summary>
        internal GridOptionsRound m_majorGrid, m_minorGrid;

        #region --- Private fields --------------------------------------------------

        [NonSerialized]
        internal string m_strLabelCache;

        /// <summary>
        /// Array with the labels to draw.
        /// </summary>
        [NonSerialized]
        internal List<TextD2D> mlistLabels = new List<TextD2D>();

        /// <summary>
        /// Minor tick geometry from the last render, released by FreeDrawData or when the minor
        /// tick style is replaced.
        /// </summary>
        [NonSerialized]
        internal GeometryD2D mpathRenderedMinorTicks;

        /// <summary>
        /// Minor grid geometry from the last render; null until it is rebuilt.
        /// </summary>
        [NonSerialized]
        internal List<GeometryD2D> mlistRenderedMinorGrid;

        /// <summary>
        /// Major grid geometry from the last render; null until it is rebuilt.
        /// </summary>
        [NonSerialized]
        internal List<GeometryD2D> mlistRenderedMajorGrid;

        /// <summary>
        /// Grid geometry along the amplitude axis from the last render, released by FreeDrawData.
        /// </summary>
        [NonSerialized]
        internal GeometryD2D mpathRenderedGridsDiameter;

        /// <summary>
        /// Amplitude minimum at the moment a scroll or scale drag began; each drag step is applied
        /// to this snapshot, not to the current value, so the offsets do not add up.
        /// </summary>
        [NonSerialized]
        private double mdMouseDragMinAtStart;

        /// <summary>
        /// Amplitude maximum at the moment a scroll or scale drag began; dDiff in RegisterUiSignal
        /// also uses it to turn pixels into amplitude.
        /// </summary>
        [NonSerialized]
        private double mdMouseDragMaxAtStart;

        /// <summary>
        /// Screen angle of the press point when a drag starts, and the angle origin at that moment;
        /// a rotate drag adds the angular change to the stored origin.
        /// </summary>
        protected double m_dDragStartAngle;
        protected double m_dOrigAngleAtDragStart;

        /// <summary>
        /// When set, drag offsets are rounded to multiples of the major division size.
        /// DragSnapToDiv keeps it opposite to m_bKeepDivCount.
        /// </summary>
        internal bool m_bMouseDragSnapToDiv;

        /// <summary>
        /// When set, the maximum amplitude is drawn at the inner radius and the minimum at the
        /// outer radius.
        /// </summary>
        internal bool m_bAmplitudeReversed;
        internal bool m_bAmplitudeLabelsVisible = true;

        [NonSerialized]
        internal double m_dAmplitudeAxisAngleRadUI;

        #endregion


        #region --- Operations ------------------------------------------------------

        /// <summary>
        /// Backing delegate of RangeChanged; its add and remove accessors update it through
        /// compare-exchange loops.
        /// </summary>
        [field: NonSerialized]
        private RangeChangedEventHandler m_RangeChanged;

        /// <summary>
        /// Event to format amplitude as a custom string.
        /// </summary>
        [field: NonSerialized]
        [Description("Event to format amplitude as a custom string.")]
        public event SupplyCustomAmplitudeStringEventHandler SupplyCustomAmplitudeString;

        /// <summary>
        /// Chooses what a range change keeps: true keeps m_iGridDivCount and recomputes the
        /// division size, false keeps the size and recomputes the count.
        /// </summary>
        internal bool m_bKeepDivCount = true;
        /// <summary>
        /// Inner margin in pixels between this axis and the next one; it is changed through
        /// SetMarginInner.
        /// </summary>
        internal int m_iMarginInner = 5;
        internal bool m_bAllowMouseScrolling = true;
        /// <summary>
        /// Whether angular ticks are drawn; it is passed to the renderer through
        /// GetAngularTickSettings.
        /// </summary>
        protected bool m_bAngularTicksVisible = true;

        #endregion


        #region --- Construct & dispose ---------------------------------------------

        /// <summary>
        /// Creates a new axis object.
        /// </summary>
        protected AxisPolarBase(ViewPolarBase owner)
            : base(owner)
        {
            // Keeps the owner typed as a polar view so that the series lookup in
            // UpdateSeriesRangeCache can use it; the base constructor stores it as a general view.
            m_View = owner;
        }

        /// <summary>
        /// Creates a new axis object.
        /// </summary>
        public AxisPolarBase()
        {
        }

        /// <summary>
        /// The order matters. The minor tick style reads the major tick colour, and each grid reads
        /// a tick colour. Both tick styles must therefore exist before the grids are created.
        /// </summary>
        protected override void Construct()
        {
            //Create sub-objects.
            CreateMajorTickStyle();
            // Creates the minor tick style at half the major tick's alpha.
            CreateMinorTickStyle();

            // Each grid takes a quarter of its tick style's alpha. With a major tick alpha of 255,
            // the major grid gets 63, the minor tick 127 and the minor grid 31.
            CreateMajorGrid();
            CreateMinorGrid();

            // The sub-objects are created before the base class builds its own parts.
            base.Construct();
        }

        /// <summary>
        /// Sub-objects and cached geometry are disposed only when disposing is true. The references
        /// are set to null in both cases, so the axis cannot be used again after this call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases the rendered geometry first. This also replaces mlistLabels with a new
                // empty list, which the next statement clears.
                FreeDrawData();

                if (mlistLabels != null)
                    mlistLabels.DisposeAllAndClear();

                if (m_majorTickStyle != null)
                    m_majorTickStyle.Dispose();
                if (m_minorTickStyle != null)
                    m_minorTickStyle.Dispose();
                if (m_majorGrid != null)
                    m_majorGrid.Dispose();
                if (m_minorGrid != null)
                    m_minorGrid.Dispose();
            }
            // Nulling these fields lets later null checks, such as the ones in SetParent and
            // GetTickLength, skip objects that are gone.
            m_majorGrid = null;
            m_minorGrid = null;
            mlistLabels = null;

            m_View = null;
            mpathRenderedGridsDiameter = null;
            m_majorTickStyle = null;
            m_minorTickStyle = null;

            base.Dispose(disposing);
        }

        protected override void CreateLabelsFont()
        {
            // Takes the system font for axis labels and keeps a reference built from it.
            // OnDeserialized rebuilds the font from this reference, since the font is restored
            // through the reference.
            m_labelsFont = CanvasConsts.GetSystemFont(FontType.AxisLabels);
            m_labelsFontRef = m_labelsFont.ToFontReference(this);
        }

        private void CreateMajorTickStyle()
        {
            // The tick style is created with this axis as its owner, and its default fields are
            // then changed directly.
            m_majorTickStyle = new AxisTickStyleRound(this);

            // Tweak defaults.
            m_majorTickStyle.m_iLineLength = 8;
            // Gives the major ticks the default axis colour.
            ChartTools.SetColor(ref m_majorTickStyle.m_colorUI, DefaultColors.Axis, ref m_majorTickStyle.m_color);
            m_majorTickStyle.m_enumAlignment = Alignment.Near;
        }

        private void CreateMinorTickStyle()
        {
            // The minor tick style is created the same way but with a shorter line, 6 pixels
            // against 8 for the major ticks.
            m_minorTickStyle = new AxisTickStyleRound(this);

            // Tweak defaults.
            m_minorTickStyle.m_iLineLength = 6;
            // Copies the major tick colour at half its alpha, using integer division, so minor
            // ticks look fainter in the same hue.
            Color colorUI = ElvaRo.RenderingDefinitions.ColorRD
                .FromArgb(m_majorTickStyle.m_color.A / 2, m_majorTickStyle.m_color.R, m_majorTickStyle.m_color.G, m_majorTickStyle.m_color.B)
                .GetMediaColor();
            // Applies the derived colour to the minor tick style's colour fields.
            ChartTools.SetColor(ref m_minorTickStyle.m_colorUI, colorUI, ref m_minorTickStyle.m_color);
            m_minorTickStyle.m_enumAlignment = Alignment.Near;
        }

        /// <summary>
        /// Requires m_majorTickStyle to be set already, because the grid colour is taken from it.
        /// </summary>
        protected void CreateMajorGrid()
        {
            // The new grid is owned by this axis; its defaults are set below.
            m_majorGrid = new GridOptionsRound(this);

            // Tweak defaults.
            Color colorUI = ElvaRo.RenderingDefinitions.ColorRD
                .FromArgb(m_majorTickStyle.m_color.A / 4, m_majorTickStyle.m_color.R, m_majorTickStyle.m_color.G, m_majorTickStyle.m_color.B)
                .GetMediaColor();

            // Applies a quarter-alpha copy of the major tick colour as the grid colour.
            ChartTools.SetColor(ref m_majorGrid.m_colorUI, colorUI, ref m_majorGrid.m_color);

            // Major grid lines are dotted with a pattern scale of 2, against 1 for the minor grid,
            // so the two can be told apart.
            m_majorGrid.m_enumPattern = LinePattern.Dot;
            m_majorGrid.m_iPatternScale = 2;
            m_majorGrid.m_bVisible = true;
        }

        /// <summary>
        /// Requires m_minorTickStyle to be set already. Because the minor tick alpha is already
        /// half the major tick alpha, the minor grid ends up at about an eighth of it.
        /// </summary>
        protected void CreateMinorGrid()
        {
            // The new grid is owned by this axis; its defaults are set below.
            m_minorGrid = new GridOptionsRound(this);

            // Tweak defaults.
            Color colorUI = new ElvaRo.RenderingDefinitions.ColorRD(
                (byte)(m_minorTickStyle.m_color.A / 4),
                m_minorTickStyle.m_color.R,
                m_minorTickStyle.m_color.G,
                m_minorTickStyle.m_color.B
                )
                .GetMediaColor();

            // Applies a quarter-alpha copy of the minor tick colour as the grid colour.
            ChartTools.SetColor(ref m_minorGrid.m_colorUI, colorUI, ref m_minorGrid.m_color);

            // A dotted pattern at scale 1 separates the minor grid from the major grid.
            m_minorGrid.m_enumPattern = LinePattern.Dot;
            m_minorGrid.m_iPatternScale = 1;
            m_minorGrid.m_bVisible = true;
        }

        #endregion


        #region --- Axis update -----------------------------------------------------

        /// <summary>
        /// Frees all the graphic objects used on last render.
        /// </summary>
        internal override void FreeDrawData()
        {
            // Each cached geometry is disposed and its field set to null. The next render finds
            // nothing cached and rebuilds.
            GeometryD2D.DisposeAndNull(ref mpathRenderedMinorTicks);
            GeometryD2D.DisposeAndNull(ref mxShapeRenderedScaleArcs);
            GeometryD2D.DisposeAndNull(ref mpathRenderedGridsDiameter);
            GeometryD2D.DisposeList(mlistRenderedMajorGrid);
            GeometryD2D.DisposeList(mlistRenderedMinorGrid);

            // Both flags force the next render to recompute the axis layout and the label texts.
            mbAxisInvalid = true;
            mbInvalidateLabels = true;

            // The grid lists are set to null instead of cleared; the render code rebuilds them.
            mlistRenderedMajorGrid = null;
            mlistRenderedMinorGrid = null;

            // Resets the rendered amplitude axis rectangle to an empty one.
            mrectRenderedDiamAxis = new RectangleRD();
            // Labels are disposed and the list is replaced, so no TextD2D from the old render
            // stays reachable.
            mlistLabels.DisposeAllAndClear(); mlistLabels = new List<TextD2D>();
            GeometryD2D.DisposeAndNull(ref mpathTextArc);

            base.FreeDrawData();
        }

        #endregion


        #region --- Properties -----------------------------------------------------

        /// <summary>
        /// Rendered start angle of the angular axis, in radians. It is combined with the angle
        /// origin in UpdateAngleReferenceError.
        /// </summary>
        private double m_dAngleAxisStart;

        /// <summary>
        /// Stores the start angle and refreshes both rendered axis angles, but only when the value
        /// actually changes.
        /// </summary>
        internal double m_dAngleAxisStartUI
        {
            get
            {
                return m_dAngleAxisStart;
            }
            set
            {
                if (m_dAngleAxisStart == value)
                    return;

                m_dAngleAxisStart = value;
                UpdateAngleReferenceError();
            }
        }

        /// <summary>
        /// Recomputes the rendered angles of the angular axis and the amplitude axis from the
        /// origin, the start angle and the amplitude axis angle; the origin changes sign when the
        /// angular axis is reversed.
        /// </summary>
        internal void UpdateAngleReferenceError()
        {
            // dir is -1 when the angular axis is reversed. For example, an origin of π/2 with a
            // start angle of 0 renders at -π/2.
            int dir = m_bReversed ? -1 : 1;
            AngularAxisRenderedAngleRad = dir * m_dAngleOrigin + m_dAngleAxisStart;
            // An Absolute amplitude angle ignores the origin and the start angle; it only follows
            // the reversal.
            if (m_eAmplitudeAxisAngleType.Equals(AxisAngleType.Absolute))
            {
                AmplitudeAxisRenderedAngleRad = dir * m_dAmplitudeAxisAngleRad;
            }
            else
            {
                // A relative amplitude angle is measured from the rendered angular axis: with
                // origin 0.5, start 0 and amplitude angle 1, not reversed, the amplitude axis
                // renders at 1.5 rad.
                AmplitudeAxisRenderedAngleRad = dir * m_dAngleOrigin + m_dAngleAxisStart + m_dAmplitudeAxisAngleRad;
            }
        }

        /// <summary>
        /// Angle offset of the amplitude labels; changing it through SetAmplitudeLabelsAngle marks
        /// the axis invalid.
        /// </summary>
        internal double m_dAmplitudeLabelsAngle;

        /// <summary>
        /// Returns false when the margin is unchanged, so that MarginInner skips SetChanged.
        /// Otherwise it marks layout and margins invalid and asks the view to redraw.
        /// </summary>
        private bool SetMarginInner(int iMargin)
        {
            if (m_iMarginInner == iMargin)
                return false;

            m_iMarginInner = iMargin;

            //Mark axis invalid.
            mbAxisInvalid = true;
            mbInvalidateMargins = true;

            if (base.m_ViewBase != null)
                base.m_ViewBase.Invalidate();
            return true;
        }

        /// <summary>
        /// Changes from either grid or from the major tick style also force the labels to be
        /// rebuilt. The change is then passed on with this axis as the sender, so listeners see the
        /// axis and not the sub-object.
        /// </summary>
        internal override void SetChanged(object sender, object args, uint uFlags, string sProperty)
        {
            if (sender == m_majorGrid || sender == m_minorGrid || sender == m_majorTickStyle)
                mbInvalidateLabels = true;

            base.SetChanged(this, args, uFlags, sProperty);
        }

        #endregion


        #region --- Range -----------------------------------------------------------

        /// <summary>
        /// Sets the range of this axis.
        /// </summary>
        public void SetRange(double minimum, double maximum)
        {
            // Orders the two ends and replaces infinities with the finite double limits, so the
            // range arithmetic stays finite. For example, SetRange(10, 2) gives a range of 2 to
            // 10.
            double dNewMin = minimum, dNewMax = maximum;
            if (minimum > maximum)
            {
                dNewMin = maximum;
                dNewMax = minimum;
            }
            // An empty range, such as SetRange(5, 5), is widened to 5 up to 5 + cdMinRange.
            if (dNewMin == dNewMax)
            {
                dNewMax = dNewMin + cdMinRange;
            }

            if (double.IsNegativeInfinity(dNewMin))
                dNewMin = double.MinValue;
            if (double.IsPositiveInfinity(dNewMax))
                dNewMax = double.MaxValue;

            // Calling it with the range already in place does nothing and raises no event.
            if (dNewMin == m_dMinAmplitude && dNewMax == m_dMaxAmplitude)
                return;

            // The minimum is written straight to the field and the maximum through its setter.
            // This way the division update, RangeChanged, the series cache refresh and SetChanged
            // run once, after both ends hold their new values.
            m_dMinAmplitude = dNewMin;
            MaxAmplitude = dNewMax;
        }

        /// <summary>
        /// Lower end of the amplitude range; the setters keep it at least cdMinRange below
        /// m_dMaxAmplitude.
        /// </summary>
        internal double m_dMinAmplitude;

        /// <summary>
        /// Upper end of the amplitude range, 10 by default.
        /// </summary>
        internal double m_dMaxAmplitude = 10;

        /// <summary>
        /// Makes each series attached to this axis drop its cached range, so that it is computed
        /// again against the new scale or angle.
        /// </summary>
        private void UpdateSeriesRangeCache()
        {
            if (this.m_View == null)
                return;

            // Asks the polar view for the series bound to this axis and skips null entries.
            foreach (SeriesBasePolar sbr in m_View.GetSeriesForAxis(this as AxisPolar))
            {
                if (sbr != null)
                    sbr.InvalidateRangeCache();
            }
        }

        #endregion


        #region --- Events ----------------------------------------------------------

        [Description("Range has changed.")]
        public event RangeChangedEventHandler RangeChanged
        {
            // A lock-free subscription: the new delegate is built from a snapshot and stored only
            // if the field still holds that snapshot. If another thread changed it in between, the
            // loop runs again.
            add
            {
                RangeChangedEventHandler test;
                RangeChangedEventHandler orig;
                do
                {
                    orig = m_RangeChanged;
                    test = (RangeChangedEventHandler)Delegate.Combine((Delegate)orig, (Delegate)value);
                }
                while (orig != System.Threading.Interlocked.CompareExchange(ref m_RangeChanged, test, orig));
            }

            // Removal uses the same compare-exchange retry as add, so that concurrent changes to
            // the handler list are not lost.
            remove
            {
                RangeChangedEventHandler test;
                RangeChangedEventHandler orig;
                do
                {
                    orig = m_RangeChanged;
                    test = (RangeChangedEventHandler)Delegate.Remove((Delegate)orig, (Delegate)value);
                }
                while (orig != System.Threading.Interlocked.CompareExchange(ref m_RangeChanged, test, orig));
            }
        }

        /// <summary>
        /// Raises RangeChanged event.
        /// </summary>
        internal void OnRangeChanged(ref bool bCancel)
        {
            // The event is raised only if chart events are enabled, this axis may raise events and
            // at least one handler is attached; otherwise bCancel is left as it was.
            if (m_chart.IsEventsEnabled(false) && m_bRaiseEvents && m_RangeChanged != null)
            {
                // The event arguments carry the range already stored in the fields, so handlers
                // see the values after clamping.
                RangeChangedPolarEventArgs rangeChangedEventArgs = new RangeChangedPolarEventArgs();
                rangeChangedEventArgs.Axis = this;

                rangeChangedEventArgs.CancelRendering = bCancel;
                rangeChangedEventArgs.NewMax = this.m_dMaxAmplitude;
                rangeChangedEventArgs.NewMin = this.m_dMinAmplitude;

                m_RangeChanged(this, rangeChangedEventArgs);

                // A handler can set CancelRendering. The value is copied back to the caller, which
                // then adds flag 32768 to its change flags.
                bCancel = rangeChangedEventArgs.CancelRendering;
            }
        }

        #endregion


        #region --- Properties  -----------------------------------------------------

        #region --- Grid ---

        /// <summary>
        /// A grid that replaces a different one disposes the old grid and drops the rendered major
        /// grid geometry. A non-null new grid is then parented to this axis.
        /// </summary>
        private void SetMajorGrid(GridOptionsRound Value)
        {
            if (m_majorGrid != Value)
            {
                if (m_majorGrid != null)
                    m_majorGrid.Dispose();
                mlistRenderedMajorGrid.DisposeAllAndClear();
                mlistRenderedMajorGrid = null;
            }
            m_majorGrid = Value;

            if (m_majorGrid != null)
            {
                m_majorGrid.SetParent(this);
            }
            else
            {
                mlistRenderedMajorGrid.DisposeAllAndClear();
                mlistRenderedMajorGrid = null;
            }
        }

        /// <summary>
        /// Same rules as SetMajorGrid, applied to the minor grid and its rendered geometry.
        /// </summary>
        private void SetMinorGrid(GridOptionsRound Value)
        {
            if (m_minorGrid != Value)
            {
                if (m_minorGrid != null)
                    m_minorGrid.Dispose();
                mlistRenderedMinorGrid.DisposeAllAndClear();
                mlistRenderedMinorGrid = null;
            }
            m_minorGrid = Value;

            if (m_minorGrid != null)
            {
                m_minorGrid.SetParent(this);
            }
            else
            {
                mlistRenderedMinorGrid.DisposeAllAndClear();
                mlistRenderedMinorGrid = null;
            }
        }

        /// <summary>
        /// Disposes a replaced style and parents the new one. The rendered major ticks are dropped
        /// on every call, even when the same style is passed in again.
        /// </summary>
        private void SetMajorDivTickStyle(AxisTickStyleRound Value)
        {
            if (m_majorTickStyle != Value)
            {
                if (m_majorTickStyle != null)
                    m_majorTickStyle.Dispose();
            }
            m_majorTickStyle = Value;

            if (m_majorTickStyle != null)
            {
                m_majorTickStyle.SetParent(this);
            }

            mpathRenderedMajorTicks.SafeDispose();
            mpathRenderedMajorTicks = null;
        }

        /// <summary>
        /// Disposes a replaced minor tick style with its rendered geometry and parents the new one.
        /// A null style also drops the rendered minor ticks.
        /// </summary>
        private void SetMinorDivTickStyle(AxisTickStyleRound Value)
        {
            if (m_minorTickStyle != Value)
            {
                if (m_minorTickStyle != null)
                    m_minorTickStyle.Dispose();
                mpathRenderedMinorTicks.SafeDispose();
                mpathRenderedMinorTicks = null;
            }
            m_minorTickStyle = Value;

            if (m_minorTickStyle != null)
            {
                m_minorTickStyle.SetParent(this);
            }
            else
            {
                mpathRenderedMinorTicks.SafeDispose();
                mpathRenderedMinorTicks = null;
            }
        }

        #endregion


        /// <summary>
        /// When set, this axis shares the diameter of the previous axis instead of taking its own
        /// ring; it is changed through SetUsePrevAxisDiam.
        /// </summary>
        private bool m_bUsePrevAxisDiam;

        /// <summary>
        /// Inner margin between this and the next axis.
        /// </summary>
        [Description("Inner margin between this and the next axis.")]
        public int MarginInner
        {
            get { return m_iMarginInner; }
            set
            {
                // SetChanged runs only when SetMarginInner reports a real change.
                if (SetMarginInner(value))
                    SetChanged(this, this, 1024u, null);
            }
        }

        /// <summary>
        /// Allow axis scrolling by user.
        /// </summary>
        [Description("Allow axis scrolling by user.")]
        public bool AllowScrolling
        {
            get { return m_bAllowMouseScrolling; }
            // Scrolling is checked at input time in RegisterUiSignal, so flag 0 is passed with no
            // layout invalidation.
            set { m_bAllowMouseScrolling = value; SetChanged(this, this, 0, ""); }
        }

        /// <summary>
        /// Amplitude axis is reversed.
        /// </summary>
        [Description("Amplitude axis is reversed.")]
        public bool AmplitudeReversed
        { get { return m_bAmplitudeReversed; } set { m_bAmplitudeReversed = value; SetChanged(this, this, 1024u, null); } }

        /// <summary>
        /// Inner radius as a percentage of the outer radius, kept within 0 to 100 by its setter.
        /// Amplitudes are spread between this radius and the outer one.
        /// </summary>
        internal int m_innerCircleRadiusPercentage = 0;

        #region --- Axis range ---

        /// <summary>
        /// Minimum axis value.
        /// </summary>
        [Description("Minimum axis value.")]
        public double MinAmplitude
        {
            // Returns the stored minimum, which may differ from the value last assigned because
            // the setter clamps it.
            get { return m_dMinAmplitude; }
            set
            {
                // Clamps the minimum so that the range stays at least cdMinRange wide; a value at
                // or above the maximum ends up at max - cdMinRange.
                if (value <= m_dMaxAmplitude - cdMinRange)
                    m_dMinAmplitude = value;
                else
                    m_dMinAmplitude = m_dMaxAmplitude - cdMinRange;

                // With range 0..10 and 5 divisions, raising the minimum to 4 gives a division size
                // of 1.2 when the count is kept. When the size of 2 is kept instead, the count
                // becomes (int)(6 / 2) = 3.
                if (m_bKeepDivCount)
                {
                    m_dMajorDivMagnitude = (m_dMaxAmplitude - m_dMinAmplitude) / m_iGridDivCount;
                }
                else
                    m_iGridDivCount = (int)((m_dMaxAmplitude - m_dMinAmplitude) / m_dMajorDivMagnitude);

                // The event runs after the fields and divisions are updated; a cancel from a
                // handler is turned into flag 32768 on the change notification.
                bool eventCancel = false;
                OnRangeChanged(ref eventCancel);

                uint uChangeFlags = 1024u;
                if (eventCancel)
                    uChangeFlags |= 32768u;

                // Series caches are cleared before SetChanged, so any redraw started by the change
                // sees the new range.
                UpdateSeriesRangeCache();
                SetChanged(this, this, uChangeFlags, "");
            }
        }

        /// <summary>
        /// Inner circle radius as percentage of full circle.
        /// </summary>
        [Description("Inner circle radius as percentage of full circle.")]
        public int InnerCircleRadiusPercentage
        {
            // Returns the stored percentage, which the setter has kept within 0 to 100.
            get { return m_innerCircleRadiusPercentage; }
            set
            {

                // Clamps the percentage to 0 to 100: -5 becomes 0 and 150 becomes 100.
                int iTmp = 0 <= value ? value : 0;
                iTmp = 100 < iTmp ? 100 : iTmp;
                m_innerCircleRadiusPercentage = iTmp;

                // Changing the inner radius moves every amplitude, so series caches are refreshed
                // and the layout flag 1024 is sent.
                UpdateSeriesRangeCache();
                SetChanged(this, this, 1024u, "");
            }
        }

        /// <summary>
        /// Maximum axis value.
        /// </summary>
        [Description("Maximum axis value.")]
        public double MaxAmplitude
        {
            // Returns the stored maximum, which may differ from the value last assigned because
            // the setter clamps it.
            get { return m_dMaxAmplitude; }
            set
            {
                // Clamps the maximum to at least min + cdMinRange, the mirror of the MinAmplitude
                // rule.
                if (value >= m_dMinAmplitude + cdMinRange)
                    m_dMaxAmplitude = value;
                else
                    m_dMaxAmplitude = m_dMinAmplitude + cdMinRange;

                // Same division rule as MinAmplitude: with range 0..10 and 5 divisions, raising
                // the maximum to 20 gives a division size of 4 when the count is kept.
                if (m_bKeepDivCount)
                {
                    m_dMajorDivMagnitude = (m_dMaxAmplitude - m_dMinAmplitude) / m_iGridDivCount;
                }
                else
                    m_iGridDivCount = (int)((m_dMaxAmplitude - m_dMinAmplitude) / m_dMajorDivMagnitude);

                // Raises RangeChanged with the new range; a cancel from a handler adds flag 32768
                // to the change flags.
                bool eventCancel = false;
                OnRangeChanged(ref eventCancel);

                uint uChangeFlags = 1024u;
                if (eventCancel)
                    uChangeFlags |= 32768u;

                // Refreshes the series caches before notifying, as the MinAmplitude setter does.
                UpdateSeriesRangeCache();
                SetChanged(this, this, uChangeFlags, "");
            }
        }

        #endregion


        #region --- Ticks ---

        /// <summary>
        /// Angular axis is reversed.
        /// </summary>
        [Description("Angular axis is reversed.")]
        public bool AngularReversed
        {
            // The angular reversal is stored in the base class field m_bReversed, which both
            // coordinate transforms and the rendered angle computation read.
            get { return m_bReversed; }
            // UpdateAngleReferenceError is not called here, so the rendered angles keep the old
            // direction until something else recomputes them.
            set { m_bReversed = value; SetChanged(this, this, 1024u, null); }
        }

        /// <summary>
        /// Major division ticks style.
        /// </summary>
        [Description("Major division ticks style.")]
        public AxisTickStyleRound MajorDivTickStyle
        {
            // Replacing the style goes through SetMajorDivTickStyle, which disposes the old style
            // and parents the new one.
            get { return m_majorTickStyle; }
            set { SetMajorDivTickStyle(value); SetChanged(this, this, 1024u, ""); }
        }

        /// <summary>
        /// Minor division ticks style.
        /// </summary>
        [Description("Minor division ticks style.")]
        public AxisTickStyleRound MinorDivTickStyle
        {
            // Replacing the style goes through SetMinorDivTickStyle, which disposes the old style
            // and parents the new one.
            get { return m_minorTickStyle; }
            set { SetMinorDivTickStyle(value); SetChanged(this, this, 1024u, ""); }
        }

        /// <summary>
        /// Minor division count.
        /// </summary>
        [Description("Minor division count.")]
        public int MinorDivCount
        {
            get
            {
                // Returns the number of minor divisions per major division.
                return m_iMinorDivCount;
            }
            set
            {
                // Zero and negative counts are ignored and leave the value unchanged.
                if (value > 0)
                {
                    m_iMinorDivCount = value;
                    SetChanged(this, this, 1024u, "");
                }
            }
        }

        /// <summary>
        /// Major tick interval (units / div).
        /// </summary>
        [Description("Major tick interval (units / div).")]
        public double MajorDiv
        {
            // Returns the size of one major division in amplitude units.
            get { return m_dMajorDivMagnitude; }
            set
            {
                // A size of zero or below is replaced by 0.0001, so the divisions below always
                // divide by a positive number.
                if (value <= 0)
                    value = 0.0001;

                // The old size is kept so that the range can be scaled by the ratio of new to old
                // size.
                double oldMajorDivMagnitude = m_dMajorDivMagnitude;
                m_dMajorDivMagnitude = value;
                // When the count is kept, both ends of the range scale by the ratio. For example,
                // size 2 to 4 turns 0..10 into 0..20. The MinAmplitude setter then recomputes the
                // size as 20 / 5 = 4 and raises RangeChanged.
                if (m_bKeepDivCount)
                {
                    m_dMaxAmplitude = ((m_dMajorDivMagnitude / oldMajorDivMagnitude) * m_dMaxAmplitude);
                    MinAmplitude = ((m_dMajorDivMagnitude / oldMajorDivMagnitude) * m_dMinAmplitude);
                }
                else
                {
                    // When the size is kept, the count is the range divided by the new size,
                    // truncated: a range of 10 with size 3 gives 3 divisions.
                    m_iGridDivCount = (int)((m_dMaxAmplitude - m_dMinAmplitude) / m_dMajorDivMagnitude);
                    SetChanged(this, this, 1024u, "");
                }
            }
        }

        /// <summary>
        /// Major division count.
        /// </summary>
        [Description("Major division count.")]
        public int MajorDivCount
        {
            get
            {
                // Returns the number of major divisions across the amplitude range.
                return m_iGridDivCount;
            }
            set
            {
                // Zero and negative counts are ignored. A valid count fixes the division size at
                // range / count, for example 10 / 4 = 2.5. The range itself is unchanged, so no
                // RangeChanged is raised.
                if (value > 0)
                {
                    m_iGridDivCount = value;
                    m_dMajorDivMagnitude = ((m_dMaxAmplitude - m_dMinAmplitude) / value);
                    SetChanged(this, this, 1024u, "");
                }
            }
        }

        #endregion


        #region --- Axis offset ---

        /// <summary>
        /// Angle origin in radians, used by the coordinate transforms and by
        /// UpdateAngleReferenceError; it is NonSerialized, so only the degree value below is kept.
        /// </summary>
        [NonSerialized]
        internal double m_dAngleOrigin;

        /// <summary>
        /// Angle origin in degrees, exactly as assigned through AngleOrigin.
        /// </summary>
        internal double m_dAngleOriginUI;

        /// <summary>
        /// Axis' angle offset from original estimate.
        /// </summary>
        [Description("Axis' angle offset from original estimate.")]
        public double AngleOrigin
        {
            // Returns the degree value as assigned; the radian copy may have been shifted by one
            // turn.
            get
            { return m_dAngleOriginUI; }
            set
            {
                // The degree value is kept as given and converted to radians. One full turn is
                // added or removed when the result lies outside ±2π: 450 degrees becomes π/2
                // radians.
                m_dAngleOriginUI = value;
                m_dAngleOrigin = MathRoutines.DegreesAsRadians(value);
                if (m_dAngleOrigin < -2 * Math.PI)
                    m_dAngleOrigin += 2 * Math.PI;
                else if (2 * Math.PI < m_dAngleOrigin)
                    m_dAngleOrigin -= 2 * Math.PI;

                // A new origin moves every point, so series caches are refreshed. Both rendered
                // axis angles are recomputed before the change is reported.
                UpdateSeriesRangeCache();
                UpdateAngleReferenceError();
                SetChanged(this, this, 1024u, null);
            }
        }

        /// <summary>
        /// Amplitude axis angle in radians, shifted by one turn when outside ±2π; how it is used
        /// depends on m_eAmplitudeAxisAngleType.
        /// </summary>
        [NonSerialized]
        internal double m_dAmplitudeAxisAngleRad;
        /// <summary>
        /// Amplitude axis angle in degrees, exactly as assigned.
        /// </summary>
        internal double m_dAmplitudeAxisDeltaAngleUI;

        /// <summary>
        /// Amplitude axis angle.
        /// </summary>
        [Description("Amplitude axis angle.")]
        public double AmplitudeAxisAngle
        {
            // Returns the degree value as assigned; the radian copy may have been shifted by one
            // turn.
            get
            { return m_dAmplitudeAxisDeltaAngleUI; }
            set
            {
                // The value is converted to radians with the same single-turn shift as
                // AngleOrigin. UpdateAngleReferenceError then places the axis as absolute or
                // relative to the angular axis.
                m_dAmplitudeAxisDeltaAngleUI = value;
                m_dAmplitudeAxisAngleRad = MathRoutines.DegreesAsRadians(value);
                if (m_dAmplitudeAxisAngleRad < -2 * Math.PI)
                    m_dAmplitudeAxisAngleRad += 2 * Math.PI;
                else if (2 * Math.PI < m_dAmplitudeAxisAngleRad)
                    m_dAmplitudeAxisAngleRad -= 2 * Math.PI;

                UpdateSeriesRangeCache();
                UpdateAngleReferenceError();
                SetChanged(this, this, 1024u, null);
            }
        }

        /// <summary>
        /// Decides whether m_dAmplitudeAxisAngleRad is an absolute angle or an offset from the
        /// rendered angular axis.
        /// </summary>
        internal AxisAngleType m_eAmplitudeAxisAngleType;

        /// <summary>
        /// Amplitude axis angle type
        /// </summary>
        [Description("Amplitude axis angle type")]
        public AxisAngleType AmplitudeAxisAngleType
        {
            // Returns whether the amplitude axis angle is absolute or relative to the angular
            // axis.
            get
            { return m_eAmplitudeAxisAngleType; }
            set
            {
                // Only the rendered angles depend on this setting, so they are recomputed before
                // the change is reported.
                m_eAmplitudeAxisAngleType = value;
                UpdateAngleReferenceError();
                SetChanged(this, this, 1024u, null);
            }
        }

        #endregion


        #region --- Grids ---

        /// <summary>
        /// Grid at major divisions.
        /// </summary>
        [Description("Grid at major divisions.")]
        public GridOptionsRound MajorGrid
        {
            // Replacing the grid goes through SetMajorGrid, which disposes a replaced grid and
            // parents the new one.
            get { return m_majorGrid; }
            set { SetMajorGrid(value); SetChanged(this, this, 1024u, ""); }
        }

        /// <summary>
        /// Grid at minor divisions.
        /// </summary>
        [Description("Grid at minor divisions.")]
        public GridOptionsRound MinorGrid
        {
            // Replacing the grid goes through SetMinorGrid, which disposes a replaced grid and
            // parents the new one.
            get { return m_minorGrid; }
            set { SetMinorGrid(value); SetChanged(this, this, 1024u, ""); }
        }

        #endregion


        #region --- Labels ---

        /// <summary>
        /// Show amplitude axis.
        /// </summary>
        [Description("Show amplitude axis.")]
        public bool AmplitudeAxisLineVisible
        { get { return m_bDiamAxisLineVisible;} set { m_bDiamAxisLineVisible = value; SetChanged(this, this, 0, ""); } }

        /// <summary>
        /// Amplitude labels visible.
        /// </summary>
        [Description("Amplitude labels visible.")]
        public bool AmplitudeLabelsVisible
        {
            // Returns whether amplitude labels are shown.
            get { return m_bAmplitudeLabelsVisible; }
            // Showing or hiding labels changes the layout, so flag 1024 is sent.
            set { m_bAmplitudeLabelsVisible = value; SetChanged(this, this, 1024u, ""); }
        }

        /// <summary>
        /// Enable axis scrolling or scaling snaps to divisions.
        /// </summary>
        [Description("Enable axis scrolling or scaling snaps to divisions.")]
        public bool DragSnapToDiv
        {
            // Returns whether drag offsets snap to the major division size.
            get { return m_bMouseDragSnapToDiv; }
            set
            {
                // Snapping needs a fixed division size, so turning it on turns off keeping the
                // division count. The nested setter does not turn snapping off again, because it
                // only acts when its own value is true.
                m_bMouseDragSnapToDiv = value;
                if (m_bMouseDragSnapToDiv)
                {
                    KeepDivCountOnRangeChange = false;
                }

                // Flag 0 is sent because snapping only affects later drags.
                SetChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Keeps division count instead of division magnitude, when axis min or max is changed.
        /// </summary>
        [Description("Keeps division count instead of division magnitude, when axis min or max is changed.")]
        public bool KeepDivCountOnRangeChange
        {
            // Returns whether range changes keep the division count instead of the division size.
            get { return m_bKeepDivCount; }
            set
            {
                // Turning this on turns off snapping through DragSnapToDiv; that setter sets the
                // field false and does not recurse back.
                m_bKeepDivCount = value;
                if (m_bKeepDivCount)
                {
                    DragSnapToDiv = false;
                }
                SetChanged(this, this, 1024u, "");
            }
        }

        #endregion


        /// <summary>
        /// Defines if the axis shares the same space with the previous axis.
        /// </summary>
        [Description("Defines if the axis shares the same space with the previous axis.")]
        public bool UsePreviousAxisDiameter
        {
            // Returns whether this axis shares the previous axis's diameter.
            get { return m_bUsePrevAxisDiam; }
            set
            {
                if (SetUsePrevAxisDiam(value))
                    SetChanged(this, this, 1024u, "");
            }
        }

        /// <summary>
        /// Returns false when the flag is unchanged, so that the property skips SetChanged;
        /// otherwise it asks the view to redraw.
        /// </summary>
        private bool SetUsePrevAxisDiam(bool bFlag)
        {
            if (m_bUsePrevAxisDiam == bFlag)
                return false;

            m_bUsePrevAxisDiam = bFlag;

            if (m_ViewBase != null)
                m_ViewBase.Invalidate();
            return true;
        }

        /// <summary>
        /// Defines if the angular axis ticks are shown or not.
        /// </summary>
        [Description("Defines if the angular axis ticks are shown or not.")]
        public bool AngularTicksVisible
        {
            // Returns whether angular ticks are shown.
            get { return m_bAngularTicksVisible; }
            set
            {
                if (SetAngularTicksVisible(value))
                    SetChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Returns false when the value is unchanged. Otherwise it redraws the view and rebuilds
        /// the labels, whose placement may depend on the ticks.
        /// </summary>
        private bool SetAngularTicksVisible(bool visible)
        {
            if (m_bAngularTicksVisible == visible)
                return false;

            m_bAngularTicksVisible = visible;

            if (m_ViewBase != null)
                m_ViewBase.Invalidate();
            mbInvalidateLabels = true;
            return true;
        }

        /// <summary>
        /// Offset of the axis labels angle.
        /// </summary>
        [Description("Offset of the axis labels angle.")]
        public double AmplitudeLabelsAngle
        {
            // Returns the angle offset of the amplitude labels.
            get { return m_dAmplitudeLabelsAngle; }
            set { if (SetAmplitudeLabelsAngle(value)) SetChanged(this, this, 0, ""); }
        }

        /// <summary>
        /// Returns false when the angle is unchanged; otherwise it only marks the axis invalid, and
        /// the caller reports the change with flag 0.
        /// </summary>
        private bool SetAmplitudeLabelsAngle(double angle)
        {
            if (m_dAmplitudeLabelsAngle == angle)
                return false;

            m_dAmplitudeLabelsAngle = angle;
            mbAxisInvalid = true;
            return true;
        }

        #endregion


        #region --- Data exchange ---------------------------------------------------

        /// <summary>
        /// Lets a subscriber supply the amplitude text through args. With no subscriber, args stays
        /// as the caller passed it.
        /// </summary>
        protected void ValueToString(SupplyCustomAmplitudeStringEventArgs args)
        {
            if (SupplyCustomAmplitudeString != null)
                SupplyCustomAmplitudeString(this, args);
        }

        /// <summary>
        /// Runs after deserialization. It rebuilds the font from its serialized reference and
        /// recreates the label list, which is NonSerialized and therefore arrives null.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            m_labelsFont = m_labelsFontRef.ToFont();
            mlistLabels = new List<TextD2D>();
        }

        /// <summary>
        /// Returns true if this axis or any sub-object was moved to a new parent. Each sub-object
        /// is parented to this axis, so their changes reach it through SetChanged.
        /// </summary>
        internal override bool SetParent(IChartNodeInt parent)
        {
            bool result = false;

            //Set some flags.
            if (m_View != parent)
            {
                // A new parent makes the current layout and labels stale. The typed view is null
                // if the parent is not a polar view.
                result = true;
                mbAxisInvalid = true;
                mbInvalidateLabels = true;
                m_View = parent as ViewPolarBase;
            }

            // NOTE: Always call overridden.
            result = base.SetParent(parent);

            // Each sub-object is re-parented, and their results are combined with OR so that one
            // change is enough for true.
            if (m_majorTickStyle != null)
                result = m_majorTickStyle.SetParent(this) || result;
            if (m_minorTickStyle != null)
                result = m_minorTickStyle.SetParent(this) || result;
            if (m_title != null)
                result = m_title.SetParent(this) || result;
            if (m_units != null)
                result = m_units.SetParent(this) || result;
            if (m_majorGrid != null)
                result = m_majorGrid.SetParent(this) || result;
            if (m_minorGrid != null)
                result = m_minorGrid.SetParent(this) || result;
            if (m_scaleNib != null)
                result = m_scaleNib.SetParent(this) || result;

            // Process & return results.
            return result || mbAxisInvalid || mbAxisInvalid;
        }

        #endregion


        #region --- User interaction  -----------------------------------------------

        /// <summary>
        /// While scrolling, the drag cursor is shown only if scrolling is allowed; in every other
        /// case the base class chooses the cursor.
        /// </summary>
        public override void SetProperCursor()
        {
            if (mouseAction == MouseActionE.Scroll)
            {
                if (m_bAllowMouseScrolling)
                {
                    SetChartCursor(m_cursorAxisDrag);
                }
            }
            else
            {
                base.SetProperCursor();
            }
        }

        /// <summary>
        /// Registers any user interaction.
        /// Return true if object handled the device.
        /// </summary>
        internal override bool RegisterUiSignal(
            UserInteractiveDeviceEventArgs args,
            UserInteractiveDeviceEventType eventType,
            PointInt position,
            bool bHandleVect = true,
            bool bCheckOnly = false,
            bool isLog = false)
        {
            // Ignore input when parent is not visible.
            if (!m_bVisible)
                return false;

            // Determine if was selected with ray.
            base.RegisterUiSignal(args, eventType, position, true, bCheckOnly, isLog);

            // Backup last state.
            mePrevAxisMouseOver = m_mouseOverState;

            // Determine new state.
            m_mouseOverState = MouseOverState.None;

            // The hit tests run in a fixed order: scale minimum box, scale maximum box, amplitude
            // scale, then arc. Where areas overlap, the scale boxes win.
            if (!bCheckOnly)
            {
                if (m_bAllowMouseScaling && RectContainsMouse(mrectScaleMin, args))
                {
                    m_mouseOverState = MouseOverState.ScaleMin;
                }
                else if (m_bAllowMouseScaling && RectContainsMouse(mrectScaleMax, args))
                {
                    m_mouseOverState = MouseOverState.ScaleMax;
                }
                else if (m_bDiamAxisLineVisible && PointOnAmplitudeScale(m_iMouseX, m_iMouseY))
                {
                    m_mouseOverState = MouseOverState.AmplitudeTicks;
                }
                else if (m_bAngularAxisCircleVisible && PointOnArc(m_iMouseX, m_iMouseY))
                {
                    m_mouseOverState = MouseOverState.Arc;
                }
            }

            // Register state.
            if (m_mouseOverState != MouseOverState.None)
                HandleOver();
            else
                HandleNotOver();

            // Handle basic upon states.
            if (m_mouseOverState != MouseOverState.None && state == InteractionState.Idle)
                state = InteractionState.IdleOver;

            // Indicate redraw if different..
            if (mePrevAxisMouseOver != m_mouseOverState)
                plotModelInvalidated = true;

            // Now, handle dragging based on initial state.
            float x0 = PointFloatCenter.X, y0 = PointFloatCenter.Y;
            // On a press while Selecting, the press direction, the angle origin and the distance
            // along the amplitude axis are recorded, and an action is chosen from the hover state.
            // Scroll and scale also take a snapshot of the range.
            if (state == InteractionState.Selecting)
            {
                // Screen y grows downward, so vy is taken as y0 - pressY; this makes Atan2 return
                // a counter-clockwise angle that matches the drawing transform.
                if (eventType == UserInteractiveDeviceEventType.Pressed)
                {
                    double vx = m_iPressX - x0;
                    double vy = y0 - m_iPressY;
                    double l1 = Math.Sqrt(vx * vx + vy * vy);

                    vx /= l1;
                    vy /= l1;

                    m_dDragStartAngle = Math.Atan2(vy, vx);
                    m_dOrigAngleAtDragStart = m_dAngleOrigin;

                    // The press distance is measured relative to the rendered amplitude axis
                    // direction. During a drag it is compared with the current distance to give
                    // the amplitude offset.
                    m_dOrigVectorLen = MathRoutines.InCircleDistance(l1, m_dDragStartAngle - m_dAmplitudeAxisRenderedAngleRad);

                    // Scroll and scale are chosen only if their Allow flags are set. Pressing over
                    // nothing ends the interaction and returns to IdleOver.
                    switch (m_mouseOverState)
                    {
                        case MouseOverState.AmplitudeTicks: // Allow scrolling on axis.
                            if (m_bAllowMouseScrolling)
                            {
                                mouseAction = MouseActionE.Scroll;
                                mdMouseDragMinAtStart = this.m_dMinAmplitude;
                                mdMouseDragMaxAtStart = this.m_dMaxAmplitude;
                            }
                            break;

                        case MouseOverState.Arc: // Rotating
                            mouseAction = MouseActionE.Rotate;
                            break;

                        case MouseOverState.ScaleMin:
                            if (m_bAllowMouseScaling)
                            {
                                mouseAction = MouseActionE.ScaleMin;
                                mdMouseDragMinAtStart = this.m_dMinAmplitude;
                                mdMouseDragMaxAtStart = this.m_dMaxAmplitude;
                            }
                            break;

                        case MouseOverState.ScaleMax:
                            if (m_bAllowMouseScaling)
                            {
                                mouseAction = MouseActionE.ScaleMax;
                                mdMouseDragMinAtStart = this.m_dMinAmplitude;
                                mdMouseDragMaxAtStart = this.m_dMaxAmplitude;
                            }
                            break;

                        case MouseOverState.None:
                        default:
                            mouseAction = MouseActionE.None;
                            state = InteractionState.IdleOver;
                            break;
                    }

                    // A press is always reported as handled and triggers a redraw.
                    plotModelInvalidated = true;
                    return true;
                }
                else if (eventType == UserInteractiveDeviceEventType.Moved)
                    state = InteractionState.Drag;
            }

            // Each move during a drag recomputes the angle change and the amplitude offset from
            // the starting snapshot and applies them through the public setters.
            if (state == InteractionState.Drag)
            {
                // Builds the same unit vector as for the press, with y inverted, so the two angles
                // can be compared.
                double hx = m_iMouseX - x0;
                double hy = y0 - m_iMouseY;
                double l2 = Math.Sqrt(hx * hx + hy * hy);

                hx /= l2;
                hy /= l2;

                // The angle change is measured from the press angle and changes sign on a reversed
                // angular axis, so the axis turns with the pointer.
                double dDragEnd_Angle = Math.Atan2(hy, hx);
                double dDiffAngle = dDragEnd_Angle - this.m_dDragStartAngle;
                if (this.m_bReversed)
                {
                    dDiffAngle = -dDiffAngle;
                }

                // Distance of the pointer measured relative to the amplitude axis direction,
                // compared below with the distance at press time.
                double dCurVectLen = MathRoutines.InCircleDistance(l2, dDragEnd_Angle - m_dAmplitudeAxisRenderedAngleRad);

                // Turns a pixel change into an amplitude change. With range 0..10 over a width of
                // 200 px, moving 20 px inward gives dDiff = 20 * 10 / 200 = 1.
                double dDiff = (this.m_dOrigVectorLen - dCurVectLen) * (this.mdMouseDragMaxAtStart - this.mdMouseDragMinAtStart) / this.mrectAxisArea.Width;
                if (this.m_bAmplitudeReversed)
                {
                    dDiff = -dDiff;
                }

                // When snapping, the offset is rounded to the nearest multiple of the division
                // size: 1.3 with a size of 2 gives 2.
                if (this.m_bMouseDragSnapToDiv)
                    dDiff = ChartTools.RoundToNearestInterval(dDiff, this.m_dMajorDivMagnitude);

                switch (mouseAction)
                {
                    // Scrolling shifts both ends by the same offset, so 0..10 with dDiff 1 becomes
                    // 1..11. The minimum goes straight to the field so that the MaxAmplitude
                    // setter raises the change once.
                    case MouseActionE.Scroll:
                        if (m_bAllowMouseScrolling)
                        {
                            m_dMinAmplitude = this.mdMouseDragMinAtStart + dDiff;
                            MaxAmplitude = this.mdMouseDragMaxAtStart + dDiff;
                        }
                        break;

                    case MouseActionE.Rotate:
                        // Rotation adds the angle change to the origin stored at press time.
                        // AngleOrigin takes degrees, so the sum is converted.
                        AngleOrigin = MathRoutines.RadiansAsDegrees(m_dOrigAngleAtDragStart + dDiffAngle);
                        break;

                    // Scaling moves only one end. The offset changes sign again if the scale nib
                    // is reversed, and the setter clamps the result.
                    case MouseActionE.ScaleMin:
                        if (this.m_scaleNib.m_bReversed)
                        {
                            dDiff = -dDiff;
                        }
                        if (m_bAllowMouseScaling)
                            MinAmplitude = this.mdMouseDragMinAtStart + dDiff;
                        break;

                    case MouseActionE.ScaleMax:
                        if (this.m_scaleNib.m_bReversed)
                        {
                            dDiff = -dDiff;
                        }
                        if (m_bAllowMouseScaling)
                            MaxAmplitude = this.mdMouseDragMaxAtStart + dDiff;
                        break;

                    case MouseActionE.None:
                    default:
                        break;
                }

                // Every drag step asks for a redraw and reports the input as handled.
                plotModelInvalidated = true;
                return true;
            }


            // Check for release state.
            if (state == InteractionState.Release)
            {
                // After a release, the axis returns to Idle only once the pointer has left it.
                if (m_mouseOverState == MouseOverState.None)
                    state = InteractionState.Idle;
            }
            else  // Object in some undefined state, force release.
            {
                // Any other state cancels the current action and falls back to Idle when the
                // pointer is not over the axis.
                mouseAction = MouseActionE.None;
                if (m_mouseOverState == MouseOverState.None)
                    state = InteractionState.Idle;
            }

            // indicate redraw if object was interacted
            return (state != previousState);
        }

        #endregion


        #region --- Model <=> Drawing transform  ------------------------------------

        /// <summary>
        /// Casts the round point to a polar point and uses the polar overload; a point that is not
        /// IPointPolar causes an invalid cast.
        /// </summary>
        public override PointFloat ValueToCoord(IPointRound Point, bool UseDip = true)
        {
            return ValueToCoord((IPointPolar)Point, UseDip);
        }

        /// <summary>
        /// Same mapping as ValueToCoord, with the angle in degrees and the amplitude passed in
        /// directly.
        /// </summary>
        public PointFloat ValueToCoordDouble(double angle, double amplitude, bool UseDip = true)
        {
            // The result is filled from PolarValueToDrawingCoords, using pixels-per-amplitude
            // computed from the current diameter and range.
            PointFloat point = new PointFloat();
            // Amplitudes lie between the inner radius and the outer radius. With diameter 400,
            // inner 25 % and range 0..10: radius 200, inner 50, 15 px per unit.
            double radius = (m_dRenderedAxisDiameter / 2.0);

            double innerRadius = (radius * m_innerCircleRadiusPercentage) / 100.0;
            double radiusRange = radius - innerRadius;
            double ppa = radiusRange / (m_dMaxAmplitude - m_dMinAmplitude);
            float x, y;
            PolarValueToDrawingCoords(angle, amplitude, innerRadius, ppa, out x, out y, UseDip);
            point.X = x;
            point.Y = y;
            return point;
        }


        /// <summary>
        /// Maps a polar value (degrees, amplitude) to a screen point. For example, amplitude 4 on
        /// the setup above lands 50 + 4 * 15 = 110 px from the centre.
        /// </summary>
        public PointFloat ValueToCoord(IPointPolar point, bool useDip = true)
        {
            // The result is filled from PolarValueToDrawingCoords, using the same radius and
            // pixels-per-amplitude as the overload above.
            PointFloat retval = new PointFloat();
            // Radius, inner radius and pixels-per-amplitude are computed as in ValueToCoordDouble.
            double radius = (m_dRenderedAxisDiameter / 2.0);

            double innerRadius = (radius * m_innerCircleRadiusPercentage) / 100.0;
            double radiusRange = radius - innerRadius;
            double ppa = radiusRange / (m_dMaxAmplitude - m_dMinAmplitude);
            float x, y;

            PolarValueToDrawingCoords(point.Angle, point.Amplitude, innerRadius, ppa, out x, out y, useDip);
            retval.X = x;
            retval.Y = y;
            return retval;
        }

        /// <summary>
        /// Returns the inner radius and pixels-per-amplitude, so that callers mapping many points
        /// can compute them once and pass them to the overload below.
        /// </summary>
        internal void PolarValueToDrawingCoords(out double innerRadius, out double pixelsPerAmplitude)
        {
            double radius = (m_dRenderedAxisDiameter / 2.0);
            innerRadius = (radius * m_innerCircleRadiusPercentage) / 100.0;
            pixelsPerAmplitude = (radius - innerRadius) / (m_dMaxAmplitude - m_dMinAmplitude);
        }

        /// <summary>
        /// Core forward transform: angle in degrees, amplitude in axis units, output in screen
        /// units, divided by the DPI factors when DeviceIndependent is set.
        /// </summary>
        internal void PolarValueToDrawingCoords(double angle, double Amplitude, double innerRadius, double pixelsPerAmplitude, out float x, out float y, bool DeviceIndependent = true)
        {
            double num;
            // A reversed amplitude measures from the maximum, so the maximum sits on the inner
            // radius.
            if (m_bAmplitudeReversed)
                num = innerRadius + ((m_dMaxAmplitude - Amplitude) * pixelsPerAmplitude);
            else
                num = innerRadius + ((Amplitude - m_dMinAmplitude) * pixelsPerAmplitude);

            double angleRad;
            // The degree angle is converted to radians and added to the rendered angular axis
            // angle. A reversed axis first changes its sign, so it runs clockwise.
            if (m_bReversed)
                angleRad = -angle.DegToRad()
                    + m_dAngularAxisRenderedAngleRad;
            else
                angleRad = angle.DegToRad()
                    + m_dAngularAxisRenderedAngleRad;

            // In DIP mode, pixel coordinates are divided by the DPI factors;
            // PolarDrawingCoordsToValue multiplies by the same factors.
            PointFloat pointF = DeviceIndependent ? new PointFloat(DpiHelper.DpiXFactor, DpiHelper.DpiYFactor) : new PointFloat(1, 1);
            // y is subtracted because screen y grows downward, so positive angles turn
            // counter-clockwise.
            x = (float)(PointFloatCenter.X + (num * Math.Cos(angleRad))) / pointF.X;
            y = (float)(PointFloatCenter.Y - (num * Math.Sin(angleRad))) / pointF.Y;
        }

        /// <summary>
        /// Takes the angle in radians and converts it to degrees for ValueToCoord. chkMultiplier is
        /// passed through as the DIP flag.
        /// </summary>
        internal ElvaRo.RenderingDefinitions.PointFloat PolarValueToDrawingCoords(double pntAngle, double Amplitude, bool chkMultiplier = false)
        {
            return ValueToCoord((IPointPolar)new PointPolar(pntAngle.RadToDeg(), Amplitude, null), chkMultiplier).ToPointFloatRD();
        }


        /// <summary>
        /// Inverse of ValueToCoord. It returns NaN for both parts when no chart is attached, and
        /// the angle is stored in radians.
        /// </summary>
        public PointPolar CoordToValue(PointFloat Coord, bool UseDip = true)
        {
            if (this.m_chart == null)
                return new PointPolar(double.NaN, double.NaN, null);

            // The angle is written to the radian field and the amplitude through its property.
            PointPolar retval = new PointPolar();
            double angle, amplitude;

            // Uses the radius of the current rendered diameter, as the forward transform does.
            PolarDrawingCoordsToValue(
                Coord.X,
                Coord.Y,
                (m_dRenderedAxisDiameter / 2.0),
                out angle,
                out amplitude,
                UseDip);

            // Stores the angle in radians, as PolarDrawingCoordsToValue returns it.
            retval.m_dAngleRad = angle;
            retval.Amplitude = amplitude;

            return retval;
        }

        /// <summary>
        /// Integer-pixel version of CoordToValue that returns the angle in degrees instead of
        /// radians.
        /// </summary>
        public void CoordToValue(int x, int y, out double angle, out double amplitude, bool UseDip = true)
        {
            // Uses the radius of the current rendered diameter; the radian result is converted to
            // degrees at the end.
            double angleRad;
            double radius = (m_dRenderedAxisDiameter / 2.0);

            PolarDrawingCoordsToValue(x, y, radius, out angleRad, out amplitude, UseDip);

            angle = MathRoutines.RadiansAsDegrees(angleRad);
        }

        /// <summary>
        /// Inverse of the forward transform: it removes the DPI scaling, finds the distance and
        /// angle from the centre, and undoes the axis rotation, reversal and amplitude scaling.
        /// </summary>
        internal void PolarDrawingCoordsToValue(double x, double y, double radius, out double angleRad, out double amplitude, bool useDip = true)
        {
            // In DIP mode the input is multiplied by the DPI factors, undoing the division in the
            // forward transform.
            PointFloat pointF = useDip ? new PointFloat(DpiHelper.DpiXFactor, DpiHelper.DpiYFactor) : new PointFloat(1, 1);

            // num2 is negated relative to screen y, as in the forward transform, so Atan2 returns
            // the counter-clockwise angle.
            double num = ((x * pointF.X) - PointFloatCenter.X);
            double num2 = (PointFloatCenter.Y - (y * pointF.Y));
            double num3 = Math.Sqrt((num * num) + (num2 * num2));

            num = num / num3;
            num2 = num2 / num3;
            angleRad = Math.Atan2(num2, num);
            // Undoes the forward angle rule. Reversed: forward is -a + R, so a = -angle + R.
            // Otherwise a = angle - R.
            if (this.m_bReversed)
            {
                angleRad = -angleRad + m_dAngularAxisRenderedAngleRad;
            }
            else
            {
                angleRad = angleRad - m_dAngularAxisRenderedAngleRad;
            }
            // Angles outside 0 to 2π are wrapped into that range with a modulo that works for
            // negative values: -π/2 becomes 3π/2.
            if (angleRad < 0.0 || 2 * Math.PI < angleRad)
            {
                double num4 = 2 * Math.PI;
                angleRad = (angleRad % num4 + num4) % num4;
            }
            // Inner radius and radial span, as in the forward transform.
            double num5 = radius * this.m_innerCircleRadiusPercentage / 100.0;
            double num6 = radius - num5;

            // Turns the distance back into an amplitude. With inner 50, span 150 and range 0..10,
            // a distance of 110 gives 0 + 60 * 10 / 150 = 4.
            if (this.m_bAmplitudeReversed)
            {
                amplitude = this.m_dMaxAmplitude - ((num3 - num5) * (this.m_dMaxAmplitude - this.m_dMinAmplitude) / num6);
            }
            else
            {
                amplitude = this.m_dMinAmplitude + ((num3 - num5) * (this.m_dMaxAmplitude - this.m_dMinAmplitude) / num6);
            }
        }

        /// <summary>
        /// Returns an empty string, so the axis has no text form.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Places a title by polar value: m_X is the angle in radians and m_Y the amplitude,
        /// followed by pixel offsets. A title owned by a Sector is also turned by the sector's
        /// start angle and shifted by the offset of the sector's own title.
        /// </summary>
        internal override ElvaRo.RenderingDefinitions.PointFloat GetTitlePosition(BorderedFilledTitle title)
        {
            // For a sector title, the stored angle is relative to the sector's start angle, so the
            // start angle is added here.
            double a = title.m_valuePosition.m_X;

            Sector sector = title.m_ownerObject as Sector;
            if (sector != null)
            {
                a += sector.m_dBeginAngle;
            }

            // The radian sum is converted to degrees for ValueToCoord. DIP scaling is turned off
            // here, so the point is in pixels.
            ElvaRo.RenderingDefinitions.PointFloat point = ValueToCoord((IPointPolar)new PointPolar(a.RadToDeg(), title.m_valuePosition.m_Y, null), false).ToRenderingPoint();
            // The title's own offsets are added after the polar mapping.
            point.X += title.offsetX;
            point.Y += title.offsetY;
            if (sector != null)
            {
                point.X += sector.m_title.m_pointOffset.X;
                point.Y += sector.m_title.m_pointOffset.Y;
            }

            return point;
        }

        /// <summary>
        /// Gives the renderer the angular tick settings taken from the major tick style. Without a
        /// style the defaults are width 1, colour 0 and length 5.
        /// </summary>
        internal override TickSettings GetAngularTickSettings()
        {
            // InnerRadiusFactor is the percentage divided by 200, which is the inner radius as a
            // fraction of the diameter: 25 % gives 0.125.
            return new TickSettings
            {
                Visible = m_bAngularTicksVisible,
                Width = m_majorTickStyle == null ? 1 : m_majorTickStyle.TickMarkWidth,
                TickColor = m_majorTickStyle != null ? m_majorTickStyle.m_color.ToArgb() : 0,
                Length = m_majorTickStyle == null ? 5 : m_majorTickStyle.m_iLineLength,
                InnerRadiusFactor = m_innerCircleRadiusPercentage / 200f,
                IsPolar = true,
                TickAlignment = Alignment.Near
            };
        }

        /// <summary>
        /// Returns the major tick line length in pixels, or 0 when there is no major tick style, so
        /// the layout reserves no space for ticks.
        /// </summary>
        internal override int GetTickLength()
        {
            if (m_majorTickStyle == null)
            {
                return 0;
            }
            return m_majorTickStyle.m_iLineLength;
        }

        #endregion
    }
}

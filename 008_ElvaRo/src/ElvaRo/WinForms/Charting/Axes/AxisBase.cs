using ElvaRo.Common.InternalExtensions;
using ElvaRo.Common;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Runtime.Serialization;
using System.Windows.Media;
using System.Windows;
using System;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;

namespace ElvaRo.WinForms.Charting.Axes
{
    [Serializable]
    [Description("Base class for X- and Y-axes.")]
    public class AxisBase : HighlightingItemBase, IDDContainer
    {
        #region Members
        #region Internal - Attributes
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.RectangleRD m_rectTitleDimensions;
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.RectangleRD m_rectUnitsDimensions;
        #endregion

        #region Protected - Attributes
        /// <summary>
        /// Values closer to zero than this are treated as zero in tick math and label output.
        /// </summary>
        [Description("Double variable inaccuracy tolerance.")]
        protected const double m_cdDIT = 1e-301;
        #endregion

        #region Private - Attributes
        /// <summary>
        /// Its rendered height sets the label extent of axes other than AxisY when the font
        /// changes.
        /// </summary>
        private const string csLabelsTestString = "paTu";
        #endregion

        #region NonPublic
        #region Non-serialized fields
        /// <summary>
        /// Pixel extent of one label along the axis. CalculateTickSpace divides the axis length by
        /// it to get the label count.
        /// </summary>
        [NonSerialized]
        internal int m_iLabelsDimensionsOnAxis = 10;
        internal int nauxv { get { return m_iLabelsDimensionsOnAxis; } set { m_iLabelsDimensionsOnAxis = value; } }

        [NonSerialized]
        internal double[] m_aTickValuesMajor0;
        internal double[] nauya { get { return m_aTickValuesMajor0; } set { m_aTickValuesMajor0 = value; } }

        [NonSerialized]
        internal double[] m_aTickValuesMajor1;

        [NonSerialized]
        internal string m_strTimeFormat;

        [NonSerialized]
        internal string m_strTickTextFormat;

        [NonSerialized]
        internal double m_dLogMaximum = 10;
        internal double nauxy { get { return m_dLogMaximum; } set { m_dLogMaximum = value; } }

        [NonSerialized]
        internal double m_dLogMinimum = 1;
        internal double nauxz { get { return m_dLogMinimum; } set { m_dLogMinimum = value; } }

        /// <summary>
        /// Custom tick count at the last re-owning pass. SetSubNodeOwners re-owns ticks only when
        /// the count differs.
        /// </summary>
        [NonSerialized]
        private int m_iListCustomTicksListLastCount;

        [NonSerialized]
        internal bool m_bCustomTicksSortPending;

        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.ColorRD m_axisColor = ElvaRo.RenderingDefinitions.ColorRD.Black;

        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.ColorRD m_labelsFontColor = ChartExtensions.ColorToRD(DefaultColors.AxisLabels);

        /// <summary>
        /// Ticks of the date origin at midnight; the axis value 0 of time axes.
        /// </summary>
        [NonSerialized]
        internal long m_lTicksDateOrigin;

        /// <summary>
        /// Cleared by SetRange while it writes both ends, so RangeChanged is raised only once.
        /// </summary>
        [NonSerialized]
        internal bool m_bAllowRangeChangedEvent = true;

        /// <summary>
        /// When false, LogClamp passes values below LogZeroClamp straight to Math.Log.
        /// </summary>
        [NonSerialized]
        internal bool m_bClampOnLogcalc = true;

        /// <summary>
        /// Reset to 0 whenever a setting that can change label text or size changes.
        /// </summary>
        [NonSerialized]
        internal float m_fValueLabelMaxSize;
        internal float nauyw { get { return m_fValueLabelMaxSize; } set { m_fValueLabelMaxSize = value; } }

        /// <summary>
        /// Range at the start of a zoom or pan, updated when a range change is accepted.
        /// </summary>
        [NonSerialized]
        internal double m_dBeforeZoomMin;

        [NonSerialized]
        internal double m_dBeforeZoomMax;

        [NonSerialized]
        internal double m_dBeforePanMin;

        [NonSerialized]
        internal double m_dBeforePanMax;

        /// <summary>
        /// Format of the last label produced, returned by GetLabelsFormat. Empty after custom text
        /// or handler text.
        /// </summary>
        [NonSerialized]
        internal string m_strLastLabelFormat;

        [NonSerialized]
        private const double dTimeSpanTicksPerSecond = 10000000;

        [NonSerialized]
        internal bool m_bDontUpdateOnPan;
        #endregion

        /// <summary>
        /// Filtered copies of m_listSortedCustomAxisTicks, rebuilt by
        /// UpdateSortedCustomAxisTickList: one list for ticks and one for grids.
        /// </summary>
        internal CustomAxisTickList m_listSortedCustomTicks = new CustomAxisTickList();
        internal CustomAxisTickList nauye { get { return m_listSortedCustomTicks; } set { m_listSortedCustomTicks = value; } }

        internal CustomAxisTickList m_listSortedCustomGrids = new CustomAxisTickList();
        internal CustomAxisTickList nauyf { get { return m_listSortedCustomGrids; } set { m_listSortedCustomGrids = value; } }

        /// <summary>
        /// The custom ticks sorted by value. FormatAxisValue and GetCustomTickIndexBelowOrAt search
        /// it.
        /// </summary>
        internal CustomAxisTickList m_listSortedCustomAxisTicks = new CustomAxisTickList();
        internal CustomAxisTickList nauyg { get { return m_listSortedCustomAxisTicks; } set { m_listSortedCustomAxisTicks = value; } }

        internal CustomAxisTickList m_listCustomAxisTicks;

        internal bool m_bCustomTicksEnabled;

        internal bool m_bKeepDivCount = true;

        internal bool m_bDivisionReduction = true;

        internal double m_dMinimum;

        internal double m_dMaximum = 10;

        internal ScaleType m_scaleType;

        internal double m_dZeroLogClamp = 1e-50;

        // Draw data must be rebuilt (m_bIsDrawDataDirty); the chart clears it after the rebuild.
        [NonSerialized]
        internal bool natsc = true;

        internal double m_dLogBase = 10;

        internal const double d_dLabelTicksGapDefault2D = 5.0;

        internal bool m_bAutoDivSpacing = true;

        internal double m_dAutoDivSpacePercent = 50;

        internal bool m_bAutoFormatLabels = true;

        internal double m_dAxisThickness = 3;

        internal double m_dLabelTickGap = 5.0;

        internal bool m_bLabelsVisible = true;

        internal ElvaRo.RenderingDefinitions.SharedFont m_labelsFont;
        internal ElvaRo.RenderingDefinitions.SharedFont nauzl { get { return m_labelsFont; } set { m_labelsFont = value; } }

        internal bool m_bEndPointLabelsVisible;

        internal bool m_bPreferEndPointLabelsOverNearbyMajorTick;

        internal AxisTickStyle m_majorTickStyle;

        internal AxisTickStyle m_minorTickStyle;

        internal GridOptions m_majorGrid;

        internal GridOptions m_minorGrid;

        internal int m_iEndPointMajorTickThreshold = -1;

        internal double m_dMajorDivMagnitude = 1;

        internal int m_iGridDivCount = 5;

        internal int m_iMinorDivCount = 5;

        internal AxisValueType m_valueType = AxisValueType.Number;

        internal string m_strLabelsNumberFormat = "0.0";

        internal string m_strLabelsTimeFormat = "HH:mm:ss";

        internal int m_iDateOriginDay = 1;

        internal int m_iDateOriginMonths = 1;

        internal int m_iDateOriginYears = 2010;

        internal double m_dLabelsAngle;

        internal LogLabelsType m_logLabelsType;

        // The WinForms axis colour is a System.Drawing.Color: AxisY/AxisX Construct and the theme code assign Drawing colours to it, and the trader sets AxisColor from its System.Drawing settings.
        internal System.Drawing.Color m_axisColorUI;

        // Like m_axisColorUI a System.Drawing.Color (the WinForms UI colour; the theme code in LanneRen.ColorTheme/ApplyTheme assigns Drawing colours to it).
        internal System.Drawing.Color m_labelsFontColorUI;

        // The WinForms labels font is a System.Drawing.Font, as AxisRoundBase.LabelsFont and the trader's readers (.Name/.Size) have it.
        internal System.Drawing.Font m_labelsFontRef;

        private string m_strDateTimeRange = "2011-01-01T00:00:00.0000000-00:00;2011-01-01T00:00:10.0000000-00:00";

        #endregion NonPublic

        #endregion Members
        #region Construct

        /// <summary>
        /// Default constructor for the XAML serialization. Do not remove!
        /// </summary>
        public AxisBase() { }

        protected AxisBase(IChartNode owner) : base(owner)
        {
        }

        /// <summary>
        /// Order matters. The minor tick colour comes from the major tick colour at half alpha, and
        /// the minor grid from the minor tick colour at quarter alpha. Example: alpha 255 gives
        /// 127, then 31. The date origin must be set before MinimumDateTime reads it.
        /// </summary>
        protected virtual void Construct()
        {
            this.CreateLabelsFont();
            this.CreateMajorTickStyle();
            this.CreateMinorTickStyle();
            this.CreateMajorGrid();
            this.CreateMinorGrid();
            this.UpdateDateOrigin();
            this.SetAxisColor(ChartExtensions.ToColor(m_axisColor));
            this.SetLabelsFontColor(ChartExtensions.ToColor(m_labelsFontColor));
            this.CustomTicks = new CustomAxisTickList();
            DateTime minTime = new DateTime(this.m_lTicksDateOrigin);
            this.SetCurrentValue(MinimumDateTimeProperty, minTime);
            this.SetCurrentValue(MaximumDateTimeProperty, new DateTime(this.m_iDateOriginYears, this.m_iDateOriginMonths, this.m_iDateOriginDay, 0, 0, 10));
            this.SetCurrentValue(AxisColorProperty, m_axisColorUI);
            this.SetCurrentValue(LabelsColorProperty, m_labelsFontColorUI);
        }

        protected virtual void CreateLabelsFont()
        {
            m_labelsFont = DefaultFonts.Create(FontUsage.AxisBaseLabels);
            m_labelsFontRef = ChartExtensions.ToFont(m_labelsFont, this);
            this.SetCurrentValue(LabelsFontProperty, m_labelsFontRef);
        }

        protected virtual void CreateMajorTickStyle()
        {
            m_majorTickStyle = new AxisTickStyle(this);
            m_majorTickStyle.m_iLineLength = 8;
            ChartTools.AssignColorUI(ref m_majorTickStyle.m_colorUI, DefaultColors.AxisMajorDivTick, ref m_majorTickStyle.m_colorRD);
            m_majorTickStyle.m_enumAlignment = Alignment.Near;
            m_majorTickStyle.SetCurrentValue(AxisTickStyle.LineLengthProperty, m_majorTickStyle.m_iLineLength);
            m_majorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, m_majorTickStyle.m_colorUI);
            m_majorTickStyle.SetCurrentValue(AxisTickStyle.AlignmentProperty, m_majorTickStyle.m_enumAlignment);
            this.SetCurrentValue(MajorDivTickStyleProperty, m_majorTickStyle);
        }

        protected virtual void CreateMinorTickStyle()
        {
            m_minorTickStyle = new AxisTickStyle(this);
            m_minorTickStyle.m_iLineLength = 6;
            // Byte division truncates, so alpha 255 becomes 127.
            System.Drawing.Color minorTickColor = ChartExtensions.ToColor(new ElvaRo.RenderingDefinitions.ColorRD((byte)(m_majorTickStyle.natja.A / 2), m_majorTickStyle.natja.R, m_majorTickStyle.natja.G, m_majorTickStyle.natja.B));
            ChartTools.AssignColorUI(ref m_minorTickStyle.m_colorUI, minorTickColor, ref m_minorTickStyle.m_colorRD);
            m_minorTickStyle.m_enumAlignment = Alignment.Near;
            m_minorTickStyle.SetCurrentValue(AxisTickStyle.LineLengthProperty, m_minorTickStyle.m_iLineLength);
            m_minorTickStyle.SetCurrentValue(AxisTickStyle.ColorProperty, m_minorTickStyle.m_colorUI);
            m_minorTickStyle.SetCurrentValue(AxisTickStyle.AlignmentProperty, m_minorTickStyle.m_enumAlignment);
            this.SetCurrentValue(MinorDivTickStyleProperty, m_minorTickStyle);
        }

        protected virtual void CreateMajorGrid()
        {
            m_majorGrid = new GridOptions(this);
            // The major grid takes its own default colour at quarter alpha.
            System.Drawing.Color majorGridColor = ChartExtensions.ToColor(new ElvaRo.RenderingDefinitions.ColorRD((byte)(m_majorGrid.m_color.A / 4), m_majorGrid.m_color.R, m_majorGrid.m_color.G, m_majorGrid.m_color.B));
            ChartTools.AssignColorUI(ref m_majorGrid.m_colorUI, majorGridColor, ref m_majorGrid.m_color);
            m_majorGrid.m_enumPattern = LinePattern.Dot;
            m_majorGrid.m_iPatternScale = 2;
            m_majorGrid.m_bVisible = true;
            m_majorGrid.Color = m_majorGrid.m_colorUI;
            m_majorGrid.Pattern = m_majorGrid.m_enumPattern;
            m_majorGrid.PatternScale = m_majorGrid.m_iPatternScale;
            m_majorGrid.Visible = m_majorGrid.m_bVisible;
            this.SetCurrentValue(MajorGridProperty, m_majorGrid);
        }

        protected virtual void CreateMinorGrid()
        {
            m_minorGrid = new GridOptions(this);
            System.Drawing.Color minorGridColor = ChartExtensions.ToColor(new ElvaRo.RenderingDefinitions.ColorRD((byte)(m_minorTickStyle.natja.A / 4), m_minorTickStyle.natja.R, m_minorTickStyle.natja.G, m_minorTickStyle.natja.B));
            ChartTools.AssignColorUI(ref m_minorGrid.m_colorUI, minorGridColor, ref m_minorGrid.m_color);
            m_minorGrid.m_enumPattern = LinePattern.Dot;
            m_minorGrid.m_iPatternScale = 1;
            m_minorGrid.m_bVisible = false;
            m_minorGrid.Color = m_minorGrid.m_colorUI;
            m_minorGrid.Pattern = m_minorGrid.m_enumPattern;
            m_minorGrid.PatternScale = m_minorGrid.m_iPatternScale;
            m_minorGrid.Visible = m_minorGrid.m_bVisible;
            this.SetCurrentValue(MinorGridProperty, m_minorGrid);
        }

        private void SetLabelsFontColor(System.Drawing.Color color)
        {
            m_labelsFontColorUI = color;
            m_labelsFontColor = ChartExtensions.ColorToRD(this.m_labelsFontColorUI);
        }

        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Non-serialized fields return to their defaults. The font and colours are rebuilt
            // from their WPF counterparts. The sorted lists are recreated empty and refilled on
            // the next SetSubNodeOwners.
            m_bAllowRangeChangedEvent = true;
            m_bClampOnLogcalc = true;

            m_iLabelsDimensionsOnAxis = 10;
            m_rectTitleDimensions = new ElvaRo.RenderingDefinitions.RectangleRD();
            m_rectUnitsDimensions = new ElvaRo.RenderingDefinitions.RectangleRD();
            m_dLogMaximum = 10;
            m_dLogMinimum = 1;
            m_lTicksDateOrigin = new DateTime(this.m_iDateOriginYears, this.m_iDateOriginMonths, this.m_iDateOriginDay).Ticks;

            m_labelsFont = ChartExtensions.ToFontInfo(m_labelsFontRef);

            SetAxisColor(m_axisColorUI);
            this.SetLabelsFontColor(this.m_labelsFontColorUI);

            this.m_listSortedCustomAxisTicks = new CustomAxisTickList();
            this.m_listSortedCustomTicks = new CustomAxisTickList();
            this.m_listSortedCustomGrids = new CustomAxisTickList();
        }

        /// <summary>
        /// Dispose this object, free all allocated and unmanaged resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Custom ticks are disposed through the owning collection. The sorted lists are only
            // cleared, not disposed.
            if (disposing)
            {
                if (m_labelsFontRef != null)
                {
                    m_labelsFontRef.Dispose();
                }
                if (m_listCustomAxisTicks != null)
                {
                    // The collection is a FreezableCollection (ExtensionsClass.DisposeAllAndClear takes a List): each tick is disposed, then the collection cleared.
                    foreach (CustomAxisTick tick in m_listCustomAxisTicks)
                    {
                        tick.Dispose();
                    }
                    m_listCustomAxisTicks.Clear();
                }
                if (m_listSortedCustomAxisTicks != null)
                {
                    m_listSortedCustomAxisTicks.Clear();
                    m_listSortedCustomGrids.Clear();
                    m_listSortedCustomTicks.Clear();
                }
                if (m_majorGrid != null)
                {
                    m_majorGrid.Dispose();
                }
                if (m_majorTickStyle != null)
                {
                    m_majorTickStyle.Dispose();
                }
                if (m_minorGrid != null)
                {
                    m_minorGrid.Dispose();
                }
                if (m_minorTickStyle != null)
                {
                    m_minorTickStyle.Dispose();
                }
            }

            // References are dropped whether or not disposing, so a finalizer pass does not keep
            // them alive.
            m_aTickValuesMajor0 = null;
            m_aTickValuesMajor1 = null;
            m_listCustomAxisTicks = null;
            m_listSortedCustomAxisTicks = null;
            m_listSortedCustomGrids = null;
            m_listSortedCustomTicks = null;
            m_majorGrid = null;
            m_majorTickStyle = null;
            m_minorGrid = null;
            m_minorTickStyle = null;
            m_labelsFontRef = null;
            m_labelsFont = null;

            base.Dispose(disposing);
        }
        #endregion Construct

        #region Static
        internal static double LogOfZero = -1e300;

        #region Dependency properties

        #region DivisionReduction
        /// <summary>Implementation of DivisionReduction dependency property.</summary>
        public static readonly DependencyProperty DivisionReductionProperty =
            DependencyProperty.Register("DivisionReduction", typeof(bool), typeof(AxisBase), new PropertyMetadata(true, DivisionReductionChanged));

        /// <summary>
        /// Gets or sets if divisions are reduced, when Automatic division spacing is not set, and divisions get too close to
        /// each other. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if divisions are reduced, when Automatic division spacing is not set, and divisions get too close to each other. This is a dependency property.")]
        public bool DivisionReduction
        {
            get { return (bool)GetValue(DivisionReductionProperty); }
            set{ SetValue(DivisionReductionProperty, value); }
        }

        internal static void DivisionReductionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (AxisBase)d;
            var newValue = (bool)e.NewValue;
            if (axis.m_bDivisionReduction == newValue) return;
            axis.m_bDivisionReduction = newValue;
            axis.InvalidateChart(0u, null);
        }
        #endregion

        #region CustomTicks
        /// <summary>Implementation of CustomTicks dependency property.</summary>
        public static readonly DependencyProperty CustomTicksProperty =
            DependencyProperty.Register("CustomTicks", typeof(CustomAxisTickList), typeof(AxisBase), new PropertyMetadata(null, CustomTicksChanged));

        /// <summary>
        /// Gets or sets custom axis ticks. Allows uneven major division spacing and label text setting. This is a dependency property.
        /// </summary>
        [Description("Gets or sets custom axis ticks. Allows uneven major division spacing and label text setting. This is a dependency property.")]
        public CustomAxisTickList CustomTicks
        {
            get { return GetValue(CustomTicksProperty) as CustomAxisTickList; }
            set { SetValue(CustomTicksProperty, value); }
        }

        /// <summary>
        /// The new list becomes this axis' custom ticks; each of its ticks gets this axis as owner.
        /// </summary>
        internal static void CustomTicksChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisBase axis = d as AxisBase;
            CustomAxisTickList newValue = e.NewValue as CustomAxisTickList;
            CustomAxisTickList oldValue = e.OldValue as CustomAxisTickList;

            if (oldValue == newValue) return;
            axis.m_fValueLabelMaxSize = 0;
            axis.m_listCustomAxisTicks = newValue;

            if (newValue != null)
            {
                // Each tick gets this axis as owner so its changes reach ChildPropertyChanged.
                foreach (CustomAxisTick i in newValue)
                {
                    i.ChangeParentChartNode(axis);
                }
            }
            axis.InvalidateChart(0u, null);
        }
        #endregion

        #region CustomTicksEnabled
        /// <summary>Implementation of CustomTicksEnabled dependency property.</summary>
        public static readonly DependencyProperty CustomTicksEnabledProperty =
            DependencyProperty.Register("CustomTicksEnabled", typeof(bool), typeof(AxisBase), new PropertyMetadata(false, CustomTicksEnabledChanged));

        /// <summary>
        /// Gets or sets custom ticks on/off. Uses the ticks defined in CustomTicks property. This is a dependency property.
        /// </summary>
        [Description("Gets or sets custom ticks on/off. Uses the ticks defined in CustomTicks property. This is a dependency property.")]
        public bool CustomTicksEnabled
        {
            get { return (bool)GetValue(CustomTicksEnabledProperty); }
            set { SetValue(CustomTicksEnabledProperty, value); }
        }

        internal static void CustomTicksEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (AxisBase)d;

            var newValue = (bool)e.NewValue;
            if (axis.m_bCustomTicksEnabled == newValue) return;
            axis.m_bCustomTicksEnabled = newValue;

            axis.InvalidateChart(0u, null);
        }
        #endregion

        #region DateTimeRange
        /// <summary>Implementation of DateTimeRange dependency property.</summary>
        public static readonly DependencyProperty DateTimeRangeProperty =
            DependencyProperty.Register("DateTimeRange", typeof(string), typeof(AxisBase), new PropertyMetadata(string.Empty, DateTimeRangeChanged));

        /// <summary>
        /// Gets or sets the string presentation of axis range. This property is affects when ValueType is DateTime. This is a dependency property.
        /// </summary>
        [Description("Gets or sets the string presentation of axis range. This property is affects when ValueType is DateTime. This is a dependency property.")]
        public string DateTimeRange
        {
            get { return (string)GetValue(DateTimeRangeProperty); }
            set { SetValue(DateTimeRangeProperty, value); }
        }

        /// <summary>
        /// The range is applied first, then the stored text is rebuilt from the range that was
        /// actually accepted after coercion.
        /// </summary>
        internal static void DateTimeRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as AxisBase).SetMinMaxFromDateTimeRange((string)e.NewValue);
            (d as AxisBase).m_strDateTimeRange = (d as AxisBase).GetDateTimeRangeFromMinMax();
            (d as AxisBase).InvalidateChart(0u, null);
        }
        #endregion

        #region MinimumDateTime
        /// <summary>Implementation of MinimumDateTime dependency property.</summary>
        public static readonly DependencyProperty MinimumDateTimeProperty =
            DependencyProperty.Register("MinimumDateTime", typeof(DateTime), typeof(AxisBase), new PropertyMetadata(new DateTime(2010, 1, 1), MinimumDateTimeChanged));

        /// <summary>
        /// Gets or sets the minimum axis value. Use this property when axis' ValueType is DateTime. This is a dependency property.
        /// </summary>
        [Description("Gets or sets the minimum axis value. Use this property when axis' ValueType is DateTime. This is a dependency property.")]
        public DateTime MinimumDateTime
        {
            get { return (DateTime)GetValue(MinimumDateTimeProperty); }
            set { SetValue(MinimumDateTimeProperty, value); }
        }

        /// <summary>
        /// A minimum before the date origin moves the origin back to that date, at day precision,
        /// so the minimum maps to a non-negative axis value.
        /// </summary>
        internal static void MinimumDateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (AxisBase)d;
            var minTime = (DateTime)e.NewValue;
            axis.m_fValueLabelMaxSize = 0;

            DateTime dateOrigin = new DateTime(axis.m_iDateOriginYears, axis.m_iDateOriginMonths, axis.m_iDateOriginDay);
            if (minTime < dateOrigin)
            {
                axis.m_iDateOriginYears = minTime.Year;
                axis.m_iDateOriginMonths = minTime.Month;
                axis.m_iDateOriginDay = minTime.Day;
                axis.SetCurrentValue(DateOriginYearProperty, axis.m_iDateOriginYears);
                axis.SetCurrentValue(DateOriginMonthProperty, axis.m_iDateOriginMonths);
                axis.SetCurrentValue(DateOriginDayProperty, axis.m_iDateOriginDay);
                axis.UpdateDateOrigin();
            }

            // The time is stored as seconds from the origin, so an origin change above alters the
            // axis value of the same time.
            double minimumAxisValue = axis.DateTimeToAxisValue(minTime);
            if (axis.m_dMinimum == minimumAxisValue)
            {
                return;
            }

            axis.m_dMinimum = minimumAxisValue;
            axis.SetCurrentValue(MinimumProperty, axis.m_dMinimum);
        }
        #endregion

        #region MaximumDateTime
        /// <summary>Implementation of MaximumDateTime dependency property.</summary>
        public static readonly DependencyProperty MaximumDateTimeProperty =
            DependencyProperty.Register("MaximumDateTime", typeof(DateTime), typeof(AxisBase), new PropertyMetadata(new DateTime(2010, 1, 1, 0, 0, 10), MaximumDateTimeChanged));

        /// <summary>
        /// Gets or sets maximum axis value. Use this property when axis' ValueType is DateTime. This is a dependency property.
        /// </summary>
        [Description("Gets or sets maximum axis value. Use this property when axis' ValueType is DateTime. This is a dependency property.")]
        public DateTime MaximumDateTime
        {
            get { return (DateTime)GetValue(MaximumDateTimeProperty); }
            set { SetValue(MaximumDateTimeProperty, value); }
        }

        internal static void MaximumDateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (AxisBase)d;
            var maxTime = (DateTime)e.NewValue;
            var maximumAxisValue = axis.DateTimeToAxisValue(maxTime);
            if (maximumAxisValue == axis.m_dMaximum)
            {
                return;
            }

            axis.m_fValueLabelMaxSize = 0;
            axis.m_dMaximum = maximumAxisValue;
            axis.SetCurrentValue(MaximumProperty, axis.m_dMaximum);
        }
        #endregion

        #region Minimum
        /// <summary>Implementation of Minimum dependency property.</summary>
        public static readonly DependencyProperty MinimumProperty =
            ChartNode.RegisterDependencyProperty<double, AxisBase>("Minimum", 0, MinimumChanged, CoerceMinimum, null);

        /// <summary>
        /// Gets or sets minimum axis value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets minimum axis value. This is a dependency property.")]
        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        /// <summary>
        /// Sanitizes the value, stores it, then re-coerces Maximum against the new minimum before
        /// the division settings are derived from the range.
        /// </summary>
        internal static void MinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (AxisBase)d;
            var newValue = (double)e.NewValue;

            if (axis.m_dMinimum == newValue) return;

            // Infinities become the finite double limits and NaN becomes 0, so range arithmetic
            // stays finite.
            if (double.IsNegativeInfinity(newValue))
            {
                newValue = double.MinValue;
            }
            else if (double.IsPositiveInfinity(newValue))
            {
                newValue = double.MaxValue;
            }
            else if (double.IsNaN(newValue))
            {
                newValue = 0d;
            }

            axis.m_fValueLabelMaxSize = 0;
            axis.m_dMinimum = newValue;
            // Maximum is re-coerced after m_dMinimum is stored, so it is tested against the new
            // minimum.
            axis.CoerceValue(MaximumProperty);
            if (axis.m_scaleType == ScaleType.Logarithmic)
            {
                axis.m_dLogMinimum = axis.LogClamp(axis.m_dMinimum);
            }
            // With KeepDivCountOnRangeChange, the count is fixed and MajorDiv follows the range.
            // Example: 0 to 10 with 5 divisions gives 2. Otherwise the count follows, at least 1.
            // Example: range 7 with MajorDiv 2 gives 3.
            if (axis.m_bKeepDivCount)
            {
                axis.m_dMajorDivMagnitude = (axis.m_dMaximum - axis.m_dMinimum) / axis.m_iGridDivCount;
                axis.SetCurrentValue(MajorDivProperty, axis.m_dMajorDivMagnitude);
            }
            else
            {
                int divCount = (int)((axis.m_dMaximum - axis.m_dMinimum) / axis.m_dMajorDivMagnitude);
                if (divCount < 1)
                {
                    divCount = 1;
                }
                axis.m_iGridDivCount = divCount;
                axis.SetCurrentValue(MajorDivCountProperty, axis.m_iGridDivCount);
            }

            // The accepted minimum becomes the low end of the range that zoom starts from.
            axis.m_dBeforeZoomMin = axis.m_dMinimum;
            bool cancelRendering = false;
            axis.RaiseRangeChangedEvent(ref cancelRendering);
            uint flags = 0u;
            if (cancelRendering)
            {
                flags |= 32768u;
            }
            if (axis is AxisX)
            {
                flags |= 128u;
                flags |= 131072u;
                axis.InvalidateChart(flags, null);
                if (newValue > axis.m_dMinimum)
                {
                    ((AxisX)axis).DropOldData();
                }
            }
            else if (axis is AxisY)
            {
                flags |= 128u;
                flags |= 131072u;
                axis.InvalidateChart(flags, null);
            }
            else if (axis is Axis3DBase)
            {
                flags |= 2048u;
                flags |= 131072u;
                axis.InvalidateChart(flags, null);
            }
        }
        #endregion

        #region Maximum
        /// <summary>Implementation of Maximum dependency property.</summary>
        public static readonly DependencyProperty MaximumProperty =
            ChartNode.RegisterDependencyProperty<double, AxisBase>("Maximum", 10.0, MaximumChanged, CoerceMaximum, null);

        /// <summary>
        /// Gets or sets maximum axis value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets maximum axis value. This is a dependency property.")]
        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        /// <summary>
        /// Same sequence as MinimumChanged, except that RangeChanged is raised even when the value
        /// is unchanged. Only the invalidation below is skipped in that case.
        /// </summary>
        internal static void MaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (AxisBase)d;
            var newValue = (double)e.NewValue;

            // Tested before sanitizing, so an infinity written over the same clamped limit still
            // counts as a change.
            bool valueChanged = axis.m_dMaximum != newValue;

            if (double.IsNegativeInfinity(newValue))
            {
                newValue = double.MinValue;
            }
            else if (double.IsPositiveInfinity(newValue))
            {
                newValue = double.MaxValue;
            }
            else if (double.IsNaN(newValue))
            {
                newValue = 0d;
            }

            axis.m_fValueLabelMaxSize = 0;
            axis.m_dMaximum = newValue;

            if (axis.m_scaleType == ScaleType.Logarithmic)
            {
                axis.m_dLogMaximum = axis.LogClamp(axis.m_dMaximum);
            }
            if (axis.m_bKeepDivCount)
            {
                axis.m_dMajorDivMagnitude = (axis.m_dMaximum - axis.m_dMinimum) / axis.m_iGridDivCount;
                axis.SetCurrentValue(MajorDivProperty, axis.m_dMajorDivMagnitude);
            }
            else
            {
                int divCount = (int)((axis.m_dMaximum - axis.m_dMinimum) / axis.m_dMajorDivMagnitude);
                if (divCount < 1)
                {
                    divCount = 1;
                }
                axis.m_iGridDivCount = divCount;
                axis.SetCurrentValue(MajorDivCountProperty, axis.m_iGridDivCount);
            }

            axis.m_dBeforeZoomMax = axis.m_dMaximum;
            bool cancelRendering = false;
            axis.RaiseRangeChangedEvent(ref cancelRendering);
            uint flags = 0u;

            if (cancelRendering)
            {
                flags |= 32768u;
            }
            if (!valueChanged)
            {
                return;
            }

            if (axis is AxisX)
            {
                flags |= 128u;
                flags |= 131072u;
                axis.InvalidateChart(flags, null);
                // For AxisX, a changed maximum above the minimum also calls DropOldData.
                if (newValue > axis.m_dMinimum)
                {
                    ((AxisX)axis).DropOldData();
                }
            }
            else if (axis is AxisY)
            {
                flags |= 128u;
                flags |= 131072u;
                axis.InvalidateChart(flags, null);
            }
            else if (axis is Axis3DBase)
            {
                flags |= 2048u;
                flags |= 131072u;
                axis.InvalidateChart(flags, null);
            }
        }
        #endregion

        #region LogZeroClamp
        /// <summary>Implementation of LogZeroClamp dependency property.</summary>
        public static readonly DependencyProperty LogZeroClampProperty =
            ChartNode.RegisterDependencyProperty<double, AxisBase>("LogZeroClamp", 1e-50, LogZeroClampChanged, null, ValidateLogZeroClamp);

        /// <summary>
        /// Gets or sets zero clamp value. Values below this limit will get this limit value when logarithmic presentation is used.
        /// This is needed to handle 0 and values below that. This is a dependency property.
        /// </summary>
        [Description("Gets or sets zero clamp value. Values below this limit will get this limit value when logarithmic presentation is used. This is needed to handle 0 and values below that. This is a dependency property.")]
        public double LogZeroClamp
        {
            get { return (double)GetValue(LogZeroClampProperty); }
            set { SetValue(LogZeroClampProperty, value); }
        }

        internal static void LogZeroClampChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (AxisBase)d;
            var newValue = (double)e.NewValue;
            if (axis.m_dZeroLogClamp == newValue)
            {
                return;
            }
            axis.m_dZeroLogClamp = newValue;
            axis.InvalidateChart(0u, null);
        }
        #endregion

        #region ScaleType
        /// <summary>Implementation of ScaleType dependency property.</summary>
        public static readonly DependencyProperty ScaleTypeProperty =
            DependencyProperty.Register("ScaleType", typeof(ScaleType), typeof(AxisBase), new PropertyMetadata(ScaleType.Linear, ScaleTypeChanged));

        /// <summary>
        /// Gets or sets axis scale type. This is a dependency property.
        /// </summary>
        [Description("Gets or sets axis scale type. This is a dependency property.")]
        public ScaleType ScaleType
        {
            get { return (ScaleType)GetValue(ScaleTypeProperty); }
            set { SetValue(ScaleTypeProperty, value); }
        }

        /// <summary>
        /// Switching to Logarithmic turns off the XY view's aspect ratio and raises the minimum to
        /// LogZeroClamp. It also recomputes both log ends, which the log tick code reads instead of
        /// the plain range.
        /// </summary>
        internal static void ScaleTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (AxisBase)d;
            var newValue = (ScaleType)e.NewValue;
            if (axis.m_scaleType == newValue) return;
            axis.m_fValueLabelMaxSize = 0;

            if (axis is AxisX)
            {
                // AxisX applies extra conditions: scroll mode and scale breaks can each make the
                // change throw.
                if (((AxisX)axis).m_enumScrollMode != XAxisScrollMode.None && newValue == ScaleType.Logarithmic)
                {
                    throw new Exception("Set ScrollMode to 'None' to apply Logarithmic scale.");
                }
                if (newValue != ScaleType.Linear && ((AxisX)axis).HasScales())
                {
                    throw new Exception("Set ScaleType to 'Linear', if ScaleBreaks are enabled");
                }
            }

            axis.m_scaleType = newValue;
            if (axis.m_scaleType == ScaleType.Logarithmic)
            {
                LightningChart chart = axis.m_Chart;
                if ((chart != null) && (chart.m_viewXY != null) && (chart.m_viewXY.m_zoomPanOptions != null) && (chart.m_viewXY.m_zoomPanOptions.m_aspectRatio != null) && (chart.m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio != ViewAspectRatio.Off))
                {
                    chart.m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio = ViewAspectRatio.Off;
                }
                // The log of a non-positive minimum has no value, so the minimum is lifted to
                // LogZeroClamp and written back to its property.
                if (axis.m_dMinimum <= axis.m_dZeroLogClamp)
                {
                    axis.m_dMinimum = axis.m_dZeroLogClamp;
                    axis.SetCurrentValue(MinimumProperty, axis.m_dMinimum);
                }
                axis.m_dLogMinimum = axis.LogClamp(axis.m_dMinimum);
                axis.m_dLogMaximum = axis.LogClamp(axis.m_dMaximum);
            }
            if (axis is AxisXYBase)
            {
                axis.InvalidateChart(131072u | 128u, null);
            }
            else if (axis is Axis3DBase)
            {
                axis.InvalidateChart(131072u | 2048u, null);
            }
        }
        #endregion

        #region LogBase
        /// <summary>Implementation of LogBase dependency property.</summary>
        public static readonly DependencyProperty LogBaseProperty =
            ChartNode.RegisterDependencyProperty<double, AxisBase>("LogBase", 10, LogBaseChanged, CoerceLogBase, ValidateLogBase);

        /// <summary>
        /// Gets or sets logarithmic base. Applies only when ScaleType is set to Logarithmic. This is a dependency property.
        /// </summary>
        [Description("Gets or sets logarithmic base. Applies only when ScaleType is set to Logarithmic. This is a dependency property.")]
        public double LogBase
        {
            get { return (double)GetValue(LogBaseProperty); }
            set { SetValue(LogBaseProperty, value); }
        }

        /// <summary>
        /// Log ends depend on the base, so they are recomputed while the scale is logarithmic.
        /// </summary>
        internal static void LogBaseChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (AxisBase)d;
            var newValue = (double)e.NewValue;
            if (axis.m_dLogBase == newValue)
            {
                return;
            }

            axis.m_fValueLabelMaxSize = 0;
            if (newValue <= 1d)
            {
                newValue = 1d;
            }

            axis.m_dLogBase = newValue;
            if (axis.m_scaleType == ScaleType.Logarithmic)
            {
                axis.m_dLogMaximum = axis.LogClamp(axis.m_dMaximum);
                axis.m_dLogMinimum = axis.LogClamp(axis.m_dMinimum);
            }
            if (axis is AxisXYBase)
            {
                axis.InvalidateChart(131072u | 128u, null);
            }
            else if (axis is Axis3DBase)
            {
                axis.InvalidateChart(131072u | 2048u, null);
            }
        }
        #endregion

        #region Visible
        /// <summary>Implementation of Visible dependency property.</summary>
        public static readonly DependencyProperty VisibleProperty =
            DependencyProperty.Register("Visible", typeof(bool), typeof(AxisBase), new PropertyMetadata(true, VisibleChanged));

        /// <summary>
        /// Gets or sets axis visibility. This is a dependency property.
        /// </summary>
        [Description("Gets or sets axis visibility. This is a dependency property.")]
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        internal static void VisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (AxisBase)d;
            var newValue = (bool)e.NewValue;
            if (axis.m_bVisible == newValue)
            {
                return;
            }
            axis.m_bVisible = newValue;
            axis.InvalidateChart(2u, null);
        }
        #endregion

        #region AutoDivSpacing
        /// <summary>Implementation of AutoDivSpacing dependency property.</summary>
        public static readonly DependencyProperty AutoDivSpacingProperty =
            DependencyProperty.Register("AutoDivSpacing", typeof(bool), typeof(AxisBase), new PropertyMetadata(true, AutoDivSpacingChanged));

        /// <summary>
        /// Gets or sets automatic division spacing. This is a dependency property.
        /// </summary>
        [Description("Gets or sets automatic division spacing. This is a dependency property.")]
        public bool AutoDivSpacing
        {
            get { return (bool)GetValue(AutoDivSpacingProperty); }
            set { SetValue(AutoDivSpacingProperty, value); }
        }

        internal static void AutoDivSpacingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (AxisBase)d;
            var newValue = (bool)e.NewValue;
            if (axis.m_bAutoDivSpacing == newValue)
            {
                return;
            }

            axis.m_bAutoDivSpacing = newValue;
            axis.m_fValueLabelMaxSize = 0;
            axis.FreeDrawData();
            axis.InvalidateChart(0u, null);
        }
        #endregion

        #region AutoDivSeparationPercent
        /// <summary>Implementation of AutoDivSeparationPercent dependency property.</summary>
        public static readonly DependencyProperty AutoDivSeparationPercentProperty =
            DependencyProperty.Register("AutoDivSeparationPercent", typeof(double), typeof(AxisBase), new PropertyMetadata(50d, AutoDivSeparationPercentChanged));

        /// <summary>
        /// Gets or sets labels gap in percents of their height when AutoDivSpacing is enabled. This is a dependency property.
        /// </summary>
        [Description("Gets or sets labels gap in percents of their height when AutoDivSpacing is enabled. This is a dependency property.")]
        public double AutoDivSeparationPercent
        {
            get { return (double)GetValue(AutoDivSeparationPercentProperty); }
            set { SetValue(AutoDivSeparationPercentProperty, value); }
        }

        internal static void AutoDivSeparationPercentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (AxisBase)d;
            var newValue = (double)e.NewValue;
            if (axis.m_dAutoDivSpacePercent == newValue)
            {
                return;
            }

            axis.m_dAutoDivSpacePercent = newValue;
            axis.m_fValueLabelMaxSize = 0;
            axis.FreeDrawData();
            axis.InvalidateChart(0u, null);
        }
        #endregion

        #region AutoFormatLabels
        /// <summary>Implementation of AutoFormatLabels dependency property.</summary>
        public static readonly DependencyProperty AutoFormatLabelsProperty =
            DependencyProperty.Register("AutoFormatLabels", typeof(bool), typeof(AxisBase), new PropertyMetadata(true, AutoFormatLabelsChanged));

        /// <summary>
        /// Gets or sets if automatically determines number of decimals or time format. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if automatically determines number of decimals or time format. This is a dependency property.")]
        public bool AutoFormatLabels
        {
            get { return (bool)GetValue(AutoFormatLabelsProperty); }
            set { SetValue(AutoFormatLabelsProperty, value); }
        }

        internal static void AutoFormatLabelsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (AxisBase)d;
            var newValue = (bool)e.NewValue;
            if (axis.m_bAutoFormatLabels == newValue)
            {
                return;
            }

            axis.m_fValueLabelMaxSize = 0;
            axis.m_bAutoFormatLabels = newValue;
            axis.FreeDrawData();
            axis.InvalidateChart(0u, null);
        }
        #endregion

        #region AxisColor
        /// <summary>Implementation of AxisColor dependency property.</summary>
        public static readonly DependencyProperty AxisColorProperty =
            DependencyProperty.Register("AxisColor", typeof(System.Drawing.Color), typeof(AxisBase), new PropertyMetadata(System.Drawing.Color.Black, AxisColorChanged));

        /// <summary>
        /// Gets or sets axis line color. This is a dependency property.
        /// </summary>
        [Description("Gets or sets axis line color. This is a dependency property.")]
        public System.Drawing.Color AxisColor
        {
            get { return (System.Drawing.Color)GetValue(AxisColorProperty); }
            set { SetValue(AxisColorProperty, value); }
        }

        internal static void AxisColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (AxisBase)d;
            var newValue = (System.Drawing.Color)e.NewValue;
            if (axis.m_axisColorUI == newValue)
            {
                return;
            }

            axis.SetAxisColor(newValue);
            axis.InvalidateChart(0u, null);
        }

        private void SetAxisColor(System.Drawing.Color color)
        {
            m_axisColorUI = color;
            m_axisColor = ChartExtensions.ColorToRD(m_axisColorUI);
        }
        #endregion

        #region AxisThickness
        /// <summary>Implementation of AxisThickness dependency property.</summary>
        public static readonly DependencyProperty AxisThicknessProperty =
            ChartNode.RegisterDependencyProperty<double, AxisBase>("AxisThickness", 3, AxisThicknessChanged, CoerceAxisThickness, ValidateAxisThickness);

        /// <summary>
        /// Gets or sets thickness of the axis line. This is a dependency property.
        /// </summary>
        [Description("Gets or sets thickness of the axis line. This is a dependency property.")]
        public double AxisThickness
        {
            get { return (double)GetValue(AxisThicknessProperty); }
            set { SetValue(AxisThicknessProperty, value); }
        }

        internal static void AxisThicknessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (AxisBase)d;
            var newValue = (double)e.NewValue;
            if (axis.m_dAxisThickness == newValue)
            {
                return;
            }
            axis.m_dAxisThickness = newValue;
            axis.FreeDrawData();
            axis.InvalidateChart(2u, null);
        }
        #endregion

        #region LabelTicksGap
        internal static void LabelTicksGapChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (AxisBase)d;
            var newValue = (double)e.NewValue;
            if (axis.m_dLabelTickGap == newValue)
            {
                return;
            }

            axis.m_dLabelTickGap = newValue;
            axis.FreeDrawData();
            axis.InvalidateChart(2u, null);
        }

        internal static bool ValidateLabelTicksGap(object gap)
        {
            if (gap is double)
            {
                double d = (double)gap;
                return (0 <= d);
            }
            return false;
        }
        #endregion

        #region LabelsVisible
        /// <summary>Implementation of LabelsVisible dependency property.</summary>
        public static readonly DependencyProperty LabelsVisibleProperty =
            DependencyProperty.Register("LabelsVisible", typeof(bool), typeof(AxisBase), new PropertyMetadata(true, LabelsVisibleChanged));

        /// <summary>
        /// Gets or sets labels visibility. This is a dependency property.
        /// </summary>
        [Description("Gets or sets labels visibility. This is a dependency property.")]
        public bool LabelsVisible
        {
            get { return (bool)GetValue(LabelsVisibleProperty); }
            set { SetValue(LabelsVisibleProperty, value); }
        }

        internal static void LabelsVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (AxisBase)d;
            var newValue = (bool)e.NewValue;
            if (axis.m_bLabelsVisible == newValue)
            {
                return;
            }

            axis.m_bLabelsVisible = newValue;
            axis.FreeDrawData();
            axis.InvalidateChart(0u, null);
        }
        #endregion

        #region EndPointLabelsVisible
        internal static void EndPointLabelsVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (AxisBase)d;
            var newValue = (bool)e.NewValue;
            if (axis.m_bEndPointLabelsVisible == newValue)
            {
                return;
            }

            axis.m_bEndPointLabelsVisible = newValue;
            axis.FreeDrawData();
            axis.InvalidateChart(0u, null);
        }
        #endregion

        #region PreferEndPointLabelsOverNearbyMajorTick
        internal static void PreferEndPointLabelsOverNearbyMajorTickChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (AxisBase)d;
            var newValue = (bool)e.NewValue;
            if (axis.m_bPreferEndPointLabelsOverNearbyMajorTick == newValue)
            {
                return;
            }

            axis.m_bPreferEndPointLabelsOverNearbyMajorTick = newValue;
            axis.FreeDrawData();
            axis.InvalidateChart(0u, null);
        }
        #endregion

        #region EndPointMajorTickThreshold
        internal static void EndPointMajorTickThresholdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (AxisBase)d;
            var newValue = (int)e.NewValue;
            if (axis.m_iEndPointMajorTickThreshold == newValue)
            {
                return;
            }

            axis.m_iEndPointMajorTickThreshold = newValue;
            axis.FreeDrawData();
            axis.InvalidateChart(0u, null);
        }
        #endregion

        #region MajorDivTickStyle
        /// <summary>Implementation of MajorDivTickStyle dependency property.</summary>
        public static readonly DependencyProperty MajorDivTickStyleProperty =
            DependencyProperty.Register("MajorDivTickStyle", typeof(AxisTickStyle), typeof(AxisBase), new PropertyMetadata(null, MajorDivTickStyleChanged));

        /// <summary>
        /// Gets or sets major division ticks style. This is a dependency property.
        /// </summary>
        [Description("Gets or sets major division ticks style. This is a dependency property.")]
        public AxisTickStyle MajorDivTickStyle
        {
            get { return (AxisTickStyle)GetValue(MajorDivTickStyleProperty); }
            set { SetValue(MajorDivTickStyleProperty, value); }
        }

        internal static void MajorDivTickStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (AxisBase)d;
            var newValue = (AxisTickStyle)e.NewValue;
            if (axis.m_majorTickStyle == newValue)
            {
                return;
            }
            axis.SetMajorTickStyle(newValue);
            axis.InvalidateChart(2u, null);
        }

        private void SetMajorTickStyle(AxisTickStyle value)
        {
            m_majorTickStyle = value;
            if (m_majorTickStyle != null)
            {
                m_majorTickStyle.ChangeParentChartNode(this);
            }
        }
        #endregion

        #region MinorDivTickStyle
        /// <summary>Implementation of MinorDivTickStyle dependency property.</summary>
        public static readonly DependencyProperty MinorDivTickStyleProperty =
            DependencyProperty.Register("MinorDivTickStyle", typeof(AxisTickStyle), typeof(AxisBase), new PropertyMetadata(null, MinorDivTickStyleChanged));

        /// <summary>
        /// Gets or sets minor division ticks style. This is a dependency property.
        /// </summary>
        [Description("Gets or sets minor division ticks style. This is a dependency property.")]
        public AxisTickStyle MinorDivTickStyle
        {
            get { return (AxisTickStyle)GetValue(MinorDivTickStyleProperty); }
            set { SetValue(MinorDivTickStyleProperty, value); }
        }

        internal static void MinorDivTickStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (AxisBase)d;
            var newValue = (AxisTickStyle)e.NewValue;
            if (axis.m_minorTickStyle == newValue)
            {
                return;
            }
            axis.SetMinorTickStyle(newValue);
            axis.InvalidateChart(0u, null);
        }

        private void SetMinorTickStyle(AxisTickStyle value)
        {
            m_minorTickStyle = value;
            if (m_minorTickStyle != null)
            {
                m_minorTickStyle.ChangeParentChartNode(this);
            }
        }
        #endregion

        #region MajorDiv
        /// <summary>Implementation of MajorDiv dependency property.</summary>
        public static readonly DependencyProperty MajorDivProperty =
            ChartNode.RegisterDependencyProperty<double, AxisBase>("MajorDiv", 1, MajorDivChanged, CoerceMajorDiv, null);

        /// <summary>
        /// Gets or sets major tick interval (units / division). This is a dependency property.
        /// </summary>
        [Description("Gets or sets major tick interval (units / division). This is a dependency property.")]
        public double MajorDiv
        {
            get { return (double)GetValue(MajorDivProperty); }
            set { SetValue(MajorDivProperty, value); }
        }

        /// <summary>
        /// Changing MajorDiv rescales the range when the division count is kept, or recounts the
        /// divisions otherwise.
        /// </summary>
        internal static void MajorDivChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (AxisBase)d;
            var newValue = (double)e.NewValue;
            if (axis.m_dMajorDivMagnitude == newValue)
            {
                return;
            }

            axis.m_fValueLabelMaxSize = 0;

            double oldMajorDivMagnitude = axis.m_dMajorDivMagnitude;
            axis.m_dMajorDivMagnitude = newValue;
            if (axis.m_bKeepDivCount)
            {
                // Both ends scale by the ratio of new to old MajorDiv, so the count stays fixed.
                // Example: 0 to 10 with MajorDiv 2 changed to 4 becomes 0 to 20. The maximum is
                // written first so the minimum is coerced against it.
                axis.m_dMaximum = (axis.m_dMajorDivMagnitude / oldMajorDivMagnitude) * axis.m_dMaximum;
                axis.SetCurrentValue(MaximumProperty, axis.m_dMaximum);
                // Goes through the Minimum property, so MinimumChanged runs and raises
                // RangeChanged.
                axis.Minimum = (axis.m_dMajorDivMagnitude / oldMajorDivMagnitude) * axis.m_dMinimum;
            }
            else
            {
                // Whole divisions only, at least 1. Example: range 10 with MajorDiv 3 gives 3.
                int divCount = (int)((axis.m_dMaximum - axis.m_dMinimum) / axis.m_dMajorDivMagnitude);
                if (divCount < 1)
                {
                    divCount = 1;
                }
                axis.m_iGridDivCount = divCount;
                axis.SetCurrentValue(MajorDivCountProperty, axis.m_iGridDivCount);

                axis.InvalidateChart(0u, null);
            }
            axis.FreeDrawData();
        }
        #endregion

        #region MajorDivCount
        /// <summary>Implementation of MajorDivCount dependency property.</summary>
        public static readonly DependencyProperty MajorDivCountProperty =
            ChartNode.RegisterDependencyProperty<int, AxisBase>("MajorDivCount", 5, MajorDivCountChanged, CoerceMajorDivCount, ValidateDivCount);

        /// <summary>
        /// Gets or sets major division count. This is a dependency property.
        /// </summary>
        [Description("Gets or sets major division count. This is a dependency property.")]
        public int MajorDivCount
        {
            get { return (int)GetValue(MajorDivCountProperty); }
            set { SetValue(MajorDivCountProperty, value); }
        }

        internal static void MajorDivCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (AxisBase)d;
            var newValue = (int)e.NewValue;
            if (axis.m_iGridDivCount == newValue)
            {
                return;
            }
            axis.m_fValueLabelMaxSize = 0;
            axis.m_iGridDivCount = newValue;
            // Example: range 0 to 10 with 4 divisions gives MajorDiv 2.5.
            axis.m_dMajorDivMagnitude = (axis.m_dMaximum - axis.m_dMinimum) / axis.m_iGridDivCount;
            axis.SetCurrentValue(MajorDivProperty, axis.m_dMajorDivMagnitude);

            axis.FreeDrawData();
            axis.InvalidateChart(0u, null);
        }
        #endregion

        #region MinorDivCount
        /// <summary>Implementation of MinorDivCount dependency property.</summary>
        public static readonly DependencyProperty MinorDivCountProperty =
            ChartNode.RegisterDependencyProperty<int, AxisBase>("MinorDivCount", 5, MinorDivCountChanged, CoerceMinorDivCount, ValidateDivCount);

        /// <summary>
        /// Gets or sets minor division count. The count of divisions inside a major division. This is a dependency property.
        /// </summary>
        [Description("Gets or sets minor division count. The count of divisions inside a major division. This is a dependency property.")]
        public int MinorDivCount
        {
            get { return (int)GetValue(MinorDivCountProperty); }
            set { SetValue(MinorDivCountProperty, value); }
        }

        internal static void MinorDivCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (AxisBase)d;
            var newValue = (int)e.NewValue;
            if (axis.m_iMinorDivCount == newValue)
            {
                return;
            }

            axis.m_iMinorDivCount = newValue;
            axis.FreeDrawData();
            axis.InvalidateChart(0u, null);
        }
        #endregion

        #region ValueType
        /// <summary>Implementation of ValueType dependency property.</summary>
        public static readonly DependencyProperty ValueTypeProperty =
            DependencyProperty.Register("ValueType", typeof(AxisValueType), typeof(AxisBase), new PropertyMetadata(AxisValueType.Number, ValueTypeChanged));

        /// <summary>
        /// Gets or sets value type: time, numeric or coordinates. This is a dependency property.
        /// </summary>
        [Description("Gets or sets value type: time, numeric or coordinates. This is a dependency property.")]
        public AxisValueType ValueType
        {
            get { return (AxisValueType)GetValue(ValueTypeProperty); }
            set { SetValue(ValueTypeProperty, value); }
        }

        internal static void ValueTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (AxisBase)d;
            var newValue = (AxisValueType)e.NewValue;
            if (axis.m_valueType == newValue)
            {
                return;
            }

            axis.m_fValueLabelMaxSize = 0;
            axis.m_valueType = newValue;
            axis.FreeDrawData();
            axis.InvalidateChart(0u, null);
        }
        #endregion

        #region LabelsNumberFormat
        /// <summary>Implementation of LabelsNumberFormat dependency property.</summary>
        public static readonly DependencyProperty LabelsNumberFormatProperty =
            DependencyProperty.Register("LabelsNumberFormat", typeof(string), typeof(AxisBase), new PropertyMetadata("0.0", LabelsNumberFormatChanged));

        /// <summary>
        /// Gets or sets labels number format, used when ValueType is 'Number'. This is a dependency property.
        /// </summary>
        [Description("Gets or sets labels number format, used when ValueType is 'Number'. This is a dependency property.")]
        public string LabelsNumberFormat
        {
            get { return (string)GetValue(LabelsNumberFormatProperty); }
            set { SetValue(LabelsNumberFormatProperty, value); }
        }

        internal static void LabelsNumberFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (AxisBase)d;
            var newValue = (string)e.NewValue;
            if (axis.m_strLabelsNumberFormat == newValue)
            {
                return;
            }
            axis.m_fValueLabelMaxSize = 0;
            axis.m_strLabelsNumberFormat = newValue;
            axis.FreeDrawData();
            axis.InvalidateChart(0u, null);
        }
        #endregion

        #region LabelsTimeFormat
        /// <summary>Implementation of LabelsTimeFormat dependency property.</summary>
        public static readonly DependencyProperty LabelsTimeFormatProperty =
            DependencyProperty.Register("LabelsTimeFormat", typeof(string), typeof(AxisBase), new PropertyMetadata("HH:mm:ss", LabelsTimeFormatChanged));

        /// <summary>
        /// Gets or sets labels number format, used when ValueType is 'Time'. This is a dependency property.
        /// </summary>
        [Description("Gets or sets labels number format, used when ValueType is 'Time'. This is a dependency property.")]
        public string LabelsTimeFormat
        {
            get { return (string)GetValue(LabelsTimeFormatProperty); }
            set { SetValue(LabelsTimeFormatProperty, value); }
        }

        internal static void LabelsTimeFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (AxisBase)d;
            var newValue = (string)e.NewValue;
            if (axis.m_strLabelsTimeFormat == newValue)
            {
                return;
            }

            axis.m_fValueLabelMaxSize = 0;
            axis.m_strLabelsTimeFormat = newValue;
            axis.InvalidateChart(0u, null);
        }
        #endregion

        #region DateOriginDay
        /// <summary>Implementation of DateOriginDay dependency property.</summary>
        public static readonly DependencyProperty DateOriginDayProperty =
            ChartNode.RegisterDependencyProperty<int, AxisBase>("DateOriginDay", 1, DateOriginDayChanged, CoerceDateOriginDay, ValidateDateOriginDay);

        /// <summary>
        /// Gets or sets Date origin day. Keep this as close as possible to your actual first date. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Date origin day. Keep this as close as possible to your actual first date. This is a dependency property.")]
        public int DateOriginDay
        {
            get { return (int)GetValue(DateOriginDayProperty); }
            set { SetValue(DateOriginDayProperty, value); }
        }

        internal static void DateOriginDayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (AxisBase)d;
            var newValue = (int)e.NewValue;
            if (axis.m_iDateOriginDay == newValue)
            {
                return;
            }

            axis.m_iDateOriginDay = newValue;
            axis.UpdateDateOrigin();
            axis.InvalidateChart(0u, null);
        }
        #endregion

        #region DateOriginMonth
        /// <summary>Implementation of DateOriginMonth dependency property.</summary>
        public static readonly DependencyProperty DateOriginMonthProperty =
            ChartNode.RegisterDependencyProperty<int, AxisBase>("DateOriginMonth", 1, DateOriginMonthChanged, CoerceDateOriginMonth, ValidateDateOriginMonth);

        /// <summary>
        /// Gets or sets date origin month. Keep this as close as possible to your actual first date. This is a dependency property.
        /// </summary>
        [Description("Gets or sets date origin month. Keep this as close as possible to your actual first date. This is a dependency property.")]
        public int DateOriginMonth
        {
            get { return (int)GetValue(DateOriginMonthProperty); }
            set { SetValue(DateOriginMonthProperty, value); }
        }

        internal static void DateOriginMonthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (AxisBase)d;
            var newValue = (int)e.NewValue;
            if (axis.m_iDateOriginMonths == newValue)
            {
                return;
            }
            axis.m_iDateOriginMonths = newValue;
            axis.UpdateDateOrigin();
            axis.InvalidateChart(0u, null);
        }
        #endregion

        #region DateOriginYear
        /// <summary>Implementation of DateOriginYear dependency property.</summary>
        public static readonly DependencyProperty DateOriginYearProperty =
            ChartNode.RegisterDependencyProperty<int, AxisBase>("DateOriginYear", 2010, DateOriginYearChanged, CoerceDateOriginYear, ValidateDateOriginYear);

        /// <summary>
        /// Gets or sets date origin year. Keep this as close as possible to your actual first date. This is a dependency property.
        /// </summary>
        [Description("Gets or sets date origin year. Keep this as close as possible to your actual first date. This is a dependency property.")]
        public int DateOriginYear
        {
            get { return (int)GetValue(DateOriginYearProperty); }
            set { SetValue(DateOriginYearProperty, value); }
        }

        internal static void DateOriginYearChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (AxisBase)d;
            var newValue = (int)e.NewValue;
            if (axis.m_iDateOriginYears == newValue)
            {
                return;
            }

            axis.m_iDateOriginYears = newValue;
            axis.UpdateDateOrigin();
            axis.InvalidateChart(0u, null);
        }
        #endregion

        #region KeepDivCountOnRangeChange
        /// <summary>Implementation of KeepDivCountOnRangeChange dependency property.</summary>
        public static readonly DependencyProperty KeepDivCountOnRangeChangeProperty =
            DependencyProperty.Register("KeepDivCountOnRangeChange", typeof(bool), typeof(AxisBase), new PropertyMetadata(true, KeepDivCountOnRangeChangeChanged));

        /// <summary>
        /// Gets or sets if division count prefer magnitude. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if division count prefer magnitude. This is a dependency property.")]
        public bool KeepDivCountOnRangeChange
        {
            get { return (bool)GetValue(KeepDivCountOnRangeChangeProperty); }
            set { SetValue(KeepDivCountOnRangeChangeProperty, value); }
        }

        internal static void KeepDivCountOnRangeChangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (AxisBase)d;
            var newValue = (bool)e.NewValue;
            if (axis.m_bKeepDivCount == newValue)
            {
                return;
            }

            axis.m_fValueLabelMaxSize = 0;
            axis.m_bKeepDivCount = newValue;
            // MajorDiv is re-coerced under the new mode. Keeping the count also turns off drag
            // snapping to divisions on XY axes.
            axis.CoerceValue(MajorDivProperty);
            if (axis.m_bKeepDivCount && axis is AxisXYBase)
            {
                (axis as AxisXYBase).m_bMouseDragSnapToDiv = false;
                (axis as AxisXYBase).SetCurrentValue(AxisXYBase.DragSnapToDivProperty, false);
            }
            axis.InvalidateChart(0u, null);
        }
        #endregion

        #region MajorGrid
        /// <summary>Implementation of MajorGrid dependency property.</summary>
        public static readonly DependencyProperty MajorGridProperty =
            DependencyProperty.Register("MajorGrid", typeof(GridOptions), typeof(AxisBase), new PropertyMetadata(null, MajorGridChanged));

        /// <summary>
        /// Gets or sets grid at major divisions. This is a dependency property.
        /// </summary>
        [Description("Gets or sets grid at major divisions. This is a dependency property.")]
        public GridOptions MajorGrid
        {
            get { return (GridOptions)GetValue(MajorGridProperty); }
            set { SetValue(MajorGridProperty, value); }
        }

        internal static void MajorGridChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (AxisBase)d;
            var newValue = (GridOptions)e.NewValue;
            if (axis.m_majorGrid == newValue)
            {
                return;
            }
            axis.SetMajorGrid(newValue);
            axis.InvalidateChart(0u, null);
        }

        private void SetMajorGrid(GridOptions value)
        {
            m_majorGrid = value;
            m_fValueLabelMaxSize = 0;
            if (m_majorGrid != null)
            {
                m_majorGrid.ChangeParentChartNode(this);
            }
        }
        #endregion

        #region MinorGrid
        /// <summary>Implementation of MinorGrid dependency property.</summary>
        public static readonly DependencyProperty MinorGridProperty =
            DependencyProperty.Register("MinorGrid", typeof(GridOptions), typeof(AxisBase), new PropertyMetadata(null, MinorGridChanged));

        /// <summary>
        /// Gets or sets grid at minor divisions. This is a dependency property.
        /// </summary>
        [Description("Gets or sets grid at minor divisions. This is a dependency property.")]
        public GridOptions MinorGrid
        {
            get { return (GridOptions)GetValue(MinorGridProperty); }
            set { SetValue(MinorGridProperty, value); }
        }

        internal static void MinorGridChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (AxisBase)d;
            var newValue = (GridOptions)e.NewValue;
            if (axis.m_minorGrid == newValue)
            {
                return;
            }

            axis.SetMinorGrid(newValue);
            axis.InvalidateChart(0u, null);
        }

        private void SetMinorGrid(GridOptions value)
        {
            m_minorGrid = value;
            m_fValueLabelMaxSize = 0;
            if (m_minorGrid != null)
            {
                m_minorGrid.ChangeParentChartNode(this);
            }
        }
        #endregion

        #region LabelsFont
        /// <summary>Implementation of LabelsFont dependency property.</summary>
        public static readonly DependencyProperty LabelsFontProperty =
            DependencyProperty.Register("LabelsFont", typeof(System.Drawing.Font), typeof(AxisBase), new PropertyMetadata(null, LabelsFontChanged));

        /// <summary>
        /// Gets or sets labels font. This is a dependency property.
        /// </summary>
        [Description("Gets or sets labels font. This is a dependency property.")]
        public System.Drawing.Font LabelsFont
        {
            get { return (System.Drawing.Font)GetValue(LabelsFontProperty); }
            set { SetValue(LabelsFontProperty, value); }
        }

        /// <summary>
        /// Setting the same non-null font does nothing. Otherwise the previous font is disposed
        /// before being replaced, so it must not be shared.
        /// </summary>
        internal static void LabelsFontChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (AxisBase)d;
            var newValue = (System.Drawing.Font)e.NewValue;
            if (axis.m_labelsFontRef == newValue && newValue != null)
            {
                return;
            }

            axis.m_fValueLabelMaxSize = 0;
            if (axis.m_labelsFontRef != null)
            {
                axis.m_labelsFontRef.Dispose();
                axis.m_labelsFontRef = null;
            }
            axis.m_labelsFontRef = newValue;

            axis.m_labelsFont = ChartExtensions.ToFontInfo(axis.m_labelsFontRef);
            // Label extent is measured only while a chart with a measuring delegate exists. AxisY
            // uses its largest label height; other axes use the height of the test string.
            if (axis.m_Chart.IsValidRef() && axis.m_Chart.lmtgt != null && axis.m_labelsFontRef != null)
            {
                if (axis is AxisY)
                {
                    axis.m_iLabelsDimensionsOnAxis = (axis as AxisY).CalculateAxisGap(true).Item2; // CalculateMaxLabelHeight = CalculateAxisGap (same cache test and fallback); Item2 = the label height
                }
                else
                {
                    axis.m_iLabelsDimensionsOnAxis = (int)axis.m_Chart.lmtgt(csLabelsTestString, axis.m_labelsFont).Height;
                }
            }

            axis.InvalidateChart(2u, null);
        }
        #endregion

        #region LabelsAngle
        /// <summary>Implementation of LabelsAngle dependency property.</summary>
        public static readonly DependencyProperty LabelsAngleProperty =
            DependencyProperty.Register("LabelsAngle", typeof(double), typeof(AxisBase), new PropertyMetadata(0.0d, LabelsAngleChanged));

        /// <summary>
        /// Gets or sets labels rotation angle, in degrees. This is a dependency property.
        /// </summary>
        [Description("Gets or sets labels rotation angle, in degrees. This is a dependency property.")]
        public double LabelsAngle
        {
            get { return (double)GetValue(LabelsAngleProperty); }
            set { SetValue(LabelsAngleProperty, value); }
        }

        internal static void LabelsAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (AxisBase)d;
            var newValue = (double)e.NewValue;
            if (axis.m_dLabelsAngle == newValue)
            {
                return;
            }

            axis.m_fValueLabelMaxSize = 0;
            axis.m_dLabelsAngle = newValue;
            axis.InvalidateChart(0u, null);
        }
        #endregion

        #region LabelsColor
        /// <summary>Implementation of LabelsColor dependency property.</summary>
        public static readonly DependencyProperty LabelsColorProperty =
            DependencyProperty.Register("LabelsColor", typeof(System.Drawing.Color), typeof(AxisBase), new PropertyMetadata(DefaultColors.AxisLabels, LabelsColorChanged));

        /// <summary>
        /// Gets or sets labels color. This is a dependency property.
        /// </summary>
        [Description("Gets or sets labels color. This is a dependency property.")]
        public System.Drawing.Color LabelsColor
        {
            get { return (System.Drawing.Color)GetValue(LabelsColorProperty); }
            set { SetValue(LabelsColorProperty, value); }
        }

        internal static void LabelsColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisBase axis = (AxisBase)d;
            var newValue = (System.Drawing.Color)e.NewValue;
            if (axis.m_labelsFontColorUI == newValue)
            {
                return;
            }

            axis.SetLabelsFontColor(newValue);
            axis.InvalidateChart(0u, null);
        }
        #endregion

        #region LogLabelsType
        /// <summary>Implementation of LogLabelsType dependency property.</summary>
        public static readonly DependencyProperty LogLabelsTypeProperty =
            DependencyProperty.Register("LogLabelsType", typeof(LogLabelsType), typeof(AxisBase), new PropertyMetadata(LogLabelsType.Regular, LogLabelsTypeChanged));

        /// <summary>
        /// Gets or sets logarithmic axis labels special formatting type. This is a dependency property.
        /// </summary>
        [Description("Gets or sets logarithmic axis labels special formatting type. This is a dependency property.")]
        public LogLabelsType LogLabelsType
        {
            get { return (LogLabelsType)GetValue(LogLabelsTypeProperty); }
            set { SetValue(LogLabelsTypeProperty, value); }
        }

        internal static void LogLabelsTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axis = (AxisBase)d;
            var newValue = (LogLabelsType)e.NewValue;
            if (axis.m_logLabelsType == newValue)
            {
                return;
            }

            axis.m_fValueLabelMaxSize = 0;
            axis.m_logLabelsType = newValue;
            axis.InvalidateChart(0u, null);
        }
        #endregion

        #region Private validate, coerce & default value callback methods

        private static bool ValidateLogZeroClamp(object clampValue)
        {
            if (clampValue is double)
            {
                double cv = (double)clampValue;
                return 0 < cv;
            }
            return false;
        }

        /// <summary>
        /// Bases below 1 are rejected. WPF raises ArgumentException when a validate callback
        /// returns false.
        /// </summary>
        private static bool ValidateLogBase(object logBase)
        {
            if (logBase is double)
            {
                double lb = (double)logBase;
                return 1 <= lb;
            }
            return false;
        }

        private static bool ValidateAxisThickness(object thickness)
        {
            if (thickness is double)
            {
                double t = (double)thickness;
                return (0 <= t);
            }
            return false;
        }

        /// <summary>
        /// Counts of 0 or less are rejected before coercion runs.
        /// </summary>
        private static bool ValidateDivCount(object count)
        {
            if (count is int)
            {
                int c = (int)count;
                return (0 < c);
            }
            return false;
        }

        private static bool ValidateDateOriginDay(object day)
        {
            if (day is int)
            {
                int d = (int)day;
                return ((1 <= d) && (d <= 31));
            }
            return false;
        }

        private static bool ValidateDateOriginMonth(object month)
        {
            if (month is int)
            {
                int m = (int)month;
                return ((1 <= m) && (m <= 12));
            }
            return false;
        }

        private static bool ValidateDateOriginYear(object year)
        {
            if (year is int)
            {
                int y = (int)year;
                return 0 <= y;
            }
            return false;
        }

        /// <summary>
        /// Keeps the minimum at least cdMinRange below the current maximum field, and on a log
        /// scale not below LogZeroClamp.
        /// </summary>
        internal static object CoerceMinimum(DependencyObject d, object value)
        {
            var axis = (AxisBase)d;
            double minimum = (double)value;

            if (double.IsNegativeInfinity(minimum))
            {
                value = double.MinValue;
            }
            else if (double.IsPositiveInfinity(minimum))
            {
                value = double.MaxValue;
            }

            if (minimum > axis.m_dMaximum - cdMinRange)
            {
                minimum = axis.m_dMaximum - cdMinRange;
            }
            if ((axis.m_scaleType == ScaleType.Logarithmic) && (minimum < axis.m_dZeroLogClamp))
            {
                minimum = axis.m_dZeroLogClamp;
            }

            // Subtracting cdMinRange has no effect at large magnitudes, so an equal pair is
            // separated by a step scaled to the value.
            if (minimum == axis.m_dMaximum)
            {
                AxisBase.FixMinMaxValues(ref minimum, ref axis.m_dMaximum, false);
            }

            // Prevent creation of infinite divisions by preventing the diff between max and min to exceed double.MaxValue.
            if (Double.IsInfinity(axis.m_dMaximum - minimum))
            {
                minimum /= 2;
                axis.m_dMaximum /= 2;
            }

            return minimum;
        }

        /// <summary>Minimum value range (maximum - minimum).</summary>
        [Description("Minimum value range (maximum - minimum).")]
        protected const double cdMinRange = 1e-300;

        /// <summary>
        /// Separates two equal values by moving max up (modifyMax) or min down. The first step is
        /// about twelve decimal digits below the magnitude of min. Each retry multiplies it by 10,
        /// up to 17 tries. Example: min = max = 1e20 gives a step of 1e8, and 1e20 + 1e8 already
        /// differs.
        /// </summary>
        internal static void FixMinMaxValues(ref double min, ref double max, bool modifyMax)
        {
            // When min is 0, Log10 gives negative infinity and the step is 0. Multiplying it never
            // changes it, so the loop runs out and the fallback below applies.
            double exponent = Math.Log10(Math.Abs(min));
            double d = Math.Pow(10, exponent - 12);
            int loopCount = 16;
            if (modifyMax)
            {
                max = min + d;
                while (min == max && 0 <= loopCount--)
                {
                    d *= 10;
                    max = min + d;
                }
            }
            else
            {
                min = max - d;
                while (min == max && 0 <= loopCount--)
                {
                    d *= 10;
                    min = max - d;
                }
            }
            // When the tries are used up, the moving end is pushed to the far double limit so the
            // pair is sure to differ.
            if (loopCount <= 0)
            {
                if (modifyMax)
                {
                    max = Double.MaxValue;
                }
                else
                {
                    min = Double.MinValue;
                }
            }
        }

        /// <summary>
        /// Mirror of CoerceMinimum: the maximum stays at least cdMinRange above the minimum field.
        /// On a log scale it also stays at least cdMinRange above LogZeroClamp.
        /// </summary>
        internal static object CoerceMaximum(DependencyObject d, object value)
        {
            var axis = (AxisBase)d;
            double maximum = (double)value;

            if (double.IsNegativeInfinity(maximum))
            {
                value = double.MinValue;
            }
            else if (double.IsPositiveInfinity(maximum))
            {
                value = double.MaxValue;
            }

            if (maximum < axis.m_dMinimum + cdMinRange)
            {
                maximum = axis.m_dMinimum + cdMinRange;
            }
            if ((axis.m_scaleType == ScaleType.Logarithmic) && (maximum < axis.m_dZeroLogClamp + cdMinRange))
            {
                maximum = axis.m_dZeroLogClamp + cdMinRange;
            }

            if (maximum == axis.m_dMinimum)
            {
                AxisBase.FixMinMaxValues(ref axis.m_dMinimum, ref maximum, true);
            }

            // Prevent creation of infinite divisions by preventing the diff between max and min to exceed double.MaxValue.
            if (Double.IsInfinity(maximum - axis.m_dMinimum))
            {
                maximum /= 2;
                axis.m_dMinimum /= 2;
            }
            return maximum;
        }

        internal static object CoerceLogBase(DependencyObject d, object value)
        {
            var logBase = (double)value;
            if (1 < logBase)
            {
                return logBase;
            }

            return 1.1d;
        }

        internal static object CoerceAxisThickness(DependencyObject d, object value)
        {
            var axisThickness = (double)value;
            if (0 <= axisThickness)
            {
                return axisThickness;
            }

            return 0.0;
        }

        internal static object CoerceLabelTicksGap(DependencyObject d, object value)
        {
            var labelTicksGap = (double)value;
            if (0 <= labelTicksGap)
            {
                return labelTicksGap;
            }

            return 0;
        }

        internal static object CoerceMajorDiv(DependencyObject d, object value)
        {
            double majorDiv = (double)value;
            ChartTools.FixDoubleValueToRange(ref majorDiv, -5e-320, 1e308);
            return majorDiv;
        }

        internal static object CoerceMajorDivCount(DependencyObject d, object value)
        {
            int majorDivCount = (int)value;
            if (majorDivCount < 1)
            {
                return 1;
            }
            return majorDivCount;
        }

        internal static object CoerceMinorDivCount(DependencyObject d, object value)
        {
            int minorDivCount = (int)value;
            if (minorDivCount < 1)
            {
                return 1;
            }
            return minorDivCount;
        }

        internal static object CoerceDateOriginDay(DependencyObject d, object value)
        {
            int i = (int)value;
            if (i < 1)
            {
                return 1;
            }
            else if (31 < i)
            {
                return 31;
            }
            return i;
        }

        internal static object CoerceDateOriginMonth(DependencyObject d, object value)
        {
            int i = (int)value;
            if (i < 1)
            {
                return 1;
            }
            else if (12 < i)
            {
                return 12;
            }
            return i;
        }

        internal static object CoerceDateOriginYear(DependencyObject d, object value)
        {
            int i = (int)value;
            if (i < 0)
            {
                return 0;
            }
            return i;
        }
        #endregion

        /// <summary>Set Minimum and Maximum dependency properties to match the m_dMinimum and m_dMaximum fields.</summary>
        internal void UpdateMinAndMaxProperties()
        {
            this.SetCurrentValue(MinimumProperty, m_dMinimum);
            this.SetCurrentValue(MaximumProperty, m_dMaximum);
        }

        #endregion
        #endregion Static

        #region Interface
        #region Range
        /// <summary>
        /// The extra flag depends on the axis type. An AxisBase that is none of AxisX, AxisY or
        /// Axis3DBase sends no notice.
        /// </summary>
        private void CallChildPropertyChangedWithFreeAllSeriesDrawDataOfAxis(uint flags, bool dropOldData = false)
        {
            if (this is AxisX)
            {
                flags |= 128u;
                this.ExecPropertyChanged(this, this, flags, "");
                if (dropOldData)
                {
                    ((AxisX)this).DropOldData();
                }
            }
            else if (this is AxisY)
            {
                flags |= 128u;
                this.ExecPropertyChanged(this, this, flags, "");
            }
            else if (this is Axis3DBase)
            {
                flags |= 2048u;
                this.ExecPropertyChanged(this, this, flags, "");
            }
        }

        /// <summary>
        /// Notifies the children twice around the RangeChanged event. The first notice always
        /// carries 32768u. The second is sent only when a frame had already been rendered and the
        /// handler did not render one itself, and it carries 32768u only if the handler set
        /// CancelRendering.
        /// </summary>
        private void UpdateChildPropertiesOnAxisRangeChange(bool dropOldData = false)
        {
            uint flags = 131072u;
            CallChildPropertyChangedWithFreeAllSeriesDrawDataOfAxis(flags | 32768u, dropOldData);
            uint frameCountBefore = (m_Chart != null && m_Chart.m_rd != null) ? m_Chart.m_rd.FrameCount : 0;
            bool cancelRendering = false;
            RaiseRangeChangedEvent(ref cancelRendering);
            uint frameCountAfter = (m_Chart != null && m_Chart.m_rd != null) ? m_Chart.m_rd.FrameCount : 0;
            // When the frame count is 0, nothing has been rendered yet and the second notice is
            // skipped.
            if (0 < frameCountAfter && frameCountBefore == frameCountAfter)
            {
                if (cancelRendering)
                {
                    flags |= 32768u;
                }
                CallChildPropertyChangedWithFreeAllSeriesDrawDataOfAxis(flags, dropOldData);
            }
        }

        /// <summary>Sets axis minimum and maximum at once.</summary>
        /// <param name="minimum">New minimum value.</param>
        /// <param name="maximum">New maximum value.</param>
        public void SetRange(double minimum, double maximum)
        {
            // Sets both ends in one pass and raises RangeChanged once, after all coercion has
            // settled. Steps: order the two values, widen a zero-width range, replace infinities,
            // halve a span that overflows, apply the log clamp and the scrolling rule, then write
            // the dependency properties so that the final width is kept.
            m_fValueLabelMaxSize = 0;
            double oldMinimum = m_dMinimum;
            double newMinimum = minimum;
            double newMaximum = maximum;
            if (minimum > maximum)
            {
                newMinimum = maximum;
                newMaximum = minimum;
            }
            // A zero-width range is first widened by cdMinRange. At large magnitudes that sum
            // rounds back to the same value (1e6 + 1e-300 == 1e6), and FixMinMaxValues then lowers
            // the minimum by a step large enough to register.
            if (newMinimum == newMaximum)
            {
                newMaximum = newMinimum + cdMinRange;
            }
            if (newMinimum == newMaximum)
            {
                FixMinMaxValues(ref newMinimum, ref newMaximum, false);
            }
            if (double.IsNegativeInfinity(newMinimum))
            {
                newMinimum = double.MinValue;
            }
            else if (double.IsPositiveInfinity(newMinimum))
            {
                newMinimum = double.MaxValue;
            }
            if (double.IsPositiveInfinity(newMaximum))
            {
                newMaximum = double.MaxValue;
            }
            else if (double.IsNegativeInfinity(newMaximum))
            {
                newMaximum = double.MinValue;
            }
            // A span such as double.MinValue to double.MaxValue overflows to infinity. Halving
            // both ends keeps the span finite, and the swap restores the order if halving changed
            // it.
            if (double.IsInfinity(newMaximum - newMinimum))
            {
                newMaximum /= 2;
                newMinimum /= 2;
                if (newMaximum < newMinimum)
                {
                    double tmp = newMinimum;
                    newMinimum = newMaximum;
                    newMaximum = tmp;
                }
            }
            if (newMinimum == m_dMinimum && newMaximum == m_dMaximum)
            {
                return;
            }

            double range = newMaximum - newMinimum;
            m_dMinimum = newMinimum;
            if (m_scaleType == ScaleType.Logarithmic)
            {
                if (m_dMinimum <= m_dZeroLogClamp)
                {
                    m_dMinimum = m_dZeroLogClamp;
                }
                m_dLogMinimum = LogClamp(m_dMinimum);
            }
            double oldMaximum = m_dMaximum;
            // RangeChanged stays off while the properties are written one at a time, so handlers
            // never see a half-applied range. It is turned back on before the single raise at the
            // end.
            m_bAllowRangeChangedEvent = false;

            AxisX axisX = this as AxisX;
            // In Scrolling mode a maximum behind the scroll position moves the whole window
            // forward and keeps its width. Example: range 10, gap 10 percent, scroll position 50
            // and requested maximum 40 give a maximum of 51 and a minimum of 41.
            if (axisX != null && axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
            {
                double scrollingGap = axisX.m_dScrollingGapPercents / 100.0 * range;
                if (newMaximum < axisX.m_dScrollPos)
                {
                    newMaximum = axisX.m_dScrollPos + scrollingGap;
                    newMinimum = newMaximum - range;
                    m_dMinimum = newMinimum;
                    if (m_Chart != null)
                    {
                        foreach (ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY series in m_Chart.m_viewXY.GetSeriesOfAxisX(axisX))
                        {
                            series.FreeDrawData(false);
                        }
                    }
                }
            }

            // m_dMaximum briefly holds the new maximum so CoerceMinimum tests the new minimum
            // against it. Otherwise a minimum above the old maximum would be cut back to the old
            // maximum less cdMinRange. The old value is put back before SetMaximum so that
            // MaximumChanged still sees the maximum as changed.
            double storedMaximum = m_dMaximum;
            m_dMaximum = newMaximum;
            SetMinimum(m_dMinimum);
            bool maximumCoerced = false;
            m_dMaximum = storedMaximum;
            SetMaximum(newMaximum);
            if (m_dMaximum != newMaximum)
            {
                maximumCoerced = true;
                m_dMaximum = Maximum;
            }
            // After coercion the width may differ from the requested range. The minimum is moved
            // to restore it, measured from the maximum that was accepted.
            if (m_dMaximum - Minimum != range)
            {
                m_dMinimum = m_dMaximum - range;
                this.SetCurrentValue(MinimumProperty, m_dMinimum);
            }
            bool minimumCoerced = Minimum != m_dMinimum;
            // Only one end was coerced, so the other end follows it to keep the requested width.
            // When both or neither were coerced, the properties are taken as they stand.
            if (minimumCoerced && !maximumCoerced)
            {
                m_dMinimum = Minimum;
                m_dMaximum = m_dMinimum + range;
                this.SetCurrentValue(MaximumProperty, m_dMaximum);
            }
            else if (!minimumCoerced && maximumCoerced)
            {
                m_dMaximum = Maximum;
                m_dMinimum = m_dMaximum - range;
                this.SetCurrentValue(MinimumProperty, m_dMinimum);
            }
            // The fields are read back from the properties, so both agree before change detection
            // compares them with the old values.
            m_dMinimum = Minimum;
            m_dMaximum = Maximum;
            bool minimumChanged = m_dMinimum != oldMinimum;
            bool maximumChanged = m_dMaximum != oldMaximum;
            m_bAllowRangeChangedEvent = true;
            if (!minimumChanged && !maximumChanged)
            {
                return;
            }

            m_dBeforeZoomMin = m_dMinimum;
            m_dBeforeZoomMax = m_dMaximum;
            // Old data is dropped only when the minimum moved upward, because only then does data
            // fall out of the range at its low end.
            UpdateChildPropertiesOnAxisRangeChange(oldMinimum < m_dMinimum);
        }

        protected void SetMaximum(double dMax)
        {
            this.SetCurrentValue(MaximumProperty, dMax);
        }

        protected void SetMinimum(double dMin)
        {
            this.SetCurrentValue(MinimumProperty, dMin);
        }
        #endregion Range

        #region DateTime stuff
        /// <summary>Sets the DateTime date of origin --> the DateTime to which the x/y-axis minimum is set to equal 0.</summary>
        /// <param name="date">The DateTime to translate to 0 on x- and/or y-axis.</param>
        public void SetDateOrigin(DateTime date)
        {
            // Only the date part is kept; the time of day is dropped, because the origin is always
            // midnight.
            this.m_iDateOriginDay = date.Day;
            this.m_iDateOriginMonths = date.Month;
            this.m_iDateOriginYears = date.Year;
            this.UpdateDateOrigin();
            this.ExecPropertyChanged(this, this, 0, "");
        }

        private void UpdateDateOrigin()
        {
            this.m_fValueLabelMaxSize = 0;
            this.m_lTicksDateOrigin = new DateTime(this.m_iDateOriginYears, this.m_iDateOriginMonths, this.m_iDateOriginDay).Ticks;
        }

        /// <summary>Convert DateTime to axis value.</summary>
        /// <param name="dateTime">The DateTime to translate to axis value.</param>
        /// <returns>The same point in time in the axis value space.</returns>
        public double DateTimeToAxisValue(DateTime dateTime)
        {
            // Axis time values are seconds from the date origin, which is midnight of the origin
            // date. DateTime ticks are 100 ns, so there are 10^7 per second. Example: one day
            // after the origin maps to 86400.
            return (dateTime.Ticks - this.m_lTicksDateOrigin) / dTimeSpanTicksPerSecond;
        }

        /// <summary>Converts axis value to DateTime</summary>
        /// <param name="axisValue">Axis value (Time axis value, time since DateOrigin in seconds) to convert to DateTime.</param>
        /// <returns>The point in time correspondind the axis value.</returns>
        public DateTime AxisValueToDateTime(double axisValue)
        {
            // Inverse of DateTimeToAxisValue. Example: 90.5 maps to the origin plus 1 min 30.5 s,
            // which is 905,000,000 ticks. Results outside the DateTime range, and any exception,
            // become DateTime.MinValue or DateTime.MaxValue instead of throwing.
            long nTicks;
            DateTime ret;
            try
            {
                nTicks = (long)(axisValue * dTimeSpanTicksPerSecond) + this.m_lTicksDateOrigin;
                if (nTicks > DateTime.MaxValue.Ticks || nTicks < 0)
                {
                    if (axisValue < DateTime.MinValue.Ticks)
                    {
                        return DateTime.MinValue;
                    }
                    return DateTime.MaxValue;
                }
                ret = new DateTime((long)((double)axisValue * dTimeSpanTicksPerSecond) + this.m_lTicksDateOrigin);
            }
            catch
            {
                if (axisValue < DateTime.MinValue.Ticks)
                {
                    return DateTime.MinValue;
                }
                return DateTime.MaxValue;
            }

            return ret;
        }

        /// <summary>Default conversion from axis value to DateTime format.</summary>
        /// <param name="valueAtAxis">Axis value to convert to DateTime.</param>
        /// <param name="formatStringTime">Format to use.</param>
        /// <returns>Formatted string.</returns>
        public string TimeString(double valueAtAxis, string formatStringTime)
        {
            // Only a format containing "ffff" after its first character takes the split path.
            // Whole seconds are formatted through DateTime and the fraction separately as a
            // number. Example: 3.14159 with "mm:ss.ffff" gives "00:03." plus "1416", so
            // "00:03.1416".
            string strTime = "";
            int firstFIndex = formatStringTime.IndexOf("ffff");
            // The sign is removed before formatting and put back at the end, because DateTime has
            // no negative values. Example: -75 with "mm:ss" gives "-01:15".
            bool isNegative = valueAtAxis < 0;
            if (isNegative)
            {
                valueAtAxis = -valueAtAxis;
            }

            if (0 < firstFIndex)
            {
                int fCount = formatStringTime.LastIndexOf('f') - firstFIndex + 1;
                string basicTimeFormat = formatStringTime.Substring(0, firstFIndex);
                double timeSpanInSecs = 0;
                if (1 < fCount)
                {
                    // Half a unit of the last shown digit is added before the whole seconds are
                    // truncated.
                    timeSpanInSecs = (int)(valueAtAxis + (5.0 / Math.Pow(10.0, fCount + 1)));
                }
                else
                {
                    timeSpanInSecs = (int)valueAtAxis;
                }
                TimeSpan ts = TimeSpan.FromSeconds(timeSpanInSecs);
                DateTime dt = new DateTime(ts.Ticks);
                if (this.m_valueType == AxisValueType.DateTime)
                {
                    dt += TimeSpan.FromTicks(new DateTime(this.m_iDateOriginYears, this.m_iDateOriginMonths, this.m_iDateOriginDay).Ticks);
                }
                strTime = dt.ToString(basicTimeFormat);

                double partToAdd = (valueAtAxis % 1.0);
                string partZeroFormat = "0.";
                for (int zeroIter = 0; zeroIter < fCount; zeroIter++)
                {
                    partZeroFormat += "0";
                }
                // The fraction is printed as "0.dddd", and Substring(2, fCount) keeps only the
                // digits after "0.".
                strTime += partToAdd.ToString(partZeroFormat).Substring(2, fCount);
            }
            else
            {
                // On the .NET Framework, TimeSpan.FromSeconds keeps only whole milliseconds, so
                // this path shows at most three correct fraction digits.
                if (TimeSpan.MinValue.TotalSeconds <= valueAtAxis && valueAtAxis <= TimeSpan.MaxValue.TotalSeconds)
                {
                    TimeSpan ts = TimeSpan.FromSeconds(valueAtAxis);
                    if (ts.Ticks <= DateTime.MaxValue.Ticks)
                    {
                        DateTime dt = new DateTime(ts.Ticks);
                        if (this.m_valueType == AxisValueType.DateTime)
                        {
                            long ticks = new DateTime(this.m_iDateOriginYears, this.m_iDateOriginMonths, this.m_iDateOriginDay).Ticks + dt.Ticks;
                            if (ticks <= DateTime.MaxValue.Ticks)
                            {
                                dt = new DateTime(ticks);
                                strTime = dt.ToString(formatStringTime);
                            }
                            else
                            {
                                // Values that do not fit a DateTime once the origin is added are
                                // shown as plain numbers ("G") instead of throwing.
                                strTime = valueAtAxis.ToString("G");
                            }
                        }
                        else
                        {
                            strTime = dt.ToString(formatStringTime);
                        }
                    }
                    else
                    {
                        strTime = valueAtAxis.ToString("G");
                    }
                }
                else
                {
                    strTime = valueAtAxis.ToString("G");
                }
            }
            if (isNegative)
            {
                return "-" + strTime;
            }

            return strTime;
        }
        #endregion
        #endregion Interface

        #region WelveLio
        [Description("The delegate to use for handlers that receive the RangeChanged event.")]
        public delegate void RangeChangedEventHandler(object sender, RangeChangedEventArgs e);

        [Description("Range has changed (Minimum and/or Maximum value).")]
        [field: NonSerialized]
        public event RangeChangedEventHandler RangeChanged;

        [Description("The delegate to use for handlers that receive the FormatValueLabel event.")]
        public delegate string FormatValueLabelEventHandler(object sender, FormatValueLabelEventArgs e);

        [Description("Event to format axis tick value to custom string.")]
        [field: NonSerialized]
        public event FormatValueLabelEventHandler FormatValueLabel;
        #endregion WelveLio

        #region WelveLio specific internal functions

        #region IDDContainer interface function implementation
        void IDDContainer.FreeDrawData()
        {
            this.FreeDrawData();
        }

        #endregion IDDContainer interface function implementation
        #region Events

        internal virtual void FreeDrawData()
        {
        }

        /// <summary>
        /// Any custom tick change marks the sorted lists stale. Tick style changes also add flag
        /// 2u. The change is passed up with this axis as the relayer.
        /// </summary>
        internal override void ExecPropertyChanged(object relayer, object source, uint flags, string param)
        {
            if (relayer is AxisTickStyle)
            {
                flags |= 2u;
                FreeDrawData();
            }
            if (relayer is CustomAxisTick)
            {
                this.m_bCustomTicksSortPending = true;
                FreeDrawData();
            }
            if (relayer is GridOptions)
            {
                this.FreeDrawData();
            }

            base.ExecPropertyChanged(this, source, flags, param);
        }

        #endregion
        /// <summary>
        /// Custom ticks are re-owned only when their count has changed since the last pass. The
        /// sorted lists are rebuilt when anything was re-owned or their count differs from the
        /// collection, which also covers the empty lists left by deserialization.
        /// </summary>
        internal override bool ChangeParentChartNode(IChartNodeInt ownerNode)
        {
            bool flag = base.ChangeParentChartNode(ownerNode);
            if (this.m_majorTickStyle != null)
                flag |= this.m_majorTickStyle.ChangeParentChartNode(this);
            if (this.m_minorTickStyle != null)
                flag |= this.m_minorTickStyle.ChangeParentChartNode(this);
            if (this.m_majorGrid != null)
                flag |= this.m_majorGrid.ChangeParentChartNode(this);
            if (this.m_minorGrid != null)
                flag |= this.m_minorGrid.ChangeParentChartNode(this);
            if (this.m_listCustomAxisTicks != null && this.m_listSortedCustomAxisTicks != null)
            {
                if (this.m_listCustomAxisTicks.Count != this.m_iListCustomTicksListLastCount)
                {
                    foreach (CustomAxisTick customAxisTick in this.m_listCustomAxisTicks)
                    {
                        if (customAxisTick != null)
                            flag |= customAxisTick.ChangeParentChartNode(this);
                    }
                    this.m_iListCustomTicksListLastCount = this.m_listCustomAxisTicks.Count;
                }
                if (flag || this.m_listCustomAxisTicks.Count != this.m_listSortedCustomAxisTicks.Count)
                {
                    this.UpdateSortedCustomAxisTickList();
                    this.FreeDrawData();
                }
            }
            return flag;
        }

        #region Non-public

        #region Custom Ticks
        /// <summary>
        /// Order matters: mark stale, drop draw data, then re-sort at once. FormatAxisValue
        /// searches the sorted list.
        /// </summary>
        public void InvalidateCustomTicks()
        {
            m_bCustomTicksSortPending = true;
            FreeDrawData();
            UpdateSortedCustomAxisTickList();
        }

        /// <summary>
        /// Binary search for the last tick whose AxisValue is at or below value. It returns 0 when
        /// value is below every tick. The list must be non-empty and sorted ascending.
        /// </summary>
        internal int GetCustomTickIndexBelowOrAt(double value, CustomAxisTickList listSortedCustomAxisTicks)
        {
            int minIndex = 0;
            int maxIndex = listSortedCustomAxisTicks.Count - 1;

            while (minIndex != maxIndex)
            {
                // Rounding the midpoint up makes every "minIndex = midIndex" step progress. With
                // rounding down, min 1 and max 2 would loop forever. Example: values 0, 5, 10 and
                // query 7 return index 1.
                int midIndex = (int)Math.Ceiling((minIndex + maxIndex) / 2.0);

                if (value < listSortedCustomAxisTicks[midIndex].AxisValue)
                {
                    maxIndex = midIndex - 1;
                }
                else
                {
                    minIndex = midIndex;
                }
            }

            return minIndex;
        }

        #endregion Custom Ticks

        /// <summary>
        /// DegMinSec types use composite templates filled with degrees, minutes and seconds. The
        /// degree-only types use just a suffix.
        /// </summary>
        internal string GetDefaultLabelFormat()
        {
            switch (this.m_valueType)
            {
                case AxisValueType.DateTime:
                    return CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
                case AxisValueType.MapCoordsDegMinSecNESW:
                    return "{0}°{1}'{2}";
                case AxisValueType.MapCoordsDegNESW:
                    return "°";
                case AxisValueType.MapCoordsDegPadMinSecNESW:
                    return "{0}°{1:00}'{2:00}";
                case AxisValueType.MapCoordsDegrees:
                    return "°";
                case AxisValueType.Time:
                    return CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern; 
                case AxisValueType.Number:
                default:
                    return "0";
            }
        }

        internal bool IsLabelTimeFormat()
        {
            return (this.m_valueType == AxisValueType.DateTime || this.m_valueType == AxisValueType.Time);
        }

        /// <summary>
        /// Round-trip text of the current range, using a fixed invariant pattern with fractional
        /// ticks and zone offset. If conversion fails, the raw axis numbers are used instead.
        /// </summary>
        private string GetDateTimeRangeFromMinMax()
        {
            string minValue = m_dMinimum.ToString(CultureInfo.InvariantCulture);
            string maxValue = m_dMaximum.ToString(CultureInfo.InvariantCulture);

            double minAxisValue = double.Parse(minValue, CultureInfo.InvariantCulture);
            double maxAxisValue = double.Parse(maxValue, CultureInfo.InvariantCulture);

            try
            {
                DateTime minimumTime = AxisValueToDateTime(minAxisValue);
                DateTime maximumTime = AxisValueToDateTime(maxAxisValue);
                return (minimumTime.ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz", CultureInfo.InvariantCulture) + ";" + maximumTime.ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz", CultureInfo.InvariantCulture));
            }
            catch (Exception)
            {
                return (minAxisValue.ToString(CultureInfo.InvariantCulture) + ";" + maxAxisValue.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Expects "min;max" text; anything after a second ';' is ignored. Both parts are parsed
        /// with the invariant culture. A parse failure leaves the range and origin unchanged,
        /// because the origin is moved only after both parts have parsed.
        /// </summary>
        private void SetMinMaxFromDateTimeRange(string value)
        {
            //valuesArr should have minimum and maximum values separated with ';'
            if (value.IndexOf(';') < 0)
            {
                return;
            };
            try
            {
                string[] valuesArr = value.Split(';');
                DateTime minimum = DateTime.Parse(valuesArr[0], CultureInfo.InvariantCulture);
                DateTime maximum = DateTime.Parse(valuesArr[1], CultureInfo.InvariantCulture);

                DateTime oldTicksDateOrigin = new DateTime(this.m_iDateOriginYears, this.m_iDateOriginMonths, this.m_iDateOriginDay);
                if (minimum < oldTicksDateOrigin)
                {
                    this.m_iDateOriginYears = minimum.Year;
                    this.m_iDateOriginMonths = minimum.Month;
                    this.m_iDateOriginDay = minimum.Day;
                    UpdateDateOrigin();
                }

                double minAxisValue = this.DateTimeToAxisValue(minimum);
                double maxAxisValue = this.DateTimeToAxisValue(maximum);

                SetRange(minAxisValue, maxAxisValue);
            }
            catch { }
        }

        /// <summary>
        /// A minimum before the date origin moves the origin back to its date first, so both times
        /// convert against the new origin.
        /// </summary>
        public void SetDateTimeRange(DateTime minimum, DateTime maximum)
        {
            DateTime oldTicksDateOrigin = new DateTime(this.m_iDateOriginYears, this.m_iDateOriginMonths, this.m_iDateOriginDay);
            if (minimum < oldTicksDateOrigin)
            {
                this.m_iDateOriginYears = minimum.Year;
                this.m_iDateOriginMonths = minimum.Month;
                this.m_iDateOriginDay = minimum.Day;
                UpdateDateOrigin();
            }

            double minAxisValue = this.DateTimeToAxisValue(minimum);
            double maxAxisValue = this.DateTimeToAxisValue(maximum);

            SetRange(minAxisValue, maxAxisValue);
        }

        /// <summary>
        /// Skipped while SetRange is writing the properties, and when the chart reference is no
        /// longer valid.
        /// </summary>
        internal void RaiseRangeChangedEvent(ref bool cancelRendering)
        {
            if (m_Chart.IsValidRef() && m_bAllowRangeChangedEvent && RangeChanged != null) //chart can become null when destroyed, but stil someone in dispatcher loop tries to access ranges for example
            {
                double oldMin = this.m_dMinimum;
                double oldMax = this.m_dMaximum;

                RangeChangedEventArgs args = new RangeChangedEventArgs();
                args.Axis = this;
                args.CancelRendering = cancelRendering;
                args.NewMax = this.m_dMaximum;
                args.NewMin = this.m_dMinimum;
                RangeChanged(this, args);

                cancelRendering = args.CancelRendering;

                // A handler may change the range itself. The range it leaves becomes the baseline
                // for the next zoom and pan.
                if (oldMin != this.m_dMinimum || oldMax != this.m_dMaximum)
                {
                    m_dBeforePanMin = m_dBeforeZoomMin = this.m_dMinimum;
                    m_dBeforePanMax = m_dBeforeZoomMax = this.m_dMaximum;
                }
            }
        }

        /// <summary>Calculate the major divisions through the axis range.</summary>
        /// <param name="minimum">Minimum range value to divide.</param>
        /// <param name="maximum">Maximum range value to divide.</param>
        /// <param name="dimensionLen">Length of the axis in pixels.</param>
        /// <returns>Array of divisions/ticks; size varies depending of the range.</returns>
        internal double[] CalculateMajorTicks(double minimum, double maximum, float dimensionLen)
        {
            //                    /-------m_dMajorDivMagnitude------/
            //                                                            pixels, e.g. axisPaintSize=200
            //  minimum                                                         maximum
            //    | 0-----1-----2-----3-----4-----5-----6-----7-----8-----9-----10    |
            //    | X     X     X     X     X     X     X     X     X     X     X     |
            //    |                                                                   |
            //

            int tickCountMax = 1;

            // Example: 200 pixels, label extent 10, range 0 to 100 and MajorDiv 2 give a spacing
            // of 6 and 20 slots. The 22 candidates 0, 6, ... 126 are cut to the 17 that do not
            // exceed 100 (0 through 96).
            double tickSpace = CalculateTickSpace(minimum, maximum, dimensionLen, out tickCountMax);

            // Two extra slots leave room for a first tick rounded up past the minimum and for an
            // edge tick at the maximum. Slots above the maximum are trimmed afterwards.
            tickCountMax += 2;
            if (tickCountMax < 1)
            {
                return null;
            }

            double firstTickValue = 0;
            // The first tick is the lowest multiple of tickSpace at or above the minimum. Example
            // with spacing 2: a minimum of 7 gives 8, and -7 gives -6, because % keeps the sign of
            // the dividend.
            if ((minimum % tickSpace) == 0)
            {
                firstTickValue = minimum;
            }
            else if (0 < minimum)
            {
                firstTickValue = minimum + tickSpace - (minimum % tickSpace);
            }
            else if (minimum < 0)
            {
                firstTickValue = minimum - (minimum % tickSpace);
            }
            
            double[] ticks = null;
            try
            {
                ticks = new double[tickCountMax];
                int actualCount = 0;

                for (int i = 0; i < tickCountMax; i++)
                {
                    ticks[i] = firstTickValue + (i * tickSpace);
                    if (ticks[i] <= maximum)
                    {
                        actualCount++;
                    }
                }

                // At least two ticks are always returned, so the caller can still derive a spacing
                // when the range is narrower than one tick.
                if (actualCount < 2)
                {
                    ticks = new double[2];
                    ticks[0] = firstTickValue;
                    ticks[1] = firstTickValue + tickSpace;
                }
                else if (tickCountMax != actualCount)
                {
                    Array.Resize(ref ticks, actualCount);
                }
            }
            catch { }

            return ticks;
        }

        /// <summary>
        /// Calculate the major divisions through the axis range.
        /// </summary>
        internal double[] CalculateMajorTicksLog()
        {
            //  /-------m_dMajorDivMagnitude------/
            //                                          pixels, e.g. axisPaintSize=200
            //  minimum                                     maximum
            //    | .    1    .    2    .    3    .    4    .    .    |
            //    | X         X         X         X                   |
            //    |                                                   |

            int majorDivCount = (int)((Math.Round(m_dLogMaximum) - Math.Round(m_dLogMinimum))) + 2;
            // Slots are one per power between the rounded log limits, plus two. Example: log
            // limits 0 and 3 give 5. The count is capped at 1000 so extreme ranges or a negative
            // result cannot make a huge or invalid array.
            if ((majorDivCount < 0) || (1000 < majorDivCount))
            {
                majorDivCount = 1000;
            }

            double[] ms = new double[majorDivCount];

            double majorDiv = 1;
            // For a minimum above 1, the start is the first power of LogBase at or above the
            // minimum. Example with base 10 and minimum 250: 10, 100, then 1000.
            if (m_dMinimum > 1)
            {
                majorDiv = m_dLogBase;
                double oldMajorDiv = majorDiv;
                while (majorDiv < m_dMinimum)
                {
                    majorDiv *= m_dLogBase;
                    // Once the power overflows to infinity, multiplying no longer changes it, and
                    // the loop stops instead of spinning.
                    if (majorDiv == oldMajorDiv) //prevent infinite looping. Reason: inside a pow() loop, value becomes infinitely large.
                    {
                        majorDiv = oldMajorDiv;
                        break;
                    };
                    oldMajorDiv = majorDiv;
                }
            }
            else if (m_dMinimum < 1)
            {
                majorDiv = m_dLogBase;
                double oldMajorDiv = majorDiv;
                while (majorDiv > m_dMinimum)
                {
                    majorDiv /= m_dLogBase;

                    // The text round trip drops binary noise left by repeated division. Both
                    // directions use the current culture.
                    double.TryParse(majorDiv.ToString(), out majorDiv);

                    // Once the value underflows to 0, dividing no longer changes it, and the loop
                    // stops.
                    if (majorDiv == oldMajorDiv) //prevent infinite looping. Reason: inside a pow() loop, value becomes infinitely small.
                    {
                        majorDiv = oldMajorDiv;
                        break;
                    };

                    oldMajorDiv = majorDiv;
                }
            }

            int count = 0;
            double startMajorDiv = majorDiv;
            // Only powers that fall inside [minimum, maximum] are kept.
            for (int i = 0; i < majorDivCount; i++) // Fill the major tick values.
            {
                double.TryParse(majorDiv.ToString(), out majorDiv);

                if (majorDiv >= m_dMinimum && majorDiv <= m_dMaximum)
                {
                    ms[count++] = majorDiv;
                }
                majorDiv *= m_dLogBase;
            }

            // When no power lies inside the range, the two powers around the start are returned,
            // so a tick spacing can still be derived.
            if (count == 0)
            {
                ms = new double[2];
                if (m_dMinimum > 1)
                {
                    ms[0] = startMajorDiv;
                    ms[1] = startMajorDiv * m_dLogBase;
                }
                else if (m_dMinimum < 1)
                {
                    ms[0] = startMajorDiv / m_dLogBase;
                    ms[1] = startMajorDiv;
                }
            }
            else if (majorDivCount != count)
            {
                Array.Resize(ref ms, count);
            }

            return ms;
        }

        /// <summary>
        /// Returns the tick spacing, and via tickCount the number of labels that fit. The result is
        /// never below m_cdDIT, so callers never step by zero.
        /// </summary>
        internal double CalculateTickSpace(double minimum, double maximum, float dimensionLen, out int tickCount)
        {
            // Estimate the space available for labels with the number of maximum labels this dimensionpaint is configured to show.
            int maxLabels = (int)((double)dimensionLen / m_iLabelsDimensionsOnAxis);
            
            // Based on the axis range, estimate how many ticks we might need to reach the maximum.
            double calcDiv = (maximum - minimum) / m_dMajorDivMagnitude;
            int maxTickCounts;
            // Very wide ranges relative to MajorDiv would overflow the cast to int, so the count
            // is capped.
            if (calcDiv > int.MaxValue)
            {
                maxTickCounts = int.MaxValue;
            }
            else
            {
                maxTickCounts = (int)calcDiv;
            }

            //*** Try automatic tick magnitude first ***//
            double tickSpace;
            // With room for fewer than two labels, the whole range becomes a single step.
            if (maxLabels < 2)
            {
                tickSpace = (maximum - minimum);
            }
            else if (maxLabels >= maxTickCounts)
            {
                tickSpace = m_dMajorDivMagnitude;
            }

            //if division reduction is allowed
            else if (m_bDivisionReduction)
            {
                // The step is rounded up to a multiple of MajorDiv and then raised by one more
                // MajorDiv, so an exact multiple also moves up. Example: range 100 over 20 labels
                // gives 5; with MajorDiv 2 that becomes 6, and 4 would also become 6.
                var ds = (maximum - minimum) / maxLabels;
                tickSpace = ds - (ds % m_dMajorDivMagnitude) + m_dMajorDivMagnitude;
            }
            else
            {
                // Without reduction every MajorDiv tick is kept unless there are more ticks than
                // pixels. In that case the spacing falls to one pixel's worth of value and a
                // warning goes to the chart, but only while custom ticks are off.
                tickSpace = m_dMajorDivMagnitude;
                maxLabels = maxTickCounts;

                // If we don't have the space to paint the labels, switch to fixed magnitude ticks.
                if (dimensionLen < (double)maxLabels)
                {
                    maxLabels = (int)dimensionLen;
                    tickSpace = (maximum - minimum) / dimensionLen;

                    if (m_Chart != null && m_bCustomTicksEnabled == false)
                    {
                        m_Chart.ReportChartMessage(MessageSeverity.Warning, MessageType.InvalidPropertySetting, this, "AutoDivSpacing is not set and division count is about to exceed graph space. Reducing division. Consider using AutoDivSpacing or DivisionReduction.", null, false, null);
                    }
                }
            }

            tickSpace = Math.Max(Math.Abs(tickSpace), m_cdDIT);
            tickCount = Math.Min(maxTickCounts, maxLabels);
            
            // Check for axis edge ticks.
            if ((maximum % tickSpace < m_cdDIT))
            {
                tickCount = tickCount + 1; // one extra for the last tick.
            }

            return tickSpace;
        }

        /// <summary>
        /// Values below LogZeroClamp are replaced by it while clamping is on. Example: with base 10
        /// and clamp 1e-50, 0 gives -50. With clamping off, Math.Log gives negative infinity for 0
        /// and NaN for negative values.
        /// </summary>
        // Some of this code invalidates through ChartNode.InvalidateChart(flags, param), which
        // ChartNode here does not have; here it is the change notification it amounts to.
        internal void InvalidateChart(uint flags, string param = null) { ExecPropertyChanged(this, this, flags, param); }
        internal void InvalidateChart() { ExecPropertyChanged(this, this, 0u, null); }

        // The axes and series read the clamped logarithm as nnmeo and GetLogValue too.
        internal double nnmeo(double value) { return LogClamp(value); }
        internal double GetLogValue(double value) { return LogClamp(value); }
        // LightningChart.XAxisDrawing asks nnmeg() which format slot the X labels take: true = the time format (navcr). = IsLabelTimeFormat.
        internal bool nnmeg() { return IsLabelTimeFormat(); }
        // The XY frame (LanneRen.MainRender) ORs nnmdr() into its margin relayout test and calls nnmds() after the frame, beside natsc = false. No
        // axis member records a layout change, so nnmdr reports none and nnmds has nothing to reset.
        internal bool nnmdr() { return false; }
        internal void nnmds() { }

        internal double LogClamp(double value)
        {
            if ((value < m_dZeroLogClamp) && m_bClampOnLogcalc)
            {
                value = m_dZeroLogClamp;
            }
            return Math.Log(value, m_dLogBase);
        }

        /// <summary>
        /// Calculate divisions to fill the current range, with tick separation at least the size of the passed value.
        /// </summary>
        /// <param name="minimum">Minimum axis value.</param>
        /// <param name="maximum">Maximum axis value.</param>
        internal double[] CalculateTicksFromMinStep(double dMinStep, double minimum, double maximum, out string autoLabelsFormat)
        {
            // Example with AutoDivSpacing on and values below 10^6: range 0.3 to 2.1 with minimum
            // step 0.37 gives spacing 0.5 and format "0.0". That yields 5 slots trimmed to 4
            // ticks: 0.5, 1.0, 1.5 and 2.0.
            double majorDiv = 1d;
            autoLabelsFormat = "0";
            CalculateAutolabelsFormat(dMinStep, ref autoLabelsFormat, ref majorDiv);

            // A non-finite spacing is replaced by double.MaxValue so the division below gives a
            // count instead of NaN.
            if (double.IsNaN(majorDiv) || double.IsInfinity(majorDiv))
            {
                majorDiv = double.MaxValue;
            }
            // The two extra slots cover a first tick rounded up past the minimum and a tick at the
            // maximum. A cast that overflows the int range ends below 1 and takes the single-tick
            // fallback.
            int divCount = ((int)((maximum - minimum) / majorDiv)) + 2;

            if (divCount < 1)
            {
                autoLabelsFormat = "G";
                if (double.IsNaN(minimum))
                {
                    return (new double[1]);
                }
                if (double.IsNegativeInfinity(minimum))
                {
                    return (new double[] { double.MinValue });
                }
                if (double.IsPositiveInfinity(minimum))
                {
                    return (new double[] { double.MaxValue });
                }
                return (new double[] { minimum });
            }

            double tick = 0;
            // The first tick is rounded up to a multiple of majorDiv, using the same rule as
            // CalculateMajorTicks.
            if ((minimum % majorDiv) == 0)
            {
                tick = minimum;
            }
            else if (0 < minimum)
            {
                tick = minimum + majorDiv - (minimum % majorDiv);
            }
            else if (minimum < 0)
            {
                tick = minimum - (minimum % majorDiv);
            }
            // A NaN tick (NaN or infinite minimum) falls back to one tick and the "G" format, the
            // same as a bad count.
            if (double.IsNaN(tick))
            {
                autoLabelsFormat = "G";
                if (double.IsNaN(minimum))
                {
                    return (new double[1]);
                }
                if (double.IsNegativeInfinity(minimum))
                {
                    return (new double[] { double.MinValue });
                }
                if (double.IsPositiveInfinity(minimum))
                {
                    return (new double[] { double.MaxValue });
                }
                return (new double[] { minimum });
            }
            // Slots whose last tick would pass the maximum plus tolerance are dropped one by one.
            while (0 <= divCount && (maximum + m_cdDIT < tick + ((divCount - 1) * majorDiv)))
            {
                divCount--;
            }
            // At least two ticks are returned so a spacing can always be derived from them.
            if (divCount < 2)
            {
                divCount = 2;
            }

            double[] majors = new double[divCount];

            for (int i = 0; i < divCount; i++) // Fill tickValues, calclate tick values again to reduce error caused by adding doubles.
            {
                majors[i] = tick + (i * majorDiv);
            }

            return majors;
        }

        /// <summary>Calculate tick labels autolabels format.</summary>
        /// <param name="dStep">Range step (between ticks).</param>
        internal void CalculateAutolabelsFormat(double dMinStep, ref string autoLabelsFormat, ref double dStep, double referenceValue = double.NaN)
        {
            // Picks a rounded tick step (returned in dStep) and a matching format string, and
            // records the format in m_strLastLabelFormat. Numeric and map-coordinate types share
            // the decimal rule; Time and DateTime use time patterns.
            if (m_valueType == AxisValueType.Number || m_valueType == AxisValueType.MapCoordsDegrees || m_valueType == AxisValueType.MapCoordsDegNESW || m_valueType == AxisValueType.MapCoordsDegMinSecNESW || m_valueType == AxisValueType.MapCoordsDegPadMinSecNESW)
            {
                int exponent;

                // A non-finite step cannot give a format. Any infinite or NaN range end is
                // replaced by a finite value and written back to its property, and the format
                // falls back to "G".
                if (double.IsNegativeInfinity(dMinStep) || double.IsPositiveInfinity(dMinStep) || double.IsNaN(dMinStep))
                {
                    double oldMin = m_dMinimum;
                    double oldMax = m_dMaximum;

                    if (double.IsNegativeInfinity(m_dMinimum))
                    {
                        m_dMinimum = double.MinValue;
                    }
                    else if (double.IsPositiveInfinity(m_dMinimum))
                    {
                        m_dMinimum = double.MaxValue;
                    }
                    else if (double.IsNaN(m_dMinimum))
                    {
                        m_dMinimum = double.Epsilon;
                    }

                    if (double.IsNegativeInfinity(m_dMaximum))
                    {
                        m_dMaximum = double.MinValue;
                    }
                    else if (double.IsPositiveInfinity(m_dMaximum))
                    {
                        m_dMaximum = double.MaxValue;
                    }
                    else if (double.IsNaN(m_dMaximum))
                    {
                        m_dMaximum = double.Epsilon;
                    }

                    if (oldMin != m_dMinimum)
                    {
                        this.SetCurrentValue(AxisBase.MinimumProperty, m_dMinimum);
                    }
                    if (oldMax != m_dMaximum)
                    {
                        this.SetCurrentValue(AxisBase.MaximumProperty, m_dMaximum);
                    }

                    dMinStep = double.Epsilon;
                    autoLabelsFormat = "G";
                    dStep = Double.Epsilon;

                    m_strLastLabelFormat = autoLabelsFormat;
                    return;
                }

                // Search starts one decade below the step, so the 1, 2, 5 loop below reaches the
                // first candidate from below.
                exponent = (int)System.Math.Round(System.Math.Log10(dMinStep));
                double checkableStep = System.Math.Pow(10, exponent - 1);
                double step = checkableStep;

                autoLabelsFormat = "0";
                int testCounter = 0;
                dStep = dMinStep;
                // With automatic spacing, the step becomes the smallest of 1, 2 or 5 times a power
                // of ten that is not below the minimum step. Example: 0.37 becomes 0.5.
                if (m_bAutoDivSpacing)
                {
                    while (true)
                    {
                        checkableStep = System.Math.Pow(10, testCounter) * step;
                        // Text round trip trims binary noise such as 0.30000000000000004 before
                        // the comparisons.
                        checkableStep = double.Parse(checkableStep.ToString());
                        if ((dMinStep <= checkableStep))
                        {
                            if (dMinStep <= checkableStep * 0.1)
                            {
                                dStep = checkableStep * 0.1;
                                break;
                            }
                            if (dMinStep <= checkableStep * 0.2)
                            {
                                dStep = checkableStep * 0.2;
                                break;
                            }
                            if (dMinStep <= checkableStep * 0.5)
                            {
                                dStep = checkableStep * 0.5;
                                break;
                            }
                            else
                            {
                                dStep = checkableStep * 1;
                                break;
                            }
                        }
                        testCounter++;
                    }
                }
                else if ((dStep - (int)dStep) != 0)
                {
                    autoLabelsFormat = "0.0";
                }
                dStep = double.Parse(dStep.ToString());
                // The number of decimals comes from the step's decade. Example: a step of 0.5
                // gives |log10| = 0.301, rounded up to 1, so "0.0". A step of 0.05 gives 2, so
                // "0.00". An exact power such as 0.01 gives exactly 2.
                double logStep = Math.Abs(Math.Log10(dStep));
                if (Math.Round(logStep) == logStep)
                {
                    exponent = (int)logStep;
                }
                else
                {
                    exponent = (int)Math.Round(logStep + .5);
                }

                double abs_minimum_exponent = Math.Log10(System.Math.Abs(m_dMinimum));
                double abs_maximum_exponent = Math.Log10(System.Math.Abs(m_dMaximum));

                // Switches to scientific notation when the step or either range end is 10^6 or
                // more in magnitude.
                if ((6 <= exponent) || (6 <= abs_minimum_exponent) || (6 <= abs_maximum_exponent))
                {
                    autoLabelsFormat = "0.0E+0";
                    if (double.IsNaN(referenceValue))
                    {
                        //Determine the amount of decimals needed to display the major tick values properly. Important when minimum/maximum are negative values, much larger absolute values than dMinStep. Code works also for positive value axes reversed.
                        double minMajor = m_dMinimum + dStep - ((m_dMinimum + dStep) % dStep); //The first major tick in the selected range
                        int majorStepsInRange = (int)((m_dMaximum - m_dMinimum) / dStep);     //The count of major ticks in the axis range
                        double maxMajor = minMajor + majorStepsInRange * dStep;               //The last major tick

                        string tickStr1 = minMajor.ToString(autoLabelsFormat);
                        string tickStr2 = (minMajor + dStep).ToString(autoLabelsFormat);
                        string tickStr3 = maxMajor.ToString(autoLabelsFormat);
                        string tickStr4 = (maxMajor - dStep).ToString(autoLabelsFormat);

                        // When neighbouring major ticks print alike, decimals are added, up to 12
                        // more, until the first two and the last two ticks differ. Example: range
                        // 2,000,000 to 2,000,010 with step 2 ends at "0.000000E+0", the first
                        // format that tells 2000002 from 2000004.
                        if (tickStr1 == tickStr2 || tickStr3 == tickStr4)
                        {
                            autoLabelsFormat = "0.00";
                            //Add decimals until the labels of the major ticks differ
                            for (int dec = 0; dec < 12; dec++)
                            {
                                string labelFormatString = autoLabelsFormat + "E+0";
                                tickStr1 = minMajor.ToString(labelFormatString);
                                tickStr2 = (minMajor + dStep).ToString(labelFormatString);
                                tickStr3 = maxMajor.ToString(labelFormatString);
                                tickStr4 = (maxMajor - dStep).ToString(labelFormatString);

                                if (tickStr1 != tickStr2 && tickStr3 != tickStr4)
                                {
                                    // A minimum below 1 in magnitude gets one decimal more than
                                    // the first format that told the ticks apart.
                                    if (abs_minimum_exponent < 0)
                                    {
                                        autoLabelsFormat += "0";
                                    }
                                    autoLabelsFormat += "E+0";
                                    return;
                                }
                                else
                                {
                                    autoLabelsFormat += "0";
                                }
                            }
                            autoLabelsFormat += "E+0";
                        }
                    }
                    else
                    {
                        // Do the same using the reference/last value as tick.
                        double minLabel = referenceValue - dStep; //The first major tick in the selected range
                        double maxLabel = referenceValue + dStep;               //The last major tick

                        string tickStr1 = minLabel.ToString(autoLabelsFormat);
                        string tickStr3 = maxLabel.ToString(autoLabelsFormat);
                        string tickStr2 = referenceValue.ToString(autoLabelsFormat);

                        if (tickStr1 == tickStr2 || tickStr3 == tickStr2)
                        {
                            autoLabelsFormat = "0.00";
                            //Add decimals until the labels of the major ticks differ
                            for (int dec = 0; dec < 12; dec++)
                            {
                                string labelFormatString = autoLabelsFormat + "E+0";
                                tickStr1 = minLabel.ToString(labelFormatString);
                                tickStr3 = maxLabel.ToString(labelFormatString);
                                tickStr2 = referenceValue.ToString(labelFormatString);

                                if (tickStr1 != tickStr2 && tickStr3 != tickStr2)
                                {
                                    autoLabelsFormat += "E+0";
                                    return;
                                }
                                else
                                {
                                    autoLabelsFormat += "0";
                                }
                            }
                            autoLabelsFormat += "E+0";
                        }
                    }

                    m_strLastLabelFormat = autoLabelsFormat;
                    return;
                }

                // Decimals are added only for steps of 1 or less. Larger steps keep the integer
                // format "0".
                if (dMinStep <= 1 && 0 < exponent)
                {
                    autoLabelsFormat += ".";
                    for (int i = 0; i < exponent; i++)
                    {
                        autoLabelsFormat += "0";
                    }
                }

                m_strLastLabelFormat = autoLabelsFormat;
                return;
            }

            // Time axes: the step is snapped to a fixed ladder of seconds, and the format comes
            // from the visible range. For sub-second steps the format is then rebuilt below from
            // the step's decade.
            if (m_valueType == AxisValueType.Time || m_valueType == AxisValueType.DateTime)
            {
                autoLabelsFormat = "HH:mm:ss";
                dStep = CalculateStepBasedOnMinStep(dMinStep);
                
                autoLabelsFormat = GetTimeFormatByVisibleRange(m_dMaximum - m_dMinimum);

                m_strLastLabelFormat = autoLabelsFormat;

                // Example: minimum step 0.03 snaps to 0.1. The loop below then gives a step of
                // 0.05 and the format "HH:mm:ss" plus the culture decimal separator plus "ff".
                if (dStep < 1)
                {
                    int pow = (int)Math.Round(Math.Log10(Math.Abs(dStep)));
                    double checkableStep = System.Math.Pow(10, pow - 1);
                    bool negativePower = pow < 0;
                    if (negativePower)
                    {
                        pow = -pow;
                    }
                    double step = checkableStep;

                    int testCounter = 0;
                    while (true)
                    {
                        checkableStep = System.Math.Pow(10, testCounter) * step;
                        // Comparisons here are strict, unlike the numeric branch, so a minimum
                        // step equal to a candidate moves up to the next candidate.
                        if ((dMinStep < checkableStep))
                        {
                            if (dMinStep < checkableStep * 0.1)
                            {
                                dStep = checkableStep * 0.1;
                               break;
                            }
                            if (dMinStep < checkableStep * 0.2)
                            {
                                dStep = checkableStep * 0.2;
                                break;
                            }
                            if (dMinStep < checkableStep * 0.5)
                            {
                                dStep = checkableStep * 0.5;
                                break;
                            }
                            if (dMinStep < checkableStep * 1)
                            {
                                dStep = checkableStep * 1;
                                break;
                            }
                        }
                        testCounter++;
                    }

                    NumberFormatInfo nfi = CultureInfo.CurrentCulture.NumberFormat;
                    // The separator comes from the current culture, so the fraction matches number
                    // formatting in that culture.
                    autoLabelsFormat = "HH:mm:ss" + nfi.NumberDecimalSeparator;
                    
                    if (dMinStep < 1)
                    {
                        pow++;
                    }
                    double absMinimumExponent = Math.Log10(System.Math.Abs(m_dMinimum));
                    double absMaximumExponent = Math.Log10(System.Math.Abs(m_dMaximum));

                    // Axis values are seconds from the date origin, so a range end 10^6 seconds
                    // (about 11.6 days) or more from the origin also takes this tick-comparison
                    // path.
                    if ((6 <= pow) || (6 <= absMinimumExponent) || (6 <= absMaximumExponent))
                    {
                        autoLabelsFormat += "f";
                        //Determine the amount of decimals needed to display the major tick values properly. Important when minimum/maximum are negative values, much larger absolute values than dMinStep. Code works also for positive value axes reversed.
                        double minMajor = m_dMinimum + dStep - ((m_dMinimum + dStep) % dStep); //The first major tick in the selected range
                        int majorStepsInRange = (int)((m_dMaximum - m_dMinimum) / dStep);     //The count of major ticks in the axis range
                        double maxMajor = minMajor + majorStepsInRange * dStep;               //The last major tick

                        string tickStr1 = AxisValueToDateTime(minMajor).ToString(autoLabelsFormat);
                        string tickStr2 = AxisValueToDateTime(minMajor + dStep).ToString(autoLabelsFormat);
                        string tickStr3 = AxisValueToDateTime(maxMajor).ToString(autoLabelsFormat);
                        string tickStr4 = AxisValueToDateTime(maxMajor - dStep).ToString(autoLabelsFormat);

                        // Fraction digits are added, up to six more, until neighbouring ticks
                        // print differently as DateTime values.
                        if (tickStr1 == tickStr2 || tickStr3 == tickStr4)
                        {
                            autoLabelsFormat = "HH:mm:ss" + nfi.NumberDecimalSeparator + "ff";
                            //Add decimals until the labels of the major ticks differ
                            for (int dec = 0; dec < 6; dec++)
                            {
                                try
                                {
                                    tickStr1 = AxisValueToDateTime(minMajor).ToString(autoLabelsFormat);
                                    tickStr2 = AxisValueToDateTime(minMajor + dStep).ToString(autoLabelsFormat);
                                    tickStr3 = AxisValueToDateTime(maxMajor).ToString(autoLabelsFormat);
                                    tickStr4 = AxisValueToDateTime(maxMajor - dStep).ToString(autoLabelsFormat);

                                    if (tickStr1 != tickStr2 && tickStr3 != tickStr4)
                                    {
                                        if (absMinimumExponent < 0)
                                        {
                                            autoLabelsFormat += "f";
                                        }
                                        m_strLastLabelFormat = autoLabelsFormat;
                                        return;
                                    }
                                }
                                catch //catch is expected to occur e.g. after dd; users fault for removing 0 decimals
                                {
                                    autoLabelsFormat = autoLabelsFormat.Substring(0, autoLabelsFormat.Length - 1);

                                    m_strLastLabelFormat = autoLabelsFormat;
                                    return;
                                }

                                autoLabelsFormat += "f";
                            }
                        }

                        m_strLastLabelFormat = autoLabelsFormat;
                        return;
                    }

                    // For steps below 0.5 or a negative decade, one "f" is added per decade.
                    if (negativePower || dStep < 0.5)
                    {
                        for (int i = 0; i < pow; i++)
                        {
                            autoLabelsFormat += "f";
                        }
                    }

                    m_strLastLabelFormat = autoLabelsFormat;
                }
            }
        }

        /// <summary>
        /// Snaps a step in seconds up to the next value on a fixed ladder: decimal fractions up to
        /// 1 s, then seconds, minutes, hours and days up to 365 days. Steps of a year or more are
        /// returned unchanged. Bounds are strict: 45 gives 60, and exactly 60 gives 300.
        /// </summary>
        internal double CalculateStepBasedOnMinStep(double dMinStep)
        {
            if (dMinStep < 0.0000001)
            {
                return 0.0000001;
            }
            else if (dMinStep < 0.000001)
            {
                return 0.000001;
            }
            else if (dMinStep < 0.00001)
            {
                return 0.00001;
            }
            else if (dMinStep < 0.0001)
            {
                return 0.0001;
            }
            else if (dMinStep < 0.001)
            {
                return 0.001;
            }
            else if (dMinStep < 0.01)
            {
                return 0.01;
            }
            else if (dMinStep < 0.1)
            {
                return 0.1;
            }
            else if (dMinStep < 1)
            {
                return 1;
            }
            else if (dMinStep < 5) //5 sec
            {
                return 5;
            }
            else if (dMinStep < 10) //10 sec
            {
                return 10;
            }
            else if (dMinStep < 30) //30 sec
            {
                return 30;
            }
            else if (dMinStep < 60) //1 min
            {
                return 60;
            }
            else if (dMinStep < 300) //5 min
            {
                return 300;
            }
            else if (dMinStep < 600) //10 min
            {
                return 600;
            }
            else if (dMinStep < 1800) //30 minutes
            {
                return 1800;
            }
            else if (dMinStep < 3600) //1 hour
            {
                return 3600;
            }
            else if (dMinStep < 18000) //5 hours
            {
                return 18000;
            }
            else if (dMinStep < 36000) //10 hours
            {
                return 36000;
            }
            else if (dMinStep < 86400) //24 hours
            {
                return 86400;
            }
            else if (dMinStep < 172800) //2d
            {
                return 172800;
            }
            else if (dMinStep < 345600) //4d
            {
                return 345600;
            }
            else if (dMinStep < 604800) //7d
            {
                return 604800;
            }
            else if (dMinStep < 1209600) //14d
            {
                return 1209600;
            }
            else if (dMinStep < 2592000) //30d
            {
                return 2592000;
            }
            else if (dMinStep < 7776000) //90d
            {
                return 7776000;
            }
            else if (dMinStep < 15552000) //180d
            {
                return 15552000;
            }
            else if (dMinStep < 31536000) //365d
            {
                return 31536000;
            }
            else
            {
                return dMinStep;
            }
        }

        internal string CalculateAutolabelsFormatForLogAxis()
        {
            // Numeric log axes always use "G", since tick values can span many decades.
            if (m_valueType == AxisValueType.Time || m_valueType == AxisValueType.DateTime)
            {
                return GetTimeFormatByVisibleRange(m_dMaximum - m_dMinimum);
            }

            return "G";
        }

        /// <summary>
        /// Range is in seconds. Thresholds are about 60 days (5,184,000), 30 days, 7 days, 1 day, 1
        /// hour, 1 minute, 1 s, 0.1 s and 0.01 s. A range exactly on a threshold gets the finer
        /// format.
        /// </summary>
        internal static string GetTimeFormatByVisibleRange(double range)
        {
            DateTimeFormatInfo dtfi = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat;
            if (range > 60 * 60 * 24 * 30 * 2)
            {
                return dtfi.YearMonthPattern;
            }
            if (range > 60 * 60 * 24 * 30)
            {
                return dtfi.ShortDatePattern;
            }
            if (range > 60 * 60 * 24 * 7)
            {
                // Ranges over a week and over a day give the same two-line format; the line break
                // makes the label two lines tall.
                return String.Format("{0}\r\n{1}", dtfi.ShortTimePattern, dtfi.ShortDatePattern);
            }
            if (range > 60 * 60 * 24)
            {
                return String.Format("{0}\r\n{1}", dtfi.ShortTimePattern, dtfi.ShortDatePattern);
            }
            if (range > 60 * 60)
            {
                return dtfi.ShortTimePattern;
            }
            if (range > 60)
            {
                return dtfi.LongTimePattern;
            }
            if (range > 1)
            {
                return "HH:mm:ss";
            }
            if (range > 0.1)
            {
                return "HH:mm:ss.ff";
            }
            if (range > 0.01)
            {
                return "HH:mm:ss.fff";
            }
            if (range > 0.001)
            {
                return "HH:mm:ss.ffff";
            }

            return "HH:mm:ss.fffff";
        }

        /// <summary>
        /// Sorts the collection, then derives the tick list and the grid list from the sorted copy.
        /// Does nothing when there is no collection, leaving the pending flag set.
        /// </summary>
        internal void UpdateSortedCustomAxisTickList()
        {
            if (m_listCustomAxisTicks != null)
            {
                ChartTools.SortCustomAxisTicks(m_listCustomAxisTicks, ref m_listSortedCustomAxisTicks);
                m_listSortedCustomTicks = ChartTools.CheckValidityOfTicks(m_listSortedCustomAxisTicks);
                m_listSortedCustomGrids = ChartTools.CheckValidityOfGrids(m_listSortedCustomAxisTicks);
                m_bCustomTicksSortPending = false;
            }
        }

        /// <summary>
        /// Orders by value ascending. NaN compares as greater than every value.
        /// </summary>
        private static int CompareCustomAxisTicks(CustomAxisTick tick1, CustomAxisTick tick2)
        {
            if (tick1.m_dValue < tick2.m_dValue)
            {
                return -1;
            }
            else if (tick1.m_dValue == tick2.m_dValue)
            {
                return 0;
            }

            return 1;
        }

        /// <summary>
        /// Format axis value.
        /// </summary>
        /// <param name="valueAtAxis">Axis value to format.</param>
        /// <param name="formatStringTime">Daytime format.</param>
        /// <param name="formatStringValue">Numeric format.</param>
        /// <param name="enableLog10TypeFormatting">Allows special formatting of logarithmic axis labels.</param>
        /// <returns>Axis value to display text.</returns>
        public string FormatAxisValue(double valueAtAxis, string formatStringTime, string formatStringValue, bool enableLog10TypeFormatting = true)
        {
            // Exact-match lookup of custom tick text. It is used only when custom ticks are on and
            // AutoFormatLabels is off. It works on the sorted tick list whether that list is
            // ascending or descending, and any value without an exact match falls through to
            // normal formatting.
            if (m_bCustomTicksEnabled == true && m_bAutoFormatLabels == false && m_listCustomAxisTicks != null)
            {
                CustomAxisTickList ticks = m_listSortedCustomTicks;
                // An empty sorted list is rebuilt once from the custom tick collection before
                // searching.
                if (ticks == null || ticks.Count < 1)
                {
                    UpdateSortedCustomAxisTickList();
                    ticks = m_listSortedCustomTicks;
                }
                
                int minIndex = 0;
                int maxIndex = ticks.Count - 1;

                if (minIndex <= maxIndex)
                {
                    bool bAscending = ticks[minIndex].AxisValue < ticks[maxIndex].AxisValue;

                    int midIndex;
                    CustomAxisTick tick;
                    while (true)
                    {
                        midIndex = (minIndex + maxIndex) / 2;
                        tick = ticks[midIndex];

                        if (tick.m_dValue < valueAtAxis)
                        {
                            if (bAscending)
                            {
                                // Once the search is down to two neighbours, the midpoint cannot
                                // move further. The far neighbour is tested for an exact match
                                // before the search gives up.
                                if (minIndex == midIndex) //min = mid effectively, for the last +- 1 checks
                                {
                                    if (maxIndex != minIndex && ticks[maxIndex].m_dValue == valueAtAxis)
                                    {
                                        return ticks[maxIndex].m_strText;
                                    }
                                    break;
                                }
                                minIndex = midIndex;
                            }
                            else
                            {
                                if (maxIndex == midIndex) //max = mid effectively, for the last +- 1 checks
                                {
                                    if (maxIndex != minIndex && ticks[minIndex].m_dValue == valueAtAxis)
                                    {
                                        return ticks[minIndex].m_strText;
                                    }
                                    break;
                                }
                                maxIndex = midIndex;
                            }
                            continue;
                        }
                        if (valueAtAxis < tick.m_dValue)
                        {
                            if (bAscending)
                            {
                                if (maxIndex == midIndex) //max = mid effectively, for the last +- 1 checks
                                {
                                    if (maxIndex != minIndex && ticks[minIndex].m_dValue == valueAtAxis)
                                    {
                                        return ticks[minIndex].m_strText;
                                    }
                                    break;
                                }
                                maxIndex = midIndex;
                            }
                            else
                            {
                                if (minIndex == midIndex) //min = mid effectively, for the last +- 1 checks
                                {
                                    if (maxIndex != minIndex && ticks[maxIndex].m_dValue == valueAtAxis)
                                    {
                                        return ticks[maxIndex].m_strText;
                                    }
                                    break;
                                }
                                minIndex = midIndex;
                            }
                            continue;
                        }

                        // Custom text has no format string, so the last format is cleared.
                        m_strLastLabelFormat = "";
                        return tick.m_strText;
                    }
                }
            }

            if (this.m_scaleType == ScaleType.Logarithmic && enableLog10TypeFormatting)
            {
                // Log10Exponential labels show only the rounded exponent. Example: 1000 gives
                // "1.0E3".
                if (m_dLogBase == 10.0 && this.m_logLabelsType == LogLabelsType.Log10Exponential)
                {
                    int valueExp = MathRoutines.RoundToInt(this.LogClamp(valueAtAxis));
                    m_strLastLabelFormat = "E";
                    return "1.0E" + valueExp.ToString();
                }
                else if (m_dLogBase == 2.718281828459045 && this.m_logLabelsType == LogLabelsType.LogE_MultiplesOfNeper)
                {
                    int valueExp = MathRoutines.RoundToInt(this.LogClamp(valueAtAxis));
                    m_strLastLabelFormat = "e";
                    return valueExp.ToString() + "e";
                }
            }

            // AxisY, AxisZ3D and AxisY3D label map coordinates with N/S. All other axes use E/W.
            AxisDimension dimensionToFormat = AxisDimension.X;
            if (this is AxisY)
            {
                dimensionToFormat = AxisDimension.Y;
            }
            else if (this is AxisZ3D)
            {
                dimensionToFormat = AxisDimension.Y;
            }
            else if (this is AxisY3D)
            {
                dimensionToFormat = AxisDimension.Y;
            }

            string valueString = "";
            if (m_valueType == AxisValueType.Time)
            {
                try
                {
                    m_strLastLabelFormat = formatStringTime;
                    valueString = this.TimeString(valueAtAxis, formatStringTime);
                }
                catch //in plot transformation, mayu occur argument exception due to valueAtAxis being too big. Exception must be catched before returning with valueString = "";
                {
                    valueString = "";
                }
            }
            else if (m_valueType == AxisValueType.DateTime)
            {
                try
                {
                    m_strLastLabelFormat = formatStringTime;
                    valueString = this.TimeString(valueAtAxis, formatStringTime);
                }
                catch //in plot transformation, mayu occur argument exception due to valueAtAxis being too big. Exception must be catched before returning with valueString = "";
                {
                    valueString = "";
                }
            }
            else if (m_valueType == AxisValueType.Number)
            {
                // Values within m_cdDIT of zero are printed as exactly 0.
                if (valueAtAxis < m_cdDIT && valueAtAxis > -m_cdDIT)
                {
                    valueAtAxis = 0;
                }
                valueString = valueAtAxis.ToString(formatStringValue);
                m_strLastLabelFormat = formatStringValue;
            }
            else
            {
                AxisValueType valueType = this.m_valueType;
                valueString = FormatValueToMapCoordinate(valueAtAxis, formatStringValue, dimensionToFormat , m_cdDIT, valueType);

                if (valueType == AxisValueType.MapCoordsDegPadMinSecNESW)
                {
                    m_strLastLabelFormat = "{0}°{1:00}'{2:00}";
                }
                else if (valueType == AxisValueType.MapCoordsDegMinSecNESW)
                {
                    m_strLastLabelFormat = "{0}°{1}'{2}";
                }
                else if (valueType == AxisValueType.MapCoordsDegrees)
                {
                    m_strLastLabelFormat = formatStringValue + "°";
                }
                else
                {
                    m_strLastLabelFormat = formatStringValue;
                }
            }

            return valueString;
        }

        internal static string FormatValueToMapCoordinate(double value, string formatStringValue, AxisDimension dimension, double cdDIT, AxisValueType valueType)
        {

            // Formats degrees. For DMS types the value is split into degrees, minutes and rounded
            // seconds. Example: 60.5125 on a Y axis gives 60°30'45"N. A zero value gets no
            // direction letter.
            double eastOrNorth = value;
            string valueString = "";

            if (valueType == AxisValueType.MapCoordsDegrees)
            {
                if (eastOrNorth < cdDIT && eastOrNorth > -cdDIT)
                {
                    eastOrNorth = 0;
                }
                valueString = eastOrNorth.ToString(formatStringValue) + "°";
            }
            else if (valueType == AxisValueType.MapCoordsDegNESW)
            {
                if (eastOrNorth < cdDIT && eastOrNorth > -cdDIT)
                {
                    eastOrNorth = 0;
                }
                string eastNorthStr = "";
                double directionMultiplier = 1;
                if (dimension == AxisDimension.Y)
                {
                    if (eastOrNorth > 0)
                    {
                        eastNorthStr = "N";
                    }
                    else if (eastOrNorth < 0)
                    {
                        eastNorthStr = "S";
                        directionMultiplier = -1;
                    }
                }
                else if (dimension == AxisDimension.X)
                {
                    if (eastOrNorth > 0)
                    {
                        eastNorthStr = "E";
                    }
                    else if (eastOrNorth < 0)
                    {
                        eastNorthStr = "W";
                        directionMultiplier = -1;
                    }
                }
                // The sign is moved into the letter. Example: -12.5 on an X axis with "0.0" gives
                // "12.5W".
                valueString = (directionMultiplier * eastOrNorth).ToString(formatStringValue) + eastNorthStr;
            }
            else if (valueType == AxisValueType.MapCoordsDegMinSecNESW || valueType == AxisValueType.MapCoordsDegPadMinSecNESW)
            {
                string eastNorthStrDegMinSec = "";
                double directionMultiplier = 1;
                if (dimension == AxisDimension.X)
                {
                    if (eastOrNorth > 0)
                    {
                        eastNorthStrDegMinSec = "E";
                    }
                    else if (eastOrNorth < 0)
                    {
                        eastNorthStrDegMinSec = "W";
                        directionMultiplier = -1;
                    }
                }
                else if (dimension == AxisDimension.Y)
                {
                    if (eastOrNorth > 0)
                    {
                        eastNorthStrDegMinSec = "N";
                    }
                    else if (eastOrNorth < 0)
                    {
                        eastNorthStrDegMinSec = "S";
                        directionMultiplier = -1;
                    }
                }
                double decimalCoordensates = eastOrNorth * directionMultiplier;
                int degs = (int)decimalCoordensates;
                double minPart = (decimalCoordensates - degs) * 60;
                int mins = (int)minPart;
                double sec = (minPart - mins) * 60; //Decimals
                int secs = (int) (sec + 0.5); //Seconds
                // Rounded seconds of 60 carry into minutes, and 60 minutes into degrees. Example:
                // -0.999999 on an X axis gives 1°0'0"W and not 0°59'60"W.
                if (secs == 60)
                {
                    mins++;
                    secs = 0;
                }
                if (mins == 60)
                {
                    degs++;
                    mins = 0;
                }
                if (valueType == AxisValueType.MapCoordsDegPadMinSecNESW)
                {
                    valueString = string.Format("{0}°{1:00}'{2:00}\"" + eastNorthStrDegMinSec, degs, mins, secs);
                }
                else
                {
                    valueString = string.Format("{0}°{1}'{2}\"" + eastNorthStrDegMinSec, degs, mins, secs);
                }
            }

            return valueString;
        }

        /// <summary>
        /// Linear: if exactly one end moved, the pan hit a limit, and both ends are restored so the
        /// width does not change. Infinite ends are reset on either scale, and the log branch
        /// always writes both properties back.
        /// </summary>
        internal void CheckAndRestoreAxisRangeOnPan(double dOldMin, double dOldMax)
        {
            if (m_scaleType == ScaleType.Linear)
            {
                bool beyondLimit = ((dOldMin == m_dMinimum) && (dOldMax != m_dMaximum)) || ((dOldMax == m_dMaximum) && (dOldMin != m_dMinimum));
                if (double.IsInfinity(m_dMinimum))
                {
                    m_dMinimum = dOldMin;
                }
                if (double.IsInfinity(m_dMaximum))
                {
                    m_dMaximum = dOldMax;
                }
                if (beyondLimit)
                {
                    m_dMinimum = dOldMin;
                    m_dMaximum = dOldMax;

                    SetCurrentValue(MinimumProperty, m_dMinimum);
                    SetCurrentValue(MaximumProperty, m_dMaximum);

                    return;
                }
            }
            else
            {
                if (double.IsInfinity(m_dMinimum))
                {
                    m_dMinimum = dOldMin;
                }
                if (double.IsInfinity(m_dMaximum))
                {
                    m_dMaximum = dOldMax;
                }

                SetCurrentValue(MinimumProperty, m_dMinimum);
                SetCurrentValue(MaximumProperty, m_dMaximum);
            }
        }

        /// <summary>
        /// Returns "" when no handler is attached. Handler text has no format string, so the last
        /// format is cleared.
        /// </summary>
        internal string DoFormatLabelValue(double value)
        {
            if (this.FormatValueLabel != null)
            {
                FormatValueLabelEventArgs args = new FormatValueLabelEventArgs();
                args.Axis = this;
                args.Value = value;
                m_strLastLabelFormat = "";

                return this.FormatValueLabel(this, args);
            }
            return "";
        }

        /// <summary>
        /// The FormatValueLabel handler's text, or without a handler the value in the given formats.
        /// needsFallback tells that the handler gave no text.
        /// </summary>
        internal string DoFormatLabelValue(double value, string formatStringTime, string formatStringValue, out bool needsFallback)
        {
            string text = FormatValueLabel != null ? DoFormatLabelValue(value) : FormatAxisValue(value, formatStringTime, formatStringValue, true);
            needsFallback = string.IsNullOrEmpty(text);
            return text;
        }

        /// <summary>
        /// Measures the value width of one pixel at value. That width drives the auto format, so
        /// end-point labels get a precision of one pixel. Axes other than AxisX and AxisY measure a
        /// width of 0.
        /// </summary>
        internal string GetAxisEndPointLabelFormat(double value)
        {
            double[] result = new double[2];
            if (this is AxisX)
            {
                AxisX x = (this as AxisX);
                int coord = (int) x.ValueToCoordNonDPI(value);
                int[] coordArray = new int[2] { coord, coord + 1 };
                x.CoordsToValues(coordArray, out result);
            }
            else if (this is AxisY)
            {
                AxisY y = (this as AxisY);
                int coord = (int)y.ValueToCoordNonDPI(value);
                float[] coordArray = new float[2] { coord, coord + 1 };
                y.CoordsToValues(coordArray, out result);
            }
            double tickStep = result[1] - result[0];
            if (tickStep < 0)
            {
                tickStep = -tickStep;
            }

            string result2 = "0";
            double dDividedStep = 0.0;
            if (m_bAutoFormatLabels)
            {
                this.CalculateAutolabelsFormat(tickStep, ref result2, ref dDividedStep);
            }
            else
            {
                result2 = this.m_strLastLabelFormat;
            }

            return result2;
        }

        /// <summary>
        /// Digits needed for a value given the decades in range. Example: 250 with 0.05 decades
        /// gives 3 + 2 = 5. Values of 0.1 or less count as exponent 1. A value just under a power
        /// of ten (within 0.02 decades) gets one digit more. The result is at least 1.
        /// </summary>
        internal static int GetAdditionalPrecisionBasedOnRange(double value, double powersInRange)
        {
            double abs_exponent = value > 0.1 ? Math.Abs(System.Math.Log10(value)) : 1.0;
            int exponent = (int)System.Math.Ceiling(abs_exponent);
            int additional_precision = 0;
            if (exponent - abs_exponent < 0.02 && (exponent - abs_exponent) > 0.0)
            {
                additional_precision++;
            }
            if (powersInRange <= 1.0 && powersInRange > 0.1)
            {
                additional_precision++;
            }
            else if (powersInRange <= 0.1 && powersInRange > 0.01)
            {
                additional_precision += 2;
            }
            else if (powersInRange <= 0.01 && powersInRange > 0.001)
            {
                additional_precision += 3;
            }
            else if (powersInRange <= 0.001 && powersInRange > 0.0001)
            {
                additional_precision += 4;
            }
            else if (powersInRange <= 0.0001)
            {
                additional_precision += 5;
            }

            return Math.Max(1, exponent + additional_precision);
        }

        internal bool HasClientLabelFormatter()
        {
            return (this.FormatValueLabel != null);
        }
        #endregion non-public
        #endregion WelveLio specific internal functions

        #region New = my stuff
        /// <summary>
        /// Calculates user friendly scale range, depending on the value of range.
        /// 
        /// Example 1:
        /// range= 67.23
        /// return = 50, 20 or 100, depending on flags. Corresponding labelsFormat will be set to "0"
        /// 
        /// Example 2:
        /// range = 0.446
        /// return = 0.5, 0.2 or 0.1, depending on flags. Corresponding labelsFormat will be e.g. "0.0"
        /// </summary>
        /// <param name="range">The range value in axis' scale domain. This can also be the mere desired range of the chart axis.</param>
        /// <param name="valueFormat">Will be set to the corresponding number format to use when drawing the values. Corresponding to nice precision next to the ranged value, or even integer type.</param>
        /// <param name="condition">Condition that defines how to compare to old range and what is a sufficient user friendly change.</param>
        /// <param name="flags">List of sufficient ranges, out of which the method will return and old value or a new value.</param>
        /// <returns>The user friendly value for the range.</returns>
        public static double CalculateUserFriendlyScaleRange(double range, out string valueFormat, UserFriendlyScaleCalcCondition condition, ScaleMultipleFlags flags)
        {
            // Rounds a range to 1, 2 or 5 times a power of ten, as allowed by flags, and sets a
            // matching number format. Example: 67.23 gives 100 for Enlarge, and 50, 20 or 10 for
            // NearestSmaller depending on Allow5 and Allow2. Nearest also gives 50, since 67.23 is
            // 17.23 above 50 and 32.77 below 100.
            if (range < 0)
            {
                range = -range;
            }

            if (range < 0)
            {
                range = -range;
            }

            double tenPowerLogRange = Math.Log10(range);
            double newRange = tenPowerLogRange / 10.0;
            // The cast truncates toward zero. With Allow2 and Allow5, 0.446 gets decade 0, 0.5 for
            // Enlarge and Nearest, 0.2 for NearestSmaller, and the format "0.0".
            int pow = (int)Math.Log10(range);
            double checkableStep = System.Math.Pow(10, pow - 1);
            bool negativePower = pow < 0;
            if (negativePower)
            {
                pow = -pow;
            }

            valueFormat = "0";
            int testCounter = 0;
            double decimalsToAdd = 0.5d;
            while (true)
            {
                checkableStep = System.Math.Pow(10, testCounter) * checkableStep;
                if ((range < checkableStep))
                {
                    if (range < checkableStep * 0.1)
                    {
                        newRange = checkableStep * 0.1;
                        decimalsToAdd = 0.05;
                        break;
                    }
                    if ((range < checkableStep * 0.2)
                        && ((flags & ScaleMultipleFlags.Allow2) == ScaleMultipleFlags.Allow2))
                    {
                        newRange = checkableStep * 0.2;
                        decimalsToAdd = 0.1;
                        break;
                    }
                    if ((range < checkableStep * 0.5)
                        && ((flags & ScaleMultipleFlags.Allow5) == ScaleMultipleFlags.Allow5))
                    {
                        newRange = checkableStep * 0.5;
                        decimalsToAdd = 0.2;
                        break;
                    }
                    if ((range < checkableStep * 1))
                    {
                        newRange = checkableStep * 1;
                        decimalsToAdd = 0.5;
                        break;
                    }
                }
                testCounter++;
            }

            if (range < 1)
            {
                pow++;
            }

            if (negativePower || range < 0.5)
            {
                if (pow < 6)
                {
                    valueFormat += ".";
                    for (int i = 0; i < pow; i++)
                    {
                        valueFormat += "0";
                    }
                }
                else
                {
                    valueFormat = "0.0E+0";
                }
            }
            else if (6 <= pow)
            {
                valueFormat = "0.0E+0";
            }

            if (condition == UserFriendlyScaleCalcCondition.Enlarge || condition == UserFriendlyScaleCalcCondition.Shrink)
            {
                return newRange;
            }

            // The smaller candidate is stepped down to one the flags allow, from 0.5 to 0.2 to 0.1
            // and from 0.05 to 0.02 to 0.01.
            if (decimalsToAdd == 0.5 && ((flags & ScaleMultipleFlags.Allow5) != ScaleMultipleFlags.Allow5))
            {
                decimalsToAdd = 0.2;
            }
            if (decimalsToAdd == 0.2 && ((flags & ScaleMultipleFlags.Allow2) != ScaleMultipleFlags.Allow2))
            {
                decimalsToAdd = 0.1;
            }
            if (decimalsToAdd == 0.05 && ((flags & ScaleMultipleFlags.Allow5) != ScaleMultipleFlags.Allow5))
            {
                decimalsToAdd = 0.02;
            }
            if (decimalsToAdd == 0.02 && ((flags & ScaleMultipleFlags.Allow2) != ScaleMultipleFlags.Allow2))
            {
                decimalsToAdd = 0.01;
            }

            if (condition == UserFriendlyScaleCalcCondition.NearestSmaller)
            {
                // A step of 5 times a power no larger than 1 needs one more decimal than the
                // larger candidate, for example 0.5 against 1.
                if (decimalsToAdd == 0.5 && checkableStep <= 1.0)
                {
                    if (valueFormat.Length == 1)
                    {
                        valueFormat += ".";
                    }
                    valueFormat += "0";
                }
                return decimalsToAdd * checkableStep;
            }

            if (condition == UserFriendlyScaleCalcCondition.Nearest)
            {
                // Nearest picks whichever candidate lies closer to the range. A tie goes to the
                // larger one.
                double diffOld = range - (decimalsToAdd * checkableStep);
                double diffNew = newRange - range;
                if (diffOld < diffNew)
                {
                    if (decimalsToAdd == 0.5 && checkableStep <= 1.0)
                    {
                        if (valueFormat.Length == 1)
                        {
                            valueFormat += ".";
                        }
                        valueFormat += "0";
                    }
                    return decimalsToAdd * checkableStep;
                }
                else
                {
                    return newRange;
                }
            }

            return newRange;
        }
        #endregion

        /// <summary>
        /// Gets the current labels format, for example {0:0.##}.
        /// </summary>
        /// <returns></returns>
        public string GetLabelsFormat()
        {
            return m_strLastLabelFormat;
        }

        /// <summary>
        /// Counts only visible ticks inside the current range. Returns 0 when there are none.
        /// </summary>
        internal int GetCustomAxisMaxTickLength()
        {
            int clen = 0;
            if (m_listCustomAxisTicks != null)
            {
                var ctsl = m_listCustomAxisTicks;
                IList<CustomAxisTick> cts = ctsl;
                foreach (CustomAxisTick ct in cts ?? System.Linq.Enumerable.Empty<CustomAxisTick>())
                {
                    if (ct.m_bVisible && m_dMinimum <= ct.m_dValue && ct.m_dValue <= m_dMaximum)
                    {
                        if (clen < ct.m_iLength)
                        {
                            clen = ct.m_iLength;
                        }
                    }
                }
            }

            return clen;
        }

        internal static ElvaRo.RenderingDefinitions.SizeFloat CalculateSizeOfString(string strValue, ElvaRo.RenderingDefinitions.SharedFont font, double angle, LightningChart.dgjsu measureString)
        {
            // Bounding size of a label rotated by angle degrees. Angles are folded into 0 to 90 by
            // swapping the sides per quadrant. Example: a 40 by 10 text gives 40 by 10 at 0° and
            // 10 by 40 at 90°. Without a measuring delegate the size is 0.
            var result = new ElvaRo.RenderingDefinitions.RectangleRD();
            if (measureString != null)
            {
                result = measureString(strValue, font);
            }
            // The measured height and width are stored crosswise here. The final return puts the
            // measured width first at 0°.
            var labelStringWidth = result.Height;
            var labelStringHeight = result.Width;
            double angleToDraw = angle % 360;
            if (angleToDraw < 0)
            {
                angleToDraw += 360;
            }
            if (angleToDraw <= 90)
            {
                //base angle
            }
            else if (angleToDraw <= 180)
            {
                var tmp = labelStringWidth;
                labelStringWidth = labelStringHeight;
                labelStringHeight = tmp;
                angleToDraw -= 90;
            }
            else if (angleToDraw <= 270)
            {
                angleToDraw -= 180;
            }
            else
            {
                var tmp = labelStringWidth;
                labelStringWidth = labelStringHeight;
                labelStringHeight = tmp;
                angleToDraw -= 270;
            }
            angleToDraw = MathRoutines.DegreesAsRadians(angleToDraw);
            double sin = Math.Sin(angleToDraw);
            double cos = Math.Cos(angleToDraw);
            return (new ElvaRo.RenderingDefinitions.SizeFloat((float)Math.Ceiling(labelStringHeight * cos + labelStringWidth * sin), (float)Math.Ceiling(labelStringHeight * sin + labelStringWidth * cos)));
        }
    }
}

using ElvaRo.WinForms.Charting.TypeConverters;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System;

namespace ElvaRo.WinForms.Charting.Axes
{
    /// <summary>
    /// Fields mirror the dependency property values so the gap calculations read fields; each
    /// change callback keeps them in step and keeps m_dRangeLength equal to End minus Begin.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Exclude range")]
    public class ScaleBreak : ChartNode, IComparable<ScaleBreak>
    {
        public static readonly DependencyProperty BeginProperty = DependencyProperty.Register(
            "Begin",
            typeof(double),
            typeof(ScaleBreak),
            new PropertyMetadata(0d, OnBeginChanged));
        public static readonly DependencyProperty EndProperty = DependencyProperty.Register(
            "End",
            typeof(double),
            typeof(ScaleBreak),
            new PropertyMetadata(0d, OnEndChanged));
        public static readonly DependencyProperty EnabledProperty = DependencyProperty.Register(
            "Enabled",
            typeof(bool),
            typeof(ScaleBreak),
            new PropertyMetadata(true, OnEnabledChanged));
        public static readonly DependencyProperty GapProperty = RegisterDependencyProperty<double, ScaleBreak>(
                "Gap",
                10d,
                OnGapChanged,
                CoerceGap,
                null);
        public static readonly DependencyProperty StyleProperty = DependencyProperty.Register(
            "Style",
            typeof(AxisRangeGapStyle),
            typeof(ScaleBreak),
            new PropertyMetadata(AxisRangeGapStyle.None, OnStyleChanged));
        public static readonly DependencyProperty LineStyleProperty = DependencyProperty.Register(
            "LineStyle",
            typeof(LineStyle),
            typeof(ScaleBreak),
            new PropertyMetadata(null, OnLineStyleChanged));
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(
            "Fill",
            typeof(Fill),
            typeof(ScaleBreak),
            new PropertyMetadata(null, OnFillChanged));
        public static readonly DependencyProperty DiagonalLineSpacingProperty = RegisterDependencyProperty<double, ScaleBreak>(
                "DiagonalLineSpacing",
                10d,
                OnDiagonalLineSpacingChanged,
                CoerceDiagonalLineSpacing,
                null);

        internal double m_dBegin;
        internal double m_dEnd = 1.0d;
        internal bool m_bEnabled = true;
        internal double m_dGap = 10.0d;
        internal LineStyle m_lineStyle;
        internal double m_dDiagonalLineSpacing = 10d;
        internal AxisRangeGapStyle m_style;
        internal Fill m_fill;
        [NonSerialized] internal int m_iIndex;
        [NonSerialized] internal double m_dRangeLength = 1.0d;

        public ScaleBreak()
        {
            InitializeObjects();
        }

        public ScaleBreak(AxisBase owner) : base(owner)
        {
            InitializeObjects();
        }

        public ScaleBreak(AxisBase owner, double begin, double end, float gap) : base(owner)
        {
            // Fields are set before SetCurrentValue so the change callbacks find equal values and
            // return without notifying the chart.
            m_dBegin = begin;
            m_dEnd = end;
            m_dGap = gap;
            m_dRangeLength = m_dEnd - m_dBegin;
            SetCurrentValue(BeginProperty, m_dBegin);
            SetCurrentValue(EndProperty, m_dEnd);
            SetCurrentValue(GapProperty, m_dGap);

            InitializeObjects();
        }

        private void InitializeObjects()
        {
            // Fields are assigned before SetCurrentValue so the Fill and LineStyle callbacks see
            // the same reference and return early instead of disposing and re-attaching.
            m_fill = new Fill(this);
            m_lineStyle = new LineStyle(this);
            m_dRangeLength = m_dEnd - m_dBegin;
            SetCurrentValue(FillProperty, m_fill);
            SetCurrentValue(LineStyleProperty, m_lineStyle);
        }

        protected override void Dispose(bool disposing)
        {
            // Fill and line style are owned by this break, so they are disposed with it.
            if (disposing)
            {
                if (m_fill != null) m_fill.Dispose();
                if (m_lineStyle != null) m_lineStyle.Dispose();
            }
            base.Dispose(disposing);
        }

        private void SetLineStyle(LineStyle lineStyle)
        {
            // The break owns its line style: the replaced one is disposed and the new one is
            // attached to this break. Null is accepted and leaves no line style.
            if (m_lineStyle != null) m_lineStyle.Dispose();
            m_lineStyle = lineStyle;
            if (m_lineStyle != null) m_lineStyle.ChangeParentChartNode(this);
        }

        private void SetFill(Fill fill)
        {
            // The break owns its fill: the replaced one is disposed and the new one is attached to
            // this break. Null is accepted and leaves no fill.
            if (m_fill != null) m_fill.Dispose();
            m_fill = fill;
            if (m_fill != null) m_fill.ChangeParentChartNode(this);
        }

        /// <summary>
        /// Deserialize exclude range.
        /// </summary>
        /// <param name="context">Streaming context.</param>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            m_dRangeLength = 1.0d;
        }

        internal ScaleBreak CreateCopy()
        {
            ScaleBreak copy = new ScaleBreak();
            copy.m_bEnabled = m_bEnabled;
            copy.m_dBegin = m_dBegin;
            copy.m_dEnd = m_dEnd;
            copy.m_dRangeLength = m_dEnd - m_dBegin;
            copy.m_dGap = m_dGap;
            // The new instance made its own Fill and LineStyle in its constructor; they are
            // disposed before being replaced so they are not leaked.
            if (copy.m_fill != null) copy.m_fill.Dispose();
            copy.m_fill = Fill.HandleFill(m_fill, true);
            if (copy.m_lineStyle != null) copy.m_lineStyle.Dispose();
            copy.m_lineStyle = m_lineStyle.kwket();
            copy.m_style = m_style;
            copy.m_iIndex = m_iIndex;
            // The copy is attached to the same parent as this break.
            copy.ChangeParentChartNode(((IChartNodeInt)this).Parent);
            return copy;
        }

        /// <summary>
        /// Checks if two exclude ranges overlap.
        /// </summary>
        /// <param name="excludeRange">Exclude range to compare to.</param>
        /// <returns><see langword="true"/> if ranges overlap, <see langword="false"/> otherwise.</returns>
        public bool Overlap(ScaleBreak excludeRange)
        {
            // Both ends are inclusive, so ranges that only touch count as overlapping. Example:
            // [0, 5] and [5, 10] overlap.
            return !(m_dEnd < excludeRange.m_dBegin || excludeRange.m_dEnd < m_dBegin);
        }

        internal bool IsWithin(double minimum, double maximum)
        {
            // Inclusive on both sides; a break ending exactly at maximum is still within.
            return minimum <= m_dBegin && m_dEnd <= maximum;
        }

        /// <summary>
        /// Returns 0 when value lies outside the inclusive range or the owner is not an AxisX;
        /// atBegin is true only when value equals Begin exactly.
        /// </summary>
        internal float GetRemainingGap(double value, out bool atBegin)
        {
            atBegin = false;
            if (m_Parent is AxisX)
            {
                AxisX axis = m_Parent as AxisX;
                if (m_dBegin <= value && value <= m_dEnd)
                {
                    // Checked before the division, so a break with Begin equal to End returns the
                    // full gap instead of dividing by a zero range length.
                    if (value == m_dBegin)
                    {
                        atBegin = true;
                        return (float)m_dGap;
                    }

                    // Fraction of the gap still ahead of value. Example: Begin 10, End 20, Gap 10,
                    // value 15 gives (20 - 15) / 10 * 10 = 5 pixels.
                    if (axis.m_scaleType == ScaleType.Linear) return (float)((m_dEnd - value) / m_dRangeLength * m_dGap);
                    
                    double logBegin = Math.Log(m_dBegin, axis.m_dLogBase);
                    double logEnd = Math.Log(m_dEnd, axis.m_dLogBase);
                    double logValue = Math.Log(value, axis.m_dLogBase);
                    // Same fraction in log space. Example: base 10, Begin 1, End 100, value 10
                    // gives (2 - 1) / (2 - 0) = half the gap.
                    return (float)((logEnd - logValue) / (logEnd - logBegin) * m_dGap);
                }
            }

            return 0f;
        }

        /// <summary>
        /// Returns 0 when value lies outside the inclusive range or the owner is not an AxisX;
        /// atEnd is true only when value equals End exactly.
        /// </summary>
        internal float GetPassedGap(double value, out bool atEnd)
        {
            atEnd = false;
            if (m_Parent is AxisX)
            {
                AxisX axis = m_Parent as AxisX;
                if (m_dBegin <= value && value <= m_dEnd)
                {
                    // Checked before the division, so a break with Begin equal to End returns the
                    // full gap instead of dividing by a zero range length.
                    if (value == m_dEnd)
                    {
                        atEnd = true;
                        return (float)m_dGap;
                    }

                    // Complement of the remaining gap. Example: Begin 10, End 20, Gap 10, value 12
                    // gives 10 - 8 = 2 pixels passed.
                    if (axis.m_scaleType == ScaleType.Linear) return (float)(m_dGap - ((m_dEnd - value) / m_dRangeLength * m_dGap));
    
                    double logBegin = Math.Log(m_dBegin, axis.m_dLogBase);
                    double logEnd = Math.Log(m_dEnd, axis.m_dLogBase);
                    double logValue = Math.Log(value, axis.m_dLogBase);
                    return (float)((logValue - logBegin) / (logEnd - logBegin) * m_dGap);
                }
            }

            return 0f;
        }

        /// <summary>
        /// Compares two exclude ranges by x coordinates.
        /// </summary>
        /// <param name="other">Exclude range to compare to.</param>
        /// <returns>Comparison result.</returns>
        /// <seealso cref ="M:System.IComparable.CompareTo"/>
        public int CompareTo(ScaleBreak other)
        {
            // Orders by Begin; with equal Begin, a smaller End sorts first.
            if (m_dBegin < other.m_dBegin || (m_dBegin == other.m_dBegin && m_dEnd < other.m_dEnd))
            {
                return -1;
            }
            if (m_dBegin == other.m_dBegin)
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Returns a string that represents the current axis range.
        /// </summary>
        /// <returns>A string that represents the current axis range.</returns>
        /// <seealso cref ="M:System.Object.ToString"/>
        public override string ToString()
        {
            return "";
        }

        internal bool IsSameRange(ScaleBreak other)
        {
            // Exact double comparison; values differing only by rounding are different ranges.
            return (m_dBegin == other.m_dBegin && m_dEnd == other.m_dEnd);
        }

        /// <summary>
        /// Gets or sets range Begin value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets range Begin value. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double Begin
        {
            get { return (double)GetValue(BeginProperty); }
            set { SetValue(BeginProperty, value); }
        }

        /// <summary>
        /// Gets or sets range End value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets range Begin value. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double End
        {
            get { return (double)GetValue(EndProperty); }
            set { SetValue(EndProperty, value); }
        }

        /// <summary>
        /// Gets or sets if range is enabled. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if range is enabled. This is a dependency property.")]
        [DefaultValue(true)]
        public bool Enabled
        {
            get { return (bool)GetValue(EnabledProperty); }
            set { SetValue(EnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets gap of range in pixels. This is a dependency property.
        /// </summary>
        [Description("Gets or sets gap of range in pixels. This is a dependency property.")]
        [DefaultValue(10d)]
        public double Gap
        {
            get { return (double)GetValue(GapProperty); }
            set { SetValue(GapProperty, value); }
        }

        /// <summary>
        /// Gets or sets gap style. This is a dependency property.
        /// </summary>
        [Description("Gets or sets gap style. This is a dependency property.")]
        [DefaultValue(typeof(AxisRangeGapStyle), "None")]
        public AxisRangeGapStyle Style
        {
            get { return (AxisRangeGapStyle)GetValue(StyleProperty); }
            set { SetValue(StyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets gap line style, if style is diagonal line. This is a dependency property.
        /// </summary>
        [Description("Gets or sets gap line style, if style is diagonal line. This is a dependency property.")]
        public LineStyle LineStyle
        {
            get { return (LineStyle)GetValue(LineStyleProperty); }
            set { SetValue(LineStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets gap Fill. Applicable if Style is set to Fill. This is a dependency property.
        /// </summary>
        [Description("Gets or sets gap Fill. Applicable if Style is set to Fill. This is a dependency property.")]
        public Fill Fill
        {
            get { return (Fill)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        /// <summary>
        /// Gets or sets gap of lines in pixels. Applied, if fill style is line. This is a dependency property.
        /// </summary>
        [Description("Gets or sets gap of lines in pixels. Applied, if fill style is line. This is a dependency property.")]
        [DefaultValue(10d)]
        public double DiagonalLineSpacing
        {
            get { return (double)GetValue(DiagonalLineSpacingProperty); }
            set { SetValue(DiagonalLineSpacingProperty, value); }
        }

        internal static void OnBeginChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ScaleBreak scaleBreak = (ScaleBreak)sender;
            double newValue = (double)e.NewValue;
            // Skips notifying the chart when the value did not change; the constructors rely on
            // this by presetting fields.
            if (scaleBreak.m_dBegin == newValue) return;

            scaleBreak.m_dBegin = newValue;
            scaleBreak.m_dRangeLength = scaleBreak.m_dEnd - scaleBreak.m_dBegin;
            scaleBreak.InvalidateChart(128u, null);
        }

        internal static void OnEndChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ScaleBreak scaleBreak = (ScaleBreak)sender;
            double newValue = (double)e.NewValue;
            if (scaleBreak.m_dEnd == newValue) return;

            scaleBreak.m_dEnd = newValue;
            scaleBreak.m_dRangeLength = scaleBreak.m_dEnd - scaleBreak.m_dBegin;
            scaleBreak.InvalidateChart(128u, null);
        }

        internal static void OnEnabledChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ScaleBreak scaleBreak = (ScaleBreak)sender;
            bool newValue = (bool)e.NewValue;
            if (scaleBreak.m_bEnabled == newValue) return;

            scaleBreak.m_bEnabled = newValue;
            scaleBreak.InvalidateChart(128u, null);
        }

        internal static void OnGapChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ScaleBreak scaleBreak = (ScaleBreak)sender;
            double newValue = (double)e.NewValue;
            if (scaleBreak.m_dGap == newValue) return;

            scaleBreak.m_dGap = newValue;
            scaleBreak.InvalidateChart(128u, null);
        }

        private static void OnStyleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ScaleBreak scaleBreak = (ScaleBreak)sender;
            AxisRangeGapStyle newValue = (AxisRangeGapStyle)e.NewValue;
            if (scaleBreak.m_style == newValue) return;

            scaleBreak.m_style = newValue;
            // Style, fill and line style changes pass 0, while range, gap, enabled and spacing
            // changes pass 128.
            scaleBreak.InvalidateChart(0u, null);
        }

        internal static void OnLineStyleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ScaleBreak scaleBreak = (ScaleBreak)sender;
            LineStyle newValue = (LineStyle)e.NewValue;
            // Same reference means no change; without this check SetLineStyle would dispose the
            // object being kept.
            if (scaleBreak.m_lineStyle == newValue) return;

            scaleBreak.SetLineStyle(newValue);
            scaleBreak.InvalidateChart(0u, null);
        }

        internal static void OnFillChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ScaleBreak scaleBreak = (ScaleBreak)sender;
            Fill newValue = (Fill)e.NewValue;
            // Same reference means no change; without this check SetFill would dispose the object
            // being kept.
            if (scaleBreak.m_fill == newValue) return;

            scaleBreak.SetFill(newValue);
            scaleBreak.InvalidateChart(0u, null);
        }

        internal static void OnDiagonalLineSpacingChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ScaleBreak scaleBreak = (ScaleBreak)sender;
            double newValue = (double)e.NewValue;
            if (scaleBreak.m_dDiagonalLineSpacing == newValue) return;

            scaleBreak.m_dDiagonalLineSpacing = newValue;
            // Passes 128, as the range, gap and enabled callbacks do.
            scaleBreak.InvalidateChart(128u, null);
        }

        internal static object CoerceGap(DependencyObject sender, object value)
        {
            // Values at or below 1, including zero, negatives and NaN, become 1, since NaN > 1 is
            // false.
            return ((double)value > 1.0d) ? (double)value : 1.0d;
        }

        internal static object CoerceDiagonalLineSpacing(DependencyObject sender, object value)
        {
            // Values at or below 1, including zero, negatives and NaN, become 1, since NaN > 1 is
            // false.
            return ((double)value > 1.0d) ? (double)value : 1.0d;
        }

    }
}

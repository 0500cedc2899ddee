namespace ElvaRo.WPF.BindableCharting.Axes
{
    using System;
    using System.ComponentModel;
    using ElvaRo.RenderingDefinitions;
    using TypeConverters;

    /// <summary>
    /// Exclude range
    /// </summary>
    [Serializable]
    [DescriptionAttribute("Exclude range")]
    [TypeConverter(typeof(GeneralTypeConverter))]
    public class ScaleBreak : ChartNode, IComparable<ScaleBreak>
    {
        #region fields
        internal double m_dBegin;
        /// <summary>
        /// Defaults give a break from 0 to 1, so m_dRange starts at 1 and the gap arithmetic never
        /// divides by zero by default.
        /// </summary>
        internal double m_dEnd = 1;
        internal bool m_bEnabled = true;
        internal double m_dGap = 10;
        internal LineStyle m_lineStyle;
        internal AxisRangeGapStyle m_style;
        internal Fill m_fill;
        internal double m_dDiagonalLineSpacing = 10;
        [NonSerialized]
        internal int m_iGapRenderingIndex;
        /// <summary>
        /// Cached End minus Begin, used as the divisor in linear gap math. Not serialized;
        /// OnDeserialized sets it to 1, not End minus Begin.
        /// </summary>
        [NonSerialized]
        internal double m_dRange = 1;
        #endregion
        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ScaleBreak() 
        {
            this.Initialize();
        }
        /// <summary>
        /// ScaleBreak constructor with owner
        /// </summary>
        /// <param name="owner">owner</param>
        public ScaleBreak(AxisBase owner)
            : base(owner)
        {
            this.Initialize();
        }
        /// <summary>
        /// ScaleBreak constructor
        /// </summary>
        /// <param name="owner">owner</param>
        /// <param name="begin">begin</param>
        /// <param name="end">end</param>
        /// <param name="gap">gap</param>
        public ScaleBreak(AxisBase owner, double begin, double end, float gap)
            : base(owner)
        {
            this.m_dBegin = begin;
            this.m_dEnd = end;
            this.m_dGap = gap;
            this.m_dRange = this.m_dEnd - this.m_dBegin;
            // Initialize derives m_dRange again from the fields assigned just above, so the values
            // come out the same.
            this.Initialize();
        }

        private void Initialize()
        {
            // Each break owns a new Fill and LineStyle with this break as parent; Dispose releases
            // them.
            this.m_fill = new global::ElvaRo.WPF.BindableCharting.Fill(this);
            this.m_lineStyle = new global::ElvaRo.WPF.BindableCharting.LineStyle(this);
            this.m_dRange = this.m_dEnd - this.m_dBegin;
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.m_fill != null)
                {
                    this.m_fill.Dispose();
                }
                if (this.m_lineStyle != null)
                {
                    this.m_lineStyle.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Disposes the old line style before replacing it, so the assigned style becomes owned by
        /// this break and a null value is allowed.
        /// </summary>
        private void __SetLinestyle(LineStyle lineStyle)
        {
            if (this.m_lineStyle != null)
            {
                this.m_lineStyle.Dispose();
            }

            this.m_lineStyle = lineStyle;

            if (this.m_lineStyle != null)
            {
                // Makes the new style report its changes to this break.
                this.m_lineStyle.SetSubNodeOwners(this);
            }
        }
        private void __SetFill(Fill fill)
        {
            if (this.m_fill != null)
            {
                this.m_fill.Dispose();
            }

            this.m_fill = fill;

            if (this.m_fill != null)
            {
                this.m_fill.SetSubNodeOwners(this);
            }
        }

        #region Serialization
        /// <summary>
        /// OnDeserialized
        /// </summary>
        /// <param name="context">StreamingContext</param>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {

            // m_dRange is not serialized; this sets it to 1 rather than End minus Begin.
            this.m_dRange = 1;
        }
        #endregion

        /// <summary>
        /// Builds a deep copy: the Fill and LineStyle made by the constructor are disposed and
        /// replaced with copies of this break's own.
        /// </summary>
        internal ScaleBreak __GetCopy()
        {
            ScaleBreak copy = new ScaleBreak();
            copy.m_bEnabled = this.m_bEnabled;
            copy.m_dBegin = this.m_dBegin;
            copy.m_dEnd = this.m_dEnd;
            copy.m_dRange = this.m_dEnd - this.m_dBegin;
            copy.m_dGap = this.m_dGap;
            if (copy.m_fill != null)
            {
                copy.m_fill.Dispose();
            }

            copy.m_fill = global::ElvaRo.WPF.BindableCharting.Fill.Clone(this.m_fill, true);
            if (copy.m_lineStyle != null)
            {
                copy.m_lineStyle.Dispose();
            }

            // Throws if m_lineStyle is null, which the LineStyle setter allows.
            copy.m_lineStyle = this.m_lineStyle.Clone();
            copy.m_style = this.m_style;
            copy.m_iGapRenderingIndex = this.m_iGapRenderingIndex;

            // The copy is attached to this break's parent, not to this break.
            copy.SetSubNodeOwners(((IChartNodeInt)this).Parent);
            return copy;
        }
        // true, if there are common coordinates
        /// <summary>
        /// Ckecks if this and excludeRange are overlapping.
        /// </summary>
        /// <param name="excludeRange">Exclude range.</param>
        /// <returns>True, if overlap, false otherwise.</returns>
        public bool Overlap(ScaleBreak excludeRange)
        {
            // Ranges that share an endpoint count as overlapping, for example 0 to 5 and 5 to 10.
            return !(this.m_dEnd < excludeRange.m_dBegin) && !(excludeRange.m_dEnd < this.m_dBegin);
        }
        // true if current range is fully enclosed in passed range
        internal bool Inside(double start, double end)
        {
            // Both ends are inclusive, so a break equal to the range fits.
            return (start <= this.m_dBegin) && (this.m_dEnd <= end);
        }

        /// <summary>
        /// Part of the pixel gap from value up to End. Example for a linear scale: Begin 0, End 10,
        /// Gap 10, value 4 gives (10 - 4) / 10 * 10 = 6. Outside the break, or when the parent is
        /// not an AxisX, the result is 0.
        /// </summary>
        internal float __GetBeginGap(double value, out bool atBegin)
        {
            atBegin = false;

            if (this.m_owner is AxisX)
            {
                AxisX parent = this.m_owner as AxisX;
                if (this.m_dBegin <= value && value <= this.m_dEnd)
                {
                    // At exactly Begin the whole gap applies, and atBegin tells the caller so.
                    if (value == this.m_dBegin)
                    {
                        atBegin = true;
                        return (float)m_dGap;
                    }

                    // begin to middle
                    if (parent.m_scaleType == ScaleType.Linear)
                    {
                        return (float)((this.m_dEnd - value) / this.m_dRange * m_dGap);
                    }
                    else
                    {
                        // On a logarithmic scale the fraction is measured in log space; Math.Log
                        // returns NaN for values of 0 or less.
                        double start = Math.Log(this.m_dBegin, parent.m_dLogBase);
                        double end = Math.Log(this.m_dEnd, parent.m_dLogBase);
                        double v = Math.Log(value, parent.m_dLogBase);
                        return (float)((end - v) / (end - start) * m_dGap);
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Complement of __GetBeginGap: with the same example, value 4 gives 10 - 6 = 4. At exactly
        /// End it returns the whole gap and sets atEnd.
        /// </summary>
        internal float __GetEndGap(double value, out bool atEnd)
        {
            atEnd = false;

            if (this.m_owner is AxisX)
            {
                AxisX parent = this.m_owner as AxisX;
                if (this.m_dBegin <= value && value <= this.m_dEnd)
                {
                    if (value == this.m_dEnd)
                    {
                        atEnd = true;
                        return (float)m_dGap;
                    }

                    // middle to end
                    if (parent.m_scaleType == ScaleType.Linear)
                    {
                        return (float)(m_dGap - (this.m_dEnd - value) / this.m_dRange * m_dGap);
                    }
                    else
                    {
                        double start = Math.Log(this.m_dBegin, parent.m_dLogBase);
                        double end = Math.Log(this.m_dEnd, parent.m_dLogBase);
                        double v = Math.Log(value, parent.m_dLogBase);
                        return (float)(m_dGap - (end - v) / (end - start) * m_dGap);
                    }
                }
            }
            return 0;
        }

        internal bool __IsSame(ScaleBreak range)
        {
            return this.m_dBegin == range.m_dBegin && this.m_dEnd == range.m_dEnd;
        }

        /// <summary>
        /// ScaleBreaks are sortable . Scalebreak with lower value is smaller (considered to be before) in sorted Axis.ScaleBreaks collection.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public int CompareTo(ScaleBreak other)
        {
            // Orders by Begin, then by End. Equal Begin and End compare as 0, which matches
            // __IsSame.
            if (this.m_dBegin < other.m_dBegin || (this.m_dBegin == other.m_dBegin && this.m_dEnd < other.m_dEnd))
            {
                return -1;
            }  
            else 
            {
                if (this.m_dBegin == other.m_dBegin && this.m_dEnd == other.m_dEnd)
                {
                    return 0;
                }
                else
                {
                    return 1;  
                }
            }
        }
        /// <summary>
        /// ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "";
        }
        #region proeprties
        /// <summary>
        /// Range begin value.
        /// </summary>
        [DescriptionAttribute("Range begin value.")]
        public double Begin
        {
            get
            {
                return this.m_dBegin;
            }
            set
            {
                if (value != this.m_dBegin)
                {
                    this.m_dBegin = value;
                   // Keeps the cached range in step so gap interpolation uses the new width.
                   m_dRange = this.m_dEnd - this.m_dBegin;
                    // Flag 128 is sent for value and gap changes; Style, LineStyle and Fill
                    // changes send 0.
                    InvalidateChart(128u);
                }
            }
        }

        /// <summary>
        /// Range end value.
        /// </summary>
        [DescriptionAttribute("Range end value.")]
        public double End
        {
            get
            {
                return this.m_dEnd;
            }
            set
            {
                if (value != this.m_dEnd)
                {
                    this.m_dEnd = value;
                    m_dRange = this.m_dEnd - this.m_dBegin;
                    InvalidateChart(128u);
                }
            }
        }

        /// <summary>
        /// Enabled.
        /// </summary>
        [DescriptionAttribute("Enabled.")]
        public bool Enabled
        {
            get
            {
                return this.m_bEnabled;
            }
            set
            {
                if (value != this.m_bEnabled)
                {
                    this.m_bEnabled = value;
                    InvalidateChart(128u);
                }
            }
        }

        /// <summary>
        /// Gap of range in pixels.
        /// </summary>
        [DescriptionAttribute("Gap of range in pixels.")]
        public double Gap
        {
            get
            {
                return this.m_dGap;
            }
            set
            {
                double old = this.m_dGap;

                // Values below 1 are raised to 1, for example 0.5 becomes 1. Notifies only when
                // the stored value actually changes.
                if (1 <= value)
                {
                    this.m_dGap = value;
                }
                else
                {
                    this.m_dGap = 1;
                }

                if (this.m_dGap != old)
                {
                    InvalidateChart(128u);
                }
            }
        }

        /// <summary>
        /// Gap style.
        /// </summary>
        [DescriptionAttribute("Gap style.")]
        public AxisRangeGapStyle Style
        {
            get
            {
                return this.m_style;
            }
            set
            {
                if (value != this.m_style)
                {
                    this.m_style = value;
                    InvalidateChart(0u);
                }
            }
        }

        /// <summary>
        /// Gap line style, if style is diagonal line.
        /// </summary>
        [DescriptionAttribute("Gap line style, if style is diagonal line.")]
        public LineStyle LineStyle
        {
            get
            {
                return this.m_lineStyle;
            }
            set
            {
                // Compares references, so assigning the same instance again does nothing; a
                // different instance disposes the current one.
                if (value != this.m_lineStyle)
                {
                    this.__SetLinestyle(value);
                    InvalidateChart(0u);
                }
            }
        }

        /// <summary>
        /// Gap Fill. Applicable if Style is set to Fill.
        /// </summary>
        [DescriptionAttribute("Gap Fill. Applicable if Style is set to Fill.")]
        public Fill Fill
        {
            get
            {
                return this.m_fill;
            }
            set
            {
                if (value != this.m_fill)
                {
                    this.__SetFill(value);
                    InvalidateChart(0u);
                }
            }
        }
        /// <summary>
        /// Gap of lines in pixels. Applied, if fill style is line.
        /// </summary>
        [DescriptionAttribute("Gap of lines in pixels. Applied, if fill style is line.")]
        public double DiagonalLineSpacing
        {
            get
            {
                return this.m_dDiagonalLineSpacing;
            }
            set
            {
                double old = this.m_dDiagonalLineSpacing;

                // Spacing is kept at 1 or more, for example 0 becomes 1.
                if (1 <= value)
                {
                    this.m_dDiagonalLineSpacing = value;
                }
                else
                {
                    this.m_dDiagonalLineSpacing = 1;
                }

                if (this.m_dDiagonalLineSpacing != old)
                {
                    InvalidateChart(128u);
                }
            }
        }
        #endregion
    }
}

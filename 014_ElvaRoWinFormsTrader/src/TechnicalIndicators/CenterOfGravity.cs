/*
 * Computes a Center of Gravity line and a signal line derived from it, and draws both as
 * PointLineSeries on the indicator's own Y-axis segment, each with a last-value label.
 * AttachToChart takes the chart's X axis and builds the series and labels. CalculateIndicator
 * chooses the input (another indicator's output, an OHLC field, or the passed values), runs the
 * calculation and records how many inputs produced no output. UpdateValuesToSeries then uses that
 * lag to place points on X, notifies the chart's indicators and refits the Y axis. The settings
 * setters store their value, and once the series exist they restyle them or request a data or
 * appearance update.
 */
using System;
using System.Drawing;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;
 
namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// Class for the Center of Gravity indicator.
    /// </summary>
    public class CenterOfGravity : SegmentIndicator
    {
        /// <summary>
        /// The COG and signal lines; both stay null until SetupView runs, which is why the setters
        /// test them.
        /// </summary>
        internal ElvaRo.WinForms.Charting.SeriesXY.PointLineSeries m_cog_series;
        internal ElvaRo.WinForms.Charting.SeriesXY.PointLineSeries m_signal_series;
 
        private const string Tag_cog = "COG";
        const int SETTING_DEFAULT_PERIOD_COUNT = 10;
        const int SETTING_DEFAULT_SIGNAL_PERIOD_COUNT = 3;
        const double SETTING_DEFAULT_LINE_WIDTH = 2.0;
        const bool SETTING_DEFAULT_SHOW_SIGNAL_LINE = true;
 
        internal ValueLabel m_cog;
        internal ValueLabel m_signal;
        internal ElvaRo.WinForms.Charting.Axes.AxisX m_xAxis;
        /// <summary>
        /// Number of leading inputs without a COG value, set by CalculateIndicator. It shifts X
        /// positions in UpdateValuesToSeries and feeds GetBufferSize.
        /// </summary>
        internal int m_totalLag;
        internal int m_periodCount = SETTING_DEFAULT_PERIOD_COUNT;
        internal int m_signalPeriodCount = SETTING_DEFAULT_SIGNAL_PERIOD_COUNT;
        internal System.Drawing.Color m_lineColor = Definitions.AppearanceSettings.IndicatorCyan;
        internal System.Drawing.Color m_signalLineColor = Definitions.AppearanceSettings.IndicatorSignalLight;
        internal double m_lineWidth = SETTING_DEFAULT_LINE_WIDTH;
        internal bool m_showSignalLine = SETTING_DEFAULT_SHOW_SIGNAL_LINE;
        /// <summary>
        /// Defaults to true; the value is stored here and pushed to both series and both labels.
        /// </summary>
        internal bool m_limitYToStackSegment = true;
        /// <summary>
        /// Constructor for CenterOfGravity.
        /// </summary>
        public CenterOfGravity() : base(null, null)
        {
            // Setting the colors through the properties here only stores them, because the series
            // do not exist yet.
            Title = "Center of Gravity";
            LineColor = Definitions.AppearanceSettings.IndicatorCyan;
            SignalLineColor = Definitions.AppearanceSettings.IndicatorSignalLight;
        }
 
        void SetupView()
        {
            m_cog_series = new ElvaRo.WinForms.Charting.SeriesXY.PointLineSeries(this._view, this.m_xAxis, this._segmentYAxis);
            m_cog_series.LineStyle.Width = this.LineWidth;
            m_cog_series.Title.Text = this.Title;
            m_cog_series.Tag = this;
            this._view.PointLineSeries.Add(m_cog_series);
 
            m_signal_series = new ElvaRo.WinForms.Charting.SeriesXY.PointLineSeries(this._view, this.m_xAxis, this._segmentYAxis);
            m_signal_series.LineStyle.Width = this.LineWidth;
            m_signal_series.Title.Text = "Signal Line";
            m_signal_series.Tag = this;
            this._view.PointLineSeries.Add(m_signal_series);
            // Both series share one clipping setting.
            m_cog_series.LimitYToStackSegment = m_signal_series.LimitYToStackSegment = this.LimitYToStackSegment;
 
            ChartRoutines.UpdateLineAndPointStyle(m_cog_series, this.LineWidth, this.LineColor);
            ChartRoutines.UpdateLineAndPointStyle(m_signal_series, this.LineWidth, Definitions.AppearanceSettings.MovingAverageBlendColor);
            // The segment axis starts at 0 to 100, and FitSegmentYAxis refits it after each plot.
            _segmentYAxis.SetRange(0, 100);
            this._segmentYAxis.Title.Text = this.Title;
 
            this.m_cog = new ValueLabel(this._owner, this.m_xAxis, this._segmentYAxis);
            this.m_cog.SetValueLabelColor(this.LineColor);
            this.m_cog.SetVisibilityOfYOutofBoundsValue(this.LimitYToStackSegment);
            this._owner._indicatorPanes.Add(this.m_cog);
            this.m_signal = new ValueLabel(this._owner, this.m_xAxis, this._segmentYAxis);
            this.m_signal.SetValueLabelColor(this.SignalLineColor);
            this.m_signal.SetVisibilityOfYOutofBoundsValue(this.LimitYToStackSegment);
            this._owner._indicatorPanes.Add(this.m_signal);
            // Marks the series and labels as built.
            _objectsConstructed = true;
        }
 
        internal override void AttachToChart(TradingChart owner)
        {
            base.AttachToChart(owner);
            // The chart's shared X axis is captured before SetupView, which creates both series on
            // it.
            this.m_xAxis = this._owner._xAxis;
            SetupView();
        }
 
        internal override void RemoveIndicator()
        {
            // Each series is removed from the view before it is disposed, then both labels are
            // disposed, then the base removal runs.
            this._view.PointLineSeries.Remove(m_cog_series);
            m_cog_series.Dispose();
            this._view.PointLineSeries.Remove(m_signal_series);
            m_signal_series.Dispose();
            this.m_cog.Dispose();
            this.m_signal.Dispose();
            base.RemoveIndicator();
        }
 
        internal override string GetCursorTitle(ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY s)
        {
            // Cursor readouts name the signal series separately; any other series gets the
            // indicator title.
            if (s == m_signal_series) return "Signal Line";
            return this.Title;
        }
 
        internal override int GetBufferSize(ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY s = null)
        {
            // The signal line starts later by the signal period minus one: with m_totalLag 9 and
            // SignalPeriodCount 3, it lags 11 points.
            if (s == m_signal_series)
                return m_totalLag + this.m_signalPeriodCount - 1;
            return m_totalLag;
        }
 
        /// <summary>
        /// Method returns the values of this indicator. 
        /// </summary>
        /// <returns>Return double[][] { COG value, signal line value }. All values are in chronological order.</returns>
        public override double[][] GetIndicatorValues()
        {
            // Index 0 is the COG line and 1 the signal line; a dependent indicator's _sourceIndex
            // picks from this order.
            return new double[][] { m_cog_series.GetYValues(), m_signal_series.GetYValues() };
        }
 
        internal void CalculateIndicator(double[] timeStamps, out double[] returnTimeStamps, out double[] cog)
        {
            // valueCount comes from the passed array before timeStamps may be replaced by source
            // values, and the lag below is measured against it.
            int valueCount = timeStamps.Length;
            _offset = 0;
            if (_sourceIndicator != null)
            {
                double[][] indicator = _sourceIndicator.GetIndicatorValues();
                // An out-of-range index falls back to the first array: with two arrays, index 2
                // gives 3 > 2, so the COG values are used.
                if (_sourceIndex < 0 || _sourceIndex + 1 > indicator.Length)
                    _sourceIndex = 0;
                timeStamps = indicator[_sourceIndex];
                // The source's offset is inherited so X positions line up with its points.
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField != null)
            {
                OhlcData[] currentData = _owner.GetCurrentData();
                // A field that matches none of these cases leaves the passed values in place.
                switch (_sourceField)
                {
                    case OhlcField.Open: timeStamps = OhlcDataRoutines.GetOpenValuesFromOhlcData(currentData); break;
                    case OhlcField.High: timeStamps = OhlcDataRoutines.GetHighValuesFromOhlcData(currentData); break;
                    case OhlcField.Low: timeStamps = OhlcDataRoutines.GetLowValuesFromOhlcData(currentData); break;
                    case OhlcField.Close: timeStamps = OhlcDataRoutines.GetCloseValuesFromOhlcData(currentData); break;
                    case OhlcField.Volume: timeStamps = OhlcDataRoutines.GetVolumeValuesFromOhlcData(currentData); break;
                    case OhlcField.OpenInterest: timeStamps = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(currentData); break;
                }
            }
 
            TechnicalAnalysisRoutines.CalculateCenterOfGravity(timeStamps, this.PeriodCount, this.SignalPeriodCount, out returnTimeStamps, out cog);
            // For example, 100 inputs yielding 91 COG values give m_totalLag 9; with no result,
            // the lag resets to 0.
            if (returnTimeStamps != null)
                m_totalLag = valueCount - returnTimeStamps.Length;
            else
                m_totalLag = 0;
        }
 
        internal void UpdateValuesToSeries(double[] returnTimeStamps, double[] cog, double[] signalLine)
        {
            this.m_cog_series.Clear();
            this.m_signal_series.Clear();
            // All three arrays must be non-null to plot, and returnTimeStamps must reach index
            // cog.Length - 1 + m_totalLag + _offset.
            if (returnTimeStamps != null && cog != null && signalLine != null)
            {
                double[] x = new double[cog.Length];
                for (int vv = 0; vv < cog.Length; vv++)
                {
                    // Each COG value sits m_totalLag + _offset bars after its own index, so with a
                    // lag of 9 and an offset of 0, value 0 lands at returnTimeStamps[9].
                    x[vv] = returnTimeStamps[vv + m_totalLag + _offset];
                }
                m_cog_series.AddPoints(x, cog, false);
                if (signalLine != null)
                {
                    // The signal line is shorter by SignalPeriodCount - 1 points and takes the X
                    // values from that point on. For example, 50 COG points with a period of 3
                    // give 48 signal points starting at x[2]; signalLine must have exactly that
                    // length.
                    double[] signalX = new double[x.Length - this.SignalPeriodCount + 1];
                    Array.Copy(x, this.SignalPeriodCount - 1, signalX, 0, signalX.Length);
                    m_signal_series.AddPoints(signalX, signalLine, false);
                    m_signal.SetValueLabelPositionAndText(signalLine[signalLine.Length - 1]);
                }
                else
                {
                    m_signal.SetValueLabelPositionAndText(Double.MaxValue);
                }
                // Each label shows the final value of its line.
                m_cog.SetValueLabelPositionAndText(cog[cog.Length - 1]);
            }
            else
            {
                // Without a result, both labels get Double.MaxValue in place of a value.
                this.m_cog.SetValueLabelPositionAndText(Double.MaxValue);
                this.m_signal.SetValueLabelPositionAndText(Double.MaxValue);
            }
            // Every indicator on the chart receives OnSourceUpdated with this one, after both
            // series are refilled.
            foreach (Indicator ind in _owner.Indicators)
            {
                ind.OnSourceUpdated(this);
            }
            // Refits the segment axis to the newly plotted values.
            FitSegmentYAxis();
        }
 
        internal override void ApplyValueLabelStyle(ValueLabelType labelType)
        {
            // Both labels take the same type.
            this.m_cog.SetValueLabelType(labelType);
            this.m_signal.SetValueLabelType(labelType);
        }
 
        #region Indicator settings
        /// <summary>
        /// The number of time periods used to calculate Center of Gravity, set to 10 periods by default.
        /// </summary>
        [System.ComponentModel.Description("The number of time periods used to calculate Center of Gravity, set to 10 periods by default.")]
        [System.ComponentModel.DefaultValue(typeof(int), "10")]
        public int PeriodCount
        {
            get { return m_periodCount; }
            set
            {
                // Values below 1 become 1, so 0 is stored as 1; a change requests a data update
                // directly, without ApplyIfConstructed.
                if (value < 1) value = 1;
                m_periodCount = value;
                if (m_cog_series != null) Update(IndicatorUpdateFlags.Data);
            }
        }
 
        /// <summary>
        /// The number of time periods used to calculate the signal line, set to 3 periods by default.
        /// </summary>
        [System.ComponentModel.Description("The number of time periods used to calculate the signal line, set to 3 periods by default.")]
        [System.ComponentModel.DefaultValue(typeof(int), "3")]
        public int SignalPeriodCount
        {
            get { return m_signalPeriodCount; }
            set
            {
                // Same clamp as PeriodCount. This period also sets the signal line's length and X
                // start in UpdateValuesToSeries, and its buffer size.
                if (value < 1) value = 1;
                m_signalPeriodCount = value;
                if (m_cog_series != null && m_signal_series != null) Update(IndicatorUpdateFlags.Data);
            }
        }
 
        /// <summary>
        /// Gets or sets the color of the Center of Gravity line.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the color of the Center of Gravity line.")]
        public System.Drawing.Color LineColor
        {
            get { return m_lineColor; }
            set
            {
                m_lineColor = value;
                // Before the series exist, the color is only stored; SetupView reads it when it
                // builds them.
                if (m_cog_series != null)
                {
                    ApplyIfConstructed(delegate
                    {
                        ChartRoutines.UpdateLineAndPointStyle(m_cog_series, LineWidth, m_lineColor);
                        m_cog.SetValueLabelColor(m_lineColor);
                        Update(IndicatorUpdateFlags.Appearance);
                    }
                        );
                }
            }
        }
 
        /// <summary>
        /// Gets or sets the color of the signal line.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the color of the signal line.")]
        public System.Drawing.Color SignalLineColor
        {
            get { return m_signalLineColor; }
            set
            {
                m_signalLineColor = value;
                if (m_signal_series != null)
                {
                    ApplyIfConstructed(delegate
                    {
                        // Restyles the signal series with the current width and the new color, and
                        // recolors its label.
                        ChartRoutines.UpdateLineAndPointStyle(m_signal_series, LineWidth, m_signalLineColor);
                        m_signal.SetValueLabelColor(m_signalLineColor);
                        Update(IndicatorUpdateFlags.Appearance);
                    }
                        );
                }
            }
        }
 
        /// <summary>
        /// Gets or sets the width of the indicator lines.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the width of the indicator lines.")]
        [System.ComponentModel.DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get { return m_lineWidth; }
            set
            {
                m_lineWidth = value;
                if (m_cog_series != null && m_signal_series != null)
                {
                    ApplyIfConstructed(delegate
                    {
                        // The width applies to both lines, and each line keeps its own color.
                        ChartRoutines.UpdateLineAndPointStyle(m_cog_series, m_lineWidth, m_lineColor);
                        ChartRoutines.UpdateLineAndPointStyle(m_signal_series, m_lineWidth, m_signalLineColor);
                        Update(IndicatorUpdateFlags.Appearance);
                    }
                        );
                }
            }
        }
 
        /// <summary>
        /// Show signal line (SMA) based on the Center of Gravity line.
        /// </summary>
        [System.ComponentModel.Description("Show signal line (SMA) based on the Center of Gravity line.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool ShowSignalLine
        {
            get { return m_showSignalLine; }
            set
            {
                m_showSignalLine = value;
                if (m_cog_series != null && m_signal_series != null)
                {
                    ApplyIfConstructed(delegate
                    {
                        // Hides or shows the signal series and its label together; only an
                        // appearance update is requested.
                        m_signal_series.Visible = m_showSignalLine;
                        m_signal.SetVisibility(m_showSignalLine);
                        Update(IndicatorUpdateFlags.Appearance);
                    }
                        );
                }
            }
        }
 
        /// <summary>
        /// Indicator is clipped outside the segment it belongs to.
        /// </summary>
        [System.ComponentModel.Description("Indicator is clipped outside the segment it belongs to.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return this.m_limitYToStackSegment; }
            set
            {
                m_limitYToStackSegment = value;
                // The clipping value is pushed to both series, and both labels get the same
                // out-of-bounds visibility setting.
                if (this.m_cog_series != null)
                {
                    ApplyIfConstructed(delegate
                    {
                        this.m_cog_series.LimitYToStackSegment = this.m_limitYToStackSegment;
                        this.m_signal_series.LimitYToStackSegment = this.m_limitYToStackSegment;
                        this.m_cog.SetVisibilityOfYOutofBoundsValue(this.m_limitYToStackSegment);
                        this.m_signal.SetVisibilityOfYOutofBoundsValue(this.m_limitYToStackSegment);
                        Update(IndicatorUpdateFlags.Appearance);
                    }
                        );
                }
            }
        }
        #endregion
    }
}

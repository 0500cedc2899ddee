/*
 * Draws the Williams %R oscillator as a line series in its own chart segment, on a Y axis fixed to
 * -100 to 0, with custom ticks marking the overbought and oversold levels. The chart objects are
 * built only when CompleteWithChart runs. Until then the series field is null, and several
 * property callbacks return early. CalculateIndicatorValues picks the input, runs the calculation
 * and records how many leading points have no result. UpdateIndicator uses that offset to line the
 * results up with the X values, then refreshes the value label and signals every indicator on the
 * chart that the data changed.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// Each dependency property below pushes its change into the chart objects through a callback.
    /// Changes to the look run inside Begin_InternalChange and end with an Appearance update, while
    /// a period change asks for a Data update.
    /// </summary>
    public class WilliamsPercentRange : SegmentIndicator
    {
        /// <summary>
        /// The number of time periods in the William %R calculation, set to 14 periods by default.
        /// </summary>
        [Description("The number of time periods in the William %R calculation, set to 14 periods by default.")]
        [DefaultValue(typeof(int), "14")]
        public int PeriodCount
        {
            get { return (int)GetValue(PeriodCountProperty); }
            set { SetValue(PeriodCountProperty, value); }
        }
        public static readonly DependencyProperty PeriodCountProperty = DependencyProperty.Register(
            "Period Count", typeof(int), typeof(WilliamsPercentRange), new PropertyMetadata(14,
                (sender, e) =>
                {
                    WilliamsPercentRange stochastic = (WilliamsPercentRange)sender;
                    // Before the chart objects exist there is nothing to recalculate, so the new
                    // period is only stored.
                    if (stochastic._indicator == null)
                        return;
                    // Values below 1 are replaced with 1. That assignment runs this callback again
                    // with the clamped value, so setting 0 re-enters with 1 and requests a data
                    // update there, then requests another when the outer call continues.
                    if ((int)e.NewValue < 1)
                        stochastic.PeriodCount = 1;
                    stochastic.Update(IndicatorUpdateFlags.Data);
                }));

        /// <summary>
        /// Overbought range. Values above this are considered overbought. Default value is -20.
        /// </summary>
        [Description("Overbought range. Values above this are considered overbought. Default value is -20.")]
        [DefaultValue(typeof(double), "-20")]
        public double OverboughtRange
        {
            get { return (double)GetValue(OverboughtRangeProperty); }
            set { SetValue(OverboughtRangeProperty, value); }
        }
        public static readonly DependencyProperty OverboughtRangeProperty = DependencyProperty.Register(
            "Overbought Range", typeof(double), typeof(WilliamsPercentRange), new PropertyMetadata(-20.0,
                (sender, e) =>
                {
                    WilliamsPercentRange stochastic = (WilliamsPercentRange)sender;
                    // The level exists only as a custom tick on the Y axis, so the whole tick set
                    // is rebuilt with the new value and the line series is left untouched.
                    stochastic.Begin_InternalChange(() =>
                    {
                        stochastic.UpdateCustomTicks();
                        stochastic.Update(IndicatorUpdateFlags.Appearance);
                    });
                }));

        /// <summary>
        /// Oversold range. Values below this are considered oversold. Default value is -80.
        /// </summary>
        [Description("Oversold range. Values below this are considered oversold. Default value is -80.")]
        [DefaultValue(typeof(double), "-80")]
        public double OversoldRange
        {
            get { return (double)GetValue(OversoldRangeProperty); }
            set { SetValue(OversoldRangeProperty, value); }
        }
        public static readonly DependencyProperty OversoldRangeProperty = DependencyProperty.Register(
            "Oversold Range", typeof(double), typeof(WilliamsPercentRange), new PropertyMetadata(-80.0,
                (sender, e) =>
                {
                    WilliamsPercentRange WilliamsPercentR = (WilliamsPercentRange)sender;
                    // Same rebuild as for the overbought level, with the oversold tick placed at
                    // the new value.
                    WilliamsPercentR.Begin_InternalChange(() =>
                    {
                        WilliamsPercentR.UpdateCustomTicks();
                        WilliamsPercentR.Update(IndicatorUpdateFlags.Appearance);
                    });
                }));


        /// <summary>
        /// Gets or sets the color of the indicator line.
        /// </summary>
        [Description("Gets or sets the color of the indicator line.")]
        public System.Windows.Media.Color LineColor
        {
            get { return (System.Windows.Media.Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register(
            "Line Color", typeof(System.Windows.Media.Color), typeof(WilliamsPercentRange), new PropertyMetadata(Definitions.AppearanceSettings.IndicatorCyan,
                (sender, e) =>
                {
                    WilliamsPercentRange williamsPercentR = (WilliamsPercentRange)sender;
                    if (williamsPercentR._indicator == null)
                        return;
                    williamsPercentR.Begin_InternalChange(() =>
                    {
                        // The series and the value label both take the new color, so the label
                        // matches the line. The current width is kept.
                        Routines.ChartRoutines.UpdateLineAndPointStyle(williamsPercentR._indicator
                            , williamsPercentR.LineWidth, (System.Windows.Media.Color)e.NewValue);
                        williamsPercentR._valueLabel.SetValueLabelStyle((System.Windows.Media.Color)e.NewValue);
                        williamsPercentR.Update(IndicatorUpdateFlags.Appearance);
                    });
                }));

        /// <summary>
        /// Gets or sets the color of the overbought limit.
        /// </summary>
        [Description("Gets or sets the color of the overbought limit.")]
        public System.Windows.Media.Color OverboughtColor
        {
            get { return (System.Windows.Media.Color)GetValue(OverboughtColorProperty); }
            set { SetValue(OverboughtColorProperty, value); }
        }
        public static readonly DependencyProperty OverboughtColorProperty = DependencyProperty.Register(
            "Overbought Color", typeof(Color), typeof(WilliamsPercentRange), new PropertyMetadata(Definitions.AppearanceSettings.RsiHighColor,
                (sender, e) =>
                {
                    WilliamsPercentRange stochastic = (WilliamsPercentRange)sender;
                    // The limit colors only affect the tick marks, so a color change also goes
                    // through a full tick rebuild.
                    stochastic.Begin_InternalChange(() =>
                    {
                        stochastic.UpdateCustomTicks();
                        stochastic.Update(IndicatorUpdateFlags.Appearance);
                    });
                }));

        /// <summary>
        /// Gets or sets the color of the oversold limit.
        /// </summary>
        [Description("Gets or sets the color of the oversold limit.")]
        public System.Windows.Media.Color OversoldColor
        {
            get { return (System.Windows.Media.Color)GetValue(OversoldColorProperty); }
            set { SetValue(OversoldColorProperty, value); }
        }
        public static readonly DependencyProperty OversoldColorProperty = DependencyProperty.Register(
            "Oversold Color", typeof(System.Windows.Media.Color), typeof(WilliamsPercentRange), new PropertyMetadata(Definitions.AppearanceSettings.RsiLowColor,
                (sender, e) =>
                {
                    WilliamsPercentRange stochastic = (WilliamsPercentRange)sender;
                    stochastic.Begin_InternalChange(() =>
                    {
                        stochastic.UpdateCustomTicks();
                        stochastic.Update(IndicatorUpdateFlags.Appearance);
                    });
                }));

        /// <summary>
        /// Gets or sets the width of the indicator line.
        /// </summary>
        [Description("Gets or sets the width of the indicator line.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register(
            "Line Width", typeof(double), typeof(WilliamsPercentRange), new PropertyMetadata(2.0,
                (sender, e) =>
                {
                    WilliamsPercentRange williamsPercentR = (WilliamsPercentRange)sender;
                    if (williamsPercentR._indicator == null)
                        return;
                    williamsPercentR.Begin_InternalChange(() =>
                    {
                        // The width comes from the event arguments and is paired with the current
                        // line color.
                        Routines.ChartRoutines.UpdateLineAndPointStyle(williamsPercentR._indicator
                            , (double)e.NewValue, williamsPercentR.LineColor);
                        williamsPercentR.Update(IndicatorUpdateFlags.Appearance);
                    });
                }));

        /// <summary>
        /// Indicator is clipped outside the segment it belongs to.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register(
            "Limit Y To Stack Segment", typeof(bool), typeof(WilliamsPercentRange), new PropertyMetadata(true,
                (sender, e) =>
                {
                    WilliamsPercentRange williamsPercentR = (WilliamsPercentRange)sender;
                    if (williamsPercentR._indicator == null)
                        return;
                    williamsPercentR.Begin_InternalChange(() =>
                    {
                        // While clipping to the segment is on, the value label is hidden as well.
                        // Turning clipping off shows the label again.
                        williamsPercentR._indicator.LimitYToStackSegment = (bool)e.NewValue;
                        williamsPercentR._valueLabel.SetHidden((bool)e.NewValue);
                        williamsPercentR.Update(IndicatorUpdateFlags.Appearance);
                    });
                }));

        private const string _defaultTitle = "Williams %R";

        /// <summary>
        /// Stays null until InitializeChart runs. The property callbacks test it to tell whether
        /// the chart objects exist yet.
        /// </summary>
        internal PointLineSeries _indicator;
        internal AxisX _axisX;
        internal ValueLabelLine _valueLabel;
        /// <summary>
        /// Count of leading input points that got no calculated value. CalculateIndicatorValues
        /// sets it, and UpdateIndicator and GetFirstPointIndex use it to shift results onto the X
        /// values.
        /// </summary>
        internal int _startOffset;

        /// <summary>
        /// Passes null for both base constructor arguments. The chart, axes and series are attached
        /// later through CompleteWithChart.
        /// </summary>
        public WilliamsPercentRange()
            : base(null, null)
        {
            Title = "Williams %R";
            LineColor = Definitions.AppearanceSettings.IndicatorCyan;
            OverboughtColor = Definitions.AppearanceSettings.RsiHighColor;
            OversoldColor = Definitions.AppearanceSettings.RsiLowColor;
        }

        private void InitializeChart()
        {
            // The series is built on the main X axis and this indicator's segment Y axis. Its Tag
            // holds this indicator, which links the drawn series back to its owner.
            _indicator = new PointLineSeries(OwnerView, _axisX, yAxisSeg);
            _indicator.LineStyle.Width = LineWidth;
            _indicator.Title.Text = Title;
            _indicator.Tag = this;
            OwnerView.PointLineSeries.Add(_indicator);
            _indicator.LimitYToStackSegment = LimitYToStackSegment;
            Routines.ChartRoutines.UpdateLineAndPointStyle(_indicator, LineWidth, LineColor);

            // The axis range is fixed to -100..0 rather than fitted to the data. UpdateIndicator
            // reapplies the same range after each data update.
            yAxisSeg.SetRange(-100, 0);
            yAxisSeg.Title.Text = Title;
            yAxisSeg.CustomTicksEnabled = true;
            // The value label shares the same two axes and is registered with the chart's
            // volumeGridLines. It starts hidden while LimitYToStackSegment is true, matching the
            // property callback.
            _valueLabel = new ValueLabelLine(OwnerChart, _axisX, yAxisSeg);
            _valueLabel.SetValueLabelStyle(LineColor);
            _valueLabel.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(_valueLabel);

            // Ticks are drawn here so the levels show before any data arrives. Later level or
            // color changes rebuild them.
            UpdateCustomTicks();

            // Set last, after the series, axis and label are all in place.
            IsInitialized = true;
        }

        internal void UpdateCustomTicks()
        {
            // Existing ticks are disposed and removed first, so repeated calls replace the set
            // instead of stacking duplicates.
            ChartRoutines.DisposeAllAndClear(yAxisSeg.CustomTicks);
            // Tick at the top of the fixed range, 0, in the axis' major tick color. Its label is
            // the literal text given here, not a formatted number.
            yAxisSeg.CustomTicks.Add(new CustomAxisTick(yAxisSeg, 0, "F", 8,
                true, yAxisSeg.MajorDivTickStyle.Color, CustomTickStyle.Tick));
            // The level ticks use fixed-point format, so the default -80 shows with two decimals,
            // for example -80.00 under a culture with a period separator. Each level tick takes
            // its matching level color.
            yAxisSeg.CustomTicks.Add(new CustomAxisTick(yAxisSeg, OversoldRange, OversoldRange.ToString("F"), 8, true, OversoldColor, CustomTickStyle.Tick));
            yAxisSeg.CustomTicks.Add(new CustomAxisTick(yAxisSeg, OverboughtRange, OverboughtRange.ToString("F"), 8, true, OverboughtColor, CustomTickStyle.Tick));
            // Tick at the bottom of the fixed range, -100, also in the major tick color.
            yAxisSeg.CustomTicks.Add(new CustomAxisTick(yAxisSeg, -100, "Overbought", 8, true
                , yAxisSeg.MajorDivTickStyle.Color, CustomTickStyle.Tick));
            // Signals the axis that its tick collection changed, so the ticks are redrawn.
            yAxisSeg.InvalidateCustomTicks();
        }

        internal override void CompleteWithChart(TradingChart tradingChart)
        {
            // The base call runs first. Then the X axis must be taken before InitializeChart,
            // because the series and value label are created on it.
            base.CompleteWithChart(tradingChart);
            _axisX = OwnerChart.xAxisMain;
            InitializeChart();
        }

        internal override void OnRemove()
        {
            // Reverses InitializeChart: the series leaves the view's collection and is disposed,
            // the value label is closed, then base cleanup runs. This depends on InitializeChart
            // having run.
            OwnerView.PointLineSeries.Remove(_indicator);
            _indicator.Dispose();
            _valueLabel.Close();
            base.OnRemove();
        }

        internal override string GetSeriesTitle(SeriesBaseXY series)
        {
            return Title;
        }

        /// <summary>
        /// There is only one series, so the same offset is returned whatever series is passed.
        /// </summary>
        internal override int GetFirstPointIndex(SeriesBaseXY series = null)
        {
            return _startOffset;
        }

        public override double[][] GetIndicatorValues()
        {
            // One array: the Y values currently held by the line series.
            return new double[][] { _indicator.GetYValues() };
        }

        internal double[] CalculateIndicatorValues(double[] y, double[] close, double[] high, int pointCount)
        {
            // Defaults to the y values passed in, replaced below by a source indicator's output or
            // an OHLC column when one is configured.
            double[] inputValues = y;
            // Length is taken from y before any replacement, and the start offset is measured
            // against it.
            int length = inputValues.Length;
            // Reset on every call so an offset inherited from an earlier source does not carry
            // over.
            indicatorOffset = 0;
            if (_source != null)
            {
                double[][] res = _source.GetIndicatorValues();
                // An out-of-range index falls back to the first output and is written back to the
                // field. For example, a source returning 2 arrays with _seriesIndex 2 gives 2 + 1
                // > 2, so index 0 is used.
                if (_seriesIndex < 0 || _seriesIndex + 1 > res.Length)
                    _seriesIndex = 0;
                inputValues = res[_seriesIndex];
                // The source's own offset is inherited, so results calculated on another
                // indicator's output still line up with the chart's X values.
                indicatorOffset = _source.indicatorOffset;
            }
            else if (_ohlcField != null)
            {
                // One column of the chart's current OHLC data becomes the input. An unmatched
                // field falls through the default case and leaves y in place.
                OhlcData[] data = OwnerChart.GetCurrentData();
                switch (_ohlcField)
                {
                    case OhlcField.Open:
                        inputValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(data);
                        break;

                    case OhlcField.High:
                        inputValues = OhlcDataRoutines.GetHighValuesFromOhlcData(data);
                        break;

                    case OhlcField.Low:
                        inputValues = OhlcDataRoutines.GetLowValuesFromOhlcData(data);
                        break;

                    case OhlcField.Close:
                        inputValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(data);
                        break;

                    case OhlcField.Volume:
                        inputValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data);
                        break;

                    case OhlcField.OpenInterest:
                        inputValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data);
                        break;

                    default:
                        break;
                }
            }

            // Only the first argument varies with the input choice. The close and high arrays are
            // passed as received.
            double[] res1 = TechnicalAnalysisRoutines.CalculateWilliamsPercentRangeValues(inputValues, close, high, pointCount);
            // Leading points without a result become the start offset. For example, 100 input
            // points and 86 results give an offset of 14. A null result gives 0.
            if (res1 != null)
                _startOffset = length - res1.Length;
            else
                _startOffset = 0;
            return res1;
        }

        internal void UpdateIndicator(double[] xValues, double[] yValues)
        {
            // Old points are cleared first. When either array is null, the series stays empty.
            _indicator.Clear();
            if (xValues != null && yValues != null)
            {
                // Result i is plotted at xValues[i + _startOffset + indicatorOffset]. With offsets
                // 14 and 0, the first result lands on xValues[14], so xValues must reach past the
                // last shifted index.
                double[] x = new double[yValues.Length];
                for (int i = 0; i < yValues.Length; i++)
                    x[i] = xValues[i + _startOffset + indicatorOffset];
                _indicator.AddPoints(x, yValues, false);
                // The value label shows the newest result.
                _valueLabel.SetValue(yValues[yValues.Length - 1]);
            }
            else
            {
                // With no data, the label receives double.MaxValue instead of a result.
                _valueLabel.SetValue(double.MaxValue);
            }

            /* Update each indicator's location. */
            foreach (Indicator i in OwnerChart.Indicators)
                i.SignalDataChange(this);

            // Reapplied after every data update so the axis stays at -100..0.
            yAxisSeg.SetRange(-100, 0);
        }

        internal override void SetValueLabelStyle(ValueLabelType type)
        {
            // Delegates the label type straight to the value label.
            _valueLabel.ConfigValueLabelType(type);
        }
    }
}

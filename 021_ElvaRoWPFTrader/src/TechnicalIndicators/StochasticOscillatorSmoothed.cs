/*
 * Draws a smoothed stochastic oscillator as two lines, %K and its moving average %D, in a chart
 * segment whose value axis is fixed at 0–100, with ticks at 0, the oversold level, the overbought
 * level and 100. Once CompleteWithChart attaches it to a chart, it builds both series and two
 * value labels on the chart's main X axis. InternalCalculateStochasticOscillatorSmoothed picks the
 * input array, runs the calculation and records how many leading bars each output lacks.
 * AddCalculatedValuesToSeries then uses those two offsets to line each point up with its bar.
 * Dependency property callbacks respond to setting changes by recalculating or restyling, and most
 * of them return early until the series exist.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;


namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// A segment indicator drawn in its own stack segment on a fixed 0–100 value axis. Its output
    /// can feed other indicators through GetIndicatorValues.
    /// </summary>
    public class StochasticOscillatorSmoothed : SegmentIndicator
    {
        /// <summary>
        /// The %K series. It is null until CompleteWithChart runs, and the property callbacks test
        /// it to tell whether the indicator is attached yet.
        /// </summary>
        internal PointLineSeries fastOscillatorLine;
        /// <summary>
        /// The %D series, built together with the %K series and tested the same way by the
        /// callbacks.
        /// </summary>
        internal PointLineSeries movingAverageLine;
        /// <summary>
        /// Set from the chart's main X axis in CompleteWithChart, just before both series and both
        /// labels are built on it.
        /// </summary>
        internal AxisX axisX;
        /// <summary>
        /// Value label for the latest %K value. It is hidden while LimitYToStackSegment is true.
        /// </summary>
        internal ValueLabelLine oscillatorPriceAxisLimit;
        /// <summary>
        /// Value label for the latest %D value, with the same hiding rule as the %K label.
        /// </summary>
        internal ValueLabelLine movingAveragePriceAxisLimit;
        /// <summary>
        /// Count of leading input bars that have no %K value, computed as input length minus %K
        /// length.
        /// </summary>
        internal int oscillatorlineXOffset;
        /// <summary>
        /// Count of leading input bars that have no %D value, computed as input length minus %D
        /// length.
        /// </summary>
        internal int movingAveragelineXOffset;

        private const MovingAverageType defaultOscillatorIndicatorMovingAverage = MovingAverageType.SimpleMovingAverage;
        private const MovingAverageType defaultMovingAverageIndicatorMovingAverage = MovingAverageType.SimpleMovingAverage;
        private const string indicatorTitle = "Stochastic Oscillator (%K)";
        private const string maTitle = "Moving Average (%D)";
        
        #region constructor
        /// <summary>
        /// Calculates the Stochastic Oscillator and a Moving Average, using existing historical data.
        /// </summary>
        public StochasticOscillatorSmoothed() : base(null, null)
        {
            // The class name serves as the title. It is also used for the axis title and returned
            // by GetSeriesTitle for every series except %D.
            Title = nameof(StochasticOscillatorSmoothed);
            OscillatorLineColor = Definitions.AppearanceSettings.IndicatorBlue;
            MovingAverageLineColor = Definitions.AppearanceSettings.IndicatorCyan;
            OverboughtColor = Definitions.AppearanceSettings.RsiHighColor;
            OversoldColor = Definitions.AppearanceSettings.RsiLowColor;
        }
        #endregion
        /// <summary>
        /// Builds the %K and %D series and the two value labels on axisX and yAxisSeg. It needs
        /// CompleteWithChart to have set OwnerView, OwnerChart and axisX first, and it sets
        /// IsInitialized last.
        /// </summary>
        private void CreateStochasticOscillatorAndMAIndicatorSeries()
        {
            // Both series are added to OwnerView's collection, and OnRemove takes them out of that
            // same collection again.
            fastOscillatorLine = new PointLineSeries(OwnerView, axisX, yAxisSeg);
            fastOscillatorLine.LineStyle.Width = LineWidth;
            fastOscillatorLine.Title.Text = indicatorTitle;
            // Tagging each series with this indicator links a chart series back to the indicator
            // that owns it.
            fastOscillatorLine.Tag = this;
            OwnerView.PointLineSeries.Add(fastOscillatorLine);
            movingAverageLine = new PointLineSeries(OwnerView, axisX, yAxisSeg);
            movingAverageLine.LineStyle.Width = LineWidth;
            movingAverageLine.Title.Text = maTitle;
            movingAverageLine.Tag = this;
            OwnerView.PointLineSeries.Add(movingAverageLine);
            // A chained assignment, so both series get the current clipping setting from the one
            // dependency property.
            fastOscillatorLine.LimitYToStackSegment = movingAverageLine.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(fastOscillatorLine, LineWidth, OscillatorLineColor);
            ChartRoutines.UpdateLineAndPointStyle(movingAverageLine, LineWidth, MovingAverageLineColor);
            // The stochastic values are plotted on a fixed 0–100 scale, not one fitted to the
            // data. AddCalculatedValuesToSeries applies the same range again after each refill.
            yAxisSeg.SetRange(0, 100);
            yAxisSeg.Title.Text = Title;
            // Turns on the custom ticks that UpdateCustomValueTicks fills in, so the axis shows
            // the 0, oversold, overbought and 100 marks.
            yAxisSeg.CustomTicksEnabled = true;
            oscillatorPriceAxisLimit = new ValueLabelLine(OwnerChart, axisX, yAxisSeg);
            oscillatorPriceAxisLimit.SetValueLabelStyle(OscillatorLineColor);
            // With clipping on (true by default) the label is hidden.
            // LimitYToStackSegmentPropertyChangedCallback keeps this in step later.
            oscillatorPriceAxisLimit.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(oscillatorPriceAxisLimit);
            movingAveragePriceAxisLimit = new ValueLabelLine(OwnerChart, axisX, yAxisSeg);
            movingAveragePriceAxisLimit.SetValueLabelStyle(MovingAverageLineColor);
            movingAveragePriceAxisLimit.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(movingAveragePriceAxisLimit);
            UpdateCustomValueTicks();
            IsInitialized = true;
        }
        /// <summary>
        /// Rebuilds the axis ticks from the current range and color properties. Old ticks are
        /// disposed and cleared first, so calling this again swaps the four ticks rather than
        /// adding more. The range and color callbacks call it for that reason.
        /// </summary>
        internal void UpdateCustomValueTicks()
        {
            ChartRoutines.DisposeAllAndClear(yAxisSeg.CustomTicks);
            yAxisSeg.CustomTicks.Add(new CustomAxisTick(yAxisSeg, 0, "0", 8, true, yAxisSeg.MajorDivTickStyle.Color, CustomTickStyle.Tick));
            // The label is rounded to a whole number, so an OversoldRange of 20.4 shows as "20"
            // while the tick still sits at 20.4.
            yAxisSeg.CustomTicks.Add(new CustomAxisTick(yAxisSeg, OversoldRange, OversoldRange.ToString("0"), 8, true, OversoldColor, CustomTickStyle.Tick));
            yAxisSeg.CustomTicks.Add(new CustomAxisTick(yAxisSeg, OverboughtRange, OverboughtRange.ToString("0"), 8, true, OverboughtColor, CustomTickStyle.Tick));
            yAxisSeg.CustomTicks.Add(new CustomAxisTick(yAxisSeg, 100, "100", 8, true, yAxisSeg.MajorDivTickStyle.Color, CustomTickStyle.Tick));
            yAxisSeg.InvalidateCustomTicks();
        }
        /// <summary>
        /// The base call comes first because the later steps read OwnerChart and OwnerView. axisX
        /// must be set before the series are built, since their constructors take it.
        /// </summary>
        internal override void CompleteWithChart(TradingChart tradingChart)
        {
            base.CompleteWithChart(tradingChart);
            axisX = OwnerChart.xAxisMain;
            CreateStochasticOscillatorAndMAIndicatorSeries();
        }
        /// <summary>
        /// Undoes CompleteWithChart: each series is removed from the view and then disposed, both
        /// value labels are closed, and only then is the base teardown called.
        /// </summary>
        internal override void OnRemove()
        {
            OwnerView.PointLineSeries.Remove(fastOscillatorLine);
            fastOscillatorLine.Dispose();
            OwnerView.PointLineSeries.Remove(movingAverageLine);
            movingAverageLine.Dispose();
            oscillatorPriceAxisLimit.Close();
            movingAveragePriceAxisLimit.Close();
            base.OnRemove();
        }
        /// <summary>
        /// Gives the %D series its own title, and falls back to Title for the %K series or any
        /// other series passed in.
        /// </summary>
        internal override string GetSeriesTitle(SeriesBaseXY series)
        {
            if (series == movingAverageLine)
            {
                return maTitle;
            }
            return Title;
        }
        /// <summary>
        /// Returns the index of the first bar that has a value. With no series given (the default),
        /// the %K offset is used.
        /// </summary>
        internal override int GetFirstPointIndex(SeriesBaseXY series = null)
        {
            if (series == movingAverageLine)
            {
                return movingAveragelineXOffset;
            }
            return oscillatorlineXOffset;
        }
        /// <summary>
        /// Index 0 holds the %K values and index 1 holds the %D values. An indicator using this one
        /// as its _source chooses between them with its _seriesIndex.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            return new double[2][] { fastOscillatorLine.GetYValues(), movingAverageLine.GetYValues() };
        }
        /// <summary>
        /// Gets the input values, runs the smoothed stochastic calculation on them and sets both
        /// line offsets from the result lengths. The input is, in order of precedence: a source
        /// indicator's output, an OHLC field of the chart's current data, or indicatorXValues
        /// itself. Call this before AddCalculatedValuesToSeries, which reads the offsets and
        /// indicatorOffset it sets.
        /// </summary>
        internal void InternalCalculateStochasticOscillatorSmoothed(double[] indicatorXValues, double[] indicatorYValues, double[] indicatorMaYValues, out double[] appliedPriceIndicatorYValues, out double[] appliedPriceIndicatorMAYValues)
        {
            var appliedPriceData = indicatorXValues;
            // The offsets are measured against the X array's length, even when the input values
            // come from a source indicator or an OHLC field.
            int highestPossibleOutputCount = indicatorXValues.Length;
            // Reset to 0 so that a stale shift from an earlier source cannot remain once the
            // source is gone.
            indicatorOffset = 0;
            if (_source != null)
            {
                var indicatorDataPoints = _source.GetIndicatorValues();
                // An index that is out of range falls back to the first output. For example, a
                // source that returns 2 arrays with _seriesIndex 2 fails 2 + 1 > 2, so series 0 is
                // used.
                if ((_seriesIndex < 0) || (_seriesIndex + 1 > indicatorDataPoints.Length))
                { _seriesIndex = 0; }
                appliedPriceData = indicatorDataPoints[_seriesIndex];
                // Takes on the source's own leading gap, so that AddCalculatedValuesToSeries can
                // shift X values past bars the source itself skipped.
                indicatorOffset = _source.indicatorOffset;
            }
            
            else if (_ohlcField != null)
            {
                var currentOhlcData = OwnerChart.GetCurrentData();
                // If the field value matches none of these cases, appliedPriceData stays as
                // indicatorXValues.
                switch (_ohlcField.Value)
                {
                    case OhlcField.Open: appliedPriceData = OhlcDataRoutines.GetOpenValuesFromOhlcData(currentOhlcData); break;
                    case OhlcField.High: appliedPriceData = OhlcDataRoutines.GetHighValuesFromOhlcData(currentOhlcData); break;
                    case OhlcField.Low: appliedPriceData = OhlcDataRoutines.GetLowValuesFromOhlcData(currentOhlcData); break;
                    case OhlcField.Close: appliedPriceData = OhlcDataRoutines.GetCloseValuesFromOhlcData(currentOhlcData); break;
                    case OhlcField.Volume: appliedPriceData = OhlcDataRoutines.GetVolumeValuesFromOhlcData(currentOhlcData); break;
                    case OhlcField.OpenInterest: appliedPriceData = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(currentOhlcData); break;
                }
            }
            // Passes all five settings through. %K and %D come back in the out arrays, and their
            // lengths set the offsets below.
            TechnicalAnalysisRoutines.CalculateStochasticOscillatorSmoothed(appliedPriceData, indicatorYValues, indicatorMaYValues, OscillatorPeriodCount, OscillatorSmoothingPeriods, MovingAveragePeriods, OscillatorMovingAverage, MAMovingAverage, out appliedPriceIndicatorYValues, out appliedPriceIndicatorMAYValues);
            if (appliedPriceIndicatorYValues != null)
            {
                // For example, 100 X values with 86 %K results and 84 %D results give offsets of
                // 14 and 16.
                oscillatorlineXOffset = highestPossibleOutputCount - appliedPriceIndicatorYValues.Length;
                movingAveragelineXOffset = highestPossibleOutputCount - appliedPriceIndicatorMAYValues.Length;
            }
            else
            {
                // With no %K result, both offsets return to 0, so no earlier shift carries over.
                oscillatorlineXOffset = 0;
                movingAveragelineXOffset = 0;
            }
        }
        /// <summary>
        /// Refills both series from the results of InternalCalculateStochasticOscillatorSmoothed,
        /// using the offsets that call set. It then updates the two value labels, signals every
        /// chart indicator, and sets the 0–100 range again.
        /// </summary>
        internal void AddCalculatedValuesToSeries(double[] indicatorXValues, double[] indicatorYValues, double[] indicatorMaYValues)
        {
            // Both series are cleared first, so each call replaces the points and an empty result
            // leaves the lines empty.
            fastOscillatorLine.Clear();
            movingAverageLine.Clear();
            if ((indicatorXValues != null) && (indicatorYValues != null))
            {
                // One X value is made for each %K value, starting at index oscillatorlineXOffset +
                // indicatorOffset in indicatorXValues.
                var offsettedIndicatorXValues = new double[indicatorYValues.Length];

                for (int i = 0; i < indicatorYValues.Length; i++)
                {
                    // Each X value is taken the leading gap and the field inherited from
                    // an applied-price parent, which is 0 when there is none. The first %K value
                    // then lines up with the bar it belongs to.
                    offsettedIndicatorXValues[i] = indicatorXValues[i + oscillatorlineXOffset + indicatorOffset];
                }
                fastOscillatorLine.AddPoints(offsettedIndicatorXValues, indicatorYValues, false);
                if (indicatorMaYValues != null)
                {
                    // The %D X values are the tail of the %K X values, leaving out the difference
                    // between the two offsets. With offsets 14 and 16 and 86 %K points, this gives
                    // 86 - 16 + 14 = 84 values, which matches 84 %D results.
                    var movingAverageOffsetedIndicatorXValues = new double[offsettedIndicatorXValues.Length - movingAveragelineXOffset + oscillatorlineXOffset];
                    // The copy starts at 16 - 14 = 2 within the %K X values, so the first %D point
                    // falls on bar 16 + indicatorOffset.
                    Array.Copy(offsettedIndicatorXValues, movingAveragelineXOffset - oscillatorlineXOffset, movingAverageOffsetedIndicatorXValues, 0, movingAverageOffsetedIndicatorXValues.Length);
                    movingAverageLine.AddPoints(movingAverageOffsetedIndicatorXValues, indicatorMaYValues, false);
                    // The label shows the last %D value, which is the most recent bar.
                    movingAveragePriceAxisLimit.SetValue(indicatorMaYValues[indicatorMaYValues.Length - 1]);
                }
                else
                {
                    // Without %D results, the label is set to double.MaxValue, far outside the
                    // 0–100 axis range, in place of a real value.
                    movingAveragePriceAxisLimit.SetValue(double.MaxValue);
                }
                // The label shows the last %K value.
                oscillatorPriceAxisLimit.SetValue(indicatorYValues[indicatorYValues.Length - 1]);
            }
            else
            {
                // Without X or %K values, both labels are set to double.MaxValue, outside the axis
                // range.
                oscillatorPriceAxisLimit.SetValue(double.MaxValue);
                movingAveragePriceAxisLimit.SetValue(double.MaxValue);
            }
            // Every indicator on the chart is told that this one's data changed, including this
            // indicator itself.
            foreach (var indicator in OwnerChart.Indicators)
            {
                indicator.SignalDataChange(this);
            }
            // The fixed 0–100 range is applied again after the points are added.
            yAxisSeg.SetRange(0, 100);
        }
        /// <summary>
        /// Both value labels are given the same label type.
        /// </summary>
        internal override void SetValueLabelStyle(ValueLabelType labelType)
        {
            oscillatorPriceAxisLimit.ConfigValueLabelType(labelType);
            movingAveragePriceAxisLimit.ConfigValueLabelType(labelType);
        }
        /// <summary>
        /// Gets or sets the period count used to calculate the oscillator values.
        /// </summary>
        [Description("The number of time periods used to calculate the oscillator (%K) values.")]
        [DefaultValue(typeof(int), "14")]
        public int OscillatorPeriodCount
        {
            // Values below 1 are raised to 1 by the change callback once the series exist.
            get { return (int)GetValue(OscillatorPeriodCountProperty); }
            set { SetValue(OscillatorPeriodCountProperty, value); }
        }
        /// <summary>
        /// Gets or sets the period count used to smooth the oscillator line.
        /// </summary>
        [Description("The number of time periods used to smooth the oscillator (%K) line.")]
        [DefaultValue(typeof(int), "3")]
        public int OscillatorSmoothingPeriods
        {
            // Like the period count, this is clamped to at least 1 once the series exist.
            get { return (int)GetValue(OscillatorSmoothingPeriodsProperty); }
            set { SetValue(OscillatorSmoothingPeriodsProperty, value); }
        }
        /// <summary>
        /// Gets or sets the period count used to calculate the moving average values.
        /// </summary>
        [Description("The number of time periods used to calculate the moving average (%D) values.")]
        [DefaultValue(typeof(int), "3")]
        public int MovingAveragePeriods
        {
            // Clamped to at least 1 by its callback once the series exist.
            get { return (int)GetValue(MovingAveragePeriodsProperty); }
            set { SetValue(MovingAveragePeriodsProperty, value); }
        }
        /// <summary>
        /// Gets or sets the OscillatorMovingAverage type which is used to smooth the oscillator (%K) line.
        /// </summary>
        [Description("Gets or sets which moving average is used to smooth the oscillator (%K) line.")]
        [DefaultValue(MovingAverageType.SimpleMovingAverage)]
        public MovingAverageType OscillatorMovingAverage
        {
            get { return (MovingAverageType)GetValue(OscillatorMovingAverageProperty); }
            set { SetValue(OscillatorMovingAverageProperty, value); }
        }
        /// <summary>
        /// Gets or sets the MovingAverage type which is used to calculate the moving average (%D) line.
        /// </summary>
        [Description("Gets or sets which moving average is used to calculate the moving average (%D) line.")]
        [DefaultValue(MovingAverageType.SimpleMovingAverage)]
        public MovingAverageType MAMovingAverage
        {
            get { return (MovingAverageType)GetValue(MAMovingAverageProperty); }
            set { SetValue(MAMovingAverageProperty, value); }
        }
        /// <summary>
        /// Gets or sets the overbought range (values above this will be considered to be overbought).
        /// </summary>
        [Description("Overbought range. Values above this are considered overbought. Default value is 80.")]
        [DefaultValue(typeof(double), "80")]
        public double OverboughtRange
        {
            // Where the overbought tick sits on the 0–100 axis. A change rebuilds the ticks and
            // does not recalculate data.
            get { return (double)GetValue(OverboughtRangeProperty); }
            set { SetValue(OverboughtRangeProperty, value); }
        }
        /// <summary>
        /// Gets or sets the oversold range (values below this will be considered to be oversold).
        /// </summary>
        [Description("Oversold range. Values below this are considered oversold. Default value is 20.")]
        [DefaultValue(typeof(double), "20")]
        public double OversoldRange
        {
            // Where the oversold tick sits on the 0–100 axis. A change rebuilds the ticks and does
            // not recalculate data.
            get { return (double)GetValue(OversoldRangeProperty); }
            set { SetValue(OversoldRangeProperty, value); }
        }
        /// <summary>
        /// Gets or sets the color of the Oscillator line.
        /// </summary>
        [Description("Gets or sets the color of the Oscillator line.")]
        public Color OscillatorLineColor
        {
            // Applies to both the %K line and the %K value label.
            get { return (Color)GetValue(OscillatorLineColorProperty); }
            set { SetValue(OscillatorLineColorProperty, value); }
        }
        /// <summary>
        /// Gets or sets the color of the Moving Average line.
        /// </summary>
        [Description("Gets or sets the color of the Moving Average line.")]
        public Color MovingAverageLineColor
        {
            // Applies to both the %D line and the %D value label.
            get { return (Color)GetValue(MovingAverageLineColorProperty); }
            set { SetValue(MovingAverageLineColorProperty, value); }
        }
        /// <summary>
        /// Gets or sets the color of the overbought limit.
        /// </summary>
        [Description("Gets or sets the color of the overbought limit.")]
        public Color OverboughtColor
        {
            // Only the overbought tick uses this color.
            get { return (Color)GetValue(OverboughtColorProperty); }
            set { SetValue(OverboughtColorProperty, value); }
        }
        /// <summary>
        /// Gets or sets the color of the oversold limit.
        /// </summary>
        [Description("Gets or sets the color of the oversold limit.")]
        public Color OversoldColor
        {
            get { return (Color)GetValue(OversoldColorProperty); }
            // Only the oversold tick uses this color.
            set { SetValue(OversoldColorProperty, value); }
        }
        /// <summary>
        /// Gets or sets the width of the Oscillator and Moving Average lines.
        /// </summary>
        [Description("Gets or sets the width of the Oscillator and Moving Average lines.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            // Both series share this one width.
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }
        /// <summary>
        /// Gets or sets whether the indicator is clipped outside the segment it belongs to.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            // When true, the series are clipped to their segment and the two value labels are
            // hidden.
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }

        /// <summary>
        /// Returns before the series exist; the stored value is used once they are built. If the
        /// value is below 1, setting the property re-enters this callback with 1, which passes the
        /// check and calls Update. The outer call then also goes on to call Update.
        /// </summary>
        private static void OscillatorPeriodCountPropertyChangedCallback(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (StochasticOscillatorSmoothed)source;
            if (indicator.fastOscillatorLine == null || indicator.movingAverageLine == null) { return; }
            if ((int)e.NewValue < 1)
            {
                indicator.OscillatorPeriodCount = 1;
            }
            indicator.Update(IndicatorUpdateFlags.Data);
        }
        /// <summary>
        /// Works the same way as the period count callback: it returns before attachment, clamps
        /// values below 1 to 1 through a nested set, and then asks for a data update.
        /// </summary>
        private static void OscillatorSmoothingPeriodsPropertyChangedCallback(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (StochasticOscillatorSmoothed)source;
            if (indicator.fastOscillatorLine == null || indicator.movingAverageLine == null) { return; }
            if ((int)e.NewValue < 1)
            {
                indicator.OscillatorSmoothingPeriods = 1;
            }
            indicator.Update(IndicatorUpdateFlags.Data);
        }
        /// <summary>
        /// Works the same way as the other period callbacks: it returns before attachment, clamps
        /// to at least 1, and asks for a data update.
        /// </summary>
        private static void MovingAveragePeriodsPropertyChangedCallback(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (StochasticOscillatorSmoothed)source;
            if (indicator.fastOscillatorLine == null || indicator.movingAverageLine == null) { return; }
            if ((int)e.NewValue < 1)
            {
                indicator.MovingAveragePeriods = 1;
            }
            indicator.Update(IndicatorUpdateFlags.Data);
        }
        /// <summary>
        /// A new smoothing type asks for a data update once the series exist. No value check is
        /// needed.
        /// </summary>
        private static void OscillatorMovingAveragePropertyChangedCallback(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (StochasticOscillatorSmoothed)source;
            if (indicator.fastOscillatorLine == null || indicator.movingAverageLine == null) { return; }
            indicator.Update(IndicatorUpdateFlags.Data);
        }
        /// <summary>
        /// A new %D type asks for a data update once the series exist.
        /// </summary>
        private static void MAMovingAveragePropertyChangedCallback(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (StochasticOscillatorSmoothed)source;
            if (indicator.fastOscillatorLine == null || indicator.movingAverageLine == null) { return; }
            indicator.Update(IndicatorUpdateFlags.Data);
        }
        /// <summary>
        /// The range callbacks do not check for the series. They rebuild the ticks on yAxisSeg and
        /// ask for an appearance update, not a data update.
        /// </summary>
        private static void OverboughtRangePropertyChangedCallback(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (StochasticOscillatorSmoothed)source;

            // The tick rebuild and the update run as one action handed to Begin_InternalChange.
            indicator.Begin_InternalChange(() =>
            {
                indicator.UpdateCustomValueTicks();
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }
        /// <summary>
        /// Same as the overbought callback: it rebuilds the ticks and asks for an appearance
        /// update.
        /// </summary>
        private static void OversoldRangePropertyChangedCallback(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (StochasticOscillatorSmoothed)source;
            indicator.Begin_InternalChange(() =>
            {
                indicator.UpdateCustomValueTicks();
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }
        /// <summary>
        /// Only the %K series is checked here, since the %D line is left alone. The new color goes
        /// to both the line and its value label.
        /// </summary>
        private static void OscillatorLineColorPropertyChangedCallback(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (StochasticOscillatorSmoothed)source;
            if (indicator.fastOscillatorLine == null) { return; }
            indicator.Begin_InternalChange(() =>
            {
                ChartRoutines.UpdateLineAndPointStyle(indicator.fastOscillatorLine, indicator.LineWidth, (Color)e.NewValue);
                indicator.oscillatorPriceAxisLimit.SetValueLabelStyle((Color)e.NewValue);
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }
        /// <summary>
        /// Only the %D series is checked here. The new color goes to the %D line and its value
        /// label.
        /// </summary>
        private static void MovingAverageLineColorPropertyChangedCallback(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (StochasticOscillatorSmoothed)source;
            if (indicator.movingAverageLine == null) { return; }
            indicator.Begin_InternalChange(() =>
            {
                ChartRoutines.UpdateLineAndPointStyle(indicator.movingAverageLine, indicator.LineWidth, (Color)e.NewValue);
                indicator.movingAveragePriceAxisLimit.SetValueLabelStyle((Color)e.NewValue);
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }
        /// <summary>
        /// The tick colors are read when the ticks are built, so the ticks are rebuilt to show the
        /// new color.
        /// </summary>
        private static void OverboughtColorPropertyChangedCallback(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (StochasticOscillatorSmoothed)source;
            indicator.Begin_InternalChange(() =>
            {
                indicator.UpdateCustomValueTicks();
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }
        /// <summary>
        /// Rebuilds the ticks so the oversold tick picks up the new color.
        /// </summary>
        private static void OversoldColorPropertyChangedCallback(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (StochasticOscillatorSmoothed)source;
            indicator.Begin_InternalChange(() =>
            {
                indicator.UpdateCustomValueTicks();
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }
        /// <summary>
        /// The new width is read from the event arguments and each line's current color is kept, so
        /// only the width changes.
        /// </summary>
        private static void LineWidthPropertyChangedCallback(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (StochasticOscillatorSmoothed)source;
            if (indicator.fastOscillatorLine == null || indicator.movingAverageLine == null) { return; }
            indicator.Begin_InternalChange(() =>
            {
                ChartRoutines.UpdateLineAndPointStyle(indicator.fastOscillatorLine, (double)e.NewValue, indicator.OscillatorLineColor);
                ChartRoutines.UpdateLineAndPointStyle(indicator.movingAverageLine, (double)e.NewValue, indicator.MovingAverageLineColor);
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }
        /// <summary>
        /// Keeps the clipping of both series and the hiding of both labels in step with the
        /// property, as first set up in CreateStochasticOscillatorAndMAIndicatorSeries.
        /// </summary>
        private static void LimitYToStackSegmentPropertyChangedCallback(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (StochasticOscillatorSmoothed)source;
            if (indicator.fastOscillatorLine == null || indicator.movingAverageLine == null) { return; }
            indicator.Begin_InternalChange(() =>
            {
                indicator.fastOscillatorLine.LimitYToStackSegment = (bool)e.NewValue;
                indicator.movingAverageLine.LimitYToStackSegment = (bool)e.NewValue;
                indicator.oscillatorPriceAxisLimit.SetHidden((bool)e.NewValue);
                indicator.movingAveragePriceAxisLimit.SetHidden((bool)e.NewValue);
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// The defaults registered here (14, 3 and 3 periods, simple averages, 80 and 20, width 2,
        /// clipping on) match the DefaultValue attributes on the properties.
        /// </summary>
        public static readonly DependencyProperty OscillatorPeriodCountProperty = DependencyProperty.Register(nameof(OscillatorPeriodCount), typeof(int), typeof(StochasticOscillatorSmoothed),
            new PropertyMetadata(14, new PropertyChangedCallback(OscillatorPeriodCountPropertyChangedCallback)));

        public static readonly DependencyProperty OscillatorSmoothingPeriodsProperty = DependencyProperty.Register(nameof(OscillatorSmoothingPeriods), typeof(int), typeof(StochasticOscillatorSmoothed),
            new PropertyMetadata(3, new PropertyChangedCallback(OscillatorSmoothingPeriodsPropertyChangedCallback)));

        public static readonly DependencyProperty MovingAveragePeriodsProperty = DependencyProperty.Register(nameof(MovingAveragePeriods), typeof(int), typeof(StochasticOscillatorSmoothed),
            new PropertyMetadata(3, new PropertyChangedCallback(MovingAveragePeriodsPropertyChangedCallback)));

        public static readonly DependencyProperty OscillatorMovingAverageProperty = DependencyProperty.Register(nameof(OscillatorMovingAverage), typeof(MovingAverageType), typeof(StochasticOscillatorSmoothed),
            new PropertyMetadata(MovingAverageType.SimpleMovingAverage, new PropertyChangedCallback(OscillatorMovingAveragePropertyChangedCallback)));

        public static readonly DependencyProperty MAMovingAverageProperty = DependencyProperty.Register(nameof(MAMovingAverage), typeof(MovingAverageType), typeof(StochasticOscillatorSmoothed),
            new PropertyMetadata(MovingAverageType.SimpleMovingAverage, new PropertyChangedCallback(MAMovingAveragePropertyChangedCallback)));

        public static readonly DependencyProperty OverboughtRangeProperty = DependencyProperty.Register(nameof(OverboughtRange), typeof(double), typeof(StochasticOscillatorSmoothed),
            new PropertyMetadata(80.0, new PropertyChangedCallback(OverboughtRangePropertyChangedCallback)));

        public static readonly DependencyProperty OversoldRangeProperty = DependencyProperty.Register(nameof(OversoldRange), typeof(double), typeof(StochasticOscillatorSmoothed),
            new PropertyMetadata(20.0, new PropertyChangedCallback(OversoldRangePropertyChangedCallback)));

        /// <summary>
        /// The color defaults here use the same appearance settings that the constructor also
        /// assigns.
        /// </summary>
        public static readonly DependencyProperty OscillatorLineColorProperty = DependencyProperty.Register(nameof(OscillatorLineColor), typeof(Color), typeof(StochasticOscillatorSmoothed),
            new PropertyMetadata(Definitions.AppearanceSettings.IndicatorBlue, new PropertyChangedCallback(OscillatorLineColorPropertyChangedCallback)));

        public static readonly DependencyProperty MovingAverageLineColorProperty = DependencyProperty.Register(nameof(MovingAverageLineColor), typeof(Color), typeof(StochasticOscillatorSmoothed),
            new PropertyMetadata(Definitions.AppearanceSettings.IndicatorCyan, new PropertyChangedCallback(MovingAverageLineColorPropertyChangedCallback)));

        public static readonly DependencyProperty OverboughtColorProperty = DependencyProperty.Register(nameof(OverboughtColor), typeof(Color), typeof(StochasticOscillatorSmoothed),
            new PropertyMetadata(Definitions.AppearanceSettings.RsiHighColor, new PropertyChangedCallback(OverboughtColorPropertyChangedCallback)));

        public static readonly DependencyProperty OversoldColorProperty = DependencyProperty.Register(nameof(OversoldColor), typeof(Color), typeof(StochasticOscillatorSmoothed),
            new PropertyMetadata(Definitions.AppearanceSettings.RsiLowColor, new PropertyChangedCallback(OversoldColorPropertyChangedCallback)));

        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register(nameof(LineWidth), typeof(double), typeof(StochasticOscillatorSmoothed),
            new PropertyMetadata(2.0, new PropertyChangedCallback(LineWidthPropertyChangedCallback)));

        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register(nameof(LimitYToStackSegment), typeof(bool), typeof(StochasticOscillatorSmoothed),
            new PropertyMetadata(true, new PropertyChangedCallback(LimitYToStackSegmentPropertyChangedCallback)));
    }
}

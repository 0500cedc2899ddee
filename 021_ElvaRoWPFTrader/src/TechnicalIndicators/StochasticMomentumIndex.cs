/*
 * Computes a stochastic momentum index and draws it as an oscillator line (%K) and a
 * moving-average line (%D) in its own chart segment. The segment also gets custom axis ticks at
 * -100, the oversold level, the overbought level and 100, and one value label per line showing
 * that line's latest value. CompleteWithChart creates the series, labels and ticks, and every
 * other member relies on them existing. CalculateIndicatorValues chooses the input prices, runs
 * the calculation and records how many leading input points have no output.
 * CalculateIndicatorValuesAndDrawGraph uses those recorded start indices to align the x values, so
 * it must follow a calculation on the same data.
 */
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// Stochastic Momentum Index Oscillator
    /// </summary>
    public class StochasticMomentumIndex : SegmentIndicator
    {
        #region Properties

        #region Dependency Properties

        /// <summary>
        /// Identifies the <see cref="PeriodCount"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PeriodCountProperty = DependencyProperty.Register(
            nameof(PeriodCount),
            typeof(int),
            typeof(StochasticMomentumIndex),
            new PropertyMetadata(14, OnPeriodCountPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="FirstSmoothPeriods"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FirstSmoothPeriodsProperty = DependencyProperty.Register(
            nameof(FirstSmoothPeriods),
            typeof(int),
            typeof(StochasticMomentumIndex),
            new PropertyMetadata(3, OnFirstSmoothPeriodsPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="DoubleSmoothPeriods"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DoubleSmoothPeriodsProperty = DependencyProperty.Register(
            nameof(DoubleSmoothPeriods),
            typeof(int),
            typeof(StochasticMomentumIndex),
            new PropertyMetadata(3, OnDoubleSmoothPeriodsPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="MovingAveragePeriods"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MovingAveragePeriodsProperty = DependencyProperty.Register(
            nameof(MovingAveragePeriods),
            typeof(int),
            typeof(StochasticMomentumIndex),
            new PropertyMetadata(3, OnMovingAveragePeriodsPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="OscillatorMovingAverage"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OscillatorMovingAverageProperty = DependencyProperty.Register(
            nameof(OscillatorMovingAverage),
            typeof(MovingAverageType),
            typeof(StochasticMomentumIndex),
            new PropertyMetadata(DefaultOscillatorMovingAverage, OnOscillatorMovingAveragePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="MAMovingAverage"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MAMovingAverageProperty = DependencyProperty.Register(
            nameof(MAMovingAverage),
            typeof(MovingAverageType),
            typeof(StochasticMomentumIndex),
            new PropertyMetadata(DefaultMAMovingAverage, OnMAMovingAveragePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="OverboughtRange"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OverboughtRangeProperty = DependencyProperty.Register(
            nameof(OverboughtRange),
            typeof(double),
            typeof(StochasticMomentumIndex),
            new PropertyMetadata(40.0, OnOverboughtRangePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="OversoldRange"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OversoldRangeProperty = DependencyProperty.Register(
            nameof(OversoldRange),
            typeof(double),
            typeof(StochasticMomentumIndex),
            new PropertyMetadata(-40.0, OnOversoldRangePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="OscillatorLineColor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OscillatorLineColorProperty = DependencyProperty.Register(
            nameof(OscillatorLineColor),
            typeof(Color),
            typeof(StochasticMomentumIndex),
            new PropertyMetadata(Definitions.AppearanceSettings.IndicatorBlue, OnOscillatorLineColorPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="MovingAverageLineColor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MovingAverageLineColorProperty = DependencyProperty.Register(
            nameof(MovingAverageLineColor),
            typeof(Color),
            typeof(StochasticMomentumIndex),
            new PropertyMetadata(Definitions.AppearanceSettings.IndicatorCyan, OnMovingAverageLineColorPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="OverboughtColor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OverboughtColorProperty = DependencyProperty.Register(
            nameof(OverboughtColor),
            typeof(Color),
            typeof(StochasticMomentumIndex),
            new PropertyMetadata(Definitions.AppearanceSettings.RsiHighColor, OnOverboughtColorPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="OversoldColor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OversoldColorProperty = DependencyProperty.Register(
            nameof(OversoldColor),
            typeof(Color),
            typeof(StochasticMomentumIndex),
            new PropertyMetadata(Definitions.AppearanceSettings.RsiLowColor, OnOversoldColorPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="LineWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register(
            nameof(LineWidth),
            typeof(double),
            typeof(StochasticMomentumIndex),
            new PropertyMetadata(2.0, OnLineWidthPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="LimitYToStackSegment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register(
            nameof(LimitYToStackSegment),
            typeof(bool),
            typeof(StochasticMomentumIndex),
            new PropertyMetadata(true, OnLimitYToStackSegmentPropertyChanged));

        #endregion

        /// <summary>
        /// The number of time periods used to calculate the stochastic (%K) values. This is the lookback period to check for highest Highs and lowest Lows.
        /// </summary>
        [Description("The number of time periods used to calculate the stochastic (%K) values. This is the lookback period to check for highest Highs and lowest Lows.")]
        [DefaultValue(typeof(int), "14")]
        public int PeriodCount
        {
            // Every wrapper below reads and writes only its dependency property, so changes made
            // from code, bindings or styles all go through the registered change callback.
            get { return (int)GetValue(PeriodCountProperty); }
            set { SetValue(PeriodCountProperty, value); }
        }

        /// <summary>
        /// The number of time periods used for the first smoothing of the stochastic (%K) values.
        /// </summary>
        [Description("The number of time periods used for the first smoothing of the stochastic (%K) values.")]
        [DefaultValue(typeof(int), "3")]
        public int FirstSmoothPeriods
        {
            get { return (int)GetValue(FirstSmoothPeriodsProperty); }
            set { SetValue(FirstSmoothPeriodsProperty, value); }
        }

        /// <summary>
        /// The number of time periods used for the second (double) smoothing of the stochastic (%K) values.
        /// </summary>
        [Description("The number of time periods used for the second (double) smoothing of the stochastic (%K) values.")]
        [DefaultValue(typeof(int), "3")]
        public int DoubleSmoothPeriods
        {
            get { return (int)GetValue(DoubleSmoothPeriodsProperty); }
            set { SetValue(DoubleSmoothPeriodsProperty, value); }
        }

        /// <summary>
        /// The number of time periods used to calculate the moving average (%D) line.
        /// </summary>
        [Description("The number of time periods used to calculate the moving average (%D) line.")]
        [DefaultValue(typeof(int), "3")]
        public int MovingAveragePeriods
        {
            get { return (int)GetValue(MovingAveragePeriodsProperty); }
            set { SetValue(MovingAveragePeriodsProperty, value); }
        }

        /// <summary>
        /// Gets or sets which moving average is used to smooth the oscillator (%K) line.
        /// </summary>
        [Description("Gets or sets which moving average is used to smooth the oscillator (%K) line.")]
        [DefaultValue(DefaultOscillatorMovingAverage)]
        public MovingAverageType OscillatorMovingAverage
        {
            get { return (MovingAverageType)GetValue(OscillatorMovingAverageProperty); }
            set { SetValue(OscillatorMovingAverageProperty, value); }
        }

        /// <summary>
        /// Gets or sets which moving average is used to calculate the moving average (%D) line.
        /// </summary>
        [Description("Gets or sets which moving average is used to calculate the moving average (%D) line.")]
        [DefaultValue(DefaultMAMovingAverage)]
        public MovingAverageType MAMovingAverage
        {
            get { return (MovingAverageType)GetValue(MAMovingAverageProperty); }
            set { SetValue(MAMovingAverageProperty, value); }
        }

        /// <summary>
        /// Overbought range. Values above this are considered overbought. Default value is 40.
        /// </summary>
        [Description("Overbought range. Values above this are considered overbought. Default value is 40.")]
        [DefaultValue(typeof(double), "40")]
        public double OverboughtRange
        {
            get { return (double)GetValue(OverboughtRangeProperty); }
            set { SetValue(OverboughtRangeProperty, value); }
        }

        /// <summary>
        /// Oversold range. Values below this are considered oversold. Default value is -40.
        /// </summary>
        [Description("Oversold range. Values below this are considered oversold. Default value is -40.")]
        [DefaultValue(typeof(double), "-40")]
        public double OversoldRange
        {
            get { return (double)GetValue(OversoldRangeProperty); }
            set { SetValue(OversoldRangeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the color of the Oscillator line.
        /// </summary>
        [Description("Gets or sets the color of the Oscillator line.")]
        public Color OscillatorLineColor
        {
            get { return (Color)GetValue(OscillatorLineColorProperty); }
            set { SetValue(OscillatorLineColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the color of the moving average line.
        /// </summary>
        [Description("Gets or sets the color of the moving average line.")]
        public Color MovingAverageLineColor
        {
            get { return (Color)GetValue(MovingAverageLineColorProperty); }
            set { SetValue(MovingAverageLineColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the color of the overbought limit.
        /// </summary>
        [Description("Gets or sets the color of the overbought limit.")]
        public Color OverboughtColor
        {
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
            set { SetValue(OversoldColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the width of the oscillator and moving average lines.
        /// </summary>
        [Description("Gets or sets the width of the oscillator and moving average lines.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }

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

        #endregion

        /// <summary>
        /// Oscillator (%K) series. It is created in AddChartObjects and stays null until then,
        /// which is why most change handlers return early while it is null.
        /// </summary>
        internal ElvaRo.WPF.Charting.SeriesXY.PointLineSeries oscPoints;
        /// <summary>
        /// Moving-average (%D) series, created together with oscPoints and removed with it in
        /// OnRemove.
        /// </summary>
        internal ElvaRo.WPF.Charting.SeriesXY.PointLineSeries maPoints;
        /// <summary>
        /// Copy of the owner chart's main x axis. Both series and both value labels are built on
        /// it, so it must be assigned before AddChartObjects runs.
        /// </summary>
        internal ElvaRo.WPF.Charting.Axes.AxisX xAxisInternal;
        /// <summary>
        /// Value label for the oscillator's latest value. It gets double.MaxValue when there is no
        /// data.
        /// </summary>
        internal ValueLabelLine crossOverIndicationSeries;
        internal ValueLabelLine crossOverIndicationSeriesMA;
        /// <summary>
        /// Count of leading input points that have no oscillator value, computed as input length
        /// minus output length. For example, 100 input bars and 84 oscillator values give 16.
        /// </summary>
        internal int oscStartIndex;
        /// <summary>
        /// Same as oscStartIndex but for the %D line. It is never smaller than oscStartIndex as
        /// long as the moving-average output is no longer than the oscillator output.
        /// </summary>
        internal int maStartIndex;

        /// <summary>
        /// The same constant feeds both the property metadata and the DefaultValue attribute, so
        /// the two defaults cannot drift apart.
        /// </summary>
        private const MovingAverageType DefaultOscillatorMovingAverage = MovingAverageType.ExponentialMovingAverage;
        private const MovingAverageType DefaultMAMovingAverage = MovingAverageType.ExponentialMovingAverage;
        /// <summary>
        /// The %K and %D labels are declared here but nothing in the code shown reads them.
        /// </summary>
        private const string oscillatorName = "%K";
        private const string maName = "%D";

        /// <summary>
        /// Creates stochastic momentum index indicator.
        /// </summary>
        public StochasticMomentumIndex()
            : base(null, null)
        {
            // The title set here is copied into the oscillator series title and the y-axis title
            // when the chart objects are created.
            Title = Strings.StochasticMomentumIndexTitle;
            // Each color property gets a local value equal to its metadata default. If these
            // assignments run the color change callbacks, the callbacks return early because the
            // series do not exist yet during construction.
            OscillatorLineColor = Definitions.AppearanceSettings.IndicatorBlue;
            MovingAverageLineColor = Definitions.AppearanceSettings.IndicatorCyan;
            OverboughtColor = Definitions.AppearanceSettings.RsiHighColor;
            OversoldColor = Definitions.AppearanceSettings.RsiLowColor;
        }


        /// <summary>
        /// Builds both series, both value labels and the y-axis ticks. It reads xAxisInternal,
        /// yAxisSeg, OwnerView and OwnerChart, so it only works after CompleteWithChart has set
        /// them up.
        /// </summary>
        private void AddChartObjects()
        {
            // Oscillator:
            oscPoints = new PointLineSeries(this.OwnerView, this.xAxisInternal, this.yAxisSeg);
            oscPoints.LineStyle.Width = LineWidth;
            oscPoints.Title.Text = this.Title;
            // Tagging each series with its indicator links the series back to this indicator.
            oscPoints.Tag = this;
            this.OwnerView.PointLineSeries.Add(oscPoints);
            // MA:
            maPoints = new PointLineSeries(this.OwnerView, this.xAxisInternal, this.yAxisSeg);
            maPoints.LineStyle.Width = LineWidth;
            maPoints.Title.Text = Strings.MovingAverageTitle;
            maPoints.Tag = this;
            this.OwnerView.PointLineSeries.Add(maPoints);

            // A chained assignment that gives both series the same clipping setting, taken from
            // the indicator's property.
            oscPoints.LimitYToStackSegment = maPoints.LimitYToStackSegment = this.LimitYToStackSegment;

            // Colors and widths are applied after the series are added, through the same routine
            // the change handlers use, so the startup look matches later updates.
            ChartRoutines.UpdateLineAndPointStyle(oscPoints, LineWidth, OscillatorLineColor);
            ChartRoutines.UpdateLineAndPointStyle(maPoints, LineWidth, MovingAverageLineColor);

            // This range only holds until the first draw; CalculateIndicatorValuesAndDrawGraph
            // resets it to -100..100.
            this.yAxisSeg.SetRange(0, 100);
            this.yAxisSeg.Title.Text = this.Title;
            // Turning on custom ticks lets the four ticks from UpdateCustomTicks replace the
            // axis's normal tick marks.
            this.yAxisSeg.CustomTicksEnabled = true;

            // CrossOver indication:
            crossOverIndicationSeries = new ValueLabelLine(this.OwnerChart, xAxisInternal, this.yAxisSeg);
            crossOverIndicationSeries.SetValueLabelStyle(this.OscillatorLineColor);
            // The label is hidden while LimitYToStackSegment is true;
            // OnLimitYToStackSegmentPropertyChanged keeps it in step with the property afterwards.
            crossOverIndicationSeries.SetHidden(this.LimitYToStackSegment);
            // Registering the label in the chart's volumeGridLines collection is what connects it
            // to the chart.
            this.OwnerChart.volumeGridLines.Add(crossOverIndicationSeries);

            // The %D label is built the same way as the %K label but styled with the
            // moving-average color.
            crossOverIndicationSeriesMA = new ValueLabelLine(this.OwnerChart, xAxisInternal, this.yAxisSeg);
            crossOverIndicationSeriesMA.SetValueLabelStyle(this.MovingAverageLineColor);
            crossOverIndicationSeriesMA.SetHidden(this.LimitYToStackSegment);
            this.OwnerChart.volumeGridLines.Add(crossOverIndicationSeriesMA);

            // Ticks are built after the axis range is set and custom ticks are enabled.
            UpdateCustomTicks();

            IsInitialized = true; /* Cannot be deleted at the beginning because there is no data */
        }

        /// <summary>
        /// Rebuilds the four fixed ticks from scratch. Existing ticks are disposed and removed
        /// first, so repeated calls from the range and color handlers never pile up duplicates.
        /// With the defaults, the ticks sit at -100, -40, 40 and 100. The two inner ticks use the
        /// oversold and overbought colors, and the outer two use the axis's major division color.
        /// </summary>
        internal void UpdateCustomTicks()
        {
            ChartRoutines.DisposeAllAndClear(this.yAxisSeg.CustomTicks);
            this.yAxisSeg.CustomTicks.Add(new Charting.Axes.CustomAxisTick(this.yAxisSeg, -100, Strings.MinusHundred, 8, true, this.yAxisSeg.MajorDivTickStyle.Color, default(CustomTickStyle)));
            // The label text is the level formatted with Strings.NumberFormat, so changing the
            // level also changes the text shown at the tick.
            this.yAxisSeg.CustomTicks.Add(new Charting.Axes.CustomAxisTick(this.yAxisSeg, OversoldRange, OversoldRange.ToString(Strings.NumberFormat), 8, true, OversoldColor, default(CustomTickStyle)));
            this.yAxisSeg.CustomTicks.Add(new Charting.Axes.CustomAxisTick(this.yAxisSeg, OverboughtRange, OverboughtRange.ToString(Strings.NumberFormat), 8, true, OverboughtColor, default(CustomTickStyle)));
            this.yAxisSeg.CustomTicks.Add(new Charting.Axes.CustomAxisTick(this.yAxisSeg, 100, Strings.Hundred, 8, true, this.yAxisSeg.MajorDivTickStyle.Color, default(CustomTickStyle)));
            // Invalidating the ticks after the batch of changes makes the axis pick up the new
            // tick set.
            this.yAxisSeg.InvalidateCustomTicks();
        }

        /// <summary>
        /// The base call runs first because it sets up the owner chart that the next line reads the
        /// x axis from. The x axis must be stored before AddChartObjects, since every series and
        /// label is built on it.
        /// </summary>
        internal override void CompleteWithChart(TradingChart chart)
        {
            base.CompleteWithChart(chart);
            this.xAxisInternal = this.OwnerChart.xAxisMain;

            AddChartObjects();
        }

        /// <summary>
        /// Takes each series out of the view before disposing it, then closes both value labels.
        /// Base cleanup runs last, after this indicator's own objects are gone.
        /// </summary>
        internal override void OnRemove()
        {
            this.OwnerView.PointLineSeries.Remove(oscPoints);
            this.oscPoints.Dispose();
            this.OwnerView.PointLineSeries.Remove(maPoints);
            this.maPoints.Dispose();
            this.crossOverIndicationSeries.Close();
            this.crossOverIndicationSeriesMA.Close();
            base.OnRemove();
        }

        /// <summary>
        /// Only the moving-average series gets the signal title. Any other argument, including null
        /// or a series from another indicator, gets the oscillator title.
        /// </summary>
        internal override string GetSeriesTitle(ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY series)
        {
            if (series == this.maPoints) return Strings.SignalLevelTooltip;
            return Strings.OscillatorLevel;
        }

        /// <summary>
        /// Because the parameter defaults to null and null is not maPoints, calling this with no
        /// argument returns the oscillator's start index.
        /// </summary>
        internal override int GetFirstPointIndex(ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY series = null)
        {
            if (series == this.maPoints) return maStartIndex;
            return oscStartIndex;
        }


        /// <summary>
        /// Returns the value of stochastic oscillator and moving average lines. An empty array is returned if 
        /// there is not enough values available to calculate the indicator.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            // Index 0 holds the oscillator values and index 1 the moving-average values. This is
            // the array shape another indicator reads when it uses this one as its source,
            // choosing the column through its series index.
            return new[] { oscPoints.GetYValues(), maPoints.GetYValues() };
        }


        /// <summary>
        /// Picks the input prices in a fixed order: a source indicator's output first, then the
        /// configured OHLC field, and otherwise xindex. The highs and lows are passed to the
        /// calculation unchanged whichever price input is used. Start indices are measured against
        /// xindex.Length, not the length of the chosen price array.
        /// </summary>
        internal void CalculateIndicatorValues(double[] xindex, double[] highs, double[] lows, out double[] osc, out double[] mavgs)
        {
            // By default calculate from the given prices:
            double[] prices = xindex;

            int dataCount = xindex.Length;

            // The offset is reset on every calculation. A source indicator passes on its own
            // offset, so the x alignment in the drawing method carries through chains of
            // indicators.
            indicatorOffset = 0;
            if (_source != null)
            {
                double[][] values = _source.GetIndicatorValues();
                // An out-of-range series index is reset to 0 and stored, so it stays 0 for later
                // calculations. For example, a source that returns two arrays with _seriesIndex
                // set to 2 falls back to its first array.
                if (_seriesIndex < 0 || (_seriesIndex + 1) > values.Length) _seriesIndex = 0;
                prices = values[_seriesIndex];
                indicatorOffset = _source.indicatorOffset;
            }
            else if (_ohlcField.HasValue)
            {
                OhlcData[] data = this.OwnerChart.GetCurrentData();
                // An OHLC field value not covered by these cases leaves the prices as xindex.
                switch (_ohlcField)
                {
                    case OhlcField.Open: prices = OhlcDataRoutines.GetOpenValuesFromOhlcData(data); break;
                    case OhlcField.High: prices = OhlcDataRoutines.GetHighValuesFromOhlcData(data); break;
                    case OhlcField.Low: prices = OhlcDataRoutines.GetLowValuesFromOhlcData(data); break;
                    case OhlcField.Close: prices = OhlcDataRoutines.GetCloseValuesFromOhlcData(data); break;
                    case OhlcField.Volume: prices = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data); break;
                    case OhlcField.OpenInterest: prices = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data); break;
                }
            }


            // The four period counts and both moving-average types come straight from the
            // dependency properties. The period handlers keep the periods at least 1 once the
            // series exist.
            TechnicalAnalysisRoutines.CalculateStochasticMomentumIndex(prices, highs, lows, PeriodCount, FirstSmoothPeriods,
                    DoubleSmoothPeriods, MovingAveragePeriods, OscillatorMovingAverage, MAMovingAverage,
                    out osc, out mavgs);

            // A null oscillator result sets both start indices to 0, so they never keep values
            // from an earlier calculation.
            if (osc != null)
            {
                this.oscStartIndex = dataCount - osc.Length;
                // For example, 100 input bars with 84 oscillator values and 82 moving-average
                // values give oscStartIndex 16 and maStartIndex 18.
                this.maStartIndex = dataCount - mavgs.Length;
            }
            else
            {
                this.oscStartIndex = 0;
                this.maStartIndex = 0;
            }
        }

        /// <summary>
        /// Both series are cleared first, so a null input leaves them empty rather than showing
        /// stale points. The x values are taken from xindex, shifted by the start index and
        /// inherited offset that the last CalculateIndicatorValues call left behind.
        /// </summary>
        internal void CalculateIndicatorValuesAndDrawGraph(double[] xindex, double[] values, double[] values2)
        {
            this.oscPoints.Clear();
            this.maPoints.Clear();

            if ((xindex != null) && (values != null))
            {
                double[] oscXData = new double[values.Length];
                // Add offset necessary for indicators containing other indicators and clone
                for (int i = 0; i < values.Length; i++) oscXData[i] = xindex[i + this.oscStartIndex + this.indicatorOffset];

                this.oscPoints.AddPoints(oscXData, values, false);
                if (values2 != null)
                {
                    // The %D x values are the tail of the %K x values, skipping the extra leading
                    // points the moving average needs. With 84 oscillator values, oscStartIndex 16
                    // and maStartIndex 18, the array has 82 entries, copied from position 2.
                    double[] maXData = new double[oscXData.Length - this.maStartIndex + this.oscStartIndex];
                    Array.Copy(oscXData, this.maStartIndex - this.oscStartIndex, maXData, 0, maXData.Length);
                    this.maPoints.AddPoints(maXData, values2, false);
                    // The %D label shows the last moving-average value. That is the newest bar's
                    // value when both outputs end at the last input point.
                    this.crossOverIndicationSeriesMA.SetValue(values2[values2.Length - 1]);
                }
                else
                {
                    // With no moving-average data, the %D label gets double.MaxValue in place of a
                    // value.
                    this.crossOverIndicationSeriesMA.SetValue(double.MaxValue);
                }
                // Reading the last element assumes values has at least one entry.
                this.crossOverIndicationSeries.SetValue(values[values.Length - 1]);
            }
            else
            {
                // Both labels get double.MaxValue when there are no x values or no oscillator
                // values.
                this.crossOverIndicationSeries.SetValue(double.MaxValue);
                this.crossOverIndicationSeriesMA.SetValue(double.MaxValue);
            }

            // Update all hanging Indicators:
            foreach (Indicator ind in this.OwnerChart.Indicators)
            {
                // Each indicator in the chart's list, including this one if it is listed, is
                // signalled with this indicator as the argument.
                ind.SignalDataChange(this);
            }
            // The axis is set to the full -100..100 scale on every draw, including draws with no
            // data.
            this.yAxisSeg.SetRange(-100, 100);
        }

        /// <summary>
        /// Both value labels always get the same label type.
        /// </summary>
        internal override void SetValueLabelStyle(ValueLabelType type)
        {
            this.crossOverIndicationSeries.ConfigValueLabelType(type);
            this.crossOverIndicationSeriesMA.ConfigValueLabelType(type);
        }


        #region Property Change Handlers

        /// <summary>
        /// Does nothing until the series exist. After that, a value below 1 is replaced with 1.
        /// That assignment re-enters this callback with 1 and runs a data update, and then the
        /// outer call runs a second update. So setting 0 updates twice, both times with 1.
        /// </summary>
        private static void OnPeriodCountPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            StochasticMomentumIndex stochasticOscillator = (StochasticMomentumIndex)obj;
            if (stochasticOscillator.oscPoints == null || stochasticOscillator.maPoints == null)
                return;

            // The clamp sits after the early return, so a value below 1 set before the series
            // exist is stored unchanged.
            if ((int)e.NewValue < 1)
                stochasticOscillator.PeriodCount = 1;

            stochasticOscillator.Update(IndicatorUpdateFlags.Data);
        }

        /// <summary>
        /// Same guard and clamp-to-1 pattern as the period count. Any accepted change triggers a
        /// data recalculation.
        /// </summary>
        private static void OnFirstSmoothPeriodsPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            StochasticMomentumIndex stochasticOscillator = (StochasticMomentumIndex)obj;
            if (stochasticOscillator.oscPoints == null || stochasticOscillator.maPoints == null)
                return;

            if ((int)e.NewValue < 1)
                stochasticOscillator.FirstSmoothPeriods = 1;

            stochasticOscillator.Update(IndicatorUpdateFlags.Data);
        }

        /// <summary>
        /// Same guard and clamp as the other period counts. A clamped value goes through this
        /// callback a second time before the outer update runs.
        /// </summary>
        private static void OnDoubleSmoothPeriodsPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            StochasticMomentumIndex stochasticOscillator = (StochasticMomentumIndex)obj;
            if (stochasticOscillator.oscPoints == null || stochasticOscillator.maPoints == null)
                return;

            if ((int)e.NewValue < 1)
                stochasticOscillator.DoubleSmoothPeriods = 1;

            stochasticOscillator.Update(IndicatorUpdateFlags.Data);
        }

        /// <summary>
        /// Same guard and clamp; the change triggers a data update.
        /// </summary>
        private static void OnMovingAveragePeriodsPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            StochasticMomentumIndex stochasticOscillator = (StochasticMomentumIndex)obj;
            if (stochasticOscillator.oscPoints == null || stochasticOscillator.maPoints == null)
                return;

            if ((int)e.NewValue < 1)
                stochasticOscillator.MovingAveragePeriods = 1;

            stochasticOscillator.Update(IndicatorUpdateFlags.Data);
        }

        /// <summary>
        /// The moving-average type has no range to enforce, so the handler only checks the series
        /// and requests a data update.
        /// </summary>
        private static void OnOscillatorMovingAveragePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            StochasticMomentumIndex stochasticOscillator = (StochasticMomentumIndex)obj;
            if (stochasticOscillator.oscPoints == null || stochasticOscillator.maPoints == null)
                return;

            stochasticOscillator.Update(IndicatorUpdateFlags.Data);
        }

        /// <summary>
        /// Same as the oscillator type handler, but for the type used by the %D line.
        /// </summary>
        private static void OnMAMovingAveragePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            StochasticMomentumIndex stochasticOscillator = (StochasticMomentumIndex)obj;
            if (stochasticOscillator.oscPoints == null || stochasticOscillator.maPoints == null)
                return;

            stochasticOscillator.Update(IndicatorUpdateFlags.Data);
        }

        /// <summary>
        /// The levels are stored inside the ticks as positions and label text, so the whole tick
        /// set is rebuilt and only an appearance update is needed. There is no series null check,
        /// unlike the data handlers.
        /// </summary>
        private static void OnOverboughtRangePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            StochasticMomentumIndex stochasticOscillator = (StochasticMomentumIndex)obj;
            stochasticOscillator.Begin_InternalChange(() =>
            {
                stochasticOscillator.UpdateCustomTicks();
                stochasticOscillator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// Mirrors the overbought handler: the oversold tick is rebuilt with the new level and
        /// label.
        /// </summary>
        private static void OnOversoldRangePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            StochasticMomentumIndex stochasticOscillator = (StochasticMomentumIndex)obj;
            stochasticOscillator.Begin_InternalChange(() =>
            {
                stochasticOscillator.UpdateCustomTicks();
                stochasticOscillator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// Uses the new color from the event arguments rather than reading the property back, and
        /// restyles both the line and its value label. It returns early until the series exist.
        /// </summary>
        private static void OnOscillatorLineColorPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            StochasticMomentumIndex stochasticOscillator = (StochasticMomentumIndex)obj;
            if (stochasticOscillator.oscPoints == null)
                return;
            stochasticOscillator.Begin_InternalChange(() =>
            {
                ChartRoutines.UpdateLineAndPointStyle(stochasticOscillator.oscPoints, stochasticOscillator.LineWidth, (Color)e.NewValue);
                stochasticOscillator.crossOverIndicationSeries.SetValueLabelStyle((Color)e.NewValue);
                stochasticOscillator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// Same as the oscillator color handler, but for the %D series and its label.
        /// </summary>
        private static void OnMovingAverageLineColorPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            StochasticMomentumIndex stochasticOscillator = (StochasticMomentumIndex)obj;
            if (stochasticOscillator.maPoints == null)
                return;
            stochasticOscillator.Begin_InternalChange(() =>
            {
                ChartRoutines.UpdateLineAndPointStyle(stochasticOscillator.maPoints, stochasticOscillator.LineWidth, (Color)e.NewValue);
                stochasticOscillator.crossOverIndicationSeriesMA.SetValueLabelStyle((Color)e.NewValue);
                stochasticOscillator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// The tick color is set when a tick is created, so changing the color means rebuilding
        /// every custom tick.
        /// </summary>
        private static void OnOverboughtColorPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            StochasticMomentumIndex stochasticOscillator = (StochasticMomentumIndex)obj;
            stochasticOscillator.Begin_InternalChange(() =>
            {
                stochasticOscillator.UpdateCustomTicks();
                stochasticOscillator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// Rebuilds the ticks so the oversold tick picks up the new color.
        /// </summary>
        private static void OnOversoldColorPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            StochasticMomentumIndex stochasticOscillator = (StochasticMomentumIndex)obj;
            stochasticOscillator.Begin_InternalChange(() =>
            {
                stochasticOscillator.UpdateCustomTicks();
                stochasticOscillator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// Applies the new width to both series while keeping each series' current color. The width
        /// comes from the event arguments.
        /// </summary>
        private static void OnLineWidthPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            StochasticMomentumIndex stochasticOscillator = (StochasticMomentumIndex)obj;
            if (stochasticOscillator.oscPoints == null || stochasticOscillator.maPoints == null)
                return;
            stochasticOscillator.Begin_InternalChange(() =>
            {
                ChartRoutines.UpdateLineAndPointStyle(stochasticOscillator.oscPoints, (double)e.NewValue, stochasticOscillator.OscillatorLineColor);
                ChartRoutines.UpdateLineAndPointStyle(stochasticOscillator.maPoints, (double)e.NewValue, stochasticOscillator.MovingAverageLineColor);
                stochasticOscillator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// Applies the new clipping flag to both series. The value labels are hidden whenever
        /// clipping is on and shown when it is off, just as they were set up in AddChartObjects.
        /// </summary>
        private static void OnLimitYToStackSegmentPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            StochasticMomentumIndex stochasticOscillator = (StochasticMomentumIndex)obj;
            if (stochasticOscillator.oscPoints == null || stochasticOscillator.maPoints == null)
                return;
            stochasticOscillator.Begin_InternalChange(() =>
            {
                stochasticOscillator.oscPoints.LimitYToStackSegment = stochasticOscillator.maPoints.LimitYToStackSegment = (bool)e.NewValue;
                stochasticOscillator.crossOverIndicationSeries.SetHidden((bool)e.NewValue);
                stochasticOscillator.crossOverIndicationSeriesMA.SetHidden((bool)e.NewValue);
                stochasticOscillator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        #endregion
    }
}

using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// Technical indicator Schaff Trend Cycle Signal.
    /// </summary>
    public class SchaffTrendCycleSignal : SegmentIndicator
    {
        #region Dependency properties

        /// <summary>
        /// The dependency property for the long period count for MACD calculations.
        /// </summary>
        public static readonly DependencyProperty LongPeriodCountProperty = DependencyProperty.Register("LongPeriodCount", typeof(int), typeof(SchaffTrendCycleSignal), new PropertyMetadata(50, OnLongPeriodCountChangedStatic));

        /// <summary>
        /// The dependency property for the short period count for MACD calculations.
        /// </summary>
        public static readonly DependencyProperty ShortPeriodCountProperty = DependencyProperty.Register("ShortPeriodCount", typeof(int), typeof(SchaffTrendCycleSignal), new PropertyMetadata(23, OnShortPeriodCountChangedStatic));

        /// <summary>
        /// The dependency property for the signal line period count for MACD calculations.
        /// </summary>
        public static readonly DependencyProperty SignalPeriodCountProperty = DependencyProperty.Register("SignalPeriodCount", typeof(int), typeof(SchaffTrendCycleSignal), new PropertyMetadata(3, OnSignalPeriodCountChangedStatic));

        /// <summary>
        /// The dependency property for the time period count used to calculate the first Stochastic. This means the lookback periods when finding the highest and lowest values.
        /// </summary>
        public static readonly DependencyProperty FirstStochasticPeriodsProperty = DependencyProperty.Register("FirstStochasticPeriods", typeof(int), typeof(SchaffTrendCycleSignal), new PropertyMetadata(10, FirstStochasticPeriodsPropertyChangedStatic));

        /// <summary>
        /// The dependency property for the time period count used to smooth the first Stochastic (%K).
        /// </summary>
        public static readonly DependencyProperty FirstStochKPeriodsProperty = DependencyProperty.Register("FirstStochKPeriods", typeof(int), typeof(SchaffTrendCycleSignal), new PropertyMetadata(3, FirstStochKPeriodsPropertyChangedStatic));

        /// <summary>
        /// The dependency property for the time period count used to calculate the first %D values.
        /// </summary>
        public static readonly DependencyProperty FirstStochDPeriodsProperty = DependencyProperty.Register("FirstStochDPeriods", typeof(int), typeof(SchaffTrendCycleSignal), new PropertyMetadata(3, FirstStochDPeriodsPropertyChangedStatic));

        /// <summary>
        /// The dependency property for the time period count used to calculate the second Stochastic. This means the lookback periods when finding the highest and lowest values.
        /// </summary>
        public static readonly DependencyProperty SecondStochasticPeriodsProperty = DependencyProperty.Register("SecondStochasticPeriods", typeof(int), typeof(SchaffTrendCycleSignal), new PropertyMetadata(10, SecondStochasticPeriodsPropertyChangedStatic));

        /// <summary>
        /// The dependency property for the time period count used to smooth the second Stochastic (%K).
        /// </summary>
        public static readonly DependencyProperty SecondStochKPeriodsProperty = DependencyProperty.Register("SecondStochKPeriods", typeof(int), typeof(SchaffTrendCycleSignal), new PropertyMetadata(3, SecondStochKPeriodsPropertyChangedStatic));

        /// <summary>
        /// The dependency property for the time period count used to calculate the second %D values, in other words the final STC values.
        /// </summary>
        public static readonly DependencyProperty SecondStochDPeriodsProperty = DependencyProperty.Register("SecondStochDPeriods", typeof(int), typeof(SchaffTrendCycleSignal), new PropertyMetadata(3, SecondStochDPeriodsPropertyChangedStatic));

        /// <summary>
        /// The dependency property for which moving average type is used to calculate the short moving average in MACD calculations.
        /// </summary>
        public static readonly DependencyProperty MovingAverageShortProperty = DependencyProperty.Register("MovingAverageShort", typeof(MovingAverageType), typeof(SchaffTrendCycleSignal), new PropertyMetadata(MovingAverageType.ExponentialMovingAverage, OnMovingAverageShortChangedStatic));

        /// <summary>
        /// The dependency property for which moving average type is used to calculate the long moving average in MACD calculations.
        /// </summary>
        public static readonly DependencyProperty MovingAverageLongProperty = DependencyProperty.Register("MovingAverageLong", typeof(MovingAverageType), typeof(SchaffTrendCycleSignal), new PropertyMetadata(MovingAverageType.ExponentialMovingAverage, OnMovingAverageLongChangedStatic));

        /// <summary>
        /// The dependency property for which moving average type is used to calculate the signal line in MACD calculations.
        /// </summary>
        public static readonly DependencyProperty MovingAverageSignalProperty = DependencyProperty.Register("MovingAverageSignal", typeof(MovingAverageType), typeof(SchaffTrendCycleSignal), new PropertyMetadata(MovingAverageType.ExponentialMovingAverage, OnMovingAverageSignalChangedStatic));

        /// <summary>
        /// The dependency property for which moving average type is used to calculate the first Stochastic %K values.
        /// </summary>
        public static readonly DependencyProperty MovingAverageFirstStochKProperty = DependencyProperty.Register("MovingAverageFirstStochK", typeof(MovingAverageType), typeof(SchaffTrendCycleSignal), new PropertyMetadata(MovingAverageType.ExponentialMovingAverage, OnMovingAverageFirstStochKChangedStatic));

        /// <summary>
        /// The dependency property for which moving average type is used to calculate the first Stochastic %D values.
        /// </summary>
        public static readonly DependencyProperty MovingAverageFirstStochDProperty = DependencyProperty.Register("MovingAverageFirstStochD", typeof(MovingAverageType), typeof(SchaffTrendCycleSignal), new PropertyMetadata(MovingAverageType.ExponentialMovingAverage, OnMovingAverageFirstStochDChangedStatic));

        /// <summary>
        /// The dependency property for which moving average type is used to calculate the second Stochastic %K values.
        /// </summary>
        public static readonly DependencyProperty MovingAverageSecondStochKProperty = DependencyProperty.Register("MovingAverageSecondStochK", typeof(MovingAverageType), typeof(SchaffTrendCycleSignal), new PropertyMetadata(MovingAverageType.ExponentialMovingAverage, OnMovingAverageSecondStochKChangedStatic));

        /// <summary>
        /// The dependency property for which moving average type is used to calculate the second Stochastic %D values.
        /// </summary>
        public static readonly DependencyProperty MovingAverageSecondStochDProperty = DependencyProperty.Register("MovingAverageSecondStochD", typeof(MovingAverageType), typeof(SchaffTrendCycleSignal), new PropertyMetadata(MovingAverageType.ExponentialMovingAverage, OnMovingAverageSecondStochDChangedStatic));

        /// <summary>
        /// The dependency property for the line width.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register("LineWidth", typeof(double), typeof(SchaffTrendCycleSignal), new PropertyMetadata(DefaultLineWidth, LineWidthChangedStatic));

        /// <summary>
        /// The dependency property for the line color.
        /// </summary>
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register("LineColor", typeof(Color), typeof(SchaffTrendCycleSignal), new PropertyMetadata(Definitions.AppearanceSettings.IndicatorPale, LineColorChangedStatic));

        /// <summary>
        /// The dependency property for limiting Y-axis.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register("LimitYToStackSegment", typeof(bool), typeof(SchaffTrendCycleSignal), new PropertyMetadata(true, LimitYChangedStatic));

        #endregion properties

        #region Private members

        /// <summary>
        /// This is a const so it can serve both as the dependency property default and as the
        /// DefaultValue attribute.
        /// </summary>
        private const double DefaultLineWidth = 2;

        private const MovingAverageType DefaultMovingAverageShort = MovingAverageType.ExponentialMovingAverage;

        private const MovingAverageType DefaultMovingAverageLong = MovingAverageType.ExponentialMovingAverage;

        private const MovingAverageType DefaultMovingAverageSignal = MovingAverageType.ExponentialMovingAverage;

        private const MovingAverageType DefaultMovingAverageFirstStochK = MovingAverageType.ExponentialMovingAverage;

        private const MovingAverageType DefaultMovingAverageFirstStochD = MovingAverageType.ExponentialMovingAverage;

        private const MovingAverageType DefaultMovingAverageSecondStochK = MovingAverageType.ExponentialMovingAverage;

        private const MovingAverageType DefaultMovingAverageSecondStochD = MovingAverageType.ExponentialMovingAverage;

        internal int IndexStepAfterFirstChartIndex;

        private AxisX _axisX;
        private PointLineSeries _line;

        internal ValueLabelLine _segmentValueLabelHandler;

        private const string DefaultTitle = "STC Signal";

        #endregion privates

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public SchaffTrendCycleSignal()
            : base(null, null)
        {
            // The title is set here so the axis and series titles in Init pick it up. Setting the
            // colour before OnAdd does not restyle anything, because _line is still null.
            Title = "STC Signal";
            LineColor = Definitions.AppearanceSettings.IndicatorPale;
        }
        #endregion constructors

        #region Methods

        internal override void CompleteWithChart(TradingChart tradingChart)
        {
            // The base call comes first because TradingChart and IndicatorAxisY are read
            // afterwards in this method and in Init.
            base.CompleteWithChart(tradingChart);

            // The line always uses the chart's first X axis.
            _axisX = OwnerChart.ViewXY1.XAxes[0];

            Init();
        }

        private void Init()
        {
            // This builds the series on the indicator's own Y axis and adds it to the chart. It
            // then builds the segment value label handler and registers it with the stacked bar,
            // so that OnRemove can undo both.
            _line = new PointLineSeries(OwnerChart.ViewXY1, _axisX, yAxisSeg);
            _line.Tag = this;
            _line.Title.Text = Title;
            _line.Highlight = Charting.Highlight.None;
            // User interaction and highlighting are turned off on the line.
            _line.AllowUserInteraction = false;
            _line.LimitYToStackSegment = LimitYToStackSegment;
            OwnerChart.ViewXY1.PointLineSeries.Add(_line);

            yAxisSeg.Title.Text = Title;
            ChartRoutines.UpdateLineAndPointStyle(_line, LineWidth, LineColor);

            // The label handler receives the same colour and clipping settings as the line. Their
            // property callbacks later keep the two in step.
            _segmentValueLabelHandler = new ValueLabelLine(OwnerChart, _axisX, yAxisSeg);
            _segmentValueLabelHandler.SetValueLabelStyle(LineColor);
            _segmentValueLabelHandler.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(_segmentValueLabelHandler);

            // Set right after the series and label handler are created. The flag is defined in
            // the base type.
            IsInitialized = true;
        }

        internal override void OnRemove()
        {
            // The series is taken out of the chart before Dispose, so the view no longer holds a
            // disposed series. The base is called last, after this indicator's own parts are
            // removed.
            OwnerChart.ViewXY1.PointLineSeries.Remove(_line);
            _line.Dispose();

            _segmentValueLabelHandler.Close();

            base.OnRemove();
        }

        internal double[] UpdateSchaffTrendCycleSignalValues(double[] targetValues, double[] high_values, double[] low_values)
        {
            // By default the calculation uses targetValues. A source indicator or a selected OHLC
            // field replaces it. The source indicator takes precedence when both are set.
            var valueArray = targetValues;
            var originalSize = valueArray.Length;

            // This is reset to 0 before the sources are checked, so the OHLC-field and default
            // paths leave no offset from an earlier source indicator. Only the indicator-source
            // branch sets it to a non-zero value.
            indicatorOffset = 0;
            
            if (_source != null)
            {
                var chartIndicatorValueArrays = _source.GetIndicatorValues();

                // An index outside the source indicator's arrays is written back as 0, so that the
                // property itself is corrected. For example, a source with 2 arrays and index 2
                // falls back to array 0. The source must return at least one array, or the read
                // below fails.
                if (_seriesIndex < 0 || _seriesIndex + 1 > chartIndicatorValueArrays.Length)
                {
                    _seriesIndex = 0;
                }
                valueArray = chartIndicatorValueArrays[_seriesIndex];
                indicatorOffset = _source.indicatorOffset;
            }
            else if (_ohlcField != null)
            {
                var tempOhlcDataArray = OwnerChart.GetCurrentData();
                // Only the listed OHLC fields replace valueArray. Any other value leaves
                // targetValues in use.
                switch (_ohlcField)
                {
                    case OhlcField.Open:
                        valueArray = OhlcDataRoutines.GetOpenValuesFromOhlcData(tempOhlcDataArray);
                        break;
                    case OhlcField.High:
                        valueArray = OhlcDataRoutines.GetHighValuesFromOhlcData(tempOhlcDataArray);
                        break;
                    case OhlcField.Low:
                        valueArray = OhlcDataRoutines.GetLowValuesFromOhlcData(tempOhlcDataArray);
                        break;
                    case OhlcField.Close:
                        valueArray = OhlcDataRoutines.GetCloseValuesFromOhlcData(tempOhlcDataArray);
                        break;
                    case OhlcField.Volume:
                        valueArray = OhlcDataRoutines.GetVolumeValuesFromOhlcData(tempOhlcDataArray);
                        break;
                    case OhlcField.OpenInterest:
                        valueArray = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(tempOhlcDataArray);
                        break;
                }
            }
            
            // High and low values are always passed straight through. Only the main input series
            // depends on the chosen source.
            var resultArray = TechnicalAnalysisRoutines.CalculateSchaffTrendCycleSignal(valueArray, high_values, low_values, ShortPeriodCount, LongPeriodCount, SignalPeriodCount,
                FirstStochasticPeriods, FirstStochKPeriods, FirstStochDPeriods, SecondStochasticPeriods, SecondStochKPeriods, SecondStochDPeriods,
                MovingAverageShort, MovingAverageLong, MovingAverageSignal,
                MovingAverageFirstStochK, MovingAverageFirstStochD, MovingAverageSecondStochK, MovingAverageSecondStochD);

            // The calculation drops its warm-up values, so the result is shorter than the input.
            // The gap is stored as the x shift for the first drawn point. For example, 200 target
            // values and 150 results give a step of 50, so result 0 is drawn at the x of input 50.
            // The gap is measured against targetValues' length even when valueArray came from
            // another indicator or an OHLC field. A null result resets the step to 0.
            if (resultArray != null) IndexStepAfterFirstChartIndex = originalSize - resultArray.Length;
            else IndexStepAfterFirstChartIndex = 0;

            return resultArray;
        }

        internal void UpdateIndicator(double[] targetValues, double[] firstValues)
        {
            // The line is cleared first, so a null input leaves an empty series rather than stale
            // points.
            _line.Clear();

            if (targetValues != null && firstValues != null)
            {
                var xValues = new double[firstValues.Length];

                for (var j = 0; j < firstValues.Length; j++)
                {
                    // Each x is the target x the warm-up gap and the
                    // offset of the source indicator further on. For example, a step of
                    // 50 and a source start index of 10 put the first point at targetValues[60].
                    // targetValues must hold those plus firstValues.Length entries.
                    xValues[j] = targetValues[j + IndexStepAfterFirstChartIndex + indicatorOffset];
                }

                _line.AddPoints(xValues, firstValues, false);
                // The label shows the newest value, so firstValues must not be empty here. A
                // zero-length array would make the index -1.
                _segmentValueLabelHandler.SetValue(firstValues[firstValues.Length - 1]);
            }
            else
            {
                // double.MaxValue is passed as the value when there is no data to show.
                _segmentValueLabelHandler.SetValue(double.MaxValue);
            }

            // Other indicators may use this one as their source. They are told only after the line
            // has been refilled, so GetIndicatorValues returns the new values.
            foreach (var indicator in OwnerChart.Indicators)
            {
                indicator.SignalDataChange(this);
            }
            
            PerformReset();
        }

        internal override void SetValueLabelStyle(ValueLabelType valueType)
        {
            _segmentValueLabelHandler.ConfigValueLabelType(valueType);
        }
        
        /// <summary>
        /// The same shift applies to every series of this indicator. targetSeries is ignored.
        /// </summary>
        internal override int GetFirstPointIndex(SeriesBaseXY targetSeries = null)
        {
            return IndexStepAfterFirstChartIndex;
        }

        internal override string GetSeriesTitle(SeriesBaseXY targetSeries)
        {
            return Title;
        }
        
        /// <summary>
        /// <para>- Gets all calculated data values of the indicator.</para>
        /// </summary>
        /// <returns>All calculated data values of the indicator.</returns>
        public override double[][] GetIndicatorValues()
        {
            // The indicator has a single output series, which is index 0 for dependent indicators.
            return new[] { _line.GetYValues() };
        }
        #endregion methods

        #region Properties

        /// <summary>
        /// <para>- Gets or sets the long period count for MACD calculations.</para>
        /// <para>Default value: 50</para>
        /// </summary>
        [Description("Gets or sets the long period count for MACD calculations.")]
        [DefaultValue(typeof(int), "50")]
        public int LongPeriodCount
        {
            get { return (int)GetValue(LongPeriodCountProperty); }
            set { SetValue(LongPeriodCountProperty, value); }
        }

        /// <summary>
        /// <para>- Gets or sets the short period count for MACD calculations.</para>
        /// <para>Default value: 23</para>
        /// </summary>
        [Description("Gets or sets the short period count for MACD calculations.")]
        [DefaultValue(typeof(int), "23")]
        public int ShortPeriodCount
        {
            get { return (int)GetValue(ShortPeriodCountProperty); }
            set { SetValue(ShortPeriodCountProperty, value); }
        }

        /// <summary>
        /// <para>- Gets or sets the signal line period count for MACD calculations.</para>
        /// <para>Default value: 3</para>
        /// </summary>
        [Description("Gets or sets the signal line period count for MACD calculations.")]
        [DefaultValue(typeof(int), "3")]
        public int SignalPeriodCount
        {
            get { return (int)GetValue(SignalPeriodCountProperty); }
            set { SetValue(SignalPeriodCountProperty, value); }
        }

        /// <summary>
        /// <para>- Gets or sets the time period count used to calculate the first Stochastic. This means the lookback periods when finding the highest and lowest values.</para>
        /// <para>Default value: 10</para>
        /// </summary>
        [Description("Gets or sets the time period count used to calculate the first Stochastic. This means the lookback periods when finding the highest and lowest values.")]
        [DefaultValue(typeof(int), "10")]
        public int FirstStochasticPeriods
        {
            get { return (int)GetValue(FirstStochasticPeriodsProperty); }
            set { SetValue(FirstStochasticPeriodsProperty, value); }
        }

        /// <summary>
        /// <para>- Gets or sets the time period count used to smooth the first Stochastic (%K).</para>
        /// <para>Default value: 3</para>
        /// </summary>
        [Description("Gets or sets the time period count used to smooth the first Stochastic (%K).")]
        [DefaultValue(typeof(int), "3")]
        public int FirstStochKPeriods
        {
            get { return (int)GetValue(FirstStochKPeriodsProperty); }
            set { SetValue(FirstStochKPeriodsProperty, value); }
        }

        /// <summary>
        /// <para>- Gets or sets the time period count used to calculate the first %D values.</para>
        /// <para>Default value: 3</para>
        /// </summary>
        [Description("Gets or sets the time period count used to calculate the first %D values.")]
        [DefaultValue(typeof(int), "3")]
        public int FirstStochDPeriods
        {
            get { return (int)GetValue(FirstStochDPeriodsProperty); }
            set { SetValue(FirstStochDPeriodsProperty, value); }
        }

        /// <summary>
        /// <para>- Gets or sets the time period count used to calculate the second Stochastic. This means the lookback periods when finding the highest and lowest values.</para>
        /// <para>Default value: 10</para>
        /// </summary>
        [Description("Gets or sets the time period count used to calculate the second Stochastic. This means the lookback periods when finding the highest and lowest values.")]
        [DefaultValue(typeof(int), "10")]
        public int SecondStochasticPeriods
        {
            get { return (int)GetValue(SecondStochasticPeriodsProperty); }
            set { SetValue(SecondStochasticPeriodsProperty, value); }
        }

        /// <summary>
        /// <para>- Gets or sets the time period count used to smooth the second Stochastic (%K).</para>
        /// <para>Default value: 3</para>
        /// </summary>
        [Description("Gets or sets the time period count used to smooth the second Stochastic (%K).")]
        [DefaultValue(typeof(int), "3")]
        public int SecondStochKPeriods
        {
            get { return (int)GetValue(SecondStochKPeriodsProperty); }
            set { SetValue(SecondStochKPeriodsProperty, value); }
        }

        /// <summary>
        /// <para>- Gets or sets the time period count used to calculate the second %D values, in other words the final STC values.</para>
        /// <para>Default value: 3</para>
        /// </summary>
        [Description("Gets or sets the time period count used to calculate the second %D values, in other words the final STC values.")]
        [DefaultValue(typeof(int), "3")]
        public int SecondStochDPeriods
        {
            get { return (int)GetValue(SecondStochDPeriodsProperty); }
            set { SetValue(SecondStochDPeriodsProperty, value); }
        }

        /// <summary>
        /// <para>- Gets or sets which moving average type is used to calculate the short moving average in MACD calculations.</para>
        /// <para>Default value: Exponential</para>
        /// </summary>
        [Description("Gets or sets which moving average type is used to calculate the short moving average in MACD calculations.")]
        [DefaultValue(MovingAverageType.ExponentialMovingAverage)]
        public MovingAverageType MovingAverageShort
        {
            get { return (MovingAverageType)GetValue(MovingAverageShortProperty); }
            set { SetValue(MovingAverageShortProperty, value); }
        }

        /// <summary>
        /// <para>- Gets or sets which moving average type is used to calculate the long moving average in MACD calculations.</para>
        /// <para>Default value: Exponential</para>
        /// </summary>
        [Description("Gets or sets which moving average type is used to calculate the long moving average in MACD calculations.")]
        [DefaultValue(MovingAverageType.ExponentialMovingAverage)]
        public MovingAverageType MovingAverageLong
        {
            get { return (MovingAverageType)GetValue(MovingAverageLongProperty); }
            set { SetValue(MovingAverageLongProperty, value); }
        }

        /// <summary>
        /// <para>- Gets or sets which moving average type is used to calculate the signal line in MACD calculations.</para>
        /// <para>Default value: Exponential</para>
        /// </summary>
        [Description("Gets or sets which moving average type is used to calculate the signal line in MACD calculations.")]
        [DefaultValue(MovingAverageType.ExponentialMovingAverage)]
        public MovingAverageType MovingAverageSignal
        {
            get { return (MovingAverageType)GetValue(MovingAverageSignalProperty); }
            set { SetValue(MovingAverageSignalProperty, value); }
        }

        /// <summary>
        /// <para>- Gets or sets which moving average type is used to calculate the first Stochastic %K values.</para>
        /// <para>Default value: Exponential</para>
        /// </summary>
        [Description("Gets or sets which moving average type is used to calculate the first Stochastic %K values.")]
        [DefaultValue(MovingAverageType.ExponentialMovingAverage)]
        public MovingAverageType MovingAverageFirstStochK
        {
            get { return (MovingAverageType)GetValue(MovingAverageFirstStochKProperty); }
            set { SetValue(MovingAverageFirstStochKProperty, value); }
        }

        /// <summary>
        /// <para>- Gets or sets which moving average type is used to calculate the first Stochastic %D values.</para>
        /// <para>Default value: Exponential</para>
        /// </summary>
        [Description("Gets or sets which moving average type is used to calculate the first Stochastic %D values.")]
        [DefaultValue(MovingAverageType.ExponentialMovingAverage)]
        public MovingAverageType MovingAverageFirstStochD
        {
            get { return (MovingAverageType)GetValue(MovingAverageFirstStochDProperty); }
            set { SetValue(MovingAverageFirstStochDProperty, value); }
        }

        /// <summary>
        /// <para>- Gets or sets which moving average type is used to calculate the second Stochastic %K values.</para>
        /// <para>Default value: Exponential</para>
        /// </summary>
        [Description("Gets or sets which moving average type is used to calculate the second Stochastic %K values.")]
        [DefaultValue(MovingAverageType.ExponentialMovingAverage)]
        public MovingAverageType MovingAverageSecondStochK
        {
            get { return (MovingAverageType)GetValue(MovingAverageSecondStochKProperty); }
            set { SetValue(MovingAverageSecondStochKProperty, value); }
        }

        /// <summary>
        /// <para>- Gets or sets which moving average type is used to calculate the second Stochastic %D values.</para>
        /// <para>Default value: Exponential</para>
        /// </summary>
        [Description("Gets or sets which moving average type is used to calculate the second Stochastic %D values.")]
        [DefaultValue(MovingAverageType.ExponentialMovingAverage)]
        public MovingAverageType MovingAverageSecondStochD
        {
            get { return (MovingAverageType)GetValue(MovingAverageSecondStochDProperty); }
            set { SetValue(MovingAverageSecondStochDProperty, value); }
        }

        /// <summary>
        /// <para>- Gets or sets the width of the Schaff Trend Cycle line.</para>
        /// <para>Default value: 2</para>
        /// </summary>
        [Description("Gets or sets the width of the Schaff Trend Cycle line.")]
        [DefaultValue(DefaultLineWidth)]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }

        /// <summary>
        /// <para>- Gets or sets the line color.</para>
        /// <para>Default value: Definitions.AppearanceSettings.IndicatorPale</para>
        /// </summary>
        [Description("Gets or sets the line color.")]
        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }

        /// <summary>
        /// <para>- Indicator is clipped outside the segment it belongs to.</para>
        /// <para>Default value: True</para>
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }

        #endregion properties

        #region Callbacks

        private static void OnLongPeriodCountChangedStatic(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var schaffTrendCycleSignal = ((SchaffTrendCycleSignal)source);
            // _line is created only in Init, after OnAdd. Property sets before that, including
            // those in the constructor, therefore neither clamp nor trigger a recalculation.
            if (schaffTrendCycleSignal._line == null)
            {
                return;
            }
            if ((int)e.NewValue < 1)
            {
                // Writing the clamped value re-enters this callback with 1, which runs its own
                // data update. This call then goes on to update again. The clamp happens only
                // after the indicator is added, because of the return above.
                schaffTrendCycleSignal.LongPeriodCount = 1;
            }

            // Period changes need a full data recalculation, not just an appearance refresh.
            schaffTrendCycleSignal.Update(IndicatorUpdateFlags.Data);
        }

        private static void OnShortPeriodCountChangedStatic(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var schaffTrendCycleSignal = ((SchaffTrendCycleSignal)source);
            if (schaffTrendCycleSignal._line == null)
            {
                return;
            }
            if ((int)e.NewValue < 1)
            {
                schaffTrendCycleSignal.ShortPeriodCount = 1;
            }

            schaffTrendCycleSignal.Update(IndicatorUpdateFlags.Data);
        }

        private static void OnSignalPeriodCountChangedStatic(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var schaffTrendCycleSignal = (SchaffTrendCycleSignal)source;
            if (schaffTrendCycleSignal._line == null)
            {
                return;
            }
            if ((int)e.NewValue < 1)
            {
                schaffTrendCycleSignal.SignalPeriodCount = 1;
            }

            schaffTrendCycleSignal.Update(IndicatorUpdateFlags.Data);
        }

        private static void FirstStochasticPeriodsPropertyChangedStatic(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var schaffTrendCycleSignal = (SchaffTrendCycleSignal)source;
            if (schaffTrendCycleSignal._line == null)
            {
                return;
            }
            if ((int)e.NewValue < 1)
            {
                schaffTrendCycleSignal.FirstStochasticPeriods = 1;
            }

            schaffTrendCycleSignal.Update(IndicatorUpdateFlags.Data);
        }

        private static void FirstStochKPeriodsPropertyChangedStatic(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var schaffTrendCycleSignal = (SchaffTrendCycleSignal)source;
            if (schaffTrendCycleSignal._line == null)
            {
                return;
            }
            if ((int)e.NewValue < 1)
            {
                schaffTrendCycleSignal.FirstStochKPeriods = 1;
            }

            schaffTrendCycleSignal.Update(IndicatorUpdateFlags.Data);
        }

        private static void FirstStochDPeriodsPropertyChangedStatic(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var schaffTrendCycleSignal = (SchaffTrendCycleSignal)source;
            if (schaffTrendCycleSignal._line == null)
            {
                return;
            }
            if ((int)e.NewValue < 1)
            {
                schaffTrendCycleSignal.FirstStochDPeriods = 1;
            }

            schaffTrendCycleSignal.Update(IndicatorUpdateFlags.Data);
        }

        private static void SecondStochasticPeriodsPropertyChangedStatic(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var schaffTrendCycleSignal = (SchaffTrendCycleSignal)source;
            if (schaffTrendCycleSignal._line == null)
            {
                return;
            }
            if ((int)e.NewValue < 1)
            {
                schaffTrendCycleSignal.SecondStochasticPeriods = 1;
            }

            schaffTrendCycleSignal.Update(IndicatorUpdateFlags.Data);
        }

        private static void SecondStochKPeriodsPropertyChangedStatic(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var schaffTrendCycleSignal = (SchaffTrendCycleSignal)source;
            if (schaffTrendCycleSignal._line == null)
            {
                return;
            }
            if ((int)e.NewValue < 1)
            {
                schaffTrendCycleSignal.SecondStochKPeriods = 1;
            }

            schaffTrendCycleSignal.Update(IndicatorUpdateFlags.Data);
        }

        private static void SecondStochDPeriodsPropertyChangedStatic(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var schaffTrendCycleSignal = (SchaffTrendCycleSignal)source;
            if (schaffTrendCycleSignal._line == null)
            {
                return;
            }
            if ((int)e.NewValue < 1)
            {
                schaffTrendCycleSignal.SecondStochDPeriods = 1;
            }

            schaffTrendCycleSignal.Update(IndicatorUpdateFlags.Data);
        }

        private static void OnMovingAverageShortChangedStatic(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var schaffTrendCycleSignal = ((SchaffTrendCycleSignal)source);
            if (schaffTrendCycleSignal._line == null)
            {
                return;
            }
            // Changing the averaging type changes the values, so a data update is required.
            schaffTrendCycleSignal.Update(IndicatorUpdateFlags.Data);
        }

        private static void OnMovingAverageLongChangedStatic(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var schaffTrendCycleSignal = ((SchaffTrendCycleSignal)source);
            if (schaffTrendCycleSignal._line == null)
            {
                return;
            }
            schaffTrendCycleSignal.Update(IndicatorUpdateFlags.Data);
        }

        private static void OnMovingAverageSignalChangedStatic(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var schaffTrendCycleSignal = ((SchaffTrendCycleSignal)source);
            if (schaffTrendCycleSignal._line == null)
            {
                return;
            }
            schaffTrendCycleSignal.Update(IndicatorUpdateFlags.Data);
        }

        private static void OnMovingAverageFirstStochKChangedStatic(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var schaffTrendCycleSignal = ((SchaffTrendCycleSignal)source);
            if (schaffTrendCycleSignal._line == null)
            {
                return;
            }
            schaffTrendCycleSignal.Update(IndicatorUpdateFlags.Data);
        }

        private static void OnMovingAverageFirstStochDChangedStatic(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var schaffTrendCycleSignal = ((SchaffTrendCycleSignal)source);
            if (schaffTrendCycleSignal._line == null)
            {
                return;
            }
            schaffTrendCycleSignal.Update(IndicatorUpdateFlags.Data);
        }

        private static void OnMovingAverageSecondStochKChangedStatic(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var schaffTrendCycleSignal = ((SchaffTrendCycleSignal)source);
            if (schaffTrendCycleSignal._line == null)
            {
                return;
            }
            schaffTrendCycleSignal.Update(IndicatorUpdateFlags.Data);
        }

        private static void OnMovingAverageSecondStochDChangedStatic(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var schaffTrendCycleSignal = ((SchaffTrendCycleSignal)source);
            if (schaffTrendCycleSignal._line == null)
            {
                return;
            }
            schaffTrendCycleSignal.Update(IndicatorUpdateFlags.Data);
        }

        private static void LineWidthChangedStatic(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var schaffTrendCycleSignal = ((SchaffTrendCycleSignal)source);
            if (schaffTrendCycleSignal._line == null)
            {
                return;
            }

            // The restyle is deferred through DoBeginInvoke. The new width is taken from
            // e.NewValue, captured now, but the colour is read from LineColor when the action
            // runs.
            schaffTrendCycleSignal.Begin_InternalChange(() =>
            {
                ChartRoutines.UpdateLineAndPointStyle(schaffTrendCycleSignal._line, (double)e.NewValue, schaffTrendCycleSignal.LineColor);
                schaffTrendCycleSignal.Update(IndicatorUpdateFlags.Appearance);
            });

        }

        private static void LineColorChangedStatic(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var schaffTrendCycleSignal = ((SchaffTrendCycleSignal)source);
            if (schaffTrendCycleSignal._line == null)
            {
                return;
            }

            // The colour is deferred like the width. Both the line and the value label get the
            // captured new colour, so the two stay matched. The width is read when the action
            // runs.
            schaffTrendCycleSignal.Begin_InternalChange(() =>
            {
                ChartRoutines.UpdateLineAndPointStyle(schaffTrendCycleSignal._line, schaffTrendCycleSignal.LineWidth, (Color)e.NewValue);
                schaffTrendCycleSignal._segmentValueLabelHandler.SetValueLabelStyle((Color)e.NewValue);
                schaffTrendCycleSignal.Update(IndicatorUpdateFlags.Appearance);
            });

        }

        private static void LimitYChangedStatic(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var schaffTrendCycleSignal = ((SchaffTrendCycleSignal)source);
            if (schaffTrendCycleSignal._line == null)
            {
                return;
            }

            // Both the series and its value label get the same clipping flag, so that the label is
            // clipped like the line.
            schaffTrendCycleSignal.Begin_InternalChange(() =>
            {
                schaffTrendCycleSignal._line.LimitYToStackSegment = (bool)e.NewValue;
                schaffTrendCycleSignal._segmentValueLabelHandler.SetHidden((bool)e.NewValue);
                schaffTrendCycleSignal.Update(IndicatorUpdateFlags.Appearance);
            });

        }

        #endregion
    }
}

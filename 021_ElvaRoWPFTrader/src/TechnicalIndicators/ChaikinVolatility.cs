namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Media;
    using ElvaRo.WPF.Charting.SeriesXY;
    using ElvaRo.WPF.Charting.Axes;

    using ElvaRo.WPF.Trader.Routines;

    using System.ComponentModel;

    /// <summary>
    /// Segment indicator that draws one line with an axis value label. The calculation takes high
    /// and low arrays, and the high input can be replaced by a source indicator or an OHLC field.
    /// </summary>
    public class ChaikinVolatility : SegmentIndicator
    {
        #region Fields

        internal PointLineSeries pointLineSeriesIndicator;
        internal AxisX axisXIndicator;
        internal ValueLabelLine stackedAxisLabel;
        internal int lastInvalidDatapointCount;

        #endregion

        #region ChaikinVolatility constructor

        /// <summary>
        /// Base is built with no chart. Components are created later in InitializeHost, so every
        /// property callback must tolerate a null series.
        /// </summary>
        public ChaikinVolatility() :
            base(null, null)  // we don't know the source chart yet, set to null for now
        {
            this.Title = lhjoe.olsmo(40254);
            this.LineColor = Definitions.AppearanceSettings.IndicatorBlue;
        }

        #endregion

        #region Internal methods for initializing the indicator

        /// <summary>
        /// Instantiates and initializes the indicator series and stacked axis.
        /// </summary>
        private void InitializeIndicator()
        {
            // The series shares the segment's Y axis and the chart's AxisX2, so indicator points
            // line up with the source chart's X positions.
            this.pointLineSeriesIndicator = new PointLineSeries(this.OwnerView, this.axisXIndicator, this.yAxisSeg);
            this.pointLineSeriesIndicator.LineStyle.Width = LineWidth;
            this.pointLineSeriesIndicator.Title.Text = Title;
            this.pointLineSeriesIndicator.Tag = this;

            // Order matters: the series must be in the segment before clipping and style are
            // applied, and before RemoveHostComponents can remove it.
            this.OwnerView.PointLineSeries.Add(this.pointLineSeriesIndicator);

            // Initialize clipping
            pointLineSeriesIndicator.LimitYToStackSegment = LimitYToStackSegment;

            ChartRoutines.UpdateLineAndPointStyle(this.pointLineSeriesIndicator, LineWidth, LineColor);

            // Fixed starting range 0 to 100 for the segment axis.
            this.yAxisSeg.SetRange(0.0, 100.0);
            this.yAxisSeg.Title.Text = Title;

            // The label uses the same axes as the series, so its value lines up with the line's
            // last point.
            stackedAxisLabel = new ValueLabelLine(OwnerChart, axisXIndicator, yAxisSeg);
            stackedAxisLabel.SetValueLabelStyle(this.LineColor);
            stackedAxisLabel.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(stackedAxisLabel);

            // Set last, so PerformOnChartThreadIfInitialized runs property changes only once every
            // component exists.
            this.IsInitialized = true;
        }

        #endregion

        #region Internal methods for IndicatorHost interface

        /// <summary>
        /// Called when this indicator is assigned to a source chart. The method will instantiate and initialize all the
        /// necessary containers and components for this indicator.
        /// </summary>
        internal override void CompleteWithChart(TradingChart _ownerChart)
        {
            // Base call first, because ParentChart is read right after it and is null until the
            // host is assigned.
            base.CompleteWithChart(_ownerChart);

            // The axisX used in indicator calculations is the same as source charts axisX2
            this.axisXIndicator = OwnerChart.xAxisMain;

            // Must follow the axisXIndicator assignment, or the series and label would be built
            // with a null X axis.
            this.InitializeIndicator();
        }

        /// <summary>
        /// Removes all the child components of this indicator from the hosting chart. This method will
        /// be called automatically by internal program events and there's no need to call this manually.
        /// </summary>
        internal override void OnRemove()
        {
            // Remove from the segment before Dispose, so the chart never holds a disposed series.
            this.OwnerView.PointLineSeries.Remove(this.pointLineSeriesIndicator);
            this.pointLineSeriesIndicator.Dispose();

            stackedAxisLabel.Close();

            // Base teardown runs last, because the calls above still need StackSegment.
            base.OnRemove();
        }

        /// <summary>
        /// Gets the description of the indicator.
        /// </summary>
        internal override string GetSeriesTitle(SeriesBaseXY _seriesSource)
        {
            return this.Title;
        }

        /// <summary>
        /// Get the required number of datapoints the source needs to have. If the source has a smaller amount of datapoints, the
        /// indicator won't get calculated at all.
        /// </summary>
        /// <param name="_seriesSource">Source series the indicator is receiving data from</param>
        /// <returns>Required amount of datapoints</returns>
        internal override int GetFirstPointIndex(SeriesBaseXY _seriesSource = null)
        {
            // This is the count of leading source points with no result, set by the last
            // CalculateValues. It is 0 before the first calculation and after a null result.
            return this.lastInvalidDatapointCount;
        }

        #endregion

        #region Indicator values

        /// <summary>
        /// Gets the calculated values of the indicator line.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            // Reads back what was plotted, so a downstream indicator always sees the values of the
            // latest UpdateSeriesPoints.
            return new double[][] { this.pointLineSeriesIndicator.GetYValues() };
        }

        /// <summary>
        /// Calculates the Chaikin Volatility values. The first source is replaced by the selected source indicator
        /// or OHLC field, if one is set.
        /// </summary>
        internal double[] CalculateValues(double[] _highValues, double[] _lowValues)
        {
            // sourceCount is taken from the high array before any replacement. A replacement
            // source of a different length would shift lastInvalidDatapointCount.
            double[] sourceValues = _highValues;
            int sourceCount = sourceValues.Length;
            this.indicatorOffset = 0;
            double[] result;

            if (this._source != null)
            {
                double[][] indicatorValues = this._source.GetIndicatorValues();
                // An out-of-range value index falls back to the first output array instead of
                // throwing.
                if (this._seriesIndex < 0 || this._seriesIndex + 1 > indicatorValues.Length)
                {
                    this._seriesIndex = 0;
                }
                sourceValues = indicatorValues[this._seriesIndex];
                // The source indicator's own offset is inherited, so chained indicators accumulate
                // their X shift.
                this.indicatorOffset = this._source.indicatorOffset;
            }
            else if (this._ohlcField.HasValue)
            {
                OhlcData[] data = OwnerChart.GetCurrentData();
                switch (this._ohlcField.Value)
                {
                    case OhlcField.Open:
                        sourceValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(data);
                        break;
                    case OhlcField.High:
                        sourceValues = OhlcDataRoutines.GetHighValuesFromOhlcData(data);
                        break;
                    case OhlcField.Low:
                        sourceValues = OhlcDataRoutines.GetLowValuesFromOhlcData(data);
                        break;
                    case OhlcField.Close:
                        sourceValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(data);
                        break;
                    case OhlcField.Volume:
                        sourceValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data);
                        break;
                    case OhlcField.OpenInterest:
                        sourceValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data);
                        break;
                }
            }

            // Only the first input is replaced. _lowValues always comes from the caller.
            result = TechnicalAnalysisRoutines.CalculateChaikinVolatility(sourceValues, _lowValues, PeriodCount, PeriodCountMA, this.MovingAverageType);
            if (result != null)
            {
                // Example: 100 source points and 81 results give 19 invalid points. The first
                // result is then drawn 19 positions to the right.
                this.lastInvalidDatapointCount = sourceCount - result.Length;
            }
            else
            {
                this.lastInvalidDatapointCount = 0;
            }
            return result;
        }

        /// <summary>
        /// Replaces the points of the indicator line with the calculated values and notifies the other indicators.
        /// </summary>
        internal void UpdateSeriesPoints(double[] _xValues, double[] _yValues)
        {
            this.pointLineSeriesIndicator.Clear();

            if (_xValues != null && _yValues != null)
            {
                double[] xValues = new double[_yValues.Length];
                for (int i = 0; i < _yValues.Length; i++)
                {
                    // Take each X the warm-up points plus the inherited offset on. Example:
                    // value 0, 19 invalid points and offset 5 give _xValues[24]. The caller's X array must have
                    // that many more entries than the Y array.
                    xValues[i] = _xValues[i + this.lastInvalidDatapointCount + this.indicatorOffset];
                }
                this.pointLineSeriesIndicator.AddPoints(xValues, _yValues, false);
                // Label shows the newest value. An empty non-null Y array would index -1 here.
                this.stackedAxisLabel.SetValue(_yValues[_yValues.Length - 1]);
            }
            else
            {
                // double.MaxValue marks "no value" for the label when there is nothing to plot.
                this.stackedAxisLabel.SetValue(double.MaxValue);
            }

            // Every indicator on the chart is notified, including this one. Each decides whether
            // it uses this one as its source.
            foreach (Indicator indicator in OwnerChart.Indicators)
            {
                indicator.SignalDataChange(this);
            }
            this.PerformReset();
        }

        internal override void SetValueLabelStyle(ValueLabelType _valueLabelType)
        {
            this.stackedAxisLabel.ConfigValueLabelType(_valueLabelType);
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets the period count use in the Chaikin Volatility calculation. Param must be at least 1.
        /// </summary>
        [Description("The number of time periods in the Chaikin Volatility calculation, set to 10 periods by default."),
         DefaultValue(10)]
        public int PeriodCount
        {
            get { return (int)GetValue(PeriodCountProperty); }
            set { SetValue(PeriodCountProperty, value); }
        }
        /// <summary>
        /// Gets or sets the period count to be used in the moving average used in Chaikin Volatility. Param must be at least 1.
        /// </summary>
        [Description("The number of time periods for the moving average used in Chaikin Volatility calculations, set to 10 periods by default."),
        DefaultValue(10)]
        public int PeriodCountMA
        {
            get { return (int)GetValue(PeriodCountMAProperty); }
            set { SetValue(PeriodCountMAProperty, value); }
        }
        /// <summary>
        /// Gets or sets which Moving Average to use in the Chaikin Volatility calculation.
        /// </summary>
        [Description("Gets or sets which moving average is used during Chaikin Volatility calculations. Uses Exponential Moving Average by default."),
         DefaultValue(MovingAverageType.ExponentialMovingAverage)]
        public MovingAverageType MovingAverageType
        {
            get { return (MovingAverageType)GetValue(MovingAverageTypeProperty); }
            set { SetValue(MovingAverageTypeProperty, value); }
        }
        /// <summary>
        /// Gets or sets the color of the Chaikin Volatility indicator line
        /// </summary>
        [Description("Gets or sets the color of the Chaikin Volatility line.")]
        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }
        /// <summary>
        /// Gets or sets the width of the Chaikin Volatility indicator line
        /// </summary>
        [Description("Gets or sets the width of the Chaikin Volatility line."),
         DefaultValue(2.0)]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }
        /// <summary>
        /// Determines whether indicator is clipped outside the segment it belongs to.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to."),
         DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }

        #endregion

        #region Event handlers for dependency properties

        /// <summary>
        /// Values below 1 are written back as 1. The setter re-enters this callback, so Update can
        /// run twice for one change.
        /// </summary>
        private static void periodCountProperty_PropertyChanged(DependencyObject _dependencyObject, DependencyPropertyChangedEventArgs _e)
        {
            ChaikinVolatility indicator = (ChaikinVolatility)_dependencyObject;

            // Before InitializeHost there is no series, so the value is only stored and no
            // recalculation happens.
            if (indicator.pointLineSeriesIndicator == null)
            {
                return;
            }

            if ((int)_e.NewValue < 1)
            {
                indicator.PeriodCount = 1;
            }
            indicator.Update(IndicatorUpdateFlags.Data);
        }
        /// <summary>
        /// Same clamp to at least 1 and the same re-entrant update as PeriodCount.
        /// </summary>
        private static void periodCountMAProperty_PropertyChanged(DependencyObject _dependencyObject, DependencyPropertyChangedEventArgs _e)
        {
            ChaikinVolatility indicator = (ChaikinVolatility)_dependencyObject;

            if (indicator.pointLineSeriesIndicator == null)
            {
                return;
            }

            if ((int)_e.NewValue < 1)
            {
                indicator.PeriodCountMA = 1;
            }
            indicator.Update(IndicatorUpdateFlags.Data);
        }
        private static void movingAverageTypeProperty_PropertyChanged(DependencyObject _dependencyObject, DependencyPropertyChangedEventArgs _e)
        {
            ChaikinVolatility indicator = (ChaikinVolatility)_dependencyObject;

            if (indicator.pointLineSeriesIndicator == null)
            {
                return;
            }

            indicator.Update(IndicatorUpdateFlags.Data);
        }
        /// <summary>
        /// Colour, width and clipping only trigger an Appearance update. They never recalculate
        /// data.
        /// </summary>
        private static void lineColorProperty_PropertyChanged(DependencyObject _dependencyObject, DependencyPropertyChangedEventArgs _e)
        {
            ChaikinVolatility indicator = (ChaikinVolatility)_dependencyObject;
            if (indicator.pointLineSeriesIndicator == null)
            {
                return;
            }

            // Execute change on chart thread
            indicator.Begin_InternalChange(delegate()
            {
                // The new value is read from the event args, because inside the delegate the
                // property could have changed again.
                ChartRoutines.UpdateLineAndPointStyle(indicator.pointLineSeriesIndicator, indicator.LineWidth, (Color)_e.NewValue);
                indicator.stackedAxisLabel.SetValueLabelStyle((Color)_e.NewValue);
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });                       
        }
        private static void lineWidthProperty_PropertyChanged(DependencyObject _dependencyObject, DependencyPropertyChangedEventArgs _e)
        {
            ChaikinVolatility indicator = (ChaikinVolatility)_dependencyObject;
            if (indicator.pointLineSeriesIndicator == null)
            {
                return;
            }

            // Execute change on chart thread
            indicator.Begin_InternalChange(delegate()
            {
                ChartRoutines.UpdateLineAndPointStyle(indicator.pointLineSeriesIndicator, (double)_e.NewValue, indicator.LineColor);
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });    
        }
        private static void limitYToStackSegmentProperty_PropertyChanged(DependencyObject _dependencyObject, DependencyPropertyChangedEventArgs _e)
        {
            ChaikinVolatility indicator = (ChaikinVolatility)_dependencyObject;
            if (indicator.pointLineSeriesIndicator == null)
            {
                return;
            }

            // Execute change on chart thread
            indicator.Begin_InternalChange(delegate()
            {
                indicator.pointLineSeriesIndicator.LimitYToStackSegment = (bool)_e.NewValue;
                indicator.stackedAxisLabel.SetHidden((bool)_e.NewValue);
                indicator.Update(IndicatorUpdateFlags.Appearance);
            }); 
        }

        #endregion

        #region Public dependency properties

        /// <summary>
        /// Default 10 must stay in step with the DefaultValue attribute on PeriodCount.
        /// </summary>
        public static readonly DependencyProperty PeriodCountProperty = DependencyProperty.Register(
            lhjoe.olsmo(40478),
            typeof(int),
            typeof(ChaikinVolatility),
            new PropertyMetadata(10, new PropertyChangedCallback(periodCountProperty_PropertyChanged)));
        public static readonly DependencyProperty PeriodCountMAProperty = DependencyProperty.Register(
            lhjoe.olsmo(40466),
            typeof(int),
            typeof(ChaikinVolatility),
            new PropertyMetadata(10, new PropertyChangedCallback(periodCountMAProperty_PropertyChanged)));
        public static readonly DependencyProperty MovingAverageTypeProperty = DependencyProperty.Register(
            lhjoe.olsmo(40500),
            typeof(MovingAverageType),
            typeof(ChaikinVolatility),
            new PropertyMetadata(MovingAverageType.ExponentialMovingAverage, new PropertyChangedCallback(movingAverageTypeProperty_PropertyChanged)));
        /// <summary>
        /// The constructor also assigns IndicatorBlue, so the callback sees no change and exits
        /// early on the null series.
        /// </summary>
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register(
            lhjoe.olsmo(40518),
            typeof(Color),
            typeof(ChaikinVolatility),
            new PropertyMetadata(Definitions.AppearanceSettings.IndicatorBlue, new PropertyChangedCallback(lineColorProperty_PropertyChanged)));
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register(
            lhjoe.olsmo(40536),
            typeof(double),
            typeof(ChaikinVolatility),
            new PropertyMetadata(2.0, new PropertyChangedCallback(lineWidthProperty_PropertyChanged)));
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register(
            lhjoe.olsmo(40530),
            typeof(bool),
            typeof(ChaikinVolatility),
            new PropertyMetadata(true, new PropertyChangedCallback(limitYToStackSegmentProperty_PropertyChanged)));

        #endregion
    }
}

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
    /// Segment oscillator with a horizontal base line at zero. It takes one input array, which can
    /// be replaced by a source indicator or an OHLC field.
    /// </summary>
    public class ChandeForecastOscillator : SegmentIndicator
    {
        #region Fields

        internal PointLineSeries pointLineSeriesIndicator;
        internal ConstantLine stackedBaseLine;
        internal AxisX axisXIndicator;
        internal ValueLabelLine stackedAxisLabel;
        internal int lastInvalidDatapointCount;

        #endregion

        #region ChandeForecastOscillator constructor

        /// <summary>
        /// Base is built with no chart. The series, base line and label exist only after
        /// InitializeHost, so callbacks must check for null.
        /// </summary>
        public ChandeForecastOscillator() :
            base(null, null)  // we don't know the source chart yet, set to null for now
        {
            this.Title = lhjoe.olsmo(40569);
            this.LineColor = Definitions.AppearanceSettings.IndicatorRed;
        }

        #endregion

        #region Internal methods for initializing the indicator

        /// <summary>
        /// Instantiates and initializes the indicator series and stacked axis.
        /// </summary>
        private void InitializeIndicator()
        {
            this.pointLineSeriesIndicator = new PointLineSeries(this.OwnerView, this.axisXIndicator, this.yAxisSeg);
            this.pointLineSeriesIndicator.LineStyle.Width = LineWidth;
            this.pointLineSeriesIndicator.Title.Text = Title;
            this.pointLineSeriesIndicator.Tag = this;

            this.OwnerView.PointLineSeries.Add(this.pointLineSeriesIndicator);

            // ConstantLine for base center
            this.stackedBaseLine = new ConstantLine(this.OwnerView, this.axisXIndicator, this.yAxisSeg);
            this.stackedBaseLine.LineStyle.Width = 1.0;
            this.stackedBaseLine.LineStyle.Color = Definitions.AppearanceSettings.MacdBaseLineColor;
            this.stackedBaseLine.AllowUserInteraction = false;
            this.stackedBaseLine.Value = 0.0;
            this.stackedBaseLine.ShowInLegendBox = false;
            this.stackedBaseLine.Behind = true;

            this.OwnerView.ConstantLines.Add(this.stackedBaseLine);

            // Initialize clipping
            pointLineSeriesIndicator.LimitYToStackSegment = stackedBaseLine.LimitYToStackSegment = LimitYToStackSegment;

            ChartRoutines.UpdateLineAndPointStyle(this.pointLineSeriesIndicator, LineWidth, LineColor);

            // Fixed starting range 0 to 100, so the zero base line sits at the lower edge.
            this.yAxisSeg.SetRange(0.0, 100.0);
            this.yAxisSeg.Title.Text = Title;

            stackedAxisLabel = new ValueLabelLine(OwnerChart, axisXIndicator, yAxisSeg);
            stackedAxisLabel.SetValueLabelStyle(this.LineColor);
            stackedAxisLabel.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(stackedAxisLabel);

            // Set last, so deferred property work runs only once the series, line and label all
            // exist.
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
            // Base call first, because ParentChart comes from the host assignment.
            base.CompleteWithChart(_ownerChart);

            // The axisX used in indicator calculations is the same as source charts axisX2
            this.axisXIndicator = OwnerChart.xAxisMain;

            // Needs axisXIndicator already set.
            this.InitializeIndicator();
        }

        /// <summary>
        /// Removes all the child components of this indicator from the hosting chart. This method will
        /// be called automatically by internal program events and there's no need to call this manually.
        /// </summary>
        internal override void OnRemove()
        {
            this.OwnerView.PointLineSeries.Remove(this.pointLineSeriesIndicator);
            this.pointLineSeriesIndicator.Dispose();
            // The base line is owned by this indicator, so it is removed and disposed alongside
            // the series.
            this.OwnerView.ConstantLines.Remove(this.stackedBaseLine);
            this.stackedBaseLine.Dispose();

            stackedAxisLabel.Close();

            // Base teardown last, because StackSegment is still used above.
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
            // This is the count of leading points with no result from the last calculation. It is
            // 0 before any calculation or after a null result.
            return this.lastInvalidDatapointCount;
        }

        #endregion

        #region Indicator values

        /// <summary>
        /// Gets the calculated values of the indicator line.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            return new double[][] { this.pointLineSeriesIndicator.GetYValues() };
        }

        /// <summary>
        /// Calculates the Chande Forecast Oscillator values. The source is replaced by the selected source indicator
        /// or OHLC field, if one is set.
        /// </summary>
        internal double[] CalculateValues(double[] _sourceValues)
        {
            // The count is read before the input may be replaced, so a replacement of a different
            // length skews the invalid count.
            int sourceCount = _sourceValues.Length;
            this.indicatorOffset = 0;
            double[] result;

            if (this._source != null)
            {
                double[][] indicatorValues = this._source.GetIndicatorValues();
                // An invalid value index falls back to the first output instead of throwing.
                if (this._seriesIndex < 0 || this._seriesIndex + 1 > indicatorValues.Length)
                {
                    this._seriesIndex = 0;
                }
                _sourceValues = indicatorValues[this._seriesIndex];
                // The source indicator's offset is carried over, so X positions chain through
                // stacked indicators.
                this.indicatorOffset = this._source.indicatorOffset;
            }
            else if (this._ohlcField.HasValue)
            {
                OhlcData[] data = OwnerChart.GetCurrentData();
                switch (this._ohlcField.Value)
                {
                    case OhlcField.Open:
                        _sourceValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(data);
                        break;
                    case OhlcField.High:
                        _sourceValues = OhlcDataRoutines.GetHighValuesFromOhlcData(data);
                        break;
                    case OhlcField.Low:
                        _sourceValues = OhlcDataRoutines.GetLowValuesFromOhlcData(data);
                        break;
                    case OhlcField.Close:
                        _sourceValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(data);
                        break;
                    case OhlcField.Volume:
                        _sourceValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data);
                        break;
                    case OhlcField.OpenInterest:
                        _sourceValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data);
                        break;
                }
            }

            // PeriodCount is kept at 2 or more by its callback once the indicator is hosted.
            result = TechnicalAnalysisRoutines.CalculateChandeForecastOscillator(_sourceValues, PeriodCount);
            if (result != null)
            {
                // Example: 50 inputs and 37 outputs give 13 points with no value. Those points are
                // skipped on the X axis.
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
                    // X is taken the warm-up count plus the inherited offset on. Example: value 3,
                    // 13 invalid points and offset 0 give _xValues[16].
                    xValues[i] = _xValues[i + this.lastInvalidDatapointCount + this.indicatorOffset];
                }
                this.pointLineSeriesIndicator.AddPoints(xValues, _yValues, false);
                // Label takes the last value. It relies on a non-empty Y array.
                this.stackedAxisLabel.SetValue(_yValues[_yValues.Length - 1]);
            }
            else
            {
                // double.MaxValue tells the label there is no value to show.
                this.stackedAxisLabel.SetValue(double.MaxValue);
            }

            // All chart indicators are told about the update, so anything using this one as its
            // source can recalculate.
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
        /// Gets or sets the period count for CFO calculation. Param must be at least 2.
        /// </summary>
        [Description("The number of time periods in the Chande Forecast Oscillator calculations."),
         DefaultValue(14)]
        public int PeriodCount
        {
            get { return (int)GetValue(PeriodCountProperty); }
            set { SetValue(PeriodCountProperty, value); }
        }
        /// <summary>
        /// Gets or sets the color of the Chande Forecast Oscillator indicator line
        /// </summary>
        [Description("Gets or sets the color of the Chande Forecast Oscillator line.")]
        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }
        /// <summary>
        /// Gets or sets the width of the Chande Forecast Oscillator indicator line
        /// </summary>
        [Description("Gets or sets the width of the Chande Forecast Oscillator line."),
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
        /// The minimum is 2, unlike the minimum of 1 in the other indicator. Writing back 2
        /// re-enters this callback.
        /// </summary>
        private static void periodCountProperty_PropertyChanged(DependencyObject _dependencyObject, DependencyPropertyChangedEventArgs _e)
        {
            ChandeForecastOscillator indicator = (ChandeForecastOscillator)_dependencyObject;

            if (indicator.pointLineSeriesIndicator == null)
            {
                return;
            }

            // Example: setting the value to 0 stores 2, then recalculates with 2.
            if ((int)_e.NewValue < 2)
            {
                indicator.PeriodCount = 2;
            }
            indicator.Update(IndicatorUpdateFlags.Data);
        }
        private static void lineColorProperty_PropertyChanged(DependencyObject _dependencyObject, DependencyPropertyChangedEventArgs _e)
        {
            ChandeForecastOscillator indicator = (ChandeForecastOscillator)_dependencyObject;
            if (indicator.pointLineSeriesIndicator == null)
            {
                return;
            }

            // Execute change on chart thread
            indicator.Begin_InternalChange(delegate()
            {
                ChartRoutines.UpdateLineAndPointStyle(indicator.pointLineSeriesIndicator, indicator.LineWidth, (Color)_e.NewValue);
                indicator.stackedAxisLabel.SetValueLabelStyle((Color)_e.NewValue);
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });                       
        }
        private static void lineWidthProperty_PropertyChanged(DependencyObject _dependencyObject, DependencyPropertyChangedEventArgs _e)
        {
            ChandeForecastOscillator indicator = (ChandeForecastOscillator)_dependencyObject;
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
        /// <summary>
        /// The base line is clipped with the series, so the zero line never extends past the
        /// segment when the series doesn't.
        /// </summary>
        private static void limitYToStackSegmentProperty_PropertyChanged(DependencyObject _dependencyObject, DependencyPropertyChangedEventArgs _e)
        {
            ChandeForecastOscillator indicator = (ChandeForecastOscillator)_dependencyObject;
            if (indicator.pointLineSeriesIndicator == null)
            {
                return;
            }

            // Execute change on chart thread
            indicator.Begin_InternalChange(delegate()
            {
                indicator.pointLineSeriesIndicator.LimitYToStackSegment = (bool)_e.NewValue;
                indicator.stackedBaseLine.LimitYToStackSegment = (bool)_e.NewValue;
                indicator.stackedAxisLabel.SetHidden((bool)_e.NewValue);
                indicator.Update(IndicatorUpdateFlags.Appearance);
            }); 
        }

        #endregion

        #region Public dependency properties

        /// <summary>
        /// Default 14 must match the DefaultValue attribute on PeriodCount.
        /// </summary>
        public static readonly DependencyProperty PeriodCountProperty = DependencyProperty.Register(
            lhjoe.olsmo(40647),
            typeof(int),
            typeof(ChandeForecastOscillator),
            new PropertyMetadata(14, new PropertyChangedCallback(periodCountProperty_PropertyChanged)));
        /// <summary>
        /// The constructor assigns the same IndicatorRed before hosting, so the callback exits on
        /// the null series.
        /// </summary>
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register(
            lhjoe.olsmo(40667),
            typeof(Color),
            typeof(ChandeForecastOscillator),
            new PropertyMetadata(Definitions.AppearanceSettings.IndicatorRed, new PropertyChangedCallback(lineColorProperty_PropertyChanged)));
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register(
            lhjoe.olsmo(40685),
            typeof(double),
            typeof(ChandeForecastOscillator),
            new PropertyMetadata(2.0, new PropertyChangedCallback(lineWidthProperty_PropertyChanged)));
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register(
            lhjoe.olsmo(40693),
            typeof(bool),
            typeof(ChandeForecastOscillator),
            new PropertyMetadata(true, new PropertyChangedCallback(limitYToStackSegmentProperty_PropertyChanged)));

        #endregion
    }
}

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// Historical Volatility Index for technical analysis.
    /// </summary>
    public class HistoricalVolatilityIndex : SegmentIndicator
    {
        #region fields
        internal PointLineSeries lineSeries;
        private const string Abbreviation = "HVI";

        internal AxisX XAxis; //x values accessor axis for the indicator
        internal ValueLabelLine valueLabel; //Indicator dedicated X value label axis
        internal int leftOutValueCount; //amount of historical values that is left out of the indicator values

        #endregion fields

        #region constructor

        ///<summary>
        /// Creates a new instance of the <see cref="ElvaRo.WPF.Trader.TechnicalIndicators.HistoricalVolatilityIndex"/> class.
        /// </summary>
        public HistoricalVolatilityIndex()
            : base(null, null)
        {
            Title = "HVI";
            LineColor = Definitions.AppearanceSettings.IndicatorBlue;
        }
        #endregion constructor

        #region methods

        private void CreateSeries()
        {
            lineSeries = new PointLineSeries(OwnerView, XAxis, yAxisSeg);
            lineSeries.LineStyle.Width = LineWidth;
            lineSeries.Title.Text = Title;
            lineSeries.Tag = this;
            OwnerView.PointLineSeries.Add(lineSeries);

            lineSeries.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(lineSeries, LineWidth, LineColor);

            yAxisSeg.SetRange(0, 100);
            yAxisSeg.Title.Text = Title;

            valueLabel = new ValueLabelLine(OwnerChart, XAxis, yAxisSeg);
            valueLabel.SetValueLabelStyle(LineColor);
            valueLabel.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(valueLabel);

            IsInitialized = true;
        }

        ///<summary>
        /// Called when indicator is added to a stack segment
        ///</summary>
        internal override void CompleteWithChart(TradingChart chart)
        {
            base.CompleteWithChart(chart);
            // CreateSeries depends on XAxis, so it is assigned first.
            XAxis = OwnerChart.xAxisMain;

            CreateSeries();
        }

        ///<summary>
        /// Called when indicator is cleared or removed from all the stack segments
        ///</summary>
        internal override void OnRemove()
        {
            // Teardown runs before base.DetachFromChart, since it still depends on View and Chart.
            OwnerView.PointLineSeries.Remove(lineSeries);
            lineSeries.Dispose();

            valueLabel.Close();

            base.OnRemove();
        }

        ///<inheritdoc/>
        internal override string GetSeriesTitle(SeriesBaseXY series)
        {
            return Title;
        }

        ///<inheritdoc/>
        internal override int GetFirstPointIndex(SeriesBaseXY series = null)
        {
            return leftOutValueCount;
        }

        ///<summary>
        /// Gets the values of the indicator's data series as an array of arrays.
        ///</summary>
        public override double[][] GetIndicatorValues()
        {
            return new[] { lineSeries.GetYValues() };
        }

        ///<summary>
        /// Function to calculate indicator values.
        ///</summary>
        internal double[] CalculateValues(double[] values)
        {
            int valueCount = values.Length;
            // The offset is cleared on every calculation and is only set again when an indicator
            // is the source, so field and raw inputs plot unshifted.
            indicatorOffset = 0;

            if (_source != null)
            {
                double[][] indicatorValues = _source.GetIndicatorValues();
                // An index outside the available value arrays is reset to 0 and stored, so later
                // calculations use the first array as well.
                if (_seriesIndex < 0 || _seriesIndex + 1 > indicatorValues.Length)
                {
                    _seriesIndex = 0; //value out of range, default to the first one of the available values
                }
                values = indicatorValues[_seriesIndex];

                // Inheriting the source's offset keeps chained indicators lined up with the bars,
                // because each level adds its own left-out count on top of it.
                indicatorOffset = _source.indicatorOffset;
            }
            else if (_ohlcField != null)
            {
                // A field source replaces the passed values with the chart's current data. An
                // OhlcField value not listed here keeps the passed values.
                OhlcData[] ohlcData = OwnerChart.GetCurrentData();
                switch (_ohlcField)
                {
                    case OhlcField.Open:
                        values = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcData);
                        break;

                    case OhlcField.High:
                        values = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                        break;

                    case OhlcField.Low:
                        values = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                        break;

                    case OhlcField.Close:
                        values = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcData);
                        break;

                    case OhlcField.Volume:
                        values = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData);
                        break;

                    case OhlcField.OpenInterest:
                        values = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcData);
                        break;
                }
            }

            // All four calculation settings are read at the moment of calculation. Changing any of
            // them only has an effect through the Data update that their change callbacks request.
            double[] result = TechnicalAnalysisRoutines.CalculateHistoricalVolatilityIndex(values, PeriodCount, PeriodsPerYear, StandardDeviations, UseMovingAverage);
            if (result != null)
            {
                // The count is taken against the length of the values argument before any source
                // replaced it. If a source indicator or price field has a different length, the
                // shift follows the original length. For 200 inputs and 186 results the count is
                // 14.
                leftOutValueCount = valueCount - result.Length;
            }
            else
            {
                // A null result resets the count, so an earlier shift does not carry over to the
                // next SetValues call.
                leftOutValueCount = 0;
            }

            return result;
        }

        ///<summary>
        /// Adds the given indicator data to the indicator series and x-axis.
        ///</summary>
        internal void SetValues(double[] xIndices, double[] values)
        {
            lineSeries.Clear();
            if (xIndices != null && values != null)
            {
                var xValues = new double[values.Length];
                for (var i = 0; i < values.Length; i++)
                {
                    // Points take the X past the count of values the volatility calculation
                    // consumed, plus the source indicator's offset, so each value sits under the
                    // bar it belongs to. With PeriodCount 14 and 14 leading values dropped,
                    // result[0] is drawn at xIndices[14]. This assumes xIndices has those plus
                    // values.Length entries.
                    xValues[i] = xIndices[i + leftOutValueCount + indicatorOffset];
                }
                lineSeries.AddPoints(xValues, values, false);

                // The label shows the newest value, which needs at least one value to be present.
                valueLabel.SetValue(values[values.Length - 1]);
            }
            else
            {
                // Without data, the label is given double.MaxValue instead of a last value.
                valueLabel.SetValue(double.MaxValue);
            }

            // All chart indicators are notified so that any indicator using this one as its source
            // can recalculate.
            foreach (Indicator indicator in OwnerChart.Indicators)
            {
                indicator.SignalDataChange(this);
            }
            PerformReset();
        }

        ///<inheritdoc/>
        internal override void SetValueLabelStyle(ValueLabelType labelType)
        {
            valueLabel.ConfigValueLabelType(labelType);
        }
        #endregion methods

        #region DependencyProperties

        /// <summary>
        /// Period count used in the calculations of the HistoricalVolatilityIndex indicator values.
        /// </summary>
        [Description("The number of time periods in the Historical Volatility Index calculations, set to 14 periods by default.")]
        [DefaultValue(14)]
        public int PeriodCount
        {
            get
            {
                return (int)GetValue(PeriodCountProperty);
            }
            set
            {
                SetValue(PeriodCountProperty, value);
            }
        }
        /// <summary>
        /// Identifies the <see cref="PeriodCount"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PeriodCountProperty = DependencyProperty.Register(
            "PeriodCount",
            typeof(int),
            typeof(HistoricalVolatilityIndex),
            new PropertyMetadata(14, (d, e) =>
            {
                var c = (HistoricalVolatilityIndex)d;
                // Before the indicator is attached there is nothing to recalculate. The stored
                // value is used once the series exists, and it is not clamped at that point.
                if (c.lineSeries == null) { return; }

                // A value below 1 is clamped by setting the property again, which runs this
                // callback a second time with 1. The first pass still continues and requests its
                // own Data update, so two updates follow.
                if ((int)e.NewValue < 1) //if user tries to set the value below 1, set it to 1 instead
                {
                    // Writing the property back also keeps the stored value at 1, not only the
                    // value used in the calculation.
                    c.PeriodCount = 1;
                }
                c.Update(IndicatorUpdateFlags.Data);
            }));

        /// <summary>
        /// Number of periods per year used for annualizing the HistoricalVolatilityIndex indicator values.
        /// </summary>
        [Description("The number of time periods used for annualizing the indicator, set to 252 periods by default.")]
        [DefaultValue(252)]
        public int PeriodsPerYear
        {
            get
            {
                return (int)GetValue(PeriodsPerYearProperty);
            }
            set
            {
                SetValue(PeriodsPerYearProperty, value);
            }
        }
        /// <summary>
        /// Identifies the <see cref="PeriodsPerYear"/> dependency property.
        /// </summary>

        public static readonly DependencyProperty PeriodsPerYearProperty = DependencyProperty.Register(
            "PeriodsPerYear",
            typeof(int),
            typeof(HistoricalVolatilityIndex),
            new PropertyMetadata(252, (d, e) =>
            {
                var c = (HistoricalVolatilityIndex)d;
                if (c.lineSeries == null) { return; }

                // This clamps below 1 the same way as PeriodCount, through a write-back that
                // triggers this callback again, so two Data updates are requested.
                if ((int)e.NewValue < 1) //if user tries to set the value below 1, set it to 1 instead
                {
                    c.PeriodsPerYear = 1;
                }
                c.Update(IndicatorUpdateFlags.Data);
            }));

        /// <summary>
        /// Standard deviations used in the calculations of HistoricalVolatilityIndex value.
        /// </summary>
        [Description("Get or set the number of standard deviations used in calculations, default value 1 (no multiplying).")]
        [DefaultValue(1.0)]
        public double StandardDeviations
        {
            get
            {
                return (double)GetValue(StandardDeviationsProperty);
            }
            set
            {
                SetValue(StandardDeviationsProperty, value);
            }
        }
        /// <summary>
        /// Identifies the <see cref="StandardDeviations"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty StandardDeviationsProperty = DependencyProperty.Register(
            "StandardDeviations",
            typeof(double),
            typeof(HistoricalVolatilityIndex),
            new PropertyMetadata(1.0, (d, e) =>
            {
                var c = (HistoricalVolatilityIndex)d;
                // The value is passed on unchecked, so zero or negative multipliers reach the
                // calculation as they are.
                if (c.lineSeries == null) { return; }

                // Changes to the calculation settings request a Data update directly. The
                // appearance callbacks instead wrap their work in ExecuteAction.
                c.Update(IndicatorUpdateFlags.Data);
            }));

        /// <summary>
        /// Line color of the indicator. Only used when indicator is shown as line in the chart.
        /// </summary>
        [Description("Gets or sets the color of the Historical Volatility Index line.")]
        public Color LineColor
        {
            get
            {
                return (Color)GetValue(LineColorProperty); 
            }
            set
            {
                SetValue(LineColorProperty, value); 
            }
        }
        ///<summary>
        /// Identifies the <see cref="LineColor"/> dependency property.
        ///</summary>
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register(
            "LineColor",
            typeof(Color),
            typeof(HistoricalVolatilityIndex),
            new PropertyMetadata(Definitions.AppearanceSettings.IndicatorBlue, (d, e) =>
            {
                var c = (HistoricalVolatilityIndex)d;
                // Before attachment there is no series to restyle. CreateSeries applies the
                // current colour when it runs.
                if (c.lineSeries == null) { return; }

                c.Begin_InternalChange(() =>
                {
                    ChartRoutines.UpdateLineAndPointStyle(c.lineSeries, c.LineWidth, (Color)e.NewValue);
                    // The label colour is kept equal to the line colour so the label can be
                    // matched to its line.
                    c.valueLabel.SetValueLabelStyle((Color)e.NewValue);
                    c.Update(IndicatorUpdateFlags.Appearance);
                });
            }));

        /// <summary>
        /// Line width of the indicator. Only used when indicator is shown as line in the chart.
        /// </summary>
        [Description("Gets or sets the width of the Historical Volatility Index line.")]
        [DefaultValue(2.0)]
        public double LineWidth
        {
            get
            {
                return (double)GetValue(LineWidthProperty); 
            }
            set
            {
                SetValue(LineWidthProperty, value); 
            }
        }
        /// <summary>
        /// Identifies the <see cref="LineWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register(
            "LineWidth",
            typeof(double),
            typeof(HistoricalVolatilityIndex),
            new PropertyMetadata(2.0, (d, e) =>
            {
                var c = (HistoricalVolatilityIndex)d;
                if (c.lineSeries == null) { return; }

                c.Begin_InternalChange(() =>
                {
                    ChartRoutines.UpdateLineAndPointStyle(c.lineSeries, (double)e.NewValue, c.LineColor);
                    c.Update(IndicatorUpdateFlags.Appearance);
                });
            }));

        /// <summary>
        /// Boolean value on whether to use Simple Moving Average to smooth out the StandardDeviations values or not.
        /// </summary>
        [Description("Gets or sets whether Simple Moving average is used to smooth the standard deviations values during the calculations.")]
        [DefaultValue(true)]
        public bool UseMovingAverage
        {
            get
            {
                return (bool)GetValue(UseMovingAverageProperty);
            }
            set
            {
                SetValue(UseMovingAverageProperty, value);
            }
        }
        /// <summary>
        /// Identifies the <see cref="UseMovingAverage"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty UseMovingAverageProperty = DependencyProperty.Register(
            "UseMovingAverage",
            typeof(bool),
            typeof(HistoricalVolatilityIndex),
            new PropertyMetadata(true, (d, e) =>
            {
                var c = (HistoricalVolatilityIndex)d;
                // Toggling smoothing changes how many leading values the calculation drops, and
                // the Data update recalculates leftOutValueCount.
                if (c.lineSeries == null) { return; }

                c.Update(IndicatorUpdateFlags.Data);
            }));

        /// <summary>
        /// Boolean value on whether to clip the vertical axis range to the range of the chart segment the indicator 
        /// belongs to or to be based on all the indicator data.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get
            {
                return (bool)GetValue(LimitYToStackSegmentProperty); 
            }
            set
            {
                SetValue(LimitYToStackSegmentProperty, value);
            }
        }
        /// <summary>
        /// Identifies the <see cref="LimitYToStackSegment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register(
            "LimitYToStackSegment",
            typeof(bool),
            typeof(HistoricalVolatilityIndex),
            new PropertyMetadata(true, (d, e) =>
            {
                var c = (HistoricalVolatilityIndex)d;
                if (c.lineSeries == null) { return; }

                c.Begin_InternalChange(() =>
                {
                    // The series and the label are given the same clipping setting, so the label
                    // follows the same axis range rule as its line.
                    c.lineSeries.LimitYToStackSegment = (bool)e.NewValue;
                    c.valueLabel.SetHidden((bool)e.NewValue);
                    c.Update(IndicatorUpdateFlags.Appearance);
                });
            }));

        #endregion DependencyProperties
    }
}

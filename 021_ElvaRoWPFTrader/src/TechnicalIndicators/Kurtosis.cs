/*
 * Draws a rolling kurtosis line in its own chart segment. When the chart attaches the indicator,
 * CompleteWithChart and CreateObjects build the line series, set up the segment's y-axis and add a
 * value label. OnRemove takes these down again. CalculateKurtosisValues picks the input, which is
 * another indicator's output, an OHLC field of the chart data, or else the array passed in; it
 * runs the calculation and records startIndex. UpdateData then places the results on the x-axis
 * from startIndex plus indicatorOffset, can shift them by -3, and signals every chart indicator.
 * GetIndicatorValues reads back the drawn y-values so other indicators can take this one as their
 * source.
 */
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;
using System;
using System.Windows;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    public partial class Kurtosis : SegmentIndicator
    {
        /// <summary>
        /// Default for MovingAverageType, also used by that property's DefaultValue attribute so
        /// the registered default and the attribute stay in step.
        /// </summary>
        private const MovingAverageType DEFAULT_MOVINGAVERAGETYPE = MovingAverageType.None;
        private const string INDICATOR_NAME = "Kurtosis";
        // Property & event backing variables.
        public static readonly DependencyProperty PeriodCountProperty = DependencyProperty.Register(nameof(PeriodCount), typeof(int), typeof(Kurtosis), new PropertyMetadata(20, PropertyChangedCallback_PeriodCount));
        public static readonly DependencyProperty MovingAverageTypeProperty = DependencyProperty.Register(nameof(MovingAverageType), typeof(MovingAverageType), typeof(Kurtosis), new PropertyMetadata(DEFAULT_MOVINGAVERAGETYPE, PropertyChangedCallback_MovingAverageType));
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register(nameof(LineColor), typeof(System.Windows.Media.Color), typeof(Kurtosis), new PropertyMetadata(Definitions.AppearanceSettings.IndicatorPale, PropertyChangedCallback_LineColor));
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register(nameof(LineWidth), typeof(double), typeof(Kurtosis), new PropertyMetadata((double)2, PropertyChangedCallback_LineWidth));
        public static readonly DependencyProperty ShowAsExcessKurtosisProperty = DependencyProperty.Register(nameof(ShowAsExcessKurtosis), typeof(bool), typeof(Kurtosis), new PropertyMetadata(true, PropertyChangedCallback_ShowAsExcessKurtosis));
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register(nameof(LimitYToStackSegment), typeof(bool), typeof(Kurtosis), new PropertyMetadata(true, PropertyChangedCallback_LimitYToStackSegment));

        /// <summary>
        /// Null until CreateObjects runs; every property callback checks it and does nothing while
        /// it is null.
        /// </summary>
        internal PointLineSeries kurtosisSeries;
        internal Charting.Axes.AxisX axisX;
        /// <summary>
        /// Value label added to the chart's volumeGridLines; it is hidden while
        /// LimitYToStackSegment is true.
        /// </summary>
        internal ValueLabelLine indicatorLabelInternal;
        /// <summary>
        /// Number of leading input values that have no kurtosis result; set by
        /// CalculateKurtosisValues and read by UpdateData and GetFirstPointIndex.
        /// </summary>
        internal int startIndex = 0;

        /// <summary>
        /// Both base parameters are null; the chart, view and axes are only bound later, in
        /// CompleteWithChart.
        /// </summary>
        public Kurtosis() : base(null, null)
        {
            // Init properties.
            Title = "Kurtosis";
            LineColor = Definitions.AppearanceSettings.IndicatorPale;
        }

        /// <summary>
        /// Uses OwnerView, OwnerChart, axisX and yAxisSeg, so it may only run from
        /// CompleteWithChart after the base attach. IsInitialized is set last, once every object
        /// exists.
        /// </summary>
        private void CreateObjects()
        {
            // Create point line series object.
            kurtosisSeries = new PointLineSeries(OwnerView, axisX, yAxisSeg);
            kurtosisSeries.LineStyle.Width = LineWidth;
            kurtosisSeries.Title.Text = Title;
            kurtosisSeries.Tag = this;
            OwnerView.PointLineSeries.Add(kurtosisSeries);
            // Copied from the property here because the property's change callback skips its work
            // while the series is still null.
            kurtosisSeries.LimitYToStackSegment = LimitYToStackSegment;

            // Set style.
            ChartRoutines.UpdateLineAndPointStyle(kurtosisSeries, LineWidth, LineColor);

            // Setup y-axis.
            yAxisSeg.SetRange(0, 100);
            yAxisSeg.Title.Text = Title;

            // Create indicator label.
            indicatorLabelInternal = new ValueLabelLine(OwnerChart, axisX, yAxisSeg);
            indicatorLabelInternal.SetValueLabelStyle(LineColor);
            // The label is hidden when the line is clipped to its segment and shown when it is
            // not.
            indicatorLabelInternal.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(indicatorLabelInternal);

            // Update.
            IsInitialized = true;
        }

        /// <summary>
        /// OwnerChart is read only after the base attach. axisX must be set before CreateObjects,
        /// which passes it to the series and label constructors.
        /// </summary>
        internal override void CompleteWithChart(TradingChart attachToTradingChart)
        {
            // Attach.
            base.CompleteWithChart(attachToTradingChart);

            // Get x-axis.
            axisX = OwnerChart.xAxisMain;

            // Create objects.
            CreateObjects();
        }

        /// <summary>
        /// The series is removed from the view before it is disposed. The base detach comes last
        /// because the steps before it still go through OwnerView.
        /// </summary>
        internal override void OnRemove()
        {
            // Dispose series.
            OwnerView.PointLineSeries.Remove(kurtosisSeries);
            kurtosisSeries.Dispose();

            // Dispose indicator label.
            indicatorLabelInternal.Close();

            // Detach.
            base.OnRemove();
        }

        internal override string GetSeriesTitle(Charting.SeriesXY.SeriesBaseXY targetSeries)
        {
            return Title;
        }

        internal override int GetFirstPointIndex(Charting.SeriesXY.SeriesBaseXY targetSeries = null)
        {
            // The first input index that has a kurtosis value.
            return startIndex;
        }

        /// <summary>
        /// Returns indicator values.
        /// </summary>
        /// <returns>Array where 1st dimension contains the series index (0-numberOfSeries-1) and the 2nd dimension the value indexes.</returns>
        public override double[][] GetIndicatorValues()
        {
            // A single row read back from the drawn series. An indicator that uses this one as its
            // source therefore sees the shifted values when ShowAsExcessKurtosis is on.
            return new double[][]
            {
                kurtosisSeries.GetYValues(),
            };
        }

        /// <summary>
        /// The input is chosen in a fixed order: a source indicator wins over an OHLC field, and
        /// the passed array is used only when neither is set. numberOfValues is taken from the
        /// passed array before any replacement.
        /// </summary>
        internal double[] CalculateKurtosisValues(double[] valuesArray)
        {
            // Cache/reset.
            int numberOfValues = valuesArray.Length;
            // Reset so that an offset from an earlier source is not carried into a calculation on
            // chart data.
            indicatorOffset = 0;

            if (_source != null)
            {
                // Get values from another indicator.
                double[][] targetValues = _source.GetIndicatorValues();

                // Ensure index is valid.
                if (_seriesIndex < 0 || _seriesIndex + 1 > targetValues.Length)
                {
                    // An out-of-range series index falls back to the first row; for example, index
                    // 1 against a source with one row becomes 0.
                    _seriesIndex = 0;
                }

                // Replace original values with source indicator values.
                valuesArray = targetValues[_seriesIndex];
                // Takes over the source's own offset so the results line up with the bars the
                // source values belong to.
                indicatorOffset = _source.indicatorOffset;
            }
            else if (_ohlcField.HasValue)
            {
                // Get OHLC fields from current data.
                OhlcData[] ohlcData = OwnerChart.GetCurrentData();

                // Arrange.
                switch (_ohlcField)
                {
                    // Only these six fields are handled; any other value leaves valuesArray as
                    // passed in.
                    case OhlcField.Open:
                        valuesArray = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcData);
                        break;

                    case OhlcField.High:
                        valuesArray = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                        break;

                    case OhlcField.Low:
                        valuesArray = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                        break;

                    case OhlcField.Close:
                        valuesArray = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcData);
                        break;

                    case OhlcField.Volume:
                        valuesArray = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData);
                        break;

                    case OhlcField.OpenInterest:
                        valuesArray = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcData);
                        break;
                }
            }

            // Calculate.
            double[] kurtosisValues = TechnicalAnalysisRoutines.CalculateKurtosis(valuesArray, PeriodCount, MovingAverageType);

            // Save start index.
            if (kurtosisValues != null)
            {
                // For example, 100 input values and 81 results give startIndex 19, so result 0
                // belongs to bar 19.
                startIndex = numberOfValues - kurtosisValues.Length;
            }
            else
            {
                // With a null result there is no offset to apply.
                startIndex = 0;
            }

            // Return.
            return kurtosisValues;
        }

        /// <summary>
        /// yValues must hold at least as many entries as xValues has positions used. Each point takes
        /// the X startIndex plus the source offset on, so that result 0 sits on the bar it
        /// belongs to.
        /// </summary>
        internal void UpdateData(double[] xValues, double[] yValues)
        {
            // Clear previous.
            kurtosisSeries.Clear();

            // Check params.
            if (xValues != null && yValues != null)
            {
                // Create offset x-values.
                double[] offsetXValues = new double[yValues.Length];
                // For example, startIndex 19 and indicatorOffset 5 place yValues[0] at
                // xValues[24].
                for (int i = 0; i < yValues.Length; i++)
                {
                    offsetXValues[i] = xValues[i + startIndex + indicatorOffset];
                }

                // Update.
                if (ShowAsExcessKurtosis)
                {
                    for (int i = 0; i < yValues.Length; i++)
                    {
                        // Subtracts 3 in place, so the caller's array changes too; for example, a
                        // kurtosis of 4.2 is drawn as 1.2.
                        yValues[i] -= 3;
                    }
                    kurtosisSeries.AddPoints(offsetXValues, yValues, false);
                }
                else
                {
                    kurtosisSeries.AddPoints(offsetXValues, yValues, false);
                }

                // Check if mouse is hovering.
                indicatorLabelInternal.SetValue(yValues[yValues.Length - 1]);
            }
            else
            {
                // Update last visible point value so that it is out of scope.
                indicatorLabelInternal.SetValue(double.MaxValue);
            }

            // Update forced indicators.
            foreach (Indicator indicator in OwnerChart.Indicators)
            {
                // Every indicator on the chart, this one included, is signalled with this
                // indicator as the sender.
                indicator.SignalDataChange(this);
            }

            // Trigger custom logic.
            PerformReset();
        }

        internal override void SetValueLabelStyle(ValueLabelType valueLabelType)
        {
            // Passes the label type straight through to the value label.
            indicatorLabelInternal.ConfigValueLabelType(valueLabelType);
        }
    }
}

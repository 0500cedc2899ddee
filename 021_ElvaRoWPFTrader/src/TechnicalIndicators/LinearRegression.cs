/*
 * Draws a linear regression line titled R2 in its own chart segment and owns two helper
 * indicators, one for slope and one for intercept. CompleteWithChart reads the main x-axis.
 * CreateObjects then builds the series and the segment's y-axis setup, adds a
 * LinearRegressionSlope and a LinearRegressionIF to the chart's indicator list, and creates a
 * value label; OnRemove removes and disposes them all. CalculateLinearRegressionValues chooses the
 * input, returns R2, slope, intercept and fit arrays through out parameters, and records
 * startIndex. UpdateData places the given y-values on the x-axis from startIndex plus
 * indicatorOffset and signals every chart indicator.
 */
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;
using System;
using System.Windows;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    public partial class LinearRegression : SegmentIndicator
    {
        /// <summary>
        /// Used in the Description attributes of the color and width properties.
        /// </summary>
        private const string INDICATOR_NAME = "Linear Regression R2";
        // Property & event backing variables.
        public static readonly DependencyProperty PeriodCountProperty = DependencyProperty.Register(nameof(PeriodCount), typeof(int), typeof(LinearRegression), new PropertyMetadata(14, PropertyChangedCallback_PeriodCount));
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register(nameof(LineColor), typeof(System.Windows.Media.Color), typeof(LinearRegression), new PropertyMetadata(Definitions.AppearanceSettings.IndicatorBlue, PropertyChangedCallback_LineColor));
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register(nameof(LineWidth), typeof(double), typeof(LinearRegression), new PropertyMetadata((double)2, PropertyChangedCallback_LineWidth));
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register(nameof(LimitYToStackSegment), typeof(bool), typeof(LinearRegression), new PropertyMetadata(true, PropertyChangedCallback_LimitYToStackSegment));

        /// <summary>
        /// Null until CreateObjects runs; every property callback checks it and does nothing while
        /// it is null.
        /// </summary>
        internal PointLineSeries linearRegressionSeries;
        internal Charting.Axes.AxisX axisX;
        internal ValueLabelLine indicatorLabelInternal;
        /// <summary>
        /// Number of leading input values that have no R2 result; set by
        /// CalculateLinearRegressionValues.
        /// </summary>
        internal int startIndex = 0;
        /// <summary>
        /// Helper indicators created together with this one and disposed in OnRemove. The
        /// calculation also refuses either of them as this indicator's source.
        /// </summary>
        internal LinearRegressionSlope lrSlope;
        internal LinearRegressionIF lrIntercept;

        /// <summary>
        /// Both base parameters are null; the chart objects are bound later, in CompleteWithChart.
        /// </summary>
        public LinearRegression() : base(null, null)
        {
            // Init properties.
            Title = "Linear Regression R2";
            LineColor = Definitions.AppearanceSettings.IndicatorBlue;
        }

        /// <summary>
        /// Runs from CompleteWithChart once the chart and axis are known. The slope and intercept
        /// indicators join OwnerChart.Indicators, so they are among the indicators that UpdateData
        /// signals.
        /// </summary>
        private void CreateObjects()
        {
            // Create point line series object.
            linearRegressionSeries = new PointLineSeries(OwnerView, axisX, yAxisSeg);
            linearRegressionSeries.LineStyle.Width = LineWidth;
            linearRegressionSeries.Title.Text = Title;
            linearRegressionSeries.Tag = this;
            OwnerView.PointLineSeries.Add(linearRegressionSeries);
            // Copied from the property because its change callback skips its work while the series
            // is null.
            linearRegressionSeries.LimitYToStackSegment = LimitYToStackSegment;


            // Set style.
            ChartRoutines.UpdateLineAndPointStyle(linearRegressionSeries, LineWidth, LineColor);

            // Setup y-axis.
            yAxisSeg.SetRange(0, 100);
            yAxisSeg.Title.Text = Title;

            // Create L.R. slope indicator.
            lrSlope = new LinearRegressionSlope();
            OwnerChart.Indicators.Add(lrSlope);

            // Create L.R. intercept indicator.
            lrIntercept = new LinearRegressionIF();
            OwnerChart.Indicators.Add(lrIntercept);

            // Create indicator label.
            indicatorLabelInternal = new ValueLabelLine(OwnerChart, axisX, yAxisSeg);
            indicatorLabelInternal.SetValueLabelStyle(LineColor);
            // The label is hidden while the line is clipped to its segment.
            indicatorLabelInternal.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(indicatorLabelInternal);

            // Update.
            IsInitialized = true;
        }

        /// <summary>
        /// OwnerChart is read only after the base attach. axisX must be set before CreateObjects
        /// passes it on.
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
        /// The null checks let removal go ahead when the helpers were never created. The base
        /// detach comes last because the steps before it still use OwnerView and OwnerChart.
        /// </summary>
        internal override void OnRemove()
        {
            // Dispose series.
            OwnerView.PointLineSeries.Remove(linearRegressionSeries);
            linearRegressionSeries.Dispose();
            indicatorLabelInternal.Close();

            // Dispose L.R. indicators.
            if (lrSlope != null)
            {
                OwnerChart.RemoveAndDisposeIndicator(lrSlope);
            }
            if (lrIntercept != null)
            {
                OwnerChart.RemoveAndDisposeIndicator(lrIntercept);
            }

            // Detach.
            base.OnRemove();
        }

        internal override string GetSeriesTitle(Charting.SeriesXY.SeriesBaseXY targetSeries)
        {
            return Title;
        }

        internal override int GetFirstPointIndex(Charting.SeriesXY.SeriesBaseXY targetSeries = null)
        {
            // The first input index that has an R2 value.
            return startIndex;
        }

        /// <summary>
        /// Returns indicator values.
        /// </summary>
        /// <returns>Array where 1st dimension contains the series index (0-numberOfSeries-1) and the 2nd dimension the value indexes.</returns>
        public override double[][] GetIndicatorValues()
        {
            // A single row read back from the drawn series, as other indicators take it when they
            // use this one as their source.
            return new double[][]
            {
                linearRegressionSeries.GetYValues(),
            };
        }

        /// <summary>
        /// All four outputs come from one call to CalculateLinearRegression. startIndex is derived
        /// from the length of the R2 array only, and numberOfValues from the array passed in before
        /// any replacement.
        /// </summary>
        internal void CalculateLinearRegressionValues(double[] valuesArray, out double[] r2out, out double[] slopeout, out double[] interceptout, out double[] fitout)
        {
            // Cache/reset.
            int numberOfValues = valuesArray.Length;
            indicatorOffset = 0;

            // When the source is one of this indicator's own helpers, the source is dropped and
            // the passed array is used as it is; the OHLC branch is not tried in that case.
            if (_source == lrSlope || _source == lrIntercept)
            {
                // Prevent calculating from slope or intercept as it will be null valued.
                _source = null;
                _seriesIndex = 0;
            }
            else if (_source != null)
            {
                // Get values from another indicator.
                double[][] targetValues = _source.GetIndicatorValues();

                // Ensure index is valid.
                if (_seriesIndex < 0 || _seriesIndex + 1 > targetValues.Length)
                {
                    // An out-of-range series index falls back to the first row of the source.
                    _seriesIndex = 0;
                }

                // Replace original values with source indicator values.
                valuesArray = targetValues[_seriesIndex];
                // Takes over the source's own offset so that chained results stay aligned with
                // their bars.
                indicatorOffset = _source.indicatorOffset;
            }
            else if (_ohlcField.HasValue)
            {
                // Get OHLC fields from current data.
                OhlcData[] ohlcData = OwnerChart.GetCurrentData();

                // Arrange.
                switch (_ohlcField)
                {
                    // Only these six fields are handled; any other value leaves valuesArray
                    // unchanged.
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
            TechnicalAnalysisRoutines.CalculateLinearRegression(valuesArray, PeriodCount, out r2out, out slopeout, out interceptout, out fitout);

            // Save start index.
            if (r2out != null)
            {
                // For example, 100 input values with 87 R2 results give startIndex 13.
                startIndex = numberOfValues - r2out.Length;
            }
            else
            {
                // With no R2 array there is no offset to apply.
                startIndex = 0;
            }
        }

        /// <summary>
        /// xValues must cover every index of yValues past the offsets. x is taken startIndex plus the source
        /// offset on so each result is drawn on its own bar.
        /// </summary>
        internal void UpdateData(double[] xValues, double[] yValues)
        {
            // Clear previous.
            linearRegressionSeries.Clear();

            // Check params.
            if (xValues != null && yValues != null)
            {
                // Create offset x-values.
                double[] offsetXValues = new double[yValues.Length];
                for (int i = 0; i < yValues.Length; i++)
                {
                    // For example, startIndex 13 and indicatorOffset 0 place yValues[0] at
                    // xValues[13].
                    offsetXValues[i] = xValues[i + startIndex + indicatorOffset];
                }

                // Update.
                linearRegressionSeries.AddPoints(offsetXValues, yValues, false);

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
                // Every chart indicator is signalled, this one and its slope and intercept helpers
                // included.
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

/*
 * Plots a swing index as a line in its own chart segment. After the indicator is attached to a
 * chart, CompleteWithChart takes the main X axis and builds a point-line series and a last-value
 * label on the segment's Y axis. CalculateIndicatorValues picks the price input, which is Close, a
 * chosen OHLC field or another indicator's output. It calls the swing index routine and stores in
 * s_endCorrection how many leading samples have no result. UpdateIndicatorSeries uses that count
 * to line the values up with X positions and then signals the chart's indicators; the dependency
 * properties rerun updates only once the series exists.
 */
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Trader.Routines;
using System;
using System.Windows;
using System.Windows.Media;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    public class SwingIndex : SegmentIndicator
    {
        /// <summary>
        /// Line that shows the computed values. It stays null until InitIndicatorSeries runs, and
        /// every property callback tests it so nothing is done before the chart is attached. Its Y
        /// values are what GetIndicatorValues hands to indicators that use this one as a source.
        /// </summary>
        internal PointLineSeries s_dataSeries;
        /// <summary>
        /// Set to the chart's main X axis in CompleteWithChart, before the series and the label are
        /// built on it.
        /// </summary>
        internal AxisX s_demoXAxis;
        /// <summary>
        /// Label for the last computed value. Its hidden state always follows LimitYToStackSegment.
        /// </summary>
        internal ValueLabelLine s_lastValueIndicatorLabel;
        /// <summary>
        /// Count of leading input samples with no output value. Each calculation recomputes it as
        /// input length minus result length, and GetFirstPointIndex returns it.
        /// </summary>
        internal int s_endCorrection = 0;

        private const string DefaultTitle = "Swing Index";

        /// <summary>
        /// Title and LineColor are set while no chart is attached. The LineColor callback therefore
        /// returns at its null check, and the color is only stored until InitIndicatorSeries
        /// applies it.
        /// </summary>
        public SwingIndex() : base (null, null)
        {
            Title = DefaultTitle;
            LineColor = Definitions.AppearanceSettings.IndicatorBlue;
        }

        /// <summary>
        /// Passed to the swing index routine as its limit move. A change reruns the calculation
        /// through Update with the Data flag, inside Begin_InternalChange.
        /// </summary>
        public static readonly DependencyProperty LimitMoveValueProperty = DependencyProperty.Register(
            "LimitMoveValue", typeof(double), typeof(SwingIndex), new PropertyMetadata(10000.0, (d, e) =>
            {
                var self = (SwingIndex)d;

                if (self.s_dataSeries == null) { return; }

                self.Begin_InternalChange(() =>
                {
                    self.Update(IndicatorUpdateFlags.Data);
                });
            }));

        [System.ComponentModel.Description("Gets or sets the maximum price change in one direction.")]
        [System.ComponentModel.DefaultValue(10000d)]
        public double LimitMoveValue
        {
            get
            {
                return (double)GetValue(LimitMoveValueProperty);
            }
            set
            {
                SetValue(LimitMoveValueProperty, value);
            }
        }

        /// <summary>
        /// A new color restyles the line with the current LineWidth and recolors the last-value
        /// label, then requests an appearance update.
        /// </summary>
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register(
            "LineColor", typeof(Color), typeof(SwingIndex), new PropertyMetadata(Definitions.AppearanceSettings.IndicatorBlue, (d, e) =>
            {
                var self = (SwingIndex)d;

                if (self.s_dataSeries == null) { return; }

                self.Begin_InternalChange(() =>
                {
                    ChartRoutines.UpdateLineAndPointStyle(self.s_dataSeries, self.LineWidth, (Color)e.NewValue);
                    self.s_lastValueIndicatorLabel.SetValueLabelStyle((Color)e.NewValue);
                    self.Update(IndicatorUpdateFlags.Appearance);
                });
            }));

        [System.ComponentModel.Description("Gets or sets the color of the Swing Index line.")]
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

        /// <summary>
        /// A new width restyles the line using the current LineColor; the label is left as it is.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register(
            "LineWidth", typeof(double), typeof(SwingIndex), new PropertyMetadata(2.0, (d, e) =>
             {
                 var self = (SwingIndex)d;

                 if (self.s_dataSeries == null) { return; }

                 self.Begin_InternalChange(() =>
                 {
                     ChartRoutines.UpdateLineAndPointStyle(self.s_dataSeries, (double)e.NewValue, self.LineColor);
                     self.Update(IndicatorUpdateFlags.Appearance);
                 });
             }));

        [System.ComponentModel.Description("Gets or sets the width of the Swing Index line.")]
        [System.ComponentModel.DefaultValue(2.0)]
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
        /// One flag drives two things: the series clipping and the label's hidden state. With
        /// clipping on, the last-value label is hidden.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register(
            "LimitYToStackSegment", typeof(bool), typeof(SwingIndex), new PropertyMetadata(true, (d, e) =>
            {
                var self = (SwingIndex)d;

                if (self.s_dataSeries == null) { return; }

                self.Begin_InternalChange(() =>
                {
                    self.s_dataSeries.LimitYToStackSegment = (bool)e.NewValue;
                    self.s_lastValueIndicatorLabel.SetHidden((bool)e.NewValue);
                    self.Update(IndicatorUpdateFlags.Appearance);
                });
            }));

        [System.ComponentModel.Description("Indicator is clipped outside the segment it belongs to.")]
        [System.ComponentModel.DefaultValue(true)]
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
        /// Creates the series on s_demoXAxis and yAxisSeg and registers it with the chart's
        /// point-line series. It then applies the current property values and titles the Y axis.
        /// Next it builds the last-value label and adds it to volumeGridLines. IsInitialized is set
        /// last, after every object the callbacks touch exists.
        /// </summary>
        private void InitIndicatorSeries()
        {
            s_dataSeries = new PointLineSeries(OwnerChart.ViewXY1, s_demoXAxis, yAxisSeg);
            s_dataSeries.LineStyle.Width = LineWidth;
            s_dataSeries.Title.Text = Title;
            // Tag links the series back to this indicator.
            s_dataSeries.Tag = this;
            OwnerChart.ViewXY1.PointLineSeries.Add(s_dataSeries);
            s_dataSeries.LimitYToStackSegment = LimitYToStackSegment;

            ChartRoutines.UpdateLineAndPointStyle(s_dataSeries, LineWidth, LineColor);
            yAxisSeg.Title.Text = Title;
            s_lastValueIndicatorLabel = new ValueLabelLine(OwnerChart, s_demoXAxis, yAxisSeg);
            s_lastValueIndicatorLabel.SetValueLabelStyle(LineColor);
            s_lastValueIndicatorLabel.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(s_lastValueIndicatorLabel);

            IsInitialized = true;
        }

        /// <summary>
        /// Order matters: the base call comes first, then s_demoXAxis is taken, because
        /// InitIndicatorSeries builds both the series and the label on that axis.
        /// </summary>
        internal override void CompleteWithChart(TradingChart chart)
        {
            base.CompleteWithChart(chart);
            s_demoXAxis = OwnerChart.xAxisMain;
            InitIndicatorSeries();
        }

        /// <summary>
        /// The series is removed and disposed only if it was created. The label is closed without a
        /// null check, so InitIndicatorSeries must have run before this.
        /// </summary>
        internal override void OnRemove()
        {
            if (this.s_dataSeries != null)
            {
                OwnerChart.ViewXY1.PointLineSeries.Remove(s_dataSeries);
                s_dataSeries.Dispose();
            }
            s_lastValueIndicatorLabel.Close();

            base.OnRemove();
        }

        /// <summary>
        /// Returns Title whatever series is passed in.
        /// </summary>
        internal override string GetSeriesTitle(SeriesBaseXY dataSeries)
        {
            return Title;
        }
        /// <summary> Returns amount of points not visible e.g.end value correction</summary>
        /// <param name="dataSeries">Not in use.</param>
        internal override int GetFirstPointIndex(SeriesBaseXY dataSeries = null)
        {
            return s_endCorrection;
        }

        /// <summary>
        /// Wraps the plotted Y values as the single array at index 0, which dependent indicators
        /// select through their series index.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            return new double[][] { s_dataSeries.GetYValues() };
        }

        /// <summary>
        /// Open, High and Low always go to the routine as given. Only the fourth input can be
        /// swapped, for another indicator's output or a chosen OHLC field.
        /// </summary>
        internal double[] CalculateIndicatorValues(double[] Open, double[] High, double[] Low, double[] Close)
        {
            double[] inputData = Close; //Use Close data as default
            // The length is read from Close before any swap, so s_endCorrection is measured
            // against the Close array.
            int dataLength = inputData.Length;
            // Reset on each call. Only a source indicator sets a nonzero offset, copied from its
            // own indicatorOffset.
            indicatorOffset = 0;
            if (_source != null) //Use another indicator as input
            {
                var indicatorValues = _source.GetIndicatorValues();
                // An out-of-range series index is reset to 0 and stays in the field. Example: a
                // source returning one array with _seriesIndex 1 gives 1 + 1 > 1, so the index
                // falls back to 0.
                if (_seriesIndex < 0 || _seriesIndex + 1 > indicatorValues.Length)
                {
                    _seriesIndex = 0;
                }
                inputData = indicatorValues[_seriesIndex];
                indicatorOffset = _source.indicatorOffset;
            }
            else //Use Ohlc data as input values
            {
                // With no OHLC field chosen, or a value not matched below, Close stays the input.
                if (this._ohlcField != null)
                {
                    var data = this.OwnerChart.GetCurrentData();
                    switch (_ohlcField)
                    {
                        case OhlcField.Open:
                            inputData = OhlcDataRoutines.GetOpenValuesFromOhlcData(data);
                            break;
                        case OhlcField.High:
                            inputData = OhlcDataRoutines.GetHighValuesFromOhlcData(data);
                            break;
                        case OhlcField.Low:
                            inputData = OhlcDataRoutines.GetLowValuesFromOhlcData(data);
                            break;
                        case OhlcField.Close:
                            inputData = OhlcDataRoutines.GetCloseValuesFromOhlcData(data);
                            break;
                        case OhlcField.Volume:
                            inputData = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data);
                            break;
                        case OhlcField.OpenInterest:
                            inputData = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data);
                            break;
                        default:
                            break;
                    }
                }
            }

            var retVal = TechnicalAnalysisRoutines.CalculateSwingIndex(Open, High, Low, inputData, LimitMoveValue);
            if (retVal != null)
            {
                // Example: 100 closes and 99 results give s_endCorrection = 1.
                s_endCorrection = dataLength - retVal.Length;
            }
            else
            {
                // A null result resets the correction to 0, and null is returned to the caller.
                s_endCorrection = 0;
            }

            return retVal;
        }

        /// <summary>
        /// Takes each X s_endCorrection plus indicatorOffset on. xAxisValues must have those plus
        /// values.Length items.
        /// </summary>
        internal void UpdateIndicatorSeries(double[] xAxisValues, double[] values)
        {
            // Old points are always cleared, so null input leaves the line empty.
            s_dataSeries.Clear();
            if (xAxisValues != null && values != null)
            {
                // values.Length X positions past the offsets are used.
                double[] xAxisValuesWithEndCorrection = new double[values.Length];
                // Example: with s_endCorrection 1, indicatorOffset 0 and 99 values, X indices 1
                // through 99 are read, so xAxisValues needs at least 100 items.
                for (int i = 0; i < values.Length; i++)
                {
                    xAxisValuesWithEndCorrection[i] = xAxisValues[i + s_endCorrection + indicatorOffset];
                }
                s_dataSeries.AddPoints(xAxisValuesWithEndCorrection, values, false);
                // values needs at least one item here, because its last element feeds the label.
                s_lastValueIndicatorLabel.SetValue(values[values.Length - 1]);
            }
            else
            {
                // If either array is null, the label is set to double.MaxValue.
                s_lastValueIndicatorLabel.SetValue(double.MaxValue);
            }

            // Every indicator on the chart, this one included, gets SignalDataChange with this
            // indicator as the argument.
            foreach (Indicator technicalIndicator in OwnerChart.Indicators)
            {
                technicalIndicator.SignalDataChange(this);
            }

            // PerformReset runs last, after the series and the label hold the new data.
            PerformReset();
        }

        /// <summary>
        /// Hands the label type on to the last-value label.
        /// </summary>
        internal override void SetValueLabelStyle(ValueLabelType _valueLabelType)
        {
            s_lastValueIndicatorLabel.ConfigValueLabelType(_valueLabelType);
        }
    }
}

/*
 * Plots a trade volume index in its own chart segment and formats the Y-axis labels to fit the
 * visible range. CompleteWithChart takes the main X axis and builds a point-line series, a
 * last-value label and a range handler on the segment's Y axis; OnRemove undoes them.
 * CalculateIndicatorValues can swap the price input for a chosen OHLC field or another indicator's
 * output, keeps Volume as passed and calls the TVI routine with MinimumTickValue. It stores the
 * count of leading samples without output in s_endCorrection. UpdateIndicatorSeries uses that
 * count and the source offset to pick X positions, then signals the chart's indicators.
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
    public class TradeVolumeIndex : SegmentIndicator
    {
        /// <summary>
        /// Line that shows the computed values. It is null until InitIndicatorSeries runs, and
        /// every property callback tests it to skip work before the chart is attached.
        /// GetIndicatorValues reads its Y values.
        /// </summary>
        internal PointLineSeries s_dataSeries;
        /// <summary>
        /// Set to the chart's main X axis in CompleteWithChart, before the series and the label are
        /// built on it.
        /// </summary>
        internal AxisX s_demoXAxis;
        /// <summary>
        /// Label for the last computed value. Its hidden state follows LimitYToStackSegment.
        /// </summary>
        internal ValueLabelLine s_lastValueIndicatorLabel;
        /// <summary>
        /// Each calculation overwrites this with input length minus result length, or with 0 when
        /// the routine returns null. GetFirstPointIndex returns it.
        /// </summary>
        internal int s_endCorrection = 1;   //TVI starts from second sample

        private const string DefaultTitle = "TVI";

        /// <summary>
        /// These setters run before a chart is attached. The LineColor callback returns at its null
        /// check, and InitIndicatorSeries applies the stored color later.
        /// </summary>
        public TradeVolumeIndex() : base(null, null)
        {
            Title = DefaultTitle;
            LineColor = Definitions.AppearanceSettings.IndicatorPale;
        }

        /// <summary>
        /// Default 0.5, passed to the TVI routine. A change reruns the calculation through Update
        /// with the Data flag, inside Begin_InternalChange.
        /// </summary>
        public static readonly DependencyProperty MinimumTickValueProperty = DependencyProperty.Register(
            "MinimumTickValue", typeof(double), typeof(TradeVolumeIndex), new PropertyMetadata(0.5, (d, e) =>
            {
                var self = (TradeVolumeIndex)d;

                if (self.s_dataSeries == null) { return; }

                self.Begin_InternalChange(() =>
                {
                    self.Update(IndicatorUpdateFlags.Data);
                });
            }));

        [System.ComponentModel.Description("Gets or sets the minimum tick value used in TVI calculations.")]
        [System.ComponentModel.DefaultValue(0.5)]
        public double MinimumTickValue
        {
            get
            {
                return (double)GetValue(MinimumTickValueProperty);
            }
            set
            {
                SetValue(MinimumTickValueProperty, value);
            }
        }

        /// <summary>
        /// A new color restyles the line with the current LineWidth and recolors the last-value
        /// label, then requests an appearance update.
        /// </summary>
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register(
            "LineColor", typeof(Color), typeof(TradeVolumeIndex), new PropertyMetadata(Definitions.AppearanceSettings.IndicatorPale, (d, e) =>
            {
                var self = (TradeVolumeIndex)d;

                if (self.s_dataSeries == null) { return; }

                self.Begin_InternalChange(() =>
                {
                    ChartRoutines.UpdateLineAndPointStyle(self.s_dataSeries, self.LineWidth, (Color)e.NewValue);

                    self.s_lastValueIndicatorLabel.SetValueLabelStyle((Color)e.NewValue);
                    self.Update(IndicatorUpdateFlags.Appearance);
                });
            }));

        [System.ComponentModel.Description("Gets or sets the color of the Trade Volume Index line.")]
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
            "LineWidth", typeof(double), typeof(TradeVolumeIndex), new PropertyMetadata(2.0, (d, e) =>
            {
                var self = (TradeVolumeIndex)d;

                if (self.s_dataSeries == null) { return; }

                self.Begin_InternalChange(() =>
                {
                    ChartRoutines.UpdateLineAndPointStyle(self.s_dataSeries, (double)e.NewValue, self.LineColor);
                    self.Update(IndicatorUpdateFlags.Appearance);
                });
            }));

        [System.ComponentModel.Description("Gets or sets the width of the Trade Volume Index line.")]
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
        /// One flag sets both the series clipping and the label's hidden state, so with clipping on
        /// the last-value label is hidden.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register(
            "LimitYToStackSegment", typeof(bool), typeof(TradeVolumeIndex), new PropertyMetadata(true, (d, e) =>
            {
                var self = (TradeVolumeIndex)d;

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
        /// Creates and registers the series, applies the current property values and titles the Y
        /// axis. It also hooks RangeChanged, which OnRemove unhooks. Then it builds the last-value
        /// label and adds it to volumeGridLines. IsInitialized is set last, once everything the
        /// callbacks touch exists.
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

            //Set style
            ChartRoutines.UpdateLineAndPointStyle(s_dataSeries, LineWidth, LineColor);
            yAxisSeg.Title.Text = Title;
            // Automatic label formatting is switched off, and RangeChanged assigns the number
            // format itself.
            yAxisSeg.AutoFormatLabels = false;
            yAxisSeg.RangeChanged += RangeChanged;

            s_lastValueIndicatorLabel = new ValueLabelLine(OwnerChart, s_demoXAxis, yAxisSeg);
            s_lastValueIndicatorLabel.SetValueLabelStyle(LineColor);
            s_lastValueIndicatorLabel.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(s_lastValueIndicatorLabel);

            IsInitialized = true;
        }

        /// <summary>
        /// Order matters: the base call comes first, then s_demoXAxis is taken, because
        /// InitIndicatorSeries builds the series and the label on that axis.
        /// </summary>
        internal override void CompleteWithChart(TradingChart chart)
        {
            base.CompleteWithChart(chart);
            s_demoXAxis = OwnerChart.xAxisMain;
            InitIndicatorSeries();
        }

        /// <summary>
        /// RangeChanged is unhooked first. The series is removed and disposed only if present,
        /// while the label is closed without a null check, so InitIndicatorSeries must have run.
        /// </summary>
        internal override void OnRemove()
        {
            yAxisSeg.RangeChanged -= RangeChanged;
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
        /// Wraps the plotted Y values as the single array at index 0 for dependent indicators.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            return new double[][] { s_dataSeries.GetYValues() };
        }

        /// <summary>
        /// Computes the label format for the axis's current range. When it differs from the present
        /// format, this render is cancelled and the new format is assigned. A matching format
        /// leaves the axis untouched, so the format is written only when it changes.
        /// </summary>
        private void RangeChanged(object sender, RangeChangedEventArgs e)
        {
            string numFormat = ChartRoutines.GetKMBLabelTextForAxisY(e.Axis);
            if (e.Axis.GetLabelsFormat() != numFormat)
            {
                e.CancelRendering = true;
                e.Axis.LabelsNumberFormat = numFormat;
            }
        }

        /// <summary>
        /// Volume always goes to the routine as passed; only Close may be replaced.
        /// </summary>
        internal double[] CalculateIndicatorValues(double[] Close, double[] Volume)
        {
            // The length is read before Close may be replaced, so s_endCorrection is measured
            // against the original Close array.
            var dataLength = Close.Length;
            // Reset on each call. Only a source indicator sets a nonzero offset, copied from its
            // own indicatorOffset.
            indicatorOffset = 0;
            if (_source != null) //Use another indicator as input
            {
                var indicatorValues = _source.GetIndicatorValues();
                // An out-of-range series index falls back to 0 and stays in the field. Example:
                // one source array with _seriesIndex 1 gives 1 + 1 > 1, so the index becomes 0.
                if (_seriesIndex < 0 || _seriesIndex + 1 > indicatorValues.Length)
                {
                    _seriesIndex = 0;
                }
                Close = indicatorValues[_seriesIndex];
                indicatorOffset = _source.indicatorOffset;
            }
            else //Use Ohlc data as input values
            {
                // With no OHLC field chosen, or a value not matched below, the passed Close stays
                // the input.
                if (this._ohlcField != null)
                {
                    var data = this.OwnerChart.GetCurrentData();
                    switch (_ohlcField)
                    {
                        case OhlcField.Open:
                            Close = OhlcDataRoutines.GetOpenValuesFromOhlcData(data);
                            break;
                        case OhlcField.High:
                            Close = OhlcDataRoutines.GetHighValuesFromOhlcData(data);
                            break;
                        case OhlcField.Low:
                            Close = OhlcDataRoutines.GetLowValuesFromOhlcData(data);
                            break;
                        case OhlcField.Close:
                            Close = OhlcDataRoutines.GetCloseValuesFromOhlcData(data);
                            break;
                        case OhlcField.Volume:
                            Close = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data);
                            break;
                        case OhlcField.OpenInterest:
                            Close = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data);
                            break;
                        default:
                            break;
                    }
                }
            }

            var retVal = TechnicalAnalysisRoutines.CalculateTradeVolumeIndex(Close, Volume, MinimumTickValue);
            if (retVal != null)
            {
                // Example: 100 closes and 99 results give 1, the same as the starting value.
                s_endCorrection = dataLength - retVal.Length;
            }
            else
            {
                // A null result sets the correction to 0, and null is returned to the caller.
                s_endCorrection = 0;
            }

            return retVal;
        }

        /// <summary>
        /// Takes X s_endCorrection plus indicatorOffset on. xAxisValues must have those plus
        /// values.Length items.
        /// </summary>
        internal void UpdateIndicatorSeries(double[] xAxisValues, double[] values)
        {
            // Old points are always cleared, so null input leaves the line empty.
            s_dataSeries.Clear();
            if (xAxisValues != null && values != null)
            {
                double[] xAxisValuesWithEndCorrection = new double[values.Length];
                for (int i = 0; i < values.Length; i++)
                {
                    // Example: with s_endCorrection 1, indicatorOffset 2 and 97 values, X indices
                    // 3 through 99 are read, so xAxisValues needs at least 100 items.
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

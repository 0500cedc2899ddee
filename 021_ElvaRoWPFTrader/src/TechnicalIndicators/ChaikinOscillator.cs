/*
 * Plots the Chaikin Oscillator as one line in its own chart segment, computed from a fast and a
 * slow period count, with a zero line and a value label for the latest point. CompleteWithChart
 * creates the series and hooks the y axis. Calculate selects the input array and stores in
 * cmfStart how many leading bars have no result. UpdateIndicatorValues then uses cmfStart and
 * indicatorOffset to align each value with its bar. The y range is not fixed here. Instead, a
 * RangeChanged handler keeps the axis label number format matched to the current range, and that
 * handler is unhooked on removal. Property callbacks do nothing until the series exists.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    #region ChaikinOscillator

    public class ChaikinOscillator : SegmentIndicator
    {
        #region helpers

        #region variables

        /// <summary>
        /// The plotted oscillator line. It is null until CreateLinesAndAreas runs, and each
        /// property callback checks it for that reason.
        /// </summary>
        internal PointLineSeries co;
        /// <summary>
        /// Horizontal line at zero marking where the oscillator changes sign; it takes no user
        /// interaction and is kept out of the legend.
        /// </summary>
        internal ConstantLine separator;

        internal AxisX xAxis;
        internal ValueLabelLine valueLabel;
        /// <summary>
        /// Holds this indicator's count of leading bars with no result. Calculate sets it, and
        /// GetFirstPointIndex and UpdateIndicatorValues read it.
        /// </summary>
        internal int cmfStart;

        private const string Acronym = "CO";

        #endregion

        public ChaikinOscillator() : base(null, null)
        {
            Title = "TITLE_PLACEHOLDER";
            // Set while co is null, so LineColorChanged returns early; CreateLinesAndAreas applies
            // the stored color when it builds the series.
            LineColor = Definitions.AppearanceSettings.IndicatorBlue;
        }

        internal override void CompleteWithChart(TradingChart chart)
        {
            // The base call runs first; the setup below reads OwnerChart, OwnerView and yAxisSeg.
            base.CompleteWithChart(chart);

            xAxis = OwnerChart.xAxisMain;

            CreateLinesAndAreas();
        }

        /// <summary>
        /// Builds the series, the zero line, the y-axis hooks and the value label. IsInitialized is
        /// set only after all of them are registered.
        /// </summary>
        private void CreateLinesAndAreas()
        {

            co = new PointLineSeries(OwnerView, xAxis, yAxisSeg);
            co.Title.Text = Title;
            co.Tag = this;
            OwnerView.PointLineSeries.Add(co);
            // Copied here because LimitYToStackSegmentChanged skips its work while co is null.
            co.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(co, LineWidth, LineColor);


            separator = new ConstantLine(OwnerView, xAxis, yAxisSeg)
            {
                LineStyle = {Width = 1.5, Color = Definitions.AppearanceSettings.MacdBaseLineColor},
                AllowUserInteraction = false,
                Value = 0D,
                ShowInLegendBox = false
            };
            OwnerView.ConstantLines.Add(separator);

            yAxisSeg.Title.Text = Title;
            // Automatic label formatting is turned off because yAxis_RangeChanged sets
            // LabelsNumberFormat itself whenever the range changes.
            yAxisSeg.AutoFormatLabels = false;
            // This subscription is removed at the start of OnRemove.
            yAxisSeg.RangeChanged += yAxis_RangeChanged;
            valueLabel = new ValueLabelLine(OwnerChart, xAxis, yAxisSeg);
            valueLabel.SetValueLabelStyle(LineColor);
            // The label is hidden while the line is clipped to its segment, as
            // LimitYToStackSegmentChanged also does.
            valueLabel.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(valueLabel);
            IsInitialized = true;
        }

        internal override void OnRemove()
        {
            // Unsubscribed first, so the axis no longer calls this handler once the series below
            // are disposed.
            yAxisSeg.RangeChanged -= yAxis_RangeChanged;
            OwnerView.PointLineSeries.Remove(co);
            co.Dispose();
            OwnerView.ConstantLines.Remove(separator);
            separator.Dispose();

            valueLabel.Close();
            base.OnRemove();
        }

        /// <summary>
        /// There is only one series, so the argument is ignored.
        /// </summary>
        internal override string GetSeriesTitle(SeriesBaseXY series)
        {
            return Title;
        }

        /// <summary>
        /// Returns the value from the last Calculate, or 0 if Calculate has not run.
        /// </summary>
        internal override int GetFirstPointIndex(SeriesBaseXY series = null)
        {
            return cmfStart;
        }

        /// <summary>
        /// Returns a single array, so index 0 is the only series a dependent indicator can select.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            return new double[][]
            {
                co.GetYValues(),
            };
        }

        /// <summary>
        /// Runs on every y-axis range change and gets the label format for the new range from
        /// ChartRoutines.GetKMBLabelTextForAxisY. Only when that differs from the current format is
        /// this rendering pass cancelled and the new format stored. When the format is unchanged,
        /// rendering goes ahead untouched.
        /// </summary>
        private void yAxis_RangeChanged(object sender, RangeChangedEventArgs e)
        {
            var str = ChartRoutines.GetKMBLabelTextForAxisY(e.Axis);
            if (e.Axis.GetLabelsFormat() != str)
            {
                e.CancelRendering = true;
                e.Axis.LabelsNumberFormat = str;
            }
        }

        /// <summary>
        /// The input is another indicator's selected output when _source is set, otherwise the
        /// chosen OHLC field of the current chart data, otherwise the passed array. High, low,
        /// close and both period counts go to the calculation unchanged. srcCount comes from the
        /// passed array before that choice.
        /// </summary>
        internal double[] Calculate(double[] open_high_low_close_volumeList, double[] highList, double[] lowList, double[] closeList, int periodFastCount, int periodSlowCount)
        {
            double[] srcData = open_high_low_close_volumeList;
            var srcCount = srcData.Length;
            indicatorOffset = 0;

            if (_source != null)
            {
                var multiResults = _source.GetIndicatorValues();
                // An out-of-range index falls back to 0, and the fallback is written back to
                // _seriesIndex.
                if (_seriesIndex < 0 || (_seriesIndex + 1) > (multiResults.Length))
                {
                    _seriesIndex = 0;
                }
                srcData = multiResults[_seriesIndex];
                // The source's offset is carried over and later added to cmfStart when picking x
                // values.
                indicatorOffset = _source.indicatorOffset;
            }
            else if (_ohlcField != null)
            {
                var curData = OwnerChart.GetCurrentData();
                switch (_ohlcField)
                {
                    case OhlcField.Open: srcData = OhlcDataRoutines.GetOpenValuesFromOhlcData(curData); break;
                    case OhlcField.High: srcData = OhlcDataRoutines.GetHighValuesFromOhlcData(curData); break;
                    case OhlcField.Low: srcData = OhlcDataRoutines.GetLowValuesFromOhlcData(curData); break;
                    case OhlcField.Close: srcData = OhlcDataRoutines.GetCloseValuesFromOhlcData(curData); break;
                    case OhlcField.Volume: srcData = OhlcDataRoutines.GetVolumeValuesFromOhlcData(curData); break;
                    case OhlcField.OpenInterest: srcData = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(curData); break;
                }
            }

            var CMF = TechnicalAnalysisRoutines.CalculateChaikinOscillator(srcData, highList, lowList, closeList, periodFastCount, periodSlowCount);

            if (CMF != null)
            {
                // The result is shorter than the input by the bars the calculation needs to warm
                // up. For example, 100 input bars and 90 results give cmfStart 10.
                cmfStart = srcCount - CMF.Length;
            }
            else
            {
                cmfStart = 0;
            }
            return CMF;
        }

        /// <summary>
        /// Replaces all plotted points. The x values are taken cmfStart plus parentStartIndex on
        /// to line up with the price bars. CmfXValues must be that much longer than CmfYValues.
        /// </summary>
        internal void UpdateIndicatorValues(double[] CmfXValues, double[] CmfYValues)
        {
            // Cleared so each call fully replaces the plotted points.
            co.Clear();
            if (CmfXValues != null && CmfYValues != null)
            {
                var xVals = new double[CmfYValues.Length];
                for (var i = 0; i < CmfYValues.Length; i++)
                {
                    // Example: with cmfStart 10 and indicatorOffset 0, value 0 takes the x value
                    // of bar 10 and value i takes that of bar i + 10.
                    xVals[i] = CmfXValues[i + cmfStart + indicatorOffset];
                }
                co.AddPoints(xVals, CmfYValues, false);
                // The label tracks the most recent oscillator value.
                valueLabel.SetValue(CmfYValues[CmfYValues.Length - 1]);
            }
            else
            {
                // When either array is null, the line stays empty and the label receives
                // double.MaxValue instead of a value.
                valueLabel.SetValue(double.MaxValue);
            }

            // Each indicator on the chart is notified of this data change, including any that use
            // this one as their _source. This happens before this indicator resets.
            foreach (var drawing in OwnerChart.Indicators)
            {
                drawing.SignalDataChange(this);
            }

            PerformReset();
        }

        internal override void SetValueLabelStyle(ValueLabelType type)
        {
            valueLabel.ConfigValueLabelType(type);
        }
        #endregion
        
        #region dependancy properties

        #region FastPeriodCount property

        /// <summary>
        /// The number of time periods in the Chaikin Oscillator calculations, set to 3 periods by default.
        /// </summary>
        public static readonly DependencyProperty FastPeriodCountProperty =
            DependencyProperty.Register("FastPeriodCount", typeof(int), typeof(ChaikinOscillator), new PropertyMetadata(3, FastPeriodCountChanged));

        [Description("The number of time periods in the Chaikin Oscillator calculations, set to 3 periods by default.")]
        [DefaultValue(typeof(int), "3")]
        public int FastPeriodCount
        {
            get { return (int)GetValue(FastPeriodCountProperty); }
            set { SetValue(FastPeriodCountProperty, value); }
        }

        /// <summary>
        /// Ignored until the series exists. A fast period below 1 is replaced by 1, which runs this
        /// callback again, and then a data update is requested.
        /// </summary>
        private static void FastPeriodCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (ChaikinOscillator)d;
            if (indicator.co == null) return;
            if ((int)e.NewValue < 1) indicator.FastPeriodCount = 1;
            indicator.Update(IndicatorUpdateFlags.Data);
        }

        #endregion

        #region SlowPeriodCount property

        /// <summary>
        /// The number of time periods in the Chaikin Oscillator calculations, set to 10 periods by default.
        /// </summary>
        public static readonly DependencyProperty SlowPeriodCountProperty =
            DependencyProperty.Register("SlowPeriodCount", typeof(int), typeof(ChaikinOscillator), new PropertyMetadata(10, SlowPeriodCountChanged));

        [Description("The number of time periods in the Chaikin Oscillator calculations, set to 10 periods by default.")]
        [DefaultValue(typeof(int), "10")]
        public int SlowPeriodCount
        {
            get { return (int)GetValue(SlowPeriodCountProperty); }
            set { SetValue(SlowPeriodCountProperty, value); }
        }

        /// <summary>
        /// Applies the same rule to the slow period: the value is clamped to at least 1, then a
        /// data recalculation is requested.
        /// </summary>
        private static void SlowPeriodCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (ChaikinOscillator)d;
            if (indicator.co == null) return;
            if ((int)e.NewValue < 1) indicator.SlowPeriodCount = 1;
            indicator.Update(IndicatorUpdateFlags.Data);
        }

        #endregion

        #region LineColor property 

        /// <summary>
        /// Gets or sets the color of the Chaikin Oscillator line.
        /// </summary>
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register("LineColor", typeof(Color), typeof(ChaikinOscillator), new PropertyMetadata(Definitions.AppearanceSettings.IndicatorBlue, LineColorChanged));

        [Description("Gets or sets the color of the Chaikin Oscillator line.")]
        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }

        /// <summary>
        /// Restyles the line and the value label with the new color inside Begin_InternalChange,
        /// then asks for an appearance-only update.
        /// </summary>
        private static void LineColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (ChaikinOscillator)d;
            if (indicator.co == null)
            {
                return;
            }
            indicator.Begin_InternalChange(() =>
            {
                ChartRoutines.UpdateLineAndPointStyle(indicator.co, indicator.LineWidth, (Color) e.NewValue);
                indicator.valueLabel.SetValueLabelStyle((Color)e.NewValue);
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        #endregion

        #region LineWidth property

        /// <summary>
        /// Gets or sets the width of the Chaikin Ocillator line.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register("LineWidth", typeof(double), typeof(ChaikinOscillator), new PropertyMetadata(2.0, LineWidthChanged));

        [Description("Gets or sets the width of the Chaikin Ocillator line.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }

        /// <summary>
        /// Applies the new width with the current LineColor; the data is not recomputed.
        /// </summary>
        private static void LineWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (ChaikinOscillator)d;
            if (indicator.co == null)
            {
                return;
            }
            indicator.Begin_InternalChange(() =>
            {
                ChartRoutines.UpdateLineAndPointStyle(indicator.co, (double)e.NewValue, indicator.LineColor);
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }
        #endregion

        #region LimitYToStackSegment property

        /// <summary>
        /// Indicator is clipped outside the segment it belongs to.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register("LimitYToStackSegment", typeof(bool), typeof(ChaikinOscillator), new PropertyMetadata(true, LimitYToStackSegmentChanged));

        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }

        /// <summary>
        /// Sets the series' clipping and the label's hidden state from the same value, then asks
        /// for an appearance update.
        /// </summary>
        private static void LimitYToStackSegmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (ChaikinOscillator)d;
            if (indicator.co == null)
            {
                return;
            }
            indicator.Begin_InternalChange(() =>
            {
                indicator.co.LimitYToStackSegment = (bool)e.NewValue;
                indicator.valueLabel.SetHidden((bool)e.NewValue);
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        #endregion

        #endregion
    }
    #endregion
}

/*
 * Plots the Chaikin Money Flow as one line in its own chart segment, with a zero line, a fixed y
 * range of -1 to 1 and a value label for the latest point. CompleteWithChart must run first,
 * because it builds the series that every later call works on. Calculate picks the input array:
 * another indicator's output, a chosen OHLC field, or the array passed in. It records in cmfStart
 * how many leading bars have no result. UpdateIndicatorValues then uses cmfStart and
 * indicatorOffset to place each value at its bar's x position. The dependency property callbacks
 * do nothing until the series exists; after that they restyle it or ask for a data update.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    #region ChaikinMoneyFlow

    public class ChaikinMoneyFlow : SegmentIndicator
    {
        #region helpers

        #region variables

        /// <summary>
        /// The plotted CMF line. It is null until CreateLinesAndAreas runs, which is why every
        /// property callback checks it first.
        /// </summary>
        internal Charting.SeriesXY.PointLineSeries cmf;
        /// <summary>
        /// Horizontal line at zero that separates positive from negative money flow; it takes no
        /// user interaction and is kept out of the legend.
        /// </summary>
        internal Charting.SeriesXY.ConstantLine separator;

        internal Charting.Axes.AxisX xAxis;
        internal ValueLabelLine valueLabel;
        /// <summary>
        /// Number of leading source bars that have no CMF value, used to shift x positions.
        /// Calculate sets it, and it is 0 before any calculation or when the calculation returns
        /// null.
        /// </summary>
        internal int cmfStart;

        private const string Acronym = "CMF";

        #endregion

        public ChaikinMoneyFlow() : base(null, null)
        {
            Title = "TITLE_PLACEHOLDER";
            // The series does not exist yet, so LineColorChanged returns at its guard and only the
            // stored value changes. CreateLinesAndAreas later applies the color when it passes
            // LineColor to the style routine.
            LineColor = Definitions.AppearanceSettings.IndicatorBlue;
        }

        internal override void CompleteWithChart(TradingChart chart)
        {

            // The base call runs first; the code below reads OwnerChart, OwnerView and yAxisSeg.
            base.CompleteWithChart(chart);

            xAxis = OwnerChart.xAxisMain;

            CreateLinesAndAreas();
        }

        /// <summary>
        /// Builds every chart object this indicator draws, and marks the indicator initialized only
        /// after all of them are registered with the view or chart.
        /// </summary>
        private void CreateLinesAndAreas()
        {


            cmf = new Charting.SeriesXY.PointLineSeries(OwnerView, xAxis, yAxisSeg);
            cmf.Title.Text = Title;
            cmf.Tag = this;
            OwnerView.PointLineSeries.Add(cmf);
            // Copied here because LimitYToStackSegmentChanged returns early while cmf is null, so
            // a value set before attachment would otherwise never reach the series.
            cmf.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(cmf, LineWidth, LineColor);


            separator = new Charting.SeriesXY.ConstantLine(OwnerView, xAxis, yAxisSeg)
            {
                LineStyle = {Width = 1.5, Color = Definitions.AppearanceSettings.MacdBaseLineColor},
                AllowUserInteraction = false,
                Value = 0D,
                ShowInLegendBox = false
            };
            OwnerView.ConstantLines.Add(separator);

            // Chaikin Money Flow is a volume-weighted average of values between -1 and 1, so the
            // segment's y range is fixed to that span instead of following the data.
            yAxisSeg.SetRange(-1, 1);
            yAxisSeg.Title.Text = Title;
            valueLabel = new ValueLabelLine(OwnerChart, xAxis, yAxisSeg);
            valueLabel.SetValueLabelStyle(LineColor);
            // The label is hidden whenever the line is clipped to its segment, which matches what
            // LimitYToStackSegmentChanged does later.
            valueLabel.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(valueLabel);
            IsInitialized = true;
        }

        /// <summary>
        /// Each chart object is taken out of its collection before it is disposed, and the base
        /// removal runs last.
        /// </summary>
        internal override void OnRemove()
        {

            OwnerView.PointLineSeries.Remove(cmf);
            cmf.Dispose();
            OwnerView.ConstantLines.Remove(separator);
            separator.Dispose();

            valueLabel.Close();
            base.OnRemove();
        }

        /// <summary>
        /// There is only one series, so the argument is ignored.
        /// </summary>
        internal override string GetSeriesTitle(Charting.SeriesXY.SeriesBaseXY series)
        {
            return Title;
        }

        /// <summary>
        /// Returns the value from the last Calculate, or 0 if Calculate has not run.
        /// </summary>
        internal override int GetFirstPointIndex(Charting.SeriesXY.SeriesBaseXY series = null)
        {
            return cmfStart;
        }

        /// <summary>
        /// Returns a single array, so index 0 is the only series another indicator can select
        /// through its _seriesIndex.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            return new double[][]
            {
                cmf.GetYValues(),
            };
        }

        /// <summary>
        /// The input comes from another indicator's selected output when _source is set. Otherwise
        /// it comes from the chosen OHLC field of the chart's current data, and otherwise from the
        /// passed array. High, low and close are always passed through unchanged. srcCount is read
        /// from the passed array before this choice is made.
        /// </summary>
        internal double[] Calculate(double[] open_high_low_close_volumeList, double[] highList, double[] lowList, double[] closeList, int periodCount)
        {
            double[] srcData = open_high_low_close_volumeList;
            var srcCount = srcData.Length;

            indicatorOffset = 0;
            if (_source != null)
            {
                var multiResults = _source.GetIndicatorValues();
                // An index below 0 or past the last series is reset to 0, and the reset is kept in
                // _seriesIndex, so later calls also use the first series.
                if (_seriesIndex < 0 || (_seriesIndex + 1) > (multiResults.Length))
                {
                    _seriesIndex = 0;
                }
                srcData = multiResults[_seriesIndex];
                // Takes on the source's own offset, so UpdateIndicatorValues adds that shift to
                // cmfStart.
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

            var CMF = TechnicalAnalysisRoutines.CalculateChaikinMoneyFlow(srcData, highList, lowList, closeList, periodCount);

            if (CMF != null)
            {
                // The result is shorter than the input by the bars the calculation needs to warm
                // up. With 100 bars and 80 results, cmfStart is 20 and the first value is drawn at
                // bar 20.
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
            // Cleared first so that each call replaces the line instead of appending to it.
            cmf.Clear();
            if (CmfXValues != null && CmfYValues != null)
            {
                var xVals = new double[CmfYValues.Length];
                for (var i = 0; i < CmfYValues.Length; i++)
                {
                    // Example: with cmfStart 20 and indicatorOffset 5, value i is placed at the x
                    // value of bar i + 25.
                    xVals[i] = CmfXValues[i + cmfStart + indicatorOffset];
                }
                cmf.AddPoints(xVals, CmfYValues, false);
                // The label shows the most recent value.
                valueLabel.SetValue(CmfYValues[CmfYValues.Length - 1]);
            }
            else
            {
                // When either array is null, the line stays empty and the label is given
                // double.MaxValue instead of a value.
                valueLabel.SetValue(double.MaxValue);
            }

            // Every indicator on the chart is told that this one's data changed, which includes
            // any indicator using this one as its _source. This happens before this indicator's
            // own reset.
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

        #region PeriodCount property

        /// <summary>
        /// The number of time periods in the Chaikin Money Flow calculations, set to 21 periods by default.
        /// </summary>
        public static readonly DependencyProperty PeriodCountProperty =
            DependencyProperty.Register("PeriodCount", typeof(int), typeof(ChaikinMoneyFlow), new PropertyMetadata(21, PeriodCountChanged));

        [Description("The number of time periods in the Chaikin Money Flow calculations, set to 21 periods by default.")]
        [DefaultValue(typeof(int), "21")]
        public int PeriodCount
        {
            get { return (int)GetValue(PeriodCountProperty); }
            set { SetValue(PeriodCountProperty, value); }
        }

        /// <summary>
        /// Ignored until the series exists. A value below 1 is replaced by 1; assigning the
        /// property runs this callback again with 1, and then a data update is requested.
        /// </summary>
        private static void PeriodCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (ChaikinMoneyFlow)d;
            if (indicator.cmf == null) return;
            if ((int)e.NewValue < 1) indicator.PeriodCount = 1;
            indicator.Update(IndicatorUpdateFlags.Data);
        }

        #endregion

        #region LineColor property

        /// <summary>
        /// Gets or sets the color of the Chaikin Money Flow line.
        /// </summary>
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register("LineColor", typeof(Color), typeof(ChaikinMoneyFlow), new PropertyMetadata(Definitions.AppearanceSettings.IndicatorBlue, LineColorChanged));

        [Description("Gets or sets the color of the Chaikin Money Flow line.")]
        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }

        /// <summary>
        /// Restyles the line and the value label together inside Begin_InternalChange, then asks
        /// for an appearance update only; the data is not recomputed.
        /// </summary>
        private static void LineColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (ChaikinMoneyFlow)d;
            if (indicator.cmf == null)
            {
                return;
            }
            indicator.Begin_InternalChange(() =>
            {
                ChartRoutines.UpdateLineAndPointStyle(indicator.cmf, indicator.LineWidth, (Color)e.NewValue);
                indicator.valueLabel.SetValueLabelStyle((Color)e.NewValue);
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        #endregion

        #region LineWidth property

        /// <summary>
        /// Gets or sets the width of the Chaikin Money Flow line.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register("LineWidth", typeof(double), typeof(ChaikinMoneyFlow), new PropertyMetadata(2.0, LineWidthChanged));

        [Description("Gets or sets the width of the Chaikin Money Flow line.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }

        /// <summary>
        /// Changes only the width; the current LineColor is reused.
        /// </summary>
        private static void LineWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (ChaikinMoneyFlow)d;
            if (indicator.cmf == null)
            {
                return;
            }
            indicator.Begin_InternalChange(() =>
            {
                ChartRoutines.UpdateLineAndPointStyle(indicator.cmf, (double)e.NewValue, indicator.LineColor);
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        #endregion

        #region LimitYToStackSegment property

        /// <summary>
        /// Indicator is clipped outside the segment it belongs to.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register("LimitYToStackSegment", typeof(bool), typeof(ChaikinMoneyFlow), new PropertyMetadata(true, LimitYToStackSegmentChanged));

        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }

        /// <summary>
        /// Keeps the series' clipping and the label's hidden state in step, then asks for an
        /// appearance update.
        /// </summary>
        private static void LimitYToStackSegmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (ChaikinMoneyFlow)d;
            if (indicator.cmf == null)
            {
                return;
            }
            indicator.Begin_InternalChange(() =>
            {
                indicator.cmf.LimitYToStackSegment = (bool)e.NewValue;
                indicator.valueLabel.SetHidden((bool)e.NewValue);
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        #endregion

        #endregion
    }
    #endregion
}

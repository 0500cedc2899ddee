using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// The QStick (QS) indicator is a cumulative/sum of the differences between the Open and Close prices, thus providing 
    /// a visual representation of bullish or bearish sentiment in the market. A positive or negative value, and the size of 
    /// the bar are indicative of the gain or loss.
    /// </summary>
    public class QStick : SegmentIndicator
    {
        // DEPENDENCY PROPERTIES //
        #region --- Dependency properties ---

        /// <summary>
        /// Identifies the <see cref="PeriodCount"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PeriodCountProperty = DependencyProperty.Register("PeriodCount", typeof(int), typeof(QStick), new PropertyMetadata(14, new PropertyChangedCallback(OnPeriodCountChanged)));

        /// <summary>
        /// Identifies the <see cref="MovingAverageType"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MovingAverageTypeProperty = DependencyProperty.Register("MovingAverageType", typeof(MovingAverageType), typeof(QStick), new PropertyMetadata(MovingAverageType.SimpleMovingAverage, new PropertyChangedCallback(OnMovingAverageTypeChanged)));

        /// <summary>
        /// Identifies the <see cref="LineColor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register("LineColor", typeof(Color), typeof(QStick), new PropertyMetadata(Definitions.AppearanceSettings.IndicatorPale, new PropertyChangedCallback(OnLineColorChanged)));

        /// <summary>
        /// Identifies the <see cref="LineWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register("LineWidth", typeof(double), typeof(QStick), new PropertyMetadata(2.0, new PropertyChangedCallback(OnLineWidthChanged)));

        /// <summary>
        /// Identifies the <see cref="LimitYToStackSegment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register("LimitYToStackSegment", typeof(bool), typeof(QStick), new PropertyMetadata(true, new PropertyChangedCallback(OnLimitYToStackSegmentChanged)));


        /// <summary>
        ///  Gets or sets the number of time periods in the QStick calculations. 14 periods is the default value for this parameter.
        /// </summary>
        [Description("The number of time periods in the QStick calculations, set to 14 periods by default.")]
        [DefaultValue(14)]
        public int PeriodCount
        {
            get { return (int)GetValue(PeriodCountProperty); }
            set { SetValue(PeriodCountProperty, value); }
        }


        /// <summary>
        /// Gets or sets which moving average is used during QStick calculations.
        /// </summary>
        [Description("Gets or sets which moving average is used during QStick calculations.")]
        [DefaultValue(MovingAverageType.SimpleMovingAverage)]
        public MovingAverageType MovingAverageType
        {
            get { return (MovingAverageType)GetValue(MovingAverageTypeProperty); }
            set { SetValue(MovingAverageTypeProperty, value); }
        }


        /// <summary>
        /// Gets or sets the color of the QStick line.
        /// </summary>
        [Description("Gets or sets the color of the QStick line.")]
        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }


        /// <summary>
        /// Gets or sets the width of the QStick line.
        /// </summary>
        [Description("Gets or sets the width of the QStick line.")]
        [DefaultValue(2.0)]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }


        /// <summary>
        /// Gets or sets whether the indicator is clipped outside the segment it belongs to or not.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }


        private static void OnPeriodCountChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            QStick qs = (QStick)dependencyObject;
            // Before the chart is attached the value is only stored; the calculation runs after
            // attachment.
            if (qs.qStickSeries == null)
                return;

            // only values >= 1 are valid
            if ((int)e.NewValue < 1)
                qs.PeriodCount = 1;

            // update values
            qs.Update(IndicatorUpdateFlags.Data);
        }
        private static void OnMovingAverageTypeChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            QStick qs = (QStick)dependencyObject;
            if (qs.qStickSeries == null)
                return;

            // update values
            qs.Update(IndicatorUpdateFlags.Data);
        }
        private static void OnLineColorChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            QStick qs = (QStick)dependencyObject;
            // Before attachment there is no series to restyle; InitializeNodes applies the current
            // color later.
            if (qs.qStickSeries == null)
                return;

            // move to main thread and update values
            qs.Begin_InternalChange(() =>
            {
                // update values
                ChartRoutines.UpdateLineAndPointStyle(qs.qStickSeries, qs.LineWidth, (Color)e.NewValue);
                // The value label keeps its own color and must be updated along with the line.
                qs.valueLabel.SetValueLabelStyle((Color)e.NewValue);

                // update values
                qs.Update(IndicatorUpdateFlags.Appearance);
            });
        }
        private static void OnLineWidthChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            QStick qs = (QStick)dependencyObject;
            if (qs.qStickSeries == null)
                return;

            // move to main thread and update values
            qs.Begin_InternalChange(() =>
            {
                // The new width comes from the event args while the color is read from the
                // property, so the current color is kept.
                ChartRoutines.UpdateLineAndPointStyle(qs.qStickSeries, (double)e.NewValue, qs.LineColor);

                // update values
                qs.Update(IndicatorUpdateFlags.Appearance);
            });
        }
        private static void OnLimitYToStackSegmentChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            QStick qs = (QStick)dependencyObject;
            if (qs.qStickSeries == null)
                return;

            // move to main thread and update values
            qs.Begin_InternalChange(() =>
            {
                // update values
                qs.qStickSeries.LimitYToStackSegment = (bool)e.NewValue;
                // The label follows the same clipping setting as the series.
                qs.valueLabel.SetHidden((bool)e.NewValue);

                // update values
                qs.Update(IndicatorUpdateFlags.Appearance);
            });
        }
        #endregion


        // FIELDS //
        #region --- Fields ---

        internal PointLineSeries qStickSeries;
        internal AxisX xAxis;
        internal ValueLabelLine valueLabel;
        internal int valueOffset;
        private const MovingAverageType DefaultMovingAverageType = MovingAverageType.SimpleMovingAverage;

        // Name of the indicator.
        private const string IndicatorName = "QStick";
        #endregion


        /// <summary>
        /// Initializes a new instance of the <see cref="QStick"/> class.
        /// </summary>
        public QStick()
            : base(null, null)
        {
            Title = "QStick (14)";
            LineColor = Definitions.AppearanceSettings.IndicatorPale;
        }

        /// <summary>
        /// Initializes all nodes related to drawing the indicator.
        /// </summary>
        private void InitializeNodes()
        {
            // Needs xAxis, which CompleteWithChart sets before calling this.
            qStickSeries = new PointLineSeries(OwnerView, xAxis, yAxisSeg);
            qStickSeries.LineStyle.Width = LineWidth;
            qStickSeries.Title.Text = Title;
            // Tag lets code holding only the series find this indicator.
            qStickSeries.Tag = this;
            OwnerView.PointLineSeries.Add(qStickSeries);
            qStickSeries.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(qStickSeries, LineWidth, LineColor);

            // The Y axis starts fixed at 0..100. QStick values are open/close differences and can
            // be negative, so they can fall outside this range.
            yAxisSeg.SetRange(0, 100);
            yAxisSeg.Title.Text = Title;

            valueLabel = new ValueLabelLine(OwnerChart, xAxis, yAxisSeg);
            valueLabel.SetValueLabelStyle(LineColor);
            valueLabel.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(valueLabel);
            IsInitialized = true;
        }

        /// <summary>
        /// Attaches the indicator to the given chart and initializes its drawing nodes.
        /// </summary>
        /// <param name="chart">The chart the indicator belongs to.</param>
        internal override void CompleteWithChart(TradingChart chart)
        {
            // The base call comes first because it provides the chart fields read next.
            base.CompleteWithChart(chart);

            // store values
            xAxis = OwnerChart.xAxisMain;

            // Must run after xAxis is stored.
            InitializeNodes();
        }
        /// <summary>
        /// Disposes all nodes related to drawing the indicator.
        /// </summary>
        internal override void OnRemove()
        {
            // The series is taken out of the chart before disposal; this indicator has no zero
            // line to remove.
            OwnerView.PointLineSeries.Remove(qStickSeries);
            qStickSeries.Dispose();

            valueLabel.Close();

            // The base teardown runs last.
            base.OnRemove();
        }

        internal override string GetSeriesTitle(SeriesBaseXY series)
        {
            return Title;
        }
        internal override int GetFirstPointIndex(SeriesBaseXY series = null)
        {
            return valueOffset;
        }

        /// <summary>
        /// Returns all calculated indicator values of the QStick.
        /// </summary>
        /// <returns>A two-dimensional array containing the chart values.</returns>
        public override double[][] GetIndicatorValues() 
        {
            return new double[][] { qStickSeries.GetYValues() };
        }

        /// <summary>
        /// Calculates the values for the current QStick indicator based on the given price values.
        /// </summary>
        /// <param name="openPrices">The open price values.</param>
        /// <param name="prices">The price values.</param>
        /// <returns>The QStick values.</returns>
        internal double[] CalculateValues(double[] openPrices, double[] prices)
        {
            // The original length is taken before prices may be replaced by a source line or an
            // OHLC field; it is used for the right-alignment offset.
            int origPriceCount = prices.Length;

            // Reset so a stale offset is not used when there is no source indicator.
            indicatorOffset = 0;

            if (_source != null)
            {
                // Get a reference to dependency indicator
                double[][] pricesLine = _source.GetIndicatorValues();

                // Fall back to the first line if dependency index is out of range
                if (_seriesIndex < 0 || _seriesIndex + 1 > pricesLine.Length)
                {
                    _seriesIndex = 0;
                }

                // Only prices is replaced; openPrices always stays as the caller passed it, so
                // both arrays may differ in length.
                prices = pricesLine[_seriesIndex];

                // Sync with some other indicators and their offsets
                indicatorOffset = _source.indicatorOffset;
            }
            else if (_ohlcField != null)
            {
                OhlcData[] data = OwnerChart.GetCurrentData();

                // Any other field leaves prices as passed in.
                switch (_ohlcField)
                {
                    case OhlcField.Open:
                        prices = OhlcDataRoutines.GetOpenValuesFromOhlcData(data);
                        break;

                    case OhlcField.High:
                        prices = OhlcDataRoutines.GetHighValuesFromOhlcData(data);
                        break;

                    case OhlcField.Low:
                        prices = OhlcDataRoutines.GetLowValuesFromOhlcData(data);
                        break;

                    case OhlcField.Close:
                        prices = OhlcDataRoutines.GetCloseValuesFromOhlcData(data);
                        break;

                    case OhlcField.Volume:
                        prices = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data);
                        break;

                    case OhlcField.OpenInterest:
                        prices = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data);
                        break;
                }
            }

            // Calculate QStick
            double[] qsValues = TechnicalAnalysisRoutines.CalculateQStick(openPrices, prices, PeriodCount, MovingAverageType);

            // Sync QStick to the right
            if (qsValues != null)
                valueOffset = origPriceCount - qsValues.Length;
            else
                valueOffset = 0;

            return qsValues;
        }

        /// <summary>
        /// Shows the QStick values in the chart using the specified offsetted X positions and Y values.
        /// </summary>
        /// <param name="qsXValues">The X positions.</param>
        /// <param name="qsYValues">The Y positions.</param>
        internal void ShowValues(double[] qsXValues, double[] qsYValues)
        {
            qStickSeries.Clear();

            // With no data, the label is set to double.MaxValue instead of a value.
            if (qsXValues == null || qsYValues == null)
            {
                valueLabel.SetValue(double.MaxValue);
            }
            else
            {
                // account for offset in the new x values
                double[] values = new double[qsYValues.Length];
                for (int i = 0; i < qsYValues.Length; i++)
                {
                    // Go this indicator's offset plus the source indicator's offset on so each
                    // point sits on its bar.
                    values[i] = qsXValues[i + valueOffset + indicatorOffset];
                }
                qStickSeries.AddPoints(values, qsYValues, false);

                // The label shows the newest value. An empty array would throw here.
                valueLabel.SetValue(qsYValues[qsYValues.Length - 1]);
            }

            // Notify other indicators that use this indicator
            foreach (Indicator indicator in OwnerChart.Indicators)
            {
                // Indicators that use this one as a source are told to recompute.
                indicator.SignalDataChange(this);
            }

            PerformReset();
        }

        internal override void SetValueLabelStyle(ValueLabelType valueLabelType)
        {
            valueLabel.ConfigValueLabelType(valueLabelType);
        }
    }
}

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
    /// Prime Number Oscillator (PNO) periodically checks the price values for discovery of potential trend reversals.
    /// PNO is based on prime number theory that has been designed to find the reversal of a trend before it happens. 
    /// It is a time-based cyclical indicator represented by values that range from 0 to 100%.
    /// </summary>
    public class PrimeNumberOscillator : SegmentIndicator
    {
        // DEPENDENCY PROPERTIES //
        #region --- Dependency properties ---

        /// <summary>
        /// Identifies the <see cref="LineColor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register("LineColor", typeof(Color), typeof(PrimeNumberOscillator), new PropertyMetadata(Definitions.AppearanceSettings.MacdHistogramPositiveWeak, new PropertyChangedCallback(OnLineColorChanged)));

        /// <summary>
        /// Identifies the <see cref="LineWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register("LineWidth", typeof(double), typeof(PrimeNumberOscillator), new PropertyMetadata(2.0, new PropertyChangedCallback(OnLineWidthChanged)));

        /// <summary>
        /// Identifies the <see cref="LimitYToStackSegment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register("LimitYToStackSegment", typeof(bool), typeof(PrimeNumberOscillator), new PropertyMetadata(true, new PropertyChangedCallback(OnLimitYToStackSegmentChanged)));


        /// <summary>
        /// Gets or sets the color of the Prime Number Oscillator line.
        /// </summary>
        [Description("Gets or sets the color of the Prime Number Oscillator line.")]
        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }


        /// <summary>
        /// Gets or sets the width of the Prime Number Oscillator line.
        /// </summary>
        [Description("Gets or sets the width of the Prime Number Oscillator line.")]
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


        private static void OnLineColorChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            PrimeNumberOscillator pno = (PrimeNumberOscillator)dependencyObject;
            // Property changes made before the chart is attached are only stored; the series does
            // not exist yet, so InitializeNodes picks up the current values later.
            if (pno.pnoSeries == null)
                return;

            // move to main thread and update values
            pno.Begin_InternalChange(() =>
            {
                // update values
                ChartRoutines.UpdateLineAndPointStyle(pno.pnoSeries, pno.LineWidth, (Color)e.NewValue);
                // The value label keeps its own color, so it must be recolored here, not only the
                // line.
                pno.valueLabel.SetValueLabelStyle((Color)e.NewValue);

                // update values
                pno.Update(IndicatorUpdateFlags.Appearance);
            });
        }
        private static void OnLineWidthChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            PrimeNumberOscillator pno = (PrimeNumberOscillator)dependencyObject;
            // Same guard as for the color: before attachment there is no series to restyle.
            if (pno.pnoSeries == null)
                return;

            // move to main thread and update values
            pno.Begin_InternalChange(() =>
            {
                // The new width comes from the event args while the color is read from the
                // property, so a color set earlier is kept.
                ChartRoutines.UpdateLineAndPointStyle(pno.pnoSeries, (double)e.NewValue, pno.LineColor);

                // update values
                pno.Update(IndicatorUpdateFlags.Appearance);
            });
        }
        private static void OnLimitYToStackSegmentChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            PrimeNumberOscillator pno = (PrimeNumberOscillator)dependencyObject;
            if (pno.pnoSeries == null)
                return;

            // move to main thread and update values
            pno.Begin_InternalChange(() =>
            {
                // update values
                pno.pnoSeries.LimitYToStackSegment = (bool)e.NewValue;
                // The label is clipped the same way as the series so both stay in the same
                // segment.
                pno.valueLabel.SetHidden((bool)e.NewValue);

                // update values
                pno.Update(IndicatorUpdateFlags.Appearance);
            });
        }
        #endregion


        // FIELDS //
        #region --- Fields ---

        internal PointLineSeries pnoSeries;
        internal ConstantLine zeroLine;
        internal AxisX xAxis;
        internal ValueLabelLine valueLabel;
        internal int valueOffset;

        // Name of the indicator.
        private const string IndicatorName = "PNO";
        #endregion


        /// <summary>
        /// Initializes a new instance of the <see cref="PrimeNumberOscillator"/> class.
        /// </summary>
        public PrimeNumberOscillator()
            : base(null, null)
        {
            Title = "PNO";
            LineColor = Definitions.AppearanceSettings.MacdHistogramPositiveWeak;
        }

        /// <summary>
        /// Initializes all nodes related to drawing the indicator.
        /// </summary>
        private void InitializeNodes()
        {
            // The series is created on the indicator's own Y axis and the shared X axis stored in
            // CompleteWithChart, which must run first.
            pnoSeries = new PointLineSeries(OwnerView, xAxis, yAxisSeg);
            pnoSeries.LineStyle.Width = LineWidth;
            pnoSeries.Title.Text = Title;
            // Tag points back to this indicator so code holding only the series can find its
            // owner.
            pnoSeries.Tag = this;
            OwnerView.PointLineSeries.Add(pnoSeries);
            pnoSeries.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(pnoSeries, LineWidth, LineColor);
            
            zeroLine = new ConstantLine(OwnerView, xAxis, yAxisSeg);
            zeroLine.LineStyle.Width = 1.5;
            zeroLine.LineStyle.Color = Definitions.AppearanceSettings.BasicLine;
            zeroLine.AllowUserInteraction = false;
            zeroLine.Value = 0;
            zeroLine.ShowInLegendBox = false;
            OwnerView.ConstantLines.Add(zeroLine);
            // The Y axis is fixed to 0..100, the oscillator's percent range.
            yAxisSeg.SetRange(0, 100);
            yAxisSeg.Title.Text = Title;

            valueLabel = new ValueLabelLine(OwnerChart, xAxis, yAxisSeg);
            valueLabel.SetValueLabelStyle(LineColor);
            valueLabel.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(valueLabel);
            // Set last, after every node exists.
            IsInitialized = true;
        }

        /// <summary>
        /// Attaches the indicator to the given chart and initializes its drawing nodes.
        /// </summary>
        /// <param name="chart">The chart the indicator belongs to.</param>
        internal override void CompleteWithChart(TradingChart chart)
        {
            // The base call must come first; it sets up the chart fields read on the next line.
            base.CompleteWithChart(chart);

            // store values
            xAxis = OwnerChart.xAxisMain;

            // Nodes are built only after xAxis is stored, because every node needs it.
            InitializeNodes();
        }
        /// <summary>
        /// Disposes all nodes related to drawing the indicator.
        /// </summary>
        internal override void OnRemove()
        {
            // Each node is removed from its chart collection before disposal so the chart never
            // keeps a disposed object.
            OwnerView.PointLineSeries.Remove(pnoSeries);
            pnoSeries.Dispose();

            OwnerView.ConstantLines.Remove(zeroLine);
            zeroLine.Dispose();

            valueLabel.Close();

            // The base is torn down last, after the nodes that use its chart objects.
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
        /// Returns all calculated indicator values of the Prime Number Oscillator.
        /// </summary>
        /// <returns>A two-dimensional array containing the chart values.</returns>
        public override double[][] GetIndicatorValues()
        {
            return new double[][] { pnoSeries.GetYValues() };
        }

        /// <summary>
        /// Calculates the values for the current Prime Number Oscillator indicator based on the given price values.
        /// </summary>
        /// <param name="prices">The price values.</param>
        /// <returns>The Prime Number Oscillator values.</returns>
        internal double[] CalculateValues(double[] prices)
        {
            int origPriceCount = prices.Length;

            // The extra offset is reset each run and only taken from a source indicator when one
            // is set.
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

                // The source indicator's line replaces the prices passed in; origPriceCount still
                // holds the original length.
                prices = pricesLine[_seriesIndex];

                // Sync with some other indicators and their offsets
                indicatorOffset = _source.indicatorOffset;
            }
            else if (_ohlcField != null)
            {
                OhlcData[] data = OwnerChart.GetCurrentData();

                // A field outside these cases leaves the passed-in prices unchanged.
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

            // Calculate Prime Number Oscillator
            double[] pnoValues = TechnicalAnalysisRoutines.CalculatePrimeNumberOscillator(prices);

            // Sync Prime Number Oscillator to the right
            if (pnoValues != null)
                valueOffset = origPriceCount - pnoValues.Length;
            else
                valueOffset = 0;

            return pnoValues;
        }

        /// <summary>
        /// Shows the Prime Number Oscillator values in the chart using the specified offsetted X positions and Y values.
        /// </summary>
        /// <param name="xValues">The X positions.</param>
        /// <param name="yValues">The Y positions.</param>
        internal void ShowValues(double[] xValues, double[] yValues)
        {
            pnoSeries.Clear();

            // With no data, the label gets double.MaxValue instead of a real value.
            if (xValues == null || yValues == null)
            {
                valueLabel.SetValue(double.MaxValue);
            }
            else
            {
                // account for offset in the new x values
                double[] values = new double[yValues.Length];
                for (int i = 0; i < yValues.Length; i++)
                {
                    // Each X is shifted by this indicator's offset plus the source indicator's
                    // offset, so the line lines up with the bars it came from.
                    values[i] = xValues[i] + valueOffset + indicatorOffset;
                }
                pnoSeries.AddPoints(values, yValues, false);

                // The label shows the last, newest value. An empty yValues array would throw here.
                valueLabel.SetValue(yValues[yValues.Length - 1]);
            }

            // Notify other indicators that use this indicator
            foreach (Indicator indicator in OwnerChart.Indicators)
            {
                // Every indicator on the chart is told this one changed, so those that use it as a
                // source can recompute.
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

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
    public class PrimeNumberOscillator : SegmentIndicator, ITradingChartReceiver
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
            pno.olrzt(() =>
            {
                // update values
                ChartRoutines.UpdateLineAndPointStyle(pno.pnoSeries, pno.LineWidth, (Color)e.NewValue);
                // The value label keeps its own color, so it must be recolored here, not only the
                // line.
                pno.valueLabel.olqvl((Color)e.NewValue);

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
            pno.olrzt(() =>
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
            pno.olrzt(() =>
            {
                // update values
                pno.pnoSeries.LimitYToStackSegment = (bool)e.NewValue;
                // The label is clipped the same way as the series so both stay in the same
                // segment.
                pno.valueLabel.olqvm((bool)e.NewValue);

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
        internal ValueLabelX valueLabel;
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
            // olscp, which must run first.
            pnoSeries = new PointLineSeries(olquy, xAxis, olqva);
            pnoSeries.LineStyle.Width = LineWidth;
            pnoSeries.Title.Text = Title;
            // Tag points back to this indicator so code holding only the series can find its
            // owner.
            pnoSeries.Tag = this;
            olquy.PointLineSeries.Add(pnoSeries);
            pnoSeries.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(pnoSeries, LineWidth, LineColor);
            
            zeroLine = new ConstantLine(olquy, xAxis, olqva);
            zeroLine.LineStyle.Width = 1.5;
            zeroLine.LineStyle.Color = Definitions.AppearanceSettings.BasicLine;
            zeroLine.AllowUserInteraction = false;
            zeroLine.Value = 0;
            zeroLine.ShowInLegendBox = false;
            olquy.ConstantLines.Add(zeroLine);
            // The Y axis is fixed to 0..100, the oscillator's percent range.
            olqva.SetRange(0, 100);
            olqva.Title.Text = Title;

            valueLabel = new ValueLabelX(olqux, xAxis, olqva);
            valueLabel.olqvl(LineColor);
            valueLabel.olqvm(LimitYToStackSegment);
            olqux.olqxp.Add(valueLabel);
            // Set last, after every node exists.
            olrzn = true;
        }

        /// <summary>
        /// Attaches the indicator to the given chart and initializes its drawing nodes.
        /// </summary>
        /// <param name="chart">The chart the indicator belongs to.</param>
        internal override void olscp(TradingChart chart)
        {
            // The base call must come first; it sets up the chart fields read on the next line.
            base.olscp(chart);

            // store values
            xAxis = olqux.olquz;

            // Nodes are built only after xAxis is stored, because every node needs it.
            InitializeNodes();
        }
        /// <summary>
        /// Disposes all nodes related to drawing the indicator.
        /// </summary>
        internal override void olsnk()
        {
            // Each node is removed from its chart collection before disposal so the chart never
            // keeps a disposed object.
            olquy.PointLineSeries.Remove(pnoSeries);
            pnoSeries.Dispose();

            olquy.ConstantLines.Remove(zeroLine);
            zeroLine.Dispose();

            valueLabel.olqvh();

            // The base is torn down last, after the nodes that use its chart objects.
            base.olsnk();
        }

        internal override string olscs(SeriesBaseXY series)
        {
            return Title;
        }
        internal override int olscr(SeriesBaseXY series = null)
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
            olrzr = 0;

            if (olrzo != null)
            {
                // Get a reference to dependency indicator
                double[][] pricesLine = olrzo.GetIndicatorValues();

                // Fall back to the first line if dependency index is out of range
                if (olrzq < 0 || olrzq + 1 > pricesLine.Length)
                {
                    olrzq = 0;
                }

                // The source indicator's line replaces the prices passed in; origPriceCount still
                // holds the original length.
                prices = pricesLine[olrzq];

                // Sync with some other indicators and their offsets
                olrzr = olrzo.olrzr;
            }
            else if (olrzp != null)
            {
                OhlcData[] data = olqux.GetCurrentData();

                // A field outside these cases leaves the passed-in prices unchanged.
                switch (olrzp)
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
                valueLabel.olqvk(double.MaxValue);
            }
            else
            {
                // account for offset in the new x values
                double[] values = new double[yValues.Length];
                for (int i = 0; i < yValues.Length; i++)
                {
                    // Each X is shifted by this indicator's offset plus the source indicator's
                    // offset, so the line lines up with the bars it came from.
                    values[i] = xValues[i] + valueOffset + olrzr;
                }
                pnoSeries.AddPoints(values, yValues, false);

                // The label shows the last, newest value. An empty yValues array would throw here.
                valueLabel.olqvk(yValues[yValues.Length - 1]);
            }

            // Notify other indicators that use this indicator
            foreach (Indicator indicator in olqux.Indicators)
            {
                // Every indicator on the chart is told this one changed, so those that use it as a
                // source can recompute.
                indicator.olrzu(this);
            }

            olsnx();
        }

        internal override void olsnl(ValueLabelType valueLabelType)
        {
            valueLabel.olqvj(valueLabelType);
        }
    }
}

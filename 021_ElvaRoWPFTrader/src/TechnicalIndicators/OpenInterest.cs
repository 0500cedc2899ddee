/*
 * Draws open interest as a line in its own stacked Y-axis segment of a trading chart, with a value
 * label at its latest value. Three dependency properties hold the styling. Their change callbacks
 * restyle the series and label inside an internal-change block, but do nothing until the series
 * exists. The series, the Y-axis setup and the label are built only when CompleteWithChart runs,
 * and OnRemove tears them down. AddValues replaces all the data, notifies the other indicators and
 * refits the axis, while the range handler keeps the axis labels in a K/M/B format.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.Windows.Media;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// Represents the open interest technical indicator.
    /// </summary>
    public class OpenInterest : SegmentIndicator
    {
        /// <summary>
        /// Set from the chart's main X axis in CompleteWithChart; stays null until then.
        /// </summary>
        AxisX axisX;
        /// <summary>
        /// Null until CreateSeries runs, and the property callbacks use that null as their
        /// not-yet-built signal.
        /// </summary>
        PointLineSeries opiValueSeries;

        /// <summary>
        /// Marks the last open interest value on the Y axis; created together with the series.
        /// </summary>
        internal ValueLabelLine valueLabel;

        const double DEFAULT_LINE_WIDTH = 2;


        #region --- static section ---

        /// <summary>
        /// The identifier of the <see cref="Color"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(OpenInterest),
            new PropertyMetadata(Definitions.AppearanceSettings.IndicatorPale, ColorChanged));

        private static void ColorChanged(DependencyObject fastLine, DependencyPropertyChangedEventArgs e)
        {
            OpenInterest indicator = (OpenInterest)fastLine;

            // Before the chart is attached there is nothing to restyle, but the new value is still
            // stored and CreateSeries reads it later.
            if (indicator.opiValueSeries == null) return;

            indicator.Begin_InternalChange(() =>
            {
                // Passes the color from the event args, because inside the callback that is the
                // value just set.
                ChartRoutines.UpdateLineAndPointStyle(indicator.opiValueSeries, indicator.LineWidth, (Color)e.NewValue);
                indicator.valueLabel.SetValueLabelStyle((Color)e.NewValue);

                indicator.Update(IndicatorUpdateFlags.Appearance);
            }
            );
        }

        /// <summary>
        /// The identifier of the <see cref="LineWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register("LineWidth", typeof(double), typeof(OpenInterest),
            new PropertyMetadata(DEFAULT_LINE_WIDTH, LineWidthChanged));

        private static void LineWidthChanged(DependencyObject fastLine, DependencyPropertyChangedEventArgs e)
        {
            OpenInterest indicator = (OpenInterest)fastLine;

            // Same early exit as for Color: CreateSeries applies the stored width later.
            if (indicator.opiValueSeries == null) return;

            indicator.Begin_InternalChange(() =>
            {
                // The property is a double, but the series style takes a float width.
                ChartRoutines.UpdateLineAndPointStyle(indicator.opiValueSeries, (float)(double)e.NewValue, indicator.Color);

                indicator.Update(IndicatorUpdateFlags.Appearance);
            }
            );
        }

        /// <summary>
        /// The identifier of the <see cref="LimitYToStackSegment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register("LimitYToStackSegment", typeof(bool), typeof(OpenInterest),
            new PropertyMetadata(true, LimitYToStackSegmentChanged));

        private static void LimitYToStackSegmentChanged(DependencyObject fastLine, DependencyPropertyChangedEventArgs e)
        {
            OpenInterest indicator = (OpenInterest)fastLine;

            if (indicator.opiValueSeries == null) return;

            indicator.Begin_InternalChange(() =>
            {
                indicator.opiValueSeries.LimitYToStackSegment = (bool)e.NewValue;
                // The label is hidden whenever clipping is on, so the two settings always flip
                // together.
                indicator.valueLabel.SetHidden((bool)e.NewValue);

                indicator.Update(IndicatorUpdateFlags.Appearance);
            }
            );
        }

        #endregion


        #region --- constructor ---

        /// <summary>
        /// Creates Open Interest indicator instance.
        /// </summary>
        public OpenInterest() : base(null, null)
        {
            // Set before CreateSeries, which copies the title to both the series and the Y axis.
            Title = "Open Interest";
            Color = Definitions.AppearanceSettings.IndicatorPale;
        }

        #endregion


        #region --- protected section ---

        /// <summary>
        /// Must run after axisX and OwnerChart are available, which is why only CompleteWithChart
        /// calls it.
        /// </summary>
        private void CreateSeries()
        {
            //add indicator series for managing open interest 
            opiValueSeries = new PointLineSeries(OwnerView, axisX, yAxisSeg);
            // The series carries a back reference to this indicator through its Tag.
            opiValueSeries.Tag = this;
            opiValueSeries.Title.Text = Title;
            opiValueSeries.Highlight = ElvaRo.WPF.Charting.Highlight.None;
            opiValueSeries.AllowUserInteraction = false;
            opiValueSeries.LineStyle.Color = Color;
            opiValueSeries.LineStyle.Width = (float)LineWidth;
            opiValueSeries.LimitYToStackSegment = LimitYToStackSegment;
            
            // Registers the series with the view; OnRemove takes it out again.
            OwnerView.PointLineSeries.Add(opiValueSeries);

            //configure axisY
            yAxisSeg.Title.Text = Title;
            yAxisSeg.AutoFormatLabels = false;
            // Gives a starting range until AddValues fits the axis to real data.
            yAxisSeg.SetRange(0, 1000);
            // Unsubscribed in OnRemove so a removed indicator no longer handles range changes.
            yAxisSeg.RangeChanged += yAxis_RangeChanged;

            ChartRoutines.UpdateLineAndPointStyle(opiValueSeries, LineWidth, Color);

            //add value label
            valueLabel = new ValueLabelLine(OwnerChart, axisX, yAxisSeg);
            valueLabel.SetValueLabelStyle(Color);
            // Matches LimitYToStackSegmentChanged: a clipped indicator shows no value label.
            valueLabel.SetHidden(LimitYToStackSegment);
            // Added to the chart's volume grid lines collection.
            OwnerChart.volumeGridLines.Add(valueLabel);

            // Set last, once the series, axis and label all exist.
            IsInitialized = true;
        }


        //clean up
        internal override void OnRemove()
        {
            // Detaches the handler first, so range changes during teardown no longer reach this
            // indicator.
            yAxisSeg.RangeChanged -= yAxis_RangeChanged;

            OwnerView.PointLineSeries.Remove(opiValueSeries);
            opiValueSeries.Dispose();

            // The label is closed rather than removed from the grid lines collection here.
            valueLabel.Close();

            base.OnRemove();
        }

        /// <summary>
        /// The base call runs first so that OwnerChart is set before the X axis is read from it.
        /// </summary>
        internal override void CompleteWithChart(TradingChart mainChart)
        {
            base.CompleteWithChart(mainChart);

            axisX = OwnerChart.xAxisMain;
            CreateSeries();
        }


        /// <summary>
        /// Every series belonging to this indicator is titled with the indicator's own Title.
        /// </summary>
        internal override string GetSeriesTitle(SeriesBaseXY baseValueSeries)
        {
            return Title;
        }

        #endregion


        #region --- public section ---

        /// <summary>
        /// Gets an array of all indicator values, ordered by series (from main to indicator) and value index.
        /// </summary>
        /// <returns>An array of all indicator values.</returns>
        public override double[][] GetIndicatorValues()
        {
            // Returns one inner array, holding the Y values currently in the series.
            return new double[][] { opiValueSeries.GetYValues() };
        }

        #endregion


        #region --- properties ---

        /// <summary>
        /// Gets or sets the color of the Open Interest line.
        /// </summary>
        [Description("Gets or sets the color of the Open Interest line.")]
        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the width of the Open Interest line.
        /// </summary>
        [Description("Gets or sets the width of the Open Interest line.")]
        [DefaultValue(DEFAULT_LINE_WIDTH)]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the indicator will be clipped (does not render outside the segment it belongs to) or not.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }

        #endregion


        #region --- event processing ---

        /// <summary>
        /// Whenever the axis range changes, it works out the K/M/B label format suited to the new
        /// range.
        /// </summary>
        void yAxis_RangeChanged(object sender, RangeChangedEventArgs e)
        {
            string labelsFormat = ChartRoutines.GetKMBLabelTextForAxisY(e.Axis);

            // Only a format that differs triggers the cancel. An unchanged format lets rendering
            // go ahead, so the handler cannot cancel endlessly.
            if (e.Axis.GetLabelsFormat() != labelsFormat)
            {
                e.CancelRendering = true;       //do not render, will be re-rendered below

                e.Axis.LabelsNumberFormat = labelsFormat;
            }
        }

        #endregion
        
        
        #region --- internal section ---

        /// <summary>
        /// Replaces the whole series rather than appending to it. opiValues must hold at least one
        /// value, because its last element feeds the label.
        /// </summary>
        internal void AddValues(double[] dates, double[] opiValues, float newWidth)
        {
            // Clearing first keeps old points from mixing with the new set.
            opiValueSeries.Clear();
            opiValueSeries.AddPoints(dates, opiValues, false);

            opiValueSeries.LineStyle.Width = newWidth;
            // The label shows the most recent value; for values {120, 150, 140} it shows 140.
            valueLabel.SetValue(opiValues[opiValues.Length - 1]);
            
            // Each indicator on the chart is told this one changed, so any that read its values
            // can recompute.
            foreach (Indicator indicator in OwnerChart.Indicators)
                indicator.SignalDataChange(this);

            bool changed;
            // Refits this segment's Y axis to the freshly loaded data; whether the range changed
            // is not used.
            yAxisSeg.Fit(0, out changed, false, false);
        }

        /// <summary>
        /// Passes the label type straight on to this indicator's value label.
        /// </summary>
        internal override void SetValueLabelStyle(ValueLabelType type)
        {
            valueLabel.ConfigValueLabelType(type);
        }

        #endregion
    }
}

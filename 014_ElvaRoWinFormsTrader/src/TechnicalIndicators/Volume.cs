/*
 * Shows trading volume as vertical bars drawn on the price axis and scaled into the lowest quarter
 * of its visible range. Bars are split into an up collection and a down collection coloured from
 * the stock series. An empty bar series is added only to give the indicator a legend entry.
 * setIndicatorValues scales the volumes, builds one segment per bar, records the first X, last X
 * and count for bar-width sizing, and stores per-bar data for the bar-series interface. It then
 * notifies every chart indicator. The interface methods let a caller size the bars, set their
 * width and change the legend title and colour.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ElvaRo.WinForms.Trader.Routines;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Axes;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// Implements IBarSeries_MACD so that bar width and legend text can be driven through that
    /// interface.
    /// </summary>
    public class Volume : Indicator, IBarSeries_MACD
    {
        internal LineCollection lineCollectionUp;      // For drawing up vertical bars.
        internal LineCollection lineCollectionDown;    // For drawing down vertical bars.
        internal VerticalBarsStat marginBars;          // For maintaining the whole indicator data.
        internal LineCollectionData vbIndicator;   // For pushing the data into owning LC chart (the API implementation).

        private BarSeries emptySeries;                 // Provide title inside LC chart legend box.
        private const double barWidthRatio = 1.5;

        /// <summary>
        /// offsetInSeries is returned as the buffer size. volumes keeps the raw values last drawn,
        /// for GetIndicatorValues and refreshTitle.
        /// </summary>
        internal int offsetInSeries;
        internal double[] volumes;

        protected AxisX _xAxis;
        protected AxisY _yAxis;

        #region constructors

        /// <summary>
        /// Constructs volume indicator.
        /// </summary>
        public Volume()
            : base(null, null)
        {
            this.Title = Localization.Strings.Volume;
        }

        #endregion constructors

        internal override void AttachToChart(TradingChart parent)
        {
            base.AttachToChart(parent);
            // The bars share the price axis instead of having their own segment, so their heights
            // are computed from that axis's current range.
            this._xAxis = _owner._xAxis;
            this._yAxis = _owner._priceAxis;
            this.initObjects();
        }

        private void initObjects()
        {
            // Line collections used for presenting the data as vertical bars.
            this.lineCollectionUp = new LineCollection(_view, _xAxis, _yAxis);
            this.lineCollectionUp.Tag = this;
            this.lineCollectionUp.Highlight = ElvaRo.WinForms.Charting.Highlight.None;
            // Up bars take the stock series' up-fill colour with alpha 150, so candles remain
            // visible through them. Down bars do the same with the down-fill colour.
            this.lineCollectionUp.LineStyle.Color = Color.FromArgb(150, _owner._stockSeries.FillUp.Color.R, _owner._stockSeries.FillUp.Color.G, _owner._stockSeries.FillUp.Color.B);
            this.lineCollectionUp.Title.Text = this.Title;
            this.lineCollectionUp.AllowUserInteraction = false;
            // Left out of auto-fit so the scaled bar heights don't alter the price axis range, and
            // not selectable or in the legend, which is handled by emptySeries.
            this.lineCollectionUp.IncludeInAutoFit = false;
            this.lineCollectionUp.ShowInLegendBox = false;
            this.lineCollectionUp.LimitYToStackSegment = true;
            this._view.LineCollections.Add(lineCollectionUp);

            this.lineCollectionDown = new LineCollection(_view, _xAxis, _yAxis);
            this.lineCollectionDown.Tag = this;
            this.lineCollectionDown.Highlight = ElvaRo.WinForms.Charting.Highlight.None;
            this.lineCollectionDown.LineStyle.Color = Color.FromArgb(150, _owner._stockSeries.FillDown.Color.R, _owner._stockSeries.FillDown.Color.G, _owner._stockSeries.FillDown.Color.B);
            this.lineCollectionDown.Title.Text = this.Title;
            this.lineCollectionDown.AllowUserInteraction = false;
            this.lineCollectionDown.IncludeInAutoFit = false;
            this.lineCollectionDown.ShowInLegendBox = false;
            this.lineCollectionDown.LimitYToStackSegment = true;
            this._view.LineCollections.Add(lineCollectionDown);

            // Empty series used only for legend box.
            emptySeries = new BarSeries(_view, _xAxis, _yAxis);
            emptySeries.Fill.Style = ElvaRo.WinForms.Charting.RectFillStyle.ColorOnly;
            emptySeries.Fill.GradientFill = ElvaRo.WinForms.Charting.GradientFill.Solid;
            emptySeries.Fill.Color = _owner._stockSeries.FillUp.Color;
            emptySeries.AllowUserInteraction = false;
            emptySeries.Title.Text = Title;
            this._view.BarSeries.Add(emptySeries);

            _objectsConstructed = true;
        }

        #region overridden-dispose

        private void indicator_DoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                if (MessageBox.Show("Are you sure you want to remove the " + Title + " indicator?", Title, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    this.RemoveIndicator();
                }
            }
        }

        /// <summary>
        /// Returns the position of the price axis in the view's Y axes, found by reference equality
        /// in isAssignedYAxis.
        /// </summary>
        internal override int GetYAxisIndex()
        {
            return this._view.YAxes.FindIndex(isAssignedYAxis);
        }

        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            return this.Title;
        }

        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            return this.offsetInSeries;
        }

        public override double[][] GetIndicatorValues()
        {
            return new double[][] { volumes };
        }

        internal override void RemoveIndicator()
        {
            this._view.LineCollections.Remove(this.lineCollectionUp);
            this.lineCollectionUp.Dispose();
            this._view.LineCollections.Remove(this.lineCollectionDown);
            this.lineCollectionDown.Dispose();
            this._view.BarSeries.Remove(this.emptySeries);
            this.emptySeries.Dispose();

            base.RemoveIndicator();
        }

        #endregion overridden-dispose

        // Sets values to chart as vertical bars.
        internal void setIndicatorValues(double[] xValues, bool[] trend, double[] volumes)
        {
            this.lineCollectionUp.Clear();
            this.lineCollectionDown.Clear();

            if (xValues != null && volumes != null)
            {
                this.volumes = volumes;

                // Calculation of value to yCoord scale.
                double maxVolume = 0;
                // maxVolume starts at 0 and becomes the largest volume. The tallest bar then
                // reaches exactly 25% of the axis span above its minimum.
                for (int i = 0; i < volumes.Length; i++)
                    if (volumes[i] > maxVolume)
                        maxVolume = volumes[i];
                // For example, with an axis range of 0–200 the span becomes 50. A volume of 500
                // against a maximum of 1000 maps to 0 + 0.5 × 50 = 25.
                double minYValue = this._yAxis.Minimum;
                double span = this._yAxis.Maximum - this._yAxis.Minimum;
                span = span * 0.25; // Show the bars in X% height range in the chart.
                double[] volYs = new double[volumes.Length];
                for (int i = 0; i < volumes.Length; i++)
                {
                    // Down-bars will have the same height as up-bars have.
#pragma warning disable S2689 // Floating point numbers should not be tested for equality
                    volYs[i] = volumes[i] == 0 ? 0 : minYValue + (double)(volumes[i] / maxVolume) * span;
#pragma warning restore S2689 // Floating point numbers should not be tested for equality
                }

                int N = xValues.Length;

                // These statistics feed GetCorrentWidth, which spreads the bars over the on-screen
                // distance from the first to the last X.
                this.marginBars.FirstX = xValues[0];
                this.marginBars.LastX = xValues[N - 1];
                this.marginBars.Count = N;

                // A new data object is built on each call. Its lineCollections array records, for
                // each bar, which of the two collections draws it.
                this.vbIndicator = new LineCollectionData();
                this.vbIndicator.xValues = xValues;
                this.vbIndicator.yValues = volYs;
                this.vbIndicator.lineCollections = new LineCollection[volYs.Length];

                // Push the segments as vertical bars.
                SegmentLine[] lines = ChartRoutines.MakeLineCollectionVerticalBars(Math.Min(0, this._yAxis.Minimum), xValues, volYs);

                List<SegmentLine> linesUp = new List<SegmentLine>();
                List<SegmentLine> linesDown = new List<SegmentLine>();
                // trend must have at least one entry per X value. true sends the bar to the up
                // collection and false to the down collection.
                for (int i = 0; i < xValues.Length; i++)
                {
                    if (trend[i])
                    {
                        linesUp.Add(lines[i]);
                        vbIndicator.lineCollections[i] = lineCollectionUp;
                    }
                    else
                    {
                        linesDown.Add(lines[i]);
                        vbIndicator.lineCollections[i] = lineCollectionDown;
                    }
                }
                lineCollectionUp.Lines = linesUp.ToArray();
                lineCollectionDown.Lines = linesDown.ToArray();

                this.Update(IndicatorUpdateFlags.Appearance);

                // Every chart indicator is notified so that indicators using volume as their
                // source can recalculate.
                foreach (Indicator indicator in _owner.Indicators)
                    indicator.OnSourceUpdated(this);
            }
        }

        // Refresh indicator title with appropriate value.
        internal void refreshTitle(int index)
        {
            // Out-of-range cursor indexes are clamped to the ends: a negative index shows the
            // first volume, and an index past the end shows the last one. The value is formatted
            // by ToKMB.
            if (volumes == null)
                this.emptySeries.Title.Text = this.Title;
            else if (index < 0)
                this.emptySeries.Title.Text = this.Title + ", " + ChartRoutines.ToKMB(this.volumes[0]);
            else if (index >= this.volumes.Length)
                this.emptySeries.Title.Text = this.Title + ", " + ChartRoutines.ToKMB(this.volumes[this.volumes.Length - 1]);
            else
                this.emptySeries.Title.Text = this.Title + ", " + ChartRoutines.ToKMB(this.volumes[index]);
        }

        /// <summary>
        /// Sets color of indicator.
        /// </summary>
        /// <param name="positiveColor">Color of increasing volume.</param>
        /// <param name="negativeColor">Color of decreasing volume.</param>
        public void SetColors(Color positiveColor, Color negativeColor)
        {
            // The legend entry takes the positive colour, so it matches the up bars.
            this.lineCollectionUp.LineStyle.Color = positiveColor;
            this.lineCollectionDown.LineStyle.Color = negativeColor;
            this.emptySeries.Fill.Color = positiveColor;
        }

        #region AddBarFunctionalities

        // Returns desired space (in pixels) for vertical bars.
        float IBarSeries_MACD.GetCorrentWidth()
        {
            // Automatic bar width = ~availableScreenWidth / N - margin
            float barWidth = 10;
            // For example, if the first and last X map to 100 and 500 pixels with 51 bars, the
            // width is floor(400 / 50) = 8. With one bar or none, the default of 10 is kept.
            if (marginBars.Count > 1)
                barWidth = (float)Math.Floor((_xAxis.ValueToCoord(marginBars.LastX, true) - _xAxis.ValueToCoord(marginBars.FirstX, true)) / (double)(marginBars.Count - 1));

            // Max width.
            if (barWidth > 10)
                barWidth = 10;

            // Bar width can not have <= 0 value. If the automatic value comes as minus, it should be set with this arbitrary value.
            if (barWidth < 1)
                barWidth = 1;
            else
                barWidth -= (float)0.5;
            return barWidth;
        }

        void IBarSeries_MACD.SetLineWidth(float barWidth)
        {
            // The width is floored before the gap is taken off, so 7.5 becomes 6.5 for both
            // collections.
            this.lineCollectionUp.LineStyle.Width = Math.Floor(barWidth) - 0.5;
            this.lineCollectionDown.LineStyle.Width = Math.Floor(barWidth) - 0.5;
        }

        /// <summary>
        /// Replaces the legend colour and the whole legend text. A later refreshTitle call
        /// overwrites the text with the title and a volume value.
        /// </summary>
        void IBarSeries_MACD.SetTitle(Color barColor, string legendBoxText)
        {
            this.emptySeries.Fill.Color = barColor;
            this.emptySeries.Title.Text = legendBoxText;
        }

        bool IBarSeries_MACD.IsActive()
        {
            return true;
        }

        LineCollectionData IBarSeries_MACD.GetVerticalBarsData()
        {
            // Returns the per-bar data from the last setIndicatorValues call that had data. It is
            // null until such a call.
            return this.vbIndicator;
        }

        #endregion AddBarFunctionalities
        private bool isAssignedYAxis(ElvaRo.WinForms.Charting.Axes.AxisY axis)
        {
            return axis == this._yAxis;
        }
    }
}

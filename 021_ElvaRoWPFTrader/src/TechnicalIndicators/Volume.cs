/*
 * Draws volume as vertical bars on the chart's main price axes, scaled to fit in the bottom
 * quarter of the Y range. SetIndicatorValues takes x positions, rising flags and raw volumes, and
 * splits the bars into an up collection and a down collection, each coloured from the stock series
 * fills. It then records bar layout statistics, refreshes the appearance and signals every chart
 * indicator that the data has changed. The ILineSettings members derive the bar width from the
 * pixel spacing between bars, and RefreshTitle writes the volume at a bar index into the bar
 * series title. CompleteWithChart has to run first, because it creates the three series that the
 * other members use.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
	public class Volume : Indicator, ILineSettings
	{
        /// <summary>
        /// Bars for rising periods; _downLines holds the falling ones, and each bar belongs to
        /// exactly one of the two.
        /// </summary>
        internal LineCollection _upLines;
        internal LineCollection _downLines;
        /// <summary>
        /// First and last X and the bar count; GetWidth uses them to work out the pixel spacing
        /// between bars.
        /// </summary>
        internal VerticalBarsStat _barsStat;
        /// <summary>
        /// Per-bar X values, scaled Y values and the collection that owns each bar; GetOwner
        /// returns it, and it is null until SetIndicatorValues first runs with data.
        /// </summary>
        internal LineCollectionData _barsData;
        private BarSeries _barSeries;
        internal int _firstPointIndex;
        /// <summary>
        /// Unscaled volumes from the last SetIndicatorValues call; they are exposed as indicator
        /// values and read by RefreshTitle.
        /// </summary>
        internal double[] _volumes;
        protected AxisX _xAxis;
        protected AxisY _yAxis;


        public Volume() : base(null, null)
        {
            this.Title = "Volume";
        }


        internal override void CompleteWithChart(TradingChart chart)
        {
            base.CompleteWithChart(chart);
            // Volume shares the price axes instead of having its own, which is why
            // SetIndicatorValues rescales each volume into part of the price range.
            this._xAxis = this.OwnerChart.xAxisMain;
            this._yAxis = this.OwnerChart.yAxisMain;
            this.CreateSeries();
        }


        private void CreateSeries()
        {
            this._upLines = new LineCollection(this.OwnerView, this._xAxis, this._yAxis);
            this._upLines.Tag = this;
            this._upLines.Highlight = Highlight.Off;
            // Uses the same RGB as the up fill of the stock series, with alpha 150.
            this._upLines.LineStyle.Color = Color.FromArgb(150, this.OwnerChart.stockSeries.FillUp.Color.R, this.OwnerChart.stockSeries.FillUp.Color.G, this.OwnerChart.stockSeries.FillUp.Color.B);
            this._upLines.Title.Text = this.Title;
            this._upLines.AllowUserInteraction = false;
            // The bar heights are derived from the current axis range, so they are kept out of
            // auto-fit and do not feed back into that range.
            this._upLines.IncludeInAutoFit = false;
            this._upLines.ShowInLegendBox = false;
            this._upLines.LimitYToStackSegment = true;
            this.OwnerView.LineCollections.Add(this._upLines);
            this._downLines = new LineCollection(this.OwnerView, this._xAxis, this._yAxis);
            this._downLines.Tag = this;
            this._downLines.Highlight = Highlight.Off;
            this._downLines.LineStyle.Color = Color.FromArgb(150, this.OwnerChart.stockSeries.FillDown.Color.R, this.OwnerChart.stockSeries.FillDown.Color.G, this.OwnerChart.stockSeries.FillDown.Color.B);
            this._downLines.Title.Text = this.Title;
            this._downLines.AllowUserInteraction = false;
            this._downLines.IncludeInAutoFit = false;
            this._downLines.ShowInLegendBox = false;
            this._downLines.LimitYToStackSegment = true;
            this.OwnerView.LineCollections.Add(this._downLines);
            // The bar series' Fill colour and Title text are set here, by SetColors and
            // ILineSettings.SetColor, and by RefreshTitle.
            this._barSeries = new BarSeries(this.OwnerView, this._xAxis, this._yAxis);
            this._barSeries.Fill.Style = RectFillStyle.ColorOnly;
            this._barSeries.Fill.GradientFill = GradientFill.Solid;
            this._barSeries.Fill.Color = this.OwnerChart.stockSeries.FillUp.Color;
            this._barSeries.AllowUserInteraction = false;
            this._barSeries.Title.Text = "VolumeIndicatorSeries";
            this.OwnerView.BarSeries.Add(this._barSeries);
            this.IsInitialized = true;
        }


        internal override int GetVisibleSegmentIndex()
        {
            // Gives the position of the main Y axis in the view's Y axes, or -1 when it is not
            // there.
            return this.OwnerView.YAxes.FindIndex(new Predicate<ElvaRo.WPF.Charting.Axes.AxisY>(this.IsOwnYAxis));
        }


        internal override string GetSeriesTitle(SeriesBaseXY series)
        {
            return this.Title;
        }


        internal override int GetFirstPointIndex(SeriesBaseXY series = null)
        {
            return this._firstPointIndex;
        }


        public override double[][] GetIndicatorValues()
        {
            return new double[][]
            {
                this._volumes
            };
        }


        internal override void OnRemove()
        {
            // All three series are removed from the view and disposed before the base removal
            // runs.
            this.OwnerView.LineCollections.Remove(this._upLines);
            this._upLines.Dispose();
            this.OwnerView.LineCollections.Remove(this._downLines);
            this._downLines.Dispose();
            this.OwnerView.BarSeries.Remove(this._barSeries);
            this._barSeries.Dispose();
            base.OnRemove();
        }


        internal void SetIndicatorValues(double[] xValues, bool[] rising, double[] volumes)
        {
            // Both collections are cleared on every call, so with a null input the bars disappear
            // and the other state keeps its earlier values.
            this._upLines.Clear();
            this._downLines.Clear();
            if (xValues != null && volumes != null)
            {
                this._volumes = volumes;
                // Because the maximum starts at 0, all-zero volumes never reach the division; the
                // zero check maps each of them to 0.
                double maxVolume = 0.0;
                for (int i = 0; i < volumes.Length; i++)
                {
                    if (volumes[i] > maxVolume)
                    {
                        maxVolume = volumes[i];
                    }
                }
                double minimum = this._yAxis.Minimum;
                // For example, with an axis from 100 to 140 the range is 10; a volume of 500
                // against a maximum of 1000 gives 100 + 0.5 * 10 = 105, and the maximum volume
                // reaches 110.
                double range = (this._yAxis.Maximum - this._yAxis.Minimum) * 0.25;
                double[] scaled = new double[volumes.Length];
                for (int j = 0; j < volumes.Length; j++)
                {
                    scaled[j] = (volumes[j] == 0.0) ? 0.0 : (minimum + volumes[j] / maxVolume * range);
                }
                int count = xValues.Length;
                // Reads xValues[0], so a non-null xValues must hold at least one element.
                this._barsStat.FirstX = xValues[0];
                this._barsStat.LastX = xValues[count - 1];
                this._barsStat.Count = count;
                this._barsData = new LineCollectionData();
                this._barsData.XValues = xValues;
                this._barsData.YValues = scaled;
                this._barsData.Lines = new LineCollection[scaled.Length];
                // The bars rise from a baseline of min(0, axis minimum), so they start at zero or
                // below it.
                SegmentLine[] bars = ChartRoutines.MakeLineCollectionVerticalBars(Math.Min(0.0, this._yAxis.Minimum), xValues, scaled);
                List<SegmentLine> upLines = new List<SegmentLine>();
                List<SegmentLine> downLines = new List<SegmentLine>();
                // rising and bars are indexed by the same k as xValues, so each of them must be at
                // least as long as xValues.
                for (int k = 0; k < xValues.Length; k++)
                {
                    if (rising[k])
                    {
                        upLines.Add(bars[k]);
                        this._barsData.Lines[k] = this._upLines;
                    }
                    else
                    {
                        downLines.Add(bars[k]);
                        this._barsData.Lines[k] = this._downLines;
                    }
                }
                this._upLines.Lines = upLines.ToArray();
                this._downLines.Lines = downLines.ToArray();
                // The appearance is refreshed first, and then every chart indicator, this one
                // included, receives the change so that dependents can recompute from _volumes.
                this.Update(IndicatorUpdateFlags.Appearance);
                foreach (Indicator indicator in this.OwnerChart.Indicators)
                {
                    indicator.SignalDataChange(this);
                }
            }
        }


        internal void RefreshTitle(int index)
        {
            if (this._volumes == null)
            {
                this._barSeries.Title.Text = this.Title;
                return;
            }
            // Out-of-range indexes are clamped; for example, with 50 volumes an index of 60 shows
            // volumes[49] and an index of -3 shows volumes[0].
            if (index < 0)
            {
                this._barSeries.Title.Text = this.Title + Strings.StrLN641 + ChartRoutines.ToKMB(this._volumes[0]);
                return;
            }
            if (index >= this._volumes.Length)
            {
                this._barSeries.Title.Text = this.Title + Strings.StrLN641 + ChartRoutines.ToKMB(this._volumes[this._volumes.Length - 1]);
                return;
            }
            this._barSeries.Title.Text = this.Title + Strings.StrLN641 + ChartRoutines.ToKMB(this._volumes[index]);
        }


        public void SetColors(Color positiveColor, Color negativeColor)
        {
            this._upLines.LineStyle.Color = positiveColor;
            this._downLines.LineStyle.Color = negativeColor;
            // The bar series fill follows the positive colour.
            this._barSeries.Fill.Color = positiveColor;
        }


        float ILineSettings.GetWidth()
        {
            // With one bar or none the width stays at 10, and after the step below it becomes 9.5.
            float width = 10f;
            if (this._barsStat.Count > 1)
            {
                // For example, with the first bar at 0 px, the last at 495 px and 100 bars,
                // floor(495 / 99) = 5, which the step below turns into 4.5.
                width = (float)Math.Floor((this._xAxis.ValueToCoord(this._barsStat.LastX, true) - this._xAxis.ValueToCoord(this._barsStat.FirstX, true)) / (double)(this._barsStat.Count - 1));
            }
            if (width > 10f)
            {
                width = 10f;
            }
            // A spacing below one pixel is raised to 1 without the half-pixel reduction, so a
            // floored 0 returns 1 while a floored 1 returns 0.5.
            if (width < 1f)
            {
                width = 1f;
            }
            else
            {
                width -= 0.5f;
            }
            return width;
        }


        void ILineSettings.SetWidth(float width)
        {
            // The same floor-minus-half rule is applied to the requested width, so 4.9 becomes 3.5
            // on both collections.
            this._upLines.LineStyle.Width = Math.Floor(width) - 0.5;
            this._downLines.LineStyle.Width = Math.Floor(width) - 0.5;
        }


        void ILineSettings.SetColor(Color color, string title)
        {
            // Only the bar series changes here; the up and down line colours stay as they were.
            this._barSeries.Fill.Color = color;
            this._barSeries.Title.Text = title;
        }


        bool ILineSettings.IsVisible()
        {
            // Always reports the bars as visible.
            return true;
        }


        LineCollectionData ILineSettings.GetOwner()
        {
            return this._barsData;
        }


        /// <summary>
        /// Used by GetVisibleSegmentIndex to find this indicator's axis among the chart's Y axes.
        /// </summary>
        private bool IsOwnYAxis(ElvaRo.WPF.Charting.Axes.AxisY axis)
        {
            return axis == this._yAxis;
        }
		
	}
}

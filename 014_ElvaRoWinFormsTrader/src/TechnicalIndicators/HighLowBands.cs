/*
 * Builds high-low bands from one chosen input series and draws them on a trading chart as a middle
 * line, a filled upper/lower band pair and three value labels. AttachToChart takes the owner's
 * shared X axis and the Y axis the owner assigns to this indicator, then CreateSeries builds every
 * series and label and sets _objectsConstructed. GetHighLowBands picks the input (another
 * indicator's output, an OHLC field of the owner's current data, or the passed array), runs the
 * calculation with PeriodCount and Percentage, and records how many leading bars got no value.
 * SetHighLowBandsData then places the results on X positions shifted by that count and the source
 * offset, and notifies the owner's indicators. Property setters store their value at once and push
 * it to the series only after the series exist.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    public class HighLowBands : Indicator
    {
        /// <summary>
        /// Upper band values are stored as each point's YHigh and lower band values as YLow;
        /// GetIndicatorValues reads them back from here.
        /// </summary>
        internal HighLowSeries _bandSeries;
        internal PointLineSeries _middleLine;
        internal ValueLabel _upperValueLabel;
        private const double DefaultPercentage = 5d;
        private const double DefaultLineWidth = 1.5;
        /// <summary>
        /// Number of leading input bars with no band value (input length minus result length); used
        /// as the X index shift in SetHighLowBandsData and reported by GetBufferSize.
        /// </summary>
        internal int _firstValueIndex;
        /// <summary>
        /// Both axes are set in AttachToChart and stay null until then, so CreateSeries cannot run
        /// earlier.
        /// </summary>
        protected AxisX _xAxis;
        protected AxisY _yAxis;
        internal bool _fillEnabled;
        internal bool _limitYToStackSegment = true;
        internal int _periodCount = 10;
        internal double _percentage = DefaultPercentage;
        /// <summary>
        /// Default colors are taken from the Bollinger band appearance settings.
        /// </summary>
        internal Color _fillColor = Definitions.AppearanceSettings.BollingerBandFillColor;
        internal Color _lineColor = Definitions.AppearanceSettings.BollingerBandLineColor;
        internal double _lineWidth = DefaultLineWidth;
        internal bool _trackIndicator = true;
        internal ValueLabel _middleValueLabel;
        internal ValueLabel _lowerValueLabel;

        /// <summary>
        /// Neither a source field nor a source indicator is set here, so until one is assigned the
        /// calculation runs on the array passed to GetHighLowBands.
        /// </summary>
        public HighLowBands() : base(null, null)
        {
            this.LineColor = Definitions.AppearanceSettings.BollingerBandLineColor;
            this.FillColor = Definitions.AppearanceSettings.BollingerBandFillColor;
            base.Title = xwjxh.xbuyj(13872);
        }

        [Description("The number of time periods used to calculate the Triangluar Moving Average (TMA), set to 10 periods by default.")]
        [DefaultValue(typeof(int), "10")]
        public int PeriodCount
        {
            get
            {
                return this._periodCount;
            }
            set
            {
                // Values below 1 are raised to 1, so 0 or -5 become a one-period calculation.
                if (value < 1)
                {
                    value = 1;
                }
                this._periodCount = value;
                // Before AttachToChart has built the series the value is only stored; CreateSeries
                // and the next calculation pick it up later.
                if (this._bandSeries != null && this._middleLine != null)
                {
                    this.Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        [Description("Percentage of the TMA line to position the upper and lower bands, default value 5.")]
        [DefaultValue(5d)]
        public double Percentage
        {
            get
            {
                return this._percentage;
            }
            set
            {
                // Unlike PeriodCount, no range is enforced, so the value is stored exactly as
                // given.
                this._percentage = value;
                if (this._bandSeries != null && this._middleLine != null)
                {
                    this.Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        [Description("Gets or sets whether the channel area is colored.")]
        [DefaultValue(false)]
        public bool FillEnabled
        {
            get
            {
                return this._fillEnabled;
            }
            set
            {
                this._fillEnabled = value;
                if (this._bandSeries != null)
                {
                    // Series changes are routed through ApplyIfConstructed instead of being applied directly;
                    // the same pattern is used by every appearance setter below.
                    this.ApplyIfConstructed(new Action(() =>
                    {
                        // Fill and ReverseFill are always switched together, so both parts of the
                        // band change to the same style.
                        if (!value)
                        {
                            this._bandSeries.Fill.Style = RectFillStyle.None;
                            this._bandSeries.ReverseFill.Style = RectFillStyle.None;
                        }
                        else
                        {
                            this._bandSeries.Fill.Style = RectFillStyle.ColorOnly;
                            this._bandSeries.ReverseFill.Style = RectFillStyle.ColorOnly;
                        }
                        this.Update(IndicatorUpdateFlags.Appearance);
                    }));
                }
            }
        }

        [Description("The color of the channel area. Has effect only if FillEnabled is set true.")]
        public Color FillColor
        {
            get
            {
                return this._fillColor;
            }
            set
            {
                this._fillColor = value;
                if (this._bandSeries != null)
                {
                    this.ApplyIfConstructed(new Action(() =>
                    {
                        // Only the fill colors change here; whether they show still depends on
                        // FillEnabled.
                        this._bandSeries.Fill.Color = value;
                        this._bandSeries.ReverseFill.Color = value;
                        this.Update(IndicatorUpdateFlags.Appearance);
                    }));
                }
            }
        }

        [Description("Gets or sets the color for all the indicator lines.")]
        public Color LineColor
        {
            get
            {
                return this._lineColor;
            }
            set
            {
                this._lineColor = value;
                // The setter needs both series because it restyles the band lines, the middle line
                // and all three value labels in one step.
                if (this._middleLine != null && this._bandSeries != null)
                {
                    this.ApplyIfConstructed(new Action(() =>
                    {
                        this._bandSeries.LineStyleHigh.Color = value;
                        this._bandSeries.LineStyleLow.Color = value;
                        // The helper sets width and color together, so the current LineWidth is
                        // passed so the width stays as it is.
                        ChartRoutines.UpdateLineAndPointStyle(this._middleLine, this.LineWidth, value);
                        this._upperValueLabel.SetValueLabelColor(value);
                        this._middleValueLabel.SetValueLabelColor(value);
                        this._lowerValueLabel.SetValueLabelColor(value);
                        this.Update(IndicatorUpdateFlags.Appearance);
                    }));
                }
            }
        }

        [Description("Gets or sets the width of all the indicator lines.")]
        [DefaultValue(1.5)]
        public double LineWidth
        {
            get
            {
                return this._lineWidth;
            }
            set
            {
                this._lineWidth = value;
                if (this._bandSeries != null && this._middleLine != null)
                {
                    this.ApplyIfConstructed(new Action(() =>
                    {
                        this._bandSeries.LineStyleHigh.Width = value;
                        this._bandSeries.LineStyleLow.Width = value;
                        // The current LineColor is passed back in because the same helper also
                        // rewrites the color.
                        ChartRoutines.UpdateLineAndPointStyle(this._middleLine, value, this.LineColor);
                        this.Update(IndicatorUpdateFlags.Appearance);
                    }));
                }
            }
        }

        [Description("Allow Data Cursor to track this indicator.")]
        [DefaultValue(true)]
        public bool TrackIndicator
        {
            get
            {
                return this._trackIndicator;
            }
            set
            {
                this._trackIndicator = value;
                if (this._bandSeries != null && this._middleLine != null)
                {
                    this.ApplyIfConstructed(new Action(() =>
                    {
                        // Only the middle line follows this flag; CreateSeries turns cursor
                        // tracking off for the band series for good.
                        this._middleLine.CursorTrackEnabled = value;
                        this.Update(IndicatorUpdateFlags.Appearance);
                    }));
                }
            }
        }

        [Description("High Low Bands are clipped outside the main segment, and not shown on segment indicators.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get
            {
                return this._limitYToStackSegment;
            }
            set
            {
                this._limitYToStackSegment = value;
                if (this._bandSeries != null && this._middleLine != null)
                {
                    this.ApplyIfConstructed(new Action(() =>
                    {
                        // Clipping is applied to both series and to all three labels so lines and
                        // labels are hidden by the same rule.
                        this._bandSeries.LimitYToStackSegment = value;
                        this._middleLine.LimitYToStackSegment = value;
                        this._upperValueLabel.SetVisibilityOfYOutofBoundsValue(value);
                        this._middleValueLabel.SetVisibilityOfYOutofBoundsValue(value);
                        this._lowerValueLabel.SetVisibilityOfYOutofBoundsValue(value);
                        this.Update(IndicatorUpdateFlags.Appearance);
                    }));
                }
            }
        }

        internal override void AttachToChart(TradingChart chart)
        {
            // The base attach runs first; _owner is only read after it, to fetch the axes.
            base.AttachToChart(chart);
            this._xAxis = base._owner._xAxis;
            // The Y axis is asked of the owner for this indicator, so it is not always the owner's
            // main price axis.
            this._yAxis = base._owner.GetIndicatorOwner(this);
            this.CreateSeries();
        }
        private void CreateSeries()
        {
            // Every style value is read from the stored fields, so settings made before attaching
            // take effect now.
            this._bandSeries = new HighLowSeries(this._view, this._xAxis, this._yAxis);
            this._bandSeries.Tag = this;
            this._bandSeries.AllowUserInteraction = true;
            this._bandSeries.Highlight = Highlight.None;
            ((UserInteractiveObject)this._bandSeries).MouseDown += this.OnBandSeriesMouseDown;
            // The band series is never cursor-tracked; only the middle line follows
            // TrackIndicator.
            this._bandSeries.CursorTrackEnabled = false;
            this._bandSeries.Fill.Color = this.FillColor;
            this._bandSeries.Fill.GradientFill = GradientFill.Solid;
            this._bandSeries.Fill.Style = (this.FillEnabled ? RectFillStyle.ColorOnly : RectFillStyle.None);
            this._bandSeries.ReverseFill.Color = this.FillColor;
            this._bandSeries.ReverseFill.GradientFill = GradientFill.Solid;
            this._bandSeries.ReverseFill.Style = (this.FillEnabled ? RectFillStyle.ColorOnly : RectFillStyle.None);
            this._bandSeries.LineStyleHigh.Color = this.LineColor;
            this._bandSeries.LineStyleHigh.Width = this.LineWidth;
            this._bandSeries.LineStyleLow.Color = this.LineColor;
            this._bandSeries.LineStyleLow.Width = this.LineWidth;
            this._view.HighLowSeries.Add(this._bandSeries);
            this._middleLine = new PointLineSeries(this._view, this._xAxis, this._yAxis);
            this._middleLine.Tag = this;
            this._middleLine.AllowUserInteraction = false;
            this._middleLine.CursorTrackEnabled = this.TrackIndicator;
            this._view.PointLineSeries.Add(this._middleLine);
            ChartRoutines.UpdateLineAndPointStyle(this._middleLine, this.LineWidth, this.LineColor);
            // The chained assignment gives both series the same clipping setting.
            this._bandSeries.LimitYToStackSegment = (this._middleLine.LimitYToStackSegment = this.LimitYToStackSegment);
            this._upperValueLabel = new ValueLabel(base._owner, this._xAxis, this._yAxis);
            this._upperValueLabel.SetValueLabelColor(this.LineColor);
            this._upperValueLabel.SetVisibilityOfYOutofBoundsValue(this.LimitYToStackSegment);
            // Each label is registered in the owner's _indicatorPanes list and is disposed again
            // in RemoveIndicator.
            this._owner._indicatorPanes.Add(this._upperValueLabel);

            this._middleValueLabel = new ValueLabel(base._owner, this._xAxis, this._yAxis);
            this._middleValueLabel.SetValueLabelColor(this.LineColor);
            this._middleValueLabel.SetVisibilityOfYOutofBoundsValue(this.LimitYToStackSegment);
            this._owner._indicatorPanes.Add(this._middleValueLabel);

            this._lowerValueLabel = new ValueLabel(base._owner, this._xAxis, this._yAxis);
            this._lowerValueLabel.SetValueLabelColor(this.LineColor);
            this._lowerValueLabel.SetVisibilityOfYOutofBoundsValue(this.LimitYToStackSegment);
            this._owner._indicatorPanes.Add(this._lowerValueLabel);

            // Set last, only after every series and label above has been created.
            this._objectsConstructed = true;
        }

        private void OnBandSeriesMouseDown(object sender, MouseEventArgs e)
        {
            // Only a right click opens the Yes/No box, titled with the indicator's Title; any
            // other button, or No, leaves the indicator in place.
            if (e.Button == MouseButtons.Right && MessageBox.Show(xwjxh.xbuyj(13891) + this.Title + xwjxh.xbuyj(13914), this.Title, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                this.RemoveIndicator();
            }
        }
        internal override int GetYAxisIndex()
        {
            // FindIndex returns -1 when _yAxis is not in the view's axis list.
            return this._view.YAxes.FindIndex(axis => axis == this._yAxis);
        }
        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            return xwjxh.xbuyj(13926);
        }
        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            // Reports the count of leading bars without a band value, as recorded by
            // GetHighLowBands.
            return this._firstValueIndex;
        }
        /// <summary>
        /// Order is fixed: index 0 is the middle line, 1 the upper band, 2 the lower band; an
        /// indicator using this one as source with _sourceIndex 1 therefore gets the upper band.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            double[] array = new double[this._bandSeries.PointCount];
            double[] array2 = new double[this._bandSeries.PointCount];
            for (int i = 0; i < this._bandSeries.PointCount; i++)
            {
                array[i] = this._bandSeries.Points[i].YHigh;
                array2[i] = this._bandSeries.Points[i].YLow;
            }
            return new double[][]
            {
                this._middleLine.GetYValues(),
                array,
                array2
            };
        }
        internal override void RemoveIndicator()
        {
            // Each series is taken out of the view before it is disposed, and the base removal
            // runs after all own objects are released.
            this._view.HighLowSeries.Remove(this._bandSeries);
            this._bandSeries.Dispose();
            this._view.PointLineSeries.Remove(this._middleLine);
            this._middleLine.Dispose();
            this._upperValueLabel.Dispose();
            this._middleValueLabel.Dispose();
            this._lowerValueLabel.Dispose();
            base.RemoveIndicator();
        }
        internal void GetHighLowBands(double[] values, out double[] middleBand, out double[] upperBand, out double[] lowerBand)
        {
            double[] array = values;
            // The length is taken from the passed array before any source switch below, and later
            // sets _firstValueIndex.
            int num = array.Length;
            // All series and labels are reset to axis 0 on every run, so a previous
            // segment-indicator source does not leave them on its axis.
            this._middleLine.AssignYAxisIndex = 0;
            this._bandSeries.AssignYAxisIndex = 0;
            this._middleValueLabel.SetAxis(0);
            this._upperValueLabel.SetAxis(0);
            this._lowerValueLabel.SetAxis(0);
            this._offset = 0;
            if (this._sourceIndicator != null)
            {
                double[][] indicatorValues = this._sourceIndicator.GetIndicatorValues();
                // An out-of-range index falls back to 0: with a source returning 3 arrays,
                // _sourceIndex 3 gives 3 + 1 > 3 and is reset to 0.
                if (this._sourceIndex < 0 || this._sourceIndex + 1 > indicatorValues.Length)
                {
                    this._sourceIndex = 0;
                }
                array = indicatorValues[this._sourceIndex];
                // Only a segment indicator source moves the bands onto its Y axis; other sources
                // keep axis 0.
                if (this._sourceIndicator is SegmentIndicator)
                {
                    this._middleLine.AssignYAxisIndex = this._sourceIndicator.GetYAxisIndex();
                    this._bandSeries.AssignYAxisIndex = this._sourceIndicator.GetYAxisIndex();
                    this._middleValueLabel.SetAxis(this._sourceIndicator.GetYAxisIndex());
                    this._upperValueLabel.SetAxis(this._sourceIndicator.GetYAxisIndex());
                    this._lowerValueLabel.SetAxis(this._sourceIndicator.GetYAxisIndex());
                }
                // The source's X offset is carried over so the bands line up with the bars the
                // source values belong to.
                this._offset = this._sourceIndicator._offset;
            }
            else if (this._sourceField.HasValue)
            {
                OhlcData[] currentData = this._owner.GetCurrentData();
                OhlcField? sourceField = this._sourceField;
                if (sourceField.HasValue)
                {
                    // A field value with no case here leaves the input as the array passed in.
                    switch (sourceField.GetValueOrDefault())
                    {
                        case OhlcField.Open:
                            array = OhlcDataRoutines.GetOpenValuesFromOhlcData(currentData);
                            break;
                        case OhlcField.High:
                            array = OhlcDataRoutines.GetHighValuesFromOhlcData(currentData);
                            break;
                        case OhlcField.Low:
                            array = OhlcDataRoutines.GetLowValuesFromOhlcData(currentData);
                            break;
                        case OhlcField.Close:
                            array = OhlcDataRoutines.GetCloseValuesFromOhlcData(currentData);
                            break;
                        case OhlcField.Volume:
                            array = OhlcDataRoutines.GetVolumeValuesFromOhlcData(currentData);
                            break;
                        case OhlcField.OpenInterest:
                            array = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(currentData);
                            break;
                    }
                }
            }
            TechnicalAnalysisRoutines.CalculateHighLowBands(array, this.PeriodCount, this.Percentage, out middleBand, out upperBand, out lowerBand);
            // Example: 100 input values and a 91-value middle band give _firstValueIndex 9; a null
            // result sets it to 0.
            if (middleBand != null)
            {
                this._firstValueIndex = num - middleBand.Length;
                return;
            }
            this._firstValueIndex = 0;
        }
        internal void SetHighLowBandsData(double[] xValues, double[] middleBand, double[] upperBand, double[] lowerBand)
        {
            // Both series are cleared first, so incomplete input leaves them empty rather than
            // showing stale points.
            this._bandSeries.Clear();
            this._middleLine.Clear();
            // All four arrays must be present to draw anything; otherwise only the labels are
            // given double.MaxValue.
            if (xValues != null && middleBand != null && upperBand != null && lowerBand != null)
            {
                // One X array is built and shared by the middle line and the band points. Example:
                // _firstValueIndex 9 and _offset 2 put band value 0 at xValues[11].
                double[] array = new double[middleBand.Length];
                for (int i = 0; i < middleBand.Length; i++)
                {
                    // X position = X of the bar lag + offset further on, so a band value is drawn under the bar it
                    // ends on rather than at the start of the chart.
                    array[i] = xValues[i + this._firstValueIndex + this._offset];
                }
                this._middleLine.AddPoints(array, middleBand, false);
                HighLowSeriesPoint[] array2 = new HighLowSeriesPoint[upperBand.Length];
                // The loop runs over upperBand and also indexes the X array and lowerBand, so the
                // three band arrays must be the same length.
                for (int j = 0; j < upperBand.Length; j++)
                {
                    array2[j].X = array[j];
                    array2[j].YHigh = upperBand[j];
                    array2[j].YLow = lowerBand[j];
                }
                this._bandSeries.Points = array2;
                // Each label shows the last value of its band.
                this._upperValueLabel.SetValueLabelPositionAndText(upperBand[upperBand.Length - 1]);
                this._middleValueLabel.SetValueLabelPositionAndText(middleBand[middleBand.Length - 1]);
                this._lowerValueLabel.SetValueLabelPositionAndText(lowerBand[lowerBand.Length - 1]);
            }
            else
            {
                this._upperValueLabel.SetValueLabelPositionAndText(double.MaxValue);
                this._middleValueLabel.SetValueLabelPositionAndText(double.MaxValue);
                this._lowerValueLabel.SetValueLabelPositionAndText(double.MaxValue);
            }
            // Every indicator of the owner is notified, including those not using this one as
            // source.
            foreach (Indicator indicator in base._owner.Indicators)
            {
                indicator.OnSourceUpdated(this);
            }
        }
        internal override void ApplyValueLabelStyle(ValueLabelType labelType)
        {
            // The same label type is applied to all three labels so they never differ in style.
            this._upperValueLabel.SetValueLabelType(labelType);
            this._middleValueLabel.SetValueLabelType(labelType);
            this._lowerValueLabel.SetValueLabelType(labelType);
        }
    }
}

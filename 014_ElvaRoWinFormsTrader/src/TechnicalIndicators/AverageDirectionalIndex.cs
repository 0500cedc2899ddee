/*
 * Draws the Average Directional Index in its own chart segment as three lines, the ADX line plus
 * the -DI and +DI lines, each with its own value label. AttachToChart takes the owner's x axis and
 * builds the series and labels. RemoveIndicator later takes them out of the view and disposes
 * them. Calculate picks the input array, runs the shared ADX routine and records how many leading
 * bars have no ADX value. UpdateData places the results on those bars' x-values, notifies every
 * indicator on the chart and refits the segment's y axis. Property setters store their value at
 * any time but only touch chart objects once those objects exist.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;
using System.ComponentModel.Design;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// Calculate sets _segmentIndex and _offset, and UpdateData reads both to map values onto bars.
    /// Calculate must therefore run before UpdateData for the same data, or the x-values will not
    /// line up with the new arrays.
    /// </summary>
    public class AverageDirectionalIndex :
        SegmentIndicator
    {
        #region constructor
        public AverageDirectionalIndex()
        : base(null, null)
        {
            base.Title = "Average Directional Index";
            // No series exist yet when the constructor runs, so these colour setters only store
            // their fields. ConstructObjects reads those fields later when it styles the series
            // and labels.
            LineColor = Definitions.AppearanceSettings.IndicatorBlue;
            DiMinusColor = Definitions.AppearanceSettings.LowerLine;
            DiPlusColor = Definitions.AppearanceSettings.UpperLine;
        }
        #endregion


        #region construct chart objects
        private void ConstructObjects()
        {
            // All three series share the owner's x axis and this segment's y axis. They go into
            // the view's PointLineSeries list, which is the same list RemoveIndicator removes them
            // from.
            this._minusDiLineSeries = new PointLineSeries(base._view, this._xAxis, base._segmentYAxis);
            this._minusDiLineSeries.Title.Text = string.Concat(Title, " -DI");
            this._minusDiLineSeries.Tag = this;
            ((List<PointLineSeries>)base._view.PointLineSeries).Add(this._minusDiLineSeries);

            this._plusDiLineSeries = new PointLineSeries(base._view, this._xAxis, base._segmentYAxis);
            this._plusDiLineSeries.Title.Text = string.Concat(Title, " +DI");
            this._plusDiLineSeries.Tag = this;
            ((List<PointLineSeries>)base._view.PointLineSeries).Add(this._plusDiLineSeries);

            this._lineSeries = new PointLineSeries(base._view, this._xAxis, base._segmentYAxis);
            this._lineSeries.Title.Text = Title;
            this._lineSeries.Tag = this;
            ((List<PointLineSeries>)base._view.PointLineSeries).Add(this._lineSeries);

            // One chained assignment gives all three series the same clipping setting. The
            // LimitYToStackSegment setter later keeps them in step the same way.
            this._minusDiLineSeries.LimitYToStackSegment = this._plusDiLineSeries.LimitYToStackSegment = this._lineSeries.LimitYToStackSegment = LimitYToStackSegment;
            // ShowDiLines may have been set before the series existed.
            this._minusDiLineSeries.Visible = this._plusDiLineSeries.Visible = this._showDiLines;

            // The ADX line and both DI lines share one width but each has its own colour field.
            ChartRoutines.UpdateLineAndPointStyle(this._lineSeries, LineWidth, LineColor);
            ChartRoutines.UpdateLineAndPointStyle(this._minusDiLineSeries, LineWidth, DiMinusColor);
            ChartRoutines.UpdateLineAndPointStyle(this._plusDiLineSeries, LineWidth, DiPlusColor);

            // The segment axis starts at 0 to 100, and every UpdateData call ends with
            // FitSegmentYAxis.
            base._segmentYAxis.SetRange(0, 100);
            base._segmentYAxis.Title.Text = string.Concat(Title);
            // Each label gets the colour of its line and the same out-of-bounds setting as the
            // series, and is registered in the owner's _indicatorPanes. The two DI labels follow
            // _showDiLines, so they are hidden together with their series.
            this._lineLabel = new ValueLabel(this._owner, this._xAxis, base._segmentYAxis);
            this._lineLabel.SetValueLabelColor(LineColor);
            this._lineLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            this._owner._indicatorPanes.Add(this._lineLabel);
            this._plusDiLabel = new ValueLabel(this._owner, this._xAxis, base._segmentYAxis);
            this._plusDiLabel.SetValueLabelColor(DiPlusColor);
            this._plusDiLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            this._plusDiLabel.SetVisibility(this._showDiLines);
            this._owner._indicatorPanes.Add(this._plusDiLabel);
            this._minusDiLabel = new ValueLabel(this._owner, this._xAxis, base._segmentYAxis);
            this._minusDiLabel.SetValueLabelColor(DiMinusColor);
            this._minusDiLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            this._minusDiLabel.SetVisibility(this._showDiLines);
            this._owner._indicatorPanes.Add(this._minusDiLabel);

            // The flag is set only after every series and label has been created.
            this._objectsConstructed = true;
        }
        #endregion


        #region overridden indicator methods
        internal override void AttachToChart(TradingChart owner)
        {
            base.AttachToChart(owner);
            // The owner's x axis is read after the base call and before ConstructObjects, because
            // every series and label is built on it.
            this._xAxis = this._owner._xAxis;
            ConstructObjects();
        }
        internal override void RemoveIndicator()
        {
            ((List<PointLineSeries>)base._view.PointLineSeries).Remove(this._lineSeries);
            this._lineSeries.Dispose();
            ((List<PointLineSeries>)base._view.PointLineSeries).Remove(this._minusDiLineSeries);
            this._minusDiLineSeries.Dispose();
            ((List<PointLineSeries>)base._view.PointLineSeries).Remove(this._plusDiLineSeries);
            this._plusDiLineSeries.Dispose();
            this._lineLabel.Dispose();
            this._minusDiLabel.Dispose();
            this._plusDiLabel.Dispose();
            base.RemoveIndicator();
        }
        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            // These titles match the ones given to the DI series in ConstructObjects. The ADX line
            // and any other series fall through to base.Title.
            if (series == this._minusDiLineSeries)
            {
                return string.Concat(Title, " -DI");
            }
            else if (series == this._plusDiLineSeries)
            {
                return string.Concat(Title, " +DI");
            }
            return base.Title;
        }
        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            // The DI series report PeriodCount. Every other series reports _segmentIndex, the
            // number of bars before the first ADX value, and once the series exist that includes
            // the default null argument.
            if (series == this._minusDiLineSeries || series == this._plusDiLineSeries)
            {
                return PeriodCount;
            }
            else
            {
                return this._segmentIndex;
            }
        }
        #endregion

        #region public methods
        public override double[][] GetIndicatorValues()
        {
            // The order is ADX, then -DI, then +DI. A dependent indicator with source index 0
            // reads ADX and one with index 2 reads +DI. The arrays come from the series, so they
            // hold whatever the last UpdateData call drew.
            return new[] { this._lineSeries.GetYValues(), this._minusDiLineSeries.GetYValues(), this._plusDiLineSeries.GetYValues()};
        }
        #endregion

        #region internal methods
        internal void Calculate(double[] values, double[] highs, double[] lows, int periodCount, out double[] adx, out double[] minusDi, out double[] plusDi)
        {
            double[] rawValues = values;
            // The length used later for _segmentIndex is that of the values argument, read here
            // before rawValues may be replaced below.
            int rawValuesLength = rawValues.Length;

            // When there is no source indicator the offset stays 0. When indicators are chained,
            // this copies the source's offset so UpdateData shifts the x-values by the same amount
            // the source was shifted.
            this._offset = 0;
            if (this._sourceIndicator != null)
            {
                double[][] sourceIndicatorValues = this._sourceIndicator.GetIndicatorValues();
                // An out-of-range source index falls back to 0 and is stored back into the field.
                // For example, index 3 against a source returning three arrays becomes 0 and stays
                // 0.
                if (this._sourceIndex < 0 || (this._sourceIndex + 1) > sourceIndicatorValues.Length)
                {
                    this._sourceIndex = 0;
                }
                rawValues = sourceIndicatorValues[this._sourceIndex];
                this._offset = this._sourceIndicator._offset;
            }
            else if (this._sourceField.HasValue)
            {
                // The OHLC field is read from the owner's current data. A field not listed in the
                // switch leaves rawValues as the values argument.
                OhlcData[] currentData = this._owner.GetCurrentData();
                if (this._sourceField != null)
                    switch (this._sourceField.GetValueOrDefault())
                    {
                        case OhlcField.Open: rawValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(currentData); break;
                        case OhlcField.High: rawValues = OhlcDataRoutines.GetHighValuesFromOhlcData(currentData); break;
                        case OhlcField.Low: rawValues = OhlcDataRoutines.GetLowValuesFromOhlcData(currentData); break;
                        case OhlcField.Close: rawValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(currentData); break;
                        case OhlcField.Volume: rawValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(currentData); break;
                        case OhlcField.OpenInterest: rawValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(currentData); break;
                    }
            }

            // The chosen raw array goes in as the first input, and highs and lows are passed
            // through unchanged.
            TechnicalAnalysisRoutines.CalculateAverageDirectionalIndex(rawValues, highs, lows, periodCount, out adx, out minusDi, out plusDi);

            if (adx != null)
            {
                // The segment index counts the leading bars that get no ADX value. For example,
                // 100 values and 73 ADX values give 27, so the first ADX point belongs to bar 27.
                // A null result resets it to 0.
                this._segmentIndex = rawValuesLength - adx.Length;
            }
            else
            {
                this._segmentIndex = 0;
            }
        }
        /// <summary>
        /// Rebuilds all three series from freshly calculated arrays. The ADX x-values are those of
        /// the bars the segment index and the inherited offset further on. The DI lines are expected to be
        /// PeriodCount - 1 values longer than the ADX line.
        /// </summary>
        internal void UpdateData(double[] lineSeriesXValues, double[] lineSeriesYValues, double[] minusDiYValues, double[] plusDiYValues)
        {
            // The series are cleared first, so a call with any null array leaves all three lines
            // empty.
            this._lineSeries.Clear();
            this._minusDiLineSeries.Clear();
            this._plusDiLineSeries.Clear();

            if (lineSeriesXValues != null && lineSeriesYValues != null && minusDiYValues != null && plusDiYValues != null)
            {
                // With _segmentIndex 27, _offset 0 and 73 ADX values, xValues takes entries 27 to
                // 99 of lineSeriesXValues.
                double[] xValues = new double[lineSeriesYValues.Length];
                for (int i = 0; i < lineSeriesYValues.Length; i++)
                {
                    // Each value takes the X of its bar, so lineSeriesXValues must hold the
                    // segment index plus as many entries as lineSeriesYValues.
                    xValues[i] = lineSeriesXValues[i + this._segmentIndex + this._offset];
                }

                // For 73 ADX values and PeriodCount 14, the DI x array has 73 + 13 = 86 entries.
                double[] diXValues = new double[xValues.Length + PeriodCount - 1];
                for (int i = 0; i < diXValues.Length; i++)
                {
                    if (i < (PeriodCount - 1))
                    {
                        // The leading DI x-values are the bars before the first ADX value's bar.
                        // For PeriodCount 14 and the first ADX value at bar 40, entries 0 to 12
                        // take the X of bars 27 to 39.
                        diXValues[i] = lineSeriesXValues[this._segmentIndex + this._offset - (PeriodCount - 1) + i];
                    }
                    else
                    {
                        // From index PeriodCount - 1 onward, the DI x-values reuse the ADX
                        // x-values. With PeriodCount 14, DI entry 13 gets the X of the first ADX
                        // value.
                        diXValues[i] = xValues[i - PeriodCount + 1];
                    }
                }

                this._lineSeries.AddPoints(xValues, lineSeriesYValues, false);
                this._minusDiLineSeries.AddPoints(diXValues, minusDiYValues, false);
                this._plusDiLineSeries.AddPoints(diXValues, plusDiYValues, false);

                // Each label shows the last element of its array, so the three y arrays must be
                // non-empty here.
                this._lineLabel.SetValueLabelPositionAndText(lineSeriesYValues[lineSeriesYValues.Length - 1]);
                this._plusDiLabel.SetValueLabelPositionAndText(plusDiYValues[plusDiYValues.Length - 1]);
                this._minusDiLabel.SetValueLabelPositionAndText(minusDiYValues[minusDiYValues.Length - 1]);
            }
            else
            {
                // When any input array is null, the series stay empty and each label is given
                // double.MaxValue in place of a last value.
                this._lineLabel.SetValueLabelPositionAndText(double.MaxValue);
                this._plusDiLabel.SetValueLabelPositionAndText(double.MaxValue);
                this._minusDiLabel.SetValueLabelPositionAndText(double.MaxValue);
            }

            // Every indicator in the owner's Indicators list gets OnSourceUpdated(this), not only
            // those that use this indicator as their source.
            foreach (Indicator indicator in this._owner.Indicators)
            {
                indicator.OnSourceUpdated(this);
            }

            // The axis is fitted only after all three series hold their new points.
            FitSegmentYAxis();
        }
        internal override void ApplyValueLabelStyle(ValueLabelType offsetValueLabelType)
        {
            // All three labels get the same label type.
            this._lineLabel.SetValueLabelType(offsetValueLabelType);
            this._plusDiLabel.SetValueLabelType(offsetValueLabelType);
            this._minusDiLabel.SetValueLabelType(offsetValueLabelType);
        }
        #endregion


        #region public properties
        [Description("The number of time periods in the Average Directional Index calculation, set to 14 periods by default.")]
        [DefaultValue(typeof(int), "14")]
        public int PeriodCount
        {
            get
            {
                return this._periodCount;
            }
            set
            {
                // Values below 1 are clamped, so 0 or -5 both become 1.
                if (value < 1)
                {
                    value = 1;
                }
                this._periodCount = value;
                // A data update is requested only once all three series exist. Before
                // AttachToChart, the new period is just stored and is used at the next
                // calculation.
                if (this._lineSeries != null && this._minusDiLineSeries != null && this._plusDiLineSeries != null)
                {
                    this.Update(IndicatorUpdateFlags.Data);
                }
            }
        }
        [Description("Gets or sets the color of the Average Directional Index line.")]
        public Color LineColor
        {
            get
            {
                return this._lineColor;
            }
            set
            {
                this._lineColor = value;
                // The field is stored first so ConstructObjects can pick it up later. The restyle
                // runs only after the series exists and goes through ApplyIfConstructed.
                if (this._lineSeries != null)
                {
                    ApplyIfConstructed(delegate()
                    {
                        ChartRoutines.UpdateLineAndPointStyle(this._lineSeries, this.LineWidth, value);
                        this._lineLabel.SetValueLabelColor(value);
                        this.Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
        [Description("Gets or sets the color of the negative directional indicator (-DI) line.")]
        public Color DiMinusColor
        {
            get
            {
                return this._diMinusColor;
            }
            set
            {
                this._diMinusColor = value;
                // The same pattern applies: the colour is always stored, and the -DI series and
                // its label are restyled only once they exist.
                if (this._minusDiLineSeries != null)
                {
                    ApplyIfConstructed(delegate()
                    {
                        ChartRoutines.UpdateLineAndPointStyle(this._minusDiLineSeries, this.LineWidth, value);
                        this._minusDiLabel.SetValueLabelColor(value);
                        this.Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
        [Description("Gets or sets the color of the positive directional indicator (+DMI) line.")]
        public Color DiPlusColor
        {
            get
            {
                return this._diPlusColor;
            }
            set
            {
                this._diPlusColor = value;
                // The +DI series and its label are restyled in the same way as the -DI pair above.
                if (this._plusDiLineSeries != null)
                {
                    ApplyIfConstructed(delegate()
                    {
                        ChartRoutines.UpdateLineAndPointStyle(this._plusDiLineSeries, this.LineWidth, value);
                        this._plusDiLabel.SetValueLabelColor(value);
                        this.Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
        [Description("Gets or sets the width of the indicator lines.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get
            {
                return this._lineWidth;
            }
            set
            {
                this._lineWidth = value;
                if (this._lineSeries != null && this._minusDiLineSeries != null && this._plusDiLineSeries != null)
                {
                    // The one width is applied to all three series, each keeping its own colour
                    // field.
                    ApplyIfConstructed(delegate()
                    {
                        ChartRoutines.UpdateLineAndPointStyle(this._lineSeries, value, this.LineColor);
                        ChartRoutines.UpdateLineAndPointStyle(this._minusDiLineSeries, value, this.DiMinusColor);
                        ChartRoutines.UpdateLineAndPointStyle(this._plusDiLineSeries, value, this.DiPlusColor);
                        this.Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
        [Description("Show directional movement indicator (DI) lines.")]
        [DefaultValue(true)]
        public bool ShowDiLines
        {
            get
            {
                return this._showDiLines;
            }
            set
            {
                this._showDiLines = value;
                if (this._minusDiLineSeries != null && this._plusDiLineSeries != null)
                {
                    ApplyIfConstructed(delegate()
                    {
                        // Both DI series and both DI labels are shown or hidden together. The ADX
                        // line and its label are not affected.
                        this._minusDiLineSeries.Visible = this._plusDiLineSeries.Visible = (value);
                        this._minusDiLabel.SetVisibility(value);
                        this._plusDiLabel.SetVisibility(value);
                        this.Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
        [Description("Indicator is clipped outside the segment it belongs to.")]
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
                if (this._lineSeries != null && this._minusDiLineSeries != null && this._plusDiLineSeries != null)
                {
                    ApplyIfConstructed(delegate()
                    {
                        // The clipping setting goes to all three series and all three labels, as
                        // in ConstructObjects.
                        this._minusDiLineSeries.LimitYToStackSegment = this._plusDiLineSeries.LimitYToStackSegment = this._lineSeries.LimitYToStackSegment = (value);
                        this._lineLabel.SetVisibilityOfYOutofBoundsValue(value);
                        this._plusDiLabel.SetVisibilityOfYOutofBoundsValue(value);
                        this._minusDiLabel.SetVisibilityOfYOutofBoundsValue(value);
                        this.Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
        #endregion


        #region data members and properties
        internal PointLineSeries _lineSeries;
        internal PointLineSeries _minusDiLineSeries;
        internal PointLineSeries _plusDiLineSeries;

        internal AxisX _xAxis;
        internal ValueLabel _lineLabel;
        internal ValueLabel _minusDiLabel;
        internal ValueLabel _plusDiLabel;
        /// <summary>
        /// This is the number of leading bars without an ADX value, set by Calculate. UpdateData
        /// uses it to find each point's bar, and GetBufferSize reports it.
        /// </summary>
        internal int _segmentIndex = 0;

        private const string ShortTitle = "ADX";

        internal int _periodCount = 14;
        internal Color _lineColor = Definitions.AppearanceSettings.IndicatorBlue;
        internal Color _diMinusColor = Definitions.AppearanceSettings.LowerLine;
        internal Color _diPlusColor = Definitions.AppearanceSettings.UpperLine;
        internal double _lineWidth = 2D;
        internal bool _showDiLines = true;
        internal bool _limitYToStackSegment = true;
        #endregion
    }
}

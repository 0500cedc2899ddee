/*
 * Draws the Average True Range in its own chart segment as one line with a value label.
 * AttachToChart takes the owner's x axis and builds the series and label, and RemoveIndicator
 * takes them out and disposes them. Calculate picks the input array, runs the shared ATR routine
 * and records how many leading bars have no value. UpdateData places the result on those bars'
 * x-values, notifies every indicator on the chart and refits the y axis. Setters store their value
 * at any time and restyle the chart objects only once the line series exists.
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
    public class AverageTrueRange :
        SegmentIndicator
    {
        #region constructor
        public AverageTrueRange()
        : base(null, null)
        {
            base.Title = "Average True Range";
            // No series exists yet when the constructor runs, so this only stores the colour for
            // ConstructObjects to use.
            LineColor = Definitions.AppearanceSettings.IndicatorBlue;
        }
        #endregion


        #region construct chart objects
        private void ConstructObjects()
        {
            this._lineSeries = new PointLineSeries(base._view, this._xAxis, base._segmentYAxis);
            this._lineSeries.LineStyle.Width = LineWidth;
            this._lineSeries.Title.Text = Title;
            this._lineSeries.Tag = this;
            ((List<PointLineSeries>)base._view.PointLineSeries).Add(this._lineSeries);
            // The series and its label share one clipping setting, and the LimitYToStackSegment
            // setter later changes both together.
            this._lineSeries.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(this._lineSeries, LineWidth, LineColor);
            
            // The segment axis starts at 0 to 100, and every UpdateData call ends with
            // FitSegmentYAxis.
            base._segmentYAxis.SetRange(0, 100);
            base._segmentYAxis.Title.Text = string.Concat(Title);
            this._lineLabel = new ValueLabel(this._owner, this._xAxis, base._segmentYAxis);
            this._lineLabel.SetValueLabelColor(LineColor);
            this._lineLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            // The label is registered in the owner's _indicatorPanes alongside the labels of other
            // indicators.
            this._owner._indicatorPanes.Add(this._lineLabel);
            this._objectsConstructed = true;
        }
        #endregion


        #region overridden indicator methods
        internal override void AttachToChart(TradingChart owner)
        {
            base.AttachToChart(owner);
            // The owner's x axis is read after the base call and before ConstructObjects, because
            // the series and label are built on it.
            this._xAxis = this._owner._xAxis;
            ConstructObjects();
        }
        internal override void RemoveIndicator()
        {
            ((List<PointLineSeries>)base._view.PointLineSeries).Remove(this._lineSeries);
            // The series is removed from the view's list before it is disposed, and the base
            // cleanup runs last.
            this._lineSeries.Dispose();
            this._lineLabel.Dispose();
            base.RemoveIndicator();
        }
        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            return base.Title;
        }
        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            // Every series, including null, gets the number of leading bars without an ATR value.
            return this._segmentIndex;
        }
        #endregion


        #region public methods
        public override double[][] GetIndicatorValues()
        {
            // There is only one array, so a dependent indicator's source index is reset to 0 by
            // its own range check.
            return new[] { this._lineSeries.GetYValues() };
        }
        #endregion


        #region internal methods
        internal double[] Calculate(double[] values, double[] highs, double[] lows, int periodCount)
        {
            double[] rawValues = values;
            // This length comes from the values argument, read before rawValues may be replaced
            // below.
            int rawValuesLength = rawValues.Length;

            // The offset stays 0 without a source indicator. With one, it copies the source's
            // offset so that UpdateData shifts x-values to match.
            this._offset = 0;
            if (this._sourceIndicator != null)
            {
                double[][] sourceIndicatorValues = this._sourceIndicator.GetIndicatorValues();
                // An out-of-range index falls back to 0 and is stored back into the field.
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
                // switch keeps the values argument.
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

            double[] trueRange = TechnicalAnalysisRoutines.CalculateAverageTrueRange(rawValues, highs, lows, periodCount);
            if (trueRange != null)
            {
                // For example, 100 values and 86 ATR values give a segment index of 14, so the
                // first point belongs to bar 14. A null result resets it to 0.
                this._segmentIndex = rawValuesLength - trueRange.Length;
            }
            else
            {
                this._segmentIndex = 0;
            }

            return trueRange;
        }
        internal void UpdateData(double[] xValues, double[] yValues)
        {
            // The series is cleared first, so null input leaves the line empty.
            this._lineSeries.Clear();

            if (xValues != null && yValues != null)
            {
                double[] newXValues = new double[yValues.Length];
                for (int i = 0; i < yValues.Length; i++)
                {
                    // Each point takes the X of its bar, past the warm-up bars and the inherited
                    // offset. xValues must hold the warm-up plus yValues.Length entries.
                    newXValues[i] = xValues[i + this._segmentIndex + this._offset];
                }
                this._lineSeries.AddPoints(newXValues, yValues, false);
                // The label shows the last ATR value, so yValues must be non-empty here.
                this._lineLabel.SetValueLabelPositionAndText(yValues[yValues.Length - 1]);
            }
            else
            {
                // With null input, the label is given double.MaxValue in place of a last value.
                this._lineLabel.SetValueLabelPositionAndText(double.MaxValue);
            }

            // Every indicator on the owner is called, not only those that use this indicator as
            // their source.
            foreach (Indicator indicator in this._owner.Indicators)
            {
                indicator.OnSourceUpdated(this);
            }

            FitSegmentYAxis();
        }
        internal override void ApplyValueLabelStyle(ValueLabelType offsetValueLabelType)
        {
            this._lineLabel.SetValueLabelType(offsetValueLabelType);
        }
        #endregion


        #region public properties
        [Description("The number of time periods in the Average True Range calculations, set to 14 periods by default.")]
        [DefaultValue(typeof(int), "14")]
        public int PeriodCount
        {
            get
            {
                return this._periodCount;
            }
            set
            {
                // Values below 1 are clamped to 1.
                if (value < 1)
                {
                    value = 1;
                }
                this._periodCount = value;
                // A data update is requested only after the series exists. Before that, the period
                // is just stored for the next calculation.
                if (this._lineSeries != null)
                {
                    this.Update(IndicatorUpdateFlags.Data);
                }
            }
        }
        [Description("Gets or sets the color of the Average True Range line.")]
        public Color LineColor
        {
            get
            {
                return this._lineColor;
            }
            set
            {
                this._lineColor = value;
                // The colour is always stored, and the series and label are restyled through
                // ApplyIfConstructed only once the series exists.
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
        [Description("Gets or sets the width of the Average True Range line.")]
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
                if (this._lineSeries != null)
                {
                    ApplyIfConstructed(delegate()
                    {
                        ChartRoutines.UpdateLineAndPointStyle(this._lineSeries, value, this.LineColor);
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
                if (this._lineSeries != null)
                {
                    ApplyIfConstructed(delegate()
                    {
                        this._lineSeries.LimitYToStackSegment = (value);
                        this._lineLabel.SetVisibilityOfYOutofBoundsValue(value);
                        this.Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
        #endregion


        #region data members and properties
        internal PointLineSeries _lineSeries;
        internal AxisX _xAxis;
        internal ValueLabel _lineLabel;
        /// <summary>
        /// This is set by Calculate and read by UpdateData and GetBufferSize.
        /// </summary>
        internal int _segmentIndex = 0;

        private const string ShortTitle = "ATR";

        internal int _periodCount = 14;
        internal Color _lineColor = Definitions.AppearanceSettings.IndicatorBlue;
        internal double _lineWidth = 2D;
        internal bool _limitYToStackSegment = true;
        #endregion
    }
}

/*
 * Computes a single High Minus Low line from high and low value arrays and draws it in the
 * indicator's own chart segment with one value label. AttachToChart takes the owner's shared X
 * axis and then builds the line and label on the segment Y axis. CalculateValues chooses the first
 * input (a source indicator's output, an OHLC field, or the given highs), runs the calculation and
 * records how many leading bars got no result. SetValues then plots the values at shifted X
 * positions, notifies the owner's indicators and refits the segment axis. Appearance setters store
 * their value at once and apply it only after the line exists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    public class HighMinusLow : SegmentIndicator
    {
        /// <summary>
        /// The one plotted series; GetIndicatorValues returns its Y values as the only output
        /// array.
        /// </summary>
        internal PointLineSeries _line;
        private const string ShortName = "HML";
        internal Color _lineColor = Definitions.AppearanceSettings.IndicatorCyan;
        internal double _lineWidth = 2d;
        internal bool _limitYToStackSegment = true;
        internal AxisX _xAxis;
        internal ValueLabel _valueLabel;
        /// <summary>
        /// Count of leading input bars without a result (input length minus result length); added
        /// to the X positions in SetValues and reported as the buffer size.
        /// </summary>
        internal int _firstValueIndex;

        /// <summary>
        /// No source field or indicator is set, so by default the high values passed to CalculateValues are
        /// used.
        /// </summary>
        public HighMinusLow() : base(null, null)
        {
            base.Title = xwjxh.xbuyj(13937);
            this.LineColor = Definitions.AppearanceSettings.IndicatorCyan;
        }

        private void CreateSeries()
        {
            this._line = new PointLineSeries(this._view, this._xAxis, base._segmentYAxis);
            this._line.LineStyle.Width = this.LineWidth;
            this._line.Title.Text = this.Title;
            this._line.Tag = this;
            this._view.PointLineSeries.Add(this._line);
            this._line.LimitYToStackSegment = this.LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(this._line, this.LineWidth, this.LineColor);
            // The segment axis starts at 0 to 100 until SetValues calls FitSegmentYAxis with real
            // data.
            base._segmentYAxis.SetRange(0d, 100d);
            base._segmentYAxis.Title.Text = this.Title;
            this._valueLabel = new ValueLabel(base._owner, this._xAxis, base._segmentYAxis);
            this._valueLabel.SetValueLabelColor(this.LineColor);
            this._valueLabel.SetVisibilityOfYOutofBoundsValue(this.LimitYToStackSegment);
            this._owner._indicatorPanes.Add(this._valueLabel);
            this._objectsConstructed = true;
        }

        [Description("Gets or sets the color of the High Minus Low line.")]
        public Color LineColor
        {
            get
            {
                return this._lineColor;
            }
            set
            {
                this._lineColor = value;
                // Before the line is created the value is only stored; CreateSeries reads it when
                // it builds the line and label.
                if (this._line != null)
                {
                    this.ApplyIfConstructed(new Action(() =>
                    {
                        // The helper rewrites width and color together, so the current LineWidth
                        // is passed to keep it.
                        ChartRoutines.UpdateLineAndPointStyle(this._line, this.LineWidth, value);
                        this._valueLabel.SetValueLabelColor(value);
                        this.Update(IndicatorUpdateFlags.Appearance);
                    }));
                }
            }
        }

        [Description("Gets or sets the width of the High Minus Low line.")]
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
                if (this._line != null)
                {
                    this.ApplyIfConstructed(new Action(() =>
                    {
                        // The current LineColor is passed back in because the same helper also
                        // sets the color.
                        ChartRoutines.UpdateLineAndPointStyle(this._line, value, this.LineColor);
                        this.Update(IndicatorUpdateFlags.Appearance);
                    }));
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
                if (this._line != null)
                {
                    this.ApplyIfConstructed(new Action(() =>
                    {
                        // Line and label get the same clipping setting so both hide by the same
                        // rule.
                        this._line.LimitYToStackSegment = value;
                        this._valueLabel.SetVisibilityOfYOutofBoundsValue(value);
                        this.Update(IndicatorUpdateFlags.Appearance);
                    }));
                }
            }
        }

        internal override void AttachToChart(TradingChart chart)
        {
            base.AttachToChart(chart);
            this._xAxis = base._owner._xAxis;
            this.CreateSeries();
        }
        internal override void RemoveIndicator()
        {
            // The line is removed from the view before it is disposed; the base removal runs last.
            this._view.PointLineSeries.Remove(this._line);
            this._line.Dispose();
            this._valueLabel.Dispose();
            base.RemoveIndicator();
        }
        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            return this.Title;
        }
        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            return this._firstValueIndex;
        }
        public override double[][] GetIndicatorValues()
        {
            return new double[][]
            {
                this._line.GetYValues()
            };
        }
        internal double[] CalculateValues(double[] highValues, double[] lowValues)
        {
            // Only the first input can be replaced by a source indicator or field; lowValues is
            // always used exactly as passed in.
            double[] array = highValues;
            // The length is taken from the passed highs before any source switch and later sets
            // _firstValueIndex.
            int num = array.Length;
            this._offset = 0;
            if (this._sourceIndicator != null)
            {
                double[][] indicatorValues = this._sourceIndicator.GetIndicatorValues();
                // An out-of-range index falls back to 0: a source with one output array and
                // _sourceIndex 1 gives 1 + 1 > 1, so index 0 is used.
                if (this._sourceIndex < 0 || this._sourceIndex + 1 > indicatorValues.Length)
                {
                    this._sourceIndex = 0;
                }
                array = indicatorValues[this._sourceIndex];
                // The source's X offset is inherited so the line aligns with the bars of the
                // source values.
                this._offset = this._sourceIndicator._offset;
            }
            else if (this._sourceField.HasValue)
            {
                OhlcData[] currentData = this._owner.GetCurrentData();
                OhlcField? sourceField = this._sourceField;
                if (sourceField.HasValue)
                {
                    // A field value with no case here leaves the input as the passed highs.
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
            double[] array2 = TechnicalAnalysisRoutines.CalculateHighMinusLow(array, lowValues);
            // Example: 50 highs and 50 results give _firstValueIndex 0; a null result also sets 0
            // and is returned unchanged.
            if (array2 != null)
            {
                this._firstValueIndex = num - array2.Length;
            }
            else
            {
                this._firstValueIndex = 0;
            }
            return array2;
        }
        internal void SetValues(double[] xValues, double[] values)
        {
            // The line is cleared first, so null input leaves it empty and the label gets
            // double.MaxValue.
            this._line.Clear();
            if (xValues != null && values != null)
            {
                double[] array = new double[values.Length];
                for (int i = 0; i < values.Length; i++)
                {
                    // Here the shift is added to the X value itself rather than used as an index:
                    // xValues[0] = 0 with _firstValueIndex 2 and _offset 1 gives X 3.
                    array[i] = xValues[i] + (double)this._firstValueIndex + this._offset;
                }
                this._line.AddPoints(array, values, false);
                // The label shows the last computed value.
                this._valueLabel.SetValueLabelPositionAndText(values[values.Length - 1]);
            }
            else
            {
                this._valueLabel.SetValueLabelPositionAndText(double.MaxValue);
            }
            // Every indicator of the owner is notified, so indicators that use this line as their
            // source can react.
            foreach (Indicator indicator in base._owner.Indicators)
            {
                indicator.OnSourceUpdated(this);
            }
            // The segment axis is refit only after the line holds the new points.
            base.FitSegmentYAxis();
        }
        internal override void ApplyValueLabelStyle(ValueLabelType labelType)
        {
            // The one label takes the requested style.
            this._valueLabel.SetValueLabelType(labelType);
        }
    }
}

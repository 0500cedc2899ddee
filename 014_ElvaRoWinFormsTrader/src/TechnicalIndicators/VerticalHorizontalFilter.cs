/*
 * Computes the Vertical Horizontal Filter and draws it as a line in its own chart segment, whose Y
 * axis is fixed to 0–100, with a value label for the latest value. The work happens in two steps.
 * calcIndicator chooses the input (a source indicator's output, an OHLC field, or the passed
 * array), calls CalculateVerticalHorizontalFilter and stores how many leading points have no
 * value. setIndicatorValues then places the values on shifted X positions, updates the label and
 * tells every chart indicator that this one changed. Appearance setters defer their chart changes
 * through ApplyIfConstructed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using ElvaRo.WinForms.Trader.Routines;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Axes;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// Technical indicator Vertical Horizontal Filter (VHF).
    /// </summary>
    public class VerticalHorizontalFilter : SegmentIndicator
    {
        private const string DefaultTitle = "VHF";

        /// <summary>
        /// Chart objects created in initObjects. offsetInSeries holds the count of leading input
        /// points with no VHF value and is reported as the buffer size.
        /// </summary>
        internal PointLineSeries pointLineSeries;
        internal AxisX valueAxis;
        internal ValueLabel shapesFunctionality;
        internal int offsetInSeries;

        internal int _periodCount = 14;
        internal Color _lineColor = Definitions.AppearanceSettings.IndicatorGreen;
        internal double _lineWidth = 2.0;
        internal bool _limitYToStackSegment = true;

        #region constructors

        /// <summary>
        /// Constructs Vertical Horizontal Filter indicator.
        /// </summary>
        public VerticalHorizontalFilter()
            : base(null, null)
        {
            this.Title = Localization.Strings.VerticalHorizontalFilter;
            this.LineColor = Definitions.AppearanceSettings.IndicatorGreen;
        }

        #endregion constructors

        private void initObjects()
        {
            // Series, label and axis setup read valueAxis and _segmentYAxis, so AttachToChart must
            // assign valueAxis before calling this.
            this.pointLineSeries = new PointLineSeries(_view, valueAxis, _segmentYAxis);
            this.pointLineSeries.LineStyle.Width = this.LineWidth;
            this.pointLineSeries.Title.Text = this.Title;
            this.pointLineSeries.Tag = this;
            this._view.PointLineSeries.Add(this.pointLineSeries);

            // The series and the value label share the same clipping setting, so the line and its
            // label are hidden or shown together when out of range.
            this.pointLineSeries.LimitYToStackSegment = this.LimitYToStackSegment;

            ChartRoutines.UpdateLineAndPointStyle(this.pointLineSeries, this.LineWidth, this.LineColor);

            // Value labels.
            _segmentYAxis.SetRange(0, 100);
            // The segment axis takes the indicator title so the segment is identified even when
            // the legend is hidden.
            _segmentYAxis.Title.Text = this.Title;
            this.shapesFunctionality = new ValueLabel(_owner, this.valueAxis, _segmentYAxis);
            this.shapesFunctionality.SetValueLabelColor(this.LineColor);
            this.shapesFunctionality.SetVisibilityOfYOutofBoundsValue(this.LimitYToStackSegment);
            _owner._indicatorPanes.Add(this.shapesFunctionality);

            _objectsConstructed = true;
        }

        internal override void AttachToChart(TradingChart parent)
        {
            base.AttachToChart(parent);
            // valueAxis is the chart's shared X axis, set after the base attach has provided
            // _owner and before initObjects uses it.
            this.valueAxis = _owner._xAxis;
            this.initObjects();
        }

        internal override void RemoveIndicator()
        {
            // The series is detached from the view before it is disposed, and the base removal
            // runs last, after this indicator's own objects are gone.
            this._view.PointLineSeries.Remove(this.pointLineSeries);
            this.pointLineSeries.Dispose();
            this.shapesFunctionality.Dispose();
            base.RemoveIndicator();
        }

        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            return Title;
        }

        /// <summary>
        /// The series argument is ignored, because this indicator has a single line.
        /// </summary>
        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            return this.offsetInSeries;
        }

        /// <summary>
        /// Returns indicator values.
        /// </summary>
        /// <returns>VHF values.</returns>
        public override double[][] GetIndicatorValues()
        {
            // Reads back the plotted Y values, so it reflects the last setIndicatorValues call
            // rather than a fresh calculation.
            return new double[][] { this.pointLineSeries.GetYValues() };
        }

        /// <summary>
        /// Returns the VHF array for the selected input and sets offsetInSeries. It does not draw;
        /// setIndicatorValues must be called with the result.
        /// </summary>
        internal double[] calcIndicator(double[] values)
        {
            var N = values.Length;
            // The offset resets on every call and stays 0 unless a source indicator supplies one.
            _offset = 0;

            // Get source values.
            if (_sourceIndicator != null)
            {
                double[][] sourceValues = _sourceIndicator.GetIndicatorValues();

                // An invalid output index falls back to the first array the source returns.
                if (_sourceIndex < 0 || _sourceIndex + 1 > sourceValues.Length)
                    _sourceIndex = 0;

                values = sourceValues[_sourceIndex];
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField.HasValue)
            {
                var ohlcValues = _owner.GetCurrentData();
                switch (_sourceField)
                {
                    case OhlcField.Close:
                        values = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcValues);
                        break;
                    case OhlcField.High:
                        values = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcValues);
                        break;
                    case OhlcField.Low:
                        values = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcValues);
                        break;
                    case OhlcField.Open:
                        values = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcValues);
                        break;
                    case OhlcField.OpenInterest:
                        values = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcValues);
                        break;
                    case OhlcField.Volume:
                        values = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcValues);
                        break;
                }
            }

            // If neither a source indicator nor a source field is set, the array passed in is used
            // unchanged.
            var vhfValues = TechnicalAnalysisRoutines.CalculateVerticalHorizontalFilter(values, this.PeriodCount);

            // For example, with 100 input points and 86 VHF values, offsetInSeries is 14. A null
            // result gives 0.
            if (vhfValues != null)
                this.offsetInSeries = N - vhfValues.Length;
            else
                this.offsetInSeries = 0;

            return vhfValues;
        }

        /// <summary>
        /// Callers are expected to pass xValues the offsets longer than vhfValues. The
        /// vhfValues.Length X values past the warm-up period and any
        /// inherited source offset are used.
        /// </summary>
        internal void setIndicatorValues(double[] xValues, double[] vhfValues)
        {
            // Old points are always cleared first, so a null input leaves the line empty rather
            // than showing stale values.
            this.pointLineSeries.Clear();

            if (xValues != null && vhfValues != null)
            {
                // Take X-coordinates a certain amount of values on so they start at right x position.
                var xAdj = new double[vhfValues.Length];
                // The first VHF value goes at xValues[offsetInSeries + _offset]. With
                // offsetInSeries 14 and _offset 5, point 0 is drawn at xValues[19].
                for (int i = 0; i < vhfValues.Length; i++)
                    xAdj[i] = xValues[i + this.offsetInSeries + _offset];

                this.pointLineSeries.AddPoints(xAdj, vhfValues, false);

                // The label shows the newest (last) VHF value.
                this.shapesFunctionality.SetValueLabelPositionAndText(vhfValues[vhfValues.Length - 1]);
            }
            else
            {
                // Without data, the label is given Double.MaxValue as its value.
                this.shapesFunctionality.SetValueLabelPositionAndText(Double.MaxValue);
            }

            // Each chart indicator is notified, even when the data was null, so indicators using
            // this one as a source can recalculate.
            foreach (Indicator indicator in _owner.Indicators)
                indicator.OnSourceUpdated(this);

            // in chart updates
            FitSegmentYAxis();
        }

        internal override void ApplyValueLabelStyle(ValueLabelType defaultStrip)
        {
            this.shapesFunctionality.SetValueLabelType(defaultStrip);
        }

        #region propertyfunctions

        /// <summary>
        /// Gets or sets the period count of Vertical Horizontal Filter calculations.
        /// </summary>
        [Description("The number of time periods in the Vertical Horizontal Filter calculation, set to 28 periods by default."),
        DefaultValue(14)]
        public int PeriodCount
        {
            get
            {
                return _periodCount;
            }
            set
            {
                // Values below 1 are clamped to 1. A data update runs only once the series exists.
                if (value < 1)
                    value = 1;
                _periodCount = value;
                if (pointLineSeries != null)
                    this.Update(IndicatorUpdateFlags.Data);
            }
        }

        /// <summary>
        /// Gets or sets the line color.
        /// </summary>
        [Description("Gets or sets the color of the Vertical Horizontal Filter line.")]
        public Color LineColor
        {
            get
            {
                return _lineColor;
            }
            set
            {
                _lineColor = value;
                // Before attaching, only the field changes. initObjects later uses it to style the
                // line and label.
                if (pointLineSeries != null)
                {
                    // The lambda captures the new value and applies it to both line and label
                    // through ApplyIfConstructed.
                    Action actuator = () =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(this.pointLineSeries, this.LineWidth, value);
                        this.shapesFunctionality.SetValueLabelColor(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    };
                    ApplyIfConstructed(actuator);
                }
            }
        }

        /// <summary>
        /// Gets or sets the line width.
        /// </summary>
        [Description("Gets or sets the width of the Vertical Horizontal Filter line."),
        DefaultValue(2.0)]
        public double LineWidth
        {
            get
            {
                return _lineWidth;
            }
            set
            {
                _lineWidth = value;
                if (pointLineSeries != null)
                {
                    // Only the line style changes here; the label has no width.
                    Action actuator = () =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(this.pointLineSeries, value, this.LineColor);
                        Update(IndicatorUpdateFlags.Appearance);
                    };
                    ApplyIfConstructed(actuator);
                }
            }
        }

        /// <summary>
        /// Limit Y range of this Indicator to the stack segment where it belongs.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to."),
        DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get
            {
                return _limitYToStackSegment;
            }
            set
            {
                _limitYToStackSegment = value;
                if (pointLineSeries != null)
                {
                    Action actuator = () =>
                    {
                        // The series and the label are kept on the same clipping setting.
                        this.pointLineSeries.LimitYToStackSegment = value;
                        this.shapesFunctionality.SetVisibilityOfYOutofBoundsValue(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    };
                    ApplyIfConstructed(actuator);
                }
            }
        }
        #endregion propertyfunctions
    }
}

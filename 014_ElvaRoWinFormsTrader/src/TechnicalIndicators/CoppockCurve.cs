/*
 * Computes a Coppock Curve from a chosen input series and plots it as a line in its own chart
 * segment, with a value label showing the latest value. Calculate chooses the input, calls the
 * calculation routine and stores in _coppockOffset how many leading bars have no result.
 * AddIndicatorData uses that offset to line each value up with its bar's time, so it must run
 * after the Calculate that produced its values. The period and appearance setters only store
 * values until AttachToChart has built the series; after that they request a data or appearance
 * update. Every plot ends by notifying the owner's indicators, so indicators that read from this
 * one can recompute.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;
using System.ComponentModel;
using ElvaRo.WinForms.Charting;
#pragma warning disable 1591
namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// Coppock Curve is a long indicator used to spot long term changes in the direction of the market.
    /// By default 14-11 Coppock Curve is plotted, and LineColor is set to IndicatorBlue in <see cref="ElvaRo.WinForms.Trader.Definitions.AppearanceSettings">AppearanceSettings</see>.
    /// Indicator calculations require a minimum period count of PeriodCountROCLong + PeriodCountWMA for the plotting.
    /// For a more detailed explanation about Coppock Curve and the component side calculations, see <a href="http://www.arborsoftware.com/help/Indicator/Def/default.htm?turl=indicators%2Fcoppockcurvepage.htm">Technical Indicators: Coppock Curve</a>.
    /// </summary>
    public class CoppockCurve : SegmentIndicator
    {
        /// <summary>
        /// Line series holding the plotted curve. It is null until AttachToChart runs, and each
        /// setter uses that null check to decide whether to push a change to the chart.
        /// </summary>
        internal PointLineSeries _curveSeries;
        internal AxisX _xAxis;
        /// <summary>
        /// Value label on the segment's Y axis that shows the last plotted value. It is registered
        /// in the owner's _indicatorPanes and disposed in RemoveIndicator.
        /// </summary>
        internal ValueLabel _label;

        /// <summary>
        /// Number of leading input bars that have no curve value. Calculate sets it to input length
        /// minus output length, AddIndicatorData shifts time lookups by it, and GetBufferSize
        /// reports it.
        /// </summary>
        internal int _coppockOffset;
        /// <summary>
        /// The number of time periods used to calculate the long Rate of Change values, set to 14 periods by default.
        /// </summary>
        [DefaultValue(typeof(int), "14")]
        [Description("The number of time periods used to calculate the long Rate of Change values, set to 14 periods by default.")]
        public int PeriodCountROCLong
        {
            get
            {
                return periodCountROCLong;
            }
            set
            {
                // Periods below 1 are clamped to 1, so 0 or a negative value becomes 1 instead of
                // being rejected.
                if (value < 1)
                {
                    value = 1;
                }
                periodCountROCLong = value;
                // Before the series exists only the field is stored; once the indicator is
                // attached, a change forces the data to be recalculated.
                if (_curveSeries != null)
                {
                    this.Update(IndicatorUpdateFlags.Data);
                }
            }
        }
        internal int periodCountROCLong = 14;

        /// <summary>
        /// The number of time periods used to calculate the short Rate of Change values, set to 11 periods by default.
        /// </summary>
        [DefaultValue(typeof(int), "11")]
        [Description("The number of time periods used to calculate the short Rate of Change values, set to 11 periods by default.")]
        public int PeriodCountROCShort
        {
            get
            {
                return periodCountROCShort;
            }
            set
            {
                // Same clamp as PeriodCountROCLong: any value under 1 becomes 1.
                if (value < 1)
                {
                    value = 1;
                }
                periodCountROCShort = value;
                if (_curveSeries != null)
                {
                    this.Update(IndicatorUpdateFlags.Data);
                }
            }
        }
        internal int periodCountROCShort = 11;

        /// <summary>
        /// The number of time periods used to calculate the Weighted Moving Average, set to 10 periods by default.
        /// </summary>
        [DefaultValue(typeof(int), "10")]
        [Description("The number of time periods used to calculate the Weighted Moving Average, set to 10 periods by default.")]
        public int PeriodCountWMA
        {
            get
            {
                return periodCountWMA;
            }
            set
            {
                // Clamped to at least 1, like the two rate-of-change periods.
                if (value < 1)
                {
                    value = 1;
                }
                periodCountWMA = value;
                if (_curveSeries != null)
                {
                    this.Update(IndicatorUpdateFlags.Data);
                }
            }
        }
        internal int periodCountWMA = 10;

        private const string sTextLine = "Coppock Curve";

        /// <summary>
        /// Gets or sets the color of the Coppock Curve line.
        /// </summary>
        [Description("Gets or sets the color of the Coppock Curve line.")]
        public Color LineColor
        {
            get
            {
                return _lineColor;
            }
            set
            {
                _lineColor = value;
                // The series and label are only touched after attachment. A new color goes to both
                // the line and the value label, while LineWidth below changes only the line.
                if (_curveSeries != null)
                {
                    ApplyIfConstructed(() => { ChartRoutines.UpdateLineAndPointStyle(this._curveSeries, this.LineWidth, value); this._label.SetValueLabelColor(value); this.Update(IndicatorUpdateFlags.Appearance); });
                }
            }
        }
        /// <summary>
        /// Gets or sets the width of the Coppock Curve line.
        /// </summary>
        [Description("Gets or sets the width of the Coppock Curve line.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get
            {
                return _lineWidth;
            }
            set
            {
                _lineWidth = value;
                if (_curveSeries != null)
                {
                    ApplyIfConstructed(() => { ChartRoutines.UpdateLineAndPointStyle(this._curveSeries, value, this.LineColor); this.Update(IndicatorUpdateFlags.Appearance); });
                }
            }
        }
        /// <summary>
        /// Indicator is clipped outside the segment it belongs to.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get
            {
                return _limitToStack;
            }
            set
            {
                _limitToStack = value;
                // The clipping flag is applied to the curve and to the label's out-of-bounds
                // visibility, so the two stay consistent.
                if (_curveSeries != null)
                {
                    ApplyIfConstructed(() => { _curveSeries.LimitYToStackSegment = _limitToStack; _label.SetVisibilityOfYOutofBoundsValue(_limitToStack); this.Update(IndicatorUpdateFlags.Appearance); });
                }
            }
        }

        /// <summary>
        /// Backing fields keep values set before attachment; AddSeries reads them through the
        /// properties when it builds the series.
        /// </summary>
        internal Color _lineColor = Definitions.AppearanceSettings.IndicatorBlue;
        internal double _lineWidth = 2.0;
        internal bool _limitToStack = true;
        /// <summary>
        /// Coppock Curve constructor.
        /// </summary>
        public CoppockCurve() : base(null, null)
        {
            base.Title = "Coppock Curve";
            // The series does not exist yet at this point, so the setter only stores the color in
            // _lineColor.
            this.LineColor = Definitions.AppearanceSettings.IndicatorBlue;
        }
        /// <summary>
        /// Builds the line series and value label against _xAxis and _segmentYAxis, so _xAxis must
        /// already be assigned, as AttachToChart does before calling this.
        /// </summary>
        void AddSeries()
        {
            _curveSeries = new PointLineSeries(_view, _xAxis, _segmentYAxis);
            _curveSeries.LineStyle.Width = this.LineWidth;
            _curveSeries.Title.Text = Title;
            _curveSeries.Tag = this;
            _view.PointLineSeries.Add(_curveSeries);
            
            _curveSeries.LimitYToStackSegment = LimitYToStackSegment;

            ChartRoutines.UpdateLineAndPointStyle(_curveSeries, this.LineWidth, this.LineColor);

            // Starting range of 0 to 100; AddIndicatorData later refits the axis to the data
            // through FitSegmentYAxis.
            _segmentYAxis.SetRange(0, 100);
            _segmentYAxis.Title.Text = base.Title;

            _label = new ValueLabel(base._owner, _xAxis, _segmentYAxis);
            _label.SetValueLabelColor(LineColor);
            _label.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            base._owner._indicatorPanes.Add(_label);

            // Set only after the series and label both exist; the appearance setters route their
            // chart changes through ApplyIfConstructed.
            this._objectsConstructed = true;
        }

        internal override void AttachToChart(TradingChart owner)
        {
            // The base call comes first because it supplies _owner, which the next line reads.
            base.AttachToChart(owner);
            _xAxis = base._owner._xAxis;
            AddSeries();
        }

        internal override void RemoveIndicator()
        {
            // Removes the series from the view before disposing it, then disposes the label; the
            // base cleanup runs last.
            _view.PointLineSeries.Remove(_curveSeries);
            _curveSeries.Dispose();
            _label.Dispose();

            base.RemoveIndicator();
        }

        internal override string GetCursorTitle(SeriesBaseXY src)
        {
            return Title;
        }

        /// <summary>
        /// Reports _coppockOffset, the count of leading bars this indicator leaves without a value.
        /// </summary>
        internal override int GetBufferSize(SeriesBaseXY src = null)
        {
            return _coppockOffset;
        }

        /// <summary>
        /// Returns the calculated values of Coppock Curve. If Coppock Curve has not been calculated, an empty array is returned.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            // Returns a one-element array, so 0 is the only valid source index for an indicator
            // that reads from this one.
            return new double[][] { _curveSeries.GetYValues() };
        }

        internal double[] Calculate(double[] dataValues)
        {
            // Taken from the passed array before any substitution, so _coppockOffset is measured
            // against the caller's bar count, not against the series actually used.
            int rawDataCount = dataValues.Length;

            // Reset on every run; it is non-zero only when the input comes from another indicator,
            // whose own offset is then inherited.
            _offset = 0;
            if (_sourceIndicator != null)
            {
                double[][] indVal = _sourceIndicator.GetIndicatorValues();
                // An out-of-range source index falls back to 0 instead of failing. For example,
                // index 2 against a one-series indicator reads series 0.
                if (_sourceIndex < 0 || (_sourceIndex + 1) > indVal.Length)
                {
                    _sourceIndex = 0;
                }
                dataValues = indVal[_sourceIndex];
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField != null)
            {
                OhlcData[] data = _owner.GetCurrentData();
                switch (_sourceField)
                {
                    case OhlcField.Open:
                        dataValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(data);
                        break;
                    case OhlcField.High:
                        dataValues = OhlcDataRoutines.GetHighValuesFromOhlcData(data);
                        break;
                    case OhlcField.Low:
                        dataValues = OhlcDataRoutines.GetLowValuesFromOhlcData(data);
                        break;
                    case OhlcField.Close:
                        dataValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(data);
                        break;
                    case OhlcField.Volume:
                        dataValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data);
                        break;
                    case OhlcField.OpenInterest:
                        dataValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data);
                        break;
                }
            }

            double[] retval;
            retval = TechnicalAnalysisRoutines.CalculateCoppockCurve(dataValues, PeriodCountROCLong, PeriodCountROCShort, PeriodCountWMA);
            if (retval != null)
            {
                // Example: 100 bars in and 76 values out give an offset of 24, so the first value
                // belongs to bar 24.
                _coppockOffset = rawDataCount - retval.Length;
            }
            else
            {
                // A null result sets the offset to 0 and is returned unchanged; AddIndicatorData
                // treats null values as no data.
                _coppockOffset = 0;
            }
            return retval;
        }

        internal void AddIndicatorData(double[] timeValues, double[] coppockCurveValues)
        {
            // The series is cleared first so that a recalculation replaces the old points instead
            // of appending to them.
            _curveSeries.Clear();
            if (timeValues != null && coppockCurveValues != null)
            {
                // Each value takes the time value of its bar, the calculation offset plus any
                // offset taken from the source indicator further on.
                double[] timeWithOffset = new double[coppockCurveValues.Length];
                for (int i = 0; i < coppockCurveValues.Length; i++)
                {
                    // Example: with _coppockOffset 24 and an inherited _offset of 10, value 0
                    // takes timeValues[34]; timeValues must reach the index used for the last
                    // value.
                    timeWithOffset[i] = timeValues[i + _coppockOffset + _offset];
                }
                _curveSeries.AddPoints(timeWithOffset, coppockCurveValues, false);
                // The label follows the most recent curve value.
                _label.SetValueLabelPositionAndText(coppockCurveValues[coppockCurveValues.Length - 1]);
            }
            else
            {
                // With no data, Double.MaxValue is passed as the label value.
                _label.SetValueLabelPositionAndText(Double.MaxValue);
            }
            // Every indicator on the owner is told that this one changed, so those using it as a
            // source can recompute from the new values.
            foreach (Indicator indicator in _owner.Indicators)
            {
                indicator.OnSourceUpdated(this);
            }
            // Unlike the fixed 0 to 100 range set in AddSeries, the Y axis is refitted to the data
            // after every plot.
            FitSegmentYAxis();
        }

        internal override void ApplyValueLabelStyle(ValueLabelType type)
        {
            // Forwards the chosen style to this indicator's only value label.
            _label.SetValueLabelType(type);
        }

    }
}
#pragma warning restore 1591

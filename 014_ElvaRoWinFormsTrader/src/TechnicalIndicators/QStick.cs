/*
 * Computes the QStick indicator from open values and a second series, then draws it in a chart
 * segment. CalculateValues keeps closeValues unless a source indicator or an OHLC field supplies
 * the second series. It passes both series with PeriodCount and MovingAverageType to
 * TechnicalAnalysisRoutines.CalculateQStick and stores the length shortfall in _resultOffset.
 * ShowValues looks up each result's X in xValues from that shortfall plus the inherited _offset,
 * sets the label to the last value, notifies the owner's indicators and refits the Y axis. After
 * attachment, changing PeriodCount or MovingAverageType asks for a data update, and the style
 * properties ask for an appearance update.
 */
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// QStick line drawn in its own segment with a last-value label. The chart objects exist only
    /// between AttachToChart and RemoveIndicator, and setters skip the chart work while _qstickSeries is null.
    /// </summary>
    public class QStick : SegmentIndicator
    {
        internal PointLineSeries _qstickSeries;

        internal AxisX _axisX;

        internal ValueLabel _valueLabel;

        /// <summary>
        /// How many leading bars have no result, computed as the close series length minus the
        /// result length; GetBufferSize returns it and ShowValues indexes xValues with it.
        /// </summary>
        internal int _resultOffset;

        private const MovingAverageType DefaultMovingAverageType = MovingAverageType.SimpleMovingAverage;

        private const string ShortTitle = "QStick";

        /// <summary>
        /// Default period of 14; the PeriodCount setter keeps it at 1 or more.
        /// </summary>
        internal int _periodCount = 14;

        internal MovingAverageType _movingAverageType = MovingAverageType.SimpleMovingAverage;

        internal Color _lineColor = Definitions.AppearanceSettings.IndicatorPale;

        internal double _lineWidth = 2.0;

        internal bool _limitYToStackSegment = true;

        public QStick()
            : base(null, null)
        {
            // _qstickSeries is still null here, so the LineColor setter only stores the field.
            base.Title = xwjxh.xbuyj(11642);
            LineColor = Definitions.AppearanceSettings.IndicatorPale;
        }

        private void CreateChartObjects()
        {
            _qstickSeries = new PointLineSeries(base._view, _axisX, _segmentYAxis);
            _qstickSeries.LineStyle.Width = LineWidth;
            _qstickSeries.Title.Text = Title;
            _qstickSeries.Tag = this;
            // The series is added to the view here and removed from it in RemoveIndicator before
            // Dispose.
            base._view.PointLineSeries.Add(_qstickSeries);
            _qstickSeries.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(_qstickSeries, LineWidth, LineColor);
            // Initial Y range of 0 to 100 for the segment axis _segmentYAxis, which the series and the
            // label share.
            _segmentYAxis.SetRange(0.0, 100.0);
            _segmentYAxis.Title.Text = Title;
            _valueLabel = new ValueLabel(base._owner, _axisX, _segmentYAxis);
            _valueLabel.SetValueLabelColor(LineColor);
            _valueLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            base._owner._indicatorPanes.Add(_valueLabel);
            // Set only after the series, axis settings and label are all in place.
            base._objectsConstructed = true;
        }

        internal override void AttachToChart(TradingChart chart)
        {
            base.AttachToChart(chart);
            // _owner is only usable after base.AttachToChart, and CreateChartObjects needs _axisX, so this
            // order is required.
            _axisX = base._owner._xAxis;
            CreateChartObjects();
        }

        internal override void RemoveIndicator()
        {
            // The series leaves the view's collection before it is disposed, and
            // base.RemoveIndicator runs after this class's objects are released.
            base._view.PointLineSeries.Remove(_qstickSeries);
            _qstickSeries.Dispose();
            _valueLabel.Dispose();
            base.RemoveIndicator();
        }

        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            return Title;
        }

        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            // Gives the number of leading bars without a value, the count CalculateValues stored.
            return _resultOffset;
        }

        public override double[][] GetIndicatorValues()
        {
            // One array holding the series' current Y values; valid only while the series exists,
            // between AttachToChart and RemoveIndicator.
            return new double[1][]
            {
            _qstickSeries.GetYValues()
            };
        }

        internal double[] CalculateValues(double[] openValues, double[] closeValues)
        {
            double[] array = closeValues;
            // num comes from closeValues even when array is replaced later, so _resultOffset is
            // measured against the close series length.
            int num = array.Length;
            base._offset = 0;
            if (base._sourceIndicator != null)
            {
                double[][] indicatorValues = base._sourceIndicator.GetIndicatorValues();
                // An out-of-range index resets to 0: with three arrays, index 3 fails because 3 +
                // 1 > 3, and -1 fails the first test.
                if (base._sourceIndex < 0 || base._sourceIndex + 1 > indicatorValues.Length)
                {
                    base._sourceIndex = 0;
                }
                array = indicatorValues[base._sourceIndex];
                // Inherits the source indicator's shift, which ShowValues adds when picking X
                // positions.
                base._offset = base._sourceIndicator._offset;
            }
            else if (base._sourceField.HasValue)
            {
                OhlcData[] currentData = base._owner.GetCurrentData();
                switch (base._sourceField.Value)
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
            // openValues is passed unchanged on every path; only the second series follows the
            // source choice.
            double[] result = TechnicalAnalysisRoutines.CalculateQStick(openValues, array, PeriodCount, MovingAverageType);
            if (result != null)
            {
                // With 100 closes and 87 results, _resultOffset is 13.
                _resultOffset = num - result.Length;
            }
            else
            {
                // A null result means no shift.
                _resultOffset = 0;
            }
            return result;
        }

        /// <summary>
        /// Each result's X is that of the bar _resultOffset plus the inherited _offset further on. xValues must
        /// hold that many more entries than yValues.
        /// </summary>
        internal void ShowValues(double[] xValues, double[] yValues)
        {
            // Old points go first, so null input leaves the series empty.
            _qstickSeries.Clear();
            if (xValues != null && yValues != null)
            {
                double[] array = new double[yValues.Length];
                for (int i = 0; i < yValues.Length; i++)
                {
                    // With _resultOffset 13 and _offset 0, yValues[0] is placed at the X of
                    // xValues[13].
                    array[i] = xValues[i + _resultOffset + base._offset];
                }
                _qstickSeries.AddPoints(array, yValues, false);
                // A non-null yValues must hold at least one value, since its last entry sets the
                // label.
                _valueLabel.SetValueLabelPositionAndText(yValues[yValues.Length - 1]);
            }
            else
            {
                // double.MaxValue is sent to the label in place of a reading when either array is
                // null.
                _valueLabel.SetValueLabelPositionAndText(double.MaxValue);
            }
            // Each indicator on the owner, this one included, gets OnSourceUpdated with this
            // instance after the new points are in the series.
            foreach (Indicator indicator in base._owner.Indicators)
            {
                indicator.OnSourceUpdated(this);
            }
            // Refitting after plotting replaces the 0 to 100 range set when the chart objects were
            // created.
            FitSegmentYAxis();
        }

        internal override void ApplyValueLabelStyle(ValueLabelType labelType)
        {
            _valueLabel.SetValueLabelType(labelType);
        }

        [Description("The number of time periods in the QStick calculations, set to 14 periods by default.")]
        [DefaultValue(typeof(int), "14")]
        public int PeriodCount
        {
            get
            {
                return _periodCount;
            }
            set
            {
                // Values below 1 are raised to 1, so 0 or -5 are stored as 1.
                if (value < 1)
                {
                    value = 1;
                }
                _periodCount = value;
                if (_qstickSeries != null)
                {
                    // A new period needs a recalculation, so this requests a data update directly
                    // instead of going through ApplyIfConstructed.
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        [Description("Gets or sets which moving average is used during QStick calculations.")]
        [DefaultValue(MovingAverageType.SimpleMovingAverage)]
        public MovingAverageType MovingAverageType
        {
            get
            {
                return _movingAverageType;
            }
            set
            {
                _movingAverageType = value;
                if (_qstickSeries != null)
                {
                    // A new average type also needs recalculation, so it requests a data update
                    // once attached.
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        [Description("Gets or sets the color of the QStick line.")]
        public Color LineColor
        {
            get
            {
                return _lineColor;
            }
            set
            {
                _lineColor = value;
                if (_qstickSeries != null)
                {
                    // Runs the style change through ApplyIfConstructed using the captured value; nothing is
                    // done before the chart objects exist.
                    ApplyIfConstructed(delegate
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_qstickSeries, LineWidth, value);
                        _valueLabel.SetValueLabelColor(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        [Description("Gets or sets the width of the QStick line.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get
            {
                return _lineWidth;
            }
            set
            {
                // The width is stored first, then the series is restyled with the captured width
                // and the current color.
                _lineWidth = value;
                if (_qstickSeries != null)
                {
                    ApplyIfConstructed(delegate
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_qstickSeries, value, LineColor);
                        Update(IndicatorUpdateFlags.Appearance);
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
                return _limitYToStackSegment;
            }
            set
            {
                _limitYToStackSegment = value;
                if (_qstickSeries != null)
                {
                    // One flag drives both the series clipping and the label's out-of-bounds
                    // visibility, keeping them in step.
                    ApplyIfConstructed(delegate
                    {
                        _qstickSeries.LimitYToStackSegment = value;
                        _valueLabel.SetVisibilityOfYOutofBoundsValue(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
    }
}

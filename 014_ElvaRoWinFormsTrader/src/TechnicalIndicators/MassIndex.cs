/*
 * Draws a Mass Index as one point-line series in its own chart segment, with a value label at the
 * latest value. AttachToChart must run first: it takes the chart's date axis and builds the series
 * and label. CalculateMassIndex picks the input, runs the calculation and records how many leading
 * inputs got no value. SetIndicatorValues uses that count and the source offset to pick a date for
 * each value, then notifies the chart's indicators and refits the Y axis. The property setters
 * store their value and, once the series exists, reapply it to the series and label.
 */
using System.ComponentModel;
using System.Drawing;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    public class MassIndex : SegmentIndicator
    {
        /// <summary>
        /// Created in CreateObjects; the property setters check it for null to tell whether the
        /// chart objects exist yet.
        /// </summary>
        internal PointLineSeries _pointLine;
        internal AxisX _dateAxis;
        internal ValueLabel _valueLabel;
        /// <summary>
        /// Leading inputs with no Mass Index value, as measured in CalculateMassIndex; it is also
        /// returned as the buffer size.
        /// </summary>
        internal int _calculationOffset;

        internal int _periodCount = 14;
        internal Color _lineColor = Definitions.AppearanceSettings.IndicatorBlue;
        internal double _lineWidth = 2;
        internal bool _limitYToStackSegment = true;

        private const string INDICATOR_TITLE = "Mass Index";

        public MassIndex() : base(null, null)
        {
            Title = Localization.Strings.MassIndex;
            LineColor = Definitions.AppearanceSettings.IndicatorBlue;
        }

        #region Methods
        #region Overrides
        private void CreateObjects()
        {
            _pointLine = new PointLineSeries(_view, _dateAxis, _segmentYAxis);
            _pointLine.LineStyle.Width = LineWidth;
            _pointLine.Title.Text = Title;
            _pointLine.Tag = this;
            _view.PointLineSeries.Add(_pointLine);
            _pointLine.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(_pointLine, LineWidth, LineColor);
            // Starts the segment at 0 to 100; SetIndicatorValues later refits the axis to the
            // data.
            _segmentYAxis.SetRange(0, 100);
            _segmentYAxis.Title.Text = Title;
            _valueLabel = new ValueLabel(_owner, _dateAxis, _segmentYAxis);
            _valueLabel.SetValueLabelColor(LineColor);
            _valueLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_valueLabel);
            _objectsConstructed = true;
        }

        internal override void AttachToChart(TradingChart chart)
        {
            base.AttachToChart(chart);
            _dateAxis = _owner._xAxis;
            CreateObjects();
        }

        internal override void RemoveIndicator()
        {
            _view.PointLineSeries.Remove(_pointLine);
            _pointLine.Dispose();
            _valueLabel.Dispose();
            base.RemoveIndicator();
        }

        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            return Title;
        }

        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            return _calculationOffset;
        }

        public override double[][] GetIndicatorValues()
        {
            // Values are read back from the drawn series, so they reflect the last
            // SetIndicatorValues call and are empty after a null input cleared the series.
            return new double[][] { _pointLine.GetYValues() };
        }
        #endregion

        #region Private methods
        internal double[] CalculateMassIndex(double[] dates, double[] ohlc, int periodCount)
        {
            var sourceValues = dates;
            // valueCount comes from the dates, before a source series or an OHLC field may replace
            // them, so the offset is always measured against the date count.
            var valueCount = sourceValues.Length;
            _offset = 0;

            if(_sourceIndicator != null)
            {
                var indicatorValues = _sourceIndicator.GetIndicatorValues();
                // An out-of-range source index falls back to the first series. For example, with
                // one series and _sourceIndex 1, 1 + 1 > 1, so index 0 is used.
                if(_sourceIndex < 0 || _sourceIndex + 1 > indicatorValues.Length)
                    _sourceIndex = 0;
                sourceValues = indicatorValues[_sourceIndex];
                // Takes over the source indicator's own offset, so SetIndicatorValues skips both
                // counts when picking dates.
                _offset = _sourceIndicator._offset;
            }
            else if(_sourceField != null)
            {
                var ohlcValues = _owner.GetCurrentData();
                switch(_sourceField)
                {
                    case OhlcField.Open:
                        sourceValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcValues);
                        break;
                    case OhlcField.High:
                        sourceValues = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcValues);
                        break;
                    case OhlcField.Low:
                        sourceValues = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcValues);
                        break;
                    case OhlcField.Close:
                        sourceValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcValues);
                        break;
                    case OhlcField.Volume:
                        sourceValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcValues);
                        break;
                    case OhlcField.OpenInterest:
                        sourceValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcValues);
                        break;
                }
            }

            // ohlc and periodCount are passed through unchanged, and only the input series depends
            // on the source settings above.
            var calculatedMassIndexValues = TechnicalAnalysisRoutines.CalculateMassIndex(sourceValues, ohlc, periodCount);

            // Example: 100 dates and 75 results give _calculationOffset 25; a null result gives 0.
            if(calculatedMassIndexValues != null)
                _calculationOffset = valueCount - calculatedMassIndexValues.Length;
            else
                _calculationOffset = 0;
            return calculatedMassIndexValues;
        }

        internal void SetIndicatorValues(double[] sourceDates, double[] indicatorValue)
        {
            // The series is cleared first, so null input leaves an empty line.
            _pointLine.Clear();
            if(sourceDates != null && indicatorValue != null)
            {
                var chartDates = new double[indicatorValue.Length];
                // Reads indicatorValue.Length dates from both offsets on; an
                // empty indicatorValue would fail when the last value is read.
                for(var i = 0; i < indicatorValue.Length; i++)
                    chartDates[i] = sourceDates[i + _calculationOffset + _offset];
                // Example: with _calculationOffset 25 and _offset 0, the first value is placed at
                // sourceDates[25] and the last of 75 values at sourceDates[99].
                _pointLine.AddPoints(chartDates, indicatorValue, false);
                _valueLabel.SetValueLabelPositionAndText(indicatorValue[indicatorValue.Length - 1]);
            }
            else
                _valueLabel.SetValueLabelPositionAndText(double.MaxValue);
            // Indicators on the chart are told only after the series holds the new points.
            foreach(var indicator in _owner.Indicators)
                indicator.OnSourceUpdated(this);
            FitSegmentYAxis();
        }

        internal override void ApplyValueLabelStyle(ValueLabelType valueLabelType)
        {
            _valueLabel.SetValueLabelType(valueLabelType);
        }
        #endregion

        #region Properties
        [Description("The number of time periods in the Mass Index calculation, set to 25 periods by default.")]
        [DefaultValue(typeof(int), "25")]
        public int PeriodCount
        {
            get { return _periodCount; }
            set
            {
                // Values below 1 are raised to 1, so 0 or -5 becomes 1. A data update follows only
                // once the series exists; before that, only the field is stored.
                if(value < 1)
                    value = 1;
                _periodCount = value;
                if(_pointLine != null)
                    Update(IndicatorUpdateFlags.Data);
            }
        }

        [Description("Gets or sets the color of the Mass Index line.")]
        public Color LineColor
        {
            get { return _lineColor; }
            set
            {
                _lineColor = value;
                // Before CreateObjects runs, only the field is stored; CreateObjects then applies
                // it to the line and the label.
                if(_pointLine != null)
                    ApplyIfConstructed(() => // To avoid cross thread invokes
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_pointLine, LineWidth, _lineColor);
                        // The label colour follows the line colour.
                        _valueLabel.SetValueLabelColor(_lineColor);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
            }
        }

        [Description("Gets or sets the width of the Mass Index line.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get { return _lineWidth; }
            set
            {
                _lineWidth = value;
                if(_pointLine != null)
                    ApplyIfConstructed(() => // To avoid cross thread invokes
                    {
                        // Uses the new width with the current colour, just as LineColor uses the
                        // current width.
                        ChartRoutines.UpdateLineAndPointStyle(_pointLine, value, LineColor);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
            }
        }

        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return _limitYToStackSegment; }
            set
            {
                _limitYToStackSegment = value;
                // Before CreateObjects runs, only the flag is stored; CreateObjects copies it into
                // the series and the label.
                if(_pointLine != null)
                    ApplyIfConstructed(() =>
                    {
                        _pointLine.LimitYToStackSegment = value;
                        _valueLabel.SetVisibilityOfYOutofBoundsValue(_limitYToStackSegment);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
            }
        }
        #endregion
        #endregion
    }
}

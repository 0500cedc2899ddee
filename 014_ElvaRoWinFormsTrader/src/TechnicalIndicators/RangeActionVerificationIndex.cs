/*
 * Computes the Range Action Verification Index from one input series and draws it as a single
 * line, with a value label, in its own chart segment. AttachToChart takes the owner's X axis and
 * creates the line and label, and RemoveIndicator disposes them. CalculateValuesFromHighLowClose
 * chooses the input, passes the short and long periods and moving-average types to
 * TechnicalAnalysisRoutines, records _dataStartOffset and returns the result. The caller then
 * hands that result to ShowIndicatorData, which places each value on a date. Changing a period or
 * an average type triggers a data update, while changing color, width or clipping triggers an
 * appearance update.
 */
using System;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    public class RangeActionVerificationIndex : SegmentIndicator
    {
        #region Fields

        #region Indicator specific

        private const MovingAverageType _defaultMA = MovingAverageType.SimpleMovingAverage;
        private const MovingAverageType _defaultMALong = MovingAverageType.SimpleMovingAverage;
        /// <summary>
        /// Both periods default to 7 and 65, and both averages to the simple moving average. The
        /// setters only keep each period at 1 or more; nothing ties the short period to the long
        /// one.
        /// </summary>
        internal int _periodCountShort = 7;
        internal int _periodCountLong = 65;
        internal MovingAverageType _maShort = _defaultMALong;
        internal MovingAverageType _maLong = _defaultMALong;
        internal System.Drawing.Color _lineColor = Definitions.AppearanceSettings.IndicatorGreen;

        #endregion

        #region Common

        /// <summary>
        /// Created on attachment. The setters test it for null to tell whether the chart objects
        /// exist yet.
        /// </summary>
        internal PointLineSeries _lineSeries;
        internal Charting.Axes.AxisX _xAxisTimeBased;
        internal ValueLabel _seriesTextMarker;
        /// <summary>
        /// Count of leading input points that got no RAVI value; set by
        /// CalculateValuesFromHighLowClose.
        /// </summary>
        internal int _dataStartOffset;
        private const string _defaultTitle = "RAVI";
        internal double _lineWidth = 2;
        internal bool _limitYToStackSegment = true;

        #endregion

        #endregion

        /// <summary>
        /// The series is still null here, so setting LineColor only stores the color.
        /// </summary>
        public RangeActionVerificationIndex()
        : base(null, null)
        {
            this.Title = "Range Action Verification Index";

            LineColor = Definitions.AppearanceSettings.IndicatorGreen;
        }

        #region Create and destroy

        /// <summary>
        /// The single series and the segment axis both take the indicator title.
        /// </summary>
        private void CreateMainIndicatorObjects()
        {
            _lineSeries = new PointLineSeries(_view, _xAxisTimeBased, _segmentYAxis);
            _lineSeries.LineStyle.Width = _lineWidth;
            _lineSeries.Title.Text = this.Title;
            _lineSeries.Tag = this;
            this._view.PointLineSeries.Add(_lineSeries);

            _lineSeries.LimitYToStackSegment = this.LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(_lineSeries, _lineWidth, this.LineColor);

            // Starts the axis at 0 to 100; FitSegmentYAxis adjusts it after data arrives.
            _segmentYAxis.SetRange(0, 100);

            _segmentYAxis.Title.Text = this.Title;

            _seriesTextMarker = new ValueLabel(_owner, _xAxisTimeBased, _segmentYAxis);
            _seriesTextMarker.SetValueLabelColor(this.LineColor);
            _seriesTextMarker.SetVisibilityOfYOutofBoundsValue(this.LimitYToStackSegment);
            _owner._indicatorPanes.Add(_seriesTextMarker);

            _objectsConstructed = true;
        }

        /// <summary>
        /// _xAxisTimeBased must be set before CreateMainIndicatorObjects uses it.
        /// </summary>
        internal override void AttachToChart(TradingChart owner)
        {
            base.AttachToChart(owner);
            _xAxisTimeBased = _owner._xAxis;
            CreateMainIndicatorObjects();
        }

        /// <summary>
        /// The series is removed from the view before it is disposed, and the base cleanup runs
        /// last.
        /// </summary>
        internal override void RemoveIndicator()
        {
            this._view.PointLineSeries.Remove(_lineSeries);
            _lineSeries.Dispose();

            _seriesTextMarker.Dispose();

            base.RemoveIndicator();
        }
        #endregion

        #region Property access

        /// <summary>
        /// Gets the title of the given series.
        /// </summary>
        /// <param name="series">Series (Not used)</param>
        /// <returns>Returns the indicator title.</returns>
        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            // There is only one line, so every series gets the indicator title.
            return this.Title;
        }

        /// <summary>
        /// Gets the current number of points.
        /// </summary>
        /// <param name="series">Series (Not used)</param>
        /// <returns>Returns the number of loaded points.</returns>
        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            // Returns _dataStartOffset, the count of leading inputs that got no value, which is
            // not the number of loaded points.
            return _dataStartOffset;
        }

        #endregion

        #region Indicator specific

        public override double[][] GetIndicatorValues()
        {
            // A single array at index 0; an indicator using this as its source is sent back to
            // index 0 for any other index.
            return new double[][] { _lineSeries.GetYValues() };
        }

        /// <summary>
        /// Input order is a source indicator's output first, then an OHLC field, and otherwise
        /// arrayOpen. dataLength comes from arrayOpen before any replacement, and the returned
        /// array may be null.
        /// </summary>
        internal double[] CalculateValuesFromHighLowClose(double[] arrayOpen)
        {
            var dataSource = arrayOpen;
            int dataLength = dataSource.Length;
            _offset = 0;
            if (_sourceIndicator != null)
            {
                var otherIndicatorData = _sourceIndicator.GetIndicatorValues();

                // An index beyond the source's arrays, or a negative one, falls back to 0.
                if (_sourceIndex < 0 || _sourceIndex + 1 > otherIndicatorData.Length)
                {
                    _sourceIndex = 0;
                }

                dataSource = otherIndicatorData[_sourceIndex];
                // Keeps the source indicator's date shift so that the points align with the
                // source's dates.
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField != null)
            {
                var data = _owner.GetCurrentData();
                switch (_sourceField)
                {
                    case OhlcField.Open:
                        dataSource = OhlcDataRoutines.GetOpenValuesFromOhlcData(data);
                        break;
                    case OhlcField.High:
                        dataSource = OhlcDataRoutines.GetHighValuesFromOhlcData(data);
                        break;
                    case OhlcField.Low:
                        dataSource = OhlcDataRoutines.GetLowValuesFromOhlcData(data);
                        break;
                    case OhlcField.Close:
                        dataSource = OhlcDataRoutines.GetCloseValuesFromOhlcData(data);
                        break;
                    case OhlcField.Volume:
                        dataSource = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data);
                        break;
                    case OhlcField.OpenInterest:
                        dataSource = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data);
                        break;
                }
            }

            // The short and long period and average settings are all read at the time of this
            // call.
            double[] rangeActionVerificationIndex = TechnicalAnalysisRoutines.CalculateRangeActionVerificationIndex(dataSource, _periodCountShort, _periodCountLong, _maShort, _maLong);

            if (rangeActionVerificationIndex != null)
            {
                // For example, 200 inputs and 136 results give an offset of 64.
                _dataStartOffset = dataLength - rangeActionVerificationIndex.Length;
            }
            else
            {
                // With a null result the offset drops to 0, and the caller's ShowIndicatorData
                // then takes the no-data branch.
                _dataStartOffset = 0;
            }
            return rangeActionVerificationIndex;
        }

        internal void ShowIndicatorData(double[] arrayDates, double[] arrayData)
        {
            // The old line is cleared first, so a null result leaves it empty.
            _lineSeries.Clear();

            if (arrayDates != null && arrayData != null)
            {
                var xValues = new double[arrayData.Length];
                for (int i = 0; i < arrayData.Length; i++)
                {
                    // Each value is placed at the date of its last input point, taken further on by
                    // the offset of the source indicator.
                    xValues[i] = arrayDates[i + _dataStartOffset + _offset];
                }
                _lineSeries.AddPoints(xValues, arrayData, false);
                // The label shows the last, most recent value of the line.
                _seriesTextMarker.SetValueLabelPositionAndText(arrayData[arrayData.Length - 1]);
            }
            else
            {
                // With no data the label receives Double.MaxValue.
                _seriesTextMarker.SetValueLabelPositionAndText(Double.MaxValue);
            }

            // Every indicator of the owner is notified after the new points are in place.
            foreach (var indicator in _owner.Indicators)
            {
                indicator.OnSourceUpdated(this);
            }
            // The axis is fitted last, after the line holds its new values.
            FitSegmentYAxis();
        }

        internal override void ApplyValueLabelStyle(ValueLabelType valueLabelType)
        {
            _seriesTextMarker.SetValueLabelType(valueLabelType);
        }

        /// <summary>
        /// Gets or sets the shorter period count used in the calculation.
        /// </summary>
        [System.ComponentModel.Description("The number of time periods for the shorter moving average, set to 7 periods by default.")]
        [System.ComponentModel.DefaultValue(typeof(int), "7")]
        public int PeriodCountShort
        {
            get { return _periodCountShort; }
            set
            {
                // Clamped, so 0 becomes 1; a data update follows only when the line exists.
                if (value < 1) value = 1;
                _periodCountShort = value;
                if (_lineSeries != null) Update(IndicatorUpdateFlags.Data);
            }
        }

        /// <summary>
        /// Gets or sets the longer period count used in the calculation.
        /// </summary>
        [System.ComponentModel.Description("The number of time periods for the longer moving average, set to 65 periods by default.")]
        [System.ComponentModel.DefaultValue(typeof(int), "65")]
        public int PeriodCountLong
        {
            get { return _periodCountLong; }
            set
            {
                // Clamped in the same way as the short period.
                if (value < 1) value = 1;
                _periodCountLong = value;
                if (_lineSeries != null) Update(IndicatorUpdateFlags.Data);
            }
        }

        [System.ComponentModel.Description("Gets or sets the average type of the shorter moving average.")]
        [System.ComponentModel.DefaultValue(typeof(MovingAverageType), "SimpleMovingAverage")]
        public MovingAverageType MovingAverageShort
        {
            get { return _maShort; }
            set
            {
                // A change of average type changes the values, so it triggers a data update rather
                // than an appearance update.
                _maShort = value;
                if (_lineSeries != null) Update(IndicatorUpdateFlags.Data);
            }
        }

        [System.ComponentModel.Description("Gets or sets the average type of the longer moving average.")]
        [System.ComponentModel.DefaultValue(typeof(MovingAverageType), "SimpleMovingAverage")]
        public MovingAverageType MovingAverageLong
        {
            get { return _maLong; }
            set
            {
                _maLong = value;
                if (_lineSeries != null) Update(IndicatorUpdateFlags.Data);
            }
        }

        /// <summary>
        /// Gets or sets the color of the indicator line in the RAVI indicator.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the color of the indicator line.")]
        public System.Drawing.Color LineColor
        {
            get { return _lineColor; }
            set
            {
                _lineColor = value;

                if (_lineSeries != null)
                {
                    // Recolors the line at the current width and its label, then requests an
                    // appearance update.
                    ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_lineSeries, this.LineWidth, value);

                        _seriesTextMarker.SetValueLabelColor(value);

                        this.Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        [System.ComponentModel.Description("Gets or sets the width of the indicator line.")]
        [System.ComponentModel.DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get { return _lineWidth; }
            set
            {
                _lineWidth = value;

                if (_lineSeries != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        // The width has no lower bound and is passed on as it is.
                        ChartRoutines.UpdateLineAndPointStyle(_lineSeries, value, this.LineColor);

                        this.Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the indicator is clipped to the segment it belongs to.
        /// </summary>
        [System.ComponentModel.Description("Indicator is clipped outside the segment it belongs to.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return _limitYToStackSegment; }
            set
            {
                _limitYToStackSegment = value;

                if (_lineSeries != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        // The line and its label change together, so the label follows the line's
                        // clipping.
                        _lineSeries.LimitYToStackSegment = value;
                        _seriesTextMarker.SetVisibilityOfYOutofBoundsValue(value);

                        this.Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        #endregion
    }
}

/*
 * Computes a rate-of-change line over a configurable number of periods and plots it in its own
 * chart segment with a value label. AttachToChart takes the owner chart's X axis and then builds
 * the series and the label. CalculateValues picks the input, which is another indicator's output,
 * an OHLC field, or the array passed in, and records how many leading points the result lacks.
 * SetValues uses that gap plus the source's offset to place each result on X, then notifies the
 * chart's indicators and refits the Y axis. Property setters store values at any time but touch
 * the chart only once the series exists.
 */
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;
using System.ComponentModel;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    public class RateOfChange : SegmentIndicator
    {
        #region Internal variables.

        /// <summary>
        /// Holds the plotted results. It stays null until AttachToChart, and every property setter
        /// tests it to decide whether to push a change to the chart.
        /// </summary>
        internal PointLineSeries _series;

        internal AxisX _axisX;

        internal ValueLabel _valueLabel;

        /// <summary>
        /// Count of leading input points that have no output value. CalculateValues sets it as
        /// input length minus output length, and SetValues and GetBufferSize both read it.
        /// </summary>
        internal int _indexOffset;

        #endregion Internal variables.

        #region Private fields.

        private const string ShortName = "ROC";

        internal int _periodCount = 9;
        internal System.Drawing.Color _lineColor = Definitions.AppearanceSettings.IndicatorCyan;
        internal double _lineWidth = 2;
        /// <summary>
        /// One flag drives two things: clipping of the series and the label's handling of values
        /// outside the segment.
        /// </summary>
        internal bool _limitYToStackSegment = true;

        #endregion Private fields.

        #region Constructor.

        /// <summary>
        /// The LineColor setter only stores the color here, because _series is still null at this
        /// point.
        /// </summary>
        public RateOfChange() : base(null, null)
        {
            Title = xwjxh.xbuyj(11480);
            LineColor = Definitions.AppearanceSettings.IndicatorCyan;
        }

        #endregion Constructor.

        #region Private methods.

        /// <summary>
        /// Builds the series and value label; runs only after AttachToChart has set _axisX from the owner
        /// chart, since both objects are created against that axis.
        /// </summary>
        private void _ctorCode()
        {
            //Main RateOfChange series.
            _series = new PointLineSeries(_view, _axisX, _segmentYAxis);
            _series.LineStyle.Width = LineWidth;
            _series.Title.Text = Title;
            _series.Tag = this;
            _view.PointLineSeries.Add(_series);
            _series.LimitYToStackSegment = LimitYToStackSegment;
            // The width and color are applied here, after the series has been added to the view.
            ChartRoutines.UpdateLineAndPointStyle(_series, LineWidth, LineColor);

            //Y-axis.
            _segmentYAxis.SetRange(0, 100);
            _segmentYAxis.Title.Text = Title;

            //Value label.
            _valueLabel = new ValueLabel(_owner, _axisX, _segmentYAxis);
            _valueLabel.SetValueLabelColor(LineColor);
            _valueLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);

            // Adding the label to the owner's _indicatorPanes makes it part of the chart's panes.
            // RemoveIndicator disposes it.
            _owner._indicatorPanes.Add(_valueLabel);

            // Set last, so it is true only after every object above has been created.
            _objectsConstructed = true;
        }

        #endregion Private methods.

        internal override void AttachToChart(TradingChart chart)
        {
            // The base call runs first, and _owner is read only after it.
            base.AttachToChart(chart);

            _axisX = _owner._xAxis;

            _ctorCode();
        }

        internal override void RemoveIndicator()
        {
            // Detaches the series from the view's collection before disposing it. The label built
            // in _ctorCode is disposed next, and the base cleanup runs last.
            _view.PointLineSeries.Remove(_series);
            ((ChartNode)_series).Dispose();

            _valueLabel.Dispose();

            base.RemoveIndicator();
        }

        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            return Title;
        }

        /// <summary>
        /// Reports the warm-up gap from the last CalculateValues call. For example, 100 inputs that
        /// give 91 outputs yield 9.
        /// </summary>
        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            return _indexOffset;
        }

        /// <summary>
        /// Returns a single array of the Y values currently plotted. An indicator built on this one
        /// therefore reads index 0 of whatever SetValues last added.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            return new double[][]
            {
                _series.GetYValues()
            };
        }

        internal double[] CalculateValues(double[] values, int periodCount)
        {
            // Length of the array passed in, captured before a source below may replace values.
            // The gap computed at the end is measured against this length.
            int number = values.Length;

            // Reset on every call, so a calculation without a source indicator adds no offset in
            // SetValues.
            _offset = 0;

            if (_sourceIndicator != null)
            {
                //When indicator is calculated based on another indicator. (Indicator on indicator.)
                double[][] sourceValues = _sourceIndicator.GetIndicatorValues();

                // An out-of-range index is reset to 0. For example, 3 becomes 0 when the source
                // returns a single array. The field itself is rewritten, so later calls also use
                // 0.
                if (_sourceIndex < 0 || _sourceIndex + 1 > sourceValues.Length)
                {
                    _sourceIndex = 0;
                }

                values = sourceValues[_sourceIndex];

                // Takes over the source's own offset, so chained results line up with the X
                // positions of the data beneath them.
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField != null)
            {
                //When indicator is calculated based on financial data.
                OhlcData[] currentData = _owner.GetCurrentData();

                // A field value with no case here leaves values as the array passed in.
                switch (_sourceField)
                {
                    case OhlcField.Open:
                        values = OhlcDataRoutines.GetOpenValuesFromOhlcData(currentData);
                        break;
                    case OhlcField.High:
                        values = OhlcDataRoutines.GetHighValuesFromOhlcData(currentData);
                        break;
                    case OhlcField.Low:
                        values = OhlcDataRoutines.GetLowValuesFromOhlcData(currentData);
                        break;
                    case OhlcField.Close:
                        values = OhlcDataRoutines.GetCloseValuesFromOhlcData(currentData);
                        break;
                    case OhlcField.Volume:
                        values = OhlcDataRoutines.GetVolumeValuesFromOhlcData(currentData);
                        break;
                    case OhlcField.OpenInterest:
                        values = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(currentData);
                        break;
                }
            }

            // Example: 100 input values and 91 outputs give _indexOffset 9. A null output sets the
            // gap to 0 and is returned as null.
            double[] output = TechnicalAnalysisRoutines.CalculateRateOfChange(values, periodCount);

            if (output != null)
            {
                _indexOffset = number - output.Length;
            }
            else
            {
                _indexOffset = 0;
            }

            return output;
        }

        internal void SetValues(double[] xValues, double[] yValues)
        {
            // Cleared first, so each call replaces the plotted points instead of appending to
            // them.
            _series.Clear();

            // xValues must hold at least yValues.Length + _indexOffset + _offset entries. The
            // label reads the last entry of yValues.
            if (xValues != null && yValues != null)
            {
                double[] array = new double[yValues.Length];

                for (int i = 0; i < yValues.Length; i++)
                {
                    // Each point takes the X this indicator's warm-up gap plus the
                    // source's offset further on. Example: value 0, _indexOffset 9 and _offset 25 plot at xValues[34].
                    array[i] = xValues[i + _indexOffset + _offset];
                }

                _series.AddPoints(array, yValues, false);

                _valueLabel.SetValueLabelPositionAndText(yValues[yValues.Length - 1]);
            }
            else
            {
                // With no data the label is given double.MaxValue instead of a computed value.
                _valueLabel.SetValueLabelPositionAndText(double.MaxValue);
            }

            // Every indicator on the chart, this one included, is told that this output changed.
            // Indicators built on it can then read the new values through GetIndicatorValues.
            foreach (Indicator item in _owner.Indicators)
            {
                item.OnSourceUpdated(this);
            }

            // Runs after the new points are in, so the Y axis fits the current data rather than
            // the 0 to 100 range set in _ctorCode.
            FitSegmentYAxis();
        }

        internal override void ApplyValueLabelStyle(ValueLabelType labelType)
        {
            _valueLabel.SetValueLabelType(labelType);
        }

        #region Public properties.

        [Description("The number of time periods in the Rate of Change calculations, set to 9 periods by default.")]
        [DefaultValue(typeof(int), "9")]
        public int PeriodCount
        {
            get
            {
                return _periodCount;
            }
            set
            {
                // Values below 1 are clamped. For example, 0 or -5 becomes 1.
                if (value < 1)
                {
                    value = 1;
                }

                _periodCount = value;

                // Before AttachToChart only the field changes and no update is requested.
                if (_series != null)
                {
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        [Description("Gets or sets the color of the Rate of Change line.")]
        public System.Drawing.Color LineColor
        {
            get
            {
                return _lineColor;
            }
            set
            {
                _lineColor = value;

                if (_series != null)
                {
                    // Style changes are queued through ApplyIfConstructed rather than applied in the setter,
                    // and only once the series exists.
                    ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_series, LineWidth, value);

                        _valueLabel.SetValueLabelColor(value);

                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        [Description("Gets or sets the width of the Rate of Change line.")]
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

                if (_series != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        // Uses the new width from value together with the current LineColor.
                        ChartRoutines.UpdateLineAndPointStyle(_series, value, LineColor);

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
                // Before the series exists only the field is stored; _ctorCode reads it when it
                // builds the series and label.
                if (_series != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        _series.LimitYToStackSegment = value;

                        _valueLabel.SetVisibilityOfYOutofBoundsValue(value);

                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        #endregion Public properties.
    }
}

/*
 * Computes a rate-of-change line from volume or another input and draws it in the indicator's own
 * chart segment. AttachToChart takes the owner's X axis, then buildIndicator creates the
 * point-line series, sets the segment Y axis to 0–100 and adds a value label to the owner's panes.
 * calculateIndicator picks its input from a source indicator's output, an OHLC field, or the array
 * passed in, and runs TechnicalAnalysisRoutines.CalculateVolumeRateOfChange. It records how many
 * leading points have no result in _indicatorOffset. assignIndicatorValues uses that offset
 * together with _offset to line up X values, so it must run after calculateIndicator. Property
 * setters store their value and, once the series exists, restyle it or request an update.
 */
using System.Drawing;
using System.ComponentModel;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// Class for Volume Rate of Change indicator.
    /// </summary>
    public class VolumeRateOfChange : SegmentIndicator
    {
        /// <summary>
        /// Created in buildIndicator and null until the indicator is attached; the property setters
        /// test it so they only touch the chart after construction.
        /// </summary>
        internal PointLineSeries _volumeRateOfChangeSeries;
        internal AxisX _xAxis;
        internal ValueLabel _valueLabelHelper;
        /// <summary>
        /// Count of leading source points that have no indicator value, set by calculateIndicator
        /// and returned by GetBufferSize. For example, 100 source points and 86 results give 14.
        /// </summary>
        internal int _indicatorOffset;

        private const string _defaultTitleText = "VROC";

        /// <summary>
        /// The PeriodCount setter clamps anything below 1 to 1, so the calculation never receives
        /// zero or a negative period.
        /// </summary>
        internal int _periodCount = 14;
        internal Color _lineColor = Definitions.AppearanceSettings.IndicatorCyan;
        internal double _lineWidth = 2;
        internal bool _limitYToStackSegment = true;

        /// <summary>
        /// Constructs a Volume Rate of Change indicator.
        /// </summary>
        public VolumeRateOfChange() : base(null, null)
        {
            this.Title = Localization.Strings.VolumeRateOfChange_Title;
            this._lineColor = Definitions.AppearanceSettings.IndicatorCyan;
        }

        /// <summary>
        /// Needs _view, _segmentYAxis, _owner and _xAxis, so it runs only after base.AttachToChart
        /// and after _xAxis is assigned.
        /// </summary>
        private void buildIndicator()
        {
            _volumeRateOfChangeSeries = new PointLineSeries(_view, _xAxis, _segmentYAxis);
            _volumeRateOfChangeSeries.LineStyle.Width = this.LineWidth;
            _volumeRateOfChangeSeries.Title.Text = this.Title;
            _volumeRateOfChangeSeries.Tag = this;
            _view.PointLineSeries.Add(_volumeRateOfChangeSeries);
            // The same clipping flag goes to both the series and the value label (below) so they
            // hide out-of-segment values consistently.
            _volumeRateOfChangeSeries.LimitYToStackSegment = this.LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(_volumeRateOfChangeSeries, this.LineWidth, this.LineColor);

            // Starting range only; assignIndicatorValues calls FitSegmentYAxis once data has been
            // drawn.
            _segmentYAxis.SetRange(0, 100);
            _segmentYAxis.Title.Text = this.Title;
            _valueLabelHelper = new ValueLabel(_owner, _xAxis, _segmentYAxis);
            _valueLabelHelper.SetValueLabelColor(this.LineColor);
            _valueLabelHelper.SetVisibilityOfYOutofBoundsValue(this.LimitYToStackSegment);
            // Once added to the owner's panes, the label is released again in RemoveIndicator.
            _owner._indicatorPanes.Add(_valueLabelHelper);

            _objectsConstructed = true;
        }

        internal override void AttachToChart(TradingChart owner)
        {
            base.AttachToChart(owner);
            this._xAxis = _owner._xAxis;
            buildIndicator();
        }

        internal override void RemoveIndicator()
        {
            // The series is taken out of the view before it is disposed, and base.RemoveIndicator
            // runs last, after this indicator's own objects are released.
            _view.PointLineSeries.Remove(_volumeRateOfChangeSeries);
            _volumeRateOfChangeSeries.Dispose();
            _valueLabelHelper.Dispose();
            base.RemoveIndicator();
        }

        internal override string GetCursorTitle(SeriesBaseXY ser)
        {
            return this.Title;
        }

        /// <summary>
        /// The series argument is ignored; the result is whatever offset the last
        /// calculateIndicator call produced, and 0 before any call.
        /// </summary>
        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            return _indicatorOffset;
        }

        /// <summary>
        /// Retrieves the location and amount of points in the elements within the array returned from GetIndicatorValues.
        /// </summary>
        /// <returns>Locations and amount of points in the indicator's elements.</returns>
        public override double[][] GetIndicatorValues()
        {
            // One element holding the series' Y values; a dependent indicator reading this with
            // _sourceIndex 0 gets this line.
            return new double[][] {
                _volumeRateOfChangeSeries.GetYValues()
            };
        }

        internal double[] calculateIndicator(double[] sourceData)
        {
            // The input defaults to the passed array. The length is taken from that array before
            // any replacement below, so _indicatorOffset is measured against the caller's data.
            double[] inputData = sourceData;
            int sourceDataLength = inputData.Length;

            // Reset on every calculation, so a removed source indicator leaves no stale shift.
            _offset = 0;

            if (_sourceIndicator != null)
            {
                double[][] indicatorValues = _sourceIndicator.GetIndicatorValues();
                // A negative or too-large index falls back to the first array; for example, index
                // 2 against a single-array result becomes 0.
                if (_sourceIndex < 0 || _sourceIndex + 1 > indicatorValues.Length)
                {
                    _sourceIndex = 0;
                }

                inputData = indicatorValues[_sourceIndex];

                // Inherits the source's own shift so that X alignment also skips the points the
                // source could not compute.
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField != null)
            {
                OhlcData[] data = _owner.GetCurrentData();

                // If the field matches none of these cases, inputData stays as the passed array.
                switch (this._sourceField)
                {
                    case OhlcField.Open:
                        inputData = OhlcDataRoutines.GetOpenValuesFromOhlcData(data);
                        break;
                    case OhlcField.High:
                        inputData = OhlcDataRoutines.GetHighValuesFromOhlcData(data);
                        break;
                    case OhlcField.Low:
                        inputData = OhlcDataRoutines.GetLowValuesFromOhlcData(data);
                        break;
                    case OhlcField.Close:
                        inputData = OhlcDataRoutines.GetCloseValuesFromOhlcData(data);
                        break;
                    case OhlcField.Volume:
                        inputData = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data);
                        break;
                    case OhlcField.OpenInterest:
                        inputData = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data);
                        break;
                }
            }

            // Calculate Volume Rate of Change values.
            double[] retVal = TechnicalAnalysisRoutines.CalculateVolumeRateOfChange(inputData, this.PeriodCount);

            // A null result sets the offset to 0 instead of leaving the previous value.
            if (retVal != null)
            {
                // Assign the offset
                _indicatorOffset = sourceDataLength - retVal.Length;
            }
            else
            {
                _indicatorOffset = 0;
            }

            return retVal;
        }

        internal void assignIndicatorValues(double[] xValues, double[] yValues)
        {
            // Cleared first, so recalculating replaces the old points instead of appending to
            // them.
            _volumeRateOfChangeSeries.Clear();

            if (xValues != null && yValues != null)
            {
                // X values are sliced to match the result. For example, with _indicatorOffset 14
                // and _offset 0, yValues[0] pairs with xValues[14]. xValues must therefore hold at
                // least yValues.Length plus both offsets.
                double[] indicatorXValues = new double[yValues.Length];

                // Take values with offset
                for (int i = 0; i < yValues.Length; i++)
                    indicatorXValues[i] = xValues[i + _indicatorOffset + _offset];

                _volumeRateOfChangeSeries.AddPoints(indicatorXValues, yValues, false);

                // The label shows the most recent indicator value.
                _valueLabelHelper.SetValueLabelPositionAndText(yValues[yValues.Length - 1]);
            }
            else
            {
                // Without data, double.MaxValue is passed in place of a real value.
                _valueLabelHelper.SetValueLabelPositionAndText(double.MaxValue);
            }

            // Update VROC value labels in other indicators, which may be drawing on VROC.
            for (int i = 0; i < _owner.Indicators.Count; i++)
                _owner.Indicators[i].OnSourceUpdated(this);

            // Runs after the new points and the dependent-indicator notifications, so the fit sees
            // the current data.
            FitSegmentYAxis();
        }

        internal override void ApplyValueLabelStyle(ValueLabelType type)
        {
            _valueLabelHelper.SetValueLabelType(type);
        }

        #region Public properties

        /// <summary>
        /// Gets or sets the number of time periods in the Volume Rate of Change calculations, set to 14 periods by default.
        /// </summary>
        [Description("The number of time periods in the Volume Rate of Change calculations, set to 14 periods by default."),
        DefaultValue(typeof(int), "14")]
        public int PeriodCount
        {
            get { return _periodCount; }
            set
            {
                // Clamp: 0 or -5 become 1.
                if (value < 1)
                    value = 1;

                // Before the series exists the period is only stored; afterwards a data update is
                // requested so the line is recalculated.
                _periodCount = value;

                // Update display
                if (_volumeRateOfChangeSeries != null)
                    Update(IndicatorUpdateFlags.Data);
            }
        }

        /// <summary>
        /// Gets or sets the color of the Volume Rate of Change line.
        /// </summary>
        [Description("Gets or sets the color of the Volume Rate of Change line.")]
        public Color LineColor
        {
            get { return _lineColor; }
            set
            {
                _lineColor = value;

                if (_volumeRateOfChangeSeries != null)
                {
                    // The lambda uses the new value for the colour and the current LineWidth, so
                    // width is preserved when only the colour changes.
                    ApplyIfConstructed(() =>
                        {
                            ChartRoutines.UpdateLineAndPointStyle(_volumeRateOfChangeSeries, this.LineWidth, value);

                            _valueLabelHelper.SetValueLabelColor(value);

                            Update(IndicatorUpdateFlags.Appearance);
                        });
                }
            }
        }

        /// <summary>
        /// Gets or sets the width of the Volume Rate of Change line.
        /// </summary>
        [Description("Gets or sets the width of the Volume Rate of Change line."),
        DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get { return _lineWidth; }
            set
            {
                _lineWidth = value;

                if (_volumeRateOfChangeSeries != null)
                {
                    ApplyIfConstructed(() =>
                        {
                            // Uses the new width with the current LineColor; the value label is
                            // not touched because only its colour is tied to the line.
                            ChartRoutines.UpdateLineAndPointStyle(_volumeRateOfChangeSeries, value, this.LineColor);

                            Update(IndicatorUpdateFlags.Appearance);
                        });
                }
            }
        }

        /// <summary>
        /// When enabled, the indicator is clipped outside of the segment it belongs to.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return _limitYToStackSegment; }
            set
            {
                _limitYToStackSegment = value;

                if (_volumeRateOfChangeSeries != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        // The series and value label get the same flag so clipping stays in sync,
                        // as in buildIndicator.
                        _volumeRateOfChangeSeries.LimitYToStackSegment = value;
                        _valueLabelHelper.SetVisibilityOfYOutofBoundsValue(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
        #endregion
    }
}

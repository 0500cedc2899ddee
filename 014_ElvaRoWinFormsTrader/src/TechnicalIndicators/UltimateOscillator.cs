namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    using Charting;
    using Charting.Axes;
    using Charting.SeriesXY;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using Routines;

    /// <summary>
    /// Technical indicator that determines price momentum.
    /// </summary>
    public class UltimateOscillator : SegmentIndicator
    {
        /// <summary>
        /// Series that draws the oscillator line; null until the indicator is attached, and the
        /// property setters test it to decide whether to refresh.
        /// </summary>
        internal PointLineSeries _lineSeries;

        internal AxisX _ohlcXAxis;

        internal ValueLabel _valueMarker;

        /// <summary>
        /// Number of leading source points that produce no oscillator value; used to shift plotted
        /// X values right so the line ends at the last bar.
        /// </summary>
        internal int _indexOffset;

        private const string DefaultTitle = "UO";
        /// <summary>
        /// Periods are never below 1: the property setters clamp smaller values up to 1.
        /// </summary>
        internal int _periodCountShort = 7;
        internal int _periodCountMid = 14;
        internal int _periodCountLong = 28;

        internal Color _lineColor = Definitions.AppearanceSettings.IndicatorRed;
        internal double _lineWidth = 2;
        internal bool _limitYToStackSegment = true;

        /// <summary>
        /// Initializes a new instance of the UltimateOscillator class.
        /// </summary>
        public UltimateOscillator() : base(null, null)
        {
            // Title is looked up at runtime rather than taken from DefaultTitle.
            Title = xwjxh.xbuyj(10306);
            LineColor = Definitions.AppearanceSettings.IndicatorRed;
        }

        /// <summary>
        /// Constructs series objects that make up this indicator.
        /// </summary>
        private void ConstructObjects()
        {
            // Must run after the base attach call, because the view, owner and Y axis come from
            // there and _ohlcXAxis is set just before.
            _lineSeries = new Charting.SeriesXY.PointLineSeries(_view, _ohlcXAxis, _segmentYAxis)
            {
                LineStyle = { Width = LineWidth },
                Title = { Text = Title },
                Tag = this
            };
            _view.PointLineSeries.Add(_lineSeries);
            _lineSeries.LimitYToStackSegment = LimitYToStackSegment;

            ChartRoutines.UpdateLineAndPointStyle(_lineSeries, LineWidth, LineColor);

            // The oscillator is bounded, so the Y axis is fixed to 0..100 instead of following the
            // data.
            _segmentYAxis.SetRange(0, 100);
            _segmentYAxis.Title.Text = Title;

            // The marker uses the same X and Y axes as the line so its last-value label lines up
            // with the line's end.
            _valueMarker = new ValueLabel(_owner, _ohlcXAxis, _segmentYAxis);
            _valueMarker.SetValueLabelColor(LineColor);
            _valueMarker.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_valueMarker);

            // Set last so the flag is only true once every object above exists.
            _objectsConstructed = true;
        }

        internal override void AttachToChart(TradingChart owner)
        {
            // Base attach runs first; it supplies _owner and _view used below.
            base.AttachToChart(owner);

            _ohlcXAxis = _owner._xAxis;
            ConstructObjects();
        }

        internal override void RemoveIndicator()
        {
            // Detach in reverse of construction: remove from the view before disposing, then
            // release the marker, then let the base clean up.
            _view.PointLineSeries.Remove(_lineSeries);
            _lineSeries.Dispose();
            _valueMarker.Dispose();

            base.RemoveIndicator();
        }

        internal override string GetCursorTitle(SeriesBaseXY ser)
        {
            // Every series of this indicator reports the indicator title.
            return Title;
        }

        internal override int GetBufferSize(SeriesBaseXY ser = null)
        {
            return _indexOffset;
        }

        /// <summary>
        /// Returns only Y values for the entire Ultimate Oscillator upon request.
        /// 
        /// This method is intended for use by programs utilizing LightningChart.
        /// </summary>
        /// <returns>Array of Y value arrays ready for indicator rendering.</returns>
        public override double[][] GetIndicatorValues()
        {
            double[][] values = new double[1][];
            values[0] = _lineSeries.GetYValues();
            return values;
        }

        /// <summary>
        /// Calculates indicator values from raw data.
        /// </summary>
        /// <param name="sourceValues">Source values.</param>
        /// <param name="high">High values.</param>
        /// <param name="low">Low values.</param>
        /// <returns>Oscillator values</returns>
        internal double[] CalculateValues(double[] sourceValues, double[] high, double[] low)
        {
            double[] values = sourceValues;
            // Length is taken from the passed array before any source override, so the index
            // offset is measured against the caller's data, not the substituted source.
            int lenBefore = values.Length;

            _offset = 0;

            if (_sourceIndicator != null)
            {
                double[][] srcIndValues = _sourceIndicator.GetIndicatorValues();
                // An out-of-range source index falls back to the first output array of the source
                // indicator; this also rewrites the stored index.
                if (_sourceIndex < 0 || _sourceIndex + 1 > srcIndValues.Length)
                {
                    _sourceIndex = 0;
                }
                values = srcIndValues[_sourceIndex];
                // Inherit the source indicator's own shift so this line stays aligned with the
                // bars it was derived from.
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField != null)
            {
                OhlcData[] data = _owner.GetCurrentData();
                switch (_sourceField)
                {
                    case OhlcField.Open:
                        values = OhlcDataRoutines.GetOpenValuesFromOhlcData(data);
                        break;
                    case OhlcField.High:
                        values = OhlcDataRoutines.GetHighValuesFromOhlcData(data);
                        break;
                    case OhlcField.Low:
                        values = OhlcDataRoutines.GetLowValuesFromOhlcData(data);
                        break;
                    case OhlcField.Close:
                        values = OhlcDataRoutines.GetCloseValuesFromOhlcData(data);
                        break;
                    case OhlcField.Volume:
                        values = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data);
                        break;
                    case OhlcField.OpenInterest:
                        values = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data);
                        break;
                }
            }

            double[] outputValues = TechnicalAnalysisRoutines.CalculateUltimateOscillator(values, high, low, PeriodCountShort, PeriodCountMid, PeriodCountLong);
            // A null result leaves no warm-up gap to account for.
            if (outputValues != null)
            {
                // Example: 100 bars in and 72 values out gives an offset of 28, so the first value
                // plots at bar 28.
                _indexOffset = lenBefore - outputValues.Length;
            }
            else
            {
                _indexOffset = 0;
            }

            return outputValues;
        }

        /// <summary>
        /// Plots calculated values to series.
        /// </summary>
        /// <param name="timeValues">Time values.</param>
        /// <param name="dataValues">Oscillator values.</param>
        internal void PlotValues(double[] timeValues, double[] dataValues)
        {
            // Cleared first so a null input leaves an empty line rather than stale points.
            _lineSeries.Clear();

            if (timeValues != null && dataValues != null)
            {
                double[] xTimeValues = new double[dataValues.Length];

                for (int i = 0; i < dataValues.Length; i++)
                {
                    // timeValues[i] is the i-th bar; going the warm-up and source offsets on moves
                    // each value to the bar it was computed for. timeValues must be that much
                    // longer than dataValues.
                    xTimeValues[i] = timeValues[i + _indexOffset + _offset];
                }

                _lineSeries.AddPoints(xTimeValues, dataValues, false);
                // ValueLabel shows the newest value; an empty dataValues array would fail here.
                _valueMarker.SetValueLabelPositionAndText(dataValues[dataValues.Length - 1]);
            }
            else
            {
                // double.MaxValue is passed when there is nothing to show.
                _valueMarker.SetValueLabelPositionAndText(double.MaxValue);
            }

            // Every indicator on the chart is notified so indicators built on this one can
            // recompute from the new values.
            foreach (Indicator ind in _owner.Indicators)
            {
                ind.OnSourceUpdated(this);
            }

            FitSegmentYAxis();
        }

        internal override void ApplyValueLabelStyle(ValueLabelType style)
        {
            _valueMarker.SetValueLabelType(style);
        }

        /// <summary>
        /// Gets or sets the number of time periods for the shortest average in Ultimate Oscillator calculations, set to 7 periods by default.
        /// </summary>
        [Description("The number of time periods for the shortest average in Ultimate Oscillator calculations, set to 7 periods by default.")]
        [DefaultValue(typeof(int), "7")]
        public int PeriodCountShort
        {
            get { return _periodCountShort; }
            set
            {
                // Period below 1 is clamped to 1 rather than rejected.
                if (value < 1)
                {
                    value = 1;
                }
                _periodCountShort = value;
                // Before attachment only the field changes; the values are used on first
                // calculation.
                if (_lineSeries != null)
                {
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        /// <summary>
        /// Gets or sets the the number of time periods for the middle average in Ultimate Oscillator calculations, set to 14 periods by default.
        /// </summary>
        [Description("The number of time periods for the middle average in Ultimate Oscillator calculations, set to 14 periods by default.")]
        [DefaultValue(typeof(int), "14")]
        public int PeriodCountMid
        {
            get { return _periodCountMid; }
            set
            {
                if (value < 1)
                {
                    value = 1;
                }
                _periodCountMid = value;
                if (_lineSeries != null)
                {
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of time periods for the longest average in Ultimate Oscillator calculations, set to 28 periods by default.
        /// </summary>
        [Description("The number of time periods for the longest average in Ultimate Oscillator calculations, set to 28 periods by default.")]
        [DefaultValue(typeof(int), "28")]
        public int PeriodCountLong
        {
            get { return _periodCountLong; }
            set
            {
                if (value < 1)
                {
                    value = 1;
                }
                _periodCountLong = value;
                if (_lineSeries != null)
                {
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of the Ultimate Oscillator line.
        /// </summary>
        [Description("Gets or sets the color of the Ultimate Oscillator line.")]
        public Color LineColor
        {
            get { return _lineColor; }
            set
            {
                _lineColor = value;
                if (_lineSeries != null)
                {
                    // Appearance changes go through ApplyIfConstructed with the new value captured, so the line
                    // and marker are restyled together.
                    ApplyIfConstructed(delegate
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_lineSeries, LineWidth, value);
                        _valueMarker.SetValueLabelColor(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets the width of the Ultimate Oscillator line.
        /// </summary>
        [Description("Gets or sets the width of the Ultimate Oscillator line.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get { return _lineWidth; }
            set
            {
                _lineWidth = value;
                if (_lineSeries != null)
                {
                    ApplyIfConstructed(delegate
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_lineSeries, value, LineColor);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that determines whether the indicator is clipped outside the segment it belongs to.
        /// </summary>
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
                if (_lineSeries != null)
                {
                    ApplyIfConstructed(delegate
                    {
                        _lineSeries.LimitYToStackSegment = value;
                        _valueMarker.SetVisibilityOfYOutofBoundsValue(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
    }
}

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
    /// 
    /// This variation smoothes calculated values using moving averages.
    /// </summary>
    public class UltimateOscillatorSmoothed : SegmentIndicator
    {
        /// <summary>
        /// Series that draws the smoothed oscillator line; null until attached, which the setters
        /// use to skip refreshes.
        /// </summary>
        internal PointLineSeries _lineSeries;

        internal AxisX _ohlcXAxis;

        internal ValueLabel _valueMarker;

        /// <summary>
        /// Count of leading source points with no smoothed value; it shifts plotted X values so the
        /// line ends at the last bar.
        /// </summary>
        internal int _indexOffset;

        /// <summary>
        /// Not used to initialise _movingAverageType; the field starts at the enum's zero value.
        /// </summary>
        private const MovingAverageType DefaultMovingAverageType = MovingAverageType.ExponentialMovingAverage;

        private const string DefaultTitle = "UO Smoothed";
        /// <summary>
        /// Passed to the smoothing calculation; changing it through the property recomputes data.
        /// </summary>
        internal MovingAverageType _movingAverageType;
        internal int _periodCountShort = 7;
        internal int _periodCountMid = 14;
        internal int _periodCountLong = 28;

        internal Color _lineColor = Definitions.AppearanceSettings.IndicatorRed;
        internal double _lineWidth = 2;
        internal bool _limitYToStackSegment = true;

        /// <summary>
        /// Initializes a new instance of the UltimateOscillatorSmoothed class.
        /// </summary>
        public UltimateOscillatorSmoothed() : base(null, null)
        {
            // Title is resolved at runtime instead of using DefaultTitle.
            Title = xwjxh.xbuyj(11165);
            LineColor = Definitions.AppearanceSettings.IndicatorRed;
        }

        /// <summary>
        /// Constructs series objects that make up this indicator.
        /// </summary>
        private void ConstructObjects()
        {
            // Depends on _view, _owner and the Y axis set by the base attach call and on
            // _ohlcXAxis assigned just before.
            _lineSeries = new Charting.SeriesXY.PointLineSeries(_view, _ohlcXAxis, _segmentYAxis)
            {
                LineStyle = { Width = LineWidth },
                Title = { Text = Title },
                Tag = this
            };
            _view.PointLineSeries.Add(_lineSeries);
            _lineSeries.LimitYToStackSegment = LimitYToStackSegment;

            ChartRoutines.UpdateLineAndPointStyle(_lineSeries, LineWidth, LineColor);

            // The smoothed oscillator stays within 0..100, so the Y range is fixed rather than
            // auto-fitted.
            _segmentYAxis.SetRange(0, 100);
            _segmentYAxis.Title.Text = Title;

            // ValueLabel shares the line's axes so the last-value label sits at the end of the line.
            _valueMarker = new ValueLabel(_owner, _ohlcXAxis, _segmentYAxis);
            _valueMarker.SetValueLabelColor(LineColor);
            _valueMarker.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_valueMarker);

            // Set only after all objects exist.
            _objectsConstructed = true;
        }

        internal override void AttachToChart(TradingChart owner)
        {
            // Base attach must run first to provide _owner and _view.
            base.AttachToChart(owner);

            _ohlcXAxis = _owner._xAxis;
            ConstructObjects();
        }

        internal override void RemoveIndicator()
        {
            // Teardown mirrors construction: remove from the view, dispose, release the marker,
            // then base cleanup.
            _view.PointLineSeries.Remove(_lineSeries);
            _lineSeries.Dispose();
            _valueMarker.Dispose();

            base.RemoveIndicator();
        }

        internal override string GetCursorTitle(SeriesBaseXY ser)
        {
            return Title;
        }

        internal override int GetBufferSize(SeriesBaseXY ser = null)
        {
            return _indexOffset;
        }

        /// <summary>
        /// Returns only Y values for the entire Ultimate Oscillator Smoothed upon request.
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
            // Measured on the caller's array before any source substitution, so the offset is
            // relative to the chart data length.
            int lenBefore = values.Length;

            _offset = 0;

            if (_sourceIndicator != null)
            {
                double[][] srcIndValues = _sourceIndicator.GetIndicatorValues();
                // Invalid source index resets to 0 and is stored back.
                if (_sourceIndex < 0 || _sourceIndex + 1 > srcIndValues.Length)
                {
                    _sourceIndex = 0;
                }
                values = srcIndValues[_sourceIndex];
                // Carry over the source indicator's shift so the result stays aligned with the
                // original bars.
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

            // Smoothing adds its own warm-up, so typically fewer values come back than for the
            // unsmoothed oscillator.
            double[] outputValues = TechnicalAnalysisRoutines.CalculateUltimateOscillatorSmoothed(values, high, low, PeriodCountShort, PeriodCountMid, PeriodCountLong, MovingAverageType);
            if (outputValues != null)
            {
                // Example: 100 bars and 65 output values give an offset of 35 bars.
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
            // Cleared up front so null input results in an empty line.
            _lineSeries.Clear();

            if (timeValues != null && dataValues != null)
            {
                double[] xTimeValues = new double[dataValues.Length];

                for (int i = 0; i < dataValues.Length; i++)
                {
                    // Takes each value's X the warm-up and source offsets on; timeValues must cover
                    // those plus dataValues.Length entries.
                    xTimeValues[i] = timeValues[i + _indexOffset + _offset];
                }

                _lineSeries.AddPoints(xTimeValues, dataValues, false);
                // Shows the newest value; an empty array would throw here.
                _valueMarker.SetValueLabelPositionAndText(dataValues[dataValues.Length - 1]);
            }
            else
            {
                // double.MaxValue is passed when there is no data.
                _valueMarker.SetValueLabelPositionAndText(double.MaxValue);
            }

            // Lets dependent indicators recompute after this one changes.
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
                // Period below 1 is raised to 1.
                if (value < 1)
                {
                    value = 1;
                }
                _periodCountShort = value;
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
        /// Gets or sets which moving average is used during Ultimate Oscillator Smoothed calculations.
        /// </summary>
        [Description("Gets or sets which moving average is used during Ultimate Oscillator Smoothed calculations.")]
        [DefaultValue(MovingAverageType.ExponentialMovingAverage)]
        public MovingAverageType MovingAverageType
        {
            get { return _movingAverageType; }
            set
            {
                _movingAverageType = value;
                // Moving average type changes the values, so a data update is requested, not only
                // an appearance one.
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
                    // Line style and marker colour are updated together inside ApplyIfConstructed using the
                    // captured value.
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

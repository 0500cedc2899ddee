using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Trader.Routines;
using System.ComponentModel;
using System.Drawing;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// An indicator that calculates simple linear regression around the OHLC close prices.
    /// </summary>
    public class LinearRegression : SegmentIndicator
    {
        internal PointLineSeries _r2Series = null;
        internal AxisX _axisX = null;
        internal ValueLabel _valueLabel = null;
        internal int _firstValidIndex = 0;
        internal LinearRegressionSlope _slopeIndicator = null;
        internal LinearRegressionIF _linearRegressionIF = null;

        private const string DefaultTitle = "Linear Regression R2";
        internal int _periodCount = 14;
        internal Color _lineColor = Definitions.AppearanceSettings.IndicatorBlue;
        internal double _lineWidth = 2d;
        internal bool _limitYToStackSegment = true;

        /// <summary>
        /// Create and add statistical simple linear regression indicator to TradingChart.
        /// </summary>
        public LinearRegression() : base(null, null)
        {
            Title = DefaultTitle;
            LineColor = Definitions.AppearanceSettings.IndicatorBlue;
        }

        // Initialize and add to chart.
        private void CreateChartObjects()
        {
            _r2Series = new PointLineSeries(_view, _axisX, _segmentYAxis);
            _r2Series.LineStyle.Width = LineWidth;
            _r2Series.Title.Text = Title;
            _r2Series.Tag = this;
            _view.PointLineSeries.Add(_r2Series);

            _r2Series.LimitYToStackSegment = LimitYToStackSegment;

            ChartRoutines.UpdateLineAndPointStyle(_r2Series, LineWidth, LineColor);

            // The R2 axis starts at 0 to 100.
            _segmentYAxis.SetRange(0.0, 100.0);
            _segmentYAxis.Title.Text = Title;

            // The slope and IF helpers are added to the chart's indicator list as separate
            // indicators and are owned by this one, which removes them on disposal.
            _slopeIndicator = new LinearRegressionSlope();
            _owner.Indicators.Add(_slopeIndicator);

            _linearRegressionIF = new LinearRegressionIF();
            _owner.Indicators.Add(_linearRegressionIF);

            _valueLabel = new ValueLabel(_owner, _axisX, _segmentYAxis);
            _valueLabel.SetValueLabelColor(LineColor);
            _valueLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_valueLabel);

            _objectsConstructed = true;
        }

        // Find specific series and axes from chart.
        internal override void AttachToChart(TradingChart chart)
        {
            base.AttachToChart(chart);
            _axisX = _owner._xAxis;
            CreateChartObjects();
        }

        // Free event handlers, dispose of chart objects.
        internal override void RemoveIndicator()
        {
            _view.PointLineSeries.Remove(_r2Series);
            _r2Series.Dispose();
            _valueLabel.Dispose();

            // The helpers are null-checked since they exist only after the chart objects were
            // created.
            if (_slopeIndicator != null)
            {
                _owner.RemoveAndDisposeIndicator(_slopeIndicator);
            }
            if (_linearRegressionIF != null)
            {
                _owner.RemoveAndDisposeIndicator(_linearRegressionIF);
            }

            base.RemoveIndicator();
        }

        // Distinctive indicator name.
        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            return Title;
        }

        // Which samples to skip, because of linear regression calculation periods.
        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            return _firstValidIndex;
        }

        /// <summary>
        /// Get an array of current indicator data values that are drawn to chart.
        /// </summary>
        /// <returns>1-D array of current data values that are drawn to chart (single series indicator).</returns>
        public override double[][] GetIndicatorValues()
        {
            return new[] { _r2Series.GetYValues() };
        }

        // Input data values, outputs are calculated linear regression related values.
        internal void CalculateLinearRegressionValues(double[] values, out double[] values1, out double[] values2, out double[] values3, out double[] values4)
        {
            // The count is taken before the source is swapped, so the first valid index is
            // measured against the chart's own sample count.
            int totalCount = values.Length; // Number of all data samples, including those with no calculation results. 
            _offset = 0;

            // Using either helper indicator created here as the source would make the calculation
            // feed on its own output, so the source is reset to the default data.
            if (_sourceIndicator == _slopeIndicator || _sourceIndicator == _linearRegressionIF) // Avoid recursion in event source is itself an indicator.
            {
                _sourceIndicator = null;
                _sourceIndex = 0;
            }
            else if (_sourceIndicator != null)
            {
                double[][] sourceValues = _sourceIndicator.GetIndicatorValues();
                // An index outside the source's series range falls back to its first series.
                if (_sourceIndex < 0 || _sourceIndex + 1 > sourceValues.Length)
                {
                    _sourceIndex = 0;
                }
                values = sourceValues[_sourceIndex];
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField != null)
            {
                OhlcData[] ohlcData = _owner.GetCurrentData();
                switch (_sourceField)
                {
                    case OhlcField.Open:
                        values = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.High:
                        values = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.Low:
                        values = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.Close:
                        values = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.Volume:
                        values = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.OpenInterest:
                        values = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcData);
                        break;
                }
            }

            // All four outputs are filled by one calculation; only the first decides the warm-up
            // length.
            TechnicalAnalysisRoutines.CalculateLinearRegression(values, PeriodCount, out values1, out values2, out values3, out values4);

            if (values1 != null)
            {
                // With 200 samples and 187 results, the first valid sample is index 13.
                _firstValidIndex = totalCount - values1.Length; // First sample containing valid linear regression data.
            }
            else
            {
                _firstValidIndex = 0;
            }
        }

        // Update indicator series with new data values.
        internal void UpdateData(double[] xValues, double[] yValues)
        {
            _r2Series.Clear();
            if (xValues != null && yValues != null)
            {
                double[] xPositions = new double[yValues.Length];
                for (int i = 0; i < yValues.Length; i++)
                {
                    // Each point takes the X the warm-up length plus the source offset further on so it
                    // lines up with the bar its window ends on.
                    xPositions[i] = xValues[i + _firstValidIndex + _offset];
                }
                _r2Series.AddPoints(xPositions, yValues, false);
                // The label takes the newest R2 value; an empty result array would fail here.
                _valueLabel.SetValueLabelPositionAndText(yValues[yValues.Length - 1]);
            }
            else
            {
                // With no data the label receives double.MaxValue.
                _valueLabel.SetValueLabelPositionAndText(double.MaxValue);
            }

            // What this does is create a sequence that calls LINEARREGRESSION Update in manner that correct XPos is passed. 
            foreach (Indicator indicator in _owner.Indicators) { indicator.OnSourceUpdated(this); }
            FitSegmentYAxis();
        }

        // Indicator drawing order priority amongst all indicators.
        internal override void ApplyValueLabelStyle(ValueLabelType labelType)
        {
            _valueLabel.SetValueLabelType(labelType);
        }

        /// <summary> The number of time periods in Linear Regression calculations. </summary>
        [Description("The number of time periods in Linear Regression calculations.")]
        [DefaultValue(14)]
        public int PeriodCount
        {
            get => _periodCount;
            set
            {
                // Periods below 1 are clamped to 1 rather than rejected.
                if (value < 1)
                {
                    value = 1;
                }
                _periodCount = value;
                // Before the chart objects exist the value is only stored for later creation.
                if (_r2Series != null)
                {
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        /// <summary> Gets or sets the color of the Linear Regression R2 line. </summary>
        [Description("Gets or sets the color of the Linear Regression R2 line.")]
        public Color LineColor
        {
            get => _lineColor;
            set
            {
                _lineColor = value;
                if (_r2Series != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_r2Series, LineWidth, value);
                        _valueLabel.SetValueLabelColor(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary> Gets or sets the width of the Linear Regression R2 line. </summary>
        [Description("Gets or sets the width of the Linear Regression R2 line.")]
        [DefaultValue(2d)]
        public double LineWidth
        {
            get => _lineWidth;
            set
            {
                _lineWidth = value;
                if (_r2Series != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_r2Series, value, LineColor);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary> Indicator is clipped outside the segment it belongs to. </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get => _limitYToStackSegment;
            set
            {
                _limitYToStackSegment = value;
                if (_r2Series != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        _r2Series.LimitYToStackSegment = value;
                        _valueLabel.SetVisibilityOfYOutofBoundsValue(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
    }
}

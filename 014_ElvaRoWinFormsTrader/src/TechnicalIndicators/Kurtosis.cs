using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Trader.Routines;
using System.ComponentModel;
using System.Drawing;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// An indicator that calculates statistical kurtosis around the OHLC close prices.
    /// </summary>
    public class Kurtosis : SegmentIndicator
    {
        internal PointLineSeries _kurtosisSeries = null;
        internal AxisX _axisX = null;
        internal ValueLabel _valueLabel = null;
        internal int _firstValidIndex = 0;

        private const string DefaultTitle = "Kurtosis";
        internal int _periodCount = 20;
        private const MovingAverageType DefaultMovingAverageType = MovingAverageType.None;
        internal MovingAverageType _movingAverageType = MovingAverageType.None;
        internal Color _lineColor = Definitions.AppearanceSettings.IndicatorPale;
        internal double _lineWidth = 2d;
        internal bool _showAsExcessKurtosis = true;
        internal bool _limitYToStackSegment = true;

        /// <summary>
        /// Create and add statistical Kurtosis indicator to TradingChart.
        /// </summary>
        public Kurtosis() : base(null, null)
        {
            Title = DefaultTitle;
            LineColor = Definitions.AppearanceSettings.IndicatorPale;
        }

        // Initialize and add to chart.
        private void CreateChartObjects()
        {
            _kurtosisSeries = new PointLineSeries(_view, _axisX, _segmentYAxis);
            _kurtosisSeries.LineStyle.Width = LineWidth;
            _kurtosisSeries.Title.Text = Title;
            _kurtosisSeries.Tag = this;
            _view.PointLineSeries.Add(_kurtosisSeries);

            _kurtosisSeries.LimitYToStackSegment = LimitYToStackSegment;

            ChartRoutines.UpdateLineAndPointStyle(_kurtosisSeries, LineWidth, LineColor);

            // The Y axis starts at 0 to 100, which the kurtosis values can exceed.
            _segmentYAxis.SetRange(0.0, 100.0);
            _segmentYAxis.Title.Text = Title;

            _valueLabel = new ValueLabel(_owner, _axisX, _segmentYAxis);
            _valueLabel.SetValueLabelColor(LineColor);
            _valueLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_valueLabel);

            // Marks the chart objects as built; disposal touches the series and label
            // unconditionally.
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
            // The series is removed from the view before disposal, so the view never keeps a
            // disposed series.
            _view.PointLineSeries.Remove(_kurtosisSeries);
            _kurtosisSeries.Dispose();
            _valueLabel.Dispose();

            base.RemoveIndicator();
        }

        // Distinctive indicator name.
        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            return Title;
        }

        // Which samples to skip, because of Kurtosis calculation periods.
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
            return new[] { _kurtosisSeries.GetYValues() };
        }

        // Input data values, outputs are indicator Kurtosis values.
        internal double[] CalculateKurtosisValues(double[] values)
        {
            // The count is taken before the source is swapped, so the first valid index is
            // measured against the chart's own sample count, not the length of a source
            // indicator's output.
            int totalCount = values.Length; // Number of all data samples, including those with no calculation results. 
            _offset = 0;

            if (_sourceIndicator != null)
            {
                double[][] sourceValues = _sourceIndicator.GetIndicatorValues();
                // An index outside the source's series range falls back to its first series
                // instead of throwing.
                if (_sourceIndex < 0 || _sourceIndex + 1 > sourceValues.Length)
                {
                    _sourceIndex = 0;
                }
                values = sourceValues[_sourceIndex];
                // Inherit the source's own shift so this line stays aligned with the bars the
                // source values belong to.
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

            double[] kurtosisValues = TechnicalAnalysisRoutines.CalculateKurtosis(values, PeriodCount, MovingAverageType);

            if (kurtosisValues != null)
            {
                // Results are shorter than the input by the warm-up length; with 200 samples and
                // 181 results, plotting starts at index 19.
                _firstValidIndex = totalCount - kurtosisValues.Length; // First sample containing valid Kurtosis data.
            }
            else
            {
                // A null result resets the skip count so stale warm-up offsets are not applied to
                // the next update.
                _firstValidIndex = 0;
            }

            return kurtosisValues;
        }

        // Update indicator series with new data values.
        internal void UpdateData(double[] xValues, double[] yValues)
        {
            _kurtosisSeries.Clear();
            if (xValues != null && yValues != null)
            {
                double[] xPositions = new double[yValues.Length];
                for (int i = 0; i < yValues.Length; i++)
                {
                    // Each point takes the X the warm-up length plus the source offset further on; with
                    // index 0, warm-up 19 and offset 5, the point lands at xValues[24].
                    xPositions[i] = xValues[i + _firstValidIndex + _offset];
                }

                if (ShowAsExcessKurtosis)
                {
                    for (int i = 0; i < yValues.Length; i++)
                    {
                        // Excess kurtosis subtracts the normal distribution's value of 3, so a
                        // normal-like window reads near 0; this edits the caller's array in place.
                        yValues[i] = yValues[i] - 3;
                    }
                    _kurtosisSeries.AddPoints(xPositions, yValues, false);
                }
                else
                {
                    _kurtosisSeries.AddPoints(xPositions, yValues, false);
                }

                // The label shows the last value after any excess shift, so it matches the drawn
                // line; an empty result array would fail here.
                _valueLabel.SetValueLabelPositionAndText(yValues[yValues.Length - 1]);

            }
            else
            {
                // With no data the label receives double.MaxValue.
                _valueLabel.SetValueLabelPositionAndText(double.MaxValue);
            }

            // What this does is create a sequence that calls KURTOSIS Update in manner that correct XPos is passed. 
            foreach (Indicator indicator in _owner.Indicators) { indicator.OnSourceUpdated(this); }
            FitSegmentYAxis();
        }

        // Indicator drawing order priority amongst all indicators.
        internal override void ApplyValueLabelStyle(ValueLabelType labelType)
        {
            _valueLabel.SetValueLabelType(labelType);
        }

        /// <summary> The number of time periods in the Kurtosis calculations, set to 20 periods by default. </summary>
        [Description("The number of time periods in the Kurtosis calculations, set to 20 periods by default.")]
        [DefaultValue(20)]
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
                // Before the chart objects exist the value is only stored; it is used when the
                // series is created.
                if (_kurtosisSeries != null)
                {
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        /// <summary> Gets or sets which moving average is used during Kurtosis calculations. </summary>
        [Description("Gets or sets which moving average is used during Kurtosis calculations.")]
        [DefaultValue(MovingAverageType.None)]
        public MovingAverageType MovingAverageType
        {
            get => _movingAverageType;
            set
            {
                _movingAverageType = value;
                if (_kurtosisSeries != null)
                {
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        /// <summary> Gets or sets the color of the Kurtosis line. </summary>
        [Description("Gets or sets the color of the Kurtosis line.")]
        public Color LineColor
        {
            get => _lineColor;
            set
            {
                _lineColor = value;
                if (_kurtosisSeries != null)
                {
                    // Appearance changes are passed through ApplyIfConstructed as one action, so series, label
                    // and redraw stay together.
                    ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_kurtosisSeries, LineWidth, value);
                        _valueLabel.SetValueLabelColor(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary> Gets or sets the width of the Kurtosis line. </summary>
        [Description("Gets or sets the width of the Kurtosis line.")]
        [DefaultValue(2d)]
        public double LineWidth
        {
            get => _lineWidth;
            set
            {
                _lineWidth = value;
                if (_kurtosisSeries != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_kurtosisSeries, value, LineColor);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary> Enable to show excess Kurtosis values (Kurtosis - 3). </summary>
        [Description("Enable to show excess Kurtosis values (Kurtosis - 3).")]
        [DefaultValue(true)]
        public bool ShowAsExcessKurtosis
        {
            get => _showAsExcessKurtosis;
            set
            {
                _showAsExcessKurtosis = value;
                if (_kurtosisSeries != null)
                {
                    Update(IndicatorUpdateFlags.Data);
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
                if (_kurtosisSeries != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        _kurtosisSeries.LimitYToStackSegment = value;
                        _valueLabel.SetVisibilityOfYOutofBoundsValue(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
    }
}

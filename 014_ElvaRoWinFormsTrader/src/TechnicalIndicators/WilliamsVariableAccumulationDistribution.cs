using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;
using System.ComponentModel;
using System.Drawing;
namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// Williams Variable AccumulationDistribution (WVAD) indicator.
    /// </summary>
    public class WilliamsVariableAccumulationDistribution : SegmentIndicator
    {
        /// <summary>
        /// Default value of the MovingAverageType property of this technical indicator.
        /// </summary>
        private const MovingAverageType MovingAverageTypeDefault = MovingAverageType.WeightedMovingAverage;
        /// <summary>
        /// Default value of the Id property of this technical indicator.
        /// </summary>
        private const string NameDefault = "WVAD";
        /// <summary>
        /// PointLineSeries which displays the calculated WVAD values.
        /// </summary>
        internal PointLineSeries _lineSeries;
        /// <summary>
        /// XAxis to which charted values are correlated.
        /// </summary>
        internal AxisX _xAxis;
        /// <summary>
        /// Offset value correlated to this indicator.
        /// </summary>
        internal int _seriesOffset;
        
        /// <summary>
        /// Indicator setting value.
        /// </summary>
        internal int _periodCount = 20;
        /// <summary>
        /// Indicator setting value.
        /// </summary>
        internal MovingAverageType _movingAverageType = MovingAverageType.WeightedMovingAverage;
        /// <summary>
        /// Indicator setting value.
        /// </summary>
        internal Color _lineColor = Definitions.AppearanceSettings.IndicatorCyan;
        /// <summary>
        /// Indicator setting value.
        /// </summary>
        internal double _lineWidth = 2.0;
        /// <summary>
        /// Indicator setting value.
        /// </summary>
        internal bool _limitYToStackSegment = true;
        /// <summary>
        /// Custom tick limits used in AxisY.
        /// </summary>
        internal ValueLabel _customTickLimits;

        /// <summary>
        /// Number of time periods in WVAD calculation.
        /// </summary>
        [Description("The number of time periods in the WVAD calculations, set to 20 periods by default.")]
        [DefaultValue(typeof(int), "20")]
        public int PeriodCount { get { return _periodCount; } set { if (value < 1)value = 1; _periodCount = value; if(_lineSeries != null) Update(IndicatorUpdateFlags.Data); } }
        /// <summary>
        /// Moving average type used in WVAD calculation.
        /// </summary>
        [Description("Gets or sets which moving average is used during WVAD calculations.")]
        [DefaultValue(MovingAverageType.WeightedMovingAverage)]
        public MovingAverageType MovingAverageType { get { return _movingAverageType; } set { _movingAverageType = value; if(_lineSeries != null) Update(IndicatorUpdateFlags.Data); } }
        /// <summary>
        /// The color used to render the WVAD line.
        /// </summary>
        [Description("Gets or sets the color of the WVAD line.")]
        public Color LineColor { get { return _lineColor; } set { _lineColor = value; if (_lineSeries != null) { ApplyIfConstructed(delegate { ChartRoutines.UpdateLineAndPointStyle(_lineSeries, LineWidth, value); _customTickLimits.SetValueLabelColor(value); Update(IndicatorUpdateFlags.Appearance); }); } } }
        /// <summary>
        /// Width in pixels used when drawing the WVAD line. Default value is 2 pixels.
        /// </summary>
        [Description("Gets or sets the width of the WVAD line.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth { get { return _lineWidth; } set { _lineWidth = value; if (_lineSeries != null) { ApplyIfConstructed(delegate { ChartRoutines.UpdateLineAndPointStyle(_lineSeries, value, LineColor); Update(IndicatorUpdateFlags.Appearance); }); } } }
        /// <summary>
        /// When true (default value), the indicator values are clipped within the stack segment it is a part of.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment { get { return _limitYToStackSegment; } set { _limitYToStackSegment = value; if (_lineSeries != null) { ApplyIfConstructed(delegate { _lineSeries.LimitYToStackSegment = value; _customTickLimits.SetVisibilityOfYOutofBoundsValue(value); Update(IndicatorUpdateFlags.Appearance); }); } } }



        ///<summary>
        /// Create a new instance of WilliamsVariableAccumulationDistribution.
        ///</summary>
        public WilliamsVariableAccumulationDistribution()
            : base(null, null)
        {
            Title = xwjxh.xbuyj(9527);
            LineColor = Definitions.AppearanceSettings.IndicatorCyan;
        }

        /// <summary>
        /// Chart initialization.
        /// </summary>
        private void CreateChartObjects()
        {
            // Chart objects are created only after the indicator is attached, because the series
            // needs the owner's view and axes.
            _lineSeries = new PointLineSeries(_view, _xAxis, _segmentYAxis);
            _lineSeries.LineStyle.Width = LineWidth;
            _lineSeries.Title.Text = Title;
            _lineSeries.Tag = this;
            _view.PointLineSeries.Add(_lineSeries);
            _lineSeries.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(_lineSeries, LineWidth, LineColor);
            // WVAD is not bounded, so 0..100 is only a starting range. The axis is not pinned
            // again after data is set, unlike Williams %R.
            _segmentYAxis.SetRange(0, 100);
            _segmentYAxis.Title.Text = Title;
            // Automatic label formatting is turned off because the RangeChanged handler picks the
            // format for each range.
            _segmentYAxis.AutoFormatLabels = false;
            // This handler must be removed in RemoveIndicator; otherwise the axis would keep a reference to
            // a removed indicator.
            _segmentYAxis.RangeChanged += AxisY_RangeChanged;
            _customTickLimits = new ValueLabel(_owner, _xAxis, _segmentYAxis);
            _customTickLimits.SetValueLabelColor(LineColor);
            _customTickLimits.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_customTickLimits);
            // No custom ticks are built here, unlike Williams %R; only the tick limits object is
            // registered.
            _objectsConstructed = true;
        }
        /// <summary>
        /// Attaches the indicator to the chart and creates its chart objects.
        /// </summary>
        internal override void AttachToChart(TradingChart chart)
        {
            base.AttachToChart(chart);
            _xAxis = _owner._xAxis;
            CreateChartObjects();
        }
        /// <summary>
        /// Removes the indicator.
        /// </summary>
        internal override void RemoveIndicator()
        {
            // Unsubscribing comes first, so the removal steps below cannot trigger the handler on
            // a half-removed indicator.
            _segmentYAxis.RangeChanged -= AxisY_RangeChanged;
            _view.PointLineSeries.Remove(_lineSeries);
            _lineSeries.Dispose();
            _customTickLimits.Dispose();
            base.RemoveIndicator();
        }
        /// <summary>
        /// Used to retrieves Id of the series which is used to draw the indicator.
        /// </summary>
        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            return Title;
        }
        /// <summary>
        /// Used to retrieve offset value of the series in the indicator.
        /// </summary>
        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            return _seriesOffset;
        }
        /// <summary>
        /// Returns the current indicator values.
        /// </summary>
        /// <returns>Indicator values in the format double[1][], where 1 is a single line indicator.</returns>
        public override double[][] GetIndicatorValues()
        {
            // The values come from the plotted series, so nothing is returned until SetValues has
            // been called.
            return new[] { _lineSeries.GetYValues() };
        }
        /// <summary>
        /// Validate AxisY label format. If the format differs, rendering is canceled and the labels format is updated.
        /// </summary>
        private void AxisY_RangeChanged(object sender, RangeChangedEventArgs args)
        {
            string str = ChartRoutines.GetABCSuffix(args.Axis);
            // The label format is changed only when it differs. That stops repeated renders once
            // the format already matches.
            if (args.Axis.GetLabelsFormat() != str)
            {
                // Rendering is cancelled for this pass because the labels would otherwise be drawn
                // with the old format.
                args.CancelRendering = true;
                args.Axis.LabelsNumberFormat = str;
            }
        }
        /// <summary>
        /// Calculates the WVAD. 
        /// </summary>
        internal double[] CalculateValues(double[] open, double[] close, double[] high, double[] low, double[] volume)
        {
            double[] data = close;
            // The length is taken from the close array even when a source replaces the data, so
            // the offset is relative to the close series.
            int dataCount = data.Length;
            _offset = 0;
            if (_sourceIndicator != null)
            {
                double[][] values = _sourceIndicator.GetIndicatorValues();

                // A source index out of range falls back to the source's first output line.
                if (_sourceIndex < 0 || _sourceIndex + 1 > values.Length)
                    _sourceIndex = 0;

                data = values[_sourceIndex];
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField.HasValue)
            {
                OhlcData[] currentData = _owner.GetCurrentData();

                switch (_sourceField)
                {
                    case OhlcField.Open:
                        data = OhlcDataRoutines.GetOpenValuesFromOhlcData(currentData);
                        break;
                    case OhlcField.High:
                        data = OhlcDataRoutines.GetHighValuesFromOhlcData(currentData);
                        break;
                    case OhlcField.Low:
                        data = OhlcDataRoutines.GetLowValuesFromOhlcData(currentData);
                        break;
                    case OhlcField.Close:
                        data = OhlcDataRoutines.GetCloseValuesFromOhlcData(currentData);
                        break;
                    case OhlcField.Volume:
                        data = OhlcDataRoutines.GetVolumeValuesFromOhlcData(currentData);
                        break;
                    case OhlcField.OpenInterest:
                        data = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(currentData);
                        break;
                }
            }
            var williamsVariableAccumulationDistributionValues = 
                TechnicalAnalysisRoutines.CalculateWilliamsVariableAccumulationDistribution(open, data, high, low, volume, PeriodCount, MovingAverageType);
            // The output is shorter than the input by the bars the period and the moving average
            // consume, so the offset moves the first point to its bar. For example, with 100
            // closes and 81 values, the offset is 19.
            _seriesOffset = williamsVariableAccumulationDistributionValues != null ? dataCount - williamsVariableAccumulationDistributionValues.Length : 0;
            return williamsVariableAccumulationDistributionValues;
        }
        internal void SetValues(double[] xValues, double[] yValues)
        {
            _lineSeries.Clear();
            if ((xValues != null) && (yValues != null))
            {
                // xValues must hold the offsets plus yValues.Length entries.
                double[] array = new double[yValues.Length];
                for (int i = 0; i < yValues.Length; i++)
                {
                    array[i] = xValues[i + _seriesOffset + _offset];
                }
                _lineSeries.AddPoints(array, yValues, false);
                // The last Y value feeds the tick limits; an empty yValues array would fail here.
                _customTickLimits.SetValueLabelPositionAndText(yValues[yValues.Length - 1]);
            }
            else
            {
                // double.MaxValue stands in for the latest value when there is no data.
                _customTickLimits.SetValueLabelPositionAndText(double.MaxValue);
            }
            // All indicators are notified so that those using this one as a source can refresh.
            foreach (var indicator in _owner.Indicators)
            {
                indicator.OnSourceUpdated(this);
            }
            FitSegmentYAxis();
        }
        internal override void ApplyValueLabelStyle(ValueLabelType labelType)
        {
            _customTickLimits.SetValueLabelType(labelType);
        }
    }
}

using ElvaRo.WPF.Charting.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Titles;

using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// Base class for Moving Average Envelopes technical indicators derived from an Indicator class.
    /// </summary>
    public class MovingAverageEnvelopes : Indicator
    {
        #region member declarations
        internal HighLowSeries _bandSeries; // area between the bands
        internal PointLineSeries _averageSeries;
        internal ValueLabelLine _upperCrosshair;
        internal ValueLabelLine _averageCrosshair;
        internal ValueLabelLine _lowerCrosshair;
        internal int _phaseShift; // phase shift
        protected AxisX _xAxis;
        protected AxisY _yAxis;
        #endregion

        #region defaults
        internal MovingAverageType _movingAverageType = MovingAverageType.SimpleMovingAverage;
        internal int _periodCount = 10;
        internal double _percentage = DEFAULT_BANDDIVERGENCE;
        internal Color _fillColor = Definitions.AppearanceSettings.BollingerBandFillColor;
        internal Color _lineColor = Definitions.AppearanceSettings.BollingerBandLineColor;
        internal double _lineWidth = DEFAULT_LINEWIDTH;
        internal bool _fillEnabled = false;
        internal bool _trackIndicator = true;
        internal bool _limitYToStackSegment = true;
        private const MovingAverageType DEFAULT_MOVINGAVERAGETYPE = MovingAverageType.SimpleMovingAverage;
        private const double DEFAULT_BANDDIVERGENCE = 5;
        private const double DEFAULT_LINEWIDTH = 1.5;
        #endregion
        #region constructor
        /// <summary>
        /// Initializes a new instance of the MovingAverageEnvelopes class with its default settings.
        /// </summary>
        public MovingAverageEnvelopes() :
            base(null, null) 
        {
            //The static fields AppearanceSettings.BollingerBandLineColor and Definitions.AppearanceSettings.BollingerBandFillColor are not applied to default values; 
    //same values is used because the same color can be used for multiple properties
            LineColor = Definitions.AppearanceSettings.BollingerBandLineColor;
            FillColor = Definitions.AppearanceSettings.BollingerBandFillColor;
            Title = "Moving Average Envelope";
        }
        #endregion
        #region methods
        /// <summary>
        /// Initializes indicator to its default values
        /// </summary>
        /// <param name="owner">TradingChart object that owns this indicator.</param>
        internal override void CompleteWithChart(TradingChart owner)
        {
            base.CompleteWithChart(owner);
            _xAxis = OwnerChart.xAxisMain;
            _yAxis = OwnerChart.yAxisMain;

            CreateSeries();
        }

        private void CreateSeries()
        {
            _bandSeries = new HighLowSeries(OwnerView, _xAxis, _yAxis);
            _bandSeries.Tag = this;
            _bandSeries.AllowUserInteraction = true;
            _bandSeries.Highlight = Highlight.None;
            _bandSeries.CursorTrackEnabled = false;

            _bandSeries.Fill.Color = FillColor;
            _bandSeries.Fill.GradientFill = GradientFill.Solid;
            _bandSeries.Fill.Style = FillEnabled ? RectFillStyle.ColorOnly : RectFillStyle.None;
            _bandSeries.ReverseFill.Color = FillColor;
            _bandSeries.ReverseFill.GradientFill = GradientFill.Solid;
            _bandSeries.ReverseFill.Style = FillEnabled ? RectFillStyle.ColorOnly : RectFillStyle.None;

            _bandSeries.LineStyleHigh.Color = LineColor;
            _bandSeries.LineStyleHigh.Width = LineWidth;
            _bandSeries.LineStyleLow.Color = LineColor;
            _bandSeries.LineStyleLow.Width = LineWidth;

            _bandSeries.MouseDown += new MouseEventHandler(BandSeries_MouseDown);

            OwnerView.HighLowSeries.Add(_bandSeries);

            _averageSeries = new PointLineSeries(OwnerView, _xAxis, _yAxis);
            _averageSeries.Tag = this;
            _averageSeries.AllowUserInteraction = false;
            _averageSeries.CursorTrackEnabled = TrackIndicator;
            OwnerView.PointLineSeries.Add(_averageSeries);

            ChartRoutines.UpdateLineAndPointStyle(_averageSeries, LineWidth, LineColor);

            // Band and average series share one clipping setting so the lines and the filled area
            // between them are always cut at the same segment edge.
            _bandSeries.LimitYToStackSegment = _averageSeries.LimitYToStackSegment = LimitYToStackSegment;

            _upperCrosshair = new ValueLabelLine(OwnerChart, _xAxis, _yAxis);
            _upperCrosshair.SetValueLabelStyle(LineColor);
            _upperCrosshair.SetHidden(this.LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(_upperCrosshair);

            _averageCrosshair = new ValueLabelLine(OwnerChart, _xAxis, _yAxis);
            _averageCrosshair.SetValueLabelStyle(LineColor);
            _averageCrosshair.SetHidden(this.LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(_averageCrosshair);

            _lowerCrosshair = new ValueLabelLine(OwnerChart, _xAxis, _yAxis);
            _lowerCrosshair.SetValueLabelStyle(LineColor);
            _lowerCrosshair.SetHidden(this.LimitYToStackSegment);
			OwnerChart.volumeGridLines.Add(_lowerCrosshair);

            IsInitialized = true;
        }

        private void BandSeries_MouseDown(object sender, MouseEventArgs e)
        {
            // A right click asks for confirmation before removing the indicator; any other button
            // does nothing.
            if (e.RightButton == MouseButtonState.Pressed && MessageBox.Show("Are you sure you want to remove \"" + Title + "\" indicator from the chart?", Title, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                OnRemove();
            }
        }

        /// <summary>
        /// Returns the vertical axis to where the indicator is assigned ( 0 for default axis )
        /// </summary>
        /// <returns></returns>
        internal override int GetVisibleSegmentIndex()
        {
            // This returns -1 if the indicator's Y axis is no longer in the view.
            return OwnerView.YAxes.FindIndex(IsIndicatorYAxis);
        }

        /// <summary>
        /// Returns string value associated with the tick of the given series
        /// </summary>
        /// <param name="series">Series to use</param>
        internal override string GetSeriesTitle(SeriesBaseXY series)
        {
            return this.MovingAverageType.ToString() + " ";
        }

        /// <summary>
        /// Returns the origin of indicator series values in relation to the original series values of a TradingChart
        /// </summary>
        /// <returns></returns>
        internal override int GetFirstPointIndex(SeriesBaseXY series = null)
        {
            return _phaseShift;
        }

        /// <summary>
        /// Gets the Indicator values calculated based on data from the TradingChart.
        /// </summary>
        /// <returns>The indicator values in a two-dimensional array.</returns>
        public override double[][] GetIndicatorValues()
        {
            // The upper and lower bands are read back from the band series points, so the returned
            // arrays reflect what is currently drawn.
            double[] upperMAs = new double[_bandSeries.PointCount];
            double[] lowerMAs = new double[_bandSeries.PointCount];
            for (int i = 0; i < _bandSeries.PointCount; i++)
            {
                upperMAs[i] = _bandSeries.Points[i].YHigh;
                lowerMAs[i] = _bandSeries.Points[i].YLow;
            }

            // The order of the output arrays is average, upper, lower. A consumer's source index
            // selects from this order.
            return new double[][] { _averageSeries.GetYValues(), upperMAs, lowerMAs };
        }

        internal override void OnRemove()
        {
            // Series are removed from the view before they are disposed, so the view never holds a
            // disposed series.
            OwnerView.HighLowSeries.Remove(_bandSeries);
            _bandSeries.Dispose();

            OwnerView.PointLineSeries.Remove(_averageSeries);
            _averageSeries.Dispose();

            _upperCrosshair.Close();
            _averageCrosshair.Close();
            _lowerCrosshair.Close();

            base.OnRemove();
        }

        internal void GetMovingAverageEnvelopes(double[] values, out double[] averages, out double[] upperBand, out double[] lowerBand)
        {
            double[] ys = values;
            int n = values.Length;
            // Axis assignments and the offset are reset on each calculation, so a former
            // segment-indicator source does not leave the series on its pane.
            _averageSeries.AssignYAxisIndex = 0;
            _bandSeries.AssignYAxisIndex = 0;
            _averageCrosshair.SetSelectedYAxis(0);
            _upperCrosshair.SetSelectedYAxis(0);
            _lowerCrosshair.SetSelectedYAxis(0);
            indicatorOffset = 0;

            if (_source != null)
            {
                double[][] sourceValues = _source.GetIndicatorValues();

                // An out-of-range source index falls back to the first output array of the source
                // indicator.
                if (_seriesIndex < 0 || _seriesIndex + 1 > sourceValues.Length)
                {
                    _seriesIndex = 0;
                }

                ys = sourceValues[_seriesIndex];

                // When the source is a segment indicator, the envelopes move to that indicator's
                // vertical axis, along with all three crosshairs.
                if (_source is SegmentIndicator)
                {
                    _averageSeries.AssignYAxisIndex = _source.GetVisibleSegmentIndex();
                    _bandSeries.AssignYAxisIndex = _source.GetVisibleSegmentIndex();
                    _averageCrosshair.SetSelectedYAxis(_source.GetVisibleSegmentIndex());
                    _upperCrosshair.SetSelectedYAxis(_source.GetVisibleSegmentIndex());
                    _lowerCrosshair.SetSelectedYAxis(_source.GetVisibleSegmentIndex());

                }
                // The source's own x offset is inherited, so the envelopes line up with the
                // source's shifted values.
                indicatorOffset = _source.indicatorOffset;
            }
            else if (_ohlcField != null)
            {
                OhlcData[] data = OwnerChart.GetCurrentData();
                // An OhlcField value that is not listed leaves ys as the passed-in values.
                switch (_ohlcField)
                {
                    case OhlcField.Open:
                        ys = OhlcDataRoutines.GetOpenValuesFromOhlcData(data);
                        break;
                    case OhlcField.High:
                        ys = OhlcDataRoutines.GetHighValuesFromOhlcData(data);
                        break;
                    case OhlcField.Low:
                        ys = OhlcDataRoutines.GetLowValuesFromOhlcData(data);
                        break;
                    case OhlcField.Close:
                        ys = OhlcDataRoutines.GetCloseValuesFromOhlcData(data);
                        break;
                    case OhlcField.Volume:
                        ys = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data);
                        break;
                    case OhlcField.OpenInterest:
                        ys = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data);
                        break;
                }
            }
            TechnicalAnalysisRoutines.CalculateMovingAverageEnvelopes(ys, PeriodCount, Percentage, this.MovingAverageType, out averages, out upperBand, out lowerBand);

            if (averages != null)
            {
                // Phase shift is the number of leading input points with no envelope value. For
                // example, 100 inputs giving 91 averages make a shift of 9, so the first average
                // is drawn at the tenth bar. It is measured against the length of the passed
                // values, not against the source indicator or field actually used.
                _phaseShift = n - averages.Length;
            }
            else
            {
                _phaseShift = 0;
            }
        }

        internal void SetMovingAverageEnvelopesData(double[] xValues, double[] averages, double[] upperBand, double[] lowerBand)
        {
            _bandSeries.Clear();
            _averageSeries.Clear();
            if (xValues != null && averages != null && upperBand != null && lowerBand != null)
            {
                double[] xs = new double[averages.Length];
                for (int i = 0; i < averages.Length; i++)
                {
                    // Each result point takes the x the phase shift plus the source's
                    // offset further on. With a shift of 9 and an offset of 0, result 0 sits at the x of
                    // input 9. This reads xValues up to the shift plus averages.Length - 1, so xValues must hold
                    // at least that many entries.
                    xs[i] = xValues[i + _phaseShift + indicatorOffset];
                }
                _averageSeries.AddPoints(xs, averages, false);
                HighLowSeriesPoint[] bandValues = new HighLowSeriesPoint[upperBand.Length];
                for (int i = 0; i < upperBand.Length; i++)
                {
                    // The band points reuse the shifted x positions of the average line, so
                    // upperBand and lowerBand must not be longer than averages.
                    bandValues[i] = new HighLowSeriesPoint { X = xs[i] };
                    bandValues[i].YHigh = upperBand[i];
                    bandValues[i].YLow = lowerBand[i];
                }
                _bandSeries.Points = bandValues;

                // Value labels show the most recent value of each line. An empty result array
                // would throw here.
                _upperCrosshair.SetValue(upperBand[upperBand.Length - 1]);
                _averageCrosshair.SetValue(averages[averages.Length - 1]);
                _lowerCrosshair.SetValue(lowerBand[lowerBand.Length - 1]);
            }
            else
            {
                // double.MaxValue is passed when there is nothing to show, so the labels get no
                // real value.
                _upperCrosshair.SetValue(double.MaxValue);
                _averageCrosshair.SetValue(double.MaxValue);
                _lowerCrosshair.SetValue(double.MaxValue);
            }
            // Every indicator on the chart is told about this update, so indicators that use this
            // one as their source can recalculate after it.
            foreach (Indicator indicator in OwnerChart.Indicators)
            {
                indicator.SignalDataChange(this);
            }
        }

        internal override void SetValueLabelStyle(ValueLabelType labelType)
        {
            _upperCrosshair.ConfigValueLabelType(labelType);
            _averageCrosshair.ConfigValueLabelType(labelType);
            _lowerCrosshair.ConfigValueLabelType(labelType);
        }
        #endregion

        #region properties
        /// <summary>
        /// The moving average type used to calculate the envelopes.
        /// </summary>
        [Description("The moving average type used to calculate the envelopes.")]
        [DefaultValue(DEFAULT_MOVINGAVERAGETYPE)]
        public MovingAverageType MovingAverageType
        {
            get { return _movingAverageType; }
            set
            {
                _movingAverageType = value;
                // Before InitializeIndicator has created the series, setters only store the value;
                // it is applied when the series are built.
                if (_bandSeries != null && _averageSeries != null)
                {
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }
        /// <summary>
        /// The number of time periods used to calculate the moving average, set to 10 periods by default.
        /// </summary>
        [Description("The number of time periods used to calculate the moving average, set to 10 periods by default.")]
        [DefaultValue(typeof(int), "10")]
        public int PeriodCount
        {
            get
            {
                return _periodCount;
            }
            set
            {
                // Periods below 1 are raised to 1.
                if (value < 1) value = 1;
                _periodCount = value;
                if (_bandSeries != null && _averageSeries != null)
                {
                    this.Update(IndicatorUpdateFlags.Data);
                }
            }
        }
        /// <summary>
        /// Percentage of the moving average line to position the upper and lower bands, default value 5.
        /// </summary>
        [Description("Percentage of the moving average line to position the upper and lower bands, default value 5.")]
        [DefaultValue(DEFAULT_BANDDIVERGENCE)]
        public double Percentage
        {
            get
            {
                return _percentage;
            }
            set
            {
                _percentage = value;

                if (_bandSeries != null && _averageSeries != null)
                {
                    this.Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the channel area is colored.
        /// </summary>
        [Description("Gets or sets whether the channel area is colored.")]
        [DefaultValue(false)]
        public bool FillEnabled
        {
            get { return _fillEnabled; }
            set
            {
                _fillEnabled = value;
                if (_bandSeries != null)
                {
                    // Appearance changes run through InvokeIfRequired, so chart objects are
                    // touched on the thread that owns them.
                    Action del = delegate
                    {
                        if (value)
                        {
                            _bandSeries.Fill.Style = RectFillStyle.ColorOnly;
                            _bandSeries.ReverseFill.Style = RectFillStyle.ColorOnly;
                        }
                        else
                        {
                            _bandSeries.Fill.Style = RectFillStyle.None;
                            _bandSeries.ReverseFill.Style = RectFillStyle.None;
                        }
                        this.Update(IndicatorUpdateFlags.Appearance);
                    };
                    Begin_InternalChange(del);
                }
            }
        }

        /// <summary>
        /// The color of the channel area. Has effect only if FillEnabled is set true.
        /// </summary>
        [Description("The color of the channel area. Has effect only if FillEnabled is set true.")]
        public Color FillColor
        {
            get
            {
                return _fillColor;
            }
            set
            {
                _fillColor = value;
                if (_bandSeries != null)
                {
                    Action del = delegate
                    {
                        _bandSeries.Fill.Color = value;
                        _bandSeries.ReverseFill.Color = value;
                        this.Update(IndicatorUpdateFlags.Appearance);
                    };
                    Begin_InternalChange(del);
                }
            }
        }


        /// <summary>
        /// Gets or sets the color for all the indicator lines.
        /// </summary>
        [Description("Gets or sets the color for all the indicator lines.")]
        public Color LineColor
        {
            get
            {
                return _lineColor;
            }
            set
            {
                _lineColor = value;
                if (_averageSeries != null && _bandSeries != null)
                {
                    Action del = delegate
                    {
                        _bandSeries.LineStyleHigh.Color = value;
                        _bandSeries.LineStyleLow.Color = value;
                        ChartRoutines.UpdateLineAndPointStyle(_averageSeries, this.LineWidth, value);
                        _upperCrosshair.SetValueLabelStyle(value);
                        _averageCrosshair.SetValueLabelStyle(value);
                        _lowerCrosshair.SetValueLabelStyle(value);
                        this.Update(IndicatorUpdateFlags.Appearance);
                    };
                    Begin_InternalChange(del);
                }
            }
        }

        /// <summary>
        /// Gets or sets the width of all the indicator lines.
        /// </summary>
        [Description("Gets or sets the width of all the indicator lines.")]
        [DefaultValue(DEFAULT_LINEWIDTH)]
        public double LineWidth
        {
            get
            {
                return _lineWidth;
            }
            set
            {
                _lineWidth = value;
                if (_bandSeries != null && _averageSeries != null)
                {
                    Action del = delegate
                    {
                        _bandSeries.LineStyleHigh.Width = value;
                        _bandSeries.LineStyleLow.Width = value;
                        ChartRoutines.UpdateLineAndPointStyle(_averageSeries, value, this.LineColor);
                        this.Update(IndicatorUpdateFlags.Appearance);
                    };
                    Begin_InternalChange(del);
                }
            }
        }

        /// <summary>
        /// Allow Data Cursor to track this indicator.
        /// </summary>
        [Description("Allow Data Cursor to track this indicator.")]
        [DefaultValue(true)]
        public bool TrackIndicator
        {
            get
            {
                return _trackIndicator;
            }
            set
            {
                _trackIndicator = value;
                if (_bandSeries != null && _averageSeries != null)
                {
                    Action del = delegate
                    {
                        _averageSeries.CursorTrackEnabled = value;
                        this.Update(IndicatorUpdateFlags.Appearance);
                    };
                    Begin_InternalChange(del);
                }
            }
        }

        /// <summary>
        /// Moving Average Envelopes are clipped outside the main segment, and not shown on segment indicators.
        /// </summary>
        [Description("Moving Average Envelopes are clipped outside the main segment, and not shown on segment indicators.")]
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
                if (_bandSeries != null && _averageSeries != null)
                {
                    Action del = delegate
                    {
                        _bandSeries.LimitYToStackSegment = value;
                        _averageSeries.LimitYToStackSegment = value;
                        _upperCrosshair.SetHidden(value);
                        _averageCrosshair.SetHidden(value);
                        _lowerCrosshair.SetHidden(value);
                        this.Update(IndicatorUpdateFlags.Appearance);
                    };
                    Begin_InternalChange(del);
                }
            }
        }

        #endregion

        private bool IsIndicatorYAxis(AxisY axis)
        {
            return axis == _yAxis;
        }
    }
}

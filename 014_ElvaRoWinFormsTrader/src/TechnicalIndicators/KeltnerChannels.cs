using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Axes;

using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// Keltner Channels are a volatility-based chart indicator composed of three lines: An exponential moving average in the middle, and two outer bands used as the channel.
    /// The outer ranges can be a multiple of the average true range (ATR), or volatility.
    /// If prices move above or below the channel, it indicates a possible reversal. The breakouts can  signal the beginning of a new trend.
    /// </summary>
    public class KeltnerChannels : Indicator
    {
        internal HighLowSeries _bandSeries;
        internal PointLineSeries _middleLine;
        internal ValueLabel _upperValueLabel;
        internal ValueLabel _middleValueLabel;
        internal ValueLabel _lowerValueLabel;

        const double DefaultMultiplier = 2;
        const double DefaultLineWidth = 1.5;

        internal int _bufferSize = 0;

        protected AxisX _xAxis = null;
        protected AxisY _yAxis = null;



        /// <summary>
        /// The number of time periods used to calculate the Exponential Moving Average (EMA), set to 20 periods by default.
        /// </summary>
        [Description("The number of time periods used to calculate the Exponential Moving Average (EMA), set to 20 periods by default.")]
        [DefaultValue(typeof(int), "20")]
        public int PeriodCountEMA
        {
            get
            {
                return _periodCountEma;
            }
            set
            {
                // Periods below 1 are clamped to 1 rather than rejected.
                if (value < 1)
                {
                    value = 1;
                }
                _periodCountEma = value;
                // Setters only store the value until the series exist. A recalculation is
                // triggered only once they do.
                if (_bandSeries != null && _middleLine != null)
                {
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        internal int _periodCountEma = 20;


        /// <summary>
        /// The number of time periods used to calculate the Average True Range (ATR), set to 10 periods by default.
        /// </summary>
        [Description("The number of time periods used to calculate the Average True Range (ATR), set to 10 periods by default.")]
        [DefaultValue(typeof(int), "10")]
        public int PeriodCountATR
        {
            get
            {
                return _periodCountAtr;
            }
            set
            {
                if (value < 1)
                {
                    value = 1;
                }
                _periodCountAtr = value;
                if (_bandSeries != null && _middleLine != null)
                {
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        internal int _periodCountAtr = 10;


        /// <summary>
        /// Multiplier for the Average True Range (ATR).
        /// </summary>
        [Description("Multiplier for the Average True Range (ATR).")]
        [DefaultValue(DefaultMultiplier)]
        public double Multiplier
        {
            get
            {
                return _multiplier;
            }
            set
            {
                // The multiplier is not range-checked. Zero collapses the bands onto the middle
                // line, and a negative value swaps the upper and lower bands.
                _multiplier = value;
                if (_bandSeries != null && _middleLine != null)
                {
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        internal double _multiplier = DefaultMultiplier;


        /// <summary>
        /// Gets or sets whether the channel area is colored.
        /// </summary>
        [Description("Gets or sets whether the channel area is colored.")]
        [DefaultValue(false)]
        public bool FillEnabled
        {
            get
            {
                return _fillEnabled;
            }
            set
            {
                _fillEnabled = value;

                if (_bandSeries != null)
                {
                    // Appearance changes are passed through ApplyIfConstructed rather than applied directly.
                    ApplyIfConstructed(() =>
                    {
                        if (value == false)
                        {
                            _bandSeries.Fill.Style = RectFillStyle.None;
                            _bandSeries.ReverseFill.Style = RectFillStyle.None;
                        }
                        else
                        {
                            _bandSeries.Fill.Style = RectFillStyle.ColorOnly;
                            _bandSeries.ReverseFill.Style = RectFillStyle.ColorOnly;
                        }
                        Update(IndicatorUpdateFlags.Appearance);
                    });

                }
            }
        }

        internal bool _fillEnabled;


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
                    ApplyIfConstructed(() =>
                    {
                        _bandSeries.Fill.Color = value;
                        _bandSeries.ReverseFill.Color = value;
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        internal Color _fillColor = Definitions.AppearanceSettings.BollingerBandFillColor;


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

                if (_middleLine != null && _bandSeries != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        _bandSeries.LineStyleHigh.Color = value;
                        _bandSeries.LineStyleLow.Color = value;
                        // The middle line takes width and colour together, so the width is passed
                        // back in unchanged here.
                        ChartRoutines.UpdateLineAndPointStyle(_middleLine, LineWidth, value);
                        _upperValueLabel.SetValueLabelColor(value);
                        _middleValueLabel.SetValueLabelColor(value);
                        _lowerValueLabel.SetValueLabelColor(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        internal System.Drawing.Color _lineColor = Definitions.AppearanceSettings.BollingerBandLineColor;


        /// <summary>
        /// Gets or sets the width of all the indicator lines.
        /// </summary>
        [Description("Gets or sets the width of all the indicator lines.")]
        [DefaultValue(DefaultLineWidth)]
        public double LineWidth
        {
            get
            {
                return _lineWidth;
            }
            set
            {
                _lineWidth = value;

                if (_bandSeries != null && _middleLine != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        _bandSeries.LineStyleHigh.Width = value;
                        _bandSeries.LineStyleLow.Width = value;
                        ChartRoutines.UpdateLineAndPointStyle(_middleLine, value, LineColor);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        internal double _lineWidth = DefaultLineWidth;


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

                if (_bandSeries != null && _middleLine != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        _middleLine.CursorTrackEnabled = value;
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        internal bool _trackIndicator = true;


        /// <summary>
        /// Keltner Channels are clipped outside the main segment, and not shown on segment indicators.
        /// </summary>
        [Description("Keltner Channels are clipped outside the main segment, and not shown on segment indicators.")]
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

                if (_bandSeries != null && _middleLine != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        // The stack-segment limit is applied to both series and all three labels
                        // so they clip consistently.
                        _bandSeries.LimitYToStackSegment = value;
                        _middleLine.LimitYToStackSegment = value;
                        _upperValueLabel.SetVisibilityOfYOutofBoundsValue(value);
                        _middleValueLabel.SetVisibilityOfYOutofBoundsValue(value);
                        _lowerValueLabel.SetVisibilityOfYOutofBoundsValue(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        internal bool _limitYToStackSegment = true;



        /// <summary>
        /// A constructor
        /// </summary>
        public KeltnerChannels()
            : base(null, null)
        {
            // These assignments run before the series exist, so only the stored fields change
            // here. CreateSeries later applies them.
            this.LineColor = Definitions.AppearanceSettings.BollingerBandLineColor;
            this.FillColor = Definitions.AppearanceSettings.BollingerBandFillColor;

            this.Title = "Keltner Channels";
        }


        /// <summary>
        /// Resolves the axes before CreateSeries, because the series constructors take them.
        /// </summary>
        internal override void AttachToChart(TradingChart chart)
        {
            base.AttachToChart(chart);

            _xAxis = _owner._xAxis;
            _yAxis = _owner.GetIndicatorOwner(this);

            CreateSeries();
        }

        /// <summary>
        /// Builds the series and labels in a fixed order. _bandSeries is the band area with its upper and
        /// lower lines. _middleLine is the middle line. _upperValueLabel, _middleValueLabel and _lowerValueLabel carry the upper, middle
        /// and lower value labels, matching the values they receive in SetKeltnerChannelsData. Property setters skip
        /// their series updates while _bandSeries or _middleLine is null, so every current property value is
        /// copied in here.
        /// </summary>
        private void CreateSeries()
        {
            this._bandSeries = new HighLowSeries(_view, _xAxis, _yAxis);
            this._bandSeries.Tag = this;
            // Only the band series takes mouse input, so right-click removal works on the channel
            // and not on the middle line.
            this._bandSeries.AllowUserInteraction = true;
            this._bandSeries.MouseDown += OnSeriesMouseDown;
            this._bandSeries.Highlight = Highlight.None;
            // Cursor tracking is turned on only for the middle line, through TrackIndicator.
            this._bandSeries.CursorTrackEnabled = false;
            this._bandSeries.Fill.Color = this.FillColor;
            // Both Fill and ReverseFill are set, so the area is coloured even where the high and
            // low values cross.
            this._bandSeries.Fill.GradientFill = Charting.GradientFill.Solid;
            this._bandSeries.Fill.Style = (this.FillEnabled) ? RectFillStyle.ColorOnly : RectFillStyle.None;
            this._bandSeries.ReverseFill.Color = this.FillColor;
            this._bandSeries.ReverseFill.GradientFill = Charting.GradientFill.Solid;
            this._bandSeries.ReverseFill.Style = (this.FillEnabled) ? RectFillStyle.ColorOnly : RectFillStyle.None;
            this._bandSeries.LineStyleHigh.Color = this.LineColor;
            this._bandSeries.LineStyleHigh.Width = this.LineWidth;
            this._bandSeries.LineStyleLow.Color = this.LineColor;
            this._bandSeries.LineStyleLow.Width = this.LineWidth;
            _view.HighLowSeries.Add(this._bandSeries);

            this._middleLine = new PointLineSeries(_view, _xAxis, _yAxis);
            this._middleLine.Tag = this;
            this._middleLine.AllowUserInteraction = false;
            this._middleLine.CursorTrackEnabled = TrackIndicator;
            _view.PointLineSeries.Add(this._middleLine);
            ChartRoutines.UpdateLineAndPointStyle(_middleLine, this.LineWidth, this.LineColor);

            this._bandSeries.LimitYToStackSegment = this._middleLine.LimitYToStackSegment = this.LimitYToStackSegment;

            _upperValueLabel = new ValueLabel(_owner, _xAxis, _yAxis);
            _upperValueLabel.SetValueLabelColor(LineColor);
            _upperValueLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_upperValueLabel);

            _middleValueLabel = new ValueLabel(_owner, _xAxis, _yAxis);
            _middleValueLabel.SetValueLabelColor(LineColor);
            _middleValueLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_middleValueLabel);

            _lowerValueLabel = new ValueLabel(_owner, _xAxis, _yAxis);
            _lowerValueLabel.SetValueLabelColor(LineColor);
            _lowerValueLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_lowerValueLabel);

            // Marks construction as complete for the base class.
            this._objectsConstructed = true;
        }


        /// <summary>
        /// A right-click asks for confirmation and then removes the indicator from the chart.
        /// </summary>
        private void OnSeriesMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                if (MessageBox.Show(xwjxh.xbuyj(12363) + Title + xwjxh.xbuyj(13248), Title, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    RemoveIndicator();
                }
            }
        }



        internal override int GetYAxisIndex()
        {
            return _view.YAxes.FindIndex(IsOwnYAxis);
        }

        private bool IsOwnYAxis(AxisY axis)
        {
            return axis == _yAxis;
        }

        internal override String GetCursorTitle(SeriesBaseXY series)
        {
            return xwjxh.xbuyj(13260);
        }

        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            return _bufferSize;
        }

        /// <summary>
        /// Returns three arrays in a fixed order: middle, upper, lower. Indicators that take this
        /// one as a source select among them by index, so the order must not change.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            double[] yhighs = new double[_bandSeries.PointCount];
            double[] ylows = new double[_bandSeries.PointCount];
            for (var i = 0; i < _bandSeries.PointCount; i++)
            {
                yhighs[i] = _bandSeries.Points[i].YHigh;
                ylows[i] = _bandSeries.Points[i].YLow;
            }

            return new double[][] { _middleLine.GetYValues(), yhighs, ylows };
        }

        /// <summary>
        /// Removes both series from the view and disposes them before the base removal runs.
        /// Callers must not touch _bandSeries or _middleLine afterwards.
        /// </summary>
        internal override void RemoveIndicator()
        {
            _view.HighLowSeries.Remove(this._bandSeries);
            this._bandSeries.Dispose();

            _view.PointLineSeries.Remove(_middleLine);
            _middleLine.Dispose();

            _upperValueLabel.Dispose();
            _middleValueLabel.Dispose();
            _lowerValueLabel.Dispose();

            base.RemoveIndicator();
        }

        /// <summary>
        /// Computes the middle, upper and lower bands. The high and low arrays always come from the
        /// caller, but the centre values may be replaced by a source indicator's output or an OHLC
        /// field. The warm-up count stored in _bufferSize is measured against closeValues.Length, taken
        /// before that replacement.
        /// </summary>
        internal void GetKeltnerChannels(double[] closeValues, double[] highValues, double[] lowValues, out double[] middleBand, out double[] upperBand, out double[] lowerBand)
        {
            var values = closeValues;

            var count = values.Length;

            // Axis assignments and _offset are reset to the main segment first, so an indicator
            // that was switched away from a segment source does not keep the old axis index.
            this._middleLine.AssignYAxisIndex = 0;
            this._bandSeries.AssignYAxisIndex = 0;

            _middleValueLabel.SetAxis(0);
            _upperValueLabel.SetAxis(0);
            _lowerValueLabel.SetAxis(0);

            _offset = 0;

            if (_sourceIndicator != null)
            {
                var indValues = _sourceIndicator.GetIndicatorValues();
                // An out-of-range _sourceIndex is reset to 0 rather than throwing, so the first
                // output array of the source is used.
                if (_sourceIndex < 0 || _sourceIndex + 1 > indValues.Length)
                {
                    _sourceIndex = 0;
                }
                values = indValues[_sourceIndex];


                // When the source lives in its own segment, all series and labels move to that
                // segment's Y axis so the bands share its scale.
                if (_sourceIndicator is SegmentIndicator)
                {
                    this._middleLine.AssignYAxisIndex = _sourceIndicator.GetYAxisIndex();
                    this._bandSeries.AssignYAxisIndex = _sourceIndicator.GetYAxisIndex();

                    _middleValueLabel.SetAxis(_sourceIndicator.GetYAxisIndex());
                    _upperValueLabel.SetAxis(_sourceIndicator.GetYAxisIndex());
                    _lowerValueLabel.SetAxis(_sourceIndicator.GetYAxisIndex());
                }

                // The source's own offset is inherited so that these bands line up in X with the
                // source's shifted points.
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField != null)
            {
                var ohlcData = _owner.GetCurrentData();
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
                    // An unlisted field leaves values as closeValues.
                    default:
                        break;
                }
            }

            TechnicalAnalysisRoutines.CalculateKeltnerChannels(values, highValues, lowValues, PeriodCountEMA, PeriodCountATR, Multiplier, out middleBand, out upperBand, out lowerBand);

            // If the routine returns no middle band, the shift is 0.
            if (middleBand != null)
                _bufferSize = count - middleBand.Length;
            else
                _bufferSize = 0;
        }

        /// <summary>
        /// Writes the computed bands into the series. The three arrays are indexed together with
        /// the same index, so upper and lower must be at least as long as middle. Each X is taken
        /// _bufferSize, the warm-up count, plus _offset further on. For example, 100 source points with 80
        /// middle values gives _bufferSize 20, so the first band point is drawn at xValues[20].
        /// </summary>
        internal void SetKeltnerChannelsData(double[] xValues, double[] middleValues, double[] upperValues, double[] lowerValues)
        {
            this._bandSeries.Clear();
            this._middleLine.Clear();

            if (xValues != null && middleValues != null && upperValues != null && lowerValues != null)
            {
                double[] shiftedX = new double[middleValues.Length];
                for (int i = 0; i < middleValues.Length; i++)
                {
                    shiftedX[i] = xValues[i + _bufferSize + _offset];
                }

                this._middleLine.AddPoints(shiftedX, middleValues, false);
                var points = new HighLowSeriesPoint[upperValues.Length];
                for (int i = 0; i < upperValues.Length; i++)
                {
                    points[i].X = shiftedX[i];
                    points[i].YHigh = upperValues[i];
                    points[i].YLow = lowerValues[i];
                }
                this._bandSeries.Points = points;

                // Each value label shows the last element of its band, so the arrays must be
                // non-empty here or indexing at Length - 1 fails.
                _upperValueLabel.SetValueLabelPositionAndText(upperValues[upperValues.Length - 1]);
                _middleValueLabel.SetValueLabelPositionAndText(middleValues[middleValues.Length - 1]);
                _lowerValueLabel.SetValueLabelPositionAndText(lowerValues[lowerValues.Length - 1]);
            }
            else
            {
                // When any input array is null, Double.MaxValue is passed to the labels in place
                // of a value, and the series stay cleared.
                _upperValueLabel.SetValueLabelPositionAndText(Double.MaxValue);
                _middleValueLabel.SetValueLabelPositionAndText(Double.MaxValue);
                _lowerValueLabel.SetValueLabelPositionAndText(Double.MaxValue);
            }

            // Other indicators are notified after this one is redrawn, so any indicator that uses
            // this one as its source can recompute from the new values.
            foreach (var indicator in _owner.Indicators)
            {
                indicator.OnSourceUpdated(this);
            }
        }

        internal override void ApplyValueLabelStyle(ValueLabelType labelType)
        {
            _upperValueLabel.SetValueLabelType(labelType);
            _middleValueLabel.SetValueLabelType(labelType);
            _lowerValueLabel.SetValueLabelType(labelType);
        }

    }
}

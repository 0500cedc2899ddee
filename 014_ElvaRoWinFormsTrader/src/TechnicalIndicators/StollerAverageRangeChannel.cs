/*
 * Draws a Stoller Average Range Channel on a trading chart as a high/low band series for the upper
 * and lower channel lines, a point line for the middle line, and three value labels that show the
 * last value of each. AttachToChart takes the chart's X axis and the Y axis the chart assigns to
 * this indicator, then builds the series and labels and registers them with the view and owner.
 * GetStollerAverageRangeChannel chooses the input (another indicator's output, an OHLC field, or
 * the passed array), runs the calculation and records the warm-up count and offset.
 * SetStollerAverageRangeChannelData then places the results at X positions based on that count and
 * offset, so it must run after the calculation, and finally notifies every indicator on the chart.
 * Property setters store their value and, once the series exist, either request a data
 * recalculation or apply an appearance change.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// Stoller Average Range Channels (STARC).
    /// </summary>
    public class StollerAverageRangeChannel : Indicator
    {
        #region Private fields.
        /// <summary>
        /// Holds the channel as one point per bar, with the upper band in YHigh and the lower band
        /// in YLow.
        /// </summary>
        internal HighLowSeries _bandSeries;
        internal PointLineSeries _middleLine;
        internal ValueLabel _upperValueLabel;
        internal ValueLabel _middleValueLabel;
        internal ValueLabel _lowerValueLabel;
        
        /// <summary>
        /// Period for the middle moving average; it is passed as the average period whatever
        /// MovingAverageType is set.
        /// </summary>
        internal int _periodCountEma = 20;
        internal int _periodCountAtr = 10;
        internal double _multiplier = 2d;
        internal MovingAverageType _movingAverageType = MovingAverageType.SimpleMovingAverage;
        internal Color _fillColor = Definitions.AppearanceSettings.BollingerBandFillColor;
        internal Color _lineColor = Definitions.AppearanceSettings.BollingerBandLineColor;
        internal double _lineWidth = 1.5;
        internal bool _trackIndicator = true;
        /// <summary>
        /// Count of leading input points with no computed value, set by
        /// GetStollerAverageRangeChannel and read by GetBufferSize and
        /// SetStollerAverageRangeChannelData.
        /// </summary>
        internal int _bufferSize;
        protected AxisX _xAxis;
        protected AxisY _yAxis;
        /// <summary>
        /// The initializer applies only to _limitYToStackSegment; _fillEnabled starts false.
        /// </summary>
        internal bool _fillEnabled, _limitYToStackSegment = true;
        #endregion
        #region Constructors.
        /// <summary>
        /// StollerAverageRangeChannel constructor.
        /// </summary>
        public StollerAverageRangeChannel() : base(null, null)
        {
            // Before AttachToChart the series are null, so these setters only store the colors;
            // ConstructSeries applies them later.
            LineColor = Definitions.AppearanceSettings.BollingerBandLineColor;
            FillColor = Definitions.AppearanceSettings.BollingerBandFillColor;
            Title = "Stoller Average Range Channel";
        }
        #endregion
        #region Methods directly inherited from base class.
        internal override void AttachToChart(TradingChart chart)
        {
            base.AttachToChart(chart);
            _xAxis = _owner._xAxis;
            // The owner supplies the Y axis this indicator draws on; GetYAxisIndex later looks it
            // up by reference.
            _yAxis = _owner.GetIndicatorOwner(this);
            // Called after both axes are set, because every series and label is created against
            // them.
            ConstructSeries();
        }
        private void ConstructSeries()
        {
            _bandSeries = new HighLowSeries(_view, _xAxis, _yAxis);
            // The Tag lets chart code that receives the series find this indicator again.
            _bandSeries.Tag = this;
            _bandSeries.AllowUserInteraction = true;
            _bandSeries.CursorTrackEnabled = false;
            // Only the band handles mouse input; a right-click on it offers to remove the whole
            // indicator.
            _bandSeries.MouseDown += DeleteIndicatorOnRightMouseClick;
            _bandSeries.Highlight = Highlight.None;
            _bandSeries.Fill.Color = FillColor;
            _bandSeries.Fill.GradientFill = GradientFill.Solid;
            // Fill and ReverseFill get the same color and style from FillEnabled, matching what
            // the FillEnabled setter applies later.
            _bandSeries.Fill.Style = (FillEnabled ? RectFillStyle.ColorOnly : RectFillStyle.None);
            _bandSeries.ReverseFill.Color = FillColor;
            _bandSeries.ReverseFill.GradientFill = GradientFill.Solid;
            _bandSeries.ReverseFill.Style = (FillEnabled ? RectFillStyle.ColorOnly : RectFillStyle.None);
            _bandSeries.LineStyleHigh.Color = LineColor;
            _bandSeries.LineStyleHigh.Width = LineWidth;
            _bandSeries.LineStyleLow.Color = LineColor;
            _bandSeries.LineStyleLow.Width = LineWidth;
            List<HighLowSeries> listHL = _view.HighLowSeries;
            // Adding the series to the view's list is what puts it on the chart; RemoveIndicator
            // takes it out again.
            listHL.Add(_bandSeries);
            _middleLine = new PointLineSeries(_view, _xAxis, _yAxis);
            _middleLine.Tag = this;
            // The middle line takes no mouse input, so clicks reach only the band.
            _middleLine.AllowUserInteraction = false;
            // Only the middle line can be tracked by the data cursor; cursor tracking on the band
            // is turned off above.
            _middleLine.CursorTrackEnabled = TrackIndicator;
            List<PointLineSeries> listPL = _view.PointLineSeries;
            listPL.Add(_middleLine);
            ChartRoutines.UpdateLineAndPointStyle(_middleLine, LineWidth, LineColor);
            _bandSeries.LimitYToStackSegment = _middleLine.LimitYToStackSegment = LimitYToStackSegment; // This is to keep the stack hidden along the series
            // Each of the three labels is colored with the line color, follows the clipping
            // setting, and is registered in the owner's pane list.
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
            // Set last, once every series and label exists.
            _objectsConstructed = true;
        }
        private void DeleteIndicatorOnRightMouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                // Removal happens only after the user confirms with Yes.
                DialogResult result = MessageBox.Show("Remove \"" + Title + "\" from the chart?", Title, MessageBoxButtons.YesNo);
                if (result == System.Windows.Forms.DialogResult.Yes)
                {
                    RemoveIndicator();
                }
            }
        }
        internal override int GetYAxisIndex()
        {
            // Returns the position of this indicator's own axis in the view's Y axis list, or -1
            // if it is not in the list.
            return _view.YAxes.FindIndex(IsOwnYAxis);
        }
        private bool IsOwnYAxis(AxisY value)
        {
            return value == _yAxis;
        }
        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            return "Stoller Average Range Channel";
        }
        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            // Ignores the series argument; the value is 0 until a calculation has produced
            // results.
            return _bufferSize;
        }
        #endregion
        #region Methods used internally by the TradingChart library.
        /// <summary>
        /// Returns the indicator values: the middle line, the upper band and the lower band.
        /// </summary>
        /// <returns>Arrays of the middle line, upper band and lower band values</returns>
        public override double[][] GetIndicatorValues()
        {
            // Copies the band points into two separate arrays; the returned order is middle,
            // upper, lower, so a consumer with source index 1 reads the upper band.
            double[] yHighs = new double[_bandSeries.PointCount];
            double[] yLows = new double[_bandSeries.PointCount];
            for (int i = 0; i < _bandSeries.PointCount; i++)
            {
                yHighs[i] = _bandSeries.Points[i].YHigh;
                yLows[i] = _bandSeries.Points[i].YLow;
            }            
            return new double[][] { _middleLine.GetYValues(), yHighs, yLows };
        }
        internal override void RemoveIndicator()
        {
            // Each series is taken out of the view's list before it is disposed, then the labels
            // are disposed and the base class finishes removal.
            _view.HighLowSeries.Remove(_bandSeries);
            _bandSeries.Dispose();

            _view.PointLineSeries.Remove(_middleLine);
            _middleLine.Dispose();

            _upperValueLabel.Dispose();
            _middleValueLabel.Dispose();
            _lowerValueLabel.Dispose();
            base.RemoveIndicator();
            
        }
        /// <summary>
        /// Internal method for calculating STARC from data.
        /// </summary>
        internal void GetStollerAverageRangeChannel(double[] data, double[] highs, double[] lows, out double[] middle, out double[] upper, out double[] lower)
        {
            // Taken from the passed array before data may be replaced below, so _bufferSize is
            // measured against this length.
            int dataLength = data.Length;

            // Defaults to axis 0 and no offset; a segment indicator source moves everything onto
            // its own axis below.
            _middleLine.AssignYAxisIndex = 0;
            _bandSeries.AssignYAxisIndex = 0;
            _middleValueLabel.SetAxis(0);
            _upperValueLabel.SetAxis(0);
            _lowerValueLabel.SetAxis(0);
            _offset = 0;

            if (_sourceIndicator != null)
            {
                double[][] sourceArr = _sourceIndicator.GetIndicatorValues();
                // An out-of-range index falls back to the first array: with three arrays from the
                // source, index 3 or -1 becomes 0.
                if (_sourceIndex < 0 || _sourceIndex + 1 > sourceArr.Length) _sourceIndex = 0;
                data = sourceArr[_sourceIndex];
                // Only a segment indicator source moves the series and labels to the source's Y
                // axis; other sources keep axis 0.
                if (_sourceIndicator is SegmentIndicator)
                {
                    _middleLine.AssignYAxisIndex = _sourceIndicator.GetYAxisIndex();
                    _bandSeries.AssignYAxisIndex = _sourceIndicator.GetYAxisIndex();
                    _middleValueLabel.SetAxis(_sourceIndicator.GetYAxisIndex());
                    _upperValueLabel.SetAxis(_sourceIndicator.GetYAxisIndex());
                    _lowerValueLabel.SetAxis(_sourceIndicator.GetYAxisIndex());
                }
                // The source's offset is carried over so these values line up with the source's X
                // positions.
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField != null)
            {
                // The chosen field is read from the chart's current data; if no case matches, data
                // stays as passed in.
                OhlcData[] current = _owner.GetCurrentData();
                switch (_sourceField)
                {
                    case OhlcField.Open:
                        data = OhlcDataRoutines.GetOpenValuesFromOhlcData(current);
                        break;
                    case OhlcField.High:
                        data = OhlcDataRoutines.GetHighValuesFromOhlcData(current);
                        break;
                    case OhlcField.Low:
                        data = OhlcDataRoutines.GetLowValuesFromOhlcData(current);
                        break;
                    case OhlcField.Close:
                        data = OhlcDataRoutines.GetCloseValuesFromOhlcData(current);
                        break;
                    case OhlcField.Volume:
                        data = OhlcDataRoutines.GetVolumeValuesFromOhlcData(current);
                        break;
                    case OhlcField.OpenInterest:
                        data = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(current);
                        break;
                }
            }

            // Only data can be replaced by a source; highs and lows are always the arrays passed
            // in.
            TechnicalAnalysisRoutines.CalculateStollerAverageRangeChannels(data, highs, lows, PeriodCountEMA, PeriodCountATR, Multiplier, this.MovingAverageType, out middle, out upper, out lower);
            if (middle != null)
            {
                // The count of leading points with no value. With 100 input points and 81 middle
                // values, _bufferSize is 19, and the drawn series start 19 positions later.
                _bufferSize = dataLength - middle.Length;
            }
            else
            {
                // With no result there are no leading points to skip.
                _bufferSize = 0;
            }
        }
        internal void SetStollerAverageRangeChannelData(double[] xValues, double[] yMiddle, double[] yUpper, double[] yLower)
        {
            // Both series are cleared first, so a call with missing input leaves them empty.
            _bandSeries.Clear();
            _middleLine.Clear();

            if (xValues != null && yMiddle != null && yUpper != null && yLower != null)
            {
                double[] x = new double[yMiddle.Length];
                for (int i = 0; i < yMiddle.Length; i++)
                {
                    // Each computed value takes the X the warm-up count plus any offset
                    // inherited from a source indicator further on. With _bufferSize 19 and _offset 0, value 0 sits
                    // at xValues[19]. This needs xValues to hold at least _bufferSize + yMiddle.Length
                    // entries.
                    x[i] = xValues[i + _bufferSize + _offset]; // The calculated values are aligned to the end of the data
                }
                // The X array built above is shared by the middle line and the band, so all three
                // lines line up bar by bar.
                _middleLine.AddPoints(x, yMiddle, false);
                HighLowSeriesPoint[] points = new HighLowSeriesPoint[yUpper.Length];
                for (int i = 0; i < yUpper.Length; i++)
                {
                    points[i].X = x[i];
                    points[i].YHigh = yUpper[i];
                    points[i].YLow = yLower[i];
                }
                _bandSeries.Points = points;
                // Each label shows the last computed value of its line.
                _upperValueLabel.SetValueLabelPositionAndText(yUpper[yUpper.Length - 1]);
                _middleValueLabel.SetValueLabelPositionAndText(yMiddle[yMiddle.Length - 1]);
                _lowerValueLabel.SetValueLabelPositionAndText(yLower[yLower.Length - 1]);
            }
            else
            {
                // With any input missing, each label is given double.MaxValue in place of a value.
                _upperValueLabel.SetValueLabelPositionAndText(double.MaxValue);
                _middleValueLabel.SetValueLabelPositionAndText(double.MaxValue);
                _lowerValueLabel.SetValueLabelPositionAndText(double.MaxValue);
            }
            // Every indicator on the chart is told this one changed, so any indicator that reads
            // these values can update.
            foreach (Indicator ind in _owner.Indicators)
            {
                ind.OnSourceUpdated(this);
            }
        }
        internal override void ApplyValueLabelStyle(ValueLabelType label)
        {
            // One label style is applied to all three labels.
            _upperValueLabel.SetValueLabelType(label);
            _middleValueLabel.SetValueLabelType(label);
            _lowerValueLabel.SetValueLabelType(label);
        }
        #endregion
        #region Properties.
        /// <summary>
        /// The number of time periods used to calculate the moving average, set to 20 periods by default.
        /// </summary>
        [DefaultValue(typeof(int), "20")]
        [Description("The number of time periods used to calculate the moving average, set to 20 periods by default.")]
        public int PeriodCountEMA
        {
            get { return _periodCountEma; }
            set
            {
                // Values below 1 are raised to 1: 0 or -5 become 1.
                if (value < 1) value = 1;
                _periodCountEma = value;
                // Recalculation is requested only once the series exist; before that the value is
                // only stored.
                if (_bandSeries != null && _middleLine != null) Update(IndicatorUpdateFlags.Data);
            }
        }
        /// <summary>
        /// The number of time periods used to calculate the Average True Range (ATR), set to 10 periods by default.
        /// </summary>
        [DefaultValue(typeof(int), "10")]
        [Description("The number of time periods used to calculate the Average True Range (ATR), set to 10 periods by default.")]
        public int PeriodCountATR
        {
            get { return _periodCountAtr; }
            set
            {
                // Clamped the same way as PeriodCountEMA: values below 1 become 1.
                if (value < 1) value = 1;
                _periodCountAtr = value;
                if (_bandSeries != null && _middleLine != null) Update(IndicatorUpdateFlags.Data);
            }
        }
        /// <summary>
        /// Multiplier for the Average True Range (ATR).
        /// </summary>
        [DefaultValue(2d)]
        [Description("Multiplier for the Average True Range (ATR).")]
        public double Multiplier
        {
            get { return _multiplier; }
            set
            {
                // Stored as given, with no range check.
                _multiplier = value;
                if (_bandSeries != null && _middleLine != null) Update(IndicatorUpdateFlags.Data);
            }
        }
        /// <summary>
        /// Gets or sets which moving average is used during STARC calculations.
        /// </summary>
        [DefaultValue(MovingAverageType.SimpleMovingAverage)]
        [Description("Gets or sets which moving average is used during STARC calculations.")]
        public MovingAverageType MovingAverageType
        {
            get { return _movingAverageType; }
            set
            {
                _movingAverageType = value;
                // Only the middle line is checked here before asking for a data update.
                if (_middleLine != null) Update(IndicatorUpdateFlags.Data);
            }
        }
        /// <summary>
        /// Gets or sets whether the channel area is colored.
        /// </summary>
        [DefaultValue(false)]
        [Description("Gets or sets whether the channel area is colored.")]
        public bool FillEnabled
        {
            get { return _fillEnabled; }
            set
            {
                _fillEnabled = value;
                // Visual changes go through ApplyIfConstructed, and only once the band series exists; earlier
                // values are applied in ConstructSeries.
                if (_bandSeries != null) ApplyIfConstructed(delegate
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
        /// <summary>
        /// The color of the channel area. Has effect only if FillEnabled is set true.
        /// </summary>
        [Description("The color of the channel area. Has effect only if FillEnabled is set true.")]
        public Color FillColor
        {
            get { return _fillColor; }
            set
            {
                _fillColor = value;
                // Both fills take the new color so the channel area stays one color; the change
                // waits until the band series exists.
                if (_bandSeries != null) ApplyIfConstructed(delegate
                {
                    _bandSeries.Fill.Color = value;
                    _bandSeries.ReverseFill.Color = value;
                    Update(IndicatorUpdateFlags.Appearance);
                });
            }
        }
        /// <summary>
        /// Gets or sets the color for all the indicator lines.
        /// </summary>
        [Description("Gets or sets the color for all the indicator lines.")]
        public Color LineColor
        {
            get { return _lineColor; }
            // The middle line is restyled with the current LineWidth, and the labels follow the
            // new color too.
            set { _lineColor = value; if (_middleLine != null && _bandSeries != null) ApplyIfConstructed(delegate
                {
                    _bandSeries.LineStyleHigh.Color = value;
                    _bandSeries.LineStyleLow.Color = value;
                    ChartRoutines.UpdateLineAndPointStyle(_middleLine, LineWidth, value);
                    _upperValueLabel.SetValueLabelColor(value);
                    _middleValueLabel.SetValueLabelColor(value);
                    _lowerValueLabel.SetValueLabelColor(value);
                    Update(IndicatorUpdateFlags.Appearance);
                }); }
        }
        /// <summary>
        /// Gets or sets the width of all the indicator lines.
        /// </summary>
        [DefaultValue(1.5)]
        [Description("Gets or sets the width of all the indicator lines.")]
        public double LineWidth
        {
            get { return _lineWidth; }
            // Both band edges and the middle line get the width; the middle line keeps the current
            // LineColor.
            set { _lineWidth = value; if (_bandSeries != null && _middleLine != null) ApplyIfConstructed(delegate
                {
                    _bandSeries.LineStyleHigh.Width = value;
                    _bandSeries.LineStyleLow.Width = value;
                    ChartRoutines.UpdateLineAndPointStyle(_middleLine, value, LineColor);
                    Update(IndicatorUpdateFlags.Appearance);
                    
                }); }
        }
        /// <summary>
        /// Allow Data Cursor to track this indicator.
        /// </summary>
        [DefaultValue(true)]
        [Description("Allow Data Cursor to track this indicator.")]
        public bool TrackIndicator
        {
            get { return _trackIndicator; }
            set
            {
                // Only the middle line's cursor tracking changes; the band never takes part in
                // cursor tracking.
                _trackIndicator = value;
                if (_bandSeries != null && _middleLine != null) ApplyIfConstructed(delegate
                {
                    _middleLine.CursorTrackEnabled = value;
                    Update(IndicatorUpdateFlags.Appearance);
                });
            }
        }
        /// <summary>
        /// STARC are clipped outside the main segment, and not shown on segment indicators.
        /// </summary>
        [DefaultValue(true)]
        [Description("STARC are clipped outside the main segment, and not shown on segment indicators.")]
        public bool LimitYToStackSegment
        {
            get { return _limitYToStackSegment; }
            set
            {
                // Applied to both series and to the out-of-bounds visibility of all three labels,
                // the same as in ConstructSeries.
                _limitYToStackSegment = value;
                if (_bandSeries != null && _middleLine != null) ApplyIfConstructed(delegate
                {
                    _bandSeries.LimitYToStackSegment = value;
                    _middleLine.LimitYToStackSegment = value;
                    _upperValueLabel.SetVisibilityOfYOutofBoundsValue(value);
                    _middleValueLabel.SetVisibilityOfYOutofBoundsValue(value);
                    _lowerValueLabel.SetVisibilityOfYOutofBoundsValue(value);
                    Update(IndicatorUpdateFlags.Appearance);
                });
            }
        }
        #endregion
    }
}

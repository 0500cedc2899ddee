/*
 * Draws the Aroon Oscillator as one line in its own chart segment, with a Y axis fixed to
 * −100..100. AttachToChart takes the owner's X axis and builds the series and its value label;
 * RemoveIndicator removes and disposes them. UpdateDataCalculations picks the input the same way
 * as Aroon, calls the oscillator routine with PeriodCount and returns the result, recording how
 * many leading bars produce no output. The caller passes that result to PerformDraw, which plots
 * it, updates the label and notifies every chart indicator. Setters store their value and restyle
 * or request updates once the objects exist.
 */
using System.ComponentModel;
using System.Drawing;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// Aroon Oscillator is the indicator calculated by deducting Aroon Down from Aroon Up. 
    /// </summary>
    public class AroonOscillator : SegmentIndicator
    {
        /// <summary>
        /// The single plotted line. It is null until AttachToChart runs, and the setters test for
        /// that.
        /// </summary>
        internal PointLineSeries _points;
        internal AxisX _xAxis;
        internal ValueLabel _oscillatorDecor;

        /// <summary>
        /// Input bars without output. GetBufferSize returns it, and PerformDraw adds it to each
        /// index to find the bar's X.
        /// </summary>
        internal int _leadingCount;

        private const string AroonOscillatorName = "Aroon Osc.";

        /// <summary>
        /// Lookback, default 25; PeriodCount raises any value below 1 to 1.
        /// </summary>
        internal int _periodCount = 25;
        internal Color _lineColor = Definitions.AppearanceSettings.IndicatorPale;
        internal double _lineWidth = 2;
        internal bool _limitYToStackSegment = true;

        /// <summary>
        /// _points is still null here, so the LineColor setter only stores the color.
        /// </summary>
        public AroonOscillator() : base(null, null)
        {
            Title = "Aroon Osc.";
            LineColor = Definitions.AppearanceSettings.IndicatorPale;
        }

        private void ConstructObjects()
        {
            _points = new PointLineSeries(_view, _xAxis, _segmentYAxis);
            _points.LineStyle.Width = LineWidth;
            _points.Title.Text = Title;
            _points.Tag = this;
            _view.PointLineSeries.Add(_points);
            _points.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(_points, LineWidth, LineColor);

            // Up and Down each lie in 0..100, so their difference spans −100..100.
            _segmentYAxis.SetRange(-100, 100);
            _segmentYAxis.Title.Text = Title;

            _oscillatorDecor = new ValueLabel(_owner, _xAxis, _segmentYAxis);
            _oscillatorDecor.SetValueLabelColor(LineColor);
            _oscillatorDecor.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_oscillatorDecor);
            // Set only after the series and the label exist.
            _objectsConstructed = true;
        }

        internal override void AttachToChart(TradingChart owner)
        {
            base.AttachToChart(owner);
            // This must precede ConstructObjects, which hands _xAxis to the series and the label.
            _xAxis = owner._xAxis;
            ConstructObjects();
        }

        internal override void RemoveIndicator()
        {
            _view.PointLineSeries.Remove(_points);
            _points.Dispose();
            _oscillatorDecor.Dispose();
            base.RemoveIndicator();
        }

        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            // There is only one series, so every series gets the indicator title.
            return Title;
        }

        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            return _leadingCount;
        }


        /// <summary>
        /// Returns a double[][] array where the first subarray contains the actual indicator values: Aroon Oscillator.
        /// </summary>
        /// <returns>The actual indicator values: Aroon Oscillator.</returns>
        public override double[][] GetIndicatorValues()
        {
            // A single array, so a dependent indicator whose source index is anything other than 0
            // falls back to 0.
            return new[] { _points.GetYValues() };
        }

        internal double[] UpdateDataCalculations(double[] data, double[] xValues)
        {
            double[] d = data;
            // dataCount comes from the passed data, before any source substitution.
            int dataCount = d.Length;

            // Reset on each call; only a source indicator's shift is inherited.
            _offset = 0;
            if (_sourceIndicator != null)
            {
                double[][] indicatorValues = _sourceIndicator.GetIndicatorValues();
                // An out-of-range source index falls back to the first array.
                if (_sourceIndex < 0 || _sourceIndex + 1 > indicatorValues.Length)
                    _sourceIndex = 0;
                d = indicatorValues[_sourceIndex];
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField != null)
            {
                // A field that is not listed leaves d as the passed data.
                OhlcData[] ohlcData = _owner.GetCurrentData();
                switch (_sourceField)
                {
                    case OhlcField.Open:
                        d = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.High:
                        d = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.Low:
                        d = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.Close:
                        d = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.Volume:
                        d = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.OpenInterest:
                        d = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcData);
                        break;
                }
            }

            double[] result;
            // The period comes from the property; Aroon instead receives it as a parameter.
            result = TechnicalAnalysisRoutines.CalculateAroonOscillator(d,
                xValues, PeriodCount);
            // Example: 100 input bars and 75 outputs give _leadingCount = 25. A null result gives
            // 0.
            if (result != null)
                _leadingCount = dataCount - result.Length;
            else
                _leadingCount = 0;
            return result;
        }

        /// <summary>
        /// Each output takes the X of the bar at its index plus the dropped leading bars plus the
        /// source shift, keeping it under the bar it describes.
        /// </summary>
        internal void PerformDraw(double[] xValues, double[] aroonOscillator)
        {
            // Cleared first, so missing input leaves the line empty.
            _points.Clear();
            if (xValues != null && aroonOscillator != null)
            {
                double[] x = new double[aroonOscillator.Length];
                for (int i = 0; i < aroonOscillator.Length; i++)
                    x[i] = xValues[i + _leadingCount + _offset];
                _points.AddPoints(x, aroonOscillator, false);
                // The label shows the most recent oscillator value.
                _oscillatorDecor.SetValueLabelPositionAndText(aroonOscillator[aroonOscillator.Length - 1]);
            }
            else
            {
                // Without output, the label receives double.MaxValue instead of a value.
                _oscillatorDecor.SetValueLabelPositionAndText(double.MaxValue);
            }
            // This runs after the new points are in place, so a notified indicator reading
            // GetIndicatorValues sees them.
            foreach (Indicator ind in _owner.Indicators)
                ind.OnSourceUpdated(this);
            // Fits the axis after plotting.
            FitSegmentYAxis();
        }

        internal override void ApplyValueLabelStyle(ValueLabelType type)
        {
            _oscillatorDecor.SetValueLabelType(type);
        }

        /// <summary>
        /// Gets and sets the number of time periods used to calculate Aroon-Up and Aroon-Down values.
        /// </summary>
        [Description(@"The number of time periods used to calculate Aroon-Up and Aroon-Down values.")]
        [DefaultValue(typeof(int), "25")]
        public int PeriodCount
        {
            get { return _periodCount; }
            set
            {
                // For example, 0 becomes 1.
                if (value < 1)
                    value = 1;
                _periodCount = value;
                // A data update is requested only after attachment.
                if (_points != null)
                    Update(IndicatorUpdateFlags.Data);
            }
        }

        /// <summary>
        /// Gets or sets the color of the Aroon Oscillator line.
        /// </summary>
        [Description(@"Gets or sets the color of the Aroon Oscillator line.")]
        public Color LineColor
        {
            get { return _lineColor; }
            set
            {
                _lineColor = value;
                // The color is stored at once. Restyling the line and label waits until _points
                // exists and uses the current LineWidth.
                if (_points != null)
                    ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_points, LineWidth, _lineColor);
                        _oscillatorDecor.SetValueLabelColor(_lineColor);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
            }
        }

        /// <summary>
        /// Gets or sets the width of the Aroon Oscillator line.
        /// </summary>
        [Description(@"Gets or sets the width of the Aroon Oscillator line.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get { return _lineWidth; }
            set
            {
                _lineWidth = value;
                // The width is applied with the current LineColor.
                if (_points != null)
                    ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_points, _lineWidth, LineColor);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
            }
        }

        /// <summary>
        /// Gets or sets whether or not the indicator is clipped outside the segment it belongs to.
        /// </summary>
        [Description(@"Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return _limitYToStackSegment; }
            set
            {
                _limitYToStackSegment = value;
                // The flag goes to both the series and the label so they clip the same way.
                if (_points != null)
                    ApplyIfConstructed(() =>
                    {
                        _points.LimitYToStackSegment = _limitYToStackSegment;
                        _oscillatorDecor.SetVisibilityOfYOutofBoundsValue(_limitYToStackSegment);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
            }
        }
    }
}

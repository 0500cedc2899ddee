/*
 * Draws the Aroon Up and Aroon Down lines in their own chart segment, whose Y axis is fixed to
 * 0–100. AttachToChart takes the owner's X axis, then builds two line series and two value labels
 * and registers them with the view and the owner; RemoveIndicator removes and disposes them.
 * UpdateDataCalculations picks the input array (another indicator's output, an OHLC field, or the
 * passed data), runs the Aroon routine and records how many leading bars produce no output.
 * PerformDraw then places each output under its bar, updates the labels and notifies every chart
 * indicator. Property setters store their value and, once the objects exist, restyle them and
 * request an update.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// Aroon is an indicator, which reveals what the price is doing and identifies whether a security is trending, and the strength of the trend. 
    /// </summary>
    public class Aroon : SegmentIndicator
    {
        /// <summary>
        /// The two plotted lines. Both stay null until AttachToChart runs, and the property setters
        /// test for that before touching them.
        /// </summary>
        internal PointLineSeries
            _up,
            _down;

        /// <summary>
        /// The owner's X axis, taken in AttachToChart rather than created here.
        /// </summary>
        internal AxisX _xAxis;

        /// <summary>
        /// Labels that show the latest value of each line, in that line's color.
        /// </summary>
        internal ValueLabel
            _upDecor,
            _downDecor;

        /// <summary>
        /// Input bars that have no output (input length minus output length). GetBufferSize returns
        /// it, and PerformDraw adds it to each output index to find its X.
        /// </summary>
        internal int _leadingCount;

        private const string AroonName = "Aroon";

        /// <summary>
        /// Start colors; the constructor sets the same values again through the properties.
        /// </summary>
        internal Color
            _upLineColor = Definitions.AppearanceSettings.IndicatorOrange,
            _downLineColor = Definitions.AppearanceSettings.IndicatorBlue;

        /// <summary>
        /// Lookback length, default 25; PeriodCount raises any value below 1 to 1.
        /// </summary>
        internal int _periodCount = 25;
        internal double _lineWidth = 2;
        internal bool _limitYToStackSegment = true;

        /// <summary>
        /// At this point _up and _down are still null, so the color setters only store their values
        /// and restyle nothing.
        /// </summary>
        public Aroon() : base(null, null)
        {
            Title = "Aroon";
            AroonUpLineColor = Definitions.AppearanceSettings.IndicatorOrange;
            AroonDownLineColor = Definitions.AppearanceSettings.IndicatorBlue;
        }

        private void ConstructObjects()
        {
            // Both series share the owner's X axis and this segment's Y axis. Tag refers back to
            // this indicator.
            _up = new PointLineSeries(_view, _xAxis, _segmentYAxis);
            _up.LineStyle.Width = LineWidth;
            _up.Title.Text = "Aroon Up";
            _up.Tag = this;
            _view.PointLineSeries.Add(_up);

            _down = new PointLineSeries(_view, _xAxis, _segmentYAxis);
            _down.LineStyle.Width = LineWidth;
            _down.Title.Text = "Aroon Down";
            _down.Tag = this;
            _view.PointLineSeries.Add(_down);

            // Clipping and styling use the property values, so settings made before attachment
            // take effect here.
            _up.LimitYToStackSegment = _down.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(_up, LineWidth, AroonUpLineColor);
            ChartRoutines.UpdateLineAndPointStyle(_down, LineWidth, AroonDownLineColor);

            // Aroon values lie between 0 and 100, so the segment's axis is fixed to that span.
            _segmentYAxis.SetRange(0, 100);
            _segmentYAxis.Title.Text = Title;

            // The labels go into the owner's _indicatorPanes rather than the view's series list.
            _upDecor = new ValueLabel(_owner, _xAxis, _segmentYAxis);
            _upDecor.SetValueLabelColor(AroonUpLineColor);
            _upDecor.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_upDecor);

            _downDecor = new ValueLabel(_owner, _xAxis, _segmentYAxis);
            _downDecor.SetValueLabelColor(AroonDownLineColor);
            _downDecor.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_downDecor);
            // Set last, so the flag is raised only after every object above exists.
            _objectsConstructed = true;
        }

        internal override void AttachToChart(TradingChart owner)
        {
            base.AttachToChart(owner);
            // This must come before ConstructObjects, which passes _xAxis to both series and both
            // labels.
            _xAxis = owner._xAxis;
            ConstructObjects();
        }


        internal override void RemoveIndicator()
        {
            // Each series is taken out of the view before it is disposed, so the view holds no
            // disposed series.
            _view.PointLineSeries.Remove(_up);
            _up.Dispose();
            _view.PointLineSeries.Remove(_down);
            _down.Dispose();
            _upDecor.Dispose();
            _downDecor.Dispose();
            base.RemoveIndicator();
        }

        /// <summary>
        /// Falls back to Title for any series other than the two lines.
        /// </summary>
        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            if (series == _up)
                return "Aroon Up";
            if (series == _down)
                return "Aroon Down";
            return Title;
        }

        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            // Both lines drop the same leading bars, so the series argument is ignored.
            return _leadingCount;
        }

        /// <summary>
        /// Returns a double[][] array where the first subarray contains the actual indicator values: Aroon Up, Aroon Down.
        /// </summary>
        /// <returns>The actual indicator values: Aroon Up, Aroon Down.</returns>
        public override double[][] GetIndicatorValues()
        {
            // Order is Up, then Down. An indicator that uses this one as its source selects a line
            // by index 0 or 1.
            return new[] { _up.GetYValues(), _down.GetYValues() };
        }

        internal void UpdateDataCalculations(double[] data, double[] xValues, int periodCount, out double[] aroonUp,
            out double[] aroonDown)
        {
            // dataCount is taken from the passed data before any source substitution below.
            double[] d = data;
            int dataCount = d.Length;
            // Reset on each call, so only a source indicator's shift carries over; an OHLC or
            // raw-data source has no shift.
            _offset = 0;
            if (_sourceIndicator != null)
            {
                double[][] indicatorValues = _sourceIndicator.GetIndicatorValues();
                // An out-of-range index falls back to the first array. For example, index 2 on a
                // source with two arrays becomes 0.
                if (_sourceIndex < 0 || _sourceIndex + 1 > indicatorValues.Length)
                    _sourceIndex = 0;
                d = indicatorValues[_sourceIndex];
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField != null)
            {
                // A field that is not listed below leaves d as the passed data.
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

            TechnicalAnalysisRoutines.CalculateAroon(d,
                xValues, periodCount, out aroonUp, out aroonDown);
            // Example: 100 input bars and 76 outputs give _leadingCount = 24. With no output it is
            // 0.
            if (aroonUp != null)
                _leadingCount = dataCount - aroonUp.Length;
            else
                _leadingCount = 0;
        }

        /// <summary>
        /// Each output takes the X of its bar: its index plus the dropped leading bars plus the
        /// source shift, e.g. index 0 with 25 leading and offset 0 draws at x = xValues[25].
        /// </summary>
        internal void PerformDraw(double[] xValues, double[] aroonUp, double[] aroonDown)
        {
            // Both series are cleared first, so missing input leaves them empty.
            _up.Clear();
            _down.Clear();
            if (xValues != null && aroonUp != null && aroonDown != null)
            {
                double[] x = new double[aroonUp.Length];
                for (int i = 0; i < aroonUp.Length; i++)
                    x[i] = xValues[i + _leadingCount + _offset];
                _up.AddPoints(x, aroonUp, false);
                // Down reuses Up's X array, so it is drawn with the same bar positions as Up.
                _down.AddPoints(x, aroonDown, false);
                // Each label takes the last, most recent value of its line.
                _upDecor.SetValueLabelPositionAndText(aroonUp[aroonUp.Length - 1]);
                _downDecor.SetValueLabelPositionAndText(aroonDown[aroonDown.Length - 1]);
            }
            else
            {
                // With no output, the labels receive double.MaxValue instead of a value.
                _upDecor.SetValueLabelPositionAndText(double.MaxValue);
                _downDecor.SetValueLabelPositionAndText(double.MaxValue);
            }
            // This runs after the series hold their new points, so GetIndicatorValues called from
            // a notified indicator returns the fresh values.
            foreach (Indicator ind in _owner.Indicators)
                ind.OnSourceUpdated(this);
            // Fits the segment axis after the points are in place.
            FitSegmentYAxis();
        }

        internal override void ApplyValueLabelStyle(ValueLabelType type)
        {
            // Both labels always share one style.
            _upDecor.SetValueLabelType(type);
            _downDecor.SetValueLabelType(type);
        }

        /// <summary>
        /// Gets and sets the number of time periods used to calculate Aroon indicator, set to 25 periods by default.
        /// </summary>
        [Description(@"The number of time periods used to calculate Aroon indicator, set to 25 periods by default.")]
        [DefaultValue(typeof(int), "25")]
        public int PeriodCount
        {
            get { return _periodCount; }
            set
            {
                // For example, 0 or −5 becomes 1.
                if (value < 1)
                    value = 1;
                _periodCount = value;
                // A data update is requested only once the series exist.
                if (_up != null && _down != null)
                    Update(IndicatorUpdateFlags.Data);
            }
        }

        /// <summary>
        /// Gets or sets the color of the Aroon Up line.
        /// </summary>
        [Description(@"Gets or sets the color of the Aroon Up line.")]
        public Color AroonUpLineColor
        {
            get { return _upLineColor; }
            set
            {
                _upLineColor = value;
                // The color is always stored. It is applied to the line, and to the label, only
                // once _up exists, and it uses the current LineWidth.
                if (_up != null)
                    ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_up, LineWidth, _upLineColor);
                        _upDecor.SetValueLabelColor(_upLineColor);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
            }
        }

        /// <summary>
        /// Gets or sets the color of the Aroon Down line.
        /// </summary>
        [Description(@"Gets or sets the color of the Aroon Down line.")]
        public Color AroonDownLineColor
        {
            get { return _downLineColor; }
            set
            {
                _downLineColor = value;
                // Same as AroonUpLineColor, for the Down line and its label.
                if (_down != null)
                    ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_down, LineWidth, _downLineColor);
                        _downDecor.SetValueLabelColor(_downLineColor);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
            }
        }

        /// <summary>
        /// Gets or sets the width of the Aroon lines.
        /// </summary>
        [Description(@"Gets or sets the width of the Aroon lines.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get { return _lineWidth; }
            set
            {
                _lineWidth = value;
                // The width goes to both lines, each keeping its own color.
                if (_up != null && _down != null)
                    ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_up, _lineWidth, AroonUpLineColor);
                        ChartRoutines.UpdateLineAndPointStyle(_down, _lineWidth, AroonDownLineColor);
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
                // The flag is applied to both series and both labels so they clip the same way.
                if (_up != null && _down != null)
                    ApplyIfConstructed(() =>
                    {
                        _up.LimitYToStackSegment = _down.LimitYToStackSegment = _limitYToStackSegment;
                        _upDecor.SetVisibilityOfYOutofBoundsValue(_limitYToStackSegment);
                        _downDecor.SetVisibilityOfYOutofBoundsValue(_limitYToStackSegment);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
            }
        }
    }
}

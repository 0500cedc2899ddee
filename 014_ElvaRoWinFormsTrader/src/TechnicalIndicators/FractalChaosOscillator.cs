/*
 * Draws a fractal chaos oscillator as one line in its own chart segment, with the Y axis held at
 * -1 to 1. Attaching to a chart builds the line series and a value label. CalculateFCO then
 * chooses the input array: the X array passed in, another indicator's output, or an OHLC field. It
 * runs the shared routine and records how many bars the result falls short of the input.
 * UpdateLineFromFCO uses that shortfall and the inherited _offset to place each value on its bar,
 * moves the label and calls OnSourceUpdated on every indicator of the chart.
 */
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;
using System.ComponentModel;
using System.Drawing;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    public class FractalChaosOscillator : SegmentIndicator
    {
        /// <summary>
        /// Created in SetupObjects, so it stays null until the indicator is attached; the property
        /// setters test it before touching it.
        /// </summary>
        internal ElvaRo.WinForms.Charting.SeriesXY.PointLineSeries _pls;
        internal ElvaRo.WinForms.Charting.Axes.AxisX _axisX;
        internal ValueLabel _setLVal;
        /// <summary>
        /// Input length minus result length from the latest CalculateFCO call, or 0 when the
        /// routine returned null; it shifts the plotted X positions and is what GetBufferSize
        /// reports.
        /// </summary>
        internal int _offsetLine;
        private const string _sLabelIndicatorName = "FCO";

        /// <summary>
        /// The setter clamps this to at least 1.
        /// </summary>
        internal int _periodCount = 2;
        internal System.Drawing.Color _lineColor = ElvaRo.WinForms.Trader.Definitions.AppearanceSettings.IndicatorCyan;
        internal double _lineWidth = 2;
        internal bool _limitYToStackSegment = true;

        /// <summary>
        /// _pls is still null at this point, so setting LineColor only stores the colour;
        /// SetupObjects applies it later.
        /// </summary>
        public FractalChaosOscillator() : base(null, null)
        {
            Title = "Fractal Chaos Oscillator";
            LineColor = ElvaRo.WinForms.Trader.Definitions.AppearanceSettings.IndicatorCyan;
        }

        /// <summary>
        /// Uses _view, _axisX and _segmentYAxis, so _axisX must already be set, as AttachToChart
        /// does before calling this; the constructed flag is set last, after the series and label
        /// exist.
        /// </summary>
        private void SetupObjects()
        {
            _pls = new ElvaRo.WinForms.Charting.SeriesXY.PointLineSeries(_view, _axisX, _segmentYAxis);
            _pls.LineStyle.Width = _lineWidth;
            _pls.Title.Text = Title;
            _pls.Tag = this;
            _view.PointLineSeries.Add(_pls);
            _pls.LimitYToStackSegment = _limitYToStackSegment;
            ElvaRo.WinForms.Trader.Routines.ChartRoutines.UpdateLineAndPointStyle(_pls, _lineWidth, _lineColor);
            // The axis range is fixed rather than fitted, and UpdateLineFromFCO sets it back after
            // every redraw.
            _segmentYAxis.SetRange(-1, 1);
            _segmentYAxis.Title.Text = Title;
            _setLVal = new ValueLabel(_owner, _axisX, _segmentYAxis);
            _setLVal.SetValueLabelColor(_lineColor);
            _setLVal.SetVisibilityOfYOutofBoundsValue(_limitYToStackSegment);
            _owner._indicatorPanes.Add(_setLVal);
            _objectsConstructed = true;
        }

        internal override void AttachToChart(TradingChart chart)
        {
            base.AttachToChart(chart);
            _axisX = _owner._xAxis;
            // SetupObjects runs only after _axisX has been read from the owner that the base
            // attach works with.
            SetupObjects();
        }

        internal override void RemoveIndicator()
        {
            // The series is taken out of the view before it is disposed, then the label is
            // disposed and the base class finishes the removal.
            _view.PointLineSeries.Remove(_pls);
            _pls.Dispose();
            _setLVal.Dispose();
            base.RemoveIndicator();
        }

        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            return Title;
        }

        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            return _offsetLine;
        }

        public override double[][] GetIndicatorValues()
        {
            // The single plotted line is exposed as output index 0, which is the index a
            // consumer's out-of-range _sourceIndex falls back to.
            return new double[][] { _pls.GetYValues() };
        }

        internal double[] CalculateFCO(double[] x, double[] y)
        {
            double[] source = x;
            // The length is taken from x before source can be replaced, so _offsetLine is always
            // measured against the X array, even when the data comes from another indicator.
            int iInputLen = source.Length;
            // The shift is reset on each call and is inherited only from a source indicator; with
            // an OHLC field or plain x it stays 0.
            _offset = 0;
            if (_sourceIndicator != null)
            {
                // get from source indicator
                double[][] values = _sourceIndicator.GetIndicatorValues();
                if (_sourceIndex < 0 || _sourceIndex + 1 > values.Length)
                {
                    // The fallback is stored in the field, so later calls also read the first
                    // output series.
                    _sourceIndex = 0;
                }
                source = values[_sourceIndex];
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField != null)
            {
                OhlcData[] input = _owner.GetCurrentData();
                switch (_sourceField)
                {
                    case OhlcField.Open: source = OhlcDataRoutines.GetOpenValuesFromOhlcData(input); break;
                    case OhlcField.High: source = OhlcDataRoutines.GetHighValuesFromOhlcData(input); break;
                    case OhlcField.Low: source = OhlcDataRoutines.GetLowValuesFromOhlcData(input); break;
                    case OhlcField.Close: source = OhlcDataRoutines.GetCloseValuesFromOhlcData(input); break;
                    case OhlcField.Volume: source = OhlcDataRoutines.GetVolumeValuesFromOhlcData(input); break;
                    case OhlcField.OpenInterest: source = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(input); break;
                    // An unlisted field leaves source as the X array.
                    default: break;
                }
            }
            double[] retVal = TechnicalAnalysisRoutines.CalculateFractalChaosOscillator(source, y, PeriodCount);
            if (retVal != null)
            {
                // Example: 100 input bars and 96 results give _offsetLine 4.
                _offsetLine = iInputLen - retVal.Length;
            }
            else
            {
                _offsetLine = 0;
            }
            return retVal;
        }

        internal void UpdateLineFromFCO(double[] x, double[] y)
        {
            // Clearing first means that null input leaves the line empty.
            _pls.Clear();
            if (x != null && y != null)
            {
                // X positions are taken both offsets further on so values land on their bars. Example:
                // value 0 with _offsetLine 4 and _offset 2 plots at x[6].
                double[] actualXVals = new double[y.Length];
                for (int i = 0; i < y.Length; i++)
                {
                    actualXVals[i] = x[i + _offsetLine + _offset];
                }
                _pls.AddPoints(actualXVals, y, false);
                _setLVal.SetValueLabelPositionAndText(y[y.Length - 1]);
            }
            else
            {
                // With no data the label is passed double.MaxValue instead of a real value.
                _setLVal.SetValueLabelPositionAndText(double.MaxValue);
            }
            foreach (Indicator indicator in _owner.Indicators)
            {
                // Every indicator on the chart is handed this one, whether or not it uses it as a
                // source.
                indicator.OnSourceUpdated(this);
            }
            _segmentYAxis.SetRange(-1, 1);
        }

        internal override void ApplyValueLabelStyle(ValueLabelType type)
        {
            _setLVal.SetValueLabelType(type);
        }

        [Description("The number of bars/candles needed to form a fractal.\n"
           + "A new fractal is formed when n number of bars/candles before and after a High or Low peak are lower or higher respectively.")]
        [DefaultValue(typeof(int), "2")]
        public int PeriodCount
        {
            get
            {
                return _periodCount;
            }
            set
            {
                // A value below 1 is raised to 1. A data update is requested only once the series
                // exists; before attachment the value is only stored.
                if (value < 1)
                {
                    value = 1;
                }
                _periodCount = value;
                if (_pls != null)
                {
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        [Description("Gets or sets the color of the Fractal Chaos Oscillator line.")]
        public System.Drawing.Color LineColor
        {
            get { return _lineColor; }
            set
            {
                // The colour is stored even before attachment, so SetupObjects picks it up;
                // afterwards the line style and the label colour change together.
                _lineColor = value;
                if (_pls != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        ElvaRo.WinForms.Trader.Routines.ChartRoutines.UpdateLineAndPointStyle(_pls, _lineWidth, value);
                        _setLVal.SetValueLabelColor(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        [Description("Gets or sets the width of the Fractal Chaos Oscillator line.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get { return _lineWidth; }
            set
            {
                // Before attachment the width is only stored and is applied by SetupObjects;
                // afterwards the style is rebuilt with the current colour.
                _lineWidth = value;
                if (_pls != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        ElvaRo.WinForms.Trader.Routines.ChartRoutines.UpdateLineAndPointStyle(_pls, value, _lineColor);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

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
                // One flag drives both the clipping of the series and the label's treatment of
                // values outside the Y range.
                _limitYToStackSegment = value;
                if (_pls != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        _pls.LimitYToStackSegment = value;
                        _setLVal.SetVisibilityOfYOutofBoundsValue(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
    }
}

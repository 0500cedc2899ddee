/*
 * Draws a Gopalakrishnan range index as one line in its own chart segment. The Y axis starts at 0
 * to 100 and is fitted to the data after each update. Attaching to a chart builds the series and a
 * value label. CalculateGopalakrishnanRangeIndex then chooses the input array, runs the shared
 * routine with y and PeriodCount, and records how many bars the result falls short of the input.
 * UpdateLineFromGAPO uses that count plus the inherited _offset to place each point, updates the
 * label and calls OnSourceUpdated on every indicator of the chart.
 */
using ElvaRo.WinForms.Trader.Routines;
using System;
using System.ComponentModel;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    public class GopalakrishnanRangeIndex : SegmentIndicator
    {
        /// <summary>
        /// Null until SetupObjects runs on attachment; every setter checks it before applying
        /// changes.
        /// </summary>
        internal ElvaRo.WinForms.Charting.SeriesXY.PointLineSeries _pls;
        internal ElvaRo.WinForms.Charting.Axes.AxisX _axisX;
        internal ValueLabel _setLVal;
        /// <summary>
        /// Input length minus result length from the last calculation, or 0 when the routine
        /// returned null; it shifts X positions and is what GetBufferSize returns.
        /// </summary>
        internal int _offsetLine;
        private const string _sLabelIndicatorName = "GAPO";

        /// <summary>
        /// The setter clamps this to at least 1.
        /// </summary>
        internal int _periodCount = 14;
        internal System.Drawing.Color _lineColor = ElvaRo.WinForms.Trader.Definitions.AppearanceSettings.IndicatorOrange;
        internal double _lineWidth = 2;
        internal bool _limitYToStackSegment = true;

        /// <summary>
        /// LineColor is set while _pls is still null, so the colour is only stored here and applied
        /// by SetupObjects.
        /// </summary>
        public GopalakrishnanRangeIndex()
            : base(null, null)
        {
            Title = "Gopalakrishnan Range Index";
            LineColor = ElvaRo.WinForms.Trader.Definitions.AppearanceSettings.IndicatorOrange;
        }

        /// <summary>
        /// Needs _axisX to be set before it runs, as AttachToChart ensures; the constructed flag is
        /// set only after the series and label exist.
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
            // This starting range lasts only until the first UpdateLineFromGAPO, which fits the
            // axis instead.
            _segmentYAxis.SetRange(0.0, 100.0);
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
            // SetupObjects runs only after _axisX is read from the owner that the base attach
            // works with.
            SetupObjects();
        }

        internal override void RemoveIndicator()
        {
            // The series is detached from the view before being disposed; the label goes next,
            // then the base removal runs.
            _view.PointLineSeries.Remove(_pls);
            _pls.Dispose();
            _setLVal.Dispose();
            base.RemoveIndicator();
        }

        internal override string GetCursorTitle(ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY series)
        {
            return Title;
        }

        internal override int GetBufferSize(ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY series = null)
        {
            return _offsetLine;
        }

        public override double[][] GetIndicatorValues()
        {
            // The plotted line is output index 0, the index a consumer falls back to when its
            // _sourceIndex is out of range.
            return new double[][] { _pls.GetYValues() };
        }

        internal double[] CalculateGopalakrishnanRangeIndex(double[] x, double[] y)
        {
            double[] source = x;
            // Measured on x before source may be replaced, so _offsetLine always compares the
            // result with the X array length.
            int iInputLen = source.Length;
            // Reset on every call and copied only from a source indicator; with an OHLC field or
            // plain x it stays 0.
            _offset = 0;
            if (_sourceIndicator != null)
            {
                // get from source indicator
                double[][] values = _sourceIndicator.GetIndicatorValues();
                if (_sourceIndex < 0 || _sourceIndex + 1 > values.Length)
                {
                    // The reset index is written back, so later calls keep reading the first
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
                    // An unlisted field keeps the X array as source.
                    default: break;
                }
            }
            double[] retVal = TechnicalAnalysisRoutines.CalculateGopalakrishnanRangeIndex(source, y, PeriodCount);
            if (retVal != null)
            {
                // Example: 200 input bars and 187 results give _offsetLine 13.
                _offsetLine = iInputLen - retVal.Length;
            }
            else
            {
                _offsetLine = 0;
            }
            return retVal;
        }

        internal void UpdateLineFromGAPO(double[] x, double[] y)
        {
            // Clearing first leaves the line empty when either array is null.
            _pls.Clear();
            if (x != null && y != null)
            {
                double[] actualXVals = new double[y.Length];
                // Each point takes the X the line offset plus the inherited source offset further on.
                // Example: value 10 with offsets 13 and 0 plots at x[23].
                for (int i = 0; i < y.Length; i++)
                {
                    actualXVals[i] = x[i + _offsetLine + _offset];
                }
                _pls.AddPoints(actualXVals, y, false);
                _setLVal.SetValueLabelPositionAndText(y[y.Length - 1]);
            }
            else
            {
                // Without data the label receives double.MaxValue rather than a value.
                _setLVal.SetValueLabelPositionAndText(double.MaxValue);
            }
            foreach (Indicator indicator in _owner.Indicators)
            {
                // All chart indicators receive this one, whether or not they take it as their
                // source.
                indicator.OnSourceUpdated(this);
            }
            // Unlike the fixed range set in SetupObjects, the axis is fitted to the data after
            // each redraw.
            FitSegmentYAxis();
        }

        internal override void ApplyValueLabelStyle(ValueLabelType type)
        {
            _setLVal.SetValueLabelType(type);
        }

        [Description("The number of time periods in the Gopalakrishnan Range Index calculations, set to 14 periods by default.")]
        [DefaultValue(typeof(int), "14")]
        public int PeriodCount
        {
            get
            {
                return _periodCount;
            }
            set
            {
                // A value below 1 becomes 1, and a data update is requested only when the series
                // exists.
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

        [Description("Gets or sets the color of the Gopalakrishnan Range Index line.")]
        public System.Drawing.Color LineColor
        {
            get { return _lineColor; }
            set
            {
                // Stored even before attachment; once the series exists, the line style and the
                // label colour are updated together.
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

        [Description("Gets or sets the width of the Gopalakrishnan Range Index line.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get { return _lineWidth; }
            set
            {
                // Before attachment only stored; afterwards the style is rebuilt with the current
                // colour and an appearance update is requested.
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
                // Controls both the series clipping and whether the label shows values outside the
                // Y range.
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

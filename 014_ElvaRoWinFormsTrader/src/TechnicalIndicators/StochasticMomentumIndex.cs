/*
 * Computes a stochastic momentum oscillator (%K) and its moving-average signal line (%D) and draws
 * both in the indicator's own chart segment. AttachToChart takes the owner's X axis and builds two
 * line series, two value labels and the custom Y-axis ticks. Calculate chooses the input (another
 * indicator's output, an OHLC field of the owner's current data, or the passed values), runs the
 * shared routine and records how many leading bars each output lacks. AddPoints uses those counts
 * to line each output up with its dates, refreshes the labels and notifies the owner's indicators.
 * Property setters store the value and, once the series exist, request a data or appearance
 * update.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    public class StochasticMomentumIndex : SegmentIndicator
    {
        #region Fields
        /// <summary>
        /// Both series are null until ConstructObjects runs, which is why the property setters test
        /// them before updating anything.
        /// </summary>
        internal PointLineSeries _oscillatorSeries, _movingAverageSeries;
        internal AxisX _indicatorAxisX;
        internal ValueLabel _oscillatorOverboughtLabel, _oscillatorOversoldLabel;
        /// <summary>
        /// Number of leading input bars that have no output value, for %K and %D respectively;
        /// Calculate sets them and AddPoints and GetBufferSize read them.
        /// </summary>
        internal int _oscillatorOffset, _movingAverageOffset;
        private const MovingAverageType DefaultOscillatorMovingAverage = MovingAverageType.ExponentialMovingAverage;
        private const MovingAverageType DefaultMovingAverageMovingAverage = MovingAverageType.ExponentialMovingAverage;
        private const string OscillatorText = "%K";
        private const string MovingAverageText = "%D";
        internal int _periodCount = 14;
        /// <summary>
        /// These two are not initialised here, so they hold the enum's zero value until their
        /// properties are set.
        /// </summary>
        internal MovingAverageType _oscillatorMovingAverage;
        internal MovingAverageType _movingAverageMovingAverage;
        internal int _firstSmoothPeriods = 3;
        internal int _doubleSmoothPeriods = 3;
        internal int _movingAveragePeriods = 3;
        /// <summary>
        /// Levels on the -100..+100 oscillator scale, drawn as coloured custom ticks by
        /// RebuildCustomTicks.
        /// </summary>
        internal double _overboughtRange = 40;
        internal double _oversoldRange = -40;
        internal Color _oscillatorLineColor = Definitions.AppearanceSettings.IndicatorBlue;
        internal Color _movingAverageLineColor = Definitions.AppearanceSettings.IndicatorCyan;
        internal Color _overboughtColor = Definitions.AppearanceSettings.RsiHighColor;
        internal Color _oversoldColor = Definitions.AppearanceSettings.RsiLowColor;
        internal double _lineWidth = 2.0;
        internal bool _limitYToStackSegment = true;
        #endregion

        #region Constructor & construction
        /// <summary>
        /// Passes null for both base arguments; chart objects are only created later in
        /// AttachToChart, so most members assume that call has happened.
        /// </summary>
        public StochasticMomentumIndex()
            : base(null, null)
        {
            Title = Common.AllStr(0x10B64BCE24B420CCu, 0x0000);
            // The series are still null at this point, so the line-colour setters only store the
            // values.
            OscillatorLineColor = Definitions.AppearanceSettings.IndicatorBlue;
            MovingAverageLineColor = Definitions.AppearanceSettings.IndicatorCyan;
            OverboughtColor = Definitions.AppearanceSettings.RsiHighColor;
            OversoldColor = Definitions.AppearanceSettings.RsiLowColor;
        }

        /// <summary>
        /// Needs _view, _owner and _segmentYAxis from base.AttachToChart and _indicatorAxisX
        /// already set, so it is only called from AttachToChart.
        /// </summary>
        private void ConstructObjects()
        {
            _oscillatorSeries = new PointLineSeries(_view, _indicatorAxisX, _segmentYAxis);
            _oscillatorSeries.LineStyle.Width = LineWidth;
            _oscillatorSeries.Title.Text = Title;
            // Tagging each series with this indicator lets code that holds only a series reach the
            // indicator that owns it.
            _oscillatorSeries.Tag = this;
            _view.PointLineSeries.Add(_oscillatorSeries);

            _movingAverageSeries = new PointLineSeries(_view, _indicatorAxisX, _segmentYAxis);
            _movingAverageSeries.LineStyle.Width = LineWidth;
            // The signal series title combines both symbols, giving "%K+%D".
            _movingAverageSeries.Title.Text = OscillatorText + "+" + MovingAverageText;
            _movingAverageSeries.Tag = this;
            _view.PointLineSeries.Add(_movingAverageSeries);

            // Both lines always share the same clipping setting, here and in the
            // LimitYToStackSegment setter.
            _oscillatorSeries.LimitYToStackSegment = _movingAverageSeries.LimitYToStackSegment = LimitYToStackSegment;

            ElvaRo.WinForms.Trader.Routines.ChartRoutines.UpdateLineAndPointStyle(_oscillatorSeries, LineWidth, OscillatorLineColor);
            ElvaRo.WinForms.Trader.Routines.ChartRoutines.UpdateLineAndPointStyle(_movingAverageSeries, LineWidth, MovingAverageLineColor);

            // Starting range; AddPoints switches it to -100..100 after each data load.
            _segmentYAxis.SetRange(0, 100);
            _segmentYAxis.Title.Text = Title;
            _segmentYAxis.CustomTicksEnabled = true;

            // Despite its name this label carries the oscillator line colour and, in AddPoints,
            // shows the last %K value; the next label carries the signal colour and shows the last
            // %D value.
            _oscillatorOverboughtLabel = new ValueLabel(_owner, _indicatorAxisX, _segmentYAxis);
            _oscillatorOverboughtLabel.SetValueLabelColor(OscillatorLineColor);
            _oscillatorOverboughtLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_oscillatorOverboughtLabel);

            _oscillatorOversoldLabel = new ValueLabel(_owner, _indicatorAxisX, _segmentYAxis);
            _oscillatorOversoldLabel.SetValueLabelColor(MovingAverageLineColor);
            _oscillatorOversoldLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_oscillatorOversoldLabel);

            RebuildCustomTicks();

            // Set last, after every object above exists.
            _objectsConstructed = true;
        }

        /// <summary>
        /// Disposes the existing ticks and adds four: fixed -100 and +100 ticks in the major tick
        /// colour, and the oversold and overbought levels in their own colours. It runs during
        /// construction and whenever a level or level colour changes, and the final invalidate
        /// makes the axis redraw the new ticks.
        /// </summary>
        internal void RebuildCustomTicks()
        {
            ElvaRo.WinForms.Trader.Routines.ChartRoutines.DisposeAllAndClear(_segmentYAxis.CustomTicks);
            _segmentYAxis.CustomTicks.Add(new CustomAxisTick(_segmentYAxis, -100, "-100", 8, true, _segmentYAxis.MajorDivTickStyle.Color, CustomTickStyle.TickAndGrid));
            _segmentYAxis.CustomTicks.Add(new CustomAxisTick(_segmentYAxis, OversoldRange, OversoldRange.ToString(Common.AllStr(0x10B64BCE24B420CCu, 0x0001)), 8, true, OversoldColor, CustomTickStyle.TickAndGrid));
            _segmentYAxis.CustomTicks.Add(new CustomAxisTick(_segmentYAxis, OverboughtRange, OverboughtRange.ToString(Common.AllStr(0x10B64BCE24B420CCu, 0x0001)), 8, true, OverboughtColor, CustomTickStyle.TickAndGrid));
            _segmentYAxis.CustomTicks.Add(new CustomAxisTick(_segmentYAxis, 100, "+100", 8, true, _segmentYAxis.MajorDivTickStyle.Color, CustomTickStyle.TickAndGrid));
            _segmentYAxis.InvalidateCustomTicks();
        }

        /// <summary>
        /// The base call runs first because it supplies _owner, _view and the segment axis; taking
        /// the owner's shared X axis keeps the indicator aligned with the price bars.
        /// </summary>
        internal override void AttachToChart(TradingChart chart)
        {
            base.AttachToChart(chart);
            _indicatorAxisX = _owner._xAxis;
            ConstructObjects();
        }

        /// <summary>
        /// Each series is removed from the view before it is disposed, and the base cleanup runs
        /// last.
        /// </summary>
        internal override void RemoveIndicator()
        {
            _view.PointLineSeries.Remove(_oscillatorSeries);
            _oscillatorSeries.Dispose();
            _view.PointLineSeries.Remove(_movingAverageSeries);
            _movingAverageSeries.Dispose();
            _oscillatorOverboughtLabel.Dispose();
            _oscillatorOversoldLabel.Dispose();
            base.RemoveIndicator();
        }
        #endregion

        #region IOscillatorIndicator implementation
        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            // Any series other than the signal series, null included, gets the second title.
            if (series == _movingAverageSeries)
                return Common.AllStr(0x10B64BCE24B420CCu, 0x0002);
            else
                return Common.AllStr(0x10B64BCE24B420CCu, 0x0003);
        }

        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            // Returns the signal line's leading-bar count for its series and the %K count for
            // anything else, including the default null.
            if (series == _movingAverageSeries)
                return _movingAverageOffset;
            else
                return _oscillatorOffset;
        }

        /// <summary>
        /// Returns the values of this indicator.
        /// </summary>
        /// <returns>First array is the oscillator indicator line and the second array is the moving average line.</returns>
        public override double[][] GetIndicatorValues()
        {
            // Reads the values back from the series, so the result reflects the last AddPoints
            // call rather than the last Calculate.
            return new double[][] { _oscillatorSeries.GetYValues(), _movingAverageSeries.GetYValues() };
        }

        /// <summary>
        /// The high and low arrays always come from the caller, whichever source the main input is
        /// taken from.
        /// </summary>
        internal void Calculate(double[] values, double[] highValues, double[] lowValues,
            out double[] stochasticMomentumIndexValues, out double[] movingAverageValues)
        {
            double[] calculationValues = values;
            // The count is taken from the passed values before any source substitution, so both
            // offsets are measured against that length.
            int count = calculationValues.Length;
            // Reset on every call; with a source indicator it inherits that indicator's own
            // offset, so AddPoints shifts dates by both amounts.
            _offset = 0;
            if (_sourceIndicator != null)
            {
                double[][] vals = _sourceIndicator.GetIndicatorValues();
                // An index outside the source's arrays falls back to its first array; for example
                // index 2 with two arrays becomes 0.
                if (_sourceIndex < 0 || _sourceIndex + 1 > vals.Length)
                    _sourceIndex = 0;
                calculationValues = vals[_sourceIndex];
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField != null)
            {
                // A field not listed in the switch leaves calculationValues as the passed values.
                OhlcData[] data = _owner.GetCurrentData();
                switch (_sourceField)
                {
                    case OhlcField.Open: calculationValues = ElvaRo.WinForms.Trader.Routines.OhlcDataRoutines.GetOpenValuesFromOhlcData(data); break;
                    case OhlcField.High: calculationValues = ElvaRo.WinForms.Trader.Routines.OhlcDataRoutines.GetHighValuesFromOhlcData(data); break;
                    case OhlcField.Low: calculationValues = ElvaRo.WinForms.Trader.Routines.OhlcDataRoutines.GetLowValuesFromOhlcData(data); break;
                    case OhlcField.Close: calculationValues = ElvaRo.WinForms.Trader.Routines.OhlcDataRoutines.GetCloseValuesFromOhlcData(data); break;
                    case OhlcField.Volume: calculationValues = ElvaRo.WinForms.Trader.Routines.OhlcDataRoutines.GetVolumeValuesFromOhlcData(data); break;
                    case OhlcField.OpenInterest: calculationValues = ElvaRo.WinForms.Trader.Routines.OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data); break;
                }
            }
            ElvaRo.WinForms.Trader.Routines.TechnicalAnalysisRoutines.CalculateStochasticMomentumIndex(calculationValues, highValues, lowValues,
                PeriodCount, FirstSmoothPeriods, DoubleSmoothPeriods, MovingAveragePeriods, OscillatorMovingAverage, MAMovingAverage,
                out stochasticMomentumIndexValues, out movingAverageValues);
            // The offsets are the leading bars the routine dropped; with 100 input values, 86 %K
            // values and 84 %D values they would be 14 and 16.
            if (stochasticMomentumIndexValues != null)
            {
                _oscillatorOffset = count - stochasticMomentumIndexValues.Length;
                _movingAverageOffset = count - movingAverageValues.Length;
            }
            else
            {
                // With no result there is nothing to skip, so both offsets return to zero.
                _oscillatorOffset = 0;
                _movingAverageOffset = 0;
            }
        }

        /// <summary>
        /// Both series are cleared first, so missing dates or %K values leave the indicator empty.
        /// </summary>
        internal void AddPoints(double[] dateValues, double[] osc, double[] ma)
        {
            _oscillatorSeries.Clear();
            _movingAverageSeries.Clear();
            if (dateValues != null && osc != null)
            {
                // Each %K value is matched to the date index i + _oscillatorOffset + _offset; with
                // offsets 14 and 0, osc[0] is drawn at dateValues[14].
                double[] d = new double[osc.Length];
                for (int i = 0; i < osc.Length; i++)
                    d[i] = dateValues[i + _oscillatorOffset + _offset];
                _oscillatorSeries.AddPoints(d, osc, false);
                if (ma != null)
                {
                    // %D starts _movingAverageOffset - _oscillatorOffset bars after %K; with 86 %K
                    // dates and offsets 14 and 16 it takes 84 dates starting at d[2].
                    double[] md = new double[d.Length - _movingAverageOffset + _oscillatorOffset];
                    Array.Copy(d, _movingAverageOffset - _oscillatorOffset, md, 0, md.Length);
                    _movingAverageSeries.AddPoints(md, ma, false);
                    // The label shows the last %D value; double.MaxValue is passed instead
                    // whenever there is no value to show.
                    _oscillatorOversoldLabel.SetValueLabelPositionAndText(ma[ma.Length - 1]);
                }
                else
                    _oscillatorOversoldLabel.SetValueLabelPositionAndText(double.MaxValue);
                // The other label shows the last %K value.
                _oscillatorOverboughtLabel.SetValueLabelPositionAndText(osc[osc.Length - 1]);
            }
            else
            {
                _oscillatorOverboughtLabel.SetValueLabelPositionAndText(double.MaxValue);
                _oscillatorOversoldLabel.SetValueLabelPositionAndText(double.MaxValue);
            }

            // Every indicator on the owner, this one included, is told that this indicator changed
            // so that ones using it as a source can recalculate.
            foreach (Indicator ind in _owner.Indicators)
                ind.OnSourceUpdated(this);

            // Fixed symmetric range for the oscillator scale, replacing the 0..100 set at
            // construction.
            _segmentYAxis.SetRange(-100, 100);
        }

        internal override void ApplyValueLabelStyle(ValueLabelType value)
        {
            // Both labels always use the same label type.
            _oscillatorOverboughtLabel.SetValueLabelType(value);
            _oscillatorOversoldLabel.SetValueLabelType(value);
        }
        #endregion

        #region Public properties
        /// <summary>
        /// The four period setters clamp values below 1 up to 1 (so 0 becomes 1) and ask for a data
        /// recalculation only after both series exist.
        /// </summary>
        [Description("The number of time periods used to calculate the stochastic (%K) values. This is the lookback period to check for highest Highs and lowest Lows.")]
        [DefaultValue(14)]
        public int PeriodCount
        {
            get { return _periodCount; }
            set
            {
                if (value < 1)
                    value = 1;
                _periodCount = value; if (_oscillatorSeries != null && _movingAverageSeries != null) Update(IndicatorUpdateFlags.Data);
            }
        }
        [Description("The number of time periods used for the first smoothing of the stochastic (%K) values.")]
        [DefaultValue(3)]
        public int FirstSmoothPeriods
        {
            get { return _firstSmoothPeriods; }
            set
            {
                if (value < 1)
                    value = 1;
                _firstSmoothPeriods = value; if (_oscillatorSeries != null && _movingAverageSeries != null) Update(IndicatorUpdateFlags.Data);
            }
        }
        [Description("The number of time periods used for the second (double) smoothing of the stochastic (%K) values.")]
        [DefaultValue(3)]
        public int DoubleSmoothPeriods
        {
            get { return _doubleSmoothPeriods; }
            set
            {
                if (value < 1)
                    value = 1;
                _doubleSmoothPeriods = value; if (_oscillatorSeries != null && _movingAverageSeries != null) Update(IndicatorUpdateFlags.Data);
            }
        }
        [Description("The number of time periods used to calculate the moving average (%D) line.")]
        [DefaultValue(3)]
        public int MovingAveragePeriods
        {
            get { return _movingAveragePeriods; }
            set
            {
                if (value < 1)
                    value = 1;
                _movingAveragePeriods = value; if (_oscillatorSeries != null && _movingAverageSeries != null) Update(IndicatorUpdateFlags.Data);
            }
        }
        /// <summary>
        /// Changing either moving-average type changes the computed values, so it requests a data
        /// update rather than an appearance update.
        /// </summary>
        [Description("Gets or sets which moving average is used to smooth the oscillator (%K) line.")]
        [DefaultValue(DefaultOscillatorMovingAverage)]
        public MovingAverageType OscillatorMovingAverage
        {
            get { return _oscillatorMovingAverage; }
            set { _oscillatorMovingAverage = value; if (_oscillatorSeries != null && _movingAverageSeries != null) Update(IndicatorUpdateFlags.Data); }
        }
        [Description("Gets or sets which moving average is used to calculate the moving average (%D) line.")]
        [DefaultValue(DefaultMovingAverageMovingAverage)]
        public MovingAverageType MAMovingAverage
        {
            get { return _movingAverageMovingAverage; }
            set { _movingAverageMovingAverage = value; if (_oscillatorSeries != null && _movingAverageSeries != null) Update(IndicatorUpdateFlags.Data); }
        }
        /// <summary>
        /// Changing a level rebuilds the custom ticks so the coloured tick moves, then requests an
        /// appearance refresh; both steps go through ApplyIfConstructed.
        /// </summary>
        [Description("Overbought range. Values above this are considered overbought. Default value is 40.")]
        [DefaultValue(40d)]
        public double OverboughtRange
        {
            get { return _overboughtRange; }
            set
            {
                _overboughtRange = value;
                ApplyIfConstructed(delegate()
                {
                    RebuildCustomTicks();
                    Update(IndicatorUpdateFlags.Appearance);
                });
            }
        }
        [Description("Oversold range. Values below this are considered oversold. Default value is -40.")]
        [DefaultValue(-40d)]
        public double OversoldRange
        {
            get { return _oversoldRange; }
            set
            {
                _oversoldRange = value;
                ApplyIfConstructed(delegate()
                {
                    RebuildCustomTicks();
                    Update(IndicatorUpdateFlags.Appearance);
                });
            }
        }
        /// <summary>
        /// The captured value is applied to the %K series and to the label that shows the last %K
        /// value, keeping their colours matched.
        /// </summary>
        [Description("Gets or sets the color of the Oscillator line.")]
        public Color OscillatorLineColor
        {
            get { return _oscillatorLineColor; }
            set
            {
                _oscillatorLineColor = value;
                if (_oscillatorSeries != null)
                    ApplyIfConstructed(delegate() { ElvaRo.WinForms.Trader.Routines.ChartRoutines.UpdateLineAndPointStyle(_oscillatorSeries, LineWidth, value); _oscillatorOverboughtLabel.SetValueLabelColor(value); Update(IndicatorUpdateFlags.Appearance); });
            }
        }
        /// <summary>
        /// The same pattern for the %D series and the label that shows the last %D value.
        /// </summary>
        [Description("Gets or sets the color of the moving average line.")]
        public Color MovingAverageLineColor
        {
            get { return _movingAverageLineColor; }
            set
            {
                _movingAverageLineColor = value;
                if (_movingAverageSeries != null)
                    ApplyIfConstructed(delegate() { ElvaRo.WinForms.Trader.Routines.ChartRoutines.UpdateLineAndPointStyle(_movingAverageSeries, LineWidth, value); _oscillatorOversoldLabel.SetValueLabelColor(value); Update(IndicatorUpdateFlags.Appearance); });
            }
        }
        /// <summary>
        /// Level colours only affect the custom ticks, so the ticks are rebuilt to pick up the new
        /// colour.
        /// </summary>
        [Description("Gets or sets the color of the overbought limit.")]
        public Color OverboughtColor
        {
            get { return _overboughtColor; }
            set
            {
                _overboughtColor = value;
                ApplyIfConstructed(delegate() { RebuildCustomTicks(); Update(IndicatorUpdateFlags.Appearance); });
            }
        }
        [Description("Gets or sets the color of the oversold limit.")]
        public Color OversoldColor
        {
            get { return _oversoldColor; }
            set
            {
                _oversoldColor = value;
                ApplyIfConstructed(delegate() { RebuildCustomTicks(); Update(IndicatorUpdateFlags.Appearance); });
            }
        }
        /// <summary>
        /// The new width goes to both series, each keeping its current colour.
        /// </summary>
        [Description("Gets or sets the width of the oscillator and moving average lines.")]
        [DefaultValue(2d)]
        public double LineWidth
        {
            get { return _lineWidth; }
            set
            {
                _lineWidth = value;
                if (_oscillatorSeries != null && _movingAverageSeries != null)
                {
                    ApplyIfConstructed(delegate()
                    {
                        ElvaRo.WinForms.Trader.Routines.ChartRoutines.UpdateLineAndPointStyle(_oscillatorSeries, value, OscillatorLineColor);
                        ElvaRo.WinForms.Trader.Routines.ChartRoutines.UpdateLineAndPointStyle(_movingAverageSeries, value, MovingAverageLineColor);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
        /// <summary>
        /// Clipping the series and hiding out-of-range label values are switched together, so the
        /// lines and labels stay consistent.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return _limitYToStackSegment; }
            set
            {
                _limitYToStackSegment = value;
                if (_oscillatorSeries != null && _movingAverageSeries != null)
                {
                    ApplyIfConstructed(delegate()
                    {
                        _oscillatorSeries.LimitYToStackSegment = value;
                        _movingAverageSeries.LimitYToStackSegment = value;
                        _oscillatorOverboughtLabel.SetVisibilityOfYOutofBoundsValue(value);
                        _oscillatorOversoldLabel.SetVisibilityOfYOutofBoundsValue(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
        #endregion
    }
}

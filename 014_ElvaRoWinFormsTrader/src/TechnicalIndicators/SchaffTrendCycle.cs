/*
 * Computes a Schaff Trend Cycle line from a value series plus high and low arrays and plots it in
 * its own chart segment with a value label. Periods and average types for two MACD averages and
 * two smoothed stochastic stages live in fields, and all are passed together to one routine in
 * TechnicalAnalysisRoutines. AttachToChart must run before any chart object exists: it takes the
 * owner's X axis and builds the series and the label. CalculateValues chooses the input and
 * records the warm-up gap; SetValues then places the results on X, notifies the chart's indicators
 * and refits the Y axis. Setters clamp periods to at least 1 and request updates only once the
 * series exists.
 */
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;
using System.ComponentModel;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    public class SchaffTrendCycle : SegmentIndicator
    {
        #region Internal variables.

        /// <summary>
        /// Used to initialise _lineWidth below.
        /// </summary>
        private const double DefaultLineWidth = 2;
        private const MovingAverageType DefaultMovingAverageShort = MovingAverageType.ExponentialMovingAverage;
        private const MovingAverageType DefaultMovingAverageLong = MovingAverageType.ExponentialMovingAverage;
        private const MovingAverageType DefaultMovingAverageFirstStochK = MovingAverageType.ExponentialMovingAverage;
        private const MovingAverageType DefaultMovingAverageFirstStochD = MovingAverageType.ExponentialMovingAverage;
        private const MovingAverageType DefaultMovingAverageSecondStochK = MovingAverageType.ExponentialMovingAverage;
        private const MovingAverageType DefaultMovingAverageSecondStochD = MovingAverageType.ExponentialMovingAverage;

        /// <summary>
        /// Number of leading input points that have no output value. CalculateValues writes it, and
        /// SetValues and GetBufferSize read it.
        /// </summary>
        internal int _indexOffset;

        /// <summary>
        /// Copied from the owner chart in AttachToChart. Both the series and the label are created
        /// against it.
        /// </summary>
        private AxisX _axisX;

        /// <summary>
        /// Null until AttachToChart. Each property setter checks it before doing any chart work.
        /// </summary>
        private PointLineSeries _series;

        /// <summary>
        /// Shows the latest value for the segment. It is created in _ctorCode, registered with the
        /// owner's panes and disposed in RemoveIndicator.
        /// </summary>
        internal ValueLabel _valueLabel;

        #endregion Internal variables.

        #region Private fields.

        private const string ShortName = "STC";

        /// <summary>
        /// The six average types below are passed to CalculateSchaffTrendCycle in the order: short,
        /// long, first %K, first %D, second %K, second %D.
        /// </summary>
        internal MovingAverageType _movingAverageShort;

        internal MovingAverageType _movingAverageLong;

        internal MovingAverageType _movingAverageFirstStochK;

        internal MovingAverageType _movingAverageFirstStochD;

        internal MovingAverageType _movingAverageSecondStochK;

        internal MovingAverageType _movingAverageSecondStochD;

        /// <summary>
        /// Long MACD period, 50 by default. Its setter clamps it independently of the short period,
        /// so nothing here keeps the short period below the long one.
        /// </summary>
        internal int _longPeriodCount = 50;

        internal int _shortPeriodCount = 23;

        /// <summary>
        /// Look-back for the first stochastic's highest and lowest values. The %K and %D counts
        /// that follow smooth that stage.
        /// </summary>
        internal int _firstStochasticPeriods = 10;

        internal int _firstStochKPeriods = 3;

        internal int _firstStochDPeriods = 3;

        /// <summary>
        /// Same three settings for the second stochastic stage, which the descriptions below tie to
        /// the final values.
        /// </summary>
        internal int _secondStochasticPeriods = 10;

        internal int _secondStochKPeriods = 3;

        internal int _secondStochDPeriods = 3;

        internal double _lineWidth = DefaultLineWidth;

        internal System.Drawing.Color _lineColor = Definitions.AppearanceSettings.IndicatorPale;
        /// <summary>
        /// Controls both series clipping and the label's handling of out-of-bounds values.
        /// </summary>
        internal bool _limitYToStackSegment = true;

        #endregion Private fields.

        #region Constructor.

        /// <summary>
        /// At construction _series is null, so the LineColor setter only stores the color.
        /// _ctorCode applies it later.
        /// </summary>
        public SchaffTrendCycle() : base(null, null)
        {
            Title = xwjxh.xbuyj(12005);
            LineColor = Definitions.AppearanceSettings.IndicatorPale;
        }

        #endregion Constructor.

        internal override void AttachToChart(TradingChart chart)
        {
            // The base call runs before _owner is read for its X axis, and _ctorCode needs that
            // axis.
            base.AttachToChart(chart);

            _axisX = _owner._xAxis;

            _ctorCode();
        }

        /// <summary>
        /// Builds the series and the label against _axisX. On the series it switches off
        /// highlighting and user interaction, and it sets only a title on the Y axis. The range
        /// comes later from FitSegmentYAxis in SetValues.
        /// </summary>
        private void _ctorCode()
        {
            //Main indicator series.
            _series = new PointLineSeries(_view, _axisX, _segmentYAxis);
            _series.Tag = this;
            _series.Title.Text = Title;
            _series.Highlight = Highlight.None;
            _series.AllowUserInteraction = false;
            // Clipping is set before the series joins the view's collection.
            _series.LimitYToStackSegment = LimitYToStackSegment;
            _view.PointLineSeries.Add(_series);

            //Y-axis.
            _segmentYAxis.Title.Text = Title;

            //Series line properties.
            ChartRoutines.UpdateLineAndPointStyle(_series, LineWidth, LineColor);

            //Value label.
            _valueLabel = new ValueLabel(_owner, _axisX, _segmentYAxis);
            _valueLabel.SetValueLabelColor(LineColor);
            _valueLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);

            // Registers the label with the owner's indicator panes; RemoveIndicator disposes it.
            _owner._indicatorPanes.Add(_valueLabel);

            // Set last, so it becomes true only after the series and label both exist.
            _objectsConstructed = true;
        }

        internal override void RemoveIndicator()
        {
            // The series is removed from the view before it is disposed. The label goes next and
            // the base cleanup runs last, mirroring the objects built in _ctorCode.
            _view.PointLineSeries.Remove(_series);
            ((ChartNode)_series).Dispose();

            _valueLabel.Dispose();

            base.RemoveIndicator();
        }

        /// <summary>
        /// Only values can be replaced by a source. highValues and lowValues are passed to the
        /// routine exactly as given.
        /// </summary>
        internal double[] CalculateValues(double[] values, double[] highValues, double[] lowValues)
        {
            // Captured from the array passed in, before any substitution below. The gap at the end
            // is measured against this length.
            int number = values.Length;

            // Cleared on each call so that a calculation without a source indicator adds no offset
            // when plotting.
            _offset = 0;

            if (_sourceIndicator != null)
            {
                //When indicator is calculated based on another indicator. (Indicator on indicator.)
                double[][] sourceValues = _sourceIndicator.GetIndicatorValues();

                // An index past the end is reset to 0. For example, 2 becomes 0 when the source
                // returns a single array. A negative index is reset the same way, and the field
                // keeps 0.
                if (_sourceIndex < 0 || _sourceIndex + 1 > sourceValues.Length)
                {
                    _sourceIndex = 0;
                }

                values = sourceValues[_sourceIndex];

                // Takes the source's own offset so the plotted line stays aligned with the data
                // underneath a chain of indicators.
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField != null)
            {
                //When indicator is calculated based on financial data.
                OhlcData[] currentData = _owner.GetCurrentData();

                // A field value with no case leaves values as the array passed in.
                switch (_sourceField)
                {
                    case OhlcField.Open:
                        values = OhlcDataRoutines.GetOpenValuesFromOhlcData(currentData);
                        break;
                    case OhlcField.High:
                        values = OhlcDataRoutines.GetHighValuesFromOhlcData(currentData);
                        break;
                    case OhlcField.Low:
                        values = OhlcDataRoutines.GetLowValuesFromOhlcData(currentData);
                        break;
                    case OhlcField.Close:
                        values = OhlcDataRoutines.GetCloseValuesFromOhlcData(currentData);
                        break;
                    case OhlcField.Volume:
                        values = OhlcDataRoutines.GetVolumeValuesFromOhlcData(currentData);
                        break;
                    case OhlcField.OpenInterest:
                        values = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(currentData);
                        break;
                }
            }

            // All six period counts and six average types go into one call, read through the
            // properties. Example: 200 inputs and 150 outputs give _indexOffset 50. A null output
            // leaves the gap at 0 and is returned unchanged.
            double[] output = TechnicalAnalysisRoutines.CalculateSchaffTrendCycle(values, highValues, lowValues,
                ShortPeriodCount, LongPeriodCount,
                FirstStochasticPeriods, FirstStochKPeriods, FirstStochDPeriods,
                SecondStochasticPeriods, SecondStochKPeriods, SecondStochDPeriods,
                MovingAverageShort, MovingAverageLong,
                MovingAverageFirstStochK, MovingAverageFirstStochD,
                MovingAverageSecondStochK, MovingAverageSecondStochD);

            if (output != null)
            {
                _indexOffset = number - output.Length;
            }
            else
            {
                _indexOffset = 0;
            }

            return output;
        }

        internal void SetValues(double[] xValues, double[] yValues)
        {
            // Cleared first, so each call replaces the plotted points instead of adding to them.
            _series.Clear();

            // xValues needs at least yValues.Length + _indexOffset + _offset entries.
            if (xValues != null && yValues != null)
            {
                double[] array = new double[yValues.Length];

                for (int i = 0; i < yValues.Length; i++)
                {
                    // Output index i is plotted at the source x it belongs to: the x of its own index plus the
                    // warm-up gap plus the source's offset.
                    array[i] = xValues[i + _indexOffset + _offset];
                }

                _series.AddPoints(array, yValues, false);

                // The label shows the most recent result, which is the last element of yValues.
                _valueLabel.SetValueLabelPositionAndText(yValues[yValues.Length - 1]);
            }
            else
            {
                // With no data the label is passed double.MaxValue instead of a computed value.
                _valueLabel.SetValueLabelPositionAndText(double.MaxValue);
            }

            // Every chart indicator, including this one, is told the output changed. Indicators
            // built on this one can then recalculate from GetIndicatorValues.
            foreach (Indicator item in _owner.Indicators)
            {
                item.OnSourceUpdated(this);
            }

            // Runs after the points are added, so the Y axis fits the current data.
            FitSegmentYAxis();
        }

        #region Internal methods.

        internal override void ApplyValueLabelStyle(ValueLabelType labelType)
        {
            _valueLabel.SetValueLabelType(labelType);
        }

        /// <summary>
        /// Tells callers how many leading X positions have no value, based on the last
        /// CalculateValues call.
        /// </summary>
        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            return _indexOffset;
        }

        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            return Title;
        }

        #endregion Internal methods.

        #region Public methods.

        /// <summary>
        /// One array holding the currently plotted Y values. Dependent indicators read it at index
        /// 0.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            return new double[][] {
                _series.GetYValues()};
        }

        #endregion Public methods.

        #region Public properties.

        [Description("Gets or sets the long period count for MACD calculations.")]
        [DefaultValue(typeof(int), "50")]
        public int LongPeriodCount
        {
            get
            {
                return _longPeriodCount;
            }
            set
            {
                // Clamped so that 0 or a negative count becomes 1.
                if (value < 1)
                {
                    value = 1;
                }

                _longPeriodCount = value;

                // Before AttachToChart only the field changes; after it, a data update is
                // requested so the line is recalculated.
                if (_series != null)
                {
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        [Description("Gets or sets the short period count for MACD calculations.")]
        [DefaultValue(typeof(int), "23")]
        public int ShortPeriodCount
        {
            get
            {
                return _shortPeriodCount;
            }
            set
            {
                // Same clamp as the long period. A value larger than LongPeriodCount is accepted.
                if (value < 1)
                {
                    value = 1;
                }

                _shortPeriodCount = value;

                if (_series != null)
                {
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        [Description("Gets or sets the time period count used to calculate the first Stochastic. This means the lookback periods when finding the highest and lowest values.")]
        [DefaultValue(typeof(int), "10")]
        public int FirstStochasticPeriods
        {
            get
            {
                return _firstStochasticPeriods;
            }
            set
            {
                // Below 1 becomes 1, so the look-back always covers at least one point.
                if (value < 1)
                {
                    value = 1;
                }

                _firstStochasticPeriods = value;

                if (_series != null)
                {
                    // Only once the series exists does a change trigger recalculation.
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        [Description("Gets or sets the time period count used to smooth the first Stochastic (%K).")]
        [DefaultValue(typeof(int), "3")]
        public int FirstStochKPeriods
        {
            get
            {
                return _firstStochKPeriods;
            }
            set
            {
                // Clamped like the other periods, so 0 smoothing becomes 1.
                if (value < 1)
                {
                    value = 1;
                }

                _firstStochKPeriods = value;

                if (_series != null)
                {
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        [Description("Gets or sets the time period count used to calculate the first %D values.")]
        [DefaultValue(typeof(int), "3")]
        public int FirstStochDPeriods
        {
            get
            {
                return _firstStochDPeriods;
            }
            set
            {
                // Clamped so that 0 or a negative count becomes 1.
                if (value < 1)
                {
                    value = 1;
                }

                _firstStochDPeriods = value;

                if (_series != null)
                {
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        [Description("Gets or sets the time period count used to calculate the second Stochastic. This means the lookback periods when finding the highest and lowest values.")]
        [DefaultValue(typeof(int), "10")]
        public int SecondStochasticPeriods
        {
            get
            {
                return _secondStochasticPeriods;
            }
            set
            {
                // Clamped to 1 like the first stage's look-back.
                if (value < 1)
                {
                    value = 1;
                }

                _secondStochasticPeriods = value;

                if (_series != null)
                {
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        [Description("Gets or sets the time period count used to smooth the second Stochastic (%K).")]
        [DefaultValue(typeof(int), "3")]
        public int SecondStochKPeriods
        {
            get
            {
                return _secondStochKPeriods;
            }
            set
            {
                // Clamped so that 0 or a negative count becomes 1.
                if (value < 1)
                {
                    value = 1;
                }

                _secondStochKPeriods = value;

                if (_series != null)
                {
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        [Description("Gets or sets the time period count used to calculate the second %D values, in other words the final STC values.")]
        [DefaultValue(typeof(int), "3")]
        public int SecondStochDPeriods
        {
            get
            {
                return _secondStochDPeriods;
            }
            set
            {
                // Clamped so that 0 or a negative count becomes 1.
                if (value < 1)
                {
                    value = 1;
                }

                _secondStochDPeriods = value;

                if (_series != null)
                {
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        [Description("Gets or sets which moving average type is used to calculate the short moving average in MACD calculations.")]
        [DefaultValue(MovingAverageType.ExponentialMovingAverage)]
        public MovingAverageType MovingAverageShort
        {
            get
            {
                return _movingAverageShort;
            }
            set
            {
                // Average types are stored without the range checks the period counts get.
                _movingAverageShort = value;

                if (_series != null)
                {
                    // A data update is requested so the new average type enters the next
                    // calculation.
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        [Description("Gets or sets which moving average type is used to calculate the long moving average in MACD calculations.")]
        [DefaultValue(MovingAverageType.ExponentialMovingAverage)]
        public MovingAverageType MovingAverageLong
        {
            get
            {
                return _movingAverageLong;
            }
            set
            {
                // Stored without a check and, once the series exists, followed by a data update.
                _movingAverageLong = value;

                if (_series != null)
                {
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        [Description("Gets or sets which moving average type is used to calculate the first Stochastic %K values.")]
        [DefaultValue(MovingAverageType.ExponentialMovingAverage)]
        public MovingAverageType MovingAverageFirstStochK
        {
            get
            {
                return _movingAverageFirstStochK;
            }
            set
            {
                // Stored as given; a data update follows only once the series exists.
                _movingAverageFirstStochK = value;

                if (_series != null)
                {
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        [Description("Gets or sets which moving average type is used to calculate the first Stochastic %D values.")]
        [DefaultValue(MovingAverageType.ExponentialMovingAverage)]
        public MovingAverageType MovingAverageFirstStochD
        {
            get
            {
                return _movingAverageFirstStochD;
            }
            set
            {
                // Stored as given; a data update follows only once the series exists.
                _movingAverageFirstStochD = value;

                if (_series != null)
                {
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        [Description("Gets or sets which moving average type is used to calculate the second Stochastic %K values.")]
        [DefaultValue(MovingAverageType.ExponentialMovingAverage)]
        public MovingAverageType MovingAverageSecondStochK
        {
            get
            {
                return _movingAverageSecondStochK;
            }
            set
            {
                // Stored as given; a data update follows only once the series exists.
                _movingAverageSecondStochK = value;

                if (_series != null)
                {
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        [Description("Gets or sets which moving average type is used to calculate the second Stochastic %D values.")]
        [DefaultValue(MovingAverageType.ExponentialMovingAverage)]
        public MovingAverageType MovingAverageSecondStochD
        {
            get
            {
                return _movingAverageSecondStochD;
            }
            set
            {
                // Stored as given; a data update follows only once the series exists.
                _movingAverageSecondStochD = value;

                if (_series != null)
                {
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        [Description("Gets or sets the width of the Schaff Trend Cycle line.")]
        [DefaultValue(2d)]
        public double LineWidth
        {
            get
            {
                return _lineWidth;
            }
            set
            {
                // The field is stored even before attachment, so _ctorCode picks up the width when
                // it builds the series.
                _lineWidth = value;

                if (_series != null)
                {
                    // Style changes are queued through ApplyIfConstructed and run only after the series and
                    // label exist.
                    ApplyIfConstructed(() =>
                    {
                        // The new width comes from value and the color from the current LineColor.
                        ChartRoutines.UpdateLineAndPointStyle(_series, value, LineColor);

                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        [Description("Gets or sets the line color.")]
        public System.Drawing.Color LineColor
        {
            get
            {
                return _lineColor;
            }
            set
            {
                // Stored even before attachment, so _ctorCode uses it for both the series and the
                // label.
                _lineColor = value;

                if (_series != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_series, LineWidth, value);

                        // The label's color follows the line color.
                        _valueLabel.SetValueLabelColor(value);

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
                // Stored before attachment too; _ctorCode reads it when building the series and
                // label.
                _limitYToStackSegment = value;

                if (_series != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        // Both the series clipping and the label's out-of-bounds visibility follow
                        // the same value.
                        _series.LimitYToStackSegment = value;

                        _valueLabel.SetVisibilityOfYOutofBoundsValue(value);

                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        #endregion Public properties.
    }
}

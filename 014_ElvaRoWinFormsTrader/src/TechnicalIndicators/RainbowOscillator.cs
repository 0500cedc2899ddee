/*
 * Computes the three rainbow oscillator series and shows them in their own chart segment: the
 * oscillator as vertical bars split by sign into two line collections, and the other two series as
 * a high/low band shaded around zero. AttachToChart builds the chart objects first.
 * CalcIndicatorData then picks the input (another indicator's output, an OHLC field or the given
 * array) and computes the series. UpdateAnchors places them on the x axis, stores them for
 * GetIndicatorValues and tells every indicator on the chart that this one changed. The
 * IBarSeries_MACD members let a bar series size its bars from the stored x spread and read the
 * per-bar data, while property setters clamp or store their value and request an update once the
 * chart objects exist.
 */
namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    #region Using Directives
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;

    using ElvaRo.WinForms.Charting;
    using ElvaRo.WinForms.Charting.SeriesXY;
    using ElvaRo.WinForms.Charting.Axes;
    using ElvaRo.WinForms.Trader.Routines;
    #endregion

    /// <summary>
    /// Besides its SegmentIndicator role, it answers the IBarSeries_MACD callbacks from the state
    /// UpdateAnchors leaves in _barsStat and _barsLevel, so those callbacks reflect the last
    /// successful update.
    /// </summary>
    public class RainbowOscillator : SegmentIndicator, IBarSeries_MACD
    {
        private const MovingAverageType _movingAverageType = MovingAverageType.SimpleMovingAverage;

        /// <summary>
        /// X axis taken from the owning chart in AttachToChart; every series and label here is
        /// built on it, so it must be set before _createObjects runs.
        /// </summary>
        AxisX _input;
        /// <summary>
        /// Bars for points whose oscillator value is zero or above, drawn in PositiveColor.
        /// </summary>
        internal LineCollection _ind;
        /// <summary>
        /// Bars for points whose oscillator value is below zero, drawn in NegativeColor.
        /// </summary>
        internal LineCollection _indPos;
        /// <summary>
        /// Band whose high edge is rosh and low edge is ross, with limits at 0 and exceed/deceed
        /// colors made from the two colors at alpha 50.
        /// </summary>
        internal HighLowSeries _highLow;
        /// <summary>
        /// First and last x value and point count of the latest bars, read by GetCorrentWidth.
        /// </summary>
        internal VerticalBarsStat _barsStat;
        /// <summary>
        /// Per-point x, oscillator value and owning line collection of each bar, rebuilt by every
        /// successful UpdateAnchors and handed out by GetVerticalBarsData; null before then.
        /// </summary>
        internal LineCollectionData _barsLevel;
        BarSeries _thermo;

        /// <summary>
        /// Label at the last oscillator value; its color follows the sign of that value.
        /// </summary>
        internal ValueLabel _lastLabel;
        /// <summary>
        /// Label at the last rosh value, in the positive color.
        /// </summary>
        internal ValueLabel _lastLabelHighLow;
        /// <summary>
        /// Label at the last ross value, in the negative color.
        /// </summary>
        internal ValueLabel _lastLabelHigh;

        const string _defTitle = "Rainbow Oscillator";

        /// <summary>
        /// Input length minus result length, i.e. how many leading input points have no oscillator
        /// value; e.g. 100 inputs and 91 results give 9. It shifts x lookups in UpdateAnchors and
        /// is returned by GetBufferSize.
        /// </summary>
        internal int _dataOffset;
        /// <summary>
        /// Last stored results (oscillator, rosh, ross) in the order GetIndicatorValues returns
        /// them; null until UpdateAnchors succeeds.
        /// </summary>
        internal double[] _ro;
        internal double[] _rosh;
        internal double[] _ross;
        /// <summary>
        /// Calculation inputs; their setters keep each count at 1 or more.
        /// </summary>
        internal int _periodCount = 2;
        internal int _lookbackPeriods = 10;
        internal int _smoothingLevels = 10;
        internal MovingAverageType _movingAverageType1 = MovingAverageType.SimpleMovingAverage;
        internal bool _fillEnabled = true;
        internal Color _positiveColor = Definitions.AppearanceSettings.CandleUpColor;
        internal Color _negativeColor = Definitions.AppearanceSettings.CandleDownColor;
        internal double _lineWidth = 2;
        internal bool _limitYToStackSegment = true;

        /// <summary>
        /// Sets title and colors; no chart objects exist yet, so the color setters only store the
        /// values.
        /// </summary>
        public RainbowOscillator()
            : base(null, null)
        {
            Title = _defTitle;
            PositiveColor = Definitions.AppearanceSettings.CandleUpColor;
            NegativeColor = Definitions.AppearanceSettings.CandleDownColor;
        }

        /// <summary>
        /// Builds every chart object on _view, _input and _segmentYAxis and registers it with the
        /// view or the owner's panes. It takes the current colors, title, width and clipping from
        /// the properties, so values set before attaching show up.
        /// </summary>
        private void _createObjects()
        {
            // Indicator data
            _ind = new LineCollection(_view, _input, _segmentYAxis);
            _ind.Tag = this;
            _ind.Highlight = Highlight.None;
            _ind.LineStyle.Color = PositiveColor;
            _ind.Title.Text = Title;
            _ind.AllowUserInteraction = false;
            _ind.LimitYToStackSegment = LimitYToStackSegment;
            _view.LineCollections.Add(_ind);

            _indPos = new LineCollection(_view, _input, _segmentYAxis);
            _indPos.Tag = this;
            _indPos.Highlight = Highlight.None;
            _indPos.LineStyle.Color = NegativeColor;
            _indPos.Title.Text = Title;
            _indPos.AllowUserInteraction = false;
            _indPos.LimitYToStackSegment = LimitYToStackSegment;
            _view.LineCollections.Add(_indPos);

            _highLow = new HighLowSeries(_view, _input, _segmentYAxis);
            _highLow.Tag = this;
            _highLow.AllowUserInteraction = false;
            _highLow.CursorTrackEnabled = true;
            _highLow.Fill.GradientFill = GradientFill.Solid;
            // Fill style and UseLimits both follow FillEnabled, as in its setter, so toggling it
            // later matches building with it.
            _highLow.Fill.Style = FillEnabled ? RectFillStyle.ColorOnly : RectFillStyle.None;
            _highLow.UseLimits = FillEnabled;
            _highLow.ExceedLimit = 0;
            // Alpha 50 of 255 makes the shading translucent so the lines stay visible through it.
            _highLow.ExceedColor = Color.FromArgb(50, PositiveColor.R, PositiveColor.G, PositiveColor.B);
            _highLow.DeceedLimit = 0;
            _highLow.DeceedColor = Color.FromArgb(50, NegativeColor.R, NegativeColor.G, NegativeColor.B);
            _highLow.LineStyleHigh.Color = PositiveColor;
            _highLow.LineStyleHigh.Width = (float)LineWidth;
            _highLow.LineStyleLow.Color = NegativeColor;
            _highLow.LineStyleLow.Width = (float)LineWidth;
            _highLow.LimitYToStackSegment = LimitYToStackSegment;
            _view.HighLowSeries.Add(_highLow);

            // Thermometer bars
            _segmentYAxis.Title.Text = Title;

            // Bar series whose fill color and title come in through SetTitle.
            _thermo = new BarSeries(_view, _input, _segmentYAxis);
            _thermo.Fill.Style = RectFillStyle.ColorOnly;
            _thermo.Fill.GradientFill = GradientFill.Solid;
            _thermo.AllowUserInteraction = false;
            _view.BarSeries.Add(_thermo);

            // The labels go into the owner's panes rather than into _view.
            _lastLabel = new ValueLabel(_owner, _input, _segmentYAxis);
            _lastLabel.SetValueLabelColor(PositiveColor);
            _lastLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_lastLabel);

            _lastLabelHighLow = new ValueLabel(_owner, _input, _segmentYAxis);
            _lastLabelHighLow.SetValueLabelColor(PositiveColor);
            _lastLabelHighLow.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_lastLabelHighLow);

            _lastLabelHigh = new ValueLabel(_owner, _input, _segmentYAxis);
            _lastLabelHigh.SetValueLabelColor(NegativeColor);
            _lastLabelHigh.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_lastLabelHigh);

            // Marks the objects as built once all of them exist.
            _objectsConstructed = true;
        }

        /// <summary>
        /// Takes each series out of its view collection before disposing it, then disposes the
        /// labels, and only then lets the base class finish the removal.
        /// </summary>
        internal override void RemoveIndicator()
        {
            _view.LineCollections.Remove(_ind);
            _ind.Dispose();

            _view.LineCollections.Remove(_indPos);
            _indPos.Dispose();

            _view.HighLowSeries.Remove(_highLow);
            _highLow.Dispose();

            _view.BarSeries.Remove(_thermo);
            _thermo.Dispose();

            _lastLabel.Dispose();
            _lastLabelHighLow.Dispose();
            _lastLabelHigh.Dispose();

            base.RemoveIndicator();
        }

        internal override void AttachToChart(TradingChart parent)
        {
            // The base attach runs first so _owner is available when its x axis is read and the
            // objects are built.
            base.AttachToChart(parent);

            _input = _owner._xAxis;

            _createObjects();
        }

        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            return Title;
        }

        /// <summary>
        /// Reports the count of leading input points without a result, as computed by the last
        /// CalcIndicatorData.
        /// </summary>
        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            return _dataOffset;
        }

        /// <summary>
        /// Returns the three stored series in a fixed order (0 oscillator, 1 rosh, 2 ross) that a
        /// dependent indicator's source index selects from; entries are null before the first
        /// successful update.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            return new double[][] {
                _ro,
                _rosh,
                _ross
            };
        }

        /// <summary>
        /// Chooses the input in priority order: a source indicator's output, else an OHLC field of
        /// the owner's current data, else the given array. It then runs the calculation with the
        /// current properties and records the length difference in _dataOffset. Results come back
        /// through the out parameters and are not stored here.
        /// </summary>
        internal void CalcIndicatorData(double[] originalData, out double[] ro, out double[] rosh, out double[] ross)
        {
            // The count used for _dataOffset is read from the array as passed in.
            var originalDataCount = originalData.Length;

            // Start locating data from the start of the series
            _offset = 0;

            // Gets the indicator values
            if (_sourceIndicator != null)
            {
                var data = _sourceIndicator.GetIndicatorValues();
                // An index outside the source's arrays falls back to 0; e.g. index 3 against three
                // arrays gives 3 + 1 > 3, so the first array is used.
                if ((_sourceIndex < 0) || (_sourceIndex + 1 > data.Length))
                    _sourceIndex = 0;
                originalData = data[_sourceIndex];
                // Copies the source's own x shift so this indicator's x lookups line up with the
                // source's results.
                _offset = _sourceIndicator._offset;

            }
            // Gets the OHLC values
            else if (_sourceField != null)
            {
                var ohlcData = _owner.GetCurrentData();

                // A field value outside these cases leaves the passed array in place.
                switch (_sourceField)
                {
                    case OhlcField.Open: originalData = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcData); break;
                    case OhlcField.High: originalData = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData); break;
                    case OhlcField.Low: originalData = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData); break;
                    case OhlcField.Close: originalData = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcData); break;
                    case OhlcField.Volume: originalData = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData); break;
                    case OhlcField.OpenInterest: originalData = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcData); break;
                }
            }

            TechnicalAnalysisRoutines.CalculateRainbowOscillator(originalData, PeriodCount, LookbackPeriods, SmoothingLevels, MovingAverageType, out ro, out rosh, out ross);

            // With no result the offset is reset to 0.
            if (ro != null)
                _dataOffset = originalDataCount - ro.Length;
            else
                _dataOffset = 0;
        }


        /// <summary>
        /// If any input is null, it clears the band and sets all labels to double.MaxValue.
        /// Otherwise it maps results to x positions, splits bars by sign, fills the band and labels
        /// and requests an appearance update. Both paths then notify the chart's indicators and
        /// refit the y axis. It needs ro non-empty and x long enough to reach index ro.Length - 1 +
        /// _dataOffset + _offset.
        /// </summary>
        internal void UpdateAnchors(double[] x, double[] ro, double[] rosh, double[] ross)
        {
            // Both bar collections are emptied first so a null input leaves no stale bars.
            _ind.Lines = new SegmentLine[] { };
            _indPos.Lines = new SegmentLine[] { };

            if ((x == null) || (ro == null) || (rosh == null) || (ross == null))
            {
                _highLow.Clear();

                _lastLabelHigh.SetValueLabelPositionAndText(double.MaxValue);
                _lastLabelHighLow.SetValueLabelPositionAndText(double.MaxValue);
                _lastLabel.SetValueLabelPositionAndText(double.MaxValue);
            }
            else
            {
                double[] xValues = new double[ro.Length];
                for (int i = 0; i < ro.Length; i++)
                    xValues[i] = x[i + _dataOffset + _offset];

                _ro = ro;
                _rosh = rosh;
                _ross = ross;

                // loc is the point count; reading xValues[0] needs at least one result.
                int loc = xValues.Length;
                _barsStat.FirstX = xValues[0];
                _barsStat.LastX = xValues[loc - 1];
                _barsStat.Count = loc;

                _barsLevel = new LineCollectionData();
                _barsLevel.xValues = xValues;
                _barsLevel.yValues = ro;
                _barsLevel.lineCollections = new LineCollection[ro.Length];

                // One vertical segment per point, from 0 up or down to its oscillator value, in
                // the same index order as xValues.
                var lines = ChartRoutines.MakeLineCollectionVerticalBars(0, xValues, ro);
                var lineListN0 = new List<SegmentLine>();
                // The first bar is put in _ind before the loop, which sorts from index 1 on.
                lineListN0.Add(lines[0]);
                _barsLevel.lineCollections[0] = _ind;
                var lineListP0 = new List<SegmentLine>();
                for (int i = 1; i < xValues.Length; i++)
                {
                    // Zero counts as positive; the last bar's sign sets the last-value label color
                    // so it matches the bar it sits on.
                    if (ro[i] >= 0)
                    {
                        lineListN0.Add(lines[i]);
                        _barsLevel.lineCollections[i] = _ind;
                        if (i == xValues.Length - 1)
                            _lastLabel.SetValueLabelColor(PositiveColor);
                    }
                    else
                    {
                        lineListP0.Add(lines[i]);
                        _barsLevel.lineCollections[i] = _indPos;
                        if (i == xValues.Length - 1)
                            _lastLabel.SetValueLabelColor(NegativeColor);
                    }
                }

                _ind.Lines = lineListN0.ToArray();
                _indPos.Lines = lineListP0.ToArray();

                HighLowSeriesPoint[] points = new HighLowSeriesPoint[loc];

                // Band point i pairs x with rosh as the high and ross as the low, so both arrays
                // need at least loc values.
                for (int i = 0; i < loc; ++i)
                {
                    points[i].X = (xValues[i]);
                    points[i].YHigh = (rosh[i]);
                    points[i].YLow = (ross[i]);
                }
                _highLow.Points = (points);

                // Each label sits at the last value of its own series.
                _lastLabel.SetValueLabelPositionAndText(ro[ro.Length - 1]);
                _lastLabelHighLow.SetValueLabelPositionAndText(rosh[rosh.Length - 1]);
                _lastLabelHigh.SetValueLabelPositionAndText(ross[ross.Length - 1]);

                Update(IndicatorUpdateFlags.Appearance);
            }

            // Every indicator on the chart is told of the change, on the null path too, so ones
            // fed by this indicator can react.
            foreach (Indicator indicator in _owner.Indicators)
                indicator.OnSourceUpdated(this);

            bool fitted = false;
            // Refits the segment's y axis to the new values; the fitted result is not used.
            _segmentYAxis.Fit(0, out fitted, false, false);
        }

        internal override void ApplyValueLabelStyle(ValueLabelType type)
        {
            // The same label style goes to all three labels.
            _lastLabel.SetValueLabelType(type);
            _lastLabelHighLow.SetValueLabelType(type);
            _lastLabelHigh.SetValueLabelType(type);
        }

        // Implementation for IThermometerCallback

        // calculates the width of the thermometer bars as 0.5 less of the average distance between data points on the x-axis, at max 10 and at minimum 1
        float IBarSeries_MACD.GetCorrentWidth()
        {
            // Starts at 10 when there is one point or none. With Count 10 and a first-to-last span
            // of 27 coordinate units, 27 / 9 = 3, floored to 3, under the cap, then 2.5; a
            // 360-unit span gives 40, capped to 10, then 9.5.
            float width = 10;
            if (_barsStat.Count > 1)
                width = (float)Math.Floor((double)(_input.ValueToCoord(_barsStat.LastX, true) - _input.ValueToCoord(_barsStat.FirstX, true)) / (_barsStat.Count - 1));
            if (width > 10) width = 10;

            // Widths under 1 become 1 with no 0.5 taken off, so the result is never below 1.
            if (width < 1f)
            {
                width = 1;
            }
            else
            {
                width -= 0.5f;
            }

            return width;
        }

        // makes the width of the lines of the gradient indicator the same as the thermometer bars, minus 0.5 and rounded down
        void IBarSeries_MACD.SetLineWidth(float thermoBarWidth)
        {
            // E.g. 9.5 gives 9 - 0.5 = 8.5, 2.5 gives 1.5, and 1 gives 0.5.
            _ind.LineStyle.Width = Math.Floor(thermoBarWidth) - 0.5;
            _indPos.LineStyle.Width = Math.Floor(thermoBarWidth) - 0.5;
        }

        // set up fill color, name
        void IBarSeries_MACD.SetTitle(Color thermoBarColor, string name)
        {
            // Only the bar series takes this color and name; the line collections keep their own.
            _thermo.Fill.Color = thermoBarColor;
            _thermo.Title.Text = name;
        }

        bool IBarSeries_MACD.IsActive()
        {
            // Always reports active.
            return true;
        }

        LineCollectionData IBarSeries_MACD.GetVerticalBarsData()
        {
            // Returns the data built by the last successful UpdateAnchors, or null before one.
            return _barsLevel;
        }

        // end of implementation for IThermometerCallback

        #region Properties

        /// <summary>
        /// Gets or sets the number of time periods used for calculating the series of moving averages.
        /// </summary>
        [Description("The number of time periods used for calculating the series of moving averages.")]
        [DefaultValue(2)]
        public int PeriodCount
        {
            get { return _periodCount; }
            set
            {
                // Values below 1 are stored as 1; e.g. 0 or -5 become 1.
                if (value < 1)
                    value = 1;

                _periodCount = value;

                // A recalculation is requested only once the series exist, i.e. after
                // AttachToChart; before that the value is just stored.
                if ((_ind != null) && (_indPos != null) && (_highLow != null))
                    Update(IndicatorUpdateFlags.Data);
            }
        }

        /// <summary>
        /// Gets or sets how many time periods are checked when finding out the highest and lowest prices.
        /// </summary>
        [Description("Gets or sets how many time periods are checked when finding out the highest and lowest prices.")]
        [DefaultValue(10)]
        public int LookbackPeriods
        {
            get { return _lookbackPeriods; }
            set
            {
                // Same clamp to 1 and deferred recalculation as PeriodCount.
                if (value < 1)
                    value = 1;

                _lookbackPeriods = value;

                if ((_ind != null) && (_indPos != null) && (_highLow != null))
                    Update(IndicatorUpdateFlags.Data);
            }
        }

        /// <summary>
        /// Gets or sets the number of times the oscillator is smoothed by calculating a moving average.
        /// </summary>
        [Description("The number of times the oscillator is smoothed by calculating a moving average.")]
        [DefaultValue(10)]
        public int SmoothingLevels
        {
            get { return _smoothingLevels; }
            set
            {
                // Same clamp to 1 and deferred recalculation as PeriodCount.
                if (value < 1)
                    value = 1;

                _smoothingLevels = value;

                if ((_ind != null) && (_indPos != null) && (_highLow != null))
                    Update(IndicatorUpdateFlags.Data);
            }
        }

        /// <summary>
        /// Gets or sets which type of moving average is used for calculating the series of averages.
        /// </summary>
        [Description("Gets or sets which moving average type is used for calculating the series of averages.")]
        [DefaultValue(MovingAverageType.SimpleMovingAverage)]
        public MovingAverageType MovingAverageType
        {
            get { return _movingAverageType1; }
            set
            {
                // No range check; the value is stored and passed as is to the calculation.
                _movingAverageType1 = value;

                if ((_ind != null) && (_indPos != null) && (_highLow != null))
                    Update(IndicatorUpdateFlags.Data);
            }
        }

        /// <summary>
        /// Gets or sets whether the fill enabled.
        /// </summary>
        [Description("Gets or sets whether the area between the high and low lines is colored.")]
        [DefaultValue(true)]
        public bool FillEnabled
        {
            get { return _fillEnabled; }
            set
            {
                _fillEnabled = value;

                if (_highLow != null)
                    ApplyIfConstructed(delegate
                    {
                        // Turning fill off also turns off the limits, so no zero-based shading
                        // remains.
                        _highLow.Fill.Style = value == false ? RectFillStyle.None : RectFillStyle.ColorOnly;
                        _highLow.UseLimits = value;
                        Update(IndicatorUpdateFlags.Appearance);
                    });
            }
        }

        /// <summary>
        /// Gets or sets the color of the bullish thermometer bars.
        /// </summary>
        [Description("Gets or sets the color of the bullish thermometer bars.")]
        public Color PositiveColor
        {
            get { return _positiveColor; }
            set
            {
                // The check compares against the old color, so it must run before the field is
                // overwritten. The last-value label is recolored only if it shows the old positive
                // color, i.e. the last bar was non-negative.
                if ((_lastLabel != null) && (_lastLabel.valueLine.LineStyle.Color == _positiveColor))
                    _lastLabel.SetValueLabelColor(value);

                _positiveColor = value;

                if (_ind != null)
                    ApplyIfConstructed(delegate
                    {
                        _ind.LineStyle.Color = value;
                        _highLow.LineStyleHigh.Color = value;
                        // Keeps the band shading at alpha 50 of the new color.
                        _highLow.ExceedColor = System.Drawing.Color.FromArgb(50, value.R, value.G, value.B);
                        _lastLabelHighLow.SetValueLabelColor(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
            }
        }

        /// <summary>
        /// Gets or sets the color of the bearish thermometer bars.
        /// </summary>
        [Description("Gets or sets the color of the bearish thermometer bars.")]
        public Color NegativeColor
        {
            get { return _negativeColor; }
            set
            {
                // As in PositiveColor, the label is recolored only if it shows the old negative
                // color, so the check precedes the assignment.
                if ((_lastLabel != null) && (_lastLabel.valueLine.LineStyle.Color == _negativeColor))
                    _lastLabel.SetValueLabelColor(value);

                _negativeColor = value;

                if (_indPos != null)
                {
                    ApplyIfConstructed(delegate
                    {
                        _indPos.LineStyle.Color = value;
                        _highLow.LineStyleLow.Color = value;
                        _highLow.DeceedColor = System.Drawing.Color.FromArgb(50, value.R, value.G, value.B);
                        // _lastLabelHigh carries the negative color, matching its place at the
                        // last ross value.
                        _lastLabelHigh.SetValueLabelColor(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets the width of the oscillator high and low lines.
        /// </summary>
        [Description("Gets or sets the width of the oscillator high and low lines.")]
        [DefaultValue(2d)]
        public double LineWidth
        {
            get { return _lineWidth; }
            set
            {
                // The stored value is also what _createObjects uses when set before attaching.
                _lineWidth = value;

                if (_highLow != null)
                    ApplyIfConstructed(delegate
                    {
                        _highLow.LineStyleHigh.Width = value;
                        _highLow.LineStyleLow.Width = value;
                        Update(IndicatorUpdateFlags.Appearance);
                    });
            }
        }

        /// <summary>
        /// Gets or sets whether Indicator is clipped outside the segment it belongs to.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return _limitYToStackSegment; }
            set
            {
                _limitYToStackSegment = value;
                if ((_ind != null) && (_indPos != null) && (_highLow != null))
                    ApplyIfConstructed(delegate
                    {
                        // One value drives clipping of both bar collections and the band, and the
                        // out-of-bounds visibility of all three labels.
                        _ind.LimitYToStackSegment = _indPos.LimitYToStackSegment =
                        _highLow.LimitYToStackSegment = value;

                        _lastLabel.SetVisibilityOfYOutofBoundsValue(value);
                        _lastLabelHighLow.SetVisibilityOfYOutofBoundsValue(value);
                        _lastLabelHigh.SetVisibilityOfYOutofBoundsValue(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
            }
        }

        #endregion
    }
}

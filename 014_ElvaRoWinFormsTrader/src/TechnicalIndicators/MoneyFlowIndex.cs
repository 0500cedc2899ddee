/*
 * Computes a Money Flow Index from a chosen input plus high, low and close arrays, and plots it as
 * a line in its own chart segment with a fixed 0–100 Y axis. AttachToChart takes the owner's X
 * axis, then CreateObjects builds the series, the cursor value label and the custom ticks.
 * Property setters push changes to the chart through ApplyIfConstructed, so they only act once
 * those objects exist. CalculateValues picks the input and records how many leading bars lack a
 * result. SetValues then maps the results onto bar times and tells dependent indicators to
 * recompute.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Trader.Routines;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting;

// project namespace.
namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// Money Flow Index, a segment indicator.
    /// </summary>
    public class MoneyFlowIndex : SegmentIndicator
    {
        #region Variables
        /// <summary>
        /// Shared with the owner chart; set in AttachToChart before CreateObjects uses it.
        /// </summary>
        private AxisX _xAxis;
        private PointLineSeries _series;
        /// <summary>
        /// Shows the latest value on the segment axis; CreateObjects registers it in the owner's
        /// _indicatorPanes.
        /// </summary>
        internal ValueLabel _cursorLabel;

        /// <summary>
        /// Lookback length for the calculation; the PeriodCount setter keeps it at 1 or more.
        /// </summary>
        internal int _periodCount = 14;
        /// <summary>
        /// Number of leading bars with no MFI value, as counted in CalculateValues; SetValues
        /// shifts each point by this many bars.
        /// </summary>
        internal int _bufferSize;
        private const string DefaultTitle = "MFI";

        /// <summary>
        /// Both levels are drawn as custom ticks on the 0–100 axis, in OverboughtColor and
        /// OversoldColor.
        /// </summary>
        internal double _overboughtRange = 80;
        internal double _oversoldRange = 20;
        internal Color _color = Definitions.AppearanceSettings.IndicatorCyan;
        internal Color _overboughtColor =
            Definitions.AppearanceSettings.RsiHighColor;
        internal Color _oversoldColor = Definitions.AppearanceSettings.RsiLowColor;

        internal double _lineWidth = 2;
        internal bool _limitYToSegment = true;

        #endregion
        /// <summary>
        /// Constructs a new Money Flow Index object.
        /// </summary>
        public MoneyFlowIndex() : base(null, null)
        {

            // At this point _owner and _series are still null, so these setters only store values;
            // nothing is drawn until AttachToChart.
            Title = DefaultTitle;
            Color = Definitions.AppearanceSettings.IndicatorCyan;
            OverboughtColor =
                Definitions.AppearanceSettings.RsiHighColor;
            OversoldColor =
                Definitions.AppearanceSettings.RsiLowColor;
        }

        /// <summary>
        /// Needs _view, _xAxis and the segment Y axis to be set, so it runs from AttachToChart.
        /// _objectsConstructed is set only at the end, so a setter that runs before then changes
        /// its field alone.
        /// </summary>
        private void CreateObjects()
        {
            _series = new PointLineSeries(_view, _xAxis, _segmentYAxis);
            _series.Tag = this;
            _series.LineStyle.Color = Color;
            _series.LineStyle.Width = (float)LineWidth;
            _series.Title.Text = Title;
            _series.Highlight = Highlight.None;
            _series.AllowUserInteraction = false;
            _series.LimitYToStackSegment = LimitYToStackSegment;
            _view.PointLineSeries.Add(_series);

            _segmentYAxis.Title.Text = Title;
            _segmentYAxis.CustomTicksEnabled = true;
            // MFI values lie between 0 and 100, so the axis range is fixed rather than fitted to
            // the data.
            _segmentYAxis.SetRange(0, 100);

            ChartRoutines.UpdateLineAndPointStyle(
                _series, LineWidth, Color);

            // Places ticks at 0, the oversold and overbought levels, and 100.
            UpdateCustomTicks();

            _cursorLabel = new ValueLabel(_owner, _xAxis, _segmentYAxis);
            _cursorLabel.SetValueLabelColor(Color);
            // Gets the same clipping setting as the series, so the label and the line stay in
            // step.
            _cursorLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_cursorLabel);

            _objectsConstructed = true;
        }
        /// <summary>
        /// Rebuilds all four ticks from scratch on each call, disposing the old ones first, so any
        /// change to a level or a color only needs this call. Level labels are rounded to whole
        /// numbers: a level of 30.4 shows as "30".
        /// </summary>
        internal void UpdateCustomTicks()
        {
            ChartRoutines.DisposeAllAndClear(_segmentYAxis.CustomTicks);
            _segmentYAxis.CustomTicks.Add(new CustomAxisTick(_segmentYAxis,
                0, "0", 8, true, _segmentYAxis.MajorDivTickStyle.Color));
            _segmentYAxis.CustomTicks.Add(new CustomAxisTick(_segmentYAxis,
                OversoldRange, OversoldRange.ToString("0"),
                8, true, OversoldColor));
            _segmentYAxis.CustomTicks.Add(new CustomAxisTick(_segmentYAxis,
                OverboughtRange, OverboughtRange.ToString("0"),
                     8, true, OverboughtColor));
            _segmentYAxis.CustomTicks.Add(new CustomAxisTick(_segmentYAxis,
                100, "100", 8, true, _segmentYAxis.MajorDivTickStyle.Color));
            // Makes the axis pick up the rebuilt tick list.
            _segmentYAxis.InvalidateCustomTicks();
        }

        /// <summary>
        /// Frees this indicator's own series and label first. The base class then detaches or
        /// requeues indicators that use this one as their source, and has the owner remove it.
        /// </summary>
        internal override void RemoveIndicator()
        {
            _view.PointLineSeries.Remove(_series);
            _series.Dispose();

            _cursorLabel.Dispose();

            base.RemoveIndicator();
        }
        internal override void AttachToChart(TradingChart owner)
        {
            base.AttachToChart(owner);

            _xAxis = _owner._xAxis;
            CreateObjects();
        }

        internal override string GetCursorTitle(ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY series)
        {
            return Title;
        }

        internal override int GetBufferSize(ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY series = null)
        {
            return _bufferSize;
        }

        /// <summary>
        /// Gets the indicator values.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            return new double[][] { _series.GetYValues() };
        }

        internal double[] CalculateValues(double[] values, double[] High,
            double[] Low, double[] Close, int periodCount)
        {
            // Defaults to the passed values. A source indicator replaces them below, or else a
            // source OHLC field does; the indicator takes priority over the field.
            var source = values;

            // The bar count is taken from the passed values before source is replaced, so the
            // buffer below is measured against those bars.
            int numData = source.Length;
            _offset = 0;

            if (_sourceIndicator != null)
            {
                var sourceValues = _sourceIndicator.GetIndicatorValues();
                // An out-of-range series index falls back to the first series. For example, with a
                // source that returns one array and index 2, index 0 is used and stored.
                if (_sourceIndex < 0 || _sourceIndex + 1 > sourceValues.Length)
                    _sourceIndex = 0;
                source = sourceValues[_sourceIndex];

                // Inherits the source's shift, so results chained on another indicator line up
                // with the bars that the source values belong to.
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField != null)
            {
                var data = _owner.GetCurrentData();
                switch (_sourceField)
                {
                    case OhlcField.Open:
                        source = OhlcDataRoutines.GetOpenValuesFromOhlcData(data);
                        break;
                    case OhlcField.High:
                        source = OhlcDataRoutines.GetHighValuesFromOhlcData(data);
                        break;
                    case OhlcField.Low:
                        source = OhlcDataRoutines.GetLowValuesFromOhlcData(data);
                        break;
                    case OhlcField.Close:
                        source = OhlcDataRoutines.GetCloseValuesFromOhlcData(data);
                        break;
                    case OhlcField.Volume:
                        source = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data);
                        break;
                    case OhlcField.OpenInterest:
                        source = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data);
                        break;
                }
            }

            var rtn = TechnicalAnalysisRoutines.CalculateMoneyFlowIndex
                (source, High, Low, Close, periodCount);

            // The buffer is the count of bars without a result: 100 bars and 86 returned values
            // give 14. A null result gives 0.
            if (rtn != null)
                _bufferSize = numData - rtn.Length;
            else
                _bufferSize = 0;

            return rtn;
        }

        /// <summary>
        /// Gives each point the X of the bar buffer size plus offset further on, so the first value
        /// sits at the bar that completes its first period; e.g. buffer 14 and offset 0 plot value 0 at bar 14.
        /// </summary>
        internal void SetValues(double[] indicatorTimes, double[] indicatorValues)
        {
            // Old points are cleared every time, so a null input leaves the series empty.
            _series.Clear();

            if (indicatorTimes != null && indicatorValues != null)
            {
                double[] times = new double[indicatorValues.Length];

                for (int i = 0; i < indicatorValues.Length; i++)
                    times[i] = indicatorTimes[i + this._bufferSize + _offset];

                _series.AddPoints(times, indicatorValues, false);
                _cursorLabel.SetValueLabelPositionAndText(indicatorValues[indicatorValues.Length - 1]);
            }
            else
                _cursorLabel.SetValueLabelPositionAndText(double.MaxValue);

            // Each indicator that uses this one as its source recomputes. During a removal it is
            // queued in the owner's list instead (see OnSourceUpdated).
            foreach (var ind in _owner.Indicators)
                ind.OnSourceUpdated(this);

            // Sets the range again after the new points are added, so the axis stays at 0–100.
            _segmentYAxis.SetRange(0, 100);
        }
        internal override void ApplyValueLabelStyle(ValueLabelType labelStyle)
        {
            _cursorLabel.SetValueLabelType(labelStyle);
        }
        #region Properties
        /// <summary>
        /// The number of time periods in the MFI calculation, set to
        /// 14 periods by default.
        /// </summary>
        [Description("The number of time periods in the MFI calculation, set to 14 periods by default.")]
        [DefaultValue(typeof(int), "14")]
        public int PeriodCount
        {
            get { return _periodCount; }
            set
            {
                // Zero or a negative value becomes 1. The setter only stores the value and
                // requests no recalculation.
                if (value < 1)
                    value = 1;
                _periodCount = value;
            }
        }
        /// <summary>
        /// Overbought range. Values above this are considered overbought. Default value is 80.
        /// </summary>
        [Description("Overbought range. Values above this are considered overbought. Default value is 80.")]
        [DefaultValue(typeof(double), "80")]
        public double OverboughtRange
        {
            get { return _overboughtRange; }
            set
            {
                _overboughtRange = value;

                // Rebuilds the ticks and redraws only once the objects exist; when attached, the
                // owner's BeginUpdate/EndUpdate wrap the change.
                ApplyIfConstructed(changeRsiOverboughtRange);
            }
        }

        // Handles when overbought range is changed.
        private void changeRsiOverboughtRange()
        {
            UpdateCustomTicks();

            Update(IndicatorUpdateFlags.Appearance);
        }

        /// <summary>
        /// Oversold range. Values below this are considered oversold. Default value is 20.
        /// </summary>
        [Description("Oversold range. Values below this are considered oversold. Default value is 20.")]
        [DefaultValue(typeof(double), "20")]
        public double OversoldRange
        {
            get { return _oversoldRange; }
            set
            {
                _oversoldRange = value;

                ApplyIfConstructed(changeRsiOverSoldRange);
            }
        }

        // Handles when oversold range is changed.
        private void changeRsiOverSoldRange()
        {
            UpdateCustomTicks();
            Update(IndicatorUpdateFlags.Appearance);
        }

        /// <summary>
        /// Gets or sets the color of the Money Flow Index line.
        /// </summary>
        [Description("Gets or sets the color of the Money Flow Index line.")]
        public Color Color
        {
            get { return _color; }
            set
            {
                _color = value;

                // Before the series exists only the field changes; CreateObjects reads it later.
                if (_series == null)
                    return;

                this.ApplyIfConstructed(delegate ()
                {
                    // Line style, label color and redraw change together, so the label keeps
                    // matching the line.
                    ChartRoutines.UpdateLineAndPointStyle(_series, LineWidth, value);
                    _cursorLabel.SetValueLabelColor(value);

                    this.Update(IndicatorUpdateFlags.Appearance);
                });
            }
        }

        /// <summary>
        /// Gets or sets the color of the overbought limit.
        /// </summary>
        [Description("Gets or sets the color of the overbought limit.")]
        public Color OverboughtColor
        {
            get { return _overboughtColor; }
            set
            {
                _overboughtColor = value;

                ApplyIfConstructed(changeOverboughtColor);
            }
        }

        // Handles when overbought color is changed.
        private void changeOverboughtColor()
        {
            UpdateCustomTicks();
            Update(IndicatorUpdateFlags.Appearance);
        }

        /// <summary>
        /// Gets or sets the color of the oversold limit.
        /// </summary>
        [Description("Gets or sets the color of the oversold limit.")]
        public Color OversoldColor
        {
            get { return _oversoldColor; }
            set
            {
                _oversoldColor = value;

                ApplyIfConstructed(changeOversoldColor);
            }
        }

        // Handles when oversold color is changed.
        private void changeOversoldColor()
        {
            UpdateCustomTicks();
            Update(IndicatorUpdateFlags.Appearance);
        }

        /// <summary>
        /// Gets or sets the width of the Money Flow Index line.
        /// </summary>
        [Description("Gets or sets the width of the Money Flow Index line.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get { return _lineWidth; }
            set
            {
                _lineWidth = value;

                if (_series == null)
                    return;

                this.ApplyIfConstructed(delegate ()
                {
                    // Keeps the current Color while applying the new width.
                    ChartRoutines.UpdateLineAndPointStyle(_series, (float)value, Color);
                    this.Update(IndicatorUpdateFlags.Appearance);
                });
            }
        }
        /// <summary>
        /// Indicator is clipped outside the segment it belongs to.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return _limitYToSegment; }
            set
            {
                _limitYToSegment = value;

                if (_series == null)
                    return;

                this.ApplyIfConstructed(delegate ()
                {
                    // Series clipping and label visibility take the same value, so they stay in
                    // step.
                    _series.LimitYToStackSegment = value;
                    _cursorLabel.SetVisibilityOfYOutofBoundsValue(value);
                    this.Update(IndicatorUpdateFlags.Appearance);
                });
            }
        }
        #endregion
    }
}

using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;
using System;
using System.ComponentModel;
using System.Drawing;
namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    ///<summary>
    /// Williams Percent Range (William %R) indicator.
    ///</summary>
    public class WilliamsPercentRange : SegmentIndicator
    {
        /// <summary>
        /// Default value of the Id property of this technical indicator.
        /// </summary>
        private const string NameDefault = "Williams %R";
        /// <summary>
        /// Pointline -series which displays the William's Percent Range indicator line.
        /// </summary>
        internal PointLineSeries _lineSeries;
        /// <summary>
        /// XAxis to which charted values are correlated.
        /// </summary>		
        internal AxisX _xAxis;
        /// <summary>
        /// Indicator setting value.
        /// </summary>
        internal int _periodCount = 14;
        /// <summary>
        /// Indicator setting value.
        /// </summary>
        internal double _overboughtRange = -20;
        /// <summary>
        /// Indicator setting value.
        /// </summary>
        internal double _oversoldRange = -80d;
        /// <summary>
        /// Indicator setting value.
        /// </summary>
        internal Color _lineColor = Definitions.AppearanceSettings.IndicatorCyan;
        /// <summary>
        /// Indicator setting value.
        /// </summary>
        internal Color _overboughtColor = Definitions.AppearanceSettings.RsiHighColor;
        /// <summary>
        /// Indicator setting value.
        /// </summary>
        internal Color _oversoldColor = Definitions.AppearanceSettings.RsiLowColor;
        /// <summary>
        /// Indicator setting value.
        /// </summary>
        internal double _lineWidth = 2;
        /// <summary>
        /// Indicator setting value.
        /// </summary>
        internal bool _limitYToStackSegment = true;
        /// <summary>
        /// Custom tick limits used in AxisY.
        /// </summary>
        internal ValueLabel _customTickLimits;
        /// <summary>
        /// Offset value correlated to this indicator.
        /// </summary>
        internal int _seriesOffset;
        ///<summary>
        /// Creates a new instance of WilliamsPercentRange.
        ///</summary>
        public WilliamsPercentRange()
            : base(null, null)
        {
            Title = xwjxh.xbuyj(10926);
            LineColor = Definitions.AppearanceSettings.IndicatorCyan;
            OverboughtColor = Definitions.AppearanceSettings.RsiHighColor;
            OversoldColor = Definitions.AppearanceSettings.RsiLowColor;
        }      
        /// <summary>
        /// Chart initialization.
        /// </summary>
        private void CreateChartObjects()
        {
            // Chart objects are built only once the indicator is attached, because the series
            // needs the owner's view, X axis and Y axis; before that, setters only store their
            // value.
            _lineSeries = new PointLineSeries(_view, _xAxis, _segmentYAxis);
            _lineSeries.LineStyle.Width = LineWidth;
            _lineSeries.Title.Text = Title;
            _lineSeries.Tag = this;
            _view.PointLineSeries.Add(_lineSeries);
            _lineSeries.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(_lineSeries, LineWidth, LineColor);
            // Williams %R lies between -100 and 0, so the axis is pinned to that range rather than
            // fitted to the data.
            _segmentYAxis.SetRange(-100.0, 0.0);
            _segmentYAxis.Title.Text = Title;
            // Custom ticks replace the automatic ones so that only the fixed levels built in
            // UpdateCustomTicks are labelled.
            _segmentYAxis.CustomTicksEnabled = true;
            // The tick limits object is registered with the owner so it follows the chart, and it
            // is released again on removal.
            _customTickLimits = new ValueLabel(_owner, _xAxis, _segmentYAxis);
            _customTickLimits.SetValueLabelColor(LineColor);
            _customTickLimits.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_customTickLimits);
            // This must run after the axis range is set, because it places ticks at fixed values
            // inside -100..0.
            UpdateCustomTicks();
            // This is set last, so the flag is only true once every chart object exists.
            _objectsConstructed = true;
        }
        /// <summary>
        /// Rebuilds the custom ticks of the Y axis.
        /// </summary>
        internal void UpdateCustomTicks()
        {
            // Old ticks are disposed before new ones are added; otherwise each range or colour
            // change would stack another set of ticks on the axis.
            ChartRoutines.DisposeAllAndClear(_segmentYAxis.CustomTicks);
            _segmentYAxis.CustomTicks.Add(new CustomAxisTick(_segmentYAxis, 0, xwjxh.xbuyj(10938), 8, true, _segmentYAxis.MajorDivTickStyle.Color));
            // Oversold and overbought ticks use the same format string as the 0 tick and carry
            // their own colours. For example, with the default -80 and -20, ticks are drawn at 0,
            // -20, -80 and -100.
            _segmentYAxis.CustomTicks.Add(new CustomAxisTick(_segmentYAxis, OversoldRange, OversoldRange.ToString(xwjxh.xbuyj(10938)), 8, true, OversoldColor));
            _segmentYAxis.CustomTicks.Add(new CustomAxisTick(_segmentYAxis, OverboughtRange, OverboughtRange.ToString(xwjxh.xbuyj(10938)), 8, true, OverboughtColor));
            _segmentYAxis.CustomTicks.Add(new CustomAxisTick(_segmentYAxis, -100, xwjxh.xbuyj(10936), 8, true, _segmentYAxis.MajorDivTickStyle.Color));
            // The axis has to be told that its custom ticks changed, or the new set is not drawn.
            _segmentYAxis.InvalidateCustomTicks();
        }
        /// <summary>
        /// Attaches the indicator to the chart and creates its chart objects.
        /// </summary> 
        internal override void AttachToChart(TradingChart chart)
        {
            base.AttachToChart(chart);
            // The X axis is taken after base attachment, which is what sets the owner that it is
            // read from.
            _xAxis = _owner._xAxis;
            CreateChartObjects();
        }
        /// <summary>
        /// Removes the indicator.
        /// </summary>
        internal override void RemoveIndicator()
        {
            // The series is removed from the view before it is disposed, so the view never holds a
            // disposed series.
            _view.PointLineSeries.Remove(_lineSeries);
            _lineSeries.Dispose();
            _customTickLimits.Dispose();
            base.RemoveIndicator();
        }
        /// <summary>
        /// Used to retrieves Id of the series which is used to draw the indicator.
        /// </summary>
        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            return Title;
        }
        /// <summary>
        /// Used to retrieve offset value of the series in the indicator.
        /// </summary>
        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            return _seriesOffset;
        }
        /// <summary>
        /// Returns the current indicator values. 
        /// </summary>
        ///<returns>Indicator values in the format double[1][], where 1 is a single line indicator.</returns>
        public override double[][] GetIndicatorValues()
        {
            // Values are read back from the drawn series, so this returns whatever SetValues last
            // plotted; it is empty until then.
            return new[] { _lineSeries.GetYValues() };
        }
        /// <summary>
        /// Calculates a new values for this indicator and returns them.
        /// </summary>
        internal double[] CalculateValues(double[] closeValues, double[] highValues, double[] lowValues, int periodCount)
        {
            double[] data = closeValues;
            // The count comes from the close array, not from the selected source. The offset below
            // is measured against that length even when another indicator or field supplies the
            // data.
            int dataCount = data.Length;
            // The offset is reset on every calculation and is only non-zero when it is inherited
            // from a source indicator.
            _offset = 0;
            if (_sourceIndicator != null)
            {
                double[][] values = _sourceIndicator.GetIndicatorValues();

                // A source index outside the source's output falls back to its first line instead
                // of throwing.
                if (_sourceIndex < 0 || _sourceIndex + 1 > values.Length)
                    _sourceIndex = 0;

                data = values[_sourceIndex];
                // This indicator inherits the source's own shift, so its points line up with the
                // source's X positions.
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField.HasValue)
            {
                OhlcData[] currentData = _owner.GetCurrentData();
                
                // If the source field matches none of these cases, the data stays as the close
                // values.
                switch (_sourceField)
                {
                    case OhlcField.Open:
                        data = OhlcDataRoutines.GetOpenValuesFromOhlcData(currentData);
                        break;
                    case OhlcField.High:
                        data = OhlcDataRoutines.GetHighValuesFromOhlcData(currentData);
                        break;
                    case OhlcField.Low:
                        data = OhlcDataRoutines.GetLowValuesFromOhlcData(currentData);
                        break;
                    case OhlcField.Close:
                        data = OhlcDataRoutines.GetCloseValuesFromOhlcData(currentData);
                        break;
                    case OhlcField.Volume:
                        data = OhlcDataRoutines.GetVolumeValuesFromOhlcData(currentData);
                        break;
                    case OhlcField.OpenInterest:
                        data = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(currentData);
                        break;
                }
            }

            double[] williamsPercentRangeValues = TechnicalAnalysisRoutines.CalculateWilliamsPercentRangeValues(data, highValues, lowValues, periodCount);
            // The calculation returns fewer values than its input, one for each full period.
            // Because of that, the first value belongs at a later bar. For example, with 100
            // closes and an output of 87 values, the offset is 13.
            _seriesOffset = williamsPercentRangeValues != null ? dataCount - williamsPercentRangeValues.Length : 0;
            return williamsPercentRangeValues;
        }
        internal void SetValues(double[] xValues, double[] yValues)
        {
            _lineSeries.Clear();
            if ((xValues != null) && (yValues != null))
            {
                // One X value is built per Y value, so xValues must hold the offsets plus yValues.Length
                // entries.
                double[] array = new double[yValues.Length];
                for (int i = 0; i < yValues.Length; i++)
                {
                    // The X is the bar two parts further on: the bars the period calculation consumed, and
                    // the shift inherited from a source indicator.
                    array[i] = xValues[i + _seriesOffset + _offset];
                }
                _lineSeries.AddPoints(array, yValues, false);
                // The last value drives the tick limits. An empty yValues array would fail here on
                // index -1.
                _customTickLimits.SetValueLabelPositionAndText(yValues[yValues.Length - 1]);
            }
            else
            {
                // double.MaxValue is passed when there is no data, in place of a latest value.
                _customTickLimits.SetValueLabelPositionAndText(double.MaxValue);
            }

            // Every indicator on the owner is notified, so indicators that use this one as a
            // source can recalculate.
            foreach (var indicator in _owner.Indicators)
            {
                indicator.OnSourceUpdated(this);
            }
            // The fixed range is applied again after the points are added, keeping the axis at
            // -100..0 whatever happens while the series is refreshed.
            _segmentYAxis.SetRange(-100.0, 0.0);
        }        
        internal override void ApplyValueLabelStyle(ValueLabelType labelType)
        {
            _customTickLimits.SetValueLabelType(labelType);
        }

        /// <summary>
        /// Number of periods used in William percent range calculations by the trading-logic. Must be greater than 0.
        /// </summary>
        [Description("The number of time periods in the William %R calculation, set to 14 periods by default.")]
        [DefaultValue(typeof(int), "14")]
        public int PeriodCount
        {
            get { return _periodCount; }
            set
            {
                // Values below 1 are clamped to 1 rather than rejected, because the calculation
                // needs at least one period.
                if (value < 1)
                    value = 1;

                _periodCount = value;
                // Before the indicator is attached, only the stored value changes; the
                // recalculation waits until the chart objects exist.
                if(_lineSeries != null)
                    Update(IndicatorUpdateFlags.Data);
            }
        }
        /// <summary>
        /// Value of the Kth percent which define ovebought range, which will be used for custom tick in AxisY.
        /// </summary>
        [Description("Overbought range. Values above this are considered overbought. Default value is -20.")]
        [DefaultValue(typeof(double), "-20")]
        public double OverboughtRange
        {
            get
            {
                return _overboughtRange;
            }
            set
            {
                _overboughtRange = value;
                // The change goes through ApplyIfConstructed in the same way as the other appearance setters,
                // and the tick rebuild reads the new value from the field.
                ApplyIfConstructed(OnOverboughtRangeChanged);
            }
        }
        /// <summary>
        /// Value of the Kth percent which define oversold range, will be used for custom tick in AxisY.
        /// </summary>
        [Description("Oversold range. Values below this are considered oversold. Default value is -80.")]
        [DefaultValue(typeof(double), "-80")]
        public double OversoldRange
        {
            get
            {
                return _oversoldRange;
            }
            set
            {
                _oversoldRange = value;
                ApplyIfConstructed(OnOversoldRangeChanged);
            }
        }
        /// <summary>
        /// The color used to render the indicator line.
        /// </summary>
        [Description("Gets or sets the color of the indicator line.")]
        public Color LineColor
        {
            get
            {
                return _lineColor;
            }
            set
            {
                _lineColor = value;
                // The check against null avoids touching the series and the tick limits before
                // CreateChartObjects has run.
                if (_lineSeries != null)
                {
                    ApplyIfConstructed(delegate
                    {
                        // The setter's value is used here instead of the field. When the delegate
                        // runs, it applies the colour that was set.
                        ChartRoutines.UpdateLineAndPointStyle(_lineSeries, LineWidth, value);
                        _customTickLimits.SetValueLabelColor(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
        /// <summary>
        /// The color of ovebought limit.
        /// </summary>
        [Description("Gets or sets the color of the overbought limit.")]
        public Color OverboughtColor
        {
            get
            {
                return _overboughtColor;
            }
            set
            {
                _overboughtColor = value;
                ApplyIfConstructed(OnOverboughtColorChanged);
            }
        }
        /// <summary>
        /// The color of oversold limit.
        /// </summary>
        [Description("Gets or sets the color of the oversold limit.")]
        public Color OversoldColor
        {
            get
            {
                return _oversoldColor;
            }
            set
            {
                _oversoldColor = value;
                ApplyIfConstructed(OnOversoldColorChanged);
            }
        }
        /// <summary>
        /// Width in pixels used when drawing the indicator line. Default value is 2 pixels.
        /// </summary>
        [Description("Gets or sets the width of the indicator line.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get
            {
                return _lineWidth;
            }
            set
            {
                _lineWidth = value;
                if (_lineSeries != null)
                {
                    ApplyIfConstructed(delegate
                    {
                        // The width passed in is used together with the current colour, so the
                        // colour is kept.
                        ChartRoutines.UpdateLineAndPointStyle(_lineSeries, value, LineColor);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
        /// <summary>
        /// When true (default value), the indicator values are clipped within the stack segment it is a part of.
        /// </summary>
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
                _limitYToStackSegment = value;

                if (_lineSeries != null)
                {
                    ApplyIfConstructed(delegate
                    {
                        // Clipping is set in two places, the series and the tick limits, so that
                        // they stay consistent.
                        _lineSeries.LimitYToStackSegment = value;
                        _customTickLimits.SetVisibilityOfYOutofBoundsValue(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
        /// <summary>
        /// Called when the overbought range value has been modified, rebuilds the indicator.
        /// </summary>
        private void OnOverboughtRangeChanged()
        {
            UpdateCustomTicks();
            Update(IndicatorUpdateFlags.Appearance);
        }
        /// <summary>
        /// Called when the oversold range value has been modified, rebuilds the indicator.
        /// </summary>
        private void OnOversoldRangeChanged()
        {
            UpdateCustomTicks();
            Update(IndicatorUpdateFlags.Appearance);
        }
        /// <summary>
        /// Called when the overbought color value has been modified, rebuilds the indicator.
        /// </summary>
        private void OnOverboughtColorChanged()
        {
            UpdateCustomTicks();
            Update(IndicatorUpdateFlags.Appearance);
        }
        /// <summary>
        /// Called when the oversold color value has been modified, rebuilds the indicator.
        /// </summary>
        private void OnOversoldColorChanged()
        {
            UpdateCustomTicks();
            Update(IndicatorUpdateFlags.Appearance);
        }
    }
}

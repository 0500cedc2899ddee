/*
 * Computes the relative strength index of a chosen input series and draws it in its own Y-axis
 * segment of a trading chart, coloured by a three-step value-range palette. CompleteWithChart
 * takes the main X axis and calls CreateSeries, which builds the line series, two hidden constant
 * lines at 0 and 100, the threshold ticks and a value label. Until that has happened every
 * property callback returns at once. CalculateRsi picks the input (another indicator's values, an
 * OHLC field or the passed array), runs the RSI routine and records in _dataOffset how many
 * leading bars have no result. SetData reads that offset to place the results over the matching
 * bars, so CalculateRsi must run first for the same data, and UpdateThresholds keeps the palette
 * and axis ticks in step with the threshold and colour properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// The relative strength index technical indicator calculates a ratio of upward price movements to downward
    /// price movements by comparing the average of gains and losses in a given period.
    /// </summary>
    public class RelativeStrengthIndex : SegmentIndicator
    {
        #region Dependency properties
        /// <summary>
        /// The number of time periods in the RSI calculation.
        /// </summary>
        [DefaultValue(DefaultPeriodCount)]
        [Description("The number of time periods in the RSI calculation, set to 14 periods by default.")]
        public int PeriodCount
        {
            get { return (int)GetValue(PeriodCountProperty); }
            set { SetValue(PeriodCountProperty, value); }
        }
        /// <summary>
        /// Until CreateSeries has built the line series the callback returns at once, so a value
        /// set earlier is neither clamped nor applied. Afterwards a value below 1 is replaced by 1,
        /// which re-enters this callback with 1, and a data update is requested so the RSI is
        /// recomputed with the new period.
        /// </summary>
        public static readonly DependencyProperty PeriodCountProperty = DependencyProperty.Register(
            "PeriodCount", typeof(int), typeof(RelativeStrengthIndex),
            new PropertyMetadata(DefaultPeriodCount, (d, e) =>
            {
                RelativeStrengthIndex _this = (RelativeStrengthIndex)d;
                if (_this._lineSeries == null) return;
                if ((int)e.NewValue < 1) _this.PeriodCount = 1;
                _this.Update(IndicatorUpdateFlags.Data);
            }));

        /// <summary>
        /// High threshold level.
        /// </summary>
        [DefaultValue(DefaultHighThreshold)]
        [Description("High threshold level, 70 percent by default")]
        public double HighThreshold
        {
            get { return (double)GetValue(HighThresholdProperty); }
            set { SetValue(HighThresholdProperty, value); }
        }
        /// <summary>
        /// Clamps the level into 0..100 by assigning the property again, then rebuilds the palette
        /// steps and axis ticks. Only an appearance update is requested, because a threshold
        /// changes colouring and ticks, not the RSI values.
        /// </summary>
        public static readonly DependencyProperty HighThresholdProperty = DependencyProperty.Register(
            "HighThreshold", typeof(double), typeof(RelativeStrengthIndex),
            new PropertyMetadata(DefaultHighThreshold, (d, e) =>
            {
                RelativeStrengthIndex _this = (RelativeStrengthIndex)d;
                if (_this._lineSeries == null) return;
                if ((double)e.NewValue < 0) _this.HighThreshold = 0;
                if ((double)e.NewValue > 100) _this.HighThreshold = 100;
                _this.Begin_InternalChange(() =>
                {
                    _this.UpdateThresholds();
                    _this.Update(IndicatorUpdateFlags.Appearance);
                });
            }));

        /// <summary>
        /// Low threshold level.
        /// </summary>
        [DefaultValue(DefaultLowThreshold)]
        [Description("Low threshold level, 30 percent by default")]
        public double LowThreshold
        {
            get { return (double)GetValue(LowThresholdProperty); }
            set { SetValue(LowThresholdProperty, value); }
        }
        /// <summary>
        /// Same clamping and refresh as HighThreshold; each level is checked only against 0 and
        /// 100.
        /// </summary>
        public static readonly DependencyProperty LowThresholdProperty = DependencyProperty.Register(
            "LowThreshold", typeof(double), typeof(RelativeStrengthIndex),
            new PropertyMetadata(DefaultLowThreshold, (d, e) =>
            {
                RelativeStrengthIndex _this = (RelativeStrengthIndex)d;
                if (_this._lineSeries == null) return;
                if ((double)e.NewValue < 0) _this.LowThreshold = 0;
                if ((double)e.NewValue > 100) _this.LowThreshold = 100;
                _this.Begin_InternalChange(() =>
                {
                    _this.UpdateThresholds();
                    _this.Update(IndicatorUpdateFlags.Appearance);
                });
            }));

        /// <summary>
        /// The width of the line series.
        /// </summary>
        [DefaultValue(typeof(double), "2")]
        [Description("Gets or sets the width of the RSI line.")]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }
        /// <summary>
        /// Restyles the line with the new width while keeping the current Color.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register(
            "LineWidth", typeof(double), typeof(RelativeStrengthIndex),
            new PropertyMetadata((double)2, (d, e) =>
            {
                RelativeStrengthIndex _this = (RelativeStrengthIndex)d;
                if (_this._lineSeries == null) return;
                _this.Begin_InternalChange(() =>
                {
                    ChartRoutines.UpdateLineAndPointStyle(_this._lineSeries, (double)e.NewValue, _this.Color);
                    _this.Update(IndicatorUpdateFlags.Appearance);
                });
            }));

        /// <summary>
        /// The main color of the indicator.
        /// </summary>
        [Description("Indicator color between the threshold levels")]
        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
        /// <summary>
        /// Color is the middle palette step, so UpdateThresholds runs besides the line restyle, and
        /// the value label is given the same colour.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(
            "Color", typeof(Color), typeof(RelativeStrengthIndex),
            new PropertyMetadata(Definitions.AppearanceSettings.IndicatorPale, (d, e) =>
            {
                RelativeStrengthIndex _this = (RelativeStrengthIndex)d;
                if (_this._lineSeries == null) return;
                _this.Begin_InternalChange(() =>
                {
                    ChartRoutines.UpdateLineAndPointStyle(_this._lineSeries, _this.LineWidth, (Color)e.NewValue);
                    _this.UpdateThresholds();
                    _this._valueLabel.SetValueLabelStyle((Color)e.NewValue);
                    _this.Update(IndicatorUpdateFlags.Appearance);
                });
            }));

        /// <summary>
        /// The color used above the high threshold level.
        /// </summary>
        [Description("Get or set the color of the indicator above HighThreshold level.")]
        public Color HighColor
        {
            get { return (Color)GetValue(HighColorProperty); }
            set { SetValue(HighColorProperty, value); }
        }
        /// <summary>
        /// Only the palette step above HighThreshold and the high tick use this colour, so
        /// rebuilding the thresholds is enough.
        /// </summary>
        public static readonly DependencyProperty HighColorProperty = DependencyProperty.Register(
            "HighColor", typeof(Color), typeof(RelativeStrengthIndex),
            new PropertyMetadata(Definitions.AppearanceSettings.RsiHighColor, (d, e) =>
            {
                RelativeStrengthIndex _this = (RelativeStrengthIndex)d;
                if (_this._lineSeries == null) return;
                _this.Begin_InternalChange(() =>
                {
                    _this.UpdateThresholds();
                    _this.Update(IndicatorUpdateFlags.Appearance);
                });
            }));

        /// <summary>
        /// The color used below the low threshold level.
        /// </summary>
        [Description("Get or set the color of the indicator below LowThreshold level.")]
        public Color LowColor
        {
            get { return (Color)GetValue(LowColorProperty); }
            set { SetValue(LowColorProperty, value); }
        }
        /// <summary>
        /// Feeds the lowest palette step and the low threshold tick through UpdateThresholds.
        /// </summary>
        public static readonly DependencyProperty LowColorProperty = DependencyProperty.Register(
            "LowColor", typeof(Color), typeof(RelativeStrengthIndex),
            new PropertyMetadata(Definitions.AppearanceSettings.RsiLowColor, (d, e) =>
            {
                RelativeStrengthIndex _this = (RelativeStrengthIndex)d;
                if (_this._lineSeries == null) return;
                _this.Begin_InternalChange(() =>
                {
                    _this.UpdateThresholds();
                    _this.Update(IndicatorUpdateFlags.Appearance);
                });
            }));

        /// <summary>
        /// Get or set if the chart limits view Y to stack segment
        /// </summary>
        [DefaultValue(true)]
        [Description("Indicator is clipped outside the segment it belongs to.")]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }
        /// <summary>
        /// Applies the setting to the RSI line and both constant lines, and hides the value label
        /// while limiting is on.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register(
            "LimitYToStackSegment", typeof(bool), typeof(RelativeStrengthIndex),
            new PropertyMetadata(true, (d, e) =>
            {
                RelativeStrengthIndex _this = (RelativeStrengthIndex)d;
                if (_this._lineSeries == null) return;
                _this.Begin_InternalChange(() =>
                {
                    _this._lineSeries.LimitYToStackSegment = (bool)e.NewValue;
                    _this._topLine.LimitYToStackSegment = (bool)e.NewValue;
                    _this._bottomLine.LimitYToStackSegment = (bool)e.NewValue;
                    _this._valueLabel.SetHidden((bool)e.NewValue);
                    _this.Update(IndicatorUpdateFlags.Appearance);
                });
            }));
        #endregion

        #region Static variables
        static Color s_highColor = Colors.Red;
        static Color s_lowColor = Colors.Lime;
        #endregion

        #region Private variables
        const int DefaultPeriodCount = 14;

        /// <summary>
        /// Number of leading bars without an RSI value, set by CalculateRsi and read by SetData and
        /// GetFirstPointIndex.
        /// </summary>
        internal int _dataOffset;

        /// <summary>
        /// Main X axis of the owning chart, taken in CompleteWithChart before CreateSeries needs
        /// it.
        /// </summary>
        AxisX _xAxis;

        /// <summary>
        /// Null until CreateSeries runs; every property callback tests it to know whether the chart
        /// objects exist yet.
        /// </summary>
        internal PointLineSeries _lineSeries;
        /// <summary>
        /// Invisible lines at 100 and 0, set up in CreateSeries.
        /// </summary>
        ConstantLine _topLine;
        ConstantLine _bottomLine;

        /// <summary>
        /// Shows the latest RSI value; SetData writes it.
        /// </summary>
        internal ValueLabelLine _valueLabel;

        const double DefaultHighThreshold = 70.0;
        const double DefaultLowThreshold = 30.0;

        const string AxisTitle = "RSI (%)";
        #endregion

        /// <summary>
        /// Create a new RSI indicator.
        /// </summary>
        public RelativeStrengthIndex() : base(null, null)
        {
            // The three colours get the same values as their registered defaults; their callbacks
            // return early here because _lineSeries is still null.
            Title = lhjoe.olsmo(41915);
            Color = Definitions.AppearanceSettings.IndicatorPale;
            HighColor = Definitions.AppearanceSettings.RsiHighColor;
            LowColor = Definitions.AppearanceSettings.RsiLowColor;
        }

        #region Private methods
        void CreateSeries()
        {
            // Without a Y-axis segment nothing is built and _lineSeries stays null, so later
            // property changes remain inactive.
            if (yAxisSeg == null) return;

            _lineSeries = new PointLineSeries(OwnerView, _xAxis, yAxisSeg);
            _lineSeries.Tag = this;
            _lineSeries.Title.Text = Title;
            _lineSeries.Highlight = Highlight.None;
            _lineSeries.IncludeInAutoFit = false;
            // With the palette enabled, each stretch of the line is coloured by its RSI level
            // rather than by one colour.
            _lineSeries.UsePalette = true;
            _lineSeries.AllowUserInteraction = false;
            _lineSeries.LineStyle.Width = (float)LineWidth;
            _lineSeries.ValueRangePalette = CreatePalette();
            // NaN is set as the data-breaking value, so NaN entries split the line instead of
            // being joined.
            _lineSeries.DataBreaking.Value = double.NaN;
            _lineSeries.DataBreaking.Enabled = true;

            // The segment takes this series as its palette source.
            yAxisSeg.PaletteSeries = _lineSeries;
            yAxisSeg.UsePalette = true;

            // The lines at 100 and 0 are made transparent in the loop below but kept in auto-fit,
            // so fitting keeps the whole 0..100 band in view without drawing them.
            _topLine = new ConstantLine(OwnerView, _xAxis, yAxisSeg);
            _topLine.Tag = this;
            _topLine.Value = 100;
            OwnerView.ConstantLines.Add(_topLine);

            _bottomLine = new ConstantLine(OwnerView, _xAxis, yAxisSeg);
            _bottomLine.Tag = this;
            _bottomLine.Value = 0;
            OwnerView.ConstantLines.Add(_bottomLine);

            // Applies the shared settings to every constant line in the view tagged with this
            // indicator, which here are the two just added.
            foreach (ConstantLine constantLine in OwnerView.ConstantLines)
            {
                if (constantLine.Tag == this)
                {
                    constantLine.IncludeInAutoFit = true;
                    constantLine.AllowUserInteraction = false;
                    constantLine.LineStyle.Width = 1;
                    constantLine.LineStyle.Color = Colors.Transparent;
                }
            }

            // All three objects start with the current LimitYToStackSegment; the property callback
            // keeps them in step afterwards.
            _topLine.LimitYToStackSegment = _bottomLine.LimitYToStackSegment = _lineSeries.LimitYToStackSegment = LimitYToStackSegment;

            // UpdateThresholds needs the palette assigned above, because it indexes its three
            // steps.
            UpdateThresholds();

            yAxisSeg.CustomTicksEnabled = true;
            // RSI is bounded to 0..100, so the segment's range is fixed there rather than fitted.
            yAxisSeg.SetRange(0, 100.0);
            yAxisSeg.Title.Text = Title;

            OwnerView.PointLineSeries.Add(_lineSeries);

            ChartRoutines.UpdateLineAndPointStyle(_lineSeries, LineWidth, Color);

            UpdateThresholds();

            // The value label starts with the current Color and is hidden while
            // LimitYToStackSegment is true, matching that property's callback.
            _valueLabel = new ValueLabelLine(OwnerChart, _xAxis, yAxisSeg);
            _valueLabel.SetValueLabelStyle(Color);
            _valueLabel.SetHidden(LimitYToStackSegment);

            OwnerChart.volumeGridLines.Add(_valueLabel);

            // Set only after every chart object exists.
            IsInitialized = true;
        }
        #endregion

        #region Event handling
        /// <summary>
        /// _xAxis must be set before CreateSeries, since the series, the constant lines and the
        /// value label are all built on it.
        /// </summary>
        internal override void CompleteWithChart(TradingChart tradingChart)
        {
            base.CompleteWithChart(tradingChart);

            _xAxis = OwnerChart.xAxisMain;

            CreateSeries();
        }

        /// <summary>
        /// Expects CreateSeries to have run, since the series and lines are used without null
        /// checks; they are taken out of the view before being disposed.
        /// </summary>
        internal override void OnRemove()
        {
            OwnerView.ConstantLines.Remove(_topLine);
            OwnerView.ConstantLines.Remove(_bottomLine);
            OwnerView.PointLineSeries.Remove(_lineSeries);
            _lineSeries.Dispose();
            _topLine.Dispose();
            _bottomLine.Dispose();

            _valueLabel.Close();
            
            base.OnRemove();
        }

        internal override string GetSeriesTitle(SeriesBaseXY series)
        {
            return Title;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Clears any default steps and adds three in a fixed order: LowColor up to LowThreshold,
        /// Color up to HighThreshold, HighColor up to 100. With the defaults and MinValue 0 the
        /// bands are 0..30, 30..70 and 70..100. UpdateThresholds relies on exactly this order of
        /// three steps.
        /// </summary>
        internal ValueRangePalette CreatePalette()
        {
            ValueRangePalette _palette = new ValueRangePalette(_lineSeries);
            ChartRoutines.DisposeAllAndClear(_palette.Steps);
            _palette.Steps.Add(new PaletteStep(_palette, LowColor, LowThreshold));
            _palette.Steps.Add(new PaletteStep(_palette, Color, HighThreshold));
            _palette.Steps.Add(new PaletteStep(_palette, HighColor, 100));
            _palette.MinValue = 0;
            _palette.Type = PaletteType.Uniform;
            return _palette;
        }

        /// <summary>
        /// Input priority: another indicator's values when _source is set, else the chosen OHLC
        /// field from the chart's current data, else dataToUse as passed.
        /// </summary>
        internal double[] CalculateRsi(double[] dataToUse, int periodCount)
        {
            // count is the length of the array passed in, taken before any replacement below.
            int count = dataToUse.Length;

            indicatorOffset = 0;
            if (_source != null)
            {
                double[][] values = _source.GetIndicatorValues();
                // An out-of-range series index falls back to the source's first series; the
                // source's own offset goes into indicatorOffset so SetData also shifts past the
                // bars the source lacks.
                if (_seriesIndex < 0 || _seriesIndex + 1 > values.Length) _seriesIndex = 0;
                dataToUse = values[_seriesIndex];
                indicatorOffset = _source.indicatorOffset;
            }
            else if (_ohlcField != null)
            {
                var data = OwnerChart.GetCurrentData();
                switch (_ohlcField)
                {
                    case OhlcField.Open: dataToUse = OhlcDataRoutines.GetOpenValuesFromOhlcData(data); break;
                    case OhlcField.High: dataToUse = OhlcDataRoutines.GetHighValuesFromOhlcData(data); break;
                    case OhlcField.Low: dataToUse = OhlcDataRoutines.GetLowValuesFromOhlcData(data); break;
                    case OhlcField.Close: dataToUse = OhlcDataRoutines.GetCloseValuesFromOhlcData(data); break;
                    case OhlcField.Volume: dataToUse = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data); break;
                    case OhlcField.OpenInterest: dataToUse = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data); break;
                }
            }

            double[] rsi = TechnicalAnalysisRoutines.CalculateRelativeStrengthIndex(dataToUse, periodCount);

            // With 100 input values and 86 RSI results, _dataOffset is 14; a null result gives 0.
            if (rsi != null) _dataOffset = count - rsi.Length;
            else _dataOffset = 0;

            return rsi;
        }

        /// <summary>
        /// Reports the first bar with a value, as left by the last CalculateRsi call.
        /// </summary>
        internal override int GetFirstPointIndex(SeriesBaseXY series = null)
        {
            return _dataOffset;
        }

        /// <summary>
        /// Asks the line's palette which colour a given RSI level gets.
        /// </summary>
        internal Color GetColorByValue(double value)
        {
            Color color;
            _lineSeries.ValueRangePalette.GetColorByValue(value, out color);
            return color;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Returns a single series, the Y values now in the line, which is what CalculateRsi reads
        /// from any indicator used as its source.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            return new double[][] { _lineSeries.GetYValues() };
        }
        #endregion

        /// <summary>
        /// Writes colours and upper values into the palette steps by index, so the palette must
        /// come from CreatePalette; the third step keeps its upper value of 100.
        /// </summary>
        internal void UpdateThresholds()
        {
            _lineSeries.ValueRangePalette.Steps[0].Color = LowColor;
            _lineSeries.ValueRangePalette.Steps[0].MaxValue = LowThreshold;
            _lineSeries.ValueRangePalette.Steps[1].Color = Color;
            _lineSeries.ValueRangePalette.Steps[2].Color = HighColor;
            _lineSeries.ValueRangePalette.Steps[1].MaxValue = HighThreshold;

            // Old custom ticks are disposed and cleared first so repeated calls do not stack them.
            // Four ticks follow, at 0, LowThreshold, HighThreshold and 100, the threshold ticks in
            // LowColor and HighColor and the ends in the axis major tick colour.
            ChartRoutines.DisposeAllAndClear(yAxisSeg.CustomTicks);
            yAxisSeg.CustomTicks.Add(new CustomAxisTick(yAxisSeg, 0, lhjoe.olsmo(41907), 8, true, yAxisSeg.MajorDivTickStyle.Color, CustomTickStyle.TickAndGrid));
            yAxisSeg.CustomTicks.Add(new CustomAxisTick(yAxisSeg, LowThreshold, LowThreshold.ToString(lhjoe.olsmo(41907)), 8, true, LowColor, CustomTickStyle.TickAndGrid));
            yAxisSeg.CustomTicks.Add(new CustomAxisTick(yAxisSeg, HighThreshold, HighThreshold.ToString(lhjoe.olsmo(41907)), 8, true, HighColor, CustomTickStyle.TickAndGrid));
            yAxisSeg.CustomTicks.Add(new CustomAxisTick(yAxisSeg, 100.0, lhjoe.olsmo(41933), 8, true, yAxisSeg.MajorDivTickStyle.Color, CustomTickStyle.TickAndGrid));
            // Makes the axis pick up the rebuilt tick list.
            yAxisSeg.InvalidateCustomTicks();
        }

        internal void SetData(double[] xAxisValues, double[] yAxisValues)
        {
            // Clearing first makes each call replace the line's points rather than append to them.
            _lineSeries.Clear();
            if (xAxisValues != null && yAxisValues != null)
            {
                double[] valuesX = new double[yAxisValues.Length];
                // Each point takes the X both offsets on so it sits over the bar it was computed
                // for. With value 5, _dataOffset 14 and SourceOffset 0, the point
                // is drawn at xAxisValues[19]. xAxisValues must be the offsets longer than yAxisValues.
                for (int i = 0; i < yAxisValues.Length; i++) valuesX[i] = xAxisValues[i + _dataOffset + indicatorOffset];

                _lineSeries.AddPoints(valuesX, yAxisValues, false);
                // The label shows the last RSI value.
                _valueLabel.SetValue(yAxisValues[yAxisValues.Length - 1]);
            }
            else _valueLabel.SetValue(double.MaxValue);

            // Every indicator on the chart, this one included, receives SignalDataChange with this
            // indicator as the argument.
            foreach (var indicator in OwnerChart.Indicators)
                indicator.SignalDataChange(this);

            // The range is reset to 0..100 after loading, matching CreateSeries.
            yAxisSeg.SetRange(0, 100.0);
        }

        internal override void SetValueLabelStyle(ValueLabelType valueLabelType)
        {
            // Forwards the chosen label type to the value label.
            _valueLabel.ConfigValueLabelType(valueLabelType);
        }
    }
}

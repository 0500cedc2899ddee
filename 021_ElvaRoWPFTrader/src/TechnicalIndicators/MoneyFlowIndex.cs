/*
 * Computes the Money Flow Index and shows it in its own chart segment, on a Y axis fixed from 0 to
 * 100. That axis has custom ticks at 0, the oversold level, the overbought level and 100. The
 * constructor leaves the indicator detached. CompleteWithChart binds the chart, takes the main X
 * axis and builds the line series, ticks and value label line, after which IsInitialized lets the
 * property-change callbacks do their work. Calculate picks the high-price input, which a source
 * indicator or OHLC field may replace. ShowOnChart places the results against dates and tells
 * dependent indicators to recalculate. Each callback wraps its work in Begin_InternalChange, which
 * brackets it with chart BeginUpdate and EndUpdate.
 */
using System;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Axes;
using System.Windows.Media;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using ElvaRo.WPF.Trader.Properties;
using ElvaRo.WPF.Trader.Routines;
using static ElvaRo.WinForms.Trader.Routines.TechnicalAnalysisRoutines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// Money Flow Index is a technical oscillator.
    /// </summary>
    public class MoneyFlowIndex : SegmentIndicator
    {       
        #region dependency properties

        /// <summary>
        /// PeriodCount property.
        /// </summary>
        public static readonly DependencyProperty PeriodCountProperty =
            DependencyProperty.Register(Strings.PeriodCount, typeof(int), typeof(MoneyFlowIndex), new PropertyMetadata(14, OnPeriodCountChanged));


        /// <summary>
        /// OverboughtRange property.
        /// </summary>
        public static readonly DependencyProperty OverboughtRangeProperty =
            DependencyProperty.Register(Strings.OverboughtRange, typeof(double), typeof(MoneyFlowIndex), new PropertyMetadata(80.0, OnOverboughtRangeChanged));


        /// <summary>
        /// OversoldRange property.
        /// </summary>
        public static readonly DependencyProperty OversoldRangeProperty =
            DependencyProperty.Register(Strings.OversoldRange, typeof(double), typeof(MoneyFlowIndex), new PropertyMetadata(20.0, OnOversoldRangeChanged));


        /// <summary>
        /// Color property.
        /// </summary>
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register(Strings.Color, typeof(Color), typeof(MoneyFlowIndex), new PropertyMetadata(Definitions.AppearanceSettings.IndicatorCyan, OnColorChanged));


        /// <summary>
        /// OverboughtColor property.
        /// </summary>
        public static readonly DependencyProperty OverboughtColorProperty =
            DependencyProperty.Register(Strings.OverboughtColor, typeof(Color), typeof(MoneyFlowIndex), new PropertyMetadata(Definitions.AppearanceSettings.RsiHighColor, OnOverboughtColorChanged));


        /// <summary>
        /// OversoldColor property.
        /// </summary>
        public static readonly DependencyProperty OversoldColorProperty =
            DependencyProperty.Register(Strings.OversoldColor, typeof(Color), typeof(MoneyFlowIndex), new PropertyMetadata(Definitions.AppearanceSettings.RsiLowColor, OnOversoldColorChanged));


        /// <summary>
        /// LineWidth property.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty =
            DependencyProperty.Register(Strings.LineWidth, typeof(double), typeof(MoneyFlowIndex), new PropertyMetadata(2.0, OnLineWidthChanged));


        /// <summary>
        /// LimitYToStackSegment property.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty =
            DependencyProperty.Register(Strings.LimitYToStackSegment, typeof(bool), typeof(MoneyFlowIndex), new PropertyMetadata(true, OnLimitChanged));

        #endregion

        #region public fields

        /// <summary>
        /// The number of time periods in the MFI calculation, set to 14 periods by default.
        /// </summary>
        [Description("The number of time periods in the MFI calculation, set to 14 periods by default.")]
        [DefaultValue(typeof(int), "14")]
        public int PeriodCount
        {
            // Values below 1 are raised to 1 by OnPeriodCountChanged, but only once the series
            // exists; a smaller value set before the chart attaches is kept as is.
            get { return (int)GetValue(PeriodCountProperty); }
            set { SetValue(PeriodCountProperty, value); }
        }

        /// <summary>
        /// Overbought range. Values above this are considered overbought. Default value is 80.
        /// </summary>
        [Description("Overbought range. Values above this are considered overbought. Default value is 80.")]
        [DefaultValue(typeof(double), "80")]
        public double OverboughtRange
        {
            // Changing this rebuilds the custom Y-axis ticks, where the value is labelled rounded
            // to a whole number.
            get { return (double)GetValue(OverboughtRangeProperty); }
            set { SetValue(OverboughtRangeProperty, value); }
        }


        /// <summary>
        /// Oversold range. Values below this are considered oversold. Default value is 20.
        /// </summary>
        [Description("Oversold range. Values below this are considered oversold. Default value is 20.")]
        [DefaultValue(typeof(double), "20")]
        public double OversoldRange
        {
            // Like OverboughtRange, a change rebuilds all four custom ticks rather than moving
            // just one.
            get { return (double)GetValue(OversoldRangeProperty); }
            set { SetValue(OversoldRangeProperty, value); }
        }


        /// <summary>
        /// Gets or sets the color of the Money Flow Index line.
        /// </summary>
        [Description("Gets or sets the color of the Money Flow Index line.")]
        public Color Color
        {
            // Applied to the line, its points and the value label; before the series exists a
            // change is only stored.
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }


        /// <summary>
        /// Gets or sets the color of the overbought limit.
        /// </summary>
        [Description("Gets or sets the color of the overbought limit.")]
        public Color OverboughtColor
        {
            get { return (Color)GetValue(OverboughtColorProperty); }
            set { SetValue(OverboughtColorProperty, value); }
        }


        /// <summary>
        /// Gets or sets the color of the oversold limit.
        /// </summary>
        [Description("Gets or sets the color of the oversold limit.")]
        public Color OversoldColor
        {
            get { return (Color)GetValue(OversoldColorProperty); }
            set { SetValue(OversoldColorProperty, value); }
        }


        /// <summary>
        /// Gets or sets the width of the Money Flow Index line.
        /// </summary>
        [Description("Gets or sets the width of the Money Flow Index line.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            // Stored as double but handed to the chart line as float.
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }


        /// <summary>
        /// Indicator is clipped outside the segment it belongs to.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            // When true the value label line is also hidden, both in InitializeComponents and in
            // OnLimitChanged.
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }

        #endregion

        #region private fields
        
        /// <summary>
        /// Taken from the chart's main X axis in CompleteWithChart, before InitializeComponents
        /// builds the series on it.
        /// </summary>
        private AxisX _xAxis;
        
        /// <summary>
        /// Null until InitializeComponents runs; the color, width, limit and period callbacks test
        /// it to skip work on a detached indicator.
        /// </summary>
        private ElvaRo.WPF.Charting.SeriesXY.PointLineSeries _mfiseries;                           
        internal ValueLabelLine valueLine;             
        /// <summary>
        /// Leading input bars that Calculate produced no value for; ShowOnChart uses it to line
        /// values up with dates.
        /// </summary>
        internal int firstIndicatorPointIndex;
        private const string DefaultIndicatorTitle = "MFI";

        #endregion

        #region constructor
        /// <summary>
        /// Chart and view start null. The Title and color assignments here reach callbacks that
        /// either return early or, through Begin_InternalChange, skip their work because
        /// IsInitialized is still false.
        /// </summary>
        public MoneyFlowIndex() : base(null, null)
        {
            Title = Strings.MoneyflowIndex;
            Color = Definitions.AppearanceSettings.IndicatorCyan;
            OverboughtColor = Definitions.AppearanceSettings.RsiHighColor;
            OversoldColor = Definitions.AppearanceSettings.RsiLowColor;
        }

        #endregion
        
        void InitializeComponents()
        {
            // The series sits on the main X axis and on this indicator's own segment axis,
            // yAxisSeg.
            _mfiseries = new PointLineSeries(OwnerView, _xAxis, yAxisSeg);
            _mfiseries.Tag = this;
            _mfiseries.Title.Text = Title;
            _mfiseries.Highlight = ElvaRo.WPF.Charting.Highlight.None;
            _mfiseries.AllowUserInteraction = false;            
            _mfiseries.LineStyle.Color = Color;
            _mfiseries.LineStyle.Width = (float)LineWidth;
            _mfiseries.LimitYToStackSegment = LimitYToStackSegment;            
            OwnerView.PointLineSeries.Add(_mfiseries);
                                                
            yAxisSeg.Title.Text = Title;
            // Custom ticks are enabled and the range fixed before UpdateCustomTicks adds the 0,
            // oversold, overbought and 100 marks.
            yAxisSeg.CustomTicksEnabled = true;
            yAxisSeg.SetRange(0, 100);

            ChartRoutines.UpdateLineAndPointStyle(_mfiseries, LineWidth, Color);

            UpdateCustomTicks();
            
            ////////////////////////////////Value label/line
            valueLine = new ValueLabelLine(OwnerChart, _xAxis, yAxisSeg);
            valueLine.SetValueLabelStyle(Color);
            // When the line is clipped to its segment, the value label line is hidden.
            valueLine.SetHidden(LimitYToStackSegment);
            // Registered in the chart's volumeGridLines list, as the moving average's value line
            // is.
            OwnerChart.volumeGridLines.Add(valueLine);

            // Set last, so property callbacks only start running once the series, ticks and value
            // line all exist.
            IsInitialized = true;

        }

        /// <summary>
        /// Rebuilds the ticks from scratch: the old ones are disposed and cleared, then four are
        /// added. With OversoldRange 20.4 and OverboughtRange 80, the labels read 0, 20, 80 and
        /// 100.
        /// </summary>
        internal void UpdateCustomTicks()
        {            
            ChartRoutines.DisposeAllAndClear(yAxisSeg.CustomTicks);

            yAxisSeg.CustomTicks.Add(new CustomAxisTick(yAxisSeg, 0, "0", 8, true, yAxisSeg.MajorDivTickStyle.Color, ElvaRo.WPF.Charting.CustomTickStyle.TickAndGrid));
            yAxisSeg.CustomTicks.Add(new CustomAxisTick(yAxisSeg, OversoldRange, OversoldRange.ToString("0"), 8, true, OversoldColor, ElvaRo.WPF.Charting.CustomTickStyle.TickAndGrid));
            yAxisSeg.CustomTicks.Add(new CustomAxisTick(yAxisSeg, OverboughtRange, OverboughtRange.ToString("0"), 8, true, OverboughtColor, ElvaRo.WPF.Charting.CustomTickStyle.TickAndGrid));
            yAxisSeg.CustomTicks.Add(new CustomAxisTick(yAxisSeg, 100, "100", 8, true, yAxisSeg.MajorDivTickStyle.Color, ElvaRo.WPF.Charting.CustomTickStyle.TickAndGrid));

            // Asks the axis to redraw the new tick set.
            yAxisSeg.InvalidateCustomTicks();
        }
        #region internal methods (accessible within the dll)

        /// <summary>
        /// This indicator's own graphics are taken down before base.OnRemove, which reroutes the
        /// indicators fed by this one and removes it from the chart.
        /// </summary>
        internal override void OnRemove()
        {
            OwnerView.PointLineSeries.Remove(_mfiseries);
            _mfiseries.Dispose();
            valueLine.Close();
            base.OnRemove();
        }
        /// <summary>
        /// base.CompleteWithChart assigns OwnerChart and OwnerView, both of which
        /// InitializeComponents reads.
        /// </summary>
        internal override void CompleteWithChart(TradingChart chart)
        {
            base.CompleteWithChart(chart);

            _xAxis = OwnerChart.xAxisMain;
            InitializeComponents();
        }
        internal override string GetSeriesTitle(ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY series)
        {
            return Title;
        }
        internal override int GetFirstPointIndex(ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY series = null)
        {
            // Returns the offset from the latest Calculate, or 0 before any calculation has run.
            return firstIndicatorPointIndex;
        }
        #endregion

        #region public methods

        /// <summary>
        /// Returns the calculated indicator values as double arrays. This method should be called only
        /// after the data has been entered and the indicator has been calculated.
        /// </summary>
        /// <returns>A vector containing the calculated indicator values as doubles.</returns>
        public override double[][] GetIndicatorValues()
        {
            // One array holding the plotted Y values, so indicators sourcing from this one read
            // series index 0.
            return new double[][] { _mfiseries.GetYValues() };
        }

        /// <summary>
        /// Only the high-price input can be replaced by a source; low, close and volume always come
        /// from the arguments.
        /// </summary>
        internal double[] Calculate(double[] price_high, double[] price_low, double[] price_close, 
                                    double[] volume, int periodCount)
        {
            double[] price = price_high; //Default price source is High
            // Length of the high array before any replacement; the start offset below is measured
            // against it.
            int oriLen = price.Length;            
            // Reset on each call so an offset from an earlier source does not carry over.
            indicatorOffset = 0;
            
            if (_source != null)
            {
                var sourceValues = _source.GetIndicatorValues();

                // An out-of-range series index is written back as 0, so later calls also read the
                // first array.
                if (_seriesIndex < 0 || _seriesIndex + 1 > sourceValues.Length)
                {
                    _seriesIndex = 0;
                }

                price = sourceValues[_seriesIndex];

                // The source's own offset is inherited, so ShowOnChart shifts this series by the
                // same number of bars.
                indicatorOffset = _source.indicatorOffset;
            }
            else if (_ohlcField.HasValue)
            {
                var ohlcdata = OwnerChart.GetCurrentData();

                // Enum values without a case leave the high array in place.
                switch (_ohlcField)
                {
                    case OhlcField.Open: price = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcdata); break;
                    case OhlcField.High: price = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcdata); break;
                    case OhlcField.Low: price = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcdata); break;
                    case OhlcField.Close: price = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcdata); break;
                    case OhlcField.Volume: price = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcdata); break;
                    case OhlcField.OpenInterest: price = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcdata); break;
                }
            }
            
            var MFIValues = CalculateMoneyFlowIndex(price, price_low, price_close, volume, periodCount);

            if (MFIValues != null)
            {
                // With 100 input bars and 86 returned values, the first MFI point is bar 14.
                firstIndicatorPointIndex = oriLen - MFIValues.Length;                
            }
            else
            {
                firstIndicatorPointIndex = 0;
            }

            return MFIValues;
        }

        internal void ShowOnChart(double[] dateValues, double[] mfiValues)
        {  
            // Cleared first, so a call with null data leaves an empty series rather than stale
            // points.
            _mfiseries.Clear();
          
            if (dateValues != null && mfiValues != null)
            {
                // dateValues must hold the offsets plus as many entries as mfiValues, and
                // mfiValues.Length entries past the offsets are read.
                double[] dateValuesOffset = new double[mfiValues.Length];
                
                for (int i = 0; i < mfiValues.Length; i++)
                {
                    // Takes each value's X past the bars the calculation consumed. For example,
                    // firstIndicatorPointIndex = 14 and indicatorOffset = 0
                    // place the first value at dateValues[14].
                    dateValuesOffset[i] = dateValues[i + firstIndicatorPointIndex + indicatorOffset];
                }
                                
                _mfiseries.AddPoints(dateValuesOffset, mfiValues, false);
                
                // The value label tracks the newest value.
                valueLine.SetValue(mfiValues[mfiValues.Length - 1]);
            }
            else
            {
                // With no data the label gets double.MaxValue in place of a real value.
                valueLine.SetValue(double.MaxValue);
            }
            
            // Notify dependencies
            foreach (Indicator indicator in OwnerChart.Indicators)
            {
                indicator.SignalDataChange(this);
            }
            
            // The range is set back to 0 to 100 after the points are added.
            yAxisSeg.SetRange(0, 100.0);
        }

        internal override void SetValueLabelStyle(ValueLabelType newStyle)
        {
            // Called from the base class's ValueLabelStyle callback, which only runs once a chart
            // is attached.
            valueLine.ConfigValueLabelType(newStyle);
        }


        #endregion

        #region private methods

        private static void OnPeriodCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (MoneyFlowIndex)d;
            var isInited = indicator._mfiseries != null;


            if (isInited == false)
            {
                return;
            }

            // Setting PeriodCount re-enters this callback with 1 before this call goes on to
            // request the update; for example, 0 becomes 1.
            if ((int)e.NewValue < 1)
            {
                indicator.PeriodCount = 1;
            }

            // A data update, so the values are recomputed with the new period.
            indicator.Update(IndicatorUpdateFlags.Data);
        }


        private static void OnOverboughtRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (MoneyFlowIndex)d;
            indicator.Begin_InternalChange(() =>
            {
                // The ticks carry the range values, so they are rebuilt before the appearance
                // update.
                indicator.UpdateCustomTicks();
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        private static void OnOversoldRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (MoneyFlowIndex)d;
            indicator.Begin_InternalChange(() =>
            {
                indicator.UpdateCustomTicks();
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }
        private static void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (MoneyFlowIndex)d;
            
            if (indicator._mfiseries == null)
            {
                return;
            }

            indicator.Begin_InternalChange(() =>
            {                
                // The new color comes from the event args; the width is read from the property.
                ChartRoutines.UpdateLineAndPointStyle(indicator._mfiseries, indicator.LineWidth, (Color)e.NewValue);
                indicator.valueLine.SetValueLabelStyle((Color)e.NewValue);
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        private static void OnOverboughtColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (MoneyFlowIndex)d;
            indicator.Begin_InternalChange(() =>
            {
                // Tick colors are fixed when each tick is created, so the whole set is rebuilt.
                indicator.UpdateCustomTicks();
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        private static void OnOversoldColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (MoneyFlowIndex)d;
            indicator.Begin_InternalChange(() =>
            {
                indicator.UpdateCustomTicks();
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        private static void OnLineWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var indicator= (MoneyFlowIndex)d;

            if(indicator._mfiseries == null)
            {
                return;
            }

            indicator.Begin_InternalChange(() =>
            {                
                // The boxed double is unboxed first, then narrowed to float.
                ChartRoutines.UpdateLineAndPointStyle(indicator._mfiseries, (Single)(double)e.NewValue, indicator.Color);
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }


        private static void OnLimitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (MoneyFlowIndex)d;

            if (indicator._mfiseries == null)
            {
                return;
            }

            indicator.Begin_InternalChange(() =>
            {
                // Clipping the series and hiding the value line follow the same flag.
                indicator._mfiseries.LimitYToStackSegment = (bool)e.NewValue;
                indicator.valueLine.SetHidden((bool)e.NewValue);

                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }
        #endregion
    }
}

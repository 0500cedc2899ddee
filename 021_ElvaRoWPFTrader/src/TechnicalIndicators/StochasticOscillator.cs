/*
 * Plots a stochastic oscillator in its own chart segment: a %K line and a %D moving-average line
 * on a Y axis fixed to 0–100, with custom ticks at 0, the oversold level, the overbought level and
 * 100, plus two value labels that show each line's last value. CompleteWithChart takes the main X
 * axis and then builds the two series, the labels and the ticks; until then the series fields are
 * null and most property handlers return early. GetStochOscData picks the input values, computes
 * %K and %D and sets OscStartIndex. UpdateOscillatorData must follow it, because it places the
 * points on the X axis using that index and indicatorOffset. Property changes restyle the parts,
 * rebuild the ticks or request an update, and OnRemove detaches and disposes everything that was
 * built.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Primitives;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Trader.Routines;
using System.Windows.Markup;


namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// Segment indicator whose own Y axis, yAxisSeg, holds both lines; GetIndicatorValues exposes
    /// them to other code as index 0 (%K) and index 1 (%D).
    /// </summary>
    public class StochasticOscillator : SegmentIndicator
    {
        // Title, tick texts and the dependency property names (the properties' own names).
        private const string STOCH_OSCILLATOR = "Stochastic Oscillator";
        /// <summary>
        /// Serves as the bottom tick label and also as the number format for the oversold and
        /// overbought tick labels, so a level of 20 prints as "20.00".
        /// </summary>
        private const string STOCH_OSC_LOW = "0.00";
        /// <summary>
        /// Top tick label; unlike the other three it carries no decimals.
        /// </summary>
        private const string STOCH_OSC_HIGH = "100";
        /// <summary>
        /// The handler for both period properties switches on e.Property.Name against these two
        /// strings, so they must stay equal to the names used at registration.
        /// </summary>
        private const string PERIOD_COUNT = "PeriodCount";
        private const string PERIODS_MA = "MovingAveragePeriods";
        private const string OVERBOUGHT_RANGE = "OverboughtRange";
        private const string OVERSOLD_RANGE = "OversoldRange";
        private const string OSC_LINE_COLOR = "OscillatorLineColor";
        private const string MA_LINE_COLOR = "MovingAverageLineColor";
        private const string OVERBOUGHT_COLOR = "OverboughtColor";
        private const string OVERSOLD_COLOR = "OversoldColor";
        private const string LINE_WIDTH = "LineWidth";
        private const string LIMIT_Y_TO_STACK = "LimitYToStackSegment";
        /// <summary>
        /// The %K line; null until OscillatorAttached runs, which the property-change handlers
        /// check before touching it.
        /// </summary>
        internal PointLineSeries pointLineSeriesOsc;
        /// <summary>
        /// The %D line, drawn on the same X and Y axes as the %K line but starting
        /// MovingAveragePeriods - 1 points later.
        /// </summary>
        internal PointLineSeries pointLineSeriesMA;

        /// <summary>
        /// The chart's main X axis, copied in CompleteWithChart before the series are built on it.
        /// </summary>
        internal AxisX axisX;
        /// <summary>
        /// Value labels on the segment's Y axis that show the last %K and %D values; both are
        /// hidden while LimitYToStackSegment is true.
        /// </summary>
        internal ValueLabelLine highlightOsc, highlightMA;

        /// <summary>
        /// Offset, in input bars, from the start of the X data to the first %K value; set by
        /// GetStochOscData and read by UpdateOscillatorData and GetFirstPointIndex.
        /// </summary>
        internal int OscStartIndex = 0;

        /// <summary>
        /// Title text of the %D series and the name GetSeriesTitle returns for it.
        /// </summary>
        private const string STR_MA = "Moving Average (%D)";
        /// <summary>
        /// Name GetSeriesTitle returns for the %K series; that series' own title text is the
        /// indicator Title instead.
        /// </summary>
        private const string STR_OSC = "Stochastic Oscillator (%K)";

        /// <summary>
        /// Passes null for both base parameters and assigns the four colours as local values.
        /// Because they equal the dependency-property defaults, WPF raises no change callbacks
        /// here, so nothing tries to reach chart parts that don't exist yet.
        /// </summary>
        public StochasticOscillator()
            :base(null, null)
        {
            Title = STOCH_OSCILLATOR;
            OscillatorLineColor = Definitions.AppearanceSettings.IndicatorBlue;
            MovingAverageLineColor = Definitions.AppearanceSettings.IndicatorCyan;
            OverboughtColor = Definitions.AppearanceSettings.RsiHighColor;
            OversoldColor = Definitions.AppearanceSettings.RsiLowColor;
        }

        /// <summary>
        /// Builds every drawing part; it needs OwnerView, OwnerChart, axisX and yAxisSeg to be set,
        /// which is why CompleteWithChart calls it last. The %K series takes the indicator Title as
        /// its title, while the %D series uses the fixed %D text.
        /// </summary>
        private void OscillatorAttached()
        {
            //create the line series
            pointLineSeriesOsc = new PointLineSeries(OwnerView, axisX, yAxisSeg)
            {
                LineStyle = { Width = LineWidth },
                Title = { Text = Title },
                Tag = this,
            };
            // Adding to the view's collection is what gets the series drawn; OnRemove removes and
            // disposes the same two objects.
            OwnerView.PointLineSeries.Add(pointLineSeriesOsc);

            pointLineSeriesMA = new PointLineSeries(OwnerView, axisX, yAxisSeg)
            {
                LineStyle = { Width = LineWidth },
                Title = { Text = STR_MA },
                Tag = this,
            };
            OwnerView.PointLineSeries.Add(pointLineSeriesMA);

            // Apply stack segment limiting only to line series.
            pointLineSeriesOsc.LimitYToStackSegment = pointLineSeriesMA.LimitYToStackSegment = LimitYToStackSegment;

            // Style the lines according to indicator properties.
            ChartRoutines.UpdateLineAndPointStyle(pointLineSeriesOsc, LineWidth, OscillatorLineColor);
            // The width and colour handlers reuse this same routine, so lines styled at attach
            // time and later changes go through one path.
            ChartRoutines.UpdateLineAndPointStyle(pointLineSeriesMA, LineWidth, MovingAverageLineColor);


            // Style the Y axis.
            yAxisSeg.SetRange(0, 100);
            // Enables the custom ticks that UpdateCustomTicks fills in below.
            yAxisSeg.Title.Text = Title;
            yAxisSeg.CustomTicksEnabled = true;

            // Create the Axis Highlights
            highlightOsc = new ValueLabelLine(OwnerChart, axisX, yAxisSeg);
            // Each label takes its line's colour; the line-colour handlers recolour it when that
            // colour changes.
            highlightOsc.SetValueLabelStyle(OscillatorLineColor);
            // Hidden whenever the series are clipped to the segment; OnLimitToStackChanged keeps
            // this in step afterwards.
            highlightOsc.SetHidden(LimitYToStackSegment);
            // Registered in the chart's volumeGridLines list; OnRemove closes both labels.
            OwnerChart.volumeGridLines.Add(highlightOsc);

            highlightMA = new ValueLabelLine(OwnerChart, axisX, yAxisSeg);
            highlightMA.SetValueLabelStyle(MovingAverageLineColor);
            highlightMA.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(highlightMA);

            UpdateCustomTicks();
            // Set last, once every part exists.
            IsInitialized = true;
        }

        /// <summary>
        /// Rebuilds the four custom ticks from scratch; called on attach and whenever a level or
        /// level colour changes. The old ticks are disposed and the list cleared first, so repeated
        /// calls don't stack duplicate ticks.
        /// </summary>
        internal void UpdateCustomTicks()
        {
            ChartRoutines.DisposeAllAndClear(yAxisSeg.CustomTicks);

            // Bottom and top ticks use the axis's major-division colour; the middle two use the
            // oversold and overbought colours, which is why a colour change needs this rebuild.
            yAxisSeg.CustomTicks.Add(new CustomAxisTick(yAxisSeg, 0, STOCH_OSC_LOW, 8, true, yAxisSeg.MajorDivTickStyle.Color, CustomTickStyle.TickAndGrid));
            // Each level is placed exactly at its property value, and its label is that value with
            // two decimals, e.g. 20 gives "20.00".
            yAxisSeg.CustomTicks.Add(new CustomAxisTick(yAxisSeg, OversoldRange, OversoldRange.ToString(STOCH_OSC_LOW), 8, true, OversoldColor, CustomTickStyle.TickAndGrid));
            yAxisSeg.CustomTicks.Add(new CustomAxisTick(yAxisSeg, OverboughtRange, OverboughtRange.ToString(STOCH_OSC_LOW), 8, true, OverboughtColor, CustomTickStyle.TickAndGrid));
            yAxisSeg.CustomTicks.Add(new CustomAxisTick(yAxisSeg, 100, STOCH_OSC_HIGH, 8, true, yAxisSeg.MajorDivTickStyle.Color, CustomTickStyle.TickAndGrid));

            // Asks the axis to pick up the changed tick list.
            yAxisSeg.InvalidateCustomTicks();
        }

        /// <summary>
        /// Lets the base class attach to the chart first, since OwnerChart is read right after,
        /// then builds the parts against the chart's main X axis.
        /// </summary>
        internal override void CompleteWithChart(TradingChart chart)
        {
            base.CompleteWithChart(chart);
            axisX = OwnerChart.xAxisMain;
            OscillatorAttached();
    }

        /// <summary>
        /// Undoes attachment: each series is taken out of the view before it is disposed, both
        /// labels are closed, and the base class cleans up last.
        /// </summary>
        internal override void OnRemove()
        {
            OwnerView.PointLineSeries.Remove(pointLineSeriesOsc);
            pointLineSeriesOsc.Dispose();
            OwnerView.PointLineSeries.Remove(pointLineSeriesMA);
            pointLineSeriesMA.Dispose();
            highlightOsc.Close();
            highlightMA.Close();
            base.OnRemove();
        }

        /// <summary>
        /// Any sender other than the %D series, null included, gets the %K name.
        /// </summary>
        internal override string GetSeriesTitle(SeriesBaseXY sender)
        {
            return sender == pointLineSeriesMA ? STR_MA : STR_OSC;
        }

        /// <summary>
        /// First bar index of each series: %K starts at OscStartIndex, while %D needs
        /// MovingAveragePeriods %K values before its first point, so with OscStartIndex 13 and 3
        /// periods it starts at 15.
        /// </summary>
        internal override int GetFirstPointIndex(SeriesBaseXY sender = null)
        {
            if (sender == pointLineSeriesMA)
                return OscStartIndex + MovingAveragePeriods - 1;
            else
                return OscStartIndex;
        }        

        #region Properties

        /// <summary>
        /// Gets the oscillator and moving average values as double arrays.
        /// </summary>
        /// <returns>The oscillator and moving average values as double arrays.</returns>
        public override double[][] GetIndicatorValues()
        {
            // Index 0 is %K and index 1 is %D; a consumer picks one by series index, as
            // GetStochOscData does with its own source.
            return new[] { pointLineSeriesOsc.GetYValues(), pointLineSeriesMA.GetYValues() };
        }


        /// <summary>
        /// Computes %K and %D into the out arrays and sets OscStartIndex. The input series comes
        /// from another indicator when _source is set, else from the chosen OHLC field of the
        /// chart's current data, else xData itself; highData and lowData are always the passed
        /// arrays.
        /// </summary>
        internal void GetStochOscData(double[] xData, double[] highData, double[] lowData, out double[] oscValues, out double[] ma)
        {
            double[] values = xData;
            // Length of xData, read before values may be replaced, so OscStartIndex is measured
            // against the X data rather than against the chosen input.
            int valuesLength = values.Length;
            // Reset on every call so only an indicator source contributes an offset.
            indicatorOffset = 0;
            if (_source != null)
            {
                var inputValues = _source.GetIndicatorValues();
                // An index outside the source's list of arrays falls back to the first array; e.g.
                // a source returning two arrays accepts only 0 and 1.
                if (_seriesIndex < 0 || _seriesIndex + 1 > inputValues.Length)
                {
                    _seriesIndex = 0;
                }
                values = inputValues[_seriesIndex];
                // Copied so UpdateOscillatorData shifts this indicator's X positions by the same
                // amount as the source's.
                indicatorOffset = _source.indicatorOffset;
            }
            else if (_ohlcField.HasValue)
            {
                OhlcData[] ohlc = OwnerChart.GetCurrentData();
                // An OhlcField value not listed here leaves values as xData.
                switch (_ohlcField.Value)
                {
                    case OhlcField.Open:
                        values = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlc);
                        break;
                    case OhlcField.High:
                        values = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlc);
                        break;
                    case OhlcField.Low:
                        values = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlc);
                        break;
                    case OhlcField.Close:
                        values = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlc);
                        break;
                    case OhlcField.Volume:
                        values = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlc);
                        break;
                    case OhlcField.OpenInterest:
                        values = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlc);
                        break;
                }
            }

            // The routine gets the chosen series together with the separate high and low arrays
            // and both period counts.
            TechnicalAnalysisRoutines.CalculateStochasticOscillator(
                values, highData, lowData, PeriodCount, MovingAveragePeriods, out oscValues, out ma);

            // When both outputs exist, the shortfall in length is the number of leading bars
            // without a %K value; e.g. 20 bars and 7 values give 13.
            if (oscValues != null && ma != null)
            {
                OscStartIndex = valuesLength - oscValues.Length;
            }

            else
            {
                // With no result, both series are taken to start at the first bar.
                OscStartIndex = 0;
            }
        }
        /// <summary>
        /// Replaces both series' points with the given %K and %D values and moves each label to its
        /// line's last value. Must run after GetStochOscData has set OscStartIndex and
        /// indicatorOffset for the same data, since those place each point on xData.
        /// </summary>
        internal void UpdateOscillatorData(double[] xData, double[] value, double[] ma)
        {
            // Clear Data
            pointLineSeriesOsc.Clear();
            // Cleared before the null check, so null input leaves both lines empty.
            pointLineSeriesMA.Clear();
            if (xData != null && value != null)
            {
                // Add data
                double[] xValues = new double[value.Length];
                // xData must hold at least value.Length + OscStartIndex + indicatorOffset items,
                // or this lookup runs past its end.
                for (int i = 0; i < value.Length; i++)
                {
                    // The shift is OscStartIndex plus extraTimeElements. Example: 20 input bars,
                    // 14-period oscillator producing 7 values, OscStartIndex 13: the first
                    // oscillator value lands at xData[13], the 14th bar.
                    xValues[i] = xData[i + OscStartIndex + indicatorOffset];
                }
                pointLineSeriesOsc.AddPoints(xValues, value, false);
                if (ma != null)
                {
                    // %D has MovingAveragePeriods - 1 fewer points than %K, so it reuses %K's X
                    // values from that index on; e.g. 7 %K points and 3 periods give 5 %D points
                    // at xValues[2] through xValues[6].
                    double[] maXValues = new double[xValues.Length - MovingAveragePeriods + 1];
                    Array.Copy(xValues, MovingAveragePeriods - 1, maXValues, 0, maXValues.Length);
                    pointLineSeriesMA.AddPoints(maXValues, ma, false);
                    // The label shows the newest %D value.
                    highlightMA.SetValue(ma[ma.Length - 1]);
                } 
                else
                {
                    // Without %D the label gets Double.MaxValue in place of a real value; both
                    // labels get it below when there is no data at all.
                    highlightMA.SetValue(Double.MaxValue);
                }
                highlightOsc.SetValue(value[value.Length - 1]);
            }
            else
            {
                highlightOsc.SetValue(Double.MaxValue);
                highlightMA.SetValue(Double.MaxValue);
            }

            // Every indicator on the chart, not only ones built on this one, is told of the
            // change, with this instance passed as the one that changed.
            foreach (var indicator in OwnerChart.Indicators)
            {
                indicator.SignalDataChange(this);
            }

            // Force the axis to our range or it will overflow.
            yAxisSeg.SetRange(0, 100);
        }

        /// <summary>
        /// Applies the same label type to both value labels.
        /// </summary>
        internal override void SetValueLabelStyle(ValueLabelType type)
        {
            highlightOsc.ConfigValueLabelType(type);
            highlightMA.ConfigValueLabelType(type);
        }

        /// <summary>
        /// Gets or sets the period count for oscillator.
        /// </summary>
        /// <value>
        /// The period count.
        /// </value>        
        /// <seealso cref="MovingAveragePeriods" />        
        [Description("The number of time periods used to calculate the oscillator (%K) line values.")]
        [DefaultValue(typeof(int), "14")]
        public int PeriodCount
        {
            // Values below 1 are raised to 1 by OnPeriodValuesChanged, but only once the series
            // exist; before that any value is kept.
            get { return (int)GetValue(PeriodCountProperty); }
            set { SetValue(PeriodCountProperty, value); }
        }

        /// <summary>
        /// Gets or sets Moving average period for oscillator.
        /// </summary>
        /// <value>
        /// The Moving average period.
        /// </value>
        [Description("The number of time periods used to calculate the moving average (%D) line.")]
        [DefaultValue(typeof(int), "3")]
        public int MovingAveragePeriods
        {
            // Also sets how many %K values are used up before the first %D point, see
            // GetFirstPointIndex.
            get { return (int)GetValue(MovingAveragePeriodsProperty); }
            set { SetValue(MovingAveragePeriodsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Overbought range.
        /// </summary>
        /// <value>
        /// The Overbought range.
        /// </value>
        [Description("Overbought range. Values above this are considered overbought. Default value is 80.")]
        [DefaultValue(typeof(double), "80")]
        public double OverboughtRange
        {
            // A change only rebuilds the custom ticks; the computed %K and %D values don't use
            // this level.
            get { return (double)GetValue(OverboughtRangeProperty); }
            set { SetValue(OverboughtRangeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Oversold range.
        /// </summary>
        /// <value>
        /// The Oversold range.
        /// </value>
        [Description("Oversold range. Values below this are considered oversold. Default value is 20.")]
        [DefaultValue(typeof(double), "20")]
        public double OversoldRange
        {
            // Like OverboughtRange, a change only moves its tick and leaves the computed values
            // alone.
            get { return (double)GetValue(OversoldRangeProperty); }
            set { SetValue(OversoldRangeProperty, value); }
        }
        /// <summary>
        /// Gets or sets the color of the Oscillator line.
        /// </summary>
        /// <value>
        /// The color of the Oscillator line.
        /// </value>
        [Description("Gets or sets the color of the Oscillator line.")]
        public Color OscillatorLineColor
        {
            // A change restyles only the %K line and its value label.
            get { return (Color)GetValue(OscillatorLineColorProperty); }
            set { SetValue(OscillatorLineColorProperty, value); }
        }
        /// <summary>
        /// Gets or sets the color of the Moving Average line.
        /// </summary>
        /// <value>
        /// The color of the Moving Average line.
        /// </value>
        [Description("Gets or sets the color of the Moving Average line.")]
        public Color MovingAverageLineColor
        {
            // A change restyles only the %D line and its value label.
            get { return (Color)GetValue(MovingAverageLineColorProperty); }
            set { SetValue(MovingAverageLineColorProperty, value); }
        }
        /// <summary>
        /// Gets or sets the color of the overbought limit.
        /// </summary>
        /// <value>
        /// The color of the overbought limit.
        /// </value>
        [Description("Gets or sets the color of the overbought limit.")]
        public Color OverboughtColor
        {
            // Used only for the overbought tick, so a change rebuilds the ticks.
            get { return (Color)GetValue(OverboughtColorProperty); }
            set { SetValue(OverboughtColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the color of the oversold limit.
        /// </summary>
        /// <value>
        /// The color of the oversold limit.
        /// </value>
        [Description("Gets or sets the color of the oversold limit.")]
        public Color OversoldColor
        {
            // Used only for the oversold tick, so a change rebuilds the ticks.
            get { return (Color)GetValue(OversoldColorProperty); }
            set { SetValue(OversoldColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the width of the Oscillator and Moving Average lines.
        /// </summary>
        [Description("Gets or sets the width of the Oscillator and Moving Average lines.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            // Applies to both lines at once; the handler restyles each with its own current
            // colour.
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the Oscillator clips to the segments.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            // When true both series are clipped and both value labels hidden; when false the
            // labels show.
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }

        #endregion

        #region Dependency Properties
        /// <summary>
        /// Dependency Property backing the PeriodCount property.
        /// </summary>
        public static readonly DependencyProperty PeriodCountProperty
            = DependencyProperty.Register(PERIOD_COUNT, typeof(int), typeof(StochasticOscillator),
            new PropertyMetadata(14, OnPeriodValuesChanged));

        /// <summary>
        /// Dependency Property backing the MovingAveragePeriods property.
        /// </summary>
        public static readonly DependencyProperty MovingAveragePeriodsProperty
            = DependencyProperty.Register(PERIODS_MA, typeof(int), typeof(StochasticOscillator),
            new PropertyMetadata(3, OnPeriodValuesChanged));

        /// <summary>
        /// Dependency Property backing the OverboughtRange property.
        /// </summary>
        public static readonly DependencyProperty OverboughtRangeProperty
            = DependencyProperty.Register(OVERBOUGHT_RANGE, typeof(double), typeof(StochasticOscillator),
            new PropertyMetadata(80.0, OnOverboughtRangeChanged));

        /// <summary>
        /// Dependency Property backing the OversoldRange property.
        /// </summary>
        public static readonly DependencyProperty OversoldRangeProperty
            = DependencyProperty.Register(OVERSOLD_RANGE,  typeof(double), typeof(StochasticOscillator),
            new PropertyMetadata(20.0, OnOversoldRangeChanged));

        /// <summary>
        /// Dependency Property backing the OscillatorLineColor property.
        /// </summary>
        public static readonly DependencyProperty OscillatorLineColorProperty
            = DependencyProperty.Register(OSC_LINE_COLOR, typeof(Color), typeof(StochasticOscillator),
            new PropertyMetadata(Definitions.AppearanceSettings.IndicatorBlue, OnOscillatorLineColorChanged));
        /// <summary>
        /// Dependency Property backing the MovingAverageLineColor property.
        /// </summary>
        public static readonly DependencyProperty MovingAverageLineColorProperty
            = DependencyProperty.Register(MA_LINE_COLOR, typeof(Color), typeof(StochasticOscillator),
            new PropertyMetadata(Definitions.AppearanceSettings.IndicatorCyan, OnMovingAverageLineColorChanged));

        /// <summary>
        /// Dependency Property backing the OverboughtColor property.
        /// </summary>
        public static readonly DependencyProperty OverboughtColorProperty
            = DependencyProperty.Register(OVERBOUGHT_COLOR, typeof(Color), typeof(StochasticOscillator),
            new PropertyMetadata(Definitions.AppearanceSettings.RsiHighColor, OnOverboughtColorChanged));

        /// <summary>
        /// Dependency Property backing the OversoldColor property.
        /// </summary>
        public static readonly DependencyProperty OversoldColorProperty
            = DependencyProperty.Register(OVERSOLD_COLOR, typeof(Color), typeof(StochasticOscillator),
            new PropertyMetadata(Definitions.AppearanceSettings.RsiLowColor, OnOversoldColorChanged));

        /// <summary>
        /// Dependency Property backing the LineWidth property.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty
            = DependencyProperty.Register(LINE_WIDTH, typeof(double), typeof(StochasticOscillator),
                new PropertyMetadata(2.0, OnLineWidthChanged));

        /// <summary>
        /// Dependency Property backing the LimitYToStackSegment property.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty
            = DependencyProperty.Register(LIMIT_Y_TO_STACK, typeof(bool), typeof(StochasticOscillator),
                new PropertyMetadata(true, OnLimitToStackChanged));
        #endregion

        #region Static Methods

        /// <summary>
        /// Ignores changes until the series exist. A value below 1 is replaced by 1, which raises
        /// this handler again with 1 and its own data update; the outer call then requests a data
        /// update as well.
        /// </summary>
        private static void OnPeriodValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var stochOsc = (StochasticOscillator)d;
            if (stochOsc.pointLineSeriesOsc == null || stochOsc.pointLineSeriesMA == null)
            {
                return;
            }

            int p = (int)e.NewValue;
            if (p < 1)
            {
                // Picks the property to reset by its registered name.
                switch (e.Property.Name)
                {
                    case PERIOD_COUNT:
                        stochOsc.PeriodCount = 1;
                        break;
                    case PERIODS_MA:
                        stochOsc.MovingAveragePeriods = 1;
                        break;
                }
            }

            // A data update rather than the appearance update the other handlers request, because
            // the periods change the computed values.
            stochOsc.Update(IndicatorUpdateFlags.Data);
        }

        /// <summary>
        /// Rebuilds the ticks, then requests an appearance update, both inside
        /// Begin_InternalChange; the oversold level and both level colours take the same two steps.
        /// </summary>
        private static void OnOverboughtRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var stochOsc = (StochasticOscillator)d;
            stochOsc.Begin_InternalChange(() =>
                                              {
                                                  stochOsc.UpdateCustomTicks();
                                                  stochOsc.Update(IndicatorUpdateFlags.Appearance);
                                              });
        }

        private static void OnOversoldRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var stochOsc = (StochasticOscillator)d;
            stochOsc.Begin_InternalChange(() =>
                                              {
                                                  stochOsc.UpdateCustomTicks();
                                                  stochOsc.Update(IndicatorUpdateFlags.Appearance);
                                              });
        }

        /// <summary>
        /// Skipped until the %K series exists; restyles it with the current width and the new
        /// colour, then recolours its label to match.
        /// </summary>
        private static void OnOscillatorLineColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var stochOsc = (StochasticOscillator)d;
            if (stochOsc.pointLineSeriesOsc == null)
                return;
            stochOsc.Begin_InternalChange(() =>
            {
                ChartRoutines.UpdateLineAndPointStyle(stochOsc.pointLineSeriesOsc, stochOsc.LineWidth,
                                                      (Color)e.NewValue);
                stochOsc.highlightOsc.SetValueLabelStyle((Color)e.NewValue);
                stochOsc.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// Same steps as the %K colour handler, applied to the %D series and its label.
        /// </summary>
        private static void OnMovingAverageLineColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var stochOsc = (StochasticOscillator)d;
            if (stochOsc.pointLineSeriesMA == null)
                return;
            stochOsc.Begin_InternalChange(() =>
            {
                ChartRoutines.UpdateLineAndPointStyle(stochOsc.pointLineSeriesMA, stochOsc.LineWidth,
                                                      (Color)e.NewValue);
                stochOsc.highlightMA.SetValueLabelStyle((Color)e.NewValue);
                stochOsc.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// Level colours appear only on the custom ticks, so the ticks are rebuilt.
        /// </summary>
        private static void OnOverboughtColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var stochOsc = (StochasticOscillator)d;
            stochOsc.Begin_InternalChange(()=>
                                              {
                                                  stochOsc.UpdateCustomTicks();
                                                  stochOsc.Update(IndicatorUpdateFlags.Appearance);
                                              });
        }

        /// <summary>
        /// Same as the overbought colour handler, for the oversold tick.
        /// </summary>
        private static void OnOversoldColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var stochOsc = (StochasticOscillator)d;
            stochOsc.Begin_InternalChange(() =>
                                              {
                                                  stochOsc.UpdateCustomTicks();
                                                  stochOsc.Update(IndicatorUpdateFlags.Appearance);
                                              });
        }

		// Handle Property Changes
        private static void OnLineWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Needs both series; each is restyled with the new width and its own current colour.
            var stochOsc = (StochasticOscillator)d;
            if (stochOsc.pointLineSeriesOsc == null || stochOsc.pointLineSeriesMA == null)
                return;
            stochOsc.Begin_InternalChange(() =>
                                              {
                                                  ChartRoutines.UpdateLineAndPointStyle(stochOsc.pointLineSeriesOsc,
                                                                                        (double)e.NewValue,
                                                                                        stochOsc.OscillatorLineColor);
                                                  ChartRoutines.UpdateLineAndPointStyle(stochOsc.pointLineSeriesMA,
                                                                                        (double)e.NewValue,
                                                                                        stochOsc.MovingAverageLineColor);
                                                  stochOsc.Update(IndicatorUpdateFlags.Appearance);
                                              });
        }

        private static void OnLimitToStackChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Sets clipping on both series and hides both labels when clipping is on, matching
            // what OscillatorAttached sets up.
            var stochOsc = (StochasticOscillator)d;
            if (stochOsc.pointLineSeriesOsc == null || stochOsc.pointLineSeriesMA == null)
                return;
            stochOsc.Begin_InternalChange(() =>
                {
                    stochOsc.pointLineSeriesOsc.LimitYToStackSegment =
                    stochOsc.pointLineSeriesMA.LimitYToStackSegment = (bool)e.NewValue;
                    stochOsc.highlightOsc.SetHidden((bool)e.NewValue);
                    stochOsc.highlightMA.SetHidden((bool)e.NewValue);
                    stochOsc.Update(IndicatorUpdateFlags.Appearance);
                });
        }
        #endregion
    }
}

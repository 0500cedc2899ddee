/*
 * Computes the Range Action Verification Index over one input series and draws it as a single line
 * in its own chart segment, with a value label for the newest result. CompleteWithChart stores the
 * chart's main X axis and builds the series and label. CalculateIndicator then picks the input,
 * runs the calculation and records how many leading points have no result. The input is another
 * indicator's output, an OHLC field of the chart's current data, or the array passed in.
 * UpdateChartObjects plots the result at the matching X positions, notifies every chart indicator
 * and resets. Property callbacks do nothing until the line exists, then request a data or
 * appearance update.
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

#pragma warning disable 1591 // XML-comment

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// Calculates the Range Action Verification Index (RAVI).
    /// </summary>
    /// <remarks> 
    /// The RAVI shows the difference of two moving averages as a percentage of the longer moving average. 
    /// Can be used as short-term trend identification tool. 
    /// The RAVI is calculated by subtracting the value of a 65-period simple moving average from a 7-period simple moving average, 
    /// dividing the difference by the value of the 65-period SMA. 
    /// By convention the result is multiplied by 100.
    /// </remarks>
    public class RangeActionVerificationIndex : SegmentIndicator
    {
        #region Dependency properties

        /// <summary>Dependency property for <see cref="RangeActionVerificationIndex.PeriodCountShort"/></summary>
        public static readonly DependencyProperty PeriodCountShortProperty = DependencyProperty.Register("PeriodCountShort", typeof(int), typeof(RangeActionVerificationIndex), new PropertyMetadata(7, DependencyProperty_PeriodCountShortChanged));

        /// <summary>Dependency property for <see cref="RangeActionVerificationIndex.PeriodCountLong"/></summary>
        public static readonly DependencyProperty PeriodCountLongProperty = DependencyProperty.Register("PeriodCountLong", typeof(int), typeof(RangeActionVerificationIndex), new PropertyMetadata(65, DependencyProperty_PeriodCountLongChanged));

        /// <summary>Dependency property for <see cref="RangeActionVerificationIndex.MovingAverageShort"/></summary>
        public static readonly DependencyProperty MovingAverageShortProperty = DependencyProperty.Register("MovingAverageShort", typeof(MovingAverageType), typeof(RangeActionVerificationIndex), new PropertyMetadata(MovingAverageType.SimpleMovingAverage, DependencyProperty_MovingAverageShortChanged));

        /// <summary>Dependency property for <see cref="RangeActionVerificationIndex.MovingAverageLong"/></summary>
        public static readonly DependencyProperty MovingAverageLongProperty = DependencyProperty.Register("MovingAverageLong", typeof(MovingAverageType), typeof(RangeActionVerificationIndex), new PropertyMetadata(MovingAverageType.SimpleMovingAverage, DependencyProperty_MovingAverageLongChanged));

        /// <summary>Dependency property for <see cref="RangeActionVerificationIndex.LineColor"/></summary>
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register("LineColor", typeof(Color), typeof(RangeActionVerificationIndex), new PropertyMetadata(Definitions.AppearanceSettings.IndicatorGreen, DependencyProperty_LineColorChanged));

        /// <summary>Dependency property for <see cref="RangeActionVerificationIndex.LineWidth"/></summary>
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register("LineWidth", typeof(double), typeof(RangeActionVerificationIndex), new PropertyMetadata(2.0, DependencyProperty_LineWidthChanged));

        /// <summary>Dependency property for <see cref="RangeActionVerificationIndex.LimitYToStackSegment"/></summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register("LimitYToStackSegment", typeof(bool), typeof(RangeActionVerificationIndex), new PropertyMetadata(true, DependencyProperty_LimitYToStackSegmentChanged));
        #endregion

        #region Properties

        /// <summary>
        /// The number of time periods for the shorter moving average, set to 7 periods by default.
        /// </summary>
        [Description("The number of time periods for the shorter moving average, set to 7 periods by default.")]
        [System.ComponentModel.DefaultValue(typeof(int), "7")]
        public int PeriodCountShort
        {
            get
            {
                return (int)GetValue(PeriodCountShortProperty);
            }
            set
            {
                // Values below 1 are raised to 1 by the change callback, but only after the chart
                // objects exist; before that any value is stored unchanged.
                SetValue(PeriodCountShortProperty, value);
            }
        }

        /// <summary>
        /// The number of time periods for the longer moving average, set to 65 periods by default.
        /// </summary>
        [Description("The number of time periods for the longer moving average, set to 65 periods by default.")]
        [System.ComponentModel.DefaultValue(typeof(int), "65")]
        public int PeriodCountLong
        {
            get
            {
                return (int)GetValue(PeriodCountLongProperty);
            }
            set
            {
                // The change callback raises values below 1 to 1 in the same way as
                // PeriodCountShort, once the line exists.
                SetValue(PeriodCountLongProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the average type of the shorter moving average.
        /// </summary>
        [Description("Gets or sets the average type of the shorter moving average.")]
        [System.ComponentModel.DefaultValue(MovingAverageType.SimpleMovingAverage)]
        public MovingAverageType MovingAverageShort
        {
            get
            {
                return (MovingAverageType)GetValue(MovingAverageShortProperty);
            }
            set
            {
                SetValue(MovingAverageShortProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the average type of the longer moving average.
        /// </summary>
        [Description("Gets or sets the average type of the longer moving average.")]
        [System.ComponentModel.DefaultValue(MovingAverageType.SimpleMovingAverage)]
        public MovingAverageType MovingAverageLong
        {
            get
            {
                return (MovingAverageType)GetValue(MovingAverageLongProperty);
            }
            set
            {
                SetValue(MovingAverageLongProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the color of the indicator line.
        /// </summary>
        [Description("Gets or sets the color of the indicator line.")]
        public Color LineColor
        {
            get
            {
                return (Color)GetValue(LineColorProperty);
            }
            set
            {
                SetValue(LineColorProperty, value);
            }
        }
        
        /// <summary>
        /// Gets or sets the width of the indicator line.
        /// </summary>
        [Description("Gets or sets the width of the indicator line.")]
        [System.ComponentModel.DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get
            {
                return (double)GetValue(LineWidthProperty);
            }
            set
            {
                SetValue(LineWidthProperty, value);
            }
        }

        /// <summary>
        /// Indicator is clipped outside the segment it belongs to.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get
            {
                return (bool)GetValue(LimitYToStackSegmentProperty);
            }
            set
            {
                SetValue(LimitYToStackSegmentProperty, value);
            }
        }
        #endregion

        #region Members

        /// <summary>
        /// This is the only series the indicator draws. It stays null until CreateChartObjects
        /// runs, and every property callback uses that null check to ignore changes made before the
        /// indicator joins a chart.
        /// </summary>
        internal ElvaRo.WPF.Charting.SeriesXY.PointLineSeries line;
        /// <summary>
        /// Main X axis of the owning chart, copied in CompleteWithChart before the series and label
        /// are built on it.
        /// </summary>
        internal AxisX axisX;
        /// <summary>
        /// Label showing the newest RAVI value; it is hidden whenever LimitYToStackSegment is true.
        /// </summary>
        internal ValueLabelLine valueLabelRA;
        /// <summary>
        /// Count of leading input points that have no output, set by CalculateIndicator as input
        /// length minus output length; for example, 200 inputs and 136 outputs give 64.
        /// UpdateChartObjects uses it to skip that many X values, and GetFirstPointIndex reports
        /// it.
        /// </summary>
        internal int pointOffsetX = 0;
        private const MovingAverageType MovingAverageDefaultShort = MovingAverageType.SimpleMovingAverage;
        private const MovingAverageType MovingAverageDefaultLong = MovingAverageType.SimpleMovingAverage;
        private const string defaultLabelText = "RAVI";

        #endregion

        #region Methods

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RangeActionVerificationIndex" /> class.
        /// </summary>        
        public RangeActionVerificationIndex() : base(null, null)
        {
            // CreateChartObjects later copies Title into both the series title and the Y axis
            // title.
            Title = Strings.IndicatorTitle_RAVI;
            // The line is still null here, so the color callback returns at once;
            // CreateChartObjects applies the color when the series is built.
            LineColor = Definitions.AppearanceSettings.IndicatorGreen;
        }
        #endregion       

        /// <summary>
        /// Builds the series on axisX and this segment's Y axis, registers it with the view and the
        /// label with the chart, and only then sets IsInitialized. axisX must already be set, which
        /// CompleteWithChart does before calling this.
        /// </summary>
        private void CreateChartObjects()
        {
            line = new ElvaRo.WPF.Charting.SeriesXY.PointLineSeries(OwnerView, axisX, yAxisSeg);
            line.LineStyle.Width = LineWidth;
            line.Title.Text = Title;
            line.Tag = this;
            OwnerView.PointLineSeries.Add(line);
            // Clipping on the series and hiding the label both follow LimitYToStackSegment, and
            // the callback for that property keeps the two in step.
            line.LimitYToStackSegment = LimitYToStackSegment;

            ChartRoutines.UpdateLineAndPointStyle(line, LineWidth, LineColor);

            // Gives the segment a starting Y range of 0 to 100; the plotted values are not used to
            // set it here.
            yAxisSeg.SetRange(0.0, 100.0);
            yAxisSeg.Title.Text = Title;

            valueLabelRA = new ValueLabelLine(OwnerChart, axisX, yAxisSeg);
            valueLabelRA.SetValueLabelStyle(LineColor);
            valueLabelRA.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(valueLabelRA);

            // Set last, after the series and label exist.
            IsInitialized = true;
        }

        /// <summary>
        /// Runs the base setup first, then takes the main X axis, which CreateChartObjects needs
        /// before it can create the series and value label. Calculation and plotting rely on the
        /// objects made here.
        /// </summary>
        internal override void CompleteWithChart(TradingChart ownerChart)
        {
            base.CompleteWithChart(ownerChart);
            axisX = ownerChart.xAxisMain;
            CreateChartObjects();
        }

        /// <summary>
        /// Undoes CreateChartObjects: the series is taken out of the view and disposed and the
        /// label closed, before the base removal runs. line and valueLabelRA are used without a
        /// null check, so CreateChartObjects must have run.
        /// </summary>
        internal override void OnRemove()
        {
            OwnerView.PointLineSeries.Remove(line);
            line.Dispose();
            valueLabelRA.Close();

            base.OnRemove();
        }

        internal override string GetSeriesTitle(SeriesBaseXY sourceData = null)
        {
            return Title;
        }

        /// <summary>
        /// Reports the leading-point offset from the latest CalculateIndicator call. It is 0 before
        /// any calculation or when the calculation returned null.
        /// </summary>
        internal override int GetFirstPointIndex(SeriesBaseXY sourceData = null)
        {
            return pointOffsetX;
        }

        /// <summary>
        /// Gets a set of Y values that can be used to verify chart rendering.
        /// Calculation is done based on attached indicator parameters.
        /// </summary>
        /// <returns>An array of value arrays.</returns>
        public override double[][] GetIndicatorValues()
        {
            // Reads back the Y values currently held by the series, so the result reflects the
            // last UpdateChartObjects call. An indicator that uses this one as its source reads
            // its input through this method.
            return new double[][] { line.GetYValues() };
        }

        /// <summary>
        /// Chooses the input, computes the RAVI and records pointOffsetX. The input is, in order of
        /// priority, the selected output of a source indicator, the chosen OHLC field of the
        /// current data, or the passed array. fullSize is read from the passed array before any
        /// replacement, so the offset is measured against that length. May return null, in which
        /// case the offset becomes 0.
        /// </summary>
        internal double[] CalculateIndicator(double[] sourceData)
        {
            int fullSize = sourceData.Length;
            // Reset on each call. Only the source-indicator branch sets it, copying the source's
            // own offset so chained indicators add their shifts together.
            indicatorOffset = 0;

            if (_source != null)
            {
                double[][] refData = _source.GetIndicatorValues();

                // An index outside the source's arrays falls back to 0 and stays stored; for
                // example, index 2 with two arrays becomes 0.
                if (_seriesIndex < 0 || _seriesIndex + 1 > refData.Length)
                {
                    _seriesIndex = 0;
                }

                sourceData = refData[_seriesIndex];
                indicatorOffset = _source.indicatorOffset;
            }
            else
            if (_ohlcField != null)
            {
                OhlcData[] curData = OwnerChart.GetCurrentData();

                // An _ohlcField value not listed here leaves the passed array as the input.
                switch (_ohlcField)
                {
                    case OhlcField.Open: sourceData = OhlcDataRoutines.GetOpenValuesFromOhlcData(curData); break;
                    case OhlcField.High: sourceData = OhlcDataRoutines.GetHighValuesFromOhlcData(curData); break;
                    case OhlcField.Low: sourceData = OhlcDataRoutines.GetLowValuesFromOhlcData(curData); break;
                    case OhlcField.Close: sourceData = OhlcDataRoutines.GetCloseValuesFromOhlcData(curData); break;
                    case OhlcField.Volume: sourceData = OhlcDataRoutines.GetVolumeValuesFromOhlcData(curData); break;
                    case OhlcField.OpenInterest: sourceData = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(curData); break;
                }
            }

            // Both period counts and both average types go to the routine. Once the chart objects
            // exist, the callbacks have already raised the period counts to at least 1.
            double[] outputData = TechnicalAnalysisRoutines.CalculateRangeActionVerificationIndex(sourceData, PeriodCountShort, PeriodCountLong, MovingAverageShort, MovingAverageLong);

            if (outputData != null)
            {
                // The output may be shorter than the input; with 100 inputs and 36 outputs, the
                // first result belongs at index 64.
                pointOffsetX = fullSize - outputData.Length;
            }
            else
            {
                pointOffsetX = 0;
            }

            return outputData;
        }

        /// <summary>
        /// Replaces the plotted points with yValues. The series is cleared first, so a null xValues
        /// or yValues leaves it empty, and the label is given Double.MaxValue instead of a reading.
        /// </summary>
        internal void UpdateChartObjects(double[] xValues, double[] yValues)
        {
            line.Clear();
            if (xValues != null && yValues != null)
            {
                // New array so the caller's X values are not changed. yValues.Length entries
                // past the offsets are read, so xValues must hold that many more.
                double[] xValuesCopy = new double[yValues.Length];

                for (int i = 0; i < yValues.Length; i++)
                {
                    // The X is taken this indicator's warm-up plus the parent's offset on when
                    // stacked.
                    xValuesCopy[i] = xValues[i + pointOffsetX + indicatorOffset];
                }

                line.AddPoints(xValuesCopy, yValues, false);

                // The label shows the last, most recent value.
                valueLabelRA.SetValue(yValues[yValues.Length - 1]);
            }
            else
            {
                valueLabelRA.SetValue(Double.MaxValue);
            }
            
            // Every indicator on the chart is told that this one changed. This runs after the new
            // points are in the series, so any indicator reading it through GetIndicatorValues
            // sees the new values.
            foreach (var indicator in OwnerChart.Indicators)
            {
                indicator.SignalDataChange(this);
            }

            // The reset comes after the points and the notifications are in place.
            PerformReset();
        }

        /// <summary>
        /// Label display flags go straight to this indicator's single value label.
        /// </summary>
        internal override void SetValueLabelStyle(ValueLabelType flags)
        {
            valueLabelRA.ConfigValueLabelType(flags);
        }
        #endregion


        #region Event handlers
        /// <summary>
        /// Ignores changes until the series exists. A value below 1 is replaced with 1, which fires
        /// this callback again and requests a data update there; the outer call then requests one
        /// too. For example, setting 0 stores 1 and triggers two updates.
        /// </summary>
        private static void DependencyProperty_PeriodCountShortChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            RangeActionVerificationIndex indicator = (RangeActionVerificationIndex)obj;

            if (indicator.line == null)
            {
                return;
            }

            if ((int)e.NewValue < 1)
            {
                indicator.PeriodCountShort = 1;
            }

            indicator.Update(IndicatorUpdateFlags.Data);
        }

        /// <summary>
        /// Same handling as the short period: 0 or a negative value becomes 1 before the data
        /// update.
        /// </summary>
        private static void DependencyProperty_PeriodCountLongChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            RangeActionVerificationIndex indicator = (RangeActionVerificationIndex)obj;

            if (indicator.line == null)
            {
                return;
            }

            if ((int)e.NewValue < 1)
            {
                indicator.PeriodCountLong = 1;
            }

            indicator.Update(IndicatorUpdateFlags.Data);
        }

        /// <summary>
        /// A new average type needs only a data recalculation; the enum value is passed through
        /// unchanged.
        /// </summary>
        private static void DependencyProperty_MovingAverageShortChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            RangeActionVerificationIndex indicator = (RangeActionVerificationIndex)obj;

            if (indicator.line == null)
            {
                return;
            }

            indicator.Update(IndicatorUpdateFlags.Data);
        }

        private static void DependencyProperty_MovingAverageLongChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            RangeActionVerificationIndex indicator = (RangeActionVerificationIndex)obj;

            if (indicator.line == null)
            {
                return;
            }

            indicator.Update(IndicatorUpdateFlags.Data);
        }

        /// <summary>
        /// Inside Begin_InternalChange, the series is restyled with the current width and the new
        /// color, and the label is recolored. Only an appearance update is requested, since the
        /// data is unchanged.
        /// </summary>
        private static void DependencyProperty_LineColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            RangeActionVerificationIndex indicator = (RangeActionVerificationIndex)obj;

            if (indicator.line == null)
            {
                return;
            }

            indicator.Begin_InternalChange(() =>
            {
                ElvaRo.WPF.Trader.Routines.ChartRoutines.UpdateLineAndPointStyle(indicator.line, indicator.LineWidth, (Color)e.NewValue);

                indicator.valueLabelRA.SetValueLabelStyle((Color)e.NewValue);
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// Only the series is restyled, keeping the current color; the label is not touched.
        /// </summary>
        private static void DependencyProperty_LineWidthChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            RangeActionVerificationIndex indicator = (RangeActionVerificationIndex)obj;

            if (indicator.line == null)
            {
                return;
            }

            indicator.Begin_InternalChange(() =>
            {
                ChartRoutines.UpdateLineAndPointStyle(indicator.line, (double)e.NewValue, indicator.LineColor);
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// One flag drives both objects: true clips the series to its segment and hides the label,
        /// while false unclips the series and unhides the label.
        /// </summary>
        private static void DependencyProperty_LimitYToStackSegmentChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            RangeActionVerificationIndex indicator = (RangeActionVerificationIndex)obj;

            if (indicator.line == null)
            {
                return;
            }

            indicator.Begin_InternalChange(() =>
            {
                indicator.line.LimitYToStackSegment = (bool)e.NewValue;
                indicator.valueLabelRA.SetHidden((bool)e.NewValue);

                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        #endregion
    }
}
#pragma warning restore 1591 // XML-comment

/*
 * Computes the Williams Variable Accumulation/Distribution line from price and volume arrays and
 * draws it as a single line series in the indicator's own Y-axis segment, with a value label for
 * the latest result. CompleteWithChart must run first: it picks the main X axis and builds the
 * series, the axis settings and the label. Until then every property callback returns early on the
 * null series and only stores its value. Afterwards, PeriodCount and MovingAverageType changes
 * request a data update, while color, width and clipping changes restyle the existing series and
 * request an appearance update. Calculate produces the values and records how many leading bars
 * lack one; ShowData plots them at the matching X positions and then notifies every indicator on
 * the chart.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Trader.Routines;
using ChartRoutines = ElvaRo.WPF.Trader.Routines.ChartRoutines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// A class representing the Williams Variable Accumulation/Distribution technical indicator.
    /// </summary>
    public class WilliamsVariableAccumulationDistribution : SegmentIndicator
    {
        /// <summary>
        /// Stays null until CreateSeries runs, and each property callback reads null as "not yet
        /// attached to a chart" and skips its work.
        /// </summary>
        internal PointLineSeries m_lineSeries;
        internal AxisX m_indicatorX;
        internal ValueLabelLine m_valueLabel;
        /// <summary>
        /// Count of leading bars with no computed value, set by Calculate as input length minus
        /// result length; for 100 bars and 81 results it is 19. It is 0 before any calculation and
        /// after a null result.
        /// </summary>
        internal int m_firstCalculatedBarIndex;

        private const MovingAverageType DefaultMovingAverageType = MovingAverageType.WeightedMovingAverage;
        private const string IndicatorName = "WVAD";

        /// <summary>
        /// Creates a new Williams Variable Accumulation/Distribution indicator.
        /// </summary>
        public WilliamsVariableAccumulationDistribution() : base(null, null)
        {
            Title = IndicatorName;
            // m_lineSeries is still null here, so LineColorChanged only stores the color;
            // CreateSeries applies it later.
            LineColor = Definitions.AppearanceSettings.IndicatorCyan;
        }

        #region PeriodCount

        /// <summary>
        /// Dependency property for property PeriodCount.
        /// </summary>
        public static readonly DependencyProperty PeriodCountProperty =
            DependencyProperty.Register("PeriodCountProperty", typeof(int), typeof(WilliamsVariableAccumulationDistribution),
            new PropertyMetadata(20, PeriodCountChanged));

        /// <summary>
        /// The number of time periods in the WVAD calculations, set to 20 periods by default.
        /// </summary>
        [System.ComponentModel.Description("The number of time periods in the WVAD calculations, set to 20 periods by default.")]
        [System.ComponentModel.DefaultValue(20)]
        public int PeriodCount
        {
            get { return (int)GetValue(PeriodCountProperty); }
            set { SetValue(PeriodCountProperty, value); }
        }

        /// <summary>
        /// The period changes the computed values, so this requests a data update rather than an
        /// appearance one. Before the series exists the value is only stored, and the next
        /// Calculate reads it.
        /// </summary>
        private static void PeriodCountChanged(DependencyObject s, DependencyPropertyChangedEventArgs a)
        {
            WilliamsVariableAccumulationDistribution wvad = (WilliamsVariableAccumulationDistribution)s;

            if (wvad.m_lineSeries == null)
                return;

            // Writing the property again re-enters this callback with the corrected value, so 0 or
            // -5 ends up as 1.
            if ((int)a.NewValue < 1)
                wvad.PeriodCount = 1;

            wvad.Update(IndicatorUpdateFlags.Data);
        }

        #endregion PeriodCount

        #region MovingAverageType

        /// <summary>
        /// Dependency property for property MovingAverageType.
        /// </summary>
        public static readonly DependencyProperty MovingAverageTypeProperty =
            DependencyProperty.Register("MovingAverageType", typeof(MovingAverageType), typeof(WilliamsVariableAccumulationDistribution),
            new PropertyMetadata(MovingAverageType.WeightedMovingAverage, MovingAverageTypeChanged));

        /// <summary>
        /// Gets or sets which moving average is used during WVAD calculations.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets which moving average is used during WVAD calculations.")]
        [System.ComponentModel.DefaultValue(MovingAverageType.WeightedMovingAverage)]
        public MovingAverageType MovingAverageType
        {
            get { return (MovingAverageType)GetValue(MovingAverageTypeProperty); }
            set { SetValue(MovingAverageTypeProperty, value); }
        }

        /// <summary>
        /// The moving average type is only read by Calculate, so a change just asks for the data to
        /// be recomputed once the series exists.
        /// </summary>
        private static void MovingAverageTypeChanged(DependencyObject s, DependencyPropertyChangedEventArgs a)
        {
            WilliamsVariableAccumulationDistribution wvad = (WilliamsVariableAccumulationDistribution)s;

            if (wvad.m_lineSeries == null)
                return;

            wvad.Update(IndicatorUpdateFlags.Data);
        }

        #endregion MovingAverageType

        #region LineColor

        /// <summary>
        /// Dependency property for property LineColor.
        /// </summary>
        public static readonly DependencyProperty LineColorProperty =
            DependencyProperty.Register("LineColor", typeof(Color), typeof(WilliamsVariableAccumulationDistribution),
            new PropertyMetadata(Definitions.AppearanceSettings.IndicatorCyan, LineColorChanged));

        /// <summary>
        /// Gets or sets the color of the WVAD line.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the color of the WVAD line.")]
        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }

        /// <summary>
        /// The color goes to both the line and the value label, and both changes plus the
        /// appearance update run inside one Begin_InternalChange call.
        /// </summary>
        private static void LineColorChanged(DependencyObject s, DependencyPropertyChangedEventArgs a)
        {
            WilliamsVariableAccumulationDistribution wvad = (WilliamsVariableAccumulationDistribution)s;

            if (wvad.m_lineSeries == null)
                return;

            wvad.Begin_InternalChange(() =>
            {
                ChartRoutines.UpdateLineAndPointStyle(wvad.m_lineSeries, wvad.LineWidth, (Color)a.NewValue);
                wvad.m_valueLabel.SetValueLabelStyle((Color)a.NewValue);
                wvad.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        #endregion LineColor

        #region LineWidth

        /// <summary>
        /// Dependency property for property LineWidth.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty =
            DependencyProperty.Register("LineWidth", typeof(double), typeof(WilliamsVariableAccumulationDistribution),
            new PropertyMetadata(2.0, LineWidthChanged));

        /// <summary>
        /// Gets or sets the width of the WVAD line.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the width of the WVAD line.")]
        [System.ComponentModel.DefaultValue(2.0)]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }

        /// <summary>
        /// Only the line series takes the new width; its color is read from the current LineColor,
        /// and the value label is left as it is.
        /// </summary>
        private static void LineWidthChanged(DependencyObject s, DependencyPropertyChangedEventArgs a)
        {
            WilliamsVariableAccumulationDistribution wvad = (WilliamsVariableAccumulationDistribution)s;

            if (wvad.m_lineSeries == null)
                return;

            wvad.Begin_InternalChange(() =>
            {
                ChartRoutines.UpdateLineAndPointStyle(wvad.m_lineSeries, (double)a.NewValue, wvad.LineColor);
                wvad.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        #endregion LineWidth

        #region LimitYToStackSegment

        /// <summary>
        /// Dependency property for property LimitYToStackSegment.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty =
            DependencyProperty.Register("LimitYToStackSegment", typeof(bool), typeof(WilliamsVariableAccumulationDistribution),
            new PropertyMetadata(true, LimitYToStackSegmentChanged));

        /// <summary>
        /// Indicator is clipped outside the segment it belongs to.
        /// </summary>
        [System.ComponentModel.Description("Indicator is clipped outside the segment it belongs to.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }

        /// <summary>
        /// Clipping and label visibility move together: true clips the line to its segment and
        /// hides the value label, false draws unclipped and shows it.
        /// </summary>
        private static void LimitYToStackSegmentChanged(DependencyObject s, DependencyPropertyChangedEventArgs a)
        {
            WilliamsVariableAccumulationDistribution wvad = (WilliamsVariableAccumulationDistribution)s;

            if (wvad.m_lineSeries == null)
                return;

            wvad.Begin_InternalChange(() =>
            {
                wvad.m_lineSeries.LimitYToStackSegment = (bool)a.NewValue;
                wvad.m_valueLabel.SetHidden((bool)a.NewValue);

                wvad.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        #endregion LimitYToStackSegment        

        /// <summary>
        /// Attaches the line to m_indicatorX and the segment's Y axis, applies the current width,
        /// color and clipping, and gives the axis a starting range of 0 to 100. It turns off
        /// automatic label formatting and subscribes AxisYRange_RangeChanged, which sets the format
        /// itself. It then creates the value label, adds it to the chart's volumeGridLines and sets
        /// IsInitialized. Values set on the properties beforehand take effect here, because their
        /// callbacks skipped their work while the series was null.
        /// </summary>
        private void CreateSeries()
        {
            m_lineSeries = new PointLineSeries(OwnerView, m_indicatorX, yAxisSeg);

            m_lineSeries.LineStyle.Width = LineWidth;
            m_lineSeries.Title.Text = Title;
            m_lineSeries.Tag = this;

            OwnerView.PointLineSeries.Add(m_lineSeries);
            m_lineSeries.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(m_lineSeries, LineWidth, LineColor);

            yAxisSeg.SetRange(0.0, 100.0);
            yAxisSeg.Title.Text = Title;
            yAxisSeg.AutoFormatLabels = false;
            yAxisSeg.RangeChanged += AxisYRange_RangeChanged;

            m_valueLabel = new ValueLabelLine(OwnerChart, m_indicatorX, yAxisSeg);
            m_valueLabel.SetValueLabelStyle(LineColor);
            m_valueLabel.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(m_valueLabel);
            IsInitialized = true;
        }

        internal override void CompleteWithChart(TradingChart tradingChart)
        {
            base.CompleteWithChart(tradingChart);

            // Must be assigned before CreateSeries, which passes it to the series and value label
            // constructors.
            m_indicatorX = OwnerChart.xAxisMain;

            CreateSeries();
        }

        internal override void OnRemove()
        {
            // The handler is detached first so the axis stops calling into this indicator; the
            // series is removed from the view before it is disposed.
            yAxisSeg.RangeChanged -= AxisYRange_RangeChanged;
            OwnerView.PointLineSeries.Remove(m_lineSeries);
            m_lineSeries.Dispose();
            m_valueLabel.Close();
            base.OnRemove();
        }

        internal override string GetSeriesTitle(SeriesBaseXY series)
        {
            return Title;
        }

        internal override int GetFirstPointIndex(SeriesBaseXY series = null)
        {
            // Lets callers align the plotted values with bars; after Calculate returned 81 values
            // for 100 bars this is 19.
            return m_firstCalculatedBarIndex;
        }

        /// <summary>
        /// Gets values of this indicator. Returns a two dimensional array where the first index is the series index (this indicator contains a single series) 
        /// and the second index is the index of the bar.
        /// </summary>
        /// <returns>Values of this indicator.</returns>
        public override double[][] GetIndicatorValues()
        {
            // The values come from the plotted series, so they hold only the computed bars, and
            // element 0 belongs to bar GetFirstPointIndex plus indicatorOffset.
            return new double[][] { m_lineSeries.GetYValues() };
        }

        private void AxisYRange_RangeChanged(object sender, RangeChangedEventArgs e)
        {
            // Works out a label format for the axis's new range and changes it only when it
            // differs from the current one. In that case the pending render is cancelled and the
            // new format assigned; an unchanged format lets rendering go on.
            string format = ChartRoutines.GetKMBLabelTextForAxisY(e.Axis);

            if (e.Axis.GetLabelsFormat() != format)
            {
                e.CancelRendering = true;
                e.Axis.LabelsNumberFormat = format;
            }
        }

        internal double[] Calculate(double[] open, double[] close, double[] high, double[] low, double[] volume)
        {
            // Close is the only input the selected source can replace; open, high, low and volume
            // always reach the calculation unchanged. A source indicator takes precedence, then a
            // chosen OHLC field of the chart's current data, otherwise the close array passed in
            // is used.
            double[] doubles = close;
            // Taken from the close array passed in, before any substitution, and used below to
            // derive the first calculated bar.
            int doublesLength = doubles.Length;
            // Reset so a shift copied from an earlier source does not remain when no source is
            // set.
            indicatorOffset = 0;

            if (_source != null)
            {
                double[][] values = _source.GetIndicatorValues();
                // An out-of-range series index falls back to the first series and is kept; with
                // one series and _seriesIndex 1, 1 + 1 > 1, so it becomes 0.
                if (_seriesIndex < 0 || _seriesIndex + 1 > values.Length)
                    _seriesIndex = 0;
                doubles = values[_seriesIndex];
                indicatorOffset = _source.indicatorOffset;
            }
            else if (_ohlcField != null)
            {
                OhlcData[] ohlcData = OwnerChart.GetCurrentData();
                switch (_ohlcField)
                {
                        case OhlcField.Open:
                            doubles = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcData);
                            break;
                        case OhlcField.High:
                            doubles = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                            break;
                        case OhlcField.Low:
                            doubles = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                            break;
                        case OhlcField.Close:
                            doubles = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcData);
                            break;
                        case OhlcField.Volume:
                            doubles = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData);
                            break;
                        case OhlcField.OpenInterest:
                            doubles = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcData);
                            break;
                    default:
                        break;
                }
            }


            double[] result = TechnicalAnalysisRoutines.CalculateWilliamsVariableAccumulationDistribution(open, doubles, high, low, volume, PeriodCount, MovingAverageType);
            // A null result leaves nothing to skip, so the start index goes back to 0.
            if(result != null)
                m_firstCalculatedBarIndex = doublesLength - result.Length;
            else
                m_firstCalculatedBarIndex = 0;

            return result;
        }

        internal void ShowData(double[] indexes, double[] result)
        {
            // Cleared first so old points disappear even when there is nothing new to draw.
            m_lineSeries.Clear();
            if (indexes != null && result != null)
            {
                double[] yIndexes = new double[result.Length];
                for (int i = 0; i < result.Length; i++)
                {
                    // Each point takes the X past the warm-up bars and the source's shift.
                    // For example, a start index of 19 places the first value
                    // at indexes[19].
                    yIndexes[i] = indexes[i + m_firstCalculatedBarIndex + indicatorOffset];
                }
                m_lineSeries.AddPoints(yIndexes, result, false);
                // The label shows the newest value, which is the last element of result.
                m_valueLabel.SetValue(result[result.Length - 1]);
            }
            else
            {
                // With no data the label gets Double.MaxValue instead of a computed value.
                m_valueLabel.SetValue(Double.MaxValue);
            }

            // Runs after the points are added, so an indicator that reads GetIndicatorValues while
            // handling SignalDataChange gets the new Y values.
            foreach (Indicator i in OwnerChart.Indicators)
            {
                i.SignalDataChange(this);
            }

            PerformReset();
        }

        internal override void SetValueLabelStyle(ValueLabelType type)
        {
            m_valueLabel.ConfigValueLabelType(type);
        }
    }
}

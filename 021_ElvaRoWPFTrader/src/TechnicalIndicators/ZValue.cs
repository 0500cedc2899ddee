/*
 * Computes the Z-Value of one input series and draws it as a single line series in the indicator's
 * own Y-axis segment, with a value label for the latest point. CompleteWithChart creates the
 * series, axis settings and label. Before that, every property callback finds the series null and
 * only stores its value for CreateSeries or Calculate to read. Period and moving average changes
 * trigger a data update, and color, width and clipping changes restyle in place with an appearance
 * update. Calculate picks the input, which can be the passed array, a source indicator's series or
 * a column of chart data, and records the warm-up length. ShowData plots the result at matching X
 * positions and tells every chart indicator the data changed.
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
    /// A class representing the Z-Value technical indicator.
    /// </summary>
    public class ZValue : SegmentIndicator
    {
        /// <summary>
        /// Null until CreateSeries runs; the property callbacks use that as their signal to do
        /// nothing but store the value.
        /// </summary>
        internal PointLineSeries m_lineSeries;
        internal AxisX m_indicatorX;
        internal ValueLabelLine m_valueLabel;
        /// <summary>
        /// Leading bars without a value, found by Calculate as input length minus result length; 50
        /// bars and 31 values give 19, and a null result gives 0.
        /// </summary>
        internal int m_firstCalculatedBarIndex;

        private const string IndicatorName = "Z-Value";
        private const MovingAverageType DefaultMovingAverageType = MovingAverageType.None;

        /// <summary>
        /// Creates a new Z-Value indicator.
        /// </summary>
        public ZValue() : base(null, null)
        {
            Title = IndicatorName;
            // The series does not exist yet, so LineColorChanged returns early and CreateSeries
            // applies this color.
            LineColor = Definitions.AppearanceSettings.IndicatorPale;
        }

        #region PeriodCount

        /// <summary>
        /// Dependency property for property PeriodCount.
        /// </summary>
        public static readonly DependencyProperty PeriodCountProperty =
            DependencyProperty.Register("PeriodCountProperty", typeof(int), typeof(ZValue),
            new PropertyMetadata(20, PeriodCountChanged));

        /// <summary>
        /// The number of time periods in the Z-Value calculations, set to 20 periods by default.
        /// </summary>
        [System.ComponentModel.Description("The number of time periods in the Z-Value calculations, set to 20 periods by default.")]
        [System.ComponentModel.DefaultValue(20)]
        public int PeriodCount
        {
            get { return (int)GetValue(PeriodCountProperty); }
            set { SetValue(PeriodCountProperty, value); }
        }

        /// <summary>
        /// A new period changes the values, not just their look, so a data update is requested.
        /// </summary>
        private static void PeriodCountChanged(DependencyObject s, DependencyPropertyChangedEventArgs a)
        {
            ZValue zValue = (ZValue)s;

            if (zValue.m_lineSeries == null)
                return;

            // Setting the property again passes the corrected value back through this callback;
            // any value below 1, such as 0, becomes 1.
            if ((int)a.NewValue < 1)
                zValue.PeriodCount = 1;

            zValue.Update(IndicatorUpdateFlags.Data);
        }

        #endregion PeriodCount

        #region MovingAverageType

        /// <summary>
        /// Dependency property for property MovingAverageType.
        /// </summary>
        public static readonly DependencyProperty MovingAverageTypeProperty =
            DependencyProperty.Register("MovingAverageType", typeof(MovingAverageType), typeof(ZValue),
            new PropertyMetadata(MovingAverageType.None, MovingAverageTypeChanged));

        /// <summary>
        /// Gets or sets which moving average is used during Z-Value calculations.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets which moving average is used during Z-Value calculations.")]
        [System.ComponentModel.DefaultValue(MovingAverageType.None)]
        public MovingAverageType MovingAverageType
        {
            get { return (MovingAverageType)GetValue(MovingAverageTypeProperty); }
            set { SetValue(MovingAverageTypeProperty, value); }
        }

        /// <summary>
        /// The moving average type only matters in Calculate, so a change just requests
        /// recalculation, and only once the series is there.
        /// </summary>
        private static void MovingAverageTypeChanged(DependencyObject s, DependencyPropertyChangedEventArgs a)
        {
            ZValue zValue = (ZValue)s;

            if (zValue.m_lineSeries == null)
                return;

            zValue.Update(IndicatorUpdateFlags.Data);
        }

        #endregion MovingAverageType

        #region LineColor

        /// <summary>
        /// Dependency property for property LineColor.
        /// </summary>
        public static readonly DependencyProperty LineColorProperty =
            DependencyProperty.Register("LineColor", typeof(Color), typeof(ZValue),
            new PropertyMetadata(Definitions.AppearanceSettings.IndicatorPale, LineColorChanged));

        /// <summary>
        /// Gets or sets the color of the Z-Value line.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the color of the Z-Value line.")]
        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }

        /// <summary>
        /// The new color restyles both the line and the value label, and the appearance update runs
        /// inside the same Begin_InternalChange call.
        /// </summary>
        private static void LineColorChanged(DependencyObject s, DependencyPropertyChangedEventArgs a)
        {
            ZValue zValue = (ZValue)s;

            if (zValue.m_lineSeries == null)
                return;

            zValue.Begin_InternalChange(() =>
            {
                ChartRoutines.UpdateLineAndPointStyle(zValue.m_lineSeries, zValue.LineWidth, (Color)a.NewValue);
                zValue.m_valueLabel.SetValueLabelStyle((Color)a.NewValue);
                zValue.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        #endregion LineColor

        #region LineWidth

        /// <summary>
        /// Dependency property for property LineWidth.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty =
            DependencyProperty.Register("LineWidth", typeof(double), typeof(ZValue),
            new PropertyMetadata(2.0, LineWidthChanged));

        /// <summary>
        /// Gets or sets the width of the Z-Value line.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the width of the Z-Value line.")]
        [System.ComponentModel.DefaultValue(2.0)]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }

        /// <summary>
        /// Restyles only the line, pairing the new width with the current LineColor; the value
        /// label is not touched.
        /// </summary>
        private static void LineWidthChanged(DependencyObject s, DependencyPropertyChangedEventArgs a)
        {
            ZValue zValue = (ZValue)s;

            if (zValue.m_lineSeries == null)
                return;

            zValue.Begin_InternalChange(() =>
            {
                ChartRoutines.UpdateLineAndPointStyle(zValue.m_lineSeries, (double)a.NewValue, zValue.LineColor);
                zValue.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        #endregion LineWidth

        #region LimitYToStackSegment

        /// <summary>
        /// Dependency property for property LimitYToStackSegment.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty =
            DependencyProperty.Register("LimitYToStackSegment", typeof(bool), typeof(ZValue),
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
        /// Turning clipping on also hides the value label, and turning it off shows it again, so
        /// the two always match.
        /// </summary>
        private static void LimitYToStackSegmentChanged(DependencyObject s, DependencyPropertyChangedEventArgs a)
        {
            ZValue zValue = (ZValue)s;

            if (zValue.m_lineSeries == null)
                return;

            zValue.Begin_InternalChange(() =>
            {
                zValue.m_lineSeries.LimitYToStackSegment = (bool)a.NewValue;
                zValue.m_valueLabel.SetHidden((bool)a.NewValue);

                zValue.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        #endregion LimitYToStackSegment        

        /// <summary>
        /// Creates the line on m_indicatorX and the segment's Y axis, registers it with the owner
        /// view and applies the current width, color and clipping. It gives the axis a starting
        /// range of 0 to 100 and the indicator title. It then adds the value label to the chart's
        /// volumeGridLines and sets IsInitialized. Property values stored while the series was null
        /// take effect here.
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

            m_valueLabel = new ValueLabelLine(OwnerChart, m_indicatorX, yAxisSeg);
            m_valueLabel.SetValueLabelStyle(LineColor);
            m_valueLabel.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(m_valueLabel);
            IsInitialized = true;
        }

        internal override void CompleteWithChart(TradingChart tradingChart)
        {
            base.CompleteWithChart(tradingChart);

            // Has to be set before CreateSeries, which hands it to both the series and value label
            // constructors.
            m_indicatorX = OwnerChart.xAxisMain;

            CreateSeries();
        }

        internal override void OnRemove()
        {
            // Removes the series from the view before disposing of it, then closes the label and
            // lets the base class finish.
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
            // Used to line values up with bars; it is 0 until Calculate returns a non-null result.
            return m_firstCalculatedBarIndex;
        }

        /// <summary>
        /// Gets values of this indicator. Returns a two dimensional array where the first index is the series index (this indicator contains a single series) 
        /// and the second index is the index of the bar.
        /// </summary>
        /// <returns>Values of this indicator.</returns>
        public override double[][] GetIndicatorValues()
        {
            // Reads back what is plotted, so element 0 belongs to bar GetFirstPointIndex plus
            // indicatorOffset, not bar 0.
            return new double[][] { m_lineSeries.GetYValues() };
        }

        internal double[] Calculate(double[] doubles)
        {
            // Measured on the array passed in, before any substitution below, and later used to
            // find the first calculated bar.
            int doublesLength = doubles.Length;
            // Cleared so that once no source indicator is set, no earlier source's shift is
            // carried over.
            indicatorOffset = 0;

            // A source indicator takes precedence over an OHLC field; with neither, the passed
            // array is used as it is.
            if (_source != null)
            {
                double[][] values = _source.GetIndicatorValues();
                // An invalid series index falls back to the first series and is kept; a source
                // with one series and index 2 gives 2 + 1 > 1, so it becomes 0.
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

            double[] result = TechnicalAnalysisRoutines.CalculateZValue(doubles, PeriodCount, MovingAverageType);
            if (result != null)
                m_firstCalculatedBarIndex = doublesLength - result.Length;
            else
                m_firstCalculatedBarIndex = 0;

            return result;
        }

        internal void ShowData(double[] indexes, double[] result)
        {
            // Clearing comes first so no stale points remain when result or indexes is null.
            m_lineSeries.Clear();
            if (indexes != null && result != null)
            {
                double[] yIndexes = new double[result.Length];
                for (int i = 0; i < result.Length; i++)
                {
                    // Takes each point's X past the warm-up bars and the source's shift. For
                    // example, a start index of 19 gives indexes[19].
                    yIndexes[i] = indexes[i + m_firstCalculatedBarIndex + indicatorOffset];
                }
                m_lineSeries.AddPoints(yIndexes, result, false);
                // The value label always shows the most recent value, the last one in result.
                m_valueLabel.SetValue(result[result.Length - 1]);
            }
            else
            {
                // Without data, Double.MaxValue is given to the label in place of a computed
                // value.
                m_valueLabel.SetValue(Double.MaxValue);
            }

            // Runs only after the new points are in the series, so indicators that pull
            // GetIndicatorValues on this signal see current data.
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

/*
 * Plots a Pretty Good Oscillator line in its own chart segment, with a value-label marker showing
 * the latest value. Settings are WPF dependency properties. Their change callbacks do nothing
 * until the series exists; after that they either request a data update or restyle the series and
 * marker inside Begin_InternalChange. CompleteWithChart must run first, because it supplies the
 * main X axis and builds the series, marker and segment Y axis. Calculate picks the input series,
 * runs the oscillator routine and records how many leading bars lack a result, and AddDataPoints
 * then uses that count to place each value at its bar.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Markers;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    public class PrettyGoodOscillator : SegmentIndicator
    {
        /// <summary>
        /// Both period counts default to 14; their callbacks raise any value below 1 to 1 before
        /// asking for new data.
        /// </summary>
        public static readonly DependencyProperty PeriodCountMAProperty = DependencyProperty.Register(
            "PeriodCountMA", typeof(int), typeof(PrettyGoodOscillator),
            new PropertyMetadata(14, new PropertyChangedCallback(PeriodCountMAPropertyChanged)));
        public static readonly DependencyProperty PeriodCountATRProperty = DependencyProperty.Register(
            "PeriodCountATR", typeof(int), typeof(PrettyGoodOscillator),
            new PropertyMetadata(14, new PropertyChangedCallback(PeriodCountATRPropertyChanged)));
        /// <summary>
        /// The close-based average defaults to simple and the true-range average to exponential;
        /// either change triggers a data update, not just a redraw.
        /// </summary>
        public static readonly DependencyProperty MovingAverageMAProperty = DependencyProperty.Register(
            "MovingAverageMA", typeof(MovingAverageType), typeof(PrettyGoodOscillator),
            new PropertyMetadata(MovingAverageType.SimpleMovingAverage, new PropertyChangedCallback(MovingAverageMAPropertyChanged)));
        public static readonly DependencyProperty MovingAverageATRProperty = DependencyProperty.Register(
            "MovingAverageATR", typeof(MovingAverageType), typeof(PrettyGoodOscillator),
            new PropertyMetadata(MovingAverageType.ExponentialMovingAverage, new PropertyChangedCallback(MovingAverageATRPropertyChanged)));
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register(
            "LineColor", typeof(Color), typeof(PrettyGoodOscillator),
            new PropertyMetadata(Definitions.AppearanceSettings.IndicatorOrange, new PropertyChangedCallback(LineColorPropertyChanged)));
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register(
            "LineWidth", typeof(double), typeof(PrettyGoodOscillator),
            new PropertyMetadata(2.0, new PropertyChangedCallback(LineWidthPropertyChanged)));
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register(
            "LimitYToStackSegment", typeof(bool), typeof(PrettyGoodOscillator),
            new PropertyMetadata(true, new PropertyChangedCallback(LimitYToStackSegmentPropertyChanged)));

        /// <summary>
        /// Created only in AfterConstructor and null until then; every property callback tests
        /// m_pglsPGO for null to skip work before the chart is attached.
        /// </summary>
        internal PointLineSeries m_pglsPGO;
        internal AxisX m_axX;
        internal ValueLabelLine m_mrkValue;

        /// <summary>
        /// Number of leading input bars with no oscillator value. Calculate sets it, and
        /// AddDataPoints and GetFirstPointIndex read it, so Calculate must run before points are
        /// added.
        /// </summary>
        internal int m_iBarOffset;
        private const string m_sTitle = "PGO";
        private const MovingAverageType m_maDefaultMovingAverageMA = MovingAverageType.SimpleMovingAverage;
        private const MovingAverageType m_maDefaultMovingAverageATR = MovingAverageType.ExponentialMovingAverage;

        [Description("The number of time periods used to calculate the moving averages."),
        DefaultValue(typeof(int), "14")]
        public int PeriodCountMA
        {
            get { return (int)GetValue(PeriodCountMAProperty); }
            set { SetValue(PeriodCountMAProperty, value); }
        }

        [Description("The number of time periods used to calculate the Average True Range."),
        DefaultValue(typeof(int), "14")]
        public int PeriodCountATR
        {
            get { return (int)GetValue(PeriodCountATRProperty); }
            set { SetValue(PeriodCountATRProperty, value); }
        }

        [Description("Gets or sets the type of the Close value based moving average."),
        DefaultValue(MovingAverageType.SimpleMovingAverage)]
        public MovingAverageType MovingAverageMA
        {
            get { return (MovingAverageType)GetValue(MovingAverageMAProperty); }
            set { SetValue(MovingAverageMAProperty, value); }
        }

        [Description("Gets or sets the type of the Average True Range based moving average."),
        DefaultValue(MovingAverageType.ExponentialMovingAverage)]
        public MovingAverageType MovingAverageATR
        {
            get { return (MovingAverageType)GetValue(MovingAverageATRProperty); }
            set { SetValue(MovingAverageATRProperty, value); }
        }

        [Description("Gets or sets the color of the Pretty Good Oscillator line.")]
        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }

        [Description("Gets or sets the width of the Pretty Good Oscillator line."),
        DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }

        [Description("Indicator is clipped outside the segment it belongs to."),
        DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }

        /// <summary>
        /// Assigning LineColor here fires its callback, which returns at once because the series
        /// does not exist yet.
        /// </summary>
        public PrettyGoodOscillator()
            : base(null, null)
        {
            Title = "Pretty Good Oscillator";
            LineColor = Definitions.AppearanceSettings.IndicatorOrange;
        }

        private void AfterConstructor()
        {
            // The series shares the chart's main X axis with the price data and draws on this
            // segment's Y axis; Tag = this links the series back to its indicator.
            m_pglsPGO = new PointLineSeries(OwnerView, m_axX, yAxisSeg);
            m_pglsPGO.LineStyle.Width = LineWidth;
            m_pglsPGO.Title.Text = Title;
            m_pglsPGO.Tag = this;
            OwnerView.PointLineSeries.Add(m_pglsPGO);
            m_pglsPGO.LimitYToStackSegment = LimitYToStackSegment;

            ChartRoutines.UpdateLineAndPointStyle(m_pglsPGO, LineWidth, LineColor);
            // The segment's Y axis is given a fixed range of 0 to 100 rather than following the
            // data.
            yAxisSeg.SetRange(0, 100);
            yAxisSeg.Title.Text = Title;

            m_mrkValue = new ValueLabelLine(OwnerChart, m_axX, yAxisSeg);
            m_mrkValue.SetValueLabelStyle(LineColor);
            // The marker is hidden while the line is clipped to its segment, and it is shown once
            // clipping is off.
            m_mrkValue.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(m_mrkValue);

            // Set only after the series, axis and marker all exist.
            IsInitialized = true;
        }

        internal override void CompleteWithChart(TradingChart chart)
        {
            base.CompleteWithChart(chart);
            // m_axX must be assigned before AfterConstructor, which passes it to both the series
            // and the marker.
            m_axX = OwnerChart.xAxisMain;
            AfterConstructor();
        }

        internal override void OnRemove()
        {
            // Undoes AfterConstructor. It dereferences the series and marker without null checks,
            // so CompleteWithChart must have run first.
            OwnerView.PointLineSeries.Remove(m_pglsPGO);
            m_pglsPGO.Dispose();
            m_mrkValue.Close();
            base.OnRemove();
        }

        internal override String GetSeriesTitle(SeriesBaseXY seriesBaseXY)
        {
            return Title;
        }

        internal override int GetFirstPointIndex(SeriesBaseXY seriesBaseXY = null)
        {
            return m_iBarOffset;
        }

        public override Double[][] GetIndicatorValues()
        {
            // A single series holds the plotted Y values, and an indicator that uses this one as
            // its source reads this array.
            return new Double[][] { m_pglsPGO.GetYValues() };
        }

        internal Double[] Calculate(Double[] CloseValues, Double[] HighValues, Double[] LowValues)
        {
            Double[] dValues_ = CloseValues;
            // The length comes from CloseValues even when a source or OHLC field later replaces
            // dValues_, so the bar offset is measured against the close count.
            Int32 iDLength = dValues_.Length;
            indicatorOffset = 0;

            if (_source != null)
            {
                Double[][] dSource_ = _source.GetIndicatorValues();
                // An out-of-range series index is reset to 0 and keeps that value for later calls.
                if (_seriesIndex < 0 || (_seriesIndex + 1) > dSource_.Length)
                    _seriesIndex = 0;
                dValues_ = dSource_[_seriesIndex];
                // The source's own offset is inherited so that these values line up with the bars
                // the source values belong to.
                indicatorOffset = _source.indicatorOffset;
            }
            else if (_ohlcField != null)
            {
                OhlcData[] oData_ = OwnerChart.GetCurrentData();
                // If _ohlcField matches no case, dValues_ stays as the passed closes.
                switch (_ohlcField)
                {
                    case OhlcField.Open: dValues_ = OhlcDataRoutines.GetOpenValuesFromOhlcData(oData_); break;
                    case OhlcField.High: dValues_ = OhlcDataRoutines.GetHighValuesFromOhlcData(oData_); break;
                    case OhlcField.Low: dValues_ = OhlcDataRoutines.GetLowValuesFromOhlcData(oData_); break;
                    case OhlcField.Close: dValues_ = OhlcDataRoutines.GetCloseValuesFromOhlcData(oData_); break;
                    case OhlcField.Volume: dValues_ = OhlcDataRoutines.GetVolumeValuesFromOhlcData(oData_); break;
                    case OhlcField.OpenInterest: dValues_ = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(oData_); break;
                }
            }

            // Only the close-like input can be swapped; High and Low always come from the
            // parameters.
            Double[] dResults_ = TechnicalAnalysisRoutines.CalculatePrettyGoodOscillator(dValues_, HighValues, LowValues, 
                PeriodCountMA, PeriodCountATR, MovingAverageMA, MovingAverageATR);
            if (dResults_ != null)
            {
                // Example: 100 closes and 87 results give m_iBarOffset = 13, so the first value
                // belongs to bar 13.
                m_iBarOffset = iDLength - dResults_.Length;
            }
            else
            {
                // When there is no result, the offset falls back to 0 so later reads stay at the
                // start of the X values.
                m_iBarOffset = 0;
            }

            return dResults_;
        }

        /// <summary>
        /// XValues must be the offsets longer than YValues, because YValues.Length X
        /// values past the offsets are read. A non-null but empty YValues would fail when the last value is read for
        /// the marker.
        /// </summary>
        internal void AddDataPoints(Double[] XValues, Double[] YValues)
        {
            // Cleared first so that stale points vanish even when the new inputs are null.
            m_pglsPGO.Clear();

            if (XValues != null && YValues != null)
            {
                Double[] dXValues_ = new Double[YValues.Length];
                for (Int32 i = 0; i < YValues.Length; i++)
                {
                    // Takes each point's X past the dropped warm-up bars plus the source's
                    // offset. Example: value 0 with bar offset 13 and value offset 0 plots at bar 13.
                    dXValues_[i] = XValues[i + m_iBarOffset + indicatorOffset];
                }
                m_pglsPGO.AddPoints(dXValues_, YValues, false);
                m_mrkValue.SetValue(YValues[YValues.Length - 1]);
            }
            else
            {
                // With no data, Double.MaxValue is passed to the marker in place of a real value.
                m_mrkValue.SetValue(Double.MaxValue);
            }

            // Every indicator on the chart, this one included, is told that this indicator's data
            // changed, so any that read it through GetIndicatorValues can recalculate.
            foreach (Indicator indInd_ in OwnerChart.Indicators)
            {
                indInd_.SignalDataChange(this);
            }

            // The reset runs after all notifications have been sent.
            PerformReset();
        }

        internal override void SetValueLabelStyle(ValueLabelType ltLabelType)
        {
            m_mrkValue.ConfigValueLabelType(ltLabelType);
        }

        private static void PeriodCountMAPropertyChanged(DependencyObject depObject, DependencyPropertyChangedEventArgs e)
        {
            PrettyGoodOscillator indInd_ = (PrettyGoodOscillator)depObject;
            if (indInd_.m_pglsPGO == null)
                return;
            // Setting the property inside its own callback runs the callback again with 1, which
            // requests an update too. Example: assigning 0 leaves PeriodCountMA at 1 and requests
            // the data update twice.
            if ((Int32)e.NewValue < 1)
                indInd_.PeriodCountMA = 1;
            indInd_.Update(IndicatorUpdateFlags.Data);
        }

        private static void PeriodCountATRPropertyChanged(DependencyObject depObject, DependencyPropertyChangedEventArgs e)
        {
            PrettyGoodOscillator indInd_ = (PrettyGoodOscillator)depObject;
            if (indInd_.m_pglsPGO == null)
                return;
            // Same clamp as the MA period: values below 1 become 1 and re-enter this callback.
            if ((Int32)e.NewValue < 1)
                indInd_.PeriodCountATR = 1;
            indInd_.Update(IndicatorUpdateFlags.Data);
        }

        private static void MovingAverageMAPropertyChanged(DependencyObject depObject, DependencyPropertyChangedEventArgs e)
        {
            PrettyGoodOscillator indInd_ = (PrettyGoodOscillator)depObject;
            if (indInd_.m_pglsPGO == null)
                return;
            indInd_.Update(IndicatorUpdateFlags.Data);
        }

        private static void MovingAverageATRPropertyChanged(DependencyObject depObject, DependencyPropertyChangedEventArgs e)
        {
            PrettyGoodOscillator indInd_ = (PrettyGoodOscillator)depObject;
            if (indInd_.m_pglsPGO == null)
                return;
            indInd_.Update(IndicatorUpdateFlags.Data);
        }

        private static void LineColorPropertyChanged(DependencyObject depObject, DependencyPropertyChangedEventArgs e)
        {
            PrettyGoodOscillator indInd_ = (PrettyGoodOscillator)depObject;
            if (indInd_.m_pglsPGO == null)
                return;
            // Colour changes restyle the line and the marker and request only an appearance
            // update; the data is not recalculated.
            indInd_.Begin_InternalChange(() =>
            {
                ChartRoutines.UpdateLineAndPointStyle(indInd_.m_pglsPGO, indInd_.LineWidth, (Color)e.NewValue);
                indInd_.m_mrkValue.SetValueLabelStyle((Color)e.NewValue);
                indInd_.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        private static void LineWidthPropertyChanged(DependencyObject depObject, DependencyPropertyChangedEventArgs e)
        {
            PrettyGoodOscillator indInd_ = (PrettyGoodOscillator)depObject;
            if (indInd_.m_pglsPGO == null)
                return;
            indInd_.Begin_InternalChange(() =>
            {
                // The width comes from the event and the colour is the current one, so only the
                // width changes.
                ChartRoutines.UpdateLineAndPointStyle(indInd_.m_pglsPGO, (Double)e.NewValue, indInd_.LineColor);
                indInd_.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        private static void LimitYToStackSegmentPropertyChanged(DependencyObject depObject, DependencyPropertyChangedEventArgs e)
        {
            PrettyGoodOscillator indInd_ = (PrettyGoodOscillator)depObject;
            if (indInd_.m_pglsPGO == null)
                return;
            indInd_.Begin_InternalChange(() =>
            {
                // Clipping and marker visibility are switched together, so the marker shows only
                // while the line is unclipped.
                indInd_.m_pglsPGO.LimitYToStackSegment = (Boolean)e.NewValue;
                indInd_.m_mrkValue.SetHidden((Boolean)e.NewValue);
                indInd_.Update(IndicatorUpdateFlags.Appearance);
            });
        }
    }
}

/*
 * Plots a Price Volume Trend line in its own chart segment, with a value-label marker showing the
 * latest value. It follows the same lifecycle as the other segment indicators: CompleteWithChart
 * supplies the main X axis and builds the series, marker and Y axis, and property callbacks do
 * nothing until the series exists. The segment's Y axis has automatic label formatting turned off;
 * on each range change a handler applies the format from ChartRoutines.GetKMBLabelTextForAxisY.
 * Calculate picks the input series, runs the trend routine with the given volumes and records the
 * missing leading bars, and AddDataPoints shifts the X values by that count.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;
using ElvaRo.WPF.Charting.Markers;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    public class PriceVolumeTrend : SegmentIndicator
    {
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register(
            "LineColor", typeof(Color), typeof(PriceVolumeTrend),
            new PropertyMetadata(Definitions.AppearanceSettings.IndicatorCyan, new PropertyChangedCallback(LineColorPropertyChanged)));
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register(
            "LineWidth", typeof(double), typeof(PriceVolumeTrend),
            new PropertyMetadata(2.0, new PropertyChangedCallback(LineWidthPropertyChanged)));
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register(
            "LimitYToStackSegment", typeof(bool), typeof(PriceVolumeTrend),
            new PropertyMetadata(true, new PropertyChangedCallback(LimitYToStackSegmentPropertyChanged)));

        /// <summary>
        /// Created in AfterConstructor and null until then, which is what the callbacks and
        /// OnRemove test for.
        /// </summary>
        internal PointLineSeries m_pglsPVT;
        internal AxisX m_axX;
        internal ValueLabelLine m_mrkValue;

        /// <summary>
        /// Leading input bars with no trend value; Calculate sets it and AddDataPoints and
        /// GetFirstPointIndex read it.
        /// </summary>
        internal int m_iBarOffset;
        private const string m_sTitle = "PVT";

        [Description("Gets or sets the color of the Price Volume Trend line.")]
        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }

        [Description("Gets or sets the width of the Price Volume Trend line."),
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

        public PriceVolumeTrend()
            : base(null, null)
        {
            // Assigning LineColor here reaches a callback that returns early, because the series
            // is not built yet.
            Title = "Price Volume Trend";
            LineColor = Definitions.AppearanceSettings.IndicatorCyan;
        }

        private void AfterConstructor()
        {           
            m_pglsPVT = new PointLineSeries(OwnerView, m_axX, yAxisSeg);
            m_pglsPVT.LineStyle.Width = LineWidth;
            m_pglsPVT.Title.Text = Title;
            m_pglsPVT.Tag = this;
            OwnerView.PointLineSeries.Add(m_pglsPVT);
            m_pglsPVT.LimitYToStackSegment = LimitYToStackSegment;

            ChartRoutines.UpdateLineAndPointStyle(m_pglsPVT, LineWidth, LineColor);
            yAxisSeg.Title.Text = Title;
            // Automatic label formatting is off so that the format set by the RangeChanged handler
            // is the one used; OnRemove removes that handler again.
            yAxisSeg.AutoFormatLabels = false;
            yAxisSeg.RangeChanged += m_genericAxisY_RangeChanged;

            m_mrkValue = new ValueLabelLine(OwnerChart, m_axX, yAxisSeg);
            m_mrkValue.SetValueLabelStyle(LineColor);
            // The marker is hidden while the line is clipped to its segment.
            m_mrkValue.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(m_mrkValue);

            IsInitialized = true;
        }

        internal override void CompleteWithChart(TradingChart chart)
        {
            base.CompleteWithChart(chart);
            m_axX = OwnerChart.xAxisMain;
            AfterConstructor();
        }

        internal override void OnRemove()
        {
            // Unsubscribing first stops a removed indicator from reformatting the axis. The series
            // is null-checked but the marker is closed without a check.
            yAxisSeg.RangeChanged -= m_genericAxisY_RangeChanged;
            if (m_pglsPVT != null)
            {
                OwnerView.PointLineSeries.Remove(m_pglsPVT);
                m_pglsPVT.Dispose();
            }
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
            return new Double[][] { m_pglsPVT.GetYValues() };
        }

        private void m_genericAxisY_RangeChanged(Object sender, RangeChangedEventArgs e)
        {
            // The format is derived from the axis's current range each time the range changes.
            String sFormat_ = ChartRoutines.GetKMBLabelTextForAxisY(e.Axis);
            // The format is written and the render cancelled only when the computed format differs
            // from the current one; a matching format leaves the axis untouched.
            if (e.Axis.GetLabelsFormat() != sFormat_)
            {
                e.CancelRendering = true;
                e.Axis.LabelsNumberFormat = sFormat_;
            }
        }

        internal Double[] Calculate(Double[] CloseValues, Double[] VolumeValues)
        {
            Double[] dValues_ = CloseValues;
            // The length is taken from CloseValues even if a source or OHLC field replaces
            // dValues_.
            Int32 iDLength = dValues_.Length;
            indicatorOffset = 0;


            if (_source != null)
            {
                Double[][] dSource_ = _source.GetIndicatorValues();
                // An out-of-range series index is reset to 0 and kept.
                if (_seriesIndex < 0 || (_seriesIndex + 1) > dSource_.Length)
                    _seriesIndex = 0;
                dValues_ = dSource_[_seriesIndex];
                // The source's offset is carried over so that values align with the source's bars.
                indicatorOffset = _source.indicatorOffset;
            }
            else if (_ohlcField != null)
            {
                OhlcData[] oData_ = OwnerChart.GetCurrentData();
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

            // Only the price input is swappable; volumes always come from the VolumeValues
            // parameter.
            Double[] dResults_ = TechnicalAnalysisRoutines.CalculatePriceVolumeTrend(dValues_, VolumeValues);
            if (dResults_ != null)
            {
                // Example: 50 closes and 49 results give m_iBarOffset = 1.
                m_iBarOffset = iDLength - dResults_.Length;
            }
            else
            {
                m_iBarOffset = 0;
            }

            return dResults_;
        }

        internal void AddDataPoints(Double[] XValues, Double[] YValues)
        {
            // Cleared first so that null inputs leave an empty line instead of old points.
            m_pglsPVT.Clear();

            if (XValues != null && YValues != null)
            {
                Double[] dXValues_ = new Double[YValues.Length];
                for (Int32 i = 0; i < YValues.Length; i++)
                {
                    // The offsets are added to each X value, and XValues is read only at indices 0
                    // to YValues.Length - 1. Example: X 5.0 with bar offset 1 and value offset 0
                    // plots at 6.0.
                    dXValues_[i] = XValues[i] + m_iBarOffset + indicatorOffset;
                }
                m_pglsPVT.AddPoints(dXValues_, YValues, false);
                // Requires a non-empty YValues when it is non-null, because the last element is
                // read for the marker.
                m_mrkValue.SetValue(YValues[YValues.Length - 1]);
            }
            else
            {
                // With no data, Double.MaxValue is given to the marker.
                m_mrkValue.SetValue(Double.MaxValue);
            }

            // Each chart indicator, this one included, is told that this output changed so that
            // dependents can recalculate before the reset.
            foreach (Indicator indInd_ in OwnerChart.Indicators)
            {
                indInd_.SignalDataChange(this);
            }

            PerformReset();
        }

        internal override void SetValueLabelStyle(ValueLabelType ltLabelType)
        {
            m_mrkValue.ConfigValueLabelType(ltLabelType);
        }

        private static void LineColorPropertyChanged(DependencyObject depObject, DependencyPropertyChangedEventArgs e)
        {
            PriceVolumeTrend indInd_ = (PriceVolumeTrend)depObject;
            if (indInd_.m_pglsPVT == null)
                return;
            // Restyles the line and the marker with the new colour and requests only an appearance
            // update.
            indInd_.Begin_InternalChange(() =>
            {
                ChartRoutines.UpdateLineAndPointStyle(indInd_.m_pglsPVT, indInd_.LineWidth, (Color)e.NewValue);
                indInd_.m_mrkValue.SetValueLabelStyle((Color)e.NewValue);
                indInd_.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        private static void LineWidthPropertyChanged(DependencyObject depObject, DependencyPropertyChangedEventArgs e)
        {
            PriceVolumeTrend indInd_ = (PriceVolumeTrend)depObject;
            if (indInd_.m_pglsPVT == null)
                return;
            indInd_.Begin_InternalChange(() =>
            {
                ChartRoutines.UpdateLineAndPointStyle(indInd_.m_pglsPVT, (Double)e.NewValue, indInd_.LineColor);
                indInd_.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        private static void LimitYToStackSegmentPropertyChanged(DependencyObject depObject, DependencyPropertyChangedEventArgs e)
        {
            PriceVolumeTrend indInd_ = (PriceVolumeTrend)depObject;
            if (indInd_.m_pglsPVT == null)
                return;
            indInd_.Begin_InternalChange(() =>
            {
                // Clipping and marker visibility switch together; the marker shows only when the
                // line is unclipped.
                indInd_.m_pglsPVT.LimitYToStackSegment = (Boolean)e.NewValue;
                indInd_.m_mrkValue.SetHidden((Boolean)e.NewValue);
                indInd_.Update(IndicatorUpdateFlags.Appearance);
            });
        }
    }
}

/*
 * Runs a positive volume index calculation, which takes a price array and a volume array, and
 * shows it as a chart indicator in its own stacked Y segment. After the indicator is attached,
 * CompleteWithChart takes the chart's main X axis. InternalDraw builds a point-line series and a
 * value-label line on that axis and the segment axis. Unlike PerformanceIndex, it leaves the
 * segment's Y axis range unset. PositiveVolumeIndex_Calculate may replace the price input with
 * another indicator's output or an OHLC field, but always uses the caller's volume array. It
 * records how many leading bars the result lacks, and RefreshIndicatorSeries plots the values
 * shifted by that count. Property callbacks restyle the drawing only once the series exists.
 */
using System;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// The indicator represents cumulative volume index that concentrates on up-trading. 
    /// http://www.oanda.com/lang/ns/dictionary/p#p_volume_index
    /// </summary>
    public class PositiveVolumeIndex : SegmentIndicator
    {
        /// <summary>
        /// Holds the plotted values. It is null until InternalDraw runs, and OnRemove and the
        /// property callbacks check for that.
        /// </summary>
        internal PointLineSeries _pointLineSeries;
        internal AxisX _axisX;
        /// <summary>
        /// Label line showing the latest value, added to the chart's volume grid lines.
        /// </summary>
        internal ValueLabelLine _indicatorSegment;
        /// <summary>
        /// Input bars before the first computed value. For example, 100 prices and 99 results give
        /// 1. It is used for X shifting and returned by GetFirstPointIndex.
        /// </summary>
        internal int _indicatorsStartIndex;
        private const string PVI = "PVI";

        /// <summary>
        /// Construct Positive Volume Index indicator.
        /// </summary>
        public PositiveVolumeIndex()
            : base(null, null)
        {
            Title = PVI;
            // The change callback for this assignment finds no series and returns. InternalDraw
            // applies the stored color later.
            LineColor = Definitions.AppearanceSettings.UpperLine;
        }

        private void InternalDraw()
        {
            // Width, color and clipping are read from the current property values, so settings
            // made before attachment take effect here.
            _pointLineSeries = new PointLineSeries(OwnerView, _axisX, yAxisSeg)
            {
                LineStyle = { Width = LineWidth },
                Title = { Text = Title },
                Tag = this
            };
            OwnerView.PointLineSeries.Add(_pointLineSeries);
            _pointLineSeries.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(_pointLineSeries, LineWidth, LineColor);
            
            // No Y range is set here, so the segment axis keeps whatever range it has.
            yAxisSeg.Title.Text = Title;
            _indicatorSegment = new ValueLabelLine(OwnerChart, _axisX, yAxisSeg);
            _indicatorSegment.SetValueLabelStyle(LineColor);
            // The label is hidden while the series is clipped to its segment.
            _indicatorSegment.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(_indicatorSegment);
            IsInitialized = true;
        }

        internal override void CompleteWithChart(TradingChart chart)
        {
            // The base call runs first, then _axisX is assigned, because InternalDraw builds both
            // the series and the label line on it.
            base.CompleteWithChart(chart);
            _axisX = OwnerChart.xAxisMain;
            InternalDraw();
        }

        internal override void OnRemove()
        {
            // The series is removed and disposed only if InternalDraw created it. The label line
            // is closed in either case.
            if (_pointLineSeries != null)
            {
                OwnerView.PointLineSeries.Remove(_pointLineSeries);
                _pointLineSeries.Dispose();
            }
            _indicatorSegment.Close();
            base.OnRemove();
        }

        internal override string GetSeriesTitle(SeriesBaseXY concreteSeries)
        {
            return Title;
        }

        internal override int GetFirstPointIndex(SeriesBaseXY concreteSeries = null)
        {
            return _indicatorsStartIndex;
        }

        /// <summary>
        /// Gets the Positive Volume Index indicator values.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            // Returns the Y values currently plotted, as set by the last RefreshIndicatorSeries
            // call. Chained indicators read this.
            return new[] { _pointLineSeries.GetYValues() };
        }

        /// <summary>
        /// Only the price input can be swapped below. concreteVolumeData is passed to the
        /// calculation exactly as the caller supplied it.
        /// </summary>
        internal double[] PositiveVolumeIndex_Calculate(double[] concreteData, double[] concreteVolumeData)
        {
            // Taken from the caller's price array before any replacement. The start index is
            // measured against this length.
            var length = concreteData.Length;
            indicatorOffset = 0;
            if (_source != null)
            {
                var sourceValues = _source.GetIndicatorValues();

                // An out-of-range series index falls back to the first output array. For example,
                // index 3 on a one-array source becomes 0.
                if (_seriesIndex < 0 || _seriesIndex + 1 > sourceValues.Length)
                {
                    _seriesIndex = 0;
                }

                concreteData = sourceValues[_seriesIndex];
                // Takes over the source's offset so this line starts at the same bar the source's
                // own values were placed at. Without a source the offset stays 0.
                indicatorOffset = _source.indicatorOffset;
            }
            else
            {
                // With neither a source nor an OHLC field, the price array passed in is used
                // unchanged.
                if (_ohlcField.HasValue)
                {
                    var ohlcData = OwnerChart.GetCurrentData();
                    switch (_ohlcField.Value)
                    {
                        case OhlcField.Open:
                            concreteData = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcData);
                            break;
                        case OhlcField.High:
                            concreteData = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                            break;
                        case OhlcField.Low:
                            concreteData = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                            break;
                        case OhlcField.Close:
                            concreteData = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcData);
                            break;
                        case OhlcField.Volume:
                            concreteData = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData);
                            break;
                        case OhlcField.OpenInterest:
                            concreteData = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcData);
                            break;
                    }
                }
            }

            var indicatorValues = TechnicalAnalysisRoutines.CalculatePositiveVolumeIndex(concreteData, concreteVolumeData);

            if (indicatorValues != null)
            {
                // A shorter result is aligned to the end of the input. For example, 30 inputs and
                // 29 values give a start index of 1.
                _indicatorsStartIndex = length - indicatorValues.Length;
            }
            else
            {
                // A null result gives no shift and is passed back to the caller as null.
                _indicatorsStartIndex = 0;
            }
            return indicatorValues;
        }

        internal void RefreshIndicatorSeries(double[] xData, double[] yData)
        {
            // Each call rebuilds the line from scratch. Null input leaves it empty.
            _pointLineSeries.Clear();
            if (xData != null && yData != null)
            {
                var newYData = new double[yData.Length];
                for (int i = 0; i < yData.Length; i++)
                {
                    // The X position is xData[i] plus the start index plus the offset. For
                    // example, 5 + 1 + 0 gives 6. xData must be at least as long as yData.
                    newYData[i] = xData[i] + _indicatorsStartIndex + indicatorOffset;
                }
                _pointLineSeries.AddPoints(newYData, yData, false);
                // The label shows the last value of the new data.
                _indicatorSegment.SetValue(yData[yData.Length - 1]);
            }
            else
            {
                // Without data, the label receives double.MaxValue in place of a last value.
                _indicatorSegment.SetValue(double.MaxValue);
            }
            // Every indicator on the chart is signalled with this one as the sender before the
            // reset runs.
            foreach (var item in OwnerChart.Indicators)
            {
                item.SignalDataChange(this);
            }
            PerformReset();
        }

        internal override void SetValueLabelStyle(ValueLabelType type)
        {
            _indicatorSegment.ConfigValueLabelType(type);
        }

        /// <summary>
        /// Gets or sets the color of the Positive Volume Index line.
        /// </summary>
        [Description("Gets or sets the color of the Positive Volume Index line.")]
        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }
        /// <summary>
        /// Dependency Property.
        /// </summary>
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register(
          "LineColor", typeof(Color), typeof(PositiveVolumeIndex), new PropertyMetadata(Definitions.AppearanceSettings.UpperLine,
            new PropertyChangedCallback(OnLineColorPropertyChange)));

        private static void OnLineColorPropertyChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var concreteIndicator = (PositiveVolumeIndex)d;
            if (concreteIndicator._pointLineSeries == null)
            {
                return;
            }
            concreteIndicator.Begin_InternalChange(() =>
            {
                // Recolors both the series and the label with the new value, keeping the current
                // width. Both run inside Begin_InternalChange, followed by an appearance-only
                // update.
                ChartRoutines.UpdateLineAndPointStyle(concreteIndicator._pointLineSeries, concreteIndicator.LineWidth, (Color)e.NewValue);
                concreteIndicator._indicatorSegment.SetValueLabelStyle((Color)e.NewValue);
                concreteIndicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// Gets or sets the width of the Positive Volume Index line.
        /// </summary>
        [Description("Gets or sets the width of the Positive Volume Index line.")]
        [DefaultValue(2.0)]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }
        /// <summary>
        /// Dependency Property.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register(
          "LineWidth", typeof(double), typeof(PositiveVolumeIndex), new PropertyMetadata((double)2,
            new PropertyChangedCallback(OnLineWidthPropertyChange)));

        private static void OnLineWidthPropertyChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var concreteIndicator = (PositiveVolumeIndex)d;
            if (concreteIndicator._pointLineSeries == null)
            {
                return;
            }
            concreteIndicator.Begin_InternalChange(() =>
            {
                // Only the series line changes width. The label line has no width setting, and the
                // color comes from the current property.
                ChartRoutines.UpdateLineAndPointStyle(concreteIndicator._pointLineSeries, (double)e.NewValue, concreteIndicator.LineColor);
                concreteIndicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// Gets or sets the LimitYToStackSegmentProperty of the PositiveVolumeIndex indicator.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }
        /// <summary>
        /// Dependency Property
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register(
          "LimitYToStackSegment", typeof(bool), typeof(PositiveVolumeIndex), new PropertyMetadata(true,
              new PropertyChangedCallback(OnLimitYToStackSegmentPropertyChange)));

        private static void OnLimitYToStackSegmentPropertyChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var concreteIndicator = (PositiveVolumeIndex)d;
            if (concreteIndicator._pointLineSeries == null)
            {
                return;
            }
            concreteIndicator.Begin_InternalChange(() =>
            {
                // Switches clipping and the label's hidden state together, so the label is visible
                // only while clipping is off.
                concreteIndicator._pointLineSeries.LimitYToStackSegment = (bool)e.NewValue;
                concreteIndicator._indicatorSegment.SetHidden((bool)e.NewValue);
                concreteIndicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }
    }
}

/*
 * Runs a performance index calculation and shows it as a chart indicator in its own stacked Y
 * segment. After the indicator is attached, CompleteWithChart takes the chart's main X axis.
 * InternalDraw then builds a point-line series and a value-label line on that axis and on the
 * segment axis. PerformanceIndex_Calculate chooses its input from one of three places: another
 * indicator's output, an OHLC field of the chart's current data, or the array passed in. It runs
 * TechnicalAnalysisRoutines.CalculatePerformanceIndex on that input and records how many leading
 * bars the result lacks. RefreshIndicatorSeries plots the values shifted by that count, then
 * notifies every indicator on the chart. The dependency-property callbacks restyle the drawing
 * only once the series exists.
 */
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// The indicator shows in essence cumulative index of daily changes for each traded issue.
    /// https://www.metastock.com/customer/resources/taaz/?c=187
    /// </summary>
    public class PerformanceIndex : SegmentIndicator
    {
        /// <summary>
        /// Holds the plotted values. It stays null until InternalDraw runs, and every property
        /// callback checks for that before touching it.
        /// </summary>
        internal PointLineSeries _pointLineSeries;
        internal AxisX _axisX;
        /// <summary>
        /// Label line that shows the latest value against the segment axis. InternalDraw adds it to
        /// the chart's volume grid lines.
        /// </summary>
        internal ValueLabelLine _indicatorSegment;
        /// <summary>
        /// Number of input bars that come before the first computed value. For example, 100 inputs
        /// and 99 results give 1. It shifts X positions in RefreshIndicatorSeries and is returned
        /// by GetFirstPointIndex.
        /// </summary>
        internal int _indicatorsStartIndex;
        private const string PFI = "PFI";

        /// <summary>
        /// Construct Performance Index indicator.
        /// </summary>
        public PerformanceIndex()
            : base(null, null)
        {
            Title = PFI;
            // Setting the color here fires OnLineColorPropertyChange, which returns at once
            // because no series exists yet. InternalDraw reads the stored color later.
            LineColor = Definitions.AppearanceSettings.IndicatorSignalLight;
        }

        private void InternalDraw()
        {
            // Width, color and clipping come from the current property values, so settings made
            // before the indicator is attached take effect here.
            _pointLineSeries = new PointLineSeries(OwnerView, _axisX, yAxisSeg)
            {
                LineStyle = { Width = LineWidth },
                Title = { Text = Title },
                Tag = this
            };
            OwnerView.PointLineSeries.Add(_pointLineSeries);
            _pointLineSeries.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(_pointLineSeries, LineWidth, LineColor);
            
            // The segment's Y axis is fixed at 0 to 100 for this indicator rather than fitted to
            // the data.
            yAxisSeg.SetRange(0.0, 100.0);
            yAxisSeg.Title.Text = Title;
            _indicatorSegment = new ValueLabelLine(OwnerChart, _axisX, yAxisSeg);
            _indicatorSegment.SetValueLabelStyle(LineColor);
            // The label is hidden while the series is clipped to its segment and shown when
            // clipping is off. OnLimitYToStackSegmentPropertyChange keeps this pairing.
            _indicatorSegment.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(_indicatorSegment);
            IsInitialized = true;
        }

        internal override void CompleteWithChart(TradingChart chart)
        {
            // The base call runs first. _axisX must be assigned before InternalDraw, because the
            // series and the label line are both built on it.
            base.CompleteWithChart(chart);
            _axisX = OwnerChart.xAxisMain;
            InternalDraw();
        }

        internal override void OnRemove()
        {
            // Detaches the series from the view before disposing it, then closes the label line,
            // and lets the base class finish last.
            OwnerView.PointLineSeries.Remove(_pointLineSeries);
            _pointLineSeries.Dispose();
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
        /// Gets the Performance Index indicator values.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            // Returns the Y values currently plotted, so they reflect the last
            // RefreshIndicatorSeries call. Indicators that use this one as their source read its
            // output here.
            return new[] { _pointLineSeries.GetYValues() };
        }

        internal double[] PerformanceIndex_Calculate(double[] concreteData)
        {
            // The length of the caller's array is captured before any replacement below. The start
            // index is therefore measured against that length, not against the data actually used.
            var length = concreteData.Length;
            // The offset is reset on every run and only inherited when this indicator is chained
            // to another one.
            indicatorOffset = 0;
            if (_source != null)
            {
                var sourceValues = _source.GetIndicatorValues();

                // An out-of-range series index falls back to the source's first output array. For
                // example, index 2 on a source with two arrays becomes 0.
                if (_seriesIndex < 0 || _seriesIndex + 1 > sourceValues.Length)
                {
                    _seriesIndex = 0;
                }

                concreteData = sourceValues[_seriesIndex];
                // Takes over the source's offset so this line starts at the same bar the source's
                // own values were placed at.
                indicatorOffset = _source.indicatorOffset;
            }
            else
            {
                // With neither a source nor an OHLC field set, the array passed in is used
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

            var indicatorValues = TechnicalAnalysisRoutines.CalculatePerformanceIndex(concreteData);

            if (indicatorValues != null)
            {
                // A result shorter than the input is aligned to its end. For example, 50 inputs
                // and 48 values give a start index of 2.
                _indicatorsStartIndex = length - indicatorValues.Length;
            }
            else
            {
                // A null result means there is no shift, and the null is returned to the caller as
                // it is.
                _indicatorsStartIndex = 0;
            }
            return indicatorValues;
        }

        internal void RefreshIndicatorSeries(double[] xData, double[] yData)
        {
            // Clearing first makes each call replace the whole line. With null input the series is
            // left empty.
            _pointLineSeries.Clear();
            if (xData != null && yData != null)
            {
                var newYData = new double[yData.Length];
                for (int i = 0; i < yData.Length; i++)
                {
                    // Each X is shifted by the start index and the offset. For example, xData[0] =
                    // 0, a start of 1 and an offset of 3 place the first value at X 4. This relies
                    // on xData having at least as many entries as yData.
                    newYData[i] = xData[i] + _indicatorsStartIndex + indicatorOffset;
                }
                _pointLineSeries.AddPoints(newYData, yData, false);
                _indicatorSegment.SetValue(yData[yData.Length - 1]);
            }
            else
            {
                // With no data, the label is given double.MaxValue in place of a last value.
                _indicatorSegment.SetValue(double.MaxValue);
            }
            // Each indicator on the chart is signalled with this one as the sender, so any that
            // read this indicator's output can react. The reset runs only after all of them have
            // been signalled.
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
        /// Gets or sets the color of the Performance Index line.
        /// </summary>
        [Description("Gets or sets the color of the Performance Index line.")]
        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }
        /// <summary>
        /// Dependency Property.
        /// </summary>
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register(
          "LineColor", typeof(Color), typeof(PerformanceIndex), new PropertyMetadata(Definitions.AppearanceSettings.IndicatorSignalLight,
            new PropertyChangedCallback(OnLineColorPropertyChange)));

        private static void OnLineColorPropertyChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var concreteIndicator = (PerformanceIndex)d;
            // Before InternalDraw there is nothing to restyle. The new value is only stored and is
            // read when the series is built.
            if (concreteIndicator._pointLineSeries == null)
            {
                return;
            }
            concreteIndicator.Begin_InternalChange(() =>
            {
                // The new color comes from the event args and the width from the current property.
                // The series and the label are recolored together inside Begin_InternalChange,
                // followed by an appearance-only update.
                ChartRoutines.UpdateLineAndPointStyle(concreteIndicator._pointLineSeries, concreteIndicator.LineWidth, (Color)e.NewValue);
                concreteIndicator._indicatorSegment.SetValueLabelStyle((Color)e.NewValue);
                concreteIndicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// Gets or sets the width of the Performance Index line.
        /// </summary>
        [Description("Gets or sets the width of the Performance Index line.")]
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
          "LineWidth", typeof(double), typeof(PerformanceIndex), new PropertyMetadata((double)2,
            new PropertyChangedCallback(OnLineWidthPropertyChange)));

        private static void OnLineWidthPropertyChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var concreteIndicator = (PerformanceIndex)d;
            if (concreteIndicator._pointLineSeries == null)
            {
                return;
            }
            concreteIndicator.Begin_InternalChange(() =>
            {
                // Only the series width changes, since the label line takes a color but no width.
                // The color is read from the current property.
                ChartRoutines.UpdateLineAndPointStyle(concreteIndicator._pointLineSeries, (double)e.NewValue, concreteIndicator.LineColor);
                concreteIndicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// Gets or sets the LimitYToStackSegmentProperty of the PerformanceIndex indicator.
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
          "LimitYToStackSegment", typeof(bool), typeof(PerformanceIndex), new PropertyMetadata(true,
              new PropertyChangedCallback(OnLimitYToStackSegmentPropertyChange)));

        private static void OnLimitYToStackSegmentPropertyChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var concreteIndicator = (PerformanceIndex)d;
            if (concreteIndicator._pointLineSeries == null)
            {
                return;
            }
            concreteIndicator.Begin_InternalChange(() =>
            {
                // The series clipping and the label's hidden state are switched together, so the
                // label shows only when clipping is off.
                concreteIndicator._pointLineSeries.LimitYToStackSegment = (bool)e.NewValue;
                concreteIndicator._indicatorSegment.SetHidden((bool)e.NewValue);
                concreteIndicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }
    }
}

/*
 * Plots the volume rate of change as a line in its own chart segment. CompleteWithChart binds the
 * main X axis, then builds the line series, a 0–100 Y range and a value label. Calculate picks its
 * input and records how many leading points the result lacks; the input is another indicator's
 * output, a chosen OHLC field, or the array passed in. CalculateComplete then maps the results
 * onto X positions using that offset plus any offset inherited from the input indicator. The
 * dependency-property callbacks restyle or recalculate once the series exists, and OnRemove tears
 * down what initLineSeries created.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// Each instance owns one line series and one value label, both created by initLineSeries and
    /// released in OnRemove.
    /// </summary>
    public class VolumeRateOfChange : SegmentIndicator
    {
        internal PointLineSeries _lineSeries;
        internal AxisX _xAxis;
        internal ValueLabelLine _valueLabel;
        /// <summary>
        /// Number of leading input points with no result, set by Calculate and read both by
        /// GetFirstPointIndex and by CalculateComplete when picking X values.
        /// </summary>
        internal int offset;
        private const string DefaultTitle = "VROC";

        /// <summary>
        /// Passes nulls to the base constructor and sets only title and colour here; everything
        /// that needs the chart waits for CompleteWithChart.
        /// </summary>
        public VolumeRateOfChange()
            : base(null, null)
        {
            Title = "VROC";
            LineColor = Definitions.AppearanceSettings.IndicatorCyan;
        }

        /// <summary>
        /// Needs OwnerView, OwnerChart, yAxisSeg and _xAxis, so it runs only after
        /// CompleteWithChart has bound them.
        /// </summary>
        private void initLineSeries()
        {
            _lineSeries = new PointLineSeries(OwnerView, _xAxis, yAxisSeg)
            {
                LineStyle =
                {
                    Width = LineWidth
                },
                Title = {Text = Title},
                Tag = this
            };
            OwnerView.PointLineSeries.Add(_lineSeries);
            _lineSeries.LimitYToStackSegment = LimitYToStackSegment;

            ElvaRo.WPF.Trader.Routines.ChartRoutines.UpdateLineAndPointStyle(_lineSeries, LineWidth, LineColor);
            // Starts the segment's Y axis at a 0–100 range and titles it with the indicator's
            // title.
            yAxisSeg.SetRange(0, 100);
            yAxisSeg.Title.Text = Title;

            _valueLabel = new ValueLabelLine(OwnerChart, _xAxis, yAxisSeg);
            _valueLabel.SetValueLabelStyle(LineColor);
            // The label is hidden whenever the line is clipped to its segment;
            // OnLimitYToStackSegmentPropertyChanged keeps the two in step later.
            _valueLabel.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(_valueLabel);

            // Set last, after every chart object of this indicator exists.
            IsInitialized = true;
        }

        internal override void CompleteWithChart(TradingChart chart)
        {
            // Base setup runs first because it supplies OwnerChart, OwnerView and the segment axis
            // used by initLineSeries.
            base.CompleteWithChart(chart);
            _xAxis = OwnerChart.xAxisMain;
            initLineSeries();
        }

        internal override void OnRemove()
        {
            // The series is taken out of the view before it is disposed, and the label is closed
            // before base cleanup runs.
            OwnerView.PointLineSeries.Remove(_lineSeries);
            _lineSeries.Dispose();

            _valueLabel.Close();
            base.OnRemove();
        }

        internal override string GetSeriesTitle(SeriesBaseXY series)
        {
            return Title;
        }

        internal override int GetFirstPointIndex(SeriesBaseXY series = null)
        {
            // Returns the offset from the most recent Calculate, or 0 before any calculation.
            return offset;
        }

        /// <summary>
        ///     Gets a collection of doubles that contains the calculated values for all points. If no indicator
        ///     values calculated, method returns null.
        /// </summary>
        /// <returns>An array of doubles containing indicator values or null.</returns>
        public override double[][] GetIndicatorValues()
        {
            // Wraps the plotted Y values as the single output series, which is what another
            // indicator reads through its _source.
            return new double[][] { _lineSeries.GetYValues() };
        }

        internal double[] Calculate(double[] noResults)
        {
            // The passed array is the input only when neither a source indicator nor an OHLC field
            // is set; a source takes precedence over the field.
            var values = noResults;
            int totalCount = noResults.Length;

            // Reset so a shift inherited from an earlier source does not carry over when the input
            // is OHLC data or the passed array.
            this.indicatorOffset = 0;

            if (this._source != null)
            {
                double[][] values2d = this._source.GetIndicatorValues();

                // An out-of-range series index falls back to the first series: with 2 source
                // series and _seriesIndex 2, 2 + 1 > 2, so index 0 is used.
                if (_seriesIndex < 0 || _seriesIndex + 1 > values2d.Length)
                {
                    _seriesIndex = 0;
                }

                values = values2d[_seriesIndex];

                indicatorOffset = _source.indicatorOffset;
            }
            else if (_ohlcField.HasValue)
            {
                OhlcData[] ohlcData = this.OwnerChart.GetCurrentData();

                switch (_ohlcField)
                {
                    case OhlcField.Open:
                        values = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.High:
                        values = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.Low:
                        values = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.Close:
                        values = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.Volume:
                        values = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.OpenInterest:
                        values = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcData);
                        break;
                }
            }

            double[] result = TechnicalAnalysisRoutines.CalculateVolumeRateOfChange(values, PeriodCount);
            if (result != null)
            {
                // Counts the leading points without a result: 100 passed values and 86 results
                // give offset 14. totalCount comes from the passed array, not from the chosen
                // input.
                offset = totalCount - result.Length;
            }
            else
            {
                // With no result the offset falls back to 0.
                offset = 0;
            }
            return result;
        }

        /// <summary>
        /// Rebuilds the line from scratch on each calculation. xValues must have the offsets plus
        /// result.Length entries.
        /// </summary>
        internal void CalculateComplete(double[] xValues, double[] result)
        {
            // Clearing first means no old points survive a recalculation, even when no result
            // arrives.
            _lineSeries.Clear();
            if (xValues != null && result != null)
            {
                var xX = new double[result.Length];
                for (int i = 0; i < result.Length; i++)
                {
                    // Takes each point's X past the periods the calculation consumed plus any
                    // shift inherited from an input indicator.
                    xX[i] = xValues[i + offset + indicatorOffset];
                }
                _lineSeries.AddPoints(xX, result, false);
                // The label shows the newest value.
                _valueLabel.SetValue(result[result.Length - 1]);
            }
            else
            {
                // Double.MaxValue is given to the label when there is nothing to show.
                _valueLabel.SetValue(Double.MaxValue);
            }
            // Every indicator on the chart, this one included, is signalled that this indicator's
            // data changed.
            foreach (Indicator indicator in OwnerChart.Indicators)
            {
                indicator.SignalDataChange(this);
            }
            PerformReset();
        }

        internal override void SetValueLabelStyle(ValueLabelType val)
        {
            _valueLabel.ConfigValueLabelType(val);
        }

        /// <summary>
        ///     The number of time periods in the Volume Rate of Change calculations, set to 14 periods by default.
        /// </summary>
        [Description("The number of time periods in the Volume Rate of Change calculations, set to 14 periods by default.")]
        [DefaultValue(typeof(int), "14")]
        public int PeriodCount
        {
            get { return (int)GetValue(PeriodCountProperty); }
            set { SetValue(PeriodCountProperty, value); }
        }

        /// <summary>
        ///     Gets or sets the color of the Volume Rate of Change line.
        /// </summary>
        [Description("Gets or sets the color of the Volume Rate of Change line.")]
        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }

        /// <summary>
        ///     Gets or sets the width of the Volume Rate of Change line.
        /// </summary>
        [Description("Gets or sets the width of the Volume Rate of Change line.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }

        /// <summary>
        ///     Indicator is clipped outside the segment it belongs to.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }

        private static void OnPeriodCountPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (VolumeRateOfChange)d;
            // Returns early until initLineSeries has made the series; the new value is still
            // stored and is read there when the series is built.
            if (indicator._lineSeries == null) return;
            // Values below 1 are replaced by 1; that assignment re-enters this callback before the
            // data update below runs.
            if ((int)e.NewValue < 1) indicator.PeriodCount = 1;
            indicator.Update(IndicatorUpdateFlags.Data);
        }

        private static void OnLineColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (VolumeRateOfChange)d;
            if (indicator._lineSeries == null) return;
            indicator.Begin_InternalChange(() =>
            {
                // Restyles the line with the current width and the new colour, and recolours the
                // label to match.
                ElvaRo.WPF.Trader.Routines.ChartRoutines.UpdateLineAndPointStyle(indicator._lineSeries, indicator.LineWidth, (Color)e.NewValue);
                indicator._valueLabel.SetValueLabelStyle((Color)e.NewValue);
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        private static void OnLineWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (VolumeRateOfChange)d;
            if (indicator._lineSeries == null) return;
            indicator.Begin_InternalChange(() =>
            {
                // Restyles the line with the new width and the current colour; the label is left
                // as it is.
                ElvaRo.WPF.Trader.Routines.ChartRoutines.UpdateLineAndPointStyle(indicator._lineSeries, (double)e.NewValue, indicator.LineColor);
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        private static void OnLimitYToStackSegmentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var indicator = (VolumeRateOfChange)d;
            if (indicator._lineSeries == null) return;
            indicator.Begin_InternalChange(() =>
            {
                // The line's clipping and the label's visibility change together: clipped means
                // the label is hidden.
                indicator._lineSeries.LimitYToStackSegment = (bool)e.NewValue;
                indicator._valueLabel.SetHidden((bool)e.NewValue);
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// Default period 14, matching the DefaultValue attribute on PeriodCount.
        /// </summary>
        public static readonly DependencyProperty PeriodCountProperty = DependencyProperty.Register("PeriodCount", typeof(int), typeof(VolumeRateOfChange), new PropertyMetadata(14, OnPeriodCountPropertyChanged));
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register("LineColor", typeof(Color), typeof(VolumeRateOfChange), new PropertyMetadata(Definitions.AppearanceSettings.IndicatorCyan, OnLineColorPropertyChanged));
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register("LineWidth", typeof(double), typeof(VolumeRateOfChange), new PropertyMetadata(2d, OnLineWidthPropertyChanged));
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register("LimitYToStackSegment", typeof(bool), typeof(VolumeRateOfChange), new PropertyMetadata(true, OnLimitYToStackSegmentPropertyChanged));
    }
}

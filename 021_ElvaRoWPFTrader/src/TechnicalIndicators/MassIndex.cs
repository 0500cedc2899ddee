/*
 * Plots the Mass Index as one line series in its own chart segment, with a value label for the
 * latest point. CompleteWithChart must run first to pick up the main X axis and build the series
 * and label; until then the property callbacks return without doing anything. Calculate picks the
 * input (a source indicator's series, an OHLC field, or the highs), computes values with the lows
 * and period count, and records how many leading inputs have no value. ShowOnChart places the
 * values at their matching time stamps, updates the label and notifies the chart's indicators.
 * Changing PeriodCount requests a data update, while color, width and clipping changes only
 * restyle.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    public class MassIndex : SegmentIndicator
    {
        #region constructor

        /// <summary>
        /// LineColor is set here before any series exists, so its callback returns early and
        /// InitializeChartObjects applies the color later.
        /// </summary>
        public MassIndex() : base(null, null)
        {
            // default values
            Title = IndicatorTitle;
            LineColor = Definitions.AppearanceSettings.IndicatorBlue;
        }
        #endregion


        #region field

        /// <summary>
        /// The single drawn series; null until CompleteWithChart, and the property callbacks test
        /// it to skip work before initialization.
        /// </summary>
        internal PointLineSeries _pointLineSeries;
        internal AxisX _axisX;

        internal ValueLabelLine _valueLabel;
        /// <summary>
        /// Number of leading input elements with no Mass Index value, set in Calculate and used by
        /// ShowOnChart and GetFirstPointIndex.
        /// </summary>
        internal int _indicatorValuesStartCorrection;
        #endregion


        #region property routine
        private const string IndicatorTitle = "Mass Index";

        /// <summary>
        /// The number of time periods in the Mass Index calculation, set to 25 periods by default.
        /// </summary>
        [Description("The number of time periods in the Mass Index calculation, set to 25 periods by default.")]
        [DefaultValue(typeof(int), "25")]
        public int PeriodCount
        {
            get { return (int)GetValue(PeriodCountProperty); }
            set { SetValue(PeriodCountProperty, value); }
        }

        /// <summary>
        /// Gets or sets the color of the Mass Index line.
        /// </summary> 
        [Description("Gets or sets the color of the Mass Index line.")]
        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the width of the Mass Index line.
        /// </summary>
        [Description("Gets or sets the width of the Mass Index line.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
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
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }

        private static void PeriodCountPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var MassIndex = (MassIndex)d;
            if (MassIndex._pointLineSeries == null)
            {
                return;
            }

            // A period below 1 is replaced by 1. That nested set runs this callback again, so
            // setting 0 leads to two data updates, the inner one already seeing 1.
            if ((int)e.NewValue < 1)
            {
                MassIndex.PeriodCount = 1;
            }

            //draw indicator
            MassIndex.Update(IndicatorUpdateFlags.Data);
        }

        private static void LineColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var MassIndex = (MassIndex)d;
            if (MassIndex._pointLineSeries == null)
            {
                return;
            }

            MassIndex.Begin_InternalChange(delegate()
            {
                // Color changes reuse the current LineWidth and also recolor the value label.
                ChartRoutines.UpdateLineAndPointStyle(MassIndex._pointLineSeries, MassIndex.LineWidth, (Color)e.NewValue);
                MassIndex._valueLabel.SetValueLabelStyle((Color)e.NewValue);
                MassIndex.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        private static void LineWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var MassIndex = (MassIndex)d;
            if (MassIndex._pointLineSeries == null)
            {
                return;
            }

            MassIndex.Begin_InternalChange(delegate()
            {
                // Width changes reuse the current LineColor; the label is left as it is.
                ChartRoutines.UpdateLineAndPointStyle(MassIndex._pointLineSeries, (double)e.NewValue, MassIndex.LineColor);
                MassIndex.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        private static void LimitYToStackSegmentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var MassIndex = (MassIndex)d;
            if (MassIndex._pointLineSeries == null)
            {
                return;
            }

            MassIndex.Begin_InternalChange(delegate()
            {
                // The label is hidden whenever the line is clipped to its segment, and shown
                // otherwise.
                MassIndex._pointLineSeries.LimitYToStackSegment = (bool)e.NewValue;
                MassIndex._valueLabel.SetHidden((bool)e.NewValue);
                MassIndex.Update(IndicatorUpdateFlags.Appearance);
            });
        }
        #endregion


        #region IndicatorBase members
        /// <summary>
        /// Reads LineWidth, LineColor and LimitYToStackSegment at this point, so values set before
        /// the chart was attached take effect here.
        /// </summary>
        private void InitializeChartObjects()
        {
            _pointLineSeries = new PointLineSeries(OwnerView, _axisX, yAxisSeg);
            _pointLineSeries.LineStyle.Width = LineWidth;
            _pointLineSeries.Title.Text = Title;
            _pointLineSeries.Tag = this;
            OwnerView.PointLineSeries.Add(_pointLineSeries);
            _pointLineSeries.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(_pointLineSeries, LineWidth, LineColor);

            // The segment's Y axis starts with a 0 to 100 range.
            yAxisSeg.SetRange(0, 100);
            yAxisSeg.Title.Text = Title;

            // price value label
            _valueLabel = new ValueLabelLine(OwnerChart, _axisX, yAxisSeg);
            _valueLabel.SetValueLabelStyle(LineColor);
            _valueLabel.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(_valueLabel);

            IsInitialized = true;
        }

        internal override void CompleteWithChart(TradingChart chart)
        {
            // The base call comes first so OwnerChart and OwnerView are available to
            // InitializeChartObjects.
            base.CompleteWithChart(chart);

            _axisX = OwnerChart.xAxisMain;
            InitializeChartObjects();
        }

        /// <summary>
        /// The series is removed from the view before it is disposed, then the label is closed and
        /// the base cleanup runs last.
        /// </summary>
        internal override void OnRemove()
        {
            this.OwnerView.PointLineSeries.Remove(_pointLineSeries);
            this._pointLineSeries.Dispose();

            // price value label
            _valueLabel.Close();

            base.OnRemove();
        }

        internal override string GetSeriesTitle(SeriesBaseXY series)
        {
            return Title;
        }

        internal override int GetFirstPointIndex(SeriesBaseXY series = null)
        {
            return _indicatorValuesStartCorrection;
        }

        internal override void SetValueLabelStyle(ValueLabelType valueLabelType)
        {
            _valueLabel.ConfigValueLabelType(valueLabelType);
        }
        #endregion


        #region public API
        public override double[][] GetIndicatorValues()
        {
            // Returns the Y values the series currently holds, so it reflects the last ShowOnChart
            // rather than the last Calculate.
            return new double[][] { _pointLineSeries.GetYValues() };
        }
        #endregion


        #region internal routine
        /// <summary>
        /// Input defaults to highs; a source indicator's series takes priority over an OHLC field,
        /// while lows and periodCount go to the calculation unchanged. Returns the computed values,
        /// or null when the calculation gives none.
        /// </summary>
        internal double[] Calculate(double[] highs, double[] lows, int periodCount)
        {
            var inputData = highs;
            // Length comes from highs before any replacement, so the correction is measured
            // against highs even when another input is used.
            var inputDataLength = inputData.Length;
            indicatorOffset = 0;

            // check for secondary Indicator
            if (_source != null)
            {
                var indicatorValues = _source.GetIndicatorValues();
                // An out-of-range series index is reset to 0, e.g. index 3 against a source with
                // one series, and stays 0 for later calls.
                if (_seriesIndex < 0 || _seriesIndex + 1 > indicatorValues.Length)
                {
                    _seriesIndex = 0;
                }
                inputData = indicatorValues[_seriesIndex];
                // The source's offset is carried over so ShowOnChart places these points at the
                // same time stamps as the source's.
                indicatorOffset = _source.indicatorOffset;
            }
            // check for input OhlcField
            else if (_ohlcField != null)
            {
                var ohlcData = OwnerChart.GetCurrentData();
                switch (_ohlcField)
                {
                    case OhlcField.Open: inputData = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcData); break;
                    case OhlcField.High: inputData = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData); break;
                    case OhlcField.Low: inputData = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData); break;
                    case OhlcField.Close: inputData = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcData); break;
                    case OhlcField.Volume: inputData = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData); break;
                    case OhlcField.OpenInterest: inputData = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcData); break;
                }
            }

            // Calculate Indicator
            var indicatorValues2 = TechnicalAnalysisRoutines.CalculateMassIndex(inputData, lows, periodCount);

            // correction
            if (indicatorValues2 != null)
            {
                // Example: 100 highs and 76 values give a correction of 24.
                _indicatorValuesStartCorrection = inputDataLength - indicatorValues2.Length;
            }
            else
            {
                _indicatorValuesStartCorrection = 0;
            }

            return indicatorValues2;
        }

        /// <summary>
        /// times must hold at least values.Length plus both corrections. The series is cleared
        /// first, so old points vanish even when values is null.
        /// </summary>
        internal void ShowOnChart(double[] times, double[] values)
        {
            // clear
            _pointLineSeries.Clear();
            
            if (times != null && values != null)
            {
                //update times
                var modTimes = new double[values.Length];
                for (int i = 0; i < values.Length; i++)
                {
                    // X values are taken both start corrections on so each point sits at the
                    // input element it came from. For example, a value
                    // correction of 24 puts the first point at times[24].
                    modTimes[i] = times[i + _indicatorValuesStartCorrection + indicatorOffset];
                }

                _pointLineSeries.AddPoints(modTimes, values, false);
                // The label shows the newest value.
                _valueLabel.SetValue(values[values.Length - 1]);
            }
            else
            {
                // With no values the label gets Double.MaxValue instead of a data value.
                _valueLabel.SetValue(Double.MaxValue);
            }

            // check for dependence
            foreach (Indicator indicator in OwnerChart.Indicators)
            {
                indicator.SignalDataChange(this);
            }

            PerformReset();
        }
        #endregion


        #region DependencyProperty

        /// <summary>
        /// Default of 25; values below 1 are raised to 1 only once the series exists, since the
        /// callback returns early before that.
        /// </summary>
        public static readonly DependencyProperty PeriodCountProperty = DependencyProperty.Register("PeriodCount", typeof(int), typeof(MassIndex), new PropertyMetadata(25, PeriodCountPropertyChanged));

        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register("LineColor", typeof(Color), typeof(MassIndex), new PropertyMetadata(Definitions.AppearanceSettings.IndicatorBlue, LineColorPropertyChanged));

        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register("LineWidth", typeof(double), typeof(MassIndex), new PropertyMetadata(2d, LineWidthPropertyChanged));

        /// <summary>
        /// Defaults to true, so the line starts clipped to its segment with the value label hidden.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register("LimitYToStackSegment", typeof(bool), typeof(MassIndex), new PropertyMetadata(true, LimitYToStackSegmentPropertyChanged));

        #endregion
    }
}

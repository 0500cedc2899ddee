using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Trader.Routines;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// Class that represents the Average True Range.
    /// The Average True Range technical indicator is used to measure volatility. It does not indicate the price direction, instead it measures how much something usually moves.
    /// </summary>
    public class AverageTrueRange : SegmentIndicator
    {
        /// <summary>
        /// Dependency property for PeriodCount.
        /// Change event handler is OnPeriodCountChanged
        /// </summary>
        public static readonly DependencyProperty PeriodCountProperty = DependencyProperty.Register("PeriodCount", typeof(int), typeof(AverageTrueRange),
                new PropertyMetadata(14, new PropertyChangedCallback(OnPeriodCountChanged)));

        /// <summary>
        /// The number of time periods in the Average True Range calculations, set to 14 periods by default.
        /// </summary>
        [Description("The number of time periods in the Average True Range calculations, set to 14 periods by default.")]
        [DefaultValue(typeof(int), "14")]
        public int PeriodCount
        {
            get { return (int)GetValue(PeriodCountProperty); }
            set { SetValue(PeriodCountProperty, value); }
        }

        private static void OnPeriodCountChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            AverageTrueRange indicator = (AverageTrueRange)sender;
            // Nothing happens before the line series exists. The new period is used once the
            // indicator is attached and calculated.
            if (indicator._lineSeries == null)
            {
                return;
            }

            // Periods below 1 are raised to 1. Setting the property re-enters this callback with
            // the corrected value.
            if ((int)e.NewValue < 1)
            {
                indicator.PeriodCount = 1;
            }

            indicator.Update(IndicatorUpdateFlags.Data);
        }

        #region styling


        /// <summary>
        /// Dependency property for the line color.
        /// Change event handler is OnLineColorChanged
        /// </summary>
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register("LineColor", typeof(Color), typeof(AverageTrueRange),
                new PropertyMetadata(Definitions.AppearanceSettings.IndicatorBlue, new PropertyChangedCallback(OnLineColorChanged)));

        /// <summary>
        /// Gets or sets the color of the Average True Range line.
        /// </summary>
        [Description("Gets or sets the color of the Average True Range line.")]
        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }

        private static void OnLineColorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            AverageTrueRange indicator = (AverageTrueRange)sender;
            if (indicator._lineSeries == null)
            {
                return;
            }

            // The series and the tracker are recolored together, so the marker always matches the
            // line.
            indicator.Begin_InternalChange(() =>
            {
                ChartRoutines.UpdateLineAndPointStyle(indicator._lineSeries, indicator.LineWidth, (Color)e.NewValue);
                indicator._tracker.SetValueLabelStyle((Color)e.NewValue);
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }


        /// <summary>
        /// Dependency property for the line width.
        /// Change event handler is OnLineWidthChanged
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register("LineWidth", typeof(double), typeof(AverageTrueRange),
                new PropertyMetadata(2.0, new PropertyChangedCallback(OnLineWidthChanged)));

        /// <summary>
        /// Gets or sets the width of the Average True Range line.
        /// </summary>
        [Description("Gets or sets the width of the Average True Range line.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }

        private static void OnLineWidthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            AverageTrueRange indicator = (AverageTrueRange)sender;
            if (indicator._lineSeries == null)
            {
                return;
            }

            indicator.Begin_InternalChange(() =>
            {
                ChartRoutines.UpdateLineAndPointStyle(indicator._lineSeries, (double)e.NewValue, indicator.LineColor);
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// Dependency property for value limiting.
        /// Change event handler is OnLimitYToStackSegmentChanged
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register("LimitYToStackSegment", typeof(bool), typeof(AverageTrueRange),
                new PropertyMetadata(true, new PropertyChangedCallback(OnLimitYToStackSegmentChanged)));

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

        private static void OnLimitYToStackSegmentChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            AverageTrueRange indicator = (AverageTrueRange)sender;
            if (indicator._lineSeries == null)
            {
                return;
            }

            indicator.Begin_InternalChange(() =>
            {
                indicator._lineSeries.LimitYToStackSegment = (bool)e.NewValue;
                indicator._tracker.SetHidden((bool)e.NewValue);
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }
        #endregion

        #region properties upon initialization


        /// <summary>
        /// The constructor.
        /// </summary>
        public AverageTrueRange()
            : base(null, null)
        {
            Title = "ATR"; //initialization also used in Trading Manager
            LineColor = Definitions.AppearanceSettings.IndicatorBlue;
        }

        /// <summary>
        /// This method creates all visualization components and prepares them for example for appearance settings, value calculations and visualization data addition.
        /// </summary>
        private void InitializeVisuals()   //Initialize.
        {
            //AverageTrueRange line
            _lineSeries = new PointLineSeries(OwnerView, _xAxis, yAxisSeg);
            _lineSeries.LineStyle.Width = LineWidth;
            _lineSeries.Title.Text = Title;
            _lineSeries.Tag = this;
            OwnerView.PointLineSeries.Add(_lineSeries); //very important
            _lineSeries.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(_lineSeries, LineWidth, LineColor);

            // The axis starts at 0 to 100 until data arrives.
            yAxisSeg.SetRange(0, 100);
            yAxisSeg.Title.Text = Title;

            //tracker
            _tracker = new ValueLabelLine(OwnerChart, _xAxis, yAxisSeg);
            _tracker.SetValueLabelStyle(LineColor);
            _tracker.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(_tracker);

            // This flag is set only after the series and the tracker exist and are registered.
            IsInitialized = true;
        }

        #endregion

        #region initialize and remove


        internal ElvaRo.WPF.Charting.SeriesXY.PointLineSeries _lineSeries;

        internal AxisX _xAxis;

        internal ValueLabelLine _tracker;


        internal override void CompleteWithChart(TradingChart chart)
        {
            // The base attachment runs first so Chart, View and YAxis are set before the visuals
            // are built.
            base.CompleteWithChart(chart);
            _xAxis = OwnerChart.xAxisMain;
            InitializeVisuals();
        }

        internal override void OnRemove()
        {
            // The series is removed from the view before it is disposed, and the base removal runs
            // last.
            OwnerView.PointLineSeries.Remove(_lineSeries);
            _lineSeries.Dispose();

            //tracker
            _tracker.Close();

            base.OnRemove();
        }

        #endregion

        #region set properties


        internal override string GetSeriesTitle(SeriesBaseXY series) { return Title; }



        internal int _offset;

        internal override int GetFirstPointIndex(SeriesBaseXY series = null) { return _offset; }

        #endregion

        #region ind calc

        /// <summary>
        /// This method returns the indicator values.
        /// This method can be used to get indicator values; those values can be directly used, for example, in machine learning.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            // These values are read back from the drawn series, so they reflect the last SetData
            // call.
            return (new double[][] { _lineSeries.GetYValues() });
        }


        /// <summary>
        /// Calculates the Average True Range.
        /// </summary>
        /// <returns></returns>
        internal double[] Calculate(double[] highValues, double[] lowValues, double[] closeValues, int periodCount)
        {
            double[] sourceValues = highValues;
            indicatorOffset = 0;

            if (_source != null)
            {
                double[][] array = _source.GetIndicatorValues();
                // An index outside the source indicator's arrays is reset to 0 and stored back, so
                // the first array is used.
                if (_seriesIndex < 0 || (_seriesIndex + 1) > array.Length) { _seriesIndex = 0; }
                sourceValues = array[_seriesIndex];
                // The source indicator's offset is inherited so x positions stay aligned across
                // chained indicators.
                indicatorOffset = _source.indicatorOffset;
            }
            else if (_ohlcField != null)
            {
                OhlcData[] currentData = OwnerChart.GetCurrentData();
                switch (_ohlcField)
                {
                    case OhlcField.Open:
                        sourceValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(currentData);
                        break;

                    case OhlcField.High:
                        sourceValues = OhlcDataRoutines.GetHighValuesFromOhlcData(currentData);
                        break;

                    case OhlcField.Low:
                        sourceValues = OhlcDataRoutines.GetLowValuesFromOhlcData(currentData);
                        break;

                    case OhlcField.Close:
                        sourceValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(currentData);
                        break;

                    case OhlcField.Volume:
                        sourceValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(currentData);
                        break;

                    case OhlcField.OpenInterest:
                        sourceValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(currentData);
                        break;
                }
            }

            int originalCount = highValues.Length;
            // The high series, or the replacement chosen above, goes to the routine, but the
            // offset is still measured against the length of the original high series.
            double[] ret = TechnicalAnalysisRoutines.CalculateAverageTrueRange(sourceValues, lowValues, closeValues, periodCount);

            if (ret != null)
            {
                // The offset is the number of leading bars not covered by the result. For example,
                // 100 input bars and 86 results give an offset of 14.
                _offset = originalCount - ret.Length;
            }
            else
            {
                // With no result, the offset falls back to 0 and SetData takes the no-data path.
                _offset = 0;
            }

            return ret;
        }


        #endregion

        #region add data


        /// <summary>
        /// Sets indicator data to the visual indicator object which makes this method for visual purposes only.
        /// </summary>
        /// <param name="indices"></param>
        /// <param name="values"></param>
        internal void SetData(double[] indices, double[] values)
        {
            // The series is cleared before the null check, so a failed calculation leaves no stale
            // line.
            _lineSeries.Clear();

            if (indices != null && values != null)
            {
                double[] xValues = new double[values.Length];
                for (int ind = 0; ind < values.Length; ind++)
                {
                    // The X is taken the calculation offset and the inherited source offset on, so each
                    // value sits at its bar.
                    xValues[ind] = indices[ind + _offset + indicatorOffset];
                }

                _lineSeries.AddPoints(xValues, values, false);
                _tracker.SetValue(values[values.Length - 1]);
            }
            else //unable to get valid results
            {
                // double.MaxValue is passed instead of a real value when there is no result.
                _tracker.SetValue(double.MaxValue);
            }

            foreach (Indicator indicator in OwnerChart.Indicators)
            {
                // Every indicator on the chart is notified, and each one decides whether this
                // change affects it.
                indicator.SignalDataChange(this); //notifies dependent indicators
            }

            PerformReset();
        }

        internal override void SetValueLabelStyle(ValueLabelType labelType)
        {
            _tracker.ConfigValueLabelType(labelType);
        }

        #endregion
    }
}

/*
 * Computes the Rate of Change over one input series and draws it as a single line in its own chart
 * segment, with a value label for the newest value. CompleteWithChart stores the main X axis and
 * creates the series and label. CalculateIndicator takes the period as an argument rather than
 * reading PeriodCount. It chooses between a source indicator's output, an OHLC field of the
 * current chart data and the passed array, and records how many leading points lack output.
 * UpdateChartObjects plots at shifted X positions, notifies all chart indicators and resets.
 * Property callbacks act only once the series exists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Charting.Titles;

using ElvaRo.WPF.Trader.Routines;

#pragma warning disable 1591 // XML-comment

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// Calculates the Rate of Change.
    /// </summary>
    /// <remarks>
    /// The Rate of Change indicator shows the change of value for a given time period.
    /// It can be used as a trend-following indicator.
    /// </remarks>
    public class RateOfChange : SegmentIndicator
    {
        #region Dependency properties

        /// <summary>Dependency property for <see cref="RateOfChange.PeriodCount"/></summary>
        public static readonly DependencyProperty PeriodCountProperty = DependencyProperty.Register("PeriodCount", typeof(int), typeof(RateOfChange), new PropertyMetadata(9, DependencyProperty_PeriodCountChanged));

        /// <summary>Dependency property for <see cref="RateOfChange.LineColor"/></summary>
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register("LineColor", typeof(Color), typeof(RateOfChange), new PropertyMetadata(Definitions.AppearanceSettings.IndicatorCyan, DependencyProperty_LineColorChanged));

        /// <summary>Dependency property for <see cref="RateOfChange.LineWidth"/></summary>
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register("LineWidth", typeof(double), typeof(RateOfChange), new PropertyMetadata(2.0, DependencyProperty_LineWidthChanged));

        /// <summary>Dependency property for <see cref="RateOfChange.LimitYToStackSegment"/></summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register("LimitYToStackSegment", typeof(bool), typeof(RateOfChange), new PropertyMetadata(true, DependencyProperty_LimitYToStackSegmentChanged));
        #endregion

        #region Properties       
        /// <summary>
        /// The number of time periods in the Rate of Change calculations, set to 9 periods by default.
        /// </summary>
        [Description("The number of time periods in the Rate of Change calculations, set to 9 periods by default.")]
        [System.ComponentModel.DefaultValue(typeof(int), "9")]
        public int PeriodCount
        {
            get
            {
                return (int)GetValue(PeriodCountProperty);
            }
            set
            {
                // Values below 1 become 1 through the change callback once the series exists.
                // CalculateIndicator does not read this property; its caller passes the period in.
                SetValue(PeriodCountProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the color of the Rate of Change line.
        /// </summary>
        [Description("Gets or sets the color of the Rate of Change line.")]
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
        /// Gets or sets the width of the Rate of Change line.
        /// </summary>
        [Description("Gets or sets the width of the Rate of Change line.")]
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
        /// The one series drawn. It is null until CreateChartObjects runs, and each property
        /// callback returns early while it is null.
        /// </summary>
        internal ElvaRo.WPF.Charting.SeriesXY.PointLineSeries line;
        internal AxisX axisX;
        /// <summary>
        /// Shows the latest ROC value; it is hidden while LimitYToStackSegment is true.
        /// </summary>
        internal ValueLabelLine valueLabelROC;
        /// <summary>
        /// Number of leading input points without output, computed as input length minus output
        /// length; for example, 50 and 41 give 9. It shifts the X values in UpdateChartObjects and
        /// is returned by GetFirstPointIndex.
        /// </summary>
        internal int pointOffsetX = 0;        
        private const string defaultLabelText = "ROC";

        #endregion

        #region Methods

        #region Constructors
        
        /// <summary>
        /// Initializes a new instance of the <see cref="RateOfChange" /> class.
        /// </summary>        
        public RateOfChange() : base(null, null)
        {
            Title = Strings.IndicatorTitle_ROC;
            // The series does not exist yet, so this assignment only stores the color;
            // CreateChartObjects applies it later.
            LineColor = Definitions.AppearanceSettings.IndicatorCyan;
        }
        #endregion

        /// <summary>
        /// Creates the series on the main X axis and the segment's Y axis, then sets its clipping,
        /// its style and a starting range of 0 to 100. It adds the label to the chart and marks the
        /// indicator initialized last.
        /// </summary>
        private void CreateChartObjects()
        {
            line = new ElvaRo.WPF.Charting.SeriesXY.PointLineSeries(OwnerView, axisX, yAxisSeg);
            line.LineStyle.Width = LineWidth;
            line.Title.Text = Title;
            line.Tag = this;
            OwnerView.PointLineSeries.Add(line);
            line.LimitYToStackSegment = LimitYToStackSegment;

            ChartRoutines.UpdateLineAndPointStyle(line, LineWidth, LineColor);

            yAxisSeg.SetRange(0.0, 100.0);
            yAxisSeg.Title.Text = Title;

            valueLabelROC = new ValueLabelLine(OwnerChart, axisX, yAxisSeg);
            valueLabelROC.SetValueLabelStyle(LineColor);
            valueLabelROC.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(valueLabelROC);

            IsInitialized = true;
        }

        /// <summary>
        /// axisX is assigned after the base setup and before CreateChartObjects, which builds both
        /// the series and the label on it.
        /// </summary>
        internal override void CompleteWithChart(TradingChart ownerChart)
        {
            base.CompleteWithChart(ownerChart);
            axisX = ownerChart.xAxisMain;
            CreateChartObjects();
        }

        /// <summary>
        /// Removes and disposes the series and closes the label, then hands over to the base; both
        /// objects must already exist.
        /// </summary>
        internal override void OnRemove()
        {
            OwnerView.PointLineSeries.Remove(line);
            line.Dispose();
            valueLabelROC.Close();
            
            base.OnRemove();
        }

        internal override string GetSeriesTitle(SeriesBaseXY sourceData = null)
        {
            return Title;
        }

        /// <summary>
        /// Offset from the most recent calculation, or 0 if none has run or the calculation
        /// produced null.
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
            // Returns the series' current Y values; chained indicators read their input this way.
            return new double[][] { line.GetYValues() };
        }

        /// <summary>
        /// fullSize is taken from the passed array before the input may be swapped for a source
        /// indicator's series or an OHLC field, and pointOffsetX is measured against it. The period
        /// comes from the argument, so the caller decides whether it matches PeriodCount.
        /// </summary>
        internal double[] CalculateIndicator(double[] sourceData, int periodCount)
        {
            int fullSize = sourceData.Length;
            // Zero unless chained; in that case the source's offset is inherited so the X
            // positions include it.
            indicatorOffset = 0;

            if (_source != null)
            {
                double[][] refData = _source.GetIndicatorValues();

                // An index outside the source's arrays falls back to 0, and the fallback is kept
                // for later calls.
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

                    // Values not listed here keep the passed array as the input.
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

            double[] outputData = TechnicalAnalysisRoutines.CalculateRateOfChange(sourceData, periodCount);

            if (outputData != null)
            {
                // Example: 120 inputs and 111 outputs place the first result at index 9.
                pointOffsetX = fullSize - outputData.Length;
            }
            else
            {
                pointOffsetX = 0;
            }

            return outputData;
        }

        /// <summary>
        /// Clears the series, then plots yValues at X positions moved forward by both offsets. Null
        /// input leaves the series empty and gives the label Double.MaxValue.
        /// </summary>
        internal void UpdateChartObjects(double[] xValues, double[] yValues)
        {
            line.Clear();

            if (xValues != null && yValues != null)
            {
                // Shifted X positions go in a new array; xValues must hold the offsets plus yValues.Length
                // entries.
                double[] plotValues = new double[yValues.Length];

                for (int i = 0; i < yValues.Length; i++)
                {
                    plotValues[i] = xValues[i + pointOffsetX + indicatorOffset];
                }

                line.AddPoints(plotValues, yValues, false);

                // The label takes the final, newest value.
                valueLabelROC.SetValue(yValues[yValues.Length - 1]);
            }
            else
            {
                valueLabelROC.SetValue(Double.MaxValue);
            }
            
            // Runs after the new points are in the series, so indicators reading this one through
            // GetIndicatorValues get current data.
            foreach (var indicator in OwnerChart.Indicators)
            {
                indicator.SignalDataChange(this);
            }

            PerformReset();
        }

        internal override void SetValueLabelStyle(ValueLabelType flags)
        {
            valueLabelROC.ConfigValueLabelType(flags);
        }
        #endregion

        #region Event handlers       
        /// <summary>
        /// Skipped until the series exists. Values below 1 are reset to 1; that assignment
        /// re-enters this callback, so both the nested call and the outer call request a data
        /// update.
        /// </summary>
        private static void DependencyProperty_PeriodCountChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            RateOfChange indicator = (RateOfChange)obj;

            if (indicator.line == null)
            {
                return;
            }

            if ((int)e.NewValue < 1)
            {
                indicator.PeriodCount = 1;
            }

            indicator.Update(IndicatorUpdateFlags.Data);
        }

        private static void DependencyProperty_LineColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            RateOfChange indicator = (RateOfChange)obj;

            if (indicator.line == null)
            {
                return;
            }

            // Inside Begin_InternalChange, the series and the label take the new color, followed
            // by an appearance-only update.
            indicator.Begin_InternalChange(() =>
            {
                ElvaRo.WPF.Trader.Routines.ChartRoutines.UpdateLineAndPointStyle(indicator.line, indicator.LineWidth, (Color)e.NewValue);

                indicator.valueLabelROC.SetValueLabelStyle((Color)e.NewValue);
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        private static void DependencyProperty_LineWidthChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            RateOfChange indicator = (RateOfChange)obj;

            if (indicator.line == null)
            {
                return;
            }

            // Only the series is restyled, keeping its current color.
            indicator.Begin_InternalChange(() =>
            {
                ChartRoutines.UpdateLineAndPointStyle(indicator.line, (double)e.NewValue, indicator.LineColor);
                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        private static void DependencyProperty_LimitYToStackSegmentChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            RateOfChange indicator = (RateOfChange)obj;

            if (indicator.line == null)
            {
                return;
            }

            // The series clipping and the label hiding are both set from the same value.
            indicator.Begin_InternalChange(() =>
            {
                indicator.line.LimitYToStackSegment = (bool)e.NewValue;
                indicator.valueLabelROC.SetHidden((bool)e.NewValue);

                indicator.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        #endregion
    }
}
#pragma warning restore 1591 // XML-comment

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader;
using System.ComponentModel;
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// Represents a Coppock Curve indicator.
    /// </summary>
    public class CoppockCurve : SegmentIndicator
    {
        internal PointLineSeries lineSeries;
        internal AxisX xAxis;
        internal ValueLabelLine valueLabel;
        internal int indexOffset;
        private const string IndicatorName = "Coppock Curve";
        #region Public Properties and Dependency Properties


        /// <summary>
        /// Gets or sets the value of the period count used in the calculations of the Long Rate of Change. Default period count is set to 14.
        /// </summary>
        [Description("The number of time periods used to calculate the long Rate of Change values, set to 14 periods by default.")]
        [DefaultValue(typeof(Int32), "14")]
        public Int32 PeriodCountROCLong
        {
            get
            {
                return (Int32)GetValue(PeriodCountROCLongProperty);
            }
            set
            {
                SetValue(PeriodCountROCLongProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the value of the period count used in the calculations of the Short Rate of Change. Default period count is set to 11.
        /// </summary>
        [Description("The number of time periods used to calculate the short Rate of Change values, set to 11 periods by default.")]
        [DefaultValue(typeof(Int32), "11")]
        public Int32 PeriodCountROCShort
        {
            get
            {
                return (Int32)GetValue(PeriodCountROCShortProperty);
            }
            set
            {
                SetValue(PeriodCountROCShortProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the value of the period count used in the calculations of the Weighted Moving Average. Default period count is set to 10.
        /// </summary>
        [Description("The number of time periods used to calculate the Weighted Moving Average, set to 10 periods by default.")]
        [DefaultValue(typeof(Int32), "10")]
        public Int32 PeriodCountWMA
        {
            get
            {
                return (Int32)GetValue(PeriodCountWMAProperty);
            }
            set
            {
                SetValue(PeriodCountWMAProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the color of the Coppock Curve line.
        /// </summary>
        [Description("Gets or sets the color of the Coppock Curve line.")]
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
        /// Gets or sets the width of the Coppock Curve line.
        /// </summary>
        [Description("Gets or sets the width of the Coppock Curve line.")]
        [DefaultValue(typeof(Double), "2")]
        public Double LineWidth
        {
            get
            {
                return (Double)GetValue(LineWidthProperty);
            }
            set
            {
                SetValue(LineWidthProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the value of the LimitYToStackSegment property of the line series used to visualise the indicator on the chart.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public Boolean LimitYToStackSegment
        {
            get
            {
                return (Boolean)GetValue(LimitYToStackSegmentProperty);
            }
            set
            {
                SetValue(LimitYToStackSegmentProperty, value);
            }
        }
        #endregion
        #region Public Dependency Properties

        /// <summary>
        /// PeriodCountROCLong dependency property. 
        /// </summary>
        public static readonly DependencyProperty PeriodCountROCLongProperty =
            DependencyProperty.Register(Strings.Coppock_PeriodCountROCLong, typeof(int), typeof(CoppockCurve), new PropertyMetadata(14, PeriodCountROCLongChanged));

        /// <summary>
        /// PeriodCountROCShort dependency property. 
        /// </summary>
        public static readonly DependencyProperty PeriodCountROCShortProperty =
            DependencyProperty.Register(Strings.Coppock_PeriodCountROCShort, typeof(int), typeof(CoppockCurve), new PropertyMetadata(11, PeriodCountROCShortChanged));

        /// <summary>
        /// PeriodCountWMA dependency property. 
        /// </summary>
        public static readonly DependencyProperty PeriodCountWMAProperty =
            DependencyProperty.Register(Strings.MovingAverageIndicator_PeriodCount, typeof(int), typeof(CoppockCurve), new PropertyMetadata(10, PeriodCountWMAChanged));

        /// <summary>
        /// LineColor dependency property.
        /// </summary>
        public static readonly DependencyProperty LineColorProperty =
            DependencyProperty.Register(Strings.Indicator_LineColor, typeof(Color), typeof(CoppockCurve), new PropertyMetadata(Definitions.AppearanceSettings.IndicatorBlue, LineColorChanged));

        /// <summary>
        /// LineWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty =
            DependencyProperty.Register(Strings.Indicator_LineWidth, typeof(Double), typeof(CoppockCurve), new PropertyMetadata(2.0, LineWidthChanged));

        /// <summary>
        /// LimitYToStackSegment dependency property.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty =
            DependencyProperty.Register(Strings.Indicator_LimitYToStackSegment, typeof(Boolean), typeof(CoppockCurve), new PropertyMetadata(true, LimitYToStackSegmentChanged));
        #endregion
        #region Public Methods
        /// <summary>
        /// Initializes a new instance of the CoppockCurve class.
        /// </summary>
        public CoppockCurve()
            : base(null, null)
        {
            Title = Strings.CoppockCurve;
            // The colour is set explicitly even though it matches the registered default.
            LineColor = Definitions.AppearanceSettings.IndicatorBlue;
        }
        #endregion
        #region Internal Methods
        /// <summary>
        /// Creates the indicator's line series and axis value label.
        /// </summary>
        private void CreateSeries()
        {
            this.lineSeries = new PointLineSeries(this.OwnerView, this.xAxis, this.yAxisSeg);
            this.lineSeries.LineStyle.Width = this.LineWidth;
            this.lineSeries.Title.Text = this.Title;
            // Tag points back to the indicator, so code that only holds the series can find its
            // owner.
            this.lineSeries.Tag = this;
            this.OwnerView.PointLineSeries.Add(this.lineSeries);
            // This is set after the series is added to the view, along with the clipping setting
            // that the label mirrors below.
            this.lineSeries.LimitYToStackSegment = this.LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(this.lineSeries, this.LineWidth, this.LineColor);
            // The axis starts at a fixed 0 to 100 range. Curve values are not bounded to it.
            this.yAxisSeg.SetRange(0.0, 100.0);
            this.yAxisSeg.Title.Text = this.Title;
            this.valueLabel = new ValueLabelLine(this.OwnerChart, this.xAxis, this.yAxisSeg);
            this.valueLabel.SetValueLabelStyle(LineColor);
            this.valueLabel.SetHidden(LimitYToStackSegment);
            this.OwnerChart.volumeGridLines.Add(this.valueLabel);
            // Marks the indicator as having created its visuals.
            this.IsInitialized = true;
        }
        /// <summary>
        /// Adds a series of type PointLineSeries to the chart's view.
        /// </summary>
        /// <param name="tradingChart">The chart to add the indicator to.</param>
        internal override void CompleteWithChart(TradingChart tradingChart)
        {
            base.CompleteWithChart(tradingChart);
            // The X axis must be taken from the chart before CreateSeries, which passes it to both
            // the series and the label.
            this.xAxis = this.OwnerChart.xAxisMain;
            this.CreateSeries();
        }

        /// <summary>
        /// Removes indicator from the chart's view. It won't be visible anymore
        /// </summary>
        internal override void OnRemove()
        {
            // Remove the series from the view before disposing it, so the view never holds a
            // disposed series, then let the base class finish detaching.
            this.OwnerView.PointLineSeries.Remove(this.lineSeries);
            this.lineSeries.Dispose();
            this.valueLabel.Close();
            base.OnRemove();
        }

        /// <summary>
        /// Gets the description of the indicator.
        /// </summary>
        /// <returns>The description of the indicator as string value.</returns>
        internal override string GetSeriesTitle(SeriesBaseXY series)
        {
            return Title;
        }

        /// <summary>
        /// Gets the index offset used by indicator values.
        /// </summary>
        /// <returns>The index offset as an integer value.</returns>
        internal override int GetFirstPointIndex(SeriesBaseXY series = null)
        {
            return (this.indexOffset);
        }

        /// <summary>
        /// Gets the double values of the indicator
        /// </summary>
        /// <returns>The values of the indicator as a double[][] containing single row with double[] value filled with series Y - values</returns>
        public override double[][] GetIndicatorValues()
        {
            // The series Y values are returned as a single row, so a dependent indicator reading
            // this one should use row 0.
            return new double[][] { this.lineSeries.GetYValues() };
        }

        /// <summary>
        /// Calculates the values of the indicator depending on the ohlc field.
        /// </summary>
        /// <param name="prices">Price values used when no source indicator or ohlc field is set.</param>
        /// <returns>Double[] value filled with the Y axis values.</returns>
        internal double[] Calculate(double[] prices)
        {
            int n = prices.Length;
            // Reset the inherited shift first, so a stale value from a former source indicator is
            // not kept when plain prices or OHLC data are used.
            this.indicatorOffset = 0;
            if (this._source != null) //Calculate with another indicator
            {
                double[][] temp = this._source.GetIndicatorValues();
                // An out-of-range row index falls back to row 0 rather than throwing. The stored
                // index is overwritten, so the fallback persists.
                if (this._seriesIndex < 0 || this._seriesIndex + 1 > temp.Length)
                {
                    this._seriesIndex = 0;
                }
                // When chained to another indicator, its output replaces the prices argument
                // entirely.
                prices = temp[this._seriesIndex];
                // Inherit the source indicator's own shift so this curve lines up with the bars
                // that source was drawn against.
                this.indicatorOffset = _source.indicatorOffset;
            }
            else if (this._ohlcField != null)//Calculate with ohlc data
            {
                // OHLC data is read from the chart itself, so the prices argument is ignored on
                // this path. An unmatched field leaves prices unchanged.
                var dataTemp = this.OwnerChart.GetCurrentData();
                switch (this._ohlcField)
                {
                    case OhlcField.Open:
                        prices = OhlcDataRoutines.GetOpenValuesFromOhlcData(dataTemp);
                        break;
                    case OhlcField.High:
                        prices = OhlcDataRoutines.GetHighValuesFromOhlcData(dataTemp);
                        break;
                    case OhlcField.Low:
                        prices = OhlcDataRoutines.GetLowValuesFromOhlcData(dataTemp);
                        break;
                    case OhlcField.Close:
                        prices = OhlcDataRoutines.GetCloseValuesFromOhlcData(dataTemp);
                        break;
                    case OhlcField.Volume:
                        prices = OhlcDataRoutines.GetVolumeValuesFromOhlcData(dataTemp);
                        break;
                    case OhlcField.OpenInterest:
                        prices = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(dataTemp);
                        break;
                    default:
                        break;
                }
            }
            double[] result = TechnicalAnalysisRoutines.CalculateCoppockCurve(prices, PeriodCountROCLong, PeriodCountROCShort, PeriodCountWMA);
            if (result != null)
            {
                // The result is shorter than the input because the leading bars lack enough
                // history. The gap is kept as the offset that aligns the first value with its bar.
                // n comes from the prices argument before any substitution, so the offset is
                // measured against the length passed in.
                this.indexOffset = n - result.Length;
            }
            else
            {
                // With no result there is nothing to align, so the offset returns to zero.
                this.indexOffset = 0;
            }
            return result;
        }

        /// <summary>
        /// Adds the calculated indicator values to the series.
        /// </summary>
        /// <param name="prices">Values of the X axis.</param>
        /// <param name="results">Values of the Y axis.</param>
        internal void AddIndicatorData(double[] prices, double[] results)
        {
            // Clear first so a recalculation never stacks new points on top of old ones, including
            // when there is no data.
            this.lineSeries.Clear();

            if (prices != null && results != null)
            {
                double[] lineXValues = new double[results.Length];
                for (int i = 0; i < results.Length; i++)
                {
                    // X is taken indexOffset plus indicatorOffset on so each result sits under the
                    // bar it describes. For example, 100 input bars and 76 results give an offset
                    // of 24, so result 0 lands at bar 24 plus the source's own shift. The input is
                    // read up to the offsets plus results.Length, so it must hold that many entries.
                    lineXValues[i] = (prices[i + this.indexOffset + this.indicatorOffset]);
                }
                this.lineSeries.AddPoints(lineXValues, results, false);
                // The label shows the latest value, which is the last element of results, so
                // results must not be empty here.
                valueLabel.SetValue(results[results.Length - 1]);
            }
            else
            {
                // Without data the label receives Double.MaxValue rather than a real value.
                valueLabel.SetValue(Double.MaxValue);
            }


            // Every indicator on the chart is notified after this one changes, so indicators that
            // use this curve as their source can recalculate.
            foreach (var item in this.OwnerChart.Indicators)
            {
                item.SignalDataChange(this);
            }
            this.PerformReset();
        }

        /// <summary>
        /// Set the label type to paint in the axis
        /// </summary>
        /// <param name="labelType">Flags of the type of the label.</param>
        internal override void SetValueLabelStyle(ValueLabelType labelType)
        {
            this.valueLabel.ConfigValueLabelType(labelType);
        }
        #endregion
        #region Dependency Property Change Methods

        private static void PeriodCountROCLongChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CoppockCurve curve = (CoppockCurve)d;
            // Before the series exists, meaning the indicator is not yet on a chart, the new value
            // is only stored. It is picked up when the series is created.
            if (curve.lineSeries == null)
                return;
            // Values below 1 are forced to 1. The reassignment calls this handler again with the
            // valid value, and that call performs the update, so the outer call updates a second
            // time.
            if ((int)e.NewValue < 1)
                curve.PeriodCountROCLong = 1;
            curve.Update(IndicatorUpdateFlags.Data);
        }

        private static void PeriodCountROCShortChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CoppockCurve curve = (CoppockCurve)d;
            if (curve.lineSeries == null)
                return;
            if ((int)e.NewValue < 1)
                curve.PeriodCountROCShort = 1;

            curve.Update(IndicatorUpdateFlags.Data);
        }

        private static void PeriodCountWMAChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CoppockCurve curve = (CoppockCurve)d;
            if (curve.lineSeries == null)
                return;
            if ((int)e.NewValue < 1)
                curve.PeriodCountWMA = 1;
            curve.Update(IndicatorUpdateFlags.Data);
        }

        private static void LineColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CoppockCurve curve = (CoppockCurve)d;
            if (curve.lineSeries == null)
                return;
            // Appearance changes run through Begin_InternalChange, while period changes call Update directly.
            curve.Begin_InternalChange(() =>
            {
                // The width is read from the property and the colour from the event, so the other
                // style setting is kept.
                ChartRoutines.UpdateLineAndPointStyle(curve.lineSeries, curve.LineWidth, (Color)e.NewValue);
                curve.valueLabel.SetValueLabelStyle((Color)e.NewValue);
                curve.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        private static void LineWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CoppockCurve curve = (CoppockCurve)d;
            if (curve.lineSeries == null)
                return;
            curve.Begin_InternalChange(() =>
            {
                ChartRoutines.UpdateLineAndPointStyle(curve.lineSeries, (double)e.NewValue, curve.LineColor);
                curve.Update(IndicatorUpdateFlags.Appearance);

            });
        }

        private static void LimitYToStackSegmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CoppockCurve curve = (CoppockCurve)d;
            if (curve.lineSeries == null)
                return;
            curve.Begin_InternalChange(() =>
            {
                curve.lineSeries.LimitYToStackSegment = (Boolean)e.NewValue;
                curve.valueLabel.SetHidden((Boolean)e.NewValue);
                curve.Update(IndicatorUpdateFlags.Appearance);

            });
        }
        #endregion
    }
}

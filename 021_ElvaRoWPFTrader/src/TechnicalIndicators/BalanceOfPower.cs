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
    /// Balance of power indicator. Balance of power compares the size of each candlestick's body to its range.
    /// This indicator measures the strength of buyers vs sellers by assessing the ability of each side to drive 
    /// prices and give the trading instrument a strong close relative to the open.
    /// 
    /// <para>
    /// The BOP calculated value fluctuates around a zero line, and the interpretation is simple.	
    /// If the BOP showing positive is an indication that buyers pushed the price up or buyers are in control.
    /// A negative reading indicates sellers controlled prices during the period or sellers are in control.	
    /// The values for the BOP can reach +1.00 and -1.00, which signal very inefficient control by buyers and sellers.
    /// Movements above and below the neutral reference line of 0.00 illustrate buyer and seller strength.
    /// </para>
    /// </summary>
    public class BalanceOfPower : SegmentIndicator
    {
        #region public dependency properties

        /// <summary>
        /// Identifies the <see cref = "PeriodCount"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PeriodCountProperty = DependencyProperty.Register("PeriodCount",
                                                                                                        typeof(int), 
                                                                                                        typeof(BalanceOfPower), 
                                                                                                        new PropertyMetadata(14, OnPeriodCountChanged));
        /// <summary>
        /// Identifies the <see cref = "MovingAverageTypeProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MovingAverageTypeProperty = DependencyProperty.Register("MovingAverageType", 
                                                                                                        typeof(MovingAverageType), 
                                                                                                        typeof(BalanceOfPower),
                                                                                                        new PropertyMetadata(MovingAverageType.SimpleMovingAverage, 
                                                                                                                OnMovingAverageTypeChanged));
        /// <summary>
        /// Identifies the <see cref = "LineColor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register("LineColor", 
                                                                                                typeof(Color),
                                                                                                typeof(BalanceOfPower),
                                                                                                new PropertyMetadata(Definitions.AppearanceSettings.IndicatorRed, 
                                                                                                        OnLineColorChanged));

        /// <summary>
        /// Identifies the <see cref = "LineWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register("LineWidth", 
                                                                                            typeof(double),
                                                                                            typeof(BalanceOfPower),
                                                                                            new PropertyMetadata(2.0, 
                                                                                                    OnLineWidthChanged));
        /// <summary>
        /// Identifies the <see cref = "LimitYToStackSegmentProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register("LimitYToStackSegment",
                                                                                                typeof(bool),
                                                                                                typeof(BalanceOfPower),
                                                                                                new PropertyMetadata(true, 
                                                                                                        OnLimitYToStackSegmentChanged));
        #endregion public dependency properties

        #region properties

        /// <summary>
        /// Gets or sets the number of time periods used for smoothing the indicator. <para/>
        /// This is a dependency property.
        /// </summary>
        /// <remarks>Default value is 14.</remarks>
        [Description("The number of time periods used for smoothing the indicator.")]
        [DefaultValue(typeof(int), "14")]
        public int PeriodCount
        {
            get { return (int)GetValue(PeriodCountProperty); }
            set { SetValue(PeriodCountProperty, value); }
        }

        /// <summary>
        /// Gets or sets which moving average is used to smooth the indicator. <para/>
        /// This is a dependency property.
        /// </summary>
        /// <remarks>Default value is <see cref = "MovingAverageType.SimpleMovingAverage"/>.</remarks>
        [Description("Gets or sets which moving average is used to smooth the indicator."), DefaultValue(MovingAverageType.SimpleMovingAverage)]
        public MovingAverageType MovingAverageType
        {
            get { return (MovingAverageType)GetValue(MovingAverageTypeProperty); }
            set { SetValue(MovingAverageTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the color of the Balance of Power line. <para/>
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets the color of the Balance of Power line.")]
        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the width of the Balance of Power line. <para/>
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets the width of the Balance of Power line.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets if indicator is limited on y-axis to stack segment it belongs to. <para/>
        /// This is a dependency property.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to."), DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }

        #endregion public properties

        #region internal properties

        internal PointLineSeries bopSeries;
        internal AxisX bopAxisX;
        internal ValueLabelLine bopValueSeparatorIndicator;

        internal int startIndex = 0;
        private const MovingAverageType DEFAULT_MOVING_AVERAGE_TYPE = MovingAverageType.SimpleMovingAverage;
        private const string INDICATOR_NAME = "BOP";

        #endregion internal variables

        #region constructor

        /// <summary>
        /// Constructor for Balance of Power indicator.
        /// </summary>
        public BalanceOfPower()
            : base(null, null)
        {
            this.Title = "Balance of power";
            // LineColor is set again here even though it equals the default.
            this.LineColor = Definitions.AppearanceSettings.IndicatorRed;
        }

        #endregion constructor

        #region private methods

        private void CreateBOPSeries()
        {
            // The series uses the segment's y axis so the line is drawn in this indicator's own
            // chart section.
            bopSeries = new PointLineSeries(OwnerView, bopAxisX, yAxisSeg);
            bopSeries.LineStyle.Width = this.LineWidth;
            bopSeries.Title.Text = Title;
            bopSeries.Tag = this;
            OwnerView.PointLineSeries.Add(bopSeries);
            bopSeries.LimitYToStackSegment = this.LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(bopSeries, LineWidth, LineColor);
            // The segment axis starts out at 0 to 100.
            yAxisSeg.SetRange(0, 100);
            yAxisSeg.Title.Text = Title;

            // The latest-value marker uses the same x axis and segment axis as the line and takes
            // its colour from LineColor.
            bopValueSeparatorIndicator = new ValueLabelLine(OwnerChart, bopAxisX, yAxisSeg);
            bopValueSeparatorIndicator.SetValueLabelStyle(LineColor);
            bopValueSeparatorIndicator.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(bopValueSeparatorIndicator);

            // Set only after the series and the marker both exist, because the other methods use
            // them without null checks.
            IsInitialized = true;
        }
        #endregion private methods

        #region internal methods

        internal override void CompleteWithChart(TradingChart chart)
        {
            // The base class must run first; it sets up bopChart and the y axes that
            // CreateBOPSeries uses.
            base.CompleteWithChart(chart);

            bopAxisX = OwnerChart.xAxisMain;
            CreateBOPSeries();
        }

        internal override void OnRemove()
        {
            // The series is removed from its axis before it is disposed, so the axis no longer
            // refers to a disposed series.
            OwnerView.PointLineSeries.Remove(bopSeries);
            bopSeries.Dispose();
            bopValueSeparatorIndicator.Close();
            
            base.OnRemove();
        }

        internal override string GetSeriesTitle(SeriesBaseXY thisSeries)
        {
            return Title;
        }
        
        internal override int GetFirstPointIndex(SeriesBaseXY series = null)
        {
            return this.startIndex;
        }

        #endregion internal methods

        #region public methods

        /// <summary>
        /// Gets the data used to draw the Balance of Power indicator. 
        /// <para>
        /// The return value is a two dimensional array where the first dimension represent the series.
        /// The second dimension is the actual value data points.
        /// </para>
        /// <para>
        /// This method is generally used for programmatic <see cref = "TradingChart"/> analysis.
        /// When drawing the indicator on the bopChart the best approach is to call the zoom method.
        /// </para>
        /// <para>
        /// Since the indicator has been calculated earlier the data points are just copied 
        /// from the native indicator to the return values.
        /// </para>
        /// </summary>
        /// <example>
        /// This sample demonstrates the basic Example of how to use this method.
        /// 
        /// <code>
        /// double[][] values = chart.BalanceOfPower.GetIndicatorValues();
        /// 
        /// for (int i = 0; i < values[0].Length;i++)
        /// {
        ///     //Iterate data items here..
        /// }
        /// </code>
        /// </example>
        /// <returns>All data items of the Balance of power indicator in two-dimensional array.</returns>
        public override double[][] GetIndicatorValues()
        {
            // The values are read back from the drawn series, so the result holds only the points
            // last passed to UpdateIndicatorAppearance, without the x offset.
            return new double[][] { bopSeries.GetYValues() };
        }

        internal double[] CalculateIndicatorValues(double[] openValues, double[] highValues, double[] lowValues, double[] closeValues)
        {
            // With neither a source indicator nor a source OHLC field set, the close prices are
            // used. Open, high and low always come from the arguments; only the fourth input can
            // be replaced.
            double[] dataToBeUsed = closeValues;
            indicatorOffset = 0;

            if (_source != null)
            {
                double[][] sourceValues = _source.GetIndicatorValues();
                // An index outside the source's series is reset to 0 instead of failing, which
                // also changes the stored property. A source indicator with no series at all still
                // fails on the next line.
                if (this._seriesIndex < 0 || this._seriesIndex + 1 > sourceValues.Length)
                    this._seriesIndex = 0;

                dataToBeUsed = sourceValues[_seriesIndex];
                // The offset is taken from the source so that this indicator's output is shifted
                // by the same number of bars as the data it was computed from.
                indicatorOffset = _source.indicatorOffset;
            }
            else if (this._ohlcField != null)
            {
                OhlcData[] data = OwnerChart.GetCurrentData();
                switch (this._ohlcField)
                {
                    case OhlcField.Open:
                        dataToBeUsed = OhlcDataRoutines.GetOpenValuesFromOhlcData(data);
                        break;
                    case OhlcField.High:
                        dataToBeUsed = OhlcDataRoutines.GetHighValuesFromOhlcData(data);
                        break;
                    case OhlcField.Low:
                        dataToBeUsed = OhlcDataRoutines.GetLowValuesFromOhlcData(data);
                        break;
                    case OhlcField.Close:
                        dataToBeUsed = OhlcDataRoutines.GetCloseValuesFromOhlcData(data);
                        break;
                    case OhlcField.Volume:
                        dataToBeUsed = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data);
                        break;
                    case OhlcField.OpenInterest:
                        dataToBeUsed = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data);
                        break;

                }
            }

            double[] retData = TechnicalAnalysisRoutines.CalculateBalanceOfPower(openValues, highValues, lowValues, dataToBeUsed, this.PeriodCount, this.MovingAverageType);

            if (retData != null)
            {
                // The calculation can return fewer values than there are bars, for instance while
                // the first bars fill the smoothing period. The difference, such as 100 closes and
                // 87 results giving 13, is the bar index of the first result and each x value is
                // taken that many bars on when the line is drawn.
                startIndex = (closeValues.Length - retData.Length);
            }
            else
            {
                startIndex = 0;
            }
            return retData;
        }

        internal void UpdateIndicatorAppearance(double[] xValues, double[] yValues)
        {

            // The old points are always cleared first, so a null result leaves the line empty
            // rather than showing stale values.
            bopSeries.Clear();
            if (xValues != null && yValues != null)
            {
                double[] xValuesWithOffset = new double[yValues.Length];
                for (int i = 0; i < yValues.Length; i++)
                {
                    // Each point takes the X startIndex plus the offset inherited from a source
                    // indicator further on, so a series computed from another indicator's shorter output
                    // still lines up with the bars it belongs to. xValues must hold those plus as
                    // many items as yValues.
                    xValuesWithOffset[i] = xValues[i + startIndex + indicatorOffset];
                }

                bopSeries.AddPoints(xValuesWithOffset, yValues, false);

                // The marker shows the last computed value. An empty yValues array fails here, so
                // the calculation must return either null or at least one value.
                bopValueSeparatorIndicator.SetValue(yValues[(yValues.Length - 1)]);
            }
            else
            {
                // With no data, double.MaxValue is passed as the latest value in place of a real
                // reading.
                bopValueSeparatorIndicator.SetValue(double.MaxValue);
            }

            // Every indicator on the chart is notified after the points are replaced, so
            // indicators that use this one as their source can recompute from the new values.
            foreach (Indicator ind in OwnerChart.Indicators)
            {
                ind.SignalDataChange(this);
            }

            PerformReset();
        }

        internal override void SetValueLabelStyle(ValueLabelType newLabelType)
        {
            bopValueSeparatorIndicator.ConfigValueLabelType(newLabelType);
        }

        #endregion

        #region Callbacks

        private static void OnPeriodCountChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            BalanceOfPower balanceOfPower = (BalanceOfPower)obj;

            // Before Initialize has created the series there is nothing to redraw; the new value
            // is still stored and is read when the series is created.
            if (balanceOfPower.bopSeries == null)
                return;

            // A period below 1 is raised to 1. Setting the property again runs this callback once
            // more with the valid value, and both calls request a data update.
            if ((int)e.NewValue < 1)
                balanceOfPower.PeriodCount = 1;

            // A new period changes the computed values, so a data update is needed, not just a
            // redraw.
            balanceOfPower.Update(IndicatorUpdateFlags.Data);
        }

        private static void OnMovingAverageTypeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            BalanceOfPower balanceOfPower = (BalanceOfPower)obj;

            if (balanceOfPower.bopSeries == null)
                return;

            balanceOfPower.Update(IndicatorUpdateFlags.Data);
        }

        private static void OnLineColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            BalanceOfPower balanceOfPower = (BalanceOfPower)obj;

            if (balanceOfPower.bopSeries == null)
                return;

            // Style changes are queued to the GUI thread because the property can be set from
            // another thread. The value is read from the event arguments because the delegate runs
            // later.
            balanceOfPower.Begin_InternalChange(delegate
            {
                ChartRoutines.UpdateLineAndPointStyle(balanceOfPower.bopSeries, balanceOfPower.LineWidth, (Color)e.NewValue);
                balanceOfPower.bopValueSeparatorIndicator.SetValueLabelStyle((Color)e.NewValue);
                balanceOfPower.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        private static void OnLineWidthChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            BalanceOfPower balanceOfPower = (BalanceOfPower)obj;

            if (balanceOfPower.bopSeries == null)
                return;

            balanceOfPower.Begin_InternalChange(delegate
            {
                // The new width comes from the event arguments and the current colour is kept,
                // because the style routine sets both at once.
                ChartRoutines.UpdateLineAndPointStyle(balanceOfPower.bopSeries, (double)e.NewValue, balanceOfPower.LineColor);
                balanceOfPower.Update(IndicatorUpdateFlags.Appearance);
            });
        }
        private static void OnLimitYToStackSegmentChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            BalanceOfPower balanceOfPower = (BalanceOfPower)obj;

            if (balanceOfPower.bopSeries == null)
                return;

            balanceOfPower.Begin_InternalChange(delegate
            {
                // The series and the latest-value marker are kept in step so that the line and its
                // marker are clipped the same way.
                balanceOfPower.bopSeries.LimitYToStackSegment = (bool)e.NewValue;
                balanceOfPower.bopValueSeparatorIndicator.SetHidden((bool)e.NewValue);
                balanceOfPower.Update(IndicatorUpdateFlags.Appearance);
            });
        }
        #endregion Callbacks
    }
}

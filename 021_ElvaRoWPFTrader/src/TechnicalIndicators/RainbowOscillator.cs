using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// Indicator showing series of Moving Average -indicators with same averaging method, but different time period.
    /// </summary>
    public class RainbowOscillator : SegmentIndicator, ILineSettings
    {
        #region Variables
        private Charting.Axes.AxisX _axisX;

        internal Charting.SeriesXY.LineCollection _indicatorPosSeries;
        internal Charting.SeriesXY.LineCollection _indicatorNegSeries;
        internal Charting.SeriesXY.HighLowSeries _indicatorLoSeries;
        internal VerticalBarsStat _myStat;
        internal Charting.SeriesXY.LineCollectionData _myVerticalBarsReconstruct;

        private Charting.SeriesXY.BarSeries _indicatorBarSeries = null;

        internal ValueLabelLine _historicalBarIndicSlot;
        internal ValueLabelLine _indicLoBarIndicSlot;
        internal ValueLabelLine _indicHiBarIndicSlot;
        #endregion

        #region Indicator values and offset
        /// <summary>
        /// Close values of the Indicator
        /// </summary>
        internal double[] _valuesCloseA;
        /// <summary>
        /// Low values of the Indicator
        /// </summary>
        internal double[] _valuesLoA;
        /// <summary>
        /// High values of the Indicator
        /// </summary>
        internal double[] _valuesHiA;
        /// <summary>
        /// Values offset from beginning
        /// </summary>
        internal int _valuesTickOffsetFromSourceBeginning = 0;
        #endregion

        private const MovingAverageType _defMovingAverageType = MovingAverageType.SimpleMovingAverage;
        private const string _defTitle = "Rainbow Oscillator";

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="RainbowOscillator"/> class.
        /// </summary>
        public RainbowOscillator()
            : base(null, null)
        {
            // Colors are assigned here as well as in the property defaults, so the instance starts
            // with the current appearance settings.
            Title = _defTitle;
            PositiveColor = Definitions.AppearanceSettings.CandleUpColor;
            NegativeColor = Definitions.AppearanceSettings.CandleDownColor;
        }
        #endregion

        #region Methods
        private void _initPosSeriesAndNegSeries()
        {
            _indicatorPosSeries = new Charting.SeriesXY.LineCollection(OwnerView, _axisX, yAxisSeg);
            _indicatorPosSeries.Tag = this;
            _indicatorPosSeries.Highlight = Charting.Highlight.None;
            _indicatorPosSeries.LineStyle.Color = PositiveColor;
            _indicatorPosSeries.Title.Text = this.Title;
            _indicatorPosSeries.AllowUserInteraction = false;
            _indicatorPosSeries.LimitYToStackSegment = LimitYToStackSegment;
            OwnerView.LineCollections.Add(_indicatorPosSeries);

            _indicatorNegSeries = new Charting.SeriesXY.LineCollection(OwnerView, _axisX, yAxisSeg);
            _indicatorNegSeries.Tag = this;
            _indicatorNegSeries.Highlight = Charting.Highlight.None;
            _indicatorNegSeries.LineStyle.Color = NegativeColor;
            _indicatorNegSeries.Title.Text = this.Title;
            _indicatorNegSeries.AllowUserInteraction = false;
            _indicatorNegSeries.LimitYToStackSegment = LimitYToStackSegment;
            OwnerView.LineCollections.Add(_indicatorNegSeries);

            // Create all the series and add to stack collections.
            _indicatorLoSeries = new Charting.SeriesXY.HighLowSeries(OwnerView, _axisX, yAxisSeg);
            _indicatorLoSeries.Tag = this;
            _indicatorLoSeries.AllowUserInteraction = false;
            _indicatorLoSeries.CursorTrackEnabled = true;
            _indicatorLoSeries.Fill.GradientFill = Charting.GradientFill.Solid;
            // Fill style and the limits are switched together. fillEnabledPropertyChanged applies
            // the same pair, so both places must stay in step.
            _indicatorLoSeries.Fill.Style = FillEnabled ? Charting.RectFillStyle.ColorOnly : Charting.RectFillStyle.None;
            _indicatorLoSeries.UseLimits = FillEnabled;
            // Both limits are 0, so with fill enabled the band is shaded in the positive color
            // above zero and in the negative color below it. Alpha 50 of 255 keeps the band
            // translucent over the bars.
            _indicatorLoSeries.ExceedLimit = 0;
            _indicatorLoSeries.ExceedColor = Color.FromArgb(50, PositiveColor.R, PositiveColor.G, PositiveColor.B);
            _indicatorLoSeries.DeceedLimit = 0;
            _indicatorLoSeries.DeceedColor = Color.FromArgb(50, NegativeColor.R, NegativeColor.G, NegativeColor.B);
            _indicatorLoSeries.LineStyleHigh.Color = PositiveColor;
            _indicatorLoSeries.LineStyleHigh.Width = (float)LineWidth;
            _indicatorLoSeries.LineStyleLow.Color = NegativeColor;
            _indicatorLoSeries.LineStyleLow.Width = (float)LineWidth;
            _indicatorLoSeries.LimitYToStackSegment = LimitYToStackSegment;
            OwnerView.HighLowSeries.Add(_indicatorLoSeries);

            yAxisSeg.Title.Text = this.Title;

            // series used for drawing historical bars.
            _indicatorBarSeries = new Charting.SeriesXY.BarSeries(OwnerView, _axisX, yAxisSeg);
            _indicatorBarSeries.Fill.Style = Charting.RectFillStyle.ColorOnly;
            _indicatorBarSeries.Fill.GradientFill = Charting.GradientFill.Solid;
            _indicatorBarSeries.AllowUserInteraction = false;
            OwnerView.BarSeries.Add(_indicatorBarSeries);

            // Three value slots are made: the last oscillator value, the last high and the last
            // low. Each starts in the color of the line it labels.
            _historicalBarIndicSlot = new ValueLabelLine(OwnerChart, _axisX, yAxisSeg);
            _historicalBarIndicSlot.SetValueLabelStyle(PositiveColor);
            _historicalBarIndicSlot.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(_historicalBarIndicSlot);

            _indicHiBarIndicSlot = new ValueLabelLine(OwnerChart, _axisX, yAxisSeg);
            _indicHiBarIndicSlot.SetValueLabelStyle(PositiveColor);
            _indicHiBarIndicSlot.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(_indicHiBarIndicSlot);

            _indicLoBarIndicSlot = new ValueLabelLine(OwnerChart, _axisX, yAxisSeg);
            _indicLoBarIndicSlot.SetValueLabelStyle(NegativeColor);
            _indicLoBarIndicSlot.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(_indicLoBarIndicSlot);

            // Set only after every series and slot exists; the property handlers use those objects
            // once they are created.
            IsInitialized = true;
        }
        #endregion

        #region Inherited methods
        /// <summary>
        /// Each series is removed from its owner stack collection before it is disposed, so the
        /// stack never holds a disposed series. The base dispose runs last, after all owned objects
        /// are released.
        /// </summary>
        internal override void OnRemove()
        {
            OwnerView.LineCollections.Remove(_indicatorPosSeries);
            _indicatorPosSeries.Dispose();

            OwnerView.LineCollections.Remove(_indicatorNegSeries);
            _indicatorNegSeries.Dispose();

            OwnerView.HighLowSeries.Remove(_indicatorLoSeries);
            _indicatorLoSeries.Dispose();

            OwnerView.BarSeries.Remove(_indicatorBarSeries);
            _indicatorBarSeries.Dispose();

            _historicalBarIndicSlot.Close();
            _indicHiBarIndicSlot.Close();
            _indicLoBarIndicSlot.Close();

            base.OnRemove();
        }

        /// <summary>
        /// The base initialize must run first; the series creation below uses the chart, owner
        /// stack and Y axis that it sets up.
        /// </summary>
        internal override void CompleteWithChart(TradingChart ownerTradingChart)
        {
            base.CompleteWithChart(ownerTradingChart);

            _axisX = OwnerChart.xAxisMain;

            _initPosSeriesAndNegSeries();
        }

        internal override string GetSeriesTitle(Charting.SeriesXY.SeriesBaseXY series)
        {
            return Title;
        }

        /// <summary>
        /// Number of source ticks before the first indicator value, as set by
        /// prepareValuesForApply.
        /// </summary>
        internal override int GetFirstPointIndex(Charting.SeriesXY.SeriesBaseXY series = null)
        {
            return _valuesTickOffsetFromSourceBeginning;
        }

        /// <summary>
        /// Returns calculated indicator values in a double[][] array. Please note that the amount of array arrays is determied by the amount of value arrays the Indicator type in question supports. Also, indicator values are not recalculated upon every call of this method, but rather, the same value arrays are returned that were used to draw the Indicator on the TradingChart.
        /// </summary>
        /// <returns>Indicator values.</returns>
        public override double[][] GetIndicatorValues()
        {
            // The order is close, high, low. A basis line index of 0, 1 or 2 selects from this
            // order.
            return new double[][] { _valuesCloseA, _valuesHiA, _valuesLoA };
        }
        #endregion

        #region Setup and update calculations
        /// <summary>
        /// Setup calculation for Rainbow Oscillator Indicator.
        /// </summary>
        /// <param name="closeCalcBasisData">Close Calc Basis Data used for calculations.</param>
        /// <param name="closeA">Close Calc values calculated from series given in indicator setup.</param>
        /// <param name="hiA">High values calculated from series given in indicator setup.</param>
        /// <param name="loA">Low values calculated from series given in indicator setup.</param>
        internal void prepareValuesForApply(double[] closeCalcBasisData, out double[] closeA, out double[] hiA, out double[] loA)
        {
            // The input length is taken before closeCalcBasisData may be replaced by another
            // indicator's values or an OHLC field. The offset below is therefore measured against
            // the data passed in by the caller.
            int myInputLength = closeCalcBasisData.Length;

            // Reset on every call, so an offset from an earlier basis indicator does not survive a
            // switch back to raw data.
            indicatorOffset = 0;

            if (_source != null)
            {
                double[][] myCalcBasisIndicatorValues = _source.GetIndicatorValues();

                // An out-of-range line index falls back to the first value array, so a stale index
                // never reads past the basis indicator's array set. The corrected index is written
                // back, so later calls use it too.
                if (
                (_seriesIndex < 0)
                ||
                (_seriesIndex + 1 > myCalcBasisIndicatorValues.Length)
                )
                {
                    _seriesIndex = 0;
                }
                closeCalcBasisData = myCalcBasisIndicatorValues[_seriesIndex];
                // Offsets chain: when this indicator is computed from another indicator, that
                // indicator's own extra offset is inherited. This keeps the x positions aligned
                // with the original source.
                indicatorOffset = _source.indicatorOffset;
            }
            else
            {
                if (_ohlcField != null)
                {
                    OhlcData[] myOhlcData = OwnerChart.GetCurrentData();

                    switch (_ohlcField)
                    {
                        case OhlcField.Open:
                            closeCalcBasisData = OhlcDataRoutines.GetOpenValuesFromOhlcData(myOhlcData);
                            break;
                        case OhlcField.High:
                            closeCalcBasisData = OhlcDataRoutines.GetHighValuesFromOhlcData(myOhlcData);
                            break;
                        case OhlcField.Low:
                            closeCalcBasisData = OhlcDataRoutines.GetLowValuesFromOhlcData(myOhlcData);
                            break;
                        case OhlcField.Close:
                            closeCalcBasisData = OhlcDataRoutines.GetCloseValuesFromOhlcData(myOhlcData);
                            break;
                        case OhlcField.Volume:
                            closeCalcBasisData = OhlcDataRoutines.GetVolumeValuesFromOhlcData(myOhlcData);
                            break;
                        case OhlcField.OpenInterest:
                            closeCalcBasisData = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(myOhlcData);
                            break;
                    }
                }
            }

            TechnicalAnalysisRoutines.CalculateRainbowOscillator(closeCalcBasisData, PeriodCount, LookbackPeriods, SmoothingLevels, MovingAverageType,
                    out closeA, out hiA, out loA);

            if (closeA != null)
            {
                // The offset is how many source ticks the calculation consumed before producing
                // its first value. For example, 100 input values and 85 output values give an
                // offset of 15, which getTicksBefore reports so the indicator aligns with the
                // source.
                _valuesTickOffsetFromSourceBeginning = myInputLength - closeA.Length;
            }
            else
            {
                _valuesTickOffsetFromSourceBeginning = 0;
            }
        }

        /// <summary>
        /// Apply values calculated by "prepareValuesForApply" -function.
        /// </summary>
        /// <param name="closeCalcBasisData">Close Calc Basis Data used for calculations.</param>
        /// <param name="closeA">Close Calc values calculated from series given in indicator setup.</param>
        /// <param name="hiA">High value calculated from series given in indicator setup.</param>
        /// <param name="loA">Low value calculated from series given in indicator setup.</param>
        internal void applyValuesAfterPrepare(double[] closeCalcBasisData, double[] closeA, double[] hiA, double[] loA)
        {
            // Both bar collections are emptied first. If the calculation yields no data, no bars
            // from an earlier run stay on screen.
            _indicatorPosSeries.Lines = new Charting.SegmentLine[0];
            _indicatorNegSeries.Lines = new Charting.SegmentLine[0];

            if ((closeCalcBasisData != null) && (closeA != null) && (hiA != null) && (loA != null))
            {
                double[] myX = new double[closeA.Length];

                for (int i = 0; i < closeA.Length; i++)
                {
                    myX[i] = closeCalcBasisData[i + _valuesTickOffsetFromSourceBeginning + indicatorOffset];
                }

                #region Update stock chart
                // These arrays are the ones GetIndicatorValues returns. Other indicators that use
                // this one as a basis read exactly what was drawn, without a recalculation.
                _valuesCloseA = closeA;
                _valuesHiA = hiA;
                _valuesLoA = loA;

                int myPoints = myX.Length;

                // Setup stats
                _myStat.FirstX = myX[0];
                _myStat.LastX = myX[myX.Length - 1];
                _myStat.Count = myPoints;

                _myVerticalBarsReconstruct = new Charting.SeriesXY.LineCollectionData();
                _myVerticalBarsReconstruct.XValues = myX;
                _myVerticalBarsReconstruct.YValues = closeA;

                _myVerticalBarsReconstruct.Lines = new Charting.SeriesXY.LineCollection[closeA.Length];

                // One vertical bar per point, starting from zero.
                Charting.SegmentLine[] myLines = ChartRoutines.MakeLineCollectionVerticalBars(0, myX, closeA);

                var buyLines = new List<Charting.SegmentLine>();
                buyLines.Add(myLines[0]);
                _myVerticalBarsReconstruct.Lines[0] = _indicatorPosSeries;

                var sellLines = new List<Charting.SegmentLine>();
                for (int i = 1; i < myX.Length; i++)
                {
                    // Zero counts as positive, so a flat oscillator value is drawn in the positive
                    // color. Each bar's owning collection is recorded by index, so the reconstruct
                    // data maps every point back to the series that drew it.
                    if (closeA[i] >= 0)
                    {
                        buyLines.Add(myLines[i]);
                        _myVerticalBarsReconstruct.Lines[i] = _indicatorPosSeries;
                        // The historical value slot takes the color of the newest bar only, so it
                        // tracks the sign of the last value.
                        if (i == myX.Length - 1)
                        {
                            _historicalBarIndicSlot.SetValueLabelStyle(PositiveColor);
                        }
                    }
                    else
                    {
                        sellLines.Add(myLines[i]);
                        _myVerticalBarsReconstruct.Lines[i] = _indicatorNegSeries;
                        if (i == myX.Length - 1)
                        {
                            _historicalBarIndicSlot.SetValueLabelStyle(NegativeColor);
                        }
                    }
                }

                _indicatorPosSeries.Lines = buyLines.ToArray();
                _indicatorNegSeries.Lines = sellLines.ToArray();

                Charting.SeriesXY.HighLowSeriesPoint[] myHiLoPoints = new Charting.SeriesXY.HighLowSeriesPoint[myPoints];

                // Update "prices"
                for (int i = 0; i < myPoints; i++)
                {
                    myHiLoPoints[i].X = myX[i];
                    myHiLoPoints[i].YHigh = hiA[i];
                    myHiLoPoints[i].YLow = loA[i];
                }

                _indicatorLoSeries.Points = myHiLoPoints;

                _historicalBarIndicSlot.SetValue(closeA[closeA.Length - 1]);
                _indicHiBarIndicSlot.SetValue(hiA[hiA.Length - 1]);
                _indicLoBarIndicSlot.SetValue(loA[loA.Length - 1]);

                #endregion

                Update(IndicatorUpdateFlags.Appearance);
            }
            else
            {
                _indicatorLoSeries.Clear();
                // double.MaxValue is written to the value slots when there is nothing to show,
                // instead of leaving the last value from an earlier calculation.
                _historicalBarIndicSlot.SetValue(double.MaxValue);
                _indicHiBarIndicSlot.SetValue(double.MaxValue);
                _indicLoBarIndicSlot.SetValue(double.MaxValue);
            }

            // Every indicator on the chart is notified after this one changes. Indicators computed
            // from this one can then recalculate from the new arrays.
            foreach (Indicator myInd in OwnerChart.Indicators)
            {
                myInd.SignalDataChange(this);
            }

            bool ignoredBool = false;
            // The Y axis is refit after every apply, because the oscillator range changes with its
            // settings and the data.
            yAxisSeg.Fit(0, out ignoredBool, false, false);
        }
        #endregion

        #region ILineSettings
        internal override void SetValueLabelStyle(ValueLabelType valueLabelsDisplay)
        {
            _historicalBarIndicSlot.ConfigValueLabelType(valueLabelsDisplay);
            _indicHiBarIndicSlot.ConfigValueLabelType(valueLabelsDisplay);
            _indicLoBarIndicSlot.ConfigValueLabelType(valueLabelsDisplay);
        }

        /// <summary>
        /// Bar width in pixels, derived from the X spacing of the drawn points.
        /// </summary>
        float ILineSettings.GetWidth()
        {
            float myMaxBarWidthPx = 10;
            // With one point or none there is no spacing to measure, so the 10 px default is used.
            // The stats set in applyValuesAfterPrepare must be current for this to match the drawn
            // bars.
            if (_myStat.Count > 1)
                myMaxBarWidthPx = (float)Math.Floor((double)(_axisX.ValueToCoord(_myStat.LastX, true) - _axisX.ValueToCoord(_myStat.FirstX, true)) / (_myStat.Count - 1));
            if (myMaxBarWidthPx > 10)
                myMaxBarWidthPx = 10;
            // The bar width is kept between 1 and 10 pixels. Above 1 pixel, half a pixel is taken
            // off to leave a visible gap between neighbouring bars. For example, points 7.8 px
            // apart floor to 7 and give 6.5.
            if (myMaxBarWidthPx < 1.0f)
                myMaxBarWidthPx = 1.0f;
            else
                myMaxBarWidthPx -= 0.5f;

            return myMaxBarWidthPx;
        }

        void ILineSettings.SetWidth(float histBarPx)
        {
            // Floor minus half a pixel matches the gap rule in getBarWidth, so bars drawn as thick
            // vertical lines do not touch.
            _indicatorPosSeries.LineStyle.Width = Math.Floor(histBarPx) - 0.5f;
            _indicatorNegSeries.LineStyle.Width = Math.Floor(histBarPx) - 0.5f;
        }

        void ILineSettings.SetColor(Color clr, string name)
        {
            _indicatorBarSeries.Fill.Color = clr;
            _indicatorBarSeries.Title.Text = name;
        }

        bool ILineSettings.IsVisible()
        {
            // Bars in this indicator are always split into a positive and a negative series.
            return true;
        }

        Charting.SeriesXY.LineCollectionData ILineSettings.GetOwner()
        {
            return _myVerticalBarsReconstruct;
        }
        #endregion

        #region Properties
        #region Public Properties
        /// <summary>
        /// Gets or sets the number of time periods used for calculating the series of moving averages.
        /// </summary>
        [Description("The number of time periods used for calculating the series of moving averages.")]
        [System.ComponentModel.DefaultValue(typeof(int), "2")]
        public int PeriodCount
        {
            get { return (int)GetValue(PeriodCountProperty); }
            set { SetValue(PeriodCountProperty, value); }
        }

        /// <summary>
        /// Gets or sets how many time periods are checked when finding out the highest and lowest prices.
        /// </summary>
        [Description("Gets or sets how many time periods are checked when finding out the highest and lowest prices.")]
        [System.ComponentModel.DefaultValue(typeof(int), "10")]
        public int LookbackPeriods
        {
            get { return (int)GetValue(LookbackPeriodsProperty); }
            set { SetValue(LookbackPeriodsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the number of times the oscillator is smoothed by calculating a moving average.
        /// </summary>
        [Description("The number of times the oscillator is smoothed by calculating a moving average.")]
        [System.ComponentModel.DefaultValue(typeof(int), "10")]
        public int SmoothingLevels
        {
            get { return (int)GetValue(SmoothingLevelsProperty); }
            set { SetValue(SmoothingLevelsProperty, value); }
        }

        /// <summary>
        /// Gets or sets which moving average type is used for calculating the series of averages.
        /// </summary>
        [Description("Gets or sets which moving average type is used for calculating the series of averages.")]
        [System.ComponentModel.DefaultValue(_defMovingAverageType)]
        public MovingAverageType MovingAverageType
        {
            get { return (MovingAverageType)GetValue(MovingAverageTypeProperty); }
            set { SetValue(MovingAverageTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the area between the high and low lines is colored.
        /// </summary>
        [Description("Gets or sets whether the area between the high and low lines is colored.")]
        [System.ComponentModel.DefaultValue(typeof(bool), "True")]
        public bool FillEnabled
        {
            get { return (bool)GetValue(FillEnabledProperty); }
            set { SetValue(FillEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets the color of the bullish thermometer bars.
        /// </summary>
        [Description("Gets or sets the color of the bullish thermometer bars.")]
        public Color PositiveColor
        {
            get { return (Color)GetValue(PositiveColorProperty); }
            set { SetValue(PositiveColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the color of the bearish thermometer bars.
        /// </summary>
        [Description("Gets or sets the color of the bearish thermometer bars.")]
        public Color NegativeColor
        {
            get { return (Color)GetValue(NegativeColorProperty); }
            set { SetValue(NegativeColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the width of the oscillator high and low lines.
        /// </summary>
        [Description("Gets or sets the width of the oscillator high and low lines.")]
        [System.ComponentModel.DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the series is clipped outside the segment it belongs to.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [System.ComponentModel.DefaultValue(typeof(bool), "True")]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }
        #endregion
        #endregion

        #region Dependency properties
        /// <summary>
        /// <para>Dependency property: definition for property that is backed by the LightningChart dependency property system</para>
        /// <para>Corresponds to the public property <see cref="PeriodCount"/>.</para>
        /// <para>See: <a href="http://msdn.microsoft.com/en-us/library/ms752914.aspx">Dependency properties overview</a></para>
        /// </summary>
        public static readonly DependencyProperty PeriodCountProperty = DependencyProperty.Register("PeriodCount", typeof(int), typeof(RainbowOscillator), new PropertyMetadata(2, periodCountPropertyChanged));
        private static void periodCountPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            RainbowOscillator myTarget = (RainbowOscillator)source;
            // Before initialize has created the series there is nothing to redraw; the new value
            // is used when the indicator is first calculated.
            if (myTarget._indicatorPosSeries == null || myTarget._indicatorNegSeries == null || myTarget._indicatorLoSeries == null)
                return;

            // Values below 1 are raised to 1. Assigning the property here fires this handler again
            // with the corrected value, which then requests the data update.
            if ((int)e.NewValue < 1)
                myTarget.PeriodCount = 1;
            myTarget.Update(IndicatorUpdateFlags.Data);
        }

        /// <summary>
        /// <para>Dependency property: definition for property that is backed by the LightningChart dependency property system</para>
        /// <para>Corresponds to the public property <see cref="LookbackPeriods"/>.</para>
        /// <para>See: <a href="http://msdn.microsoft.com/en-us/library/ms752914.aspx">Dependency properties overview</a></para>
        /// </summary>
        public static readonly DependencyProperty LookbackPeriodsProperty = DependencyProperty.Register("LookbackPeriods", typeof(int), typeof(RainbowOscillator), new PropertyMetadata(10, lookbackPeriodsPropertyChanged));
        private static void lookbackPeriodsPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            RainbowOscillator myTarget = (RainbowOscillator)source;
            if (myTarget._indicatorPosSeries == null || myTarget._indicatorNegSeries == null || myTarget._indicatorLoSeries == null)
                return;

            // Values below 1 are raised to 1, as for PeriodCount; the reassignment fires this
            // handler again.
            if ((int)e.NewValue < 1)
                myTarget.LookbackPeriods = 1;
            myTarget.Update(IndicatorUpdateFlags.Data);
        }

        /// <summary>
        /// <para>Dependency property: definition for property that is backed by the LightningChart dependency property system</para>
        /// <para>Corresponds to the public property <see cref="SmoothingLevels"/>.</para>
        /// <para>See: <a href="http://msdn.microsoft.com/en-us/library/ms752914.aspx">Dependency properties overview</a></para>
        /// </summary>
        public static readonly DependencyProperty SmoothingLevelsProperty = DependencyProperty.Register("SmoothingLevels", typeof(int), typeof(RainbowOscillator), new PropertyMetadata(10, smoothingLevelsPropertyChanged));
        private static void smoothingLevelsPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            RainbowOscillator myTarget = (RainbowOscillator)source;
            if (myTarget._indicatorPosSeries == null || myTarget._indicatorNegSeries == null || myTarget._indicatorLoSeries == null)
                return;

            // Values below 1 are raised to 1; the reassignment fires this handler again.
            if ((int)e.NewValue < 1)
                myTarget.SmoothingLevels = 1;
            myTarget.Update(IndicatorUpdateFlags.Data);
        }

        /// <summary>
        /// <para>Dependency property: definition for property that is backed by the LightningChart dependency property system</para>
        /// <para>Corresponds to the public property <see cref="MovingAverageType"/>.</para>
        /// <para>See: <a href="http://msdn.microsoft.com/en-us/library/ms752914.aspx">Dependency properties overview</a></para>
        /// </summary>
        public static readonly DependencyProperty MovingAverageTypeProperty = DependencyProperty.Register("MovingAverageType", typeof(MovingAverageType), typeof(RainbowOscillator), new PropertyMetadata(_defMovingAverageType, movingAverageTypePropertyChanged));
        private static void movingAverageTypePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            RainbowOscillator myTarget = (RainbowOscillator)source;
            if (myTarget._indicatorPosSeries == null || myTarget._indicatorNegSeries == null || myTarget._indicatorLoSeries == null)
                return;
            myTarget.Update(IndicatorUpdateFlags.Data);
        }

        /// <summary>
        /// <para>Dependency property: definition for property that is backed by the LightningChart dependency property system</para>
        /// <para>Corresponds to the public property <see cref="PositiveColor"/>.</para>
        /// <para>See: <a href="http://msdn.microsoft.com/en-us/library/ms752914.aspx">Dependency properties overview</a></para>
        /// </summary>
        public static readonly DependencyProperty PositiveColorProperty = DependencyProperty.Register("PositiveColor", typeof(Color), typeof(RainbowOscillator), new PropertyMetadata(Definitions.AppearanceSettings.CandleUpColor, positiveColorPropertyChanged));
        private static void positiveColorPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            RainbowOscillator myTarget = (RainbowOscillator)source;
            if (myTarget._indicatorPosSeries == null)
                return;

            // The change is deferred until the owner stack is valid, because it touches series and
            // slots that belong to that stack.
            myTarget.Begin_InternalChange(() =>
            {
                // The slot is recolored only when it is not currently showing the negative color,
                // that is, when the newest bar is not negative. A color change then never hides a
                // negative last value.
                if (myTarget._historicalBarIndicSlot != null && myTarget._historicalBarIndicSlot.LineObject.LineStyle.Color != myTarget.NegativeColor)
                    myTarget._historicalBarIndicSlot.SetValueLabelStyle((Color)e.NewValue);

                Color newColor = (Color)e.NewValue;
                myTarget._indicatorPosSeries.LineStyle.Color = newColor;
                myTarget._indicatorLoSeries.LineStyleHigh.Color = newColor;
                myTarget._indicatorLoSeries.ExceedColor = Color.FromArgb(50, newColor.R, newColor.G, newColor.B);
                myTarget._indicHiBarIndicSlot.SetValueLabelStyle((Color)e.NewValue);
                myTarget.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// <para>Dependency property: definition for property that is backed by the LightningChart dependency property system</para>
        /// <para>Corresponds to the public property <see cref="NegativeColor"/>.</para>
        /// <para>See: <a href="http://msdn.microsoft.com/en-us/library/ms752914.aspx">Dependency properties overview</a></para>
        /// </summary>
        public static readonly DependencyProperty NegativeColorProperty = DependencyProperty.Register("NegativeColor", typeof(Color), typeof(RainbowOscillator), new PropertyMetadata(Definitions.AppearanceSettings.CandleDownColor, negativeColorPropertyChanged));
        private static void negativeColorPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            RainbowOscillator myTarget = (RainbowOscillator)source;
            if (myTarget._indicatorNegSeries == null)
                return;

            myTarget.Begin_InternalChange(() =>
            {
                // Mirror of the positive case: the slot is recolored only when the newest bar is
                // not showing the positive color.
                if (myTarget._historicalBarIndicSlot != null && myTarget._historicalBarIndicSlot.LineObject.LineStyle.Color != myTarget.PositiveColor)
                    myTarget._historicalBarIndicSlot.SetValueLabelStyle((Color)e.NewValue);

                Color newColor = (Color)e.NewValue;
                myTarget._indicatorNegSeries.LineStyle.Color = newColor;
                myTarget._indicatorLoSeries.LineStyleLow.Color = newColor;
                myTarget._indicatorLoSeries.DeceedColor = Color.FromArgb(50, newColor.R, newColor.G, newColor.B);
                myTarget._indicLoBarIndicSlot.SetValueLabelStyle((Color)e.NewValue);
                myTarget.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// <para>Dependency property: definition for property that is backed by the LightningChart dependency property system</para>
        /// <para>Corresponds to the public property <see cref="FillEnabled"/>.</para>
        /// <para>See: <a href="http://msdn.microsoft.com/en-us/library/ms752914.aspx">Dependency properties overview</a></para>
        /// </summary>
        public static readonly DependencyProperty FillEnabledProperty = DependencyProperty.Register("FillEnabled", typeof(bool), typeof(RainbowOscillator), new PropertyMetadata(true, fillEnabledPropertyChanged));
        private static void fillEnabledPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            RainbowOscillator myTarget = (RainbowOscillator)source;

            if (myTarget._indicatorLoSeries == null)
                return;

            // Deferred until the owner stack is valid, because it changes a series that belongs to
            // that stack.
            myTarget.Begin_InternalChange(() =>
            {
                if ((bool)e.NewValue)
                    myTarget._indicatorLoSeries.Fill.Style = Charting.RectFillStyle.ColorOnly;
                else
                    myTarget._indicatorLoSeries.Fill.Style = Charting.RectFillStyle.None;

                myTarget._indicatorLoSeries.UseLimits = (bool)e.NewValue;

                myTarget.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// <para>Dependency property: definition for property that is backed by the LightningChart dependency property system</para>
        /// <para>Corresponds to the public property <see cref="LineWidth"/>.</para>
        /// <para>See: <a href="http://msdn.microsoft.com/en-us/library/ms752914.aspx">Dependency properties overview</a></para>
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register("LineWidth", typeof(double), typeof(RainbowOscillator), new PropertyMetadata(2.0, lineWidthPropertyChanged));
        private static void lineWidthPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            RainbowOscillator myTarget = (RainbowOscillator)source;

            if (myTarget._indicatorLoSeries == null)
                return;

            myTarget.Begin_InternalChange(() =>
            {
                myTarget._indicatorLoSeries.LineStyleHigh.Width = (double)e.NewValue;
                myTarget._indicatorLoSeries.LineStyleLow.Width = (double)e.NewValue;

                myTarget.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        /// <summary>
        /// <para>Dependency property: definition for property that is backed by the LightningChart dependency property system</para>
        /// <para>Corresponds to the public property <see cref="LimitYToStackSegment"/>.</para>
        /// <para>See: <a href="http://msdn.microsoft.com/en-us/library/ms752914.aspx">Dependency properties overview</a></para>
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register("LimitYToStackSegment", typeof(bool), typeof(RainbowOscillator), new PropertyMetadata(true, limitYToStackSegmentPropertyChanged));
        private static void limitYToStackSegmentPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            RainbowOscillator myTarget = (RainbowOscillator)source;

            if (myTarget._indicatorPosSeries == null || myTarget._indicatorNegSeries == null || myTarget._indicatorLoSeries == null)
                return;

            myTarget.Begin_InternalChange(() =>
            {
                // Clipping is applied to every series and all three value slots, so no part of the
                // indicator draws outside its segment while the rest is clipped.
                myTarget._indicatorPosSeries.LimitYToStackSegment = myTarget._indicatorNegSeries.LimitYToStackSegment = (bool)e.NewValue;
                myTarget._indicatorLoSeries.LimitYToStackSegment = (bool)e.NewValue;

                myTarget._historicalBarIndicSlot.SetHidden((bool)e.NewValue);
                myTarget._indicHiBarIndicSlot.SetHidden((bool)e.NewValue);
                myTarget._indicLoBarIndicSlot.SetHidden((bool)e.NewValue);

                myTarget.Update(IndicatorUpdateFlags.Appearance);
            });
        }
        #endregion

    }
}

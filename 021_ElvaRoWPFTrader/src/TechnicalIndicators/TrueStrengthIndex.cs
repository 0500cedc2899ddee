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
    /// True Strength Index (TSI). Basic buy /sell signal generator, which is based on the True Strength Index values crossing signal line.
    /// </summary>
    public class TrueStrengthIndex : SegmentIndicator
    {
        private const string _signalLineTitle = "Signal";
        internal PointLineSeries _trueStrengthIndexLineSeries;
        internal PointLineSeries _signalLineSeries;
        internal AxisX _logicAxisX;

        internal ValueLabelLine _ownValueLabel;
        internal ValueLabelLine _ownValueLabelSignal;

        internal int _trueStrengthIndexOffsetOnLogicAxisX = 0;
        internal int _signalLineOffsetOnLogicAxisX = 0;

        const MovingAverageType _firstSmoothMovingAverageDefault = MovingAverageType.ExponentialMovingAverage;
        const MovingAverageType _doubleSmoothMovingAverageDefault = MovingAverageType.ExponentialMovingAverage;
        const MovingAverageType _signalMovingAverageDefault = MovingAverageType.ExponentialMovingAverage;

        const string _titleDefault = "TSI";


        #region DependencyProperties

        #region PriceChangePeriods (int)
        /// <summary>
        /// Dependency property.
        /// The number of time periods used to calculate the price change (value - value n periods ago).
        /// </summary>
        [Description("The number of time periods used to calculate the price change (value - value n periods ago).")]
        [DefaultValue(typeof(int), "1")]
        public int PriceChangePeriods
        {
            get { return (int)GetValue(PriceChangePeriodsProperty); }
            set { SetValue(PriceChangePeriodsProperty, value); }
        }

        /// <summary>
        /// Dependency property.
        /// The number of time periods used to calculate the price change (value - value n periods ago).
        /// </summary>
        public static readonly DependencyProperty PriceChangePeriodsProperty = DependencyProperty.Register(
            "PriceChangePeriods",
            typeof(int),
            typeof(TrueStrengthIndex),
            new PropertyMetadata(1, OnPriceChangePeriodsChanged)
        );


        /// <summary>
        /// PriceChangePeriodsProperty's property changed handler.
        /// </summary>
        private static void OnPriceChangePeriodsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TrueStrengthIndex self = (TrueStrengthIndex)sender;
            // The handlers run before the series exist, so nothing is recalculated until the
            // indicator has been added to a segment.
            if (self._trueStrengthIndexLineSeries == null || self._signalLineSeries == null) { return; }
            // A value below 1 is reset to 1. That SetValue re-enters this handler with 1 before
            // the Update below also runs.
            if ((int)e.NewValue < 1) { self.PriceChangePeriods = 1; }

            self.Update(IndicatorUpdateFlags.Data);
        }

        #endregion


        #region FirstSmoothPeriods (int)
        /// <summary>
        /// Dependency property.
        /// The number of time periods used to calculate the first smoothing.
        /// </summary>
        [Description("The number of time periods used to calculate the first smoothing.")]
        [DefaultValue(typeof(int), "25")]
        public int FirstSmoothPeriods
        {
            get { return (int)GetValue(FirstSmoothPeriodsProperty); }
            set { SetValue(FirstSmoothPeriodsProperty, value); }
        }

        /// <summary>
        /// Dependency property.
        /// The number of time periods used to calculate the first smoothing.
        /// </summary>
        public static readonly DependencyProperty FirstSmoothPeriodsProperty = DependencyProperty.Register(
            "FirstSmoothPeriods",
            typeof(int),
            typeof(TrueStrengthIndex),
            new PropertyMetadata(25, OnFirstSmoothPeriodsChanged)
        );


        /// <summary>
        /// FirstSmoothPeriodsProperty's property changed handler.
        /// </summary>
        private static void OnFirstSmoothPeriodsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TrueStrengthIndex self = (TrueStrengthIndex)sender;
            if (self._trueStrengthIndexLineSeries == null || self._signalLineSeries == null) { return; }
            // A value below 1 is reset to 1. Writing the property back re-runs this handler with
            // the clamped value.
            if ((int)e.NewValue < 1) { self.FirstSmoothPeriods = 1; }

            self.Update(IndicatorUpdateFlags.Data);
        }

        #endregion


        #region DoubleSmoothPeriods (int)
        /// <summary>
        /// Dependency property.
        /// The number of time periods used to calculate the second (double) smoothing.
        /// </summary>
        [Description("The number of time periods used to calculate the second (double) smoothing.")]
        [DefaultValue(typeof(int), "13")]
        public int DoubleSmoothPeriods
        {
            get { return (int)GetValue(DoubleSmoothPeriodsProperty); }
            set { SetValue(DoubleSmoothPeriodsProperty, value); }
        }

        /// <summary>
        /// Dependency property.
        /// The number of time periods used to calculate the double smoothing.
        /// </summary>
        public static readonly DependencyProperty DoubleSmoothPeriodsProperty = DependencyProperty.Register(
            "DoubleSmoothPeriods",
            typeof(int),
            typeof(TrueStrengthIndex),
            new PropertyMetadata(13, OnDoubleSmoothPeriodsChanged)
        );


        /// <summary>
        /// DoubleSmoothPeriodsProperty's property changed handler.
        /// </summary>
        private static void OnDoubleSmoothPeriodsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TrueStrengthIndex self = (TrueStrengthIndex)sender;
            if (self._trueStrengthIndexLineSeries == null || self._signalLineSeries == null) { return; }
            // A value below 1 is reset to 1. Writing the property back re-runs this handler with
            // the clamped value.
            if ((int)e.NewValue < 1) { self.DoubleSmoothPeriods = 1; }

            self.Update(IndicatorUpdateFlags.Data);
        }

        #endregion


        #region SignalPeriods (int)
        /// <summary>
        /// Dependency property.
        /// The number of time periods used to calculate the Signal line.
        /// </summary>
        [Description("The number of time periods used to calculate the Signal line.")]
        [DefaultValue(typeof(int), "13")]
        public int SignalPeriods
        {
            get { return (int)GetValue(SignalPeriodsProperty); }
            set { SetValue(SignalPeriodsProperty, value); }
        }

        /// <summary>
        /// Dependency property.
        /// The number of time periods used to calculate the Signal line.
        /// </summary>
        public static readonly DependencyProperty SignalPeriodsProperty = DependencyProperty.Register(
            "SignalPeriods",
            typeof(int),
            typeof(TrueStrengthIndex),
            new PropertyMetadata(13, OnSignalPeriodsChanged)
        );


        /// <summary>
        /// SignalPeriodsProperty's property changed handler.
        /// </summary>
        private static void OnSignalPeriodsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TrueStrengthIndex self = (TrueStrengthIndex)sender;
            if (self._trueStrengthIndexLineSeries == null || self._signalLineSeries == null) { return; }
            // A value below 1 is reset to 1. Writing the property back re-runs this handler with
            // the clamped value.
            if ((int)e.NewValue < 1) { self.SignalPeriods = 1; }

            self.Update(IndicatorUpdateFlags.Data);
        }

        #endregion


        #region FirstSmoothMovingAverage (MovingAverageType)
        /// <summary>
        /// Dependency property.
        /// Gets or sets which moving average is used during the first smoothing.
        /// </summary>
        [Description("Gets or sets which moving average is used during the first smoothing.")]
        [DefaultValue(_firstSmoothMovingAverageDefault)]
        public MovingAverageType FirstSmoothMovingAverage
        {
            get { return (MovingAverageType)GetValue(FirstSmoothMovingAverageProperty); }
            set { SetValue(FirstSmoothMovingAverageProperty, value); }
        }

        /// <summary>
        /// Dependency property.
        /// Gets or sets which moving average is used during the first smoothing.
        /// </summary>
        public static readonly DependencyProperty FirstSmoothMovingAverageProperty = DependencyProperty.Register(
            "FirstSmoothMovingAverage",
            typeof(MovingAverageType),
            typeof(TrueStrengthIndex),
            new PropertyMetadata(_firstSmoothMovingAverageDefault, OnFirstSmoothMovingAverageChanged)
        );


        /// <summary>
        /// FirstSmoothMovingAverageProperty's property changed handler.
        /// </summary>
        private static void OnFirstSmoothMovingAverageChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TrueStrengthIndex self = (TrueStrengthIndex)sender;
            // A changed smoothing type only needs a data recalculation, and only once the series
            // exist.
            if (self._trueStrengthIndexLineSeries == null || self._signalLineSeries == null) { return; }

            self.Update(IndicatorUpdateFlags.Data);
        }

        #endregion


        #region DoubleSmoothMovingAverage (MovingAverageType)
        /// <summary>
        /// Dependency property.
        /// Gets or sets which moving average is used during the second (double) smoothing.
        /// </summary>
        [Description("Gets or sets which moving average is used during the second (double) smoothing.")]
        [DefaultValue(_doubleSmoothMovingAverageDefault)]
        public MovingAverageType DoubleSmoothMovingAverage
        {
            get { return (MovingAverageType)GetValue(DoubleSmoothMovingAverageProperty); }
            set { SetValue(DoubleSmoothMovingAverageProperty, value); }
        }

        /// <summary>
        /// Dependency property.
        /// Gets or sets which moving average is used during the second (double) smoothing.
        /// </summary>
        public static readonly DependencyProperty DoubleSmoothMovingAverageProperty = DependencyProperty.Register(
            "DoubleSmoothMovingAverage",
            typeof(MovingAverageType),
            typeof(TrueStrengthIndex),
            new PropertyMetadata(_doubleSmoothMovingAverageDefault, OnDoubleSmoothMovingAverageChanged)
        );


        /// <summary>
        /// DoubleSmoothMovingAverageProperty's property changed handler.
        /// </summary>
        private static void OnDoubleSmoothMovingAverageChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TrueStrengthIndex self = (TrueStrengthIndex)sender;
            if (self._trueStrengthIndexLineSeries == null || self._signalLineSeries == null) { return; }

            self.Update(IndicatorUpdateFlags.Data);
        }

        #endregion


        #region SignalMovingAverage (MovingAverageType)
        /// <summary>
        /// Dependency property.
        /// Gets or sets which moving average is used to calculate the Signal line.
        /// </summary>
        [Description("Gets or sets which moving average is used to calculate the Signal line.")]
        [DefaultValue(_signalMovingAverageDefault)]
        public MovingAverageType SignalMovingAverage
        {
            get { return (MovingAverageType)GetValue(SignalMovingAverageProperty); }
            set { SetValue(SignalMovingAverageProperty, value); }
        }

        /// <summary>
        /// Dependency property.
        /// Gets or sets which moving average is used to calculate the Signal line.
        /// </summary>
        public static readonly DependencyProperty SignalMovingAverageProperty = DependencyProperty.Register(
            "SignalMovingAverage",
            typeof(MovingAverageType),
            typeof(TrueStrengthIndex),
            new PropertyMetadata(_signalMovingAverageDefault, OnSignalMovingAverageChanged)
        );


        /// <summary>
        /// SignalMovingAverageProperty's property changed handler.
        /// </summary>
        private static void OnSignalMovingAverageChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TrueStrengthIndex self = (TrueStrengthIndex)sender;
            if (self._trueStrengthIndexLineSeries == null || self._signalLineSeries == null) { return; }

            self.Update(IndicatorUpdateFlags.Data);
        }

        #endregion


        #region LineColor (Color)
        /// <summary>
        /// Dependency property.
        /// Gets or sets the color of the True Strength Index line.
        /// </summary>
        [Description("Gets or sets the color of the True Strength Index line.")]
        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }

        /// <summary>
        /// Dependency property.
        /// Gets or sets the color of the True Strength Index line.
        /// </summary>
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register(
            "LineColor",
            typeof(Color),
            typeof(TrueStrengthIndex),
            new PropertyMetadata(Definitions.AppearanceSettings.IndicatorCyan, OnLineColorChanged)
        );


        /// <summary>
        /// LineColorProperty's property changed handler.
        /// </summary>
        private static void OnLineColorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TrueStrengthIndex self = (TrueStrengthIndex)sender;
            if (self._trueStrengthIndexLineSeries == null || self._signalLineSeries == null) { return; }

            // Style changes are deferred until the chart has finished its current update, so the
            // series are not touched mid-update.
            self.Begin_InternalChange(() =>
            {
                // The TSI line keeps the shared LineWidth; only its colour changes here.
                ChartRoutines.UpdateLineAndPointStyle(self._trueStrengthIndexLineSeries, self.LineWidth, (Color)e.NewValue);
                // The value label takes the line's colour so the two can be matched visually.
                self._ownValueLabel.SetValueLabelStyle((Color)e.NewValue);

                self.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        #endregion


        #region SignalLineColor (Color)
        /// <summary>
        /// Dependency property.
        /// Gets or sets the color of the Signal line.
        /// </summary>
        [Description("Gets or sets the color of the Signal line.")]
        public Color SignalLineColor
        {
            get { return (Color)GetValue(SignalLineColorProperty); }
            set { SetValue(SignalLineColorProperty, value); }
        }

        /// <summary>
        /// Dependency property.
        /// Gets or sets the color of the Signal line.
        /// </summary>
        public static readonly DependencyProperty SignalLineColorProperty = DependencyProperty.Register(
            "SignalLineColor",
            typeof(Color),
            typeof(TrueStrengthIndex),
            new PropertyMetadata(Definitions.AppearanceSettings.IndicatorSignalLight, OnSignalLineColorChanged)
        );


        /// <summary>
        /// SignalLineColorProperty's property changed handler.
        /// </summary>
        private static void OnSignalLineColorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TrueStrengthIndex self = (TrueStrengthIndex)sender;
            if (self._trueStrengthIndexLineSeries == null || self._signalLineSeries == null) { return; }

            self.Begin_InternalChange(() =>
            {
                // The signal line keeps the shared LineWidth; only its colour changes here.
                ChartRoutines.UpdateLineAndPointStyle(self._signalLineSeries, self.LineWidth, (Color)e.NewValue);
                self._ownValueLabelSignal.SetValueLabelStyle((Color)e.NewValue);

                self.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        #endregion


        #region LineWidth (double)
        /// <summary>
        /// Dependency property.
        /// Gets or sets the line's width.
        /// </summary>
        [Description("Gets or sets the width of the indicator lines.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }

        /// <summary>
        /// Dependency property.
        /// Gets or sets the line's width.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register(
            "LineWidth",
            typeof(double),
            typeof(TrueStrengthIndex),
            new PropertyMetadata(2.0, OnLineWidthChanged)
        );


        /// <summary>
        /// LineWidthProperty's property changed handler.
        /// </summary>
        private static void OnLineWidthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TrueStrengthIndex self = (TrueStrengthIndex)sender;
            if (self._trueStrengthIndexLineSeries == null || self._signalLineSeries == null) { return; }

            self.Begin_InternalChange(() =>
            {
                // One width applies to both lines, and each keeps its own colour.
                ChartRoutines.UpdateLineAndPointStyle(self._trueStrengthIndexLineSeries, (double)e.NewValue, self.LineColor);
                ChartRoutines.UpdateLineAndPointStyle(self._signalLineSeries, (double)e.NewValue, self.SignalLineColor);

                self.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        #endregion


        #region LimitYToStackSegment (bool)
        /// <summary>
        /// Dependency property.
        /// Indicator is clipped outside the segment it belongs to.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }

        /// <summary>
        /// Dependency property.
        /// Indicator is clipped outside the segment it belongs to.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register(
            "LimitYToStackSegment",
            typeof(bool),
            typeof(TrueStrengthIndex),
            new PropertyMetadata(true, OnLimitYToStackSegmentChanged)
        );


        /// <summary>
        /// LimitYToStackSegmentProperty's property changed handler.
        /// </summary>
        private static void OnLimitYToStackSegmentChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TrueStrengthIndex self = (TrueStrengthIndex)sender;
            if (self._trueStrengthIndexLineSeries == null || self._signalLineSeries == null) { return; }

            self.Begin_InternalChange(() =>
            {
                // Both lines and both value labels get the same clipping, so they never disagree
                // about the segment bounds.
                self._trueStrengthIndexLineSeries.LimitYToStackSegment = self._signalLineSeries.LimitYToStackSegment = (bool)e.NewValue;
                self._ownValueLabel.SetHidden((bool)e.NewValue);
                self._ownValueLabelSignal.SetHidden((bool)e.NewValue);

                self.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        #endregion

        #endregion


        /// <summary>
        /// Constructor.
        /// </summary>
        public TrueStrengthIndex()
            : base(null, null)
        {
            // These defaults are applied before the indicator is added to a segment. The change
            // handlers return early at that point, so only the stored values are set.
            this.Title = _titleDefault;

            this.LineColor = Definitions.AppearanceSettings.IndicatorCyan;
            this.SignalLineColor = Definitions.AppearanceSettings.IndicatorSignalLight;
        }


        /// <summary>
        /// Builds both line series and both value labels on the segment's logic X axis and Y axis.
        /// It expects _chart, _stackSegment and _logicAxisX to be set already, which
        /// OnAddedtoSegment does first.
        /// </summary>
        private void CreateIndicatorSeries()
        {
            #region True Strength Index line
            _trueStrengthIndexLineSeries = new PointLineSeries(this.OwnerView, _logicAxisX, this.yAxisSeg);
            _trueStrengthIndexLineSeries.LineStyle.Width = LineWidth;
            _trueStrengthIndexLineSeries.Title.Text = this.Title;
            // Tag points back to this indicator so code handling a series can find its owner.
            _trueStrengthIndexLineSeries.Tag = this;
            OwnerView.PointLineSeries.Add(_trueStrengthIndexLineSeries);
            #endregion

            #region Signal line
            _signalLineSeries = new PointLineSeries(this.OwnerView, _logicAxisX, this.yAxisSeg);
            _signalLineSeries.LineStyle.Width = LineWidth;
            _signalLineSeries.Title.Text = _signalLineTitle;
            _signalLineSeries.Tag = this;
            OwnerView.PointLineSeries.Add(_signalLineSeries);
            #endregion

            // Creation copies the current property values, because any property changes made
            // before this point were not applied to any series.
            _trueStrengthIndexLineSeries.LimitYToStackSegment = _signalLineSeries.LimitYToStackSegment = this.LimitYToStackSegment;

            ChartRoutines.UpdateLineAndPointStyle(_trueStrengthIndexLineSeries, this.LineWidth, this.LineColor);
            ChartRoutines.UpdateLineAndPointStyle(_signalLineSeries, this.LineWidth, this.SignalLineColor);

            // 0 to 100 is only the starting Y range for the segment.
            this.yAxisSeg.SetRange(0, 100);
            this.yAxisSeg.Title.Text = Title;

            // Each line has its own value label so the last TSI value and the last signal value
            // are shown separately.
            this._ownValueLabel = new ValueLabelLine(this.OwnerChart, _logicAxisX, this.yAxisSeg);
            this._ownValueLabel.SetValueLabelStyle(this.LineColor);
            this._ownValueLabel.SetHidden(this.LimitYToStackSegment);
            this.OwnerChart.volumeGridLines.Add(this._ownValueLabel);

            this._ownValueLabelSignal = new ValueLabelLine(this.OwnerChart, _logicAxisX, this.yAxisSeg);
            this._ownValueLabelSignal.SetValueLabelStyle(this.SignalLineColor);
            this._ownValueLabelSignal.SetHidden(this.LimitYToStackSegment);
            this.OwnerChart.volumeGridLines.Add(this._ownValueLabelSignal);

            // Marks the series as created, which later updates can check.
            IsInitialized = true;
        }


        /// <summary>
        /// The base call must run first, because it provides _stackSegment and _chart, which the
        /// series creation uses.
        /// </summary>
        internal override void CompleteWithChart(TradingChart owner)
        {
            base.CompleteWithChart(owner);

            this._logicAxisX = OwnerChart.xAxisMain;

            this.CreateIndicatorSeries();
        }


        /// <summary>
        /// Each series is removed from the chart before it is disposed, and the base removal runs
        /// last after this indicator's own objects are released.
        /// </summary>
        internal override void OnRemove()
        {
            this.OwnerView.PointLineSeries.Remove(this._trueStrengthIndexLineSeries);
            this._trueStrengthIndexLineSeries.Dispose();

            this.OwnerView.PointLineSeries.Remove(this._signalLineSeries);
            this._signalLineSeries.Dispose();

            this._ownValueLabel.Close();

            this._ownValueLabelSignal.Close();

            base.OnRemove();
        }


        /// <summary>
        /// Any series other than the signal line, including null, is reported with the indicator
        /// title.
        /// </summary>
        internal override string GetSeriesTitle(SeriesBaseXY series)
        {
            if (series == this._signalLineSeries)
            {
                return _signalLineTitle;
            }

            return Title;
        }


        /// <summary>
        /// Each line has its own X offset, because the signal line starts later than the TSI line.
        /// With no series given, the TSI offset is returned.
        /// </summary>
        internal override int GetFirstPointIndex(SeriesBaseXY series = null)
        {
            if (series == this._signalLineSeries)
            {
                return this._signalLineOffsetOnLogicAxisX;
            }

            return this._trueStrengthIndexOffsetOnLogicAxisX;
        }


        /// <summary>
        /// Gets indicator's value(s).
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            // Index 0 is the TSI line and index 1 is the signal line. Another indicator based on
            // this one picks between them with its series index.
            return new double[][] { this._trueStrengthIndexLineSeries.GetYValues(), this._signalLineSeries.GetYValues() };
        }


        /// <summary>
        /// Chooses the input source, calculates TSI and its signal line, and records how far each
        /// result is shifted on the logic X axis. Input priority is another indicator's output
        /// first, then an OHLC field, and otherwise the array passed in.
        /// </summary>
        internal void CalculateIndicatorValues(double[] inputArray, out double[] trueStrengthIndexValues, out double[] signalLineValues)
        {
            // The length is read from the array that was passed in, before the input may be
            // replaced below.
            int inputArrayLength = inputArray.Length;

            // The pre-offset is cleared each time, so a source that was earlier based on another
            // indicator does not leave a stale shift behind.
            this.indicatorOffset = 0; // reset in-pre offset.

            // First check if this is based on some other indicator
            if (this._source != null)
            {
                var indicatorValues = this._source.GetIndicatorValues();

                // An index that is negative or past the source's series count falls back to series
                // 0. For example, index 1 on a source with a single series becomes 0.
                if (this._seriesIndex < 0
                    || this._seriesIndex + 1 > indicatorValues.Length)
                {
                    // incorrect series index used, default to first series.
                    this._seriesIndex = 0;
                }

                inputArray = indicatorValues[this._seriesIndex];
                // The source indicator's own lead-in shift is carried over, so this indicator's
                // points line up with the bars that the source values belong to.
                this.indicatorOffset = this._source.indicatorOffset;
            }
            else if (this._ohlcField != null)
            {
                OhlcData[] barChartData = this.OwnerChart.GetCurrentData();

                // A field that matches none of these cases leaves inputArray as it was passed in.
                switch (this._ohlcField)
                {
                    case OhlcField.Open:
                        inputArray = OhlcDataRoutines.GetOpenValuesFromOhlcData(barChartData);
                        break;
                    case OhlcField.High:
                        inputArray = OhlcDataRoutines.GetHighValuesFromOhlcData(barChartData);
                        break;
                    case OhlcField.Low:
                        inputArray = OhlcDataRoutines.GetLowValuesFromOhlcData(barChartData);
                        break;
                    case OhlcField.Close:
                        inputArray = OhlcDataRoutines.GetCloseValuesFromOhlcData(barChartData);
                        break;
                    case OhlcField.Volume:
                        inputArray = OhlcDataRoutines.GetVolumeValuesFromOhlcData(barChartData);
                        break;
                    case OhlcField.OpenInterest:
                        inputArray = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(barChartData);
                        break;
                }
            }

            // The smoothing and signal steps drop leading values, so both results can be shorter
            // than the input. The signal line is shorter still, because it is computed from the
            // TSI values.
            TechnicalAnalysisRoutines.CalculateTrueStrengthIndex(inputArray, this.PriceChangePeriods, this.FirstSmoothPeriods, this.DoubleSmoothPeriods, this.SignalPeriods, this.FirstSmoothMovingAverage, this.DoubleSmoothMovingAverage, this.SignalMovingAverage, out trueStrengthIndexValues, out signalLineValues);

            // When the routine returns no TSI values, both offsets go back to 0, so nothing keeps
            // a shift from an earlier calculation.
            if (trueStrengthIndexValues != null)
            {
                // The offset is the number of leading bars that have no value. For example, 100
                // inputs and 64 TSI values give an offset of 36.
                this._trueStrengthIndexOffsetOnLogicAxisX = inputArrayLength - trueStrengthIndexValues.Length;
                this._signalLineOffsetOnLogicAxisX = inputArrayLength - signalLineValues.Length;
            }
            else
            {
                this._trueStrengthIndexOffsetOnLogicAxisX = 0;
                this._signalLineOffsetOnLogicAxisX = 0;
            }
        }


        /// <summary>
        /// Rebuilds both series from freshly calculated values and then notifies the other
        /// indicators in the segment. It expects CalculateIndicatorValues to have set the offsets
        /// for the same data beforehand.
        /// </summary>
        internal void UpdateSeriesData(double[] inputArray, double[] trueStrengthIndexValues, double[] signalLineValues)
        {
            // The series are always cleared first, so an empty or failed calculation leaves the
            // segment with no points rather than old ones.
            this._trueStrengthIndexLineSeries.Clear();
            this._signalLineSeries.Clear();

            if (inputArray != null && trueStrengthIndexValues != null)
            {
                /* null values are not allowed in series,
                 * so create temporary array which is the same size
                 * as the indexValues array and copy the same values as in 
                 * indexValues, but offset them downwards with the amount of
                 * values those need to be (dataArray.Length - indexValues.Length) */

                double[] xValues = new double[trueStrengthIndexValues.Length];

                for (int i = 0; i < trueStrengthIndexValues.Length; i++)
                {
                    // Each X value is taken this indicator's own offset plus the inherited
                    // pre-offset, so the first TSI point sits at the first bar that has a value.
                    xValues[i] = inputArray[i + this._trueStrengthIndexOffsetOnLogicAxisX + this.indicatorOffset];
                }

                this._trueStrengthIndexLineSeries.AddPoints(xValues, trueStrengthIndexValues, false);

                if (signalLineValues != null)
                {
                    // xValues has the same length as the TSI values, so this array ends up with
                    // the signal line's length.
                    double[] xSignalLineValues = new double[xValues.Length - trueStrengthIndexValues.Length + signalLineValues.Length];
                    // The signal line takes the last X positions, because its values line up with
                    // the tail of the TSI values. For example, 64 TSI values and 52 signal values
                    // copy positions 12 to 63.
                    Array.Copy(xValues, trueStrengthIndexValues.Length - signalLineValues.Length, xSignalLineValues, 0, xSignalLineValues.Length);

                    this._signalLineSeries.AddPoints(xSignalLineValues, signalLineValues, false);

                    // The label shows the newest value, which is the last element. This assumes
                    // the signal array is not empty.
                    this._ownValueLabelSignal.SetValue(signalLineValues[signalLineValues.Length - 1]);
                }
                else
                {
                    // Double.MaxValue is passed when there is no value for the label to show.
                    this._ownValueLabelSignal.SetValue(Double.MaxValue);
                }


                // This assumes the TSI array holds at least one value.
                this._ownValueLabel.SetValue(trueStrengthIndexValues[trueStrengthIndexValues.Length - 1]);
            }
            else
            {
                this._ownValueLabel.SetValue(Double.MaxValue);
                this._ownValueLabelSignal.SetValue(Double.MaxValue);
            }


            // Every indicator in the segment is told about the change, because some may take their
            // input from this indicator's values.
            foreach (Indicator indicator in this.OwnerChart.Indicators)
            {
                indicator.SignalDataChange(this);
            }

            // The mouse status is refreshed so values shown under the cursor reflect the new data.
            this.PerformReset();
        }


        /// <summary>
        /// Both labels always share one label type.
        /// </summary>
        internal override void SetValueLabelStyle(ValueLabelType v)
        {
            this._ownValueLabel.ConfigValueLabelType(v);
            this._ownValueLabelSignal.ConfigValueLabelType(v);
        }
    }
}

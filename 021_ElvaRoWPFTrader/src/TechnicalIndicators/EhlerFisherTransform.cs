/*
 * Computes an Ehler Fisher Transform line and its signal line, and draws both as point-line series
 * with value labels in a chart segment. The input is, in order of preference, a chosen output
 * series of another indicator, an OHLC field of the chart's current data, or the primary values
 * passed in. CalculateValues produces the two arrays and records how many input points they trail.
 * UpdateSeries then places them on x positions shifted by that count. Series and labels exist only
 * after CompleteWithChart has run CreateSeries, so each property-changed callback does nothing
 * before then; OnRemove tears them down again.
 */
using System; 
using System.ComponentModel; 
using ElvaRo.WPF.Charting; 
using ElvaRo.WPF.Charting.Axes; 
using ElvaRo.WPF.Charting.SeriesXY; 
using ElvaRo.WPF.Charting.Titles; 
using ElvaRo.WPF.Trader.Routines; 
using System.Windows; 
using System.Windows.Media; 

namespace ElvaRo.WPF.Trader.TechnicalIndicators 
{ 
    /// <summary> 
    /// Calculate the Ehler Fisher Transform and add it to the LanneRen® stock chart ` <see cref="TradingChart"/> ` . 
    /// </summary> 
    public class EhlerFisherTransform : SegmentIndicator 
    { 
        /// <summary>
        /// The Fisher line. Its Tag points back to this indicator, and GetSeriesTitle and
        /// GetFirstPointIndex tell it apart from the signal series by reference.
        /// </summary>
        internal PointLineSeries fisherSeries; 
        internal PointLineSeries signalSeries; 
        /// <summary>
        /// The x axis both series and both labels are built on. CompleteWithChart takes it from the
        /// chart's main x axis before CreateSeries runs.
        /// </summary>
        internal AxisX xAxis; 
        /// <summary>
        /// Labels that show the last Fisher and signal values. They are added to the chart's
        /// volumeGridLines collection and styled with the matching line color.
        /// </summary>
        internal ValueLabelLine fisherValueLabel; 
        internal ValueLabelLine signalValueLabel; 
        /// <summary>
        /// Number of input points that have no Fisher value, set by CalculateValues as input count
        /// minus output count. For example, 200 inputs and 187 outputs give 13.
        /// </summary>
        internal int indexOffset; 

        /// <summary> 
        /// The ` <see cref="DependencyProperty"/>  ` of the PeriodCount property. 
        /// </summary> 
        public static readonly DependencyProperty PeriodCountProperty = DependencyProperty.Register(lhjoe.olsmo(33385), typeof(int), typeof(EhlerFisherTransform), 
                                                                                                     new PropertyMetadata(14, OnPeriodCountChanged)); 

        /// <summary> 
        /// The ` <see cref="DependencyProperty"/>  ` of the RawSmoothingPeriods property. 
        /// </summary> 
        public static readonly DependencyProperty RawSmoothingPeriodsProperty = DependencyProperty.Register(lhjoe.olsmo(33398), typeof(int), typeof(EhlerFisherTransform), 
                                                                                                           new PropertyMetadata(5, OnRawSmoothingPeriodsChanged)); 

        /// <summary> 
        /// The ` <see cref="DependencyProperty"/>  ` of the FisherSmoothingPeriods property. 
        /// </summary> 
        public static readonly DependencyProperty FisherSmoothingPeriodsProperty = DependencyProperty.Register(lhjoe.olsmo(33410), typeof(int), typeof(EhlerFisherTransform), 
                                                                                                               new PropertyMetadata(3, OnFisherSmoothingPeriodsChanged)); 

        /// <summary> 
        /// The ` <see cref="DependencyProperty"/>  ` of the SignalPeriodCount property. 
        /// </summary> 
        public static readonly DependencyProperty SignalPeriodCountProperty = DependencyProperty.Register(lhjoe.olsmo(33451), typeof(int), typeof(EhlerFisherTransform), 
                                                                                                          new PropertyMetadata(10, OnSignalPeriodCountChanged)); 

        /// <summary> 
        /// The ` <see cref="DependencyProperty"/>  ` of the LineColor property. 
        /// </summary> 
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register(lhjoe.olsmo(33461), typeof(Color), typeof(EhlerFisherTransform), 
                                                                                                 new PropertyMetadata(Definitions.AppearanceSettings.IndicatorBlue, OnLineColorChanged)); 

        /// <summary> 
        /// The ` <see cref="DependencyProperty"/>  ` of the SignalLineColor property. 
        /// </summary> 
        public static readonly DependencyProperty SignalLineColorProperty = DependencyProperty.Register(lhjoe.olsmo(33487), typeof(Color), typeof(EhlerFisherTransform), 
                                                                                                       new PropertyMetadata(Definitions.AppearanceSettings.IndicatorSignalDark, OnSignalLineColorChanged)); 

        /// <summary> 
        /// The ` <see cref="DependencyProperty"/>  ` of the LineWidth property. 
        /// </summary> 
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register(lhjoe.olsmo(33503), typeof(double), typeof(EhlerFisherTransform), 
                                                                                                new PropertyMetadata(2.0, OnLineWidthChanged)); 

        /// <summary> 
        /// The ` <see cref="DependencyProperty"/>  ` of the LimitYToStackSegment property. 
        /// </summary> 
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register(lhjoe.olsmo(33534), typeof(bool), typeof(EhlerFisherTransform), 
                                                                                                            new PropertyMetadata(true, OnLimitYToStackSegmentChanged)); 

        private const string IndicatorAbbreviation = "EFT"; 

        /// <summary> 
        /// Constructs an EhlerFisherTransform instance. 
        /// </summary> 
        public EhlerFisherTransform() : base(null, null) 
        { 
            // Assigning the colors here runs the color callbacks, but they return at once because
            // the series are still null. CreateSeries later reads the stored values.
            Title = lhjoe.olsmo(33296); 
            LineColor = Definitions.AppearanceSettings.IndicatorBlue; 
            SignalLineColor = Definitions.AppearanceSettings.IndicatorSignalDark; 
        } 

        /// <summary>
        /// Builds both series, both labels and the segment axis setup from the current property
        /// values. Every property callback checks for null series before touching anything, so this
        /// must run before a change is applied to the chart.
        /// </summary>
        private void CreateSeries() 
        { 
            fisherSeries = new PointLineSeries(OwnerView, xAxis, yAxisSeg); 
            fisherSeries.LineStyle.Width = LineWidth; 
            fisherSeries.Title.Text = Title; 
            // Tagging each series with this indicator lets chart code that only holds a series
            // find the indicator that owns it.
            fisherSeries.Tag = this; 
            OwnerView.PointLineSeries.Add(fisherSeries); 

            signalSeries = new PointLineSeries(OwnerView, xAxis, yAxisSeg); 
            signalSeries.LineStyle.Width = LineWidth; 
            signalSeries.Title.Text = lhjoe.olsmo(33341); 
            signalSeries.Tag = this; 
            OwnerView.PointLineSeries.Add(signalSeries); 

            // Both series share one clipping setting, and the labels below are hidden whenever
            // clipping is on. OnLimitYToStackSegmentChanged keeps all four in step the same way.
            fisherSeries.LimitYToStackSegment = signalSeries.LimitYToStackSegment = LimitYToStackSegment; 
            // Width is shared by both lines, while each line keeps its own color.
            ChartRoutines.UpdateLineAndPointStyle(fisherSeries, LineWidth, LineColor); 
            ChartRoutines.UpdateLineAndPointStyle(signalSeries, LineWidth, SignalLineColor); 

            // Gives the segment's y axis a starting range of 0 to 100 and titles it with the
            // indicator title.
            yAxisSeg.SetRange(0, 100); 
            yAxisSeg.Title.Text = Title; 

            fisherValueLabel = new ValueLabelLine(OwnerChart, xAxis, yAxisSeg); 
            fisherValueLabel.SetValueLabelStyle(LineColor); 
            fisherValueLabel.SetHidden(LimitYToStackSegment); 
            OwnerChart.volumeGridLines.Add(fisherValueLabel); 

            signalValueLabel = new ValueLabelLine(OwnerChart, xAxis, yAxisSeg); 
            signalValueLabel.SetValueLabelStyle(SignalLineColor); 
            signalValueLabel.SetHidden(LimitYToStackSegment); 
            OwnerChart.volumeGridLines.Add(signalValueLabel); 

            // Set only after every series and label exists.
            IsInitialized = true; 
        } 

        /// <summary>
        /// The base call runs first because the next line reads OwnerChart. The x axis has to be
        /// assigned before CreateSeries, which builds the series and labels on it.
        /// </summary>
        internal override void CompleteWithChart(TradingChart chart) 
        { 
            base.CompleteWithChart(chart); 
            xAxis = OwnerChart.xAxisMain; 
            CreateSeries(); 
        } 

        /// <summary>
        /// Each series is taken out of the view's collection before it is disposed, and both labels
        /// are closed. The base teardown runs last, after this indicator's own chart objects are
        /// gone.
        /// </summary>
        internal override void OnRemove() 
        { 
            OwnerView.PointLineSeries.Remove(fisherSeries); 
            fisherSeries.Dispose(); 
            OwnerView.PointLineSeries.Remove(signalSeries); 
            signalSeries.Dispose(); 
            fisherValueLabel.Close(); 
            signalValueLabel.Close(); 
            base.OnRemove(); 
        } 

        /// <summary>
        /// The signal series gets its own fixed title. Any other series, including the Fisher line,
        /// reports the indicator Title.
        /// </summary>
        internal override string GetSeriesTitle(SeriesBaseXY series) 
        { 
            if (series == signalSeries) 
                return lhjoe.olsmo(33354); 

            return Title; 
        } 

        /// <summary>
        /// Maps a series to the input index of its first drawn point. The signal line starts
        /// SignalPeriodCount - 1 points after the Fisher line. With indexOffset 13 and
        /// SignalPeriodCount 10, the Fisher line starts at 13 and the signal line at 22. A null or
        /// other series gets the Fisher start.
        /// </summary>
        internal override int GetFirstPointIndex(SeriesBaseXY series = null) 
        { 
            if (series == signalSeries) 
                return indexOffset + SignalPeriodCount - 1; 

            return indexOffset; 
        } 

        /// <summary> 
        /// Gets the current values of the indicator. 
        /// </summary> 
        /// <returns> 
        /// The indicator values: the Ehler Fisher Transform line values and the signal line values. 
        /// </returns> 
        public override double[][] GetIndicatorValues() 
        { 
            // Index 0 is the Fisher line and index 1 the signal line. An indicator that uses this
            // one as its source picks one of these by its series index.
            return new double[][] { fisherSeries.GetYValues(), signalSeries.GetYValues() }; 
        } 

        /// <summary>
        /// Picks the input array, runs the calculation with the four period settings, and sets
        /// indexOffset from the result. indicatorOffset is reset to 0 here and inherited only when
        /// another indicator is the source, so x positions stay aligned with that source's own
        /// shift.
        /// </summary>
        internal void CalculateValues(double[] primaryValues, double[] secondaryValues, out double[] fisherValues, out double[] signalValues) 
        { 
            var inputValues = primaryValues; 
            int inputCount = inputValues.Length; 
            indicatorOffset = 0; 

            if (_source != null) 
            { 
                var sourceValues = _source.GetIndicatorValues(); 

                // An index below 0 or past the last source series is replaced by 0 and stored, so
                // later calls use the first series.
                if (_seriesIndex < 0 || _seriesIndex + 1 > sourceValues.Length) 
                    _seriesIndex = 0; 

                inputValues = sourceValues[_seriesIndex]; 
                indicatorOffset = _source.indicatorOffset; 
            } 
            else if (_ohlcField.HasValue) 
            { 
                // Reads the selected OHLC column from the chart's current data. A field value that
                // matches no case leaves the primary values in place.
                var data = OwnerChart.GetCurrentData(); 

                if (_ohlcField.HasValue) 
                    switch (_ohlcField.Value) 
                    { 
                        case OhlcField.Open: inputValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(data); break; 
                        case OhlcField.High: inputValues = OhlcDataRoutines.GetHighValuesFromOhlcData(data); break; 
                        case OhlcField.Low: inputValues = OhlcDataRoutines.GetLowValuesFromOhlcData(data); break; 
                        case OhlcField.Close: inputValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(data); break; 
                        case OhlcField.Volume: inputValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data); break; 
                        case OhlcField.OpenInterest: inputValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data); break; 
                    } 
            } 

            // The secondary values are passed through unchanged. fisherValues may come back null,
            // which the next step and UpdateSeries both handle.
            TechnicalAnalysisRoutines.CalculateEhlerFisherTransform(inputValues, 
                                                                    secondaryValues, 
                                                                    PeriodCount, 
                                                                    RawSmoothingPeriods, 
                                                                    FisherSmoothingPeriods, 
                                                                    SignalPeriodCount, 
                                                                    out fisherValues, 
                                                                    out signalValues); 

            // The count of input points with no output. A null result leaves the offset at 0.
            if (fisherValues != null) 
                indexOffset = inputCount - fisherValues.Length; 
            else 
                indexOffset = 0; 
        } 

        /// <summary>
        /// Replaces both series' points with new results and refreshes the labels. It then tells
        /// every indicator on the chart that this one's data changed, and finally resets. The x
        /// array must reach index fisherValues.Length - 1 + indexOffset + indicatorOffset.
        /// </summary>
        internal void UpdateSeries(double[] xValues, double[] fisherValues, double[] signalValues) 
        { 
            // Both series are cleared first, so a null result leaves them empty rather than
            // showing stale points.
            fisherSeries.Clear(); 
            signalSeries.Clear(); 

            if (xValues != null && fisherValues != null) 
            { 
                // fisherValues.Length entries of xValues are read past the offsets, so xValues must
                // hold that many more. Each x is taken indexOffset plus DataOffset on.
                // With indexOffset 20 and DataOffset 5, the first Fisher point is
                // drawn at xValues[25].
                var shiftedX = new double[fisherValues.Length]; 
                for (int i = 0; i < fisherValues.Length; i++) 
                    shiftedX[i] = xValues[i + indexOffset + indicatorOffset]; 

                fisherSeries.AddPoints(shiftedX, fisherValues, false); 

                if (signalValues != null) 
                { 
                    // The signal line starts SignalPeriodCount - 1 points into the Fisher x
                    // positions. With 100 Fisher points and SignalPeriodCount 10, signalX holds 91
                    // values copied from shiftedX[9] onward.
                    var signalX = new double[shiftedX.Length - SignalPeriodCount + 1]; 
                    Array.Copy(sourceArray: shiftedX, sourceIndex: SignalPeriodCount - 1, destinationArray: signalX, destinationIndex: 0, length: signalX.Length); 
                    signalSeries.AddPoints(signalX, signalValues, false); 
                    // Each label shows the last value of its line.
                    signalValueLabel.SetValue(signalValues[signalValues.Length - 1]); 
                } 
                else 
                    signalValueLabel.SetValue(double.MaxValue); 

                fisherValueLabel.SetValue(fisherValues[fisherValues.Length - 1]); 
            } 
            else 
            { 
                fisherValueLabel.SetValue(double.MaxValue); 
                signalValueLabel.SetValue(double.MaxValue); 
            } 

            // Each indicator in the chart's list is notified with this one as the argument. This
            // includes indicators that take their input from this one.
            foreach (var indicator in OwnerChart.Indicators) 
                indicator.SignalDataChange(this); 

            PerformReset(); 
        } 

        /// <summary>
        /// Both labels take the same label type.
        /// </summary>
        internal override void SetValueLabelStyle(ValueLabelType queryType) 
        { 
            fisherValueLabel.ConfigValueLabelType(queryType); 
            signalValueLabel.ConfigValueLabelType(queryType); 
        } 

        /// <summary> 
        /// The number of overall time periods (lookup periods) used to calculate Ehler Fisher Transform, set to 14 periods by default. 
        /// </summary> 
        [Description("The number of overall time periods (lookup periods) used to calculate Ehler Fisher Transform, set to 14 periods by default.")]
        [DefaultValue(typeof(int), "14")]
        public int PeriodCount 
        { 
            // Every property is stored as a dependency property. Its default comes from the
            // registered metadata, and each set goes through the matching static callback below.
            get => (int)GetValue(PeriodCountProperty); 
            set => SetValue(PeriodCountProperty, value); 
        } 

        /// <summary> 
        /// The number of time periods used for raw smoothing before fisher transform, set to 5 periods by default. 
        /// </summary> 
        [Description("The number of time periods used for raw smoothing before fisher transform, set to 5 periods by default.")]
        [DefaultValue(typeof(int), "5")]
        public int RawSmoothingPeriods 
        { 
            get => (int)GetValue(RawSmoothingPeriodsProperty); 
            set => SetValue(RawSmoothingPeriodsProperty, value); 
        } 

        /// <summary> 
        /// The number of time periods used for final smoothing with EMA, set to 3 periods by default. 
        /// </summary> 
        [Description("The number of time periods used for final smoothing with EMA, set to 3 periods by default.")]
        [DefaultValue(typeof(int), "3")]
        public int FisherSmoothingPeriods 
        { 
            get => (int)GetValue(FisherSmoothingPeriodsProperty); 
            set => SetValue(FisherSmoothingPeriodsProperty, value); 
        } 

        /// <summary> 
        /// The number of time periods used to calculate the signal line, set to 10 periods by default. 
        /// </summary> 
        [Description("The number of time periods used to calculate the signal line, set to 10 periods by default.")]
        [DefaultValue(typeof(int), "10")]
        public int SignalPeriodCount 
        { 
            get => (int)GetValue(SignalPeriodCountProperty); 
            set => SetValue(SignalPeriodCountProperty, value); 
        } 

        /// <summary> 
        /// Gets or sets the color of the Ehler Fisher Transform line. 
        /// </summary> 
        [Description("Gets or sets the color of the Ehler Fisher Transform line.")]
        public Color LineColor 
        { 
            get => (Color)GetValue(LineColorProperty); 
            set => SetValue(LineColorProperty, value); 
        } 

        /// <summary> 
        /// Gets or sets the color of the Signal line. 
        /// </summary> 
        [Description("Gets or sets the color of the Signal line.")]
        public Color SignalLineColor 
        { 
            get => (Color)GetValue(SignalLineColorProperty); 
            set => SetValue(SignalLineColorProperty, value); 
        } 

        /// <summary> 
        /// Gets or sets the width of the indicator lines. 
        /// </summary> 
        [Description("Gets or sets the width of the indicator lines.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth 
        { 
            get => (double)GetValue(LineWidthProperty); 
            set => SetValue(LineWidthProperty, value); 
        } 

        /// <summary> 
        /// Indicator is clipped outside the segment it belongs to. 
        /// </summary> 
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment 
        { 
            get => (bool)GetValue(LimitYToStackSegmentProperty); 
            set => SetValue(LimitYToStackSegmentProperty, value); 
        } 

        /// <summary>
        /// Ignores changes made before the series exist. A value below 1 is replaced by 1. That
        /// assignment re-enters this callback with 1, and then a data update is requested so the
        /// lines are recalculated with the new period.
        /// </summary>
        private static void OnPeriodCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) 
        { 
            var indicator = (EhlerFisherTransform)d; 
            if (indicator.fisherSeries == null || indicator.signalSeries == null) 
                return; 

            if ((int)e.NewValue < 1) 
                indicator.PeriodCount = 1; 
            indicator.Update(IndicatorUpdateFlags.Data); 
        } 

        /// <summary>
        /// Same rule as PeriodCount: values below 1 become 1, and the indicator data is recomputed.
        /// </summary>
        private static void OnRawSmoothingPeriodsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) 
        { 
            var indicator = (EhlerFisherTransform)d; 
            if (indicator.fisherSeries == null || indicator.signalSeries == null) 
                return; 

            if ((int)e.NewValue < 1) 
                indicator.RawSmoothingPeriods = 1; 
            indicator.Update(IndicatorUpdateFlags.Data); 
        } 

        /// <summary>
        /// Values below 1 become 1 before the data update, as with the other periods.
        /// </summary>
        private static void OnFisherSmoothingPeriodsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) 
        { 
            var indicator = (EhlerFisherTransform)d; 
            if (indicator.fisherSeries == null || indicator.signalSeries == null) 
                return; 

            if ((int)e.NewValue < 1) 
                indicator.FisherSmoothingPeriods = 1; 
            indicator.Update(IndicatorUpdateFlags.Data); 
        } 

        /// <summary>
        /// Values below 1 become 1. This period also moves the signal line's start in
        /// GetFirstPointIndex and the start of its x positions in UpdateSeries.
        /// </summary>
        private static void OnSignalPeriodCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) 
        { 
            var indicator = (EhlerFisherTransform)d; 
            if (indicator.fisherSeries == null || indicator.signalSeries == null) 
                return; 

            if ((int)e.NewValue < 1) 
                indicator.SignalPeriodCount = 1; 
            indicator.Update(IndicatorUpdateFlags.Data); 
        } 

        /// <summary>
        /// Restyles only the Fisher line and its label with the new color, keeping the current
        /// width. Only an appearance update is requested, since the values do not change.
        /// </summary>
        private static void OnLineColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) 
        { 
            var indicator = (EhlerFisherTransform)d; 
            if (indicator.fisherSeries == null || indicator.signalSeries == null) 
                return; 

            // The restyle and the appearance update run inside Begin_InternalChange, as in the
            // other appearance callbacks.
            indicator.Begin_InternalChange(() => 
            { 
                ChartRoutines.UpdateLineAndPointStyle(indicator.fisherSeries, indicator.LineWidth, (Color)e.NewValue); 
                indicator.fisherValueLabel.SetValueLabelStyle((Color)e.NewValue); 
                indicator.Update(IndicatorUpdateFlags.Appearance); 
            }); 
        } 

        /// <summary>
        /// Restyles only the signal line and its label, keeping the current width.
        /// </summary>
        private static void OnSignalLineColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) 
        { 
            var indicator = (EhlerFisherTransform)d; 
            if (indicator.fisherSeries == null || indicator.signalSeries == null) 
                return; 

            indicator.Begin_InternalChange(() => 
            { 
                ChartRoutines.UpdateLineAndPointStyle(indicator.signalSeries, indicator.LineWidth, (Color)e.NewValue); 
                indicator.signalValueLabel.SetValueLabelStyle((Color)e.NewValue); 
                indicator.Update(IndicatorUpdateFlags.Appearance); 
            }); 
        } 

        /// <summary>
        /// The new width, read from the event arguments, is applied to both lines. Each line keeps
        /// its own color.
        /// </summary>
        private static void OnLineWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) 
        { 
            var indicator = (EhlerFisherTransform)d; 
            if (indicator.fisherSeries == null || indicator.signalSeries == null) 
                return; 

            indicator.Begin_InternalChange(() => 
            { 
                ChartRoutines.UpdateLineAndPointStyle(indicator.fisherSeries, (double)e.NewValue, indicator.LineColor); 
                ChartRoutines.UpdateLineAndPointStyle(indicator.signalSeries, (double)e.NewValue, indicator.SignalLineColor); 
                indicator.Update(IndicatorUpdateFlags.Appearance); 
            }); 
        } 

        /// <summary>
        /// Switches clipping on both series. The labels are hidden while clipping is on and shown
        /// when it is off, matching what CreateSeries sets up.
        /// </summary>
        private static void OnLimitYToStackSegmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) 
        { 
            var indicator = (EhlerFisherTransform)d; 
            if (indicator.fisherSeries == null || indicator.signalSeries == null) 
                return; 

            indicator.Begin_InternalChange(() => 
            { 
                indicator.fisherSeries.LimitYToStackSegment = (bool)e.NewValue; 
                indicator.signalSeries.LimitYToStackSegment = (bool)e.NewValue; 
                indicator.fisherValueLabel.SetHidden((bool)e.NewValue); 
                indicator.signalValueLabel.SetHidden((bool)e.NewValue); 
                indicator.Update(IndicatorUpdateFlags.Appearance); 
            }); 
        } 
    } 
} 

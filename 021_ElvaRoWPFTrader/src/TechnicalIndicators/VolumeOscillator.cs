/*
 * Computes a volume oscillator line, a signal line and a histogram from an input series and draws
 * them with a zero line in this indicator's chart segment. Settings are WPF dependency properties,
 * and their change callbacks do nothing until CompleteWithChart has run CreateIndicator and built
 * the series. RecalculationHandler picks the input from a source indicator, an OHLC field or the
 * supplied values, calls TechnicalAnalysisRoutines.CalculateVolumeOscillator, and stores how many
 * leading inputs each output lacks. UpdateIndicatorOutput relies on those stored counts to place
 * each output under its bar, redraw, and notify every indicator on the chart. The histogram is
 * also exposed through ILineSettings, and results are returned through GetIndicatorValues.
 */
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// Technical indicator which derives from Indicator class.
    /// </summary>
    /// <remarks>VolumeOscillator indicator is displayed together with one technical analysis (TA) tool on a subchart</remarks>
    public class VolumeOscillator : SegmentIndicator, ILineSettings
    {
        #region Properties

        /// <summary>Histogram title.</summary>
        [Description("Histogram title")]
        [DefaultValue("Histogram VO - Signal")]
        public string HistogramTitle
        {
            get { return (string)GetValue(HistogramTitleProperty); }
            set { SetValue(HistogramTitleProperty, value); }
        }
        /// <summary>
        /// The default here matches the value the constructor assigns, and the callback copies the
        /// new text onto the histogram line collection's title.
        /// </summary>
        public static readonly DependencyProperty HistogramTitleProperty = DependencyProperty.Register(
                "HistogramTitle",
                typeof(string),
                typeof(VolumeOscillator),
                new PropertyMetadata("Histogram VO - Signal", delegate (DependencyObject d, DependencyPropertyChangedEventArgs e)
                {
                    VolumeOscillator that = (VolumeOscillator)d;
                    // Every property callback in this class starts with this guard, so before
                    // CreateIndicator has built the series a change only stores the value;
                    // CreateIndicator then reads the stored values when it builds them.
                    if (that.pointLineSeriesSignal == null || that.pointLineSeriesVO == null || that.constantLine == null || that.lineCollectionHistogram == null)
                    { return; }

                    that.Begin_InternalChange(() =>
                    {
                        // Only the histogram's title changes, so an Appearance update is enough
                        // and nothing is recalculated.
                        that.lineCollectionHistogram.Title.Text = (string)e.NewValue;
                        that.Update(IndicatorUpdateFlags.Appearance);
                    });
                }));

        /// <summary>Gets or sets the long period count.</summary>
        [Description("Gets or sets the long period count.")]
        [DefaultValue(DefaultPeriodLengthLong)]
        public int LongPeriodCount
        {
            get { return (int)GetValue(LongPeriodCountProperty); }
            set { SetValue(LongPeriodCountProperty, value); }
        }
        /// <summary>
        /// Long period for the oscillator's moving average, passed to CalculateVolumeOscillator as
        /// the long period count.
        /// </summary>
        public static readonly DependencyProperty LongPeriodCountProperty = DependencyProperty.Register(
                "LongPeriodCount",
                typeof(int),
                typeof(VolumeOscillator),
                new PropertyMetadata(DefaultPeriodLengthLong, delegate (DependencyObject d, DependencyPropertyChangedEventArgs e)
                {
                    VolumeOscillator that = (VolumeOscillator)d;
                    if (that.pointLineSeriesSignal == null || that.pointLineSeriesVO == null || that.constantLine == null || that.lineCollectionHistogram == null)
                    { return; }

                    // Values below 1 are replaced with 1, so setting 0 or -5 leaves the property
                    // at 1. The nested set re-enters this callback with 1, which requests its own
                    // Data update before this call requests another.
                    if ((int)e.NewValue < 1)
                        that.LongPeriodCount = 1;
                    // A Data update is requested, not Appearance, because the period changes the
                    // arrays the calculation produces and the counts of leading inputs without
                    // output.
                    that.Update(IndicatorUpdateFlags.Data);
                }));
        /// <summary>Gets or sets the short period count.</summary>
        [Description("Gets or sets the short period count.")]
         [DefaultValue(DefaultPeriodLengthShort)]
        public int ShortPeriodCount
        {
            get { return (int)GetValue(ShortPeriodCountProperty); }
            set { SetValue(ShortPeriodCountProperty, value); }
        }
        /// <summary>
        /// Short period for the oscillator's moving average, passed to CalculateVolumeOscillator as
        /// the short period count.
        /// </summary>
        public static readonly DependencyProperty ShortPeriodCountProperty = DependencyProperty.Register(
                "ShortPeriodCount",
                typeof(int),
                typeof(VolumeOscillator),
                new PropertyMetadata(DefaultPeriodLengthShort, delegate (DependencyObject d, DependencyPropertyChangedEventArgs e)
                {
                    VolumeOscillator that = (VolumeOscillator)d;
                    if (that.pointLineSeriesSignal == null || that.pointLineSeriesVO == null || that.constantLine == null || that.lineCollectionHistogram == null)
                    { return; }

                    // Same clamp to at least 1 as the long period, with the same nested callback
                    // and Data update.
                    if ((int)e.NewValue < 1)
                        that.ShortPeriodCount = 1;
                    that.Update(IndicatorUpdateFlags.Data);
                }));

        /// <summary>Gets or sets the period count for Signal.</summary>
        [Description("Gets or sets the period count for Signal.")]
        [DefaultValue(DefaultPeriodLengthSignal)]
        public int SignalPeriodCount
        {
            get { return (int)GetValue(SignalPeriodCountProperty); }
            set { SetValue(SignalPeriodCountProperty, value); }
        }
        /// <summary>
        /// Period of the moving average that forms the signal line from the oscillator values.
        /// </summary>
        public static readonly DependencyProperty SignalPeriodCountProperty = DependencyProperty.Register(
                "SignalPeriodCount",
                typeof(int),
                typeof(VolumeOscillator),
                new PropertyMetadata(DefaultPeriodLengthSignal, delegate (DependencyObject d, DependencyPropertyChangedEventArgs e)
                {
                    VolumeOscillator that = (VolumeOscillator)d;
                    if (that.pointLineSeriesSignal == null || that.pointLineSeriesVO == null || that.constantLine == null || that.lineCollectionHistogram == null)
                    { return; }

                    // Same clamp to at least 1; a shorter or longer signal period changes how many
                    // oscillator values come before the first signal value.
                    if ((int)e.NewValue < 1)
                        that.SignalPeriodCount = 1;
                    that.Update(IndicatorUpdateFlags.Data);
                }));

        /// <summary>Gets or sets which moving average is used to calculate the short and long averages.</summary>
        [Description("Gets or sets which moving average is used to calculate the short and long averages.")]
        [DefaultValue(MA_TYPE_MODE)]       
        public MovingAverageType MovingAverageType
        {
            get { return (MovingAverageType)GetValue(MovingAverageTypeProperty); }
            set { SetValue(MovingAverageTypeProperty, value); }
        }
        /// <summary>
        /// Selects the average used for the short and long averages; being an enum it needs no
        /// range check, and any change recalculates.
        /// </summary>
        public static readonly DependencyProperty MovingAverageTypeProperty = DependencyProperty.Register(
                "MovingAverageType",
                typeof(MovingAverageType),
                typeof(VolumeOscillator),
                new PropertyMetadata(MA_TYPE_MODE, delegate (DependencyObject d, DependencyPropertyChangedEventArgs e)
                {
                    VolumeOscillator that = (VolumeOscillator)d;
                    if (that.pointLineSeriesSignal == null || that.pointLineSeriesVO == null || that.constantLine == null || that.lineCollectionHistogram == null)
                    { return; }

                    that.Update(IndicatorUpdateFlags.Data);
                }));

        /// <summary>Gets or sets which moving average is used to calculate the signal line.</summary>
        [Description("Gets or sets which moving average is used to calculate the signal line.")]
        [DefaultValue(MA_TYPE_SIGNALMODE)]        
        public MovingAverageType MovingAverageSignal
        {
            get { return (MovingAverageType)GetValue(MovingAverageSignalProperty); }
            set { SetValue(MovingAverageSignalProperty, value); }
        }
        /// <summary>
        /// Selects the average used for the signal line, passed to the calculation separately from
        /// MovingAverageType.
        /// </summary>
        public static readonly DependencyProperty MovingAverageSignalProperty = DependencyProperty.Register(
                "MovingAverageSignal",
                typeof(MovingAverageType),
                typeof(VolumeOscillator),
                new PropertyMetadata(MA_TYPE_SIGNALMODE, delegate (DependencyObject d, DependencyPropertyChangedEventArgs e)
                {
                    VolumeOscillator that = (VolumeOscillator)d;
                    if (that.pointLineSeriesSignal == null || that.pointLineSeriesVO == null || that.constantLine == null || that.lineCollectionHistogram == null)
                    { return; }

                    that.Update(IndicatorUpdateFlags.Data);
                }));

        /// <summary>Gets or sets the width of the lines.</summary>
        [Description("Gets or sets the width of the lines.")]
        [DefaultValue(DefaultLineWidth)]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }
        /// <summary>
        /// One width shared by the oscillator and signal lines; the histogram width is set
        /// elsewhere, from UpdateIndicatorOutput and ILineSettings.SetWidth.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register(
                "LineWidth",
                typeof(double),
                typeof(VolumeOscillator),
                new PropertyMetadata(DefaultLineWidth, delegate (DependencyObject d, DependencyPropertyChangedEventArgs e)
                {
                    VolumeOscillator that = (VolumeOscillator)d;
                    if (that.pointLineSeriesSignal == null || that.pointLineSeriesVO == null || that.constantLine == null || that.lineCollectionHistogram == null)
                    { return; }

                    that.Begin_InternalChange(() =>
                    {
                        // Both lines are restyled with the new width while each keeps its own
                        // current color.
                        ChartRoutines.UpdateLineAndPointStyle(that.pointLineSeriesVO, (double)e.NewValue, that.VOLineColor);
                        ChartRoutines.UpdateLineAndPointStyle(that.pointLineSeriesSignal, (double)e.NewValue, that.SignalLineColor);
                        that.Update(IndicatorUpdateFlags.Appearance);
                    });
                }));

        
        /// <summary>Gets or sets the Volume Oscillator line color.</summary>
        [Description("Gets or sets the Volume Oscillator line color.")]
        public Color VOLineColor
        {
            get { return (Color)GetValue(VOLineColorProperty); }
            set { SetValue(VOLineColorProperty, value); }
        }
        /// <summary>
        /// Default color matches the one the constructor assigns.
        /// </summary>
        public static readonly DependencyProperty VOLineColorProperty = DependencyProperty.Register(
                "VOLineColor",
                typeof(Color),
                typeof(VolumeOscillator),
                new PropertyMetadata(Definitions.AppearanceSettings.IndicatorCyan, delegate (DependencyObject d, DependencyPropertyChangedEventArgs e)
                {
                    VolumeOscillator that = (VolumeOscillator)d;
                    if (that.pointLineSeriesSignal == null || that.pointLineSeriesVO == null || that.constantLine == null || that.lineCollectionHistogram == null)
                    { return; }

                    that.Begin_InternalChange(() =>
                    {
                        // The line and its value label are restyled together so the label keeps
                        // the line's color.
                        ChartRoutines.UpdateLineAndPointStyle(that.pointLineSeriesVO, that.LineWidth, (Color)e.NewValue);
                        that.volLineWithValueLabel.SetValueLabelStyle((Color)e.NewValue);
                        that.Update(IndicatorUpdateFlags.Appearance);
                    });
                }));
        /// <summary>Gets or sets the Signal line color.</summary>
        [Description("Gets or sets the Signal line color.")]
        public Color SignalLineColor
        {
            get { return (Color)GetValue(SignalLineColorProperty); }
            set { SetValue(SignalLineColorProperty, value); }
        }
        /// <summary>
        /// Default color matches the one the constructor assigns.
        /// </summary>
        public static readonly DependencyProperty SignalLineColorProperty = DependencyProperty.Register(
                "SignalLineColor",
                typeof(Color),
                typeof(VolumeOscillator),
                new PropertyMetadata(Definitions.AppearanceSettings.IndicatorSignalLight, delegate (DependencyObject d, DependencyPropertyChangedEventArgs e)
                {
                    VolumeOscillator that = (VolumeOscillator)d;
                    if (that.pointLineSeriesSignal == null || that.pointLineSeriesVO == null || that.constantLine == null || that.lineCollectionHistogram == null)
                    { return; }

                    that.Begin_InternalChange(() =>
                    {
                        // Same pairing as the oscillator line: the signal series and its value
                        // label take the new color together.
                        ChartRoutines.UpdateLineAndPointStyle(that.pointLineSeriesSignal, that.LineWidth, (Color)e.NewValue);
                        that.signalLineWithValueLabel.SetValueLabelStyle((Color)e.NewValue);
                        that.Update(IndicatorUpdateFlags.Appearance);
                    });
                }));
        /// <summary>Gets or sets the color for the Histogram.</summary>
        [Description("Gets or sets the color for the Histogram.")]
        public Color HistogramColor
        {
            get { return (Color)GetValue(HistogramColorProperty); }
            set { SetValue(HistogramColorProperty, value); }
        }
        /// <summary>
        /// Default color matches the one the constructor assigns; CreateIndicator also uses this
        /// color for the fill of seriesHistogram.
        /// </summary>
        public static readonly DependencyProperty HistogramColorProperty = DependencyProperty.Register(
                "HistogramColor",
                typeof(Color),
                typeof(VolumeOscillator),
                new PropertyMetadata(Definitions.AppearanceSettings.MacdHistogramPositiveWeak, delegate (DependencyObject d, DependencyPropertyChangedEventArgs e)
                {
                    VolumeOscillator that = (VolumeOscillator)d;
                    if (that.pointLineSeriesSignal == null || that.pointLineSeriesVO == null || that.constantLine == null || that.lineCollectionHistogram == null)
                    { return; }

                    that.Begin_InternalChange(() =>
                    {
                        // Only the line collection's color changes here; the bar series fill keeps
                        // its color until ILineSettings.SetColor changes it.
                        that.lineCollectionHistogram.LineStyle.Color = (Color)e.NewValue;
                        that.Update(IndicatorUpdateFlags.Appearance);
                    });
                }));

        /// <summary>Gets or sets the setting which defines if the MA difference is calculated as a percentage or not.</summary>
        [Description("When enabled, the difference between the short and long moving averages is calculated as a percentage and not as an actual volume difference.")]
        [DefaultValue(true)]
        public bool CalculateAsPercentage
        {
            get { return (bool)GetValue(CalculateAsPercentageProperty); }
            set { SetValue(CalculateAsPercentageProperty, value); }
        }
        /// <summary>
        /// Passed straight to CalculateVolumeOscillator, so toggling it changes the output values
        /// and needs a Data update.
        /// </summary>
        public static readonly DependencyProperty CalculateAsPercentageProperty = DependencyProperty.Register(
                "CalculateAsPercentage",
                typeof(bool),
                typeof(VolumeOscillator),
                new PropertyMetadata(true, delegate (DependencyObject d, DependencyPropertyChangedEventArgs e)
                {
                    VolumeOscillator that = (VolumeOscillator)d;
                    if (that.pointLineSeriesSignal == null || that.pointLineSeriesVO == null || that.constantLine == null || that.lineCollectionHistogram == null)
                    { return; }
                    that.Begin_InternalChange(() =>
                    {
                        that.Update(IndicatorUpdateFlags.Data);
                    });
                }));

        /// <summary>Signal title.</summary>
        [Description("Signal line title")]
        [DefaultValue("Signal")]
        public string SignalTitle
        {
            get { return (string)GetValue(SignalTitleProperty); }
            set { SetValue(SignalTitleProperty, value); }
        }
        public static readonly DependencyProperty SignalTitleProperty = DependencyProperty.Register(
                "SignalTitle",
                typeof(string),
                typeof(VolumeOscillator),
                new PropertyMetadata("Signal", delegate (DependencyObject d, DependencyPropertyChangedEventArgs e)
                {
                    VolumeOscillator that = (VolumeOscillator)d;
                    if (that.pointLineSeriesSignal == null || that.pointLineSeriesVO == null || that.constantLine == null || that.lineCollectionHistogram == null)
                    { return; }

                    that.Begin_InternalChange(() =>
                    {
                        // The new text goes to the signal series' title, which GetSeriesTitle also
                        // reports through SignalTitle.
                        that.pointLineSeriesSignal.Title.Text = (string)e.NewValue;
                        that.Update(IndicatorUpdateFlags.Appearance);
                    });
                }));

        /// <summary>Indicators are clipped outside the segment it belongs to.</summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }
        /// <summary>
        /// Clipping flag shared by the drawn series of this indicator.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register(
                "LimitYToStackSegment",
                typeof(bool),
                typeof(VolumeOscillator),
                new PropertyMetadata(true, delegate (DependencyObject d, DependencyPropertyChangedEventArgs e)
                {
                    VolumeOscillator that = (VolumeOscillator)d;
                    if (that.pointLineSeriesSignal == null || that.pointLineSeriesVO == null || that.constantLine == null || that.lineCollectionHistogram == null)
                    { return; }

                    that.Begin_InternalChange(() =>
                    {
                        // One chained assignment gives the same flag to the oscillator line, the
                        // signal line, the histogram collection and the zero line; seriesHistogram
                        // is not included.
                        that.pointLineSeriesVO.LimitYToStackSegment = 
                            that.pointLineSeriesSignal.LimitYToStackSegment = 
                            that.lineCollectionHistogram.LimitYToStackSegment = 
                            that.constantLine.LimitYToStackSegment = 
                            (bool)e.NewValue;
                        // Both value labels receive the same flag through SetHidden, the same call
                        // CreateIndicator makes when it builds them.
                        that.volLineWithValueLabel.SetHidden((bool)e.NewValue);
                        that.signalLineWithValueLabel.SetHidden((bool)e.NewValue);
                        that.Update(IndicatorUpdateFlags.Appearance);
                    });
                }));
        #endregion

        #region Read only members
        /// <summary>Default long moving average period count.</summary>
        const int DefaultPeriodLengthLong = 26;
        /// <summary>Default short moving average period count.</summary>
        const int DefaultPeriodLengthShort = 12;
        /// <summary>Default signal moving average period count.</summary>
        const int DefaultPeriodLengthSignal = 9;
        /// <summary>Default line width.</summary>
        const double DefaultLineWidth = 2.0;
        /// <summary>Default Moving average type.</summary>
        const MovingAverageType MA_TYPE_MODE = MovingAverageType.ExponentialMovingAverage;
        /// <summary>Default Moving average type for signal line.</summary>
        const MovingAverageType MA_TYPE_SIGNALMODE = MovingAverageType.ExponentialMovingAverage;

        #endregion

        /// <summary>
        /// Creates a new instance of the VolumeOscillator indicator with the default settings.
        /// </summary>
        public VolumeOscillator() : base(null, null)
        {
            // The base is given null for both arguments. Because no series exist yet, these
            // assignments only store values through the guarded callbacks, and CreateIndicator
            // reads them later.
            Title = "VO";
            SignalTitle = "Signal";
            HistogramTitle = "Histogram VO - Signal";
            VOLineColor = Definitions.AppearanceSettings.IndicatorCyan;
            SignalLineColor = Definitions.AppearanceSettings.IndicatorSignalLight;
            HistogramColor = Definitions.AppearanceSettings.MacdHistogramPositiveWeak;
        }

        #region Internal implementation
        /// <summary>
        /// Value label lines for the last oscillator and signal values, registered in the owner
        /// chart's volumeGridLines and closed in OnRemove.
        /// </summary>
        internal ValueLabelLine volLineWithValueLabel, signalLineWithValueLabel;
        /// <summary>
        /// First and last histogram X and the bar count, written by UpdateIndicatorOutput and read
        /// by ILineSettings.GetWidth to derive the bar spacing.
        /// </summary>
        internal VerticalBarsStat verticalData;
        /// <summary>
        /// Rebuilt on every UpdateIndicatorOutput with data and returned by ILineSettings.GetOwner.
        /// </summary>
        internal LineCollectionData verticalDataHistogram;
        /// <summary>
        /// Number of leading inputs with no oscillator value. With the other two counts below, it
        /// is set by RecalculationHandler and read by UpdateIndicatorOutput and GetFirstPointIndex.
        /// </summary>
        internal int currentValueCount = 0;
        /// <summary>
        /// Number of leading inputs with no signal value.
        /// </summary>
        internal int currentSignalCount = 0;
        /// <summary>
        /// Number of leading inputs with no histogram value.
        /// </summary>
        internal int currentHistogramCount = 0;

        /// <summary>
        /// Assigns indicator to given TradingChart and creates required data collection.
        /// </summary>
        /// <param name="chart">TradingChart for indicator to be assigned to</param>
        internal override void CompleteWithChart(TradingChart chart)
        {
            // The base call runs first, and axisXSub is then taken from OwnerChart's main X axis
            // before any series is created on it.
            base.CompleteWithChart(chart);

            axisXSub = OwnerChart.xAxisMain;
            // All series share axisXSub and yAxisSeg, so they must exist before CreateIndicator
            // builds anything.
            CreateIndicator();
        }

        void CreateIndicator()
        {
            // Oscillator line; Tag points back to this indicator and user interaction is turned
            // off.
            pointLineSeriesVO = new PointLineSeries(OwnerView, axisXSub, yAxisSeg);
            pointLineSeriesVO.Tag = this;
            pointLineSeriesVO.Title.Text = Title;
            pointLineSeriesVO.AllowUserInteraction = false;
            OwnerView.PointLineSeries.Add(pointLineSeriesVO);

            // Signal line, built the same way and titled from SignalTitle.
            pointLineSeriesSignal = new PointLineSeries(OwnerView, axisXSub, yAxisSeg);
            pointLineSeriesSignal.Tag = this;
            pointLineSeriesSignal.Title.Text = SignalTitle;
            pointLineSeriesSignal.AllowUserInteraction = false;
            OwnerView.PointLineSeries.Add(pointLineSeriesSignal);

            // Histogram drawn as a collection of vertical segments; its Lines are replaced on each
            // UpdateIndicatorOutput.
            lineCollectionHistogram = new LineCollection(OwnerView, axisXSub, yAxisSeg);
            lineCollectionHistogram.Tag = this;
            lineCollectionHistogram.Title.Text = Title;
            lineCollectionHistogram.AllowUserInteraction = false;
            // Behind is set so the histogram segments sit under the two lines.
            lineCollectionHistogram.Behind = true;
            lineCollectionHistogram.LineStyle.Color = HistogramColor;
            OwnerView.LineCollections.Add(lineCollectionHistogram);

            // Bar series given the histogram color as a solid fill; its fill color and title are
            // later changed through ILineSettings.SetColor.
            seriesHistogram = new BarSeries(OwnerView, axisXSub, yAxisSeg);
            seriesHistogram.Fill.Style = RectFillStyle.ColorOnly;
            seriesHistogram.Fill.GradientFill = GradientFill.Solid;
            seriesHistogram.Fill.Color = HistogramColor;
            seriesHistogram.AllowUserInteraction = false;
            OwnerView.BarSeries.Add(seriesHistogram);

            // Zero reference line, with Value set to 0.0 and BARS_BASE_Y also 0.0, so the
            // histogram segments and this line share one baseline. It is left out of the legend.
            constantLine = new ConstantLine(OwnerView, axisXSub, yAxisSeg);
            constantLine.LineStyle.Width = 2;
            constantLine.LineStyle.Color = Definitions.AppearanceSettings.MacdBaseLineColor;
            constantLine.AllowUserInteraction = false;
            constantLine.Value = 0.0;
            constantLine.ShowInLegendBox = false;
            constantLine.Title.Text = Strings.LongLabel_ZeroLeve2;
            OwnerView.ConstantLines.Add(constantLine);

            // AutoFormatLabels is off and RangeChanged is handled, so AxisY_RangeChanged chooses
            // the label format whenever the range changes.
            yAxisSeg.Title.Text = Title;
            yAxisSeg.AutoFormatLabels = false;
            yAxisSeg.RangeChanged += new AxisBase.RangeChangedEventHandler(AxisY_RangeChanged);

            // Width and colors are applied here from the stored values, because their callbacks
            // returned early before the series existed.
            ChartRoutines.UpdateLineAndPointStyle(pointLineSeriesVO, LineWidth, VOLineColor);
            ChartRoutines.UpdateLineAndPointStyle(pointLineSeriesSignal, LineWidth, SignalLineColor);

            // The clipping flag stored before creation is copied to the same four series that the
            // LimitYToStackSegment callback updates.
            pointLineSeriesVO.LimitYToStackSegment =
                pointLineSeriesSignal.LimitYToStackSegment =
                lineCollectionHistogram.LimitYToStackSegment =
                constantLine.LimitYToStackSegment =
                LimitYToStackSegment;

            // Value labels are created after the series, and both take their color and hidden
            // state from the stored properties.
            volLineWithValueLabel = new ValueLabelLine(this.OwnerChart, this.axisXSub, this.yAxisSeg);
            volLineWithValueLabel.SetValueLabelStyle(VOLineColor);
            volLineWithValueLabel.SetHidden(LimitYToStackSegment);
            this.OwnerChart.volumeGridLines.Add(volLineWithValueLabel);

            signalLineWithValueLabel = new ValueLabelLine(this.OwnerChart, this.axisXSub, this.yAxisSeg);
            signalLineWithValueLabel.SetValueLabelStyle(SignalLineColor);
            signalLineWithValueLabel.SetHidden(LimitYToStackSegment);
            this.OwnerChart.volumeGridLines.Add(signalLineWithValueLabel);

            // IsInitialized is set only after every series and label exists.
            IsInitialized = true;
        }

        /// <summary>
        /// Unassigns indicator from TradingChart.
        /// </summary>
        internal override void OnRemove()
        {
            // Removing a new delegate for the same method and target detaches the handler added in
            // CreateIndicator, since delegate equality compares target and method.
            yAxisSeg.RangeChanged -= new AxisBase.RangeChangedEventHandler(AxisY_RangeChanged);

            // Each series is taken out of OwnerView before it is disposed; all five series created
            // in CreateIndicator are handled here.
            OwnerView.PointLineSeries.Remove(pointLineSeriesVO);
            pointLineSeriesVO.Dispose();

            OwnerView.PointLineSeries.Remove(pointLineSeriesSignal);
            pointLineSeriesSignal.Dispose();

            OwnerView.LineCollections.Remove(lineCollectionHistogram);
            lineCollectionHistogram.Dispose();

            OwnerView.BarSeries.Remove(seriesHistogram);
            seriesHistogram.Dispose();

            OwnerView.ConstantLines.Remove(constantLine);
            constantLine.Dispose();

            // The value labels are closed rather than removed from volumeGridLines here, and
            // base.OnRemove runs last.
            volLineWithValueLabel.Close();
            signalLineWithValueLabel.Close();
            base.OnRemove();
        }

        /// <summary>
        /// Keeps the Y axis label format in step with the range: when
        /// ChartRoutines.GetKMBLabelTextForAxisY gives a format that differs from the current one,
        /// the format is swapped.
        /// </summary>
        void AxisY_RangeChanged(object sender, RangeChangedEventArgs e)
        {
            string currentFormat = ChartRoutines.GetKMBLabelTextForAxisY(e.Axis);
            if (e.Axis.GetLabelsFormat() != currentFormat)
            {
                // This render pass is cancelled when the format changes; once the new format is
                // set, a later call finds the formats equal and rendering goes ahead.
                e.CancelRendering = true;
                e.Axis.LabelsNumberFormat = currentFormat;
            }
        }

        /// <summary>
        /// Handler for recalculation neccesary
        /// </summary>
        /// <param name="values">Array of values to be used for calculation</param>
        /// <param name="volValues">Array out values to contain calculated VO values</param>
        /// <param name="signalValues">Array out values to contain calculated signal values</param>
        /// <param name="histogramValues">Array out values to contain calculated histogram values</param>
        internal void RecalculationHandler(System.Double[] values, out System.Double[] volValues, out System.Double[] signalValues, out System.Double[] histogramValues)
        {
            // Input choice in order of priority: a source indicator's series, then an OHLC field
            // of the chart's current data, otherwise the values passed in.
            double[] usedValues = values;
            var len = values.Length;

            // indicatorOffset is reset to 0 here and stays 0 unless a source indicator supplies
            // its own offset.
            indicatorOffset = 0;
            if (_source != null)
            {
                double[][] indVal = _source.GetIndicatorValues();
                // An index below 0 or past the source's series count falls back to 0. For example,
                // with 3 series an index of 3 becomes 0.
                if (_seriesIndex < 0 || _seriesIndex + 1 > indVal.Length)
                {
                    _seriesIndex = 0;
                }
                usedValues = indVal[_seriesIndex];
                // The source's offset is carried over, so UpdateIndicatorOutput can shift X values
                // by the leading entries the source itself lacked.
                indicatorOffset = _source.indicatorOffset;
            }
            else if (_ohlcField.HasValue)
            {
                // Each case extracts one field from the chart's current OHLC data; any other field
                // value leaves usedValues as the passed-in values.
                OhlcData[] data = OwnerChart.GetCurrentData();
                switch (_ohlcField)
                {
                    case OhlcField.Open:
                        usedValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(data);
                        break;
                    case OhlcField.High:
                        usedValues = OhlcDataRoutines.GetHighValuesFromOhlcData(data);
                        break;
                    case OhlcField.Low:
                        usedValues = OhlcDataRoutines.GetLowValuesFromOhlcData(data);
                        break;
                    case OhlcField.Close:
                        usedValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(data);
                        break;
                    case OhlcField.Volume:
                        usedValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data);
                        break;
                    case OhlcField.OpenInterest:
                        usedValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data);
                        break;
                }
            }
            // The out arrays are set to null first; after the call they hold whatever
            // CalculateVolumeOscillator assigned.
            volValues = null;
            signalValues = null;
            histogramValues = null;
            // Short, long and signal periods, the percentage flag and both average types all come
            // from the dependency properties at the time of this call.
            if (TechnicalAnalysisRoutines.CalculateVolumeOscillator(usedValues, ShortPeriodCount, LongPeriodCount, SignalPeriodCount, CalculateAsPercentage, MovingAverageType, MovingAverageSignal, out volValues, out signalValues, out histogramValues))
            {
                // The counts are measured against values.Length, not usedValues. Example: 100
                // values with 75 oscillator, 67 signal and 67 histogram outputs give counts of 25,
                // 33 and 33.
                currentValueCount = len - volValues.Length;
                currentSignalCount = len - signalValues.Length;
                currentHistogramCount = len - histogramValues.Length;
            }
            else
            {
                // When the calculation reports failure, all three counts are 0.
                currentValueCount = currentSignalCount = currentHistogramCount = 0;
            }
        }

        /// <summary>
        /// Calculates indicator data and updates them onto the chart.
        /// </summary>
        /// <param name="values">Array of values to be used for calculation</param>
        /// <param name="volValues">Array of values to be drawn as VOL line values</param>
        /// <param name="signalValues">Array of values to be drawn as signal line values</param>
        /// <param name="histogramValues">Array of values to be drawn as histogram bar values</param>
        /// <param name="lineWidth">Width of bars</param>
        internal void UpdateIndicatorOutput(double[] values, double[] volValues, double[] signalValues, double[] histogramValues, float lineWidth)
        {
            // Both lines and the histogram are emptied first, so a call with any null array leaves
            // nothing drawn.
            pointLineSeriesVO.Clear();
            pointLineSeriesSignal.Clear();
            lineCollectionHistogram.Lines = new SegmentLine[0];
            // Output is drawn only when all four arrays are present; otherwise the value labels
            // are moved to double.MaxValue below.
            if (values != null && volValues != null && signalValues != null && histogramValues != null)
            {

                // X values for the oscillator points, taken from the values array by the loop
                // below.
                double[] xValues = new double[volValues.Length];
                for (int i = 0; i < volValues.Length; i++)
                {
                    // X values here are taken past the number of leading inputs the oscillator
                    // could not produce, plus the parent indicator's own prepended count, so each
                    // output lands under the bar it belongs to. volValues.Length
                    // entries of values past those are read, so values must hold that many more.
                    xValues[i] = values[i + currentValueCount + indicatorOffset];
                }
                // Each oscillator value is paired with its X value and added in one call.
                pointLineSeriesVO.AddPoints(xValues, volValues, false);

                // Signal points take the last tmpCount X values, aligning signal output to the
                // end. Example: 75 oscillator and 67 signal values give an offset of 8, so
                // xValues[8..74] are copied.
                int tmpCount = signalValues.Length;
                double[] xValuesSignal = new double[tmpCount];
                int offset = volValues.Length - tmpCount;
                Array.Copy(xValues, offset, xValuesSignal, 0, tmpCount);
                pointLineSeriesSignal.AddPoints(xValuesSignal, signalValues, false);

                // The histogram uses the same end-alignment: its X values are the last
                // tmpHistogramCount entries of xValues.
                int tmpHistogramCount = histogramValues.Length;
                double[] xValuesHistogram = new double[tmpHistogramCount];
                offset = volValues.Length - tmpHistogramCount;
                Array.Copy(xValues, offset, xValuesHistogram, 0, tmpHistogramCount);

                // Stores the first and last histogram X and the bar count for
                // ILineSettings.GetWidth; this reads xValuesHistogram[0], so it assumes at least
                // one histogram value.
                verticalData.FirstX = xValuesHistogram[0];
                verticalData.LastX = xValuesHistogram[tmpHistogramCount - 1];
                verticalData.Count = tmpHistogramCount;

                


                // One point per histogram value, used to build the vertical bar segments from the
                // zero base.
                List<PointDouble2D> lst = new List<PointDouble2D>();
                this.verticalDataHistogram = new LineCollectionData();
                this.verticalDataHistogram.XValues = xValuesHistogram;
                this.verticalDataHistogram.YValues = histogramValues;
                // Every entry of Lines refers to the same lineCollectionHistogram, one per bar,
                // next to the X and Y values handed out through GetOwner.
                this.verticalDataHistogram.Lines = new LineCollection[tmpHistogramCount];
                
                for (int i = 0; i < tmpHistogramCount; i++)
                {
                    double v = histogramValues[i];
                    PointDouble2D p = new PointDouble2D(xValuesHistogram[i], v);
                    lst.Add(p);
                    this.verticalDataHistogram.Lines[i] = lineCollectionHistogram;
                }


                // Segments are built from BARS_BASE_Y to each histogram value, and their width
                // comes from the caller's lineWidth.
                lineCollectionHistogram.Lines = ChartRoutines.MakeLineCollectionVerticalBars(BARS_BASE_Y, lst);
                lineCollectionHistogram.LineStyle.Width = lineWidth;

                // The labels show the newest oscillator and signal values, which are the last
                // entry of each array.
                volLineWithValueLabel.SetValue(volValues[volValues.Length - 1]);
                signalLineWithValueLabel.SetValue(signalValues[signalValues.Length - 1]);
            }
            else
            {
                // Without output, both labels are set to double.MaxValue.
                volLineWithValueLabel.SetValue(double.MaxValue);
                signalLineWithValueLabel.SetValue(double.MaxValue);
            }
            // After redrawing, every indicator on the chart receives SignalDataChange with this
            // indicator, so ones that use it as a source can update in turn.
            Update(IndicatorUpdateFlags.Appearance);
            //let parent know, to support cascading updates
            foreach (Indicator child in OwnerChart.Indicators)
            {
                child.SignalDataChange(this);
            }
            bool rescaled;
            // The segment's Y axis is refit to the new data, and the rescaled result is not used.
            yAxisSeg.Fit(0, out rescaled, false, false);
        }


        /// <summary>
        /// The value label type is passed on to both labels.
        /// </summary>
        internal override void SetValueLabelStyle(ValueLabelType current)
        {
            this.volLineWithValueLabel.ConfigValueLabelType(current);
            this.signalLineWithValueLabel.ConfigValueLabelType(current);
        }

        #endregion

        #region Public members
        #region Propeties


        #region Implementing VBS interface

        /// <summary>
        /// The requested width is rounded up before use, so 2.3 becomes 3 and 4.0 stays 4; only the
        /// histogram segments change.
        /// </summary>
        void ILineSettings.SetWidth(float lineWidth)
        {
            float w = (float)Math.Ceiling(lineWidth);
            lineCollectionHistogram.LineStyle.Width = w;
        }

        /// <summary>
        /// Bar spacing in pixels: the screen distance between the first and last histogram X
        /// divided by Count - 1, clamped to 1..10. Example: 600 px over 61 bars gives 10, and 121
        /// bars give 5.
        /// </summary>
        float ILineSettings.GetWidth()
        {
            float tmp = (float)(axisXSub.ValueToCoord(verticalData.LastX, true) - axisXSub.ValueToCoord(verticalData.FirstX, true)) / (verticalData.Count - 1);
            if (tmp > 10) tmp = 10;
            if (tmp < 1) tmp = 1;
            return tmp;
        }

        /// <summary>
        /// Changes the bar series fill and legend title, not the line collection's color.
        /// </summary>
        void ILineSettings.SetColor(Color newColor, string newLegend)
        {
            this.seriesHistogram.Fill.Color = newColor;
            this.seriesHistogram.Title.Text = newLegend;
        }

        /// <summary>
        /// Always reports the histogram as visible.
        /// </summary>
        bool ILineSettings.IsVisible()
        {
            return true;
        }
        /// <summary>
        /// Returns the data built by the last UpdateIndicatorOutput call that drew output.
        /// </summary>
        LineCollectionData ILineSettings.GetOwner() 
        {
            return this.verticalDataHistogram;
        }
        #endregion
        #region Overrides

        /// <summary>
        /// Gets indicator values that are currently being drawn.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            // Histogram values are read back from the drawn segments' BY values, so they reflect
            // what is currently drawn.
            double[] hv = new double[lineCollectionHistogram.Lines.Length];
            for (int i = 0; i < lineCollectionHistogram.Lines.Length; i++)
            {
                hv[i] = lineCollectionHistogram.Lines[i].BY;
            }
            // Series order is oscillator, signal, histogram; a dependent indicator picks one of
            // these with its series index in RecalculationHandler.
            return new double[][] { pointLineSeriesVO.GetYValues(), pointLineSeriesSignal.GetYValues(), hv };
        }

        /// <summary>
        /// Returns the number of leading inputs without output for the given series, taken from the
        /// last RecalculationHandler call; any other series, including null, gets 0.
        /// </summary>
        internal override int GetFirstPointIndex(SeriesBaseXY series = null)
        {
            if (series == lineCollectionHistogram)
            {
                return currentHistogramCount;
            }
            else if (series == pointLineSeriesSignal)
            {
                return currentSignalCount;
            }
            else if (series == pointLineSeriesVO)
            {
                return currentValueCount;
            }
            return 0;
        }

        /// <summary>
        /// Matches the series against the three drawn ones, falling back to Title for any other
        /// series.
        /// </summary>
        internal override string GetSeriesTitle(SeriesBaseXY series)
        {
            if (series == lineCollectionHistogram)
            {
                return HistogramTitle;
            }
            else if (series == pointLineSeriesSignal)
            {
                return SignalTitle;
            }
            else if (series == pointLineSeriesVO)
            {
                return Title;
            }
            return Title;
        }
        #endregion

        #endregion
        #endregion
        #region Private implementation
        /// <summary>Chart sub and price canvas axis' Y 0 line reference coordinate.</summary>
        private const double BARS_BASE_Y = 0.0;

        /// <summary>XSeries for the indicator lines.</summary>
        private AxisX axisXSub;

        /// <summary>PointLineSeries Volume Oscillator.</summary>
        private PointLineSeries pointLineSeriesVO;

        /// <summary>PointLineSeries signal.</summary>
        private PointLineSeries pointLineSeriesSignal;

        /// <summary>
        /// Histogram segments from the zero base to each value, rebuilt on every
        /// UpdateIndicatorOutput call.
        /// </summary>
        private LineCollection lineCollectionHistogram;

        /// <summary>
        /// Zero line created in CreateIndicator, clipped together with the other series.
        /// </summary>
        internal ConstantLine constantLine;

        /// <summary>
        /// Bar series whose fill and legend title are set through ILineSettings.SetColor.
        /// </summary>
        private BarSeries seriesHistogram;
        #endregion
    }
}

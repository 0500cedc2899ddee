/*
 * Computes a MACD indicator and draws it in its own y-axis segment of a trading chart. It draws a
 * MACD line, a signal line, a zero line and a histogram split into four line collections by sign
 * and by direction against the previous bar. CompleteWithChart must run first: it records the main
 * x axis and, through InitStaticVisuals, creates and registers every series and both value labels.
 * CalculateIndicatorValue then reads its input from a source indicator, an OHLC field or the
 * caller's array, and stores how many leading input points each output lacks. SetIndicatorValues
 * uses those stored offsets to place points on the x axis and records bar spacing data that the
 * ILineSettings members use for histogram widths. OnRemove detaches and disposes what
 * InitStaticVisuals created.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Media;


using System.ComponentModel;

using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// Class for Moving Average Convergence Divergence (MACD). 
    /// </summary>
    public partial class MovingAverageConvergenceDivergence : SegmentIndicator, ILineSettings
    {
        #region Private fields

        /// <summary>
        /// Main x axis of the owner chart, taken in CompleteWithChart and shared by every series;
        /// GetWidth returns 0 while it is null.
        /// </summary>
        private AxisX xAxis;
        /// <summary>
        /// The MACD and signal lines are plotted point by point, while the zero line is a constant
        /// line at value 0.
        /// </summary>
        private PointLineSeries macdLine;
        private PointLineSeries signalLine;
        private ConstantLine zeroLine;

        /// <summary>
        /// One collection per histogram colour class. Each bar is drawn as a vertical segment in
        /// exactly one of them, chosen in SetIndicatorValues.
        /// </summary>
        private LineCollection histogramPositiveStrong;
        private LineCollection histogramPositiveWeak;
        private LineCollection histogramNegativeWeak;
        private LineCollection histogramNegativeStrong;
        /// <summary>
        /// Bar series registered with the view but never filled with data here;
        /// ILineSettings.SetColor sets its fill colour and title.
        /// </summary>
        private BarSeries histogramBars;
        /// <summary>
        /// Number of leading input points that have no MACD value, computed as input count minus
        /// output length; GetFirstPointIndex reports it for the MACD line.
        /// </summary>
        private int macdOffset;
        /// <summary>
        /// Same difference for the shorter signal output, reported for the signal line.
        /// </summary>
        private int signalOffset;
        /// <summary>
        /// Same difference for the histogram output, reported for all four histogram collections.
        /// </summary>
        private int histogramOffset;

        /// <summary>
        /// Defaults 9, 12 and 26 feed the PropertyMetadata of the three period properties.
        /// </summary>
        private const int DefaultSignalPeriod = 9;
        private const int DefaultShortPeriod = 12;
        private const int DefaultLongPeriod = 26;
        private const double DefaultLineWidth = 2.0;
        /// <summary>
        /// Last histogram array plotted; GetIndicatorValues returns it as the third series, and it
        /// stays null until data has been set.
        /// </summary>
        private double[] histogramData;

        /// <summary>
        /// First and last histogram x value and bar count, written by SetIndicatorValues and read
        /// by ILineSettings.GetWidth.
        /// </summary>
        private VerticalBarsStat barsStat;
        /// <summary>
        /// Per-bar record of x, y and owning collection, rebuilt on each data update and returned
        /// by ILineSettings.GetOwner.
        /// </summary>
        private LineCollectionData segmentsOfLines;

        /// <summary>
        /// Value labels for the latest MACD and signal values, added to the owner chart's
        /// volumeGridLines list.
        /// </summary>
        internal ValueLabelLine macdLabel;
        internal ValueLabelLine signalLabel;

        private const string DefaultTitle = "MACD";
        private const string DefaultMacdTitle = "MACD";
        private const string DefaultSignalTitle = "Signal";
        private const string DefaultHistogramTitle = "Histogram Signal - MACD";

        #endregion

        #region Constructor

        /// <summary>
        /// Initialises a new instance of the MACD.
        /// </summary>
        public MovingAverageConvergenceDivergence()
            : base(null, null)
        {
            // These assignments fire the property callbacks, but no series exist yet, so each
            // callback stops at its guard and the values are only stored.
            Title = "MACD";
            MacdTitle = "MACD";
            SignalTitle = "Signal";
            HistogramTitle = "Histogram Signal - MACD";

            // Colours come from the shared appearance settings, the same values used as the
            // dependency property defaults below.
            BaseLineColor = Definitions.AppearanceSettings.MacdBaseLineColor;
            MacdLineColor = Definitions.AppearanceSettings.IndicatorCyan;
            SignalLineColor = Definitions.AppearanceSettings.IndicatorSignalLight;
            HistogramPositiveStrongColor = Definitions.AppearanceSettings.MacdHistogramPositiveStrong;
            HistogramPositiveWeakColor = Definitions.AppearanceSettings.MacdHistogramPositiveWeak;
            HistogramNegativeStrongColor = Definitions.AppearanceSettings.MacdHistogramNegativeStrong;
            HistogramNegativeWeakColor = Definitions.AppearanceSettings.MacdHistogramNegativeWeak;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Attaches the indicator to a chart. Nothing happens, not even the base call, when the
        /// chart has no main x axis yet.
        /// </summary>
        internal override void CompleteWithChart(TradingChart tradingChart)
        {
            if (tradingChart.xAxisMain == null)
                return;

            base.CompleteWithChart(tradingChart);

            // The axis must be stored before InitStaticVisuals, which passes xAxis to every series
            // it creates.
            xAxis = this.OwnerChart.xAxisMain;

            InitStaticVisuals();
        }

        /// <summary>
        /// Builds every visual once and applies the current property values to them. The property
        /// callbacks stay no-ops until this has run.
        /// </summary>
        private void InitStaticVisuals()
        {
            // Without a view there is nowhere to add series, so the fields stay null and
            // IsInitialized is not set.
            if (OwnerView == null)
                return;

            // Both lines share the indicator's y-axis segment and carry the indicator as Tag; user
            // interaction and highlighting are switched off.
            macdLine = new PointLineSeries(OwnerView, xAxis, yAxisSeg);
            macdLine.Tag = this;
            macdLine.Title.Text = MacdTitle;
            macdLine.Highlight = Highlight.None;
            macdLine.AllowUserInteraction = false;
            OwnerView.PointLineSeries.Add(macdLine);

            signalLine = new PointLineSeries(OwnerView, xAxis, yAxisSeg);
            signalLine.Tag = this;
            signalLine.Title.Text = SignalTitle;
            signalLine.Highlight = Highlight.None;
            signalLine.AllowUserInteraction = false;
            OwnerView.PointLineSeries.Add(signalLine);

            // The four histogram collections are drawn behind other series and all take the
            // indicator Title, not HistogramTitle.
            histogramPositiveStrong = new LineCollection(OwnerView, xAxis, yAxisSeg);
            histogramPositiveStrong.Tag = this;
            histogramPositiveStrong.Title.Text = Title;
            histogramPositiveStrong.Highlight = Highlight.None;
            histogramPositiveStrong.Behind = true;
            histogramPositiveStrong.AllowUserInteraction = false;
            OwnerView.LineCollections.Add(histogramPositiveStrong);

            histogramPositiveWeak = new LineCollection(OwnerView, xAxis, yAxisSeg);
            histogramPositiveWeak.Tag = this;
            histogramPositiveWeak.Title.Text = Title;
            histogramPositiveWeak.Highlight = Highlight.None;
            histogramPositiveWeak.Behind = true;
            histogramPositiveWeak.AllowUserInteraction = false;
            OwnerView.LineCollections.Add(histogramPositiveWeak);

            histogramNegativeStrong = new LineCollection(OwnerView, xAxis, yAxisSeg);
            histogramNegativeStrong.Tag = this;
            histogramNegativeStrong.Title.Text = Title;
            histogramNegativeStrong.Highlight = Highlight.None;
            histogramNegativeStrong.Behind = true;
            histogramNegativeStrong.AllowUserInteraction = false;
            OwnerView.LineCollections.Add(histogramNegativeStrong);

            histogramNegativeWeak = new LineCollection(OwnerView, xAxis, yAxisSeg);
            histogramNegativeWeak.Tag = this;
            histogramNegativeWeak.Title.Text = Title;
            histogramNegativeWeak.Highlight = Highlight.None;
            histogramNegativeWeak.Behind = true;
            histogramNegativeWeak.AllowUserInteraction = false;
            OwnerView.LineCollections.Add(histogramNegativeWeak);

            // Bar series with a solid colour-only fill and no data; its colour is set through
            // ILineSettings.SetColor.
            histogramBars = new BarSeries(OwnerView, xAxis, yAxisSeg);
            histogramBars.Fill.Style = RectFillStyle.ColorOnly;
            histogramBars.Fill.GradientFill = GradientFill.Solid;
            histogramBars.AllowUserInteraction = false;
            OwnerView.BarSeries.Add(histogramBars);

            // Horizontal reference at y = 0 with width 1, kept out of the legend box.
            zeroLine = new ConstantLine(OwnerView, xAxis, yAxisSeg);
            zeroLine.LineStyle.Width = 1;
            zeroLine.AllowUserInteraction = false;
            zeroLine.Value = 0;
            zeroLine.ShowInLegendBox = false;
            zeroLine.Title.Text = "Zero line";
            OwnerView.ConstantLines.Add(zeroLine);

            // The y-axis segment is labelled with the indicator's general Title.
            yAxisSeg.Title.Text = Title;

            zeroLine.LineStyle.Color = BaseLineColor;

            // Styles are set from the stored properties here because the callbacks ignored them
            // while the series did not exist.
            ChartRoutines.UpdateLineAndPointStyle(macdLine, LineWidth, MacdLineColor);
            ChartRoutines.UpdateLineAndPointStyle(signalLine, LineWidth, SignalLineColor);

            histogramPositiveStrong.LineStyle.Color = HistogramPositiveStrongColor;
            histogramPositiveWeak.LineStyle.Color = HistogramPositiveWeakColor;
            histogramNegativeWeak.LineStyle.Color = HistogramNegativeWeakColor;
            histogramNegativeStrong.LineStyle.Color = HistogramNegativeStrongColor;

            // Clipping starts from the current LimitYToStackSegment value; later changes go
            // through OnLimitYToStackSegmentChanged.
            macdLine.LimitYToStackSegment = signalLine.LimitYToStackSegment = zeroLine.LimitYToStackSegment =
                LimitYToStackSegment;
            histogramPositiveStrong.LimitYToStackSegment = histogramPositiveWeak.LimitYToStackSegment = LimitYToStackSegment;
            histogramNegativeStrong.LimitYToStackSegment = histogramNegativeWeak.LimitYToStackSegment = LimitYToStackSegment;

            // Each label starts in its line's colour and is hidden according to the clipping flag,
            // which defaults to true.
            macdLabel = new ValueLabelLine(OwnerChart, xAxis, yAxisSeg);
            macdLabel.SetValueLabelStyle(MacdLineColor);
            macdLabel.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(macdLabel);

            signalLabel = new ValueLabelLine(OwnerChart, xAxis, yAxisSeg);
            signalLabel.SetValueLabelStyle(SignalLineColor);
            signalLabel.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(signalLabel);

            // Set only after every series and label exists, so a partial build leaves the
            // indicator uninitialised.
            IsInitialized = true;
        }

        /// <summary>
        /// Undoes InitStaticVisuals: each series is taken out of its view list and disposed, both
        /// labels are closed, and base cleanup runs last.
        /// </summary>
        internal override void OnRemove()
        {
            OwnerView.PointLineSeries.Remove(macdLine);
            macdLine.Dispose();

            OwnerView.PointLineSeries.Remove(signalLine);
            signalLine.Dispose();

            OwnerView.LineCollections.Remove(histogramNegativeStrong);
            histogramNegativeStrong.Dispose();

            OwnerView.LineCollections.Remove(histogramNegativeWeak);
            histogramNegativeWeak.Dispose();

            OwnerView.LineCollections.Remove(histogramPositiveWeak);
            histogramPositiveWeak.Dispose();

            OwnerView.LineCollections.Remove(histogramPositiveStrong);
            histogramPositiveStrong.Dispose();

            OwnerView.BarSeries.Remove(histogramBars);
            histogramBars.Dispose();

            OwnerView.ConstantLines.Remove(zeroLine);
            zeroLine.Dispose();


            macdLabel.Close();

            signalLabel.Close();

            base.OnRemove();
        }

        /// <summary>
        /// Computes MACD, signal and histogram arrays and stores each array's offset for later
        /// plotting. It returns false with all offsets 0 when no MACD array comes back. Input
        /// priority is a source indicator's series, then an OHLC field, then the caller's inValues.
        /// </summary>
        internal bool CalculateIndicatorValue(double[] inValues, int panid, int xOffset, int dataCount,
            out double[] macdValues, out double[] signalValues, out double[] histogramValues)
        {
            // The count is read from the caller's array before it may be replaced below, and all
            // three offsets are measured against it.
            int inValCount = inValues.Length;
            // Reset on each call, so an offset inherited from a source indicator is kept only
            // while that source exists.
            indicatorOffset = 0;

            if (_source != null)
            {
                double[][] indVals = _source.GetIndicatorValues();
                // An out-of-range series index falls back to 0. For example, with three series
                // from the source, index 3 or −1 becomes 0 and the first series is used.
                if (_seriesIndex < 0 || _seriesIndex + 1 > indVals.Length)
                    _seriesIndex = 0;
                inValues = indVals[_seriesIndex];
                // The source's own offset is kept so SetIndicatorValues can shift x positions past
                // the bars the source already skipped.
                indicatorOffset = _source.indicatorOffset;
            }
            else if (_ohlcField != null)
            {
                // The values of the chosen OHLC field are pulled from the chart's current data and
                // replace the caller's array.
                OhlcData[] ohlcData = OwnerChart.GetCurrentData();
                switch (_ohlcField)
                {
                    case OhlcField.Open:
                        inValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.High:
                        inValues = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.Low:
                        inValues = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.Close:
                        inValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.Volume:
                        inValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.OpenInterest:
                        inValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcData);
                        break;
                    // Any other field value leaves the caller's inValues in use.
                    default:
                        break;
                }
            }
            macdValues = null;
            signalValues = null;
            histogramValues = null;

            // All three averages (fast, slow and signal) are exponential, and the periods come
            // from the dependency properties.
            TechnicalAnalysisRoutines.CalculateMACD(inValues, ShortPeriodCount, LongPeriodCount, SignalPeriodCount,
                MovingAverageType.ExponentialMovingAverage, MovingAverageType.ExponentialMovingAverage,
                MovingAverageType.ExponentialMovingAverage, out macdValues, out signalValues, out histogramValues);


            // Only the MACD array is checked; when it is present, the signal and histogram arrays
            // are used for their offsets too.
            if (macdValues != null)
            {
                // For example, with 100 input points and 75 MACD values returned, macdOffset is
                // 25; a 67-value signal gives signalOffset 33.
                macdOffset = inValCount - macdValues.Length;
                signalOffset = inValCount - signalValues.Length;
                histogramOffset = inValCount - histogramValues.Length;

                return true;
            }
            else
            {
                macdOffset = 0;
                signalOffset = 0;
                histogramOffset = 0;
                return false;
            }
        }

        /// <summary>
        /// Replaces all plotted data with new arrays, updates the labels, notifies the chart's
        /// indicators and refits the y axis. indX supplies x values indexed like the input data,
        /// and barLineWidth sets the histogram segment width.
        /// </summary>
        internal void SetIndicatorValues(double[] indX, double[] macdValues, double[] signalValues,
            double[] histogramValues, float barLineWidth)
        {
            // The histogram collections are not checked here, but all series are created together
            // in InitStaticVisuals.
            if (macdLine == null || signalLine == null)
                return;

            // Old points and segments are cleared before the null check, so missing arrays leave
            // the indicator empty rather than stale.
            macdLine.Clear();
            signalLine.Clear();
            histogramNegativeStrong.Lines = new SegmentLine[0];
            histogramPositiveWeak.Lines = new SegmentLine[0];
            histogramPositiveStrong.Lines = new SegmentLine[0];
            histogramNegativeWeak.Lines = new SegmentLine[0];

            if (indX != null && macdValues != null && signalValues != null && histogramValues != null)
            {
                // X positions are taken past the bars the MACD consumed plus any offset inherited
                // from a source indicator.
                double[] xValues = new double[macdValues.Length];
                for (int i = 0; i < macdValues.Length; i++)
                    xValues[i] = indX[i + macdOffset + indicatorOffset];

                // Stored for GetIndicatorValues, which exposes it as the third output.
                histogramData = histogramValues;

                macdLine.AddPoints(xValues, macdValues, false);

                // The signal array is shorter than the MACD array, so its x values are the tail of
                // xValues. For example, with 75 MACD and 67 signal values, newArrayStart is 8 and
                // xValues[8..74] are copied.
                int macdCount = macdValues.Length;
                int signalCount = signalValues.Length;
                double[] signalXValues = new double[signalCount];
                int newArrayStart = macdCount - signalCount;
                Array.Copy(xValues, newArrayStart, signalXValues, 0, signalCount);
                signalLine.AddPoints(signalXValues, signalValues, false);

                // The histogram uses the same tail alignment, starting at macdCount minus
                // histogramCount.
                int histogramCount = histogramValues.Length;
                double[] histogramXValues = new double[histogramCount];
                newArrayStart = macdCount - histogramCount;
                Array.Copy(xValues, newArrayStart, histogramXValues, 0, histogramCount);

                // Bar spacing data for GetWidth: the x span of the histogram and its bar count.
                barsStat.FirstX = histogramXValues[0];
                barsStat.LastX = histogramXValues[histogramCount - 1];
                barsStat.Count = histogramCount;

                List<PointDouble2D> positiveStrongPoints = new List<PointDouble2D>();
                List<PointDouble2D> positiveWeakPoints = new List<PointDouble2D>();
                List<PointDouble2D> negativeStrongPoints = new List<PointDouble2D>();
                List<PointDouble2D> negativeWeakPoints = new List<PointDouble2D>();

                // Rebuilt every call: each bar's x, y and the collection chosen for it below.
                segmentsOfLines = new LineCollectionData();
                segmentsOfLines.XValues = histogramXValues;
                segmentsOfLines.YValues = histogramValues;
                segmentsOfLines.Lines = new LineCollection[histogramCount];

                // Bars are sorted by sign and by direction against the previous bar. For example,
                // −1, −2, −1.5, 0.5, 0.3 become negative weak, negative strong, negative weak,
                // positive strong, positive weak.
                for (int i = 0; i < histogramCount; i++)
                {
                    double histVal = histogramValues[i];
                    PointDouble2D inputp = new PointDouble2D(histogramXValues[i], histVal);
                    // Zero counts as positive, so a 0 bar goes to one of the positive collections.
                    if (histVal < 0)
                    {
                        // The first bar has no predecessor, so it is always weak.
                        if (i > 0 && histVal < histogramValues[i - 1])
                        {
                            negativeStrongPoints.Add(inputp);
                            segmentsOfLines.Lines[i] = histogramNegativeStrong;
                        }
                        else
                        {
                            negativeWeakPoints.Add(inputp);
                            segmentsOfLines.Lines[i] = histogramNegativeWeak;
                        }
                    }
                    else
                    {
                        // Positive strong needs a strict rise; an equal value stays weak.
                        if (i > 0 && histVal > histogramValues[i - 1])
                        {
                            positiveStrongPoints.Add(inputp);
                            segmentsOfLines.Lines[i] = histogramPositiveStrong;
                        }
                        else
                        {
                            positiveWeakPoints.Add(inputp);
                            segmentsOfLines.Lines[i] = histogramPositiveWeak;
                        }
                    }
                }
                // Each collection receives vertical bars built from its own group of points, and
                // the width from the caller.
                histogramPositiveStrong.Lines = ChartRoutines.MakeLineCollectionVerticalBars(0, positiveStrongPoints);
                histogramPositiveStrong.LineStyle.Width = barLineWidth;

                histogramPositiveWeak.Lines = ChartRoutines.MakeLineCollectionVerticalBars(0, positiveWeakPoints);
                histogramPositiveWeak.LineStyle.Width = barLineWidth;

                histogramNegativeStrong.Lines = ChartRoutines.MakeLineCollectionVerticalBars(0, negativeStrongPoints);
                histogramNegativeStrong.LineStyle.Width = barLineWidth;

                histogramNegativeWeak.Lines = ChartRoutines.MakeLineCollectionVerticalBars(0, negativeWeakPoints);
                histogramNegativeWeak.LineStyle.Width = barLineWidth;

                // Labels show the last MACD and signal values, the rightmost points of each line.
                macdLabel.SetValue(macdValues[macdValues.Length - 1]);
                signalLabel.SetValue(signalValues[signalValues.Length - 1]);
            }
            else
            {
                // With no data, both labels are given Double.MaxValue instead of a last value.
                macdLabel.SetValue(Double.MaxValue);
                signalLabel.SetValue(Double.MaxValue);
            }
            // The appearance refresh runs after the data is in place, on both the data and no-data
            // paths.
            Update(IndicatorUpdateFlags.Appearance);

            // Every indicator in the chart's list, this one included, receives SignalDataChange
            // with this indicator as the argument.
            foreach (Indicator ind in OwnerChart.Indicators)
            {
                ind.SignalDataChange(this);
            }

            bool ef = false;
            // The y-axis segment is refitted to the new data; the out flag is not used.
            yAxisSeg.Fit(0, out ef, false, false);
        }

        /// <summary>
        /// Applies the requested label type to both value labels.
        /// </summary>
        internal override void SetValueLabelStyle(ValueLabelType valueLabelType)
        {
            macdLabel.ConfigValueLabelType(valueLabelType);
            signalLabel.ConfigValueLabelType(valueLabelType);
        }

        /// <summary>
        /// Gives the on-screen spacing between histogram bars, clamped to the range 1 to 10 pixels.
        /// </summary>
        float ILineSettings.GetWidth()
        {
            if (xAxis == null)
                return 0;

            // Pixel span divided by gaps between bars. For example, with the first bar at 100 and
            // the last at 600 and 51 bars, 500 / 50 gives 10; with 201 bars it gives 2.5.
            float lineLength = (float)(xAxis.ValueToCoord(barsStat.LastX, true) - xAxis.ValueToCoord(barsStat.FirstX, true)) / (barsStat.Count - 1);
            if (lineLength > 10)
                lineLength = 10;
            if (lineLength < 1)
                lineLength = 1;
            return lineLength;
        }

        /// <summary>
        /// Sets the segment width of all four histogram collections; it does nothing before they
        /// are created.
        /// </summary>
        void ILineSettings.SetWidth(float width)
        {
            if (histogramPositiveStrong == null)
                return;

            // Widths are rounded up to whole pixels; for example, 2.5 becomes 3.
            float roundedWidth = (float)Math.Ceiling(width);
            histogramPositiveStrong.LineStyle.Width = roundedWidth;
            histogramPositiveWeak.LineStyle.Width = roundedWidth;
            histogramNegativeStrong.LineStyle.Width = roundedWidth;
            histogramNegativeWeak.LineStyle.Width = roundedWidth;
        }
        
        /// <summary>
        /// Only the unused bar series takes this colour and title; the histogram collections keep
        /// their own colours.
        /// </summary>
        void ILineSettings.SetColor(Color color, string title) 
        {
            histogramBars.Fill.Color = color;
            histogramBars.Title.Text = title;
        }

        /// <summary>
        /// The histogram always counts as visible for line width handling.
        /// </summary>
        bool ILineSettings.IsVisible()
        {
            return true;
        }
        /// <summary>
        /// Returns the per-bar data built by the last SetIndicatorValues, or null before any data
        /// has been plotted.
        /// </summary>
        LineCollectionData ILineSettings.GetOwner()
        {
            return segmentsOfLines;
        }

        /// <summary>
        /// Tells callers how many leading input points a series lacks, using the offsets stored by
        /// CalculateIndicatorValue; other series, including the zero line, get 0.
        /// </summary>
        internal override int GetFirstPointIndex(SeriesBaseXY series = null)
        {
            if (series == histogramPositiveStrong || series == histogramPositiveWeak ||
                series == histogramNegativeWeak || series == histogramNegativeStrong)
                return histogramOffset;
            if (series == signalLine)
                return signalOffset;
            if (series == macdLine)
                return macdOffset;
            return 0;
        }

        /// <summary>
        /// Maps a series to its display title; any other series falls back to the indicator Title.
        /// </summary>
        internal override string GetSeriesTitle(SeriesBaseXY series)
        {
            if (series == histogramPositiveStrong || series == histogramPositiveWeak ||
                series == histogramNegativeWeak || series == histogramNegativeStrong)
                return HistogramTitle;
            if (series == signalLine)
                return SignalTitle;
            if (series == macdLine)
                return MacdTitle;
            return Title;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Outputs in a fixed order: MACD, signal, histogram. An indicator that uses this one as
        /// its source picks an entry by this index.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            return new double[][] { macdLine.GetYValues(), signalLine.GetYValues(), histogramData };
        }
        #endregion

        #region Properties

        [Description("MACD line title")]
        [DefaultValue("MACD")]
        public string MacdTitle
        {
            get { return (string)GetValue(MacdTitleProperty); }
            set { SetValue(MacdTitleProperty, value); }
        }

        /// <summary>
        /// The default "MACD" and the callback are set in the metadata; the Description and
        /// DefaultValue attributes do not affect the dependency property default.
        /// </summary>
        public static readonly DependencyProperty MacdTitleProperty =
                DependencyProperty.Register("MacdTitle", typeof(string), typeof(MovingAverageConvergenceDivergence),
                new PropertyMetadata(DefaultMacdTitle, new PropertyChangedCallback(OnMacdTitleChanged)));

        [DefaultValue("Signal")]
        [Description("Signal line title")]
        public string SignalTitle
        {
            get { return (string)GetValue(SignalTitleProperty); }
            set { SetValue(SignalTitleProperty, value); }
        }

        public static readonly DependencyProperty SignalTitleProperty =
                DependencyProperty.Register("SignalTitle", typeof(string), typeof(MovingAverageConvergenceDivergence),
                new PropertyMetadata(DefaultSignalTitle, new PropertyChangedCallback(OnSignalTitleChanged)));

        [DefaultValue("Histogram Signal - MACD")]
        [Description("Histogram title")]
        public string HistogramTitle
        {
            get { return (string)GetValue(HistogramTitleProperty); }
            set { SetValue(HistogramTitleProperty, value); }
        }

        public static readonly DependencyProperty HistogramTitleProperty =
                DependencyProperty.Register("HistogramTitle", typeof(string), typeof(MovingAverageConvergenceDivergence),
                new PropertyMetadata(DefaultHistogramTitle, new PropertyChangedCallback(OnHistogramTitleChanged)));

        /// <summary>
        /// Property to get/set the long period count.
        /// </summary>
        [DefaultValue(DefaultLongPeriod)]
        [Description("Gets or sets the long period count.")]
        public int LongPeriodCount
        {
            get { return (int)GetValue(LongPeriodCountProperty); }
            set { SetValue(LongPeriodCountProperty, value); }       //value will be >= 1 because of OnLongPeriodChanged
        }

        /// <summary>
        /// Default 26 from DefaultLongPeriod; OnLongPeriodChanged recomputes the values on change.
        /// </summary>
        public static readonly DependencyProperty LongPeriodCountProperty =
                    DependencyProperty.Register("LongPeriodCount", typeof(int), typeof(MovingAverageConvergenceDivergence),
                        new PropertyMetadata(DefaultLongPeriod, new PropertyChangedCallback(OnLongPeriodChanged)));

        /// <summary>
        /// Property to get/set the short period count.
        /// </summary>
        [DefaultValue(DefaultShortPeriod)]
        [Description("Gets or sets the short period count.")]
        public int ShortPeriodCount
        {
            get { return (int)GetValue(ShortPeriodCountProperty); }
            set { SetValue(ShortPeriodCountProperty, value); }     //value will be >= 1 because of OnShortPeriodChanged
        }

        /// <summary>
        /// Default 12 from DefaultShortPeriod; changes go through OnShortPeriodChanged.
        /// </summary>
        public static readonly DependencyProperty ShortPeriodCountProperty =
                    DependencyProperty.Register("ShortPeriodCount", typeof(int), typeof(MovingAverageConvergenceDivergence),
                        new PropertyMetadata(DefaultShortPeriod, new PropertyChangedCallback(OnShortPeriodChanged)));
        /// <summary>
        /// Property to get/set the Signal's period count.
        /// </summary>
        [DefaultValue(DefaultSignalPeriod)]
        [Description("Gets or sets the period count for Signal.")]
        public int SignalPeriodCount
        {
            get { return (int)GetValue(SignalPeriodCountProperty); }
            set { SetValue(SignalPeriodCountProperty, value); }       //value will be >= 1 because of OnSignalPeriodChanged
        }

        /// <summary>
        /// Default 9 from DefaultSignalPeriod; changes go through OnSignalPeriodChanged.
        /// </summary>
        public static readonly DependencyProperty SignalPeriodCountProperty =
                    DependencyProperty.Register("SignalPeriodCount", typeof(int), typeof(MovingAverageConvergenceDivergence),
                        new PropertyMetadata(DefaultSignalPeriod, new PropertyChangedCallback(OnSignalPeriodChanged)));

        [DefaultValue(DefaultLineWidth)]
        [Description("Gets or sets the width of the MACD and Signal lines.")]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }

        /// <summary>
        /// Default 2.0; OnLineWidthChanged applies it to the MACD and signal lines only.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty =
                DependencyProperty.Register("LineWidth", typeof(double), typeof(MovingAverageConvergenceDivergence),
                    new PropertyMetadata(DefaultLineWidth, new PropertyChangedCallback(OnLineWidthChanged)));
        /// <summary>
        /// Property to get/set the MACD line color.
        /// </summary>
        [Description("Gets or sets the MACD line color.")]
        public Color MacdLineColor
        {
            get { return (Color)GetValue(MacdLineColorProperty); }
            set { SetValue(MacdLineColorProperty, value); }
        }
        /// <summary>
        /// Colour properties take their defaults from the same appearance settings the constructor
        /// assigns, and each callback restyles only its own series.
        /// </summary>
        public static readonly DependencyProperty MacdLineColorProperty =
                DependencyProperty.Register("MacdLineColor", typeof(Color), typeof(MovingAverageConvergenceDivergence),
                new PropertyMetadata(Definitions.AppearanceSettings.IndicatorCyan, new PropertyChangedCallback(OnMacdLineColorChanged)));
        /// <summary>
        /// Property to get/set the Signal line color.
        /// </summary>
        [Description("Gets or sets the Signal line color.")]
        public Color SignalLineColor
        {
            get { return (Color)GetValue(SignalLineColorProperty); }
            set { SetValue(SignalLineColorProperty, value); }
        }
        public static readonly DependencyProperty SignalLineColorProperty =
                DependencyProperty.Register("SignalLineColor", typeof(Color), typeof(MovingAverageConvergenceDivergence),
                new PropertyMetadata(Definitions.AppearanceSettings.IndicatorSignalLight, new PropertyChangedCallback(OnSignalLineColorChanged)));
        /// <summary>
        /// Property to get/set the base line color.
        /// </summary>
        [Description("Gets or sets the base line color.")]
        public Color BaseLineColor
        {
            get { return (Color)GetValue(BaseLineColorProperty); }
            set { SetValue(BaseLineColorProperty, value); }
        }
        public static readonly DependencyProperty BaseLineColorProperty =
                DependencyProperty.Register("BaseLineColor", typeof(Color), typeof(MovingAverageConvergenceDivergence),
                new PropertyMetadata(Definitions.AppearanceSettings.MacdBaseLineColor, new PropertyChangedCallback(OnBaseLineColorChanged)));
        /// <summary>
        /// Property to get/set the strong positive color for Histogram.
        /// </summary>
        [Description("Gets or sets the positive strong color for Histogram.")]
        public Color HistogramPositiveStrongColor
        {
            get { return (Color)GetValue(HistogramPositiveStrongColorProperty); }
            set { SetValue(HistogramPositiveStrongColorProperty, value); }
        }
        public static readonly DependencyProperty HistogramPositiveStrongColorProperty =
                DependencyProperty.Register("HistogramPositiveStrongColor", typeof(Color), typeof(MovingAverageConvergenceDivergence),
                new PropertyMetadata(Definitions.AppearanceSettings.MacdHistogramPositiveStrong, new PropertyChangedCallback(OnHistogramPositiveStrongColorChanged)));
        /// <summary>
        /// Property to get/set the weak positive color for Histogram.
        /// </summary>
        [Description("Gets or sets the positive weak color for Histogram.")]
        public Color HistogramPositiveWeakColor
        {
            get { return (Color)GetValue(HistogramPositiveWeakColorProperty); }
            set { SetValue(HistogramPositiveWeakColorProperty, value); }
        }
        public static readonly DependencyProperty HistogramPositiveWeakColorProperty =
                DependencyProperty.Register("HistogramPositiveWeakColor", typeof(Color), typeof(MovingAverageConvergenceDivergence),
                new PropertyMetadata(Definitions.AppearanceSettings.MacdHistogramPositiveWeak, new PropertyChangedCallback(OnHistogramPositiveWeakColorChanged)));
        /// <summary>
        /// Property to get/set the strong negative color for Histogram.
        /// </summary>
        [Description("Gets or sets the negative strong color for Histogram.")]
        public Color HistogramNegativeStrongColor
        {
            get { return (Color)GetValue(HistogramNegativeStrongColorProperty); }
            set { SetValue(HistogramNegativeStrongColorProperty, value); }
        }
        public static readonly DependencyProperty HistogramNegativeStrongColorProperty =
                DependencyProperty.Register("HistogramNegativeStrongColor", typeof(Color), typeof(MovingAverageConvergenceDivergence),
                new PropertyMetadata(Definitions.AppearanceSettings.MacdHistogramNegativeStrong, new PropertyChangedCallback(OnHistogramNegativeStrongColorChanged)));
        /// <summary>
        /// Property to get/set the weak negative color for Histogram.
        /// </summary>
        [Description("Gets or sets the negative weak color for Histogram.")]
        public Color HistogramNegativeWeakColor
        {
            get { return (Color)GetValue(HistogramNegativeWeakColorProperty); }
            set { SetValue(HistogramNegativeWeakColorProperty, value); }
        }
        public static readonly DependencyProperty HistogramNegativeWeakColorProperty =
                DependencyProperty.Register("HistogramNegativeWeakColor", typeof(Color), typeof(MovingAverageConvergenceDivergence),
                new PropertyMetadata(Definitions.AppearanceSettings.MacdHistogramNegativeWeak, new PropertyChangedCallback(OnHistogramNegativeWeakColorChanged)));

        /// <summary>
        /// Property indicating whether indicator is clipped outside the specific segment or not.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }
        /// <summary>
        /// Default true, so the series start clipped and InitStaticVisuals passes true to SetHidden
        /// for both labels.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty =
                DependencyProperty.Register("LimitYToStackSegment", typeof(bool), typeof(MovingAverageConvergenceDivergence),
                    new PropertyMetadata(true, new PropertyChangedCallback(OnLimitYToStackSegmentChanged)));
        #endregion
    }
}

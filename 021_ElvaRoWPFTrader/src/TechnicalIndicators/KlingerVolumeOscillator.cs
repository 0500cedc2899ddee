using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// Drawing element for Klinger Oscillator.
    /// </summary>
    public class KlingerVolumeOscillator : SegmentIndicator, ILineSettings
    {
        #region Constants

        // Dependency Constatnts.
        /// <summary>
        /// The default short moving average period count.
        /// </summary>
        private const int DEFAULT_SHORT_PERIOD_COUNT = 34;
        /// <summary>
        /// The default long moving average period count.
        /// </summary>
        private const int DEFAULT_LONG_PERIOD_COUNT = 55;
        /// <summary>
        /// The default signal period count.
        /// </summary>
        private const int DEFAULT_SIGNAL_PERIOD_COUNT = 13;
        /// <summary>
        /// The default line width.
        /// </summary>
        private const double DEFAULT_LINE_WIDTH = 2;
        /// <summary>
        /// The default moving average type for long&short period moving averages.
        /// </summary>
        private const MovingAverageType DEFAULT_MOVING_AVERAGE_TYPE = MovingAverageType.ExponentialMovingAverage;
        /// <summary>
        /// The default moving average type for the signal moving average.
        /// </summary>
        private const MovingAverageType DEFAULT_MOVING_AVERAGE_SIGNAL = MovingAverageType.ExponentialMovingAverage;

        #endregion

        #region Attributes

        /// <summary>
        /// Value offset between x-axes: amount of values is too old to be plotteda.
        /// </summary>
        internal int FOffValues;
        /// <summary>
        /// Value offset between x-axes: amount of values is too old to be plotted (signal).
        /// </summary>
        internal int FOffSignalValues;
        /// <summary>
        /// Value offset between x-axes: amount of values is too old to be plotted (histogram).
        /// </summary>
        internal int FOffHistogramValues;

        /// <summary>
        /// Meta-data for vertical bar series. It is used to find bar where cursor is currently pointing.
        /// </summary>
        internal VerticalBarsStat FHistogramBarStat;

        /// <summary>
        /// Used to find member collapse when zooming.
        /// </summary>
        internal LineCollectionData FHistogramHitStat;

        // Chart items.
        /// <summary>
        /// Used as indicator x-axis.
        /// </summary>
        private AxisX AxisX;

        /// <summary>
        /// Line series presenting the oscillator line.
        /// </summary>
        private PointLineSeries line;
        /// <summary>
        /// Line series presenting the signal line.
        /// </summary>
        private PointLineSeries signalLine;
        /// <summary>
        /// Line series presenting the difference between oscillator and signal line.
        /// </summary>
        private LineCollection histogramLine;
        /// <summary>
        /// Horizontal line presenting the line when indicator is equal to 0.
        /// </summary>
        internal ConstantLine zeroLine;
        /// <summary>
        /// Bar series presenting the fill areas.
        /// </summary>
        private BarSeries histogramSeries;

        /// <summary>
        /// The value mouse over/click info hit stat used to pick right member of many.
        /// </summary>
        internal ValueLabelLine FKVOHitStat;

        /// <summary>
        /// The value mouse over/click info hit stat used to pick right member of many.
        /// </summary>
        internal ValueLabelLine FSignalHitStat;

        #endregion

        #region Public Methods

        /// <summary>
        /// Creates a new instance of KlingerVolumeOscillator indicator.
        /// </summary>
        public KlingerVolumeOscillator()
            : base(null, null)
        {
            // Setting these in the constructor fires the property callbacks, but the series are
            // still null then, so the callbacks return without touching the chart.
            Title = "KVO";
            SignalTitle = "Signal";
            HistogramTitle = "Histogram KVO - Signal";

            KVOLineColor = Definitions.AppearanceSettings.IndicatorCyan;
            SignalLineColor = Definitions.AppearanceSettings.IndicatorSignalLight;
            HistogramColor = Definitions.AppearanceSettings.MacdHistogramPositiveWeak;
        }

        /// <summary>
        /// Initializes indicator.
        /// </summary>
        /// <param name="aChart">OwnerChart.</param>
        internal override void CompleteWithChart(TradingChart chart)
        {
            base.CompleteWithChart(chart);

            // The indicator shares the chart's X axis, so its points line up with the price bars.
            // The Y axis comes from the base segment.
            AxisX = OwnerChart.xAxisMain;

            // Create series
            CreateSeries();
        }

        /// <summary>
        /// Creates and initializes series that are used to plot the indicator.
        /// </summary>
        void CreateSeries()
        {
            line = new PointLineSeries(OwnerChart.ViewXY1, OwnerChart.xAxisMain, yAxisSeg);
            line.Tag = this;
            line.Title.Text = Title;
            line.AllowUserInteraction = false;
            OwnerChart.ViewXY1.PointLineSeries.Add(line);

            // Create series
            signalLine = new PointLineSeries(OwnerChart.ViewXY1, OwnerChart.xAxisMain, yAxisSeg);
            signalLine.Tag = this;
            signalLine.Title.Text = SignalTitle;
            signalLine.AllowUserInteraction = false;
            OwnerChart.ViewXY1.PointLineSeries.Add(signalLine);

            histogramLine = new LineCollection(OwnerChart.ViewXY1, OwnerChart.xAxisMain, yAxisSeg);
            histogramLine.Tag = this;
            histogramLine.Title.Text = Title;
            histogramLine.AllowUserInteraction = false;
            histogramLine.Behind = true;
            histogramLine.LineStyle.Color = HistogramColor;
            OwnerChart.ViewXY1.LineCollections.Add(histogramLine);

            histogramSeries = new BarSeries(OwnerChart.ViewXY1, OwnerChart.xAxisMain, yAxisSeg);
            // The bar series fill is a single solid colour. AssignAppearance later replaces this
            // colour and the title when the indicator is used as a stack container.
            histogramSeries.Fill.Style = RectFillStyle.ColorOnly;
            histogramSeries.Fill.GradientFill = GradientFill.Solid;
            histogramSeries.Fill.Color = HistogramColor;
            histogramSeries.AllowUserInteraction = false;
            OwnerChart.ViewXY1.BarSeries.Add(histogramSeries);

            // 'Zero' line.
            zeroLine = new ConstantLine(OwnerChart.ViewXY1, OwnerChart.xAxisMain, yAxisSeg);
            zeroLine.LineStyle.Width = 2;
            zeroLine.LineStyle.Color = Definitions.AppearanceSettings.BasicLine;
            zeroLine.AllowUserInteraction = false;
            // The zero line is fixed at 0 and kept out of the legend, so it serves only as a
            // reference line.
            zeroLine.Value = 0;
            zeroLine.ShowInLegendBox = false;
            zeroLine.Title.Text = "Zero";
            OwnerChart.ViewXY1.ConstantLines.Add(zeroLine);

            yAxisSeg.Title.Text = Title;
            yAxisSeg.AutoFormatLabels = false;
            yAxisSeg.RangeChanged += new AxisBase.RangeChangedEventHandler(AxisY_RangeChanged);

            // Set data presentation mode for series.
            ChartRoutines.UpdateLineAndPointStyle(line, LineWidth, KVOLineColor);
            ChartRoutines.UpdateLineAndPointStyle(signalLine, LineWidth, SignalLineColor);
            // One flag controls clipping for every drawn item, so the lines, histogram and zero
            // line are always clipped together.
            line.LimitYToStackSegment = histogramLine.LimitYToStackSegment = zeroLine.LimitYToStackSegment = signalLine.LimitYToStackSegment = LimitYToStackSegment;

            FKVOHitStat = new ValueLabelLine(OwnerChart, OwnerChart.xAxisMain, yAxisSeg);
            FKVOHitStat.SetValueLabelStyle(KVOLineColor);
            // The hit stats get the same clipping as the lines, so the cursor value label stays
            // within the same area as the line it belongs to.
            FKVOHitStat.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(FKVOHitStat);
            FSignalHitStat = new ValueLabelLine(OwnerChart, OwnerChart.xAxisMain, yAxisSeg);
            FSignalHitStat.SetValueLabelStyle(SignalLineColor);
            FSignalHitStat.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(FSignalHitStat);

            // This flag is set only after every series and hit stat exists.
            IsInitialized = true;
        }

        /// <summary>
        /// Deletes the indicator and all of it's resources from the chart.
        /// </summary>
        internal override void OnRemove()
        {
            // The handler is detached before the series are removed, so a range change during
            // teardown does not reformat the labels of an axis that is being emptied.
            yAxisSeg.RangeChanged -= new AxisBase.RangeChangedEventHandler(AxisY_RangeChanged);

            // Remove series
            if (line != null)
            {
                OwnerChart.ViewXY1.PointLineSeries.Remove(line);
                line.Dispose();
                line = null;
            }

            // Remove series
            if (signalLine != null)
            {
                OwnerChart.ViewXY1.PointLineSeries.Remove(signalLine);
                signalLine.Dispose();
                signalLine = null;
            }

            // Remove series
            if (histogramLine != null)
            {
                OwnerChart.ViewXY1.LineCollections.Remove(histogramLine);
                histogramLine.Dispose();
                histogramLine = null;
            }

            // Remove series
            if (histogramSeries != null)
            {
                OwnerChart.ViewXY1.BarSeries.Remove(histogramSeries);
                histogramSeries.Dispose();
                histogramSeries = null;
            }

            if (zeroLine != null)
            {
                OwnerChart.ViewXY1.ConstantLines.Remove(zeroLine);
                zeroLine.Dispose();
                zeroLine = null;
            }

            FKVOHitStat.Close();
            FSignalHitStat.Close();

            // The base removal runs last, after this indicator's own items are gone from the view.
            base.OnRemove();
        }

        /// <summary>
        /// Sets the custom number formatting for value labels
        /// </summary>
        void AxisY_RangeChanged(object sender, RangeChangedEventArgs e)
        {
            string fmt = ChartRoutines.GetKMBLabelTextForAxisY(e.Axis);

            if (e.Axis.GetLabelsFormat() != fmt)
            {
                // Rendering of this pass is cancelled only when the label format actually changes.
                // The change to LabelsNumberFormat then leads to a new pass with the right format.
                // Comparing first avoids an endless cancel-and-redraw loop.
                e.CancelRendering = true;
                e.Axis.LabelsNumberFormat = fmt;
            }
        }

        /// <summary>
        /// Calculates the indicator's line.
        /// </summary>
        internal void CalculateIndicatorsLine(double[] oSegmentPositions, double[] aVolumeValues,
            double[] high, double[] low, 
            out double[] klingerValues, out double[] signalValues, out double[] histogramValues)
        {
            double[] aSourceValues = oSegmentPositions;
            int oSegmentPositionsCount = oSegmentPositions.Length;
            // The offset is reset on every calculation so that a previously chained source
            // indicator does not leave a stale shift. It is overwritten only when a source
            // indicator is set.
            indicatorOffset = 0;

            // Source Indicator is given. Get the value set to base remove values.
            if (_source != null)
            {
                double[][] fastIndicatorValues = _source.GetIndicatorValues();

                // An output index outside the source indicator's outputs is written back as 0. The
                // property is therefore changed permanently, not just for this call.
                if (_seriesIndex < 0 || _seriesIndex + 1 > fastIndicatorValues.Length) _seriesIndex = 0;
                // A source indicator takes precedence over a base data field. When neither is set,
                // the segment positions themselves are passed as the source values.
                aSourceValues = fastIndicatorValues[_seriesIndex];
                indicatorOffset = _source.indicatorOffset;
            }
            // Master series is given. Get data values from master values.
            else if (_ohlcField != null)
            {
                OhlcData[] ohlcDataList = OwnerChart.GetCurrentData();
                switch (_ohlcField)
                {
                    case OhlcField.Open: aSourceValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcDataList); break;
                    case OhlcField.High: aSourceValues = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcDataList); break;
                    case OhlcField.Low: aSourceValues = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcDataList); break;
                    case OhlcField.Close: aSourceValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcDataList); break;
                    case OhlcField.Volume: aSourceValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcDataList); break;
                    case OhlcField.OpenInterest: aSourceValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcDataList); break;
                    default: break;
                }
            }

            // The outputs are cleared first, so the offset branch below sees null if the
            // calculation produced nothing.
            klingerValues = null;
            signalValues = null;
            histogramValues = null;

            // Get indicator's values.
            TechnicalAnalysisRoutines.CalculateKlingerVolumeOscillator(aSourceValues, aVolumeValues, high, low, ShortPeriodCount, LongPeriodCount, SignalPeriodCount, MovingAverageType, MovingAverageSignal, out klingerValues, out signalValues, out histogramValues);

            if (klingerValues != null)
            {
                // The offsets are measured against the segment position count, not against the
                // length of aSourceValues. They must stay in step with the arrays returned here,
                // because DrawLines and GetIndicatorOffset read them afterwards.
                FOffValues = oSegmentPositionsCount - klingerValues.Length;
                FOffSignalValues = oSegmentPositionsCount - signalValues.Length;
                FOffHistogramValues = oSegmentPositionsCount - histogramValues.Length;
            }
            else
            {
                // With no result, the offsets fall back to 0 so that GetIndicatorOffset does not
                // report a shift for data that no longer exists.
                FOffValues = 0;
                FOffSignalValues = 0;
                FOffHistogramValues = 0;
            }
        }

        /// <summary>
        /// Draws lines and signal to plot the calculated indicators.
        /// </summary>
        internal void DrawLines(double[] aSegmentPositions, double[] klingerValues, double[] signalValues, double[] histogramValues, float histogramWidth)
        {
            // Reset.
            line.Clear();
            signalLine.Clear();
            // An empty array is assigned rather than null, so GetIndicatorValues can still read
            // Lines.Length after a draw with no data.
            histogramLine.Lines = new SegmentLine[0];

            // Fill density.
            if (aSegmentPositions != null && klingerValues != null && signalValues != null && histogramValues != null)
            {
                double[] positions = new double[klingerValues.Length];

                // Calculate LineSeries positions
                for (int i = 0; i < klingerValues.Length; i++)
                {
                    // Each plotted X is the segment position past the count of leading source bars
                    // that produced no value, plus the source indicator's own offset. For example,
                    // 200 segment positions and 166 oscillator values give FOffValues 34, so the
                    // first value is drawn at aSegmentPositions[34] (+ SourceDataOffset).
                    positions[i] = aSegmentPositions[i + FOffValues + indicatorOffset];
                }

                // Plot lines 
                line.AddPoints(positions, klingerValues, false);

                // Plot signal
                int values = signalValues.Length;
                double[] signal_poss = new double[values];
                // The signal array is shorter than the oscillator array because the signal average
                // needs its own warm-up, so its points line up with the tail of the oscillator
                // positions. For example, 100 oscillator values and 88 signal values copy
                // positions[12..99].
                int oldcount = klingerValues.Length - values;
                Array.Copy(positions, oldcount, signal_poss, 0, values);
                signalLine.AddPoints(signal_poss, signalValues, false);

                // Plot histogram
                int histograms = histogramValues.Length;
                double[] histogramPositions = new double[histograms];
                // The histogram is aligned to the tail of the oscillator positions in the same
                // way. For example, 100 oscillator values and 88 histogram values start the copy
                // at index 12.
                oldcount = klingerValues.Length - histograms;
                Array.Copy(positions, oldcount, histogramPositions, 0, histograms);

                // The first and last bar positions and the bar count stored here are what
                // GetLineWidth uses to work out the bar spacing.
                FHistogramBarStat.FirstX = histogramPositions[0];
                FHistogramBarStat.LastX = histogramPositions[histograms - 1];
                FHistogramBarStat.Count = histograms;

                List<PointDouble2D> histogramVerticalBarPoints = new List<PointDouble2D>();
                // A fresh hit stat is made on each draw, so a holder of the previous one keeps the
                // old positions and values.
                FHistogramHitStat = new LineCollectionData();
                FHistogramHitStat.XValues = histogramPositions;
                FHistogramHitStat.YValues = histogramValues;
                FHistogramHitStat.Lines = new LineCollection[histograms];
                for (int i = 0; i < histograms; i++)
                {
                    double histValue = histogramValues[i];
                    PointDouble2D histPoint1 = new PointDouble2D(histogramPositions[i], histValue);
                    histogramVerticalBarPoints.Add(histPoint1);
                    // Every bar maps to the same line collection, because the histogram is drawn
                    // as one collection of segments.
                    FHistogramHitStat.Lines[i] = histogramLine;
                }

                // The bars are drawn as vertical segments from the 0 baseline up or down to each
                // histogram value.
                histogramLine.Lines = ChartRoutines.MakeLineCollectionVerticalBars(0, histogramVerticalBarPoints); //Set collection for vertical bars.
                histogramLine.LineStyle.Width = histogramWidth;

                // The cursor labels show the most recent oscillator and signal values.
                FKVOHitStat.SetValue(klingerValues[klingerValues.Length -1]);
                FSignalHitStat.SetValue(signalValues[signalValues.Length - 1]);
            }
            else
            {
                // When no values are drawn, the hit stats receive double.MaxValue instead of a
                // real number.
                FKVOHitStat.SetValue(double.MaxValue);
                FSignalHitStat.SetValue(double.MaxValue);
            }

            //Update chart
            Update(IndicatorUpdateFlags.Appearance);

            // Each indicator on the chart is told that this one has redrawn, so their cursor value
            // searches can take the new data into account.
            foreach (Indicator tool in OwnerChart.Indicators)
            {
                tool.SignalDataChange(this);
            }
            bool shift;
            // Needs to be done if values change drastically

            yAxisSeg.Fit(0, out shift, false, false);
        }


        #region ILineSettings Members

        /// <summary>
        /// Adjusts the histogram line width.
        /// </summary>
        void ILineSettings.SetWidth(float lineWidth)
        {
            // The width is rounded up to whole pixels. For example, 2.3 becomes 3, so bars are
            // never drawn thinner than the width requested.
            float lineWidthSnapped = (float)Math.Ceiling(lineWidth);
            histogramLine.LineStyle.Width = lineWidthSnapped;
        }

        /// <summary>
        /// Returns the width of the 'line' that represents the indicator, in pixels.
        /// </summary>
        float ILineSettings.GetWidth()
        {
            // This is the pixel distance between neighbouring histogram bars, taken as the span
            // from the first to the last bar divided by the number of gaps. For example, bars
            // spanning 400 px over 101 bars give 400 / 100 = 4 px.
            float lineWidth = (float)(
                OwnerChart.xAxisMain.ValueToCoord(FHistogramBarStat.LastX, true) - 
                OwnerChart.xAxisMain.ValueToCoord(FHistogramBarStat.FirstX, true)) /
                (FHistogramBarStat.Count - 1);

            // The bar width is kept within 1..10 px, so wide zoom levels never merge bars into
            // blocks and tight ones never make them vanish.
            if (lineWidth > 10)
            { lineWidth = 10; }
            if (lineWidth < 1)
            { lineWidth = 1; }

            return lineWidth;
        }

        /// <summary>
        /// Sets the color and title, which are used to represent the volume bar, in the price chart.
        /// </summary>
        void ILineSettings.SetColor(Color color, string edgeTitle)
        {
            histogramSeries.Fill.Color = color;
            histogramSeries.Title.Text = edgeTitle;
        }

        /// <summary>
        /// Is the stack series able to 'stack' volume series on it -
        /// That means, can the height of the bars be limited to the height of the series, 
        /// or does it automatically scale according to the amount of extra volume.
        /// </summary>
        bool ILineSettings.IsVisible()
        {
            // The histogram height is limited to its own segment, so volume can be stacked on it.
            return true;
        }

        // Actual vertical bar values and positions. It is used to find data that is closest to location where the mouse is pointed.
        LineCollectionData ILineSettings.GetOwner()
        {
            return FHistogramHitStat;
        }
        #endregion ILineSettings Members

        /// <summary>
        /// Gets the indicator's values in an array.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            // Create temporary variables reads the 'Y' values from plotted series.
            double[] histogramValues = new double[histogramLine.Lines.Length];
            for (int i = 0; i < histogramLine.Lines.Length; i++)
            {
                // The BY end of each vertical segment is read as the histogram value, since each
                // bar starts at 0.
                histogramValues[i] = histogramLine.Lines[i].BY;
            }
            // The outputs are ordered oscillator, signal, histogram. Indicators chained to this
            // one select an output by that index.
            double[][] values = new double[3][] { line.GetYValues(), signalLine.GetYValues(), histogramValues };

            // Return reference to the values.
            return values;
        }

        /// <summary>
        /// Returns the special indicator series are using in their own offset compared of all source data.
        /// </summary>
        /// <param name="series"></param>
        internal override int GetFirstPointIndex(SeriesBaseXY series = null)
        {
            // Each drawn series reports its own leading-bar offset, because the signal and
            // histogram start later than the oscillator. Any other series gets 0.
            if (series == histogramLine) return FOffHistogramValues;
            if (series == signalLine) return FOffSignalValues;
            if (series == line) return FOffValues;
            else return 0;
        }

        /// <summary>
        /// Returns the proper title for the given series
        /// </summary>
        /// <param name="series"></param>
        internal override string GetSeriesTitle(SeriesBaseXY series)
        {
            // A series that does not belong to this indicator falls back to the main title.
            if (series == histogramLine) return HistogramTitle;
            else if (series == signalLine) return SignalTitle;
            else if (series == line) return Title;
            else return Title;
        }

        /// <summary>
        /// Sets the way the value is displayed when the mouse cursor is over the indicator.
        /// </summary>
        internal override void SetValueLabelStyle(ValueLabelType type)
        {
            // Both cursor labels always use the same display type.
            FKVOHitStat.ConfigValueLabelType(type);
            FSignalHitStat.ConfigValueLabelType(type);
        }

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Gets or sets the Signal line title.
        /// </summary>
        [Description("Signal line title"), DefaultValue("Signal")]
        public string SignalTitle
        {
            get { return (string)GetValue(SignalTitleProperty); }
            set { SetValue(SignalTitleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Histogram title.
        /// </summary>
        [Description("Histogram title"), DefaultValue("Histogram KVO - Signal")]
        public string HistogramTitle
        {
            get { return (string)GetValue(HistogramTitleProperty); }
            set { SetValue(HistogramTitleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the long moving average period count.
        /// </summary>
        [Description("Gets or sets the long period count."), DefaultValue(DEFAULT_LONG_PERIOD_COUNT)]
        public int LongPeriodCount
        {
            get { return (int)GetValue(LongPeriodCountProperty); }
            set { SetValue(LongPeriodCountProperty, value); }
        }
        /// <summary>
        /// Gets or sets the short moving average period count.
        /// </summary>
        [Description("Gets or sets the short period count."), DefaultValue(DEFAULT_SHORT_PERIOD_COUNT)]
        public int ShortPeriodCount
        {
            get { return (int)GetValue(ShortPeriodCountProperty); }
            set { SetValue(ShortPeriodCountProperty, value); }
        }
        /// <summary>
        /// Gets or sets the signal period count.
        /// </summary>
        [Description("Gets or sets the period count for Signal."), DefaultValue(DEFAULT_SIGNAL_PERIOD_COUNT)]
        public int SignalPeriodCount
        {
            get { return (int)GetValue(SignalPeriodCountProperty); }
            set { SetValue(SignalPeriodCountProperty, value); }
        }
        /// <summary>
        /// Gets or sets the moving average type for long&short period moving averages.
        /// </summary>
        [Description("Gets or sets which moving average is used to calculate the short and long averages."), DefaultValue(DEFAULT_MOVING_AVERAGE_TYPE)]
        public MovingAverageType MovingAverageType
        {
            get { return (MovingAverageType)GetValue(MovingAverageTypeProperty); }
            set { SetValue(MovingAverageTypeProperty, value); }
        }
        /// <summary>
        /// Gets or sets the type for Signal moving averages.
        /// </summary>
        [Description("Gets or sets which moving average is used to calculate the Signal line."), DefaultValue(DEFAULT_MOVING_AVERAGE_SIGNAL)]
        public MovingAverageType MovingAverageSignal
        {
            get { return (MovingAverageType)GetValue(MovingAverageSignalProperty); }
            set { SetValue(MovingAverageSignalProperty, value); }
        }
        /// <summary>
        /// Gets or sets the width of the lines.
        /// </summary>
        [Description("Gets or sets the width of the lines."), DefaultValue(DEFAULT_LINE_WIDTH)]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }
        /// <summary>
        /// Gets or sets the line color of Klinger's Oscillator line.
        /// </summary>
        [Description("Gets or sets the Volume Oscillator line color.")]
        public System.Windows.Media.Color KVOLineColor
        {
            get { return (System.Windows.Media.Color)GetValue(KVOLineColorProperty); }
            set { SetValue(KVOLineColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the line color of the Signal line.
        /// </summary>
        [Description("Gets or sets the Signal line color.")]
        public System.Windows.Media.Color SignalLineColor
        {
            get { return (System.Windows.Media.Color)GetValue(SignalLineColorProperty); }
            set { SetValue(SignalLineColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the line color of the stick lines.
        /// </summary>
        [Description("Gets or sets the color for the Histogram.")]
        public System.Windows.Media.Color HistogramColor
        {
            get { return (System.Windows.Media.Color)GetValue(HistogramColorProperty); }
            set { SetValue(HistogramColorProperty, value); }
        }
        /// <summary>
        /// Horizontal limiting mode for defining how the indicator is clipped horizontally.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to."), DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }

        #endregion

        #region Dependency Property & Callbacks

        /// <summary>
        /// Dependency property for signalTitle.
        /// </summary>
        public static readonly DependencyProperty SignalTitleProperty = DependencyProperty.Register(
            "SignalTitle", typeof(string), typeof(KlingerVolumeOscillator), new PropertyMetadata("Signal",
            delegate(DependencyObject o, DependencyPropertyChangedEventArgs e)
            {
                KlingerVolumeOscillator indicator = (KlingerVolumeOscillator)o;
                // Callbacks return here until CreateSeries has built every chart item. Values set
                // before Initialize, such as those in the constructor, are therefore only stored,
                // and CreateSeries applies them when it reads the properties.
                if (indicator.line == null || indicator.signalLine == null || indicator.zeroLine == null || indicator.histogramLine == null) return;
                
                // Dispatcher.Invoke runs the change synchronously on the chart's thread, so the
                // property can be set from another thread while the chart items are still touched
                // only on the thread that owns them.
                indicator.OwnerChart.Dispatcher.Invoke(new Action(delegate()
                {
                    indicator.signalLine.Title.Text = (string)e.NewValue;
                    indicator.Update(IndicatorUpdateFlags.Appearance);
                }), null);
            }
        ));

        /// <summary>
        /// Dependency property for HistogramTitle.
        /// </summary>
        public static readonly DependencyProperty HistogramTitleProperty = DependencyProperty.Register(
            "HistogramTitle", typeof(string), typeof(KlingerVolumeOscillator), new PropertyMetadata("Histogram KVO - Signal",
            delegate(DependencyObject o, DependencyPropertyChangedEventArgs e)
            {
                KlingerVolumeOscillator indicator = (KlingerVolumeOscillator)o;
                if (indicator.line == null || indicator.signalLine == null || indicator.zeroLine == null || indicator.histogramLine == null) return;

                indicator.OwnerChart.Dispatcher.Invoke(new Action(delegate()
                {
                    indicator.histogramLine.Title.Text = (string)e.NewValue;
                    indicator.Update(IndicatorUpdateFlags.Appearance);
                }), null);
            }
        ));


        /// <summary>
        /// Dependency property for longPeriodCount.
        /// </summary>
        public static readonly DependencyProperty LongPeriodCountProperty = DependencyProperty.Register(
            "LongPeriodCount", typeof(int), typeof(KlingerVolumeOscillator), new PropertyMetadata(DEFAULT_LONG_PERIOD_COUNT,
            delegate(DependencyObject o, DependencyPropertyChangedEventArgs e)
            {
                KlingerVolumeOscillator indicator = (KlingerVolumeOscillator)o;
                if (indicator.line == null || indicator.signalLine == null || indicator.zeroLine == null || indicator.histogramLine == null) return;

                // A value below 1 is written back as 1. That assignment re-enters this callback
                // with 1, which triggers its own data update, and the outer call then updates
                // again.
                if ((int)e.NewValue < 1) indicator.LongPeriodCount = 1;

                indicator.Update(IndicatorUpdateFlags.Data);
            }
        ));

        /// <summary>
        /// Dependency property for shortPeriodCount.
        /// </summary>
        public static readonly DependencyProperty ShortPeriodCountProperty = DependencyProperty.Register(
            "ShortPeriodCount", typeof(int), typeof(KlingerVolumeOscillator), new PropertyMetadata(DEFAULT_SHORT_PERIOD_COUNT,
            delegate(DependencyObject o, DependencyPropertyChangedEventArgs e)
            {
                KlingerVolumeOscillator indicator = (KlingerVolumeOscillator)o;
                if (indicator.line == null || indicator.signalLine == null || indicator.zeroLine == null || indicator.histogramLine == null) return;

                // A short period below 1 is clamped to 1 in the same way as the long period, with
                // the same re-entry into this callback.
                if ((int)e.NewValue < 1) indicator.ShortPeriodCount = 1;

                indicator.Update(IndicatorUpdateFlags.Data);
            }
        ));

        /// <summary>
        /// Dependency property for signalPeriodCount.
        /// </summary>
        public static readonly DependencyProperty SignalPeriodCountProperty = DependencyProperty.Register(
            "SignalPeriodCount", typeof(int), typeof(KlingerVolumeOscillator), new PropertyMetadata(DEFAULT_SIGNAL_PERIOD_COUNT, 
            delegate(DependencyObject o, DependencyPropertyChangedEventArgs e)
            {
                KlingerVolumeOscillator indicator = (KlingerVolumeOscillator)o;
                if (indicator.line == null || indicator.signalLine == null || indicator.zeroLine == null || indicator.histogramLine == null) return;

                // A signal period below 1 is clamped to 1 in the same way, with the same re-entry
                // into this callback.
                if ((int)e.NewValue < 1) indicator.SignalPeriodCount = 1;

                indicator.Update(IndicatorUpdateFlags.Data);
            }
        ));

        /// <summary>
        /// Dependency property for movingAverageType.
        /// </summary>
        public static readonly DependencyProperty MovingAverageTypeProperty = DependencyProperty.Register(
            "MovingAverageType", typeof(MovingAverageType), typeof(KlingerVolumeOscillator), new PropertyMetadata(DEFAULT_MOVING_AVERAGE_TYPE, 
            delegate(DependencyObject o, DependencyPropertyChangedEventArgs e)
            {
                KlingerVolumeOscillator indicator = (KlingerVolumeOscillator)o;
                if (indicator.line == null || indicator.signalLine == null || indicator.zeroLine == null || indicator.histogramLine == null) return;
                // Changing the averaging type needs a full recalculation, not just an appearance
                // refresh.
                indicator.Update(IndicatorUpdateFlags.Data);
            }
        ));
        /// <summary>
        /// Dependency property for movingAverageType.
        /// </summary>
        public static readonly DependencyProperty MovingAverageSignalProperty = DependencyProperty.Register(
            "MovingAverageSignal", typeof(MovingAverageType), typeof(KlingerVolumeOscillator), new PropertyMetadata(DEFAULT_MOVING_AVERAGE_SIGNAL, 
            delegate(DependencyObject o, DependencyPropertyChangedEventArgs e)
            {
                KlingerVolumeOscillator indicator = (KlingerVolumeOscillator)o;
                if (indicator.line == null || indicator.signalLine == null || indicator.zeroLine == null || indicator.histogramLine == null) return;
                indicator.Update(IndicatorUpdateFlags.Data);
            }
        ));

        /// <summary>
        /// Dependency property for lineWidth
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register(
            "LineWidth", typeof(double), typeof(KlingerVolumeOscillator), new PropertyMetadata(DEFAULT_LINE_WIDTH, 
                delegate(DependencyObject o, DependencyPropertyChangedEventArgs e)
                {
                    KlingerVolumeOscillator indicator = (KlingerVolumeOscillator)o;
                    if (indicator.line == null || indicator.signalLine == null || indicator.zeroLine == null || indicator.histogramLine == null) return;

                    indicator.OwnerChart.Dispatcher.Invoke(new Action(delegate()
                    {
                        // A change of width is applied to both lines with their current colours,
                        // so the two lines always share one width.
                        ChartRoutines.UpdateLineAndPointStyle(indicator.line, (double)e.NewValue, indicator.KVOLineColor);
                        ChartRoutines.UpdateLineAndPointStyle(indicator.signalLine, (double)e.NewValue, indicator.SignalLineColor);
                        indicator.Update(IndicatorUpdateFlags.Appearance);
                    }), null);
                    
                }
        ));

        /// <summary>
        /// Dependency property for KVOLineColor
        /// </summary>
        public static readonly DependencyProperty KVOLineColorProperty = DependencyProperty.Register(
            "KVOLineColor", typeof(System.Windows.Media.Color), typeof(KlingerVolumeOscillator), new PropertyMetadata(Definitions.AppearanceSettings.IndicatorCyan,
                delegate(DependencyObject o, DependencyPropertyChangedEventArgs e)
                {
                    KlingerVolumeOscillator indicator = (KlingerVolumeOscillator)o;
                    if (indicator.line == null || indicator.signalLine == null || indicator.zeroLine == null || indicator.histogramLine == null) return;

                    indicator.OwnerChart.Dispatcher.Invoke(new Action(delegate()
                    {
                        ChartRoutines.UpdateLineAndPointStyle(indicator.line, indicator.LineWidth, (System.Windows.Media.Color)e.NewValue);
                        indicator.FKVOHitStat.SetValueLabelStyle((System.Windows.Media.Color)e.NewValue);
                        indicator.Update(IndicatorUpdateFlags.Appearance);
                    }), null);
                }
        ));

        /// <summary>
        /// Dependency property for SignalLineColor
        /// </summary>
        public static readonly DependencyProperty SignalLineColorProperty = DependencyProperty.Register(
            "SignalLineColor", typeof(System.Windows.Media.Color), typeof(KlingerVolumeOscillator), new PropertyMetadata(Definitions.AppearanceSettings.IndicatorSignalLight,
                delegate(DependencyObject o, DependencyPropertyChangedEventArgs e)
                {
                    KlingerVolumeOscillator indicator = (KlingerVolumeOscillator)o;
                    if (indicator.line == null || indicator.signalLine == null || indicator.zeroLine == null || indicator.histogramLine == null) return;

                    indicator.OwnerChart.Dispatcher.Invoke(new Action(delegate()
                    {
                        ChartRoutines.UpdateLineAndPointStyle(indicator.signalLine, indicator.LineWidth, (System.Windows.Media.Color)e.NewValue);
                        indicator.FSignalHitStat.SetValueLabelStyle((System.Windows.Media.Color)e.NewValue);
                        indicator.Update(IndicatorUpdateFlags.Appearance);
                    }), null);
                }
        ));

        /// <summary>
        /// Dependency property for HistogramColor
        /// </summary>
        public static readonly DependencyProperty HistogramColorProperty = DependencyProperty.Register(
            "HistogramColor", typeof(System.Windows.Media.Color), typeof(KlingerVolumeOscillator), new PropertyMetadata(Definitions.AppearanceSettings.MacdHistogramPositiveWeak,
                delegate(DependencyObject o, DependencyPropertyChangedEventArgs e)
                {
                    KlingerVolumeOscillator indicator = (KlingerVolumeOscillator)o;
                    if (indicator.line == null || indicator.signalLine == null || indicator.zeroLine == null || indicator.histogramLine == null) return;

                    indicator.OwnerChart.Dispatcher.Invoke(new Action(delegate()
                    {
                        // Only the histogram segments are recoloured here. The bar series fill
                        // keeps the colour set at creation or by AssignAppearance.
                        indicator.histogramLine.LineStyle.Color = (Color)e.NewValue;
                        indicator.Update(IndicatorUpdateFlags.Appearance);
                    }), null);

                }
        ));

        /// <summary>
        /// Dependency property for limitYToStackSegment
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register(
            "LimitYToStackSegment", typeof(bool), typeof(KlingerVolumeOscillator), new PropertyMetadata(true, 
                 delegate(DependencyObject o, DependencyPropertyChangedEventArgs e) 
                {
                    KlingerVolumeOscillator indicator = (KlingerVolumeOscillator)o;
                    if (indicator.line == null || indicator.signalLine == null || indicator.zeroLine == null || indicator.histogramLine == null) return;
                    indicator.OwnerChart.Dispatcher.Invoke(new Action(delegate()
                    {
                        // The new clipping mode is applied to every drawn item and to both hit
                        // stats together, the same as in CreateSeries.
                        indicator.line.LimitYToStackSegment = indicator.zeroLine.LimitYToStackSegment = indicator.histogramLine.LimitYToStackSegment = indicator.signalLine.LimitYToStackSegment = (bool)e.NewValue;
                        indicator.FKVOHitStat.SetHidden((bool)e.NewValue);
                        indicator.FSignalHitStat.SetHidden((bool)e.NewValue);
                        indicator.Update(IndicatorUpdateFlags.Appearance);
                    }), null);
                }
         ));
        #endregion
    }
}

/*
 * Computes a MACD indicator (MACD line, Signal line and histogram) and draws it in the indicator's
 * own Y-axis segment. The input is the values of a parent indicator, a chosen OHLC field, or the
 * array the caller passes in. CompleteWithChart builds every chart element through InitDrawables.
 * After that, Recalculate picks the input, calls TechnicalAnalysisRoutines.CalculateMACD and
 * records how many leading points each output lacks. UpdateUi reads those offsets to place the
 * values on the X axis, splits the histogram into four colored bar collections and refits the
 * axis, so it must follow the Recalculate that produced its arrays. Property change callbacks do
 * nothing until the drawables exist. After that they either restyle the drawables or request a
 * data update.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Trader.Routines;
using Point = System.Windows.Point;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// Technical analysis indicator that shows stock value convergence and divergence between chosen two moving averages.
    /// </summary>
    public class MovingAverageConvergenceDivergenceCustom : SegmentIndicator, ILineSettings
    {
        #region Private attributes

        /// <summary>
        /// Default period counts, used as metadata defaults of the three period dependency
        /// properties. Once the drawables exist, the change callbacks raise any value below 1 to 1.
        /// </summary>
        private const int DefaultSignalMovingAveragePeriodCount = 9;
        private const int DefaultShortMovingAveragePeriodCount = 12;
        private const int DefaultLongMovingAveragePeriodCount = 26;

        /// <summary>
        /// Metadata default of LineWidth. That property styles only the MACD and Signal lines;
        /// histogram bar widths come from UpdateUi's lineWidth argument or from
        /// ILineSettings.SetWidth.
        /// </summary>
        private const double DefaultLineWidth = 2.0;

        private const double DefaultFillTransparency = 1.0;

        /// <summary>
        /// All three averages default to exponential; each type property can be changed on its own,
        /// and each change requests a data update.
        /// </summary>
        private const MovingAverageType DefaultMovingAverageShort = MovingAverageType.ExponentialMovingAverage;
        private const MovingAverageType DefaultMovingAverageLong = MovingAverageType.ExponentialMovingAverage;
        private const MovingAverageType DefaultMovingAverageSignal = MovingAverageType.ExponentialMovingAverage;

        /// <summary>
        /// Offset of MACD values.
        /// </summary>
        internal int FirstIndexInSeriesMacd;

        /// <summary>
        /// Offset of Signal values.
        /// </summary>
        internal int FirstIndexInSeriesSignal;

        /// <summary>
        /// Offset of Histogram values.
        /// </summary>
        internal int FirstIndexInSeriesHistogram;

        /// <summary>
        /// The Histogram part of the indicator (values array)
        /// </summary>
        internal double[] IndicatorValuesHistogram;

        /// <summary>
        /// VerticalBarsStat struct initialized for use with Histogram lines
        /// </summary>
        internal VerticalBarsStat VerticalBarsStat;

        /// <summary>
        /// Rebuilt by every UpdateUi that has data: the histogram X and Y arrays, plus, per bar
        /// index, the line collection that bar was drawn in. ILineSettings.GetOwner hands it out,
        /// so it is null before the first such update.
        /// </summary>
        internal LineCollectionData HistogramBarValues;

        /// <summary>
        /// Main X axis of the owner chart, set in CompleteWithChart; every series is built against
        /// it, and ILineSettings.GetWidth uses it to turn X values into screen coordinates.
        /// </summary>
        private AxisX axisX;

        /// <summary>
        /// Series for displaying MACD values.
        /// </summary>
        private PointLineSeries seriesMacd;

        /// <summary>
        /// Series for displaying Signal values.
        /// </summary>
        private PointLineSeries seriesSignal;

        /// <summary>
        /// Constant line at zero value.
        /// </summary>
        private ConstantLine constLineBaseAt0;

        /// <summary>
        /// Histogram: positive with increasing Indicator value (strong green)
        /// </summary>
        private LineCollection seriesHistogramPositiveStrong;

        /// <summary>
        /// Histogram: positive with decreasing Indicator value (light green)
        /// </summary>
        private LineCollection seriesHistogramPositiveWeak;

        /// <summary>
        /// Histogram: negative with decreasing Indicator value (strong red)
        /// </summary>
        private LineCollection seriesHistogramNegativeStrong;

        /// <summary>
        /// Histogram: negative with increasing Indicator value (light red)
        /// </summary>
        private LineCollection seriesHistogramNegativeWeak;

        /// <summary>
        /// BarSeries is a dummy series to include the Type and Title of the Histogram in the Indicator popup box
        /// </summary>
        private BarSeries seriesHistogram;

        /// <summary>
        /// Checkbox for MACD
        /// </summary>
        internal ValueLabelLine checkBoxNValuesM;

        /// <summary>
        /// Checkbox for Signal
        /// </summary>
        internal ValueLabelLine checkBoxNValuesS;

        /// <summary>
        /// DefaultTitle becomes Title, which is also written to the segment axis title and to all
        /// four histogram collections; the other three are the metadata defaults of the per-part
        /// title properties.
        /// </summary>
        private const string DefaultTitle = "MACD Custom";
        private const string DefaultTitleMacd = "MACD";
        private const string DefaultTitleSignal = "Signal";
        private const string DefaultTitleHistogram = "Histogram Signal - MACD";

        #endregion

        /// <summary>
        /// Default constructor. Initializes all chart colors.
        /// </summary>
        public MovingAverageConvergenceDivergenceCustom()
            : base(null, null)
        {
            // The drawables don't exist yet, so every change callback triggered by these
            // assignments returns at its null guard; the values are only stored, and InitDrawables
            // applies them later.
            Title = DefaultTitle;
            MacdTitle = DefaultTitleMacd;
            SignalTitle = DefaultTitleSignal;
            HistogramTitle = DefaultTitleHistogram;

            // Colors are assigned locally even though each color property registers the same
            // AppearanceSettings value as its metadata default.
            BaseLineColor = Definitions.AppearanceSettings.MacdBaseLineColor;
            MacdLineColor = Definitions.AppearanceSettings.IndicatorCyan;
            SignalLineColor = Definitions.AppearanceSettings.IndicatorSignalLight;
            HistogramPositiveStrongColor = Definitions.AppearanceSettings.MacdHistogramPositiveStrong;
            HistogramPositiveWeakColor = Definitions.AppearanceSettings.MacdHistogramPositiveWeak;
            HistogramNegativeStrongColor = Definitions.AppearanceSettings.MacdHistogramNegativeStrong;
            HistogramNegativeWeakColor = Definitions.AppearanceSettings.MacdHistogramNegativeWeak;
        }

        #region Methods

        #region Protected methods

        /// <summary>
        /// Sets the chart for this indicator.
        /// </summary>
        /// <param name="chart">Chart.</param>
        internal override void CompleteWithChart(TradingChart chart)
        {
            // The base setup runs first; OwnerChart is read only after it, here for the main X
            // axis and in InitDrawables for the view and segment axis.
            base.CompleteWithChart(chart);

            axisX = OwnerChart.xAxisMain;

            // After this call all seven drawables checked by the property callbacks exist, so
            // later property changes take effect immediately.
            InitDrawables();
        }

        /// <summary>
        /// Removes the chart for this indicator.
        /// </summary>
        internal override void OnRemove()
        {
            // Relies on CompleteWithChart having run, since every element used here is created in
            // InitDrawables. Each element is taken out of its view list before it is disposed.
            OwnerChart.ViewXY1.PointLineSeries.Remove(seriesMacd);
            seriesMacd.Dispose();

            OwnerChart.ViewXY1.PointLineSeries.Remove(seriesSignal);
            seriesSignal.Dispose();

            // The four histogram collections, the dummy bar series and the zero line are detached
            // the same way as the two line series.
            OwnerChart.ViewXY1.LineCollections.Remove(seriesHistogramNegativeStrong);
            seriesHistogramNegativeStrong.Dispose();

            OwnerChart.ViewXY1.LineCollections.Remove(seriesHistogramNegativeWeak);
            seriesHistogramNegativeWeak.Dispose();

            OwnerChart.ViewXY1.LineCollections.Remove(seriesHistogramPositiveWeak);
            seriesHistogramPositiveWeak.Dispose();

            OwnerChart.ViewXY1.LineCollections.Remove(seriesHistogramPositiveStrong);
            seriesHistogramPositiveStrong.Dispose();

            OwnerChart.ViewXY1.BarSeries.Remove(seriesHistogram);
            seriesHistogram.Dispose();

            OwnerChart.ViewXY1.ConstantLines.Remove(constLineBaseAt0);
            constLineBaseAt0.Dispose();

            // The two value labels were added to OwnerChart.volumeGridLines in InitDrawables; here
            // they are closed through their own Close call.
            checkBoxNValuesM.Close();
            checkBoxNValuesS.Close();

            // The base cleanup runs after this indicator's own elements are gone.
            base.OnRemove();

        }

        /// <summary>
        /// Initializes chart UI elements.
        /// </summary>
        private void InitDrawables()
        {
            // Moving average line
            seriesMacd = new PointLineSeries(OwnerChart.ViewXY1,
                axisX,
                yAxisSeg)
            {
                Tag = this,
                Title = { Text = MacdTitle },
                Highlight = Highlight.Off,
                AllowUserInteraction = false
            };
            // Tag = this ties the series to this indicator; GetFirstPointIndex and GetSeriesTitle
            // identify the parts by reference, so these field objects must stay the ones added to
            // the view.
            OwnerChart.ViewXY1.PointLineSeries.Add(seriesMacd);

            // The Signal line uses the same X axis and segment Y axis as the MACD line, so both
            // share one vertical scale with the histogram.
            seriesSignal = new PointLineSeries(OwnerChart.ViewXY1,
                axisX,
                yAxisSeg)
            {
                Tag = this,
                Title = { Text = SignalTitle },
                Highlight = Highlight.Off,
                AllowUserInteraction = false
            };
            OwnerChart.ViewXY1.PointLineSeries.Add(seriesSignal);


            // Four histogram collections, one per color class chosen in UpdateUi. All carry the
            // indicator Title and have Behind set, while GetSeriesTitle reports HistogramTitle for
            // each of them.
            seriesHistogramPositiveStrong = new LineCollection(OwnerChart.ViewXY1,
                axisX,
                yAxisSeg)
            {
                Tag = this,
                Title = { Text = Title },
                Highlight = Highlight.Off,
                Behind = true,
                AllowUserInteraction = false
            };
            // Each collection starts empty; UpdateUi assigns its Lines from the bars that fall
            // into its class.
            OwnerChart.ViewXY1.LineCollections.Add(seriesHistogramPositiveStrong);

            seriesHistogramPositiveWeak = new LineCollection(OwnerChart.ViewXY1,
                axisX,
                yAxisSeg)
            {
                Tag = this,
                Title = { Text = Title },
                Highlight = Highlight.Off,
                Behind = true,
                AllowUserInteraction = false
            };
            OwnerChart.ViewXY1.LineCollections.Add(seriesHistogramPositiveWeak);

            seriesHistogramNegativeStrong = new LineCollection(OwnerChart.ViewXY1,
                axisX,
                yAxisSeg)
            {
                Tag = this,
                Title = { Text = Title },
                Highlight = Highlight.Off,
                Behind = true,
                AllowUserInteraction = false
            };
            // Negative collections: "strong" receives bars below zero that fell compared to the
            // previous bar, and "weak" receives all other negative bars.
            OwnerChart.ViewXY1.LineCollections.Add(seriesHistogramNegativeStrong);

            seriesHistogramNegativeWeak = new LineCollection(OwnerChart.ViewXY1,
                axisX,
                yAxisSeg)
            {
                Tag = this,
                Title = { Text = Title },
                Highlight = Highlight.Off,
                Behind = true,
                AllowUserInteraction = false
            };
            OwnerChart.ViewXY1.LineCollections.Add(seriesHistogramNegativeWeak);

            // Dummy Histogram series
            seriesHistogram = new BarSeries(OwnerChart.ViewXY1, axisX, yAxisSeg);
            // This bar series receives no values in this class; only its fill color and title
            // change, through ILineSettings.SetColor.
            seriesHistogram.Fill.Style = RectFillStyle.ColorOnly;
            seriesHistogram.Fill.GradientFill = GradientFill.Solid;
            seriesHistogram.AllowUserInteraction = false;
            OwnerChart.ViewXY1.BarSeries.Add(seriesHistogram);

            // Base line at 0 value.
            constLineBaseAt0 = new ConstantLine(OwnerChart.ViewXY1, axisX, yAxisSeg)
            {
                LineStyle =
                {
                    Width = 1.0,
                    Color = BaseLineColor
                },
                AllowUserInteraction = false,
                Value = 0,
                ShowInLegendBox = false,
                Title = { Text = "MACD_0" },
            };
            // Horizontal line at Y = 0, drawn at width 1 in BaseLineColor and kept out of the
            // legend box. BaseLineColor's callback recolors it later.
            OwnerChart.ViewXY1.ConstantLines.Add(constLineBaseAt0);

            // Updates axis title text.
            yAxisSeg.Title.Text = Title;

            // Update the visualization
            ChartRoutines.UpdateLineAndPointStyle(seriesMacd, LineWidth, MacdLineColor);
            // This is where the line width and colors stored before the drawables existed are
            // first applied.
            ChartRoutines.UpdateLineAndPointStyle(seriesSignal, LineWidth, SignalLineColor);

            // Only colors are set here; bar widths are set in UpdateUi and ILineSettings.SetWidth.
            seriesHistogramPositiveStrong.LineStyle.Color = HistogramPositiveStrongColor;
            seriesHistogramPositiveWeak.LineStyle.Color = HistogramPositiveWeakColor;
            seriesHistogramNegativeStrong.LineStyle.Color = HistogramNegativeStrongColor;
            seriesHistogramNegativeWeak.LineStyle.Color = HistogramNegativeWeakColor;

            // The LimitYToStackSegment flag is copied to the lines, the zero line and the bars.
            // Its change callback repeats this same assignment and also updates the value labels.
            seriesMacd.LimitYToStackSegment =
                seriesSignal.LimitYToStackSegment =
                constLineBaseAt0.LimitYToStackSegment = LimitYToStackSegment;

            seriesHistogramPositiveStrong.LimitYToStackSegment =
                seriesHistogramPositiveWeak.LimitYToStackSegment =
                seriesHistogramNegativeStrong.LimitYToStackSegment =
                seriesHistogramNegativeWeak.LimitYToStackSegment = LimitYToStackSegment;

            //////////////////////////////////////////
            // CheckboxNValues

            checkBoxNValuesM = new ValueLabelLine(OwnerChart, axisX, yAxisSeg);
            // The MACD value label takes the MACD line color. Its hidden state is given the
            // LimitYToStackSegment flag, the same value the change callback passes later.
            checkBoxNValuesM.SetValueLabelStyle(MacdLineColor);
            checkBoxNValuesM.SetHidden(LimitYToStackSegment);
            // Both labels are added to the chart's volumeGridLines list, and UpdateUi feeds them
            // the newest values.
            OwnerChart.volumeGridLines.Add(checkBoxNValuesM);

            checkBoxNValuesS = new ValueLabelLine(OwnerChart, axisX, yAxisSeg);
            checkBoxNValuesS.SetValueLabelStyle(SignalLineColor);
            checkBoxNValuesS.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(checkBoxNValuesS);

            // Set only after every element above exists.
            IsInitialized = true;
        }

        /// <summary>
        /// Recalculates the indicator using given however many trade values.
        /// </summary>
        /// <param name="dataPoints">All Ohlc/Trade values.</param>
        /// <param name="outMacd">MACD data points.</param>
        /// <param name="outSignal">Signal data points.</param>
        /// <param name="outHistogram">Histogram data points.</param>
        /// <returns>True if recalculation succeeded, false otherwise.</returns>
        internal bool Recalculate(double[] dataPoints, out double[] outMacd, out double[] outSignal, out double[] outHistogram)
        {
            // Captured before dataPoints may be replaced, so the offsets below are measured
            // against the length of the caller's array. For example, 100 input points and 75 MACD
            // values give FirstIndexInSeriesMacd = 25.
            var originalValuesCount = dataPoints.Length;

            // Reset on each call; only the parent-indicator branch sets a non-zero offset, which
            // UpdateUi adds when mapping X values.
            indicatorOffset = 0;

            // Input choice, in order of precedence: the parent indicator's values, then the chosen
            // OHLC field, otherwise the array as passed in.
            if (_source != null)
            {
                // This indicator is enhancing (overlaying) parent indicator values
                var values = _source.GetIndicatorValues();
                // An index outside the parent's arrays is stored back as 0. For example, a parent
                // with 3 arrays and index 3 gives 3 + 1 > 3, so array 0 is used from then on.
                if (_seriesIndex < 0 || _seriesIndex + 1 > values.Length)
                    _seriesIndex = 0;

                dataPoints = values[_seriesIndex];
                // The parent's own leading offset is inherited, so this indicator's points line up
                // with the parent's X positions.
                indicatorOffset = _source.indicatorOffset;
            }
            else if (_ohlcField.HasValue)
            {
                // This indicator is applying calculations on OHLC data values other than Close
                var currentData = OwnerChart.GetCurrentData();
                // The switch has no default branch, so any other OHLC field value leaves the
                // caller's array in place.
                switch (_ohlcField)
                {
                    case OhlcField.Open:
                        dataPoints = OhlcDataRoutines.GetOpenValuesFromOhlcData(currentData);
                        break;
                    case OhlcField.High:
                        dataPoints = OhlcDataRoutines.GetHighValuesFromOhlcData(currentData);
                        break;
                    case OhlcField.Low:
                        dataPoints = OhlcDataRoutines.GetLowValuesFromOhlcData(currentData);
                        break;
                    case OhlcField.Close:
                        dataPoints = OhlcDataRoutines.GetCloseValuesFromOhlcData(currentData);
                        break;
                    case OhlcField.Volume:
                        dataPoints = OhlcDataRoutines.GetVolumeValuesFromOhlcData(currentData);
                        break;
                    case OhlcField.OpenInterest:
                        dataPoints = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(currentData);
                        break;
                }
            }

            outMacd = null;
            outSignal = null;
            outHistogram = null;

            // CalculateMACD uses the three period counts and the three average types; its outputs
            // can be shorter than the input by each average's warm-up.
            TechnicalAnalysisRoutines.CalculateMACD(dataPoints,
                ShortPeriodCount,
                LongPeriodCount,
                SignalPeriodCount,
                MovingAverageShort,
                MovingAverageLong,
                MovingAverageSignal,
                out outMacd,
                out outSignal,
                out outHistogram);

            // Success is judged by the MACD output alone. The Signal and histogram lengths are
            // then read, so CalculateMACD must return those arrays whenever it returns MACD.
            if (outMacd != null)
            {
                // Number of missing data points.
                FirstIndexInSeriesMacd = originalValuesCount - outMacd.Length;
                // Each offset is the number of leading input points with no value in that output.
                // For example, 100 inputs and 67 Signal values give 33.
                FirstIndexInSeriesSignal = originalValuesCount - outSignal.Length;
                FirstIndexInSeriesHistogram = originalValuesCount - outHistogram.Length;

                return true;
            }

            // On failure all offsets go back to zero and false tells the caller there is nothing
            // to draw.
            FirstIndexInSeriesMacd = 0;
            FirstIndexInSeriesSignal = 0;
            FirstIndexInSeriesHistogram = 0;

            return false;
        }

        /// <summary>
        /// Updates UI elements to show newly calculated lines.
        /// </summary>
        /// <param name="xValues">X values of the data points.</param>
        /// <param name="macd">MACD data points.</param>
        /// <param name="signal">Signal data points.</param>
        /// <param name="histogram">Histogram data points.</param>
        /// <param name="lineWidth">Width of the histogram lines.</param>
        internal void UpdateUi(double[] xValues, double[] macd, double[] signal, double[] histogram, float lineWidth)
        {
            // Everything is cleared before the null check, so an update without data leaves the
            // lines and bars empty rather than stale.
            seriesMacd.Clear();
            seriesSignal.Clear();

            // Empty arrays rather than null keep each collection in a valid, drawable state.
            seriesHistogramNegativeWeak.Lines = new SegmentLine[0];
            seriesHistogramNegativeStrong.Lines = new SegmentLine[0];
            seriesHistogramPositiveWeak.Lines = new SegmentLine[0];
            seriesHistogramPositiveStrong.Lines = new SegmentLine[0];

            // All four arrays are needed; if any is null only the value labels are reset in the
            // else branch.
            if (xValues != null && macd != null && signal != null && histogram != null)
            {
                // MACD X equals the source X the MACD offset plus the parent's offset further on.
                // For example, offset 25 and parent offset 0 plot the first
                // MACD value at xValues[25].
                var macdPoints = new double[macd.Length];
                // Requires xValues to be at least macd.Length + FirstIndexInSeriesMacd +
                // indicatorOffset long; the offsets come from the Recalculate that produced these
                // arrays.
                for (var i = 0; i < macd.Length; i++)
                    macdPoints[i] = xValues[i + FirstIndexInSeriesMacd + indicatorOffset];

                // Kept for GetIndicatorValues. It is assigned only on updates that have data, so
                // it holds the last histogram drawn.
                IndicatorValuesHistogram = histogram;

                seriesMacd.AddPoints(macdPoints, macd, false);

                //Signal data points don't have first points that MACD does.
                int macdLength = macd.Length;
                // Signal is right-aligned to MACD: it takes the last signalLength MACD X values.
                // For example, MACD 75 and Signal 67 give diff 8, so Signal[0] sits at
                // macdPoints[8] and both last values share the last X.
                int signalLength = signal.Length;
                double[] adjustedSignalPoints = new double[signalLength];
                int diff = macdLength - signalLength;
                Array.Copy(macdPoints, diff, adjustedSignalPoints, 0, signalLength);
                seriesSignal.AddPoints(adjustedSignalPoints, signal, false);

                // The histogram is right-aligned to MACD the same way, so bar i is at
                // macdPoints[macdLength - histLength + i].
                int histLength = histogram.Length;
                var histogramPoints = new double[histLength];
                diff = macdLength - histLength;
                Array.Copy(macdPoints, diff, histogramPoints, 0, histLength);


                // First X, last X and count are kept for ILineSettings.GetWidth. Reading
                // histogramPoints[0] requires at least one histogram value.
                VerticalBarsStat.FirstX = histogramPoints[0];
                VerticalBarsStat.LastX = histogramPoints[histLength - 1];
                VerticalBarsStat.Count = histLength;



                // Pos1 collects positive strong bars, Pos2 positive weak, Neg1 negative strong and
                // Neg2 negative weak.
                var histPointsPos1 = new List<PointDouble2D>();
                var histPointsPos2 = new List<PointDouble2D>();
                var histPointsNeg1 = new List<PointDouble2D>();
                var histPointsNeg2 = new List<PointDouble2D>();

                // Lines[i] records which collection drew bar i, parallel to XValues and YValues.
                HistogramBarValues = new LineCollectionData();
                HistogramBarValues.XValues = histogramPoints;
                HistogramBarValues.YValues = histogram;
                HistogramBarValues.Lines = new LineCollection[histLength];

                for (var i = 0; i < histLength; i++)
                {
                    // Zero counts as positive, a bar equal to the previous one is "weak", and the
                    // first bar is always weak because it has no predecessor. For example, [-0.2,
                    // -0.5, -0.3, 0.0, 0.4, 0.1] gives neg weak, neg strong, neg weak, pos strong,
                    // pos strong, pos weak.
                    double y = histogram[i];
                    var point = new PointDouble2D(histogramPoints[i], y);

                    if (y < 0.0)
                    {
                        // "Strong" negative means the bar went further below the previous bar.
                        if (i > 0 && y < histogram[i - 1])
                        {
                            histPointsNeg1.Add(point);
                            HistogramBarValues.Lines[i] = seriesHistogramNegativeStrong;
                        }
                        else
                        {
                            histPointsNeg2.Add(point);
                            HistogramBarValues.Lines[i] = seriesHistogramNegativeWeak;
                        }
                    }
                    else if (i > 0 && y > histogram[i - 1])     // positive increasing
                    {
                        histPointsPos1.Add(point);
                        HistogramBarValues.Lines[i] = seriesHistogramPositiveStrong;
                    }
                    else // positive decreasing
                    {
                        histPointsPos2.Add(point);
                        HistogramBarValues.Lines[i] = seriesHistogramPositiveWeak;
                    }
                }

                // Each list becomes its collection's vertical bars, built by
                // ChartRoutines.MakeLineCollectionVerticalBars with 0 as first argument. The width
                // is the caller's lineWidth as given, without the rounding up that
                // ILineSettings.SetWidth applies.
                seriesHistogramPositiveStrong.Lines = ChartRoutines.MakeLineCollectionVerticalBars(0, histPointsPos1);
                seriesHistogramPositiveStrong.LineStyle.Width = lineWidth;
                seriesHistogramPositiveWeak.Lines = ChartRoutines.MakeLineCollectionVerticalBars(0, histPointsPos2);
                seriesHistogramPositiveWeak.LineStyle.Width = lineWidth;
                seriesHistogramNegativeStrong.Lines = ChartRoutines.MakeLineCollectionVerticalBars(0, histPointsNeg1);
                seriesHistogramNegativeStrong.LineStyle.Width = lineWidth;
                seriesHistogramNegativeWeak.Lines = ChartRoutines.MakeLineCollectionVerticalBars(0, histPointsNeg2);
                seriesHistogramNegativeWeak.LineStyle.Width = lineWidth;

                //CheckboxNValues
                checkBoxNValuesM.SetValue(macd[macd.Length - 1]);
                // The two value labels show the newest values, the last element of the MACD and
                // Signal arrays.
                checkBoxNValuesS.SetValue(signal[signal.Length - 1]);
            }
            else
            {
                //CheckboxNValues
                checkBoxNValuesM.SetValue(double.MaxValue);
                // Without data both labels are given double.MaxValue instead of a value.
                checkBoxNValuesS.SetValue(double.MaxValue);

            }

            // After the appearance update, every indicator on the chart is told that this one's
            // data changed, so segments and axes can account for the new range.
            Update(IndicatorUpdateFlags.Appearance);

            // Updates segments, axes (crucial since the indicator falls within
            // range that must be described with an additional segment).
            foreach (var indicator in OwnerChart.Indicators)
                indicator.SignalDataChange(this);


            // Refits the segment's Y axis to the new values; the out flag is received but not used
            // afterwards.
            bool limitToView = false;
            yAxisSeg.Fit(0, out limitToView, false, false);
        }

        /// <summary>
        /// Sets value label mode for every UI element that uses.
        /// </summary>
        /// <param name="mode">Value label mode.</param>
        internal override void SetValueLabelStyle(ValueLabelType mode)
        {
            // The chosen label mode is forwarded to both value labels.
            checkBoxNValuesM.ConfigValueLabelType(mode);
            checkBoxNValuesS.ConfigValueLabelType(mode);
        }

        //IHistogramViewableIndicator
        void ILineSettings.SetWidth(float lineWidth)
        {
            // Rounded up to whole units and applied only to the four histogram collections. For
            // example, 1.2 becomes 2; MACD and Signal keep LineWidth.
            var width = (float)Math.Ceiling(lineWidth);
            seriesHistogramPositiveStrong.LineStyle.Width = width;
            seriesHistogramPositiveWeak.LineStyle.Width = width;
            seriesHistogramNegativeStrong.LineStyle.Width = width;
            seriesHistogramNegativeWeak.LineStyle.Width = width;
        }

        float ILineSettings.GetWidth()
        {
            // Average pixel spacing between neighbouring histogram bars, from the first and last
            // bar X stored by UpdateUi. For example, bars at 100 and 700 pixels with Count 61 give
            // 600 / 60 = 10.
            var barSpacing = (float)(axisX.ValueToCoord(VerticalBarsStat.LastX, true) - axisX.ValueToCoord(VerticalBarsStat.FirstX, true)) / (VerticalBarsStat.Count - 1);

            // The spacing is kept between 1 and 10; for example, 25 becomes 10 and 0.4 becomes 1.
            if (barSpacing > 10) barSpacing = 10;
            if (barSpacing < 1) barSpacing = 1;

            return barSpacing;
        }

        void ILineSettings.SetColor(Color color, string name)
        {
            // Only the dummy bar series changes: its fill color and its title text.
            seriesHistogram.Fill.Color = color;
            seriesHistogram.Title.Text = name;
        }

        bool ILineSettings.IsVisible()
        {
            // Reports the histogram as visible in every state of the indicator.
            return true;
        }

        LineCollectionData ILineSettings.GetOwner()
        {
            // Returns the bar data from the last UpdateUi that had data, or null before the first
            // one.
            return HistogramBarValues;
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Returns current indicator values. The first value is the MACD line value, the second is the Signal line value and the third is the Histogram value.
        /// </summary>
        /// <returns>Array of three items: MACD line values, Signal line values and Histogram values.</returns>
        public override double[][] GetIndicatorValues()
        {
            // MACD and Signal are read back from the drawn series. The histogram comes from the
            // stored array, so it may be null before any drawn update.
            return new[] { seriesMacd.GetYValues(), seriesSignal.GetYValues(), IndicatorValuesHistogram };
        }

        /// <summary>
        /// Gets origin offset of individual indicator line or histogram.
        /// This function is only used internally!
        /// </summary>
        /// <param name="series">Only SeriesXY supported as indicator parts. If null or not part of the indicator, zero is returned.</param>
        /// <returns>Offset of the first value of the given series.</returns>
        internal override int GetFirstPointIndex(SeriesBaseXY series = null)
        {
            // Parts are matched by reference. All four histogram collections share one offset, and
            // null or a foreign series gives 0.
            if (series == seriesHistogramPositiveStrong || series == seriesHistogramPositiveWeak ||
                series == seriesHistogramNegativeStrong || series == seriesHistogramNegativeWeak)
                return FirstIndexInSeriesHistogram;
            if (series == seriesSignal)
                return FirstIndexInSeriesSignal;
            if (series == seriesMacd)
                return FirstIndexInSeriesMacd;
            return 0;
        }

        /// <summary>
        /// Gets custom title for specified indicator value line or histogram. The indicator contains two lines and a histogram, which all can be shown in legend popup by the user.
        /// This function is only used internally!
        /// </summary>
        /// <param name="series">Only SeriesXY supported as indicator parts. If null or not part of the indicator, the indicator title is used.</param>
        /// <returns>Title of the given series.</returns>
        internal override string GetSeriesTitle(SeriesBaseXY series)
        {
            // All four histogram collections report HistogramTitle; null or a foreign series falls
            // back to the indicator Title.
            if (series == seriesHistogramPositiveStrong || series == seriesHistogramPositiveWeak ||
                series == seriesHistogramNegativeStrong || series == seriesHistogramNegativeWeak)
                return HistogramTitle;
            if (series == seriesSignal)
                return SignalTitle;
            if (series == seriesMacd)
                return MacdTitle;
            return Title;
        }
        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets title.
        /// </summary>
        [Description("MACD line title")]
        [DefaultValue("MACD")]
        public string MacdTitle
        {
            // Once the drawables exist, a change triggers an appearance update; GetSeriesTitle
            // returns this text for the MACD series.
            get { return (string)GetValue(MacdTitleProperty); }
            set { SetValue(MacdTitleProperty, value); }
        }

        /// <summary>
        /// Gets or sets title.
        /// </summary>
        [Description("Signal line title")]
        [DefaultValue("Signal")]
        public string SignalTitle
        {
            // GetSeriesTitle returns this text for the Signal series; a change triggers an
            // appearance update once the drawables exist.
            get { return (string)GetValue(SignalTitleProperty); }
            set { SetValue(SignalTitleProperty, value); }
        }

        /// <summary>
        /// Gets or sets title.
        /// </summary>
        [Description("Histogram title")]
        [DefaultValue("Histogram Signal - MACD")]
        public string HistogramTitle
        {
            // GetSeriesTitle returns this text for any of the four histogram collections.
            get { return (string)GetValue(HistogramTitleProperty); }
            set { SetValue(HistogramTitleProperty, value); }
        }

        /// <summary>
        /// Gets or sets long period count.
        /// </summary>
        [Description("Gets or sets the long period count.")]
        [DefaultValue(DefaultLongMovingAveragePeriodCount)]
        public int LongPeriodCount
        {
            // A change requests a data update; once the drawables exist, values below 1 are reset
            // to 1 by the change callback.
            get { return (int)GetValue(LongPeriodCountProperty); }
            set { SetValue(LongPeriodCountProperty, value); }
        }

        /// <summary>
        /// Gets or sets short period count.
        /// </summary>
        [Description("Gets or sets the short period count.")]
        [DefaultValue(DefaultShortMovingAveragePeriodCount)]
        public int ShortPeriodCount
        {
            // Same rules as LongPeriodCount: values below 1 become 1 once the drawables exist, and
            // a change requests a data update.
            get { return (int)GetValue(ShortPeriodCountProperty); }
            set { SetValue(ShortPeriodCountProperty, value); }
        }

        /// <summary>
        /// Gets or sets signal period count.
        /// </summary>
        [Description("Gets or sets the period count for Signal.")]
        [DefaultValue(DefaultSignalMovingAveragePeriodCount)]
        public int SignalPeriodCount
        {
            // Period of the average taken over the MACD values to form the Signal line; values
            // below 1 are raised to 1 as for the other periods.
            get { return (int)GetValue(SignalPeriodCountProperty); }
            set { SetValue(SignalPeriodCountProperty, value); }
        }

        /// <summary>
        /// Gets or sets which moving average type to use for calculating the short period moving average.
        /// </summary>
        [Description("Gets or sets which moving average type is used to calculate the short moving average.")]
        [DefaultValue(DefaultMovingAverageShort)]
        public MovingAverageType MovingAverageShort
        {
            // Changing any of the three average types requests a data update, not just an
            // appearance update.
            get { return (MovingAverageType)GetValue(MovingAverageShortProperty); }
            set { SetValue(MovingAverageShortProperty, value); }
        }

        /// <summary>
        /// Gets or sets which moving average type to use for calculating the long period moving average.
        /// </summary>
        [Description("Gets or sets which moving average type is used to calculate the long moving average.")]
        [DefaultValue(DefaultMovingAverageLong)]
        public MovingAverageType MovingAverageLong
        {
            get { return (MovingAverageType)GetValue(MovingAverageLongProperty); }
            set { SetValue(MovingAverageLongProperty, value); }
        }

        /// <summary>
        /// Gets or sets which moving average type to use for calculating the signal line moving average.
        /// </summary>
        [Description("Gets or sets which moving average type is used to calculate the signal line.")]
        [DefaultValue(DefaultMovingAverageSignal)]
        public MovingAverageType MovingAverageSignal
        {
            get { return (MovingAverageType)GetValue(MovingAverageSignalProperty); }
            set { SetValue(MovingAverageSignalProperty, value); }
        }

        /// <summary>
        /// Gets or sets line width for MACD line.
        /// </summary>
        [Description("Gets or sets the width of the MACD and Signal lines.")]
        [DefaultValue(DefaultLineWidth)]
        public double LineWidth
        {
            // Applies only to the MACD and Signal lines; the callback restyles both with their
            // current colors.
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets MACD line color.
        /// </summary>
        [Description("Gets or sets the MACD line color.")]
        public Color MacdLineColor
        {
            // The change callback recolors the MACD line and its value label together.
            get { return (Color)GetValue(MacdLineColorProperty); }
            set { SetValue(MacdLineColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets Signal line color.
        /// </summary>
        [Description("Gets or sets the Signal line color.")]
        public Color SignalLineColor
        {
            // The change callback recolors the Signal line and its value label together.
            get { return (Color)GetValue(SignalLineColorProperty); }
            set { SetValue(SignalLineColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets BaseLine color for below indicator.
        /// </summary>
        [Description("Gets or sets the base line color.")]
        public Color BaseLineColor
        {
            // Color of the horizontal line at Y = 0.
            get { return (Color)GetValue(BaseLineColorProperty); }
            set { SetValue(BaseLineColorProperty, value); }
        }

        /// <summary>
        /// Histogram line color for positive signal strength, positive values getting higher
        /// </summary>
        [Description("Gets or sets the positive strong color for Histogram.")]
        public Color HistogramPositiveStrongColor
        {
            // Used for bars at or above zero that rose compared to the previous bar.
            get { return (Color)GetValue(HistogramPositiveStrongColorProperty); }
            set { SetValue(HistogramPositiveStrongColorProperty, value); }
        }

        /// <summary>
        /// Histogram line color for positive signal strength, positive values getting lower
        /// </summary>
        [Description("Gets or sets the positive weak color for Histogram.")]
        public Color HistogramPositiveWeakColor
        {
            // Used for bars at or above zero that did not rise, and for a first bar at or above
            // zero.
            get { return (Color)GetValue(HistogramPositiveWeakColorProperty); }
            set { SetValue(HistogramPositiveWeakColorProperty, value); }
        }

        /// <summary>
        /// Histogram line color for negative signal strength, negative values getting lower.
        /// </summary>
        [Description("Gets or sets the negative strong color for Histogram.")]
        public Color HistogramNegativeStrongColor
        {
            // Used for bars below zero that fell further than the previous bar.
            get { return (Color)GetValue(HistogramNegativeStrongColorProperty); }
            set { SetValue(HistogramNegativeStrongColorProperty, value); }
        }

        /// <summary>
        /// Histogram line color for negative signal strength, negative values getting higher (recovering)
        /// </summary>
        [Description("Gets or sets the negative weak color for Histogram.")]
        public Color HistogramNegativeWeakColor
        {
            // Used for bars below zero that did not fall, and for a first bar below zero.
            get { return (Color)GetValue(HistogramNegativeWeakColorProperty); }
            set { SetValue(HistogramNegativeWeakColorProperty, value); }
        }

        /// <summary>
        /// Enables or Disables limiting of Y values and indicator bounds to the vertical range of the segment the indicator belongs to.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            // Copied to both lines, the zero line and the four histogram collections, and passed
            // to both value labels' hidden state.
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }

        #endregion

        #region Dependency properties

        /// <summary>
        /// MacdTitle dependency property.
        /// </summary>
        public static readonly DependencyProperty MacdTitleProperty = DependencyProperty.Register("MacdTitle",
            typeof(string),
            typeof(MovingAverageConvergenceDivergenceCustom),
            new PropertyMetadata(DefaultTitleMacd, (sender, e) =>
            {
                // Each callback below returns early until InitDrawables has created all seven
                // drawables checked here, so changes made before then are only stored and
                // InitDrawables applies them.
                var macd = (MovingAverageConvergenceDivergenceCustom)sender;
                if (macd.seriesMacd == null || macd.seriesSignal == null || macd.constLineBaseAt0 == null ||
                    macd.seriesHistogramPositiveStrong == null
                    || macd.seriesHistogramPositiveWeak == null || macd.seriesHistogramNegativeStrong == null
                    || macd.seriesHistogramNegativeWeak == null)
                    return;

                // A title change only asks for an appearance update; no data is recalculated.
                macd.Update(IndicatorUpdateFlags.Appearance);
            }));

        /// <summary>
        /// SignalTitle dependency property.
        /// </summary>
        public static readonly DependencyProperty SignalTitleProperty = DependencyProperty.Register("SignalTitle",
            typeof(string),
            typeof(MovingAverageConvergenceDivergenceCustom),
            new PropertyMetadata(DefaultTitleSignal, (sender, e) =>
            {
                var macd = (MovingAverageConvergenceDivergenceCustom)sender;
                if (macd.seriesMacd == null || macd.seriesSignal == null || macd.constLineBaseAt0 == null ||
                    macd.seriesHistogramPositiveStrong == null
                    || macd.seriesHistogramPositiveWeak == null || macd.seriesHistogramNegativeStrong == null
                    || macd.seriesHistogramNegativeWeak == null)
                    return;

                // Same guard and appearance-only update as for the MACD title.
                macd.Update(IndicatorUpdateFlags.Appearance);
            }));

        /// <summary>
        /// HistogramTitle dependency property.
        /// </summary>
        public static readonly DependencyProperty HistogramTitleProperty = DependencyProperty.Register("HistogramTitle",
            typeof(string),
            typeof(MovingAverageConvergenceDivergenceCustom),
            new PropertyMetadata(DefaultTitleHistogram, (sender, e) =>
            {
                var macd = (MovingAverageConvergenceDivergenceCustom)sender;
                if (macd.seriesMacd == null || macd.seriesSignal == null || macd.constLineBaseAt0 == null ||
                    macd.seriesHistogramPositiveStrong == null
                    || macd.seriesHistogramPositiveWeak == null || macd.seriesHistogramNegativeStrong == null
                    || macd.seriesHistogramNegativeWeak == null)
                    return;

                // Same guard and appearance-only update as for the other titles.
                macd.Update(IndicatorUpdateFlags.Appearance);
            }));

        /// <summary>
        /// LongPeriodCount dependency property.
        /// </summary>
        public static readonly DependencyProperty LongPeriodCountProperty =
            DependencyProperty.Register("LongPeriodCount", typeof(int),
                typeof(MovingAverageConvergenceDivergenceCustom),
                new PropertyMetadata(DefaultLongMovingAveragePeriodCount, (sender, e) =>
                {
                    var macd = (MovingAverageConvergenceDivergenceCustom)sender;
                    if (macd.seriesMacd == null || macd.seriesSignal == null || macd.constLineBaseAt0 == null ||
                        macd.seriesHistogramPositiveStrong == null
                        || macd.seriesHistogramPositiveWeak == null || macd.seriesHistogramNegativeStrong == null
                        || macd.seriesHistogramNegativeWeak == null)
                        return;

                    // Setting the property inside its own callback fires the callback again with
                    // 1, which runs Update(Data); the outer call then runs Update(Data) too. For
                    // example, setting 0 leads to two data updates with the value 1.
                    if ((int)e.NewValue < 1)
                        macd.LongPeriodCount = 1;

                    // Data updates lead to a new calculation, since the period changes the output
                    // lengths and offsets.
                    macd.Update(IndicatorUpdateFlags.Data);
                }));

        /// <summary>
        /// ShortPeriodCount dependency property.
        /// </summary>
        public static readonly DependencyProperty ShortPeriodCountProperty =
            DependencyProperty.Register("ShortPeriodCount", typeof(int),
                typeof(MovingAverageConvergenceDivergenceCustom),
                new PropertyMetadata(DefaultShortMovingAveragePeriodCount, (sender, e) =>
                {
                    var macd = (MovingAverageConvergenceDivergenceCustom)sender;
                    if (macd.seriesMacd == null || macd.seriesSignal == null || macd.constLineBaseAt0 == null ||
                        macd.seriesHistogramPositiveStrong == null
                        || macd.seriesHistogramPositiveWeak == null || macd.seriesHistogramNegativeStrong == null
                        || macd.seriesHistogramNegativeWeak == null)
                        return;

                    // Same clamp as LongPeriodCount, with the same nested callback and two data
                    // updates when the value is below 1.
                    if ((int)e.NewValue < 1)
                        macd.ShortPeriodCount = 1;

                    macd.Update(IndicatorUpdateFlags.Data);
                }));

        /// <summary>
        /// SignalPeriodCount dependency property.
        /// </summary>
        public static readonly DependencyProperty SignalPeriodCountProperty = DependencyProperty.Register("SignalPeriodCount",
            typeof(int),
            typeof(MovingAverageConvergenceDivergenceCustom),
            new PropertyMetadata(DefaultSignalMovingAveragePeriodCount, (sender, e) =>
            {
                var macd = (MovingAverageConvergenceDivergenceCustom)sender;
                if (macd.seriesMacd == null || macd.seriesSignal == null || macd.constLineBaseAt0 == null ||
                    macd.seriesHistogramPositiveStrong == null
                    || macd.seriesHistogramPositiveWeak == null || macd.seriesHistogramNegativeStrong == null
                    || macd.seriesHistogramNegativeWeak == null)
                    return;

                // Same clamp for the Signal period; values from the constructor are only clamped
                // once drawables exist.
                if ((int)e.NewValue < 1)
                    macd.SignalPeriodCount = 1;

                macd.Update(IndicatorUpdateFlags.Data);
            }));

        /// <summary>
        /// MovingAverageShort dependency property.
        /// </summary>
        public static readonly DependencyProperty MovingAverageShortProperty =
            DependencyProperty.Register("MovingAverageShort", typeof(MovingAverageType), 
                typeof(MovingAverageConvergenceDivergenceCustom),
                new PropertyMetadata(DefaultMovingAverageShort, (sender, e) =>
                {
                    var macd = (MovingAverageConvergenceDivergenceCustom)sender;
                    if (macd.seriesMacd == null || macd.seriesSignal == null || macd.constLineBaseAt0 == null ||
                        macd.seriesHistogramPositiveStrong == null
                        || macd.seriesHistogramPositiveWeak == null || macd.seriesHistogramNegativeStrong == null
                        || macd.seriesHistogramNegativeWeak == null)
                        return;

                    // A new average type changes the computed values, so a data update is
                    // requested.
                    macd.Update(IndicatorUpdateFlags.Data);
                }));

        /// <summary>
        /// MovingAverageLong dependency property.
        /// </summary>
        public static readonly DependencyProperty MovingAverageLongProperty =
            DependencyProperty.Register("MovingAverageLong", typeof(MovingAverageType), 
                typeof(MovingAverageConvergenceDivergenceCustom),
                new PropertyMetadata(DefaultMovingAverageLong, (sender, e) =>
                {
                    var macd = (MovingAverageConvergenceDivergenceCustom)sender;
                    if (macd.seriesMacd == null || macd.seriesSignal == null || macd.constLineBaseAt0 == null ||
                        macd.seriesHistogramPositiveStrong == null
                        || macd.seriesHistogramPositiveWeak == null || macd.seriesHistogramNegativeStrong == null
                        || macd.seriesHistogramNegativeWeak == null)
                        return;

                    // Same as the short average type: only a data update follows the guard.
                    macd.Update(IndicatorUpdateFlags.Data);
                }));

        /// <summary>
        /// MovingAverageSignal dependency property.
        /// </summary>
        public static readonly DependencyProperty MovingAverageSignalProperty =
            DependencyProperty.Register("MovingAverageSignal", typeof(MovingAverageType),
                typeof(MovingAverageConvergenceDivergenceCustom),
                new PropertyMetadata(DefaultMovingAverageSignal, (sender, e) =>
                {
                    var macd = (MovingAverageConvergenceDivergenceCustom)sender;
                    if (macd.seriesMacd == null || macd.seriesSignal == null || macd.constLineBaseAt0 == null ||
                        macd.seriesHistogramPositiveStrong == null
                        || macd.seriesHistogramPositiveWeak == null || macd.seriesHistogramNegativeStrong == null
                        || macd.seriesHistogramNegativeWeak == null)
                        return;

                    // Same as the other average types: only a data update follows the guard.
                    macd.Update(IndicatorUpdateFlags.Data);
                }));

        /// <summary>
        /// LineWidth dependency property.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty =
            DependencyProperty.Register("LineWidth", typeof(double), 
                typeof(MovingAverageConvergenceDivergenceCustom),
                new PropertyMetadata(DefaultLineWidth, (sender, e) =>
                {
                    var macd = (MovingAverageConvergenceDivergenceCustom)sender;
                    if (macd.seriesMacd == null || macd.seriesSignal == null || macd.constLineBaseAt0 == null ||
                        macd.seriesHistogramPositiveStrong == null
                        || macd.seriesHistogramPositiveWeak == null || macd.seriesHistogramNegativeStrong == null
                        || macd.seriesHistogramNegativeWeak == null)
                        return;

                    // The restyle and the update run together inside Begin_InternalChange.
                    macd.Begin_InternalChange(() =>
                    {
                        // The new width is applied to both lines, each keeping its current color.
                        ChartRoutines.UpdateLineAndPointStyle(macd.seriesMacd, (double)e.NewValue, macd.MacdLineColor);
                        ChartRoutines.UpdateLineAndPointStyle(macd.seriesSignal, (double)e.NewValue, macd.SignalLineColor);
                        macd.Update(IndicatorUpdateFlags.Appearance);
                    });
                }));

        /// <summary>
        /// MacdLineColor dependency property.
        /// </summary>
        public static readonly DependencyProperty MacdLineColorProperty = DependencyProperty.Register("MacdLineColor",
            typeof(Color),
            typeof(MovingAverageConvergenceDivergenceCustom),
            new PropertyMetadata(Definitions.AppearanceSettings.IndicatorCyan, (sender, e) =>
            {
                var macd = (MovingAverageConvergenceDivergenceCustom)sender;
                if (macd.seriesMacd == null || macd.seriesSignal == null || macd.constLineBaseAt0 == null ||
                    macd.seriesHistogramPositiveStrong == null
                    || macd.seriesHistogramPositiveWeak == null || macd.seriesHistogramNegativeStrong == null
                    || macd.seriesHistogramNegativeWeak == null)
                    return;

                macd.Begin_InternalChange(() =>
                {
                    // The new color is applied to the MACD line at the current LineWidth, and the
                    // MACD value label gets the same color.
                    ChartRoutines.UpdateLineAndPointStyle(macd.seriesMacd, macd.LineWidth, (Color)e.NewValue);
                    macd.checkBoxNValuesM.SetValueLabelStyle((Color)e.NewValue);
                    macd.Update(IndicatorUpdateFlags.Appearance);
                });
            }));

        /// <summary>
        /// SignalLineColor dependency property.
        /// </summary>
        public static readonly DependencyProperty SignalLineColorProperty = DependencyProperty.Register("SignalLineColor",
            typeof(Color),
            typeof(MovingAverageConvergenceDivergenceCustom),
            new PropertyMetadata(Definitions.AppearanceSettings.IndicatorSignalLight, (sender, e) =>
            {
                var macd = (MovingAverageConvergenceDivergenceCustom)sender;
                if (macd.seriesMacd == null || macd.seriesSignal == null || macd.constLineBaseAt0 == null ||
                    macd.seriesHistogramPositiveStrong == null
                    || macd.seriesHistogramPositiveWeak == null || macd.seriesHistogramNegativeStrong == null
                    || macd.seriesHistogramNegativeWeak == null)
                    return;

                macd.Begin_InternalChange(() =>
                {
                    // The new color is applied to the Signal line at the current LineWidth, and
                    // the Signal value label gets the same color.
                    ChartRoutines.UpdateLineAndPointStyle(macd.seriesSignal, macd.LineWidth, (Color)e.NewValue);
                    macd.checkBoxNValuesS.SetValueLabelStyle((Color)e.NewValue);
                    macd.Update(IndicatorUpdateFlags.Appearance);
                });
            }));

        /// <summary>
        /// BaseLineColor dependency property.
        /// </summary>
        public static readonly DependencyProperty BaseLineColorProperty = DependencyProperty.Register("BaseLineColor",
            typeof(Color),
            typeof(MovingAverageConvergenceDivergenceCustom),
            new PropertyMetadata(Definitions.AppearanceSettings.MacdBaseLineColor, (sender, e) =>
            {
                var macd = (MovingAverageConvergenceDivergenceCustom)sender;
                if (macd.seriesMacd == null || macd.seriesSignal == null || macd.constLineBaseAt0 == null ||
                    macd.seriesHistogramPositiveStrong == null
                    || macd.seriesHistogramPositiveWeak == null || macd.seriesHistogramNegativeStrong == null
                    || macd.seriesHistogramNegativeWeak == null)
                    return;

                macd.Begin_InternalChange(() =>
                {
                    // Only the zero line is recolored.
                    macd.constLineBaseAt0.LineStyle.Color = (Color)e.NewValue;
                    macd.Update(IndicatorUpdateFlags.Appearance);
                });
            }));

        /// <summary>
        /// HistogramPositiveStrongColor dependency property.
        /// </summary>
        public static readonly DependencyProperty HistogramPositiveStrongColorProperty =
            DependencyProperty.Register("HistogramPositiveStrongColor",
                typeof(Color),
                typeof(MovingAverageConvergenceDivergenceCustom),
                new PropertyMetadata(Definitions.AppearanceSettings.MacdHistogramPositiveStrong, (sender, e) =>
                {
                    var macd = (MovingAverageConvergenceDivergenceCustom)sender;
                    if (macd.seriesMacd == null || macd.seriesSignal == null || macd.constLineBaseAt0 == null ||
                        macd.seriesHistogramPositiveStrong == null
                        || macd.seriesHistogramPositiveWeak == null || macd.seriesHistogramNegativeStrong == null
                        || macd.seriesHistogramNegativeWeak == null)
                        return;

                    macd.Begin_InternalChange(() =>
                    {
                        // Only the positive strong bar collection is recolored; bar membership
                        // stays as the last UpdateUi left it.
                        macd.seriesHistogramPositiveStrong.LineStyle.Color = (Color)e.NewValue;
                        macd.Update(IndicatorUpdateFlags.Appearance);
                    });
                }));

        /// <summary>
        /// HistogramPositiveWeakColor dependency property.
        /// </summary>
        public static readonly DependencyProperty HistogramPositiveWeakColorProperty =
            DependencyProperty.Register("HistogramPositiveWeakColor",
                typeof(Color),
                typeof(MovingAverageConvergenceDivergenceCustom),
                new PropertyMetadata(Definitions.AppearanceSettings.MacdHistogramPositiveWeak, (sender, e) =>
                {
                    var macd = (MovingAverageConvergenceDivergenceCustom)sender;
                    if (macd.seriesMacd == null || macd.seriesSignal == null || macd.constLineBaseAt0 == null ||
                        macd.seriesHistogramPositiveStrong == null
                        || macd.seriesHistogramPositiveWeak == null || macd.seriesHistogramNegativeStrong == null
                        || macd.seriesHistogramNegativeWeak == null)
                        return;

                    macd.Begin_InternalChange(() =>
                    {
                        // Only the positive weak bar collection is recolored.
                        macd.seriesHistogramPositiveWeak.LineStyle.Color = (Color)e.NewValue;
                        macd.Update(IndicatorUpdateFlags.Appearance);
                    });
                }));

        /// <summary>
        /// HistogramNegativeStrongColor dependency property.
        /// </summary>
        public static readonly DependencyProperty HistogramNegativeStrongColorProperty =
            DependencyProperty.Register("HistogramNegativeStrongColor",
                typeof(Color),
                typeof(MovingAverageConvergenceDivergenceCustom),
                new PropertyMetadata(Definitions.AppearanceSettings.MacdHistogramNegativeStrong, (sender, e) =>
                {
                    var macd = (MovingAverageConvergenceDivergenceCustom)sender;
                    if (macd.seriesMacd == null || macd.seriesSignal == null || macd.constLineBaseAt0 == null ||
                        macd.seriesHistogramPositiveStrong == null
                        || macd.seriesHistogramPositiveWeak == null || macd.seriesHistogramNegativeStrong == null
                        || macd.seriesHistogramNegativeWeak == null)
                        return;

                    macd.Begin_InternalChange(() =>
                    {
                        // Only the negative strong bar collection is recolored.
                        macd.seriesHistogramNegativeStrong.LineStyle.Color = (Color)e.NewValue;
                        macd.Update(IndicatorUpdateFlags.Appearance);
                    });
                }));

        /// <summary>
        /// HistogramNegativeWeakColor dependency property.
        /// </summary>
        public static readonly DependencyProperty HistogramNegativeWeakColorProperty =
            DependencyProperty.Register("HistogramNegativeWeakColor",
                typeof(Color),
                typeof(MovingAverageConvergenceDivergenceCustom),
                new PropertyMetadata(Definitions.AppearanceSettings.MacdHistogramNegativeWeak, (sender, e) =>
                {
                    var macd = (MovingAverageConvergenceDivergenceCustom)sender;
                    if (macd.seriesMacd == null || macd.seriesSignal == null || macd.constLineBaseAt0 == null ||
                        macd.seriesHistogramPositiveStrong == null
                        || macd.seriesHistogramPositiveWeak == null || macd.seriesHistogramNegativeStrong == null
                        || macd.seriesHistogramNegativeWeak == null)
                        return;

                    macd.Begin_InternalChange(() =>
                    {
                        // Only the negative weak bar collection is recolored.
                        macd.seriesHistogramNegativeWeak.LineStyle.Color = (Color)e.NewValue;
                        macd.Update(IndicatorUpdateFlags.Appearance);
                    });
                }));

        /// <summary>
        /// LimitYToStackSegment dependency property.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty =
            DependencyProperty.Register("LimitYToStackSegment", typeof(bool), typeof(MovingAverageConvergenceDivergenceCustom),
                new PropertyMetadata(true, (sender, e) =>
                {
                    var macd = (MovingAverageConvergenceDivergenceCustom)sender;
                    if (macd.seriesMacd == null || macd.seriesSignal == null || macd.constLineBaseAt0 == null ||
                        macd.seriesHistogramPositiveStrong == null
                        || macd.seriesHistogramPositiveWeak == null || macd.seriesHistogramNegativeStrong == null
                        || macd.seriesHistogramNegativeWeak == null)
                        return;

                    macd.Begin_InternalChange(() =>
                    {
                        // Same assignment as in InitDrawables, applied to the lines and the zero
                        // line with the new value.
                        macd.seriesMacd.LimitYToStackSegment =
                            macd.seriesSignal.LimitYToStackSegment =
                            macd.constLineBaseAt0.LimitYToStackSegment = (bool)e.NewValue;

                        // The four histogram collections get the same flag so bars and lines are
                        // clipped alike.
                        macd.seriesHistogramPositiveStrong.LimitYToStackSegment =
                        macd.seriesHistogramPositiveWeak.LimitYToStackSegment =
                        macd.seriesHistogramNegativeStrong.LimitYToStackSegment =
                        macd.seriesHistogramNegativeWeak.LimitYToStackSegment = (bool)e.NewValue;

                        // The value labels' hidden state follows the flag, as set up in
                        // InitDrawables.
                        macd.checkBoxNValuesM.SetHidden((bool)e.NewValue);
                        macd.checkBoxNValuesS.SetHidden((bool)e.NewValue);

                        macd.Update(IndicatorUpdateFlags.Appearance);
                    });
                }));

        #endregion
    }
}

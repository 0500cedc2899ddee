/*
 * Computes a percentage price oscillator with a signal line and a histogram and draws them in the
 * indicator's own y-axis segment of a trading chart. Once the indicator is attached,
 * CompleteWithChart takes the chart's main x axis and InitializeObjects builds the PPO and signal
 * point-line series, a vertical-bar line collection for the histogram, a bar series, a zero
 * constant line and two value-label markers; OnRemove takes them down again. CalculateValues picks
 * the input (another indicator's output, an OHLC field or the passed array), runs
 * TechnicalAnalysisRoutines and records how far each output starts after the input.
 * UpdateGraphicsWithValues uses that shift to place x values, fills the series and markers and
 * notifies the chart's indicators. Property callbacks act only after the four main graphic objects
 * exist.
 */
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    public class PercentagePriceOscillator : SegmentIndicator, ILineSettings
    {
        /// <summary>
        /// Default periods of 9, 12 and 26 bars are the metadata defaults of SignalPeriodCount,
        /// ShortPeriodCount and LongPeriodCount, and defaultLineWidth is the LineWidth default.
        /// </summary>
        private const int defaultSignalPeriodCount = 9;
        private const int defaultShortPeriodCount = 12;
        private const int defaultLongPeriodCount = 26;
        private const double defaultLineWidth = 2;
        /// <summary>
        /// Number of input samples before the first PPO, signal and histogram output, set by
        /// CalculateValues and returned per series by GetFirstPointIndex. For example, if 100
        /// inputs yield 75 PPO values, xShift is 25.
        /// </summary>
        internal int xShift = 0;
        internal int signalXshift = 0;
        internal int histogramXShift = 0;
        /// <summary>
        /// First and last histogram x value and bar count, written by UpdateGraphicsWithValues and
        /// read by ILineSettings.GetWidth to turn the x span into a bar width.
        /// </summary>
        internal VerticalBarsStat histogramVerticalBarsStat;
        /// <summary>
        /// Histogram x and y data rebuilt on each render that has data and handed out by
        /// ILineSettings.GetOwner; it stays null until the first such render.
        /// </summary>
        internal LineCollectionData lineCollectionWSV;
        private AxisX axisX;
        private PointLineSeries ppoLine;
        private PointLineSeries signalLine;
        private LineCollection lineCollection;
        internal ConstantLine constantLine;
        private BarSeries barSeries;
        /// <summary>
        /// Value labels showing the last PPO and signal values; both are registered in the chart's
        /// volumeGridLines in InitializeObjects and closed in OnRemove.
        /// </summary>
        internal ValueLabelLine ppoMarker;
        internal ValueLabelLine signalMarker;
        private const string defaultTitle = "PPO";
        private const string defaultSignalTitle = "Signal";
        private const string defaultHistogramTitle = "Histogram PPO - Signal";

        /// <summary>
        /// Dependency properties
        /// </summary> 
        public static readonly DependencyProperty SignalTitleProperty
            = DependencyProperty.Register("SignalTitle", typeof(string), typeof(PercentagePriceOscillator), new PropertyMetadata("Signal", (d, e) =>
            {
                // The change is applied only if InitializeObjects has already run; a title set
                // before that is stored and read by InitializeObjects when it creates the signal
                // series.
                PercentagePriceOscillator indicator = (PercentagePriceOscillator)d;
                Action del = delegate ()
                {
                    indicator.signalLine.Title.Text = (string)e.NewValue;
                    indicator.Update(IndicatorUpdateFlags.Appearance);
                };
                // All four graphic objects must exist; before CompleteWithChart the callback does
                // nothing beyond storing the value.
                if (indicator.ppoLine != null && indicator.signalLine != null && indicator.constantLine != null && indicator.lineCollection != null)
                {
                    indicator.Begin_InternalChange(del);
                }
            }));

        public static readonly DependencyProperty HistogramTitleProperty
            = DependencyProperty.Register("HistogramTitle", typeof(string), typeof(PercentagePriceOscillator), new PropertyMetadata("Histogram PPO - Signal", (d, e) =>
            {
                PercentagePriceOscillator indicator = (PercentagePriceOscillator)d;
                Action del = delegate ()
                {
                    // Retitles the histogram line collection and requests an appearance-only
                    // update, which leaves the calculated values as they are.
                    indicator.lineCollection.Title.Text = (string)e.NewValue;
                    indicator.Update(IndicatorUpdateFlags.Appearance);
                };
                if (indicator.ppoLine != null && indicator.signalLine != null && indicator.constantLine != null && indicator.lineCollection != null)
                {
                    indicator.Begin_InternalChange(del);
                }
            }));

        public static readonly DependencyProperty LongPeriodCountProperty
            = DependencyProperty.Register("LongPeriodCount", typeof(int), typeof(PercentagePriceOscillator), new PropertyMetadata(defaultLongPeriodCount, (d, e) =>
            {
                PercentagePriceOscillator indicator = (PercentagePriceOscillator)d;
                // Before the graphic objects exist, any value, including zero or a negative one,
                // is stored unchanged and no update is requested.
                if (indicator.ppoLine == null || indicator.signalLine == null || indicator.constantLine == null || indicator.lineCollection == null)
                    return;

                // A value below 1 is replaced by setting the property to 1, which raises this
                // callback again with 1 and requests a data update there. The outer call then
                // requests another one. For example, 0 becomes 1 and the data update runs twice.
                if ((int)e.NewValue < 1)
                    indicator.LongPeriodCount = 1;

                // A period change affects the calculated values, so a data update is requested
                // rather than an appearance one.
                indicator.Update(IndicatorUpdateFlags.Data);
            }));

        public static readonly DependencyProperty ShortPeriodCountProperty
            = DependencyProperty.Register("ShortPeriodCount", typeof(int), typeof(PercentagePriceOscillator), new PropertyMetadata(defaultShortPeriodCount, (d, e) =>
            {
                PercentagePriceOscillator indicator = (PercentagePriceOscillator)d;
                if (indicator.ppoLine == null || indicator.signalLine == null || indicator.constantLine == null || indicator.lineCollection == null)
                    return;

                // Clamped the same way as LongPeriodCount: values below 1 become 1 through a
                // nested property set.
                if ((int)e.NewValue < 1)
                    indicator.ShortPeriodCount = 1;

                indicator.Update(IndicatorUpdateFlags.Data);
            }));

        public static readonly DependencyProperty SignalPeriodCountProperty
            = DependencyProperty.Register("SignalPeriodCount", typeof(int), typeof(PercentagePriceOscillator), new PropertyMetadata(defaultSignalPeriodCount, (d, e) =>
            {
                PercentagePriceOscillator indicator = (PercentagePriceOscillator)d;
                if (indicator.ppoLine == null || indicator.signalLine == null || indicator.constantLine == null || indicator.lineCollection == null)
                    return;

                // Clamped the same way as the other two periods, so the signal period used in the
                // calculation is at least 1 once the objects exist.
                if ((int)e.NewValue < 1)
                    indicator.SignalPeriodCount = 1;

                indicator.Update(IndicatorUpdateFlags.Data);
            }));

        public static readonly DependencyProperty LineWidthProperty
            = DependencyProperty.Register("LineWidth", typeof(double), typeof(PercentagePriceOscillator), new PropertyMetadata(defaultLineWidth, (d, e) =>
            {
                PercentagePriceOscillator indicator = (PercentagePriceOscillator)d;
                Action del = delegate ()
                {
                    // Each line keeps its own colour and only the width changes; both lines share
                    // the single LineWidth value.
                    ChartRoutines.UpdateLineAndPointStyle(indicator.ppoLine, (double)e.NewValue, indicator.PPOLineColor);
                    ChartRoutines.UpdateLineAndPointStyle(indicator.signalLine, (double)e.NewValue, indicator.SignalLineColor);
                    indicator.Update(IndicatorUpdateFlags.Appearance);
                };
                if (indicator.ppoLine != null && indicator.signalLine != null && indicator.constantLine != null && indicator.lineCollection != null)
                {
                    indicator.Begin_InternalChange(del);
                }
            }));

        public static readonly DependencyProperty PPOLineColorProperty
            = DependencyProperty.Register("PPOLineColor", typeof(Color), typeof(PercentagePriceOscillator), new PropertyMetadata(Definitions.AppearanceSettings.IndicatorCyan, (d, e) =>
            {
                PercentagePriceOscillator indicator = (PercentagePriceOscillator)d;
                Action del = delegate ()
                {
                    // The PPO line keeps the current LineWidth, and its marker is restyled to the
                    // same colour so the label matches the line.
                    ChartRoutines.UpdateLineAndPointStyle(indicator.ppoLine, indicator.LineWidth, (Color)e.NewValue);
                    indicator.ppoMarker.SetValueLabelStyle((Color)e.NewValue);
                    indicator.Update(IndicatorUpdateFlags.Appearance);
                };
                if (indicator.ppoLine != null && indicator.signalLine != null && indicator.constantLine != null && indicator.lineCollection != null)
                {
                    indicator.Begin_InternalChange(del);
                }
            }));

        public static readonly DependencyProperty SignalLineColorProperty
            = DependencyProperty.Register("SignalLineColor", typeof(Color), typeof(PercentagePriceOscillator), new PropertyMetadata(Definitions.AppearanceSettings.IndicatorSignalLight, (d, e) =>
            {
                PercentagePriceOscillator indicator = (PercentagePriceOscillator)d;
                Action del = delegate ()
                {
                    // Same pattern as the PPO colour: the signal line and its marker get the new
                    // colour, and the width comes from LineWidth.
                    ChartRoutines.UpdateLineAndPointStyle(indicator.signalLine, indicator.LineWidth, (Color)e.NewValue);
                    indicator.signalMarker.SetValueLabelStyle((Color)e.NewValue);
                    indicator.Update(IndicatorUpdateFlags.Appearance);
                };
                if (indicator.ppoLine != null && indicator.signalLine != null && indicator.constantLine != null && indicator.lineCollection != null)
                {
                    indicator.Begin_InternalChange(del);
                }
            }));

        public static readonly DependencyProperty HistogramColorProperty
            = DependencyProperty.Register("HistogramColor", typeof(Color), typeof(PercentagePriceOscillator), new PropertyMetadata(Definitions.AppearanceSettings.MacdHistogramPositiveWeak, (d, e) =>
            {
                PercentagePriceOscillator indicator = (PercentagePriceOscillator)d;
                Action del = delegate ()
                {
                    // Only the histogram line collection is recoloured; the bar series keeps the
                    // colour it got at creation or through ILineSettings.SetColor.
                    indicator.lineCollection.LineStyle.Color = (Color)e.NewValue;
                    indicator.Update(IndicatorUpdateFlags.Appearance);
                };
                if (indicator.ppoLine != null && indicator.signalLine != null && indicator.constantLine != null && indicator.lineCollection != null)
                {
                    indicator.Begin_InternalChange(del);
                }
            }));

        public static readonly DependencyProperty LimitYToStackSegmentProperty
            = DependencyProperty.Register("LimitYToStackSegment", typeof(bool), typeof(PercentagePriceOscillator), new PropertyMetadata(true, (d, e) =>
            {
                PercentagePriceOscillator indicator = (PercentagePriceOscillator)d;
                Action del = delegate ()
                {
                    // The same clipping flag goes to all four series, so they are always either
                    // all clipped to the segment or all unclipped.
                    indicator.ppoLine.LimitYToStackSegment = indicator.signalLine.LimitYToStackSegment = indicator.constantLine.LimitYToStackSegment = indicator.lineCollection.LimitYToStackSegment = (bool)e.NewValue;
                    // The same flag is passed to SetHidden on each marker, which ties marker
                    // visibility to the clipping setting.
                    indicator.ppoMarker.SetHidden((bool)e.NewValue);
                    indicator.signalMarker.SetHidden((bool)e.NewValue);
                    indicator.Update(IndicatorUpdateFlags.Appearance);
                };
                if (indicator.ppoLine != null && indicator.signalLine != null && indicator.constantLine != null && indicator.lineCollection != null)
                {
                    indicator.Begin_InternalChange(del);
                }
            }));

        /// <summary>
        /// Initializes a new instance of the <see cref="PercentagePriceOscillator" /> class
        /// </summary>
        public PercentagePriceOscillator()
            : base(null, null)
        {
            // No graphic objects exist yet, so any change callbacks these assignments raise return
            // early; InitializeObjects reads the stored values later.
            Title = "PPO";
            SignalTitle = "Signal";
            HistogramTitle = "Histogram PPO - Signal";
            PPOLineColor = Definitions.AppearanceSettings.IndicatorCyan;
            SignalLineColor = Definitions.AppearanceSettings.IndicatorSignalLight;
            HistogramColor = Definitions.AppearanceSettings.MacdHistogramPositiveWeak;
        }

        /// <summary>
        /// Connect Indicator-object to Chart-object
        /// </summary>
        internal override void CompleteWithChart(TradingChart chart)
        {
            // The base call runs first because OwnerChart and OwnerView, which are used below, are
            // only available after the indicator is attached.
            base.CompleteWithChart(chart);

            // Every series and marker in InitializeObjects is built on this axis, so it has to be
            // set before InitializeObjects is called.
            axisX = OwnerChart.xAxisMain;

            InitializeObjects();
        }

        /// <summary>
        /// Create graphic objects
        /// </summary>
        private void InitializeObjects()
        {
            // create new line series for PPO
            ppoLine = new PointLineSeries(OwnerView, axisX, yAxisSeg);
            ppoLine.Tag = this;
            // The series is created with the main Title, and later title changes reach it through
            // the SignalTitle and HistogramTitle callbacks only for the other two series.
            ppoLine.Title.Text = Title;
            ppoLine.AllowUserInteraction = false;
            OwnerView.PointLineSeries.Add(ppoLine);

            // create new line series signal
            signalLine = new PointLineSeries(OwnerView, axisX, yAxisSeg);
            signalLine.Tag = this;
            signalLine.Title.Text = SignalTitle;
            signalLine.AllowUserInteraction = false;
            OwnerView.PointLineSeries.Add(signalLine);

            // create new lines
            lineCollection = new LineCollection(OwnerView, axisX, yAxisSeg);
            lineCollection.Tag = this;
            // The histogram collection starts with the main Title; legend text for it comes from
            // GetSeriesTitle, which returns HistogramTitle.
            lineCollection.Title.Text = Title;
            lineCollection.AllowUserInteraction = false;
            lineCollection.Behind = true;
            lineCollection.LineStyle.Color = HistogramColor;
            OwnerView.LineCollections.Add(lineCollection);

            // create bar series
            barSeries = new BarSeries(OwnerView, axisX, yAxisSeg);
            barSeries.Fill.Style = RectFillStyle.ColorOnly;
            barSeries.Fill.GradientFill = GradientFill.Solid;
            // This file adds no data to the bar series; after creation, only its fill colour and
            // title are changed, through ILineSettings.SetColor.
            barSeries.Fill.Color = HistogramColor;
            barSeries.AllowUserInteraction = false;
            OwnerView.BarSeries.Add(barSeries);

            // create a constant line 
            constantLine = new ConstantLine(OwnerView, axisX, yAxisSeg);
            constantLine.LineStyle.Width = 2;
            constantLine.LineStyle.Color = Definitions.AppearanceSettings.BasicLine;
            constantLine.AllowUserInteraction = false;
            // The zero line matches the 0.0 baseline from which UpdateGraphicsWithValues builds
            // the histogram bars.
            constantLine.Value = 0.0;
            constantLine.ShowInLegendBox = false;
            // Hidden from the legend box, so this title is not listed there with the other series.
            constantLine.Title.Text = "0";
            OwnerView.ConstantLines.Add(constantLine);

            yAxisSeg.Title.Text = Title;

            // Width, colours and the clipping flag are applied here because the property callbacks
            // skipped these steps while the objects did not exist.
            ChartRoutines.UpdateLineAndPointStyle(ppoLine, LineWidth, PPOLineColor);
            ChartRoutines.UpdateLineAndPointStyle(signalLine, LineWidth, SignalLineColor);

            ppoLine.LimitYToStackSegment = signalLine.LimitYToStackSegment = constantLine.LimitYToStackSegment = lineCollection.LimitYToStackSegment = LimitYToStackSegment;

            ppoMarker = new ValueLabelLine(OwnerChart, axisX, yAxisSeg);
            ppoMarker.SetValueLabelStyle(PPOLineColor);
            // Marker visibility follows LimitYToStackSegment from the start, in the same way as
            // the LimitYToStackSegment callback applies it later.
            ppoMarker.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(ppoMarker);

            signalMarker = new ValueLabelLine(OwnerChart, axisX, yAxisSeg);
            signalMarker.SetValueLabelStyle(SignalLineColor);
            signalMarker.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(signalMarker);

            // Set only after every object above exists, so it is never true while part of the
            // graphics is missing.
            IsInitialized = true;
        }

        /// <summary>
        /// Disconnect Indicator-object from Chart
        /// </summary>
        internal override void OnRemove()
        {
            // remove objects
            OwnerView.PointLineSeries.Remove(ppoLine);
            // Each series is removed from its view collection before it is disposed, so the view
            // does not keep a disposed series.
            ppoLine.Dispose();

            OwnerView.PointLineSeries.Remove(signalLine);
            signalLine.Dispose();

            OwnerView.LineCollections.Remove(lineCollection);
            lineCollection.Dispose();

            OwnerView.BarSeries.Remove(barSeries);
            barSeries.Dispose();

            OwnerView.ConstantLines.Remove(constantLine);
            constantLine.Dispose();

            ppoMarker.Close();
            signalMarker.Close();

            // The base call comes after every object created in InitializeObjects has been
            // removed, disposed or closed.
            base.OnRemove();
        }

        /// <summary>
        /// Calculate indicator values.
        /// <para> output[][]: 1st index: segment, 2nd index: output value </para>
        /// </summary>
        internal bool CalculateValues(
            double[] inData,
            int longPeriod, int shortPeriod, int signalLinePeriod,
            out double[] percentagePriceOscillatorResult,
            out double[] signalResult,
            out double[] histogramResult)
        {
            // The length is taken from the caller's array before inData may be replaced below, so
            // the shifts computed later are relative to the caller's input length, not to the
            // replacement.
            int inputLength = inData.Length;

            #region OhlcSegment dependencies

            indicatorOffset = 0;
            if (_source != null)
            {
                // When another indicator is the source, its output rows become the input; an
                // out-of-range _seriesIndex falls back to row 0. For example, index 3 with three
                // rows becomes 0.
                double[][] OhlcSegmentGetIndicatorValues = _source.GetIndicatorValues();
                if (_seriesIndex < 0 || _seriesIndex + 1 > OhlcSegmentGetIndicatorValues.Length)
                {
                    _seriesIndex = 0;
                }
                inData = OhlcSegmentGetIndicatorValues[_seriesIndex];
                // The source's own offset is inherited, so UpdateGraphicsWithValues adds both
                // offsets when it maps outputs to x values.
                indicatorOffset = _source.indicatorOffset;
            }
            else
            if (_ohlcField.HasValue)
            {
                // Without a source indicator but with an OHLC field chosen, that field is taken
                // from the chart's current data. With neither, inData stays as passed.
                OhlcData[] data = OwnerChart.GetCurrentData();
                switch (_ohlcField)
                {
                    case OhlcField.Open:
                        inData = OhlcDataRoutines.GetOpenValuesFromOhlcData(data);
                        break;

                    case OhlcField.High:
                        inData = OhlcDataRoutines.GetHighValuesFromOhlcData(data);
                        break;

                    case OhlcField.Low:
                        inData = OhlcDataRoutines.GetLowValuesFromOhlcData(data);
                        break;

                    case OhlcField.Close:
                        inData = OhlcDataRoutines.GetCloseValuesFromOhlcData(data);
                        break;

                    case OhlcField.Volume:
                        inData = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data);
                        break;

                    case OhlcField.OpenInterest:
                        inData = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data);
                        break;
                }
            }

            #endregion OhlcSegment dependencies

            percentagePriceOscillatorResult = null;
            signalResult = null;
            histogramResult = null;
            // On success, each shift is the input length minus that output's length. For example,
            // 100 inputs with 75 PPO, 67 signal and 67 histogram values give shifts of 25, 33 and
            // 33. On failure all shifts return to 0 and false is returned.
            if (TechnicalAnalysisRoutines.CalculatePercentagePriceOscillator(
                inData, longPeriod, shortPeriod, signalLinePeriod,
                out percentagePriceOscillatorResult, out signalResult, out histogramResult))
            {
                xShift = inputLength - percentagePriceOscillatorResult.Length;
                signalXshift = inputLength - signalResult.Length;
                histogramXShift = inputLength - histogramResult.Length;
                return true;
            }
            else
            {
                xShift = 0;
                signalXshift = 0;
                histogramXShift = 0;
                return false;
            }
        }

        /// <summary>
        /// Render indicator output
        /// </summary>
        internal void UpdateGraphicsWithValues(double[] inputXArray, double[] outputPPO, double[] outputSignal, double[] outputHistogram, float lineWidth)
        {
            // Everything is cleared first, so a call with missing arrays leaves no values from the
            // previous render on screen.
            ppoLine.Clear();
            signalLine.Clear();
            lineCollection.Lines = new SegmentLine[0];

            if (inputXArray != null && outputPPO != null && outputSignal != null && outputHistogram != null)
            {
                // One x value per PPO value; the signal and histogram x values are taken later
                // from the end of this same array.
                double[] fullWidthInputX = new double[outputPPO.Length];
                for (int i = 0; i < outputPPO.Length; i++)
                {
                    // Each PPO x is the source x `xShift` and
                    // `sourceTypeInOperation` further on. This aligns the first output with the input sample
                    // it belongs to. `outputPPO.Length` entries of `inputXArray` past the offsets
                    // are read, so it must be that much longer.
                    fullWidthInputX[i] = inputXArray[i + xShift + indicatorOffset];
                }
                ppoLine.AddPoints(fullWidthInputX, outputPPO, false);

                // The signal is aligned to the end of the PPO. With 75 PPO values and 67 signal
                // values, startIndex is 8, so the signal starts at the ninth PPO x. Array.Copy
                // requires outputSignal to be no longer than outputPPO.
                int signalWidth = outputSignal.Length;
                double[] signalInputXArray = new double[signalWidth];
                int startIndex = outputPPO.Length - signalWidth;
                Array.Copy(fullWidthInputX, startIndex, signalInputXArray, 0, signalWidth);
                signalLine.AddPoints(signalInputXArray, outputSignal, false);

                int histogramWidth = outputHistogram.Length;
                double[] histogramInputXArray = new double[histogramWidth];
                // The histogram is aligned to the end of the PPO in the same way. Reading entries
                // [0] and [histogramWidth - 1] requires at least one histogram value.
                startIndex = outputPPO.Length - histogramWidth;
                Array.Copy(fullWidthInputX, startIndex, histogramInputXArray, 0, histogramWidth);
                histogramVerticalBarsStat.FirstX = histogramInputXArray[0];
                histogramVerticalBarsStat.LastX = histogramInputXArray[histogramWidth - 1];
                histogramVerticalBarsStat.Count = histogramWidth;
                List<PointDouble2D> positions = new List<PointDouble2D>();
                lineCollectionWSV = new LineCollectionData();
                lineCollectionWSV.XValues = histogramInputXArray;
                lineCollectionWSV.YValues = outputHistogram;
                // Every entry points to the same lineCollection, paired with the x and y arrays
                // above for ILineSettings.GetOwner.
                lineCollectionWSV.Lines = new LineCollection[histogramWidth];
                for (int i = 0; i < histogramWidth; i++)
                {
                    double posY = outputHistogram[i];
                    PointDouble2D pos = new PointDouble2D(histogramInputXArray[i], posY);
                    positions.Add(pos);
                    lineCollectionWSV.Lines[i] = lineCollection;
                }

                // The bars are built from a 0.0 baseline; GetIndicatorValues later reads each
                // resulting segment's BY back as the histogram value.
                lineCollection.Lines = ChartRoutines.MakeLineCollectionVerticalBars(0.0, positions);
                // The width passed by the caller replaces any width set earlier through
                // ILineSettings.SetWidth.
                lineCollection.LineStyle.Width = lineWidth;
                // Each marker shows the last value of its series, so the labels track the newest
                // bar.
                ppoMarker.SetValue(outputPPO[outputPPO.Length - 1]);
                signalMarker.SetValue(outputSignal[outputSignal.Length - 1]);
            }
            else
            {
                // Without complete data, both markers receive Double.MaxValue instead of a
                // calculated value.
                ppoMarker.SetValue(Double.MaxValue);
                signalMarker.SetValue(Double.MaxValue);
            }

            Update(IndicatorUpdateFlags.Appearance);
            // Every indicator on the chart, this one included, receives SignalDataChange with this
            // indicator as the argument.
            foreach (ElvaRo.WPF.Trader.TechnicalIndicators.Indicator indicator in OwnerChart.Indicators)
            {
                indicator.SignalDataChange(this);
            }
            bool yAxisInversed = false;
            // The segment's y axis is refitted to the new values; the returned inversion flag is
            // not used.
            yAxisSeg.Fit(0, out yAxisInversed, false, false);
        }

        /// <summary>
        /// Implements interface
        /// </summary>
        internal override void SetValueLabelStyle(ValueLabelType newType)
        {
            // Both markers always get the same label type.
            ppoMarker.ConfigValueLabelType(newType);
            signalMarker.ConfigValueLabelType(newType);
        }

        /// <summary>
        /// Change Width of lines
        /// </summary>
        void ILineSettings.SetWidth(float width)
        {
            // Rounded up to a whole number, for example 2.3 becomes 3, and applied only to the
            // histogram line collection.
            float roundedWidth = (float)Math.Ceiling(width);
            lineCollection.LineStyle.Width = roundedWidth;
        }

        float ILineSettings.GetWidth()
        {
            // The pixel distance between the first and last histogram x is divided by the number
            // of gaps and clamped to the range 1 to 10. For example, 100 px to 700 px over 121
            // bars gives 600 / 120 = 5.
            float barWidth = (float)(axisX.ValueToCoord(histogramVerticalBarsStat.LastX, true) - axisX.ValueToCoord(histogramVerticalBarsStat.FirstX, true)) / (histogramVerticalBarsStat.Count - 1);
            if (barWidth > 10) barWidth = 10;
            if (barWidth < 1) barWidth = 1;
            return barWidth;
        }

        void ILineSettings.SetColor(Color color, string titleName)
        {
            // Only the bar series changes here; the histogram line collection keeps
            // HistogramColor.
            barSeries.Fill.Color = color;
            barSeries.Title.Text = titleName;
        }

        bool ILineSettings.IsVisible()
        {
            // Always reports the histogram as visible, whatever the state of the series.
            return true;
        }

        LineCollectionData ILineSettings.GetOwner()
        {
            // Returns the data from the last render that had complete arrays; it is null before
            // that.
            return lineCollectionWSV;
        }

        /// <summary>
        /// Gets the values of PPO-values.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            // The histogram values are read back from the drawn segments, so they match what is on
            // screen rather than the raw calculation.
            double[] histogramYArray = new double[lineCollection.Lines.Length];
            for (int i = 0; i < lineCollection.Lines.Length; i++)
            {
                histogramYArray[i] = lineCollection.Lines[i].BY;
            }

            // The rows are ordered PPO, signal, histogram and may differ in length; an indicator
            // using this one as a source picks a row by its _seriesIndex in CalculateValues.
            return new double[][] { ppoLine.GetYValues(), signalLine.GetYValues(), histogramYArray };
        }

        /// <summary>
        /// Get x-axis shift of indicator values
        /// </summary>
        /// <param name="series"></param>
        internal override int GetFirstPointIndex(SeriesBaseXY series = null)
        {
            // Each series maps to the shift recorded by CalculateValues; null or an unknown series
            // gives 0.
            if (series == lineCollection)
            {
                return histogramXShift;
            }
            else
            if (series == signalLine)
            {
                return signalXshift;
            }
            else
            if (series == ppoLine)
            {
                return xShift;
            }

            return 0;
        }

        /// <summary>
        /// Get legend box text shown in legend box
        /// </summary>
        /// <param name="series"></param>
        internal override string GetSeriesTitle(SeriesBaseXY series)
        {
            // Null or an unknown series falls back to the main Title, as the PPO line does.
            if (series == lineCollection)
            {
                return HistogramTitle;
            }
            else
            if (series == signalLine)
            {
                return SignalTitle;
            }
            else
            if (series == ppoLine)
            {
                return Title;
            }

            return Title;
        }

        /// <summary>
        /// Signal Line Title
        /// </summary>
        [Description("Signal line title")]
        [DefaultValue("Signal")]
        public string SignalTitle
        {
            get { return (string)GetValue(SignalTitleProperty); }
            set { SetValue(SignalTitleProperty, value); }
        }

        /// <summary>
        /// Histogram Title
        /// </summary>
        [Description("Histogram title")]
        [DefaultValue("Histogram PPO - Signal")]
        public string HistogramTitle
        {
            get { return (string)GetValue(HistogramTitleProperty); }
            set { SetValue(HistogramTitleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the long period count.
        /// </summary>
        [Description("Gets or sets the long period count.")]
        [DefaultValue(26)]
        public int LongPeriodCount
        {
            get { return (int)GetValue(LongPeriodCountProperty); }
            // Once the graphic objects exist, the property callback replaces values below 1 with 1
            // and recalculates; before that, a value is stored unchanged.
            set { SetValue(LongPeriodCountProperty, value); }
        }

        /// <summary>
        /// Gets or sets the short period count.
        /// </summary>
        [Description("Gets or sets the short period count.")]
        [DefaultValue(12)]
        public int ShortPeriodCount
        {
            get { return (int)GetValue(ShortPeriodCountProperty); }
            set { SetValue(ShortPeriodCountProperty, value); }
        }

        /// <summary>
        /// Gets or sets the period count for Signal.
        /// </summary>
        [Description("Gets or sets the period count for Signal.")]
        [DefaultValue(9)]
        public int SignalPeriodCount
        {
            get { return (int)GetValue(SignalPeriodCountProperty); }
            set { SetValue(SignalPeriodCountProperty, value); }
        }

        /// <summary>
        /// Gets or sets the width of the lines.
        /// </summary>
        [Description("Gets or sets the width of the lines.")]
        [DefaultValue(2.0)]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the PPO line color.
        /// </summary>
        [Description("Gets or sets the PPO line color.")]
        public Color PPOLineColor
        {
            get { return (Color)GetValue(PPOLineColorProperty); }
            set { SetValue(PPOLineColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Signal line color.
        /// </summary>
        [Description("Gets or sets the Signal line color.")]
        public Color SignalLineColor
        {
            get { return (Color)GetValue(SignalLineColorProperty); }
            set { SetValue(SignalLineColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the color for the Histogram.
        /// </summary>
        [Description("Gets or sets the color for the Histogram.")]
        public Color HistogramColor
        {
            get { return (Color)GetValue(HistogramColorProperty); }
            set { SetValue(HistogramColorProperty, value); }
        }

        /// <summary>
        /// Setting this runs a callback that pushes the flag to all four series and to SetHidden on
        /// both markers.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }
    }
}

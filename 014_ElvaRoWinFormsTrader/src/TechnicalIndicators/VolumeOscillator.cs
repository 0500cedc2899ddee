/*
 * Computes and draws a volume oscillator indicator in its own chart segment. The indicator has an
 * oscillator line, a signal line, a histogram built as vertical line segments, a zero line and two
 * value labels that show the latest values. AttachToChart builds all chart objects through
 * createObjectsImpl, and RemoveIndicator detaches and disposes them. CalculateValues chooses the
 * input (another indicator's output, an OHLC field, or the passed values), runs
 * TechnicalAnalysisRoutines.CalculateVolumeOscillator and records how many leading input points
 * each output lacks. SetValues then uses those counts and _offset to place each result on the X
 * axis. Property setters only store values until the series exist, then request a data or
 * appearance update.
 */
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Trader.Routines;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// Through IBarSeries_MACD it exposes the histogram's bar geometry, width and title so that
    /// shared histogram code can style it like a MACD histogram.
    /// </summary>
    public class VolumeOscillator : SegmentIndicator, IBarSeries_MACD
    {
        /// <summary>
        /// The period counts and the line width seed the matching fields below; all six constants
        /// also serve as the DefaultValue of their public properties.
        /// </summary>
        const int SHORT_PERIOD_COUNT = 12;
        const int LONG_PERIOD_COUNT = 26;
        const int SIGNAL_PERIOD_COUNT = 9;
        const double LINE_WIDTH = 2;
        const MovingAverageType MOVING_AVERAGE_TYPE = MovingAverageType.ExponentialMovingAverage;
        const MovingAverageType MOVING_AVERAGE_SIGNAL = MovingAverageType.ExponentialMovingAverage;

        /// <summary>
        /// Each first index counts the leading input points that have no output in that series: the
        /// input length minus the output length. SetValues uses it to pick X values, and
        /// GetBufferSize reports it per series.
        /// </summary>
        internal int _VOFirstIndex;
        internal int _signalFirstIndex;
        internal int _histogramFirstIndex;

        /// <summary>
        /// Filled by SetValues with the X of the first and last histogram bar and the bar count, so
        /// that GetCorrentWidth can derive the pixel spacing between bars.
        /// </summary>
        internal ElvaRo.WinForms.Trader.VerticalBarsStat _histogramVerticalBarsStat;
        /// <summary>
        /// Rebuilt on every SetValues call and handed out by GetVerticalBarsData: the histogram's X
        /// and Y values plus one line-collection reference per point.
        /// </summary>
        internal LineCollectionData _histogramOverSegmentInfo;
        AxisX _axisX;
        PointLineSeries _voLine;
        PointLineSeries _signalLine;
        LineCollection _histogramLines;
        internal ConstantLine _zeroLine;
        BarSeries _histogramBar;
        /// <summary>
        /// Value labels that are registered in the owner's indicator panes and show the last
        /// oscillator and signal values.
        /// </summary>
        internal ValueLabel _voTrackerMarker;
        internal ValueLabel _signalTrackerMarker;

        const string STR_VO = "VO";
        string _signalTitle = STR_SIGNAL;
        const string STR_SIGNAL = "Signal";
        string _histogramTitle = STR_HISTOGRAM_VO_MINUS_SIGNAL;
        const string STR_HISTOGRAM_VO_MINUS_SIGNAL = "Histogram VO - Signal";

        /// <summary>
        /// Short/long averaging method and signal averaging method; both are passed unchanged to
        /// the calculation routine.
        /// </summary>
        internal MovingAverageType _movingAverageType;
        internal MovingAverageType _movingAverageSignal;
        internal int _longPeriodCount = LONG_PERIOD_COUNT;
        internal int _shortPeriodCount = SHORT_PERIOD_COUNT;
        internal int _signalPeriodCount = SIGNAL_PERIOD_COUNT;
        internal double _lineWidth = LINE_WIDTH;
        internal Color _VOLineColor = Definitions.AppearanceSettings.IndicatorCyan;
        internal Color _signalLineColor = Definitions.AppearanceSettings.IndicatorSignalLight;
        internal Color _histogramColor = Definitions.AppearanceSettings.MacdHistogramPositiveWeak;
        /// <summary>
        /// Passed to the calculation routine to choose a percentage result over a plain volume
        /// difference.
        /// </summary>
        internal bool _calculateAsPercentage = true;
        internal bool _limitYToStackSegment = true;

        /// <summary>
        /// No chart objects exist yet, so each property setter below stores its value and skips the
        /// chart update because of its null checks.
        /// </summary>
        public VolumeOscillator()
            : base(null, null)
        {
            Title = "Volume Oscillator";
            SignalTitle = "Signal";
            HistogramTitle = "Histogram VO - Signal";
            VOLineColor = Definitions.AppearanceSettings.IndicatorCyan;
            SignalLineColor = Definitions.AppearanceSettings.IndicatorSignalLight;
            HistogramColor = Definitions.AppearanceSettings.MacdHistogramPositiveWeak;
        }

        /// <summary>
        /// _owner is read only after the base call. createObjectsImpl then builds every series
        /// against the owner's X axis and this indicator's segment Y axis.
        /// </summary>
        internal override void AttachToChart(TradingChart owner)
        {
            base.AttachToChart(owner);

            _axisX = _owner._xAxis;

            createObjectsImpl();
        }

        /// <summary>
        /// Creates every chart object of the indicator and adds it to the view or the owner's
        /// panes. _objectsConstructed is set only at the end, once all objects exist, which the
        /// property setters depend on through ApplyIfConstructed.
        /// </summary>
        private void createObjectsImpl()
        {
            // VO line.
            _voLine = new PointLineSeries(_view, _axisX, _segmentYAxis);
            // The Tag lets chart-level code map a series back to this indicator.
            _voLine.Tag = this; // User can find the owner's indicator object via Tag.
            _voLine.Title.Text = Title;
            _voLine.AllowUserInteraction = false;
            _view.PointLineSeries.Add(_voLine);

            // Signal line.
            _signalLine = new PointLineSeries(_view, _axisX, _segmentYAxis);
            _signalLine.Tag = this; // User can find the owner's indicator object via Tag.
            _signalLine.Title.Text = SignalTitle;
            _signalLine.AllowUserInteraction = false;
            _view.PointLineSeries.Add(_signalLine);

            _histogramLines = new LineCollection(_view, _axisX, _segmentYAxis);
            _histogramLines.Tag = this; // User can find the owner's indicator object via Tag.
            _histogramLines.Title.Text = Title;
            _histogramLines.AllowUserInteraction = false;
            // The histogram collection is flagged Behind so it does not cover the oscillator and
            // signal lines.
            _histogramLines.Behind = true;
            // Update style of a single line.
            _histogramLines.LineStyle.Color = _histogramColor;
            _view.LineCollections.Add(_histogramLines);

            // This bar series gets no points here or in SetValues; only its fill color and title
            // are set, through IBarSeries_MACD.SetTitle.
            _histogramBar = new BarSeries(_view, _axisX, _segmentYAxis);
            // Turn off default look for the point.
            _histogramBar.Fill.Style = RectFillStyle.Solid;
            _histogramBar.Fill.GradientFill = GradientFill.None;
            // Set fill color for the bars.
            _histogramBar.Fill.Color = _histogramColor;
            _histogramBar.AllowUserInteraction = false;

            _view.BarSeries.Add(_histogramBar);

            // The horizontal reference at Y = 0 is kept out of the legend box.
            _zeroLine = new ConstantLine(_view, _axisX, _segmentYAxis);
            _zeroLine.LineStyle.Width = 2;
            _zeroLine.LineStyle.Color = Definitions.AppearanceSettings.MacdBaseLineColor;
            _zeroLine.AllowUserInteraction = false;
            _zeroLine.Value = 0;
            _zeroLine.ShowInLegendBox = false;
            _zeroLine.Title.Text = Definitions.GridlineTitle;
            _view.ConstantLines.Add(_zeroLine);

            _segmentYAxis.Title.Text = Title;
            _segmentYAxis.AutoFormatLabels = false;
            // This handler is unsubscribed again in RemoveIndicator before the axis's series are
            // removed.
            _segmentYAxis.RangeChanged += _axisY_RangeChanged;

            ChartRoutines.UpdateLineAndPointStyle(_voLine, LineWidth, VOLineColor);
            ChartRoutines.UpdateLineAndPointStyle(_signalLine, LineWidth, SignalLineColor);

            // A chained assignment gives all four series the same clipping setting.
            _histogramLines.LimitYToStackSegment =
                _zeroLine.LimitYToStackSegment =
                    _signalLine.LimitYToStackSegment =
                        _voLine.LimitYToStackSegment = LimitYToStackSegment;

            // Each label takes its line's color and follows the same clipping setting as the
            // series.
            _voTrackerMarker = new ValueLabel(_owner, _axisX, _segmentYAxis);
            _voTrackerMarker.SetValueLabelColor(VOLineColor);
            _voTrackerMarker.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_voTrackerMarker);

            _signalTrackerMarker = new ValueLabel(_owner, _axisX, _segmentYAxis);
            _signalTrackerMarker.SetValueLabelColor(SignalLineColor);
            _signalTrackerMarker.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_signalTrackerMarker);

            _objectsConstructed = true;
        }

        /// <summary>
        /// Unsubscribes first, then removes each series from the view before disposing it, and
        /// disposes the value labels. Base cleanup runs last, after this indicator's own objects
        /// are gone.
        /// </summary>
        internal override void RemoveIndicator()
        {
            _segmentYAxis.RangeChanged -= _axisY_RangeChanged;

            _view.PointLineSeries.Remove(_voLine);
            _voLine.Dispose();

            _view.PointLineSeries.Remove(_signalLine);
            _signalLine.Dispose();

            _view.LineCollections.Remove(_histogramLines);
            _histogramLines.Dispose();

            _view.BarSeries.Remove(_histogramBar);
            _histogramBar.Dispose();

            _view.ConstantLines.Remove(_zeroLine);
            _zeroLine.Dispose();

            _voTrackerMarker.Dispose();
            _signalTrackerMarker.Dispose();

            base.RemoveIndicator();
        }

        /// <summary>
        /// Recomputes the Y-axis label format whenever the range changes. If the format differs,
        /// the current rendering pass is cancelled and the new format is applied; if it already
        /// matches, nothing is touched and rendering proceeds.
        /// </summary>
        private void _axisY_RangeChanged(object sender, RangeChangedEventArgs e)
        {
            string newLabelFormat = ChartRoutines.GetABCSuffix(e.Axis);
            if (e.Axis.GetLabelsFormat() != newLabelFormat)
            {
                e.CancelRendering = true;
                e.Axis.LabelsNumberFormat = newLabelFormat;
            }
        }

        /// <summary>
        /// Computes the three output arrays and the first-index fields. The input priority is a
        /// source indicator, then a source OHLC field, then yValues. originalIndLength is always
        /// taken from yValues, even when another input replaces it.
        /// </summary>
        internal void CalculateValues(double[] yValues,
            out double[] VOValues, out double[] signalValues, out double[] histogramValues)
        {
            double[] actualData = yValues;
            int originalIndLength = actualData.Length;

            // Reset for each calculation. Only a source indicator sets a nonzero offset, which
            // then shifts every X lookup in SetValues.
            _offset = 0;

            if (_sourceIndicator != null)
            {
                double[][] sourceIndLineValues = _sourceIndicator.GetIndicatorValues();
                if ((_sourceIndex < 0) || (_sourceIndex + 1 > sourceIndLineValues.Length))
                    _sourceIndex = 0;
                actualData = sourceIndLineValues[_sourceIndex];
                // Inheriting the source's offset keeps this indicator's points aligned with the
                // bars the source's values belong to.
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField != null)
            {
                OhlcData[] existingData = _owner.GetCurrentData();
                switch (_sourceField)
                {
                    case OhlcField.Open:
                        actualData = OhlcDataRoutines.GetOpenValuesFromOhlcData(existingData);
                        break;

                    case OhlcField.High:
                        actualData = OhlcDataRoutines.GetHighValuesFromOhlcData(existingData);
                        break;

                    case OhlcField.Low:
                        actualData = OhlcDataRoutines.GetLowValuesFromOhlcData(existingData);
                        break;

                    case OhlcField.Close:
                        actualData = OhlcDataRoutines.GetCloseValuesFromOhlcData(existingData);
                        break;

                    case OhlcField.Volume:
                        actualData = OhlcDataRoutines.GetVolumeValuesFromOhlcData(existingData);
                        break;

                    case OhlcField.OpenInterest:
                        actualData = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(existingData);
                        break;

                    // An unlisted field keeps the passed yValues as input.
                    default:
                        break;
                }
            }

            VOValues = null;
            signalValues = null;
            histogramValues = null;

            if (TechnicalAnalysisRoutines.CalculateVolumeOscillator(actualData, ShortPeriodCount, LongPeriodCount, SignalPeriodCount,
                                                              CalculateAsPercentage, MovingAverageType, MovingAverageSignal,
                                                              out VOValues, out signalValues, out histogramValues))
            {
                // Example: 100 input values and 75 oscillator values give _VOFirstIndex = 25. A
                // shorter signal of 67 values gives 33.
                _VOFirstIndex = originalIndLength - VOValues.Length;
                _signalFirstIndex = originalIndLength - signalValues.Length;
                _histogramFirstIndex = originalIndLength - histogramValues.Length;
            }
            else
            {
                // When the routine reports failure, all first indices fall back to 0.
                _VOFirstIndex = 0;
                _signalFirstIndex = 0;
                _histogramFirstIndex = 0;
            }
        }

        /// <summary>
        /// Rebuilds all three series from the calculated arrays. Any null array leaves the series
        /// empty. Afterwards it notifies every indicator on the chart and refits the segment's Y
        /// axis.
        /// </summary>
        internal void SetValues(double[] xValues,
            double[] VOValues, double[] signalValues, double[] histogramValues,
            float lineWidth)
        {
            #region clean up

            _voLine.Clear();

            _signalLine.Clear();

            // The histogram is emptied by assigning a zero-length segment array, because it is a
            // line collection rather than a point series.
            _histogramLines.Lines = new SegmentLine[0];

            #endregion

            if ((xValues != null) && (VOValues != null) && (signalValues != null) && (histogramValues != null))
            {
                #region fill in line values (including offset)

                // Oscillator point i uses xValues[i + _VOFirstIndex + _offset]. For example, with
                // first index 25 and offset 0, point 0 sits at xValues[25]. xValues must therefore
                // reach at least VOValues.Length + _VOFirstIndex + _offset items.
                double[] xVOValues = new double[VOValues.Length];
                for (int index = 0; index < VOValues.Length; ++index)
                    xVOValues[index] = xValues[index + _VOFirstIndex + _offset];
                _voLine.AddPoints(xVOValues, VOValues, false);

                int signalLength = signalValues.Length;
                double[] xSignalValues = new double[signalLength];
                // The signal and histogram are right-aligned to the oscillator's X values. With 75
                // oscillator and 67 signal values, the copy skips 8 and takes xVOValues[8..74], so
                // all three series end at the same X.
                int signalMissingValues = VOValues.Length - signalLength;
                System.Array.Copy(xVOValues, signalMissingValues, xSignalValues, 0, signalLength);
                _signalLine.AddPoints(xSignalValues, signalValues, false);

                int histogramLength = histogramValues.Length;
                double[] xHistogramValues = new double[histogramLength];
                int histogramMissingValues = VOValues.Length - histogramLength;
                System.Array.Copy(xVOValues, histogramMissingValues, xHistogramValues, 0, histogramLength);

                // GetCorrentWidth reads these values later to turn the bar span into pixel
                // spacing.
                _histogramVerticalBarsStat.FirstX = xHistogramValues[0]; // Left edge of first bar.
                _histogramVerticalBarsStat.LastX = xHistogramValues[histogramLength - 1]; // Right edge of last line (including cap style).
                _histogramVerticalBarsStat.Count = histogramLength;

                LineCollection histogramLine = _histogramLines;

                #region prepare _histogramOverPriceInfo

                // Every point's entry refers to the same histogram collection.
                _histogramOverSegmentInfo = new LineCollectionData();
                _histogramOverSegmentInfo.xValues = xHistogramValues;
                _histogramOverSegmentInfo.yValues = histogramValues;
                _histogramOverSegmentInfo.lineCollections = new LineCollection[histogramLength];

                #endregion

                System.Collections.Generic.List<PointDouble2D> histogramValueArray = new System.Collections.Generic.List<PointDouble2D>();

                for (int valueNo = 0; valueNo < histogramLength; valueNo++)
                {
                    double histogramValue = histogramValues[valueNo];

                    PointDouble2D p = new PointDouble2D(xHistogramValues[valueNo], histogramValue);
                    histogramValueArray.Add(p);

                    _histogramOverSegmentInfo.lineCollections[valueNo] = histogramLine;
                }
                // Each histogram point becomes a vertical segment from the baseline 0 to its
                // value, and the line width comes from the caller rather than from LineWidth.
                histogramLine.Lines = ChartRoutines.MakeLineCollectionVerticalBars(0, histogramValueArray);
                histogramLine.LineStyle.Width = lineWidth;

                // Both labels show the last value of their series.
                _voTrackerMarker.SetValueLabelPositionAndText(VOValues[VOValues.Length - 1]);
                _signalTrackerMarker.SetValueLabelPositionAndText(signalValues[signalValues.Length - 1]);

                #endregion
            }
            else
            {
                // Without data, both labels receive double.MaxValue instead of a last value.
                _voTrackerMarker.SetValueLabelPositionAndText(double.MaxValue);
                _signalTrackerMarker.SetValueLabelPositionAndText(double.MaxValue);
            }
            // After the appearance update, every indicator on the chart, including this one, is
            // told that this indicator changed, so that indicators using it as a source can react.
            Update(IndicatorUpdateFlags.Appearance);

            // Update histogram previous bar styles.
            foreach (Indicator indicator in _owner.Indicators)
                indicator.OnSourceUpdated(this);

            // Apply autoscale to stack that contains this.
            bool resultIgnored = false;
            // The Fit result is not used; the call is made only for its rescaling of the segment.
            _segmentYAxis.Fit(0, out resultIgnored, false, false);
        }

        /// <summary>
        /// Both value labels take the same label type.
        /// </summary>
        internal override void ApplyValueLabelStyle(ValueLabelType pointMarkerType)
        {
            _voTrackerMarker.SetValueLabelType(pointMarkerType);
            _signalTrackerMarker.SetValueLabelType(pointMarkerType);
        }

        // IPriceAreaIndicator.

        void IBarSeries_MACD.SetLineWidth(float width)
        {
            // The width is rounded up to a whole number, so 2.3 becomes 3.
            float w = (float)Math.Ceiling(width);
            _histogramLines.LineStyle.Width = w; // Floats do not draw correctly.
        }

        float IBarSeries_MACD.GetCorrentWidth()
        {
            // Pixel span from the first to the last bar divided by the number of gaps, clamped to
            // 1..10. Example: coordinates 100 and 500 with 81 bars give 400 / 80 = 5. With 41 bars
            // the result is 10, which is the cap.
            float curr = (float)(_axisX.ValueToCoord(_histogramVerticalBarsStat.LastX, true) -
                _axisX.ValueToCoord(_histogramVerticalBarsStat.FirstX, true)) / (_histogramVerticalBarsStat.Count - 1);
            if (curr > 10f)
                curr = 10f;
            else if (curr < 1f)
                curr = 1f;
            return curr;
        }

        /// <summary>
        /// Applies to the bar series only; the line-collection histogram keeps HistogramColor.
        /// </summary>
        void IBarSeries_MACD.SetTitle(Color color, string title)
        {
            _histogramBar.Fill.Color = color;
            _histogramBar.Title.Text = title;
        }

        /// <summary>
        /// This indicator always reports its histogram as active.
        /// </summary>
        bool IBarSeries_MACD.IsActive()
        {
            return true;
        }

        LineCollectionData IBarSeries_MACD.GetVerticalBarsData()
        {
            return _histogramOverSegmentInfo;
        }

        public override double[][] GetIndicatorValues()
        {
            // The histogram's values are read back from each segment's end Y (BY). The returned
            // order is oscillator, signal, histogram, and a dependent indicator selects one of
            // them by its source index.
            double[] yValues = new double[_histogramLines.Lines.Length];
            for (int index = 0; index < _histogramLines.Lines.Length; index++)
                yValues[index] = _histogramLines.Lines[index].BY;
            return new double[][] { _voLine.GetYValues(), _signalLine.GetYValues(), yValues };
        }

        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            // Reports the leading-gap count of the given series from the last calculation; any
            // other series, or null, gives 0.
            return (series == _histogramLines) ? _histogramFirstIndex :
                (series == _signalLine) ? _signalFirstIndex :
                (series == _voLine) ? _VOFirstIndex : 0;
        }

        internal override string GetCursorTitle(SeriesBaseXY activeSeries)
        {
            // The oscillator line and any unmatched series both fall back to the main Title.
            return (activeSeries == _histogramLines) ? HistogramTitle :
                (activeSeries == _signalLine) ? SignalTitle :
                (activeSeries == _voLine) ? Title : Title;
        }

        #region Public properties

        [Description("Signal line title")]
        [DefaultValue(STR_SIGNAL)]
        public string SignalTitle
        {
            get { return _signalTitle; }
            // Stores the title and pushes it to the signal line only once all series exist. Before
            // attachment, createObjectsImpl applies the stored value instead.
            set
            {
                _signalTitle = value;
                if (_voLine != null && _signalLine != null && _zeroLine != null && _histogramLines != null)
                {
                    _signalLine.Title.Text = value;
                    Update(IndicatorUpdateFlags.Appearance);
                }
            }
        }

        [Description("Histogram title")]
        [DefaultValue(STR_HISTOGRAM_VO_MINUS_SIGNAL)]
        public string HistogramTitle
        {
            get { return _histogramTitle; }
            // Renames the line-collection histogram, not the bar series.
            set
            {
                _histogramTitle = value;
                if (_voLine != null && _signalLine != null && _zeroLine != null && _histogramLines != null)
                {
                    _histogramLines.Title.Text = value;
                    Update(IndicatorUpdateFlags.Appearance);
                }
            }
        }

        [Description("Gets or sets the long period count.")]
        [DefaultValue(LONG_PERIOD_COUNT)]
        public int LongPeriodCount
        {
            get { return _longPeriodCount; }
            // Values below 1 are clamped to 1; for example, 0 or -5 become 1. Once the series
            // exist, a data update is requested because the calculated values change.
            set
            {
                if (value < 1) value = 1;
                _longPeriodCount = value;
                if (_voLine != null && _signalLine != null && _zeroLine != null && _histogramLines != null)
                    Update(IndicatorUpdateFlags.Data);
            }
        }

        [Description("Gets or sets the short period count.")]
        [DefaultValue(SHORT_PERIOD_COUNT)]
        public int ShortPeriodCount
        {
            get { return _shortPeriodCount; }
            // Same clamp to a minimum of 1 and the same data update as LongPeriodCount. No rule
            // here orders the short period against the long period.
            set
            {
                if (value < 1) value = 1;
                _shortPeriodCount = value;
                if (_voLine != null && _signalLine != null && _zeroLine != null && _histogramLines != null)
                    Update(IndicatorUpdateFlags.Data);
            }
        }

        [Description("Gets or sets the period count for Signal.")]
        [DefaultValue(SIGNAL_PERIOD_COUNT)]
        public int SignalPeriodCount
        {
            get { return _signalPeriodCount; }
            // Clamped to a minimum of 1; it sets the averaging length that builds the signal line
            // from the oscillator values.
            set
            {
                if (value < 1) value = 1;
                _signalPeriodCount = value;
                if (_voLine != null && _signalLine != null && _zeroLine != null && _histogramLines != null)
                    Update(IndicatorUpdateFlags.Data);
            }
        }

        [Description("Gets or sets which moving average is used to calculate the short and long averages.")]
        [DefaultValue(MOVING_AVERAGE_TYPE)]
        public MovingAverageType MovingAverageType
        {
            get { return _movingAverageType; }
            // A change here alters the calculated values, so a data update is requested rather
            // than an appearance update.
            set
            {
                _movingAverageType = value;
                if (_voLine != null && _signalLine != null && _zeroLine != null && _histogramLines != null)
                    Update(IndicatorUpdateFlags.Data);
            }
        }

        [Description("Gets or sets which moving average is used to calculate the signal line.")]
        [DefaultValue(MOVING_AVERAGE_SIGNAL)]
        public MovingAverageType MovingAverageSignal
        {
            get { return _movingAverageSignal; }
            // Affects only how the signal line is averaged, but it still requests a full data
            // update.
            set
            {
                _movingAverageSignal = value;
                if (_voLine != null && _signalLine != null && _zeroLine != null && _histogramLines != null)
                    Update(IndicatorUpdateFlags.Data);
            }
        }

        [Description("Gets or sets the width of the lines.")]
        [DefaultValue(LINE_WIDTH)]
        public double LineWidth
        {
            get { return _lineWidth; }
            // Applies to the oscillator and signal lines only; the histogram width comes from
            // SetValues or IBarSeries_MACD.SetLineWidth.
            set
            {
                _lineWidth = value;
                if (_voLine != null && _signalLine != null && _zeroLine != null && _histogramLines != null)
                {
                    this.ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_voLine, _lineWidth, _VOLineColor);
                        ChartRoutines.UpdateLineAndPointStyle(_signalLine, _lineWidth, _signalLineColor);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        [Description("Gets or sets the Volume Oscillator line color.")]
        public Color VOLineColor
        {
            get { return _VOLineColor; }
            // Also recolors the oscillator's value label so that it matches the line.
            set
            {
                _VOLineColor = value;
                if (_voLine != null && _signalLine != null && _zeroLine != null && _histogramLines != null)
                {
                    this.ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_voLine, _lineWidth, _VOLineColor);
                        _voTrackerMarker.SetValueLabelColor(_VOLineColor);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        [Description("Gets or sets the Signal line color.")]
        public Color SignalLineColor
        {
            get { return _signalLineColor; }
            // Also recolors the signal's value label so that it matches the line.
            set
            {
                _signalLineColor = value;
                if (_voLine != null && _signalLine != null && _zeroLine != null && _histogramLines != null)
                {
                    this.ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_signalLine, _lineWidth, _signalLineColor);
                        _signalTrackerMarker.SetValueLabelColor(_signalLineColor);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        [Description("Gets or sets the color for the Histogram.")]
        public Color HistogramColor
        {
            get { return _histogramColor; }
            // Recolors the line-collection histogram only; the bar series color is set through
            // SetTitle.
            set
            {
                _histogramColor = value;
                if (_voLine != null && _signalLine != null && _zeroLine != null && _histogramLines != null)
                {
                    this.ApplyIfConstructed(() =>
                    {
                        _histogramLines.LineStyle.Color = _histogramColor;
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        [Description("When enabled, the difference between the short and long moving averages is calculated as a percentage and not as an actual volume difference.")]
        [DefaultValue(true)]
        public bool CalculateAsPercentage
        {
            get { return _calculateAsPercentage; }
            // Switching between a percentage and a plain difference changes the values, so a data
            // update is requested once the objects are constructed.
            set
            {
                _calculateAsPercentage = value;
                if (_voLine != null && _signalLine != null && _zeroLine != null && _histogramLines != null)
                    this.ApplyIfConstructed(() => { Update(IndicatorUpdateFlags.Data); });
            }
        }

        /// <summary>
        /// Indicator is clipped outside the segment it belongs to.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return _limitYToStackSegment; }
            // Applies the same clipping to all four series and to both value labels, then redraws.
            set
            {
                _limitYToStackSegment = value;
                if (_voLine != null && _signalLine != null && _zeroLine != null && _histogramLines != null)
                {
                    this.ApplyIfConstructed(() =>
                    {
                        _histogramLines.LimitYToStackSegment =
                            _zeroLine.LimitYToStackSegment =
                                _signalLine.LimitYToStackSegment =
                                    _voLine.LimitYToStackSegment = _limitYToStackSegment;

                        _voTrackerMarker.SetVisibilityOfYOutofBoundsValue(_limitYToStackSegment);
                        _signalTrackerMarker.SetVisibilityOfYOutofBoundsValue(_limitYToStackSegment);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
        #endregion

    }
}

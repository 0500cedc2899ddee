/*
 * Computes MACD, signal and histogram arrays and draws them in the indicator's own Y segment. The
 * input is the caller's X array, one column of the chart's OHLC data, or another indicator's
 * output. AttachToChart must run first: it calls ConstructById, which creates two point-line
 * series, four histogram line collections, a bar series, a zero line and two value labels.
 * UpdateData then fills the three arrays and the per-series offsets. UpdateAppearance maps each
 * array onto the right end of the X values, sorts the histogram bars into the four collections by
 * sign and direction, and notifies every indicator on the chart. Property setters store their
 * values and request a data or appearance update only once the drawn objects exist.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// Moving average convergence divergence (MACD) trading indicator with added first derivative as bar series.
    /// <para></para>
    /// See for example: https://en.wikipedia.org/wiki/MACD
    /// </summary>
    public class MovingAverageConvergenceDivergenceCustom : SegmentIndicator, IBarSeries_MACD
    {
        #region Private fields

        /// <summary>
        /// Signal period count
        /// </summary>
        private const int _DefaultSignalPeriodCount = 9;

        /// <summary>
        /// Short period count in result
        /// </summary>
        private const int _DefaultShortPeriodCount = 12;

        /// <summary>
        /// Long period count in result
        /// </summary>
        private const int _DefaultLongPeriodCount = 26;

        /// <summary>
        /// Default line width
        /// </summary>
        private const double _DefaultLineWidth = 2;

        /// <summary>
        /// Default base line width
        /// </summary>
        private const double _DefaultBaseLineWidth = 1;

        /// <summary>
        /// Default moving average type for short calculations.
        /// </summary>
        private const MovingAverageType _DefaultMovingAverageShort = MovingAverageType.ExponentialMovingAverage;
        
        /// <summary>
        /// Default moving average type for long calculations.
        /// </summary>
        private const MovingAverageType _DefaultMovingAverageLong = MovingAverageType.ExponentialMovingAverage;
        
        /// <summary>
        /// Default moving average type for signal calculations.
        /// </summary>
        private const MovingAverageType _DefaultMovingAverageSignal = MovingAverageType.ExponentialMovingAverage;

        /// <summary>
        /// Value offset in all series. This is for <see cref="Indicator.SetValuesFromIndicator"/>
        /// </summary>
        internal int _offsetMacd;
        
        /// <summary>
        /// Value offset in all series. This is for <see cref="Indicator.SetValuesFromIndicator"/>
        /// </summary>
        internal int _offsetSignal;
        
        /// <summary>
        /// Value offset in all series. This is for <see cref="Indicator.SetValuesFromIndicator"/>
        /// </summary>
        internal int _offsetHistogram;

        #endregion
        /// <summary>
        /// Histogram values of indicator.
        /// </summary>
        internal double[] _rightMostValues;

        #region Private LCpro controls

        /// <summary>
        /// Series which display first derivative as bar series (histogram). Contains four lines.
        /// </summary>
        internal VerticalBarsStat _histogramBarsStats;
        /// <summary>
        /// Replaced with a new object by every UpdateAppearance call that has data. It holds the
        /// histogram X and Y arrays and, for each bar, the collection that bar was drawn in.
        /// GetVerticalBarsData hands it out, and it is null until the first such call.
        /// </summary>
        internal LineCollectionData _histogramBarsData;

        /// <summary>
        /// X-axis controls in the Chart control.
        /// </summary>
        private AxisX _axisX;

        /// <summary>
        /// Moving Average Convergence Divergences (MACD) series  in the Chart control.
        /// </summary>
        private PointLineSeries _pointLineSeriesMACD;

        /// <summary>
        /// Signal line series in the Chart control.
        /// </summary>
        private PointLineSeries _pointLineSeriesSignal;

        /// <summary>
        /// Constant line represents the zero level in the Chart.
        /// </summary>
        private ConstantLine _constantLine;

        /// <summary>
        /// Series has all positive strong lines in the Chart control.
        /// </summary>
        private LineCollection _lineCollectionPositiveStrong;

        /// <summary>
        /// Series has all positive weak lines in the Chart control.
        /// </summary>
        private LineCollection _lineCollectionPositiveWeak;

        /// <summary>
        /// Series has all negative weak lines in the Chart control.
        /// </summary>
        private LineCollection _lineCollectionNegativeWeak;

        /// <summary>
        /// Series has all negative strong lines in the Chart control.
        /// </summary>
        private LineCollection _lineCollectionNegativeStrong;

        /// <summary>
        /// This bar series never receives points in this class. Only its fill style is set here;
        /// its fill color and title are set through IBarSeries_MACD.SetTitle.
        /// </summary>
        private BarSeries _barSeries;

        /// <summary>
        /// <see cref="ValueLabel"/> for MacD part
        /// </summary>
        internal ValueLabel valueLabelMacd;

        /// <summary>
        /// <see cref="ValueLabel"/> for SigD part
        /// </summary>
        internal ValueLabel valueLabelSignal;

        #endregion

        /// <summary>
        /// Default indicator title
        /// </summary>
        private const string _DefaultTitle = "MACD Custom";

        /// <summary>
        /// Default MACD line title
        /// </summary>
        private const string _DefaultMacdTitle = "MACD";

        /// <summary>
        /// Default signal line title
        /// </summary>
        private const string _DefaultSignalTitle = "Signal";

        /// <summary>
        /// Default histogram title
        /// </summary>
        private const string _DefaultHistogramTitle = "Histogram Signal - MACD";

        /// <summary>
        /// Averaging types for the short, long and signal averages. They reach
        /// TechnicalAnalysisRoutines.CalculateMACD through the MovingAverageShort,
        /// MovingAverageLong and MovingAverageSignal properties inside UpdateData.
        /// </summary>
        internal MovingAverageType _movingAverageShort;
        internal MovingAverageType _movingAverageLong;
        internal MovingAverageType _movingAverageSignal;

        /// <summary>
        /// Default line title
        /// </summary>
        internal string _MacdTitle = "MACD";

        /// <summary>
        /// Default line title
        /// </summary>
        internal string _SignalTitle = "Signal";

        /// <summary>
        /// Default line title
        /// </summary>
        internal string _HistogramTitle = "Histogram Signal - MACD";

        /// <summary>
        /// Period counts for the long, short and signal averages. The property setters raise any
        /// value below 1 to 1, but these fields themselves carry no check.
        /// </summary>
        internal int _longPeriodCount = _DefaultLongPeriodCount;
        internal int _shortPeriodCount = _DefaultShortPeriodCount;
        internal int _signalPeriodCount = _DefaultSignalPeriodCount;
        /// <summary>
        /// Width of the MACD and signal lines only. Histogram bar widths come from the
        /// histogramBarWidth argument of UpdateAppearance or from IBarSeries_MACD.SetLineWidth.
        /// </summary>
        internal double _lineWidth = _DefaultLineWidth;
        /// <summary>
        /// Colors are stored here so they can be set before any chart object exists. ConstructById
        /// applies them when it creates the series, and the property setters reapply them
        /// afterwards.
        /// </summary>
        internal Color _macdLineColor = Definitions.AppearanceSettings.IndicatorCyan;
        internal Color _signalLineColor = Definitions.AppearanceSettings.IndicatorSignalLight;
        internal Color _baseLineColor = Definitions.AppearanceSettings.MacdBaseLineColor;
        internal Color _histogramPositiveStrongColor = Definitions.AppearanceSettings.MacdHistogramPositiveStrong;
        internal Color _histogramPositiveWeakColor = Definitions.AppearanceSettings.MacdHistogramPositiveWeak;
        internal Color _histogramNegativeStrongColor = Definitions.AppearanceSettings.MacdHistogramNegativeStrong;
        internal Color _histogramNegativeWeakColor = Definitions.AppearanceSettings.MacdHistogramNegativeWeak;
        /// <summary>
        /// Backing value of LimitYToStackSegment. It is applied to both point-line series, the zero
        /// line, the four histogram collections, and the out-of-bounds visibility of both value
        /// labels.
        /// </summary>
        internal bool _limitY = true;

        #region Constructor

        public MovingAverageConvergenceDivergenceCustom()
            : base(null, null)
        {
            // These assignments go through the property setters, but no chart object exists yet.
            // Each setter's null check therefore fails, so it only stores its value and requests
            // no update. ConstructById applies the stored values later.
            this.Title = "MACD Custom";
            this.MacdTitle = "MACD";
            this.SignalTitle = "Signal";
            this.HistogramTitle = "Histogram Signal - MACD";
            this.BaseLineColor = Definitions.AppearanceSettings.MacdBaseLineColor;

            this.MacdLineColor = Definitions.AppearanceSettings.IndicatorCyan;
            this.SignalLineColor = Definitions.AppearanceSettings.IndicatorSignalLight;
            this.HistogramPositiveStrongColor = Definitions.AppearanceSettings.MacdHistogramPositiveStrong;
            this.HistogramPositiveWeakColor = Definitions.AppearanceSettings.MacdHistogramPositiveWeak;
            this.HistogramNegativeStrongColor = Definitions.AppearanceSettings.MacdHistogramNegativeStrong;
            this.HistogramNegativeWeakColor = Definitions.AppearanceSettings.MacdHistogramNegativeWeak;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Constructs the indicator.
        /// </summary>
        /// <param name="owner"></param>
        internal override void AttachToChart(TradingChart owner)
        {
            // The base attach runs first, before _owner is read on the next line and before
            // ConstructById uses _view and _segmentYAxis.
            base.AttachToChart(owner);

            // The chart's shared X axis is kept so that every series created in ConstructById, and
            // the pixel math in GetCorrentWidth, use the same X mapping.
            _axisX = _owner._xAxis;
            // All drawn objects are created here, once per attach. The later updates only refill
            // or restyle them.
            ConstructById();
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Creates every object this indicator draws, each bound to the shared X axis and the
        /// indicator's own Y axis, and registers each with the view or the owner. Colors, widths
        /// and clipping are applied from the stored property values after creation.
        /// _objectsConstructed is set only at the end.
        /// </summary>
        private void ConstructById()
        {
            // Define moving average line appearance
            this._pointLineSeriesMACD = new PointLineSeries(this._view, this._axisX, _segmentYAxis);
            // Tag links the series back to this indicator. Highlighting and user interaction are
            // switched off for each drawn object created below.
            this._pointLineSeriesMACD.Tag = this;
            this._pointLineSeriesMACD.Title.Text = MacdTitle;
            this._pointLineSeriesMACD.Highlight = Highlight.None;
            this._pointLineSeriesMACD.AllowUserInteraction = false;
            // Added to the view's point-line series list; RemoveIndicator takes it out of the same
            // list before disposing it.
            this._view.PointLineSeries.Add(this._pointLineSeriesMACD);

            // Define signal line appearance
            this._pointLineSeriesSignal = new PointLineSeries(this._view, this._axisX, _segmentYAxis);
            this._pointLineSeriesSignal.Tag = this;
            this._pointLineSeriesSignal.Title.Text = SignalTitle;
            this._pointLineSeriesSignal.Highlight = Highlight.None;
            this._pointLineSeriesSignal.AllowUserInteraction = false;
            this._view.PointLineSeries.Add(this._pointLineSeriesSignal);

            // Collection of positive lines that are ascending.
            this._lineCollectionPositiveStrong = new LineCollection(this._view, this._axisX, _segmentYAxis);
            this._lineCollectionPositiveStrong.Tag = this;
            // The four histogram collections take the indicator Title, not HistogramTitle.
            // GetCursorTitle maps all four of them to HistogramTitle.
            this._lineCollectionPositiveStrong.Title.Text = Title;
            this._lineCollectionPositiveStrong.Highlight = Highlight.None;
            // Behind is set on each of the four histogram collections, which share the segment
            // with the MACD and signal lines.
            this._lineCollectionPositiveStrong.Behind = true;
            this._lineCollectionPositiveStrong.AllowUserInteraction = false;
            this._view.LineCollections.Add(this._lineCollectionPositiveStrong);

            // Collection of positive lines that are not ascending.
            this._lineCollectionPositiveWeak = new LineCollection(this._view, this._axisX, _segmentYAxis);
            this._lineCollectionPositiveWeak.Tag = this;
            this._lineCollectionPositiveWeak.Title.Text = Title;
            this._lineCollectionPositiveWeak.Highlight = Highlight.None;
            this._lineCollectionPositiveWeak.Behind = true;
            this._lineCollectionPositiveWeak.AllowUserInteraction = false;
            this._view.LineCollections.Add(this._lineCollectionPositiveWeak);
            // Collection of negative lines that are descending.
            this._lineCollectionNegativeStrong = new LineCollection(this._view, this._axisX, _segmentYAxis);
            this._lineCollectionNegativeStrong.Tag = this;
            this._lineCollectionNegativeStrong.Title.Text = Title;
            this._lineCollectionNegativeStrong.Highlight = Highlight.None;
            this._lineCollectionNegativeStrong.Behind = true;
            this._lineCollectionNegativeStrong.AllowUserInteraction = false;
            this._view.LineCollections.Add(this._lineCollectionNegativeStrong);
            // Collection of negative lines that are not descending.
            this._lineCollectionNegativeWeak = new LineCollection(this._view, this._axisX, _segmentYAxis);
            this._lineCollectionNegativeWeak.Tag = this;
            this._lineCollectionNegativeWeak.Title.Text = Title;
            this._lineCollectionNegativeWeak.Highlight = Highlight.None;
            this._lineCollectionNegativeWeak.Behind = true;
            this._lineCollectionNegativeWeak.AllowUserInteraction = false;
            this._view.LineCollections.Add(this._lineCollectionNegativeWeak);

            // Gets a solid, color-only fill but never any points here. Its color and title come
            // from IBarSeries_MACD.SetTitle.
            this._barSeries = new BarSeries(this._view, this._axisX, _segmentYAxis);
            this._barSeries.Fill.Style = RectFillStyle.ColorOnly;
            this._barSeries.Fill.GradientFill = GradientFill.Solid;
            this._barSeries.AllowUserInteraction = false;
            this._view.BarSeries.Add(_barSeries);

            // Zero-level line
            this._constantLine = new ConstantLine(this._view, this._axisX, _segmentYAxis);
            this._constantLine.LineStyle.Width = 1;
            this._constantLine.LineStyle.Color = this.BaseLineColor;
            this._constantLine.AllowUserInteraction = false;
            this._constantLine.Value = 0;
            this._constantLine.ShowInLegendBox = false;
            this._constantLine.Title.Text = "Zero";
            this._view.ConstantLines.Add(this._constantLine);

            // Constant line Y axis
            this._segmentYAxis.Title.Text = Title;

            // Set moving average line appearance
            ChartRoutines.UpdateLineAndPointStyle(this._pointLineSeriesMACD, LineWidth, MacdLineColor);
            ChartRoutines.UpdateLineAndPointStyle(this._pointLineSeriesSignal, LineWidth, SignalLineColor);

            // Set histogram lines  appearance
            this._lineCollectionPositiveStrong.LineStyle.Color = HistogramPositiveStrongColor;
            this._lineCollectionPositiveWeak.LineStyle.Color = HistogramPositiveWeakColor;
            this._lineCollectionNegativeWeak.LineStyle.Color = HistogramNegativeWeakColor;
            this._lineCollectionNegativeStrong.LineStyle.Color = HistogramNegativeStrongColor;

            // Set segment relatedness.
            this._pointLineSeriesMACD.LimitYToStackSegment = this._pointLineSeriesSignal.LimitYToStackSegment = this._constantLine.LimitYToStackSegment = this.LimitYToStackSegment;
            this._lineCollectionPositiveStrong.LimitYToStackSegment = this._lineCollectionPositiveWeak.LimitYToStackSegment = this.LimitYToStackSegment;
            this._lineCollectionNegativeStrong.LimitYToStackSegment = this._lineCollectionNegativeWeak.LimitYToStackSegment  = this.LimitYToStackSegment;

            // Create the value indicator.
            valueLabelMacd = new ValueLabel(_owner, _axisX, _segmentYAxis);
            valueLabelMacd.SetValueLabelColor(MacdLineColor);
            valueLabelMacd.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);    
            // Registered in the owner's indicator panes list, next to the series registered with
            // the view.
            _owner._indicatorPanes.Add(valueLabelMacd);
            
            valueLabelSignal = new ValueLabel(_owner, _axisX, _segmentYAxis);
            valueLabelSignal.SetValueLabelColor(SignalLineColor);
            valueLabelSignal.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(valueLabelSignal);
            
            // Set only after every object above exists. The property setters separately check all
            // seven drawn objects for null before updating.
            this._objectsConstructed = true;
        }

        /// <summary>
        /// Destructs the indicator.
        /// </summary>
        internal override void RemoveIndicator()
        {
            // Each drawn object is removed from the view list it was added to and then disposed.
            // The two value labels are only disposed here. The base removal runs last, after all
            // of this indicator's objects are handled.
            this._view.PointLineSeries.Remove(this._pointLineSeriesMACD);
            _pointLineSeriesMACD.Dispose();
            
            this._view.PointLineSeries.Remove(this._pointLineSeriesSignal);
            _pointLineSeriesSignal.Dispose();

            this._view.LineCollections.Remove(this._lineCollectionNegativeStrong);
            _lineCollectionNegativeStrong.Dispose();
            
            this._view.LineCollections.Remove(this._lineCollectionNegativeWeak);
            _lineCollectionNegativeWeak.Dispose();

            this._view.LineCollections.Remove(this._lineCollectionPositiveWeak);
            _lineCollectionPositiveWeak.Dispose();
            
            this._view.LineCollections.Remove(this._lineCollectionPositiveStrong);
            _lineCollectionPositiveStrong.Dispose();

            this._view.BarSeries.Remove(this._barSeries);
            _barSeries.Dispose();
            
            this._view.ConstantLines.Remove(this._constantLine);
            _constantLine.Dispose();
            
            this.valueLabelMacd.Dispose();
            this.valueLabelSignal.Dispose();

            base.RemoveIndicator();
        }
        
        /// <summary>
        /// Calculates indicator values and decides if there is enough data available to calculate indicator values and
        /// update <see cref="Indicator._offset"/>.
        /// </summary>
        /// <returns>True if there is enough data to calculate indicator values, False otherwise.</returns>
        internal bool UpdateData(double[] x, out double[] resultMACD, out double[] signalMACD, out double[] macdHistMACD)
        {
            // Save X total length for later usage.
            var xLength = x.Length;

            // Determine the array used as source data for calculation.
            this._offset = 0;
            // Another indicator's output takes priority over an OHLC field. If neither is set, the
            // caller's x is used as given. xLength was read before this point, so the offsets
            // below are measured against the caller's array length, not the source array's.
            if (_sourceIndicator != null)
            {
                // Using source indicator.
                var values = _sourceIndicator.GetIndicatorValues();
                // An index outside the source's value arrays falls back to 0. For example, with
                // three arrays, an index of 3 or -1 selects the first array.
                if ((_sourceIndex < 0) || (_sourceIndex + 1 > values.Length))
                {
                    _sourceIndex = 0;
                }
                x = values[_sourceIndex];
                // The source's own offset is copied so that UpdateAppearance shifts this
                // indicator's points by the same number of X positions the source already skipped.
                this._offset = _sourceIndicator._offset;
            }
            else if (_sourceField != null)
            {
                // Using OHLC data source.
                var ohlc = _owner.GetCurrentData();
                // Each case replaces x with one column of the owner's current OHLC data. A field
                // value not listed here keeps the caller's x.
                switch (_sourceField)
                {
                    case OhlcField.Open:
                        x = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlc);
                        break;

                    case OhlcField.High:
                        x = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlc);
                        break;

                    case OhlcField.Low:
                        x = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlc);
                        break;

                    case OhlcField.Close:
                        x = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlc);
                        break;

                    case OhlcField.Volume:
                        x = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlc);
                        break;

                    case OhlcField.OpenInterest:
                        x = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlc);
                        break;
                }
            }

            // Do the calculations.
            resultMACD = null;
            // All three outputs start null, so a routine that finds too little data leaves
            // resultMACD null. The null check below then treats that as no result.
            signalMACD = null;
            macdHistMACD = null;

            // Periods and averaging types are read through the properties, so the clamped period
            // counts (at least 1 when set through them) are what the routine receives.
            TechnicalAnalysisRoutines.CalculateMACD(x, this.ShortPeriodCount, this.LongPeriodCount,
                this.SignalPeriodCount,
                this.MovingAverageShort, this.MovingAverageLong, this.MovingAverageSignal,
                out resultMACD, out signalMACD, out macdHistMACD);

            if (resultMACD != null)
            {
                // Each offset counts the leading X positions its series skips. Example: 100 input
                // values with 75 MACD values and 67 signal and histogram values give offsets 25,
                // 33 and 33. GetBufferSize reports these per series.
                this._offsetMacd = xLength - resultMACD.Length;
                this._offsetSignal = xLength - signalMACD.Length;
                this._offsetHistogram = xLength - macdHistMACD.Length;
                return true;
            }
            
            // With no result, all three offsets go back to 0, so GetBufferSize reports no skipped
            // positions for any series.
            this._offsetMacd = 0;
            this._offsetSignal = 0;
            this._offsetHistogram = 0;
            return false;
        }

        /// <summary>
        /// Update appearance settings for the indicator.
        /// </summary>
        internal void UpdateAppearance(double[] x, double[] resultMACD, double[] signalMACD, double[] histMACD, float histogramBarWidth)
        {
            // Clear previous data and appearance.
            this._pointLineSeriesMACD.Clear();
            this._pointLineSeriesSignal.Clear();
            // Each histogram collection gets a new empty array. A call without data therefore
            // leaves no old bars on screen, while the point-line series were cleared above.
            this._lineCollectionNegativeWeak.Lines = new SegmentLine[0];
            this._lineCollectionNegativeStrong.Lines = new SegmentLine[0];
            this._lineCollectionPositiveStrong.Lines = new SegmentLine[0];
            this._lineCollectionPositiveWeak.Lines = new SegmentLine[0];

            // Create data
            
            if (x != null && resultMACD != null && signalMACD != null && histMACD != null)
            {
                // Calculate data offset based - the shortest moving average will get the longest "zero"-offset-
                double[] xOffsetMacd = new double[resultMACD.Length];

                // Moving Average
                {
                    // xOffsetMacd holds the X position of every MACD point. The signal and
                    // histogram positions are later cut from its right end, so they share the
                    // MACD's alignment, including the source offset.
                    for (int i = 0; i < resultMACD.Length; i++)
                    {
                        // Each MACD point is placed after the points it skipped, plus the source
                        // indicator's own offset. For example, with a MACD offset of 25
                        // and a source offset of 5, the first MACD point sits at x[30].
                        xOffsetMacd[i] = x[i + this._offsetMacd + _offset];
                    }

                    // The histogram array is kept as the third array returned by
                    // GetIndicatorValues.
                    this._rightMostValues = histMACD;
                
                    this._pointLineSeriesMACD.AddPoints(xOffsetMacd, resultMACD, false);
                }
                
                // Signal
                {
                    // Calculate data offset based on the longest moving average will get the shortest "zero"-offset-
                
                    var xLength = resultMACD.Length;
                    // Signal values line up with the last signalLength MACD positions. Example: 75
                    // MACD points and 67 signal points give start 8, so signal value j is drawn at
                    // xOffsetMacd[8 + j] and the last signal value shares the last MACD X.
                    var signalLength = signalMACD.Length;
                    double[] xOffset = new double[signalLength];
                    var start = xLength - signalLength;
                    Array.Copy(xOffsetMacd, start, xOffset, 0, signalLength);
                
                    this._pointLineSeriesSignal.AddPoints(xOffset, signalMACD, false);
                }
                
                // Histogram
                {
                    // Create temporary lists for bars.
                    List<PointDouble2D> pointListPositiveStrong = new List<PointDouble2D>();
                    // Four lists, one per color class. Each bar goes into exactly one list in the
                    // loop below.
                    List<PointDouble2D> pointListPositiveWeak = new List<PointDouble2D>();
                    List<PointDouble2D> pointListNegativeStrong = new List<PointDouble2D>();
                    List<PointDouble2D> pointListNegativeWeak = new List<PointDouble2D>();
                
                    // Calculate data offset based on the longest moving average will get the shortest "zero"-offset-
                    var hLength = histMACD.Length;
                
                    // Histogram bars are right-aligned to the MACD positions the same way,
                    // starting at index resultMACD.Length - hLength. With 75 MACD and 67 histogram
                    // values, bar 0 sits at xOffsetMacd[8].
                    double[] xOffset = new double[hLength];
                    Array.Copy(xOffsetMacd, resultMACD.Length - hLength, xOffset, 0, hLength);
                
                    // The histogram is always the shortest, so it sets the value range
                    this._histogramBarsStats.FirstX = xOffset[0];
                    this._histogramBarsStats.LastX = xOffset[hLength - 1];
                    // The first X, last X and bar count feed IBarSeries_MACD.GetCorrentWidth,
                    // which divides the pixel span between the first and last bar by Count - 1.
                    this._histogramBarsStats.Count = hLength;
                    // A new data object is built on each call. A reference handed out earlier by
                    // GetVerticalBarsData therefore keeps describing the previous bars.
                    this._histogramBarsData = new LineCollectionData();
                    _histogramBarsData.xValues = xOffset;
                    _histogramBarsData.yValues = histMACD;
                    // One entry per bar, filled in the loop below with the collection that bar is
                    // drawn in, so lineCollections[i] matches xValues[i] and yValues[i].
                    _histogramBarsData.lineCollections = new LineCollection[hLength];
                    
                    // Bars are sorted by sign and by change from the previous bar. A negative bar
                    // lower than the one before is negative strong; any other negative bar is
                    // negative weak. A bar at 0 or above that is higher than the one before is
                    // positive strong; any other is positive weak. The first bar has no
                    // predecessor and is always weak. Example: -1, -2, -1.5, 0, 0.5 become
                    // negative weak, negative strong, negative weak, positive strong, positive
                    // strong.
                    for (int i = 0; i < hLength; i++)
                    {
                        // Determine value.
                        double value = histMACD[i];
                        PointDouble2D point = new PointDouble2D(xOffset[i], value);
                    
                        // Add point to proper list.
                        if (value < 0)
                        {
                            // A bar equal to its predecessor is not lower, so it lands in the weak
                            // list.
                            if (i > 0 && value < histMACD[i - 1])
                            {
                                pointListNegativeStrong.Add(point);
                                _histogramBarsData.lineCollections[i] = this._lineCollectionNegativeStrong;
                            }
                            else
                            {
                                pointListNegativeWeak.Add(point);
                                _histogramBarsData.lineCollections[i] = this._lineCollectionNegativeWeak;
                            }
                        }
                        else
                        {
                            // A value of exactly 0 reaches this branch, so it is drawn with a
                            // positive color. It is strong when the previous bar was lower.
                            if (i > 0 && value > histMACD[i - 1])
                            {
                                pointListPositiveStrong.Add(point);
                                _histogramBarsData.lineCollections[i] = this._lineCollectionPositiveStrong;
                            }
                            else
                            {
                                pointListPositiveWeak.Add(point);
                                _histogramBarsData.lineCollections[i] = this._lineCollectionPositiveWeak;
                            }
                        }
                    }
                
                    // Create lines collections.
                    {
                        // Each list is turned into segment lines by
                        // ChartRoutines.MakeLineCollectionVerticalBars, with 0 as its first
                        // argument. An empty list is passed like any other, and each collection
                        // gets the bar width the caller passed in.
                        this._lineCollectionPositiveStrong.Lines =
                            ChartRoutines.MakeLineCollectionVerticalBars(0, pointListPositiveStrong);
                        this._lineCollectionPositiveStrong.LineStyle.Width = histogramBarWidth;
                
                        this._lineCollectionPositiveWeak.Lines =
                            ChartRoutines.MakeLineCollectionVerticalBars(0, pointListPositiveWeak);
                        this._lineCollectionPositiveWeak.LineStyle.Width = histogramBarWidth;
                
                        this._lineCollectionNegativeStrong.Lines =
                            ChartRoutines.MakeLineCollectionVerticalBars(0, pointListNegativeStrong);
                        this._lineCollectionNegativeStrong.LineStyle.Width = histogramBarWidth;
                
                        this._lineCollectionNegativeWeak.Lines =
                            ChartRoutines.MakeLineCollectionVerticalBars(0, pointListNegativeWeak);
                        this._lineCollectionNegativeWeak.LineStyle.Width = histogramBarWidth;
                    }
                }
                
                // Set values to value indicator.
                valueLabelMacd.SetValueLabelPositionAndText(resultMACD[resultMACD.Length - 1]);
                // Each label takes the last, newest element of its own array. Because of the right
                // alignment above, both values belong to the last X position.
                valueLabelSignal.SetValueLabelPositionAndText(signalMACD[signalMACD.Length - 1]);
            }
            else
            {
                // Set 'NoData' value.
                valueLabelMacd.SetValueLabelPositionAndText(double.MaxValue);
                // double.MaxValue goes to both labels as the no-data value whenever any input
                // array is null.
                valueLabelSignal.SetValueLabelPositionAndText(double.MaxValue);
            }
            
            // The appearance update runs whether or not there was data. After it, every indicator
            // on the owner chart, this one included, receives OnSourceUpdated with this instance.
            Update(IndicatorUpdateFlags.Appearance);
            foreach (var indicator in _owner.Indicators)
            {
                indicator.OnSourceUpdated(this);
            }

            bool limitToCursorLabel = false;
            // The segment's Y axis Fit call runs last, after the data and labels are set. Its out
            // value is not used here.
            _segmentYAxis.Fit(0, out limitToCursorLabel, false, false);
        }

        internal override void ApplyValueLabelStyle(ValueLabelType type)
        {
            // Set to both.
            valueLabelMacd.SetValueLabelType(type);
            // Both labels receive the same style. They exist only after ConstructById has run.
            valueLabelSignal.SetValueLabelType(type);
        }

        #region IBarSeries_MACD Members

        void IBarSeries_MACD.SetLineWidth(float width)
        {
            // The width is rounded up to a whole number and applied to all four histogram
            // collections, so 2.3 becomes 3 and 0.2 becomes 1. The MACD and signal lines and the
            // bar series keep their widths.
            float newWidth = (float)Math.Ceiling(width);

            this._lineCollectionPositiveStrong.LineStyle.Width = newWidth;
            this._lineCollectionPositiveWeak.LineStyle.Width = newWidth;
            this._lineCollectionNegativeStrong.LineStyle.Width = newWidth;
            this._lineCollectionNegativeWeak.LineStyle.Width = newWidth;
        }

        float IBarSeries_MACD.GetCorrentWidth()
        {
            // Estimates one bar's pixel width as the pixel distance from the first to the last
            // histogram X divided by the gaps between bars. Example: first bar at 100 px, last at
            // 700 px and 101 bars give 600 / 100 = 6.
            float width = (float)(this._axisX.ValueToCoord(this._histogramBarsStats.LastX, true) -
                this._axisX.ValueToCoord(this._histogramBarsStats.FirstX, true)) /
                (this._histogramBarsStats.Count - 1);

            // The result is clamped to 1..10. With 31 bars over the same 600 px the spacing would
            // be 20, which is cut to 10; 1201 bars would give 0.5, which is raised to 1.
            if (width > 10)
            {
                width = 10;
            }

            if (width < 1)
            {
                width = 1;
            }

            return width;
        }

        /// <summary>
        /// Sets the custom-made title for the Histogram series.
        /// </summary>
        void IBarSeries_MACD.SetTitle(Color color, string title)
        {
            // The color and title go to the bar series, not to the four histogram collections that
            // carry the drawn bars.
            this._barSeries.Fill.Color = color;
            this._barSeries.Title.Text = title;
        }

        /// <summary>
        /// Returns if bar series is active.
        /// </summary>
        bool IBarSeries_MACD.IsActive()
        {
            return true;
        }

        /// <summary>
        /// Returns the object built by the last UpdateAppearance call that had data, or null before
        /// any such call.
        /// </summary>
        LineCollectionData IBarSeries_MACD.GetVerticalBarsData()
        {
            return this._histogramBarsData;
        }

        #endregion

        public override double[][] GetIndicatorValues()
        {
            // The index order is fixed: 0 is the MACD Y values, 1 is the signal Y values and 2 is
            // the histogram values. An indicator using this one as its source picks an array by
            // _sourceIndex, as UpdateData does with its own source. The histogram entry is null
            // until UpdateAppearance has had data.
            return new double[][] {
                    _pointLineSeriesMACD.GetYValues(),
                    _pointLineSeriesSignal.GetYValues(),
                    _rightMostValues};
        }

        /// <summary>
        /// Get offset for given series.
        /// </summary>
        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            // Maps each drawn series to the number of leading X positions it skips, as set by
            // UpdateData. Example: with 100 inputs and 67 histogram values, every histogram
            // collection reports 33.
            if (series == this._lineCollectionPositiveStrong ||
                    series == this._lineCollectionPositiveWeak ||
                    series == this._lineCollectionNegativeWeak ||
                    series == this._lineCollectionNegativeStrong)
            {
                return this._offsetHistogram;
            }
            else
            if (series == this._pointLineSeriesSignal)
            {
                return this._offsetSignal;
            }
            else
            if (series == this._pointLineSeriesMACD)
            {
                return this._offsetMacd;
            }

            // The zero line, the bar series, a null argument and any series from another indicator
            // all get 0.
            return 0;
        }

        /// <summary>
        /// Get Y-value title for given series.
        /// </summary>
        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            // All four histogram collections share one cursor title, even though they were created
            // with the indicator Title as their own title text.
            if (series == this._lineCollectionPositiveStrong ||
                    series == this._lineCollectionPositiveWeak ||
                    series == this._lineCollectionNegativeWeak ||
                    series == this._lineCollectionNegativeStrong)
            {
                return HistogramTitle;
            }
            else
            if (series == this._pointLineSeriesSignal)
            {
                return SignalTitle;
            }
            else
            if (series == this._pointLineSeriesMACD)
            {
                return MacdTitle;
            }

            // Any series not listed above, including null, falls back to the indicator Title.
            return Title;
        }
        #endregion

        #region Public properties

        /// <summary>
        /// MACD line title
        /// </summary>
        [Description("MACD line title")]
        [DefaultValue("MACD")]
        public string MacdTitle
        {
            get { return this._MacdTitle; }
            set
            {
                this._MacdTitle = value;

                // Title setters only store the text. An appearance update is requested once all
                // seven drawn objects exist, which is not the case before ConstructById, so titles
                // set earlier are picked up at construction.
                if (this._pointLineSeriesMACD != null && this._pointLineSeriesSignal != null && this._constantLine != null &&
                    this._lineCollectionPositiveStrong != null && this._lineCollectionPositiveWeak != null &&
                    this._lineCollectionNegativeStrong != null && this._lineCollectionNegativeWeak != null)
                {
                    this.Update(IndicatorUpdateFlags.Appearance);
                }
            }
        }

        /// <summary>
        /// Signal line title
        /// </summary>
        [Description("Signal line title")]
        [DefaultValue("Signal")]
        public string SignalTitle
        {
            get { return this._SignalTitle; }
            set
            {
                this._SignalTitle = value;

                // Same guard as MacdTitle: only after ConstructById does the change trigger an
                // appearance update.
                if (this._pointLineSeriesMACD != null && this._pointLineSeriesSignal != null && this._constantLine != null &&
                    this._lineCollectionPositiveStrong != null && this._lineCollectionPositiveWeak != null &&
                    this._lineCollectionNegativeStrong != null && this._lineCollectionNegativeWeak != null)
                {
                    this.Update(IndicatorUpdateFlags.Appearance);
                }
            }
        }

        /// <summary>
        /// Histogram title
        /// </summary>
        [Description("Histogram title")]
        [DefaultValue("Histogram Signal - MACD")]
        public string HistogramTitle
        {
            get { return this._HistogramTitle; }
            set
            {
                this._HistogramTitle = value;

                // Same guard again. The stored text is what GetCursorTitle returns for every
                // histogram collection.
                if (this._pointLineSeriesMACD != null && this._pointLineSeriesSignal != null && this._constantLine != null &&
                    this._lineCollectionPositiveStrong != null && this._lineCollectionPositiveWeak != null &&
                    this._lineCollectionNegativeStrong != null && this._lineCollectionNegativeWeak != null)
                {
                    this.Update(IndicatorUpdateFlags.Appearance);
                }
            }
        }

        [Description("Gets or sets the long period count.")]
        [DefaultValue(_DefaultLongPeriodCount)]
        public int LongPeriodCount
        {
            get { return this._longPeriodCount; }
            set
            {
                // Values below 1 are raised to 1, so 0 or -3 becomes 1. Once the drawn objects
                // exist, a period change requests a data update rather than only an appearance
                // one, because the three arrays depend on it.
                if (value < 1)
                {
                    value = 1;
                }
                this._longPeriodCount = value;
                
                if (this._pointLineSeriesMACD != null && this._pointLineSeriesSignal != null && this._constantLine != null &&
                    this._lineCollectionPositiveStrong != null && this._lineCollectionPositiveWeak != null &&
                    this._lineCollectionNegativeStrong != null && this._lineCollectionNegativeWeak != null)
                {
                    this.Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        [Description("Gets or sets the short period count.")]
        [DefaultValue(_DefaultShortPeriodCount)]
        public int ShortPeriodCount
        {
            get { return this._shortPeriodCount; }
            set
            {
                // Same clamp as LongPeriodCount: a short period of 0 or less is stored as 1. No
                // check ties it to the long period.
                if (value < 1)
                {
                    value = 1;
                }
                this._shortPeriodCount = value;

                if (this._pointLineSeriesMACD != null && this._pointLineSeriesSignal != null && this._constantLine != null &&
                    this._lineCollectionPositiveStrong != null && this._lineCollectionPositiveWeak != null &&
                    this._lineCollectionNegativeStrong != null && this._lineCollectionNegativeWeak != null)
                {
                    this.Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        [Description("Gets or sets the period count for Signal.")]
        [DefaultValue(_DefaultSignalPeriodCount)]
        public int SignalPeriodCount
        {
            get { return this._signalPeriodCount; }
            set
            {
                // Same clamp for the signal period, followed by a data update once the drawn
                // objects exist.
                if (value < 1)
                {
                    value = 1;
                }
                this._signalPeriodCount = value;

                if (this._pointLineSeriesMACD != null && this._pointLineSeriesSignal != null && this._constantLine != null &&
                    this._lineCollectionPositiveStrong != null && this._lineCollectionPositiveWeak != null &&
                    this._lineCollectionNegativeStrong != null && this._lineCollectionNegativeWeak != null)
                {
                    this.Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        [Description("Gets or sets which moving average type is used to calculate the short moving average.")]
        [DefaultValue(_DefaultMovingAverageShort)]
        public MovingAverageType MovingAverageShort
        {
            get { return _movingAverageShort; }
            set
            {
                _movingAverageShort = value;

                // Averaging type changes are stored without any range check. Once the drawn
                // objects exist, they request a data update like the period counts.
                if (this._pointLineSeriesMACD != null && this._pointLineSeriesSignal != null && this._constantLine != null &&
                    this._lineCollectionPositiveStrong != null && this._lineCollectionPositiveWeak != null &&
                    this._lineCollectionNegativeStrong != null && this._lineCollectionNegativeWeak != null)
                {
                    this.Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        [Description("Gets or sets which moving average type is used to calculate the long moving average.")]
        [DefaultValue(_DefaultMovingAverageLong)]
        public MovingAverageType MovingAverageLong
        {
            get { return _movingAverageLong; }
            set
            {
                _movingAverageLong = value;

                // Same as MovingAverageShort, for the long average.
                if (this._pointLineSeriesMACD != null && this._pointLineSeriesSignal != null && this._constantLine != null &&
                    this._lineCollectionPositiveStrong != null && this._lineCollectionPositiveWeak != null &&
                    this._lineCollectionNegativeStrong != null && this._lineCollectionNegativeWeak != null)
                {
                    this.Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        [Description("Gets or sets which moving average type is used to calculate the signal line.")]
        [DefaultValue(_DefaultMovingAverageSignal)]
        public MovingAverageType MovingAverageSignal
        {
            get { return _movingAverageSignal; }
            set
            {
                _movingAverageSignal = value;

                // Same as MovingAverageShort, for the signal average.
                if (this._pointLineSeriesMACD != null && this._pointLineSeriesSignal != null && this._constantLine != null &&
                    this._lineCollectionPositiveStrong != null && this._lineCollectionPositiveWeak != null &&
                    this._lineCollectionNegativeStrong != null && this._lineCollectionNegativeWeak != null)
                {
                    this.Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        [Description("Gets or sets the width of the MACD and Signal lines.")]
        [DefaultValue(_DefaultLineWidth)]
        public double LineWidth
        {
            get { return _lineWidth; }
            set
            {
                _lineWidth = value;

                if (this._pointLineSeriesMACD != null && this._pointLineSeriesSignal != null && this._constantLine != null &&
                    this._lineCollectionPositiveStrong != null && this._lineCollectionPositiveWeak != null &&
                    this._lineCollectionNegativeStrong != null && this._lineCollectionNegativeWeak != null)
                {
                    // The new width is applied to both lines inside ApplyIfConstructed, with each
                    // line keeping its own color. The histogram collections are not touched; their
                    // width comes from UpdateAppearance or SetLineWidth.
                    ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(this._pointLineSeriesMACD, value, MacdLineColor);
                        ChartRoutines.UpdateLineAndPointStyle(this._pointLineSeriesSignal, value, SignalLineColor);
                        this.Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        [Description("Gets or sets the MACD line color.")]
        public Color MacdLineColor
        {
            get { return _macdLineColor; }
            set
            {
                _macdLineColor = value;

                if (this._pointLineSeriesMACD != null && this._pointLineSeriesSignal != null && this._constantLine != null &&
                    this._lineCollectionPositiveStrong != null && this._lineCollectionPositiveWeak != null &&
                    this._lineCollectionNegativeStrong != null && this._lineCollectionNegativeWeak != null)
                {
                    // Recolors the MACD line at the current LineWidth and also recolors its value
                    // label, so the two stay matched.
                    ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(this._pointLineSeriesMACD, this.LineWidth, value);
                        valueLabelMacd.SetValueLabelColor(value);
                        this.Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        [Description("Gets or sets the Signal line color.")]
        public Color SignalLineColor
        {
            get { return _signalLineColor; }
            set
            {
                _signalLineColor = value;

                if (this._pointLineSeriesMACD != null && this._pointLineSeriesSignal != null && this._constantLine != null &&
                    this._lineCollectionPositiveStrong != null && this._lineCollectionPositiveWeak != null &&
                    this._lineCollectionNegativeStrong != null && this._lineCollectionNegativeWeak != null)
                {
                    // Recolors the signal line at the current LineWidth and its value label
                    // together.
                    ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(this._pointLineSeriesSignal, this.LineWidth, value);
                        valueLabelSignal.SetValueLabelColor(value);
                        this.Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        [Description("Gets or sets the base line color.")]
        public Color BaseLineColor
        {
            get { return _baseLineColor; }
            set
            {
                _baseLineColor = value;

                if (this._pointLineSeriesMACD != null && this._pointLineSeriesSignal != null && this._constantLine != null &&
                    this._lineCollectionPositiveStrong != null && this._lineCollectionPositiveWeak != null &&
                    this._lineCollectionNegativeStrong != null && this._lineCollectionNegativeWeak != null)
                {
                    // Only the zero line uses this color; no other drawn object reads
                    // BaseLineColor after construction.
                    ApplyIfConstructed(() =>
                    {
                        this._constantLine.LineStyle.Color = value;
                        this.Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        [Description("Gets or sets the positive strong color for Histogram.")]
        public Color HistogramPositiveStrongColor
        {
            get { return _histogramPositiveStrongColor; }
            set
            {
                _histogramPositiveStrongColor = value;

                if (this._pointLineSeriesMACD != null && this._pointLineSeriesSignal != null && this._constantLine != null &&
                    this._lineCollectionPositiveStrong != null && this._lineCollectionPositiveWeak != null &&
                    this._lineCollectionNegativeStrong != null && this._lineCollectionNegativeWeak != null)
                {
                    // Changing a histogram color only restyles its matching collection. Which bars
                    // belong to that collection is decided by the sorting in UpdateAppearance.
                    ApplyIfConstructed(() =>
                    {
                        this._lineCollectionPositiveStrong.LineStyle.Color = value;
                        this.Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        [Description("Gets or sets the positive weak color for Histogram.")]
        public Color HistogramPositiveWeakColor
        {
            get { return _histogramPositiveWeakColor; }
            set
            {
                _histogramPositiveWeakColor = value;

                if (this._pointLineSeriesMACD != null && this._pointLineSeriesSignal != null && this._constantLine != null &&
                    this._lineCollectionPositiveStrong != null && this._lineCollectionPositiveWeak != null &&
                    this._lineCollectionNegativeStrong != null && this._lineCollectionNegativeWeak != null)
                {
                    // Restyles only the positive weak collection, which holds positive bars not
                    // higher than their predecessor and the first bar when it is 0 or above.
                    ApplyIfConstructed(() =>
                    {
                        this._lineCollectionPositiveWeak.LineStyle.Color = value;
                        this.Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        [Description("Gets or sets the negative strong color for Histogram.")]
        public Color HistogramNegativeStrongColor
        {
            get { return _histogramNegativeStrongColor; }
            set
            {
                _histogramNegativeStrongColor = value;

                if (this._pointLineSeriesMACD != null && this._pointLineSeriesSignal != null && this._constantLine != null &&
                    this._lineCollectionPositiveStrong != null && this._lineCollectionPositiveWeak != null &&
                    this._lineCollectionNegativeStrong != null && this._lineCollectionNegativeWeak != null)
                {
                    // Restyles only the negative strong collection, which holds negative bars
                    // lower than the bar before them.
                    ApplyIfConstructed(() =>
                    {
                        this._lineCollectionNegativeStrong.LineStyle.Color = value;
                        this.Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        [Description("Gets or sets the negative weak color for Histogram.")]
        public Color HistogramNegativeWeakColor
        {
            get { return _histogramNegativeWeakColor; }
            set
            {
                _histogramNegativeWeakColor = value;

                if (this._pointLineSeriesMACD != null && this._pointLineSeriesSignal != null && this._constantLine != null &&
                    this._lineCollectionPositiveStrong != null && this._lineCollectionPositiveWeak != null &&
                    this._lineCollectionNegativeStrong != null && this._lineCollectionNegativeWeak != null)
                {
                    // Restyles only the negative weak collection, which holds negative bars not
                    // lower than their predecessor and the first bar when it is negative.
                    ApplyIfConstructed(() =>
                    {
                        this._lineCollectionNegativeWeak.LineStyle.Color = value;
                        this.Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return this._limitY; }
            set
            {
                this._limitY = value;

                if (this._pointLineSeriesMACD != null && this._pointLineSeriesSignal != null && this._constantLine != null &&
                    this._lineCollectionPositiveStrong != null && this._lineCollectionPositiveWeak != null &&
                    this._lineCollectionNegativeStrong != null && this._lineCollectionNegativeWeak != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        // The chained assignment sets all seven drawn objects to the same value.
                        // The value labels are updated separately on the next two lines, and the
                        // bar series keeps its own setting.
                        this._pointLineSeriesMACD.LimitYToStackSegment =
                        this._pointLineSeriesSignal.LimitYToStackSegment =
                        this._constantLine.LimitYToStackSegment =
                        this._lineCollectionPositiveStrong.LimitYToStackSegment =
                        this._lineCollectionPositiveWeak.LimitYToStackSegment =
                        this._lineCollectionNegativeStrong.LimitYToStackSegment =
                        this._lineCollectionNegativeWeak.LimitYToStackSegment = value;
                        valueLabelMacd.SetVisibilityOfYOutofBoundsValue(value);
                        valueLabelSignal.SetVisibilityOfYOutofBoundsValue(value);
                        this.Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        #endregion
    }
}

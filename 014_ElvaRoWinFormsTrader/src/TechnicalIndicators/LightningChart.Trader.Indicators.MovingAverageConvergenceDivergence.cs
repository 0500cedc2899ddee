/*
 * Computes the MACD indicator for a chart segment and draws it as two lines, a four-colour
 * histogram and a zero base line. AttachToChart captures the owner's X axis and builds every
 * series, the base line and both value labels. Calculate then picks the input values, runs an
 * exponential MACD, and records how many leading values each output lacks. Update, which needs the
 * offsets from Calculate, turns the three arrays into chart points, sorts each histogram bar into
 * one of four series, and fills the cache that the IBarSeries_MACD members read. Property setters
 * store their value first and redraw only once all series exist.
 */
namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    using ElvaRo.WinForms.Charting.Axes;
    using ElvaRo.WinForms.Charting.SeriesXY;
    using ElvaRo.WinForms.Trader.Routines;

    using LcDrawing = System.Drawing;

    /// <summary>
    /// Histogram bars are split by sign and by whether the bar grew or shrank against the previous
    /// one, so each kind gets its own colour.
    /// </summary>
    public class MovingAverageConvergenceDivergence : SegmentIndicator, IBarSeries_MACD
    {
        /// <summary>
        /// Default long EMA period; also the designer default shown by the LongPeriodCount
        /// attribute.
        /// </summary>
        private const int _defaultLongPeriodPopularCount = 26;

        /// <summary>
        /// Default short EMA period, used as the field initialiser and the ShortPeriodCount
        /// designer default.
        /// </summary>
        private const int _defaultShortPeriodPopularCount = 12;

        /// <summary>
        /// Default signal smoothing period, used the same way for SignalPeriodCount.
        /// </summary>
        private const int _defaultSignalPeriodPopularCount = 9;
        
        /// <summary>
        /// Starting width for the MACD and signal lines; the histogram width comes from the caller
        /// of Update instead.
        /// </summary>
        private const double _defaultLineWidth = 2.0;

        /// <summary>
        /// Used only as the width of the zero base line.
        /// </summary>
        private const double _defaultBarWidth = 1.0;
        
        /// <summary>
        /// Input count minus MACD output length, set by Calculate; Update adds it to each X index
        /// and GetBufferSize returns it for the MACD series.
        /// </summary>
        internal int _macdOffset;
        
        /// <summary>
        /// Input count minus signal output length; GetBufferSize returns it for the signal line
        /// series.
        /// </summary>
        internal int _ShortAndLongOffset;
        
        /// <summary>
        /// Input count minus histogram output length; GetBufferSize returns it for all four
        /// histogram series.
        /// </summary>
        internal int _signalOffset;
        
        /// <summary>
        /// The histogram array last passed to Update with complete data; it is the third array
        /// returned by GetIndicatorValues and stays null until then.
        /// </summary>
        internal double[] _histogramStrengths;
        
        /// <summary>
        /// Holds the first and last histogram X values and the bar count, written by Update and
        /// read by GetCorrentWidth to get the pixel spacing.
        /// </summary>
        internal VerticalBarsStat _barsGeometryManager;

        /// <summary>
        /// Replaced by a new object on each Update with data; it holds the X values, the histogram
        /// values and, per bar, the series that bar was put in.
        /// </summary>
        internal LineCollectionData _histogramCache;
        
        /// <summary>
        /// The owner's X axis, set in AttachToChart; while null, GetCorrentWidth returns 0.
        /// </summary>
        private ElvaRo.WinForms.Charting.Axes.AxisX _axisX;
        
        private ElvaRo.WinForms.Charting.SeriesXY.PointLineSeries _macdLineSeries;
        
        private ElvaRo.WinForms.Charting.SeriesXY.PointLineSeries _signalLineSeries;
        
        private ElvaRo.WinForms.Charting.SeriesXY.ConstantLine _zeroHistogramLine;
        
        /// <summary>
        /// Positive bars higher than the previous bar.
        /// </summary>
        private ElvaRo.WinForms.Charting.SeriesXY.LineCollection _histogramPositiveStrongSeries;
        
        /// <summary>
        /// Positive or zero bars not higher than the previous bar, and a first bar that is zero or
        /// positive.
        /// </summary>
        private ElvaRo.WinForms.Charting.SeriesXY.LineCollection _histogramPositiveWeakSeries;
        
        /// <summary>
        /// Negative bars not lower than the previous bar, and a first bar that is negative.
        /// </summary>
        private ElvaRo.WinForms.Charting.SeriesXY.LineCollection _histogramNegativeWeakSeries;
        
        /// <summary>
        /// Negative bars lower than the previous bar.
        /// </summary>
        private ElvaRo.WinForms.Charting.SeriesXY.LineCollection _histogramNegativeStrongSeries;
        
        /// <summary>
        /// A bar series whose fill colour and title are changed only through SetTitle in this
        /// class; Update adds no points to it.
        /// </summary>
        private ElvaRo.WinForms.Charting.SeriesXY.BarSeries _histogramColorBar;
        
        /// <summary>
        /// Shows the latest MACD value on the segment's Y axis; it is registered in the owner's
        /// indicator panes.
        /// </summary>
        internal ValueLabel _macdLineValueManager;
        
        /// <summary>
        /// Shows the latest signal value the same way as the MACD label.
        /// </summary>
        internal ValueLabel _signalLineValueManager;

        /// <summary>
        /// Constant for the designer DefaultValue attributes; the fields below take their starting
        /// text from the lookup call instead.
        /// </summary>
        private const string _defaultMacdTitle = "MACD";

        private const string _defaultMacdLineTitle = "MACD";

        private const string _defaultSignalTitle = "Signal";

        private const string _defaultHistogramTitle = "Histogram Signal - MACD";
        
        /// <summary>
        /// The constructor assigns the same lookups again through the properties, so both paths
        /// start with equal text.
        /// </summary>
        internal string _macdTitle = xwjxh.xbuyj(11014);
        
        internal string _signalTitle = xwjxh.xbuyj(11022);
        
        internal string _histogramTitle = xwjxh.xbuyj(11025);
        
        /// <summary>
        /// Period fields are read directly by Calculate; the property setters keep them at 1 or
        /// more.
        /// </summary>
        internal int _longPeriodCount = _defaultLongPeriodPopularCount;
        
        internal int _shortPeriodCount = _defaultShortPeriodPopularCount;
        
        internal int _signalPeriodCount = _defaultSignalPeriodPopularCount;
        
        /// <summary>
        /// Applied to the MACD and signal lines only; the histogram width is set separately.
        /// </summary>
        internal double _lineWidth = _defaultLineWidth;
        
        internal LcDrawing.Color _macdLineColor = Definitions.AppearanceSettings.IndicatorCyan;
        
        internal LcDrawing.Color _signalLineColor = Definitions.AppearanceSettings.IndicatorSignalLight;
        
        internal LcDrawing.Color _baseLineColor = Definitions.AppearanceSettings.MacdBaseLineColor;
        
        internal LcDrawing.Color _histogramPositiveStrongColor = Definitions.AppearanceSettings.MacdHistogramPositiveStrong;
        
        internal LcDrawing.Color _histogramPositiveWeakColor = Definitions.AppearanceSettings.MacdHistogramPositiveWeak;
        
        internal LcDrawing.Color _histogramNegativeStrongColor = Definitions.AppearanceSettings.MacdHistogramNegativeStrong;
        
        internal LcDrawing.Color _histogramNegativeWeakColor = Definitions.AppearanceSettings.MacdHistogramNegativeWeak;
        
        /// <summary>
        /// Copied to every line series, the base line and both value labels when they are built and
        /// whenever the property changes.
        /// </summary>
        internal bool _limitYToStackSegment = true;
        #region Construction
        /// <summary>
        /// Initializes a new instance of the <see cref="MovingAverageConvergenceDivergence"/> class.
        /// </summary>
        public MovingAverageConvergenceDivergence() : base(null, null)
        {
            // No series exist yet, so each setter here only stores its field; ConstructObjects
            // later reads these values to style the new objects.
            this.Title = xwjxh.xbuyj(11014);
            this.MacdTitle = xwjxh.xbuyj(11014);
            this.SignalTitle = xwjxh.xbuyj(11022);
            this.HistogramTitle = xwjxh.xbuyj(11025);
            this.BaseLineColor = Definitions.AppearanceSettings.MacdBaseLineColor;
            this.MacdLineColor = Definitions.AppearanceSettings.IndicatorCyan;
            this.SignalLineColor = Definitions.AppearanceSettings.IndicatorSignalLight;
            this.HistogramPositiveStrongColor = Definitions.AppearanceSettings.MacdHistogramPositiveStrong;
            this.HistogramPositiveWeakColor = Definitions.AppearanceSettings.MacdHistogramPositiveWeak;
            this.HistogramNegativeStrongColor = Definitions.AppearanceSettings.MacdHistogramNegativeStrong;
            this.HistogramNegativeWeakColor = Definitions.AppearanceSettings.MacdHistogramNegativeWeak;
        }
        #endregion Construction

        /// <summary>
        /// Attaches the segment indicator to the specified <see cref="TradingChart"/>
        /// </summary>
        /// <param name="owner">The owning <see cref="TradingChart"/>.</param>
        internal override void AttachToChart(TradingChart owner)
        {
            // Without an X axis nothing is built and the base attach is skipped, so every series
            // field stays null and later setters only store values.
            if (owner._xAxis == null)
            {
                return;
            }
            
            // ConstructObjects and the next line use the inherited _owner, _view and
            // _segmentYAxis, which this class never assigns, so the base call must come first.
            base.AttachToChart(owner);
            this._axisX = this._owner._xAxis;
            // Building the objects here uses the colours, widths and titles already stored by the
            // constructor or by earlier setters.
            this.ConstructObjects();
        }

        #region ConstructObjects
        
        private void ConstructObjects()
        {
            // Without a view no series are created and the constructed flag set at the end stays
            // unchanged.
            if (this._view == null)
            {
                return;
            }

            // MACD
            this._macdLineSeries = new ElvaRo.WinForms.Charting.SeriesXY.PointLineSeries(this._view, this._axisX, this._segmentYAxis);
            
            // Tag points each series back to this indicator object.
            this._macdLineSeries.Tag = this;
            this._macdLineSeries.Title.Text = this.MacdTitle;
            this._macdLineSeries.Highlight = Charting.Highlight.None;
            this._macdLineSeries.AllowUserInteraction = false;
            // Adding the series to the view's collection is what makes it drawn; RemoveIndicator
            // reverses this.
            this._view.PointLineSeries.Add(this._macdLineSeries);

            // Signal
            this._signalLineSeries = new ElvaRo.WinForms.Charting.SeriesXY.PointLineSeries(this._view, this._axisX, this._segmentYAxis);
            
            this._signalLineSeries.Tag = this;
            this._signalLineSeries.Title.Text = this.SignalTitle;
            this._signalLineSeries.Highlight = Charting.Highlight.None;
            this._signalLineSeries.AllowUserInteraction = false;
            this._view.PointLineSeries.Add(this._signalLineSeries);

            // Histogram
            this._histogramPositiveStrongSeries = new ElvaRo.WinForms.Charting.SeriesXY.LineCollection(this._view, this._axisX, this._segmentYAxis);
            
            this._histogramPositiveStrongSeries.Tag = this;
            // The four histogram series take the indicator Title, while GetCursorTitle reports
            // HistogramTitle for them.
            this._histogramPositiveStrongSeries.Title.Text = this.Title;
            this._histogramPositiveStrongSeries.Highlight = Charting.Highlight.None;
            // Behind draws the histogram bars under the MACD and signal lines.
            this._histogramPositiveStrongSeries.Behind = true;
            this._histogramPositiveStrongSeries.AllowUserInteraction = false;
            this._view.LineCollections.Add(this._histogramPositiveStrongSeries);

            this._histogramPositiveWeakSeries = new ElvaRo.WinForms.Charting.SeriesXY.LineCollection(this._view, this._axisX, this._segmentYAxis);
            
            this._histogramPositiveWeakSeries.Tag = this;
            this._histogramPositiveWeakSeries.Title.Text = this.Title;
            this._histogramPositiveWeakSeries.Highlight = Charting.Highlight.None;
            this._histogramPositiveWeakSeries.Behind = true;
            this._histogramPositiveWeakSeries.AllowUserInteraction = false;
            this._view.LineCollections.Add(this._histogramPositiveWeakSeries);

            this._histogramNegativeStrongSeries = new ElvaRo.WinForms.Charting.SeriesXY.LineCollection(this._view, this._axisX, this._segmentYAxis);
            
            this._histogramNegativeStrongSeries.Tag = this;
            this._histogramNegativeStrongSeries.Title.Text = this.Title;
            this._histogramNegativeStrongSeries.Highlight = Charting.Highlight.None;
            this._histogramNegativeStrongSeries.Behind = true;
            this._histogramNegativeStrongSeries.AllowUserInteraction = false;
            this._view.LineCollections.Add(this._histogramNegativeStrongSeries);

            this._histogramNegativeWeakSeries = new ElvaRo.WinForms.Charting.SeriesXY.LineCollection(this._view, this._axisX, this._segmentYAxis);
            
            this._histogramNegativeWeakSeries.Tag = this;
            this._histogramNegativeWeakSeries.Title.Text = this.Title;
            this._histogramNegativeWeakSeries.Highlight = Charting.Highlight.None;
            this._histogramNegativeWeakSeries.Behind = true;
            this._histogramNegativeWeakSeries.AllowUserInteraction = false;
            this._view.LineCollections.Add(this._histogramNegativeWeakSeries);
            
            // The colour bar shares both axes but has its own solid fill; its colour and title are
            // set later through SetTitle.
            this._histogramColorBar = new ElvaRo.WinForms.Charting.SeriesXY.BarSeries(this._view, this._axisX, this._segmentYAxis);
            this._histogramColorBar.Fill.Style = Charting.RectFillStyle.ColorOnly;
            this._histogramColorBar.Fill.GradientFill = Charting.GradientFill.Solid;
            this._histogramColorBar.AllowUserInteraction = false;
            this._view.BarSeries.Add(this._histogramColorBar);

            // base line.
            this._zeroHistogramLine = new ElvaRo.WinForms.Charting.SeriesXY.ConstantLine(this._view, this._axisX, this._segmentYAxis);
            // The zero line uses the bar-width constant, so it stays 1 unit wide regardless of
            // LineWidth.
            this._zeroHistogramLine.LineStyle.Width = _defaultBarWidth;
            this._zeroHistogramLine.AllowUserInteraction = false;
            // Value 0 puts the line at the same base that Update uses for the histogram bars.
            this._zeroHistogramLine.Value = 0;
            this._zeroHistogramLine.ShowInLegendBox = false;

            this._zeroHistogramLine.Title.Text = xwjxh.xbuyj(11049);
            this._view.ConstantLines.Add(this._zeroHistogramLine);

            // The segment's Y axis title follows the indicator Title, not the MACD or signal
            // title.
            this._segmentYAxis.Title.Text = this.Title;
            this._zeroHistogramLine.LineStyle.Color = this.BaseLineColor;
            
            // Styles are applied here because the setters called from the constructor ran before
            // these series existed.
            ChartRoutines.UpdateLineAndPointStyle(this._macdLineSeries, this.LineWidth, this.MacdLineColor);
            
            ChartRoutines.UpdateLineAndPointStyle(this._signalLineSeries, this.LineWidth, this.SignalLineColor);
            
            // Each histogram bucket gets its own colour; these are the only colours that tell the
            // four buckets apart on screen.
            this._histogramPositiveStrongSeries.LineStyle.Color = this.HistogramPositiveStrongColor;
            this._histogramPositiveWeakSeries.LineStyle.Color = this.HistogramPositiveWeakColor;
            this._histogramNegativeWeakSeries.LineStyle.Color = this.HistogramNegativeWeakColor;
            this._histogramNegativeStrongSeries.LineStyle.Color = this.HistogramNegativeStrongColor;
            
            // The chained assignment gives the MACD line, signal line and base line the same
            // clipping flag in one statement.
            this._macdLineSeries.LimitYToStackSegment = this._signalLineSeries.LimitYToStackSegment = this._zeroHistogramLine.LimitYToStackSegment = this.LimitYToStackSegment;
            this._histogramPositiveStrongSeries.LimitYToStackSegment = this._histogramPositiveWeakSeries.LimitYToStackSegment = this.LimitYToStackSegment;
            this._histogramNegativeStrongSeries.LimitYToStackSegment = this._histogramNegativeWeakSeries.LimitYToStackSegment = this.LimitYToStackSegment;
            
            // The MACD value label is coloured like its line and follows the same out-of-bounds
            // rule as the series.
            this._macdLineValueManager = new ValueLabel(this._owner, this._axisX, this._segmentYAxis);
            this._macdLineValueManager.SetValueLabelColor(this.MacdLineColor);
            this._macdLineValueManager.SetVisibilityOfYOutofBoundsValue(this.LimitYToStackSegment);
            // Registering with the owner's panes keeps the label in the owner's list next to the
            // other indicator panes.
            this._owner._indicatorPanes.Add(this._macdLineValueManager);
            
            this._signalLineValueManager = new ValueLabel(this._owner, this._axisX, this._segmentYAxis);
            this._signalLineValueManager.SetValueLabelColor(this.SignalLineColor);
            this._signalLineValueManager.SetVisibilityOfYOutofBoundsValue(this.LimitYToStackSegment);
            this._owner._indicatorPanes.Add(this._signalLineValueManager);
            
            // Set only after every series and label exists, so code guarded by this flag can use
            // all of them.
            this._objectsConstructed = true;
        }

        #endregion ConstructObjects

        /// <summary>
        /// Deconstructs the indicator (called from the base class).
        /// </summary>
        internal override void RemoveIndicator()
        {
            // Expects ConstructObjects to have run; every object here is used without a null
            // check, and each is removed from the view before being disposed.
            this._view.PointLineSeries.Remove(this._macdLineSeries);
            this._macdLineSeries.Dispose();
            
            this._view.PointLineSeries.Remove(this._signalLineSeries);
            this._signalLineSeries.Dispose();
            
            this._view.LineCollections.Remove(this._histogramNegativeStrongSeries);
            this._histogramNegativeStrongSeries.Dispose();
            
            this._view.LineCollections.Remove(this._histogramNegativeWeakSeries);
            this._histogramNegativeWeakSeries.Dispose();
            
            this._view.LineCollections.Remove(this._histogramPositiveWeakSeries);
            this._histogramPositiveWeakSeries.Dispose();
            
            this._view.LineCollections.Remove(this._histogramPositiveStrongSeries);
            this._histogramPositiveStrongSeries.Dispose();
            
            this._view.BarSeries.Remove(this._histogramColorBar);
            this._histogramColorBar.Dispose();
            
            this._view.ConstantLines.Remove(this._zeroHistogramLine);
            this._zeroHistogramLine.Dispose();
            
            // The value labels are disposed here without being removed from any view collection in
            // this method.
            this._macdLineValueManager.Dispose();
            this._signalLineValueManager.Dispose();
            
            // The base removal runs last, after all of this class's chart objects are gone.
            base.RemoveIndicator();
        }

        /// <summary>
        /// Calculates MACD, Signal, Histogram.
        /// </summary>
        internal bool Calculate(double[] indicatorData, int priceStartIndex, int priceEndIndex, int priceSize, out double[] outMacdRaw, out double[] outSignalRaw, out double[] outHistogram)
        {
            // inputSize is the length of the array passed in; the three offsets below are measured
            // against it even when indicatorData is replaced by a source further down.
            int inputSize = indicatorData.Length;
            // The source offset starts at zero and changes only when another indicator is the
            // source.
            this._offset = 0;
            if (this._sourceIndicator != null)
            {
                double[][] sourceValues = this._sourceIndicator.GetIndicatorValues();
                // An index outside the source's arrays falls back to 0; for example, with 3
                // arrays, index 3 fails 3 + 1 > 3 and becomes 0.
                if (this._sourceIndex < 0 || this._sourceIndex + 1 > sourceValues.Length)
                {
                    this._sourceIndex = 0;
                }
                
                indicatorData = sourceValues[this._sourceIndex];
                // Taking the source's own offset lets Update place these values after the leading
                // gap the source already has.
                this._offset = this._sourceIndicator._offset;
            }
            else if (this._sourceField.HasValue)
            {
                // An OHLC field reads one column from the owner's current data; a field value not
                // listed in the switch leaves indicatorData as passed.
                var dataSource = this._owner.GetCurrentData();
                switch (this._sourceField)
                {
                    case OhlcField.Open:
                        indicatorData = OhlcDataRoutines.GetOpenValuesFromOhlcData(dataSource);
                        break;
                    case OhlcField.High:
                        indicatorData = OhlcDataRoutines.GetHighValuesFromOhlcData(dataSource);
                        break;
                    case OhlcField.Low:
                        indicatorData = OhlcDataRoutines.GetLowValuesFromOhlcData(dataSource);
                        break;
                    case OhlcField.Close:
                        indicatorData = OhlcDataRoutines.GetCloseValuesFromOhlcData(dataSource);
                        break;
                    case OhlcField.Volume:
                        indicatorData = OhlcDataRoutines.GetVolumeValuesFromOhlcData(dataSource);
                        break;
                    case OhlcField.OpenInterest:
                        indicatorData = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(dataSource);
                        break;
                }
            }
            
            outMacdRaw = null;
            outSignalRaw = null;
            outHistogram = null;
            // All three averages are exponential no matter what other settings exist; the period
            // fields are passed as they stand after clamping.
            TechnicalAnalysisRoutines.CalculateMACD(
                indicatorData,
                this._shortPeriodCount,
                this._longPeriodCount,
                this._signalPeriodCount,
                MovingAverageType.ExponentialMovingAverage,
                MovingAverageType.ExponentialMovingAverage,
                MovingAverageType.ExponentialMovingAverage,
                out outMacdRaw,
                out outSignalRaw,
                out outHistogram);

            // A null MACD output is treated as failure; all offsets go to zero and false is
            // returned with whatever arrays the routine gave.
            if (outMacdRaw != null)
            {
                // Example: for 100 inputs, if the routine returns 75 MACD values and 67 signal and
                // histogram values, the offsets become 25, 33 and 33.
                this._macdOffset = inputSize - outMacdRaw.Length;
                this._ShortAndLongOffset = inputSize - outSignalRaw.Length;
                this._signalOffset = inputSize - outHistogram.Length;
                return true;
            }

            this._macdOffset = 0;
            this._ShortAndLongOffset = 0;
            this._signalOffset = 0;
            return false;
        }

        /// <summary>
        /// Updates MACD, Signal and Histogram on chart.
        /// </summary>
        internal void Update(double[] priceSource, double[] macdRaw, double[] signalRaw, double[] histogram, float barWidthInPixels)
        {
            // Update does nothing before ConstructObjects has built the line series.
            if (this._macdLineSeries == null || this._signalLineSeries == null)
            {
                return;
            }

            // Both lines and all four histogram buckets are emptied first, so missing data leaves
            // the segment blank instead of showing old points.
            this._macdLineSeries.Clear();
            this._signalLineSeries.Clear();

            // Clear histogram series.
            this._histogramNegativeStrongSeries.Lines = new ElvaRo.WinForms.Charting.SegmentLine[0];
            this._histogramNegativeWeakSeries.Lines = new ElvaRo.WinForms.Charting.SegmentLine[0];
            
            this._histogramPositiveStrongSeries.Lines = new ElvaRo.WinForms.Charting.SegmentLine[0];
            this._histogramPositiveWeakSeries.Lines = new ElvaRo.WinForms.Charting.SegmentLine[0];

            // All four arrays must be present; otherwise only the value labels are changed, in the
            // else branch.
            if (priceSource != null &&
                macdRaw != null &&
                signalRaw != null &&
                histogram != null)
            {
                // This array has indexes as time, and values as macd raw (and offset).
                double[] indexArray1 = new double[macdRaw.Length];

                // indexArray1 holds one X value per MACD value, taken from priceSource.
                for (int i = 0; i < macdRaw.Length; i++)
                {
                    // X positions are the price X values the MACD warm-up gap plus any source gap
                    // further on. priceSource must hold that many more than macdRaw.Length
                    // values.
                    indexArray1[i] = priceSource[i + this._macdOffset + this._offset];
                }

                this._histogramStrengths = histogram;
                // The MACD values are plotted against the X values from the price source.
                this._macdLineSeries.AddPoints(indexArray1, macdRaw, false);

                // This array has indexes as time, and values as signal raw (and offset).
                var sizeDifference = macdRaw.Length - signalRaw.Length;
                // The signal is shorter than MACD, so it is aligned to the tail: with 75 MACD and
                // 67 signal values, sizeDifference is 8 and indexArray1[8..74] are copied.
                var indexArray2 = new double[signalRaw.Length];
                System.Array.Copy(indexArray1, sizeDifference, indexArray2, 0, signalRaw.Length);
                this._signalLineSeries.AddPoints(indexArray2, signalRaw, false);

                // This array has indexes as time, and values as histogram (and offset).
                sizeDifference = macdRaw.Length - histogram.Length;
                // The histogram is aligned to the tail of the MACD X values the same way as the
                // signal.
                var indexArray3 = new double[histogram.Length];
                // The following lines read indexArray3 at index 0 and at its last index, so an
                // empty histogram throws here instead of drawing nothing.
                System.Array.Copy(indexArray1, sizeDifference, indexArray3, 0, histogram.Length);

                // Histogram indexes (on axis) are from indexArray3.
                // Histogram values for line series are histogram array.
                this._barsGeometryManager.FirstX = indexArray3[0];
                this._barsGeometryManager.LastX = indexArray3[indexArray3.Length - 1];
                // Count is the number of histogram bars; GetCorrentWidth divides by Count - 1.
                this._barsGeometryManager.Count = histogram.Length;

                var positivePoints = new List<ElvaRo.WinForms.Charting.PointDouble2D>();
                var positiveWeakPoints = new List<ElvaRo.WinForms.Charting.PointDouble2D>();
                var negativeStrongPoints = new List<ElvaRo.WinForms.Charting.PointDouble2D>();
                var negativeWeakPoints = new List<ElvaRo.WinForms.Charting.PointDouble2D>();
                // A new cache object is built on each pass, so anyone still holding the previous
                // one keeps the old values.
                this._histogramCache = new LineCollectionData();
                this._histogramCache.xValues = indexArray3;
                this._histogramCache.yValues = histogram;
                // Every slot is filled in the loop below, one series per bar.
                this._histogramCache.lineCollections = new ElvaRo.WinForms.Charting.SeriesXY.LineCollection[histogram.Length];
                
                for (var i = 0; i < histogram.Length; ++i)
                {
                    double currentValue = histogram[i];
                    var point = new ElvaRo.WinForms.Charting.PointDouble2D(indexArray3[i], currentValue);

                    // Zero counts as positive. Example: [-1, -2, -1.5, 0, 0.5, 0.3] gives negative
                    // weak, negative strong, negative weak, positive strong, positive strong,
                    // positive weak.
                    if (currentValue < 0)
                    {
                        // Strong negative means the bar went deeper than the one before; the first
                        // bar has no predecessor and is always weak.
                        if (i > 0 && currentValue < histogram[i - 1])
                        {
                            negativeStrongPoints.Add(point);
                            this._histogramCache.lineCollections[i] = this._histogramNegativeStrongSeries;
                        }
                        else
                        {
                            negativeWeakPoints.Add(point);
                            this._histogramCache.lineCollections[i] = this._histogramNegativeWeakSeries;
                        }
                    }
                    else
                    {
                        // Strong positive means a strict rise over the previous bar; an equal
                        // value counts as weak.
                        if (i > 0 && currentValue > histogram[i - 1])
                        {
                            positivePoints.Add(point);
                            this._histogramCache.lineCollections[i] = this._histogramPositiveStrongSeries;
                        }
                        else
                        {
                            positiveWeakPoints.Add(point);
                            this._histogramCache.lineCollections[i] = this._histogramPositiveWeakSeries;
                        }
                    }
                }

                // Each bucket is turned into vertical bars with 0.0 as the base value passed to
                // the routine, matching the zero line.
                this._histogramPositiveStrongSeries.Lines = ChartRoutines.MakeLineCollectionVerticalBars(0.0, positivePoints);
                // The width comes from the caller in pixels, and the same width is used for all
                // four buckets.
                this._histogramPositiveStrongSeries.LineStyle.Width = (double)barWidthInPixels;

                this._histogramPositiveWeakSeries.Lines = ChartRoutines.MakeLineCollectionVerticalBars(0.0, positiveWeakPoints);
                this._histogramPositiveWeakSeries.LineStyle.Width = (double)barWidthInPixels;

                this._histogramNegativeStrongSeries.Lines = ChartRoutines.MakeLineCollectionVerticalBars(0.0, negativeStrongPoints);
                this._histogramNegativeStrongSeries.LineStyle.Width = (double)barWidthInPixels;

                this._histogramNegativeWeakSeries.Lines = ChartRoutines.MakeLineCollectionVerticalBars(0.0, negativeWeakPoints);
                this._histogramNegativeWeakSeries.LineStyle.Width = (double)barWidthInPixels;
                
                // The labels show the last MACD and last signal values.
                this._macdLineValueManager.SetValueLabelPositionAndText(macdRaw[macdRaw.Length - 1]);
                this._signalLineValueManager.SetValueLabelPositionAndText(signalRaw[signalRaw.Length - 1]);
            }
            else
            {
                // When any array is missing, both labels receive double.MaxValue instead of a real
                // value.
                this._macdLineValueManager.SetValueLabelPositionAndText(double.MaxValue);
                this._signalLineValueManager.SetValueLabelPositionAndText(double.MaxValue);
            }

            // This repaints the appearance after the series contents change.
            this.Update(IndicatorUpdateFlags.Appearance);
            
            // Every indicator in the owner's list receives OnSourceUpdated(this) after the series
            // hold the new values, which is what GetIndicatorValues reads for dependants.
            foreach (Indicator otherIndicator in this._owner.Indicators)
            {
               otherIndicator.OnSourceUpdated(this);
            }

            bool whatever = false;
            // This fits the segment's Y axis to the new data; the flag Fit returns is not used.
            this._segmentYAxis.Fit(0, out whatever, false, false);
        }

        /// <summary>
        /// Applies the same label style to both value labels; they must already exist.
        /// </summary>
        internal override void ApplyValueLabelStyle(ValueLabelType valueLabelType)
        {
            this._macdLineValueManager.SetValueLabelType(valueLabelType);
            this._signalLineValueManager.SetValueLabelType(valueLabelType);
        }

        /// <summary>
        /// Only the first histogram series is checked, since ConstructObjects creates all four
        /// together.
        /// </summary>
        void IBarSeries_MACD.SetLineWidth(float newWidth)
        {
            if (this._histogramPositiveStrongSeries == null)
            {
                return;
            }
            
            // Rounded up to a whole width, e.g. 2.3 becomes 3, and applied to all four buckets.
            float tempWidth = (float)Math.Ceiling(newWidth);
            this._histogramPositiveStrongSeries.LineStyle.Width = (double)tempWidth;
            this._histogramPositiveWeakSeries.LineStyle.Width = (double)tempWidth;
            this._histogramNegativeStrongSeries.LineStyle.Width = (double)tempWidth;
            this._histogramNegativeWeakSeries.LineStyle.Width = (double)tempWidth;
        }

        /// <summary>
        /// Returns the average pixel distance between neighbouring histogram bars, clamped to 1 to
        /// 10.
        /// </summary>
        float IBarSeries_MACD.GetCorrentWidth()
        {
            if (this._axisX == null)
            {
                return 0.0f;
            }
            
            // Example: first bar at coordinate 100, last at 500, Count 101 gives 400 / 100 = 4
            // pixels. Count must be at least 2 for the divisor to be non-zero.
            float result = (float)(this._axisX.ValueToCoord(this._barsGeometryManager.LastX, true) -
                this._axisX.ValueToCoord(this._barsGeometryManager.FirstX, true)) /
                (this._barsGeometryManager.Count - 1);
            
            // Wide spacing, e.g. 25 pixels, is capped to 10.
            if (result > 10)
            {
                result = 10;
            }
            
            // Crowded bars, e.g. 0.4 pixels, are raised to 1.
            if (result < 1)
            {
                result = 1;
            }
            
            return result;
        }
        
        /// <summary>
        /// Despite the name, this sets both the colour-bar fill colour and its title text.
        /// </summary>
        void IBarSeries_MACD.SetTitle(LcDrawing.Color color, string name)
        {
            this._histogramColorBar.Fill.Color = color;
            this._histogramColorBar.Title.Text = name;
        }

        bool IBarSeries_MACD.IsActive()
        {
            // This indicator always reports itself active to IBarSeries_MACD callers.
            return true;
        }

        LineCollectionData IBarSeries_MACD.GetVerticalBarsData()
        {
            // This is null until the first Update with complete data.
            return this._histogramCache;
        }
        
        /// <summary>
        /// Gets the indicator data.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            // The order is MACD, signal, histogram; an index from a dependant indicator refers to
            // this order, and Calculate above falls back to index 0 when it is out of range.
            return new double[][] { this._macdLineSeries.GetYValues(), this._signalLineSeries.GetYValues(), this._histogramStrengths };
        }

        /// <summary>
        /// Returns how many values are "hidden" at the beginning.
        /// </summary>
        /// <param name="series">The series for which to determine.</param>
        /// <returns>The number of points the indicator has not created yet.</returns>
        internal override int GetBufferSize(ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY series = null)
        {
            // Maps each series to its leading gap. A null argument matches the histogram branch
            // only while the series fields are still null; after construction it returns 0.
            if (series == this._histogramPositiveStrongSeries ||
                series == this._histogramPositiveWeakSeries ||
                series == this._histogramNegativeWeakSeries ||
                series == this._histogramNegativeStrongSeries)
            {
                return this._signalOffset;
            }
            else if (series == this._signalLineSeries)
            {
                // The signal line uses the offset that Calculate took from the signal output
                // length.
                return this._ShortAndLongOffset;
            }
            else if (series == this._macdLineSeries)
            {
                return this._macdOffset;
            }
            
            // Any series not owned by this indicator has no hidden leading values.
            return 0;
        }

        /// <summary>
        /// Returns the series title for a given series belonging to the indicator.
        /// </summary>
        /// <param name="series">The series.</param>
        /// <returns>The title.</returns>
        internal override string GetCursorTitle(ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY series)
        {
            // Picks the title for a cursor readout; all four histogram buckets share
            // HistogramTitle.
            if (series == this._histogramPositiveStrongSeries ||
                series == this._histogramPositiveWeakSeries ||
                series == this._histogramNegativeWeakSeries ||
                series == this._histogramNegativeStrongSeries)
            {
                return this.HistogramTitle;
            }
            else if (series == this._signalLineSeries)
            {
                return this.SignalTitle;
            }
            else if (series == this._macdLineSeries)
            {
                return this.MacdTitle;
            }

            // Series not owned here, such as the colour bar or base line, get the indicator Title.
            return this.Title;
        }

        #region Properties
        /// <summary>
        /// Gets/Sets MACD line title.
        /// </summary>
        [Description("MACD line title")]
        [DefaultValue(_defaultMacdLineTitle)]
        public string MacdTitle
        {
            get
            {
                return this._macdTitle;
            }
            
            set
            {
                // The field is stored first so the repaint reads the new title.
                this._macdTitle = value;
                // The same seven-object check guards every setter: before construction the value
                // is only stored, and ConstructObjects or later repaints use it.
                if ((this._macdLineSeries != null) && (this._signalLineSeries != null) && (this._zeroHistogramLine != null) && (this._histogramPositiveStrongSeries != null) && (this._histogramPositiveWeakSeries != null) && (this._histogramNegativeWeakSeries != null) && (this._histogramNegativeStrongSeries != null))
                {
                    this.Update(IndicatorUpdateFlags.Appearance);
                }
            }
        }
        
        /// <summary>
        /// Gets/Sets Signal line title.
        /// </summary>
        [Description("Signal line title")]
        [DefaultValue(_defaultSignalTitle)]
        public string SignalTitle
        {
            get
            {
                return this._signalTitle;
            }
            
            set
            {
                this._signalTitle = value;
                if ((this._macdLineSeries != null) && (this._signalLineSeries != null) && (this._zeroHistogramLine != null) && (this._histogramPositiveStrongSeries != null) && (this._histogramPositiveWeakSeries != null) && (this._histogramNegativeWeakSeries != null) && (this._histogramNegativeStrongSeries != null))
                {
                    this.Update(IndicatorUpdateFlags.Appearance);
                }
            }
        }

        /// <summary>
        /// Gets/Sets Histogram title.
        /// </summary>
        [Description("Histogram title")]
        [DefaultValue(_defaultHistogramTitle)]
        public string HistogramTitle
        {
            get
            {
                return this._histogramTitle;
            }
            
            set
            {
                this._histogramTitle = value;
                if ((this._macdLineSeries != null) && (this._signalLineSeries != null) && (this._zeroHistogramLine != null) && (this._histogramPositiveStrongSeries != null) && (this._histogramPositiveWeakSeries != null) && (this._histogramNegativeWeakSeries != null) && (this._histogramNegativeStrongSeries != null))
                {
                    this.Update(IndicatorUpdateFlags.Appearance);
                }
            }
        }

        /// <summary>
        /// Gets/Sets the long period count.
        /// </summary>
        [Description("Gets or sets the long period count.")]
        [DefaultValue(_defaultLongPeriodPopularCount)]
        public int LongPeriodCount
        {
            get
            {
                return this._longPeriodCount;
            }
            
            set
            {
                // Periods below 1 are raised to 1, e.g. 0 or -5 becomes 1; nothing here keeps the
                // short period below the long one.
                if (value < 1)
                {
                    value = 1;
                }
                
                this._longPeriodCount = value;
                if ((this._macdLineSeries != null) && (this._signalLineSeries != null) && (this._zeroHistogramLine != null) && (this._histogramPositiveStrongSeries != null) && (this._histogramPositiveWeakSeries != null) && (this._histogramNegativeWeakSeries != null) && (this._histogramNegativeStrongSeries != null))
                {
                    // A period change requests a data update rather than an appearance one.
                    this.Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        /// <summary>
        /// Gets/Sets the short period count.
        /// </summary>
        [Description("Gets or sets the short period count.")]
        [DefaultValue(_defaultShortPeriodPopularCount)]
        public int ShortPeriodCount
        {
            get
            {
                return this._shortPeriodCount;
            }
            
            set
            {
                // Clamped the same way as the long period.
                if (value < 1)
                {
                    value = 1;
                }
                
                this._shortPeriodCount = value;
                if ((this._macdLineSeries != null) && (this._signalLineSeries != null) && (this._zeroHistogramLine != null) && (this._histogramPositiveStrongSeries != null) && (this._histogramPositiveWeakSeries != null) && (this._histogramNegativeWeakSeries != null) && (this._histogramNegativeStrongSeries != null))
                {
                    this.Update(IndicatorUpdateFlags.Data);
                }
            }
        }


        /// <summary>
        /// Gets/Sets the period count for Signal.
        /// </summary>
        [Description("Gets or sets the period count for Signal.")]
        [DefaultValue(_defaultSignalPeriodPopularCount)]
        public int SignalPeriodCount
        {
            get
            {
                return this._signalPeriodCount;
            }
            
            set
            {
                // Clamped the same way as the other periods.
                if (value < 1)
                {
                    value = 1;
                }
                
                this._signalPeriodCount = value;
                if ((this._macdLineSeries != null) && (this._signalLineSeries != null) && (this._zeroHistogramLine != null) && (this._histogramPositiveStrongSeries != null) && (this._histogramPositiveWeakSeries != null) && (this._histogramNegativeWeakSeries != null) && (this._histogramNegativeStrongSeries != null))
                {
                    this.Update(IndicatorUpdateFlags.Data);
                }
            }
        }
        
        /// <summary>
        /// Gets/Sets the width of the MACD and Signal lines.
        /// </summary>
        [Description("Gets or sets the width of the MACD and Signal lines.")]
        [DefaultValue(_defaultLineWidth)]
        public double LineWidth
        {
            get
            {
                return this._lineWidth;
            }
            
            set
            {
                // No lower bound is applied to the width.
                this._lineWidth = value;

                if ((this._macdLineSeries != null) && (this._signalLineSeries != null) && (this._zeroHistogramLine != null) && (this._histogramPositiveStrongSeries != null) && (this._histogramPositiveWeakSeries != null) && (this._histogramNegativeWeakSeries != null) && (this._histogramNegativeStrongSeries != null))
                {
                    // The lambda captures value, so the new width is applied even though the field
                    // is already set.
                    this.ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(this._macdLineSeries, value, this.MacdLineColor);
                        ChartRoutines.UpdateLineAndPointStyle(this._signalLineSeries, value, this.SignalLineColor);
                        this.Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary>
        /// Gets/Sets the MACD line color.
        /// </summary>
        [Description("Gets or sets the MACD line color.")]
        public LcDrawing.Color MacdLineColor
        {
            get
            {
                return this._macdLineColor;
            }
           
            set
            {
                // The line colour and the MACD value-label colour are kept in step.
                this._macdLineColor = value;
                if ((this._macdLineSeries != null) && (this._signalLineSeries != null) && (this._zeroHistogramLine != null) && (this._histogramPositiveStrongSeries != null) && (this._histogramPositiveWeakSeries != null) && (this._histogramNegativeWeakSeries != null) && (this._histogramNegativeStrongSeries != null))
                {
                    this.ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(this._macdLineSeries, this.LineWidth, value);
                        // The label colour follows the line colour so the two match.
                        this._macdLineValueManager.SetValueLabelColor(value);
                        this.Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary>
        /// Gets/Sets the Signal line color.
        /// </summary>
        [Description("Gets or sets the Signal line color.")]
        public LcDrawing.Color SignalLineColor
        {
            get
            {
                return this._signalLineColor;
            }
            
            set
            {
                // The signal line and its value label are recoloured together.
                this._signalLineColor = value;
                if ((this._macdLineSeries != null) && (this._signalLineSeries != null) && (this._zeroHistogramLine != null) && (this._histogramPositiveStrongSeries != null) && (this._histogramPositiveWeakSeries != null) && (this._histogramNegativeWeakSeries != null) && (this._histogramNegativeStrongSeries != null))
                {
                    this.ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(this._signalLineSeries, this.LineWidth, value);
                        this._signalLineValueManager.SetValueLabelColor(value);
                        this.Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary>
        /// Gets/Sets the base line color.
        /// </summary>
        [Description("Gets or sets the base line color.")]
        public LcDrawing.Color BaseLineColor
        {
            get
            {
                return this._baseLineColor;
            }
            
            set
            {
                // Only the zero base line uses this colour.
                this._baseLineColor = value;
                if ((this._macdLineSeries != null) && (this._signalLineSeries != null) && (this._zeroHistogramLine != null) && (this._histogramPositiveStrongSeries != null) && (this._histogramPositiveWeakSeries != null) && (this._histogramNegativeWeakSeries != null) && (this._histogramNegativeStrongSeries != null))
                {
                    this.ApplyIfConstructed(() =>
                    {
                        this._zeroHistogramLine.LineStyle.Color = value;
                        this.Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary>
        /// Gets/Sets the positive strong color for Histogram.
        /// </summary>
        [Description("Gets or sets the positive strong color for Histogram.")]
        public LcDrawing.Color HistogramPositiveStrongColor
        {
            get
            {
                return this._histogramPositiveStrongColor;
            }
            
            set
            {
                // Recolours the series of rising positive bars; bars keep their bucket until the
                // next Update.
                this._histogramPositiveStrongColor = value;
                if ((this._macdLineSeries != null) && (this._signalLineSeries != null) && (this._zeroHistogramLine != null) && (this._histogramPositiveStrongSeries != null) && (this._histogramPositiveWeakSeries != null) && (this._histogramNegativeWeakSeries != null) && (this._histogramNegativeStrongSeries != null))
                {
                    this.ApplyIfConstructed(() =>
                    {
                        this._histogramPositiveStrongSeries.LineStyle.Color = value;
                        this.Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary>
        /// Gets/Sets the positive weak color for Histogram.
        /// </summary>
        [Description("Gets or sets the positive weak color for Histogram.")]
        public LcDrawing.Color HistogramPositiveWeakColor
        {
            get
            {
                return this._histogramPositiveWeakColor;
            }
            
            set
            {
                // Recolours the series of non-rising positive bars.
                this._histogramPositiveWeakColor = value;
                if ((this._macdLineSeries != null) && (this._signalLineSeries != null) && (this._zeroHistogramLine != null) && (this._histogramPositiveStrongSeries != null) && (this._histogramPositiveWeakSeries != null) && (this._histogramNegativeWeakSeries != null) && (this._histogramNegativeStrongSeries != null))
                {
                    this.ApplyIfConstructed(() =>
                    {
                        this._histogramPositiveWeakSeries.LineStyle.Color = value;
                        this.Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary>
        /// Gets/Sets the negative strong color for Histogram.
        /// </summary>
        [Description("Gets or sets the negative strong color for Histogram.")]
        public LcDrawing.Color HistogramNegativeStrongColor
        {
            get
            {
                return this._histogramNegativeStrongColor;
            }
            
            set
            {
                // Recolours the series of deepening negative bars.
                this._histogramNegativeStrongColor = value;
                if ((this._macdLineSeries != null) && (this._signalLineSeries != null) && (this._zeroHistogramLine != null) && (this._histogramPositiveStrongSeries != null) && (this._histogramPositiveWeakSeries != null) && (this._histogramNegativeWeakSeries != null) && (this._histogramNegativeStrongSeries != null))
                {
                    this.ApplyIfConstructed(() =>
                    {
                        this._histogramNegativeStrongSeries.LineStyle.Color = value;
                        this.Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary>
        /// Gets/Sets the negative weak color for Histogram.
        /// </summary>
        [Description("Gets or sets the negative weak color for Histogram.")]
        public LcDrawing.Color HistogramNegativeWeakColor
        {
            get
            {
                return this._histogramNegativeWeakColor;
            }
            
            set
            {
                // Recolours the series of non-deepening negative bars.
                this._histogramNegativeWeakColor = value;
                if ((this._macdLineSeries != null) && (this._signalLineSeries != null) && (this._zeroHistogramLine != null) && (this._histogramPositiveStrongSeries != null) && (this._histogramPositiveWeakSeries != null) && (this._histogramNegativeWeakSeries != null) && (this._histogramNegativeStrongSeries != null))
                {
                    this.ApplyIfConstructed(() =>
                    {
                        this._histogramNegativeWeakSeries.LineStyle.Color = value;
                        this.Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary>
        /// Gets/Sets whether the indicator is clipped to the segment it originates from.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get
            {
                return this._limitYToStackSegment;
            }
            set
            {
                // The new value goes to the MACD line, signal line, base line, all four histogram
                // buckets and both value labels.
                this._limitYToStackSegment = value;
                if ((this._macdLineSeries != null) && (this._signalLineSeries != null) && (this._zeroHistogramLine != null) && (this._histogramPositiveStrongSeries != null) && (this._histogramPositiveWeakSeries != null) && (this._histogramNegativeWeakSeries != null) && (this._histogramNegativeStrongSeries != null))
                {
                    this.ApplyIfConstructed(() =>
                    {
                        this._macdLineSeries.LimitYToStackSegment = this._signalLineSeries.LimitYToStackSegment = this._zeroHistogramLine.LimitYToStackSegment = value;
                        this._histogramPositiveStrongSeries.LimitYToStackSegment = this._histogramPositiveWeakSeries.LimitYToStackSegment = value;
                        this._histogramNegativeStrongSeries.LimitYToStackSegment = this._histogramNegativeWeakSeries.LimitYToStackSegment = value;
                        // The value labels follow the same out-of-bounds rule so they do not
                        // appear where the clipped lines are hidden.
                        this._macdLineValueManager.SetVisibilityOfYOutofBoundsValue(value);
                        this._signalLineValueManager.SetVisibilityOfYOutofBoundsValue(value);
                        this.Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
        #endregion Properties
    }
}

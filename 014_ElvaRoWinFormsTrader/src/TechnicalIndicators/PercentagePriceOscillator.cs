/*
 * Computes the Percentage Price Oscillator and draws it in its own chart segment as a PPO line, a
 * signal line and a histogram, with a zero line and two value labels. AttachToChart takes the
 * owner's X axis and builds every chart object once. calculateOutputValues picks the input series,
 * runs TechnicalAnalysisRoutines.CalculatePercentagePriceOscillator and records how much shorter
 * each output is than the input. updateIndicatorValuesToView uses those offsets to line the
 * outputs up with the X values, fills the series, tells the owner's indicators and refits the Y
 * axis. Property setters store their value and touch chart objects only once those exist.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// The IBarSeries_MACD members let callers read and set the histogram bar width, set the legend
    /// title and colour, and fetch the bar data.
    /// </summary>
    public class PercentagePriceOscillator : SegmentIndicator, IBarSeries_MACD
    {
        #region Constants

        /// <summary>
        /// Default short, long and signal periods; the period setters raise any value below 1 to 1.
        /// </summary>
        private const int defaultSignalPeriodCount = 9;
        private const int defaultShortPeriodCount = 12;
        private const int defaultLongPeriodCount = 26;
        private const double defaultLineWidth = 2d;
        #endregion

        #region Variables
        /// <summary>
        /// Count of input points before the first PPO value: input length minus PPO output length.
        /// It is set by calculateOutputValues and returned by GetBufferSize for the PPO line.
        /// </summary>
        internal int _ppoOutputOffset;
        /// <summary>
        /// Same kind of gap for the signal output, returned by GetBufferSize for the signal line.
        /// </summary>
        internal int _ppoSignalOutputOffset;
        /// <summary>
        /// Same kind of gap for the histogram output, returned by GetBufferSize for the histogram
        /// series.
        /// </summary>
        internal int _ppoHistogramOutputOffset;
        /// <summary>
        /// First X, last X and bar count of the current histogram, written in
        /// updateIndicatorValuesToView and read by GetCorrentWidth.
        /// </summary>
        internal VerticalBarsStat _barsStat;
        /// <summary>
        /// Histogram X and Y arrays from the last successful update, handed out by
        /// GetVerticalBarsData; it stays null until such an update.
        /// </summary>
        internal LineCollectionData _barsMinMaxStat;
        private AxisX _axisX;
        private PointLineSeries _ppoLineSeries;
        private PointLineSeries _signalLineSeries;
        /// <summary>
        /// The histogram is drawn as a collection of vertical line segments, not as a bar series.
        /// </summary>
        private LineCollection _histogramSeries;
        internal ConstantLine _zeroLine;
        /// <summary>
        /// Receives no points here; it only carries the fill colour and title that SetTitle
        /// changes.
        /// </summary>
        private BarSeries _barTitleSeries;
        internal ValueLabel _mainLegend;
        internal ValueLabel _signalLegend;
        private const string PpoDefaultTitle = "PPO";
        private const string PpoDefaultSignalTitle = "Signal";
        private const string PpoDefaultHistogramTitle = "Histogram PPO - Signal";

        internal string _signalTitle = PpoDefaultSignalTitle;
        internal string _histogramTitle = PpoDefaultHistogramTitle;
        internal int _longPeriodCount = defaultLongPeriodCount;
        internal int _shortPeriodCount = defaultShortPeriodCount;
        internal int _signalPeriodCount = defaultSignalPeriodCount;
        internal double _lineWidth = defaultLineWidth;
        internal Color _ppoLineColor = Definitions.AppearanceSettings.IndicatorCyan;
        internal Color _signalLineColor = Definitions.AppearanceSettings.IndicatorSignalLight;
        internal Color _historgramColor = Definitions.AppearanceSettings.MacdHistogramPositiveWeak;
        internal bool _limitYToStackSegment = true;
        #endregion

        /// <summary>
        /// Setters run here before any chart object exists, so their null checks make them only
        /// store the values.
        /// </summary>
        public PercentagePriceOscillator()
            : base(null, null)
        {
            Title = PpoDefaultTitle;
            SignalTitle = PpoDefaultSignalTitle;
            HistogramTitle = PpoDefaultHistogramTitle;
            PPOLineColor = Definitions.AppearanceSettings.IndicatorCyan;
            SignalLineColor = Definitions.AppearanceSettings.IndicatorSignalLight;
            HistogramColor = Definitions.AppearanceSettings.MacdHistogramPositiveWeak;
        }

        /// <summary>
        /// The base call runs first; the X axis is then read from the owner, and the chart objects
        /// are built last because they need it.
        /// </summary>
        internal override void AttachToChart(TradingChart chart)
        {
            base.AttachToChart(chart);

            _axisX = _owner._xAxis;

            constructIndicatorObjects();
        }

        /// <summary>
        /// Constructs all the indicator objects that are used to draw the lines and perform visualization.
        /// </summary>
        private void constructIndicatorObjects()
        {
            // Every series shares the owner's X axis and this segment's Y axis; Tag points back to
            // this indicator.
            _ppoLineSeries = new PointLineSeries(_view, this._axisX, this._segmentYAxis);
            _ppoLineSeries.Tag = this;
            _ppoLineSeries.Title.Text = Title;
            _ppoLineSeries.AllowUserInteraction = false;
            _view.PointLineSeries.Add(_ppoLineSeries);

            _signalLineSeries = new PointLineSeries(_view, this._axisX, this._segmentYAxis);
            _signalLineSeries.Tag = this;
            _signalLineSeries.Title.Text = SignalTitle;
            _signalLineSeries.AllowUserInteraction = false;
            _view.PointLineSeries.Add(_signalLineSeries);

            _histogramSeries = new LineCollection(_view, this._axisX, this._segmentYAxis);
            _histogramSeries.Tag = this;
            _histogramSeries.Title.Text = Title;
            _histogramSeries.AllowUserInteraction = false;
            // Behind keeps the histogram under the PPO and signal lines.
            _histogramSeries.Behind = true;
            _histogramSeries.LineStyle.Color = HistogramColor;
            _view.LineCollections.Add(_histogramSeries);

            _barTitleSeries = new BarSeries(_view, this._axisX, this._segmentYAxis);
            _barTitleSeries.Fill.Style = RectFillStyle.ColorOnly;
            _barTitleSeries.Fill.GradientFill = GradientFill.Solid;
            _barTitleSeries.Fill.Color = HistogramColor;
            _barTitleSeries.AllowUserInteraction = false;
            _view.BarSeries.Add(_barTitleSeries);

            // Horizontal reference line at 0, kept out of the legend box.
            _zeroLine = new ConstantLine(_view, this._axisX, this._segmentYAxis);
            _zeroLine.LineStyle.Width = 2d;
            _zeroLine.LineStyle.Color = Definitions.AppearanceSettings.BasicLine;
            _zeroLine.AllowUserInteraction = false;
            _zeroLine.Value = 0d;
            _zeroLine.ShowInLegendBox = false;
            _zeroLine.Title.Text = Definitions.GridlineTitle;
            _view.ConstantLines.Add(_zeroLine);

            _segmentYAxis.Title.Text = Title;

            ChartRoutines.UpdateLineAndPointStyle(_ppoLineSeries, LineWidth, PPOLineColor);
            ChartRoutines.UpdateLineAndPointStyle(_signalLineSeries, LineWidth, SignalLineColor);

            // All four drawn objects take the same clipping setting.
            _histogramSeries.LimitYToStackSegment = _zeroLine.LimitYToStackSegment = LimitYToStackSegment;
            _signalLineSeries.LimitYToStackSegment = _ppoLineSeries.LimitYToStackSegment = LimitYToStackSegment;

            // Both value labels go into the owner's indicator panes and start in the line colours.
            _mainLegend = new ValueLabel(_owner, this._axisX, this._segmentYAxis);
            _mainLegend.SetValueLabelColor(PPOLineColor);
            _mainLegend.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_mainLegend);

            _signalLegend = new ValueLabel(_owner, this._axisX, this._segmentYAxis);
            _signalLegend.SetValueLabelColor(SignalLineColor);
            _signalLegend.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_signalLegend);

            // Set only after every object above exists.
            _objectsConstructed = true;
        }

        /// <summary>
        /// Destroys all the constructed indicator objects
        /// </summary>
        internal override void RemoveIndicator()
        {
            // Each object leaves its view collection before it is disposed; the base removal runs
            // last.
            _view.PointLineSeries.Remove(_ppoLineSeries);
            _ppoLineSeries.Dispose();

            _view.PointLineSeries.Remove(_signalLineSeries);
            _signalLineSeries.Dispose();

            _view.LineCollections.Remove(_histogramSeries);
            _histogramSeries.Dispose();

            _view.BarSeries.Remove(_barTitleSeries);
            _barTitleSeries.Dispose();

            _view.ConstantLines.Remove(_zeroLine);
            _zeroLine.Dispose();

            _mainLegend.Dispose();
            _signalLegend.Dispose();

            base.RemoveIndicator();
        }

        /// <summary>
        /// Input precedence: a source indicator's output, else the chosen OHLC field of the owner's
        /// data, else the sourceValues argument. The offsets are measured against the length of the
        /// array passed in.
        /// </summary>
        internal bool calculateOutputValues(
            double[] sourceValues,
            int shortPeriodCount,
            int longPeriodCount,
            int signalPeriodCount,
            out double[] ppoOutputValues,
            out double[] ppoSignalOutputValues,
            out double[] ppoHistogramOutputValues)
        {
            int sourcelength = sourceValues.Length;
            // Reset so a field or plain input has no inherited shift; a source indicator replaces
            // it with its own offset.
            _offset = 0;
            if (this._sourceIndicator != null)
            {
                double[][] indicatorValues = _sourceIndicator.GetIndicatorValues();
                // An out-of-range index falls back to the first output. Example: the source
                // returns 3 arrays and _sourceIndex is 3, so 3 + 1 > 3 and index 0 is used.
                if (_sourceIndex < 0 || _sourceIndex + 1 > indicatorValues.Length)
                {
                    _sourceIndex = 0;
                }
                sourceValues = indicatorValues[_sourceIndex];
                _offset = _sourceIndicator._offset;
            }
            else if (this._sourceField != null)
            {
                OhlcData[] data = _owner.GetCurrentData();
                // A field value with no case here leaves the passed-in values in use.
                switch (_sourceField)
                {
                    case OhlcField.Open:
                        sourceValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(data);
                        break;
                    case OhlcField.High:
                        sourceValues = OhlcDataRoutines.GetHighValuesFromOhlcData(data);
                        break;
                    case OhlcField.Low:
                        sourceValues = OhlcDataRoutines.GetLowValuesFromOhlcData(data);
                        break;
                    case OhlcField.Close:
                        sourceValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(data);
                        break;
                    case OhlcField.Volume:
                        sourceValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data);
                        break;
                    case OhlcField.OpenInterest:
                        sourceValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data);
                        break;
                }
            }

            // Cleared before the call so a failed calculation leaves null outputs.
            ppoOutputValues = null;
            ppoSignalOutputValues = null;
            ppoHistogramOutputValues = null;

            if (TechnicalAnalysisRoutines.CalculatePercentagePriceOscillator(
                    sourceValues,
                    shortPeriodCount,
                    longPeriodCount,
                    signalPeriodCount,
                    out ppoOutputValues,
                    out ppoSignalOutputValues, out ppoHistogramOutputValues))
            {
                // Example: 100 input points with PPO, signal and histogram lengths of 75, 67 and
                // 67 give offsets of 25, 33 and 33.
                _ppoOutputOffset = sourcelength - ppoOutputValues.Length;
                _ppoSignalOutputOffset = sourcelength - ppoSignalOutputValues.Length;
                _ppoHistogramOutputOffset = sourcelength - ppoHistogramOutputValues.Length;

                return true;
            }
            // On failure all offsets return to 0, so GetBufferSize reports no gap.
            _ppoOutputOffset = 0;
            _ppoSignalOutputOffset = 0;
            _ppoHistogramOutputOffset = 0;
            return false;
        }

        /// <summary>
        /// sourceValues are used as X coordinates. Every output array is placed against them by the
        /// stored offsets, so calculateOutputValues must have run on the same data.
        /// </summary>
        internal void updateIndicatorValuesToView(double[] sourceValues, double[] ppoValues, double[] signalValues, double[] histogramValues, float barWidth)
        {
            // Cleared first so missing data leaves the segment empty instead of stale.
            this._ppoLineSeries.Clear();
            this._signalLineSeries.Clear();
            _histogramSeries.Lines = new SegmentLine[0];

            // Needs all four arrays; when any is null, nothing is drawn and the labels get a
            // placeholder.
            if (sourceValues != null && ppoValues != null && signalValues != null && histogramValues != null)
            {
                // X values for the PPO line, one per PPO value.
                var updatedSourceValues = new double[ppoValues.Length];
                for (int i = 0; i < ppoValues.Length; i++)
                {
                    // Goes _ppoOutputOffset on so each PPO value sits at the x of the source bar it
                    // was computed from. Example: 100 source points and 75 PPO values give an
                    // offset of 25, so PPO[0] is drawn at x = sourceValues[25]. _offset then
                    // adds the offset of any source indicator.
                    updatedSourceValues[i] = sourceValues[i + _ppoOutputOffset + _offset];
                }

                _ppoLineSeries.AddPoints(updatedSourceValues, ppoValues, false);

                // The signal is taken to end on the same bar as the PPO, so its X values are the
                // tail of the PPO X values. Example: 75 PPO and 67 signal values give sourceOffset
                // 8, copying X[8..74].
                int l = signalValues.Length;
                var updatedSourceSignalValues = new double[l];

                int sourceOffset = ppoValues.Length - l;
                Array.Copy(updatedSourceValues, sourceOffset, updatedSourceSignalValues, 0, l);

                _signalLineSeries.AddPoints(updatedSourceSignalValues, signalValues, false);

                // The histogram X values are found the same way, from the tail of the PPO X
                // values.
                int k = histogramValues.Length;

                var updatedSourceHistogramValues = new double[k];
                sourceOffset = updatedSourceValues.Length - k;
                Array.Copy(updatedSourceValues, sourceOffset, updatedSourceHistogramValues, 0, k);
                // Indexing [0] and [k-1] needs at least one histogram value.
                _barsStat.FirstX = updatedSourceHistogramValues[0];
                _barsStat.LastX = updatedSourceHistogramValues[k-1];
                _barsStat.Count = k;

                // create verticalbars with line collection
                var lines = new List<PointDouble2D>();
                // Built fresh on each update; every entry refers to the one histogram series.
                _barsMinMaxStat = new LineCollectionData();
                _barsMinMaxStat.xValues = updatedSourceHistogramValues;
                _barsMinMaxStat.yValues = histogramValues;
                _barsMinMaxStat.lineCollections = new LineCollection[ k ];
                
                for (int i = 0; i < k; i++)
                {
                    double y = histogramValues[i];
                    var point = new PointDouble2D(updatedSourceHistogramValues[i], y);
                    lines.Add(point);
                    _barsMinMaxStat.lineCollections[ i ] = _histogramSeries;
                }
                // Each point becomes a vertical segment measured from a base value of 0, drawn
                // with the caller's bar width.
                _histogramSeries.Lines = ChartRoutines.MakeLineCollectionVerticalBars(0d, lines);
                _histogramSeries.LineStyle.Width = barWidth;
                // Labels show the most recent PPO and signal values.
                _mainLegend.SetValueLabelPositionAndText(ppoValues[ppoValues.Length - 1]);
                _signalLegend.SetValueLabelPositionAndText(signalValues[signalValues.Length - 1]);
            }
            else 
            {
                // double.MaxValue is passed in place of a value when there is no data.
                _mainLegend.SetValueLabelPositionAndText(double.MaxValue);
                _signalLegend.SetValueLabelPositionAndText(double.MaxValue);
            }

            // Every indicator of the owner, this one included, is told this indicator changed, so
            // indicators that use it as their source can recalculate. The Y axis is then refitted,
            // and its scaleChanged result is not used.
            Update(IndicatorUpdateFlags.Appearance);
            foreach (var ind in _owner.Indicators)
            {
                ind.OnSourceUpdated(this);
            }
            bool scaleChanged = false;
            _segmentYAxis.Fit(0, out scaleChanged, false, false);
        }
        internal override void ApplyValueLabelStyle(ValueLabelType tickerType)
        {
            // Both labels get the same style.
            _mainLegend.SetValueLabelType(tickerType);
            _signalLegend.SetValueLabelType(tickerType);
        }


        #region ILinesWidthCappingForBarSeriesSource

        void IBarSeries_MACD.SetLineWidth(float lineWidth)
        {
            // Rounded up to a whole width, so 2.3 becomes 3.
            var newlineWidth = (float)Math.Ceiling(lineWidth);
            _histogramSeries.LineStyle.Width = newlineWidth;
        }
        float IBarSeries_MACD.GetCorrentWidth()
        {
            // Pixel distance from the first to the last bar divided by the gaps between bars,
            // limited to 1 to 10. Example: 600 px over 61 bars gives 600 / 60 = 10, and 400 px
            // over 101 bars gives 4.
            var autoLineWidth = (float)(_axisX.ValueToCoord(_barsStat.LastX, true) - _axisX.ValueToCoord(_barsStat.FirstX, true)) / (_barsStat.Count - 1);
            if (autoLineWidth > 10f)
                autoLineWidth = 10f;
            if (autoLineWidth < 1f)
                autoLineWidth = 1f;
            return autoLineWidth;
        }

        void IBarSeries_MACD.SetTitle(Color color, string text)
        {
            // Only the title bar series changes; the histogram's own line colour stays as it is.
            _barTitleSeries.Fill.Color = color;
            _barTitleSeries.Title.Text = text;
        }

        bool IBarSeries_MACD.IsActive()
        {
            // This indicator always reports itself active.
            return true;
        }

        LineCollectionData IBarSeries_MACD.GetVerticalBarsData()
        {
            // Null until the first successful update.
            return _barsMinMaxStat;
        }
        #endregion


        #region GetIndicatorValues

        /// <summary>
        /// Values are read back from the drawn series in the order PPO, signal, histogram; a
        /// dependent indicator picks one of them by its source index. Histogram values are the BY
        /// end of each segment. The three arrays can differ in length, and GetBufferSize gives
        /// their offsets.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            var histogramValues = new double[_histogramSeries.Lines.Length];
            for (int i = 0; i < _histogramSeries.Lines.Length; i++)
            {
                histogramValues[i] = _histogramSeries.Lines[i].BY;
            }
            
            return new[] {
                this._ppoLineSeries.GetYValues(),
                this._signalLineSeries.GetYValues(),
                histogramValues
            };

        }

        #endregion
        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            // Each series reports its own offset; any other series, or null, gets 0.
            if (series == _histogramSeries)
            {
                return _ppoHistogramOutputOffset;
            }
            if (series == _signalLineSeries)
            {
                return _ppoSignalOutputOffset;
            }
            if( series == _ppoLineSeries )
            {
                return _ppoOutputOffset;
            }
            return 0;
        }

        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            // The PPO line, the zero line and any other series fall through to Title.
            if (series == _histogramSeries)
                return HistogramTitle;
            if (series == _signalLineSeries)
                return SignalTitle;
            return Title;
        }
        #region Properties

        #region Other parameters

        /// <summary>
        /// Gets or sets Signal line title.
        /// </summary>
        [Description("Signal line title")]
        [DefaultValue(PpoDefaultSignalTitle)]
        public string SignalTitle
        {
            get
            {
                return this._signalTitle;
            }
            // The label is pushed to the series only when all four chart objects exist; before
            // that, the value is only stored.
            set
            {
                this._signalTitle = value;
                if (this._ppoLineSeries != null && this._signalLineSeries != null && this._zeroLine != null && this._histogramSeries != null)
                {
                    this._signalLineSeries.Title.Text = value;

                    Update(IndicatorUpdateFlags.Appearance);
                }
            }
        }

        /// <summary>
        /// Gets or sets the Histogram title.
        /// </summary>
        [Description("Histogram title")]
        [DefaultValue(PpoDefaultHistogramTitle)]
        public string HistogramTitle
        {
            get
            {
                return this._histogramTitle;
            }
            // Sets the histogram series title, which GetCursorTitle also returns for that series.
            set
            {
                this._histogramTitle = value;
                if (this._ppoLineSeries != null && this._signalLineSeries != null && this._zeroLine != null && this._histogramSeries != null)
                {
                    this._histogramSeries.Title.Text = value;

                    Update(IndicatorUpdateFlags.Appearance);
                }
            }
        }


        #endregion

        #region Algorithmic Parameters

        /// <summary>
        /// Gets or sets the long period count.
        /// </summary>
        [Description("Gets or sets the long period count.")]
        [DefaultValue(defaultLongPeriodCount)]
        public int LongPeriodCount
        {
            get
            {
                return _longPeriodCount;
            }
            // Values below 1 become 1, so 0 or -5 both store 1. A change triggers a Data update to
            // recompute, not only a redraw. Nothing here checks the long period against the short
            // one.
            set
            {
                if (value < 1)
                {
                    value = 1;
                }
                _longPeriodCount = value;

                if (this._ppoLineSeries != null && this._signalLineSeries != null && this._zeroLine != null && this._histogramSeries != null)
                {
                    this.Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        /// <summary>
        /// Gets or sets the short period count.
        /// </summary>
        [Description("Gets or sets the short period count.")]
        [DefaultValue(defaultShortPeriodCount)]
        public int ShortPeriodCount
        {
            get
            {
                return _shortPeriodCount;
            }
            // Clamped to at least 1 like the long period, and it also triggers a Data update.
            set
            {
                if (value < 1)
                {
                    value = 1;
                }
                _shortPeriodCount = value;

                if (this._ppoLineSeries != null && this._signalLineSeries != null && this._zeroLine != null && this._histogramSeries != null)
                {
                    this.Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        /// <summary>
        /// Gets or sets the period count for Signal.
        /// </summary>
        [Description("Gets or sets the period count for Signal.")]
        [DefaultValue(defaultSignalPeriodCount)]
        public int SignalPeriodCount
        {
            get
            {
                return _signalPeriodCount;
            }
            // Clamped to at least 1 like the other periods, and it also triggers a Data update.
            set
            {
                if (value < 1)
                {
                    value = 1;
                }
                _signalPeriodCount = value;

                if (this._ppoLineSeries != null && this._signalLineSeries != null && this._zeroLine != null && this._histogramSeries != null)
                {
                    this.Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        #endregion

        #region Presentation parameters

        /// <summary>
        /// Gets or sets the width of the lines.
        /// </summary>
        [Description("Gets or sets the width of the lines.")]
        [DefaultValue(defaultLineWidth)]
        public double LineWidth
        {
            get
            {
                return _lineWidth;
            }
            // Not clamped. It restyles the PPO and signal lines only; the histogram width comes
            // from barWidth and SetLineWidth.
            set
            {
                _lineWidth = value;

                if (this._ppoLineSeries != null && this._signalLineSeries != null && this._zeroLine != null && this._histogramSeries != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(this._ppoLineSeries, value, _ppoLineColor);
                        ChartRoutines.UpdateLineAndPointStyle(this._signalLineSeries, value, _signalLineColor);

                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets the PPO line color.
        /// </summary>
        [Description("Gets or sets the PPO line color.")]
        public Color PPOLineColor
        {
            get
            {
                return _ppoLineColor;
            }
            // Also recolours the main value label so it matches the line.
            set
            {
                _ppoLineColor = value;

                if (this._ppoLineSeries != null && this._signalLineSeries != null && this._zeroLine != null && this._histogramSeries != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(this._ppoLineSeries, _lineWidth, value);
                        _mainLegend.SetValueLabelColor(value);

                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets the Signal line color.
        /// </summary>
        [Description("Gets or sets the Signal line color.")]
        public Color SignalLineColor
        {
            get
            {
                return _signalLineColor;
            }
            // Also recolours the signal value label.
            set
            {
                _signalLineColor = value;

                if (this._ppoLineSeries != null && this._signalLineSeries != null && this._zeroLine != null && this._histogramSeries != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(this._signalLineSeries, _lineWidth, value);
                        _signalLegend.SetValueLabelColor(value);

                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets the color for the Histogram.
        /// </summary>
        [Description("Gets or sets the color for the Histogram.")]
        public Color HistogramColor
        {
            get
            {
                return _historgramColor;
            }
            // Changes only the histogram segments; the title bar series keeps the colour given
            // through SetTitle.
            set
            {
                _historgramColor = value;

                if (this._ppoLineSeries != null && this._signalLineSeries != null && this._zeroLine != null && this._histogramSeries != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        this._histogramSeries.LineStyle.Color = value;

                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }


        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get
            {
                return _limitYToStackSegment;
            }
            // Applied together to both lines, the histogram and the zero line. The two labels get
            // the same flag for showing values beyond the Y range.
            set
            {
                _limitYToStackSegment = value;
                if (this._ppoLineSeries != null && this._signalLineSeries != null && this._zeroLine != null && this._histogramSeries != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        _signalLineSeries.LimitYToStackSegment = _ppoLineSeries.LimitYToStackSegment = _histogramSeries.LimitYToStackSegment = _zeroLine.LimitYToStackSegment = value;

                        _mainLegend.SetVisibilityOfYOutofBoundsValue(value);
                        _signalLegend.SetVisibilityOfYOutofBoundsValue(value);

                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
        #endregion

        #endregion Properties
    }
}

/*
 * Computes a Klinger volume oscillator from volume, high, low and close data and draws it in its
 * own chart segment as an oscillator line, a signal line, a histogram of vertical line segments, a
 * zero line and two value labels. AttachToChart builds the chart objects through
 * CreateInnerObjects. LoadData then computes the three value arrays and records how many leading
 * bars each array lacks, and LoadAppearanceAndDisplayIndicator maps those arrays onto bar time
 * coordinates, rebuilds the drawing and notifies the other indicators. The index offsets,
 * LastSinceSegmentInfo and AreaSeriesSegmentInfo carry state from those calls to GetBufferSize and
 * the IBarSeries_MACD members. Property setters store into the v-fields and push to the chart only
 * once the four main chart objects exist.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// The explicit IBarSeries_MACD members at the end let outside code read the histogram geometry
    /// and set its width, colour and title.
    /// </summary>
    public class KlingerVolumeOscillator : SegmentIndicator, IBarSeries_MACD
    {
        // Constants
        const int LONG_PERIOD_COUNT = 55;
        /// <summary>
        /// These defaults feed both the v-fields below and the DefaultValue attributes on the
        /// period properties, so changing one here changes both.
        /// </summary>
        const int SHORT_PERIOD_COUNT = 34;
        const int SIGNAL_PERIOD_COUNT = 13;

        /// <summary>
        /// Default width passed to ChartRoutines.UpdateLineAndPointStyle for the two lines; the
        /// histogram width comes separately from LoadAppearanceAndDisplayIndicator or SetLineWidth.
        /// </summary>
        const double LINE_WIDTH = 2;
        /// <summary>
        /// MovingAverageType drives the short and long averages and MovingAverageSignal drives the
        /// signal line; both default to exponential.
        /// </summary>
        const MovingAverageType MOVINGAVERAGETYPE = MovingAverageType.ExponentialMovingAverage;
        const MovingAverageType MOVINGAVERAGESIGNAL = MovingAverageType.ExponentialMovingAverage;

        // Internal variables
        internal int IndexOffsetVolumeOscillator = 0;
        /// <summary>
        /// Each offset is the input length minus that output's length, set by LoadData; for example
        /// 300 bars and 246 oscillator values give 54, the count of leading bars without a value,
        /// reported back through GetBufferSize.
        /// </summary>
        internal int IndexOffsetSignal = 0;
        internal int IndexOffsetHistogram = 0;

        /// <summary>
        /// Holds the first and last histogram X and the bar count from the latest display;
        /// GetCorrentWidth turns these into a per-bar pixel width.
        /// </summary>
        internal VerticalBarsStat LastSinceSegmentInfo;
        /// <summary>
        /// Stays null until the first display with non-null data, then is replaced on every such
        /// display and returned by GetVerticalBarsData.
        /// </summary>
        internal LineCollectionData AreaSeriesSegmentInfo = null;
        

        // Controls
        AxisX _pAxisX;

        internal PointLineSeries _pointLineSeriesVolumeOscillator;
        internal PointLineSeries _pointLineSeriesSignal;
        /// <summary>
        /// The histogram is actually drawn as vertical segments in this collection, not as bars.
        /// </summary>
        LineCollection _lineCollectionHistogram;
        internal ConstantLine _constantLineZero;

        /// <summary>
        /// Receives only the colour and title given through IBarSeries_MACD.SetTitle.
        /// </summary>
        BarSeries _barSeriesHistogram;

        /// <summary>
        /// These labels show the last oscillator and signal values and are registered in the
        /// owner's indicator panes rather than in the view.
        /// </summary>
        internal ValueLabel _labelKVOValue;
        internal ValueLabel _labelSignalValue;


        const String TITLE = "KVO";
        const String SIGNAL_TITLE = "Signal";
        const String HISTOGRAM_TITLE = "Histogram KVO - Signal";

        internal String vSignalTitle = "Signal";
        internal String vHistogramTitle = "Histogram KVO - Signal";

        /// <summary>
        /// Backing fields for the period properties; the setters keep each one at least 1.
        /// </summary>
        internal int vLongPeriodCount = LONG_PERIOD_COUNT;
        internal int vShortPeriodCount = SHORT_PERIOD_COUNT;
        internal int vSignalPeriodCount = SIGNAL_PERIOD_COUNT;

        internal MovingAverageType vMovingAverageType = MOVINGAVERAGETYPE;
        internal MovingAverageType vMovingAverageSignal = MOVINGAVERAGESIGNAL;

        internal double vLineWidth = LINE_WIDTH;

        internal Color vKVOLineColor = Definitions.AppearanceSettings.IndicatorCyan;
        internal Color vSignalLineColor = Definitions.AppearanceSettings.IndicatorSignalLight;
        internal Color vHistogramColor = Definitions.AppearanceSettings.MacdHistogramPositiveWeak;
        internal bool vLimitYToStackSegment = true;


        /// <summary>
        /// Assigning through the properties here only stores the v-fields, because the chart
        /// objects are still null and every setter's null check skips the chart update.
        /// </summary>
        public KlingerVolumeOscillator()
            : base(null, null)
        {
            Title = "Klinger Volume Oscillator";
            SignalTitle = "Signal";
            HistogramTitle = "Histogram KVO - Signal";

            KVOLineColor = Definitions.AppearanceSettings.IndicatorCyan;
            SignalLineColor = Definitions.AppearanceSettings.IndicatorSignalLight;

            HistogramColor = Definitions.AppearanceSettings.MacdHistogramPositiveWeak;
        }

        /// <summary>
        /// Initializes indicator setting owner chart
        /// </summary>
        /// <param name="chart"></param>
        internal override void AttachToChart(TradingChart chart)
        {
            // The base call runs first because every line after it reads _owner, _view or
            // _segmentYAxis.
            base.AttachToChart(chart);
            
            //get chart object references
            _pAxisX = _owner._xAxis;
            
            // Every series is bound to _pAxisX, so the axis reference must be taken before the
            // objects are built.
            CreateInnerObjects();

        }

        /// <summary>
        /// Builds every chart object on the shared X axis and this segment's Y axis, registers each
        /// with the view or the owner, applies the stored styles, and finally sets
        /// _objectsConstructed to mark construction as done.
        /// </summary>
        void CreateInnerObjects()
        {
            //create point series
            _pointLineSeriesVolumeOscillator = new PointLineSeries(_view, _pAxisX, _segmentYAxis);
            _pointLineSeriesVolumeOscillator.Tag = this;
            _pointLineSeriesVolumeOscillator.Title.Text = this.Title;
            _pointLineSeriesVolumeOscillator.AllowUserInteraction = false;
            _view.PointLineSeries.Add(_pointLineSeriesVolumeOscillator);

            _pointLineSeriesSignal = new PointLineSeries(_view, _pAxisX, _segmentYAxis);
            _pointLineSeriesSignal.Tag = this;
            _pointLineSeriesSignal.Title.Text = this.SignalTitle;
            _pointLineSeriesSignal.AllowUserInteraction = false;
            _view.PointLineSeries.Add(_pointLineSeriesSignal);

            _lineCollectionHistogram = new LineCollection(_view, _pAxisX, _segmentYAxis);
            _lineCollectionHistogram.Tag = this;
            _lineCollectionHistogram.Title.Text = this.Title;
            _lineCollectionHistogram.AllowUserInteraction = false;
            // Behind keeps the histogram drawn under the two lines.
            _lineCollectionHistogram.Behind = true;
            _lineCollectionHistogram.LineStyle.Color = this.HistogramColor;
            _view.LineCollections.Add(_lineCollectionHistogram);

            _barSeriesHistogram = new BarSeries(_view, _pAxisX, _segmentYAxis);
            _barSeriesHistogram.Fill.Style = RectFillStyle.Color;
            _barSeriesHistogram.Fill.GradientFill = GradientFill.Solid;
            _barSeriesHistogram.Fill.Color = this.HistogramColor;
            _barSeriesHistogram.AllowUserInteraction = false;
            _view.BarSeries.Add(_barSeriesHistogram);

            // Fixed horizontal reference at Y = 0, kept out of the legend, against which histogram
            // segments rise or fall.
            _constantLineZero = new ConstantLine(_view, _pAxisX, _segmentYAxis);
            _constantLineZero.LineStyle.Width = 2.0;
            _constantLineZero.LineStyle.Color = Definitions.AppearanceSettings.BasicLine;
            _constantLineZero.AllowUserInteraction = false;
            _constantLineZero.Value = 0;
            _constantLineZero.ShowInLegendBox = false;
            _constantLineZero.Title.Text = "Zero line";
            _view.ConstantLines.Add(_constantLineZero);

            _segmentYAxis.Title.Text = Title;


            // Automatic label formatting is turned off so the RangeChanged handler below can set
            // the number format itself.
            _segmentYAxis.AutoFormatLabels = false;

            _segmentYAxis.RangeChanged += _pAxisY_RangeChanged;

            ChartRoutines.UpdateLineAndPointStyle(_pointLineSeriesVolumeOscillator, LineWidth, vKVOLineColor);
            ChartRoutines.UpdateLineAndPointStyle(_pointLineSeriesSignal, LineWidth, vSignalLineColor);


            // All four objects share one clip setting; the LimitYToStackSegment setter repeats
            // this same chained assignment.
            _pointLineSeriesVolumeOscillator.LimitYToStackSegment = _pointLineSeriesSignal.LimitYToStackSegment = _lineCollectionHistogram.LimitYToStackSegment = _constantLineZero.LimitYToStackSegment = LimitYToStackSegment;


            _labelKVOValue = new ValueLabel(_owner, _pAxisX, _segmentYAxis);
            _labelKVOValue.SetValueLabelColor(this.vKVOLineColor);
            // Whether a label shows a value outside the Y range follows the clip setting.
            _labelKVOValue.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_labelKVOValue);

            _labelSignalValue = new ValueLabel(_owner, _pAxisX, _segmentYAxis);
            _labelSignalValue.SetValueLabelColor(this.vSignalLineColor);
            _labelSignalValue.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_labelSignalValue);

            _objectsConstructed = true;
        }

        /// <summary>
        /// Unsubscribes from the axis first, then removes and disposes each chart object that
        /// exists and nulls its field, so the property setters' null checks stop touching disposed
        /// objects; the base removal runs last.
        /// </summary>
        internal override void RemoveIndicator()
        {
            _segmentYAxis.RangeChanged -= _pAxisY_RangeChanged;


            if (_pointLineSeriesVolumeOscillator != null)
            {
                _view.PointLineSeries.Remove(_pointLineSeriesVolumeOscillator);
                _pointLineSeriesVolumeOscillator.Dispose();
                _pointLineSeriesVolumeOscillator = null;
            }

            if (_pointLineSeriesSignal != null)
            {
                _view.PointLineSeries.Remove(_pointLineSeriesSignal);
                _pointLineSeriesSignal.Dispose();
                _pointLineSeriesSignal = null;
            }

            if (_lineCollectionHistogram != null)
            {
                _view.LineCollections.Remove(_lineCollectionHistogram);
                _lineCollectionHistogram.Dispose();
                _lineCollectionHistogram = null;
            }

            if (_barSeriesHistogram != null)
            {
                _view.BarSeries.Remove(_barSeriesHistogram);
                _barSeriesHistogram.Dispose();
                _barSeriesHistogram = null;
            }

            if (_constantLineZero != null)
            {
                _view.ConstantLines.Remove(_constantLineZero);
                _constantLineZero.Dispose();
                _constantLineZero = null;
            }


            _labelKVOValue.Dispose();
            _labelSignalValue.Dispose();

            base.RemoveIndicator();
        }

        
        /// <summary>
        /// On each Y range change, computes the suffix-style number format for the axis; only when
        /// it differs from the current format is this render cancelled and the format replaced, so
        /// an unchanged format lets rendering go on.
        /// </summary>
        void _pAxisY_RangeChanged(object sender, RangeChangedEventArgs e)
        {
            string numberFormat = ChartRoutines.GetABCSuffix(e.Axis);
            if (e.Axis.GetLabelsFormat() != numberFormat)
            {
                e.CancelRendering = true;
                e.Axis.LabelsNumberFormat = numberFormat;
            }
        }

        /// <summary>
        /// Picks the source series: volume by default, a chosen value array of _sourceIndicator if
        /// one is set, otherwise an OHLC field if _sourceField is set. dataLen is measured from the
        /// volume array before any replacement, so the offsets below are relative to the volume
        /// length.
        /// </summary>
        internal void LoadData(double[] volume, double[] highData, double[] lowData, double[] closeData, out double[] valuesKVO, out double[] valuesSignal, out double[] valuesHistogram)
        {
            var srcData = volume;

            int dataLen = srcData.Length;

            
            // Reset so that without a source indicator no extra shift is applied to X positions.
            _offset = 0;

            if (_sourceIndicator != null)
            {
                var srcValues = _sourceIndicator.GetIndicatorValues();

                // An out-of-range index falls back to the first array; for example with three
                // arrays an index of 3 gives 3 + 1 > 3 and becomes 0.
                if (_sourceIndex < 0 || (_sourceIndex + 1 > srcValues.Length))
                    _sourceIndex = 0;

                srcData = srcValues[_sourceIndex];
                // The source indicator's own leading gap is carried over so this indicator's X
                // positions line up with its source.
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField != null)
            {
                var values = _owner.GetCurrentData();

                // A field not listed here leaves srcData as the volume array.
                switch (_sourceField)
                {
                    case OhlcField.Open:
                        srcData = OhlcDataRoutines.GetOpenValuesFromOhlcData(values);
                        break;
                    case OhlcField.High:
                        srcData = OhlcDataRoutines.GetHighValuesFromOhlcData(values);
                        break;
                    case OhlcField.Low:
                        srcData = OhlcDataRoutines.GetLowValuesFromOhlcData(values);
                        break;
                    case OhlcField.Close:
                        srcData = OhlcDataRoutines.GetCloseValuesFromOhlcData(values);
                        break;
                    case OhlcField.Volume:
                        srcData = OhlcDataRoutines.GetVolumeValuesFromOhlcData(values);
                        break;
                    case OhlcField.OpenInterest:
                        srcData = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(values);
                        break;
                }
            }

            valuesKVO = null;
            valuesSignal = null;
            valuesHistogram = null;

            // COMPUTE THE VALUES
            TechnicalAnalysisRoutines.CalculateKlingerVolumeOscillator(srcData, highData, lowData, closeData, ShortPeriodCount, LongPeriodCount, SignalPeriodCount, this.MovingAverageType, this.MovingAverageSignal, out valuesKVO, out valuesSignal, out valuesHistogram);

            //SET THE INDEX OFFSET ACCORDING THE VALUES GIVEN BY MA AS IT CAN GIVE NULL VALUES AT THE BEGINNING!
            if (valuesKVO != null)
            {
                // For example with 300 input bars, 246 oscillator values and 234 signal values,
                // the offsets become 54 and 66.
                IndexOffsetVolumeOscillator = dataLen - valuesKVO.Length;
                IndexOffsetSignal = dataLen - valuesSignal.Length;
                IndexOffsetHistogram = dataLen - valuesHistogram.Length;
            }
            else
            {
                // A null result leaves no gap to report, so every offset returns to 0.
                IndexOffsetVolumeOscillator = 0;
                IndexOffsetSignal = 0;
                IndexOffsetHistogram = 0;
            }


        }


        /// <summary>
        /// Rebuilds the series and labels from computed values. The X values come from timecoords
        /// at each value's bar. Any null input clears the display and hides the labels.
        /// </summary>
        internal void LoadAppearanceAndDisplayIndicator(double[] timecoords, double[] valuesKVO, double[] valuesSignal, double[] valuesHistogram, float resizedLineWidth)
        {
            // Clearing comes before the null check, so missing input leaves the segment empty
            // rather than showing stale data.
            _pointLineSeriesVolumeOscillator.Clear();
            _pointLineSeriesSignal.Clear();
            _lineCollectionHistogram.Lines = new SegmentLine[0];

            if (timecoords != null && valuesKVO != null && valuesSignal != null && valuesHistogram != null)
            {
                //KVO POINTS

                var XvaluesKVO = new double[valuesKVO.Length];
                for (int i = 0; i < valuesKVO.Length; i++)
                    XvaluesKVO[i] = timecoords[i + this.IndexOffsetVolumeOscillator + _offset];

                _pointLineSeriesVolumeOscillator.AddPoints(XvaluesKVO, valuesKVO, false);


                //SIGNAL POINTS
                int signalLen = valuesSignal.Length;

                var XvaluesSignal = new double[signalLen];
                // The signal array is right-aligned to the oscillator X values: with 246
                // oscillator and 234 signal values the offset is 12, so signal value 0 takes the X
                // of oscillator value 12.
                var offset = valuesKVO.Length - signalLen;
                System.Array.Copy(XvaluesKVO, offset, XvaluesSignal, 0, signalLen);

                _pointLineSeriesSignal.AddPoints(XvaluesSignal, valuesSignal, false);

                //HISTOGRAM  (VERTICAL BARS)
                int lenhisto = valuesHistogram.Length;

                //X VALUES
                var XvaluesHisto = new double[lenhisto];
                offset = valuesKVO.Length - lenhisto;
                // The histogram is right-aligned the same way, so its last bar shares the X of the
                // last oscillator value.
                System.Array.Copy(XvaluesKVO, offset, XvaluesHisto, 0, lenhisto);

                //SAVE LOOKUP OBJECT
                LastSinceSegmentInfo.FirstX = XvaluesHisto[0];
                // Reading XvaluesHisto[0] and the last entry here needs at least one histogram
                // value.
                LastSinceSegmentInfo.LastX = XvaluesHisto[lenhisto - 1];
                LastSinceSegmentInfo.Count = lenhisto;

                //POINTS FOR MCD LINE GETS FLAT WITH SMALL NUMBER OF BARS -> SOLUTION -> CREATE THEM AS 1 PIXEL WEIDTH VERTICAL BARS!
                var points = new List<PointDouble2D>();

                // A fresh object each time; every entry of lineCollections points to the same
                // histogram collection, one per bar.
                AreaSeriesSegmentInfo = new LineCollectionData();
                AreaSeriesSegmentInfo.xValues = XvaluesHisto;
                AreaSeriesSegmentInfo.yValues = valuesHistogram;
                AreaSeriesSegmentInfo.lineCollections = new LineCollection[lenhisto];



                for (int i = 0; i < lenhisto; i++)
                {
                    var cval = valuesHistogram[i];
                    var pnt = new PointDouble2D(XvaluesHisto[i], cval);
                    points.Add(pnt);

                    AreaSeriesSegmentInfo.lineCollections[i] = _lineCollectionHistogram;
                }

                // The vertical bars start at a base of 0 and reach each point's value;
                // GetIndicatorValues later reads each segment's BY as that bar's value.
                _lineCollectionHistogram.Lines = ChartRoutines.MakeLineCollectionVerticalBars(0, points);
                // The caller's resized width replaces any width set earlier through SetLineWidth.
                _lineCollectionHistogram.LineStyle.Width = resizedLineWidth;

                //UPDATE LABELS

                _labelKVOValue.SetValueLabelPositionAndText(valuesKVO[valuesKVO.Length - 1]);
                // Each label shows the last value of its array.
                _labelSignalValue.SetValueLabelPositionAndText(valuesSignal[valuesSignal.Length - 1]);
            }
            else
            {
                //HIDE LABELS

                _labelKVOValue.SetValueLabelPositionAndText(Double.MaxValue);
                _labelSignalValue.SetValueLabelPositionAndText(Double.MaxValue);
            }



            // Redraws first, then notifies every indicator on the owner, this one included, so
            // that any indicator using this one as a source can reload from the new values.
            this.Update(IndicatorUpdateFlags.Appearance);

            //NOTIFY OTHER INDICATORS THAT THIS INDICATOR IS READY -> THIS MAKES CROSS INDICATOR VALUE AVAILABLE TO OTHER INDICATORS
            foreach (var ind in _owner.Indicators)
            {
                ind.OnSourceUpdated(this);
            }

            bool limits;
            // Refits the segment Y axis to the new data; the limits flag it returns is not used.
            _segmentYAxis.Fit(0, out limits, false, false);


        }



        #region IClipIndicatorValues

        void IBarSeries_MACD.SetLineWidth(float lineWidth)
        {
            // Rounds up to a whole width, so 1.2 becomes 2.
            var newLineWidth = (float)Math.Ceiling(lineWidth);
            _lineCollectionHistogram.LineStyle.Width = newLineWidth;
        }

        float IBarSeries_MACD.GetCorrentWidth()
        {
            // Pixel width per bar is the screen span between the first and last histogram X
            // divided by the gaps between bars, clamped to 1..10; for example coordinates 100 and
            // 500 with Count 101 give 400 / 100 = 4.
            var w = (float)(_pAxisX.ValueToCoord(LastSinceSegmentInfo.LastX) - _pAxisX.ValueToCoord(LastSinceSegmentInfo.FirstX)) / (LastSinceSegmentInfo.Count - 1);
            if (w > 10)
                w = 10;
            if (w < 1)
                w = 1;
            return w;
        }

        void IBarSeries_MACD.SetTitle(Color color, string title)
        {
            _barSeriesHistogram.Fill.Color = color;
            _barSeriesHistogram.Title.Text = title;
        }



        Boolean IBarSeries_MACD.IsActive()
        {
            // Always reports the histogram as active.
            return true;
        }

        LineCollectionData IBarSeries_MACD.GetVerticalBarsData()
        {
            return AreaSeriesSegmentInfo;
        }

        #endregion

        /// <summary>
        /// Returns three arrays in the order oscillator, signal, histogram; another indicator using
        /// this one as a source selects among them by _sourceIndex 0, 1 or 2.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            var hist = new double[_lineCollectionHistogram.Lines.Length];
            //get histogram bars values
            for (int i = 0; i < _lineCollectionHistogram.Lines.Length; i++)
                hist[i] = _lineCollectionHistogram.Lines[i].BY;

            // The histogram values are rebuilt from the segments' BY, while the two lines come
            // from their series.
            return new double[3][] { _pointLineSeriesVolumeOscillator.GetYValues(), _pointLineSeriesSignal.GetYValues(), hist };

        }

        /// <summary>
        /// Reports the leading gap of the given series; the zero line, the bar series or any other
        /// series gets 0.
        /// </summary>
        internal override int GetBufferSize(SeriesBaseXY sxy = null)
        {
            if (sxy == _lineCollectionHistogram)
              return IndexOffsetHistogram;
            else if (sxy == _pointLineSeriesSignal)
              return IndexOffsetSignal;
            else if (sxy == _pointLineSeriesVolumeOscillator)
                return IndexOffsetVolumeOscillator;

            return 0;
        }

        internal override String GetCursorTitle(SeriesBaseXY sxy)
        {
            // Maps each series to its cursor title, with Title as the fallback for any other
            // series.
            if (sxy == _lineCollectionHistogram)
                return HistogramTitle;
            else if (sxy == _pointLineSeriesSignal)
                return SignalTitle;
            else if (sxy == _pointLineSeriesVolumeOscillator)
                return Title;
            return Title;
        }

        internal override void ApplyValueLabelStyle(ValueLabelType type)
        {
            // Both labels take the same style.
            _labelKVOValue.SetValueLabelType(type);
            _labelSignalValue.SetValueLabelType(type);

        }


        /// <summary>
        /// Gets or sets the signal line title.
        /// </summary>
        [Description("Signal line title")]
        [DefaultValue("Signal")]
        public String SignalTitle
        {
            get { return vSignalTitle; }
            set
            {
                vSignalTitle = value;

                // The title is always stored, but the series title and redraw happen only once all
                // four main chart objects exist.
                if (_pointLineSeriesVolumeOscillator != null && _pointLineSeriesSignal != null && _constantLineZero != null && _lineCollectionHistogram != null)
                {
                    _pointLineSeriesSignal.Title.Text = value;
                    Update(IndicatorUpdateFlags.Appearance);
                }
            }
        }

        /// <summary>
        /// Gets or sets the histogram title.
        /// </summary>
        [Description("Histogram title")]
        [DefaultValue("Histogram KVO - Signal")]
        public String HistogramTitle
        {
            get { return vHistogramTitle; }
            set
            {
                vHistogramTitle = value;

                // Changes only the histogram collection's title, not the bar series title set by
                // SetTitle.
                if (_pointLineSeriesVolumeOscillator != null && _pointLineSeriesSignal != null && _constantLineZero != null && _lineCollectionHistogram != null)
                {
                    _lineCollectionHistogram.Title.Text = value;
                    Update(IndicatorUpdateFlags.Appearance);
                }
            }
        }

     

        /// <summary>
        /// Gets or sets the long period count.
        /// </summary>
        [Description("Gets or sets the long period count.")]
        [DefaultValue(LONG_PERIOD_COUNT)]
        public int LongPeriodCount
        {
            get { return vLongPeriodCount; }
            set
            {
                // Zero or negative counts become 1, for example -5 gives 1; a Data update then
                // makes the indicator recompute rather than just redraw.
                if (value < 1)
                    value = 1;

                vLongPeriodCount = value;

                if (_pointLineSeriesVolumeOscillator != null && _pointLineSeriesSignal != null && _constantLineZero != null && _lineCollectionHistogram != null)
                    Update( IndicatorUpdateFlags.Data);
            }
        }

        /// <summary>
        /// Gets or sets the short period count.
        /// </summary>
        [Description("Gets or sets the short period count.")]
        [DefaultValue(SHORT_PERIOD_COUNT)]
        public int ShortPeriodCount
        {
            get { return vShortPeriodCount; }
            set
            {
                // Same clamp to at least 1 as the long period, followed by a Data update.
                if (value < 1)
                    value = 1;

                vShortPeriodCount = value;

                if (_pointLineSeriesVolumeOscillator != null && _pointLineSeriesSignal != null && _constantLineZero != null && _lineCollectionHistogram != null)
                    Update(IndicatorUpdateFlags.Data);
            }
        }

        /// <summary>
        /// Gets or sets the signal period count.
        /// </summary>
        [Description("Gets or sets the period count for Signal.")]
        [DefaultValue(SIGNAL_PERIOD_COUNT)]
        public int SignalPeriodCount
        {
            get { return vSignalPeriodCount; }
            set
            {
                // Same clamp to at least 1, followed by a Data update.
                if (value < 1)
                    value = 1;

                vSignalPeriodCount = value;

                if (_pointLineSeriesVolumeOscillator != null && _pointLineSeriesSignal != null && _constantLineZero != null && _lineCollectionHistogram != null)
                    Update(IndicatorUpdateFlags.Data);
            }
        }

        /// <summary>
        /// Gets or sets which moving average is used to calculate the short and long averages.
        /// </summary>
        [Description("Gets or sets which moving average is used to calculate the short and long averages.")]
        [DefaultValue(MovingAverageType.ExponentialMovingAverage)]
        public MovingAverageType MovingAverageType
        {
            get { return vMovingAverageType; }
            set
            {
                vMovingAverageType = value;

                // A changed average type alters the computed values, so this asks for a Data
                // update, not just an Appearance one.
                if (_pointLineSeriesVolumeOscillator != null && _pointLineSeriesSignal != null && _constantLineZero != null && _lineCollectionHistogram != null)
                    Update(IndicatorUpdateFlags.Data);
            }
        }

        /// <summary>
        /// Gets or sets which moving average is used to calculate the signal line.
        /// </summary>
        [Description("Gets or sets which moving average is used to calculate the Signal line.")]
        [DefaultValue(MovingAverageType.ExponentialMovingAverage)]
        public MovingAverageType MovingAverageSignal
        {
            get { return vMovingAverageSignal; }
            set
            {
                vMovingAverageSignal = value;

                // Same as the main average type: the signal values change, so a Data update is
                // requested.
                if (_pointLineSeriesVolumeOscillator != null && _pointLineSeriesSignal != null && _constantLineZero != null && _lineCollectionHistogram != null)
                    Update(IndicatorUpdateFlags.Data);
            }
        }

      

        /// <summary>
        /// Gets or sets the line width.
        /// </summary>
        [Description("Gets or sets the width of the lines.")]
        [DefaultValue(LINE_WIDTH)]
        public double LineWidth
        {
            get { return vLineWidth; }
            set
            {
               vLineWidth = value;

                // The lambda captures the new value and restyles both lines; the histogram width
                // is not touched here.
                if (_pointLineSeriesVolumeOscillator != null && _pointLineSeriesSignal != null && _constantLineZero != null && _lineCollectionHistogram != null)
                    ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_pointLineSeriesVolumeOscillator, value, vKVOLineColor);
                        ChartRoutines.UpdateLineAndPointStyle(_pointLineSeriesSignal, value, vSignalLineColor);

                        Update(IndicatorUpdateFlags.Appearance);

                    });
            }
        }

        /// <summary>
        /// Gets or sets the Volume Oscillator color.
        /// </summary>
        [Description("Gets or sets the Volume Oscillator line color.")]
        public Color KVOLineColor
        {
            get { return vKVOLineColor; }
            set
            {
                vKVOLineColor = value;

                // Recolours the oscillator line and its value label together so they stay matched.
                if (_pointLineSeriesVolumeOscillator != null && _pointLineSeriesSignal != null && _constantLineZero != null && _lineCollectionHistogram != null)
                    ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_pointLineSeriesVolumeOscillator, LineWidth, value);
                        _labelKVOValue.SetValueLabelColor(value);

                        Update(IndicatorUpdateFlags.Appearance);

                    });
            }
        }

        /// <summary>
        /// Gets or sets the signal color.
        /// </summary>
        [Description("Gets or sets the Signal line color.")]
        public Color SignalLineColor
        {
            get { return vSignalLineColor; }
            set
            {
                vSignalLineColor = value;

                // Recolours the signal line and its value label together.
                if (_pointLineSeriesVolumeOscillator != null && _pointLineSeriesSignal != null && _constantLineZero != null && _lineCollectionHistogram != null)
                    ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_pointLineSeriesSignal, LineWidth, value);
                        _labelSignalValue.SetValueLabelColor(value);

                        Update(IndicatorUpdateFlags.Appearance);

                    });
            }
        }

        /// <summary>
        /// Gets or sets the histogram color.
        /// </summary>
        [Description("Gets or sets the color for the Histogram.")]
        public Color HistogramColor
        {
            get { return vHistogramColor; }
            set
            {
                vHistogramColor = value;

                // Only the histogram segments are recoloured; the bar series keeps the colour
                // given through SetTitle.
                if (_pointLineSeriesVolumeOscillator != null && _pointLineSeriesSignal != null && _constantLineZero != null && _lineCollectionHistogram != null)
                    ApplyIfConstructed(() =>
                    {
                        _lineCollectionHistogram.LineStyle.Color = value;
                        Update(IndicatorUpdateFlags.Appearance);

                    });
            }
        }

        /// <summary>
        /// Gets or sets whether to clip indicator values outside segment.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public Boolean LimitYToStackSegment
        {
            get { return vLimitYToStackSegment; }
            set
            {
                vLimitYToStackSegment = value;

                // Pushes the clip setting to all four objects and both labels so lines, histogram,
                // zero line and labels clip alike.
                if (_pointLineSeriesVolumeOscillator != null && _pointLineSeriesSignal != null && _constantLineZero != null && _lineCollectionHistogram != null)
                    ApplyIfConstructed(() =>
                    {
                        _pointLineSeriesVolumeOscillator.LimitYToStackSegment = _pointLineSeriesSignal.LimitYToStackSegment = _lineCollectionHistogram.LimitYToStackSegment = _constantLineZero.LimitYToStackSegment = value;

                        _labelKVOValue.SetVisibilityOfYOutofBoundsValue(value);
                        _labelSignalValue.SetVisibilityOfYOutofBoundsValue(value);
 
                        Update(IndicatorUpdateFlags.Appearance);

                    });
            }
        }



    }
}

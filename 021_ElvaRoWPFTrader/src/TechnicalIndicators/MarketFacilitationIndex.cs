/*
 * Draws a per-bar Market Facilitation Index as vertical bars spread across four colored line
 * collections, one for each category code the calculation returns. CompleteWithChart must run
 * first: it takes the main X axis and builds the four collections, a legend bar series and a value
 * label in the chart's view. Calculate picks the input array (a source indicator's series, an OHLC
 * field, or the given times), gets values and category codes, and records how many leading input
 * elements have no value. ShowOnChart then shifts the X values by that count, sorts each bar into
 * its category's collection, recolors the label and notifies the chart's indicators. The
 * ILineSettings members hand out bar width, legend fill and title, and the per-bar data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    public class MarketFacilitationIndex : SegmentIndicator, ILineSettings
    {
        #region field

        /// <summary>
        /// Main X axis of the owning chart, taken in CompleteWithChart; every series and the value
        /// label share it, and GetWidth converts bar positions to pixels through it.
        /// </summary>
        private AxisX _axisX;

        /// <summary>
        /// Bars with category code 1, drawn green. The four collections share the same axes and
        /// settings and differ only in color and in the code that ShowOnChart routes to them.
        /// </summary>
        internal LineCollection _priceUpVolumeUpLineCollection;
        /// <summary>
        /// Bars with category code 4, drawn maroon.
        /// </summary>
        internal LineCollection _fadeSeries;
        /// <summary>
        /// Bars with category code 2, drawn blue.
        /// </summary>
        internal LineCollection _fakeSeries;
        /// <summary>
        /// Bars with category code 3, drawn fuchsia.
        /// </summary>
        internal LineCollection _priceDownVolumeDownLineCollection;

        /// <summary>
        /// First and last shifted X value and bar count from the latest ShowOnChart with data;
        /// GetWidth derives the pixel spacing between bars from them.
        /// </summary>
        internal VerticalBarsStat _verticalBarsStat;
        /// <summary>
        /// Per-bar X, Y and owning collection from the latest ShowOnChart, returned through
        /// ILineSettings.GetOwner; it stays null until a call with non-null data.
        /// </summary>
        internal LineCollectionData _barsData;

        /// <summary>
        /// Bar series with no data of its own, whose fill color and title are set through
        /// ILineSettings.SetColor.
        /// </summary>
        private BarSeries _legend;

        /// <summary>
        /// The Y values last passed to ShowOnChart, handed out by GetIndicatorValues so other
        /// indicators can use them as input.
        /// </summary>
        internal double[] _indicatorValues;
        /// <summary>
        /// Count of leading input elements with no indicator value, set in Calculate; ShowOnChart
        /// adds it to each X value and GetFirstPointIndex reports it.
        /// </summary>
        internal int _indicatorValuesStartCorrection;
        internal ValueLabelLine _valueLabel;

        #endregion


        #region property routine

        private const string IndicatorTitle = "Market Facilitation Index";

        /// <summary>
        /// Indicator is clipped outside the segment it belongs to.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }

        #endregion


        #region constructor

        /// <summary>
        /// No chart objects exist until CompleteWithChart runs, so the property callback returns
        /// early if fired before that.
        /// </summary>
        public MarketFacilitationIndex() : base(null, null)
        {
            Title = IndicatorTitle;
        }

        #endregion


        #region initialization

        /// <summary>
        /// Needs OwnerView, OwnerChart, yAxisSeg and _axisX, which CompleteWithChart sets before
        /// calling it. LimitYToStackSegment is read here, so a value set earlier takes effect at
        /// this point.
        /// </summary>
        private void InitializeChartObjects()
        {
            // lines
            _priceUpVolumeUpLineCollection = new LineCollection(OwnerView, _axisX, yAxisSeg);
            _priceUpVolumeUpLineCollection.Tag = this;
            _priceUpVolumeUpLineCollection.Highlight = Highlight.None;
            _priceUpVolumeUpLineCollection.Title.Text = Title;
            _priceUpVolumeUpLineCollection.AllowUserInteraction = false;
            _priceUpVolumeUpLineCollection.LimitYToStackSegment = LimitYToStackSegment;
            OwnerView.LineCollections.Add(_priceUpVolumeUpLineCollection);

            _fadeSeries = new LineCollection(OwnerView, _axisX, yAxisSeg);
            _fadeSeries.Tag = this;
            _fadeSeries.Highlight = Highlight.None;
            _fadeSeries.Title.Text = Title;
            _fadeSeries.AllowUserInteraction = false;
            _fadeSeries.LimitYToStackSegment = LimitYToStackSegment;
            OwnerView.LineCollections.Add(_fadeSeries);

            _fakeSeries = new LineCollection(OwnerView, _axisX, yAxisSeg);
            _fakeSeries.Tag = this;
            _fakeSeries.Highlight = Highlight.None;
            _fakeSeries.Title.Text = Title;
            _fakeSeries.AllowUserInteraction = false;
            _fakeSeries.LimitYToStackSegment = LimitYToStackSegment;
            OwnerView.LineCollections.Add(_fakeSeries);

            _priceDownVolumeDownLineCollection = new LineCollection(OwnerView, _axisX, yAxisSeg);
            _priceDownVolumeDownLineCollection.Tag = this;
            _priceDownVolumeDownLineCollection.Highlight = Highlight.None;
            _priceDownVolumeDownLineCollection.Title.Text = Title;
            _priceDownVolumeDownLineCollection.AllowUserInteraction = false;
            _priceDownVolumeDownLineCollection.LimitYToStackSegment = LimitYToStackSegment;
            OwnerView.LineCollections.Add(_priceDownVolumeDownLineCollection);

            // These colors are also what ShowOnChart copies to the value label according to the
            // last bar's category.
            _priceUpVolumeUpLineCollection.LineStyle.Color = Colors.Green;
            _fadeSeries.LineStyle.Color = Colors.Maroon;
            _fakeSeries.LineStyle.Color = Colors.Blue;
            _priceDownVolumeDownLineCollection.LineStyle.Color = Colors.Fuchsia;

            yAxisSeg.Title.Text = Title;

            // color range
            _legend = new BarSeries(OwnerView, _axisX, yAxisSeg);
            _legend.Fill.Style = RectFillStyle.ColorOnly;
            _legend.Fill.GradientFill = GradientFill.Solid;
            _legend.AllowUserInteraction = false;
            OwnerView.BarSeries.Add(_legend);

            // price value label
            _valueLabel = new ValueLabelLine(OwnerChart, _axisX, yAxisSeg);
            _valueLabel.SetValueLabelStyle(Color.FromArgb(255, 0, 80, 0));
            // The label is hidden while the indicator is clipped to its segment and shown
            // otherwise; the property callback keeps this in step.
            _valueLabel.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(_valueLabel);

            IsInitialized = true;
        }

        #endregion


        #region IndicatorBase members

        /// <summary>
        /// Each series is taken out of the view before it is disposed, then the label is closed,
        /// and the base cleanup runs last.
        /// </summary>
        internal override void OnRemove()
        {
            this.OwnerView.LineCollections.Remove(_priceUpVolumeUpLineCollection);
            this._priceUpVolumeUpLineCollection.Dispose();

            this.OwnerView.LineCollections.Remove(_fadeSeries);
            this._fadeSeries.Dispose();

            this.OwnerView.LineCollections.Remove(_fakeSeries);
            this._fakeSeries.Dispose();

            this.OwnerView.LineCollections.Remove(_priceDownVolumeDownLineCollection);
            this._priceDownVolumeDownLineCollection.Dispose();

            this.OwnerView.BarSeries.Remove(_legend);
            this._legend.Dispose();

            // price value label
            _valueLabel.Close();

            base.OnRemove();
        }

        internal override void CompleteWithChart(TradingChart chart)
        {
            // The base call comes first so OwnerChart and OwnerView are available to
            // InitializeChartObjects.
            base.CompleteWithChart(chart);

            _axisX = OwnerChart.xAxisMain;
            InitializeChartObjects();
        }

        internal override string GetSeriesTitle(SeriesBaseXY series)
        {
            return Title;
        }

        /// <summary>
        /// Reports how many leading input elements have no value, e.g. 1 when 100 inputs give 99
        /// values.
        /// </summary>
        internal override int GetFirstPointIndex(SeriesBaseXY series = null)
        {
            return _indicatorValuesStartCorrection;
        }

        #endregion


        #region public API

        public override double[][] GetIndicatorValues()
        {
            // Wraps whatever ShowOnChart last stored, so the inner array is null before any call.
            return new double[][] { _indicatorValues };
        }

        #endregion


        #region internal & private routine

        /// <summary>
        /// Input defaults to times; a source indicator's series takes priority over an OHLC field,
        /// and highs and lows are passed through unchanged. Values and category codes come back
        /// through the out parameters.
        /// </summary>
        internal void Calculate(double[] times, double[] highs, double[] lows, out double[] indicatorValues, out int[] typeId)
        {
            var inputData = times;
            // Length is taken from times before any replacement, so the start correction is
            // measured against times even when another input array is used.
            var inputDataLength = inputData.Length;
            indicatorOffset = 0;

            // check for secondary Indicator
            if (_source != null)
            {
                var indicatorValuess = _source.GetIndicatorValues();
                // An out-of-range series index is reset to 0, e.g. index 2 against a source with
                // two series selects the first series and keeps 0 for later calls.
                if (_seriesIndex < 0 || _seriesIndex + 1 > indicatorValuess.Length)
                {
                    _seriesIndex = 0;
                }
                inputData = indicatorValuess[_seriesIndex];
                // The source's own offset is carried over so this indicator's bars line up with
                // the source's shifted points.
                indicatorOffset = _source.indicatorOffset;
            }
            // check for input OhlcField
            else if (_ohlcField != null)
            {
                var ohlcData = OwnerChart.GetCurrentData();
                switch (_ohlcField)
                {
                    case OhlcField.Open: inputData = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcData); break;
                    case OhlcField.High: inputData = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData); break;
                    case OhlcField.Low: inputData = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData); break;
                    case OhlcField.Close: inputData = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcData); break;
                    case OhlcField.Volume: inputData = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData); break;
                    case OhlcField.OpenInterest: inputData = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcData); break;
                }
            }

            // Calculate Indicator
            indicatorValues = null;
            typeId = null;
            TechnicalAnalysisRoutines.CalculateMarketFacilitationIndex(inputData, highs, lows, out indicatorValues, out typeId);

            if (indicatorValues != null)
            {
                // Example: 100 input elements and 99 values give a correction of 1.
                _indicatorValuesStartCorrection = inputDataLength - indicatorValues.Length;
            }
            else
            {
                _indicatorValuesStartCorrection = 0;
            }
        }

        /// <summary>
        /// Preconditions: times must hold at least as many elements as highs, and typeId must match
        /// highs element by element. The highs argument is the Y value array for the bars.
        /// </summary>
        internal void ShowOnChart(double[] times, int[] typeId, double[] highs)
        {
            // clear
            _priceUpVolumeUpLineCollection.Lines = new SegmentLine[0];
            _fadeSeries.Lines = new SegmentLine[0];
            _fakeSeries.Lines = new SegmentLine[0];
            _priceDownVolumeDownLineCollection.Lines = new SegmentLine[0];

            // Stored even when null, so GetIndicatorValues then returns a null series.
            _indicatorValues = highs;

            if (times != null && typeId != null && highs != null)
            {
                // update times
                var modTimes = new double[highs.Length];
                for (int i = 0; i < highs.Length; i++)
                {
                    // The shift is added to the time value itself, e.g. times[0] = 5 with
                    // correction 1 and offset 0 gives an X of 6.
                    modTimes[i] = times[i] + _indicatorValuesStartCorrection + indicatorOffset;
                }

                var n = modTimes.Length;
                // These three values feed GetWidth.
                _verticalBarsStat.FirstX = modTimes[0];
                _verticalBarsStat.LastX = modTimes[n - 1];
                _verticalBarsStat.Count = n;

                _barsData = new LineCollectionData();
                _barsData.XValues = modTimes;
                _barsData.YValues = highs;
                _barsData.Lines = new LineCollection[highs.Length];

                // One vertical bar per point; each is then routed by its category code, so a bar
                // lands in at most one collection.
                var lines = ChartRoutines.MakeLineCollectionVerticalBars(0, modTimes, highs);
                var up = new List<SegmentLine>();
                var fake = new List<SegmentLine>();
                var middle = new List<SegmentLine>();
                var down = new List<SegmentLine>();
                for (int i = 0; i < modTimes.Length; i++)
                {
                    // Codes other than 1 to 4 draw no bar and leave that entry of _barsData.Lines
                    // null.
                    if (typeId[i] == 1)
                    {
                        up.Add(lines[i]);
                        _barsData.Lines[i] = _priceUpVolumeUpLineCollection;

                        // Only the last bar's category decides the value label color.
                        if (i == modTimes.Length - 1)
                        {
                            _valueLabel.SetValueLabelStyle(_priceUpVolumeUpLineCollection.LineStyle.Color);
                        }
                    }
                    else if (typeId[i] == 2)
                    {
                        fake.Add(lines[i]);
                        _barsData.Lines[i] = _fakeSeries;

                        if (i == modTimes.Length - 1)
                        {
                            _valueLabel.SetValueLabelStyle(_fakeSeries.LineStyle.Color);
                        }
                    }
                    else if (typeId[i] == 3)
                    {
                        // Code 3 goes to the fuchsia collection, while code 4 below goes to the
                        // maroon one.
                        middle.Add(lines[i]);
                        _barsData.Lines[i] = _priceDownVolumeDownLineCollection;

                        if (i == modTimes.Length - 1)
                        {
                            _valueLabel.SetValueLabelStyle(_priceDownVolumeDownLineCollection.LineStyle.Color);
                        }
                    }
                    else if (typeId[i] == 4)
                    {
                        down.Add(lines[i]);
                        _barsData.Lines[i] = _fadeSeries;

                        if (i == modTimes.Length - 1)
                        {
                            _valueLabel.SetValueLabelStyle(_fadeSeries.LineStyle.Color);
                        }
                    }
                }

                // Lines are assigned once per collection after routing, replacing the empty arrays
                // set at the start.
                _priceUpVolumeUpLineCollection.Lines = up.ToArray();
                _fakeSeries.Lines = fake.ToArray();
                _priceDownVolumeDownLineCollection.Lines = middle.ToArray();
                _fadeSeries.Lines = down.ToArray();

                Update(IndicatorUpdateFlags.Appearance);

                // The label shows the last bar's value.
                _valueLabel.SetValue(highs[highs.Length - 1]);
            }
            else
            {
                // With missing data the label gets Double.MaxValue instead of a bar value.
                _valueLabel.SetValue(Double.MaxValue);
            }

            // check for dependence
            foreach (Indicator indicator in OwnerChart.Indicators)
            {
                indicator.SignalDataChange(this);
            }

            bool ignoreDuplicatedValues;
            // The segment's Y axis is refitted after every call, whether or not data was drawn.
            yAxisSeg.Fit(0, out ignoreDuplicatedValues, false, false);
        }

        internal override void SetValueLabelStyle(ValueLabelType valueLabelType)
        {
            _valueLabel.ConfigValueLabelType(valueLabelType);
        }

        /// <summary>
        /// Bar width in pixels: the pixel distance from first to last bar divided by the gaps
        /// between them, floored and kept within 1 to 10. Example: first bar at 100 px, last at 400
        /// px and 31 bars give 300 / 30 = 10, returned as 9.5; 61 bars give 5, returned as 4.5; one
        /// bar or none gives 9.5.
        /// </summary>
        float ILineSettings.GetWidth()
        {
            var maxWidth = 10f;

            if (_verticalBarsStat.Count > 1)
            {
                maxWidth = (float)Math.Floor((_axisX.ValueToCoord(_verticalBarsStat.LastX, true) - _axisX.ValueToCoord(_verticalBarsStat.FirstX, true)) / (double)(_verticalBarsStat.Count - 1));
            }

            if (maxWidth > 10) maxWidth = 10;
            if (maxWidth < 1)
            {
                // A width clamped up to 1 is returned as 1 without the half-pixel reduction.
                maxWidth = 1;
            }
            else
            {
                //to avoid the vertical lines appear doubled due to chart rendering object placement rounding
                maxWidth -= 0.5f;
            }

            return maxWidth;
        }

        /// <summary>
        /// All four collections get the floor of the width minus half a pixel, e.g. 9.5 becomes 8.5
        /// and 1 becomes 0.5.
        /// </summary>
        void ILineSettings.SetWidth(float width)
        {
            _priceUpVolumeUpLineCollection.LineStyle.Width = Math.Floor(width) - 0.5;
            _fadeSeries.LineStyle.Width = Math.Floor(width) - 0.5;
            _fakeSeries.LineStyle.Width = Math.Floor(width) - 0.5;
            _priceDownVolumeDownLineCollection.LineStyle.Width = Math.Floor(width) - 0.5;
        }

        void ILineSettings.SetColor(Color legendColor, string title)
        {
            _legend.Fill.Color = legendColor;
            _legend.Title.Text = title;
        }

        bool ILineSettings.IsVisible()
        {
            return true;
        }

        /// <summary>
        /// Returns null until ShowOnChart has run with non-null data.
        /// </summary>
        LineCollectionData ILineSettings.GetOwner()
        {
            return _barsData;
        }

        /// <summary>
        /// Indicator is clipped outside the segment it belongs to.
        /// </summary>
        private static void LimitYToStackSegmentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var MarketFacilitationIndex = (MarketFacilitationIndex)d;
            // Returns early before InitializeChartObjects has run, which reads the current value
            // itself; only two collections are checked because all four are created together.
            if (MarketFacilitationIndex._priceUpVolumeUpLineCollection == null || MarketFacilitationIndex._fadeSeries == null)
            {
                return;
            }

            // All four collections and the label change inside one Begin_InternalChange, followed
            // by a single appearance update.
            MarketFacilitationIndex.Begin_InternalChange(delegate ()
            {
                MarketFacilitationIndex._priceUpVolumeUpLineCollection.LimitYToStackSegment = MarketFacilitationIndex._fadeSeries.LimitYToStackSegment = (bool)e.NewValue;

                MarketFacilitationIndex._fakeSeries.LimitYToStackSegment = MarketFacilitationIndex._priceDownVolumeDownLineCollection.LimitYToStackSegment = (bool)e.NewValue;

                MarketFacilitationIndex._valueLabel.SetHidden((bool)e.NewValue);
                MarketFacilitationIndex.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        #endregion


        #region DependencyProperty

        /// <summary>
        /// Defaults to true, so the indicator starts clipped to its segment with the value label
        /// hidden.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register("LimitYToStackSegment", typeof(bool), typeof(MarketFacilitationIndex), new PropertyMetadata(true, LimitYToStackSegmentPropertyChanged));

        #endregion
    }
}

/*
 * Draws a Market Facilitation Index as vertical bars in its own chart segment, sorting the bars by
 * a per-bar state code into four coloured line collections. AttachToChart must run first: it takes
 * the chart's date axis and builds the collections, a bar series and a value label, and the other
 * methods use these fields directly. CalculateIndicator picks the input series and runs the
 * calculation. It also records how many leading inputs got no value. SetIndicatorValues then
 * places the results on the date axis and records bar statistics for the width routines. It also
 * updates the label, notifies the chart's indicators and refits the segment's Y axis.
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
    /// Besides being a segment indicator, exposes its bars through IBarSeries_MACD: the bar width
    /// comes from the spacing of the first and last bar, and the per-bar data records which
    /// collection each bar went to.
    /// </summary>
    public class MarketFacilitationIndex : SegmentIndicator, IBarSeries_MACD
    {
        /// <summary>
        /// Date axis of the owning chart, copied in AttachToChart; it is null until then.
        /// </summary>
        private AxisX _dateAxis;

        /// <summary>
        /// One collection per state code: code 1 goes to _bullLC1, 2 to _bearLC1, 3 to _bullLC2 and
        /// 4 to _bearLC2; see SetIndicatorValues.
        /// </summary>
        internal LineCollection _bullLC1;
        internal LineCollection _bearLC1;

        internal LineCollection _bullLC2;
        internal LineCollection _bearLC2;

        /// <summary>
        /// First bar X, last bar X and bar count from the latest SetIndicatorValues with valid
        /// input, read by GetCorrentWidth.
        /// </summary>
        internal VerticalBarsStat _barsStat;
        /// <summary>
        /// Dates, values and the owning collection of each bar, replaced on each SetIndicatorValues
        /// with valid input and returned by GetVerticalBarsData.
        /// </summary>
        internal LineCollectionData _barsData;

        private BarSeries _volumeChart;

        /// <summary>
        /// Last values passed to SetIndicatorValues, null included; GetIndicatorValues wraps them
        /// as its single series.
        /// </summary>
        internal double[] _indicatorValues;

        /// <summary>
        /// Number of leading inputs with no indicator value: the date count minus the result count,
        /// or 0 when the calculation returns null. It is also returned as the buffer size.
        /// </summary>
        internal int _calculationOffset;

        internal bool _limitYToStackSegment = true;

        private const string INDICATOR_TITLE = "Market Facilitation Index";

        internal ValueLabel _valueLabel;

        public MarketFacilitationIndex() : base(null, null)
        {
            Title = Localization.Strings.MarketFacilityIndex;
        }

        #region Properties
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return _limitYToStackSegment; }
            set
            {
                _limitYToStackSegment = value;
                // Before CreateObjects runs, only the flag is stored; CreateObjects then copies it
                // into each collection and the label.
                if(_bullLC1 != null && _bullLC2 != null && _bearLC1 != null && _bearLC2 != null)
                    ApplyIfConstructed(() => // To avoid cross thread invokes
                    {
                        // All four collections share one clipping setting, so every kind of bar is
                        // clipped alike.
                        _bearLC1.LimitYToStackSegment = _bearLC2.LimitYToStackSegment = _bullLC2.LimitYToStackSegment = _bullLC1.LimitYToStackSegment = value;
                        _valueLabel.SetVisibilityOfYOutofBoundsValue(_limitYToStackSegment);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
            }
        }
        #endregion

        #region Methods

        #region Overrides
        private void CreateObjects()
        {
            // The four collections are built the same way and share the date axis and this
            // segment's Y axis; Tag points back to this indicator and user interaction is turned
            // off.
            _bullLC1 = new LineCollection(_view, _dateAxis, _segmentYAxis);
            _bullLC1.Tag = this;
            _bullLC1.Highlight = Highlight.None;
            _bullLC1.Title.Text = Title;
            _bullLC1.AllowUserInteraction = false;
            _bullLC1.LimitYToStackSegment = LimitYToStackSegment;
            _view.LineCollections.Add(_bullLC1);
            _bearLC2 = new LineCollection(_view, _dateAxis, _segmentYAxis);
            _bearLC2.Tag = this;
            _bearLC2.Highlight = Highlight.None;
            _bearLC2.Title.Text = Title;
            _bearLC2.AllowUserInteraction = false;
            _bearLC2.LimitYToStackSegment = LimitYToStackSegment;
            _view.LineCollections.Add(_bearLC2);
            _bearLC1 = new LineCollection(_view, _dateAxis, _segmentYAxis);
            _bearLC1.Tag = this;
            _bearLC1.Highlight = Highlight.None;
            _bearLC1.Title.Text = Title;
            _bearLC1.AllowUserInteraction = false;
            _bearLC1.LimitYToStackSegment = LimitYToStackSegment;
            _view.LineCollections.Add(_bearLC1);
            _bullLC2 = new LineCollection(_view, _dateAxis, _segmentYAxis);
            _bullLC2.Tag = this;
            _bullLC2.Highlight = Highlight.None;
            _bullLC2.Title.Text = Title;
            _bullLC2.AllowUserInteraction = false;
            _bullLC2.LimitYToStackSegment = LimitYToStackSegment;
            _view.LineCollections.Add(_bullLC2);
            // The colours tell the four states apart; SetIndicatorValues also copies the last
            // bar's colour to the value label.
            _bullLC1.LineStyle.Color = Color.Green;
            _bearLC2.LineStyle.Color = Color.Maroon;
            _bearLC1.LineStyle.Color = Color.Blue;
            _bullLC2.LineStyle.Color = Color.Fuchsia;

            _segmentYAxis.Title.Text = Title;

            // No values are added to this bar series in this class; only its fill colour and title
            // are set, through IBarSeries_MACD.SetTitle.
            _volumeChart = new BarSeries(_view, _dateAxis, _segmentYAxis);
            _volumeChart.Fill.Style = RectFillStyle.ColorOnly;
            _volumeChart.Fill.GradientFill = GradientFill.Solid;
            _volumeChart.AllowUserInteraction = false;
            _view.BarSeries.Add(_volumeChart);

            _valueLabel = new ValueLabel(_owner, _dateAxis, _segmentYAxis);
            _valueLabel.SetValueLabelColor(Color.FromArgb(255, 0, 80, 0));
            _valueLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_valueLabel);

            _objectsConstructed = true;
        }

        #region Private methods
        /// <summary>
        /// Takes each chart object out of its view list before disposing it, then lets the base
        /// class finish the removal.
        /// </summary>
        internal override void RemoveIndicator()
        {
            _view.LineCollections.Remove(_bullLC1);
            _bullLC1.Dispose();
            _view.LineCollections.Remove(_bearLC2);
            _bearLC2.Dispose();
            _view.LineCollections.Remove(_bearLC1);
            _bearLC1.Dispose();
            _view.LineCollections.Remove(_bullLC2);
            _bullLC2.Dispose();
            _view.BarSeries.Remove(_volumeChart);
            _volumeChart.Dispose();
            _valueLabel.Dispose();
            base.RemoveIndicator();
        }
        #endregion

        internal override void AttachToChart(TradingChart chart)
        {
            // _owner._xAxis is read only after the base call, and CreateObjects needs _dateAxis to
            // be set first.
            base.AttachToChart(chart);
            _dateAxis = _owner._xAxis;
            CreateObjects();
        }

        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            return Title;
        }

        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            return _calculationOffset;
        }

        public override double[][] GetIndicatorValues()
        {
            return new double[][] { _indicatorValues };
        }

        internal void CalculateIndicator(double[] dates, double[] volume, double[] openInterest, out double[] calculatedMFIValues, out int[] vbarStat)
        {
            // Dates are the default input, and a source indicator or an OHLC field replaces them
            // below. valueCount is taken from the dates, so the offset is measured against the
            // date count even when another series is used.
            var sourceValues = dates;
            var valueCount = sourceValues.Length;
            _offset = 0;

            if(_sourceIndicator != null)
            {
                var indicatorValues = _sourceIndicator.GetIndicatorValues();
                // An out-of-range source index falls back to the first series. For example, with
                // two series and _sourceIndex 2, 2 + 1 > 2, so index 0 is used.
                if(_sourceIndex < 0 || _sourceIndex + 1 > indicatorValues.Length)
                    _sourceIndex = 0;
                sourceValues = indicatorValues[_sourceIndex];
                // Takes over the source indicator's own offset, so SetIndicatorValues adds both
                // shifts when placing the values.
                _offset = _sourceIndicator._offset;
            }
            else if(_sourceField != null)
            {
                var ohlcValues = _owner.GetCurrentData();
                // A field not listed here leaves the dates as the input.
                switch(_sourceField)
                {
                    case OhlcField.Open:
                        sourceValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcValues);
                        break;
                    case OhlcField.High:
                        sourceValues = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcValues);
                        break;
                    case OhlcField.Low:
                        sourceValues = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcValues);
                        break;
                    case OhlcField.Close:
                        sourceValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcValues);
                        break;
                    case OhlcField.Volume:
                        sourceValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcValues);
                        break;
                    case OhlcField.OpenInterest:
                        sourceValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcValues);
                        break;
                }
            }
            calculatedMFIValues = null;
            vbarStat = null;
            TechnicalAnalysisRoutines.CalculateMarketFacilitationIndex(sourceValues, volume, openInterest, out calculatedMFIValues, out vbarStat);
            // Example: 100 dates and 97 results give _calculationOffset 3; a null result gives 0.
            if(calculatedMFIValues != null)
                _calculationOffset = valueCount - calculatedMFIValues.Length;
            else
                _calculationOffset = 0;
        }

        internal void SetIndicatorValues(double[] sourceDates, int[] vbarStat, double[] indicatorValue)
        {
            // All four collections are emptied first, so null input leaves no bars drawn.
            _bullLC1.Lines = new SegmentLine[0];
            _bullLC2.Lines = new SegmentLine[0];
            _bearLC1.Lines = new SegmentLine[0];
            _bearLC2.Lines = new SegmentLine[0];
            _indicatorValues = indicatorValue;
            bool allowUserInteraction;
            // If any input is null, drawing is skipped and the label gets Double.MaxValue instead
            // of a value.
            if(sourceDates != null && vbarStat != null && indicatorValue != null)
            {
                var chartDates = new double[indicatorValue.Length];
                for(var i = 0; i < indicatorValue.Length; i++)
                    chartDates[i] = sourceDates[i] + _calculationOffset + _offset;
                var valueCount = chartDates.Length;
                // indicatorValue must hold at least one value, since its first and last dates are
                // read here.
                _barsStat.FirstX = chartDates[0];
                _barsStat.LastX = chartDates[valueCount - 1];
                _barsStat.Count = valueCount;
                _barsData = new LineCollectionData();
                _barsData.xValues = chartDates;
                _barsData.yValues = indicatorValue;
                _barsData.lineCollections = new LineCollection[indicatorValue.Length];

                // Each bar in result is read at the same index as its date in chartDates below.
                var result = ChartRoutines.MakeLineCollectionVerticalBars(0, chartDates, indicatorValue);

                var bull1 = new List<SegmentLine>();
                var bull2 = new List<SegmentLine>();
                var bear1 = new List<SegmentLine>();
                var bear2 = new List<SegmentLine>();

                // Each bar goes to the list for its state code, and the last bar's code also sets
                // the label colour.
                for(var i = 0; i < chartDates.Length; i++)
                {
                    // State codes other than 1 to 4 draw no bar and leave a null entry in
                    // _barsData.lineCollections.
                    if(vbarStat[i] == 1)
                    {
                        bull1.Add(result[i]);
                        _barsData.lineCollections[i] = _bullLC1;
                        if(i == chartDates.Length - 1)
                            _valueLabel.SetValueLabelColor(_bullLC1.LineStyle.Color);
                    }
                    else if(vbarStat[i] == 2)
                    {
                        bear1.Add(result[i]);
                        _barsData.lineCollections[i] = _bearLC1;
                        if(i == chartDates.Length - 1)
                            _valueLabel.SetValueLabelColor(_bearLC1.LineStyle.Color);
                    }
                    else if(vbarStat[i] == 3)
                    {
                        bull2.Add(result[i]);
                        _barsData.lineCollections[i] = _bullLC2;
                        if(i == chartDates.Length - 1)
                            _valueLabel.SetValueLabelColor(_bullLC2.LineStyle.Color);
                    }
                    else if(vbarStat[i] == 4)
                    {
                        bear2.Add(result[i]);
                        _barsData.lineCollections[i] = _bearLC2;
                        if(i == chartDates.Length - 1)
                            _valueLabel.SetValueLabelColor(_bearLC2.LineStyle.Color);
                    }
                }
                // Each collection gets its lines once, after sorting, replacing the empty arrays
                // set at the top.
                _bullLC1.Lines = bull1.ToArray();
                _bearLC1.Lines = bear1.ToArray();
                _bullLC2.Lines = bull2.ToArray();
                _bearLC2.Lines = bear2.ToArray();

                Update(IndicatorUpdateFlags.Appearance);
                // The label shows the last value; its colour was set in the loop above.
                _valueLabel.SetValueLabelPositionAndText(indicatorValue[indicatorValue.Length - 1]);
            }
            else
                _valueLabel.SetValueLabelPositionAndText(Double.MaxValue);
            // Every indicator on the chart is told only after the new values are stored, so
            // GetIndicatorValues already returns them.
            foreach(var indicator in _owner.Indicators)
                indicator.OnSourceUpdated(this);
            allowUserInteraction = false;
            // The out value from Fit is not used here.
            _segmentYAxis.Fit(0, out allowUserInteraction, false, false);
        }

        internal override void ApplyValueLabelStyle(ValueLabelType valueLabelType)
        {
            _valueLabel.SetValueLabelType(valueLabelType);
        }

        float IBarSeries_MACD.GetCorrentWidth()
        {
            // Pixel width per bar: the spacing between the first and last bar divided by the
            // number of gaps, capped at 10, then either raised to 1 or reduced by 0.5. For
            // example, bars at 100 and 500 px with Count 41 give 400 / 40 = 10, returned as 9.5;
            // with 0 or 1 bar, the default of 10 also yields 9.5.
            float width = 10f;
            if(_barsStat.Count > 1)
            {
                var xCoordFirstBar = _dateAxis.ValueToCoord(_barsStat.FirstX, true);
                var xCoordLastBar = _dateAxis.ValueToCoord(_barsStat.LastX, true);
                // Example: 400 px over 199 gaps floors to 2, returned as 1.5; less than 1 px per
                // gap floors to 0 and becomes 1.
                width = (float)Math.Floor((double)(xCoordLastBar - xCoordFirstBar) / (_barsStat.Count - 1));
            }

            if(width > 10)
                width = 10;

            if(width < 1)
                width = 1;
            else
                width -= 0.5f;

            return width;
        }

        void IBarSeries_MACD.SetLineWidth(float width)
        {
            // Each collection gets the floored width minus 0.5; for example, 9.5 becomes 8.5 and 1
            // becomes 0.5.
            _bullLC1.LineStyle.Width = Math.Floor(width) - 0.5f;
            _bearLC1.LineStyle.Width = Math.Floor(width) - 0.5f;
            _bullLC2.LineStyle.Width = Math.Floor(width) - 0.5f;
            _bearLC2.LineStyle.Width = Math.Floor(width) - 0.5f;
        }

        void IBarSeries_MACD.SetTitle(Color color, string text)
        {
            _volumeChart.Fill.Color = color;
            _volumeChart.Title.Text = text;
        }

        bool IBarSeries_MACD.IsActive()
        {
            // Always reports this indicator as having active bars.
            return true;
        }

        LineCollectionData IBarSeries_MACD.GetVerticalBarsData()
        {
            return _barsData;
        }
        #endregion

        #endregion
    }
}

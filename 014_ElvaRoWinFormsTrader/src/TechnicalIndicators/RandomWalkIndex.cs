/*
 * Computes the Random Walk Index and draws it in its own chart segment as two lines, RWI High and
 * RWI Low, each with a value label showing its last value. AttachToChart takes the owner's X axis
 * and builds the series and labels, and RemoveIndicator takes them down again.
 * CalculateValuesFromHighLowClose picks the input, runs
 * TechnicalAnalysisRoutines.CalculateRandomWalkIndex and stores _dataStartOffset.
 * ShowIndicatorData uses that offset and _offset to place each result on a date, so it must run
 * after the calculation. Property setters store the new value and, once the series exist, restyle
 * them or request an update.
 */
using System;
using System.Drawing;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// The two line series hold the computed values, and GetIndicatorValues reads them back so that
    /// other indicators can use this one as their source.
    /// </summary>
    public class RandomWalkIndex : SegmentIndicator
    {
        #region Fields

        #region Indicator specific

        /// <summary>
        /// Used as the look-back length for the calculation; the PeriodCount setter keeps it at 1
        /// or more.
        /// </summary>
        internal int _periodCount = 14;
        /// <summary>
        /// These initial colors are assigned again through the properties in the constructor.
        /// </summary>
        internal Color _rwiHighColor = Definitions.AppearanceSettings.CandleUpColor;
        internal Color _rwiLowColor = Definitions.AppearanceSettings.CandleDownColor;

        #endregion

        #region Common

        /// <summary>
        /// Created in CreateMainIndicatorObjects and removed in RemoveIndicator. The property
        /// setters test them for null to tell whether the indicator is attached yet.
        /// </summary>
        internal PointLineSeries _rwiHighLimitSeries, _rwiLowLimitSeries;
        internal Charting.Axes.AxisX _xAxisTimeBased;
        /// <summary>
        /// Value labels for the last RWI High and RWI Low values, placed on the same axes as the
        /// lines.
        /// </summary>
        internal ValueLabel _rwiHighSeriesTextMarker, _rwiLowSeriesTextMarker;
        /// <summary>
        /// Set by CalculateValuesFromHighLowClose and read both by ShowIndicatorData and by
        /// GetBufferSize.
        /// </summary>
        internal int _dataStartOffset;

        private const string _defaultTitle = "RWI";
        internal double _lineWidth = 2;
        internal bool _limitYToStackSegment = true;

        #endregion

        #endregion

        /// <summary>
        /// The series are still null here, so the color setters only store the colors, and
        /// CreateMainIndicatorObjects applies them later.
        /// </summary>
        public RandomWalkIndex()
            : base(null, null)
        {
            this.Title = "Random Walk Index";

            this.RWIHighColor = Definitions.AppearanceSettings.CandleUpColor;
            this.RWILowColor = Definitions.AppearanceSettings.CandleDownColor;
        }

        #region Create and destroy

        /// <summary>
        /// Needs _view, _owner and _segmentYAxis from base.AttachToChart and _xAxisTimeBased from
        /// AttachToChart. _objectsConstructed is set only after every series and label exists.
        /// </summary>
        private void CreateMainIndicatorObjects()
        {
            _rwiHighLimitSeries = new PointLineSeries(_view, _xAxisTimeBased, _segmentYAxis);
            _rwiHighLimitSeries.LineStyle.Width = _lineWidth;
            _rwiHighLimitSeries.Title.Text = "RWI High";
            _rwiHighLimitSeries.Tag = this;
            this._view.PointLineSeries.Add(_rwiHighLimitSeries);

            _rwiLowLimitSeries = new PointLineSeries(_view, _xAxisTimeBased, _segmentYAxis);
            _rwiLowLimitSeries.LineStyle.Width = _lineWidth;
            _rwiLowLimitSeries.Title.Text = "RWI Low";
            _rwiLowLimitSeries.Tag = this;
            this._view.PointLineSeries.Add(_rwiLowLimitSeries);

            // Any clip setting chosen before attachment takes effect here, on both lines at once.
            _rwiHighLimitSeries.LimitYToStackSegment = _rwiLowLimitSeries.LimitYToStackSegment = this.LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(_rwiHighLimitSeries, _lineWidth, this.RWIHighColor);
            ChartRoutines.UpdateLineAndPointStyle(_rwiLowLimitSeries, _lineWidth, this.RWILowColor);

            // Starts the segment axis at 0 to 100; ShowIndicatorData later calls FitSegmentYAxis
            // after loading data.
            _segmentYAxis.SetRange(0, 100);

            _segmentYAxis.Title.Text = this.Title;

            // The labels go into the owner's _indicatorPanes, not into the view's series list.
            _rwiHighSeriesTextMarker = new ValueLabel(_owner, _xAxisTimeBased, _segmentYAxis);
            _rwiHighSeriesTextMarker.SetValueLabelColor(this.RWIHighColor);
            _rwiHighSeriesTextMarker.SetVisibilityOfYOutofBoundsValue(this.LimitYToStackSegment);
            _owner._indicatorPanes.Add(_rwiHighSeriesTextMarker);

            _rwiLowSeriesTextMarker = new ValueLabel(_owner, _xAxisTimeBased, _segmentYAxis);
            _rwiLowSeriesTextMarker.SetValueLabelColor(this.RWILowColor);
            _rwiLowSeriesTextMarker.SetVisibilityOfYOutofBoundsValue(this.LimitYToStackSegment);
            _owner._indicatorPanes.Add(_rwiLowSeriesTextMarker);

            _objectsConstructed = true;
        }

        internal override void AttachToChart(TradingChart owner)
        {
            base.AttachToChart(owner);
            // The X axis must be assigned before CreateMainIndicatorObjects, because the series
            // and label constructors take it.
            _xAxisTimeBased = _owner._xAxis;
            CreateMainIndicatorObjects();
        }

        /// <summary>
        /// Each series is taken out of the view before it is disposed. The base cleanup runs last,
        /// after this class's own objects are gone.
        /// </summary>
        internal override void RemoveIndicator()
        {
            this._view.PointLineSeries.Remove(_rwiHighLimitSeries);
            _rwiHighLimitSeries.Dispose();

            this._view.PointLineSeries.Remove(_rwiLowLimitSeries);
            _rwiLowLimitSeries.Dispose();

            _rwiHighSeriesTextMarker.Dispose();
            _rwiLowSeriesTextMarker.Dispose();

            base.RemoveIndicator();
        }

        #endregion

        #region Property access

        /// <summary>
        /// Gets the title of the given series.
        /// </summary>
        /// <param name="series">Series</param>
        /// <returns>Returns the title of the series.</returns>
        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            // ReferenceEquals matches only these exact instances; any other series falls through
            // to the indicator title.
            if (ReferenceEquals(series, _rwiHighLimitSeries))
            {
                return "RWI High";
            }
            if (ReferenceEquals(series, _rwiLowLimitSeries))
            {
                return "RWI Low";
            }
            return this.Title;
        }

        /// <summary>
        /// Gets the current number of points.
        /// </summary>
        /// <param name="series">Series (Not used)</param>
        /// <returns>Returns the number of loaded points.</returns>
        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            // This is the count of leading input points that produce no RWI value, which
            // GetDataBinRangeByDataIndex adds to a point index to find its bar. Example: 100 input
            // values and 86 RWI values give 14.
            return _dataStartOffset;
        }

        #endregion

        #region Indicator specific

        public override double[][] GetIndicatorValues()
        {
            // RWI High is at index 0 and RWI Low at index 1; an indicator that uses this one as
            // its source selects between them with its _sourceIndex.
            return new double[][] { _rwiHighLimitSeries.GetYValues(), _rwiLowLimitSeries.GetYValues() };
        }

        /// <summary>
        /// Picks the input in this order: another indicator's output, then a chosen OHLC field, and
        /// otherwise arrayOpen. dataLength is read from arrayOpen before any of those replacements,
        /// so _dataStartOffset is measured against arrayOpen.
        /// </summary>
        internal void CalculateValuesFromHighLowClose(double[] arrayOpen, double[] arrayHigh, double[] arrayLow, out double[] arrayHighRWI, out double[] arrayLowRWI)
        {
            var dataSource = arrayOpen;
            int dataLength = dataSource.Length;

            _offset = 0;
            if (_sourceIndicator != null)
            {
                // One of the parameters might be another indicator
                var otherIndicatorData = _sourceIndicator.GetIndicatorValues();

                // An index out of range falls back to the first array. For example, index 2 or -1
                // against a source with two arrays becomes 0.
                if (_sourceIndex < 0 || _sourceIndex + 1 > otherIndicatorData.Length)
                {
                    _sourceIndex = 0;
                }

                dataSource = otherIndicatorData[_sourceIndex];
                // Takes over the source indicator's own date offset, so that the points line up
                // with the dates that source used.
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField != null)
            {
                var data = _owner.GetCurrentData();
                // A field value without a case leaves dataSource as arrayOpen.
                switch (_sourceField)
                {
                    case OhlcField.Open:
                        dataSource = OhlcDataRoutines.GetOpenValuesFromOhlcData(data);
                        break;
                    case OhlcField.High:
                        dataSource = OhlcDataRoutines.GetHighValuesFromOhlcData(data);
                        break;
                    case OhlcField.Low:
                        dataSource = OhlcDataRoutines.GetLowValuesFromOhlcData(data);
                        break;
                    case OhlcField.Close:
                        dataSource = OhlcDataRoutines.GetCloseValuesFromOhlcData(data);
                        break;
                    case OhlcField.Volume:
                        dataSource = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data);
                        break;
                    case OhlcField.OpenInterest:
                        dataSource = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data);
                        break;
                }
            }

            // Only the first input follows the source choice; arrayHigh and arrayLow are always
            // the arrays passed in.
            TechnicalAnalysisRoutines.CalculateRandomWalkIndex(dataSource, arrayHigh, arrayLow, _periodCount, out arrayHighRWI, out arrayLowRWI);

            if (arrayHighRWI != null)
            {
                // For example, 60 input values and 40 RWI values give an offset of 20.
                _dataStartOffset = dataLength - arrayHighRWI.Length;
            }
            else
            {
                // A null result resets the offset, so a later GetBufferSize returns 0.
                _dataStartOffset = 0;
            }
        }

        internal void ShowIndicatorData(double[] arrayDates, double[] arrayHighRWI, double[] arrayLowRWI)
        {
            // Old points are cleared first, so both lines stay empty when there is nothing to
            // show.
            _rwiHighLimitSeries.Clear();
            _rwiLowLimitSeries.Clear();

            if (arrayDates != null && arrayHighRWI != null && arrayLowRWI != null && arrayHighRWI.Length > 0 && arrayLowRWI.Length > 0)
            {
                var xValues = new double[arrayHighRWI.Length];
                for (int i = 0; i < arrayHighRWI.Length; i++)
                {
                    // Example: a data start offset of 14 and an offset of 0 put
                    // the first RWI value at arrayDates[14].
                    xValues[i] = arrayDates[i + _dataStartOffset + _offset];
                }
                
                _rwiHighLimitSeries.AddPoints(xValues, arrayHighRWI, false);
                _rwiLowLimitSeries.AddPoints(xValues, arrayLowRWI, false);

                // Null and empty result arrays are handled in the else branch.
                _rwiHighSeriesTextMarker.SetValueLabelPositionAndText(arrayHighRWI[arrayHighRWI.Length - 1]);
                _rwiLowSeriesTextMarker.SetValueLabelPositionAndText(arrayLowRWI[arrayLowRWI.Length - 1]);
            }
            else
            {
                // When there is no data, both labels receive Double.MaxValue instead of a value.
                _rwiHighSeriesTextMarker.SetValueLabelPositionAndText(Double.MaxValue);
                _rwiLowSeriesTextMarker.SetValueLabelPositionAndText(Double.MaxValue);
            }

            // Each indicator of the owner, this one included, gets OnSourceUpdated only after the
            // series hold the new points, so GetIndicatorValues already returns them.
            foreach (var indicator in _owner.Indicators)
            {
                indicator.OnSourceUpdated(this);
            }
            // The axis is fitted last, after the new values are loaded.
            FitSegmentYAxis();
        }

        internal override void ApplyValueLabelStyle(ValueLabelType valueLabelType)
        {
            // Both labels always get the same label type.
            _rwiHighSeriesTextMarker.SetValueLabelType(valueLabelType);
            _rwiLowSeriesTextMarker.SetValueLabelType(valueLabelType);
        }

        /// <summary>
        /// Gets or sets the period count used in the calculation.
        /// </summary>
        [System.ComponentModel.Description("The number of time periods used to calculate the Random Walk Index.")]
        [System.ComponentModel.DefaultValue(typeof(int), "14")]
        public int PeriodCount
        {
            get { return _periodCount; }
            set
            {
                // Values below 1 are clamped. For example, 0 or -5 become 1.
                if (value < 1) value = 1;
                _periodCount = value;

                // Before attachment the value is only stored, and it is read at the next
                // calculation.
                if (_rwiHighLimitSeries != null && _rwiLowLimitSeries != null)
                {
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of the High level line in RWI.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the color of the RWI High line.")]
        public System.Drawing.Color RWIHighColor
        {
            get { return _rwiHighColor; }
            set
            {
                _rwiHighColor = value;

                if (_rwiHighLimitSeries != null)
                {
                    // Restyles the line with the current LineWidth, recolors its label to match,
                    // and then requests an appearance update.
                    ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_rwiHighLimitSeries, this.LineWidth, value);

                        _rwiHighSeriesTextMarker.SetValueLabelColor(value);

                        this.Update(IndicatorUpdateFlags.Appearance);
                    } );
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of the Low level line in RWI.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the color of the RWI Low line.")]
        public System.Drawing.Color RWILowColor
        {
            get { return _rwiLowColor; }
            set
            {
                _rwiLowColor = value;

                if (_rwiLowLimitSeries != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_rwiLowLimitSeries, this.LineWidth, value);

                        _rwiLowSeriesTextMarker.SetValueLabelColor(value);

                        this.Update(IndicatorUpdateFlags.Appearance);
                    } );
                }
            }
        }

        /// <summary>
        /// No lower bound is applied; the value is passed to both lines as it is.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the width of the indicator lines.")]
        [System.ComponentModel.DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get { return _lineWidth; }
            set
            {
                _lineWidth = value;

                if (_rwiHighLimitSeries != null && _rwiLowLimitSeries != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        // Each line keeps its own color; only the width is shared.
                        ChartRoutines.UpdateLineAndPointStyle(_rwiHighLimitSeries, value, this.RWIHighColor);
                        ChartRoutines.UpdateLineAndPointStyle(_rwiLowLimitSeries, value, this.RWILowColor);

                        this.Update(IndicatorUpdateFlags.Appearance);
                    } );
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the indicator is clipped to the segment it belongs to.
        /// </summary>
        [System.ComponentModel.Description("Indicator is clipped outside the segment it belongs to.")]
        [System.ComponentModel.DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return _limitYToStackSegment; }
            set
            {
                _limitYToStackSegment = value;

                if (_rwiHighLimitSeries != null && _rwiLowLimitSeries != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        // The lines and their labels are switched together, so a label follows its
                        // line's clipping.
                        _rwiHighLimitSeries.LimitYToStackSegment = _rwiLowLimitSeries.LimitYToStackSegment = value;
                        _rwiHighSeriesTextMarker.SetVisibilityOfYOutofBoundsValue(value);
                        _rwiLowSeriesTextMarker.SetVisibilityOfYOutofBoundsValue(value);

                        this.Update(IndicatorUpdateFlags.Appearance);
                    } );
                }
            }
        }

        #endregion
    }
}

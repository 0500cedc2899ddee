/*
 * Draws a standard deviation line for a trading chart in its own segment, with values computed by
 * TechnicalAnalysisRoutines.CalculateStandardDeviation. AttachToChart takes the owner's shared X
 * axis and then builds the line series and value label. Until then _series is null, so the
 * property setters only store their values. CalculateValues takes its input from a source
 * indicator, else from an OHLC field of the owner's current data, else from the passed array, and
 * records in _dataOffset how many leading positions have no result. SetSeriesValues maps the
 * results onto shifted X values, moves the label, notifies the owner's indicators and refits the
 * segment's Y axis.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// Standard Deviation Indicator.
    /// </summary>
    public class StandardDeviation : SegmentIndicator
    {

        #region Fields (11)
        private const MovingAverageType DefaultMovingAverageType = MovingAverageType.None;
        private const string DefaultTitle = "Standard Dev.";
        /// <summary>
        /// Stays null until ConstructObjects runs; each setter and data path checks or relies on it
        /// to know whether chart objects exist.
        /// </summary>
        internal PointLineSeries _series;
        /// <summary>
        /// Default period; the PeriodCount setter never stores a value below 1.
        /// </summary>
        internal int _periodCount = 20;
        internal MovingAverageType _movingAverageType = MovingAverageType.None;
        internal Color _lineColor = Definitions.AppearanceSettings.IndicatorPale;
        internal double _lineWidth = 2;
        internal bool _limitYToStackSegment = true;
        internal AxisX _axisX;
        internal ValueLabel _valueLabel;
        /// <summary>
        /// Count of leading input positions that have no indicator value, set by CalculateValues
        /// and read by SetSeriesValues and GetBufferSize.
        /// </summary>
        internal int _dataOffset;
        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Default constructor
        /// </summary>
        public StandardDeviation()
            : base(null, null)
        {
            // Title is set before any chart objects exist; ConstructObjects later copies it to the
            // series title and the Y axis title.
            Title = xwjxh.xbuyj(12170);
            // _series is still null at this point, so the LineColor setter only stores the colour
            // and applies nothing to the chart.
            LineColor = Definitions.AppearanceSettings.IndicatorPale;
        }

        #endregion Constructors

        #region Methods (9)

        // Public Methods (1)

        /// <summary>
        /// Gets the calculated values of the indicator.
        /// </summary>
        /// <returns>Indicator values.</returns>
        public override double[][] GetIndicatorValues()
        {
            // Returns exactly one array, so an indicator using this one as its source ends up
            // reading index 0, because CalculateValues resets any out-of-range _sourceIndex to 0.
            return new[] { _series.GetYValues() };
        }

        internal double[] CalculateValues(double[] source, int periodCount)
        {
            // The length comes from the passed array before any replacement below, so that array
            // must not be null and _dataOffset is measured against its length.
            int size = source.Length;
            // Reset first so that a shift left over from an earlier source indicator is not reused
            // when the input now comes from a field or the passed array.
            _offset = 0;

            if (_sourceIndicator != null)
            {
                double[][] sourceIndicatorValues = _sourceIndicator.GetIndicatorValues();
                // Any index outside the array count falls back to 0, e.g. index 2 with two arrays
                // gives 2 + 1 > 2, and so does a negative index.
                if (_sourceIndex < 0 || (_sourceIndex + 1) > sourceIndicatorValues.Length)
                {
                    _sourceIndex = 0;
                }
                source = sourceIndicatorValues[_sourceIndex];
                // The source indicator's own shift is inherited, so shifts add up along a chain of
                // indicators built on one another.
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField != null)
            {
                OhlcData[] ch = _owner.GetCurrentData();
                // If _sourceField matches none of the cases, source keeps the passed array.
                switch (_sourceField)
                {
                    case OhlcField.Open:
                        source = OhlcDataRoutines.GetOpenValuesFromOhlcData(ch);
                        break;
                    case OhlcField.High:
                        source = OhlcDataRoutines.GetHighValuesFromOhlcData(ch);
                        break;
                    case OhlcField.Low:
                        source = OhlcDataRoutines.GetLowValuesFromOhlcData(ch);
                        break;
                    case OhlcField.Close:
                        source = OhlcDataRoutines.GetCloseValuesFromOhlcData(ch);
                        break;
                    case OhlcField.Volume:
                        source = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ch);
                        break;
                    case OhlcField.OpenInterest:
                        source = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ch);
                        break;
                }
            }
            double[] dch = TechnicalAnalysisRoutines.CalculateStandardDeviation(source,
                periodCount, DefaultMovingAverageType);
            if (dch != null)
            {
                // If a 100-value source yields 81 results, _dataOffset is 19; these leading
                // positions have no value.
                _dataOffset = size - dch.Length;
            }
            else
            {
                // With no result there is no shift to apply.
                _dataOffset = 0;
            }
            return dch;
        }

        /// <summary>
        /// Each y value i is plotted at xValues[i + _dataOffset + _offset], so xValues must hold at
        /// least yValues.Length plus both offsets entries.
        /// </summary>
        internal void SetSeriesValues(double[] xValues, double[] yValues)
        {
            // The series is cleared first, so null input leaves the line empty rather than showing
            // stale points.
            _series.Clear();
            if (xValues != null && yValues != null)
            {
                double[] points = new double[yValues.Length];
                for (int i = 0; i < yValues.Length; i++)
                {
                    // Each x is taken both offsets further on, e.g. value 0 with _dataOffset 19 and _offset
                    // 5 is plotted at xValues[24].
                    points[i] = xValues[i + _dataOffset + _offset];
                }
                _series.AddPoints(points, yValues, false);
                // The label shows the newest value, which is the last element.
                _valueLabel.SetValueLabelPositionAndText(yValues[yValues.Length - 1]);
            }
            else
            {
                // With no data, double.MaxValue is passed to the label instead of a real value.
                _valueLabel.SetValueLabelPositionAndText(double.MaxValue);
            }
            // Every indicator on the owner, this one included, is told that this indicator
            // changed, so indicators using it as a source can recompute.
            foreach (Indicator ind in _owner.Indicators)
            {
                ind.OnSourceUpdated(this);
            }
            // The Y axis is refitted only after the new points are in and the dependants have been
            // notified.
            FitSegmentYAxis();
        }

        /// <summary>
        /// Needs _view, _owner and _segmentYAxis from base.AttachToChart and _axisX from
        /// AttachToChart, because the series and the label are built on those axes.
        /// </summary>
        private void ConstructObjects()
        {
            _series = new PointLineSeries(_view, _axisX, _segmentYAxis);
            _series.LineStyle.Width = LineWidth;
            _series.Title.Text = Title;
            _series.Tag = this;
            _view.PointLineSeries.Add(_series);
            _series.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(_series, LineWidth, LineColor);
            // The segment starts at 0 to 100 until SetSeriesValues calls FitSegmentYAxis.
            _segmentYAxis.SetRange(0, 100);
            _segmentYAxis.Title.Text = Title;
            _valueLabel = new ValueLabel(_owner, _axisX, _segmentYAxis);
            _valueLabel.SetValueLabelColor(LineColor);
            _valueLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            // The label is registered with the owner, and RemoveIndicator releases it again.
            _owner._indicatorPanes.Add(_valueLabel);
            // Set only after the series and the label both exist.
            _objectsConstructed = true;
        }


        /// <summary>
        /// Called to construct the graphical parts of indicator object.
        /// </summary>
        /// <param name="owner">Owner control which has this indicator.</param>
        internal override void AttachToChart(TradingChart owner)
        {
            // The base call runs first, because it supplies the owner, view and segment axis that
            // ConstructObjects uses.
            base.AttachToChart(owner);
            // The shared X axis must be read after base.AttachToChart has set _owner.
            _axisX = _owner._xAxis;
            ConstructObjects();
        }

        /// <summary>
        /// Dispose the indicator and all its resources.
        /// </summary>
        internal override void RemoveIndicator()
        {
            // The series is taken out of the view before it is disposed, and the base cleanup runs
            // last, after this indicator's own objects are released.
            _view.PointLineSeries.Remove(_series);
            _series.Dispose();
            _valueLabel.Dispose();
            base.RemoveIndicator();
        }

        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            // Every series of this indicator shows the same cursor title.
            return Title;
        }

        internal override void ApplyValueLabelStyle(ValueLabelType labelType)
        {
            _valueLabel.SetValueLabelType(labelType);
        }

        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            // Reports the leading positions without values, e.g. 19 when 81 results come from 100
            // inputs.
            return _dataOffset;
        }

        #endregion Methods

        #region Properties (5)

        /// <summary>
        /// The number of time periods in the Standard Deviation calculations, set to 20 periods by default.
        /// </summary>
        [System.ComponentModel.Description("The number of time periods in the Standard Deviation calculations, set to 20 periods by default.")]
        [DefaultValue(typeof(int), "20")]
        public int PeriodCount
        {
            get
            {
                return _periodCount;
            }
            set
            {
                // Values below 1 are raised to 1, e.g. 0 or -5 both become 1.
                if (value < 1)
                {
                    value = 1;
                }
                _periodCount = value;
                if (_series != null)
                {
                    // A data update is requested only once the series exists; before AttachToChart
                    // the period is just stored.
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        /// <summary>
        /// Gets or sets which moving average is used during Standard Deviation calculations.
        /// </summary>
        /// <value>
        /// Moving Average type to use, default value of <see cref="MovingAverageType.None"/>.
        /// </value>
        [System.ComponentModel.Description("Gets or sets which moving average is used during Standard Deviation calculations.")]
        [DefaultValue(MovingAverageType.None)]
        public MovingAverageType MovingAverageType
        {
            get
            {
                return _movingAverageType;
            }
            set
            {
                _movingAverageType = value;
                if (_series != null)
                {
                    // A data update is requested only after the series is built.
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of the Standard Deviation line.
        /// </summary>
        /// <value>
        /// An Color containing the color.
        /// </value>
        [System.ComponentModel.Description("Gets or sets the color of the Standard Deviation line.")]
        public Color LineColor
        {
            get
            {
                return _lineColor;
            }
            set
            {
                _lineColor = value;
                if (_series != null)
                {
                    // Style changes on a live series go through ApplyIfConstructed; colour, label and refresh
                    // are applied together in it.
                    ApplyIfConstructed(() =>
                    {
                        // The new colour is combined with the current LineWidth so that the width
                        // is kept.
                        ChartRoutines.UpdateLineAndPointStyle(_series, LineWidth, value);
                        _valueLabel.SetValueLabelColor(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets the width of the Standard Deviation line.
        /// </summary>
        /// <value>
        /// Width as double value.
        /// </value>
        [System.ComponentModel.Description("Gets or sets the width of the Standard Deviation line.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get
            {
                return _lineWidth;
            }
            set
            {
                _lineWidth = value;
                if (_series != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        // The new width is combined with the current LineColor so that the colour
                        // is kept.
                        ChartRoutines.UpdateLineAndPointStyle(_series, value, LineColor);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary>
        /// Indicator is clipped outside the segment it belongs to.
        /// </summary>
        [System.ComponentModel.Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get
            {
                return _limitYToStackSegment;
            }
            set
            {
                _limitYToStackSegment = value;
                if (_series != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        // Clipping on the series and out-of-bounds visibility on the label are
                        // switched together so that both follow the same setting.
                        _series.LimitYToStackSegment = value;
                        _valueLabel.SetVisibilityOfYOutofBoundsValue(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
        #endregion Properties
    }
}

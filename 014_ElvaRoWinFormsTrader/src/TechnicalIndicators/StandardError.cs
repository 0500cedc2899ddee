/*
 * Draws a standard error line for a trading chart in its own segment, with values computed by
 * TechnicalAnalysisRoutines.CalculateStandardError from the current PeriodCount and
 * MovingAverageType. AttachToChart reads the owner's X axis and then builds the series and value
 * label. Before that _series is null and the setters only store their values. CalculateValues
 * chooses its input from a source indicator, an OHLC field or the passed array, and sets
 * _dataOffset. SetSeriesValues then plots the results at shifted X positions, updates the label,
 * notifies the owner's indicators and refits the Y axis.
 */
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
    public class StandardError : SegmentIndicator
    {

        #region Fields (11)

        private const string DefaultTitle = "Standard Error";
        private const MovingAverageType DefaultMovingAverageType = MovingAverageType.None;
        internal PointLineSeries _series;
        /// <summary>
        /// Default period is 14; the PeriodCount setter keeps it at least 1.
        /// </summary>
        internal int _periodCount = 14;
        internal MovingAverageType _movingAverageType = MovingAverageType.None;
        internal Color _lineColor = Definitions.AppearanceSettings.IndicatorPale;
        internal double _lineWidth = 2;
        internal bool _limitYToStackSegment = true;
        internal AxisX _axisX;
        internal ValueLabel _valueLabel;
        /// <summary>
        /// Leading input positions without a result, as computed in CalculateValues.
        /// </summary>
        internal int _dataOffset;
        #endregion Fields

        #region Constructors (1)

        public StandardError()
            : base(null, null)
        {
            // Title is set before the chart objects exist; ConstructObjects copies it to the
            // series title and the axis title.
            Title = xwjxh.xbuyj(12192);
            // _series is null here, so the colour is only stored.
            LineColor = Definitions.AppearanceSettings.IndicatorPale;
        }

        #endregion Constructors

        #region Methods (9)

        // Public methods

        public override double[][] GetIndicatorValues()
        {
            // One array only, so a dependent indicator's out-of-range _sourceIndex is reset to 0
            // and reads this line.
            return new[] { _series.GetYValues() };
        }

        /// <summary>
        /// The period and moving average type come from the properties rather than from parameters.
        /// </summary>
        internal double[] CalculateValues(double[] source)
        {
            // Measured on the passed array before it may be replaced, so that array must not be
            // null.
            int size = source.Length;
            // Cleared so that only a source indicator can introduce a shift.
            _offset = 0;

            if (_sourceIndicator != null)
            {
                double[][] sourceIndicatorValues = _sourceIndicator.GetIndicatorValues();
                // E.g. index 3 with one array is reset to 0, as is any negative index.
                if (_sourceIndex < 0 || (_sourceIndex + 1) > sourceIndicatorValues.Length)
                {
                    _sourceIndex = 0;
                }
                source = sourceIndicatorValues[_sourceIndex];
                // Inherits the source's shift, so shifts accumulate through chained indicators.
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField != null)
            {
                OhlcData[] ch = _owner.GetCurrentData();
                // An unmatched field leaves source as passed.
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
            double[] dch = TechnicalAnalysisRoutines.CalculateStandardError(source,
                PeriodCount, MovingAverageType);
            if (dch != null)
            {
                // E.g. 50 inputs and 37 results give _dataOffset 13.
                _dataOffset = size - dch.Length;
            }
            else
            {
                // A null result means no shift.
                _dataOffset = 0;
            }
            return dch;
        }

        private void ConstructObjects()
        {
            // _axisX and _segmentYAxis must already be set by AttachToChart and its base call.
            _series = new PointLineSeries(_view, _axisX, _segmentYAxis);
            _series.LineStyle.Width = LineWidth;
            _series.Title.Text = Title;
            _series.Tag = this;
            _view.PointLineSeries.Add(_series);
            _series.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(_series, LineWidth, LineColor);
            // Initial 0 to 100 range, kept until FitSegmentYAxis runs in SetSeriesValues.
            _segmentYAxis.SetRange(0, 100);
            _segmentYAxis.Title.Text = Title;
            _valueLabel = new ValueLabel(_owner, _axisX, _segmentYAxis);
            _valueLabel.SetValueLabelColor(LineColor);
            _valueLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            // The label is registered with the owner; RemoveIndicator disposes it.
            _owner._indicatorPanes.Add(_valueLabel);
            _objectsConstructed = true;
        }

        /// <summary>
        /// xValues must cover yValues.Length plus _dataOffset and _offset entries, because each
        /// point reads xValues at that shifted index.
        /// </summary>
        internal void SetSeriesValues(double[] xValues, double[] yValues)
        {
            // Clearing first means null input leaves an empty line.
            _series.Clear();
            if (xValues != null && yValues != null)
            {
                double[] points = new double[yValues.Length];
                for (int i = 0; i < yValues.Length; i++)
                {
                    // For example, value 10 with _dataOffset 13 and _offset 0 is plotted at xValues[23].
                    points[i] = xValues[i + _dataOffset + _offset];
                }
                _series.AddPoints(points, yValues, false);
                // The label shows the last, newest value.
                _valueLabel.SetValueLabelPositionAndText(yValues[yValues.Length - 1]);
            }
            else
            {
                // Without data the label receives double.MaxValue in place of a value.
                _valueLabel.SetValueLabelPositionAndText(double.MaxValue);
            }
            foreach (Indicator ind in _owner.Indicators)
            {
                // All the owner's indicators, including this one, are notified so that dependants
                // can recompute.
                ind.OnSourceUpdated(this);
            }
            // Refit happens after the points are added and the dependants are notified.
            FitSegmentYAxis();
        }


        internal override void AttachToChart(TradingChart owner)
        {
            // The base call must run first; it provides the owner, view and segment axis.
            base.AttachToChart(owner);
            // The X axis is taken from the owner, which base.AttachToChart has just assigned.
            _axisX = _owner._xAxis;
            ConstructObjects();
        }

        internal override void RemoveIndicator()
        {
            // The series is detached from the view before disposal; base cleanup runs last.
            _view.PointLineSeries.Remove(_series);
            _series.Dispose();
            _valueLabel.Dispose();
            base.RemoveIndicator();
        }

        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            return Title;
        }

        internal override void ApplyValueLabelStyle(ValueLabelType labelType)
        {
            _valueLabel.SetValueLabelType(labelType);
        }

        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            // E.g. returns 13 when 37 results come from 50 inputs.
            return _dataOffset;
        }

        #endregion Methods

        #region Properties (5)

        /// <summary>
        /// The number of time periods in the Standard Error calculations, set to 14 periods by default.
        /// </summary>
        [System.ComponentModel.Description("The number of time periods in the Standard Error calculations, set to 14 periods by default.")]
        [DefaultValue(typeof(int), "14")]
        public int PeriodCount
        {
            get
            {
                return _periodCount;
            }
            set
            {
                // E.g. 0 is stored as 1.
                if (value < 1)
                {
                    value = 1;
                }
                _periodCount = value;
                if (_series != null)
                {
                    // Only requested once the series exists.
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        /// <summary>
        /// Gets or sets which moving average is used during Standard Error calculations.
        /// </summary>
        /// <value>
        /// Moving Average type to use, default value of <see cref="MovingAverageType.None"/>.
        /// </value>
        [System.ComponentModel.Description("Gets or sets which moving average is used during Standard Error calculations.")]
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
                    // Only after construction; the value is passed to CalculateStandardError on
                    // the next calculation.
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of the Standard Error line.
        /// </summary>
        /// <value>
        /// An Color containing the color.
        /// </value>
        [System.ComponentModel.Description("Gets or sets the color of the Standard Error line.")]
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
                    // Line, label and refresh are applied together through ApplyIfConstructed.
                    ApplyIfConstructed(() =>
                    {
                        // The current width is kept while the colour changes.
                        ChartRoutines.UpdateLineAndPointStyle(_series, LineWidth, value);
                        _valueLabel.SetValueLabelColor(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets the width of the Standard Error line.
        /// </summary>
        /// <value>
        /// Width as double value.
        /// </value>
        [System.ComponentModel.Description("Gets or sets the width of the Standard Error line.")]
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
                        // The current colour is kept while the width changes.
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
                        // Series clipping and label visibility follow the same flag.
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

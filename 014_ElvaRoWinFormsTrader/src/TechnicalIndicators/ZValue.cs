/*
 * Computes a Z-Value series from an OHLC price field or from another indicator's output and draws
 * it as a line in its own chart segment, with a value label for the newest value. AttachToChart
 * links the indicator to the chart's shared X axis and builds the line, the segment axis setup and
 * the label. CalculateZValue picks the input, runs the calculation and records how many leading
 * points the result lacks. SetValues then aligns the results to X positions using that count plus
 * the source offset, notifies the chart's indicators and refits the segment Y axis. The period and
 * average-type setters request a data update; the style setters request an appearance update.
 */
using System;
using System.Drawing;
using System.ComponentModel;

using ElvaRo.WinForms.Trader.Routines;

using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    public class ZValue : SegmentIndicator
    {
        /// <summary>
        /// Line holding the computed values on the chart's X axis and this segment's Y axis; null
        /// until AttachToChart, which the setters check.
        /// </summary>
        internal PointLineSeries _line;
        internal AxisX _segmentAxisX;
        /// <summary>
        /// Label showing the newest computed value.
        /// </summary>
        internal ValueLabel _topLabel;

        /// <summary>
        /// Input length minus result length from the last CalculateZValue; it shifts X positions in
        /// SetValues and is reported as the buffer size.
        /// </summary>
        internal int _initialPointsSkipped;

        internal int _periodCount = 20;
        internal MovingAverageType _movingAverageType = MovingAverageType.None;
        internal Color _lineColor = Definitions.AppearanceSettings.IndicatorPale;
        internal double _lineWidth = 2;
        internal bool _limitYToStackSegment = true;

        const string TitleDefault = "Z-Value";
        const MovingAverageType MovingAverageTypeDefault = MovingAverageType.None;
        
        /// <summary>
        /// Default constructor
        /// </summary>
        public ZValue() : base(null, null)
        {
            // No line exists yet, so LineColor only stores the value here.
            Title = TitleDefault;
            LineColor = Definitions.AppearanceSettings.IndicatorPale;
        }
        
        /// <summary>
        /// Needs _view, _owner and _segmentYAxis from the base attach step and _segmentAxisX set
        /// beforehand, which is why AttachToChart calls it last.
        /// </summary>
        void ConstructObjects()
        {
            _line = new PointLineSeries(_view, _segmentAxisX, _segmentYAxis);
            _line.LineStyle.Width = LineWidth;
            _line.Title.Text = Title;
            _line.Tag = this;
            _view.PointLineSeries.Add(_line);
            _line.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(_line, LineWidth, LineColor);

            // The segment starts at 0 to 100; SetValues later calls FitSegmentYAxis once data is
            // present.
            _segmentYAxis.SetRange(0, 100);
            _segmentYAxis.Title.Text = Title;

            _topLabel = new ValueLabel(_owner, _segmentAxisX, _segmentYAxis);
            _topLabel.SetValueLabelColor(LineColor);
            _topLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_topLabel);

            _objectsConstructed = true;
        }
        
        internal override void AttachToChart(TradingChart chart)
        {
            base.AttachToChart(chart);
            // The line shares the owner's main X axis, so its points line up with the chart's
            // other series.
            _segmentAxisX = _owner._xAxis;
            ConstructObjects();
        }

        /// <summary>
        /// Detaches the line from the view and disposes the line and the label before the base
        /// cleanup runs.
        /// </summary>
        internal override void RemoveIndicator()
        {
            _view.PointLineSeries.Remove(_line);
            _line.Dispose();
            _topLabel.Dispose();

            base.RemoveIndicator();
        }

        internal override string GetCursorTitle(SeriesBaseXY pSeries)
        {
            return Title;
        }
        internal override int GetBufferSize(SeriesBaseXY pSeries = null)
        {
            return _initialPointsSkipped;
        }
        /// <summary>
        /// A single array with the line's current Y values; another indicator that uses this one as
        /// its source reads this, the same way CalculateZValue reads _sourceIndicator.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            return new double[][] { _line.GetYValues() };
        }

        internal double[] CalculateZValue(double[] pData)
        {
            // The length is taken from the caller's array before any source replaces it, and the
            // skipped count is measured against it.
            int initialInputLength = pData.Length;

            _offset = 0;
            if (_sourceIndicator != null) // Use indicator as a source instead
            {
                double[][] sourceData = _sourceIndicator.GetIndicatorValues();
                // An index outside the source's arrays falls back to its first array.
                if (_sourceIndex < 0 || _sourceIndex + 1 > sourceData.Length)
                    _sourceIndex = 0;
                pData = sourceData[_sourceIndex];
                // Inherits the source's offset, so SetValues also skips the points the source
                // itself lacked.
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField != null) // Use OhlcData for indicators
            {
                OhlcData[] data = _owner.GetCurrentData();
                switch (_sourceField)
                {
                    case OhlcField.Open:
                        pData = OhlcDataRoutines.GetOpenValuesFromOhlcData(data);
                        break;
                    case OhlcField.High:
                        pData = OhlcDataRoutines.GetHighValuesFromOhlcData(data);
                        break;
                    case OhlcField.Low:
                        pData = OhlcDataRoutines.GetLowValuesFromOhlcData(data);
                        break;
                    case OhlcField.Close:
                        pData = OhlcDataRoutines.GetCloseValuesFromOhlcData(data);
                        break;
                    case OhlcField.Volume:
                        pData = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data);
                        break;
                    case OhlcField.OpenInterest:
                        pData = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data);
                        break;
                    // With no matching field, pData stays as the caller passed it.
                    default:
                        break;
                }
            }
            double[] returnValues = TechnicalAnalysisRoutines.CalculateZValue(pData, _periodCount, _movingAverageType);
            // With 100 inputs and 81 results, 19 points are skipped; a null result resets the
            // count to 0.
            if (returnValues != null)
                _initialPointsSkipped = initialInputLength - returnValues.Length;
            else
                _initialPointsSkipped = 0;
            return returnValues;
        }
        /// <summary>
        /// Expects xValues to hold the offsets plus as many entries as calculatedValues; the
        /// calculatedValues.Length past the offsets are read.
        /// </summary>
        internal void SetValues(double[] xValues, double[] calculatedValues)
        {
            _line.Clear();
            if (xValues != null && calculatedValues != null)
            {
                // Add points
                double[] xAxisValues = new double[calculatedValues.Length];
                // With 19 skipped and an offset of 5, point i takes xValues[i + 24], so the first
                // value sits at xValues[24].
                for (int i = 0; i < calculatedValues.Length; i++)
                    xAxisValues[i] = xValues[i + _initialPointsSkipped + _offset];

                _line.AddPoints(xAxisValues, calculatedValues, false);

                _topLabel.SetValueLabelPositionAndText(calculatedValues[calculatedValues.Length - 1]);
            }
            else
            {
                // Without data the label is given Double.MaxValue instead of a computed value.
                _topLabel.SetValueLabelPositionAndText(Double.MaxValue);
            }
            // Also update dependent indicators
            foreach (Indicator indicator in _owner.Indicators)
                indicator.OnSourceUpdated(this);
            FitSegmentYAxis();
        }
        internal override void ApplyValueLabelStyle(ValueLabelType pType)
        {
            _topLabel.SetValueLabelType(pType);
        }

        #region Properties
        [Description("The number of time periods in the Z-Value calculations, set to 20 periods by default."),
        DefaultValue(typeof(int), "20")]
        public int PeriodCount
        {
            get
            {
                return _periodCount;
            }
            set
            {
                // Values below 1 are raised to 1, so 0 or -5 become 1.
                if (value < 1)
                    value = 1;
                
                _periodCount = value;

                // Only after attachment, when the line exists, does a change request a data
                // update.
                if (_line != null)
                    Update(IndicatorUpdateFlags.Data);
            }
        }
        [Description("Gets or sets which moving average is used during Z-Value calculations."),
        DefaultValue(MovingAverageType.None)]
        public MovingAverageType MovingAverageType
        {
            get
            {
                return _movingAverageType;
            }
            set
            {
                _movingAverageType = value;

                if (_line != null)
                    Update(IndicatorUpdateFlags.Data);
            }
        }
        [Description("Gets or sets the color of the Z-Value line.")]
        public Color LineColor
        {
            get
            {
                return _lineColor;
            }
            set
            {
                _lineColor = value;

                // The color goes to both the line and the label, then an appearance update is
                // requested.
                if (_line != null)
                    ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_line, LineWidth, _lineColor);
                        _topLabel.SetValueLabelColor(_lineColor);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
            }
        }
        [Description("Gets or sets the width of the Z-Value line."),
        DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get
            {
                return _lineWidth;
            }
            set
            {
                _lineWidth = value;

                if (_line != null)
                    ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_line, _lineWidth, LineColor);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
            }
        }
        
        [Description("Indicator is clipped outside the segment it belongs to."),
        DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get
            {
                return _limitYToStackSegment;
            }
            set
            {
                _limitYToStackSegment = value;

                if (_line != null)
                    ApplyIfConstructed(() =>
                    {
                        // Clipping covers the line and also whether the label shows values outside
                        // the Y bounds.
                        _line.LimitYToStackSegment = value;
                        _topLabel.SetVisibilityOfYOutofBoundsValue(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
            }
        }
        #endregion
    }
}

/*
 * Draws the Accumulative Swing Index line in its own chart segment and, on attach, adds a
 * SwingIndex sub-indicator to the owner. ShowSwingIndex shows or hides that sub-indicator by
 * collapsing its segment height and restoring it later. As in the other indicators here, setters
 * only store their fields until CreateChartObjects has run, then apply changes through
 * ApplyIfConstructed. CalculateOutputData feeds open, high, low, the chosen price series and
 * LimitMoveValue into the calculation and sets _bufferSize from the result length. UpdateSeries
 * maps each value to an X from timeValues shifted by _offset, updates the label, notifies every
 * owner indicator and refits the axis.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;
namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// Accumulative swing index
    /// </summary>
    public class AccumulativeSwingIndex : SegmentIndicator
    {
        #region Public properties
        /// <summary>
        /// _lineSeries is null during construction, so setting LineColor here only stores the
        /// field.
        /// </summary>
        public AccumulativeSwingIndex()
            : base(null, null)
        {
            Title = xwjxh.xbuyj(14336);
            LineColor = Definitions.AppearanceSettings.IndicatorOrange;
        }

        [Description("Gets or sets the maximum price change in one direction.")]
        [DefaultValue(10000d)]
        public double LimitMoveValue
        {
            get
            {
                return _limitMoveValue;
            }
            set
            {
                // The limit feeds the calculation itself, so a change asks for a data update
                // rather than an appearance update.
                _limitMoveValue = value;

                //	update data if constructed
                if (_lineSeries != null)
                {
                    ApplyIfConstructed(new System.Action(() =>
                    {
                        Update(IndicatorUpdateFlags.Data);
                    }));
                }
            }
        }

        [Description("Gets or sets the color of the Accumulative Swing Index line.")]
        public Color LineColor
        {
            get
            {
                return _lineColor;
            }
            set
            {
                // Stored before the null check so that CreateChartObjects uses the color when the
                // indicator is attached later.
                _lineColor = value;
                //	update appearance if constructed
                if (_lineSeries != null)
                {
                    ApplyIfConstructed(new System.Action(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_lineSeries, LineWidth, value);
                        _valueLabel.SetValueLabelColor(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    }));
                }
            }
        }

        [Description("Gets or sets the width of the Accumulative Swing Index line.")]
        [DefaultValue(2d)]
        public double LineWidth
        {
            get
            {
                return _lineWidth;
            }
            set
            {
                _lineWidth = value;

                //	update appearance if constructed
                if (_lineSeries != null)
                {
                    // A width change restyles only the line series, not the value label.
                    ApplyIfConstructed(new System.Action(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_lineSeries, value, LineColor);
                        Update(IndicatorUpdateFlags.Appearance);
                    }));
                }
            }
        }

        [Description("Shows the Swing Index together with the Accumulative Swing Index.")]
        [DefaultValue(true)]
        public bool ShowSwingIndex
        {
            get { return _showSwingIndex; }
            set
            {
                _showSwingIndex = value;
                //	update appearance if constructed
                if (_swingIndex != null)
                {
                    ApplyIfConstructed(new System.Action(() =>
                    {
                        if (value)
                        {
                            // The height stored at the last hide is restored; _savedSwingIndexHeight starts at 1.0
                            // so showing before any hide gives height 1.
                            _swingIndex.SegmentHeight = _savedSwingIndexHeight;
                            _swingIndex._pointLineSeries.Visible = true;
                            _swingIndex._segmentYAxis.Visible = true;
                        }
                        else
                        {
                            // The current height is remembered before collapsing the segment to 0,
                            // so the next show restores it instead of a fixed size. Example: at
                            // height 0.5, hide stores 0.5 and show sets 0.5 again.
                            _savedSwingIndexHeight = _swingIndex.SegmentHeight;
                            _swingIndex.SegmentHeight = 0;
                            _swingIndex._pointLineSeries.Visible = false;
                            _swingIndex._segmentYAxis.Visible = false;
                        }
                        // The sub-indicator's Y-limit controller follows the same visibility as
                        // its series and axis.
                        _swingIndex._limitYController.SetVisibility(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    }));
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
            set
            {
                _limitYToStackSegment = value;
                //	update appearance if constructed
                if (_lineSeries != null)
                {
                    // The series clipping and the label's out-of-bounds visibility follow the same
                    // flag.
                    ApplyIfConstructed(new System.Action(() =>
                    {
                        _lineSeries.LimitYToStackSegment = value;
                        _valueLabel.SetVisibilityOfYOutofBoundsValue(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    }));
                }
            }
        }
        #endregion

        #region Protected methods

        /// <summary>
        /// Builds the line on the owner's X axis and this segment's Y axis, creates the SwingIndex
        /// sub-indicator and adds the value label to the owner's panes. _objectsConstructed is set
        /// only after all of these exist.
        /// </summary>
        private void CreateChartObjects()
        {
            //	chart objects
            _lineSeries = new PointLineSeries(_view, _xAxis, _segmentYAxis);
            _lineSeries.LineStyle.Width = LineWidth;
            _lineSeries.Title.Text = Title;
            _lineSeries.Tag = this;

            _view.PointLineSeries.Add(_lineSeries);

            _lineSeries.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(_lineSeries, LineWidth, LineColor);

            //  axis
            _segmentYAxis.Title.Text = Title;

            //	sub-indicator
            _swingIndex = new SwingIndex();
            // Added to the owner, so RemoveIndicator must remove and dispose it through the owner.
            _owner.Indicators.Add(_swingIndex);
            //  tools
            _valueLabel = new ValueLabel(_owner, _xAxis, _segmentYAxis);
            _valueLabel.SetValueLabelColor(LineColor);
            _valueLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_valueLabel);
            _objectsConstructed = true;
        }

        internal override void AttachToChart(TradingChart chart)
        {
            // The base runs first because _owner is read immediately afterwards and
            // CreateChartObjects relies on the view and segment axis.
            base.AttachToChart(chart);
            _xAxis = _owner._xAxis;
            CreateChartObjects();
        }

        internal override void RemoveIndicator()
        {
            // Own chart objects go first, then the sub-indicator through the owner, then the
            // label, and the base removal runs last.
            if (_lineSeries != null)
            {
                _view.PointLineSeries.Remove(_lineSeries);
                _lineSeries.Dispose();
            }
            if (_swingIndex != null)
            {
                _owner.RemoveAndDisposeIndicator(_swingIndex);
            }
            _valueLabel.Dispose();
            base.RemoveIndicator();
        }
        #endregion

        #region Internal overridden methods

        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            return Title;
        }

        /// <summary>
        /// Leading bars with no output, as set by CalculateOutputData.
        /// </summary>
        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            return _bufferSize;
        }

        /// <summary>
        /// A single array read back from the drawn line, so it reflects the last UpdateSeries call.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            return new[]
                   {
                       _lineSeries.GetYValues(),
                   };
        }
        #endregion

        #region Internal methods

        /// <summary>
        /// Recalculates and returns an Accumulative Swing Index data array.
        /// </summary>
        internal double[] CalculateOutputData(double[] openValues, double[] highValues, double[] lowValues, double[] closeValues)
        {
            double[] sourceValues = closeValues;
            // Count comes from the close array even when a source replaces it, so _bufferSize is
            // relative to the bar count.
            var count = sourceValues.Length;

            // Reset on every run; only a source indicator sets it to a nonzero value.
            _offset = 0;
            // calculate accumulative swing index
            double[] accumulativeSwingIndex;
            if (_sourceIndicator != null)
            {
                // Source indicator is specified. Use the needed data series from this indicator
                var indicatorValues = _sourceIndicator.GetIndicatorValues();

                // Example: with two arrays from the source and _sourceIndex 2, 2 + 1 > 2, so index
                // 0 is used.
                if (_sourceIndex < 0 || _sourceIndex + 1 > indicatorValues.Length)
                {
                    _sourceIndex = 0;
                }
                sourceValues = indicatorValues[_sourceIndex];
                // The source's offset is carried over, and UpdateSeries shifts into timeValues by
                // it.
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField.HasValue)
            {
                // Source indicator isn't specified. Use ohlc data and source field, if specified
                var data = _owner.GetCurrentData();
                // A field value not listed here leaves sourceValues as the close array.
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
            // The chosen series takes the close slot, and LimitMoveValue goes in as the limit.
            // Example: 100 bars and 99 results give _bufferSize 1.
            accumulativeSwingIndex = TechnicalAnalysisRoutines.CalculateAccumulativeSwingIndex(openValues, highValues, lowValues, sourceValues, LimitMoveValue);

            // check operation result
            if (accumulativeSwingIndex != null)
            {
                // calculate platform valid values offset
                _bufferSize = count - accumulativeSwingIndex.Length;

            }
            else
            {
                // A null result means no leading gap, and null is passed back to the caller.
                _bufferSize = 0;
            }
            return accumulativeSwingIndex;
        }

        /// <summary>
        /// Updates Accumulative Swing Index line.
        /// </summary>
        internal void UpdateSeries(double[] timeValues, double[] values)
        {
            // Cleared first, so null input leaves an empty line instead of old points.
            _lineSeries.Clear();
            if (timeValues != null && values != null)
            {
                // generate time values
                var xValues = new double[values.Length];
                for (var i = 0; i < values.Length; i++)
                {
                    // timeValues starts _bufferSize (one) bar in, at the bar of the first value, so each
                    // value takes the X at its own index plus the source offset.
                    xValues[i] = timeValues[i + _offset];
                }
                // show data
                _lineSeries.AddPoints(xValues, values, false);
                // The label shows the last computed value.
                _valueLabel.SetValueLabelPositionAndText(values[values.Length - 1]);
            }
            else
            {
                // With no data, the label is given double.MaxValue.
                _valueLabel.SetValueLabelPositionAndText(double.MaxValue);
            }
            // Dependents are notified after AddPoints, because they read this line's Y values
            // through GetIndicatorValues. Each indicator on the owner gets the call.
            foreach (var indicator in _owner.Indicators)
            {
                indicator.OnSourceUpdated(this);
            }
            // The segment's Y axis is refit once the new points are drawn.
            FitSegmentYAxis();
        }

        internal override void ApplyValueLabelStyle(ValueLabelType labelType)
        {
            _valueLabel.SetValueLabelType(labelType);
        }
        #endregion

        #region Private fields

        internal PointLineSeries _lineSeries;
        internal AxisX _xAxis;
        internal ValueLabel _valueLabel;
        internal int _bufferSize;
        private const string IndicatorName = "Accumulative Swing Index";
        /// <summary>
        /// Height restored on the first show if the sub-indicator has never been hidden.
        /// </summary>
        internal double _savedSwingIndexHeight = 1.0;
        internal double _limitMoveValue = 10000;
        internal Color _lineColor = Definitions.AppearanceSettings.IndicatorOrange;
        internal double _lineWidth = 2.0;
        /// <summary>
        /// Created in CreateChartObjects and removed through the owner in RemoveIndicator.
        /// </summary>
        internal SwingIndex _swingIndex = null;
        internal bool _showSwingIndex = true;
        internal bool _limitYToStackSegment = true;
        #endregion
    }
}

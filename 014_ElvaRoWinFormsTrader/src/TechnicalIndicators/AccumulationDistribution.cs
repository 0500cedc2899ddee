/*
 * Draws the Accumulation/Distribution line in its own chart segment, with a value label and a Y
 * axis whose label format follows its range. Until AttachToChart runs CreateChartObjects, the
 * public properties only store their backing fields; after that they restyle the line series and
 * value label through ApplyIfConstructed. CalculateOutputData chooses the price input: a source
 * indicator if one is set, otherwise a chosen OHLC field, otherwise the close array. It runs the
 * calculation and records in _bufferSize how many leading bars have no output. UpdateSeries then
 * places the points using _bufferSize and _offset, refreshes the label, notifies every indicator
 * on the owner and refits the Y axis.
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
    /// Each instance owns one line series and one value label. Both stay null until AttachToChart,
    /// which is why every setter checks _lineSeries before touching chart objects.
    /// </summary>
    public class AccumulationDistribution : SegmentIndicator
    {
        #region Public properties

        [Description("Gets or sets the color of the Accumulation/Distribution line.")]
        public Color LineColor
        {
            get
            {
                return _lineColor;
            }
            set
            {
                // Stored before the null check so that a color set before attaching is still used:
                // CreateChartObjects reads LineColor when it styles the series and the label.
                _lineColor = value;
                //	update appearance if constructed
                if (_lineSeries != null)
                {
                    // The change runs through ApplyIfConstructed after the backing field is stored, so the line
                    // and the value tool pick up the new color together.
                    ApplyIfConstructed(new System.Action(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_lineSeries, LineWidth, value);
                        _valueLabel.SetValueLabelColor(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    }));
                }
            }
        }

        [Description("Gets or sets the width of the Accumulation/Distribution line.")]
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
                    // Only the line series is restyled for a width change; the value label keeps
                    // its settings.
                    ApplyIfConstructed(new System.Action(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_lineSeries, value, LineColor);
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
                    // One flag drives both the series clipping and whether the label shows values
                    // outside the Y bounds, so the two stay consistent.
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

        /// <summary>
        /// Title is assigned before LineColor. At this point _lineSeries is still null, so the
        /// LineColor setter only stores the field.
        /// </summary>
        public AccumulationDistribution()
            : base(null, null)
        {
            Title = xwjxh.xbuyj(14471);
            LineColor = Definitions.AppearanceSettings.IndicatorOrange;
        }

        #region Protected methods

        /// <summary>
        /// Builds the line on the owner's X axis and this segment's Y axis, registers it with the
        /// view and styles it from the current property values. It then sets up the axis and adds
        /// the value label to the owner's indicator panes. _objectsConstructed is set last, once
        /// every object it guards exists.
        /// </summary>
        private void CreateChartObjects()
        {
            _lineSeries = new PointLineSeries(_view, _xAxis, _segmentYAxis);
            _lineSeries.LineStyle.Width = LineWidth;
            _lineSeries.Title.Text = Title;
            _lineSeries.Tag = this;

            _view.PointLineSeries.Add(_lineSeries);

            _lineSeries.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(_lineSeries, LineWidth, LineColor);

            //  axis
            _segmentYAxis.Title.Text = Title;
            // Label formatting is left to ObjectAxis_RangeChanged instead of the axis choosing it
            // automatically.
            _segmentYAxis.AutoFormatLabels = false;
            // Handler is detached in RemoveIndicator; leaving it attached would keep this indicator
            // reachable from the axis.
            _segmentYAxis.RangeChanged += ObjectAxis_RangeChanged;

            //  tools
            _valueLabel = new ValueLabel(_owner, _xAxis, _segmentYAxis);
            _valueLabel.SetValueLabelColor(LineColor);
            _valueLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_valueLabel);
            _objectsConstructed = true;
        }

        internal override void AttachToChart(TradingChart chart)
        {
            // The base call comes first because _owner, read on the next line, and the view and
            // segment axis used by CreateChartObjects are used only after it.
            base.AttachToChart(chart);
            _xAxis = _owner._xAxis;
            CreateChartObjects();
        }

        internal override void RemoveIndicator()
        {
            // The axis handler is detached before the chart objects are disposed, and the base
            // removal runs last.
            _segmentYAxis.RangeChanged -= ObjectAxis_RangeChanged;
            if (_lineSeries != null)
            {
                _view.PointLineSeries.Remove(_lineSeries);
                _lineSeries.Dispose();
            }
            _valueLabel.Dispose();
            base.RemoveIndicator();
        }
        #endregion

        #region Internal overridden methods

        /// <summary>
        /// The cursor shows the indicator title whichever series is under it.
        /// </summary>
        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            return Title;
        }

        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            // Number of leading bars with no output, as set by CalculateOutputData.
            return _bufferSize;
        }

        /// <summary>
        /// Returns a single array read back from the drawn line, so it reflects the last
        /// UpdateSeries call. An indicator using this one as its source with any index other than 0
        /// falls back to 0 under the check in CalculateOutputData.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            return new[] { _lineSeries.GetYValues() };
        }
        #endregion

        /// <summary>
        /// Recomputes the label format from the axis range. When it differs from the current one,
        /// this render is cancelled and the new format set; when they match, nothing changes.
        /// </summary>
        void ObjectAxis_RangeChanged(object sender, RangeChangedEventArgs e)
        {
            string labelsFormat = ChartRoutines.GetABCSuffix(e.Axis);
            if (e.Axis.GetLabelsFormat() != labelsFormat)
            {
                e.CancelRendering = true;
                e.Axis.LabelsNumberFormat = labelsFormat;
            }
        }

        #region Internal methods

        /// <summary>
        /// Recalculates and returns an accumulation/distribution data array.
        /// </summary>
        internal double[] CalculateOutputData(double[] closeValues, double[] highValues, double[] lowValues, double[] volumeValues)
        {
            double[] sourceValues = closeValues;
            // Count is taken from the close array, not from the replacement source, so _bufferSize is
            // measured against the bar count.
            var count = sourceValues.Length;
            // The offset is reset on each run and is nonzero only when a source indicator supplies
            // it.
            _offset = 0;
            // calculate accumulation/distribution
            double[] accumulationDistribution;
            // A source indicator takes precedence over _sourceField; with neither set, the close
            // array passed in is used.
            if (_sourceIndicator != null)
            {
                // Source indicator is specified. Use the needed data series from this indicator
                var indicatorValues = _sourceIndicator.GetIndicatorValues();

                // Example: the source returns one array and _sourceIndex is 1; 1 + 1 > 1, so the
                // index falls back to 0.
                if (_sourceIndex < 0 || _sourceIndex + 1 > indicatorValues.Length)
                {
                    _sourceIndex = 0;
                }
                sourceValues = indicatorValues[_sourceIndex];
                // The source's own offset is carried over so UpdateSeries shifts this line by the
                // same amount.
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
            // The chosen series takes the first (close) slot of the calculation. Example: 100 bars
            // and 99 results give _bufferSize 1.
            accumulationDistribution = TechnicalAnalysisRoutines.CalculateAccumulationDistribution(sourceValues, highValues, lowValues, volumeValues);

            // check operation result
            if (accumulationDistribution != null)
            {
                // calculate platform valid values offset
                _bufferSize = count - accumulationDistribution.Length;

            }
            else
            {
                // A null result counts as no leading gap, and null is returned to the caller.
                _bufferSize = 0;
            }
            return accumulationDistribution;
        }

        /// <summary>
        /// Updates Accumulation/Distribution line.
        /// </summary>
        internal void UpdateSeries(double[] timeValues, double[] values)
        {
            // Cleared first, so a call with null input leaves an empty line rather than stale
            // points.
            _lineSeries.Clear();
            if (timeValues != null && values != null)
            {
                // generate time values
                var xValues = new double[values.Length];
                for (var i = 0; i < values.Length; i++)
                {
                    // Each point is shifted by the leading bars with no output plus the source
                    // offset; with _bufferSize 5 and _offset 2, value 0 sits at timeValues[0] + 7.
                    xValues[i] = timeValues[i] + _bufferSize + _offset;
                }
                // show data
                _lineSeries.AddPoints(xValues, values, false);
                // The label shows the last computed value.
                _valueLabel.SetValueLabelPositionAndText(values[values.Length - 1]);
            }
            else
            {
                // double.MaxValue is passed to the label when there is nothing to show.
                _valueLabel.SetValueLabelPositionAndText(double.MaxValue);
            }
            // Dependents are notified only after AddPoints, because GetIndicatorValues reads back
            // the line's Y values. Every indicator on the owner gets the call with this indicator
            // as the argument.
            foreach (var indicator in _owner.Indicators)
            {
                indicator.OnSourceUpdated(this);
            }
            // The Y axis is refit after the new points are in place.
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
        /// <summary>
        /// Count of leading bars with no output, written only by CalculateOutputData.
        /// </summary>
        internal int _bufferSize;
        const string IndicatorName = "A/D";
        /// <summary>
        /// These field defaults match the DefaultValue attributes on the properties: width 2 and
        /// clipping on.
        /// </summary>
        internal Color _lineColor = Definitions.AppearanceSettings.IndicatorOrange;
        internal double _lineWidth = 2;
        internal bool _limitYToStackSegment = true;
        #endregion
    }
}

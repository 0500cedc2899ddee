/*
 * Draws a Positive Volume Index line in its own chart segment, computed from a price series and a
 * volume series, with a value label beside it. AttachToChart builds the series and the label.
 * CalculatePositiveVolumeIndexValues may replace the price input with an output of another
 * indicator or an OHLC column, but volume always comes from its argument. It records how many
 * leading bars get no value and which offset to inherit, and UpdateData uses both to place the
 * points, so the calculation has to come first. The appearance setters restyle the line and label
 * only after attachment.
 */
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms.Design;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    public class PositiveVolumeIndex : SegmentIndicator
    {

        #region Private members

        /// <summary>
        /// Null until InitializeObjects runs; every property setter checks it so that values set
        /// earlier are only stored.
        /// </summary>
        PointLineSeries pointLine;
        AxisX view_axis_X;
        ValueLabel valueIndicator;
        /// <summary>
        /// Leading bars without an index value, derived from the input length minus the result
        /// length and shared with UpdateData and GetBufferSize.
        /// </summary>
        int indicatorStartIndex;

        private const string TITLE = "PVI";

        Color _lineColor = Definitions.AppearanceSettings.UpperLine;
        double _lineWidth = 2;
        bool _limitYToStackSegment = true;



        #endregion


        #region Public properties.

        /// <summary>
        /// Gets or sets the color of the Positive Volume Index line.
        /// </summary>
        [Description("Gets or sets the color of the Positive Volume Index line.")]
        public Color LineColor
        {
            get { return _lineColor; }
            set
            {
                _lineColor = value;
                // Before the series exists the color is only kept in the field, and
                // InitializeObjects applies it later.
                if (pointLine != null)
                {
                    ApplyIfConstructed(() =>
                        {
                            // Restyles with the stored width, so changing the color does not reset
                            // the line width.
                            ChartRoutines.UpdateLineAndPointStyle(pointLine, LineWidth, value);
                            valueIndicator.SetValueLabelColor(value);
                            Update(IndicatorUpdateFlags.Appearance);
                        });
                }
            }
        }

        /// <summary>
        /// Gets or sets the width of the Positive Volume Index line.
        /// </summary>
        [Description("Gets or sets the width of the Positive Volume Index line.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get { return _lineWidth; }
            set
            {
                _lineWidth = value;
                if (pointLine != null)
                {
                    ApplyIfConstructed(() =>
                        {
                            ChartRoutines.UpdateLineAndPointStyle(pointLine, value, LineColor);
                            Update(IndicatorUpdateFlags.Appearance);
                        });
                }
            }
        }

        /// <summary>
        /// Indicator is clipped outside the segment it belongs to.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return _limitYToStackSegment; }
            set
            {
                _limitYToStackSegment = value;
                if (pointLine != null)
                {
                    ApplyIfConstructed(() =>
                        {
                            // The series clipping and the label's out-of-bounds visibility are
                            // switched together so they do not disagree.
                            pointLine.LimitYToStackSegment = value;
                            valueIndicator.SetVisibilityOfYOutofBoundsValue(value);
                            Update(IndicatorUpdateFlags.Appearance);
                        });
                }
            }
        }
        #endregion

        public PositiveVolumeIndex()
            : base(null, null)
        {
            Title = Localization.Strings.Indicator_Positive_volume_index;

            // No series exists yet, so this just records the color for InitializeObjects.
            this.LineColor = Definitions.AppearanceSettings.UpperLine;
        }

        /// <summary>
        /// Adds the series to the view and the label to the owner's panes, then sets the
        /// constructed flag, which becomes true only once both exist.
        /// </summary>
        void InitializeObjects()
        {
            pointLine = new PointLineSeries(_view, view_axis_X, _segmentYAxis);
            pointLine.LineStyle.Width = LineWidth;
            pointLine.Title.Text = Title;
            pointLine.Tag = this;
            _view.PointLineSeries.Add(pointLine);
            pointLine.LimitYToStackSegment = LimitYToStackSegment;


            ChartRoutines.UpdateLineAndPointStyle(pointLine, LineWidth, LineColor);


            // Only the Y axis title is set here; no fixed range is applied to this segment.
            _segmentYAxis.Title.Text = Title;



            valueIndicator = new ValueLabel(_owner, view_axis_X, _segmentYAxis);
            valueIndicator.SetValueLabelColor(LineColor);
            valueIndicator.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(valueIndicator);

            _objectsConstructed = true;
        }


        internal override void AttachToChart(TradingChart owner)
        {
            // _owner is read only after the base call, and InitializeObjects depends on the X axis
            // taken from it.
            base.AttachToChart(owner);

            view_axis_X = _owner._xAxis;

            InitializeObjects();
        }



        internal override void RemoveIndicator()
        {
            // The series and the value label are checked for null here, so removal also works if
            // InitializeObjects never ran.
            if (pointLine != null)
            {
                // The series leaves the view before it is disposed, and the base removal follows
                // at the end.
                _view.PointLineSeries.Remove(pointLine);
                pointLine.Dispose();
            }
            if (valueIndicator != null)
                valueIndicator.Dispose();

            base.RemoveIndicator();
        }


        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            return Title;
        }


        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            // Returns the warm-up length from the most recent calculation.
            return indicatorStartIndex;
        }

        /// <summary>
        /// This function returns the indicator line's Y values as a double[][] with a single array.
        /// </summary>
        /// <returns>A double[][] with the points' Y values.</returns>
        public override double[][] GetIndicatorValues()
        {
            // A single-array result, so a dependent indicator's source index is clamped to 0 when
            // it reads this.
            return new double[][] { pointLine.GetYValues() };
        }



        internal double[] CalculatePositiveVolumeIndexValues(double[] closeValues, double[] volumeValues)
        {
            // Taken from the close array passed in, before any source replacement, so the start
            // index is measured against this count.
            int dataPointCount = closeValues.Length;

            // Cleared here so that only an indicator source contributes a shift.
            _offset = 0;

            if (_sourceIndicator != null)
            {
                var res = _sourceIndicator.GetIndicatorValues();
                // A negative index, or one past the last output array, is reset to 0; with one
                // array, index 1 fails the test 1 + 1 > 1.
                if (_sourceIndex < 0 || _sourceIndex + 1 > res.Length)
                    _sourceIndex = 0;
                closeValues = res[_sourceIndex];

                // The source's offset is carried over, which keeps the points aligned with that
                // source's bars.
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField.HasValue)
            {
                // Replaces only the price input with the chosen column of the chart's current
                // data; volumeValues stays as passed.
                OhlcData[] _ohlcData = _owner.GetCurrentData();

                if (_sourceField.HasValue)
                    switch (_sourceField.Value)
                    {
                        case OhlcField.Open:
                            closeValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(_ohlcData);
                            break;
                        case OhlcField.High:
                            closeValues = OhlcDataRoutines.GetHighValuesFromOhlcData(_ohlcData);
                            break;
                        case OhlcField.Low:
                            closeValues = OhlcDataRoutines.GetLowValuesFromOhlcData(_ohlcData);
                            break;
                        case OhlcField.Close:
                            closeValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(_ohlcData);
                            break;
                        case OhlcField.Volume:
                            closeValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(_ohlcData);
                            break;
                        case OhlcField.OpenInterest:
                            closeValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(_ohlcData);
                            break;
                    }
            }

            // Price input and volume go to the calculation together, and the result length below
            // sets the warm-up.
            var positiveVolumeIndexValues = TechnicalAnalysisRoutines.CalculatePositiveVolumeIndex(closeValues, volumeValues);

            // For example, 200 input bars and 199 results give a start index of 1; a null result
            // gives 0.
            if (positiveVolumeIndexValues != null)
                indicatorStartIndex = dataPointCount - positiveVolumeIndexValues.Length;
            else
                indicatorStartIndex = 0;

            return positiveVolumeIndexValues;
        }

        internal void UpdateData(double[] xValues, double[] yValues)
        {
            // The old points are cleared first, so the line is cleared even when no data follows.
            pointLine.Clear();
            if (xValues != null && yValues != null)
            {
                // Requires xValues to hold at least yValues.Length entries, and a non-null yValues
                // to be non-empty for the label step.
                double[] newXValues = new double[yValues.Length];
                for (int h = 0; h < yValues.Length; h++)
                {
                    // Shifts each X by the warm-up and the offset: X 10 with a start index of 1
                    // and an offset of 0 plots at 11.
                    newXValues[h] = xValues[h] + indicatorStartIndex + _offset;
                }

                pointLine.AddPoints(newXValues, yValues, false);

                // The label takes the most recent value, the last element.
                valueIndicator.SetValueLabelPositionAndText(yValues[yValues.Length - 1]);
            }
            else
            {
                // double.MaxValue stands in for the missing last value when no arrays are given.
                valueIndicator.SetValueLabelPositionAndText(double.MaxValue);
            }


            // Update MAs and other dependent indicators
            foreach (var indi in _owner.Indicators)
                indi.OnSourceUpdated(this);

            // Runs after the new points and the dependent updates, so the fit reflects the current
            // data.
            FitSegmentYAxis();
        }



        internal override void ApplyValueLabelStyle(ValueLabelType location)
        {
            // Changes where the label sits without touching the line.
            valueIndicator.SetValueLabelType(location);
        }

    }
}

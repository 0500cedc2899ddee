/*
 * Draws a Performance Index line in its own chart segment, with the Y axis fixed to 0 to 100 and a
 * value label beside the line. AttachToChart builds the series and the label.
 * CalculatePerformanceIndexValues then chooses the input: one output of another indicator, an OHLC
 * column, or the array passed in. It computes the values and records how many leading bars have
 * none. UpdateData plots the values shifted by that count plus any inherited offset, so the
 * calculation must run first. The appearance setters push changes to the series and label only
 * once these exist.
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
    public class PerformanceIndex : SegmentIndicator
    {


        #region Private members

        /// <summary>
        /// Created in InitializeObjects and null until the indicator is attached; the property
        /// setters test it to skip chart work before then.
        /// </summary>
        PointLineSeries pointLine;
        AxisX view_axis_X;
        ValueLabel valueIndicator;
        /// <summary>
        /// Number of leading bars that get no indicator value. It is set by
        /// CalculatePerformanceIndexValues and read by UpdateData and GetBufferSize. For example,
        /// 100 input bars and 99 results give 1.
        /// </summary>
        int indicatorStartIndex;

        private const string TITLE = "PFI";

        Color _lineColor = Definitions.AppearanceSettings.IndicatorSignalLight;
        double _lineWidth = 2;
        bool _limitYToStackSegment = true;
        #endregion


        #region Public properties.

        /// <summary>
        /// Gets or sets the color of the Performance Index line.
        /// </summary>
        [Description("Gets or sets the color of the Performance Index line.")]
        public Color LineColor
        {
            get { return _lineColor; }
            set
            {
                _lineColor = value;
                // Before attachment the new color is only stored in the field, and
                // InitializeObjects picks it up from there later.
                if (pointLine != null)
                {
                    ApplyIfConstructed(() =>
                        {
                            // The current width is passed along so that restyling for the new
                            // color keeps the width unchanged.
                            ChartRoutines.UpdateLineAndPointStyle(pointLine, LineWidth, value);
                            valueIndicator.SetValueLabelColor(value);
                            Update(IndicatorUpdateFlags.Appearance);
                        });
                }
            }
        }

        /// <summary>
        /// Gets or sets the width of the Performance Index line.
        /// </summary>
        [Description("Gets or sets the width of the Performance Index line.")]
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
                            // Clipping is applied to the series and to the label's out-of-bounds
                            // visibility together, so the two stay in step.
                            pointLine.LimitYToStackSegment = value;
                            valueIndicator.SetVisibilityOfYOutofBoundsValue(value);
                            Update(IndicatorUpdateFlags.Appearance);
                        });
                }
            }
        }
        #endregion

        public PerformanceIndex()
            : base(null, null)
        {
            Title = Localization.Strings.Indicator_Performance_index;
            // pointLine is still null at this point, so this only stores the color; it reaches the
            // series when InitializeObjects runs.
            this.LineColor = Definitions.AppearanceSettings.IndicatorSignalLight;
        }

        /// <summary>
        /// Builds the series on the chart's X axis and this segment's Y axis and adds it to the
        /// view, then registers the value label with the owner. The constructed flag is set last,
        /// so it becomes true only after both objects exist.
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

            // Fixes the segment's scale to 0..100 before any data is plotted.
            _segmentYAxis.SetRange(0, 100);
            _segmentYAxis.Title.Text = Title;


            valueIndicator = new ValueLabel(_owner, view_axis_X, _segmentYAxis);
            valueIndicator.SetValueLabelColor(LineColor);
            valueIndicator.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(valueIndicator);

            _objectsConstructed = true;
        }


        internal override void AttachToChart(TradingChart owner)
        {
            // The base call comes first, and _owner is read only after it; InitializeObjects then
            // needs the X axis taken here.
            base.AttachToChart(owner);

            view_axis_X = _owner._xAxis;

            InitializeObjects();
        }


        internal override void RemoveIndicator()
        {
            // Takes the series out of the view before disposing it, and runs the base removal
            // last. Both objects are used without null checks, so this expects AttachToChart to
            // have run.
            _view.PointLineSeries.Remove(pointLine);
            pointLine.Dispose();
            valueIndicator.Dispose();

            base.RemoveIndicator();
        }


        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            return Title;
        }


        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            // Reports the leading bars without a value, as found by the last calculation.
            return indicatorStartIndex;
        }

        /// <summary>
        /// This function returns the indicator line's Y values as a double[][] with a single array.
        /// </summary>
        /// <returns>A double[][] with the points' Y values.</returns>
        public override double[][] GetIndicatorValues()
        {
            // Wraps the single line in an outer array, so dependent indicators can select it with
            // a source index of 0.
            return new double[][] { pointLine.GetYValues() };
        }



        internal double[] CalculatePerformanceIndexValues(double[] openValues)
        {

            // Read from the passed array before it may be replaced by source data below, so
            // indicatorStartIndex is always measured against this length.
            int originalDataPointValuesLength = openValues.Length;

            // Reset so that an OHLC field or the passed array gives no shift; only an indicator
            // source carries its offset over.
            _offset = 0;

            if (_sourceIndicator != null)
            {
                var res = _sourceIndicator.GetIndicatorValues();
                // An out-of-range index falls back to 0. With one output array, index 1 gives 1 +
                // 1 > 1 and is reset; any negative index is reset too.
                if (_sourceIndex < 0 || _sourceIndex + 1 > res.Length)
                    _sourceIndex = 0;
                openValues = res[_sourceIndex];

                // Inherits the source's shift so this line stays aligned with the bars that the
                // source was plotted against.
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField.HasValue)
            {
                // With no indicator source, a set field replaces the passed array with that column
                // of the chart's current data. With neither source, the passed array is used as it
                // is.
                OhlcData[] _ohlcData = _owner.GetCurrentData();

                if (_sourceField.HasValue)
                    switch (_sourceField.Value)
                    {
                        case OhlcField.Open:
                            openValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(_ohlcData);
                            break;
                        case OhlcField.High:
                            openValues = OhlcDataRoutines.GetHighValuesFromOhlcData(_ohlcData);
                            break;
                        case OhlcField.Low:
                            openValues = OhlcDataRoutines.GetLowValuesFromOhlcData(_ohlcData);
                            break;
                        case OhlcField.Close:
                            openValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(_ohlcData);
                            break;
                        case OhlcField.Volume:
                            openValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(_ohlcData);
                            break;
                        case OhlcField.OpenInterest:
                            openValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(_ohlcData);
                            break;
                    }
            }


            var performanceIndexValues = TechnicalAnalysisRoutines.CalculatePerformanceIndex(openValues);

            // The bars dropped by the calculation become the start index: 50 inputs and 36 results
            // give 14. A null result gives 0.
            if (performanceIndexValues != null)
                indicatorStartIndex = originalDataPointValuesLength - performanceIndexValues.Length;
            else
                indicatorStartIndex = 0;


            return performanceIndexValues;
        }

        /// <summary>
        /// When both arrays are given, yValues must be non-empty and xValues must be at least as
        /// long as yValues.
        /// </summary>
        internal void UpdateData(double[] xValues, double[] yValues)
        {
            pointLine.Clear();
            if (xValues != null && yValues != null)
            {
                double[] newXValues = new double[yValues.Length];
                for (int h = 0; h < yValues.Length; h++)
                {
                    // Each point is moved right by the warm-up count and the inherited offset; for
                    // example, X 0 with a start index of 1 and an offset of 3 plots at 4.
                    newXValues[h] = xValues[h] + indicatorStartIndex + _offset;
                }

                pointLine.AddPoints(newXValues, yValues, false);

                // The label shows the newest value, which is the last element.
                valueIndicator.SetValueLabelPositionAndText(yValues[yValues.Length - 1]);
            }
            else
            {
                // With no data there is no last value, so double.MaxValue is passed in its place.
                valueIndicator.SetValueLabelPositionAndText(double.MaxValue);
            }


            // Update MAs and other dependent indicators
            foreach (var indi in _owner.Indicators)
                indi.OnSourceUpdated(this);

            // Fitting runs after the points are replaced and dependents are notified, so it sees
            // the new data.
            FitSegmentYAxis();
        }


        internal override void ApplyValueLabelStyle(ValueLabelType location)
        {
            // Only the label's placement changes; the line itself is left untouched.
            valueIndicator.SetValueLabelType(location);
        }

    }
}

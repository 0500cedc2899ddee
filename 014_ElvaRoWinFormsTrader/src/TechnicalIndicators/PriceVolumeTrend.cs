/*
 * Computes a price volume trend line and draws it in the indicator's own chart segment, with a
 * value label showing the latest value. AttachToChart must run first: it takes the owner's X axis
 * and builds the series and label, and until then the property setters only store their values.
 * _CalculatePriceVolumeTrend picks the input from a source indicator, an OHLC field or the given
 * array, and records how many leading points have no result. _WriteToChart shifts the results by
 * that count and the source's offset, then notifies the chart's indicators and refits the segment
 * Y axis.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Trader;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// Class for PriceVolumeTrend impelmentation on chart.
    /// </summary>
    public class PriceVolumeTrend : SegmentIndicator
    {
        /// <summary>
        /// Line series holding the results; it stays null until CreateObjects runs, which is why
        /// each property setter checks it before touching it.
        /// </summary>
        internal PointLineSeries _series;
        internal AxisX _xAxis;
        internal ValueLabel _pointer;
        /// <summary>
        /// Number of input points that produced no result, taken as input length minus result
        /// length; GetBufferSize returns it and _WriteToChart adds it to every X value.
        /// </summary>
        internal int _offsetResults;
        private const string Prefix = "PVT";
        /// <summary>
        /// These defaults are read by CreateObjects, so values set before the indicator is attached
        /// still reach the series.
        /// </summary>
        internal Color _lineColor = Definitions.AppearanceSettings.IndicatorCyan;
        internal double _lineWidth = 2;
        internal bool _limitYToStackSegment = true;


        /// <summary>
        /// Constructor.
        /// </summary>
        public PriceVolumeTrend() : base(null, null)
        {
            Title = Prefix;
            // _series is still null here, so this setter only stores the colour in _lineColor.
            LineColor = Definitions.AppearanceSettings.IndicatorCyan;
            
        }


        /// <summary>
        /// Builds the series on the segment's own Y axis and registers it with the view, then ties
        /// the axis label format to the range handler and adds the value label to the owner's
        /// panes; _objectsConstructed is set last so the property setters apply changes only after
        /// everything exists.
        /// </summary>
        private void CreateObjects()
        {
            _series = new PointLineSeries(_view, _xAxis, _segmentYAxis);
            _series.LineStyle.Width = LineWidth;
            _series.Title.Text = Title;
            _series.Tag = this;
            _view.PointLineSeries.Add(_series);
            _series.LimitYToStackSegment = LimitYToStackSegment;

            ChartRoutines.UpdateLineAndPointStyle(_series, LineWidth, LineColor);

            _segmentYAxis.Title.Text = Title;
            _segmentYAxis.AutoFormatLabels = false;
            _segmentYAxis.RangeChanged += YAxis_RangeChanged;

            _pointer = new ValueLabel(_owner, _xAxis, _segmentYAxis);
            _pointer.SetValueLabelColor(LineColor);
            _pointer.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_pointer);

            _objectsConstructed = true;
        }
        internal override void AttachToChart(TradingChart owner)
        {
            // The base call runs first because _owner and _view, used below, are expected to be
            // ready after it.
            base.AttachToChart(owner);
            _xAxis = _owner._xAxis;
            CreateObjects();
        }
        internal override void RemoveIndicator()
        {
            // Unsubscribing first stops the range handler from running on an axis whose series is
            // being torn down.
            _segmentYAxis.RangeChanged -= YAxis_RangeChanged;

            if (_series != null)
            {
                _view.PointLineSeries.Remove(_series);
                _series.Dispose();
            }
            _pointer.Dispose();
            base.RemoveIndicator();
        }


        internal override string GetCursorTitle(SeriesBaseXY ser)
        {
            return Title;
        }
        internal override int GetBufferSize(SeriesBaseXY ser = null)
        {
            return _offsetResults;
        }
        public override double[][] GetIndicatorValues()
        {
            // Returns a single array, so a dependent indicator reading this one always ends up
            // with index 0.
            return new[] {_series.GetYValues()};
        }


        private void YAxis_RangeChanged(object sender, RangeChangedEventArgs e)
        {
            // When the axis's label format differs from the suffix format, this cancels the
            // current rendering and assigns the new format; once the formats match, the handler
            // changes nothing and rendering goes ahead.
            string format = ChartRoutines.GetABCSuffix(e.Axis);
            if (e.Axis.GetLabelsFormat() != format)
            {
                e.CancelRendering = true;
                e.Axis.LabelsNumberFormat = format;
            }
        }


        internal double[] _CalculatePriceVolumeTrend(double[] inputArray, double[] existingCalculatedData)
        {
            // Object sets the array and field parameters
            double[] array = inputArray;
            int originalLength = array.Length;
            _offset = 0;
            if (_sourceIndicator != null)
            {
                // Object has a source indicator. Check that the source index is valid.
                double[][] sourceValues = _sourceIndicator.GetIndicatorValues();
                // An out-of-range _sourceIndex, such as -1 or 3 when the source returns two
                // arrays, is reset to 0 and stays 0 for later calls.
                if (_sourceIndex < 0 || _sourceIndex + 1 > sourceValues.Length) _sourceIndex = 0;
                array = sourceValues[_sourceIndex];
                // The source's own offset is kept so these results line up with the bars the
                // source itself is aligned to.
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField != null)
            {
                // Object gets values from data.
                OhlcData[] currentData = _owner.GetCurrentData();
                // Any field not listed here leaves array as inputArray.
                switch (_sourceField)
                {
                    case OhlcField.Open: array = OhlcDataRoutines.GetOpenValuesFromOhlcData(currentData); break;
                    case OhlcField.High: array = OhlcDataRoutines.GetHighValuesFromOhlcData(currentData); break;
                    case OhlcField.Low: array = OhlcDataRoutines.GetLowValuesFromOhlcData(currentData); break;
                    case OhlcField.Close: array = OhlcDataRoutines.GetCloseValuesFromOhlcData(currentData); break;
                    case OhlcField.Volume: array = OhlcDataRoutines.GetVolumeValuesFromOhlcData(currentData); break;
                    case OhlcField.OpenInterest: array = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(currentData); break;
                }
            }

            double[] results = TechnicalAnalysisRoutines.CalculatePriceVolumeTrend(array, existingCalculatedData);


            // Get offset
            if (results != null)
            {
                // originalLength is the length of inputArray, not of the chosen array; for
                // example, 100 inputs and 99 results give _offsetResults = 1.
                _offsetResults = originalLength - results.Length;
            }
            else
            {
                _offsetResults = 0;
            }
            return results;
        }


        internal void _WriteToChart(double[] offsets, double[] yValues)
        {
            _series.Clear();
            if (offsets != null && yValues != null)
            {
                // Calculate offsets to match base data
                double[] offs = new double[yValues.Length];
                // offsets must hold at least as many items as yValues. For example, offsets[i] =
                // 5, _offsetResults = 1 and _offset = 2 put the point at X = 8.
                for (int i = 0; i < yValues.Length; i++) offs[i] = offsets[i] + _offsetResults + _offset;

                // Add values to charts
                _series.AddPoints(offs, yValues, false);

                // The label shows the last value in the series, which is the most recent one.
                _pointer.SetValueLabelPositionAndText(yValues[yValues.Length - 1]);
            }
            else
            {
                // With no data, the label gets double.MaxValue instead of a real value.
                _pointer.SetValueLabelPositionAndText(double.MaxValue);
            }

            // Every indicator on the chart, including this one, is told about the update, so any
            // indicator that uses this one as its source can recalculate.
            foreach (Indicator ind in _owner.Indicators)
            {
                ind.OnSourceUpdated(this);
            }

            // The axis is refitted after the points are added, so the fit covers the new values.
            FitSegmentYAxis();
        }


        internal override void ApplyValueLabelStyle(ValueLabelType type)
        {
            _pointer.SetValueLabelType(type);
        }


        /// <summary>
        /// Gets or sets the color of the Price Volume Trend line.
        /// </summary>
        [Description("Gets or sets the color of the Price Volume Trend line.")]
        public Color LineColor
        {
            get { return _lineColor; }
            // Each setter below stores the value first and pushes it to the series and label only
            // once they exist, followed by an appearance update.
            set
            {
                _lineColor = value;
                if (_series != null)
                    ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_series, LineWidth, value);
                        _pointer.SetValueLabelColor(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
            }
        }

        /// <summary>
        /// Gets or sets the width of the Price Volume Trend line.
        /// </summary>
        [Description("Gets or sets the width of the Price Volume Trend line.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get { return _lineWidth; }
            set
            {
                _lineWidth = value;
                if (_series != null)
                    ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_series, value, LineColor);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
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
                if (_series != null)
                    ApplyIfConstructed(() =>
                    {
                        _series.LimitYToStackSegment = value;
                        _pointer.SetVisibilityOfYOutofBoundsValue(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
            }
        }

    }
}

/*
 * Draws the Chaikin Money Flow as a line in its own chart segment, with a zero line, a Y axis
 * started at −1 to 1 and a value label showing the latest value. AttachToChart takes the chart's X
 * axis and then builds the series, the zero line and the label, and RemoveIndicator later removes
 * and disposes them. CalculateIndicatorInternal picks the input column, which is the given data, a
 * source indicator's output or an OHLC field. It then runs the shared routine and records the
 * warm-up length and any inherited source offset. PostProcess relies on those two values to put
 * each result on its bar, then refreshes the label, notifies every indicator on the chart and
 * refits the axis.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Trader.Routines;
using ElvaRo.WinForms.Trader;
using ElvaRo.WinForms.Trader.TechnicalIndicators;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// Represents the Chaikin Money Flow technical analysis indicator.
    /// </summary>
    public class ChaikinMoneyFlow : SegmentIndicator
    {
        #region indicator objects

        /// <summary>
        /// The line holding the computed values; it is null until AttachToChart runs, and every
        /// property setter checks it before touching chart objects.
        /// </summary>
        internal PointLineSeries _mainSeries;
        internal ConstantLine _constantZerolineSeries;
        internal AxisX _xAxis;
        internal ValueLabel _valueLabel;
        /// <summary>
        /// Number of leading bars for which the last calculation produced no value; it is reported
        /// as the buffer size and used to place the line.
        /// </summary>
        internal int _offsetCount;

        #endregion

        /// <summary>
        /// The default title of the Chaikin Money Flow technical analysis indicator.
        /// </summary>
        private const string StringChaikinMoneyFlow = "CMF";

        #region variable declarations

        /// <summary>
        /// Defaults to 21; the PeriodCount setter keeps it at 1 or more.
        /// </summary>
        internal int _periodCount = 21;
        internal Color _lineColor = Definitions.AppearanceSettings.IndicatorBlue;
        internal double _lineWidth = 2;
        /// <summary>
        /// Drives both the clipping of the series and whether the value label shows values outside
        /// the segment's Y range.
        /// </summary>
        internal bool _limitYToStackSegment = true;

        #endregion

        /// <summary>
        /// Creates a new instance of the Chaikin Money Flow indicator.
        /// </summary>
        public ChaikinMoneyFlow()
            : base(null, null)
        {
            // Here the LineColor setter only stores the field, because _mainSeries is still null
            // and the setter skips the chart update.
            this.Title = Localization.Strings.StringChaikinMoneyFlow;
            this.LineColor = Definitions.AppearanceSettings.IndicatorBlue;
        }

        #region internal methods

        /// <summary>
        /// Builds every chart object against _view, _xAxis and _segmentYAxis, so _xAxis must be
        /// assigned first; AttachToChart does that before calling this.
        /// </summary>
        private void ConstructIndicatorObjects()
        {
            this._mainSeries = new PointLineSeries(_view, _xAxis, _segmentYAxis);
            this._mainSeries.Title.Text = this.Title;
            // The Tag links the series back to this indicator.
            this._mainSeries.Tag = this;
            this._view.PointLineSeries.Add(this._mainSeries);
            this._mainSeries.LimitYToStackSegment = this.LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(this._mainSeries, LineWidth, LineColor);

            // A fixed reference line at Y = 0 that users cannot interact with and that stays out
            // of the legend.
            this._constantZerolineSeries = new ConstantLine(_view, _xAxis, _segmentYAxis);
            this._constantZerolineSeries.LineStyle.Width = 1.5;
            this._constantZerolineSeries.LineStyle.Color = Definitions.AppearanceSettings.MacdBaseLineColor;
            this._constantZerolineSeries.AllowUserInteraction = false;
            this._constantZerolineSeries.Value = 0;
            this._constantZerolineSeries.ShowInLegendBox = false;
            this._view.ConstantLines.Add(this._constantZerolineSeries);

            // Starts this segment's Y axis at the range −1 to 1.
            this._segmentYAxis.SetRange(-1, 1);
            this._segmentYAxis.Title.Text = this.Title;

            this._valueLabel = new ValueLabel(this._owner, this._xAxis, this._segmentYAxis);
            this._valueLabel.SetValueLabelColor(LineColor);
            this._valueLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            // The label is registered with the owner's _indicatorPanes, so the chart holds it
            // alongside the other indicator panes.
            this._owner._indicatorPanes.Add(this._valueLabel);

            // Set only after every object above exists.
            this._objectsConstructed = true;
        }

        /// <summary>
        /// _owner is read only after the base call, and the objects are built last because they
        /// need _xAxis.
        /// </summary>
        internal override void AttachToChart(TradingChart owner)
        {
            base.AttachToChart(owner);
            _xAxis = _owner._xAxis;
            ConstructIndicatorObjects();
        }

        /// <summary>
        /// Each chart object is taken out of its view collection before it is disposed, and the
        /// base removal runs last.
        /// </summary>
        internal override void RemoveIndicator()
        {
            this._view.PointLineSeries.Remove(this._mainSeries);
            this._mainSeries.Dispose();
            this._view.ConstantLines.Remove(this._constantZerolineSeries);
            this._constantZerolineSeries.Dispose();

            _valueLabel.Dispose();
            base.RemoveIndicator();
        }

        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            return Title;
        }

        /// <summary>
        /// Returns the warm-up length from the last calculation. It is 0 before any calculation,
        /// and also when the routine returned null.
        /// </summary>
        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            return _offsetCount;
        }

        #endregion

        /// <summary>
        /// Returns the values of the indicator.
        /// </summary>
        /// <returns>A double array of arrays containing the indicator values.</returns>
        public override double[][] GetIndicatorValues()
        {
            // Returns exactly one array, so a dependent indicator that uses this one as its source
            // can only get index 0, and the clamp in CalculateIndicatorInternal resets any other
            // index to 0.
            return new double[1][] { this._mainSeries.GetYValues() };
        }

        #region Indicator internal methods

        /// <summary>
        /// Returns the indicator values and sets _offset and _offsetCount for PostProcess.
        /// datapointcount is read from dataField before srcField may be replaced, so _offsetCount
        /// is measured against the caller's bar count. For example, 100 bars and 80 results give
        /// 20.
        /// </summary>
        internal double[] CalculateIndicatorInternal(double[] dataField, double[] highValues, double[] lowValues, double[] volumeValues, int periodCount)
        {
            double[] srcField = dataField;
            int datapointcount = srcField.Length;
            // Reset on each run so that an offset from an earlier source does not carry over.
            _offset = 0;

            if (_sourceIndicator != null)
            {
                double[][] allIndValues = _sourceIndicator.GetIndicatorValues();
                // An index below 0 or past the last array falls back to 0; for example, index 2
                // with one array becomes 0.
                if (_sourceIndex < 0 || _sourceIndex + 1 > allIndValues.Length)
                {
                    _sourceIndex = 0;
                }
                srcField = allIndValues[_sourceIndex];
                // The source's own offset is kept so that PostProcess shifts this line by it as
                // well.
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField.HasValue)
            {
                OhlcData[] ohlcData = _owner.GetCurrentData();
                // A value that matches none of the cases leaves srcField as dataField.
                switch (_sourceField)
                {
                    case OhlcField.Open:
                        srcField = ElvaRo.WinForms.Trader.Routines.OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.High:
                        srcField = ElvaRo.WinForms.Trader.Routines.OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.Low:
                        srcField = ElvaRo.WinForms.Trader.Routines.OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.Close:
                        srcField = ElvaRo.WinForms.Trader.Routines.OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.Volume:
                        srcField = ElvaRo.WinForms.Trader.Routines.OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.OpenInterest:
                        srcField = ElvaRo.WinForms.Trader.Routines.OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcData);
                        break;
                }
            }

            // highValues, lowValues and volumeValues always come from the caller; only the first
            // input column changes with the source.
            double[] resultField = ElvaRo.WinForms.Trader.Routines.TechnicalAnalysisRoutines.CalculateChaikinMoneyFlow(srcField, highValues, lowValues, volumeValues, periodCount);

            if (resultField != null)
            {
                _offsetCount = datapointcount - resultField.Length;
            }
            else
            {
                // A null result counts as no warm-up.
                _offsetCount = 0;
            }
            return resultField;
        }

        /// <summary>
        /// Rebuilds the line from the last calculation. datapoints holds the X values of the bars,
        /// and valuesResult is what CalculateIndicatorInternal returned.
        /// </summary>
        internal void PostProcess(double[] datapoints, double[] valuesResult)
        {
            // Cleared first, so the line stays empty when either input is null.
            _mainSeries.Clear();
            if (datapoints != null && valuesResult != null)
            {
                double[] xValues = new double[valuesResult.Length];
                for (int n = 0; n < valuesResult.Length; n++)
                {
                    // Each X value is that of the bar this indicator's warm-up offset plus any
                    // inherited source offset further on, so the line starts where enough data exists.
                    xValues[n] = datapoints[n + _offsetCount + _offset];
                }
                _mainSeries.AddPoints(xValues, valuesResult, false);
                // The label shows the newest value, which is the last element.
                _valueLabel.SetValueLabelPositionAndText(valuesResult[valuesResult.Length - 1]);
            }
            else
            {
                // With no data, the label gets Double.MaxValue in place of a value.
                _valueLabel.SetValueLabelPositionAndText(Double.MaxValue);
            }
            // This indicator is passed to every indicator on the chart through OnSourceUpdated,
            // not only to the indicators that use it as a source.
            foreach (Indicator ind in _owner.Indicators)
            {
                ind.OnSourceUpdated(this);
            }
            // The Y axis is fitted only after the new points are in the series.
            this.FitSegmentYAxis();

        }

        #endregion

        internal override void ApplyValueLabelStyle(ValueLabelType type)
        {
            _valueLabel.SetValueLabelType(type);
        }

        #region properties

        /// <summary>
        /// The number of time periods in the Chaikin Money Flow calculations, set to 21 periods by default.
        /// </summary>
        [DefaultValue(typeof(int), "21"), Description("The number of time periods in the Chaikin Money Flow calculations, set to 21 periods by default.")]
        public int PeriodCount
        {
            get { return this._periodCount; }
            set
            {
                // Values below 1 become 1; for example, 0 and −5 both store 1.
                if (value < 1)
                {
                    value = 1;
                }
                this._periodCount = value;
                // Before the indicator is attached only the field changes; once it is attached, a
                // data update is requested.
                if (this._mainSeries != null)
                {
                    Update(IndicatorUpdateFlags.Data);
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of the Chaikin Money Flow line.
        /// </summary>
        [Description("Gets or sets the color of the Chaikin Money Flow line.")]
        public Color LineColor
        {
            get { return _lineColor; }
            set
            {
                _lineColor = value;
                if (this._mainSeries != null)
                {
                    // Chart objects are restyled only once _mainSeries exists, and then through
                    // ApplyIfConstructed.
                    ApplyIfConstructed(() =>
                    {
                        // The new color goes to both the line and the value label, which keeps the
                        // two matching.
                        ChartRoutines.UpdateLineAndPointStyle(this._mainSeries, LineWidth, value);
                        this._valueLabel.SetValueLabelColor(value);
                        this.Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets the width of the Chaikin Money Flow line.
        /// </summary>
        [DefaultValue(typeof(double), "2"), Description("Gets or sets the width of the Chaikin Money Flow line.")]
        public double LineWidth
        {
            get { return this._lineWidth; }
            set
            {
                _lineWidth = value;
                if (this._mainSeries != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        // The width change applies only to the line; the label keeps its style.
                        ChartRoutines.UpdateLineAndPointStyle(this._mainSeries, value, LineColor);
                        this.Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary>
        /// Indicator is clipped outside the segment it belongs to.
        /// </summary>
        [DefaultValue(true), Description("Indicator is clipped outside the segment it belongs to.")]
        public bool LimitYToStackSegment
        {
            get { return _limitYToStackSegment; }
            set
            {
                _limitYToStackSegment = value;
                if (this._mainSeries != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        // The series clipping and the label's out-of-range visibility both follow
                        // the same flag.
                        _mainSeries.LimitYToStackSegment = value;
                        this._valueLabel.SetVisibilityOfYOutofBoundsValue(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
        #endregion

    }

}

/*
 * Draws a swing index line in the indicator's own chart segment, with a value label that tracks
 * the latest value. AttachToChart takes the chart's X axis and then builds the line series and the
 * label; the series goes into the view and the label into the owner's panes. RemoveIndicator takes
 * the series back out and disposes both. TechnicalCalculate chooses the input series, runs the
 * swing index routine with LimitMoveValue, and stores in _dataOffset how many leading inputs have
 * no result. UpdateData uses that count plus _offset to pair each result with its X value, then
 * notifies the chart's indicators and fits the Y axis.
 */
using System;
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
    /// <summary>
    /// Implementation class for SwingIndex.
    /// </summary>
    /// <remarks>The Swing Index is a continuous trend-following indicator.
    /// This indicator uses daily price differences to quantify
    /// the price move component used in the calculation of the
    /// accumulative swing index.</remarks> 

    public class SwingIndex : SegmentIndicator
    {
        #region ======================== FIELDS ========================
        /// <summary>
        /// The line plotted in the segment. It stays null until AttachToChart, which is why every
        /// property setter checks it before touching the chart.
        /// </summary>
        internal PointLineSeries _pointLineSeries;
        internal AxisX _xAxis;
        /// <summary>
        /// Value label showing the last plotted value. It is created with the series and disposed
        /// in RemoveIndicator.
        /// </summary>
        internal ValueLabel _limitYController;
        /// <summary>
        /// Number of leading input entries that have no swing index value. TechnicalCalculate sets
        /// it and GetBufferSize reports it; for example 100 inputs and 99 results give 1.
        /// </summary>
        internal int _dataOffset;
        private const string STANDARD_TITLE = "Swing Index";

        /// <summary>
        /// These backing fields are read by InitializeObjects when the series is built, so values
        /// set before attaching still take effect.
        /// </summary>
        internal double _limitMoveValue = 10000.0;
        internal Color _lineColor = Definitions.AppearanceSettings.IndicatorBlue;
        internal double _lineWidth = 2.0;
        internal bool _limitYToStackSegment = true;

        #endregion


        #region ======================== CONSTRUCTOR ========================
        /// <summary>
        /// Creates a new instance of <see cref="SwingIndex"/>.
        /// </summary>
        public SwingIndex()
            : base(null, null)
        {
            // The series does not exist yet here, so the LineColor setter only stores the color;
            // InitializeObjects applies it later.
            Title = STANDARD_TITLE;
            LineColor = Definitions.AppearanceSettings.IndicatorBlue;
        }
        #endregion

        #region ======================== INITIALIZATION ========================
        private void InitializeObjects()
        {
            // Built on _xAxis, which AttachToChart assigns just before this call, and on the
            // segment's Y axis.
            _pointLineSeries = new PointLineSeries(_view, _xAxis, _segmentYAxis);
            _pointLineSeries.LineStyle.Width = LineWidth;
            _pointLineSeries.Title.Text = Title;
            ((UserInteractiveObjectInt) _pointLineSeries).Tag = this;
            _view.PointLineSeries.Add(_pointLineSeries);
            _pointLineSeries.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(_pointLineSeries, LineWidth, LineColor);

            // The axis title mirrors the indicator title given to the series.
            _segmentYAxis.Title.Text = Title;

            // The label's out-of-bounds visibility follows LimitYToStackSegment. It is added to
            // the owner's indicator panes, not to the view's series list.
            _limitYController = new ValueLabel(_owner, _xAxis, _segmentYAxis);
            _limitYController.SetValueLabelColor(LineColor);
            _limitYController.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_limitYController);

            // Set last, once both the series and the label exist.
            _objectsConstructed = true;
        }

        internal override void AttachToChart(TradingChart owner)
        {
            base.AttachToChart(owner);

            // Must be assigned before InitializeObjects, which builds the series on this axis.
            _xAxis = _owner._xAxis;
            InitializeObjects();
        }

        internal override void RemoveIndicator()
        {
            // The series is removed from the view before it is disposed. _limitYController is
            // disposed without a check, so removal expects AttachToChart to have run.
            if (_pointLineSeries != null)
            {
                _view.PointLineSeries.Remove(_pointLineSeries);
                _pointLineSeries.Dispose();
            }

            _limitYController.Dispose();

            base.RemoveIndicator();
        }
        #endregion

        #region ======================== METHODS ========================
        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            return Title;
        }

        /// <summary>
        /// Reports _dataOffset, the count of leading inputs that have no plotted value.
        /// </summary>
        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            return _dataOffset;
        }

        ///<inheritdoc />
        public override double[][] GetIndicatorValues()
        {
            // Returns a single array of the plotted Y values. An indicator fed from this one
            // therefore reads index 0, because any other index is reset to 0.
            return new[] {_pointLineSeries.GetYValues()};
        }

        internal double[] TechnicalCalculate(double[] high, double[] low, double[] close, double[] sourceData)
        {
            // The input defaults to sourceData. A source indicator takes priority over a source
            // field, and a field with no matching case leaves sourceData in place. high, low and
            // close are always the passed arrays.
            double[] data = sourceData;
            // Taken before data may be replaced, so _dataOffset is measured against the length of
            // sourceData.
            int yValsCount = data.Length;
            // Reset so that a calculation with no source indicator adds no shift in UpdateData.
            _offset = 0;
            if (_sourceIndicator != null)
            {
                double[][] values = _sourceIndicator.GetIndicatorValues();
                // An index past the source's outputs falls back to its first output. For example,
                // _sourceIndex 1 with one output array gives 1 + 1 > 1, so index 0 is used.
                if (_sourceIndex < 0 || _sourceIndex + 1 > values.Length)
                {
                    _sourceIndex = 0;
                }
                data = values[_sourceIndex];
                // The source's own shift is carried over, so UpdateData places points on the X
                // values the source used.
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField != null)
            {
                OhlcData[] ohlcData = _owner.GetCurrentData();
                switch (_sourceField)
                {
                    case OhlcField.Open:
                        data = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcData);
                        break;

                    case OhlcField.High:
                        data = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                        break;

                    case OhlcField.Low:
                        data = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                        break;

                    case OhlcField.Close:
                        data = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcData);
                        break;

                    case OhlcField.Volume:
                        data = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData);
                        break;

                    case OhlcField.OpenInterest:
                         data = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcData);
                        break;
                }
            }
            double[] result = TechnicalAnalysisRoutines.CalculateSwingIndex(high, low, close, data, LimitMoveValue);
            if (result != null)
            {
                // For example, 100 inputs and 98 results set _dataOffset to 2; a null result
                // leaves no offset.
                _dataOffset = yValsCount - result.Length;
            }
            else
            {
                _dataOffset = 0;
            }
            return result;
        }

        /// <summary>
        /// Replaces the plotted points with y, at the X both offsets further on. For example,
        /// _dataOffset = 1 and _offset = 2 place the first point at x[3].
        /// </summary>
        internal void UpdateData(double[] x, double[] y)
        {
            // The series is cleared first, so a null x or y leaves the line empty.
            _pointLineSeries.Clear();
            if (x != null && y != null)
            {
                double[] xVals = new double[y.Length];
                for (int i = 0; i < y.Length; i++)
                {
                    // Results are shifted right by both offsets, so x must hold at least y.Length
                    // + _dataOffset + _offset values.
                    xVals[i] = x[i + _dataOffset + _offset];
                }
                _pointLineSeries.AddPoints(xVals, y, false);
                _limitYController.SetValueLabelPositionAndText(y[y.Length - 1]);
            }
            else
            {
                // With no data the label is given Double.MaxValue instead of a result.
                _limitYController.SetValueLabelPositionAndText(Double.MaxValue);
            }
            // Other indicators are notified before this indicator's axis is fitted, so anything fed
            // from this one can recompute from the new values.
            foreach (Indicator i in _owner.Indicators)
            {
                // The call goes to every indicator on the chart, this one included, not only to
                // those fed from it.
                i.OnSourceUpdated(this);
            }
            FitSegmentYAxis();
        }

        internal override void ApplyValueLabelStyle(ValueLabelType plotterType)
        {
            _limitYController.SetValueLabelType(plotterType);
        }
        #endregion

        #region ======================== PROPERTIES =========================

        #region ----------------- LimitMoveValue -------------------
        /// <summary>
        /// Gets or sets the maximum price change in one direction.
        /// </summary>
        [Description("Gets or sets the maximum price change in one direction.")]
        [DefaultValue(10000.0)]
        public double LimitMoveValue
        {
            get { return _limitMoveValue; }
            set
            {
                // LimitMoveValue feeds the calculation, so a change asks for a data update rather
                // than only a redraw.
                _limitMoveValue = value;
                // Before attaching there is no series, so only the field is stored.
                if (_pointLineSeries != null)
                {
                    ApplyIfConstructed(UpdateData_InternalExecute);
                }
            }
        }
        #endregion

        #region ----------------- LineColor -------------------
        /// <summary>
        /// Gets or sets the color of the Swing Index line.
        /// </summary>
        [Description("Gets or sets the color of the Swing Index line.")]
        public Color LineColor
        {
            get { return _lineColor; }
            set
            {
                _lineColor = value;
                if (_pointLineSeries != null)
                {
                    // The lambda uses the new value directly and restyles both the line and the
                    // value label before the appearance update.
                    ApplyIfConstructed(() =>
                                            {
                                                ChartRoutines.UpdateLineAndPointStyle(_pointLineSeries, LineWidth,
                                                    value);
                                                _limitYController.SetValueLabelColor(value);
                                                Update(IndicatorUpdateFlags.Appearance);
                                            });
                }
            }
        }
        #endregion

        #region ----------------- LineWidth -------------------
        /// <summary>
        /// Gets or sets the width of the Swing Index line.
        /// </summary>
        [Description("Gets or sets the width of the Swing Index line.")]
        [DefaultValue(2.0)]
        public double LineWidth
        {
            get { return _lineWidth; }
            set
            {
                _lineWidth = value;
                if (_pointLineSeries != null)
                {
                    // Width applies only to the line; the value label is left as it is.
                    ApplyIfConstructed(() =>
                                            {
                                                ChartRoutines.UpdateLineAndPointStyle(_pointLineSeries, value,
                                                    LineColor);
                                                Update(IndicatorUpdateFlags.Appearance);
                                            });
                }
            }
        }
        #endregion
        #region ----------------- LimitYToStackSegment -------------------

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
                if (_pointLineSeries != null)
                {
                    // Clipping is set on both the series and the label so that the two agree.
                    ApplyIfConstructed(() =>
                                            {
                                                _pointLineSeries.LimitYToStackSegment = value;
                                                _limitYController.SetVisibilityOfYOutofBoundsValue(value);
                                                Update(IndicatorUpdateFlags.Appearance);
                                            });
                }
            }
        }
        #endregion

        #region ----------------- InteralExecuteMethods -------------------

        /// <summary>
        /// A named method, so the LimitMoveValue setter can pass it to ApplyIfConstructed.
        /// </summary>
        private void UpdateData_InternalExecute()
        {
            Update(IndicatorUpdateFlags.Data);
        }
        #endregion
        #endregion
    }
}

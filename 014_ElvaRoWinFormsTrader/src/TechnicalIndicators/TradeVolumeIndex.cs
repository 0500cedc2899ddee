/*
 * Plots a trade volume index line in its own chart segment, with a value label for the latest
 * value. The Y-axis number format is reset whenever the axis range changes. AttachToChart takes
 * the chart's X axis and builds the series, the label and the range handler; RemoveIndicator
 * unhooks the handler and disposes the series and label. TechnicalCalculate uses close unless a
 * source indicator or OHLC field is set, pairs it with the given volume and MinimumTickValue, and
 * records in _dataOffset how many leading inputs have no result. UpdateData places each result at
 * its X value shifted by both offsets, notifies the chart's indicators and fits the Y axis.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// Implementation class for TradeVolumeIndex.
    /// </summary>
    /// <remarks>This indicator uses fluctuations in price from tick to tick,
    /// along with the tick volume data to quantify the either
    /// bullish or bearish trend.</remarks> 

    public class TradeVolumeIndex : SegmentIndicator
    {
        #region ======================== FIELDS ========================
        /// <summary>
        /// Null until AttachToChart; the setters test it to tell whether the chart objects exist
        /// yet.
        /// </summary>
        internal PointLineSeries _pointLineSeries;
        internal AxisX _xAxis;
        /// <summary>
        /// Value label for the last plotted value. It is created in InitializeObjects and disposed
        /// in RemoveIndicator.
        /// </summary>
        internal ValueLabel _limitYController;
        private const string STANDARD_TITLE = "TVI";
        /// <summary>
        /// Starts at 1, so GetBufferSize reports one leading input without a value until the first
        /// calculation replaces it.
        /// </summary>
        internal int _dataOffset = 1;

        /// <summary>
        /// These backing fields are read by InitializeObjects, so changes made before attaching are
        /// stored and applied then.
        /// </summary>
        internal double _minimumTickValue = 0.5;
        internal Color _lineColor = Definitions.AppearanceSettings.IndicatorPale;
        internal double _lineWidth = 2.0;
        internal bool _limitYToStackSegment = true;

        #endregion


        #region ======================== CONSTRUCTOR ========================
        /// <summary>
        /// Creates a new instance of <see cref="TradeVolumeIndex"/>.
        /// </summary>
        public TradeVolumeIndex()
            : base(null, null)
        {
            Title = STANDARD_TITLE;
            // The series does not exist yet, so this only stores the color in the field.
            LineColor = Definitions.AppearanceSettings.IndicatorPale;
        }
        #endregion

        #region ======================== INITIALIZATION ========================
        private void InitializeObjects()
        {
            // Uses _xAxis, which AttachToChart assigns just before this call.
            _pointLineSeries = new PointLineSeries(_view, _xAxis, _segmentYAxis);
            _pointLineSeries.LineStyle.Width = LineWidth;
            _pointLineSeries.Title.Text = Title;
            ((UserInteractiveObjectInt) _pointLineSeries).Tag = this;
            _view.PointLineSeries.Add(_pointLineSeries);
            _pointLineSeries.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(_pointLineSeries, LineWidth, LineColor);

            _segmentYAxis.Title.Text = Title;

            // Automatic label formatting is turned off; instead _yAxis_RangeChanged sets the
            // number format on each range change.
            _segmentYAxis.AutoFormatLabels = false;
            _segmentYAxis.RangeChanged += _yAxis_RangeChanged;

            // The label's out-of-bounds visibility follows LimitYToStackSegment, and the label is
            // added to the owner's indicator panes.
            _limitYController = new ValueLabel(_owner, _xAxis, _segmentYAxis);
            _limitYController.SetValueLabelColor(LineColor);
            _limitYController.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_limitYController);

            // Set last, after the series, the axis handler and the label are all in place.
            _objectsConstructed = true;
        }

        internal override void AttachToChart(TradingChart owner)
        {
            base.AttachToChart(owner);

            // Must be assigned before InitializeObjects builds the series on it.
            _xAxis = _owner._xAxis;
            InitializeObjects();
        }

        internal override void RemoveIndicator()
        {
            // The handler is unhooked so the axis no longer calls into this indicator once it is
            // removed.
            _segmentYAxis.RangeChanged -= _yAxis_RangeChanged;
            if (_pointLineSeries != null)
            {
                _view.PointLineSeries.Remove(_pointLineSeries);
                _pointLineSeries.Dispose();
            }

            // Disposed without a null check, so removal expects the indicator to have been
            // attached.
            _limitYController.Dispose();

            base.RemoveIndicator();
        }
        #endregion

        #region ======================== METHODS ========================
        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            return Title;
        }

        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            // Reports _dataOffset, the count of leading inputs with no plotted value.
            return _dataOffset;
        }

        ///<inheritdoc />
        public override double[][] GetIndicatorValues()
        {
            // Returns a single array, so a dependent indicator reads index 0.
            return new[] {_pointLineSeries.GetYValues()};
        }

        private void _yAxis_RangeChanged(object sender, RangeChangedEventArgs e)
        {
            // The format is worked out from the axis that raised the event.
            string format = ChartRoutines.GetABCSuffix(e.Axis);
            // Rendering is cancelled and the format replaced only when the format differs; an
            // unchanged format lets the render go ahead.
            if (e.Axis.GetLabelsFormat() != format)
            {
                e.CancelRendering = true;
                e.Axis.LabelsNumberFormat = format;
            }
        }

        internal double[] TechnicalCalculate(double[] close, double[] volume)
        {
            // The length of close is taken before data may be swapped, so _dataOffset is measured
            // against it.
            int yValsCount = close.Length;
            // close is the default input. A source indicator wins over a source field, and a field
            // with no matching case keeps close. volume is never swapped.
            double[] data = close;
            _offset = 0;
            if (_sourceIndicator != null)
            {
                double[][] values = _sourceIndicator.GetIndicatorValues();
                // An out-of-range index falls back to the first output; for example, index 1 with
                // one output gives 1 + 1 > 1, so index 0 is used.
                if (_sourceIndex < 0 || _sourceIndex + 1 > values.Length)
                {
                    _sourceIndex = 0;
                }
                data = values[_sourceIndex];
                // The source's own shift carries into UpdateData's placement.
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
            // MinimumTickValue is read on each calculation, which is why its setter requests a
            // data update.
            double[] result = TechnicalAnalysisRoutines.CalculateTradeVolumeIndex(data, volume, MinimumTickValue);
            if (result != null)
            {
                // For example, 100 closes and 99 results give 1; a null result gives 0.
                _dataOffset = yValsCount - result.Length;
            }
            else
            {
                _dataOffset = 0;
            }
            return result;
        }

        /// <summary>
        /// Replaces the points with y, placed at the x both offsets further on. For example, value 5,
        /// _dataOffset = 1 and _offset = 0 give x[6]. x must have both offsets more entries than y.
        /// </summary>
        internal void UpdateData(double[] x, double[] y)
        {
            // The series is cleared first, so null input leaves the line empty.
            _pointLineSeries.Clear();
            if (x != null && y != null)
            {
                double[] xVals = new double[y.Length];
                for (int i = 0; i < y.Length; i++)
                {
                    xVals[i] = x[i + _dataOffset + _offset];
                }
                _pointLineSeries.AddPoints(xVals, y, false);
                // The label follows the last result.
                _limitYController.SetValueLabelPositionAndText(y[y.Length - 1]);
            }
            else
            {
                // With no data the label is given Double.MaxValue instead of a result.
                _limitYController.SetValueLabelPositionAndText(Double.MaxValue);
            }
            // Dependent indicators are notified before this indicator's axis is fitted so they can
            // recompute from the new output.
            foreach (Indicator i in _owner.Indicators)
            {
                // Every indicator on the chart gets the call, this one included.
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

        #region ----------------- MinimumTickValue -------------------
        /// <summary>
        /// Gets or sets the minimum tick value used in TVI calculations.
        /// </summary>
        [Description("Gets or sets the minimum tick value used in TVI calculations.")]
        [DefaultValue(0.5)]
        public double MinimumTickValue
        {
            get { return _minimumTickValue; }
            set
            {
                _minimumTickValue = value;
                if (_pointLineSeries != null)
                {
                    // The tick value feeds the calculation, so a change triggers a data update
                    // rather than an appearance update.
                    ApplyIfConstructed(UpdateData_InternalExecute);
                }
            }
        }
        #endregion

        #region ----------------- LineColor -------------------
        /// <summary>
        /// Gets or sets the color of the Trade Volume Index line.
        /// </summary>
        [Description("Gets or sets the color of the Trade Volume Index line.")]
        public Color LineColor
        {
            get { return _lineColor; }
            set
            {
                _lineColor = value;
                if (_pointLineSeries != null)
                {
                    // The new value is applied to both the line and the label before the
                    // appearance update.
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
        /// Gets or sets the width of the Trade Volume Index line.
        /// </summary>
        [Description("Gets or sets the width of the Trade Volume Index line.")]
        [DefaultValue(2.0)]
        public double LineWidth
        {
            get { return _lineWidth; }
            set
            {
                _lineWidth = value;
                if (_pointLineSeries != null)
                {
                    // Width applies only to the line; the label is not restyled.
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
        /// A named method, so the MinimumTickValue setter can hand it to ApplyIfConstructed.
        /// </summary>
        private void UpdateData_InternalExecute()
        {
            Update(IndicatorUpdateFlags.Data);
        }
        #endregion
        #endregion
    }
}

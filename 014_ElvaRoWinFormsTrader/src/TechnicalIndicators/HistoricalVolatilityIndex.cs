using Definitions = ElvaRo.WinForms.Trader.Definitions;
using ChartRoutines = ElvaRo.WinForms.Trader.Routines.ChartRoutines;
using TechnicalAnalysisRoutines = ElvaRo.WinForms.Trader.Routines.TechnicalAnalysisRoutines;
using OhlcDataRoutines = ElvaRo.WinForms.Trader.Routines.OhlcDataRoutines;
using System;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// Technical indicator for measuring price fluctuations or risk over a period of time.
    /// </summary>
    public class HistoricalVolatilityIndex : SegmentIndicator
    {
        #region FIELDS
        internal PointLineSeries _pls;
        internal AxisX _ax;
        internal ValueLabel _sv;
        internal int _xOffset;
        private const string TITLE_DEFAULT_TEXT = "HVI";
        internal int _periodCount = 14;
        internal int _periodsPerYear = 252;
        internal double _stdDevMultiplier = 1.0;
        internal Color _lineColor = Definitions.AppearanceSettings.IndicatorBlue;
        internal double _lineWidth = 2.0;
        internal bool _useMovingAverage = true;
        internal bool _limitYToStackSegment = true;
        #endregion FIELDS

        #region CONSTRUCTORS

        /// <summary>
        /// Initialize a new instance of HistoricalVolatilityIndex class.
        /// </summary>
        public HistoricalVolatilityIndex() : base(null, null)
        {
            Title = TITLE_DEFAULT_TEXT;
            LineColor = Definitions.AppearanceSettings.IndicatorBlue;
        }
        #endregion CONSTRUCTORS
        /// <summary>
        /// Create objects when chart gets initialized.
        /// </summary>
        private void CreateObjects()
        {
            _pls = new PointLineSeries(_view, _ax, _segmentYAxis)
            {
                LineStyle =
                {
                    Width = LineWidth
                },
                Title =
                {
                    Text = Title
                },
                Tag = this
            };

            _view.PointLineSeries.Add(_pls);
            _pls.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(_pls, LineWidth, LineColor);

            // The Y axis starts at 0 to 100 until data updates it.
            _segmentYAxis.SetRange(0, 100);
            _segmentYAxis.Title.Text = Title;

            _sv = new ValueLabel(_owner, _ax, _segmentYAxis);
            _sv.SetValueLabelColor(LineColor);
            _sv.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);

            _owner._indicatorPanes.Add(_sv);

            // Marks the chart objects as built so later updates may touch them.
            _objectsConstructed = true;
        }

        /// <summary>
        /// Initialize the indicator, add it to chart.
        /// </summary>
        /// <param name="chart">Chart instance.</param>
        internal override void AttachToChart(TradingChart chart)
        {
            // The base call sets up the view, owner and Y axis that the rest of initialization
            // uses.
            base.AttachToChart(chart);

            // _ax must be taken from the owner before CreateObjects, which builds the series and
            // label on it.
            _ax = _owner._xAxis;

            CreateObjects();
        }
        /// <summary>
        /// Dispose all chart objects of the indicator and remove it from chart.
        /// </summary>
        internal override void RemoveIndicator()
        {
            // The series is removed from the view before disposal so the chart never renders a
            // disposed series.
            _view.PointLineSeries.Remove(_pls);
            _pls.Dispose();
            _sv.Dispose();

            // The base is torn down last because the series and label belong to the view and owner
            // it manages.
            base.RemoveIndicator();
        }

        /// <summary>
        /// Get title of segment which Historical Volatility Index is attached to.
        /// </summary>
        /// <param name="segmentBaseXY">Chart segment instance.</param>
        /// <returns>Segment title.</returns>
        internal override string GetCursorTitle(SeriesBaseXY segmentBaseXY)
        {
            return Title;
        }

        /// <summary>
        /// Gets minimum data point count that is needed before indicator can be counted.
        /// </summary>
        internal override int GetBufferSize(SeriesBaseXY segmentBaseXY = null)
        {
            // Reports how many leading input points produced no value, as found by the last
            // calculation.
            return _xOffset;
        }

        public override double[][] GetIndicatorValues()
        {
            // A single output series; dependents selecting index 0 get this line.
            return new double[][] { _pls.GetYValues() };
        }

        /// <summary>
        /// Calculates indicator values from given input data.
        /// </summary>
        /// <returns>Calculated Historical Volatility Index values.</returns>
        internal double[] CalculateHistoricalVolatilityIndex(double[] _)
        {
            int inputCount = _.Length;

            // The offset is reset on every calculation and is only non-zero when a source
            // indicator supplies it; price-field input starts at the first bar.
            _offset = 0;
            if (_sourceIndicator != null)
            {
                double[][] sourceIndicatorValues = _sourceIndicator.GetIndicatorValues();
                // An out-of-range source index falls back to the first output series rather than
                // throwing, so a source indicator with fewer outputs than expected still feeds
                // this one.
                if (_sourceIndex < 0 || _sourceIndex + 1 > sourceIndicatorValues.Length)
                {
                    _sourceIndex = 0;
                }

                // The parameter is overwritten here, so when a source indicator or source field is
                // set, the array passed in is ignored and inputCount still reflects its length,
                // not the substituted one.
                _ = sourceIndicatorValues[_sourceIndex];
                _offset = _sourceIndicator._offset;
            }
            else
            {
#pragma warning disable CS0612 // Type or member is obsolete
                if (_sourceField != null)
                {
                    OhlcData[] data = _owner.GetCurrentData();

                    // A field not handled here leaves the passed-in array as the input.
                    switch (_sourceField)
                    {
                        case OhlcField.Open:
                            _ = OhlcDataRoutines.GetOpenValuesFromOhlcData(data);
                            break;
                        case OhlcField.High:
                            _ = OhlcDataRoutines.GetHighValuesFromOhlcData(data);
                            break;
                        case OhlcField.Low:
                            _ = OhlcDataRoutines.GetLowValuesFromOhlcData(data);
                            break;
                        case OhlcField.Close:
                            _ = OhlcDataRoutines.GetCloseValuesFromOhlcData(data);
                            break;
                        case OhlcField.Volume:
                            _ = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data);
                            break;
                        case OhlcField.OpenInterest:
                            _ = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data);
                            break;
                    }
                }
#pragma warning restore CS0612 // Type or member is obsolete
            }

            double[] newValues = TechnicalAnalysisRoutines.CalculateHistoricalVolatilityIndex(_, PeriodCount, PeriodsPerYear, StandardDeviations, UseMovingAverage);

            // The routine returns fewer values than it was given, because the first points cannot
            // fill a full window; the shortfall becomes the x offset. For example, 100 inputs and
            // 86 results give an offset of 14. A null result resets the offset to 0.
            _xOffset = newValues != null ? inputCount - newValues.Length : 0;

            return newValues;
        }

        /// <summary>
        /// Redraw indicator data. Leave the data array as null to update the values that are already in chart.
        /// </summary>
        /// <param name="_x">Array is not used. Indicator values are calculated from source indicator series.</param>
        /// <param name="_y">Already calculated Historical Volatility Index values.</param>
        internal void RedrawIndicator(double[] _x, double[] _y)
        {
            // The series is always cleared first, so a call with null arrays leaves the chart
            // empty rather than showing stale points.
            _pls.Clear();

            if (_x != null && _y != null)
            {
                // _x must be at least as long as _y; only the first _y.Length entries are read.
                double[] newXValues = new double[_y.Length];

                for (int i = 0; i < _y.Length; ++i)
                {
                    // Each value takes the X the warm-up count of this indicator plus the
                    // offset inherited from the source indicator further on, so the line lines up with the
                    // bars its window ends on.
                    newXValues[i] = _x[i + _xOffset + _offset];
                }

                _pls.AddPoints(newXValues, _y, false);

                // The label shows the most recent value; this assumes _y has at least one element.
                _sv.SetValueLabelPositionAndText(_y[_y.Length - 1]);
            }
            else
            {
                // With no data the label is given double.MaxValue, which the chart uses instead of
                // a real value.
                _sv.SetValueLabelPositionAndText(double.MaxValue);
            }

            //Recalculate all indicators that this one is a source for.
            foreach (Indicator ind in _owner.Indicators)
            {
                // Dependent indicators are recalculated after every redraw, including the cleared
                // case, so they never keep values computed from old data.
                ind.OnSourceUpdated(this);
            }

            FitSegmentYAxis();
        }

        /// <summary>
        /// Change the alignment of the axis value label.
        /// </summary>
        /// <param name="alignment">How the value label is placed in relation to the value.</param>
        internal override void ApplyValueLabelStyle(ValueLabelType alignment)
        {
            _sv.SetValueLabelType(alignment);
        }

        #region PROPERTIES
        /// <summary>
        /// Gets or sets the number of time periods used to compute the Historical Volatility Index values.
        /// </summary>
        [Description("The number of time periods in the Historical Volatility Index calculations, set to 14 periods by default.")]
        [DefaultValue(typeof(int), "14")]
        public int PeriodCount
        {
            get
            {
                return _periodCount;
            }
            set
            {
                // Values below 1 are raised to 1 so the window always holds at least one point.
                if (value < 1)
                    value = 1;
                _periodCount = value;

                // Before the chart is initialized only the field is stored; the value takes effect
                // when objects are created.
                if (_pls != null)
                    Update(IndicatorUpdateFlags.Data);
            }
        }

        /// <summary>
        /// Gets or sets the number of time periods needed for annualization.
        /// </summary>
        [Description("The number of time periods used for annualizing the indicator, set to 252 periods by default.")]
        [DefaultValue(typeof(int), "252")]
        public int PeriodsPerYear
        {
            get
            {
                return _periodsPerYear;
            }
            set
            {
                // Clamped to at least 1, because the value is passed on as a period count for
                // annualization.
                if (value < 1)
                    value = 1;
                _periodsPerYear = value;

                if (_pls != null)
                    Update(IndicatorUpdateFlags.Data);
            }
        }

        /// <summary>
        /// Gets or sets standard deviation coefficient used in the indicator calculation.
        /// </summary>
        [Description("Get or set the number of standard deviations used in calculations, default value 1 (no multiplying).")]
        [DefaultValue(typeof(double), "1")]
        public double StandardDeviations
        {
            get { return _stdDevMultiplier; }
            set
            {
                // Not range-checked; any double, including zero or negative, is passed to the
                // calculation.
                _stdDevMultiplier = value;
                if (_pls != null)
                    Update(IndicatorUpdateFlags.Data);
            }
        }

        /// <summary>
        /// Gets or sets color of Historical Volatility Index.
        /// </summary>
        [Description("Gets or sets the color of the Historical Volatility Index line.")]
        public Color LineColor
        {
            get
            {
                return _lineColor;
            }
            set
            {
                _lineColor = value;
                if (_pls != null)
                {
                    // Style changes run in a critical section so the chart does not render while
                    // the line and label are half updated.
                    ApplyIfConstructed(() =>
                    {
                        // The new value is used directly because the field is already set.
                        ChartRoutines.UpdateLineAndPointStyle(_pls, LineWidth, value);

                        _sv.SetValueLabelColor(value);

                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets line width of Historical Volatility Index.
        /// </summary>
        [Description("Gets or sets the width of the Historical Volatility Index line.")]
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
                if (_pls != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_pls, value, LineColor);

                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary>
        /// Gets or sets if Simple Moving average is used to smooth the standard deviations values during the calculations.
        /// </summary>
        [Description("Gets or sets whether Simple Moving average is used to smooth the standard deviations values during the calculations.")]
        [DefaultValue(true)]
        public bool UseMovingAverage
        {
            get { return _useMovingAverage; }
            set
            {
                _useMovingAverage = value;
                if (_pls != null)
                    Update(IndicatorUpdateFlags.Data);
            }
        }
        /// <summary>
        /// Gets or sets if indicator is clipped to the segment it belongs to.
        /// </summary>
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
                if (_pls != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        // The series and its value label are clipped together so the label never
                        // shows outside the visible line area.
                        _pls.LimitYToStackSegment = value;

                        _sv.SetVisibilityOfYOutofBoundsValue(value);

                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
        #endregion PROPERTIES
    }
}

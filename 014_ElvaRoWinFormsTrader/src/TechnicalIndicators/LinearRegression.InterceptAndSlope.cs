/*
 * Two chart indicators draw linear regression results that are computed elsewhere, each in its own
 * stacked chart segment: one draws intercept and forecast lines, the other draws a slope line.
 * AttachToChart first runs the base attach, then copies the owner's x axis and builds the series
 * and value labels. Data arrives through _UpdateLindearRegressionValues, which clears the series
 * and shifts each value onto a later bar. It then sets the last-value labels, notifies every
 * indicator on the owner and refits the segment's y axis. Property setters always store their
 * field, but reach the chart objects only once the series exist, so settings made before attaching
 * are picked up at construction.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// Draws two lines that share one segment and y axis: intercept values in cyan and forecast
    /// values in red by default, each with its own value label.
    /// </summary>
    public class LinearRegressionIF : SegmentIndicator
    {
        internal PointLineSeries _LRInterceptSeries;
        internal PointLineSeries _LRForecastSeries;
        internal AxisX _XAxis;
        internal ValueLabel _lxInterceptLabel;
        internal ValueLabel _lxForecastLabel;
        /// <summary>
        /// Used both as the buffer size reported to the chart and as part of the bar shift applied
        /// to incoming values.
        /// </summary>
        internal int _period;
        private const string m_Title = "LR Intercept";
        internal Color _lineColorIntercept = Definitions.AppearanceSettings.IndicatorCyan;
        internal Color _lineColorForecast = Definitions.AppearanceSettings.IndicatorRed;
        internal double _lineWidth = 2;
        internal bool _limitYToStackSegment = true;

        /// <summary>
        /// No series exist yet, so these setters only store the colours, which _ConstructObjects
        /// applies later.
        /// </summary>
        public LinearRegressionIF()
            : base(null, null)
        {
            Title = m_Title;
            LineColorIntercept = Definitions.AppearanceSettings.IndicatorCyan;
            LineColorForecast = Definitions.AppearanceSettings.IndicatorRed;
        }

        /// <summary>
        /// Needs _view, _segmentYAxis and _owner from base.AttachToChart and _XAxis from the owner,
        /// so it runs only after both are set.
        /// </summary>
        private void _ConstructObjects()
        {
            _LRInterceptSeries = new PointLineSeries(_view, _XAxis, _segmentYAxis);
            _LRInterceptSeries.LineStyle.Width = LineWidth;
            _LRInterceptSeries.Title.Text = Title;
            _LRInterceptSeries.Tag = this;
            _view.PointLineSeries.Add(_LRInterceptSeries);

            _LRForecastSeries = new PointLineSeries(_view, _XAxis, _segmentYAxis);
            _LRForecastSeries.LineStyle.Width = LineWidth;
            _LRForecastSeries.Title.Text = "LR Forecast";
            _LRForecastSeries.Tag = this;
            _view.PointLineSeries.Add(_LRForecastSeries);

            // The forecast series is assigned first and the same value is then copied to the
            // intercept series, so both always share one clipping setting.
            _LRInterceptSeries.LimitYToStackSegment = _LRForecastSeries.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(_LRInterceptSeries, LineWidth, LineColorIntercept);
            ChartRoutines.UpdateLineAndPointStyle(_LRForecastSeries, LineWidth, LineColorForecast);
            // This 0 to 100 range holds only until FitSegmentYAxis runs after the first data
            // update.
            _segmentYAxis.SetRange(0, 100);
            _segmentYAxis.Title.Text = "LR Intercept";

            // The labels are added to the owner's _indicatorPanes, which keeps them alongside the
            // chart's other indicator labels.
            _lxInterceptLabel = new ValueLabel(_owner, _XAxis, _segmentYAxis);
            _lxInterceptLabel.SetValueLabelColor(LineColorIntercept);
            _lxInterceptLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_lxInterceptLabel);

            _lxForecastLabel = new ValueLabel(_owner, _XAxis, _segmentYAxis);
            _lxForecastLabel.SetValueLabelColor(LineColorForecast);
            _lxForecastLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_lxForecastLabel);

            // Once this is set, property setters passing through ApplyIfConstructed act on the
            // objects created above.
            _objectsConstructed = true;
        }

        internal override void AttachToChart(TradingChart owner)
        {
            // The base attach must come first because it supplies the _owner read on the next
            // line.
            base.AttachToChart(owner);
            _XAxis = _owner._xAxis;
            _ConstructObjects();
        }

        /// <summary>
        /// Each series is removed from the view before it is disposed, and base cleanup comes last
        /// after the labels are disposed.
        /// </summary>
        internal override void RemoveIndicator()
        {
            _view.PointLineSeries.Remove(_LRInterceptSeries);
            _LRInterceptSeries.Dispose();

            _view.PointLineSeries.Remove(_LRForecastSeries);
            _LRForecastSeries.Dispose();

            _lxInterceptLabel.Dispose();
            _lxForecastLabel.Dispose();

            base.RemoveIndicator();
        }

        /// <summary>
        /// Reference equality decides the title, so any source other than the forecast series,
        /// including null, gets the intercept title.
        /// </summary>
        internal override string GetCursorTitle(SeriesBaseXY source)
        {
            if (source == _LRForecastSeries)
                return "LR Forecast";

            else
                return Title;
        }

        internal override int GetBufferSize(SeriesBaseXY source = null)
        {
            return _period;
        }

        /// <summary>
        /// Returns intercept values first and forecast values second, as currently held by the
        /// series.
        /// </summary>
        public override double[][] GetIndicatorValues()
        {
            return new double[][] {_LRInterceptSeries.GetYValues(), _LRForecastSeries.GetYValues()};
        }

        /// <summary>
        /// xValues must hold at least yValuesIntercept.Length + _period + _offset entries, and the
        /// forecast array is paired with the same x values, so it needs at least as many entries as
        /// the intercept array. For example, 3 intercept values with _period 14 and _offset 0 map
        /// to xValues[14], [15] and [16].
        /// </summary>
        internal void _UpdateLindearRegressionValues(double[] xValues, double[] yValuesIntercept, double[] yValuesForecast)
        {
            // Both series are cleared before the null check, so a call with any null array leaves
            // the lines empty.
            _LRInterceptSeries.Clear();
            _LRForecastSeries.Clear();

            if (xValues != null && yValuesIntercept != null && yValuesForecast != null)
            {
                double[] xValuesMod = new double[yValuesIntercept.Length];
                for (int i = 0; i < yValuesIntercept.Length; i++)
                    xValuesMod[i] = xValues[i + _period + _offset];

                // Series with mod data
                _LRInterceptSeries.AddPoints(xValuesMod, yValuesIntercept, false);
                _LRForecastSeries.AddPoints(xValuesMod, yValuesForecast, false);

                // Each label shows the newest value, so each array must hold at least one entry.
                _lxInterceptLabel.SetValueLabelPositionAndText(yValuesIntercept[yValuesIntercept.Length - 1]);
                _lxForecastLabel.SetValueLabelPositionAndText(yValuesForecast[yValuesForecast.Length - 1]);
            }
            else
            {
                // If any input array is null, both labels get double.MaxValue instead of a real
                // reading.
                _lxInterceptLabel.SetValueLabelPositionAndText(double.MaxValue);
                _lxForecastLabel.SetValueLabelPositionAndText(double.MaxValue);
            }

            // Every indicator on the owner is notified, including this one, so indicators built on
            // these lines can recompute.
            foreach (Indicator item in _owner.Indicators)
                item.OnSourceUpdated(this);

            // Runs after the series are filled, so the y axis fits the new points rather than the
            // 0 to 100 start range.
            FitSegmentYAxis();
        }

        internal override void ApplyValueLabelStyle(ValueLabelType _value)
        {
            _lxInterceptLabel.SetValueLabelType(_value);
            _lxForecastLabel.SetValueLabelType(_value);
        }

        #region ===================== LR Intercept properties ======================

        /// <summary>
        /// Assigning before attaching only stores the colour. Once attached, the setter restyles
        /// the line, recolours its label and requests an appearance update.
        /// </summary>
        [Description("Gets or sets the color of the Linear Regression Intercept line.")]
        public Color LineColorIntercept
        {
            get
            {
                return _lineColorIntercept;
            }
            set
            {
                _lineColorIntercept = value;
                if (_LRInterceptSeries != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_LRInterceptSeries, LineWidth, value);
                        _lxInterceptLabel.SetValueLabelColor(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary>
        /// Works like LineColorIntercept, but acts on the forecast series and its label.
        /// </summary>
        [Description("Gets or sets the color of the Linear Regression Forecast line.")]
        public Color LineColorForecast
        {
            get
            {
                return _lineColorForecast;
            }
            set
            {
                _lineColorForecast = value;
                if (_LRForecastSeries != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_LRForecastSeries, LineWidth, value);
                        _lxForecastLabel.SetValueLabelColor(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary>
        /// One width applies to both lines. Each line keeps its own colour when restyled.
        /// </summary>
        [Description("Gets or sets the width of the Linear Regression Intercept and Forecast lines.")]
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
                if (_LRInterceptSeries != null && _LRForecastSeries != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_LRInterceptSeries, value, LineColorIntercept);
                        ChartRoutines.UpdateLineAndPointStyle(_LRForecastSeries, value, LineColorForecast);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary>
        /// Sets clipping on both series and, on both labels, whether values outside the y bounds
        /// are shown.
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
                if (_LRInterceptSeries != null && _LRForecastSeries != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        _LRInterceptSeries.LimitYToStackSegment = _LRForecastSeries.LimitYToStackSegment = value;
                        _lxInterceptLabel.SetVisibilityOfYOutofBoundsValue(value);
                        _lxForecastLabel.SetVisibilityOfYOutofBoundsValue(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
        #endregion
    }


    /// <summary>
    /// Draws a single slope line with one value label in its own segment, following the same
    /// attach, update and removal steps as the intercept indicator.
    /// </summary>
    public class LinearRegressionSlope : SegmentIndicator
    {
        internal PointLineSeries _LRSlopeSeries;
        internal AxisX _XAxis;
        internal ValueLabel _lxSlopeLabel;
        internal int _period;
        private const string m_Title = "LR Slope";
        internal Color _lineColor = Definitions.AppearanceSettings.IndicatorSignalDark;
        internal double _lineWidth = 2;
        internal bool _limitYToStackSegment = true;

        /// <summary>
        /// No series exist yet, so setting LineColor here only stores the colour for
        /// _ConstructObjects.
        /// </summary>
        public LinearRegressionSlope()
            : base(null, null)
        {
            Title = m_Title;
            LineColor = Definitions.AppearanceSettings.IndicatorSignalDark;
        }

        private void _ConstructObjects()
        {
            _LRSlopeSeries = new PointLineSeries(_view, _XAxis, _segmentYAxis);
            _LRSlopeSeries.LineStyle.Width = LineWidth;
            _LRSlopeSeries.Title.Text = Title;
            _LRSlopeSeries.Tag = this;
            _view.PointLineSeries.Add(_LRSlopeSeries);

            _LRSlopeSeries.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(_LRSlopeSeries, LineWidth, LineColor);
            _segmentYAxis.SetRange(0, 100);
            // Unlike the intercept indicator, the axis title comes from Title, so it follows the
            // title set in the constructor.
            _segmentYAxis.Title.Text = Title;

            _lxSlopeLabel = new ValueLabel(_owner, _XAxis, _segmentYAxis);
            _lxSlopeLabel.SetValueLabelColor(LineColor);
            _lxSlopeLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(_lxSlopeLabel);

            _objectsConstructed = true;
        }

        /// <summary>
        /// The base attach supplies _owner before the x axis is read from it.
        /// </summary>
        internal override void AttachToChart(TradingChart owner)
        {
            base.AttachToChart(owner);
            _XAxis = _owner._xAxis;
            _ConstructObjects();
        }

        internal override void RemoveIndicator()
        {
            _view.PointLineSeries.Remove(_LRSlopeSeries);
            _LRSlopeSeries.Dispose();

            _lxSlopeLabel.Dispose();

            base.RemoveIndicator();
        }

        internal override string GetCursorTitle(SeriesBaseXY source)
        {
            return Title;
        }

        /// <summary>
        /// Same window length as the intercept indicator, and also part of the x shift applied in
        /// _UpdateLindearRegressionValues.
        /// </summary>
        internal override int GetBufferSize(SeriesBaseXY source = null)
        {
            return _period;
        }

        public override double[][] GetIndicatorValues()
        {
            return new double[][] {_LRSlopeSeries.GetYValues()};
        }

        /// <summary>
        /// If either array is null, the series stays cleared and the label gets double.MaxValue.
        /// </summary>
        internal void _UpdateLindearRegressionValues(double[] xValues, double[] yValues)
        {
            _LRSlopeSeries.Clear();
            if (xValues != null && yValues != null)
            {
                double[] xValuesMod = new double[yValues.Length];
                // Same bars as the intercept lines: period plus offset on, e.g. value 5, _period 10,
                // _offset 0 takes xValues[15]. xValues must hold that many more than yValues.
                for (int i = 0; i < yValues.Length; i++)
                    xValuesMod[i] = xValues[i + _period + _offset];

                // Series with mod data
                _LRSlopeSeries.AddPoints(xValuesMod, yValues, false);

                // The label shows the newest slope value, so yValues must hold at least one entry.
                _lxSlopeLabel.SetValueLabelPositionAndText(yValues[yValues.Length - 1]);
            }
            else
            {
                _lxSlopeLabel.SetValueLabelPositionAndText(double.MaxValue);
            }

            // Every indicator on the owner is notified so that dependents can recompute from the
            // new slope values.
            foreach (Indicator item in _owner.Indicators)
                item.OnSourceUpdated(this);

            FitSegmentYAxis();
        }

        internal override void ApplyValueLabelStyle(ValueLabelType _value)
        {
            _lxSlopeLabel.SetValueLabelType(_value);
        }

        #region ===================== LR Slope properties ======================

        /// <summary>
        /// Assigning before attaching only stores the colour. Once attached, the setter restyles
        /// the line, recolours the label and requests an appearance update.
        /// </summary>
        [Description("Gets or sets the color of the Linear Regression Slope line.")]
        public Color LineColor
        {
            get
            {
                return _lineColor;
            }
            set
            {
                _lineColor = value;
                if (_LRSlopeSeries != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_LRSlopeSeries, LineWidth, value);
                        _lxSlopeLabel.SetValueLabelColor(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary>
        /// Restyles the line with the new width and keeps the current LineColor.
        /// </summary>
        [Description("Gets or sets the width of the Linear Regression Slope line.")]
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
                if (_LRSlopeSeries != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        ChartRoutines.UpdateLineAndPointStyle(_LRSlopeSeries, value, LineColor);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }

        /// <summary>
        /// Sets clipping on the series and, on the label, whether values outside the y bounds are
        /// shown.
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
                if (_LRSlopeSeries != null)
                {
                    ApplyIfConstructed(() =>
                    {
                        _LRSlopeSeries.LimitYToStackSegment = value;
                        _lxSlopeLabel.SetVisibilityOfYOutofBoundsValue(value);
                        Update(IndicatorUpdateFlags.Appearance);
                    });
                }
            }
        }
        #endregion
    }
}

/*
 * Shared base for moving-average indicators. A subclass supplies CalculateMovingAverage, and this
 * class owns the line series drawn on an existing Y axis, its cursor label, and the properties
 * that restyle them. The constructor picks a default color by concrete subclass and creates the
 * series at once when a chart is given. Otherwise AttachToChart takes the owner's X axis and an
 * owner-chosen Y axis and creates the series then. SetValues plots computed values at their bar
 * times and notifies indicators that use this one as a source; a right click on the line offers to
 * delete it.
 */
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Trader.Routines;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting;
using System.Collections.Generic;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
    /// <summary>
    /// Base class for all moving average indicators.
    /// </summary>
    public abstract class MovingAverage : Indicator
    {
        #region Variables
        /// <summary>
        /// Created in CreateSeries; setters check it for null to tell whether the chart objects
        /// exist yet.
        /// </summary>
        internal PointLineSeries _series = null;
        internal ValueLabel _cursorLabel = null;
        /// <summary>
        /// Number of leading bars with no average; SetValues shifts points by this value plus
        /// _offset.
        /// </summary>
        internal int _bufferSize;

        private const double DefaultLineWidth = 2;
        private const int DefaultPeriodCount = 10;

        protected AxisX _xAxis;
        protected AxisY _yAxis;

        /// <summary>
        /// Each subclass returns its average for the given values and period; the result may be
        /// shorter than the input.
        /// </summary>
        internal abstract double[] CalculateMovingAverage(double[] values, int periodCount);

        internal Color _color = Definitions.AppearanceSettings.MovingAverageBlue;
        internal double _lineWidth = DefaultLineWidth;
        internal int _periodCount = DefaultPeriodCount;
        internal bool _tracking = true;
        internal bool _limitYToSegment = true;
        #endregion
        #region Ctors.
        internal MovingAverage(TradingChart ownerChart, ViewXY ownerView,
            AxisX xAxis, AxisY yAxis) : base(ownerChart, ownerView)
        {
            _xAxis = xAxis;
            _yAxis = yAxis;

            // The default color depends on the concrete type, and any unlisted type gets
            // OverlayPale. Because _series is still null here, the Color setter only stores the
            // value.
            if (this is ExponentialMovingAverage)
                Color = Definitions.AppearanceSettings.MovingAveragePink;
            else if (this is SimpleMovingAverage)
                Color = Definitions.AppearanceSettings.MovingAverageYellow;
            else if (this is VIDYA || this is WeightedMovingAverage)
                Color = Definitions.AppearanceSettings.MovingAverageCyan;
            else if (this is TriangularMovingAverage || this is TimeSeriesMovingAverage ||
                this is WellesWilderSmoothingAverage)
                Color = Definitions.AppearanceSettings.MovingAverageBlue;
            else
                Color = Definitions.AppearanceSettings.OverlayPale;

            // Without a chart, the series waits until AttachToChart.
            if (ownerChart != null)
                CreateSeries();
        }

        #endregion
        private void CreateSeries()
        {
            // With no view there is nothing to draw on, so the series stays null and the setters
            // skip chart updates.
            if (_view == null)
                return;

            _series = new PointLineSeries(_view, _xAxis, _yAxis);
            _series.Tag = this;
            _series.PointsVisible = false;
            _series.AllowUserInteraction = true;

            _series.Highlight = Highlight.None;
            // Takes TrackIndicator and LimitYToStackSegment as already set, so values given before
            // creation are kept.
            _series.CursorTrackEnabled = TrackIndicator;
            _series.LimitYToStackSegment = LimitYToStackSegment;
            // Hooks up right-click deletion; see Series_MouseDown.
            _series.MouseDown += Series_MouseDown;
            _view.PointLineSeries.Add(_series);

            ChartRoutines.UpdateLineAndPointStyle(
                _series, LineWidth, Color);

            _series.Title.Text = Title;
        }

        private void Series_MouseDown(object sender, MouseEventArgs e)
        {
            // Only the right button acts, and only a Yes answer removes the indicator.
            if (e.Button == MouseButtons.Right)
            {
                var result = MessageBox.Show(
                    "Delete \"" + this.Title + "\"?", this.Title,
                     MessageBoxButtons.YesNo);
                if (result == DialogResult.Yes)
                    RemoveIndicator();
            }
        }
        internal override void AttachToChart(TradingChart owner)
        {
            base.AttachToChart(owner);

            _xAxis = _owner._xAxis;
            // The owner decides which Y axis this average is drawn against.
            _yAxis = _owner.GetIndicatorOwner(this);
            CreateSeries();
        }

        internal override void RemoveIndicator()
        {
            // BeginUpdate/EndUpdate wrap the whole teardown, including the base class's handling
            // of dependents and the owner's removal.
            _owner.BeginUpdate();
            _view.PointLineSeries.Remove(_series);
            _series.Dispose();

            _cursorLabel.Dispose();
            base.RemoveIndicator();
            _owner.EndUpdate();
        }

        internal override int GetYAxisIndex()
        {
            // Returns the position of this average's Y axis in the view; FindIndex gives -1 when
            // no axis matches.
            return _view.YAxes.FindIndex(
                delegate (AxisY axis)
                {
                    return axis == _yAxis;
                });
        }

        internal override string GetCursorTitle(ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY series)
        {
            // A title of "SMA" with period 20 gives "SMA(20)".
            return string.Format("{0}({1})", Title, PeriodCount);
        }
        internal void SetValues(double[] indicatorTimes, double[] indicatorValues)
        {
            _series.Clear();

            if (indicatorTimes != null && indicatorValues != null)
            {
                double[] times = new double[indicatorValues.Length];

                // Each value takes the X of its bar: buffer plus inherited offset bars in. With
                // period 10 and buffer 9, value 0 plots at bar 9.
                for (int i = 0; i < indicatorValues.Length; i++)
                    times[i] = indicatorTimes[i + this._bufferSize + _offset];

                _series.AddPoints(times, indicatorValues, false);
                _cursorLabel.SetValueLabelPositionAndText(indicatorValues[indicatorValues.Length - 1]);
            }
            else
                _cursorLabel.SetValueLabelPositionAndText(double.MaxValue);

            // Dependents recompute, or are queued during a removal, once this series holds its new
            // points.
            foreach (var ind in _owner.Indicators)
                ind.OnSourceUpdated(this);
        }

        internal override int GetBufferSize(ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY series = null)
        {
            return _bufferSize;
        }
        internal override void ApplyValueLabelStyle(ValueLabelType labelStyle)
        {
            _cursorLabel.SetValueLabelType(labelStyle);
        }

        #region Properties

        /// <summary>
        /// The color of the Moving Average line
        /// </summary>
        [Description("The color of the Moving Average line")]
        public Color Color
        {
            get { return _color; }
            set
            {
                _color = value;

                if (_series == null)
                    return;

                // The style change runs only when _objectsConstructed is set, inside the owner's
                // BeginUpdate/EndUpdate.
                this.ApplyIfConstructed(delegate ()
                {
                    ChartRoutines.UpdateLineAndPointStyle(_series, LineWidth, value);
                    _cursorLabel.SetValueLabelColor(value);
                    this.Update(IndicatorUpdateFlags.Appearance);
                });
            }
        }

        /// <summary>
        /// Gets or sets the width of the Moving Average line.
        /// </summary>
        [Description("Gets or sets the width of the Moving Average line.")]
        [DefaultValue(DefaultLineWidth)]
        public double LineWidth
        {
            get { return _lineWidth; }
            set
            {
                _lineWidth = value;

                if (_series == null)
                    return;

                this.ApplyIfConstructed(delegate ()
                {
                    ChartRoutines.UpdateLineAndPointStyle(_series, value, Color);
                    this.Update(IndicatorUpdateFlags.Appearance);
                });
            }
        }
        /// <summary>
        /// The number of time periods in the Moving Average calculation, set to
        /// 10 periods by default.
        /// </summary>
        [Description("The number of time periods in the Moving Average calculation, set to 10 periods by default.")]
        [DefaultValue(10)]
        public int PeriodCount
        {
            get { return _periodCount; }
            set
            {
                // Clamps to at least 1, so 0 becomes 1, and requests a data recalculation once the
                // series exists.
                if (value < 1)
                    value = 1;

                _periodCount = value;

                if (_series != null)
                    Update(IndicatorUpdateFlags.Data);
            }
        }

        /// <summary>
        /// Allow Data Cursor to track this indicator.
        /// </summary>
        [Description("Allow Data Cursor to track this indicator.")]
        [DefaultValue(true)]
        public bool TrackIndicator
        {
            get { return _tracking; }
            set
            {
                _tracking = value;
                // Applied straight to the series, without an appearance update.
                if (_series != null)
                    _series.CursorTrackEnabled = value;
            }
        }
        /// <summary>
        /// Indicator is clipped outside the segment it belongs to.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return _limitYToSegment; }
            set
            {
                _limitYToSegment = value;

                if (_series == null)
                    return;

                this.ApplyIfConstructed(delegate ()
                {
                    _series.LimitYToStackSegment = value;
                    _cursorLabel.SetVisibilityOfYOutofBoundsValue(value);

                    // A Bollinger Band also owns a band series and high and low labels, which take
                    // the same clipping setting.
                    if (this is BollingerBand)
                    {
                        (this as BollingerBand).m_highLowSeries.LimitYToStackSegment = value;
                        (this as BollingerBand).m_high.SetVisibilityOfYOutofBoundsValue(value);
                        (this as BollingerBand).m_low.SetVisibilityOfYOutofBoundsValue(value);
                    }
                });
            }
        }
        #endregion
    }
}

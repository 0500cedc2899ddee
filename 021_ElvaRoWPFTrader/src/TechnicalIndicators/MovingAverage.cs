using System.ComponentModel;
using System.Windows.Media;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// Base class for the moving averages drawn over the price data. Each subclass computes its
    /// average in Calculate and adds its own value label; the base holds the line series, the axes
    /// and the shared settings.
    /// </summary>
    public abstract class MovingAverage : Indicator
    {
        #region fields

        internal PointLineSeries _lineSeries;
        internal ValueLabelLine valueLine;
        internal int firstIndicatorPointIndex;

        protected AxisX _xAxis;
        protected AxisY _yAxis;

        private const double DefaultLineWidth = 2;
        private const int DefaultPeriodCount = 10;

        private Color _color = Definitions.AppearanceSettings.MovingAverageBlue;
        private double _lineWidth = DefaultLineWidth;
        private int _periodCount = DefaultPeriodCount;
        private bool _limitYToSegment = true;

        #endregion

        #region constructors

        internal MovingAverage(TradingChart ownerChart, ViewXY ownerView, AxisX xAxis, AxisY yAxis)
            : base(ownerChart, ownerView)
        {
            _xAxis = xAxis;
            _yAxis = yAxis;
        }

        #endregion

        /// <summary>
        /// Each subclass supplies the averaging itself and sets firstIndicatorPointIndex.
        /// </summary>
        internal abstract double[] Calculate(double[] values, int periodCount);

        #region internal methods

        internal override void CompleteWithChart(TradingChart chart)
        {
            base.CompleteWithChart(chart);

            // Drawn on the price axes; a segment-indicator source moves it by AssignYAxisIndex.
            _xAxis = OwnerChart.xAxisMain;
            _yAxis = OwnerChart.yAxisMain;

            _lineSeries = new PointLineSeries(OwnerView, _xAxis, _yAxis);
            _lineSeries.Tag = this;
            _lineSeries.PointsVisible = false;
            _lineSeries.Highlight = Highlight.None;
            _lineSeries.LimitYToStackSegment = LimitYToStackSegment;
            _lineSeries.Title.Text = Title;
            OwnerView.PointLineSeries.Add(_lineSeries);

            ChartRoutines.UpdateLineAndPointStyle(_lineSeries, LineWidth, Color);
        }

        /// <summary>
        /// Plots the averages at the bars past the warm-up length and the source's offset, moves the
        /// value label to the last value and tells the dependent indicators. Null clears the line.
        /// </summary>
        internal void SetMovingAverageData(double[] xValues, double[] values)
        {
            _lineSeries.Clear();

            if (xValues != null && values != null)
            {
                double[] times = new double[values.Length];
                for (int i = 0; i < values.Length; i++)
                {
                    times[i] = xValues[i + firstIndicatorPointIndex + indicatorOffset];
                }

                _lineSeries.AddPoints(times, values, false);
                valueLine.SetValue(values[values.Length - 1]);
            }
            else
            {
                valueLine.SetValue(double.MaxValue);
            }

            foreach (Indicator indicator in OwnerChart.Indicators)
            {
                indicator.SignalDataChange(this);
            }
        }

        internal override void OnRemove()
        {
            OwnerView.PointLineSeries.Remove(_lineSeries);
            _lineSeries.Dispose();
            if (valueLine != null)
            {
                valueLine.Close();
            }
            base.OnRemove();
        }

        internal override int GetFirstPointIndex(SeriesBaseXY series = null)
        {
            return firstIndicatorPointIndex;
        }

        internal override string GetSeriesTitle(SeriesBaseXY series)
        {
            return string.Format("{0}({1})", Title, PeriodCount);
        }

        internal override void SetValueLabelStyle(ValueLabelType newStyle)
        {
            if (valueLine != null)
            {
                valueLine.ConfigValueLabelType(newStyle);
            }
        }

        #endregion

        #region properties

        /// <summary>
        /// The color of the Moving Average line.
        /// </summary>
        [Description("The color of the Moving Average line")]
        public Color Color
        {
            get { return _color; }
            set
            {
                _color = value;
                Begin_InternalChange(delegate
                {
                    ChartRoutines.UpdateLineAndPointStyle(_lineSeries, LineWidth, value);
                    valueLine.SetValueLabelStyle(value);
                    Update(IndicatorUpdateFlags.Appearance);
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
                Begin_InternalChange(delegate
                {
                    ChartRoutines.UpdateLineAndPointStyle(_lineSeries, value, Color);
                    Update(IndicatorUpdateFlags.Appearance);
                });
            }
        }

        /// <summary>
        /// The number of time periods in the Moving Average calculation, set to 10 periods by default.
        /// </summary>
        [Description("The number of time periods in the Moving Average calculation, set to 10 periods by default.")]
        [DefaultValue(DefaultPeriodCount)]
        public int PeriodCount
        {
            get { return _periodCount; }
            set
            {
                // Values below 1 are clamped to 1.
                _periodCount = value < 1 ? 1 : value;
                if (_lineSeries != null)
                {
                    Update(IndicatorUpdateFlags.Data);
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
            get { return _limitYToSegment; }
            set
            {
                _limitYToSegment = value;
                Begin_InternalChange(delegate
                {
                    _lineSeries.LimitYToStackSegment = value;
                    valueLine.SetHidden(value);
                });
            }
        }

        #endregion
    }
}

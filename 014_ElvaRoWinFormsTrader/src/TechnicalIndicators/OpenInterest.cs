/*
 * Plots open interest as a single line in the indicator's own stack segment, with a value label
 * that shows the latest value. The constructor only stores the title and color. AttachToChart
 * builds the series, axis settings and label through InitializeOpenInterest. Before that, the
 * property setters only record their fields, because the series is still null. UpdateOiLine
 * replaces the plotted points, moves the label, tells every indicator of the owner that this
 * source changed, and refits the y axis. RemoveIndicator unhooks the axis handler and disposes
 * what initialization created.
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
    /// Indicator that generates line series plotting Open Interest values. Open Interest values need to be
    /// present in OHLC data.
    /// </summary>
    public class OpenInterest : SegmentIndicator
    {
        #region GlobalData

        /// <summary>
        /// Copied from the owner's x axis in AttachToChart; null until then.
        /// </summary>
        private AxisX m_axisX;

        /// <summary>
        /// Stays null until InitializeOpenInterest runs, and the setters test it so that nothing is
        /// pushed to the chart before attachment.
        /// </summary>
        private PointLineSeries m_plsOpenInterest;
        internal ValueLabel m_lineAnnotation;
        internal System.Drawing.Color m_color = Definitions.AppearanceSettings.IndicatorPale;
        /// <summary>
        /// Gets or sets the width of the Open Interest line.
        /// </summary>
        [Description("Gets or sets the width of the Open Interest line.")]
        [DefaultValue(DefaultLineWidth)]
        public double LineWidth { get { return m_lineWidth; } set { m_lineWidth = value; if (m_plsOpenInterest != null) ApplyIfConstructed(() => { ChartRoutines.UpdateLineAndPointStyle(m_plsOpenInterest, m_lineWidth, m_color); Update(IndicatorUpdateFlags.Appearance); }); } }
        internal double m_lineWidth = DefaultLineWidth;

        /// <summary>
        /// Gets or sets the color of the Open Interest line.
        /// </summary>
        [Description("Gets or sets the color of the Open Interest line.")]
        public System.Drawing.Color Color { get { return m_color; } set { m_color = value; if (m_plsOpenInterest != null) ApplyIfConstructed(() => { ChartRoutines.UpdateLineAndPointStyle(m_plsOpenInterest, m_lineWidth, m_color); m_lineAnnotation.SetValueLabelColor(m_color); Update(IndicatorUpdateFlags.Appearance); }); } }

        /// <summary>
        /// Indicator is clipped outside the segment it belongs to.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment { get { return m_limitYToStackSegment; } set { m_limitYToStackSegment = value; if (m_plsOpenInterest != null) ApplyIfConstructed(() => { m_plsOpenInterest.LimitYToStackSegment = m_limitYToStackSegment; m_lineAnnotation.SetVisibilityOfYOutofBoundsValue(m_limitYToStackSegment); Update(IndicatorUpdateFlags.Appearance); }); } }
        internal bool m_limitYToStackSegment = true;

        /// <summary>
        /// Used both for the field's initial value and for the DefaultValue attribute, so the two
        /// cannot drift apart.
        /// </summary>
        private const double DefaultLineWidth = 2.0;
        #endregion

        /// <summary>
        /// Allocates new instance of OpenInterest.
        /// </summary>
        public OpenInterest() : base(null, null)
        {
            // These setters run while the series is still null, so they only store the fields.
            Title = Localization.Strings.OpenInterest;
            Color = Definitions.AppearanceSettings.IndicatorPale;
        }


        /// <summary>
        /// Called once from AttachToChart, after the x axis has been taken from the owner. The
        /// series is added to the view before the axis is configured, and the value label is
        /// created last.
        /// </summary>
        private void InitializeOpenInterest()
        {
            //Construct line series
            m_plsOpenInterest = new PointLineSeries(_view, m_axisX, _segmentYAxis);
            // The tag lets code that holds only the series find this indicator.
            m_plsOpenInterest.Tag = this;
            m_plsOpenInterest.Title.Text = Title;
            m_plsOpenInterest.Highlight = Highlight.None;
            m_plsOpenInterest.AllowUserInteraction = false;
            m_plsOpenInterest.LineStyle.Color = Color;
            m_plsOpenInterest.LineStyle.Width = (float)this.LineWidth;
            m_plsOpenInterest.LimitYToStackSegment = LimitYToStackSegment;
            _view.PointLineSeries.Add(m_plsOpenInterest);

            //Configure open interest axis
            _segmentYAxis.Title.Text = Title;
            // Automatic label formatting is switched off because the RangeChanged handler chooses
            // the number format. The range of 0 to 1000 stands until the first fit in
            // UpdateOiLine.
            _segmentYAxis.AutoFormatLabels = false;
            _segmentYAxis.SetRange(0.0, 1000.0);
            //This ensures that y-axis labels always show suitable amount of decimals
            _segmentYAxis.RangeChanged += new AxisBase.RangeChangedEventHandler(m_axisYRange_RangeChanged);
            //Set atleast basic line style for openinterest line
            ChartRoutines.UpdateLineAndPointStyle(m_plsOpenInterest, LineWidth, Color);

            m_lineAnnotation = new ValueLabel(_owner, m_axisX, _segmentYAxis);
            m_lineAnnotation.SetValueLabelColor(Color);
            m_lineAnnotation.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(m_lineAnnotation);

            // Set only after every object the setters touch exists.
            _objectsConstructed = true;
        }
        internal override void RemoveIndicator()
        {
            // A new delegate for the same instance method compares equal to the subscribed one, so
            // this removes the subscription made during initialization.
            _segmentYAxis.RangeChanged -= new AxisBase.RangeChangedEventHandler(m_axisYRange_RangeChanged);

            _view.PointLineSeries.Remove(m_plsOpenInterest);
            m_plsOpenInterest.Dispose();
            m_lineAnnotation.Dispose();
            base.RemoveIndicator();
        }

        internal override void AttachToChart(TradingChart chart)
        {
            // The base call runs before _owner is read on the next line.
            base.AttachToChart(chart);
            m_axisX = _owner._xAxis;
            InitializeOpenInterest();
        }
        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            return Title;
        }

        /// <summary>
        /// Gets data used to construct current open interest line, in a form of one-dimensional double[] array.
        /// </summary>
        /// <returns>One-dimensional double array.</returns>
        public override double[][] GetIndicatorValues()
        {
            // Only one row is returned: the y values currently in the series.
            double[][] result = new double[1][]; 
            result[0] = m_plsOpenInterest.GetYValues();
            return result;
        }
        /// <summary>
        /// When the suffix format chosen for the new range differs from the axis's current format,
        /// this rendering pass is cancelled and the new format is stored.
        /// </summary>
        void m_axisYRange_RangeChanged(object sender, RangeChangedEventArgs e)
        {
            var itemFormat = ChartRoutines.GetABCSuffix(e.Axis);
            if (e.Axis.GetLabelsFormat() != itemFormat)
            {
                e.CancelRendering = true;
                e.Axis.LabelsNumberFormat = itemFormat;
            }
        }

        private string axisY_FormatValueLabel(object sender, FormatValueLabelEventArgs e)
        {
            return ChartRoutines.ToKMB(e.Value);
        }

        /// <summary>
        /// yValues must hold at least one value, because its last element positions the label. The
        /// lineWidth argument is written straight to the series and does not change m_lineWidth.
        /// </summary>
        internal void UpdateOiLine(double[] xValues, double[] yValues, float lineWidth)
        {
            m_plsOpenInterest.Clear();
            m_plsOpenInterest.AddPoints(xValues, yValues, false);
            m_plsOpenInterest.LineStyle.Width = lineWidth;
            m_lineAnnotation.SetValueLabelPositionAndText(yValues[yValues.Length - 1]);
            foreach (var item in _owner.Indicators)
            {
                // Each indicator of the owner is notified, so indicators chained onto this one can
                // recalculate.
                item.OnSourceUpdated(this);
            }
            bool dummy;
            // The out flag from Fit is not used.
            _segmentYAxis.Fit(0, out dummy, false, false);
        }

        internal override void ApplyValueLabelStyle(ValueLabelType valueLabelType)
        {
            m_lineAnnotation.SetValueLabelType(valueLabelType);
        }
    }
}

/*
 * Computes a Relative Strength Index from a chosen source and plots it in its own segment on a
 * fixed 0 to 100 axis. A three-step value-range palette colors the line: LowColor up to
 * LowThreshold, Color up to HighThreshold, and HighColor up to 100. The constructor only stores
 * settings. AttachToChart creates the series, two invisible constant lines at 0 and 100, custom
 * axis ticks and a value label. RecalculateValues produces the RSI values and records how many
 * leading bars have none, and UpdateSeriesData uses that count to align the values with x
 * positions. The property setters either request a data update or reapply the palette and ticks
 * through UpdateAppearance.
 */
using System;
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
    /// Indicator that generates line series plotting Relative Strength Index values.
    /// </summary>
    public class RelativeStrengthIndex : SegmentIndicator
    {
        #region GlobalData

        /// <summary>
        /// The number of leading input bars that have no RSI value, computed as input length minus
        /// output length. For example, 100 inputs giving 86 values yields 14. GetBufferSize reports
        /// this number, and UpdateSeriesData shifts x positions by it.
        /// </summary>
        internal int m_iStartPointOffset;

        private AxisX m_axisX;

        internal PointLineSeries m_plsRelativeStrengthIndex;
        /// <summary>
        /// The high and low threshold lines actually sit at 100 and 0 and are drawn transparent.
        /// They are included in auto fit, while the RSI series is not.
        /// </summary>
        private ConstantLine m_constantLineHighThreshold;
        private ConstantLine m_constantLineLowThreshold;
        internal ValueLabel m_lineAnnotation;
        /// <summary>
        /// The number of time periods in the RSI calculation, set to 14 periods by default.
        /// </summary>
        [Description("The number of time periods in the RSI calculation, set to 14 periods by default.")]
        [DefaultValue(DefaultPeriodCount)]
        public int PeriodCount { get { return m_periodCount; } set { if (value < 1) { value = 1; } m_periodCount = value; if (m_plsRelativeStrengthIndex != null) Update(IndicatorUpdateFlags.Data); } }
        internal int m_periodCount = DefaultPeriodCount;

        /// <summary>
        /// High threshold level, 70 percent by default
        /// </summary>
        [Description("High threshold level, 70 percent by default")]
        [DefaultValue(DefaultHighThreshold)]
        public double HighThreshold { get { return m_highThreshold; } set { if (value < 0) value = 0; if (value > 100) value = 100; m_highThreshold = value; if (m_plsRelativeStrengthIndex != null) ApplyIfConstructed(() => { UpdateAppearance(); Update(IndicatorUpdateFlags.Appearance); }); } }
        internal double m_highThreshold = DefaultHighThreshold;

        /// <summary>
        /// Low threshold level, 30 percent by default
        /// </summary>
        [Description("Low threshold level, 30 percent by default")]
        [DefaultValue(DefaultLowThreshold)]
        public double LowThreshold { get { return m_lowThreshold; } set { if (value < 0) value = 0; if (value > 100) value = 100; m_lowThreshold = value; if (m_plsRelativeStrengthIndex != null) ApplyIfConstructed(() => { UpdateAppearance(); Update(IndicatorUpdateFlags.Appearance); }); } }
        internal double m_lowThreshold = DefaultLowThreshold;

        /// <summary>
        /// The initial high color for new instances; the constructor then replaces it with the
        /// appearance-settings color.
        /// </summary>
        private static Color sm_defaultHighColor = Color.Red;
        /// <summary>
        /// Gets or sets the width of the RSI line.
        /// </summary>
        [Description("Gets or sets the width of the RSI line.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth { get { return m_lineWidth; } set { m_lineWidth = value; if (m_plsRelativeStrengthIndex != null) ApplyIfConstructed(() => { ChartRoutines.UpdateLineAndPointStyle(m_plsRelativeStrengthIndex, m_lineWidth, Color); Update(IndicatorUpdateFlags.Appearance); }); } }
        internal double m_lineWidth = 2.0;

        /// <summary>
        /// Indicator color between the threshold levels
        /// </summary>
        [Description("Indicator color between the threshold levels")]
        public System.Drawing.Color Color { get { return m_color; } set { m_color = value; if (m_plsRelativeStrengthIndex != null) ApplyIfConstructed(() => { ChartRoutines.UpdateLineAndPointStyle(m_plsRelativeStrengthIndex, m_lineWidth, m_color); UpdateAppearance(); m_lineAnnotation.SetValueLabelColor(m_color); Update(IndicatorUpdateFlags.Appearance); }); } }
        internal System.Drawing.Color m_color = Definitions.AppearanceSettings.IndicatorPale;

        private static Color sm_defaultLowColor = Color.Lime;
        /// <summary>
        /// Get or set the color of the indicator above HighThreshold level.
        /// </summary>
        [Description("Get or set the color of the indicator above HighThreshold level.")]
        public System.Drawing.Color HighColor { get { return m_highColor; } set { m_highColor = value; if (m_plsRelativeStrengthIndex != null) ApplyIfConstructed(() => { UpdateAppearance(); Update(IndicatorUpdateFlags.Appearance); }); } }
        internal Color m_highColor = sm_defaultHighColor;

        /// <summary>
        /// Get or set the color of the indicator below LowThreshold level.
        /// </summary>
        [Description("Get or set the color of the indicator below LowThreshold level.")]
        public System.Drawing.Color LowColor { get { return m_lowColor; } set { m_lowColor = value; if (m_plsRelativeStrengthIndex != null) ApplyIfConstructed(() => { UpdateAppearance(); Update(IndicatorUpdateFlags.Appearance); }); } }
        internal Color m_lowColor = sm_defaultLowColor;

        /// <summary>
        /// Indicator is clipped outside the segment it belongs to.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment { get { return m_limitYToStackSegment; } set { m_limitYToStackSegment = value; if (m_plsRelativeStrengthIndex != null) ApplyIfConstructed(() => { m_plsRelativeStrengthIndex.LimitYToStackSegment = m_constantLineHighThreshold.LimitYToStackSegment = m_constantLineLowThreshold.LimitYToStackSegment = value; m_lineAnnotation.SetVisibilityOfYOutofBoundsValue(m_limitYToStackSegment); Update(IndicatorUpdateFlags.Appearance); }); } }
        internal bool m_limitYToStackSegment = true;
        #endregion

        private const int DefaultPeriodCount = 14;
        private const double DefaultHighThreshold = 70.0;
        private const double DefaultLowThreshold = 30.0;
        private const string AxisTitle = "RSI (%)";
        /// <summary>
        /// Allocates new instance of RelativeStrengthIndex.
        /// </summary>
        public RelativeStrengthIndex() : base(null, null)
        {
            // At this point the series is null, so each setter only records its field.
            Title = Localization.Strings.RelativeStrengthIndex;
            Color = Definitions.AppearanceSettings.IndicatorPale;
            HighColor = Definitions.AppearanceSettings.RsiHighColor;
            LowColor = Definitions.AppearanceSettings.RsiLowColor;
        }

        private void InitializeRelativeStrengthIndex()
        {
            // Without a segment axis nothing is built, _objectsConstructed stays unset, and the
            // series stays null, so the setters keep storing fields only.
            if (_segmentYAxis == null) return;
            m_plsRelativeStrengthIndex = new PointLineSeries(_view, m_axisX, _segmentYAxis);
            m_plsRelativeStrengthIndex.Tag = this;
            m_plsRelativeStrengthIndex.Title.Text = Title;
            m_plsRelativeStrengthIndex.Highlight = Highlight.None;
            // Left out of auto fit so that the y span comes from the constant lines at 0 and 100.
            m_plsRelativeStrengthIndex.IncludeInAutoFit = false;
            m_plsRelativeStrengthIndex.UsePalette = true;
            m_plsRelativeStrengthIndex.AllowUserInteraction = false;
            m_plsRelativeStrengthIndex.LineStyle.Width = (float)LineWidth;
            // The series must already be assigned here, because the palette is created for it.
            m_plsRelativeStrengthIndex.ValueRangePalette = GenerateValueRangePalette();
            //Set the polyline to be discontinued where the method returns NaN
            m_plsRelativeStrengthIndex.DataBreaking.Value = double.NaN;
            m_plsRelativeStrengthIndex.DataBreaking.Enabled = true;
            // The axis also uses this series' palette.
            _segmentYAxis.PaletteSeries = m_plsRelativeStrengthIndex;
            _segmentYAxis.UsePalette = true;

            //High threshold level
            m_constantLineHighThreshold = new ConstantLine(_view, m_axisX, _segmentYAxis);
            m_constantLineHighThreshold.Tag = this;
            // Fixed at 100 rather than HighThreshold. The threshold levels appear only as palette
            // step bounds and custom ticks.
            m_constantLineHighThreshold.Value = 100;
            _view.ConstantLines.Add(m_constantLineHighThreshold);

            //Low threshold level
            m_constantLineLowThreshold = new ConstantLine(_view, m_axisX, _segmentYAxis);
            m_constantLineLowThreshold.Tag = this;
            m_constantLineLowThreshold.Value = 0;
            _view.ConstantLines.Add(m_constantLineLowThreshold);

            //Set standard appearance for constantlines
            foreach (var item in _view.ConstantLines)
            {
                // Only the lines tagged with this indicator are styled, so constant lines
                // belonging to other indicators are left alone.
                if (item.Tag == this)
                {
                    item.IncludeInAutoFit = true;
                    item.AllowUserInteraction = false;
                    item.LineStyle.Width = 1.0;
                    item.LineStyle.Color = Color.Transparent;
                }
            }


            m_plsRelativeStrengthIndex.LimitYToStackSegment = m_constantLineHighThreshold.LimitYToStackSegment = m_constantLineLowThreshold.LimitYToStackSegment = LimitYToStackSegment;

            // UpdateAppearance relies on the palette having three steps, which
            // GenerateValueRangePalette guarantees.
            UpdateAppearance();

            // Turned on so that the labels built in UpdateAppearance show on the axis.
            _segmentYAxis.CustomTicksEnabled = true;

            _segmentYAxis.SetRange(0.0, 100.0);
            _segmentYAxis.Title.Text = Title;

            _view.PointLineSeries.Add(m_plsRelativeStrengthIndex);

            //Set atleast basic line style for RSI line
            ChartRoutines.UpdateLineAndPointStyle(m_plsRelativeStrengthIndex, LineWidth, Color);
            // Runs again after the style call, so the palette step colors and bounds are the last
            // values applied.
            UpdateAppearance();

            m_lineAnnotation = new ValueLabel(_owner, m_axisX, _segmentYAxis);
            m_lineAnnotation.SetValueLabelColor(Color);
            m_lineAnnotation.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
            _owner._indicatorPanes.Add(m_lineAnnotation);

            // Set only after every object that the setters and UpdateAppearance touch exists.
            _objectsConstructed = true;
        }
        internal override void AttachToChart(TradingChart chart)
        {
            base.AttachToChart(chart);
            m_axisX = _owner._xAxis;
            // Needs the base call and m_axisX first, because initialization builds on the view,
            // the owner and the x axis.
            InitializeRelativeStrengthIndex();
        }
        internal override void RemoveIndicator()
        {
            // The objects are taken out of the view's collections before they are disposed.
            _view.ConstantLines.Remove(m_constantLineHighThreshold);
            _view.ConstantLines.Remove(m_constantLineLowThreshold);
            _view.PointLineSeries.Remove(m_plsRelativeStrengthIndex);
            m_plsRelativeStrengthIndex.Dispose();
            m_constantLineHighThreshold.Dispose();
            m_constantLineLowThreshold.Dispose();
            m_lineAnnotation.Dispose();
            base.RemoveIndicator();
        }
        internal override string GetCursorTitle(SeriesBaseXY series)
        {
            return Title;
        }

        /// <summary>
        /// The palette's default steps are disposed and cleared, then three are added in ascending
        /// order. Each step's value is its upper bound. With thresholds 30 and 70, values up to 30
        /// use LowColor, values up to 70 use Color, and values up to 100 use HighColor.
        /// </summary>
        internal ValueRangePalette GenerateValueRangePalette()
        {
            ValueRangePalette vrp = new ValueRangePalette(m_plsRelativeStrengthIndex);
            ChartRoutines.DisposeAllAndClear(vrp.Steps);
            vrp.Steps.Add(new PaletteStep(vrp, LowColor, LowThreshold));
            vrp.Steps.Add(new PaletteStep(vrp, Color, HighThreshold));
            vrp.Steps.Add(new PaletteStep(vrp, HighColor, 100.0));
            vrp.MinValue = 0.0;
            vrp.Type = PaletteType.Uniform;
            return vrp;
        }


        /// <summary>
        /// The parameter named xValues is the input series for the RSI. It is replaced by a source
        /// indicator's row if one is set, otherwise by the chosen OHLC field. count is read before
        /// that replacement, so the start offset is measured against the length of the array passed
        /// in.
        /// </summary>
        internal double[] RecalculateValues(double[] xValues, int periodCount)
        {
            var count = xValues.Length;

            // Reset on each call; it is copied from the source indicator when one is in use.
            _offset = 0;
            if (_sourceIndicator != null)
            {
                var indicatorYValues = _sourceIndicator.GetIndicatorValues();
                // An index outside the source's rows falls back to row 0. For example, index 2
                // with a single row becomes 0.
                if (_sourceIndex < 0 || (_sourceIndex + 1) > indicatorYValues.Length)
                {
                    _sourceIndex = 0;
                }
                xValues = indicatorYValues[_sourceIndex];
                _offset = _sourceIndicator._offset;
            }
            else if (_sourceField.HasValue)
            {
                var ohlcData = _owner.GetCurrentData();
                // A field value not listed here keeps the passed array.
                switch (_sourceField.Value)
                {
                    case OhlcField.Open:
                        xValues = OhlcDataRoutines.GetOpenValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.High:
                        xValues = OhlcDataRoutines.GetHighValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.Low:
                        xValues = OhlcDataRoutines.GetLowValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.Close:
                        xValues = OhlcDataRoutines.GetCloseValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.Volume:
                        xValues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(ohlcData);
                        break;
                    case OhlcField.OpenInterest:
                        xValues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(ohlcData);
                        break;
                }
            }          

            // A null result sets the offset to 0, and the null is returned to the caller.
            var yVals = TechnicalAnalysisRoutines.CalculateRelativeStrengthIndex(xValues, periodCount);
            if(yVals != null)
                m_iStartPointOffset = count - yVals.Length;
            else
                m_iStartPointOffset = 0;
            return yVals;
        }

        /// <summary>
        /// The number of leading bars without a plotted value.
        /// </summary>
        internal override int GetBufferSize(SeriesBaseXY series = null)
        {
            return m_iStartPointOffset;
        }

        internal Color GetColorBasedOnValue(double value)
        {
            Color result;
            // The color comes from the palette that is currently on the series, so it follows the
            // current thresholds and colors.
            m_plsRelativeStrengthIndex.ValueRangePalette.GetColorByValue(value, out result);
            return result;
        }

        /// <summary>
        /// Gets data used to construct current indicator line, in a form of one-dimensional double[] array.
        /// </summary>
        /// <returns>One-dimensional double array.</returns>
        public override double[][] GetIndicatorValues()
        {
            double[][] result = new double[1][];
            result[0] = m_plsRelativeStrengthIndex.GetYValues();
            return result;
        }
        /// <summary>
        /// Steps are rewritten by index: 0 takes LowColor with LowThreshold as its bound, 1 takes
        /// Color with HighThreshold, and 2 takes HighColor with its bound left at 100. The custom
        /// ticks are then disposed and rebuilt, four in total. The "0" format rounds the threshold
        /// labels, so 72.4 shows as 72.
        /// </summary>
        internal void UpdateAppearance()
        {
            m_plsRelativeStrengthIndex.ValueRangePalette.Steps[0].Color = LowColor;
            m_plsRelativeStrengthIndex.ValueRangePalette.Steps[0].MaxValue = LowThreshold;
            m_plsRelativeStrengthIndex.ValueRangePalette.Steps[1].Color = Color;
            m_plsRelativeStrengthIndex.ValueRangePalette.Steps[2].Color = HighColor;
            m_plsRelativeStrengthIndex.ValueRangePalette.Steps[1].MaxValue = HighThreshold;
            ChartRoutines.DisposeAllAndClear(_segmentYAxis.CustomTicks);
            _segmentYAxis.CustomTicks.Add(new CustomAxisTick(_segmentYAxis, 0, Localization.Strings.Oversold, 8, true, _segmentYAxis.MajorDivTickStyle.Color, CustomTickStyle.Text));
            // The threshold labels show their numbers; the words stand at 0 and 100.
            _segmentYAxis.CustomTicks.Add(new CustomAxisTick(_segmentYAxis, LowThreshold, LowThreshold.ToString("0"), 8, true, LowColor, CustomTickStyle.Text));
            _segmentYAxis.CustomTicks.Add(new CustomAxisTick(_segmentYAxis, HighThreshold, HighThreshold.ToString("0"), 8, true, HighColor, CustomTickStyle.Text));
            _segmentYAxis.CustomTicks.Add(new CustomAxisTick(_segmentYAxis, 100, Localization.Strings.Overbought, 8, true, _segmentYAxis.MajorDivTickStyle.Color, CustomTickStyle.Text));
            _segmentYAxis.InvalidateCustomTicks();
        }

        /// <summary>
        /// The series is always cleared first. If either array is null, the series stays empty and
        /// the label is given double.MaxValue instead of a value.
        /// </summary>
        internal void UpdateSeriesData(double[] xValues, double[] yValues)
        {
            m_plsRelativeStrengthIndex.Clear();
            if (xValues != null && yValues != null)
            {           
                // Each X value is that of the bar the RSI warm-up offset plus the source
                // indicator's own offset further on. This keeps values aligned when one indicator is chained
                // onto another. xValues must hold that many more entries than yValues.
                double[] shifted = new double[yValues.Length];
                for (int i = 0; i < yValues.Length; i++)
                {
                    // With m_iStartPointOffset 14 and _offset 0, the first RSI value is placed at
                    // xValues[14].
                    shifted[i] = (xValues[i + m_iStartPointOffset + _offset]);
                }
                m_plsRelativeStrengthIndex.AddPoints(shifted, yValues, false);
                // yValues must not be empty, because its last element positions the label.
                m_lineAnnotation.SetValueLabelPositionAndText(yValues[yValues.Length - 1]);
            }                
            else
            {
                m_lineAnnotation.SetValueLabelPositionAndText(double.MaxValue);
            }
                
            foreach (var item in _owner.Indicators)
            {
                // Indicators chained onto this one are notified after the points are replaced.
                item.OnSourceUpdated(this);
            }
            // The axis is reset to 0..100 on every data update.
            _segmentYAxis.SetRange(0.0, 100.0);
        }

        internal override void ApplyValueLabelStyle(ValueLabelType valueLabelType)
        {
            m_lineAnnotation.SetValueLabelType(valueLabelType);
        }
    }
}

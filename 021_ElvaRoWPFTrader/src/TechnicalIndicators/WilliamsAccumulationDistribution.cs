/*
 * Computes a Williams Accumulation/Distribution line from chart data and draws it as a point-line
 * series in its own Y-axis segment, with a value label on the chart. The series, axis hookup and
 * label are created only when the indicator is attached to a chart (CompleteWithChart, then
 * InitSeries), and OnRemove undoes them. Until then the property callbacks do nothing.
 * CalculateValues picks the input array and records how many leading bars lack a result.
 * UpdatePointData then fills the series from that result, refreshes the label and signals every
 * chart indicator before resetting.
 */
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// Represents indicator of WilliamsAccumulationDistribution type.
    /// </summary>
    public class WilliamsAccumulationDistribution : SegmentIndicator
    {
        #region Fields

        /// <summary>
        /// Stays null until InitSeries runs, and each property callback tests it to tell whether
        /// the chart objects exist yet.
        /// </summary>
        internal PointLineSeries seriesOfLines;
        internal AxisX XAxis;
        internal ValueLabelLine valueLabel;
        /// <summary>
        /// Number of leading input bars that have no computed value: the first array's length minus
        /// the result's length, or 0 when there is no result. GetFirstPointIndex returns it.
        /// </summary>
        internal int paddingIndex;
        private const string ShortTitle = "WAD";

        #endregion

        #region Dependency properties

        /// <summary>
        /// Dependency property for LineColor property.
        /// </summary>
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register(
            "LineColor", typeof(Color), typeof(WilliamsAccumulationDistribution), new PropertyMetadata(Definitions.AppearanceSettings.IndicatorGreen,
            (d, e) => {
                // The colour goes to both the line and the value label, while a width change
                // (below) restyles only the line.
                var indicator = (WilliamsAccumulationDistribution)d;
                if (indicator.seriesOfLines == null) return;

                indicator.Begin_InternalChange(() => {
                    ChartRoutines.UpdateLineAndPointStyle(indicator.seriesOfLines, indicator.LineWidth, (Color)e.NewValue);
                    indicator.valueLabel.SetValueLabelStyle((Color)e.NewValue);

                    indicator.Update(IndicatorUpdateFlags.Appearance);
                });
            }));

        /// <summary>
        /// Dependency property for LineWidth property.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register(
            "LineWidth", typeof(double), typeof(WilliamsAccumulationDistribution), new PropertyMetadata(2.0,
            (d, e) => {
                var indicator = (WilliamsAccumulationDistribution)d;
                if (indicator.seriesOfLines == null) return;

                indicator.Begin_InternalChange(() => {
                    ChartRoutines.UpdateLineAndPointStyle(indicator.seriesOfLines, (double)e.NewValue, indicator.LineColor);

                    indicator.Update(IndicatorUpdateFlags.Appearance);
                });
            }));

        /// <summary>
        /// Dependency property for UseVolume property.
        /// </summary>
        public static readonly DependencyProperty UseVolumeProperty = DependencyProperty.Register(
            "UseVolume", typeof(bool), typeof(WilliamsAccumulationDistribution), new PropertyMetadata(true,
            (d, e) => {
                // The volume switch changes the computed numbers and not just the styling, so it
                // requests a Data update instead of an Appearance one.
                var indicator = (WilliamsAccumulationDistribution)d;
                if (indicator.seriesOfLines == null) return;

                indicator.Begin_InternalChange(() => {
                    indicator.Update(IndicatorUpdateFlags.Data);
                });
            }));

        /// <summary>
        /// Dependency property for LimitYToStackSegment property.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register(
            "LimitYToStackSegment", typeof(bool), typeof(WilliamsAccumulationDistribution), new PropertyMetadata(true,
            (d, e) => {
                var indicator = (WilliamsAccumulationDistribution)d;
                if (indicator.seriesOfLines == null) return;

                indicator.Begin_InternalChange(() => {
                    indicator.seriesOfLines.LimitYToStackSegment = (bool)e.NewValue;
                    // The value label is hidden exactly when clipping to the stack segment is on,
                    // and shown when it is off.
                    indicator.valueLabel.SetHidden((bool)e.NewValue);

                    indicator.Update(IndicatorUpdateFlags.Appearance);
                });
            }));

        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets the color of the Williams Accumulation Distribution line.
        /// </summary>
        [Description("Gets or sets the color of the Williams Accumulation Distribution line.")]
        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the width of the Williams Accumulation Distribution line.
        /// </summary>
        [Description("Gets or sets the width of the Williams Accumulation Distribution line.")]
        [DefaultValue(2.0)]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether Volume values should be taken into account during calculations.
        /// </summary>
        [Description("Gets or sets whether Volume values should be taken into account during calculations.")]
        [DefaultValue(true)]
        public bool UseVolume
        {
            get { return (bool)GetValue(UseVolumeProperty); }
            set { SetValue(UseVolumeProperty, value); }
        }

        /// <summary>
        /// Indicator is clipped outside the segment it belongs to.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }

        #endregion

        #region Construction

        /// <summary>
        /// Creates a WilliamsAccumulationDistribution instance.
        /// </summary>
        public WilliamsAccumulationDistribution() : base(null, null)
        {
            // No chart objects are made here; they wait for CompleteWithChart, so the property
            // callbacks return early until then.
            this.Title = nameof(WilliamsAccumulationDistribution);
            this.LineColor = Definitions.AppearanceSettings.IndicatorGreen;
        }
        
        #endregion

        #region Internal methods

        /// <summary>
        /// Needs XAxis, OwnerView, OwnerChart and yAxisSeg already set, which CompleteWithChart
        /// arranges by running the base step and assigning XAxis first.
        /// </summary>
        private void InitSeries()
        {
            seriesOfLines = new PointLineSeries(OwnerView, XAxis, yAxisSeg);
            seriesOfLines.LineStyle.Width = this.LineWidth;
            seriesOfLines.Title.Text = this.Title;
            seriesOfLines.Tag = this;
            OwnerView.PointLineSeries.Add(seriesOfLines);
            seriesOfLines.LimitYToStackSegment = LimitYToStackSegment;
            ChartRoutines.UpdateLineAndPointStyle(seriesOfLines, LineWidth, LineColor);
            
            // Starts the segment axis at 0 to 100. The RangeChanged handler then adjusts the label
            // number format whenever the range moves.
            yAxisSeg.SetRange(0, 100);
            yAxisSeg.Title.Text = this.Title;
            yAxisSeg.AutoFormatLabels = false;
            yAxisSeg.RangeChanged += YAxis_RangeChanged;

            valueLabel = new ValueLabelLine(OwnerChart, XAxis, yAxisSeg);
            valueLabel.SetValueLabelStyle(LineColor);
            valueLabel.SetHidden(LimitYToStackSegment);
            // The label is registered in the chart's volumeGridLines collection, and OnRemove
            // closes it again.
            OwnerChart.volumeGridLines.Add(valueLabel);
            // Set last, after the series, axis settings and label are all in place.
            IsInitialized = true;
        }

        #endregion

        #region Protected methods

        internal override void CompleteWithChart(TradingChart chart)
        {
            base.CompleteWithChart(chart);
            
            XAxis = OwnerChart.xAxisMain;

            InitSeries();
        }

        /// <summary>
        /// Reverses the registrations made in InitSeries before the base removal. It dereferences
        /// the series and label, so it relies on InitSeries having run.
        /// </summary>
        internal override void OnRemove()
        {
            yAxisSeg.RangeChanged -= YAxis_RangeChanged;
            OwnerView.PointLineSeries.Remove(seriesOfLines);
            seriesOfLines.Dispose();
            valueLabel.Close();
            
            base.OnRemove();
        }

        internal override string GetSeriesTitle(SeriesBaseXY trace)
        {
            return this.Title;
        }
        
        /// <summary>
        /// The trace argument is ignored because the indicator has a single series, and the first
        /// drawn point is always the padding count.
        /// </summary>
        internal override int GetFirstPointIndex(SeriesBaseXY trace = null)
        {
            return paddingIndex;
        }

        /// <summary>
        /// Returns values of indicator in double[][] structure.
        /// </summary>
        /// <returns>Returns values of indicator in double[][] structure.</returns>
        public override double[][] GetIndicatorValues()
        {
            // Wraps the series' Y values as the only inner array. An indicator using this one as
            // its source therefore sees exactly one array, index 0.
            return new double[][] { seriesOfLines.GetYValues() };
        }
        
        #endregion

        #region Event handling

        void YAxis_RangeChanged(object sender, RangeChangedEventArgs e)
        {
            // Picks a K/M/B style format from the axis. The format is assigned, and this pass's
            // rendering cancelled, only when it differs from the current one; a matching format
            // leaves the event alone.
            var labelsFormat = ChartRoutines.GetKMBLabelTextForAxisY(e.Axis);
            if (e.Axis.GetLabelsFormat() != labelsFormat)
            {
                e.CancelRendering = true;
                e.Axis.LabelsNumberFormat = labelsFormat;
            }
        }
        
        #endregion

        #region Private methods

        internal double[] CalculateValues(double[] firstArray, double[] secondArray, double[] thirdArray, double[] forthArray)
        {
            // Defaults to the first array, which is kept when there is neither a source indicator
            // nor an OHLC field, or when the field matches no case.
            double[] valuesToCalculate = firstArray;
            // Taken from the first array before any replacement, so the padding below is measured
            // against it even when the input comes from a source indicator or an OHLC field.
            int valuesLength = valuesToCalculate.Length;
            indicatorOffset = 0;

            if (_source != null)
            {
                var primaryValues = _source.GetIndicatorValues();

                // An out-of-range index is reset to 0 and stored. For example, a source returning
                // one array with _seriesIndex 3 falls back to index 0.
                if (_seriesIndex < 0 || _seriesIndex + 1 > primaryValues.Length)
                {
                    _seriesIndex = 0;
                }

                valuesToCalculate = primaryValues[_seriesIndex];
                // The source's leading offset is inherited. The OHLC branch keeps the offset at 0.
                indicatorOffset = _source.indicatorOffset;
            }
            else if (_ohlcField != null)
            {
                var data = OwnerChart.GetCurrentData();
                switch (_ohlcField)
                {
                    case OhlcField.Open:
                        valuesToCalculate = OhlcDataRoutines.GetOpenValuesFromOhlcData(data);
                        break;
                    case OhlcField.High:
                        valuesToCalculate = OhlcDataRoutines.GetHighValuesFromOhlcData(data);
                        break;

                    case OhlcField.Low:
                        valuesToCalculate = OhlcDataRoutines.GetLowValuesFromOhlcData(data);
                        break;

                    case OhlcField.Close:
                        valuesToCalculate = OhlcDataRoutines.GetCloseValuesFromOhlcData(data);
                        break;

                    case OhlcField.Volume:
                        valuesToCalculate = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data);
                        break;

                    case OhlcField.OpenInterest:
                        valuesToCalculate = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data);
                        break;

                    default:
                        break;
                }
            }
            
            // Only the first input is replaced by the chosen source. The other three arrays and
            // the UseVolume switch are passed through unchanged.
            var valuesCalculated = TechnicalAnalysisRoutines.CalculateWilliamsAccumulationDistribution(valuesToCalculate, secondArray, thirdArray, forthArray, UseVolume);

            if (valuesCalculated != null)
            {
                // For example, 100 input bars and 99 results give a padding of 1, so drawing
                // starts at the second bar.
                paddingIndex = valuesLength - valuesCalculated.Length;
            }
            else
            {
                paddingIndex = 0;
            }
            return valuesCalculated;
        }

        internal void UpdatePointData(double[] valuesCalculated, double[] xValues)
        {
            // Cleared before the null check, so a missing result or missing X values leave the
            // series empty rather than stale.
            seriesOfLines.Clear();

            if (valuesCalculated != null && xValues != null)
            {
                var shiftedXValues = new double[xValues.Length];
                // Copies one value per X entry, starting at position paddingIndex +
                // indicatorOffset of the result. With padding 1 and offset 0, entry 0 takes result
                // index 1.
                for (int i = 0; i < xValues.Length; i++)
                {
                    // The X position is taken the padding and the leader offset on, so the points start
                    // at the first bar that actually has a value.
                    shiftedXValues[i] = valuesCalculated[i + paddingIndex + indicatorOffset];
                }

                seriesOfLines.AddPoints(shiftedXValues, xValues, false);
                valueLabel.SetValue(xValues[xValues.Length - 1]);
            }
            else
            {
                // With no data, the label is given double.MaxValue.
                valueLabel.SetValue(double.MaxValue);
            }

            // Every indicator on the chart, this one included, is told that this indicator's data
            // changed, so indicators that depend on it can react.
            foreach (Indicator tr in OwnerChart.Indicators)
            {
                tr.SignalDataChange(this);
            }
            // The reset runs after the series and the dependent indicators have been updated.
            PerformReset();
        }

        internal override void SetValueLabelStyle(ValueLabelType valueLabelType)
        {
            // Forwards the label type straight to the value label that InitSeries created.
            valueLabel.ConfigValueLabelType(valueLabelType);
        }
        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

// Definitions namespace is used to access Controls namespace

// Controls namespace

using ElvaRo.WPF.Trader.Routines;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Axes;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// AccumulationDistributionIndicator class
    /// </summary>
    public class AccumulationDistribution : SegmentIndicator
    {
        //
        // Member variables
        //
        // Object(s) inside technical indicator
        internal PointLineSeries m_mySeries = null;
        /// <summary>
        /// Offset is added to every X so the output lines up with the bars it belongs to. Example:
        /// 100 input bars and 99 output values give an offset of 1, so the first value is drawn at
        /// bar 1.
        /// </summary>
        internal AxisX m_zMasterAxisX = null;
        internal ValueLabelLine m_heightLimitLabels = null;
        internal int m_currentDataBaseIndexOffset = 0;

        // Constant(s)
        private const string m_seriesTitle = "A/D";


        #region constructor
        /// <summary>
        /// Construct a new A/D indicator
        /// </summary>
        public AccumulationDistribution()
            : base(null, null)
        {
            // Title doubles as the series title and the Y axis title when Construct runs.
            this.Title = "A/D";
            // Set before the indicator is attached: LineColorCallback returns early then, and
            // Construct later reads the stored value.
            this.LineColor = Definitions.AppearanceSettings.IndicatorOrange;   // line color
        }
        #endregion constructor


        #region Construct
        /// <summary>
        /// Construct the objects of the indicator
        /// </summary>
        private void Construct()
        {
            // The series uses the segment's master X axis, so Construct must run only after
            // AttachToStackSegment has copied that axis.
            m_mySeries = new PointLineSeries(OwnerView, m_zMasterAxisX, yAxisSeg);
            m_mySeries.LineStyle.Width = this.LineWidth;
            m_mySeries.Title.Text = this.Title;
            m_mySeries.Tag = this;
            OwnerView.PointLineSeries.Add(m_mySeries);
            ((SeriesBaseXY)m_mySeries).LimitYToStackSegment = this.LimitYToStackSegment;

            // Update Point & line style
            Routines.ChartRoutines.UpdateLineAndPointStyle(m_mySeries, this.LineWidth, this.LineColor);

            // Apply the title properties to Y axis
            yAxisSeg.Title.Text = this.Title;

            // Label format is set by ValueAxis_RangeChanged instead of the axis itself.
            yAxisSeg.AutoFormatLabels = false;
            ((AxisBase)yAxisSeg).RangeChanged += ValueAxis_RangeChanged;

            // Apply properties
            m_heightLimitLabels = new ValueLabelLine(OwnerChart, m_zMasterAxisX, yAxisSeg);
            // The labels repeat the line's color and clipping, so the property callbacks must
            // update both the series and the labels.
            m_heightLimitLabels.SetValueLabelStyle(this.LineColor);
            m_heightLimitLabels.SetHidden(this.LimitYToStackSegment);
            // Registering with the segment lets it use the last value in its height calculations.
            // DisposeObjects disposes these labels.
            OwnerChart.volumeGridLines.Add(m_heightLimitLabels);

            // Set last so the indicator counts as constructed only once every object exists.
            IsInitialized = true;
        }
        #endregion Construct


        #region AttachToStackSegment
        internal override void CompleteWithChart(TradingChart chart)
        {
            // The base call must come first: it sets m_stackSegment, which the next line and
            // Construct read.
            base.CompleteWithChart(chart);
            m_zMasterAxisX = OwnerChart.xAxisMain;
            Construct();
        }
        #endregion AttachToStackSegment


        #region DisposeObjects
        /// <summary>
        /// Undoes Construct: unhooks the range handler, removes the series from the chart, then
        /// disposes the labels before the base cleanup.
        /// </summary>
        internal override void OnRemove()
        {
            ((AxisBase)yAxisSeg).RangeChanged -= ValueAxis_RangeChanged;
            if (m_mySeries != null)
            {
                OwnerView.PointLineSeries.Remove(m_mySeries);
                m_mySeries.Dispose();
            }
            // No null check here, so this assumes Construct has run.
            m_heightLimitLabels.Close();
            // Call base class method
            base.OnRemove();
        }
        #endregion DisposeObjects


        #region GetSeriesTitle
        /// <summary>
        /// Every series of this indicator gets the indicator title.
        /// </summary>
        internal override string GetSeriesTitle(SeriesBaseXY series)
        {
            return Title;
        }
        #endregion GetSeriesTitle


        #region GetDataIndexOffset
        /// <summary>
        /// Returns the offset found by the last CalculateOutputData, which is 0 when that
        /// calculation gave null.
        /// </summary>
        internal override int GetFirstPointIndex(SeriesBaseXY series = null)
        {
            return m_currentDataBaseIndexOffset;
        }
        #endregion GetDataIndexOffset


        #region GetIndicatorValues
        /// <summary>
        /// Get the current values calculated by the indicator
        /// </summary>
        /// <returns>Indicator values</returns>
        public override Double[][] GetIndicatorValues()
        {
            // Values are read back from the drawn series, so they reflect the last UpdateSeries
            // and not a new calculation.
            return new Double[][] { m_mySeries.GetYValues() };
        }
        #endregion GetIndicatorValues


        #region ValueAxis_RangeChanged
        /// <summary>
        /// Event for changing the number formatting when the range in Y-axis changes
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private void ValueAxis_RangeChanged(object sender, RangeChangedEventArgs e)
        {
            // Create a custom format
            string customFormat = Routines.ChartRoutines.GetKMBLabelTextForAxisY(e.Axis);

            // Axis labels need to be changed? (optimized)
            if (e.Axis.GetLabelsFormat() != customFormat)
            {
                // Cancel axis rendering (this is greatly optimized by having it only done once after this if-else)
                e.CancelRendering = true;

                // Apply the number format
                e.Axis.LabelsNumberFormat = customFormat;
            }
        }
        #endregion ValueAxis_RangeChanged


        #region CalculateOutputData
        /// <summary>
        /// Calculate A/D
        /// Function calculates and returns the Accumulation/Distribution ("A/D")
        /// </summary>
        /// <param name="prices">Prices according to InputField property (required, should have same amount of data as the others)</param>
        /// <param name="high">High values of each bar (required)</param>
        /// <param name="low">Low values of each bar (required)</param>
        /// <param name="volume">Volume values of each bar (required)</param>
        /// <returns>Double array with calculated A/D values</returns>
        internal Double[] CalculateOutputData(Double[] prices, Double[] high, Double[] low, Double[] volume)
        {
            // Check if this indicator uses another indicator as input parameter
            Double[] prices1 = prices;
            // Length is taken from the passed-in prices before any replacement. The offset below
            // is measured against this count even when another source supplies prices1.
            int priceDataSize = prices1.Length;
            // Reset on every run so an offset from an earlier input indicator is not kept.
            indicatorOffset = 0;
            double[] output = null;
            // Input source priority: an input indicator wins over an OHLC field, and the passed-in
            // prices are the fallback.
            if (_source != null)
            {
                Double[][] inputIndicatorOutput = _source.GetIndicatorValues();
                // Check if the output index is with a valid range
                if (_seriesIndex < 0 || (_seriesIndex + 1) > inputIndicatorOutput.Length)
                {
                    // An out-of-range output index is permanently reset to the first output, not
                    // just for this run.
                    _seriesIndex = 0;
                }
                // Get the selected data in the input indicator
                prices1 = inputIndicatorOutput[_seriesIndex];
                // Inherit the input indicator's own shift so this output is positioned under the
                // same bars.
                indicatorOffset = _source.indicatorOffset;
            }
            else
                // prices is through OhlcSeriesInt
                if (_ohlcField.HasValue)
                {
                    // get same data after info update   
                    OhlcData[] cData = OwnerChart.GetCurrentData();
                    // An unlisted field leaves prices1 as the passed-in prices.
                    switch (_ohlcField.Value)
                    {
                        case OhlcField.Open:
                            prices1 = OhlcDataRoutines.GetOpenValuesFromOhlcData(cData);
                            break;
                        case OhlcField.High:
                            prices1 = OhlcDataRoutines.GetHighValuesFromOhlcData(cData);
                            break;
                        case OhlcField.Low:
                            prices1 = OhlcDataRoutines.GetLowValuesFromOhlcData(cData);
                            break;
                        case OhlcField.Close:
                            prices1 = OhlcDataRoutines.GetCloseValuesFromOhlcData(cData);
                            break;
                        case OhlcField.Volume:
                            prices1 = OhlcDataRoutines.GetVolumeValuesFromOhlcData(cData);
                            break;
                        case OhlcField.OpenInterest:
                            prices1 = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(cData);
                            break;
                        default:
                            break;
                    }
                }
            // Only the price source can be swapped; high, low and volume are always the arrays
            // passed in.
            output = TechnicalAnalysisRoutines.CalculateAccumulationDistribution(prices1, high, low, volume);
            if (output != null)
            {
                // Example: priceDataSize 50 and 48 output values give an offset of 2.
                m_currentDataBaseIndexOffset = priceDataSize - output.Length;
            }
            else
            {
                // With no output there is nothing to shift.
                m_currentDataBaseIndexOffset = 0;
            }
            return output;
        }
        #endregion CalculateOutputData


        #region UpdateSeries
        /// <summary>
        /// Update the AD indicator based on the data given as parameters
        /// </summary>
        /// <param name="xArray">X coordinates to update the indicator with</param>
        /// <param name="yArray">Y coordinates to update the indicator with</param>
        internal void UpdateSeries(Double[] xArray, Double[] yArray)
        {
            // Clear the data
            m_mySeries.Clear();

            // Check that the return value is valid
            if (xArray != null && yArray != null)
            {
                // Take offset int to consideration
                Double[] adjustedXArray = new Double[yArray.Length];
                // xArray must hold at least as many entries as yArray; only the first
                // yArray.Length X values are used.
                for (int i = 0; i < yArray.Length; i++)
                {
                    // Example: x 0, base offset 2, override offset 3 puts the point at 5.
                    adjustedXArray[i] = xArray[i] + m_currentDataBaseIndexOffset + indicatorOffset;
                }

                // Update the indicator
                m_mySeries.AddPoints(adjustedXArray, yArray, false);
                // Save last point value for stack segments and their height calculations.
                m_heightLimitLabels.SetValue(yArray[yArray.Length - 1]);
            }
            else
            {
                // Without data the label gets Double.MaxValue in place of a real last value.
                m_heightLimitLabels.SetValue(Double.MaxValue);
            }
            //update depending sinks
            foreach (Indicator indi in OwnerChart.Indicators)
            {
                // Runs only after the series holds the new points, so dependants see current
                // values.
                indi.SignalDataChange(this);
            }
            // Signals completion only after the series, the labels and the dependants have been
            // updated.
            PerformReset();
        }
        #endregion UpdateSeries


        #region ApplyValueLabelType
        internal override void SetValueLabelStyle(ValueLabelType valueLabelType)
        {
            // Only the labels show the value, so the label type is passed to them alone.
            m_heightLimitLabels.ConfigValueLabelType(valueLabelType);
        }
        #endregion ApplyValueLabelType


        #region LineColor
        /// <summary>
        /// Gets or sets the color of the Accumulation/Distribution line.
        /// </summary>
        [Description("Gets or sets the color of the Accumulation/Distribution line.")]
        public Color LineColor
        {
            // Stored in the dependency property, so the value survives until Construct reads it.
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }
        /// <summary>
        /// A/D Line color dependency property
        /// </summary>
        public static readonly DependencyProperty LineColorProperty =
            DependencyProperty.Register("LineColor", typeof(Color), typeof(AccumulationDistribution), new PropertyMetadata(Definitions.AppearanceSettings.IndicatorOrange, LineColorCallback));
        /// <summary>
        /// Triggered when the LineColor value is changed
        /// </summary>
        /// <param name="d">Dependency object</param>
        /// <param name="e">Event parameters</param>
        private static void LineColorCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Get the indicator
            AccumulationDistribution zObject = (AccumulationDistribution)d;
            // If not yet constructed, just save the variable value
            if (zObject.m_mySeries == null)
            {
                // Before construction only the property value changes; Construct applies it later.
                return;
            }
            // Trigger update
            zObject.Begin_InternalChange(new Action(() =>
            {
                // Apply the new value
                Routines.ChartRoutines.UpdateLineAndPointStyle(zObject.m_mySeries, zObject.LineWidth, (Color)e.NewValue);
                // Labels follow the line color so the last-value label matches the line.
                zObject.m_heightLimitLabels.SetValueLabelStyle((Color)e.NewValue);
                // Trigger update
                zObject.Update(IndicatorUpdateFlags.Appearance);

            }));
        }
        #endregion LineColor


        #region LineWidth
        /// <summary>
        /// Gets or sets the width of the Accumulation/Distribution line.
        /// </summary>
        [Description("Gets or sets the width of the Accumulation/Distribution line.")]
        [DefaultValue(2d)]
        public double LineWidth
        {
            // Default is 2.0, matching the DefaultValue attribute.
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }
        /// <summary>
        /// A/D Line width dependency property
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty =
            DependencyProperty.Register("LineWidth", typeof(double), typeof(AccumulationDistribution), new PropertyMetadata(2.0, LineWidthCallback));
        /// <summary>
        /// Triggered when the LineWidth value is changed
        /// </summary>
        /// <param name="d">Dependency object</param>
        /// <param name="e">Event parameters</param>
        private static void LineWidthCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Get the indicator
            AccumulationDistribution zObject = (AccumulationDistribution)d;
            // If not yet constructed, just save the variable value
            if (zObject.m_mySeries == null)
            {
                // Before construction only the stored value changes.
                return;
            }
            // Trigger update
            zObject.Begin_InternalChange(new Action(() =>
            {
                // Apply the new value
                ChartRoutines.UpdateLineAndPointStyle(zObject.m_mySeries, (double)e.NewValue, zObject.LineColor);
                // Trigger update
                zObject.Update(IndicatorUpdateFlags.Appearance);

            }));
        }
        #endregion LineWidth


        #region LimitYToStackSegment
        /// <summary>
        /// Indicator is clipped outside the segment it belongs to.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            // Applied both to the series and to the height labels.
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }
        /// <summary>
        /// Limit Y to stack segment dependency property
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty =
            DependencyProperty.Register("LimitYToStackSegment", typeof(bool), typeof(AccumulationDistribution), new PropertyMetadata(true, LimitYToStackSegmentCallback));
        /// <summary>
        /// Triggered when the LimitYToStackSegment value is changed
        /// </summary>
        /// <param name="d">Dependency object</param>
        /// <param name="e">Event parameters</param>
        private static void LimitYToStackSegmentCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Get the indicator
            AccumulationDistribution zObject = (AccumulationDistribution)d;
            // If not yet constructed, just save the variable value
            if (zObject.m_mySeries == null)
            {
                // Before construction only the stored value changes.
                return;
            }
            // Trigger update
            zObject.Begin_InternalChange(new Action(() =>
            {
                // Apply the new value
                ((SeriesBaseXY)zObject.m_mySeries).LimitYToStackSegment = (bool)e.NewValue;
                // Labels are clipped the same way as the line.
                zObject.m_heightLimitLabels.SetHidden((bool)e.NewValue);
                // Trigger update
                zObject.Update(IndicatorUpdateFlags.Appearance);

            }));
        }
        #endregion LimitYToStackSegment
    }
}

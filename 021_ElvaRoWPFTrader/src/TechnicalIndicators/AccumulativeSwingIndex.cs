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
    /// Accumulative swing index drawn as one line. It also owns a SwingIndex indicator in the same
    /// segment, which ShowSwingIndex can hide or show.
    /// </summary>
    public class AccumulativeSwingIndex : SegmentIndicator
    {
        //
        // Member variables
        //
        // Object(s) inside technical indicator
        internal PointLineSeries m_mySeries = null;
        /// <summary>
        /// Taken from the segment on attach, so Construct must run only after AttachToStackSegment.
        /// </summary>
        internal AxisX m_zMasterAxisX = null;
        /// <summary>
        /// Registered with the segment in Construct and disposed in DisposeObjects.
        /// </summary>
        internal ValueLabelLine m_heightLimitLabels = null;
        /// <summary>
        /// Created in Construct and added to the segment's indicators. DisposeObjects removes and
        /// disposes it through the segment.
        /// </summary>
        internal SwingIndex m_swingIndexIndicator = null;
        /// <summary>
        /// The difference between the input count and the output count, added to every X in
        /// UpdateSeries.
        /// </summary>
        internal int m_currentDataBaseIndexOffset = 0;

        // Constant(s)
        private const string m_seriesTitle = "Accumulative Swing Index";

        // Spare height
        internal double m_spareHeight = 1;

        #region constructor
        /// <summary>
        /// Construct a new Accumulative Swing Index indicator
        /// </summary>
        public AccumulativeSwingIndex()
            : base(null, null)
        {
            // Also used as the series title and the Y axis title in Construct.
            this.Title = "Accumulative Swing Index";
            // Set before construction, so LineColorCallback returns early and Construct applies
            // the stored color.
            this.LineColor = Definitions.AppearanceSettings.IndicatorOrange;   // line color
        }
        #endregion constructor


        #region Construct
        /// <summary>
        /// Construct the objects of the indicator
        /// </summary>
        private void Construct()
        {
            // Needs m_zMasterAxisX, which is only set by AttachToStackSegment.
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

            // The swing index gets its own entry in the segment's indicator list. Unlike the A/D
            // indicator, this one does not hook the value axis range event.
            m_swingIndexIndicator = new SwingIndex();
            OwnerChart.Indicators.Add(m_swingIndexIndicator);

            // Apply properties
            m_heightLimitLabels = new ValueLabelLine(OwnerChart, m_zMasterAxisX, yAxisSeg);
            m_heightLimitLabels.SetValueLabelStyle(this.LineColor);
            m_heightLimitLabels.SetHidden(this.LimitYToStackSegment);
            // The segment reads the last value from these labels for its height calculations.
            OwnerChart.volumeGridLines.Add(m_heightLimitLabels);

            // Set last, after the swing index and the labels exist.
            IsInitialized = true;
        }
        #endregion Construct


        #region AttachToStackSegment
        internal override void CompleteWithChart(TradingChart chart)
        {
            // The base call must come first: it sets m_stackSegment, which Construct uses.
            base.CompleteWithChart(chart);
            m_zMasterAxisX = OwnerChart.xAxisMain;
            // Construct runs on every attach.
            Construct();
        }
        #endregion AttachToStackSegment


        #region DisposeObjects
        /// <summary>
        /// Both the owned series and the owned swing index are released before the base cleanup.
        /// </summary>
        internal override void OnRemove()
        {
            if (m_mySeries != null)
            {
                OwnerView.PointLineSeries.Remove(m_mySeries);
                m_mySeries.Dispose();
            }
            // The segment removes and disposes the swing index, keeping its indicator list in
            // step.
            if (m_swingIndexIndicator != null)
            {
                OwnerChart.RemoveAndDisposeIndicator(m_swingIndexIndicator);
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
        internal override int GetFirstPointIndex(SeriesBaseXY series = null)
        {
            // 0 when the last calculation gave no output.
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
            // Reads back from the drawn series, not a new calculation.
            return new Double[][] { m_mySeries.GetYValues() };
        }
        #endregion GetIndicatorValues


        #region CalculateOutputData
        /// <summary>
        /// Calculate the Accumulative Swing Index
        /// Function calculates and returns the Accumulative Swing Index
        /// </summary>
        /// <param name="open">Open values of each bar (required)</param>
        /// <param name="high">High values of each bar (required)</param>
        /// <param name="low">Low values of each bar (required)</param>
        /// <param name="close">Prices according to InputField property (required, should have same amount of data as the others)</param>
        /// <returns>Double array with calculated Accumulative Swing Index values</returns>
        internal Double[] CalculateOutputData(Double[] open, Double[] high, Double[] low, Double[] close)
        {
            // Check if this indicator uses another indicator as input parameter
            Double[] prices1 = close;
            // Measured on the close array that was passed in, even if prices1 is replaced below.
            int priceDataSize = prices1.Length;
            // Cleared every run so an old input indicator's shift is not kept.
            indicatorOffset = 0;
            double[] output = null;
            // An input indicator takes priority over an OHLC field. Only the close input is
            // replaced; open, high and low stay as passed.
            if (_source != null)
            {
                Double[][] inputIndicatorOutput = _source.GetIndicatorValues();
                // Check if the output index is with a valid range
                if (_seriesIndex < 0 || (_seriesIndex + 1) > inputIndicatorOutput.Length)
                {
                    // A bad output index is permanently reset to the first output.
                    _seriesIndex = 0;
                }
                // Get the selected data in the input indicator
                prices1 = inputIndicatorOutput[_seriesIndex];
                // Inherit the input's shift so the output lines up with the same bars.
                indicatorOffset = _source.indicatorOffset;
            }
            else
                // prices is through OhlcSeriesInt
                if (_ohlcField.HasValue)
                {
                    // get same data after info update   
                    OhlcData[] cData = OwnerChart.GetCurrentData();
                    // An unlisted field keeps the passed-in close values.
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
            // LimitMoveValue is read at calculation time, so changing it requires a data update.
            output = TechnicalAnalysisRoutines.CalculateAccumulativeSwingIndex(open, high, low, prices1, this.LimitMoveValue);
            if (output != null)
            {
                // Example: 200 close values and 199 output values give an offset of 1.
                m_currentDataBaseIndexOffset = priceDataSize - output.Length;
            }
            else
            {
                // Nothing to shift without output.
                m_currentDataBaseIndexOffset = 0;
            }
            return output;
        }
        #endregion CalculateOutputData


        #region UpdateSeries
        /// <summary>
        /// Update the Accumulative Swing Index indicator based on the data given as parameters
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
                // xArray must hold the offsets plus yArray.Length entries.
                for (int i = 0; i < yArray.Length; i++)
                {
                    // Example: value 10, base offset 1, override offset 0 puts the point at xArray[11].
                    adjustedXArray[i] = xArray[i + m_currentDataBaseIndexOffset + indicatorOffset];
                }

                // Update the indicator
                m_mySeries.AddPoints(adjustedXArray, yArray, false);
                // Save last point value for stack segments and their height calculations.
                m_heightLimitLabels.SetValue(yArray[yArray.Length - 1]);
            }
            else
            {
                // Double.MaxValue is stored in place of a real last value when there is no data.
                m_heightLimitLabels.SetValue(Double.MaxValue);
            }
            //update depending sinks
            foreach (Indicator indi in OwnerChart.Indicators)
            {
                // Dependants are queued only after the series has its new points.
                indi.SignalDataChange(this);
            }
            // Signals completion after the series, the labels and the dependants are updated.
            PerformReset();
        }
        #endregion UpdateSeries


        #region ApplyValueLabelType
        internal override void SetValueLabelStyle(ValueLabelType valueLabelType)
        {
            // Only the labels show the value.
            m_heightLimitLabels.ConfigValueLabelType(valueLabelType);
        }
        #endregion ApplyValueLabelType


        #region LimitMoveValue
        /// <summary>
        /// Gets or sets the maximum price change in one direction.
        /// </summary>
        [Description("Gets or sets the maximum price change in one direction.")]
        [DefaultValue(10000d)]
        public double LimitMoveValue
        {
            // Default 10000, matching the DefaultValue attribute.
            get { return (double)GetValue(LimitMoveValueProperty); }
            set { SetValue(LimitMoveValueProperty, value); }
        }
        /// <summary>
        /// Limit move value dependency property
        /// </summary>
        public static readonly DependencyProperty LimitMoveValueProperty =
            DependencyProperty.Register("LimitMoveValue", typeof(double), typeof(AccumulativeSwingIndex), new PropertyMetadata(10000d, LimitMoveValueCallback));
        /// <summary>
        /// Triggered when the LimitMoveValue value is changed
        /// </summary>
        /// <param name="d">Dependency object</param>
        /// <param name="e">Event parameters</param>
        private static void LimitMoveValueCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Get the indicator
            AccumulativeSwingIndex zObject = (AccumulativeSwingIndex)d;
            // If not yet constructed, just save the variable value
            if (zObject.m_mySeries == null)
            {
                // Before construction the value is only stored; the first calculation reads it.
                return;
            }
            // Trigger update
            zObject.Begin_InternalChange(new Action(() =>
            {
                // Trigger update
                zObject.Update(IndicatorUpdateFlags.Data);
            }));
        }
        #endregion LimitMoveValue


        #region LineColor
        /// <summary>
        /// Gets or sets the color of the Accumulative Swing Index line.
        /// </summary>
        [Description("Gets or sets the color of the Accumulative Swing Index line.")]
        public Color LineColor
        {
            // Value is kept in the dependency property until Construct applies it.
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }
        /// <summary>
        /// Accumulative Swing Index line color dependency property
        /// </summary>
        public static readonly DependencyProperty LineColorProperty =
            DependencyProperty.Register("LineColor", typeof(Color), typeof(AccumulativeSwingIndex), new PropertyMetadata(Definitions.AppearanceSettings.IndicatorOrange, LineColorCallback));
        /// <summary>
        /// Triggered when the LineColor value is changed
        /// </summary>
        /// <param name="d">Dependency object</param>
        /// <param name="e">Event parameters</param>
        private static void LineColorCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Get the indicator
            AccumulativeSwingIndex zObject = (AccumulativeSwingIndex)d;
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
                Routines.ChartRoutines.UpdateLineAndPointStyle(zObject.m_mySeries, zObject.LineWidth, (Color)e.NewValue);
                // Labels follow the line color.
                zObject.m_heightLimitLabels.SetValueLabelStyle((Color)e.NewValue);
                // Trigger update
                zObject.Update(IndicatorUpdateFlags.Appearance);

            }));
        }
        #endregion LineColor


        #region LineWidth
        /// <summary>
        /// Gets or sets the width of the Accumulative Swing Index line.
        /// </summary>
        [Description("Gets or sets the width of the Accumulative Swing Index line.")]
        [DefaultValue(2d)]
        public double LineWidth
        {
            // Default 2.0, matching the DefaultValue attribute.
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }
        /// <summary>
        /// Accumulative Swing Index line width dependency property
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty =
            DependencyProperty.Register("LineWidth", typeof(double), typeof(AccumulativeSwingIndex), new PropertyMetadata(2.0, LineWidthCallback));
        /// <summary>
        /// Triggered when the LineWidth value is changed
        /// </summary>
        /// <param name="d">Dependency object</param>
        /// <param name="e">Event parameters</param>
        private static void LineWidthCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Get the indicator
            AccumulativeSwingIndex zObject = (AccumulativeSwingIndex)d;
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


        #region ShowSwingIndex
        /// <summary>
        /// Shows the Swing Index together with the Accumulative Swing Index.
        /// </summary>
        [Description("Shows the Swing Index together with the Accumulative Swing Index.")]
        [DefaultValue(true)]
        public bool ShowSwingIndex
        {
            // Default true. Construct does not read this value, so only changes made after
            // construction take effect.
            get { return (bool)GetValue(ShowSwingIndexProperty); }
            set { SetValue(ShowSwingIndexProperty, value); }
        }
        /// <summary>
        /// Show SwingIndex property
        /// </summary>
        public static readonly DependencyProperty ShowSwingIndexProperty =
            DependencyProperty.Register("ShowSwingIndex", typeof(bool), typeof(AccumulativeSwingIndex), new PropertyMetadata(true, ShowSwingIndexCallback));
        /// <summary>
        /// Triggered when the ShowSwingIndex value is changed
        /// </summary>
        /// <param name="d">Dependency object</param>
        /// <param name="e">Event parameters</param>
        private static void ShowSwingIndexCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Get the indicator
            AccumulativeSwingIndex zObject = (AccumulativeSwingIndex)d;
            // If not yet constructed, just save the variable value
            if (zObject.m_swingIndexIndicator == null)
            {
                // Guarded on the swing index, not the series, because only the swing index is
                // touched.
                return;
            }
            // Trigger update
            zObject.Begin_InternalChange(new Action(() =>
            {
                // Apply the new value
                if ((bool)e.NewValue)
                {
                    // Restores the height saved when the swing index was last hidden, or 1 if it
                    // was never hidden.
                    zObject.m_swingIndexIndicator.SegmentHeight = zObject.m_spareHeight;
                    zObject.m_swingIndexIndicator.s_dataSeries.Visible = true;
                    zObject.m_swingIndexIndicator.yAxisSeg.Visible = true;
                }
                else
                {
                    // The current height must be saved before it is set to 0, or it cannot be
                    // restored on show.
                    zObject.m_spareHeight = zObject.m_swingIndexIndicator.SegmentHeight;
                    zObject.m_swingIndexIndicator.SegmentHeight = 0;
                    zObject.m_swingIndexIndicator.s_dataSeries.Visible = false;
                    zObject.m_swingIndexIndicator.yAxisSeg.Visible = false;

                }
                // Labels follow the same visibility in both branches.
                zObject.m_swingIndexIndicator.s_lastValueIndicatorLabel.SetEnabled((bool)e.NewValue);
                // Trigger update
                zObject.Update(IndicatorUpdateFlags.Appearance);

            }));
        }
        #endregion ShowSwingIndex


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
            DependencyProperty.Register("LimitYToStackSegment", typeof(bool), typeof(AccumulativeSwingIndex), new PropertyMetadata(true, LimitYToStackSegmentCallback));
        /// <summary>
        /// Triggered when the LimitYToStackSegment value is changed
        /// </summary>
        /// <param name="d">Dependency object</param>
        /// <param name="e">Event parameters</param>
        private static void LimitYToStackSegmentCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Get the indicator
            AccumulativeSwingIndex zObject = (AccumulativeSwingIndex)d;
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

/*
 * Plots a Chande Momentum Oscillator as a line in its own chart segment. The segment also holds a
 * zero line drawn behind the series, a fixed -100 to 100 Y range and a label for the latest value.
 * Period and style live in dependency properties whose change callbacks do nothing until
 * CompleteWithChart has set the main X axis and run InitializeSeriesAndAxes. CalculateIndicator
 * takes its input from another indicator's output, a chosen OHLC field or the passed values, and
 * records how many leading bars the result lacks. UpdateIndicatorSeries uses that count plus
 * indicatorOffset to align points with X values, updates the label and signals the chart's
 * indicators.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;

using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;
using System.Windows;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Trader.TechnicalIndicators;



namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// =======================================================================================
    /// <name>ElvaRo.WPF.Trader.TechnicalIndicators.ChandeMomentumOscillator</name>
    /// <summary>
    /// Represents a Chande Momentum Oscillator indicator used in technical analysis of stocks.
    /// </summary>
    /// =======================================================================================
    public class ChandeMomentumOscillator : SegmentIndicator
    {
        #region Dependency Properties

        /// <name>ElvaRo.WPF.Trader.TechnicalIndicators.ChandeMomentumOscillator.PeriodCountProperty</name>
        /// <summary>
        /// Identifies the <see cref="PeriodCount"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PeriodCountProperty = DependencyProperty.Register
          (
            "PeriodCount",
            typeof(int),
            typeof(ChandeMomentumOscillator),
            new PropertyMetadata
            (
              9,
              new PropertyChangedCallback((d, e) =>
                {
                    ChandeMomentumOscillator cmo = (ChandeMomentumOscillator)d;
                    // The series exists only after the indicator is attached to a chart, so before
                    // that a new period is only stored.
                    if (cmo.pointLineSeries == null) { return; }
                    // Periods below 1 are raised to 1. This assignment re-runs the callback with
                    // 1, and that run requests its own data update before the one below runs.
                    if ((int)e.NewValue < 1) { cmo.PeriodCount = 1; }
                    // A period change needs the values recalculated, not just redrawn, hence the
                    // Data flag.
                    cmo.Update(IndicatorUpdateFlags.Data);
                })
            )
          );

        /// <name>ElvaRo.WPF.Trader.TechnicalIndicators.ChandeMomentumOscillator.LineColorProperty</name>
        /// <summary>
        /// Identifies the <see cref="LineColor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register
          (
            "LineColor",
            typeof(Color),
            typeof(ChandeMomentumOscillator),
            new PropertyMetadata
            (
              Definitions.AppearanceSettings.IndicatorGreen,
              new PropertyChangedCallback((d, e) =>
                {
                    ChandeMomentumOscillator cmo = (ChandeMomentumOscillator)d;
                    // Before attachment the color is only stored; InitializeSeriesAndAxes applies
                    // LineColor when it builds the series and label.
                    if (cmo.pointLineSeries == null) { return; }
                    cmo.Begin_InternalChange(() =>
                    {
                        // Restyles the line with the new color while keeping the current
                        // LineWidth, and gives the value label the same color.
                        ChartRoutines.UpdateLineAndPointStyle(cmo.pointLineSeries, cmo.LineWidth, (Color)e.NewValue);
                        cmo.lastValueDataLabel.SetValueLabelStyle((Color)e.NewValue);
                        cmo.Update(IndicatorUpdateFlags.Appearance);
                    });
                })
            )
          );

        /// <name>ElvaRo.WPF.Trader.TechnicalIndicators.ChandeMomentumOscillator.LineWidthProperty</name>
        /// <summary>
        /// Identifies the <see cref="LineWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register
          (
            "LineWidth",
            typeof(double),
            typeof(ChandeMomentumOscillator),
            new PropertyMetadata
            (
              2.0,
              new PropertyChangedCallback((d, e) =>
                {
                    ChandeMomentumOscillator cmo = (ChandeMomentumOscillator)d;
                    if (cmo.pointLineSeries == null) { return; }
                    cmo.Begin_InternalChange(() =>
                    {
                        // The new width is applied together with the current LineColor, so the
                        // color is preserved.
                        ChartRoutines.UpdateLineAndPointStyle(cmo.pointLineSeries, (double)e.NewValue, cmo.LineColor);
                        cmo.Update(IndicatorUpdateFlags.Appearance);
                    });
                })
            )
          );

        /// <name>ElvaRo.WPF.Trader.TechnicalIndicators.ChandeMomentumOscillator.LimitYToStackSegmentProperty</name>
        /// <summary>
        /// Identifies the <see cref="LimitYToStackSegment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register
          (
            "LimitYToStackSegment",
            typeof(bool),
            typeof(ChandeMomentumOscillator),
            new PropertyMetadata
            (
              true,
              new PropertyChangedCallback((d, e) =>
                {
                    ChandeMomentumOscillator cmo = (ChandeMomentumOscillator)d;
                    if (cmo.pointLineSeries == null) { return; }
                    cmo.Begin_InternalChange(() =>
                    {
                        // Only the series and the value label take the new setting here. The label
                        // is hidden whenever clipping to the segment is on.
                        cmo.pointLineSeries.LimitYToStackSegment = (bool)e.NewValue;
                        cmo.lastValueDataLabel.SetHidden((bool)e.NewValue);
                        cmo.Update(IndicatorUpdateFlags.Appearance);
                    });
                })
            )
          );

        #endregion


        #region Constructors / Destructor

        /// <name>ElvaRo.WPF.Trader.TechnicalIndicators.ChandeMomentumOscillator.ChandeMomentumOscillator</name>		
        /// <summary>
        /// Constructs and initializes a new instance of the Chande Momentum Oscillator indicator.
        /// </summary>				
        public ChandeMomentumOscillator() : base(null, null)
        {
            // pointLineSeries is still null here, so the LineColor change callback returns without
            // touching any chart object.
            Title = "Chande Momentum Oscillator";
            LineColor = Definitions.AppearanceSettings.IndicatorGreen;
        }

        #endregion


        #region Private Fields and Properties

        /// <summary>
        /// Built by InitializeSeriesAndAxes and null until then; the property callbacks test it to
        /// tell whether the indicator is attached.
        /// </summary>
        internal PointLineSeries pointLineSeries;
        internal ConstantLine constantLine;
        /// <summary>
        /// Assigned from the chart's main X axis in CompleteWithChart, before any series is built
        /// on it.
        /// </summary>
        internal AxisX axisX;
        internal ValueLabelLine lastValueDataLabel;
        /// <summary>
        /// Number of leading source bars that have no indicator value. It is set by each
        /// CalculateIndicator call and is 0 before the first one.
        /// </summary>
        internal int first_value_index;

        private const string default_title = "CMO";

        private void InitializeSeriesAndAxes()
        {
            // axisX must already be assigned by CompleteWithChart; yAxisSeg is this indicator's
            // segment axis.
            pointLineSeries = new PointLineSeries(OwnerView, axisX, yAxisSeg);
            pointLineSeries.LineStyle.Width = LineWidth;
            pointLineSeries.Title.Text = Title;
            // Tag links the chart series back to this indicator.
            pointLineSeries.Tag = this;
            OwnerView.PointLineSeries.Add(pointLineSeries);

            // Horizontal reference line at 0 with a width of 1. It is drawn behind the series,
            // left out of the legend and not draggable by the user.
            constantLine = new ConstantLine(OwnerView, axisX, yAxisSeg);
            constantLine.LineStyle.Width = 1.0;
            constantLine.LineStyle.Color = Definitions.AppearanceSettings.MacdBaseLineColor;
            constantLine.AllowUserInteraction = false;
            constantLine.Value = 0.0;
            constantLine.ShowInLegendBox = false;
            constantLine.Behind = true;
            OwnerView.ConstantLines.Add(constantLine);

            // The series and the zero line start with the same clipping setting.
            pointLineSeries.LimitYToStackSegment = constantLine.LimitYToStackSegment = this.LimitYToStackSegment;

            // Apply styling.
            ChartRoutines.UpdateLineAndPointStyle(pointLineSeries, LineWidth, LineColor);
            // The Y range is fixed at -100 to 100 rather than fitted to the data.
            yAxisSeg.SetRange(-100, 100);			
            yAxisSeg.Title.Text = Title;

            // Create a label to show the last value of the indicator. 
            lastValueDataLabel = new ValueLabelLine(OwnerChart, axisX, yAxisSeg);			
            lastValueDataLabel.SetValueLabelStyle(LineColor);
            // The label starts hidden when the series is clipped to its segment, matching the
            // LimitYToStackSegment callback.
            lastValueDataLabel.SetHidden(this.LimitYToStackSegment);			
            OwnerChart.volumeGridLines.Add(lastValueDataLabel);			
			
            // The indicator is marked initialized only after every chart object exists.
            IsInitialized = true;
        }
        
        #endregion


        #region Private Methods

        internal override void CompleteWithChart(TradingChart chart)
        {
            // The base completion runs first so that OwnerChart and OwnerView are available to the
            // steps below.
            base.CompleteWithChart(chart);
            axisX = OwnerChart.xAxisMain;
            InitializeSeriesAndAxes();
        }        

        internal override void OnRemove()
        {
            // Each chart object is removed from the collection it was added to before it is
            // disposed. The label is closed, and base.OnRemove runs last.
            OwnerView.PointLineSeries.Remove(pointLineSeries);
            pointLineSeries.Dispose();

            OwnerView.ConstantLines.Remove(constantLine);
            constantLine.Dispose();

            lastValueDataLabel.Close();        
        
            base.OnRemove();
        }

        internal override string GetSeriesTitle(SeriesBaseXY series)
        {
            return Title;
        }        
        
        internal override int GetFirstPointIndex(SeriesBaseXY series = null)
        {
            // This returns the warm-up count from the last CalculateIndicator call, whichever
            // series is passed.
            return first_value_index;
        }
        
        #endregion


        #region Public Methods

        #region From Indicator

        /// <summary>
        /// Gets calculated Chande Momentum Oscillator values, the array consists of one array containing the values.
        /// The indicator data can also be accessed via <see cref="Indicator.TradingChart"/> and <see cref="Indicator.XAxis"/>. <see cref="SegmentIndicator.Segment"/>
        /// is null if software indicator was used to calculate the returned values.
        /// </summary>		
        /// <returns>A two dimensional array containing the calculated Chande Momentum Oscillator values.</returns>
        public override double[][] GetIndicatorValues()
        {
            // The plotted Y values are wrapped in a single-element outer array, so a dependent
            // indicator that uses this one as its source reads index 0.
            return new double[][] { pointLineSeries.GetYValues() };
        }
        #endregion


        #region From Segment Indicator

        internal double[] CalculateIndicator(double[] values, int periodCount)
        {
            // The input priority is a source indicator's output first, then the chosen OHLC field
            // of the chart's current data, then the values passed in. This keeps the passed
            // array's length from before any replacement.
            int indexDiffFix = values.Length;
			
			// The offset is reset on every call; only a source indicator supplies a nonzero one.
			indicatorOffset = 0;

            if (_source != null)
            {
                double[][] values_from_indicator = _source.GetIndicatorValues();

                // An out-of-range series index is reset to 0, and the field keeps 0 for later
                // calls.
                if (_seriesIndex < 0 || _seriesIndex + 1 > values_from_indicator.Length) { _seriesIndex = 0; }
                values = values_from_indicator[_seriesIndex];
				
				// The source's own offset is inherited so that these points line up with the bars
				// the source's values belong to.
				indicatorOffset = _source.indicatorOffset;
            }
            else if (_ohlcField.HasValue)
            {
                OhlcData[] sources = OwnerChart.GetCurrentData();
                // If _ohlcField matches none of the cases, values keeps the array passed in.
                switch (_ohlcField)
                {
                    case OhlcField.Open:
                        values = OhlcDataRoutines.GetOpenValuesFromOhlcData(sources);
                        break;

                    case OhlcField.High:
                        values = OhlcDataRoutines.GetHighValuesFromOhlcData(sources);
                        break;

                    case OhlcField.Low:
                        values = OhlcDataRoutines.GetLowValuesFromOhlcData(sources);
                        break;

                    case OhlcField.Close:
                        values = OhlcDataRoutines.GetCloseValuesFromOhlcData(sources);
                        break;

                    case OhlcField.Volume:
                        values = OhlcDataRoutines.GetVolumeValuesFromOhlcData(sources);
                        break;

                    case OhlcField.OpenInterest:
                        values = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(sources);
                        break;
                }
            }

            double[] indicator_values = TechnicalAnalysisRoutines.CalculateChandeMomentumOscillator
                (
                    values,
                    periodCount
                );

            if (indicator_values != null)
            {
                // For example, 100 passed values and 91 results give first_value_index 9, so the
                // first result belongs to bar 9.
                first_value_index = indexDiffFix - indicator_values.Length;
            }
            else
            {
                first_value_index = 0;
            }

            return indicator_values;
        }

        internal void UpdateIndicatorSeries(double[] xValues, double[] yValues)
        {
            // The series is cleared first so that each update replaces all points rather than
            // appending to them.
            pointLineSeries.Clear();

            if (xValues != null && yValues != null)
            {
                // The X values are taken from the offsets on for yValues.Length. This assumes xValues has
                // that many entries.
                double[] arg_x_values = new double[yValues.Length];
                for (int i = 0; i < yValues.Length; i++)
                {
                    // Each point takes the X the warm-up offset plus the inherited source
                    // offset on, so the point at index i sits under source bar i + first_value_index
                    // + source_length_diff.
                    arg_x_values[i] = xValues[i + first_value_index + indicatorOffset];
                }
                pointLineSeries.AddPoints(arg_x_values, yValues, false);

                // The label shows the last Y value, which is the newest point.
                lastValueDataLabel.SetValue(yValues[yValues.Length - 1]);
            }
            else
            {
                // When either array is null, the label is given double.MaxValue.
                lastValueDataLabel.SetValue(double.MaxValue);
            }
           
            // Update dependent indicators.
            foreach (Indicator indicator in OwnerChart.Indicators)
            {
                // Each indicator on the chart is passed this one as the changed indicator.
                indicator.SignalDataChange(this);
            }
            
            this.PerformReset();
        }

        internal override void SetValueLabelStyle(ValueLabelType labelType)
        {                      
            // The label type is forwarded to the value label created in InitializeSeriesAndAxes.
            lastValueDataLabel.ConfigValueLabelType(labelType);
        }
        #endregion
        #endregion


        #region Public Properties

        #region From Segment Indicator

        /// <name>ElvaRo.WPF.Trader.TechnicalIndicators.ChandeMomentumOscillator.PeriodCount</name>		
        /// <summary>
        /// Gets or sets the value of PeriodCount.
        /// </summary>		
        [Description("The number of time periods in Chande Momentum Oscillator calculations, set to 9 periods by default.")]				
        [DefaultValue(typeof(int), "9")]			
        public int PeriodCount
        {            
            get
            {
                return (int)this.GetValue(PeriodCountProperty);
            }
            set
            {
                // SetValue runs the registered change callback, which clamps values below 1 and
                // requests a recalculation once the indicator is attached.
                this.SetValue(PeriodCountProperty, value);
            }
        }

        /// <name>ElvaRo.WPF.Trader.TechnicalIndicators.ChandeMomentumOscillator.LineColor</name>		
        /// <summary>
        /// Get or sets the value of LineColor. 
        /// </summary>
        [Description("Gets or sets the color of the Chande Momentum Oscillator line.")]				
        public Color LineColor
        {           
            get
            {
                return (Color)this.GetValue(LineColorProperty);
            }
            set
            {
                // Once the indicator is attached, the change callback restyles both the line and
                // the value label.
                this.SetValue(LineColorProperty, value);
            }
        }

        /// <name>ElvaRo.WPF.Trader.TechnicalIndicators.ChandeMomentumOscillator.LineWidth</name>		
        /// <summary>
        /// Get or sets the value of LineWidth. 
        /// </summary>
        [Description("Gets or sets the width of the Chande Momentum Oscillator line.")]					
        [DefaultValue(typeof(double), "2")]			
        public double LineWidth
        {            
            get
            {
                return (double)this.GetValue(LineWidthProperty);
            }
            set
            {
                // Once the indicator is attached, the change callback restyles the line using this
                // width and the current color.
                this.SetValue(LineWidthProperty, value);
            }
        }

        /// <name>ElvaRo.WPF.Trader.TechnicalIndicators.ChandeMomentumOscillator.LimitYToStackSegment</name>		
        /// <summary>
        /// Gets or sets the value of LimitYToStackSegment.
        /// </summary>		
        [Description("Indicator is clipped outside the segment it belongs to.")]				
        [DefaultValue(true)]				
        public bool LimitYToStackSegment
        {
            get
            {
                return (bool)this.GetValue(LimitYToStackSegmentProperty);
            }
            set
            {
                // The default of true clips the series to its segment and hides the last-value
                // label.
                this.SetValue(LimitYToStackSegmentProperty, value);
            }
        }

        #endregion
        #endregion
    }
}

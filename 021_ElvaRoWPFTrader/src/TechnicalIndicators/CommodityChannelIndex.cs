/*
 * Plots a Commodity Channel Index line in its own chart segment over a filled band that spans
 * OversoldLevel to OverboughtLevel, with a label for the latest value. Dependency property
 * callbacks restyle the series, band or label, or request recalculation. They act only after
 * CompleteWithChart has set the main X axis and InitializeSeriesAndAxes has built those objects.
 * CalculateIndicator picks the main input from a source indicator, an OHLC field or the passed
 * values, hands it to the calculation routine with the high and low arrays, and stores how many
 * leading bars lack a result. UpdateIndicatorSeries uses that count plus indicatorOffset to place
 * points, updates the label and notifies the chart's indicators.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;

using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader.Routines;
using System.Windows;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Trader.TechnicalIndicators;



namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// =======================================================================================
    /// <name>ElvaRo.WPF.Trader.TechnicalIndicators.CommodityChannelIndex</name>
    /// <summary>
    /// Represents a Commodity Channel Index indicator used in technical analysis of stocks.
    /// </summary>
    /// =======================================================================================
    public class CommodityChannelIndex : SegmentIndicator
    {
        #region Dependency Properties

        /// <name>ElvaRo.WPF.Trader.TechnicalIndicators.CommodityChannelIndex.PeriodCountProperty</name>
        /// <summary>
        /// Identifies the <see cref="PeriodCount"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PeriodCountProperty = DependencyProperty.Register
          (
            "PeriodCount",
            typeof(int),
            typeof(CommodityChannelIndex),
            new PropertyMetadata
            (
                20,
                new PropertyChangedCallback((d, e) =>
                {
                    CommodityChannelIndex cci = (CommodityChannelIndex)d;
                    // Before the indicator is attached to a chart the series is null, so the new
                    // period is only stored.
                    if (cci.pointLineSeries == null) { return; }
                    // Periods below 1 are raised to 1. This assignment re-enters the callback with
                    // 1, and that run requests its own update before the one below runs.
                    if ((int)e.NewValue < 1) { cci.PeriodCount = 1; }
                    // A period change affects the computed values, so a Data update is requested
                    // rather than an Appearance one.
                    cci.Update(IndicatorUpdateFlags.Data);
                })
            )
          );

        /// <name>ElvaRo.WPF.Trader.TechnicalIndicators.CommodityChannelIndex.LineColorProperty</name>
        /// <summary>
        /// Identifies the <see cref="LineColor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register
          (
            "LineColor",
            typeof(Color),
            typeof(CommodityChannelIndex),
            new PropertyMetadata
            (
                Definitions.AppearanceSettings.IndicatorBlue,
                new PropertyChangedCallback((d, e) =>
                {
                    CommodityChannelIndex cci = (CommodityChannelIndex)d;
                    // Before attachment the color is only stored; InitializeSeriesAndAxes applies
                    // LineColor to both the series and the label.
                    if (cci.pointLineSeries == null) { return; }
                    cci.Begin_InternalChange(() =>
                    {
                        // The new color is applied with the current LineWidth, and the value label
                        // takes the same color.
                        ChartRoutines.UpdateLineAndPointStyle(cci.pointLineSeries, cci.LineWidth, (Color)e.NewValue);
                        cci.last_value_data_label.SetValueLabelStyle((Color)e.NewValue);
                        cci.Update(IndicatorUpdateFlags.Appearance);
                    });
                })
            )
          );

        /// <name>ElvaRo.WPF.Trader.TechnicalIndicators.CommodityChannelIndex.LineWidthProperty</name>
        /// <summary>
        /// Identifies the <see cref="LineWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register
          (
            "LineWidth",
            typeof(double),
            typeof(CommodityChannelIndex),
            new PropertyMetadata
            (
                2.0,
                new PropertyChangedCallback((d, e) =>
                {
                    CommodityChannelIndex cci = (CommodityChannelIndex)d;
                    if (cci.pointLineSeries == null) { return; }
                    cci.Begin_InternalChange(() =>
                    {
                        // The new width is applied with the current LineColor, so the color is
                        // kept.
                        ChartRoutines.UpdateLineAndPointStyle(cci.pointLineSeries, (double)e.NewValue, cci.LineColor);
                        cci.Update(IndicatorUpdateFlags.Appearance);
                    });
                })
            )
          );

        /// <name>ElvaRo.WPF.Trader.TechnicalIndicators.CommodityChannelIndex.OverboughtLevelProperty</name>
        /// <summary>
        /// Identifies the <see cref="OverboughtLevel"/> dependency property.
        /// </summary>        
        public static readonly DependencyProperty OverboughtLevelProperty = DependencyProperty.Register
          (
            "OverboughtLevel",
            typeof(double),
            typeof(CommodityChannelIndex),
            new PropertyMetadata
            (
                100.0,
                new PropertyChangedCallback((d, e) =>
                {
                    CommodityChannelIndex cci = (CommodityChannelIndex)d;
                    // The band is created in InitializeSeriesAndAxes, so before that the level is
                    // only stored and applied when the band is built.
                    if (cci.band == null) { return; }
                    cci.Begin_InternalChange(() =>
                    {
                        // SetValues takes the lower level first, so the current OversoldLevel is
                        // paired with the new overbought value. For example, setting
                        // OverboughtLevel to 150 while OversoldLevel is -100 gives a band from
                        // -100 to 150.
                        cci.band.SetValues(cci.OversoldLevel, (double)e.NewValue);
                        cci.Update(IndicatorUpdateFlags.Appearance);
                    });
                })
            )
          );

        /// <name>ElvaRo.WPF.Trader.TechnicalIndicators.CommodityChannelIndex.OversoldLevelProperty</name>
        /// <summary>
        /// Identifies the <see cref="OversoldLevel"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OversoldLevelProperty = DependencyProperty.Register
          (
            "OversoldLevel",
            typeof(double),
            typeof(CommodityChannelIndex),
            new PropertyMetadata
            (
                -100.0,
                new PropertyChangedCallback((d, e) =>
                {
                    CommodityChannelIndex cci = (CommodityChannelIndex)d;
                    if (cci.band == null) { return; }
                    cci.Begin_InternalChange(() =>
                    {
                        // The new oversold value becomes the lower edge, and the current
                        // OverboughtLevel stays the upper edge.
                        cci.band.SetValues((double)e.NewValue, cci.OverboughtLevel);
                        cci.Update(IndicatorUpdateFlags.Appearance);
                    });
                })
            )
          );

        /// <name>ElvaRo.WPF.Trader.TechnicalIndicators.CommodityChannelIndex.FillColorProperty</name>
        /// <summary>
        /// Identifies the <see cref="FillColor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FillColorProperty = DependencyProperty.Register
          (
            "FillColor",
            typeof(Color),
            typeof(CommodityChannelIndex),
            new PropertyMetadata
            (
                Color.FromArgb(40, Definitions.AppearanceSettings.IndicatorBlue.R, Definitions.AppearanceSettings.IndicatorBlue.G, Definitions.AppearanceSettings.IndicatorBlue.B),
                new PropertyChangedCallback((d, e) =>
                {
                    CommodityChannelIndex cci = (CommodityChannelIndex)d;
                    if (cci.band == null) { return; }
                    cci.Begin_InternalChange(() =>
                    {
                        // Only the band's fill changes. The default fill is IndicatorBlue with
                        // alpha 40 out of 255, so the band is mostly transparent over the segment.
                        cci.band.Fill.Color = (Color)e.NewValue;
                        cci.Update(IndicatorUpdateFlags.Appearance);
                    });
                })
            )
          );

        /// <name>ElvaRo.WPF.Trader.TechnicalIndicators.CommodityChannelIndex.LimitYToStackSegmentProperty</name>
        /// <summary>
        /// Identifies the <see cref="LimitYToStackSegment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register
          (
            "LimitYToStackSegment",
            typeof(bool),
            typeof(CommodityChannelIndex),
            new PropertyMetadata
            (
                true,
                new PropertyChangedCallback((d, e) =>
                {
                    CommodityChannelIndex cci = (CommodityChannelIndex)d;
                    // Both the series and the band take the new value, so both must exist before
                    // anything is changed.
                    if (cci.pointLineSeries == null || cci.band == null) { return; }
                    cci.Begin_InternalChange(() =>
                    {
                        // The chained assignment gives the series and the band the same clipping
                        // setting, and the label is hidden whenever clipping is on.
                        cci.pointLineSeries.LimitYToStackSegment = cci.band.LimitYToStackSegment = (bool)e.NewValue;
                        cci.last_value_data_label.SetHidden((bool)e.NewValue);
                        cci.Update(IndicatorUpdateFlags.Appearance);
                    });
                })
            )
          );

        #endregion


        #region Constructors / Destructor

        /// <name>ElvaRo.WPF.Trader.TechnicalIndicators.CommodityChannelIndex.CommodityChannelIndex</name>		
        /// <summary>
        /// Constructs and initializes a new instance of the Commodity Channel Index indicator.
        /// </summary>				
        public CommodityChannelIndex() : base(null, null)
        {            
			// pointLineSeries is still null here, so the LineColor change callback returns early
			// and only the value is stored.
			Title = "Commodity Channel Index";
            LineColor = Definitions.AppearanceSettings.IndicatorBlue;		
        }

        #endregion


        #region Private Fields and Properties

        /// <summary>
        /// Built by InitializeSeriesAndAxes and null until then; the callbacks use it as the
        /// attached test.
        /// </summary>
        internal PointLineSeries pointLineSeries;
        /// <summary>
        /// The shaded area between the oversold and overbought levels; callbacks for the levels,
        /// fill and clipping test it for null.
        /// </summary>
        internal Band band;
        /// <summary>
        /// Assigned from the chart's main X axis in CompleteWithChart, before the series and band
        /// are created on it.
        /// </summary>
        internal AxisX axisX;
        internal ValueLabelLine last_value_data_label;
        /// <summary>
        /// Number of leading source bars that have no indicator value. It is recomputed by every
        /// CalculateIndicator call and is 0 before the first one.
        /// </summary>
        internal int first_value_index;

        private const string default_title = "CCI";

        private void InitializeSeriesAndAxes()
        {
            // axisX must already be assigned; yAxisSeg is this indicator's segment axis, shared by
            // the series, band and label.
            pointLineSeries = new PointLineSeries(OwnerView, axisX, yAxisSeg);
            pointLineSeries.LineStyle.Width = LineWidth;
            pointLineSeries.Title.Text = Title;
            // Tag links the chart series back to this indicator.
            pointLineSeries.Tag = this;
            OwnerView.PointLineSeries.Add(pointLineSeries);
                        
            // The band uses the same axes as the series so that its levels line up with the
            // plotted values.
            band = new Band(OwnerView, axisX, yAxisSeg);
            // With the band bound to the Y axis, the two values given to SetValues are Y levels,
            // here OversoldLevel then OverboughtLevel.
            band.Binding = AxisBinding.YAxis;
            band.SetValues(OversoldLevel, OverboughtLevel);
            // The band is filled with a flat FillColor, left out of the legend and not adjustable
            // by the user.
            band.Fill.GradientFill = GradientFill.Solid;
            band.Fill.Color = FillColor;
            band.ShowInLegendBox = false;
            band.AllowUserInteraction = false;
            // Tag links the band back to this indicator.
            band.Tag = this;            
            OwnerView.Bands.Add(band);          

            // The series and band start with the same clipping setting, which the
            // LimitYToStackSegment callback later updates together.
            pointLineSeries.LimitYToStackSegment = band.LimitYToStackSegment = this.LimitYToStackSegment;

            // Apply styling.
            ChartRoutines.UpdateLineAndPointStyle(pointLineSeries, LineWidth, LineColor);
            // Only the axis title is set here; no Y range is applied to the segment axis in this
            // method.
            yAxisSeg.Title.Text = Title;
            
            // Create a label to show the last value of the indicator. 
            last_value_data_label = new ValueLabelLine(OwnerChart, axisX, yAxisSeg);
            last_value_data_label.SetValueLabelStyle(LineColor);
            // The label starts hidden when the series is clipped to its segment.
            last_value_data_label.SetHidden(this.LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(last_value_data_label);
            
            // The indicator is flagged initialized only after the series, band and label all
            // exist.
            IsInitialized = true;
        }
        #endregion


        #region Private Methods

        internal override void CompleteWithChart(TradingChart chart)
        {
            // The base completion runs first so that OwnerChart and OwnerView exist before the
            // axis is read and the chart objects are created.
            base.CompleteWithChart(chart);
            axisX = OwnerChart.xAxisMain;
            InitializeSeriesAndAxes();
        }

        internal override void OnRemove()
        {
            // Each object is taken out of the collection it was added to and then disposed. The
            // label is closed, and base.OnRemove runs last.
            OwnerView.PointLineSeries.Remove(pointLineSeries);
            pointLineSeries.Dispose();

            OwnerView.Bands.Remove(band);
            band.Dispose();

            last_value_data_label.Close();       
        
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
        /// Gets calculated Commodity Channel Index values, the array consists of one array containing the values.
        /// The indicator data can also be accessed via <see cref="Indicator.TradingChart"/> and <see cref="Indicator.XAxis"/>. <see cref="SegmentIndicator.Segment"/>
        /// is null if software indicator was used to calculate the returned values.
        /// </summary>		
        /// <returns>A two dimensional array containing the calculated Commodity Channel Index values.</returns>
        public override double[][] GetIndicatorValues()
        {
            // The plotted Y values are wrapped in a single-element outer array, so dependents that
            // use this indicator as a source read index 0.
            return new double[][] { pointLineSeries.GetYValues() };
        }        
        #endregion


        #region From Segment Indicator

        internal double[] CalculateIndicator(double[] values, double[] highValues, double[] lowValues, int periodCount)
        {
            // The input priority is a source indicator's output, then the chosen OHLC field of the
            // current chart data, then the passed values. highValues and lowValues always go to
            // the routine as given. This keeps the passed array's length from before any
            // replacement.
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

                // The source's offset is inherited so that these points align with the bars the
                // source's values came from.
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

            // The chosen main values and the high and low arrays are passed together with the
            // period.
            double[] indicator_values = TechnicalAnalysisRoutines.CalculateCommodityChannelIndex
                (
                    values,
                    highValues,
                    lowValues,
                    periodCount
                );

            if (indicator_values != null)
            {
                // For example, 100 passed values and 81 results give first_value_index 19, so the
                // first result belongs to bar 19.
                first_value_index = indexDiffFix - indicator_values.Length;
            }
            else
            {
                // Without a result there is no warm-up offset.
                first_value_index = 0;
            }

            return indicator_values;
        }

        internal void UpdateIndicatorSeries(double[] xValues, double[] yValues)
        {
            // The series is cleared first so that every update rebuilds the whole line instead of
            // adding to it.
            pointLineSeries.Clear();

            if (xValues != null && yValues != null)
            {
                // yValues.Length X entries are read from the offsets on, so xValues must be that much longer.
                double[] arg_x_values = new double[yValues.Length];
                for (int i = 0; i < yValues.Length; i++)
                {
                    // Each point takes the X the warm-up offset plus the source offset on, so the
                    // point at index i plots at bar i + first_value_index + source_length_diff.
                    arg_x_values[i] = xValues[i + first_value_index + indicatorOffset];
                }
                pointLineSeries.AddPoints(arg_x_values, yValues, false);
                
                // The label shows the last Y value, which is the newest point.
                last_value_data_label.SetValue(yValues[yValues.Length - 1]);
            }
            else
            {
                // When either array is null, the label is given double.MaxValue.
                last_value_data_label.SetValue(double.MaxValue);
            }            

            // Update dependent indicators.
            foreach (Indicator indicator in OwnerChart.Indicators)
            {
                // Each indicator on the chart is handed this one as the changed indicator.
                indicator.SignalDataChange(this);
            }
            
            this.PerformReset();
        }

        internal override void SetValueLabelStyle(ValueLabelType labelType)
        {            
            // The label type is forwarded to the value label built in InitializeSeriesAndAxes.
            last_value_data_label.ConfigValueLabelType(labelType);
        }
        #endregion
        #endregion


        #region Public Properties

        #region From Segment Indicator

        /// <name>ElvaRo.WPF.Trader.TechnicalIndicators.CommodityChannelIndex.PeriodCount</name>		
        /// <summary>
        /// Gets or sets the value of PeriodCount.
        /// </summary>		
        [Description("The number of time periods used in the Commodity Channel Index calculation, set to 20 periods by default.")]				
        [DefaultValue(typeof(int), "20")]					
        public int PeriodCount
        {            
            get
            {
                return (int)this.GetValue(PeriodCountProperty);
            }
            set
            {
                // SetValue triggers the change callback, which raises values below 1 to 1 and
                // requests recalculation once the indicator is attached.
                this.SetValue(PeriodCountProperty, value);
            }
        }

        /// <name>ElvaRo.WPF.Trader.TechnicalIndicators.CommodityChannelIndex.LineColor</name>		
        /// <summary>
        /// Get or sets the value of LineColor. 
        /// </summary>
        [Description("Gets or sets the color of the Commodity Channel Index line.")]				
        public Color LineColor
        {           
            get
            {
                return (Color)this.GetValue(LineColorProperty);
            }
            set
            {
                // Once the indicator is attached, the callback restyles the line and the value
                // label with this color.
                this.SetValue(LineColorProperty, value);
            }
        }

        /// <name>ElvaRo.WPF.Trader.TechnicalIndicators.CommodityChannelIndex.LineWidth</name>		
        /// <summary>
        /// Get or sets the value of LineWidth. 
        /// </summary>
        [Description("Gets or sets the width of the Commodity Channel Index line.")]					
        [DefaultValue(typeof(double), "2")]			
        public double LineWidth
        {            
            get
            {
                return (double)this.GetValue(LineWidthProperty);
            }
            set
            {
                // Once the indicator is attached, the callback restyles the line with this width
                // and the current color.
                this.SetValue(LineWidthProperty, value);
            }
        }

        /// <name>ElvaRo.WPF.Trader.TechnicalIndicators.CommodityChannelIndex.OverboughtLevel</name>		
        /// <summary>
        /// Gets or sets the value of OverboughtLevel.
        /// </summary>		
        [Description("Overbought level. Values above this are considered overbought. Default value is 100.")]				
        [DefaultValue(typeof(double), "100")]			
        public double OverboughtLevel
        {
            get
            {
                return (double)GetValue(OverboughtLevelProperty);
            }
            set
            {
                // This becomes the band's upper edge through the change callback, paired with the
                // current OversoldLevel.
                SetValue(OverboughtLevelProperty, value);
            }
        }

        /// <name>ElvaRo.WPF.Trader.TechnicalIndicators.CommodityChannelIndex.OversoldLevel</name>		
        /// <summary>
        /// Gets or sets the value of OversoldLevel.
        /// </summary>		
        [Description("Oversold level. Values below this are considered oversold. Default value is -100.")]				
        [DefaultValue(typeof(double), "-100")]						
        public double OversoldLevel
        {
            get
            {
                return (double)GetValue(OversoldLevelProperty);
            }
            set
            {
                // This becomes the band's lower edge through the change callback, paired with the
                // current OverboughtLevel.
                SetValue(OversoldLevelProperty, value);
            }
        }

        /// <name>ElvaRo.WPF.Trader.TechnicalIndicators.CommodityChannelIndex.FillColor</name>		
        /// <summary>
        /// Get or sets the value of FillColor. 
        /// </summary>
        [Description("Gets or sets the color of the area between overbought and oversold levels.")]				
        public Color FillColor
        {
            get
            {
                return (Color)this.GetValue(FillColorProperty);
            }
            set
            {
                // Once the band exists, the change callback applies this color to its fill.
                this.SetValue(FillColorProperty, value);
            }
        }

        /// <name>ElvaRo.WPF.Trader.TechnicalIndicators.CommodityChannelIndex.LimitYToStackSegment</name>		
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
                // The default of true clips both the series and the band to the segment and hides
                // the last-value label.
                this.SetValue(LimitYToStackSegmentProperty, value);
            }
        }

        #endregion
        #endregion
    }
}

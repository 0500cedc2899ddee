/*
 * Draws the linear regression intercept and forecast as two line series in a chart segment, each
 * with a value label. No chart objects exist after construction: CompleteWithChart takes the main
 * X axis from the owning chart and then CreateSeries builds both series and labels. After that,
 * ConnectPoints replaces the plotted data and updates the labels. The dependency-property
 * callbacks restyle the existing series and skip all work until the series exist. OnRemove
 * releases the series and labels that CreateSeries created.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Trader.Routines;
using System.ComponentModel;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    /// <summary>
    /// Represents the Linear Regression (slope + intercept).
    /// </summary>
    public class LinearRegressionIF : SegmentIndicator
    {
        /// <summary>
        /// Both series plot against the chart's main X axis and this segment's yAxisSeg, and both
        /// are registered in OwnerView.PointLineSeries.
        /// </summary>
        internal PointLineSeries s_regIntercept, s_regForecast;
        internal AxisX axisX;
        const string indicatorType = "LR Intercept";
        /// <summary>
        /// There is one value label per series, each colored like its line and added to the chart's
        /// volumeGridLines.
        /// </summary>
        internal ValueLabelLine YAnnotation_regIntercept, YAnnotation_regForecast;

        /// <summary>
        /// ConnectPoints adds this to every raw X value, and GetFirstPointIndex returns it for both
        /// series; only its initial value of 0 is set here.
        /// </summary>
        internal int firstValueIndex = 0;




        /// <summary>
        /// Only the title and the two colors are set here; the series and labels are built later in
        /// CompleteWithChart.
        /// </summary>
        public LinearRegressionIF()
            : base(null, null)
        {
            Title = "Linear Regression";

            this.LineColorIntercept = Definitions.AppearanceSettings.IndicatorCyan;
            this.LineColorForecast = Definitions.AppearanceSettings.IndicatorRed;

        }
      
        //Create intercept and forecast series
        void CreateSeries()
        {
            //LR intercept
            s_regIntercept = new PointLineSeries(OwnerView, axisX, yAxisSeg);
            // CreateSeries needs axisX, OwnerView and OwnerChart to be ready, so it is called only
            // after them in CompleteWithChart; the series reads its width from the current
            // LineWidth value.
            s_regIntercept.LineStyle.Width = LineWidth;
            s_regIntercept.Title.Text = Title;
            s_regIntercept.Tag = this;
            OwnerView.PointLineSeries.Add(s_regIntercept);

            //LR forecast
            s_regForecast = new PointLineSeries(OwnerView, axisX, yAxisSeg);
            s_regForecast.LineStyle.Width = LineWidth;
            s_regForecast.Title.Text = "Linear Regression (forecast)";
            s_regForecast.Tag = this;
            OwnerView.PointLineSeries.Add(s_regForecast);

            // The chained assignment copies the current LimitYToStackSegment value into both
            // series; later changes arrive through limitYToStackSegmentChanged.
            s_regIntercept.LimitYToStackSegment = s_regForecast.LimitYToStackSegment = LimitYToStackSegment;


            // These are the same styling calls that the color and width callbacks repeat later, so
            // the series starts out matching the current property values.
            ChartRoutines.UpdateLineAndPointStyle(s_regIntercept, LineWidth, LineColorIntercept);
            ChartRoutines.UpdateLineAndPointStyle(s_regForecast, LineWidth, LineColorForecast);


            // This sets the initial Y range of the segment before any data has been connected.
            yAxisSeg.SetRange(0.0, 100.0);
            yAxisSeg.Title.Text = "Linear regression";

            YAnnotation_regIntercept = new ValueLabelLine(OwnerChart, axisX, yAxisSeg);   //Y annotation
            YAnnotation_regIntercept.SetValueLabelStyle(LineColorIntercept);
            // The label's hidden flag takes the same value as LimitYToStackSegment, which is true
            // by default.
            YAnnotation_regIntercept.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(YAnnotation_regIntercept);

            YAnnotation_regForecast = new ValueLabelLine(OwnerChart, axisX, yAxisSeg);   //Y annotation - forecast
            YAnnotation_regForecast.SetValueLabelStyle(LineColorForecast);
            YAnnotation_regForecast.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(YAnnotation_regForecast);

            // This flag is set only after both series and both labels exist.
            IsInitialized = true;
        }


        internal override void CompleteWithChart(TradingChart chart)
        {
            // The base call runs first, because the following steps read OwnerChart and then build
            // objects on OwnerView and OwnerChart.
            base.CompleteWithChart(chart);

            axisX = OwnerChart.xAxisMain;

            // This must come after axisX is assigned, because the series and label constructors
            // take axisX.
            CreateSeries();

        }


        internal override void OnRemove()
        {
            // Each series is removed from the view's collection before it is disposed;
            // base.OnRemove runs only after this indicator's own objects are released.
            OwnerView.PointLineSeries.Remove(s_regIntercept);
            s_regIntercept.Dispose();

            OwnerView.PointLineSeries.Remove(s_regForecast);
            s_regForecast.Dispose();

            YAnnotation_regIntercept.Close();
            YAnnotation_regForecast.Close();

            base.OnRemove();
        }


        internal override string GetSeriesTitle(SeriesBaseXY serie)
        {
            // This is a reference comparison, so any series other than the forecast, including the
            // intercept, gets Title.
            if (serie == s_regForecast)
                return "Linear Regression (forecast)";

            return Title;
        }


        internal override int GetFirstPointIndex(SeriesBaseXY serie = null)
        {
            // The serie argument is ignored, so both series report the same first index.
            return firstValueIndex;
        } 






        /// <summary>
        /// Gets the underlying indicator values.
        /// </summary>
        /// <returns name="arrLRIntercept">LR intercept values.</returns>
        /// <returns name="arrLRForecast">LR forecast values.</returns>
        public override double[][] GetIndicatorValues()
        {
            //Get LR intercept points
            double[] arrLRIntercept = s_regIntercept.GetYValues();
            // Both arrays are read back from the series, so they hold whatever the last
            // ConnectPoints plotted; index 0 of the result is the intercept and index 1 is the
            // forecast.
            double[] arrLRForecast = s_regForecast.GetYValues();

            return new double[][] { arrLRIntercept, arrLRForecast };
        }

        /// <summary>
        /// Expects arrX to be at least as long as arrLRIntercept and the intercept and forecast
        /// arrays to be non-empty, since the last element of each is read.
        /// </summary>
        internal void ConnectPoints(double[] arrX, double[] arrLRIntercept, double[] arrLRForecast)
        {
            // Both series are cleared first, so a call with any null argument leaves them empty.
            s_regIntercept.Clear();            
            s_regForecast.Clear();


            if (arrX != null && arrLRIntercept != null && arrLRForecast != null)
            {
                // The X array is sized to the intercept array, and the same shifted X values are
                // used for both series.
                double[] displX = new double[arrLRIntercept.Length];
                for (int c = 0; c < arrLRIntercept.Length; c++)
                    displX[c] = arrX[c] + firstValueIndex + indicatorOffset;

                s_regIntercept.AddPoints(displX, arrLRIntercept, false);
                s_regForecast.AddPoints(displX, arrLRForecast, false);
                
                // Each label shows the last value of its own array.
                YAnnotation_regIntercept.SetValue(arrLRIntercept[arrLRIntercept.Length-1]);
                YAnnotation_regForecast.SetValue(arrLRForecast[arrLRForecast.Length-1]);
            }
            else
            {
                // When any argument is null, both labels get double.MaxValue instead of a data
                // value.
                YAnnotation_regIntercept.SetValue(double.MaxValue);                
                YAnnotation_regForecast.SetValue(double.MaxValue);                
            }

            //Redraw Indicators
            foreach (Indicator i in OwnerChart.Indicators)
                i.SignalDataChange(this);

            // This runs only after every indicator on the chart, this one included, has been
            // signalled that this indicator's data changed.
            PerformReset();
        }


        internal override void SetValueLabelStyle(ValueLabelType vlt)
        {
            // Both labels receive the same label type.
            YAnnotation_regIntercept.ConfigValueLabelType(vlt);
            YAnnotation_regForecast.ConfigValueLabelType(vlt);
        }








        /// <summary>
        /// Indicator line color.
        /// </summary>
        [Description("Gets or sets the color of the Linear Regression Intercept line.")]
        public System.Windows.Media.Color LineColorIntercept
        {
            get { return (System.Windows.Media.Color)GetValue(LineColorInterceptProperty); }
            set { SetValue(LineColorInterceptProperty, value); }
        }

        /// <summary>
        /// The metadata default is IndicatorCyan, the same color the constructor assigns.
        /// </summary>
        public static readonly DependencyProperty LineColorInterceptProperty =
            DependencyProperty.Register("LineColorIntercept", typeof(System.Windows.Media.Color), typeof(LinearRegressionIF),
            new PropertyMetadata(Definitions.AppearanceSettings.IndicatorCyan, new PropertyChangedCallback(lineColorInterceptChanged)));

        private static void lineColorInterceptChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LinearRegressionIF instance = (LinearRegressionIF)d;

            // The property can change before CompleteWithChart creates the series, so styling is
            // skipped then; CreateSeries later reads the current value. Only the intercept series
            // is checked, because the two series are created together.
            if (instance.s_regIntercept == null)    //Not created yet
                return;

            instance.Begin_InternalChange(delegate
                //Set line color 
                {
                    // The new color comes from e.NewValue and the width from the current
                    // LineWidth; the label is recolored to match.
                    ChartRoutines.UpdateLineAndPointStyle(instance.s_regIntercept, instance.LineWidth, (System.Windows.Media.Color)e.NewValue);                    
                    instance.YAnnotation_regIntercept.SetValueLabelStyle((System.Windows.Media.Color)e.NewValue);

                    //Update Indicator
                    instance.Update(IndicatorUpdateFlags.Appearance);
                });
        }






        /// <summary>
        /// Indicator line color.
        /// </summary>
        [Description("Gets or sets the color of the Linear Regression Forecast line.")]
        public System.Windows.Media.Color LineColorForecast
        {
            get { return (System.Windows.Media.Color)GetValue(LineColorForecastProperty); }
            set { SetValue(LineColorForecastProperty, value); }
        }

        /// <summary>
        /// The metadata default is IndicatorRed, matching the constructor.
        /// </summary>
        public static readonly DependencyProperty LineColorForecastProperty =
            DependencyProperty.Register("LineColorForecast", typeof(System.Windows.Media.Color), typeof(LinearRegressionIF),
            new PropertyMetadata(Definitions.AppearanceSettings.IndicatorRed, new PropertyChangedCallback(lineColorForecastChanged)));

        private static void lineColorForecastChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LinearRegressionIF instance = (LinearRegressionIF)d;

            // This skips styling until CreateSeries has run; the same reasoning applies as in the
            // intercept callback.
            if (instance.s_regForecast == null)    //Not created yet
                return;

            instance.Begin_InternalChange(delegate
                //Set line color 
                {
                    // The forecast line and its label take the new color, and the intercept is
                    // left untouched.
                    ChartRoutines.UpdateLineAndPointStyle(instance.s_regForecast, instance.LineWidth, (System.Windows.Media.Color)e.NewValue);                    
                    instance.YAnnotation_regForecast.SetValueLabelStyle((System.Windows.Media.Color)e.NewValue);

                    //Update Indicator
                    instance.Update(IndicatorUpdateFlags.Appearance);
                });
        }








        /// <summary>
        /// Indicator line width.
        /// </summary>
        [Description("Gets or sets the width of the Linear Regression Intercept and Forecast lines.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }

        /// <summary>
        /// Dependency property for LineWidth.
        /// </summary>        
        public static readonly DependencyProperty LineWidthProperty =
            DependencyProperty.Register("LineWidth", typeof(double), typeof(LinearRegressionIF),
            new PropertyMetadata(2.0, new PropertyChangedCallback(lineWidthChanged)));

        private static void lineWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LinearRegressionIF instance = (LinearRegressionIF)d;

            // Both series are checked, because this callback restyles both of them.
            if (instance.s_regIntercept == null || instance.s_regForecast == null)
                return;

            instance.Begin_InternalChange(delegate
            {
                // The width comes from e.NewValue, and each series keeps its own color by
                // re-reading its color property.
                ChartRoutines.UpdateLineAndPointStyle(instance.s_regIntercept, (double)e.NewValue, instance.LineColorIntercept);
                ChartRoutines.UpdateLineAndPointStyle(instance.s_regForecast, (double)e.NewValue, instance.LineColorForecast);

                instance.Update(IndicatorUpdateFlags.Appearance);
            });
        }










        /// <summary>
        /// Indicator position.
        /// </summary>
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }

        /// <summary>
        /// The default of true means both series are clipped to their segment and both labels get
        /// the hidden flag.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty =
            DependencyProperty.Register("LimitYToStackSegment", typeof(bool), typeof(LinearRegressionIF),
            new PropertyMetadata(true, new PropertyChangedCallback(limitYToStackSegmentChanged)));

        private static void limitYToStackSegmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LinearRegressionIF instance = (LinearRegressionIF)d;

            // This skips the change until the series exist; CreateSeries copies the value itself.
            if (instance.s_regIntercept == null || instance.s_regForecast == null)    //Not created yet
                return;

            instance.Begin_InternalChange(delegate
            {
                //Set new value
                instance.s_regIntercept.LimitYToStackSegment = 
                instance.s_regForecast.LimitYToStackSegment = (bool)e.NewValue;

                // Each label's hidden flag follows the same bool that is assigned to the series.
                instance.YAnnotation_regIntercept.SetHidden((bool)e.NewValue);
                instance.YAnnotation_regForecast.SetHidden((bool)e.NewValue);

                //Update Indicator
                instance.Update(IndicatorUpdateFlags.Appearance);
            });
        }
    }
}

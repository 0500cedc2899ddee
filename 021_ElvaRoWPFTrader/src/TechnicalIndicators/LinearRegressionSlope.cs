/*
 * Draws the linear regression slope as one line series in a chart segment, with one value label.
 * CompleteWithChart takes the main X axis from the owning chart and then calls CreateSeries to
 * build the series and label. ConnectPoints replaces the plotted points and sets the label to the
 * last value. The dependency-property callbacks restyle the series once it exists and otherwise
 * return early. OnRemove disposes the series and closes the label.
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
    /// Represents the Linear Regression Slope.
    /// </summary>
    public class LinearRegressionSlope : SegmentIndicator
    {
        //Fields
        internal PointLineSeries s_regSlope;
        /// <summary>
        /// The series plots against the chart's main X axis and this segment's yAxisSeg.
        /// </summary>
        internal AxisX axisX;
        const string indicatorType = "LR Slope";
        /// <summary>
        /// The value label is added to the chart's volumeGridLines and is colored like the line.
        /// </summary>
        internal ValueLabelLine YAnnotation;


        /// <summary>
        /// Only the title and the color are set here; the chart objects come from
        /// CompleteWithChart.
        /// </summary>
        public LinearRegressionSlope()
            : base(null, null)
        {
            Title = "Linear Regression Slope";

            this.LineColor = Definitions.AppearanceSettings.IndicatorSignalDark;

        }      

        void CreateSeries()
        {

            // This needs axisX, OwnerView and OwnerChart, so it runs only after them in
            // CompleteWithChart.
            s_regSlope = new PointLineSeries(OwnerView, axisX, yAxisSeg);
            s_regSlope.LineStyle.Width = LineWidth;
            s_regSlope.Title.Text = Title;
            s_regSlope.Tag = this;
            OwnerView.PointLineSeries.Add(s_regSlope);

            // The current clipping setting is copied once here; later changes go through
            // limitYToStackSegmentChanged.
            s_regSlope.LimitYToStackSegment = LimitYToStackSegment;


            // This is the same styling call that the color and width callbacks repeat.
            ChartRoutines.UpdateLineAndPointStyle(s_regSlope, LineWidth, LineColor);
           

            yAxisSeg.SetRange(0.0, 100.0); //Y is bounded by default
            yAxisSeg.Title.Text = Title;

                                
            // The label's hidden flag takes the LimitYToStackSegment value, which is true by
            // default.
            YAnnotation = new ValueLabelLine(OwnerChart, axisX, yAxisSeg);   //Y annotation
            YAnnotation.SetValueLabelStyle(LineColor);            
            YAnnotation.SetHidden(LimitYToStackSegment);
            OwnerChart.volumeGridLines.Add(YAnnotation);
            

            //Need to update Stack's size because the Annotation changes it's width            
            IsInitialized = true;   
        }

        internal override void CompleteWithChart(TradingChart chart)
        {
            // The base call runs first, because axisX is read from OwnerChart next.
            base.CompleteWithChart(chart);

            axisX = OwnerChart.xAxisMain;

            // This must come after axisX is set, because the series and label constructors take
            // it.
            CreateSeries();          
        }



        internal override void OnRemove()
        {
            // The series leaves the view's collection before it is disposed; base.OnRemove runs
            // last.
            OwnerView.PointLineSeries.Remove(s_regSlope);
            s_regSlope.Dispose();

            YAnnotation.Close();

            base.OnRemove();
        }



        internal override string GetSeriesTitle(SeriesBaseXY serie)
        {
            // There is only one series, so every query gets Title.
            return Title;
        }


        internal override int GetFirstPointIndex(SeriesBaseXY serie = null)
        {
            // The serie argument is ignored and the shared index is returned.
            return firstValueIndex;
        } 






        /// <summary>
        /// ConnectPoints adds this to every raw X value; only its initial value of 0 is set here.
        /// </summary>
        internal int firstValueIndex = 0;

        /// <summary>
        /// Gets the underlying indicator values.
        /// </summary>
        /// <returns name="arrLRSlope">Values for LR slope.</returns>
        public override double[][] GetIndicatorValues()
        {
            //Get LR slope points
            double[] arrLRSlope = s_regSlope.GetYValues();            

            // The result has a single inner array, read back from the series as last plotted.
            return new double[][] { arrLRSlope };
        }

        /// <summary>
        /// Expects arrX to be at least as long as arrLR, and arrLR to be non-empty, since its last
        /// element is read.
        /// </summary>
        internal void ConnectPoints(double[] arrX, double[] arrLR)
        {
            // The series is cleared first, so a null argument leaves it empty.
            s_regSlope.Clear();
 
            if (arrX != null && arrLR != null)
            {
                double[] displX = new double[arrLR.Length];
                for (int c = 0; c < arrLR.Length; c++)
                    displX[c] = arrX[c] + firstValueIndex + indicatorOffset;

                s_regSlope.AddPoints(displX, arrLR, false);
             
                YAnnotation.SetValue(arrLR[arrLR.Length-1]);
            }
            else
            {                
                // A null argument sets the label to double.MaxValue instead of a data value.
                YAnnotation.SetValue(double.MaxValue);
            }

            //Redraw Indicators
            foreach (Indicator i in OwnerChart.Indicators)
                i.SignalDataChange(this);

            // This runs after every indicator on the chart, this one included, has been signalled
            // that this indicator's data changed.
            PerformReset();
        }


        internal override void SetValueLabelStyle(ValueLabelType vlt)
        {                        
            YAnnotation.ConfigValueLabelType(vlt);
        }






        /// <summary>
        /// Indicator line color.
        /// </summary>
        [Description("Gets or sets the color of the Linear Regression Slope line.")]
        public System.Windows.Media.Color LineColor
        {
            get { return (System.Windows.Media.Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }

        /// <summary>
        /// The metadata default is IndicatorSignalDark, the same color the constructor assigns.
        /// </summary>
        public static readonly DependencyProperty LineColorProperty =
            DependencyProperty.Register("LineColor", typeof(System.Windows.Media.Color), typeof(LinearRegressionSlope),
            new PropertyMetadata(Definitions.AppearanceSettings.IndicatorSignalDark, new PropertyChangedCallback(lineColorChanged)));

        private static void lineColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LinearRegressionSlope instance = (LinearRegressionSlope)d;

            // The property can change before CreateSeries runs, so styling is skipped;
            // CreateSeries later reads the current value.
            if (instance.s_regSlope == null)    //Not created yet
                return;

            instance.Begin_InternalChange(delegate
                //Set line color 
                {
                    // The color comes from e.NewValue and the width from the current LineWidth;
                    // the label is recolored too.
                    ChartRoutines.UpdateLineAndPointStyle(instance.s_regSlope, instance.LineWidth, (System.Windows.Media.Color)e.NewValue);                    
                    instance.YAnnotation.SetValueLabelStyle((System.Windows.Media.Color)e.NewValue);

                    //Update Indicator
                    instance.Update(IndicatorUpdateFlags.Appearance);
                });
        }








        /// <summary>
        /// Indicator line width.
        /// </summary>
        [Description("Gets or sets the width of the Linear Regression Slope line.")]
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
            DependencyProperty.Register("LineWidth", typeof(double), typeof(LinearRegressionSlope),
            new PropertyMetadata(2.0, new PropertyChangedCallback(lineWidthChanged)));

        private static void lineWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LinearRegressionSlope instance = (LinearRegressionSlope)d;

            if (instance.s_regSlope == null)
                return;

            instance.Begin_InternalChange(delegate
            {
                // The width comes from e.NewValue and the color is re-read from LineColor.
                ChartRoutines.UpdateLineAndPointStyle(instance.s_regSlope, (double)e.NewValue, instance.LineColor);
               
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

        public static readonly DependencyProperty LimitYToStackSegmentProperty =
            DependencyProperty.Register("LimitYToStackSegment", typeof(bool), typeof(LinearRegressionSlope),
            new PropertyMetadata(true, new PropertyChangedCallback(limitYToStackSegmentChanged)));

        private static void limitYToStackSegmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LinearRegressionSlope instance = (LinearRegressionSlope)d;

            // This skips the change until the series exists.
            if (instance.s_regSlope == null)    //Not created yet
                return;

            instance.Begin_InternalChange(delegate
            {
                //Set new value
                instance.s_regSlope.LimitYToStackSegment = (bool)e.NewValue;
                // The label's hidden flag follows the same bool that is assigned to the series.
                instance.YAnnotation.SetHidden((bool)e.NewValue);
                                

                //Update Indicator
                instance.Update(IndicatorUpdateFlags.Appearance);
            });
        }
    }
}

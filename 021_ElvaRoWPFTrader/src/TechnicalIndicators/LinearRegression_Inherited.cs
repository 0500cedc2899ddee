/*
 * Exposes the LinearRegression settings as WPF dependency properties and reacts when they change.
 * Every callback returns early until linearRegressionSeries exists, so values set before the chart
 * attaches are read later, when the objects are built or the values calculated. The period count
 * requests a data update. Color, width and clipping restyle the existing series and label inside
 * Begin_InternalChange and then request an appearance update.
 */
using ElvaRo.WPF.Trader.Routines;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    public partial class LinearRegression
    {
        [Description("The number of time periods in Linear Regression calculations.")]
        [DefaultValue(typeof(int), "14")]
        public int PeriodCount
        {
            get { return (int)GetValue(PeriodCountProperty); }
            set { SetValue(PeriodCountProperty, value); }
        }
        /// <summary>
        /// Values below 1 are raised to 1. The nested set re-runs this callback with 1, and the
        /// data update below is still requested afterwards.
        /// </summary>
        private static void PropertyChangedCallback_PeriodCount(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            LinearRegression target = ((LinearRegression)obj);

            // Not yet attached. The stored value is used once the indicator calculates.
            if (target.linearRegressionSeries == null)
            {
                return;
            }

            int newValue = (int)args.NewValue;
            if (newValue < 1)
            {
                target.PeriodCount = 1;
            }

            target.Update(IndicatorUpdateFlags.Data);
        }


        [Description("Gets or sets the color of the " + INDICATOR_NAME + " line.")]
        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }
        /// <summary>
        /// Applies the new color to both the line and the value label and keeps the current width.
        /// </summary>
        private static void PropertyChangedCallback_LineColor(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            LinearRegression target = ((LinearRegression)obj);

            if (target.linearRegressionSeries == null)
            {
                return;
            }

            target.Begin_InternalChange(() =>
            {
                // Update.
                ChartRoutines.UpdateLineAndPointStyle(target.linearRegressionSeries, target.LineWidth, (Color)args.NewValue);
                target.indicatorLabelInternal.SetValueLabelStyle((Color)args.NewValue);

                // Update line.
                target.Update(IndicatorUpdateFlags.Appearance);
            });
        }


        [Description("Gets or sets the width of the " + INDICATOR_NAME + " line.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }
        /// <summary>
        /// Restyles the line with the new width and the current color; the value label is left as
        /// it is.
        /// </summary>
        private static void PropertyChangedCallback_LineWidth(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            LinearRegression target = ((LinearRegression)obj);

            if (target.linearRegressionSeries == null)
            {
                return;
            }

            target.Begin_InternalChange(() =>
            {
                // Update.
                ChartRoutines.UpdateLineAndPointStyle(target.linearRegressionSeries, (double)args.NewValue, target.LineColor);

                // Update line.
                target.Update(IndicatorUpdateFlags.Appearance);
            });
        }

        
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }
        /// <summary>
        /// Clipping and label visibility change together: when the line is clipped to its segment,
        /// the value label is hidden, as CreateObjects also does.
        /// </summary>
        private static void PropertyChangedCallback_LimitYToStackSegment(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            LinearRegression target = ((LinearRegression)obj);

            if (target.linearRegressionSeries == null)
            {
                return;
            }

            target.Begin_InternalChange(() =>
            {
                // Update.
                target.linearRegressionSeries.LimitYToStackSegment = (bool)args.NewValue;
                target.indicatorLabelInternal.SetHidden((bool)args.NewValue);

                // Update line.
                target.Update(IndicatorUpdateFlags.Appearance);
            });
        }
    }
}

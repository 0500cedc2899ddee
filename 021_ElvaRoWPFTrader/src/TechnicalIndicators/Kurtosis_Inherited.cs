/*
 * Exposes the Kurtosis settings as WPF dependency properties and reacts when they change. Each
 * change callback does nothing until kurtosisSeries exists, so values set before the chart
 * attaches are read later, when the objects are built or the values calculated. Period count,
 * moving average type and excess display request a data update. Color, width and clipping restyle
 * the existing series and label inside Begin_InternalChange and then request an appearance update.
 */
using ElvaRo.WPF.Trader.Routines;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
    public partial class Kurtosis
    {
        [Description("The number of time periods in the " + nameof(Kurtosis) + " calculations, set to 20 periods by default.")]
        [DefaultValue(typeof(int), "20")]
        public int PeriodCount
        {
            get { return (int)GetValue(PeriodCountProperty); }
            set { SetValue(PeriodCountProperty, value); }
        }
        /// <summary>
        /// Values below 1 are raised to 1. Setting the property from inside its own callback
        /// re-runs this callback with 1, and the data update below is still requested afterwards.
        /// </summary>
        private static void PropertyChangedCallback_PeriodCount(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            Kurtosis target = ((Kurtosis)obj);

            // Not yet attached. The value stays stored and is read when the indicator calculates.
            if (target.kurtosisSeries == null)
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


        [Description("Gets or sets which moving average is used during " + nameof(Kurtosis) + " calculations.")]
        [DefaultValue(DEFAULT_MOVINGAVERAGETYPE)]
        public MovingAverageType MovingAverageType
        {
            get { return (MovingAverageType)GetValue(MovingAverageTypeProperty); }
            set { SetValue(MovingAverageTypeProperty, value); }
        }
        /// <summary>
        /// Only requests a recalculation; CalculateKurtosisValues reads the new type from the
        /// property.
        /// </summary>
        private static void PropertyChangedCallback_MovingAverageType(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            Kurtosis target = ((Kurtosis)obj);

            if (target.kurtosisSeries == null)
            {
                return;
            }

            target.Update(IndicatorUpdateFlags.Data);
        }


        [Description("Gets or sets the color of the " + nameof(Kurtosis) + " line.")]
        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }
        /// <summary>
        /// Applies the new color to both the line and the value label and keeps the current line
        /// width.
        /// </summary>
        private static void PropertyChangedCallback_LineColor(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            Kurtosis target = ((Kurtosis)obj);

            if (target.kurtosisSeries == null)
            {
                return;
            }

            // Restyling and the appearance update run together inside Begin_InternalChange.
            target.Begin_InternalChange(() =>
            {
                // Update.
                ChartRoutines.UpdateLineAndPointStyle(target.kurtosisSeries, target.LineWidth, (Color)args.NewValue);
                target.indicatorLabelInternal.SetValueLabelStyle((Color)args.NewValue);

                // Update line.
                target.Update(IndicatorUpdateFlags.Appearance);
            });
        }


        [Description("Gets or sets the width of the " + nameof(Kurtosis) + " line.")]
        [DefaultValue(typeof(double), "2")]
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }
        /// <summary>
        /// Restyles the line with the new width and the current color; the value label is not
        /// touched.
        /// </summary>
        private static void PropertyChangedCallback_LineWidth(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            Kurtosis target = ((Kurtosis)obj);

            if (target.kurtosisSeries == null)
            {
                return;
            }

            target.Begin_InternalChange(() =>
            {
                // Update.
                ChartRoutines.UpdateLineAndPointStyle(target.kurtosisSeries, (double)args.NewValue, target.LineColor);

                // Update line.
                target.Update(IndicatorUpdateFlags.Appearance);
            });
        }


        [Description("Enable to show excess " + nameof(Kurtosis) + " values (" + nameof(Kurtosis) + " - 3).")]
        [DefaultValue(true)]
        public bool ShowAsExcessKurtosis
        {
            get { return (bool)GetValue(ShowAsExcessKurtosisProperty); }
            set { SetValue(ShowAsExcessKurtosisProperty, value); }
        }
        /// <summary>
        /// The -3 shift is applied only in UpdateData while it draws. A data update is therefore
        /// needed to redraw the line with or without the shift.
        /// </summary>
        private static void PropertyChangedCallback_ShowAsExcessKurtosis(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            Kurtosis target = ((Kurtosis)obj);

            if (target.kurtosisSeries == null)
            {
                return;
            }

            target.Update(IndicatorUpdateFlags.Data);
        }

        
        [Description("Indicator is clipped outside the segment it belongs to.")]
        [DefaultValue(true)]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }
        /// <summary>
        /// Clipping and label visibility change together: while the line is clipped to its segment,
        /// the value label is hidden.
        /// </summary>
        private static void PropertyChangedCallback_LimitYToStackSegment(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            Kurtosis target = ((Kurtosis)obj);

            if (target.kurtosisSeries == null)
            {
                return;
            }

            target.Begin_InternalChange(() =>
            {
                // Update.
                target.kurtosisSeries.LimitYToStackSegment = (bool)args.NewValue;
                // The same rule that CreateObjects applies when it first builds the label.
                target.indicatorLabelInternal.SetHidden((bool)args.NewValue);

                // Update line.
                target.Update(IndicatorUpdateFlags.Appearance);
            });
        }
    }
}

/*
 * Event data carrying a single value, AveragedHeight, for a Y axis gap change.
 */
using System.Windows;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    public class YAxisGapChangedEventArgs : ChartEventArgs
    {
        public double AveragedHeight;

        public YAxisGapChangedEventArgs() { }
    }
}

/*
 * Event data for a pending zoom: X and Y range change lists, a ByWheel flag and a Cancel flag for
 * handlers.
 */
using System.Collections.Generic;
using System.Windows;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    public class BeforeZoomingXYEventArgs : ChartEventArgs
    {
        public List<RangeChangeInfo> XRanges;
        public List<RangeChangeInfo> YRanges;
        public bool ByWheel;
        public bool Cancel;

        public BeforeZoomingXYEventArgs() { }
    }
}

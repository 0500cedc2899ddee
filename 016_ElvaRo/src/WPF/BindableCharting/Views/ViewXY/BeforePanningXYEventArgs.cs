/*
 * Event data for a pending pan: lists of X and Y range changes plus a Cancel flag for handlers to
 * set.
 */
using System.Collections.Generic;
using System.Windows;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    public class BeforePanningXYEventArgs : ChartEventArgs
    {
        public List<RangeChangeInfo> XRanges;
        public List<RangeChangeInfo> YRanges;
        public bool Cancel;

        public BeforePanningXYEventArgs() { }
    }
}

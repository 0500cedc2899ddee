/*
 * Event data after a pan, carrying X and Y ranges as RangeInfo lists rather than RangeChangeInfo
 * lists.
 */
using System.Collections.Generic;
using System.Windows;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    public class PannedXYEventArgs : ChartEventArgs
    {
        public List<RangeInfo> XRanges;
        public List<RangeInfo> YRanges;

        public PannedXYEventArgs() { }
    }
}

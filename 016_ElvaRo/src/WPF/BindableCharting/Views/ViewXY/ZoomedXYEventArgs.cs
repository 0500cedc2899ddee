/*
 * Event data after a zoom: X and Y ranges as RangeInfo lists plus a CancelRendering flag.
 */
using System.Collections.Generic;
using System.Windows;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    public class ZoomedXYEventArgs : ChartEventArgs
    {
        public List<RangeInfo> XRanges;
        public List<RangeInfo> YRanges;
        public bool CancelRendering;

        public ZoomedXYEventArgs() { }
    }
}

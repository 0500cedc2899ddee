using System;
using ElvaRo.WinForms.Charting.SeriesXY;

namespace ElvaRo.WinForms.Charting.SeriesXY
{
    /// <summary>Event arguments of <c>ValuesChanged</c> event in <c>BandSeries</c> (<see cref="Band.ValuesChanged"/>).</summary>
    public class ValuesChangedEventArgs : ChartEventArgs
    {
        /// <summary>Set true to cancel the value change.</summary>
        public bool CancelRendering;
        /// <summary>Reference to the band object being resized.</summary>
        public Band Band;
        /// <summary>
        /// NaN by default, so a handler that leaves it unset keeps the band's current beginning
        /// value.
        /// </summary>
        public double NewBeginValue = Double.NaN;
        /// <summary>
        /// NaN by default; left unset, the band's end value is not updated.
        /// </summary>
        public double NewEndValue = Double.NaN;
    }
}

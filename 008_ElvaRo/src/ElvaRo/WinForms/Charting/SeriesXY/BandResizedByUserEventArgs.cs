using System;
using ElvaRo.WinForms.Charting.SeriesXY;

namespace ElvaRo.WinForms.Charting.SeriesXY
{
    /// <summary>Event arguments of <c>BandResizedByUser</c> event in <c>BandSeries</c> (<see cref="Band.BandResizedByUser"/>).</summary>
    public class BandResizedByUserEventArgs : ChartEventArgs
    {
        /// <summary>Set true to cancel the resizing.</summary>
        public bool CancelRendering;
        /// <summary>Reference to the band object being resized.</summary>
        public Band Band;
        /// <summary>The value to set for the Band beginning. Set NaN to cancel updating.</summary>
        public double ValueBegin = Double.NaN;
        /// <summary>The value to set for the Band end. Set NaN to cancel updating.</summary>
        public double ValueEnd = Double.NaN;
    }
}

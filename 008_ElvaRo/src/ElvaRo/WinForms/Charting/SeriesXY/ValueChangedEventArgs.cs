using System;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting;

namespace ElvaRo.WinForms.Charting.SeriesXY
{
    /// <summary>Event arguments of <c>ValueChanged</c> event in <c>XYSeries</c> (<see cref="ConstantLine.ValueChanged"/>).</summary>
    public class ValueChangedEventArgs : ChartEventArgs
    {
        /// <summary>Set true to cancel the movement. In such case, the ConstantLine does not move.</summary>
        public bool CancelRendering;
        /// <summary>Reference to the ConstantLine which is being moved.</summary>
        public ConstantLine ConstantLine;
        /// <summary>The value which is about to be set for the ConstantLine. Set NaN to cancel the update.</summary>
        public double NewValue = Double.NaN;
    }
}

// AxisXYBase: joined from 016_ElvaRo/src/WPF/BindableCharting/Axes/AxisXYBase.cs (the 016_ElvaRo flavour's copy); 017 and 018 hold none.
// Adapted to this flavour: namespace ElvaRo.WPF.ChartingMVVM.
using System;
using System.ComponentModel;

namespace ElvaRo.WPF.ChartingMVVM.Axes
{
    /// <summary>
    /// Base class of the X and Y axes of ViewXY.
    /// </summary>
    [Serializable]
    [Description("Base class of the X and Y axes of ViewXY.")]
    public class AxisXYBase : AxisBase
    {
        // Joined from 016_ElvaRo/src/WPF/BindableCharting/Axes/AxisXYBase.cs: fields this class reads and never declared.
        internal AxisAction m_enumMouseActionState = AxisAction.Idle;
        [NonSerialized]
        internal bool m_bReversed;

        // 016's zoom fields: read by the ViewXY zoom code, m_bZoomingEnabled cleared by ZoomBar.
        [NonSerialized]
        internal bool m_bZoomingEnabled = true;

        [NonSerialized]
        internal double m_dZoomOrigin;
    }
}

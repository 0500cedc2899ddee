// LineAntiAliasingType: joined from 018_ElvaRoWPFChartingMVVM/src/LineAntiAliasingType.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 015 and 023 hold none.
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Line anti-aliasing type.
    /// </summary>
    [Description("Line anti-aliasing type.")]
    public enum LineAntiAliasingType
    {
        /// <summary>
        /// Normal QLAA.
        /// </summary>
        QLAA,
       /// <summary>
        /// Alternative LAA.
        /// </summary>
        ALAA,
    }
}

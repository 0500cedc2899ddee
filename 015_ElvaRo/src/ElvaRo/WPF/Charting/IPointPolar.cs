// IPointPolar: joined from 018_ElvaRoWPFChartingMVVM/src/IPointPolar.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 015 and 023 hold none.
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
    ///<summary>
    /// Point with Angle and Amplitude values.
    ///</summary>
    public interface IPointPolar : IPointRound
    {
        /// <summary>
        /// Angle value (degrees).
        /// </summary>
        [Description("Angle value (degrees).")]
        double Angle { get; set; }

        /// <summary>
        /// Amplitude.
        /// </summary>
        [Description("Amplitude.")]
        double Amplitude { get; set; }
    }
}

// Joined from 018_ElvaRoWPFChartingMVVM/src/IPointPolar.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
using System.ComponentModel;

namespace ElvaRo.WPF.BindableCharting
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

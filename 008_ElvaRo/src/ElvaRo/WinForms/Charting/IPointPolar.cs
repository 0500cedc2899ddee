using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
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

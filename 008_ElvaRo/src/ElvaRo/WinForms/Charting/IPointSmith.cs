using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
    ///<summary>
    /// Point with Angle and Amplitude values.
    ///</summary>
    public interface IPointSmith : IPointRound
    {
        /// <summary>
        /// Imaginary component.
        /// </summary>
        [Description("Imaginary component.")]
        double ImgValue { get; set; }

        /// <summary>
        /// RealValue component.
        /// </summary>
        [Description("RealValue component.")]
        double RealValue { get; set; }
    }
}

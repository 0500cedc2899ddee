// IPointSmith: joined from 018_ElvaRoWPFChartingMVVM/src/IPointSmith.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 015 and 023 hold none.
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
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

// Joined from 018_ElvaRoWPFChartingMVVM/src/IPointUnitCircle.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
using System.ComponentModel;

namespace ElvaRo.WPF.BindableCharting
{
    ///<summary>
    /// Point with X and Y values.
    ///</summary>
    public interface IPointUnitCircle : IPointRound
    {
        /// <summary>
        /// X direction coordinate.
        /// </summary>
        [Description("X direction coordinate.")]
        double X { get; set; }

        /// <summary>
        ///  Y direction coordinate.
        /// </summary>
        [Description("Y direction coordinate.")]
        double Y { get; set; }
    }
}

// IPointUnitCircle: joined from 018_ElvaRoWPFChartingMVVM/src/IPointUnitCircle.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 015 and 023 hold none.
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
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

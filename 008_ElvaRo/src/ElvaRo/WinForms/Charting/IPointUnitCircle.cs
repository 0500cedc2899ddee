using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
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

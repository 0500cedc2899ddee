using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views;
using System.ComponentModel;
using System.Linq;

namespace ElvaRo.WinForms.Charting.SeriesXY
{
    /// <summary>
    /// Interface for PointLine type series that consists of lines that can be properly interpreted
    /// by looking at the nearest points for X coordinates.
    /// </summary>
    public interface ISingleLineSeriesSolveResultReturningSeries
    {
        /// <summary>
        /// Interpolates/extrapolates Y coordinate at given input X positon.
        /// </summary>
        /// <param name="x">X-coordinate of requested Y coordinate.</param>
        /// <param name="useDIP">Whether to use DIP scale or pixels.</param>
        LineSeriesCoordinateSolveResult SolveYCoordAtXCoord(float x, bool useDIP);

        /// <summary>
        /// Interpolates/extrapolates Y value at given input X value.
        /// </summary>
        /// <param name="x">X-value of requested Y value.</param>
        LineSeriesValueSolveResult SolveYValueAtXValue(double x);
    }
}

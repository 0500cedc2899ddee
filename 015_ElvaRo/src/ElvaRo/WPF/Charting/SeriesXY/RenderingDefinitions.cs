using System.ComponentModel;
using System.Linq;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views;

namespace ElvaRo.WPF.Charting.SeriesXY
{
    //This interface provides means to have generalized iterating logic segments.
    interface IDataReader
    {
        /// <summary>
        /// Index i is taken to run from 0 to getPointCount() - 1; getX and getY are read as a pair
        /// for the same i.
        /// </summary>
        double getX(int i);
        double getY(int i);
        int getPointCount();
    }
    /// <summary>
    /// Interface for triggering X axis position from series values.
    /// </summary>
    [Description("Interface for triggering X axis position from series values.")]
    public interface ILevelTriggable
    {
        /// <summary>
        /// Evaluates typical 1-dimensional plotting stuff through point-lines and returns if a match is found.
        /// </summary>
        /// <param name="trigPosX">Output to set to seek's X position, if found.</param>
        /// <param name="trigLevel">Value of Y to try find matches at.</param>
        /// <param name="seekStartX">Min X-coordinate.</param>
        /// <param name="seekEndX">Max X-coordinate.</param>
        /// <param name="edge">Rising/falling distinction.</param>
        /// <returns>True if found, false if not.</returns>
        bool SeekTriggerPos(out double trigPosX, double trigLevel, double seekStartX, double seekEndX, TriggeringEdge edge);
    }
    /// <summary>
    /// Only has a getter, so callers read the coloring target but cannot change it through this
    /// interface.
    /// </summary>
    interface IPerPointColoredSeries
    {
        PointColoringTarget PointColoringTaget { get;  }
    }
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

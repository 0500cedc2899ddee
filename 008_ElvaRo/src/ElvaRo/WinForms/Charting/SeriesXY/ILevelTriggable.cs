using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views;
using System.ComponentModel;
using System.Linq;

namespace ElvaRo.WinForms.Charting.SeriesXY
{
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
}

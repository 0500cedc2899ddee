using System.ComponentModel;

namespace ElvaRo.WPF.BindableCharting.SeriesXY
{
    /// <summary>
    /// Interface for triggering X axis position from series values.
    /// </summary>
    [Description("Interface for triggering X axis position from series values.")]
    public interface ILevelTriggable
    {
        /// <summary>
        /// Finds position on the graph.
        /// </summary>
        /// <param name="trigPosX">Position of the edge (output).</param>
        /// <param name="trigLevel">Value to detect edge with.</param>
        /// <param name="seekStartX">Start position of the seek.</param>
        /// <param name="seekEndX">End position of the seek.</param>
        /// <param name="edge">Edge type.</param>
        /// <returns>True if trigger element is found.</returns>
        bool SeekTriggerPos(out double trigPosX, double trigLevel, double seekStartX, double seekEndX, TriggeringEdge edge);
    }
}

// Direction: the WinForms chart's public members take this type; the core's one is internal.
using System.ComponentModel;
using System.Windows;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Directions.
    /// </summary>
    [Description("Directions.")]
    public enum Direction
    {
        /// <summary>
        /// None.
        /// </summary>
        [Description("None.")]
        None,
        /// <summary>
        /// Right.
        /// </summary>
        [Description("Right.")]
        Right,
        /// <summary>
        /// Up.
        /// </summary>
        [Description("Up.")]
        Up,
        /// <summary>
        /// Left.
        /// </summary>
        [Description("Left.")]
        Left,
        /// <summary>
        /// Down.
        /// </summary>
        [Description("Down.")]
        Down,

        /// <summary>
        /// Vertical (right).
        /// </summary>
        [Description("Vertical (right).")]
        Vertical,

        /// <summary>
        /// Horizontal (down).
        /// </summary>
        [Description("Horizontal (down).")]
        Horizontal
    }
}

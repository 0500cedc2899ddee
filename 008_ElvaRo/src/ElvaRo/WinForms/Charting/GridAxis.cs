using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Grid source axis for wall.
    /// </summary>
    [Description("Grid source axis for wall.")]
    public enum GridAxis
    {
        /// <summary>
        /// No grid.
        /// </summary>
        [Description("No grid.")]
        None,

        /// <summary>
        /// Primary axis.
        /// </summary>
        [Description("Primary axis.")]
        Primary,

        /// <summary>
        /// Secondary axis.
        /// </summary>
        [Description("Secondary axis.")]
        Secondary
    }
}

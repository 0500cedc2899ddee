using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Legend box position.
    /// </summary>
    [Description("Legend box position.")]
    public enum LegendBoxPosition
    {
        /// <summary>
        /// Top-left.
        /// </summary>
        [Description("Top-left.")]
        TopLeft,

        /// <summary>
        /// Top center.
        /// </summary>
        [Description("Top center.")]
        TopCenter,

        /// <summary>
        /// Top-right.
        /// </summary>
        [Description("Top-right.")]
        TopRight,

        /// <summary>
        /// Left center.
        /// </summary>
        [Description("Left center.")]
        LeftCenter,

        /// <summary>
        /// Right center.
        /// </summary>
        [Description("Right center.")]
        RightCenter,

        /// <summary>
        /// Bottom-left.
        /// </summary>
        [Description("Bottom-left.")]
        BottomLeft,
        
        /// <summary>
        /// Bottom center.
        /// </summary>
        [Description("Bottom center.")]
        BottomCenter,

        /// <summary>
        /// Bottom-right.
        /// </summary>
        [Description("Bottom-right.")]
        BottomRight,
        
        /// <summary>
        /// Manually control by specifying coordinates.
        /// </summary>
        Manual,

        /// <summary>
        /// Graph top left.
        /// </summary>
        [Description("Graph top left.")]
        GraphTopLeft,

        /// <summary>
        /// Graph top center.
        /// </summary>
        [Description("Graph top center.")]
        GraphTopCenter,

        /// <summary>
        /// Graph top right.
        /// </summary>
        [Description("Graph top right.")]
        GraphTopRight,

        /// <summary>
        /// Graph bottom left.
        /// </summary>
        [Description("Graph bottom left.")]
        GraphBottomLeft,

        /// <summary>
        /// Graph bottom center.
        /// </summary>
        [Description("Graph bottom center.")]
        GraphBottomCenter,

        /// <summary>
        /// Graph bottom right.
        /// </summary>
        [Description("Graph bottom right.")]
        GraphBottomRight,

        /// <summary>
        /// Graph left margin center.
        /// </summary>
        [Description("Graph left margin center.")]
        GraphLeftMarginCenter,

        /// <summary>
        /// Graph right margin center.
        /// </summary>
        [Description("Graph right margin center.")]
        GraphRightMarginCenter
    }
}

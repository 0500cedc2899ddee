using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Legend box position for XY Views.
    /// </summary>
    [Description("Legend box position for XY Views.")]
    public enum LegendBoxPositionXY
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
        /// Related segment top left.
        /// </summary>
        [Description("Related segment top left.")]
        SegmentTopLeft,

        /// <summary>
        /// Related segment top center.
        /// </summary>
        [Description("Related segment top center.")]
        SegmentTopCenter,

        /// <summary>
        /// Related segment top right.
        /// </summary>
        [Description("Related segment top right.")]
        SegmentTopRight,

        /// <summary>
        /// Related segment bottom left.
        /// </summary>
        [Description("Related segment bottom left.")]
        SegmentBottomLeft,

        /// <summary>
        /// Related segment bottom center.
        /// </summary>
        [Description("Related segment bottom center.")]
        SegmentBottomCenter,

        /// <summary>
        /// Related segment bottom right.
        /// </summary>
        [Description("Related segment bottom right.")]
        SegmentBottomRight,

        /// <summary>
        /// Related segment left margin center.
        /// </summary>
        [Description("Related segment left margin center.")]
        SegmentLeftMarginCenter,

        /// <summary>
        /// Related segment right margin center.
        /// </summary>
        [Description("Related segment right margin center.")]
        SegmentRightMarginCenter,
        RightTop = TopRight
    }
}

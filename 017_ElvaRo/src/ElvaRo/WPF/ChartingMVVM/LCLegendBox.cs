namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// 3D Legend box items categorization.
    /// </summary>
    [System.ComponentModel.Description("3D legend box items categorization.")]
    public enum LegendBox3DCategorization
    {
        /// <summary>
        /// No categorization.
        /// </summary>
        [System.ComponentModel.Description("No categorization.")]
        None = 0,
        /// <summary>
        /// Legend box item categorization is made by series type.
        /// </summary>
        [System.ComponentModel.Description("Categorization by series type.")]
        SeriesType = 1
    }

    /// <summary>
    /// Legend box items categorization.
    /// </summary>
    [System.ComponentModel.Description("Legend box items categorization.")]
    public enum LegendBoxCategorization
    {
        /// <summary>
        /// No categorization.
        /// </summary>
        [System.ComponentModel.Description("No categorization.")]
        None = 0,
        /// <summary>
        /// Legend box item categorization is made by Y-axes.
        /// </summary>
        [System.ComponentModel.Description("Categorization by Y -axes.")]
        YAxes = 1,
        /// <summary>
        /// Legend box item categorization is made by series type.
        /// </summary>
        [System.ComponentModel.Description("Categorization by series type.")]
        SeriesType = 2
    }

    /// <summary>
    /// Legend box position.
    /// </summary>
    [System.ComponentModel.Description("Legend box position.")]
    public enum LegendBoxPosition
    {
        /// <summary>
        /// Top left position.
        /// </summary>
        [System.ComponentModel.Description("Top-left.")]
        TopLeft = 0,
        /// <summary>
        /// Top center position.
        /// </summary>
        [System.ComponentModel.Description("Top center.")]
        TopCenter = 1,
        /// <summary>
        /// Top right position.
        /// </summary>
        [System.ComponentModel.Description("Top-right.")]
        TopRight = 2,
        /// <summary>
        /// Left vertical center position.
        /// </summary>
        [System.ComponentModel.Description("Left center.")]
        LeftCenter = 3,
        /// <summary>
        /// Right vertical center position.
        /// </summary>
        [System.ComponentModel.Description("Right center.")]
        RightCenter = 4,
        /// <summary>
        /// Bottom left position.
        /// </summary>
        [System.ComponentModel.Description("Bottom-left.")]
        BottomLeft = 5,
        /// <summary>
        /// Bottom center position.
        /// </summary>
        [System.ComponentModel.Description("Bottom center.")]
        BottomCenter = 6,
        /// <summary>
        /// Bottom right position.
        /// </summary>
        [System.ComponentModel.Description("Bottom-right.")]
        BottomRight = 7,
        /// <summary>
        /// Legend box position controlled manually, by setting position properties directly.
        /// </summary>
        Manual = 8,
        /// <summary>
        /// Legend box top left position, related to graph's area.
        /// </summary>
        [System.ComponentModel.Description("Graph top left.")]
        GraphTopLeft = 9,
        /// <summary>
        /// Legend box top center position, related to graph's area.
        /// </summary>
        [System.ComponentModel.Description("Graph top center.")]
        GraphTopCenter = 10,
        /// <summary>
        /// Legend box top right position, related to graph's area.
        /// </summary>
        [System.ComponentModel.Description("Graph top right.")]
        GraphTopRight = 11,
        /// <summary>
        /// Legend box bottom left position, related to graph's area.
        /// </summary>
        [System.ComponentModel.Description("Graph bottom left.")]
        GraphBottomLeft = 12,
        /// <summary>
        /// Legend box bottom center position, related to graph's area.
        /// </summary>
        [System.ComponentModel.Description("Graph bottom center.")]
        GraphBottomCenter = 13,
        /// <summary>
        /// Legend box bottom right position, related to graph's area.
        /// </summary>
        [System.ComponentModel.Description("Graph bottom right.")]
        GraphBottomRight = 14,
        /// <summary>
        /// Legend box position related to left margin's vertical center.
        /// </summary>
        [System.ComponentModel.Description("Graph left margin center.")]
        GraphLeftMarginCenter = 15,
        /// <summary>
        /// Legend box position related to right margin's vertical center.
        /// </summary>
        [System.ComponentModel.Description("Graph right margin center.")]
        GraphRightMarginCenter = 16
    }

    /// <summary>
    /// Legend box position for XY Views.
    /// </summary>
    [System.ComponentModel.Description("Legend box position for XY Views.")]
    public enum LegendBoxPositionXY
    {
        /// <summary>
        /// Top left position.
        /// </summary>
        [System.ComponentModel.Description("Top-left.")]
        TopLeft = 0,
        /// <summary>
        /// Top center position.
        /// </summary>
        [System.ComponentModel.Description("Top center.")]
        TopCenter = 1,
        /// <summary>
        /// Top right position.
        /// </summary>
        [System.ComponentModel.Description("Top-right.")]
        TopRight = 2,
        /// <summary>
        /// Left vertical center position.
        /// </summary>
        [System.ComponentModel.Description("Left center.")]
        LeftCenter = 3,
        /// <summary>
        /// Right vertical center position.
        /// </summary>
        [System.ComponentModel.Description("Right center.")]
        RightCenter = 4,
        /// <summary>
        /// Bottom left position.
        /// </summary>
        [System.ComponentModel.Description("Bottom-left.")]
        BottomLeft = 5,
        /// <summary>
        /// Bottom center position.
        /// </summary>
        [System.ComponentModel.Description("Bottom center.")]
        BottomCenter = 6,
        /// <summary>
        /// Bottom right position.
        /// </summary>
        [System.ComponentModel.Description("Bottom-right.")]
        BottomRight = 7,
        /// <summary>
        /// Legend box position controlled manually, by setting position properties directly.
        /// </summary>
        Manual = 8,
        /// <summary>
        /// Legend box top left position, related to related chart segment.
        /// </summary>
        [System.ComponentModel.Description("Related segment top left.")]
        SegmentTopLeft = 9,
        /// <summary>
        /// Legend box top center position, related to related chart segment.
        /// </summary>
        [System.ComponentModel.Description("Related segment top center.")]
        SegmentTopCenter = 10,
        /// <summary>
        /// Legend box top right position, related to related chart segment.
        /// </summary>
        [System.ComponentModel.Description("Related segment top right.")]
        SegmentTopRight = 11,
        /// <summary>
        /// Legend box bottom left position, related to related chart segment.
        /// </summary>
        [System.ComponentModel.Description("Related segment bottom left.")]
        SegmentBottomLeft = 12,
        /// <summary>
        /// Legend box bottom center position, related to related chart segment.
        /// </summary>
        [System.ComponentModel.Description("Related segment bottom center.")]
        SegmentBottomCenter = 13,
        /// <summary>
        /// Legend box bottom right position, related to related chart segment.
        /// </summary>
        [System.ComponentModel.Description("Related segment bottom right.")]
        SegmentBottomRight = 14,
        /// <summary>
        /// Legend box position related to related chart segment's left margin's vertical center.
        /// </summary>
        [System.ComponentModel.Description("Related segment left margin center.")]
        SegmentLeftMarginCenter = 15,
        /// <summary>
        /// Legend box position related to related chart segment's right margin's vertical center.
        /// </summary>
        [System.ComponentModel.Description("Related segment right margin center.")]
        SegmentRightMarginCenter = 16
    }

    /// <summary>
    /// Legend box layout.
    /// </summary>
    [System.ComponentModel.Description("Legend box layout.")]
    public enum LegendBoxLayout
    {
        /// <summary>
        /// Horizontal use, those entries which fit in the same row.
        /// </summary>
        [System.ComponentModel.Description("Horizontal.")]
        Horizontal = 0,
        /// <summary>
        /// Horizontal use, span rows to save horizontal space.
        /// </summary>
        [System.ComponentModel.Description("Horizontal, allow row spanning.")]
        HorizontalRowSpan = 1,
        /// <summary>
        /// Vertical use, those entries which fit in the same column.
        /// </summary>
        [System.ComponentModel.Description("Vertical.")]
        Vertical = 2,
        /// <summary>
        /// Vertical use, span columns to save vertical space.
        /// </summary>
        [System.ComponentModel.Description("Vertical, allow row spanning.")]
        VerticalColumnSpan = 3
    }


}

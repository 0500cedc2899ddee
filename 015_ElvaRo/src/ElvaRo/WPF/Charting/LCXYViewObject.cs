namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Horizontal scroll bar alignment.
    /// </summary>
    [System.ComponentModel.Description("Horizontal scroll bar alignment.")]
    public enum HorizontalScrollBarAlignment
    {
        /// <summary>
        /// No alignment.
        /// </summary>
        [System.ComponentModel.Description("No alignment.")]
        None = 0,
        /// <summary>
        /// Aligned below the graph area.
        /// </summary>
        [System.ComponentModel.Description("Scrollbar is horizontally aligned below the graph area.")]
        BelowGraph = 1,
        /// <summary>
        /// Aligned to the center of the graph area.
        /// </summary>
        [System.ComponentModel.Description("Scrollbar is horizontally aligned to the center of the graph area.")]
        GraphCenter = 2,
        /// <summary>
        /// Aligned above the graph area.
        /// </summary>
        [System.ComponentModel.Description("Scrollbar is horizontally aligned above the graph area.")]
        AboveGraph = 3
    }

    /// <summary>
    /// Touch zoom direction options.
    /// </summary>
    [System.ComponentModel.Description("Touch zoom direction options.")]
    public enum MultiTouchZoomDirection
    {
        /// <summary>
        /// Touch zoom may be limited to the X axis, limited to the Y axis, or left free; Rails is
        /// the default value 0.
        /// </summary>
        Rails = 0,
        XAxis = 1,
        YAxis = 2,
        Free = 3
    }

    /// <summary>
    /// Overlay elements horizontal alignment.
    /// </summary>
    [System.ComponentModel.Description("Overlay elements horizontal alignment.")]
    public enum OverlayElementsHorizontalAlign
    {
        /// <summary>
        /// Align left.
        /// </summary>
        [System.ComponentModel.Description("Align left.")]
        Left = 0,
        /// <summary>
        /// Align to left margin.
        /// </summary>
        [System.ComponentModel.Description("Align to left margin.")]
        LeftMargin = 1,
        /// <summary>
        /// Centered align.
        /// </summary>
        [System.ComponentModel.Description("Centered align.")]
        Center = 2,
        /// <summary>
        /// Align right.
        /// </summary>
        [System.ComponentModel.Description("Align right.")]
        Right = 3,
        /// <summary>
        /// Align to right margin.
        /// </summary>
        [System.ComponentModel.Description("Align to right margin.")]
        RightMargin = 4
    }
}

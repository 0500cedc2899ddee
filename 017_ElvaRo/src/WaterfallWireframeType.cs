/// <summary>
/// Four styles 0 to 3; unlike WireframeType, 2 here is source-point colored and 3 is paletted, so
/// numeric casts between the two swap them.
/// </summary>
[System.ComponentModel.Description("Waterfall series wireframe type")]
internal enum WaterfallWireframeType
{
    [System.ComponentModel.Description("No wireframe.")]
    None = 0,
    [System.ComponentModel.Description("Wireframe mesh, solid color.")]
    Wireframe = 1,
    [System.ComponentModel.Description("Wireframe, source data point colored.")]
    WireframeSourcePointColored = 2,
    [System.ComponentModel.Description("Wireframe mesh, paletted color.")]
    WireframePaletted = 3,
}

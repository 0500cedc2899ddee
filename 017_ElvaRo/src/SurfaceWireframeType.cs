/// <summary>
/// Wireframe styles 0 to 6 for surface series: 1 to 3 draw mesh lines and 4 to 6 draw dots, each
/// triple ordered plain, paletted, then source-point colored. Numbers and order match
/// WireframeType; only the name of value 2 differs.
/// </summary>
[System.ComponentModel.Description("Surface series wireframe type")]
internal enum SurfaceWireframeType
{
    [System.ComponentModel.Description("No wireframe.")]
    None = 0,
    [System.ComponentModel.Description("Wireframe mesh, solid color.")]
    Wireframe = 1,
    [System.ComponentModel.Description("Wireframe mesh, paletted color by Value.")]
    WireframePalettedByValue = 2,
    [System.ComponentModel.Description("Source data point colored.")]
    WireframeSourcePointColored = 3,
    [System.ComponentModel.Description("Dots.")]
    Dots = 4,
    [System.ComponentModel.Description("Dots, paletted.")]
    DotsPaletted = 5,
    [System.ComponentModel.Description("Dots, source data point colored.")]
    DotsSourcePointColored = 6,
}

/// <summary>
/// Fill styles 0 to 3 for intensity series, with None as the zero default. FromSurfacePoints takes
/// each point's own color, while Toned and Paletted lie over the base color.
/// </summary>
[System.ComponentModel.Description("Intensity series fill style")]
internal enum IntensityFillStyle
{
    [System.ComponentModel.Description("No fill.")]
    None = 0,
    [System.ComponentModel.Description("Coloring is made from surface data point array colors.")]
    FromSurfacePoints = 1,
    [System.ComponentModel.Description("Single color tone applied over base color.")]
    Toned = 2,
    [System.ComponentModel.Description("Paletted, various colors set by the palette, applied over base color.")]
    Paletted = 3,
}

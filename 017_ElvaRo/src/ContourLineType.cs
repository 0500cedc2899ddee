/// <summary>
/// Contour styles 0 to 4 for 2D maps. Values pair up by technique: 1 and 2 are zones, 3 and 4 are
/// lines. Within each pair the lower value is single-colored and the higher takes palette colors.
/// None is 0 and the default.
/// </summary>
[System.ComponentModel.Description("The contour line type for Intensity/Color map series, 2D")]
internal enum ContourLineType
{
    [System.ComponentModel.Description("No contour line.")]
    None = 0,
    [System.ComponentModel.Description("Performance optimized thin zone at palette step edge.")]
    FastZone = 1,
    [System.ComponentModel.Description("Performance optimized thin zone at palette step edge, various colors set by the palette.")]
    FastPalettedZone = 2,
    [System.ComponentModel.Description("The contour lines are made with actual lines. Single color.")]
    ColorLine = 3,
    [System.ComponentModel.Description("The contour lines are made with actual lines. Various colors set by the palette.")]
    PalettedLine = 4,
}

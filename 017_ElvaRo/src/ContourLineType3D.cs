/// <summary>
/// Contour styles 0 to 6 for 3D surface series. Values 0 to 4 have the same numbers as the 2D
/// contour enum, with a ByY suffix on the line forms. Values 5 and 6 add the same two line forms
/// keyed to the Value field instead of height.
/// </summary>
[System.ComponentModel.Description("The contour line type for Surface series, 3D")]
internal enum ContourLineType3D
{
    [System.ComponentModel.Description("No contour line.")]
    None = 0,
    [System.ComponentModel.Description("Performance optimized thin vertical zones based on Y-field (height). All lines use same color..")]
    FastZone = 1,
    [System.ComponentModel.Description("Performance optimized thin zone at palette step edge based on Y-field (height), various colors set by the palette.")]
    FastPalettedZone = 2,
    [System.ComponentModel.Description("The contour lines is calculated based on Y-field (height in the 3D Surface series data point). Single color.")]
    ColorLineByY = 3,
    [System.ComponentModel.Description("The contour lines is calculated based on Y-field (height in the 3D Surface series data point). Various colors set by the palette.")]
    PalettedLineByY = 4,
    /// <summary>
    /// From 3 on, each odd value is single-color and the even value after it is its paletted twin.
    /// </summary>
    [System.ComponentModel.Description("The contour lines is calculated based on Value-field (in the 3D Surface series data point). Single color.")]
    ColorLineByValue = 5,
    [System.ComponentModel.Description("The contour lines is calculated based on Value-field (in the 3D Surface series data point). Various colors set by the palette.")]
    PalettedLineByValue = 6,
}

/// <summary>
/// Three 3D line styles; Thin at 0 is the default, while Normal and Shaded both take a width.
/// </summary>
[System.ComponentModel.Description("Line rendering optimization for 3D lines.")]
internal enum LineStyle3D
{
    [System.ComponentModel.Description("Line rendering with one pixel wide line.")]
    Thin = 0,
    [System.ComponentModel.Description("Line rendering as flat with specified width (by world coordinates).")]
    Normal = 1,
    [System.ComponentModel.Description("Line as shaded with specified width.")]
    Shaded = 2,
}

/// <summary>
/// Two choices with None at 0, so a zeroed setting selects no anti-aliasing.
/// </summary>
[System.ComponentModel.Description("Line anti-aliasing.")]
internal enum LineAntiAliasing
{
    [System.ComponentModel.Description("No anti-aliasing.")]
    None = 0,
    [System.ComponentModel.Description("Normal, suitable for most cases. The smoothing quality is determined by chart's AntiAliasLevel.")]
    Normal = 1,
}

/// <summary>
/// Two light kinds; Directional is 0 and so the default.
/// </summary>
[System.ComponentModel.Description("Light type")]
internal enum LightType
{
    [System.ComponentModel.Description("Directional with parallel light beams")]
    Directional = 0,
    [System.ComponentModel.Description("Point of light, like sun")]
    Point = 1,
}

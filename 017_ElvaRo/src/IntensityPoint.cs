/// <summary>
/// Position, scalar value and int color for one intensity point.
/// </summary>
[System.ComponentModel.Description("Intensity point structure for rendering data constuction purposes")]
internal struct IntensityPoint
{
    public float X;
    public float Y;
    public float Value;
    public int Color;
}

/// <summary>
/// Arrow head styles numbered 0 to 4; None is 0, so an unset value reads as None.
/// </summary>
[System.ComponentModel.Description("Arrow style")]
internal enum ArrowStyle
{
    [System.ComponentModel.Description("No arrow")]
    None = 0,
    [System.ComponentModel.Description("Square")]
    Square = 1,
    [System.ComponentModel.Description("Arrow")]
    Arrow = 2,
    [System.ComponentModel.Description("Circle")]
    Circle = 3,
    [System.ComponentModel.Description("Caliper")]
    Caliper = 4,
}

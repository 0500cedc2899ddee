/// <summary>
/// Values are fixed, non-sequential integers, with Solid as -1 and none at 0, so
/// default(LinePattern) matches no pattern.
/// </summary>
[System.ComponentModel.Description("Line patterns.")]
internal enum LinePattern
{
    [System.ComponentModel.Description("Solid line.")]
    Solid = -1,
    [System.ComponentModel.Description("Dot line.")]
    Dot = 252645135,
    SparseDot = 286331153,
    [System.ComponentModel.Description("Dash line.")]
    Dash = 65535,
    [System.ComponentModel.Description("Dash-dot line.")]
    DashDot = 67092528,
    DashDotDot = 868645071,
    [System.ComponentModel.Description("Small dot line.")]
    SmallDot = 1431655765,
}

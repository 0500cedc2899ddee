/// <summary>
/// Three fill types; Radial is 2 here but matches GradientType's Elliptic, which is 3 there.
/// </summary>
[System.ComponentModel.Description("Gradient fill type.")]
internal enum SimpleGradientType
{
    [System.ComponentModel.Description("Solid fill, no gradient.")]
    Solid = 0,
    [System.ComponentModel.Description("Linear gradient.")]
    Linear = 1,
    [System.ComponentModel.Description("Gradient is shaded towards area edges like ellipse.")]
    Radial = 2,
}

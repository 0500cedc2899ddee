/// <summary>
/// Five fill types 0 to 4, with Solid at 0. SimpleGradientType uses 2 for Radial, but here 2 is
/// Circular and the elliptic shading is 3, so a numeric cast between them shifts meaning.
/// </summary>
[System.ComponentModel.Description("Gradient fill type.")]
internal enum GradientType
{
    [System.ComponentModel.Description("Solid fill, no gradient.")]
    Solid = 0,
    [System.ComponentModel.Description("Linear gradient.")]
    Linear = 1,
    [System.ComponentModel.Description("Gradient is shaded towards circle edges.")]
    Circular = 2,
    [System.ComponentModel.Description("Gradient is shaded towards area edges like ellipse.")]
    Elliptic = 3,
    [System.ComponentModel.Description("Gradient is shaded from color1 to color2 and back to color1..")]
    Mirrored = 4,
}

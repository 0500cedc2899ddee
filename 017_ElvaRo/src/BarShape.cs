/// <summary>
/// Nine bar body shapes numbered 0 to 8 with Description texts. Each reversed shape comes right
/// after its base: Cone 3 then ConeReversed 4, Pyramid 5 then PyramidReversed 6. Box is 0 and the
/// default.
/// </summary>
internal enum BarShape
{
    [System.ComponentModel.Description("Box.")]
    Box = 0,
    [System.ComponentModel.Description("Cylinder.")]
    Cylinder = 1,
    [System.ComponentModel.Description("Rounded cylinder.")]
    RoundedCylinder = 2,
    [System.ComponentModel.Description("Cone.")]
    Cone = 3,
    [System.ComponentModel.Description("Cone reversed.")]
    ConeReversed = 4,
    [System.ComponentModel.Description("Pyramid.")]
    Pyramid = 5,
    [System.ComponentModel.Description("Pyramid reversed.")]
    PyramidReversed = 6,
    [System.ComponentModel.Description("Ellipsoid.")]
    Ellipsoid = 7,
    [System.ComponentModel.Description("Beveled.")]
    Beveled = 8,
}

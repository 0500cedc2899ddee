/// <summary>
/// Six solid shapes numbered 0 to 5 with Description texts; Box is 0, and Ellipsoid is 5 here but 7
/// in BarShape.
/// </summary>
internal enum ShapeType
{
    [System.ComponentModel.Description("Box.")]
    Box = 0,
    [System.ComponentModel.Description("Sphere.")]
    Sphere = 1,
    [System.ComponentModel.Description("Cylinder.")]
    Cylinder = 2,
    [System.ComponentModel.Description("Cone.")]
    Cone = 3,
    [System.ComponentModel.Description("Torus.")]
    Torus = 4,
    [System.ComponentModel.Description("Ellipsoid.")]
    Ellipsoid = 5,
}

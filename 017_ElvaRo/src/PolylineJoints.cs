/// <summary>
/// How polyline segments are joined; Circles is 0 and the default choice.
/// </summary>
[System.ComponentModel.Description("Polyline joints drawing style.")]
internal enum PolylineJoints
{
    [System.ComponentModel.Description("Polyline joints are connected with circles")]
    Circles = 0,
    [System.ComponentModel.Description("Polyline joints are connected with simple triangles")]
    Triangles = 1,
}

/// <summary>
/// Starts at 1; Lines is 1 here but 4 in PrimitiveType.
/// </summary>
[System.ComponentModel.Description("Draw data type.")]
internal enum DrawDataType
{
    Lines = 1,
    LineStrip = 2,
    Triangles = 3,
    TriangleStrip = 4,
    Quads = 5,
    Text = 6,
    Bitmap = 7,
    Mesh = 8,
    Dots = 9,
}

/// <summary>
/// Twelve primitive kinds numbered 0 to 11; Bitmap is 0 and so the default.
/// </summary>
internal enum PrimitiveType
{
    Bitmap = 0,
    Quads = 1,
    Text = 2,
    Mesh = 3,
    Lines = 4,
    LineStrip = 5,
    Polygon = 6,
    Triangles = 7,
    TriangleStrip = 8,
    Dots = 9,
    Shape = 10,
    Custom = 11,
}

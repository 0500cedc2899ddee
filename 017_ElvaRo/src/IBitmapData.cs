/// <summary>
/// Reads a bitmap's size, stride, format, bytes or colors, and writes it either to a stream in a
/// chosen format or to a file.
/// </summary>
internal interface IBitmapData
{
    ElvaRo.RenderingDefinitions.SizeFloat GetSize();
    int GetStride();
    PixelFormatKind GetPixelFormat();
    byte[] GetBytes(bool flipped = false);
    ElvaRo.RenderingDefinitions.ColorRD[] GetColors();
    bool Save(System.IO.Stream stream, ImageFileFormat format);
    bool Save(string fileName);
}

/// <summary>
/// Five image file formats; Bmp is 0 and so the default.
/// </summary>
internal enum ImageFileFormat
{
    Bmp = 0,
    Png = 1,
    Jpeg = 2,
    Gif = 3,
    Tiff = 4,
}

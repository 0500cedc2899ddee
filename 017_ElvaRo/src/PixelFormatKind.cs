/// <summary>
/// Two 32-bit channel orders; Bgra32 is 0 and the default.
/// </summary>
internal enum PixelFormatKind
{
    Bgra32 = 0,
    Rgba32 = 1,
}

/// <summary>
/// Four floats, 16 bytes: X and Y, then Width and Height.
/// </summary>
internal struct ViewportBuffer
{
    public float X;
    public float Y;
    public float Width;
    public float Height;
}

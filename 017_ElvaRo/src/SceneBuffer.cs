/// <summary>
/// A matrix, six colors, thirteen float and six int parameters in sequence, 244 bytes in total: 64
/// for the matrix, 96 for colors, 52 for floats, 24 for ints and 8 for Padding. Parameter13 sits
/// after the ints, not after Parameter12. Padding is private and the struct has no code that sets
/// it, so it stays zero.
/// </summary>
internal struct SceneBuffer
{
    public SharpDX.Matrix WorldViewProjection;
    public SharpDX.Mathematics.Interop.RawColor4 Color1;
    public SharpDX.Mathematics.Interop.RawColor4 Color2;
    public SharpDX.Mathematics.Interop.RawColor4 Color3;
    public SharpDX.Mathematics.Interop.RawColor4 Color4;
    public SharpDX.Mathematics.Interop.RawColor4 Color5;
    public SharpDX.Mathematics.Interop.RawColor4 Color6;
    public float Parameter1;
    public float Parameter2;
    public float Parameter3;
    public float Parameter4;
    public float Parameter5;
    public float Parameter6;
    public float Parameter7;
    public float Parameter8;
    public float Parameter9;
    public float Parameter10;
    public float Parameter11;
    public float Parameter12;
    public int IntParameter1;
    public int IntParameter2;
    public int IntParameter3;
    public int IntParameter4;
    public int IntParameter5;
    public int IntParameter6;
    public float Parameter13;
    private SharpDX.Vector2 Padding;
}

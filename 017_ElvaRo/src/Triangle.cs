/*
 * Defines vertex structs for the renderer: 3D position and normal with a color or a scalar value,
 * 2D screen points with a color, texture coordinates or a value, and plain position-normal pairs.
 * Each Size constant is the byte total of its fields. XCoordinate, and the explicit
 * IPositionVertex, INormalVertex and IScreenVertex members, let shared code read and write these
 * fields without knowing the concrete layout.
 */
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Mathematics.Interop;

internal struct PositionNormalColorVertex : IVertex, IPositionVertex, INormalVertex
{
    public Vector3 Position;
    public Vector3 Normal;
    public int Color;
    /// <summary>
    /// Two Vector3s of 12 bytes plus a 4-byte int: 12 + 12 + 4 = 28.
    /// </summary>
    public const int Size = 28;

    public float XCoordinate
    {
        get { return Position.X; }
        set { Position.X = value; }
    }

    Vector3 IPositionVertex.Position
    {
        get { return Position; }
        set { Position = value; }
    }

    Vector3 INormalVertex.Normal
    {
        get { return Normal; }
        set { Normal = value; }
    }

    /// <summary>
    /// Color is a packed int, stored as given.
    /// </summary>
    public PositionNormalColorVertex(float x, float y, float z, float normalX, float normalY, float normalZ, int color)
    {
        Position.X = x;
        Position.Y = y;
        Position.Z = z;
        Normal.X = normalX;
        Normal.Y = normalY;
        Normal.Z = normalZ;
        Color = color;
    }

    /// <summary>
    /// Normal is zeroed, and the color is read through the ref parameter and stored by value.
    /// </summary>
    public PositionNormalColorVertex(float x, float y, float z, ref int color)
    {
        Position.X = x;
        Position.Y = y;
        Position.Z = z;
        Normal.X = 0f;
        Normal.Y = 0f;
        Normal.Z = 0f;
        Color = color;
    }
}

internal struct PositionNormalValueVertex : IVertex, IPositionVertex, INormalVertex
{
    public Vector3 Position;
    public Vector3 Normal;
    public float Value;
    /// <summary>
    /// 12 + 12 + 4 bytes, with the float value taking the slot a color int takes elsewhere.
    /// </summary>
    public const int Size = 28;

    public float XCoordinate
    {
        get { return Position.X; }
        set { Position.X = value; }
    }

    Vector3 IPositionVertex.Position
    {
        get { return Position; }
        set { Position = value; }
    }

    Vector3 INormalVertex.Normal
    {
        get { return Normal; }
        set { Normal = value; }
    }

    public PositionNormalValueVertex(float x, float y, float z, float normalX, float normalY, float normalZ, float value)
    {
        Position.X = x;
        Position.Y = y;
        Position.Z = z;
        Normal.X = normalX;
        Normal.Y = normalY;
        Normal.Z = normalZ;
        Value = value;
    }

    /// <summary>
    /// Normal is zeroed, and the value is read through the ref parameter.
    /// </summary>
    public PositionNormalValueVertex(float x, float y, float z, ref float value)
    {
        Position.X = x;
        Position.Y = y;
        Position.Z = z;
        Normal.X = 0f;
        Normal.Y = 0f;
        Normal.Z = 0f;
        Value = value;
    }
}

/// <summary>
/// Implements the engine's screen-vertex interface explicitly, so code written against
/// IScreenVertex reads and writes the public fields.
/// </summary>
internal struct ScreenColorVertex : RenderingEngineBase.IScreenVertex
{
    public float X;
    public float Y;
    public int Color;
    /// <summary>
    /// Two floats and a color int: 4 + 4 + 4 = 12.
    /// </summary>
    public const int Size = 12;

    float RenderingEngineBase.IScreenVertex.X
    {
        get { return X; }
        set { X = value; }
    }

    float RenderingEngineBase.IScreenVertex.Y
    {
        get { return Y; }
        set { Y = value; }
    }

    int RenderingEngineBase.IScreenVertex.Color
    {
        get { return Color; }
        set { Color = value; }
    }

    public ScreenColorVertex(float x, float y, int color)
    {
        X = x;
        Y = y;
        Color = color;
    }

    /// <summary>
    /// Joins X and Y with a separator taken from EncodedStrings.
    /// </summary>
    public override string ToString()
    {
        return X.ToString() + EncodedStrings.Get(4426) + Y.ToString();
    }
}

internal struct PositionValueVertex2D : IVertex
{
    public RawVector2 Position;
    public float Value;
    /// <summary>
    /// A RawVector2 of 8 bytes plus a 4-byte float.
    /// </summary>
    public const int Size = 12;

    public float XCoordinate
    {
        get { return Position.X; }
        set { Position.X = value; }
    }

    public PositionValueVertex2D(float x, float y, float value)
    {
        Position.X = x;
        Position.Y = y;
        Value = value;
    }

    /// <summary>
    /// Formats position X, Y and the value, with EncodedStrings separators between them.
    /// </summary>
    public override string ToString()
    {
        return Position.X.ToString() + EncodedStrings.Get(4470) + Position.Y.ToString() + EncodedStrings.Get(4574) + Value.ToString();
    }
}

internal struct TexturedScreenVertex : IVertex
{
    public float X;
    public float Y;
    public int Color;
    public RawVector2 TexCoord;
    public int Reserved;
    /// <summary>
    /// The fields total 4 + 4 + 4 + 8 + 4 = 24, Reserved included.
    /// </summary>
    public const int Size = 24;

    public float XCoordinate
    {
        get { return X; }
        set { X = value; }
    }

    /// <summary>
    /// Reserved is set to zero, and u and v default to 0 when omitted.
    /// </summary>
    public TexturedScreenVertex(float x, float y, int color, float z = 0f, float u = 0f, float v = 0f)
    {
        X = x;
        Y = y;
        TexCoord.X = u;
        TexCoord.Y = v;
        Color = color;
        Reserved = 0;
    }

    public TexturedScreenVertex(float x, float y, float z, float w, int color, float u, float v)
    {
        X = x;
        Y = y;
        TexCoord.X = u;
        TexCoord.Y = v;
        Color = color;
        Reserved = 0;
    }

    /// <summary>
    /// Compares position, color and texture coordinates with exact float equality. Reserved is not
    /// compared, so vertices that differ only there count as equal.
    /// </summary>
    public bool EqualsVertex(ref TexturedScreenVertex other)
    {
        return X == other.X && Y == other.Y && Color == other.Color && TexCoord.X == other.TexCoord.X && TexCoord.Y == other.TexCoord.Y;
    }
}

internal struct PositionNormalColorTexVertex : IVertex, IPositionVertex, INormalVertex
{
    public Vector3 Position;
    public Vector3 Normal;
    public int Color;
    public Vector2 TexCoord;
    /// <summary>
    /// 12 + 12 + 4 + 8 = 36 bytes.
    /// </summary>
    public const int Size = 36;

    public float XCoordinate
    {
        get { return Position.X; }
        set { Position.X = value; }
    }

    Vector3 IPositionVertex.Position
    {
        get { return Position; }
        // Copies the components one by one into Position, with the same effect as assigning the
        // vector.
        set
        {
            Position.X = value.X;
            Position.Y = value.Y;
            Position.Z = value.Z;
        }
    }

    Vector3 INormalVertex.Normal
    {
        get { return Normal; }
        set { Normal = value; }
    }

    public PositionNormalColorTexVertex(float x, float y, float z, int color, float u, float v)
    {
        Position.X = x;
        Position.Y = y;
        Position.Z = z;
        Normal = default(Vector3);
        TexCoord.X = u;
        TexCoord.Y = v;
        Color = color;
    }

    /// <summary>
    /// Exact comparison of position, color and texture coordinates. Normal is left out, so two
    /// vertices that differ only in their normal are equal.
    /// </summary>
    public bool EqualsVertex(ref PositionNormalColorTexVertex other)
    {
        return Position.X == other.Position.X && Position.Y == other.Position.Y && Position.Z == other.Position.Z && Color == other.Color && TexCoord == other.TexCoord;
    }

    public override string ToString()
    {
        // Gives only the position, with the three coordinates joined by the same EncodedStrings
        // separator.
        return Position.X.ToString() + EncodedStrings.Get(4430) + Position.Y.ToString() + EncodedStrings.Get(4430) + Position.Z.ToString();
    }
}

internal struct PositionNormalVertex : IVertex
{
    public Vector3 Position;
    public Vector3 Normal;
    /// <summary>
    /// Two Vector3s: 12 + 12 = 24 bytes.
    /// </summary>
    public const int Size = 24;

    public float XCoordinate
    {
        get { return Position.X; }
        set { Position.X = value; }
    }

    public PositionNormalVertex(float x, float y, float z, float normalX, float normalY, float normalZ)
    {
        Position.X = x;
        Position.Y = y;
        Position.Z = z;
        Normal.X = normalX;
        Normal.Y = normalY;
        Normal.Z = normalZ;
    }

    /// <summary>
    /// Sets the position and a zero normal.
    /// </summary>
    public PositionNormalVertex(float x, float y, float z, ref int color)
    {
        Position.X = x;
        Position.Y = y;
        Position.Z = z;
        Normal.X = 0f;
        Normal.Y = 0f;
        Normal.Z = 0f;
    }

    public PositionNormalVertex(Vector3 position, Vector3 normal)
    {
        Position = position;
        Normal = normal;
    }
}

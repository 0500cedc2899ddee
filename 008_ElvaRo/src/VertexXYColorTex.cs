/*
 * Both constructors accept arguments that are never stored. Pos converts the position to and from
 * a SharpDX Vector2.
 */
using System.Runtime.CompilerServices;
using ElvaRo;
using SharpDX;
using SharpDX.Mathematics.Interop;

/// <summary>
/// 2D position, color and texture coordinate: 8 + 4 + 8 = 20 bytes.
/// </summary>
internal struct VertexXYColorTex : IPositionXYContainer
{
	public float X;

	public float Y;

	public int Color;

	public RawVector2 TexCoord;

	public const int SizeInBytes = 20;

	public Vector2 Pos
	{
		get
		{
			return new Vector2(X, Y);
		}
		set
		{
			X = value.X;
			Y = value.Y;
		}
	}

	/// <summary>
	/// The argument after color is not read, and u and v default to 0.
	/// </summary>
	public VertexXYColorTex(float x, float y, int color, float unused = 0f, float u = 0f, float v = 0f)
	{
		X = x;
		Y = y;
		TexCoord.X = u;
		TexCoord.Y = v;
		Color = color;
	}

	/// <summary>
	/// z and the argument after it are not read. The vertex keeps only x, y, color and the texture
	/// coordinate.
	/// </summary>
	public VertexXYColorTex(float x, float y, float z, float unused, int color, float u, float v)
	{
		X = x;
		Y = y;
		TexCoord.X = u;
		TexCoord.Y = v;
		Color = color;
	}

	public bool IsSameAs(ref VertexXYColorTex other)
	{
		// All five components must be equal under == for a true result.
		if (!(X == other.X) || Y != other.Y || Color != other.Color || TexCoord.X != other.TexCoord.X || TexCoord.Y != other.TexCoord.Y)
		{
			return false;
		}
		return true;
	}
}

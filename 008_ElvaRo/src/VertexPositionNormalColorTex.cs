/*
 * 3D vertex with position, normal, color and texture coordinate: 12 + 12 + 4 + 8 = 36 bytes. The
 * interface members expose the whole position, its X, and the normal.
 */
using System.Runtime.CompilerServices;
using SharpDX;

internal struct VertexPositionNormalColorTex : gtamw, gtans, gtamx
{
	public Vector3 Position;

	public Vector3 Normal;

	public int Color;

	public Vector2 TexCoord;

	public const int SizeInBytes = 36;

	public float wnfbs
	{
		get
		{
			return Position.X;
		}
		set
		{
			Position.X = value;
		}
	}

	Vector3 gtans.wnfbu
	{
		get
		{
			return Position;
		}
		set
		{
			Position.X = value.X;
			Position.Y = value.Y;
			Position.Z = value.Z;
		}
	}

	Vector3 gtamx.ydeus
	{
		get
		{
			return Normal;
		}
		set
		{
			Normal = value;
		}
	}

	public VertexPositionNormalColorTex(float x, float y, float z, int color, float u, float v)
	{
		Position.X = x;
		Position.Y = y;
		Position.Z = z;
		Normal = default(Vector3);
		TexCoord.X = u;
		TexCoord.Y = v;
		Color = color;
	}

	public bool IsSameAs(ref VertexPositionNormalColorTex other)
	{
		// Normal is left out of the comparison, so two vertices that differ only in normal count
		// as the same.
		if (Position.X == other.Position.X && Position.Y == other.Position.Y && Position.Z == other.Position.Z && Color == other.Color)
		{
			return TexCoord == other.TexCoord;
		}
		return false;
	}

	public override string ToString()
	{
		// Only the position is printed; normal, color and texture coordinate are left out.
		return Position.X.ToString() + "  " + Position.Y + "  " + Position.Z;
	}
}

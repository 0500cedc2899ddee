/*
 * 3D vertex with position, normal and packed color: 12 + 12 + 4 = 28 bytes, as SizeInBytes states.
 * gtans and gtamx reach the position and normal as whole vectors, and wnfbs reaches Position.X
 * alone.
 */
using System.Runtime.CompilerServices;
using SharpDX;

internal struct VertexPositionNormalColor : gtamw, gtans, gtamx
{
	public Vector3 Position;

	public Vector3 Normal;

	public int Color;

	public const int SizeInBytes = 28;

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
			Position = value;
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

	public VertexPositionNormalColor(float x, float y, float z, float normalX, float normalY, float normalZ, int color)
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
	/// The normal is set to zero. The color is only read, even though it is passed by reference.
	/// </summary>
	public VertexPositionNormalColor(float x, float y, float z, ref int color)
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

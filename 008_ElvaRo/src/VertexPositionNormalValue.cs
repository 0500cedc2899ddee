/*
 * 3D vertex with position, normal and one float value: 12 + 12 + 4 = 28 bytes. gtans and gtamx
 * expose position and normal as vectors, and wnfbs exposes Position.X.
 */
using System.Runtime.CompilerServices;
using SharpDX;

internal struct VertexPositionNormalValue : gtamw, gtans, gtamx
{
	public Vector3 Position;

	public Vector3 Normal;

	public float Value;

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

	public VertexPositionNormalValue(float x, float y, float z, float normalX, float normalY, float normalZ, float value)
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
	/// The value is copied from the reference and the normal is set to zero. Nothing is written
	/// back through the reference.
	/// </summary>
	public VertexPositionNormalValue(float x, float y, float z, ref float value)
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

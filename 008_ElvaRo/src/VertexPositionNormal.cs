/*
 * 3D vertex holding a position and a normal, two 12-byte Vector3 fields, which gives SizeInBytes
 * 24. wnfbs reads and writes Position.X for the gtamw interface.
 */
using System.Runtime.CompilerServices;
using SharpDX;

internal struct VertexPositionNormal : gtamw
{
	public Vector3 Position;

	public Vector3 Normal;

	public const int SizeInBytes = 24;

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

	public VertexPositionNormal(float x, float y, float z, float normalX, float normalY, float normalZ)
	{
		Position.X = x;
		Position.Y = y;
		Position.Z = z;
		Normal.X = normalX;
		Normal.Y = normalY;
		Normal.Z = normalZ;
	}

	/// <summary>
	/// The int passed by reference is never read, and the normal starts as zero.
	/// </summary>
	public VertexPositionNormal(float x, float y, float z, ref int unused)
	{
		Position.X = x;
		Position.Y = y;
		Position.Z = z;
		Normal.X = 0f;
		Normal.Y = 0f;
		Normal.Z = 0f;
	}

	public VertexPositionNormal(Vector3 position, Vector3 normal)
	{
		Position = position;
		Normal = normal;
	}
}

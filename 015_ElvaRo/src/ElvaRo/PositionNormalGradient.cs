/*
 * Vertex with a 3D position, a normal and one float value, packed sequentially at 4-byte
 * alignment; nvsPositionW exposes the normal through PositionXYZwNormal.
 */
using System.Runtime.InteropServices;
using SharpDX;
using Graphics;
namespace ElvaRo
{
	[StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
	internal struct PositionNormalGradient : VertexPosition, VertexPositionVector, PositionXYZwNormal
	{
		public Vector3 position;

		public Vector3 normal;

		public float Value;

		/// <summary>
		/// Two 12-byte Vector3 fields plus a 4-byte float give 28.
		/// </summary>
		public const int StructSize = 28;

		public float nvsPositionX { get { return this.position.X; } set { this.position.X = value; } }

		Vector3 VertexPositionVector.nvsPosition { get { return this.position; } set { this.position = value; } }
		Vector3 PositionXYZwNormal.nvsPositionW { get { return this.normal; } set { this.normal = value; } }

		public PositionNormalGradient(float x, float y, float z, float nx, float ny, float nz, float value)
		{
			this.position.X = x;
			this.position.Y = y;
			this.position.Z = z;
			this.normal.X = nx;
			this.normal.Y = ny;
			this.normal.Z = nz;
			this.Value = value;
		}

		/// <summary>
		/// Sets the normal to zero and stores a copy of the referenced value.
		/// </summary>
		public PositionNormalGradient(float x, float y, float z, ref float value)
		{
			this.position.X = x;
			this.position.Y = y;
			this.position.Z = z;
			this.normal.X = 0f;
			this.normal.Y = 0f;
			this.normal.Z = 0f;
			this.Value = value;
		}
	}
}

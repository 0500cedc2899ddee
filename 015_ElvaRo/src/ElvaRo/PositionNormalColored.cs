/*
 * Vertex with a 3D position, a normal and a packed integer color, laid out sequentially with
 * 4-byte packing; the explicit nvsPositionW member exposes the normal through PositionXYZwNormal.
 */
using System.Runtime.InteropServices;
using SharpDX;
using Graphics;
namespace ElvaRo
{
	[StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
	internal struct PositionNormalColored : VertexPosition, VertexPositionVector, PositionXYZwNormal
	{
		public Vector3 position;

		public Vector3 normal;

		public int Color;

		/// <summary>
		/// Matches the layout: two Vector3 fields of 12 bytes each plus a 4-byte int give 28.
		/// </summary>
		public const int StructSize = 28;

		public float nvsPositionX { get { return this.position.X; } set { this.position.X = value; } }

		Vector3 VertexPositionVector.nvsPosition { get { return this.position; } set { this.position = value; } }
		Vector3 PositionXYZwNormal.nvsPositionW { get { return this.normal; } set { this.normal = value; } }

		public PositionNormalColored(float x, float y, float z, float nx, float ny, float nz, int color)
		{
			this.position.X = x;
			this.position.Y = y;
			this.position.Z = z;
			this.normal.X = nx;
			this.normal.Y = ny;
			this.normal.Z = nz;
			this.Color = color;
		}

		/// <summary>
		/// Leaves the normal at zero and stores the referenced color.
		/// </summary>
		public PositionNormalColored(float x, float y, float z, ref int color)
		{
			this.position.X = x;
			this.position.Y = y;
			this.position.Z = z;
			this.normal.X = 0f;
			this.normal.Y = 0f;
			this.normal.Z = 0f;
			this.Color = color;
		}
	}
}

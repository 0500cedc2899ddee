/*
 * Vertex with a 3D position, a normal, a packed color and 2D texture coordinates, packed
 * sequentially at 4-byte alignment; nvsPositionW exposes the normal through PositionXYZwNormal.
 */
using System.Runtime.InteropServices;
using SharpDX;
using Graphics;
namespace ElvaRo
{
	[StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
	internal struct PositionNormalColoredTextured : VertexPosition, VertexPositionVector, PositionXYZwNormal
	{
		public Vector3 position;

		public Vector3 normal;

		public int Color;

		public Vector2 TextureCoordinates;

		/// <summary>
		/// 12 + 12 bytes for the two vectors, 4 for the color and 8 for the Vector2 give 36.
		/// </summary>
		public const int StructSize = 36;

		public float nvsPositionX { get { return this.position.X; } set { this.position.X = value; } }

		/// <summary>
		/// The setter copies X, Y and Z one by one into the position field.
		/// </summary>
		Vector3 VertexPositionVector.nvsPosition { get { return this.position; } set { this.position.X = value.X; this.position.Y = value.Y; this.position.Z = value.Z; } }

		Vector3 PositionXYZwNormal.nvsPositionW { get { return this.normal; } set { this.normal = value; } }

		public PositionNormalColoredTextured(float x, float y, float z, int color, float u, float v)
		{
			this.position.X = x;
			this.position.Y = y;
			this.position.Z = z;
			// This constructor always leaves the normal at zero.
			this.normal = new Vector3();
			this.TextureCoordinates.X = u;
			this.TextureCoordinates.Y = v;
			this.Color = color;
		}

		/// <summary>
		/// Compares position, color and texture coordinates for exact equality. The normal is not
		/// compared, so vertices that differ only in their normal count as equal.
		/// </summary>
		public bool Equals(ref PositionNormalColoredTextured vertex)
		{
			return this.position.X == vertex.position.X && this.position.Y == vertex.position.Y && this.position.Z == vertex.position.Z && this.Color == vertex.Color && this.TextureCoordinates == vertex.TextureCoordinates;
		}

		public override string ToString()
		{
			// Prints the position only, using the current culture's number format.
			return this.position.X.ToString() + ", " + (this.position.Y).ToString() + ", " + this.position.Z.ToString();
		}
	}
}

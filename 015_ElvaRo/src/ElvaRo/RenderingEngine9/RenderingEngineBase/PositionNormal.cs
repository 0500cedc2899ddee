/*
 * Vertex holding a 3D position and a normal, packed sequentially at 4-byte alignment.
 */
using System.Runtime.InteropServices;
using SharpDX;
namespace ElvaRo.RenderingEngine9.RenderingEngineBase
{
	[StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
	internal struct PositionNormal : VertexPosition
	{
		public Vector3 position;

		public Vector3 normal;

		/// <summary>
		/// Two 12-byte Vector3 fields give 24.
		/// </summary>
		public const int StructSize = 24;

		public float nvsPositionX { get { return this.position.X; } set { this.position.X = value; } }

		public PositionNormal(float x, float y, float z, float nx, float ny, float nz)
		{
			this.position.X = x;
			this.position.Y = y;
			this.position.Z = z;
			this.normal.X = nx;
			this.normal.Y = ny;
			this.normal.Z = nz;
		}

		/// <summary>
		/// Sets the normal to zero.
		/// </summary>
		public PositionNormal(float x, float y, float z, ref int color)
		{
			this.position.X = x;
			this.position.Y = y;
			this.position.Z = z;
			this.normal.X = 0f;
			this.normal.Y = 0f;
			this.normal.Z = 0f;
		}

		/// <summary>
		/// Stores both vectors as given; the normal is not normalized here.
		/// </summary>
		public PositionNormal(Vector3 position, Vector3 normal)
		{
			this.position = position;
			this.normal = normal;
		}
	}
}

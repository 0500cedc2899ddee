/*
 * Two-dimensional vertex with a packed color, texture coordinates and a reserved integer, packed
 * sequentially at 4-byte alignment.
 */
using System.Runtime.InteropServices;
using SharpDX.Mathematics.Interop;
using Graphics;
namespace ElvaRo
{
	[StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
	internal struct VertexPositionColoredTextured : VertexPosition
	{
		public float X;

		public float Y;

		public int Color;

		public RawVector2 TextureCoordinates;

		public int Reserved;

		/// <summary>
		/// Three 4-byte fields, an 8-byte RawVector2 and the 4-byte Reserved give 24.
		/// </summary>
		public const int StructSize = 24;

		public float nvsPositionX { get { return this.X; } set { this.X = value; } }

		public VertexPositionColoredTextured(float x, float y, int color, float z = 0f, float u = 0f, float v = 0f)
		{
			this.X = x;
			this.Y = y;
			this.TextureCoordinates.X = u;
			this.TextureCoordinates.Y = v;
			this.Color = color;
			// Both constructors set Reserved to 0.
			this.Reserved = 0;
		}

		public VertexPositionColoredTextured(float x, float y, float z, float w, int color, float u, float v)
		{
			this.X = x;
			this.Y = y;
			this.TextureCoordinates.X = u;
			this.TextureCoordinates.Y = v;
			this.Color = color;
			this.Reserved = 0;
		}

		/// <summary>
		/// Compares X, Y, Color and both texture coordinates exactly; Reserved is not compared.
		/// </summary>
		public bool Equals(ref VertexPositionColoredTextured vertex)
		{
			return this.X == vertex.X && this.Y == vertex.Y && this.Color == vertex.Color && this.TextureCoordinates.X == vertex.TextureCoordinates.X && this.TextureCoordinates.Y == vertex.TextureCoordinates.Y;
		}
	}
}

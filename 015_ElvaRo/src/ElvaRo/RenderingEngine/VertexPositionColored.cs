/*
 * Two-dimensional vertex with a packed integer color. Its VertexColorInt members are implemented
 * explicitly, so callers reach them through the interface or through the public fields.
 */
using System.Runtime.InteropServices;
using ElvaRo.RenderingEngine.RenderingEngineBase;
namespace ElvaRo.RenderingEngine
{
	[StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
	internal struct VertexPositionColored : RenderingEngineBase.VertexColorInt
	{
		public float X;

		public float Y;

		public int Color;

		/// <summary>
		/// Three 4-byte fields give 12.
		/// </summary>
		public const int StructSize = 12;

		float RenderingEngineBase.VertexColorInt.nvsPositionX { get { return this.X; } set { this.X = value; } }

		float RenderingEngineBase.VertexColorInt.nvsPositionY { get { return this.Y; } set { this.Y = value; } }

		int RenderingEngineBase.VertexColorInt.Color { get { return this.Color; } set { this.Color = value; } }

		public VertexPositionColored(float x, float y, int color)
		{
			this.X = x;
			this.Y = y;
			this.Color = color;
		}

		public override string ToString()
		{
			// Prints only the position; the color is left out.
			return this.X.ToString() + ", " + (this.Y).ToString();
		}
	}
}

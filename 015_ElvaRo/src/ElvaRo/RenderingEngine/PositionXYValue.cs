/*
 * Two-dimensional vertex carrying one float value, packed sequentially at 4-byte alignment.
 */
using System.Runtime.InteropServices;
using SharpDX.Mathematics.Interop;
namespace ElvaRo.RenderingEngine
{
	[StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
	internal struct PositionXYValue : VertexPosition
	{
		public RawVector2 position;

		public float Value;

		/// <summary>
		/// 8 bytes for the RawVector2 plus 4 for the float give 12.
		/// </summary>
		public const int StructSize = 12;

		public float nvsPositionX { get { return this.position.X; } set { this.position.X = value; } }

		public PositionXYValue(float x, float y, float value)
		{
			this.position.X = x;
			this.position.Y = y;
			this.Value = value;
		}

		/// <summary>
		/// Prints X, Y and the value separated by commas, using the current culture's number
		/// format.
		/// </summary>
		public override string ToString()
		{
			return this.position.X.ToString() + ", " + (this.position.Y).ToString() + ", " + this.Value.ToString();
		}
	}
}

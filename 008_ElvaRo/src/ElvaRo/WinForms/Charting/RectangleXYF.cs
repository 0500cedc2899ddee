// RectangleXYF: moved verbatim out of Droplets.cs (first commit, one of its many small types), so that the chart's maths helpers
// (MathRoutines) can be built without the rest of Droplets.cs.
namespace ElvaRo.WinForms.Charting
{
	public struct RectangleXYF
	{
		public float X;
		public float Y;
		public float Width;
		public float Height;
		/// <summary>
		/// Same rule as RectangleXY. -0f compares equal to 0f, while any NaN field makes the
		/// rectangle non-empty.
		/// </summary>
		public bool IsEmpty => Width == 0f && Height == 0f && X == 0f && Y == 0f;
		public RectangleXYF(float x, float y, float width, float height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}
	}
}

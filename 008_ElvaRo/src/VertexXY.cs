using ElvaRo;
using SharpDX;

/// <summary>
/// 2D position of 8 bytes, although SizeInBytes reports 12; the two must agree wherever this is
/// used as a vertex stride.
/// </summary>
internal struct VertexXY : IPositionXYContainer
{
	public float X;

	public float Y;

	public const int SizeInBytes = 12;

	public Vector2 Pos
	{
		get
		{
			return new Vector2(X, Y);
		}
		set
		{
			X = value.X;
			Y = value.Y;
		}
	}
}

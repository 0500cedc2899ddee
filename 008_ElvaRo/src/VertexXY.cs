using ElvaRo;
using SharpDX;

/// <summary>
/// 2D position of 8 bytes, as SizeInBytes reports; the two must agree wherever this is
/// used as a vertex stride.
/// </summary>
internal struct VertexXY : IPositionXYContainer
{
	public float X;

	public float Y;

	public const int SizeInBytes = 8;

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

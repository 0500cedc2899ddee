/*
 * 2D vertex with one float value. Pos converts the position to and from a SharpDX Vector2.
 */
using ElvaRo;
using ElvaRo.RenderingDefinitions;
using SharpDX;

internal struct VertexPointValue : IPositionXYContainer
{
	public PointFloat Position;

	public float Value;

	public const int SizeInBytes = 16;

	public Vector2 Pos
	{
		get
		{
			return new Vector2(Position.X, Position.Y);
		}
		set
		{
			Position = new PointFloat(value.X, value.Y);
		}
	}
}

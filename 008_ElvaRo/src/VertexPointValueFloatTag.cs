/*
 * 2D vertex with a float value and a float tag. gtamy<float> reaches Value through vlwbe and Tag
 * through vlwbf, and Pos converts the position to and from Vector2.
 */
using ElvaRo;
using ElvaRo.RenderingDefinitions;
using SharpDX;

internal struct VertexPointValueFloatTag : gtamy<float>, IPositionXYContainer
{
	public PointFloat Position;

	public float Tag;

	public float Value;

	public const int SizeInBytes = 20;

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

	public float vlwbe
	{
		get
		{
			return Value;
		}
		set
		{
			Value = value;
		}
	}

	public float vlwbf
	{
		get
		{
			return Tag;
		}
		set
		{
			Tag = value;
		}
	}
}

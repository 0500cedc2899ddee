/*
 * 2D vertex with a float value and an integer tag kept in a private field. gtamy<int> reaches the
 * value through vlwbe and the tag through vlwbf, which forwards to the Tag property.
 */
using System.Runtime.CompilerServices;
using ElvaRo;
using ElvaRo.RenderingDefinitions;
using SharpDX;

internal struct VertexPointValueIntTag : gtamy<int>, IPositionXYContainer
{
	public PointFloat Position;

	private int tag;

	public float Value;

	public const int SizeInBytes = 20;

	public int Tag
	{
		get
		{
			return tag;
		}
		set
		{
			tag = value;
		}
	}

	public int vlwbf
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
}

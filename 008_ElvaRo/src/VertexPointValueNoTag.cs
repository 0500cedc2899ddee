/*
 * 2D vertex with a value but no tag storage. vlwbf always reads 0 and its setter discards its
 * input, so a tag set through gtamy<int> is lost.
 */
using System.Runtime.CompilerServices;
using ElvaRo;
using ElvaRo.RenderingDefinitions;
using SharpDX;

internal struct VertexPointValueNoTag : gtamy<int>, IPositionXYContainer
{
	public PointFloat Position;

	public float Value;

	public const int SizeInBytes = 16;

	public int vlwbf
	{
		get
		{
			return 0;
		}
		set
		{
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

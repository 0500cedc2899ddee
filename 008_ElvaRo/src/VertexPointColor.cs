/*
 * 2D vertex with a packed integer color. The explicit pogre members let the rendering engine reach
 * X, Y and Color, and Pos converts the position to and from a SharpDX Vector2.
 */
using System.Runtime.CompilerServices;
using ElvaRo;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;

internal struct VertexPointColor : RenderingEngineBase.pogre, IPositionXYContainer
{
	public PointFloat Position;

	public int Color;

	public const int SizeInBytes = 16;

	float RenderingEngineBase.pogre.yfkvz
	{
		get
		{
			return Position.X;
		}
		set
		{
			Position.X = value;
		}
	}

	float RenderingEngineBase.pogre.yfkwa
	{
		get
		{
			return Position.Y;
		}
		set
		{
			Position.Y = value;
		}
	}

	int RenderingEngineBase.pogre.yfkwb
	{
		get
		{
			return Color;
		}
		set
		{
			Color = value;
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
}

/*
 * 2D vertex of two floats and a packed color: 4 + 4 + 4 = 12 bytes. The explicit pogre members map
 * to X, Y and Color, and Pos converts to and from Vector2.
 */
using System.Runtime.CompilerServices;
using ElvaRo;
using ElvaRo.RenderingEngine;
using SharpDX;

internal struct VertexXYColor : RenderingEngineBase.pogre, IPositionXYContainer
{
	public float X;

	public float Y;

	public int Color;

	public const int SizeInBytes = 12;

	float RenderingEngineBase.pogre.yfkvz
	{
		get
		{
			return X;
		}
		set
		{
			X = value;
		}
	}

	float RenderingEngineBase.pogre.yfkwa
	{
		get
		{
			return Y;
		}
		set
		{
			Y = value;
		}
	}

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

	public VertexXYColor(float x, float y, int color)
	{
		X = x;
		Y = y;
		Color = color;
	}

	public override string ToString()
	{
		// The color is left out of the text.
		return X.ToString() + "  " + Y;
	}
}

/*
 * 2D vertex with one float value: 8 + 4 = 12 bytes. wnfbs exposes Position.X for gtamw, and Pos
 * converts between a SharpDX Vector2 and the stored RawVector2.
 */
using System.Runtime.CompilerServices;
using ElvaRo;
using SharpDX;
using SharpDX.Mathematics.Interop;

internal struct VertexXYValue : gtamw, IPositionXYContainer
{
	public RawVector2 Position;

	public float Value;

	public const int SizeInBytes = 12;

	public float wnfbs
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

	public Vector2 Pos
	{
		get
		{
			return new Vector2(Position.X, Position.Y);
		}
		set
		{
			Position = (RawVector2)value;
		}
	}

	public VertexXYValue(float x, float y, float value)
	{
		Position.X = x;
		Position.Y = y;
		Value = value;
	}

	public override string ToString()
	{
		// Prints X, Y and the value, separated by two spaces.
		return Position.X.ToString() + "  " + Position.Y + "  " + Value;
	}
}

// IntensityPoint. The WinForms chart's intensity series and ChartTools take it publicly; Color is System.Drawing's here.
using System;
using System.ComponentModel;
using System.Drawing;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// IntensityPoint, XY Series data point. format (X,Y,value,color, optional tag).
	/// </summary>
	[Serializable, Description("Intensity series XY data point.")]
	public struct IntensityPoint
	{
		/// <summary>
		/// X value.
		/// </summary>
		[Description("X value.")]
		public double X;
		/// <summary>
		/// Y value.
		/// </summary>
		[Description("Y value.")]
		public double Y;
		/// <summary>
		/// Value.
		/// </summary>
		[Description("Value.")]
		public double Value;
		/// <summary>
		/// Color.
		/// </summary>
		[Description("Color.")]
		public Color Color;
		/// <summary>
		/// Tag. Freely assignable object.
		/// </summary>
		[Description("Tag. Freely assignable object.")]
		public object Tag;

		/// <summary>
		/// Constructor.
		/// </summary>
		public IntensityPoint(double x, double y, double value, Color color)
		{
			// Struct constructors must assign every field before returning, so Tag is set to null
			// explicitly instead of being left out.
			X = x;
			Y = y;
			Value = value;
			Color = color;
			Tag = null;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public IntensityPoint(double x, double y, double value, Color color, object tag)
		{
			X = x;
			Y = y;
			Value = value;
			Color = color;
			Tag = tag;
		}

		/// <summary>
		/// Explicit override for Equals.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			IntensityPoint p = (IntensityPoint)obj; // Exception if obj is not IntensityPoint.
			// Colors are compared channel by channel. Tag is compared by reference, since both
			// sides are typed object, so two points holding equal but distinct tag objects are not
			// equal. Doubles use ==, so a point whose X, Y or Value is NaN never equals anything,
			// not even itself.
			return p.Color.A == this.Color.A
				&& p.Color.R == this.Color.R
				&& p.Color.G == this.Color.G
				&& p.Color.B == this.Color.B
				&& p.Tag == this.Tag
				&& p.Value == this.Value
				&& p.X == this.X
				&& p.Y == this.Y;
		}
		
		/// <summary>
		/// Returns string presentation of object.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return "";
		}
	}
}

// SurfacePoint. Color is System.Drawing's here (the WinForms UI colour, as IntensityPoint).
using ElvaRo.RenderingDefinitions;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows;
using System;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Surface3D point (float values and Color).
	/// </summary>
	[Serializable, Description("3D Surface series data point.")]
	public struct SurfacePoint
	{
		/// <summary>
		/// X-coordinate
		/// </summary>
		[Description("X-coordinate.")]
		public double X;
		/// <summary>
		/// Y-coordinate.
		/// </summary>
		[Description("Y-coordinate.")]
		public double Y;
		/// <summary>
		/// Z-coordinate.
		/// </summary>
		[Description("Z-coordinate.")]
		public double Z;
		/// <summary>
		/// Value field.
		/// </summary>
		[Description("Value field.")]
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
		/// <param name="x">X-coordinate</param>
		/// <param name="y">Y-coordinate</param>
		/// <param name="z">Z-coordinate</param>
		/// <param name="color">Color</param>
		public SurfacePoint(double x, double y, double z, Color color)
		{
			// Overloads without a value store Value as 0, which cannot be told apart from an
			// explicit zero.
			X = x;
			Y = y;
			Z = z;
			Value = 0;
			Color = color;
			Tag = null;
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="x">X-coordinate</param>
		/// <param name="y">Y-coordinate</param>
		/// <param name="z">Z-coordinate</param>
		/// <param name="value">Value</param>
		/// <param name="color">Color</param>
		public SurfacePoint(double x, double y, double z, double value, Color color)
		{
			X = x;
			Y = y;
			Z = z;
			Value = value;
			Color = color;
			Tag = null;
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="z"></param>
		/// <param name="color"></param>
		/// <param name="tag"></param>
		public SurfacePoint(double x, double y, double z, Color color, object tag)
		{
			X = x;
			Y = y;
			Z = z;
			Value = 0;
			Color = color;
			Tag = tag;
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="z"></param>
		/// <param name="value"></param>
		/// <param name="color"></param>
		/// <param name="tag"></param>
		public SurfacePoint(double x, double y, double z, double value, Color color, object tag)
		{
			X = x;
			Y = y;
			Z = z;
			Value = value;
			Color = color;
			Tag = tag;
		}

		/// <summary>
		/// Returns string representation of object.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return "";
		}
	}
}

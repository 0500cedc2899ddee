using ElvaRo.RenderingDefinitions;
using System.ComponentModel;
using System.Diagnostics;
using Color = System.Drawing.Color; // the WinForms UI colour
using System.Windows;
using System;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Series point 3D
	/// </summary>
	[Serializable]
	public struct SeriesPoint3D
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
		/// Z value.
		/// </summary>
		[Description("Z value.")]
		public double Z;
		/// <summary>
		/// Color.
		/// </summary>
		[Description("Color.")]
		public Color Color;
		/// <summary>
		/// Size factor.
		/// </summary>
		[Description("Size factor.")]
		public float SizeFactor;
		/// <summary>
		/// Tag. Freely assignable object.
		/// </summary>
		[Description("Tag. Freely assignable object.")]
		public object Tag;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="z"></param>
		public SeriesPoint3D(double x, double y, double z)
		{
			// Overloads without a color use opaque blue (A 255, R 0, G 0, B 255), and overloads
			// without sizeFactor use 1. By contrast, default(SeriesPoint3D) and fresh array
			// elements get SizeFactor 0 and a Color with every channel 0.
			X = x;
			Y = y;
			Z = z;
			SizeFactor = 1;
			Color = Color.FromArgb(255, 0, 0, 255);
			Tag = null;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="z"></param>
		/// <param name="color"></param>
		public SeriesPoint3D(double x, double y, double z, Color color)
		{
			X = x;
			Y = y;
			Z = z;
			Color = color;
			SizeFactor = 1;
			Tag = null;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="z"></param>
		/// <param name="color"></param>
		/// <param name="sizeFactor"></param>
		public SeriesPoint3D(double x, double y, double z, Color color, float sizeFactor)
		{
			X = x;
			Y = y;
			Z = z;
			Color = color;
			SizeFactor = sizeFactor;
			Tag = null;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public SeriesPoint3D(double x, double y, double z, Color color, float sizeFactor, object tag)
		{
			X = x;
			Y = y;
			Z = z;
			Color = color;
			SizeFactor = sizeFactor;
			Tag = tag;
		}
	}
}

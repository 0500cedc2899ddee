using ElvaRo.RenderingDefinitions;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Media;
using System.Windows;
using System;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Compact seriespoint 3D. Reduced precision.
	/// </summary>
	[Serializable]
	public struct SeriesPointCompactColored3D
	{
		/// <summary>
		/// X value.
		/// </summary>
		[Description("X value.")]
		public float X;
		/// <summary>
		/// Y value.
		/// </summary>
		[Description("Y value.")]
		public float Y;
		/// <summary>
		/// Z value.
		/// </summary>
		[Description("Z value.")]
		public float Z;
		/// <summary>
		/// Color as integer.
		/// </summary>
		[Description("Color as integer.")]
		public int Color;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="z"></param>
		/// <param name="color"></param>
		public SeriesPointCompactColored3D(float x, float y, float z, int color)
		{
			// The int is stored unchanged; nothing here converts or validates its channel layout.
			X = x;
			Y = y;
			Z = z;
			Color = color;
		}
	}
}

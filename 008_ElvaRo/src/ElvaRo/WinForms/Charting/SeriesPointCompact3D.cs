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
	public struct SeriesPointCompact3D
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
		/// Constructor.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="z"></param>
		public SeriesPointCompact3D(float x, float y, float z)
		{
			// Float fields keep about seven significant digits, so 0.1 is held as
			// 0.100000001490116 and 16777217 as 16777216.
			X = x;
			Y = y;
			Z = z;
		}
	}
}

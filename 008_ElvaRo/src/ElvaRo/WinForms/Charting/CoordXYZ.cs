using ElvaRo.RenderingDefinitions;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Media;
using System.Windows;
using System;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// 3D coordinate in float format.
	/// </summary>
	[Serializable]
	public struct CoordXYZ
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
		public CoordXYZ(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}
	}
}

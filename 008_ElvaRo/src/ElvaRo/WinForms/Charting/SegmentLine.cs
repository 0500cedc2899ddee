using ElvaRo.RenderingDefinitions;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Media;
using System.Windows;
using System;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// SegmentLine, Line segment from A to B.
	/// </summary>
	[Serializable, Description("Line segment from A to B.")]
	public struct SegmentLine
	{
		/// <summary>
		/// Point A, X component. 
		/// </summary>
		[Description("Point A, X value.")]
		public double AX;
		/// <summary>
		/// Point A, Y component. 
		/// </summary>
		[Description("Point A, Y value.")]
		public double AY;
		/// <summary>
		/// Point B, X component. 
		/// </summary>
		[Description("Point B, X value.")]
		public double BX;
		/// <summary>
		/// Point B, Y component.
		/// </summary>
		[Description("Point B, Y value.")]
		public double BY;
		/// <summary>
		/// Tag. Freely assignable object.
		/// </summary>
		[Description("Tag. Freely assignable object.")]
		public object Tag;

		/// <summary>
		/// Constructor.
		/// </summary>
		public SegmentLine(double ax, double ay, double bx, double by)
		{
			// Both ends are stored as given. A and B may coincide, which gives a zero-length
			// segment, and no order of the ends is imposed.
			AX = ax;
			AY = ay;
			BX = bx;
			BY = by;
			Tag = null;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public SegmentLine(double ax, double ay, double bx, double by, object tag)
		{
			AX = ax;
			AY = ay;
			BX = bx;
			BY = by;
			Tag = tag;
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

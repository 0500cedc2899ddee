using ElvaRo.RenderingDefinitions;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Media;
using System.Windows;
using System;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Contains the value and exact location of data for one bar in BarSeries3D.
	/// </summary>
	[Serializable, Description("Bar series value for 3D bars.")]
	public class BarSeriesValue3D
	{
		#region Fields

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
		/// Tag. Freely assignable object.
		/// </summary>
		[Description("Tag. Freely assignable object.")]
		public object Tag;
		/// <summary>
		/// Text assigned to bar value.
		/// </summary>
		[Description("Text assigned to bar value.")]
		public string Text;

		/// <summary>
		/// Cached value. XDepth / 2.
		/// </summary>
		[NonSerialized]
		internal double m_halfX;
		/// <summary>
		/// Cached value. ZDepth / 2.
		/// </summary>
		[NonSerialized]
		internal double m_halfZ;
		/// <summary>
		/// Cache value for max achievable amplitude needed for label rendeding.
		/// </summary>
		[NonSerialized]
		internal double m_limitedAmplitude;

		/// <summary>
		/// Status flags of barSeriesValue3D.
		/// </summary>
		[NonSerialized]
		internal gtayi m_status;
		/// <summary>
		/// Series this value belongs to.
		/// </summary>
		[NonSerialized, Description("Series this value belongs to.")]
		internal ElvaRo.WinForms.Charting.Series3D.BarSeries3D m_series;
		// The chart's bar layout (LanneRen.Series3DAndLegend) writes these three.
		[NonSerialized]
		internal double m_dDrawCumulativeGroupWidth;
		[NonSerialized]
		internal double m_dDrawGroupIndex;
		[NonSerialized]
		internal double m_dDrawStartY;

		#endregion Fields


		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		public BarSeriesValue3D()
		{
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="z"></param>
		/// <param name="text"></param>
		public BarSeriesValue3D(double x, double y, double z, string text)
		{
			// Only X, Y, Z, Text and Tag are set. The cached fields m_halfX, m_halfZ,
			// m_limitedAmplitude, m_status and m_series stay at 0 or null until filled elsewhere.
			// Because they are NonSerialized, they are also back at those defaults after
			// deserialization. Unlike the point structs this is a class, so one instance placed in
			// several collections is shared, and an edit through any of them shows in all.
			X = x;
			Y = y;
			Z = z;
			Text = text;
			Tag = null;
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		public BarSeriesValue3D(double x, double y, double z, string text, object tag)
		{
			// Text may be null; it is stored without a check.
			X = x;
			Y = y;
			Z = z;
			Text = text;
			Tag = tag;
		}

		#endregion Constructors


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

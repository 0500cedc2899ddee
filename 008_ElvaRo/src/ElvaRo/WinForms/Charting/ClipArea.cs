using ElvaRo.RenderingDefinitions;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Media;
using System.Windows;
using System;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Contains information of an area that is clipped to prevent drawing of series in these areas. 
	/// </summary>
	[Serializable, Description("Clip area. Prevents data owner series data from rendering in this area. ")]
	public struct ClipArea
	{
		#region Members

		/// <summary>
		/// Begin.
		/// </summary>
		internal double m_Begin;

		/// <summary>
		/// End.
		/// </summary>
		internal double m_End;

		/// <summary>
		/// Clip direction.
		/// </summary>
		internal ClipDirection m_ClipDirection;

		#endregion Members


		#region Properties

		/// <summary>
		/// Margin pixels.
		/// </summary>
		[Description("Margin pixels")]
		public int MarginPixels;

		/// <summary>
		/// Begin value. Start clipping from here.
		/// </summary>
		[Description("Begin value. Start clipping from here.")]
		public double Begin
		{
			get { return m_Begin; }
			set { m_Begin = value; }
		}

		/// <summary>
		/// End value. End clipping here.
		/// </summary>
		[Description("End value. End clipping here.")]
		public double End
		{
			get { return m_End; }
			set { m_End = value; }
		}

		/// <summary>
		/// Clip direction, X or Y.
		/// </summary>
		[Description("Clip direction, X or Y.")]
		public ClipDirection ClipDirection
		{
			get { return m_ClipDirection; }
			set { m_ClipDirection = value; }
		}
		
		/// <summary>
		/// Tag. Freely assignable object.
		/// </summary>
		[Description("Tag. Freely assignable object.")]
		public object Tag;

		#endregion Properties


		#region Constructors


		/// <summary>
		/// Constructor.
		/// </summary>
		public ClipArea(double begin, double end, int marginPixels, ClipDirection clipDirection)
		{
			// Begin and End are stored as given; nothing here requires Begin to be less than End.
			m_Begin = begin;
			m_End = end;
			m_ClipDirection = clipDirection;
			// MarginPixels is an int taken as given; negative values are not rejected here.
			this.MarginPixels = marginPixels;
			Tag = null;
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="begin"></param>
		/// <param name="end"></param>
		/// <param name="marginPixels"></param>
		/// <param name="clipDirection"></param>
		/// <param name="tag"></param>
		public ClipArea(double begin, double end, int marginPixels, ClipDirection clipDirection, object tag)
		{
			m_Begin = begin;
			m_End = end;
			m_ClipDirection = clipDirection;
			this.MarginPixels = marginPixels;
			Tag = tag;
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="begin"></param>
		/// <param name="end"></param>
		/// <param name="clipDirection"></param>
		public ClipArea(double begin, double end, ClipDirection clipDirection)
		{
			// Overloads without marginPixels use a margin of 0.
			m_Begin = begin;
			m_End = end;
			m_ClipDirection = clipDirection;
			this.MarginPixels = 0;
			Tag = null;
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="begin"></param>
		/// <param name="end"></param>
		/// <param name="clipDirection"></param>
		/// <param name="tag"></param>
		public ClipArea(double begin, double end, ClipDirection clipDirection, object tag)
		{
			m_Begin = begin;
			m_End = end;
			m_ClipDirection = clipDirection;
			this.MarginPixels = 0;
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

using ElvaRo.RenderingDefinitions;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Media;
using System.Windows;
using System;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Polygon3D Point
	/// </summary>
	[Serializable, Description("Point, Polygon3D format (x,z).")]
	public struct Polygon3DPoint
	{
		/// <summary>
		/// X value.
		/// </summary>
		internal double m_X;
		/// <summary>
		/// Z value.
		/// </summary>
		internal double m_Z;
		/// <summary>
		/// Tag. Freely assignable object.
		/// </summary>
		internal object m_Tag;

		/// <summary>
		/// Constructor. 
		/// </summary>
		public Polygon3DPoint(double x, double z)
		{
			// The point carries X and Z only; there is no Y component to set.
			m_X = x;
			m_Z= z;
			m_Tag = null;
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="z"></param>
		/// <param name="tag"></param>
		public Polygon3DPoint(double x, double z, object tag)
		{
			m_X = x;
			m_Z = z;
			m_Tag = tag;
		}

		/// <summary>
		/// X value.
		/// </summary>
		[Description("X value.")]
		public double X
		{
			get { return m_X; }
			set { m_X = value; }
		}

		/// <summary>
		/// Z value.
		/// </summary>
		[Description("Z value.")]
		public double Z
		{
			get { return m_Z; }
			set { m_Z = value; }
		}

		/// <summary>
		/// Tag. Freely assignable object.
		/// </summary>
		[Description("Tag. Freely assignable object.")]
		public object Tag
		{
			get { return m_Tag; }
			set { m_Tag = value; }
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

using ElvaRo.RenderingDefinitions;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Media;
using System.Windows;
using System;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// SmithSeriesPoint, Smith series point format (Real, ImgValue, Optional Tag).
	/// </summary>
	[Serializable, Description("Smith series point.")]
	public struct SmithSeriesPoint : IRoundSeriesPoint, IPointSmith, IPointRound
	{
		#region Fields

		/// <summary>
		/// The fields are declared imaginary first, but both constructors take the real part first.
		/// </summary>
		internal double m_Img;

		internal double m_Real;

		/// <summary>
		/// Tag. Freely assignable object.
		/// </summary>
		[Description("Tag. Freely assignable object.")]
		public object Tag;

		#endregion Fields


		#region Properties

		/// <summary>
		/// Imaginary component.
		/// </summary>
		[Description("Imaginary component.")]
		public double ImgValue
		{
			[DebuggerStepThrough]
			get { return m_Img; }
			[DebuggerStepThrough]
			set { m_Img = value; }
		}

		/// <summary>
		/// Real component.
		/// </summary>
		[Description("Real component.")]
		public double RealValue
		{
			[DebuggerStepThrough]
			get { return m_Real; }
			[DebuggerStepThrough]
			set { m_Real = value; }
		}

		#endregion Properties


		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		public SmithSeriesPoint(double real, double imgValue)
		{
			// Both parts are stored as given; no range is checked or normalized here.
			m_Real = real;
			m_Img = imgValue;
			Tag = null;
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		public SmithSeriesPoint(double real, double imgValue, object tag)
		{
			m_Real = real;
			m_Img = imgValue;
			Tag = tag;
		}

		#endregion Constructors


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

// PolarSeriesPoint. Colour: System.Drawing.Color (ChartExtensions.ToColor).
using ElvaRo.RenderingDefinitions;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Media;
using System.Windows;
using System;
// The WinForms UI colour.
using Color = System.Drawing.Color;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// PolarSeriesPoint, Polar series point format (Angle, Amplitude, Value, Optional Tag, Color)
	/// </summary>
	[Serializable, Description("Polar series point.")]
	public struct PolarSeriesPoint : IRoundSeriesPoint, IPointPolar, IPointRound, IColorPointInt, IColoredPoint
	{
		#region Fields

		/// <summary>
		/// Angle (in degrees)
		/// </summary>
		internal double m_Angle;
		/// <summary>
		/// Amplitude
		/// </summary>
		internal double m_Amplitude;
		// Color
		int m_iColor;
		/// <summary>
		/// Value
		/// </summary>
		internal float m_Value;
		/// <summary>
		/// Tag. Freely assignable object.
		/// </summary>
		[Description("Tag. Freely assignable object.")]
		public object Tag;


		#endregion Fields


		#region Properties

		/// <summary>
		/// Angle (degrees).
		/// </summary>
		[Description("Angle (degrees).")]
		public double Angle
		{
			// DebuggerStepThrough makes the debugger step over these accessors. The angle is
			// stored as given, in degrees: it is not wrapped into 0..360 and negative values are
			// kept.
			[DebuggerStepThrough]
			get { return m_Angle; }
			[DebuggerStepThrough]
			set { m_Angle = value; }
		}

		/// <summary>
		/// Amplitude.
		/// </summary>
		[Description("Amplitude.")]
		public double Amplitude
		{
			// Stored as given; a negative amplitude is not rejected or folded into the angle here.
			[DebuggerStepThrough]
			get { return m_Amplitude; }
			[DebuggerStepThrough]
			set { m_Amplitude = value; }
		}
		
		/// <summary>
		/// Value (float).
		/// </summary>
		[Description("Value (float).")]
		public float Value
		{
			[DebuggerStepThrough]
			get { return m_Value; }
			[DebuggerStepThrough]
			set { m_Value = value; }
		}
		/// <summary>
		/// Point color.
		/// </summary>
		public Color PointColor
		{
			// The color exists only as the int in m_iColor, so every read and write goes through
			// that int form. Because this is a struct, setting PointColor on a copy, such as an
			// element read from a List, leaves the stored element unchanged.
			get { return ElvaRo.RenderingDefinitions.ColorRD.FromArgb( m_iColor ).ToColor();  }
			set { m_iColor = value.ToArgb(); }
		}
		/// <summary>
		/// Hands out the stored int as it is, without the conversion PointColor applies on read.
		/// </summary>
		int IColorPointInt.ColorInt
		{
			get { return m_iColor; }
		}

		#endregion Properties


		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		public PolarSeriesPoint(double angle, double amplitude, float value)
		{
			// Overloads without a color leave m_iColor at 0, the same int that
			// default(PolarSeriesPoint) holds.
			m_Angle = angle;
			m_Amplitude = amplitude;
			m_Value = value;
			Tag = null;
			m_iColor = 0;
		}
		/// <summary>
		/// Constructor. 
		/// </summary>
		/// <param name="angle">Angle (degrees)</param>
		/// <param name="amplitude">Amplitude</param>
		/// <param name="value">Value (float)</param>
		/// <param name="color">Color</param>
		public PolarSeriesPoint(double angle, double amplitude, float value, Color color)
		{
			m_Angle = angle;
			m_Amplitude = amplitude;
			m_Value = value;
			Tag = null;
			m_iColor = color.ToArgb();
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		public PolarSeriesPoint(double angle, double amplitude, float value, object tag)
		{
			m_Angle = angle;
			m_Amplitude = amplitude;
			m_Value = value;
			Tag = tag;
			m_iColor = 0;
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		public PolarSeriesPoint(double angle, double amplitude, float value, object tag, Color color)
		{
			m_Angle = angle;
			m_Amplitude = amplitude;
			m_Value = value;
			Tag = tag;
			m_iColor = color.ToArgb();
		}

		/// <summary>
		/// Constructor. Constructor uses amplitude as value. 
		/// </summary>
		/// <param name="angle">Angle (degrees)</param>
		/// <param name="amplitude">Amplitude</param>
		public PolarSeriesPoint(double angle, double amplitude)
		{
			m_Angle = angle;
			m_Amplitude = amplitude;
			// Value is the amplitude narrowed to float, so precision drops: 16777217.0 becomes
			// 16777216f, and amplitudes beyond the float range become infinity. After construction
			// the two fields are independent, so setting Amplitude does not update Value.
			m_Value = (float)amplitude;
			Tag = null;
			m_iColor = 0;
		}
		/// <summary>
		/// Constructor. Constructor uses amplitude as value. 
		/// </summary>
		/// <param name="angle">Angle (degrees)</param>
		/// <param name="amplitude">Amplitude</param>
		/// <param name="color">Color</param>
		public PolarSeriesPoint(double angle, double amplitude, Color color)
		{
			m_Angle = angle;
			m_Amplitude = amplitude;
			m_Value = (float)amplitude;
			Tag = null;
			m_iColor = color.ToArgb();
		}
		/// <summary>
		/// Constructor. Constructor uses amplitude as value.
		/// </summary>
		public PolarSeriesPoint(double angle, double amplitude, object tag)
		{
			m_Angle = angle;
			m_Amplitude = amplitude;
			m_Value = (float)amplitude;
			Tag = tag;
			m_iColor = 0;
		}
		/// <summary>
		/// Constructor. Constructor uses amplitude as value.
		/// </summary>
		public PolarSeriesPoint(double angle, double amplitude, object tag, Color color)
		{
			m_Angle = angle;
			m_Amplitude = amplitude;
			m_Value = (float)amplitude;
			Tag = tag;
			m_iColor = color.ToArgb();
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

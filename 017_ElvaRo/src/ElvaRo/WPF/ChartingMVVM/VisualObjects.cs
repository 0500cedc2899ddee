using ElvaRo.Common.InternalExtensions;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Diagnostics;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM
{
	/// <summary>
	/// IntensityPoint, XY Series data point. format (X,Y,value,color, optional tag).
	/// </summary>
	[Serializable, Description("Intensity series XY data point.")]
	public struct IntensityPoint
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
		/// Value.
		/// </summary>
		[Description("Value.")]
		public double Value;
		/// <summary>
		/// Color.
		/// </summary>
		[Description("Color.")]
		public Color Color;
		/// <summary>
		/// Tag. Freely assignable object.
		/// </summary>
		[Description("Tag. Freely assignable object.")]
		public object Tag;

		/// <summary>
		/// Constructor.
		/// </summary>
		public IntensityPoint(double x, double y, double value, Color color)
		{
			// Struct constructors must assign every field before returning, so Tag is set to null
			// explicitly instead of being left out.
			X = x;
			Y = y;
			Value = value;
			Color = color;
			Tag = null;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public IntensityPoint(double x, double y, double value, Color color, object tag)
		{
			X = x;
			Y = y;
			Value = value;
			Color = color;
			Tag = tag;
		}

		/// <summary>
		/// Explicit override for Equals.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			IntensityPoint p = (IntensityPoint)obj; // Exception if obj is not IntensityPoint.
			// Colors are compared channel by channel. Tag is compared by reference, since both
			// sides are typed object, so two points holding equal but distinct tag objects are not
			// equal. Doubles use ==, so a point whose X, Y or Value is NaN never equals anything,
			// not even itself.
			return p.Color.A == this.Color.A
				&& p.Color.R == this.Color.R
				&& p.Color.G == this.Color.G
				&& p.Color.B == this.Color.B
				&& p.Tag == this.Tag
				&& p.Value == this.Value
				&& p.X == this.X
				&& p.Y == this.Y;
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
			get { return ElvaRo.RenderingDefinitions.ColorRD.FromArgb( m_iColor ).ToPlatColor();  }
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


	#region 3D ****************************************************************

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

	/// <summary>
	/// Surface3D point (float values and Color).
	/// </summary>
	[Serializable, Description("3D Surface series data point.")]
	public struct SurfacePoint
	{
		/// <summary>
		/// X-coordinate
		/// </summary>
		[Description("X-coordinate.")]
		public double X;
		/// <summary>
		/// Y-coordinate.
		/// </summary>
		[Description("Y-coordinate.")]
		public double Y;
		/// <summary>
		/// Z-coordinate.
		/// </summary>
		[Description("Z-coordinate.")]
		public double Z;
		/// <summary>
		/// Value field.
		/// </summary>
		[Description("Value field.")]
		public double Value;
		/// <summary>
		/// Color.
		/// </summary>
		[Description("Color.")]
		public Color Color;
		/// <summary>
		/// Tag. Freely assignable object.
		/// </summary>
		[Description("Tag. Freely assignable object.")]
		public object Tag;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="x">X-coordinate</param>
		/// <param name="y">Y-coordinate</param>
		/// <param name="z">Z-coordinate</param>
		/// <param name="color">Color</param>
		public SurfacePoint(double x, double y, double z, Color color)
		{
			// Overloads without a value store Value as 0, which cannot be told apart from an
			// explicit zero.
			X = x;
			Y = y;
			Z = z;
			Value = 0;
			Color = color;
			Tag = null;
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="x">X-coordinate</param>
		/// <param name="y">Y-coordinate</param>
		/// <param name="z">Z-coordinate</param>
		/// <param name="value">Value</param>
		/// <param name="color">Color</param>
		public SurfacePoint(double x, double y, double z, double value, Color color)
		{
			X = x;
			Y = y;
			Z = z;
			Value = value;
			Color = color;
			Tag = null;
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="z"></param>
		/// <param name="color"></param>
		/// <param name="tag"></param>
		public SurfacePoint(double x, double y, double z, Color color, object tag)
		{
			X = x;
			Y = y;
			Z = z;
			Value = 0;
			Color = color;
			Tag = tag;
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="z"></param>
		/// <param name="value"></param>
		/// <param name="color"></param>
		/// <param name="tag"></param>
		public SurfacePoint(double x, double y, double z, double value, Color color, object tag)
		{
			X = x;
			Y = y;
			Z = z;
			Value = value;
			Color = color;
			Tag = tag;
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
		// BarSeries3D lays the bar groups out through these; the group itself is m_status.
		/// <summary>Width of the bars placed before this one in its group.</summary>
		[NonSerialized]
		internal double m_dDrawCumulativeGroupWidth;
		/// <summary>Position of this value in its group.</summary>
		[NonSerialized]
		internal double m_dDrawGroupIndex;
		/// <summary>Y where a stacked bar starts.</summary>
		[NonSerialized]
		internal double m_dDrawStartY;

		/// <summary>
		/// Bar group of this value (the chart's 3D bar pass sets it).
		/// </summary>
		[NonSerialized]
		internal ElvaRo.WPF.ChartingMVVM.Series3D.BarGroupData3D m_status;
		/// <summary>
		/// Series this value belongs to.
		/// </summary>
		[NonSerialized, Description("Series this value belongs to.")]
		internal ElvaRo.WPF.ChartingMVVM.Series3D.BarSeries3D m_series;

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

	#endregion ****************************************************************


    /// <summary>
    /// 2D coordinate in double format.
    /// </summary>
    [Serializable]
	[Description("2D coordinate, double format.")]
	public struct CoordXY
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
        /// Tag. Freely assignable object.
        /// </summary>
        [Description("Tag. Freely assignable object.")]
		public object Tag;

        /// <summary>
		/// Coordinate.
        /// </summary>
		/// <param name="x">X value.</param>
		/// <param name="y">Y value.</param>
		public CoordXY(double x, double y)
        {
			// Tag is assigned explicitly because a struct constructor must set every field.
			X = x;
			Y = y;
			Tag = null;
		}
        /// <summary>
		/// Coordinate.
        /// </summary>
		/// <param name="x">X value.</param>
		/// <param name="y">Y value.</param>
		/// <param name="tag">Tag. Freely assignable object.</param>
		public CoordXY(double x, double y, object tag)
        {
			X = x;
			Y = y;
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

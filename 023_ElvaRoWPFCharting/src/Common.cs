using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Markup;
using System.Globalization;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;
using SharpDX.Direct3D;
using SharpDX;
using Colors = System.Windows.Media.Colors;


namespace ElvaRo.WPF.Charting
{
    public enum AxisValueType
    {
        Number = 1,
        DateTime = 2,
        Time = 3,
        MapCoordsDegrees = 4,
        MapCoordsDegNESW = 5,
        MapCoordsDegMinSecNESW = 6,
        MapCoordsDegPadMinSecNESW = 7
    }

    #region Chart
    /// <summary>
    /// Field-based view settings for the 3D chart; the defaults (60 degrees width, zero height and
    /// offsets) apply only to code that sets the fields directly, because the sole constructor
    /// overwrites all four.
    /// </summary>
    public class ChartViewDimension3D
    {
        public double WidthDegrees = 60.0;
        /// <summary>
        /// Stores the heightDegrees constructor argument.
        /// </summary>
        public double HeightDegree = 0.0;
        public double CenterOffsetX = 0.0;
        public double CenterOffsetY = 0.0;

        public ChartViewDimension3D(double widthDegrees, double heightDegrees, double centerOffsetX, double centerOffsetY)
        {
            this.WidthDegrees = widthDegrees;
            this.HeightDegree = heightDegrees;
            this.CenterOffsetX = centerOffsetX;
            this.CenterOffsetY = centerOffsetY;
        }
    }

    public enum WheelNavigationDirection
    {
        Any = 0,
        Horizontal = 1,
        Vertical = 2,
    }

    public enum IntensityBlurringOperation
    {
        Disabled = 0,
        AntiShading = 1,
    }


    public enum RenderingQuality
    {
        Default = 0,
        Medium = 1,
    }

    public enum View3DDimensionType
    {
        Default = 0,
        Custom = 1
    }

    public enum HorizontalAnchoring
    {
        Left = 0,
        Center = 1,
        Right = 2
    }

    public enum VerticalAnchoring
    {
        Top = 0,
        Center = 1,
        Bottom = 2
    }

    public enum ThumbSide
    {
        None = 0,
        Left = 1,
        Right = 2,
        Bottom = 3,
        Top = 4,
        Band = 5,
    }

    public enum LegendPlacement
    {
        ChartArea = 0,
        OwnerArea = 1
    }

    public enum ChartViewDimension3DZoomType
    {
        Standard = 0,
        JavaStyle = 1
    }
    #endregion


    #region Miscelaneous
    /// <summary>
    /// PointInt(int x, int y) is used to store integer coordinates.
    /// PointInt can by converted to/from Point and PointF.
    /// </summary>
    public class PointIntConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;
            else
                return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                // Splits on comma only, so "10,20" gives (10, 20); fewer than two tokens throws
                // IndexOutOfRangeException, and tokens after the second are ignored.
                string[] tokens = ((string)value).Split(new char[] { ',' });
                // Convert.ToInt32(string) parses with the current thread culture and throws
                // FormatException on non-integer text such as "1.5".
                int x = Convert.ToInt32(tokens[0]);
                int y = Convert.ToInt32(tokens[1]);
                return new PointInt(x, y);
            }
            else
                return new PointInt(-1,-1);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                PointInt size = (PointInt)value;
                // Produces "X,Y" with no spaces, the same shape ConvertFrom splits, so a round
                // trip of integers returns the same point.
                return size.X + "," + size.Y;
            }
            else
                return new PointInt(-1, -1);
        }
    }

    /// <summary>
    /// SizeInt (int cx, int cy) is used to store integer sizes. 
    /// SizeInt(0,0) is interpreted as Automatic size, usually chart's size auto-fitted to current control size. 
    /// SizeInt can by converted to/from Size and SizeF.
    /// </summary>
    public class SizeIntConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;
            else
                return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                // Same comma split as PointIntConverter: "800,600" gives width 800, height 600; a
                // single token throws.
                string[] tokens = ((string)value).Split(new char[] { ',' });
                int cx = Convert.ToInt32(tokens[0]);
                int cy = Convert.ToInt32(tokens[1]);
                return new SizeInt(cx, cy);
            }
            else
            {         
                // A non-string source yields (0,0), which the summary above describes as the
                // automatic size.
                return new SizeInt(0,0);
            }
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                SizeInt size = (SizeInt)value;
                return size.Width + "," + size.Height;
            }
            else
                return new SizeInt(0, 0);
        }
    }

    /// <summary>
    /// Size (double width, double height) is used to store sizes in double format.
    /// Size can by converted to/from Size and PointInt.
    /// </summary>
    public class SizeDoubleConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;
            else
                return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                string[] tokens = ((string)value).Split(new char[] { ',' });
                double cx = Convert.ToDouble(tokens[0], culture);
                double cy = Convert.ToDouble(tokens[1], culture);
                return new SizeDouble(cx, cy);
            }
            else
                return new SizeDouble(0f, 0f);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                SizeDouble size = (SizeDouble)value;
                // Doubles are formatted with the current culture; where that culture uses a
                // decimal comma, 1.5 writes as "1,5", and parsing the result back splits at the
                // wrong comma.
                return size.Width + "," + size.Height;
            }
            else
                return new SizeDouble(0f, 0f);
        }
    }

    /// <summary>
    /// PointDouble (double x, double y) is used to store double coordinates.
    /// </summary>
    public class PointDoubleConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;
            else
                return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                string[] tokens = ((string)value).Split(new char[] { ',' });
                // Parsing uses the supplied culture (the thread culture when none is given) and
                // splits only on commas.
                double x = Convert.ToDouble(tokens[0], culture);
                double y = Convert.ToDouble(tokens[1], culture);
                return new PointDouble(x, y);
            }
            else
                return new PointDouble(0, 0);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                PointDouble size = (PointDouble)value;
                // "X,Y" with culture-formatted doubles; only cultures with a dot decimal separator
                // round-trip through ConvertFrom.
                return size.X + "," + size.Y;
            }
            else
                return new PointDouble(0, 0);
        }
    }


    #endregion

    public enum EventSender
    {
        None,
        View2D,
        View3D,
        Row
    }
}

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Holds a float intensity grid with its X and Y data ranges; the ranges default to 0..10 and
    /// the intensity range to 0..0.
    /// </summary>
    public class IntensityDataSet
    {
        public float[] intensityValues;
        public float xMin = 0.0f;
        public float xEnd = 10.0f;
        public float yMin = 0.0f;
        public float yEnd = 10.0f;
        public float intensityMax = 0.0f;
        public float intensityMin = 0.0f;
        public int intensityValuesTranslucent = 0;
        public int intensityValuesTransparent = 0;
        public bool yAxisInverted = false;
    }

    /// <summary>PointFloat (float x, float y) is used to store float coordinates.</summary>
    public struct PointFloat
    {
        /// <summary>Float X coordinate</summary>
        public float X;

        /// <summary>Float Y coordinate</summary>
        public float Y;

        /// <summary>Initializes a new instance of the PointFloat structure.</summary>
        public PointFloat(float x, float y)
        {
            X = x;
            Y = y;
        }

        /// <summary>Point with both coordinates NaN: "no point".</summary>
        public static PointFloat NaN
        {
            get { return new PointFloat(float.NaN, float.NaN); }
        }

        /// <summary>Same as <see cref="NaN"/>.</summary>
        public static PointFloat NaNPoint
        {
            get { return NaN; }
        }

        // The members below are those the chart's drawing code calls on its points (ViewSmith, GridLine(Tree),
        // AxisSmith, SmithEventMarker, MathRoutines).

        /// <summary>True when either coordinate is NaN.</summary>
        public bool IsNaN
        {
            get { return float.IsNaN(X) || float.IsNaN(Y); }
        }

        /// <summary>True when both coordinates are within eps of zero.</summary>
        public bool IsZero(float eps)
        {
            return System.Math.Abs(X) < eps && System.Math.Abs(Y) < eps;
        }

        /// <summary>Distance to another point.</summary>
        public float DistanceTo(PointFloat other)
        {
            float dx = other.X - X, dy = other.Y - Y;
            return (float)System.Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>Angle in radians of the direction from this point to another (System.Math.Atan2 of the
        /// difference). With positive set, the angle is given in [0, 2pi) instead of (-pi, pi].</summary>
        public double AngleToPoint(PointFloat other, bool positive)
        {
            double angle = System.Math.Atan2(other.Y - Y, other.X - X);
            if (positive && angle < 0)
            {
                angle += 2.0 * System.Math.PI;
            }
            return angle;
        }

        /// <summary>As <see cref="AngleToPoint(PointFloat, bool)"/>, for a point the Smith grid lines hold in
        /// the rendering core's type (GridLine).</summary>
        internal double AngleToPoint(ElvaRo.RenderingDefinitions.PointFloat other, bool positive)
        {
            return AngleToPoint(new PointFloat(other.X, other.Y), positive);
        }

        /// <summary>Rotates this point about the origin by an angle in radians (x cos - y sin, x sin + y cos).</summary>
        public void Rotate(float angleRad)
        {
            Rotate((float)System.Math.Sin(angleRad), (float)System.Math.Cos(angleRad));
        }

        /// <summary>Rotates this point about the origin, given the sine and cosine of the angle.</summary>
        public void Rotate(float sin, float cos)
        {
            float x = X, y = Y;
            X = x * cos - y * sin;
            Y = x * sin + y * cos;
        }

        /// <summary>Point at the given angle (radians) and distance from the origin.</summary>
        public static PointFloat FromAngle(double angleRad, double length)
        {
            return new PointFloat((float)(System.Math.Cos(angleRad) * length), (float)(System.Math.Sin(angleRad) * length));
        }

        public static bool operator ==(PointFloat a, PointFloat b)
        {
            return a.X == b.X && a.Y == b.Y;
        }

        public static bool operator !=(PointFloat a, PointFloat b)
        {
            return !(a == b);
        }

        public static PointFloat operator +(PointFloat a, PointFloat b)
        {
            return new PointFloat(a.X + b.X, a.Y + b.Y);
        }

        public static PointFloat operator -(PointFloat a, PointFloat b)
        {
            return new PointFloat(a.X - b.X, a.Y - b.Y);
        }

        public static PointFloat operator *(PointFloat a, PointFloat b)
        {
            return new PointFloat(a.X * b.X, a.Y * b.Y);
        }

        public static PointFloat operator *(PointFloat point, float factor)
        {
            return new PointFloat(point.X * factor, point.Y * factor);
        }

        public static PointFloat operator /(PointFloat a, PointFloat b)
        {
            return new PointFloat(a.X / b.X, a.Y / b.Y);
        }

        public static PointFloat operator /(PointFloat point, float divisor)
        {
            return new PointFloat(point.X / divisor, point.Y / divisor);
        }

        public override bool Equals(object obj)
        {
            return obj is PointFloat && this == (PointFloat)obj;
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ (Y.GetHashCode() << 1);
        }
    }

    /// <summary>PointDouble (double x, double y) is used to store double coordinates.</summary>
    public struct PointDouble
    {
        /// <summary>Double X coordinate</summary>
        public double X;

        /// <summary>Double Y coordinate</summary>
        public double Y;

        /// <summary>Initializes a new instance of the PointDouble structure.</summary>
        public PointDouble(double x, double y)
        {
            X = x;
            Y = y;
        }

        // Value equality; RenderOptionsCommon compares line offsets with it.
        public static bool operator ==(PointDouble a, PointDouble b)
        {
            return a.X == b.X && a.Y == b.Y;
        }

        public static bool operator !=(PointDouble a, PointDouble b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is PointDouble && this == (PointDouble)obj;
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ (Y.GetHashCode() << 1);
        }
    }

    /// <summary>
    /// Size (double width, double height) is used to store sizes in double format.
    /// Size can by converted to/from Size and PointInt.
    /// </summary>
    public struct SizeDouble
    {
        /// <summary>Double width</summary>
        public double Width;

        /// <summary>Double height</summary>
        public double Height;

        /// <summary>Initializes a new instance of the SizeDouble structure.</summary>
        public SizeDouble(double width, double height)
        {
            Width = width;
            Height = height;
        }

        /// <summary>Returns a string representation of this SizeDouble.</summary>
        public override string ToString()
        {
            // Display text only; use SizeDoubleConverter for a parseable "Width,Height" string.
            return String.Format("Width = {0}, Height = {1}", Width, Height);
        }
    }


    /// <summary>
    /// Reference type, unlike PointDouble, so copies share state and a new instance starts at (0,
    /// 0).
    /// </summary>
    public class LocationDouble
    {
        public double X = 0;
        public double Y = 0;
    }
}

namespace ElvaRo.WPF.Charting
{
    public enum MouseEventAction
    {
        Default = 0,
        PanDrag = 1,
        ZoomDrag = 2,
        RotateDrag = 3,
        SelectDrag = 4,
        CreateDrag = 5,
        Ignore = 6
    }
}

namespace ElvaRo.WPF.Charting
{
    internal static class TypeConversionExtensions
    {
        internal static ElvaRo.WPF.Charting.PointFloat ToWpfType(this ElvaRo.RenderingDefinitions.PointFloat value)
        {
            // Component-wise copy between the rendering layer's point and the chart-layer struct
            // of the same name.
            return new ElvaRo.WPF.Charting.PointFloat(value.X, value.Y);
        }

        internal static ElvaRo.RenderingDefinitions.PointFloat ToSdkType(this ElvaRo.WPF.Charting.PointFloat value)
        {
            return new ElvaRo.RenderingDefinitions.PointFloat(value.X, value.Y);
        }

        internal static ElvaRo.WPF.Charting.PointInt ToWpfType(this ElvaRo.RenderingDefinitions.PointInt value)
        {
            return new ElvaRo.WPF.Charting.PointInt(value.X, value.Y);
        }

        internal static ElvaRo.WPF.Charting.SizeInt ToWpfType(this ElvaRo.RenderingDefinitions.SizeInt value)
        {
            return new ElvaRo.WPF.Charting.SizeInt(value.Width, value.Height);
        }

        internal static ElvaRo.WPF.Charting.BorderType ToWpfType(this global::ElvaRo.RenderingDefinitions.BorderType value)
        {
            // Direct numeric cast: each core BorderType value maps to the BorderType member with the same
            // underlying number, so both enums must keep matching values and order.
            return (ElvaRo.WPF.Charting.BorderType)value;
        }

        /// <summary>
        /// Element-by-element copy into a new array of the same length; an empty input gives an
        /// empty array and a null input throws NullReferenceException on value.Length.
        /// </summary>
        internal static ElvaRo.WPF.Charting.PointFloat[] ToWpfType(this ElvaRo.RenderingDefinitions.PointFloat[] value)
        {
            ElvaRo.WPF.Charting.PointFloat[] r = new ElvaRo.WPF.Charting.PointFloat[value.Length];
            for (int t = 0; t < value.Length; t++) { r[t] = new ElvaRo.WPF.Charting.PointFloat(value[t].X, value[t].Y); }
            return r;
        }

        /// <summary>
        /// The int is read as packed 32-bit ARGB through System.Drawing.Color.FromArgb, so the top
        /// byte is alpha: 0xFF0000FF is opaque blue and a value with alpha 0 is fully transparent.
        /// </summary>
        internal static System.Windows.Media.Color ToColor(this int value)
        {
            System.Windows.Media.Color wpfColor = ElvaRo.WPF.Charting.ExtensionsClass.ToWpfColor(System.Drawing.Color.FromArgb(value));
            return wpfColor;
        }
    }
}

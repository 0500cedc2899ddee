// The chart's own public point types: RenderingConversionExtensions converts them to and from the core's internal ones.
using System;
using System.ComponentModel;

namespace ElvaRo.WPF.ChartingMVVM
{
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

        // DistanceTo and AngleToPoint (Sector and ChartPane call them on this point).
        /// <summary>Distance to another point.</summary>
        public float DistanceTo(PointFloat other)
        {
            float dx = other.X - X, dy = other.Y - Y;
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>Angle in radians of the direction from this point to another (Math.Atan2 of the
        /// difference). With positive set, the angle is given in [0, 2pi) instead of (-pi, pi].</summary>
        public double AngleToPoint(PointFloat other, bool positive)
        {
            double angle = Math.Atan2(other.Y - Y, other.X - X);
            if (positive && angle < 0)
            {
                angle += 2.0 * Math.PI;
            }
            return angle;
        }

        /// <summary>True when both coordinates are within eps of zero (the pixel-alignment loop in LanneRen_Draw calls it).</summary>
        internal bool IsAlmostZero(float eps)
        {
            return Math.Abs(X) < eps && Math.Abs(Y) < eps;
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
    }

    /// <summary>PointInt (int x, int y) is used to store integer coordinates.
    /// PointInt can by converted to/from Point and PointF.
    /// </summary>
    public struct PointInt
    {
        /// <summary>Integer X coordinate</summary>
        public int X;

        /// <summary>Integer Y coordinate</summary>
        public int Y;

        /// <summary>Initializes a new instance of the PointInt structure.</summary>
        public PointInt(int x, int y)
        {
            X = x;
            Y = y;
        }

        /// <summary>Initializes a new instance of the PointInt structure, rounding each coordinate.</summary>
        public PointInt(float x, float y)
        {
            X = (int)System.Math.Round(x, System.MidpointRounding.AwayFromZero);
            Y = (int)System.Math.Round(y, System.MidpointRounding.AwayFromZero);
        }
    }

    /// <summary>
    /// Size (int cx, int cy) is used to store integer sizes.
    /// SizeInt(-1,-1) is interpreted as Automatic size, usually chart's size auto-fitted to current control size.
    /// SizeInt can by converted to/from Size and SizeF.
    /// </summary>
    public struct SizeInt
    {
        /// <summary>Integer width</summary>
        public int Width;

        /// <summary>Integer height</summary>
        public int Height;

        /// <summary>Initializes a new instance of the SizeInt structure.</summary>
        public SizeInt(int width, int height)
        {
            Width = width;
            Height = height;
        }

        /// <summary>Returns a string representation of this SizeInt.</summary>
        public override string ToString()
        {
            // Descriptive text such as "Width = 800, Height = 600", not the "800,600" form that
            // SizeIntConverter parses.
            return String.Format("Width = {0}, Height = {1}", Width, Height);
        }
    }
}

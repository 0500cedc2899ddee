using System;
using System.ComponentModel;

namespace ElvaRo.WPF.BindableCharting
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

        /// <summary>Initializes a point from the rendering core's point (ViewPolar/ViewSmith copy ViewBase.ViewSize this way).</summary>
        internal PointFloat(ElvaRo.RenderingDefinitions.PointFloat p) : this(p.X, p.Y)
        {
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

        // The members below are those the chart's drawing code calls on its points (LanneRen.PieAndPolar,
        // LanneRen.MouseAndDispose, LightningChart.SaveAndClipboard, View3DBase, ViewSmith, GridLine(Tree), MathRoutines).

        /// <summary>True when either coordinate is NaN.</summary>
        public bool IsNaN
        {
            get { return float.IsNaN(X) || float.IsNaN(Y); }
        }

        /// <summary>True when both coordinates are within eps of zero.</summary>
        public bool IsZero(float eps)
        {
            return Math.Abs(X) < eps && Math.Abs(Y) < eps;
        }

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

        /// <summary>As <see cref="AngleToPoint(PointFloat, bool)"/>, for a point the Smith grid lines hold in
        /// the rendering core's type (GridLine).</summary>
        internal double AngleToPoint(ElvaRo.RenderingDefinitions.PointFloat other, bool positive)
        {
            return AngleToPoint(new PointFloat(other.X, other.Y), positive);
        }

        /// <summary>Rotates this point about the origin by an angle in radians (x cos - y sin, x sin + y cos).</summary>
        public void Rotate(float angleRad)
        {
            Rotate((float)Math.Sin(angleRad), (float)Math.Cos(angleRad));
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
            return new PointFloat((float)(Math.Cos(angleRad) * length), (float)(Math.Sin(angleRad) * length));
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

    /// <summary>PointInt (int x, int y) is used to store integer coordinates.
    /// PointInt can by converted to/from Point and PointF.
    /// </summary>
    public struct PointInt
    {
        /// <summary>Integer X coordinate</summary>
        public int X;

        /// <summary>Integer Y coordinate</summary>
        public int Y;

        /// <summary>The point (0, 0) (LanneRen.PieAndPolar starts the legend box margins from it).</summary>
        public static readonly PointInt Empty = new PointInt(0, 0);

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

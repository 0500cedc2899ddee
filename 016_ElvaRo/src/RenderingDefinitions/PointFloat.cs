using System;
using System.ComponentModel;

namespace ElvaRo.RenderingDefinitions
{
    /// <summary>
    /// Point, float format.
    /// </summary>
    [Serializable]
    [Description("Point, float format.")]
    internal struct PointFloat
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

        public PointFloat(float x, float y)
        {
            this.X = x;
            this.Y = y;
        }

        /// <summary>
        /// A point that is not set.
        /// </summary>
        public static readonly PointFloat NaN = new PointFloat(float.NaN, float.NaN);

        /// <summary>
        /// Direction of the point from the origin, in radians (Math.Atan2 of Y and X).
        /// </summary>
        public double Angle
        {
            get { return Math.Atan2(Y, X); }
        }

        /// <summary>
        /// The point at the given distance from the origin in the given direction (radians).
        /// </summary>
        public static PointFloat FromAngle(double angleRad, double length)
        {
            return new PointFloat((float)(Math.Cos(angleRad) * length), (float)(Math.Sin(angleRad) * length));
        }

        /// <summary>
        /// True when either coordinate is NaN (a point that is not set).
        /// </summary>
        public bool IsNaN
        {
            get { return float.IsNaN(X) || float.IsNaN(Y); }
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
            return X.GetHashCode() ^ (Y.GetHashCode() * 397);
        }
    }
}

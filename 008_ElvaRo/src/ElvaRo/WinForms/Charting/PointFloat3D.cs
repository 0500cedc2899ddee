// PointFloat3D: the WinForms chart's public members take this type; the core's one is internal.
using System.ComponentModel;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Point3D, float format.
    /// </summary>
    [Serializable]
    [Description("Point3D, float format.")]
    public struct PointFloat3D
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

        // Constructors:
        public PointFloat3D(float newX, float newY, float newZ)
        {
            this.X = newX;
            this.Y = newY;
            this.Z = newZ;
        }

        /// <summary>
        /// Each axis is added on its own. NaN on any axis carries into the result for that axis.
        /// </summary>
        public static PointFloat3D operator +(PointFloat3D pfL, PointFloat3D pfR)
        {
            return new PointFloat3D(pfL.X + pfR.X, pfL.Y + pfR.Y, pfL.Z + pfR.Z);
        }

        /// <summary>
        /// Only the scalar-on-the-left form exists, so write 2f * p and not p * 2f. For example, 2
        /// * (1, 2, 3) gives (2, 4, 6).
        /// </summary>
        public static PointFloat3D operator *(float multiplier, PointFloat3D point)
        {
            return new PointFloat3D(
            multiplier * point.X, multiplier * point.Y, multiplier * point.Z);
        }

        public static PointFloat3D operator -(PointFloat3D pfL, PointFloat3D pfR)
        {
            return new PointFloat3D(pfL.X - pfR.X, pfL.Y - pfR.Y, pfL.Z - pfR.Z);
        }

        /// <summary>
        /// This is true only when all three axes are strictly greater. Because of that, !(a &gt; b)
        /// does not imply a &lt;= b, and any NaN component makes the result false.
        /// </summary>
        public static bool operator >(PointFloat3D pfL, PointFloat3D pfR)
        {
            return (pfL.X > pfR.X && pfL.Y > pfR.Y && pfL.Z > pfR.Z);
        }

        public static bool operator <(PointFloat3D pfL, PointFloat3D pfR)
        {
            // The same all-axes rule applies as for >. (1,5,1) < (2,2,2) is false, and so is
            // (2,2,2) < (1,5,1).
            return (pfL.X < pfR.X && pfL.Y < pfR.Y && pfL.Z < pfR.Z);
        }

        public static PointFloat3D NaN
        {
            get
            {
                // This is a sentinel for "no point". Test it with float.IsNaN on a component,
                // because NaN never compares equal, not even to itself.
                return new PointFloat3D(float.NaN, float.NaN, float.NaN);
            }
        }
		/// <summary>
		/// Overrides the default ToString() Method.
		/// </summary>
        public override string ToString()
        {
            // Always returns an empty string, whatever the coordinates are.
            return string.Empty;
        }


    }
}

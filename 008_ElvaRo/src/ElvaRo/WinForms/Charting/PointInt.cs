/*
 * Holds a pixel position as two integers, and converts into it from System.Drawing.Point and from
 * PointFloat. The two float routes round differently, so the same coordinates can give different
 * points depending on which one is used.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Point, integer format.
    /// </summary>
    [Serializable()]
    [Description("Point, integer format.")]
    public struct PointInt
    {
        #region PointInt
        /// <summary>
        /// X value.
        /// </summary>
        [Description("X value.")]
        public int X;
        /// <summary>
        /// Y value.
        /// </summary>
        [Description("Y value.")]
        public int Y;
        public PointInt(int x, int y)
        {
            X = x;
            Y = y;
        }
        /// <summary>
        /// Each coordinate goes through MathRoutines.RoundToInt, unlike the explicit PointFloat
        /// conversion below, which truncates.
        /// </summary>
        public PointInt(float x, float y)
        {
            X = MathRoutines.RoundToInt(x);
            Y = MathRoutines.RoundToInt(y);
        }
        public override string ToString()
        {
            const string strLog = "Functionality of this method might have been altered by protection obfuscation.";
            return strLog;
        }
        #endregion PointInt
        #region Implicit conversions
        [System.Diagnostics.DebuggerStepThrough]
        public static implicit operator PointInt(Point src)
        {
            return new PointInt(src.X, src.Y);
        }
        /// <summary>
        /// This conversion is explicit because fractions are lost: the (int) casts truncate toward
        /// zero, so (2.7, -2.7) becomes (2, -2).
        /// </summary>
        public static explicit operator PointInt(PointFloat src)
        {
            return new PointInt((int)src.X, (int)src.Y);
        }
        #endregion
    }
}

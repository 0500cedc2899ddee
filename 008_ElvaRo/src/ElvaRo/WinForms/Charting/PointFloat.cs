// PointFloat: the WinForms chart's public members take this type; the core's one is internal.
using System.ComponentModel;
using System;

namespace ElvaRo.WinForms.Charting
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
}

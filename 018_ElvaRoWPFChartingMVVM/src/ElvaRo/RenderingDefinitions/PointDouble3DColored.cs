/*
 * Carries a 3D point in double coordinates together with an integer color value, as a plain
 * serializable struct with public fields.
 */
using System;
using System.ComponentModel;

namespace ElvaRo.RenderingDefinitions
{
    /// <summary>
    /// Point 3D as double coordinates with color.
    /// </summary>
    [Serializable]
    [Description("Point 3D as double coordinates with color.")]
    internal struct PointDouble3DColored
    {
        /// <summary>
        /// X-coordinate.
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
        /// Color.
        /// </summary>
        [Description("Color.")]
        public int Color;

        // Constructors:
        public PointDouble3DColored(double newX, double newY, double newZ)
        {
            this.X = newX;
            this.Y = newY;
            this.Z = newZ;
            // The three-argument form sets Color to 0, the same value a default instance holds,
            // because a struct constructor must assign every field before it returns.
            Color = 0;
        }

        /// <summary>
        /// The color is stored unchanged with no range check, so any int, negative ones included,
        /// is kept as passed.
        /// </summary>
        public PointDouble3DColored(double newX, double newY, double newZ, int newColor)
        {
            this.X = newX;
            this.Y = newY;
            this.Z = newZ;
            this.Color = newColor;

        }
    }
}

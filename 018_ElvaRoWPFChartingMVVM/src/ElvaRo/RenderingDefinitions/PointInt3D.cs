using System;
using System.ComponentModel;

namespace ElvaRo.RenderingDefinitions
{
    /// <summary>
    /// Point in 3D space, int format .
    /// </summary>
    [Serializable]
    [Description("Point in 3D space, int format .")]
    internal struct PointInt3D
    {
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

        /// <summary>
        /// Z value.
        /// </summary>
        [Description("Z value.")]
        public int Z;

        // Constructors:
        public PointInt3D(int newX, int newY, int newZ)
        {
            // The values are stored unchecked. Arithmetic done on them elsewhere can overflow int.
            this.X = newX;
            this.Y = newY;
            this.Z = newZ;
        }
		/// <summary>
		/// Overrides the default ToString() Method.
		/// </summary>
        public override string ToString()
        {
            // Always returns an empty string for every point.
            return string.Empty;
        }
    }
}

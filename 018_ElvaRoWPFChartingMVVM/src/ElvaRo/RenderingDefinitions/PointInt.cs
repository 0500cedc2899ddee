using System;
using System.ComponentModel;

namespace ElvaRo.RenderingDefinitions
{
    /// <summary>
    /// Point, Integer format.
    /// </summary>
    [Serializable]
    [Description("Point, Integer format.")]
    internal struct PointInt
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

        // Constructors:
        public PointInt(int newX, int newY)
        {
            // Both values are stored as given. No clamping is done.
            this.X = newX;
            this.Y = newY;
        }
		/// <summary>
		/// Overrides the default ToString() Method.
		/// </summary>
        public override string ToString()
        {
        // Always returns an empty string, whatever X and Y are.
        return string.Empty;
        }
    }
}

/*
 * Stores a width, height and depth as floats for a three-dimensional extent, with no derived
 * values or checks.
 */
using System;
using System.ComponentModel;

namespace ElvaRo.RenderingDefinitions
{
    /// <summary>
    /// Size, float format.
    /// </summary>
    [Serializable]
    [Description("Size, float format.")]
    internal struct SizeFloat3D
    {
        /// <summary>
        /// Width.
        /// </summary>
        [Description("Width.")]
        public float Width;

        /// <summary>
        /// Height.
        /// </summary>
        [Description("Height.")]
        public float Height;

        public float Depth;

        /// <summary>
        /// Values are stored as given, so negative or NaN extents pass through unchanged.
        /// </summary>
        public SizeFloat3D(float width, float height, float depth)
        {
            this.Width = width;
            this.Height = height;
            Depth = depth;
        }
    }
}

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
    }
}

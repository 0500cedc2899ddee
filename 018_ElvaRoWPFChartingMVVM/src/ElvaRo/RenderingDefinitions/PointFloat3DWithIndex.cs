using System;
using System.ComponentModel;

namespace ElvaRo.RenderingDefinitions
{
    /// <summary>
    /// Point 3D as double coordinates with source index.
    /// </summary>
    [Serializable]
    [Description("Point 3D as double coordinates with source index.")]
    internal struct PointFloat3DWithIndex
    {
        /// <summary>
        /// X-coordinate.
        /// </summary>
        [Description("X-coordinate.")]
        public float X;

        /// <summary>
        /// Y-coordinate.
        /// </summary>
        [Description("Y-coordinate.")]
        public float Y;

        /// <summary>
        /// Z-coordinate.
        /// </summary>
        [Description("Z-coordinate.")]
        public float Z;

        /// <summary>
        /// Source index.
        /// </summary>
        [Description("Source index.")]
        public int Index;

        // Constructors:
        public PointFloat3DWithIndex(float newX, float newY, float newZ)
        {
            this.X = newX;
            this.Y = newY;
            this.Z = newZ;
            // Index defaults to zero. That cannot be told apart from a real source index of zero.
            Index = 0;
        }

        /// <summary>
        /// The coordinates are float even though the summary says double. The index is stored
        /// unchecked and may be negative.
        /// </summary>
        public PointFloat3DWithIndex(float newX, float newY, float newZ, int newIndex)
        {
            this.X = newX;
            this.Y = newY;
            this.Z = newZ;
            this.Index = newIndex;

        }
    }
}

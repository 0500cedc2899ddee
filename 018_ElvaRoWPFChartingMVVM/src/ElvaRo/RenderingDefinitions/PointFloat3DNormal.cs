using System;
using System.ComponentModel;

namespace ElvaRo.RenderingDefinitions
{
    /// <summary>
    /// Point3D, float format, with Normal vector
    /// </summary>
    [Serializable]
    [Description("Point3D, float format, with Normal vector")]
    internal struct PointFloat3DNormal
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

        /// <summary>
        /// X value.
        /// </summary>
        [Description("X value.")]
        public float NX;

        /// <summary>
        /// Y value.
        /// </summary>
        [Description("Y value.")]
        public float NY;

        /// <summary>
        /// Z value.
        /// </summary>
        [Description("Z value.")]
        public float NZ;

        /// <summary>
        /// This is a packed colour value, stored as given with no range checks.
        /// </summary>
        public int Color;

        // Constructors:
        public PointFloat3DNormal(float newX, float newY, float newZ, float newNX, float newNY, float newNZ, int col)
        {
            this.X = newX;
            this.Y = newY;
            this.Z = newZ;
            // NX, NY and NZ hold the normal vector. The constructor copies them without
            // normalising, so callers must supply unit length if shading expects it.
            this.NX = newNX;
            this.NY = newNY;
            this.NZ = newNZ;
            Color = col;
        }



		/// <summary>
		/// Overrides the default ToString() Method.
		/// </summary>
        public override string ToString()
        {
            // Always returns an empty string.
            return string.Empty;
        }


    }
}

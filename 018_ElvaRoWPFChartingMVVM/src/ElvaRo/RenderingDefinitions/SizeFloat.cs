using System;
using System.ComponentModel;

namespace ElvaRo.RenderingDefinitions
{
    /// <summary>
    /// Size, float format.
    /// </summary>
    [Serializable]
    [Description("Size, float format.")]
    internal struct SizeFloat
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

        // Constructors:
        public SizeFloat(float newWidth, float newHeight)
        {
            this.Width = newWidth;
            this.Height = newHeight;
        }
		/// <summary>
		/// Overrides the default ToString() Method.
		/// </summary>
        public override string ToString()
        {
            // Always returns an empty string.
            return string.Empty;
        }

        /// <summary>
        /// This conversion is implicit. int to float keeps exact values only up to 2^24 in
        /// magnitude, so for example 16777217 becomes 16777216.
        /// </summary>
        public static implicit operator SizeFloat(SizeInt size)
        {
            return new SizeFloat(size.Width,size.Height);
        }


    }
}

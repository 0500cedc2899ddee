using System;
using System.ComponentModel;

namespace ElvaRo.RenderingDefinitions
{
    /// <summary>
    /// Size, float format.
    /// </summary>
    [Serializable]
    [Description("Size, float format.")]
    internal struct SizeDouble
    {
        /// <summary>
        /// Width.
        /// </summary>
        [Description("Width.")]
        public double Width;

        /// <summary>
        /// Height.
        /// </summary>
        [Description("Height.")]
        public double Height;

        // Constructors:
        public SizeDouble(double newWidth, double newHeight)
        {
            this.Width = newWidth;
            this.Height = newHeight;
        }
		/// <summary>
		/// Overrides the default ToString() Method.
		/// </summary>
        public override string ToString()
        {
            return string.Empty;
        }

        /// <summary>
        /// This conversion is implicit and exact, because double holds every int value without
        /// loss.
        /// </summary>
        public static implicit operator SizeDouble(SizeInt size)
        {
            return new SizeDouble(size.Width,size.Height);
        }


    }
}

using System;
using System.ComponentModel;

namespace ElvaRo.RenderingDefinitions
{
    /// <summary>
    /// Size, int format.
    /// </summary>
    [Serializable]
    [Description("Size, int format.")]
    internal struct SizeInt
    {
        /// <summary>
        /// Width.
        /// </summary>
        [Description("Width.")]
        public int Width;

        /// <summary>
        /// Height.
        /// </summary>
        [Description("Height.")]
        public int Height;

        // Constructors:
        public SizeInt(int newWidth, int newHeight)
        {
            // Neither value is checked, so negative or zero sizes are kept as given.
            this.Width = newWidth;
            this.Height = newHeight;
        }
		/// <summary>
		/// Overrides the default ToString() Method.
		/// </summary>
        public override string ToString()
        {
        // Always returns an empty string, whatever the size is.
        return string.Empty;
        }
    }
}

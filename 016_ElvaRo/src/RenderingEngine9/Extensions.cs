using System.Linq;
using SharpDX.Direct3D9;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using SharpDX.DXGI;
using SharpDX.Mathematics.Interop;
using System.Windows.Media;

namespace ElvaRo.RenderingEngine9
{
    /// <summary>
    /// Extension methods.
    /// </summary>
    internal static class Extensions
    {
        #region shared fonts
        #region ToSystemDrawingFontStyle
        /// <summary>
        /// Converts a SharedFontStyle to FontStyle.
        /// </summary>
        /// <param name="style">SharedFontStyle.</param>
        /// <returns>FontStyle.</returns>
        internal static System.Drawing.FontStyle ToSystemDrawingFontStyle(this SharedFontStyle style)
        {
            // Oblique has no System.Drawing counterpart and is rendered as Italic; any unknown
            // style falls back to Regular.
            switch (style)
            {
                case SharedFontStyle.Italic:
                    return System.Drawing.FontStyle.Italic;
                case SharedFontStyle.Normal:
                    return System.Drawing.FontStyle.Regular;
                case SharedFontStyle.Oblique:
                    return System.Drawing.FontStyle.Italic;
                default:
                    return System.Drawing.FontStyle.Regular;
            }
        }
        #endregion

        #region ToSharedFontStyle
        /// <summary>
        /// Converts a FontStyle to SharedFontStyle.
        /// </summary>
        /// <param name="style">FontStyle.</param>
        /// <returns>SharedFontStyle.</returns>
        internal static SharedFontStyle ToSharedFontStyle(this System.Drawing.FontStyle style)
        {
            // The switch matches only single flags. Bold, Strikeout and Underline become Normal,
            // and any combination such as Bold | Italic hits the default and also becomes Normal,
            // losing the italic.
            switch (style)
            {
                case System.Drawing.FontStyle.Bold:
                    return SharedFontStyle.Normal;
                case System.Drawing.FontStyle.Italic:
                    return SharedFontStyle.Italic;
                case System.Drawing.FontStyle.Regular:
                    return SharedFontStyle.Normal;
                case System.Drawing.FontStyle.Strikeout:
                    return SharedFontStyle.Normal;
                case System.Drawing.FontStyle.Underline:
                    return SharedFontStyle.Normal;
                default:
                    return SharedFontStyle.Normal;
            }
        }
        #endregion

        #region ToPlatFont

        /// <summary>
        /// Converts a shared font to a platform font. Possible scaling (from 96 DPI default) is accounted at font family level before this call.
        /// Here we use scaling 1.0f, no extra scaling accounted.
        /// </summary>
        /// <param name="font">The shared font to convert.</param>
        /// <returns>Windows Forms compatible System.Drawing.Font to return.</returns>
        internal static System.Drawing.Font ToPlatFont(this SharedFont font)
        {
            // A null shared font yields a null platform font rather than throwing.
            if (font == null) return null;
            // The size is taken as points with no extra scaling; any DPI adjustment must already
            // be in the shared font.
            return new System.Drawing.Font(font.Family, (float)font.Size, font.Style.ToSystemDrawingFontStyle(),
                System.Drawing.GraphicsUnit.Point);
        }

        /// <summary>
        /// Converts a shared font to a platform font. Possible scaling (from 96 DPI default) is accounted at font family level before this call.
        /// Here we use an overloads font scale with font pixel size multiplier.
        /// </summary>
        /// <param name="font">The shared font to convert.</param>
        /// <param name="sizeCoeff">Scaling factor for font size.</param>
        /// <returns>Windows Forms compatible System.Drawing.Font to return.</returns>
        internal static System.Drawing.Font ToPlatFont(this SharedFont font, float sizeCoeff)
        {
            // sizeCoeff multiplies the point size directly: 10 pt with 1.5 gives 15 pt. A
            // coefficient that makes the size zero or negative is passed straight to the Font
            // constructor.
            if (font == null) return null;
            return new System.Drawing.Font(font.Family, (float)font.Size * sizeCoeff, font.Style.ToSystemDrawingFontStyle(),
                System.Drawing.GraphicsUnit.Point);
        }

        #endregion

        #endregion
    }
}

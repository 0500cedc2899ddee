/*
 * Extension methods that convert between the engine's FontStyle and System.Drawing.FontStyle and
 * build System.Drawing fonts from RcFont. The mapping loses detail: Italic and Oblique both become
 * Italic, and in the other direction only Italic survives, so Bold, Underline and Strikeout come
 * back as Normal. Both font builders return null for a null font and otherwise create a
 * point-sized font through toWPFFontStyle.
 */
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.RenderingEngine
{
    static class XXX_1_WPF_Framework
    {
        /// <summary>
        /// Converts FontStyle enum to System.Drawing FontStyle.
        /// </summary>
        /// <param name="fstyle">FontStyle enum.</param>
        /// <returns>System.Drawing FontStyle.</returns>
        internal static System.Drawing.FontStyle toWPFFontStyle( this FontStyle fstyle )
        {
            // Any value not named here falls to Regular.
            switch ( fstyle )
            {
                case FontStyle.Italic:
                    return System.Drawing.FontStyle.Italic;
                case FontStyle.Normal:
                    return System.Drawing.FontStyle.Regular;
                case FontStyle.Oblique:
                    return System.Drawing.FontStyle.Italic;
                default:
                    return System.Drawing.FontStyle.Regular;
            }
        }

        /// <summary>
        /// Converts System.Drawing FontStyle to FontStyle enum.
        /// </summary>
        /// <param name="fsWPF">System.Drawing FontStyle.</param>
        /// <returns>FontStyle enumeration.</returns>
        internal static FontStyle fromWPFFontStyle( this System.Drawing.FontStyle fsWPF )
        {
            // System.Drawing.FontStyle is a flags enum and the switch matches whole values, so a
            // combination such as Bold | Italic hits no case and returns Normal.
            switch ( fsWPF )
            {
                case System.Drawing.FontStyle.Bold:
                    return FontStyle.Normal;
                case System.Drawing.FontStyle.Italic:
                    return FontStyle.Italic;
                case System.Drawing.FontStyle.Regular:
                    return FontStyle.Normal;
                case System.Drawing.FontStyle.Strikeout:
                    return FontStyle.Normal;
                case System.Drawing.FontStyle.Underline:
                    return FontStyle.Normal;
                default:
                    return FontStyle.Normal;
            }
        }

        internal static System.Drawing.Font toWPFFont( this RcFont font )
        {
            if ( font == null )
                return null;

            // FontSize is cast to float and taken as points.
            return new System.Drawing.Font( font.FontName, ( float )font.FontSize, toWPFFontStyle( font.FontStyle ), System.Drawing.GraphicsUnit.Point );
        }

        internal static System.Drawing.Font toWPFFont( this RcFont font, float zoom )
        {
            if ( font == null )
                return null;

            // Size is scaled by zoom, so a 10-point font at zoom 1.5 gives 15 points;
            // System.Drawing.Font throws ArgumentException for a size of zero or less, so zoom
            // must be positive.
            return new System.Drawing.Font( font.FontName, ( float )font.FontSize*zoom, toWPFFontStyle( font.FontStyle ), System.Drawing.GraphicsUnit.Point );
        }
    }
}

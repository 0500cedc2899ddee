using System.Drawing;

namespace ElvaRo.WinForms.Trader.Routines
{
    /// <summary>
    /// Various color related routines used in the project
    /// </summary>
    public class ColorRoutines
    {
        /// <summary>
        /// Calculates the luminance of the given color (OECF sRGB) [human perception of brightness]
        /// </summary>
        public static double CalculateLuminance(Color color)
        {
            // The weights sum to 1.0, so the result runs from 0 (black) to 1 (white). Green
            // dominates; pure green gives 0.72.
            return (0.21 * color.R + 0.72 * color.G + 0.07 * color.B) / 255;
        }
    }
}

using System.Windows.Media;

namespace ElvaRo.WPF.Trader.Routines
{
    public class ColorRoutines
    {
        /// <summary>
        /// Calculates color luminance.
        /// </summary>
        /// <param name="color">Color.</param>
        /// <returns>A color has a luminance value from 0 to 1. 0 is dark color and 1 bright color.</returns>
        public static double CalculateLuminance(Color color)
        {
            // The weights sum to 1, so white gives 1.0 and black gives 0.0; alpha is ignored.
            return (0.21 * (double)color.R + 0.72 * (double)color.G + 0.07 * (double)color.B) / 255.0;
        }
    }
}

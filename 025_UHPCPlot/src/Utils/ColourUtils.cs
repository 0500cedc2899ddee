using System.Windows.Media;

namespace UHPC_Plot.Utils
{
    public static class ColourUtils
    {
        /// <summary>
        /// The colour of one cycle in a gradient over all shown cycles: the first cycle has the
        /// file's colour and later ones fade towards white, the last one by 70 percent.
        /// </summary>
        public static Color FetchGradientColour(Color baseColour, int index, int count)
        {
            double fade = count > 1 ? 0.7 * index / (count - 1) : 0;
            byte Blend(byte channel) => (byte)(channel + (255 - channel) * fade);
            return Color.FromArgb(baseColour.A, Blend(baseColour.R), Blend(baseColour.G), Blend(baseColour.B));
        }
    }
}

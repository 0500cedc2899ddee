namespace ElvaRo.RenderingDefinitions
{
    /// <summary>
    /// Conversions of the WPF and System.Drawing colors to ColorRD, channel by channel.
    /// </summary>
    internal static class ColorExtensions
    {
        internal static ColorRD ToColorRD(this System.Windows.Media.Color color)
        {
            return new ColorRD(color.A, color.R, color.G, color.B);
        }

        internal static ColorRD ToColorRD(this System.Drawing.Color color)
        {
            return new ColorRD(color.A, color.R, color.G, color.B);
        }
    }
}

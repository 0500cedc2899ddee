namespace ElvaRo.RenderingDefinitions
{
    /// <summary>
    /// Conversion of a System.Drawing color to ColorRD, channel by channel.
    /// </summary>
    internal static class ColorExtensions
    {
        internal static ColorRD ToColorRD(this System.Drawing.Color color)
        {
            return new ColorRD(color.A, color.R, color.G, color.B);
        }
    }
}

namespace ElvaRo.RenderingDefinitions
{
    /// <summary>
    /// Conversion of a WPF color to ColorRD, channel by channel. Kept apart from ColorExtensions,
    /// so code that converts System.Drawing colors loads without the WPF assemblies.
    /// </summary>
    internal static class MediaColorExtensions
    {
        internal static ColorRD ToColorRD(this System.Windows.Media.Color color)
        {
            return new ColorRD(color.A, color.R, color.G, color.B);
        }
    }
}

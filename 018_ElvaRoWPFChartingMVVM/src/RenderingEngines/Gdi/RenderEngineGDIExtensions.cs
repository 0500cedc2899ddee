// RenderEngineGDIExtensions for the GDI engine (RenderingEngineGDI.cs beside it); only ToColor, the one member
// that engine calls.
namespace ElvaRo.RenderingEngines.Gdi
{

    /// <summary>
    /// Converts between the rendering layer's types and the chart's types, copying fields one by
    /// one.
    /// </summary>
    internal static class RenderEngineGDIExtensions
    {
        internal static System.Windows.Media.Color ToColor(this int ARGB)
        {
            // The int is read as 0xAARRGGBB with alpha in the top byte, so 0xFF0000FF gives opaque
            // blue.
            System.Windows.Media.Color c= WPF.ChartingMVVM.ExtensionsClass.ToWpfColor(System.Drawing.Color.FromArgb(ARGB));

            return c;

        }
    
    }
}

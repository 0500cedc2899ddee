/*
 * Converts a PointFloat to a SharpDX Size2F, using X as the width and Y as the height.
 */
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Marker;
using System.Windows.Media.Media3D;
using SharpDX;
using SharpDX.Direct3D11;
using ElvaRo.WPF.ChartingForWPF.Tools;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.RenderingEngine
{
    static class Extensions
    {
        public static SharpDX.Size2F ToSize2F(this ElvaRo.RenderingDefinitions.PointFloat source)
        {
            return new SharpDX.Size2F(source.X, source.Y);
        }
    }
}

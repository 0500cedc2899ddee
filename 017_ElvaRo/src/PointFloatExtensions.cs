/*
 * Converts a PointFloat to a Size2F, with X becoming the width and Y the height.
 */
using SharpDX;
static class PointFloatExtensions
{
    public static Size2F ToSize2F(this ElvaRo.RenderingDefinitions.PointFloat point)
    {
        return new Size2F(point.X, point.Y);
    }
}

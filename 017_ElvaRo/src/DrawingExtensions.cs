/*
 * Small extension helpers for PointFloat vectors, ColorRD conversion and arrays of oevzd.
 */
using System;

internal static class DrawingExtensions {
    /// <summary>
    /// Maps (x, y) to (y, -x), a quarter turn with the same length; for example, (3, 4) gives (4,
    /// -3).
    /// </summary>
    public static ElvaRo.RenderingDefinitions.PointFloat Perpendicular(this ElvaRo.RenderingDefinitions.PointFloat point) {
        return new ElvaRo.RenderingDefinitions.PointFloat(point.Y, -point.X);
    }
    /// <summary>
    /// Divides in double, so an X of zero gives infinity or NaN instead of throwing.
    /// </summary>
    public static double Slope(this ElvaRo.RenderingDefinitions.PointFloat point) {
        return point.Y / (double)point.X;
    }
    /// <summary>
    /// A null array and null entries are skipped.
    /// </summary>
    public static void DisposeAll(this oevzd[] items) {
        if (items == null) {
            return;
        }

        foreach (oevzd Item in items) {
            if (Item != null) {
                ((IDisposable)Item).Dispose();
            }
        }
        return;
    }
    /// <summary>
    /// Scales each 0–255 channel to 0–1; for example, 255 gives 1.0 and 51 gives 0.2.
    /// </summary>
    public static SharpDX.Mathematics.Interop.RawColor4 ToRawColor4(this ElvaRo.RenderingDefinitions.ColorRD color) {
        return new SharpDX.Mathematics.Interop.RawColor4(color.R / 255f, color.G / 255f, color.B / 255f, color.A / 255f);
    }
}

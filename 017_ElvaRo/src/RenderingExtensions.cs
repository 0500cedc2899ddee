/*
 * Extension helpers for 2D points, for disposing jjksk arrays, and for converting ColorRD to
 * SharpDX colors.
 */
using System;

using ElvaRo.RenderingDefinitions;

using SharpDX.Mathematics.Interop;

internal static class RenderingExtensions
{
    /// <summary>
    /// Swaps the axes and negates the new Y, so (3, 4) becomes (4, -3).
    /// </summary>
    public static PointFloat Perpendicular(this PointFloat point)
    {
        return new PointFloat(point.Y, -point.X);
    }

    public static double Slope(this PointFloat point)
    {
        return (double)point.Y / (double)point.X;
    }

    public static void DisposeAll(this jjksk[] items)
    {
        // A null array, or any null entries in it, are skipped.
        if (items == null)
        {
            return;
        }
        foreach (jjksk item in items)
        {
            if (item != null)
            {
                ((IDisposable)item).Dispose();
            }
        }
    }

    /// <summary>
    /// Maps each byte to the 0–1 range (255 becomes 1.0), passing red, green, blue, then alpha.
    /// </summary>
    public static RawColor4 ToRawColor4(this ElvaRo.RenderingDefinitions.ColorRD color)
    {
        return new RawColor4((float)(int)color.R / 255f, (float)(int)color.G / 255f, (float)(int)color.B / 255f, (float)(int)color.A / 255f);
    }
}

/*
 * Extension methods copy points and sizes between the rendering and charting types, cast border
 * values, and turn packed ARGB integers into WPF colors.
 */
using System.Windows;
using System.Windows.Media;

using ElvaRo.WPF.ChartingMVVM;

internal static class ConversionExtensions
{

    internal static PointFloat ToChartPoint(this ElvaRo.RenderingDefinitions.PointFloat value)
    {
        return new PointFloat(value.X, value.Y);
    }
    internal static ElvaRo.RenderingDefinitions.PointFloat ToRenderingPoint(this PointFloat value)
    {
        return new ElvaRo.RenderingDefinitions.PointFloat(value.X, value.Y);
    }
    internal static PointInt ToChartPoint(this ElvaRo.RenderingDefinitions.PointInt value)
    {
        return new PointInt(value.X, value.Y);
    }

    internal static SizeInt ToChartSize(this ElvaRo.RenderingDefinitions.SizeInt value)
    {
        return new SizeInt(value.Width, value.Height);
    }

    internal static BorderType ToBorderType(this jjknb value)
    {
        // Numeric cast: the underlying value carries over unchanged, and a value with no matching
        // BorderType member is not rejected.
        return (BorderType)value;
    }

    internal static PointFloat[] ToChartPoints(this ElvaRo.RenderingDefinitions.PointFloat[] value)
    {
        // Empty input gives an empty array, and null input throws on Length.
        PointFloat[] p = new PointFloat[value.Length];
        for (int i = 0; i < value.Length; i++)
        {
            p[i] = new PointFloat(value[i].X, value[i].Y);
        }
        return p;
    }

    internal static Color ToWpfColor(this int value)
    {
        // Reads the int as 32-bit ARGB with alpha in the top byte, so -65536 (0xFFFF0000) is
        // opaque red.
        var color = System.Drawing.Color.FromArgb(value);
        var ret = color.ToWpfColor();
        return ret;
    }
}

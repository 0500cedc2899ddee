/*
 * Extension methods turn rendering-definition points, sizes, border types and integer colors into
 * their WinForms charting or System.Drawing counterparts, with one reverse point conversion. Each
 * builds a new value from the source fields.
 */
using System.Drawing;
using System.Linq;
using ElvaRo.RenderingDefinitions;
using borderType = ElvaRo.RenderingDefinitions.BorderType;

/// <summary>
/// This class contains a set of helper methods that are used to convert
/// types between the rendering definitions and the WinForms chart types.
/// </summary>
internal static class ConversionHelpers
{
    internal static ElvaRo.WinForms.Charting.PointFloat ToChartPointFloat(this PointFloat value)
    {
        return new ElvaRo.WinForms.Charting.PointFloat(value.X, value.Y);
    }

    internal static PointFloat ToRenderingPointFloat(this ElvaRo.WinForms.Charting.PointFloat value)
    {
        return new PointFloat(value.X, value.Y);
    }

    internal static ElvaRo.WinForms.Charting.PointInt ToChartPointInt(this PointInt value)
    {
        return new ElvaRo.WinForms.Charting.PointInt(value.X, value.Y);
    }

    internal static ElvaRo.WinForms.Charting.SizeInt ToChartSizeInt(this SizeInt value)
    {
        return new ElvaRo.WinForms.Charting.SizeInt(value.Width, value.Height);
    }

    internal static ElvaRo.WinForms.Charting.BorderType ToChartBorderType(this borderType value)
    {
        // The enum cast maps by underlying number, so both BorderType enums must keep matching
        // values; an unmatched number passes through unchanged.
        return (ElvaRo.WinForms.Charting.BorderType)value;
    }

    internal static ElvaRo.WinForms.Charting.PointFloat[] ToChartPointFloats(this PointFloat[] value)
    {
        // An empty array yields an empty array, and a null array throws from Select.
        return value.Select(x => new ElvaRo.WinForms.Charting.PointFloat(x.X, x.Y)).ToArray();
    }

    internal static System.Drawing.Color ToColor(this int value)
    {
        // The int is read as packed ARGB with alpha in the top byte, so 0x00FF0000 gives red with
        // alpha 0, which is fully transparent.
        return Color.FromArgb(value);
    }
}

/*
 * Converts rendering-definition points, sizes and point arrays into their charting counterparts
 * and back by copying their coordinates. It also casts a border enum and turns a packed integer
 * into a WPF media color.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM;
using System.Windows.Media;

/// <summary>
/// Extensions
/// </summary>
internal static class ConversionExtensions
{
    internal static ElvaRo.WPF.ChartingMVVM.PointFloat ToChartType(this ElvaRo.RenderingDefinitions.PointFloat value)
    {
        return new ElvaRo.WPF.ChartingMVVM.PointFloat(value.X, value.Y);
    }
    internal static ElvaRo.RenderingDefinitions.PointFloat ToRenderingType(this ElvaRo.WPF.ChartingMVVM.PointFloat value)
    {
        return new ElvaRo.RenderingDefinitions.PointFloat(value.X, value.Y);
    }
    internal static ElvaRo.WPF.ChartingMVVM.PointInt ToChartType(this ElvaRo.RenderingDefinitions.PointInt value)
    {
        return new ElvaRo.WPF.ChartingMVVM.PointInt(value.X, value.Y);
    }
    internal static ElvaRo.WPF.ChartingMVVM.SizeInt ToChartType(this ElvaRo.RenderingDefinitions.SizeInt value)
    {
        return new ElvaRo.WPF.ChartingMVVM.SizeInt(value.Width, value.Height);
    }
    internal static ElvaRo.WPF.ChartingMVVM.BorderType ToChartType(this oevtu value)
    {
        // The cast keeps the numeric value, so each oevtu member becomes the BorderType member
        // with the same number, if one exists.
        return (ElvaRo.WPF.ChartingMVVM.BorderType)value;
    }
    internal static ElvaRo.WPF.ChartingMVVM.PointFloat[] ToChartType(this ElvaRo.RenderingDefinitions.PointFloat[] value)
    {
        // The result has the input's length, so an empty array yields an empty array.
        ElvaRo.WPF.ChartingMVVM.PointFloat[] result = new ElvaRo.WPF.ChartingMVVM.PointFloat[value.Length];
        for (int i = 0; i < value.Length; i++)
        {
            result[i] = new ElvaRo.WPF.ChartingMVVM.PointFloat(value[i].X, value[i].Y);
        }
        return result;
    }
    internal static System.Windows.Media.Color ToMediaColor(this int value)
    {
        // FromArgb reads the integer as alpha, red, green and blue bytes from high to low, so
        // 0xFF00FF00 gives opaque green.
        System.Windows.Media.Color color = ElvaRo.WPF.ChartingMVVM.ExtensionsClass.ToWpfColor(System.Drawing.Color.FromArgb(value));
        return color;
    }
}

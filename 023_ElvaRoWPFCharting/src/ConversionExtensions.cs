using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting;
using System.Windows.Media;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Maps rendering-layer points, sizes and arrays to the chart types of the same name, which
    /// differ only by namespace, so the rendering types are written fully qualified.
    /// </summary>
    internal static class ConversionExtensions
    {
        internal static PointFloat ToChartType(this ElvaRo.RenderingDefinitions.PointFloat value)
        {
            return new PointFloat(value.X, value.Y);
        }
        internal static ElvaRo.RenderingDefinitions.PointFloat ToRenderingType(this PointFloat value)
        {
            return new ElvaRo.RenderingDefinitions.PointFloat(value.X, value.Y);
        }
        internal static PointInt ToChartType(this ElvaRo.RenderingDefinitions.PointInt value)
        {
            return new PointInt(value.X, value.Y);
        }
        internal static SizeInt ToChartType(this ElvaRo.RenderingDefinitions.SizeInt value)
        {
            return new SizeInt(value.Width, value.Height);
        }
        internal static BorderType ToChartType(this xtouj value)
        {
            // The cast carries the numeric value across unchanged, so both enums must keep the
            // same member values in the same meaning.
            return (BorderType)value;
        }
        internal static PointFloat[] ToChartType(this ElvaRo.RenderingDefinitions.PointFloat[] value)
        {
            PointFloat[] points = new PointFloat[value.Length];
            // A null array throws here; an empty array gives an empty result.
            for (int i = 0; i < value.Length; i++)
            {
                points[i] = new PointFloat(value[i].X, value[i].Y);
            }
            return points;
        }
        internal static Color ToColor(this int value)
        {
            // The int is read as packed ARGB, alpha in the top byte.
            var c = ExtensionsClass.ToWpfColor(System.Drawing.Color.FromArgb(value));
            return c;
        }
    }
}

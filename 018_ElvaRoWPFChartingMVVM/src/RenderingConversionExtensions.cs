/*
 * Converts point, size, border and colour values from the renderer's definitions into the charting
 * layer's own types, and floating points back again; each method builds a new value from the
 * source's fields.
 */
using System.Windows.Media;


using RenderPointFloat = ElvaRo.RenderingDefinitions.PointFloat;
using RenderColor = System.Drawing.Color;
using RendererBorderType = ElvaRo.RenderingDefinitions.BorderType; // the core border type (declared under this name nowhere)
using RenderingDefinitions = ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM;

static class RenderingConversionExtensions
{

	internal static PointFloat ToChartType(this RenderPointFloat value)
	{
		return new PointFloat(value.X, value.Y);
	}
	internal static RenderPointFloat ToRenderType(this PointFloat value)
	{
		return new RenderPointFloat(value.X, value.Y);
	}
	internal static PointInt ToChartType(this RenderingDefinitions.PointInt value)
	{
		return new PointInt(value.X, value.Y);
	}

	internal static SizeInt ToChartType(this RenderingDefinitions.SizeInt value)
	{
		return new SizeInt(value.Width, value.Height);
	}
	internal static BorderType ToChartType(this RendererBorderType value)
	{
		// The cast keeps the underlying numeric value, so members match only by number, and an
		// undefined value passes through unchecked.
		return (BorderType)value;
	}

	internal static PointFloat[] ToChartType(this RenderPointFloat[] value)
	{
		// An empty input gives an empty result; a null array throws at Length.
		PointFloat[] results = new PointFloat[value.Length];
		for (int i = 0; i < value.Length; i++)
		{
			results[i] = new PointFloat(value[i].X, value[i].Y);
		}
		return results;
	}

	internal static Color ToWpfColorFromArgb(this int value)
	{
		// The int is read as packed ARGB, alpha in the high byte, before ToWpfColor converts it.
		Color result = RenderColor.FromArgb(value).ToWpfColor();
		return result;
	}
}

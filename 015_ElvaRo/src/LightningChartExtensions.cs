/*
 * Converts point, size and border values from the rendering-definition types to the WPF charting
 * types by copying fields, plus one method that goes the other way, and turns packed ARGB integers
 * into WPF colors through System.Drawing; each extension stands alone with no shared state.
 */
using System.Windows.Media;

internal static class LightningChartExtensions
{
	internal static ElvaRo.WPF.Charting.PointFloat ToWpfPointFloat(this ElvaRo.RenderingDefinitions.PointFloat point)
	{
		return new ElvaRo.WPF.Charting.PointFloat(point.X, point.Y);
	}

	internal static ElvaRo.RenderingDefinitions.PointFloat ToRendPointFloat(this ElvaRo.WPF.Charting.PointFloat point)
	{
		return new ElvaRo.RenderingDefinitions.PointFloat(point.X, point.Y);
	}

	internal static ElvaRo.WPF.Charting.PointInt ToWpfPointInt(this ElvaRo.RenderingDefinitions.PointInt point)
	{
		return new ElvaRo.WPF.Charting.PointInt(point.X, point.Y);
	}

	internal static ElvaRo.WPF.Charting.SizeInt ToWpfSizeInt(this ElvaRo.RenderingDefinitions.SizeInt size)
	{
		return new ElvaRo.WPF.Charting.SizeInt(size.Width, size.Height);
	}

	internal static ElvaRo.WPF.Charting.BorderType ToWpfBorderType(this BorderType2D borderType2d)
	{
		// The cast through int keeps the numeric value, so it only maps correctly while both enums
		// number their members alike.
		return (ElvaRo.WPF.Charting.BorderType)((int)borderType2d);
	}

	internal static ElvaRo.WPF.Charting.PointFloat[] ToWpfPointFloats(this ElvaRo.RenderingDefinitions.PointFloat[] points)
	{
		// The result has the same length as the input, so an empty array yields an empty array.
		ElvaRo.WPF.Charting.PointFloat[] wpfPoints = new ElvaRo.WPF.Charting.PointFloat[points.Length];
		for (int i = 0; i < points.Length; i++)
		{
			wpfPoints[i] = new ElvaRo.WPF.Charting.PointFloat(points[i].X, points[i].Y);
		}
		return wpfPoints;
	}

	// Helper method for converting ARGB int to Color
	internal static Color ToColor(this int argb)
	{
		// Convert ARGB int to Color
		var gdiColor = System.Drawing.Color.FromArgb(argb);
		// The int holds alpha in its top byte, so 0xFF0000FF becomes opaque blue before the WPF
		// conversion.
		var wpfColor = ElvaRo.WPF.Charting.ExtensionsClass.ToWpfColor(gdiColor);

		return wpfColor;
	}
}

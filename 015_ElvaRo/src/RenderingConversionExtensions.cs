/// <summary>
/// Converts points, sizes, border kinds and colors from the rendering-definition types to the WPF
/// charting types, with one point conversion going back the other way, by copying X/Y or
/// Width/Height into newly constructed values; no state is shared between calls.
/// </summary>
internal static class RenderingConversionExtensions {
    internal static ElvaRo.WPF.Charting.PointFloat ToChartType(this ElvaRo.RenderingDefinitions.PointFloat value) {
        return new ElvaRo.WPF.Charting.PointFloat(value.X, value.Y);
    }

    internal static ElvaRo.RenderingDefinitions.PointFloat ToRenderingType(this ElvaRo.WPF.Charting.PointFloat value) {
        return new ElvaRo.RenderingDefinitions.PointFloat(value.X, value.Y);
    }

    internal static ElvaRo.WPF.Charting.PointInt ToChartType(this ElvaRo.RenderingDefinitions.PointInt value) {
        return new ElvaRo.WPF.Charting.PointInt(value.X, value.Y);
    }

    internal static ElvaRo.WPF.Charting.SizeInt ToChartType(this ElvaRo.RenderingDefinitions.SizeInt value) {
        return new ElvaRo.WPF.Charting.SizeInt(value.Width, value.Height);
    }

    /// <summary>
    /// The cast keeps the underlying number, so members map correctly only where both enums use the
    /// same numeric values.
    /// </summary>
    internal static ElvaRo.WPF.Charting.BorderType ToChartType(this tavwe value) {
        return (ElvaRo.WPF.Charting.BorderType) value;
    }

    /// <summary>
    /// Produces a same-length array copied element by element, so an empty input gives an empty
    /// array; a null input throws when reading Length.
    /// </summary>
    internal static ElvaRo.WPF.Charting.PointFloat[] ToChartType(this ElvaRo.RenderingDefinitions.PointFloat[] value) {
        ElvaRo.WPF.Charting.PointFloat[] pointFloats = new ElvaRo.WPF.Charting.PointFloat[value.Length];
        for (int i = 0; i < value.Length; i++) {
            pointFloats[i] = new ElvaRo.WPF.Charting.PointFloat(value[i].X, value[i].Y);
        }

        return pointFloats;
    }

    /// <summary>
    /// The int is read as packed ARGB with alpha in the top byte, so 0x0000FF gives alpha 0
    /// (transparent blue), while 0xFF0000FF is opaque blue.
    /// </summary>
    internal static System.Windows.Media.Color ToColor(this int value) {
        var res = System.Drawing.Color.FromArgb(value).ToWpfColor();
        return res;
    }
}

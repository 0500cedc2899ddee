/*
 * Converts points, sizes, point arrays and border types from the rendering-definition types into
 * the charting library's own types, and turns a packed integer into a WPF color through
 * System.Drawing.
 */
using System.Windows.Media;
using ElvaRo.WPF.Charting;
using ElvaRo.RenderingDefinitions;
using PointFloat = ElvaRo.WPF.Charting.PointFloat;
using PointInt = ElvaRo.WPF.Charting.PointInt;
using SizeInt = ElvaRo.WPF.Charting.SizeInt;

/// <summary>
/// Extensions methods for internal use.
/// </summary>
internal static class ExtensionsMethodsInternal
{
    internal static PointFloat ConvertToWPF(this ElvaRo.RenderingDefinitions.PointFloat pt)
    {
        return new PointFloat(pt.X, pt.Y);
    }

    internal static ElvaRo.RenderingDefinitions.PointFloat ConvertFromWPF(this PointFloat pt)
    {
        return new ElvaRo.RenderingDefinitions.PointFloat(pt.X, pt.Y);
    }

    internal static PointInt ConvertToWPF(this ElvaRo.RenderingDefinitions.PointInt pt)
    {
        return new PointInt(pt.X, pt.Y);
    }

    internal static SizeInt ConvertToWPF(this ElvaRo.RenderingDefinitions.SizeInt size)
    {
        return new SizeInt(size.Width, size.Height);
    }

    internal static BorderType ConvertToWPF(this BorderTypeInternal bt)
    {
        // The cast keeps the underlying number, so both enums must give matching members the same
        // value; a number with no matching member still converts without error.
        return (BorderType)bt;
    }

    internal static PointFloat[] ConvertToWPF(this ElvaRo.RenderingDefinitions.PointFloat[] arr)
    {
        // A null array throws on Length; an empty one yields an empty result, and the input array
        // is left untouched.
        var rv = new PointFloat[arr.Length];
        for (int i = 0; i < arr.Length; i++)
        {
            rv[i] = new PointFloat(arr[i].X, arr[i].Y);
        }
        return rv;
    }

    /// <summary>
    /// Converts a value to a <see cref="System.Windows.Media.Color"/>.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <returns><see cref="System.Windows.Media.Color"/>.</returns>
    internal static Color ToColor(this int value)
    {
        Color retVal;

        // FromArgb reads the top byte as alpha, then red, green, blue: 0x7F00FF00 gives alpha 127,
        // green 255.
        var drawingColor = System.Drawing.Color.FromArgb(value);
        retVal = drawingColor.ToWpfColor();

        return retVal;
    }
}

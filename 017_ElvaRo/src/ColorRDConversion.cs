/*
 * Converts colors between the chart's ColorRD type and WPF Media colors through ExtensionsClass,
 * and adds a first-element lookup that falls back to a default value.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.Windows.Media;

internal static class ColorRDConversion
{
    /// <summary>
    /// Each element that is already a ColorRD is copied as-is; any other element is cast to Color
    /// and converted. If any element throws, for example a value that is not a Color, the whole
    /// result becomes transparent entries of the input's length, so callers never receive a partly
    /// filled array.
    /// </summary>
    public static ColorRD[] ToColorRDArray<T>(T[] values)
    {
        try
        {
            var colors = new ColorRD[values.Length];
            for (int i = 0; i < colors.Length; i++)
            {
                object value = values[i];
                colors[i] = value is ColorRD ? (ColorRD)value : ExtensionsClass.ToRDcol((Color)value);
            }
            return colors;
        }
        catch (Exception)
        {
            ColorRD[] colors = new ColorRD[values.Length];
            for (int i = 0; i < colors.Length; i++)
            {
                colors[i] = ExtensionsClass.ToRDcol(Colors.Transparent);
            }
            return colors;
        }
    }

    public static ColorRD ToColorRD(Color color)
    {
        return ExtensionsClass.ToRDcol(color);
    }
    public static Color ToMediaColor(ColorRD color)
    {
        return ExtensionsClass.FromRDcol(color);
    }

    /// <summary>
    /// An empty list makes the index throw, and that is caught, so the result is default(C) instead
    /// of an exception.
    /// </summary>
    public static C FirstItem<C>(List<C> list)
    {
        try
        {
            return list[0];
        }
        catch (Exception)
        {
            return default;
        }
    }

    public static void SetResultTextColor(this DataCursorPointList results, Color color)
    { return; }
}

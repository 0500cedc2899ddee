/*
 * Extension methods that convert rendering-definition points, sizes, border types and point arrays
 * into the charting library's types, and back for single float points, plus an int-to-WPF-color
 * helper. Each conversion copies the fields into a new value.
 */
using ElvaRo.WPF.Charting;
using System.Windows;

namespace ElvaRo.RenderingEngines.Gdi
{
    internal static class RenderEngineGDIExtensions
    {
        internal static PointFloat ToChart(this RenderingDefinitions.PointFloat pf)
        {
            return new PointFloat(pf.X, pf.Y);
        }
        internal static RenderingDefinitions.PointFloat ToRD(this PointFloat pf)
        {
            return new RenderingDefinitions.PointFloat(pf.X, pf.Y);
        }


        internal static PointInt ToChart(this RenderingDefinitions.PointInt rd)
        {
            return new PointInt(rd.X, rd.Y);
        }
    

        internal static SizeInt ToChart(this RenderingDefinitions.SizeInt rd)
        {
            return new SizeInt(rd.Width, rd.Height);
        }
        internal static BorderType ToChart(this RenderingDefinitions.BorderType rd)
        {
            // The cast keeps the numeric value, so both enums must number their members alike.
            return (BorderType)rd;
        }

        internal static PointFloat[] ToChart(this RenderingDefinitions.PointFloat[] rd)
        {
            // The result matches the input length, so an empty input gives an empty array.
            var chartArray = new PointFloat[rd.Length];
            for (int i = 0; i < rd.Length; i++)
            {
                chartArray[i] = new PointFloat(rd[i].X, rd[i].Y);
            }
            return chartArray;
        }
        internal static System.Windows.Media.Color ToColor(this int ARGB)
        {
            // FromArgb reads the int as packed alpha, red, green, blue bytes, so
            // unchecked((int)0xFF0000FF) is opaque blue.
            var alt = System.Drawing.Color.FromArgb(ARGB).ToWpfColor();
            return alt;
        }

    }
}

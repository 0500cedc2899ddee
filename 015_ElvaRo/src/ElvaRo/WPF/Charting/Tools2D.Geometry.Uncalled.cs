// Tools2D: members that nothing calls: the two ContourPointXY converters moved verbatim from
// Tools2D.Geometry.cs. No file in 015/023 (nor XAML) calls them, and ContourPointXY is declared only in the excluded ContourCalculator.cs
// (called by nothing). Kept out of the build (exclude.txt); the README names them as uncalled members on names no part declares.
using System;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting
{
    internal partial class Tools2D
    {
        /// <summary>
        /// This and the next converter differ only in the target point type. Null gives null.
        /// </summary>
        internal static PointDouble2D[] ConvertContourPointXYToPointDouble2D(ContourPointXY[] points)
        {
            if (points == null)
                return null;

            int count = points.Length;
            PointDouble2D[] ret = new PointDouble2D[count];
            for (int i = 0; i < count; i++)
            {
                ret[i] = new PointDouble2D(points[i].X, points[i].Y);
            }

            return ret;
        }

        internal static ElvaRo.RenderingDefinitions.PointDouble2D[] ConvertContourPointXYToRDPointDouble2D(ContourPointXY[] points)
        {
            if (points == null)
                return null;

            int count = points.Length;
            ElvaRo.RenderingDefinitions.PointDouble2D[] ret = new ElvaRo.RenderingDefinitions.PointDouble2D[count];
            for (int i = 0; i < count; i++)
            {
                ret[i] = new ElvaRo.RenderingDefinitions.PointDouble2D(points[i].X, points[i].Y);
            }

            return ret;
        }
    }
}

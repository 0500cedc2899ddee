// ChartTools' engine-point polygon area and centre of gravity (PolygonSeries passes the engine's points), beside the
// PointDouble2D overloads.
namespace ElvaRo.WinForms.Charting
{
    public partial class ChartTools
    {
        internal static double CalcPolygonArea(ElvaRo.RenderingDefinitions.PointFloat[] points)
        {
            var countCorners = points.Length;
            double area = 0.0;
            var j = countCorners - 1;
            for (var i = 0; i < countCorners; j = i++)
            {
                area +=
                    (points[j].X * points[i].Y) -
                    (points[i].X * points[j].Y);
            }
            return area * 0.5;
        }

        internal static ElvaRo.RenderingDefinitions.PointFloat CalcPolygonCenterOfGravity(ElvaRo.RenderingDefinitions.PointFloat[] points)
        {
            var countCorners = points.Length;
            ElvaRo.RenderingDefinitions.PointFloat res = new ElvaRo.RenderingDefinitions.PointFloat(0f, 0f);
            float xRes = 0f;
            float yRes = 0f;
            float area = 0f;
            float tmp = 0f;
            for (int i = 0; i < countCorners - 1; i++)
            {
                tmp = points[i].X * points[i + 1].Y -
                    points[i + 1].X * points[i].Y;
                area += tmp;
                xRes += ((points[i].X + points[i + 1].X) * tmp);
                yRes += ((points[i].Y + points[i + 1].Y) * tmp);
            }
            var areaActual = area / 2.0f;
            if (areaActual != 0.0f)
            {
                res.X = xRes / areaActual / 6f;
                res.Y = yRes / areaActual / 6f;
            }
            return res;
        }
    }
}

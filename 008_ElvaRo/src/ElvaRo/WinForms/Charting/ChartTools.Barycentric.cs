// ChartTools.CalculateBarycentricCoeffs (CalculateBarycentricCoordinates, 23 parameters), under the name the intensity grid
// series call (SeriesXY/IntensityGridSeries, SeriesPolar/IntensityGridSeriesPolar).
namespace ElvaRo.WinForms.Charting
{
    public partial class ChartTools
    {
        /// <summary>
        /// Barycentric weights of a point in the grid cell (x0..x1, y0..y1) with screen corners A, B, C, D, and the
        /// node indices of the triangle that holds it (-1 when neither does).
        /// </summary>
        internal static void CalculateBarycentricCoeffs(int x0, int y0, int x1, int y1, float cornerAX, float cornerAY, float cornerBX, float cornerBY, float cornerCX, float cornerCY, float cornerDX, float cornerDY, float px, float py, out double weight0, out double weight1, out double weight2, out int nind0, out int nind1, out int nind2, out int nind3, out int nind4, out int nind5)
        {
            // The quad ABCD is split into triangles ABC and ADC. A point inside has all three
            // barycentric weights ≥ 0. A point in neither triangle gets −1 indices. A
            // degenerate triangle makes det 0.
            double det = (cornerBY - cornerAY) * (cornerCX - cornerAX) + (cornerAX - cornerBX) * (cornerCY - cornerAY);

            weight0 = ((cornerBY - cornerAY) * (px - cornerAX) + (cornerAX - cornerBX) * (py - cornerAY)) / det;
            weight1 = ((cornerAY - cornerCY) * (px - cornerAX) + (cornerCX - cornerAX) * (py - cornerAY)) / det;

            weight2 = 1 - weight0 - weight1;

            if (0 <= weight0 && 0 <= weight1 && 0 <= weight2)
            {
                nind0 = x1;
                nind3 = y0;
                nind1 = x0;
                nind4 = y0;
                nind2 = x0;
                nind5 = y1;
                return;
            }

            det = (cornerAY - cornerDY) * (cornerCX - cornerDX) + (cornerDX - cornerAX) * (cornerCY - cornerDY);
            weight0 = ((cornerAY - cornerDY) * (px - cornerDX) + (cornerDX - cornerAX) * (py - cornerDY)) / det;
            weight1 = ((cornerDY - cornerCY) * (px - cornerDX) + (cornerCX - cornerDX) * (py - cornerDY)) / det;
            weight2 = 1 - weight0 - weight1;

            if (0 <= weight0 && 0 <= weight1 && 0 <= weight2)
            {
                nind0 = x1;
                nind3 = y0;
                nind1 = x0;
                nind4 = y1;
                nind2 = x1;
                nind5 = y1;
                return;
            }
            nind0 = -1;
            nind3 = -1;
            nind1 = -1;
            nind4 = -1;
            nind2 = -1;
            nind5 = -1;
        }
    }
}

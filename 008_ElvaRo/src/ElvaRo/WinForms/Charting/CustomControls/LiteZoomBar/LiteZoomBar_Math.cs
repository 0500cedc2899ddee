/*
 * Holds the value range type and the linear maps between axis values and snapshot bitmap pixels. X
 * grows with the value from the left of the plot rectangle; Y is flipped so the range maximum lies
 * at its top. For the same ranges and rectangle, DataToImage and ImageToData are inverses.
 */
using System;
using System.Drawing;

namespace ElvaRo.WinForms.Charting.CustomControls.LiteZoomBar
{
    public partial class LiteZoomBar
    {
        #region Private Structs

        private struct ValueRange
        {
            public double Min;
            public double Max;

            public ValueRange(double min, double max)
            {
                Min = min;
                Max = max;
            }
        }

        #endregion Private Structs

        #region Private Methods

        /// <summary>
        /// Overlap of two ranges, e.g. [0,10] with [5,20] gives [5,10]; Max at or below Min means
        /// no overlap, which SyncFrameToChart checks.
        /// </summary>
        private static ValueRange Intersect(ValueRange dataAxisRange, ValueRange chartRange)
        {
            // Visible intersection of the two ranges
            double vMin = Math.Max(dataAxisRange.Min, chartRange.Min);
            double vMax = Math.Min(dataAxisRange.Max, chartRange.Max);
            return new ValueRange(vMin, vMax);
        }

        /// <summary>
        /// Maps between chart data coordinates and snapshot image pixels.
        /// </summary>
        private static class CoordinateMapper
        {
            internal static PointF DataToImage(PointF vv, ValueRange dataAxisRange, ValueRange chartRange, FrameRect intensityInternal)
            {
                // Example: X range 0..100, rectangle X 50 width 400, value 25 gives 50 +
                // 25·400/100 = 150.
                var ccX = (float)(intensityInternal.X + (vv.X - dataAxisRange.Min) * intensityInternal.Width / (dataAxisRange.Max - dataAxisRange.Min));
                // Example: Y range 0..10, rectangle Y 20 height 200, value 10 gives 20, the top
                // edge, and value 0 gives 220.
                var ccY = (float)(intensityInternal.Y + (chartRange.Max - vv.Y) * intensityInternal.Height / (chartRange.Max - chartRange.Min));

                return new PointF(ccX, ccY);
            }

            internal static PointF ImageToData(PointF px, ValueRange dataAxisRange, ValueRange chartRange, FrameRect intensityInternal)
            {
                var x = (float)(dataAxisRange.Min + (px.X - intensityInternal.X) * (dataAxisRange.Max - dataAxisRange.Min) / intensityInternal.Width);
                var y = (float)(chartRange.Max - (px.Y - intensityInternal.Y) * (chartRange.Max - chartRange.Min) / intensityInternal.Height);

                return new PointF(x, y);
            }
        }

        #endregion Private Methods
    }
}

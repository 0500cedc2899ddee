using System;
using System.Collections.Generic;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Charting.Views.ViewXY;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.Charting.SeriesXY;

namespace ElvaRo.WPF.Trader.Routines
{
    /// <summary>
    /// Stateless helpers; every member is static.
    /// </summary>
    public static class ChartRoutines
    {
        /// <summary>
        /// This method disposes all items in the list and clears the list.
        /// </summary>
        /// <typeparam name="T">Type of the items in the list. The items must implement IDisposable interface.</typeparam>
        /// <param name="list">Item list.</param>
        public static void DisposeAllAndClear<T>(IList<T> list) where T : System.IDisposable
        {
            if(list == null) return;
            while(list.Count > 0)
            {
                // Taking items from the end avoids shifting the rest of the list, and each item is
                // out of the list before its Dispose runs. Null entries are removed without a
                // call.
                int index = list.Count - 1;
                T item = list[index];
                list.RemoveAt(index);
                item?.Dispose();
            }
        }

        /// <summary>
        /// Gets Y-axes on segment, where mouse temporarily is on.
        /// </summary>
        /// <param name="view">Chart view.</param>
        /// <param name="point">Mouse point in view coordinatates.</param>
        /// <param name="segmentIndex">Index of the segment, where mouse is on.</param>
        /// <returns>Returns list of axes on segment, where mouse temporarily is on.</returns>
        public static IList<AxisY> GetListOfYAxesInSegmentMouseIsOverOf(ViewXY view, Point point, out int segmentIndex)
        {
            GraphSegmentInfo gsInfo = view.GetGraphSegmentInfo();
            // Stays -1, with an empty list returned, when the point lies in no segment.
            segmentIndex = -1;
            for(int i = 0; i < gsInfo.SegmentCount; i++)
            {
                // Bounds are inclusive, so a point exactly on an edge shared by two segments goes
                // to the lower-index one.
                if(point.Y >= gsInfo.SegmentTops[i] && point.Y <= gsInfo.SegmentBottoms[i])
                {
                    IList<AxisY> list = view.GetYAxesInSegment(i);
                    segmentIndex = i;
                    return list;
                }
            }
            return new List<AxisY>();
        }

        /// <summary>
        /// Gets chart series under mouse cursor.
        /// </summary>
        /// <param name="view">Chart view.</param>
        /// <param name="point">Mouse point.</param>
        /// <returns>Series under mouse cursor.</returns>
        public static List<SeriesBaseXY> GetSeriesOfSegmentMouseIsOverOf(ViewXY view, Point point, out int segmentIndex)
        {
            // Collects the series of every Y axis in that segment. The result is empty when the
            // point is outside all segments.
            IList<AxisY> axisYList = GetListOfYAxesInSegmentMouseIsOverOf(view, point, out segmentIndex);
            List<SeriesBaseXY> list = new List<SeriesBaseXY>();
            foreach(AxisY axisY in axisYList)
            {
                list.AddRange(view.GetSeriesOfAxisY(axisY));
            }
            return list;
        }

        /// <summary>
        /// Updates line width and color of PointLineSeriesBase, also updates point size.
        /// </summary>
        /// <param name="series">Series.</param>
        /// <param name="lineWidth">Line width.</param>
        /// <param name="lineColor">Line color.</param>
        public static void UpdateLineAndPointStyle(PointLineSeriesBase series, double lineWidth, Color lineColor)
        {
            series.LineStyle.Color = lineColor;
            series.LineStyle.Width = (float)lineWidth;

            // Point size is line width + 2, raised by 1 if that is even, and at least 5. Width 1
            // gives 5, width 4 gives 7, and width 4.5 gives 6.5.
            double pointSize = lineWidth + 2;
            if(pointSize % 2 == 0) pointSize++;
            if(pointSize < 5) pointSize = 5;

            series.PointStyle.Width = (float)pointSize;
            series.PointStyle.Height = (float)pointSize;
            // The point fill keeps the line's RGB but takes its alpha from
            // Definitions.defaultAlpha.
            series.PointStyle.Color1 = System.Windows.Media.Color.FromArgb(Definitions.defaultAlpha, lineColor.R, lineColor.G, lineColor.B);
        }

        /// <summary>
        /// Updates line width and color of PointLineSeriesBase, also updates size and color of the symbols of its untagged event markers.
        /// </summary>
        /// <param name="series">Series with event markers.</param>
        /// <param name="lineWidth">Line width.</param>
        /// <param name="lineColor">Line color.</param>
        public static void UpdateLineAndControlPointStyle(PointLineSeriesBase series, double lineWidth, Color lineColor)
        {
            if(series == null) return;
            series.LineStyle.Color = lineColor;
            series.LineStyle.Width = (float)lineWidth;

            double pointSize = lineWidth + 2;
            if(pointSize % 2 == 0) pointSize++;
            // Same rule as UpdateLineAndPointStyle, but with a minimum of 10: width 7 gives 10,
            // width 8 gives 11.
            if(pointSize < 10) pointSize = 10;

            foreach (SeriesEventMarker em in series.SeriesEventMarkers)
            {
                // Markers that carry a Tag are left as they are.
                if(em.Tag == null)
                {
                    em.Symbol.Width = (float)pointSize;
                    em.Symbol.Height = (float)pointSize;
                    em.Symbol.Color1 = System.Windows.Media.Color.FromArgb(Definitions.defaultAlpha, lineColor.R, lineColor.G, lineColor.B);
                    em.Symbol.BorderColor = Color.FromArgb(250, 0, 0, 0);
                }
            }
        }

        /// <summary>
        /// Creates an array of SegmentLines that starting from (x, baseLevel) and ending to (x, yValue) where x is corresponding xValue of the list and y yValue of the list.
        /// </summary>
        /// <param name="baseLevel">Y-coordinate of the first end of SegmentLines.</param>
        /// <param name="xValues">X-coordinates of the second end of SegmentLines.</param>
        /// <param name="yValues">Y-coordinates of the second end of SegmentLines.</param>
        public static SegmentLine[] MakeLineCollectionVerticalBars(double baseLevel, double[] xValues, double[] yValues)
        {
            if(xValues == null || yValues == null) return null;
            // Only as many bars as the shorter array allows: 5 X values and 3 Y values give 3
            // bars.
            int length = yValues.Length;
            if(xValues.Length < length) length = xValues.Length;
            SegmentLine[] lineCollection = new SegmentLine[length];
            for(int i = 0; i < length; i++)
            {
                // SegmentLine is a value type, so its fields can be set on the array element in
                // place.
                lineCollection[i].AX = lineCollection[i].BX = xValues[i];
                lineCollection[i].AY = baseLevel;
                lineCollection[i].BY = yValues[i];
            }
            return lineCollection;
        }

        /// <summary>
        /// Creates an array of SegmentLines that starting from (x, baseLevel) and ending to (x, points.Y).
        /// </summary>
        /// <param name="baseLevel">Y-coordinate of the first end of SegmentLines.</param>
        /// <param name="points">Coordinates of the second end of SegmentLines.</param>
        public static SegmentLine[] MakeLineCollectionVerticalBars(double baseLevel, List<PointDouble2D> points)
        {
            if(points == null) return null;
            int length = points.Count;
            SegmentLine[] lineCollection = new SegmentLine[length];
            for(int i = 0; i < length; i++)
            {
                PointDouble2D point = points[i];
                lineCollection[i].AX = lineCollection[i].BX = point.X;
                lineCollection[i].AY = baseLevel;
                lineCollection[i].BY = point.Y;
            }
            return lineCollection;
        }

        /// <summary>
        /// Turns number into string in format of KMB.
        /// </summary>
        /// <param name="value">value to be converted.</param>
        /// <returns>Returns converted string.</returns>
        public static string ToKMB(this double value)
        {
            // Each ',' right before the decimal point divides by 1000, and the invariant culture
            // always writes '.' as the separator. 1234567 gives 1.23M, 1500 gives 1.50K, 999.5
            // gives 1.00K and 999 gives 999.00.
            if(value > 999999999.0 || value < -999999999.0)
            {
                return value.ToString("0.00,,,B", System.Globalization.CultureInfo.InvariantCulture);
            }
            if(value > 999999.0 || value < -999999.0)
            {
                return value.ToString("0.00,,M", System.Globalization.CultureInfo.InvariantCulture);
            }
            if(value > 999.0 || value < -999.0)
            {
                return value.ToString("0.00,K", System.Globalization.CultureInfo.InvariantCulture);
            }
            return value.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gets KMB label text for AxisY.
        /// </summary>
        /// <param name="axisY">AxisY.</param>
        internal static string GetKMBLabelTextForAxisY(AxisBase axisY)
        {
            // The label size follows whichever axis end has the larger magnitude, so a range of
            // -2500..10 picks the K label.
            double abs1 = Math.Abs(axisY.Maximum);
            double abs2 = Math.Abs(axisY.Minimum);
            double toCheck = abs1;
            if(abs1 < abs2) toCheck = abs2;

            if(toCheck > 999999999.0 || toCheck < -999999999.0)
            {
                return Constants.YAxisLabelXiBXXXXXXXX;
            }
            if(toCheck > 999999.0 || toCheck < -999999.0)
            {
                return Constants.YAxisLabelXiMXXXXXX;
            }
            if(toCheck > 999.0 || toCheck < -999.0)
            {
                return Constants.YAxisLabelXiKXXXX;
            }
            return Constants.YAxisLabelXiXXX;
        }

        /// <summary>
        /// Gets ISO-8601 (W3C) week of year based on passed in data time.
        /// </summary>
        public static int GetIso8601WeekOfYear(DateTime time)
        {
            // GetWeekOfYear with FirstFourDayWeek can disagree with ISO 8601 near year boundaries.
            // Moving Monday to Wednesday forward three days lands on Thursday to Saturday of the
            // same week, where the two agree. A late-December Monday whose Thursday falls in
            // January thus gets week 1, not 53.
            System.DayOfWeek day = System.Globalization.CultureInfo.InvariantCulture.Calendar.GetDayOfWeek(time);
            if(day >= System.DayOfWeek.Monday && day <= System.DayOfWeek.Wednesday)
            {
                time = time.AddDays(3);
            }
            return System.Globalization.CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(time, System.Globalization.CalendarWeekRule.FirstFourDayWeek, System.DayOfWeek.Monday);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.EventMarkers;

namespace ElvaRo.WinForms.Trader.Routines
{
    /// <summary>
    /// Various routines used for processing and managing chart related data
    /// </summary>
    public class ChartRoutines
    {
        /// <summary>
        /// Clears content of given list and disposes the removed items
        /// </summary>
        /// <param name="list"></param>
        public static void DisposeAllAndClear<T>(IList<T> list) where T : IDisposable
        {
            // A null list is ignored rather than treated as an error.
            if (list == null)
                return;            
            // Items are removed from the end, so each RemoveAt shifts nothing. Each item leaves
            // the list before it is disposed, so the list never holds a disposed item. Null
            // entries are removed without a Dispose call.
            while (list.Count > 0)
            {
                int idx = list.Count - 1;
                T item = list[idx];
                list.RemoveAt(idx);
                if (item != null)
                    item.Dispose();
            }
        }

        /// <summary>
        /// Returns all Y-axes that are in graph segment the specified mouse point is in
        /// </summary>
        /// <param name="view"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        public static IList<AxisY> GetListOfYAxesInSegmentMouseIsOverOf(ViewXY view, Point point, out int segmentIndex)
        {
            // Segment top and bottom are in the same pixel space as the mouse point.
            GraphSegmentInfo gsi = view.GetGraphSegmentInfo();
            segmentIndex = -1;

            for (int i = 0; i < gsi.SegmentCount; i++)
            {
                // Both bounds are inclusive. If two segments share a boundary pixel, the
                // lower-index segment wins.
                if (point.Y >= gsi.SegmentTops[i] && point.Y <= gsi.SegmentBottoms[i])
                {
                    IList<AxisY> list = view.GetYAxesInSegment(i);                    
                    segmentIndex = i;
                    return list;
                }
            }
            // A point outside every segment gives an empty list, and segmentIndex stays -1.
            return new List<AxisY>();
        }

        /// <summary>
        /// Returns all series that are in graph segment the specified mouse point is in
        /// </summary>
        /// <param name="view"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        public static List<SeriesBaseXY> GetSeriesOfSegmentMouseIsOverOf(ViewXY view, Point point, out int segmentIndex)
        {
            // segmentIndex is passed straight through, so callers can test for -1 when no segment
            // is hit.
            IList<AxisY> yAxes = GetListOfYAxesInSegmentMouseIsOverOf(view, point, out segmentIndex);
            List<SeriesBaseXY> series = new List<SeriesBaseXY>();
            // Series are gathered per Y-axis in the order the view returns the axes. A series
            // bound to several of these axes would appear more than once.
            foreach (AxisY yAxis in yAxes)            
                series.AddRange(view.GetSeriesOfAxisY(yAxis));
            return series;
        }

        /// <summary>
        /// Updates the point style to follow the line style
        /// </summary>
        /// <param name="series"></param>
        /// <param name="lineWidth"></param>
        /// <param name="lineColor"></param>
        public static void UpdateLineAndPointStyle(PointLineSeriesBase series, double lineWidth, Color lineColor)
        {
            series.LineStyle.Color = lineColor;
            series.LineStyle.Width = (float)lineWidth;
            // The symbol is the line width plus 2, bumped to odd when even, with a floor of 5. For
            // example, width 1 gives 3, then 5; width 4 gives 6, then 7; width 3.5 gives 5.5 and
            // stays 5.5.
            double symbolWidth = lineWidth + 2;
            if (symbolWidth % 2 == 0) 
                symbolWidth += 1;
            if (symbolWidth < 5)
                symbolWidth = 5;
            series.PointStyle.Width = (float)symbolWidth;
            series.PointStyle.Height = (float)symbolWidth;
            // The fill keeps the line's RGB but takes its alpha from
            // Definitions.defaultAlpha.
            series.PointStyle.Color1 = Color.FromArgb(Definitions.defaultAlpha, lineColor.R, lineColor.G, lineColor.B);
        }

        /// <summary>
        /// Updates the line style and event markers (used for control points etc.)
        /// </summary>
        /// <param name="series"></param>
        /// <param name="lineWidth"></param>
        /// <param name="lineColor"></param>
        public static void UpdateLineAndControlPointStyle(PointLineSeriesBase series, double lineWidth, Color lineColor)
        {
            // Here a null series returns quietly, while UpdateLineAndPointStyle would dereference
            // it.
            if (series == null)
                return;
            series.LineStyle.Color = lineColor;
            series.LineStyle.Width = (float)lineWidth;
            double symbolWidth = lineWidth + 2;
            if (symbolWidth % 2 == 0)
                symbolWidth += 1;
            // Same sizing rule as the point style, but with a floor of 10. For example, width 1
            // gives 3, then 10; width 9 gives 11.
            if (symbolWidth < 10)
                symbolWidth = 10;
            foreach (SeriesEventMarker em in series.SeriesEventMarkers)
            {
                // Only markers with a null Tag are restyled. Markers carrying a Tag keep their own
                // symbol.
                if (em.Tag == null)
                {
                    em.Symbol.Width = (float)symbolWidth;
                    em.Symbol.Height = (float)symbolWidth;
                    em.Symbol.Color1 = Color.FromArgb(Definitions.defaultAlpha, lineColor.R, lineColor.G, lineColor.B);
                    em.Symbol.BorderColor = Color.FromArgb(250, Color.Black);
                }
            }
        }

        /// <summary>
        /// Generates collection of line segments based on given points to emulate a "bar series"
        /// </summary>
        /// <param name="baseLevel">Y-value for the base level of bar where bars would grow</param>
        /// <param name="xValues"></param>
        /// <param name="yValues"></param>
        /// <returns>Collection of line segments for "fake bars" to be used in LineSeries.LineDrawingMethods.CustomSegments</returns>
        public static SegmentLine[] MakeLineCollectionVerticalBars(double baseLevel, double[] xValues, double[] yValues)
        {
            // Null input gives null, not an empty array.
            if (xValues == null || yValues == null)
                return null;
            int count = yValues.Length;
            // Only the shorter array's length is used. Extra values in the longer array are
            // ignored.
            if (xValues.Length < count)
                count = xValues.Length;
            SegmentLine[] list = new SegmentLine[count];
            for (int i = 0; i < count; i++)
            {
                // Each segment is vertical, running from baseLevel up or down to the y value at
                // the same x.
                list[i].AX = list[i].BX = xValues[i];
                list[i].AY = baseLevel;
                list[i].BY = yValues[i];
            }
            return list;
        }

        /// <summary>
        /// Generates collection of line segments based on given points to emulate a "bar series"
        /// </summary>
        /// <param name="baseLevel">Y-value for the base level of bar where bars would grow</param>
        /// <param name="points"></param>
        /// <returns>Collection of line segments for "fake bars" to be used in LineSeries.LineDrawingMethods.CustomSegments</returns>
        public static SegmentLine[] MakeLineCollectionVerticalBars(double baseLevel, List<PointDouble2D> points)
        {
            if (points == null)
                return null;
            int count = points.Count;
            SegmentLine[] list = new SegmentLine[count];
            PointDouble2D pt;

            for (int i = 0; i < count; i++)
            {
                pt = points[i];
                list[i].AX = list[i].BX = pt.X;
                list[i].AY = baseLevel;
                list[i].BY = pt.Y;
            }
            return list;
        }

        /// <summary>
        /// Converts the specified value to string with K, M or B at the end which denotes "thousand", "million" and "billion"
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ToKMB(double value)
        {            
            // The thresholds are strict, so exactly 999999999 falls into the million branch.
            // Negative values use the same magnitudes.
            if (value > 999999999 || value < -999999999)
                return value.ToString(Definitions.dblU1D1S, System.Globalization.CultureInfo.InvariantCulture);
            if (value > 999999 || value < -999999)
                return value.ToString(Definitions.dblK1D1S, System.Globalization.CultureInfo.InvariantCulture);
            if (value > 999 || value < -999)
                return value.ToString(Definitions.dblK1S, System.Globalization.CultureInfo.InvariantCulture);
            return value.ToString(Definitions.dblK1D0S, System.Globalization.CultureInfo.InvariantCulture);
        }

        internal static string GetABCSuffix(AxisBase axis)
        {
            // The suffix is chosen from the larger absolute bound of the axis, using the same
            // thresholds as ToKMB. For example, a range of -2500000 to 800 picks the million
            // suffix.
            double maxDist = Math.Abs(axis.Maximum);
            double minDist = Math.Abs(axis.Minimum);
            double dist = maxDist;
            if (maxDist < minDist)
                dist = minDist;
            if (dist > 999999999 || dist < -999999999)
                return Definitions.StrU1D1;
            if (dist > 999999 || dist < -999999)
                return Definitions.StrK1D1;
            if (dist > 999 || dist < -999)
                return Definitions.StrK1;
            return Definitions.StrK1D0;
        }

        /// <summary>
        /// Returns the week number of the year for the given time value according to the ISO 8601 standard
        /// </summary>
        public static int GetIso8601WeekOfYear(DateTime time)
        {
            // Moving Monday to Wednesday forward three days lands on the Thursday to Saturday of
            // the same ISO week. GetWeekOfYear with FirstFourDayWeek then agrees with ISO 8601 at
            // year boundaries. For example, a late-December Monday whose Thursday falls in January
            // yields week 1.
            DayOfWeek day = CultureInfo.InvariantCulture.Calendar.GetDayOfWeek(time);
            if (day >= DayOfWeek.Monday && day <= DayOfWeek.Wednesday)
                time = time.AddDays(3);
            return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(time, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
        }
    }
}

/*
 * Turns a vertex array into a filled polygon render primitive. Before the vertices are stored,
 * runs of consecutive points that lie beyond the same side of the XY view's margin rectangle are
 * collapsed. CreateFillPolygon is the entry point and hands its input to ReducePointsOutsideGraph.
 * That method reads the view margins and the fields lmtct and lmtcs to build the bounds. The
 * result is a new SolidBrush in the fill's m_color plus the reduced point array.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Collections;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views.ViewPolar;
using ElvaRo.WinForms.Charting.Views.ViewSmith;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.Views.View3D;
using PolygonSeriesTitleInstance = ElvaRo.RenderingDefinitions.BatchTextDrawItem;

namespace ElvaRo.WinForms.Charting {
public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        #region 2D extensions
        #region XY chart

        #endregion
        #region Line series 2D

        /// <summary>
        /// Returns null for a null or empty vertex array, so callers must cope with no primitive.
        /// Only the fill's m_color is read from the fill.
        /// </summary>
        RenderPrimitive CreateFillPolygon(PointFloat[] vertexPoints, Fill fill)
        {
            if (vertexPoints == null || vertexPoints.Length < 1)
            {
                return null;
            }
            RenderPrimitive p1 = new RenderPrimitive(RenderPrimitive.PrimitiveKind.Polygon);
            // The primitive receives the reduced array, not the caller's array. This is also what
            // guarantees that ReducePointsOutsideGraph never sees an empty array, which it cannot
            // handle because it reads the last element first.
            PointFloat[] array = ReducePointsOutsideGraph(vertexPoints);
            p1.SetPoints(array);
            p1.SolidBrush = new SolidBrush(ChartExtensions.ToColor(fill.m_color));
            return p1;
        }

        /// <summary>
        /// Walks the vertices in consecutive pairs. Each point is tested against the edges in the
        /// order left, top, right, bottom, and only the first test that matches decides which run
        /// is skipped. So a point both left of and above the area is treated as a left-side point.
        /// A one-element array leaves the loop unrun and yields an empty result.
        /// </summary>
        PointFloat[] ReducePointsOutsideGraph(PointFloat[] array)
        {
            // maxIndex bounds both the outer loop and every run search. It can be moved down and
            // back up by the tail handling further on.
            int maxIndex = array.Length - 1;

            PointFloat last = array[maxIndex];

            List<PointFloat> points = new List<PointFloat>(maxIndex + 1);
            int pointIndex = 0;

            int left = m_viewXY.m_iMarginLeft;
            int top = m_viewXY.m_iMarginTop;
            // Right and bottom are measured back from lmtct and lmtcs by their margins. For
            // example, lmtct 800 with a right margin of 20 gives right = 780. All tests are
            // strict, so a point exactly on an edge counts as inside.
            int right = lmtct - m_viewXY.m_iMarginRight;
            int bottom = lmtcs - m_viewXY.m_iMarginBottom;

            // Every branch of the first iteration sets this to false. The tail trimming below
            // therefore runs only when the point at index 0 lies outside.
            bool firstOOBPoint = true;

            // Exclude fully out-of-bound point pairs; don't exclude point pairs that cross the graph area rectangle
            for (int i = 0; i < maxIndex; i++)
            {
                bool skippedPoints = false;

                PointFloat current = array[i];
                int nextIndex = i + 1;
                PointFloat next = array[nextIndex];

                if (current.X < left)
                {
                    skippedPoints = false;
                    while (next.X < left && nextIndex < maxIndex)
                    {
                        nextIndex++;
                        next = array[nextIndex];
                        skippedPoints = true;
                    }
                   
                    if (firstOOBPoint)
                    {
                        // Moves maxIndex down while the tail point is still beyond the same edge
                        // as the first point. The later +3 and clamp then widen the bound again
                        // without letting it pass the last valid index.
                        bool lastOOBFound = false;
                        while (last.X < left && 0 < maxIndex)
                        {
                            last = array[maxIndex--];
                            lastOOBFound = true;
                        }
                        if (lastOOBFound)
                        {
                            maxIndex += 3;
                        }
                        #region Clear algorithm optimization
                        if (array.Length <= maxIndex)
                        {
                            maxIndex = array.Length - 1;
                        }
                        #endregion
                        firstOOBPoint = false;
                    }
                }
                else if (current.Y < top)
                {
                    skippedPoints = false;
                    while (next.Y < top && nextIndex < maxIndex)
                    {
                        nextIndex++;
                        next = array[nextIndex];
                        skippedPoints = true;
                    }
                    if (firstOOBPoint)
                    {
                        bool lastOOBFound = false;
                        while (last.Y < top && 0 < maxIndex)
                        {
                            last = array[maxIndex--];
                            lastOOBFound = true;
                        }
                        if (lastOOBFound)
                        {
                            maxIndex += 3;
                        }
                        #region Clear algorithm optimization
                        if (array.Length <= maxIndex)
                        {
                            maxIndex = array.Length - 1;
                        }
                        #endregion
                        firstOOBPoint = false;
                    }
                }
                else if (right < current.X)
                {
                    skippedPoints = false;
                    while (right < next.X && nextIndex < maxIndex)
                    {
                        nextIndex++;
                        next = array[nextIndex];
                        skippedPoints = true;
                    }
                    if (firstOOBPoint)
                    {
                        bool lastOOBFound = false;
                        while (right < last.X && 0 < maxIndex)
                        {
                            last = array[maxIndex--];
                            lastOOBFound = true;
                        }
                        if (lastOOBFound)
                        {
                            maxIndex += 3;
                        }
                        #region Clear algorithm optimization
                        if (array.Length <= maxIndex)
                        {
                            maxIndex = array.Length - 1;
                        }
                        #endregion
                        firstOOBPoint = false;
                    }
                }
                else if (bottom < current.Y)
                {
                    skippedPoints = false;
                    while (bottom < next.Y && nextIndex < maxIndex)
                    {
                        nextIndex++;
                        next = array[nextIndex];
                        skippedPoints = true;
                    }
                    if (firstOOBPoint)
                    {
                        bool lastOOBFound = false;
                        while (bottom < last.Y && 0 < maxIndex)
                        {
                            last = array[maxIndex--];
                            lastOOBFound = true;
                        }
                        if (lastOOBFound)
                        {
                            maxIndex += 3;
                        }
                        #region Clear algorithm optimization
                        if (array.Length <= maxIndex)
                        {
                            maxIndex = array.Length - 1;
                        }
                        #endregion
                        firstOOBPoint = false;
                    }
                }
                else
                {
                    // A point inside the rectangle is added to the output. The loop then continues
                    // directly, so the run-skipping code below is not reached for it.
                    if (pointIndex == 0 || (0 < pointIndex && (!(points[pointIndex - 1].X == current.X && points[pointIndex - 1].Y == current.Y))))
                    {
                        points.Add(current);
                    }
                    firstOOBPoint = false;
                    continue;
                }

                // Stepping back one place makes nextIndex the last point of the outside run rather
                // than the first point back inside. The run is therefore represented by its first
                // and last points.
                if (skippedPoints)
                {
                    nextIndex--;
                }
                if (i != nextIndex)
                {
                    if (pointIndex == 0 || (0 < pointIndex && (!(points[pointIndex - 1].X == current.X && points[pointIndex - 1].Y == current.Y))))
                    {
                        points.Add(current);
                    }

                    if (0 < pointIndex && (!(points[pointIndex - 1].X == array[nextIndex].X && points[pointIndex - 1].Y == array[nextIndex].Y)))
                    {
                        points.Add(array[nextIndex]);
                    }
                    // Setting i to one less than nextIndex lets the loop's own increment resume
                    // exactly at nextIndex, so the points in the skipped run are never visited.
                    i = nextIndex - 1;
                }
            }
            // Returns a new array and leaves the input array untouched.
            return points.ToArray();
        }

        #endregion
        #region YAxis scale

        #endregion
        #endregion 2D extensions
} // END CLASS DEFINITION LightningChart
}

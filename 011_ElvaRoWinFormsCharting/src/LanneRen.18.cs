/*
 * Builds one white fill mesh that covers the pixel bands of a series' clip areas, so those parts
 * of the plot can be painted over. ProcessSeriesClip refreshes the series' clip borders and splits
 * them into X and Y begin/end pairs. It converts each group to pixels through the series' axis
 * transforms, widens each band by its margin and clamps it with ProtectClipValue. Each surviving
 * band becomes two triangles that span the whole graph area across the other direction, and all
 * triangles go into one Plot made by the renderer.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml.Serialization;
using ElvaRo;
using ElvaRo.Renderer.Chart2D.Renderer;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.Util;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.AdvancedXY;
using ElvaRo.WinForms.Charting.AdvancedXY.Collections.PolyBackgrounds;
using ElvaRo.WinForms.Charting.AdvancedXY.Collections.PolyConstant;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Annotations.Axial.XY;
using ElvaRo.WinForms.Charting.Annotations.Axial.XY.BidirectionalGrip;
using ElvaRo.WinForms.Charting.Annotations.Axial.XY.BidirectionalGrip.BidirectionalConstant;
using ElvaRo.WinForms.Charting.Annotations.Axial.XY.BidirectionalGrip.BidirectionalRubberBand;
using ElvaRo.WinForms.Charting.Annotations.Axial.XY.BidirectionalGrip.BidirectionalTracking;
using ElvaRo.WinForms.Charting.Annotations.Axial.XY.ConstantLines;
using ElvaRo.WinForms.Charting.Annotations.Axial.XY.Indicators;
using ElvaRo.WinForms.Charting.Annotations.Axial.XY.LinearGrip;
using ElvaRo.WinForms.Charting.Annotations.Axial.XY.LinearGrip.LinearHistogram;
using ElvaRo.WinForms.Charting.Annotations.Axial.XY.LinearGrip.LinearTracking;
using ElvaRo.WinForms.Charting.Annotations.Axial.XY.Series;
using ElvaRo.WinForms.Charting.Annotations.Axial.XY.ZoomPan;
using ElvaRo.WinForms.Charting.Annotations.Canvas.XY;
using ElvaRo.WinForms.Charting.Annotations.Canvas.XY.Lines2D;
using ElvaRo.WinForms.Charting.Annotations.Canvas.XY.Lines2D.Tools;
using ElvaRo.WinForms.Charting.Annotations.Canvas.XY.PolyPoints2D;
using ElvaRo.WinForms.Charting.Annotations.Collections;
using ElvaRo.WinForms.Charting.Annotations.Collections.Axial.XY;
using ElvaRo.WinForms.Charting.Annotations.Collections.Canvas.XY;
using ElvaRo.WinForms.Charting.Annotations.DynamicPolyPointseries;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Events;
using ElvaRo.WinForms.Charting.Export;
using ElvaRo.WinForms.Charting.
    Interaction;
using ElvaRo.WinForms.Charting.Legend;
using ElvaRo.WinForms.Charting.Licensing;
using ElvaRo.WinForms.Charting.LoadingAnimation;
using ElvaRo.WinForms.Charting.RenderingEngine;
using ElvaRo.WinForms.Charting.Series;
using ElvaRo.WinForms.Charting.Series.Collections;
using ElvaRo.WinForms.Charting.Series.Data;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.SeriesXY.FieldMap;
using ElvaRo.WinForms.Charting.SeriesXY.FieldMap.Zooms;
using ElvaRo.WinForms.Charting.SeriesXY.Funnel;
using ElvaRo.WinForms.Charting.SeriesXY.Heatmap;
using ElvaRo.WinForms.Charting.SeriesXY.Sausage;
using ElvaRo.WinForms.Charting.Title;
using Microsoft.Win32;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LanneRen : UserControl, IChartNode, IChartNodeInt
    {
        /// <summary>
        /// Returns null when the series has no clip borders, has lost an axis transform (the series
        /// was removed from its axis), or has zero clip areas. Otherwise returns the fill plot for
        /// all bands. UpdateClipPoints runs first so that ClipBorders reflects the series' current
        /// state.
        /// </summary>
        private Plot ProcessSeriesClip(SeriesBaseXY s, double viewMinimum, double viewMaximum, float viewMinPixels, float viewMaxPixels)
        {
            s.UpdateClipPoints();
            ClipArea[] ca = s.ClipBorders;
            if (ca == null || s.AxisValuesToPixelsX == null || s.AxisValuesToPixelsY == null)  // Series removed from axis
                return null;
            int n = ca.Length;
            if (n == 0)
                return null;

            // These arrays are sized for the worst case of every clip area landing in the same
            // direction, two entries (begin and end) each. They are trimmed later to the number of
            // entries actually filled.
            double[] clip_begin_end_x = new double[n * 2];
            int[] margin_x = new int[n * 2];  // Margin in each end for x
            double[] clip_begin_end_y = new double[n * 2];
            int[] margin_y = new int[n * 2];

            int index_x = 0;
            int index_y = 0;

            // The graph rectangle is grown by one pixel on every side so that a band's edges fully
            // cover the plot border.
            float graphTop = m_viewXY.GraphArea.Top - 1f;
            float graphBottom = m_viewXY.GraphArea.Bottom + 1f;
            float graphLeft = m_viewXY.GraphArea.Left - 1f;
            float graphRight = m_viewXY.GraphArea.Right + 1f;

            // ITERATE THROUGH ALL Clip tags, Fill arrays which values to calculate
            for (int i = 0; i < n; i++)
            {
                double a = ca[i].Begin;
                double b = ca[i].End;
                var c = ca[i].ClipDirection;
                int margin = ca[i].MarginPixels;

                // Only X clips are culled here. A band whose begin and end both lie below
                // viewMinimum, or both lie above viewMaximum, cannot be seen and is skipped. A
                // band that straddles the view is kept and clamped later. Y clips are always kept.
                if (c == ClipDirection.X)
                {
                    if ((a < viewMinimum) && (b < viewMinimum) || (a > viewMaximum) && (b > viewMaximum))
                        continue;

                    margin_x[index_x] = margin;
                    clip_begin_end_x[index_x++] = a;
                    margin_x[index_x] = margin;
                    clip_begin_end_x[index_x++] = b;
                }
                else if (c == ClipDirection.Y)
                {
                    margin_y[index_y] = margin;
                    clip_begin_end_y[index_y++] = a;
                    margin_y[index_y] = margin;
                    clip_begin_end_y[index_y++] = b;
                }

            }

            float[] horizontal_begin_end = null; // Begin & End pixel positions calculated for horizontal (x) axis
            float[] vertical_begin_end = null;  // Begin & End pixel positions calculated for vertical (y) axis

            // Each kept band needs six vertices, which are two triangles forming a rectangle. For
            // example, two kept X clips and one Y clip give index_x = 4 and index_y = 2, so (4 +
            // 2) / 2 * 6 = 18 slots.
            PointFloat[] points = new PointFloat[(index_x + index_y) / 2 * 6];
            int index = 0;

            if (index_x > 0)
            {
                // The array is trimmed when some X clips were skipped or belong to Y, so that the
                // transform receives only real begin/end values.
                if (index_x != n * 2)
                {
                    // all values where not valid
                    Array.Resize(ref clip_begin_end_x, index_x);
                    Array.Resize(ref margin_x, index_x);
                }

                // X values are mapped to pixels against the visible value range
                // (viewMinimum..viewMaximum). The result has one pixel per input, in the same
                // order.
                horizontal_begin_end = s.AxisValuesToPixelsX.TransformValuesToPixels(clip_begin_end_x, viewMinimum, viewMaximum);

                float pixels_a, pixels_b;
                int selected_index;
                for (int i = 0; i < index_x; i += 2)
                {
                    selected_index = i / 2;
                    float margin = margin_x[selected_index];

                    // add margin
                    if (horizontal_begin_end[i] < horizontal_begin_end[i + 1])
                    {
                        pixels_a = horizontal_begin_end[i];
                        pixels_a -= margin;
                        pixels_b = horizontal_begin_end[i + 1];
                        pixels_b += margin;
                    }
                    else
                    {
                        pixels_a = horizontal_begin_end[i + 1];
                        pixels_a -= margin;
                        pixels_b = horizontal_begin_end[i];
                        pixels_b += margin;
                    }

                    // Clamping both ends keeps far off-screen values inside the coordinate range
                    // the renderer is given. Clamping can collapse a band to zero width, for
                    // example when both ends exceed the maximum; such a band adds no triangles.
                    ProtectClipValue(ref pixels_a, ref pixels_b);
                    if (pixels_b > pixels_a)
                    {
                        // Triangle one is (a,top), (b,top), (b,bottom). Triangle two is (a,top),
                        // (b,bottom), (a,bottom). Together they form a vertical strip from a to b
                        // over the full graph height.
                        points[index].X = pixels_a;
                        points[index++].Y = graphTop;

                        points[index].X = pixels_b;
                        points[index++].Y = graphTop;

                        points[index].X = pixels_b;
                        points[index++].Y = graphBottom;

                        points[index].X = pixels_a;
                        points[index++].Y = graphTop;

                        points[index].X = pixels_b;
                        points[index++].Y = graphBottom;

                        points[index].X = pixels_a;
                        points[index++].Y = graphBottom;
                    }
                }
            }

            if (index_y > 0)
            {
                if (index_y != n * 2)
                {
                    // all values where not valid
                    Array.Resize(ref clip_begin_end_y, index_y);
                    Array.Resize(ref margin_y, index_y);
                }

                // Y values use the pixel range viewMinPixels..viewMaxPixels and an extra false
                // argument, unlike the X call. On screen, Y pixels commonly decrease as values
                // grow, which the ordering below handles.
                vertical_begin_end = s.AxisValuesToPixelsY.TransformValuesToPixels(clip_begin_end_y, viewMinPixels, viewMaxPixels, false);

                float pixels_a, pixels_b;
                int selected_index;
                for (int i = 0; i < index_y; i += 2)
                {
                    selected_index = i / 2;
                    float margin = margin_y[selected_index];

                    // The same ordering and margin widening as for X, so pixels_a is always the
                    // upper (smaller) screen coordinate.
                    if (vertical_begin_end[i] < vertical_begin_end[i + 1])
                    {
                        pixels_a = vertical_begin_end[i] - margin;
                        pixels_b = vertical_begin_end[i + 1] + margin;

                    }
                    else
                    {
                        pixels_a = vertical_begin_end[i + 1] - margin;
                        pixels_b = vertical_begin_end[i] + margin;
                    }
                    ProtectClipValue(ref pixels_a, ref pixels_b);

                    if (pixels_b > pixels_a)
                    {
                        // Same two-triangle layout, turned sideways: a horizontal strip from
                        // pixels_a to pixels_b across the full graph width.
                        points[index].X = graphLeft;
                        points[index++].Y = pixels_a;

                        points[index].X = graphRight;
                        points[index++].Y = pixels_a;

                        points[index].X = graphRight;
                        points[index++].Y = pixels_b;

                        points[index].X = graphLeft;
                        points[index++].Y = pixels_a;

                        points[index].X = graphRight;
                        points[index++].Y = pixels_b;

                        points[index].X = graphLeft;
                        points[index++].Y = pixels_b;
                    }
                }
            }
            // The test is on the allocated slot count, not on how many vertices were written.
            if (points.Length != 0)
            {
                Plot p = null;
                // All bands are drawn as one filled area in white, and the renderer fills in p
                // through the ref parameter.
                m_rd.NewFillArea(ref p, points, (int)Color.White.ToArgb(), true);
                return p;
            }
            return null;
        }

        /// <summary>
        /// Clamps both pixel positions independently into [MIN_COORDINATE_ON_CLIP,
        /// MAX_COORDINATE_ON_CLIP]. The pair's order is not checked here; the caller compares b
        /// with a afterwards.
        /// </summary>
        private void ProtectClipValue(ref float a, ref float b)
        {
            if (a < MIN_COORDINATE_ON_CLIP)
            {
                a = MIN_COORDINATE_ON_CLIP;
            }

            if (a > MAX_COORDINATE_ON_CLIP)
            {
                a = MAX_COORDINATE_ON_CLIP;
            }

            if (b < MIN_COORDINATE_ON_CLIP)
            {
                b = MIN_COORDINATE_ON_CLIP;
            }

            if (b > MAX_COORDINATE_ON_CLIP)
            {
                b = MAX_COORDINATE_ON_CLIP;
            }
        }
    }
}

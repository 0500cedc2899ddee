/*
 * Builds GDI+ draw data for lines and rectangles, and adds a segment clipper plus small direct
 * drawing helpers for this render device. Line builders first check the point array and choose
 * list or strip topology. They then set a Pen's width, caps, joins and dash pattern and attach the
 * points, optionally with per-point colours that switch the type to CustomColoredPoints. Rectangle
 * builders either keep an axis-aligned two-corner RectList or rotate four corners about the centre
 * into a Polygon, filled with a solid brush or a two-stop linear gradient. The anchored rectangle
 * overload turns an anchor and centre into a top-left corner and forwards to the general rectangle
 * builder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting;
using LinePattern = ElvaRo.RenderingDefinitions.LinePattern;
using ChartLinePattern = ElvaRo.WPF.Charting.LinePattern;
using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
using LineAntialias = ElvaRo.RenderingDefinitions.LineAntialias;

namespace ElvaRo.RenderingEngines.Gdi
{
    internal partial class RenderDeviceGDIPlus : IDisposable
    {
        #region Render Operations GDI

        /// <summary>
        /// Clips segment p0–p1 to the box 0..width by 0..height and appends the visible part to
        /// listResult as two points, or appends nothing when no part is visible. strip matters only
        /// for slanted segments cut at both ends, where it keeps the appended pair in p0-to-p1
        /// direction.
        /// </summary>
        private static void AddClippedLine(List<PointF> listResult, int width, int height, PointF p0, PointF p1, bool strip)
        {
            // Both ends inside: copied unchanged. Bounds are inclusive, so a point with X equal to
            // width counts as inside.
            if (0 <= p0.X && p0.X <= width && 0 <= p1.X && p1.X <= width && 0 <= p0.Y && p0.Y <= height && 0 <= p1.Y && p1.Y <= height)
            {
                listResult.Add(p0);
                listResult.Add(p1);
            }
            else
            {
                // (3) completely outside area?
                if (p0.X < 0 && p1.X < 0) return;
                if (p0.Y < 0 && p1.Y < 0) return;
                if (width < p0.X && width < p1.X) return;
                if (height < p0.Y && height < p1.Y) return;

                // After the early returns above, a vertical segment's shared X lies within
                // 0..width and a horizontal segment's shared Y within 0..height, so the branches
                // below only clamp the other coordinate.
                PointF a, b;
                // Each vertical branch finds the out-of-range end and clamps it to 0 or height,
                // keeping a as the p0 end and b as the p1 end so direction is preserved. Example:
                // height 10, p0.Y = -4, p1.Y = 15 gives a.Y = 0 and b.Y = 10.
                if (p0.X == p1.X)
                {
                    // vertical line
                    if (p0.Y < 0 && p0.Y < p1.Y)
                    {
                        a = new PointF(p0.X, 0);
                        if (height < p1.Y)
                            b = new PointF(p1.X, height);
                        else
                            b = new PointF(p1.X, p1.Y);
                    }
                    else if (p1.Y < 0 && p1.Y < p0.Y)
                    {
                        b = new PointF(p1.X, 0);
                        if (height < p0.Y)
                            a = new PointF(p0.X, height);
                        else
                            a = new PointF(p0.X, p0.Y);
                    }

                    else if (height < p0.Y && p1.Y < p0.Y)
                    {
                        a = new PointF(p0.X, height);
                        if (p1.Y < 0)
                            b = new PointF(p1.X, 0);
                        else
                            b = new PointF(p1.X, p1.Y);
                    }
                    else if (height < p1.Y && p0.Y < p1.Y)
                    {
                        b = new PointF(p1.X, height);
                        if (p0.Y < 0)
                            a = new PointF(p0.X, 0);
                        else
                            a = new PointF(p0.X, p0.Y);
                    }
                    else
                    {
                        a = new PointF(p0.X, p0.Y);
                        b = new PointF(p1.X, p1.Y);
                    }
                    listResult.Add(a);
                    listResult.Add(b);
                }
                else if (p0.Y == p1.Y)
                {
                    // horizontal line
                    if (p0.X < 0 && p0.X < p1.X)
                    {
                        a = new PointF(0, p0.Y);
                        if (width < p1.X)
                            b = new PointF(width, p1.Y);
                        else
                            b = new PointF(p1.X, p1.Y);
                    }
                    else if (p1.X < 0 && p1.X < p0.X)
                    {
                        b = new PointF(0, p1.Y);
                        if (width < p0.X)
                            a = new PointF(width, p0.Y);
                        else
                            a = new PointF(p0.X, p0.Y);
                    }

                    else if (width < p0.X && p1.X < p0.X)
                    {
                        a = new PointF(width, p0.Y);
                        if (p1.X < 0)
                            b = new PointF(0, p1.Y);
                        else
                            b = new PointF(p1.X, p1.Y);
                    }
                    else if (width < p1.X && p0.X < p1.X)
                    {
                        b = new PointF(width, p1.Y);
                        if (p0.X < 0)
                            a = new PointF(0, p0.Y);
                        else
                            a = new PointF(p0.X, p0.Y);
                    }
                    else
                    {
                        a = new PointF(p0.X, p0.Y);
                        b = new PointF(p1.X, p1.Y);
                    }
                    listResult.Add(a);
                    listResult.Add(b);
                }
                else
                {
                    // slanted line
                    PointFloat[] clipArea = new PointFloat[5] {
                            new PointFloat(0, height),
                            new PointFloat(0, 0),
                            new PointFloat(width, 0),
                            new PointFloat(width, height),
                            new PointFloat(0, height) };
                    PointFloat lp0 = new PointFloat(p0.X, p0.Y);
                    PointFloat lp1 = new PointFloat(p1.X, p1.Y);

                    PointFloat i;
                    List<PointFloat> listI = new List<PointFloat>(2);
                    // Tests the segment against the four edges of the closed outline clipArea in
                    // the order left, top, right, bottom; crossings are collected in that edge
                    // order, not in their order along the segment.
                    for (int n = 0; n < 4; n++)
                        if (ElvaRo.WPF.Charting.MathRoutines.LineIntersection(lp0, lp1, clipArea[n], clipArea[n + 1], out i))
                            listI.Add(i);

                    // alpha is the direction of the original segment. Comparing it with the
                    // direction between two points tells whether that pair runs the same way,
                    // within a tolerance of 0.1; a reversed pair differs by half a turn and fails
                    // the test.
                    double alpha = ElvaRo.WPF.Charting.MathRoutines.CalcAngleOfLineVectorFloat(lp0, lp1);
                    // Two crossings: both ends lie outside and the segment passes through the box.
                    // Any other count except one appends nothing.
                    if (2 == listI.Count)
                    {
                        // For strips the pair is reordered to run from the p0 side to the p1 side,
                        // so consecutive clipped pieces keep their direction; without strip the
                        // edge-discovery order is kept.
                        if (strip)
                        {
                            // C# array order question...
                            double alpha2 = ElvaRo.WPF.Charting.MathRoutines.CalcAngleOfLineVectorFloat(listI[0], listI[1]);
                            if (Math.Abs(alpha - alpha2) < 0.1)
                            {
                                listResult.Add(new PointF(listI[0].X, listI[0].Y));
                                listResult.Add(new PointF(listI[1].X, listI[1].Y));
                            }
                            else
                            {
                                listResult.Add(new PointF(listI[1].X, listI[1].Y));
                                listResult.Add(new PointF(listI[0].X, listI[0].Y));
                            }
                        }
                        else
                        {
                            listResult.Add(new PointF(listI[0].X, listI[0].Y));
                            listResult.Add(new PointF(listI[1].X, listI[1].Y));
                        }
                    }
                    else if (1 == listI.Count)
                    {
                        // One crossing: one end lies inside, and that end is paired with the
                        // crossing.
                        PointF a2 = new PointF(listI[0].X, listI[0].Y);
                        // p0 is tested with the same inclusive bounds as the fast path; when it
                        // fails, p1 is taken as the inside end.
                        if (0 <= p0.X && p0.X <= width && 0 <= p0.Y && p0.Y <= height)
                        {
                            // p0 inside area
                            // intersection point must be one end
                            double alpha2 = ElvaRo.WPF.Charting.MathRoutines.CalcAngleOfLineVectorFloat(lp0, listI[0]);
                            // If the direction from p0 to the crossing matches alpha, p0 goes
                            // first, preserving p0-to-p1 order; otherwise the crossing is placed
                            // first.
                            if (Math.Abs(alpha - alpha2) < 0.1)
                            {
                                listResult.Add(p0);
                                listResult.Add(a2);
                            }
                            else
                            {
                                listResult.Add(a2);
                                listResult.Add(p0);
                            }
                        }
                        else
                        {
                            // p1 inside area
                            // intersection point must be one end
                            double alpha2 = ElvaRo.WPF.Charting.MathRoutines.CalcAngleOfLineVectorFloat(lp1, listI[0]);
                            // Here the direction is measured from p1 toward the crossing, which
                            // normally points against alpha. The usual result is therefore
                            // crossing first and p1 second, which again keeps p0-to-p1 order.
                            if (Math.Abs(alpha - alpha2) < 0.1)
                            {
                                listResult.Add(p1);
                                listResult.Add(a2);
                            }
                            else
                            {
                                listResult.Add(a2);
                                listResult.Add(p1);
                            }
                        }
                    }
                    // 0 points: completely outside area... skip
                }

            }
        }

        /// <summary>
        /// Returns null for a null array or fewer than two points. separate selects DDType.LineList
        /// instead of LineStrip. Pen colour and width come from lineStyle, and roundEnd switches
        /// between round caps and joins or flat caps with clipped miter joins.
        /// </summary>
        public DrawDataGdi MakeLineDrawData(PointFloat[] points, bool separate, LineStyle lineStyle, bool roundEnd)
        {
            if (points == null || points.Length < 2)
                return null;

            DrawDataGdi retVal = new DrawDataGdi(separate ? DrawDataGdi.DDType.LineList : DrawDataGdi.DDType.LineStrip);
            retVal.m_pen = new Pen(lineStyle.m_color.ToWinFormsColor());
            retVal.m_pen.Width = (float)lineStyle.m_dWidth;
            // Starts as Custom so any pattern not handled by the switch keeps a custom style; only
            // Solid resets it.
            retVal.m_pen.DashStyle = DashStyle.Custom;

            if (roundEnd)
            {
                retVal.m_pen.EndCap = LineCap.Round;
                retVal.m_pen.StartCap = LineCap.Round;
                retVal.m_pen.LineJoin = LineJoin.Round;
            }
            else
            {
                retVal.m_pen.EndCap = LineCap.Flat;
                retVal.m_pen.StartCap = LineCap.Flat;
                retVal.m_pen.LineJoin = LineJoin.MiterClipped;
            }

            // GDI+ dash pattern entries are multiples of the pen width. Example: Dash with scale 3
            // gives {6, 6}, which on a 2-wide pen is 12 units on and 12 off. DashDot with scale 3
            // gives {6, 3, 3, 3}: long dash, gap, short dash, gap.
            switch (lineStyle.m_enumPattern)
            {
                case ChartLinePattern.Solid:
                    retVal.m_pen.DashStyle = DashStyle.Solid;
                    break;
                case ChartLinePattern.Dash:
                    retVal.m_pen.DashPattern = new float[] { lineStyle.m_iPatternScale * 2, lineStyle.m_iPatternScale * 2 };
                    break;
                case ChartLinePattern.DashDot:
                    retVal.m_pen.DashPattern = new float[] { lineStyle.m_iPatternScale * 2, lineStyle.m_iPatternScale, lineStyle.m_iPatternScale, lineStyle.m_iPatternScale };
                    break;
                case ChartLinePattern.Dot:
                    // Dot uses the line width as the dash length and width times scale as the gap,
                    // so dots grow with the pen: width 2 and scale 3 give {2, 6}.
                    retVal.m_pen.DashPattern = new float[] { (float)lineStyle.m_dWidth, (float)lineStyle.m_dWidth * lineStyle.m_iPatternScale };
                    break;
                case ChartLinePattern.SmallDot:
                    retVal.m_pen.DashPattern = new float[] { lineStyle.m_iPatternScale, lineStyle.m_iPatternScale };
                    break;
            }
            // points is already known to be non-null here, so this branch returns the populated
            // object.
            if (points != null)
            {
                retVal.AddPoints(points);
                return retVal;
            }
            else
                return null;
        }

        /// <summary>
        /// Same construction as the LineStyle overload, but from explicit values. The colour is a
        /// packed ARGB integer, and forceBeginJoint chooses round or flat ends.
        /// </summary>
        public DrawDataGdi MakeLineDrawData(PointFloat[] points, bool separate, float width, LinePattern linePattern,
            int patternScale, LineAntialias aa, int color, LineJointMitering lineJointMetering, bool allowEndJoint,
            bool forceBeginJoint)
        {
            if (points == null || points.Length < 2)
                return null;

            DrawDataGdi retVal = new DrawDataGdi(separate ? DrawDataGdi.DDType.LineList : DrawDataGdi.DDType.LineStrip);
            // Color.FromArgb(int) reads the value as 0xAARRGGBB, so an alpha byte of zero gives a
            // fully transparent pen.
            retVal.m_pen = new Pen(Color.FromArgb(color));
            retVal.m_pen.Width = width;
            retVal.m_pen.DashStyle = DashStyle.Custom;
            if (forceBeginJoint)
            {
                retVal.m_pen.EndCap = LineCap.Round;
                retVal.m_pen.StartCap = LineCap.Round;
                retVal.m_pen.LineJoin = LineJoin.Round;
            }
            else
            {
                retVal.m_pen.EndCap = LineCap.Flat;
                retVal.m_pen.StartCap = LineCap.Flat;
                retVal.m_pen.LineJoin = LineJoin.MiterClipped;
            }

            switch (linePattern)
            {
                case LinePattern.Solid:
                    retVal.m_pen.DashStyle = DashStyle.Solid;
                    break;
                case LinePattern.Dash:
                    retVal.m_pen.DashPattern = new float[] { patternScale * 2, patternScale * 2 };
                    break;
                case LinePattern.DashDot:
                    retVal.m_pen.DashPattern = new float[] { patternScale * 2, patternScale, patternScale, patternScale };
                    break;
                case LinePattern.Dot:
                    // Dot uses the width parameter directly: width 1.5 and scale 4 give {1.5, 6}.
                    retVal.m_pen.DashPattern = new float[] { width, width * patternScale };
                    break;
                case LinePattern.SmallDot:
                    retVal.m_pen.DashPattern = new float[] { patternScale, patternScale };
                    break;
            }
            if (points != null)
            {
                retVal.AddPoints(points);
                return retVal;
            }
            else
                return null;
        }
        /// <summary>
        /// Builds per-point-coloured line data into dd instead of returning it; with fewer than two
        /// points dd is left untouched. colors must not be null, since its Length is read before
        /// any check. In this overload allowEndJoint selects round or flat ends.
        /// </summary>
        internal void MakeLineDrawData(PointFloat[] points, bool separate, float width, LinePattern linePattern,
            int patternScale, LineAntialias aa, int color, LineJointMitering lineJointMetering, bool allowEndJoint,
            bool forceBeginJoint, int[] colors, ref DrawDataGdi dd)
        {
            if (points == null || points.Length < 2)
                return;

            double difference = colors.Length / points.Length;

            // No pen is created here, so the width and style settings below depend on the
            // DrawDataGdi constructor having supplied m_pen.
            dd = new DrawDataGdi(separate ? DrawDataGdi.DDType.LineList : DrawDataGdi.DDType.LineStrip);
            dd.m_pen.Width = width;
            dd.m_pen.DashStyle = DashStyle.Custom;
            if (allowEndJoint)
            {
                dd.m_pen.EndCap = LineCap.Round;
                dd.m_pen.StartCap = LineCap.Round;
                dd.m_pen.LineJoin = LineJoin.Round;
            }
            else
            {
                dd.m_pen.EndCap = LineCap.Flat;
                dd.m_pen.StartCap = LineCap.Flat;
                dd.m_pen.LineJoin = LineJoin.MiterClipped;
            }
            switch (linePattern)
            {
                case LinePattern.Solid:
                    dd.m_pen.DashStyle = DashStyle.Solid;
                    break;
                case LinePattern.Dash:
                    dd.m_pen.DashPattern = new float[] { patternScale * 2, patternScale * 2 };
                    break;
                case LinePattern.DashDot:
                    dd.m_pen.DashPattern = new float[] { patternScale * 2, patternScale, patternScale, patternScale };
                    break;
                case LinePattern.Dot:
                    dd.m_pen.DashPattern = new float[] { width, width * patternScale };
                    break;
                case LinePattern.SmallDot:
                    dd.m_pen.DashPattern = new float[] { patternScale, patternScale };
                    break;
            }


            int size = points.Length;
            int colorSize = colors.Length;
            // Replaces the LineList or LineStrip type chosen above, so separate does not affect
            // the final type.
            dd.m_ddType = DrawDataGdi.DDType.CustomColoredPoints;
            dd.m_customcolors = new List<ColorRD>(colorSize);

            // One ColorRD per entry of colors, converted from packed ARGB. The list length follows
            // colors, not points, and both are passed together to AddPoints.
            for (int i = 0; i < colorSize; ++i)
            {
                dd.m_customcolors.Add(ColorRD.FromArgb(colors[i]));
            }

            if (points != null)
            {
                dd.AddPoints(points, dd.m_customcolors);
                return;
            }
            else
                return;
        }


        /// <summary>
        /// Like the LineStyle overload, but a non-empty colors array produces CustomColoredPoints
        /// with one ColorRD per entry. Returns null for fewer than two points, and also whenever
        /// m_customcolors is still null at the end.
        /// </summary>
        internal DrawDataGdi MakeCustomLineDrawData(PointFloat[] points, bool separate, LineStyle lineStyle, bool roundEnd, int[] colors)
        {
            if (points == null || points.Length < 2)
                return null;

            DrawDataGdi retVal = new DrawDataGdi(separate ? DrawDataGdi.DDType.LineList : DrawDataGdi.DDType.LineStrip);
            // Width, dash and cap settings are applied to the pen supplied by the DrawDataGdi
            // constructor.
            retVal.m_pen.Width = (float)lineStyle.m_dWidth;
            retVal.m_pen.DashStyle = DashStyle.Custom;
            if (roundEnd)
            {
                retVal.m_pen.EndCap = LineCap.Round;
                retVal.m_pen.StartCap = LineCap.Round;
                retVal.m_pen.LineJoin = LineJoin.Round;
            }
            else
            {
                retVal.m_pen.EndCap = LineCap.Flat;
                retVal.m_pen.StartCap = LineCap.Flat;
                retVal.m_pen.LineJoin = LineJoin.MiterClipped;
            }

            switch (lineStyle.m_enumPattern)
            {
                case ChartLinePattern.Solid:
                    retVal.m_pen.DashStyle = DashStyle.Solid;
                    break;
                case ChartLinePattern.Dash:
                    retVal.m_pen.DashPattern = new float[] { lineStyle.m_iPatternScale * 2, lineStyle.m_iPatternScale * 2 };
                    break;
                case ChartLinePattern.DashDot:
                    retVal.m_pen.DashPattern = new float[] { lineStyle.m_iPatternScale * 2, lineStyle.m_iPatternScale, lineStyle.m_iPatternScale, lineStyle.m_iPatternScale };
                    break;
                case ChartLinePattern.Dot:
                    retVal.m_pen.DashPattern = new float[] { (float)lineStyle.m_dWidth, (float)lineStyle.m_dWidth * lineStyle.m_iPatternScale };
                    break;
                case ChartLinePattern.SmallDot:
                    retVal.m_pen.DashPattern = new float[] { lineStyle.m_iPatternScale, lineStyle.m_iPatternScale };
                    break;
            }




            int size = points.Length;

            // Null and empty colors are treated alike: no colour list is built and a new pen in
            // lineStyle's colour is assigned instead.
            if (colors != null && colors.Length > 0)
            {
                int colorSize = colors.Length;
                retVal.m_ddType = DrawDataGdi.DDType.CustomColoredPoints;
                retVal.m_customcolors = new List<ColorRD>(colorSize);

                ColorRD color;

                for (int i = 0; i < colorSize; ++i)
                {
                    color = ColorRD.FromArgb(colors[i]);
                    retVal.m_customcolors.Add(color);
                }
            }
            else retVal.m_pen = new Pen(lineStyle.m_color.ToWinFormsColor());
            // The object is returned only with a colour list attached; the colors branch always
            // creates one, so a non-empty colors array always yields a result.
            if (points != null && retVal.m_customcolors != null)
            {
                retVal.AddPoints(points, retVal.m_customcolors);

                return retVal;
            }
            return null;
        }
        /// <summary>
        /// Fills both drawing surfaces with one packed ARGB colour; a surface that is null is
        /// skipped.
        /// </summary>
        internal void Clear(int color)
        {
            if (m_graphics != null)
                m_graphics.Clear(Color.FromArgb(color));
            if (m_graphicsSVG != null)
                m_graphicsSVG.Clear(Color.FromArgb(color));
        }

        /// <summary>
        /// Adapter for callers that hold a DrawData reference. Builds the rectangle with no extra
        /// gradient angle and stores the result, which is null for an empty rectangle.
        /// </summary>
        internal void MakeRectangle(RectangleRD rectF, double angleObject, ColorRD color1,
            ColorRD color2, ref DrawData drawData)
        {
            drawData = MakeRectangle(rectF, angleObject, color1, color2, 0);
        }
        /// <summary>
        /// Returns null for zero or negative width or height. An angle that is a multiple of 360
        /// keeps an axis-aligned two-corner RectList; any other angle gives a four-corner Polygon
        /// rotated about the centre. Different colours give a two-stop linear gradient and equal
        /// colours a solid brush; no pen is set, so only the fill is drawn.
        /// </summary>
        internal DrawDataGdi MakeRectangle(RectangleRD rectF, double angleObject, ColorRD color1,
            ColorRD color2, double angleTotal)
        {
            if (rectF.Width <= 0 || rectF.Height <= 0)
                return null;

            DrawDataGdi retVal = new DrawDataGdi(DrawDataGdi.DDType.Polygon);
            retVal.m_pen = null; // no border yet, useful?

            // C# % keeps the sign of the dividend, so 450 becomes 90 and -450 becomes -90, while
            // 360 and -720 both become 0 and take the unrotated path.
            angleObject = angleObject % 360;

            PointFloat[] array;

            if (angleObject % 360 == 0)
            {
                // spare the bother of rotating points and fetching bounding box
                array = new PointFloat[2];
                // Two points only: the top-left and bottom-right corners.
                retVal.m_ddType = DrawDataGdi.DDType.RectList;
                array[0] = new PointFloat(rectF.X, rectF.Y);
                array[1] = new PointFloat(rectF.Right, rectF.Bottom);

                if (color1 != color2)
                {
                    RectangleRD newrect = new RectangleRD(rectF.X, rectF.Y, rectF.Width, rectF.Height);
                    // The gradient direction is angleTotal negated, spread across the unrotated
                    // rectangle.
                    LinearGradientBrush lgb = new LinearGradientBrush(newrect.ToRectangle(),
                        color1.ToWinFormsColor(),
                        color2.ToWinFormsColor(), -(float)angleTotal);
                    // InterpolationColors sets an explicit blend with color1 at the start and
                    // color2 at the end of the gradient.
                    ColorBlend cb = new ColorBlend(2);
                    cb.Colors = new Color[] { color1.ToWinFormsColor(), color2.ToWinFormsColor() };
                    cb.Positions = new float[] { 0f, 1f };
                    lgb.InterpolationColors = cb;
                    retVal.m_brush = lgb;
                }
                else
                    retVal.m_brush = new SolidBrush(color1.ToWinFormsColor());
            }
            else
            {
                array = new PointFloat[4];
                // Corner offsets from the centre, in screen order top-left, top-right,
                // bottom-right, bottom-left: (-w/2,-h/2), (w/2,-h/2), (w/2,h/2), (-w/2,h/2).
                float r1 = -1 * (float)rectF.Width / 2;
                float r2 = -1 * (float)rectF.Height / 2;
                float r3 = (float)rectF.Width / 2;
                float r4 = (float)rectF.Height / 2;

                // The angle is negated while it is converted to radians, so the rotation turns the
                // opposite way to the input degrees.
                angleObject = -ElvaRo.WPF.Charting.MathRoutines.DegreesAsRadians(angleObject);

                array[0] = ElvaRo.WPF.Charting.MathRoutines.Rotate(new PointFloat(r1, r2), angleObject);
                array[1] = ElvaRo.WPF.Charting.MathRoutines.Rotate(new PointFloat(r3, r2), angleObject);
                array[2] = ElvaRo.WPF.Charting.MathRoutines.Rotate(new PointFloat(r3, r4), angleObject);
                array[3] = ElvaRo.WPF.Charting.MathRoutines.Rotate(new PointFloat(r1, r4), angleObject);
                // back to 'window coordinates'
                float cx = rectF.Left + (float)rectF.Width / 2;
                // The offsets are moved onto the rectangle's centre. Example: X 10, Y 20, width 4,
                // height 2 give centre (12, 21), so the unrotated offset (-2, -1) would land at
                // (10, 20).
                float cy = rectF.Top + (float)rectF.Height / 2;
                array[0].X += cx;
                array[0].Y += cy;

                array[1].X += cx;
                array[1].Y += cy;

                array[2].X += cx;
                array[2].Y += cy;

                array[3].X += cx;
                array[3].Y += cy;

                if (color1 != color2)
                {
                    // find bounding box
                    float left = Math.Min(array[0].X, array[1].X);
                    // Bounding box of the rotated corners, so the gradient covers the whole
                    // rotated shape.
                    left = Math.Min(left, array[2].X);
                    left = Math.Min(left, array[3].X);

                    float right = Math.Max(array[0].X, array[1].X);
                    right = Math.Max(right, array[2].X);
                    right = Math.Max(right, array[3].X);
                    float width = right - left;

                    float top = Math.Min(array[0].Y, array[1].Y);
                    top = Math.Min(top, array[2].Y);
                    top = Math.Min(top, array[3].Y);

                    float bottom = Math.Max(array[0].Y, array[1].Y);
                    bottom = Math.Max(bottom, array[2].Y);
                    bottom = Math.Max(bottom, array[3].Y);
                    float height = bottom - top;

                    RectangleF newrect = new RectangleF(left, top, width, height);
                    // angleObject now holds negated radians, so the gradient angle is minus the
                    // reduced object angle: an input of 30 degrees gives a brush angle of -30.
                    // angleTotal is not used in this branch.
                    float angle = (float)ElvaRo.WPF.Charting.MathRoutines.RadiansAsDegrees(angleObject);
                    LinearGradientBrush lgb = new LinearGradientBrush(newrect,
                        color1.ToWinFormsColor(),
                        color2.ToWinFormsColor(), angle);
                    ColorBlend cb = new ColorBlend(2);
                    cb.Colors = new Color[] { color1.ToWinFormsColor(), color2.ToWinFormsColor() };
                    cb.Positions = new float[] { 0f, 1f };
                    lgb.InterpolationColors = cb;
                    retVal.m_brush = lgb;
                }
                else
                    retVal.m_brush = new SolidBrush(color1.ToWinFormsColor());
            }
            // Stores two points for RectList or four for Polygon.
            retVal.AddPoints(array);
            return retVal;



        }
        /// <summary>
        /// Places a width-by-height rectangle so that the anchor point on it sits at center. The
        /// arithmetic reduces to left = center.X - anchor.X*width and top = center.Y - (1 -
        /// anchor.Y)*height, so anchor Y counts up from the bottom edge. Example: anchor (0, 0),
        /// width 10, height 4, center (100, 50) gives top-left (100, 46); anchor (0.5, 0.5) gives
        /// (95, 48). angle sets both the rotation, which turns about the rectangle's centre and not
        /// the anchor, and the gradient direction.
        /// </summary>
        internal DrawDataGdi MakeRectangle(PointFloat anchor, PointFloat center, float width, float height, float angle, ColorRD colorLeft, ColorRD colorRight)
        {
            // move drawing origin
            float cx = (0.5f - anchor.X) * width;
            float cy = (anchor.Y - 0.5f) * height;
            // the relatives coords of corner are rect/2
            float ax = -width * 0.5f + cx;
            float ay = -height * 0.5f + cy;
            return MakeRectangle(new RectangleRD(ax + center.X, ay + center.Y, width, height), angle, colorLeft, colorRight, angle);
        }

        /// <summary>
        /// Draws each text item through DrawRotatedAnchoredString; a null sequence draws nothing.
        /// Each item's measured rectangle is passed by ref, so the measured bounds can be written
        /// back into that item's m_rectFTextMeasured field.
        /// </summary>
        internal void DrawRotatedStringBatch(IEnumerable<BatchTextDrawItem> listItems)
        {
            if (listItems == null)
                return;

            foreach(BatchTextDrawItem bt in listItems)
            {
                DrawRotatedAnchoredString(bt.m_strText, bt.m_pnLocation, bt.m_pnAnchor,
                    bt.m_enumHorizontalAlign, bt.m_enumVerticalAlign, bt.m_font, bt.m_color, bt.m_dAngle,
                    ref bt.m_rectFTextMeasured);
            }
        }
        #endregion

    }
}

/*
 * Turns polylines into Direct3D 9 triangle-list vertex arrays and builds line-shaped legend icons.
 * Each stick between two consecutive points becomes a rectangle of two triangles, offset half the
 * width to each side of the centre line. One triangulator fills each joint with a fan of triangles
 * around a precomputed circle. The two others fill each joint with two triangles that link the
 * neighbouring stick ends. All three loops compute the next stick's corners one iteration ahead
 * and shift them into the current-stick variables on the next pass, so the order of steps inside
 * each loop matters.
 */
using System;
using System.Diagnostics.Tracing;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using System.Drawing;
using System.Drawing.Drawing2D;

using SharpDX;
using SharpDX.Direct3D9;
using System.Security.Cryptography;
using static ElvaRo.RenderingEngine9.RenderingEngine9;

namespace ElvaRo.RenderingEngine9
{
    /// <summary>
    ///   RenderingEngine class
    /// </summary>
    internal partial class RenderingEngine9 : RenderingEngineBase
    {
        #region Triangulate Polygon

        /// <summary>
        /// Builds a triangle list for a polyline with round joints, storing a float per vertex:
        /// start vertices take values[i] and end vertices take values[i+1], so the value is
        /// interpolated along each stick. Returns null for fewer than two points. Otherwise it
        /// returns an array trimmed to the vertices actually written.
        /// </summary>
        FastPaletted2DVertexDirectX[] TriangulatePolyLineRounded(PointFloat[] polyLinePoints, float width, LinePattern linePattern, int patternScale, LineAntialias aa, LineJointMitering lineJointMitering, bool allowEndJoint, bool forceBeginJoint, float[] values)
        {
            bool IsScatteredLine = false;

            int N = polyLinePoints.Length;
            // Half the width: stick corners sit w on each side of the centre line, and the joint
            // circle has radius w.
            float w = width / 2.0f;

            if (N < 2) return null;

            // The number of fan triangles grows with the square root of the width. Example: width
            // 8 gives 4 + 2 * 4 = 12, width 2 gives 4 + 2 * 2 = 8, and width 0 gives 4.
            int detail = 4 + 2 * (int)Math.Sqrt(width + width);

            Vector2 temp = new Vector2(1.0f, 0.0f);
            // Scaling X and Y by w turns the unit vector into a radius-w offset; Z is flattened,
            // as only X and Y are read.
            SharpDX.Matrix S = SharpDX.Matrix.Scaling(w, w, 0.0f);
            SharpDX.Matrix R = SharpDX.Matrix.Identity;
            Vector2[] circlePoints = new Vector2[detail];
            for (int i = 0; i < detail; i++)
            {
                circlePoints[i] = temp;
                // The rotation is applied before the scale, so point i is (w cos(2πi/detail), w
                // sin(2πi/detail)). Example: with detail 12 and w 4, point 3 is close to (0, 4).
                circlePoints[i] = Vector2.TransformCoordinate(circlePoints[i], R * S);
                // R is built for the next index at the end of the pass, which is why point 0 uses
                // the identity rotation and stays at (w, 0).
                R = SharpDX.Matrix.RotationZ((i + 1) * 2.0f * (float)Math.PI / detail);
            }


            // amount of sticks is one smaller than points count
            int stickCount = N - 1;

            // Counts triangles, not vertices: two per stick plus one fan of detail triangles per
            // interior point. Example: N 4 and detail 12 give 3 * 2 + 2 * 12 = 30 triangles.
            int vertexNumbers = stickCount * 2 + (stickCount - 1) * detail;
            // With end joints, or a closed line, every stick gets a joint fan, including the last one.
            if (allowEndJoint || (polyLinePoints[0].X == polyLinePoints[N - 1].X && polyLinePoints[0].Y == polyLinePoints[N - 1].Y)) vertexNumbers = stickCount * 2 + (stickCount) * detail;
            // Reserves room for the extra fan drawn around the first point.
            if (forceBeginJoint) vertexNumbers += detail;

            if (IsScatteredLine)
            {
                vertexNumbers += detail; // fixes dotline missing joint dots
                if (stickCount == 1) vertexNumbers += detail; // fixes 1 dot line having 1 joint missing
            }

            // Three vertices per triangle. This size is an upper bound, and Array.Resize after the
            // loop cuts it to the count written.
            FastPaletted2DVertexDirectX[] vn = new FastPaletted2DVertexDirectX[vertexNumbers * 3];

            // declaring corners of lines sticks
            PointFloat pointL1P1 = default(PointFloat), pointL2P1 = default(PointFloat), pointL3P2 = default(PointFloat), pointL4P2 = default(PointFloat);
            PointFloat point3L1P1 = default(PointFloat), point3L1P2 = default(PointFloat), point3L2P1 = default(PointFloat), point3L2P2 = default(PointFloat), point3L3P1 = default(PointFloat), point3L3P2 = default(PointFloat), point3L4P1 = default(PointFloat), point3L4P2 = default(PointFloat);

            {
                float angle1 = 0;
                float angle2 = 0;

                bool isJoint = false;

                int vertexIndex = 0;

                int maxPointIndexMinus = polyLinePoints.Length - 1;
                // Exact float comparison: the line counts as closed only when the first and last
                // points are identical.
                bool FirstAndLastPointsTheSame = polyLinePoints[0].X == polyLinePoints[maxPointIndexMinus].X && polyLinePoints[0].Y == polyLinePoints[maxPointIndexMinus].Y;

                // Number of Points is N. The last point cannot be a joint.
                int endPointIndex = stickCount - 1;

                if (IsScatteredLine)
                {
                    isJoint = true;
                }

                int valuesLength = values.Length;

                for (int i = 0; i < stickCount; i++)
                {
                    bool drawJointBetweenSticks;

                    if (!IsScatteredLine)
                    {
                        // Drawing new closed segment - init a joint as the first stick
                        drawJointBetweenSticks = i == 0;

                        // New closed segment - last stick can pretend to be a joint
                        isJoint = i == endPointIndex;
                    }
                    else
                    {
                        isJoint = !isJoint;
                        drawJointBetweenSticks = true;
                    }

                    // values needs one entry per point. With fewer, the loop stops before the
                    // first stick whose end has no value, and the later sticks and fans are
                    // dropped. Example: N 5 with values of length 3 breaks at i 2, leaving two
                    // sticks.
                    if (valuesLength <= i + 1)
                        break;


                    // Only the first iteration computes its corners from the points. Later
                    // iterations reuse the corners that the previous iteration computed ahead.
                    if (drawJointBetweenSticks)
                    {
                        pointL1P1 = polyLinePoints[i];
                        pointL3P2 = polyLinePoints[i + 1];
                        // Coloring first dot.
                        if (forceBeginJoint)
                        {
                            // Filling dot first part with the X point of the line.
                            for (int DotCornerLine = 0; DotCornerLine < detail; DotCornerLine++)
                            {
                                // The begin fan is written before the first stick: detail
                                // triangles, each made of the first point, circlePoints[k] and
                                // circlePoints[k+1], all carrying values[i+1].
                                vn[vertexIndex].X = pointL1P1.X;
                                vn[vertexIndex].Y = pointL1P1.Y;
                                vn[vertexIndex].Value = values[i + 1];
                                vertexIndex++;

                                // Coloring dot second part with points of rotation.
                                vn[vertexIndex].X = pointL1P1.X + circlePoints[DotCornerLine].X;
                                vn[vertexIndex].Y = pointL1P1.Y + circlePoints[DotCornerLine].Y;
                                vn[vertexIndex].Value = values[i + 1];
                                vertexIndex++;

                                int DotNextCornerLine = DotCornerLine + 1;
                                // Wraps the last triangle back to circlePoints[0], so the fan
                                // covers the whole circle without a gap.
                                if (DotCornerLine == detail - 1)
                                {
                                    DotNextCornerLine = 0;
                                }

                                // Last angle line value -> first angle line value.
                                vn[vertexIndex].X = pointL1P1.X + circlePoints[DotNextCornerLine].X;
                                vn[vertexIndex].Y = pointL1P1.Y + circlePoints[DotNextCornerLine].Y;
                                vn[vertexIndex].Value = values[i + 1];
                                vertexIndex++;
                            }
                        }
                        // A zero-length stick leaves angle1 unchanged (0 on the first stick), so
                        // the stick still gets corners at full width.
                        if (pointL1P1.X != pointL3P2.X || pointL1P1.Y != pointL3P2.Y)
                        {
                            float y2 = pointL3P2.Y;
                            float x2 = pointL3P2.X;
                            // Calculate stick incidence
                            angle1 = (float)Math.Atan2(y2 - pointL1P1.Y, x2 - pointL1P1.X);
                        }

                        // The offset (w sin a, -w cos a) is perpendicular to the stick direction
                        // (cos a, sin a). Example: a = 0 gives (0, -w), a vertical offset for a
                        // horizontal stick.
                        float xDelta = w * (float)Math.Sin(angle1);
                        float yDelta = -w * (float)Math.Cos(angle1);

                        // Corners built with +delta lie on one side of the centre line and those
                        // built with -delta on the other, at the stick's start and end. Example:
                        // stick (0,0) to (10,0) with w 2 gives (0,-2), (10,-2), (0,2) and (10,2).
                        point3L1P2.X = pointL1P1.X + xDelta;
                        point3L1P2.Y = pointL1P1.Y + yDelta;
                        point3L3P1.X = pointL3P2.X + xDelta;
                        point3L3P1.Y = pointL3P2.Y + yDelta;
                        point3L2P2.X = pointL1P1.X - xDelta;
                        point3L2P2.Y = pointL1P1.Y - yDelta;
                        point3L4P1.X = pointL3P2.X - xDelta;
                        point3L4P1.Y = pointL3P2.Y - yDelta;
                    }
                    else
                    {
                        // Assuming last stick has been on joint state,
                        // it's a new stick to render now
                        angle1 = angle2;
                        // Shift step: the next-stick points and corners computed in the previous
                        // iteration become this stick's.
                        pointL1P1 = pointL2P1;
                        pointL3P2 = pointL4P2;
                        point3L1P2 = point3L1P1;
                        point3L3P1 = point3L3P2;
                        point3L2P2 = point3L2P1;
                        point3L4P1 = point3L4P2;
                    }

                    // If end point of the line segment is not also sharing a joint with the next line drawing, draw a stick
                    if (!isJoint && i < stickCount - 1)
                    {
                        // Lookahead: the next stick starts at this stick's end and runs to point i
                        // + 2, and the guard i < stickCount - 1 keeps i + 2 inside the array. Its
                        // corners are kept for the shift on the next iteration.
                        pointL2P1 = pointL3P2;
                        pointL4P2 = polyLinePoints[i + 2];

                        // Debug comparison material
                        float y2 = pointL4P2.Y;
                        float y1 = pointL2P1.Y;

                        // Avoid miniscule difference though obviously different indexing
                        if (pointL2P1.X != pointL4P2.X || pointL2P1.Y != pointL4P2.Y)
                        {
                            // A zero-length next stick keeps the previous angle2, so its corners
                            // reuse the last known direction.
                            float x2 = pointL4P2.X;
                            // Calculate next stick incidence
                            angle2 = (float)Math.Atan2(y2 - pointL2P1.Y, x2 - pointL2P1.X);
                        }

                        float xDelta = w * (float)Math.Sin(angle2);
                        float yDelta = -w * (float)Math.Cos(angle2);

                        point3L1P1.X = pointL2P1.X + xDelta;
                        point3L1P1.Y = pointL2P1.Y + yDelta;
                        point3L3P2.X = pointL4P2.X + xDelta;
                        point3L3P2.Y = pointL4P2.Y + yDelta;
                        point3L2P1.X = pointL2P1.X - xDelta;
                        point3L2P1.Y = pointL2P1.Y - yDelta;
                        point3L4P2.X = pointL4P2.X - xDelta;
                        point3L4P2.Y = pointL4P2.Y - yDelta;
                    }

                    // Stick
                    // /, 2 triangles
                    vn[vertexIndex].X = point3L1P2.X;
                    // The triangles (start+, end-, start-) and (start+, end+, end-) together cover
                    // the stick rectangle.
                    vn[vertexIndex].Y = point3L1P2.Y;
                    vn[vertexIndex].Value = values[i];
                    vertexIndex++;

                    vn[vertexIndex].X = point3L4P1.X;
                    vn[vertexIndex].Y = point3L4P1.Y;
                    vn[vertexIndex].Value = values[i + 1];
                    vertexIndex++;

                    vn[vertexIndex].X = point3L2P2.X;
                    vn[vertexIndex].Y = point3L2P2.Y;
                    vn[vertexIndex].Value = values[i];
                    vertexIndex++;

                    // \, 2 triangles
                    vn[vertexIndex].X = point3L1P2.X;
                    vn[vertexIndex].Y = point3L1P2.Y;
                    vn[vertexIndex].Value = values[i];
                    vertexIndex++;

                    vn[vertexIndex].X = point3L3P1.X;
                    vn[vertexIndex].Y = point3L3P1.Y;
                    vn[vertexIndex].Value = values[i + 1];
                    vertexIndex++;

                    vn[vertexIndex].X = point3L4P1.X;
                    vn[vertexIndex].Y = point3L4P1.Y;
                    vn[vertexIndex].Value = values[i + 1];
                    vertexIndex++;

                    // Dot
                    // Draw JOINT only if we're in 'closed' state of two sticks or if it's the beginning point
                    if (!isJoint || (isJoint && FirstAndLastPointsTheSame) || isJoint && allowEndJoint)
                    {
                        // The fan is centred on this stick's end point. It is drawn at every
                        // interior point, and at the last point only when the line is closed or
                        // allowEndJoint is set, matching the counts reserved above. On a closed
                        // line the last fan lands on the first point and rounds the closing joint.
                        for (int DotCornerLine = 0; DotCornerLine < detail; DotCornerLine++)
                        {
                            vn[vertexIndex].X = pointL3P2.X;
                            vn[vertexIndex].Y = pointL3P2.Y;
                            vn[vertexIndex].Value = values[i + 1];
                            vertexIndex++;

                            // Fill triangles from circlePoints' values.
                            vn[vertexIndex].X = pointL3P2.X + circlePoints[DotCornerLine].X;
                            vn[vertexIndex].Y = pointL3P2.Y + circlePoints[DotCornerLine].Y;
                            vn[vertexIndex].Value = values[i + 1];
                            vertexIndex++;

                            int DotNextCornerLine = DotCornerLine + 1;
                            if (DotCornerLine == detail - 1)
                            {
                                DotNextCornerLine = 0;
                            }

                            // Last angle line value -> first angle line value.
                            vn[vertexIndex].X = pointL3P2.X + circlePoints[DotNextCornerLine].X;
                            vn[vertexIndex].Y = pointL3P2.Y + circlePoints[DotNextCornerLine].Y;
                            vn[vertexIndex].Value = values[i + 1];
                            vertexIndex++;
                        }
                    }

                    if (IsScatteredLine)
                    {
                        // skip every second
                        i++;
                    }
                }

                // Drops the unused tail of the upper-bound array, for example after the early
                // break on a short values array.
                Array.Resize(ref vn, vertexIndex);
                return vn;
            }
        }

        /// <summary>
        /// Builds a triangle list for a polyline with int vertex colours. Each stick gives two
        /// triangles, and each interior point gives two more that link the neighbouring stick ends.
        /// Returns null for fewer than two points. The array is sized exactly, so no trimming is
        /// needed.
        /// </summary>
        FastColored2DVertexDirectX[] TriangulatePolyLineMitered(PointFloat[] polyLinePoints, float width, int lineColor, int[] colors)
        {
            int N = polyLinePoints.Length;

            if (N < 2) return null;

            int colorIndex = lineColor;
            // A missing colours array, or one whose length differs from the point count, is
            // replaced by a uniform lineColor for every point.
            if (colors == null || colors.Length != polyLinePoints.Length)
            {
                colors = new int[N];
                for (int i = 0; i < N; i++)
                    colors[i] = colorIndex;
            }

            int stickCount = N - 1;
            // Holds 6 vertices per stick plus 6 per interior point. Example: N 3 gives 1 * 12 + 6
            // = 18, which is 2 sticks * 6 + 1 joint * 6; N 2 gives 6.
            FastColored2DVertexDirectX[] vn = new FastColored2DVertexDirectX[(stickCount - 1) * 12 + 6]; //x3 points

            // declaring corners of lines sticks
            PointFloat pointL1P1 = default(PointFloat), pointL2P1 = default(PointFloat), pointL3P2 = default(PointFloat), pointL4P2 = default(PointFloat);
            PointFloat point3L1P1 = default(PointFloat), point3L1P2 = default(PointFloat), point3L2P1 = default(PointFloat), point3L2P2 = default(PointFloat), point3L3P1 = default(PointFloat), point3L3P2 = default(PointFloat), point3L4P1 = default(PointFloat), point3L4P2 = default(PointFloat);

            {
                float angle1 = 0;
                float angle2 = 0;
                float w = width / 2.0f;

                int colorWidget = 0;
                bool isJoint = false;
                int counter = 0;

                for (int i = 0; i < stickCount; i++)
                {
                    // On the last stick there is no next stick to look ahead to.
                    bool polyLineClosed = i == stickCount - 1;

                    // new closed segment - last stick can pretend to be a joint
                    isJoint = polyLineClosed;

                    if (counter != 0)
                    {
                        // This block runs before the shift below, so the variables still describe
                        // the previous stick: its end corners point3L3P1 and point3L4P1 and its
                        // end point pointL3P2, plus the next stick's start corners point3L1P1 and
                        // point3L2P1. Example: for (0,0)-(10,0)-(10,10) with w 2, the triangles
                        // are (10,-2),(12,0),(10,0) and (10,0),(8,0),(10,2). The first fills the
                        // outer wedge.
                        vn[counter].X = point3L3P1.X;
                        vn[counter].Y = point3L3P1.Y;
                        vn[counter].Color = colorIndex;
                        counter++;
                        vn[counter].X = point3L1P1.X;
                        vn[counter].Y = point3L1P1.Y;
                        vn[counter].Color = colorIndex;
                        counter++;
                        vn[counter].X = pointL3P2.X;
                        vn[counter].Y = pointL3P2.Y;
                        vn[counter].Color = colorIndex;
                        counter++;
                        vn[counter].X = pointL3P2.X;
                        vn[counter].Y = pointL3P2.Y;
                        vn[counter].Color = colorIndex;
                        counter++;
                        vn[counter].X = point3L2P1.X;
                        vn[counter].Y = point3L2P1.Y;
                        vn[counter].Color = colorIndex;
                        counter++;
                        vn[counter].X = point3L4P1.X;
                        vn[counter].Y = point3L4P1.Y;
                        vn[counter].Color = colorIndex;
                        counter++;
                    }

                    // drawing new closed segment - init a joint as the first stick
                    if (i == 0)
                    {
                        // colorWidget is the colour at the stick's start point and colorIndex the
                        // colour at its end point, so the colour blends along the stick.
                        pointL1P1 = polyLinePoints[i];
                        pointL3P2 = polyLinePoints[i + 1];
                        colorWidget = colors[i];
                        colorIndex = colors[i + 1];

                        if (pointL1P1.X != pointL3P2.X || pointL1P1.Y != pointL3P2.Y)
                        {
                            float x2, y2;
                            y2 = pointL3P2.Y;
                            x2 = pointL3P2.X;
                            // calculate stick incidence
                            angle1 = (float)Math.Atan2(y2 - pointL1P1.Y, x2 - pointL1P1.X);
                        }

                        // Same perpendicular offset as in the round triangulator: (w sin a, -w cos
                        // a) for a stick heading at angle a.
                        float cosy = (float)(w * (float)Math.Sin(angle1));
                        float sinx = (float)(-w * (float)Math.Cos(angle1));

                        point3L1P2.X = pointL1P1.X + cosy;
                        point3L1P2.Y = pointL1P1.Y + sinx;
                        point3L3P1.X = pointL3P2.X + cosy;
                        point3L3P1.Y = pointL3P2.Y + sinx;
                        point3L2P2.X = pointL1P1.X - cosy;
                        point3L2P2.Y = pointL1P1.Y - sinx;
                        point3L4P1.X = pointL3P2.X - cosy;
                        point3L4P1.Y = pointL3P2.Y - sinx;
                    }
                    else
                    {
                        // assuming last stick has been on joint state, it's a new stick to render now
                        angle1 = angle2;
                        pointL1P1 = pointL2P1;
                        pointL3P2 = pointL4P2;
                        // The previous end colour becomes this stick's start colour, and the end
                        // colour comes from the next point.
                        colorWidget = colorIndex;
                        colorIndex = colors[i + 1];
                        point3L1P2 = point3L1P1;
                        point3L3P1 = point3L3P2;
                        point3L2P2 = point3L2P1;
                        point3L4P1 = point3L4P2;
                    }

                    // if end point of the line segment is not also sharing a joint with the next line drawing, draw a stick
                    if (!isJoint)
                    {
                        pointL2P1 = pointL3P2;
                        // isJoint is false only before the last stick, so i + 2 is at most N - 1
                        // here.
                        pointL4P2 = polyLinePoints[i + 2];

                        // debug comparison material
                        float y2 = pointL4P2.Y;
                        float y1 = pointL2P1.Y;

                        // avoid miniscule difference though obviously different indexing
                        if (pointL2P1.X != pointL4P2.X || pointL2P1.Y != pointL4P2.Y)
                        {
                            float x2 = pointL4P2.X;
                            // calculate next stick incidence
                            angle2 = (float)Math.Atan2(y2 - pointL2P1.Y, x2 - pointL2P1.X);
                        }

                        float cosy = (float)(w * (float)Math.Sin(angle2));
                        float sinx = (float)(-w * (float)Math.Cos(angle2));

                        point3L1P1.X = pointL2P1.X + cosy;
                        point3L1P1.Y = pointL2P1.Y + sinx;
                        point3L3P2.X = pointL4P2.X + cosy;
                        point3L3P2.Y = pointL4P2.Y + sinx;
                        point3L2P1.X = pointL2P1.X - cosy;
                        point3L2P1.Y = pointL2P1.Y - sinx;
                        point3L4P2.X = pointL4P2.X - cosy;
                        point3L4P2.Y = pointL4P2.Y - sinx;
                    }

                    // Start-side vertices take colorWidget and end-side vertices take colorIndex,
                    // so each stick shades from one point's colour to the next.
                    vn[counter].X = point3L1P2.X;
                    vn[counter].Y = point3L1P2.Y;
                    vn[counter].Color = colorWidget;
                    counter++;
                    vn[counter].X = point3L4P1.X;
                    vn[counter].Y = point3L4P1.Y;
                    vn[counter].Color = colorIndex;
                    counter++;
                    vn[counter].X = point3L2P2.X;
                    vn[counter].Y = point3L2P2.Y;
                    vn[counter].Color = colorWidget;
                    counter++;
                    vn[counter].X = point3L1P2.X;
                    vn[counter].Y = point3L1P2.Y;
                    vn[counter].Color = colorWidget;
                    counter++;
                    vn[counter].X = point3L3P1.X;
                    vn[counter].Y = point3L3P1.Y;
                    vn[counter].Color = colorIndex;
                    counter++;
                    vn[counter].X = point3L4P1.X;
                    vn[counter].Y = point3L4P1.Y;
                    vn[counter].Color = colorIndex;
                    counter++;
                }
            }

            // Every slot has been written: stickCount sticks of 6 vertices plus stickCount - 1
            // joints of 6.
            return vn;
        }

        /// <summary>
        /// Same geometry as the colour variant, but it stores a float value per vertex. A missing
        /// value array, or one whose length differs from the point count, returns null instead of
        /// falling back to a uniform value.
        /// </summary>
        FastPaletted2DVertexDirectX[] TriangulatePolyLineMitered(PointFloat[] polyLinePoints, float width, float[] value)
        {
            int N = polyLinePoints.Length;

            if (N < 2)
                return null;

            if (value == null || value.Length != polyLinePoints.Length)
                return null;

            int stickCount = N - 1;

            // x3 points
            FastPaletted2DVertexDirectX[] vn =
                new FastPaletted2DVertexDirectX[(stickCount - 1) * 12 + 6];


            // Declaring points of new to-be-found endpoint building line sticks
            PointFloat pointL1P1 = default(PointFloat);
            PointFloat pointL2P1 = default(PointFloat);
            PointFloat pointL3P2 = default(PointFloat);
            PointFloat pointL4P2 = default(PointFloat);

            PointFloat point3L1P1 = default(PointFloat); PointFloat point3L1P2 = default(PointFloat);
            PointFloat point3L2P1 = default(PointFloat); PointFloat point3L2P2 = default(PointFloat);
            PointFloat point3L3P1 = default(PointFloat); PointFloat point3L3P2 = default(PointFloat);
            PointFloat point3L4P1 = default(PointFloat); PointFloat point3L4P2 = default(PointFloat);

            {
                float angle1 = 0;
                float angle2 = 0;
                // Width twice smaller than received float width value
                float w = width / 2.0f;

                int counter = 0;
                bool isJoint = false;

                // valueTempX holds the value at the current stick's start point and valueTempY the
                // value at its end point. Both carry across iterations in the same way as the
                // corners.
                float valueTempX = 0, valueTempY = 0;

                for (int i = 0; i < stickCount; i++)
                {
                    bool polyLineClosed = i == stickCount - 1;

                    // new closed segment - last stick can pretend to be a joint
                    isJoint = polyLineClosed;

                    // No Stick being inited on first iteration
                    if (counter != 0)
                    {
                        // Joint triangles take valueTempY, read before the shift, which is the
                        // value at the point shared by the two sticks.
                        vn[counter].X = point3L3P1.X;
                        vn[counter].Y = point3L3P1.Y;
                        vn[counter].Value = valueTempY;
                        counter++;
                        vn[counter].X = point3L1P1.X;
                        vn[counter].Y = point3L1P1.Y;
                        vn[counter].Value = valueTempY;
                        counter++;
                        vn[counter].X = pointL3P2.X;
                        vn[counter].Y = pointL3P2.Y;
                        vn[counter].Value = valueTempY;
                        counter++;
                        vn[counter].X = pointL3P2.X;
                        vn[counter].Y = pointL3P2.Y;
                        vn[counter].Value = valueTempY;
                        counter++;
                        vn[counter].X = point3L2P1.X;
                        vn[counter].Y = point3L2P1.Y;
                        vn[counter].Value = valueTempY;
                        counter++;
                        vn[counter].X = point3L4P1.X;
                        vn[counter].Y = point3L4P1.Y;
                        vn[counter].Value = valueTempY;
                        counter++;
                    }

                    // drawing new closed segment - init a joint as the first stick
                    if (i == 0)
                    {
                        pointL1P1 = polyLinePoints[i];
                        pointL3P2 = polyLinePoints[i + 1];

                        // The first stick starts with value[0] and ends with value[1].
                        valueTempX = value[i];
                        valueTempY = value[i + 1];

                        if (pointL1P1.X != pointL3P2.X || pointL1P1.Y != pointL3P2.Y)
                        {
                            float x2, y2;
                            y2 = pointL3P2.Y;
                            x2 = pointL3P2.X;
                            // calculate stick incidence
                            angle1 = (float)Math.Atan2(y2 - pointL1P1.Y, x2 - pointL1P1.X);
                        }

                        float cosy = (float)(w * (float)Math.Sin(angle1));
                        float sinx = (float)(-w * (float)Math.Cos(angle1));

                        point3L1P2.X = pointL1P1.X + cosy;
                        point3L1P2.Y = pointL1P1.Y + sinx;
                        point3L3P1.X = pointL3P2.X + cosy;
                        point3L3P1.Y = pointL3P2.Y + sinx;
                        point3L2P2.X = pointL1P1.X - cosy;
                        point3L2P2.Y = pointL1P1.Y - sinx;
                        point3L4P1.X = pointL3P2.X - cosy;
                        point3L4P1.Y = pointL3P2.Y - sinx;
                    }
                    else
                    {
                        // assuming last stick has been on joint state,
                        // it's a new stick to render now
                        angle1 = angle2;
                        pointL1P1 = pointL2P1;
                        pointL3P2 = pointL4P2;
                        // The previous end value becomes the new start value, and the end value is
                        // read from the next point.
                        valueTempX = valueTempY;
                        valueTempY = value[i + 1];
                        point3L1P2 = point3L1P1;
                        point3L3P1 = point3L3P2;
                        point3L2P2 = point3L2P1;
                        point3L4P1 = point3L4P2;
                    }

                    // If end point of the line segment is not also sharing a joint
                    // with the next line drawing, draw a stick
                    if (!isJoint)
                    {
                        pointL2P1 = pointL3P2;
                        // The guard is isJoint, which is false only before the last stick, so i +
                        // 2 stays within the array.
                        pointL4P2 = polyLinePoints[i + 2];

                        float y2 = pointL4P2.Y;
                        float y1 = pointL2P1.Y;

                        // avoid miniscule difference though obviously different indexing
                        if (pointL2P1.X != pointL4P2.X || pointL2P1.Y != pointL4P2.Y)
                        {
                            float x2 = pointL4P2.X;
                            // calculate next stick incidence
                            angle2 = (float)Math.Atan2(y2 - pointL2P1.Y, x2 - pointL2P1.X);
                        }

                        float cosy = (float)(w * (float)Math.Sin(angle2));
                        float sinx = (float)(-w * (float)Math.Cos(angle2));

                        point3L1P1.X = pointL2P1.X + cosy;
                        point3L1P1.Y = pointL2P1.Y + sinx;
                        point3L3P2.X = pointL4P2.X + cosy;
                        point3L3P2.Y = pointL4P2.Y + sinx;
                        point3L2P1.X = pointL2P1.X - cosy;
                        point3L2P1.Y = pointL2P1.Y - sinx;
                        point3L4P2.X = pointL4P2.X - cosy;
                        point3L4P2.Y = pointL4P2.Y - sinx;
                    }

                    // /
                    vn[counter].X = point3L1P2.X;
                    // Start-side vertices carry valueTempX and end-side vertices valueTempY, so
                    // the value is interpolated along the stick.
                    vn[counter].Y = point3L1P2.Y;
                    vn[counter].Value = valueTempX;
                    counter++;
                    vn[counter].X = point3L4P1.X;
                    vn[counter].Y = point3L4P1.Y;
                    vn[counter].Value = valueTempY;
                    counter++;
                    vn[counter].X = point3L2P2.X;
                    vn[counter].Y = point3L2P2.Y;
                    vn[counter].Value = valueTempX;
                    counter++;

                    // \
                    vn[counter].X = point3L1P2.X;
                    vn[counter].Y = point3L1P2.Y;
                    vn[counter].Value = valueTempX;
                    counter++;
                    vn[counter].X = point3L3P1.X;
                    vn[counter].Y = point3L3P1.Y;
                    vn[counter].Value = valueTempY;
                    counter++;
                    vn[counter].X = point3L4P1.X;
                    vn[counter].Y = point3L4P1.Y;
                    vn[counter].Value = valueTempY;
                    counter++;
                }

            }

            // Returns the exactly sized array, with stickCount * 6 stick vertices and (stickCount
            // - 1) * 6 joint vertices.
            return vn;
        }
        #endregion

        #region LegendIcons

        /// <summary>
        /// Makes DrawData of a line-shaped legend icon.
        /// </summary>
        /// <param name="iconWidth">Width of an icon.</param>
        /// <param name="points">Positions at original 0-100-scale.</param>
        /// <param name="separateLines">Whether points are separate lines, thus line graph is scatter.</param>
        /// <param name="width"></param>
        /// <param name="linePattern"></param>
        /// <returns>Legend icon drawdata.</returns>
        public override ElvaRo.RenderingEngine.DrawData MakeLegendIconLineDrawData(int iconWidth, PointFloat[] points, bool separateLines, float width, LinePattern linePattern, LineAntialias aa, int lineColor, LineJointMitering lineJointMetering, bool allowEndJoint, bool forceBeginJoint)
        {
            // Fewer than two points cannot form a stick, so no draw data is made.
            if (points == null || points.Length < 2)
                return null;

            // Calculate line pattern scale
            LinePattern linePattern1 = LinePattern.SmallDot;

            // Patterns not matched below leave the scale at 0.
            int patternScale = 0;

            if (linePattern == LinePattern.Solid)
            {
                // Example: an icon 32 wide gives a scale of 64.
                patternScale = 2 * iconWidth;
            }
            else if (linePattern == LinePattern.Dash)
            {
                // proportional
                patternScale = 9;
            }
            else if(linePattern == LinePattern.Dot)
            {
                // Example: an icon 32 wide gives Math.Round(6.4) = 6, and an icon 3 wide gives
                // Math.Round(0.6) = 1.
                patternScale = (int)Math.Round((double)iconWidth / 5);
            }
            else if(linePattern == LinePattern.SmallDot)
            {
                patternScale = 1;
            }
            else if(linePattern == LinePattern.DashDot)
            {
                patternScale = 8;
            }
            // Make the graph itself
            DrawData drawData = null;
            // drawData starts as null and is passed by ref. The method returns whatever
            // MakeLineDrawData leaves in it, with LineDrawDataType.Undefined as the type.
            MakeLineDrawData(LineDrawDataType.Undefined, ref drawData, points, separateLines, width, linePattern1, patternScale, aa, lineColor, lineJointMetering, allowEndJoint, forceBeginJoint);
            return drawData;
        }
        #endregion
    }
}

/*
 * Turns polylines into vertex arrays for drawing, in solid and patterned forms, with either an int
 * color or a float value on each vertex. The solid path walks the points once and builds a quad of
 * two triangles per segment, offset by half the width on each side. Points that lie within 1 unit
 * of the last kept point are dropped, and corners worked out by looking ahead are reused. The
 * patterned path clips each segment to the back buffer with ReplacePointsOutsideDrawArea, then
 * CalculateLineTriangles cuts it into drawn and gap pieces. One PatternStatus, passed by ref,
 * carries the pattern phase from segment to segment.
 */
using SharpDX.Direct3D11;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;

namespace ElvaRo.RenderingEngine11
{
    partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
    {
        /// <summary>
        /// Creates triangle points from polyline for polyline rendering. Colors are set per polyline segment and set according to end points. 
        /// </summary>
        /// <param name="polyLinePoints"></param>
        /// <param name="width"></param>
        /// <param name="linePattern"></param>
        /// <param name="aa"></param>
        /// <returns></returns>
        Vector2ColorInt[] TriangulatePolyLineThin(PointFloat[] polyLinePoints, float width, LinePattern linePattern, int patternScale, LineAntialias aa, LineJointMitering lineJointMetering, int color)
        {

            // Fewer than two points give no segment, and null is returned rather than an empty
            // array, so callers must handle null.
            int pointCount = polyLinePoints.Length;
            if (pointCount < 2)
                return null;
            int segCount = pointCount - 1;
            int quadCount = segCount * 2;
            int triCount = quadCount * 3;
            // Room is made for six vertices per segment, the most one segment can emit. Widths of
            // 1 or less emit only two, so the array is cut down at the end. Example: 4 points give
            // 3 segments and 18 slots; at width 3 all 18 are used, at width 1 only 6.
            Vector2ColorInt[] vertexes = new Vector2ColorInt[triCount];

            // Each corner set holds a centre point p and the points l and r, offset halfWidth to
            // either side of it. The 1/2 sets belong to the segment being emitted. The PrevLine/3
            // sets belong to the next segment and are filled in by look-ahead.
            PointFloat p1 = default(PointFloat);
            PointFloat l1 = default(PointFloat);
            PointFloat r1 = default(PointFloat);
            
            PointFloat p2 = default(PointFloat);
            PointFloat l2 = default(PointFloat);
            PointFloat r2 = default(PointFloat);

            PointFloat pPrevLine = default(PointFloat);
            PointFloat lPrevLine = default(PointFloat);
            PointFloat rPrevLine = default(PointFloat);

            PointFloat p3 = default(PointFloat);
            PointFloat l3 = default(PointFloat);
            PointFloat r3 = default(PointFloat);

            // angle1 is the direction of the current segment and angle2 that of the next one.
            // angle1 keeps its old value across a zero-length segment, so a zero-length first
            // segment uses 0.
            float angle1 = 0;
            float angle2 = 0;

            float halfWidth = width / 2;
            bool lastSeg = false;
            float sin;
            float cos;
            int vertexIndex = 0;
            int col = color;

            // A point within 1 px on both axes of the last kept point is not kept: its section
            // starts again from the last kept point. This avoids near-zero directions.
            float tolerance = 1;
            // freshCorners starts true so the first segment computes its own corners. lastPoint is
            // the last point kept by the tolerance test, and every freshly computed segment starts
            // from it.
            bool freshCorners = true;
            PointFloat lastPoint = default(PointFloat);
            for (int i = 0; i < segCount; i++)
            {

                if (i == 0)
                {
                    lastPoint = polyLinePoints[0];
                }
                else
                {
                    // Inclusive box test. With lastPoint at (10,10), a point at (11,9.5) is
                    // dropped and the segment is drawn from (10,10) to the next point, while a
                    // point at (11.5,10) is kept.
                    if (polyLinePoints[i].X <= lastPoint.X + tolerance && polyLinePoints[i].X >= lastPoint.X - tolerance && polyLinePoints[i].Y <= lastPoint.Y + tolerance && polyLinePoints[i].Y >= lastPoint.Y - tolerance)
                    {
                        // The corners looked ahead by the previous segment started at the dropped
                        // point, so they are thrown away and recomputed from lastPoint.
                        freshCorners = true;
                    }
                    else
                    {
                        lastPoint = polyLinePoints[i];
                    }
                }

                // The last segment has no following segment to look ahead to.
                lastSeg = (i == segCount - 1);

                // The first segment, and any segment whose corners were not looked ahead, computes
                // its own corners. Later ones reuse the corners computed for them while the
                // previous segment looked ahead.
                if (freshCorners)
                {
                    freshCorners = false;
                    p1 = lastPoint;
                    p2 = polyLinePoints[i + 1];
                    // Two equal points give no direction. angle1 keeps its previous value so the
                    // offsets stay defined, and l1 equals l2 and r1 equals r2, giving a quad of
                    // zero length.
                    if (!(p1.X == p2.X && p1.Y == p2.Y))
                    {
                        angle1 = CalcAngleOfLineVectorFloat(p1.X, p1.Y, p2.X, p2.Y);
                    }
                    // The l corners are offset halfWidth along angle1 - cfPI_Per2, and the same
                    // offset is added to both ends. Each quad is therefore built from its own
                    // segment's direction only, and neighbouring quads are not joined.
                    cos = (float)(halfWidth * Math.Cos(angle1 - cfPI_Per2));
                    sin = (float)(halfWidth * Math.Sin(angle1 - cfPI_Per2));
                    l1.X = p1.X + cos;
                    l1.Y = p1.Y + sin;
                    l2.X = p2.X + cos;
                    l2.Y = p2.Y + sin;

                    // The r corners use the other side, angle1 + cfPI_Per2, again with the same
                    // offset at both ends.
                    cos = (float)(halfWidth * Math.Cos(angle1 + cfPI_Per2));
                    sin = (float)(halfWidth * Math.Sin(angle1 + cfPI_Per2));
                    r1.X = p1.X + cos;
                    r1.Y = p1.Y + sin;
                    r2.X = p2.X + cos;
                    r2.Y = p2.Y + sin;
                }
                else
                {
                    // Reuses the corners computed for this segment during the previous pass.
                    // pPrevLine was that pass's p2, which is polyLinePoints[i]; freshCorners being
                    // false means this point was kept.
                    angle1 = angle2;
                    p1 = pPrevLine;
                    p2 = p3;
                    l1 = lPrevLine;
                    l2 = l3;
                    r1 = rPrevLine;
                    r2 = r3;
                }

                if (!lastSeg)
                {
                    // Look-ahead: the corners of the segment from p2 to polyLinePoints[i + 2] are
                    // computed now, so the next pass can take them over without computing them
                    // again.
                    pPrevLine = p2;
                    p3 = polyLinePoints[i + 2];
                    // A zero-length next segment has no direction. Its corners are not looked
                    // ahead, and the next segment computes its own.
                    if (p3.X == pPrevLine.X && pPrevLine.Y == p3.Y)
                    {
                        freshCorners = true;
                    }
                    else
                    {
                        angle2 = CalcAngleOfLineVectorFloat(pPrevLine.X, pPrevLine.Y, p3.X, p3.Y);
                        cos = (float)(halfWidth * Math.Cos(angle2 - cfPI_Per2));
                        sin = (float)(halfWidth * Math.Sin(angle2 - cfPI_Per2));
                        lPrevLine.X = pPrevLine.X + cos;
                        lPrevLine.Y = pPrevLine.Y + sin;
                        l3.X = p3.X + cos;
                        l3.Y = p3.Y + sin;

                        cos = (float)(halfWidth * Math.Cos(angle2 + cfPI_Per2));
                        sin = (float)(halfWidth * Math.Sin(angle2 + cfPI_Per2));
                        rPrevLine.X = pPrevLine.X + cos;
                        rPrevLine.Y = pPrevLine.Y + sin;
                        r3.X = p3.X + cos;
                        r3.Y = p3.Y + sin;
                    }
                }
                // Widths of 1 or less emit only the two centre points of the segment, not a quad.
                if (width <= 1)
                {
                    vertexes[vertexIndex].X = p1.X;
                    vertexes[vertexIndex].Y = p1.Y;
                    vertexes[vertexIndex].Color = col;
                    vertexIndex++;

                    vertexes[vertexIndex].X = p2.X;
                    vertexes[vertexIndex].Y = p2.Y;
                    vertexes[vertexIndex].Color = col;
                    vertexIndex++;
                }
                else
                {
                    // The quad is emitted as the triangles (l1, r2, r1) and (l1, l2, r2), all six
                    // vertices in the single color.
                    vertexes[vertexIndex].X = l1.X;
                    vertexes[vertexIndex].Y = l1.Y;
                    vertexes[vertexIndex].Color = col;
                    vertexIndex++;
                    vertexes[vertexIndex].X = r2.X;
                    vertexes[vertexIndex].Y = r2.Y;
                    vertexes[vertexIndex].Color = col;
                    vertexIndex++;
                    vertexes[vertexIndex].X = r1.X;
                    vertexes[vertexIndex].Y = r1.Y;
                    vertexes[vertexIndex].Color = col;
                    vertexIndex++;

                    vertexes[vertexIndex].X = l1.X;
                    vertexes[vertexIndex].Y = l1.Y;
                    vertexes[vertexIndex].Color = col;
                    vertexIndex++;
                    vertexes[vertexIndex].X = l2.X;
                    vertexes[vertexIndex].Y = l2.Y;
                    vertexes[vertexIndex].Color = col;
                    vertexIndex++;
                    vertexes[vertexIndex].X = r2.X;
                    vertexes[vertexIndex].Y = r2.Y;
                    vertexes[vertexIndex].Color = col;
                    vertexIndex++;
                }
            }
            // Shrinks the array to the vertices actually written: segCount*2 for thin widths,
            // segCount*6 otherwise.
            Array.Resize(ref vertexes, vertexIndex);
            return vertexes;
        }

        /// <summary>
        /// Creates triangle points from polyline for polyline rendering. Colors are set per vertex. 
        /// </summary>
        /// <param name="polyLinePoints"></param>
        /// <param name="width"></param>
        /// <param name="linePattern"></param>
        /// <param name="aa"></param>
        /// <param name="value">One value per vertex</param>
        /// <returns></returns>
        Vector2Value[] TriangulatePolyLineThin(PointFloat[] polyLinePoints, float width, LinePattern linePattern, int patternScale, LineAntialias aa, LineJointMitering lineJointMetering, float[] value)
        {

            // Uses the same corner walk as the color overload, but every segment emits two
            // triangles whatever the width, and each vertex carries a value instead of a color.
            int pointCount = polyLinePoints.Length;
            if (pointCount < 2)
                return null;
            int segCount = pointCount - 1;
            int quadCount = segCount * 2;
            // quadCount / 2 * 3 equals segCount*3, and doubling it gives six vertices per segment.
            // Example: 5 points give 4 segments and 24 slots, all of which are filled.
            int triCount = quadCount / 2 * 3;
            Vector2Value[] vertexes = new Vector2Value[triCount * 2];

            PointFloat p1 = default(PointFloat);
            PointFloat l1 = default(PointFloat);
            PointFloat r1 = default(PointFloat);

            PointFloat p2 = default(PointFloat);
            PointFloat l2 = default(PointFloat);
            PointFloat r2 = default(PointFloat);

            PointFloat pPrevLine = default(PointFloat);
            PointFloat lPrevLine = default(PointFloat);
            PointFloat rPrevLine = default(PointFloat);

            PointFloat p3 = default(PointFloat);
            PointFloat l3 = default(PointFloat);
            PointFloat r3 = default(PointFloat);

            float angle1 = 0;
            float angle2 = 0;

            float halfWidth = width / 2;
            bool lastSeg = false;
            float sin;
            float cos;
            int vertexIndex = 0;

            // Points within the tolerance are dropped as in the color overload. The value indices
            // still follow the loop index i, not the index of the kept start point.
            float tolerance = 1;
            bool freshCorners = true;
            PointFloat lastPoint = default(PointFloat);
            for (int i = 0; i < segCount; i++)
            {

                if (i == 0)
                {
                    lastPoint = polyLinePoints[0];
                }
                else
                {
                    if (polyLinePoints[i].X <= lastPoint.X + tolerance && polyLinePoints[i].X >= lastPoint.X - tolerance && polyLinePoints[i].Y <= lastPoint.Y + tolerance && polyLinePoints[i].Y >= lastPoint.Y - tolerance)
                    {
                        freshCorners = true;
                    }
                    else
                    {
                        lastPoint = polyLinePoints[i];
                    }
                }

                lastSeg = (i == segCount - 1);
                // Computes corners afresh after a dropped point or a zero-length look-ahead;
                // otherwise it takes over the look-ahead corners.
                if (freshCorners)
                {
                    freshCorners = false;
                    p1 = lastPoint;
                    p2 = polyLinePoints[i + 1];
                    if (!(p1.X == p2.X && p1.Y == p2.Y))
                    {
                        angle1 = CalcAngleOfLineVectorFloat(p1.X, p1.Y, p2.X, p2.Y);
                    }
                    cos = (float)(halfWidth * Math.Cos(angle1 - cfPI_Per2));
                    sin = (float)(halfWidth * Math.Sin(angle1 - cfPI_Per2));
                    l1.X = p1.X + cos;
                    l1.Y = p1.Y + sin;
                    l2.X = p2.X + cos;
                    l2.Y = p2.Y + sin;

                    cos = (float)(halfWidth * Math.Cos(angle1 + cfPI_Per2));
                    sin = (float)(halfWidth * Math.Sin(angle1 + cfPI_Per2));
                    r1.X = p1.X + cos;
                    r1.Y = p1.Y + sin;
                    r2.X = p2.X + cos;
                    r2.Y = p2.Y + sin;
                }
                else
                {
                    angle1 = angle2;
                    p1 = pPrevLine;
                    p2 = p3;
                    l1 = lPrevLine;
                    l2 = l3;
                    r1 = rPrevLine;
                    r2 = r3;
                }

                // Looks ahead to the segment from p2 to polyLinePoints[i + 2], unless that segment
                // has zero length.
                if (!lastSeg)
                {
                    pPrevLine = p2;
                    p3 = polyLinePoints[i + 2];
                    if (p3.X == pPrevLine.X && pPrevLine.Y == p3.Y)
                    {
                        freshCorners = true;
                    }
                    else
                    {
                        angle2 = CalcAngleOfLineVectorFloat(pPrevLine.X, pPrevLine.Y, p3.X, p3.Y);
                        cos = (float)(halfWidth * Math.Cos(angle2 - cfPI_Per2));
                        sin = (float)(halfWidth * Math.Sin(angle2 - cfPI_Per2));
                        lPrevLine.X = pPrevLine.X + cos;
                        lPrevLine.Y = pPrevLine.Y + sin;
                        l3.X = p3.X + cos;
                        l3.Y = p3.Y + sin;

                        cos = (float)(halfWidth * Math.Cos(angle2 + cfPI_Per2));
                        sin = (float)(halfWidth * Math.Sin(angle2 + cfPI_Per2));
                        rPrevLine.X = pPrevLine.X + cos;
                        rPrevLine.Y = pPrevLine.Y + sin;
                        r3.X = p3.X + cos;
                        r3.Y = p3.Y + sin;
                    }
                }

                // The start corners l1 and r1 get value[i] and the end corners l2 and r2 get
                // value[i + 1]. value therefore needs at least one entry per point, and the two
                // ends of each quad can differ.
                vertexes[vertexIndex].Position.X = l1.X;
                vertexes[vertexIndex].Position.Y = l1.Y;
                vertexes[vertexIndex].Value = value[i];
                vertexIndex++;

                vertexes[vertexIndex].Position.X = r2.X;
                vertexes[vertexIndex].Position.Y = r2.Y;
                vertexes[vertexIndex].Value = value[i+1];
                vertexIndex++;
                
                vertexes[vertexIndex].Position.X = r1.X;
                vertexes[vertexIndex].Position.Y = r1.Y;
                vertexes[vertexIndex].Value = value[i];
                vertexIndex++;

                vertexes[vertexIndex].Position.X = l1.X;
                vertexes[vertexIndex].Position.Y = l1.Y;
                vertexes[vertexIndex].Value = value[i];
                vertexIndex++;
                
                vertexes[vertexIndex].Position.X = l2.X;
                vertexes[vertexIndex].Position.Y = l2.Y;
                vertexes[vertexIndex].Value = value[i+1];
                vertexIndex++;

                vertexes[vertexIndex].Position.X = r2.X;
                vertexes[vertexIndex].Position.Y = r2.Y;
                vertexes[vertexIndex].Value = value[i+1];
                vertexIndex++;
            }
            // vertexIndex here is always segCount*6, so the length does not change.
            Array.Resize(ref vertexes, vertexIndex);
            return vertexes;
        }

        /// <summary>
        /// Creates triangle points from polyline for patterned polyline rendering. Colors are set per segment. 
        /// </summary>
        /// <param name="points"></param>
        /// <param name="separateLines"></param>
        /// <param name="width"></param>
        /// <param name="linePattern"></param>
        /// <param name="aa"></param>
        /// <param name="color"></param>
        /// <param name="colors">Optional colors per point</param>
        /// <returns></returns>
        Vector2ColorInt[] TriangulatePolyLinePatterned(PointFloat[] points, bool separateLines, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int color, int[] colors = null)
        {
            int pointCount = points.Length;
            // The capacity is only a size hint taken from the point count and the scale; the list
            // grows as needed.
            List<Vector2ColorInt> plistVectors = new List<Vector2ColorInt>(pointCount * patternScale * 50);
            // The first CalculateLineTriangles call creates the state. Every later segment shares
            // it, so the pattern phase runs on from one segment into the next, in separate-line
            // mode as well.
            PatternStatus State = null;
            if (separateLines)
            {

                // Separate mode reads the points as pairs (0,1), (2,3) and so on, and a trailing
                // odd point is ignored. Example: 5 points give 2 lines.
                for (int i = 0; i < pointCount / 2; i++)
                {
                    PointFloat p1 = points[i * 2];
                    PointFloat p2 = points[i * 2 + 1];

                    // Each segment is first clipped to the back buffer; true means nothing of it
                    // is drawn.
                    if (ReplacePointsOutsideDrawArea(ref p1, ref p2))
                    {
                        continue;
                    }
                    // Per-point colors take the color of each pair's first point.
                    if (colors != null) color = colors[i * 2];
                    PointFloat replacePoint;
                    PointFloat lastL;
                    PointFloat lastR;
                    // Separate lines get no joint fill, so all four corner outputs are discarded;
                    // replacePoint receives two of them.
                    Vector2ColorInt[] pointsquad = CalculateLineTriangles(p1, p2, width, linePattern, patternScale, color, ref State, out replacePoint, out replacePoint, out lastL, out lastR);
                    // A pattern without a slot table returns an empty array, which adds nothing.
                    if (pointsquad.Length == 0)
                    { }
                    else
                        plistVectors.AddRange(pointsquad);
                }
            }
            else
            {
                // Hold the end corners of the previous segment's last drawn piece, used for the
                // joint fill; both start at the default point.
                PointFloat prevL1 = default(PointFloat);
                PointFloat prevR1 = default(PointFloat);
                for (int i = 0; i < pointCount - 1; i++)
                {
                    PointFloat p1 = points[i];
                    PointFloat p2 = points[i + 1];
                    if (ReplacePointsOutsideDrawArea(ref p1, ref p2))
                    {
                        continue;
                    }
                    // In continuous mode a segment takes the color of its start point.
                    if (colors != null) color = colors[i];
                    PointFloat left;
                    PointFloat right;
                    PointFloat listL;
                    PointFloat listR;
                    // State is still null before the first segment, so the first segment never
                    // gets a joint fill.
                    bool cornerDrawn = State != null && State.bSlotDrawn;
                    // listL and listR receive this segment's start corners, and left and right the
                    // end corners of its last drawn piece.
                    Vector2ColorInt[] pointsquad = CalculateLineTriangles(p1, p2, width, linePattern, patternScale, color, ref State, out listL, out listR, out left, out right);
                    if (pointsquad.Length == 0)
                    { }
                    else
                        plistVectors.AddRange(pointsquad);
                    // When the pattern is drawing at a joint, the gap between this segment's start
                    // edge and the previous segment's end edge is filled. The fill uses two
                    // triangles fanned from the point where those two edges cross. The state is
                    // read before the call, at the joint where this segment starts.
                    if (cornerDrawn)
                    {
                        PointFloat intersect;
                        // Crosses the line through this segment's start corners with the line
                        // through the previous segment's end corners. When LineIntersection
                        // returns false, no fill is added.
                        bool hres = LineIntersection(listL, listR, prevL1, prevR1, out intersect);
                        if (hres)
                        {
                            // A single three-vertex array is filled and added twice. First
                            // (intersect, prevL1, listL) closes the l side, then (intersect,
                            // prevR1, listR) closes the r side.
                            Vector2ColorInt[] triangle = new Vector2ColorInt[3];
                            triangle[0].X = intersect.X;
                            triangle[0].Y = intersect.Y;
                            bool prefer = true;
                            //in case of large line width, fix colors between segments
                            if (prefer == true)
                            {
                                triangle[0].Color = color;
                                triangle[1].Color = color;
                                triangle[2].Color = color;
                            }
                            else
                            {
                                triangle[0].Color = -1;
                                triangle[1].Color = -1;
                                triangle[2].Color = -1;
                            }

                            triangle[1].X = prevL1.X;
                            triangle[1].Y = prevL1.Y;
                            triangle[2].X = listL.X;
                            triangle[2].Y = listL.Y;
                            plistVectors.AddRange(triangle);

                            triangle[1].X = prevR1.X;
                            triangle[1].Y = prevR1.Y;
                            triangle[2].X = listR.X;
                            triangle[2].Y = listR.Y;
                            plistVectors.AddRange(triangle);
                        }
                    }

                    // Keep this segment's end corners for the next joint. With width 1 or less,
                    // CalculateLineTriangles leaves them at the default point.
                    prevL1 = left;
                    prevR1 = right;
                }
            }
            return plistVectors.ToArray();
        }

        /// <summary>
        /// Clips the segment in place to the rectangle from (0,0) to (m_iBackBufferW,
        /// m_iBackBufferH). Edges are tried in the fixed order top, right, bottom, left, and the
        /// first crossing LineIntersection reports is used. It returns true, meaning skip the
        /// segment, when both ends are outside and no crossing is found, or when a required
        /// crossing search finds nothing.
        /// </summary>
        bool ReplacePointsOutsideDrawArea(ref PointFloat p1, ref PointFloat p2)
        {
            // The inside tests include the edges, so a point exactly on the border counts as
            // inside.
            bool g1 = p1.X >= 0 && p1.X <= m_iBackBufferW && p1.Y >= 0 && p1.Y <= m_iBackBufferH;
            bool g2 = p2.X >= 0 && p2.X <= m_iBackBufferW && p2.Y >= 0 && p2.Y <= m_iBackBufferH;
            bool replace = false;
            if (g1 && g2)
            {
                replace = false;
            }
            else if (g1 || g2)//one of the points is outside screen
            {
                // Corners of the draw area; each edge is passed to LineIntersection as a pair of
                // them.
                PointFloat tl = new PointFloat(0, 0);
                PointFloat bl = new PointFloat(0, m_iBackBufferH);
                PointFloat tr = new PointFloat(m_iBackBufferW, 0);
                PointFloat br = new PointFloat(m_iBackBufferW, m_iBackBufferH);

                bool res;
                PointFloat intersect;
                // The empty branches just end the search at the first edge that reports a
                // crossing.
                res = LineIntersection(p1, p2, tl, tr, out intersect);
                if (res)
                {
                }
                else
                {
                    res = LineIntersection(p1, p2, tr, br, out intersect);
                    if (res)
                    {
                    }
                    else
                    {
                        res = LineIntersection(p1, p2, bl, br, out intersect);
                        if (res)
                        {
                        }
                        else
                        {
                            res = LineIntersection(p1, p2, bl, tl, out intersect);
                            if (!res)
                            {
                                // No edge crossing was found for a segment with one end inside, so
                                // it is logged and skipped.
                                System.Diagnostics.Debug.WriteLine(DateTime.Now.ToString() + " ReplacePointsOutsideDrawArea failed");
                                return true;
                            }
                        }
                    }
                }
                // Only the outside end is moved, and the segment keeps its direction. Example with
                // an 800x600 buffer: with p1 at (400,300) and p2 at (1000,300), if the right edge
                // reports (800,300), p2 becomes (800,300) and false is returned.
                if (g1)//g2 is outside
                    p2 = intersect;
                else
                    p1 = intersect;
                replace = false;
            }
            else
            {
                //both points are outside the screen, find intersection segments
                PointFloat tl = new PointFloat(0, 0);
                PointFloat bl = new PointFloat(0, m_iBackBufferH);
                PointFloat tr = new PointFloat(m_iBackBufferW, 0);
                PointFloat br = new PointFloat(m_iBackBufferW, m_iBackBufferH);

                bool res;
                PointFloat intersect;
                // Both ends are outside, so two crossings are needed. A top-edge hit is tried
                // first, and its Y is set to exactly 0.
                res = LineIntersection(p1, p2, tl, tr, out intersect);
                if (res)
                {
                    intersect.Y = 0;
                    // If p1 is above p2, p1 is the end beyond the top and is replaced. Otherwise
                    // the old p1 moves to p2, the top crossing becomes p1, and the old p2 is
                    // dropped. The returned segment can therefore run opposite to the input.
                    if (p1.Y < p2.Y)
                    {
                        p1 = intersect;
                    }
                    else
                    {
                        p2 = p1;
                        p1 = intersect;
                    }

                    // The second crossing is searched on the shortened segment, on the right,
                    // bottom and left edges in turn, and it replaces p2.
                    res = LineIntersection(p1, p2, tr, br, out intersect);
                    if (res)
                    {
                        p2 = intersect;
                    }
                    else
                    {
                        res = LineIntersection(p1, p2, bl, br, out intersect);
                        if (res)
                        {
                            p2 = intersect;
                        }
                        else
                        {
                            res = LineIntersection(p1, p2, bl, tl, out intersect);
                            if (res)
                            {
                                p2 = intersect;
                            }
                            else
                            {
                                System.Diagnostics.Debug.WriteLine(DateTime.Now.ToString() + " ReplacePointsOutsideDrawArea failed");
                                return true;
                            }
                        }
                    }
                    replace = false;
                }
                else
                {

                    // No top crossing, so the right edge is tried next. Its crossing gets X set to
                    // exactly m_iBackBufferW and replaces the end with the larger X; if that is
                    // p2, the ends are swapped the same way as for the top edge.
                    res = LineIntersection(p1, p2, tr, br, out intersect);
                    if (res)
                    {
                        intersect.X = m_iBackBufferW;
                        if (p1.X > p2.X)
                        {
                            p1 = intersect;
                        }
                        else
                        {
                            p2 = p1;
                            p1 = intersect;
                        }
                        // The top edge is already ruled out, so the second crossing is looked for
                        // on the bottom edge and then the left edge.
                        res = LineIntersection(p1, p2, bl, br, out intersect);
                        if (res)
                        {
                            p2 = intersect;
                        }
                        else
                        {
                            res = LineIntersection(p1, p2, bl, tl, out intersect);
                            if (res)
                            {
                                p2 = intersect;
                            }
                            else
                            {
                                System.Diagnostics.Debug.WriteLine(DateTime.Now.ToString() + " ReplacePointsOutsideDrawArea failed");
                                return true;
                            }
                        }
                        replace = false;
                    }
                    else
                    {
                        // Neither the top nor the right edge was crossed, so the segment can only
                        // meet the bottom and left edges. If it does not meet the bottom either,
                        // it is taken as lying wholly outside, and true is returned.
                        res = LineIntersection(p1, p2, bl, br, out intersect);
                        if (res)
                        {
                            // The bottom crossing gets Y set to exactly m_iBackBufferH and
                            // replaces the lower end. The left crossing then replaces the other
                            // end, chosen by the same Y comparison on the updated points.
                            intersect.Y = m_iBackBufferH;
                            if (p2.Y > p1.Y)
                                p2 = intersect;
                            else
                                p1 = intersect;
                            res = LineIntersection(p1, p2, bl, tl, out intersect);
                            if (res)
                            {
                                if (p2.Y > p1.Y)
                                    p1 = intersect;
                                else
                                    p2 = intersect;
                            }
                            else
                            {
                                System.Diagnostics.Debug.WriteLine(DateTime.Now.ToString() + " ReplacePointsOutsideDrawArea failed");
                                return true;
                            }
                            replace = false;
                        }
                        else
                            replace = true;
                    }

                }
            }
            return replace;
        }

        /// <summary>
        /// Value counterpart of the patterned color overload. It uses the same pairing, clipping
        /// and shared PatternStatus, but has no per-point colors, no corner outputs and no joint
        /// fill. values needs one entry per point.
        /// </summary>
        Vector2Value[] TriangulatePolyLinePatterned(PointFloat[] points, bool separateLines, float width, LinePattern linePattern, int patternScale, LineAntialias aa, float[] values)
        {
            int pointCount = points.Length;
            List<Vector2Value> plistVectors = new List<Vector2Value>(pointCount * patternScale * 50);
            PatternStatus State = null;
            if (separateLines)
            {

                for (int i = 0; i < pointCount / 2; i++)
                {
                    PointFloat p1 = points[i * 2];
                    PointFloat p2 = points[i * 2 + 1];

                    bool replace = ReplacePointsOutsideDrawArea(ref p1, ref p2);
                    if (replace)
                        continue;

                    // A separate line takes the values of its two points, 2i and 2i+1.
                    Vector2Value[] pointsquad = CalculateLineTriangles(p1, p2, width, linePattern, patternScale, values[i * 2], values[i * 2 + 1], ref State);
                    plistVectors.AddRange(pointsquad);
                }
            }
            else
            {
                for (int i = 0; i < pointCount - 1; i++)
                {
                    PointFloat p1 = points[i];
                    PointFloat p2 = points[i + 1];

                    bool replace = ReplacePointsOutsideDrawArea(ref p1, ref p2);
                    if (replace)
                        continue;
                    // In continuous mode, segment i runs from values[i] to values[i + 1].
                    Vector2Value[] pointsquad = CalculateLineTriangles(p1, p2, width, linePattern, patternScale, values[i], values[i + 1], ref State);
                    plistVectors.AddRange(pointsquad);
                }
            }
            return plistVectors.ToArray();
        }

        /// <summary>
        /// Calculates patterned line segments. This function will operate with one line segment at the time. If line pattern with start on a given slot index, this can be achieved by changing the state.iPatternSlotIndex
        /// and setting state.bSlotDrawn boolean true or false. By default the segment will start as new pattern. State length will change on the scale factor 
        /// </summary>
        /// <param name="p1">Start point</param>
        /// <param name="p2">End point</param>
        /// <param name="width">Width of the line</param>
        /// <param name="linePattern">Line pattern type</param>
        /// <param name="patternScale">Length of the pattern segments</param>
        /// <param name="color"></param>
        /// <param name="state">State can be used in continuous line drawing to carry previous segment state over</param>
        /// <returns></returns>
        Vector2ColorInt[] CalculateLineTriangles(PointFloat p1, PointFloat p2, float width, LinePattern linePattern, int patternScale, int color, ref PatternStatus state, out PointFloat firstL1, out PointFloat firstR1, out PointFloat lastL1, out PointFloat lastR1)
        {
            // A null state is replaced with a new PatternStatus and written back through ref, so
            // the caller's later segments go on from it.
            if (state == null)
            {
                state = new PatternStatus();
            }
            // With a pattern that has no slot table, all four corners stay at the default point
            // and the result is empty.
            firstL1 = default(PointFloat);
            firstR1 = default(PointFloat);
            lastL1 = default(PointFloat);
            lastR1 = default(PointFloat);
            List<Vector2ColorInt> plist = new List<Vector2ColorInt>();
            int[] line = null;
            // Slot lengths are in the units of the points, multiplied by patternScale. With
            // patternScale 2, Dash gives {32, 32} and DashDot gives {24, 20, 4, 20}. bSlotDrawn
            // flips at every slot change, so drawn slots and gap slots alternate.
            switch (linePattern)
            {
                case LinePattern.Dash:
                    line = new int[] { patternScale * 16, patternScale * 16 };
                    break;
                case LinePattern.DashDot:
                case LinePattern.DashDotDense:
                    line = new int[] { patternScale * 12, patternScale * 10, patternScale * 2, patternScale * 10 };
                    break;
                case LinePattern.Dot:
                case LinePattern.DotDense:
                    line = new int[] { patternScale * 4, patternScale * 4 };
                    break;
                case LinePattern.SmallDot:
                    line = new int[] { patternScale, patternScale };
                    break;
            }

            if (line != null)
            {

                float halfWidth = width / 2;
                // The angle and direction are computed once, so every piece of the segment shares
                // the same l1diff and r1diff offsets.
                float angle = CalcAngleOfLineVectorFloat(p1.X, p1.Y, p2.X, p2.Y);
                Vector2 diffVector = new Vector2(p2.X - p1.X, p2.Y - p1.Y);
                float length = diffVector.Length();
                diffVector.Normalize();
                float cos;
                float sin;
                cos = (float)(halfWidth * Math.Cos(angle - cfPI_Per2));
                sin = (float)(halfWidth * Math.Sin(angle - cfPI_Per2));
                PointFloat l1diff = new PointFloat(cos, sin);
                cos = (float)(halfWidth * Math.Cos(angle + cfPI_Per2));
                sin = (float)(halfWidth * Math.Sin(angle + cfPI_Per2));
                PointFloat r1diff = new PointFloat(cos, sin);

                PointFloat l1;
                PointFloat l2;
                PointFloat r1;
                PointFloat r2;

                // Start corners of the segment, used by the caller to fill the joint.
                firstL1 = new PointFloat(p1.X + l1diff.X, p1.Y + l1diff.Y);
                firstR1 = new PointFloat(p1.X + r1diff.X, p1.Y + r1diff.Y);

                float drawnLength = 0f;
                bool doStateChange = true;
                // Each pass uses up what is left of the current slot. Example: Dash with scale 1,
                // a segment of length 40, state at slot 0, drawn, nothing processed. Pass 1 draws
                // 0–16 and moves to gap slot 1. Pass 2 skips 16–32 and returns to slot 0. Pass 3
                // reaches 48 ≥ 40, draws 32–40 and stores 16 − (48 − 40) = 8 as processed.
                while (drawnLength < length)
                {
                    float patternLength = line[state.iPatternSlotIndex];
                    // fProcessedPatternLength is the part of this slot already used by the
                    // previous segment. It counts only for the first slot of a segment and is
                    // cleared at once.
                    float availablePatternLength = patternLength - state.fProcessedPatternLength;
                    state.fProcessedPatternLength = 0;
                    drawnLength = drawnLength + availablePatternLength;


                    PointFloat p1t = p1;
                    PointFloat p2t;
                    if (drawnLength < length)
                    {
                        // The piece ends where the slot ends, measured from the current piece
                        // start p1.
                        p2t = new PointFloat(p1.X + availablePatternLength * diffVector.X, p1.Y + availablePatternLength * diffVector.Y);
                    }
                    else
                    {
                        // The slot runs past the segment end, so the piece stops at p2, the slot
                        // is not advanced, and the used part of the slot is stored for the next
                        // segment. If the slot ends exactly at p2, the whole slot length is
                        // stored. The next segment then starts with a zero-length piece that
                        // advances the slot.
                        p2t = new PointFloat(p2.X, p2.Y);
                        doStateChange = false;
                        state.fProcessedPatternLength = patternLength - (drawnLength - length);
                    }
                    if (state.bSlotDrawn)
                    {
                        // r2 and l2 are the end corners on the l1diff and r1diff sides. The
                        // triangles (l1, r2, r1) and (r2, l2, r1) cover the piece.
                        l1 = new PointFloat(p1t.X + l1diff.X, p1t.Y + l1diff.Y);
                        r2 = new PointFloat(p2t.X + l1diff.X, p2t.Y + l1diff.Y);

                        r1 = new PointFloat(p1t.X + r1diff.X, p1t.Y + r1diff.Y);
                        l2 = new PointFloat(p2t.X + r1diff.X, p2t.Y + r1diff.Y);
                        // After the loop, firstL1/firstR1 hold the start corners of the segment.
                        // The caller uses them with the previous segment's end corners to
                        // fill the joint.
                        if (drawnLength == availablePatternLength)
                        {
                            firstL1 = l1;
                            firstR1 = r1;
                        }
                        // Widths of 1 or less add the piece as its two centre points, and lastL1
                        // and lastR1 are left unchanged.
                        if (width <= 1f)
                        {
                            plist.Add(new Vector2ColorInt(p1t.X, p1t.Y, color));
                            plist.Add(new Vector2ColorInt(p2t.X, p2t.Y, color));
                        }
                        else
                        {
                            plist.Add(new Vector2ColorInt(l1.X, l1.Y, color));
                            plist.Add(new Vector2ColorInt(r2.X, r2.Y, color));
                            plist.Add(new Vector2ColorInt(r1.X, r1.Y, color));

                            plist.Add(new Vector2ColorInt(r2.X, r2.Y, color));
                            plist.Add(new Vector2ColorInt(l2.X, l2.Y, color));
                            plist.Add(new Vector2ColorInt(r1.X, r1.Y, color));
                            // End corners of the last drawn piece, returned for the next segment's
                            // joint fill.
                            lastL1 = r2;
                            lastR1 = l2;
                        }
                    }
                    else
                    {
                        r2 = new PointFloat(p2t.X + l1diff.X, p2t.Y + l1diff.Y);
                        r1 = new PointFloat(p1t.X + r1diff.X, p1t.Y + r1diff.Y);
                        l2 = new PointFloat(p2t.X + r1diff.X, p2t.Y + r1diff.Y);
                    }

                    //Prepare for next round/ segment
                    p1 = p2t;
                    //check if pattern slot ends and possibly needs to continue to next slot
                    if (doStateChange)
                    {
                        // Moves to the next slot, wrapping to 0 after the last one, and flips
                        // between drawn and gap. With DashDot, the slots run 0, 1, 2, 3, 0 and so
                        // on.
                        state.bSlotDrawn = !state.bSlotDrawn;
                        state.iPatternSlotIndex++;
                        if (line.Length <= state.iPatternSlotIndex) state.iPatternSlotIndex = 0;
                    }
                }
            }
            return plist.ToArray();
        }

        /// <summary>
        /// Value counterpart of the color CalculateLineTriangles. It uses the same slot walk and
        /// state carry-over, but has no corner outputs and no thin-width branch, so every drawn
        /// piece is two triangles.
        /// </summary>
        Vector2Value[] CalculateLineTriangles(PointFloat p1, PointFloat p2, float width, LinePattern linePattern, int patternScale, float value1, float value2, ref PatternStatus State)
        {
            if (State == null)
            {
                State = new PatternStatus();
            }
            List<Vector2Value> plist = new List<Vector2Value>();
            int[] line = null;
            // Only Dash, DashDot, Dot and SmallDot have slot tables here. Any other pattern, the
            // Dense ones included, gives an empty result.
            if (linePattern == LinePattern.Dash)
                line = new int[] { patternScale * 16, patternScale * 16 };
            else if (linePattern == LinePattern.DashDot)
                line = new int[] { patternScale * 12, patternScale * 10, patternScale * 2, patternScale * 10 };
            else if (linePattern == LinePattern.Dot)
                line = new int[] { patternScale * 4, patternScale * 4 };
            else if (linePattern == LinePattern.SmallDot)
                line = new int[] { patternScale, patternScale };

            if (line != null)
            {

                float halfWidth = width / 2;
                float angle = CalcAngleOfLineVectorFloat(p1.X, p1.Y, p2.X, p2.Y);
                Vector2 diffVector = new Vector2(p2.X - p1.X, p2.Y - p1.Y);
                float length = diffVector.Length();
                diffVector.Normalize();
                float cos;
                float sin;
                cos = (float)(halfWidth * Math.Cos(angle - cfPI_Per2));
                sin = (float)(halfWidth * Math.Sin(angle - cfPI_Per2));
                PointFloat l1diff = new PointFloat(cos, sin);
                cos = (float)(halfWidth * Math.Cos(angle + cfPI_Per2));
                sin = (float)(halfWidth * Math.Sin(angle + cfPI_Per2));
                PointFloat r1diff = new PointFloat(cos, sin);

                PointFloat l1;
                PointFloat l2;
                PointFloat r1;
                PointFloat r2;

                float drawnLength = 0f;
                bool doStateChange = true;
                while (drawnLength < length)
                {
                    float patternLength = line[State.iPatternSlotIndex];
                    // The rest of the slot left over by the previous segment is used first; the
                    // stored amount is then cleared.
                    float availablePatternLength = patternLength - State.fProcessedPatternLength;
                    State.fProcessedPatternLength = 0;
                    drawnLength = drawnLength + availablePatternLength;


                    PointFloat p1t = p1;
                    PointFloat p2t;
                    if (drawnLength < length)
                    {
                        p2t = new PointFloat(p1.X + availablePatternLength * diffVector.X, p1.Y + availablePatternLength * diffVector.Y);
                    }
                    else
                    {
                        p2t = new PointFloat(p2.X, p2.Y);
                        if (State.fProcessedPatternLength == patternLength)
                        {
                            doStateChange = true;
                            State.fProcessedPatternLength = 0;
                        }
                        else
                        {
                            doStateChange = false;
                            // The slot is cut at p2 and not advanced, and the used part is stored
                            // so the next segment finishes it.
                            State.fProcessedPatternLength = patternLength - (drawnLength - length);
                        }
                    }

                    //Calculate the drawn segment
                    if (State.bSlotDrawn)
                    {
                        // l1 and l2 are the start and end corners on the l1diff side, and r1 and
                        // r2 those on the r1diff side. The first triangle carries value1 at all
                        // three vertices and the second carries value2, whatever the piece's
                        // position along the segment.
                        l1 = new PointFloat(p1t.X + l1diff.X, p1t.Y + l1diff.Y);
                        l2 = new PointFloat(p2t.X + l1diff.X, p2t.Y + l1diff.Y);

                        r1 = new PointFloat(p1t.X + r1diff.X, p1t.Y + r1diff.Y);
                        r2 = new PointFloat(p2t.X + r1diff.X, p2t.Y + r1diff.Y);
                        plist.Add(new Vector2Value(l1.X, l1.Y, value1));
                        plist.Add(new Vector2Value(l2.X, l2.Y, value1));
                        plist.Add(new Vector2Value(r1.X, r1.Y, value1));

                        plist.Add(new Vector2Value(l2.X, l2.Y, value2));
                        plist.Add(new Vector2Value(r2.X, r2.Y, value2));
                        plist.Add(new Vector2Value(r1.X, r1.Y, value2));
                    }

                    //Prepare for next round/ segment
                    p1 = p2t;
                    //check if pattern slot ends and possibly needs to continue to next slot
                    if (doStateChange)
                    {
                        // Flips between drawn and gap and advances the slot, wrapping to 0 after
                        // the last one.
                        State.bSlotDrawn = !State.bSlotDrawn;
                        State.iPatternSlotIndex++;
                        if (line.Length <= State.iPatternSlotIndex) State.iPatternSlotIndex = 0;
                    }
                }
            }
            return plist.ToArray();
        }


    }
}

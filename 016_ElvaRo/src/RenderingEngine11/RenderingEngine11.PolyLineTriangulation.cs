/*
 * Turns polylines into vertex arrays for Direct3D 11 drawing, either as plain per-section quads or
 * as dash patterns clipped to the back buffer. The two TriangulatePolyLineThin overloads walk the
 * points once. They carry each section's corner points forward so the next section reuses them,
 * and emit two triangles per section, or two vertices when a color line is at most 1 wide. The
 * TriangulatePolyLinePatterned overloads first clip every segment with
 * ReplacePointsOutsideDrawArea. They then pass it to CalculateLineTriangles with one PatternStatus
 * shared by all segments, so a dash cut off at one segment's end resumes on the next. The color
 * overloads carry an int color per vertex and the value overloads a float taken from the caller's
 * per-point array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Direct3D11;
using SharpDX.Mathematics.Interop;
using SharpDX.DXGI;
using SharpDX.Direct3D;
using Buffer = SharpDX.Direct3D11.Buffer;

namespace ElvaRo.RenderingEngine11
{
    /////////////////////////////////////////////////////////////////////////
    //
    // Direct3D 11 implementation
    //
    /////////////////////////////////////////////////////////////////////////
    internal partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
    {
        
        /////////////////////////////////////////////////////////////////////////
        //
        // Private functions
        //
        /////////////////////////////////////////////////////////////////////////

        /////////////////////////////////////////////////////////////////////////
        // this is a copy of TriangulatePolyLineThick w/o interpolation and edgefading
        private Vector2ColorInt[] TriangulatePolyLineThin(PointFloat[] polyLinePoints,
                                                        float width,
                                                        LinePattern linePattern,
                                                        int patternScale,
                                                        LineAntialias aa,
                                                        LineJointMitering lineJointMetering,
                                                        int color)
        {
            int iPoints = polyLinePoints.Length;
            // Each pair of neighbouring points is one section; fewer than two points return null
            // rather than an empty array.
            if (iPoints < 2) return null;
            int iSections = iPoints - 1;

            // Sized for six vertices per section, the thick case; thin lines fill only two per
            // section.
            Vector2ColorInt[] pts = new Vector2ColorInt[iSections * 2 * 3]; // counter-clockwise

            // var
            PointFloat p1 = new PointFloat(), p2 = new PointFloat(), p1L = new PointFloat(), p1R = new PointFloat(), p2L = new PointFloat(), p2R = new PointFloat(),
                p1Post = new PointFloat(), p2Post = new PointFloat(), p1L_Post = new PointFloat(), p1R_Post = new PointFloat(), p2L_Post = new PointFloat(), p2R_Post = new PointFloat();
            // fAngle starts at 0, so a first section whose two points coincide builds its corners
            // with angle 0.
            float fAngle = 0, fAnglePost = 0;
            // Corners sit half the width from the centre line on each side; width 6 puts them 3
            // units out.
            float fWidthHalf = width / 2;
            float fWidthX, fWidthY;
            int ptsIndex = 0;
            int fadeColor = color;

            // Half-size of the overlap box: point i overlaps when both X and Y are within 1 of the
            // last kept point, e.g. (10.6, 9.3) against a kept (10, 10).
            float overlapDist = 1f;
            // Last point not dropped by the overlap test; a restarted section starts here instead
            // of at point i.
            PointFloat skipLastPoint = new PointFloat();
            // Set by the overlap test and cleared as soon as the triggered section has recomputed
            // its corners.
            bool restartSection = false;
            for(int i = 0; i < iSections; i++)
            {
                if (i == 0)
                {
                    // The first point is always kept, so the overlap test starts from it.
                    skipLastPoint = polyLinePoints[0];
                }
                else
                {
                    // drop points overlapping last point: the section then starts at the last kept
                    // point and its corners are computed afresh.
                    if( polyLinePoints[i].X >= skipLastPoint.X-overlapDist && polyLinePoints[i].X <= skipLastPoint.X+overlapDist && polyLinePoints[i].Y >= skipLastPoint.Y - overlapDist && polyLinePoints[i].Y <= skipLastPoint.Y + overlapDist)
                    {
                        restartSection = true;
                    }
                    else
                    {
                        skipLastPoint = polyLinePoints[i];
                    }
                }

                // The last section has no following point, so it skips the look-ahead that reads
                // polyLinePoints[i + 2].
                bool bLast = (i == iSections - 1);

                // Corners are computed from scratch only for the first section or after a dropped
                // point; every other section takes the look-ahead made on the previous pass.
                if (i == 0 || restartSection)
                {
                    p1 = skipLastPoint;
                    p2 = polyLinePoints[i + 1];
                    restartSection = false;
                    // A zero-length section keeps the previous angle (0 at the start) instead of
                    // asking for the angle of a null vector.
                    if (p1.X != p2.X || p1.Y != p2.Y)
                    {
                        fAngle = CalcAngleOfLineVectorFloat(p1.X, p1.Y, p2.X, p2.Y);
                    }
                    // p1L and p2R share the offset at fAngle minus cfPI_Per2, so they lie on one
                    // side of the section; p1R and p2L share the offset at fAngle plus cfPI_Per2
                    // and lie on the other.
                    fWidthX = fWidthHalf * (float)Math.Cos(fAngle - cfPI_Per2);
                    fWidthY = fWidthHalf * (float)Math.Sin(fAngle - cfPI_Per2);
                    p1L.X = p1.X + fWidthX;
                    p1L.Y = p1.Y + fWidthY;
                    p2R.X = p2.X + fWidthX;
                    p2R.Y = p2.Y + fWidthY;
                    fWidthX = fWidthHalf * (float)Math.Cos(fAngle + cfPI_Per2);
                    fWidthY = fWidthHalf * (float)Math.Sin(fAngle + cfPI_Per2);
                    p1R.X = p1.X + fWidthX;
                    p1R.Y = p1.Y + fWidthY;
                    p2L.X = p2.X + fWidthX;
                    p2L.Y = p2.Y + fWidthY;
                }
                else
                {
                    // Reuses the corners computed one pass earlier for the section starting at
                    // this point, so each section's corners are computed once.
                    fAngle = fAnglePost;
                    p1 = p1Post;
                    p2 = p2Post;
                    p1L = p1L_Post;
                    p1R = p1R_Post;
                    p2L = p2L_Post;
                    p2R = p2R_Post;
                }

                // calc for next edge
                if (!bLast)
                {
                    // The next section starts where this one ends.
                    p1Post = p2;
                    p2Post = polyLinePoints[i + 2];
                    // When the next point equals the current end, the next section keeps the
                    // current angle.
                    if (p2Post.X == p1Post.X && p1Post.Y == p2Post.Y)
                    {
                        fAnglePost = fAngle;
                    }
                    else
                    {
                        fAnglePost = CalcAngleOfLineVectorFloat(p1Post.X, p1Post.Y, p2Post.X, p2Post.Y);
                    }
                    fWidthX = fWidthHalf * (float)Math.Cos(fAnglePost - cfPI_Per2);
                    fWidthY = fWidthHalf * (float)Math.Sin(fAnglePost - cfPI_Per2);
                    p1L_Post.X = p1Post.X + fWidthX;
                    p1L_Post.Y = p1Post.Y + fWidthY;
                    p2R_Post.X = p2Post.X + fWidthX;
                    p2R_Post.Y = p2Post.Y + fWidthY;
                    fWidthX = fWidthHalf * (float)Math.Cos(fAnglePost + cfPI_Per2);
                    fWidthY = fWidthHalf * (float)Math.Sin(fAnglePost + cfPI_Per2);
                    p1R_Post.X = p1Post.X + fWidthX;
                    p1R_Post.Y = p1Post.Y + fWidthY;
                    p2L_Post.X = p2Post.X + fWidthX;
                    p2L_Post.Y = p2Post.Y + fWidthY;
                }

                // write triangles
                if (width <= 1)
                {
                    pts[ptsIndex].X = p1.X;
                    pts[ptsIndex].Y = p1.Y;
                    pts[ptsIndex++].Color = fadeColor;
                    pts[ptsIndex].X = p2.X;
                    pts[ptsIndex].Y = p2.Y;
                    pts[ptsIndex++].Color = fadeColor;
                }
                else
                {
                    // Two triangles, (p1L, p2L, p1R) and (p1L, p2R, p2L), cover the section quad
                    // and share the diagonal from p1L to p2L.
                    pts[ptsIndex].X = p1L.X;
                    pts[ptsIndex].Y = p1L.Y;
                    pts[ptsIndex++].Color = fadeColor;
                    pts[ptsIndex].X = p2L.X;
                    pts[ptsIndex].Y = p2L.Y;
                    pts[ptsIndex++].Color = fadeColor;
                    pts[ptsIndex].X = p1R.X;
                    pts[ptsIndex].Y = p1R.Y;
                    pts[ptsIndex++].Color = fadeColor;

                    pts[ptsIndex].X = p1L.X;
                    pts[ptsIndex].Y = p1L.Y;
                    pts[ptsIndex++].Color = fadeColor;
                    pts[ptsIndex].X = p2R.X;
                    pts[ptsIndex].Y = p2R.Y;
                    pts[ptsIndex++].Color = fadeColor;
                    pts[ptsIndex].X = p2L.X;
                    pts[ptsIndex].Y = p2L.Y;
                    pts[ptsIndex++].Color = fadeColor;
                }
            }

            // Trims the unused tail left by thin lines; the returned length is a multiple of 2 for
            // thin lines or 6 for thick lines.
            Array.Resize(ref pts, ptsIndex);
            return pts;
        }

        /////////////////////////////////////////////////////////////////////////
        // This is interpolated copy of the original.
        private Vector2Value[] TriangulatePolyLineThin(PointFloat[] polyLinePoints,
                                                        float width,
                                                        LinePattern linePattern,
                                                        int patternScale,
                                                        LineAntialias aa,
                                                        LineJointMitering lineJointMetering,
                                                        float[] value)
        {
            // value must have at least as many entries as polyLinePoints, since section i reads
            // value[i] and value[i + 1].
            int iPoints = polyLinePoints.Length;
            if (iPoints < 2) return null;
            int iSections = iPoints - 1;

            // Always six vertices per section here; there is no thin two-vertex path.
            Vector2Value[] pts = new Vector2Value[iSections * 2 * 3]; // counter-clockwise
            // var

            PointFloat p1 = new PointFloat(), p2 = new PointFloat(), p1L = new PointFloat(), p1R = new PointFloat(), p2L = new PointFloat(), p2R = new PointFloat(),
                p1Post = new PointFloat(), p2Post = new PointFloat(), p1L_Post = new PointFloat(), p1R_Post = new PointFloat(), p2L_Post = new PointFloat(), p2R_Post = new PointFloat();

            float fAngle = 0, fAnglePost = 0;
            float fWidthHalf = width / 2;
            float fWidthX, fWidthY;
            int ptsIndex = 0;
            float overlapDist = 1f;
            PointFloat skipLastPoint = new PointFloat();
            bool restartSection = false;
            for (int i = 0; i < iSections; i++)
            {
                if (i == 0)
                {
                    skipLastPoint = polyLinePoints[0];
                }
                else
                {
                    // drop points overlapping last point: the section then starts at the last kept
                    // point and its corners are computed afresh.
                    if (polyLinePoints[i].X >= skipLastPoint.X-overlapDist && polyLinePoints[i].X <= skipLastPoint.X+overlapDist && polyLinePoints[i].Y >= skipLastPoint.Y-overlapDist && polyLinePoints[i].Y <= skipLastPoint.Y+overlapDist)
                    {
                        restartSection = true;
                    }
                    else
                    {
                        skipLastPoint = polyLinePoints[i];
                    }
                }

                bool bLast = (i == iSections - 1);

                // Same restart rule as the color overload: after a dropped point, corners are
                // recomputed from the last kept point.
                if (i == 0 || restartSection)
                {
                    p1 = skipLastPoint;
                    p2 = polyLinePoints[i + 1];
                    restartSection = false;
                    if (p1.X != p2.X || p1.Y != p2.Y)
                    {
                        fAngle = CalcAngleOfLineVectorFloat(p1.X, p1.Y, p2.X, p2.Y);
                    }
                    fWidthX = fWidthHalf * (float)Math.Cos(fAngle - cfPI_Per2);
                    fWidthY = fWidthHalf * (float)Math.Sin(fAngle - cfPI_Per2);
                    p1L.X = p1.X + fWidthX;
                    p1L.Y = p1.Y + fWidthY;
                    p2R.X = p2.X + fWidthX;
                    p2R.Y = p2.Y + fWidthY;
                    fWidthX = fWidthHalf * (float)Math.Cos(fAngle + cfPI_Per2);
                    fWidthY = fWidthHalf * (float)Math.Sin(fAngle + cfPI_Per2);
                    p1R.X = p1.X + fWidthX;
                    p1R.Y = p1.Y + fWidthY;
                    p2L.X = p2.X + fWidthX;
                    p2L.Y = p2.Y + fWidthY;
                }
                else
                {
                    fAngle = fAnglePost;
                    p1 = p1Post;
                    p2 = p2Post;
                    p1L = p1L_Post;
                    p1R = p1R_Post;
                    p2L = p2L_Post;
                    p2R = p2R_Post;
                }

                // calc for next edge
                if (!bLast)
                {
                    p1Post = p2;
                    p2Post = polyLinePoints[i + 2];
                    // A coincident next point keeps the current angle for the next section.
                    if (p2Post.X == p1Post.X && p1Post.Y == p2Post.Y)
                    {
                        fAnglePost = fAngle;
                    }
                    else
                    {
                        fAnglePost = CalcAngleOfLineVectorFloat(p1Post.X, p1Post.Y, p2Post.X, p2Post.Y);
                    }
                    fWidthX = fWidthHalf * (float)Math.Cos(fAnglePost - cfPI_Per2);
                    fWidthY = fWidthHalf * (float)Math.Sin(fAnglePost - cfPI_Per2);
                    p1L_Post.X = p1Post.X + fWidthX;
                    p1L_Post.Y = p1Post.Y + fWidthY;
                    p2R_Post.X = p2Post.X + fWidthX;
                    p2R_Post.Y = p2Post.Y + fWidthY;
                    fWidthX = fWidthHalf * (float)Math.Cos(fAnglePost + cfPI_Per2);
                    fWidthY = fWidthHalf * (float)Math.Sin(fAnglePost + cfPI_Per2);
                    p1R_Post.X = p1Post.X + fWidthX;
                    p1R_Post.Y = p1Post.Y + fWidthY;
                    p2L_Post.X = p2Post.X + fWidthX;
                    p2L_Post.Y = p2Post.Y + fWidthY;
                }

                // write triangles
                pts[ptsIndex].Position.X = p1L.X;
                // Start corners take value[i] and end corners value[i + 1] by point index, so the
                // value changes from start to end of the section; after a dropped point the start
                // corners still take value[i], not the kept point's value.
                pts[ptsIndex].Position.Y = p1L.Y;
                pts[ptsIndex++].Value = value[i];
                pts[ptsIndex].Position.X = p2L.X;
                pts[ptsIndex].Position.Y = p2L.Y;
                pts[ptsIndex++].Value = value[i + 1];
                pts[ptsIndex].Position.X = p1R.X;
                pts[ptsIndex].Position.Y = p1R.Y;
                pts[ptsIndex++].Value = value[i];

                pts[ptsIndex].Position.X = p1L.X;
                pts[ptsIndex].Position.Y = p1L.Y;
                pts[ptsIndex++].Value = value[i];
                pts[ptsIndex].Position.X = p2R.X;
                pts[ptsIndex].Position.Y = p2R.Y;
                pts[ptsIndex++].Value = value[i + 1];
                pts[ptsIndex].Position.X = p2L.X;
                pts[ptsIndex].Position.Y = p2L.Y;
                pts[ptsIndex++].Value = value[i + 1];

               
            }

            // Every section wrote six vertices, so the length stays iSections * 6.
            Array.Resize(ref pts, ptsIndex);
            return pts;
        }
    
        // int (color) value for each point
        private Vector2ColorInt[] TriangulatePolyLinePatterned(PointFloat[] points, bool separateLines, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int color, int[] colors = null)
        {
            int points_count = points.Length;
            // The capacity is only an estimate; the list grows past it as needed.
            List<Vector2ColorInt> triangles = new List<Vector2ColorInt>(points_count * patternScale * 50);

            // Pattern definition
            
            PatternStatus State = null;


            // State is created by the first CalculateLineTriangles call and then shared by every
            // segment, so the dash phase runs on from one segment into the next, in separate mode
            // across unrelated pairs as well.
            if (separateLines)
            {
                // Fill/empty
                for (int i = 0; i < points_count / 2; i++)
                {
                    // Separate mode reads points as independent pairs (0,1), (2,3) and so on; with
                    // an odd count the last point is ignored.
                    PointFloat p1 = points[i * 2];
                    PointFloat p2 = points[i * 2 + 1];
                    // A true result skips the segment; otherwise p1 and p2 may have been moved
                    // onto the back buffer edges.
                    if(ReplacePointsOutsideDrawArea(ref p1, ref p2) == false)
                    {
                        // colors is indexed by point, so each pair takes the color of its first
                        // point.
                        if (colors != null)
                            color = colors[i * 2];
                        var t = CalculateLineTriangles(p1, p2, width, linePattern, patternScale, color, ref State, out PointFloat firstL, out PointFloat firstR, out PointFloat lastL, out PointFloat lastR);
                        if (t.Length != 0)
                            triangles.AddRange(t);
                    }
                }
            }
            else
            {
                // End edge of the previous segment's last thick drawn slot, used to fill the gap
                // at the next joint; starts as the default point.
                PointFloat sharedL = new PointFloat();
                PointFloat sharedR = new PointFloat();
                for (int i = 0; i < points_count - 1; i++)
                {
                    PointFloat p1 = points[i];
                    PointFloat p2 = points[i + 1];

                    if (ReplacePointsOutsideDrawArea(ref p1, ref p2) == false)
                    {

                        if (colors != null)
                            color = colors[i];

                        // Read before the call: whether the slot active where this segment begins
                        // is drawn, which means a dash runs across the joint.
                        bool cornerDrawn = State != null && State.bSlotDrawn;
                        var t = CalculateLineTriangles(p1, p2, width, linePattern, patternScale, color, ref State, out PointFloat firstL, out PointFloat firstR, out PointFloat lastL, out PointFloat lastR);
                        if (t.Length != 0)
                            triangles.AddRange(t);

                        // add slot in shared bracket
                        if (cornerDrawn)
                        {
                            // The wedge apex is where LineIntersection finds the start edge of
                            // this segment (firstL to firstR) meeting the stored end edge of the
                            // previous one (sharedL to sharedR).
                            if (LineIntersection(firstL, firstR, sharedL, sharedR, out PointFloat pc))
                            {
                                // Two triangles, (pc, sharedL, firstL) and (pc, sharedR, firstR),
                                // fill the gap between the two segments at the bend; reusing the
                                // array for the second one works because AddRange copies the
                                // struct values into the list.
                                Vector2ColorInt[] bScount = new Vector2ColorInt[3];
                                bScount[0].X = pc.X;
                                bScount[0].Y = pc.Y;
                                bScount[0].Color = color;
                                bScount[1].Color = color;
                                bScount[2].Color = color;
                                bScount[1].X = sharedL.X;
                                bScount[1].Y = sharedL.Y;
                                bScount[2].X = firstL.X;
                                bScount[2].Y = firstL.Y;
                                triangles.AddRange(bScount);
                                bScount[1].X = sharedR.X;
                                bScount[1].Y = sharedR.Y;
                                bScount[2].X = firstR.X;
                                bScount[2].Y = firstR.Y;
                                triangles.AddRange(bScount);
                            }
                        }

                        // update shared points
                        sharedL = lastL;
                        sharedR = lastR;
                    }
                }
            }
            return triangles.ToArray();
        }

        /// <summary>
        /// Clips a segment to the back buffer rectangle from (0,0) to (m_iBackBufferW,
        /// m_iBackBufferH), edges counted as inside, moving p1 and/or p2 onto its edges, and
        /// returns true when the segment is to be skipped. Edges are tried in the order top, right,
        /// bottom, left, and the outcome rests on what LineIntersection reports for each.
        /// </summary>
        private bool ReplacePointsOutsideDrawArea(ref PointFloat p1, ref PointFloat p2)
        {
            bool p1InBackBuffer = p1.X >= 0 && p1.X <= m_iBackBufferW && p1.Y >= 0 && p1.Y <= m_iBackBufferH;
            bool p2InBackBuffer = p2.X >= 0 && p2.X <= m_iBackBufferW && p2.Y >= 0 && p2.Y <= m_iBackBufferH;

            bool skip = false;
            if (p1InBackBuffer && p2InBackBuffer)
            {
                // Both points inside, skip clipping calculation
                skip = false;
            }
            else if (p1InBackBuffer || p2InBackBuffer)
            {
                // One point inside, move the outer point to the crossed edge
                PointFloat tl = new PointFloat { X = 0, Y = 0 }, bl = new PointFloat { X = 0, Y = m_iBackBufferH }, tr = new PointFloat { X = m_iBackBufferW, Y = 0 }, br = new PointFloat { X = m_iBackBufferW, Y = m_iBackBufferH }, i;
                // The && chain stops at the first edge that reports a hit, leaving its
                // intersection in i; when no edge reports one, the segment is skipped.
                if (!LineIntersection(p1, p2, tl, tr, out i) &&
                        !LineIntersection(p1, p2, tr, br, out i) &&
                        !LineIntersection(p1, p2, bl, br, out i) &&
                        !LineIntersection(p1, p2, bl, tl, out i)) // Inverted to avoid unnecessary calculations if found
                    return true;

                // Only the outside end is replaced, so the segment keeps its direction.
                if (p1InBackBuffer)
                {
                    p2 = i;
                }
                else
                {
                    p1 = i;
                }
                skip = false;
            }
            else
            {
                // Neither point inside, clip both ends to the edges the segment crosses
                PointFloat tl = new PointFloat { X = 0, Y = 0 }, bl = new PointFloat { X = 0, Y = m_iBackBufferH }, tr = new PointFloat { X = m_iBackBufferW, Y = 0 }, br = new PointFloat { X = m_iBackBufferW, Y = m_iBackBufferH }, i;
                // Both ends outside: the segment is kept only if a second edge crossing is found.
                // The first crossing is snapped exactly onto its edge and becomes p1, the second
                // becomes p2, so the result can run in the opposite direction to the input.
                if (LineIntersection(p1, p2, tl, tr, out i))
                {
                    // Enters topside
                    i.Y = 0;
                    // P1 top left
                    if (p1.Y < p2.Y)
                    {
                        // Replace top left point
                        p1 = i;
                    }
                    else
                    {
                        // Replace bottom right
                        p2 = p1;
                        // p1 is the end with the larger Y here, so it is parked in p2 and p1 takes
                        // the top crossing; the old p2 is dropped, and p2 is then replaced by the
                        // second crossing.
                        p1 = i;
                    }

                    // Is there a possible right/bottom intersection
                    if (LineIntersection(p1, p2, tr, br, out i))
                    {
                        // The second crossing is looked for on the right edge first, then bottom,
                        // then left; the first one reported becomes p2.
                        p2 = i;
                    }
                    else
                    {
                        // There might be bottom side hit, but this does not mean that would enter bl->br
                        if (LineIntersection(p1, p2, bl, br, out i))
                        {
                            p2 = i;
                        }
                        else if(LineIntersection(p1, p2, bl, tl, out i))
                        {
                            p2 = i;
                        }
                        else
                            return true;
                    }
                    skip = false;
                }
                else if (LineIntersection(p1, p2, tr, br, out i))
                {
                    // Enters right side
                    i.X = m_iBackBufferW;
                    // P1 top left
                    if (p1.X > p2.X)
                    {
                        // Replace top left point
                        p1 = i;
                    }
                    else
                    {
                        // Replace bottom right
                        p2 = p1;
                        // Same reordering as for the top edge: p1 takes the right-edge crossing
                        // and the old p1 waits in p2 for the second crossing.
                        p1 = i;
                    }

                    // Is there a possible Bottom/left intersection?
                    if (LineIntersection(p1, p2, bl, br, out i))
                    {
                        // Top has already been ruled out, so only bottom and left remain as second
                        // crossings.
                        p2 = i;
                    }
                    else if (LineIntersection(p1, p2, bl, tl, out i))
                    {
                        p2 = i;
                    }
                    else
                        return true;
                    skip = false;
                }
                else if (LineIntersection(p1, p2, bl, br, out i))
                {
                    // Enters bottom
                    i.Y = m_iBackBufferH;
                    // P1 top left
                    if (p2.Y > p1.Y)
                    {
                        // Replace top left point
                        p2 = i;
                    }
                    else
                    {
                        // Replace bottom right
                        p1 = i;
                    }

                    // Is there a possible left intersection?
                    if (LineIntersection(p1, p2, bl, tl, out i))
                    {
                        // Replace
                        if (p2.Y > p1.Y)
                        {
                            // The end with the smaller Y takes the left crossing: p1 when p2.Y is
                            // larger, p2 otherwise.
                            p1 = i;
                        }
                        else
                        {
                            p2 = i;
                        }
                    }
                    else
                        return true;
                    skip = false;
                }
                else
                {
                    // None of top, right or bottom reported a crossing, so the segment is skipped.
                    skip = true;
                }
            }

            return skip;
        }
        
        // float (value) value for each point
        private Vector2Value[] TriangulatePolyLinePatterned(PointFloat[] points, bool separateLines, float width, LinePattern linePattern, int patternScale, LineAntialias aa, float[] values)
        {
            // Mirrors the color overload: each segment passes the values of its two end points, in
            // separate mode values[2i] and values[2i + 1]; no joint wedges are added here.
            int points_count = points.Length;
            List<Vector2Value> triangles = new List<Vector2Value>(points_count * patternScale * 50);

            // Pattern definition.

            PatternStatus State = null;
            if (separateLines)
            {
                // Fill/empty
                for (int i = 0; i < points_count / 2; i++)
                {
                    PointFloat p1 = points[i * 2];
                    PointFloat p2 = points[i * 2 + 1];
                    if (ReplacePointsOutsideDrawArea(ref p1, ref p2) == false)
                    {
                        var t = CalculateLineTriangles(p1, p2, width, linePattern, patternScale, values[i * 2], values[i * 2 + 1], ref State);
                        triangles.AddRange(t);
                    }
                }
            }
            else
            {
                for (int i = 0; i < points_count - 1; i++)
                {
                    PointFloat p1 = points[i];
                    PointFloat p2 = points[i + 1];
                    if (ReplacePointsOutsideDrawArea(ref p1, ref p2) == false)
                    {
                        var t = CalculateLineTriangles(p1, p2, width, linePattern, patternScale, values[i], values[i + 1], ref State);
                        triangles.AddRange(t);
                    }
                }
            }
            return triangles.ToArray();
        }

        /// <summary>
        /// Cuts one segment into pattern slots and emits vertices for the drawn ones, continuing
        /// from where state left off: its current slot index, whether that slot is drawn, and how
        /// much of it earlier segments used. The outs return the segment's start edge and the end
        /// edge of its last thick drawn slot.
        /// </summary>
        private Vector2ColorInt[] CalculateLineTriangles(PointFloat p1, PointFloat p2, float width, LinePattern linePattern, int patternScale, int color, ref PatternStatus state, out PointFloat firstL1, out PointFloat firstR1, out PointFloat lastL1, out PointFloat lastR1)
        {
            // A null state is replaced by a new PatternStatus, which the caller keeps through ref
            // for the following segments.
            if (state == null)
                state = new PatternStatus();

            // The outs stay the all-zero point when the pattern is none of the four below; the
            // last edge also stays so when no thick slot is drawn.
            firstL1 = new PointFloat();
            firstR1 = new PointFloat();
            lastL1 = new PointFloat();
            lastR1 = new PointFloat();

            List<Vector2ColorInt> pts = new List<Vector2ColorInt>();

            int[] pattern = null;
            // Slot lengths are multiples of patternScale: Dash 16/16, DashDot 12/10/2/10, Dot 4/4,
            // SmallDot 1/1. Any other pattern leaves pattern null and yields no vertices.
            if (linePattern == LinePattern.Dash)
            {
                pattern = new int[] { patternScale * 16, patternScale * 16 };
            }
            else if (linePattern == LinePattern.DashDot)
            {
                pattern = new int[] { patternScale * 12, patternScale * 10, patternScale * 2, patternScale * 10 };
            }
            else if (linePattern == LinePattern.Dot)
            {
                pattern = new int[] { patternScale * 4, patternScale * 4 };
            }
            else if (linePattern == LinePattern.SmallDot)
            {
                pattern = new int[] { patternScale * 1, patternScale * 1 };
            }

            if (pattern != null)
            {
                float fWidthHalf = width / 2;

                float serieAngle = CalcAngleOfLineVectorFloat(p1.X, p1.Y, p2.X, p2.Y);
                Vector2 serieDirection = new Vector2(p2.X - p1.X, p2.Y - p1.Y);

                // A zero-length segment never enters the loop below and yields no vertices.
                float serieLength = serieDirection.Length();
                serieDirection.Normalize();

                // Fixed offsets of fWidthHalf to each side of the segment, added to every slot's
                // ends.
                float vx = fWidthHalf * (float)Math.Cos(serieAngle - cfPI_Per2);
                float vy = fWidthHalf * (float)Math.Sin(serieAngle - cfPI_Per2);
                float vx2 = fWidthHalf * (float)Math.Cos(serieAngle + cfPI_Per2);
                float vy2 = fWidthHalf * (float)Math.Sin(serieAngle + cfPI_Per2);

                // The segment's start edge is handed to the caller for the corner wedge.
                firstL1.X = p1.X + vx; firstL1.Y = p1.Y + vy;
                firstR1.X = p1.X + vx2; firstR1.Y = p1.Y + vy2;

                // The loop only advances when slot lengths are positive, which needs a positive
                // patternScale.
                float traversedLength = 0;
                bool drainSlot = true;
                while (traversedLength < serieLength)
                {
                    float slotLength = pattern[state.iPatternSlotIndex];
                    // slotD is what remains of the current slot after earlier segments; the stored
                    // remainder is cleared once used.
                    var slotD = slotLength - state.fProcessedPatternLength;
                    state.fProcessedPatternLength = 0;
                    traversedLength += slotD; // Amount of pattern covered

                    PointFloat p1_slotStart = p1;
                    PointFloat p2_slotEnd;
                    // Example, Dash with patternScale 1 from a fresh state on a 40-long segment:
                    // slots end at 16 and 32, the third would reach 48, so it stops at p2 and
                    // stores 16 - (48 - 40) = 8; the next segment starts with slotD = 16 - 8 = 8.
                    if (traversedLength < serieLength)
                    {
                        // Whole slot traversed
                        p2_slotEnd.X = p1.X + (slotD) * serieDirection.X; ;
                        p2_slotEnd.Y = p1.Y + (slotD) * serieDirection.Y;
                        drainSlot = true;
                    }
                    else
                    {
                        // Partial slot traversed
                        p2_slotEnd.X = p2.X;
                        p2_slotEnd.Y = p2.Y;
                        // An unfinished slot is neither toggled nor advanced, so the next segment
                        // resumes it; a slot ending exactly at p2 also lands here and leaves the
                        // next segment a zero-length first slot.
                        drainSlot = false;

                        // Store progress
                        state.fProcessedPatternLength = (slotLength) - (traversedLength - serieLength);
                    }

                    // Get triangles
                    PointFloat p1_L, p1_R, p2_L, p2_R;

                    // Whether a slot is drawn comes from the alternating flag, not from the slot
                    // index.
                    if (state.bSlotDrawn)
                    {
                        p1_L.X = p1_slotStart.X + vx; p1_L.Y = p1_slotStart.Y + vy;
                        p2_L.X = p2_slotEnd.X + vx; p2_L.Y = p2_slotEnd.Y + vy;
                        p1_R.X = p1_slotStart.X + vx2; p1_R.Y = p1_slotStart.Y + vy2;
                        p2_R.X = p2_slotEnd.X + vx2; p2_R.Y = p2_slotEnd.Y + vy2;

                        if (width <= 1f)
                        {
                            // Thin lines emit the slot as two centre-line vertices; lastL1 and
                            // lastR1 are not updated on this path.
                            pts.Add(new Vector2ColorInt(p1_slotStart.X, p1_slotStart.Y, color));
                            pts.Add(new Vector2ColorInt(p2_slotEnd.X, p2_slotEnd.Y, color));
                        }
                        else
                        {
                            // Two triangles, (p1_L, p2_L, p1_R) and (p2_L, p2_R, p1_R), split the
                            // slot quad along the diagonal from p1_R to p2_L.
                            pts.Add(new Vector2ColorInt(p1_L.X, p1_L.Y, color));
                            pts.Add(new Vector2ColorInt(p2_L.X, p2_L.Y, color));
                            pts.Add(new Vector2ColorInt(p1_R.X, p1_R.Y, color));

                            pts.Add(new Vector2ColorInt(p2_L.X, p2_L.Y, color));
                            pts.Add(new Vector2ColorInt(p2_R.X, p2_R.Y, color));
                            pts.Add(new Vector2ColorInt(p1_R.X, p1_R.Y, color));
                            // The end edge of the latest drawn slot becomes the caller's shared
                            // edge for the next joint.
                            lastL1 = p2_L;
                            lastR1 = p2_R;
                        }
                    }
                    else
                    {
                        p2_L.X = p2_slotEnd.X + vx; p2_L.Y = p2_slotEnd.Y + vy;
                        p1_R.X = p1_slotStart.X + vx2; p1_R.Y = p1_slotStart.Y + vy2;
                        p2_R.X = p2_slotEnd.X + vx2; p2_R.Y = p2_slotEnd.Y + vy2;
                    }

                    // Pack for next slot
                    p1 = p2_slotEnd;

                    // Iterate to next pattern slot
                    if (drainSlot)
                    {
                        // Only a finished slot flips between drawn and gap and moves on, wrapping
                        // to slot 0 after the last.
                        state.bSlotDrawn = !state.bSlotDrawn;
                        state.iPatternSlotIndex++;
                        if (pattern.Length <= state.iPatternSlotIndex)
                            state.iPatternSlotIndex = 0;
                    }
                }
            }
            return pts.ToArray();
        }
        /// <summary>
        /// Same slot walk as the color overload, but every drawn slot becomes two triangles
        /// whatever the width, and no edge points are returned.
        /// </summary>
        private Vector2Value[] CalculateLineTriangles(PointFloat p1, PointFloat p2, float width, LinePattern linePattern, int patternScale, float value1, float value2, ref PatternStatus State)
        {

            if (State == null)
                State = new PatternStatus();

            List<Vector2Value> pts = new List<Vector2Value>();

            int[] pattern = null;
            if (linePattern == LinePattern.Dash)
            {
                pattern = new int[] { patternScale * 16, patternScale * 16 };
            }
            else if (linePattern == LinePattern.DashDot)
            {
                pattern = new int[] { patternScale * 12, patternScale * 10, patternScale * 2, patternScale * 10 };
            }
            else if (linePattern == LinePattern.Dot)
            {
                pattern = new int[] { patternScale * 4, patternScale * 4 };
            }
            else if (linePattern == LinePattern.SmallDot)
            {
                pattern = new int[] { patternScale * 1, patternScale * 1 };
            }

            if (pattern != null)
            {
                float fWidthHalf = width / 2;

                float serieAngle = CalcAngleOfLineVectorFloat(p1.X, p1.Y, p2.X, p2.Y);
                Vector2 serieDirection = new Vector2(p2.X - p1.X, p2.Y - p1.Y);

                float serieLength = serieDirection.Length();
                serieDirection.Normalize();

                float vx = fWidthHalf * (float)Math.Cos(serieAngle - cfPI_Per2);
                float vy = fWidthHalf * (float)Math.Sin(serieAngle - cfPI_Per2);
                float vx2 = fWidthHalf * (float)Math.Cos(serieAngle + cfPI_Per2);
                float vy2 = fWidthHalf * (float)Math.Sin(serieAngle + cfPI_Per2);

                float traversedLength = 0;
                bool drainSlot = true;
                while (traversedLength < serieLength)
                {
                    float slotLength = pattern[State.iPatternSlotIndex];
                    var slotD = slotLength - State.fProcessedPatternLength;
                    State.fProcessedPatternLength = 0;
                    traversedLength += slotD; // Amount of pattern covered

                    PointFloat p1_slotStart = p1;
                    PointFloat p2_slotEnd;
                    if (traversedLength < serieLength)
                    {
                        // Whole slot traversed
                        p2_slotEnd.X = p1.X + (slotD) * serieDirection.X; ;
                        p2_slotEnd.Y = p1.Y + (slotD) * serieDirection.Y;
                    }
                    else
                    {
                        // Partial slot traversed
                        p2_slotEnd.X = p2.X;
                        p2_slotEnd.Y = p2.Y;

                        // Store progress
                        if (State.fProcessedPatternLength == slotLength)
                        {
                            // Line ended exactly slot, iterate to next one
                            drainSlot = true;
                            State.fProcessedPatternLength = 0;
                        }
                        else
                        {
                            drainSlot = false;
                            State.fProcessedPatternLength = (slotLength) - (traversedLength - serieLength);
                        }

                    }

                    // Get triangles
                    PointFloat p1_L, p1_R, p2_L, p2_R;

                    if (State.bSlotDrawn)
                    {

                        p1_L.X = p1_slotStart.X + vx; p1_L.Y = p1_slotStart.Y + vy;
                        p2_L.X = p2_slotEnd.X + vx; p2_L.Y = p2_slotEnd.Y + vy;
                        p1_R.X = p1_slotStart.X + vx2; p1_R.Y = p1_slotStart.Y + vy2;
                        p2_R.X = p2_slotEnd.X + vx2; p2_R.Y = p2_slotEnd.Y + vy2;

                        // The first triangle of each drawn slot carries value1 and the second
                        // value2, so every slot holds both end values rather than a value for its
                        // own position along the segment.
                        pts.Add(new Vector2Value(p1_L.X, p1_L.Y, value1));
                        pts.Add(new Vector2Value(p2_L.X, p2_L.Y, value1));
                        pts.Add(new Vector2Value(p1_R.X, p1_R.Y, value1));

                        pts.Add(new Vector2Value(p2_L.X, p2_L.Y, value2));
                        pts.Add(new Vector2Value(p2_R.X, p2_R.Y, value2));
                        pts.Add(new Vector2Value(p1_R.X, p1_R.Y, value2));


                    }
               

                    // Pack for next slot
                    p1 = p2_slotEnd;

                    // Iterate to next pattern slot
                    if (drainSlot)
                    {
                        State.bSlotDrawn = !State.bSlotDrawn;
                        State.iPatternSlotIndex++;
                        if (pattern.Length <= State.iPatternSlotIndex)
                            State.iPatternSlotIndex = 0;
                    }
                }
            }
            return pts.ToArray();
        }
    }
}

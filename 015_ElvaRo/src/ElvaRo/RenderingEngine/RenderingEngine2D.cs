/*
 * Turns 2D point lists into triangle vertex arrays for thick lines: solid polylines shaded by a
 * per-point value, dashed lines carrying a colour or a value, round-capped point pairs, and a
 * reusable quad buffer. Points are read either as a polyline (i, i+1) or as independent pairs (2i,
 * 2i+1). Each dashed segment is first trimmed by ClipToBackBuffer. CreateDottedSegment then walks
 * it, with one DottedStatus shared across a call's segments so the dash pattern runs on over
 * corners. Edges sit width/2 to either side of the centre line, offset at rot minus and plus
 * cfPI_Per2.
 */
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.RenderingEngine
{
    internal partial class RenderingEngine2D : RenderingEngineBase, IRenderingEngine2D
    {
        /// <summary>
        /// Calculate triangles defining constant width line based on given 2D point list
        /// </summary>
        /// <param name="points">point list</param>
        /// <param name="width">width of line</param>
        /// <param name="appearance">appearance</param>
        /// <param name="dotDivider">dotted line divider</param>
        /// <param name="arrowMode">arrow point mode</param>
        /// <param name="tessellation">tessellation mode</param>
        /// <param name="values">value of each point</param>
        /// <returns>two triangles per drawn segment, or null if there are less than two points</returns>
        private ValueVertex[] CreateValueLineTriangles(PointFloat[] points,
                                        float width,
                                        MarkerAppearance appearance,
                                        int dotDivider,
                                        ArrowPointMode arrowMode,
                                        Tessellation tessellation,
                                        float[] values)
        {
            // Segment i runs from points[i] to points[i + 1] and reads values[i] and values[i +
            // 1], so values must be at least as long as points.
            int len = points.Length;

            // Fewer than two points give no segment, and null is returned instead of an empty
            // array, so callers must handle null.
            if (len < 2)
                return null;

            int pts = len - 1;

            // Room for the worst case of six vertices (two triangles) per segment. Segments
            // skipped below leave slots unused, and the array is trimmed at the end. Example: 5
            // points give 4 segments and 24 slots.
            ValueVertex[] retVal = new ValueVertex[pts * 2 * 3];

            PointFloat seg1P1 = new PointFloat();
            PointFloat seg2P1 = new PointFloat();

            PointFloat seg1P1o = new PointFloat();
            PointFloat seg1P2o = new PointFloat();
            PointFloat seg2P1o = new PointFloat();
            PointFloat seg2P2o = new PointFloat();

            // The prev* points hold a look-ahead: while emitting segment i, the loop already
            // computes the centre line and both offset edges of segment i + 1, and the next pass
            // copies them in rather than recomputing them.
            PointFloat prevSeg1P1 = new PointFloat();
            PointFloat prevSeg1P2 = new PointFloat();

            PointFloat prevSeg1P1o = new PointFloat();
            PointFloat prevSeg1P2o = new PointFloat();
            PointFloat prevSeg2P1o = new PointFloat();
            PointFloat prevSeg2P2o = new PointFloat();

            float prevRot = 0f;
            float rot;
            // Half the line width. Every offset below is distance times the cosine and sine of one
            // angle, so its length is distance: width 6 puts each edge 3 units from the centre
            // line.
            float distance = width / 2;
            float dx;
            float dy;
            int cnt = 0;

            // A point is dropped when both its X and Y lie within accept of the last kept point,
            // which is a 2 by 2 box around it. Example: with (10,10) kept, (10.5,9.2) is dropped
            // and (11.5,10) is kept.
            float accept = 1f;
            PointFloat prevChosenSorcPoint = new PointFloat();

            for (int i = 0; i < pts; i++)
            {
                if (i == 0)
                    prevChosenSorcPoint = points[0];
                else
                {
                    // Near-duplicate test against the last kept point. On a skip no vertices are
                    // written and the look-ahead geometry stays as it was, so the next emitting
                    // pass reuses it.
                    if (points[i].X >= prevChosenSorcPoint.X - accept && points[i].X <= prevChosenSorcPoint.X + accept &&
                        points[i].Y >= prevChosenSorcPoint.Y - accept && points[i].Y <= prevChosenSorcPoint.Y + accept)
                    {
                        continue;
                    }
                    prevChosenSorcPoint = points[i];
                }

                bool isLast = i == pts - 1;

                // Only the first segment computes its own geometry. A zero-length first segment
                // falls back to prevRot, which is still 0 at this point.
                if (i == 0)
                {
                    seg1P1 = points[i];
                    seg2P1 = points[i + 1];
                    if (seg1P1.X != seg2P1.X || seg1P1.Y != seg2P1.Y)
                        rot = CalculateAngle(seg1P1.X, seg1P1.Y, seg2P1.X, seg2P1.Y);
                    else
                        rot = prevRot;

                    // Edge on the rot minus cfPI_Per2 side. The same offset is added to both ends
                    // of the segment, giving the P1o edge.
                    dx = distance * (float)Math.Cos(rot - cfPI_Per2);
                    dy = distance * (float)Math.Sin(rot - cfPI_Per2);
                    seg1P1o.X = seg1P1.X + dx;
                    seg1P1o.Y = seg1P1.Y + dy;
                    seg2P1o.X = seg2P1.X + dx;
                    seg2P1o.Y = seg2P1.Y + dy;

                    // Opposite edge on the rot plus cfPI_Per2 side, giving the P2o edge.
                    dx = distance * (float)Math.Cos(rot + cfPI_Per2);
                    dy = distance * (float)Math.Sin(rot + cfPI_Per2);
                    seg1P2o.X = seg1P1.X + dx;
                    seg1P2o.Y = seg1P1.Y + dy;
                    seg2P2o.X = seg2P1.X + dx;
                    seg2P2o.Y = seg2P1.Y + dy;
                }
                else
                {
                    // Takes the geometry computed as look-ahead in the previous pass instead of
                    // recalculating it.
                    rot = prevRot;
                    seg1P1 = prevSeg1P1;
                    seg2P1 = prevSeg1P2;
                    seg1P1o = prevSeg1P1o;
                    seg2P1o = prevSeg2P1o;
                    seg1P2o = prevSeg1P2o;
                    seg2P2o = prevSeg2P2o;
                }

                // The last segment has no successor, so no look-ahead is computed. Reading
                // points[i + 2] is in range only inside this branch.
                if (!isLast)
                {
                    prevSeg1P1 = seg2P1;
                    prevSeg1P2 = points[i + 2];
                    // If the next segment has zero length it has no angle. The loop then moves on
                    // before this segment's quad is written.
                    if (prevSeg1P2.X == prevSeg1P1.X && prevSeg1P1.Y == prevSeg1P2.Y)
                        continue;
                    prevRot = CalculateAngle(prevSeg1P1.X, prevSeg1P1.Y, prevSeg1P2.X, prevSeg1P2.Y);
                    dx = distance * (float)Math.Cos(prevRot - cfPI_Per2);
                    dy = distance * (float)Math.Sin(prevRot - cfPI_Per2);
                    prevSeg1P1o.X = prevSeg1P1.X + dx;
                    prevSeg1P1o.Y = prevSeg1P1.Y + dy;
                    prevSeg2P1o.X = prevSeg1P2.X + dx;
                    prevSeg2P1o.Y = prevSeg1P2.Y + dy;
                    dx = distance * (float)Math.Cos(prevRot + cfPI_Per2);
                    dy = distance * (float)Math.Sin(prevRot + cfPI_Per2);
                    prevSeg1P2o.X = prevSeg1P1.X + dx;
                    prevSeg1P2o.Y = prevSeg1P1.Y + dy;
                    prevSeg2P2o.X = prevSeg1P2.X + dx;
                    prevSeg2P2o.Y = prevSeg1P2.Y + dy;
                }

                // First triangle: start P1o, end P2o, start P2o. Start-side vertices carry
                // values[i] and end-side vertices carry values[i + 1], so the value can vary along
                // the segment.
                retVal[cnt].Position.X = seg1P1o.X;
                retVal[cnt].Position.Y = seg1P1o.Y;
                retVal[cnt].Value = values[i];
                cnt++;
                retVal[cnt].Position.X = seg2P2o.X;
                retVal[cnt].Position.Y = seg2P2o.Y;
                retVal[cnt].Value = values[i + 1];
                cnt++;
                retVal[cnt].Position.X = seg1P2o.X;
                retVal[cnt].Position.Y = seg1P2o.Y;
                retVal[cnt].Value = values[i];
                cnt++;

                // Second triangle closes the quad: start P1o, end P1o, end P2o. The two triangles
                // share the diagonal from start P1o to end P2o.
                retVal[cnt].Position.X = seg1P1o.X;
                retVal[cnt].Position.Y = seg1P1o.Y;
                retVal[cnt].Value = values[i];
                cnt++;
                retVal[cnt].Position.X = seg2P1o.X;
                retVal[cnt].Position.Y = seg2P1o.Y;
                retVal[cnt].Value = values[i + 1];
                cnt++;
                retVal[cnt].Position.X = seg2P2o.X;
                retVal[cnt].Position.Y = seg2P2o.Y;
                retVal[cnt].Value = values[i + 1];
                cnt++;
            }

            // Trims the unused slots left by skipped segments, so Length equals the number of
            // vertices written, which is a multiple of 6.
            Array.Resize(ref retVal, cnt);

            return retVal;
        }

        /// <summary>
        /// Calculate triangles defining constant width dotted line based on given 2D point list
        /// </summary>
        /// <param name="points">point list</param>
        /// <param name="separateLines">true, if each point pair is individual line</param>
        /// <param name="width">width of line</param>
        /// <param name="appearance">appearance</param>
        /// <param name="dotDivider">dotted line divider</param>
        /// <param name="arrowMode">arrow point mode</param>
        /// <param name="color">line color</param>
        /// <param name="colors">color of each point. If null, line color is used</param>
        /// <returns></returns>
        private SimpleVertex[] CreateDottedLineTriangles(PointFloat[] points,
                                        bool separateLines,
                                        float width,
                                        MarkerAppearance appearance,
                                        int dotDivider,
                                        ArrowPointMode arrowMode,
                                        int color,
                                        int[] colors = null)
        {
            // With separateLines the points are read as independent pairs, and len / 2 ignores an
            // odd trailing point. Otherwise they are read as a polyline of len - 1 segments.
            int len = points.Length;

            // This is only an initial capacity; the list grows as needed.
            System.Collections.Generic.List<SimpleVertex> retList = new System.Collections.Generic.List<SimpleVertex>(len * dotDivider * 50);

            // Created by the first CreateDottedSegment call and then shared by every later segment
            // of this call. The dash phase therefore continues from one segment, or one separate
            // pair, to the next.
            DottedStatus status = null;

            if (separateLines)
            {
                for (int i = 0; i < len / 2; i++)
                {
                    PointFloat l1 = points[i * 2];
                    PointFloat l2 = points[i * 2 + 1];

                    // ClipToBackBuffer may shorten l1 and l2 in place to the visible part. A true
                    // result means the pair is skipped without touching status.
                    if (ClipToBackBuffer(ref l1, ref l2))
                        continue;

                    // Each pair uses the colour of its first point; the second point's colour is
                    // not read.
                    int col = color;
                    if (colors != null)
                        col = colors[i * 2];

                    PointFloat seg1P1;
                    PointFloat seg1P2;
                    PointFloat seg2P1;
                    PointFloat seg2P2;

                    SimpleVertex[] lVal = CreateDottedSegment(l1,
                                                    l2,
                                                    width,
                                                    appearance,
                                                    dotDivider,
                                                    col,
                                                    ref status,
                                                    out seg1P1,
                                                    out seg1P2,
                                                    out seg2P1,
                                                    out seg2P2);

                    // A pair that falls wholly inside a gap, or an appearance without a dash
                    // pattern, yields an empty array.
                    if (lVal.Length != 0)
                        retList.AddRange(lVal);
                }
                return retList.ToArray();
            }

            // End edge, left and right corners, of the previous drawn segment's last dash. Both
            // start as the default point before any segment is drawn.
            PointFloat seg1P1Prev = new PointFloat();
            PointFloat seg2P1Prev = new PointFloat();

            for (int i = 0; i < len - 1; i++)
            {
                PointFloat l1 = points[i];
                PointFloat l2 = points[i+1];

                // A clipped-away segment skips the corner fill and leaves seg1P1Prev and
                // seg2P1Prev as they were from the last drawn segment.
                if (ClipToBackBuffer(ref l1, ref l2))
                    continue;

                // The segment takes the colour of its starting point.
                int line1Color = color;
                if (colors != null)
                    line1Color = colors[i];

                PointFloat seg1P1;
                PointFloat seg1P2;
                PointFloat seg2P1;
                PointFloat seg2P2;

                SimpleVertex[] lVal = CreateDottedSegment(l1,
                                                l2,
                                                width,
                                                appearance,
                                                dotDivider,
                                                line1Color,
                                                ref status,
                                                out seg1P1,
                                                out seg1P2,
                                                out seg2P1,
                                                out seg2P2);
                if (lVal.Length != 0)
                    retList.AddRange(lVal);

                PointFloat isctPoint;
                // When status is in a drawn phase after this segment, and LineIntersection reports
                // a point between this segment's start edge and the previous end edge, two
                // triangles fan out from that point to fill the corner between the segments.
                if (status.joinM && LineIntersection(seg1P1, seg1P2, seg1P1Prev, seg2P1Prev, out isctPoint))
                {
                    // SimpleVertex is a value type here, since fields are written straight into
                    // fresh array elements. AddRange therefore copies the three vertices, and the
                    // same array can be rewritten for the second triangle.
                    SimpleVertex[] newTriangle = new SimpleVertex[3];
                    // First triangle: the intersection, the previous end-left corner, and this
                    // segment's start-left corner.
                    newTriangle[0].X = isctPoint.X;
                    newTriangle[0].Y = isctPoint.Y;
                    newTriangle[0].Color = line1Color;
                    newTriangle[1].Color = line1Color;
                    newTriangle[2].Color = line1Color;
                    newTriangle[1].X = seg1P1Prev.X;
                    newTriangle[1].Y = seg1P1Prev.Y;
                    newTriangle[2].X = seg1P1.X;
                    newTriangle[2].Y = seg1P1.Y;
                    retList.AddRange(newTriangle);

                    // The second triangle keeps the intersection vertex and swaps in the
                    // right-hand corners.
                    newTriangle[1].X = seg2P1Prev.X;
                    newTriangle[1].Y = seg2P1Prev.Y;
                    newTriangle[2].X = seg1P2.X;
                    newTriangle[2].Y = seg1P2.Y;
                    retList.AddRange(newTriangle);
                }

                // Remembers this segment's end edge for the next corner fill. These are
                // CreateDottedSegment's out values, which stay at the default point when no dash
                // wider than 1 was emitted.
                seg1P1Prev = seg2P1;
                seg2P1Prev = seg2P2;
            }

            return retList.ToArray();
        }

        /// <summary>
        /// Trims segment l1-l2 to the rectangle from 0 to m_iBackBufferW by 0 to m_iBackBufferH,
        /// edges included, overwriting the endpoints. It returns true when nothing is to be drawn.
        /// Example: with W = 100, l1 (50,50) and l2 (150,50), once LineIntersection reports the
        /// right-edge crossing (100,50), l2 becomes that point.
        /// </summary>
        private bool ClipToBackBuffer(ref PointFloat l1, ref PointFloat l2)
        {
            bool cp1In = l1.X >= 0f && l1.X <= m_iBackBufferW &&
                            l1.Y >= 0f && l1.Y <= m_iBackBufferH;
            bool cp2In = l2.X >= 0f && l2.X <= m_iBackBufferW &&
                                l2.Y >= 0f && l2.Y <= m_iBackBufferH;

            bool cantRender = false;
            if (cp1In & cp2In)
                cantRender = false; // nop
            else if (cp1In | cp2In)
            {
                // 1 point is inside of our drawing area - shorten the vector
                PointFloat sectP1;
                // Corners: sectP1 (0,0), sectP2 (0,H), sectP3 (W,0), sectP4 (W,H). The labels
                // below treat Y = 0 as the top.
                sectP1.X = 0f; sectP1.Y = 0f;
                PointFloat sectP2;
                sectP2.X = 0f; sectP2.Y = m_iBackBufferH;
                PointFloat sectP3;
                sectP3.X = m_iBackBufferW; sectP3.Y = 0f;
                PointFloat sectP4;
                sectP4.X = m_iBackBufferW; sectP4.Y = m_iBackBufferH;
                PointFloat ip;
                // Edges are tried in the order top, right, bottom, left. Because && stops at the
                // first success, ip holds that edge's crossing. If no edge reports one, the
                // segment is dropped.
                if (!LineIntersection(l1, l2, sectP1, sectP3, out ip) &&
                    !LineIntersection(l1, l2, sectP3, sectP4, out ip) &&
                    !LineIntersection(l1, l2, sectP2, sectP4, out ip) &&
                    !LineIntersection(l1, l2, sectP2, sectP1, out ip))
                    return true;
                // The outside endpoint is replaced, so the inside one keeps its place and the
                // segment's direction is preserved.
                if (cp1In)
                    l2 = ip; else l1 = ip;
                cantRender = false;
            }
            else
            {
                // both points are outside of our drawing area - all the cases need to be considered
                PointFloat sectP1;
                sectP1.X = 0f; sectP1.Y = 0f;
                PointFloat sectP2;
                sectP2.X = 0f; sectP2.Y = m_iBackBufferH;
                PointFloat sectP3;
                sectP3.X = m_iBackBufferW; sectP3.Y = 0f;
                PointFloat sectP4;
                sectP4.X = m_iBackBufferW; sectP4.Y = m_iBackBufferH;
                PointFloat ip;
                // A segment with both ends outside that still enters the rectangle crosses two
                // edges, at least one of them top, right or bottom. Only those three are tested,
                // and if none reports a crossing the segment is invisible.
                if (LineIntersection(l1, l2, sectP1, sectP3, out ip))
                {
                    // TOP
                    ip.Y = 0;
                    // ip.Y is pinned to exactly 0 above. The endpoint above the top edge (smaller
                    // Y) is replaced. Otherwise the old l1 first moves to l2, so afterwards l1 is
                    // the top crossing and l2 the other endpoint, which can reverse the pair's
                    // order.
                    if (l1.Y < l2.Y)
                        l1 = ip; else { l2 = l1; l1 = ip; }
                    // The exit point is searched on the right, bottom and left edges from the new
                    // l1. If none is found, nothing is drawn.
                    if (LineIntersection(l1, l2, sectP3, sectP4, out ip))
                        l2 = ip;
                    else if (LineIntersection(l1, l2, sectP2, sectP4, out ip))
                        l2 = ip;
                    else if (LineIntersection(l1, l2, sectP2, sectP1, out ip))
                        l2 = ip;
                    else return true;
                    cantRender = false;
                }
                else if (LineIntersection(l1, l2, sectP3, sectP4, out ip))
                {
                    // RIGHT
                    ip.X = m_iBackBufferW;
                    // Same scheme for the right edge: l1 becomes the crossing at X =
                    // m_iBackBufferW and l2 the endpoint to its left. The exit is searched only on
                    // bottom and left, since top was already ruled out.
                    if (l1.X > l2.X)
                        l1 = ip; else { l2 = l1; l1 = ip; }
                    if (LineIntersection(l1, l2, sectP2, sectP4, out ip))
                        l2 = ip;
                    else if (LineIntersection(l1, l2, sectP2, sectP1, out ip))
                        l2 = ip;
                    else return true;
                    cantRender = false;
                }
                else if (LineIntersection(l1, l2, sectP2, sectP4, out ip))
                {
                    // BOTTOM
                    ip.Y = m_iBackBufferH;
                    // Only bottom and left remain. The endpoint below the bottom edge is replaced
                    // by the crossing at Y = m_iBackBufferH, then the other end is replaced by the
                    // left-edge crossing, which keeps the pair's order.
                    if (l2.Y > l1.Y)
                        l2 = ip; else { l1 = ip; }
                    if (LineIntersection(l1, l2, sectP2, sectP1, out ip))
                        if (l2.Y > l1.Y)
                            l1 = ip; else { l2 = ip; }
                    else return true;
                    cantRender = false;
                }
                else
                    cantRender = true; // both points are outside and vector is not visible
            }
            return cantRender;
        }

        /// <summary>
        /// Calculate triangles defining constant width dotted line with a value at each point
        /// </summary>
        /// <param name="points">point list</param>
        /// <param name="separateLines">true, if each point pair is individual line</param>
        /// <param name="width">width of line</param>
        /// <param name="appearance">appearance</param>
        /// <param name="dotDivider">dotted line divider</param>
        /// <param name="arrowMode">arrow point mode</param>
        /// <param name="values">value of each point</param>
        /// <returns></returns>
        private ValueVertex[] CreateDottedLineTriangles(PointFloat[] points, bool separateLines, float width, MarkerAppearance appearance, int dotDivider, ArrowPointMode arrowMode, float[] values)
        {
            // Value twin of the colour overload. It uses the same clipping and the same pair or
            // polyline reading, passes each segment its two endpoint values, and adds no corner
            // fill. values must be at least as long as points.
            int len = points.Length;

            System.Collections.Generic.List<ValueVertex> retVal = new System.Collections.Generic.List<ValueVertex>(len * dotDivider * 50);
            // Shared by all segments so the dash phase continues across them. It stays null if
            // every segment is clipped away.
            DottedStatus status = null;

            if (separateLines)
            {
                for (int i = 0; i < len / 2; i++)
                {
                    PointFloat l1 = points[i * 2];
                    PointFloat l2 = points[i * 2 + 1];

                    if (ClipToBackBuffer(ref l1, ref l2))
                        continue;

                    // Clipping may have moved l1 and l2, but the endpoint values of the unclipped
                    // points are still passed.
                    ValueVertex[] lVal = CreateDottedSegment(l1, l2, width, appearance, dotDivider, values[i * 2], values[i * 2 + 1], ref status);
                    retVal.AddRange(lVal);
                }
                return retVal.ToArray();
            }

            for (int i = 0; i < len - 1; i++)
            {
                PointFloat l1 = points[i];
                PointFloat l2 = points[i + 1];

                if (ClipToBackBuffer(ref l1, ref l2))
                    continue;

                ValueVertex[] lVal = CreateDottedSegment(l1, l2, width, appearance, dotDivider, values[i], values[i + 1], ref status);
                retVal.AddRange(lVal);
            }
            return retVal.ToArray();
        }

        /// <summary>
        /// Emits dash quads along start→end, resuming the phase held in status. The out parameters
        /// give the start edge of the first drawn dash and the end edge of the last one, and are
        /// used by the caller for corner fills.
        /// </summary>
        private SimpleVertex[] CreateDottedSegment(PointFloat start, PointFloat end, float width, MarkerAppearance appearance, int dotDivider, int color, ref DottedStatus status, out PointFloat startLeft, out PointFloat startRight, out PointFloat endLeft, out PointFloat endRight)
        {
            // The first call for a line allocates the state. Later calls resume from it: the
            // pattern index, the length of the current element already used, and the drawn or gap
            // flag.
            if (status == null)
                status = new DottedStatus();

            // The outs start as the default point and change only when a dash is emitted, so a
            // segment lying wholly in a gap hands back default corners.
            startLeft = new PointFloat();
            startRight = new PointFloat();
            endLeft = new PointFloat();
            endRight = new PointFloat();

            System.Collections.Generic.List<SimpleVertex> retList = new System.Collections.Generic.List<SimpleVertex>();

            // Create "dotted patterns" on vector basing on mode
            int[] divList = null;
            // Element lengths of the repeating pattern, scaled by dotDivider. Successive elements
            // alternate between drawn and skipped as joinM toggles. Example: Dotted with
            // dotDivider 2 gives 8, 8, and DashDot gives 12, 10, 2, 10. Any other appearance
            // leaves divList null, and no vertices are produced.
            switch (appearance)
            {
                case MarkerAppearance.BigDotted:
                    divList = new int[] { dotDivider * 16, dotDivider * 16 };
                    break;
                case MarkerAppearance.DashDot:
                case MarkerAppearance.DashDotDot:
                    divList = new int[] { dotDivider * 12, dotDivider * 10, dotDivider * 2, dotDivider * 10 };
                    break;
                case MarkerAppearance.SmallDotted:
                case MarkerAppearance.Dotted:
                    divList = new int[] { dotDivider * 4, dotDivider * 4 };
                    break;
                case MarkerAppearance.TinyDotted:
                    divList = new int[] { dotDivider, dotDivider };
                    break;
            }

            if (divList != null)
            {

                float distance = width / 2;

                // direction is normalised after its length is read, so start + n * direction lies
                // n units further along the segment.
                float rot = CalculateAngle(start.X, start.Y, end.X, end.Y);
                SharpDX.Vector2 direction = new SharpDX.Vector2(end.X - start.X, end.Y - start.Y);
                float vectLen = direction.Length();
                direction.Normalize();
                float dx;
                float dy;
                // Offsets to the two edges, each width/2 long, at rot minus cfPI_Per2 (dx, dy) for
                // the left edge and at rot plus cfPI_Per2 (dx2, dy2) for the right.
                dx = distance * (float)Math.Cos(rot - cfPI_Per2);
                dy = distance * (float)Math.Sin(rot - cfPI_Per2);
                float dx2 = distance * (float)Math.Cos(rot + cfPI_Per2);
                float dy2 = distance * (float)Math.Sin(rot + cfPI_Per2);

                PointFloat point1;
                PointFloat point2;
                PointFloat point1Right;
                PointFloat point2Right;

                // Distance walked from this segment's start; each pattern element advances it.
                float curPos = 0; // current position on vector
                bool moveToNext = true;
                // constant depending on display mode

                while (curPos < vectLen)
                {
                    //decide which constant depending on current position
                    float constant = divList[status.m_iStatus];

                    // m_iStart is the part of this element the previous segment already used, so
                    // only the rest is walked now. Example: element 4 with 2.5 used gives
                    // currConstant 1.5. Each step must move curPos forward, which requires
                    // positive pattern lengths, that is, dotDivider above zero.
                    float currConstant = constant - status.m_iStart; //adjust for the rest
                    status.m_iStart = 0; // reset

                    curPos += currConstant; // calculate position on vector
                    PointFloat startPoint = start; // stage left start point
                    PointFloat endPoint;
                    // The element fits inside the segment, so its end lies currConstant further
                    // on. start moves to endPoint after each step, so this offset counts from the
                    // previous step.
                    if (curPos < vectLen)
                    {
                        endPoint.X = start.X + currConstant * direction.X; // stage left end point
                        endPoint.Y = start.Y + currConstant * direction.Y;
                    }
                    else
                    {
                        // The element runs past the segment end: it is cut at end, the element is
                        // kept, and the used part is stored. Example: vectLen 10 with elements 4,
                        // 4 from zero: steps end at 4, 8, then 12; the third is cut at 10 and
                        // m_iStart = 4 - 2 = 2, so the next segment walks the remaining 2 first.
                        endPoint.X = end.X;
                        endPoint.Y = end.Y;

                        //do not change to next "pattern"
                        moveToNext = false;

                        status.m_iStart = constant - (curPos - vectLen);
                    }

                    // Only drawn elements emit vertices; a gap only moves start forward.
                    if (status.joinM) // Check, if new sign 
                    {

                        // calculate parallel vector points for left side
                        point1.X = startPoint.X + dx;
                        point1.Y = startPoint.Y + dy;

                        point2.X = endPoint.X + dx;
                        point2.Y = endPoint.Y + dy;

                        // calculate parallel vector points for right side
                        point1Right.X = startPoint.X + dx2;
                        point1Right.Y = startPoint.Y + dy2;

                        point2Right.X = endPoint.X + dx2;
                        point2Right.Y = endPoint.Y + dy2;

                        // The first dash emitted in this call defines the start edge handed back
                        // for corner fills.
                        if (retList.Count == 0)
                        {
                            startLeft = point1;
                            startRight = point1Right;
                        }
                        // A width of 1 or less emits the centre line as two vertices per dash
                        // instead of a quad, and leaves endLeft and endRight unset.
                        if (width <= 1f)
                        {
                            retList.Add(new SimpleVertex(startPoint.X, startPoint.Y, color));
                            retList.Add(new SimpleVertex(endPoint.X, endPoint.Y, color));
                        }
                        else
                        {
                            // Two triangles per dash: (left start, left end, right start) and
                            // (left end, right end, right start).
                            retList.Add(new SimpleVertex(point1.X, point1.Y, color));
                            retList.Add(new SimpleVertex(point2.X, point2.Y, color));
                            retList.Add(new SimpleVertex(point1Right.X, point1Right.Y, color));
                            retList.Add(new SimpleVertex(point2.X, point2.Y, color));
                            retList.Add(new SimpleVertex(point2Right.X, point2Right.Y, color));
                            retList.Add(new SimpleVertex(point1Right.X, point1Right.Y, color));

                            // Overwritten by every wide dash, so after the loop these hold the end
                            // edge of the last drawn dash.
                            endLeft = point2;
                            endRight = point2Right;
                        }
                    }
                    else
                    {
                        point2.X = endPoint.X + dx;
                        point2.Y = endPoint.Y + dy;

                        point1Right.X = startPoint.X + dx2;
                        point1Right.Y = startPoint.Y + dy2;

                        point2Right.X = endPoint.X + dx2;
                        point2Right.Y = endPoint.Y + dy2;
                    }

                    // The next step begins where this one ended.
                    start = endPoint;

                    // Moves to the next pattern element and flips between drawn and gap, wrapping
                    // the index to 0 after the last element. This is skipped when the element was
                    // cut at the segment end, so the next segment can finish it.
                    if (moveToNext) // Update the dotted pattern
                    {
                        status.joinM = !status.joinM;
                        status.m_iStatus += 1;
                        if (divList.Length <= status.m_iStatus)
                            status.m_iStatus = 0;
                    }
                }
            }
            return retList.ToArray();
        }

        /// <summary>
        /// Value-shaded twin of the colour overload. Appearances without a dash pattern produce no
        /// vertices.
        /// </summary>
        private ValueVertex[] CreateDottedSegment(PointFloat start, PointFloat end, float width, MarkerAppearance appearance, int dotDivider, float startValue, float endValue, ref DottedStatus status)
        {
            // Same state handling as the colour overload: a null status is created and then
            // resumed by later calls.
            if (status == null)
                status = new DottedStatus();

            System.Collections.Generic.List<ValueVertex> retList = new System.Collections.Generic.List<ValueVertex>();

            // create dotted on base of display mode
            int[] divList = null;
            // Same pattern table as the colour overload, written as an if chain. Other appearances
            // leave divList null.
            if (appearance == MarkerAppearance.BigDotted)
                divList = new int[] { dotDivider * 16, dotDivider * 16 };
            else if (appearance == MarkerAppearance.DashDot || appearance == MarkerAppearance.DashDotDot)
                divList = new int[] { dotDivider * 12, dotDivider * 10, dotDivider * 2, dotDivider * 10 };
            else if (appearance == MarkerAppearance.SmallDotted || appearance == MarkerAppearance.Dotted)
                divList = new int[] { dotDivider * 4, dotDivider * 4 };
            else if (appearance == MarkerAppearance.TinyDotted)
                divList = new int[] { dotDivider, dotDivider };

            if (divList != null)
            {

                float distance = width / 2;

                float rot = CalculateAngle(start.X, start.Y, end.X, end.Y);
                SharpDX.Vector2 direction = new SharpDX.Vector2(end.X - start.X, end.Y - start.Y);
                float vectLen = direction.Length();
                direction.Normalize();
                float dx;
                float dy;
                dx = distance * (float)Math.Cos(rot - cfPI_Per2);
                dy = distance * (float)Math.Sin(rot - cfPI_Per2);
                float dx2 = distance * (float)Math.Cos(rot + cfPI_Per2);
                float dy2 = distance * (float)Math.Sin(rot + cfPI_Per2);

                PointFloat point1;
                PointFloat point2;
                PointFloat point1Right;
                PointFloat point2Right;

                float curPos = 0; // current position on vector
                bool moveToNext = true;

                // constant depending on display mode
                while (curPos < vectLen)
                {
                    //decide which constant depending on current position
                    float constant = divList [ status.m_iStatus ];

                    float currConstant = constant - status.m_iStart; //adjust for the rest
                    status.m_iStart = 0; // reset

                    curPos += currConstant; // calculate position on vector
                    PointFloat startPoint = start; // stage left start point
                    PointFloat endPoint;
                    if (curPos < vectLen)
                    {
                        endPoint.X = start.X + currConstant * direction.X; // stage left end point
                        endPoint.Y = start.Y + currConstant * direction.Y;
                    }
                    else
                    {
                        endPoint.X = end.X;
                        endPoint.Y = end.Y;

                        if (status.m_iStart == constant)
                        {
                            //do change to next "pattern"
                            moveToNext = true;
                            status.m_iStart = 0;
                        }
                        else
                        {
                            //don't change to next "pattern"
                            moveToNext = false;
                            // Cut at the segment end: the element is kept and the used part
                            // recorded, as in the colour overload.
                            status.m_iStart = constant - (curPos - vectLen);
                        }
                    }

                    // Every drawn dash becomes a full quad whatever the width; this overload has
                    // no two-vertex mode for thin lines.
                    if (status.joinM) // Check if new sign 
                    {
                        // calculate parallel vector points for left side
                        point1.X = startPoint.X + dx;
                        point1.Y = startPoint.Y + dy;

                        point2.X = endPoint.X + dx;
                        point2.Y = endPoint.Y + dy;

                        // calculate parallel vector points for right side
                        point1Right.X = startPoint.X + dx2;
                        point1Right.Y = startPoint.Y + dy2;

                        point2Right.X = endPoint.X + dx2;
                        point2Right.Y = endPoint.Y + dy2;

                        // add both triangles to array
                        retList.Add(new ValueVertex(point1.X, point1.Y, startValue));
                        retList.Add(new ValueVertex(point2.X, point2.Y, startValue));
                        retList.Add(new ValueVertex(point1Right.X, point1Right.Y, startValue));


                        // The first triangle carries startValue on all three vertices and this one
                        // carries endValue on all three. Every dash of the segment gets the same
                        // two values whatever its position along the segment.
                        retList.Add(new ValueVertex(point2.X, point2.Y, endValue));
                        retList.Add(new ValueVertex(point2Right.X, point2Right.Y, endValue));
                        retList.Add(new ValueVertex(point1Right.X, point1Right.Y, endValue));
                    }


                    start = endPoint;

                    if (moveToNext) // Update the dotted pattern
                    {
                        status.joinM = !status.joinM;
                        status.m_iStatus += 1;
                        if (divList.Length <= status.m_iStatus)
                            status.m_iStatus = 0;
                    }
                }
            }

            return retList.ToArray();
        }

        /// <summary>
        /// Builds thick segments from independent point pairs. Each pair gets a round cap of fan
        /// triangles at its first point, and the last pair gets one more at its second point.
        /// </summary>
        private SimpleVertex[] CreateRoundCapLineTriangles(PointFloat[] points, float width, MarkerAppearance appearance, int dotDivider, ArrowPointMode arrowMode, int color, Tessellation tessellation, int[] colors)
        {
            int len = points.Length;
            int cc = color; //BGRA code

            // A missing or wrong-length colour array is replaced by one filled with color, so
            // colors has len entries below.
            if (colors == null || colors.Length != len)
            {
                colors = new int[len];
                for (int i = 0; i < len; i++)
                    colors[i] = cc;
            }

            float distance = width / 2;
            // Returns null, not an empty array, for fewer than two points.
            if (len < 2)
                return null;

            // Cap resolution grows with width as 4 + 2 * floor(sqrt(2 * width)). Example: width 1
            // gives 6 points, width 2 gives 8, width 8 gives 12.
            int ptsPerPt = 4 + 2 * (int)Math.Sqrt(width + width);
            SharpDX.Vector2 circlePoint = new SharpDX.Vector2(1, 0);

            SharpDX.Matrix sc = SharpDX.Matrix.Scaling(distance, distance, 0f);
            SharpDX.Matrix rot = SharpDX.Matrix.Identity;
            SharpDX.Vector2[] pts = new SharpDX.Vector2[ptsPerPt];
            // Each pass rotates the unit point (1,0) by i steps of 2π / ptsPerPt and scales it by
            // distance, giving ptsPerPt offsets on a circle of radius width/2. rot is set at the
            // end of each pass for the next one, so pts[0] uses the identity.
            for (int i = 0; i < ptsPerPt; i++)
            {
                pts[i] = circlePoint;
                pts[i] = SharpDX.Vector2.TransformCoordinate(pts[i], rot * sc);
                rot = SharpDX.Matrix.RotationZ((i+1) *2f * 3.1415927f / ptsPerPt);
            }

            // Pairs are (0,1), (2,3) and so on; an odd last point is ignored.
            int viewSegments = len / 2;

            // Exact vertex count at 3 vertices per triangle: 2 quad triangles per pair, ptsPerPt
            // fan triangles for each pair's start cap, and ptsPerPt more for the single end cap.
            // Example: 4 points at width 2 give ((2 * 2) + 3 * 8) * 3 = 84.
            SimpleVertex[] retVal = new SimpleVertex[((viewSegments * 2) + ((viewSegments + 1) * ptsPerPt)) * 3];


            PointFloat seg1P1 = new PointFloat();
            PointFloat seg2P1 = new PointFloat();

            PointFloat seg1P1o = new PointFloat();
            PointFloat seg1P2o = new PointFloat();
            PointFloat seg2P1o = new PointFloat();
            PointFloat seg2P2o = new PointFloat();

            // Starts at 0 and, for a zero-length pair, keeps the angle of the previous pair.
            float rotA = 0f;

            int c = 0;
            int storedCol1 = 0;
            int storedCol2 = 0;

            for (int i = 0; i < viewSegments; i ++)
            {
                seg1P1 = points[i * 2];
                seg2P1 = points[i * 2 + 1];

                storedCol1 = colors[i * 2];
                storedCol2 = colors[i * 2 + 1];

                // Start cap: a fan of triangles (centre, pts[j], pts[j + 1]) around the pair's
                // first point, with the last triangle wrapping back to pts[0].
                for (int j = 0; j < ptsPerPt; j++)
                {
                    retVal[c].X = seg1P1.X;
                    retVal[c].Y = seg1P1.Y;
                    retVal[c].Color = storedCol1;

                    c++;
                    retVal[c].X = seg1P1.X + pts[j].X;
                    retVal[c].Y = seg1P1.Y + pts[j].Y;
                    retVal[c].Color = storedCol1;

                    c++;
                    int next = j + 1;
                    if (j == ptsPerPt - 1)
                        next = 0;
                    retVal[c].X = seg1P1.X + pts[next].X;
                    retVal[c].Y = seg1P1.Y + pts[next].Y;
                    retVal[c].Color = storedCol1;
                    c++;
                }

                if (seg1P1.X != seg2P1.X || seg1P1.Y != seg2P1.Y)
                    rotA = CalculateAngle(seg1P1.X, seg1P1.Y, seg2P1.X, seg2P1.Y);

                float dx = distance * (float)Math.Cos(rotA - cfPI_Per2);
                float dy = distance * (float)Math.Sin(rotA - cfPI_Per2);
                seg1P1o.X = seg1P1.X + dx;
                seg1P1o.Y = seg1P1.Y + dy;
                seg2P1o.X = seg2P1.X + dx;
                seg2P1o.Y = seg2P1.Y + dy;

                dx = distance * (float)Math.Cos(rotA + cfPI_Per2);
                dy = distance * (float)Math.Sin(rotA + cfPI_Per2);
                seg1P2o.X = seg1P1.X + dx;
                seg1P2o.Y = seg1P1.Y + dy;
                seg2P2o.X = seg2P1.X + dx;
                seg2P2o.Y = seg2P1.Y + dy;

                // Quad body in the same two-triangle order as the solid builder. Start corners
                // take the first point's colour and end corners take the second point's.
                retVal[c].X = seg1P1o.X;
                retVal[c].Y = seg1P1o.Y;
                retVal[c].Color = storedCol1;
                c++;
                retVal[c].X = seg2P2o.X;
                retVal[c].Y = seg2P2o.Y;
                retVal[c].Color = storedCol2;
                c++;
                retVal[c].X = seg1P2o.X;
                retVal[c].Y = seg1P2o.Y;
                retVal[c].Color = storedCol1;
                c++;

                retVal[c].X = seg1P1o.X;
                retVal[c].Y = seg1P1o.Y;
                retVal[c].Color = storedCol1;
                c++;
                retVal[c].X = seg2P1o.X;
                retVal[c].Y = seg2P1o.Y;
                retVal[c].Color = storedCol2;
                c++;
                retVal[c].X = seg2P2o.X;
                retVal[c].Y = seg2P2o.Y;
                retVal[c].Color = storedCol2;
                c++;

                // Only the last pair gets an end cap, around its second point and in that point's
                // colour; the other pairs end at the quad edge.
                if (i == viewSegments - 1)
                {
                    //end cap
                    for (int j = 0; j < ptsPerPt; j++)
                    {
                        retVal[c].X = seg2P1.X;
                        retVal[c].Y = seg2P1.Y;
                        retVal[c].Color = storedCol2;
                        c++;
                        retVal[c].X = seg2P1.X + pts[j].X;
                        retVal[c].Y = seg2P1.Y + pts[j].Y;
                        retVal[c].Color = storedCol2;
                        c++;
                        int next = j + 1;
                        if (j == ptsPerPt - 1)
                            next = 0;
                        retVal[c].X = seg2P1.X + pts[next].X;
                        retVal[c].Y = seg2P1.Y + pts[next].Y;
                        retVal[c].Color = storedCol2;
                        c++;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Refills vertices with two triangles per point pair, using segmentRotations[k] for pair k
        /// and the four outline points from CalculateLineOutline. The array is reused when it
        /// already holds viewSegments * 6 entries and replaced otherwise, so a caller passing the
        /// same buffer each time gets it back filled without a new allocation.
        /// </summary>
        private void FillLineTriangles(ref SimpleVertex[] vertices, PointFloat[] points, float[] segmentRotations, float width, MarkerAppearance appearance, int dotDivider, ArrowPointMode arrowMode, int color, int[] colors)
        {
            int arrLen = points.Length;
            int cc = color; //BGRA code
            bool doColors = false;

            // A null colors array sets doColors, which here means every vertex keeps color. A
            // wrong-length array is replaced by one filled with color.
            if (colors == null)
            {
                doColors = true;
            }
            else if (colors.Length != points.Length)
            {
                colors = new int[arrLen];
                for (int i = 0; i < arrLen; i++)
                    colors[i] = cc;
            }

            float distance = width / 2;

            // Fewer than two points leave vertices null rather than empty.
            if (arrLen < 2)
            {
                vertices = null;
                return;
            }

            int viewSegments = arrLen / 2;


            // Six vertices per pair, with an odd last point ignored. Example: 7 points give 3
            // pairs and 18 vertices.
            int targetLen = viewSegments * 6;

            if (vertices == null || vertices.Length != targetLen)
                vertices = new SimpleVertex[targetLen]; // 2 triangles per rect

            PointFloat segP1A = new PointFloat();
            PointFloat segP1B = new PointFloat();
            PointFloat segP2A = new PointFloat();
            PointFloat segP2B = new PointFloat();

            int storedCol1 = cc;
            int storedCol2 = cc;

            int slotI11;
            int slotI12;

            int cnt = 0;

            for (int k = 0; k < viewSegments; k++)
            {
                slotI11 = k * 2;
                slotI12 = slotI11 + 1;
                //calculate our 4 outline points
                CalculateLineOutline(segmentRotations[k], distance, points[slotI11], points[slotI12], out segP1A, out segP1B, out segP2A, out segP2B);
                
                // Per-point colours are read only when an array was given: the first point's
                // colour goes to the start corners and the second point's to the end corners.
                if (!doColors)
                {
                    storedCol1 = colors[slotI11];
                    storedCol2 = colors[slotI12];
                }

                //create/fill line structure
                vertices[cnt].X = segP1A.X;
                vertices[cnt].Y = segP1A.Y;
                vertices[cnt].Color = storedCol1;
                cnt++;
                vertices[cnt].X = segP2B.X;
                vertices[cnt].Y = segP2B.Y;
                vertices[cnt].Color = storedCol2;
                cnt++;
                vertices[cnt].X = segP1B.X;
                vertices[cnt].Y = segP1B.Y;
                vertices[cnt].Color = storedCol1;
                cnt++;
            
                // The second triangle (P1A, P2A, P2B) shares the P1A-P2B diagonal with the first
                // (P1A, P2B, P1B), completing the quad.
                vertices[cnt].X = segP1A.X;
                vertices[cnt].Y = segP1A.Y;
                vertices[cnt].Color = storedCol1;
                cnt++;
                vertices[cnt].X = segP2A.X;
                vertices[cnt].Y = segP2A.Y;
                vertices[cnt].Color = storedCol2;
                cnt++;
                vertices[cnt].X = segP2B.X;
                vertices[cnt].Y = segP2B.Y;
                vertices[cnt].Color = storedCol2;
                cnt++;
            }
        }
    }
}

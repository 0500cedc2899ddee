/*
 * Turns point lists into vertex arrays for drawing lines into the back buffer. Each routine comes
 * in two versions: one builds jjkje vertices that carry an int color, the other builds jjkjf
 * vertices that carry a float value. The mtqjq overloads build solid polylines, with two triangles
 * per segment or a start/end pair for thin lines, and hand each segment's offset corners on to the
 * next segment. The mtqju overloads first clip each segment to the back-buffer rectangle with
 * mtrrq, then pass it to an mtqjv overload that cuts it into dashes from a scaled pattern. One
 * lhkmb instance is passed by ref through every mtqjv call made by a single mtqju call, so the
 * dash phase carries on across segment boundaries instead of restarting.
 */
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

internal partial class jjklj : RenderingEngineBase, jjknq
{
    /// <summary>
    /// Builds a solid polyline as a flat vertex list. Each segment gives either two centre-line
    /// vertices (lineWidth at most 1) or six vertices forming two triangles across the stroke.
    /// Returns null for fewer than two points. Each segment's corners are normally computed during
    /// the previous iteration as the "next" set and reused here. Only the first segment, and a
    /// segment restarted after a skipped near point, is computed from scratch.
    /// </summary>
    private jjkje[] mtqjq(PointFloat[] points, float lineWidth, jjkmw lineStyle, int patternScale, jjkmx joinStyle, jjkna capStyle, int color)
    {
        int length = points.Length;
        if (length < 2)
            return null;

        int segmentCount = length - 1;
        // Sized for the worst case of six vertices per segment and trimmed at the end. For
        // example, three points give 2 segments and 12 slots; with lineWidth 1 only 4 of them are
        // filled.
        jjkje[] vertices = new jjkje[segmentCount * 2 * 3];
        PointFloat segStart = new PointFloat();
        PointFloat segStartA = new PointFloat();
        PointFloat segStartB = new PointFloat();
        PointFloat segEnd = new PointFloat();
        PointFloat segEndA = new PointFloat();
        PointFloat segEndB = new PointFloat();
        PointFloat nextStart = new PointFloat();
        PointFloat nextStartA = new PointFloat();
        PointFloat nextStartB = new PointFloat();
        PointFloat nextEnd = new PointFloat();
        PointFloat nextEndA = new PointFloat();
        PointFloat nextEndB = new PointFloat();
        float angle = 0, nextAngle = 0;
        float halfWidth = lineWidth / 2f;
        float offsetX;
        float offsetY;
        int vertexIndex = 0;
        int vertexColor = color;
        float tolerance = 1;
        PointFloat lastPoint = new PointFloat();
        bool restartSegment = false;
        for (int index = 0; index < segmentCount; ++index)
        {
            if (index == 0)
            {
                lastPoint = points[0];
            }
            else
            {
                // A point within 1 unit of the last kept point on both X and Y, a square box rather
                // than a circle, does not start a segment; that segment starts at the last kept
                // point instead. For example, (10.5, 9.2) is passed over after (10, 10).
                if (points[index].X >= lastPoint.X - tolerance && points[index].X <= lastPoint.X + tolerance && points[index].Y >= lastPoint.Y - tolerance && points[index].Y <= lastPoint.Y + tolerance)
                    restartSegment = true;
                else
                    lastPoint = points[index];
            }

            bool isLast = index == segmentCount - 1;
            // A fresh computation is needed on the first segment and after a skipped point; in
            // every other case the corners were already prepared as the "next" set in the last
            // iteration.
            if (index == 0 || restartSegment)
            {
                // Starts from lastPoint rather than points[index], so when points[index] was
                // passed over, the segment runs from the last kept point straight to points[index
                // + 1].
                segStart = lastPoint;
                segEnd = points[index + 1];
                restartSegment = false;
                // A zero-length segment keeps the previous angle, which is initially 0, instead of
                // asking mttvc for an angle between two identical points.
                if (segStart.X != segEnd.X || segStart.Y != segEnd.Y)
                    angle = mttvc(segStart.X, segStart.Y, segEnd.X, segEnd.Y);
                // Side A uses angle minus cfPI_Per2 and side B uses angle plus cfPI_Per2. The two
                // offsets have length halfWidth and mirror each other about the segment direction.
                // The same offset is added to both ends, so each side runs parallel to the
                // segment.
                offsetX = halfWidth * (float)Math.Cos((double)(angle - cfPI_Per2));
                offsetY = halfWidth * (float)Math.Sin((double)(angle - cfPI_Per2));
                segStartA.X = segStart.X + offsetX;
                segStartA.Y = segStart.Y + offsetY;
                segEndA.X = segEnd.X + offsetX;
                segEndA.Y = segEnd.Y + offsetY;
                offsetX = halfWidth * (float)Math.Cos((double)(angle + cfPI_Per2));
                offsetY = halfWidth * (float)Math.Sin((double)(angle + cfPI_Per2));
                segStartB.X = segStart.X + offsetX;
                segStartB.Y = segStart.Y + offsetY;
                segEndB.X = segEnd.X + offsetX;
                segEndB.Y = segEnd.Y + offsetY;
            }
            else
            {
                // Reuses the corners prepared in the last iteration. Their start was the previous
                // segEnd, so consecutive segments share their centre point.
                angle = nextAngle;
                segStart = nextStart;
                segEnd = nextEnd;
                segStartA = nextStartA;
                segEndA = nextEndA;
                segStartB = nextStartB;
                segEndB = nextEndB;
            }

            // The following segment is prepared here because the reuse branch above depends on it.
            // On the last segment it is skipped, since points[index + 2] would be past the end of
            // the array.
            if (!isLast)
            {
                nextStart = segEnd;
                nextEnd = points[index + 2];
                // When the following segment has zero length, it keeps the current angle.
                if (nextEnd.X == nextStart.X && nextStart.Y == nextEnd.Y)
                    nextAngle = angle;
                else
                    nextAngle = mttvc(nextStart.X, nextStart.Y, nextEnd.X, nextEnd.Y);
                offsetX = halfWidth * (float)Math.Cos((double)(nextAngle - cfPI_Per2));
                offsetY = halfWidth * (float)Math.Sin((double)(nextAngle - cfPI_Per2));
                nextStartA.X = nextStart.X + offsetX;
                nextStartA.Y = nextStart.Y + offsetY;
                nextEndA.X = nextEnd.X + offsetX;
                nextEndA.Y = nextEnd.Y + offsetY;
                offsetX = halfWidth * (float)Math.Cos((double)(nextAngle + cfPI_Per2));
                offsetY = halfWidth * (float)Math.Sin((double)(nextAngle + cfPI_Per2));
                nextStartB.X = nextStart.X + offsetX;
                nextStartB.Y = nextStart.Y + offsetY;
                nextEndB.X = nextEnd.X + offsetX;
                nextEndB.Y = nextEnd.Y + offsetY;
            }

            // Widths of 1 or less emit only the two centre-line endpoints of each segment.
            if (lineWidth <= 1f)
            {
                vertices[vertexIndex].mtpzo = segStart.X;
                vertices[vertexIndex].mtpzp = segStart.Y;
                vertices[vertexIndex].mtpzj = vertexColor;
                ++vertexIndex;
                vertices[vertexIndex].mtpzo = segEnd.X;
                vertices[vertexIndex].mtpzp = segEnd.Y;
                vertices[vertexIndex].mtpzj = vertexColor;
                ++vertexIndex;
            }
            else
            {
                // The quad is covered by two triangles, (startA, endB, startB) and (startA, endA,
                // endB), which share the diagonal from startA to endB.
                vertices[vertexIndex].mtpzo = segStartA.X;
                vertices[vertexIndex].mtpzp = segStartA.Y;
                vertices[vertexIndex].mtpzj = vertexColor;
                ++vertexIndex;
                vertices[vertexIndex].mtpzo = segEndB.X;
                vertices[vertexIndex].mtpzp = segEndB.Y;
                vertices[vertexIndex].mtpzj = vertexColor;
                ++vertexIndex;
                vertices[vertexIndex].mtpzo = segStartB.X;
                vertices[vertexIndex].mtpzp = segStartB.Y;
                vertices[vertexIndex].mtpzj = vertexColor;
                ++vertexIndex;
                vertices[vertexIndex].mtpzo = segStartA.X;
                vertices[vertexIndex].mtpzp = segStartA.Y;
                vertices[vertexIndex].mtpzj = vertexColor;
                ++vertexIndex;
                vertices[vertexIndex].mtpzo = segEndA.X;
                vertices[vertexIndex].mtpzp = segEndA.Y;
                vertices[vertexIndex].mtpzj = vertexColor;
                ++vertexIndex;
                vertices[vertexIndex].mtpzo = segEndB.X;
                vertices[vertexIndex].mtpzp = segEndB.Y;
                vertices[vertexIndex].mtpzj = vertexColor;
                ++vertexIndex;
            }
        }

        // Trims the unused tail. Wide lines write six vertices for every segment, so nothing is
        // trimmed for them.
        Array.Resize<jjkje>(ref vertices, vertexIndex);
        return vertices;
    }

    /// <summary>
    /// Same polyline triangulation as the color overload, but it fills jjkjf vertices with a
    /// position and a float from values. It always emits six vertices per segment, whatever the
    /// width. values needs at least as many entries as points, because the last segment reads
    /// values[segmentCount].
    /// </summary>
    private jjkjf[] mtqjq(PointFloat[] points, float lineWidth, jjkmw lineStyle, int patternScale, jjkmx joinStyle, jjkna capStyle, float[] values)
    {
        int length = points.Length;
        if (length < 2)
            return null;

        int segmentCount = length - 1;
        jjkjf[] vertices = new jjkjf[segmentCount * 2 * 3];
        PointFloat segStart = new PointFloat();
        PointFloat segStartA = new PointFloat();
        PointFloat segStartB = new PointFloat();
        PointFloat segEnd = new PointFloat();
        PointFloat segEndA = new PointFloat();
        PointFloat segEndB = new PointFloat();
        PointFloat nextStart = new PointFloat();
        PointFloat nextStartA = new PointFloat();
        PointFloat nextStartB = new PointFloat();
        PointFloat nextEnd = new PointFloat();
        PointFloat nextEndA = new PointFloat();
        PointFloat nextEndB = new PointFloat();
        float angle = 0, nextAngle = 0;
        float halfWidth = lineWidth / 2f;
        float offsetX;
        float offsetY;
        int vertexIndex = 0;
        float tolerance = 1;
        PointFloat lastPoint = new PointFloat();
        bool restartSegment = false;
        for (int index = 0; index < segmentCount; ++index)
        {
            if (index == 0)
            {
                lastPoint = points[0];
            }
            else
            {
                if (points[index].X >= lastPoint.X - tolerance && points[index].X <= lastPoint.X + tolerance && points[index].Y >= lastPoint.Y - tolerance && points[index].Y <= lastPoint.Y + tolerance)
                    restartSegment = true;
                else
                    lastPoint = points[index];
            }

            bool isLast = index == segmentCount - 1;
            if (index == 0 || restartSegment)
            {
                segStart = lastPoint;
                segEnd = points[index + 1];
                restartSegment = false;
                if (segStart.X != segEnd.X || segStart.Y != segEnd.Y)
                    angle = mttvc(segStart.X, segStart.Y, segEnd.X, segEnd.Y);
                offsetX = halfWidth * (float)Math.Cos((double)(angle - cfPI_Per2));
                offsetY = halfWidth * (float)Math.Sin((double)(angle - cfPI_Per2));
                segStartA.X = segStart.X + offsetX;
                segStartA.Y = segStart.Y + offsetY;
                segEndA.X = segEnd.X + offsetX;
                segEndA.Y = segEnd.Y + offsetY;
                offsetX = halfWidth * (float)Math.Cos((double)(angle + cfPI_Per2));
                offsetY = halfWidth * (float)Math.Sin((double)(angle + cfPI_Per2));
                segStartB.X = segStart.X + offsetX;
                segStartB.Y = segStart.Y + offsetY;
                segEndB.X = segEnd.X + offsetX;
                segEndB.Y = segEnd.Y + offsetY;
            }
            else
            {
                angle = nextAngle;
                segStart = nextStart;
                segEnd = nextEnd;
                segStartA = nextStartA;
                segEndA = nextEndA;
                segStartB = nextStartB;
                segEndB = nextEndB;
            }

            if (!isLast)
            {
                nextStart = segEnd;
                nextEnd = points[index + 2];
                if (nextEnd.X == nextStart.X && nextStart.Y == nextEnd.Y)
                    nextAngle = angle;
                else
                    nextAngle = mttvc(nextStart.X, nextStart.Y, nextEnd.X, nextEnd.Y);
                offsetX = halfWidth * (float)Math.Cos((double)(nextAngle - cfPI_Per2));
                offsetY = halfWidth * (float)Math.Sin((double)(nextAngle - cfPI_Per2));
                nextStartA.X = nextStart.X + offsetX;
                nextStartA.Y = nextStart.Y + offsetY;
                nextEndA.X = nextEnd.X + offsetX;
                nextEndA.Y = nextEnd.Y + offsetY;
                offsetX = halfWidth * (float)Math.Cos((double)(nextAngle + cfPI_Per2));
                offsetY = halfWidth * (float)Math.Sin((double)(nextAngle + cfPI_Per2));
                nextStartB.X = nextStart.X + offsetX;
                nextStartB.Y = nextStart.Y + offsetY;
                nextEndB.X = nextEnd.X + offsetX;
                nextEndB.Y = nextEnd.Y + offsetY;
            }

            // Corners at the segment's start take values[index] and corners at its end take
            // values[index + 1], so the two ends of each quad carry their own point's value.
            vertices[vertexIndex].mtpzl.X = segStartA.X;
            vertices[vertexIndex].mtpzl.Y = segStartA.Y;
            vertices[vertexIndex].mtpzn = values[index];
            ++vertexIndex;
            vertices[vertexIndex].mtpzl.X = segEndB.X;
            vertices[vertexIndex].mtpzl.Y = segEndB.Y;
            vertices[vertexIndex].mtpzn = values[index + 1];
            ++vertexIndex;
            vertices[vertexIndex].mtpzl.X = segStartB.X;
            vertices[vertexIndex].mtpzl.Y = segStartB.Y;
            vertices[vertexIndex].mtpzn = values[index];
            ++vertexIndex;
            vertices[vertexIndex].mtpzl.X = segStartA.X;
            vertices[vertexIndex].mtpzl.Y = segStartA.Y;
            vertices[vertexIndex].mtpzn = values[index];
            ++vertexIndex;
            vertices[vertexIndex].mtpzl.X = segEndA.X;
            vertices[vertexIndex].mtpzl.Y = segEndA.Y;
            vertices[vertexIndex].mtpzn = values[index + 1];
            ++vertexIndex;
            vertices[vertexIndex].mtpzl.X = segEndB.X;
            vertices[vertexIndex].mtpzl.Y = segEndB.Y;
            vertices[vertexIndex].mtpzn = values[index + 1];
            ++vertexIndex;
        }

        Array.Resize<jjkjf>(ref vertices, vertexIndex);
        return vertices;
    }

    /// <summary>
    /// Builds a patterned line as jjkje vertices. With isPairs, points are read as independent
    /// (start, end) pairs and a trailing odd point is ignored; otherwise they form a connected
    /// polyline. Each segment is clipped by mtrrq and skipped when it lies wholly outside the back
    /// buffer. When colors is given it replaces color for each segment: colors[index * 2] for
    /// pairs, colors[index] for a polyline.
    /// </summary>
    private jjkje[] mtqju(PointFloat[] points, bool isPairs, float lineWidth, jjkmw lineStyle, int patternScale, jjkmx joinStyle, int color, int[] colors = null)
    {
        int length = points.Length;
        // This is only a capacity hint; the list grows if the dashes need more room.
        List<jjkje> vertices = new List<jjkje>(length * patternScale * 50);
        // Left null so the first mtqjv call creates it. The same instance then carries the pattern
        // index, the on/off flag and the leftover length from one segment to the next.
        lhkmb patternState = null;
        if (isPairs)
        {
            for (int index = 0; index < length / 2; ++index)
            {
                PointFloat start = points[index * 2];
                PointFloat end = points[index * 2 + 1];
                // mtrrq may shorten start and end in place. A true result means the segment lies
                // outside and is skipped, and patternState is not advanced for it.
                if (!mtrrq(ref start, ref end))
                {
                    if (colors != null)
                        color = colors[index * 2];

                    // The out corners are not used for independent pairs; only the polyline branch
                    // joins dashes.
                    jjkje[] segment = mtqjv(start, end, lineWidth, lineStyle, patternScale, color, ref patternState, out PointFloat dashStartA, out PointFloat dashStartB, out PointFloat dashEndA, out PointFloat dashEndB);
                    if (segment.Length != 0)
                        vertices.AddRange(segment);
                }
            }
        }
        else
        {
            // Hold the end edge of the previous surviving segment's last wide dash. They begin as
            // the default PointFloat.
            PointFloat prevEndA = new PointFloat();
            PointFloat prevEndB = new PointFloat();
            for (int index = 0; index < length - 1; ++index)
            {
                PointFloat start = points[index];
                PointFloat end = points[index + 1];
                if (!mtrrq(ref start, ref end))
                {
                    if (colors != null)
                        color = colors[index];

                    jjkje[] segment = mtqjv(start, end, lineWidth, lineStyle, patternScale, color, ref patternState, out PointFloat dashStartA, out PointFloat dashStartB, out PointFloat dashEndA, out PointFloat dashEndB);
                    if (segment.Length != 0)
                        vertices.AddRange(segment);

                    // Checks patternState.mtqlr as this mtqjv call left it, together with whether
                    // the new segment's first dash start edge (dashStartA to dashStartB) crosses
                    // the previous end edge. When both hold, the wedge between the two edges is
                    // filled with two triangles fanning out from the crossing point.
                    if (patternState.mtqlr && mttvo(dashStartA, dashStartB, prevEndA, prevEndB, out PointFloat intersection))
                    {
                        // Fields are assigned straight into the new array's elements, so jjkje is
                        // a value type. AddRange therefore copies the A-side triangle, and
                        // rewriting joint[1] and joint[2] for the B side leaves that copy intact.
                        jjkje[] joint = new jjkje[3];
                        joint[0].mtpzo = intersection.X;
                        joint[0].mtpzp = intersection.Y;
                        joint[0].mtpzj = color;
                        joint[1].mtpzj = color;
                        joint[2].mtpzj = color;
                        joint[1].mtpzo = prevEndA.X;
                        joint[1].mtpzp = prevEndA.Y;
                        joint[2].mtpzo = dashStartA.X;
                        joint[2].mtpzp = dashStartA.Y;
                        vertices.AddRange(joint);
                        joint[1].mtpzo = prevEndB.X;
                        joint[1].mtpzp = prevEndB.Y;
                        joint[2].mtpzo = dashStartB.X;
                        joint[2].mtpzp = dashStartB.Y;
                        vertices.AddRange(joint);
                    }

                    // Updated only for segments that survive clipping, so a skipped segment leaves
                    // the previous end edge in place for the next joint. After a segment whose
                    // call drew no wide dash, these become the default PointFloat.
                    prevEndA = dashEndA;
                    prevEndB = dashEndB;
                }
            }
        }

        return vertices.ToArray();
    }

    /// <summary>
    /// Clips the segment from start to end to the back-buffer rectangle, 0 to m_iBackBufferW by 0
    /// to m_iBackBufferH, and rewrites the endpoints through ref. Returns true when the segment
    /// should be skipped and false when the possibly shortened segment is to be drawn. Edge
    /// crossings come from mttvo, tested against the four border edges.
    /// </summary>
    private bool mtrrq(ref PointFloat start, ref PointFloat end)
    {
        // The bounds are inclusive, so a point lying on the border counts as inside.
        bool startInside = start.X >= 0f && start.X <= m_iBackBufferW && start.Y >= 0f && start.Y <= m_iBackBufferH;
        bool endInside = end.X >= 0f && end.X <= m_iBackBufferW && end.Y >= 0f && end.Y <= m_iBackBufferH;
        bool outside = false;
        if (startInside & endInside)
        {
            outside = false;
        }
        else if (startInside | endInside)
        {
            PointFloat topLeft = new PointFloat();
            topLeft.X = 0.0f;
            topLeft.Y = 0.0f;
            PointFloat bottomLeft = new PointFloat();
            bottomLeft.X = 0.0f;
            bottomLeft.Y = (float)m_iBackBufferH;
            PointFloat topRight = new PointFloat();
            topRight.X = (float)m_iBackBufferW;
            topRight.Y = 0.0f;
            PointFloat bottomRight = new PointFloat();
            bottomRight.X = (float)m_iBackBufferW;
            bottomRight.Y = (float)m_iBackBufferH;
            PointFloat inters;
            // Only one endpoint is inside. The && chain short-circuits, so inters holds the
            // crossing with the first edge, in the order top, right, bottom, left, that mttvo
            // reports. If no edge is crossed, the segment is skipped.
            if (!mttvo(start, end, topLeft, topRight, out inters) && !mttvo(start, end, topRight, bottomRight, out inters) && (!mttvo(start, end, bottomLeft, bottomRight, out inters) && !mttvo(start, end, bottomLeft, topLeft, out inters)))
                return true;
            // The inside endpoint is kept and the outside one is replaced. For example, with a 100
            // by 100 buffer, start (50, 50) and end (50, 150) miss the top and right edges and
            // become (50, 50) to the bottom crossing (50, 100).
            if (startInside)
                end = inters;
            else
                start = inters;
            outside = false;
        }
        else
        {
            // Both endpoints are outside, but the segment can still pass through the rectangle,
            // entering by one edge and leaving by another. The top, right and bottom edges are
            // tried in turn for the first crossing.
            PointFloat topLeft = new PointFloat();
            topLeft.X = 0.0f;
            topLeft.Y = 0.0f;
            PointFloat bottomLeft = new PointFloat();
            bottomLeft.X = 0.0f;
            bottomLeft.Y = (float)m_iBackBufferH;
            PointFloat topRight = new PointFloat();
            topRight.X = (float)m_iBackBufferW;
            topRight.Y = 0.0f;
            PointFloat bottomRight = new PointFloat();
            bottomRight.X = (float)m_iBackBufferW;
            bottomRight.Y = (float)m_iBackBufferH;
            PointFloat inters;
            if (mttvo(start, end, topLeft, topRight, out inters))
            {
                inters.Y = 0.0f;
                // The top crossing becomes start. If the original end was the endpoint above the
                // buffer, the original start moves into end, so the returned segment may run in
                // the reverse direction.
                if (start.Y < end.Y)
                {
                    start = inters;
                }
                else
                {
                    end = start;
                    start = inters;
                }

                // The second crossing is searched on the shortened segment, first on the right
                // edge, then the bottom, then the left. It becomes end; if none is found, the
                // segment is skipped.
                if (mttvo(start, end, topRight, bottomRight, out inters))
                {
                    end = inters;
                }
                else
                {
                    if (!mttvo(start, end, bottomLeft, bottomRight, out inters))
                    {
                        if (!mttvo(start, end, bottomLeft, topLeft, out inters))
                            return true;
                    }

                    end = inters;
                }

                outside = false;
            }
            else if (mttvo(start, end, topRight, bottomRight, out inters))
            {
                // Same scheme starting from the right edge. The crossing is snapped onto X =
                // m_iBackBufferW and becomes start, and the endpoint not beyond the right edge is
                // kept as end. The bottom and then the left edge must supply the second crossing.
                inters.X = (float)m_iBackBufferW;
                if (start.X > end.X)
                {
                    start = inters;
                }
                else
                {
                    end = start;
                    start = inters;
                }

                if (mttvo(start, end, bottomLeft, bottomRight, out inters))
                {
                    end = inters;
                }
                else
                {
                    if (!mttvo(start, end, bottomLeft, topLeft, out inters))
                        return true;
                    end = inters;
                }

                outside = false;
            }
            else if (mttvo(start, end, bottomLeft, bottomRight, out inters))
            {
                // The bottom crossing is snapped onto Y = m_iBackBufferH and replaces whichever
                // endpoint has the larger Y, without swapping. The left edge must then supply the
                // other crossing, which replaces the remaining outside endpoint; otherwise the
                // segment is skipped.
                inters.Y = (float)m_iBackBufferH;
                if (end.Y > start.Y)
                    end = inters;
                else
                    start = inters;

                if (mttvo(start, end, bottomLeft, topLeft, out inters))
                {
                    if (end.Y > start.Y)
                        start = inters;
                    else
                        end = inters;
                }
                else
                    return true;

                outside = false;
            }
            else
                outside = true;
        }

        // Returns false whenever a visible part was found. It is true only when neither endpoint
        // is inside and none of the top, right or bottom edges is crossed.
        return outside;
    }

    /// <summary>
    /// Value-carrying counterpart of the color mtqju, with the same pair or polyline walk and the
    /// same clipping but no joint triangles between dashes. Values are read per point: values[index
    /// * 2] and values[index * 2 + 1] for pairs, values[index] and values[index + 1] for a
    /// polyline. Clipping moves the endpoints but not their values.
    /// </summary>
    private jjkjf[] mtqju(PointFloat[] points, bool isPairs, float lineWidth, jjkmw lineStyle, int patternScale, jjkmx joinStyle, float[] values)
    {
        int length = points.Length;
        List<jjkjf> vertices = new List<jjkjf>(length * patternScale * 50);
        lhkmb patternState = null;
        if (isPairs)
        {
            for (int index = 0; index < length / 2; ++index)
            {
                PointFloat start = points[index * 2];
                PointFloat end = points[index * 2 + 1];
                if (!mtrrq(ref start, ref end))
                {
                    jjkjf[] segment = mtqjv(start, end, lineWidth, lineStyle, patternScale, values[index * 2], values[index * 2 + 1], ref patternState);
                    vertices.AddRange(segment);
                }
            }
        }
        else
        {
            for (int index = 0; index < length - 1; ++index)
            {
                PointFloat start = points[index];
                PointFloat end = points[index + 1];
                if (!mtrrq(ref start, ref end))
                {
                    jjkjf[] segment = mtqjv(start, end, lineWidth, lineStyle, patternScale, values[index], values[index + 1], ref patternState);
                    vertices.AddRange(segment);
                }
            }
        }

        return vertices.ToArray();
    }

    /// <summary>
    /// Cuts one segment into dashes using a pattern chosen by lineStyle and scaled by patternScale,
    /// and emits vertices only for the drawn phases. In patternState, mtqlq indexes the current
    /// pattern entry, mtqlr says whether that entry is drawn, and mtqls is how much of it an
    /// earlier segment already covered. The out corners give the first drawn dash's start edge and
    /// the last drawn wide dash's end edge. All four stay default when nothing is drawn, and the
    /// end pair also stays default when lineWidth is at most 1.
    /// </summary>
    private jjkje[] mtqjv(
      PointFloat start,
      PointFloat end,
      float lineWidth,
      jjkmw lineStyle,
      int patternScale,
      int color,
      ref lhkmb patternState,
      out PointFloat dashStartA,
      out PointFloat dashStartB,
      out PointFloat dashEndA,
      out PointFloat dashEndB)
    {
        if (patternState == null)
            patternState = new lhkmb();

        dashStartA = new PointFloat();
        dashStartB = new PointFloat();
        dashEndA = new PointFloat();
        dashEndB = new PointFloat();
        List<jjkje> vertices = new List<jjkje>();
        int[] pattern = null;
        // Pattern entries are run lengths that alternate between drawn and skipped. With
        // patternScale 2, mtska gives 32-unit runs and mtskb or mtskc give 24, 20, 4, 20. Any
        // other style leaves pattern null, and the method returns an empty array.
        switch (lineStyle)
        {
            case jjkmw.mtska:
                pattern = new int[2] { patternScale * 16, patternScale * 16 };
                break;
            case jjkmw.mtskb:
            case jjkmw.mtskc:
                pattern = new int[4] { patternScale * 12, patternScale * 10, patternScale * 2, patternScale * 10 };
                break;
            case jjkmw.mtsjy:
            case jjkmw.mtsjz:
                pattern = new int[2] { patternScale * 4, patternScale * 4 };
                break;
            case jjkmw.mtskd:
                pattern = new int[2] { patternScale, patternScale };
                break;
        }

        if (pattern != null)
        {
            float halfWidth = lineWidth / 2f;
            // direction is normalized, so step * direction moves exactly step units along the
            // segment.
            float angle = mttvc(start.X, start.Y, end.X, end.Y);
            SharpDX.Vector2 direction = new SharpDX.Vector2(end.X - start.X, end.Y - start.Y);
            float length = direction.Length();
            direction.Normalize();
            float offsetAX = halfWidth * (float)Math.Cos((double)(angle - cfPI_Per2));
            float offsetAY = halfWidth * (float)Math.Sin((double)(angle - cfPI_Per2));
            float offsetBX = halfWidth * (float)Math.Cos((double)(angle + cfPI_Per2));
            float offsetBY = halfWidth * (float)Math.Sin((double)(angle + cfPI_Per2));
            float distance = 0.0f;
            bool advancePattern = true;
            // Worked example with pattern {16, 16}, no carry and a 20-unit segment. The first pass
            // covers 16 units and advances the pattern. The second pass reaches distance 32,
            // clamps the dash end to end, keeps the pattern index and stores mtqls = 16 - 12 = 4.
            // The next segment's first step is therefore 12, which finishes that entry.
            while (distance < length)
            {
                float dashLength = (float)pattern[patternState.mtqlq];
                // step is the rest of the current entry. mtqls is cleared at once, so the carry
                // shortens only the first dash of this segment.
                float step = dashLength - patternState.mtqls;
                patternState.mtqls = 0.0f;
                distance += step;
                PointFloat dashStart = start;
                PointFloat dashEnd = new PointFloat();
                if (distance < length)
                {
                    dashEnd.X = start.X + step * direction.X;
                    dashEnd.Y = start.Y + step * direction.Y;
                }
                else
                {
                    dashEnd.X = end.X;
                    dashEnd.Y = end.Y;
                    advancePattern = false;
                    // The entry is not finished, so advancePattern stays false to keep the index
                    // and phase. mtqls records the part this segment already covered, and the loop
                    // ends because distance has reached length.
                    patternState.mtqls = dashLength - (distance - length);
                }

                // Off phases emit nothing and only move start forward.
                if (patternState.mtqlr)
                {
                    PointFloat startA = new PointFloat();
                    startA.X = dashStart.X + offsetAX;
                    startA.Y = dashStart.Y + offsetAY;
                    PointFloat endA = new PointFloat();
                    endA.X = dashEnd.X + offsetAX;
                    endA.Y = dashEnd.Y + offsetAY;
                    PointFloat startB = new PointFloat();
                    startB.X = dashStart.X + offsetBX;
                    startB.Y = dashStart.Y + offsetBY;
                    PointFloat endB = new PointFloat();
                    endB.X = dashEnd.X + offsetBX;
                    endB.Y = dashEnd.Y + offsetBY;
                    // Set only for the first drawn dash, so after the loop these hold the first
                    // drawn dash's start edges.
                    if (vertices.Count == 0)
                    {
                        dashStartA = startA;
                        dashStartB = startB;
                    }
                    // Thin lines emit the centre-line endpoints as a pair and leave dashEndA and
                    // dashEndB unset.
                    if (lineWidth <= 1f)
                    {
                        vertices.Add(new jjkje(dashStart.X, dashStart.Y, color));
                        vertices.Add(new jjkje(dashEnd.X, dashEnd.Y, color));
                    }
                    else
                    {
                        // The quad is emitted as two triangles, (startA, endA, startB) and (endA,
                        // endB, startB). dashEndA and dashEndB are overwritten by every drawn
                        // dash, so after the loop they hold the last one's end edge.
                        vertices.Add(new jjkje(startA.X, startA.Y, color));
                        vertices.Add(new jjkje(endA.X, endA.Y, color));
                        vertices.Add(new jjkje(startB.X, startB.Y, color));
                        vertices.Add(new jjkje(endA.X, endA.Y, color));
                        vertices.Add(new jjkje(endB.X, endB.Y, color));
                        vertices.Add(new jjkje(startB.X, startB.Y, color));
                        dashEndA = endA;
                        dashEndB = endB;
                    }
                }

                // The next dash starts where this one ended, along the same direction.
                start = dashEnd;
                if (advancePattern)
                {
                    patternState.mtqlr = !patternState.mtqlr;
                    ++patternState.mtqlq;
                    if (pattern.Length <= patternState.mtqlq)
                        patternState.mtqlq = 0;
                }
            }
        }
        return vertices.ToArray();
    }

    /// <summary>
    /// Value counterpart of the color mtqjv, with the same dash walk and shared patternState. It
    /// always emits two triangles per drawn dash and has no out corners. Its style test is an
    /// if-chain covering only mtska, mtskb, mtsjy and mtskd, so mtskc and mtsjz produce no vertices
    /// here.
    /// </summary>
    private jjkjf[] mtqjv(PointFloat start, PointFloat end, float lineWidth, jjkmw lineStyle, int patternScale, float startValue, float endValue, ref lhkmb patternState)
    {
        if (patternState == null)
            patternState = new lhkmb();

        List<jjkjf> vertices = new List<jjkjf>();
        int[] pattern = null;
        if (lineStyle == jjkmw.mtska)
            pattern = new int[2] { patternScale * 16, patternScale * 16 };
        else if (lineStyle == jjkmw.mtskb)
            pattern = new int[4] { patternScale * 12, patternScale * 10, patternScale * 2, patternScale * 10 };
        else if (lineStyle == jjkmw.mtsjy)
            pattern = new int[2] { patternScale * 4, patternScale * 4 };
        else if (lineStyle == jjkmw.mtskd)
            pattern = new int[2] { patternScale, patternScale };

        if (pattern != null)
        {
            float halfWidth = lineWidth / 2f;
            float angle = mttvc(start.X, start.Y, end.X, end.Y);
            SharpDX.Vector2 direction = new SharpDX.Vector2(end.X - start.X, end.Y - start.Y);
            float length = direction.Length();
            direction.Normalize();
            float offsetAX = halfWidth * (float)Math.Cos((double)(angle - cfPI_Per2));
            float offsetAY = halfWidth * (float)Math.Sin((double)(angle - cfPI_Per2));
            float offsetBX = halfWidth * (float)Math.Cos((double)(angle + cfPI_Per2));
            float offsetBY = halfWidth * (float)Math.Sin((double)(angle + cfPI_Per2));
            float distance = 0.0f;
            bool advancePattern = true;
            while (distance < length)
            {
                float dashLength = (float)pattern[patternState.mtqlq];
                float step = dashLength - patternState.mtqls;
                patternState.mtqls = 0.0f;
                distance += step;
                PointFloat dashStart = start;
                PointFloat dashEnd = new PointFloat();
                if (distance < length)
                {
                    dashEnd.X = start.X + step * direction.X;
                    dashEnd.Y = start.Y + step * direction.Y;
                }
                else
                {
                    dashEnd.X = end.X;
                    dashEnd.Y = end.Y;
                    if (patternState.mtqls == dashLength)
                    {
                        advancePattern = true;
                        patternState.mtqls = 0.0f;
                    }
                    else
                    {
                        advancePattern = false;
                        patternState.mtqls = dashLength - (distance - length);
                    }
                }

                if (patternState.mtqlr)
                {
                    PointFloat startA = new PointFloat();
                    startA.X = dashStart.X + offsetAX;
                    startA.Y = dashStart.Y + offsetAY;
                    PointFloat endA = new PointFloat();
                    endA.X = dashEnd.X + offsetAX;
                    endA.Y = dashEnd.Y + offsetAY;
                    PointFloat startB = new PointFloat();
                    startB.X = dashStart.X + offsetBX;
                    startB.Y = dashStart.Y + offsetBY;
                    PointFloat endB = new PointFloat();
                    endB.X = dashEnd.X + offsetBX;
                    endB.Y = dashEnd.Y + offsetBY;
                    // The first triangle gets startValue on all three corners and the second gets
                    // endValue. Every dash therefore carries the segment's start and end values
                    // rather than values taken at its own position.
                    vertices.Add(new jjkjf(startA.X, startA.Y, startValue));
                    vertices.Add(new jjkjf(endA.X, endA.Y, startValue));
                    vertices.Add(new jjkjf(startB.X, startB.Y, startValue));
                    vertices.Add(new jjkjf(endA.X, endA.Y, endValue));
                    vertices.Add(new jjkjf(endB.X, endB.Y, endValue));
                    vertices.Add(new jjkjf(startB.X, startB.Y, endValue));
                }

                start = dashEnd;
                if (advancePattern)
                {
                    patternState.mtqlr = !patternState.mtqlr;
                    ++patternState.mtqlq;
                    if (pattern.Length <= patternState.mtqlq)
                        patternState.mtqlq = 0;
                }
            }
        }
        return vertices.ToArray();
    }
}

/*
 * Turns a polyline, or a list of separate point pairs, into triangle-list vertex arrays that draw
 * a thick line. There are four variants: round or bevel joins, each writing either per-vertex
 * colors or per-vertex scalar values. Each variant offsets a segment's two endpoints by half the
 * line width along the segment's perpendicular and emits the resulting quad as two triangles. The
 * round variants also put a fan-triangulated disk of radius halfWidth at joints and, when asked,
 * at caps; the bevel variants fill each joint with two triangles. In strip mode each pass
 * precomputes the next segment's geometry, and the following pass reuses it.
 */
using System;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using Matrix = SharpDX.Matrix;
using Vector2 = SharpDX.Vector2;

internal partial class ChartRenderingEngine : RenderingEngineBase, IChartRenderingEngine
{
    /// <summary>
    /// Builds a round-joined line as ColorVertex triangles. With isLineList false, consecutive
    /// points form connected segments and every inner joint gets a disk. With isLineList true,
    /// points are taken in pairs (0–1, 2–3, …) as independent segments. Returns null for fewer than
    /// two points. Each segment's color runs from colors[i] at its start corners to colors[i + 1]
    /// at its end corners.
    /// </summary>
    private ColorVertex[] TriangulateRoundLine(PointFloat[] points, bool isLineList, float lineWidth, LinePatternKind pattern, int patternFactor, LineJoinKind joinKind, int defaultColor, LineCapKind capKind, bool roundEndCap, bool roundStartCap, int[] colors)
    {
        int pointCount = points.Length;
        int fallbackColor = defaultColor;
        // A null colors array, or one whose length differs from points, is replaced by an array
        // filled with defaultColor. This keeps every later colors[i + 1] read in range.
        if (colors == null || colors.Length != points.Length)
        {
            colors = new int[pointCount];
            for (int index = 0; index < pointCount; index++)
            {
                colors[index] = fallbackColor;
            }
        }
        float halfWidth = lineWidth / 2f;
        // With zero or one point there is no segment, so null is returned rather than an empty
        // array; callers must handle null.
        if (pointCount < 2)
        {
            return null;
        }
        // The number of disk triangles grows with the square root of the width: 4 +
        // 2·floor(sqrt(2·lineWidth)). Example: lineWidth 8 gives sqrt(16) = 4 and 12 segments;
        // lineWidth 1 gives floor(1.41) = 1 and 6 segments; any width below 0.5 gives the minimum
        // of 4.
        int circleSegments = 4 + 2 * (int)Math.Sqrt(lineWidth + lineWidth);
        Vector2 unitVector = new Vector2(1f, 0f);
        // The disk offsets are built once and shared by every disk. SharpDX multiplies row
        // vectors, so rotation * scaling rotates (1, 0) first and then scales it by halfWidth. The
        // zero z scale has no effect because only X and Y are read.
        Matrix scaling = Matrix.Scaling(halfWidth, halfWidth, 0f);
        Matrix rotation = Matrix.Identity;
        Vector2[] circleOffsets = new Vector2[circleSegments];
        // Entry k becomes halfWidth·(cos θk, sin θk) with θk = 2πk/circleSegments. The rotation is
        // updated after it is used, so entry 0 uses the identity. Example: 8 segments and
        // halfWidth 4 give entry 2 = (0, 4).
        for (int segment = 0; segment < circleSegments; segment++)
        {
            circleOffsets[segment] = unitVector;
            circleOffsets[segment] = Vector2.TransformCoordinate(circleOffsets[segment], rotation * scaling);
            rotation = Matrix.RotationZ((segment + 1) * 2f * 3.1415927f / circleSegments);
        }
        // Strip segment count. In line-list mode only every second one of these is drawn, because
        // the loop steps by two.
        int segmentCount = pointCount - 1;
        int triangleCount;
        // Triangle budget. Line list: two triangles per pair, which equals pointCount for an even
        // count, plus one disk per pair for each round cap. Strip: two per segment plus one disk
        // per inner joint; a round end cap adds a disk at the last point and a round start cap one
        // at the first. Example: 4 points, 8 disk segments, no caps: 3·2 + 2·8 = 22 triangles, 66
        // vertices.
        if (isLineList)
        {
            triangleCount = pointCount;
            if (roundEndCap)
            {
                triangleCount += pointCount / 2 * circleSegments;
            }
            if (roundStartCap)
            {
                triangleCount += pointCount / 2 * circleSegments;
            }
        }
        else
        {
            triangleCount = segmentCount * 2 + (segmentCount - 1) * circleSegments;
            if (roundEndCap)
            {
                // This assignment replaces the count rather than adding to it; the result is the
                // count above plus exactly one disk, for the end point.
                triangleCount = segmentCount * 2 + segmentCount * circleSegments;
            }
            if (roundStartCap)
            {
                triangleCount += circleSegments;
            }
        }
        // Three vertices per triangle. The array is trimmed to vertexIndex at the end, so a budget
        // larger than what is written costs only memory.
        ColorVertex[] vertices = new ColorVertex[triangleCount * 3];
        // These hold the current segment's endpoints and corners, then the same for the following
        // segment, which strip mode computes one pass ahead. An outer corner is the point plus the
        // perpendicular offset; an inner corner is the point minus it.
        PointFloat start = default(PointFloat);
        PointFloat startOuter = default(PointFloat);
        PointFloat startInner = default(PointFloat);
        PointFloat end = default(PointFloat);
        PointFloat endOuter = default(PointFloat);
        PointFloat endInner = default(PointFloat);
        PointFloat nextStart = default(PointFloat);
        PointFloat nextStartOuter = default(PointFloat);
        PointFloat nextStartInner = default(PointFloat);
        PointFloat nextEnd = default(PointFloat);
        PointFloat nextEndOuter = default(PointFloat);
        PointFloat nextEndInner = default(PointFloat);
        // angle and nextAngle persist across passes. A zero-length segment keeps the previous
        // value instead of calling Atan2 on (0, 0).
        float angle = 0f;
        float nextAngle = 0f;
        bool isLastSegment = false;
        int vertexIndex = 0;
        int startColor = 0;
        int endColor = 0;
        int lastIndex = points.Length - 1;
        // Exact float comparison of the first and last point. In this color variant isClosed only
        // appears together with roundEndCap, so a closed strip gets no end disk unless roundEndCap
        // is set.
        bool isClosed = points[0].X == points[lastIndex].X && points[0].Y == points[lastIndex].Y;
        int lastSegmentIndex = segmentCount - 1;
        // In line-list mode every pair is treated as a last segment. No next-segment geometry is
        // precomputed, and the end disk depends only on roundEndCap.
        if (isLineList)
        {
            isLastSegment = true;
        }
        int colorCount = colors.Length;
        for (int i = 0; i < segmentCount; i++)
        {
            bool isNewSegment;
            // In strip mode only pass 0 builds geometry from points. Later passes take over what
            // the previous pass precomputed.
            if (!isLineList)
            {
                isNewSegment = i == 0;
                isLastSegment = i == lastSegmentIndex;
            }
            else
            {
                isNewSegment = true;
            }
            // Guards the colors[i + 1] read. Because colors was normalized to points.Length above,
            // the guard holds for every i below segmentCount.
            if (colorCount <= i + 1)
            {
                break;
            }
            if (isNewSegment)
            {
                start = points[i];
                end = points[i + 1];
                startColor = colors[i];
                endColor = colors[i + 1];
                // The start cap is a full disk centred on the start point, colored with endColor
                // (the segment's second color). In strip mode it is drawn once, at the first
                // point; in line-list mode it is drawn at the first point of every pair.
                if (roundStartCap)
                {
                    // Fan triangle k is (centre, offset k, offset k + 1). The last triangle wraps
                    // back to offset 0 so the disk closes.
                    for (int k = 0; k < circleSegments; k++)
                    {
                        vertices[vertexIndex].X = start.X;
                        vertices[vertexIndex].Y = start.Y;
                        vertices[vertexIndex].Color = endColor;
                        vertexIndex++;
                        vertices[vertexIndex].X = start.X + circleOffsets[k].X;
                        vertices[vertexIndex].Y = start.Y + circleOffsets[k].Y;
                        vertices[vertexIndex].Color = endColor;
                        vertexIndex++;
                        int nextK = k + 1;
                        if (k == circleSegments - 1)
                        {
                            nextK = 0;
                        }
                        vertices[vertexIndex].X = start.X + circleOffsets[nextK].X;
                        vertices[vertexIndex].Y = start.Y + circleOffsets[nextK].Y;
                        vertices[vertexIndex].Color = endColor;
                        vertexIndex++;
                    }
                }
                // Leaves angle unchanged for coincident points. A first segment of zero length
                // therefore uses angle 0 and is widened vertically.
                if (start.X != end.X || start.Y != end.Y)
                {
                    float dx = end.X - start.X;
                    angle = (float)Math.Atan2(end.Y - start.Y, dx);
                }
                // These are sin(angle) and cos(angle). The offset is
                // halfWidth·(sin a, −cos a), perpendicular to the segment direction. Example: a =
                // 0 gives (0, −halfWidth), so a horizontal segment is widened by halfWidth
                // downwards and upwards.
                float offsetX = halfWidth * (float)Math.Sin(angle);
                float offsetY = (0f - halfWidth) * (float)Math.Cos(angle);
                // "Outer" and "inner" only name the +offset and −offset sides. Which side is left
                // or right on screen depends on the axis orientation.
                startOuter.X = start.X + offsetX;
                startOuter.Y = start.Y + offsetY;
                endOuter.X = end.X + offsetX;
                endOuter.Y = end.Y + offsetY;
                startInner.X = start.X - offsetX;
                startInner.Y = start.Y - offsetY;
                endInner.X = end.X - offsetX;
                endInner.Y = end.Y - offsetY;
            }
            else
            {
                // Takes the geometry computed one pass earlier. The start color carries over from
                // the previous end color, so color stays continuous across the joint.
                angle = nextAngle;
                start = nextStart;
                end = nextEnd;
                startOuter = nextStartOuter;
                endOuter = nextEndOuter;
                startInner = nextStartInner;
                endInner = nextEndInner;
                startColor = endColor;
                endColor = colors[i + 1];
            }
            // Precomputes the segment from end to points[i + 2]. The last segment skips this
            // because points[i + 2] would be past the array.
            if (!isLastSegment && !isLineList && i < segmentCount - 1)
            {
                nextStart = end;
                nextEnd = points[i + 2];
                // A zero-length next segment keeps the current nextAngle, which is still 0 if none
                // has been computed yet.
                if (nextStart.X != nextEnd.X || nextStart.Y != nextEnd.Y)
                {
                    float nextDx = nextEnd.X - nextStart.X;
                    nextAngle = (float)Math.Atan2(nextEnd.Y - nextStart.Y, nextDx);
                }
                float nextOffsetX = halfWidth * (float)Math.Sin(nextAngle);
                float nextOffsetY = (0f - halfWidth) * (float)Math.Cos(nextAngle);
                nextStartOuter.X = nextStart.X + nextOffsetX;
                nextStartOuter.Y = nextStart.Y + nextOffsetY;
                nextEndOuter.X = nextEnd.X + nextOffsetX;
                nextEndOuter.Y = nextEnd.Y + nextOffsetY;
                nextStartInner.X = nextStart.X - nextOffsetX;
                nextStartInner.Y = nextStart.Y - nextOffsetY;
                nextEndInner.X = nextEnd.X - nextOffsetX;
                nextEndInner.Y = nextEnd.Y - nextOffsetY;
            }
            // The quad is emitted as (startOuter, endInner, startInner) and (startOuter, endOuter,
            // endInner). These share the diagonal startOuter–endInner and together cover the
            // segment's rectangle. Start corners take startColor and end corners endColor, so
            // color varies along the segment.
            vertices[vertexIndex].X = startOuter.X;
            vertices[vertexIndex].Y = startOuter.Y;
            vertices[vertexIndex].Color = startColor;
            vertexIndex++;
            vertices[vertexIndex].X = endInner.X;
            vertices[vertexIndex].Y = endInner.Y;
            vertices[vertexIndex].Color = endColor;
            vertexIndex++;
            vertices[vertexIndex].X = startInner.X;
            vertices[vertexIndex].Y = startInner.Y;
            vertices[vertexIndex].Color = startColor;
            vertexIndex++;
            vertices[vertexIndex].X = startOuter.X;
            vertices[vertexIndex].Y = startOuter.Y;
            vertices[vertexIndex].Color = startColor;
            vertexIndex++;
            vertices[vertexIndex].X = endOuter.X;
            vertices[vertexIndex].Y = endOuter.Y;
            vertices[vertexIndex].Color = endColor;
            vertexIndex++;
            vertices[vertexIndex].X = endInner.X;
            vertices[vertexIndex].Y = endInner.Y;
            vertices[vertexIndex].Color = endColor;
            vertexIndex++;
            // Inner strip joints always get a disk centred on end; it fills the wedge-shaped gaps
            // between adjacent quads at any turn angle. The last strip segment, and every
            // line-list pair, gets one only when roundEndCap is set.
            if (!isLastSegment && pointCount != 2 || (isLastSegment & isClosed & roundEndCap) || (isLastSegment & roundEndCap))
            {
                // The same fan as the start cap, now centred on end and colored with endColor.
                for (int k = 0; k < circleSegments; k++)
                {
                    vertices[vertexIndex].X = end.X;
                    vertices[vertexIndex].Y = end.Y;
                    vertices[vertexIndex].Color = endColor;
                    vertexIndex++;
                    vertices[vertexIndex].X = end.X + circleOffsets[k].X;
                    vertices[vertexIndex].Y = end.Y + circleOffsets[k].Y;
                    vertices[vertexIndex].Color = endColor;
                    vertexIndex++;
                    int nextK = k + 1;
                    if (k == circleSegments - 1)
                    {
                        nextK = 0;
                    }
                    vertices[vertexIndex].X = end.X + circleOffsets[nextK].X;
                    vertices[vertexIndex].Y = end.Y + circleOffsets[nextK].Y;
                    vertices[vertexIndex].Color = endColor;
                    vertexIndex++;
                }
            }
            // Combined with the loop's own increment, i advances by 2, so pass i draws points i
            // and i + 1. A trailing odd point is ignored: with 5 points, passes 0 and 2 draw 0–1
            // and 2–3.
            if (isLineList)
            {
                i++;
            }
        }
        // Trims to the vertices actually written. This can be fewer than the budget, for example
        // in line-list mode with an odd point count.
        Array.Resize(ref vertices, vertexIndex);
        return vertices;
    }

    /// <summary>
    /// Same triangulation as the color overload, but each vertex carries a scalar: start corners
    /// get values[i] and end corners values[i + 1]. values must be non-null. Unlike colors it is
    /// not normalized, so a short array ends the loop early.
    /// </summary>
    private ValueVertex[] TriangulateRoundLine(PointFloat[] points, bool isLineList, float lineWidth, LinePatternKind pattern, int patternFactor, LineJoinKind joinKind, LineCapKind capKind, bool roundEndCap, bool roundStartCap, float[] values)
    {
        int pointCount = points.Length;
        float halfWidth = lineWidth / 2f;
        if (pointCount < 2)
        {
            return null;
        }
        // Same disk resolution and offset table as the color overload.
        int circleSegments = 4 + 2 * (int)Math.Sqrt(lineWidth + lineWidth);
        Vector2 unitVector = new Vector2(1f, 0f);
        Matrix scaling = Matrix.Scaling(halfWidth, halfWidth, 0f);
        Matrix rotation = Matrix.Identity;
        Vector2[] circleOffsets = new Vector2[circleSegments];
        for (int segment = 0; segment < circleSegments; segment++)
        {
            circleOffsets[segment] = unitVector;
            circleOffsets[segment] = Vector2.TransformCoordinate(circleOffsets[segment], rotation * scaling);
            rotation = Matrix.RotationZ((segment + 1) * 2f * 3.1415927f / circleSegments);
        }
        int segmentCount = pointCount - 1;
        // Strip budget as in the color overload, except that a closed shape also reserves the end
        // disk, matching the drawing condition further down. Line-list mode reserves one more disk
        // on top, and two when there is only one segment.
        int triangleCount = segmentCount * 2 + (segmentCount - 1) * circleSegments;
        if (roundEndCap || (points[0].X == points[pointCount - 1].X && points[0].Y == points[pointCount - 1].Y))
        {
            triangleCount = segmentCount * 2 + segmentCount * circleSegments;
        }
        if (roundStartCap)
        {
            triangleCount += circleSegments;
        }
        if (isLineList)
        {
            triangleCount += circleSegments;
            if (segmentCount == 1)
            {
                triangleCount += circleSegments;
            }
        }
        ValueVertex[] vertices = new ValueVertex[triangleCount * 3];
        PointFloat start = default(PointFloat);
        PointFloat startOuter = default(PointFloat);
        PointFloat startInner = default(PointFloat);
        PointFloat end = default(PointFloat);
        PointFloat endOuter = default(PointFloat);
        PointFloat endInner = default(PointFloat);
        PointFloat nextStart = default(PointFloat);
        PointFloat nextStartOuter = default(PointFloat);
        PointFloat nextStartInner = default(PointFloat);
        PointFloat nextEnd = default(PointFloat);
        PointFloat nextEndOuter = default(PointFloat);
        PointFloat nextEndInner = default(PointFloat);
        float angle = 0f;
        float nextAngle = 0f;
        bool isLastSegment = false;
        int vertexIndex = 0;
        int lastIndex = points.Length - 1;
        bool isClosed = points[0].X == points[lastIndex].X && points[0].Y == points[lastIndex].Y;
        int lastSegmentIndex = segmentCount - 1;
        if (isLineList)
        {
            isLastSegment = true;
        }
        int valueCount = values.Length;
        for (int i = 0; i < segmentCount; i++)
        {
            bool isNewSegment;
            if (!isLineList)
            {
                isNewSegment = i == 0;
                isLastSegment = i == lastSegmentIndex;
            }
            else
            {
                // In line-list mode this flag alternates and is false on the first pass. The
                // first, third, fifth… pair therefore gets an end disk unconditionally, and the
                // second, fourth… pair only when the shape is closed or roundEndCap is set.
                isLastSegment = !isLastSegment;
                isNewSegment = true;
            }
            // Stops before values[i + 1] would run past the end. Example: 5 points with 3 values
            // draw only segments 0 and 1, and the trim at the end drops the unused budget.
            if (valueCount <= i + 1)
            {
                break;
            }
            if (isNewSegment)
            {
                start = points[i];
                end = points[i + 1];
                // The start-cap disk takes values[i + 1], the segment's end value, at every fan
                // vertex.
                if (roundStartCap)
                {
                    for (int k = 0; k < circleSegments; k++)
                    {
                        vertices[vertexIndex].Position.X = start.X;
                        vertices[vertexIndex].Position.Y = start.Y;
                        vertices[vertexIndex].Value = values[i + 1];
                        vertexIndex++;
                        vertices[vertexIndex].Position.X = start.X + circleOffsets[k].X;
                        vertices[vertexIndex].Position.Y = start.Y + circleOffsets[k].Y;
                        vertices[vertexIndex].Value = values[i + 1];
                        vertexIndex++;
                        int nextK = k + 1;
                        if (k == circleSegments - 1)
                        {
                            nextK = 0;
                        }
                        vertices[vertexIndex].Position.X = start.X + circleOffsets[nextK].X;
                        vertices[vertexIndex].Position.Y = start.Y + circleOffsets[nextK].Y;
                        vertices[vertexIndex].Value = values[i + 1];
                        vertexIndex++;
                    }
                }
                // Coincident points keep the previous angle; it is 0 when the first segment has
                // zero length.
                if (start.X != end.X || start.Y != end.Y)
                {
                    float dx = end.X - start.X;
                    angle = (float)Math.Atan2(end.Y - start.Y, dx);
                }
                // sin and cos, giving the perpendicular offset halfWidth·(sin a, −cos a).
                float offsetX = halfWidth * (float)Math.Sin(angle);
                float offsetY = (0f - halfWidth) * (float)Math.Cos(angle);
                startOuter.X = start.X + offsetX;
                startOuter.Y = start.Y + offsetY;
                endOuter.X = end.X + offsetX;
                endOuter.Y = end.Y + offsetY;
                startInner.X = start.X - offsetX;
                startInner.Y = start.Y - offsetY;
                endInner.X = end.X - offsetX;
                endInner.Y = end.Y - offsetY;
            }
            else
            {
                // Reuses the next-segment geometry precomputed on the previous pass.
                angle = nextAngle;
                start = nextStart;
                end = nextEnd;
                startOuter = nextStartOuter;
                endOuter = nextEndOuter;
                startInner = nextStartInner;
                endInner = nextEndInner;
            }
            // Precomputes the segment from end to points[i + 2], which the next pass reads in
            // strip mode.
            if (!isLastSegment && i < segmentCount - 1)
            {
                nextStart = end;
                nextEnd = points[i + 2];
                if (nextStart.X != nextEnd.X || nextStart.Y != nextEnd.Y)
                {
                    float nextDx = nextEnd.X - nextStart.X;
                    nextAngle = (float)Math.Atan2(nextEnd.Y - nextStart.Y, nextDx);
                }
                float nextOffsetX = halfWidth * (float)Math.Sin(nextAngle);
                float nextOffsetY = (0f - halfWidth) * (float)Math.Cos(nextAngle);
                nextStartOuter.X = nextStart.X + nextOffsetX;
                nextStartOuter.Y = nextStart.Y + nextOffsetY;
                nextEndOuter.X = nextEnd.X + nextOffsetX;
                nextEndOuter.Y = nextEnd.Y + nextOffsetY;
                nextStartInner.X = nextStart.X - nextOffsetX;
                nextStartInner.Y = nextStart.Y - nextOffsetY;
                nextEndInner.X = nextEnd.X - nextOffsetX;
                nextEndInner.Y = nextEnd.Y - nextOffsetY;
            }
            // Same two-triangle quad as the color overload. The value varies from values[i] at the
            // start corners to values[i + 1] at the end corners.
            vertices[vertexIndex].Position.X = startOuter.X;
            vertices[vertexIndex].Position.Y = startOuter.Y;
            vertices[vertexIndex].Value = values[i];
            vertexIndex++;
            vertices[vertexIndex].Position.X = endInner.X;
            vertices[vertexIndex].Position.Y = endInner.Y;
            vertices[vertexIndex].Value = values[i + 1];
            vertexIndex++;
            vertices[vertexIndex].Position.X = startInner.X;
            vertices[vertexIndex].Position.Y = startInner.Y;
            vertices[vertexIndex].Value = values[i];
            vertexIndex++;
            vertices[vertexIndex].Position.X = startOuter.X;
            vertices[vertexIndex].Position.Y = startOuter.Y;
            vertices[vertexIndex].Value = values[i];
            vertexIndex++;
            vertices[vertexIndex].Position.X = endOuter.X;
            vertices[vertexIndex].Position.Y = endOuter.Y;
            vertices[vertexIndex].Value = values[i + 1];
            vertexIndex++;
            vertices[vertexIndex].Position.X = endInner.X;
            vertices[vertexIndex].Position.Y = endInner.Y;
            vertices[vertexIndex].Value = values[i + 1];
            vertexIndex++;
            // End disk. Strip joints always get one; the final segment gets one if the first and
            // last points coincide or roundEndCap is set.
            if (!isLastSegment || (isLastSegment && isClosed) || (isLastSegment && roundEndCap))
            {
                for (int k = 0; k < circleSegments; k++)
                {
                    vertices[vertexIndex].Position.X = end.X;
                    vertices[vertexIndex].Position.Y = end.Y;
                    vertices[vertexIndex].Value = values[i + 1];
                    vertexIndex++;
                    vertices[vertexIndex].Position.X = end.X + circleOffsets[k].X;
                    vertices[vertexIndex].Position.Y = end.Y + circleOffsets[k].Y;
                    vertices[vertexIndex].Value = values[i + 1];
                    vertexIndex++;
                    int nextK = k + 1;
                    if (k == circleSegments - 1)
                    {
                        nextK = 0;
                    }
                    vertices[vertexIndex].Position.X = end.X + circleOffsets[nextK].X;
                    vertices[vertexIndex].Position.Y = end.Y + circleOffsets[nextK].Y;
                    vertices[vertexIndex].Value = values[i + 1];
                    vertexIndex++;
                }
            }
            // Combined with the loop increment, i steps by two in line-list mode, pairing points i
            // and i + 1.
            if (isLineList)
            {
                i++;
            }
        }
        // Trims to the vertices written, including when the values check ended the loop early.
        Array.Resize(ref vertices, vertexIndex);
        return vertices;
    }

    /// <summary>
    /// Bevel-joined line in a single color. Every segment is a two-triangle quad. In strip mode,
    /// each joint between consecutive segments adds two triangles, written just before the later
    /// segment's quad. Returns null for fewer than two points.
    /// </summary>
    private ColorVertex[] TriangulateBevelLine(PointFloat[] points, bool isLineList, float lineWidth, int color)
    {
        int pointCount = points.Length;
        if (pointCount < 2)
        {
            return null;
        }
        int segmentCount = pointCount - 1;
        int vertexCount;
        // Line list: 6 vertices per pair. Strip: 6 per segment plus 6 per inner joint. Example: 3
        // points give 2 segments, (2 − 1)·12 + 6 = 18 vertices, which is two quads and one joint.
        if (isLineList)
        {
            vertexCount = pointCount / 2 * 6;
        }
        else
        {
            vertexCount = (segmentCount - 1) * 12 + 6;
        }
        ColorVertex[] vertices = new ColorVertex[vertexCount];
        PointFloat start = default(PointFloat);
        PointFloat startOuter = default(PointFloat);
        PointFloat startInner = default(PointFloat);
        PointFloat end = default(PointFloat);
        PointFloat endOuter = default(PointFloat);
        PointFloat endInner = default(PointFloat);
        PointFloat nextStartOuter = default(PointFloat);
        PointFloat nextStartInner = default(PointFloat);
        PointFloat nextStart = default(PointFloat);
        PointFloat nextEndOuter = default(PointFloat);
        PointFloat nextEndInner = default(PointFloat);
        PointFloat nextEnd = default(PointFloat);
        PointFloat joint1 = default(PointFloat);
        PointFloat joint5 = default(PointFloat);
        PointFloat joint2 = default(PointFloat);
        PointFloat joint6 = default(PointFloat);
        PointFloat joint3 = default(PointFloat);
        PointFloat joint4 = default(PointFloat);
        float halfWidth = lineWidth / 2f;
        bool isLastSegment = false;
        int vertexIndex = 0;
        bool hasPendingJoint = false;
        // All four color slots start as color and none is reassigned, so every vertex gets the
        // same color.
        int firstTriangleColor = color;
        int secondTriangleColor = firstTriangleColor;
        int firstJointColor = firstTriangleColor;
        int secondJointColor = firstTriangleColor;
        if (isLineList)
        {
            isLastSegment = true;
        }
        int lastSegmentIndex = segmentCount - 1;
        for (int i = 0; i < segmentCount; i++)
        {
            bool isNewSegment;
            if (!isLineList)
            {
                isNewSegment = i == 0;
                isLastSegment = i == lastSegmentIndex;
            }
            else
            {
                isLastSegment = !isLastSegment;
                isNewSegment = true;
            }
            // Writes the joint recorded on the previous pass before this segment's quad.
            // (endOuter, nextStartOuter, end) and (end, nextStartInner, endInner) cover the wedges
            // on both sides of the shared point. On the outside of the turn one of them fills the
            // gap between the quads; on the inside the other lies over the quads.
            if (hasPendingJoint && !isLineList)
            {
                vertices[vertexIndex].X = joint1.X;
                vertices[vertexIndex].Y = joint1.Y;
                vertices[vertexIndex].Color = firstJointColor;
                vertexIndex++;
                vertices[vertexIndex].X = joint2.X;
                vertices[vertexIndex].Y = joint2.Y;
                vertices[vertexIndex].Color = firstJointColor;
                vertexIndex++;
                vertices[vertexIndex].X = joint3.X;
                vertices[vertexIndex].Y = joint3.Y;
                vertices[vertexIndex].Color = firstJointColor;
                vertexIndex++;
                vertices[vertexIndex].X = joint4.X;
                vertices[vertexIndex].Y = joint4.Y;
                vertices[vertexIndex].Color = secondJointColor;
                vertexIndex++;
                vertices[vertexIndex].X = joint5.X;
                vertices[vertexIndex].Y = joint5.Y;
                vertices[vertexIndex].Color = secondJointColor;
                vertexIndex++;
                vertices[vertexIndex].X = joint6.X;
                vertices[vertexIndex].Y = joint6.Y;
                vertices[vertexIndex].Color = secondJointColor;
                vertexIndex++;
                hasPendingJoint = false;
            }
            // normal is reset on every pass and computed only for the first segment and in the
            // next-segment block. A zero-length segment therefore gets normal (0, 0) and zero
            // width, except a zero-length second segment, which keeps the first segment's normal.
            Vector2 normal = new Vector2(0f, 0f);
            if (isNewSegment)
            {
                start = points[i];
                end = points[i + 1];
                if (start.X != end.X || start.Y != end.Y)
                {
                    float dx = end.X - start.X;
                    float dy = end.Y - start.Y;
                    // (dy, −dx) normalized equals (sin a, −cos a) for direction angle a, so bevel
                    // offsets fall on the same side as in the round variants. Example: (0, 0) to
                    // (3, 4) gives (4, −3)/5 = (0.8, −0.6).
                    normal = new Vector2(dy, 0f - dx);
                    normal.Normalize();
                }
                float offsetX = halfWidth * normal.X;
                float offsetY = halfWidth * normal.Y;
                startOuter.X = start.X + offsetX;
                startOuter.Y = start.Y + offsetY;
                endOuter.X = end.X + offsetX;
                endOuter.Y = end.Y + offsetY;
                startInner.X = start.X - offsetX;
                startInner.Y = start.Y - offsetY;
                endInner.X = end.X - offsetX;
                endInner.Y = end.Y - offsetY;
            }
            else
            {
                start = nextStart;
                end = nextEnd;
                startOuter = nextStartOuter;
                endOuter = nextEndOuter;
                startInner = nextStartInner;
                endInner = nextEndInner;
            }
            // Precomputes the next segment and records the joint from this segment's end corners
            // and the next segment's start corners. It is skipped in line-list mode and on the
            // last segment.
            if (!isLastSegment && !isLineList && i < segmentCount - 1)
            {
                nextStart = end;
                nextEnd = points[i + 2];
                if (nextStart.X != nextEnd.X || nextStart.Y != nextEnd.Y)
                {
                    float nextDx = nextEnd.X - nextStart.X;
                    float nextDy = nextEnd.Y - nextStart.Y;
                    normal = new Vector2(nextDy, 0f - nextDx);
                    normal.Normalize();
                }
                float nextOffsetX = halfWidth * normal.X;
                float nextOffsetY = halfWidth * normal.Y;
                nextStartOuter.X = nextStart.X + nextOffsetX;
                nextStartOuter.Y = nextStart.Y + nextOffsetY;
                nextEndOuter.X = nextEnd.X + nextOffsetX;
                nextEndOuter.Y = nextEnd.Y + nextOffsetY;
                nextStartInner.X = nextStart.X - nextOffsetX;
                nextStartInner.Y = nextStart.Y - nextOffsetY;
                nextEndInner.X = nextEnd.X - nextOffsetX;
                nextEndInner.Y = nextEnd.Y - nextOffsetY;
                joint1 = endOuter;
                joint2 = nextStartOuter;
                joint3 = end;
                joint4 = end;
                joint5 = nextStartInner;
                joint6 = endInner;
                hasPendingJoint = true;
            }
            // Segment quad: (startOuter, endInner, startInner) and (startOuter, endOuter,
            // endInner), sharing the diagonal startOuter–endInner.
            vertices[vertexIndex].X = startOuter.X;
            vertices[vertexIndex].Y = startOuter.Y;
            vertices[vertexIndex].Color = firstTriangleColor;
            vertexIndex++;
            vertices[vertexIndex].X = endInner.X;
            vertices[vertexIndex].Y = endInner.Y;
            vertices[vertexIndex].Color = firstTriangleColor;
            vertexIndex++;
            vertices[vertexIndex].X = startInner.X;
            vertices[vertexIndex].Y = startInner.Y;
            vertices[vertexIndex].Color = firstTriangleColor;
            vertexIndex++;
            vertices[vertexIndex].X = startOuter.X;
            vertices[vertexIndex].Y = startOuter.Y;
            vertices[vertexIndex].Color = secondTriangleColor;
            vertexIndex++;
            vertices[vertexIndex].X = endOuter.X;
            vertices[vertexIndex].Y = endOuter.Y;
            vertices[vertexIndex].Color = secondTriangleColor;
            vertexIndex++;
            vertices[vertexIndex].X = endInner.X;
            vertices[vertexIndex].Y = endInner.Y;
            vertices[vertexIndex].Color = secondTriangleColor;
            vertexIndex++;
            // Line-list step of two, so a trailing odd point is dropped.
            if (isLineList)
            {
                i++;
            }
        }
        // Trims to the vertices written, which is below the budget only when a line list has an
        // odd point count.
        Array.Resize(ref vertices, vertexIndex);
        return vertices;
    }

    /// <summary>
    /// Bevel-joined line carrying scalar values. Offsets come from Atan2 angles as in the round
    /// variants. Each segment's six vertices, and the joint written before it, all take values[i],
    /// so the value is constant along a segment. In strip mode values needs at least segmentCount
    /// entries; there is no length check. The array is returned at its allocated length.
    /// </summary>
    private ValueVertex[] TriangulateBevelLine(PointFloat[] points, bool isLineList, float lineWidth, float[] values)
    {
        int pointCount = points.Length;
        if (pointCount < 2)
        {
            return null;
        }
        int segmentCount = pointCount - 1;
        int vertexCount;
        if (isLineList)
        {
            // Line-list mode reserves 6 vertices per strip segment, although the passes step by
            // two and write one quad per pair.
            vertexCount = segmentCount * 6;
        }
        else
        {
            vertexCount = (segmentCount - 1) * 12 + 6;
        }
        ValueVertex[] vertices = new ValueVertex[vertexCount];
        PointFloat start = default(PointFloat);
        PointFloat startOuter = default(PointFloat);
        PointFloat startInner = default(PointFloat);
        PointFloat end = default(PointFloat);
        PointFloat endOuter = default(PointFloat);
        PointFloat endInner = default(PointFloat);
        PointFloat nextStartOuter = default(PointFloat);
        PointFloat nextStartInner = default(PointFloat);
        PointFloat nextStart = default(PointFloat);
        PointFloat nextEndOuter = default(PointFloat);
        PointFloat nextEndInner = default(PointFloat);
        PointFloat nextEnd = default(PointFloat);
        PointFloat joint1 = default(PointFloat);
        PointFloat joint5 = default(PointFloat);
        PointFloat joint2 = default(PointFloat);
        PointFloat joint6 = default(PointFloat);
        PointFloat joint3 = default(PointFloat);
        PointFloat joint4 = default(PointFloat);
        float angle = 0f;
        float nextAngle = 0f;
        float halfWidth = lineWidth / 2f;
        bool isLastSegment = false;
        int vertexIndex = 0;
        bool hasPendingJoint = false;
        if (isLineList)
        {
            isLastSegment = true;
        }
        int lastSegmentIndex = segmentCount - 1;
        for (int i = 0; i < segmentCount; i++)
        {
            bool isNewSegment;
            if (!isLineList)
            {
                isNewSegment = i == 0;
                isLastSegment = i == lastSegmentIndex;
            }
            else
            {
                isLastSegment = !isLastSegment;
                isNewSegment = true;
            }
            // The joint between segments i − 1 and i takes values[i], the value of the segment
            // that follows it.
            if (hasPendingJoint && !isLineList)
            {
                vertices[vertexIndex].Position.X = joint1.X;
                vertices[vertexIndex].Position.Y = joint1.Y;
                vertices[vertexIndex].Value = values[i];
                vertexIndex++;
                vertices[vertexIndex].Position.X = joint2.X;
                vertices[vertexIndex].Position.Y = joint2.Y;
                vertices[vertexIndex].Value = values[i];
                vertexIndex++;
                vertices[vertexIndex].Position.X = joint3.X;
                vertices[vertexIndex].Position.Y = joint3.Y;
                vertices[vertexIndex].Value = values[i];
                vertexIndex++;
                vertices[vertexIndex].Position.X = joint4.X;
                vertices[vertexIndex].Position.Y = joint4.Y;
                vertices[vertexIndex].Value = values[i];
                vertexIndex++;
                vertices[vertexIndex].Position.X = joint5.X;
                vertices[vertexIndex].Position.Y = joint5.Y;
                vertices[vertexIndex].Value = values[i];
                vertexIndex++;
                vertices[vertexIndex].Position.X = joint6.X;
                vertices[vertexIndex].Position.Y = joint6.Y;
                vertices[vertexIndex].Value = values[i];
                vertexIndex++;
                hasPendingJoint = false;
            }
            if (isNewSegment)
            {
                start = points[i];
                end = points[i + 1];
                // Coincident points keep the previous angle, which is 0 before any segment has
                // length.
                if (start.X != end.X || start.Y != end.Y)
                {
                    float dx = end.X - start.X;
                    angle = (float)Math.Atan2(end.Y - start.Y, dx);
                }
                // sin and cos, giving the perpendicular offset halfWidth·(sin a, −cos a).
                float offsetX = halfWidth * (float)Math.Sin(angle);
                float offsetY = (0f - halfWidth) * (float)Math.Cos(angle);
                startOuter.X = start.X + offsetX;
                startOuter.Y = start.Y + offsetY;
                endOuter.X = end.X + offsetX;
                endOuter.Y = end.Y + offsetY;
                startInner.X = start.X - offsetX;
                startInner.Y = start.Y - offsetY;
                endInner.X = end.X - offsetX;
                endInner.Y = end.Y - offsetY;
            }
            else
            {
                // Strip passes after the first reuse the corners precomputed on the previous pass.
                angle = nextAngle;
                start = nextStart;
                end = nextEnd;
                startOuter = nextStartOuter;
                endOuter = nextEndOuter;
                startInner = nextStartInner;
                endInner = nextEndInner;
            }
            // Precomputes the next segment and records its joint. Joint writing above is gated on
            // strip mode, so in line-list mode a recorded joint is never emitted.
            if (!isLastSegment && i < segmentCount - 1)
            {
                nextStart = end;
                nextEnd = points[i + 2];
                if (nextStart.X != nextEnd.X || nextStart.Y != nextEnd.Y)
                {
                    float nextDx = nextEnd.X - nextStart.X;
                    nextAngle = (float)Math.Atan2(nextEnd.Y - nextStart.Y, nextDx);
                }
                float nextOffsetX = halfWidth * (float)Math.Sin(nextAngle);
                float nextOffsetY = (0f - halfWidth) * (float)Math.Cos(nextAngle);
                nextStartOuter.X = nextStart.X + nextOffsetX;
                nextStartOuter.Y = nextStart.Y + nextOffsetY;
                nextEndOuter.X = nextEnd.X + nextOffsetX;
                nextEndOuter.Y = nextEnd.Y + nextOffsetY;
                nextStartInner.X = nextStart.X - nextOffsetX;
                nextStartInner.Y = nextStart.Y - nextOffsetY;
                nextEndInner.X = nextEnd.X - nextOffsetX;
                nextEndInner.Y = nextEnd.Y - nextOffsetY;
                joint1 = endOuter;
                joint2 = nextStartOuter;
                joint3 = end;
                joint4 = end;
                joint5 = nextStartInner;
                joint6 = endInner;
                hasPendingJoint = true;
            }
            // Both quad triangles carry values[i] at all six corners, so this variant gives no
            // gradient along a segment.
            vertices[vertexIndex].Position.X = startOuter.X;
            vertices[vertexIndex].Position.Y = startOuter.Y;
            vertices[vertexIndex].Value = values[i];
            vertexIndex++;
            vertices[vertexIndex].Position.X = endInner.X;
            vertices[vertexIndex].Position.Y = endInner.Y;
            vertices[vertexIndex].Value = values[i];
            vertexIndex++;
            vertices[vertexIndex].Position.X = startInner.X;
            vertices[vertexIndex].Position.Y = startInner.Y;
            vertices[vertexIndex].Value = values[i];
            vertexIndex++;
            vertices[vertexIndex].Position.X = startOuter.X;
            vertices[vertexIndex].Position.Y = startOuter.Y;
            vertices[vertexIndex].Value = values[i];
            vertexIndex++;
            vertices[vertexIndex].Position.X = endOuter.X;
            vertices[vertexIndex].Position.Y = endOuter.Y;
            vertices[vertexIndex].Value = values[i];
            vertexIndex++;
            vertices[vertexIndex].Position.X = endInner.X;
            vertices[vertexIndex].Position.Y = endInner.Y;
            vertices[vertexIndex].Value = values[i];
            vertexIndex++;
            if (isLineList)
            {
                i++;
            }
        }
        // Not trimmed. In strip mode every slot is written. In line-list mode the slots past the
        // written quads keep default vertex values (zero position and value).
        return vertices;
    }
}

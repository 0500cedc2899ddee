/*
 * Turns point lists into filled triangle lists that draw thick lines, with one vertex per triangle
 * corner. Each builder reads its points either as separate pairs, (0,1), (2,3) and so on, or as a
 * connected polyline. It moves each segment sideways by half the line width to get two edge lines,
 * and writes the rectangle between them as two triangles. Where asked, it adds fans of triangles
 * that approximate round caps or round joints. Color builders write jjkje vertices (X into mtpzo,
 * Y into mtpzp, an int color into mtpzj); the value builder writes jjkjf vertices (mtpzl position
 * plus a float value in mtpzn). The methods share no state; each call builds its own buffer,
 * except mtqhb, which can reuse the caller's array.
 */
using System;
using SharpDX;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo
{
    /// <summary>
    /// Utilities for creating vertices for geometry shader algorithms.
    /// </summary>
    internal partial class jjklj : RenderingEngineBase, jjknq
    {
        #region Geometry shader vertex creation methods for markers
        /// <summary>
        /// Creates triangle list for a memory line for pointline gs.
        /// </summary>
        private jjkje[] mtqjs(PointFloat[] points, float lineWidth, jjkmw colorSource, int colorSourceIndex, jjkmx colorMode, int color, jjkna pointStyle, int[] colors)
        {
            var pointCount = points.Length;
            var defaultColor = color;
            // Colors are indexed per point, not per pair. A null array, or one whose length
            // differs from the point count, is replaced by one filled with color, so the reads
            // colors[i * 2] and colors[i * 2 + 1] below always have an entry.
            if (colors == null || colors.Length != pointCount)
            {
                colors = new int[pointCount];
                for (int i = 0; i < pointCount; i++)
                {
                    colors[i] = defaultColor;
                }
            }
            float radius = lineWidth / 2.0f;
            // need 2+ points
            if (pointCount < 2)
            {
                // Fewer than two points cannot form a pair, so the caller gets null rather than an
                // empty array and must check for it.
                return null;
            }
            // The disc resolution grows with the square root of the width. For lineWidth 8,
            // sqrt(16) = 4 gives 4 + 8 = 12 slices; for lineWidth 2, sqrt(4) = 2 gives 8 slices.
            // The cast truncates, so widths below 2 give between 4 and 6 slices.
            int circleSegments = 4 + 2 * (int)Math.Sqrt((double)(lineWidth + lineWidth));
            Vector2 baseVector = new Vector2(1.0f, 0.0f);
            Matrix scaling = Matrix.Scaling(radius, radius, 0.0f);
            Matrix rotation = Matrix.Identity;
            // circle holds offsets from a center to points on a circle of the given radius, one
            // per slice at angle 2πi / circleSegments. Consecutive entries, together with the
            // center, form the triangles of each round cap.
            Vector2[] circle = new Vector2[circleSegments];
            // create points
            for (int i = 0; i < circleSegments; i++)
            {
                // Entry i uses the rotation built at the end of the previous pass, so entry 0 uses
                // the identity and lands at (radius, 0). The zero z scale does not matter because
                // only X and Y are kept.
                circle[i] = baseVector;
                // transform vector
                circle[i] = Vector2.TransformCoordinate(circle[i], rotation * scaling);
                // next rotation
                rotation = Matrix.RotationZ((((float)i + 1.0f) * 2.0f * (float)Math.PI) / (float)circleSegments);
            }
            // resulting buffer size
            int lineCount = (pointCount / 2);
            // Each pair needs one start disc (circleSegments triangles) and one rectangle (2
            // triangles), and the last pair also needs an end disc. That makes lineCount * 2 +
            // (lineCount + 1) * circleSegments triangles, three vertices each. For 4 points and
            // width 8 this is 2 * 2 + 3 * 12 = 40 triangles, or 120 vertices, which the loop fills
            // exactly.
            var vertices = new jjkje[(((lineCount * 2) + ((lineCount + 1) * circleSegments)) * 3)];
            // line points
            PointFloat start = new PointFloat();
            PointFloat side1Start = new PointFloat();
            PointFloat side2Start = new PointFloat();
            PointFloat end = new PointFloat();
            PointFloat side1End = new PointFloat();
            PointFloat side2End = new PointFloat();
            float angle = (float)0;
            float offsetX, offsetY;
            int index = 0;
            int startColor = 0;
            int endColor = 0;
            // for each line
            for (int i = 0; i < lineCount; i++)
            {
                // get points
                start = points[i * 2];
                // Points are read in disjoint pairs, so each pair is an independent line. An odd
                // trailing point is ignored because lineCount is rounded down.
                end = points[(i * 2) + 1];

                // Start corners take the first point's color and end corners take the second's, so
                // the GPU interpolates color along the line.
                startColor = colors[i * 2];
                endColor = colors[(i * 2) + 1];

                // add faces for line 1
                for (int j = 0; j < circleSegments; j++)
                {
                    // vertex 1
                    vertices[index].mtpzo = start.X;
                    // Every slice triangle has the start point as its first vertex, so the
                    // circleSegments triangles together make a filled disc centered on the start
                    // point.
                    vertices[index].mtpzp = start.Y;
                    vertices[index].mtpzj = startColor;
                    index++;
                    // vertex 2
                    vertices[index].mtpzo = start.X + circle[j].X;
                    vertices[index].mtpzp = start.Y + circle[j].Y;
                    vertices[index].mtpzj = startColor;
                    index++;
                    // vertex 3
                    int next = j + 1;
                    // The last slice wraps back to entry 0 to close the circle instead of reading
                    // past the end of circle.
                    if (j == (circleSegments - 1))
                    {
                        next = 0;
                    }
                    vertices[index].mtpzo = start.X + circle[next].X;
                    vertices[index].mtpzp = start.Y + circle[next].Y;
                    vertices[index].mtpzj = startColor;
                    index++;
                }

                // calculate angle for line only if the points are not the same point
                if ((start.X != end.X) || (start.Y != end.Y))
                {
                    // If the two points coincide, angle keeps its value from the previous pair (0
                    // for the first pair). A zero-length line therefore still gets a defined
                    // orientation rather than an undefined one.
                    angle = mttvc(start.X, start.Y, end.X, end.Y);
                }
                // calculate coordinates for a new surface
                offsetX = radius * (float)Math.Cos(angle - cfPI_Per2);
                offsetY = radius * (float)Math.Sin(angle - cfPI_Per2);
                // Both offsets have length radius and are added to start and end alike, so each
                // side edge is the segment shifted sideways. side1 uses angle minus cfPI_Per2 and
                // side2 uses angle plus cfPI_Per2.
                side1Start.X = start.X + offsetX;
                side1Start.Y = start.Y + offsetY;
                side1End.X = end.X + offsetX;
                side1End.Y = end.Y + offsetY;
                offsetX = radius * (float)Math.Cos(angle + cfPI_Per2);
                offsetY = radius * (float)Math.Sin(angle + cfPI_Per2);
                side2Start.X = start.X + offsetX;
                side2Start.Y = start.Y + offsetY;
                side2End.X = end.X + offsetX;
                side2End.Y = end.Y + offsetY;

                // add 1 side surface
                vertices[index].mtpzo = side1Start.X;
                vertices[index].mtpzp = side1Start.Y;
                vertices[index].mtpzj = startColor;
                index++;
                vertices[index].mtpzo = side2End.X;
                vertices[index].mtpzp = side2End.Y;
                vertices[index].mtpzj = endColor;
                index++;
                vertices[index].mtpzo = side2Start.X;
                vertices[index].mtpzp = side2Start.Y;
                vertices[index].mtpzj = startColor;
                index++;
                vertices[index].mtpzo = side1Start.X;
                vertices[index].mtpzp = side1Start.Y;
                vertices[index].mtpzj = startColor;
                index++;
                vertices[index].mtpzo = side1End.X;
                vertices[index].mtpzp = side1End.Y;
                vertices[index].mtpzj = endColor;
                index++;
                vertices[index].mtpzo = side2End.X;
                vertices[index].mtpzp = side2End.Y;
                vertices[index].mtpzj = endColor;
                index++;

                // add faces for last line
                if (i == (lineCount - 1))
                {
                    // Only the last pair gets a disc at its end point, which is why the buffer
                    // holds lineCount + 1 discs rather than 2 * lineCount. Earlier pairs show a
                    // round start only.
                    for (int j = 0; j < circleSegments; j++)
                    {
                        // vertex 1
                        vertices[index].mtpzo = end.X;
                        vertices[index].mtpzp = end.Y;
                        vertices[index].mtpzj = endColor;
                        index++;
                        // vertex 2
                        vertices[index].mtpzo = end.X + circle[j].X;
                        vertices[index].mtpzp = end.Y + circle[j].Y;
                        vertices[index].mtpzj = endColor;
                        index++;
                        // vertex 3
                        int next = j + 1;
                        if (j == (circleSegments - 1))
                        {
                            next = 0;
                        }
                        vertices[index].mtpzo = end.X + circle[next].X;
                        vertices[index].mtpzp = end.Y + circle[next].Y;
                        vertices[index].mtpzj = endColor;
                        index++;
                    }
                }
            }
            // index has reached the allocated length exactly, so no trimming is needed here,
            // unlike the builders below that call Array.Resize.
            return vertices;
        }

        /// <summary>
        /// Creates triangle list for a stacked memory segment for triangle gs.
        /// </summary>
        private void mtqhb(ref jjkje[] vertices, PointFloat[] points, float[] lineParameters, float lineWidth, jjkmw colorSource, int colorSourceIndex, jjkmx colorMode, int color, int[] colors)
        {
            var pointCount = points.Length;
            var defaultColor = color;
            bool useDefaultColor = false;
            // A null colors array sets useDefaultColor, so every vertex keeps defaultColor without
            // an array being built.
            if (colors == null)
            {
                useDefaultColor = true;
            }
            else if (colors.Length != points.Length)
            {
                // A wrong-length array is replaced by one filled with defaultColor. The output
                // then looks the same as with null, but colors are read from the array.
                colors = new int[pointCount];
                for (int i = 0; i < pointCount; i++)
                {
                    colors[i] = defaultColor;
                }
            }

            // calculate line width and radius
            float radius = lineWidth / 2.0f;
            // need 2+ points
            if (pointCount < 2)
            {
                // Because vertices is passed by ref, the caller's buffer is cleared here. The
                // caller sees null, not its old contents, when fewer than two points are given.
                vertices = null;
                return;
            }
            int lineCount = (pointCount / 2);
            int vertexCount = lineCount * 6;
            // Each pair needs exactly 6 vertices (two triangles, no caps). A caller-held array of
            // that length is reused and fully overwritten; any other length, or null, gets a new
            // array.
            if (vertices == null || vertices.Length != vertexCount)
            {
                vertices = new jjkje[vertexCount];
            }

            PointFloat corner1 = new PointFloat();
            PointFloat corner2 = new PointFloat();
            PointFloat corner3 = new PointFloat();
            PointFloat corner4 = new PointFloat();
            int startColor = defaultColor;
            int endColor = defaultColor;
            int startIndex = 0;
            int endIndex = 0;

            int index = 0;
            // for each line
            for (int i = 0; i < lineCount; i++)
            {
                startIndex = i * 2;
                endIndex = startIndex + 1;
                // for faster and easier reading
                mttwm(lineParameters[i], radius, points[startIndex], points[endIndex], out corner1, out corner2, out corner3, out corner4);
                // With useDefaultColor, startColor and endColor stay at defaultColor from their
                // initialization, so no array is read.
                if (!useDefaultColor)
                {
                    startColor = colors[startIndex];
                    endColor = colors[endIndex];
                }

                // The quad is split along the corner1 to corner4 diagonal into (corner1, corner4,
                // corner2) and (corner1, corner3, corner4). corner1 and corner2 take the start
                // color, and corner3 and corner4 take the end color.
                vertices[index].mtpzo = corner1.X;
                vertices[index].mtpzp = corner1.Y;
                vertices[index].mtpzj = startColor;
                index++;

                vertices[index].mtpzo = corner4.X;
                vertices[index].mtpzp = corner4.Y;
                vertices[index].mtpzj = endColor;
                index++;

                vertices[index].mtpzo = corner2.X;
                vertices[index].mtpzp = corner2.Y;
                vertices[index].mtpzj = startColor;
                index++;

                vertices[index].mtpzo = corner1.X;
                vertices[index].mtpzp = corner1.Y;
                vertices[index].mtpzj = startColor;
                index++;

                vertices[index].mtpzo = corner3.X;
                vertices[index].mtpzp = corner3.Y;
                vertices[index].mtpzj = endColor;
                index++;

                vertices[index].mtpzo = corner4.X;
                vertices[index].mtpzp = corner4.Y;
                vertices[index].mtpzj = endColor;
                index++;
            }
        }

        /// <summary>
        /// Creates triangle list for a memory segment for pointline gs.
        /// </summary>
        private jjkje[] mtqjt(PointFloat[] points, bool sharedSegments, float lineWidth, jjkmw colorSource, int colorSourceIndex, jjkmx colorMode, int color, jjkna pointStyle, bool drawEndCap, bool drawStartCap, int[] colors)
        {
            var pointCount = points.Length;
            var defaultColor = color;
            // Colors are padded to one entry per point with color, as in the pair builder above.
            if (colors == null || colors.Length != points.Length)
            {
                colors = new int[pointCount];
                for (int i = 0; i < pointCount; i++)
                {
                    colors[i] = defaultColor;
                }
            }
            float radius = lineWidth / 2.0f;
            // need 2+ points
            if (pointCount < 2)
            {
                return null;
            }

            // The same circle construction as in mtqjs gives circleSegments offsets of length
            // radius around a center. Here they are used for start caps, end caps and the round
            // joints between consecutive segments.
            int circleSegments = 4 + 2 * (int)Math.Sqrt((double)(lineWidth + lineWidth));
            Vector2 baseVector = new Vector2(1.0f, 0.0f);
            Matrix scaling = Matrix.Scaling(radius, radius, 0.0f);
            Matrix rotation = Matrix.Identity;
            Vector2[] circle = new Vector2[circleSegments];
            // create points
            for (int i = 0; i < circleSegments; i++)
            {
                circle[i] = baseVector;
                // transform vector
                circle[i] = Vector2.TransformCoordinate(circle[i], rotation * scaling);
                // next rotation
                rotation = Matrix.RotationZ((((float)i + 1.0f) * 2.0f * (float)Math.PI) / (float)circleSegments);
            }
            // resulting buffer size depends on the configuration
            int lineCount = pointCount - 1;
            // lineCount counts consecutive segments of a polyline (points i and i + 1). In shared
            // mode the loop steps two points at a time, so only the pairs (0,1), (2,3) and so on
            // are drawn.
            int triangleCount;
            // In shared mode each pair has 2 rectangle triangles, pointCount in total for an even
            // count. Each cap kind adds one disc per pair.
            if (sharedSegments)
            {
                triangleCount = pointCount;
                if (drawEndCap)
                {
                    triangleCount += (pointCount / 2) * circleSegments;
                }
                if (drawStartCap)
                {
                    triangleCount += (pointCount / 2) * circleSegments;
                }
            }
            else
            {
                // A polyline needs 2 triangles per segment plus a joint disc at each interior
                // point. With drawEndCap the last point gets a disc too, giving lineCount discs.
                // For 4 points at width 2 (8 slices) without caps: 3 * 2 + 2 * 8 = 22 triangles,
                // or 66 vertices.
                triangleCount = (lineCount * 2) + ((lineCount - 1) * circleSegments);
                if (drawEndCap)
                {
                    triangleCount = (lineCount * 2) + (lineCount * circleSegments);
                }
                if (drawStartCap)
                {
                    triangleCount += (circleSegments);
                }
            }
            // The buffer is sized from the configuration, and Array.Resize at the end trims it to
            // the number of vertices actually written.
            var vertices = new jjkje[triangleCount * 3];

            // line points
            PointFloat start = new PointFloat();
            PointFloat side1Start = new PointFloat();
            PointFloat side2Start = new PointFloat();
            PointFloat end = new PointFloat();
            PointFloat side1End = new PointFloat();
            PointFloat side2End = new PointFloat();

            PointFloat nextStart = new PointFloat();
            PointFloat nextSide1Start = new PointFloat();
            PointFloat nextSide2Start = new PointFloat();
            PointFloat nextEnd = new PointFloat();
            PointFloat nextSide1End = new PointFloat();
            PointFloat nextSide2End = new PointFloat();

            float angle = (float)0;
            float nextAngle = (float)0;
            float offsetX, offsetY;

            bool isLast = false;
            int index = 0;
            int startColor = 0;
            int endColor = 0;
            int lastPointIndex = points.Length - 1;
            // isClosed is true when the first and last points coincide, as in a closed outline.
            bool isClosed = points[0].X == points[lastPointIndex].X && points[0].Y == points[lastPointIndex].Y;
            int lastLineIndex = lineCount - 1;
            if (sharedSegments)
            {
                // In shared mode every pair is both first and last. It is built from its own two
                // points, and the lookahead for the next segment is never computed.
                isLast = true;
            }
            var colorCount = colors.Length;
            // for each line
            for (int i = 0; i < lineCount; i++)
            {
                bool isFirst;
                // line start/end
                if (!sharedSegments)
                {
                    // In polyline mode only segment 0 computes its edges from scratch; later
                    // segments take the edges prepared one iteration earlier.
                    isFirst = i == 0;
                    isLast = i == lastLineIndex;
                }
                else
                {
                    isLast = true;
                    isFirst = true;
                }

                // The loop stops once colors has no entry for the end point of segment i.
                if (colorCount <= i + 1)
                {
                    break;
                }

                // special stuff at the first point
                if (isFirst)
                {
                    // For the first segment, or for each pair in shared mode, start, end and both
                    // colors are read directly from the arrays.
                    start = points[i];
                    end = points[i + 1];

                    startColor = colors[i];
                    endColor = colors[i + 1];

                    // add faces for line 1
                    if (drawStartCap)
                    {
                        // The start cap is a disc of circleSegments triangles around the start
                        // point, drawn only when drawStartCap is set.
                        for (int j = 0; j < circleSegments; j++)
                        {
                            // vertex 1
                            vertices[index].mtpzo = start.X;
                            vertices[index].mtpzp = start.Y;
                            vertices[index].mtpzj = endColor;
                            index++;
                            // vertex 2
                            vertices[index].mtpzo = start.X + circle[j].X;
                            vertices[index].mtpzp = start.Y + circle[j].Y;
                            vertices[index].mtpzj = endColor;
                            index++;
                            // vertex 3
                            int next = j + 1;
                            if (j == (circleSegments - 1))
                            {
                                next = 0;
                            }
                            vertices[index].mtpzo = start.X + circle[next].X;
                            vertices[index].mtpzp = start.Y + circle[next].Y;
                            vertices[index].mtpzj = endColor;
                            index++;
                        }
                    }

                    // calculate angle for line only if the points are not the same point
                    if ((start.X != end.X) || (start.Y != end.Y))
                    {
                        // If start and end coincide, angle keeps its earlier value, so a
                        // zero-length segment reuses the previous orientation (0 for the very
                        // first).
                        float dx = end.X - start.X;
                        angle = (float)Math.Atan2((double)(end.Y - start.Y), (double)dx);
                    }
                    // calculate coordinates for a new surface
                    offsetX = radius * (float)Math.Sin(angle);
                    offsetY = -radius * (float)Math.Cos(angle);
                    side1Start.X = start.X + offsetX;
                    side1Start.Y = start.Y + offsetY;
                    side1End.X = end.X + offsetX;
                    side1End.Y = end.Y + offsetY;
                    side2Start.X = start.X - offsetX;
                    side2Start.Y = start.Y - offsetY;
                    side2End.X = end.X - offsetX;
                    side2End.Y = end.Y - offsetY;
                }
                else
                {
                    // Later polyline segments reuse the geometry computed by the lookahead of the
                    // previous iteration, so every point's side offsets are computed only once.
                    angle = nextAngle;
                    start = nextStart;
                    end = nextEnd;

                    side1Start = nextSide1Start;
                    side1End = nextSide1End;

                    side2Start = nextSide2Start;
                    side2End = nextSide2End;

                    // The previous end color becomes this segment's start color, which keeps the
                    // color continuous across the shared point.
                    startColor = endColor;
                    endColor = colors[i + 1];
                }

                // The lookahead prepares the next segment's edges for the following iteration's
                // else branch. It is skipped for the last segment because points[i + 2] would not
                // exist.
                if (!isLast && !sharedSegments && i < (lineCount - 1))
                {
                    // The next segment starts exactly at this segment's end, so the polyline stays
                    // connected.
                    nextStart = end;
                    nextEnd = points[i + 2];
                    if ((nextStart.X != nextEnd.X) || (nextStart.Y != nextEnd.Y))
                    {
                        float dx = nextEnd.X - nextStart.X;
                        nextAngle = (float)Math.Atan2((double)(nextEnd.Y - nextStart.Y), (double)dx);
                    }
                    offsetX = radius * (float)Math.Sin(nextAngle);
                    offsetY = -radius * (float)Math.Cos(nextAngle);
                    nextSide1Start.X = nextStart.X + offsetX;
                    nextSide1Start.Y = nextStart.Y + offsetY;
                    nextSide1End.X = nextEnd.X + offsetX;
                    nextSide1End.Y = nextEnd.Y + offsetY;
                    nextSide2Start.X = nextStart.X - offsetX;
                    nextSide2Start.Y = nextStart.Y - offsetY;
                    nextSide2End.X = nextEnd.X - offsetX;
                    nextSide2End.Y = nextEnd.Y - offsetY;
                }

                // add 1 side surface
                vertices[index].mtpzo = side1Start.X;
                vertices[index].mtpzp = side1Start.Y;
                vertices[index].mtpzj = startColor;
                index++;
                vertices[index].mtpzo = side2End.X;
                vertices[index].mtpzp = side2End.Y;
                vertices[index].mtpzj = endColor;
                index++;
                vertices[index].mtpzo = side2Start.X;
                vertices[index].mtpzp = side2Start.Y;
                vertices[index].mtpzj = startColor;
                index++;

                vertices[index].mtpzo = side1Start.X;
                vertices[index].mtpzp = side1Start.Y;
                vertices[index].mtpzj = startColor;
                index++;
                vertices[index].mtpzo = side1End.X;
                vertices[index].mtpzp = side1End.Y;
                vertices[index].mtpzj = endColor;
                index++;
                vertices[index].mtpzo = side2End.X;
                vertices[index].mtpzp = side2End.Y;
                vertices[index].mtpzj = endColor;
                index++;

                // add faces for last line
                if ((!isLast && pointCount != 2) || (isLast && isClosed && drawEndCap) || (isLast && drawEndCap))
                {
                    for (int j = 0; j < circleSegments; j++)
                    {
                        // vertex 1
                        vertices[index].mtpzo = end.X;
                        vertices[index].mtpzp = end.Y;
                        vertices[index].mtpzj = endColor;
                        index++;
                        // vertex 2
                        vertices[index].mtpzo = end.X + circle[j].X;
                        vertices[index].mtpzp = end.Y + circle[j].Y;
                        vertices[index].mtpzj = endColor;
                        index++;
                        // vertex 3
                        int next = j + 1;
                        if (j == (circleSegments - 1))
                        {
                            next = 0;
                        }
                        vertices[index].mtpzo = end.X + circle[next].X;
                        vertices[index].mtpzp = end.Y + circle[next].Y;
                        vertices[index].mtpzj = endColor;
                        index++;
                    }
                }

                // skip the second point of a shared segment
                if (sharedSegments)
                {
                    // Together with the loop increment, this advances two points per pass, so
                    // shared pairs never overlap.
                    i++;
                }
            }

            // Trims the buffer to the vertices actually written, so its length is always a
            // multiple of 3.
            Array.Resize(ref vertices, index);
            return vertices;
        }

        /// <summary>
        /// Creates triangle list for a memory segment for trianglegs gs.
        /// </summary>
        private jjkjf[] mtqjt(PointFloat[] points, bool sharedSegments, float lineWidth, jjkmw colorSource, int colorSourceIndex, jjkmx colorMode, jjkna pointStyle, bool drawEndCap, bool drawStartCap, float[] values)
        {
            // This overload writes a float from values at each vertex instead of a color. The
            // values are not padded, so a shorter array ends the geometry early.
            var pointCount = points.Length;
            float radius = lineWidth / 2.0f;
            // need 2+ points
            if (pointCount < 2)
            {
                return null;
            }

            int circleSegments = 4 + 2 * (int)Math.Sqrt((double)(lineWidth + lineWidth));
            Vector2 baseVector = new Vector2(1.0f, 0.0f);
            Matrix scaling = Matrix.Scaling(radius, radius, 0.0f);
            Matrix rotation = Matrix.Identity;
            Vector2[] circle = new Vector2[circleSegments];
            // create points
            for (int i = 0; i < circleSegments; i++)
            {
                circle[i] = baseVector;
                // transform vector
                circle[i] = Vector2.TransformCoordinate(circle[i], rotation * scaling);
                // next rotation
                rotation = Matrix.RotationZ((((float)i + 1.0f) * 2.0f * (float)Math.PI) / (float)circleSegments);
            }
            // resulting buffer size depends on the configuration
            int lineCount = pointCount - 1;
            int triangleCount;
            // Base size: 2 triangles per segment plus a joint disc at each interior point;
            // drawEndCap adds a disc at the last point and drawStartCap one at the first.
            triangleCount = lineCount * 2 + ((lineCount - 1) * circleSegments);
            if (drawEndCap)
            {
                triangleCount = lineCount * 2 + (lineCount * circleSegments);
            }
            if (drawStartCap)
            {
                triangleCount += (circleSegments);
            }
            // Shared mode and a single segment each reserve an extra disc. The buffer is trimmed
            // to the written count at the end.
            if (sharedSegments)
            {
                triangleCount += (circleSegments);
                if (lineCount == 1)
                {
                    triangleCount += (circleSegments);
                }
            }
            // A closed path without drawEndCap still draws a disc at its last point (see the
            // end-disc condition below), so room is reserved for it.
            if (!drawEndCap && points[0].X == points[pointCount - 1].X && points[0].Y == points[pointCount - 1].Y)
            {
                triangleCount += (circleSegments);
            }

            var vertices = new jjkjf[(triangleCount * 3)];

            // line points
            PointFloat start = new PointFloat();
            PointFloat side1Start = new PointFloat();
            PointFloat side2Start = new PointFloat();
            PointFloat end = new PointFloat();
            PointFloat side1End = new PointFloat();
            PointFloat side2End = new PointFloat();

            PointFloat nextStart = new PointFloat();
            PointFloat nextSide1Start = new PointFloat();
            PointFloat nextSide2Start = new PointFloat();
            PointFloat nextEnd = new PointFloat();
            PointFloat nextSide1End = new PointFloat();
            PointFloat nextSide2End = new PointFloat();

            float angle = (float)0;
            float nextAngle = (float)0;
            float offsetX, offsetY;

            bool isLast = false;

            int index = 0;
            int lastPointIndex = points.Length - 1;
            // isClosed later forces a round disc where the path returns to its start.
            bool isClosed = points[0].X == points[lastPointIndex].X && points[0].Y == points[lastPointIndex].Y;
            int lastLineIndex = lineCount - 1;
            if (sharedSegments)
            {
                // Set to true so the first toggle below makes it false.
                isLast = true;
            }
            var valueCount = values.Length;
            // for each line
            for (int i = 0; i < lineCount; i++)
            {
                bool isFirst;
                // line start/end
                if (!sharedSegments)
                {
                    isFirst = i == 0;
                    isLast = i == lastLineIndex;
                }
                else
                {
                    // In shared mode isLast alternates between pairs. For 8 points the pairs at i
                    // = 0, 2, 4, 6 get false, true, false, true, so every other pair ends in a
                    // disc.
                    isLast = !isLast;
                    isFirst = true;
                }

                // If values has no entry for point i + 1, the loop stops and the buffer is trimmed
                // below. A values array shorter than points therefore drops the trailing segments.
                if (valueCount <= i + 1)
                {
                    break;
                }

                // special stuff at the first point
                if (isFirst)
                {
                    start = points[i];
                    end = points[i + 1];

                    // add faces for line 1
                    if (drawStartCap)
                    {
                        for (int j = 0; j < circleSegments; j++)
                        {
                            // vertex 1
                            vertices[index].mtpzl.X = start.X;
                            vertices[index].mtpzl.Y = start.Y;
                            // The start cap carries the value of the segment's end point, values[i
                            // + 1], at all its vertices.
                            vertices[index].mtpzn = values[i + 1];
                            index++;
                            // vertex 2
                            vertices[index].mtpzl.X = start.X + circle[j].X;
                            vertices[index].mtpzl.Y = start.Y + circle[j].Y;
                            vertices[index].mtpzn = values[i + 1];
                            index++;
                            // vertex 3
                            int next = j + 1;
                            if (j == (circleSegments - 1))
                            {
                                next = 0;
                            }
                            vertices[index].mtpzl.X = start.X + circle[next].X;
                            vertices[index].mtpzl.Y = start.Y + circle[next].Y;
                            vertices[index].mtpzn = values[i + 1];
                            index++;
                        }
                    }

                    // calculate angle for line only if the points are not the same point
                    if ((start.X != end.X) || (start.Y != end.Y))
                    {
                        // If start and end coincide, angle keeps its earlier value, so the side
                        // edges use the last known orientation.
                        float dx = end.X - start.X;
                        angle = (float)Math.Atan2((double)(end.Y - start.Y), (double)dx);
                    }
                    // calculate coordinates for a new surface
                    offsetX = radius * (float)Math.Sin(angle);
                    offsetY = -radius * (float)Math.Cos(angle);
                    side1Start.X = start.X + offsetX;
                    side1Start.Y = start.Y + offsetY;
                    side1End.X = end.X + offsetX;
                    side1End.Y = end.Y + offsetY;
                    side2Start.X = start.X - offsetX;
                    side2Start.Y = start.Y - offsetY;
                    side2End.X = end.X - offsetX;
                    side2End.Y = end.Y - offsetY;
                }
                else
                {
                    angle = nextAngle;
                    start = nextStart;
                    end = nextEnd;

                    side1Start = nextSide1Start;
                    side1End = nextSide1End;

                    side2Start = nextSide2Start;
                    side2End = nextSide2End;
                }

                // In shared mode this lookahead can run, but isFirst is always true there, so the
                // next pair is rebuilt from its own points instead of reading these values.
                if (!isLast && i < (lineCount - 1))
                {
                    nextStart = end;
                    nextEnd = points[i + 2];
                    if ((nextStart.X != nextEnd.X) || (nextStart.Y != nextEnd.Y))
                    {
                        float dx = nextEnd.X - nextStart.X;
                        nextAngle = (float)Math.Atan2((double)(nextEnd.Y - nextStart.Y), (double)dx);
                    }
                    offsetX = radius * (float)Math.Sin(nextAngle);
                    offsetY = -radius * (float)Math.Cos(nextAngle);
                    nextSide1Start.X = nextStart.X + offsetX;
                    nextSide1Start.Y = nextStart.Y + offsetY;
                    nextSide1End.X = nextEnd.X + offsetX;
                    nextSide1End.Y = nextEnd.Y + offsetY;
                    nextSide2Start.X = nextStart.X - offsetX;
                    nextSide2Start.Y = nextStart.Y - offsetY;
                    nextSide2End.X = nextEnd.X - offsetX;
                    nextSide2End.Y = nextEnd.Y - offsetY;
                }

                // add 1 side surface
                vertices[index].mtpzl.X = side1Start.X;
                vertices[index].mtpzl.Y = side1Start.Y;
                // Start corners carry values[i] and end corners values[i + 1], so the value is
                // interpolated along each segment.
                vertices[index].mtpzn = values[i];
                index++;
                vertices[index].mtpzl.X = side2End.X;
                vertices[index].mtpzl.Y = side2End.Y;
                vertices[index].mtpzn = values[i + 1];
                index++;
                vertices[index].mtpzl.X = side2Start.X;
                vertices[index].mtpzl.Y = side2Start.Y;
                vertices[index].mtpzn = values[i];
                index++;

                vertices[index].mtpzl.X = side1Start.X;
                vertices[index].mtpzl.Y = side1Start.Y;
                vertices[index].mtpzn = values[i];
                index++;
                vertices[index].mtpzl.X = side1End.X;
                vertices[index].mtpzl.Y = side1End.Y;
                vertices[index].mtpzn = values[i + 1];
                index++;
                vertices[index].mtpzl.X = side2End.X;
                vertices[index].mtpzl.Y = side2End.Y;
                vertices[index].mtpzn = values[i + 1];
                index++;

                // add faces for last line
                if (!isLast || (isLast && isClosed) || (isLast && drawEndCap))
                {
                    for (int j = 0; j < circleSegments; j++)
                    {
                        // vertex 1
                        vertices[index].mtpzl.X = end.X;
                        vertices[index].mtpzl.Y = end.Y;
                        vertices[index].mtpzn = values[i + 1];
                        index++;
                        // vertex 2
                        vertices[index].mtpzl.X = end.X + circle[j].X;
                        vertices[index].mtpzl.Y = end.Y + circle[j].Y;
                        vertices[index].mtpzn = values[i + 1];
                        index++;
                        // vertex 3
                        int next = j + 1;
                        if (j == (circleSegments - 1))
                        {
                            next = 0;
                        }
                        vertices[index].mtpzl.X = end.X + circle[next].X;
                        vertices[index].mtpzl.Y = end.Y + circle[next].Y;
                        vertices[index].mtpzn = values[i + 1];
                        index++;
                    }
                }

                // skip the second point of a shared segment
                if (sharedSegments)
                {
                    // Together with the loop increment, this moves to the next disjoint pair.
                    i++;
                }
            }

            // Trims the upper-bound buffer to the vertices actually written.
            Array.Resize(ref vertices, index);
            return vertices;
        }

        /// <summary>
        /// Creates triangle list for a memory segment for linespoints gs.
        /// </summary>
        private jjkje[] mtqjw(PointFloat[] points, bool sharedSegments, float lineWidth, int color)
        {
            // This builder uses a single color and no round caps. Consecutive polyline segments
            // are joined with two flat triangles instead of a disc.
            var pointCount = points.Length;
            // need 2+ points
            if (pointCount < 2)
            {
                return null;
            }

            // resulting buffer size depends on the configuration
            int lineCount = pointCount - 1;
            // Shared mode: 6 vertices per pair. Polyline mode: 6 per segment plus 6 per interior
            // joint, which gives (lineCount − 1) * 12 + 6. For 4 points: 2 * 12 + 6 = 30, exactly
            // 3 rectangles and 2 joints.
            int vertexCount;
            if (sharedSegments)
            {
                vertexCount = (pointCount / 2) * 6;
            }
            else
            {
                vertexCount = ((lineCount - 1) * 12) + 6;
            }
            var vertices = new jjkje[vertexCount];

            // line points
            PointFloat start = new PointFloat();
            PointFloat side1Start = new PointFloat();
            PointFloat side2Start = new PointFloat();
            PointFloat end = new PointFloat();
            PointFloat side1End = new PointFloat();
            PointFloat side2End = new PointFloat();
            // points of the next line
            PointFloat nextStart = new PointFloat();
            PointFloat nextSide1Start = new PointFloat();
            PointFloat nextSide2Start = new PointFloat();
            PointFloat nextEnd = new PointFloat();
            PointFloat nextSide1End = new PointFloat();
            PointFloat nextSide2End = new PointFloat();
            // points of the connection between two lines
            PointFloat joint1 = new PointFloat();
            PointFloat joint2 = new PointFloat();
            PointFloat joint3 = new PointFloat();
            PointFloat joint4 = new PointFloat();
            PointFloat joint5 = new PointFloat();
            PointFloat joint6 = new PointFloat();

            float halfWidth = lineWidth / 2;
            bool isLast = false;
            float offsetX, offsetY;
            int index = 0;
            bool hasJoint = false;
            // All vertex and joint colors start from color and are never changed, so the whole
            // line is one color.
            int color1 = color;
            int color2 = color1;
            int jointColor1 = color1;
            int jointColor2 = color1;
            if (sharedSegments)
            {
                isLast = true;
            }
            int lastLineIndex = lineCount - 1;
            // for each line
            for (int i = 0; i < lineCount; i++)
            {
                bool isFirst;
                // line start/end
                if (!sharedSegments)
                {
                    isFirst = i == 0;
                    isLast = i == lastLineIndex;
                }
                else
                {
                    // The toggle here has no effect on output, because the joint and lookahead
                    // steps also require sharedSegments to be false.
                    isLast = !isLast;
                    isFirst = true;
                }

                // add connection to the previous line
                if (hasJoint && !sharedSegments)
                {
                    vertices[index].mtpzo = joint1.X;
                    vertices[index].mtpzp = joint1.Y;
                    vertices[index].mtpzj = jointColor1;
                    index++;
                    vertices[index].mtpzo = joint2.X;
                    vertices[index].mtpzp = joint2.Y;
                    vertices[index].mtpzj = jointColor1;
                    index++;
                    vertices[index].mtpzo = joint3.X;
                    vertices[index].mtpzp = joint3.Y;
                    vertices[index].mtpzj = jointColor1;
                    index++;
                    vertices[index].mtpzo = joint4.X;
                    vertices[index].mtpzp = joint4.Y;
                    vertices[index].mtpzj = jointColor2;
                    index++;
                    vertices[index].mtpzo = joint5.X;
                    vertices[index].mtpzp = joint5.Y;
                    vertices[index].mtpzj = jointColor2;
                    index++;
                    vertices[index].mtpzo = joint6.X;
                    vertices[index].mtpzp = joint6.Y;
                    vertices[index].mtpzj = jointColor2;
                    index++;
                    hasJoint = false;
                }

                // calculate segment coordinates
                var normal = new Vector2(0, 0);
                if (isFirst)
                {
                    start = points[i];
                    end = points[i + 1];
                    if ((start.X != end.X) || (start.Y != end.Y))
                    {
                        float dx = end.X - start.X;
                        float dy = end.Y - start.Y;
                        // (dy, −dx) is the direction turned a quarter turn clockwise, the same
                        // side as the angle-based builders. For (0,0) to (10,0) with halfWidth 2:
                        // normal (0,−1), side1 runs at y = −2 and side2 at y = 2.
                        normal = new Vector2(dy, -dx);
                        normal.Normalize();
                    }
                    offsetX = halfWidth * normal.X;
                    offsetY = halfWidth * normal.Y;
                    side1Start.X = start.X + offsetX;
                    side1Start.Y = start.Y + offsetY;
                    side1End.X = end.X + offsetX;
                    side1End.Y = end.Y + offsetY;
                    side2Start.X = start.X - offsetX;
                    side2Start.Y = start.Y - offsetY;
                    side2End.X = end.X - offsetX;
                    side2End.Y = end.Y - offsetY;
                }
                else
                {
                    start = nextStart;
                    end = nextEnd;

                    side1Start = nextSide1Start;
                    side1End = nextSide1End;

                    side2Start = nextSide2Start;
                    side2End = nextSide2End;
                }

                // calculate the next line and the connection to it
                if (!isLast && !sharedSegments && i < lineCount - 1)
                {
                    // The next segment starts at this segment's end, so its edges are computed
                    // from the same point, keeping the polyline connected.
                    nextStart = end;
                    nextEnd = points[i + 2];
                    if ((nextStart.X != nextEnd.X) || (nextStart.Y != nextEnd.Y))
                    {
                        float dx = nextEnd.X - nextStart.X;
                        float dy = nextEnd.Y - nextStart.Y;
                        normal = new Vector2(dy, -dx);
                        normal.Normalize();
                    }
                    offsetX = halfWidth * normal.X;
                    offsetY = halfWidth * normal.Y;
                    nextSide1Start.X = nextStart.X + offsetX;
                    nextSide1Start.Y = nextStart.Y + offsetY;
                    nextSide1End.X = nextEnd.X + offsetX;
                    nextSide1End.Y = nextEnd.Y + offsetY;
                    nextSide2Start.X = nextStart.X - offsetX;
                    nextSide2Start.Y = nextStart.Y - offsetY;
                    nextSide2End.X = nextEnd.X - offsetX;
                    nextSide2End.Y = nextEnd.Y - offsetY;

                    // The joint is two triangles at the shared point. (side1End, nextSide1Start,
                    // end) fills the wedge on side 1, and (end, nextSide2Start, side2End) fills
                    // side 2, so a bend shows no notch on its outer side.
                    joint1 = side1End;
                    joint2 = nextSide1Start;
                    joint3 = end;
                    joint4 = end;
                    joint5 = nextSide2Start;
                    joint6 = side2End;

                    hasJoint = true;
                }

                // actual line
                vertices[index].mtpzo = side1Start.X;
                vertices[index].mtpzp = side1Start.Y;
                vertices[index].mtpzj = color1;
                index++;
                vertices[index].mtpzo = side2End.X;
                vertices[index].mtpzp = side2End.Y;
                vertices[index].mtpzj = color1;
                index++;
                vertices[index].mtpzo = side2Start.X;
                vertices[index].mtpzp = side2Start.Y;
                vertices[index].mtpzj = color1;
                index++;

                vertices[index].mtpzo = side1Start.X;
                vertices[index].mtpzp = side1Start.Y;
                vertices[index].mtpzj = color2;
                index++;
                vertices[index].mtpzo = side1End.X;
                vertices[index].mtpzp = side1End.Y;
                vertices[index].mtpzj = color2;
                index++;
                vertices[index].mtpzo = side2End.X;
                vertices[index].mtpzp = side2End.Y;
                vertices[index].mtpzj = color2;
                index++;

                // skip the second point of a shared segment
                if (sharedSegments)
                {
                    // Together with the loop increment, this moves to the next disjoint pair.
                    i++;
                }
            }
            // In polyline mode the buffer is already exactly full; in shared mode an odd point
            // count leaves nothing unused either, so the resize only guards the written length.
            Array.Resize(ref vertices, index);
            return vertices;
        }
        #endregion
    }
}

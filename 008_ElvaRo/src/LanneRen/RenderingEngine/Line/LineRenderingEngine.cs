/*
 * Converts point lists into vertex arrays for drawing polylines, either solid or cut into dashes,
 * with a colour per vertex or a float value per point. The solid builders walk the segments in
 * order and compute each segment's four corners from its angle and half the width. They prepare
 * the following segment's corners one pass early and carry them forward, so that look-ahead must
 * run even for segments they skip. The dashed builders first clip each segment to the back buffer
 * with CalculateIntersectionWithArea, then cut it with PushForDashedLine. One Dash_State is passed
 * by reference through all segments of a call, so the dash pattern continues across segment
 * boundaries. PushLine gathers its output in an ArrayPool buffer that it enlarges on demand, and
 * for connected lines it adds two wedge triangles at each corner; the value variants build plain
 * arrays.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;

namespace LanneRen.RenderingEngine.Line
{
    // Dashed line related logic
    internal partial class LineRenderingEngine : ElvaRo.RenderingEngine.RenderingEngineBase, ILineRenderer
    {
        /// <summary>
        /// Build quads (triangle pairs) for a solid polyline.
        /// </summary>
        private Vertex[] PushSolidLine(PointFloat[] points, float _width, GeometryCalculationType _pattern, 
          int _dashLength, AntialiasingMode _antialiasing, ResolutionMode _resolution, int _color, out int _length, out bool _cached)
        {
            // Builds one quad per segment, taking each segment's corners from the look-ahead of
            // the previous pass instead of recomputing them. Returns null with _length 0 when
            // there are fewer than two points. For widths of 1 or less each drawn segment writes
            // only two vertices instead of six, so the leased array is larger than the output and
            // only the first _length entries count.
            _length = 0;
            _cached = false;
            int numOfLines = points.Length;

            // No line segments
            if (numOfLines < 2)
            {
                return null;
            }

            // Example: 5 points give 4 segments, so 24 vertex slots are requested from
            // GetNextVertexLease, which also sets _cached.
            int numOfSegments = numOfLines - 1;

            // Each line segment has a rectangle with 2 triangles, each with 3 vertices
            int numOfVertices = numOfSegments * 2 * 3;

            // Get vertex lease
            Vertex[] vertices = GetNextVertexLease(null, numOfVertices, out _cached);

            // Vertex table index
            int vIndex = 0;
            // Line start point p1 and end point p2 coordinates
            PointFloat p1, p2; p1 = new PointFloat(); p2 = new PointFloat();
            // Calculated line width p1_1, p1_2, p2_1, p2_2
            PointFloat p1_1, p1_2, p2_1, p2_2; p1_1 = new PointFloat(); p1_2 = new PointFloat(); p2_1 = new PointFloat(); p2_2 = new PointFloat();
            // Next line start point p1_p and end point p2_p coordinates
            PointFloat p1_p, p2_p; p1_p = new PointFloat(); p2_p = new PointFloat();
            // Calculated line width of the next line p1_1_p, p1_2_p, p2_1_p, p2_2_p
            PointFloat p1_1_p, p1_2_p, p2_1_p, p2_2_p; p1_1_p = new PointFloat(); p1_2_p = new PointFloat(); p2_1_p = new PointFloat(); p2_2_p = new PointFloat();

            // Angle of line p1 to p2
            float angleP_P2 = 0;
            // Angle of the next line
            float angleP1 = 0;

            // Line thickness
            float halfWidth = _width / 2.0f;
            // Offset from the line to its edge
            float x;
            // Each offset pair is halfWidth times the cosine and sine of one angle, so its length
            // is always halfWidth. Example: a width of 6 places each edge point 3 away from the
            // centre-line point it is shifted from.
            float y;
            // Get color
            int color = _color;
            // Set last added point
            PointFloat lastTargetPoint = new PointFloat(); float tresholdPixels = 1; // Ignore points that are too close
            // A segment whose end point lies within 1 pixel on both axes of the last kept point is skipped, so very short
            // segments do not produce sliver quads. The first segment is always kept.
            for (int i = 0; i < numOfSegments; i++)
            {
                // skipSegment only suppresses vertex output. The look-ahead corners for the next
                // segment are still computed further down, because every later pass starts from
                // those carried values.
                bool skipSegment = false;
                if (i == 0)
                {
                    // The first segment is never tested; its end point becomes the reference for
                    // the closeness test of the segments after it.
                    lastTargetPoint = points[1];
                }
                else
                {
                    // Check if source and target points are too close and ignore
                    if (points[i + 1].X >= lastTargetPoint.X - tresholdPixels && points[i + 1].X <= lastTargetPoint.X + tresholdPixels &&
                        points[i + 1].Y >= lastTargetPoint.Y - tresholdPixels && points[i + 1].Y <= lastTargetPoint.Y + tresholdPixels)
                    {
                        // Example: with the last kept point at (10,10), an end point at (10.5,11)
                        // lies inside the inclusive ±1 box and is skipped, while (11.2,10) is
                        // kept. lastTargetPoint does not move on a skip, so a run of tiny steps is
                        // measured against the same kept point until one of them leaves the box.
                        skipSegment = true;
                    }
                    else
                    {
                        lastTargetPoint = points[i + 1];
                    }
                }
                // On the last segment there is no points[i+2], so the look-ahead block below must
                // not run.
                bool lastIteration = (i == numOfSegments - 1);
                // Generate points for the first line
                if (i == 0)
                {
                    // Line start points
                    p1 = points[i];
                    p2 = points[i+1];

                    // Calculate angle between pixels
                    if (p1.X != p2.X || p1.Y != p2.Y)
                    {
                        // When the first two points coincide, the angle keeps its initial 0. The
                        // quad then still gets a fixed orientation of width offsets around a
                        // zero-length segment.
                        angleP_P2 = GetAngle(p1.X, p1.Y, p2.X, p2.Y);
                    }
                    // Calculate line width pixels
                    x = halfWidth * (float)Math.Cos(angleP_P2 - cfPI_Per2); y = halfWidth * (float)Math.Sin(angleP_P2 - cfPI_Per2);
                    // Both ends are shifted by the same offset, so p1_1 and p2_1 form one long
                    // side of the quad.
                    p1_1.X = p1.X + x; p1_1.Y = p1.Y + y; p2_1.X = p2.X + x; p2_1.Y = p2.Y + y;

                    x = halfWidth * (float)Math.Cos(angleP_P2 + cfPI_Per2); y = halfWidth * (float)Math.Sin(angleP_P2 + cfPI_Per2);
                    // Same shift on the opposite side, giving the quad's other long side through
                    // p1_2 and p2_2.
                    p1_2.X = p1.X + x; p1_2.Y = p1.Y + y; p2_2.X = p2.X + x; p2_2.Y = p2.Y + y;
                }
                else
                {
                    // Later segments take their angle and all four corners from the previous
                    // pass's look-ahead. The corners are not rebuilt from points[i], so the
                    // look-ahead must have run on every earlier pass, whether or not that segment
                    // was skipped.
                    angleP_P2 = angleP1;

                    p1 = p1_p;
                    p2 = p2_p;

                    p1_1 = p1_1_p;
                    p1_2 = p1_2_p;

                    p2_1 = p2_1_p;
                    p2_2 = p2_2_p;
                }
                // Generate points when it's not last iteration
                if (!lastIteration)
                {
                    // The next segment starts at the current end point. If it has zero length, it
                    // keeps the current angle.
                    p1_p = p2;
                    // points[i+2] exists here because lastIteration is false, which means i is at
                    // most numOfSegments − 2.
                    p2_p = points[i+2];

                    if (p2_p.X == p1_p.X && p1_p.Y == p2_p.Y)
                    {
                        angleP1 = angleP_P2;
                    }
                    else
                    {
                        angleP1 = GetAngle(p1_p.X, p1_p.Y, p2_p.X, p2_p.Y);
                    }

                    // Calculate line width pixels
                    x = halfWidth * (float)Math.Cos(angleP1 - cfPI_Per2); y = halfWidth * (float)Math.Sin(angleP1 - cfPI_Per2);
                    p1_1_p.X = p1_p.X + x; p1_1_p.Y = p1_p.Y + y; p2_1_p.X = p2_p.X + x; p2_1_p.Y = p2_p.Y + y;

                    x = halfWidth * (float)Math.Cos(angleP1 + cfPI_Per2); y = halfWidth * (float)Math.Sin(angleP1 + cfPI_Per2);
                    p1_2_p.X = p1_p.X + x; p1_2_p.Y = p1_p.Y + y; p2_2_p.X = p2_p.X + x; p2_2_p.Y = p2_p.Y + y;
                }
            

                // The skip test comes after the look-ahead so the carried corners stay in step
                // with the point index. Moving it earlier would leave the next pass drawing from
                // stale corners.
                if (skipSegment)
                {
                    continue;
                }

                // Generate triangle vertices for a line
                if (_width <= 1)
                {
                    // Generate line
                    vertices[vIndex].x = p1.X;
                    // Thin mode emits only the two centre-line end points per segment, without
                    // width offsets.
                    vertices[vIndex].y = p1.Y;
                    vertices[vIndex].color = color;
                    vIndex += 1;

                    vertices[vIndex].x = p2.X;
                    vertices[vIndex].y = p2.Y;
                    vertices[vIndex].color = color;
                    vIndex += 1;
                }
                else
                {
                    // Generate first triangle
                    vertices[vIndex].x = p1_1.X;
                    // The quad p1_1, p2_1, p2_2, p1_2 is split along its p1_1–p2_2 diagonal. The
                    // two triangles share that edge and together cover the whole quad.
                    vertices[vIndex].y = p1_1.Y;
                    vertices[vIndex].color = color;
                    vIndex += 1;

                    vertices[vIndex].x = p2_2.X;
                    vertices[vIndex].y = p2_2.Y;
                    vertices[vIndex].color = color;
                    vIndex += 1;

                    vertices[vIndex].x = p1_2.X;
                    vertices[vIndex].y = p1_2.Y;
                    vertices[vIndex].color = color;
                    vIndex += 1;

                    // Generate second triangle
                    vertices[vIndex].x = p1_1.X;
                    vertices[vIndex].y = p1_1.Y;
                    vertices[vIndex].color = color;
                    vIndex += 1;

                    vertices[vIndex].x = p2_1.X;
                    vertices[vIndex].y = p2_1.Y;
                    vertices[vIndex].color = color;
                    vIndex += 1;

                    vertices[vIndex].x = p2_2.X;
                    vertices[vIndex].y = p2_2.Y;
                    vertices[vIndex].color = color;
                    vIndex += 1;
                }
            }
            // _length counts only the vertices actually written. Skipped segments and thin mode
            // leave the tail of the array unused, and nothing here clears it.
            _length = vIndex;
            return vertices;
        }

        /// <summary>
        /// Build quads (triangle pairs) for a solid polyline with a value per point.
        /// </summary>
        private ValueVertex[] PushSolidVertexArray(PointFloat[] points, float _width, GeometryCalculationType _pattern,
          int _dashLength, AntialiasingMode _antialiasing, ResolutionMode _resolution, float[] _values)
        {
            // Uses the same corner walk as PushSolidLine, but writes ValueVertex entries into a
            // new array and always emits triangles, whatever the width. _values is read at i and
            // i+1 for each drawn segment, so it needs at least as many entries as there are
            // points.
            int numOfLines = points.Length;

            // No line segments
            if (numOfLines < 2)
            {
                return null;
            }

            int numOfSegments = numOfLines - 1;

            // Each line segment has a rectangle with 2 triangles, each with 3 vertices
            ValueVertex[] vertices = new ValueVertex[numOfSegments * 2 * 3];

            // Line start point p1 and end point p2 coordinates
            PointFloat p1, p2; p1 = new PointFloat(); p2 = new PointFloat();
            // Calculated line width p1_1, p1_2, p2_1, p2_2
            PointFloat p1_1, p1_2, p2_1, p2_2; p1_1 = new PointFloat(); p1_2 = new PointFloat(); p2_1 = new PointFloat(); p2_2 = new PointFloat();
            // Next line start point p1_p and end point p2_p coordinates
            PointFloat p1_p, p2_p; p1_p = new PointFloat(); p2_p = new PointFloat();
            // Calculated line width of the next line p1_1_p, p1_2_p, p2_1_p, p2_2_p
            PointFloat p1_1_p, p1_2_p, p2_1_p, p2_2_p; p1_1_p = new PointFloat(); p1_2_p = new PointFloat(); p2_1_p = new PointFloat(); p2_2_p = new PointFloat();

            // Angle of line p1 to p2
            float angleP_P2 = 0;
            // Angle of the next line
            float angleP1 = 0;

            // Line thickness
            float halfWidth = _width / 2.0f;
            // Offset from the line to its edge
            float x;
            float y;
            // Vertex table index
            int vIndex = 0;
            // Uses the same inclusive ±1 closeness box as PushSolidLine: a segment is skipped when
            // its end point falls within one unit of the last kept end point on both axes.
            float tresholdPixels = 1; // Ignore points that are too close
            // Set last added point
            PointFloat lastTargetPoint = new PointFloat();
            for (int i = 0; i < numOfSegments; i++)
            {
                bool skipSegment = false;
                if (i == 0)
                {
                    lastTargetPoint = points[1];
                }
                else
                {
                    // Check if source and target points are too close and ignore
                    if (points[i + 1].X >= lastTargetPoint.X - tresholdPixels && points[i + 1].X <= lastTargetPoint.X + tresholdPixels &&
                        points[i + 1].Y >= lastTargetPoint.Y - tresholdPixels && points[i + 1].Y <= lastTargetPoint.Y + tresholdPixels)
                    {
                        skipSegment = true;
                    }
                    else
                    {
                        lastTargetPoint = points[i + 1];
                    }
                }
                bool lastIteration = (i == numOfSegments - 1);
                // Generate points for the first line
                if (i == 0)
                {
                    // Line start points
                    p1 = points[i];
                    p2 = points[i + 1];

                    // Calculate angle between pixels
                    if (p1.X != p2.X || p1.Y != p2.Y)
                    {
                        angleP_P2 = GetAngle(p1.X, p1.Y, p2.X, p2.Y);
                    }
                    // Calculate line width pixels
                    x = halfWidth * (float)Math.Cos(angleP_P2 - cfPI_Per2); y = halfWidth * (float)Math.Sin(angleP_P2 - cfPI_Per2);
                    p1_1.X = p1.X + x; p1_1.Y = p1.Y + y; p2_1.X = p2.X + x; p2_1.Y = p2.Y + y;

                    x = halfWidth * (float)Math.Cos(angleP_P2 + cfPI_Per2); y = halfWidth * (float)Math.Sin(angleP_P2 + cfPI_Per2);
                    p1_2.X = p1.X + x; p1_2.Y = p1.Y + y; p2_2.X = p2.X + x; p2_2.Y = p2.Y + y;
                }
                else
                {
                    angleP_P2 = angleP1;

                    p1 = p1_p;
                    p2 = p2_p;

                    p1_1 = p1_1_p;
                    p2_1 = p2_1_p;

                    p1_2 = p1_2_p;
                    p2_2 = p2_2_p;
                }
                // Generate points when it's not last iteration
                if (!lastIteration)
                {
                    // The next segment starts at the current end point, so adjacent quads share
                    // centre-line end points. Their corners differ when the angles differ.
                    p1_p = p2;
                    p2_p = points[i + 2];

                    if (p2_p.X == p1_p.X && p1_p.Y == p2_p.Y)
                    {
                        angleP1 = angleP_P2;
                    }
                    else
                    {
                        angleP1 = GetAngle(p1_p.X, p1_p.Y, p2_p.X, p2_p.Y);
                    }

                    // Calculate line width pixels
                    x = halfWidth * (float)Math.Cos(angleP1 - cfPI_Per2); y = halfWidth * (float)Math.Sin(angleP1 - cfPI_Per2);
                    p1_1_p.X = p1_p.X + x; p1_1_p.Y = p1_p.Y + y; p2_1_p.X = p2_p.X + x; p2_1_p.Y = p2_p.Y + y;

                    x = halfWidth * (float)Math.Cos(angleP1 + cfPI_Per2); y = halfWidth * (float)Math.Sin(angleP1 + cfPI_Per2);
                    p1_2_p.X = p1_p.X + x; p1_2_p.Y = p1_p.Y + y; p2_2_p.X = p2_p.X + x; p2_2_p.Y = p2_p.Y + y;
                }

                // As in PushSolidLine, the skip comes after the look-ahead so the next pass still
                // has corners matching points[i+1] and points[i+2].
                if (skipSegment)
                {
                    continue;
                }

                // Generate first triangle
                vertices[vIndex].position.X = p1_1.X;
                vertices[vIndex].position.Y = p1_1.Y;
                // Corners on the p1 side carry the start point's value and corners on the p2 side
                // the end point's value. Example: values 0 and 10 give p1_1 and p1_2 the value 0,
                // and p2_1 and p2_2 the value 10, so the value varies along the quad.
                vertices[vIndex].value = _values[i];
                vIndex += 1;

                vertices[vIndex].position.X = p2_2.X;
                vertices[vIndex].position.Y = p2_2.Y;
                vertices[vIndex].value = _values[i + 1];
                vIndex += 1;

                vertices[vIndex].position.X = p1_2.X;
                vertices[vIndex].position.Y = p1_2.Y;
                vertices[vIndex].value = _values[i];
                vIndex += 1;

                // Generate second triangle
                vertices[vIndex].position.X = p1_1.X;
                vertices[vIndex].position.Y = p1_1.Y;
                vertices[vIndex].value = _values[i];
                vIndex += 1;

                vertices[vIndex].position.X = p2_1.X;
                vertices[vIndex].position.Y = p2_1.Y;
                vertices[vIndex].value = _values[i + 1];
                vIndex += 1;

                vertices[vIndex].position.X = p2_2.X;
                vertices[vIndex].position.Y = p2_2.Y;
                vertices[vIndex].value = _values[i + 1];
                vIndex += 1;
            }
            // Trims the array to the vertices written. Example: 4 segments with one skipped leave
            // 18 of the 24 slots, so the array is cut to 18.
            Array.Resize(ref vertices, vIndex);
            return vertices;
        }

        /// <summary>
        /// Build dashed quads (triangle pairs) for line.
        /// Number of vertices used is returned in _length.
        /// </summary>
        private Vertex[] PushLine(PointFloat[] points, bool join, float lineWidth, GeometryCalculationType geometryCalculationType, int dashLength,
                                  AntialiasingMode antialiasing, int vertexColor, out int _length, out bool _cached, int[] dashStyles = null)
        {
            // _cached is always true here because the output buffer is rented from
            // ArrayPool<Vertex>.Shared. Rent can return a longer array than requested, so only the
            // first _length entries are meaningful.
            _length = 0;
            _cached = true;

            // Example: 10 points with a dashLength of 2 rent at least 1000 vertices. A dashLength
            // of 0 requests an empty array, which then grows on the first append.
            int sourcePointCount = points.Length;

            // Estimate as default
            Vertex[] vertices = ArrayPool<Vertex>.Shared.Rent(sourcePointCount * dashLength * 50);

            // One Dash_State covers the whole call, so the dash phase runs on from one segment or
            // pair into the next. It starts null and is created by the first PushForDashedLine
            // call.
            Dash_State dashState = null;

            // Check line type
            if (join)
            {
                PointFloat sourceUp, sourceDown, targetUp, targetDown;

                // Make pairs of points and generate line out of them
                for (int i = 0; i < sourcePointCount / 2; i++)
                {
                    // Pair i uses points 2i and 2i+1, and pairs are drawn independently. With an
                    // odd count the integer division drops the last point; for example, 5 points
                    // give 2 pairs.
                    PointFloat source_ = points[i * 2];
                    PointFloat target_ = points[(i * 2) + 1];
                    // Ignore if both points are outside the plot area
                    if (!CalculateIntersectionWithArea(ref source_, ref target_))
                    {
                        // Each pair is coloured from dashStyles at its first point's index, so
                        // entries at odd indexes are not read in this mode.
                        if (dashStyles != null)
                        {
                            vertexColor = dashStyles[i * 2];
                        }

                        // The edge points returned here go unused, because join mode adds no
                        // corner fill between independent pairs.
                        Vertex[] newLines = PushForDashedLine(source_, target_, lineWidth, geometryCalculationType, dashLength, vertexColor, ref dashState, out sourceUp, out sourceDown, out targetUp, out targetDown);

                        if (newLines.Length != 0)
                        {
                            // Check if reserved buffer is large enough
                            if (vertices.Length < _length + newLines.Length)
                            {
                                // Rents at least the combined size, copies the written prefix
                                // across and returns the old buffer to the pool. The old array
                                // must not be touched after Return.
                                Vertex[] temp = ArrayPool<Vertex>.Shared.Rent(_length + newLines.Length);
                                // Move data from old buffer 
                                Array.Copy(vertices, 0, temp, 0, _length);
                                // Return old buffer
                                ArrayPool<Vertex>.Shared.Return(vertices, false);
                                vertices = temp;
                            }
                            // New pieces are appended directly after the _length vertices already
                            // written.
                            Array.Copy(newLines, 0, vertices, _length, newLines.Length);
                            _length += newLines.Length;
                        }
                    }
                }
            }
            else
            {
                PointFloat prevTargetUp = new PointFloat();
                PointFloat prevTargetDown = new PointFloat();

                // Make pairs of points and generate line out of them
                for (int i = 0; i < sourcePointCount - 1; i++)
                {
                    // Segment i joins points i and i+1, so n points give n−1 segments. Clipping
                    // changes only the local copies, not the caller's points.
                    PointFloat source_ = points[i];
                    PointFloat target_ = points[i + 1];

                    // Ignore if both points are outside the plot area
                    if (!CalculateIntersectionWithArea(ref source_, ref target_))
                    {
                        if (dashStyles != null)
                        {
                            // Segment i is coloured from dashStyles[i], so dashStyles needs at
                            // least points.Length − 1 entries here.
                            vertexColor = dashStyles[i];
                        }

                        PointFloat sourceUp, sourceDown, targetUp, targetDown;
                        Vertex[] newLines = PushForDashedLine(source_, target_, lineWidth, geometryCalculationType, dashLength, vertexColor, ref dashState, out sourceUp, out sourceDown, out targetUp, out targetDown);

                        if (newLines.Length != 0)
                        {
                            // Check if reserved buffer is large enough
                            if (vertices.Length < _length + newLines.Length)
                            {
                                Vertex[] temp = ArrayPool<Vertex>.Shared.Rent(_length + newLines.Length);
                                // Move data from old buffer 
                                Array.Copy(vertices, 0, temp, 0, _length);
                                // Return old buffer
                                ArrayPool<Vertex>.Shared.Return(vertices, false);
                                vertices = temp;
                            }
                            Array.Copy(newLines, 0, vertices, _length, newLines.Length);
                            _length += newLines.Length;
                        }

                        // Make fill triangles to fill the _width gap between lines if any
                        PointFloat resultPoint;
                        // dashState is not null here, because PushForDashedLine has already
                        // created it. The test intersects the line through this segment's first
                        // cross-section (sourceUp–sourceDown) with the previous segment's last one
                        // (prevTargetUp–prevTargetDown). That intersection becomes the shared tip
                        // of the two wedges that cover the gap on each side of the corner.
                        if (dashState.write && CalculateLinesIntersection(sourceUp, sourceDown, prevTargetUp, prevTargetDown, out resultPoint))
                        {
                            // Check if reserved buffer is large enough
                            if (vertices.Length < _length + 6)
                            {
                                Vertex[] temp = ArrayPool<Vertex>.Shared.Rent(_length + 6);
                                // Move data from old buffer 
                                Array.Copy(vertices, 0, temp, 0, _length);
                                // Return old buffer
                                ArrayPool<Vertex>.Shared.Return(vertices, false);
                                vertices = temp;
                            }

                            // fill[0] holds the shared tip and the colour is set once on all three
                            // vertices. Only fill[1] and fill[2] are rewritten for the second
                            // wedge.
                            Vertex[] fill = new Vertex[3];

                            // Intersection
                            fill[0].x = resultPoint.X;
                            fill[0].y = resultPoint.Y;
                            fill[0].color = vertexColor;
                            fill[1].color = vertexColor;
                            fill[2].color = vertexColor;

                            // Previous target up and source up
                            fill[1].x = prevTargetUp.X;
                            fill[1].y = prevTargetUp.Y;
                            fill[2].x = sourceUp.X;
                            fill[2].y = sourceUp.Y;

                            // Copy to out
                            vertices[_length++] = fill[0];
                            vertices[_length++] = fill[1];
                            vertices[_length++] = fill[2];

                            // Previous target down and source down
                            fill[1].x = prevTargetDown.X;
                            fill[1].y = prevTargetDown.Y;
                            fill[2].x = sourceDown.X;
                            fill[2].y = sourceDown.Y;

                            // Copy to out
                            vertices[_length++] = fill[0];
                            vertices[_length++] = fill[1];
                            vertices[_length++] = fill[2];
                        }

                        // keep last points for gap fill
                        prevTargetUp = targetUp;
                        prevTargetDown = targetDown;
                    }
                }
            }
            // The rented array is returned as is; the first _length entries hold the geometry.
            return vertices;
        }

        /// <summary>
        /// Test clipping for both points
        /// </summary>
        /// <returns>Return true if the line is left out of the area</returns>
        private bool CalculateIntersectionWithArea(ref PointFloat source, ref PointFloat target)
        {
            // Both tests use inclusive bounds. With an 800×600 back buffer, (800,600) counts as
            // inside and (800.5,10) as outside. The method clips by rewriting source and target
            // through ref, and it returns true only when nothing of the segment is to be drawn.
            bool source_isInPlot = ((source.X >= 0.0) && (source.X <= m_iBackBufferW) && (source.Y >= 0.0) && (source.Y <= m_iBackBufferH));
            bool target_isInPlot = ((target.X >= 0.0) && (target.X <= m_iBackBufferW) && (target.Y >= 0.0) && (target.Y <= m_iBackBufferH));

            bool leaveOut = false;

            // Both points are inside the canvas so can be drawn directly
            if (source_isInPlot && target_isInPlot)
            {
                leaveOut = false;
            }
            // One of the points must be outside the canvas, find intersection with boundary
            else if (source_isInPlot || target_isInPlot)
            {
                // Canvas corners
                PointFloat topLeft = new PointFloat(); topLeft.X = 0; topLeft.Y = 0;
                PointFloat bottomLeft = new PointFloat(); bottomLeft.X = 0; bottomLeft.Y = m_iBackBufferH;
                PointFloat topRight = new PointFloat(); topRight.X = m_iBackBufferW; topRight.Y = 0;
                PointFloat bottomRight = new PointFloat(); bottomRight.X = m_iBackBufferW; bottomRight.Y = m_iBackBufferH;

                // The && chain stops at the first edge that reports a crossing, so intersection
                // holds that edge's point. Edges are tried in the order top, right, bottom, left.
                PointFloat intersection;

                // Test against top, right, bottom and left boundaries of canvas
                if (!CalculateLinesIntersection(source, target, topLeft, topRight, out intersection)
                    && !CalculateLinesIntersection(source, target, topRight, bottomRight, out intersection)
                    && !CalculateLinesIntersection(source, target, bottomLeft, bottomRight, out intersection)
                    && !CalculateLinesIntersection(source, target, bottomLeft, topLeft, out intersection))
                {
                    // One end is inside, but none of the four edges reported a crossing, so the
                    // segment is dropped.
                    return true;
                }

                // Assign intersection to point that is outside the canvas
                if (source_isInPlot)
                {
                    // Only the end outside the area moves; the inside end and the segment's
                    // direction are kept.
                    target = intersection;
                }
                else
                {
                    source = intersection;
                }
                leaveOut = false;
            }
            else
            {
                // Test if line crosses the area without vertexes inside the area
                PointFloat topLeft = new PointFloat(); topLeft.X = 0; topLeft.Y = 0;
                // With both ends outside, the segment is kept only if two edge crossings are
                // found. The first crossing becomes one end and the second replaces the other.
                PointFloat bottomLeft = new PointFloat(); bottomLeft.X = 0; bottomLeft.Y = m_iBackBufferH;
                PointFloat topRight = new PointFloat(); topRight.X = m_iBackBufferW; topRight.Y = 0;
                PointFloat bottomRight = new PointFloat(); bottomRight.X = m_iBackBufferW; bottomRight.Y = m_iBackBufferH;

                PointFloat intersection;

                // top
                if (CalculateLinesIntersection(source, target, topLeft, topRight, out intersection))
                {
                    // Snapping the coordinate exactly onto the edge stops float error from leaving
                    // the clipped end just outside the inclusive bounds used above.
                    intersection.Y = 0; // Mirror border match

                    // If source is the upper end it takes the top crossing. Otherwise the old
                    // source becomes target and the top crossing becomes source. Either way the
                    // clipped segment runs from the top edge toward the original lower end.
                    if (source.Y < target.Y)
                    {
                        source = intersection;
                    }
                    else
                    {
                        target = source;
                        source = intersection;
                    }

                    // right, bottom or left
                    if (CalculateLinesIntersection(source, target, topRight, bottomRight, out intersection))
                    {
                        // The second crossing replaces the end that is still outside, leaving both
                        // ends on the border.
                        target = intersection;
                    }
                    else if (CalculateLinesIntersection(source, target, bottomLeft, bottomRight, out intersection))
                    {
                        target = intersection;
                    }
                    else if (CalculateLinesIntersection(source, target, bottomLeft, topLeft, out intersection))
                    {
                        target = intersection;
                    }
                    else
                    {
                        // Only the top crossing was found, so the segment is treated as lying
                        // outside.
                        return true;
                    }
                    leaveOut = false;
                }
                // right
                else if (CalculateLinesIntersection(source, target, topRight, bottomRight, out intersection))
                {
                    // This branch is reached only when no top crossing was reported, so after the
                    // right edge only bottom and left remain to be tried.
                    intersection.X = m_iBackBufferW; // Mirror border match

                    // This mirrors the top case: the clipped segment always starts on the right
                    // edge and runs toward the original left-hand end.
                    if (source.X > target.X)
                    {
                        source = intersection;
                    }
                    else
                    {
                        target = source;
                        source = intersection;
                    }

                    // bottom or left
                    if (CalculateLinesIntersection(source, target, bottomLeft, bottomRight, out intersection))
                    {
                        target = intersection;
                    }
                    else if (CalculateLinesIntersection(source, target, bottomLeft, topLeft, out intersection))
                    {
                        target = intersection;
                    }
                    else
                    {
                        return true;
                    }
                    leaveOut = false;
                }
                // bottom
                else if (CalculateLinesIntersection(source, target, bottomLeft, bottomRight, out intersection))
                {
                    // Neither top nor right reported a crossing, so left is the only edge left for
                    // the second crossing. The direction is not swapped here: the end with the
                    // larger Y takes the bottom crossing.
                    intersection.Y = m_iBackBufferH; // Mirror border match

                    if (target.Y > source.Y)
                    {
                        target = intersection;
                    }
                    else
                    {
                        source = intersection;
                    }

                    // left
                    if (CalculateLinesIntersection(source, target, bottomLeft, topLeft, out intersection))
                    {
                        // The ends are compared again after the bottom snap. When the end just
                        // moved to the bottom edge is the lower one, the left crossing replaces
                        // the other end.
                        if (target.Y > source.Y)
                        {
                            source = intersection;
                        }
                        else
                        {
                            target = intersection;
                        }
                    }
                    else
                    {
                        return true;
                    }
                    leaveOut = false;
                }
                else
                {
                    // Completely not inside canvas
                    leaveOut = true;
                }
            }

            return leaveOut;
        }

        /// <summary>
        /// This is the value-carrying counterpart of PushLine. It clips segments the same way,
        /// gathers the dash pieces in a List and returns an array of exactly the produced length.
        /// It adds no corner fill and has no thin-line mode. vertexColors is read per point: in
        /// join mode pair i uses entries 2i and 2i+1, and in connected mode segment i uses entries
        /// i and i+1.
        /// </summary>
        private ValueVertex[] PushVertexArray(PointFloat[] points, bool join, float lineWidth, GeometryCalculationType geometryCalculationType, int dashLength,
                                        AntialiasingMode antialiasing, float[] vertexColors)
        {
            // The List capacity uses the same estimate as PushLine's rented buffer; it only
            // presizes the list and does not limit the output.
            int sourcePointCount = points.Length;

            // Estimate as default
            List<ValueVertex> vertices = new List<ValueVertex>(sourcePointCount * dashLength * 50);

            // A shared Dash_State continues the dash phase across every segment of this call,
            // exactly as in PushLine.
            Dash_State dashState = null;

            // Check line type
            if (join)
            {
                // Make pairs of points and generate line out of them
                for (int i = 0; i < sourcePointCount / 2; i++)
                {
                    PointFloat source_ = points[i * 2];
                    PointFloat target_ = points[(i * 2) + 1];

                    // Ignore if both points are outside the plot area
                    if (!CalculateIntersectionWithArea(ref source_, ref target_))
                    {
                        // The pair's two point values become the two colours of each of its dash
                        // pieces.
                        ValueVertex[] newLine = PushForDashedLine(source_, target_, lineWidth, geometryCalculationType, dashLength, vertexColors[i * 2], vertexColors[(i * 2) + 1], ref dashState);
                        vertices.AddRange(newLine);
                    }
                }
            }
            else
            {
                // Make pairs of points and generate line out of them
                for (int i = 0; i < sourcePointCount - 1; i++)
                {
                    PointFloat source_ = points[i];
                    PointFloat target_ = points[i + 1];

                    // Ignore if both points are outside the plot area
                    if (!CalculateIntersectionWithArea(ref source_, ref target_))
                    {
                        ValueVertex[] newLines = PushForDashedLine(source_, target_, lineWidth, geometryCalculationType, dashLength, vertexColors[i], vertexColors[i + 1], ref dashState);

                        // Copy line collect polyline
                        vertices.AddRange(newLines);
                    }
                }
            }
            // ToArray copies only the added items, so unlike PushLine no separate length is
            // needed.
            return vertices.ToArray();
        }

        /// <summary>
        /// Cuts one segment into pieces that follow a dash/gap pattern scaled by _dashLength, and
        /// draws only the pieces entered while dashState.write is set. Across calls,
        /// remainingDashCount holds the index of the current pattern entry. remainingDashLength
        /// holds how much of that entry the previous segment already used. Types without a pattern
        /// return an empty array and leave the out points at their defaults.
        /// </summary>
        private Vertex[] PushForDashedLine(PointFloat _source, PointFloat _target, float _width, GeometryCalculationType geometryCalculationType, 
              int _dashLength, int _color, ref Dash_State dashState, out PointFloat sourceUp, out PointFloat sourceDown,
                out PointFloat targetUp, out PointFloat targetDown)
        {
            // Lazy creation lets callers start with null and then share one state across all
            // segments of a line.
            if (dashState == null)
            {
                dashState = new Dash_State();
            }

            sourceUp = new PointFloat();
            sourceDown = new PointFloat();
            targetUp = new PointFloat();
            targetDown = new PointFloat();

            List<Vertex> vertices = new List<Vertex>();

            int[] dashDataDashGap = null;
            // Pattern lengths are multiples of _dashLength. Example with _dashLength 2: Rectangle
            // gives {32,32}, Rectangle2Dash {8,8}, Rectangle4Dash and Rectangle4DashStrip
            // {24,20,4,20}, and TriangleStrip {2,2}. Every pattern has an even number of entries,
            // so each entry keeps the same on/off role on every cycle.
            switch (geometryCalculationType)
            {
                case GeometryCalculationType.Rectangle:
                    dashDataDashGap = new int[] { _dashLength * 16, _dashLength * 16 };
                    break;
                case GeometryCalculationType.Rectangle4Dash:
                case GeometryCalculationType.Rectangle4DashStrip:
                    dashDataDashGap = new int[] { _dashLength * 12, _dashLength * 10, _dashLength * 2, _dashLength * 10 };
                    break;
                case GeometryCalculationType.Rectangle2Dash:
                case GeometryCalculationType.Rectangle2DashStrip:
                    dashDataDashGap = new int[] { _dashLength * 4, _dashLength * 4 };
                    break;
                case GeometryCalculationType.TriangleStrip:
                    dashDataDashGap = new int[] { _dashLength, _dashLength };
                    break;
            }

            if (dashDataDashGap != null)
            {
                float half_width = _width / 2f;
                // The angle and both edge offsets are computed once, because every piece of the
                // segment shares its direction.
                float angle = GetAngle(_source.X, _source.Y, _target.X, _target.Y);
                SharpDX.Vector2 lineVector = new SharpDX.Vector2(_target.X - _source.X, _target.Y - _source.Y);
                float length = lineVector.Length();
                lineVector.Normalize();
                float x1 = half_width * (float)Math.Cos(angle - cfPI_Per2); float y1 = half_width * (float)Math.Sin(angle - cfPI_Per2);
                float x2 = half_width * (float)Math.Cos(angle + cfPI_Per2); float y2 = half_width * (float)Math.Sin(angle + cfPI_Per2);

                float pos = 0;
                bool isFullDashDraw = true;
                // Example: pattern {16,16}, a segment 40 long and a fresh state. The first pass
                // covers 0–16 and toggles, and the second covers 16–32 and toggles. The third
                // would reach 48, so it stops at the target covering 32–40 and stores 16 − 8 = 8
                // as used. The next segment then finishes that entry with a remainLen of 16 − 8 =
                // 8.
                while (pos < length)
                {
                    float curDash = dashDataDashGap[dashState.remainingDashCount];
                    // remainLen is the rest of the current entry. Zeroing the carried length right
                    // after means it shortens only the first piece of this call.
                    float remainLen = curDash - dashState.remainingDashLength;
                    dashState.remainingDashLength = 0;
                    pos += remainLen;

                    PointFloat newSource = _source;
                    PointFloat newTarget = new PointFloat();
                    if (pos < length)
                    {
                        // The piece ends inside the segment, remainLen along the unit direction
                        // from where the current piece starts.
                        newTarget.X = _source.X + remainLen * lineVector.X;
                        newTarget.Y = _source.Y + remainLen * lineVector.Y;
                    }
                    else
                    {
                        newTarget.X = _target.X;
                        newTarget.Y = _target.Y;
                        // The entry runs past the segment end, so the piece is cut at the target.
                        // The index and the write flag are kept, and the used part (curDash minus
                        // the overshoot pos − length) is carried to the next call. Because pos ≥
                        // length also ends the loop, this branch runs at most once per call.
                        isFullDashDraw = false;
                        dashState.remainingDashLength = curDash - (pos - length);
                    }

                    if (dashState.write)
                    {
                        PointFloat ptSourceUp = new PointFloat();
                        PointFloat ptSourceDown = new PointFloat();
                        PointFloat ptTargetUp = new PointFloat();
                        PointFloat ptTargetDown = new PointFloat();

                        ptSourceUp.X = newSource.X + x1; ptSourceUp.Y = newSource.Y + y1;
                        ptTargetUp.X = newTarget.X + x1; ptTargetUp.Y = newTarget.Y + y1;

                        ptSourceDown.X = newSource.X + x2; ptSourceDown.Y = newSource.Y + y2;
                        ptTargetDown.X = newTarget.X + x2; ptTargetDown.Y = newTarget.Y + y2;

                        // The out source edge points describe the first piece of this segment and
                        // the target edge points the last drawn piece. The
                        // caller uses them to fill the corner gap with the next segment. targetUp
                        // and targetDown are only set for wide lines.
                        if (pos == remainLen)
                        {
                            // pos equals remainLen only on the first pass of this call, since pos
                            // starts at 0. When that first piece falls in a gap, sourceUp and
                            // sourceDown remain default points.
                            sourceUp = ptSourceUp;
                            sourceDown = ptSourceDown;
                        }

                        if (_width <= 1)
                        {
                            // Thin mode emits the two centre-line ends of the piece, with no width
                            // offsets.
                            vertices.Add(new Vertex(newSource.X, newSource.Y, _color));
                            vertices.Add(new Vertex(newTarget.X, newTarget.Y, _color));
                        }
                        else
                        {
                            // The two triangles (sourceUp, targetUp, sourceDown) and (targetUp,
                            // targetDown, sourceDown) share the targetUp–sourceDown diagonal and
                            // cover the piece's rectangle.
                            vertices.Add(new Vertex(ptSourceUp.X, ptSourceUp.Y, _color));
                            vertices.Add(new Vertex(ptTargetUp.X, ptTargetUp.Y, _color));
                            vertices.Add(new Vertex(ptSourceDown.X, ptSourceDown.Y, _color));
                            vertices.Add(new Vertex(ptTargetUp.X, ptTargetUp.Y, _color));
                            vertices.Add(new Vertex(ptTargetDown.X, ptTargetDown.Y, _color));
                            vertices.Add(new Vertex(ptSourceDown.X, ptSourceDown.Y, _color));
                            // These are overwritten by every wide piece drawn, so after the loop
                            // they hold the corners of the segment's last drawn piece.
                            targetUp = ptTargetUp;
                            targetDown = ptTargetDown;
                        }
                    }

                    // The next piece starts where this one ended, whether or not this one was
                    // drawn.
                    _source = newTarget;

                    // Update state
                    if (isFullDashDraw)
                    {
                        // New draw state only in case of full dash draw
                        dashState.write = !dashState.write;
                        // The index wraps to 0 after the last entry. Example: with four entries it
                        // runs 0, 1, 2, 3, 0.
                        dashState.remainingDashCount++;
                        if (dashDataDashGap.Length <= dashState.remainingDashCount)
                        {
                            dashState.remainingDashCount = 0;
                        }
                    }
                }
            }
            // The array is empty for types without a pattern, and for a zero-length segment, where
            // the loop never runs.
            return vertices.ToArray();
        }

        /// <summary>
        /// Value-carrying counterpart of the Vertex overload, using the same dash walk and carried
        /// state. Its if chain defines patterns only for Rectangle, Rectangle4Dash, Rectangle2Dash
        /// and TriangleStrip, so the strip variants return an empty array here. It always emits
        /// triangles and returns no edge points.
        /// </summary>
        private ValueVertex[] PushForDashedLine(PointFloat _source, PointFloat _target, float _width, GeometryCalculationType geometryCalculationType, int _dashLength,
              float _color1, float _color2, ref Dash_State dashState)
        {
            if (dashState == null)
            {
                dashState = new Dash_State();
            }

            List<ValueVertex> vertices = new List<ValueVertex>();

            int[] dashItems = null;
            if (geometryCalculationType == GeometryCalculationType.Rectangle)
            {
                dashItems = new int[] { _dashLength * 16, _dashLength * 16 };
            }
            else if (geometryCalculationType == GeometryCalculationType.Rectangle4Dash)
            {
                dashItems = new int[] { _dashLength * 12, _dashLength * 10, _dashLength * 2, _dashLength * 10 };
            }
            else if (geometryCalculationType == GeometryCalculationType.Rectangle2Dash)
            {
                dashItems = new int[] { _dashLength * 4, _dashLength * 4 };
            }
            else if (geometryCalculationType == GeometryCalculationType.TriangleStrip)
            {
                dashItems = new int[] { _dashLength, _dashLength };
            }

            if (dashItems != null)
            {
                float half_width = _width / 2f;
                float angle = GetAngle(_source.X, _source.Y, _target.X, _target.Y);
                SharpDX.Vector2 lineVector = new SharpDX.Vector2(_target.X - _source.X, _target.Y - _source.Y);
                float length = lineVector.Length();
                lineVector.Normalize();
                float x1 = half_width * (float)Math.Cos(angle - cfPI_Per2); float y1 = half_width * (float)Math.Sin(angle - cfPI_Per2);
                float x2 = half_width * (float)Math.Cos(angle + cfPI_Per2); float y2 = half_width * (float)Math.Sin(angle + cfPI_Per2);

                float pos = 0;
                bool isFullDashDraw = true;
                while (pos < length)
                {
                    float curDash = dashItems[dashState.remainingDashCount];
                    float remainLen = curDash - dashState.remainingDashLength;
                    // As in the Vertex overload, the carried length shortens only the first piece
                    // of this call.
                    dashState.remainingDashLength = 0;
                    pos += remainLen;

                    PointFloat newSource = _source;
                    PointFloat newTarget = new PointFloat();
                    if (pos < length)
                    {
                        newTarget.X = _source.X + remainLen * lineVector.X;
                        newTarget.Y = _source.Y + remainLen * lineVector.Y;
                    }
                    else
                    {
                        newTarget.X = _target.X;
                        newTarget.Y = _target.Y;
                        if (dashState.remainingDashLength == curDash)
                        {
                            isFullDashDraw = true;
                            dashState.remainingDashLength = 0;
                        }
                        else
                        {
                            // The entry ran past the segment end, so the used part (curDash minus
                            // the overshoot) carries into the next call and the index and write
                            // flag are kept.
                            isFullDashDraw = false;
                            dashState.remainingDashLength = curDash - (pos - length);
                        }
                    }

                    if (dashState.write)
                    {
                        PointFloat ptSourceUp = new PointFloat();
                        PointFloat ptSourceDown = new PointFloat();
                        PointFloat ptTargetUp = new PointFloat();
                        PointFloat ptTargetDown = new PointFloat();

                        ptSourceUp.X = newSource.X + x1; ptSourceUp.Y = newSource.Y + y1;
                        ptTargetUp.X = newTarget.X + x1; ptTargetUp.Y = newTarget.Y + y1;

                        ptSourceDown.X = newSource.X + x2; ptSourceDown.Y = newSource.Y + y2;
                        ptTargetDown.X = newTarget.X + x2; ptTargetDown.Y = newTarget.Y + y2;

                        // The first triangle carries _color1 on all three corners and the second
                        // carries _color2. The value therefore changes across the shared
                        // targetUp–sourceDown diagonal, and every piece of the segment gets the
                        // same two values wherever it lies along the segment.
                        vertices.Add(new ValueVertex(ptSourceUp.X, ptSourceUp.Y, _color1));
                        vertices.Add(new ValueVertex(ptTargetUp.X, ptTargetUp.Y, _color1));
                        vertices.Add(new ValueVertex(ptSourceDown.X, ptSourceDown.Y, _color1));
                        vertices.Add(new ValueVertex(ptTargetUp.X, ptTargetUp.Y, _color2));
                        vertices.Add(new ValueVertex(ptTargetDown.X, ptTargetDown.Y, _color2));
                        vertices.Add(new ValueVertex(ptSourceDown.X, ptSourceDown.Y, _color2));
                    }

                    _source = newTarget;

                    // Change dash step if possible
                    if (isFullDashDraw)
                    {
                        // Change is dash on or off
                        dashState.write = !dashState.write;
                        // The index advances and wraps exactly as in the Vertex overload, so both
                        // overloads keep the same phase for the same pattern.
                        dashState.remainingDashCount++;
                        if (dashItems.Length <= dashState.remainingDashCount)
                        {
                            dashState.remainingDashCount = 0;
                        }
                    }
                }
            }
            // The array holds six vertices per drawn piece and is empty when no pattern applies or
            // the segment has zero length.
            return vertices.ToArray();
        }
    }
}

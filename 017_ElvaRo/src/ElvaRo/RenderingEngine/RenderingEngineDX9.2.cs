/*
 * Builds 2D triangle geometry for thick polylines in the DirectX9 engine, with three consecutive
 * result entries describing one triangle. Two hull overloads offset each segment by half the line
 * width and fill the joins, and optionally the line ends, with circle fans; one stores an integer
 * colour index in Z and the other a float Color. GetQuadraticLine cuts each segment into drawn and
 * skipped pieces through GetQuadraticLineSegment. A QuadraticGenerationHelp passed by ref keeps
 * the pattern position from one segment to the next, and GetQuadraticLine fills the wedge between
 * consecutive drawn pieces. GetQuadraticSplineTriangles instead closes each join with two flat
 * triangles pivoting on the shared point.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Drawing;
using ElvaRo.RenderingDefinitions;
using SharpDX;
using ElvaRo.RenderingEngine;
using System.Linq;
using SharpDX.Mathematics.Interop;
using ElvaRo.ComponentModel.PropertyModels;
using SharpDX.Direct3D9;

using static ElvaRo.RenderingEngine.RenderingEngineBase;
using System.Runtime.CompilerServices;
using ElvaRo.ComponentModel.PropertyModels.ValueContainers;
using ElvaRo.ComponentModel.PropertyModels.Declarations;
using ElvaRo.ComponentModel.PropertyModels.ValueProviders;

namespace ElvaRo.RenderingEngine
{
    /// <summary>
    /// DirectX9 Rendering engine for LanneRen.
    /// </summary>
    internal unsafe partial class RenderingEngineDX9 : RenderingEngineBase
    {
        #region Rendering

        /// <summary>
        /// Returns independent triangles for a thick polyline with round joins, or null for fewer
        /// than two points. Each segment gives a two-triangle quad. Each interior point gets a
        /// circle fan of vertexAmount triangles, and the first or last point gets one when
        /// roundStart or roundEnd is set. Z of every vertex holds a colour index, not a depth. Only
        /// points, lineWidth, defaultColorIndex, roundEnd, roundStart and colorIndices affect the
        /// result.
        /// </summary>
        private VertexInfo3DTriangleStrip[] GetQuadratricPointHullTriangles(RenderingDefinitions.PointFloat[] points, float lineWidth, ePointSymbolType symbolType, int patternScale, eMarkerSize markerSize, int defaultColorIndex, eRenderingEngine renderingEngine, bool roundEnd, bool roundStart, int[] colorIndices)
        {
            int pointCount = points.Length;
            float lineWidthHalf = lineWidth / 2f;


            // A null colour array, or one whose length differs from the point count, is replaced
            // by one that gives every point defaultColorIndex. This happens even when the method
            // then returns null.
            if (colorIndices == null || colorIndices.Length != points.Length)
            {
                colorIndices = new int[pointCount];
                for (int indexPoint = 0; indexPoint < pointCount; indexPoint++)
                {
                    colorIndices[indexPoint] = defaultColorIndex;
                }
            }

            if (pointCount < 2) return null;
            // The fan count grows with the square root of twice the width and is always even and
            // at least 4. For lineWidth 8, sqrt(16) = 4 gives 12 vertices (30° steps). For
            // lineWidth 1, sqrt(2) truncates to 1 and gives 6. For lineWidth 0 it gives 4.
            int vertexAmount = 4 + 2 * (int)Math.Sqrt(lineWidth + lineWidth);//For really smooth curvature
            Vector2 unitVertex = new Vector2(1, 0);
            Matrix sizeChangeMatrix = Matrix.Scaling(lineWidthHalf, lineWidthHalf, 0);
            Matrix rotationMatrix = Matrix.Identity;
            Vector2[] vertices = new Vector2[vertexAmount];
            // Fills a table of circle offsets: vertex k is (lineWidthHalf, 0) rotated by
            // k·2π/vertexAmount. The rotation for the next vertex is set only after the current
            // one is written, so vertex 0 uses the identity and lies on the +X axis.
            for (int indexVertex = 0; indexVertex < vertexAmount; indexVertex++)
            {
                vertices[indexVertex] = unitVertex;
                vertices[indexVertex] = Vector2.TransformCoordinate(vertices[indexVertex], rotationMatrix * sizeChangeMatrix);
                rotationMatrix = Matrix.RotationZ((indexVertex + 1) * 2f * (float)Math.PI / vertexAmount);//Rotating vectors so later we can add current curve point coordinates to them and drawing triangles
            }
            int cycleUntil = pointCount - 1;
            // Counts triangles: two per segment plus one fan per interior point. For 3 points with
            // vertexAmount 12 this is 2·2 + 1·12 = 16 triangles, and a round end or start adds 12
            // each.
            int endIndex = cycleUntil * 2 + (cycleUntil - 1) * vertexAmount;
            if (roundEnd) endIndex = cycleUntil * 2 + cycleUntil * vertexAmount;
            if (roundStart) endIndex += vertexAmount;

            // Three entries per triangle, so the 16-triangle example allocates 48 vertices.
            VertexInfo3DTriangleStrip[] result = new VertexInfo3DTriangleStrip[endIndex * 3];




            PointFloat pointA = new PointFloat(), pointB = new PointFloat(), pointC = new PointFloat(), pointD = new PointFloat();
            PointFloat borderPointA = new PointFloat(), borderPointB = new PointFloat(), borderPointC = new PointFloat(), borderPointD = new PointFloat();
            PointFloat borderCapPointA = new PointFloat(), borderCapPointB = new PointFloat(), borderCapPointC = new PointFloat(), borderCapPointD = new PointFloat();

            float atanValueNext = 0;
            float atanValue = 0;

            bool lastCycle = false;
            int indexer = 0;
            int startColorIndex = 0;
            int endColorIndex = 0;
            int lastPointIndex = pointCount - 1;
            bool pointsAreSame = points[0].X == points[lastPointIndex].X && points[0].Y == points[lastPointIndex].Y;
            int indexLast = cycleUntil - 1;
            // Iteration i draws the segment points[i]→points[i+1]. Corners computed as look-ahead
            // in one iteration become the current corners of the next, so each interior segment's
            // angle and corners are computed only once.
            for (int i = 0; i < cycleUntil; i++)
            {
                lastCycle = i == indexLast;
                #region Middle generation

                if (i == 0)
                {
                    pointA = points[i];
                    pointD = points[i + 1];
                    startColorIndex = colorIndices[i];
                    endColorIndex = colorIndices[i + 1];
                    // The start cap is a fan of triangles (centre, vertex k, vertex k+1). The last
                    // vertex wraps to index 0 so the circle closes.
                    if (roundStart)
                    {
                        for (int vertex = 0; vertex < vertexAmount; vertex++)
                        {
                            result[indexer].X = pointA.X;
                            result[indexer].Y = pointA.Y;
                            result[indexer].Z = endColorIndex;
                            indexer++;


                            result[indexer].X = pointA.X + vertices[vertex].X;
                            result[indexer].Y = pointA.Y + vertices[vertex].Y;
                            result[indexer].Z = endColorIndex;
                            indexer++;

                            int indexnext = vertex + 1;
                            if (vertex == vertexAmount - 1)
                            {
                                indexnext = 0;
                            }

                            result[indexer].X = pointA.X + vertices[indexnext].X;
                            result[indexer].Y = pointA.Y + vertices[indexnext].Y;
                            result[indexer].Z = endColorIndex;
                            indexer++;
                        }
                    }





                    // The angle is recomputed only for a segment of nonzero length. A zero-length
                    // first segment keeps angle 0 and yields zero-area quads.
                    if (pointA.X != pointD.X || pointA.Y != pointD.Y)
                    {
                        float deltaX = pointD.X - pointA.X;
                        atanValueNext = (float)Math.Atan2((pointD.Y - pointA.Y), deltaX);
                    }
                    // The next two expressions are sine and cosine of the segment
                    // angle. Together they give a perpendicular
                    // offset of half the line width, which is the segment direction turned by -90
                    // degrees. For an angle of 0 the offset is (0, -lineWidthHalf).
                    float offsetX = lineWidthHalf * (float)Math.Sin(atanValueNext);
                    float offsetY = -lineWidthHalf * (float)Math.Cos(atanValueNext);

                    // Corners A and C lie on the +offset side at the start and end point, and B
                    // and D on the −offset side.
                    borderCapPointA.X = pointA.X + offsetX; borderCapPointA.Y = pointA.Y + offsetY;
                    borderCapPointC.X = pointD.X + offsetX; borderCapPointC.Y = pointD.Y + offsetY;
                    borderCapPointB.X = pointA.X - offsetX; borderCapPointB.Y = pointA.Y - offsetY;
                    borderCapPointD.X = pointD.X - offsetX; borderCapPointD.Y = pointD.Y - offsetY;
                }
                else
                {
                    // The look-ahead names are remapped here. borderPointB, the end point on the +
                    // side, becomes cap corner C. borderPointC, the start point on the − side,
                    // becomes cap corner B. This matches the corner layout used by the triangle
                    // writes below.
                    atanValueNext = atanValue;
                    pointA = pointB;
                    pointD = pointC;
                    borderCapPointA = borderPointA;
                    borderCapPointC = borderPointB;
                    borderCapPointB = borderPointC;
                    borderCapPointD = borderPointD;
                    startColorIndex = endColorIndex;
                    endColorIndex = colorIndices[i + 1];
                }
                // The look-ahead reads points[i + 2], which exists only when this is not the last
                // segment. A zero-length next segment reuses the current angle.
                if (!lastCycle)
                {
                    #region Next point calculations
                    pointB = pointD;
                    pointC = points[i + 2];
                    if (pointB.X != pointC.X || pointB.Y != pointC.Y)
                    {
                        float deltaX = pointC.X - pointB.X;
                        atanValue = (float)Math.Atan2((pointC.Y - pointB.Y), deltaX);
                    }
                    float nextOffsetX = lineWidthHalf * (float)Math.Sin(atanValue);
                    float nextOffsetY = -lineWidthHalf * (float)Math.Cos(atanValue);


                    borderPointA.X = pointB.X + nextOffsetX; borderPointA.Y = pointB.Y + nextOffsetY;
                    borderPointB.X = pointC.X + nextOffsetX; borderPointB.Y = pointC.Y + nextOffsetY;
                    borderPointC.X = pointB.X - nextOffsetX; borderPointC.Y = pointB.Y - nextOffsetY;
                    borderPointD.X = pointC.X - nextOffsetX; borderPointD.Y = pointC.Y - nextOffsetY;
                    #endregion
                }
                // Writes the quad as triangles (A, D, B) and (A, C, D). The start-side corners
                // carry the start colour and the end-side corners the end colour, so the colour
                // varies along the segment.
                result[indexer].X = borderCapPointA.X;
                result[indexer].Y = borderCapPointA.Y;
                result[indexer].Z = startColorIndex;

                indexer++;

                result[indexer].X = borderCapPointD.X;
                result[indexer].Y = borderCapPointD.Y;
                result[indexer].Z = endColorIndex;
                indexer++;

                result[indexer].X = borderCapPointB.X;
                result[indexer].Y = borderCapPointB.Y;
                result[indexer].Z = startColorIndex;
                indexer++;

                result[indexer].X = borderCapPointA.X;
                result[indexer].Y = borderCapPointA.Y;
                result[indexer].Z = startColorIndex;
                indexer++;

                result[indexer].X = borderCapPointC.X;
                result[indexer].Y = borderCapPointC.Y;
                result[indexer].Z = endColorIndex;
                indexer++;

                result[indexer].X = borderCapPointD.X;
                result[indexer].Y = borderCapPointD.Y;
                result[indexer].Z = endColorIndex;
                indexer++;

                #endregion
                #region Corners generation
                // In effect a fan is drawn at every interior point, and at the last point only
                // when roundEnd is set. With exactly two points the only iteration is the last
                // one.
                if ((!lastCycle && pointCount != 2) || ((lastCycle && pointsAreSame && roundEnd) || (lastCycle && roundEnd)))
                {

                    for (int vertex = 0; vertex < vertexAmount; vertex++)
                    {
                        result[indexer].X = pointD.X;
                        result[indexer].Y = pointD.Y;
                        result[indexer].Z = endColorIndex;
                        indexer++;


                        result[indexer].X = pointD.X + vertices[vertex].X;
                        result[indexer].Y = pointD.Y + vertices[vertex].Y;
                        result[indexer].Z = endColorIndex;
                        indexer++;

                        int indexnext = vertex + 1;
                        if (vertex == vertexAmount - 1)
                        {
                            indexnext = 0;
                        }

                        result[indexer].X = pointD.X + vertices[indexnext].X;
                        result[indexer].Y = pointD.Y + vertices[indexnext].Y;
                        result[indexer].Z = endColorIndex;
                        indexer++;
                    }
                }
                #endregion
            }

            // Shrinks the array to the number of entries written.
            Array.Resize(ref result, indexer);
            return result;
        }


        /// <summary>
        /// Returns line pieces for a patterned polyline, using one colour per point from colors. In
        /// split mode points are taken in independent pairs. Otherwise consecutive segments are
        /// chained, and the gap at a join is filled when a drawn stroke runs across it. The helper
        /// starts as null and is created by the first GetQuadraticLineSegment call. After that it
        /// carries the pattern position through every later segment.
        /// </summary>
        private VertexInfo3DQuadList[] GetQuadraticLine(RenderingDefinitions.PointFloat[] points, bool splitLine, float lineWidth, ePointSymbolType symbolType, int patternScale, eMarkerSize markerSize, float[] colors)
        {
            int pointCount = points.Length;
            List<VertexInfo3DQuadList> result = new List<VertexInfo3DQuadList>(pointCount * patternScale * 50);//Initial capacity is only approximate
            QuadraticGenerationHelp quadraticGenerationHelp = null;

            if (splitLine)//Split line works like segment specifying array, it generates line piece from A to B, after it skips segment other points and generates piece from C to D and so on
            {
                // pointCount / 2 truncates, so a trailing unpaired point is ignored. The pattern
                // helper is shared, so the pattern continues from one pair to the next rather than
                // restarting.
                for (int indexPoint = 0; indexPoint < pointCount / 2; indexPoint++)
                {
                    VertexInfo3DQuadList[] array = GetQuadraticLineSegment(points[indexPoint * 2], points[indexPoint * 2 + 1], lineWidth, symbolType, patternScale, colors[indexPoint * 2], colors[indexPoint * 2 + 1], ref quadraticGenerationHelp, out _, out _, out _, out _);

                    result.AddRange(array);

                }
            }
            else
            {
                // JoinA and JoinB hold the end corners of the previous segment's last drawn piece.
                // On the first segment the helper is still null, so their zero values are never
                // used.
                PointFloat JoinA = new PointFloat(), JoinB = new PointFloat();

                for (int indexDistance = 0; indexDistance < pointCount - 1; indexDistance++)
                {
                    PointFloat startPoint = points[indexDistance];
                    PointFloat endPoint = points[indexDistance + 1];

                    // Read before the call. It tells whether a drawn stroke was still running when
                    // the previous segment ended, so that this segment's first piece continues it.
                    bool cornerDrawn = quadraticGenerationHelp != null && quadraticGenerationHelp.drawSet;
                    // The out order differs from the parameter names. c and d receive the start
                    // corners of this segment's first drawn piece. a and b receive the end corners
                    // of its last drawn piece.
                    VertexInfo3DQuadList[] value = GetQuadraticLineSegment(startPoint, endPoint, lineWidth, symbolType, patternScale, colors[indexDistance], colors[indexDistance + 1], ref quadraticGenerationHelp, out PointFloat c, out PointFloat d, out PointFloat a, out PointFloat b);

                    if (value.Length != 0)
                    {
                        result.AddRange(value);
                    }

                    // When GetIntersectionPoint reports a point JoinE for the corner pairs (c, d)
                    // and (JoinA, JoinB), two triangles are added: (JoinE, JoinA, c) and (JoinE,
                    // JoinB, d). They cover the wedges left between the previous piece's end and
                    // this piece's start. Both use the colour of the shared point.
                    if (cornerDrawn && GetIntersectionPoint(c, d, JoinA, JoinB, out PointFloat JoinE))
                    {
                        VertexInfo3DQuadList[] array = new VertexInfo3DQuadList[3];
                        array[0].Color = colors[indexDistance];
                        array[1].Color = colors[indexDistance];
                        array[2].Color = colors[indexDistance];
                        array[0].X = JoinE.X;
                        array[0].Y = JoinE.Y;
                        array[1].X = JoinA.X;
                        array[1].Y = JoinA.Y;
                        array[2].X = c.X;
                        array[2].Y = c.Y;
                        result.AddRange(array);
                        // The same three-element array is reused for the second triangle. This is
                        // possible because AddRange has already copied the first one into the
                        // list.
                        array[1].X = JoinB.X;
                        array[1].Y = JoinB.Y;
                        array[2].X = d.X;
                        array[2].Y = d.Y;
                        result.AddRange(array);
                    }
                    JoinA = a;
                    JoinB = b;
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Cuts one segment into pieces whose lengths follow the stroke pattern, resuming from the
        /// position stored in generationHelp. Only pieces made while drawSet is true produce
        /// geometry, as two triangles each. If the symbol type has no pattern, or the segment has
        /// zero length, the result is empty and the helper is left unchanged.
        /// </summary>
        private VertexInfo3DQuadList[] GetQuadraticLineSegment(RenderingDefinitions.PointFloat startPoint, RenderingDefinitions.PointFloat endPoint, float lineWidth, ePointSymbolType symbolType, int patternScale, float startColor, float endColor, ref QuadraticGenerationHelp generationHelp, out PointFloat cornerA, out PointFloat cornerB, out PointFloat cornerC, out PointFloat cornerD)
        {
            if (generationHelp == null) generationHelp = new QuadraticGenerationHelp();

            cornerA = new PointFloat();
            cornerB = new PointFloat();
            cornerC = new PointFloat();
            cornerD = new PointFloat();

            List<VertexInfo3DQuadList> result = new List<VertexInfo3DQuadList>();

            // Each entry is one piece length, scaled by patternScale. drawSet flips after every
            // completed entry, so entries alternate between drawn and skipped pieces, starting
            // from whatever state the helper holds. LineDashed has four entries. A patternScale of
            // 3 gives lengths 36, 30, 6, 30.
            int[] strokePattern = null;
            if (symbolType == ePointSymbolType.LineSolid)
            {
                strokePattern = new int[2] { patternScale * 16, patternScale * 16 };
            }
            else if (symbolType == ePointSymbolType.LineDashed)
            {
                strokePattern = new int[4] { patternScale * 12, patternScale * 10, patternScale * 2, patternScale * 10 };
            }
            else if (symbolType == ePointSymbolType.LineDotted)
            {
                strokePattern = new int[2] { patternScale * 4, patternScale * 4 };
            }
            else if (symbolType == ePointSymbolType.LineHeatMap)
            {
                strokePattern = new int[2] { patternScale, patternScale };
            }

            if (strokePattern != null)
            {
                float lineWidthHalf = lineWidth / 2f;

                float angle = ElvaRo.RenderingEngine.RenderingEngineBase.CalculateAngle(startPoint.X, startPoint.Y, endPoint.X, endPoint.Y);//Calculate the angle between the points.
                // The direction is normalised so each piece end is the piece's start plus
                // stepLength times a unit vector.
                Vector2 distanceVector = new Vector2(endPoint.X - startPoint.X, endPoint.Y - startPoint.Y);//Vector that will reflect distance from point A to B.
                float distance = distanceVector.Length();//Final distance from A to B
                distanceVector.Normalize();//Normalize vector so we can multiply it together with current cycle length
                // These offsets are half the line width at angle − cfPI_Per2 (used for a and c)
                // and angle + cfPI_Per2 (used for b and d). They are the same for every piece, so
                // they are computed once per segment.
                float deltaX1 = lineWidthHalf * (float)Math.Cos(angle - cfPI_Per2);//Pre calculating trigonometry for every calculation
                float deltaY1 = lineWidthHalf * (float)Math.Sin(angle - cfPI_Per2);//since this data is already available
                float deltaXneg1 = lineWidthHalf * (float)Math.Cos(angle + cfPI_Per2);//And we do same calculations
                float deltaYneg1 = lineWidthHalf * (float)Math.Sin(angle + cfPI_Per2);//2 times in loop
                PointFloat a, c, b, d;


                float cyclePositon = 0; //Position along distanceVector

                bool backOn = true;
                while (cyclePositon < distance)
                {
                    // The step is the part of the current pattern entry still left. After a piece
                    // was cut at the previous segment's end, only the remainder is used, and
                    // previousCycleLen is then cleared so later steps use full lengths.
                    float currentStrokeLength = strokePattern[generationHelp.strokePatternIndex];
                    float stepLength = currentStrokeLength - generationHelp.previousCycleLen;
                    generationHelp.previousCycleLen = 0;
                    cyclePositon += stepLength;

                    PointFloat point1 = startPoint;
                    PointFloat point2;
                    // A piece that would run past the segment end is clipped to endPoint. The loop
                    // ends after this piece, because cyclePositon is now at least the distance.
                    if (cyclePositon >= distance)
                    {
                        point2.X = endPoint.X;
                        point2.Y = endPoint.Y;
                        backOn = false;
                        // Stores how much of the current entry was used. With a pattern of 48, 48
                        // and distance 100, the pieces end at 48 and 96. The third would reach
                        // 144, so it is clipped and stores 48 − 44 = 4. The next segment then
                        // starts with a step of 44. If a piece ends exactly at endPoint, the whole
                        // entry is stored, and the next segment starts with a zero-length piece
                        // that only advances the pattern.
                        generationHelp.previousCycleLen = currentStrokeLength - (cyclePositon - distance);
                    }
                    else
                    {
                        point2.X = startPoint.X + stepLength * distanceVector.X;
                        point2.Y = startPoint.Y + stepLength * distanceVector.Y;
                    }

                    if (generationHelp.drawSet == true)
                    {
                        a.X = point1.X + deltaX1;
                        a.Y = point1.Y + deltaY1;
                        c.X = point2.X + deltaX1;
                        c.Y = point2.Y + deltaY1;
                        b.X = point1.X + deltaXneg1;
                        b.Y = point1.Y + deltaYneg1;
                        d.X = point2.X + deltaXneg1;
                        d.Y = point2.Y + deltaYneg1;
                        // The start corners of the first drawn piece and the end corners of the last
                        // drawn piece are reported back to the caller for joint filling.
                        if (result.Count == 0)
                        {
                            cornerA = a;
                            cornerB = b;
                        }
                        cornerC = c;
                        cornerD = d;

                        // Two triangles, (a, c, b) and (c, d, b). The first takes the segment's
                        // start colour and the second its end colour, in every piece along the
                        // segment.
                        result.Add(new VertexInfo3DQuadList(a.X, a.Y, startColor));
                        result.Add(new VertexInfo3DQuadList(c.X, c.Y, startColor));
                        result.Add(new VertexInfo3DQuadList(b.X, b.Y, startColor));
                        result.Add(new VertexInfo3DQuadList(c.X, c.Y, endColor));
                        result.Add(new VertexInfo3DQuadList(d.X, d.Y, endColor));
                        result.Add(new VertexInfo3DQuadList(b.X, b.Y, endColor));
                    }
                    else
                    {
                        c.X = point2.X + deltaX1;
                        c.Y = point2.Y + deltaY1;
                        b.X = point1.X + deltaXneg1;
                        b.Y = point1.Y + deltaYneg1;
                        d.X = point2.X + deltaXneg1;
                        d.Y = point2.Y + deltaYneg1;
                    }

                    // The next piece starts where this one ended, which keeps the pieces
                    // contiguous.
                    startPoint = point2;

                    // A clipped piece does not advance the pattern or flip drawSet. The same entry
                    // therefore continues into the next segment with the same drawn state.
                    if (backOn == true)
                    {
                        generationHelp.drawSet = !generationHelp.drawSet;
                        generationHelp.strokePatternIndex++;
                        if (strokePattern.Length <= generationHelp.strokePatternIndex)
                        {
                            generationHelp.strokePatternIndex = 0;
                        }
                    }
                }
            }

            return result.ToArray();
        }


        /// <summary>
        /// Does the same as the integer-index hull builder, but writes a float Color taken from
        /// colors for each point. A colour array that is too short stops the output early. Here the
        /// last point also gets a fan when it equals the first point, so a closed polyline is
        /// rounded where it meets itself.
        /// </summary>
        private VertexInfo3DQuadList[] GetQuadratricPointHullTriangles(RenderingDefinitions.PointFloat[] points, float lineWidth, ePointSymbolType symbolType, int patternScale, eMarkerSize markerSize, eRenderingEngine renderingEngine, bool roundEnd, bool roundStart, float[] colors)
        {
            int pointCount = points.Length;
            float lineWidthHalf = lineWidth / 2f;

            if (pointCount < 2) return null;
            int vertexAmount = 4 + 2 * (int)Math.Sqrt(lineWidth + lineWidth);//For really smooth curvature
            Vector2 unitVertex = new Vector2(1, 0);
            Matrix sizeChangeMatrix = Matrix.Scaling(lineWidthHalf, lineWidthHalf, 0);
            Matrix rotationMatrix = Matrix.Identity;
            Vector2[] vertices = new Vector2[vertexAmount];
            for (int indexVertex = 0; indexVertex < vertexAmount; indexVertex++)
            {
                vertices[indexVertex] = Vector2.TransformCoordinate(unitVertex, rotationMatrix * sizeChangeMatrix);
                rotationMatrix = Matrix.RotationZ((indexVertex + 1) * 2f * (float)Math.PI / vertexAmount);
            }

            int cycleUntil = pointCount - 1;
            int endIndex = cycleUntil * 2 + (cycleUntil - 1) * vertexAmount;
            // The extra fan is counted when roundEnd is set or when the first and last points
            // coincide. This matches the last-cycle corner condition below.
            if (roundEnd || (points[0].X == points[pointCount - 1].X && points[0].Y == points[pointCount - 1].Y)) endIndex = cycleUntil * 2 + cycleUntil * vertexAmount;
            if (roundStart) endIndex += vertexAmount;

            VertexInfo3DQuadList[] result = new VertexInfo3DQuadList[endIndex * 3];

            PointFloat pointA = new PointFloat(), pointB = new PointFloat(), pointC = new PointFloat(), pointD = new PointFloat();
            PointFloat borderPointA = new PointFloat(), borderPointB = new PointFloat(), borderPointC = new PointFloat(), borderPointD = new PointFloat();
            PointFloat borderCapPointA = new PointFloat(), borderCapPointB = new PointFloat(), borderCapPointC = new PointFloat(), borderCapPointD = new PointFloat();

            float atanValueNext = 0;
            float atanValue = 0;

            int indexer = 0;
            int lastPointIndex = pointCount - 1;
            bool pointsAreSame = points[0].X == points[lastPointIndex].X && points[0].Y == points[lastPointIndex].Y;
            int indexLast = cycleUntil - 1;
            int colorCount = colors.Length;

            for (int i = 0; i < cycleUntil; i++)
            {
                bool lastCycle = i == indexLast;

                // Stops as soon as there is no colour for the segment's end point. With 4 points
                // and 3 colours, segments 0 and 1 are written and the loop breaks at i = 2,
                // leaving the rest of the array unused.
                if (colorCount <= i + 1)//No color left for the end of this segment
                {
                    break;
                }

                if (i == 0)
                {
                    pointA = points[i];
                    pointD = points[i + 1];
                    if (roundStart)
                    {
                        // The start-cap fan uses colors[i + 1], the colour of the first segment's
                        // end point. The hull overload that fills Z writes its start fan the same
                        // way.
                        for (int vertex = 0; vertex < vertexAmount; vertex++)
                        {
                            int indexnext = vertex == vertexAmount - 1 ? 0 : vertex + 1;

                            result[indexer].X = pointA.X;
                            result[indexer].Y = pointA.Y;
                            result[indexer].Color = colors[i + 1];
                            indexer++;

                            result[indexer].X = pointA.X + vertices[vertex].X;
                            result[indexer].Y = pointA.Y + vertices[vertex].Y;
                            result[indexer].Color = colors[i + 1];
                            indexer++;

                            result[indexer].X = pointA.X + vertices[indexnext].X;
                            result[indexer].Y = pointA.Y + vertices[indexnext].Y;
                            result[indexer].Color = colors[i + 1];
                            indexer++;
                        }
                    }

                    if (pointA.X != pointD.X || pointA.Y != pointD.Y)
                    {
                        atanValueNext = (float)Math.Atan2(pointD.Y - pointA.Y, pointD.X - pointA.X);
                    }
                    // Sine and cosine of the segment angle give
                    // the perpendicular half-width offset. For an angle of 0 it is (0,
                    // -lineWidthHalf).
                    float offsetX = lineWidthHalf * (float)Math.Sin(atanValueNext);
                    float offsetY = -lineWidthHalf * (float)Math.Cos(atanValueNext);

                    borderCapPointA.X = pointA.X + offsetX; borderCapPointA.Y = pointA.Y + offsetY;
                    borderCapPointC.X = pointD.X + offsetX; borderCapPointC.Y = pointD.Y + offsetY;
                    borderCapPointB.X = pointA.X - offsetX; borderCapPointB.Y = pointA.Y - offsetY;
                    borderCapPointD.X = pointD.X - offsetX; borderCapPointD.Y = pointD.Y - offsetY;
                }
                else
                {
                    // The renaming from look-ahead corners to cap corners is the same as in the
                    // hull overload that fills Z. Without it, the two triangles below would be
                    // given the wrong corners.
                    atanValueNext = atanValue;
                    pointA = pointB;
                    pointD = pointC;
                    borderCapPointA = borderPointA;
                    borderCapPointC = borderPointB;
                    borderCapPointB = borderPointC;
                    borderCapPointD = borderPointD;
                }

                if (!lastCycle)
                {
                    pointB = pointD;
                    pointC = points[i + 2];
                    if (pointB.X != pointC.X || pointB.Y != pointC.Y)
                    {
                        atanValue = (float)Math.Atan2(pointC.Y - pointB.Y, pointC.X - pointB.X);
                    }
                    float nextOffsetX = lineWidthHalf * (float)Math.Sin(atanValue);
                    float nextOffsetY = -lineWidthHalf * (float)Math.Cos(atanValue);

                    borderPointA.X = pointB.X + nextOffsetX; borderPointA.Y = pointB.Y + nextOffsetY;
                    borderPointB.X = pointC.X + nextOffsetX; borderPointB.Y = pointC.Y + nextOffsetY;
                    borderPointC.X = pointB.X - nextOffsetX; borderPointC.Y = pointB.Y - nextOffsetY;
                    borderPointD.X = pointC.X - nextOffsetX; borderPointD.Y = pointC.Y - nextOffsetY;
                }

                float startColor = colors[i];
                float endColor = colors[i + 1];

                result[indexer].X = borderCapPointA.X;
                result[indexer].Y = borderCapPointA.Y;
                result[indexer].Color = startColor;
                indexer++;

                result[indexer].X = borderCapPointD.X;
                result[indexer].Y = borderCapPointD.Y;
                result[indexer].Color = endColor;
                indexer++;

                result[indexer].X = borderCapPointB.X;
                result[indexer].Y = borderCapPointB.Y;
                result[indexer].Color = startColor;
                indexer++;

                result[indexer].X = borderCapPointA.X;
                result[indexer].Y = borderCapPointA.Y;
                result[indexer].Color = startColor;
                indexer++;

                result[indexer].X = borderCapPointC.X;
                result[indexer].Y = borderCapPointC.Y;
                result[indexer].Color = endColor;
                indexer++;

                result[indexer].X = borderCapPointD.X;
                result[indexer].Y = borderCapPointD.Y;
                result[indexer].Color = endColor;
                indexer++;

                // Adds a fan at every interior point. At the last point, a fan is added only for a
                // closed polyline or when roundEnd is set.
                if (!lastCycle || (lastCycle && pointsAreSame) || (lastCycle && roundEnd))
                {
                    for (int vertex = 0; vertex < vertexAmount; vertex++)
                    {
                        int indexnext = vertex == vertexAmount - 1 ? 0 : vertex + 1;

                        result[indexer].X = pointD.X;
                        result[indexer].Y = pointD.Y;
                        result[indexer].Color = endColor;
                        indexer++;

                        result[indexer].X = pointD.X + vertices[vertex].X;
                        result[indexer].Y = pointD.Y + vertices[vertex].Y;
                        result[indexer].Color = endColor;
                        indexer++;

                        result[indexer].X = pointD.X + vertices[indexnext].X;
                        result[indexer].Y = pointD.Y + vertices[indexnext].Y;
                        result[indexer].Color = endColor;
                        indexer++;
                    }
                }
            }

            // The trim matters here, because an early break on missing colours leaves allocated
            // slots unwritten.
            Array.Resize(ref result, indexer);
            return result;
        }


        /// <summary>
        /// Returns triangles for a thick polyline whose joins are filled with flat wedges instead
        /// of circle fans, or null for fewer than two points. Each segment gives two quad
        /// triangles. Each join gives two triangles, one on each side, pivoting on the shared
        /// point. Colour indices go into Z, with defaultColorIndex used for every point when
        /// colorIndices is null or has the wrong length.
        /// </summary>
        private VertexInfo3DTriangleStrip[] GetQuadraticSplineTriangles(RenderingDefinitions.PointFloat[] points, float lineWidth, int defaultColorIndex, int[] colorIndices)
        {
            int pointCount = points.Length;
            if (pointCount < 2) return null;

            if (colorIndices == null || colorIndices.Length != points.Length)
            {
                colorIndices = new int[pointCount];
                for (int indexPoint = 0; indexPoint < pointCount; indexPoint++)
                {
                    colorIndices[indexPoint] = defaultColorIndex;
                }
            }

            int cycleUntil = pointCount - 1;
            // Six entries per segment plus six per join gives (n−1)·6 + (n−2)·6 = (n−2)·12 + 6,
            // where n − 1 = cycleUntil. For 3 points this is 18. Every slot is written, so no trim
            // is needed.
            VertexInfo3DTriangleStrip[] result = new VertexInfo3DTriangleStrip[(cycleUntil - 1) * 12 + 6];
            PointFloat pointA = new PointFloat(), pointB = new PointFloat(), pointC = new PointFloat(), pointD = new PointFloat(), pointE = new PointFloat(), pointF = new PointFloat();
            PointFloat nextPointA = new PointFloat(), nextPointB = new PointFloat(), nextPointC = new PointFloat(), nextPointD = new PointFloat(), nextPointE = new PointFloat(), nextPointF = new PointFloat();
            PointFloat joinA = new PointFloat(), joinB = new PointFloat(), joinC = new PointFloat(), joinD = new PointFloat(), joinE = new PointFloat(), joinF = new PointFloat();

            float atanValueNext = 0;
            float atanValue = 0;
            float lineWidthHalf = lineWidth / 2f;
            int indexer = 0;

            // Set when a join was prepared in the previous iteration. Its triangles are written at
            // the start of the next one, before that segment's quad.
            bool cycleIndexStatus = false;
            int startColorIndex = 0, endColorIndex = 0;

            for (int i = 0; i < cycleUntil; i++)
            {
                bool lastCycle = i == cycleUntil - 1;
                // Writes triangles (joinA, joinB, joinC) and (joinD, joinE, joinF). This runs
                // before endColorIndex is advanced below, so both use the colour of the shared
                // join point.
                if (cycleIndexStatus)
                {
                    result[indexer].X = joinA.X;
                    result[indexer].Y = joinA.Y;
                    result[indexer].Z = endColorIndex;
                    indexer++;
                    result[indexer].X = joinB.X;
                    result[indexer].Y = joinB.Y;
                    result[indexer].Z = endColorIndex;
                    indexer++;
                    result[indexer].X = joinC.X;
                    result[indexer].Y = joinC.Y;
                    result[indexer].Z = endColorIndex;
                    indexer++;
                    result[indexer].X = joinD.X;
                    result[indexer].Y = joinD.Y;
                    result[indexer].Z = endColorIndex;
                    indexer++;
                    result[indexer].X = joinE.X;
                    result[indexer].Y = joinE.Y;
                    result[indexer].Z = endColorIndex;
                    indexer++;
                    result[indexer].X = joinF.X;
                    result[indexer].Y = joinF.Y;
                    result[indexer].Z = endColorIndex;
                    indexer++;
                    cycleIndexStatus = false;
                }

                if (i == 0)
                {

                    pointA = points[i];//A
                    pointD = points[i + 1];//D

                    startColorIndex = colorIndices[i];
                    endColorIndex = colorIndices[i + 1];
                    if (pointA.X != pointD.X || pointA.Y != pointD.Y)
                    {
                        float deltaX = pointD.X - pointA.X;
                        atanValueNext = (float)Math.Atan2((pointD.Y - pointA.Y), deltaX);
                    }
                    // Sine and cosine of the angle give the
                    // perpendicular half-width offset. B and E lie on one side of the segment, C
                    // and F on the other.
                    float coordinateX = lineWidthHalf * (float)Math.Sin(atanValueNext);
                    float coordinateY = -lineWidthHalf * (float)Math.Cos(atanValueNext);

                    pointB.X = pointA.X + coordinateX; pointB.Y = pointA.Y + coordinateY;//B
                    pointE.X = pointD.X + coordinateX; pointE.Y = pointD.Y + coordinateY;//E
                    pointC.X = pointA.X - coordinateX; pointC.Y = pointA.Y - coordinateY;//C
                    pointF.X = pointD.X - coordinateX; pointF.Y = pointD.Y - coordinateY;//F
                }
                else
                {
                    // The look-ahead corners keep the same names here, so they can be copied one
                    // to one.
                    atanValueNext = atanValue;//Setting up previous point new coordinates
                    pointA = nextPointA;
                    pointD = nextPointD;
                    pointB = nextPointB;
                    pointE = nextPointE;
                    pointC = nextPointC;
                    pointF = nextPointF;

                    startColorIndex = endColorIndex;
                    endColorIndex = colorIndices[i + 1];
                }

                // Prepares the next segment's corners from points[i + 2], which exists only when
                // this is not the last segment.
                if (!lastCycle)
                {
                    nextPointA = pointD;
                    nextPointD = points[i + 2];

                    if (nextPointA.X != nextPointD.X || nextPointA.Y != nextPointD.Y)
                    {
                        float deltaX2 = nextPointD.X - nextPointA.X;
                        atanValue = (float)Math.Atan2((nextPointD.Y - nextPointA.Y), deltaX2);
                    }
                    float coordinateXJ = lineWidthHalf * (float)Math.Sin(atanValue);
                    float coordinateYJ = -lineWidthHalf * (float)Math.Cos(atanValue);
                    nextPointB.X = nextPointA.X + coordinateXJ; nextPointB.Y = nextPointA.Y + coordinateYJ;
                    nextPointE.X = nextPointD.X + coordinateXJ; nextPointE.Y = nextPointD.Y + coordinateYJ;
                    nextPointC.X = nextPointA.X - coordinateXJ; nextPointC.Y = nextPointA.Y - coordinateYJ;
                    nextPointF.X = nextPointD.X - coordinateXJ; nextPointF.Y = nextPointD.Y - coordinateYJ;


                    // The join triangles are (E, next B, D) on the + side and (D, next C, F) on
                    // the − side. Each joins the current segment's end corner to the next
                    // segment's start corner around point D, and one of the two has zero area when
                    // the turn goes that way.
                    joinA = pointE;
                    joinB = nextPointB;
                    joinC = pointD;
                    joinD = pointD;
                    joinE = nextPointC;
                    joinF = pointF;

                    cycleIndexStatus = true;
                }


                // Writes the quad as triangles (B, F, C) and (B, E, F), with start-point colour on
                // B and C and end-point colour on E and F.
                result[indexer].X = pointB.X;
                result[indexer].Y = pointB.Y;
                result[indexer].Z = startColorIndex;
                indexer++;

                result[indexer].X = pointF.X;
                result[indexer].Y = pointF.Y;
                result[indexer].Z = endColorIndex;
                indexer++;

                result[indexer].X = pointC.X;
                result[indexer].Y = pointC.Y;
                result[indexer].Z = startColorIndex;
                indexer++;

                result[indexer].X = pointB.X;
                result[indexer].Y = pointB.Y;
                result[indexer].Z = startColorIndex;
                indexer++;

                result[indexer].X = pointE.X;
                result[indexer].Y = pointE.Y;
                result[indexer].Z = endColorIndex;
                indexer++;

                result[indexer].X = pointF.X;
                result[indexer].Y = pointF.Y;
                result[indexer].Z = endColorIndex;
                indexer++;
            }
            return result;
        }

        #endregion
    }
}

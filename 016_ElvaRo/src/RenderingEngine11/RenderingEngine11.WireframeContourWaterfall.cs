/*
 * Builds Direct3D 11 vertex data for surface wireframes, contour lines, waterfall series and zoom
 * boxes, filling DrawData11 objects that callers pass by reference. Existing draw data is reused
 * when it is already of that type, except where a line builder returns a replacement. The surface
 * wireframe walks a grid whose coordinates and values are indexed column-first, while point colors
 * come from a flat row-major array. For each grid point it emits one horizontal and one vertical
 * segment, either writing them directly, passing them through the pattern splitter, or handing
 * them to the shared line builder. The waterfall method writes a triangle body per row first and
 * then derives its wireframe by reading positions back out of that body, so the body must be
 * complete before the wireframe is built. Each method ends by setting vertex counts, strides and
 * dirty flags, or by updating buffers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;


using SharpDX;
using SharpDX.DXGI;
using SharpDX.Direct3D11;

using Device11 = SharpDX.Direct3D11.Device;
using Direct3D = SharpDX.Direct3D;

using SharpDX.Direct2D1;
using SharpDX.DirectWrite;


using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.RenderingEngine11
{
    internal partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
    {
        #region Surface WaterFall/WireFrame/Contour drawing

        /// <summary>
        /// Fills ddWireframe with the grid wireframe: each grid point adds a segment to the next
        /// column and a segment to the next row, giving
        /// vertexRows*(vertexCols-1)+vertexCols*(vertexRows-1) segments. With Normal optimisation
        /// the vertices are written here, solid lines into exactly sized arrays and patterned lines
        /// through CalculateLineSegments3D. Any other optimisation builds a plain segment list and
        /// adopts the result of MakeLineDrawData3D. Value coloring is checked before source point
        /// coloring, and the single lineColor is used when neither applies.
        /// </summary>
        public override void MakeSurfaceSeriesWireFrameDrawData3D(int vertexCols, int vertexRows,
                                                    ref DrawData ddWireframe,
                                                    ref Vector3[][] aGridCoordsW,
                                                    ref int[] aSurfacePointColors,
                                                    LineOptimization lineOptimization,
                                                    int lineColor,
                                                    float lineWidth,
                                                    LinePattern linePattern,
                                                    int patternScale,
                                                    Vector3 wireframeOffset,
                                                    bool wireframeSourcePointColors,
                                                    bool wireframeValuePointColors,
                                                    float[,] values)
        {
            // Vertex rows are here connecting the vertex columns
            // All other operations are done by rows and columns of the vertex map.

            DrawData11 dd11 = null;
            // A null or foreign draw data object is replaced by a new DrawData11. The new object
            // is written back through the ref parameter, so the caller holds the object that gets
            // filled.
            if (ddWireframe is DrawData11)
            {
                dd11 = (ddWireframe as DrawData11);
            }
            else
            {
                dd11 = new DrawData11(this);
                ddWireframe = dd11;
            }

            // Normal optimisation builds the vertex arrays in this method; every other setting
            // goes to the else branch, which delegates geometry to MakeLineDrawData3D.
            if (lineOptimization == LineOptimization.Normal)
            {
                int vertexCounter = 0;

                // SmallDot draws every emitted vertex as a separate point, while solid lines and
                // the other patterns are drawn as consecutive vertex pairs forming segments.
                if (linePattern == LinePattern.SmallDot)
                {
                    dd11.PrimitiveTopology = Direct3D.PrimitiveTopology.PointList;
                }
                else
                {
                    dd11.PrimitiveTopology = Direct3D.PrimitiveTopology.LineList;
                }

                List<Vector3ColorInt> listV3CIWireframe = null;
                List<Vector3Value> listV3VWireframe = null;

                // Solid lines have a vertex count known up front, so their arrays are sized
                // exactly. Patterned lines produce a count that depends on segment lengths, so
                // they collect into lists that are copied to arrays after the loop.
                if (linePattern == LinePattern.Solid)
                {
                    // Example: 3 columns and 2 rows give 2*2 horizontal plus 3*1 vertical
                    // segments, 7 in all and 14 vertices. The loop fills exactly this many because
                    // the last column skips the horizontal segment and the last row skips the
                    // vertical one.
                    int numberOfLineSegments = vertexRows * (vertexCols - 1) + vertexCols * (vertexRows - 1);

                    if (wireframeValuePointColors)
                    {
                        dd11.V3V = new Vector3Value[numberOfLineSegments * 2];
                        // A stride of 16 bytes matches a 12-byte Vector3 position followed by a
                        // 4-byte value; the V3CI layout in the other branch pairs the position
                        // with a 4-byte integer color in the same way.
                        dd11.VertexStride = 16;
                        dd11.CurrentVectorSource = DrawData11.VectorSource.V3V;
                    }
                    else
                    {
                        dd11.V3CI = new Vector3ColorInt[numberOfLineSegments * 2];
                        dd11.VertexStride = 16;
                        dd11.CurrentVectorSource = DrawData11.VectorSource.V3CI;
                    }
                }
                else
                {
                    // Both lists are created, but only the one matching wireframeValuePointColors
                    // is filled; 500 is only the starting capacity.
                    listV3CIWireframe = new List<Vector3ColorInt>(500);
                    listV3VWireframe = new List<Vector3Value>(500);
                }

                vertexCounter = 0;
                // Grid coordinates and values are indexed [col][row], while aSurfacePointColors is
                // a flat array indexed row*vertexCols+col. For vertexCols 4, row 1 and col 2 that
                // is element 6. Every array must cover vertexCols by vertexRows, or the indexing
                // throws.
                for (int row = 0; row < vertexRows; row++)
                {
                    // Pattern state restarts at each row. It is then passed by ref through every
                    // CalculateLineSegments3D call in that row, so the distance, pattern position
                    // and reset flag left by one segment are carried into the next one emitted,
                    // alternating between horizontal and vertical segments.
                    float distanceCounter = 0;
                    int patternIndex = 0;
                    bool patternReset = true;

                    for (int col = 0; col < vertexCols; col++)
                    {
                        if (linePattern == LinePattern.Solid)
                        {
                            if (wireframeValuePointColors)
                            {
                                // Horizontal segment to the right neighbour; the last column has
                                // no neighbour, so it is skipped there.
                                if (col < vertexCols - 1)
                                {
                                    // Each endpoint stores its own grid value, taken from the same
                                    // column and row as its position.
                                    dd11.V3V[vertexCounter].Position = aGridCoordsW[col][row] + wireframeOffset;
                                    dd11.V3V[vertexCounter++].Value = values[col, row];
                                    dd11.V3V[vertexCounter].Position = aGridCoordsW[col + 1][row] + wireframeOffset;
                                    dd11.V3V[vertexCounter++].Value = values[col + 1, row];

                                }
                                // Vertical segment to the next row, skipped on the last row. An
                                // interior grid point is therefore the start of two segments and
                                // the end of two more.
                                if (row < vertexRows - 1)
                                {
                                    dd11.V3V[vertexCounter].Position = aGridCoordsW[col][row] + wireframeOffset;
                                    dd11.V3V[vertexCounter++].Value = values[col, row];
                                    dd11.V3V[vertexCounter].Position = aGridCoordsW[col][row + 1] + wireframeOffset;
                                    dd11.V3V[vertexCounter++].Value = values[col, row + 1];
                                } 

                            }
                            else
                            {
                                if (col < vertexCols - 1)
                                {
                                    dd11.V3CI[vertexCounter].Position = aGridCoordsW[col][row] + wireframeOffset;
                                    if (wireframeSourcePointColors)
                                    {
                                        // Point colors are read only when value coloring is off
                                        // and wireframeSourcePointColors is set. The right
                                        // neighbour's color is the next element of the row-major
                                        // array.
                                        dd11.V3CI[vertexCounter].Color = aSurfacePointColors[row * vertexCols + col];
                                    }
                                    else
                                    {
                                        dd11.V3CI[vertexCounter].Color = lineColor;
                                    }
                                    vertexCounter++;

                                    dd11.V3CI[vertexCounter].Position = aGridCoordsW[col + 1][row] + wireframeOffset;

                                    if (wireframeSourcePointColors)
                                    {
                                        dd11.V3CI[vertexCounter].Color = aSurfacePointColors[row * vertexCols + col + 1];
                                    }
                                    else
                                    {
                                        dd11.V3CI[vertexCounter].Color = lineColor;
                                    }

                                    vertexCounter++;
                                }

                                if (row < vertexRows - 1)
                                {
                                    if (wireframeValuePointColors)
                                    {
                                        dd11.V3V[vertexCounter].Position = aGridCoordsW[col][row] + wireframeOffset;
                                        dd11.V3V[vertexCounter++].Value = values[col, row];
                                        dd11.V3V[vertexCounter].Position = aGridCoordsW[col][row + 1] + wireframeOffset;
                                        dd11.V3V[vertexCounter++].Value = values[col, row + 1];


                                    }
                                    else
                                    {
                                        dd11.V3CI[vertexCounter].Position = aGridCoordsW[col][row] + wireframeOffset;
                                        if (wireframeSourcePointColors)
                                        {
                                            dd11.V3CI[vertexCounter].Color = aSurfacePointColors[row * vertexCols + col];
                                        }
                                        else
                                        {
                                            dd11.V3CI[vertexCounter].Color = lineColor;
                                        }
                                        vertexCounter++;

                                        dd11.V3CI[vertexCounter].Position = aGridCoordsW[col][row + 1] + wireframeOffset;

                                        if (wireframeSourcePointColors)
                                        {
                                            // The point on the next row lies vertexCols elements
                                            // further on in the row-major color array, for example
                                            // element 6 + 4 = 10 for vertexCols 4.
                                            dd11.V3CI[vertexCounter].Color = aSurfacePointColors[(row + 1) * vertexCols + col];
                                        }
                                        else
                                        {
                                            dd11.V3CI[vertexCounter].Color = lineColor;
                                        }
                                        vertexCounter++;
                                    }
                                }
                            }
                        }
                        else
                        {      
                              // Patterned branch: each segment is split by
                              // CalculateLineSegments3D, and the pieces are appended to the list
                              // for the current color mode. Endpoints carry grid values here and
                              // ARGB colors in the else part.
                              if (wireframeValuePointColors)
                              {
                                   if (col < vertexCols - 1)
                                   {
                                        Vector3 vertexA = aGridCoordsW[col][row] + wireframeOffset;
                                        float aValue = values[col, row];
                                       Vector3 vertexB = aGridCoordsW[col + 1][row] + wireframeOffset;
                                        float bValue = values[col + 1, row];

                                        listV3VWireframe.AddRange(this.CalculateLineSegments3D(vertexA, vertexB, linePattern, patternScale,
                                            aValue,
                                            bValue,
                                            ref distanceCounter,
                                            ref patternIndex,
                                            ref patternReset));
                                   }


                                   if (row < vertexRows - 1)
                                   {
                                        Vector3 vertexA = aGridCoordsW[col][row] + wireframeOffset;
                                        float aValue = values[col, row];

                                        Vector3 vertexB = aGridCoordsW[col][row + 1] + wireframeOffset;
                                        float bValue = values[col, row + 1];
                                        listV3VWireframe.AddRange(this.CalculateLineSegments3D(vertexA, vertexB, linePattern, patternScale,
                                            aValue, bValue,
                                            ref distanceCounter,
                                            ref patternIndex,
                                            ref patternReset));
                                   }


                              }
                              else
                              {
                                   if (col < vertexCols - 1)
                                   {                                    
                                        // Positions are offset before the endpoint colors are
                                        // chosen. The value path above does the same in one
                                        // expression, so both paths feed offset positions to the
                                        // splitter.
                                        Vector3 vertexA = aGridCoordsW[col][row];
                                        vertexA += wireframeOffset;
                                        int aColor = 0;
                                        if (wireframeSourcePointColors)
                                        {
                                             aColor = aSurfacePointColors[row * vertexCols + col];
                                        }
                                        else
                                        {
                                             aColor = lineColor;
                                        }
                                        Vector3 vertexB = aGridCoordsW[col + 1][row];
                                        vertexB += wireframeOffset;
                                        int bColor = 0;
                                        if (wireframeSourcePointColors)
                                        {
                                             bColor = aSurfacePointColors[row * vertexCols + col + 1];
                                        }
                                        else
                                        {
                                             bColor = lineColor;
                                        }

                                        // The color overload of CalculateLineSegments3D receives
                                        // the two endpoint colors together with the same ref
                                        // pattern state used by the vertical segment that follows.
                                        listV3CIWireframe.AddRange(this.CalculateLineSegments3D(vertexA, vertexB, linePattern, patternScale,
                                             aColor, bColor,
                                             ref distanceCounter,
                                             ref patternIndex,
                                             ref patternReset));
                                   }

                                   
                                   if (row < vertexRows - 1)
                                   {
                                        Vector3 vertexA = aGridCoordsW[col][row];
                                        vertexA += wireframeOffset;
                                        int aColor = 0;
                                        if (wireframeSourcePointColors)
                                        {
                                             aColor = aSurfacePointColors[row * vertexCols + col];
                                        }
                                        else
                                        {
                                             aColor = lineColor;
                                        }
                                        Vector3 vertexB = aGridCoordsW[col][row + 1];
                                        vertexB += wireframeOffset;
                                        int bColor = 0;
                                        if (wireframeSourcePointColors)
                                        {
                                             bColor = aSurfacePointColors[(row + 1) * vertexCols + col];
                                        }
                                        else
                                        {
                                             bColor = lineColor;
                                        }
                                        listV3CIWireframe.AddRange(this.CalculateLineSegments3D(vertexA, vertexB, linePattern, patternScale,
                                                  aColor, bColor,
                                                  ref distanceCounter,
                                                  ref patternIndex,
                                                  ref patternReset));
                                   }
                                   
                              }
                         }
                    }  
                }                 


                // Patterned lines store the list arrays and their vector source here;
                // VertexCount is set after the branch.
                if (linePattern != LinePattern.Solid)
                {
                    // Only the list matching the color mode was filled; the other, empty list is
                    // dropped here.
                    if (wireframeValuePointColors == true)
                    {
                        dd11.V3V = listV3VWireframe.ToArray();
                        dd11.VertexStride = 16;
                        dd11.CurrentVectorSource = DrawData11.VectorSource.V3V;
                    }
                    else
                    {
                        dd11.V3CI = listV3CIWireframe.ToArray();
                        dd11.VertexStride = 16;
                        dd11.CurrentVectorSource = DrawData11.VectorSource.V3CI;
                    }
                }
            }
            else
            {
                // Other optimisations precompute the same segment pairs as plain positions with a
                // parallel value or color array. Only one of the two parallel arrays is allocated,
                // and MakeLineDrawData3D turns the pairs into renderable geometry.
                int numberOfLineSegments = vertexRows * (vertexCols - 1) + vertexCols * (vertexRows - 1);

                Vector3[] aAllLines = new Vector3[numberOfLineSegments * 2];
                ColorRD[] aAllLinesColors = null;
                float[] aAllLinesValues = null;
                if (wireframeValuePointColors)
                {
                    aAllLinesValues = new float[numberOfLineSegments * 2];
                }
                else
                {
                    aAllLinesColors = new ColorRD[numberOfLineSegments * 2];
                }

                // The uniform line color is converted once, outside the loop; per-point colors are
                // converted with FromArgb for each vertex.
                ColorRD wireframeColorCD = (ColorRD)lineColor;

                int aLineCounter = 0;


                for (int rowCounter = 0; rowCounter < vertexRows; rowCounter++)
                {
                    for (int colCounter = 0; colCounter < vertexCols; colCounter++)
                    {
                        // Same horizontal-then-vertical order as the Normal path: both endpoints
                        // are written at aLineCounter and aLineCounter+1, with wireframeOffset
                        // applied, and then the counter advances by two.
                        if (colCounter < vertexCols - 1)
                        {
                            aAllLines[aLineCounter] = aGridCoordsW[colCounter][rowCounter] + wireframeOffset;
                            if (wireframeValuePointColors)
                            {
                                aAllLinesValues[aLineCounter] = values[colCounter, rowCounter];

                            }
                            else
                            {
                                if (wireframeSourcePointColors)
                                {
                                    aAllLinesColors[aLineCounter] = ColorRD.FromArgb(aSurfacePointColors[rowCounter * vertexCols + colCounter]);
                                }
                                else
                                {
                                    aAllLinesColors[aLineCounter] = wireframeColorCD;
                                }
                            }


                            aAllLines[aLineCounter + 1] = aGridCoordsW[colCounter + 1][rowCounter] + wireframeOffset;
                            if (wireframeValuePointColors)
                            {
                                aAllLinesValues[aLineCounter + 1] = values[colCounter + 1, rowCounter];
                            }
                            else
                            {
                                if (wireframeSourcePointColors)
                                {
                                    aAllLinesColors[aLineCounter + 1] = ColorRD.FromArgb(aSurfacePointColors[rowCounter * vertexCols + colCounter + 1]);
                                }
                                else
                                {
                                    aAllLinesColors[aLineCounter + 1] = wireframeColorCD;
                                }
                            }
                            aLineCounter += 2;
                        }

                        if (rowCounter < vertexRows - 1)
                        {
                            aAllLines[aLineCounter] = aGridCoordsW[colCounter][rowCounter] + wireframeOffset;
                            if (wireframeValuePointColors)
                            {
                                aAllLinesValues[aLineCounter] = values[colCounter, rowCounter];

                            }
                            else
                            {
                                if (wireframeSourcePointColors)
                                {
                                    aAllLinesColors[aLineCounter] = ColorRD.FromArgb(aSurfacePointColors[rowCounter * vertexCols + colCounter]);
                                }
                                else
                                {
                                    aAllLinesColors[aLineCounter] = wireframeColorCD;
                                }
                            }

                            aAllLines[aLineCounter + 1] = aGridCoordsW[colCounter][rowCounter + 1] + wireframeOffset;
                            if (wireframeValuePointColors)
                            {
                                aAllLinesValues[aLineCounter + 1] = values[colCounter, rowCounter + 1];
                            }
                            else
                            {
                                if (wireframeSourcePointColors)
                                {
                                    aAllLinesColors[aLineCounter + 1] = ColorRD.FromArgb(aSurfacePointColors[(rowCounter + 1) * vertexCols + colCounter]);
                                }
                                else
                                {
                                    aAllLinesColors[aLineCounter + 1] = wireframeColorCD;
                                }
                            }
                            aLineCounter += 2;
                        }
                    }
                }

                // Whatever draw data is in ddWireframe, including one created at the start of this
                // method, is disposed and replaced by the builder's result. The caller's reference
                // therefore ends up on the new object.
                DrawData.DisposeAndNull(ref ddWireframe);
                if (wireframeValuePointColors)
                {
                    // Value coloring uses the builder overload that takes a float array and no
                    // joint argument. Point or line colors use the ColorRD overload with mitered
                    // joints.
                    ddWireframe = this.MakeLineDrawData3D(aAllLines, true, lineWidth, lineOptimization, linePattern, patternScale,
                        LineAntialias.Normal, aAllLinesValues);
                }
                else
                {
                    ddWireframe = this.MakeLineDrawData3D(aAllLines, true, lineWidth, lineOptimization, linePattern, patternScale,
                        LineAntialias.Normal, aAllLinesColors, LineJointMitering.Mitered);
                }

                // The cast expects the builder to return a DrawData11; the count and stride
                // settings below are then applied to that object.
                dd11 = (DrawData11)ddWireframe;

            }

            // Vertex count and stride follow whichever vertex array is present, checked in this
            // order: the 16-byte position-plus-value or position-plus-color layouts, then the
            // 28-byte layouts that add a normal. In the Normal path this covers both the exact
            // solid arrays and the patterned arrays copied from lists.
            if (dd11.V3V != null)
            {
                dd11.VertexCount = dd11.V3V.Length;
                dd11.VertexStride = 16;
            }
            else if (dd11.V3CI != null)
            {
                dd11.VertexCount = dd11.V3CI.Length;
                dd11.VertexStride = 16;
            }
            else if (dd11.V3NCI != null)
            {
                dd11.VertexCount = dd11.V3NCI.Length;
                dd11.VertexStride = 28;
            }
            else if (dd11.V3NV != null)
            {
                dd11.VertexCount = dd11.V3NV.Length;
                dd11.VertexStride = 28;
            }

            // The vertex data is marked dirty on every path, including reused draw data whose
            // arrays were replaced above.
            dd11.MarkVertexDataDirty();
        }

        /// <summary>
        /// Builds contour geometry from a list of polylines. A contourLineWidth of 1 or less packs
        /// every polyline into one single-colored hairline list. Wider lines build one solid,
        /// round-jointed line draw data per polyline at dLineWidthInWorldCoords and combine them.
        /// contourLineWidth only chooses the branch and is not itself used as the drawn width.
        /// </summary>
        public override void MakeSurfaceSeriesContourLineDrawData3D(
            ref DrawData ddContourLines,
            int lineCount,
            List<Vector3[]> listRouteVectors,
            int stepLineColor,
            double contourLineWidth,
            Vector3 wireframeOffset,
            double dLineWidthInWorldCoords = 0d)
        {
            if (contourLineWidth <= 1d)
            {
                DrawData11 dd11 = null;
                if (ddContourLines is DrawData11)
                {
                    dd11 = (ddContourLines as DrawData11);
                }
                else
                {
                    dd11 = new DrawData11(this);
                    ddContourLines = dd11;
                }

                dd11.PrimitiveTopology = Direct3D.PrimitiveTopology.LineList;

                // lineCount must be at least the number of segments across all routes, each route
                // of n points contributing n-1. For routes of 3 and 5 points that is 2+4 = 6
                // segments and 12 vertices; a smaller count makes the writes run past the array.
                dd11.VertexCount = lineCount * 2;
                // A stride of 12 bytes holds positions only, because the single HairlineColor
                // applies to every vertex.
                dd11.VertexStride = 12;
                dd11.CurrentVectorSource = DrawData11.VectorSource.Hairline;
                dd11.HairlineColor = stepLineColor;
                dd11.Hairline = new Vector3[dd11.VertexCount];

                int vertexCounter = 0;
                foreach (Vector3[] routeVectors in listRouteVectors)
                {
                    // routeVectorLen is the number of segments in the route; routes with fewer
                    // than two points add nothing.
                    int routeVectorLen = routeVectors.Length - 1;

                    if (routeVectorLen > 0)
                    {
                        int j = 0;
                        // Each pass writes the segment from point j to point j+1 and advances j by
                        // one, so a polyline becomes a line list in which every inner point
                        // appears twice.
                        while (j < routeVectorLen)
                        {
                            dd11.Hairline[vertexCounter].X = routeVectors[j].X + wireframeOffset.X;
                            dd11.Hairline[vertexCounter].Y = routeVectors[j].Y + wireframeOffset.Y;
                            dd11.Hairline[vertexCounter++].Z = routeVectors[j++].Z + wireframeOffset.Z;

                            dd11.Hairline[vertexCounter].X = routeVectors[j].X + wireframeOffset.X;
                            dd11.Hairline[vertexCounter].Y = routeVectors[j].Y + wireframeOffset.Y;
                            dd11.Hairline[vertexCounter++].Z = routeVectors[j].Z + wireframeOffset.Z;
                        }
                    }
                }
            }
            else
            {
                // One draw data is built per route, using the world-coordinate width and rounded
                // joints; CombineDrawData then merges them all into one.
                DrawData[] ddArray = new DrawData[listRouteVectors.Count];
                int j = 0;
                foreach (Vector3[] routeVectors in listRouteVectors)
                {
                    ddArray[j] = this.MakeLineDrawData3D(routeVectors, false, (float)dLineWidthInWorldCoords, LineOptimization.Normal,
                        LinePattern.Solid, 1, LineAntialias.Normal, (ColorRD)stepLineColor, LineJointMitering.Rounded);
                    j++;
                }

                // The old draw data is disposed before being replaced by the combined result,
                // which is a different object.
                DrawData.DisposeAndNull(ref ddContourLines);
                ddContourLines = (DrawData11)CombineDrawData(new List<DrawData>(ddArray), false, true);
            }
        }

        /// <summary>
        /// Builds a waterfall body. For each vertex row it creates a strip of vertical quads
        /// between the base grid and the data grid, two triangles per column step, colored from the
        /// data points or a base color, with normals unless lighting is suppressed. ddSurfaceCache
        /// is set to the body draw data. When isRegularWireframeStyle is set, the wireframe
        /// outlines each quad using positions read back from the body vertices, either as per-quad
        /// line draw data that are then combined, or as one hairline array.
        /// </summary>
        public override void MakeWaterfallSeriesDrawData3D(ref DrawData dd,
                                                           ref DrawData ddSurfaceCache,
                                                           ref DrawData ddWireframe,
                                                           SurfaceFillStyle m_fillStyle,
                                                           WaterfallWireframeType wireframeType,
                                                           bool isRegularWireframeStyle,
                                                           bool isWireframeSourcePointColoring,
                                                           int wireframeColor,
                                                           float wireframeWidth,
                                                           LinePattern wireframeLinePattern,
                                                           int wireframeLinePatternScale,
                                                           Vector3 wireframeOffset,
                                                           LineOptimization wireframeLineOptimization, int iVertexCols, int iVertexRows,
                                                           ref Vector3[][] aGridCoordsW,
                                                           ref Vector3[][] aBaseGridCoordsW,
                                                         ref PointDouble3DColored[,] aPoints,
                                                         double baseLevel,
                                                         ColorRD baseColor,
                                                         bool m_bPrimarySurfaceSideLit, bool m_bSuppressLighting,
                                                       ref object /* Object */ m_vbStaticSurface,
                                                       ref object /* Object */ m_ibStaticSurface,
                                                       ref DrawDataType3D m_staticSurfaceDrawDataType)
        {
            // Each column step writes two triangles (6 vertices), and the loop below fills
            // iVertexCols steps per row, so that is the row stride of the body array.
            int c_LineSegmentCount = iVertexCols * 6;
            // Example: 3 columns and 2 rows give 18 vertices per row and 36 in total. Each step
            // also reads column idxVertexCol+1, so aPoints and both grids need iVertexCols+1
            // columns.
            int vertexCountWaterfallBody = iVertexRows * c_LineSegmentCount;

            int colorBaseARGB = baseColor.ToArgb();

            DrawData11 dd11 = null;
            if (dd is DrawData11)
            {
                dd11 = dd as DrawData11;
            }
            else
            {
                dd11 = new DrawData11(this);
                dd11.PrimitiveTopology = Direct3D.PrimitiveTopology.TriangleList;
                dd = dd11;
            }

            // The vertex array is reallocated only when the required size changes; otherwise the
            // existing array is overwritten in place. VertexCount is assigned only when
            // reallocating.
            if (dd11.V3NCI == null || vertexCountWaterfallBody != dd11.V3NCI.Length)
            {
                dd11.V3NCI = new Vector3Normal3ColorInt[vertexCountWaterfallBody];
                dd11.VertexCount = vertexCountWaterfallBody;

                dd = dd11;
            }

            dd11.VertexStride = 28;

            dd11.CurrentVectorSource = DrawData11.VectorSource.V3NCI;

            // The cache receives the same object as dd, not a copy.
            ddSurfaceCache = dd;

            int idxBodyVertex = 0;

            PointDouble3DColored dataPointA;
            PointDouble3DColored dataPointB;

            Vector3 vertexA = new Vector3(), vertexB = new Vector3(), vertexBase0 = new Vector3(), vertexBase1 = new Vector3();

            int bodyColorA = 0;
            int bodyColorB = 0;

            bool is_FromSurfacePoints = m_fillStyle == SurfaceFillStyle.FromSurfacePoints;

            bool is_WireFrameSourcePointColored = wireframeType == WaterfallWireframeType.WireframeSourcePointColored;
            // For each body vertex, this array holds the color of the data point that vertex was
            // taken from. It is filled only when wireframeType is WireframeSourcePointColored,
            // while the wireframe below reads it when isWireframeSourcePointColoring is set.
            int[] m_l_aWaterfall_WireFrame_LayerHeightColors = new int[vertexCountWaterfallBody];

            int pointColor = 0;
            int pointBColor = 0;
            for (int idxVertexRow = 0; idxVertexRow < iVertexRows; idxVertexRow++)
            {
                for (int idxVertexCol = 0; idxVertexCol < iVertexCols; idxVertexCol++)
                {
                    // The first column reads point A from the arrays. Later columns reuse the
                    // previous step's B as A, so each data point is read once per row and
                    // neighbouring quads share their edges exactly.
                    if (idxVertexCol == 0)
                    {
                        dataPointA = aPoints[idxVertexCol, idxVertexRow];
                        vertexBase0 = aBaseGridCoordsW[idxVertexCol][idxVertexRow];

                        vertexA = aGridCoordsW[idxVertexCol][idxVertexRow];
                        pointColor = dataPointA.Color;
                        // FromSurfacePoints colors the body from each data point; any other fill
                        // style uses the base color.
                        if (is_FromSurfacePoints) { bodyColorA = pointColor; } else { bodyColorA = colorBaseARGB; }
                    }
                    else
                    {
                        vertexA = vertexB;
                        vertexBase0 = vertexBase1;
                        pointColor = pointBColor;
                        if (is_FromSurfacePoints) { bodyColorA = bodyColorB; } else { bodyColorA = colorBaseARGB; }
                    }

                    dataPointB = aPoints[idxVertexCol + 1, idxVertexRow];
                    vertexBase1 = aBaseGridCoordsW[idxVertexCol + 1][idxVertexRow];

                    vertexB = aGridCoordsW[idxVertexCol + 1][idxVertexRow];
                    pointBColor = dataPointB.Color;
                    if (is_FromSurfacePoints) { bodyColorB = pointBColor; } else { bodyColorB = colorBaseARGB; }
                    // Triangle 1
                    dd11.V3NCI[idxBodyVertex].Color = bodyColorA;
                    if (is_WireFrameSourcePointColored)
                    {
                        m_l_aWaterfall_WireFrame_LayerHeightColors[idxBodyVertex] = pointColor;
                    }
                    // Triangle 1 runs base0, A, base1 and triangle 2 runs base1, A, B, which
                    // together cover the quad between the base line and the data line. Within each
                    // group of six, offsets 0 to 5 hold base0, A, base1, base1, A, B, and the
                    // wireframe below relies on this order.
                    dd11.V3NCI[idxBodyVertex++].Position = vertexBase0;
                    dd11.V3NCI[idxBodyVertex].Color = bodyColorA;
                    if (is_WireFrameSourcePointColored)
                    {
                        m_l_aWaterfall_WireFrame_LayerHeightColors[idxBodyVertex] = pointColor;
                    }
                    dd11.V3NCI[idxBodyVertex++].Position = vertexA;
                    dd11.V3NCI[idxBodyVertex].Color = bodyColorB;
                    if (is_WireFrameSourcePointColored)
                    {
                        m_l_aWaterfall_WireFrame_LayerHeightColors[idxBodyVertex] = pointBColor;
                    }
                    dd11.V3NCI[idxBodyVertex++].Position = vertexBase1;
                    // Triangle 2            
                    dd11.V3NCI[idxBodyVertex].Color = bodyColorB;
                    if (is_WireFrameSourcePointColored)
                    {
                        m_l_aWaterfall_WireFrame_LayerHeightColors[idxBodyVertex] = pointBColor;
                    }
                    dd11.V3NCI[idxBodyVertex++].Position = vertexBase1;
                    dd11.V3NCI[idxBodyVertex].Color = bodyColorA;
                    if (is_WireFrameSourcePointColored)
                    {
                        m_l_aWaterfall_WireFrame_LayerHeightColors[idxBodyVertex] = pointColor;
                    }
                    dd11.V3NCI[idxBodyVertex++].Position = vertexA;
                    dd11.V3NCI[idxBodyVertex].Color = bodyColorB;
                    if (is_WireFrameSourcePointColored)
                    {
                        m_l_aWaterfall_WireFrame_LayerHeightColors[idxBodyVertex] = pointBColor;
                    }
                    dd11.V3NCI[idxBodyVertex++].Position = vertexB;
                }
            }
            // Lighting

            if (!m_bSuppressLighting)
            {
                bool normalReverse = m_bPrimarySurfaceSideLit;
                // Normals are computed only after all positions are written, with
                // m_bPrimarySurfaceSideLit passed as the reverse flag.
                CalculateNormalsForNonIndexedTriangles<Vector3Normal3ColorInt>(dd11.V3NCI, normalReverse, dd11.PrimitiveTopology == Direct3D.PrimitiveTopology.TriangleList);
            }

            if (isRegularWireframeStyle)
            {
                // Wireframe		
                DrawData.Dispose(ddWireframe);

                // The previous wireframe is disposed before a new one is built and assigned at the
                // end of this block. Without the regular style, ddWireframe is left as it was.
                DrawData11 dd11Wireframe = null;

                bool isWireframeSourcePointColoring_ = isWireframeSourcePointColoring;
                int wireframeColor_ = wireframeColor;

                Vector3 point1;
                Vector3 point2;
                Vector3 point3;
                Vector3 point4;
                Vector3 point5;
                Vector3 point6;

                // Non-Normal optimisations build one line draw data per quad and combine them.
                // Normal builds a single vertex array and passes it to the builder as a hairline.
                if (wireframeLineOptimization != LineOptimization.Normal)
                {
                    idxBodyVertex = 0;

                    List<DrawData> colWaterfallHeightLayerWireframes = new List<DrawData>();
                    Vector3[] waterfallVectors = null;

                    for (int idxHeightLayerCounter = 0; idxHeightLayerCounter < iVertexRows; idxHeightLayerCounter++)
                    {
                        // Steps through one row of the body six vertices at a time, so each pass
                        // handles one column's quad, using the base0, A, base1, base1, A, B
                        // offsets.
                        for (int idxBodyLayerVertex = (idxHeightLayerCounter * c_LineSegmentCount); idxBodyLayerVertex < (idxHeightLayerCounter * c_LineSegmentCount + c_LineSegmentCount); idxBodyLayerVertex += 6)
                        {
                            point1 = dd11.V3NCI[idxBodyLayerVertex + 0].Position;
                            point2 = dd11.V3NCI[idxBodyLayerVertex + 1].Position;
                            point3 = dd11.V3NCI[idxBodyLayerVertex + 2].Position;
                            point4 = dd11.V3NCI[idxBodyLayerVertex + 3].Position;
                            point5 = dd11.V3NCI[idxBodyLayerVertex + 4].Position;
                            point6 = dd11.V3NCI[idxBodyLayerVertex + 5].Position;


                            idxBodyVertex = 0;
                            // Read as pairs, the vectors form the left edge base0-A, the base edge
                            // base0-base1, the top edge A-B and the right edge B-base1. The left
                            // edge is added only for a row's first quad, because every later left
                            // edge coincides with the previous quad's right edge.
                            if (idxBodyLayerVertex == (idxHeightLayerCounter * c_LineSegmentCount))
                            {
                                // The first left edge of the Waterfall Body.
                                waterfallVectors = new Vector3[8];
                                waterfallVectors[idxBodyVertex++] = point1;
                                waterfallVectors[idxBodyVertex++] = point2;
                            }
                            else
                            {
                                waterfallVectors = new Vector3[6];
                            }

                            waterfallVectors[idxBodyVertex++] = point1;
                            waterfallVectors[idxBodyVertex++] = point3;
                            waterfallVectors[idxBodyVertex++] = point5;

                            waterfallVectors[idxBodyVertex++] = point6;
                            waterfallVectors[idxBodyVertex++] = point6;
                            waterfallVectors[idxBodyVertex++] = point4;

                            // Wireframe offset.
                            for (int idxVector = 0; idxVector < waterfallVectors.Length; idxVector++)
                            {
                                waterfallVectors[idxVector] = waterfallVectors[idxVector] + wireframeOffset;
                            }

                            // Each quad becomes its own line draw data, coloured like the line-list
                            // branch below; these are combined after the loop into one draw data.
                            ColorRD[] waterfallColors = new ColorRD[waterfallVectors.Length];
                            // colorOffsets maps each vector back to the body vertex it was copied
                            // from, so point colors stay matched to positions. In the eight-vector
                            // case, offsets 0 and 1 belong to point1 and point2, followed by
                            // point1, point3, point5, point6, point6 and point4 at offsets 0, 2,
                            // 4, 5, 5 and 3.
                            int[] colorOffsets = (waterfallVectors.Length == 8) ? new int[] { 0, 1, 0, 2, 4, 5, 5, 3 } : new int[] { 0, 2, 4, 5, 5, 3 };
                            for (int idxVector = 0; idxVector < waterfallVectors.Length; idxVector++)
                            {
                                if (isWireframeSourcePointColoring_)
                                {
                                    waterfallColors[idxVector] = (ColorRD)m_l_aWaterfall_WireFrame_LayerHeightColors[idxBodyLayerVertex + colorOffsets[idxVector]];
                                }
                                else
                                {
                                    waterfallColors[idxVector] = (ColorRD)wireframeColor_;
                                }
                            }
                            // Each quad outline becomes its own draw data, so R rows of C columns
                            // produce R*C draw data before combining.
                            DrawData colWaterfallLayerHeightWireframe = MakeLineDrawData3D(waterfallVectors, true, wireframeWidth, wireframeLineOptimization,
                                wireframeLinePattern, wireframeLinePatternScale, LineAntialias.None, waterfallColors, LineJointMitering.Mitered);

                            colWaterfallHeightLayerWireframes.Add(colWaterfallLayerHeightWireframe);
                        }  // end for
                    }
                    // CombineDrawData merges all quad outlines into one draw data; the cast
                    // expects the result to be a DrawData11.
                    dd11Wireframe = (DrawData11)CombineDrawData(colWaterfallHeightLayerWireframes, false, true);
                }
                else
                {
                    // Vertex caching version.
                    int vertexCountLayerHeight = c_LineSegmentCount * 3 + 1;
                    int vertexCountLineBody = iVertexRows * vertexCountLayerHeight;
                    Vector3[] aVertices = new Vector3[vertexCountLineBody * 2];
                    ColorRD[] aCached = new ColorRD[vertexCountLineBody * 2];
                    // Each quad appends six vertices, in the same pair order as the per-quad
                    // branch, and a row's first quad adds two more for the left edge.
                    // idxBodyVertex keeps running across rows.
                    idxBodyVertex = 0;
                    ColorRD aLineColor = (ColorRD)wireframeColor_;

                    for (int idxLayerHeightIoCounter = 0; idxLayerHeightIoCounter < iVertexRows; idxLayerHeightIoCounter++)
                    {
                        for (int idxIoBodyVertex = (idxLayerHeightIoCounter * c_LineSegmentCount); idxIoBodyVertex < (idxLayerHeightIoCounter * c_LineSegmentCount + c_LineSegmentCount); idxIoBodyVertex += 6)
                        {
                            point1 = dd11.V3NCI[idxIoBodyVertex + 0].Position;
                            point2 = dd11.V3NCI[idxIoBodyVertex + 1].Position;
                            point3 = dd11.V3NCI[idxIoBodyVertex + 2].Position;
                            point4 = dd11.V3NCI[idxIoBodyVertex + 3].Position;
                            point5 = dd11.V3NCI[idxIoBodyVertex + 4].Position;
                            point6 = dd11.V3NCI[idxIoBodyVertex + 5].Position;

                            if (idxIoBodyVertex == (idxLayerHeightIoCounter * c_LineSegmentCount))
                            {
                                // The first layer.
                                // Left X vertical part.
                                aVertices[idxBodyVertex].X = point1.X + wireframeOffset.X;
                                aVertices[idxBodyVertex].Y = point1.Y + wireframeOffset.Y;
                                aVertices[idxBodyVertex].Z = point1.Z + wireframeOffset.Z;
                                // With source point coloring, each vertex takes the color stored
                                // for the body vertex its position came from; otherwise every
                                // vertex gets the single wireframe color.
                                if (isWireframeSourcePointColoring_)
                                {
                                    aCached[idxBodyVertex] = (ColorRD)m_l_aWaterfall_WireFrame_LayerHeightColors[idxIoBodyVertex + 0];
                                }
                                else
                                {
                                    aCached[idxBodyVertex] = aLineColor;
                                }
                                idxBodyVertex++;

                                aVertices[idxBodyVertex].X = point2.X + wireframeOffset.X;
                                aVertices[idxBodyVertex].Y = point2.Y + wireframeOffset.Y;
                                aVertices[idxBodyVertex].Z = point2.Z + wireframeOffset.Z;
                                if (isWireframeSourcePointColoring_)
                                {
                                    aCached[idxBodyVertex] = (ColorRD)m_l_aWaterfall_WireFrame_LayerHeightColors[idxIoBodyVertex + 1];
                                }
                                else
                                {
                                    aCached[idxBodyVertex] = aLineColor;
                                }
                                idxBodyVertex++;
                            }

                            //  Left X vertical part.
                            aVertices[idxBodyVertex].X = point1.X + wireframeOffset.X;
                            aVertices[idxBodyVertex].Y = point1.Y + wireframeOffset.Y;
                            aVertices[idxBodyVertex].Z = point1.Z + wireframeOffset.Z;
                            if (isWireframeSourcePointColoring_)
                            {
                                aCached[idxBodyVertex] = (ColorRD)m_l_aWaterfall_WireFrame_LayerHeightColors[idxIoBodyVertex + 0];
                            }
                            else
                            {
                                aCached[idxBodyVertex] = aLineColor;
                            }
                            idxBodyVertex++;

                            aVertices[idxBodyVertex].X = point3.X + wireframeOffset.X;
                            aVertices[idxBodyVertex].Y = point3.Y + wireframeOffset.Y;
                            aVertices[idxBodyVertex].Z = point3.Z + wireframeOffset.Z;
                            if (isWireframeSourcePointColoring_)
                            {
                                aCached[idxBodyVertex] = (ColorRD)m_l_aWaterfall_WireFrame_LayerHeightColors[idxIoBodyVertex + 2];
                            }
                            else
                            {
                                aCached[idxBodyVertex] = aLineColor;
                            }
                            idxBodyVertex++;

                            aVertices[idxBodyVertex].X = point5.X + wireframeOffset.X;
                            aVertices[idxBodyVertex].Y = point5.Y + wireframeOffset.Y;
                            aVertices[idxBodyVertex].Z = point5.Z + wireframeOffset.Z;
                            if (isWireframeSourcePointColoring_)
                            {
                                aCached[idxBodyVertex] = (ColorRD)m_l_aWaterfall_WireFrame_LayerHeightColors[idxIoBodyVertex + 4];
                            }
                            else
                            {
                                aCached[idxBodyVertex] = aLineColor;
                            }
                            idxBodyVertex++;

                            //  Right X vertical part.
                            aVertices[idxBodyVertex].X = point6.X + wireframeOffset.X;
                            aVertices[idxBodyVertex].Y = point6.Y + wireframeOffset.Y;
                            aVertices[idxBodyVertex].Z = point6.Z + wireframeOffset.Z;
                            if (isWireframeSourcePointColoring_)
                            {
                                aCached[idxBodyVertex] = (ColorRD)m_l_aWaterfall_WireFrame_LayerHeightColors[idxIoBodyVertex + 5];
                            }
                            else
                            {
                                aCached[idxBodyVertex] = aLineColor;
                            }
                            idxBodyVertex++;

                            aVertices[idxBodyVertex].X = point6.X + wireframeOffset.X;
                            aVertices[idxBodyVertex].Y = point6.Y + wireframeOffset.Y;
                            aVertices[idxBodyVertex].Z = point6.Z + wireframeOffset.Z;
                            if (isWireframeSourcePointColoring_)
                            {
                                aCached[idxBodyVertex] = (ColorRD)m_l_aWaterfall_WireFrame_LayerHeightColors[idxIoBodyVertex + 5];
                            }
                            else
                            {
                                aCached[idxBodyVertex] = aLineColor;
                            }
                            idxBodyVertex++;

                            aVertices[idxBodyVertex].X = point4.X + wireframeOffset.X;
                            aVertices[idxBodyVertex].Y = point4.Y + wireframeOffset.Y;
                            aVertices[idxBodyVertex].Z = point4.Z + wireframeOffset.Z;
                            if (isWireframeSourcePointColoring_)
                            {
                                aCached[idxBodyVertex] = (ColorRD)m_l_aWaterfall_WireFrame_LayerHeightColors[idxIoBodyVertex + 3];
                            }
                            else
                            {
                                aCached[idxBodyVertex] = aLineColor;
                            }
                            idxBodyVertex++;
                        }  // end for
                    }  // end for

                    // The whole outline goes to the builder as one hairline array, with the same
                    // pattern and mitered joints as the per-quad branch.
                    dd11Wireframe = (DrawData11)MakeLineDrawData3D(aVertices, true, wireframeWidth, LineOptimization.Hairline, wireframeLinePattern, wireframeLinePatternScale,
                        LineAntialias.None, aCached, LineJointMitering.Mitered);
                }

                // Vertex count follows whichever array the builder filled, checked in this order.
                // Unlike the surface wireframe, the stride is left as the builder set it.
                if (dd11Wireframe.V3NCI != null)
                {
                    dd11Wireframe.VertexCount = dd11Wireframe.V3NCI.Length;
                }
                else if (dd11Wireframe.V3CI != null)
                {
                    dd11Wireframe.VertexCount = dd11Wireframe.V3CI.Length;
                }
                else if (dd11Wireframe.Hairline != null)
                {
                    dd11Wireframe.VertexCount = dd11Wireframe.Hairline.Length;
                }

                ddWireframe = dd11Wireframe;
            }
        }

        #endregion

        #region DrawData for boxes

        /// <summary>
        /// Builds a zoom box as a filled tube plus its edge lines in the chosen plane. A
        /// plane-specific helper returns face vertices, normals and indices, along with edge
        /// vertices and indices. The faces fill V3NCI in one color and are uploaded with their
        /// index buffer. The edges are shifted toward the eye, then either patterned or filled as
        /// solid V3CI, and uploaded.
        /// </summary>
        public override void Create3DBoxTube(ref DrawData dd, ref DrawData ddEdge,
            ZoomBoxStyle style, bool showZoomOutCross, Vector3 frontTopLeft, Vector3 backBottomRight,
            int color, LinePattern linePattern, int patternScale, LineAntialias lineAA,
            int colorEdge, Plane3D plane)
        {
            DrawData11 dd11 = null;
            if (dd is DrawData11)
            {
                dd11 = (dd as DrawData11);
                // Reused draw data is marked dirty because its vertices are rewritten below.
                dd11.MarkVertexDataDirty();
            }
            else
            {
                dd11 = new DrawData11(this);
                dd11.PrimitiveTopology = Direct3D.PrimitiveTopology.TriangleList;
                dd11.VertexStride = 28;
                dd11.CurrentVectorSource = DrawData11.VectorSource.V3NCI;
                dd = dd11;
            }

            DrawData11 ddEdge11 = null;

            if (ddEdge is DrawData11)
            {
                ddEdge11 = (ddEdge as DrawData11);
                ddEdge11.MarkVertexDataDirty();

                // The old edge index buffer is released, because a new index array is assigned and
                // uploaded below.
                DisposeItem(ref ddEdge11.IndexBuffer);
            }
            else
            {
                ddEdge11 = new DrawData11(this);
                ddEdge11.PrimitiveTopology = Direct3D.PrimitiveTopology.LineList;
                ddEdge11.VertexStride = 16;
                ddEdge11.CurrentVectorSource = DrawData11.VectorSource.V3CI;
                ddEdge = ddEdge11;
            }

            Vector3[] aVertexArray = null;
            Vector3[] aNormalArray = null;
            uint[] aIndexArray = null;
            Vector3[] eVertexArray = null;
            uint[] eIndexArray = null;

            // plane must be XY, XZ or YZ; any other value leaves the arrays null, and the Length
            // read below throws.
            if (plane == Plane3D.XY)
            {
                CreateBoxTube3DVerticesPlaneXY(style, showZoomOutCross, frontTopLeft, backBottomRight,
                    out aVertexArray, out aNormalArray, out aIndexArray, out eVertexArray, out eIndexArray);
            }
            else if (plane == Plane3D.XZ)
            {
                CreateBoxTube3DVerticesPlaneXZ(style, showZoomOutCross, frontTopLeft, backBottomRight,
                    out aVertexArray, out aNormalArray, out aIndexArray, out eVertexArray, out eIndexArray);
            }
            else if (plane == Plane3D.YZ)
            {
                CreateBoxTube3DVerticesPlaneYZ(style, showZoomOutCross, frontTopLeft, backBottomRight,
                    out aVertexArray, out aNormalArray, out aIndexArray, out eVertexArray, out eIndexArray);
            }

            int vertexCount = aVertexArray.Length;

            // The face array is reallocated only when its size changes; every element is rewritten
            // in the loop either way.
            if ((dd11.V3NCI == null) || (dd11.V3NCI.Length != vertexCount))
            {
                dd11.V3NCI = new Vector3Normal3ColorInt[vertexCount];
            }

            for (int idxTubeVertex = 0; idxTubeVertex < vertexCount; idxTubeVertex++)
            {
                dd11.V3NCI[idxTubeVertex].Position = aVertexArray[idxTubeVertex];
                dd11.V3NCI[idxTubeVertex].Normal = aNormalArray[idxTubeVertex];
                dd11.V3NCI[idxTubeVertex].Color = color;
            }

            dd11.Index = aIndexArray;
            dd11.VertexCount = vertexCount;

            // Both buffers are updated right away, unlike the surface methods above, which only
            // mark their data dirty.
            UpdateVertexBuffer(ref dd11, false);
            UpdateIndexBuffer(ref dd11);

            // Edge
            vertexCount = eVertexArray.Length;

            // Now adjust Z so that we're not drawing ontop of the zoom box
            eVertexArray = ShiftTowardsCameraRemoveZFight(this.m_eyePosition, eVertexArray, 0.5f);

            // vertexCount was taken from the edge array before the shift.
            ddEdge11.Index = eIndexArray;
            ddEdge11.VertexCount = vertexCount;

            if (linePattern != LinePattern.Solid)
            {
                // Patterned edges are produced from the shifted vertices and the index array, both
                // passed by ref. Solid edges copy the shifted vertices into V3CI with the edge
                // color.
                MakePatternedHairLine3DFromIndex(ref ddEdge11, ref eVertexArray, ref eIndexArray, colorEdge, linePattern, patternScale, true);
            }
            else
            {
                if ((ddEdge11.V3CI == null) || (ddEdge11.V3CI.Length != vertexCount))
                {
                    ddEdge11.V3CI = new Vector3ColorInt[vertexCount];
                }

                for (int idxVertex = 0; idxVertex < vertexCount; idxVertex++)
                {
                    ddEdge11.V3CI[idxVertex].Position = eVertexArray[idxVertex];
                    ddEdge11.V3CI[idxVertex].Color = colorEdge;
                }
            }

            // The edge vertex and index buffers are updated after either edge path.
            UpdateVertexBuffer(ref ddEdge11, false);
            UpdateIndexBuffer(ref ddEdge11);
        }

        #endregion
    }
}

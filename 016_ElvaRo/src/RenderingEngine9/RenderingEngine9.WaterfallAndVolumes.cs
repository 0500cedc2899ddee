/*
 * Builds and updates Direct3D 9 geometry for several chart series: contour lines over surfaces,
 * waterfall walls of triangles with an optional wireframe, surfaces that scroll by one column, and
 * white copies of map stencil cells. It also creates the auxiliary and save render targets and
 * their depth stencils at back-buffer size, and keeps the device's vertex and index buffer lists
 * under locks. Caller arrays of points are copied into DrawData3DDirectX vertex arrays.
 * MakeLineDrawData3D, CombineDrawData, the normal calculators and the buffer store helpers then
 * turn those arrays into line geometry, lit triangles or GPU buffers.
 * UpdateValueFieldsInVertexBuffer skips draw data and writes floats straight into a locked vertex
 * buffer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;


using SharpDX;

using SharpDX.Direct3D;
using SharpDX.Direct3D9;

using ElvaRo;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;


namespace ElvaRo.RenderingEngine9
{
    /// <summary>
    /// Class for initing rendering engine.
    /// </summary>
    internal partial class RenderingEngine9 : RenderingEngineBase
    {

        /// <summary>
        /// Turns a list of polylines into one contour-line draw data. contourLineWidth only chooses
        /// the layout: at 1.0 or less, a plain line list with two vertices per segment; above 1.0,
        /// width-aware lines built per route. For the thin case, lineCount must be at least the
        /// total number of segments, the sum of n - 1 over routes with two or more points. For
        /// example, routes of 3 and 4 points need lineCount 5, which gives 10 vertices.
        /// </summary>
        public override void MakeSurfaceSeriesContourLineDrawData3D(ref DrawData ddContourLines, int lineCount,
               List<SharpDX.Vector3[]> listRouteVectors, int stepLineColor, double contourLineWidth, Vector3 wireframeOffset, double dLineWidthInWorldCoords = 0.0)
        {
            // The caller's object is reused when it is already a DrawData3DDirectX, so only its
            // vertex array is replaced. Otherwise a new one is created and handed back through the
            // ref parameter at once.
            DrawData3DDirectX dd = null;
            if (ddContourLines is DrawData3DDirectX)
                dd = ddContourLines as DrawData3DDirectX;
            else
            {
                dd = new DrawData3DDirectX(this);
                ddContourLines = dd;
            }

            if (contourLineWidth <= 1.0)
            {
                // Each segment takes its own pair of vertices, so shared route points are written
                // twice. This is what a line list needs, because it draws vertices 0-1, 2-3 and so
                // on as separate segments.
                dd.PrimitiveVertices = new PositionColored[lineCount * 2];
                dd.Type = DrawDataType3D.LineListPrimitives;

                Vector3 v0, v1;
                // index runs on across all routes, so the segments of every route are packed one
                // after another into the single array.
                int index = 0;
                foreach (Vector3[] routePoints in listRouteVectors)
                {
                    int n = routePoints.Length;
                    // A route with zero or one point has no segment and adds no vertices.
                    if (1 < n)
                    {
                        for ( int i = 1; i < n; i++)
                        {
                            v0 = routePoints[i - 1];
                            v1 = routePoints[i];

                            // Every vertex is shifted by the same wireframeOffset, so the contour
                            // can be lifted clear of the surface it lies on without changing its
                            // shape.
                            dd.PrimitiveVertices[index].X = v0.X + wireframeOffset.X;
                            dd.PrimitiveVertices[index].Y = v0.Y + wireframeOffset.Y;
                            dd.PrimitiveVertices[index].Z = v0.Z + wireframeOffset.Z;
                            dd.PrimitiveVertices[index].Color = stepLineColor;
                            index++;

                            dd.PrimitiveVertices[index].X = v1.X + wireframeOffset.X;
                            dd.PrimitiveVertices[index].Y = v1.Y + wireframeOffset.Y;
                            dd.PrimitiveVertices[index].Z = v1.Z + wireframeOffset.Z;
                            dd.PrimitiveVertices[index].Color = stepLineColor;
                            index++;
                        }
                    }
                }
            }
            else  // 2D lines with 3D offsets to be used to enhance 3D visibility.
            {
                // In this branch the drawn width is dLineWidthInWorldCoords, not contourLineWidth.
                // With the default of 0.0, MakeLineDrawData3D receives a width of 0.
                List<DrawData3DDirectX> routeLines;
                routeLines = new List<DrawData3DDirectX>(listRouteVectors.Count);
                foreach (Vector3[] routePoints in listRouteVectors)
                {
                    // Each route is built on its own, with rounded joints and a single colour,
                    // before all of them are merged.
                    DrawData3DDirectX lineDrawData = (DrawData3DDirectX)MakeLineDrawData3D(routePoints, false, (float)dLineWidthInWorldCoords,
                            LineOptimization.Normal, LinePattern.Solid, 1, LineAntialias.Normal, (ColorRD)stepLineColor, 
                            LineJointMitering.Rounded);

                    routeLines.Add(lineDrawData);
                }
                // Whatever ddContourLines holds is disposed here, including an object created at
                // the top of this call. The combined result of all routes then takes its place.
                DrawData.DisposeAndNull(ref ddContourLines);
                ddContourLines = (DrawData3DDirectX)CombineDrawData(routeLines);
            }
        }


        /// <summary>
        /// Builds a waterfall: for each row, a vertical ribbon between the surface points in
        /// aGridCoordsW and the base points in aBaseGridCoordsW, with two triangles for each span
        /// between neighbouring columns. aPoints, aGridCoordsW and aBaseGridCoordsW must each have
        /// iVertexCols + 1 columns, because column iCol + 1 is read. The triangles go into a fresh
        /// draw data returned through both dd and ddSurfaceCache. When isRegularWireframeStyle is
        /// set, a wireframe is built from those same triangle vertices.
        /// </summary>
        public override void MakeWaterfallSeriesDrawData3D(ref DrawData dd, ref DrawData ddSurfaceCache, ref DrawData ddWireframe,
                RenderingEngineBase.SurfaceFillStyle m_fillStyle,
                WaterfallWireframeType wireframeType, bool isRegularWireframeStyle, bool isWireframeSourcePointColoring,
                int wireframeColor, float wireframeWidth, LinePattern wireframeLinePattern, int wireframeLinePatternScale,
                Vector3 wireframeOffset, LineOptimization wireframeLineOptimization,
                int iVertexCols, int iVertexRows,
                ref Vector3[][] aGridCoordsW, ref Vector3[][] aBaseGridCoordsW, 
                ref PointDouble3DColored[,] aPoints,
                double baseLevel, ColorRD baseColor, bool m_bPrimarySurfaceSideLit, bool m_bSuppressLighting,
                ref Object m_vbStaticSurface, ref Object m_ibStaticSurface, ref DrawDataType3D m_staticSurfaceDrawDataType)
        {

            // Six vertices per quad, and the loop below fills iVertexCols quads per row. With 10
            // columns the row stride is 60.
            int nVerts = iVertexCols * 6;
            // Total vertex slots: iVertexRows * nVerts. With 4 rows and 10 columns that is 4 * 60
            // = 240.
            int nPrimitives = iVertexRows * nVerts;


            // A new draw data is made on every call, and the previous dd is not reused.
            DrawData3DDirectX newDD = new DrawData3DDirectX(this);
            newDD.Type = DrawDataType3D.TriangleListPrimitives;
            newDD.PrimitiveVerticesWithNormals = new PositionNormalColored[nPrimitives];
            dd = newDD;

            // After this, dd and ddSurfaceCache refer to the same object.
            ddSurfaceCache = dd;
        
            int ddIndex = 0;

            PointDouble3DColored p0, p1, tv0 = default(PointDouble3DColored), tv1 = default(PointDouble3DColored);
            Vector3 v0 = new Vector3(), v1 = new Vector3();
            Vector3 v2 = new Vector3(), v3 = new Vector3();

            // defColor colours the base vertices when the fill style does not take colours from
            // the surface points.
            int defColor = baseColor.ToArgb();
            byte baseAlpha = baseColor.A;

            int c0 = 0;
            int c1 = 0;

            // When true, each base vertex takes the colour of the surface point above it, so the
            // ribbon's colour does not change vertically. When false, the base vertices take
            // baseColor and the top vertices keep the point colours.
            bool surfaceAreaFillColoring = (m_fillStyle == RenderingEngineBase.SurfaceFillStyle.FromSurfacePoints);

            // Wireframe variables.
            bool wfNewSurfacePointColored = (wireframeType == WaterfallWireframeType.WireframeSourcePointColored);
            // Holds, for each triangle vertex, the colour of the surface point in its column, even
            // for base vertices. The line-list wireframe reads it when pointColoring is set, so
            // isWireframeSourcePointColoring needs wireframeType to be
            // WireframeSourcePointColored, or this stays null.
            int[] wfColorIndices = null;
            if (wfNewSurfacePointColored)  // Wireframe colors are taken from the same point that the original DD vertex.
                wfColorIndices = new int[nPrimitives];
            int c2 = 0;
            int c3 = 0;
            Vector3 v4, v5;

            for (int iRow = 0; iRow < iVertexRows; iRow++)
            {
                for (int iCol = 0; iCol < iVertexCols; iCol++)
                {
                    // v2, v3, c2 and c3 keep their values between iterations and across rows.
                    // Resetting the left edge at iCol == 0 stops a row from starting at the
                    // previous row's right edge.
                    if (iCol == 0)
                    {
                        // Calculate first vertex of primitive 1 (0).
                        p0 = aPoints[iCol, iRow];
                        tv0.X = p0.X;
                        tv0.Z = p0.Z;
                        tv0.Y = baseLevel;
                        // v1 is the base point and v0 the surface point of the left edge. The
                        // right edge follows the same pattern with v3 as base and v2 as surface.
                        v1 = aBaseGridCoordsW[iCol][iRow];
                        v0 = aGridCoordsW[iCol][iRow];

                        c0 = p0.Color;
                        if (surfaceAreaFillColoring)
                            c1 = c0;
                        else
                            c1 = defColor;
                    }
                    else
                    {
                        // First vertices of primitive 1 have already been calculated. They are the same as on previous primitive.
                        v0 = v2;
                        // The right edge of the previous span becomes the left edge of this one,
                        // so each interior column is read from the arrays only once.
                        v1 = v3;
                        c0 = c2;

                        if (surfaceAreaFillColoring)
                            c1 = c3;
                        else
                            c1 = defColor;
                    }
                    
                    // Calculate second vertex of primitive 1 (1).
                    p1 = aPoints[iCol + 1, iRow];
                    tv1.X = p1.X;
                    tv1.Z = p1.Z;
                    tv1.Y = baseLevel;
                    // Reading iCol + 1 is why every grid array needs one more column than
                    // iVertexCols.
                    v3 = aBaseGridCoordsW[iCol + 1][iRow];
                    v2 = aGridCoordsW[iCol + 1][iRow];

                    c2 = p1.Color;
                    if (surfaceAreaFillColoring)
                        c3 = c2;
                     else
                        c3 = defColor;

                    // Create primitive 1 (0,1,2).
                    newDD.PrimitiveVerticesWithNormals[ddIndex].Color = c1;
                    if (wfNewSurfacePointColored)
                        wfColorIndices[ddIndex] = c0;
                    // The fill colour comes from c1 or c3, which may be the base colour, but the
                    // wireframe colour always comes from the surface point colour c0 or c2.
                    newDD.PrimitiveVerticesWithNormals[ddIndex++].Position = v1;  // Vertex 0.
                    newDD.PrimitiveVerticesWithNormals[ddIndex].Color = c1;
                    if (wfNewSurfacePointColored)
                        wfColorIndices[ddIndex] = c0;
                    newDD.PrimitiveVerticesWithNormals[ddIndex++].Position = v0;  // Vertex 1.
                    newDD.PrimitiveVerticesWithNormals[ddIndex].Color = c3;
                    if (wfNewSurfacePointColored)
                        wfColorIndices[ddIndex] = c2;
                    newDD.PrimitiveVerticesWithNormals[ddIndex++].Position = v3;  // Vertex 2.
                
                    // Create primitive 2 (3,4,5).
                    newDD.PrimitiveVerticesWithNormals[ddIndex].Color = c3;
                    if (wfNewSurfacePointColored)
                        wfColorIndices[ddIndex] = c2;
                    newDD.PrimitiveVerticesWithNormals[ddIndex++].Position = v3;  // Vertex 3.
                    newDD.PrimitiveVerticesWithNormals[ddIndex].Color = c1;
                    if (wfNewSurfacePointColored)
                        wfColorIndices[ddIndex] = c0;
                    newDD.PrimitiveVerticesWithNormals[ddIndex++].Position = v0;  // Vertex 4.
                    newDD.PrimitiveVerticesWithNormals[ddIndex].Color = c3;
                    if (wfNewSurfacePointColored)
                        wfColorIndices[ddIndex] = c2;
                    newDD.PrimitiveVerticesWithNormals[ddIndex++].Position = v2;  // Vertex 5.
                } // iCol
            } // iRow

            // Normals are worked out only after every triangle is in place, because
            // CalculateNormalsForNonIndexedTriangleList handles the whole array. With lighting
            // suppressed, the normals keep their zero initial values.
            if ( !m_bSuppressLighting)
            {
                // Create perpendicular to triangles.
                bool primarySideLit = m_bPrimarySurfaceSideLit;
                CalculateNormalsForNonIndexedTriangleList(newDD.PrimitiveVerticesWithNormals, primarySideLit);
            }

            // Without the regular wireframe style, ddWireframe is left as it is.
            if ( isRegularWireframeStyle )
            { 
                DrawData3DDirectX ddWid;
                ddWid = ddWireframe as DrawData3DDirectX;
                // An existing wireframe object is kept only when it is a DrawData3DDirectX;
                // otherwise a new one is made.
                if ( ddWid == null)
                    ddWid = new DrawData3DDirectX(this);

                bool pointColoring = isWireframeSourcePointColoring;
                int colorWire = wireframeColor;
                // Create wireframe.
                if (wireframeLineOptimization != LineOptimization.None)
                {
                    // The polyline branch makes one closed line per span and then combines them,
                    // instead of one big line list.
                    int nCols = (iVertexCols) * 3 + 1;
                    ddIndex = 0;

                    List<DrawData> listRouteOutlines = new List<DrawData>();
                    Vector3[] pointList = null;

                    ColorRD colorWireRD = (ElvaRo.RenderingDefinitions.ColorRD)wireframeColor;

                    // For the first span of a row the polyline is base(i), top(i), base(i),
                    // base(i+1), top(i), top(i+1), top(i+1), base(i+1): left upright, bottom edge,
                    // diagonal, top edge and right upright. Later spans drop the first two points,
                    // because their left upright was drawn as the previous span's right upright.
                    // The repeated v5 gives a zero-length step between the top edge and the right
                    // upright.
                    for (int nextRow = 0; nextRow < iVertexRows; nextRow++)
                    {
                        // k moves in steps of 6, one quad at a time, within the row stride nVerts.
                        for (int k = nextRow * nVerts; k < nextRow * nVerts + nVerts; k += 6)
                        {
                            v0 = newDD.PrimitiveVerticesWithNormals[k].Position;
                            v1 = newDD.PrimitiveVerticesWithNormals[k + 1].Position;
                            v2 = newDD.PrimitiveVerticesWithNormals[k + 2].Position;
                            v3 = newDD.PrimitiveVerticesWithNormals[k + 3].Position;
                            v4 = newDD.PrimitiveVerticesWithNormals[k + 4].Position;
                            v5 = newDD.PrimitiveVerticesWithNormals[k + 5].Position;

                            ddIndex = 0;
                            // k equals the row's first vertex slot only for the first span of each
                            // row, so only that span gets the 8-point list.
                            if (k == nextRow * nVerts)
                            {
                                pointList = new Vector3[8];
                                pointList[ddIndex++] = v0;
                                pointList[ddIndex++] = v1;

                            }
                            else
                            {
                                pointList = new Vector3[6];
                            }

                            pointList[ddIndex++] = v0;
                            pointList[ddIndex++] = v2;
                            pointList[ddIndex++] = v4;
                            pointList[ddIndex++] = v5;
                            pointList[ddIndex++] = v5;
                            pointList[ddIndex++] = v3;

                            for (int i = 0; i < pointList.Length; i++)
                            {
                                // The X, Y and Z offsets are added to their own components, as in
                                // the line-list branch below.
                                pointList[i] = pointList[i] + wireframeOffset;
                            }

                            // Each span's outline is built with the chosen line optimization,
                            // pattern and mitered joints, in one colour. Point colouring is not
                            // used in this branch.
                            DrawData lineDD = MakeLineDrawData3D(pointList, true, wireframeWidth, wireframeLineOptimization,
                                wireframeLinePattern, wireframeLinePatternScale, LineAntialias.None, colorWireRD, LineJointMitering.Mitered);
                            listRouteOutlines.Add(lineDD);
                        }
                    }
                    // All span outlines of all rows are merged into one draw data, which becomes
                    // the new wireframe.
                    ddWid = (DrawData3DDirectX)CombineDrawData(listRouteOutlines, false, true);
                }
                else
                {
                    // Regular wireframe.
                    ddWid.Type = DrawDataType3D.LineListPrimitives;
                    // Array sizing: nVerts * 3 + 1 entries per row, doubled. With 10 columns and 4
                    // rows that is (60 * 3 + 1) * 4 * 2 = 1448 entries.
                    int QOfVertices = nVerts * 3 + 1;
                    int nPrimitivesWf = iVertexRows * QOfVertices;
                    Vector3[] arrWireframeGridVertices = new Vector3[nPrimitivesWf * 2];  // Doubled to get same amount of points.
                    ColorRD[] arrColored = new ColorRD[nPrimitivesWf * 2];   // Doubled to get same amount of points.

                    ddIndex = 0;
                    ColorRD wfLineColorRD = (ColorRD)colorWire;

                    for (int nextRow = 0; nextRow < iVertexRows; nextRow++)
                    {
                        // Each span writes six entries in the same point order as the polyline
                        // branch, and the first span of a row writes two more. With 10 columns, a
                        // row writes 62 entries. ddIndex is not reset between rows, so rows follow
                        // one another in the array.
                        for (int k = nextRow * nVerts; k < nextRow * nVerts + nVerts; k += 6)
                        {
                            v0 = newDD.PrimitiveVerticesWithNormals[k].Position;
                            v1 = newDD.PrimitiveVerticesWithNormals[k + 1].Position;
                            v2 = newDD.PrimitiveVerticesWithNormals[k + 2].Position;
                            v3 = newDD.PrimitiveVerticesWithNormals[k + 3].Position;
                            v4 = newDD.PrimitiveVerticesWithNormals[k + 4].Position;
                            v5 = newDD.PrimitiveVerticesWithNormals[k + 5].Position;

                            // Create first line starting vertex (only on first column of the primitive row).
                            if (k == nextRow * nVerts)
                            {
                                arrWireframeGridVertices[ddIndex].X = v0.X + wireframeOffset.X;
                                arrWireframeGridVertices[ddIndex].Y = v0.Y + wireframeOffset.Y;
                                arrWireframeGridVertices[ddIndex].Z = v0.Z + wireframeOffset.Z;
                                // With point colouring, each wireframe point takes the
                                // surface-point colour recorded for the same triangle vertex in
                                // wfColorIndices.
                                if (pointColoring)
                                    arrColored[ddIndex] = (ColorRD)wfColorIndices[k];
                                else
                                    arrColored[ddIndex] = (ColorRD)colorWire;
                                ddIndex++;
                                arrWireframeGridVertices[ddIndex].X = v1.X + wireframeOffset.X;
                                arrWireframeGridVertices[ddIndex].Y = v1.Y + wireframeOffset.Y;
                                arrWireframeGridVertices[ddIndex].Z = v1.Z + wireframeOffset.Z;
                                if (pointColoring)
                                    arrColored[ddIndex] = (ColorRD)wfColorIndices[k + 1];
                                else
                                    arrColored[ddIndex] = (ColorRD)colorWire;
                                ddIndex++;
                            }
                            // Create primitives 1 and 2.
                            arrWireframeGridVertices[ddIndex].X = v0.X + wireframeOffset.X;
                            arrWireframeGridVertices[ddIndex].Y = v0.Y + wireframeOffset.Y;
                            arrWireframeGridVertices[ddIndex].Z = v0.Z + wireframeOffset.Z;
                            if (pointColoring)
                                arrColored[ddIndex] = (ColorRD)wfColorIndices[k];
                            else
                                arrColored[ddIndex] = (ColorRD)colorWire;
                            ddIndex++;
                            arrWireframeGridVertices[ddIndex].X = v2.X + wireframeOffset.X;
                            arrWireframeGridVertices[ddIndex].Y = v2.Y + wireframeOffset.Y;
                            arrWireframeGridVertices[ddIndex].Z = v2.Z + wireframeOffset.Z;
                            if (pointColoring)
                                arrColored[ddIndex] = (ColorRD)wfColorIndices[k + 2];
                            else
                                arrColored[ddIndex] = (ColorRD)colorWire;
                            ddIndex++;

                            arrWireframeGridVertices[ddIndex].X = v4.X + wireframeOffset.X;
                            arrWireframeGridVertices[ddIndex].Y = v4.Y + wireframeOffset.Y;
                            arrWireframeGridVertices[ddIndex].Z = v4.Z + wireframeOffset.Z;
                            if (pointColoring)
                                arrColored[ddIndex] = (ColorRD)wfColorIndices[k + 4];
                            else
                                arrColored[ddIndex] = (ColorRD)colorWire;
                            ddIndex++;
                            arrWireframeGridVertices[ddIndex].X = v5.X + wireframeOffset.X;
                            arrWireframeGridVertices[ddIndex].Y = v5.Y + wireframeOffset.Y;
                            arrWireframeGridVertices[ddIndex].Z = v5.Z + wireframeOffset.Z;
                            if (pointColoring)
                                arrColored[ddIndex] = (ColorRD)wfColorIndices[k + 5];
                            else
                                arrColored[ddIndex] = (ColorRD)colorWire;
                            ddIndex++;
                            arrWireframeGridVertices[ddIndex].X = v5.X + wireframeOffset.X;
                            arrWireframeGridVertices[ddIndex].Y = v5.Y + wireframeOffset.Y;
                            arrWireframeGridVertices[ddIndex].Z = v5.Z + wireframeOffset.Z;
                            if (pointColoring)
                                arrColored[ddIndex] = (ColorRD)wfColorIndices[k + 5];
                            else
                                arrColored[ddIndex] = (ColorRD)colorWire;
                            ddIndex++;
                            arrWireframeGridVertices[ddIndex].X = v3.X + wireframeOffset.X;
                            arrWireframeGridVertices[ddIndex].Y = v3.Y + wireframeOffset.Y;
                            arrWireframeGridVertices[ddIndex].Z = v3.Z + wireframeOffset.Z;
                            if (pointColoring)
                                arrColored[ddIndex] = (ColorRD)wfColorIndices[k + 3];
                            else
                                arrColored[ddIndex] = (ColorRD)colorWire;
                            ddIndex++;
                        }
                    }
                    // The whole grid goes to MakeLineDrawData3D in one call as hairlines with
                    // per-point colours.
                    ddWid = (DrawData3DDirectX)MakeLineDrawData3D(arrWireframeGridVertices, true, wireframeWidth, LineOptimization.Hairline,
                        wireframeLinePattern, wireframeLinePatternScale, LineAntialias.None, arrColored, LineJointMitering.Mitered);
                }

                // The old wireframe is disposed only when a different object replaces it. An
                // object reused at 227 is overwritten in both branches by a newly returned result,
                // so a reused ddWireframe is disposed here whenever that result is a different
                // object.
                if (ddWireframe != null && ddWireframe != ddWid)
                    DrawData.Dispose(ddWireframe);
                ddWireframe = ddWid;
            }
        }


        public override int MaxTextureSize()
        {
            return 0;
        }

        /// <summary>
        /// Creates a render target and a D24S8 depth stencil at back-buffer size, disposing any
        /// previous pair first, and binds the new depth stencil to the device. Both surfaces use
        /// the same multisample type and quality as the presentation parameters, which Direct3D 9
        /// needs when a render target and a depth stencil are used together. If either back-buffer
        /// dimension is zero or negative, nothing happens and the old surfaces stay.
        /// </summary>
        void CreateAuxliaryRenderTargetSurface()
        {
            if (m_iBackBufferW > 0 && m_iBackBufferH > 0)
            {
                if (m_surfaceAuxRenderTarget != null)
                {
                    m_surfaceAuxRenderTarget.Dispose();
                    m_surfaceAuxRenderTarget = null;
                }

                MultisampleType msType = AntiAliasFactorToMultiSampleType(m_uiAntiAliasFactor);
                int msqValue = m_pp.MultiSampleQuality;

                m_surfaceAuxRenderTarget = Surface.CreateRenderTarget(
                m_dxDevice,
                m_iBackBufferW,
                m_iBackBufferH,
                Format.A8R8G8B8,
                msType,
                msqValue,
                false);

                if (m_surfaceAuxDepthStencil != null)
                {
                    m_surfaceAuxDepthStencil.Dispose();
                    m_surfaceAuxDepthStencil = null;
                }

                m_surfaceAuxDepthStencil = Surface.CreateDepthStencil(
                   m_dxDevice,
                   m_iBackBufferW,
                   m_iBackBufferH,
                   Format.D24S8,
                   msType,
                   msqValue,
                   false);
               
                // Only the depth stencil is bound here; the auxiliary render target is not set as
                // the device's render target.
                m_dxDevice.DepthStencilSurface = m_surfaceAuxDepthStencil;
            }
        }

        /// <summary>
        /// Casts the factor straight to the Direct3D 9 enum, whose values from 2 upward match
        /// sample counts, so 4 gives FourSamples. Factors of 0 and 1 both map to None, because enum
        /// value 1 means NonMaskable rather than one sample.
        /// </summary>
        SharpDX.Direct3D9.MultisampleType AntiAliasFactorToMultiSampleType(uint antiAliasFactor)
        {
            SharpDX.Direct3D9.MultisampleType msType;
            msType = (SharpDX.Direct3D9.MultisampleType)antiAliasFactor;
            if (antiAliasFactor <= 1)
                msType = SharpDX.Direct3D9.MultisampleType.None;
            return msType;
        }

        /// <summary>
        /// Creates the save render target and depth stencil in the same way as the auxiliary pair,
        /// with the same back-buffer size and multisample settings, and does nothing when either
        /// back-buffer dimension is zero or negative. It also disposes the depth stencil currently
        /// bound to the device before binding the new save depth stencil in its place.
        /// </summary>
        void CreateSaveRenderTargetSurface()
        {
            if (m_iBackBufferW > 0 && m_iBackBufferH > 0)
            {
                if (m_surfaceSaveRenderTarget != null)
                {
                    m_surfaceSaveRenderTarget.Dispose();
                    m_surfaceSaveRenderTarget = null;
                }
                MultisampleType msType = AntiAliasFactorToMultiSampleType(m_uiAntiAliasFactor);
                int msqValue = m_pp.MultiSampleQuality;

                m_surfaceSaveRenderTarget = Surface.CreateRenderTarget(
                m_dxDevice,
                m_iBackBufferW,
                m_iBackBufferH,
                Format.A8R8G8B8,
                msType,
                msqValue,
                false);

                if (m_surfaceSaveDepthStencil != null)
                {
                    m_surfaceSaveDepthStencil.Dispose();
                    m_surfaceSaveDepthStencil = null;
                }
                m_surfaceSaveDepthStencil = Surface.CreateDepthStencil(
                m_dxDevice,
                m_iBackBufferW,
                m_iBackBufferH,
                Format.D24S8,
                msType,
                msqValue,
                false);

                Surface currentDepthStencil = m_dxDevice.DepthStencilSurface;
                // The IsDisposed check keeps a surface that is already disposed from being
                // disposed again.
                if (currentDepthStencil != null && !currentDepthStencil.IsDisposed)
                {
                    currentDepthStencil.Dispose();
                }
                m_dxDevice.DepthStencilSurface = m_surfaceSaveDepthStencil;
            }
        }

        // ------------------------------------------------------------------ //
        // VERTEX AND INDEX BUFFERS.
        // ------------------------------------------------------------------ //




        #region Dispose (VERTEX)

        /// <summary>
        /// Disposes object and removes it from lists of vertex buffers.
        /// </summary>
        /// <param name="vertexBuffer">Vertex buffer.</param>
        internal void DisposeVertexBuffer(VertexBufferExt vertexBuffer)
        {
            // A null buffer is ignored. The buffer is taken out of the device list before
            // DisposeSkipList is called, all under the list lock. A buffer that is not in the list
            // is still disposed.
            if (vertexBuffer != null)
            {
                lock (m_lockListDeviceVertexBuffers)
                {
                    int i = m_listDeviceVertexBuffers.IndexOf(vertexBuffer);
                    // IndexOf returns -1 when the buffer is not listed, so only a listed buffer is
                    // removed.
                    if (0 <= i)
                        m_listDeviceVertexBuffers.RemoveAt(i);

                    if (!vertexBuffer.IsDisposed) 
                        vertexBuffer.DisposeSkipList();
                }
            }
        }

        #endregion


        #region Dispose (INDEX)

        /// <summary>
        /// Disposes object and removes it from lists of index buffers.
        /// </summary>
        /// <param name="indexBuffer">Index buffer.</param>
        internal void DisposeIndexBuffer(IndexBufferExt indexBuffer)
        {
            // Does the same as DisposeVertexBuffer for index buffers, except that DisposeSkipList
            // runs after the lock is released.
            if (indexBuffer != null)
            {
                lock (m_lockListDeviceIndexBuffers)
                {
                    int i = m_listDeviceIndexBuffers.IndexOf(indexBuffer);
                    if (0 <= i)
                        m_listDeviceIndexBuffers.RemoveAt(i);
                }

                if (!indexBuffer.IsDisposed)
                    indexBuffer.DisposeSkipList();
            }
        }

        #endregion


        #region Add to list (INDEX)

        /// <summary>
        /// Uses the same lock as DisposeIndexBuffer, so adding and removing list entries never
        /// happen at the same time.
        /// </summary>
        private void AddIndexBufferToList(IndexBufferExt indexBuffer)
        {
            lock (m_lockListDeviceIndexBuffers)
            {
                m_listDeviceIndexBuffers.Add(indexBuffer);
            }
        }

        #endregion


        #region UpdateValueFieldsInVertexBuffer

        /// <summary>
        /// Writes one float per vertex, at byte 24 within each vertex, for sizeX * sizeY vertices
        /// taken in row order, so vertex (x, y) is number y * sizeX + x. It returns without writing
        /// when data is not a VertexBufferExt or the buffer holds fewer vertices than sizeX *
        /// sizeY. For example, with sizeX 4 the vertex (2, 1) is number 6, and its float goes to
        /// byte 24 + 6 * stride.
        /// </summary>
        public override void UpdateValueFieldsInVertexBuffer(Object data,
            int sizeX, int sizeY, bool columnFirst, ref double[][] aFastValuesData, ref float[,] aData)
        {
            VertexBufferExt updateBuffer = data as VertexBufferExt;
            if (updateBuffer == null || ((BufferExtInfo)updateBuffer.Tag).Count < sizeX * sizeY)
            {
                return;
            }

            int sizeDirectX = ((BufferExtInfo)updateBuffer.Tag).SizeInBytes;

            // The whole buffer is locked with no lock flags, and Unlock is called inside the using
            // block before the stream is disposed.
            using (DataStream verticesStream = updateBuffer.Lock(0, sizeDirectX,LockFlags.None))
            {
                int stride = TransformedColoredTextured.StrideSize;

                float value;

                uint offsetVertex;

                int offsetFirstVertex = 24;
                for (int y = 0; y < sizeY; ++y)
                {
                    for (int x = 0; x < sizeX; ++x)
                    {
                        // aFastValuesData comes first when it is not null, and columnFirst picks
                        // [x][y] or [y][x] indexing. Otherwise aData[x, y] is used, so that array
                        // must then hold at least sizeX by sizeY values.
                        if (aFastValuesData != null)
                        {
                            if (columnFirst)
                                value = (float)aFastValuesData[x][y];
                            else
                                value = (float)aFastValuesData[y][x];
                        }
                        else
                        {
                            value = aData[x, y];
                        }

                        offsetVertex = (uint)offsetFirstVertex;

                        // Seeking to each vertex's offset before writing means only the 4 bytes of
                        // the value change, and the rest of the vertex stays as it was.
                        verticesStream.Seek(offsetVertex, SeekOrigin.Begin);
                        verticesStream.Write(value);
                        offsetFirstVertex += stride;  // Used for both types of vertex buffers: Transformed and YUV.
                    }
                }

                updateBuffer.Unlock();

 
            }
        }

        public override void UpdateVolume(VolumeData volume, byte[] bytes, int width, int height, int AmountOfSlices)
        {
        }

        public override void UpdateVolumeSmoothness(VolumeData volume, float s)
        {
        }

        public override void UpdateVolumeEmptySpaceSkippingSamplingRate(VolumeData volume, int s)
        {
        }

        public override void UpdateVolumeBrtightness(VolumeData volume, float R, float G, float B)
        {
        }

        public override void UpdateVolumeDarkness(VolumeData volume, float R, float G, float B)
        {
        }

        public override void UpdateVolumeSliceRange(VolumeData volume, float xMin, float yMin, float zMin, float xMax, float yMax, float zMax)
        {
        }

        public override void UpdateVolumeThreashold(VolumeData volume, float xMin, float yMin, float zMin, float xMax, float yMax, float zMax)
        {
        }

        public override void UpdateColorToClip(VolumeData volume, float rmin, float gmin, float bmin, float rmax, float gmax, float bmax, bool skip)
        {
        }

        public override void UpdateVolumeSamplingRateOptions(VolumeData volume, bool enabled, int manualSamplingRate, int targetFPS, int samplingRateMin, int samplingRateMax, int inerthness)
        {
        }

        public override void UpdateVolumeRayFunction(VolumeData volume, ElvaRo.WPF.BindableCharting.RayFunction rayF)
        {
        }

        public override void UpdateVolumeOpacity(VolumeData volume, float opacity)
        {
        }

        #endregion



        #region Surface Series with WIREFRAME

        /// <summary>
        /// Scrolls a surface grid left by one column. Every vertex takes the Y of its right-hand
        /// neighbour, and the last column gets new values. Indexed data has one vertex per grid
        /// node, iColCount per row in row order. Non-indexed data has six vertices per cell and
        /// iColCount - 1 cells per row. sourceData must be a DrawData3DDirectX, because the result
        /// of the as-cast is used without a null check.
        /// </summary>
        public override void UpdateSurfaceGridSeries3DDrawData(ref DrawData sourceData, ref DrawData surface, ref DrawData surfaceCache, ref Object vbStaticSurface,
                   ref Object ibStaticSurface, ref float[] aCoordsWY,
                   ref DrawDataType3D drawDataType, ref float[,] aSurfaceData, int iColCount, int iRowCount, int iNewDataCopyCount,
                   bool m_bSuppressLighting, bool bOppositeNormals, bool bUseVertexBuffers, bool bUseExistingIndexBuffers)
        {
            DrawData3DDirectX sd = sourceData as DrawData3DDirectX;
            DrawData3DDirectX s = surface as DrawData3DDirectX;
            DrawData3DDirectX sc = surfaceCache as DrawData3DDirectX;

            int sIndex = 0;

            if (sd.PrimitiveVerticesWithNormals != null)
            {
                if (sd.Indices16 != null || sd.Indices32 != null)  // Indexed primitives.
                {
                    // UPDATE.  
                    // Shift vertex Y coordinates (Primitive coords too) to left for new results. 
                    // Place last column from array to last vertex of the row.
                    for (int iRow = 0; iRow < iRowCount; iRow++)
                    {
                        // Copying with iCol going up moves each value left before its source is
                        // overwritten. With 4 columns: Y[0] = Y[1], Y[1] = Y[2], Y[2] = Y[3], and
                        // Y[3] is then free for new data. A loop going down would spread one value
                        // along the row.
                        for (int iCol = 1; iCol < iColCount; iCol++)
                        {
                            sIndex = iRow * iColCount + iCol;
                            sd.PrimitiveVerticesWithNormals[sIndex - 1].Position.Y = sd.PrimitiveVerticesWithNormals[sIndex].Position.Y;
                        }
                    }

                    // Only the first iNewDataCopyCount rows get new last-column values from
                    // aCoordsWY. Other rows keep their old last Y, which now equals the Y one
                    // column to its left.
                    for (int iRow = 0; iRow < iNewDataCopyCount; iRow++)
                    {
                        sIndex = iRow * iColCount + iColCount - 1;  // Last index of the row.
                        sd.PrimitiveVerticesWithNormals[sIndex].Position.Y = aCoordsWY[iRow];
                    }

                    // The normal averaging takes 32-bit indices, so 16-bit indices are converted
                    // first. The draw data's own index array is not changed.
                    uint[] a32 = sd.Indices32;
                    if (sd.Indices16 != null)
                        a32 = ConvertIndices16To32(sd.Indices16);

                    if (!m_bSuppressLighting)
                    {
                        // Normals are averaged over shared vertices, which matches indexed data
                        // where neighbouring triangles use the same vertex.
                        CalculateAvgNormalsForIndexedTriangleList(sd.PrimitiveVerticesWithNormals, a32, bOppositeNormals);
                    }

                    // UPDATE.  
                    if (s != null)
                        s = sd;
                    else if (sc != null)
                        sc = sd;

                    // The shifted vertices are uploaded to the static vertex buffer. The index
                    // buffer is stored again only when existing index buffers are not reused; this
                    // method changes Y values only, never indices.
                    if (bUseVertexBuffers)
                    {
                        vbStaticSurface = StoreVertexBufferDataFrom3DVertices(vbStaticSurface, sd, false);
                        if (!bUseExistingIndexBuffers)
                            ibStaticSurface = StoreIndexBufferDataFromIndices(ibStaticSurface, sd, false);
                        if (sd.Type == DrawDataType3D.TexturedTriangleListPrimitives)
                            drawDataType = DrawDataType3D.TexturedTriangleListPrimitives;
                        else
                            drawDataType = DrawDataType3D.TriangleListPrimitives;

                    }
                }

                else  // Non-indexed primitives.
                {
                    // UPDATE.  
                    // Shift vertex Y coordinates (Primitive coords too) to left for new results. 
                    // Place last column from array to last vertex of the row.
                    for (int iRow = 0; iRow < iRowCount - 1; iRow++)
                    {
                        for (int iCol = 1; iCol < iColCount - 1; iCol++)
                        {
                            // Cell iCol of row iRow starts at vertex (iRow * (iColCount - 1) +
                            // iCol) * 6. With iColCount 5, row 1, cell 2 starts at 36, and its six
                            // vertices are copied to 30..35. Cells 1 to iColCount - 2 are copied
                            // in rising order, each into its left neighbour.
                            sIndex = (iRow * (iColCount - 1) + iCol) * 6;  // 6 vertex first index of the row (both triangles).
                            for (int z = 0; z < 6; z++)
                            {
                                sd.PrimitiveVerticesWithNormals[sIndex - 6 + z].Position.Y = sd.PrimitiveVerticesWithNormals[sIndex + z].Position.Y;  // Shift the Y coordinates.
                            }
                        }
                    }

                    for (int iRow = 0; iRow < iRowCount - 1; iRow++)
                    {
                        // Only the last cell of each row is rewritten. Its left-edge vertices 0
                        // and 2 take aSurfaceData at column iColCount - 2 for rows iRow and iRow +
                        // 1. Its right-edge vertices 1 and 5 take aCoordsWY for the same rows.
                        // Vertices 3 and 4 repeat 2 and 1, which keeps the triangles (L0, R0, L1)
                        // and (L1, R0, R1). aCoordsWY must therefore hold at least iRowCount
                        // values.
                        int iCol = iColCount - 2;
                        sIndex = (iRow * (iColCount - 1) + iCol) * 6;  // 6 vertex first index of the row (2 triangles).

                        sd.PrimitiveVerticesWithNormals[sIndex].Position.Y = aSurfaceData[iCol, iRow];
                        sd.PrimitiveVerticesWithNormals[sIndex + 1].Position.Y = aCoordsWY[iRow];
                        sd.PrimitiveVerticesWithNormals[sIndex + 2].Position.Y = aSurfaceData[iCol, iRow + 1];
                        sd.PrimitiveVerticesWithNormals[sIndex + 3].Position.Y = sd.PrimitiveVerticesWithNormals[sIndex + 2].Position.Y;
                        sd.PrimitiveVerticesWithNormals[sIndex + 4].Position.Y = sd.PrimitiveVerticesWithNormals[sIndex + 1].Position.Y;
                        sd.PrimitiveVerticesWithNormals[sIndex + 5].Position.Y = aCoordsWY[iRow + 1];
                    }

                    // Flat normals are recomputed per triangle, with bOppositeNormals selecting
                    // which side faces out.
                    if (!m_bSuppressLighting)
                    {
                        // Create perpendicular to triangles.
                        CalculateNormalsForNonIndexedTriangleList(sd.PrimitiveVerticesWithNormals, bOppositeNormals);
                    }

                }
            }
        }

#endregion // Surface Series with wireframe



#region Map series

        /// <summary>
        /// Builds a new array of draw data, one for each source cell, copying the geometry and
        /// forcing every vertex colour to opaque white. It returns at once if either array is null.
        /// Every source entry must be a non-null DrawDataDirectX, and aDDData must be at least as
        /// long as aDDSourceData, because result entries are written by source index.
        /// </summary>
        public override void UpdateMapStencilAreaDrawData(ref DrawData[] aDDSourceData, ref DrawData[] aDDData)
        {
            if (aDDSourceData == null || aDDData == null)
                return;

            DrawDataDirectX[] aSourceData, aData;
            // Array.ConvertAll returns new arrays, so entries written into aData never change the
            // caller's original aDDData array, which is replaced as a whole at the end.
            aSourceData = Array.ConvertAll(aDDSourceData, (object x) => (DrawDataDirectX)x);
            aData = Array.ConvertAll(aDDData, (object x) => (DrawDataDirectX)x);

            int count = aDDSourceData.Length;

            int fullWhiteColor = ((ColorRD)ColorRD.White).ToArgb();

            // Remake map stencil cells with all components copied from source, cells are white opaque, not colored.
            for (int i = 0; i < count; i++)
            {
                aData[i] = new DrawDataDirectX(this);
                aData[i].Type = aSourceData[i].Type;
                // Only the first vertex array found is copied, checked in the order line, fast
                // primitive, primitive, texture. Line vertices are RawVector2 with just X and Y,
                // so they carry no colour to whiten.
                if (aSourceData[i].DxLineVertices != null)
                {
                    SharpDX.Mathematics.Interop.RawVector2[] a = aSourceData[i].DxLineVertices;
                    int iPointCount = a.Length;
                    aData[i].DxLineVertices = new SharpDX.Mathematics.Interop.RawVector2[iPointCount];

                    SharpDX.Mathematics.Interop.RawVector2[] newSourceData = aData[i].DxLineVertices;
                    for (int index = 0; index < iPointCount; index++)
                    {
                        newSourceData[index].X = a[index].X;
                        newSourceData[index].Y = a[index].Y;
                    }
                    aData[i].DxLineVertices = newSourceData;
                }

                else if (aSourceData[i].FastPrimitiveVertices != null)
                {
                    FastColored2DVertexDirectX[] a = aSourceData[i].FastPrimitiveVertices;
                    int iPointCount = a.Length;
                    aData[i].FastPrimitiveVertices = new FastColored2DVertexDirectX[iPointCount];

                    FastColored2DVertexDirectX[] newSourceData = aData[i].FastPrimitiveVertices;
                    for (int index = 0; index < iPointCount; index++)
                    {
                        // Colour is forced to white, while the positions, and RHW or texture
                        // coordinates where present, are copied one value at a time.
                        newSourceData[index].Color = fullWhiteColor;
                        newSourceData[index].X = a[index].X;
                        newSourceData[index].Y = a[index].Y;
                    }
                    aData[i].FastPrimitiveVertices = newSourceData;
                }
                else if (aSourceData[i].PrimitiveVertices != null)
                {
                    Colored2DVertexDirectX[] a = aSourceData[i].PrimitiveVertices;
                    int iPointCount = a.Length;
                    aData[i].PrimitiveVertices = new Colored2DVertexDirectX[iPointCount];
                    Colored2DVertexDirectX[] newSourceData = aData[i].PrimitiveVertices;

                    for (int index = 0; index < iPointCount; index++)
                    {
                        newSourceData[index].Color = fullWhiteColor;
                        newSourceData[index].RHW = a[index].RHW;
                        newSourceData[index].X = a[index].X;
                        newSourceData[index].Y = a[index].Y;
                        newSourceData[index].Z = a[index].Z;
                    }
                    aData[i].PrimitiveVertices = newSourceData;
                }
                else if (aSourceData[i].TextureVertices != null)
                {
                    TransformedColoredTextured[] a = aSourceData[i].TextureVertices;
                    int iPointCount = a.Length;
                    aData[i].TextureVertices = new TransformedColoredTextured[iPointCount];
                    TransformedColoredTextured[] newSourceData = aData[i].TextureVertices;

                    for (int index = 0; index < iPointCount; index++)
                    {
                        newSourceData[index].Color = fullWhiteColor;
                        newSourceData[index].Tu = a[index].Tu;
                        newSourceData[index].Tv = a[index].Tv;
                        newSourceData[index].X = a[index].X;
                        newSourceData[index].Y = a[index].Y;
                        newSourceData[index].Z = a[index].Z;
                    }
                    aData[i].TextureVertices = newSourceData;
                }
            }
            // The caller now holds the new array, and the entries of the old one are not disposed
            // here.
            aDDData = aData;
        }  // UpdateMapStencilAreaDrawData



#endregion // Map series


    }
}

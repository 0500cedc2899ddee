/*
 * Builds and updates Direct3D 9 geometry for 3D chart series, and manages device render targets
 * and the bookkeeping of vertex and index buffers for this partial engine class. Contour routes
 * become either one plain line list or a thick line per route merged into one draw data. Waterfall
 * rows become two triangles per column step between a base grid and a top grid, with an optional
 * wireframe built from the same vertex positions. Scrolling surface updates shift vertex heights
 * one column to the left, write new heights into the last column, recompute normals and can push
 * the vertices to a vertex buffer. Both render target helpers use the back buffer size and
 * anti-alias settings, and each binds its own depth stencil to the device, so the one created last
 * is the one bound.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using SharpDX;
using SharpDX.Direct3D9;
using Matrix = SharpDX.Matrix;
using RectangleF = SharpDX.Mathematics.Interop.RawRectangleF;
using RGB = System.Drawing.Color;
using Vector4 = SharpDX.Vector4;
using ElvaRo.WPF.Charting.RenderingEngines;



namespace ElvaRo.RenderingEngine9
{
    internal partial class RenderingEngine9 : RenderingEngineBase
    {
        #region RenderingEngine
        /// <summary>
        /// Fills ddContourLines with contour geometry from listRouteVectors. contourLineWidth only
        /// chooses the path: at 1 or below, every segment goes into one line list; above 1, each
        /// route becomes its own thick line and the results are combined.
        /// </summary>
        public override void MakeSurfaceSeriesContourLineDrawData3D(ref DrawData ddContourLines, int lineCount, List<Vector3[]> listRouteVectors, int stepLineColor, double contourLineWidth, Vector3 wireframeOffset, double dLineWidthInWorldCoords = 0)
        {
            DrawData3DDirectX dd3 = null;

            // Only the 3D DirectX type can be filled in place; any other value, including null, is
            // replaced by a new instance bound to this engine, and the caller's reference is
            // updated.
            if (ddContourLines is DrawData3DDirectX)
                dd3 = ddContourLines as DrawData3DDirectX;
            else
            {
                dd3 = new DrawData3DDirectX(this);
                ddContourLines = dd3;
            }

            if (contourLineWidth <= 1)
            {
                // lineCount must cover every segment, since each route of n points yields n-1
                // segments of two vertices each. For routes of 3 and 2 points that is 2+1=3
                // segments and 6 vertices, so lineCount must be at least 3; a larger count leaves
                // the trailing vertices at their default values.
                dd3.PrimitiveVertices = new PositionColored[lineCount * 2];
                dd3.Type = DrawDataType3D.LineListPrimitives;

                Vector3 vector1;
                Vector3 vector2;
                int i = 0;
                // Routes with fewer than two points add nothing. The index i runs across all
                // routes, so the vertices of successive routes follow each other without gaps.
                foreach (Vector3[] array in listRouteVectors)
                {
                    int pointCount = array.Length;
                    if (pointCount > 1)
                    {
                        // Segment j joins point j-1 to point j, so every inner point appears twice
                        // in the list, once as an end and once as a start. The wireframe offset
                        // shifts every vertex alike.
                        for (int j = 1; j < pointCount; j++)
                        {
                            vector1 = array[j - 1];
                            vector2 = array[j];
                            dd3.PrimitiveVertices[i].X = vector1.X + wireframeOffset.X;
                            dd3.PrimitiveVertices[i].Y = vector1.Y + wireframeOffset.Y;
                            dd3.PrimitiveVertices[i].Z = vector1.Z + wireframeOffset.Z;
                            dd3.PrimitiveVertices[i].Color = stepLineColor;
                            i++;

                            dd3.PrimitiveVertices[i].X = vector2.X + wireframeOffset.X;
                            dd3.PrimitiveVertices[i].Y = vector2.Y + wireframeOffset.Y;
                            dd3.PrimitiveVertices[i].Z = vector2.Z + wireframeOffset.Z;
                            dd3.PrimitiveVertices[i].Color = stepLineColor;
                            i++;
                        }
                    }
                }
            }
            else
            {
                List<DrawData3DDirectX> listContourLines = new List<DrawData3DDirectX>(listRouteVectors.Count);
                foreach (Vector3[] array in listRouteVectors)
                {
                    // Each route is drawn as a joined polyline with rounded joints and normal
                    // antialiasing. Its width comes from dLineWidthInWorldCoords, and its color is
                    // stepLineColor cast to ColorRD.
                    DrawData3DDirectX childDD3 = (DrawData3DDirectX)MakeLineDrawData3D(array, false, (float)dLineWidthInWorldCoords, LineOptimization.Normal, LinePattern.Solid, 1, LineAntialias.Normal, (ColorRD)stepLineColor, LineJointMitering.Rounded);
                    listContourLines.Add(childDD3);
                }
                // The earlier draw data is disposed before the combined result takes its place.
                // This includes an instance created at the top of this method, so nothing from
                // that instance is kept.
                DrawData.DisposeAndNull(ref ddContourLines);
                ddContourLines = (DrawData3DDirectX)CombineDrawData(listContourLines);
            }
        }

        /// <summary>
        /// Builds the filled waterfall surface in dd and, when isRegularWireframeStyle is set, the
        /// wireframe in ddWireframe. For each row y, column x is joined to x+1 as a quad between
        /// the base grid and the top grid. aPoints and both coordinate arrays therefore need
        /// iVertexCols+1 entries in the column dimension and iVertexRows in the row dimension.
        /// </summary>
        public override void MakeWaterfallSeriesDrawData3D(ref DrawData dd, ref DrawData ddSurfaceCache, ref DrawData ddWireframe,
            RenderingEngine.RenderingEngineBase.SurfaceFillStyle m_fillStyle, ElvaRo.RenderingDefinitions.WaterfallWireframeType wireframeType, bool isRegularWireframeStyle, bool isWireframeSourcePointColoring,
            int wireframeColor, float wireframeWidth, ElvaRo.RenderingDefinitions.LinePattern wireframeLinePattern, int wireframeLinePatternScale, SharpDX.Vector3 wireframeOffset, LineOptimization wireframeLineOptimization,
            int iVertexCols, int iVertexRows, ref SharpDX.Vector3[][] aGridCoordsW, ref SharpDX.Vector3[][] aBaseGridCoordsW, ref PointDouble3DColored[,] aPoints,
            double baseLevel, ColorRD baseColor,
            bool m_bPrimarySurfaceSideLit, bool m_bSuppressLighting,
            ref object m_vbStaticSurface, ref object m_ibStaticSurface, ref DrawDataType3D m_staticSurfaceDrawDataType)
        {
            #region Fill surface V2
            // Calculate map triangle list

            int primitiveVertexCount = iVertexCols * 6;

            // There are six vertices per column step and no index buffer. For 4 columns and 3
            // rows, that gives 24 vertices per row and 72 in total.
            int surfaceVertexCount = iVertexRows * primitiveVertexCount;
            DrawData3DDirectX dd3 = new DrawData3DDirectX(this);
            dd3.Type = DrawDataType3D.TriangleListPrimitives;
            dd3.PrimitiveVerticesWithNormals = new PositionNormalColored[surfaceVertexCount];
            dd = dd3;

            // Both references point to the same object, so any later change made through one is
            // seen through the other.
            ddSurfaceCache = dd;

            int nIndex = 0;
            PointDouble3DColored pt_NO, pt_OW, pt_NONO = default(PointDouble3DColored), pt_OWOW = default(PointDouble3DColored);
            Vector3 pt_N = default(Vector3), pt_O = default(Vector3), pt_N_end2 = default(Vector3), pt_O_end2 = default(Vector3);

            // The base color is used for every fill vertex unless the fill style takes its colors
            // from the surface points.
            int color_N = baseColor.ToArgb(); // Color for surface points
            double color_N_alpha = baseColor.A;
            int color_O = 0, color_O_2 = 0;

            bool bParFromSP = (m_fillStyle == RenderingEngine.RenderingEngineBase.SurfaceFillStyle.FromSurfacePoints);

            // ca_WFP records the source point color of each fill vertex for use by the wireframe.
            // It is allocated only for the source-point-colored wireframe type and stays null
            // otherwise.
            bool bWFromSP = (wireframeType == WaterfallWireframeType.WireframeSourcePointColored);
            int[] ca_WFP = null;
            if (bWFromSP) ca_WFP = new int[surfaceVertexCount];
            int color_W = 0, color_W_2 = 0;

            for (int y = 0; y < iVertexRows; y++)
            {
                for (int x = 0; x < iVertexCols; x++)
                {
                    {   // Set-up triangle pair

                        // At the first column, the left edge is read from the arrays. For later
                        // columns, the left edge is the previous quad's right edge, carried over
                        // in pt_O, pt_O_end2 and the color_*_2 values, so each shared edge is read
                        // only once.
                        if (x == 0)
                        {
                            pt_NO = aPoints[x, y];
                            pt_NONO.X = pt_NO.X; pt_NONO.Z = pt_NO.Z; pt_NONO.Y = baseLevel;
                            pt_N_end2 = aBaseGridCoordsW[x][y];
                            pt_N = aGridCoordsW[x][y];

                            color_W = pt_NO.Color;
                            if (bParFromSP) color_O = color_W; else color_O = color_N;
                        }
                        else
                        {
                            pt_N = pt_O;
                            pt_N_end2 = pt_O_end2;
                            color_W = color_W_2;
                            if (bParFromSP) color_O = color_O_2; else color_O = color_N;
                        }

                        {
                            // The right edge of the quad always comes from column x+1 of the
                            // arrays.
                            pt_OW = aPoints[x + 1, y];
                            pt_OWOW.X = pt_OW.X; pt_OWOW.Z = pt_OW.Z; pt_OWOW.Y = baseLevel;
                            pt_O_end2 = aBaseGridCoordsW[x + 1][y];
                            pt_O = aGridCoordsW[x + 1][y];

                            color_W_2 = pt_OW.Color;
                            if (bParFromSP) color_O_2 = color_W_2; else color_O_2 = color_N;
                        }

                        // First triangle
                        dd3.PrimitiveVerticesWithNormals[nIndex].Color = color_O;
                        // On these lines, only the ca_WFP store is guarded by bWFromSP; the
                        // position write after the semicolon runs for every vertex. The first
                        // triangle is base-left, top-left, base-right.
                        if (bWFromSP) ca_WFP[nIndex] = color_W; dd3.PrimitiveVerticesWithNormals[nIndex++].Position = pt_N_end2;
                        dd3.PrimitiveVerticesWithNormals[nIndex].Color = color_O;
                        if (bWFromSP) ca_WFP[nIndex] = color_W; dd3.PrimitiveVerticesWithNormals[nIndex++].Position = pt_N;
                        dd3.PrimitiveVerticesWithNormals[nIndex].Color = color_O_2;
                        if (bWFromSP) ca_WFP[nIndex] = color_W_2; dd3.PrimitiveVerticesWithNormals[nIndex++].Position = pt_O_end2;

                        // Second triangle
                        dd3.PrimitiveVerticesWithNormals[nIndex].Color = color_O_2;
                        // The second triangle is base-right, top-left, top-right, and it shares
                        // the base-right to top-left diagonal with the first. Offsets 0 to 5
                        // within each quad therefore hold base-left, top-left, base-right,
                        // base-right, top-left, top-right.
                        if (bWFromSP) ca_WFP[nIndex] = color_W_2; dd3.PrimitiveVerticesWithNormals[nIndex++].Position = pt_O_end2;
                        dd3.PrimitiveVerticesWithNormals[nIndex].Color = color_O;
                        if (bWFromSP) ca_WFP[nIndex] = color_W; dd3.PrimitiveVerticesWithNormals[nIndex++].Position = pt_N;
                        dd3.PrimitiveVerticesWithNormals[nIndex].Color = color_O_2;
                        if (bWFromSP) ca_WFP[nIndex] = color_W_2; dd3.PrimitiveVerticesWithNormals[nIndex++].Position = pt_O;
                    }
                }
            }

            // Normals are computed per triangle from the finished list. m_bPrimarySurfaceSideLit
            // is passed as the flag that selects the opposite normal direction.
            if (!m_bSuppressLighting)
            {
                bool oppNmls = m_bPrimarySurfaceSideLit;
                CalculateNormalsForNonIndexedTriangleList(dd3.PrimitiveVerticesWithNormals, oppNmls);
            }
            #endregion

            #region Generate Wireframe
            if (isRegularWireframeStyle)
            {
                // An existing DirectX wireframe object is picked up here, but both branches below
                // assign dd3_wf again from the result of a build call.
                DrawData3DDirectX dd3_wf = ddWireframe as DrawData3DDirectX;
                if (dd3_wf == null)
                    dd3_wf = new DrawData3DDirectX(this);
                bool wfc = isWireframeSourcePointColoring;
                int wfcol = wireframeColor;
                Vector3 wf1, wf2, wf3, wf4, wf5, wf6;

                #region Optimized Waterfall Wireframe
                // Any optimization other than Normal draws each quad as its own line draw data and
                // merges them afterwards. Normal builds a single hairline list in the branch
                // below.
                if (wireframeLineOptimization != LineOptimization.Normal)
                {
                    int sizeOfArrays = iVertexCols * 3 + 1;

                    int surfaceWFCount = primitiveVertexCount * sizeOfArrays;

                    nIndex = 0;
                    List<DrawData> lineDrawList = new List<DrawData>();

                    Vector3[] debugData = null;
                    ColorRD wfdcol = (ColorRD)wireframeColor;
                    for (int y = 0; y < iVertexRows; y++)
                    {
                        // x walks the fill vertices of row y six at a time, one quad per step, so
                        // wf1 to wf6 follow the vertex layout of the fill triangles.
                        for (int x = y * primitiveVertexCount; x < y * primitiveVertexCount + primitiveVertexCount; x += 6)
                        {
                            wf1 = dd3.PrimitiveVerticesWithNormals[x].Position;
                            wf2 = dd3.PrimitiveVerticesWithNormals[x + 1].Position;
                            wf3 = dd3.PrimitiveVerticesWithNormals[x + 2].Position;
                            wf4 = dd3.PrimitiveVerticesWithNormals[x + 3].Position;
                            wf5 = dd3.PrimitiveVerticesWithNormals[x + 4].Position;
                            wf6 = dd3.PrimitiveVerticesWithNormals[x + 5].Position;
                            nIndex = 0;
                            // The first quad of a row adds its left edge (base-left to top-left).
                            // Later quads rely on the right edge of the quad before them, which is
                            // the same line.
                            if (x == y * primitiveVertexCount)
                            {
                                debugData = new Vector3[8];
                                debugData[nIndex++] = wf1;

                                debugData[nIndex++] = wf2;
                            }
                            else
                                debugData = new Vector3[6];

                            {

                                // The next six entries form three pairs: the bottom edge
                                // (base-left to base-right), the top edge (top-left to top-right)
                                // and the right edge (top-right to base-right). The first quad of
                                // a row therefore has 8 entries and every other quad has 6.
                                debugData[nIndex++] = wf1;

                                debugData[nIndex++] = wf3;
                                debugData[nIndex++] = wf5;

                                debugData[nIndex++] = wf6;
                                debugData[nIndex++] = wf6;

                                debugData[nIndex++] = wf4;
                            }

                            {
                                DrawData lineDD;

                                for (int i = 0; i < debugData.Length; i++)
                                {
                                    // The offset is added to the copies held in debugData, so the
                                    // fill vertices stay where they are.
                                    debugData[i] = debugData[i] + wireframeOffset;
                                }
                                // Every quad uses the single wireframe color, mitered joints and
                                // no antialiasing; source point colors are not used in this
                                // branch.
                                lineDD = MakeLineDrawData3D(debugData, true, wireframeWidth, wireframeLineOptimization, wireframeLinePattern, wireframeLinePatternScale, LineAntialias.None, wfdcol, LineJointMitering.Mitered);

                                lineDrawList.Add(lineDD);
                            }
                        }
                    }
                    // The per-quad draw data are merged into one object, which becomes the new
                    // wireframe.
                    dd3_wf = (DrawData3DDirectX)CombineDrawData(lineDrawList, false, true);
                }
                    #endregion
                #region Default Wireframe
                else
                {
                    // This type is set on the picked-up object, but dd3_wf is replaced by the
                    // result of the call at the end of this branch.
                    dd3_wf.Type = DrawDataType3D.LineListPrimitives;

                    int surfaceWFCount = primitiveVertexCount * 3 + 1;
                    int dataCount = iVertexRows * surfaceWFCount;
                    Vector3[] vp = new Vector3[dataCount * 2];
                    ColorRD[] cp = new ColorRD[dataCount * 2];

                    nIndex = 0;

                    ColorRD wfdcol = (ColorRD)wfcol;
                    for (int y = 0; y < iVertexRows; y++)
                    {
                        for (int x = y * primitiveVertexCount; x < y * primitiveVertexCount + primitiveVertexCount; x += 6)
                        {
                            wf1 = dd3.PrimitiveVerticesWithNormals[x].Position;
                            wf2 = dd3.PrimitiveVerticesWithNormals[x + 1].Position;
                            wf3 = dd3.PrimitiveVerticesWithNormals[x + 2].Position;
                            wf4 = dd3.PrimitiveVerticesWithNormals[x + 3].Position;
                            wf5 = dd3.PrimitiveVerticesWithNormals[x + 4].Position;
                            wf6 = dd3.PrimitiveVerticesWithNormals[x + 5].Position;

                            // The edge order matches the optimized branch: the left edge once per
                            // row, then the bottom, top and right edges as pairs. With 3 columns,
                            // each row fills 20 entries.
                            if (x == y * primitiveVertexCount)
                            {
                                vp[nIndex].X = wf1.X + wireframeOffset.X;
                                vp[nIndex].Y = wf1.Y + wireframeOffset.Y;
                                vp[nIndex].Z = wf1.Z + wireframeOffset.Z;
                                // When wfc is set, ca_WFP must exist, which happens only for the
                                // source-point-colored wireframe type. ca_WFP shares the fill
                                // vertex index, so each wireframe vertex takes the color recorded
                                // for its fill vertex. Only the color choice is conditional;
                                // nIndex += 1 always runs.
                                if (wfc) cp[nIndex] = (ColorRD)ca_WFP[x]; else cp[nIndex] = (ColorRD)wfcol; nIndex += 1;
                                {
                                    vp[nIndex].X = wf2.X + wireframeOffset.X;
                                    vp[nIndex].Y = wf2.Y + wireframeOffset.Y;
                                    vp[nIndex].Z = wf2.Z + wireframeOffset.Z;
                                    if (wfc) cp[nIndex] = (ColorRD)ca_WFP[x + 1]; else cp[nIndex] = (ColorRD)wfcol; nIndex += 1;
                                }

                            }

                            {

                                vp[nIndex].X = wf1.X + wireframeOffset.X;
                                vp[nIndex].Y = wf1.Y + wireframeOffset.Y;
                                vp[nIndex].Z = wf1.Z + wireframeOffset.Z;
                                if (wfc) cp[nIndex] = (ColorRD)ca_WFP[x]; else cp[nIndex] = (ColorRD)wfcol; nIndex += 1;

                                vp[nIndex].X = wf3.X + wireframeOffset.X;
                                vp[nIndex].Y = wf3.Y + wireframeOffset.Y;
                                vp[nIndex].Z = wf3.Z + wireframeOffset.Z;
                                if (wfc) cp[nIndex] = (ColorRD)ca_WFP[x + 2]; else cp[nIndex] = (ColorRD)wfcol; nIndex += 1;


                                vp[nIndex].X = wf5.X + wireframeOffset.X;
                                vp[nIndex].Y = wf5.Y + wireframeOffset.Y;
                                vp[nIndex].Z = wf5.Z + wireframeOffset.Z;
                                // wf5 is the top-left vertex of the second triangle, so its color
                                // comes from ca_WFP[x + 4], matching its fill vertex.
                                if (wfc) cp[nIndex] = (ColorRD)ca_WFP[x + 4]; else cp[nIndex] = (ColorRD)wfcol; nIndex += 1;


                                vp[nIndex].X = wf6.X + wireframeOffset.X;
                                vp[nIndex].Y = wf6.Y + wireframeOffset.Y;
                                vp[nIndex].Z = wf6.Z + wireframeOffset.Z;
                                if (wfc) cp[nIndex] = (ColorRD)ca_WFP[x + 5]; else cp[nIndex] = (ColorRD)wfcol; nIndex += 1;

                                vp[nIndex].X = wf6.X + wireframeOffset.X;
                                vp[nIndex].Y = wf6.Y + wireframeOffset.Y;
                                vp[nIndex].Z = wf6.Z + wireframeOffset.Z;
                                if (wfc) cp[nIndex] = (ColorRD)ca_WFP[x + 5]; else cp[nIndex] = (ColorRD)wfcol; nIndex += 1;

                                vp[nIndex].X = wf4.X + wireframeOffset.X;
                                vp[nIndex].Y = wf4.Y + wireframeOffset.Y;
                                vp[nIndex].Z = wf4.Z + wireframeOffset.Z;
                                if (wfc) cp[nIndex] = (ColorRD)ca_WFP[x + 3]; else cp[nIndex] = (ColorRD)wfcol; nIndex += 1;
                            }
                        }
                    }
                    // The vertices and their per-vertex colors are passed with hairline
                    // optimization, whatever value wireframeLineOptimization holds.
                    dd3_wf = (DrawData3DDirectX)MakeLineDrawData3D(vp, true, wireframeWidth, LineOptimization.Hairline, wireframeLinePattern, wireframeLinePatternScale, LineAntialias.None, cp, LineJointMitering.Mitered);
                }
                #endregion

                // The previous wireframe is disposed only when the new one is a different object,
                // then the reference is replaced.
                if (ddWireframe != null && ddWireframe != dd3_wf)
                    DrawData.Dispose(ddWireframe);
                ddWireframe = dd3_wf;

            }
            #endregion
        }

        /// <summary>
        /// Always reports 0 in this engine.
        /// </summary>
        public override int MaxTextureSize()
        {
            int retVal = 0;
            return retVal;
        }

        // Render target used in most cases
        private void CreateAuxliaryRenderTargetSurface()
        {
            // Nothing is created while the back buffer has no size, and any existing surfaces are
            // then left as they are.
            if (0 < m_iBackBufferW && 0 < m_iBackBufferH)
            {
                if (m_surfaceAuxRenderTarget != null) // routine for re-creation in situations, where re-creatio is needed
                {
                    m_surfaceAuxRenderTarget.Dispose();
                    m_surfaceAuxRenderTarget = null;
                }

                // The render target and its depth stencil are created with the same size,
                // multisample type and quality, so the two can be used together.
                MultisampleType mst = AntiAliasFactorToMultiSampleType(m_uiAntiAliasFactor);
                int iQuality = m_pp.MultiSampleQuality;
                m_surfaceAuxRenderTarget = Surface.CreateRenderTarget(m_dxDevice, m_iBackBufferW, m_iBackBufferH, Format.A8R8G8B8, mst, iQuality, false);

                // Dispose the actual depth stencil surface, if exists:
                if (m_surfaceAuxDepthStencil != null)
                {
                    m_surfaceAuxDepthStencil.Dispose();
                    m_surfaceAuxDepthStencil = null;
                }

                // The new depth stencil is bound to the device straight away and replaces
                // whichever depth stencil was bound before, including the save surface's.
                m_surfaceAuxDepthStencil = Surface.CreateDepthStencil(m_dxDevice, m_iBackBufferW, m_iBackBufferH, Format.D24S8, mst, iQuality, false);

                // Update the actual depth stencil surface of the device:
                m_dxDevice.DepthStencilSurface = m_surfaceAuxDepthStencil;
            }
        }

        private MultisampleType AntiAliasFactorToMultiSampleType(uint antiAliasFactor)
        {
            // The factor is cast straight to the enum, so 2, 4 or 8 select that many samples.
            // Without the check below, a factor of 1 would select NonMaskable instead of None.
            MultisampleType bm = (MultisampleType)antiAliasFactor;
            if (antiAliasFactor <= 1)
                bm = MultisampleType.None;
            return bm;
        }

        // Render target used by SaveImage - method and doesn't effect on any visible rendering
        private void CreateSaveRenderTargetSurface()
        {
            // Follows the same steps as the auxiliary target, except that the device's current
            // depth stencil surface is disposed before the save depth stencil is bound.
            if (0 < m_iBackBufferW && 0 < m_iBackBufferH)
            {
                if (m_surfaceSaveRenderTarget != null) // routine for re-creation in situations, where re-creatio is needed
                {
                    m_surfaceSaveRenderTarget.Dispose();
                    m_surfaceSaveRenderTarget = null;
                }

                MultisampleType mst = AntiAliasFactorToMultiSampleType(m_uiAntiAliasFactor);
                int iQuality = m_pp.MultiSampleQuality;
                m_surfaceSaveRenderTarget = Surface.CreateRenderTarget(m_dxDevice, m_iBackBufferW, m_iBackBufferH, Format.A8R8G8B8, mst, iQuality, false);

                // Dispose the actual depth stencil surface, if exists:
                if (m_surfaceSaveDepthStencil != null)
                {
                    m_surfaceSaveDepthStencil.Dispose();
                    m_surfaceSaveDepthStencil = null;
                }

                m_surfaceSaveDepthStencil = Surface.CreateDepthStencil(m_dxDevice, m_iBackBufferW, m_iBackBufferH, Format.D24S8, mst, iQuality, false);

                // Update the actual depth stencil surface of the device:
                Surface currentDepthStencil = m_dxDevice.DepthStencilSurface;
                // The IsDisposed check stops a surface that has already been released from being
                // disposed a second time.
                if (currentDepthStencil != null && !currentDepthStencil.IsDisposed)
                    currentDepthStencil.Dispose();       // clean first the old depth stencil surface
                m_dxDevice.DepthStencilSurface = m_surfaceSaveDepthStencil;
            }
        }

        /// <summary>
        /// Null is ignored. The buffer is removed from the tracked list if present and then, while
        /// the lock is still held, disposed through DisposeSkipList unless already disposed. A
        /// buffer that is absent from the list is still disposed.
        /// </summary>
        internal void DisposeVertexBuffer(VertexBufferExt vertexBuffer)
        {
            if (vertexBuffer != null)
            {
                lock (m_lockListDeviceVertexBuffers)
                {
                    int i = m_listDeviceVertexBuffers.IndexOf(vertexBuffer);
                    if (0 <= i)
                    {
                        m_listDeviceVertexBuffers.RemoveAt(i);
                    }

                    if (!vertexBuffer.IsDisposed)
                        vertexBuffer.DisposeSkipList();
                }
            }
        }

        /// <summary>
        /// Works like DisposeVertexBuffer, except that disposal happens after the index buffer lock
        /// is released.
        /// </summary>
        internal void DisposeIndexBuffer(IndexBufferExt indexBuffer)
        {
            if (indexBuffer != null)
            {
                lock (m_lockListDeviceIndexBuffers)
                {
                    int i = m_listDeviceIndexBuffers.IndexOf(indexBuffer);

                    if (0 <= i)
                    {
                        m_listDeviceIndexBuffers.RemoveAt(i);
                    }
                }

                if (!indexBuffer.IsDisposed)
                    indexBuffer.DisposeSkipList();
            }
        }

        /// <summary>
        /// Pairs with DisposeIndexBuffer through the same lock. List.Add keeps duplicates, and each
        /// dispose call removes only the first match that IndexOf finds.
        /// </summary>
        private void AddIndexBufferToList(IndexBufferExt indexBuffer)
        {
            lock (m_lockListDeviceIndexBuffers)
            {
                m_listDeviceIndexBuffers.Add(indexBuffer);
            }
        }

        /// <summary>
        /// Overwrites one float in each of the first sizeX*sizeY vertices, leaving all other vertex
        /// data unchanged. It returns without a change when data is not a VertexBufferExt or its
        /// count is smaller than sizeX*sizeY. The Tag is cast to BufferExtInfo without a type
        /// check.
        /// </summary>
        public override void UpdateValueFieldsInVertexBuffer(object data, int sizeX, int sizeY, bool columnFirst, ref double[][] aFastValuesData, ref float[,] aData)
        {
            VertexBufferExt vb = data as VertexBufferExt;
            if (vb == null || ((BufferExtInfo)vb.Tag).Count < sizeX * sizeY)
                return;

            int sizeInBytes = ((BufferExtInfo)vb.Tag).SizeInBytes;

            // The whole buffer is locked and written through the stream; Unlock is called inside
            // the using block, before the stream is disposed.
            using (DataStream dataStream = vb.Lock(0, sizeInBytes, LockFlags.None))
            {
                int strConst = TransformedColoredTextured.StrideSize;

                float z;
                // The value sits 24 bytes into each vertex, and each step adds one
                // TransformedColoredTextured stride. Vertices are visited row by row as k =
                // vy*sizeX + vx; for sizeX 3, vx 1 and vy 2, that is k 7, written at byte 24 +
                // 7*stride.
                int offSet = 24;
                for (int vy = 0; vy < sizeY; vy++)
                {
                    for (int vx = 0; vx < sizeX; vx++)
                    {
                        // aFastValuesData is used whenever it is present: with columnFirst it is
                        // read as [vx][vy], otherwise as [vy][vx]. Without it, aData[vx, vy] is
                        // read, so aData must then be set.
                        if (aFastValuesData != null)
                        {
                            if (columnFirst)    z = (float)aFastValuesData[vx][vy];
                            else             z = (float)aFastValuesData[vy][vx];
                        }
                        else
                            z = aData[vx, vy];

                        dataStream.Seek(offSet, System.IO.SeekOrigin.Begin);
                        dataStream.Write<float>(z);

                        offSet += strConst;
                    }
                }

                vb.Unlock();
            }
        }

        public override void UpdateVolume(VolumeData volume, byte[] bytes, int width, int height, int AmountOfSlices)
        {
            // Empty implementation in DirectX 9
        }

        public override void UpdateVolumeSmoothness(VolumeData volume, float s)
        {
            // Empty implementation in DirectX 9
        }

        public override void UpdateVolumeEmptySpaceSkippingSamplingRate(VolumeData volume, int s)
        {
            // Empty implementation in DirectX 9
        }

        public override void UpdateVolumeBrightness(VolumeData volume, float R, float G, float B)
        {
            // Empty implementation in DirectX 9
        }

        public override void UpdateVolumeDarkness(VolumeData volume, float R, float G, float B)
        {
            // Empty implementation in DirectX 9
        }

        public override void UpdateVolumeSliceRange(VolumeData volume, float xMin, float yMin, float zMin, float xMax, float yMax, float zMax)
        {
            // Empty implementation in DirectX 9
        }

        public override void UpdateVolumeThreashold(VolumeData volume, float xMin, float yMin, float zMin, float xMax, float yMax, float zMax)
        {
            // Empty implementation in DirectX 9
        }

        public override void UpdateColorToClip(VolumeData volume, float rmin, float gmin, float bmin, float rmax, float gmax, float bmax, bool skip)
        {
            // Empty implementation in DirectX 9
        }

        public override void UpdateVolumeSamplingRateOptions(VolumeData volume, bool enabled, int manualSamplingRate, int targetFPS, int samplingRateMin, int samplingRateMax, int inerthness)
        {
            // Empty implementation in DirectX 9
        }

        public override void UpdateVolumeRayFunction(VolumeData volume, ElvaRo.WPF.Charting.RayFunction rayF)
        {
            // Empty implementation in DirectX 9
        }

        public override void UpdateVolumeOpacity(VolumeData volume, float opacity)
        {
            // Empty implementation in DirectX 9
        }

        /// <summary>
        /// Scrolls a surface grid by one column: every vertex height moves to the column before it,
        /// new heights fill the last column, then normals are recomputed. sourceData must be a
        /// DrawData3DDirectX because it is used without a null check; nothing happens when it has
        /// no PrimitiveVerticesWithNormals.
        /// </summary>
        public override void UpdateSurfaceGridSeries3DDrawData(ref DrawData sourceData, ref DrawData surface, ref DrawData surfaceCache,
            ref object vbStaticSurface, ref object ibStaticSurface, ref float[] aCoordsWY, ref DrawDataType3D drawDataType,
            ref float[,] aSurfaceData, int iColCount, int iRowCount, int iNewDataCopyCount, bool m_bSuppressLighting, bool bOppositeNormals, bool bUseVertexBuffers, bool bUseExistingIndexBuffers)
        {
            DrawData3DDirectX dd3 = sourceData as DrawData3DDirectX;
            DrawData3DDirectX dd3_surface = surface as DrawData3DDirectX;
            DrawData3DDirectX dd3_surfaceCache = surfaceCache as DrawData3DDirectX;

            int curDDPrimitiveVnctIndex = 0;
            if (dd3.PrimitiveVerticesWithNormals != null)
            {
                if (dd3.Indices16 != null || dd3.Indices32 != null)
                {
                    // The indexed layout puts vertex (r, c) at r*iColCount + c. Columns are
                    // shifted in rising order so each Y is read before it is overwritten: for 4
                    // columns, row 1 copies vertex 5 into 4, 6 into 5 and 7 into 6.
                    for (int r = 0; r < iRowCount; r++)
                    {
                        for (int c = 1; c < iColCount; c++)
                        {
                            curDDPrimitiveVnctIndex = r * iColCount + c;
                            dd3.PrimitiveVerticesWithNormals[curDDPrimitiveVnctIndex - 1].Position.Y = dd3.PrimitiveVerticesWithNormals[curDDPrimitiveVnctIndex].Position.Y;
                        }
                    }

                    // Add the new data to the end of the trail
                    for (int r = 0; r < iNewDataCopyCount; r++)
                    {
                        // Only the first iNewDataCopyCount rows receive a new last-column value
                        // from aCoordsWY. Other rows keep their old last-column Y, which after the
                        // shift also sits in the column before it.
                        curDDPrimitiveVnctIndex = r * iColCount + iColCount - 1;
                        dd3.PrimitiveVerticesWithNormals[curDDPrimitiveVnctIndex].Position.Y = aCoordsWY[r];
                    }

                    // The averaged normal calculation takes 32-bit indices, so a 16-bit index list
                    // is converted into a 32-bit array first.
                    uint[] indices = dd3.Indices32;
                    if (dd3.Indices16 != null)
                        indices = ConvertIndices16To32(dd3.Indices16);

                    // Update normals
                    if (!m_bSuppressLighting)
                    {
                        CalculateAvgNormalsForIndexedTriangleList(dd3.PrimitiveVerticesWithNormals, indices, bOppositeNormals);
                    }

                    if (dd3_surface != null) dd3_surface = dd3; else if (dd3_surfaceCache != null) dd3_surfaceCache = dd3;

                    // The vertices are written to vbStaticSurface on each call. The index buffer
                    // is rewritten only when existing index buffers are not reused, and
                    // drawDataType keeps textured triangle lists textured.
                    if (bUseVertexBuffers)
                    {
                        // Store the new data to a VB
                        vbStaticSurface = StoreVertexBufferDataFrom3DVertices(vbStaticSurface, dd3, false);
                        if (!bUseExistingIndexBuffers)
                            ibStaticSurface = StoreIndexBufferDataFromIndices(ibStaticSurface, dd3, false);

                        // Deside drawing type
                        if (dd3.Type == DrawDataType3D.TexturedTriangleListPrimitives)
                            drawDataType = DrawDataType3D.TexturedTriangleListPrimitives;
                        else
                            drawDataType = DrawDataType3D.TriangleListPrimitives;
                    }
                }
                else // if not using Indices
                {
                    // First update current row relocating old vertices and pulling the new one from a separate buffer

                    for (int r = 0; r < iRowCount - 1; r++)
                    {
                        // The non-indexed layout stores cell (r, c) as six vertices starting at
                        // (r*(iColCount-1)+c)*6. Each cell's six heights are copied into the cell
                        // before it, in rising column order; for 5 columns, the cell at c 1 in row
                        // 0 (starting at 6) is copied into vertices 0 to 5.
                        for (int c = 1; c < iColCount - 1; c++)
                        {
                            curDDPrimitiveVnctIndex = (r * (iColCount - 1) + c) * 6; // *6 cause 6 vertices per quad cell
                            for (int v = 0; v < 6; v++)
                            {
                                dd3.PrimitiveVerticesWithNormals[curDDPrimitiveVnctIndex - 6 + v].Position.Y = dd3.PrimitiveVerticesWithNormals[curDDPrimitiveVnctIndex + v].Position.Y;
                            }
                        }
                    }

                    for (int r = 0; r < iRowCount - 1; r++)
                    {
                        // The last cell of each row, c = iColCount-2, is rebuilt. Its left edge
                        // comes from aSurfaceData column c at rows r and r+1, and its right edge
                        // from aCoordsWY at rows r and r+1. For 5 columns, the last cell of row 0
                        // starts at vertex 18.
                        int c = iColCount - 2;
                        {
                            curDDPrimitiveVnctIndex = (r * (iColCount - 1) + c) * 6; // *6 cause 6 vertices per quad cell

                            dd3.PrimitiveVerticesWithNormals[curDDPrimitiveVnctIndex].Position.Y = aSurfaceData[c, r];
                            dd3.PrimitiveVerticesWithNormals[curDDPrimitiveVnctIndex + 1].Position.Y = aCoordsWY[r];
                            dd3.PrimitiveVerticesWithNormals[curDDPrimitiveVnctIndex + 2].Position.Y = aSurfaceData[c, r + 1];

                            // Vertices 3 and 4 repeat vertices 2 and 1, the diagonal shared by the
                            // cell's two triangles: (left r, right r, left r+1) and (left r+1,
                            // right r, right r+1).
                            dd3.PrimitiveVerticesWithNormals[curDDPrimitiveVnctIndex + 3].Position.Y = dd3.PrimitiveVerticesWithNormals[curDDPrimitiveVnctIndex + 2].Position.Y;
                            dd3.PrimitiveVerticesWithNormals[curDDPrimitiveVnctIndex + 4].Position.Y = dd3.PrimitiveVerticesWithNormals[curDDPrimitiveVnctIndex + 1].Position.Y;

                            dd3.PrimitiveVerticesWithNormals[curDDPrimitiveVnctIndex + 5].Position.Y = aCoordsWY[r + 1];
                        }
                    }

                    // This path recomputes per-triangle normals but does not write a vertex
                    // buffer.
                    if(!m_bSuppressLighting)
                        CalculateNormalsForNonIndexedTriangleList(dd3.PrimitiveVerticesWithNormals, bOppositeNormals);
                }
            }
        }

        /// <summary>
        /// Makes a white copy of each source stencil area: a new DrawDataDirectX of the same Type
        /// that holds a copy of the first vertex array found, in the order line, fast, primitive,
        /// texture. It returns without a change when either array is null.
        /// </summary>
        public override void UpdateMapStencilAreaDrawData(ref DrawData[] aDDSourceData, ref DrawData[] aDDData)
        {
            if (aDDSourceData == null || aDDData == null)
                return;
            // Every element is cast to DrawDataDirectX, so an element of any other type throws
            // here; a null element throws later, when its Type is read.
            DrawDataDirectX[] aDDSource = Array.ConvertAll(aDDSourceData, x => (DrawDataDirectX)x);
            DrawDataDirectX[] aDD = Array.ConvertAll(aDDData, x => (DrawDataDirectX)x);

            // The loop runs over the source length but writes into an array of aDDData's length,
            // so aDDData needs at least as many entries as the source.
            int count = aDDSourceData.Length;

            int white = ElvaRo.RenderingDefinitions.ColorRD.White.ToArgb();
            for (int i = 0; i < count; i++)
            {
                aDD[i] = new DrawDataDirectX(this);
                aDD[i].Type = aDDSource[i].Type;

                // Line vertices carry only positions. The other vertex kinds have their color
                // replaced by white, while positions, RHW and texture coordinates are kept.
                if (aDDSource[i].DxLineVertices != null)
                {
                    SharpDX.Mathematics.Interop.RawVector2[] primVert = aDDSource[i].DxLineVertices;
                    int vertCount = primVert.Length;
                    aDD[i].DxLineVertices = new SharpDX.Mathematics.Interop.RawVector2[vertCount];
                    SharpDX.Mathematics.Interop.RawVector2[] primVertUpdated = aDD[i].DxLineVertices;
                    for (int j = 0; j < vertCount; j++)
                    {
                        primVertUpdated[j].X = primVert[j].X;
                        primVertUpdated[j].Y = primVert[j].Y;
                    }
                    aDD[i].DxLineVertices = primVertUpdated;
                }
                else if (aDDSource[i].FastPrimitiveVertices != null)
                {
                    FastColored2DVertexDirectX[] primVert = aDDSource[i].FastPrimitiveVertices;
                    int vertCount = primVert.Length;
                    aDD[i].FastPrimitiveVertices = new FastColored2DVertexDirectX[vertCount];
                    FastColored2DVertexDirectX[] primVertUpdated = aDD[i].FastPrimitiveVertices;
                    for (int j = 0; j < vertCount; j++)
                    {
                        primVertUpdated[j].Color = white;
                        primVertUpdated[j].X = primVert[j].X;
                        primVertUpdated[j].Y = primVert[j].Y;
                    }
                    aDD[i].FastPrimitiveVertices = primVertUpdated;
                }
                else if (aDDSource[i].PrimitiveVertices != null)
                {
                    Colored2DVertexDirectX[] primVert = aDDSource[i].PrimitiveVertices;
                    int vertCount = primVert.Length;
                    aDD[i].PrimitiveVertices = new Colored2DVertexDirectX[vertCount];
                    Colored2DVertexDirectX[] primVertUpdated = aDD[i].PrimitiveVertices;
                    for (int j = 0; j < vertCount; j++)
                    {
                        primVertUpdated[j].Color = white;
                        primVertUpdated[j].RHW = primVert[j].RHW;
                        primVertUpdated[j].X = primVert[j].X;
                        primVertUpdated[j].Y = primVert[j].Y;
                        primVertUpdated[j].Z = primVert[j].Z;
                    }
                    aDD[i].PrimitiveVertices = primVertUpdated;
                }
                else if (aDDSource[i].TextureVertices != null)
                {
                    TransformedColoredTextured[] primVert = aDDSource[i].TextureVertices;
                    int vertCount = primVert.Length;
                    aDD[i].TextureVertices = new TransformedColoredTextured[vertCount];
                    TransformedColoredTextured[] primVertUpdated = aDD[i].TextureVertices;
                    for (int j = 0; j < vertCount; j++)
                    {
                        primVertUpdated[j].Color = white;
                        primVertUpdated[j].Tu = primVert[j].Tu;
                        primVertUpdated[j].Tv = primVert[j].Tv;
                        primVertUpdated[j].X = primVert[j].X;
                        primVertUpdated[j].Y = primVert[j].Y;
                        primVertUpdated[j].Z = primVert[j].Z;
                    }
                    aDD[i].TextureVertices = primVertUpdated;
                }
            }

            // aDDData now refers to the newly built array; the draw data that it held before are
            // not disposed here.
            aDDData = aDD;
        }
        #endregion RenderingEngine
    }
}

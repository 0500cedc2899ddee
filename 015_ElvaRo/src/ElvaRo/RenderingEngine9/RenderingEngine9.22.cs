/*
 * Builds Direct3D 9 draw data for a surface series sampled on a grid of world positions, as a
 * filled triangle mesh and as a wireframe of grid lines. The mesh path picks a vertex format from
 * the fill style, fills vertices row by row from aGridCoordsW[column][row], builds or reuses the
 * index list, computes normals, and can expand the mesh to non-indexed triangles and upload it to
 * vertex and index buffers. Cached draw data, cached grid sizes and buffers pass between calls
 * through the caller's ref arguments. The wireframe path emits one segment for each pair of
 * neighbouring grid points. The private MakeLineDrawData3D overload turns per-vertex values into
 * value vertices by passing each vertex index through the colour channel.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Drawing;

using SharpDX;

using SharpDX.DXGI;
using SharpDX.Direct3D9;

using LanneRen3DInitializer;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.RenderingEngine9
{
    partial class RenderingEngine9
    {
        /// <summary>
        /// When true, the surface's texture coordinates stop at the maxima that
        /// TextureCoordinateMaxForNonPow2 returns for the bitmap's pixel size, instead of at 1.
        /// </summary>
        internal bool m_bRequirePowerOf2TextureSize = false;

        [NonSerialized] //not serializable to ensure serialized properties are there and not calculated automatically
        internal IndexBufferFormat m_indexBufferFormat;


        /// <summary>
        /// Makes surface series drawdata. Does not make lighting calculations though!
        /// </summary>
        /// <param name="vertexCount">Vertex count, including possible skirt vertices</param>
        /// <param name="bUseTriangleStrip"> [OBSOLETE - unused parameter]</param>
        public override void MakeSurfaceSeriesDrawData3D(ref DrawData dd, ref DrawData ddSCache, SurfaceFillStyle fillStyle, int vertexCount,
            ColorRD baseColor, IBitmapData image, int imageAlpha, bool bitmapFlipH, bool bitmapFlipV,
            int vertexCols, int vertexRows, ref Vector3[][] aGridCoordsW, ref int[] aSurfacePointColors, Vector2[][] aTextureVectors,
            int triangleCount, bool useVertexBuffers, 
            ref int cacheSurfaceSizeX, ref int cacheSurfaceSizeZ, ref int sizeX, ref int sizeZ,
            bool primarySurfaceSideLit, bool zAxisReversed, bool suppressLighting, bool useIndexedTriangleList, bool isSmoothShading, bool bUseTriangleStrip,
            ref object vbStaticSurface, ref object ibStaticSurface, ref DrawDataType3D staticSurfaceDrawDataType, float[,] values)
        {
            // The caller's draw data object is reused when it is already a DrawData3DDirectX, so
            // its vertex arrays can be kept if their length still matches. Otherwise a new object
            // is created and written back through dd.
            DrawData3DDirectX drawData = null;
            if (dd is DrawData3DDirectX)
                drawData = dd as DrawData3DDirectX;
            else
            {
                drawData = new DrawData3DDirectX(this);

                // This is the default type for a new object. The fill-style branches below change
                // it to the textured or value type where they need to.
                drawData.Type = DrawDataType3D.TriangleListPrimitives;
                dd = drawData;
            }
            // These are the numbers of grid cells across and down. Each cell becomes two
            // triangles, so a 3×2 vertex grid has 2×1 cells and 4 triangles.
            int rows1 = vertexRows-1;
            int cols1 = vertexCols-1;

            bool isTextured = false;

            ushort[] cacheSurfaceIndicesShort = null;
            uint[] cacheSurfaceIndices = null;

            // The cache source is the separate cache object when one is given. Otherwise the
            // working object acts as its own cache.
            DrawData3DDirectX cachedDD = null;
            if (ddSCache is DrawData3DDirectX)
                cachedDD = ddSCache as DrawData3DDirectX;
            else
                cachedDD = drawData;

            // The cached index arrays are captured here, before any rebuild, so the reuse branch
            // below can hand the same arrays to the new draw data.
            if (cachedDD != null)
            {
                cacheSurfaceIndicesShort = cachedDD.Indices16;
                cacheSurfaceIndices = cachedDD.Indices32;
            }

            // A bitmap fill needs textured vertices. The coloured vertex array is dropped so that
            // only one vertex format stays set on the object.
            if (fillStyle == ElvaRo.RenderingEngine.RenderingEngineBase.SurfaceFillStyle.Bitmap)
            {
                drawData.PrimitiveVerticesWithNormals = null;

                // The vertex array is reallocated only when its length differs from vertexCount,
                // so repeated calls with the same grid reuse the array.
                if (drawData.PositionNormalTextured == null || drawData.PositionNormalTextured.Length != vertexCount)
                    drawData.PositionNormalTextured = new PositionNormalTextured[vertexCount];

                drawData.Type = DrawDataType3D.TexturedTriangleListPrimitives;
                isTextured = true;
            }
            else if (fillStyle == SurfaceFillStyle.PalettedByY || fillStyle == SurfaceFillStyle.None ||
                fillStyle == SurfaceFillStyle.Toned || fillStyle == SurfaceFillStyle.FromSurfacePoints)
            {
                // These fill styles use coloured vertices. Every vertex gets the base colour
                // first, and the FromSurfacePoints style overwrites it per vertex further down.
                drawData.PositionNormalTextured = null;

                if (drawData.PrimitiveVerticesWithNormals == null || drawData.PrimitiveVerticesWithNormals.Length != vertexCount)
                    drawData.PrimitiveVerticesWithNormals = new PositionNormalColored[vertexCount];
                int baseColorC = baseColor.ToArgb();

                if (!isTextured)
                {
                    for (int i = 0; i < vertexCount; i++)
                    {
                        drawData.PrimitiveVerticesWithNormals[i].Color = baseColorC;
                    }
                }
            }

            // When set, each vertex takes its colour from aSurfacePointColors at its row-major
            // index, ir * vertexCols + ic.
            bool colorFlag = fillStyle == SurfaceFillStyle.FromSurfacePoints;
            // Vertices are stored row-major: ptIndx runs 0..vertexCount-1 as rows advance in the
            // outer loop and columns in the inner loop. aGridCoordsW, however, is indexed
            // [column][row].
            int ptIndx = 0;

            if (isTextured)
            {
                // The texture coordinate range defaults to 0..1. With power-of-two textures, the
                // bitmap's size sets a smaller maximum in each direction.
                float tCoordMaxX = 1, tCoordMaxY = 1;
                if (m_bRequirePowerOf2TextureSize)
                {
                    ElvaRo.RenderingDefinitions.SizeFloat size = image.GetSize();
                    RenderingEngine.RenderingEngineBase.TextureCoordinateMaxForNonPow2((int)size.Width, (int)size.Height,
                        out tCoordMaxX, out tCoordMaxY);
                }

                // This is the step in U for each grid column. For example, with 5 columns and
                // tCoordMaxX = 1, uSize = 0.25, so column 1 gets U = 0.25, or 0.75 when flipped
                // horizontally.
                float uSize = tCoordMaxX / (vertexCols - 1);
                float vSize = tCoordMaxY / (vertexRows - 1);

                // The four branches differ only in how U and V are mirrored. U is reversed when
                // revX is set. V runs from tCoordMaxY down to 0 when revZ is false, and from 0 up
                // when revZ is true.
                bool revX = bitmapFlipH;
                bool revZ = bitmapFlipV;

                // Horizontal and vertical flip together: U is mirrored and V increases with the
                // row.
                if (revX && revZ)
                {
                    for (int ir = 0; ir < vertexRows; ir++)
                    {
                        for (int ic = 0; ic < vertexCols; ic++)
                        {
                            drawData.PositionNormalTextured[ptIndx].Position = aGridCoordsW[ic][ir];

                            if (aTextureVectors != null)
                            {
                                // Supplied texture vectors are mirrored about 1, not about
                                // tCoordMaxX, and their V is used as given in this branch.
                                drawData.PositionNormalTextured[ptIndx].Tuv.X = 1 - aTextureVectors[ic][ir].X;
                                drawData.PositionNormalTextured[ptIndx].Tuv.Y = aTextureVectors[ic][ir].Y;
                            }
                            else
                            {
                                drawData.PositionNormalTextured[ptIndx].Tuv.X = tCoordMaxX - ic * uSize;
                                drawData.PositionNormalTextured[ptIndx].Tuv.Y = ir * vSize;
                            }

                            ptIndx++;
                        }
                    }
                }
                else if (revX && !revZ)
                {
                    for (int ir = 0; ir < vertexRows; ir++)
                    {
                        for (int ic = 0; ic < vertexCols; ic++)
                        {
                            drawData.PositionNormalTextured[ptIndx].Position = aGridCoordsW[ic][ir];

                            if (aTextureVectors != null)
                            {
                                drawData.PositionNormalTextured[ptIndx].Tuv.X = 1 - aTextureVectors[ic][ir].X;
                                drawData.PositionNormalTextured[ptIndx].Tuv.Y = 1 - aTextureVectors[ic][ir].Y;
                            }
                            else
                            {
                                drawData.PositionNormalTextured[ptIndx].Tuv.X = tCoordMaxX - ic * uSize;
                                drawData.PositionNormalTextured[ptIndx].Tuv.Y = tCoordMaxY - ir * vSize;
                            }

                            ptIndx++;
                        }
                    }
                }
                else if (!revX && revZ)
                {
                    for (int ir = 0; ir < vertexRows; ir++)
                    {
                        for (int ic = 0; ic < vertexCols; ic++)
                        {
                            drawData.PositionNormalTextured[ptIndx].Position = aGridCoordsW[ic][ir];

                            if (aTextureVectors != null)
                            {
                                drawData.PositionNormalTextured[ptIndx].Tuv.X = aTextureVectors[ic][ir].X;
                                drawData.PositionNormalTextured[ptIndx].Tuv.Y = aTextureVectors[ic][ir].Y;
                            }
                            else
                            {
                                drawData.PositionNormalTextured[ptIndx].Tuv.X = ic * uSize;
                                drawData.PositionNormalTextured[ptIndx].Tuv.Y = ir * vSize;
                            }

                            ptIndx++;
                        }
                    }
                }
                else
                {
                    for (int ir = 0; ir < vertexRows; ir++)
                    {
                        for (int ic = 0; ic < vertexCols; ic++)
                        {
                            drawData.PositionNormalTextured[ptIndx].Position = aGridCoordsW[ic][ir];

                            if (aTextureVectors != null)
                            {
                                drawData.PositionNormalTextured[ptIndx].Tuv.X = aTextureVectors[ic][ir].X;
                                drawData.PositionNormalTextured[ptIndx].Tuv.Y = 1 - aTextureVectors[ic][ir].Y;
                            }
                            else
                            {
                                drawData.PositionNormalTextured[ptIndx].Tuv.X = ic * uSize;
                                drawData.PositionNormalTextured[ptIndx].Tuv.Y = tCoordMaxY - ir * vSize;
                            }

                            ptIndx++;
                        }
                    }
                }
            }
            else
            {
                // Value-paletted surfaces store one scalar per vertex, taken from values[column,
                // row], instead of a colour. Both other vertex arrays are cleared so the value
                // array is the only one left.
                if (fillStyle == SurfaceFillStyle.PalettedByValue)
                {
                    drawData.PositionNormalTextured = null;
                    drawData.PrimitiveVerticesWithNormals = null;

                    drawData.Type = DrawDataType3D.TriangleListPrimitivesValue;

                    if (drawData.PositionNormalValue == null || drawData.PositionNormalValue.Length != vertexCount)
                        drawData.PositionNormalValue = new PositionNormalValue[vertexCount];
                    if (!isTextured)
                    {
                        for (int ir = 0; ir < vertexRows; ir++)
                        {
                            for (int ic = 0; ic < vertexCols; ic++)
                            {
                                drawData.PositionNormalValue[ptIndx].Value = values[ic, ir];
                                drawData.PositionNormalValue[ptIndx++].Position = aGridCoordsW[ic][ir];
                            }
                        }
                    }
                }
                else
                {
                    // This covers the coloured fill styles: positions are copied, and colours are
                    // replaced only for the FromSurfacePoints style.
                    for (int ir = 0; ir < vertexRows; ir++)
                    {
                        for (int ic = 0; ic < vertexCols; ic++)
                        {
                            drawData.PrimitiveVerticesWithNormals[ptIndx].Position = aGridCoordsW[ic][ir];
                            if (colorFlag)
                                drawData.PrimitiveVerticesWithNormals[ptIndx].Color = aSurfacePointColors[ptIndx];
                            ptIndx++;
                        }
                    }
                }
            }

            // The old index data is reused only when all of these hold: a cache object exists, the
            // grid size is unchanged since the last rebuild, the stored index buffer is still
            // alive, and the mesh stays indexed. A cache object without any index array forces a
            // rebuild as well.
            IndexBuffer ibSurface = ibStaticSurface as IndexBuffer;
            bool useCachedSurface =
                cachedDD != null &&
                cacheSurfaceSizeX == sizeX &&
                cacheSurfaceSizeZ == sizeZ &&
                ibSurface != null && !ibSurface.IsDisposed &&
                useIndexedTriangleList;
            if (cachedDD != null)
            {
                if (cachedDD.Indices16 == null && cachedDD.Indices32 == null)
                    useCachedSurface = false;
            }

            if (!useCachedSurface)
            {
                // The array holds triangleCount × 3 entries, while the loop writes 6 entries for
                // each cell. triangleCount must therefore be at least 2 × rows1 × cols1, and any
                // extra entries stay zero.
                int indexCount = triangleCount * 3;
                uint[] aIndx32 = new uint[indexCount];

                int ii = 0;
                for (int ir = 0; ir < rows1; ir++)
                {
                    for (int ic = 0; ic < cols1; ic++)
                    {
                        // Each cell with top-left vertex a gives triangles (a, a+1, a+cols) and
                        // (a+cols, a+1, a+cols+1), so the winding is the same for both. For
                        // example, with 3 columns, cell (0,0) gives 0,1,3 and 3,1,4.
                        aIndx32[ii] = (uint)(ir * vertexCols + ic);
                        aIndx32[ii+1] = (uint)(ir * vertexCols + ic+1);
                        aIndx32[ii+2] = (uint)((ir+1) * vertexCols + ic);

                        aIndx32[ii + 3] = aIndx32[ii+2];
                        aIndx32[ii + 4] = aIndx32[ii+1];
                        aIndx32[ii + 5] = (uint)((ir + 1) * vertexCols + ic+1);
                        ii += 6;
                    }
                }

                // Only one index width is written to the draw data, chosen by m_indexBufferFormat.
                if (m_indexBufferFormat == IndexBufferFormat.Format32)
                    drawData.Indices32 = aIndx32;
                else
                    drawData.Indices16 = ConvertIndices32To16(aIndx32);

                // The cache sizes are recorded only after a rebuild, so the next call with the
                // same sizeX/sizeZ can take the reuse path.
                cacheSurfaceSizeX = sizeX;
                cacheSurfaceSizeZ = sizeZ;
            }
            else
            {
                // On reuse, both index arrays captured from the cache object at entry are
                // assigned, whichever width they hold.
                drawData.Indices16 = cacheSurfaceIndicesShort;
                drawData.Indices32 = cacheSurfaceIndices;
            }

            // This decides which side of the surface faces the light. It starts as the inverse of
            // primarySurfaceSideLit and flips again for a reversed Z axis: with
            // primarySurfaceSideLit true, sideLit is false, or true when zAxisReversed.
            bool sideLit = !primarySurfaceSideLit;
            if (zAxisReversed)
                sideLit = !sideLit;

            // Averaged normals are computed on the shared indexed vertices, for indexed meshes or
            // for smooth shading. In the smooth case they are computed before the expansion below,
            // so the duplicated vertices inherit smooth normals.
            if (!suppressLighting && (useIndexedTriangleList || isSmoothShading))
            {
                uint[] indices32 = drawData.Indices32;
                // The normal routine takes 32-bit indices, so 16-bit data is widened first.
                if (m_indexBufferFormat == IndexBufferFormat.Format16)
                    indices32 = ConvertIndices16To32(drawData.Indices16);

                if (isTextured)
                    CalculateAvgNormalsForIndexedTriangleList(drawData.PositionNormalTextured, indices32, sideLit);
                else if (drawData.PrimitiveVerticesWithNormals != null)
                    CalculateAvgNormalsForIndexedTriangleList(drawData.PrimitiveVerticesWithNormals, indices32, sideLit);
                else if (drawData.PositionNormalValue != null)
                    CalculateAvgNormalsForIndexedTriangleList(drawData.PositionNormalValue, indices32, sideLit);
            }

            // Convert to non-indexed primitive lists, if needed.
            if (!useIndexedTriangleList)
            {
                // The expansion may return a different object, so drawData is reassigned. From
                // here on, the cache and ref outputs point to the expanded data.
                drawData = (DrawData3DDirectX)ConvertIndexedTriangleListToNonIndexedTriangleList(drawData);

                // Flat shading computes one normal per triangle on the expanded vertices, because
                // those vertices are no longer shared between triangles.
                if (!isSmoothShading && !suppressLighting)
                {
                    if (isTextured)
                        CalculateNormalsPositionNormalTextured(drawData.PositionNormalTextured, sideLit);
                    else if (drawData.PrimitiveVerticesWithNormals != null)
                        CalculateNormalsForNonIndexedTriangleList(drawData.PrimitiveVerticesWithNormals, sideLit);
                    else if (drawData.PositionNormalValue != null)
                        CalculateNormalsForNonIndexedTriangleList(drawData.PositionNormalValue, sideLit);
                }
            }

            // The previous cache object is released when it is not the object being returned. The
            // object returned here then becomes the cache, the result and the working draw data
            // for the next call.
            if (cachedDD != drawData)
                DrawData.Dispose(cachedDD);
            cachedDD = drawData;
            ddSCache = drawData;
            dd = drawData;

            if (useVertexBuffers)
            {
                // The vertex buffer is refilled on every call because positions, colours or values
                // may have changed. The returned buffer is kept both on the draw data and in the
                // caller's static slot.
                vbStaticSurface = drawData.vertexBuffer = StoreVertexBufferDataFrom3DVertices(vbStaticSurface, drawData, false) as VertexBufferExt;
                // The index buffer is rewritten only when the indices were rebuilt or the draw
                // data has no index buffer yet. Otherwise the one already stored stays in use.
                if (!useCachedSurface || drawData.vertexIndexs == null)
                    ibStaticSurface = drawData.vertexIndexs = StoreIndexBufferDataFromIndices(ibStaticSurface, drawData, false) as IndexBufferExt;
                // Only textured meshes keep a distinct static type. Value meshes are reported as
                // plain triangle lists here.
                if (drawData.Type == DrawDataType3D.TexturedTriangleListPrimitives)
                    staticSurfaceDrawDataType = DrawDataType3D.TexturedTriangleListPrimitives;
                else 
                    staticSurfaceDrawDataType = DrawDataType3D.TriangleListPrimitives;
            }
        }



        #region WireFrame

        /// <summary>
        /// Makes wireframe drawdata.
        /// </summary>
        public override void MakeSurfaceSeriesWireFrameDrawData3D(int vertexCols, int vertexRows, ref DrawData ddWireframe, ref Vector3[][] aGridCoordsW, ref int[] aSurfacePointColors,
            LineOptimization lineOptimization, int lineColor, float lineWidth, LinePattern linePattern, int linePatternScale, 
            SharpDX.Vector3 wireframeOffset, bool wireframeSourcePointColors, bool wireframeValuePointColors, float[,] values)
        {
            // The caller's wireframe object is reused when it has the Direct3D type. Otherwise a
            // new object is created and stored in ddWireframe.
            DrawData3DDirectX drawData = null;
            if (ddWireframe is DrawData3DDirectX)
                drawData = ddWireframe as DrawData3DDirectX;
            else
            {
                drawData = new DrawData3DDirectX(this);
                ddWireframe = drawData;
            }

            // Below the highest quality, segment endpoints are collected into plain arrays and the
            // geometry is built by MakeLineDrawData3D. The highest-quality branch writes line or
            // dash vertices straight into the draw data.
            if (lineOptimization != RenderingDefinitions.LineOptimization.HighestQuality)
            {
                Vector3 vec3;

                // This counts segments: a horizontal segment for each neighbouring pair within a
                // row and a vertical one for each pair within a column. For a 3×2 grid that is 2×2
                // + 3×1 = 7 segments, giving 14 endpoints.
                int lineVertexCount = vertexRows * (vertexCols - 1) + vertexCols * (vertexRows - 1);

                int lineVertexIndx = 0;
                Vector3[] aWireframeVertices = new Vector3[lineVertexCount * 2];
                float[] aWireframeVertexValues = null;
                ColorRD[] aWireframeVertexColors = null;
                // At most one per-endpoint array is allocated. Value colouring takes precedence
                // over source-point colouring, and with neither, a single line colour is used.
                if (wireframeValuePointColors)
                    aWireframeVertexValues = new float[lineVertexCount * 2];
                else if (wireframeSourcePointColors)
                    aWireframeVertexColors = new ElvaRo.RenderingDefinitions.ColorRD[lineVertexCount * 2];

                for (int ir = 0; ir < vertexRows; ir++)
                {
                    for (int ic = 0; ic < vertexCols; ic++)
                    {
                        // Each grid point starts a horizontal segment to the next column, except
                        // in the last column, and a vertical segment to the next row, except in
                        // the last row. Every endpoint is shifted by wireframeOffset.
                        if (ic < vertexCols - 1)
                        {
                            if (wireframeValuePointColors)
                                aWireframeVertexValues[lineVertexIndx] = values[ic, ir];
                            else if (wireframeSourcePointColors)
                                aWireframeVertexColors[lineVertexIndx] = ColorRD.FromArgb(aSurfacePointColors[ic + ir * vertexCols]);

                            vec3 = aGridCoordsW[ic][ir];
                            aWireframeVertices[lineVertexIndx].X = vec3.X + wireframeOffset.X;
                            aWireframeVertices[lineVertexIndx].Y = vec3.Y + wireframeOffset.Y;
                            aWireframeVertices[lineVertexIndx].Z = vec3.Z + wireframeOffset.Z;

                            if (wireframeValuePointColors)
                                aWireframeVertexValues[lineVertexIndx + 1] = values[ic + 1, ir];
                            else if (wireframeSourcePointColors)
                                aWireframeVertexColors[lineVertexIndx + 1] = ColorRD.FromArgb(aSurfacePointColors[ic + 1 + ir * vertexCols]);

                            vec3 = aGridCoordsW[ic + 1][ir];
                            aWireframeVertices[lineVertexIndx + 1].X = vec3.X + wireframeOffset.X;
                            aWireframeVertices[lineVertexIndx + 1].Y = vec3.Y + wireframeOffset.Y;
                            aWireframeVertices[lineVertexIndx + 1].Z = vec3.Z + wireframeOffset.Z;

                            lineVertexIndx += 2;
                        }
                        if (ir < vertexRows - 1)
                        {
                            if (wireframeValuePointColors)
                                aWireframeVertexValues[lineVertexIndx] = values[ic, ir];
                            else if (wireframeSourcePointColors)
                                aWireframeVertexColors[lineVertexIndx] = ColorRD.FromArgb(aSurfacePointColors[ic + ir * vertexCols]);

                            vec3 = aGridCoordsW[ic][ir];
                            aWireframeVertices[lineVertexIndx].X = vec3.X + wireframeOffset.X;
                            aWireframeVertices[lineVertexIndx].Y = vec3.Y + wireframeOffset.Y;
                            aWireframeVertices[lineVertexIndx].Z = vec3.Z + wireframeOffset.Z;

                            if (wireframeValuePointColors)
                                aWireframeVertexValues[lineVertexIndx + 1] = values[ic, ir + 1];
                            else if (wireframeSourcePointColors)
                                aWireframeVertexColors[lineVertexIndx + 1] = ColorRD.FromArgb(aSurfacePointColors[ic + (ir + 1) * vertexCols]);

                            vec3 = aGridCoordsW[ic][ir + 1];
                            aWireframeVertices[lineVertexIndx + 1].X = vec3.X + wireframeOffset.X;
                            aWireframeVertices[lineVertexIndx + 1].Y = vec3.Y + wireframeOffset.Y;
                            aWireframeVertices[lineVertexIndx + 1].Z = vec3.Z + wireframeOffset.Z;

                            lineVertexIndx += 2;
                        }
                    }
                }

                // The old wireframe draw data is disposed before it is replaced, because
                // MakeLineDrawData3D returns a new object that becomes ddWireframe.
                RenderingEngineBase.DisposeItem(ref ddWireframe);
                if (wireframeValuePointColors)
                    ddWireframe = MakeLineDrawData3D(aWireframeVertices, true, lineWidth, lineOptimization, linePattern, linePatternScale, LineAntialias.Normal, aWireframeVertexValues);
                else if (wireframeSourcePointColors)
                {
                    ddWireframe = MakeLineDrawData3D(aWireframeVertices, true, lineWidth, lineOptimization, linePattern, linePatternScale,
                        LineAntialias.Normal, aWireframeVertexColors, LineJointMitering.Mitered);
                }
                else
                    ddWireframe = MakeLineDrawData3D(aWireframeVertices, true, lineWidth, lineOptimization, linePattern, linePatternScale, LineAntialias.Normal, ElvaRo.RenderingDefinitions.ColorRD.FromArgb(lineColor), LineJointMitering.Mitered);
            }
            else
            {
                // The segment count is the same as in the branch above. Solid lines need exactly
                // two vertices per segment, while patterned lines can produce more.
                int lineCount = vertexRows * (vertexCols - 1) + vertexCols * (vertexRows - 1);

                drawData.LinePattern = linePattern;
                drawData.LinePatternScale = linePatternScale;
                drawData.LineAntiAliasing = LineAntialias.Normal;
                drawData.LineWidth = lineWidth;
                // Small dots use dash list types, with a value variant when colouring by value.
                // Every other pattern is drawn as a line list.
                if (linePattern == LinePattern.SmallDot)
                {
                    drawData.Type = wireframeValuePointColors ? DrawDataType3D.DashListPrimitivesValue : DrawDataType3D.DashListPrimitives;
                }
                else
                    drawData.Type = DrawDataType3D.LineListPrimitives;

                if (wireframeValuePointColors)
                {
                    int vertexIndex = 0;
                    Vector3 vec;
                    // For solid lines, each segment writes its two endpoints with their own grid
                    // values, so the value varies along the line between them.
                    if (linePattern == LinePattern.Solid)
                    {
                        drawData.PrimitiveVerticesValue = new PositionValue[lineCount * 2];
                        for (int ir = 0; ir < vertexRows; ir++)
                        {
                            for (int ic = 0; ic < vertexCols; ic++)
                            {
                                if (ic < vertexCols - 1)
                                {
                                    vec = aGridCoordsW[ic][ir];
                                    drawData.PrimitiveVerticesValue[vertexIndex].X = vec.X + wireframeOffset.X;
                                    drawData.PrimitiveVerticesValue[vertexIndex].Y = vec.Y + wireframeOffset.Y;
                                    drawData.PrimitiveVerticesValue[vertexIndex].Z = vec.Z + wireframeOffset.Z;
                                    drawData.PrimitiveVerticesValue[vertexIndex++].Value = values[ic, ir];

                                    vec = aGridCoordsW[ic + 1][ir];
                                    drawData.PrimitiveVerticesValue[vertexIndex].X = vec.X + wireframeOffset.X;
                                    drawData.PrimitiveVerticesValue[vertexIndex].Y = vec.Y + wireframeOffset.Y;
                                    drawData.PrimitiveVerticesValue[vertexIndex].Z = vec.Z + wireframeOffset.Z;
                                    drawData.PrimitiveVerticesValue[vertexIndex++].Value = values[ic + 1, ir];
                                }
                                if (ir < vertexRows - 1)
                                {
                                    vec = aGridCoordsW[ic][ir];
                                    drawData.PrimitiveVerticesValue[vertexIndex].X = vec.X + wireframeOffset.X;
                                    drawData.PrimitiveVerticesValue[vertexIndex].Y = vec.Y + wireframeOffset.Y;
                                    drawData.PrimitiveVerticesValue[vertexIndex].Z = vec.Z + wireframeOffset.Z;
                                    drawData.PrimitiveVerticesValue[vertexIndex++].Value = values[ic, ir];

                                    vec = aGridCoordsW[ic][ir + 1];
                                    drawData.PrimitiveVerticesValue[vertexIndex].X = vec.X + wireframeOffset.X;
                                    drawData.PrimitiveVerticesValue[vertexIndex].Y = vec.Y + wireframeOffset.Y;
                                    drawData.PrimitiveVerticesValue[vertexIndex].Z = vec.Z + wireframeOffset.Z;
                                    drawData.PrimitiveVerticesValue[vertexIndex++].Value = values[ic, ir + 1];
                                }
                            }
                        }
                    }
                    else
                    {
                        // The list starts with room for two dash pairs per segment and grows if
                        // the pattern yields more vertices.
                        List<PositionValue> vList = new List<PositionValue>(lineCount * 2 * 2);

                        Vector3[] aPoints = new Vector3[2];
                        // Dash colours are ignored in this branch. Only the positions of the dash
                        // vertices are used, and the values are interpolated separately below.
                        int[] aColors = { 0, int.MaxValue };

                        for (int ir = 0; ir < vertexRows; ir++)
                        {
                            for (int ic = 0; ic < vertexCols; ic++)
                            {
                                if (ic < vertexCols - 1)
                                {
                                    vec = aGridCoordsW[ic][ir];
                                    Vector3 vec2 = aGridCoordsW[ic + 1][ir];
                                    aPoints[0].X = vec.X + wireframeOffset.X;
                                    aPoints[0].Y = vec.Y + wireframeOffset.Y;
                                    aPoints[0].Z = vec.Z + wireframeOffset.Z;
                                    aPoints[1].X = vec2.X + wireframeOffset.X;
                                    aPoints[1].Y = vec2.Y + wireframeOffset.Y;
                                    aPoints[1].Z = vec2.Z + wireframeOffset.Z;
                                    Vector3ColorInt[] dashVertices = CreatePatterned3DHairLine(aPoints, null, true, linePattern, linePatternScale, aColors);

                                    for (int i = 0; i < dashVertices.Length; i++)
                                    {
                                        // The value is interpolated linearly by vertex index, not
                                        // by distance along the segment. For example, with 4 dash
                                        // vertices between values 10 and 20, they get 10, 13.33,
                                        // 16.67 and 20.
                                        float value = values[ic, ir] + ((float)i / (float)(dashVertices.Length - 1)) * (values[ic + 1, ir] - values[ic, ir]);
                                        vList.Add(new PositionValue(dashVertices[i].Position, value));
                                    }
                                }
                                if (ir < vertexRows - 1)
                                {
                                    vec = aGridCoordsW[ic][ir];
                                    Vector3 vec2 = aGridCoordsW[ic][ir + 1];
                                    aPoints[0].X = vec.X + wireframeOffset.X;
                                    aPoints[0].Y = vec.Y + wireframeOffset.Y;
                                    aPoints[0].Z = vec.Z + wireframeOffset.Z;
                                    aPoints[1].X = vec2.X + wireframeOffset.X;
                                    aPoints[1].Y = vec2.Y + wireframeOffset.Y;
                                    aPoints[1].Z = vec2.Z + wireframeOffset.Z;
                                    Vector3ColorInt[] dashVertices = CreatePatterned3DHairLine(aPoints, null, true, linePattern, linePatternScale, aColors);

                                    for (int i = 0; i < dashVertices.Length; i++)
                                    {
                                        float value = values[ic, ir] + ((float)i / (float)(dashVertices.Length - 1)) * (values[ic, ir + 1] - values[ic, ir]);
                                        vList.Add(new PositionValue(dashVertices[i].Position, value));
                                    }
                                }
                            }
                        }

                        drawData.PrimitiveVerticesValue = vList.ToArray();
                    }
                }
                else
                {
                    int vertexIndex = 0;
                    Vector3 vec;
                    // In the colour variant, each solid segment endpoint takes either its source
                    // point colour, read row-major, or the single line colour.
                    if (linePattern == LinePattern.Solid)
                    {
                        drawData.PrimitiveVertices = new PositionColored[lineCount * 2];
                        for (int ir = 0; ir < vertexRows; ir++)
                        {
                            for (int ic = 0; ic < vertexCols; ic++)
                            {
                                if (ic < vertexCols - 1)
                                {
                                    vec = aGridCoordsW[ic][ir];
                                    drawData.PrimitiveVertices[vertexIndex].X = vec.X + wireframeOffset.X;
                                    drawData.PrimitiveVertices[vertexIndex].Y = vec.Y + wireframeOffset.Y;
                                    drawData.PrimitiveVertices[vertexIndex].Z = vec.Z + wireframeOffset.Z;
                                    if (wireframeSourcePointColors)
                                    {
                                        drawData.PrimitiveVertices[vertexIndex].Color = aSurfacePointColors[ir * vertexCols + ic];
                                    }
                                    else
                                        drawData.PrimitiveVertices[vertexIndex].Color = lineColor;

                                    vec = aGridCoordsW[ic + 1][ir];
                                    drawData.PrimitiveVertices[vertexIndex + 1].X = vec.X + wireframeOffset.X;
                                    drawData.PrimitiveVertices[vertexIndex + 1].Y = vec.Y + wireframeOffset.Y;
                                    drawData.PrimitiveVertices[vertexIndex + 1].Z = vec.Z + wireframeOffset.Z;
                                    if (wireframeSourcePointColors)
                                        drawData.PrimitiveVertices[vertexIndex + 1].Color = aSurfacePointColors[ir * vertexCols + ic + 1];
                                    else
                                        drawData.PrimitiveVertices[vertexIndex + 1].Color = lineColor;

                                    vertexIndex += 2;
                                }
                                if (ir < vertexRows - 1)
                                {
                                    vec = aGridCoordsW[ic][ir];
                                    drawData.PrimitiveVertices[vertexIndex].X = vec.X + wireframeOffset.X;
                                    drawData.PrimitiveVertices[vertexIndex].Y = vec.Y + wireframeOffset.Y;
                                    drawData.PrimitiveVertices[vertexIndex].Z = vec.Z + wireframeOffset.Z;
                                    if (wireframeSourcePointColors)
                                        drawData.PrimitiveVertices[vertexIndex].Color = aSurfacePointColors[ir * vertexCols + ic];
                                    else
                                        drawData.PrimitiveVertices[vertexIndex].Color = lineColor;

                                    vec = aGridCoordsW[ic][ir + 1];
                                    drawData.PrimitiveVertices[vertexIndex + 1].X = vec.X + wireframeOffset.X;
                                    drawData.PrimitiveVertices[vertexIndex + 1].Y = vec.Y + wireframeOffset.Y;
                                    drawData.PrimitiveVertices[vertexIndex + 1].Z = vec.Z + wireframeOffset.Z;
                                    if (wireframeSourcePointColors)
                                        drawData.PrimitiveVertices[vertexIndex + 1].Color = aSurfacePointColors[(ir + 1) * vertexCols + ic];
                                    else
                                        drawData.PrimitiveVertices[vertexIndex + 1].Color = lineColor;
                                    vertexIndex += 2;
                                }
                            }
                        }
                    }
                    else
                    {
                        List<PositionColored> vList = new List<PositionColored>(lineCount * 2 * 2);

                        Vector3[] aPoints = new Vector3[2];
                        // These two slots are overwritten with the segment's endpoint colours
                        // before every call. The pattern routine returns the colour for each dash
                        // vertex.
                        int[] aColors = { 0, 1 };

                        for (int ir = 0; ir < vertexRows; ir++)
                        {
                            for (int ic = 0; ic < vertexCols; ic++)
                            {
                                if (ic < vertexCols - 1)
                                {
                                    vec = aGridCoordsW[ic][ir];
                                    Vector3 vec2 = aGridCoordsW[ic + 1][ir];
                                    aPoints[0].X = vec.X + wireframeOffset.X;
                                    aPoints[0].Y = vec.Y + wireframeOffset.Y;
                                    aPoints[0].Z = vec.Z + wireframeOffset.Z;
                                    aPoints[1].X = vec2.X + wireframeOffset.X;
                                    aPoints[1].Y = vec2.Y + wireframeOffset.Y;
                                    aPoints[1].Z = vec2.Z + wireframeOffset.Z;
                                    if (wireframeSourcePointColors)
                                    {
                                        // The endpoint colours are the source colours of the two
                                        // grid points, so the dash colours come from these two
                                        // values.
                                        aColors[0] = aSurfacePointColors[ir * vertexCols + ic];
                                        aColors[1] = aSurfacePointColors[ir * vertexCols + ic + 1];
                                    }
                                    else
                                    {
                                        aColors[0] = lineColor;
                                        aColors[1] = lineColor;
                                    }
                                    Vector3ColorInt[] dashVertices = CreatePatterned3DHairLine(aPoints, null, true, linePattern, linePatternScale, aColors);
                                    for (int i = 0; i < dashVertices.Length; i++)
                                        vList.Add(new PositionColored(dashVertices[i].Position, dashVertices[i].Color));
                                }
                                if (ir < vertexRows - 1)
                                {
                                    vec = aGridCoordsW[ic][ir];
                                    Vector3 vec2 = aGridCoordsW[ic][ir + 1];
                                    aPoints[0].X = vec.X + wireframeOffset.X;
                                    aPoints[0].Y = vec.Y + wireframeOffset.Y;
                                    aPoints[0].Z = vec.Z + wireframeOffset.Z;
                                    aPoints[1].X = vec2.X + wireframeOffset.X;
                                    aPoints[1].Y = vec2.Y + wireframeOffset.Y;
                                    aPoints[1].Z = vec2.Z + wireframeOffset.Z;
                                    if (wireframeSourcePointColors)
                                    {
                                        aColors[0] = aSurfacePointColors[ir * vertexCols + ic];
                                        aColors[1] = aSurfacePointColors[(ir + 1) * vertexCols + ic];
                                    }
                                    else
                                    {
                                        aColors[0] = lineColor;
                                        aColors[1] = lineColor;
                                    }
                                    Vector3ColorInt[] dashVertices = CreatePatterned3DHairLine(aPoints, null, true, linePattern, linePatternScale, aColors);
                                    for (int i = 0; i < dashVertices.Length; i++)
                                        vList.Add(new PositionColored(dashVertices[i].Position, dashVertices[i].Color));
                                }
                            }
                        }

                        // The patterned vertices collected from all segments replace the vertex
                        // array in one step.
                        drawData.PrimitiveVertices = vList.ToArray();
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// This overload builds value-coloured line geometry on top of the colour overload. Each
        /// input vertex gets its own index as an ARGB integer, so the Color field of every output
        /// vertex tells which input value it belongs to. For example, input vertex 5 is coloured 5,
        /// and any output vertex with Color 5 takes aValues[5].
        /// </summary>
        private DrawData MakeLineDrawData3D(Vector3[] aCoordsW, bool separateLines, float lineWidth,
            LineOptimization lineOptimization, LinePattern linePattern, int linePatternScale, LineAntialias antialias, float[] aValues)
        {
            // The lookup works only if the colour overload copies each input colour unchanged into
            // PrimitiveVerticesWithNormals[].Color, and every such colour indexes aValues.
            ColorRD[] aColors = new ColorRD[aValues.Length];
            for (int i = 0; i < aColors.Length; i++)
                aColors[i] = ColorRD.FromArgb(i);

            DrawData3DDirectX drawData = (DrawData3DDirectX)MakeLineDrawData3D(aCoordsW, separateLines, lineWidth, lineOptimization, linePattern,
                linePatternScale, antialias, aColors, LineJointMitering.Mitered);

            // Positions and normals move into the value vertex array, and each value is looked up
            // through the colour index.
            drawData.PositionNormalValue = new PositionNormalValue[drawData.PrimitiveVerticesWithNormals.Length];
            for (int i = 0; i < drawData.PrimitiveVerticesWithNormals.Length; i++)
            {
                drawData.PositionNormalValue[i].Position.X = drawData.PrimitiveVerticesWithNormals[i].Position.X;
                drawData.PositionNormalValue[i].Position.Y = drawData.PrimitiveVerticesWithNormals[i].Position.Y;
                drawData.PositionNormalValue[i].Position.Z = drawData.PrimitiveVerticesWithNormals[i].Position.Z;
                drawData.PositionNormalValue[i].Normal = drawData.PrimitiveVerticesWithNormals[i].Normal;
                drawData.PositionNormalValue[i].Value = aValues[drawData.PrimitiveVerticesWithNormals[i].Color];
            }
            // The coloured array is cleared so that only the value vertices remain. The data is
            // marked dirty so its vertex buffer is rebuilt from the new array.
            drawData.PrimitiveVerticesWithNormals = null;
            drawData.MarkVertexDataDirty();

            return drawData;
        }
    }

}

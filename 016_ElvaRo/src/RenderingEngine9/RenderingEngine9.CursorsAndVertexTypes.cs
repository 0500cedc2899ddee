using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX.Direct3D9;
using SharpDX.Mathematics.Interop;

namespace ElvaRo.RenderingEngine9
{
    /// <summary>
    /// DirectX9 Rendering engine for LanneRen.
    /// </summary>
    internal partial class RenderingEngine9 : RenderingEngineBase
    {
        #region FastNotColored2DVertex
        #region PatternStatus
        /// <summary>
        /// Status of pattern being processed.
        /// </summary>
        private class PatternStatus
        {
            /// <summary>
            /// Current pattern slot index.
            /// </summary>
            public int iPatternSlotIndex = 0;
            /// <summary>
            /// Current slot pattern length being processed.
            /// </summary>
            public float fProcessedPatternLength = 0;
            /// <summary>
            /// Whether current slot should be drawn. If this is false, nothing should be drawn, and it's just for calculating gaps.
            /// </summary>
            public bool bSlotDrawn = true;
        }
        #endregion

        #endregion

        #region CommonStuff

        #region types

        #region IndexBufferFormat
        /// <summary>
        /// Format of an index buffer. 16bit per index or 32 bit.
        /// </summary>
        internal enum IndexBufferFormat
        {
            /// <summary>
            /// 16 bit per index.
            /// </summary>
            Format16,
            /// <summary>
            /// 32 bit per index.
            /// </summary>
            Format32
        }
        #endregion

        #endregion
        #endregion

        #region STATE MANAGEMENT

        #region SetViewPort
        /// <summary>
        /// Sets the current viewport.
        /// </summary>
        /// <param name="viewPort">Viewport.</param>
        /// <returns>Previous viewport.</returns>
        public override RectangleRD SetViewPort(RectangleRD viewPort)
        {
            // The incoming rectangle is in floats and the device viewport takes integers, so each
            // field is truncated toward zero; a width of 99.9 becomes 99. Depth is always reset to
            // the full 0 to 1 range, whatever the previous viewport held.
            var deviceViewport = new RawViewport();
            deviceViewport.X = (int)viewPort.X;
            deviceViewport.Y = (int)viewPort.Y;
            deviceViewport.Width = (int)viewPort.Width;
            deviceViewport.Height = (int)viewPort.Height;
            deviceViewport.MinDepth = 0.0f;
            deviceViewport.MaxDepth = 1.0f;

            // When no device exists yet, nothing is applied and RectangleRD.Empty is returned, so
            // a caller that restores the "previous" viewport later restores an empty one.
            var previous = RectangleRD.Empty;
            if (m_dxDevice != null)
            {
                // The old viewport is read before the new one is assigned; swapping these two
                // steps would return the new viewport instead of the previous one.
                previous = new RectangleRD(m_dxDevice.Viewport.X, m_dxDevice.Viewport.Y,
                                      m_dxDevice.Viewport.Width, m_dxDevice.Viewport.Height);
                m_dxDevice.Viewport = deviceViewport;
            }
            return previous;
        }
        #endregion

        #endregion



        #region Transformations

        #region TransformDrawData3D
        /// <summary>
        /// Transforms the data.
        /// </summary>
        /// <param name="drawData">Drawing data.</param>
        /// <param name="transformMatrix">Transformation matrix.</param>
        protected override void TransformDrawData3D(DrawData drawData, ref SharpDX.Matrix transformMatrix)
        {
            // Only 3D DirectX draw data is transformed; any other DrawData type passes through
            // unchanged.
            var dd = drawData as DrawData3DDirectX;
            if (dd != null)
            {
                SharpDX.Matrix normalMatrix;
                SharpDX.Matrix.Invert(ref transformMatrix, out normalMatrix);
                normalMatrix = normalMatrix == SharpDX.Matrix.Zero ? transformMatrix : SharpDX.Matrix.Transpose(normalMatrix);
                // The loop runs PrimitiveCount times and indexes every vertex array with the same
                // i, so each array must hold at least PrimitiveCount entries or the access throws.
                for (int i = 0; i < dd.PrimitiveCount; i++)
                {
                    // The null checks are re-evaluated on every iteration but select the same
                    // branch each time: only the first non-null array in this order is
                    // transformed, and any later arrays are left untouched.
                    if (dd.PositionNormalTextured != null)
                    {
                        // Normals go through the inverse transpose of the matrix without its
                        // translation part and are renormalised, so non-uniform scale keeps them
                        // perpendicular to the surface.
                        SharpDX.Vector3.Transform(ref dd.PositionNormalTextured[i].Position, ref transformMatrix, out dd.PositionNormalTextured[i].Position);
                        SharpDX.Vector3.TransformNormal(ref dd.PositionNormalTextured[i].Normal, ref normalMatrix, out dd.PositionNormalTextured[i].Normal);
                        dd.PositionNormalTextured[i].Normal.Normalize();
                    }
                    else if (dd.PositionNormalValue != null)
                    {
                        SharpDX.Vector3.Transform(ref dd.PositionNormalValue[i].Position, ref transformMatrix, out dd.PositionNormalValue[i].Position);
                        SharpDX.Vector3.TransformNormal(ref dd.PositionNormalValue[i].Normal, ref normalMatrix, out dd.PositionNormalValue[i].Normal);
                        dd.PositionNormalValue[i].Normal.Normalize();
                    }
                    else if (dd.PrimitiveVertices != null)
                    {
                        // These vertex types expose separate X, Y and Z fields rather than a
                        // Vector3, so the position is copied into a temporary, transformed, and
                        // written back field by field.
                        SharpDX.Vector3 tmp = new SharpDX.Vector3(dd.PrimitiveVertices[i].X, dd.PrimitiveVertices[i].Y, dd.PrimitiveVertices[i].Z);
                        SharpDX.Vector3.Transform(ref tmp, ref transformMatrix, out tmp);
                        dd.PrimitiveVertices[i].X = tmp.X;
                        dd.PrimitiveVertices[i].Y = tmp.Y;
                        dd.PrimitiveVertices[i].Z = tmp.Z;
                    }
                    else if (dd.PrimitiveVerticesValue != null)
                    {
                        SharpDX.Vector3 tmp = new SharpDX.Vector3(dd.PrimitiveVerticesValue[i].X, dd.PrimitiveVerticesValue[i].Y, dd.PrimitiveVerticesValue[i].Z);
                        SharpDX.Vector3.Transform(ref tmp, ref transformMatrix, out tmp);
                        dd.PrimitiveVerticesValue[i].X = tmp.X;
                        dd.PrimitiveVerticesValue[i].Y = tmp.Y;
                        dd.PrimitiveVerticesValue[i].Z = tmp.Z;
                    }
                    else if (dd.PrimitiveVerticesWithNormals != null)
                    {
                        SharpDX.Vector3.Transform(ref dd.PrimitiveVerticesWithNormals[i].Position, ref transformMatrix, out dd.PrimitiveVerticesWithNormals[i].Position);
                        SharpDX.Vector3.TransformNormal(ref dd.PrimitiveVerticesWithNormals[i].Normal, ref normalMatrix, out dd.PrimitiveVerticesWithNormals[i].Normal);
                        dd.PrimitiveVerticesWithNormals[i].Normal.Normalize();
                    }
                } // for (int i = 0; i < dd.PrimitiveCount; i++)
            } // if (dd != null)
        } // TransformDrawData3D
        #endregion

        #endregion



        #region calculations on Textures

        #region DeleteTexture
        /// <summary>
        /// Removes the texture.
        /// </summary>
        /// <param name="texture">Texture to delete.</param>
        internal delegate void TextureRemovalDelegate(TextureUV texture);
        #endregion

        #endregion

        #region Render Multiseries
        #region UpdateColorOffsetAndFactorConstantBuffers
        /// <summary>
        /// Empty.
        /// </summary>
        /// <param name="colors"></param>
        /// <param name="aaOffsetsAndFactor"></param>
        public override void UpdateColorOffsetAndFactorConstantBuffers(ColorRD[] colors, float[][] aaOffsetsAndFactor)
        {

        }
        #endregion

        #region UpdateMultiSeriesDrawData
        /// <summary>
        /// Empty.
        /// </summary>
        /// <param name="dd"></param>
        /// <param name="aaData"></param>
        /// <param name="aaaBlockData"></param>
        /// <param name="aaaBlockDataDouble"></param>
        /// <param name="properties"></param>
        public override void UpdateMultiSeriesDrawData(ref DrawData dd, double[][,] aaData, float[][][] aaaBlockData, double[][][,] aaaBlockDataDouble, MultiSeriesCommonProperties properties)
        {
        }

        #endregion

        #region RenderMultiSeriesDrawData
        /// <summary>
        /// Empty.
        /// </summary>
        /// <param name="dd">Drawing data.</param>
        /// <param name="properties"></param>
        /// <param name="seriesIndex">Series Index.</param>
        public override void RenderMultiSeriesDrawData(DrawData dd, MultiSeriesCommonProperties properties, int seriesIndex)
        {
        }
        #endregion

        #endregion

        #region OTHER

        #region Render Internal Type Method

        #region Order3DTriangles

        /// <summary>
        /// Order3DTriangles (not yet used).
        /// </summary>
        /// <param name="dd"></param>
        /// <param name="cameraLocation"></param>
        public override void Order3DTriangles(DrawData dd, SharpDX.Vector3 cameraLocation)
        {
        }
        #endregion

        #region RenderWithBlendOIT

        /// <summary>
        /// Empty.
        /// </summary>
        /// <param name="rect">RectangleRD.</param>
        /// <param name="enableOIT">Boolean value indicating whether Order Insensitive Transparency is enabled.</param>
        public override void PrepareRenderWithBlendOIT(RectangleRD rect, bool enableOIT)
        {

        }

        /// <summary>
        /// Empty.
        /// </summary>
        /// <param name="rect">RectangleRD.</param>
        public override void RenderWithBlendOIT(RectangleRD rect)
        {
            
        }
        /// <summary>
        /// Empty.
        /// </summary>
        public override void RestoreFromBlendOITRendering()
        {
            
        }
        #endregion

        #region GetDDType
        /// <summary>
        /// Methods is meant to be used with DrawLinesDirectly method only. 
        /// </summary>
        /// <param name="dd">Draw data.</param>
        /// <returns></returns>
        public override LineDrawDataType GetDDType(DrawData dd)
        {
            // Only DirectX draw data maps to a line type; any other draw data, including null,
            // yields Undefined.
            var ddDirectX = dd as DrawDataDirectX;
            if (ddDirectX != null)
            {
                switch (ddDirectX.Type)
                {
                    case DrawDataType.Dots:
                        return LineDrawDataType.Points;
                    case DrawDataType.LineListPrimitives:
                        return LineDrawDataType.LineList;
                    case DrawDataType.LineStripPrimitives:
                        return LineDrawDataType.LineStrip;
                    case DrawDataType.TriangleListPrimitives:
                        return LineDrawDataType.TriangleList;
                    case DrawDataType.TriangleStripPrimitives:
                        return LineDrawDataType.TriangleStrip;
                   // The DX line types map to the adjacency variants, while both plain and value
                   // triangle lists map to TriangleList.
                   case DrawDataType.LinesDxLine:
                        return LineDrawDataType.LineListWithAdjacency;
                    case DrawDataType.LineStripDxLine:
                        return LineDrawDataType.LineStripWithAdjacency;
                    case DrawDataType.TriangleListPrimitivesValue:
                        return LineDrawDataType.TriangleList;
                    default:
                        return LineDrawDataType.Undefined;
                }
            }
            return LineDrawDataType.Undefined;
        }
        #endregion

        #region UpdateIntensityPolarPartialDrawData
        /// <summary>
        /// Update a specific portion of intensity polar drawing data.
        /// </summary>
        /// <param name="dd">Draw data reference.</param>
        /// <param name="data">Partial z-data to update.</param>
        /// <param name="angleStart">Angle index to start updating from.</param>
        /// <param name="amplitudeStart">Amplitude index to start updating from.</param>
        /// <param name="angleCount">Total number of angle points in the complete dataset.</param>
        /// <param name="amplitudeCount">Total number of amplitude points in the complete dataset.</param>
        public override void UpdateIntensityPolarPartialDrawData(ref DrawData dd, double[,] data, uint angleStart, uint amplitudeStart, uint angleCount, uint amplitudeCount)
        {
            // Unlike the full update, a partial update never creates draw data; a null or
            // non-DirectX argument leaves dd untouched.
            var drawDataDirectX = dd as DrawDataDirectX;
            if (drawDataDirectX == null)
            {
                // Nothing to update if drawData is null or not DirectX data
                return;
            }

            // Dimension 0 of the partial block runs along angle and dimension 1 along amplitude,
            // matching the layout that the full update builds.
            uint partialAngleSize = (uint)data.GetLength(0);
            uint partialAmplitudeSize = (uint)data.GetLength(1);

            // Update the vertices of the corresponding to the partial data
            // Use proper indexing to place the new values in the correct positions in the vertex array
            for (uint a = 0; a < partialAngleSize; ++a)
            {
                for (uint m = 0; m < partialAmplitudeSize; ++m)
                {
                    // The modulo wraps a block that runs past the end back to index 0. With
                    // angleCount 360, angleStart 358 and a block 4 wide, rows 358, 359, 0 and 1
                    // are written. An angleCount or amplitudeCount of 0 throws on division.
                    uint angleIndex = (angleStart + a) % angleCount; // Wrap around if necessary
                    uint amplitudeIndex = (amplitudeStart + m) % amplitudeCount;

                    // Calculate the linear index in vertex array
                    uint linearIndex = angleIndex * amplitudeCount + amplitudeIndex;

                    // Update the Z-value
                    drawDataDirectX.NotColoredPrimitiveVertices[linearIndex].Z = (float)data[a, m];
                }
            }

            // Mark the vertex data as dirty to trigger update on rendering
            drawDataDirectX.MarkVertexDataDirty();
        }
        #endregion

        #region UpdateIntensityPolarDrawData
        /// <summary>
        /// Updates the with intensity data (if the data changes) to draw data.
        /// </summary>
        /// <param name="dd">Draw data.</param>
        /// <param name="data">Data to update.</param>
        public override void UpdateIntensityPolarDrawData(ref DrawData dd, double[,] data)
        {
            // When no DirectX draw data is passed in, a new one is created and written back
            // through the ref parameter, so the caller receives the instance that was filled.
            var drawDataDirectX = dd as DrawDataDirectX;
            if (drawDataDirectX == null)
            {
                drawDataDirectX = new DrawDataDirectX(this);
                dd = drawDataDirectX;
            }
            int width = data.GetLength(0);
            int height = data.GetLength(1);
            // Vertex and index arrays are reallocated only when their length changes. Same-sized
            // data reuses the existing arrays and overwrites every element.
            if (drawDataDirectX.NotColoredPrimitiveVertices == null || drawDataDirectX.NotColoredPrimitiveVertices.Length != width * height)
            {
                drawDataDirectX.NotColoredPrimitiveVertices = new NotColored2DVertexDirectX[width * height];
            }
            // Each cell between neighbouring grid points becomes two triangles of three indices. A
            // 4 by 3 grid gives 3 * 2 cells, so 36 indices. With width or height 1 the count is 0,
            // and with both 0 it becomes 6 while no quads are emitted.
            int indexCount = (width - 1) * (height - 1) * 2 * 3;
            // Only the index array matching the current format is sized and filled; the array for
            // the other format is left as it was.
            if (m_indexBufferFormat == IndexBufferFormat.Format16)
            {
                if (drawDataDirectX.Indices16 == null || drawDataDirectX.Indices16.Length != indexCount)
                {
                    drawDataDirectX.Indices16 = new ushort[indexCount];
                }
            }
            else
            {
                if (drawDataDirectX.Indices32 == null || drawDataDirectX.Indices32.Length != indexCount)
                {
                    drawDataDirectX.Indices32 = new uint[indexCount];
                }
            }
            int q = 0;
            for (uint y = 0; y < height; ++y)
            {
                for (uint x = 0; x < width; ++x)
                {
                    // Vertices are stored column-major by x: vertex (x, y) sits at y + x * height.
                    // For height 3, (2, 1) lands at 7.
                    int i = (int)(y + x * height);

                    // Store the vertex
                    drawDataDirectX.NotColoredPrimitiveVertices[i] = new NotColored2DVertexDirectX(x, y, (float)data[x, y]);

                    // Check if you are at the edge of the matrix
                    if (x < width - 1 && y < height - 1)
                    {
                        // Compute the indices for the 2 triangles that form a square
                        uint quad_0 = (uint)(y + x * height);
                        // quad_0 to quad_3 walk the cell corners (x,y), (x+1,y), (x+1,y+1),
                        // (x,y+1). Both triangles share the diagonal quad_0 to quad_2 and keep the
                        // same winding.
                        uint quad_1 = (uint)(y + (x + 1) * height);
                        uint quad_2 = (uint)(y + 1 + (x + 1) * height);
                        uint quad_3 = (uint)(y + 1 + x * height);

                        // Triangle 1
                        if (m_indexBufferFormat == IndexBufferFormat.Format16)
                        {
                            // In 16-bit format the cast silently wraps any vertex index above
                            // 65535, so grids with more than 65536 vertices produce wrong
                            // triangles unless the 32-bit format is in use.
                            drawDataDirectX.Indices16[q++] = (ushort)quad_0;
                            drawDataDirectX.Indices16[q++] = (ushort)quad_1;
                            drawDataDirectX.Indices16[q++] = (ushort)quad_2;

                            // Triangle 2
                            drawDataDirectX.Indices16[q++] = (ushort)quad_0;
                            drawDataDirectX.Indices16[q++] = (ushort)quad_2;
                            drawDataDirectX.Indices16[q++] = (ushort)quad_3;
                        }
                        else
                        {
                            drawDataDirectX.Indices32[q++] = quad_0;
                            drawDataDirectX.Indices32[q++] = quad_1;
                            drawDataDirectX.Indices32[q++] = quad_2;

                            // Triangle 2
                            drawDataDirectX.Indices32[q++] = quad_0;
                            drawDataDirectX.Indices32[q++] = quad_2;
                            drawDataDirectX.Indices32[q++] = quad_3;
                        }
                    }
                }
            }

            // Vertex data, type and index dirty flag are all set after filling, so the next draw
            // uploads both the new vertices and the new indices as a value triangle list.
            drawDataDirectX.MarkVertexDataDirty();
            drawDataDirectX.Type = DrawDataType.TriangleListPrimitivesValue;
            drawDataDirectX.IndexDataDirty = true;
        }
        #endregion

        #region RenderIntensityPolarDrawData
        /// <summary>
        /// Render.
        /// </summary>
        /// <param name="drawData">Drawing data.</param>
        /// <param name="center">Center point.</param>
        /// <param name="startAngle">Start/min angle.</param>
        /// <param name="angleInc">Angle increment.</param>
        /// <param name="minAmplitude">Min amplitude.</param>
        /// <param name="amplitudeInc">Amplitude increment.</param>
        public override void RenderIntensityPolarDrawData(ref DrawData drawData, PointFloat center, float startAngle, float angleInc, float minAmplitude, float amplitudeInc)
        {
            // Any exception during drawing is swallowed, so a failed draw simply leaves this data
            // unrendered for the frame and is never reported to the caller.
            try
            {
                var dd = drawData as DrawDataDirectX;
                if (dd == null)
                {
                    return;
                }

                // The identity matrix built here is not passed on; DrawWithDrawData is given only
                // the draw data, and the center, angle and amplitude arguments are not read.
                SharpDX.Mathematics.Interop.RawMatrix matrix;
                matrix = new SharpDX.Mathematics.Interop.RawMatrix();
                matrix.M11 = matrix.M22 = matrix.M33 = matrix.M44 = 1;

                DrawWithDrawData(dd);
            }
            catch (Exception)
            {
                // Do nothing, so that draw data is not rendered
            }
        }

        #endregion

        #endregion

        #region Internal methods

        #region Cursor helpers

        #region manage Vector2

        #region CreateBasicCursor
        /// <summary>
        /// Creates the basic line cursor.
        /// </summary>
        /// <param name="centerPoints">Center point.</param>
        /// <param name="shape">Shape of the cursor.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        /// <param name="angle">Angle to create.</param>
        /// <param name="color1">Color.</param>
        /// <returns>Resulting colored DirectX vertices.</returns>
        private FastColored2DVertexDirectX[] CreateBasicCursor(PointFloat[] centerPoints, Shape shape, float width,
                                                               float height, float angle, int color1)
        {
            // Each cursor builder gets its shape offsets and per-offset visibility from the
            // matching Common helper, then passes them to the shared vertex builder.
            SharpDX.Vector2[] aSectorVectors;
            bool[] visible;
            CreateBasicCursorCommon(width, height, angle, out aSectorVectors, out visible);
            return GetFastColored2DVertexFor(centerPoints, shape, aSectorVectors, visible, color1);
        }

        #endregion

        #region CreateTailedCursor
        /// <summary>
        /// Creates the tailed cursor.
        /// </summary>
        /// <param name="centerPoints">Center point.</param>
        /// <param name="shape">Shape of the cursor.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        /// <param name="angle">Angle to create.</param>
        /// <param name="color1">Color.</param>
        /// <returns>Resulting colored DirectX vertices.</returns>
        private FastColored2DVertexDirectX[] CreateTailedCursor(PointFloat[] centerPoints, Shape shape, float width,
                                                                float height, float angle, int color1)
        {
            SharpDX.Vector2[] aSectorVectors;
            bool[] visible;
            CreateTailedCursorCommon(width, height, angle, out aSectorVectors, out visible);
            return GetFastColored2DVertexFor(centerPoints, shape, aSectorVectors, visible, color1);
        }

        #endregion

        #region CreateTailedActiveCursor
        /// <summary>
        /// Creates the tailed active cursor.
        /// </summary>
        /// <param name="centerPoints">Center point.</param>
        /// <param name="shape">Shape of the cursor.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        /// <param name="angle">Angle to create.</param>
        /// <param name="color1">Color.</param>
        /// <returns>Resulting colored DirectX vertices.</returns>
        private FastColored2DVertexDirectX[] CreateTailedActiveCursor(PointFloat[] centerPoints, Shape shape,
                                                                      float width, float height, float angle,
                                                                      int color1)
        {
            SharpDX.Vector2[] aSectorVectors;
            bool[] visible;
            CreateTailedActiveCursorCommon(width, height, angle, out aSectorVectors, out visible);
            return GetFastColored2DVertexFor(centerPoints, shape, aSectorVectors, visible, color1);
        }

        #endregion

        #region CreateBasicActiveCursor
        /// <summary>
        /// Creates the basic active cursor.
        /// </summary>
        /// <param name="centerPoints">Center point.</param>
        /// <param name="shape">Shape of the cursor.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        /// <param name="angle">Angle to create.</param>
        /// <param name="color1">Color.</param>
        /// <returns>Resulting colored DirectX vertices.</returns>
        private FastColored2DVertexDirectX[] CreateBasicActiveCursor(PointFloat[] centerPoints, Shape shape, float width,
                                                                     float height, float angle, int color1)
        {
            SharpDX.Vector2[] aSectorVectors;
            bool[] visible;
            CreateBasicActiveCursorCommon(width, height, angle, out aSectorVectors, out visible);
            return GetFastColored2DVertexFor(centerPoints, shape, aSectorVectors, visible, color1);
        }

        #endregion

        #region CreateHarmonicCursor
        /// <summary>
        /// Creates the harmonic cursor.
        /// </summary>
        /// <param name="centerPoints">Center point.</param>
        /// <param name="shape">Shape of the cursor.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        /// <param name="angle">Angle to create.</param>
        /// <param name="color1">Color.</param>
        /// <returns>Resulting colored DirectX vertices.</returns>
        private FastColored2DVertexDirectX[] CreateHarmonicCursor(PointFloat[] centerPoints, Shape shape, float width,
                                                                  float height, float angle, int color1)
        {
            SharpDX.Vector2[] aSectorVectors;
            bool[] visible;
            CreateHarmonicCursorCommon(width, height, angle, out aSectorVectors, out visible);
            return GetFastColored2DVertexFor(centerPoints, shape, aSectorVectors, visible, color1);
        }

        #endregion

        #region CreateActiveSidebandCursor
        /// <summary>
        /// Creates the active sideband cursor.
        /// </summary>
        /// <param name="centerPoints">Center point.</param>
        /// <param name="shape">Shape of the cursor.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        /// <param name="angle">Angle to create.</param>
        /// <param name="color1">Color.</param>
        /// <returns>Resulting colored DirectX vertices.</returns>
        private FastColored2DVertexDirectX[] CreateActiveSidebandCursor(PointFloat[] centerPoints, Shape shape,
                                                                        float width, float height, float angle,
                                                                        int color1)
        {
            SharpDX.Vector2[] aSectorVectors;
            bool[] visible;
            CreateActiveSidebandCursorCommon(width, height, angle, out aSectorVectors, out visible);
            return GetFastColored2DVertexFor(centerPoints, shape, aSectorVectors, visible, color1);
        }

        #endregion

        #region CreateSidebandCursor
        /// <summary>
        /// Creates the sideband cursor.
        /// </summary>
        /// <param name="centerPoints">Center point.</param>
        /// <param name="shape">Shape of the cursor.</param>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        /// <param name="angle">Angle to create.</param>
        /// <param name="color1">Color.</param>
        /// <returns>Resulting colored DirectX vertices.</returns>
        private FastColored2DVertexDirectX[] CreateSidebandCursor(PointFloat[] centerPoints, Shape shape, float width,
                                                                  float height, float angle, int color1)
        {
            SharpDX.Vector2[] aSectorVectors;
            bool[] visible;
            CreateSidebandCursorCommon(width, height, angle, out aSectorVectors, out visible);
            return GetFastColored2DVertexFor(centerPoints, shape, aSectorVectors, visible, color1);
        }

        #endregion

        #region GetFastColored2DVertexFor

        /// <summary>
        /// Creates a combination of polyline in face of the cursor and possible shape. If there is shape, it is in the center of the polyline. Returns resulting colored DirectX vertices
        /// </summary>
        /// <param name="centerPoints">Center points.</param>
        /// <param name="shape">Shape of the cursor.</param>
        /// <param name="aSectorVectors">Sector vectors.</param>
        /// <param name="isVisible">Visible or not.</param>
        /// <param name="color1">Color.</param>
        /// <returns>Resulting colored DirectX vertices.</returns>
        private static FastColored2DVertexDirectX[] GetFastColored2DVertexFor(PointFloat[] centerPoints, Shape shape, SharpDX.Vector2[] aSectorVectors, bool[] isVisible, int color1)
        {
            // The result holds one copy of the full offset set per center point: 3 centers and 8
            // offsets give 24 vertices, grouped by center.
            int iMainPointCount = centerPoints.Length;
            int iDataArrayItemCount = aSectorVectors.Length;
            int iColor = color1;
            var aResult = new FastColored2DVertexDirectX[iMainPointCount * iDataArrayItemCount];
            int iSectorIndex = 0;
            for (int i = 0; i < iMainPointCount; i++)
            {
                for (int j = 0; j < iDataArrayItemCount; j++)
                {
                    float fX, fY;
                    // Offsets are added without rotation or scaling, so the offset vectors must
                    // already be in final screen units around each center.
                    fX = centerPoints[i].X + (aSectorVectors[j].X);
                    fY = centerPoints[i].Y + (aSectorVectors[j].Y);
                    aResult[iSectorIndex].X = fX;
                    aResult[iSectorIndex].Y = fY;
                    ref var vertex = ref aResult[iSectorIndex];
                    // Hidden offsets still produce a vertex, with TransparentColor, so every
                    // center keeps the same vertex count and stride. isVisible must be at least as
                    // long as aSectorVectors.
                    vertex.Color = isVisible[j] ? iColor : TransparentColor;
                    iSectorIndex++;
                }
            }

            return aResult;
        }

        #endregion
        #endregion

        #endregion
        #endregion
        #endregion

        #region MISC stuff

        #region threaded functions for normal calculations
        #region normals calculumus, threaded procedure
        /// <summary>
        /// Parameters for threaded normals calculations.
        /// </summary>
        internal struct ThreadParamsAvgNormalsForIndexedTriangleList
        {
            /// <summary>
            /// Vertices.
            /// </summary>
            internal PositionNormalColored[] verts;
            /// <summary>
            /// Indices.
            /// </summary>
            internal uint[] indices;
            /// <summary>
            /// Start index.
            /// </summary>
            internal int startIndex;
            /// <summary>
            /// Count of items to process.
            /// </summary>
            internal int countToProcess;
            /// <summary>
            /// If vertical in real, but need to be oriented to opposite side. 
            /// </summary>
            internal bool oppositeDirection;
            /// <summary>
            /// Buffer for storing the averaged normals.
            /// </summary>
            internal SharpDX.Vector3[] normals;
        }
        #endregion

        #region normals calculumus, threaded procedure (textured)
        /// <summary>
        /// Parameters for threaded normals calculations (textured).
        /// </summary>
        internal struct ThreadParamsAvgNormalsForIndexedTriangleListTextured
        {
            /// <summary>
            /// Vertices.
            /// </summary>
            internal PositionNormalTextured[] verts;
            /// <summary>
            /// Indices.
            /// </summary>
            internal uint[] indices;
            /// <summary>
            /// Start index.
            /// </summary>
            internal int startIndex;
            /// <summary>
            /// Count of items to process.
            /// </summary>
            internal int countToProcess;
            /// <summary>
            /// If vertical in real, but need to be oriented to opposite side. 
            /// </summary>
            internal bool oppositeDirection;
            /// <summary>
            /// Buffer for storing the averaged normals.
            /// </summary>
            internal SharpDX.Vector3[] normals;
        }
        #endregion

        #region normals calculumus, threaded procedure (value)
        /// <summary>
        /// Parameters for threaded normals calculations (value).
        /// </summary>
        internal struct ThreadParamsAvgNormalsValueForIndexedTriangleList
        {
            /// <summary>
            /// Vertices.
            /// </summary>
            internal PositionNormalValue[] verts;
            /// <summary>
            /// Indices.
            /// </summary>
            internal uint[] indices;
            /// <summary>
            /// Start index.
            /// </summary>
            internal int startIndex;
            /// <summary>
            /// Count of items to process.
            /// </summary>
            internal int countToProcess;
            /// <summary>
            /// If vertical in real, but need to be oriented to opposite side. 
            /// </summary>
            internal bool oppositeDirection;
            /// <summary>
            /// Buffer for storing the averaged normals.
            /// </summary>
            internal SharpDX.Vector3[] normals;
        }
        #endregion

        #endregion
        #endregion
    }

    #region platform specific structures and declarations

    #region FastColored2DVertexDirectX

    /// <summary>
    /// 2D fast, compact vertex structure.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 12, Pack = 1)]
    internal struct FastColored2DVertexDirectX : RenderingEngineBase.IXYColorContainer
    {
        /// <summary>
        /// X coord.
        /// </summary>
        [FieldOffset(0)]
        public float X;

        /// <summary>
        /// Y coord.
        /// </summary>
        [FieldOffset(4)]
        public float Y;

        /// <summary>
        /// Color of the vertex.
        /// </summary>
        [FieldOffset(8)]
        public int Color;

        /// <summary>
        /// Vertex format.
        /// </summary>
        public static VertexFormat Format = VertexFormat.None;

        /// <summary>
        /// Vertex elements.
        /// </summary>
        public static VertexElement[] VertexElements = new[] {new VertexElement(0, 0,
                                                                        DeclarationType.Float2,
                                                                        DeclarationMethod.Default, DeclarationUsage.PositionTransformed,
                                                                        0),
                                                                  new VertexElement(0, 8, DeclarationType.Color,
                                                                                    DeclarationMethod.Default,
                                                                                    DeclarationUsage.Color, 0), VertexElement.VertexDeclarationEnd};

        /// <summary>
        /// Vertex size in bytes.
        /// </summary>
        public const int StrideSize = 12;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="x">X value.</param>
        /// <param name="y">Y value.</param>
        /// <param name="color">Color value.</param>
        public FastColored2DVertexDirectX(float x, float y, int color)
        {
            // Explicit layout places X at 0, Y at 4 and Color at 8, matching the Float2 and Color
            // elements in VertexElements and the 12-byte StrideSize; changing a field offset
            // requires changing all three.
            X = x;
            Y = y;
            Color = color;
        }

        #region IXYColorContainer Members

        /// <summary>
        /// Explicit interface members let code that works on IXYColorContainer read and write the
        /// public fields. When the struct is accessed through the interface it is boxed, so writes
        /// change the boxed copy only.
        /// </summary>
        float RenderingEngineBase.IXYColorContainer.X
        {
            get { return X; }
            set { X = value; }
        }

        float RenderingEngineBase.IXYColorContainer.Y
        {
            get { return Y; }
            set { Y = value; }
        }

        int RenderingEngineBase.IXYColorContainer.Color
        {
            get { return Color; }
            set { Color = value; }
        }

        #endregion
    }

    #endregion

    #region FastPaletted2DVertexDirectX

    /// <summary>
    /// 2D fast paletted, compact vertex structure.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 12, Pack = 1)]
    internal struct FastPaletted2DVertexDirectX
    {
        /// <summary>
        /// X coord.
        /// </summary>
        [FieldOffset(0)]
        public float X;

        /// <summary>
        /// Y coord.
        /// </summary>
        [FieldOffset(4)]
        public float Y;

        /// <summary>
        /// Value of the vertex.
        /// </summary>
        [FieldOffset(8)]
        public float Value;

        /// <summary>
        /// Vertex format.
        /// </summary>
        public static VertexFormat Format = VertexFormat.None;

        /// <summary>
        /// Vertex elements.
        /// </summary>
        public static VertexElement[] VertexElements = new[] {new VertexElement(0, 0,
                                                                        DeclarationType.Float2,
                                                                        DeclarationMethod.Default, DeclarationUsage.PositionTransformed,
                                                                        0),
                                                                  new VertexElement(0, 8, DeclarationType.Float1,
                                                                                    DeclarationMethod.Default,
                                                                                    DeclarationUsage.Color, 0), VertexElement.VertexDeclarationEnd};

        /// <summary>
        /// Vertex size in bytes.
        /// </summary>
        public const int StrideSize = 12;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="x">X value.</param>
        /// <param name="y">Y value.</param>
        /// <param name="value">Vertex value.</param>
        public FastPaletted2DVertexDirectX(float x, float y, float value)
        {
            // Value is declared as a one-float Color element, so the scalar reaches the pipeline
            // in the colour slot rather than as a packed colour.
            X = x;
            Y = y;
            Value = value;
        }
    }

    #endregion

    #region FastNotColored2DVertexDirectX
    /// <summary>
    /// 2D fast, compact vertex structure, without coloring
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 8, Pack = 1)]
    internal struct FastNotColored2DVertex
    {
        /// <summary>
        /// X coord.
        /// </summary>
        [FieldOffset(0)]
        public float X;

        /// <summary>
        /// Y coord.
        /// </summary>
        [FieldOffset(4)]
        public float Y;

        /// <summary>
        /// Vertex format.
        /// </summary>
        public static VertexFormat Format = VertexFormat.None;

        /// <summary>
        /// Vertex elements.
        /// </summary>
        public static VertexElement[] VertexElements = new[] {new VertexElement(0, 0,
                                                                        DeclarationType.Float2,
                                                                        DeclarationMethod.Default, DeclarationUsage.Position,
                                                                        0), VertexElement.VertexDeclarationEnd};

        /// <summary>
        /// Vertex size in bytes.
        /// </summary>
        public const int StrideSize = 8;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="x">X value.</param>
        /// <param name="y">Y value.</param>
        public FastNotColored2DVertex(float x, float y)
        {
            // This 8-byte vertex is declared with untransformed Position usage, unlike the
            // transformed 2D layouts, so it goes through the transform pipeline.
            X = x;
            Y = y;
        }
    }
    #endregion

    #region Colored2DVertexDirectX

    /// <summary>
    /// 2D vertex for DirectX.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 20, Pack = 1)]
    internal struct Colored2DVertexDirectX
    {
        /// <summary>
        /// X coord.
        /// </summary>
        [FieldOffset(0)]
        public float X;

        /// <summary>
        /// Y coord.
        /// </summary>
        [FieldOffset(4)]
        public float Y;

        /// <summary>
        /// Z coord.
        /// </summary>
        [FieldOffset(8)]
        public float Z;

        /// <summary>
        /// RHW value.
        /// </summary>
        [FieldOffset(12)]
        public float RHW;

        /// <summary>
        /// Color.
        /// </summary>
        [FieldOffset(16)]
        public int Color;

        /// <summary>
        /// Vertex format.
        /// </summary>
        public static VertexFormat Format = VertexFormat.PositionRhw | VertexFormat.Diffuse;

        /// <summary>
        /// Vertex elements.
        /// </summary>
        public static VertexElement[] VertexElements = new[] {new VertexElement(0, 0,
                                                                        DeclarationType.Float4,
                                                                        DeclarationMethod.Default, DeclarationUsage.PositionTransformed,
                                                                        0),
                                                                  new VertexElement(0, 16, DeclarationType.Color,
                                                                                    DeclarationMethod.Default,
                                                                                    DeclarationUsage.Color, 0), VertexElement.VertexDeclarationEnd};

        /// <summary>
        /// Vertex size in bytes.
        /// </summary>
        public const int StrideSize = 20;

        /// <summary>
        /// Constructor, set z value to 0.
        /// </summary>
        /// <param name="x">X value.</param>
        /// <param name="y">Y value.</param>
        /// <param name="color">Color value.</param>
        public Colored2DVertexDirectX(float x, float y, int color)
        {
            // Z of 0 and RHW of 1 make this a pretransformed screen vertex, matching the
            // PositionRhw and Diffuse flags, with Color at byte 16 of a 20-byte stride.
            X = x;
            Y = y;
            Z = 0;
            RHW = 1;
            Color = color;
        }
    }

    #endregion

    #region NotColored2DVertexDirectX

    /// <summary>
    /// 2D vertex for DirectX, without coloring
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 16, Pack = 1)]
    internal struct NotColored2DVertexDirectX
    {
        /// <summary>
        /// X coord.
        /// </summary>
        [FieldOffset(0)]
        public float X;

        /// <summary>
        /// Y coord.
        /// </summary>
        [FieldOffset(4)]
        public float Y;

        /// <summary>
        /// Z coord.
        /// </summary>
        [FieldOffset(8)]
        public float Z;

        /// <summary>
        /// RHW value.
        /// </summary>
        [FieldOffset(12)]
        public float RHW;

        /// <summary>
        /// Vertex format.
        /// </summary>
        public static VertexFormat Format = VertexFormat.PositionRhw;

        /// <summary>
        /// Vertex elements.
        /// </summary>
        public static VertexElement[] VertexElements = new[] {new VertexElement(0, 0,
                                                                        DeclarationType.Float4,
                                                                        DeclarationMethod.Default, DeclarationUsage.Position,
                                                                        0), VertexElement.VertexDeclarationEnd};

        /// <summary>
        /// Vertex size in bytes.
        /// </summary>
        public const int StrideSize = 16;

        /// <summary>
        /// Constructor, set z value to 0.
        /// </summary>
        /// <param name="x">X value.</param>
        /// <param name="y">Y value.</param>
        public NotColored2DVertexDirectX(float x, float y)
        {
            // RHW is always 1 so the pretransformed position is used as given; the three-argument
            // constructor below differs only in taking Z from its argument.
            X = x;
            Y = y;
            Z = 0;
            RHW = 1;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="x">X value.</param>
        /// <param name="y">Y value.</param>
        /// <param name="z">Z value.</param>
        public NotColored2DVertexDirectX(float x, float y, float z)
        {
            // The intensity mesh uses this constructor to carry the data value in Z.
            X = x;
            Y = y;
            Z = z;
            RHW = 1;
        }

    }

    #endregion

    #endregion
}

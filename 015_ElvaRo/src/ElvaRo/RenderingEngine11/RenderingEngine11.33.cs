/*
 * Caches DirectWrite text formats and a reused Direct2D brush, draws a text texture as a clipped,
 * tinted quad with its own shader, sampler and blend state, and declares helper types for sorting,
 * face normals and surface mesh building. DrawTextBuffer fills four vertices in the caller's
 * reusable DrawData11, narrows the clip rectangle and passes the data to DrawWithTextBufferData.
 * That method binds pipeline state only where it differs from the m_last* fields that mirror what
 * is bound on the context. Text formats live in the m_TextFormats dictionary, which is guarded by
 * a timed Monitor lock. The surface mesh builders fill a DrawData11 vertex array row by row and,
 * unless existing index buffers are reused, write triangle-list and triangle-strip indices per
 * cell.
 */
namespace ElvaRo.RenderingEngine11
{
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.RenderingDefinitions.InternalExtensions;
    using ElvaRo.RenderingEngine;
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.Versioning;
    using System.Threading;
    using D2D = SharpDX.Direct2D1;
    using D11 = SharpDX.Direct3D11;
    using D3D = SharpDX.Direct3D;
    using DW = SharpDX.DirectWrite;
    using DXGI = SharpDX.DXGI;
    using W = System.Windows;

    internal partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
    {
        #region TextBuffer
        enum TextEngine { Layout, Direct, Buffer, None }
        #endregion

        #region Text Formats & Brushes

        /// <summary>
        /// Looks the font up in m_TextFormats under a Monitor lock that waits at most c_DMT and
        /// throws if it cannot be taken. On a hit the lock is released before checking that the
        /// cached format really matches the font, and a mismatch throws. On a miss the lock stays
        /// held while the format is created. The new format is cached only if it matches the font;
        /// otherwise it is returned uncached, so that font builds a new format on every call.
        /// </summary>
        private DW.TextFormat GetTextFormat(SharedFont font)
        {

            DW.TextFormat rVal = null;
            if (!Monitor.TryEnter(m_TextFormats, c_DMT))
            {
                throw new Exception("Deadlock in TextFormats handling!");
            }
            bool found = m_TextFormats.TryGetValue(font, out rVal);
            if (found)
            {
                ++m_lTextFormatsHits;
                Monitor.Exit(m_TextFormats);
                if (!rVal.IsFontEqual(font))
                {
                    throw new Exception("Key collision on text format search!");
                }
            }
            else
            {
                ++m_lTextFormatsMisses;
                rVal = CreateTextFormat(m_dwFactory, font);
                bool ef = rVal.IsFontEqual(font);
                if (ef)
                {
                    m_TextFormats.Add(font, rVal);
                }

                Monitor.Exit(m_TextFormats);
            }
            return rVal;
        }

        private DW.TextFormat GetTextFormat(SharedFont font, Alignment HLayout = Alignment.Center, Alignment VLayout = Alignment.Center)
        {
            DW.TextFormat rVal = GetTextFormat(font);
            return rVal;
        }

        /// <summary>
        /// Uses a null font collection, which makes DirectWrite use the system fonts, and an empty
        /// locale name. Weight and style are cast straight across, so their numeric values must
        /// match DirectWrite's enums. The size is scaled by c_fFontSizeFactor, and wrapping is
        /// turned off so each line stays on one line.
        /// </summary>
        private static DW.TextFormat CreateTextFormat(DW.Factory factory, SharedFont font)
        {
            var rVal = new DW.TextFormat(factory, font.Family, null
                , (DW.FontWeight)font.Weight, (DW.FontStyle)font.Style, DW.FontStretch.Normal, font.Size * RenderingEngine11.c_fFontSizeFactor, "");
            rVal.WordWrapping = DW.WordWrapping.NoWrap;
            return rVal;
        }

        [System.Runtime.TargetedPatchingOptOut("Testing")]
        private D2D.SolidColorBrush GetSolidColorBrush(int R, int G, int B)
        {
            // Channels are cast to byte, so only values from 0 to 255 keep their value, and alpha
            // is fully opaque (255).
            return GetSolidColorBrush(new ColorRD(byte.MaxValue, (byte)R, (byte)G, (byte)B));
        }

        [System.Runtime.TargetedPatchingOptOut("Testing")]
        private D2D.SolidColorBrush GetSolidColorBrush(ColorRD color)
        {
            D2D.SolidColorBrush rVal = m_TextBrush;
            if (m_TextBrush == null)
            {
                bool success = CreateSolidColorBrush(m_dwFactory, color, out rVal);
                m_TextBrush = rVal;
            }
            else
            {
                rVal.Color = color.ToRawColor4();
            }
            return rVal;
        }

        /// <summary>
        /// Returns null without Direct2D; otherwise each call returns a new brush that is not
        /// stored here, so the caller must dispose it.
        /// </summary>
        private D2D.SolidColorBrush CreateSolidColorBrush(int R, int G, int B, int A)
        {
            if (!m_bHasD2D1) return null;
            return new D2D.SolidColorBrush(m_d2dRenderTarget, new SharpDX.Mathematics.Interop.RawColor4(R, G, B, A));
        }

        private bool CreateSolidColorBrush(DW.Factory m_dwFactory, ColorRD color, out D2D.SolidColorBrush brush)
        {
            if (!m_bHasD2D1)
            {
                brush = null;
                return false;
            }
            brush = new D2D.SolidColorBrush(m_d2dRenderTarget, color.ToRawColor4());
            return brush != null && !brush.IsDisposed;
        }
        #endregion

        /// <summary>
        /// Draws a text texture as one quad at (left, top) with the given size, tinted by color.
        /// bufferDrawData is created on the first call and reused afterwards, so the caller keeps
        /// it between frames; its vertex array is rebuilt if it is missing or does not hold four
        /// vertices. Nothing is drawn when tex is not a TextureUV, has no texture, or there is no
        /// device.
        /// </summary>
        private void DrawTextBuffer(TextureUVBase tex, int left, int top, int width, int height, ref DrawData11 bufferDrawData, ColorRD color, bool ResetClip = true)
        {
            if (m_BufferBlendStateForText == null)
            {
                m_BufferBlendStateForText = new D11.BlendState(m_device, m_BufferBlendDesc);
            }
            int iColorArgb = color.ToArgb();
            var tu = tex as TextureUV;
            if (tu == null || tu.m_texture == null || m_device == null) return;
            // The shader resource view created later in DrawWithTextBufferData takes its format
            // from this shared description, so the format has to be set before that view is built.
            m_BufferTexViewDescription.Format = tu.m_format;
            int ic = 4;
            if (bufferDrawData == null)
            {
                bufferDrawData = new DrawData11(this);
                bufferDrawData.PrimitiveTopology = D3D.PrimitiveTopology.TriangleStrip;
                bufferDrawData.InputLayout = m_inputLayoutVSTexture;
                bufferDrawData.VertexStride = 24;
                bufferDrawData.VertexCount = ic;
                bufferDrawData.TV2 = new TextureVector2[ic];
            }
            else
            {
                if (bufferDrawData.TV2 == null || bufferDrawData.TV2.Length != ic)
                    bufferDrawData.TV2 = new TextureVector2[ic];
            }
            // m_fU and m_fV are the largest texture coordinates the text covers. Unless one is
            // exactly 1, the starting coordinate is moved in by that value divided by the size
            // plus one; for example, m_fU 0.5 and width 99 give a left U of 0.005 and a right U of
            // 0.5.
            float xcoord = tu.m_fU;
            float ycoord = tu.m_fV;
            float xoffset = 0;
            float yoffset = 0;
            if (!(xcoord == 1.0f)) xoffset = xcoord / (width + 1);
            if (!(ycoord == 1.0f)) yoffset = ycoord / (height + 1);
            // Vertices run top-left, top-right, bottom-left, bottom-right (slots 0 to 3), the
            // order a triangle strip needs to cover the rectangle with two triangles of 24-byte
            // vertices.
            bufferDrawData.TV2[0] = new TextureVector2(left, top, 0, 1, iColorArgb, xoffset, yoffset);
            bufferDrawData.TV2[2] = new TextureVector2(left, (top + height), 0, 1, iColorArgb, xoffset, ycoord);
            bufferDrawData.TV2[1] = new TextureVector2(left + width, top, 0, 1, iColorArgb, xcoord, yoffset);
            bufferDrawData.TV2[3] = new TextureVector2(left + width, (top + height), 0, 1, iColorArgb, xcoord, ycoord);
            bufferDrawData.VertexDataDirty = true;
            bufferDrawData.Texture = tu;
            UpdateVertexBuffer(ref bufferDrawData, false);
            // The quad is clipped to its own rectangle intersected with the current clip, and an
            // empty current clip counts as no clip. If the intersection is empty, nothing is
            // drawn. The original clip is restored only when ResetClip is true; otherwise the
            // narrowed clip stays set for later draws.
            var ct  = GetClipRect();
            var nct = new RectangleRD(left, top, width, height);
            if (!ct.IsEmpty) nct = RectangleRD.Intersect(ct, nct);            
            if (!nct.IsEmpty)
            {
                SetClipRect(nct);
                DrawWithTextBufferData(bufferDrawData);
            }
            if (ResetClip) SetClipRect(ct);
        }

        void UpdateShaderTextColor(ColorRD color)
        {
        }

        /// <summary>
        /// Each piece of state (topology, input layout, shaders, sampler, blend state) is set only
        /// when it differs from the matching m_last* field. Those fields must therefore always
        /// match what is bound on m_context, and code that binds state directly has to update them
        /// too.
        /// </summary>
        private void DrawWithTextBufferData(DrawData drawData)
        {
            if (m_vertexShaderTexture2D == null) throw new Exception("Rendering text without vertex shader. Invalid situation!");
            if (m_pixelShaderText == null) throw new Exception("Rendering text without vertex shader. Invalid situation!");
            var currentDrawData = drawData as DrawData11;
            if (currentDrawData == null) return;
            if (m_lastPrimitiveTopology != currentDrawData.PrimitiveTopology)
            {
                m_context.InputAssembler.PrimitiveTopology = currentDrawData.PrimitiveTopology;
                m_lastPrimitiveTopology = currentDrawData.PrimitiveTopology;
            }
            if (m_lastInputLayout != currentDrawData.InputLayout)
            {
                m_context.InputAssembler.InputLayout = currentDrawData.InputLayout;
                m_lastInputLayout = currentDrawData.InputLayout;
            }
            UpdateConstantBufferPerObject(0, new PointFloat(), false, currentDrawData.VertexCount, 1.0f, true, 0);
            if (m_lastVertexShader != m_vertexShaderTexture2D)
            {
                m_context.VertexShader.Set(m_vertexShaderTexture2D); m_lastVertexShader = m_vertexShaderTexture2D;
            }
            if (m_lastPixelShader != m_pixelShaderText)
            {
                m_context.PixelShader.Set(m_pixelShaderText); m_lastPixelShader = m_pixelShaderText;
            }
            if (m_lastSamplerState != m_TextBufferSampler)
            {
                m_context.PixelShader.SetSampler(0, m_TextBufferSampler); m_lastSamplerState = m_TextBufferSampler;
            }
            if (m_lastBlendState != m_BufferBlendStateForText)
            {
                m_context.OutputMerger.SetBlendState(m_BufferBlendStateForText); m_lastBlendState = m_BufferBlendStateForText;
            }

            // Depth testing is turned off for text, while the current stencil description is kept.
            var sd = m_stencilState.NullSafeDescription();
            UpdateDepthStencilToOutputMerger(ref sd, ZBufferType.DontUseZBuffer);
            UpdateVertexBuffer(ref currentDrawData, true);
            DeliverVertexBuffer(currentDrawData, true);
            // The resource view is cached in the draw data. Reading Resource yields a COM
            // reference, which the using block releases. If the view refers to a different texture
            // than the draw data now holds, the view is disposed so that a new one is made below.
            if (currentDrawData.PixelShaderView != null)
            {
                using (var viewResource = currentDrawData.PixelShaderView.Resource)
                {
                    if (viewResource.NativePointer != currentDrawData.Texture.m_texture.NativePointer)
                    {
                        currentDrawData.PixelShaderView.Dispose();
                        currentDrawData.PixelShaderView = null;
                    }
                }
            }
            if (currentDrawData.PixelShaderView == null)
            {
                // The resource view is kept per draw data until its texture changes; it uses the view
                // format set from the texture during DrawTextBuffer.
                currentDrawData.PixelShaderView = new D11.ShaderResourceView(m_device, currentDrawData.Texture.m_texture, m_BufferTexViewDescription);
            }
            // The text texture goes in pixel-shader slot 1 and the text colour constant buffer in
            // slot 2. Any geometry shader is unbound so that the vertices pass straight to
            // rasterization.
            m_context.PixelShader.SetShaderResource(1, currentDrawData.PixelShaderView);
            m_context.PixelShader.SetConstantBuffer(2, m_TextColorBuffer);
            if (m_lastGS != null)
            {
                m_context.GeometryShader.Set(null);
                m_lastGS = null;
            }
            m_context.Draw(currentDrawData.VertexCount, 0);
            // Clear shader resource
            m_context.PixelShader.SetSampler(0, null);
            m_context.PixelShader.SetShaderResource(1, null);
            // The sampler was unbound above, so m_lastSamplerState is cleared to make the next
            // text draw set it again.
            m_lastSamplerState = null;
        }

        internal enum StencilUsage { DrawToStencil, ClearFromStencil, UseStencil, DoNotUseStencil }

        /// <summary>
        /// Sorts by Distance0 in descending order: an item with a larger distance compares as
        /// smaller, so a sort puts the farthest first. obj must be a SortData, because the cast
        /// throws otherwise.
        /// </summary>
        internal class SortData : IComparable
        {
            public float Distance0;
            public int Index;
            public SortData(float distance0, int index)
            {
                Distance0 = distance0;
                Index = index;
            }
            int IComparable.CompareTo(object obj)
            {
                SortData Sort = (SortData)obj;
                if (Sort.Distance0 < Distance0) return -1;
                else if (Sort.Distance0 == Distance0) return 0;
                return 1;
            }
        }

        internal struct ThreadParamsAvgNormalsForIndexedTriangleList
        {
            internal int startIndex, countToProcess;
            internal SharpDX.Vector3[] normals;
        }

        /// <summary>
        /// Adds one triangle's face normal, the cross product of edges i0→i1 and i0→i2, to the
        /// running sums. The cross product is scaled by minus one over its squared length, which
        /// reverses its direction; edges (1,0,0) and (0,1,0) give (0,0,1), which becomes (0,0,-1).
        /// A zero-area triangle adds a zero vector.
        /// </summary>
        private static void AddFaceNormal<T>(int i0, int i1, int i2, ref float normalFinalX, ref float normalFinalY, ref float normalFinalZ, ref VertexArray<T> vertexData)
            where T : IPositionContainer, INormalContainer
        {
            SharpDX.Vector3 v1 = vertexData.vertices[i0].Position;

            SharpDX.Vector3 v2 = vertexData.vertices[i1].Position;
            float d1X = v2.X - v1.X;
            float d1Y = v2.Y - v1.Y;
            float d1Z = v2.Z - v1.Z;

            v2 = vertexData.vertices[i2].Position;
            float d2X = v2.X - v1.X;
            float d2Y = v2.Y - v1.Y;
            float d2Z = v2.Z - v1.Z;

            if (d1Y == float.NegativeInfinity || d2Y == float.NegativeInfinity)
            {
                // Skip this triangle
                // Sometimes there are triangles which have NegativeInfinity as their values.
            }
            else
            {
                float xcp = d1Y * d2Z - d1Z * d2Y;
                float ycp = d1Z * d2X - d1X * d2Z;
                float zcp = d1X * d2Y - d1Y * d2X;
                float denom = xcp * xcp + ycp * ycp + zcp * zcp;
                if (denom != 0)
                {
                    float invden = -1.0f / denom;
                    xcp *= invden;
                    ycp *= invden;
                    zcp *= invden;
                }
                normalFinalX += xcp;
                normalFinalY += ycp;
                normalFinalZ += zcp;
            }
        }

        [StructLayout(LayoutKind.Auto)]
        private struct VertexArray<T>
            where T : IPositionContainer, INormalContainer
        {
            public T[] vertices;
        }

        private class PatternStatus
        {
            public int iPatternSlotIndex = 0;
            public bool bSlotDrawn = true;
            public float fProcessedPatternLength = 0;
        }

        /// <summary>
        /// Numbering starts at 1, so default(Blend), which is 0, is not a named member.
        /// </summary>
        internal enum Blend
        {
            Zero = 1,
            One = 2,
            SourceColor = 3,
            InverseSourceColor = 4,
            SourceAlpha = 5,
            InverseSourceAlpha = 6,
            DestinationAlpha = 7,
            InverseDestinationAlpha = 8,
            DestinationColor = 9,
            InverseDestinationColor = 10,
            SourceAlphaSaturated = 11,
            Bothsrcalpha = 12,
            BothInverseSourceAlpha = 13,
            BlendFactor = 14,
            InverseBlendFactor = 15,
            SourceColor2 = 16,
            InverseSourceColor2 = 17,
        }

        #region Structures & Internal Types
        /// <summary>
        /// Sixteen 4-byte fields make 64 bytes in declaration order, so reordering or adding fields
        /// changes that layout.
        /// </summary>
        struct ConstPerObjectData
        {
            internal float alpha;
            internal float offsetX;
            internal float offsetY;
            internal float LineWidth;
            internal float YaxisMax;
            internal float YaxisMin;
            internal float MinAngle;
            internal float AngleInc;
            internal float MinAmplitude;
            internal float AmplitudeInc;
            internal int TextureWidth;
            internal int TextureHeight;
            internal int SpecularEnabled;
            internal int SeriesIndex;
            internal int VertexCount;
            internal int LinePatternScale;
        }

        struct GPURenderingStatus
        {
            public int Status;
        }

        internal struct ViewPort
        {
            public float Left;
            public float Top;
            public float Width;
            public float Height;
            public float Near;
            public float Far;
        }


        private sealed class SurfaceMeshBuilder
        {
            public int iCellCols;
            public int iCellRows;
            public uint[] aIndexTriangleList;
            public int vertexCols;
            public bool bUseTriangleStrip;
            public uint[] aIndices;
            public DrawData11 dd;
            public float[,] values;
            public SharpDX.Vector3[][] gridCoords;
            public bool bCalculateNormals;
            public RenderingEngine11 engine;
            public float fDirection;
            public bool bUseExistingIndexBuffers;
            public bool bSourcePointColors;
            /// <summary>
            /// Writes the two triangles of cell (col, row) into the list, six indices per cell,
            /// and, when strips are used, that cell's part of the strip. Cells outside the grid are
            /// ignored, so callers can pass the last vertex row and column. With iCellCols 3 and
            /// vertexCols 4, cell (1,0) starts at list slot 6 and gets 1, 2, 5, 5, 2, 6.
            /// </summary>
            internal void SetCellIndices(int cellCol_, int cellRow_)
            {

                if (cellCol_ >= iCellCols || cellRow_ >= iCellRows) return;


                int index = (cellCol_ + cellRow_ * (iCellCols)) * 6;
                aIndexTriangleList[index + 0] = (uint)(cellRow_ * (vertexCols) + cellCol_);
                aIndexTriangleList[index + 1] = (uint)(cellRow_ * (vertexCols) + cellCol_ + 1);
                aIndexTriangleList[index + 2] = (uint)((cellRow_ + 1) * (vertexCols) + cellCol_);
                aIndexTriangleList[index + 3] = aIndexTriangleList[index + 2];
                aIndexTriangleList[index + 4] = aIndexTriangleList[index + 1];
                aIndexTriangleList[index + 5] = aIndexTriangleList[index + 2] + 1;

                if (!bUseTriangleStrip)
                {
                    return;
                }
                // In the strip, only even columns and the last column write, and each writes a
                // top/bottom pair for two vertex columns. Each row takes vertexCols*2 + 2 slots:
                // with vertexCols 4, cell (0,0) writes 0, 4, 1, 5 at slots 0–3 and cell (2,0)
                // writes 2, 6, 3, 7 at slots 4–7.
                if (cellCol_ % 2 != 0 && cellCol_ != iCellCols - 1)
                {
                    return;
                }

                index = cellCol_ * 2 + cellRow_ * vertexCols * 2 + cellRow_ * 2;
                aIndices[index + 0] = (uint)(cellRow_ * (vertexCols) + cellCol_);
                aIndices[index + 1] = (uint)((cellRow_ + 1) * (vertexCols) + cellCol_);
                aIndices[index + 2] = (uint)(cellRow_ * (vertexCols) + cellCol_ + 1);
                aIndices[index + 3] = (uint)((cellRow_ + 1) * (vertexCols) + cellCol_ + 1);

                // On every row but the last, two extra indices repeat the last bottom vertex and
                // jump to the first bottom vertex. These form degenerate triangles that join this
                // row's strip to the next; with vertexCols 4 they are 7 and 4 at slots 8 and 9,
                // and row 1 starts at slot 10.
                if (cellCol_ == iCellCols - 1 && cellRow_ < iCellRows - 1)
                {
                    aIndices[index + 4] = (uint)((cellRow_ + 1) * (vertexCols) + cellCol_ + 1);
                    aIndices[index + 5] = (uint)((cellRow_ + 1) * (vertexCols));
                }
            }
            /// <summary>
            /// Fills one vertex row of dd.V3NV from values[col, row] and gridCoords[col][row], adds
            /// an averaged normal when bCalculateNormals is set, and writes cell indices unless
            /// existing index buffers are reused. dd.V3NV must hold vertexCols vertices for every
            /// row.
            /// </summary>
            internal void SetVertexRow(int iVertexRow)
            {
                for (int i = 0; i < vertexCols; i++)
                {
                    int iVertex = i + iVertexRow * vertexCols;
                    dd.V3NV[iVertex].Value = values[i, iVertexRow];
                    dd.V3NV[iVertex].Position = gridCoords[i][iVertexRow];

                    if (bCalculateNormals) dd.V3NV[iVertex].Normal = engine.CalculateAverageNormal(i, iVertexRow, gridCoords, iCellCols, iCellRows, fDirection);
                    if (!bUseExistingIndexBuffers) SetCellIndices(i, iVertexRow);
                }
            }
        }

        private sealed class ColoredSurfaceMeshBuilder
        {
            public int[] surfacePointColors;
            public SurfaceMeshBuilder mesh;
            /// <summary>
            /// Works like SetVertexRow but fills dd.V3NCI and writes no value. When point colours
            /// are used, the colour comes from surfacePointColors at the same index, col + row *
            /// vertexCols.
            /// </summary>
            internal void SetColoredVertexRow(int iVertexRow)
            {
                for (int i = 0; i < mesh.vertexCols; i++)
                {
                    int iVertex = i + iVertexRow * mesh.vertexCols;
                    mesh.dd.V3NCI[iVertex].Position = mesh.gridCoords[i][iVertexRow];
                    if (mesh.bSourcePointColors) mesh.dd.V3NCI[iVertex].Color = surfacePointColors[iVertex];
                    if (mesh.bCalculateNormals) mesh.dd.V3NCI[iVertex].Normal = mesh.engine.CalculateAverageNormal(i, iVertexRow, mesh.gridCoords, mesh.iCellCols, mesh.iCellRows, mesh.fDirection);
                    if (!mesh.bUseExistingIndexBuffers) mesh.SetCellIndices(i, iVertexRow);
                }
            }
        }
        #endregion
    }
}

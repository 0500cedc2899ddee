/*
 * Draws the final transparency pass and prepares triangle and line data for drawing.
 * RenderWithBlendOIT binds three textures, draws one screen quad with alpha blending, then unbinds
 * the textures and restores the saved blend description. The triangle code scores each triangle by
 * squared distance to the camera, sorts the scores and rebuilds the index or vertex array in that
 * order; the merge routine combines runs that are already sorted. The multi-series code binds
 * line-strip pipeline state and writes series data into a buffer mapped with WriteDiscard. The
 * remaining buffer writers all map, write and unmap under a lock on the device context.
 */
#region Using
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using SharpDX.Mathematics.Interop;

using Adapter = SharpDX.DXGI.Adapter;
using Buffer = SharpDX.Direct3D11.Buffer;
using DataBox = SharpDX.DataBox;
using DataStream = SharpDX.DataStream;
using MapFlags = SharpDX.Direct3D11.MapFlags;
using MapMode = SharpDX.Direct3D11.MapMode;
using RectangleF = System.Drawing.RectangleF;
using Resource = SharpDX.Direct3D11.Resource;
using Texture2D = SharpDX.Direct3D11.Texture2D;
using Texture2Description = SharpDX.Direct3D11.Texture2DDescription;
using BlendOption = SharpDX.Direct3D11.BlendOption;
using BlendOperation = SharpDX.Direct3D11.BlendOperation;
#endregion
namespace ElvaRo.RenderingEngine11
{
    internal partial class RenderingEngine11 : RenderingEngineBase, RenderingDefinitions.IDebugRE
    {
        #region RenderWithBlendOIT

        /// <summary>
        /// Render with blend to the scene
        /// </summary>
        /// <param name="rect">a rectangle of the scene to render to</param>
        public override void RenderWithBlendOIT(ElvaRo.RenderingDefinitions.RectangleRD rect)
        {
            InitializeXYDraw();

            // The current description is kept so that it can be put back once the quad is drawn;
            // everything changed below is temporary.
            m_blendStateDescBeforeOIT = m_blendStateDescription;
            m_blendStateDescription = CheckBlendState(m_blendStateDescription);
            // With independent blending off, Direct3D 11 uses the RenderTarget[0] entry for every
            // bound target.
            m_blendStateDescription.IndependentBlendEnable = false;
            // These settings give the usual "over" blend, result = src*srcAlpha +
            // dst*(1-srcAlpha); for example srcAlpha 0.25, src 1 and dst 0 give 0.25. Alpha blends
            // the same way, so the written alpha is a*a + dstA*(1-a).
            m_blendStateDescription.RenderTarget[0].IsBlendEnabled = true;
            m_blendStateDescription.RenderTarget[0].BlendOperation = BlendOperation.Add;
            m_blendStateDescription.RenderTarget[0].AlphaBlendOperation = BlendOperation.Add;
            m_blendStateDescription.RenderTarget[0].SourceBlend = BlendOption.SourceAlpha;
            m_blendStateDescription.RenderTarget[0].SourceAlphaBlend = BlendOption.SourceAlpha;
            m_blendStateDescription.RenderTarget[0].DestinationBlend = BlendOption.InverseSourceAlpha;
            m_blendStateDescription.RenderTarget[0].DestinationAlphaBlend = BlendOption.InverseSourceAlpha;
            m_blendStateDescription.RenderTarget[0].RenderTargetWriteMask = ColorWriteMaskFlags.All;

            m_blendStateDescription.RenderTarget[1].IsBlendEnabled = false;
            m_blendStateDescription.RenderTarget[2].IsBlendEnabled = false;

            // The previous native blend state is released before it is replaced, so repeated calls
            // do not pile up device objects.
            if (m_blendState != null) m_blendState.Dispose();
            m_blendState = new BlendState(m_device, m_blendStateDescription);
            m_blendState.AssertDifferentDevices(m_context);


            // Passing -1 as the sample mask leaves every sample enabled, and a null blend factor
            // is allowed because no BlendFactor option is used.
            m_context.OutputMerger.SetBlendState(m_blendState, null, -1);
            // The cache fields are updated to match what was just bound, so later code that
            // compares against m_lastBlendState sees the OIT state.
            m_lastBlendState = m_blendState;
            m_bBlendStateChanged = false;



            SetRenderState(RenderState.ZEnable, true);
            // Culling is turned off so the quad draws whichever way its triangles wind.
            SetRenderState(RenderState.CullMode, Cull.None);

            SetClipRect(rect);

            // Stencil faces and masks are copied from the old state when there is one, but depth
            // is always forced to LessEqual with writes, and stencil is switched off at the end
            // whatever was copied.
            var stencilStateDescription = new DepthStencilStateDescription();
            if (m_stencilState != null)
            {
                DepthStencilStateDescription state = m_stencilState.Description;
                stencilStateDescription.BackFace = state.BackFace;
                stencilStateDescription.FrontFace = state.FrontFace;
                stencilStateDescription.IsStencilEnabled = state.IsStencilEnabled;
                stencilStateDescription.StencilReadMask = state.StencilReadMask;
                stencilStateDescription.StencilWriteMask = state.StencilWriteMask;
                DisposeItem(ref m_stencilState);
            }
            stencilStateDescription.DepthComparison = Comparison.LessEqual;
            stencilStateDescription.DepthWriteMask = DepthWriteMask.All;

            stencilStateDescription.IsDepthEnabled = true;
            stencilStateDescription.IsStencilEnabled = false;
            DisposeItem(ref m_stencilState);
            m_stencilState = new DepthStencilState(m_device, stencilStateDescription);
            // The depth view and the single render view are bound together, so the quad is drawn
            // into m_renderView with depth testing against m_stencilView.
            m_context.OutputMerger.SetDepthStencilState(m_stencilState, 1);
            m_context.OutputMerger.SetRenderTargets(m_stencilView, m_renderView);

            // The sampler is rebuilt if it was never created or has already been disposed; binding
            // a disposed object would fail.
            if ((m_sampler == null) || m_sampler.IsDisposed)
            {
                CreateSampler(false);
            }

            SetSamplerState(0, RenderingDefinitions.SamplerState.AddressU, TextureAddress.Wrap);
            SetSamplerState(0, RenderingDefinitions.SamplerState.AddressV, TextureAddress.Wrap);
            SetSamplerState(0, RenderingDefinitions.SamplerState.MinFilter, TextureFilter.Linear);
            SetSamplerState(0, RenderingDefinitions.SamplerState.MagFilter, TextureFilter.Linear);
            // The sampler is bound only when it differs from the cached one; the same cache
            // pattern is used for topology, layout and shaders below.
            if (m_lastSamplerState != m_sampler)
            {
                m_context.PixelShader.SetSampler(0, m_sampler);
                m_lastSamplerState = m_sampler;
            }

            if (m_lastPrimitiveTopology != PrimitiveTopology.TriangleStrip)
            {
                m_lastPrimitiveTopology = PrimitiveTopology.TriangleStrip;
                m_context.InputAssembler.PrimitiveTopology = m_lastPrimitiveTopology;
            }
            if (m_lastInputLayout != m_inputLayoutVSTexture)
            {
                m_lastInputLayout = m_inputLayoutVSTexture;
                m_context.InputAssembler.InputLayout = m_lastInputLayout;
            }
            if (m_lastVertexShader != m_vertexShaderTexture2D)
            {
                m_lastVertexShader = m_vertexShaderTexture2D;
                m_context.VertexShader.Set(m_lastVertexShader);
            }

            // The pixel shader depends on the antialias setting; both variants read the textures
            // bound next.
            if (m_AntiAliasState == AntialiasState.Enabled)
            {
                if (m_lastPixelShader != m_pixelShaderBlendOutputAA)
                {
                    m_lastPixelShader = m_pixelShaderBlendOutputAA;
                    m_context.PixelShader.Set(m_lastPixelShader);
                }
            }
            else
            {
                if (m_lastPixelShader != m_pixelShaderBlendOutput)
                {
                    m_lastPixelShader = m_pixelShaderBlendOutput;
                    m_context.PixelShader.Set(m_lastPixelShader);
                }
            }
            // The accumulation, revealage and depth views go into pixel-shader slots 4, 5 and 6,
            // and they are cleared again after the draw.
            m_context.PixelShader.SetShaderResource(4, m_viewForAccumTexture);
            m_context.PixelShader.SetShaderResource(5, m_viewForRevealageTexture);
            m_context.PixelShader.SetShaderResource(6, m_viewForDepthTexture);
            

            // image
            int iColor = ColorRD.White.ToArgb();
            // Four corners make a two-triangle strip that covers the rectangle, with texture
            // coordinates running 0..1 across it. For Left 10, Top 20, Width 100, Height 50 the
            // corners are (10,70), (10,20), (110,70), (110,20).
            TextureVector2[] vertexArray = new TextureVector2[4];

            float xMaxTex = 1.0f;
            float yMaxTex = 1.0f;
            float xMinTex = 0.0f;
            float yMinTex = 0.0f;

            float left = rect.Left;
            float width = rect.Width;
            // Despite its name, this holds the rectangle height, so top + bottom is the lower
            // edge.
            float bottom = rect.Height;
            float top = rect.Top;

            // Every vertex uses z 0, w 1 and a white colour, so the output comes from the bound
            // textures.
            vertexArray[0] = new TextureVector2(left, top + bottom, 0f, 1f, iColor, xMinTex, yMaxTex);
            vertexArray[1] = new TextureVector2(left, top, 0f, 1f, iColor, xMinTex, yMinTex);
            vertexArray[2] = new TextureVector2(left + width, top + bottom, 0f, 1f, iColor, xMaxTex, yMaxTex);
            vertexArray[3] = new TextureVector2(left + width, top, 0f, 1f, iColor, xMaxTex, yMinTex);

            // The draw data is temporary and is disposed once the draw call is issued.
            DrawData11 dd = new DrawData11(this);

            dd.TV2 = vertexArray;
            dd.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
            // The identity index list 0..3 keeps the strip order of the vertex array.
            uint[] index = new uint[4];
            index[0] = 0;
            index[1] = 1;
            index[2] = 2;
            index[3] = 3;
            dd.Index = index;

            UpdateVertexBuffer(ref dd, false);
            DeliverVertexBuffer(dd, true);

            // An index buffer is created when there are indices and either they changed or no
            // buffer exists yet; without one the code falls back to a plain Draw.
            if (dd.Index != null && dd.Index.Length != 0 &&
                (dd.IndexDataDirty || dd.IndexBuffer == null))
            {
                UpdateIndexBuffer(ref dd);
            }

            if (dd.IndexBuffer != null)
            {
                m_context.AssertDifferentDevices(dd.IndexBuffer);
                // R32_UInt matches the uint[] index array.
                m_context.InputAssembler.SetIndexBuffer(dd.IndexBuffer, Format.R32_UInt, 0);
                m_context.DrawIndexed(dd.IndexCount, 0, 0);
            }
            else
            {
                m_context.Draw(dd.VertexCount, 0);
            }

            dd.Dispose();
            // The saved description is restored and flagged as changed, so the OIT blend settings
            // are not treated as current after this call.
            m_blendStateDescription = m_blendStateDescBeforeOIT;
            m_bBlendStateChanged = true;

            
            // Direct3D 11 does not let one resource be bound as a shader input and as an output at
            // the same time, so the slots are cleared to free these textures for later passes.
            m_context.PixelShader.SetShaderResource(4, null);
            m_context.PixelShader.SetShaderResource(5, null);
            m_context.PixelShader.SetShaderResource(6, null);

            SetRenderState(RenderState.ZEnable, false);
            SetRenderState(RenderState.ZWriteEnable, false);

            // Scissor testing is switched off again and the rasterizer state is rebuilt at once.
            m_rsDesc.IsScissorEnabled = false;
            m_bRasterizerStateChanged = true;
            UpdateRasterizeState();
        }
        #endregion

        #region Order3DTrianglesInContainer
        /// <summary>
        /// Rebuilds the index array in sorted order. Entry i of the sort data holds the starting
        /// offset of a source triangle (a multiple of 3), and that triangle's three indices are
        /// copied to output triangle i. For example, sort data [3, 0] turns {0,1,2,3,4,5} into
        /// {3,4,5,0,1,2}. Indices after the last whole triangle are not copied and stay 0 in the
        /// new array.
        /// </summary>
        private void UpdateIndex(ref uint[] index, SortData[] aTriangleSortData)
        {
            uint[] aIndexSorted = new uint[index.Length];
            // A ref parameter cannot be captured by a lambda, so the array is read through a
            // local.
            uint[] refIndex = index;
            Parallel.For(0, index.Length / 3, (i) =>
            {
                int iSrc = i * 3;
                int iDst = aTriangleSortData[i].Index;
                aIndexSorted[iSrc] = refIndex[iDst];
                aIndexSorted[iSrc + 1] = refIndex[iDst + 1];
                aIndexSorted[iSrc + 2] = refIndex[iDst + 2];
            });
            // The caller's reference is replaced by the new array; the old array is left
            // unchanged.
            index = aIndexSorted;
        }

        /// <summary>
        /// Merges runs of m_aTriangleSortDataSrc into m_aTriangleSortDataDst. Run j runs from
        /// aRangeIndex[j] to aRangeMaxIndex[j] inclusive, and aRangeIndex advances as entries are
        /// taken. Each step takes the largest Distance0 among the run heads, so the output is in
        /// descending order when each run is descending. iSubCount only sets the list capacity.
        /// </summary>
        private void MergePartiallySortedArray(int[] aRangeIndex, int[] aRangeMaxIndex, int iSubCount)
        {
            List<int> aEqualIndexes = new List<int>(iSubCount);

            int i = 0;
            // Each pass emits at least one entry while any run has entries left, so the source
            // length is always enough passes; the loop also stops as soon as the destination is
            // full.
            for (int iArray = 0; iArray < m_aTriangleSortDataSrc.Length; ++iArray)
            {
                int iMinIn = -1;
                float dMinIn = float.MinValue;
                int iStartIndex = 0;
                
                // Leading runs that are already used up are skipped by starting the scan at the
                // first run that still has entries.
                for (int j = 0; j < aRangeIndex.Length; j++)
                {
                    if (aRangeIndex[j] <= aRangeMaxIndex[j])
                    {
                        iStartIndex = j;
                        break;
                    }
                }
                for (int iSort = iStartIndex; iSort < aRangeIndex.Length; iSort++)
                {
                    int index = aRangeIndex[iSort];
                    if (index <= aRangeMaxIndex[iSort])
                    {
                        // The comparison keeps the largest distance seen, since dMinIn starts at
                        // float.MinValue. A larger value clears any earlier ties; an equal value
                        // is added to the tie list.
                        if (dMinIn < m_aTriangleSortDataSrc[index].Distance0)
                        {
                            iMinIn = iSort;
                            dMinIn = m_aTriangleSortDataSrc[index].Distance0;
                            aEqualIndexes.Clear();
                        }
                        else if (m_aTriangleSortDataSrc[index].Distance0 == dMinIn)
                        {
                            aEqualIndexes.Add(iSort);
                        }
                    }
                }

                if (0 <= iMinIn)
                {
                    m_aTriangleSortDataDst[i++] = m_aTriangleSortDataSrc[aRangeIndex[iMinIn]];
                    aRangeIndex[iMinIn]++;
                }
                // Ties are emitted together with the chosen maximum. For runs [9,5] and [7,5], the
                // passes emit 9, then 7, then both 5s at once.
                foreach (int sameIndex in aEqualIndexes)
                {
                    m_aTriangleSortDataDst[i++] = m_aTriangleSortDataSrc[aRangeIndex[sameIndex]];
                    aRangeIndex[sameIndex]++;
                }
                if (m_aTriangleSortDataDst.Length == i)
                {
                    break;
                }
                aEqualIndexes.Clear();
            }

        }

        /// <summary>
        /// Sorts triangles by the squared distance from their centroid to the camera. When aIndex
        /// is not null it is rebuilt in the new order; otherwise aData is reordered in groups of
        /// three. The triangle count is the index count (or vertex count when there are no indices)
        /// divided by 3.
        /// </summary>
        private void Order3DTrianglesInContainer_orig<TYPE>(ref TYPE[] aData, ref uint[] aIndex, Vector3 camera)
            where TYPE : IPositionContainer
        {
            int iDataCount = aIndex != null ? aIndex.Length : aData != null ? aData.Length : 0;
            int iBatchCount = iDataCount / 3;

            // The sort arrays are reallocated only when the triangle count changes, so repeated
            // frames of the same size reuse them; the destination array is the output of
            // MergePartiallySortedArray.
            if (m_aTriangleSortDataSrc == null || m_aTriangleSortDataSrc.Length != iBatchCount)
            {
                m_aTriangleSortDataSrc = new SortData[iBatchCount];
                m_aTriangleSortDataDst = new SortData[iBatchCount];
            }
            SortData[] aTriangleSortData = m_aTriangleSortDataSrc;

            // Use references for capturing in Parallel.For
            TYPE[] aDataRef = aData;
            uint[] aIndexRef = aIndex;

            Parallel.For(0, iBatchCount, (i) =>
            {
                // The stored index is the position of the triangle's first entry in the index or
                // vertex array, which is the layout UpdateIndex and the copy loop below expect.
                int index = i * 3;
                int i_ai = index;
                int i_ai1 = index + 1;
                int i_ai2 = index + 2;
                if (aIndexRef != null)
                {
                    i_ai = (int)aIndexRef[index];
                    i_ai1 = (int)aIndexRef[index+1];
                    i_ai2 = (int)aIndexRef[index + 2];
                }
                // The sum of the three positions divided by 3 gives the centroid. For (0,0,0),
                // (3,0,0) and (0,3,0) that is (1,1,0); with the camera at (1,1,4) the squared
                // distance is 16.
                Vector3 center0 = aDataRef[i_ai].Position + aDataRef[i_ai1].Position + aDataRef[i_ai2].Position;

                center0 /= 3;
                float dist;
                // Squared distance keeps the same order as true distance and avoids a square root
                // per triangle.
                Vector3.DistanceSquared(ref center0, ref camera, out dist);

                aTriangleSortData[i] = new SortData(dist, index);
            });

            // The sort order comes from SortData's own comparison.
            Array.Sort(aTriangleSortData, 0, aTriangleSortData.Length);

            if (aIndex != null)
            {
                UpdateIndex(ref aIndex, aTriangleSortData);
            }
            else
            {
                // Without an index array the vertices themselves are moved: each output triangle
                // copies the three vertices that start at its sort entry's stored offset.
                TYPE[] aDataSorted = new TYPE[iDataCount];

                Parallel.For(0, iBatchCount, (i) =>
                {

                    int index = i * 3;
                    int index2 = aTriangleSortData[i].Index;

                    aDataSorted[index] = aDataRef[index2];
                    aDataSorted[index + 1] = aDataRef[index2 + 1];
                    aDataSorted[index + 2] = aDataRef[index2 + 2];

                });
                aData = aDataSorted;
            }
        }
        #endregion

        #region SetupMultiSeriesState

        /// <summary>
        /// Binds the pipeline state for drawing one multi-series buffer as a line strip; a null
        /// wrapper binds nothing. Each stage is set only when it differs from the cached m_last*
        /// value, so repeated calls with the same settings issue no redundant state changes.
        /// </summary>
        private void SetupMultiSeriesState(BufferWrapper bufferWrapper, bool isSingleFloat, float lineWidth)
        {
            if (bufferWrapper == null)
                return;

            if (m_lastPrimitiveTopology != PrimitiveTopology.LineStrip)
            {
                m_lastPrimitiveTopology = PrimitiveTopology.LineStrip;
                m_context.InputAssembler.PrimitiveTopology = m_lastPrimitiveTopology;
            }

            // Single-float data uses a 4-byte stride, and the geometry shader depends on whether
            // the line width is above 1. Otherwise each vertex is an x,y float pair with an 8-byte
            // stride and always uses the float-array geometry shader.
            if (isSingleFloat)
            {
                if (m_lastInputLayout != m_inputLayoutFloat)
                {
                    m_lastInputLayout = m_inputLayoutFloat;
                    m_context.InputAssembler.InputLayout = m_lastInputLayout;
                }
                if (m_lastVertexShader != m_vertexShaderVSFloatArray)
                {
                    m_lastVertexShader = m_vertexShaderVSFloatArray;
                    m_context.VertexShader.Set(m_lastVertexShader);
                }

                if(lineWidth > 1.0f)
                {
                    if(m_lastGS != m_geometryShaderLineListFloatArray)
                    {
                        m_lastGS = m_geometryShaderLineListFloatArray;
                        m_context.GeometryShader.Set(m_lastGS);
                    }
                    
                }
                else
                {
                    if (m_lastGS != m_geometryShaderLineListClamped)
                    {
                        m_lastGS = m_geometryShaderLineListClamped;
                        m_context.GeometryShader.Set(m_lastGS);
                    }
                }

                m_context.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(bufferWrapper.Buffer, sizeof(float), 0));
            }
            else
            {
                if (m_lastInputLayout != m_inputLayoutFloatPoint)
                {
                    m_lastInputLayout = m_inputLayoutFloatPoint;
                    m_context.InputAssembler.InputLayout = m_lastInputLayout;
                }
                if (m_lastVertexShader != m_vertexShaderOFXY)
                {
                    m_lastVertexShader = m_vertexShaderOFXY;
                    m_context.VertexShader.Set(m_lastVertexShader);
                }
                if (m_lastGS != m_geometryShaderLineListFloatArray)
                {
                    m_lastGS = m_geometryShaderLineListFloatArray;
                    m_context.GeometryShader.Set(m_lastGS);
                }
                m_context.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(bufferWrapper.Buffer, 2 * sizeof(float), 0));
            }

            if (m_lastPixelShader != m_pixelShaderPSFloatArray)
            {
                m_lastPixelShader = m_pixelShaderPSFloatArray;
                m_context.PixelShader.Set(m_lastPixelShader);
            }

            // The vertex-shader resource in slot 3 is bound on every call, whichever data layout
            // is chosen.
            m_context.VertexShader.SetShaderResource(3, m_viewFor2DArrayForFloatArrayData);
        }
        #endregion

        #region UpdateVertexBuffer - new
        /// <summary>
        ///  Copies MultiSeries data to vertex buffer
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        unsafe internal void UpdateVBFromMSData(
          DrawDataSimple ddMS
          , double[][,] aaData
          , float[][][] aaaBlockData
          , double[][][,] aaaBlockDataDouble
          , MultiSeriesCommonProperties properties)
        {
            // The whole buffer is mapped with WriteDiscard, so its earlier contents are gone and
            // every series must be written again. Map and unmap are locked on the context, which
            // the other buffer writers here also lock.
            DataBox db;
            lock (m_context)
            {
                db = m_context.MapSubresource(ddMS.VertexBuffer.Buffer, 0, SharpDX.Direct3D11.MapMode.WriteDiscard, MapFlags.None);
            }

            // The refresh flags are cleared before copying, so the refresh is treated as done once
            // this call runs.
            ddMS.m_bRefreshRequired = false;
            properties.RequireRefresh = false;

            float* pStartOfBuffer = (float*)db.DataPointer.ToPointer();


            // The series count comes from the colour array, so each data array and VbStartIndex
            // must have at least that many entries.
            int seriesCount = properties.Color.Length;
            if (properties.Multithreading)
            {
                // Series can be copied in parallel because each writes from its own VbStartIndex
                // offset; the regions must not overlap. The first non-null source for a series is
                // used.
                Parallel.For(0, seriesCount, (iSeries) =>
                {
                    // Double[]
                    if (aaData[iSeries] != null)
                    {
                        // The double sources write two floats per vertex, so the vertex offset is
                        // doubled; the float source writes one float per vertex and uses the
                        // offset as it is.
                        CopyDataToVB(aaData[iSeries], properties, iSeries, pStartOfBuffer + properties.VbStartIndex[iSeries] * 2);
                    }
                    // Float[]                
                    else if (aaaBlockData[iSeries] != null)
                    {
                        CopyDataToVB(aaaBlockData[iSeries], properties, iSeries, pStartOfBuffer + properties.VbStartIndex[iSeries]);
                    }
                    // Double 2D
                    else if (aaaBlockDataDouble[iSeries] != null)
                    {
                        CopyDataToVB(aaaBlockDataDouble[iSeries], properties, iSeries, pStartOfBuffer + properties.VbStartIndex[iSeries] * 2);
                    }
                });
            }
            else
            {
                for (int iSeries = 0; iSeries < seriesCount; iSeries++)
                {
                    // Double[]
                    if (aaData[iSeries] != null)
                    {
                        CopyDataToVB(aaData[iSeries], properties, iSeries, pStartOfBuffer + properties.VbStartIndex[iSeries] * 2);
                    }
                    // Float[]                
                    else if (aaaBlockData[iSeries] != null)
                    {
                        CopyDataToVB(aaaBlockData[iSeries], properties, iSeries, pStartOfBuffer + properties.VbStartIndex[iSeries]);
                    }
                    // Double 2D
                    else if (aaaBlockDataDouble[iSeries] != null)
                    {
                        CopyDataToVB(aaaBlockDataDouble[iSeries], properties, iSeries, pStartOfBuffer + properties.VbStartIndex[iSeries] * 2);
                    }
                }
            }


            lock (m_context)
            {
                m_context.UnmapSubresource(ddMS.VertexBuffer.Buffer, 0);
            }

        }


        /// Copy function for double[,] data
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private unsafe static void CopyDataToVB(double[,] aData, MultiSeriesCommonProperties properties, int iSeries, float* pFloat)
        {
            if (aData == null)
            {
                properties.VbDataCount[iSeries] = 0;
                return;
            }

            int iOriginalDataCount = aData.GetLength(0);
            int iDataIndex = properties.AllStartIndex[iSeries];
            int iEnd = properties.NewEndIndex[iSeries];
            // The stored count is twice the number of rows walked, one per x,y pair written.
            properties.VbDataCount[iSeries] = RenderingEngine.Tools.CalculateCountBetweenIndexes(iDataIndex, iEnd, iOriginalDataCount) * 2;

            /* Potential speedup, removal of branch logic from assignment loop, move to a separate single assignment
             * outside the do-while loop:
             * i < iSeriesPoints-1 ? i + 1 : 0
             * 
             * Potential speedup, swap storing new properties to ordered arrays in render, and read sequentially during render.
             */
            double xOffset = aData[iDataIndex, 0];
            // X values are relative to the first row's x, then scaled, so the first point gets x =
            // 0; for xOffset 100 and factor 0.5, x 104 becomes 2. Y values have the axis minimum
            // subtracted, then are scaled.
            double xAxisFactor = properties.AxisFactor[iSeries, 0];
            double yAxisMin = properties.AxisMin[iSeries, 1];
            double yAxisFactor = properties.AxisFactor[iSeries, 1];
            *(pFloat++) = (float)((aData[iDataIndex, 0] - xOffset) * xAxisFactor);
            *(pFloat++) = (float)((aData[iDataIndex, 1] - yAxisMin) * yAxisFactor);
            *(pFloat++) = (float)((aData[iDataIndex, 2] - xOffset) * xAxisFactor);
            *(pFloat++) = (float)((aData[iDataIndex, 3] - yAxisMin) * yAxisFactor);

            while (iDataIndex != iEnd)
            {
                ++iDataIndex;
                if (iDataIndex == iOriginalDataCount)
                {
                    iDataIndex = 0;
                }

                *(pFloat++) = (float)((aData[iDataIndex, 0] - xOffset) * xAxisFactor);
                *(pFloat++) = (float)((aData[iDataIndex, 1] - yAxisMin) * yAxisFactor);
                *(pFloat++) = (float)((aData[iDataIndex, 2] - xOffset) * xAxisFactor);
                *(pFloat++) = (float)((aData[iDataIndex, 3] - yAxisMin) * yAxisFactor);
            }
        }

        /// Copy function for double[][,] data
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private unsafe static void CopyDataToVB(double[][,] aaData, MultiSeriesCommonProperties properties, int iSeries, float* pFloat)
        {
            if (aaData == null || properties.PointCount[iSeries] < 1)
            {
                properties.VbDataCount[iSeries] = 0;
                return;
            }

            int iDataIndex = properties.AllStartIndex[iSeries];
            int iEnd = properties.NewEndIndex[iSeries];

            int iRenderIndex = properties.RenderIndex[iSeries];
            double xOffset = aaData[iDataIndex][iRenderIndex, 0];
            double xAxisFactor = properties.AxisFactor[iSeries, 0];
            double yAxisMin = properties.AxisMin[iSeries, 1];
            double yAxisFactor = properties.AxisFactor[iSeries, 1];

            int blockLength = aaData[iDataIndex].GetLength(0);
            for (int iBlockData = iRenderIndex; iBlockData < blockLength; iBlockData++)
            {
                *(pFloat++) = (float)((aaData[iDataIndex][iBlockData, 0] - xOffset) * xAxisFactor);
                *(pFloat++) = (float)((aaData[iDataIndex][iBlockData, 1] - yAxisMin) * yAxisFactor);
            }

            // The count adds two for each row written. For a first block of 5 rows with
            // RenderIndex 3, two rows are written and the count starts at 4.
            int vbCount = (blockLength - iRenderIndex) * 2;

            // For a jagged array, GetLength(0) is the number of blocks.
            int blockCount = aaData.GetLength(0);
            while (iDataIndex != iEnd)
            {
                ++iDataIndex;
                if (iDataIndex == blockCount)
                {
                    iDataIndex = 0;
                }

                blockLength = aaData[iDataIndex].GetLength(0);
                for (int iBlockData = 0; iBlockData < blockLength; iBlockData++)
                {
                    *(pFloat++) = (float)((aaData[iDataIndex][iBlockData, 0] - xOffset) * xAxisFactor);
                    *(pFloat++) = (float)((aaData[iDataIndex][iBlockData, 1] - yAxisMin) * yAxisFactor);
                }

                vbCount += blockLength * 2;
            }

            properties.VbDataCount[iSeries] = vbCount;
        }

        /// Copy function for float[][] data
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private unsafe static void CopyDataToVB(float[][] aaData, MultiSeriesCommonProperties properties, int iSeries, float* pFloat)
        {
            // An empty result is stored when there are no points or nothing to render, so the draw
            // sees zero vertices for this series.
            if (aaData == null || properties.PointCount[iSeries] < 1 || properties.RenderCount[iSeries] < 1)
            {
                properties.VbDataCount[iSeries] = 0;
                return;
            }

            int iDataIndex = properties.AllStartIndex[iSeries];
            int iEnd = properties.NewEndIndex[iSeries];

            int vbCount = 0;

            int iRenderIndex = properties.RenderIndex[iSeries];
            int blockLength = aaData[iDataIndex].Length;
            for (int iBlockData = iRenderIndex; iBlockData < blockLength; iBlockData++)
            {
                *(pFloat++) = aaData[iDataIndex][iBlockData];
            }
            vbCount += blockLength - iRenderIndex;


            int blockCount = aaData.GetLength(0);
            while (iDataIndex != iEnd)
            {
                ++iDataIndex;
                if (iDataIndex == blockCount)
                {
                    iDataIndex = 0;
                }

                blockLength = aaData[iDataIndex].Length;
                for (int iBlockData = 0; iBlockData < blockLength; iBlockData++)
                {
                    *(pFloat++) = aaData[iDataIndex][iBlockData];
                }

                vbCount += blockLength;
            }

            properties.VbDataCount[iSeries] = vbCount;
        }
        #endregion

        #region UpdateVertexBuffer2 - old
        /// <summary>
        /// Fills a CPU-writable buffer from whichever array UpdateVertexCountStrideAndSource picks.
        /// Most sources are copied in bulk through a mapped DataStream. TV2 is mapped and written
        /// by hand, and both paths share the single unmap at the end.
        /// </summary>
        static unsafe internal void UpdateCpuWritableBuffer(DeviceContext context, Buffer buffer, DrawData11 dd)
        {
            dd.UpdateVertexCountStrideAndSource();
            DataStream ds = null;
            if (dd.CurrentVectorSource != DrawData11.VectorSource.TV2)//Map cannot use on this situation
            {
                lock (context)
                    context.MapSubresource(buffer, SharpDX.Direct3D11.MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None, out ds);
            }

            switch (dd.CurrentVectorSource)
            {
                case DrawData11.VectorSource.Hairline: ds.WriteRange(dd.Hairline); break;
                case DrawData11.VectorSource.TV2:
                    {
                        DataBox db;
                        lock (context)
                            db = context.MapSubresource(buffer, 0, SharpDX.Direct3D11.MapMode.WriteDiscard, MapFlags.None);
                        // Each TV2 vertex is packed as 20 bytes: x and y floats, a 32-bit colour,
                        // then u and v floats. Only X and Y of the position are written.
                        IntPtr ptr0 = new IntPtr(db.DataPointer.ToInt64());
                        float* pFloat = (float*)ptr0.ToPointer();
                        int* pInt32 = (int*)pFloat;
                        for (int i = 0; i < dd.TV2.Length; ++i)
                        {
                            //v3[i]
                            *pFloat = dd.TV2[i].X; pFloat[1] = dd.TV2[i].Y;
                            pFloat += 2; pInt32 = (int*)pFloat;
                            //int c3[i]
                            *pInt32 = dd.TV2[i].Color;
                            pInt32++; pFloat = (float*)pInt32;
                            //v2 [i]
                            *pFloat = dd.TV2[i].tex.X; pFloat[1] = dd.TV2[i].tex.Y;
                            pFloat += 2;
                        }
                        break;
                    }
                case DrawData11.VectorSource.TV3: ds.WriteRange(dd.TV3); break;
                case DrawData11.VectorSource.V2CI: ds.WriteRange(dd.V2CI); break;
                case DrawData11.VectorSource.V2V: ds.WriteRange(dd.V2V); break;
                case DrawData11.VectorSource.V3CI: ds.WriteRange(dd.V3CI); break;
                case DrawData11.VectorSource.V3NCI: ds.WriteRange(dd.V3NCI); break;
                case DrawData11.VectorSource.V3NV: ds.WriteRange(dd.V3NV); break;
                case DrawData11.VectorSource.V3V: ds.WriteRange(dd.V3V); break;
            }
            lock (context)
                context.UnmapSubresource(buffer, 0);
            // The stream exists only on the DataStream path, so it is disposed only when it was
            // created.
            if (ds != null) ds.Dispose();
        }

        /// <summary>
        /// Replaces the whole buffer with the array. Map, write and unmap all happen under the
        /// context lock, so no other thread can use the context while the buffer is mapped.
        /// </summary>
        internal static void UpdateCpuWritableBuffer<T>(SharpDX.Direct3D11.DeviceContext Context, SharpDX.Direct3D11.Buffer DestBuffer, T[] InArray) where T : struct
        {
            DataStream ds;
            lock (Context)
            {
                Context.MapSubresource(DestBuffer, MapMode.WriteDiscard, MapFlags.None, out ds);
                ds.WriteRange(InArray);
                Context.UnmapSubresource(DestBuffer, 0);
            }


            ds.Dispose();
        }

        /// <summary>
        /// Takes the context lock first and the buffer lock second; any other code that holds both
        /// locks must take them in this order, or the two threads can deadlock.
        /// </summary>
        internal static void UpdateCpuWritableBuffer<T>(
            SharpDX.Direct3D11.DeviceContext Context, System.Threading.SpinLock Lock, SharpDX.Direct3D11.Buffer DestBuffer, T[] InArray)
            where T : struct
        {
            DataStream ds;
            lock (Context)
            {
                lock (DestBuffer)
                {
                    Context.MapSubresource(DestBuffer, MapMode.WriteDiscard, MapFlags.None, out ds);
                    ds.WriteRange(InArray);
                    Context.UnmapSubresource(DestBuffer, 0);
                }
            }


            ds.Dispose();
        }
        #endregion
    }
}

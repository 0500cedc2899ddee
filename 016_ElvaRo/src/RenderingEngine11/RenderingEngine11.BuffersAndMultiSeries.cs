/*
 * Creates and refreshes the GPU resources of the Direct3D 11 renderer and issues the draw calls
 * for multi-series line data. Back buffer and render-target textures, the projection matrix, input
 * layouts, and the dynamic vertex and instance buffers are built here. A buffer is rebuilt when
 * its size changes; otherwise it is mapped and rewritten under a lock on the device context. For
 * multi-series data, UpdateMultiSeriesDrawData lays out one shared vertex buffer and records each
 * series' start vertex and space in the shared properties, and
 * UpdateColorOffsetAndFactorConstantBuffers fills a two-row float texture with per-series values
 * and colors. RenderMultiSeriesDrawData binds that texture to the geometry shader and draws each
 * series from its recorded start.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Threading;
using System.Runtime.InteropServices;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingDefinitions.InternalExtensions;
using ElvaRo.RenderingEngine;
using System.Windows.Media.Effects;

using System.Windows.Media.TextFormatting;

using SharpDX;
using SharpDX.Direct3D11;
using SharpDX.Direct3D;
using SharpDX.DXGI;
using D2DBrush = SharpDX.Direct2D1.Brush;
using Buffer = SharpDX.Direct3D11.Buffer;

#pragma warning disable IDE1006 // Naming Styles
namespace ElvaRo.RenderingEngine11
{
    internal partial class RenderingEngine11 : RenderingEngineBase, RenderingDefinitions.IDebugRE
    {
        #region helpers
        /// <summary>
        /// Returns the supported formats as a string.
        /// </summary>
        /// <param name="fs"></param>
        /// <returns></returns>
        private string FormatSupportToString(FormatSupport fs)
        {
            // Each set flag appends its name plus a '|' separator, in the order tested below. For
            // example RenderTarget and Texture2D give "RenderTarget|Texture2D|" before trimming.
            string strRet = "";
            {
                if ((fs & FormatSupport.BackBufferCast) != 0) strRet += "BackBufferCast|";
                if ((fs & FormatSupport.Blendable) != 0) strRet += "Blendable|";
                if ((fs & FormatSupport.Buffer) != 0) strRet += "Buffer|";
                if ((fs & FormatSupport.CastWithinBitLayout) != 0) strRet += "CastWithinBitLayout|";
                if ((fs & FormatSupport.CpuLockable) != 0) strRet += "CpuLockable|";
                if ((fs & FormatSupport.DepthStencil) != 0) strRet += "DepthStencil|";
                if ((fs & FormatSupport.Display) != 0) strRet += "Display|";
                if ((fs & FormatSupport.InputAssemblyIndexBuffer) != 0) strRet += "InputAssemblyIndexBuffer|";
                if ((fs & FormatSupport.InputAssemblyVertexBuffer) != 0) strRet += "InputAssemblyVertexBuffer|";
                if ((fs & FormatSupport.Mip) != 0) strRet += "Mip|";
                if ((fs & FormatSupport.MipAutogen) != 0) strRet += "MipAutogen|";
                if ((fs & FormatSupport.MultisampleLoad) != 0) strRet += "MultisampleLoad|";
                if ((fs & FormatSupport.MultisampleRenderTarget) != 0) strRet += "MultisampleRenderTarget|";
                if ((fs & FormatSupport.MultisampleResolve) != 0) strRet += "MultisampleResolve|";
                if ((fs & FormatSupport.None) != 0) strRet += "None|";
                if ((fs & FormatSupport.RenderTarget) != 0) strRet += "RenderTarget|";
                if ((fs & FormatSupport.ShaderGather) != 0) strRet += "ShaderGather|";
                if ((fs & FormatSupport.ShaderGatherComparison) != 0) strRet += "ShaderGatherComparison|";
                if ((fs & FormatSupport.ShaderLoad) != 0) strRet += "ShaderLoad|";
                if ((fs & FormatSupport.ShaderSample) != 0) strRet += "ShaderSample|";
                if ((fs & FormatSupport.ShaderSampleComparison) != 0) strRet += "ShaderSampleComparison|";
                if ((fs & FormatSupport.ShaderSampleMonoText) != 0) strRet += "ShaderSampleMonoText|";
                if ((fs & FormatSupport.StreamOutputBuffer) != 0) strRet += "StreamOutputBuffer|";
                if ((fs & FormatSupport.Texture1D) != 0) strRet += "Texture1D|";
                if ((fs & FormatSupport.Texture2D) != 0) strRet += "Texture2D|";
                if ((fs & FormatSupport.Texture3D) != 0) strRet += "Texture3D|";
                if ((fs & FormatSupport.TextureCube) != 0) strRet += "TextureCube|";
                if ((fs & FormatSupport.TypedUnorderedAccessView) != 0) strRet += "TypedUnorderedAccessView|";
            }
            // With no flag set the empty string is returned as is, because Substring(0, -1) would
            // throw.
            if (strRet.Length == 0)
                return strRet;
            // Drops the trailing '|' left by the last appended name.
            return strRet.Substring(0, strRet.Length - 1);
        }


        /// <summary>
        /// Returns new texture and buffer.
        /// 
        /// If this is WPF control or headless then a new texture is created as rendertarget.
        /// Otherwise the back buffer of the swap chain is used.
        /// </summary>
        private TextureUV CreateBackBuffer(int width, int height)
        {
            //sharpDX
            Texture2D tnTexture = null;

            // A WPF-hosted or headless engine has no swap chain back buffer it can draw into
            // directly, so it gets its own texture sized width by height.
            if (m_bIsWPFControl || m_bHeadless)
            {
                // The new texture uses the back buffer format and sample description, so it
                // matches what a swap chain buffer would be.
                tnTexture = CreateTextureAsRenderTarget(width, height);
            }
            else
            {
                //backbuffer as texture
                tnTexture = m_swapChain.GetBackBuffer<Texture2D>(0);
            }

            // Both paths return the texture wrapped in a TextureUV owned by this engine.
            return new TextureUV(this, tnTexture, false);

        }


        /// <summary>
        /// creates texture as renderTarget
        /// </summary>        
        private SharpDX.Direct3D11.Texture2D CreateTextureAsRenderTarget(int width, int height)
        {
            Texture2DDescription td = new Texture2DDescription();
            td.ArraySize = 1;
            // RenderTarget lets the engine draw into the texture, and ShaderResource lets the
            // result be sampled or copied later.
            td.BindFlags = BindFlags.RenderTarget | BindFlags.ShaderResource;
            td.CpuAccessFlags = (CpuAccessFlags)(0);
            td.Format = m_formatBB;
            td.MipLevels = 1;
            // The Shared option is only requested on a hardware device; other devices get no
            // option flags.
            if (m_bHardwareDevice)
                td.OptionFlags = ResourceOptionFlags.Shared;
            else
                td.OptionFlags = (ResourceOptionFlags)0;
            // The sample description must match m_formatBB's back buffer settings so the texture
            // can take the back buffer's place.
            td.SampleDescription = m_sdBBSampleDescriptor;
            td.Usage = ResourceUsage.Default;
            td.Width = width;
            td.Height = height;

            // The caller owns the returned texture and must dispose it.
            Texture2D tnUnmanaged = new Texture2D(m_device, td);

            return tnUnmanaged;
        }

        private void UpdateProjectionMatrix(float width, float height)
        {
            // Maps pixel coordinates to clip space with y pointing down. For width 800 and height
            // 600, pixel (0,0) becomes (-1,1) and pixel (800,600) becomes (1,-1); depth stays in
            // 0..1.
            m_viewAndProjectionMatrix = SharpDX.Matrix.OrthoOffCenterLH(0.0f, width, height, 0.0f, 0.0f, 1.0f);
            // Prepare matrices
            SharpDX.Matrix viewAndProjectionMatrixLower = new SharpDX.Matrix();

            // Each element Mij is copied into Mji, so the stored matrix is the transpose of the
            // orthographic matrix. The translation terms (-1, 1, 0) end up in M14, M24 and M34.
            viewAndProjectionMatrixLower.M11 = m_viewAndProjectionMatrix.M11;
            viewAndProjectionMatrixLower.M12 = m_viewAndProjectionMatrix.M21;
            viewAndProjectionMatrixLower.M13 = m_viewAndProjectionMatrix.M31;
            viewAndProjectionMatrixLower.M14 = m_viewAndProjectionMatrix.M41;
            viewAndProjectionMatrixLower.M21 = m_viewAndProjectionMatrix.M12; ;
            viewAndProjectionMatrixLower.M22 = m_viewAndProjectionMatrix.M22;
            viewAndProjectionMatrixLower.M23 = m_viewAndProjectionMatrix.M32;
            viewAndProjectionMatrixLower.M24 = m_viewAndProjectionMatrix.M42;
            viewAndProjectionMatrixLower.M31 = m_viewAndProjectionMatrix.M13;
            viewAndProjectionMatrixLower.M32 = m_viewAndProjectionMatrix.M23;
            viewAndProjectionMatrixLower.M33 = m_viewAndProjectionMatrix.M33;
            viewAndProjectionMatrixLower.M34 = m_viewAndProjectionMatrix.M43;
            viewAndProjectionMatrixLower.M41 = m_viewAndProjectionMatrix.M14;
            viewAndProjectionMatrixLower.M42 = m_viewAndProjectionMatrix.M24;
            viewAndProjectionMatrixLower.M43 = m_viewAndProjectionMatrix.M34;
            viewAndProjectionMatrixLower.M44 = m_viewAndProjectionMatrix.M44;
            m_viewAndProjectionMatrix = viewAndProjectionMatrixLower;

            // The per-render constant buffer is created lazily, and again after it has been
            // disposed, so later uploads of this matrix have a target.
            if (m_constantBufferPerRender == null || m_constantBufferPerRender.IsDisposed)
            {
                CreateConstantBuffer();
            }
        }

        /// <summary>
        /// Picks the first non-empty vertex array in a fixed priority order: TV2, V2CI, V2V, V3CI,
        /// V3NCI, V3NV, V3V, TV3, Hairline. It sets both the source tag and the matching input
        /// layout. If every array is null or empty, dd keeps its previous layout and source.
        /// </summary>
        private void UpdateInputLayoutAndVectorSource(ref DrawData11 dd)
        {
            if (dd == null) return;

            //assign input layout, also for instanced version
            //assign current vectors
            if (dd.TV2 != null && dd.TV2.Length > 0)//texture
            {
                dd.CurrentVectorSource = DrawData11.VectorSource.TV2;
                // Textured 2D data decides on the instanced layout from InstanceCount, while the
                // other branches test whether an instance position array is present.
                if (dd.InstanceCount > 0)
                {
                    dd.InputLayout = m_inputLayoutVSTextureInstanced;
                    return;
                }
                else
                {
                    dd.InputLayout = m_inputLayoutVSTexture;
                    return;
                }
            }
            if (dd.V2CI != null && dd.V2CI.Length > 0)//point2D Colore
            {
                dd.CurrentVectorSource = DrawData11.VectorSource.V2CI;
                // Instanced point data needs the layout that also reads the per-instance 2D
                // position stream.
                if (dd.Instance2DPos != null)
                {
                    dd.InputLayout = m_inputLayoutVSPosColorInstanced;
                    return;
                }
                else
                {
                    dd.InputLayout = m_inputLayoutVSPosColor;
                    return;
                }
            }
            if (dd.V2V != null && dd.V2V.Length > 0)
            {
                dd.CurrentVectorSource = DrawData11.VectorSource.V2V;
                dd.InputLayout = m_inputLayoutVSPosValue;
                return;
            }
            if (dd.V3CI != null && dd.V3CI.Length > 0)
            {
                dd.CurrentVectorSource = DrawData11.VectorSource.V3CI;
                // 3D colored vertices with per-instance 3D positions use the instanced layout
                // built for 2D shapes.
                if (dd.Instance3DPos != null)
                {
                    dd.InputLayout = m_inputLayoutVSPosColorInstanced3DFor2DShapes;
                    return;
                }
                else
                {
                    dd.InputLayout = m_inputLayoutVSPos3DColor;
                    return;
                }
            }
            if (dd.V3NCI != null && dd.V3NCI.Length > 0)
            {
                if (dd.Instance3DPos != null)
                {
                    dd.InputLayout = m_inputLayoutVSPosNormalColorTexInstanced3D;
                }
                else
                {
                    dd.InputLayout = m_inputLayoutVSPos3DWithNormalColor;
                }
                dd.CurrentVectorSource = DrawData11.VectorSource.V3NCI;
                return;
            }
            if (dd.V3NV != null && dd.V3NV.Length > 0)
            {
                dd.InputLayout = m_inputLayoutVSPos3DWithNormalValue;
                dd.CurrentVectorSource = DrawData11.VectorSource.V3NV;
                return;
            }
            if (dd.V3V != null && dd.V3V.Length > 0)
            {
                dd.InputLayout = m_inputLayoutVSPos3DWithValue;
                dd.CurrentVectorSource = DrawData11.VectorSource.V3V;
                return;
            }
            if (dd.TV3 != null && dd.TV3.Length > 0)//texture3D
            {
                dd.InputLayout = m_inputLayoutVSPos3DColorTexture;
                dd.CurrentVectorSource = DrawData11.VectorSource.TV3;
                return;
            }
            if (dd.Hairline != null && dd.Hairline.Length > 0)//hairline
            {
                dd.InputLayout = m_inputLayoutVSHairline;
                dd.CurrentVectorSource = DrawData11.VectorSource.Hairline;
                return;
            }
        }

        private void WarnDDUseSkipped(int SkipCount, DrawData11 dd)
        {
        }

        private void UpdateVertexBuffer(ref DrawData11 dd, bool Force = false)
        {
            if (dd == null)
                return;
            // Without Force, a clean draw data object with an existing buffer is left untouched,
            // so repeated calls per frame cost nothing.
            if (!dd.VertexDataDirty && !Force && dd.VertexBuffer != null)
                return;

            try
            {
                // Vertex count, stride and source are recomputed first, so the buffer manager sees
                // the current shape of the data.
                dd.UpdateVertexCountStrideAndSource();
                int BufferStride = dd.VertexStride;
                int BufferSize = dd.VertexCount;

                if (m_Buffers == null)
                {
                    return;
                }

                // Allocation and upload are delegated to the shared buffer manager. When that
                // manager is missing, the method returns silently after the recount.
                m_Buffers.UpdateVertexBuffer(dd, Force);
            }
            catch (SharpDXException ex)
            {
                // On a Direct3D error the context is flushed before rethrowing, so commands
                // already queued are submitted.
                if (m_context != null)
                    m_context.Flush();
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void UpdateInstanceBuffer(DrawData11 dd)
        {
            //update colors buffer
            if (dd is ColoredDrawData11)
            {
                // Per-vertex colors exist only on ColoredDrawData11, and they are uploaded only
                // when marked dirty; the dirty flag is then cleared.
                ColoredDrawData11 cdd = dd as ColoredDrawData11;
                if (cdd.ColorsDirty)
                {
                    UpdateDataBuffer<int>(ref cdd.ColorsBuffer, cdd.Colors);
                    cdd.MarkColorsUpdated();
                }
            }
            //update samePos, but different color buffer
            {
                // 2D and 3D instance positions share InstancePosBuffer, and 2D positions win when
                // both are set.
                if (dd.Instance2DPos != null)
                    UpdateDataBuffer<RenderingDefinitions.PointFloat>(ref dd.InstancePosBuffer, dd.Instance2DPos);
                else if (dd.Instance3DPos != null)
                    UpdateDataBuffer<Vector3>(ref dd.InstancePosBuffer, dd.Instance3DPos);

                // These buffers are written on every call, not only when InstanceDataDirty is set.
                // Null or empty arrays are skipped by UpdateDataBuffer and keep their old buffer.
                UpdateDataBuffer<int>(ref dd.InstanceColorBuffer, dd.InstanceColor);

                UpdateDataBuffer<Vector2>(ref dd.Instance2DSizeBuffer, dd.Instance2DSizes);
                UpdateDataBuffer<Vector3>(ref dd.Instance3DSizeBuffer, dd.Instance3DSizes);
            }
            // The flag is cleared after all instance buffers were refreshed in this call.
            dd.InstanceDataDirty = false;
        }

        private void UpdateDataBuffer<T>(ref Buffer buffer, T[] data) where T : struct
        {
            // Null or empty data leaves the buffer unchanged, including any contents it already
            // holds.
            if (data == null || data.Length == 0)
                return;
            // The byte size is the marshalled size of one element times the count. For example,
            // 100 Vector3 values give 12 * 100 = 1200 bytes.
            int BufferSizeInBytes = Marshal.SizeOf<T>(data[0]) * data.Length;
            //resize buffer to needed size

            //rebuild buffer
            if (buffer == null || buffer.Description.SizeInBytes != BufferSizeInBytes)
            {
                // Any size change, growing or shrinking, replaces the buffer with a new dynamic,
                // CPU-writable vertex buffer that is initialised with data. This path needs no
                // separate map.
                if (buffer != null)
                    DisposeItem<Buffer>(ref buffer);

                buffer = Buffer.Create(m_device, BindFlags.VertexBuffer, data, BufferSizeInBytes,
                ResourceUsage.Dynamic, CpuAccessFlags.Write, ResourceOptionFlags.None, 0);
                return;

            }
            else//update only
                UpdateCpuWritableBuffer<T>(buffer, data);
        }
#pragma warning disable 0162

        /// <summary>
        /// Checks value of Referenc. If non-null then Release.
        /// If allowDispose then before release refCount is checked. If refCount is 1 then item is disposed instead of release.
        /// </summary>
        /// <param name="obj"></param>
        internal static void ReleaseReference(object obj, bool allowDispose = false)
        {
            // Null is ignored. For a non-null object, at most one native reference is released, or
            // the object is disposed instead.
            if (obj != null)
            {
                System.IDisposable disposable = obj as System.IDisposable;
                // A Direct3D device is never disposed here, and disposal also requires the object
                // to implement IDisposable.
                allowDispose = allowDispose && !(obj is SharpDX.Direct3D11.Device) && disposable != null;

                // Texture2D and Surface are tested before the general ComObject case. All three
                // paths read the same native COM pointer.
                System.IntPtr nativePointer = System.IntPtr.Zero;
                if (obj is Texture2D)
                    nativePointer = (obj as Texture2D).NativePointer;
                else if (obj is Surface)
                    nativePointer = (obj as Surface).NativePointer;
                else if (obj is ComObject)
                    nativePointer = (obj as ComObject).NativePointer;
                else if (allowDispose)
                {
                    // An object with no native pointer and disposal allowed is simply disposed.
                    disposable.Dispose();
                    return;
                }
                // Stays 1 when the native pointer is zero, so such an object is disposed when
                // disposal is allowed.
                int RefCount = 1;

                if (allowDispose)
                {
                    if (nativePointer != System.IntPtr.Zero)
                    {
                        // AddRef followed by Release returns the current count without changing
                        // it. For example, a count of 3 reads as 4 and then 3.
                        RefCount = Marshal.AddRef(nativePointer);
                        RefCount = Marshal.Release(nativePointer);
                    }
                    // When this is the last reference, the object is disposed rather than
                    // released, so the managed wrapper is cleaned up as well.
                    if (RefCount <= 1)
                    {
                        disposable.Dispose();
                        return;
                    }
                }

                // Otherwise exactly one native reference is dropped. With a count of 3 it falls to
                // 2.
                if (nativePointer != System.IntPtr.Zero)
                    Marshal.Release(nativePointer);
            }
        }
#pragma warning restore 162

        /// <summary>
        /// Updates Cpu readable and writeable (Dynamic) buffer.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="DestBuffer"></param>
        /// <param name="InArray"></param>
        internal void UpdateCpuWritableBuffer<T>(Buffer DestBuffer, T[] InArray) where T : struct
        {
            // A null or disposed buffer is skipped without error.
            if (DestBuffer == null || DestBuffer.IsDisposed)
                return;
            DataStream dataStream;

            // The context is locked while mapped, because other code in this class locks m_context
            // around its own map calls.
            lock (m_context)
            {
                // WriteDiscard gives a fresh region whose previous contents are undefined. The
                // whole array is written from offset zero and must fit in the buffer.
                m_context.MapSubresource(DestBuffer, MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None, out dataStream);
                dataStream.WriteRange<T>(InArray);
                m_context.UnmapSubresource(DestBuffer, (int)(0));
            }
            // The stream is disposed after unmapping, outside the lock.
            dataStream.Dispose();
        }

        public override unsafe void UpdateColorOffsetAndFactorConstantBuffers(ColorRD[] colors, float[][] aaOffsetsAndFactor)
        {
            // The texture is one texel wide per series. Row 0 holds the offsets and factors, and
            // row 1 holds one color per series.
            int ArrayLength = colors.Length;
            // The texture only grows. It is rebuilt when there is none yet or when it is narrower
            // than the series count, so a smaller count reuses the wider texture.
            if (m_texture2DForFloatArrayOffsetsFactorsAndColors == null || m_texture2DForFloatArrayOffsetsFactorsAndColors.Description.Width < ArrayLength)
            {
                Texture2DDescription texture2DDescription = new Texture2DDescription()
                {
                    ArraySize = 1,
                    BindFlags = BindFlags.ShaderResource,
                    CpuAccessFlags = CpuAccessFlags.Write,
                    Format = Format.R32G32B32A32_Float,
                    MipLevels = 1,
                    OptionFlags = ResourceOptionFlags.None,
                    SampleDescription = new SampleDescription(1, 0),
                    Usage = ResourceUsage.Dynamic,
                    Width = ArrayLength,
                    Height = 2

                };
                if (m_texture2DForFloatArrayOffsetsFactorsAndColors != null)
                    m_texture2DForFloatArrayOffsetsFactorsAndColors.Dispose();
                m_texture2DForFloatArrayOffsetsFactorsAndColors = new Texture2D(m_device, texture2DDescription);
                // The old view points at the disposed texture, so it is dropped here and recreated
                // further down.
                DisposeItem<ShaderResourceView>(ref m_viewFor2DArrayForFloatArrayData);//classs member
            }
            // The map uses WriteDiscard, so every call must rewrite all values the shaders read.
            DataBox dataBox = m_context.MapSubresource(m_texture2DForFloatArrayOffsetsFactorsAndColors, 0, MapMode.WriteDiscard, 0);
            // The float arrays are written back to back from the start of row 0. With four floats
            // per series, series i fills texel i, since each R32G32B32A32 texel holds four floats.
            float* pfData = (float*)dataBox.DataPointer.ToPointer();
            // Row 1 starts RowPitch bytes after row 0. The driver chooses RowPitch, so it can
            // exceed width * 16.
            Color4* ptrColors = (Color4*)(dataBox.DataPointer.ToInt64() + dataBox.RowPitch);
            for (int i = 0; i < aaOffsetsAndFactor.GetLength(0); i++)
            {
                for (int j = 0; j < aaOffsetsAndFactor[i].Length; j++)
                    *(pfData++) = aaOffsetsAndFactor[i][j];
                *(ptrColors++) = colors[i].ToRawColor4();
            }

            m_context.UnmapSubresource(m_texture2DForFloatArrayOffsetsFactorsAndColors, 0);

            // The view is only created when missing, which happens on the first call or after the
            // texture was rebuilt.
            if (m_viewFor2DArrayForFloatArrayData == null)
            {
                ShaderResourceViewDescription viewDescription = new ShaderResourceViewDescription();
                viewDescription.Buffer.ElementCount = 1;
                viewDescription.Buffer.ElementOffset = 0;
                viewDescription.Buffer.ElementWidth = 16;
                // The Texture2D dimension with MostDetailedMip 0 and MipLevels 1 exposes the
                // single mip level of the two-row texture.
                viewDescription.Dimension = ShaderResourceViewDimension.Texture2D;
                viewDescription.Format = m_texture2DForFloatArrayOffsetsFactorsAndColors.Description.Format;
                viewDescription.Texture2D.MipLevels = 1;
                viewDescription.Texture2D.MostDetailedMip = 0;
                m_viewFor2DArrayForFloatArrayData = new ShaderResourceView(m_device, m_texture2DForFloatArrayOffsetsFactorsAndColors, viewDescription);
            }
        }

        internal unsafe bool UpdateCpuWritableBuffer(DrawDataFloatArray drawData)
        {
            #region Update and Prepare : CUT
            bool bRequireVbAndCbUpdate = false;
            if (drawData.m_bForceVBRefresh)
            {
                //Must clear buffer object. If new data is equal in length then new data with old (not fully cleared) causes unexpected data style waving vertically.
                drawData.m_iBufferUsedFloatCount = 0;
            }
            // Each point is one float, so the stride is 4 bytes. Space is counted in floats.
            int iAddedVectorsCount = drawData.m_iActualPointCount;
            int vectorStride = 4; //Stride in bytes
            // The buffer is replaced when missing or when the added points exceed the recorded
            // float space.
            if (drawData.VertexBuffer == null || drawData.m_iBufferFloatAvailSpace < iAddedVectorsCount)
            {
                // 1000 floats of headroom are added. For example, 5000 added points allocate 6000
                // floats, which is 24000 bytes.
                int iNewCount = iAddedVectorsCount + 1000;
                int BufferSize = vectorStride * iNewCount;



                BufferSettings bufferSettings = new BufferSettings()
                {
                    Binding = BindFlags.VertexBuffer,
                    CpuAccess = CpuAccessFlags.Write,
                    ResourceOptions = ResourceOptionFlags.None,
                    ResourceUsage = ResourceUsage.Dynamic,
                };

                if (drawData.VertexBuffer != null)
                    drawData.VertexBuffer.Dispose();
                drawData.VertexBuffer = m_Buffers.GetFreeBuffer(bufferSettings, BufferSize, vectorStride, false);
                drawData.m_iBufferFloatAvailSpace = iNewCount;
                // A new buffer has no valid contents, so a full refresh is forced below.
                drawData.m_bForceVBRefresh = true;
            }
            // On a full refresh, copying restarts at the oldest block, and the buffer is written
            // from offset zero with WriteDiscard. Otherwise the new blocks are appended after the
            // used floats with WriteNoOverwrite, which keeps the earlier contents.
            if (drawData.m_bForceVBRefresh)
            {
                // A full copy starts at the oldest stored block and counts all blocks from there.
                drawData.m_iAddedDataStartBlockIndex = drawData.m_iAllDataStartIndex;
                drawData.UpdateAddedBlockCount();
                drawData.m_bNewDataAdded = true;
                //clear buffer object, we could continue from end of data but making a full new copy without gaps is simpler
                drawData.m_iBufferUsedFloatCount = 0;
                bRequireVbAndCbUpdate = true;
            }

            #endregion
            #region Update VB 
            // Nothing is mapped unless block data exists and new data was flagged, so a call
            // without new data only reports whether a refresh was requested.
            if (drawData.m_aaDataOriginal != null && drawData.m_bNewDataAdded)//if cpu buffer has new data then update gpu buffer
            {
                drawData.m_bForceVBRefresh = false;
                drawData.m_bNewDataAdded = false;

                // WriteNoOverwrite keeps already uploaded floats valid while new floats are
                // appended after them.
                MapMode mapMode = bRequireVbAndCbUpdate ? MapMode.WriteDiscard : MapMode.WriteNoOverwrite;
                DataBox data;

                lock (m_context)
                {
                    data = m_context.MapSubresource(drawData.VertexBuffer.Buffer, 0, mapMode, SharpDX.Direct3D11.MapFlags.None);
                }

                // The byte offset of the first free float. For example, 1200 used floats start
                // writing at byte 4800.
                long vbByteOffsetForData = drawData.m_iBufferUsedFloatCount * vectorStride;
                int blockIndex = drawData.m_iAddedDataStartBlockIndex;
                int totalBlockCount = drawData.m_iTotalBlockCount;
                float* ptrVb = ((float*)new System.IntPtr(data.DataPointer.ToInt64() + vbByteOffsetForData).ToPointer());

                // The blocks form a ring: blockIndex wraps to 0 after the last block, so copying
                // can start at any block and still run in order.
                for (int i2 = 0; i2 < drawData.m_iAddedBlockCount; i2++)
                {
                    float[] block = drawData.m_aaDataOriginal[blockIndex];
                    if (block != null)
                    {
                        #region manual loop unroll
                        // The copy runs four floats at a time, and the 0 to 3 leftover floats
                        // follow one by one. A block of 10 floats does two unrolled rounds and
                        // then 2 single copies.
                        int rest = block.Length & 0x03;
                        int length = block.Length - rest;
                        int i = 0;
                        while (i < length)
                        {
                            *ptrVb++ = block[i];
                            *ptrVb++ = block[i + 1];
                            *ptrVb++ = block[i + 2];
                            *ptrVb++ = block[i + 3];
                            i += 4;
                        }
                        for (int i3 = 0; i3 < rest; i3++)
                            *ptrVb++ = block[i++];
                        #endregion
                        // The used count grows per copied block, so the next append starts after
                        // it.
                        drawData.m_iBufferUsedFloatCount += block.Length;
                        blockIndex++;
                        if (totalBlockCount <= blockIndex)
                            blockIndex = 0;
                    }
                }

                lock (m_context)
                {
                    m_context.UnmapSubresource(drawData.VertexBuffer.Buffer, 0);
                }
            }
            #endregion
            // True means the buffer was rebuilt or refilled from scratch, so the caller must
            // refresh the vertex buffer binding and constant buffers.
            return bRequireVbAndCbUpdate;

        }

        private DrawDataSimple UpdateVertexBufferSize(ref DrawData dd, double[][,] aaDataResampled, float[][][] aaaBlockDataFloat, double[][][,] aaaBlockDataDouble, int stride, MultiSeriesCommonProperties properties)
        {
            // Only DrawDataSimple can carry multi-series data. Another DrawData type, or missing
            // properties, yields null.
            DrawDataSimple dds = dd as DrawDataSimple;
            if ((dd != null && dds == null) || properties == null)
                return null;

            if (dds == null)
            {
                dds = new DrawDataSimple(this);
                // The new object is handed back through dd, so the caller keeps the buffer created
                // here.
                dd = dds;//so vb is actually updated
            }

            int StartIndex = 0;
            // The series count comes from the color array, so every per-series array in properties
            // must be at least that long.
            int iSeriesCount = properties.Color.Length;//dirty SetProperties needs this
            for (int i = 0; i < iSeriesCount; i++)
            {

                // When no data source exists at all, every series is marked unused with start -1
                // and no space.
                if (aaDataResampled == null && aaaBlockDataFloat == null && aaaBlockDataDouble == null)
                {
                    properties.VbStartIndex[i] = -1;
                    properties.VbSpace[i] = 0;
                    continue;
                }

                int HalfVectorLength = 2;

                properties.IsSingleFloat[i] = false;
                int pointCount = properties.PointCount[i];
                if (aaDataResampled != null && aaDataResampled[i] != null)
                {
                    int length = aaDataResampled[i].GetLength(0);
                    // Resampled data fixes the point count as the index span times two values per
                    // point, replacing PointCount.
                    pointCount = Tools.CalculateCountBetweenIndexes(properties.AllStartIndex[i], properties.NewEndIndex[i], length) * HalfVectorLength;
                }
                else if (aaaBlockDataFloat != null && aaaBlockDataFloat[i] != null)
                {
                    // Float block data stores one float per vertex, so its stride is 4 bytes
                    // instead of 8.
                    HalfVectorLength = 1;
                    properties.IsSingleFloat[i] = true;
                }
                else if (aaaBlockDataDouble == null || aaaBlockDataDouble[i] == null)
                    continue;
                // The stride is 8 bytes for two floats per vertex or 4 bytes for one.
                stride = 4 * HalfVectorLength;
                // The running total is converted to a vertex index and rounded down to even, so
                // line-list pairs start on a pair boundary. With a total of 10000: stride 8 gives
                // 1250 & -2 = 1250, and stride 4 gives 2500.
                properties.VbStartIndex[i] = (StartIndex / stride) & -2;//RENDER START INDEX MUST BE MULTIPLE OF 2 BECAUSE OF LINE LIST
                // Each series reserves at least one back-buffer width of vertices, and more when
                // it has more points.
                int space = m_iBackBufferW * stride;
                if (space < pointCount * stride)
                    space = pointCount * stride * 1;
                // Adds 25% headroom and clears the low bit. Since + binds tighter than &, this is
                // (space + space / 4) & -2. For example, 8000 becomes 10000, and 4000 becomes
                // 5000.
                properties.VbSpace[i] = space * 1 + ((space * 1) >> 2) & -2;// SAPCE CAN NOT BE ODD (HAS TO BE EVEN), BECAUSE VERTEX BUFFER SPACE COME FROM VB STARTINDEX MAXIMUM COMING FROM PREV MEBER, THAT CAN ONL EBE EVEN (BECAUSE IS IS ALSO STARTINDEX!)
                StartIndex += properties.VbSpace[i];
            }
            // The buffer is rebuilt when missing, invalid, too small, or when less than half of it
            // would be used. For example, 15000 needed out of 40000 available shrinks it.
            if (dds.VertexBuffer == null || !dds.VertexBuffer.BufferValid || dds.VertexBuffer.AvailableSize < StartIndex || StartIndex < dds.VertexBuffer.AvailableSize / 2)
            {
                // The new buffer gets another 25% on top, with a per-series minimum. For example,
                // 15000 becomes 18750.
                int space = StartIndex >> 2;
                StartIndex += space;
                if (StartIndex < MinimumVbSizePerSeriesWithStride * iSeriesCount)
                    StartIndex = MinimumVbSizePerSeriesWithStride * iSeriesCount;
                BufferSettings bufferSettings = new BufferSettings()
                {
                    Binding = BindFlags.VertexBuffer,
                    CpuAccess = CpuAccessFlags.Write,
                    ResourceOptions = ResourceOptionFlags.None,
                    ResourceUsage = ResourceUsage.Dynamic,
                };

                if (dds.VertexBuffer != null)
                    dds.VertexBuffer.Dispose();
                // The replacement comes from the shared buffer pool with a stride of 8. The
                // refresh flag tells later code that its contents must be rewritten.
                dds.VertexBuffer = m_Buffers.GetFreeBuffer(bufferSettings, StartIndex, 8, false);
                dds.m_bRefreshRequired = true;
            }
            return dds;
        }

        private void SetupSingleVertexBuffer(DrawDataSimple dd, MultiSeriesCommonProperties properties)
        {
            if (dd != null && dd.VertexBuffer != null)
            {
                // The shared vertex buffer is bound to slot 0 at offset 0, using its own stride.
                m_context.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding((SharpDX.Direct3D11.Buffer)dd.VertexBuffer, dd.VertexBuffer.Stride, 0));
            }
        }

        public override void UpdateMultiSeriesDrawData(ref DrawData dd, double[][,] aaDataResampled, float[][][] aaaBlockDataFloat, double[][][,] aaaBlockDataDouble, MultiSeriesCommonProperties properties)
        {

            // The stride of 8 passed here is recomputed per series inside the layout step.
            DrawDataSimple dds = UpdateVertexBufferSize(ref dd, aaDataResampled, aaaBlockDataFloat, aaaBlockDataDouble, 8, properties);
            // Always copies the result back, so a caller with an unsuitable draw data object
            // receives null.
            dd = dds;
            if (dds == null)
                return;
            // Fills the vertex buffer regions laid out by the previous call.
            UpdateVBFromMSData(dds, aaDataResampled, aaaBlockDataFloat, aaaBlockDataDouble, properties);
        }

        private void SetupGSForMultiSeriesRendering()
        {
            // Slot 3 receives the view over the offsets, factors and colors texture written by
            // UpdateColorOffsetAndFactorConstantBuffers.
            m_context.GeometryShader.SetShaderResource(3, m_viewFor2DArrayForFloatArrayData);
        }

        /// <summary>
        /// Renders the series of dd. If seriesIndex is negative then all series are rendered, otherwise only the given series.
        /// </summary>
        /// <param name="dd"></param>
        /// <param name="properties"></param>
        /// <param name="seriesIndex"></param>
        public override void RenderMultiSeriesDrawData(RenderingEngine.DrawData dd, MultiSeriesCommonProperties properties, int seriesIndex)
        {
            DrawDataSimple dds = dd as DrawDataSimple;
            if (dds == null || properties == null || dds.VertexBuffer == null)
                return;

            // The initial pipeline state follows series 0's float mode and width, and it is
            // reapplied per series only when those differ.
            bool IsSinglefloat = properties.IsSingleFloat[0];
            float lineWidth = properties.LineWidth[0];


            #region state;
            SetupGSForMultiSeriesRendering();
            //buffer could be recreated since last render cycle so we always call this
            SetupMultiSeriesState(dds.VertexBuffer, IsSinglefloat, lineWidth);

            // Sets the stored rounded-line width to differ from series 0's width.
            m_fLastRoundedLineLineWidth = properties.LineWidth[0] + 1f;

            #endregion


            #region actual draw calls per series
            int startIndex = 0;
            int endIndex = properties.VbStartIndex.Length - 1;
            // A non-negative index limits the loop to that single series, and a negative one draws
            // every series.
            if (0 <= seriesIndex)
            {
                startIndex = seriesIndex;
                endIndex = seriesIndex;

            }

            for (int i = startIndex; i <= endIndex; i++)
            {
                // A line list needs at least two vertices, so shorter series are skipped.
                if (properties.RenderCount[i] < 2)
                    continue;
                if (properties.SetupState[i] == false)
                    SetClipRect(properties.ClipRects[i]);
                if (m_bRasterizerStateChanged)
                    UpdateRasterizeState();

                bool bStencilClipped = false;
                // A clip area is used once. The stencil is cleared, Fill is drawn into it, the
                // clip area is cut out, and then the clip area is disposed and nulled. The stencil
                // passes change the pipeline, so the multi-series state is set up again
                // afterwards.
                if (properties.ClipAreas[i] != null)
                {
                    bStencilClipped = true;
                    DrawData11 clipArea = properties.ClipAreas[i] as DrawData11;
                    ClearStencil(properties.StencilClearColor, 0);
                    DrawDataAsStencil(properties.Fill as DrawData11);
                    ClearDataFromStencil(clipArea);
                    clipArea.Dispose();
                    properties.ClipAreas[i] = null;
                    SetupMultiSeriesState(dds.VertexBuffer, properties.IsSingleFloat[i], lineWidth);
                }

                // Updates the rounded-line constants with this series' width.
                UpdateConstantBufferRoundedLine(properties.LineWidth[i], false);
                if (lineWidth > 1f)
                {
                    //set line and modulator widths
                    m_context.GeometryShader.SetConstantBuffer(12, m_constantBufferRoundedLine);
                }

                // State is rebuilt when float mode or width changes, after stencil clipping, or
                // when the series requests it through SetupState.
                if (properties.IsSingleFloat[i] != IsSinglefloat || bStencilClipped || properties.SetupState[i] || properties.LineWidth[i] != lineWidth)
                {
                    IsSinglefloat = properties.IsSingleFloat[i];
                    lineWidth = properties.LineWidth[i];
                    SetupMultiSeriesState(dds.VertexBuffer, IsSinglefloat, lineWidth);
                }

                // The per-object constant buffer tells the shaders which series is drawn, its
                // width, its y-axis range and its vertex count. It is bound to slot 1 of the
                // vertex and geometry shaders.
                m_lastConstantBufferPerObjectData.SeriesIndex = i;


                m_lastConstantBufferPerObjectData.LineWidth = lineWidth;
                m_lastConstantBufferPerObjectData.YaxisMin = (float)properties.YAxisMinMax[i, 0];//min
                m_lastConstantBufferPerObjectData.YaxisMax = (float)properties.YAxisMinMax[i, 1];//max
                m_lastConstantBufferPerObjectData.VertexCount = properties.RenderCount[i];
                m_context.UpdateSubresource(ref m_lastConstantBufferPerObjectData, m_constantBufferPerObject);
                m_context.VertexShader.SetConstantBuffer(1, m_constantBufferPerObject);
                m_context.GeometryShader.SetConstantBuffer(1, m_constantBufferPerObject);
                // Draws RenderCount vertices starting at the even start vertex computed in
                // UpdateVertexBufferSize.
                m_context.Draw(properties.RenderCount[i], properties.VbStartIndex[i]);

                // The stencil test is switched off after each clipped series, so the next series
                // draws unclipped.
                if (bStencilClipped)
                    DisableStencil();
            }

            #endregion
        }

        /// <summary>
        /// Sets input layout, primitiveTopology, shaders and worldviewProjection matrix.
        /// Then restores rasterizer state and cullMode.
        /// </summary>
        public override void PrepareRenderRectangles()
        {
            #region state

            // Each setter compares against the cached m_last* value first, so unchanged state
            // causes no device call.
            if (m_lastPrimitiveTopology != PrimitiveTopology.TriangleList)
            {
                m_lastPrimitiveTopology = PrimitiveTopology.TriangleList;
                m_context.InputAssembler.PrimitiveTopology = m_lastPrimitiveTopology;
            }

            if (m_lastInputLayout != m_inputLayoutVSPosColor)
            {
                m_lastInputLayout = m_inputLayoutVSPosColor;
                m_context.InputAssembler.InputLayout = m_lastInputLayout;
            }

            if (m_lastVertexShader != m_vertexShaderPassThrough2D)
            {
                m_lastVertexShader = m_vertexShaderPassThrough2D;
                m_context.VertexShader.Set(m_lastVertexShader);
            }

            if (m_lastPixelShader != m_pixelShaderPassThrough2D)
            {
                m_lastPixelShader = m_pixelShaderPassThrough2D;
                m_context.PixelShader.Set(m_lastPixelShader);
            }

            // Rectangles use no geometry shader, so any previously bound one is unbound.
            if (m_lastGS != null)
            {
                m_lastGS = null;
                m_context.GeometryShader.Set(m_lastGS);
            }

            // Culling is turned off, so rectangles draw whatever their winding.
            SetRenderState(RenderState.CullMode, CullMode.None);


            // A pending rasterizer change is applied last, after the cull mode was set.
            if (m_bRasterizerStateChanged)
                UpdateRasterizeState();
            #endregion
        }
        #endregion
    }
}
#pragma warning restore IDE1006 // Naming Styles

/*
 * Holds the Direct3D 11 device-level state of the rendering engine and the code that moves chart
 * data into GPU buffers and issues draws. Back buffers come either from an offscreen render-target
 * texture (WPF or headless) or from the swap chain. Per-draw input layouts are chosen from
 * whichever vertex array a DrawData11 carries, and vertex, instance and multi-series buffers are
 * grown or rewritten through mapped writes, several of them under a lock on the device context.
 * Multi-series rendering runs in two steps: UpdateMultiSeriesDrawData sizes one shared vertex
 * buffer with per-series start offsets and then has UpdateVBFromMSData fill it, and
 * RenderMultiSeriesDrawData later binds geometry-shader inputs and draws each series from its
 * offset. The m_last* fields cache pipeline state so that redundant Set calls on the context are
 * skipped.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using SharpDX.Mathematics.Interop;
using SharpDX.D3DCompiler;
using SharpDX.Direct3D;
using ElvaRo.RenderingDefinitions.InternalExtensions;
using LightningChart = ElvaRo.RenderingEngine;
using System.Runtime.InteropServices;
using System.Windows.Markup.Localizer;

namespace ElvaRo.RenderingEngine11
{
    internal partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
    {
        [NonSerialized]
        private const int MaximumTextureSize = 16384;

        /// <summary>
        /// Device context used for every map, state and draw call in this file; several methods
        /// lock on this object around MapSubresource/UnmapSubresource pairs.
        /// </summary>
        [NonSerialized]
        internal DeviceContext m_context;

        /// <summary>
        /// Constant buffer for per-render data; UpdateProjectionMatrix recreates it through
        /// CreateConstantBuffer when it is missing or disposed.
        /// </summary>
        [NonSerialized]
        private SharpDX.Direct3D11.Buffer m_constantBufferPerRender;
        /// <summary>
        /// Per-draw constant buffer; RenderMultiSeriesDrawData rewrites it from
        /// m_lastConstantBufferPerObjectData before each series draw and binds it to slot 1 of both
        /// the vertex and geometry shader stages.
        /// </summary>
        [NonSerialized]
        private SharpDX.Direct3D11.Buffer m_constantBufferPerObject;
        /// <summary>
        /// Bound to geometry-shader slot 12 for multi-series draws whose line width exceeds 1,
        /// after UpdateConstantBufferRoundedLine has filled it.
        /// </summary>
        [NonSerialized]
        private SharpDX.Direct3D11.Buffer m_constantBufferRoundedLine;

        /// <summary>
        /// Two-row dynamic float4 texture: row 0 holds the packed per-series offsets and factors,
        /// row 1 one color per series. It only grows, see
        /// UpdateColorOffsetAndFactorConstantBuffers.
        /// </summary>
        [NonSerialized]
        private Texture2D m_texture2DForFloatArrayOffsetsFactorsAndColors = null;
        /// <summary>
        /// Shader view of that texture, bound to geometry-shader resource slot 3; disposed whenever
        /// the texture is reallocated so it is rebuilt against the new resource.
        /// </summary>
        [NonSerialized]
        private ShaderResourceView m_viewFor2DArrayForFloatArrayData = null;


        /// <summary>
        /// Floor on the multi-series vertex buffer allocation, multiplied by the series count, so
        /// small data sets do not cause frequent reallocations.
        /// </summary>
        private const int MinimumVbSizePerSeriesWithStride = 32000;

        /// <summary>
        /// Source of the back buffer only in the windowed case, when neither WPF nor headless mode
        /// is on.
        /// </summary>
        [NonSerialized]
        private SharpDX.DXGI.SwapChain m_swapChain;
        [NonSerialized]
        internal SharpDX.Direct3D11.Device m_device;
        /// <summary>
        /// Sample description and format shared by every back-buffer texture made by
        /// CreateTextureAsRenderTarget.
        /// </summary>
        [NonSerialized]
        private SharpDX.DXGI.SampleDescription m_sdBBSampleDescriptor;
        [NonSerialized]
        private Format m_formatBB;
        /// <summary>
        /// When true, render-target textures are created with the Shared option flag.
        /// </summary>
        internal bool m_bHardwareDevice = false;

        /// <summary>
        /// While true, callers run UpdateRasterizeState before drawing so pending rasterizer
        /// changes take effect.
        /// </summary>
        private bool m_bRasterizerStateChanged = false;

        /// <summary>
        /// Pass-through shaders that PrepareRenderRectangles binds for plain colored 2D triangles.
        /// </summary>
        [NonSerialized]
        internal VertexShader m_vertexShaderPassThrough2D = null;
        [NonSerialized]
        internal PixelShader m_pixelShaderPassThrough2D = null;

        /// <summary>
        /// One input layout per vertex format; UpdateInputLayoutAndVectorSource picks among them by
        /// which vertex array a DrawData11 holds.
        /// </summary>
        [NonSerialized]
        private InputLayout m_inputLayoutVSTexture;
        [NonSerialized]
        private InputLayout m_inputLayoutVSTextureInstanced;
        [NonSerialized]
        private InputLayout m_inputLayoutVSPosValue;
        [NonSerialized]
        private InputLayout m_inputLayoutVSPosColor;
        [NonSerialized]
        private InputLayout m_inputLayoutVSPosColorInstanced;
        [NonSerialized]
        private InputLayout m_inputLayoutVSPosNormalColorTexInstanced3D;
        [NonSerialized]
        private InputLayout m_inputLayoutVSPosColorInstanced3DFor2DShapes;
        [NonSerialized]
        private InputLayout m_inputLayoutVSPos3DWithNormalColor;
        [NonSerialized]
        private InputLayout m_inputLayoutVSPos3DWithNormalValue;
        [NonSerialized]
        private InputLayout m_inputLayoutVSPos3DWithValue;
        [NonSerialized]
        private InputLayout m_inputLayoutVSPos3DColor;
        [NonSerialized]
        private InputLayout m_inputLayoutVSPos3DColorTexture;
        [NonSerialized]
        private InputLayout m_inputLayoutVSHairline;

        /// <summary>
        /// Used instead of the texture layouts when a TV2 draw has a nonzero LinePatternScale.
        /// </summary>
        [NonSerialized]
        private InputLayout m_inputLayoutPatternedLine;

        /// <summary>
        /// Buffer pool. UpdateVertexBuffer returns without work while it is null, and the
        /// GetFreeBuffer calls below expect it to be set.
        /// </summary>
        private BufferHandler m_Buffers = null;


        /// <summary>
        /// Set to one more than the first series' line width each time RenderMultiSeriesDrawData
        /// runs.
        /// </summary>
        private float m_fLastRoundedLineLineWidth = 0;

        /// <summary>
        /// Cached copies of the bound topology, layout and shaders. A Set call on the context is
        /// made only when the requested object differs, so any code binding state straight on
        /// m_context must keep these in step or later binds will be skipped.
        /// </summary>
        [NonSerialized]
        private SharpDX.Direct3D.PrimitiveTopology m_lastPrimitiveTopology = PrimitiveTopology.Undefined;
        [NonSerialized]
        private InputLayout m_lastInputLayout = null;
        /// <summary>
        /// Reused struct for the per-object constant buffer; each multi-series draw overwrites its
        /// series index, line width, Y range and vertex count before uploading it.
        /// </summary>
        private ConstPerObjectData m_lastConstantBufferPerObjectData = new ConstPerObjectData();
        [NonSerialized]
        internal VertexShader m_lastVertexShader = null;
        [NonSerialized]
        internal PixelShader m_lastPixelShader = null;
        /// <summary>
        /// Null means no geometry shader is bound; PrepareRenderRectangles resets it to null.
        /// </summary>
        [NonSerialized]
        private GeometryShader m_lastGS = null;

        /// <summary>
        /// Running counter appended to the debug name of each render-target texture; it increases
        /// by one per creation.
        /// </summary>
        private int m_iCreateBufferIndex = 0;

        /// <summary>
        /// Builds a pipe-separated list of the flag names set in fs, in the order of the checks
        /// below, e.g. RenderTarget plus ShaderSample gives "RenderTarget|ShaderSample"; the
        /// trailing pipe is trimmed.
        /// </summary>
        private string FormatSupportToString(FormatSupport fs)
        {
            string sFS = "";
            if ((fs & FormatSupport.BackBufferCast) != 0) sFS += "BackBufferCast|";
            if ((fs & FormatSupport.Blendable) != 0) sFS += "Blendable|";
            if ((fs & FormatSupport.Buffer) != 0) sFS += "Buffer|";
            if ((fs & FormatSupport.CastWithinBitLayout) != 0) sFS += "CastWithinBitLayout|";
            if ((fs & FormatSupport.CpuLockable) != 0) sFS += "CpuLockable|";
            if ((fs & FormatSupport.DepthStencil) != 0) sFS += "DepthStencil|";
            if ((fs & FormatSupport.Display) != 0) sFS += "Display|";
            if ((fs & FormatSupport.InputAssemblyIndexBuffer) != 0) sFS += "InputAssemblyIndexBuffer|";
            if ((fs & FormatSupport.InputAssemblyVertexBuffer) != 0) sFS += "InputAssemblyVertexBuffer|";
            if ((fs & FormatSupport.Mip) != 0) sFS += "Mip|";
            if ((fs & FormatSupport.MipAutogen) != 0) sFS += "MipAutogen|";
            if ((fs & FormatSupport.MultisampleLoad) != 0) sFS += "MultisampleLoad|";
            if ((fs & FormatSupport.MultisampleRenderTarget) != 0) sFS += "MultisampleRenderTarget|";
            if ((fs & FormatSupport.MultisampleResolve) != 0) sFS += "MultisampleResolve|";
            if ((fs & FormatSupport.None) != 0) sFS += "None|";
            if ((fs & FormatSupport.RenderTarget) != 0) sFS += "RenderTarget|";
            if ((fs & FormatSupport.ShaderGather) != 0) sFS += "ShaderGather|";
            if ((fs & FormatSupport.ShaderGatherComparison) != 0) sFS += "ShaderGatherComparison|";
            if ((fs & FormatSupport.ShaderLoad) != 0) sFS += "ShaderLoad|";
            if ((fs & FormatSupport.ShaderSample) != 0) sFS += "ShaderSample|";
            if ((fs & FormatSupport.ShaderSampleComparison) != 0) sFS += "ShaderSampleComparison|";
            if ((fs & FormatSupport.ShaderSampleMonoText) != 0) sFS += "ShaderSampleMonoText|";
            if ((fs & FormatSupport.StreamOutputBuffer) != 0) sFS += "StreamOutputBuffer|";
            if ((fs & FormatSupport.Texture1D) != 0) sFS += "Texture1D|";
            if ((fs & FormatSupport.Texture2D) != 0) sFS += "Texture2D|";
            if ((fs & FormatSupport.Texture3D) != 0) sFS += "Texture3D|";
            if ((fs & FormatSupport.TextureCube) != 0) sFS += "TextureCube|";
            if ((fs & FormatSupport.TypedUnorderedAccessView) != 0) sFS += "TypedUnorderedAccessView|";
            // Returning early avoids Substring with a length of -1 when no flag matched.
            if (sFS.Length == 0) return sFS;
            return sFS.Substring(0, sFS.Length - 1);
        }

        /// <summary>
        /// WPF and headless modes render into an offscreen texture made by
        /// CreateTextureAsRenderTarget; otherwise buffer 0 of the swap chain is taken. Either way
        /// the texture is wrapped in a TextureUV, and tags appended to its debug name record where
        /// it came from.
        /// </summary>
        private TextureUV CreateBackBuffer(int width, int height)
        {
            Texture2D backBuffer = null;
            TextureUV TV;
            string sDbugName;

            if (m_bIsWPFControl || m_bHeadless)
            {
                backBuffer = CreateTextureAsRenderTarget(width, height);
                // Both tags are appended when headless and WPF mode are set together.
                if (m_bHeadless) backBuffer.DebugName += "|Headless|";
                if (m_bIsWPFControl) backBuffer.DebugName += "|WPF|";
                // The += inside the argument updates DebugName first, so UpdateTextureDebugName
                // receives the combined string.
                UpdateTextureDebugName(backBuffer, backBuffer.DebugName += "@CreateBackBuffer()@RenderingEngine11.cs");
            }
            else
            {
                // Needs the swap chain to exist; only reached when neither WPF nor headless mode
                // is on.
                backBuffer = this.m_swapChain.GetBackBuffer<Texture2D>(0);

                UpdateTextureDebugName(backBuffer, backBuffer.DebugName += "|WinForms|" + "@CreateBackBuffer()@RenderingEngine11.cs");

            }

            TV = new TextureUV(this, backBuffer, false);

            return TV;
        }

        /// <summary>
        /// Creates a single-mip, single-slice texture bindable both as a render target and as a
        /// shader resource, using the back-buffer format and sample description, so it can be drawn
        /// into and then sampled.
        /// </summary>
        private Texture2D CreateTextureAsRenderTarget(int width, int height)
        {
            Texture2DDescription desc = new Texture2DDescription();
            desc.ArraySize = 1;
            desc.BindFlags = BindFlags.RenderTarget | BindFlags.ShaderResource;
            desc.CpuAccessFlags = 0;
            desc.Format = m_formatBB;
            desc.MipLevels = 1;

            // Hardware devices get a texture that another Direct3D device can open through
            // sharing; software devices use no option flags.
            if (m_bHardwareDevice) desc.OptionFlags = ResourceOptionFlags.Shared; else desc.OptionFlags = 0;

            desc.SampleDescription = m_sdBBSampleDescriptor;
            desc.Usage = ResourceUsage.Default;
            desc.Width = width;
            desc.Height = height;
            Texture2D bufTemplate = new Texture2D(m_device, desc);
            // Each texture gets a distinct debug name from the running counter, e.g. tex2D_0 then
            // tex2D_1.
            UpdateTextureDebugName(bufTemplate, "tex2D_" + m_iCreateBufferIndex + "@CreateTextureAsRenderTarget()@RenderingEngine11.cs");
            m_iCreateBufferIndex++;
            return bufTemplate;
        }

        /// <summary>
        /// Maps pixel coordinates to clip space with the origin at the top-left: x from 0 to width
        /// and y from 0 to height (y grows downward) go to -1..1, depth 0..1. For width 800, x =
        /// 400 maps to 0, and y = 0 maps to the top edge.
        /// </summary>
        private void UpdateProjectionMatrix(float width, float height)
        {
            m_viewAndProjectionMatrix = Matrix.OrthoOffCenterLH(0f, width, height, 0f, 0f, 1f);

            // Transposed because HLSL constant buffers default to column-major packing while
            // SharpDX matrices are row-major.
            m_viewAndProjectionMatrix = Matrix.Transpose(m_viewAndProjectionMatrix);

            // Makes sure the per-render constant buffer exists before anything uploads the matrix
            // to it.
            if (m_constantBufferPerRender == null || m_constantBufferPerRender.IsDisposed)
                CreateConstantBuffer();
        }

        /// <summary>
        /// Picks the first non-empty vertex array in the fixed order TV2, V2CI, V2V, V3CI, V3NCI,
        /// V3NV, V3V, TV3, Hairline and sets CurrentVectorSource and InputLayout to match. A draw
        /// that fills two arrays uses only the earlier one; if all are empty, both fields keep
        /// their earlier values.
        /// </summary>
        private void UpdateInputLayoutAndVectorSource(ref DrawData11 dd)
        {
            if (dd == null) return;

            if (dd.TV2 != null && dd.TV2.Length != 0)
            {
                dd.CurrentVectorSource = DrawData11.VectorSource.TV2;

                // Pattern scale wins over instancing: a patterned TV2 line uses the patterned
                // layout even when InstanceCount is above 0.
                if (dd.LinePatternScale != 0) dd.InputLayout = m_inputLayoutPatternedLine;
                else if (0 < dd.InstanceCount) dd.InputLayout = m_inputLayoutVSTextureInstanced;
                else dd.InputLayout = m_inputLayoutVSTexture;
            }
            else if (dd.V2CI != null && dd.V2CI.Length != 0)
            {
                dd.CurrentVectorSource = DrawData11.VectorSource.V2CI;
                // Instancing here is keyed on Instance2DPos being non-null, not on InstanceCount.
                if (dd.Instance2DPos != null) dd.InputLayout = m_inputLayoutVSPosColorInstanced;
                else dd.InputLayout = m_inputLayoutVSPosColor;
            }
            else if (dd.V2V != null && dd.V2V.Length != 0)
            {
                dd.CurrentVectorSource = DrawData11.VectorSource.V2V;
                dd.InputLayout = m_inputLayoutVSPosValue;
            }
            else if (dd.V3CI != null && dd.V3CI.Length != 0)
            {
                dd.CurrentVectorSource = DrawData11.VectorSource.V3CI;
                // 3D color vertices with per-instance 3D positions use the instanced layout for 2D
                // shapes.
                if (dd.Instance3DPos != null) dd.InputLayout = m_inputLayoutVSPosColorInstanced3DFor2DShapes;
                else dd.InputLayout = m_inputLayoutVSPos3DColor;
            }
            else if (dd.V3NCI != null && dd.V3NCI.Length != 0)
            {
                if (dd.Instance3DPos != null) dd.InputLayout = m_inputLayoutVSPosNormalColorTexInstanced3D; else dd.InputLayout = m_inputLayoutVSPos3DWithNormalColor;
                dd.CurrentVectorSource = DrawData11.VectorSource.V3NCI;
            }
            else if (dd.V3NV != null && dd.V3NV.Length != 0)
            {
                dd.InputLayout = m_inputLayoutVSPos3DWithNormalValue;
                dd.CurrentVectorSource = DrawData11.VectorSource.V3NV;
            }
            else if (dd.V3V != null && dd.V3V.Length != 0)
            {
                dd.InputLayout = m_inputLayoutVSPos3DWithValue;
                dd.CurrentVectorSource = DrawData11.VectorSource.V3V;
            }
            else if (dd.TV3 != null && dd.TV3.Length != 0)
            {
                dd.InputLayout = m_inputLayoutVSPos3DColorTexture;
                dd.CurrentVectorSource = DrawData11.VectorSource.TV3;
            }
            else if (dd.Hairline != null && dd.Hairline.Length != 0)
            {
                dd.InputLayout = m_inputLayoutVSHairline;
                dd.CurrentVectorSource = DrawData11.VectorSource.Hairline;
            }
            else
            {
            }
        }

        private void WarnDDUseSkipped(int SkipCount, DrawData11 dd)
        {
        }


        /// <summary>
        /// Skips work when the vertex data is clean and a buffer already exists, unless Force is
        /// set; otherwise it recomputes count, stride and source on dd and hands the upload to the
        /// buffer pool.
        /// </summary>
        private void UpdateVertexBuffer(ref DrawData11 dd, bool Force = false)
        {
            if (dd == null) return;

            if (!dd.VertexDataDirty && !Force && dd.VertexBuffer != null)
            {
                return;
            }
            try
            {
                dd.UpdateVertexCountStrideAndSource();

                var newbufsize = dd.VertexCount * dd.VertexStride;

                        if (m_Buffers == null)
                        {
                            return;
                        }
                        m_Buffers.UpdateVertexBuffer(dd, Force);
            }
            catch (SharpDXException sdxe)
            {
                // On a SharpDX failure the context is flushed before the exception is rethrown, so
                // commands already queued are submitted.
                if (m_context != null) m_context.Flush();
                throw (sdxe);
            }
            catch (Exception e) { throw (e); }
        }

        /// <summary>
        /// Uploads per-instance streams. Colors of a ColoredDrawData11 are uploaded only when
        /// marked dirty; positions (2D before 3D), per-instance colors and 2D and 3D sizes are
        /// pushed on every call, and null or empty arrays leave their buffer untouched.
        /// InstanceDataDirty is cleared at the end.
        /// </summary>
        private void UpdateInstanceBuffer(DrawData11 dd)
        {
            if (dd is ColoredDrawData11)
            {
                var ddC = dd as ColoredDrawData11;
                if (ddC.ColorsDirty)
                {
                    UpdateDataBuffer(ref ddC.ColorsBuffer, ddC.Colors);
                    ddC.MarkColorsUpdated();
                }
            }
            // 2D and 3D positions share InstancePosBuffer, so at most one of them is uploaded.
            if (dd.Instance2DPos != null)
            {
                UpdateDataBuffer(ref dd.InstancePosBuffer, dd.Instance2DPos);
            }
            else if (dd.Instance3DPos != null)
            {
                UpdateDataBuffer(ref dd.InstancePosBuffer, dd.Instance3DPos);
            }
            UpdateDataBuffer(ref dd.InstanceColorBuffer, dd.InstanceColor);
            UpdateDataBuffer(ref dd.Instance2DSizeBuffer, dd.Instance2DSizes);
            UpdateDataBuffer(ref dd.Instance3DSizeBuffer, dd.Instance3DSizes);
            dd.InstanceDataDirty = false;
        }
        /// <summary>
        /// Keeps buffer in step with data. A buffer of exactly the needed byte size is rewritten in
        /// place with a discard map; any other size is disposed and recreated as a dynamic,
        /// CPU-writable vertex buffer holding data. Null or empty data leaves buffer as it is.
        /// </summary>
        private void UpdateDataBuffer<T>(ref SharpDX.Direct3D11.Buffer buffer, T[] data)
            where T : struct
        {
            if (data != null && data.Length != 0)
            {
                // Byte size uses the marshaled struct size, e.g. 100 elements of an 8-byte struct
                // give 800 bytes.
                var size = Marshal.SizeOf(default(T)) * data.Length;

                if (buffer == null || buffer.Description.SizeInBytes != size)
                {
                    if (buffer != null)                    
                        DisposeItem(ref buffer);

                    buffer = SharpDX.Direct3D11.Buffer.Create(m_device, SharpDX.Direct3D11.BindFlags.VertexBuffer, data, size,
                            ResourceUsage.Dynamic, CpuAccessFlags.Write, ResourceOptionFlags.None, 0);
                }
                else
                    UpdateCpuWritableBuffer<T>(buffer, data);
            }
        }

        /// <summary>
        /// Drops one COM reference held for obj. Without allowDispose, a texture, surface or other
        /// ComObject gets one Marshal.Release on its native pointer. With allowDispose (never for a
        /// Device), objects with no COM pointer are disposed outright, and COM objects are disposed
        /// when a reference probe reports a count of 1 or less, else released once. Null does
        /// nothing.
        /// </summary>
        internal static void ReleaseReference(object obj, bool allowDispose = false)
        {
            if (obj != null)
            {
                IDisposable disposable = obj as IDisposable;
                allowDispose = allowDispose && !(obj is SharpDX.Direct3D11.Device) && disposable != null;
                IntPtr ptr = IntPtr.Zero;
                if (obj is SharpDX.Direct3D11.Texture2D) ptr = (obj as SharpDX.Direct3D11.Texture2D).NativePointer;
                else if (obj is SharpDX.DXGI.Surface) ptr = (obj as SharpDX.DXGI.Surface).NativePointer;
                else if (obj is SharpDX.ComObject) ptr = (obj as SharpDX.ComObject).NativePointer;
                else if (allowDispose)
                {
                    disposable.Dispose();// OK no pointer
                    return;
                }
                int iRefCount = 1;
                if (allowDispose)
                {
                    if (ptr != IntPtr.Zero)
                    {
                        // AddRef followed by Release leaves the count unchanged and yields the
                        // current count; a result of 2 means another holder remains, so only one
                        // release is done below.
                        iRefCount = Marshal.AddRef(ptr);
                        iRefCount = Marshal.Release(ptr);
                    }
                    if (1 < iRefCount)
                    {
                    }
                    else
                    {
                        disposable.Dispose();
                        return;
                    }
                }
                if (ptr != IntPtr.Zero)
                {
                    Marshal.Release(ptr);
                }
            }
        }

        /// <summary>
        /// Replaces the whole contents of a dynamic buffer: WriteDiscard hands out fresh memory, so
        /// pending GPU reads of the old contents are not disturbed, and the array is copied from
        /// the start. The array must fit the buffer; UpdateDataBuffer calls this only when the
        /// sizes match. Null or disposed buffers are skipped.
        /// </summary>
        internal void UpdateCpuWritableBuffer<T>(SharpDX.Direct3D11.Buffer DestBuffer, T[] InArray) where T : struct
        {
            if (DestBuffer == null || DestBuffer.IsDisposed) return;
            DataStream dsStream;
            // Map and unmap are paired inside the lock so no other thread uses the context between
            // them.
            lock (m_context)
            {
                m_context.MapSubresource(DestBuffer, MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None, out dsStream);
                dsStream.WriteRange<T>(InArray);
                m_context.UnmapSubresource(DestBuffer, 0);
            }
            dsStream.Dispose();
        }
        

        /// <summary>
        /// Packs per-series parameters into a two-row float4 texture for the geometry shader: row 0
        /// receives every float of aaOffsetsAndFactor back to back, row 1 one color per series. The
        /// width is colors.Length texels, so row 0 holds 4 floats per series, e.g. 3 series with 4
        /// floats each fill 3 texels. colors needs at least as many entries as aaOffsetsAndFactor.
        /// </summary>
        public override unsafe void UpdateColorOffsetAndFactorConstantBuffers(ColorRD[] colors, float[][] aaOffsetsAndFactor)
        {
            const int ELEMENTS_PER_POINT = 2;
            int iRequiredWidth = colors.Length;

			if (m_texture2DForFloatArrayOffsetsFactorsAndColors == null || m_texture2DForFloatArrayOffsetsFactorsAndColors.Description.Width < iRequiredWidth)
            {
                Texture2DDescription desc = new Texture2DDescription
                {
                    ArraySize = 1,
                    BindFlags = BindFlags.ShaderResource,
                    CpuAccessFlags = CpuAccessFlags.Write,
                    Format = Format.R32G32B32A32_Float,
                    MipLevels = 1,
                    OptionFlags = ResourceOptionFlags.None,
                    SampleDescription = new SharpDX.DXGI.SampleDescription(1, 0),
                    Usage = ResourceUsage.Dynamic,
                    Width = iRequiredWidth,
                    Height = ELEMENTS_PER_POINT,
                };
                // The texture is reallocated only when colors outgrows its current width; the old
                // shader view is disposed with it and rebuilt further down.
                if (m_texture2DForFloatArrayOffsetsFactorsAndColors != null) m_texture2DForFloatArrayOffsetsFactorsAndColors.Dispose();
                m_texture2DForFloatArrayOffsetsFactorsAndColors = new Texture2D(m_device, desc);
                DisposeItem(ref m_viewFor2DArrayForFloatArrayData);
            }

            // WriteDiscard invalidates the previous contents, so everything the shader reads must
            // be written again on each call.
            DataBox db = m_context.MapSubresource(m_texture2DForFloatArrayOffsetsFactorsAndColors, 0, MapMode.WriteDiscard, SharpDX.Direct3D11.MapFlags.None);

            float* ptrFOAF = (float*)(db.DataPointer.ToPointer());
            // Colors start one row pitch past the start, on row 1; the pitch can be larger than
            // the width times 16 bytes, which is why RowPitch is used rather than a computed
            // offset.
            RawColor4* ptrColors = (RawColor4*)(db.DataPointer.ToInt64() + db.RowPitch);

            for (int i = 0; i < aaOffsetsAndFactor.GetLength(0); i++)
            {
                for (int j = 0; j < aaOffsetsAndFactor[i].Length; j++)
                    *ptrFOAF++ = aaOffsetsAndFactor[i][j];
                *ptrColors++ = colors[i].ToRawColor4();
            }
            m_context.UnmapSubresource(m_texture2DForFloatArrayOffsetsFactorsAndColors, 0);

            // Created on first use and after each reallocation.
            if (m_viewFor2DArrayForFloatArrayData == null)
            {
                ShaderResourceViewDescription SRVdescription = new ShaderResourceViewDescription();
                SRVdescription.Buffer.ElementCount = 1;
                SRVdescription.Buffer.ElementOffset = 0;
                SRVdescription.Buffer.ElementWidth = 16;
                SRVdescription.Dimension = ShaderResourceViewDimension.Texture2D;
                SRVdescription.Format = m_texture2DForFloatArrayOffsetsFactorsAndColors.Description.Format;
                SRVdescription.Texture2D.MipLevels = 1;
                SRVdescription.Texture2D.MostDetailedMip = 0;
                m_viewFor2DArrayForFloatArrayData = new ShaderResourceView(m_device, m_texture2DForFloatArrayOffsetsFactorsAndColors, SRVdescription);
            }
        }

        /// <summary>
        /// Streams float blocks into a dynamic vertex buffer, appending only new blocks when it
        /// can. A buffer too small for the point count, or a forced refresh, triggers a full
        /// rewrite from m_iAllDataStartIndex with WriteDiscard; otherwise newly added blocks go
        /// after m_iBufferUsedFloatCount with NoOverwrite so data the GPU may be reading stays
        /// intact. Returns true when a full rewrite was set up.
        /// </summary>
        internal unsafe bool UpdateCpuWritableBuffer(DrawDataFloatArray drawData)
        {
            bool bFirstData = false;
            if (drawData.m_bForceVBRefresh) drawData.m_iBufferUsedFloatCount = 0;
            int iPointCount = drawData.m_iActualPointCount;
            // Capacity below is counted in slots of floatPerPoint floats.
            int floatPerPoint = 4;
            if (drawData.VertexBuffer == null || drawData.m_iBufferFloatAvailSpace < iPointCount)
            {
                // Reserves 1000 extra slots so the next appends need no new buffer, e.g. 5000
                // points ask for 6000 slots and a size argument of 24000.
                int iReqDataSize = iPointCount + 1000;
                int iReqBufferSize = floatPerPoint * iReqDataSize;
                BufferSettings bufferSettings = new BufferSettings
                {
                    Binding = SharpDX.Direct3D11.BindFlags.VertexBuffer,
                    ResourceUsage = SharpDX.Direct3D11.ResourceUsage.Dynamic,
                    CpuAccess = SharpDX.Direct3D11.CpuAccessFlags.Write,
                    ResourceOptions = SharpDX.Direct3D11.ResourceOptionFlags.None,
                };
                if (drawData.VertexBuffer != null) drawData.VertexBuffer.Dispose();
                drawData.VertexBuffer = m_Buffers.GetFreeBuffer(bufferSettings, iReqBufferSize, floatPerPoint, false);
                drawData.m_iBufferFloatAvailSpace = iReqDataSize;
                // A new buffer holds no data yet, so a full refresh is forced.
                drawData.m_bForceVBRefresh = true;
            }
            if (drawData.m_bForceVBRefresh)
            {
                // A full refresh restarts from the oldest block and recomputes how many blocks
                // must be written.
                drawData.m_iAddedDataStartBlockIndex = drawData.m_iAllDataStartIndex;
                drawData.UpdateAddedBlockCount();
                drawData.m_bNewDataAdded = true;
                drawData.m_iBufferUsedFloatCount = 0;
                bFirstData = true;
            }
            if (drawData.m_aaDataOriginal != null && drawData.m_bNewDataAdded)
            {
                drawData.m_bForceVBRefresh = false;
                drawData.m_bNewDataAdded = false;

                MapMode mapmode = bFirstData ? MapMode.WriteDiscard : MapMode.NoOverwrite;

                DataBox db;

                lock (m_context)
                {
                    db = m_context.MapSubresource(drawData.VertexBuffer.Buffer, 0, mapmode, SharpDX.Direct3D11.MapFlags.None);
                }

                // Byte offset of the first free float, 4 bytes per float, e.g. 1200 used floats
                // start writing at byte 4800.
                long lOffset = (drawData.m_iBufferUsedFloatCount * floatPerPoint);


                int iDataIndex = drawData.m_iAddedDataStartBlockIndex;
                int iTotalCount = drawData.m_iTotalBlockCount;
                {
                    float* ptrCurrent = (float*)(new IntPtr(db.DataPointer.ToInt64() + lOffset).ToPointer());

                    // Walks m_iAddedBlockCount blocks from the start index, treating
                    // m_aaDataOriginal as a ring of m_iTotalBlockCount blocks whose index wraps to
                    // 0 at the end.
                    for (int i = 0; i < drawData.m_iAddedBlockCount; i++)
                    {
                        float[] subData = drawData.m_aaDataOriginal[iDataIndex];
                        if (subData != null)
                        {
                            // Length & 3 is what is left after whole groups of four, e.g. 10
                            // floats give two groups of four and a remainder of 2.
                            int iRemainder = subData.Length & 3;
                            int iCount = subData.Length - iRemainder;
                            int k = 0;
                            while (k < iCount) //Unroll the loop, write 4 floats at the time
                            {
                                *ptrCurrent = subData[k];
                                ptrCurrent[1] = subData[k + 1];
                                ptrCurrent[2] = subData[k + 2];
                                ptrCurrent[3] = subData[k + 3];
                                ptrCurrent = ptrCurrent + 4;
                                k += 4;
                            }

                            for (int j = 0; j < iRemainder; j++) //Get any remainders
                            {
                                *ptrCurrent = subData[k++];
                                ptrCurrent = ptrCurrent + 1;
                            }
                            drawData.m_iBufferUsedFloatCount += subData.Length;
                            iDataIndex++;
                            if (iTotalCount <= iDataIndex) iDataIndex = 0;
                        }
                        else
                        {
                            // Shouldnt happen
                        }
                    }
                }
                lock (m_context)
                {
                    m_context.UnmapSubresource(drawData.VertexBuffer.Buffer, 0);
                }

            }
            else
            {
            }

            return bFirstData;
        }


        #region Rounded lines


        /// <summary>
        /// Lays out one shared vertex buffer for all series and makes sure it is large enough. Each
        /// series with data gets a start offset in VbStartIndex, a float count per point in
        /// FloatCountPerItem and reserved space in VbSpace. A pooled buffer is acquired again when
        /// the current one is invalid, too small, or over twice the needed size. Returns null when
        /// dd is another DrawData type or properties is null, and creates a DrawDataSimple when dd
        /// is null.
        /// </summary>
        private DrawDataSimple UpdateVertexBufferSize(ref LightningChart.DrawData dd, double[][,] aaDataResampled, float[][][] aaaBlockDataFloat, double[][][,] aaaBlockDataDouble, int stride, MultiSeriesCommonProperties properties)
        {
            DrawDataSimple data = dd as DrawDataSimple;
            if (dd != null && data == null)
                return null;
            if (properties == null)
                return null;
            if (data == null)
            {
                data = new DrawDataSimple(this);
                dd = data;
            }
            int iSeriesCount = properties.Color.Length; //those that have data ussually (though maybe some need to have more shapes (thick lines i.e.) than rendered now (caching and stuff.

            int iAllocNow = 0;
            int iFloats = 0;
            properties.VbStartIndex[0] = 0;
            for (int i = 0; i < iSeriesCount; i++)
            {
                // With no data source at all, every series is marked unallocated with start -1 and
                // zero space.
                if (aaDataResampled == null && aaaBlockDataFloat == null && aaaBlockDataDouble == null)
                {
                    properties.VbStartIndex[i] = -1;
                    properties.VbSpace[i] = 0;
                    continue;
                }
                // Resampled data uses 4 floats per point, float blocks 1 float, double blocks 2
                // floats; block data is sized by RenderCount instead of PointCount when
                // OptimizeVertexBuffer is set.
                int seriesStride = 2;//2 floats/point 
                properties.IsSingleFloat[i] = false;
                int iPointCount = properties.PointCount[i];
                if (aaDataResampled != null && aaDataResampled[i] != null)
                {
                    seriesStride = 4; //4 floats/point 
                }
                else if (aaaBlockDataFloat != null && aaaBlockDataFloat[i] != null)
                {
                    seriesStride = 1;//1 float/point
                    properties.IsSingleFloat[i] = true;
                    if (properties.OptimizeVertexBuffer[i])
                    {
                        iPointCount = properties.RenderCount[i];
                    }
                }
                else if (aaaBlockDataDouble != null && aaaBlockDataDouble[i] != null)
                {
                    if (properties.OptimizeVertexBuffer[i])
                    {
                        iPointCount = properties.RenderCount[i];
                    }
                }
                else continue;//No need to alloc

                properties.VbStartIndex[i] = iFloats;
                properties.FloatCountPerItem[i] = seriesStride;
                stride = 4 * seriesStride;
                // Reserves room for one point per back-buffer column or for the point count,
                // whichever is larger, e.g. 2 floats per point give 8 per point, so 1000 columns
                // and 600 points yield 8000.
                int iBoundaryIndex = m_iBackBufferW * stride;
                if (iBoundaryIndex < iPointCount * stride) iBoundaryIndex = iPointCount * stride;

                // Adds 25% headroom and clears the lowest bit, 8000 becoming 10000; iFloats then
                // advances by a quarter of that with its lowest bit cleared, 2500, keeping each
                // start index even.
                properties.VbSpace[i] = (iBoundaryIndex + (iBoundaryIndex >> 2)) & -2;
                iFloats += (properties.VbSpace[i] >> 2) & ~1;  //Each render call (series) must start to be aligned to 8 bytes.
                iAllocNow += properties.VbSpace[i];
            }

            //Request buffer from pool

            if (data.VertexBuffer == null || !data.VertexBuffer.BufferValid || data.VertexBuffer.AvailableSize < iAllocNow || iAllocNow < data.VertexBuffer.AvailableSize / 2)
            {
                //Room for 25% expansion
                int c25 = iAllocNow >> 2;
                // Adds 25% growth room, e.g. 10000 becomes 12500, then raises the total to at
                // least the per-series minimum times the series count.
                iAllocNow += c25;
                if (iAllocNow < MinimumVbSizePerSeriesWithStride * iSeriesCount) iAllocNow = MinimumVbSizePerSeriesWithStride * iSeriesCount;//The data can contain more than is being rendered. This helps reduce VB reallocs

                //New vertex buffer needed

                BufferSettings bufferSettings = new BufferSettings
                {
                    Binding = SharpDX.Direct3D11.BindFlags.VertexBuffer,
                    ResourceUsage = SharpDX.Direct3D11.ResourceUsage.Dynamic,
                    CpuAccess = SharpDX.Direct3D11.CpuAccessFlags.Write,
                    ResourceOptions = SharpDX.Direct3D11.ResourceOptionFlags.None,
                };
                if (data.VertexBuffer != null) data.VertexBuffer.Dispose();
                // The stride argument 8 matches two-float vertices; RenderMultiSeriesDrawData
                // halves the even VbStartIndex to get a vertex index for non-single-float data.
                data.VertexBuffer = m_Buffers.GetFreeBuffer(bufferSettings, iAllocNow, 8, false);

                // Marks the data for a full rewrite into the new buffer.
                data.m_bRefreshRequired = true;
            }


            return data;
        }

        /// <summary>
        /// Binds the draw data's buffer at input slot 0 with its stored stride and offset 0; null
        /// data or a null buffer leaves the slot unchanged.
        /// </summary>
        private void SetupSingleVertexBuffer(DrawDataSimple dd, MultiSeriesCommonProperties properties)
        {
            if (dd != null && dd.VertexBuffer != null)
            {
                m_context.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(dd.VertexBuffer, dd.VertexBuffer.Stride, 0));
            }
        }
        #endregion

        /// <summary>
        /// Sizing may replace dd with a new DrawDataSimple, or set it to null when dd is of another
        /// type or properties is null; only after that is the vertex data written.
        /// </summary>
        public override void UpdateMultiSeriesDrawData(ref LightningChart.DrawData dd, double[][,] aaDataResampled, float[][][] aaaBlockDataFloat, double[][][,] aaaBlockDataDouble, MultiSeriesCommonProperties properties)
        {
            DrawDataSimple dataSimple = UpdateVertexBufferSize(ref dd, aaDataResampled, aaaBlockDataFloat, aaaBlockDataDouble, 8, properties);
            dd = dataSimple;
            if (dataSimple == null) return;
            UpdateVBFromMSData(dataSimple, aaDataResampled, aaaBlockDataFloat, aaaBlockDataDouble, properties);
        }

        /// <summary>
        /// Binds the offsets, factors and colors texture view to geometry-shader resource slot 3;
        /// UpdateColorOffsetAndFactorConstantBuffers must have run first, or a null view is bound.
        /// </summary>
        private void SetupGSForMultiSeriesRendering()
        {
            m_context.GeometryShader.SetShaderResource(3, this.m_viewFor2DArrayForFloatArrayData);
        }

        /// <summary>
        /// Draws every series, or only seriesIndex when it is 0 or more, from the shared buffer.
        /// State is set up from series 0 first, then reapplied only when a series changes
        /// single-float mode or line width, needs stencil clipping, or has SetupState set. Each
        /// draw gets its own per-object constants for index, width, Y range and vertex count.
        /// </summary>
        public override void RenderMultiSeriesDrawData(LightningChart.DrawData dd, MultiSeriesCommonProperties properties, int seriesIndex)
        {
            DrawDataSimple data = dd as DrawDataSimple;
            if (!(data != null && properties != null))
            {
                return;
            }
            if (data.VertexBuffer == null)
            {
                return;
            }
            bool bIsSingleFloat = properties.IsSingleFloat[0];

            float fLineWidth = properties.LineWidth[0];

            SetupGSForMultiSeriesRendering();
            SetupMultiSeriesState(data.VertexBuffer, bIsSingleFloat, fLineWidth);

            m_fLastRoundedLineLineWidth = properties.LineWidth[0] + 1;

            int iFrom = 0;
            int iTo = properties.VbStartIndex.Length - 1;

            if (0 <= seriesIndex)
            {
                iFrom = seriesIndex;
                iTo = iFrom;
            }
            for (int i = iFrom; i <= iTo; i++)
            {
                // A line needs at least two points, so shorter series are skipped.
                if (properties.RenderCount[i] < 2)
                {
                    continue;
                }

                // The series' clip rectangle is applied here only when SetupState is false.
                if (!properties.SetupState[i]) SetClipRect(properties.ClipRects[i]);

                if (m_bRasterizerStateChanged) UpdateRasterizeState();


                bool stencil = false;
                // A clip area turns on stencil clipping for this series: the stencil is cleared,
                // the Fill shape written to it and the clip area cut out. The clip area is
                // disposed and removed so it serves one draw, and the series state is set again
                // because the stencil passes rebind the pipeline.
                if (properties.ClipAreas[i] != null)
                {
                    stencil = true;
                    DrawData11 clipper = properties.ClipAreas[i] as DrawData11;
                    ClearStencil(properties.StencilClearColor, 0);
                    DrawDataAsStencil(properties.Fill as DrawData11);
                    ClearDataFromStencil(clipper);
                    clipper.Dispose();
                    properties.ClipAreas[i] = null;
                    SetupMultiSeriesState(data.VertexBuffer, properties.IsSingleFloat[i], fLineWidth);
                }

                UpdateConstantBufferRoundedLine(properties.LineWidth[i], false);
                // The check uses the width in effect before this series' state update below.
                if (1 < fLineWidth) m_context.GeometryShader.SetConstantBuffer(12, m_constantBufferRoundedLine);

                if ((bIsSingleFloat != properties.IsSingleFloat[i] || stencil) || properties.SetupState[i] ||
                    (properties.LineWidth[i] != fLineWidth))
                {
                    bIsSingleFloat = properties.IsSingleFloat[i];
                    fLineWidth = properties.LineWidth[i];
                    SetupMultiSeriesState(data.VertexBuffer, bIsSingleFloat, fLineWidth);
                }

                m_lastConstantBufferPerObjectData.SeriesIndex = i;
                m_lastConstantBufferPerObjectData.LineWidth = fLineWidth;
                m_lastConstantBufferPerObjectData.YaxisMin = (float)properties.YAxisMinMax[i, 0];
                m_lastConstantBufferPerObjectData.YaxisMax = (float)properties.YAxisMinMax[i, 1];
                m_lastConstantBufferPerObjectData.VertexCount = properties.RenderCount[i];

                m_context.UpdateSubresource(ref m_lastConstantBufferPerObjectData, m_constantBufferPerObject);

                m_context.VertexShader.SetConstantBuffer(1, m_constantBufferPerObject);
                m_context.GeometryShader.SetConstantBuffer(1, m_constantBufferPerObject);

                // Single-float data has one float per vertex, so VbStartIndex is the start vertex
                // as is; other formats halve it, e.g. float offset 2500 becomes vertex 1250 with
                // 8-byte vertices.
                if (bIsSingleFloat) m_context.Draw(properties.RenderCount[i], properties.VbStartIndex[i]);
                else m_context.Draw(properties.RenderCount[i], properties.VbStartIndex[i] / 2);

                // Stencil is disabled after each clipped series so the next one draws unclipped.
                if (stencil) DisableStencil();
            }
        }

        /// <summary>
        /// Sets the pipeline for plain colored 2D triangles: triangle list, position-color layout,
        /// pass-through vertex and pixel shaders, no geometry shader and culling off. Each setting
        /// goes through the m_last* cache, so unchanged state is not bound again.
        /// </summary>
        public override void PrepareRenderRectangles()
        {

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
            if (m_lastGS != null)
            {
                m_lastGS = null;
                m_context.GeometryShader.Set(m_lastGS);
            }
            SetRenderState(RenderState.CullMode, CullMode.None);
            // Pending rasterizer changes are applied before any rectangles are drawn.
            if (m_bRasterizerStateChanged) UpdateRasterizeState();
        }
    }
}

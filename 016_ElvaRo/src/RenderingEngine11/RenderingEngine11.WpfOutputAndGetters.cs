/*
 * Presents each rendered frame inside a WPF host and exposes read-only queries on the Direct3D 11
 * device for the engine base class. EndRenderWPF chooses the buffer to show and resolves it to a
 * single-sample texture with ConvertMultiSampleToNonMS. It then either opens that texture as a
 * shared Direct3D9Ex surface for D3DImage or copies it through a CPU staging texture into a
 * WriteableBitmap. The shared path uses a cached event query and a Direct3D9Ex device, which
 * GetD9QueryGpuRendering and CheckAndCreateD9DeviceForWPF create on first use. The resolved
 * texture, the D3D9 surface, the staging texture and the bitmap are kept in fields across frames
 * and rebuilt when the frame size changes. The remaining methods report device state,
 * capabilities, clip rectangle, surface sizes and draw-data properties.
 */
using System;

using SharpDX;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using System.Security;
using SharpDX.Mathematics.Interop;
using System.Linq;
using SharpDX.D3DCompiler;
using System.Diagnostics;
using SharpDX.Direct3D;


using InfoQueueFilter = SharpDX.Direct3D11.InfoQueueFilter;
using Resource = SharpDX.Direct3D11.Resource;


using Windows_Forms = System.Windows.Forms;
using Windows_Int32Rect = System.Windows.Int32Rect;
using Windows_Interop = System.Windows.Interop;
using Windows_Media = System.Windows.Media;
using Windows_Threading = System.Windows.Threading;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows;
using System.Threading;
using System.Windows.Controls;
using MapFlags = SharpDX.Direct3D11.MapFlags;

namespace ElvaRo.RenderingEngine11
{
    partial class RenderingEngine11 : RenderingEngine.RenderingEngineBase, RenderingDefinitions.IDebugRE
    {
        /// <summary>
        /// Disposes any existing DXGI factory before creating a new Factory1, so repeated calls
        /// leave one live factory in m_factory.
        /// </summary>
        private void CreateFactory()
        {
            if (m_factory != null)
            {
                DisposeItem(ref m_factory);
            }
            m_factory = new Factory1();
        }

        public override void EndRenderWPF()
        {
            // In D3DImage mode with no device left, the D3DImage back buffer is set to a zero
            // pointer between Lock and Unlock, so WPF drops the surface of the released device;
            // nothing else runs for this frame.
            if (m_bUseD3DImage && m_device == null)
            {
                if (m_d3dImageWPF != null)
                {
                    m_d3dImageWPF.Lock();
                    m_d3dImageWPF.SetBackBuffer(Windows_Interop.D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
                    m_d3dImageWPF.Unlock();
                }
                return;
            }

            // Priority is aux buffer, then save buffer, then back buffer; only one of them is
            // presented.
            Texture2D bufferToPresent = null;

            if (m_bUseAuxSurface)
            { // if any special alpha blending is done with offscreen render surface, then that will be copied to m_saveBuffer, which actually is AuxBuffer to be presented.
                bufferToPresent = m_auxBuffer;
            }
            else if (m_bUseSaveSurface)
            {
                bufferToPresent = m_saveBuffer;
            }
            else
            {
                bufferToPresent = m_backBuffer;
            }

            //////////////////////////////////
            //Sampling and noMS texture creation
            //////////////////////////////////

            if (bufferToPresent != null && !bufferToPresent.IsDisposed)
            {
                // A cached single-sample texture whose size no longer matches the frame is
                // released together with the D3D9 surface opened on its shared handle, because
                // that surface is a view of the same memory.
                Texture2DDescription descHWtoPresent = bufferToPresent.Description;
                if (m_tex2DHWNoMSWpf != null && !m_tex2DHWNoMSWpf.IsDisposed)
                {
                    if (m_tex2DHWNoMSWpf.Description.Width != descHWtoPresent.Width || m_tex2DHWNoMSWpf.Description.Height != descHWtoPresent.Height)
                    {
                        // An alias of a buffer this method does not own is only dropped.
                        if (m_tex2DHWNoMSWpf == m_auxBuffer || m_tex2DHWNoMSWpf == m_saveBuffer || m_tex2DHWNoMSWpf == m_backBuffer)
                        {
                            m_tex2DHWNoMSWpf = null;
                        }
                        DisposeItem(ref m_tex2DHWNoMSWpf);
                        DisposeItem(ref m_surfaceD9Wpf);
                    }
                }

                // Multisampled buffers (sample count 2 or more, e.g. 4x MSAA) are resolved into
                // m_tex2DHWNoMSWpf; a true result means a new texture was created, so the D3D9
                // surface tied to the old one is released and rebuilt further below.
                if (1 < descHWtoPresent.SampleDescription.Count)
                {
                    if (ConvertMultiSampleToNonMS(bufferToPresent, ref m_tex2DHWNoMSWpf, true))
                    {
                        DisposeItem(ref m_surfaceD9Wpf);
                    }
                }
                else
                {
                    // From here m_tex2DHWNoMSWpf may be the same object as one of the three
                    // buffers, which is why the size check above nulls such an alias before
                    // disposing.
                    m_tex2DHWNoMSWpf = bufferToPresent; // Not MultiSampled to begin with
                }
            }
            // Only m_tex2DHWNoMSWpf refers to the frame after this point.
            bufferToPresent = null;

            //////////////////////////////////
            //GPU Rendering Wait status Query
            //////////////////////////////////
            bool bD3DImagePresented = false;
            if (m_tex2DHWNoMSWpf != null)
            {
                Query queryGPURendered = null;
                // Treated as a remote session when the adapter vendor id equals the remote-desktop
                // vendor id or Windows reports a terminal server session; in that case the
                // shared-surface path is skipped and the bitmap fallback runs.
                bool bRemoteDesktop = m_iVendorId == m_iRemoteDeskTopVendorId || Windows_Forms.SystemInformation.TerminalServerSession;

                bool bD9QueryResult = false;
                // The shared-surface path needs D3DImage mode, a hardware device, an available
                // front buffer, a local session and a non-headless engine; otherwise
                // bD9QueryResult stays false.
                if (m_bUseD3DImage && m_bHardwareDevice && FrontBufferAvailable  && !bRemoteDesktop && !m_bHeadless)
                {
                    // False when the Direct3D9Ex device could not be created, which sends this
                    // frame to the fallback.
                    bD9QueryResult = GetD9QueryGpuRendering(out queryGPURendered);
                }
                if (bD9QueryResult)
                {
                    {
                        // issue query
                        m_context.End(queryGPURendered);

                        // wait for result
                        m_bGPURunning = true;
                        // Spins on the event query, yielding the thread between polls, until
                        // GetData returns data whose Status is nonzero or more than
                        // m_iMaxD3DImageWait milliseconds of TickCount have passed.
                        int iStartTime = Environment.TickCount;
                        bool bCheckedQueryData = false;
                        while (m_bGPURunning)
                        {
                            if (m_context.GetData(queryGPURendered, out m_gpuRenderingStatus))
                            {
                                m_bGPURunning = m_gpuRenderingStatus.Status == 0;
                            }
                            if (m_bGPURunning)
                            {
                                Thread.Yield();
                            }
                            // On timeout m_bUseD3DImage is cleared, so later frames go straight to
                            // the fallback, and this frame also falls back because
                            // bCheckedQueryData is reset to false.
                            if (Environment.TickCount - iStartTime > m_iMaxD3DImageWait)
                            {
                                m_bUseD3DImage = false;
                                EmitEngineMessage(ElvaRo.WPF.BindableCharting.MessageSeverity.RecoverableError,
                                    ElvaRo.WPF.BindableCharting.EngineMessageType.ImagePresentationTimeout,
                                    "D3DImage usage took too long.",
                                    "A Critical problem encountered. D3DImage usage took too long. System reverted to using a slower fallback image presentation method. To return using original system either reinitialize engine or set ChartOptions.FallbackWpfImagePresentation back to false.",
                                    this, this, DateTime.Now);
                                bCheckedQueryData = false;
                                break;
                            }
                            // Set at the end of every iteration that did not time out, so a normal
                            // exit of the loop always leaves it true.
                            bCheckedQueryData = true;
                        }

                        // Stays false when the wait timed out, in which case nothing is handed to
                        // D3DImage for this frame.
                        if (bCheckedQueryData)
                        { // If status was checked, we will send this information to  D3DImage's underlying D3D9.
                            // setup the area we wish to update, eg the complete image
                            m_rectDirtyWPF.Width = m_iBackBufferW;
                            // The dirty rectangle covers the whole back buffer, so WPF refreshes
                            // the complete image each frame.
                            m_rectDirtyWPF.Height = m_iBackBufferH;
                            
                            // The D3D9 surface is rebuilt when it is missing, disposed or no
                            // longer matches the back buffer size.
                            if (m_surfaceD9Wpf == null || m_surfaceD9Wpf.IsDisposed || m_surfaceD9Wpf.Description.Width != m_iBackBufferW || m_surfaceD9Wpf.Description.Height != m_iBackBufferH)
                            {
                                if (m_surfaceD9Wpf != null)
                                {
                                    DisposeItem(ref m_surfaceD9Wpf);
                                }
                                // The D3D9 format is derived from the swap chain's DXGI format so
                                // the shared texture is opened with a matching layout.
                                SharpDX.Direct3D9.Format frmt = ToD3D9(m_swapChain.Description.ModeDescription.Format);

                                // The DXGI shared handle comes from the resolved texture;
                                // ConvertMultiSampleToNonMS sets the Shared option for hardware
                                // WPF render targets.
                                SharpDX.DXGI.Resource resource = m_tex2DHWNoMSWpf.QueryInterface<SharpDX.DXGI.Resource>();
                                IntPtr handle = resource.SharedHandle;

                                // Opens the D3D11 texture in the D3D9 device through the shared
                                // handle; the texture wrapper is disposed once its level-0 surface
                                // is taken, and the surface holds its own COM reference.
                                SharpDX.Direct3D9.Texture texture = new SharpDX.Direct3D9.Texture(m_d9Device, m_iBackBufferW, m_iBackBufferH, 1, SharpDX.Direct3D9.Usage.RenderTarget, frmt, SharpDX.Direct3D9.Pool.Default, ref handle);
                                resource.Dispose();
                                m_surfaceD9Wpf = texture.GetSurfaceLevel(0);
                                texture.Dispose();
                            }
                            // D3DImage requires Lock before SetBackBuffer and AddDirtyRect; Unlock
                            // lets WPF compose the updated surface.
                            m_d3dImageWPF.Lock();
                            m_d3dImageWPF.SetBackBuffer(Windows_Interop.D3DResourceType.IDirect3DSurface9, m_surfaceD9Wpf.NativePointer);
                            m_d3dImageWPF.AddDirtyRect(m_rectDirtyWPF);
                            m_d3dImageWPF.Unlock();

                            // Reported through GetRenderDeviceInfo as D3DImageUsed.
                            m_bD3DImageUsed = true;

                            // True: the shared-surface presentation succeeded, which skips the
                            // bitmap fallback below.
                            bD3DImagePresented = true;
                        }
                    }
                }

                /////////////////////////////////
                // Fallback WPF Image Presentation Method
                /////////////////////////////////

                if (!bD3DImagePresented) // if present using d3dImage Failed, the following code will try to present with a regular System.Windows.Media.Image object.
                { // : Create CPU-readable texture resources and copy surface data there
                    // The staging texture is single-sample, CPU-readable and without bind flags,
                    // and is recreated only when the frame size changes.
                    Texture2DDescription descGPU = m_tex2DHWNoMSWpf.Description;
                    if (m_tex2DWarpNoMSWpf == null || m_tex2DWarpNoMSWpf.Description.Width != descGPU.Width || m_tex2DWarpNoMSWpf.Description.Height != descGPU.Height)
                    {
                        Texture2DDescription descCPU = new Texture2DDescription()
                        {
                            ArraySize = descGPU.ArraySize,
                            CpuAccessFlags = CpuAccessFlags.Read,
                            BindFlags = BindFlags.None,
                            Format = descGPU.Format,
                            Height = descGPU.Height,
                            MipLevels = 1,
                            OptionFlags = ResourceOptionFlags.None,
                            SampleDescription = new SampleDescription() { Count = 1, Quality = 0 },
                            Usage = ResourceUsage.Staging,
                            Width = descGPU.Width
                        };
                        if (m_tex2DWarpNoMSWpf != null)
                        {
                            DisposeItem(ref m_tex2DWarpNoMSWpf);
                        }
                        m_tex2DWarpNoMSWpf = new Texture2D(m_device, descCPU);
                    }

                    // Get GPU-> CPU readable bitmap.

                    m_context.CopyResource(m_tex2DHWNoMSWpf, m_tex2DWarpNoMSWpf);


                    // Read image data into CPU bitmap

                    SharpDX.DataStream stream = null;
                    // Mapping for read makes the CPU wait until the preceding copy has finished on
                    // the GPU.
                    DataBox db = m_context.MapSubresource(m_tex2DWarpNoMSWpf, 0, 0, MapMode.Read, MapFlags.None, out stream);

                    bool bCreateImage = false;
                    // The Image element is created once and reused; bCreateImage forces its Source
                    // to be set below.
                    if (m_imageNew == null)
                    {
                        m_imageNew = new System.Windows.Controls.Image();
                        m_imageNew.Tag = "LCWPF";
                        m_imageNew.Stretch = Stretch.None;
                        bCreateImage = true;
                    }

                    if (m_tex2DWarpNoMSWpf != null)
                    {
                        int iWidth = m_tex2DWarpNoMSWpf.Description.Width;
                        int iHeight = m_tex2DWarpNoMSWpf.Description.Height;
                        // Bitmap DPI is the DPI factor times 96; with a factor of 1.5 it becomes
                        // 144 DPI, so a 1500-pixel-wide bitmap lays out as 1000 device-independent
                        // units and, with Stretch.None, maps one to one onto screen pixels.
                        if (m_writableBitmap == null || m_writableBitmap.PixelWidth != iWidth || m_writableBitmap.PixelHeight != iHeight || m_bDPIChanged)
                        {
                            m_writableBitmap = new System.Windows.Media.Imaging.WriteableBitmap(iWidth, iHeight, m_sizeDpiFactor.Width * 96, m_sizeDpiFactor.Height * 96, System.Windows.Media.PixelFormats.Bgra32, null);
                            bCreateImage = true;
                            m_bDPIChanged = false;
                        }
                        System.Windows.Int32Rect bitmapRect = new System.Windows.Int32Rect(0, 0, iWidth, iHeight);
                        try
                        {
                            // RowPitch is used as the stride because mapped rows can be padded
                            // beyond width times four bytes; SlicePitch is the size of the mapped
                            // buffer.
                            m_writableBitmap.WritePixels(bitmapRect, db.DataPointer, db.SlicePitch, db.RowPitch);
                        }
                        catch (Exception e)
                        {
                            // On failure the staging texture is unmapped and the stream disposed
                            // before returning, so the next frame can map it again.
                            m_context.UnmapSubresource(m_tex2DWarpNoMSWpf, 0);
                            stream.Dispose();
                            EmitEngineMessage(ElvaRo.WPF.BindableCharting.MessageSeverity.Warning,
                                ElvaRo.WPF.BindableCharting.EngineMessageType.ResourceHandlingError,
                                "Fallback WPF image presentation failed to write to the output bitmap.",
                                string.Format("Can't write to bitmap. Problem might be caused by insufficient resources. {0}", e.ToString()).ToString(),
                                this, this, DateTime.Now);
                            return;
                        }

                        // Source is assigned only when the Image or the bitmap is new; otherwise
                        // writing pixels into the existing bitmap updates what is shown.
                        if (bCreateImage)
                        {
                            m_imageNew.Source = m_writableBitmap;
                        }
                    }
                    // An existing Canvas content is reused; if it does not already hold the Image,
                    // its children are cleared first so the Image is the only child. Any other
                    // content is replaced by a new Canvas holding the Image.
                    if (m_parentControl.Content is Canvas)
                    {
                        Canvas canvas = m_parentControl.Content as Canvas;
                        if (!canvas.Children.Contains(m_imageNew))
                        {
                            canvas.Children.Clear();
                            canvas.Children.Add(m_imageNew); // Add the image only if it was not here already.
                            canvas.SnapsToDevicePixels = true;
                        }
                    }
                    else
                    {
                        Canvas canvas = new Canvas();
                        canvas.Children.Add(m_imageNew);
                        canvas.SnapsToDevicePixels = true;
                        m_parentControl.Content = canvas;
                    }          
                    m_imageNew.Stretch = Stretch.None;
                    // Unmapped only after WritePixels has copied the data out of the mapped
                    // pointer.
                    m_context.UnmapSubresource(m_tex2DWarpNoMSWpf, 0);
                    stream.Dispose();

                    // Marks that this frame went through the bitmap fallback.
                    m_bD3DImageUsed = false;
                }

            }
        }

        // True == Testbuffer Acquired and active status set.
        // False == Testbuffer was not ready.
        private bool GetD9QueryGpuRendering(out Query D9Query)
        {
            // The event query is created once and cached; later calls return it with true without
            // checking the D3D9 device again.
            bool bResult = true;
            if (m_queryGPURendering == null)
            {
                // Only a hardware device in a WPF control needs the Direct3D9Ex device; in other
                // cases the query is created without it.
                bResult = m_bHardwareDevice && m_bIsWPFControl ?  // Q: a) Do we have the HW device? and b) Is this a WPF control
                CheckAndCreateD9DeviceForWPF() : true;
                if (bResult)
                {
                    SharpDX.Direct3D11.QueryDescription qDesc = new SharpDX.Direct3D11.QueryDescription();
                    qDesc.Flags = SharpDX.Direct3D11.QueryFlags.None;
                    // An event query completes once the GPU has processed all commands issued
                    // before m_context.End is called on it.
                    qDesc.Type = QueryType.Event;
                    m_queryGPURendering = new Query(m_device, qDesc);
                }
            }
            D9Query = m_queryGPURendering;
            return bResult;
        }

        /// <summary>
        /// Returns a new staging texture holding a single-sample copy of the texture; the caller
        /// owns it and must dispose it.
        /// </summary>
        private Texture2D GetCpuReadableNonMSTexture(Texture2D texture)
        {
            Texture2DDescription descTexture = texture.Description;

            /// Create duplicate CPU readable texture2d resource for non-multisampled texture

            Texture2DDescription descTextureNonMS = descTexture;
            // The copy keeps the source size, format and mip count but is single-sample, staging
            // and CPU-readable.
            descTextureNonMS.SampleDescription.Count = 1;
            descTextureNonMS.SampleDescription.Quality = 0;
            descTextureNonMS.BindFlags = BindFlags.None;
            descTextureNonMS.OptionFlags = ResourceOptionFlags.None;
            descTextureNonMS.CpuAccessFlags = CpuAccessFlags.Read;
            descTextureNonMS.Usage = ResourceUsage.Staging;
            Texture2D textureCPURead = new Texture2D(m_device, descTextureNonMS);

            // Multisampled sources are first resolved into a temporary texture, which is disposed
            // after the copy.
            if (1 < descTexture.SampleDescription.Count)
            {
                Texture2D textureNonMS = null;
                ConvertMultiSampleToNonMS(texture, ref textureNonMS, false);
                // *** COPY non-multisampled texture to cpu
                RE11_Extensions.AssertDifferentDevices(textureNonMS, m_context);
                m_context.CopyResource(textureNonMS, textureCPURead);
                textureNonMS.Dispose(); // Not needed anymore.
            }
            else
            {
                // *** COPY non-multisampled texture to cpu
                RE11_Extensions.AssertDifferentDevices(texture, m_context);
                m_context.CopyResource(texture, textureCPURead);
            }
            return textureCPURead;
        }
        /// <summary>
        /// Resolves the source into nonMSTexture, reusing it when the size matches and creating it
        /// otherwise; returns true only when a new texture was created, or when a null source made
        /// it dispose the target.
        /// </summary>
        private bool ConvertMultiSampleToNonMS(Texture2D srcTexture2D, ref Texture2D nonMSTexture, bool renderTarget = false)
        {
            if (srcTexture2D == null)
            {
                DisposeItem(ref nonMSTexture);
                return true;
            }
            bool bResult = false;
            Texture2DDescription srcDesc = srcTexture2D.Description;
            if (nonMSTexture != null && !nonMSTexture.IsDisposed)
            {
                if (nonMSTexture.Description.Width != srcDesc.Width || nonMSTexture.Description.Height != srcDesc.Height)
                {
                    DisposeItem(ref nonMSTexture);
                }
            }
            /// Create non-multisampled texture2d resource if non exists for the size.
            if (nonMSTexture == null || nonMSTexture.IsDisposed)
            {
                Texture2DDescription descTextureNonMS = srcDesc;
                descTextureNonMS.CpuAccessFlags = CpuAccessFlags.None;

                // Without renderTarget the source bind flags are kept as they are.
                if (renderTarget)
                {
                    descTextureNonMS.BindFlags = BindFlags.ShaderResource | BindFlags.RenderTarget;
                }
                // The resolved texture has one mip level and one sample, as ResolveSubresource
                // requires a single-sample destination.
                descTextureNonMS.MipLevels = 1;
                descTextureNonMS.SampleDescription.Count = 1;
                descTextureNonMS.SampleDescription.Quality = 0;
                descTextureNonMS.Usage = ResourceUsage.Default;
                if (m_bHardwareDevice && m_bIsWPFControl && renderTarget)
                {
                    // The Shared option lets the Direct3D9Ex device open this texture through its
                    // DXGI shared handle.
                    descTextureNonMS.OptionFlags |= ResourceOptionFlags.Shared;
                }
                nonMSTexture = new Texture2D(m_device, descTextureNonMS);

                bResult = true;
            }
            // Resolves subresource 0 on every call, including when the texture was reused.
            RE11_Extensions.AssertDifferentDevices(srcTexture2D, m_context);
            // *** Copy+reduce multi-sampled backbuffer to non-multisampled texture
            m_context.ResolveSubresource(srcTexture2D, 0, nonMSTexture, 0, srcDesc.Format);

            return bResult;
        }
        /// <summary>
        /// Replaces the texture in place with a resolved single-sample copy and disposes the
        /// original; null or single-sample input is left untouched.
        /// </summary>
        internal void ConvertMultiSampleToNonMS(ref Texture2D texture2D)
        {
            if (texture2D == null || texture2D.Description.SampleDescription.Count < 2)
            {
                return;
            }
            Texture2D nonMS = null;
            ConvertMultiSampleToNonMS(texture2D, ref nonMS, false);
            texture2D.Dispose();
            texture2D = nonMS;
            nonMS = null;
        }
        /// <summary>
        /// Returns true when a live D3D9 device already exists. Otherwise it creates one on the
        /// Direct3D9 adapter whose monitor matches an output of the current DXGI adapter, so the
        /// shared texture comes from the same GPU.
        /// </summary>
        private bool CheckAndCreateD9DeviceForWPF()
        {
            bool bSelected = true;
            if (m_d9Device == null || m_d9Device.IsDisposed)
            {
                bSelected = false;
                if (m_adapterCurrent != null)
                {
                    try
                    {
                        // Create Direct3D9Ex device for WPF Imaging Library

                        m_d9Device = null;
                        // The Direct3DEx object is reused when it is still alive.
                        if (m_d9DEx == null || m_d9DEx.IsDisposed)
                            m_d9DEx = new SharpDX.Direct3D9.Direct3DEx();

                        // The device's own back buffer is 1x1; in this file the device is only
                        // used to open shared textures.
                        SharpDX.Direct3D9.PresentParameters parameters = new SharpDX.Direct3D9.PresentParameters()
                        {
                            Windowed = true,
                            SwapEffect = SharpDX.Direct3D9.SwapEffect.Discard,
                            DeviceWindowHandle = m_hWindowWPF.Handle,
                            PresentationInterval = SharpDX.Direct3D9.PresentInterval.Default,
                            BackBufferWidth = 1,
                            BackBufferHeight = 1,
                        };

                        // FpuPreserve keeps Direct3D9 from changing the FPU precision of the
                        // calling thread; Multithreaded is added unless LimitParallelism on SM is
                        // set.
                        SharpDX.Direct3D9.CreateFlags d3d9BehaviorFlags = SharpDX.Direct3D9.CreateFlags.FpuPreserve | SharpDX.Direct3D9.CreateFlags.HardwareVertexProcessing;
                        if (!SM.LimitParallelism)
                        {
                            d3d9BehaviorFlags |= SharpDX.Direct3D9.CreateFlags.Multithreaded;
                        }
                        SharpDX.Direct3D9.AdapterCollection adapters = m_d9DEx.Adapters;
                        bool bSelectedWPFAdapter = false;
                        for (int iAdapterIdx = 0; iAdapterIdx < adapters.Count; iAdapterIdx++)
                        {
                            SharpDX.Direct3D9.AdapterInformation aInfo = adapters[iAdapterIdx];
                            // The outputs are disposed after each adapter has been checked.
                            Output[] outputs = m_adapterCurrent.Outputs;
                            foreach (Output output in outputs)
                            {
                                if (aInfo.Monitor == output.Description.MonitorHandle)
                                {
                                    bSelectedWPFAdapter = true;
                                    break;
                                }
                            }
                            foreach (Output output in outputs)
                            {
                                output.Dispose();
                            }
                            if (bSelectedWPFAdapter)
                            {
                                // Stops at the first matching adapter; if none matches, bSelected
                                // stays false and the finally block releases the Direct3DEx
                                // object.
                                m_d9Device = new SharpDX.Direct3D9.DeviceEx(m_d9DEx, aInfo.Adapter, SharpDX.Direct3D9.DeviceType.Hardware, IntPtr.Zero, d3d9BehaviorFlags, parameters);

                                bSelected = m_d9Device != null;
                                break;
                            }
                        }
                    }
                    catch
                    {
                        EmitEngineMessage(ElvaRo.WPF.BindableCharting.MessageSeverity.Warning,
                            ElvaRo.WPF.BindableCharting.EngineMessageType.D3DImageInitFailed,
                            "D3DImage init failed",
                            "Failed to created DX9 device for shared resource to be used with D3DImage. Adapter identification might have failed",
                            this, this, DateTime.Now);
                        bSelected = false;
                    }
                    finally // If for any reason d9Device is not initialized, destroy d9DEx object to prevent memory leak.
                    {
                        // After any failure both the Direct3DEx object and any partly created
                        // device are released, so the next call starts over.
                        if (!bSelected)
                        {
                            if (m_d9DEx != null)
                            {
                                m_d9DEx.Dispose();
                                m_d9DEx = null;
                            }
                            if (m_d9Device != null)
                            {
                                m_d9Device.Dispose();
                                m_d9Device = null;
                            }
                        }

                    }
                }
            }

            return bSelected;
        }

        public override void EndScene()
        {
            // A headless engine has no window to present to.
            if(m_bHeadless)
            {
                return;
            }
            // A sync interval of 1 waits for the next vertical blank; 0 presents at once.
            if (m_bVSync)
                m_swapChain.Present(1, PresentFlags.None);
            else
                m_swapChain.Present(0, PresentFlags.None);

        }
        /// <summary>
        /// Applies the matrix to the positions of the first non-empty array among V3NCI and V3NV,
        /// then recomputes normals and marks vertex and index data dirty so the buffers are
        /// rebuilt.
        /// </summary>
        public override void Transform3DDrawDataPositions(RenderingEngine.DrawData mesh, ref SharpDX.Matrix scaling)
        {
            if (mesh is DrawData11)
            {
                DrawData11 dd = (object)mesh as DrawData11;
                if (dd.V3NCI != null && 0 < dd.V3NCI.Length)
                {
                    for (int iPos = 0; iPos < dd.V3NCI.Length; iPos++)
                    {
                        // TransformCoordinate applies the full matrix including translation and
                        // divides by w.
                        Vector3.TransformCoordinate(ref dd.V3NCI[iPos].Position, ref scaling, out dd.V3NCI[iPos].Position);
                    }
                    if (dd.Index != null && 0 < dd.Index.Length)
                    {
                        // Recalculate normals.
                        CalculateAvgNormalsForIndexedTriangleList(dd.V3NCI, dd.Index, true);
                    }
                    else
                    {
                        CalculateNormalsForNonIndexedTriangles(dd.V3NCI, true, true);
                    }
                }
                else if (dd.V3NV != null && 0 < dd.V3NV.Length)
                {
                    for (int iPos = 0; iPos < dd.V3NV.Length; iPos++)
                    {
                        // TransformNormal applies only the 3x3 part of the matrix, so a
                        // translation in it leaves these positions unchanged.
                        Vector3.TransformNormal(ref dd.V3NV[iPos].Position, ref scaling, out dd.V3NV[iPos].Position);
                    }
                    if (dd.Index != null && 0 < dd.Index.Length)
                    {
                        // Recalculate normals.
                        CalculateAvgNormalsForIndexedTriangleList(dd.V3NV, dd.Index, true);
                    }
                    else
                    {
                        CalculateNormalsForNonIndexedTriangles(dd.V3NV, true, true);
                    }
                }

                dd.MarkVertexDataDirty();
                dd.IndexDataDirty = true;
            }

        }
        /// <summary>
        /// Maps the current vector source to a primitive type; input that is not DrawData11 yields
        /// TriangleListPrimitives.
        /// </summary>
        public override RenderingDefinitions.DrawDataType3D Get3DDDType(object dd)
        {
            DrawData11 drawData11 = dd as DrawData11;
            if (drawData11 != null)
            {
                switch (drawData11.CurrentVectorSource)
                {
                    case DrawData11.VectorSource.TV3:
                        return RenderingDefinitions.DrawDataType3D.TexturedTriangleListPrimitives;
                    case DrawData11.VectorSource.V3CI:
                    case DrawData11.VectorSource.V3NCI:
                    case DrawData11.VectorSource.VR:
                        return RenderingDefinitions.DrawDataType3D.TriangleListPrimitives;
                    case DrawData11.VectorSource.V3NV:
                    case DrawData11.VectorSource.V3V:
                        return RenderingDefinitions.DrawDataType3D.TriangleListPrimitivesValue;
                    case DrawData11.VectorSource.Hairline:
                        // LineList topology gives LineListPrimitives; any other topology gives
                        // LineStripPrimitives.
                        if (drawData11.PrimitiveTopology == SharpDX.Direct3D.PrimitiveTopology.LineList)
                        {
                            return RenderingDefinitions.DrawDataType3D.LineListPrimitives;
                        }
                        {
                            return RenderingDefinitions.DrawDataType3D.LineStripPrimitives;
                        }
                    default:
                        // An unknown source breaks into an attached debugger and falls back to
                        // TriangleListPrimitives.
                        Debugger.Break();
                        return RenderingDefinitions.DrawDataType3D.TriangleListPrimitives;
                }
            }
            return RenderingDefinitions.DrawDataType3D.TriangleListPrimitives;
        }
        /// <summary>
        /// Returns an empty rectangle when there is no context or scissoring is off; otherwise the
        /// first scissor rectangle is turned from edges into position and size, e.g. left 10, top
        /// 20, right 110, bottom 70 gives (10, 20, 100, 50).
        /// </summary>
        public override ElvaRo.RenderingDefinitions.RectangleRD GetClipRect()
        {
            if (m_context == null)
                return new RenderingDefinitions.RectangleRD();
            if (m_rsDesc.IsScissorEnabled)
            {
                RawRectangle[] clippingRectangles = m_context.Rasterizer.GetScissorRectangles<RawRectangle>();
                if (clippingRectangles != null && 0 < clippingRectangles.Length)
                {
                    RawRectangle clipRect = clippingRectangles[0];
                    return new RenderingDefinitions.RectangleRD(clipRect.Left, clipRect.Top, clipRect.Right - clipRect.Left, clipRect.Bottom - clipRect.Top);
                }
            }
            return new RenderingDefinitions.RectangleRD();
        }

        public override Lazy<uint> MaxAntiAliasLevel()
        {
            // Evaluated when Value is first read, not when this method is called.
            return new Lazy<uint>(() =>
            {
                int level = (int)m_uiAntiAliasFactor;

                // Doubles the level before each check and stops at the first level with no quality
                // levels; with a factor of 1 where 2, 4 and 8 are supported and 16 is not, the
                // loop ends at 16 and 8 is returned.
                for (; m_device != null && 0 < m_device.CheckMultisampleQualityLevels(m_formatBB, level *= 2); );

                return (uint)(level / 2);
            });
        }

        public override object GetDepthStencilSurface()
        {
            return m_stencilTexture;
        }

        public override object GetDevice()
        {
            return m_device;
        }

        public override SharpDX.Result GetDeviceState()
        {
            // Ok only when a device exists and its device-removed reason reports success; any
            // other case returns a failing result of -1.
            if (m_device != null && m_device.DeviceRemovedReason.Success)
            {
                return Result.Ok;
            }
            else
            {
                return new Result(-1);
            }
        }

        public override int GetDirectX()
        {
            return 11;
        }

        /// <summary>
        /// Checks the vertex arrays in a fixed order and reports the X of the first element of the
        /// first non-empty one; fX stays float.MinValue when false is returned.
        /// </summary>
        public override bool GetFirstXCoord(RenderingEngine.DrawData drawData, out float fX)
        {
            fX = float.MinValue;
            if (drawData is DrawData11)
            {
                DrawData11 dd11 = (object)drawData as DrawData11;
                if (dd11.TV2 != null && 0 < dd11.TV2.Length)
                {
                    fX = dd11.TV2[0].X;
                    return true;
                }
                if (dd11.V2CI != null && 0 < dd11.V2CI.Length)
                {
                    fX = dd11.V2CI[0].X;
                    return true;
                }
                if (dd11.V2V != null && 0 < dd11.V2V.Length)
                {
                    fX = dd11.V2V[0].Position.X;
                    return true;
                }
                if (dd11.V3CI != null && 0 < dd11.V3CI.Length)
                {
                    fX = dd11.V3CI[0].Position.X;
                    return true;
                }
                if (dd11.V3NCI != null && 0 < dd11.V3NCI.Length)
                {
                    fX = dd11.V3NCI[0].Position.X;
                    return true;
                }
                if (dd11.V3NV != null && 0 < dd11.V3NV.Length)
                {
                    fX = dd11.V3NV[0].Position.X;
                    return true;
                }
                if (dd11.V3V != null && 0 < dd11.V3V.Length)
                {
                    fX = dd11.V3V[0].Position.X;
                    return true;
                }
                if (dd11.Hairline != null && 0 < dd11.Hairline.Length)
                {
                    fX = dd11.Hairline[0].X;
                    return true;
                }
            }
            return false;
        }

        public override bool IsReadyForDrawing()
        {
            return m_device != null;
        }

        public override RenderingDefinitions.RenderDeviceInfo GetRenderDeviceInfo()
        {
            RenderingDefinitions.RenderDeviceInfo info = new RenderingDefinitions.RenderDeviceInfo();
            info.AntiAliasingSupported = true;
            info.Created = m_device != null && m_context != null;
            info.Description = m_strAdapter;
            info.FastVertexFormat = false;
            info.HardwareVertexProcessing = true;
            // 32-bit indices: the largest count an int holds, as IndexBufferMaxSize() returns.
            info.IndexBufferMaxSize = Int32.MaxValue;
            info.IndexBuffers32Bit = true;
            info.PureDevice = m_bHardwareDevice;
            info.ShaderModel3 = true;
            info.TextureMaxHeight = MaxTextureSize();
            info.TextureMaxWidth = MaxTextureSize();
            info.TexturesSizesNonPowerOf2 = true;
            info.VendorID = m_iVendorId;
            // The feature level is read from the device twice; if the two reads differ, Unknown is
            // reported.
            info.RenderDeviceFeatureLevel = (RenderingDefinitions.DXFeatureLevel)(m_device != null ? (int)m_device.FeatureLevel : 0);
            info.D2Dv11Supported = m_bHasD2D1;
            info.D3DImageUsed = m_bD3DImageUsed;
            info.Memory = m_lMemoryDedicated;
            if (m_device != null && info.RenderDeviceFeatureLevel != (RenderingDefinitions.DXFeatureLevel)m_device.FeatureLevel)
            {
                info.RenderDeviceFeatureLevel = RenderingDefinitions.DXFeatureLevel.Unknown;// Somehow it may unexpectedly change
            }

            try
            {
                // The DXGI factory is created here when missing and kept in m_factory.
                if (m_factory == null)
                {
                    m_factory = new SharpDX.DXGI.Factory1();
                }
                int adapters2 = m_factory.GetAdapterCount();
                for (int i = 0; i < adapters2; i++)
                {
                    using (Adapter ad = m_factory.GetAdapter(i))
                    {
                        // Each adapter description is appended after a newline, so the text starts
                        // with a newline.
                        info.AllGPUs += "\n" + ad.Description.Description;
                    }
                }
            }
            catch
            {
                // The error text is appended after any adapter descriptions already collected.
                info.AllGPUs += "Error while collecting GPU information!";
            }

            return info;
        }

        public override int GetRenderTarget()
        {
            // Returns -1 without touching reference counts when there is no live render target.
            if (m_renderTarget == null || m_renderTarget.IsDisposed ||m_iRenderTarget < 0)
                return -1;
            // Each successful call adds one reference to the render target's entry in
            // m_TextureUVContainer.
            m_TextureUVContainer.AddRef(m_iRenderTarget, +1);
            return m_iRenderTarget;
        }

        public override int GetSamplerState(int slot, RenderingDefinitions.SamplerState ss)
        {
            // Returns 0 for every slot and state.
            return 0;
        }

        public override RenderingDefinitions.PointInt GetSurfaceSize(object surface)
        {
            // The surface argument is an index into m_TextureUVContainer and is cast to int;
            // Texture2D and TextureUV entries report their size, anything else a default PointInt.
            surface = m_TextureUVContainer.GetItem((int)surface);
            if (surface is Texture2D)
            {
                Texture2D surface2 = surface as Texture2D;
                return new RenderingDefinitions.PointInt(surface2.Description.Width, surface2.Description.Height);
            }
            else if (surface is TextureUV)
            {
                TextureUV surface2 = surface as TextureUV;
                return new RenderingDefinitions.PointInt(surface2.m_iWidth, surface2.m_iHeight);
            }
            return new RenderingDefinitions.PointInt();
        }

        public override int IndexBufferMaxSize()
        {
            return Int32.MaxValue;
        }		
	}
}

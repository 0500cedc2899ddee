/*
 * Presents rendered frames in WPF and answers device queries for the Direct3D 11 engine.
 * EndRenderWPF first picks the source texture in the order aux buffer, save buffer, back buffer,
 * and resolves it into m_tex2DHWNoMSWpf when it is multisampled. It then takes one of two routes.
 * In the fast route, an event query waits until the GPU has finished, and a DX9 surface opened on
 * the shared texture handle is set as the D3DImage back buffer. In the fallback route, the texture
 * is copied to a staging texture, mapped and written into a WriteableBitmap shown by an Image on a
 * Canvas. GetD9QueryGpuRendering, CheckAndCreateD9DeviceForWPF and ConvertMultiSampleToNonMS build
 * the query, DX9 device and resolved textures those routes share, and the remaining overrides
 * report or adjust device, mesh and clip state.
 */
using System;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using SharpDX.Mathematics.Interop;
using System.Diagnostics;
using System.Windows.Interop;
using ElvaRo.WPF.Charting;
using SD = System.Drawing;
using SW = System.Windows;

namespace ElvaRo.RenderingEngine11
{
    internal partial class RenderingEngine11 : RenderingEngine.RenderingEngineBase, RenderingDefinitions.IDebugRE
    {
        #region APIs

        /// <summary>
        /// EndRenderWPF presents the processed back buffer in WPF. A multisampled buffer is first resolved
        /// to a non-MS texture. When D3DImage is in use, a GPU query ensures that rendering is complete
        /// before the shared DX9 surface is set as the D3DImage back buffer.
        /// Otherwise the texture is copied to CPU memory and written to a WriteableBitmap shown in an Image control.
        /// If an error occurs, an engine message will be sent.
        /// </summary>
        /// <returns>EndRender phase duration in milliseconds.</returns>
        public override double EndRenderWPF(out double msConversionDuration, out double d9QueryDuration, out double d3dImageDuration)
        {
            msConversionDuration = 0;
            d9QueryDuration      = 0;
            d3dImageDuration     = 0;

            m_stopWatch.Restart();
            // True when the UI choice of presentation method has changed since the previous call.
            // Further down it forces the shared DX9 surface to be rebuilt even if its size still
            // matches.
            bool bReCreative = m_bUseD3DImage == m_bUseD3DImageUI ? false : true;
            m_bUseD3DImage = m_bUseD3DImageUI;

            // D3DImage was requested but there is no D3D11 device. The stale surface is detached
            // from the D3DImage, and the method returns 0 rather than the sum of the phase times.
            if (m_bUseD3DImage && m_device == null)
            {
                if (m_d3dImageWPF != null)
                {
                    m_d3dImageWPF.Lock();
                    m_d3dImageWPF.SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero); // Clear the D3DImage of the current IDirect3dSurface9 image
                    m_d3dImageWPF.Unlock();
               }

                d3dImageDuration = m_stopWatch.ElapsedTicks / 10000.0d;
                return 0;
            }

            // The aux buffer wins over the save buffer, and the save buffer wins over the back
            // buffer.
            Texture2D tex2DToCopy = null;
            if (m_bUseAuxSurface) tex2DToCopy = m_auxBuffer;
            else if (m_bUseSaveSurface) tex2DToCopy = m_saveBuffer;
            else tex2DToCopy = m_backBuffer;

            if (tex2DToCopy != null && tex2DToCopy.IsDisposed == false)
            {
                Texture2DDescription tex2DToCopyDesc = tex2DToCopy.Description;
                // A cached resolve target of the wrong size cannot be reused. The DX9 surface was
                // opened on that texture's shared handle, so it is dropped as well.
                if (m_tex2DHWNoMSWpf != null && m_tex2DHWNoMSWpf.IsDisposed == false && (m_tex2DHWNoMSWpf.Description.Width != tex2DToCopyDesc.Width
                                                                                      || m_tex2DHWNoMSWpf.Description.Height != tex2DToCopyDesc.Height)) 
                { 
                    // When no resolve was needed, m_tex2DHWNoMSWpf only aliases one of the
                    // engine's own buffers (see the else branch below). In that case the reference
                    // is cleared instead of disposing a buffer that is owned elsewhere.
                    if (m_tex2DHWNoMSWpf == m_auxBuffer || m_tex2DHWNoMSWpf == m_saveBuffer || m_tex2DHWNoMSWpf == m_backBuffer) m_tex2DHWNoMSWpf = null;
                    else DisposeItem<Texture2D>(ref m_tex2DHWNoMSWpf); 
                    DisposeItem<SharpDX.Direct3D9.Surface>(ref m_surfaceD9Wpf); 
                }

                // A sample count above 1 means the texture is multisampled and must be resolved
                // first. Passing renderTarget true makes the target shareable for hardware WPF
                // use. A true result means a new texture was created, so the DX9 surface bound to
                // the old shared handle is released.
                if (1 < tex2DToCopyDesc.SampleDescription.Count)
                {
                    if (ConvertMultiSampleToNonMS(tex2DToCopy, ref m_tex2DHWNoMSWpf, true)) DisposeItem<SharpDX.Direct3D9.Surface>(ref m_surfaceD9Wpf);
                }
                else m_tex2DHWNoMSWpf = tex2DToCopy;
                
                msConversionDuration = m_stopWatch.ElapsedTicks / 10000.0d;
            }

            m_stopWatch.Restart();

            tex2DToCopy = null;

            bool bSetImageSource = false;

            if (m_tex2DHWNoMSWpf != null)
            {
                Query D9Query = null;

                // Remote sessions are detected by the adapter vendor id or by the terminal-server
                // flag. Either one keeps this frame on the fallback route.
                bool bRemoteScreen = (m_iVendorId == m_iRemoteDeskTopVendorId || System.Windows.Forms.SystemInformation.TerminalServerSession);
                bool bD9Query = false;

                // The shared-surface route needs all of these: D3DImage requested, a hardware
                // device, an available front buffer, a local screen and a visible (non-headless)
                // engine. If the event query or DX9 device cannot be created, bD9Query stays
                // false.
                if (m_bUseD3DImage && m_bHardwareDevice && FrontBufferAvailable && !bRemoteScreen && !m_bHeadless) 
                    bD9Query = GetD9QueryGpuRendering(out D9Query);

                if (bD9Query == true)
                {
                    // Ending an event query marks the current point in the command stream. Polling
                    // GetData then tells when the GPU has passed that point, so that WPF never
                    // reads a half-rendered shared surface.
                    m_context.End(D9Query);
                    m_bGPURunning = true;

                    // Block on the GPU being idle using APIBlock
                    int iStartCheckStamp = Environment.TickCount;
                    bool bTimeout = false;
                    // Polls and yields the thread while the returned status is zero. bTimeout ends
                    // up true only when the last pass did not exceed m_iMaxD3DImageWait
                    // milliseconds (Environment.TickCount units).
                    while ((bool)m_bGPURunning == true)
                    {
                        if (m_context.GetData<GPURenderingStatus>(D9Query, out m_gpuRenderingStatus)) m_bGPURunning = m_gpuRenderingStatus.Status == 0;
                        if (m_bGPURunning) System.Threading.Thread.Yield();

                        // When the wait runs too long, this frame is shown through the fallback
                        // route. That route clears m_bUseD3DImageUI, so later frames stay on it
                        // until the flag is set again.
                        if (Environment.TickCount - iStartCheckStamp > m_iMaxD3DImageWait)
                        {
                            m_bUseD3DImage = false;
                            bTimeout = false;

                            EmitEngineMessage(MessageSeverity.RecoverableError, EngineMessageType.ImagePresentationTimeout, "D3DImage usage took too long."
                                , "A Critical problem encountered. D3DImage usage took too long. System reverted to using a slower fallback image presentation method. To return using original system either reinitialize engine or set ChartOptions.FallbackWpfImagePresentation back to false.", this, this, DateTime.Now);

                            break;
                        }
                        else bTimeout = true;
                    }

                    d9QueryDuration = m_stopWatch.ElapsedTicks / 10000.0d;
                    m_stopWatch.Restart();

                    if (bTimeout == true)
                    {
                        // The whole back buffer is marked dirty, so WPF re-reads the entire
                        // surface each frame.
                        m_rectDirtyWPF.Width = m_iBackBufferW;
                        m_rectDirtyWPF.Height = m_iBackBufferH;

                        // The existing DX9 surface is reused only when the presentation method has
                        // not changed, the surface is alive, and it still matches the back buffer
                        // size. Otherwise a DX9 texture is opened on the DX11 texture's shared
                        // handle: passing a non-zero handle by ref opens the existing resource
                        // instead of allocating a new one.
                        if ((bReCreative == false && m_surfaceD9Wpf != null && m_surfaceD9Wpf.IsDisposed == false && (m_surfaceD9Wpf.Description.Width == m_iBackBufferW
                            && m_surfaceD9Wpf.Description.Height == m_iBackBufferH)) == false)
                        {
                            if (m_surfaceD9Wpf != null) DisposeItem<SharpDX.Direct3D9.Surface>(ref m_surfaceD9Wpf);

                            // The DX9 texture must use the format that corresponds to the swap
                            // chain's DXGI format, or it cannot open the shared resource.
                            SharpDX.Direct3D9.Format D9Format = ToD3D9(m_swapChain.Description.ModeDescription.Format);
                            using (SharpDX.DXGI.Resource resource = m_tex2DHWNoMSWpf.QueryInterface<SharpDX.DXGI.Resource>())
                            {
                                IntPtr hSharedHandle = resource.SharedHandle;
                                using (SharpDX.Direct3D9.Texture texD9 = new SharpDX.Direct3D9.Texture(m_d9Device, m_iBackBufferW, m_iBackBufferH, 1, SharpDX.Direct3D9.Usage.RenderTarget, D9Format, SharpDX.Direct3D9.Pool.Default, ref hSharedHandle))
                                {
                                    // Only mip level 0's surface is kept, in m_surfaceD9Wpf, for
                                    // later frames. The Texture wrapper itself is released when
                                    // the using block ends.
                                    m_surfaceD9Wpf = texD9.GetSurfaceLevel(0);
                                }
                            }
                        }

                        // D3DImage requires Lock/Unlock around SetBackBuffer and AddDirtyRect. The
                        // dirty rectangle tells WPF which region to present again.
                        m_d3dImageWPF.Lock();

                        m_d3dImageWPF.SetBackBuffer(D3DResourceType.IDirect3DSurface9, m_surfaceD9Wpf.NativePointer);
                        m_d3dImageWPF.AddDirtyRect(m_rectDirtyWPF);

                        m_d3dImageWPF.Unlock();
                        m_bD3DImageUsed = true;

                        bSetImageSource = true;
                    }
                }

                d3dImageDuration = m_stopWatch.ElapsedTicks / 10000.0d;
                m_stopWatch.Restart();

                // Fallback route: reached when D3DImage is off, unavailable or timed out.
                if (bSetImageSource == false)
                {
                    Texture2DDescription tex2DDesc = m_tex2DHWNoMSWpf.Description;

                    // The staging texture is rebuilt only when missing or of a different size.
                    // CopyResource needs source and destination to match in size and format.
                    if ((m_tex2DWarpNoMSWpf != null && m_tex2DWarpNoMSWpf.Description.Width == tex2DDesc.Width
                        && m_tex2DWarpNoMSWpf.Description.Height == tex2DDesc.Height) == false)
                    {
                        // Staging usage with CPU read access and no bind flags is what allows Map
                        // for reading. The copy is single-sample with one mip level.
                        Texture2DDescription cpuTex2DDesc = new Texture2DDescription();
                        cpuTex2DDesc.ArraySize = tex2DDesc.ArraySize;
                        cpuTex2DDesc.CpuAccessFlags = CpuAccessFlags.Read;
                        cpuTex2DDesc.BindFlags = 0;
                        cpuTex2DDesc.Format = tex2DDesc.Format; ;
                        cpuTex2DDesc.Height = tex2DDesc.Height;
                        cpuTex2DDesc.MipLevels = 1;
                        cpuTex2DDesc.OptionFlags = ResourceOptionFlags.None;
                        cpuTex2DDesc.SampleDescription.Count = 1;
                        cpuTex2DDesc.SampleDescription.Quality = 0;
                        cpuTex2DDesc.Usage = ResourceUsage.Staging;
                        cpuTex2DDesc.Width = tex2DDesc.Width;

                        if (m_tex2DWarpNoMSWpf != null) DisposeItem<Texture2D>(ref m_tex2DWarpNoMSWpf);

                        m_tex2DWarpNoMSWpf = new Texture2D(m_device, cpuTex2DDesc);
                    }

                    m_context.CopyResource(m_tex2DHWNoMSWpf, m_tex2DWarpNoMSWpf);

                    DataStream pixelData = null;

                    // Maps subresource 0 for reading. Row and slice pitch come from the driver and
                    // can be wider than width × 4 bytes.
                    DataBox pixelBox = m_context.MapSubresource(m_tex2DWarpNoMSWpf, 0, 0, MapMode.Read, SharpDX.Direct3D11.MapFlags.None, out pixelData);

                    bool bSetNewImage = false;
                    // The Image control is created once and reused. bSetNewImage tracks whether
                    // its Source must be reassigned.
                    if (m_imageNew == null)
                    {
                        m_imageNew = new System.Windows.Controls.Image();
                        m_imageNew.Tag = "LCWPF";
                        m_imageNew.Stretch = System.Windows.Media.Stretch.None;

                        bSetNewImage = true;
                    }

                    if (m_tex2DWarpNoMSWpf != null)
                    {
                        int width = m_tex2DWarpNoMSWpf.Description.Width;
                        int height = m_tex2DWarpNoMSWpf.Description.Height;

                        // The bitmap is recreated on a size change or a DPI change. Its DPI is the
                        // scale factor times 96: for example, a factor of 1.5 gives 144 DPI, so a
                        // 1500-pixel-wide frame lays out as 1000 device-independent units.
                        if ((m_writableBitmap != null && m_writableBitmap.PixelWidth == width && m_writableBitmap.PixelHeight == height) == false || m_bDPIChanged)
                        {
                            m_writableBitmap = new System.Windows.Media.Imaging.WriteableBitmap(width, height, (double)(m_sizeDpiFactor.Width * 96.0f), (double)(m_sizeDpiFactor.Height * 96.0f), System.Windows.Media.PixelFormats.Bgra32, null);
                            bSetNewImage = true;
                            m_bDPIChanged = false;
                        }

                        SW.Int32Rect bitmapRect = new SW.Int32Rect(0, 0, width, height);
                        try
                        {
                            // RowPitch is passed as the stride so that padded rows are read
                            // correctly, and SlicePitch is passed as the size of the source
                            // buffer.
                            m_writableBitmap.WritePixels(bitmapRect, pixelBox.DataPointer, pixelBox.SlicePitch, pixelBox.RowPitch);
                        }
                        catch (Exception ex)
                        {
                            // On failure the staging texture is unmapped and the stream released
                            // before returning, so the next frame can map it again.
                            m_context.UnmapSubresource(m_tex2DWarpNoMSWpf, 0);
                            pixelData.Dispose();

                            EmitEngineMessage(MessageSeverity.Warning, EngineMessageType.ResourceHandlingError,
                                "Fallback WPF image presentation failed to write to the output bitmap.",
                                string.Format("Can't write to bitmap. Problem might be caused by insufficient resources. {0}", ex.ToString()).ToString(), this, this, DateTime.Now);

                            return msConversionDuration + d9QueryDuration + d3dImageDuration + (m_stopWatch.ElapsedTicks / 10000.0d);
                        }

                        // Source is assigned only when the Image or the bitmap is new. Writing
                        // pixels into an already assigned bitmap updates what is shown.
                        if (bSetNewImage) m_imageNew.Source = m_writableBitmap;
                    }

                    // The parent content must be a Canvas whose only child is m_imageNew. Any
                    // other children are cleared once, and a non-Canvas content is replaced by a
                    // new Canvas.
                    if (m_parentControl.Content is System.Windows.Controls.Canvas)
                    {
                        System.Windows.Controls.Canvas canvasOld = m_parentControl.Content as System.Windows.Controls.Canvas;
                        if (!canvasOld.Children.Contains(m_imageNew))
                        {
                            canvasOld.Children.Clear();
                            canvasOld.Children.Add(m_imageNew);
                            canvasOld.SnapsToDevicePixels = true;
                        }
                    }
                    else
                    {
                        System.Windows.Controls.Canvas canvasNew = new System.Windows.Controls.Canvas();
                        canvasNew.Children.Add(m_imageNew);
                        canvasNew.SnapsToDevicePixels = true;
                        m_parentControl.Content = canvasNew;
                    }

                    m_imageNew.Stretch = System.Windows.Media.Stretch.None;

                    // Unmapping happens only after WritePixels has copied the mapped data into the
                    // bitmap.
                    m_context.UnmapSubresource(m_tex2DWarpNoMSWpf, 0);
                    pixelData.Dispose();
                    m_bD3DImageUsed = false;

                    // Clearing the UI flag means the next call sets m_bUseD3DImage to false, so
                    // the fallback route persists across frames.
                    m_bUseD3DImageUI = false;
                }
            }

            // The stopwatch is restarted between phases. The sum of the three phase values plus
            // the remaining elapsed time therefore covers the whole call.
            return msConversionDuration + d9QueryDuration + d3dImageDuration + (m_stopWatch.ElapsedTicks / 10000.0d);
        }

        /// <summary>
        /// Returns the shared event query and creates it on first use. For a hardware WPF control,
        /// the DX9 device is created first. If that fails, no query is made, false is returned with
        /// D9Query null, and the next call tries again. Once the query exists, the result is true
        /// without checking the DX9 device again.
        /// </summary>
        private bool GetD9QueryGpuRendering(out Query D9Query)
        {
            bool bReturnValue = true;

            if (m_queryGPURendering == null)
            {
                if (m_bHardwareDevice && m_bIsWPFControl)
                    bReturnValue = CheckAndCreateD9DeviceForWPF();

                if (bReturnValue)
                {
                    QueryDescription qdesc = new QueryDescription();
                    qdesc.Flags = QueryFlags.None;
                    qdesc.Type = QueryType.Event;
                    m_queryGPURendering = new Query(m_device, qdesc);
                }
            }

            D9Query = m_queryGPURendering;

            return bReturnValue;
        }


        /// <summary>
        /// Returns a new staging copy of the texture that the CPU can read, and the caller owns it.
        /// The staging description copies the source's size, format, mips and array size but is
        /// single-sample, so a multisampled source is first resolved into a temporary texture. That
        /// temporary texture is disposed after the copy.
        /// </summary>
        private Texture2D GetCpuReadableNonMSTexture(Texture2D texture)
        {
            Texture2DDescription texDesc = texture.Description;

            Texture2DDescription cpuTex2DDesc = texDesc;
            cpuTex2DDesc.SampleDescription.Count = 1;
            cpuTex2DDesc.SampleDescription.Quality = 0;
            cpuTex2DDesc.BindFlags = 0;
            cpuTex2DDesc.OptionFlags = ResourceOptionFlags.None;
            cpuTex2DDesc.CpuAccessFlags = CpuAccessFlags.Read;
            cpuTex2DDesc.Usage = ResourceUsage.Staging;
            Texture2D tex2DToCopy = new Texture2D(m_device, cpuTex2DDesc);

            if (1 < texDesc.SampleDescription.Count)
            {
                Texture2D tex2DNonMS = null;
                ConvertMultiSampleToNonMS(texture, ref tex2DNonMS, false);
                UpdateTextureDebugName(tex2DToCopy, "tex2DToCopy[1 < samplecount]@CaptureToByteArray()@RenderingEngine11.cs");

                tex2DNonMS.AssertDifferentDevices(m_context);

                m_context.CopyResource(tex2DNonMS, tex2DToCopy);
                tex2DNonMS.Dispose();
            }
            else
            {
                UpdateTextureDebugName(tex2DToCopy, "tex2DToCopy[sampleCount <= 1]@CaptureToByteArray()@RenderingEngine11.cs");
                texture.AssertDifferentDevices(m_context);

                m_context.CopyResource(texture, tex2DToCopy);
            }

            return tex2DToCopy;
        }


        /// <summary>
        /// Resolves given multisampled texture into non-MS texture, creating the non-MS texture when needed.
        /// </summary>
        /// <returns>True if non-MS texture was disposed or recreated.</returns>
        private bool ConvertMultiSampleToNonMS(Texture2D srcTexture2D, ref Texture2D nonMSTexture, bool renderTarget = false)
        {
            // Resolves a multisampled texture into nonMSTexture, creating or resizing the target
            // as needed. A null source only disposes the target and returns true. Otherwise the
            // result is true only when a new target was created, which tells callers that anything
            // opened on the old texture is stale.
            if (srcTexture2D == null)
            {
                DisposeItem<Texture2D>(ref nonMSTexture);
                return true;
            }

            bool bReturnValue = false;


            Texture2DDescription texDesc = srcTexture2D.Description;

            // A target of a different size is disposed so the block below rebuilds it.
            if (nonMSTexture != null && nonMSTexture.IsDisposed == false && (nonMSTexture.Description.Width != texDesc.Width
                                                                          || nonMSTexture.Description.Height != texDesc.Height))
            {
                DisposeItem<Texture2D>(ref nonMSTexture);
            }

            if (nonMSTexture == null || nonMSTexture.IsDisposed)
            {
                // The new target copies the source description but is single-sample, has one mip
                // level, default usage and no CPU access. It keeps the source's bind flags unless
                // renderTarget asks for render-target and shader-resource binding.
                Texture2DDescription nonMSTexDesc = texDesc;
                nonMSTexDesc.CpuAccessFlags = 0;
                if (renderTarget) nonMSTexDesc.BindFlags = BindFlags.RenderTarget | BindFlags.ShaderResource;
                nonMSTexDesc.MipLevels = 1;
                nonMSTexDesc.SampleDescription.Count = 1;
                nonMSTexDesc.SampleDescription.Quality = 0;
                nonMSTexDesc.Usage = ResourceUsage.Default;
                // Only a render-target resolve for a hardware WPF control is marked Shared. That
                // shared handle is what the DX9 device opens in EndRenderWPF.
                if (m_bHardwareDevice && m_bIsWPFControl && renderTarget) nonMSTexDesc.OptionFlags |= ResourceOptionFlags.Shared;

                nonMSTexture = new Texture2D(m_device, nonMSTexDesc);
                bReturnValue = true;
            }

            srcTexture2D.AssertDifferentDevices(m_context);

            // Resolves subresource 0 of the source into subresource 0 of the target, using the
            // source format.
            m_context.ResolveSubresource(srcTexture2D, 0, nonMSTexture, 0, texDesc.Format);
            return bReturnValue;
        }


        /// <summary>
        /// Replaces a multisampled texture in place with its resolved single-sample version and
        /// disposes the original. Null or single-sample textures are left untouched. Each
        /// conversion gets a debug name with an increasing index.
        /// </summary>
        internal void ConvertMultiSampleToNonMS(ref Texture2D texture2D)
        {
            if (texture2D == null || texture2D.Description.SampleDescription.Count < 2) return;

            Texture2D texture2DNew = null;
            ConvertMultiSampleToNonMS(texture2D, ref texture2DNew, false);

            texture2D.Dispose();
            texture2D = texture2DNew;

            texture2DNew = null;

            UpdateTextureDebugName(texture2D, "texture2D_" + m_iConvertMSTextureToSSTextureIndex.ToString() + "@ConvertMSTextureToSSTexture()@RenderingEngine11.cs");
            m_iConvertMSTextureToSSTextureIndex++;
        }

        /// <summary>
        /// Creates the DX9Ex device used to open shared DX11 surfaces for D3DImage, unless a live
        /// one already exists. Without m_adapterCurrent it returns false and sends no message. Any
        /// failure disposes both the Direct3DEx and the device, so the next call starts from
        /// scratch.
        /// </summary>
        private bool CheckAndCreateD9DeviceForWPF()
        {
            bool bRes = true;
            if (m_d9Device == null || m_d9Device.IsDisposed)
            {
                bRes = false;
                if (m_adapterCurrent != null)
                {
                    try
                    {
                        m_d9Device = null; // DX9 Device for WPF
                        if (m_d9DEx == null || m_d9DEx.IsDisposed == true) m_d9DEx = new SharpDX.Direct3D9.Direct3DEx();

                        // The 1×1 windowed back buffer is minimal because this device only opens
                        // shared surfaces and does not present.
                        SharpDX.Direct3D9.PresentParameters d9PP = new SharpDX.Direct3D9.PresentParameters();
                        d9PP.Windowed = true;
                        d9PP.SwapEffect = SharpDX.Direct3D9.SwapEffect.Discard;
                        d9PP.DeviceWindowHandle = m_hWindowWPF.Handle;
                        d9PP.PresentationInterval = SharpDX.Direct3D9.PresentInterval.Default;
                        d9PP.BackBufferWidth = 1;
                        d9PP.BackBufferHeight = 1;
                        SharpDX.Direct3D9.CreateFlags createFlags = SharpDX.Direct3D9.CreateFlags.HardwareVertexProcessing | SharpDX.Direct3D9.CreateFlags.FpuPreserve;

                        // Multithreaded creation is requested unless SM.LimitParallelism is set.
                        if (SM.LimitParallelism == false) createFlags |= SharpDX.Direct3D9.CreateFlags.Multithreaded;

                        // The screen that holds the parent window decides which output, and so
                        // which DX9 adapter index, is used.
                        System.Windows.Window window = System.Windows.Window.GetWindow(m_parentControl);
                        if (window == null)
                        {
                            EmitEngineMessage(MessageSeverity.Warning, EngineMessageType.D3DImageInitFailed, "D3DImage init failed", "Can't get parent window. Check LanneRen dispose/usage pattern as this may not come from active chart.", this, this, DateTime.Now);
                            bRes = false;
                        }
                        else
                        {
                            WindowInteropHelper interopHelper = new WindowInteropHelper(window);

                            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromHandle(interopHelper.Handle);
                            SD.Point screenPos = screen.Bounds.Location;
                            SD.Point screenSize = screenPos + screen.Bounds.Size;

                            // Each Output from the adapter is disposed in the loop below, whether
                            // or not it matched.
                            SharpDX.DXGI.Output[] outputs = m_adapterCurrent.Outputs;

                            if (outputs.Length > 0)
                            {
                                int outputsLen = outputs.Length;
                                for (int i = 0; i < outputsLen; ++i)
                                {
                                    SharpDX.DXGI.Output output = outputs[i];
                                    int outputLeft = output.Description.DesktopBounds.Left;

                                    // Position on x-axis is sufficient for identification of the output in use.
                                    if (screenPos.X <= outputLeft && outputLeft < screenSize.X)
                                    {
                                        // The index of the matching output is passed as the DX9
                                        // adapter ordinal. If no output's left edge lies in the
                                        // screen's horizontal range, bRes stays false and the
                                        // finally block releases the Direct3DEx.
                                        m_d9Device = new SharpDX.Direct3D9.DeviceEx(m_d9DEx, i, SharpDX.Direct3D9.DeviceType.Hardware, IntPtr.Zero, createFlags, d9PP);
                                        bRes = m_d9Device != null;
                                        break;
                                    }
                                }

                                foreach (SharpDX.DXGI.Output item in outputs)
                                {
                                    item.Dispose();
                                }

                                EmitEngineMessage(MessageSeverity.Information, EngineMessageType.OK, "D3DImage init succeeded.", "D3DImage/D9 device init OK.", this, this, DateTime.Now);
                            }
                            else
                            {
                                EmitEngineMessage(MessageSeverity.Warning, EngineMessageType.D3DImageInitFailed, "D3DImage init failed", "Failed to created DX9 device for shared resource to be used with D3DImage. DirectX11 adapter output count is zero.", this, this, DateTime.Now);
                                bRes = false;
                            }
                        }
                    }
                    catch
                    {
                        EmitEngineMessage(MessageSeverity.Warning, EngineMessageType.D3DImageInitFailed, "D3DImage init failed", "Failed to created DX9 device for shared resource to be used with D3DImage. Adapter identification might have failed.", this, this, DateTime.Now);
                        bRes = false;
                    }
                    finally
                    {
                        if (!bRes)
                        {
                            if (m_d9DEx != null)
                            {
                                DisposeItem<SharpDX.Direct3D9.Direct3DEx>(ref m_d9DEx);
                            }

                            if (m_d9Device != null)
                            {
                                DisposeItem<SharpDX.Direct3D9.DeviceEx>(ref m_d9Device);
                            }
                        }                        
                    }
                }
            }
            return bRes;
        }
        #endregion APIs


        #region External APIs

        public override void EndScene()
        {
            // Headless engines have no swap chain to present.
            if (m_bHeadless) return;
            // A sync interval of 1 waits for vertical blank. An interval of 0 presents
            // immediately.
            if (m_bVSync) m_swapChain.Present(1, SharpDX.DXGI.PresentFlags.None);
            else m_swapChain.Present(0, SharpDX.DXGI.PresentFlags.None);
        }

        /// <summary>
        /// Applies the scaling matrix to the vertex positions of a DrawData11 mesh in place, then
        /// recomputes the normals that the transform invalidates. Only the first non-empty array
        /// among V3NCI and V3NV is processed, and other mesh types are ignored.
        /// </summary>
        public override void Transform3DDrawDataPositions(RenderingEngine.DrawData mesh, ref Matrix scaling)
        {
            if (mesh is DrawData11)
            {
                DrawData11 mesh11 = mesh as DrawData11;

                if (mesh11.V3NCI != null && 0 < mesh11.V3NCI.Length)
                {
                    int mv3NCILen = mesh11.V3NCI.Length;
                    for (int i = 0; i < mv3NCILen; ++i)
                    {
                        // TransformCoordinate applies translation and divides by w.
                        Vector3.TransformCoordinate(ref mesh11.V3NCI[i].Position, ref scaling, out mesh11.V3NCI[i].Position);
                    }

                    // Indexed meshes get normals averaged over shared vertices. Non-indexed
                    // triangles get one normal per triangle.
                    if (mesh11.Index != null && 0 < mesh11.Index.Length)
                        CalculateAvgNormalsForIndexedTriangleList<Vector3Normal3ColorInt>(mesh11.V3NCI, mesh11.Index, true);
                    else CalculateNormalsForNonIndexedTriangles<Vector3Normal3ColorInt>(mesh11.V3NCI, true, true);
                }
                else if (mesh11.V3NV != null && 0 < mesh11.V3NV.Length)
                {
                    int mv3NVLen = mesh11.V3NV.Length;
                    for (int i = 0; i < mv3NVLen; ++i)
                    {
                        // TransformNormal ignores the matrix translation part, so V3NV positions
                        // are only scaled or rotated.
                        Vector3.TransformNormal(ref mesh11.V3NV[i].Position, ref scaling, out mesh11.V3NV[i].Position);
                    }

                    if (mesh11.Index != null && 0 < mesh11.Index.Length)
                        CalculateAvgNormalsForIndexedTriangleList<Vector3Normal3Value>(mesh11.V3NV, mesh11.Index, true);
                    else CalculateNormalsForNonIndexedTriangles<Vector3Normal3Value>(mesh11.V3NV, true, true);
                }

                // Both flags are raised so that vertex and index buffers are uploaded again before
                // the next draw.
                mesh11.MarkVertexDataDirty();
                mesh11.IndexDataDirty = true;
            }
        }

        /// <summary>
        /// Maps the mesh's current vector source to a draw category. Anything that is not a
        /// DrawData11 is reported as a plain triangle list.
        /// </summary>
        public override RenderingDefinitions.DrawDataType3D Get3DDDType(object dd)
        {
            DrawData11 mesh11 = dd as DrawData11;
            if (mesh11 != null)
            {
                switch (mesh11.CurrentVectorSource)
                {


                    case DrawData11.VectorSource.TV3: return RenderingDefinitions.DrawDataType3D.TexturedTriangleListPrimitives;
                    case DrawData11.VectorSource.V3CI:
                    case DrawData11.VectorSource.V3NCI:
                    case DrawData11.VectorSource.VR: return RenderingDefinitions.DrawDataType3D.TriangleListPrimitives;

                    case DrawData11.VectorSource.V3NV:
                    case DrawData11.VectorSource.V3V: return RenderingDefinitions.DrawDataType3D.TriangleListPrimitivesValue;

                    // Hairline meshes are lines, either a list or a strip depending on their
                    // topology.
                    case DrawData11.VectorSource.Hairline: return mesh11.PrimitiveTopology == PrimitiveTopology.LineList ? RenderingDefinitions.DrawDataType3D.LineListPrimitives : RenderingDefinitions.DrawDataType3D.LineStripPrimitives;

                    default:
                        // An unmapped source breaks into the debugger and then falls back to a
                        // triangle list.
                        Debugger.Break();
                        return RenderingDefinitions.DrawDataType3D.TriangleListPrimitives;
                }
            }
            return RenderingDefinitions.DrawDataType3D.TriangleListPrimitives;
        }


        /// <summary>
        /// Reports the first scissor rectangle as x, y, width, height. For example, left 10, top
        /// 20, right 110, bottom 70 becomes (10, 20, 100, 50). An empty rectangle is returned when
        /// there is no context, scissoring is off, or no rectangle is set.
        /// </summary>
        public override RenderingDefinitions.RectangleRD GetClipRect()
        {
            if (m_context == null) return new RenderingDefinitions.RectangleRD();
            else
            {
                if (m_rsDesc.IsScissorEnabled)
                {
                    RawRectangle[] rawRect = m_context.Rasterizer.GetScissorRectangles<RawRectangle>();
                    if (rawRect != null && rawRect.Length > 0)
                    {
                        RawRectangle rawRectangle = rawRect[0];
                        return new RenderingDefinitions.RectangleRD(rawRectangle.Left, rawRectangle.Top, rawRectangle.Right - rawRectangle.Left, rawRectangle.Bottom - rawRectangle.Top);
                    }
                }
                return new RenderingDefinitions.RectangleRD();
            }
        }

        /// <summary>
        /// The level is computed on the first Value access. Starting from the current factor, it
        /// doubles the count while the device reports quality levels for it, then steps back one.
        /// For example, with a factor of 2, if 4 and 8 pass and 16 fails, the result is 8. With no
        /// device the loop does not run and the result is the factor halved.
        /// </summary>
        public override Lazy<uint> MaxAntiAliasLevel()
        {
            return new Lazy<uint>(() =>
            {
                int iAALvl = (int)m_uiAntiAliasFactor;

                while (m_device != null && 0 < m_device.CheckMultisampleQualityLevels(m_formatBB, iAALvl *= 2));
                return (uint)(iAALvl / 2);
            });
        }

        public override object GetDepthStencilSurface() { return m_stencilTexture; }

        public override object GetDevice() { return m_device; }

        public override Result GetDeviceState()
        {
            // Ok only when a device exists and has not been removed. Every other case yields the
            // generic failure code -1.
            if (m_device != null && m_device.DeviceRemovedReason.Success) return Result.Ok;
            return new Result(-1);
        }

        public override int GetDirectX() { return 11; }

        /// <summary>
        /// Returns the X of the first vertex in the first non-empty array, checked in a fixed order
        /// from 2D arrays to hairlines. Returns false with float.MinValue when nothing is found or
        /// the object is not a DrawData11.
        /// </summary>
        public override bool GetFirstXCoord(RenderingEngine.DrawData drawData, out float fX)
        {
            fX = float.MinValue;

            DrawData11 mesh11 = drawData as DrawData11;

            if (mesh11 != null)
            {
                if (mesh11.TV2 != null && 0 < mesh11.TV2.Length)
                {
                    fX = mesh11.TV2[0].X;
                    return true;
                }
                if (mesh11.V2CI != null && 0 < mesh11.V2CI.Length)
                {
                    fX = mesh11.V2CI[0].X;
                    return true;
                }
                if (mesh11.V2V != null && 0 < mesh11.V2V.Length)
                {
                    fX = mesh11.V2V[0].Position.X;
                    return true;
                }
                if (mesh11.V3CI != null && 0 < mesh11.V3CI.Length)
                {
                    fX = mesh11.V3CI[0].Position.X;
                    return true;
                }
                if (mesh11.V3NCI != null && 0 < mesh11.V3NCI.Length)
                {
                    fX = mesh11.V3NCI[0].Position.X;
                    return true;
                }
                if (mesh11.V3NV != null && 0 < mesh11.V3NV.Length)
                {
                    fX = mesh11.V3NV[0].Position.X;
                    return true;
                }
                if (mesh11.V3V != null && 0 < mesh11.V3V.Length)
                {
                    fX = mesh11.V3V[0].Position.X;
                    return true;
                }
                if (mesh11.Hairline != null && 0 < mesh11.Hairline.Length)
                {
                    fX = mesh11.Hairline[0].X;
                    return true;
                }
            }
            return false;
        }

        public override bool IsReadyForDrawing() { return m_device != null; }

        public override RenderingDefinitions.RenderDeviceInfo GetRenderDeviceInfo()
        {
            RenderingDefinitions.RenderDeviceInfo renderDeviceInfo = new RenderingDefinitions.RenderDeviceInfo();

            renderDeviceInfo.AntiAliasingSupported = true;
            renderDeviceInfo.Created = m_device != null && m_context != null;
            renderDeviceInfo.Description = m_strAdapter;
            renderDeviceInfo.FastVertexFormat = false;
            renderDeviceInfo.HardwareVertexProcessing = true;
            renderDeviceInfo.IndexBufferMaxSize = IndexBufferMaxSize();
            renderDeviceInfo.IndexBuffers32Bit = true;
            renderDeviceInfo.PureDevice = m_bHardwareDevice;
            renderDeviceInfo.ShaderModel3 = true;
            renderDeviceInfo.TextureMaxHeight = MaxTextureSize();
            renderDeviceInfo.TextureMaxWidth = MaxTextureSize();
            renderDeviceInfo.TexturesSizesNonPowerOf2 = true;

            renderDeviceInfo.VendorID = m_iVendorId;
            // With no device, the feature level is reported as 0.
            renderDeviceInfo.RenderDeviceFeatureLevel = (RenderingDefinitions.DXFeatureLevel)(m_device != null ? (int)m_device.FeatureLevel : 0);



            renderDeviceInfo.D2Dv11Supported = m_bHasD2D1;

            renderDeviceInfo.D3DImageUsed = m_bD3DImageUsed;
            renderDeviceInfo.Memory = m_lMemoryDedicated;

            if ((m_device != null && ((int)renderDeviceInfo.RenderDeviceFeatureLevel != (int)m_device.FeatureLevel)))
            {
                throw new NotImplementedException("Failed to convert SharpDX.Direct3D.FeatureLevel to DXFeatureLevel. Enum must be outdated.");
            }

            // Lists every DXGI adapter description, each on its own line, creating the factory
            // lazily. Any error appends a message instead of throwing.
            try
            {
                if (m_factory == null) m_factory = new Factory1();
                int iFactoryAdapterCount = m_factory.GetAdapterCount();

                for (int i = 0; i < iFactoryAdapterCount; ++i)
                {
                    using (Adapter adapter = m_factory.GetAdapter(i))
                    {
                        renderDeviceInfo.AllGPUs += "\n" + adapter.Description.Description;
                    }
                }
            }
            catch { renderDeviceInfo.AllGPUs += "Error while collecting GPU information!"; }

            return renderDeviceInfo;
        }

        /// <summary>
        /// Each successful call adds a reference in the texture container for the returned index.
        /// -1 means there is no usable render target.
        /// </summary>
        public override int GetRenderTarget()
        {
            if (m_renderTarget == null || m_renderTarget.IsDisposed || m_iRenderTarget < 0) return -1;

            m_TextureUVContainer.AddRef(m_iRenderTarget, 1);
            return m_iRenderTarget;
        }

        public override int GetSamplerState(int slot, RenderingDefinitions.SamplerState ss)
        { return 0; }

        #region D3Dapi equivalents
        /// <summary>
        /// surface is an integer handle into m_TextureUVContainer, not a texture. Handles that
        /// resolve to neither Texture2D nor TextureUV yield an empty size.
        /// </summary>
        public override RenderingDefinitions.PointInt GetSurfaceSize(object surface)
        {
            surface = m_TextureUVContainer.GetItem((int)surface);
            if (surface is Texture2D)
            {
                var tex = surface as Texture2D;
                return new RenderingDefinitions.PointInt(tex.Description.Width, tex.Description.Height);
            }
            else if (surface is TextureUV)
            {
                var texuv = surface as TextureUV;
                return new RenderingDefinitions.PointInt(texuv.m_iWidth, texuv.m_iHeight);
            }
            else return new RenderingDefinitions.PointInt();
        }
        #endregion D3D api equivalents

        /// <summary>
        /// There is no engine-imposed limit on index buffer size.
        /// </summary>
        public override int IndexBufferMaxSize() { return int.MaxValue; }

        private void CreateFactory()
        {
            // The old factory is disposed before it is replaced.
            if (m_factory != null) DisposeItem<Factory>(ref m_factory);
            m_factory = new Factory1();
        }
        #endregion
    }
}

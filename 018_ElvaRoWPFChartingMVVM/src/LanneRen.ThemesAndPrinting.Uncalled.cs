// Out of the build: first-commit method bodies of LanneRen.ThemesAndPrinting.cs replaced by 016's (method-level join), kept verbatim.
// Each is a rewrite on members declared nowhere; the built method of the same name takes 016's body.

namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LightningChart
	{
			// engineInit (first commit)
        internal void engineInit()
        {
            // Without render options, nothing is stopped, disposed or created.
            if (m_renderOptions == null) return;

            if (m_timerRenderDeviceRecreater != null)
                m_timerRenderDeviceRecreater.Stop();
            amxdn = 0;

            try
            {
                if (m_fillBackground != null && m_fillBackground.m_bitmapFill != null)
                    m_fillBackground.m_bitmapFill.disposeImage();

                hostElementSetNull(true);
                // Checked under the same lock that printHook holds while rendering. A chart that
                // is closing disposes its device and gets no engine.
                lock (m_renderingStateLock)
                {
                    if (m_renderingState == ChartSynchronizationStatus.ChartIsClosing)
                    {
                        deviceDispose();
                        return;
                    }
                }

                // A fresh list each call, so the results describe only this attempt.
                m_listEngineInitResults = new List<EngineInitResult>();

                RendererDeviceType engineTypeToUse = m_renderOptions.m_deviceType;
                RendererDeviceType engine_previously = m_deviceTypeCurrent;

                List<DeviceCandidate> engines = getEnginesList(engineTypeToUse);

                amxcj = true;
                hostElementAdd();
                initializeMainInfoEngine();

                int screensaverRunning = 0;
                // A warning is raised and no device is tried only when the query succeeds and
                // reports a running screensaver. If the query itself fails, initialization goes
                // on.
                if (amxim(SPI_GETSCREENSAVERRUNNING, 0,  ref screensaverRunning, 0) != 0)
                {
                    if (screensaverRunning != 0)
                    {
                        HandleChartMessage(MessageSeverity.Warning, MessageType.RenderDeviceIsLost, null, global::tastd.anfys(48142), "", false, null);
                        deviceDispose();
                        return;
                    }
                }

                bool hardwareEngineInited = false;

                // Candidates are tried in the order getEnginesList returns them. The first whose
                // init returns true is kept and the loop stops; each failed renderer is disposed
                // before the next one is tried.
                foreach (DeviceCandidate device in engines)
                {
                    // initEngine is called outside the inner try, so an unsupported engine kind
                    // reaches the outer catch and ends the whole initialization instead of moving
                    // on to the next candidate.
                    IRenderingEngine renderer = initEngine(device.engineKind);
                    List<Exception> exceptions = new List<Exception>();
                    List<EngineWarning> warnings = new List<EngineWarning>();

                    try
                    {
                        RenderingEngineInitializeParameters parameters = renderingEngineInitializeParameters();
                        parameters.deviceType = (device.isCpu ? RenderingEngineDeviceType.Software : RenderingEngineDeviceType.Hardware);
                        // Holds the result of init for both software and hardware candidates.
                        hardwareEngineInited = renderer.init(this, parameters);
                        // Runs whenever init did not throw, even when it returned false. The level
                        // therefore comes from the last candidate that got this far.
                        m_renderOptions._setMaxAntiAliasLevel(renderer.GetMaxAntiAliasLevel());

                        if (hardwareEngineInited)
                        {
                            if (renderer.IsQLAASupported)
                            {
                                bool bQLAAOn;
                                // Whether the view is 2D or 3D decides which line antialiasing
                                // setting turns QLAA on.
                                if (this.m_activeView is View2D)
                                    bQLAAOn = this.m_renderOptions.m_LineAAType2D == LineAntiAliasingType.QLAA;
                                else
                                    bQLAAOn = this.m_renderOptions.m_LineAAType3D == LineAntiAliasingType.QLAA;

                                renderer.QLAA = bQLAAOn;
                            }
                            if (renderer is RenderingEngineBaseWin && this.m_chartOptions != null) {
                                (renderer as RenderingEngineBaseWin).adaptiveSizeRenderDimensions = !m_chartOptions.m_bFallbackWpfImagePresentation;
                            } 
                        }
                    }
                    catch (Exception ex)
                    {
                        exceptions.Add(ex);
                        hardwareEngineInited = false;
                    }

                    if (renderer != null)
                    {
                        // Errors and warnings the engine gathered internally are kept, in addition
                        // to the thrown exception.
                        exceptions.AddRange(renderer.GetExceptions());
                        warnings.AddRange(TypeConverters.ConvertEngineWarnings(renderer.GetWarnings()));
                    }

                    m_listEngineInitResults.Add(new EngineInitResult(device.GetRendererDeviceType(), hardwareEngineInited, exceptions, warnings));

                    if (hardwareEngineInited)
                    {
                        m_deviceTypeCurrent = device.GetRendererDeviceType();
                        m_iRenderEngine = device.multiSampling;
                        m_deviceState = DeviceState.DeviceAvailable;
                        m_maxAntiAliasLevel = renderer.GetSupportedSamplingLevels();

                        m_rd = renderer;
                        break;
                    }
                    else
                    {
                        if (renderer != null) renderer.Dispose();
                        renderer = null;
                    }
                }
                engines.Clear();
                engines = null;

                bool bRetry = false;

                if (m_rd == null && engineTypeToUse != RendererDeviceType.None)
                {
                    // The memory message is raised only when at least one exception was recorded
                    // and every exception checked has a memory error somewhere in its inner chain.
                    // With no exceptions at all, the flag stays true and only the create-failed
                    // message is issued.
                    bool bCPUEngineFailedNoMemory = true;

                    foreach (EngineInitResult result in m_listEngineInitResults)
                    {
                        foreach (Exception ex in result.Exceptions)
                        {
                            Exception exCheck = ex;
                            // Example: the first candidate fails with a SharpDXException carrying
                            // E_OUTOFMEMORY, so the flag becomes false. The second candidate fails
                            // with any other exception, so the flag becomes true and both loops
                            // stop. Only the create-failed message follows.
                            bCPUEngineFailedNoMemory = false;
                            bool bMemoryError = false;

                            // Walks the InnerException chain, so a memory error wrapped in another
                            // exception still counts.
                            while (true)
                            {
                                if ((exCheck is RenderingEngineException && (exCheck as RenderingEngineException).engineMessageType == EngineMessageType.MemoryAllocationError) ||
                                    (exCheck is SharpDX.SharpDXException && (exCheck as SharpDX.SharpDXException).ResultCode.Code == E_OUTOFMEMORY))
                                {
                                    bMemoryError = true;
                                    break;
                                }
                                if (exCheck.InnerException != null)
                                    exCheck = exCheck.InnerException;
                                else
                                    break;
                            }

                            bCPUEngineFailedNoMemory = !bMemoryError;

                            if (bCPUEngineFailedNoMemory) break;
                        }

                        if (bCPUEngineFailedNoMemory) break;
                    }

                    HandleChartMessage(MessageSeverity.RecoverableError, MessageType.RenderDeviceCreateFailed, null, global::tastd.anfys(48254), "", false, null);

                    if (!bCPUEngineFailedNoMemory)
                    {
                        HandleChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, null, global::tastd.anfys(48619), "", false, null);
                    }   

                    m_iRenderEngine = -1;
                    // amwxu counts failed attempts: it is raised here and in the catch, and reset
                    // to zero only when an attempt ends without a retry.
                    m_iEngineInitFailCount++;

                    bRetry = true;
                }

                // The font measurer is cleared before the new device is set up.
                setFontMeasurer(null);

                if (m_rd != null)
                {
                    applyAntiAliasing();

                    if (m_renderOptions != null)
                        m_rd.FontManager_setTextRenderingMode((TextRenderingMode)(int)m_renderOptions.m_fontsQuality);

                    // Device-lost notifications come only from the renderer that was kept.
                    m_rd.RenderDeviceNotification += new ElvaRo.RenderingEngine.RenderingEngineBase.NotificationHandler(rendererDeviceLost);

                    m_rd.RenderDeviceInit();
                    m_deviceState = DeviceState.DeviceAvailable;
                }
                else
                {
                    m_iRenderEngine = 0;
                    m_deviceTypeCurrent = RendererDeviceType.None;
                }

                // Listeners are notified and the chart refreshed when a renderer exists or the
                // device type changed. Repeated failures that leave the type at None raise no new
                // notification.
                bool bChange = m_rd != null || m_deviceTypeCurrent != engine_previously;
                if (bChange)
                {
                    if (this.RenderingEngineChanged != null)
                    {
                        RenderDeviceInfo info = GetRenderDeviceInfo();
                        this.RenderingEngineChanged(m_deviceTypeCurrent, info, this, DateTime.Now);
                    }

                    renderRefreshAllNew();
                }

                if (m_activeView is View2D)
                    (m_activeView as View2D).m_bLastRenderGDI = false;

                // This return sits inside the try, so the assignment of amxbm and hostElementAdd
                // after the catch are skipped on the retry path. The same happens for the closing
                // and screensaver returns above.
                if (bRetry)
                {
                    deviceDispose();
                    return;
                }

                // Reached when a renderer was found, or when no renderer was requested because the
                // device type is None.
                m_iEngineInitFailCount = 0;
            }
            catch (Exception e)
            {
                hostElementSetNull(true);
                HandleChartMessage(MessageSeverity.RecoverableError, MessageType.RenderDeviceCreateFailed, this, global::tastd.anfys(48254), "", false, e);

                GetLastEngineInitResults();

                m_iEngineInitFailCount++;
                deviceDispose();
            }

            // amxbm is true whenever initialization ended without a renderer; this also runs after
            // the catch.
            m_bDeviceCreatePending = m_rd == null;
            hostElementAdd();
        }
		// initEngine (first commit; uncalled: its one caller was the first-commit engineInit body above, and EngineKind,
		// RenderingEngineD3D9 and RenderingEngineSoftwareGDI are declared nowhere)
        private IRenderingEngine initEngine(EngineKind engineKind)
        {
            // Only Direct3D9 and software GDI are supported; any other kind throws.
            if (engineKind == EngineKind.Direct3D9)
                return new RenderingEngineD3D9(this);
            else if (engineKind == EngineKind.SoftwareGdi)
            {
                // The font conflict check runs only when the GDI software engine is chosen.
                HighqualityFontConflictCheck();
                return new RenderingEngineSoftwareGDI();
            }
            else throw new NotImplementedException(global::tastd.anfys(47880));
        }
		// GetCompleteRenderDeviceInfo (first commit)
        private RenderDeviceInfo GetCompleteRenderDeviceInfo()
        {
            var d9info = m_rd.GetDeviceInformation();

            return new RenderDeviceInfo
            {
                AntiAliasingSupported = d9info.antiAliasingSupported,
                Created = d9info.created,
                Description = d9info.description,
                FastVertexFormat = d9info.fastVertexFormat,
                HardwareVertexProcessing = d9info.hardwareVertexProcessing,
                IndexBufferMaxSize = d9info.indexBufferMaxSize,
                IndexBuffers32Bit = d9info.indexBuffers32Bit,
                PureDevice = d9info.pureDevice,
                ShaderModel3 = d9info.shaderModel3,
                TextureMaxHeight = d9info.textureMaxHeight,
                TextureMaxWidth = d9info.textureMaxWidth,
                TexturesSizesNonPowerOf2 = d9info.texturesSizesNonPowerOf2,
                VendorID = d9info.vendorID,
                RenderDeviceFeatureLevel = (DXFeatureLevel)d9info.renderDeviceFeatureLevel,
                D2Dv11Supported = d9info.d2dv11Supported,
                D3DImageUsed = d9info.d3dImageUsed,
                Memory = d9info.memory,
                AllGPUs = d9info.allGPUs,
                ActiveObjects = d9info.rendererActiveObjects
            };
        }
			// passTypeface (first commit; called by nothing, its FontRendering type declared in no part)
        internal PointInt passTypeface(string text, FontRendering type)
        {
            // Uses the amxcp delegate directly, with no renderer check, warning or scaling.
            if (amxcp == null)
                return new PointInt(0, 0);
            ElvaRo.RenderingDefinitions.RectangleRD rect = amxcp(text, type);
            return new PointInt((int)(rect.Width), (int)(rect.Height));
        }
}
}
